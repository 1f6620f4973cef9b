/*
 * Holds the driver's shared constants: text names, counts, sizes, default values and min/max
 * ranges, plus one firmware version check. Every field is static readonly, so each value is set
 * once when the class is first used and cannot be reassigned afterwards. Two fields are computed
 * from fields above them (MaxInputStateDevices and DamperTCDefault), so the order of the
 * declarations matters. IsOldFirmware is the only method, and it reads the three OldFirmware*Max
 * bytes declared further down.
 */
using System;

using Common = Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Static field initializers run in the order they are written, during type initialization. If
    /// a field is moved above a field it reads, it sees that field's default value instead: null
    /// for an array reference, which throws while the type initializes, or 0.0 for a double.
    /// </summary>
    static class Definitions
    {
        #region *** Support ICS_5000 ***

        /// <summary>
        /// Returns true only when major.minor.build is strictly older than
        /// OldFirmwareMajorVersionMax.OldFirmwareMinorVersionMax.OldFirmwareBuildVersionMax, which
        /// is currently 1.1.24, so the boundary itself counts as new. Traced: 1.1.23 gives true and
        /// 1.1.24 gives false; 1.0.99 gives true because minor 0 &lt; 1; 1.2.0 gives false; 0.9.200
        /// gives true because major 0 &lt; 1; 2.0.0 gives false.
        /// </summary>
        public static bool IsOldFirmware(byte major, byte minor, byte build)
        {
            // The nested conditionals compare one part at a time, as a lexicographic order. The
            // next part is compared only when the current part equals its threshold; otherwise a
            // strict less-than on the current part decides.
            return major == OldFirmwareMajorVersionMax ? minor == OldFirmwareMinorVersionMax ? build < OldFirmwareBuildVersionMax
                : minor < OldFirmwareMinorVersionMax
            : major < OldFirmwareMajorVersionMax;
        }
        #endregion

        #region Enumration
        /// <summary>
        /// Members take the values 0 to 3 in order, so TtlInput1 through TtlInput4 line up by index
        /// with TtlInputConfigNodes[0] through [3].
        /// </summary>
        internal enum InputPort
        {
            TtlInput1,
            TtlInput2,
            TtlInput3,
            TtlInput4,
            /// <summary>
            /// TtlInputCount is 4, the number of TTL inputs listed before it. A loop written as
            /// "&lt; TtlInputCount" visits only the four TTL inputs.
            /// </summary>
            TtlInputCount,
            /// <summary>
            /// InjectValve reuses the value 4, so it compares equal to TtlInputCount. Casting 4 to
            /// InputPort cannot tell the two apart, and converting that value to a name may give
            /// either member. Adding a TTL member above TtlInputCount raises both values together.
            /// </summary>
            InjectValve = TtlInputCount,
        };
        #endregion

        #region Member variables
        /// <summary>
        /// Holds four entries in InputPort order, and its Length sets MaxInputStateDevices. The
        /// readonly keyword fixes only the array reference: code with access can still overwrite
        /// single elements.
        /// </summary>
        internal static readonly Common.ConfigNode[] TtlInputConfigNodes = { Common.ConfigNode.TtlInput1, Common.ConfigNode.TtlInput2, Common.ConfigNode.TtlInput3, Common.ConfigNode.TtlInput4 };
        internal static readonly int MicroLiterPrecision = 1;
        internal static readonly int MilliLiterPrecision = 3;
        internal static readonly int PressureLimitDigits = 2;
        /// <summary>
        /// ProductName and ModelNo hold the same text but are separate fields, so changing one
        /// leaves the other unchanged.
        /// </summary>
        public static readonly string ProductName = "Integrion";
        public static readonly int MethodStructureSize = 40;
        public static readonly int CalibrationStructureSize = 8;
        public static readonly int PollInterval = 500;
        /// <summary>
        /// Composite format with three placeholders. For example, string.Format(VersionFormat, 1,
        /// 1, 24) yields "1.1.24", the same dotted shape as DefaultFirmwareVersion.
        /// </summary>
        public static readonly string VersionFormat = "{0}.{1}.{2}";
        public static readonly string Boot = "Boot";
        public static readonly string Block = "Block";
        public static readonly string Id = "Id";
        public static readonly string Unique = "Unique";
        public static readonly string ModelNo = "Integrion";
        /// <summary>
        /// Read as its three parts, 0.0.0 counts as old firmware under IsOldFirmware, because major
        /// 0 &lt; 1.
        /// </summary>
        public static readonly string DefaultFirmwareVersion = "0.0.0";
        public static readonly int BufferSize = 32;
        /// <summary>
        /// These three bytes, read together by IsOldFirmware, form the exclusive boundary 1.1.24.
        /// Raising any one of them moves more versions into the old range.
        /// </summary>
        public static readonly byte OldFirmwareMajorVersionMax = 1;
        public static readonly byte OldFirmwareMinorVersionMax = 1;
        public static readonly byte OldFirmwareBuildVersionMax = 24;
        public static readonly int MaxNumberOfErrors = 100;
        public static readonly int DelayTerminationTimeout = 600;
        public static readonly string PumpMode = "PumpMode";
        public static readonly string Version = "Version";
        public static readonly int MaxPumpModes = 2;
        public static readonly int MaxPeristalticPumpModes = 2;
        public static readonly string Disable = "Disable";
        public static readonly string Infinite = "Infinite";
        public static readonly string PercentALevel = "%A_Level";
        public static readonly string WasteLevel = "WasteLevel";
        public static readonly string PercentARemainTime = "%A_RemainTime";
        public static readonly string WasteRemainTime = "WasteRemainTime";
        public static readonly string Unknown = "Unknown";
        public static readonly string PercentAWarningLimit = "%A_WarningLImit";
        public static readonly string WasteWarningLimit = "WasteWarningLimit";
        public static readonly int MaxEGCConnectedStates = 1;
        public static readonly int MaxEluentValveStates = 1;
        public static readonly string EGC1Connected = "EGC1_Connected";
        public static readonly string EGC2Connected = "EGC2_Connected";
        public static readonly string EGC3Connected = "EGC3_Connected";
        public static readonly string EluentValve = "EluentValve";
        public static readonly string EluentBottleLevel = "EluentBottleLevel";
        public static readonly string ChannelPressure = "Channel_Pressure";
        public static readonly string State = "State";
        public static readonly string Duration = "Duration";
        public static readonly int MaxRelays = 2;
        /// <summary>
        /// Independent of InputPort and TtlInputConfigNodes, which describe four TTL inputs;
        /// nothing here ties the two counts together.
        /// </summary>
        public static readonly int MaxTtls = 2;
        public static readonly int MaxLowPressureValves = 2;
        public static readonly string Valve2StateA = "A";
        public static readonly string Valve2StateB = "B";
        /// <summary>
        /// Evaluates to 4 during type initialization, from TtlInputConfigNodes.Length. It stays
        /// correct only while that array is declared above this line.
        /// </summary>
        public static readonly int MaxInputStateDevices = Definitions.TtlInputConfigNodes.Length;
        public static readonly int MaxPeristalticPumps = 2;
        public static readonly string Speed = "Speed";
        public static readonly string OnDuration = "OnDuration";
        public static readonly string OffDuration = "OffDuration";
        public static readonly string ColumnPlateTemp = "ColumnPlateTemp";
        /// <summary>
        /// ColumnHeaterContrl and ColumnHeaterCtrl hold the identical text "ColumnHeaterCtrl", so
        /// code using either field gets equal strings. Changing one does not change the other.
        /// </summary>
        public static readonly string ColumnHeaterContrl = "ColumnHeaterCtrl";
        public static readonly string LeakAbort = "LeakAbort";
        public static readonly string ColumnHeaterCtrl = "ColumnHeaterCtrl";
        public static readonly string ICCubeSuppressorOption = "ICCubeSuppressorOption";
        public static readonly string CRDOption = "CRDOption";
        public static readonly string RfidOption = "RfidOption";
        public static readonly string DegasControl = "DegasControl";
        public static readonly string DegasStatus = "DegasStatus";
        /// <summary>
        /// Index 0 is "No" and index 1 is "Yes", so a flag mapped with false as 0 and true as 1
        /// selects the matching word.
        /// </summary>
        public static readonly string[] NoYes = { "No", "Yes" };
        public static readonly string EluentDegasserOption = "EluentDegasserOption";
        public static readonly string CompressionRatio = "CompressionRatio";
        public static readonly string PrimaryHeadPosition = "PrimaryHeadPosition";
        public static readonly string SecondaryHeadPosition = "SecondaryHeadPosition";
        public static readonly string PrimaryHeadPressure = "PrimaryHeadPressure";

        public static readonly string ResetPumpMotorToHome = "ResetPumpMotorToHome";
        public static readonly string DeviceType = "DeviceType";
        public static readonly string None = "None";

        /// <summary>
        /// Each temperature group is a Min, Max and Default triple whose default lies inside its
        /// range: compartment 10 to 40 with default 20, column 30 to 80 with default 35, cell
        /// heater 15 to 60 with default 35.
        /// </summary>
        public static readonly double CompartmentTCMin = 10.0;
        public static readonly double CompartmentTCMax = 40.0;
        public static readonly double CompartmentTCDefault = 20.0;
        public static readonly double ColumnTCMin = 30.0;
        public static readonly double ColumnTCMax = 80.0;
        public static readonly double ColumnTCDefault = 35.0;
        public static readonly double CellHeaterMin = 15.0;
        public static readonly double CellHeaterMax = 60.0;
        public static readonly double CellHeaterDefault = 35.0;
        public static readonly double DamperTCMin = 30.0;
        public static readonly double DamperTCMax = 45.0;
        /// <summary>
        /// Reads DamperTCMin at type initialization, giving 30.0, the bottom of the 30 to 45 range.
        /// It must stay below DamperTCMin in the file, or it would pick up 0.0.
        /// </summary>
        public static readonly double DamperTCDefault = DamperTCMin;
        public static readonly float FlowDefault = 0.5f;
        public static readonly float PressureDefaultValue = 0.0f;
        /// <summary>
        /// Both lower limits and the default value are 0, and the upper limit is 5000, so the
        /// default pressure sits at the bottom of the default limit range.
        /// </summary>
        public static readonly float PressureDefaultLowerLimitNoEG = 0.0f;
        public static readonly float PressureDefaultLowerLimit = 0.0f;
        public static readonly float PressureDefaultUpperLimit = 5000.0f;
        /// <summary>
        /// Two entries, one for each of the two peristaltic pumps counted by MaxPeristalticPumps.
        /// The array and that count are not linked in code, so changing one does not resize the
        /// other.
        /// </summary>
        public static readonly string[] PeristalticPumpDefaultNames = { "Peristaltic_Pump_1", "Peristaltic_Pump_2" };

        public static readonly string Function = "Function";
        public static readonly string PumpPrimaryOverlap = "PumpPrimaryOverlap";
        public static readonly string SetPumpPrimaryOverlap = "SetPumpPrimaryOverlap";
        /// <summary>
        /// Each calibration quantity has a current, previous and factory entry, each with a value
        /// and a date. The stored text shortens these to Cur, Prev and Fac, so search for the field
        /// names rather than the text.
        /// </summary>
        public static readonly string FlowRateSlopeCurrentValue = "FlowRateSlopeCurVal";
        public static readonly string FlowRateSlopePreviousValue = "FlowRateSlopePrevVal";
        public static readonly string FlowRateSlopeFactoryValue = "FlowRateSlopeFacVal";
        public static readonly string FlowRateSlopeCurrentDate = "FlowRateSlopeCurDate";
        public static readonly string FlowRateSlopePreviousDate = "FlowRateSlopePrevDate";
        public static readonly string FlowRateSlopeFactoryDate = "FlowRateSlopeFacDate";
        public static readonly string PressureSlopeCurrentValue = "PressureSlopeCurVal";
        public static readonly string PressureSlopePreviousValue = "PressureSlopePrevVal";
        public static readonly string PressureSlopeFactoryValue = "PressureSlopeFacVal";
        public static readonly string PressureSlopeCurrentDate = "PressureSlopeCurDate";
        public static readonly string PressureSlopePreviousDate = "PressureSlopePrevDate";
        public static readonly string PressureSlopeFactoryDate = "PressureSlopeFacDate";
        public static readonly string PressureOffsetCurrentValue = "PressureOffsetCurVal";
        public static readonly string PressureOffsetPreviousValue = "PressureOffsetPrevVal";
        public static readonly string PressureOffsetFactoryValue = "PressureOffsetFacVal";
        public static readonly string PressureOffsetCurrentDate = "PressureOffsetCurDate";
        public static readonly string PressureOffsetPreviousDate = "PressureOffsetPrevDate";
        public static readonly string PressureOffsetFactoryDate = "PressureOffsetFacDate";
        public static readonly string PressureADCCount = "PressureADC_Count";
        public static readonly string PrimaryPressureADCCount = "PrimaryPressureADC_Count";
        public static readonly string PumpDeviceName = "PumpDeviceName";
        public static readonly string IonCount = "IonCount";
        public static readonly string EGDegasserOption = "EGDegasserOption";
        public static readonly string EGCVoltage = "EgcVoltage";
        public static readonly string EGCCurrent = "EgcCurrent";
        public static readonly string CartridgeType = "CartridgeType";
        public static readonly string RemainingPercentageThreshold = "RemainingPercentageThreshold";
        public static readonly string CartridgeRemainingPercentage = "CartridgeRemainingPercentage";
        public static readonly string CartridgeExpirationDate = "CartridgeExpirationDate";
        public static readonly string Curve = "Curve";
        public static readonly string CartridgeNumber = "CartridgeNumber";
        public static readonly string InstConcentration = "InstConcentration";
        public static readonly string Concentration = "Concentration";
        public static readonly string PressureOffset = "PressureOffset";
        public static readonly string PressureSlope = "PressureSlope";
        public static readonly string PressureSlopeParameter = "PressureSlopeParameter";
        public static readonly string FlowRate = "FlowRate";
        public static readonly string FlowRateParameter = "FlowRateParameter";
        public static readonly string FineDACValue = "FineDACValue";
        public static readonly string CoarseDACValue = "CoarseDACValue";
        public static readonly string OffsetCalibrationMode = "OffsetCalibrationMode";
        /// <summary>
        /// The DAC and ADC groups use the same current, previous and factory scheme as the groups
        /// above, but the value and date fields alternate here.
        /// </summary>
        public static readonly string DACOffsetCurrentValue = "DACOffsetCurVal";
        public static readonly string DACOffsetCurrentDate = "DACOffsetCurDate";
        public static readonly string DACOffsetPreviousValue = "DACOffsetPrevVal";
        public static readonly string DACOffsetPreviousDate = "DACOffsetPrevDate";
        public static readonly string DACOffsetFactoryValue = "DACOffsetFacVal";
        public static readonly string DACOffsetFactoryDate = "DACOffsetFacDate";
        public static readonly string DACSlopeCurrentValue = "DACSlopeCurVal";
        public static readonly string DACSlopeCurrentDate = "DACSlopeCurDate";
        public static readonly string DACSlopePreviousValue = "DACSlopePrevVal";
        public static readonly string DACSlopePreviousDate = "DACSlopePrevDate";
        public static readonly string DACSlopeFactoryValue = "DACSlopeFacVal";
        public static readonly string DACSlopeFactoryDate = "DACSlopeFacDate";
        public static readonly string CoarseFineDACRatioCurrentValue = "DACCoarseFineRatioCurVal";
        public static readonly string CoarseFineDACRatioCurrentDate = "DACCoarseFineRatioCurDate";
        public static readonly string CoarseFineDACRatioPreviousValue = "DACCoarseFineRatioPrevVal";
        public static readonly string CoarseFineDACRatioPreviousDate = "DACCoarseFineRatioPrevDate";
        public static readonly string CoarseFineDACRatioFactoryValue = "DACCoarseFineRatioFacVal";
        public static readonly string CoarseFineDACRatioFactoryDate = "DACCoarseFineRatioFacDate";
        public static readonly string ADCSlopeCurrentValue = "ADCSlopeCurVal";
        public static readonly string ADCSlopeCurrentDate = "ADCSlopeCurDate";
        public static readonly string ADCSlopePreviousValue = "ADCSlopePrevVal";
        public static readonly string ADCSlopePreviousDate = "ADCSlopePrevDate";
        public static readonly string ADCSlopeFactoryValue = "ADCSlopeFacVal";
        public static readonly string ADCSlopeFactoryDate = "ADCSlopeFacDate";
        /// <summary>
        /// Seven entries at indices 0 to 6, so SlopeParameterN is found at index N - 1. For
        /// example, "SlopeParameter7" is element 6.
        /// </summary>
        public static readonly string[] SlopeParameters = { "SlopeParameter1", "SlopeParameter2", "SlopeParameter3", "SlopeParameter4", "SlopeParameter5", "SlopeParameter6", "SlopeParameter7" };
        public static readonly string Offset = "Offset";
        public static readonly string Slope = "Slope";
        public static readonly string PumpRampStatus = "PumpRampStatus";
        public static readonly string FastPressurization = "FastPressurization";
        /// <summary>
        /// Index 0 is "NotRamping" and index 1 is "Ramping", so a 0/1 ramp flag selects its text
        /// directly.
        /// </summary>
        public static readonly string[] PumpRampStates = { "NotRamping", "Ramping" };

        public static readonly string AmbientTemp = "AmbientTemperature";
        public static readonly string DAC = "DAC";
        public static readonly string ADC = "ADC";

        /// <summary>
        /// This string and InputPort.InjectValve share a name but are unrelated: one is the text
        /// "InjectValve", the other is the enum value 4.
        /// </summary>
        public static readonly string InjectValve = "InjectValve";

        // Integrion

        public static readonly string TtlInput1 = "TTL_Input_1";
        /// <summary>
        /// These TTL name strings are separate from the InputPort members and the ConfigNode values
        /// of similar names, so renaming one leaves the others unchanged.
        /// </summary>
        public static readonly string TtlInput2 = "TTL_Input_2";
        public static readonly string TtlInput3 = "TTL_Input_3";
        public static readonly string TtlInput4 = "TTL_Input_4";

        // PS Constants
        public static readonly float PS21PowerSupplyChannelCurrentLimitMax = 500;
        public static readonly float PS22PowerSupplyChannelCurrentLimitMax = 240;
        public static readonly float PS21PowerSupplyChannelVoltageLimitMax = 24;
        public static readonly float PS22PowerSupplyChannelVoltageLimitMax = 24;

        public static readonly string Position = "Position";


        #endregion

    }
}
