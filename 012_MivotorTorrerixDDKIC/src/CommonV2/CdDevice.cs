/*
 * Implements a conductivity detector device on top of DetectorBase and includes an emulator for
 * it. Create builds the device, its channels, the common symbols and then the conductivity
 * symbols, and it maps each writable property to its command data in SymbolsData. OnSetProperty
 * uses that map to send property writes as commands. ReadData decodes uploaded bytes into
 * m_DataBuffer, which ProcessData, OutputRawData and SaveDemoData then read, so ReadData must fill
 * the buffer first. The nested emulator answers the commands registered through EmulatorHelper.Add
 * and returns as many data points as the time elapsed since the last upload or flush allows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;
using AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel;
using CmHelpers;
using CCommonConstants = Mivotor.Torrerix.DDK.IC.Common.CommonConstants;


namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    public class CdDevice : DetectorBase
    {
        #region Fields

        /// <summary>
        /// Initial value of the Conductivity property and of the emulator's background
        /// conductivity.
        /// </summary>
        private static readonly float s_BackgroundConductivityDefault = 1.0F;
        private static readonly string s_TempCompensation = "Temperature_Compensation";
        /// <summary>
        /// Temperature compensation is shown in degrees Celsius and ranges from 0 to 3 with one
        /// decimal digit; it starts at 1.7.
        /// </summary>
        private static readonly double s_TempCompensationMin = 0.0;
        private static readonly double s_TempCompensationMax = 3.0;
        private static readonly double s_TempCompensationDefault = 1.7;
        private static readonly int s_TempCompensationDigits = 1;
        /// <summary>
        /// ProcessData treats the cell as off when CellControlProperty holds this value.
        /// </summary>
        private static readonly int s_CellOff = 1;
        /// <summary>
        /// Holds the points decoded by the latest ReadData call that received data; a null upload
        /// leaves the previous contents in place.
        /// </summary>
        private CDQDData[] m_DataBuffer;

        private readonly CdDeviceEmulator m_Emulator;

        #endregion

        #region Properties

        #region Device Channel Symbols

        #region Properties

        /// <summary>
        /// CellControlProperty and TempCompensationProperty stay null when CommandsData lacks their
        /// command; the two conductivity properties are always created by CreateCdSymbols.
        /// </summary>
        public IIntProperty CellControlProperty { get; private set; }
        public IDoubleProperty ConductivityProperty { get; private set; }
        public IDoubleProperty TotalConductivityProperty { get; private set; }
        public IDoubleProperty TempCompensationProperty { get; private set; }


        #endregion

        #endregion

        #region IDetectorBase Members

        protected override float UnitConversionFactor
        {
            get { return CDConstants.CDUnitConversionFactor; }
        }

        protected override int DataPointsMax
        {
            get { return CDConstants.CDDataPointsMax; }
        }

        #endregion

        /// <summary>
        /// Must be set before Create, because CreateCdSymbols passes it when it builds the cell
        /// control property.
        /// </summary>
        public List<string> CellControlOptions { get; set; }
        
        /// <summary>
        /// Must be assigned before Create, because CreateCdSymbols reads it. A missing key turns
        /// off the matching feature instead of raising an error.
        /// </summary>
        public IDictionary<CdCommandType, CommandData> CommandsData { get; set; }

        #endregion

        #region Constructors

        public CdDevice(IDDK ddk, ICommunicationProvider communicationProvider, List<ISymbolGroup> symbolGroups,
            ConfigManager configManager, IEnumerable<ConfigNode> channelNodes, string modelNo)
            : base(ddk, communicationProvider, symbolGroups, configManager, channelNodes, modelNo)
        {
            // Registers CDQDData array conversion so that TryConvertToValue in ReadData can decode
            // uploaded bytes through FromBytes.
            ByteConverterHelper.SetCustomConverter<CDQDData[]>(CDQDData.ToBytes, CDQDData.FromBytes);
            CellControlOptions = CDConstants.NeptuneCDCellControlOptions;
            m_Emulator = new CdDeviceEmulator(this);

        }

        #endregion

        #region Methods

        /// <summary>
        /// Device must exist first, because the channels and every symbol are attached to it.
        /// </summary>
        public IDevice Create(string name, DetectorParams detectorParams)
        {
            Device = Ddk.CreateDevice(name, CommonResources.GetResource<string>(ResourcesType.HelpId, CommonResourceId.CDDevice));
            CreateCdChannels();
            CreateCommonSymbols(DetectorBaseCommandsData, detectorParams, true);
            CreateCdSymbols();

            return Device;
        }

        private void CreateCdSymbols()
        {
            // Cell control is created only when the command table supports it. ProcessData treats
            // the cell as on when this property is missing.
            if (CommandsData.ContainsKey(CdCommandType.CellControl))
            {
                CellControlProperty = Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, DetectorConstants.CellControl,
                                                                               Properties.HelpId.CellControl, CellControlOptions);
                CellControlProperty.Writeable = true;
                CellControlProperty.AuditLevel = AuditLevel.Off;
                CellControlProperty.Update(CCommonConstants.On);
                CellControlProperty.OnSetProperty += OnSetProperty;
                SymbolsData[CellControlProperty] = CommandsData[CdCommandType.CellControl];
                EmulatorHelper.Add(SymbolsData[CellControlProperty].CommandInfos,
                     m_Emulator.GetCellControl, m_Emulator.SetCellControl);
            }

            ITypeDouble tempComp;
            if (CommandsData.ContainsKey(CdCommandType.TempCompensation))
            {
                // Range and digit count come from the temperature compensation constants: 0 to 3
                // with 1 digit.
                tempComp = Ddk.CreateDouble(s_TempCompensationMin, s_TempCompensationMax, s_TempCompensationDigits);
                tempComp.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UM_Degrees_Celsius);
                TempCompensationProperty = Device.CreateProperty(s_TempCompensation, Properties.HelpId.TempCompensation, tempComp);
                TempCompensationProperty.Writeable = true;
                TempCompensationProperty.AuditLevel = AuditLevel.Error;
                TempCompensationProperty.Update(s_TempCompensationDefault);
                TempCompensationProperty.OnSetProperty += OnSetProperty;
                SymbolsData[TempCompensationProperty] = CommandsData[CdCommandType.TempCompensation];


                EmulatorHelper.Add(SymbolsData[TempCompensationProperty].CommandInfos,
                    m_Emulator.GetTempCompensation, m_Emulator.SetTempCompensation);
            }

            // Conductivity and TotalConductivity share this one type object, so they have the same
            // range, digits and unit.
            var conductivity = Ddk.CreateDouble(CDConstants.CDSignalMin, CDConstants.CDSignalMax, DetectorChannelData.SignalDigits);
            conductivity.Unit = DetectorConstants.DefaultCDUnit;

            ConductivityProperty = Device.CreateProperty(CDConstants.Conductivity, CommonResources.GetResource<string>(ResourcesType.HelpId, CDConstants.Conductivity), conductivity);
            ConductivityProperty.AuditLevel = AuditLevel.Off;
            ConductivityProperty.Update(s_BackgroundConductivityDefault);

            TotalConductivityProperty = Device.CreateProperty(CDConstants.TotalConductivity, CommonResources.GetResource<string>(ResourcesType.HelpId, CDConstants.TotalConductivity), conductivity);
            TotalConductivityProperty.AuditLevel = AuditLevel.Off;
            // Starts at 1, which matches the default background conductivity of 1.0.
            TotalConductivityProperty.Update(1);

            if (CommandsData.ContainsKey(CdCommandType.FlushBuffer))
            {
                EmulatorHelper.Add(CommandsData[CdCommandType.FlushBuffer].Setter(), m_Emulator.FlushBuffer);
            }

            // Falls back to the general CD upload command when the table has no UploadData entry.
            // Either way, the emulator's GetData answers it.
            UploadDataCommand = CommandsData.ContainsKey(CdCommandType.UploadData)
                            ? CommandsData[CdCommandType.UploadData].UploadData()
                            : CommunicationHelper.UploadDataCommands[ConfigNode.CD];
            EmulatorHelper.Add(UploadDataCommand, m_Emulator.GetData);
        }

        private void CreateCdChannels()
        {
            CreateChannels();
            // Exposes the newly created channels to the rest of the driver as symbol groups.
            SymbolGroups.AddRange(Channels.OfType<ISymbolGroup>());
        }

        /// <summary>
        /// Properties found in SymbolsData (cell control and temperature compensation) are sent to
        /// the device as commands; any other property goes to the base class. A
        /// CommunicationException becomes a warning audit message instead of propagating, and other
        /// exceptions still propagate.
        /// </summary>
        protected override void OnSetProperty(SetPropertyEventArgs arguments)
        {
            try
            {
                if (SymbolsData.ContainsKey(arguments.Property))
                    DriverHelper.AddCommand(Communication, SymbolsData[arguments.Property], arguments);
                else
                    base.OnSetProperty(arguments);
            }
            catch (CommunicationException e)
            {
                Device.AuditMessage(AuditLevel.Warning, e.Message);
            }
        }

        /// <summary>
        /// Returns the number of decoded points. Null data returns 0, and bytes that cannot be
        /// converted throw ArgumentException.
        /// </summary>
        protected override int ReadData(byte[] data)
        {
            if (data != null)
            {
                if (!data.TryConvertToValue(out m_DataBuffer))
                {
                    throw new ArgumentException("Invalid float bytes detected");
                }

                return m_DataBuffer.Length;
            }

            return 0;
        }

        /// <summary>
        /// Writes one line per point as index, total and offset with twelve decimals, formatted in
        /// the current culture.
        /// </summary>
        protected override void OutputRawData(StreamWriter file)
        {
            file.WriteLine(@"---------- Raw data: index, total, offset");

            for (var i = 0; i < m_DataBuffer.Length; i++)
            {
                file.WriteLine(@"{0}, {1}, {2}", i, m_DataBuffer[i].TotalValue.ToString("F12", CultureInfo.CurrentCulture),
                    m_DataBuffer[i].Offset.ToString("F12", CultureInfo.CurrentCulture));
            }
        }

        /// <summary>
        /// Writes the buffer in the CDQDData byte layout, which the emulator reads back from
        /// DemoReader in blocks of CDQDData.Size per point.
        /// </summary>
        protected override void SaveDemoData(BinaryWriter file)
        {
            var bytes = CDQDData.ToBytes(m_DataBuffer);
            file.Write(bytes, 0, bytes.Count());
        }

        /// <summary>
        /// Arrays are allocated only for nodes that are nonzero, and each array has one slot per
        /// buffered point.
        /// </summary>
        protected override void ProcessData(ConfigNode channelNode)
        {
            if (SignalNode != 0)
            {
                DataPoints[SignalNode] = new long[m_DataBuffer.Length];
            }

            if (TotalSignalNode != 0)
            {
                DataPoints[TotalSignalNode] = new long[m_DataBuffer.Length];
            }

            // A missing property counts as on. A property whose value is null counts as off, and
            // so does a value of 1; any other value counts as on.
            var cellOn = CellControlProperty == null || (CellControlProperty.Value.HasValue && CellControlProperty.Value != s_CellOff);
            for (var i = 0; i < m_DataBuffer.Length; i++)
            {
                long currentValue;
                long totalValue;
                GetSignalValues(m_DataBuffer[i], cellOn, out currentValue, out totalValue);

                // Polarity inversion applies only to the main value; the total value and the trend
                // data stay unchanged.
                CheckToInvertValue(DataPolarityProperty, ref currentValue);

                if (SignalNode != 0)
                {
                    DataPoints[SignalNode][i] = currentValue;
                }

                if (TotalSignalNode != 0)
                {
                    DataPoints[TotalSignalNode][i] = totalValue;
                }

                // The trend data is fed from the total signal, not from the offset-corrected
                // signal.
                var tsSignal = totalValue * TotalSignalFactor;
                EnqueueTrendData(tsSignal);

                // Only the last point updates the live symbols and the raw-data log, so those
                // symbols show the newest sample of each upload.
                if (i == m_DataBuffer.Length - 1)
                {
                    ConductivityProperty.Update(currentValue * SignalFactor);
                    TotalConductivityProperty.Update(tsSignal);

                    var rawDataFileName = FirstChannel.OutputRawDataFilename;
                    if (!string.IsNullOrEmpty(rawDataFileName))
                    {
                        // The second argument true opens the file in append mode, so each upload
                        // adds one symbols line after the raw data.
                        using (var file = new StreamWriter(rawDataFileName, true))
                        {
                            file.WriteLine(@"Symbols: main = {0:F8}, mainFactor = {1:F8}; total = {2:F8}, totalFactor = {3:F8}",
                                ConductivityProperty.Value, SignalFactor, TotalConductivityProperty.Value, TotalSignalFactor);
                        }
                    }
                }
            }

            // Runs once per upload after every point has been stored.
            UpdateChannelsData(false);
        }

        /// <summary>
        /// Factors the total and the offset separately and then subtracts them. With the cell off,
        /// both outputs are 0.
        /// </summary>
        private void GetSignalValues(CDQDData data, bool cellOn, out long mainValue, out long totalValue)
        {
            mainValue = cellOn ? GetFactoredValue(data.TotalValue, UnitConversionFactor) - GetFactoredValue(data.Offset, UnitConversionFactor) : 0;
            totalValue = cellOn ? GetFactoredValue(data.TotalValue, UnitConversionFactor) : 0;
        }

        /// <summary>
        /// Queues a flush before the base acquisition tasks, so the emulator restarts its point
        /// timing at acquisition start.
        /// </summary>
        protected override void DoTasksBeforeAcquisition(CommandEventArgs args)
        {
            if (CommandsData.ContainsKey(CdCommandType.FlushBuffer))
                DriverHelper.AddCommand(Communication, CommandsData[CdCommandType.FlushBuffer].Setter(), FlushBufferCallback, CallbackTime.AfterSent);
            base.DoTasksBeforeAcquisition(args);
        }

        /// <summary>
        /// The upload command goes first, then the optional property status commands, then the base
        /// class commands.
        /// </summary>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            var commands = new List<IFirmwareCommand>();
            commands.Add(new FirmwareCommand(UploadDataCommand, UploadDataCallback));
            AddStatusCommand(commands, CellControlProperty);
            AddStatusCommand(commands, TempCompensationProperty);
            commands.AddRange(base.CreateStatusCommands());

            return commands;
        }

 /// <summary>
 /// Stopwatch.Reset also stops the timer, so the first GetData after connecting counts only the
 /// carried remainder; GetDataPointsReady then restarts the timer.
 /// </summary>
 public override void DoTasksAfterConnect()
 {
     base.DoTasksAfterConnect();

     if (AnalogOut != null)
         AnalogOut.SetAnalogOutSource();

     if (m_Emulator != null)
         m_Emulator.m_GetDataStopwatch.Reset();
 }

        #endregion

        #region CD Emulator
        /// <summary>
        /// Simulates the device's command responses. It keeps its own copies of the settings and
        /// its own data buffer, separate from the device's.
        /// </summary>
        private class CdDeviceEmulator
        {
            #region Fields

            /// <summary>
            /// Starts when the emulator is created and measures the time between data uploads.
            /// </summary>
            internal readonly Stopwatch m_GetDataStopwatch = Stopwatch.StartNew();
            /// <summary>
            /// Data rate in points per second; GetDataPointsReady turns it into a whole-millisecond
            /// interval.
            /// </summary>
            private readonly float m_DataRate = (float)CDConstants.CDModuleDataCollectionRate;
            private short m_CellControl = CCommonConstants.On;
            /// <summary>
            /// Matches s_TempCompensationDefault, which the device property starts with.
            /// </summary>
            private float m_TempCompensation = 1.7F;
            /// <summary>
            /// Milliseconds left over from the last division, carried into the next call so partial
            /// intervals are not lost.
            /// </summary>
            private long m_LastRemainderMs;

            private CDQDData[] m_DataBuffer;

            private float m_BackgrounConductivity = s_BackgroundConductivityDefault;
            private readonly IDetectorBase m_Device;
            #endregion

            public CdDeviceEmulator(DetectorBase device)
            {
                m_Device = device;
            }

            /// <summary>
            /// These getters and setters read and write the fields above through the default
            /// response helpers.
            /// </summary>
            public byte[] GetCellControl(byte[] data)
            {
                return data.DefaultGetResponse(m_CellControl);
            }

            public byte[] SetCellControl(byte[] data)
            {
                return data.DefaultSetResponse(ref m_CellControl);
            }

            public byte[] GetTempCompensation(byte[] data)
            {
                return data.DefaultGetResponse(m_TempCompensation);
            }

            public byte[] SetTempCompensation(byte[] data)
            {
                return data.DefaultSetResponse(ref m_TempCompensation);
            }

            public byte[] GetData(byte[] data)
            {                
                // The point count depends on elapsed time, so it can be 0 and produce an empty
                // buffer.
                var points = GetDataPointsReady();
                if (m_Device.DemoReader == null)
                {
                    // Triangle values are |n - points/2| * 0.4 with an offset of 0.1. For 5
                    // points, integer points/2 is 2, which gives 0.8, 0.4, 0, 0.4, 0.8.
                    m_DataBuffer = Enumerable.Range(0, points)
                                             .Select(n => new CDQDData(Math.Abs(n - (points/2))*0.4F, 0.1F)) // return triangle data
                                             .ToArray();
                }
                else
                {
                    // Reads one CDQDData block per point. If the stream ends early, it rewinds to
                    // the start and fills the rest, so the demo file repeats.
                    var cdData = new byte[CDQDData.Size * points];
                    var bytesRead = m_Device.DemoReader.Read(cdData, 0, cdData.Count());
                    if (bytesRead != cdData.Count())
                    {
                        var bytesRemain = cdData.Count() - bytesRead;
                        m_Device.DemoReader.BaseStream.Seek(0, SeekOrigin.Begin);
                        m_Device.DemoReader.Read(cdData, bytesRead, bytesRemain);
                    }

                    m_DataBuffer = CDQDData.FromBytes(cdData);
                }

                return data.DefaultGetResponse(m_DataBuffer);
            }

            /// <summary>
            /// The interval is the truncated value of 1000 / rate. For example, a rate of 5 gives
            /// 200 ms; 450 ms elapsed plus a 30 ms remainder gives 480, which yields 2 points and
            /// keeps 80 ms for the next call.
            /// </summary>
            private int GetDataPointsReady()
            {
                var intervalMs = (long)(1000d / m_DataRate);
                m_GetDataStopwatch.Stop();

                var result = (int)Math.DivRem(m_GetDataStopwatch.ElapsedMilliseconds + m_LastRemainderMs, intervalMs, out m_LastRemainderMs);

                // Restarts timing from zero for the next upload.
                m_GetDataStopwatch.Reset();
                m_GetDataStopwatch.Start();

                return result;
            }

            /// <summary>
            /// Discards the time accumulated so far, so the next upload returns only points
            /// produced after the flush.
            /// </summary>
            public byte[] FlushBuffer(byte[] data)
            {
                m_GetDataStopwatch.Reset();
                m_GetDataStopwatch.Start();
                m_LastRemainderMs = 0;

                return data.DefaultCommandResponse();
            }

            /// <summary>
            /// Stores a new background conductivity through the default set response.
            /// </summary>
            internal byte[] SetBackgroundConductivity(byte[] data)
            {
                return data.DefaultSetResponse(ref m_BackgrounConductivity); ;
            }
        }
        #endregion
    }
}
