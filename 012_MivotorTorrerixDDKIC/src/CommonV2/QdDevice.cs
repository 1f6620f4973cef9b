/*
 * Drives a detector device through the DDK. Create builds the channels, the common symbols and
 * this device's own properties; CreateQdSymbols links each property to its command data in
 * SymbolsData and to handler methods of the nested emulator. Operator writes reach OnSetProperty,
 * which queues firmware commands and can queue an extra cell-control-on or activation-date write.
 * The commands from CreateStatusCommands refresh the properties from the device. ReadData fills
 * m_DataBuffer, which ProcessData, OutputRawData and SaveDemoData all read. Preflight handlers
 * check cell control against pump and installation state, and the emulator answers commands from
 * in-memory fields and makes data points from elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using CmHelpers;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;
using AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel;
using Enumerable = System.Linq.Enumerable;
using Res = Mivotor.Torrerix.DDK.IC.Common.CommonResources;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    public class QdDevice : DetectorBase
    {
        /// <summary>
        /// Cached activation date as read from or written to the device. Zero is treated as "never
        /// set" by CheckToSetCellActivationDate, so only the first switch-on writes a date.
        /// </summary>
        private uint m_CellActivationDate;
        /// <summary>
        /// Initial board type, shared by the BoardType property and the emulator's m_BoardType so
        /// both start from the same value.
        /// </summary>
        private static short s_DefaultBoardType = 2;
        /// <summary>
        /// The set voltage range (2.0 to 12.0) is narrower at the low end than the applied-voltage
        /// range (1.0 to 12.0); both use s_VoltageDigits decimals.
        /// </summary>
        private static readonly double s_SetVoltageMin = 2.0;
        private static readonly double s_AppliedVoltageMin = 1.0;
        private static readonly double s_VoltageMax = 12.0;
        private static readonly float s_DefaultVoltage = (float)6.0;
        private static readonly int s_VoltageDigits = 2;
        /// <summary>
        /// Maximum length of the string type that holds the formatted activation date.
        /// </summary>
        private static readonly int s_CellActivationDateSize = 40;
        /// <summary>
        /// Most recent batch of uploaded points. ReadData replaces it on every non-null upload, and
        /// the processing, raw-output and demo-save overrides all read this same array.
        /// </summary>
        private CDQDData[] m_DataBuffer;
        /// <summary>
        /// Created in the constructor, but its CommandsData is only assigned when CreateQdSymbols
        /// runs.
        /// </summary>
        private readonly QdDeviceEmulator m_Emulator;


        #region Properties
        /// <summary>
        /// Recreated at each preflight begin and stores the cell control value chosen during that
        /// preflight.
        /// </summary>
        private Preflight PreflightData { get; set; }
        private IIntProperty CellControlProperty { get; set; }
        private IIntProperty CellTypeProperty { get; set; }
        private IIntProperty BoardTypeProperty { get; set; }
        private IIntProperty HeadAmpStatusProperty { get; set; }
        private IIntProperty CellStatusProperty { get; set; }
        private IDoubleProperty AppliedVoltageProperty { get; set; }
        private IDoubleProperty SetVoltageProperty { get; set; }
        /// <summary>
        /// Option names used for the cell control property; when null, no cell control property is
        /// created.
        /// </summary>
        public List<string> CellControlOptions { get; set; }

        /// <summary>
        /// When set to the IntegrionQdCellControls type, IsCellOn treats every value other than
        /// standby and off as on, instead of comparing with On.
        /// </summary>
        public Type CellControlOptionsType { get; set; }
        private IStringProperty CellSerialNoProperty { get; set; }
        private IStringProperty SetCellSerialNoProperty { get; set; }
        private IDoubleProperty CellRunningHoursProperty { get; set; }
        private IIntProperty CellInstalledProperty { get; set; }
        private IDoubleProperty CurrentProperty { get; set; }
        /// <summary>
        /// Reads as 0 while the underlying property holds no value. The property itself is created
        /// unconditionally in CreateQdSymbols, so it exists after Create.
        /// </summary>
        public float Current { get { return (float)(CurrentProperty.Value ?? 0); } set { CurrentProperty.Update(value); } }
        private IDoubleProperty TotalCurrentProperty { get; set; }
        public float TotalCurrent { get { return (float)(TotalCurrentProperty.Value ?? 0); } set { TotalCurrentProperty.Update(value); } }
        private IStringProperty CellActivationDateProperty { get; set; }
        /// <summary>
        /// The setter also refreshes the display string, but only once the property exists; before
        /// CreateQdSymbols creates it, only the field changes.
        /// </summary>
        private uint CellActivationDate
        {
            get { return m_CellActivationDate; }
            set
            {
                m_CellActivationDate = value;
                if (CellActivationDateProperty != null)
                {
                    CellActivationDateProperty.Update(m_CellActivationDate.GetOneWiredDateString());
                }
            }
        }

        protected override float UnitConversionFactor
        {
            get { return QDConstants.QDUnitConversionFactor; }
        }

        protected override int DataPointsMax
        {
            get { return QDConstants.QDDataPointsMax; }
        }

        public IDictionary<QDCommandType, CommandData> CommandsData { get; set; }
        #endregion


        #region Constructor
        /// <summary>
        /// All construction beyond the base class is local: the converter registration and the
        /// emulator. No property exists until Create runs.
        /// </summary>
        public QdDevice(IDDK ddk, ICommunicationProvider communicationProvider, List<ISymbolGroup> symbolGroups,
            ConfigManager configManager, IEnumerable<ConfigNode> channelNodes, string modelNo)
            : base(ddk, communicationProvider, symbolGroups, configManager, channelNodes, modelNo)
        {
            // Registers CDQDData.ToBytes and FromBytes as the converter pair for CDQDData[], which
            // the ByteConverterHelper call in ReadData depends on.
            ByteConverterHelper.SetCustomConverter<CDQDData[]>(CDQDData.ToBytes, CDQDData.FromBytes);
            // The emulator keeps a reference to this device so that GetData can read from its
            // DemoReader.
            m_Emulator = new QdDeviceEmulator(this);
        }
        #endregion


        #region BaseDevice Members
        /// <summary>
        /// Create driver and symbols for QD.
        /// </summary>
        /// <param name="name">ICS-4500-QD</param>
        /// <param name="detectorParams"></param>
        /// <returns>Device</returns>
        public IDevice Create(string name, DetectorParams detectorParams)
        {
            // The order matters: channels first, then the common symbols, then the symbols of this
            // device. CommandsData must be assigned before this call, because CreateQdSymbols
            // dereferences it without a null check.
            Device = Ddk.CreateDevice(name, Res.GetResource<string>(ResourcesType.HelpId, CommonResourceId.QDDevice));

            // Create channel groups.
            CreateQdChannels();

            // Create common symbols.
            CreateCommonSymbols(DetectorBaseCommandsData, detectorParams, true);

            // Create QD symbols.
            CreateQdSymbols();

            return Device;
        }
        #endregion


        #region Private Methods
        private void CreateQdSymbols()
        {
            // The emulator needs the same command table so that SetVoltage can build an
            // AppliedVoltage reply packet.
            m_Emulator.CommandsData = CommandsData;
            // CellControl
            if (CommandsData.ContainsKey(QDCommandType.CellControl) && CellControlOptions != null)
            {
                // Cell control is created only when both the command and the option list are
                // present. ProcessData treats the cell as on when this property is missing.
                CellControlProperty = Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, DetectorConstants.CellControl, Properties.HelpId.CellControl, CellControlOptions);
                CellControlProperty.Writeable = true;
                CellControlProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks | AuditLevel.DuringRun;
                CellControlProperty.Update(CommonConstants.On);
                CellControlProperty.OnSetProperty += OnSetProperty;
                CellControlProperty.OnPreflightSetProperty += OnPreflightSetProperty;

                // This mapping is what OnSetProperty and CreateStatusCommands look up; a property
                // without an entry is passed to the base handler and gets no status poll from this
                // class.
                SymbolsData[CellControlProperty] = CommandsData[QDCommandType.CellControl];
                // Registers both the getter and the setter commands with the emulator's cell
                // control handlers.
                EmulatorHelper.Add(SymbolsData[CellControlProperty].CommandInfos, m_Emulator.GetCellControl, m_Emulator.SetCellControl);
            }

            // CellSerialNo
            if (CommandsData.ContainsKey(QDCommandType.CellSerialNo))
            {
                var stringType = Ddk.CreateString(32);
                CellSerialNoProperty = Device.CreateProperty(QDCommandType.CellSerialNo.ToString(), Properties.HelpId.CellSerialNumber, stringType);
                CellSerialNoProperty.Writeable = false;
                CellSerialNoProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks |
                                                 AuditLevel.DuringRun | AuditLevel.Status;
                // Shows the simulation string until a status poll replaces it with the serial
                // number read from the device.
                CellSerialNoProperty.Update(CommonStringId.Simulation.ToString());

                SymbolsData[CellSerialNoProperty] = CommandsData[QDCommandType.CellSerialNo];
                EmulatorHelper.Add(SymbolsData[CellSerialNoProperty].Getter(), m_Emulator.GetCellSerialNo);

                // A separate write-only serial number property exists only when the serial command
                // has a setter; it shares the same command data as the read-only one.
                if (CommandsData[QDCommandType.CellSerialNo].Setter() != null)
                {
                    SetCellSerialNoProperty = Common.DriverHelper.CreateSetSerialNumberProperty(Ddk, Device, QDConstants.SetCellSerialNo, Properties.HelpId.SetCellSerialNumber);
                    SetCellSerialNoProperty.OnSetProperty += OnSetProperty;
                    SetCellSerialNoProperty.OnPreflightSetProperty += OnPreflightSetProperty;

                    SymbolsData[SetCellSerialNoProperty] = CommandsData[QDCommandType.CellSerialNo];
                    EmulatorHelper.Add(SymbolsData[SetCellSerialNoProperty].Setter(), m_Emulator.SetCellSerialNo);
                }
            }

            // BoardType
            if (CommandsData.ContainsKey(QDCommandType.BoardType))
            {
                BoardTypeProperty = Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, DetectorConstants.BoardType, Properties.HelpId.BoardType, typeof(QDConstants.QdBoardType));
                BoardTypeProperty.Writeable = false;
                BoardTypeProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks |
                                               AuditLevel.DuringRun | AuditLevel.Status;
                // Both this property and the emulator start at s_DefaultBoardType until the device
                // reports its own value.
                BoardTypeProperty.Update(s_DefaultBoardType);

                SymbolsData[BoardTypeProperty] = CommandsData[QDCommandType.BoardType];
                EmulatorHelper.Add(SymbolsData[BoardTypeProperty].Getter(), m_Emulator.GetBoardType);
            }

            // CellType
            if (CommandsData.ContainsKey(QDCommandType.CellType))
            {
                CellTypeProperty = Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, DetectorConstants.CellType, Properties.HelpId.CellType,
                    typeof(CommonConstants.enQdCellType));
                CellTypeProperty.Writeable = false;
                CellTypeProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks |
                                              AuditLevel.DuringRun | AuditLevel.Status;
                CellTypeProperty.Update((int)CommonConstants.enQdCellType.QD_FLOW_CELL);

                SymbolsData[CellTypeProperty] = CommandsData[QDCommandType.CellType];
                EmulatorHelper.Add(SymbolsData[CellTypeProperty].Getter(), m_Emulator.GetCellType);
            }

            // CellRunningHours
            if (CommandsData.ContainsKey(QDCommandType.CellRunningHours))
            {
                // Whole hours only (0 digits), from 0 up to uint.MaxValue, which matches the uint
                // value the status callback converts.
                var runningHoursType = Ddk.CreateDouble(0.0, uint.MaxValue, 0);
                CellRunningHoursProperty = Device.CreateProperty(QDConstants.CellRunningHours, Properties.HelpId.CellRunningHours, runningHoursType);
                CellRunningHoursProperty.Update(0.0);
                CellRunningHoursProperty.AuditLevel =
                    AuditLevel.Status | AuditLevel.HelpStatus | AuditLevel.DetailStatus;

                SymbolsData[CellRunningHoursProperty] = CommandsData[QDCommandType.CellRunningHours];
                EmulatorHelper.Add(SymbolsData[CellRunningHoursProperty].Getter(), m_Emulator.GetCellRunningHours);
            }

            // CellActivationDate
            if (CommandsData.ContainsKey(QDCommandType.CellActivationDate))
            {
                ITypeString activationDateType = Ddk.CreateString(s_CellActivationDateSize);
                CellActivationDateProperty = Device.CreateProperty(QDConstants.CellActivationDate, Properties.HelpId.CellActivationDate, activationDateType);
                // Shows a not-applicable text until the status poll sets CellActivationDate, whose
                // setter then replaces this string with the formatted date.
                CellActivationDateProperty.Update(Properties.Resources.NotApplicable);
                CellActivationDateProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks |
                                                        AuditLevel.DuringRun | AuditLevel.Status;

                SymbolsData[CellActivationDateProperty] = CommandsData[QDCommandType.CellActivationDate];
                EmulatorHelper.Add(SymbolsData[CellActivationDateProperty].CommandInfos, m_Emulator.GetCellActivationDate, m_Emulator.SetCellActivationDate);
            }

            // CellStatus
            if (CommandsData.ContainsKey(QDCommandType.CellStatus))
            {
                CellStatusProperty = Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, DetectorConstants.CellStatus, Properties.HelpId.CellStatus, typeof(CommonConstants.ConnectionStatus));
                CellStatusProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks |
                                               AuditLevel.DuringRun;
                // The property starts at Off, while the emulator's m_CellStatus starts at Ok, so a
                // simulated poll changes the value.
                CellStatusProperty.Update((int)CommonConstants.ConnectionStatus.Off);

                SymbolsData[CellStatusProperty] = CommandsData[QDCommandType.CellStatus];
                EmulatorHelper.Add(SymbolsData[CellStatusProperty].Getter(), m_Emulator.GetCellStatus);
            }

            // HeadAmpStatus
            if (CommandsData.ContainsKey(QDCommandType.HeadAmpStatus))
            {
                HeadAmpStatusProperty = Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, DetectorConstants.HeadAmpStatus, Properties.HelpId.HeadAmpStatus, typeof(CommonConstants.ConnectionStatus));
                HeadAmpStatusProperty.Writeable = false;
                HeadAmpStatusProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks |
                                             AuditLevel.DuringRun | AuditLevel.Status;
                HeadAmpStatusProperty.Update((int)CommonConstants.ConnectionStatus.Ok);

                SymbolsData[HeadAmpStatusProperty] = CommandsData[QDCommandType.HeadAmpStatus];
                EmulatorHelper.Add(SymbolsData[HeadAmpStatusProperty].Getter(), m_Emulator.GetHeadAmpStatus);
            }

            // Voltage
            if (CommandsData.ContainsKey(QDCommandType.Voltage))
            {
                // The set voltage gets an OnSetProperty handler but no preflight handler, unlike
                // cell control and the serial number.
                var voltageType = Ddk.CreateDouble(s_SetVoltageMin, s_VoltageMax, s_VoltageDigits);
                voltageType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.VoltUnit);
                SetVoltageProperty = Device.CreateProperty(QDConstants.Voltage, Properties.HelpId.QDVoltage, voltageType);
                SetVoltageProperty.Writeable = true;
                SetVoltageProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks |
                                          AuditLevel.DuringRun;
                SetVoltageProperty.Update(s_DefaultVoltage);
                SetVoltageProperty.OnSetProperty += OnSetProperty;

                SymbolsData[SetVoltageProperty] = CommandsData[QDCommandType.Voltage];
                EmulatorHelper.Add(SymbolsData[SetVoltageProperty].CommandInfos, m_Emulator.GetVoltage, m_Emulator.SetVoltage);
            }

            // AppliedVoltage
            if (CommandsData.ContainsKey(QDCommandType.AppliedVoltage))
            {
                // Read-only and audited only at the status levels; in the emulator it follows the
                // set voltage.
                var voltageType = Ddk.CreateDouble(s_AppliedVoltageMin, s_VoltageMax, s_VoltageDigits);
                voltageType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.VoltUnit);
                AppliedVoltageProperty = Device.CreateProperty(QDConstants.AppliedVoltage, Properties.HelpId.QDAppliedVoltage, voltageType);
                AppliedVoltageProperty.Writeable = false;
                AppliedVoltageProperty.AuditLevel = AuditLevel.Status | AuditLevel.HelpStatus | AuditLevel.DetailStatus;
                AppliedVoltageProperty.Update(s_DefaultVoltage);

                SymbolsData[AppliedVoltageProperty] = CommandsData[QDCommandType.AppliedVoltage];
                EmulatorHelper.Add(SymbolsData[AppliedVoltageProperty].Getter(), m_Emulator.GetAppliedVoltage);
            }

            // Current

            var currentType = Ddk.CreateDouble(QDConstants.QDSignalMin, QDConstants.QDSignalMax, DetectorChannelData.SignalDigits);
            currentType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.EMGnAUnit);
            // Current and TotalCurrent are created whether or not any command exists, because
            // ProcessData and the public accessors use them without null checks.
            CurrentProperty = Device.CreateProperty(QDConstants.Current, Res.GetResource<string>(ResourcesType.HelpId, QDConstants.Current), currentType);
            CurrentProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks |
                                         AuditLevel.DuringRun;
            CurrentProperty.Update(1.0);

            // TotalCurrent
            var totalCurrentType = Ddk.CreateDouble(QDConstants.QDSignalMin, QDConstants.QDSignalMax, DetectorChannelData.SignalDigits);
            totalCurrentType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.EMGnAUnit);
            TotalCurrentProperty = Device.CreateProperty(QDConstants.TotalCurrent, Res.GetResource<string>(ResourcesType.HelpId, QDConstants.TotalCurrent), totalCurrentType);
            TotalCurrentProperty.AuditLevel = AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks |
                                         AuditLevel.DuringRun;
            TotalCurrentProperty.Update(1.0);

            // CellInstalled
            if (CommandsData.ContainsKey(QDCommandType.CellInstalled))
            {
                // The helper receives the audit level directly instead of having it set afterwards
                // as in the other blocks.
                CellInstalledProperty = Common.DriverHelper.CreateHardwarePresenceProperty(Device, QDConstants.CellInstalled, Properties.HelpId.CellInstalled,
                    AuditLevel.History | AuditLevel.AfterRunStart | AuditLevel.AfterRunAllTasks | AuditLevel.DuringRun | AuditLevel.Status);

                SymbolsData[CellInstalledProperty] = CommandsData[QDCommandType.CellInstalled];
                EmulatorHelper.Add(CommandsData[QDCommandType.CellInstalled].Getter(), m_Emulator.GetCellInstalled);
            }

            // FlushBuffer
            if (CommandsData.ContainsKey(QDCommandType.FlushBuffer))
            {
                // FlushBuffer has no property; it only gets an emulator handler, and
                // DoTasksBeforeAcquisition sends it before each acquisition.
                EmulatorHelper.Add(CommandsData[QDCommandType.FlushBuffer].Setter(), m_Emulator.FlushBuffer);
            }

            // Data
            UploadDataCommand = CommandsData.ContainsKey(QDCommandType.UploadData)
                ? CommandsData[QDCommandType.UploadData].UploadData()
                : CommunicationHelper.UploadDataCommands[ConfigNode.QD];
            // The upload command comes from the device's command table when it has one; otherwise
            // it falls back to the default upload command registered for ConfigNode.QD.
            EmulatorHelper.Add(UploadDataCommand, m_Emulator.GetData);

            // device events and associated preflight checks
            Device.OnBatchPreflightEnd += OnBatchPreflightEnd;
            // The sync handler is empty, so subscribing to it has no effect beyond the
            // subscription itself.
            Device.OnPreflightSync += OnPreflightSync;
        }

        private void CreateQdChannels()
        {
            CreateChannels(); // creates FirstChannel
            // Exposes the channels created by CreateChannels as symbol groups of this device.
            SymbolGroups.AddRange(Enumerable.OfType<ISymbolGroup>(Channels));
        }
        #endregion

        #region Overrides


        protected override void OnSetProperty(SetPropertyEventArgs arguments)
        {
            try
            {
                // Only properties mapped in CreateQdSymbols are handled here; for example, a write
                // to the set voltage queues the voltage command and may also queue cell control
                // on.
                if (SymbolsData.ContainsKey(arguments.Property))
                {
                    // Read-only mappings have no setter, so nothing is sent for them, but the
                    // voltage and activation-date checks below still run.
                    if (SymbolsData[arguments.Property].Setter() != null)
                    {
                        Communication.AddCommand(SymbolsData[arguments.Property], arguments);
                    }

                    // Voltage setting maybe required to be reissued to the detector after 
                    // CellControl is turned back on if the CellState is changed from OFF 
                    // to ON and the Masterboard reset before the CellState change was made. 
                    if (SetVoltageProperty == arguments.Property && CellInstalledProperty != null)
                    {
                        // The extra command is queued only when the cell reports Installed; it
                        // sends the index of the cell-on option from CellControlOptions.
                        if (CellInstalledProperty.Value == (int)CommonConstants.CellInstallation.Installed)
                        {
                            Communication.AddCommand(SymbolsData[CellControlProperty], CellControlOptions.IndexOf(QDConstants.CellOn));
                        }
                    }

                    // Cell activation date set request may need to be added to command queue 
                    // if the CellControl state is changed from OFF to ON. Only write Cell 
                    // Activation Date to the MB if the MB cell activation date is empty and
                    // the Cell Control is being changed from OFF to ON by an operator.
                    // This does not apply to a Preflight change to the value.
                    CheckToSetCellActivationDate(arguments);
                }
                else
                {
                    // Properties that this class does not map are handled by the base detector.
                    base.OnSetProperty(arguments);
                }
            }
            catch (CommunicationException ex)
            {
                // A communication failure becomes a warning in the audit trail instead of an
                // exception thrown back to the property write.
                Device.AuditMessage(AuditLevel.Warning, ex.Message);
            }
        }

        /// <summary>
        /// Cell activation date check
        /// </summary>
        /// <param name="arguments">SetPropertyEventArgs</param>
        private void CheckToSetCellActivationDate(SetPropertyEventArgs arguments)
        {
            // Acts only on cell control writes, and only when the device exposes the activation
            // date command.
            if (CellControlProperty == arguments.Property
                && CellActivationDateProperty != null)
            {
                // get whether cell should be on
                int cellOnFlag = DriverHelper.GetNewValueV2<int>(arguments);

                // get the cell state (OFF or ON)
                if (cellOnFlag != QDConstants.QDCellControlOptions.IndexOf(QDConstants.CellOff) &&
                    CellActivationDate == 0) // default value actually means none has been set in the master board
                {
                    // get one wired string
                    uint cellActivationDate = DateTimeHelper.GetOneWiredTodayDate();

                    // insert request into command queue to write this time
                    Communication.AddCommand(SymbolsData[CellActivationDateProperty], cellActivationDate);

                    // change the global variable to this value
                    CellActivationDate = cellActivationDate;
                }
            }
        }

        protected override int ReadData(byte[] data)
        {
            if (data != null)
            {
                // Returns the number of points converted; malformed bytes throw instead of
                // yielding a partial buffer.
                if (!ByteConverterHelper.TryConvertToValue(data, out m_DataBuffer))
                {
                    throw new ArgumentException(@"Invalid float bytes detected");
                }
                return m_DataBuffer.Length;
            }

            // A null upload reports zero points and leaves m_DataBuffer holding the previous
            // batch.
            return 0;
        }

        protected override void OutputRawData(StreamWriter file)
        {
            file.WriteLine(@"---------- Raw data: index, total, offset");
            // One line per point, with total and offset at 12 decimals in the current culture.
            for (int i = 0; i < m_DataBuffer.Length; i++)
            {
                file.WriteLine(@"{0}, {1}, {2}", i, m_DataBuffer[i].TotalValue.ToString(@"F12", CultureInfo.CurrentCulture)
                                                  , m_DataBuffer[i].Offset.ToString(@"F12", CultureInfo.CurrentCulture));
            }
        }

        protected override void SaveDemoData(BinaryWriter file)
        {
            // Writes the buffer in the same CDQDData byte layout that the emulator's GetData reads
            // back from DemoReader in chunks of CDQDData.Size.
            var rawData = CDQDData.ToBytes(m_DataBuffer);
            file.Write(rawData, 0, rawData.Count());
        }

        protected override void ProcessData(ConfigNode channelNode)
        {
            // Fresh arrays sized to this batch are created only for signal nodes that are
            // configured; a node of None gets no data.
            if (SignalNode != ConfigNode.None) DataPoints[SignalNode] = new long[m_DataBuffer.Length];
            if (TotalSignalNode != ConfigNode.None) DataPoints[TotalSignalNode] = new long[m_DataBuffer.Length];

            // Cell state is read once per batch, so every point in the batch uses the same on or
            // off decision.
            bool cellOn = IsCellOn();

            for (int i = 0; i < m_DataBuffer.Length; i++)
            {
                var data = m_DataBuffer[i];

                long totalValue;
                long mainValue;
                // While the cell is off, both values are 0 for every point in the batch.
                GetSignalValues(data, cellOn, out mainValue, out totalValue);

                // value can be inverted
                CheckToInvertValue(DataPolarityProperty, ref mainValue);

                if (SignalNode != ConfigNode.None) DataPoints[SignalNode][i] = mainValue;
                if (TotalSignalNode != ConfigNode.None) DataPoints[TotalSignalNode][i] = totalValue;

                // Every point feeds the trend with its total scaled by TotalSignalFactor, not only
                // the last point.
                var totalCurrent = totalValue * TotalSignalFactor;
                EnqueueTrendData(totalCurrent);

                // The displayed Current and TotalCurrent come only from the last point of the
                // batch. An empty batch updates neither property, but UpdateChannelsData still
                // runs.
                if (i == m_DataBuffer.Length - 1)
                {
                    CurrentProperty.Update(mainValue * SignalFactor);
                    TotalCurrentProperty.Update(totalCurrent);

                    if (!string.IsNullOrEmpty(FirstChannel.OutputRawDataFilename))
                    {
                        using (var outfile = new StreamWriter(FirstChannel.OutputRawDataFilename, true))
                        {
                            outfile.WriteLine(@"Symbols: main = {0:F8}, mainFactor = {1:F8}; total = {2:F8}, totalFactor = {3:F8}",
                                              CurrentProperty.Value, SignalFactor, TotalCurrentProperty.Value, TotalSignalFactor);
                        }
                    }
                }
            }

            // Runs after all points of the batch are stored.
            UpdateChannelsData(false);
        }

        /// <summary>
        /// Determines whether this instance is cell on.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is cell on; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCellOn()
        {
            // Without a cell control property the cell counts as on, so signals are never zeroed.
            if (CellControlProperty == null)
            {
                return true;
            }

            if (CellControlProperty.Value != null)
            {
                // For the Integrion option set, both standby and off count as off and any other
                // value counts as on; for other option sets only the On value counts as on.
                if (CellControlOptionsType == typeof(QDConstants.IntegrionQdCellControls))
                    return (CellControlProperty.Value != (int) QDConstants.IntegrionQdCellControls.CellStandby
                            && CellControlProperty.Value != (int) QDConstants.IntegrionQdCellControls.CellOff);
                return (CellControlProperty.Value == CommonConstants.On);
            }

            // A property that exists but holds no value counts as off.
            return false;
        }

        private void GetSignalValues(CDQDData data, bool cellOn, out long mainValue, out long totalValue)
        {
            // Cell off  --   main and total are 0
            mainValue = cellOn ? GetFactoredValue(data.TotalValue, UnitConversionFactor) - GetFactoredValue(data.Offset, UnitConversionFactor) : 0;
            // Main is the factored total minus the factored offset, and total is the factored
            // total alone; for example, factored values of 1200 and 200 give main 1000 and total
            // 1200.
            totalValue = cellOn ? GetFactoredValue(data.TotalValue, UnitConversionFactor) : 0;
        }

        protected override void DoTasksBeforeAcquisition(CommandEventArgs args)
        {
            // The flush is queued before the base tasks run, and FlushBufferCallback runs after it
            // is sent.
            if (CommandsData.ContainsKey(QDCommandType.FlushBuffer))
                Communication.AddCommand(CommandsData[QDCommandType.FlushBuffer].Setter(), FlushBufferCallback, CallbackTime.AfterSent);
            // The base class performs its own acquisition tasks after the flush has been queued.
            base.DoTasksBeforeAcquisition(args);
        }

        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            var commands = new List<IFirmwareCommand>();
            // The data upload is polled first, ahead of the property reads and the base status
            // commands.
            commands.Add(new FirmwareCommand(UploadDataCommand, UploadDataCallback));
            AddStatusCommand(commands, AppliedVoltageProperty);
            AddStatusCommand(commands, SetVoltageProperty);
            AddStatusCommand(commands, CellInstalledProperty);
            AddStatusCommand(commands, CellTypeProperty);
            AddStatusCommand(commands, BoardTypeProperty);
            AddStatusCommand(commands, HeadAmpStatusProperty);
            AddStatusCommand(commands, CellStatusProperty);
            AddStatusCommand(commands, CellControlProperty);
            // The activation date poll goes through the CellActivationDate setter, so the cached
            // value and its display string change together; a null reply leaves both unchanged.
            if (CellActivationDateProperty != null && SymbolsData.ContainsKey(CellActivationDateProperty))
            {
                commands.Add(new FirmwareCommand(SymbolsData[CellActivationDateProperty].Getter(),
                    x => { if (x != null) CellActivationDate = DriverHelper.ConvertValue<uint, uint>(x); }));
            }
            // Running hours are converted as uint and stored in a double property whose range
            // covers every uint value.
            if (CellRunningHoursProperty != null && SymbolsData.ContainsKey(CellRunningHoursProperty))
                commands.Add(new FirmwareCommand(SymbolsData[CellRunningHoursProperty].Getter(), x =>
                {
                    if (x != null)
                    {
                        var cellRunningHours = DriverHelper.ConvertValue<uint, uint>(x);
                        CellRunningHoursProperty.Update(cellRunningHours);
                    }
                }));
            if (CellSerialNoProperty != null && SymbolsData.ContainsKey(CellSerialNoProperty))
                commands.Add(new FirmwareCommand(SymbolsData[CellSerialNoProperty].Getter(), x =>
                {
                    if (x != null)
                    {
                        var serialNo = new FirmwareString(x);
                        var cellSerialNoStr = serialNo.ToString(CultureInfo.InvariantCulture);
                        // Only real serial numbers are shortened; the simulation string is shown
                        // in full.
                        if (!string.Equals(cellSerialNoStr, CommonStringId.Simulation.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            // String.Remove(n) keeps the first n characters; for example, with n =
                            // 8, "ABCDEFGHIJ" becomes "ABCDEFGH".
                            cellSerialNoStr = cellSerialNoStr.Remove(CommonConstants.QdVisibleCellSerialNumberBits);
                        }
                        CellSerialNoProperty.Update(cellSerialNoStr);
                    }
                }));
            // Base status commands come after all commands of this device.
            commands.AddRange(base.CreateStatusCommands());
            return commands;
        }

        public override void DoTasksAfterConnect()
        {
            // The base connect tasks run first, then the analog output source is set if present.
            // Resetting the emulator stopwatch stops it at zero, so the first GetData after
            // connecting counts from that call; the carried remainder is not cleared here.
            base.DoTasksAfterConnect();
            if (AnalogOut != null)
            {
                AnalogOut.SetAnalogOutSource();
            }
            // for emulator
            if (m_Emulator != null) m_Emulator.m_GetDataStopwatch.Reset();
        }

        protected override void TurnOffProperties(string reason)
        {
            // Queues the Off command only when the cell is not already off, and logs the reason at
            // status level.
            if (CellControlProperty.Value != CommonConstants.Off)
            {
                Device.AuditMessage(AuditLevel.Status, Properties.Resources.TurnOffCellControl + " " + reason);
                Communication.AddCommand(SymbolsData[CellControlProperty], CommonConstants.Off);
            }
        }
        #endregion

        #region Preflight
        protected override void OnPreflightBegin(PreflightEventArgs args)
        {
            base.OnPreflightBegin(args);
            // A fresh Preflight per run, so a cell control value from an earlier preflight never
            // carries over.
            PreflightData = new Preflight();
            if (args.RunContext.IsManual)
            {
                // In manual runs the current cell control value is seeded into the run context, so
                // PreflightAcqOn sees it even if the run never sets cell control.
                args.RunContext.SetPreflightCellControl(DetectorNode, CellControlProperty.Value);
            }
        }

        /// <summary>
        /// Subscribed in CreateQdSymbols; it performs no checks.
        /// </summary>
        private void OnPreflightSync(PreflightEventArgs args)
        {
        }

        protected override void OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            // Serial number writes are checked by the shared serial helper and skip the base
            // preflight handling entirely.
            if (args.Property == SetCellSerialNoProperty)
            {
                Common.DriverHelper.PreflightSetSerialNo(Device, args);
                return;
            }
            // The base checks run first for every other property before the cell control checks
            // below.
            base.OnPreflightSetProperty(args);
            if (args.Property == CellControlProperty)
            {
                var intArgs = args as SetIntPropertyEventArgs;
                if (intArgs != null)
                {
                    // The checks apply to any value other than the off option's index, which
                    // includes standby.
                    if (intArgs.NewValue != QDConstants.QDCellControlOptions.IndexOf(QDConstants.CellOff))
                    {
                        // Warns only in a manual run with no pump flow port user and when the pump
                        // will not be on in this preflight; the write is not blocked.
                        if (PumpFlowPortUser == null && args.RunContext.IsManual && !PreflightPumpOn(args.RunContext))
                        {
                            Device.AuditMessage(AuditLevel.Warning, Properties.Resources.CantTurnOnCell);
                        }

                        // A cell reported as not installed only produces a warning.
                        if (CellInstalledProperty != null)
                        {
                            if (CellInstalledProperty.Value == (int)CommonConstants.CellInstallation.NotInstalled)
                            {
                                Device.AuditMessage(AuditLevel.Warning, Properties.Resources.QDCellNotInstalled);
                            }
                        }
                    }
                }
                // The chosen value goes both into this preflight's data and into the run context,
                // where PreflightAcqOn reads it.
                PreflightData.CellControl = intArgs.NewValue;              
                args.RunContext.SetPreflightCellControl(DetectorNode, intArgs.NewValue);
            }
        }

        protected override void PreflightAcqOn(CommandEventArgs args)
        {
            var cellControl = args.RunContext.GetPreflightCellControl(DetectorNode);
            // With an external pump the cell must be exactly on; otherwise only an explicit off is
            // reported, so standby passes.
            if (ExternalPump)
            {
                if (cellControl != QDConstants.QDCellControlOptions.IndexOf(QDConstants.CellOn))
                {
                    Device.AuditMessage(AuditLevel.Information, Properties.Resources.CellMustOnBeforeAcqOn);
                }
            }
            else
            {
                // Both branches only log at information level and do not stop the acquisition.
                if (cellControl == QDConstants.QDCellControlOptions.IndexOf(QDConstants.CellOff))
                {
                    Device.AuditMessage(AuditLevel.Information, Properties.Resources.CellMustOnBeforeAcqOn);
                }
            }
        }
        #endregion

        /// <summary>
        /// Answers firmware commands from in-memory fields instead of hardware, using the
        /// CommunicationHelper default get and set responses. Its field defaults mirror the
        /// property defaults in CreateQdSymbols, except the cell status, which starts at Ok here.
        /// </summary>
        private class QdDeviceEmulator
        {
            #region Emulator

            internal IDictionary<QDCommandType, CommandData> CommandsData { get; set; }
            /// <summary>
            /// Starts when the emulator is constructed; GetDataPointsReady, FlushBuffer and
            /// DoTasksAfterConnect restart or reset it.
            /// </summary>
            internal readonly Stopwatch m_GetDataStopwatch = Stopwatch.StartNew();
            /// <summary>
            /// Milliseconds left over from the last point count, carried into the next call so
            /// partial intervals are not lost.
            /// </summary>
            private long m_LastRemainderMs;
            /// <summary>
            /// Points per second used to turn elapsed time into a number of points.
            /// </summary>
            private readonly float m_DataRate = (float)QDConstants.QDModuleDataCollectionRate;
            private CDQDData[] m_DataBuffer;
            private readonly IDetectorBase m_Device;

            public QdDeviceEmulator(DetectorBase device)
            {
                m_Device = device;
            }

            /// <summary>
            /// Set commands overwrite these fields through DefaultSetResponse, and later get
            /// commands return the new values.
            /// </summary>
            private short m_CellControl = CommonConstants.On;
            private readonly short m_BoardType = s_DefaultBoardType;
            private short m_CellType = (short)CommonConstants.enQdCellType.QD_FLOW_CELL;
            private short m_CellStatus = (short)CommonConstants.ConnectionStatus.Ok;
            private short m_HeadAmpStatus = (short)CommonConstants.ConnectionStatus.Ok;
            private float m_Voltage = s_DefaultVoltage;
            private float m_AppliedVoltage = s_DefaultVoltage;
            private uint m_RunningHours = 0;
            private FirmwareString m_CellSerialNo = FirmwareString.SimulationFirmwareString;
            private short m_CellInstalled = (short)CommonConstants.CellInstallation.Installed;
            /// <summary>
            /// Starts at today's date, so the first switch-on in simulation normally finds a
            /// non-zero date once polled.
            /// </summary>
            private uint m_CellActivationDate = DateTimeHelper.GetOneWiredTodayDate();

            public byte[] GetCellSerialNo(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CellSerialNo);
            }

            public byte[] SetCellSerialNo(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_CellSerialNo);
            }

            public byte[] GetCellControl(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CellControl);
            }

            public byte[] GetCellRunningHours(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_RunningHours);
            }

            public byte[] SetCellControl(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_CellControl);
            }

            public byte[] GetBoardType(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_BoardType);
            }
    
            public byte[] GetCellType(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CellType);
            }

            public byte[] GetCellStatus(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CellStatus);
            }

            public byte[] GetHeadAmpStatus(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_HeadAmpStatus);
            }

            public byte[] GetVoltage(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Voltage);
            }

            public byte[] SetVoltage(byte[] data)
            {
                // The reply to the set command itself comes first in the combined reply.
                var responseFromCommand = CommunicationHelper.DefaultSetResponse(data, ref m_Voltage);
                byte[] responseFromUpdatingAppliedVoltage = null;
                // The applied voltage follows the set voltage at once, with no ramp.
                m_AppliedVoltage = m_Voltage;
                // An extra AppliedVoltage get reply is built only when that command exists in the
                // table; otherwise a null entry is passed on.
                if (CommandsData != null && CommandsData.ContainsKey(QDCommandType.AppliedVoltage))
                {
                    responseFromUpdatingAppliedVoltage = FirmwareCommand.ToBytes(FirmwareCommand.CreateCommand(CommandsData[QDCommandType.AppliedVoltage].CommandInfos.Getter(), m_AppliedVoltage));
                }

                // Both replies are packed into one byte array, as if the device had sent two
                // packets.
                return CommunicationHelper.PacketListToBytesArray(new List<byte[]> {responseFromCommand, responseFromUpdatingAppliedVoltage});
            }

            public byte[] GetAppliedVoltage(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_AppliedVoltage);
            }

            public byte[] GetCellInstalled(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CellInstalled);
            }

            public byte[] GetCellActivationDate(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CellActivationDate);
            }

            public byte[] SetCellActivationDate(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_CellActivationDate);
            }

            public byte[] GetData(byte[] data)
            {
                // Without a demo file the emulator makes a synthetic V shape. Example with 5
                // points: points / 2 is 2, so the totals are 0.8, 0.4, 0, 0.4, 0.8, each with
                // offset 0.1. Zero points give an empty array.
                if (m_Device.DemoReader == null)
                {
                    int points = GetDataPointsReady();
                    // Integer division centres the dip; with an even count such as 4 the totals
                    // are 0.8, 0.4, 0, 0.4.
                    m_DataBuffer = Enumerable.Range(0, points)
                        .Select(x => new CDQDData(
                                         Math.Abs(x - points / 2) * 0.4f, 0.1f)).ToArray();
                }
                else
                {
                    // Reads exactly as many bytes as the points that are due, in CDQDData.Size
                    // chunks, which is the layout SaveDemoData writes.
                    var fileData = new byte[CDQDData.Size * GetDataPointsReady()];
                    int total = m_Device.DemoReader.Read(fileData, 0, fileData.Count());
                    // A short read means the end of the demo file; the rest is read from its
                    // start, so playback loops.
                    if (total != fileData.Count())
                    {
                        int remain = fileData.Count() - total;
                        // Rewinds the underlying stream rather than the reader, then fills the
                        // buffer from offset total.
                        m_Device.DemoReader.BaseStream.Seek(0, SeekOrigin.Begin);
                        m_Device.DemoReader.Read(fileData, total, remain);
                    }
                    // The converted buffer is returned through the same default get response as a
                    // synthetic batch.
                    m_DataBuffer = CDQDData.FromBytes(fileData);
                }
                return CommunicationHelper.DefaultGetResponse(data, m_DataBuffer);
            }

            private int GetDataPointsReady()
            {
                // Integer milliseconds per point, truncated; for example, a rate of 3 gives 333
                // rather than 333.33.
                var msPerPoint = (long)(1000 / m_DataRate);
                m_GetDataStopwatch.Stop();
                // Example with a rate of 5 (200 ms per point): 1130 ms elapsed plus 50 carried is
                // 1180, giving 5 points and carrying 180.
                int points = (int)Math.DivRem(m_GetDataStopwatch.ElapsedMilliseconds + m_LastRemainderMs, msPerPoint, out m_LastRemainderMs);
                // Restarts timing from this call, so each request counts only the time since the
                // previous one.
                m_GetDataStopwatch.Reset();
                m_GetDataStopwatch.Start();
                return points;
            }

            public byte[] FlushBuffer(byte[] data)
            {
                // Restarts timing and drops the remainder, so the next GetData returns only points
                // produced after the flush.
                m_GetDataStopwatch.Reset();
                m_GetDataStopwatch.Start();
                m_LastRemainderMs = 0L;
                return CommunicationHelper.DefaultCommandResponse(data);
            }

            #endregion
        }

        /// <summary>
        /// Holds the values of a single preflight; OnPreflightSetProperty writes the cell control
        /// value here.
        /// </summary>
        private class Preflight
        {
            public int? CellControl;
        }

    }
}
