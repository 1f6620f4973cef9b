namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId", typeof(HelpId).Assembly);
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
        
        internal static string ADCDACSlopeCalibration {
            get {
                return ResourceManager.GetString("ADCDACSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string ActualFlow {
            get {
                return ResourceManager.GetString("ActualFlow", resourceCulture);
            }
        }
        
        internal static string AmbientTemp {
            get {
                return ResourceManager.GetString("AmbientTemp", resourceCulture);
            }
        }
        
        internal static string ApproveConsumables {
            get {
                return ResourceManager.GetString("ApproveConsumables", resourceCulture);
            }
        }
        
        internal static string AssignRfidDevice {
            get {
                return ResourceManager.GetString("AssignRfidDevice", resourceCulture);
            }
        }
        
        internal static string AssignmentStatus {
            get {
                return ResourceManager.GetString("AssignmentStatus", resourceCulture);
            }
        }
        
        internal static string AuxiliaryPumpOperatingMode {
            get {
                return ResourceManager.GetString("AuxiliaryPumpOperatingMode", resourceCulture);
            }
        }
        
        internal static string BicarbonateConcentration {
            get {
                return ResourceManager.GetString("BicarbonateConcentration", resourceCulture);
            }
        }
        
        internal static string BootBlockIdString {
            get {
                return ResourceManager.GetString("BootBlockIdString", resourceCulture);
            }
        }
        
        internal static string BootBlockVersion {
            get {
                return ResourceManager.GetString("BootBlockVersion", resourceCulture);
            }
        }
        
        internal static string CR_TCMode {
            get {
                return ResourceManager.GetString("CR_TCMode", resourceCulture);
            }
        }
        
        internal static string CarbonateConcentration {
            get {
                return ResourceManager.GetString("CarbonateConcentration", resourceCulture);
            }
        }
        
        internal static string CartridgeExpirationDate {
            get {
                return ResourceManager.GetString("CartridgeExpirationDate", resourceCulture);
            }
        }
        
        internal static string CartridgeNumber {
            get {
                return ResourceManager.GetString("CartridgeNumber", resourceCulture);
            }
        }
        
        internal static string CartridgeRemainingThreshold {
            get {
                return ResourceManager.GetString("CartridgeRemainingThreshold", resourceCulture);
            }
        }
        
        internal static string CartridgeType {
            get {
                return ResourceManager.GetString("CartridgeType", resourceCulture);
            }
        }
        
        internal static string ChannelBoardSerialNumber {
            get {
                return ResourceManager.GetString("ChannelBoardSerialNumber", resourceCulture);
            }
        }
        
        internal static string ChannelType {
            get {
                return ResourceManager.GetString("ChannelType", resourceCulture);
            }
        }
        
        internal static string Connector {
            get {
                return ResourceManager.GetString("Connector", resourceCulture);
            }
        }
        
        internal static string ConsumablesApproved {
            get {
                return ResourceManager.GetString("ConsumablesApproved", resourceCulture);
            }
        }
        
        internal static string CrtcCurrentLimitSetPoint {
            get {
                return ResourceManager.GetString("CrtcCurrentLimitSetPoint", resourceCulture);
            }
        }
        
        internal static string CrtcEluentPurifier {
            get {
                return ResourceManager.GetString("CrtcEluentPurifier", resourceCulture);
            }
        }
        
        internal static string CrtcSubDevice {
            get {
                return ResourceManager.GetString("CrtcSubDevice", resourceCulture);
            }
        }
        
        internal static string CrtcVoltageSetPoint {
            get {
                return ResourceManager.GetString("CrtcVoltageSetPoint", resourceCulture);
            }
        }
        
        internal static string CurrentLimit {
            get {
                return ResourceManager.GetString("CurrentLimit", resourceCulture);
            }
        }
        
        internal static string CurrentSetPoint {
            get {
                return ResourceManager.GetString("CurrentSetPoint", resourceCulture);
            }
        }
        
        internal static string Curve {
            get {
                return ResourceManager.GetString("Curve", resourceCulture);
            }
        }
        
        internal static string DateOfFactoryADCSlopeCalibration {
            get {
                return ResourceManager.GetString("DateOfFactoryADCSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfFactoryDACOffsetCalibration {
            get {
                return ResourceManager.GetString("DateOfFactoryDACOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfFactoryDACSlopeCalibration {
            get {
                return ResourceManager.GetString("DateOfFactoryDACSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfFactoryOffsetCalibration {
            get {
                return ResourceManager.GetString("DateOfFactoryOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfFactorySlopeCalibration {
            get {
                return ResourceManager.GetString("DateOfFactorySlopeCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfLastADCSlopeCalibration {
            get {
                return ResourceManager.GetString("DateOfLastADCSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfLastDACOffsetCalibration {
            get {
                return ResourceManager.GetString("DateOfLastDACOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfLastDACSlopeCalibration {
            get {
                return ResourceManager.GetString("DateOfLastDACSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfLastOffsetCalibration {
            get {
                return ResourceManager.GetString("DateOfLastOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfLastSlopeCalibration {
            get {
                return ResourceManager.GetString("DateOfLastSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfPreviousADCSlopeCalibration {
            get {
                return ResourceManager.GetString("DateOfPreviousADCSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfPreviousDACOffsetCalibration {
            get {
                return ResourceManager.GetString("DateOfPreviousDACOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfPreviousDACSlopeCalibration {
            get {
                return ResourceManager.GetString("DateOfPreviousDACSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfPreviousOffsetCalibration {
            get {
                return ResourceManager.GetString("DateOfPreviousOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string DateOfPreviousSlopeCalibration {
            get {
                return ResourceManager.GetString("DateOfPreviousSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string DegasOption {
            get {
                return ResourceManager.GetString("DegasOption", resourceCulture);
            }
        }
        
        internal static string DeleteRfidDevice {
            get {
                return ResourceManager.GetString("DeleteRfidDevice", resourceCulture);
            }
        }
        
        internal static string DisapproveConsumables {
            get {
                return ResourceManager.GetString("DisapproveConsumables", resourceCulture);
            }
        }
        
        internal static string DoorSwitchSensor {
            get {
                return ResourceManager.GetString("DoorSwitchSensor", resourceCulture);
            }
        }
        
        internal static string EGCCurrent {
            get {
                return ResourceManager.GetString("EGCCurrent", resourceCulture);
            }
        }
        
        internal static string EGCIonCountValue {
            get {
                return ResourceManager.GetString("EGCIonCountValue", resourceCulture);
            }
        }
        
        internal static string EGCMode {
            get {
                return ResourceManager.GetString("EGCMode", resourceCulture);
            }
        }
        
        internal static string EGCVoltage {
            get {
                return ResourceManager.GetString("EGCVoltage", resourceCulture);
            }
        }
        
        internal static string EGCoarseDac {
            get {
                return ResourceManager.GetString("EGCoarseDac", resourceCulture);
            }
        }
        
        internal static string EGFineDac {
            get {
                return ResourceManager.GetString("EGFineDac", resourceCulture);
            }
        }
        
        internal static string EGOffsetCalMode {
            get {
                return ResourceManager.GetString("EGOffsetCalMode", resourceCulture);
            }
        }
        
        internal static string EgcConnected {
            get {
                return ResourceManager.GetString("EgcConnected", resourceCulture);
            }
        }
        
        internal static string ElectrolyticsDevice {
            get {
                return ResourceManager.GetString("ElectrolyticsDevice", resourceCulture);
            }
        }
        
        internal static string EluentBottleLevel {
            get {
                return ResourceManager.GetString("EluentBottleLevel", resourceCulture);
            }
        }
        
        internal static string EluentConcentration {
            get {
                return ResourceManager.GetString("EluentConcentration", resourceCulture);
            }
        }
        
        internal static string EluentGeneratorDevice {
            get {
                return ResourceManager.GetString("EluentGeneratorDevice", resourceCulture);
            }
        }
        
        internal static string FirmwareVersion {
            get {
                return ResourceManager.GetString("FirmwareVersion", resourceCulture);
            }
        }
        
        internal static string ForceLocalUpdate {
            get {
                return ResourceManager.GetString("ForceLocalUpdate", resourceCulture);
            }
        }
        
        internal static string H2S04Concentration {
            get {
                return ResourceManager.GetString("H2S04Concentration", resourceCulture);
            }
        }
        
        internal static string Heater {
            get {
                return ResourceManager.GetString("Heater", resourceCulture);
            }
        }
        
        internal static string HydroxideConcentration {
            get {
                return ResourceManager.GetString("HydroxideConcentration", resourceCulture);
            }
        }
        
        internal static string InstCurrent {
            get {
                return ResourceManager.GetString("InstCurrent", resourceCulture);
            }
        }
        
        internal static string InstVoltage {
            get {
                return ResourceManager.GetString("InstVoltage", resourceCulture);
            }
        }
        
        internal static string InstantaneiouCurrent {
            get {
                return ResourceManager.GetString("InstantaneiouCurrent", resourceCulture);
            }
        }
        
        internal static string InstantaneousEluentConcentration {
            get {
                return ResourceManager.GetString("InstantaneousEluentConcentration", resourceCulture);
            }
        }
        
        internal static string InstantaneousVoltage {
            get {
                return ResourceManager.GetString("InstantaneousVoltage", resourceCulture);
            }
        }
        
        internal static string LeakAbort {
            get {
                return ResourceManager.GetString("LeakAbort", resourceCulture);
            }
        }
        
        internal static string LeakStatus {
            get {
                return ResourceManager.GetString("LeakStatus", resourceCulture);
            }
        }
        
        internal static string MSAConcentration {
            get {
                return ResourceManager.GetString("MSAConcentration", resourceCulture);
            }
        }
        
        internal static string MemoryAccess {
            get {
                return ResourceManager.GetString("MemoryAccess", resourceCulture);
            }
        }
        
        internal static string NominalFlow {
            get {
                return ResourceManager.GetString("NominalFlow", resourceCulture);
            }
        }
        
        internal static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        internal static string OffDuration {
            get {
                return ResourceManager.GetString("OffDuration", resourceCulture);
            }
        }
        
        internal static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        internal static string OnDuration {
            get {
                return ResourceManager.GetString("OnDuration", resourceCulture);
            }
        }
        
        internal static string OneWireDataReady {
            get {
                return ResourceManager.GetString("OneWireDataReady", resourceCulture);
            }
        }
        
        internal static string OperatingMode {
            get {
                return ResourceManager.GetString("OperatingMode", resourceCulture);
            }
        }
        
        internal static string OtherEluent {
            get {
                return ResourceManager.GetString("OtherEluent", resourceCulture);
            }
        }
        
        internal static string PeristalticPump {
            get {
                return ResourceManager.GetString("PeristalticPump", resourceCulture);
            }
        }
        
        internal static string PowerMode {
            get {
                return ResourceManager.GetString("PowerMode", resourceCulture);
            }
        }
        
        internal static string PowerSupplyChannelDevice {
            get {
                return ResourceManager.GetString("PowerSupplyChannelDevice", resourceCulture);
            }
        }
        
        internal static string PowerSupplyConfiguration {
            get {
                return ResourceManager.GetString("PowerSupplyConfiguration", resourceCulture);
            }
        }
        
        internal static string PowerSupplyMode {
            get {
                return ResourceManager.GetString("PowerSupplyMode", resourceCulture);
            }
        }
        
        internal static string PowerSupplyType {
            get {
                return ResourceManager.GetString("PowerSupplyType", resourceCulture);
            }
        }
        
        internal static string PowertLimit {
            get {
                return ResourceManager.GetString("PowertLimit", resourceCulture);
            }
        }
        
        internal static string Pressure {
            get {
                return ResourceManager.GetString("Pressure", resourceCulture);
            }
        }
        
        internal static string PressureLimit {
            get {
                return ResourceManager.GetString("PressureLimit", resourceCulture);
            }
        }
        
        internal static string PressureValue {
            get {
                return ResourceManager.GetString("PressureValue", resourceCulture);
            }
        }
        
        internal static string Prime {
            get {
                return ResourceManager.GetString("Prime", resourceCulture);
            }
        }
        
        internal static string PumpCheck {
            get {
                return ResourceManager.GetString("PumpCheck", resourceCulture);
            }
        }
        
        internal static string PumpDegas {
            get {
                return ResourceManager.GetString("PumpDegas", resourceCulture);
            }
        }
        
        internal static string PumpDegasMode {
            get {
                return ResourceManager.GetString("PumpDegasMode", resourceCulture);
            }
        }
        
        internal static string PumpDegasStatus {
            get {
                return ResourceManager.GetString("PumpDegasStatus", resourceCulture);
            }
        }
        
        internal static string PumpDeviceName {
            get {
                return ResourceManager.GetString("PumpDeviceName", resourceCulture);
            }
        }
        
        internal static string PumpMode {
            get {
                return ResourceManager.GetString("PumpMode", resourceCulture);
            }
        }
        
        internal static string PumpPrimeDuration {
            get {
                return ResourceManager.GetString("PumpPrimeDuration", resourceCulture);
            }
        }
        
        internal static string PumpPrimeFlowRate {
            get {
                return ResourceManager.GetString("PumpPrimeFlowRate", resourceCulture);
            }
        }
        
        internal static string PumpSlopeCalibration {
            get {
                return ResourceManager.GetString("PumpSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string PumpSpeed {
            get {
                return ResourceManager.GetString("PumpSpeed", resourceCulture);
            }
        }
        
        internal static string QarAsymmetry {
            get {
                return ResourceManager.GetString("QarAsymmetry", resourceCulture);
            }
        }
        
        internal static string QarEfficiency {
            get {
                return ResourceManager.GetString("QarEfficiency", resourceCulture);
            }
        }
        
        internal static string QarFlowRate {
            get {
                return ResourceManager.GetString("QarFlowRate", resourceCulture);
            }
        }
        
        internal static string QarPressure {
            get {
                return ResourceManager.GetString("QarPressure", resourceCulture);
            }
        }
        
        internal static string QarResolution {
            get {
                return ResourceManager.GetString("QarResolution", resourceCulture);
            }
        }
        
        internal static string QarRetentionTime {
            get {
                return ResourceManager.GetString("QarRetentionTime", resourceCulture);
            }
        }
        
        internal static string RealTimeMaxCurrentSeen {
            get {
                return ResourceManager.GetString("RealTimeMaxCurrentSeen", resourceCulture);
            }
        }
        
        internal static string RealTimeMaxVoltageSeen {
            get {
                return ResourceManager.GetString("RealTimeMaxVoltageSeen", resourceCulture);
            }
        }
        
        internal static string RealTimeMaximumFlowRateSeen {
            get {
                return ResourceManager.GetString("RealTimeMaximumFlowRateSeen", resourceCulture);
            }
        }
        
        internal static string RealTimeMaximumPressureSeen {
            get {
                return ResourceManager.GetString("RealTimeMaximumPressureSeen", resourceCulture);
            }
        }
        
        internal static string RealTimeMaximumTemperatureSeen {
            get {
                return ResourceManager.GetString("RealTimeMaximumTemperatureSeen", resourceCulture);
            }
        }
        
        internal static string RealTimeTotalInjections {
            get {
                return ResourceManager.GetString("RealTimeTotalInjections", resourceCulture);
            }
        }
        
        internal static string RealTimeVolumeOfInjections {
            get {
                return ResourceManager.GetString("RealTimeVolumeOfInjections", resourceCulture);
            }
        }
        
        internal static string RemainingThreshold {
            get {
                return ResourceManager.GetString("RemainingThreshold", resourceCulture);
            }
        }
        
        internal static string ResultOfFactoryADCSlopeCalibration {
            get {
                return ResourceManager.GetString("ResultOfFactoryADCSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfFactoryDACOffsetCalibration {
            get {
                return ResourceManager.GetString("ResultOfFactoryDACOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfFactoryDACSlopeCalibration {
            get {
                return ResourceManager.GetString("ResultOfFactoryDACSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfFactoryOffsetCalibration {
            get {
                return ResourceManager.GetString("ResultOfFactoryOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfFactorySlopeCalibration {
            get {
                return ResourceManager.GetString("ResultOfFactorySlopeCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfLastADCSlopeCalibration {
            get {
                return ResourceManager.GetString("ResultOfLastADCSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfLastDACOffsetCalibration {
            get {
                return ResourceManager.GetString("ResultOfLastDACOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfLastDACSlopeCalibration {
            get {
                return ResourceManager.GetString("ResultOfLastDACSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfLastOffsetCalibration {
            get {
                return ResourceManager.GetString("ResultOfLastOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfLastSlopeCalibration {
            get {
                return ResourceManager.GetString("ResultOfLastSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfPreviousADCSlopeCalibration {
            get {
                return ResourceManager.GetString("ResultOfPreviousADCSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfPreviousDACOffsetCalibration {
            get {
                return ResourceManager.GetString("ResultOfPreviousDACOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfPreviousDACSlopeCalibration {
            get {
                return ResourceManager.GetString("ResultOfPreviousDACSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfPreviousOffsetCalibration {
            get {
                return ResourceManager.GetString("ResultOfPreviousOffsetCalibration", resourceCulture);
            }
        }
        
        internal static string ResultOfPreviousSlopeCalibration {
            get {
                return ResourceManager.GetString("ResultOfPreviousSlopeCalibration", resourceCulture);
            }
        }
        
        internal static string RfModSerNo {
            get {
                return ResourceManager.GetString("RfModSerNo", resourceCulture);
            }
        }
        
        internal static string RfModVer {
            get {
                return ResourceManager.GetString("RfModVer", resourceCulture);
            }
        }
        
        internal static string RfidApprove {
            get {
                return ResourceManager.GetString("RfidApprove", resourceCulture);
            }
        }
        
        internal static string RfidIndex {
            get {
                return ResourceManager.GetString("RfidIndex", resourceCulture);
            }
        }
        
        internal static string RfidLastGuardColumnPairedProductId {
            get {
                return ResourceManager.GetString("RfidLastGuardColumnPairedProductId", resourceCulture);
            }
        }
        
        internal static string RfidLastGuardColumnPairedSerialNumber {
            get {
                return ResourceManager.GetString("RfidLastGuardColumnPairedSerialNumber", resourceCulture);
            }
        }
        
        internal static string RfidLastSeparatorColumnPairedProductId {
            get {
                return ResourceManager.GetString("RfidLastSeparatorColumnPairedProductId", resourceCulture);
            }
        }
        
        internal static string RfidLastSeparatorColumnPairedSerialNumber {
            get {
                return ResourceManager.GetString("RfidLastSeparatorColumnPairedSerialNumber", resourceCulture);
            }
        }
        
        internal static string RfidMemoryAccess {
            get {
                return ResourceManager.GetString("RfidMemoryAccess", resourceCulture);
            }
        }
        
        internal static string RfidMemoryAccessDisable {
            get {
                return ResourceManager.GetString("RfidMemoryAccessDisable", resourceCulture);
            }
        }
        
        internal static string RfidMemoryAccessEnable {
            get {
                return ResourceManager.GetString("RfidMemoryAccessEnable", resourceCulture);
            }
        }
        
        internal static string RfidReady {
            get {
                return ResourceManager.GetString("RfidReady", resourceCulture);
            }
        }
        
        internal static string RfidRegion {
            get {
                return ResourceManager.GetString("RfidRegion", resourceCulture);
            }
        }
        
        internal static string RfidRescan {
            get {
                return ResourceManager.GetString("RfidRescan", resourceCulture);
            }
        }
        
        internal static string RfidRescanStatus {
            get {
                return ResourceManager.GetString("RfidRescanStatus", resourceCulture);
            }
        }
        
        internal static string RfidSaveUserData {
            get {
                return ResourceManager.GetString("RfidSaveUserData", resourceCulture);
            }
        }
        
        internal static string RfidScanUserData {
            get {
                return ResourceManager.GetString("RfidScanUserData", resourceCulture);
            }
        }
        
        internal static string RfidScanUserDataStatus {
            get {
                return ResourceManager.GetString("RfidScanUserDataStatus", resourceCulture);
            }
        }
        
        internal static string RfidTagDataStale {
            get {
                return ResourceManager.GetString("RfidTagDataStale", resourceCulture);
            }
        }
        
        internal static string SaveUserData {
            get {
                return ResourceManager.GetString("SaveUserData", resourceCulture);
            }
        }
        
        internal static string SignalDutyCycle {
            get {
                return ResourceManager.GetString("SignalDutyCycle", resourceCulture);
            }
        }
        
        internal static string SignalFrequency {
            get {
                return ResourceManager.GetString("SignalFrequency", resourceCulture);
            }
        }
        
        internal static string SlopeParameter {
            get {
                return ResourceManager.GetString("SlopeParameter", resourceCulture);
            }
        }
        
        internal static string StartMeasurements {
            get {
                return ResourceManager.GetString("StartMeasurements", resourceCulture);
            }
        }
        
        internal static string SuppressorCurrent {
            get {
                return ResourceManager.GetString("SuppressorCurrent", resourceCulture);
            }
        }
        
        internal static string SuppressorCurrentSetpoint {
            get {
                return ResourceManager.GetString("SuppressorCurrentSetpoint", resourceCulture);
            }
        }
        
        internal static string SuppressorDevice {
            get {
                return ResourceManager.GetString("SuppressorDevice", resourceCulture);
            }
        }
        
        internal static string SuppressorMode {
            get {
                return ResourceManager.GetString("SuppressorMode", resourceCulture);
            }
        }
        
        internal static string SuppressorRecommededCurrent {
            get {
                return ResourceManager.GetString("SuppressorRecommededCurrent", resourceCulture);
            }
        }
        
        internal static string SuppressorVoltage {
            get {
                return ResourceManager.GetString("SuppressorVoltage", resourceCulture);
            }
        }
        
        internal static string SuppressorVoltageSetpoint {
            get {
                return ResourceManager.GetString("SuppressorVoltageSetpoint", resourceCulture);
            }
        }
        
        internal static string TagUserDataStale {
            get {
                return ResourceManager.GetString("TagUserDataStale", resourceCulture);
            }
        }
        
        internal static string TetraborateConcentration {
            get {
                return ResourceManager.GetString("TetraborateConcentration", resourceCulture);
            }
        }
        
        internal static string TotalConcentration {
            get {
                return ResourceManager.GetString("TotalConcentration", resourceCulture);
            }
        }
        
        internal static string UserDataStatus {
            get {
                return ResourceManager.GetString("UserDataStatus", resourceCulture);
            }
        }
        
        internal static string VoltageLimit {
            get {
                return ResourceManager.GetString("VoltageLimit", resourceCulture);
            }
        }
        
        internal static string VoltageSetPoint {
            get {
                return ResourceManager.GetString("VoltageSetPoint", resourceCulture);
            }
        }
        
        internal static string VolumeOfInjection {
            get {
                return ResourceManager.GetString("VolumeOfInjection", resourceCulture);
            }
        }
    }
}
