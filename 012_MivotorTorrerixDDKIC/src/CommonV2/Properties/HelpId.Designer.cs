namespace Mivotor.Torrerix.DDK.IC.CommonV2.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class HelpId {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal HelpId() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Torrerix.DDK.IC.CommonV2.Properties.HelpId", typeof(HelpId).Assembly);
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
        
        internal static string BoardType {
            get {
                return ResourceManager.GetString("BoardType", resourceCulture);
            }
        }
        
        internal static string CellActivationDate {
            get {
                return ResourceManager.GetString("CellActivationDate", resourceCulture);
            }
        }
        
        internal static string CellControl {
            get {
                return ResourceManager.GetString("CellControl", resourceCulture);
            }
        }
        
        internal static string CellInstalled {
            get {
                return ResourceManager.GetString("CellInstalled", resourceCulture);
            }
        }
        
        internal static string CellRunningHours {
            get {
                return ResourceManager.GetString("CellRunningHours", resourceCulture);
            }
        }
        
        internal static string CellSerialNumber {
            get {
                return ResourceManager.GetString("CellSerialNumber", resourceCulture);
            }
        }
        
        internal static string CellStatus {
            get {
                return ResourceManager.GetString("CellStatus", resourceCulture);
            }
        }
        
        internal static string CellType {
            get {
                return ResourceManager.GetString("CellType", resourceCulture);
            }
        }
        
        internal static string DataCollectionRate {
            get {
                return ResourceManager.GetString("DataCollectionRate", resourceCulture);
            }
        }
        
        internal static string DataPolarity {
            get {
                return ResourceManager.GetString("DataPolarity", resourceCulture);
            }
        }
        
        internal static string DemoFilename {
            get {
                return ResourceManager.GetString("DemoFilename", resourceCulture);
            }
        }
        
        internal static string HeadAmpStatus {
            get {
                return ResourceManager.GetString("HeadAmpStatus", resourceCulture);
            }
        }
        
        internal static string IDString {
            get {
                return ResourceManager.GetString("IDString", resourceCulture);
            }
        }
        
        internal static string ModuleDataCollectionRate {
            get {
                return ResourceManager.GetString("ModuleDataCollectionRate", resourceCulture);
            }
        }
        
        internal static string QDAppliedVoltage {
            get {
                return ResourceManager.GetString("QDAppliedVoltage", resourceCulture);
            }
        }
        
        internal static string QDVoltage {
            get {
                return ResourceManager.GetString("QDVoltage", resourceCulture);
            }
        }
        
        internal static string SetCellSerialNumber {
            get {
                return ResourceManager.GetString("SetCellSerialNumber", resourceCulture);
            }
        }
        
        internal static string TempCompensation {
            get {
                return ResourceManager.GetString("TempCompensation", resourceCulture);
            }
        }
    }
}
