/*
 * Exposes one calibration value as three records (current, previous and factory), each holding
 * values and a date, and connects their reads and writes to handlers of a nested emulator. Both
 * constructors apply broad defaults through Initialization, which also registers
 * FirmwareCalibrationData's byte conversions. SetParameters then sets the range, precision, audit
 * level and calibration id, and passes the id and CommandsData to the emulator. Create uses
 * whatever CalibrationId was last set, so SetParameters should run before it. The emulator keeps
 * the three records in memory, replies to reads from them, and turns a current-value write into
 * simulation packets.
 */
namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    using Common;
    using DDK.IC.CommonV2;
    using DDK.IC.CommonV2.Communication;
    using CommonV2 = CommonV2;
    using System.Collections.Generic;
    using System.Globalization;
    using Symbols;

    /// <summary>
    ///   Atom calibration properties
    /// </summary>
    public class AtomCalibration : CalibrationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AtomCalibration"/> class.
        /// </summary>
        /// <param name="ddk">The DDK.</param>
        /// <param name="communicationProvider">The communication provider.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="commandsData">The command data map.</param> 
        public AtomCalibration(IDDK ddk,
                               ICommunicationProvider communicationProvider,
                               IDevice owner,
                               IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
            : base(ddk, communicationProvider, owner, commandsData, LockDefaultDuration)
        {
            // Starts with no calibration, the full double range, default 1, precision 1 and
            // Service audit level; these hold until SetParameters is called again.
            Initialization(CalibrationId.None, double.MinValue, double.MaxValue, 1, 1, AuditLevel.Service);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AtomCalibration"/> class.
        /// </summary>
        /// <param name="ddk">The DDK.</param>
        /// <param name="communicationProvider">The communication provider.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="prefix">Prefix.</param>
        /// <param name="commandsData">The command data map.</param>
        public AtomCalibration(IDDK ddk,
                               ICommunicationProvider communicationProvider,
                               IDevice owner,
                               string prefix,
                               IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
            : base(ddk, communicationProvider, owner, prefix, commandsData, LockDefaultDuration)
        {
            // Uses the same defaults as the other constructor; the prefix goes only to the base
            // class.
            Initialization(CalibrationId.None, double.MinValue, double.MaxValue, 1, 1, AuditLevel.Service);
        }
        #endregion

        /// <summary>
        /// Both constructors share this helper, so every instance has its emulator configured and
        /// the custom converter registered before any other member is used.
        /// </summary>
        private void Initialization(CalibrationId calibrationId, double min, double max, double defaultValue, int precision, AuditLevel level = AuditLevel.Default)
        {
            this.SetParameters(calibrationId, min, max, defaultValue, precision, level);
            // Each construction registers the static pair again, so calibration records are
            // converted using the layout that FirmwareCalibrationData.ToBytes writes (float
            // values, one field delimiter, then the uint date) and FromBytes reads.
            ByteConverterHelper.SetCustomConverter(FirmwareCalibrationData.ToBytes, FirmwareCalibrationData.FromBytes);
        }

        /// <summary>
        /// Sets the parameters.
        /// </summary>
        /// <param name="calibrationId">The calibration id.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="precision">The precision.</param>
        /// <param name="level">The audit level.</param>
        public void SetParameters(CalibrationId calibrationId,
                                double min,
                                double max,
                                double defaultValue,
                                int precision,
                                AuditLevel level = AuditLevel.Default)
        {
            this.CalibrationId = calibrationId;
            this.MinValue = min;
            this.MaxValue = max;
            this.DefaultValue = defaultValue;
            this.Precision = precision;
            this.AuditLevel = level;
            // The emulator reads these two values on every SetCurrent, so they must be refreshed
            // here whenever the id changes; the dictionary is handed over by reference, not
            // copied.
            m_Emulator.CommandsData = this.CommandsData;
            m_Emulator.CalibrationId = calibrationId;
        }
        #region ICalibrationProperties Implementation

        /// <summary>
        /// Gets or sets the type of the calibration.
        /// </summary>
        /// <value>The type of the calibration.</value>
        public CalibrationId CalibrationId { get; set; }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>The minimum value.</value>
        public double MinValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>The maximum value.</value>
        public double MaxValue { get; set; }

        /// <summary>
        /// Gets or sets the precision value.
        /// </summary>
        /// <value>The precision.</value>
        public int Precision { get; set; }

        /// <summary>
        /// Gets or sets the audit level.
        /// </summary>
        /// <value>The audit level.</value>
        public AuditLevel AuditLevel { get; set; }

        /// <summary>
        /// Gets or sets default value.
        /// </summary>
        /// <value>The default value.</value>
        public double DefaultValue { get; set; }
        #endregion

        /// <summary>
        /// create
        /// </summary>
        public void Create()
        {
            // Only the Current history entry of this calibration is looked up, and its id is the
            // key for both the command map check and the stored properties.
            CalibrationId historyId = CalibrationIdHelper.GetHistoryId(this.CalibrationId, CalibrationHistory.Current);
            string message = CalibrationId.ToString();
            // If there is no command data for that id, Create does nothing and leaves
            // PropertiesDictionary unchanged.
            if (CommandsData.ContainsKey(historyId))
            {
                // One value definition, built from the configured range and precision, is shared
                // by all three record property sets.
                var doubleValues = this.Ddk.CreateDouble(this.MinValue, this.MaxValue, this.Precision);
                // Assigning by index replaces any properties already stored under this id, so a
                // second Create rebuilds them. Each of the three parameter sets pairs an emulator
                // get and set handler with help ids for its value and date, formatted with the
                // calibration name.
                PropertiesDictionary[historyId] = CreateProperties(
                        this.CalibrationId.ToString(),
                        doubleValues,
                        historyId,
                        this.AuditLevel,
                        false,
                        this.DefaultValue,
                        new CalibrationPropertiesParams(m_Emulator.GetCurrent,
                            m_Emulator.SetCurrent,
                            string.Format(Common.Properties.HelpId.CalibrationCurrentValue, message, CultureInfo.CurrentCulture),
                            string.Format(Common.Properties.HelpId.CalibrationCurrentDate, message, CultureInfo.CurrentCulture)),
                        new CalibrationPropertiesParams(m_Emulator.GetPrevious,
                            m_Emulator.SetPrevious,
                            string.Format(Common.Properties.HelpId.CalibrationPreviousValue, message, CultureInfo.CurrentCulture),
                            string.Format(Common.Properties.HelpId.CalibrationPreviousDate, message, CultureInfo.CurrentCulture)),
                        new CalibrationPropertiesParams(m_Emulator.GetFactory,
                            m_Emulator.SetFactory,
                            string.Format(Common.Properties.HelpId.CalibrationFactoryValue, message, CultureInfo.CurrentCulture),
                            string.Format(Common.Properties.HelpId.CalibrationFactoryDate, message, CultureInfo.CurrentCulture)));
            }
        }

        #region Atom Calibration Emulator
        /// <summary>
        /// Keeps the current, previous and factory records in memory and turns request bytes into
        /// reply bytes for each of them.
        /// </summary>
        private class AtomCalibrationEmulator
        {
            /// <summary>
            /// The seed values are 1.0 (current), 3.0 (previous) and 2.0 (factory). Under default
            /// unchecked arithmetic, (ulong.MaxValue - 1) times TestDateDifference wraps to minus
            /// two differences, so this date is TestDate - 2·TestDateDifference truncated to uint.
            /// Previous goes three differences back and factory four.
            /// </summary>
            private FirmwareCalibrationData m_Current = new FirmwareCalibrationData(
                1.0f, ((uint)(CalibrationBase.TestDate + ((ulong.MaxValue - 1) * CalibrationBase.TestDateDifference))));
            private FirmwareCalibrationData m_Previous = new FirmwareCalibrationData(
                3.0f, ((uint)(CalibrationBase.TestDate + ((ulong.MaxValue - 2) * CalibrationBase.TestDateDifference))));
            private FirmwareCalibrationData m_Factory = new FirmwareCalibrationData(
                2.0f, ((uint)(CalibrationBase.TestDate + ((ulong.MaxValue - 3) * CalibrationBase.TestDateDifference))));
            /// <summary>
            /// Scratch record for SetCurrent, filled by DefaultSetResponse. Only its first value is
            /// used, because Value reads Values[0], so a request that yields no values fails with
            /// an index exception.
            /// </summary>
            private FirmwareCalibrationData m_TempData;
            /// <summary>
            /// Both of these are written only through SetParameters; the private getters keep them
            /// readable only inside the emulator.
            /// </summary>
            internal CalibrationId CalibrationId { private get; set; }
            internal IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData { private get; set; }

            public byte[] GetCurrent(byte[] data)
            {
                // m_Current is passed by value, so this read cannot replace the stored record;
                // DefaultGetResponse forms the reply from the request bytes and the record.
                return CommunicationHelper.DefaultGetResponse<FirmwareCalibrationData>(data, m_Current);
            }

            public byte[] SetCurrent(byte[] data)
            {
                // Unlike SetPrevious and SetFactory, the new current value is not written by ref
                // into m_Current; it is parsed into m_TempData and then passed on.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);
                var packets = new List<byte[]>();
                // The array holds references to the three stored records, so any change
                // GetSimulationData makes to their contents stays in the emulator. Replacing array
                // slots, however, would not change the fields.
                GetSimulationData(packets, CommandsData, this.CalibrationId, m_TempData.Value,
                    new[] { m_Current, m_Previous, m_Factory });
                // All packets produced for this write are joined into one byte array, which is
                // returned as the reply.
                return CommunicationHelper.PacketListToBytesArray(packets);
            }

            public byte[] GetPrevious(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Previous);
            }

            public byte[] SetPrevious(byte[] data)
            {
                // Passing m_Previous by ref lets DefaultSetResponse replace the stored previous
                // record directly.
                return CommunicationHelper.DefaultSetResponse(data, ref m_Previous);
            }

            public byte[] GetFactory(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Factory);
            }

            public byte[] SetFactory(byte[] data)
            {
                // Applies the same by-ref replacement as SetPrevious, here to the factory record.
                return CommunicationHelper.DefaultSetResponse(data, ref m_Factory);
            }
        }
        /// <summary>
        /// Instance field initializers run before the base constructor call, so this emulator
        /// already exists when the constructors reach Initialization and SetParameters.
        /// </summary>
        private readonly AtomCalibrationEmulator m_Emulator = new AtomCalibrationEmulator();
        #endregion
    }
}
