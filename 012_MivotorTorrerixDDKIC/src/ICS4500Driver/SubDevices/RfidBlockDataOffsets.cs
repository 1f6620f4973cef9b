/*
 * Holds fixed byte offsets into an RFID tag's user-data block, with one static class per
 * consumable type, plus the shared sizes and counts the block encoders use to walk those offsets.
 * Every type places DateOfFirstInstall at the same position, 380, and lays its other fields at
 * descending offsets below it. CrdCrsBlockData.ToBytes reads the CrdCrs offsets along with
 * WeeklyBlockSize, TotalWeeks and TotalEluentTypes, so changing any of these moves where that
 * encoder writes.
 */
namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.SubDevices
{
    /// <summary>
    /// These entries match GuardRfidBlockDataOffsets value for value down to the paired-part serial
    /// number at 323. Below that, this layout holds the Qar fields, ending with WeeklyPressure at
    /// 204.
    /// </summary>
    internal static class SeparatorRfidBlockDataOffsets
    {
        public static readonly int DateOfFirstInstall = RfidBlockDataConstants.DateOfFirstInstall;
        public static readonly int TotalInjections = 366;
        public static readonly int VolumeOfInjections = 363;
        public static readonly int MaxPressureSeen = 361;
        public static readonly int MaxFlowRateSeen = 358;
        public static readonly int MaxTemperatureSeen = 357;
        public static readonly int MaxPressureAllowed = 355;
        public static readonly int ColumnLengthTotalEluentVolumeSeen = 348;
        public static readonly int EluentTypesSeen = 338;
        public static readonly int ParticleSize = 335;
        public static readonly int ColumnId = 334;
        public static readonly int MaxTemperatureAllowed = 333;
        public static readonly int Capacity = 330;
        public static readonly int GuardPairedWithProductId = 327;
        public static readonly int GuardPairedWithSerialNo = 323;
        public static readonly int QarRetentionTimeBlock5 = 318;
        public static readonly int QarRetentionTimeBlock6 = 302;
        public static readonly int QarEfficiencyBlock6 = 293;
        public static readonly int QarEfficiencyCrossBlock = 286;
        public static readonly int QarEfficiencyBlock7 = 281;
        public static readonly int QarEfficiencyBlock7Cont = 276;
        public static readonly int QarEfficiencyBlock8 = 269;
        public static readonly int QarEfficiencyAsymmetry = 263;
        public static readonly int QarAsymmetry3 = 260;
        public static readonly int QarAsymmetry4 = 258;
        public static readonly int QarAsymmetryCrossBlock5 = 255;
        public static readonly int QarAsymmetry6 = 252;
        public static readonly int QarAsymmetry7 = 249;
        public static readonly int QarAsymmetry8 = 246;
        public static readonly int QarResolution1 = 244;
        public static readonly int QarResolution2 = 238;
        public static readonly int QarResolution3 = 222;
        public static readonly int QarPressure = 218;
        public static readonly int QarFlowRate = 216;
        public static readonly int WeeklyPressure = 204;
    }

    /// <summary>
    /// Below the pairing entries, this layout keeps only TypicalBackpressure at 318 before the
    /// weekly area starts at 300.
    /// </summary>
    internal static class GuardRfidBlockDataOffsets
    {
        public static readonly int DateOfFirstInstall = RfidBlockDataConstants.DateOfFirstInstall;
        public static readonly int TotalInjections = 366;
        public static readonly int VolumeOfInjections = 363;
        public static readonly int MaxPressureSeen = 361;
        public static readonly int MaxFlowRateSeen = 358;
        public static readonly int MaxTemperatureSeen = 357;
        public static readonly int MaxPressureAllowed = 355;
        public static readonly int ColumnLengthTotalEluentVolumeSeen = 348;
        public static readonly int EluentTypesSeen = 338;
        public static readonly int ParticleSize = 335;
        public static readonly int ColumnId = 334;
        public static readonly int MaxTemperatureAllowed = 333;
        public static readonly int Capacity = 330;
        public static readonly int SeparatorPairedWithProductId = 327;
        public static readonly int SeparatorPairedWithSerialNo = 323;
        public static readonly int TypicalBackpressure = 318;
        public static readonly int WeeklyPressure = 300;
    }

    /// <summary>
    /// Concentrator and Trap share Capacity, MaxPressureAllowed and TypicalBackpressure at 365, 363
    /// and 361, and both start WeeklyPressure at 316. They place their pairing and eluent fields at
    /// different offsets.
    /// </summary>
    internal static class ConcentratorRfidBlockDataOffsets
    {
        public static readonly int DateOfFirstInstall = RfidBlockDataConstants.DateOfFirstInstall;
        public static readonly int Capacity = 365;
        public static readonly int MaxPressureAllowed = 363;
        public static readonly int TypicalBackpressure = 361;
        public static readonly int SamplesConcentrated = 359;
        public static readonly int VolumeOfConcentrations = 356;
        public static readonly int GuardPairedWithProductId = 349;
        public static readonly int GuardPairedWithSerialNo = 345;
        public static readonly int SeparatorPairedWithProductId = 342;
        public static readonly int SeparatorPairedWithSerialNo = 338;
        public static readonly int EluentTypesSeen = 326;
        public static readonly int MaxTemperatureAllowed = 325;
        public static readonly int MaxTemperatureSeen = 324;
        public static readonly int WeeklyPressure = 316;
    }

    internal static class TrapRfidBlockDataOffsets
    {
        public static readonly int DateOfFirstInstall = RfidBlockDataConstants.DateOfFirstInstall;
        public static readonly int Capacity = 365;
        public static readonly int MaxPressureAllowed = 363;
        public static readonly int TypicalBackpressure = 361;
        public static readonly int TotalEluentVolumeSeen = 358;
        public static readonly int MaxFlowRateSeen = 349;
        public static readonly int EluentTypesSeen = 339;
        public static readonly int GuardPairedWithProductId = 333;
        public static readonly int GuardPairedWithSerialNo = 329;
        public static readonly int SeparatorPairedWithProductId = 326;
        public static readonly int SeparatorPairedWithSerialNo = 322;
        public static readonly int WeeklyPressure = 316;
    }

    /// <summary>
    /// This is the layout that CrdCrsBlockData.ToBytes writes, and the gaps between entries agree
    /// with the widths it stores.
    /// </summary>
    internal static class CrdCrsRfidBlockDataOffsets
    {
        public static readonly int DateOfFirstInstall = RfidBlockDataConstants.DateOfFirstInstall;
        public static readonly int TotalInjections = 366;
        /// <summary>
        /// The three volume bytes fill 363 through 365, directly below TotalInjections at 366.
        /// </summary>
        public static readonly int TotalEluentVolumeSeen = 363;
        /// <summary>
        /// The ten eluent-type bytes land at 342 through 351.
        /// </summary>
        public static readonly int EluentTypesSeen = 342;
        /// <summary>
        /// The weekly area begins here: the encoder writes its first week pair at this base and
        /// steps down 16 bytes per pair, so thirteen pairs reach a lowest write offset of 131.
        /// </summary>
        public static readonly int BackgroundConductivity = 332;
    }

    internal static class RfidBlockDataConstants
    {
        /// <summary>
        /// Only this entry is a compile-time constant, so it can be used where C# requires one,
        /// such as a switch case or an attribute argument. The others are read-only statics fixed
        /// when the type initializes.
        /// </summary>
        public const int NumberOfRfid = 10;
        /// <summary>
        /// This is the length in bytes of the EluentTypesSeen field; ToBytes copies exactly this
        /// many bytes from the data array.
        /// </summary>
        public static readonly int TotalEluentTypes = 10;
        public static readonly int QarValueCount = 11;
        /// <summary>
        /// ToBytes consumes the weeks two at a time, so its index runs 0, 2 and so on up to 24.
        /// Because the count is even, that covers all 26 weeks.
        /// </summary>
        public static readonly int TotalWeeks = 26;
        public static readonly int CircularQueueWeeksStart = 2;
        /// <summary>
        /// This is the distance between the bases of successive week pairs in the CrdCrs layout.
        /// </summary>
        public static readonly int WeeklyBlockSize = 16;
        /// <summary>
        /// All five offset classes share this value, so each layout places the install date at the
        /// same position.
        /// </summary>
        public static readonly int DateOfFirstInstall = 380;
    }

    /// <summary>
    /// Each index here (2, 7 and 9) lies below QarValueCount, which is 11.
    /// </summary>
    internal static class RfidQarIndex
    {
        public static readonly int QarResolutionBlock9 = 2;
        public static readonly int QarRetentionBlock6 = 7;
        public static readonly int QarResolutionBlock10 = 9;
    }
}
