/*
 * Forms the shared base of a detector module driver. It builds one DetectorChannel per enabled
 * channel node from configuration. It creates the common device symbols, links each to firmware
 * command data and an in-process Emulator, and passes property and command requests to the
 * communication layer. A timer tick calls ReadChannelsData, GetData queues an upload, and
 * UploadDataCallback hands the response to the derived ReadData and ProcessData, while
 * UpdateChannelsData pushes DataPoints into the channels under m_UpdateDataLock. Pump flow comes
 * from a pump flow port user or an IPumpFlowV2 and can turn properties off. The constructor, then
 * CreateChannels, then CreateCommonSymbols must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;
using AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel;
using CmHelpers;
using System.Diagnostics;
using System.ServiceModel;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
	public abstract class DetectorBase : TrendableSymbolGroup, IIcPumpFlowPortUser, IDetectorBase
	{
		#region Private fields
		/// <summary>
		/// Minimum number of milliseconds between two upload requests, checked in IsTimeToGetData;
		/// derived classes can change it through GetDataInterval.
		/// </summary>
		private int m_GetDataInterval = 440;
		private IEnumerable<ConfigNode> m_ChannelNodes;
		/// <summary>
		/// Stays 0.0 unless CreateCommonSymbols finds a data collection rate command, where it is
		/// derived from the digit count of the chosen rate type.
		/// </summary>
		private double m_DataCollectionRateEpsilon = 0.0;
		/// <summary>
		/// Keyed by channel config node. Channels and AllChannels both return this one dictionary
		/// unless AllChannels is overridden, so CreateChannels clearing AllChannels also empties
		/// Channels.
		/// </summary>
		private readonly IDictionary<ConfigNode, DetectorChannel> m_Channels = new Dictionary<ConfigNode, DetectorChannel>();
		/// <summary>
		/// Created lazily by the DataPoints getter. UpdateChannelsData indexes it with every
		/// channel key, so each channel needs an entry before that call.
		/// </summary>
		private IDictionary<ConfigNode, long[]> m_DataPoints;
		/// <summary>
		/// The acquisition state seen on the previous timer tick; OnTimeElapsed compares against it
		/// so a trend marker is written only on a change.
		/// </summary>
		private bool m_PreviousAcquisitionRunning;
		private IPumpFlowV2 m_PumpFlow;
		/// <summary>
		/// Holds the simulated firmware values; its methods are registered with EmulatorHelper in
		/// CreateCommonSymbols as responders for the matching command infos.
		/// </summary>
		private readonly Emulator m_Emulator = new Emulator();
		private readonly List<ISymbolGroup> m_SymbolGroups;

		// Only used in UploadDataCallback.
		private FileStream m_DemoFileStream;
		/// <summary>
		/// Non-null only after OpenDemoFileForWriting succeeded (non-simulation mode);
		/// UploadDataCallback writes demo data only while it is set.
		/// </summary>
		private BinaryWriter m_DemoWriter;
		/// <summary>
		/// Opened only in simulation mode by OpenDemoFileForReading and exposed through DemoReader;
		/// cleared again by CloseDemoFile.
		/// </summary>
		private BinaryReader m_DemoReader;

		// The object to hold the lock while getting data.
		private object m_GetDataLock = new object();

		// The object to hold the lock while updating data.
		private object m_UpdateDataLock = new object();
		#endregion Private fields

		#region Constructor
		/// <summary>
		/// Protected constructor. Initializes class with communication provider, 
		/// device name and any additional information.
		/// </summary>
		protected DetectorBase(IDDK ddk,
							   ICommunicationProvider communicationProvider, 
							   List<ISymbolGroup> symbolGroups,
							   ConfigManager configManager,
							   IEnumerable<ConfigNode> channelNodes,
							   string modelNo)
		{
			// A null or an empty model number both throw ArgumentNullException; the other
			// arguments are stored without checks.
			if (String.IsNullOrEmpty(modelNo))
			{
				throw new ArgumentNullException("modelNo");
			}

			Ddk = ddk;
			CommunicationProvider = communicationProvider;
			m_SymbolGroups = symbolGroups;
			ConfigManager = configManager;
			// Setting ChannelNodes also derives DetectorNode from the first node; a null or empty
			// sequence leaves both unset.
			ChannelNodes = channelNodes;

			ModelNo = modelNo;

			// With None, OnTimeElapsed does not poll the pump until InitPumpFlowPortUser or a pump
			// message moves this to Connect or Normal.
			PumpFlowPortGetFlowTime = PumpFlowPortGetFlowTime.None;
			ExternalPump = false;
		    // Started here so the first IsTimeToGetData call measures from construction;
		    // DoTasksAfterConnect and OnAcquisitionOn restart it.
		    GetDataStopwatch = Stopwatch.StartNew();
        }
		#endregion Constructor

		#region Abstract members
		/// <summary>
		/// Divisor applied to every configured channel factor in UpdateChannelSignalFactors; for
		/// example, a factor of 1.0 with this at 1000 gives a conversion factor of 0.001.
		/// </summary>
		protected abstract float UnitConversionFactor { get; }

		/// <summary>
		/// Upper bound on the points the derived class handles per upload; it is not read within
		/// this class.
		/// </summary>
		protected abstract int DataPointsMax { get; }

		/// <summary>
		/// Parses an upload response and returns its point count; only a count above zero leads to
		/// logging, ProcessData and demo saving.
		/// </summary>
		protected abstract int ReadData(byte[] data);

		/// <summary>
		/// Called with AcquiringChannelNode, the node whose upload was last requested by
		/// ReadChannelsData.
		/// </summary>
		protected abstract void ProcessData(ConfigNode channelNode);

		/// <summary>
		/// Invoked after each processed upload of a non-total channel while a demo writer is open.
		/// </summary>
		protected abstract void SaveDemoData(BinaryWriter file);

		/// <summary>
		/// Appends raw values after the cycle header that LogDataPoints writes to the same stream.
		/// </summary>
		protected abstract void OutputRawData(StreamWriter file);
		#endregion Abstract members

		#region Virtual Methods
		/// <summary>
		/// Requires DetectorChannelData, Device, Ddk and ConfigManager to be set beforehand. It
		/// rebuilds AllChannels from ChannelNodes and hooks each channel's acquisition events back
		/// into this class.
		/// </summary>
		protected virtual void CreateChannels()
		{
			if (DetectorChannelData == null)
			{
				throw new ArgumentNullException("DetectorChannelData");
			}

			// Set the instrument name used to get the raw data directory.
			InstrumentName = Ddk.GetInstrumentName((InstrumentID) (int) Device.InstrumentMap);

			// Set the needed information.
			AllChannels.Clear();
			// One help id is shared by all channels created in the loop below.
			string detectorChannelHelpId = CommonResources.GetResource<string>(ResourcesType.HelpId, DetectorConstants.DetectorChannelHelpId);

			SignalNode = ConfigNode.None;
			TotalSignalNode = ConfigNode.None;
			// Defaults to false, so raw data output stays off unless the registry value is present
			// and converts to true.
			object b = false;
			SharedHelper.TryGetRegistryKeyValue(s_DDKDetectorSubKey, s_LogRawDataKeyValue, ref b);

		    foreach (ConfigNode channelNode in ChannelNodes)
		    {
		        // A node is created only when it has built-in defaults and its configured Checked
		        // value is true; other nodes are skipped silently.
		        if (DetectorConstants.ChannelsDefault.ContainsKey(channelNode) && CanCreateChannel(DetectorNode, channelNode))
		        {
		            bool isTotalChannel;
		            float factor = 0.0f;
		            double conversionFactor = 0.0;
		            // Also stores SignalFactor or TotalSignalFactor; the channel does not exist in
		            // Channels yet, so no existing channel gets updated here.
		            UpdateChannelSignalFactors(channelNode, out isTotalChannel, ref factor, ref conversionFactor);
		            // The one shared DetectorChannelData object receives new parameters before
		            // each channel is built; configured name and unit fall back to the defaults of
		            // the node.
		            DetectorChannelData.ChannelParameters = new ChannelParameters(
		                ConfigManager.GetNodeValue(ConfigNode.Detectors, DetectorNode, channelNode, ConfigNode.Name, DetectorConstants.ChannelsDefault[channelNode].Name),
		                ConfigManager.GetNodeValue(ConfigNode.Detectors, DetectorNode, channelNode, ConfigNode.Unit, DetectorConstants.ChannelsDefault[channelNode].Unit),
		                factor);

		            // Each DetectorChannel captures the current contents of DetectorChannelData
		            // when it is built.
		            var channel = new DetectorChannel(Ddk, Device, detectorChannelHelpId, channelNode, DetectorChannelData);
		            channel.ConversionFactor = conversionFactor;
		            channel.OutputRawDataEnabled = Convert.ToBoolean(b);

		            // The indexer replaces an entry rather than throwing, so a node repeated in
		            // ChannelNodes ends up with the later channel.
		            AllChannels[channelNode] = channel;
		            // All channels share the same three handlers, so acquisition on, data finished
		            // and preflight acquisition on from any channel run the detector-wide logic.
		            channel.Channel.AcquisitionOnCommand.OnCommand += OnAcquisitionOn;
		            channel.Channel.OnDataFinished += OnDataFinished;
		            channel.Channel.AcquisitionOnCommand.OnPreflightCommand += PreflightAcquisitionOn;

		            // With several total or several main channels, the last one processed wins the
		            // node property.
		            if (isTotalChannel)
		            {
		                TotalSignalNode = channelNode;
		            }
		            else
		            {
		                SignalNode = channelNode;
		            }
		        }

		        // Recomputed on each pass, so after the loop it holds the first dictionary value,
		        // or null if nothing was created; an empty ChannelNodes leaves it unchanged.
		        FirstChannel = AllChannels.Count > 0 ? AllChannels.Values.First() : null;
		    }
        }

		/// <summary>
		/// Reads the configured factor of one channel node, derives the conversion factor, and
		/// stores it both in the class-wide signal factor and in the matching existing channel, so
		/// it can also be called after channels exist.
		/// </summary>
		protected void UpdateChannelSignalFactors(ConfigNode channelNode, 
												  out bool isTotalChannel, 
												  ref float configuredFactor,
												  ref double conversionFactor)
		{
			// Set even for nodes without defaults, because out parameters must always be assigned.
			isTotalChannel = DriverHelper.IsTotalChannel(channelNode);

			// For nodes without defaults, configuredFactor and conversionFactor keep the values
			// the caller passed in.
			if (DetectorConstants.ChannelsDefault.ContainsKey(channelNode))
			{
				// Both the stored text and its default are handled with the invariant culture, so
				// a decimal point parses the same on every locale.
				configuredFactor = Convert.ToSingle(ConfigManager.GetNodeValue(ConfigNode.Detectors,
					DetectorNode,
					channelNode,
					ConfigNode.Factor,
					DetectorConstants.ChannelsDefault[channelNode].Factor.ToString(CultureInfo.InvariantCulture)),
					CultureInfo.InvariantCulture);

				// Converting the float quotient to decimal keeps about seven significant digits
				// before widening to double; for example, 1/1000 as a float widens directly to
				// 0.0010000000474974513 but becomes exactly 0.001 this way.
				conversionFactor = (double) (decimal) (configuredFactor/UnitConversionFactor);
				if (isTotalChannel)
				{
					TotalSignalFactor = conversionFactor;
				}
				else
				{
					SignalFactor = conversionFactor;
				}

				// Only channels already present are updated, which is what lets a later
				// reconfiguration reach live channels.
				if (Channels != null && Channels.ContainsKey(channelNode))
				{
					Channels[channelNode].UpdateSignalFactor(configuredFactor, conversionFactor);
				}
			}
		}

		/// <summary>
		/// The keys present in commandsData decide which optional symbols exist; each created
		/// symbol is mapped in SymbolsData to its command data so OnSetProperty, OnCommand and
		/// CreateStatusCommands can find the firmware command.
		/// </summary>
		[System.CLSCompliant(false)]
		protected void CreateCommonSymbols(IDictionary<DetectorCommandType, CommandData> commandsData,
										   DetectorParams detectorParams,
										   bool fixedDataCollectionRates)
		{
			if (commandsData.ContainsKey(DetectorCommandType.AutoZero))
			{
				AutozeroCommand = Device.CreateCommand(DetectorConstants.Autozero, CommonResources.GetResource<string>(ResourcesType.HelpId, DetectorConstants.Autozero));
				// The combined flags allow the command from manual control, preflight and sequence
				// runs.
				AutozeroCommand.AuditLevel = (AuditLevel)(AuditLevel.ManualControl | AuditLevel.PreflightControl | AuditLevel.SequenceControl);
				AutozeroCommand.OnCommand += OnCommand;
				SymbolsData[AutozeroCommand] = commandsData[DetectorCommandType.AutoZero];
				// The emulator answers the autozero setter with a default command response.
				EmulatorHelper.Add(SymbolsData[AutozeroCommand].Setter(), m_Emulator.AutoZero);
			}

			#region DataCollectionRate Symbols and Emulators
			if (commandsData.ContainsKey(DetectorCommandType.DataCollectionRate))
			{
				// A fixed set of rates gives a legal-values property; otherwise any value within
				// the ED range is accepted, and the epsilon follows the digit count of whichever
				// type is used.
				if (fixedDataCollectionRates)
				{
					DataCollectionRateProperty = Common.DriverHelper.CreateLegalValuesDoubleProperty(Ddk,
						                                                                     Device,
						                                                                     DetectorConstants.DataCollectionRate,
						                                                                     Properties.HelpId.DataCollectionRate,
						                                                                     detectorParams.DataCollectionRates,
						                                                                     DetectorConstants.s_DefaultDataCollectionRateDigits,
						                                                                     DetectorConstants.DefaultHertz);
					DataCollectionRateEpsilon = SharedHelper.GetEpsilonFromDigits(DetectorConstants.s_DefaultDataCollectionRateDigits);
				}
				else
				{
					ITypeDouble dataCollectionRateType = Ddk.CreateDouble(EDConstants.EDDataCollectionRateMin,
						                                                  EDConstants.EDDataCollectionRateMax,
						                                                  EDConstants.EDDataCollectionRateDigits);
					dataCollectionRateType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitFrequency);

					DataCollectionRateProperty = Device.CreateProperty(DetectorConstants.DataCollectionRate,
						                                               Properties.HelpId.DataCollectionRate,
						                                               dataCollectionRateType);
					DataCollectionRateEpsilon = SharedHelper.GetEpsilonFromDigits(EDConstants.EDDataCollectionRateDigits);
				}

				// The requested rate is writable and checked in preflight, whereas the module rate
				// below is status only.
				DataCollectionRateProperty.AuditLevel = (AuditLevel)
					(AuditLevel.Method | AuditLevel.ManualControl | AuditLevel.PreflightControl | AuditLevel.SequenceControl);
				DataCollectionRateProperty.Writeable = true;
				DataCollectionRateProperty.OnSetProperty += OnSetProperty;
				DataCollectionRateProperty.OnPreflightSetProperty += OnPreflightSetProperty;
				// This also pushes the default rate to channels created before this call, so
				// CreateChannels should run first.
				SetDataCollectionRate(detectorParams.DefaultDataCollectionRate);

				// The module rate is limited to 1.0 to 100.0 Hz with one decimal digit by the
				// static fields further down.
				var moduleDataCollectionRateType = Ddk.CreateDouble(s_DataCollectionRateMin, s_DataCollectionRateMax, s_DataCollectionRateDigits);
				moduleDataCollectionRateType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitFrequency);
				ModuleDataCollectionRateProperty = Device.CreateProperty(DetectorConstants.ModuleDataCollectionRate,
					                                                     Properties.HelpId.ModuleDataCollectionRate,
					                                                     moduleDataCollectionRateType);
				ModuleDataCollectionRateProperty.AuditLevel = (AuditLevel)(AuditLevel.Status | AuditLevel.InitControl);
				// The module rate is only updated here and never written by the user.
				ModuleDataCollectionRateProperty.Update(detectorParams.ModuleDataCollectionRate);
				// The data collection rate command data is attached to the module rate property;
				// writes to the requested rate are handled locally in OnSetProperty instead.
				SymbolsData[ModuleDataCollectionRateProperty] = commandsData[DetectorCommandType.DataCollectionRate];
			}
			#endregion DataCollectionRate Symbols and Emulators

			#region RiseTime Symbols and Emulators
			if (commandsData.ContainsKey(DetectorCommandType.RiseTime))
			{
				var riseTimeType = Ddk.CreateDouble(DetectorConstants.RiseTimeMin, 
													DetectorConstants.RiseTimeMax, 
													DetectorConstants.RiseTimeDigits);
				riseTimeType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitTime);
				RiseTimeProperty = Device.CreateProperty(DetectorConstants.RiseTime, 
													     CommonResources.GetResource<string>(ResourcesType.HelpId, DetectorConstants.RiseTime), 
														 riseTimeType);
				RiseTimeProperty.Writeable = true;
				RiseTimeProperty.AuditLevel = (AuditLevel.Method | AuditLevel.ManualControl | AuditLevel.PreflightControl | AuditLevel.SequenceControl);
				// Starts at the default rise time until a status command or user change updates
				// it.
				RiseTimeProperty.Update(DetectorConstants.RiseTimeDefault);
				RiseTimeProperty.OnSetProperty += OnSetProperty;

				SymbolsData[RiseTimeProperty] = commandsData[DetectorCommandType.RiseTime];
				// Both getter and setter of the rise time command are answered by the emulator
				// field, which starts at 0.5.
				EmulatorHelper.Add(SymbolsData[RiseTimeProperty].CommandInfos, m_Emulator.GetRiseTime, m_Emulator.SetRiseTime);
			}
			#endregion RiseTime Symbols and Emulators

			#region DataPolarity Symbols and Emulators
			if (commandsData.ContainsKey(DetectorCommandType.DataPolarity))
			{
				// Values come from the DataPolarityOptions enum; value 1 is the one that inverts
				// in CheckToInvertValue and triggers autozero in OnSetDataPolarity.
				DataPolarityProperty = Common.DriverHelper.CreateNamedValueIntProperty(Ddk,
																				Device,
																				DetectorConstants.DataPolarity,
																				Properties.HelpId.DataPolarity,
																				typeof(DetectorConstants.DataPolarityOptions));
				DataPolarityProperty.Writeable = true;
				DataPolarityProperty.AuditLevel = (AuditLevel.Method | AuditLevel.ManualControl | AuditLevel.PreflightControl | AuditLevel.SequenceControl);
				DataPolarityProperty.Update(0);
				// Routed to OnSetDataPolarity instead of OnSetProperty so that switching polarity
				// can also send autozero.
				DataPolarityProperty.OnSetProperty += OnSetDataPolarity;

				SymbolsData[DataPolarityProperty] = commandsData[DetectorCommandType.DataPolarity];
				EmulatorHelper.Add(SymbolsData[DataPolarityProperty].CommandInfos, m_Emulator.GetDataPolarity, m_Emulator.SetDataPolarity);
			}
			#endregion DataPolarity Symbols and Emulators

			#region Create common symbols.
			// Holds an empty string when demo mode is off for this detector node; OnAcquisitionOn
			// opens a demo file only for a non-empty name.
			DemoFileNameProperty = Device.CreateProperty(CommonStringId.DemoFileName.ToString(),
				                                         Properties.HelpId.DemoFilename,
				                                         Ddk.CreateString(CommonConstants.DemoFilenameSize));
			DemoFileNameProperty.AuditLevel = (AuditLevel.Method | AuditLevel.Status | AuditLevel.InitControl);
			DemoFileNameProperty.Update(GetDemoFileName());

			// Standard model number property filled from the constructor argument; it has no
			// firmware command data.
			IStringProperty modelNoProperty = Device.CreateStandardProperty(StandardPropertyID.ModelNo, 
																			Ddk.CreateString(CommonConstants.ModelNoSize));
			modelNoProperty.AuditLevel = (AuditLevel.Status | AuditLevel.InitControl);
			modelNoProperty.Update(ModelNo);

			// Read-only; it starts at the fixed id string until a status command reports the
			// module value.
			if (commandsData.ContainsKey(DetectorCommandType.ModelVariant))
			{
				ModelVariantProperty = Device.CreateProperty(CommonStringId.ModelVariant.ToString(),
					                                        Properties.HelpId.IDString,
					                                        Ddk.CreateString(CommonConstants.ModelVariantSize));
				ModelVariantProperty.AuditLevel = (AuditLevel.Status | AuditLevel.InitControl);
				ModelVariantProperty.Writeable = false;
				ModelVariantProperty.Update(CommonConstants.IdString);
				SymbolsData[ModelVariantProperty] = commandsData[DetectorCommandType.ModelVariant];
				EmulatorHelper.Add(SymbolsData[ModelVariantProperty].CommandInfos, m_Emulator.GetModelVariant, m_Emulator.SetModelVariant);
			}

			// Serial number related shared symbol and emulators.
			if (commandsData.ContainsKey(DetectorCommandType.SerialNo))
			{
				// Starts with the simulation text, which stays until a real serial number is read.
				SerialNoProperty = Device.CreateStandardProperty(StandardPropertyID.SerialNo, Ddk.CreateString(32));
				SerialNoProperty.AuditLevel = (AuditLevel.Method | AuditLevel.Status | AuditLevel.InitControl);
				SerialNoProperty.Update(CommonStringId.Simulation.ToString());
				SymbolsData[SerialNoProperty] = commandsData[DetectorCommandType.SerialNo];
				EmulatorHelper.Add(SymbolsData[SerialNoProperty].Getter(), m_Emulator.GetSerialNo);

				// A separate writable property is created only when the serial number command has
				// a setter; both properties share the same command data.
				if (commandsData[DetectorCommandType.SerialNo].Setter() != null)
				{
					SetSerialNoProperty = Common.DriverHelper.CreateSetSerialNumberProperty(Ddk, Device);
					SetSerialNoProperty.OnSetProperty += OnSetProperty;
					SetSerialNoProperty.OnPreflightSetProperty += OnPreflightSetProperty;
					SymbolsData[SetSerialNoProperty] = commandsData[DetectorCommandType.SerialNo];
					EmulatorHelper.Add(SymbolsData[SetSerialNoProperty].Setter(), m_Emulator.SetSerialNo);
				}
			}

			#region FlowRateProperty
			// FlowRate reads and writes through this property, so hiding it makes FlowRate read as
			// 0 and ignore updates.
			if (!HideFlowRateProperty)
			{
				ITypeDouble doubleFlowRate = Ddk.CreateDouble(0, DetectorConstants.FlowRateMax, DetectorConstants.FlowRateDigits);
				doubleFlowRate.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitFlow);
				FlowRateProperty = Device.CreateProperty(DetectorConstants.FlowRate,
														   CommonResources.GetResource<string>(ResourcesType.HelpId, DetectorConstants.FlowRate),
														   doubleFlowRate);
				FlowRateProperty.AuditLevel = (AuditLevel.Status | AuditLevel.InitControl);
				FlowRateProperty.Update(0.0);
			}
			#endregion

			#region PumpDeviceNameProperty
			if (AddPumpDeviceNameProperty)
			{
				PumpDeviceNameProperty = Device.CreateProperty(CommonStringId.PumpDeviceName.ToString(),
					                                             CommonResources.GetResource<string>(ResourcesType.HelpId, CommonStringId.PumpDeviceName.ToString()),
					                                             Ddk.CreateString(CommonConstants.DeviceNameSize));
				PumpDeviceNameProperty.AuditLevel = (AuditLevel.Status | AuditLevel.InitControl);
				// Shows the configured module name rather than anything read from a pump.
				PumpDeviceNameProperty.Update(ConfigManager.ModuleName);
			}
			#endregion

			// Subscribed once per call, so calling CreateCommonSymbols twice would double the
			// preflight handlers.
			Device.OnPreflightBegin += OnPreflightBegin;
			Device.OnPreflightEnd += OnPreflightEnd;
			#endregion //Create common symbols
		}
		
		/// <summary>
		/// Updates the property first and then every channel, so channel rate data follows the
		/// property value.
		/// </summary>
		protected void SetDataCollectionRate(double rate)
		{
			DataCollectionRateProperty.Update(rate);
			foreach (DetectorChannel channel in AllChannels.Values)
			{
				channel.UpdateDataCollectionRateData(rate);
			}
		}
		
		/// <summary>
		/// Reads the data from each channel if not connected.
		/// </summary>
		protected virtual void ReadChannelsData()
		{
			// No upload is requested when there are no channels, no communication, a held
			// communication lock, a USB address that differs from the one recorded at connect, or
			// too little elapsed time. IsTimeToGetData is checked last, so the stopwatch is only
			// reset when all other conditions pass.
			if (Channels.Count == 0 ||
				(Communication == null) ||
				Communication.CommunicationLock != null ||
				!IsEstablishedCommunication ||
				!IsTimeToGetData())
			{
				return;
			}
			
			foreach (ConfigNode channelNode in Channels.Keys)
			{
				// The total channel is skipped only when other channels exist; a detector with
				// just a total channel still reads it.
				if (Channels.Count > 1 && DriverHelper.IsTotalChannel(channelNode))
				{ // Skip the total channel.
					continue;
				}

				// UploadDataCallback uses this field to decide which node the returned data
				// belongs to.
				AcquiringChannelNode = channelNode;
				GetData();
			}
		}

		/// <summary>
		/// Stops the stopwatch to read it, resets it only when the interval has passed, then
		/// restarts it. With 440 ms, a call at 300 ms returns false and keeps counting; a call at
		/// 450 ms returns true and starts again from zero.
		/// </summary>
		private bool IsTimeToGetData()
		{
			lock (m_GetDataLock)
			{
				GetDataStopwatch.Stop();
				bool isTime = GetDataStopwatch.ElapsedMilliseconds > GetDataInterval;
				if (isTime)
				{ // It's time and reset the stopwatch.
					GetDataStopwatch.Reset();
				}
				GetDataStopwatch.Start();
				return isTime;
			}
		}

		/// <summary>
		/// @pre	dataPoints >= 0.
		/// </summary>
		private void LogDataPoints(int dataPoints)
		{
			// Writes only when raw data output has produced a file name on the first channel.
			if (Channels.Count > 0)
			{ // Log used to debug problem.
				if (FirstChannel != null && !string.IsNullOrEmpty(FirstChannel.OutputRawDataFilename))
				{
	                using (StreamWriter file = new StreamWriter(FirstChannel.OutputRawDataFilename, true))
					{
						// Milliseconds per point at the module rate; 100 Hz gives 10 ms.
						double interval = Math.Round(1000 / ModuleDataCollectionRateProperty.Value.GetValueOrDefault(), 4);
						DetectorChannel firstChannel = Channels.Values.FirstOrDefault(value => value.AcquisitionRunning);
						file.WriteLine("++++++++++ NewCycle FW: DCR = {0:F8}, interval = {1:F8} ms, CurrentReadPoints = {2}",
										ModuleDataCollectionRateProperty.Value, interval, dataPoints);
						// Expected points are the time since acquisition on divided by the
						// interval; for example, 2500 ms at 10 ms gives 250, printed next to the
						// count the first running channel actually stored.
						file.WriteLine("FW: ExpectedTotalPoints = {0}, CMStoredPoints = {1}", (int)Math.Round(firstChannel.AcquisitionOnStopwatch.ElapsedMilliseconds / interval), firstChannel.AcquiredDataPoints);

						OutputRawData(file);
					}
				}
			}
		}
		
		/// <summary>
		/// Updates each channel's values.
		/// </summary>
		protected virtual void UpdateChannelsData(bool noMoreData = false)
		{
			// Shares m_UpdateDataLock with FlushBufferCallback and SetOutputRawDataFileName, so
			// channel data, buffer resets and file names never change concurrently.
			lock (m_UpdateDataLock)
			{
				bool updateChannels = true;
				// When channels are synchronized, nothing is pushed until every channel is
				// acquiring, so all channels start from the same data.
				if (NeedToSynchronize)
				{
					updateChannels = Channels.Values.All(channel => channel.AcquisitionRunning);
				}

				if (updateChannels)
				{
					foreach (KeyValuePair<ConfigNode, DetectorChannel> channel in Channels)
					{
						// With noMoreData, each channel is told its data has ended instead of
						// receiving points.
						if (noMoreData)
						{
							channel.Value.Channel.NoMoreData();
						}
						else
						{
							// Requires an entry in DataPoints for every channel key, or the lookup
							// throws.
							channel.Value.UpdateChannelData(DataPoints[channel.Key]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Under synchronization each channel's data is reinitialized; otherwise each channel is
		/// only flagged so it can handle the flushed buffer itself. The byte contents do not affect
		/// either path.
		/// </summary>
		internal void FlushBufferCallback(byte[] bytes)
		{
			lock (m_UpdateDataLock)
			{
				// The channel number is not the channel's setup location. It also could be the detector module
				// TIC or CD channel, ED primary/secondary channels, QD primary/secondary channels, etc.
				foreach (DetectorChannel channel in Channels.Values)
				{
					if (NeedToSynchronize)
					{
						channel.InitData(true);
					}
					else
					{
						channel.BufferFlushed = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Returns an empty name when demo mode is disabled for this detector node.
		/// </summary>
		private string GetDemoFileName()
		{
			if (!ConfigManager.GetDetectorDemoState(DetectorNode))
			{
				return string.Empty;
			}

			return ConfigManager.GetDetectorDemoFile(DetectorNode);
		}
		
		/// <summary>
		/// Must be assigned before ModuleDataCollectionRateCommandInfo is read, since that getter
		/// dereferences it.
		/// </summary>
		public IDictionary<Mivotor.Torrerix.DDK.IC.Common.DetectorCommandType, Communication.CommandData> DetectorBaseCommandsData
		{
			get; set;
		}

		/// <summary>
		/// Set from the first channel node by the ChannelNodes setter and used as the parent for
		/// all configuration lookups.
		/// </summary>
		protected Mivotor.Torrerix.DDK.IC.Common.ConfigNode DetectorNode
		{
			get; set;
		}

		#region Preflight commands
		/// <summary>
		/// A new Preflight object starts each preflight run. In manual runs it is seeded with the
		/// current rate, so an acquisition-on check does not demand that the rate be set again.
		/// </summary>
		protected virtual void OnPreflightBegin(PreflightEventArgs args)
		{
			PreflightData = new Preflight();

			if (args.RunContext.IsManual)
			{
				PreflightData.DataCollectionRate = DataCollectionRateProperty.Value;
				Common.DriverHelper.SetPumpFlowPortPreflightFlow(PumpFlowPortUser, args.RunContext);
			}
		}
		
		protected virtual void OnPreflightSetProperty(SetPropertyEventArgs args)
		{
			if (args.Property == SetSerialNoProperty)
			{
				Common.DriverHelper.PreflightSetSerialNo(Device, args);
			}
			else if (args.Property == DataCollectionRateProperty)
			{
				SetDoublePropertyEventArgs setDouble = args as SetDoublePropertyEventArgs;
				if (setDouble != null)
				{
					// Semantic checks skip the acquisition-running errors but still record the new
					// rate.
					if (!args.RunContext.IsSemanticCheck)
					{
						// A running acquisition, current or preflighted at this retention time,
						// cannot have its rate changed; either case audits the same error.
						if (AcquisitionRunning)
						{
							Device.AuditMessage(AuditLevel.Error, Resources.CantChangeAcquisitionParameters);
						}
						else if (PreflightAcquisitionRunning(args.RetentionTime))
						{
							Device.AuditMessage(AuditLevel.Error, Resources.CantChangeAcquisitionParameters);
						}
					}
					
					// Recorded for every set, so a later PreflightAcquisitionOn sees that a rate
					// was chosen.
					PreflightData.DataCollectionRate = setDouble.NewValue;
				}
			}
		}

		/// <summary>
		/// Runs once per preflight run because of AcquisitionOnChecked, even if several channels
		/// issue acquisition on.
		/// </summary>
		protected void PreflightAcquisitionOn(CommandEventArgs args)
		{
			if (!PreflightData.AcquisitionOnChecked)
			{
				PreflightAcqOn(args);
				// An acquisition on without a known data collection rate is a preflight error.
				if (!PreflightData.DataCollectionRate.HasValue)
				{
					Device.AuditMessage(AuditLevel.Error, Properties.Resources.MustSetDCRBeforeAcqOn);
				}

				PreflightData.AcquisitionOnChecked = true;
			}
		}

		protected virtual void PreflightAcqOn(CommandEventArgs args)
		{}

		protected bool PreflightAcquisitionRunning(RetentionTime retentionTime)
		{
			// True if any channel is acquiring now or is preflighted to be acquiring at the given
			// retention time.
			return AllChannels.Count > 0 && AllChannels.Values.Any(channel => channel.AcquisitionRunning || channel.PreflightAcquisitionRunning(retentionTime));
		}

		protected bool PreflightPumpOn(IRunContext runContext)
		{
			return DriverHelper.PreflightPumpOn(runContext);
		}
		
		/// <summary>
		/// Checks for various invalid combinations of preflight settings.
		/// </summary>
		protected virtual void OnPreflightEnd(PreflightEventArgs args)
		{
			//
			// Ensure all channels share the same acquisition ON time and same acquisition OFF time.
			//
			RetentionTime commonAcqOnTime = null;
			RetentionTime commonAcqOffTime = null;
			// The first non-null acquisition time becomes the reference, and any later channel
			// with a different time audits an error.
			foreach (DetectorChannel channel in AllChannels.Values)
			{
				CheckSameAcqTime(ref commonAcqOnTime, channel.PreflightAcqOnTime, Resources.AcquisitionOnNotSameTime);
				CheckSameAcqTime(ref commonAcqOffTime, channel.PreflightAcqOffTime, Resources.AcquisitionOffNotSameTime);
			}
		}

	    protected void OnBatchPreflightEnd(BatchPreflightEventArgs args)
	    {
	        // Batch checks run only when a pump flow port user exists.
	        if (PumpFlowPortUser != null)
		    {
                foreach (var item in args.BatchPreflight.Entries)
                {
                    if (item != null && item.RunContext != null && item.RunContext.CustomData != null)
                    {
                        PreflightSharedParametersV2 preflightSharedParametersV2 = item.RunContext.CustomData as PreflightSharedParametersV2;
                        // Only entries whose shared parameters carry a cell control for this
                        // detector node are checked here.
                        if (preflightSharedParametersV2 != null && preflightSharedParametersV2.CellControls.ContainsKey(DetectorNode))
                        {
                            var cell = preflightSharedParametersV2.CellControls[DetectorNode];
                            if (cell != CommonConstants.Off)
                            {
                                // Flow is nullable, so an unknown flow does not count as zero;
                                // only a known zero flow with the cell not off is an error.
                                if (preflightSharedParametersV2.Flow == 0 && preflightSharedParametersV2.Flow != null)
                                {
                                    Device.AuditMessage(AuditLevel.Error, Properties.Resources.CantTurnOnCell);
                                }
                            }
                        }

                        var preflightCellControl = Common.DriverHelper.GetPreflightCellControl(item.RunContext, DetectorNode);
                        // With an external pump and a positive cell control, a known non-zero flow
                        // passes; a zero or unknown flow audits the error.
                        if (preflightSharedParametersV2 != null && ExternalPump && preflightCellControl != null && preflightCellControl > 0)
                        {
                            if (preflightSharedParametersV2.Flow != 0 && preflightSharedParametersV2.Flow != null)
                            {
                                continue;
                            }
                            Device.AuditMessage(AuditLevel.Error, Properties.Resources.CantTurnOnCell);
                        }
                    }
                }
		    }
	    }

		#endregion Preflight commands

		/// <summary>
		/// Tracks a running reference time. Nulls are ignored, a differing time audits
		/// errorMessageId, and the reference then moves to the new time. Times 1.0, 1.0, 2.0 give
		/// one error; 1.0, 2.0, 1.0 give two.
		/// </summary>
		void CheckSameAcqTime(ref RetentionTime checkedTime, RetentionTime acqTime, string errorMessageId)
		{
			if (null != acqTime)
			{
				if (null != checkedTime)
				{
					if (acqTime != checkedTime)
					{
						Device.AuditMessage(AuditLevel.Error, errorMessageId);
					}
				}

				checkedTime = acqTime;
			}
		}
		
		protected virtual void OnSetProperty(SetPropertyEventArgs args)
		{
			IFirmwareCommand data;
			// A property-change command takes priority and is queued before any other handling.
			bool isPropertyChange = TryGetPropertyChangeCommand(args, out data);

			if (isPropertyChange)
			{ // Handled base on the property change type.
				DriverHelper.AddCommand(Communication, data);
				return;
			}

			try
			{
    			// The requested rate is handled locally: it is updated and spread to the channels
    			// without its own firmware command.
    			if (DataCollectionRateProperty == args.Property && DataCollectionRateProperty.Value != null)
    			{
					DriverHelper.SimplyUpdatePropertyV2(args);
					SetDataCollectionRate(DataCollectionRateProperty.Value.Value);
    			}
    			else if (SymbolsData.ContainsKey(args.Property))
    			{
    				// Any other property with command data is sent with the event arguments.
    				DriverHelper.AddCommand(Communication, SymbolsData[args.Property], args);
    			}
			}
			catch (CommunicationException comException)
			{
				// Communication failures inside the try block become failure audits instead of
				// exceptions; the property-change path above is outside this block.
				Device.AuditMessage(AuditLevel.Failure, comException.Message);
			}
		}
		
		protected virtual void OnSetDataPolarity(SetPropertyEventArgs args)
		{
			IProperty prop = args.Property;
			// Only acts when polarity has command data with a setter.
			if (prop == DataPolarityProperty && SymbolsData.ContainsKey(prop) && SymbolsData[prop].Setter() != null)
			{
				DriverHelper.AddCommand(Communication, SymbolsData[prop], args);
				short dataPolarity = (short) DriverHelper.GetNewValueV2<int>(args);
				// Switching polarity to 1 also queues an autozero when that command exists.
				if (dataPolarity == 1 &&
					AutozeroCommand != null &&
					SymbolsData.ContainsKey(AutozeroCommand))
				{
					DriverHelper.AddCommand(Communication, SymbolsData[AutozeroCommand].Setter());
				}
			}
		}
		
		protected virtual void OnCommand(CommandEventArgs args)
		{
			// Commands without command data, such as any added by derived classes elsewhere, are
			// ignored here.
			if (SymbolsData.ContainsKey(args.Command))
			{
				DriverHelper.AddCommand(Communication, SymbolsData[args.Command].Setter());
			}
		}

		/// <summary>
		/// This class's status commands come before the base class ones in the returned list.
		/// </summary>
		protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
		{
			var commands = new List<IFirmwareCommand>();
			AddStatusCommand(commands, RiseTimeProperty);
			AddStatusCommand(commands, DataPolarityProperty);
			AddStatusCommand(commands, ModelVariantProperty);

			commands.AddRange(base.CreateStatusCommands());
			return commands;
		}

		protected void AddStatusCommand(List<IFirmwareCommand> commands, IProperty property)
		{
			DriverHelper.AddStatusCommand(Device, commands, SymbolsData, property);
		}

		/// <summary>
		/// Maps a channel node to its parent detector node; any node not listed falls back to CD.
		/// </summary>
		private ConfigNode GetDetectorNode(ConfigNode channelNode)
		{
			ConfigNode detectorNode = ConfigNode.CD;
			switch (channelNode)
			{
				case ConfigNode.CD1Main:
				case ConfigNode.CD1Total:
					detectorNode = ConfigNode.CD;
					break;

				case ConfigNode.CD2Main:
				case ConfigNode.CD2Total:
					detectorNode = ConfigNode.CD2;
					break;

				case ConfigNode.ED1DCAmpMain:
				case ConfigNode.ED1DCAmpTotal:
				case ConfigNode.ED1IntAmpMain:
				case ConfigNode.ED1IntAmpTotal:
					detectorNode = ConfigNode.ED;
					break;

				case ConfigNode.ED2DCAmpMain:
				case ConfigNode.ED2DCAmpTotal:
				case ConfigNode.ED2IntAmpMain:
				case ConfigNode.ED2IntAmpTotal:
					detectorNode = ConfigNode.ED2;
					break;

				case ConfigNode.QD1Main:
				case ConfigNode.QD1Total:
					detectorNode = ConfigNode.QD;
					break;
			}

			return detectorNode;
		}
		#endregion Virtual Methods

		#region Public/Protected Methods

		/// <summary>
		/// Sends the command to get the data.
		/// </summary>
		protected virtual void GetData()
		{
			// Queues the upload command with no parameter; the response arrives later in
			// UploadDataCallback.
			if (Communication != null)
			{
                Communication.QueueCmd(FirmwareCommand.CreateCommand(UploadDataCommand, null));
			}
		}

		/// <summary>
		/// This callback is invoked after we acquire data from the instrument.
		/// </summary>
		/// <remarks>
		/// It log some information, then call ProcessData to process the data on each channel.
		/// Then if we need to save diagnostic data, save them.
		/// </remarks>
		internal virtual void UploadDataCallback(byte[] data)
		{
            // The derived ReadData decides how many points the response holds; zero or less ends
            // the callback with no further work.
            int totalPoints = ReadData(data);

			if (totalPoints > 0)
			{
				LogDataPoints(totalPoints);

				ProcessData(AcquiringChannelNode);
            
				#region Save demo data.
				if (m_DemoWriter != null)
				{
					// Total channel data is never written to the demo file.
					if (!DriverHelper.IsTotalChannel(AcquiringChannelNode))
					{
						SaveDemoData(m_DemoWriter);
					}
				}
				#endregion Save demo data.
			}
		}

		/// <summary>
		/// Set the channel's filter data base on the sequence number and value changed symbol.
		/// </summary>
		protected virtual void SetDetectorFilterData(CommandEventArgs args)
		{
            // Requires both rates to be known and the requested rate to be non-zero, which keeps
            // FilterStep from dividing by zero or null.
            if (ValidDataCollectionRates)
            {
                // Finds the channel whose device sent the acquisition-on command.
                DetectorChannel channel = Channels.Values.FirstOrDefault(value => value.Channel == args.Command.Device);
                if (channel != null)
                {
                    // An averaging filter is used when the channel's Average property is on,
                    // otherwise downsampling, both with the step from FilterStep.
                    channel.DetectorFilter.SetFilterData(
                        channel.Channel.AverageProperty.Value == CommonConstants.On
                        ? FilterType.AverageFilter
                        : FilterType.DownsamplingFilter, FilterStep);
                }
            }
		}

		/// <summary>
		/// @post	Base class method is called in addition to functionality below.
		/// </summary>
		protected override void OnTimeElapsed(object source, ElapsedEventArgs args)
		{
			bool acquisitionRunning = AcquisitionRunning;
			// A trend marker is written only when the acquisition state changes between ticks.
			if (acquisitionRunning != m_PreviousAcquisitionRunning)
			{
				SetTrendDateTime(acquisitionRunning ? TrendFunction.AcqOn : TrendFunction.AcqOff);
			}
			m_PreviousAcquisitionRunning = acquisitionRunning;

			base.OnTimeElapsed(source, args);

			// Data reading runs on every tick, after the base class tick handling.
			ReadChannelsData();

			// Normal reads the pump flow on this tick; Connect waits until three seconds have
			// passed on ConnectStopwatch. After either read the state returns to None.
			switch (PumpFlowPortGetFlowTime)
			{
				case PumpFlowPortGetFlowTime.Normal:
					DriverHelper.DebugLog(Device, string.Format("OnTimerElapsed threadId = {0}, IsThreadPoolThread = {1}, PumpFlowPortGetFlowTime = {2}",
										  Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.IsThreadPoolThread.ToString(), PumpFlowPortGetFlowTime));
					SetFlowRate(GetFlowRate());
					PumpFlowPortGetFlowTime = PumpFlowPortGetFlowTime.None;
					break;
				case PumpFlowPortGetFlowTime.Connect:
					if (ConnectStopwatch.ElapsedMilliseconds > s_PumpFlowPortGetFlowWaitTime)
					{
						DriverHelper.DebugLog(Device, string.Format("OnTimeElapsed threadId = {0}, IsThreadPoolThread = {1}, PumpFlowPortGetFlowTime = {2}",
											  Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.IsThreadPoolThread.ToString(), PumpFlowPortGetFlowTime));
						SetFlowRate(GetFlowRate());
						PumpFlowPortGetFlowTime = PumpFlowPortGetFlowTime.None;
					}
					break;
			}
		}

		#region Demo Functions
		/// <summary>
		/// Demo files shorter than 6000 bytes are rejected in OpenDemoFileForReading.
		/// </summary>
		private static readonly int m_MinimumDemoFileSize = 6000;
		
		public BinaryReader DemoReader { get { return m_DemoReader; } }

		private void OpenDemoFileForWriting(string path)
		{
			try
			{
				// FileMode.Create replaces any existing file of that name.
				m_DemoFileStream = new FileStream(path, FileMode.Create);
			}
			catch (UnauthorizedAccessException ex)
			{
				string msg = string.Format(CultureInfo.CurrentCulture, Resources.DemoFileOpenWriteErrorFormat, ex.Message);
				Device.AuditMessage(AuditLevel.Warning, msg);
			}

			// The writer exists only when the stream opened, which is what UploadDataCallback
			// checks before saving.
			if (m_DemoFileStream != null)
			{
				m_DemoWriter = new BinaryWriter(m_DemoFileStream);
			}
		}
		
		private void OpenDemoFileForReading(string path)
		{
			try
			{
				m_DemoFileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);

				FileInfo fileInfo = new FileInfo(path);
				// A file that is too small is closed and dropped, so no reader is created.
				if (fileInfo.Length < m_MinimumDemoFileSize)
				{
					string msg = string.Format(CultureInfo.CurrentCulture, Resources.DemoFileTooSmallErrorFormat, path);
					Device.AuditMessage(AuditLevel.Warning, msg);
					m_DemoFileStream.Close();
					m_DemoFileStream = null;
				}
			}
			catch (FileNotFoundException ex)
			{
				string msg = string.Format(CultureInfo.CurrentCulture, Resources.DemoFileOpenReadErrorFormat, ex.Message);
				Device.AuditMessage(AuditLevel.Warning, msg);
			}

			if (m_DemoFileStream != null)
			{
				m_DemoReader = new BinaryReader(m_DemoFileStream);
			}
		}
		#endregion

		protected void OnAcquisitionOn(CommandEventArgs args)
		{
            // The stopwatch restarts so the first upload after acquisition on waits a full
            // GetDataInterval.
            lock (m_GetDataLock)
			{
                GetDataStopwatch.Reset();
                GetDataStopwatch.Start();
            }

			// Synchronization is decided from preflight data before channel preparations run.
			SetNeedToSynchronize();
			
			if (Channels.Count > 0)
			{
				DoTasksBeforeAcquisition(args);
			}
			#region Reset the demo file.
			string newDemoFileName = DemoFileNameProperty.Value;

			// A file is opened only when demo mode gave a name, at least one channel exists and no
			// demo stream is already open.
			if (!string.IsNullOrEmpty(newDemoFileName) && FirstChannel != null)
			{
				if (m_DemoFileStream == null)
				{
					// Outside simulation, live data is recorded to the demo file; in simulation
					// the same file is opened for replay.
					if (!ConfigManager.IsSimulationMode)
					{
						OpenDemoFileForWriting(SharedHelper.GetDemoFileFullName(newDemoFileName));
					}
					else
					{
						OpenDemoFileForReading(SharedHelper.GetDemoFileFullName(newDemoFileName));
						string msg = string.Format(CultureInfo.CurrentCulture, Resources.ReadingFromDemoFile, SharedHelper.GetDemoFileFullName(newDemoFileName));
						Device.AuditMessage(AuditLevel.Info, msg);
					}
				}
			}
			#endregion Reset the demo file.

			#region Reset the raw data filename
			// A new raw data file name is made only when output is enabled and the first channel
			// has no file yet.
			if (FirstChannel != null && FirstChannel.OutputRawDataEnabled && string.IsNullOrEmpty(FirstChannel.OutputRawDataFilename))
			{
				SetOutputRawDataFileName();
			}
			#endregion Reset the raw data filename
		}

		/// <summary>
		/// Synchronization is needed only with more than one channel, all carrying preflight data,
		/// where the first and last channels each have exactly one acquisition-on time and those
		/// times are equal. Two channels both switched on at 0.0 min synchronize; 0.0 and 0.5 do
		/// not.
		/// </summary>
		private void SetNeedToSynchronize()
		{
			NeedToSynchronize = false;
			if (Channels.Count > 1)
			{
				bool foundAll = Channels.Values.All(channel => channel.PreflightData != null);
				if (foundAll)
				{
					NeedToSynchronize = Channels.Values.First().PreflightData.AcqOnRetentionTimes.Count() == 1
						&& Channels.Values.Last().PreflightData.AcqOnRetentionTimes.Count() == 1
						&& (Channels.Values.First().PreflightData.AcqOnRetentionTimes[0]
						== Channels.Values.Last().PreflightData.AcqOnRetentionTimes[0]);
				}
			}
		}
		
		#region Data finished callback (File saving)
		/// <summary>
		/// Closing the writer also closes the underlying stream; each reference is nulled so a
		/// later acquisition can open a new file.
		/// </summary>
		private void CloseDemoFile()
		{
			if (m_DemoWriter != null)
			{
				m_DemoWriter.Close();
				m_DemoWriter = null;
			}

			if (m_DemoReader != null)
			{
				m_DemoReader.Close();
				m_DemoReader = null;
			}

			if (m_DemoFileStream != null)
			{
				m_DemoFileStream.Close();
				m_DemoFileStream = null;
			}
		}
		#endregion Data finished callback (File saving)

		/// <summary>
        /// Do the tasks we need to do before we start acquisition. This method gets called when Acquisition On command
        /// is received.
		/// </summary>
		protected virtual void DoTasksBeforeAcquisition(CommandEventArgs args)
		{
			// By default the only preparation is setting the filter data of the channel that
			// received acquisition on.
			SetDetectorFilterData(args);
		}

		private void SetOutputRawDataFileName()
		{
			// Setup raw data directory.
			string path = s_RawDataPath + "\\" + InstrumentName + "\\";
			// The directory is created only if no file name has been set yet; an invalid path is
			// ignored and the later write will fail.
			if (FirstChannel.OutputRawDataFilename == null && !Directory.Exists(path))
			{
				try
				{
					Directory.CreateDirectory(path);
				}
				catch (ArgumentException)
				{
				}
			}

			// Create new raw data file.
			DateTime currentTime = DateTime.Now;
			// The name is the device name followed by the year, month and day as two digits each,
			// and the time as hh-mm-ss, with a txt extension.
			string filePath = path + String.Format("{0} {1} {2:00}{3:00} {4:00}-{5:00}-{6:00}.txt", Device.Name, currentTime.Year, currentTime.Month, currentTime.Day,
												  currentTime.Hour, currentTime.Minute, currentTime.Second);
			// Every channel gets the same file name under the update lock, so LogDataPoints and
			// channel writes see one consistent target.
			lock (m_UpdateDataLock)
			{
				foreach (DetectorChannel channel in Channels.Values)
				{
					channel.OutputRawDataFilename = filePath;
				}
			}
		}
		
		/// <summary>
		/// Once acquisition is done, close the files.
		/// </summary>
		protected void OnDataFinished(DataFinishedEventArgs args)
		{
			//Cleanup after data collection
			foreach (DetectorChannel channel in Channels.Values)
			{
				// Clearing the names stops LogDataPoints and forces a new file on the next
				// acquisition on.
				channel.OutputRawDataFilename = null;
			}

			// Any data-finished event from any channel closes the demo file and ends
			// synchronization.
			CloseDemoFile();
			NeedToSynchronize = false;
		}

        /// <summary>
        /// Determine if ANY of the channels are running.
        /// </summary>
        public bool AcquisitionRunning
        {
            get
            {
                // True as soon as any one channel is acquiring.
                return (Channels.Count > 0) && Channels.Values.Any(channel => channel.AcquisitionRunning);
            }
        }

		
		/// <summary>
		/// Determines if the detector channel for the given node should be created.
		/// </summary>
		protected virtual bool CanCreateChannel(ConfigNode parentNode, ConfigNode node)
		{
			// A missing Checked value defaults to true, so nodes are enabled unless configured
			// otherwise.
			return Common.DriverHelper.IsTrue(ConfigManager.GetNodeValue(ConfigNode.Detectors, parentNode, node, ConfigNode.Checked, CommonStringId.True.ToString()));
		}

		/// <summary>
		/// Factors the value.
		/// </summary>
		/// <remarks>
		/// It multiplies the value with the given factor and returns as a long type value.
		/// </remarks>
		/// <param name="value">The value to be factorized.</param>
		/// <param name="factor">The factor value.</param>
		/// <returns>The factored value as a long number.</returns>
		protected virtual long GetFactoredValue(float value, double factor)
		{
			// Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
			return (long) Math.Round(value*factor, 0);
		}
		
		public override void DoTasksAfterConnect()
		{
			// This address is what IsEstablishedCommunication compares against, so data reads
			// start only after this call.
			ConnectedUsbAddress = Communication.UsbAddress;
            GetDataStopwatch.Reset();
            GetDataStopwatch.Start();
        }

		/// <summary>
		/// @post	Base method is called in addition to functionality added below.
		/// </summary>
		public override void DoTasksBeforeDisconnect()
		{
			base.DoTasksBeforeDisconnect();

			// Clearing the address makes IsEstablishedCommunication false, which stops
			// ReadChannelsData.
			ConnectedUsbAddress = null;
		}

		protected void CheckToInvertValue(IIntProperty property, ref long value)
		{
			// Negates the value only when the property exists and is 1; for example, 250 becomes
			// -250.
			value = property != null && property.Value == 1 ? (-1*value) : value;
		}
		
		private void OnFlowRateChanged(float newFlowRate)
		{
			SetFlowRate(newFlowRate);
		}
		
		private void OnPumpModeChanged(PumpMode newMode)
		{
			// Properties are switched off only on a change into Off (flow zero) or Prime, so a repeated
			// mode does not audit again.
			if (PumpMode != newMode)
			{
				if (newMode == PumpMode.Off)
				{
					TurnOffProperties(Resources.ReasonFlow0);
				}
				else if (newMode == PumpMode.Prime)
				{
					TurnOffProperties(Resources.ReasonPumpPriming);
				}
			}

			// The mode is stored even when unchanged, so the comparison above always sees the last
			// reported mode.
			PumpMode = newMode;
		}
		#endregion Public/Protected Methods

		#region PumpInterface
		public void InitPumpFlowPortUser()
		{
			// Does nothing if a port user already exists; the helper may also return null, which
			// leaves the flow handlers unwired.
			if (PumpFlowPortUser == null)
			{
				PumpFlowPortUser = PumpFlowPortUserHelper.InitPumpFlowPortUser(Ddk, CommunicationProvider as IPortUsingDriver, PumpFlowPortLink);
                if (PumpFlowPortUser != null)
				{
					try
					{
						Trace.WriteLine("kkk Connect1()");
                        PumpFlowPortInfo = new PumpFlowPortInfo(PumpFlowPortUser.IsVirtualMode(), 1);
						PumpFlowPortUser.OnPumpMessage += OnPumpMessage;
						PumpFlowPortUser.OnSetFlowRate += OnSetFlowRate;
						PumpFlowPortUser.PreflightOnSetFlowRate += PreflightOnSetFlowRate;
						DriverHelper.DebugLog(Device, string.Format("DetectorBase.InitPumpFlowPortUser threadId = {0}, IsThreadPoolThread = {1}",
											  Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.IsThreadPoolThread.ToString()));
						// Connect makes OnTimeElapsed read the flow once three seconds have passed
						// on ConnectStopwatch.
						PumpFlowPortGetFlowTime = PumpFlowPortGetFlowTime.Connect;
						ConnectStopwatch = Stopwatch.StartNew();
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex.Message);
						// Any failure while wiring the port user is rethrown as
						// InvalidOperationException with a resource message; PumpFlowPortUser
						// stays assigned.
						throw new InvalidOperationException(Resources.PumpFlowPortNotAvailable);
					}
				}
			}
		}

		public void RevokePumpFlowPortUser()
		{
			// Resetting FlowRate updates the visible flow property to 0 before the port user is
			// released.
			FlowRate = 0;
			PumpFlowPortInfo = null;

			PumpFlowPortUser.OnPumpMessage -= OnPumpMessage;
			PumpFlowPortUser.OnSetFlowRate -= OnSetFlowRate;
			PumpFlowPortUser.PreflightOnSetFlowRate -= PreflightOnSetFlowRate;
			PumpFlowPortUser = null;
		}
		
		protected float GetFlowRate()
		{
			if (PumpFlowPortUser != null)
			{
				try
				{
					return PumpFlowPortUser.GetFlowRate();
				}
				catch (Exception ex)
				{ // Audit the error that getting the flow rate fails.
					Device.AuditMessage(AuditLevel.Failure, ex.Message);
				}
			}

			// float.MinValue marks that no flow could be read; callers in this class pass it on to
			// SetFlowRate, which stores it like any non-zero flow.
			return float.MinValue;
		}

		/// <summary>
		/// Handler for OnPumpMessage for PumpFlowPort.
		/// </summary>
		/// <pre>
		/// port and e are not null.
		/// </pre>
		protected virtual void OnPumpMessage(IPort port, int pumpMessage)
		{
			DriverHelper.DebugLog(Device, string.Format("OnPumpMessage = {0}, threadId = {1}, IsThreadPoolThread = {2}",
								  pumpMessage, Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.IsThreadPoolThread));
			// Start moves to Connect and new flow or leak messages move to Normal, so flow is read
			// on a later tick. Disconnect, error, zero flow and prime turn properties off with a
			// matching reason, and other messages are ignored.
			switch ((PumpFlowPort_MessageEN) pumpMessage)
			{
				case PumpFlowPort_MessageEN.eStart: // On or Standby
					PumpFlowPortGetFlowTime = PumpFlowPortGetFlowTime.Connect;
					break;
				case PumpFlowPort_MessageEN.eNewFlow:
				case PumpFlowPort_MessageEN.eLeaks:
					PumpFlowPortGetFlowTime = PumpFlowPortGetFlowTime.Normal;
					break;
				case PumpFlowPort_MessageEN.eDisconnect:
					TurnOffProperties(Resources.ReasonDisconnect);
					break;
				case PumpFlowPort_MessageEN.eError:
					TurnOffProperties(Resources.ReasonPumpError);
					break;
				case PumpFlowPort_MessageEN.eFlow0:
					TurnOffProperties(Resources.ReasonFlow0);
					break;
				case PumpFlowPort_MessageEN.ePrime:
					TurnOffProperties(Resources.ReasonPumpPriming);
					break;
			}
		}
		
		/// <summary>
		/// Handler for PortEventHandler OnSetFlowRate.
		/// </summary>
		/// <pre>
		/// port and flowRate are not null.
		/// </pre>
		protected virtual void OnSetFlowRate(IPort port, float flowRate)
		{
			SetFlowRate(flowRate);
		}

		/// <summary>
		/// Hook for derived detectors to switch off flow-dependent properties; reason is a resource
		/// text describing why.
		/// </summary>
		protected virtual void TurnOffProperties(string reason)
		{
			// Override in derived if necessary.
		}

		protected virtual void SetFlowRate(float flowRate)
		{
			// A zero flow, within FlowPrecision, turns properties off only during the Connect
			// phase or when it differs from the stored flow. A drop from 1.0 to 0 turns them off,
			// while a repeated 0 in the None state does not.
			if (SharedHelper.Compare(flowRate, 0, PumpFlowPortUserHelper.FlowPrecision) == 0)
			{
				if ((PumpFlowPortGetFlowTime == PumpFlowPortGetFlowTime.Connect) || 
					SharedHelper.Compare(flowRate, FlowRate, PumpFlowPortUserHelper.FlowPrecision) != 0)
				{
					TurnOffProperties(Resources.ReasonFlow0);
				}
			}

			DriverHelper.DebugLog(Device, string.Format("SetFlowRate flow = {0}", flowRate));

			// Stored after the check, so the comparison above always uses the previous flow.
			FlowRate = flowRate;
		}

		/// <summary>
		/// Handler for PortEventHandler PreflightOnSetFlowRate.
		/// </summary>
		/// <pre>
		/// port and flowRate are not null.
		/// </pre>
		protected virtual void PreflightOnSetFlowRate(IPort port, IRunContext runContext, float flowRate)
		{
			// Records the preflighted flow for this run context on the port user.
			Common.DriverHelper.SetPumpFlowPortPreflightFlow(PumpFlowPortUser, runContext, flowRate);
		}
	    #endregion PumpInterface

		#region Member Variables
		/// <summary>
		/// Raw debug data lives under the common application data folder, with one subfolder per
		/// instrument added in SetOutputRawDataFileName.
		/// </summary>
		private static readonly string s_RawDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
			@"Mivotor\Chromeleon\Log\DebugPurposeRawData");

		/// <summary>
		/// Registry subkey and value read in CreateChannels to enable raw data output.
		/// </summary>
		private static readonly string s_DDKDetectorSubKey = "DDKDetector";

		private static readonly string s_LogRawDataKeyValue = "LogRawData";

		/// <summary>
		/// Range and digits of the read-only module data collection rate property.
		/// </summary>
		private static readonly double s_DataCollectionRateMin = 1.0;
		private static readonly double s_DataCollectionRateMax = 100.0;
		private static readonly int s_DataCollectionRateDigits = 1;

		/// <summary>
		/// Milliseconds OnTimeElapsed waits in the Connect state before reading the pump flow.
		/// </summary>
		private static readonly int s_PumpFlowPortGetFlowWaitTime = 3000; // wait three seconds before getting flow from pump.
		#endregion Member Variables

		#region Properties
		protected PumpFlowPortInfo PumpFlowPortInfo
		{
			get; set;
		}

		public IPumpFlowPort_User PumpFlowPortUser
		{
			get; set;
		}

		public IPumpFlowV2 PumpFlow
		{
			get
			{
				return m_PumpFlow;
			}

			set
			{
				// Assigning the same instance does nothing; otherwise the handlers move from the
				// old pump to the new one, and null only unsubscribes.
				if (m_PumpFlow != value)
				{
					if (m_PumpFlow != null)
					{
						m_PumpFlow.FlowRateChange -= OnFlowRateChanged;
						m_PumpFlow.PumpModeChange -= OnPumpModeChanged;
					}

					m_PumpFlow = value;
					if (m_PumpFlow != null)
					{
						m_PumpFlow.FlowRateChange += OnFlowRateChanged;
						m_PumpFlow.PumpModeChange += OnPumpModeChanged;
					}
				}
			}
		}

		protected IDDK Ddk
		{
			get; private set;
		}
		
		private string ModelNo { get; set; }
		
		public IDevice Device // device interface
		{
			get; set;
		}

        public IFirmwareCommandInfo ModuleDataCollectionRateCommandInfo
        {
            get 
            {
                // Returns null when no data collection rate command exists.
                return DetectorBaseCommandsData.ContainsKey(DetectorCommandType.DataCollectionRate) ? DetectorBaseCommandsData[DetectorCommandType.DataCollectionRate].Getter() : null;
            }
        }

		public AnalogOut AnalogOut
		{
			get; set;
		}

		public DetectorChannelData DetectorChannelData
		{
			get; set;
		}

		/// <summary>
		/// Gets the channel node and DetectorChannel dictionary.
		/// </summary>
		public IDictionary<ConfigNode, DetectorChannel> Channels
		{
			// Same dictionary as AllChannels; derived classes can override AllChannels to expose a
			// different set.
			get { return m_Channels; }
		}

		/// <summary>
		/// Gets the channel node and DetectorChannel dictionary.
		/// </summary>
        public virtual IDictionary<ConfigNode, DetectorChannel> AllChannels
		{
			get { return m_Channels; }
		}
		
		protected DetectorChannel FirstChannel
		{
			get; set;
		}

        protected IFirmwareCommandInfo UploadDataCommand { get; set; }
		protected ConfigNode SignalNode { get; set; }  // channel node of TIC or CD
		protected ConfigNode TotalSignalNode { get; set; }  // channel node of PV/SV total signal
		protected ConfigNode AcquiringChannelNode { get; set; }
		protected double SignalFactor
		{
			get; set;
		}

		protected double TotalSignalFactor
		{
			get; set;
		}

		protected double DataCollectionRateEpsilon
		{
			get { return m_DataCollectionRateEpsilon; }
			set { m_DataCollectionRateEpsilon = value; }
		}

		protected bool ValidDataCollectionRates
		{
			// True only when both rates are known and the requested rate is non-zero.
			get { return ModuleDataCollectionRateProperty != null && ModuleDataCollectionRateProperty.Value != null && DataCollectionRateProperty != null && DataCollectionRateProperty.Value != null && DataCollectionRateProperty.Value != 0.0; }
		}

		protected int FilterStep
		{
			get 
			{
				// The step is the module rate divided by the requested rate, rounded; 100 / 10
				// gives 10, and 100 / 30 gives 3.
				double? filterStep = ModuleDataCollectionRateProperty.Value/DataCollectionRateProperty.Value;
				return (int) Math.Round(filterStep.Value);
			}
		}

		protected string InstrumentName
		{
			get; private set;
		}
		
		protected int GetDataInterval
		{
			get { return m_GetDataInterval; }
			set { m_GetDataInterval = value; }
		}

		private Stopwatch GetDataStopwatch
		{
			get; set;
		}

		private bool NeedToSynchronize
		{
			get; set;
		}

		private Preflight PreflightData
		{
			get; set;
		}

		protected IDictionary<ConfigNode, long[]> DataPoints
		{
			get
			{
				// Created on first access, so derived classes can fill it without setup.
				if (m_DataPoints == null)
				{
					m_DataPoints = new Dictionary<ConfigNode, long[]>();
				}

				return m_DataPoints;
			}
		}
		
		protected ConfigManager ConfigManager
		{
			get; set;
		}
		
		protected List<ISymbolGroup> SymbolGroups
		{
			get
			{
				return m_SymbolGroups;
			}
		}
		
		private IEnumerable<ConfigNode> ChannelNodes
		{
			get 
			{
				return m_ChannelNodes; 
			}
			set
			{
				// Null or empty input is ignored, leaving any earlier nodes and DetectorNode in
				// place.
				bool isChannelNodesSet = (value != null && value.Any());
				if (isChannelNodesSet)
				{
					m_ChannelNodes = value;
					DetectorNode = GetDetectorNode(value.First());
				}
			}
		}

		private string ConnectedUsbAddress { get; set; }

		protected bool IsEstablishedCommunication
		{
			get
			{
				// The comparison ignores case; a cleared ConnectedUsbAddress matches only when the
				// communication address is also null.
				return String.Equals(ConnectedUsbAddress, Communication.UsbAddress, 
					StringComparison.OrdinalIgnoreCase);
			}
		}

		protected IDoubleProperty ModuleDataCollectionRateProperty
		{
			get; set;
		}

		protected IDoubleProperty DataCollectionRateProperty
		{
			get; set;
		}

		protected IIntProperty DataPolarityProperty
		{
			get; private set;
		}

		protected IStringProperty PumpDeviceNameProperty
		{
			get; set;
		}

		public bool AddPumpDeviceNameProperty
		{
			get; set;
		}

		protected IDoubleProperty FlowRateProperty
		{
			get; set;
		}

		protected float FlowRate
		{
			get
			{
			    // Reads as 0 when the property is hidden or has no value yet.
			    return FlowRateProperty == null ? 0 : (float) FlowRateProperty.Value.GetValueOrDefault();
			}
			set
			{
				// Without a flow rate property the value is dropped.
				if (FlowRateProperty != null)
				{
					FlowRateProperty.Update(value);
				}
			}
		}

		private PumpFlowPortGetFlowTime PumpFlowPortGetFlowTime
		{
			get; set;
		}

		private Stopwatch ConnectStopwatch
		{
			get; set;
		}

		protected PumpMode PumpMode
		{
			get; set;
		}

		public bool VirtualPump
		{
			get; set;
		}

		public bool ExternalPump
		{
			get; set;
		}

		/// <summary>
		/// @pre	GetDetectorNode() returns a non-None node.
		/// </summary>
		protected virtual string PumpFlowPortLink
		{
			get
			{
				// Falls back to the no-link string when no pump link is configured for this
				// detector node.
				return
				    ConfigManager.GetNodeValue(ConfigNode.Detectors, DetectorNode, ConfigNode.PumpFlowPortLink,
				                               ConfigNode.Name, SharedHelper.GetNoLinkString());
			}
		}

        public bool HideFlowRateProperty
        {
            get;
            set;
        }

		private IDoubleProperty RiseTimeProperty
		{
			get; set;
		}

		private IStringProperty DemoFileNameProperty
		{
			get; set;
		}

		public IStringProperty SerialNoProperty
		{
			get; private set;
		}

		public IStringProperty SetSerialNoProperty
		{
			get; set;
		}

		private IStringProperty ModelVariantProperty
		{
			get; set;
		}
		
		private ICommand AutozeroCommand
		{
			get; set;
		}

        #endregion Properties

        /// <summary>
        /// Keeps simulated firmware state for rise time, polarity, serial number and model variant;
        /// getters answer with the stored field and setters overwrite it from the request.
        /// </summary>
        private class Emulator
		{
			#region Private fields
			/// <summary>
			/// Initial simulated rise time returned until a set command changes it.
			/// </summary>
			private float m_RiseTime = 0.5f;
			private short m_DataPolarity;
			/// <summary>
			/// Simulated serial number and variant start at fixed firmware strings.
			/// </summary>
			private FirmwareString m_SerialNo = FirmwareString.SimulationFirmwareString;
			private FirmwareString m_ModuleVariant = new FirmwareString(CommonConstants.IdString);
			#endregion Private fields

			#region Emulator methods
			public byte[] AutoZero(byte[] data)
			{
				// Autozero has no state, so only a default acknowledgement is produced.
				return CommunicationHelper.DefaultCommandResponse(data);
			}

			public byte[] GetRiseTime(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_RiseTime);
			}

			public byte[] GetDataPolarity(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_DataPolarity);
			}

			public byte[] SetDataPolarity(byte[] data)
			{
				// Setters pass the field by ref so the request value replaces the simulated state.
				return CommunicationHelper.DefaultSetResponse(data, ref m_DataPolarity);
			}

			public byte[] SetRiseTime(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse(data, ref m_RiseTime);
			}

			public byte[] GetModelVariant(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_ModuleVariant);
			}
			
			public byte[] SetModelVariant(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse(data, ref m_ModuleVariant);
			}

			public byte[] GetSerialNo(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_SerialNo);
			}
			
			public byte[] SetSerialNo(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse(data, ref m_SerialNo);
			}
			#endregion Emulator methods
		}

		#region Preflight data
		/// <summary>
		/// Per-run preflight state, recreated in OnPreflightBegin; the rate stays null until a
		/// manual run or a set of the rate provides one.
		/// </summary>
		class Preflight
		{
			public double? DataCollectionRate
			{
				get; set;
			}

			/// <summary>
			/// Marks that the acquisition-on checks already ran in this preflight run.
			/// </summary>
			public bool AcquisitionOnChecked
			{
				get; set;
			}
		}
		#endregion Preflight data
	}
}
