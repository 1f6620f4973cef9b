/*
 * Defines the ED constants and two packed binary record formats. EDConstants holds enums, buffer
 * sizes, limits, digit counts and property names, and derives its largest point count from
 * EDData.Size. EDData converts arrays of three-float records to and from a flat byte buffer.
 * WaveformStep converts one step of time, potential and flags to and from an 8-byte block, orders
 * steps by time and sets or tests its flag bits.
 */
using System;
namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    ///  A Collections of Constants for the ED 
    /// </summary>    
    public static class EDConstants
    {
        internal enum ElectrodeOption
        {
            AgCl = 0,
            pH = 1,
            PdH = 2,
        }

        /// <summary>
        ///  A Collections of Constants for the calibration setting 
        /// </summary>   
        internal enum AOCalibration
        {
            Normal = 0,
            Zero = 1,
            Full_Scale = 2,
        }

        /// <summary>
        ///  A Collections of Constants for the operating mode
        /// </summary> 
        internal enum EdMode
        {
            /// <summary>
            /// EdMode starts at 1, so default(EdMode), which is 0, matches no named member.
            /// </summary>
            IntAmp = 1,
            DCAmp = 2
        }
        /// <summary>
        /// DcAmpPeriod is a const, so MaxWaveformStepsCount below gets its value no matter where
        /// either is declared.
        /// </summary>
        public const int DcAmpPeriod = 100;
        public const int WaveformNameSize = 64;
        public const int WaveformDescriptionSize = 128;
        public const int MethodStructureSize = 40;
        public const int CalibrationStructureSize = 8;

        /// <summary>
        /// EDDataPointsMax must stay after this field, since static readonly initializers run in
        /// textual order; 3948 / 12 = 329 records fit in one maximum response.
        /// </summary>
        public static readonly int EDMaxResponseBufferSize = 3948;
        public static readonly int EDDataPointsMax = EDMaxResponseBufferSize / EDData.Size;

        public static readonly string Electrode = "Electrode";
        public static readonly string ElectrodeStatus = "ElectrodeStatus";
        public static readonly string PdHElectrodePower = "PdHElectrodePower";

        public static readonly string EDDefaultName = "ED";

        /// <summary>
        ///  Range of Analog output 
        /// </summary> 
        public static readonly double EDAnalogoutMin = 0.001;
        public static readonly double EDAnalogoutMax = 75e6;
        /// <summary>
        /// The default range equals EDAnalogoutMin, the lowest allowed value.
        /// </summary>
        public static readonly double EDAnalogoutRangeDefaultValue = 0.001;
        public static readonly int EDAnalogoutDigits = 3;

        public static float EDUnitConversionFactor = 20;

        /// <summary>
        /// Range of Cell Event properties
        /// </summary>
        internal static readonly string SignalValue = "SignalValue";
        internal static readonly string TotalSignalValue = "TotalSignalValue";
        internal static readonly double EDSignalMin = -10;
        internal static readonly double EDSignalMax = 10;
        public static readonly int EDSignalDigits = 3;
        internal static readonly int EDSignalFactorDigits = 5;

        /// <summary>
        /// Channel Props
        /// </summary>
        internal static readonly string EDPhysicalQuantity = "Electrochemical data";
        /// <summary>
        /// Each default limit lies inside its range: drift 16 within 0.1-100 and noise 0.4 within
        /// 0.005-3.
        /// </summary>
        internal static readonly double EDDriftMin = 0.1;
        internal static readonly double EDDriftMax = 100;
        internal static readonly int EDDriftDigits = 1;
        internal static readonly double EDDefaultDriftLimit = 16;
        internal static readonly double EDNoiseMin = 0.005;
        internal static readonly double EDNoiseMax = 3;
        internal static readonly int EDNoiseDigits = 3;
        internal static readonly double EDDefaultNoiseLimit = 0.4;
        internal static readonly double EDDeltaMin = -20;
        internal static readonly double EDDeltaMax = 20;
        internal static readonly int EDDeltaDigits = 3;
        /// <summary>
        /// Collection rates run from 0.2 to 100 with 2 digits; the default rate 1 and module rate 2
        /// below both fall inside this range.
        /// </summary>
        internal static readonly double EDDataCollectionRateMin = 0.2;
        internal static readonly double EDDataCollectionRateMax = 100;
        internal static readonly int EDDataCollectionRateDigits = 2;

        public static readonly double EDIntAmpPhLowerLimit = 10;
        public static readonly double EDIntAmpPhUpperLimit = 13;

        public static readonly double EDDefaultDataCollectionRate = 1;
        public static readonly double EDModuleDataCollectionRate = 2;


        public static readonly string pH = "pH";
        public static readonly string Block = "Block";
        public static readonly string Boot = "Boot";
        public static readonly string Calibrate = "Calibrate";
        public static readonly string Calibrating = "Calibrating";
        public static readonly string Cell = "Cell";
        public static readonly string Control = "Control";
        public static readonly string Diagnostic = "Diagnostic";
        public static readonly string Direct = "Direct";
        public static readonly string Id = "Id";
        public static readonly string No = "No";
        public static readonly string Operating = "Operating";
        public static readonly string Version = "Version";
        /// <summary>
        /// Three placeholders, so string.Format needs three arguments; 1, 2 and 3 give "1.2.3".
        /// </summary>
        public static readonly string VersionFormat = "{0}.{1}.{2}";
        public static readonly string Unique = "Unique";
        public static readonly int MaxOperatingMode = 2;
        public static readonly int MaxDataAcquisitionStatus = 2;
        public static readonly string Data = "Data";
        public static readonly string Time = "Time";
        public static readonly string Potential = "Potential";
        public static readonly string Integration = "Integration";
        public static readonly string GainRegion = "GainRegion";
        public static readonly string Ramp = "Ramp";
        public static readonly string LastStep = "LastStep";
        public static readonly string Acquisition = "Acquisition";
        public static readonly int MaxOperatingStatus = 8;
        public static readonly string PhElectrOffsetCalib = "pH_ElectronicOffsetCalibration";
        public static readonly string PhElectrSlopeCalib = "pH_ElectronicSlopeCalibration";
        public static readonly string PhOffsetCalib = "pH_OffsetCalibration";
        public static readonly string PhSlope1Calib = "pH_Slope1Calibration";
        public static readonly string PhSlope2Calib = "pH_Slope2Calibration";
        public static readonly string Duration = "Duration";
        public static readonly string FullScale = "FullScale";
        public static readonly string RecorderCalibration = "Recorder_Calibration";
        public static readonly string CtrlFunction = "Control function";
        public static readonly string Normal = "Normal";
        public static readonly string CellDisconnected = "CellDisconnected";
        public static readonly string DummyCell_1uA = "DummyCell_1uA";
        public static readonly string DummyCell_21uA = "DummyCell_21uA";
        public static readonly string DummyCell_180uA = "DummyCell_180uA";
        public static readonly string DummyCell_2000uA = "DummyCell_2000uA";

        public static readonly int MaxLocalRemote = 1;
        public static readonly string Local = "Local";
        public static readonly string Remote = "Remote";
        public static readonly string LocalRemote = "LocalRemote";
        public static readonly string TtlOut1 = "TTL_1";
        public static readonly string TtlIn1 = "TTL_Input_1";
        public static readonly string EDetector = "EDetector";
        public static readonly string EDCell_pA = "EdCell_pA";
        public static readonly string EDCell_pC = "EdCell_pC";
        public static readonly string Source = "Source";
        public static readonly string Current = "Current";
        public static readonly string TotalCurrent = "TotalCurrent";
        public static readonly string RiseTime = "RiseTime";
        public static readonly string Slope = "Slope";
        public static readonly string Offset = "Offset";
        public static readonly string Waveform = "Waveform";
        public static readonly string WaveformName = "WaveformName";
        public static readonly string WaveformDescription = "WaveformDescription";
        public static readonly string DcVoltage = "DC_Voltage";
        public static readonly string EluentType = "Eluent";
        public static readonly string DetTemperature = "DetectionTemperature";
        public static readonly string Concentration = "Concentration";

        public static readonly int PollInterval = 500;

        public static readonly ushort PacketMaxsizeOfReceiver = 2480;
        public static readonly ushort PacketMaxsizeOfSender = 2048;

        /// <summary>
        /// The default slope 55 lies within the 53.253 to 65.087 limits.
        /// </summary>
        public static readonly double PhSlopeLowLimit = 53.253;
        public static readonly double PhSlopeHighLimit = 65.087;
        public static readonly int PhSlopeDecimalDigits = 3;
        public static readonly double PhSlopeDefault = 55;

        /// <summary>
        /// Offset limits are integers, symmetric at plus or minus 59; the electronic slope runs
        /// from 0.5 to 2.0 with one digit.
        /// </summary>
        public static readonly int EDOffsetLowLimit = -59;
        public static readonly int EDOffsetHighLimit = 59;
        public static readonly double EDElectrSlopeLowLimit = 0.5;
        public static readonly double EDElectrSlopeHighLimit = 2.0;
        public static readonly int EDElectrSlopeDecimalDigits = 1;

        /// <summary>
        /// Up to 15 waveforms, each with 4 to 100 steps (the maximum follows DcAmpPeriod), a period
        /// of 50 to 2000 and a step resolution of 10 to 1980.
        /// </summary>
        internal static readonly int MaxWaveformAmount = 15;
        internal static readonly int MinWaveformStepsCount = 4;
        internal static readonly int MaxWaveformStepsCount = DcAmpPeriod;
        internal static readonly int MinWaveformPeriod = 50;
        internal static readonly int MaxWaveformPeriod = 2000;
        internal static readonly int MinStepResolution = 10;
        internal static readonly int MaxStepResolution = 1980;
    }

    /// <summary>
    /// Contains raw data provided by an EDC at a single point
    /// </summary>
    public class EDData
    {
        /// <summary>
        /// The data block is 12 bytes in size.
        /// </summary>   
        public static readonly int Size = 12;

        public EDData(float current, float offset, float factor)
        {
            AverageCurrent = current;
            Offset = offset;
            ConversionFactor = factor;
        }

        public float AverageCurrent { get; set; }
        public float Offset { get; set; }
        public float ConversionFactor { get; set; }

        /// <summary>
        /// Convert Data to Bytes
        /// </summary>
        /// <param name="data">EDdata in Bytes</param>
        /// <returns> EDdata in Bytes</returns>
        public static byte[] ToBytes(EDData[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The buffer holds Size bytes per element, so an empty array gives an empty buffer;
            // every element must be non-null.
            int records = data.Length;
            byte[] bytes = new byte[Size * records];
            // sizeof(Single) is 4, giving offsets 0, 4 and 8 inside each 12-byte record; for i = 1
            // the floats land at bytes 12, 16 and 20.
            int sizeOfSingle = sizeof(Single);
            for (int i = 0; i < records; i++)
            {
                // BitConverter writes in the running machine's byte order, and FromBytes reads the
                // same layout in that same order.
                Array.Copy(BitConverter.GetBytes(data[i].AverageCurrent), 0, bytes, i * Size, sizeOfSingle);
                Array.Copy(BitConverter.GetBytes(data[i].Offset), 0, bytes, i * Size + sizeOfSingle, sizeOfSingle);
                Array.Copy(BitConverter.GetBytes(data[i].ConversionFactor), 0, bytes, i * Size + 2 * sizeOfSingle, sizeOfSingle);
            }

            return bytes;
        }

        /// <summary>
        /// Return Data From Bytes
        /// </summary>
        /// <param name="bytes">Bytes of Data</param>
        /// <returns>EDdata</returns>
        public static EDData[] FromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            // Integer division ignores leftover bytes: 30 bytes give 2 records and the last 6 are
            // skipped, while fewer than 12 bytes gives an empty array.
            int records = bytes.Length / Size;
            EDData[] data = new EDData[records];
            int sizeOfType2 = sizeof(Single);
            for (int i = 0; i < records; i++)
            {
                data[i] = new EDData(BitConverter.ToSingle(bytes, i * Size),
                                     BitConverter.ToSingle(bytes, i * Size + sizeOfType2),
                                     BitConverter.ToSingle(bytes, i * Size + sizeOfType2 * 2));
            }

            return data;
        }
    }

    /// <summary>
    /// Contains information about a single waveform step
    /// </summary>
    public class WaveformStep : IComparable
    {
        /// <summary>
        /// 4 + 2 + 2 = 8 bytes, with Time at offset 0, Potential at 4 and flags at 6; s_FlagsIndex
        /// must stay after s_PotentialIndex because it reads that field during static
        /// initialization.
        /// </summary>
        public static readonly int Size = sizeof(Int32) + sizeof(Int16) + sizeof(Int16);
        private static readonly int s_PotentialIndex = sizeof(Int32);
        private static readonly int s_FlagsIndex = s_PotentialIndex + sizeof(Int16);

        /// <summary>
        /// Flags for Waveform Step
        /// </summary>
        [FlagsAttribute]
        public enum Flags
        {
            /// <summary>
            /// Each flag is a distinct bit, so several can be combined in StepFlags.
            /// </summary>
            Integration = 0x0001,
            GainRegion = 0x0002,
            Ramp = 0x0004,
            LastStep = 0x0008
        }

        /// <summary>
        /// Leaves Time and Potential at 0 and no flags set.
        /// </summary>
        public WaveformStep()
        {
        }
        public WaveformStep(int time, short potential, Flags flags)
        {
            Time = time;
            Potential = potential;
            StepFlags = flags;
        }

        public int Time { get; set; }
        public Int16 Potential { get; set; }
        public Flags StepFlags { get; set; }


        public void SetFlag(Flags flag, bool state)
        {
            // Sets with OR and clears with AND NOT, leaving the other bits alone: from Integration
            // (1), SetFlag(Ramp, true) gives 5, and then SetFlag(Integration, false) gives 4.
            StepFlags = (state) ? StepFlags | flag : StepFlags & ~(flag);
        }

        public bool GetFlag(Flags flag)
        {
            // Returns true if any bit of the argument is set, so GetFlag(Integration | Ramp) is
            // true when only one of the two is set.
            return ((flag & StepFlags) != 0);
        }

        public static byte[] ToBytes(WaveformStep data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            byte[] bytes = new byte[WaveformStep.Size];
            Array.Copy(BitConverter.GetBytes(data.Time), 0, bytes, 0, sizeof(Int32));
            Array.Copy(BitConverter.GetBytes(data.Potential), 0, bytes, s_PotentialIndex, sizeof(Int16));
            // Flags are narrowed to Int16 to fill the two bytes at offset 6.
            Array.Copy(BitConverter.GetBytes((Int16)data.StepFlags), 0, bytes, s_FlagsIndex, sizeof(Int16));
            return bytes;
        }

        public static WaveformStep FromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            // Only the first 8 bytes are read; a shorter array makes BitConverter throw.
            return new WaveformStep(BitConverter.ToInt32(bytes, 0),
                                    BitConverter.ToInt16(bytes, s_PotentialIndex),
                                    (Flags)BitConverter.ToInt16(bytes, s_FlagsIndex));
        }

        #region Comparable Members

        /// <summary>
        /// Orders steps by Time only, so steps with equal Time compare as 0 whatever their
        /// potential or flags; Time 100 against 250 gives a negative result. Null or any other type
        /// returns 1, which places this step after it.
        /// </summary>
        protected virtual int CompareTo(object obj)
        {
            int retval = 1; // greater than
            if (obj != null && obj is WaveformStep)
            {
                WaveformStep otherStep = (WaveformStep)obj;
                retval = this.Time.CompareTo(otherStep.Time);
            }
            return retval;
        }

        /// <summary>
        /// The explicit interface member forwards to the protected virtual method, so sorting
        /// through IComparable, as Array.Sort does on an array of steps, uses any override in a
        /// derived class.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            return this.CompareTo(obj);
        }

        #endregion
    }
}
