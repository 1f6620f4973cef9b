namespace Mivotor.Torrerix.DDK.IC.Common.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Torrerix.DDK.IC.Common.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string AcquisitionOffNotSameTime {
            get {
                return ResourceManager.GetString("AcquisitionOffNotSameTime", resourceCulture);
            }
        }
        
        internal static string AcquisitionOnNotSameTime {
            get {
                return ResourceManager.GetString("AcquisitionOnNotSameTime", resourceCulture);
            }
        }
        
        internal static string Calibrating {
            get {
                return ResourceManager.GetString("Calibrating", resourceCulture);
            }
        }
        
        internal static string CalibrationFinished {
            get {
                return ResourceManager.GetString("CalibrationFinished", resourceCulture);
            }
        }
        
        internal static string CalibrationInProgressCommandIngored {
            get {
                return ResourceManager.GetString("CalibrationInProgressCommandIngored", resourceCulture);
            }
        }
        
        internal static string CantChangeAcquisitionParameters {
            get {
                return ResourceManager.GetString("CantChangeAcquisitionParameters", resourceCulture);
            }
        }
        
        internal static string CantChangeModeDuringAcquisition {
            get {
                return ResourceManager.GetString("CantChangeModeDuringAcquisition", resourceCulture);
            }
        }
        
        internal static string CantSetElectrodePdH {
            get {
                return ResourceManager.GetString("CantSetElectrodePdH", resourceCulture);
            }
        }
        
        internal static string CantTurnOffCellDuringAcquisition {
            get {
                return ResourceManager.GetString("CantTurnOffCellDuringAcquisition", resourceCulture);
            }
        }
        
        internal static string CantTurnOnCell {
            get {
                return ResourceManager.GetString("CantTurnOnCell", resourceCulture);
            }
        }
        
        internal static string CellControlDisconnected {
            get {
                return ResourceManager.GetString("CellControlDisconnected", resourceCulture);
            }
        }
        
        internal static string CellMustOnBeforeAcqOn {
            get {
                return ResourceManager.GetString("CellMustOnBeforeAcqOn", resourceCulture);
            }
        }
        
        internal static string CellOffTooEarly {
            get {
                return ResourceManager.GetString("CellOffTooEarly", resourceCulture);
            }
        }
        
        internal static string CounterExceedsLimit {
            get {
                return ResourceManager.GetString("CounterExceedsLimit", resourceCulture);
            }
        }
        
        internal static string CounterExceedsWarning {
            get {
                return ResourceManager.GetString("CounterExceedsWarning", resourceCulture);
            }
        }
        
        internal static string DemoFileOpenReadErrorFormat {
            get {
                return ResourceManager.GetString("DemoFileOpenReadErrorFormat", resourceCulture);
            }
        }
        
        internal static string DemoFileOpenWriteErrorFormat {
            get {
                return ResourceManager.GetString("DemoFileOpenWriteErrorFormat", resourceCulture);
            }
        }
        
        internal static string DemoFileTooSmallErrorFormat {
            get {
                return ResourceManager.GetString("DemoFileTooSmallErrorFormat", resourceCulture);
            }
        }
        
        internal static string DetectInvalidWaveform {
            get {
                return ResourceManager.GetString("DetectInvalidWaveform", resourceCulture);
            }
        }
        
        internal static string DeviceNotFound {
            get {
                return ResourceManager.GetString("DeviceNotFound", resourceCulture);
            }
        }
        
        internal static string EDValidDataCollectionRate {
            get {
                return ResourceManager.GetString("EDValidDataCollectionRate", resourceCulture);
            }
        }
        
        internal static string EluentAnionOther {
            get {
                return ResourceManager.GetString("EluentAnionOther", resourceCulture);
            }
        }
        
        internal static string EluentBicarbonate {
            get {
                return ResourceManager.GetString("EluentBicarbonate", resourceCulture);
            }
        }
        
        internal static string EluentCarbonate {
            get {
                return ResourceManager.GetString("EluentCarbonate", resourceCulture);
            }
        }
        
        internal static string EluentCarbonateBicarbonate {
            get {
                return ResourceManager.GetString("EluentCarbonateBicarbonate", resourceCulture);
            }
        }
        
        internal static string EluentCarbonateHydroxide {
            get {
                return ResourceManager.GetString("EluentCarbonateHydroxide", resourceCulture);
            }
        }
        
        internal static string EluentCationOther {
            get {
                return ResourceManager.GetString("EluentCationOther", resourceCulture);
            }
        }
        
        internal static string EluentH2SO4 {
            get {
                return ResourceManager.GetString("EluentH2SO4", resourceCulture);
            }
        }
        
        internal static string EluentH2SO4MSA {
            get {
                return ResourceManager.GetString("EluentH2SO4MSA", resourceCulture);
            }
        }
        
        internal static string EluentHydroxide {
            get {
                return ResourceManager.GetString("EluentHydroxide", resourceCulture);
            }
        }
        
        internal static string EluentHydroxideTetraborate {
            get {
                return ResourceManager.GetString("EluentHydroxideTetraborate", resourceCulture);
            }
        }
        
        internal static string EluentMSA {
            get {
                return ResourceManager.GetString("EluentMSA", resourceCulture);
            }
        }
        
        internal static string EluentTetraborate {
            get {
                return ResourceManager.GetString("EluentTetraborate", resourceCulture);
            }
        }
        
        internal static string FirmwareReturnsNullCommandData {
            get {
                return ResourceManager.GetString("FirmwareReturnsNullCommandData", resourceCulture);
            }
        }
        
        internal static string IntAmpCantSetVoltage {
            get {
                return ResourceManager.GetString("IntAmpCantSetVoltage", resourceCulture);
            }
        }
        
        internal static string InvalidAnalyticalEgc {
            get {
                return ResourceManager.GetString("InvalidAnalyticalEgc", resourceCulture);
            }
        }
        
        internal static string InvalidCapillaryEgc {
            get {
                return ResourceManager.GetString("InvalidCapillaryEgc", resourceCulture);
            }
        }
        
        internal static string InvalidSerialNo {
            get {
                return ResourceManager.GetString("InvalidSerialNo", resourceCulture);
            }
        }
        
        internal static string InvalidSerialNoLength {
            get {
                return ResourceManager.GetString("InvalidSerialNoLength", resourceCulture);
            }
        }
        
        internal static string Live {
            get {
                return ResourceManager.GetString("Live", resourceCulture);
            }
        }
        
        internal static string LostCommunication {
            get {
                return ResourceManager.GetString("LostCommunication", resourceCulture);
            }
        }
        
        internal static string MultipleAnanlogOutSource {
            get {
                return ResourceManager.GetString("MultipleAnanlogOutSource", resourceCulture);
            }
        }
        
        internal static string MustSetModeBeforeAcqOn {
            get {
                return ResourceManager.GetString("MustSetModeBeforeAcqOn", resourceCulture);
            }
        }
        
        internal static string NeedPdHToTurnOnElectrodePower {
            get {
                return ResourceManager.GetString("NeedPdHToTurnOnElectrodePower", resourceCulture);
            }
        }
        
        internal static string NoAnanlogOutSource {
            get {
                return ResourceManager.GetString("NoAnanlogOutSource", resourceCulture);
            }
        }
        
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        internal static string NotApplicable {
            get {
                return ResourceManager.GetString("NotApplicable", resourceCulture);
            }
        }
        
        internal static string OnlyMismatchingChannel {
            get {
                return ResourceManager.GetString("OnlyMismatchingChannel", resourceCulture);
            }
        }
        
        internal static string PhOutsideRange {
            get {
                return ResourceManager.GetString("PhOutsideRange", resourceCulture);
            }
        }
        
        internal static string PumpFlowPortNotAvailable {
            get {
                return ResourceManager.GetString("PumpFlowPortNotAvailable", resourceCulture);
            }
        }
        
        internal static string ReadingFromDemoFile {
            get {
                return ResourceManager.GetString("ReadingFromDemoFile", resourceCulture);
            }
        }
        
        internal static string ReasonDisconnect {
            get {
                return ResourceManager.GetString("ReasonDisconnect", resourceCulture);
            }
        }
        
        internal static string ReasonFlow0 {
            get {
                return ResourceManager.GetString("ReasonFlow0", resourceCulture);
            }
        }
        
        internal static string ReasonPumpError {
            get {
                return ResourceManager.GetString("ReasonPumpError", resourceCulture);
            }
        }
        
        internal static string ReasonPumpPriming {
            get {
                return ResourceManager.GetString("ReasonPumpPriming", resourceCulture);
            }
        }
        
        internal static string SetNearestDataCollectionRateForFilitering {
            get {
                return ResourceManager.GetString("SetNearestDataCollectionRateForFilitering", resourceCulture);
            }
        }
        
        internal static string Simulation {
            get {
                return ResourceManager.GetString("Simulation", resourceCulture);
            }
        }
        
        internal static string TemperatureDeviceDoorOpened {
            get {
                return ResourceManager.GetString("TemperatureDeviceDoorOpened", resourceCulture);
            }
        }
        
        internal static string TurnOffCellControl {
            get {
                return ResourceManager.GetString("TurnOffCellControl", resourceCulture);
            }
        }
        
        internal static string TurnOffElectrodePower {
            get {
                return ResourceManager.GetString("TurnOffElectrodePower", resourceCulture);
            }
        }
        
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        internal static string UpdatePropertyNullError {
            get {
                return ResourceManager.GetString("UpdatePropertyNullError", resourceCulture);
            }
        }
        
        internal static string WFBadFirstStepTime {
            get {
                return ResourceManager.GetString("WFBadFirstStepTime", resourceCulture);
            }
        }
        
        internal static string WFBadLastStepTime {
            get {
                return ResourceManager.GetString("WFBadLastStepTime", resourceCulture);
            }
        }
        
        internal static string WFFirstFormBeforeAcquisition {
            get {
                return ResourceManager.GetString("WFFirstFormBeforeAcquisition", resourceCulture);
            }
        }
        
        internal static string WFGainRegionEnd {
            get {
                return ResourceManager.GetString("WFGainRegionEnd", resourceCulture);
            }
        }
        
        internal static string WFGainRegionOnFirstStep {
            get {
                return ResourceManager.GetString("WFGainRegionOnFirstStep", resourceCulture);
            }
        }
        
        internal static string WFGainRegionStart {
            get {
                return ResourceManager.GetString("WFGainRegionStart", resourceCulture);
            }
        }
        
        internal static string WFIntegrationEndsBeforeLastStep {
            get {
                return ResourceManager.GetString("WFIntegrationEndsBeforeLastStep", resourceCulture);
            }
        }
        
        internal static string WFIntegrationPriorLastStep {
            get {
                return ResourceManager.GetString("WFIntegrationPriorLastStep", resourceCulture);
            }
        }
        
        internal static string WFMultipleGainRegion {
            get {
                return ResourceManager.GetString("WFMultipleGainRegion", resourceCulture);
            }
        }
        
        internal static string WFMultipleIntegration {
            get {
                return ResourceManager.GetString("WFMultipleIntegration", resourceCulture);
            }
        }
        
        internal static string WFNoCommands {
            get {
                return ResourceManager.GetString("WFNoCommands", resourceCulture);
            }
        }
        
        internal static string WFNoIntegration {
            get {
                return ResourceManager.GetString("WFNoIntegration", resourceCulture);
            }
        }
        
        internal static string WFNoLastStep {
            get {
                return ResourceManager.GetString("WFNoLastStep", resourceCulture);
            }
        }
        
        internal static string WFNotAllowedInDCAmpMode {
            get {
                return ResourceManager.GetString("WFNotAllowedInDCAmpMode", resourceCulture);
            }
        }
        
        internal static string WFNotAllowedInDcAmp {
            get {
                return ResourceManager.GetString("WFNotAllowedInDcAmp", resourceCulture);
            }
        }
        
        internal static string WFOverlimit {
            get {
                return ResourceManager.GetString("WFOverlimit", resourceCulture);
            }
        }
        
        internal static string WFSamePeriodForMultiForms {
            get {
                return ResourceManager.GetString("WFSamePeriodForMultiForms", resourceCulture);
            }
        }
        
        internal static string WFStepResolution {
            get {
                return ResourceManager.GetString("WFStepResolution", resourceCulture);
            }
        }
        
        internal static string WFTimeDuplicated {
            get {
                return ResourceManager.GetString("WFTimeDuplicated", resourceCulture);
            }
        }
        
        internal static string WFTooLessSteps {
            get {
                return ResourceManager.GetString("WFTooLessSteps", resourceCulture);
            }
        }
        
        internal static string WFTooManySteps {
            get {
                return ResourceManager.GetString("WFTooManySteps", resourceCulture);
            }
        }
        
        internal static string WarningExceedsLimit {
            get {
                return ResourceManager.GetString("WarningExceedsLimit", resourceCulture);
            }
        }
        
        internal static string pHCalibrationFailed {
            get {
                return ResourceManager.GetString("pHCalibrationFailed", resourceCulture);
            }
        }
        
        internal static string pHSlopeIgnoredDueTopHOffsetFailed {
            get {
                return ResourceManager.GetString("pHSlopeIgnoredDueTopHOffsetFailed", resourceCulture);
            }
        }
    }
}
