namespace Mivotor.Torrerix.DDK.IC.CommonV2.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Torrerix.DDK.IC.CommonV2.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string CantTurnOnCell {
            get {
                return ResourceManager.GetString("CantTurnOnCell", resourceCulture);
            }
        }
        
        internal static string CellMustOnBeforeAcqOn {
            get {
                return ResourceManager.GetString("CellMustOnBeforeAcqOn", resourceCulture);
            }
        }
        
        internal static string MustSetDCRBeforeAcqOn {
            get {
                return ResourceManager.GetString("MustSetDCRBeforeAcqOn", resourceCulture);
            }
        }
        
        internal static string NotApplicable {
            get {
                return ResourceManager.GetString("NotApplicable", resourceCulture);
            }
        }
        
        internal static string QDCellNotInstalled {
            get {
                return ResourceManager.GetString("QDCellNotInstalled", resourceCulture);
            }
        }
        
        internal static string TurnOffCellControl {
            get {
                return ResourceManager.GetString("TurnOffCellControl", resourceCulture);
            }
        }
    }
}
