namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.DDK.IC.ICS4500Driver.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Command has been timed out..
        /// </summary>
        internal static string CommandTimeout {
            get {
                return ResourceManager.GetString("CommandTimeout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Product is not in the same acceptable product list defined in EGC 600..
        /// </summary>
        internal static string ConfigurationMismatch {
            get {
                return ResourceManager.GetString("ConfigurationMismatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Obtain consumables approved caution messages from driver..
        /// </summary>
        internal static string ConsumablesApprovedCheck {
            get {
                return ResourceManager.GetString("ConsumablesApprovedCheck", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Caution: Electrolytic module connected between main ECD detectors. Check connections..
        /// </summary>
        internal static string ElectrolyticChanged {
            get {
                return ResourceManager.GetString("ElectrolyticChanged", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Eluent Regenerator only produces KOH..
        /// </summary>
        internal static string EpmWithoutK2CO3 {
            get {
                return ResourceManager.GetString("EpmWithoutK2CO3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ICS-4500 module defaults to controlling pump pressure..
        /// </summary>
        internal static string ICS4500DefaultConfig {
            get {
                return ResourceManager.GetString("ICS4500DefaultConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to (invalid).
        /// </summary>
        internal static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selecting pump(s) with firmware that does not match driver is allowed, but you cannot connect..
        /// </summary>
        internal static string LiveSystemDemoPump {
            get {
                return ResourceManager.GetString("LiveSystemDemoPump", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Device disconnected: Connect to another pump to continue..
        /// </summary>
        internal static string MainDevice {
            get {
                return ResourceManager.GetString("MainDevice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Installed.
        /// </summary>
        internal static string NotInstalled {
            get {
                return ResourceManager.GetString("NotInstalled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One electrolytic is in Pump Network.
        /// </summary>
        internal static string OnlyOneEpm {
            get {
                return ResourceManager.GetString("OnlyOneEpm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One Eluent regenerator in a Pump Network must be K2CO3..
        /// </summary>
        internal static string OnlyOneK2CO3 {
            get {
                return ResourceManager.GetString("OnlyOneK2CO3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Running flow Adjustment while scanning of a consumable program..
        /// </summary>
        internal static string RunningWhileScanning {
            get {
                return ResourceManager.GetString("RunningWhileScanning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Running a non approved consumable program..
        /// </summary>
        internal static string RunningWhileUnapproved {
            get {
                return ResourceManager.GetString("RunningWhileUnapproved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to set applied voltage or current.
        /// </summary>
        internal static string SetVoltageCurrentFailed {
            get {
                return ResourceManager.GetString("SetVoltageCurrentFailed", resourceCulture);
            }
        }
    }
}
