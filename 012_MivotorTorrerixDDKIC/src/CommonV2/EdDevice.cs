/*
 * Drives a detector device through the DDK. It publishes mode, cell, electrode, pH, DC voltage and
 * waveform symbols, turns property sets and commands into firmware commands queued on
 * Communication, and turns uploaded EDData blocks into main and total channel points. A nested
 * emulator answers the same firmware commands from in-memory state or a demo file. Mode drives
 * most behaviour: ChangeMode stores it, picks the analog-out source and rebuilds the active
 * channels and their factors, and DcMode then decides how raw points are scaled and whether
 * waveform commands are accepted. Waveform steps arrive one command at a time and are downloaded
 * when a step flagged LastStep arrives, while status polling uploads the instrument's waveform and
 * feeds its mode back through ChangeMode. Preflight handlers share one Preflight record, recreated
 * in OnPreflightBegin, to check a run's mode, cell, electrode, pH and waveform steps before it
 * executes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using CmHelpers;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;

#endregion


namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
	public class EdDevice : DetectorBase
	{
        /// <summary>
        /// Latest block of points decoded by ReadData. ProcessData, OutputRawData and SaveDemoData
        /// all read this same array, so ReadData has to fill it before any of them runs for a
        /// block.
        /// </summary>
        private EDData[] m_DataBuffer;

        /// <summary>
        /// Created only when CommandsData holds an ElectrodeStatus entry, and stays null otherwise;
        /// the ElectrodeStatus accessor below reads it without a null check.
        /// </summary>
        private IIntProperty m_ElectrodeStatusProperty;
        private IIntProperty m_PdHElectrodePowerProperty;

		/// <summary>
		/// The pH struct and its three members exist only when CommandsData has a PhProperty entry.
		/// The limits are writable and start at PhMinimum and PhMaximum, while m_PhValue is
		/// refreshed by status polling.
		/// </summary>
		private IStruct m_PhStruct;
		private IDoubleProperty m_PhValue;
		private IDoubleProperty m_PhUpperLimit;
		private IDoubleProperty m_PhLowerLimit;

        /// <summary>
        /// Name and description of the current waveform. SetDataFromWaveform overwrites both from a
        /// downloaded or uploaded waveform, and OnWaveformCommand reads them to label the waveform
        /// it downloads.
        /// </summary>
        private IStringProperty WaveformNameProperty;
        private IStringProperty WaveformDescriptionProperty;
        /// <summary>
        /// Required parameters of the waveform command. OnWaveformCommand does not read these
        /// fields; it looks each parameter up by name through FindParameter.
        /// </summary>
        private IDoubleParameter m_StepTime;
        private IDoubleParameter m_Potential;

		/// <summary>
		/// Simulated instrument. CreateEdSymbols registers its handlers with EmulatorHelper, so it
		/// has to exist before Create runs, which is why the constructor builds it.
		/// </summary>
		private readonly EdDeviceEmulator m_Emulator;

        /// <summary>
        /// Set in OnPreflightBegin and cleared once OnPreflightSync reports CantTurnOnCell, so that
        /// error appears at most once per preflight.
        /// </summary>
        private bool m_DoFlowRequiredMessage = false;

        /// <summary>
        /// Steps collected by OnWaveformCommand for the waveform being built at run time. A step
        /// with Time 0 clears it, and SetDataFromWaveform replaces it with the step list of the
        /// waveform last shown.
        /// </summary>
        private List<WaveformStep> m_WaveformStepsList = new List<WaveformStep>();

        #region Properties

        /// <summary>
        /// Working state of the current preflight. It is null until the first OnPreflightBegin, and
        /// every preflight handler below dereferences it.
        /// </summary>
        private Preflight PreflightData { get; set; }

        public EdCalibration EdCalibration { get; set; }

        /// <summary>
        /// Bounds of the pH value type and the starting limits. They have to be set before Create,
        /// because CreateEdSymbols reads them when it builds the pH struct.
        /// </summary>
        public float PhMinimum { get; set; }

        public float PhMaximum { get; set; }

        /// <summary>
        /// Firmware command table keyed by command type. It has to be assigned before Create and
        /// must contain FlushBuffer, RunningWaveformNumber and, for DownloadWaveform, Waveform
        /// entries, since those are indexed without a ContainsKey check.
        /// </summary>
        public IDictionary<EDCommandType, CommandData> CommandsData { get; set; }

        /// <summary>
        /// True when the Mode symbol holds DCAmp; the first clause falls back to s_DefaultMode when
        /// the symbol has not been created. GetSignalValues, OnWaveformCommand, SetChannelsData and
        /// OnSetModeProperty all branch on it.
        /// </summary>
        private bool DcMode
        {
            get
            {
                return (ModeProperty == null && s_DefaultMode == EDConstants.EdMode.DCAmp) ||
                       (ModeProperty.Value.HasValue && ModeProperty.Value == (int)EDConstants.EdMode.DCAmp);
            }
        }

        /// <summary>
        /// Same test as DcMode, made against IntAmp.
        /// </summary>
        private bool IntAmpMode
        {
            get
            {
                return (ModeProperty == null && s_DefaultMode == EDConstants.EdMode.IntAmp) ||
                       (ModeProperty.Value.HasValue && ModeProperty.Value == (int)EDConstants.EdMode.IntAmp);
            }
        }

        /// <summary>
        /// The public cell control offers only Off, On and Dummy_Cell_On. Its sets are forwarded
        /// through the firmware command of CellControlServiceProperty, which carries the full
        /// CellControlOption range.
        /// </summary>
        private IIntProperty CellControlProperty { get; set; }

        private IIntProperty CellControlServiceProperty { get; set; }

        private IIntProperty CellStatusProperty { get; set; }

        /// <summary>
        /// These accessors read 0 when the symbol has no value and narrow the int to short; the
        /// setters only update the symbol and queue no command.
        /// </summary>
        public short CellStatus
        {
            get { return (short)CellStatusProperty.Value.GetValueOrDefault(); }
            set { CellStatusProperty.Update(value); }
        }

        private IIntProperty ElectrodeProperty { get; set; }

        public short Electrode
        {
            get { return (short)ElectrodeProperty.Value.GetValueOrDefault(); }
            set { ElectrodeProperty.Update(value); }
        }

        public short ElectrodeStatus
        {
            get { return (short)m_ElectrodeStatusProperty.Value.GetValueOrDefault(); }
            set { m_ElectrodeStatusProperty.Update(value); }
        }

        /// <summary>
        /// Same pattern as the accessors above, over the optional PdH power symbol, which is null
        /// when CommandsData lacks a PdHElectrodePower entry.
        /// </summary>
        public short PdHElectrodePower
        {
            get { return (short)m_PdHElectrodePowerProperty.Value.GetValueOrDefault(); }
            set { m_PdHElectrodePowerProperty.Update(value); }
        }

        /// <summary>
        /// Show the last main and total point of each processed block in symbol units, scaled by
        /// SignalFactor and TotalSignalFactor in ProcessData; both drop to 0 when status polling
        /// reads the cell as Off.
        /// </summary>
        private IDoubleProperty SignalValueProperty { get; set; }

        private IDoubleProperty TotalSignalValueProperty { get; set; }

        private IIntProperty ModeProperty { get; set; }

        private IIntProperty EluentTypeProperty { get; set; }

        private IDoubleProperty ConcentrationProperty { get; set; }

        private IDoubleProperty DetTemperatureProperty { get; set; }

        private IDoubleProperty DcVoltage { get; set; }

        /// <summary>
        /// Waveform decoded by UploadWaveformCallback. It is kept so DoTasksAfterConnect can apply
        /// it when the upload arrived before communication counted as established.
        /// </summary>
        private Waveform UploadedWaveform { get; set; }

        private ICommand WaveformCommand { get; set; }

        #endregion

		#region Private classes

		/// <summary>
		/// Per-preflight record holding the waveform steps being checked, the period and count of
		/// completed waveforms, where the waveform and acquisition stand, the values set so far,
		/// and flags that stop each once-only message from repeating.
		/// </summary>
		class Preflight
		{
			#region Preflight
			public readonly List<WaveformStep> WaveformStepsList = new List<WaveformStep>();

			/// <summary>
			/// Last-step time of the first completed waveform; every later waveform in the same
			/// preflight must end at that same time. Zero means no waveform has been completed yet.
			/// </summary>
			public long WaveformPeriod;

			public int WaveformAmount;

			/// <summary>
			/// notYetStarted until a Time 0 step arrives in a method, started while steps are
			/// gathered, completed after a LastStep. OnPreflightEnd aborts a semantic or sample
			/// check that ends while it is still started.
			/// </summary>
			public WfState WfState;

			public AcqState AcqState;

			/// <summary>
			/// Null in method preflights until a Mode set is preflighted, and PreflightAcqOn aborts
			/// when it is still null at acquisition on. The checks treat 1 as IntAmp and 2 as DC
			/// mode.
			/// </summary>
			public int? Mode { get; set; }

			public double? pHLowerLimit { get; set; }

			public double? pHUpperLimit { get; set; }

			public double? DcVoltage { get; set; }

			public int? Electrode { get; set; }

			/// <summary>
			/// Each keeps its Abort or Warning in PreflightAcqOn from being raised again by later
			/// acquisition-on commands of the same preflight.
			/// </summary>
			internal bool CellMustOnChecked = false;

			internal bool ModeMustSetChecked = false;

			internal bool pHCalbirationFailedChecked = false;

			#endregion
		}
		#endregion

		#region EdDeviceEmulator
		/// <summary>
		/// Answers the detector's firmware commands in memory. Getters wrap the current field value
		/// with DefaultGetResponse, setters store the incoming value through the ref argument of
		/// DefaultSetResponse, and GetData returns a number of points that depends on the time
		/// passed since the previous call.
		/// </summary>
		private class EdDeviceEmulator
		{
			/// <summary>
			/// Starting simulated state: cell on, electrode off, cell and electrode reported
			/// connected, pH fixed at the IntAmp lower limit, and the default waveform for
			/// s_DefaultMode at the default DC voltage.
			/// </summary>
			private short m_CellControl = (short)CellControlOption.On;
			private readonly short m_ElectrodeStatus = CommonConstants.On;
            private short m_PdHPower;
			private readonly short m_CellStatus = CommonConstants.On;
			private short m_Electrode = CommonConstants.Off;
			private readonly float m_Ph = (float)EDConstants.EDIntAmpPhLowerLimit;
			private EDData[] m_DataBuffer;
            private readonly IDetectorBase m_Device;
            /// <summary>
            /// Times the gap since the last GetData or FlushBuffer. It is internal so
            /// DoTasksAfterConnect can reset it; Stopwatch.Reset also stops it, so the next GetData
            /// sees no elapsed time and yields only the carried remainder.
            /// </summary>
            internal readonly Stopwatch m_GetDataStopwatch = Stopwatch.StartNew();
            /// <summary>
            /// Milliseconds left over after the last whole point, carried into the next GetData so
            /// no time is lost between calls.
            /// </summary>
            private int m_LastRemainderMs;
			private Waveform m_Waveform = GetDefaultWaveform(s_DefaultMode, s_DefaultDCVoltage);
            
            private short m_RunningWaveformNumber = Waveform.RunningWaveformNumber;

			public EdDeviceEmulator(DetectorBase device)
			{
				m_Device = device;
			}

			/// <summary>
			/// Stores the downloaded waveform, then, when the module has a data-collection-rate
			/// command, builds that command carrying the new waveform's rate and returns its bytes
			/// together with the waveform reply as one byte array.
			/// </summary>
			public byte[] DownloadWaveform(byte[] data)
			{
                byte[] response = CommunicationHelper.DefaultSetResponse(data, ref m_Waveform);

                // Update module data collection rate 
                byte[] moduleFrqResult = null;
                if (m_Device.ModuleDataCollectionRateCommandInfo != null)
                {
                    IFirmwareCommand fwCmd = FirmwareCommand.CreateCommand(
                        m_Device.ModuleDataCollectionRateCommandInfo, 
                        (float)m_Waveform.DataCollectionRate);
                    moduleFrqResult = FirmwareCommand.ToBytes(fwCmd);
                }

                return CommunicationHelper.PacketListToBytesArray(new List<byte[]>{ response, moduleFrqResult });
			}

			public byte[] UploadWaveform(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_Waveform);
			}

			public byte[] GetDataCollectionRate(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, (float) m_Waveform.DataCollectionRate);
			}

			/// <summary>
			/// The remaining handlers follow one pattern: a Get returns the field, a Set overwrites
			/// it from the request; cell status, electrode status and pH are read-only here.
			/// </summary>
			public byte[] GetCellControl(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_CellControl);
			}

			public byte[] SetCellControl(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse(data, ref m_CellControl);
			}

			public byte[] GetCellStatus(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_CellStatus);
			}

			public byte[] GetElectrode(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_Electrode);
			}

			public byte[] SetElectrode(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse(data, ref m_Electrode);
			}

			public byte[] GetElectrodeStatus(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_ElectrodeStatus);
			}

            public byte[] GetPdHPower(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PdHPower);
            }

            public byte[] SetPdHPower(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_PdHPower);
            }

			public byte[] GetPh(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_Ph);
			}

            /// <summary>
            /// Demo playback reads EDData.Size bytes per ready point from DemoReader, the layout
            /// SaveDemoData writes; without a demo reader a synthetic block is built instead.
            /// </summary>
            public byte[] GetData(byte[] data)
            {
                // get data from emulator or demo file 
                if (m_Device.DemoReader == null)
                {
                    int points = GetDataPointsReady();
                    // Builds a V-shaped block: with 4 points, points/2 is 2 and the first
                    // constructor arguments are 200000, 100000, 0 and 100000, while the other two
                    // arguments stay fixed.
                    m_DataBuffer = Enumerable.Range(0, points).Select(n => new EDData(Math.Abs(n - points/2)*100000.0f, 400000.0f, 1.0f)).ToArray();
                }
                else
                {
                    byte[] binaryResult = new byte[EDData.Size * GetDataPointsReady()];
                    // read binary result from the current position in the opened binary file
                    int bytesRead = m_Device.DemoReader.Read(binaryResult, 0, binaryResult.Count());

                    // When the file ends mid-block, it rewinds to the start and fills the missing
                    // bytes, so playback loops; needing 40 bytes with 24 left reads 24, seeks to
                    // 0, then reads 16 more.
                    if (bytesRead != binaryResult.Count())
                    {
                        // Read rest of the bytes from the beginning of the binary file
                        int needBytes = binaryResult.Count() - bytesRead;
                        m_Device.DemoReader.BaseStream.Seek(0, SeekOrigin.Begin);
                        m_Device.DemoReader.Read(binaryResult, bytesRead, needBytes);
                    }
                    // The block is decoded from the bytes and kept, so the reply carries the same
                    // EDData array the device would send.
                    m_DataBuffer = EDData.FromBytes(binaryResult);
                }
                // request the return buffer
                return CommunicationHelper.DefaultGetResponse(data, m_DataBuffer);
            }

            /// <summary>
            /// Calculates how many points ready for read, depends on point rate and time
            /// </summary>
            /// <returns>ready point amount</returns>
            private int GetDataPointsReady()
            {
                // Milliseconds per point from the waveform's rate, rounded: 10 Hz gives 1000/10 =
                // 100 ms.
                int timeForPoint = (int)Math.Round(1000.0/ m_Waveform.DataCollectionRate);
                m_GetDataStopwatch.Stop();
                // Elapsed time plus the remainder from the previous call, split into whole points:
                // 250 ms at 100 ms per point gives 2 points and keeps 50 ms; 160 ms on the next
                // call makes 210, giving 2 points and keeping 10.
                int calcTime = (int) m_GetDataStopwatch.ElapsedMilliseconds + m_LastRemainderMs;
                int result = Math.DivRem(calcTime, timeForPoint, out m_LastRemainderMs);
                // Restarts timing from now so the next call counts only time after this one.
                m_GetDataStopwatch.Reset();
                m_GetDataStopwatch.Start();
                return result;
            }

            /// <summary>
            /// Discards the elapsed time and the remainder, so the first GetData after a flush
            /// returns only points from after the flush.
            /// </summary>
            public byte[] FlushBuffer(byte[] data)
            {
                m_GetDataStopwatch.Reset();
                m_GetDataStopwatch.Start();
                m_LastRemainderMs = 0;
                return CommunicationHelper.DefaultCommandResponse(data);
            }

            public byte[] SetRunningWaveformNumber(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_RunningWaveformNumber);
            }
		}
		#endregion
        #region Enums

		/// <summary>
		/// Full range accepted by the cell-control service symbol. Status polling clamps the value
		/// it reads to Dummy_Cell_On for the public symbol, so every fixed-gain and auto-range
		/// value shows there as Dummy_Cell_On, and PreflightCellControl treats values up to On as
		/// Off or On.
		/// </summary>
		enum CellControlOption
		{
			// do not change the values ordering

			// the values are employed as min, max bounds when reading cell control property 
			Off = 0,
			On = 1,
			Dummy_Cell_On = On + 1,
			FixedGainRange0 = On + 2,
			FixedGainRange1 = FixedGainRange0 + 1,
			FixedGainRange2 = FixedGainRange1 + 1,
			FixedGainRange3 = FixedGainRange2 + 1,
			FixedGainRange4 = FixedGainRange3 + 1,
			FixedGainRange5 = FixedGainRange4 + 1,
			FixedGainRange6 = FixedGainRange5 + 1,
			FixedGainRange7 = FixedGainRange6 + 1,
			auto_range_only_over_ranges_0_1 = FixedGainRange7 + 1,
			auto_range_only_over_ranges_0_2 = auto_range_only_over_ranges_0_1 + 1,
			auto_range_only_over_ranges_0_3 = auto_range_only_over_ranges_0_2 + 1,
			auto_range_only_over_ranges_0_4 = auto_range_only_over_ranges_0_3 + 1,
			auto_range_only_over_ranges_0_5 = auto_range_only_over_ranges_0_4 + 1,
			auto_range_only_over_ranges_0_6 = auto_range_only_over_ranges_0_5 + 1,
		};

        /// <summary>
        /// Values offered by the public cell-control symbol; they equal the first three
        /// CellControlOption values, so casting between the two enums keeps their meaning.
        /// </summary>
        enum CellControlPartialOption
        {
            Off = 0,
            On = 1,
            Dummy_Cell_On = On + 1
        }

        enum EluentType
        {
            Acid = 0,
            Base = 1
        };
        #endregion
    
		#region Constants

		/// <summary>
		/// Default used for the Mode symbol, the emulator's first waveform and DcMode's fallback
		/// when no Mode symbol exists.
		/// </summary>
		private static readonly EDConstants.EdMode s_DefaultMode = EDConstants.EdMode.IntAmp;
		private static readonly double s_DefaultDCVoltage = 0;

        /// <summary>
        /// PreflightCellControl compares this with retention times in hundredths of a second, so
        /// 1200 means the cell must stay on 12 s after an acquisition off.
        /// </summary>
        private static readonly int s_CellOffDelay = 1200; // cell should be ON that seconds after acq off
		#endregion

        #region Public members
        /// <summary>
        /// Registers byte converters for data blocks, waveforms and steps, which ReadData's
        /// TryConvertToValue and the byte handling of the waveform commands rely on, then creates
        /// the emulator that CreateEdSymbols wires up.
        /// </summary>
        public EdDevice(IDDK ddk,
                          ICommunicationProvider communicationProvider,
                          List<ISymbolGroup> symbolGroups,
                          ConfigManager configManager,
                          IEnumerable<ConfigNode> channelNodes,
                          string modelNo)
		    : base(ddk, communicationProvider, symbolGroups, configManager, channelNodes, modelNo)
	    {
            ByteConverterHelper.SetCustomConverter<EDData[]>(EDData.ToBytes, EDData.FromBytes);
            ByteConverterHelper.SetCustomConverter<Waveform>(Waveform.ToBytes, Waveform.FromBytes);
            ByteConverterHelper.SetCustomConverter<WaveformStep>(WaveformStep.ToBytes, WaveformStep.FromBytes);
            m_Emulator = new EdDeviceEmulator(this);
	    }

        /// <summary>
        /// Builds the DDK device. Channels come first and their symbol groups join SymbolGroups,
        /// then the common detector symbols, then the detector-specific ones, whose commands and
        /// emulator handlers come from CommandsData.
        /// </summary>
        public IDevice Create(string name, DetectorParams detectorParams)
        {
            // Create the device
            Device = Ddk.CreateDevice(name, CommonResources.GetResource<string>(ResourcesType.HelpId, CommonResourceId.EDDevice));
           
            CreateEdChannels();
            
            CreateCommonSymbols(DetectorBaseCommandsData, detectorParams, false);
            CreateEdSymbols();

            return Device;
        }

        #endregion

        #region Private members

        #region Devices and symbols
        /// <summary>
        /// Creates every detector symbol and hooks each writable one to its set and preflight
        /// handlers. A symbol backed by a firmware command is entered in SymbolsData with its
        /// CommandData and gets emulator handlers; symbols whose command type is missing from
        /// CommandsData are not created at all, so their fields stay null.
        /// </summary>
        private void CreateEdSymbols()
        {
            // Create symbol properties

            // Mode (IntAmp or DCAmp)
            ITypeInt symbolIntType = Ddk.CreateInt((int)EDConstants.EdMode.IntAmp, (int)EDConstants.EdMode.DCAmp);
            symbolIntType.AddNamedValue(EDConstants.EdMode.IntAmp.ToString(), (int)EDConstants.EdMode.IntAmp);
            symbolIntType.AddNamedValue(EDConstants.EdMode.DCAmp.ToString(), (int)EDConstants.EdMode.DCAmp);
            // Mode runs from IntAmp to DCAmp. The rest of the code treats 1 as IntAmp and 2 as DC
            // mode, and subtracts 1 to get the waveform mode and the analog-out source index.
            ModeProperty = Device.CreateProperty(CommonStringId.Mode.ToString(), Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.Mode, symbolIntType);
            ModeProperty.Writeable = true;
            ModeProperty.AuditLevel = AuditLevel.Advanced;
            ModeProperty.Update((int)s_DefaultMode);
            // A set goes through OnSetModeProperty, which switches channels and can download a
            // default waveform; the preflight handler records the mode for the checks that follow.
            ModeProperty.OnSetProperty += OnSetModeProperty;
            ModeProperty.OnPreflightSetProperty += PreflightMode;

            // EluentType (Acid or Base)
            ITypeInt eluentTypeIntType = Ddk.CreateInt((int)EluentType.Acid, (int)EluentType.Base);
            eluentTypeIntType.AddNamedValue(EluentType.Acid.ToString(), (int)EluentType.Acid);
            eluentTypeIntType.AddNamedValue(EluentType.Base.ToString(), (int)EluentType.Base);
            EluentTypeProperty = Device.CreateProperty(EDConstants.EluentType, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.EluentType, eluentTypeIntType);
            EluentTypeProperty.Writeable = true;
            EluentTypeProperty.AuditLevel = AuditLevel.Expert;
            EluentTypeProperty.Update((int)EluentType.Acid);
            // Eluent type, concentration and temperature are only stored through
            // SimplyUpdatePropertyV2; none of them sends a firmware command.
            EluentTypeProperty.OnSetProperty += ((args) => DriverHelper.SimplyUpdatePropertyV2(args));

            // Concentration
            ITypeDouble concentrationDoubleType = Ddk.CreateDouble(1.0,
                                                             1000.0,
                                                             1);
            // Concentration runs from 1 to 1000 mmol/l with one decimal digit and starts at 1.
            concentrationDoubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.mmol_l);
            ConcentrationProperty = Device.CreateProperty(EDConstants.Concentration, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.Concentration, concentrationDoubleType);
            ConcentrationProperty.Writeable = true;
            ConcentrationProperty.AuditLevel = AuditLevel.Expert;
            ConcentrationProperty.Update(1.0);
            ConcentrationProperty.OnSetProperty += ((args) => DriverHelper.SimplyUpdatePropertyV2(args));

            // Det. Temperature
            ITypeDouble temperatureDoubleType = Ddk.CreateDouble(10.0,
                                                        40.0,
                                                        1);
            // Detector temperature runs from 10 to 40 degC with one decimal digit and starts at
            // 30.
            temperatureDoubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.degC);
            DetTemperatureProperty = Device.CreateProperty(EDConstants.DetTemperature, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.DetTemperature, temperatureDoubleType);
            DetTemperatureProperty.Writeable = true;
            DetTemperatureProperty.AuditLevel = AuditLevel.Expert;
            DetTemperatureProperty.Update(30.0);
            DetTemperatureProperty.OnSetProperty += ((args) => DriverHelper.SimplyUpdatePropertyV2(args));

            // Two symbols share one firmware command here. The public one takes user sets at
            // Normal audit level, the service one carries the full option range, and only the
            // service one is entered in SymbolsData, which is why OnSetProperty sends public sets
            // through the service command.
            if (CommandsData.ContainsKey(EDCommandType.CellControl))
            {
                // CellControl, combines Off(0) and On(1)
                CellControlProperty = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, 
                    DetectorConstants.CellControl, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.CellControl, 
                    typeof(CellControlPartialOption));
                CellControlProperty.Writeable = true;
                CellControlProperty.AuditLevel = AuditLevel.Normal;
                CellControlProperty.Update((int)CellControlPartialOption.On);
                CellControlProperty.OnSetProperty += OnSetProperty;
                CellControlProperty.OnPreflightSetProperty += PreflightCellControl;

                // Cell control service property, the SymbolsData is inconsistent when set in background thread 
                // setting this service property instead of the public one
                CellControlServiceProperty =
                    Mivotor.Torrerix.DDK.IC.Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device,
                    DetectorConstants.CellControlService, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.CellControl, typeof (CellControlOption));
                CellControlServiceProperty.Writeable = true;
                CellControlServiceProperty.AuditLevel = AuditLevel.Service;
                CellControlServiceProperty.Update((int)CellControlOption.On);
                CellControlServiceProperty.OnSetProperty += OnSetProperty;
                CellControlServiceProperty.OnPreflightSetProperty += PreflightCellControl;

                // Both getter and setter of the cell command go to the emulator, so an offline set
                // is echoed back by the next status poll.
                SymbolsData[CellControlServiceProperty] = CommandsData[EDCommandType.CellControl];
                EmulatorHelper.Add(SymbolsData[CellControlServiceProperty].CommandInfos,
                                    m_Emulator.GetCellControl,
                                    m_Emulator.SetCellControl);
            }

            // Cell Status
            if (CommandsData.ContainsKey(EDCommandType.CellStatus))
            {
                // Read-only connection status, refreshed by status polling; PreflightCellControl
                // aborts turning the cell on while it reads Off.
                CellStatusProperty = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, 
                    DetectorConstants.CellStatus, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.CellStatus, typeof (CommonConstants.ConnectionStatus));
                CellStatusProperty.AuditLevel = AuditLevel.Normal;
                CellStatusProperty.Update(1);
                SymbolsData[CellStatusProperty] = CommandsData[EDCommandType.CellStatus];
                EmulatorHelper.Add(SymbolsData[CellStatusProperty].Getter(), m_Emulator.GetCellStatus);
            }

            if (CommandsData.ContainsKey(EDCommandType.Electrode))
            {
                // Electrode, combine Off(0) and On(1)
                ElectrodeProperty = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.CreateNamedValueIntProperty(Ddk, 
                    Device, EDConstants.Electrode, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.Electrode, typeof (EDConstants.ElectrodeOption));
                ElectrodeProperty.Writeable = true;
                ElectrodeProperty.AuditLevel = AuditLevel.Normal;
                // Starts at 0. OnSetProperty and the preflight handlers treat value 2 as the PdH
                // electrode, which brings the PdH power and cell commands into play.
                ElectrodeProperty.Update(0);
                ElectrodeProperty.OnPreflightSetProperty += PreflightElectrode;
                ElectrodeProperty.OnSetProperty += OnSetProperty;
                SymbolsData[ElectrodeProperty] = CommandsData[EDCommandType.Electrode];
                EmulatorHelper.Add(SymbolsData[ElectrodeProperty].CommandInfos,
                    m_Emulator.GetElectrode,
                    m_Emulator.SetElectrode);
            }

            // Signal Value
            ITypeDouble signalDoubleType = Ddk.CreateDouble(EDConstants.EDSignalMin, EDConstants.EDSignalMax, EDConstants.EDSignalDigits);
            // Main and total signal share one range type; neither is writable, and ProcessData and
            // status polling update them.
            SignalValueProperty = Device.CreateProperty(EDConstants.SignalValue, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.IntegratedDataReading, signalDoubleType);
            SignalValueProperty.Update(0.0);
            SignalValueProperty.AuditLevel = AuditLevel.Normal;

            // Total Signal Value
            TotalSignalValueProperty = Device.CreateProperty(EDConstants.TotalSignalValue, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.TotalIntegratedDataReading, signalDoubleType);
            TotalSignalValueProperty.Update(0.0);
            TotalSignalValueProperty.AuditLevel = AuditLevel.Normal;

            if (CommandsData.ContainsKey(EDCommandType.ElectrodeStatus))
            {
                // Electrode Status
                m_ElectrodeStatusProperty = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, 
                    EDConstants.ElectrodeStatus, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.ElectrodeStatus, typeof (CommonConstants.ConnectionStatus));
                m_ElectrodeStatusProperty.AuditLevel = AuditLevel.Expert;
                m_ElectrodeStatusProperty.Update(1);
                SymbolsData[m_ElectrodeStatusProperty] = CommandsData[EDCommandType.ElectrodeStatus];
                EmulatorHelper.Add(SymbolsData[m_ElectrodeStatusProperty].Getter(), m_Emulator.GetElectrodeStatus);
            }

            // PdH power starts Off; OnSetProperty couples it to the cell when electrode 2 is
            // selected.
            if (CommandsData.ContainsKey(EDCommandType.PdHElectrodePower))
            {
                // PdHPower
                m_PdHElectrodePowerProperty = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device, 
                    EDConstants.PdHElectrodePower, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.PdHElectrodePower, typeof(CommonConstants.OffOnState));
                m_PdHElectrodePowerProperty.Writeable = true;
                m_PdHElectrodePowerProperty.AuditLevel = AuditLevel.Normal;
                m_PdHElectrodePowerProperty.Update(0);
                m_PdHElectrodePowerProperty.OnSetProperty += OnSetProperty;
                m_PdHElectrodePowerProperty.OnPreflightSetProperty += PreflightPdHElectrodePower;
                SymbolsData[m_PdHElectrodePowerProperty] = CommandsData[EDCommandType.PdHElectrodePower];
                EmulatorHelper.Add(SymbolsData[m_PdHElectrodePowerProperty].CommandInfos,
                    m_Emulator.GetPdHPower,
                    m_Emulator.SetPdHPower);
            }

            if (CommandsData.ContainsKey(EDCommandType.PhProperty))
            {
				// pH struct
				ITypeDouble phDouble = Ddk.CreateDouble(PhMinimum, PhMaximum, 2);
				// Value and both limits share phDouble, so PhMinimum to PhMaximum with two digits
				// bounds all three.
				m_PhStruct = Device.CreateStruct(EDConstants.pH, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.pH);

                // pH value in pH struct
                m_PhValue = m_PhStruct.CreateStandardProperty(StandardPropertyID.StandardValue, phDouble);
			    m_PhValue.HelpText = Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.PhValue;
                m_PhValue.AuditLevel = AuditLevel.Normal;
				m_PhValue.Update(0.0);
				// Reading or setting the struct itself goes to the measured value.
				m_PhStruct.DefaultGetProperty = m_PhValue;
				m_PhStruct.DefaultSetProperty = m_PhValue;

				// command
				SymbolsData[m_PhValue] = CommandsData[EDCommandType.PhProperty];
				EmulatorHelper.Add(SymbolsData[m_PhValue].Getter(), m_Emulator.GetPh);

				// pH upper limit in pH struct
				m_PhUpperLimit = m_PhStruct.CreateStandardProperty(StandardPropertyID.UpperLimit, phDouble);
				// The limits start at the full range, so PreflightAcqOn raises no pH warning until
				// a method or user narrows a limit.
				m_PhUpperLimit.Update(PhMaximum);
				m_PhUpperLimit.Writeable = true;
			    m_PhUpperLimit.HelpText = Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.PhLimit;
			    m_PhUpperLimit.OnSetProperty += ((args) => DriverHelper.SimplyUpdatePropertyV2(args));
                m_PhUpperLimit.OnPreflightSetProperty += PhPreflightUpperLimit;

				// pH lower limit in pH struct
				m_PhLowerLimit = m_PhStruct.CreateStandardProperty(StandardPropertyID.LowerLimit, phDouble);
				m_PhLowerLimit.Update(PhMinimum);
				m_PhLowerLimit.Writeable = true;
			    m_PhLowerLimit.HelpText = Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.PhLimit;
			    m_PhLowerLimit.OnSetProperty += ((args) => DriverHelper.SimplyUpdatePropertyV2(args));
                m_PhLowerLimit.OnPreflightSetProperty += PhPreflightLowerLimit;
            }

            if (CommandsData.ContainsKey(EDCommandType.Waveform))
            {
                // Name limited to 64 characters and description to 128; both are plain stored
                // strings set through OnSetStringProperty.
                WaveformNameProperty = Device.CreateProperty(EDConstants.WaveformName, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.WavewformName, Ddk.CreateString(64));
                WaveformNameProperty.AuditLevel = AuditLevel.Normal;
                WaveformNameProperty.Writeable = true;
                WaveformNameProperty.OnSetProperty += OnSetStringProperty;

                WaveformDescriptionProperty = Device.CreateProperty(EDConstants.WaveformDescription, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.WaveformDescription, Ddk.CreateString(128));
                WaveformDescriptionProperty.AuditLevel = AuditLevel.Normal;
                WaveformDescriptionProperty.Writeable = true;
                WaveformDescriptionProperty.OnSetProperty += OnSetStringProperty;

                WaveformCommand = Device.CreateCommand(EDConstants.Waveform, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.Waveform);
                WaveformCommand.AuditLevel = AuditLevel.Normal;
                WaveformCommand.OnCommand += OnCommand;
                WaveformCommand.OnPreflightCommand += OnPreflightWaveformCmd;

                // Time param
                ITypeDouble stepTimeDoubleType = Ddk.CreateDouble(0.0,
                                                                  2.0,
                                                                  2);
                // Step time runs from 0 to 2 min; OnWaveformCommand scales it by MilliFactor into
                // the integer Time of a step.
                stepTimeDoubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.min);
                m_StepTime = WaveformCommand.AddParameter(EDConstants.Time, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.Time, stepTimeDoubleType);
                m_StepTime.Required = true;

                // Potential param
                ITypeDouble potentialDoubleType = Ddk.CreateDouble(-2.04,
                                                                   2.04,
                                                                   2);
                // Potential runs from -2.04 to 2.04 with two digits and is scaled by MilliFactor
                // into the short Potential of a step.
                potentialDoubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.mV);
                m_Potential = WaveformCommand.AddParameter(EDConstants.Potential, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.Potential, potentialDoubleType);
                m_Potential.Required = true;

                // LastStep param
                ITypeInt onOffNoType = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.CreateNamedValueIntType(Ddk, typeof (CommonConstants.OffOnState));
                // The four flags are optional Off/On parameters. When one is omitted,
                // OnWaveformCommand and SetCurrentStepFlags take Ramp, GainRegion and Integration
                // from the previous step and leave LastStep off.
                WaveformCommand.AddParameter(EDConstants.LastStep, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.LastStep, onOffNoType);

                // Ramp param
                WaveformCommand.AddParameter(EDConstants.Ramp, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.Ramp, onOffNoType);

                // GainRegion param
                WaveformCommand.AddParameter(EDConstants.GainRegion, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.GainRegion, onOffNoType);

                // Integration param
                WaveformCommand.AddParameter(EDConstants.Integration, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.Integration, onOffNoType);

                // The emulator answers a waveform get with UploadWaveform and a waveform set with
                // DownloadWaveform.
                SymbolsData[WaveformCommand] = CommandsData[EDCommandType.Waveform];
                EmulatorHelper.Add(SymbolsData[WaveformCommand].CommandInfos,
                    m_Emulator.UploadWaveform,
                    m_Emulator.DownloadWaveform);
            }

            if (CommandsData.ContainsKey(EDCommandType.DCVoltage))
            {
                // DC voltage field for DC amp mode
                ITypeDouble dcVoltageDoubleType = Ddk.CreateDouble(-2.048, 2.047, 3);
                // DC voltage runs from -2.048 to 2.047 with three digits; a set downloads a
                // default waveform built for that voltage and turns the cell on.
                dcVoltageDoubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.mV);
                DcVoltage = Device.CreateProperty(EDConstants.DcVoltage, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.DcVoltage, dcVoltageDoubleType);
    		    DcVoltage.Writeable = true;
                DcVoltage.AuditLevel = AuditLevel.Advanced;
                DcVoltage.Update(s_DefaultDCVoltage);
                DcVoltage.OnSetProperty += OnSetDcVoltageProperty;
                DcVoltage.OnPreflightSetProperty += PreflightDcVoltage;
            }

            // Flush is emulated by resetting the emulator's point timing.
            CommandData flushCmdInfo = CommandsData[EDCommandType.FlushBuffer];
            EmulatorHelper.Add(flushCmdInfo.Setter(), m_Emulator.FlushBuffer);

            // Uses the detector-specific upload command when configured, else the shared default
            // for the ED node; the emulator answers it with GetData.
            UploadDataCommand = CommandsData.ContainsKey(EDCommandType.UploadData)
            ? CommandsData[EDCommandType.UploadData].UploadData()
            : CommunicationHelper.UploadDataCommands[ConfigNode.ED];
			EmulatorHelper.Add(UploadDataCommand, m_Emulator.GetData);

            EmulatorHelper.Add(DetectorBaseCommandsData[DetectorCommandType.DataCollectionRate].Getter(),
                m_Emulator.GetDataCollectionRate);

            EmulatorHelper.Add(CommandsData[EDCommandType.RunningWaveformNumber].Setter(),
                m_Emulator.SetRunningWaveformNumber);

            // Events
            Device.OnBatchPreflightEnd += OnBatchPreflightEnd;
            // Sync events drive the once-per-preflight flow check in OnPreflightSync.
            Device.OnPreflightSync += OnPreflightSync;
        }

        private void CreateEdChannels()
        {
	        CreateChannels();
			SymbolGroups.AddRange(AllChannels.OfType<ISymbolGroup>());
        }

        #endregion

        #region Override device functions

        /// <summary>
        /// Routes every set to the instrument; communication failures become audit errors instead
        /// of propagating to the caller.
        /// </summary>
        protected override void OnSetProperty(SetPropertyEventArgs args)
        {
            try
            {
                // The public cell control has no SymbolsData entry, so it is sent with the service
                // symbol's command; switching it On while electrode 2 is selected also powers the
                // PdH electrode.
                if (CellControlProperty == args.Property)
                {
                    // update private property
                    DriverHelper.AddCommand(Communication, SymbolsData[CellControlServiceProperty], args);
                    // check if PDH should be turned on 
                    if (((SetIntPropertyEventArgs)args).NewValue == CommonConstants.On)
                    {
                        if (ElectrodeProperty.Value == 2) // PdH
                        {
                            TurnOnPdHElectrodePower();
                        }             
                    }
                }
                else if (SymbolsData.ContainsKey(args.Property))
                {
                    DriverHelper.AddCommand(Communication, SymbolsData[args.Property], args);
                    // Selecting electrode 2 powers the PdH electrode right after the electrode
                    // command is queued.
                    if (args.Property == ElectrodeProperty)
                    {
                        // PdH electrode selected, turn on its power
                        if (((SetIntPropertyEventArgs)args).NewValue == 2)
                        {
                            TurnOnPdHElectrodePower();
                        }
                    }
                    // With electrode 2 selected, the cell follows PdH power: power Off queues cell
                    // Off and power On queues cell On, both through the service command. With
                    // another electrode only the power command is sent.
                    if (args.Property == m_PdHElectrodePowerProperty)
                    {
                        // PdH turned off
                        if (((SetIntPropertyEventArgs)args).NewValue == CommonConstants.Off &&
                            ElectrodeProperty.Value == 2)
                        {
                            DriverHelper.AddCommand(Communication, SymbolsData[CellControlServiceProperty], (short)CommonConstants.Off);
                        }
                        // PdH turned on
                        if (((SetIntPropertyEventArgs)args).NewValue == CommonConstants.On &&
                            ElectrodeProperty.Value == 2)
                        {
                            DriverHelper.AddCommand(Communication, SymbolsData[CellControlServiceProperty], (short)CommonConstants.On);
                        }
                    }
                }
                else
                {
                    base.OnSetProperty(args);
                }
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                Device.AuditMessage(AuditLevel.Error, err.Message);
            }
        }

        void TurnOnPdHElectrodePower()
        {
            DriverHelper.AddCommand(Communication, SymbolsData[m_PdHElectrodePowerProperty], (short)CommonConstants.On);
        }
        
        /// <summary>
        /// A null incoming value counts as 0, and nothing happens when it equals the current mode.
        /// DcMode is read after ChangeMode stored the new value, so entering DCAmp downloads its
        /// default waveform even inside a method, while IntAmp inside a method waits for the
        /// method's waveform commands.
        /// </summary>
        protected void OnSetModeProperty(SetPropertyEventArgs arguments)
        {
            int? current = ModeProperty.Value;
            SetIntPropertyEventArgs args = arguments as SetIntPropertyEventArgs;
            int? incomingValue = args.NewValue ?? 0;

            if (incomingValue != current)
            {
                ChangeMode(incomingValue);

                // Special case, in BCD mode, we should download waveform even in method mode
                if (arguments.RunContext.IsManual || DcMode)
                {
                    DownloadWaveform(null);
                }
            }
        }
            
        #region channels chosing

        /// <summary>
        /// The mode has to be stored before the other two steps, because SetAnalogOutSource reads
        /// ModeProperty and SetChannelsData reads DcMode.
        /// </summary>
        private void ChangeMode(int? newMode)
        {
            // channels need mode to update the symbols data 
            // and we should set all the possibly changed data before getting channel
            ModeProperty.Update(newMode);

            // set up AnalogOut source
            SetAnalogOutSource();

            // Use different channels dependent on mode
            SetChannelsData();
        }

        /// <summary>
        /// Picks the main and total channel nodes for the detector node and mode, reads their scale
        /// factors from the configuration, and makes only those channels active. A detector node
        /// other than ED or ED2 leaves both nodes None.
        /// </summary>
        private void SetChannelsData()
        {
            // reset symbol node 
            SignalNode = ConfigNode.None;
            TotalSignalNode = ConfigNode.None;

            ConfigNode signalChannelNode = ConfigNode.None;
            ConfigNode totalSignalChannelNode = ConfigNode.None;
            switch (DetectorNode)
            {
                case ConfigNode.ED:
                    signalChannelNode = DcMode ? ConfigNode.ED1DCAmpMain : ConfigNode.ED1IntAmpMain;
                    totalSignalChannelNode = DcMode ? ConfigNode.ED1DCAmpTotal : ConfigNode.ED1IntAmpTotal;
                    break;

                case ConfigNode.ED2:
                    signalChannelNode = DcMode ? ConfigNode.ED2DCAmpMain : ConfigNode.ED2IntAmpMain;
                    totalSignalChannelNode = DcMode ? ConfigNode.ED2DCAmpTotal : ConfigNode.ED2IntAmpTotal;
                    break;
            }

            // The factor falls back to the channel default when the configuration has none. The
            // quotient by UnitConversionFactor passes through decimal, which keeps about seven
            // significant digits, so a float 0.1 becomes 0.1 rather than 0.100000001490116.
            float signalChannelFactor = Convert.ToSingle(ConfigManager.GetNodeValue(
                                                ConfigNode.Detectors, 
                                                DetectorNode, 
                                                signalChannelNode,
                                                ConfigNode.Factor, 
                                                DetectorConstants.ChannelsDefault[signalChannelNode].Factor.ToString(CultureInfo.InvariantCulture)),
                                                CultureInfo.InvariantCulture);

            // considering unit symbols are fixed at mV, need a factor for transform between Volt and symbol unit
            SignalFactor = (double)(decimal)(signalChannelFactor / UnitConversionFactor);


            // Same reading for the total channel, giving TotalSignalFactor.
            float totalSignalChannelFactor = Convert.ToSingle(ConfigManager.GetNodeValue(
                                                 ConfigNode.Detectors, 
                                                 DetectorNode,
                                                 totalSignalChannelNode, 
                                                 ConfigNode.Factor, 
                                                 DetectorConstants.ChannelsDefault[signalChannelNode].Factor.ToString(CultureInfo.InvariantCulture)),
                                                 CultureInfo.InvariantCulture);

            // considering unit symbols are fixed at mV, need a factor for transform between Volt and symbol unit
            TotalSignalFactor = (double)(decimal)(totalSignalChannelFactor / UnitConversionFactor);

            // Only channels the device created become active; SignalNode or TotalSignalNode stays
            // None for a missing one, which makes ProcessData skip it.
            Channels.Clear();
            if (AllChannels.ContainsKey(signalChannelNode))
            {
                // choose signal channel according to mode
                Channels[signalChannelNode] = AllChannels[signalChannelNode];
                SignalNode = signalChannelNode;
            }
            
            if (AllChannels.ContainsKey(totalSignalChannelNode))
            {
                // choose total signal channel according to mode
                Channels[totalSignalChannelNode] = AllChannels[totalSignalChannelNode];
                TotalSignalNode = totalSignalChannelNode;
            }

            // FirstChannel is null when neither channel exists; DataPoints is cleared so no points
            // from the previous mode's channels remain.
            FirstChannel = Channels.Count > 0 ? Channels.Values.First() : null;
            DataPoints.Clear();

            // pick up trend channel according to mode
            TrendUnit = totalSignalChannelNode == ConfigNode.None ? string.Empty : 
                ConfigManager.GetNodeValue(
                            ConfigNode.Detectors, 
                            DetectorNode, 
                            totalSignalChannelNode, 
                            ConfigNode.Unit,
                            DetectorConstants.ChannelsDefault[totalSignalChannelNode].Unit);

            // Adjust analog out range
            if (AnalogOut != null)
            {
                // The analog output range follows the main channel's raw factor, not the
                // unit-converted one.
                AnalogOut.RangeFactor = (double)(decimal) signalChannelFactor;
            }
        }
        #endregion
        
        /// <summary>
        /// Stores the voltage first, because DownloadWaveform(null) builds the default waveform
        /// from DcVoltage.Value; the cell is then switched on through the service command.
        /// </summary>
        protected void OnSetDcVoltageProperty(SetPropertyEventArgs arguments)
        {
            DriverHelper.SimplyUpdatePropertyV2(arguments);
            SetDoublePropertyEventArgs args = arguments as SetDoublePropertyEventArgs;
            if (args != null)
            {
                // send current wf to instrument
                DownloadWaveform(null);
                // turn cell on 
                DriverHelper.AddCommand<short>(Communication, SymbolsData[CellControlServiceProperty], CommonConstants.On);
            }

        }

        /// <summary>
        /// Stores the new string as given; no command is sent.
        /// </summary>
        protected void OnSetStringProperty(SetPropertyEventArgs arguments)
        {
            SetStringPropertyEventArgs args = arguments as SetStringPropertyEventArgs;
            if (args != null)
            {
                IStringProperty property = arguments.Property as IStringProperty;
                property.Update(args.NewValue.ToString(CultureInfo.InvariantCulture));
            }
        }

		/// <summary>
		/// Only the waveform command is handled here; others go to the base, and communication
		/// failures become audit errors.
		/// </summary>
		protected override void OnCommand(CommandEventArgs args)
		{
			try
            {
                if (args.Command == WaveformCommand)
                {
                    OnWaveformCommand(args);
                }
                else
                {
                    base.OnCommand(args);
                }
            }
			catch (System.ServiceModel.CommunicationException err)
            {
                Device.AuditMessage(AuditLevel.Error, err.Message);
            }
		}

        /// <summary>
        /// Adds one step per command to m_WaveformStepsList and downloads the list as a waveform
        /// when the step carries LastStep. In DC mode the command is refused with an audit error
        /// and nothing is stored.
        /// </summary>
        private void OnWaveformCommand(CommandEventArgs args)
        {
            if (DcMode)
            {
                // DC mode does not allow waveform command 
                Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFNotAllowedInDCAmpMode);
                return;
            }

            WaveformStep step = new WaveformStep();

            // Assign time 
            IDoubleParameterValue returnVal =
                args.ParameterValue(WaveformCommand.FindParameter(EDConstants.Time)) as IDoubleParameterValue;
            step.Time = (int)(returnVal.Value * CommonConstants.MilliFactor);

            // New waveform?
            if (step.Time == 0)
            {
                // Time 0 marks the first step of a new waveform, so earlier steps are discarded.
                m_WaveformStepsList.Clear();
            }

            bool Ramp = false;
            bool GainRegion = false;
            bool Integration = false;

            // Flags not given in the command inherit from the previous step; with no previous step
            // they default to false.
            WaveformStep lastStep = m_WaveformStepsList.LastOrDefault();

            if (lastStep != null)
            {
                Ramp = lastStep.GetFlag(WaveformStep.Flags.Ramp);
                GainRegion = lastStep.GetFlag(WaveformStep.Flags.GainRegion);
                Integration = lastStep.GetFlag(WaveformStep.Flags.Integration);
            }

            // Assign Potential 
            returnVal =
                args.ParameterValue(WaveformCommand.FindParameter(EDConstants.Potential)) as IDoubleParameterValue;
            step.Potential = (short)(returnVal.Value * CommonConstants.MilliFactor); // V * 1000 = mV

            // Assign LastStep?
            IIntParameterValue flagVal =
                args.ParameterValue(WaveformCommand.FindParameter(EDConstants.LastStep)) as IIntParameterValue;
            // LastStep is not inherited: an absent or 0 value leaves it off.
            step.SetFlag(WaveformStep.Flags.LastStep, flagVal != null && flagVal.Value.HasValue && flagVal.Value != 0);
            // Ramp?
            flagVal = args.ParameterValue(WaveformCommand.FindParameter(EDConstants.Ramp)) as IIntParameterValue;
            step.SetFlag(WaveformStep.Flags.Ramp, flagVal == null ? Ramp : flagVal.Value.HasValue && flagVal.Value != 0);
            // GainRegion?
            flagVal = args.ParameterValue(WaveformCommand.FindParameter(EDConstants.GainRegion)) as IIntParameterValue;
            step.SetFlag(WaveformStep.Flags.GainRegion,
                         flagVal == null ? GainRegion : flagVal.Value.HasValue && flagVal.Value != 0);
            // Integration?
            flagVal = args.ParameterValue(WaveformCommand.FindParameter(EDConstants.Integration)) as IIntParameterValue;
            step.SetFlag(WaveformStep.Flags.Integration, flagVal == null ? Integration : flagVal.Value.HasValue && flagVal.Value != 0);

            m_WaveformStepsList.Add(step);

            // We should use the waveform event method mode to avoid use different mode with DC voltage 
            bool isDcMode = ModeProperty.Value.HasValue;  // Mode should always be available

            // Only a LastStep triggers a download, and only when the Mode symbol has a value;
            // ModeProperty.Value.Value - 1 supplies the waveform's mode, so 1 becomes 0.
            if (step.GetFlag(WaveformStep.Flags.LastStep))  // last step, download the waveform
            {
                // Download wf only in IA mode, or we will get that wf but not use it,  even worse, wf name may change
                if (isDcMode) 
                {
                    // The waveform carries the current name and description symbols and all steps
                    // gathered since the last Time 0 step.
                    DownloadWaveform(new Waveform(WaveformNameProperty.Value, WaveformDescriptionProperty.Value, ModeProperty.Value.Value - 1, m_WaveformStepsList));
                }
            }
        }

        /// <summary>
        /// Finds the largest module rate divided by a whole number that does not exceed the
        /// requested rate, returned through rate, with the divisor in downsampling. With a module
        /// rate of 100 and 20 divisors, a request of 30 skips 100, 50 and 33.3 and picks 100/4 = 25
        /// with downsampling 4; a request below every quotient takes the last, smallest one.
        /// </summary>
        private void GetFirFilterLongInfo(ref double rate, out int downsampling)
        {
            int maxSize = (int) (ModuleDataCollectionRateProperty.Value.GetValueOrDefault()/EDConstants.EDDataCollectionRateMin);
            double currentRate = rate;
            var allModes = Enumerable.Range(1, maxSize).Select(value => new {value, Rate = ModuleDataCollectionRateProperty.Value/value});
            var modeTwo = allModes.FirstOrDefault(item => item.Rate <= currentRate);
            modeTwo = modeTwo ?? allModes.Last();

            // Rounded to four decimals before it replaces the requested rate.
            double newRate = Math.Round((double)modeTwo.Rate.Value, 4);
            downsampling = modeTwo.value;

            // debug
            var file = FirstChannel.OutputRawDataFilename;
            // When the first channel names a raw data file, every candidate and the chosen rate
            // are appended to it.
            if (!string.IsNullOrEmpty(file))
            {
                using (var stream = new StreamWriter(file, true))
                {
                    foreach (var pair in allModes)
                    {
                        stream.WriteLine("{0}", pair);
                    }
                    stream.WriteLine("setDCR = {0:F4}, adjustedDCRByFir = {1:F4}, FIRFilterDownsampling = {2}", rate, newRate, downsampling);
                }
            }
            
            rate = newRate;
        }

        /// <summary>
        /// A null waveform is replaced by the default for the current mode and DC voltage. The
        /// running waveform number is queued before the sorted waveform bytes, and the module rate
        /// symbol takes the waveform's rate; without Communication nothing is sent, but the symbols
        /// are still refreshed from the waveform.
        /// </summary>
        private void DownloadWaveform(Waveform waveform)
        {
            // invalid wf, use default wf according to mode 
            if (waveform == null && ModeProperty.Value.HasValue && DcVoltage.Value.HasValue)
            {
                waveform = GetDefaultWaveform((EDConstants.EdMode)ModeProperty.Value.Value, DcVoltage.Value.Value);
            }

            if (Communication != null && waveform != null)
            {
                // Download waveform 
                DriverHelper.AddCommand(
                    Communication, 
                    CommandsData[EDCommandType.RunningWaveformNumber],
                    Waveform.RunningWaveformNumber);       
                waveform.Sort();
                Waveform.SetOtherProperties(waveform);
                DriverHelper.AddCommand(
                    Communication, 
                    new FirmwareCommand(
                        CommandsData[EDCommandType.Waveform].Setter(), 
                        Waveform.ToBytes(waveform)));
                ModuleDataCollectionRateProperty.Update(waveform.DataCollectionRate);
            }
            // Show up
            SetDataFromWaveform(waveform);
        }

        /// <summary>
        /// Returns the DC waveform for the given voltage, the standard IntAmp waveform, or null for
        /// any other mode; the emulator also uses it to seed its waveform.
        /// </summary>
        internal static Waveform GetDefaultWaveform(EDConstants.EdMode mode, double voltage)
        {
            Waveform defaultWaveform = null;
            // choose a default waveform 

            if (mode == EDConstants.EdMode.DCAmp)
            {
                defaultWaveform = Waveform.GetDefaultDCAmpWaveform(voltage);
            }
            else if (mode == EDConstants.EdMode.IntAmp)
            {
                defaultWaveform = Waveform.GetDefaultIntAmpWaveform();
            }
            return defaultWaveform;
        }

        /// <summary>
        /// Decodes a raw block through the EDData[] converter registered in the constructor and
        /// returns its point count. Null data returns 0 and keeps the previous buffer, while
        /// undecodable data throws ArgumentException.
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
        /// Writes one line per point of the current block, with twelve decimals in the current
        /// culture.
        /// </summary>
        protected override void OutputRawData(StreamWriter file)
		{
			file.WriteLine(
				"---------- Raw data: index, averageCurrent, offset, conversionFactor");
			for (int i = 0; i < m_DataBuffer.Length; ++i)
			{
				file.WriteLine("{0}, {1}, {2}, {3}", i,
					m_DataBuffer[i].AverageCurrent.ToString("F12", CultureInfo.CurrentCulture),
					m_DataBuffer[i].Offset.ToString("F12", CultureInfo.CurrentCulture),
					m_DataBuffer[i].ConversionFactor.ToString("F12", CultureInfo.CurrentCulture));
			}
		}

		/// <summary>
		/// Saves the block in the binary layout that the emulator's GetData reads back from
		/// DemoReader.
		/// </summary>
		protected override void SaveDemoData(BinaryWriter file)
		{
			byte[] binaryData = EDData.ToBytes(m_DataBuffer);
			file.Write(binaryData, 0, binaryData.Count());
		}

		/// <summary>
		/// Turns the current block into main and total points for the active channels. Every
		/// point's total also goes to the trend, while the signal symbols take only the block's
		/// last point. Any cell-control value above Off counts as on; with the cell off all points
		/// are 0.
		/// </summary>
		protected override void ProcessData(ConfigNode channelNode)
		{
			if (SignalNode != ConfigNode.None)
			{
				DataPoints[SignalNode] = new long[m_DataBuffer.Length];
			}
			if (TotalSignalNode != ConfigNode.None)
			{
				DataPoints[TotalSignalNode] = new long[m_DataBuffer.Length];
			}
			bool isCellOn = CellControlProperty.Value > 0;
			for (int i = 0; i < m_DataBuffer.Length; ++i)
			{
				long mainValue;
				long totalValue;
				GetSignalValues(m_DataBuffer[i], isCellOn, out mainValue, out totalValue);
				if (SignalNode != ConfigNode.None)
				{
					DataPoints[SignalNode][i] = mainValue;
				}
				if (TotalSignalNode != ConfigNode.None)
				{
					DataPoints[TotalSignalNode][i] = totalValue;
				}
				// Trend values are in symbol units, unlike the raw long points stored for the
				// channels.
				double? trendVal = totalValue * TotalSignalFactor;
				EnqueueTrendData(trendVal);
				if (i == m_DataBuffer.Length - 1)
				{
					SignalValueProperty.Update(mainValue * SignalFactor);
					TotalSignalValueProperty.Update(trendVal);

					// When a raw data file is configured, the last point's symbol values and
					// factors are appended to it.
					var file = FirstChannel.OutputRawDataFilename;
					if (!string.IsNullOrEmpty(file))
					{
						using (var stream = new StreamWriter(file, true))
						{
							stream.WriteLine("Symbols: main = {0:F8}, mainFactor = {1:F8}; total = {2:F8}, totalFactor = {3:F8}", 
								                SignalValueProperty.Value, SignalFactor, TotalSignalValueProperty.Value, TotalSignalFactor);
						}	
					}
				}
			}
			UpdateChannelsData(!isCellOn); // If off simulate peak at 0, for baseline averager
		}

		/// <summary>
		/// Returns the stage of all symbols for device and channels
		/// Overload virtual property getter in DetectorBase
		/// </summary>
		/// <returns>the stage of all symbols for device and channels</returns>
		public override IDictionary<ConfigNode, DetectorChannel> AllChannels
		{
			get { return EdChannels; }
		}

		/// <summary>
		/// Backing store returned by AllChannels; SetChannelsData picks the active channels from
		/// it.
		/// </summary>
		protected IDictionary<ConfigNode, DetectorChannel> EdChannels = new Dictionary<ConfigNode, DetectorChannel>();

        /// <summary>
        /// In IntAmp mode current and offset are multiplied by the point's conversion factor, while
        /// DC mode uses 1. Main is the factored current and total adds the factored offset: current
        /// 2, offset 1 and factor 3 give 6 and 3 before GetFactoredValue, and total is the sum of
        /// both results.
        /// </summary>
        private void GetSignalValues(EDData data, bool cellOn, out long mainValue, out long totalValue)
        {
            float convFactor = DcMode ? 1 : data.ConversionFactor; // No conversion factor in DC
            float currentvalue = data.AverageCurrent * convFactor;
            float offsetValue = data.Offset * convFactor;
            // Cell off send 0 value instead of negative one
            mainValue = cellOn ? GetFactoredValue(currentvalue, UnitConversionFactor) : 0;
            totalValue = cellOn ? GetFactoredValue(currentvalue, UnitConversionFactor) + GetFactoredValue(offsetValue, UnitConversionFactor) : 0;
        }

        /// <summary>
        /// Call before Acquisition on
        /// </summary>
        /// <param name="args">Run args</param>
        protected override void DoTasksBeforeAcquisition(CommandEventArgs args)
        {
           // The flush is queued ahead of whatever the base adds; FlushBufferCallback runs once
           // the command has been sent.
           DriverHelper.AddCommand(Communication,
               CommandsData[EDCommandType.FlushBuffer].Setter(),
               FlushBufferCallback,
               CallbackTime.AfterSent);
            base.DoTasksBeforeAcquisition(args);
        }

        /// <summary>
        /// Runs only with valid rates. It settles the data collection rate and configures each
        /// active channel's filter: averaging channels get the long FIR filter with a downsampling
        /// factor, the others the plain downsampling filter with FilterStep.
        /// </summary>
        protected override void SetDetectorFilterData(CommandEventArgs args)
        {
            // the variable data collection rate
            DriverHelper.DebugTrace("SetDetectorFilterData ModuleDataCollectionRateProperty = {0}", 
                ModuleDataCollectionRateProperty.Value);
            if (ValidDataCollectionRates)
            {
                var FirChannel = Channels.Values.FirstOrDefault(value => value.Channel == args.Command.Device); // get the proper channel
                double requestedDcr = DataCollectionRateProperty.Value ?? 0;
                if (FirChannel != null)
                {
                    double currentDcr = requestedDcr;

                    // Only a request above the module rate by more than DataCollectionRateEpsilon
                    // is replaced by the module rate; a lower request is kept and may be reduced
                    // further below.
                    if (DataCollectionRateProperty.Value - ModuleDataCollectionRateProperty.Value > DataCollectionRateEpsilon)
                    {
                        // this can occur on method load, device is created using the default setting of 1Hz, the method specifies lets say 10 Hz.
                        Device.AuditMessage(AuditLevel.Warning, string.Format(Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.EDValidDataCollectionRate,
                                ModuleDataCollectionRateProperty.Value, CultureInfo.CurrentCulture));

                        currentDcr = ModuleDataCollectionRateProperty.Value ?? 0; // this rate corresponds to the actual module config
                    }
                    

                    // Downsampling defaults to 1. Once any active channel has a stored
                    // downsampling factor, later calls reuse it instead of searching again.
                    int mode = 1;
                    var channelWithReduceSignal = Channels.Values.FirstOrDefault(value => value.FirFilterLongDownsampling != null);
                    if (channelWithReduceSignal == null)
                    {
                        // The search runs only when some active channel averages; its result is
                        // stored on the channel matching the command's device.
                        if (Channels.Values.Any(channel => channel.Channel.AverageProperty.Value == CommonConstants.On))
                        {
                            if (!Channels.Values.Any(channel => channel.FirFilterLongDownsampling.HasValue))
                            {
                                double oldRate = currentDcr;
                                // Find nearest Module rate when cutting signal
                                GetFirFilterLongInfo(ref currentDcr, out mode);
                                FirChannel.FirFilterLongDownsampling = mode;

                                if (Math.Abs(oldRate - currentDcr) > DataCollectionRateEpsilon)
                                {
                                    Device.AuditMessage(AuditLevel.Warning, string.Format(
                                            Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.SetNearestDataCollectionRateForFilitering, currentDcr, CultureInfo.CurrentCulture));
                                }
                            }
                        }
                    }
                    else
                    {
                        if (channelWithReduceSignal.FirFilterLongDownsampling != null)
                        {
                            mode = channelWithReduceSignal.FirFilterLongDownsampling.Value;
                        }
                    }

                    // The final rate is applied even when unchanged; when it differs from the
                    // request, the rate symbol is logged so the audit trail shows the value
                    // actually used.
                    SetDataCollectionRate(currentDcr); // will update DataCollectionRateProperty

                    if (Math.Abs(requestedDcr - currentDcr) > DataCollectionRateEpsilon) // check if valid rate reported by module
                    {
                        DataCollectionRateProperty.LogValue();
                    }

                    // Each active channel is set separately, so averaging and non-averaging
                    // channels can run different filters in the same run.
                    foreach (DetectorChannel FirChannelFilter in Channels.Values)
                    {
                        // check also for averaging 
                        if (FirChannelFilter.Channel.AverageProperty.Value == CommonConstants.On)
                        {
                            FirChannelFilter.DetectorFilter.SetFilterData(FilterType.FirFilterLong, mode);
                        }
                        else
                        {
                            FirChannelFilter.DetectorFilter.SetFilterData(FilterType.DownsamplingFilter, FilterStep);
                        }
                    }
                }
            }
        }

        protected override float UnitConversionFactor
        {
            get { return (float)EDConstants.EDUnitConversionFactor; }
        }

		protected override int DataPointsMax
		{
            get { return EDConstants.EDDataPointsMax; }
		}

		/// <summary>
		/// Builds the polling list: upload data, upload waveform, cell control, the optional
		/// symbols, the module rate, and last the base status commands. Each callback here ignores
		/// a null reply.
		/// </summary>
		protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
		{
			var statusCommandsList = new List<IFirmwareCommand>
			                         	{
			                         		new FirmwareCommand(UploadDataCommand,
			                         		                    (x) => UploadDataCallback(x)),
			                         		new FirmwareCommand(CommandsData[EDCommandType.Waveform].Getter(),
			                         		                    (x) => UploadWaveformCallback(x)),
			                         		new FirmwareCommand(SymbolsData[CellControlServiceProperty].Getter(),
			                         		                    (buffer) =>
			                         		                    	{
			                         		                    		if (buffer != null)
			                         		                    		{
			                         		                    			var currentCellCommand = DriverHelper.ConvertValue<short, short>(buffer);
			                         		                    			CellControlServiceProperty.Update(currentCellCommand);
			                         		                    			// The service symbol takes the raw value and the
			                         		                    			// public one is clamped to Dummy_Cell_On, so
			                         		                    			// FixedGainRange3 (6) shows as 2. A cell read as Off
			                         		                    			// also zeroes both signal symbols.
			                         		                    			CellControlProperty.Update(Math.Min((int)currentCellCommand, (int)CellControlOption.Dummy_Cell_On));
			                         		                    			if (CellControlProperty.Value == (int)CellControlOption.Off)
			                         		                    			{
			                         		                    				SignalValueProperty.Update(0.0);
			                         		                    				TotalSignalValueProperty.Update(0.0);
			                         		                    			}
			                         		                    		}
			                         		                    	})
			                         	};
			AddStatusCommand(statusCommandsList, CellStatusProperty);
			AddStatusCommand(statusCommandsList, ElectrodeProperty);
			AddStatusCommand(statusCommandsList, m_ElectrodeStatusProperty);
			AddStatusCommand(statusCommandsList, m_PdHElectrodePowerProperty);
			AddStatusCommand(statusCommandsList, m_PhValue);
			statusCommandsList.Add(new FirmwareCommand(SymbolsData[ModuleDataCollectionRateProperty].Getter(), 
                                 (bytes) => 
                                 {
                                     if (bytes != null)
                                     {
                                         // The module rate is decoded as a float and stored;
                                         // SetDetectorFilterData compares requested rates against
                                         // it.
                                         float dcr = DriverHelper.ConvertValue<float, float>(bytes); 
                                         ModuleDataCollectionRateProperty.Update(dcr);

                                         // post debug
                                         DriverHelper.DebugLog(Device, "CreateStatusCommand ModuleDataCollectionRateProperty = {0}", 
                                             ModuleDataCollectionRateProperty.Value);
                                     }
                                 }));
			statusCommandsList.AddRange(base.CreateStatusCommands());
			return statusCommandsList;
		}

        // After driver connected to the instrument, upload data command is instantly choose specific channel,
		// it would cause EDUploadDataCallback won't be called for it send out upload wf first 
        // that's why we need a callback for each command to take care calus of dependences
        internal void UploadWaveformCallback(byte[] bytes)
        {
            if (bytes != null)
            {
                // The decoded waveform is kept even when it cannot be applied yet, for
                // DoTasksAfterConnect.
                UploadedWaveform = Waveform.FromBytes(bytes);
                UpdateWaveformRelatedData(UploadedWaveform);
            }
        }

        /// <summary>
        /// Update all symbols which have dependences to waveform
        /// </summary>
        /// <param name="waveform">the uploaded waveform</param>
        private void UpdateWaveformRelatedData(Waveform waveform)
        {
            // Update mode base on Waveform
            if (IsEstablishedCommunication)
            {
                // Only a valid waveform is shown and applied; its mode plus 1 becomes the Mode
                // symbol's value, so 0 becomes IntAmp's 1. Before communication is established
                // nothing happens, and afterwards a null or invalid waveform raises an audit
                // error.
                if (waveform != null && waveform.ValidMode)
                {
                    // refresh GUI, also update Steps and Waveform propertied
                    SetDataFromWaveform(waveform);
                    // This will cause SetChannelData
                    ChangeMode(waveform.Mode + 1);
                }
                else
                {
                    if (Device != null)
                    {
                        Device.AuditMessage(AuditLevel.Error,
                        Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.DetectInvalidWaveform);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the waveform kept by UploadWaveformCallback, which may have arrived before
        /// communication was established; if none arrived, this reports an invalid waveform.
        /// </summary>
        public override void DoTasksAfterConnect()
		{
			base.DoTasksAfterConnect();

            // ready to upload results that may do nothing because all data may got through event callback
            UpdateWaveformRelatedData(UploadedWaveform);
           
			// reset emulator stop watch in case connected in offline mode
			if (m_Emulator != null)
			{
				// Reset stops and clears the stopwatch, so the emulator's first GetData after
				// connecting counts no elapsed offline time.
				m_Emulator.m_GetDataStopwatch.Reset();
			}
        }

        /// <summary>
        /// Queues the analog-out source for the current mode, indexed by mode minus 1; skipped when
        /// there is no analog output, no source table or no mode value.
        /// </summary>
        private void SetAnalogOutSource()
        {
            if (AnalogOut != null && AnalogOut.AnalogOutSource != null && ModeProperty.Value.HasValue)
            {
                DriverHelper.AddCommand(Communication,
                    AnalogOut.CommandsData[AnalogOutCommandType.AnalogOutSource],
                    AnalogOut.AnalogOutSource[(short)ModeProperty.Value.Value - 1]);
            }
        }

        /// <summary>
        /// Update the symbols which show up the waveform occasionally 
        /// </summary>
        /// <param name="waveform">a valid waveform</param>
        private void SetDataFromWaveform(Waveform waveform)
        {
            WaveformNameProperty.Update(waveform.Name);
            WaveformDescriptionProperty.Update(waveform.Description);
            DcVoltage.Update(waveform.Voltage);
            // Later waveform commands append to this waveform's own step list, since
            // m_WaveformStepsList now refers to it.
            m_WaveformStepsList = waveform.Steps;
        }

        /// <summary>
        /// Not supposed to try to send PDH off since instrument may give up communication
        /// it has watchdog inside and does not have enough resource to give the error AcknownLedgement 
        /// </summary>
        /// <param name="reason">A string for user to aware what's happen</param>
        protected override void TurnOffProperties(string reason)
        {
            // Only cell control and PdH power are switched off here, each through SetPropertyOff.
            SetPropertyOff(CellControlServiceProperty, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.TurnOffCellControl + " " + reason);
            SetPropertyOff(m_PdHElectrodePowerProperty, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.TurnOffElectrodePower + " " + reason);
        }

        /// <summary>
        /// update the property to default value and give audit message to user only when needed
        /// </summary>
        /// <param name="property">the property will be turned off</param>
        /// <param name="errorMessage">what will be showing to user</param>
        private void SetPropertyOff(IIntProperty property, string errorMessage)
        {
            // Sends Off with a warning unless the symbol already reads Off; a symbol with no value
            // also counts as not Off and is sent Off.
            if (property.Value != CommonConstants.Off)
            {
                Device.AuditMessage(AuditLevel.Warning, errorMessage);
                DriverHelper.AddCommand(Communication, SymbolsData[property], CommonConstants.Off);
            }
        }

        #region Preflight() methods

        /// <summary>
        /// Starts a fresh Preflight record. Manual runs seed it with the live mode, cell control
        /// and DC voltage, which are set outside the command being preflighted; method runs start
        /// with those unset and must set them in the method. Limits and electrode always start from
        /// the live values.
        /// </summary>
        protected override void OnPreflightBegin(PreflightEventArgs args)
        {
			base.OnPreflightBegin(args);
            PreflightData = new Preflight();
            if (args.RunContext.IsManual)
            {
                PreflightData.Mode = ModeProperty.Value;

                // for those properties whose value could be changed within the command but set out of it
                // we should set the values wo that we can audit as early as possible
                Mivotor.Torrerix.DDK.IC.Common.DriverHelper.SetPreflightCellControl(args.RunContext, DetectorNode, CellControlProperty.Value);
               
                PreflightData.DcVoltage = DcVoltage.Value;
            }
            PreflightData.pHLowerLimit = m_PhLowerLimit.Value;
            PreflightData.pHUpperLimit = m_PhUpperLimit.Value;
            PreflightData.Electrode = Electrode;
            PreflightData.WaveformStepsList.Clear();
            PreflightData.WfState = WfState.notYetStarted;
            PreflightData.AcqState = AcqState.acqNotYetOn;
            PreflightData.WaveformAmount = 0;
            PreflightData.WaveformPeriod = 0;
            m_DoFlowRequiredMessage = true;
            PreflightData.CellMustOnChecked = false;
            PreflightData.ModeMustSetChecked = false;
            PreflightData.pHCalbirationFailedChecked = false;
        }

        /// <summary>
        /// Raises the flow error once per preflight for a method that turns the cell on without the
        /// pump; skipped when a flow port user reports flow itself.
        /// </summary>
        private void OnPreflightSync(PreflightEventArgs args)
        {
            if (PumpFlowPortUser == null) // Let flow property handle messages if valid
            {
                IRunContext rcState = args.RunContext;
                object tmp = rcState.CustomData;
                int? attemptedCellOnState = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.GetPreflightCellControl(rcState, DetectorNode);

            	if (m_DoFlowRequiredMessage &&             // only if it is 1st time after Preflight begin
            	    !rcState.IsManual &&                 // flow cannot be checked manually
            	    attemptedCellOnState.HasValue &&    // Preflight could not determine if cell would be on or off
            	    attemptedCellOnState > 0 &&         // cell is attempting to be turned on
            	    !DriverHelper.PreflightPumpOn(rcState))      // Instrument is not available online for (or already) connected
            	{
            		Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.CantTurnOnCell);
            		m_DoFlowRequiredMessage = false;
            	}
            }
        }

        /// <summary>
        /// Marks acquisition on and, at each acquisition on, checks the live pH against the limits
        /// preflighted so far, and that cell, mode and pH calibration allow acquiring.
        /// </summary>
        protected override void PreflightAcqOn(CommandEventArgs args)
		{
            if (PreflightData.AcqState == AcqState.acqNotYetOn)
            {
                PreflightData.AcqState = AcqState.acqOn;
            }

            // pH out of range check
            if (PreflightData.Mode == 1 // IntAmp Mode
                && PreflightData.Electrode != 2 // PdH
                && m_PhValue.Value.HasValue
                && (m_PhValue.Value.Value < PreflightData.pHLowerLimit ||
                    m_PhValue.Value.Value > PreflightData.pHUpperLimit))
            {
                // The check uses the currently measured pH, not a preflighted value; a null limit
                // makes its comparison false, so that side raises no warning.
                double phValue = m_PhValue.Value.Value;
                Device.AuditMessage(AuditLevel.Warning, string.Format(Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.PhOutsideRange,
                                                                      phValue,
                                                                      PreflightData.pHLowerLimit,
                                                                      PreflightData.pHUpperLimit));
            }

            int? attemptedCellOnState = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.GetPreflightCellControl(args.RunContext, DetectorNode);
            if (!PreflightData.CellMustOnChecked) // Only check once to avoid the warning dialog box several times
            {
                // A cell state that preflight could not determine counts the same as Off.
                if (attemptedCellOnState == null || attemptedCellOnState == (int)CellControlOption.Off)
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.CellMustOnBeforeAcqOn);
                    PreflightData.CellMustOnChecked = true;
                }
            }
            if (!PreflightData.ModeMustSetChecked)
            {
                if (PreflightData.Mode == null)
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.MustSetModeBeforeAcqOn);
                    PreflightData.ModeMustSetChecked = true;
                }
            }

            if (!PreflightData.pHCalbirationFailedChecked && EdCalibration != null)
            {
                if (EdCalibration.pHOffsetFailed || EdCalibration.pHSlopFailed)
                {
                    Device.AuditMessage(AuditLevel.Warning, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.pHCalibrationFailed);
                    PreflightData.pHCalbirationFailedChecked = true;
                }
            }
        }

        /// <summary>
        /// Runs the end-of-preflight checks; most fire only for semantic checks or sample runs, and
        /// the acquisition state finally moves from on to off.
        /// </summary>
        protected override void OnPreflightEnd(PreflightEventArgs args)
        {
			base.OnPreflightEnd(args);
            if (args.RunContext.IsSemanticCheck || args.RunContext.IsSample)
            {
                // IntAmp with a DC voltage set anywhere in the method aborts the run.
                if (PreflightData.Mode == 1 && PreflightData.DcVoltage != null) // IntAmp mode
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.IntAmpCantSetVoltage);
                }
            }

            // A channel mismatches when it had an acquisition on and its device type text lacks
            // the mode's name; with Mode 2 the name is DCAmp, so a channel whose device type
            // mentions only IntAmp is flagged.
            bool flagMisMatchedChannels = AllChannels.Values.Count > 0 &&
                                          AllChannels.Values.Any(channel => channel.PreflightAcqOnTime != null &&
                                              PreflightData.Mode != null && channel.DeviceType != null &&
                                              !channel.DeviceType.Value.Contains(((EDConstants.EdMode)PreflightData.Mode.Value).ToString()));

            if (args.RunContext.IsSemanticCheck || args.RunContext.IsSample)
            {
                if (PreflightData.WfState == WfState.started)
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFNoLastStep);
                }

                if (PreflightData.Mode == 1 && PreflightData.AcqState == AcqState.acqOn &&
                    PreflightData.WfState == WfState.notYetStarted)
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFNoCommands);
                }

                if (flagMisMatchedChannels)
                {
                    Device.AuditMessage(AuditLevel.Abort,
                        string.Format(Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.OnlyMismatchingChannel,
                            ((EDConstants.EdMode)PreflightData.Mode.GetValueOrDefault()).ToString()));
                }
            }

            // In any run context, a further abort follows when no channel with an acquisition
            // matches the mode at all.
            if (flagMisMatchedChannels)
            {
                if (AllChannels.Values.Count <= 0 ||
                    !AllChannels.Values.Any(channel => channel.PreflightAcqOnTime != null &&
                        PreflightData.Mode != null && channel.DeviceType != null &&
                        channel.DeviceType.Value.Contains(
                        ((EDConstants.EdMode)PreflightData.Mode.Value).ToString())))
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.OnlyMismatchingChannel);
                }
            }
            if (PreflightData.AcqState == AcqState.acqOn)
            {
                PreflightData.AcqState = AcqState.acqOff;
            }
		}

        /// <summary>
        /// Changing mode while acquisition is on aborts; the new value is recorded either way, for
        /// the checks that follow.
        /// </summary>
        private void PreflightMode(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyEventArgs != null)
            {
                if (PreflightData.AcqState == AcqState.acqOn)
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.CantChangeModeDuringAcquisition);
                }
                PreflightData.Mode = setIntPropertyEventArgs.NewValue;
            }
        }

        /// <summary>
        /// Choosing electrode 2 needs the pump on; the value is recorded so
        /// PreflightPdHElectrodePower and the pH check see it.
        /// </summary>
        private void PreflightElectrode(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyEventArgs != null)
            {
                if (setIntPropertyEventArgs.NewValue == 2 // PdH
                    && !PreflightPumpOn(args.RunContext))
                {
                    Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.CantSetElectrodePdH);
                }
                PreflightData.Electrode = setIntPropertyEventArgs.NewValue;
            }
        }

        /// <summary>
        /// Turning PdH power on is an error unless electrode 2 is selected, either live at
        /// preflight start or by an earlier preflighted set.
        /// </summary>
        private void PreflightPdHElectrodePower(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyEventArgs != null)
            {
                if (setIntPropertyEventArgs.NewValue == CommonConstants.On 
                    && PreflightData.Electrode != 2) // PdH
                {
                    Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.NeedPdHToTurnOnElectrodePower);
                }                
            }
        }

        /// <summary>
        /// A manual voltage set in IntAmp aborts at once; in methods the value is only recorded,
        /// and OnPreflightEnd aborts later if the mode is IntAmp.
        /// </summary>
        private void PreflightDcVoltage(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs setDoublePropertyEventArgs = args as SetDoublePropertyEventArgs;
            if (setDoublePropertyEventArgs != null)
            {
                if (args.RunContext.IsManual &&
                    PreflightData.Mode == 1) // IntAmp
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.IntAmpCantSetVoltage);
                }
                PreflightData.DcVoltage = setDoublePropertyEventArgs.NewValue;
            }
        }

        /// <summary>
        /// Checks a cell-control change and records it in the run context, where PreflightAcqOn and
        /// OnPreflightSync read it; a null value skips everything.
        /// </summary>
        private void PreflightCellControl(SetPropertyEventArgs args)
        {
            CellControlOption cellOnValue;

            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyEventArgs != null)
            {
                if (setIntPropertyEventArgs.NewValue != null)
                {
                    cellOnValue = (CellControlOption) setIntPropertyEventArgs.NewValue;
                    // on but disconnected
                    if ((CellStatusProperty.Value == CommonConstants.Off) && cellOnValue <= CellControlOption.On)
                    {
                        // Off or On with a disconnected cell aborts; higher fixed-gain and
                        // auto-range values are not checked against cell status.
                        Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.CellControlDisconnected);
                    }

                    // turn off 
                    if (cellOnValue == CellControlOption.Off)
                    {
                        if (AllChannels.Count > 0)
                        {
                            if (AllChannels.Values.Any(channel => channel.PreflightOnlyAcquisitionRunning(args.RetentionTime)))
                            {
                                Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.CantTurnOffCellDuringAcquisition);
                            }
                        }
                        // Acquisition off at 30000 hundredths and cell off at 30600: 30000 > 30600
                        // - 1200 = 29400, so the cell is switched off too early.
                        if (AllChannels.Values.Any(channel => channel.PreflightAcqOffTime != null
                                && channel.PreflightAcqOffTime.HundredthSeconds > args.RetentionTime.HundredthSeconds - s_CellOffDelay))
                        {
                            Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.CellOffTooEarly);
                        }
                    }
                    else if ((PumpFlowPortUser == null) // Only check if next line not valid
                        && args.RunContext.IsManual && !PreflightPumpOn(args.RunContext))
                    {
                        // Turning the cell on manually needs the pump running, unless a flow port
                        // user is present to report that itself.
                        Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.CantTurnOnCell);
                    }

                    Mivotor.Torrerix.DDK.IC.Common.DriverHelper.SetPreflightCellControl(args.RunContext, DetectorNode, (int)cellOnValue);
                }
            }
        }

        /// <summary>
        /// Records the limit so PreflightAcqOn compares against the value in effect at that point
        /// of the method.
        /// </summary>
        protected void PhPreflightLowerLimit(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs setDoublePropertyEventArgs = args as SetDoublePropertyEventArgs;
            if (setDoublePropertyEventArgs != null)
            {
                PreflightData.pHLowerLimit = setDoublePropertyEventArgs.NewValue;
            }
        }
        
        protected void PhPreflightUpperLimit(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs setDoublePropertyEventArgs = args as SetDoublePropertyEventArgs;
            if (setDoublePropertyEventArgs != null)
            {
                PreflightData.pHUpperLimit = setDoublePropertyEventArgs.NewValue;
            }
        }

        /// <summary>
        /// Checks one waveform step. In semantic and sample checks steps are gathered until a
        /// LastStep, then the whole waveform is validated and counted; mode 2 rejects the command
        /// with an abort.
        /// </summary>
        protected void OnPreflightWaveformCmd(CommandEventArgs args)
        {            
            if (PreflightData.Mode == 2) // DC mode 
            {
                Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFNotAllowedInDcAmp);
                return;
            }
            WaveformStep currentStep = new WaveformStep();

            // Assign time 
            IDoubleParameterValue returnVal =
                args.ParameterValue(args.Command.FindParameter(EDConstants.Time)) as IDoubleParameterValue;
            currentStep.Time = (int)(returnVal.Value * CommonConstants.MilliFactor);

            // Only allow assigment of 0.00 time when the first steps
            // starts editing a waveform.
            // 0.00 time is not allowed in the middle of a waveform
            if (currentStep.Time == 0 && !args.RunContext.IsManual)
            {
                // Manual runs skip this block, so a manual Time 0 step neither clears the list nor
                // starts a waveform.
                PreflightData.WaveformStepsList.Clear();
                // Assigning Waveform state to Started
                if (PreflightData.WfState != WfState.started)
                {
                    PreflightData.WfState = WfState.started;
                }
                else
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFNoLastStep);
                }
            }

            // Compared only with steps of the current waveform, since the list is cleared after
            // each LastStep.
            if (PreflightData.WaveformStepsList.Any(step => step.Time == currentStep.Time))
            {
                // Time duplication is not allowed
                Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFTimeDuplicated);
            }

            if (args.RunContext.IsSemanticCheck || args.RunContext.IsSample)
            {
                SetCurrentStepFlags(args, currentStep);

                PreflightData.WaveformStepsList.Add(currentStep); // Add steps once at a time

                if (currentStep.GetFlag(WaveformStep.Flags.LastStep))
                {
                    if (PreflightData.WaveformAmount >= EDConstants.MaxWaveformAmount)
                    {
                        Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFOverlimit);
                    }

                    // The first completed waveform fixes the period as its last step's time; a
                    // first waveform ending at 500 makes every later one end at 500.
                    if (PreflightData.WaveformPeriod == 0)
                    {
                        PreflightData.WaveformPeriod = currentStep.Time;
                        // warn user when waveform was assigned after acquisition on
                        if (PreflightData.AcqState != AcqState.acqNotYetOn)
                        {
                            Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFFirstFormBeforeAcquisition);
                        }
                    }
                    else
                    {
                        if (PreflightData.WaveformPeriod != currentStep.Time)
                        {
                            Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFSamePeriodForMultiForms);
                        }
                    }

                    // Validation sorts the list in place, so it has to run before the list is
                    // cleared.
                    PreflightCurrentWaveform();  // check mixed steps
                    PreflightData.WaveformStepsList.Clear(); // reset for next waveform command
                    PreflightData.WaveformAmount++;
                    // We have one complete waveform command
                    if (PreflightData.WfState == WfState.started)
                    {
                        PreflightData.WfState = WfState.completed;
                    }
                }
            }     
        }

        /// <summary>
        /// Same step assembly as OnWaveformCommand, for preflight: Potential is scaled by
        /// MilliFactor, LastStep defaults off, and the other flags default to the previous gathered
        /// step. Convert.ToBoolean turns a missing value into false and any nonzero value into
        /// true.
        /// </summary>
        private void SetCurrentStepFlags(CommandEventArgs args, WaveformStep step)
        {
            bool defaultRamp;
            bool defaultGainRegion;
            bool defaultIntegration;
            if (PreflightData.WaveformStepsList.Count == 0)
            {
                defaultRamp = defaultGainRegion = defaultIntegration = false;
            }
            else
            {
                var lastStep = PreflightData.WaveformStepsList[PreflightData.WaveformStepsList.Count - 1];
                defaultRamp = lastStep.GetFlag(WaveformStep.Flags.Ramp);
                defaultGainRegion = lastStep.GetFlag(WaveformStep.Flags.GainRegion);
                defaultIntegration = lastStep.GetFlag(WaveformStep.Flags.Integration);
            }

            // Assign Potential 
            IDoubleParameterValue returnVal =
                args.ParameterValue(args.Command.FindParameter(EDConstants.Potential)) as IDoubleParameterValue;
            step.Potential = (short)(returnVal.Value * CommonConstants.MilliFactor); // V * 1000 = mV

            // Assign LastStep?
            IIntParameterValue flagVal =
                args.ParameterValue(args.Command.FindParameter(EDConstants.LastStep)) as IIntParameterValue;
            step.SetFlag(WaveformStep.Flags.LastStep, flagVal != null && Convert.ToBoolean(flagVal.Value));
            // Ramp?
            flagVal = args.ParameterValue(args.Command.FindParameter(EDConstants.Ramp)) as IIntParameterValue;
            step.SetFlag(WaveformStep.Flags.Ramp, flagVal != null ? Convert.ToBoolean(flagVal.Value) : defaultRamp);
            // GainRegion?
            flagVal = args.ParameterValue(args.Command.FindParameter(EDConstants.GainRegion)) as IIntParameterValue;
            step.SetFlag(WaveformStep.Flags.GainRegion, flagVal != null ? Convert.ToBoolean(flagVal.Value) : defaultGainRegion);
            // Integration?
            flagVal = args.ParameterValue(args.Command.FindParameter(EDConstants.Integration)) as IIntParameterValue;
            step.SetFlag(WaveformStep.Flags.Integration, flagVal != null ? Convert.ToBoolean(flagVal.Value) : defaultIntegration);
        }


        /// <summary>
        /// Validates the gathered waveform: step count, first and last step times, spacing between
        /// steps, and that Integration and GainRegion each form one run that ends before the last
        /// step. The list holds at least the step just added.
        /// </summary>
        private void PreflightCurrentWaveform()
        {
            int waveformSteps = PreflightData.WaveformStepsList.Count;
            
            // Probably we will never use this audit message from ED module. 
            // Cannot have less than the minimal steps because the GUI always
            // sends the minimal amount of steps
            if (waveformSteps < EDConstants.MinWaveformStepsCount)
            {
                Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFTooLessSteps);
            }

            if (waveformSteps > EDConstants.MaxWaveformStepsCount)
            {
                Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFTooManySteps);
            }

            // Sort steps by time
            PreflightData.WaveformStepsList.Sort((WaveformStep step1, WaveformStep step2)
                => step1.Time.CompareTo(step2.Time));
            
            // First Step
            WaveformStep firstStep = PreflightData.WaveformStepsList[0];
            // A first step after time 0 also puts WfState back to started, so OnPreflightEnd adds
            // its missing-last-step abort.
            if (firstStep.Time != 0)
            {
                PreflightData.WfState = WfState.started; // Mark it started because there is something wrong
                Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFBadFirstStepTime);
            }
            else
            {
                if (firstStep.GetFlag(WaveformStep.Flags.Integration))
                {
                    Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFNoIntegration);
                }
                else if (firstStep.GetFlag(WaveformStep.Flags.GainRegion))
                {
                    Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFGainRegionOnFirstStep);
                }
            }

            // Last Step
            WaveformStep lastStep = PreflightData.WaveformStepsList[PreflightData.WaveformStepsList.Count - 1];
            // The last step's time is the period and must lie between MinWaveformPeriod and
            // MaxWaveformPeriod.
            if (lastStep.Time < EDConstants.MinWaveformPeriod || lastStep.Time > EDConstants.MaxWaveformPeriod)
            {
                Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFBadLastStepTime);
            }

            for (int index = 1; index < PreflightData.WaveformStepsList.Count; index++)
            {
                int lastTime = PreflightData.WaveformStepsList[index - 1].Time;
                int thisTime = PreflightData.WaveformStepsList[index].Time;
                // Each gap between sorted neighbours must lie within the step resolution bounds; a
                // duplicated time gives a gap of 0.
                if (thisTime - lastTime < EDConstants.MinStepResolution ||
                    thisTime - lastTime > EDConstants.MaxStepResolution)
                {
                    Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFStepResolution);
                    break;  // One message is enough
                }
            }

            bool haveIntegration = false;
            bool haveEndIntegration = false;
            bool haveGainRegion = false;
            bool haveEndGainRegion = false;

            // Tracks each flag as a run that starts at the first flagged step and ends at the
            // first later unflagged step that is not the LastStep. Integration off, on, on, off,
            // then an unflagged LastStep starts at the second step and ends at the fourth; off,
            // on, off, on aborts as multiple; off, on, on, then the LastStep never ends and aborts
            // below.
            foreach (var singleWaveformStep in PreflightData.WaveformStepsList)
            {
                if (singleWaveformStep.GetFlag(WaveformStep.Flags.Integration))
                {
                    if (haveEndIntegration)
                    {
                        Device.AuditMessage(AuditLevel.Abort,
                                            Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFMultipleIntegration);
                        break;
                    }
                }

                if (singleWaveformStep.GetFlag(WaveformStep.Flags.Integration))
                {
                    haveIntegration = true;
                }
                else if (haveIntegration && !singleWaveformStep.GetFlag(WaveformStep.Flags.LastStep))
                {
                    haveEndIntegration = true;
                } 
                
                if (singleWaveformStep.GetFlag(WaveformStep.Flags.GainRegion))
                {
                    if (haveEndGainRegion)
                    {
                        Device.AuditMessage(AuditLevel.Abort,
                                            Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFMultipleGainRegion);
                        break;
                    }
                }

                if (singleWaveformStep.GetFlag(WaveformStep.Flags.GainRegion))
                {
                    haveGainRegion = true;
                }
                else if (haveGainRegion && !singleWaveformStep.GetFlag(WaveformStep.Flags.LastStep))
                {
                    haveEndGainRegion = true;
                }
            }

            // A flag never set is only an error, while a run that never ends aborts.
            if (!haveIntegration)
            {
                Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFIntegrationPriorLastStep);
            }

            if (!haveEndIntegration)
            {
                Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFIntegrationEndsBeforeLastStep);
            }

            if (!haveGainRegion)
            {
                Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFGainRegionStart);
            }

            if (!haveEndGainRegion)
            {
                Device.AuditMessage(AuditLevel.Abort, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.WFGainRegionEnd);
            }
        }

		#endregion
        # endregion

        #endregion

    }
}
