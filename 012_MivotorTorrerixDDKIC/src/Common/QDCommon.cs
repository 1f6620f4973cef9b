using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    ///  A Collections of Constants for the QD
    /// </summary>
    public static class QDConstants
    {
        /// <summary>
        /// Cell control values of the Integrion QD: any value other than CellOff and CellStandby
        /// turns the cell on.
        /// </summary>
        public enum IntegrionQdCellControls
        {
            CellOff = 0,
            CellOn = 1,
            CellStandby = 2
        }

        public enum QdBoardType
        {
            Unknown = 0,
            Standard = 1,
            Integrion = 2
        }

        public static readonly string CellOff = "CellOff";
        public static readonly string CellOn = "CellOn";

        /// <summary>
        /// The cell control options in the order of their values.
        /// </summary>
        public static readonly List<string> QDCellControlOptions = new List<string> { CellOff, CellOn };

        public static readonly string QDDefaultName = "QD";

        public static readonly string Current = "Current";
        public static readonly string TotalCurrent = "TotalCurrent";
        public static readonly string Voltage = "Voltage";
        public static readonly string AppliedVoltage = "AppliedVoltage";
        public static readonly string SetCellSerialNo = "SetCellSerialNo";
        public static readonly string CellRunningHours = "CellRunningHours";
        public static readonly string CellActivationDate = "CellActivationDate";
        public static readonly string CellInstalled = "CellInstalled";

        /// <summary>
        /// A point holds the same two floats as a CD point.
        /// </summary>
        public static readonly int QDDataPointsMax = CDConstants.CDMaxResponseBufferSize / CDQDData.Size;

        /// <summary>
        ///  Range of Cell event properties
        /// </summary>
        public static readonly double QDSignalMin = -10000;
        public static readonly double QDSignalMax = 10000;
        public static readonly int QDSignalDigits = 3;
        public static readonly int ArcaQDSignalDigits = 4;
        public static readonly int QDSignalFactorDigits = 5;

        /// <summary>
        ///  Range of Analog output
        /// </summary>
        public static readonly double QDAnalogOutMin = 0.001;
        public static readonly double QDAnalogOutMax = 75e6;
        public static readonly double QDAnalogoutDefaultValue = 1;
        public static readonly int QDAnalogOutDigits = 3;

        /// <summary>
        ///  Channel Constants
        /// </summary>
        public static readonly float QDUnitConversionFactor = 100000;
        internal static readonly string QDPhysicalQuantity = "Charge Current";
        internal static readonly double QDDriftMin = 0.00005;
        internal static readonly double QDDriftMax = 50;
        internal static readonly int QDDriftDigits = 5;
        internal static readonly double QDDefaultDriftLimit = 40;
        internal static readonly double QDNoiseMin = 0.00003;
        internal static readonly double QDNoiseMax = 0.05;
        internal static readonly int QDNoiseDigits = 5;
        internal static readonly double QDDefaultNoiseLimit = 0.03;
        internal static readonly double QDDeltaMin = -20000;
        internal static readonly double QDDeltaMax = 20000;
        internal static readonly int QDDeltaDigits = 3;

        /// <summary>
        /// Collection Rates/Preset
        /// </summary>
        public static readonly double QDDefaultDataCollectionRate = 5;
        public static readonly double QDModuleDataCollectionRate = 100;
    }
}
