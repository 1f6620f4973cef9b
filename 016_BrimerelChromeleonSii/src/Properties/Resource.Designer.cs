namespace Brimerel.Chromeleon.Sii.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.Chromeleon.Sii.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ERR_AddMethodWrongState {
            get {
                return ResourceManager.GetString("ERR_AddMethodWrongState", resourceCulture);
            }
        }
        
        internal static string ERR_AnotherSequenceIsRunning {
            get {
                return ResourceManager.GetString("ERR_AnotherSequenceIsRunning", resourceCulture);
            }
        }
        
        internal static string ERR_CmBinPathNotFound {
            get {
                return ResourceManager.GetString("ERR_CmBinPathNotFound", resourceCulture);
            }
        }
        
        internal static string ERR_ConnectToInstrumentFailed {
            get {
                return ResourceManager.GetString("ERR_ConnectToInstrumentFailed", resourceCulture);
            }
        }
        
        internal static string ERR_CreateInjectionWrongState {
            get {
                return ResourceManager.GetString("ERR_CreateInjectionWrongState", resourceCulture);
            }
        }
        
        internal static string ERR_CredentialsSetAgain {
            get {
                return ResourceManager.GetString("ERR_CredentialsSetAgain", resourceCulture);
            }
        }
        
        internal static string ERR_DataVaultNotFound {
            get {
                return ResourceManager.GetString("ERR_DataVaultNotFound", resourceCulture);
            }
        }
        
        internal static string ERR_DataVaultServerNotFound {
            get {
                return ResourceManager.GetString("ERR_DataVaultServerNotFound", resourceCulture);
            }
        }
        
        internal static string ERR_EmptyInjectionsCollection {
            get {
                return ResourceManager.GetString("ERR_EmptyInjectionsCollection", resourceCulture);
            }
        }
        
        internal static string ERR_EmptyMethod {
            get {
                return ResourceManager.GetString("ERR_EmptyMethod", resourceCulture);
            }
        }
        
        internal static string ERR_FinalizeWrongState {
            get {
                return ResourceManager.GetString("ERR_FinalizeWrongState", resourceCulture);
            }
        }
        
        internal static string ERR_IndexOutOfRange {
            get {
                return ResourceManager.GetString("ERR_IndexOutOfRange", resourceCulture);
            }
        }
        
        internal static string ERR_InitializingLogger {
            get {
                return ResourceManager.GetString("ERR_InitializingLogger", resourceCulture);
            }
        }
        
        internal static string ERR_InjectionAlreadyPresent {
            get {
                return ResourceManager.GetString("ERR_InjectionAlreadyPresent", resourceCulture);
            }
        }
        
        internal static string ERR_InjectionIsNull {
            get {
                return ResourceManager.GetString("ERR_InjectionIsNull", resourceCulture);
            }
        }
        
        internal static string ERR_InstrumentControllerDown {
            get {
                return ResourceManager.GetString("ERR_InstrumentControllerDown", resourceCulture);
            }
        }
        
        internal static string ERR_InstrumentNotFound {
            get {
                return ResourceManager.GetString("ERR_InstrumentNotFound", resourceCulture);
            }
        }
        
        internal static string ERR_InterruptedInjectionCollection {
            get {
                return ResourceManager.GetString("ERR_InterruptedInjectionCollection", resourceCulture);
            }
        }
        
        internal static string ERR_MethodNotFound {
            get {
                return ResourceManager.GetString("ERR_MethodNotFound", resourceCulture);
            }
        }
        
        internal static string ERR_MissingSampleFinalize {
            get {
                return ResourceManager.GetString("ERR_MissingSampleFinalize", resourceCulture);
            }
        }
        
        internal static string ERR_MissingSampleInitialize {
            get {
                return ResourceManager.GetString("ERR_MissingSampleInitialize", resourceCulture);
            }
        }
        
        internal static string ERR_NegativeNotAllowed {
            get {
                return ResourceManager.GetString("ERR_NegativeNotAllowed", resourceCulture);
            }
        }
        
        internal static string ERR_NoInjectionLeft {
            get {
                return ResourceManager.GetString("ERR_NoInjectionLeft", resourceCulture);
            }
        }
        
        internal static string ERR_NoInstrumentConnected {
            get {
                return ResourceManager.GetString("ERR_NoInstrumentConnected", resourceCulture);
            }
        }
        
        internal static string ERR_NotAllInjectionsDone {
            get {
                return ResourceManager.GetString("ERR_NotAllInjectionsDone", resourceCulture);
            }
        }
        
        internal static string ERR_NotIdle {
            get {
                return ResourceManager.GetString("ERR_NotIdle", resourceCulture);
            }
        }
        
        internal static string ERR_ObjectDisposed {
            get {
                return ResourceManager.GetString("ERR_ObjectDisposed", resourceCulture);
            }
        }
        
        internal static string ERR_ParameterInstrumentName {
            get {
                return ResourceManager.GetString("ERR_ParameterInstrumentName", resourceCulture);
            }
        }
        
        internal static string ERR_ParamServerName {
            get {
                return ResourceManager.GetString("ERR_ParamServerName", resourceCulture);
            }
        }
        
        internal static string ERR_ReadOnlyException {
            get {
                return ResourceManager.GetString("ERR_ReadOnlyException", resourceCulture);
            }
        }
        
        internal static string ERR_RemoveInjectionsWrongState {
            get {
                return ResourceManager.GetString("ERR_RemoveInjectionsWrongState", resourceCulture);
            }
        }
        
        internal static string ERR_ReplaceMethodWrongState {
            get {
                return ResourceManager.GetString("ERR_ReplaceMethodWrongState", resourceCulture);
            }
        }
        
        internal static string ERR_StartInjectionWrongState {
            get {
                return ResourceManager.GetString("ERR_StartInjectionWrongState", resourceCulture);
            }
        }
        
        internal static string ERR_StartSmartShutdown {
            get {
                return ResourceManager.GetString("ERR_StartSmartShutdown", resourceCulture);
            }
        }
        
        internal static string ERR_StartSmartStandby {
            get {
                return ResourceManager.GetString("ERR_StartSmartStandby", resourceCulture);
            }
        }
        
        internal static string ERR_StartSmartStartup {
            get {
                return ResourceManager.GetString("ERR_StartSmartStartup", resourceCulture);
            }
        }
        
        internal static string ERR_SubscriberAlreadyAdded {
            get {
                return ResourceManager.GetString("ERR_SubscriberAlreadyAdded", resourceCulture);
            }
        }
        
        internal static string ERR_SubscriberNotFound {
            get {
                return ResourceManager.GetString("ERR_SubscriberNotFound", resourceCulture);
            }
        }
        
        internal static string ERR_WrongStateContineWithInjectStage {
            get {
                return ResourceManager.GetString("ERR_WrongStateContineWithInjectStage", resourceCulture);
            }
        }
    }
}
