/*
 * Models one pump instrument as a timer-driven symbol group. Create builds the device, its
 * commands, properties and optional sub-groups from the configuration, and wires the DDK preflight
 * and broadcast events. Once connected, every timer tick tracks acquisition transitions,
 * hardware-option and consumable changes, user-data status and queue state, then queues firmware
 * commands through Communication. Consumable approval, RFID scan state, the communication lock and
 * user-data status are shared between the tick and the preflight handlers, which abort runs
 * accordingly. A nested emulator answers the same firmware commands when no instrument is
 * attached.
 */
namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    using CmHelpers;
    using Mivotor.Torrerix.DDK.IC.Common;
    using Mivotor.Torrerix.DDK.IC.Common.Communication;
    using Mivotor.Torrerix.DDK.IC.CommonV2;
    using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
    using Mivotor.Torrerix.DDK.IC.ICS4500Config;
    using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
    using Mivotor.Torrerix.Symbols;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Threading;
    using System.Timers;
    using DriverHelper = Mivotor.Torrerix.DDK.IC.Common.DriverHelper;
    using DriverV2Helper = Mivotor.Torrerix.DDK.IC.CommonV2.DriverHelper;

    /// <summary>
    /// Represents the ICS-4500 device.
    /// </summary>
    internal class ICS4500Device : ConnectableTimerSymbolGroup, IPumpFlowV2, IErrorContext, IHardwareOptions
    {
        #region Fields

        /// <summary>
        /// Shown as the default boot block ID property value and also returned by the emulator for
        /// the boot block ID string request.
        /// </summary>
        private static readonly string s_BootBlockId = "Integrion";
        /// <summary>
        /// Source text for the emulator's RFID module version response; the RFID module serial
        /// number string below plays the same role.
        /// </summary>
        private static readonly string s_RfModVer = "";
        private static readonly string s_RfModSerNo = "";
        /// <summary>
        /// Symbol names for the approval flag and its two commands; they are passed to
        /// CreateProperty and CreateCommand in Create.
        /// </summary>
        private static readonly string s_ConsumablesApproved = "ConsumablesApproved";
        private static readonly string s_ApproveConsumables = "ApproveConsumables";
        private static readonly string s_DisapproveConsumables = "DisapproveConsumables";
        private static readonly string s_SaveUserData = "SaveUserData";
        /// <summary>
        /// Argument sent with the save-user-data firmware command in SendSaveUserDataCommand.
        /// </summary>
        private static readonly Int16 s_SaveUserDataParameter = 1;
        private static readonly string s_UserDataStatus = "UserDataStatus";
        private static readonly string s_MemoryAccess = "MemoryAccess";
        private static readonly string s_StartMeasurements = "StartMeasurements";
        /// <summary>
        /// Delay in milliseconds, measured by m_Stopwatch from the AcquisitionOn broadcast, after
        /// which the timer tick sends the start-measurements command once.
        /// </summary>
        private static readonly int s_StartMeasurementTime = 30000;
        private static readonly Int16 s_StartMeasurementsParameter = 1;
        private static readonly IList<string> s_ByPassConsumablesCheckCommands = new List<string> {"Connect", "Disconnect", "Connected", "Disconnected", s_ConsumablesApproved, s_ApproveConsumables};
        /// <summary>
        /// Restarted on AcquisitionOn and stopped and restarted on every tick, so its elapsed time
        /// keeps growing across ticks until it is reset after start-measurements has been sent.
        /// </summary>
        private Stopwatch m_Stopwatch = new Stopwatch();

        /// <summary>
        /// One emulator instance per device; its methods are registered with EmulatorHelper in
        /// Create and CreateStandardSymbols, so its fields hold the simulated firmware state
        /// between requests.
        /// </summary>
        private readonly Emulator m_Emulator = new Emulator();

        /// <summary>
        /// Armed by the AcquisitionOn broadcast and cleared by the timer tick when it sends the
        /// delayed start-measurements command, so each AcquisitionOn yields at most one send.
        /// </summary>
        private bool m_StartMeasurements;
        private ICS4500Driver m_Driver;
        private IDDK m_Ddk;
        private OutputStateGroup m_OutputStateGroup;
        /// <summary>
        /// Last mode written through ModuleOperatingMode; the setter compares against it to detect
        /// transitions into or out of Init.
        /// </summary>
        private short m_PreviousOperatingMode;
        internal PressureGroup m_PressureGroup;
        internal PumpFlowGroup m_FlowGroup;
        /// <summary>
        /// True from a SequenceStart or AbortSequence broadcast until SequenceEnd or OnSequenceEnd;
        /// IsDeviceIdle reads it.
        /// </summary>
        private bool m_SequenceRunning;
        /// <summary>
        /// Acquisition state seen on the previous tick. OnTimeElapsed uses it to detect the
        /// on-to-off edge, and the save-user-data preflight uses it to block manual saves during
        /// acquisition.
        /// </summary>
        private bool m_PreviousAcquisitionRunning;
        /// <summary>
        /// Updated asynchronously from the queue start-time reply; while true, OnBatchPreflightEnd
        /// skips the consumable and RFID checks.
        /// </summary>
        private bool m_IsQueueRunning;
        private IStringProperty m_ModelNumberProperty;
        private InputStateGroup m_InputStateGroup;
        private IIntProperty m_OperatingModeProperty;
        private IIntProperty m_UserDataStatusProperty;
        private IIntProperty m_ReadyProperty;
        /// <summary>
        /// Decodes firmware error buffers returned by the error status command against the device
        /// error table and reports them back through the IErrorContext methods below.
        /// </summary>
        private readonly AsciiErrorManager m_ErrorManager;

        /// <summary>
        /// Occurs when [option changed event].
        /// </summary>
        private event EventHandler<OptionChangedEventArgs> m_OptionChangedEventHandler;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ICS4500Device"/> class.
        /// </summary>
        /// <param name="driver">The driver.</param>
        public ICS4500Device(ICS4500Driver driver)
        {
            // CommunicationProvider is set to the driver before Initialize runs.
            this.m_Driver = driver;
            this.CommunicationProvider = driver;
            // The error manager receives this object as its IErrorContext, so decoded errors end
            // up in Audit and Respond.
            this.m_ErrorManager = new AsciiErrorManager(this, ICS4500ErrorTable.Errors, ICS4500ErrorTable.s_AlwaysLogErrorCodes);
            this.Initialize();
            this.TimerInterval = CommonConstantsV2.DefaultTimerInterval;
        }

        #endregion
        #region Properties
        private IIntProperty ConsumablesApprovedProperty { get; set; }

        private ICommand ApproveConsumablesCommand { get; set; }

        private ICommand DisapproveConsumablesCommand { get; set; }

        private ICommand SaveUserDataCommand { get; set; }

        private ICommand StartMeasurementsCommand { get; set; }

        private bool ConsumablesApproved
        {
            get
            {
                // A null property value compares unequal to the True constant, so an unset
                // property reads as not approved.
                return this.ConsumablesApprovedProperty.Value == (int)CommonConstants.FalseTrueState.True;
            }

            set
            {
                // Writes the named-value int form of the flag, so the audited symbol and this bool
                // always agree.
                this.ConsumablesApprovedProperty.Update((value ? (int)CommonConstants.FalseTrueState.True : (int)CommonConstants.FalseTrueState.False));
            }
        }

        internal IStringProperty FirmwareVersionProperty { get; private set; }

        internal IStringProperty SerialNumberProperty { get; private set; }

        /// <summary>
        /// Gets or sets the pump device name symbol.
        /// </summary>
        /// <value>The pump device name symbol.</value>
        internal IStringProperty m_PumpDeviceNameProperty { get; private set; }
        private IStringProperty m_SetSerialNoProperty { get; set; }

        /// <summary>
        /// Gets or sets the RFID group.
        /// </summary>
        /// <value>The RFID group.</value>
        private Rfid Rfid { get; set; }

        /// <summary>
        /// Gets or sets the RFID module version.
        /// </summary>
        /// <value>The RFID module version.</value>
        [GetStatus(Commands.s_RfModVerId, "Rfid module version", 32)]
        public IStringProperty RfModVerProperty { get; private set; }

        /// <summary>
        /// Gets or sets the RFID module serial number.
        /// </summary>
        /// <value>The RFID module serial number.</value>
        [GetStatus(Commands.s_RfModSerNoId, "Rfid module serial number", 32)]
        public IStringProperty RfModSerNoProperty { get; private set; }

        /// <summary>
        ///  Gets or sets boot block version string property.
        /// </summary>
        /// <value>Boot block version string property.</value>
        [GetStatus(Commands.s_BootBlockId, "bbidstr", 32)]
        public IStringProperty BootBlockIdProperty { get; private set; }

        /// <summary>
        /// Gets or sets memory access property.
        /// </summary>
        /// <value>Memory access property.</value>
        [GetStatus(Commands.s_MemoryAccessId, "En/disable memory access", typeof(short))]
        public IIntProperty MemoryAccessProperty { get; private set; }

        /// <summary>
        /// Gets or sets boot block major version.
        /// </summary>
        /// <value>Boot block major version.</value>
        [GetStatus(Commands.s_BootBlockMajorVersionId, "boot block major version", typeof(byte))]
        public byte BootBlockMajorVersion { get; private set; }

        /// <summary>
        /// Gets or sets boot block minor version.
        /// </summary>
        /// <value>Boot block minor version.</value>
        [GetStatus(Commands.s_BootBlockMinorVersionId, "boot block minor version", typeof(byte))]
        public byte BootBlockMinorVersion { get; private set; }

        /// <summary>
        /// Gets or sets boot block build version.
        /// </summary>
        /// <value>Boot block build version.</value>
        private byte m_BootBlockBuildVersion;
        private IStringProperty m_BootBlockVersionProperty;

        /// <summary>
        /// The boot block version string is rebuilt only when the build number arrives, using
        /// whatever the major and minor properties hold at that moment; it is complete only if
        /// those were read earlier.
        /// </summary>
        [GetStatus(Commands.s_BootBlockBuildVersionId, "boot block build version", typeof(byte))]
        public byte BootBlockBuildVersion
        {
            get
            {
                return m_BootBlockBuildVersion;
            }

            private set
            {
                m_BootBlockBuildVersion = value;
                m_BootBlockVersionProperty.Update(DriverHelper.GetVersion(BootBlockMajorVersion, BootBlockMinorVersion, m_BootBlockBuildVersion));
            }
        }

        /// <summary>
        /// Gets or sets the module operating mode.
        /// </summary>
        /// <value>The module operating mode.</value>
        [GetStatus(Commands.s_OperatingModeId, "SYS mode", typeof(short))]
        public short ModuleOperatingMode
        {
            get
            {
                // A null mode value reads as 0 through GetValueOrDefault.
                return (short)this.m_OperatingModeProperty.Value.GetValueOrDefault();
            }

            set
            {
                // Lock handling runs only on a real mode change and only while a communication
                // lock exists.
                if ((value != this.m_PreviousOperatingMode) && (Communication.CommunicationLock != null))
                {
                    // Leaving Init marks the lock as having seen a mode change; entering Init from
                    // another mode drops the lock, which also ends the calibration abort raised in
                    // OnPreflightEnd.
                    if (this.m_PreviousOperatingMode == (int)ICS4500OperatingMode.Init)
                    {
                        Communication.CommunicationLock.ModeChanged = true;
                    }
                    else if (value == (int)ICS4500OperatingMode.Init)
                    {
                        Communication.CommunicationLock = null;
                    }
                }

                // The previous mode is stored even when no lock exists, so the next transition is
                // judged against the latest reported mode.
                this.m_PreviousOperatingMode = value;
                this.m_OperatingModeProperty.Update(value);
            }
        }

        [GetStatus(Commands.s_AmbientTempId, "SYS ambient temp", typeof(float))]
        public IDoubleProperty AmbientTempProperty { get; set; }

        internal ElectrolyticsGroup ElectrolyticsDevice { get; set; }

        #endregion Properties

        #region Private Properties

        /// <summary>
        /// Set after connecting and after each acquisition-off edge; CheckToSendAcqOnStart consumes
        /// it so that the acquisition-on commands go out once per acquisition.
        /// </summary>
        private bool SendResetPlot { get; set; }

        #endregion Private Properties
        #region methods

        /// <summary>
        /// Create the ICS-4500 device and sub-device groups.
        /// </summary>
        /// <param name="ddk">The ICS-4500 DDK.</param>
        /// <param name="name">Name of the device.</param>
        /// <returns>The ICS-4500 device created.</returns>
        internal IDevice Create(IDDK ddk, string name)
        {
            // Device must be assigned before CreateStandardSymbols and the sub-groups below,
            // because they all create their symbols on it.
            this.m_Ddk = ddk;
            this.Device = ddk.CreateDevice(name, Resources.MainDevice);
            // Marks the device not-ready immediately when its ready state drops.
            this.Device.ImmediateNotReady = true;

            // Create the standard signals
            this.CreateStandardSymbols();

            // SaveUserData is a user-level command whose preflight can abort the run; see
            // OnPreflightSaveUserDataCommand for the conditions.
            this.SaveUserDataCommand = this.Device.CreateCommand(s_SaveUserData, HelpId.SaveUserData);
            this.SaveUserDataCommand.AuditLevel = AuditLevel.Normal;
            this.SaveUserDataCommand.OnCommand += this.OnSaveUserDataCommand;
            this.SaveUserDataCommand.OnPreflightCommand += this.OnPreflightSaveUserDataCommand;

            // Hidden command for teh starting the ICS4500 Measurements
            this.StartMeasurementsCommand = this.Device.CreateCommand(s_StartMeasurements, HelpId.StartMeasurements);
            // Service audit level hides this command from normal users; its handler sends the same
            // firmware command that the timer sends 30 s after acquisition starts.
            this.StartMeasurementsCommand.AuditLevel = AuditLevel.Service;
            this.StartMeasurementsCommand.OnCommand += this.OnCommand;
            // Lets the emulator acknowledge the start-measurements setter when no hardware is
            // attached.
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.StartMeasurements].Setter(), m_Emulator.StartMeasurements);


            this.ApproveConsumablesCommand = this.Device.CreateCommand(s_ApproveConsumables, HelpId.ApproveConsumables);
            this.ApproveConsumablesCommand.AuditLevel = AuditLevel.Normal;
            this.ApproveConsumablesCommand.OnCommand += this.OnConsumablesApprovedCommand;

            this.DisapproveConsumablesCommand = this.Device.CreateCommand(s_DisapproveConsumables, HelpId.DisapproveConsumables);
            this.DisapproveConsumablesCommand.AuditLevel = AuditLevel.Service;
            this.DisapproveConsumablesCommand.OnCommand += this.OnConsumablesDisapprovedCommand;

            // Builds a named-value int type from the FalseTrueState enum, so the property shows
            // the enum names instead of raw numbers.
            var consumablesApprovedType = DriverHelper.CreateNamedValueIntType(this.m_Ddk, typeof(CommonConstants.FalseTrueState));
            this.ConsumablesApprovedProperty = this.Device.CreateProperty(s_ConsumablesApproved, HelpId.ConsumablesApproved, consumablesApprovedType);
            this.ConsumablesApprovedProperty.AuditLevel = AuditLevel.Normal;
            // Approval starts false on every Create, so OnBatchPreflightEnd aborts until
            // ApproveConsumables is run or the RFID group reports approval.
            this.ConsumablesApproved = false;

            // Ambient temperature range 0 to 60 degrees Celsius with two decimals; 20.0 is shown
            // until the firmware reports a value.
            var ambientTempType = ddk.CreateDouble(0, 60, 2);
            ambientTempType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.DEG_C_T);
            this.AmbientTempProperty = this.Device.CreateProperty(Definitions.AmbientTemp, HelpId.AmbientTemp, ambientTempType);
            this.AmbientTempProperty.AuditLevel = AuditLevel.Expert;
            this.AmbientTempProperty.Update(20.0d);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.AmbientTemp].Getter(), m_Emulator.GetAmbientTemp);

            // This group is added first, followed by the flow and pressure groups, so the driver's
            // SymbolGroups list holds them in that order.
            this.Driver.SymbolGroups.Add(this);

            this.m_FlowGroup = new PumpFlowGroup(this.m_Driver);
            this.Driver.SymbolGroups.Add(this.m_FlowGroup);

            this.m_PressureGroup = new PressureGroup(this.m_Driver, this.Device);
            this.Driver.SymbolGroups.Add(this.m_PressureGroup);

            // Pressure unit choice from the configuration, reused by the channel pressure group
            // and the RFID properties.
            var defaultToPSI = this.m_Driver.Config.GetPumpPressureUnits();

            // Add the optional Channel Pressure group if the ICS-4500 had one installed.
            if (this.m_Driver.Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.PressureChannel))
            {
                // The channel pressure group takes its name, trend function and trend window from
                // the configuration and shares m_PressureGroup with the main pressure reading.
                var configName = this.m_Driver.Config.GetPressureChannelName();
                var channelTrendFunction = this.m_Driver.Config.GetPressureTrendFunction();
                var channelTrendSeconds = this.m_Driver.Config.GetPressureTrendSeconds();

                var channelPressureGroup = new ChannelPressure(this.m_Ddk, this.Driver, this.Device, configName, defaultToPSI, channelTrendFunction, channelTrendSeconds);
                // The factor is converted with the invariant culture, so a decimal point in the
                // configuration value is read the same way on any system locale.
                channelPressureGroup.Factor = Convert.ToSingle(this.m_Driver.Config.GetPressureChannelFactor(), CultureInfo.InvariantCulture);
                channelPressureGroup.PressureGroup = this.m_PressureGroup;
                this.Driver.SymbolGroups.Add(channelPressureGroup);
            }
            // Pump degas adds two groups, the degas control and its calibration, both on the main
            // device.
            if (m_Driver.Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.Pump_Degas))
            {
                PumpDegas ps = new PumpDegas(m_Ddk, Driver, Device, m_Driver.Config.GetName(ConfigNode.Pump_Degas, ConfigNode.Pump));
                Driver.SymbolGroups.Add(ps);
                Driver.SymbolGroups.Add(new PumpDegasCalibration(m_Ddk, Driver, Device, ICS4500CommandsData.s_PumpDegasCalDictionary));
            }
            // The output and input state groups receive the SymbolGroups list and remote inject
            // ports; both are kept in fields because DoTasksAfterConnect uses them.
            this.m_OutputStateGroup = new OutputStateGroup(this.m_Ddk, this.Driver, this.Device, this.Driver.Config, this.Driver.SymbolGroups, this.Driver.RemoteInjectPorts);
            this.m_InputStateGroup = new InputStateGroup(this.m_Ddk, this.Driver, this.Device, this.Driver.Config, this.Driver.SymbolGroups, this.Driver.RemoteInjectPorts);
            // The auxiliary pump and miscellaneous groups are not stored in fields; they are given
            // the SymbolGroups list directly.
            new AuxiliaryPumpGroup(this.m_Ddk, this.Driver, this.Device, this.Driver.Config, this.Driver.SymbolGroups);

            new MiscellaneousGroup(this.m_Ddk, this.Driver, this.Device, this.Driver.SymbolGroups);



            #region eluent heater group and calibration group
            // Add the optional Compartment Temperature group if the ICS-4500 had one installed.
            if (this.m_Driver.Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.Compartment_TC))
            {
                // The compartment heater is built from its command dictionary and limits, then
                // gets a calibration group attached to the heater's own device rather than the
                // main one.
                TemperatureParameters temperatureParameters = new TemperatureParameters(ICS4500CommandsData.s_CompartmentTcDictionary, Definitions.CompartmentTCMin, Definitions.CompartmentTCMax, Definitions.CompartmentTCDefault, ConfigNode.Compartment_TC.ToString());
                TemperatureDevice compartmentTemperatureDevice = new TemperatureDevice(this.Driver, temperatureParameters);
                compartmentTemperatureDevice.Create(m_Ddk, Device, this.m_Driver.Config.GetName(ConfigNode.Compartment_TC, ConfigNode.Pump), HelpId.Heater);
                this.Driver.SymbolGroups.Add(compartmentTemperatureDevice);

                TemperatureCalibration compartmentCalibration = new TemperatureCalibration(this.m_Ddk, this.Driver, compartmentTemperatureDevice.Device, ICS4500CommandsData.s_CompartmentTcCalDictionary);
                compartmentCalibration.Create(true);
                this.Driver.SymbolGroups.Add(compartmentCalibration);

            }
            #endregion
            #region coloumn heater group and calibration group
            // Add the optional Column Temperature group if the ICS-4500 had one installed.
            if (this.m_Driver.Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.Column_TC))
            {
                // The column heater repeats the compartment heater pattern with its own
                // dictionary, limits and calibration.
                TemperatureParameters columnTemperatureParameters = new TemperatureParameters(ICS4500CommandsData.s_ColumnTcDictionary, Definitions.ColumnTCMin, Definitions.ColumnTCMax, Definitions.ColumnTCDefault, ConfigNode.Column_TC.ToString());
                TemperatureDevice columnTemperatureDevice = new TemperatureDevice(this.Driver, columnTemperatureParameters);
                columnTemperatureDevice.Create(m_Ddk, Device, this.m_Driver.Config.GetName(ConfigNode.Column_TC, ConfigNode.Pump), HelpId.Heater);
                this.Driver.SymbolGroups.Add(columnTemperatureDevice);

                TemperatureCalibration columnCalibration = new TemperatureCalibration(this.m_Ddk, this.Driver, columnTemperatureDevice.Device, ICS4500CommandsData.s_ColumnTcCalDictionary);
                columnCalibration.Create(true);
                this.Driver.SymbolGroups.Add(columnCalibration);

            }
            #endregion
            #region RFID group
            bool rfidOption;
            // A missing or unparsable RFID node leaves rfidOption false, so no RFID group is
            // created and every later Rfid null check skips RFID work.
            bool.TryParse(m_Driver.Config.ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Rfid, "false"), out rfidOption);

            if (rfidOption)
            {
                // The callback ANDs into ConsumablesApproved, so the RFID group can only withdraw
                // approval: true and false gives false, while false and true stays false. The
                // save-user-data preflight is reused for RFID saves.
                this.Rfid = new Rfid(m_Ddk, Driver, Device, EmulatorHelper, ICS4500CommandsData.s_RfidDictionary, (approved) => ConsumablesApproved &= approved, OnPreflightSaveUserDataCommand);
                this.Rfid.CreateCommands();
                this.Rfid.CreateProperties(defaultToPSI, m_Driver.Config.GetPumpFlowrateUnits());
            }
            #endregion
            #region OperatingMode 
            // The operating mode property uses the shared operating mode names and starts at Init,
            // matching the state in which the ModuleOperatingMode setter handles the communication
            // lock.
            this.m_OperatingModeProperty = DriverHelper.CreateNamedValueIntProperty(this.m_Ddk, this.Device, CommonStringId.OperatingMode.ToString(), CommonResources.GetResource<string>(ResourcesType.HelpId, CommonStringId.OperatingMode.ToString()), CommonConstants.OperatingModes);
            this.m_OperatingModeProperty.AuditLevel = AuditLevel.Service;
            this.m_OperatingModeProperty.Update((int)ICS4500OperatingMode.Init);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.OperatingMode].Getter(), this.m_Emulator.GetOperatingMode);
            #endregion

            // The ready symbol is later driven by UpdateUserDataStatusProperty: 1 only while the
            // combined user-data status is Ready.
            this.m_ReadyProperty = DriverV2Helper.CreateReadySymbol(this.m_Ddk, this.Device, true);
            this.MemoryAccessProperty = DriverHelper.CreateNamedValueIntProperty(this.m_Ddk, this.Device, ICS4500Device.s_MemoryAccess, HelpId.MemoryAccess, typeof(EnableState));
            this.MemoryAccessProperty.AuditLevel = AuditLevel.Service;
            // The property starts Disabled and is later updated by SendMemoryAccessCommand with
            // each value sent to the firmware.
            this.MemoryAccessProperty.Update((int)EnableState.Disabled);

            this.m_UserDataStatusProperty = DriverHelper.CreateNamedValueIntProperty(this.m_Ddk, this.Device, ICS4500Device.s_UserDataStatus, HelpId.UserDataStatus, typeof(UserDataState));
            this.m_UserDataStatusProperty.AuditLevel = AuditLevel.Normal;
            // User data starts as Ready, so the save-user-data preflight does not abort on that
            // check before the first status update.
            this.m_UserDataStatusProperty.Update((int)UserDataState.Ready);

            // Emulator handlers for the handshake and setter commands that this class sends at
            // runtime; without them those commands would go unanswered while emulating.
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.Connect].Handshaker(), this.m_Emulator.SetConnect);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.AutoResponseMode].Handshaker(), this.m_Emulator.AutoResponseMode);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.MemoryAccess].Setter(), this.m_Emulator.SetMemoryAccess);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.ResetPlot].Setter(), this.m_Emulator.ResetPlot);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.LockTabletScreen].Setter(), this.m_Emulator.SetLockTabletScreen);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.SaveOneWireData].Setter(), this.m_Emulator.SaveUserData);

            // Broadcast and preflight handlers are attached last, after every symbol they read has
            // been created.
            this.Device.OnBroadcast += new BroadcastEventHandler(this.OnBroadcast);
            this.Device.OnPreflightBroadcast += this.OnPreflightBroadcast;
            this.Device.OnPreflightEnd += this.OnPreflightEnd;
            this.Device.OnBatchPreflightEnd += this.OnBatchPreflightEnd;
            this.Device.OnSequenceEnd += this.OnSequenceEnd;


            // Older server versions get an extra device attribute; newer ones skip it.
            if (this.m_Ddk.ServerVersion.FileMajorPart < 7)
            {
                var extDevice = this.Device as IAttributeDefinition;
                extDevice.AddInt((short)770, 380);
            }
            return this.Device;
        }

        #endregion

        #region EventHandling

        #region Events
        /// <summary>
        /// The setter writes only on a real change.
        /// </summary>
        private bool IsQueueRunning
        {
            get
            {
                return m_IsQueueRunning;
            }

            set
            {
                if (value != m_IsQueueRunning)
                {
                    m_IsQueueRunning = value;
                }
            }
        }

        /// <summary>
        /// Batch preflight order: the communication check runs always; a running queue then
        /// bypasses the remaining checks; otherwise missing approval, an active RFID scan or a
        /// required RFID scan each abort the batch.
        /// </summary>
        protected void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            DriverV2Helper.CheckCommunication(Communication, this.Device, args, this.IsDeviceConnected);

            // IsQueueRunning comes from the asynchronous queue request made on each tick, so it
            // reflects the last reply received.
            if (IsQueueRunning)
            {
                return;
            }

            if (!ConsumablesApproved)
            {
                this.Device.AuditMessage(AuditLevel.Abort, Resources.ConsumablesApprovedCheck);
            }

            if (Rfid != null)
            {
                // An active scan takes precedence; ScanRequired is only checked when no scan is in
                // progress, so at most one RFID abort is issued.
                if (Rfid.ScanInProgress())
                {
                    // don't allow anything to run until the RFID scan is finished
                    this.Device.AuditMessage(AuditLevel.Abort, Error.RfidActiveState);
                }
                else if (Rfid.ScanRequired())
                {
                    this.Device.AuditMessage(AuditLevel.Abort, Error.RfidScanRequired);
                }
            }
        }

        /// <summary>
        /// Handles the preflight save of user data
        /// </summary>
        /// <param name="args">Arguments</param>
        private void OnPreflightSaveUserDataCommand(CommandEventArgs args)
        {
            // The save is allowed only on a path that reaches the return: a real run (not a
            // semantic check and not a sample) or a negative retention time, and not a manual
            // command while acquisition was running, and user data Ready. Example: a manual save
            // during acquisition falls through and aborts.
            if ((!args.RunContext.IsSemanticCheck && !args.RunContext.IsSample) || (args.RetentionTime.HundredthSeconds < 0))
            {
                if (!args.RunContext.IsManual || !this.m_PreviousAcquisitionRunning)
                {
                    if (this.m_UserDataStatusProperty.Value == (int)UserDataState.Ready)
                    {
                        return;
                    }
                }
            }

            // Every case that did not return aborts, including status values other than Ready.
            this.Device.AuditMessage(AuditLevel.Abort, Message.CantSaveUserData);
        }

        /// <summary>
        /// Handles the preflight broadcast
        /// </summary>
        /// <param name="args">Arguments</param>
        private void OnPreflightBroadcast(BroadcastEventArgs args)
        {
        }

        /// <summary>
        /// Handles the preflight end
        /// </summary>
        /// <param name="args">Arguments</param>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            // The communication check runs before the lock test, so both can report in the same
            // preflight.
            DriverV2Helper.CheckCommunication(Communication, this.Device, args, this.IsDeviceConnected);

            if (this.Communication != null)
            {
                // Check the communication lock, and give a warning if the ICS4500 is in calibration mode.
                CommunicationLock lockobj = this.Communication.CommunicationLock;
                // Any lock present aborts the run; the lock is cleared by ModuleOperatingMode when
                // the firmware returns to Init.
                if (lockobj != null)
                {
                    this.Device.AuditMessage(AuditLevel.Abort, CommonResources.GetResource<string>(ResourcesType.Resources, CommonResourceId.CalibrationInProgress));
                }
            }
        }

        /// <summary>
        /// Handles the broadcast
        /// </summary>
        /// <param name="args">Arguments</param>
        private void OnBroadcast(BroadcastEventArgs args)
        {
            // Broadcasts only update flags and queue commands here; the timer tick acts on those
            // flags later.
            switch ((Broadcast)args.Broadcast)
            {
                case Broadcast.AbortSequence:
                    // The sequence is ending since there was an error.
                    this.m_SequenceRunning = true;
                    break;

                case Broadcast.SequenceStart:
                    // Sequence starting
                    {
                        // At sequence start, missing approval or an active scan only warns, unlike
                        // the batch preflight which aborts on them.
                        if (!ConsumablesApproved)
                        {
                            this.Device.AuditMessage(AuditLevel.Warning, Resources.RunningWhileUnapproved);
                        }
                        if (Rfid != null)
                        {
                            if (Rfid.ScanInProgress())
                            {
                                this.Device.AuditMessage(AuditLevel.Warning, Resources.RunningWhileScanning);
                            }
                        }

                        this.m_SequenceRunning = true;

                        // Disallow the pump from being controlled outside CDS.
                        this.SendLockTabletScreen(true);
                        break;
                    }

                case Broadcast.StopSequence:
                    // Sequence ending normally.

                    // Allow the pump to be controlled from outside CDS.
                    SendLockTabletScreen(false);
                    break;

                case Broadcast.SequenceEnd:
                    // Sequence is Complete
                    this.m_SequenceRunning = false;
                    break;

                case Broadcast.DelaySequence:
                    // There is a queue list programmed and run and about to end.
                    break;

                case Broadcast.AcquisitionOn:
                    // Restarting the stopwatch and arming the flag starts the 30 s countdown that
                    // OnTimeElapsed checks before sending start-measurements.
                    this.m_Stopwatch.Reset();
                    this.m_Stopwatch.Start();
                    this.m_StartMeasurements = true;
                    
                    break;

                case Broadcast.AcquisitionOff:
                    break;
                default:
                    break;
            }
        }

        private void UpdateQueueRunning(string context)
        {
            // Reads the queue start-time property of this instrument; the reply arrives later in
            // OnQueueStartTimeReceived, which sets IsQueueRunning.
            var instrument = this.Driver.DDK.GetInstrumentName((InstrumentID)this.Device.InstrumentMap);
            this.Driver.DDK.RequestPropertyValue(instrument, SharedHelper.QueueString, SharedHelper.QueueStartTimeString, this.OnQueueStartTimeReceived);

        }
        private void TracePropertyValue(RequestPropertyValueArgs args)
        {
        }

        /// <summary>
        /// End-of-sequence work needs a live connection: reset the plot, unlock the tablet screen
        /// and save user data, in that order. The running flag is cleared in every case.
        /// </summary>
        private void OnSequenceEnd(SequencePreflightEventArgs args)
        {
            if (this.IsDeviceConnected && Communication != null)
            {
                DriverV2Helper.AddCommand(this.Communication, Commands.s_Dictionary[CommandId.ResetPlot].Setter(), (short)1);
                SendLockTabletScreen(false);
                SendSaveUserDataCommand();
            }

            this.m_SequenceRunning = false;
        }

        /// <summary>
        /// Sends the lock or unlock tablet screen.
        /// </summary>
        /// <param name="lockScreen">if set to <c>true</c> then lock the screen, otherwise unlock.</param>
        private void SendLockTabletScreen(bool lockScreen)
        {
            // The lock flag is sent as 1 to lock and 0 to unlock.
            DriverV2Helper.AddCommand(this.Communication, Commands.s_Dictionary[CommandId.LockTabletScreen].Setter(), lockScreen ? 1 : 0);
        }

        /// <summary>
        /// Called when [acquisition on].
        /// </summary>
        /// <param name="args">The <see cref="Mivotor.Chromeleon.Symbols.CommandEventArgs"/> instance containing the event data.</param>
        public void OnAcquisitionOn(CommandEventArgs args)
        {
            this.CheckToSendAcqOnStart();
        }

        /// <summary>
        /// Checks to send acq on start.
        /// </summary>
        public void CheckToSendAcqOnStart()
        {
            // Sends the acquisition-on commands only once per armed SendResetPlot and only when a
            // detector list exists; clearing the flag afterwards blocks repeats until the next off
            // edge or reconnect.
            if (SendResetPlot && Driver.Detectors != null)
            {
                SendAcquisitionCommands(CommonConstants.OffOnState.On);
                SendResetPlot = false;
            }
        }

        /// <summary>
        /// Idle means no sequence flagged as running and no detector acquiring.
        /// </summary>
        public bool IsDeviceIdle
        {
            get
            {
                return !m_SequenceRunning && !AcquisitionRunning();
            }
        }


        /// <summary>
        /// Have any detector reporting acquisition on message
        /// </summary>
        /// <returns>return true if any detector have acquisition on, otherwise false.</returns>
        private bool AcquisitionRunning()
        {
            // Returns true at the first detector reporting acquisition; an empty detector list
            // gives false.
            bool acqOn = false;
            foreach (var detector in Driver.Detectors)
            {
                if (detector.AcquisitionRunning)
                {
                    acqOn = true;
                    break;
                }
            }

            return acqOn;
        }
        #endregion

        #region CreateStatusCommands
        /// <summary>
        /// Create commands for constant status checks
        /// </summary>
        /// <returns>List of IFirmwareCommands</returns>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            List<IFirmwareCommand> commands = new List<IFirmwareCommand>();
            // The error query comes first in the status list; a null reply is ignored, and any
            // other buffer is decoded by the error manager.
            commands.Add(new FirmwareCommand(CommonV2.Communication.Communication.GetErrorCommand.FirmwareCommandInfo, x =>
            {
                if (x != null)
                {
                    this.m_ErrorManager.ProcessErrorBuffer(x);
                }
            }));

            // Base status commands follow, then the RFID group's commands when RFID is configured.
            commands.AddRange(base.CreateStatusCommands());

            if (Rfid != null)
            {
                commands.AddRange(Rfid.CreateStatusCommands());
            }

            return commands;
        }
        #endregion
        /// <summary>
        /// Requires Device to be set. Creates the identity and version properties with their
        /// default values, the serial number setter and the emulator responses for the identity and
        /// hardware queries.
        /// </summary>
        private void CreateStandardSymbols()
        {
            // Firmware and Boot Block
            this.FirmwareVersionProperty = this.Device.CreateProperty(CommonStringId.FirmwareVersion.ToString(), HelpId.FirmwareVersion, m_Ddk.CreateString(Definitions.BufferSize));
            this.FirmwareVersionProperty.AuditLevel = AuditLevel.Expert;
            this.FirmwareVersionProperty.Update(Definitions.DefaultFirmwareVersion);

            string bootBlock = Definitions.Boot + Definitions.Block;
            // The property name is built by concatenating the boot, block and version parts; the
            // ID property below reuses the same prefix.
            m_BootBlockVersionProperty = this.Device.CreateProperty(bootBlock + Definitions.Version, HelpId.BootBlockVersion, m_Ddk.CreateString(Definitions.BufferSize));
            m_BootBlockVersionProperty.AuditLevel = AuditLevel.Service;
            m_BootBlockVersionProperty.Update(Definitions.DefaultFirmwareVersion);

            this.BootBlockIdProperty = this.Device.CreateProperty(bootBlock + Definitions.Id, HelpId.BootBlockIdString, m_Ddk.CreateString(Definitions.BufferSize));
            this.BootBlockIdProperty.AuditLevel = AuditLevel.Service;
            this.BootBlockIdProperty.Update(s_BootBlockId);

            // Model Number
            this.m_ModelNumberProperty = this.Device.CreateStandardProperty(StandardPropertyID.ModelNumber, m_Ddk.CreateString(Definitions.BufferSize));
            this.m_ModelNumberProperty.AuditLevel = AuditLevel.Advanced;
            this.m_ModelNumberProperty.Update(Definitions.ModelNo);

            // RFID
            this.RfModVerProperty = this.Device.CreateProperty("RfidModuleVersion", HelpId.RfModVer, m_Ddk.CreateString(Definitions.BufferSize));
            this.RfModVerProperty.AuditLevel = AuditLevel.Service;

            this.RfModSerNoProperty = this.Device.CreateProperty("RfidModuleSerialNumber", HelpId.RfModSerNo, m_Ddk.CreateString(Definitions.BufferSize));
            this.RfModSerNoProperty.AuditLevel = AuditLevel.Service;

            // Name
            this.m_PumpDeviceNameProperty = this.Device.CreateProperty(Definitions.PumpDeviceName, string.Empty, m_Ddk.CreateString(Definitions.BufferSize));
            this.m_PumpDeviceNameProperty.AuditLevel = AuditLevel.Service;
            this.m_PumpDeviceNameProperty.Update(CommonConstants.Demo);

            // Serial Number
            this.SerialNumberProperty = this.Device.CreateStandardProperty(StandardPropertyID.SerialNumber, m_Ddk.CreateString(Definitions.BufferSize));
            this.SerialNumberProperty.AuditLevel = AuditLevel.Expert;
            this.SerialNumberProperty.Update(CommonConstants.Demo);
            // Setting this property forwards the new value to the firmware serial number setter as
            // a FirmwareString; the preflight handler validates it first.
            this.m_SetSerialNoProperty = DriverHelper.CreateSetSerialNumberProperty(this.m_Ddk, this.Device);
            this.m_SetSerialNoProperty.Update(string.Empty);
            this.m_SetSerialNoProperty.OnSetProperty += delegate(SetPropertyEventArgs args)
            {
                DriverV2Helper.AddCommand<FirmwareString>(this.Communication, Commands.s_Dictionary[CommandId.SerialNumber].Setter(), args);
            };
            this.m_SetSerialNoProperty.OnPreflightSetProperty += this.OnSerialNoPreflightSetProperty;

            // Emulator
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.BootBlockUniqueId].Getter(), m_Emulator.GetBootBlockUniqueId);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.BootBlockIdString].Getter(), m_Emulator.GetBootBlockIdString);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.BootBlockMajorVersion].Getter(), m_Emulator.GetBootBlockMajorVersion);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.BootBlockMinorVersion].Getter(), m_Emulator.GetBootBlockMinorVersion);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.BootBlockBuildVersion].Getter(), m_Emulator.GetBootBlockBuildVersion);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.SerialNumber], m_Emulator.GetSerialNo, m_Emulator.SetSerialNo);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.FirmwareMajorVersion].Getter(), m_Emulator.GetFirmwareMajorVersion);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.FirmwareMinorVersion].Getter(), m_Emulator.GetFirmwareMinorVersion);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.FirmwareBuildVersion].Getter(), m_Emulator.GetFirmwareBuildVersion);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.RfOption].Getter(), this.m_Emulator.GetRfOption);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.CompartmentTcRearFanControl].Setter(), m_Emulator.SetRearFanControl);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.RlayOutput1Function].Setter(), m_Emulator.SetRlayOutput1Function);
            this.EmulatorHelper.Add(Commands.s_Dictionary[CommandId.RlayOutput2Function].Setter(), m_Emulator.SetRlayOutput2Function);
        }

        /// <summary>
        /// Handles the preflight set serial no event
        /// </summary>
        /// <param name="args">Event Arguments</param>
        private void OnSerialNoPreflightSetProperty(SetPropertyEventArgs args)
        {
            DriverHelper.PreflightSetSerialNo(this.Device, args);
        }
        #region Connected/Disconnected Tasks 
        /// <summary>
        /// Runs after the base connect tasks: marks the device connected, arms the reset-plot flag,
        /// initializes input states, and then queues fan, relay, memory access and RFID commands.
        /// </summary>
        public override void DoTasksAfterConnect()
        {
            base.DoTasksAfterConnect();
            IsDeviceConnected = true;
            SendResetPlot = true;

            // Initialize the input state function
            this.m_InputStateGroup.Initialize();

            // Update fan speed.
            if (this.m_Driver.Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.Compartment_TC))
            {
                // The rear fan speed is sent only when the compartment heater is configured, since
                // it comes from that heater's configuration.
                var speed = this.m_Driver.Config.GetCompartmentRearFanSpeed();
                DriverV2Helper.AddCommand(this.Communication, Commands.s_Dictionary[CommandId.CompartmentTcRearFanControl].Setter(), speed);
            }
            // Relay index 0 uses relay 1's flow-zero setting and command; any other index uses
            // relay 2's. Each configured relay gets 1 when its setting equals the True constant,
            // otherwise 0.
            for (int relayNumber = 0; relayNumber < Definitions.MaxRelays; relayNumber++)
            {
                if (this.m_OutputStateGroup != null && this.m_OutputStateGroup.m_Relays[relayNumber] != null)
                {
                    bool flowZeroControl = ((relayNumber == 0) ? (this.m_Driver.Config.GetRelay1FlowZeroControl() == CommonConstants.True) : (this.m_Driver.Config.GetRelay2FlowZeroControl() == CommonConstants.True));
                    CommandId controlCommandId = ((relayNumber == 0) ? (CommandId.RlayOutput1Function) : (CommandId.RlayOutput2Function));
                    DriverV2Helper.AddCommand<int>(this.Communication, Commands.s_Dictionary[controlCommandId].Setter(), flowZeroControl ? 1 : 0);
                }
            }
            // Memory access is forced to Disabled on every connect, and the property is updated to
            // match.
            this.SendMemoryAccessCommand((short)EnableState.Disabled);

            if (this.Rfid != null)
            {
                this.Rfid.DoTasksAfterConnect();
            }
        }

        #endregion
        #region Command handling

        /// <summary>
        /// Called when [command].
        /// </summary>
        /// <param name="args">The <see cref="Mivotor.Chromeleon.Symbols.CommandEventArgs"/> instance containing the event data.</param>
        private void OnCommand(CommandEventArgs args)
        {
            // This handler serves only the start-measurements command, which sends the firmware
            // command immediately with no delay.
            if (args.Command == this.StartMeasurementsCommand)
            {
                this.SendStartMeasurements();
            }
        }

        /// <summary>
        /// Called when [consumables approved command].
        /// </summary>
        /// <param name="args">The <see cref="Mivotor.Chromeleon.Symbols.CommandEventArgs"/> instance containing the event data.</param>
        private void OnConsumablesApprovedCommand(CommandEventArgs args)
        {
            // Manual approval sets the flag and passes it to the RFID group; on the next tick
            // UpdateConsumablesApprovedProperty replaces the flag with the RFID group's value when
            // RFID exists.
            this.ConsumablesApproved = true;
            if (Rfid != null)
            {
                Rfid.SetApprove(true);
            }
        }

        /// <summary>
        /// Called when [consumables disapproved command].
        /// </summary>
        /// <param name="args">The <see cref="Mivotor.Chromeleon.Symbols.CommandEventArgs"/> instance containing the event data.</param>
        private void OnConsumablesDisapprovedCommand(CommandEventArgs args)
        {
            this.ConsumablesApproved = false;
            if (Rfid != null)
            {
                Rfid.SetApprove(false);
            }
        }

        /// <summary>
        /// Called when [save user data command].
        /// </summary>
        /// <param name="args">The <see cref="Mivotor.Chromeleon.Symbols.CommandEventArgs"/> instance containing the event data.</param>
        private void OnSaveUserDataCommand(CommandEventArgs args)
        {
            // The manual save command follows the same path as the end-of-sequence save, so an
            // RFID save is queued too.
            this.SendSaveUserDataCommand();
        }

        #endregion

        /// <summary>
        /// Called after the time has elapsed.
        /// </summary>
        /// <param name="source">The two parameters it raises when the time has elapsed. 
        /// The source parameter identifies this ElapsedEvent Timer object that raised the event.</param>
        /// <param name="e">The e is of ElapsedEventArgs type, and conveys the exact time that this event was raised.</param>
        protected override void OnTimeElapsed(object source, ElapsedEventArgs e)
        {
            // TryEnter on the shared static lock skips this tick entirely if another timer
            // callback still holds it, rather than queuing behind it.
            if (Monitor.TryEnter(ConnectableTimerSymbolGroup.TimeElapsedLock))
            {
                try
                {
                    if (this.IsDeviceConnected)
                    {
                        // Acquisition is polled from the detectors on each tick; only the
                        // transition from on to off triggers commands here.
                        bool acqOn = AcquisitionRunning();
                        if (this.m_PreviousAcquisitionRunning != acqOn)
                        {
                            DriverV2Helper.DebugLog(this.Device, "OnTimeElapsed preAcq = {0}, curAcq = {1}", this.m_PreviousAcquisitionRunning, acqOn);
                            // On the off edge, memory access is disabled and the plot reset;
                            // SendResetPlot is re-armed so the next acquisition-on sends the
                            // enable commands again.
                            if (!acqOn)
                            {
                                // Disable memory access after any run or Audit Trail query.

                                SendAcquisitionCommands(CommonConstants.OffOnState.Off);
                                SendResetPlot = true;
                            }
                        }

                        this.m_PreviousAcquisitionRunning = acqOn;

                        // Figure out if any consumables have been removed or installed
                        bool consumablesChanged = false;
                        // Options are indexed by position cast to InstalledHardware. A changed
                        // option raises OptionChangedEventHandler with its saved config node only
                        // when there are subscribers, and is then updated.
                        for (int option = 0; option < this.m_Driver.m_HardwareOptions.Count; option++)
                        {
                            var hardwareOption = this.m_Driver.m_HardwareOptions[(InstalledHardware)option];
                            if (hardwareOption.OptionChanged && this.m_OptionChangedEventHandler != null)
                            {
                                DriverV2Helper.DebugLog(Device, "GGG1 OnTimeElapsed option = {0}, newOption = {1}", hardwareOption.ToString(), hardwareOption.Installed);
                                this.m_OptionChangedEventHandler(this, new OptionChangedEventArgs(ICS4500Configuration.s_SavedConfigNodes[(InstalledHardware)option], hardwareOption.Installed));
                                hardwareOption.UpdateOption();
                            }
                            // This check reads OptionChanged after the event step above; a
                            // consumable option seen as changed here withdraws approval.
                            if (hardwareOption.OptionChanged && ICS4500Driver.IsConsumable((InstalledHardware)option))
                            {
                                consumablesChanged = true;
                            }
                        }
                        if (consumablesChanged)
                        {
                            this.ConsumablesApproved = false;
                        }
                        // The status refresh comes after the approval clear; with RFID present,
                        // the RFID value then replaces the approval flag set above in the same
                        // tick.
                        this.UpdateUserDataStatusProperty();
                        this.UpdateConsumablesApprovedProperty();
                        // Requests the queue state on every connected tick; the reply updates
                        // IsQueueRunning asynchronously.
                        UpdateQueueRunning("OnTimeElapsed");
                    }
                    else
                    {
                        // While disconnected, acquisition is treated as off, so no off edge is
                        // detected on reconnect.
                        this.m_PreviousAcquisitionRunning = false;
                    }

                    this.m_Stopwatch.Stop();
                    // Fires once 30000 ms have passed since AcquisitionOn and the flag is armed.
                    // Example: 30001 ms elapsed with the flag set sends start-measurements and
                    // resets the stopwatch; the flag stays cleared until the next AcquisitionOn.
                    if (m_Stopwatch.ElapsedMilliseconds > s_StartMeasurementTime && m_StartMeasurements)
                    {
                        m_StartMeasurements = false;
                        SendStartMeasurements();
                        m_Stopwatch.Reset();
                    }
                    m_Stopwatch.Start();
                }
                finally
                {
                    // Exit is reached only after TryEnter succeeded. It runs even when the body
                    // above throws, so later ticks are not skipped.
                    Monitor.Exit(ConnectableTimerSymbolGroup.TimeElapsedLock);
                }
            }
        }


        #region "Communication"
        /// <summary>
        /// Send the acquisition command including setting the program reset plot to occur on the next sequence, and enabling and disabling memory access.
        /// </summary>
        /// <param name="state">0 for acquisition off, 1 for acquisition on.</param>
        private void SendAcquisitionCommands(CommonConstants.OffOnState state)
        {
            // Acquisition On sends 0 (enable memory access) and Off sends 1 (disable), to the
            // device and to the RFID group alike; the plot reset follows in both cases.
            this.SendMemoryAccessCommand((short)((state == CommonConstants.OffOnState.On) ? 0 : 1));
            if (Rfid != null)
            {
                Rfid.SendMemoryAccessCommand((short)((state == CommonConstants.OffOnState.On) ? 0 : 1));
            }

            this.SendResetPlotCommand();
        }

        /// <summary>
        /// Sends the reset plot command
        /// </summary>
        private void SendResetPlotCommand()
        {
            DriverV2Helper.DebugLog(this.Device, "SendResetPlotCommand");
            // Queues the reset-plot setter with argument 1; OnSequenceEnd sends the same command
            // directly.
            DriverV2Helper.AddCommand(this.Communication, Commands.s_Dictionary[CommandId.ResetPlot].Setter(), (Int16)1);
        }

        /// <summary>
        /// Send start measurements on acquisition off command to ICS4500
        /// </summary>
        private void SendStartMeasurements()
        {
            // Queues the command and logs the user-data entry at the same time, whether triggered
            // by the hidden command or by the timer.
            DriverV2Helper.AddCommand(this.Communication, Commands.s_Dictionary[CommandId.StartMeasurements].Setter(), s_StartMeasurementsParameter);
            UserDataHelper.LogUserData(this.Device, UserDataName.StartMeasurements, s_StartMeasurementsParameter);
        }

        /// <summary>
        /// Send enable/disable the memory access
        /// <para>1 to Disable memory access, and when all the commands from queue will be saved to the flash</para>
        /// <para>0 to enable memory access, which is used for internal memory operations</para>
        /// </summary>
        /// <param name="enable">0 to enable, 1 to disable memory access.</param>
        private void SendMemoryAccessCommand(Int16 enable)
        {
            DriverV2Helper.DebugLog(this.Device, string.Format(CultureInfo.CurrentCulture, "SendMemoryAccessCommand: {0}", enable));
            DriverV2Helper.AddCommand(this.Communication, Commands.s_Dictionary[CommandId.MemoryAccess].Setter(), enable);
            // The property mirrors the value queued for sending, not a value read back from the
            // firmware.
            this.MemoryAccessProperty.Update(enable);
        }

        /// <summary>
        /// Send save user data command to ICS4500. 
        /// </summary> 
        private void SendSaveUserDataCommand()
        {
            DriverV2Helper.DebugLog(this.Device, "SendSaveUserDataCommand");
            // The device save goes first, then the RFID group's save when RFID is configured.
            DriverV2Helper.AddCommand(this.Communication, Commands.s_Dictionary[CommandId.SaveOneWireData].Setter(), s_SaveUserDataParameter);

            if (this.Rfid != null)
            {
                this.Rfid.SendSaveUserDataCommand();
            }
        }

        /// <summary>
        /// Get the user data status
        /// </summary>
        private void UpdateUserDataStatusProperty()
        {
            // The electrolytics status wins unless it is Ready; only then is the RFID status
            // consulted. Example: electrolytics Busy gives Busy, while Ready plus RFID non-Ready
            // gives the RFID value.
            UserDataState userDataStatus = this.ElectrolyticsDevice.GetUserDataStatus();
            if (userDataStatus == UserDataState.Ready && this.Rfid != null)
            {
                userDataStatus = this.Rfid.GetUserDataStatus();
            }

            this.m_UserDataStatusProperty.Update((int)userDataStatus);
            // Ready is 1 only when the combined status is Ready, otherwise 0.
            this.m_ReadyProperty.Update((userDataStatus != UserDataState.Ready) ? 0 : 1);
        }

        /// <summary>
        /// Get consumables approved status
        /// </summary>
        private void UpdateConsumablesApprovedProperty()
        {
            // Without RFID the approval flag is left unchanged, so only the manual commands and
            // consumable changes affect it.
            if (this.Rfid != null)
            {
                this.ConsumablesApproved = this.Rfid.GetConsumablesApproved();
            }
        }

        #endregion

        #region Disconnected
        public override void DoTasksBeforeDisconnect()
        {
            // Clears stored errors before the base disconnect tasks run; the connected flag is
            // dropped last.
            this.m_ErrorManager.Clear();
            base.DoTasksBeforeDisconnect();
            IsDeviceConnected = false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or Sets a value indicating whether the pump is connected.
        /// </summary>
        /// <value>
        ///    <c>true</c> if this instance is device connected; otherwise, <c>false</c>.
        /// </value>
        internal bool IsDeviceConnected { get; set; }
        /// <summary>
        /// Audit a message
        /// </summary>
        /// <param name="auditLevel">Level of the message</param>
        /// <param name="message">Message text</param>
        internal void AuditMessage(AuditLevel auditLevel, string message)
        {
            // Messages sent before Create has assigned Device are dropped.
            if (this.Device != null)
            {
                this.Device.AuditMessage(auditLevel, message);
            }
        }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        internal Symbols.IDevice Device { get; set; }

        /// <summary>
        /// Gets or sets driver.
        /// </summary>
        /// <value>Device driver.</value>
        internal ICS4500Driver Driver 
        {
            get
            {
                return this.m_Driver;
            }

            set
            {
                this.m_Driver = value;
            }
        }
        #endregion
        

        /// <summary>
        /// Audit a message for non-specific errors.
        /// </summary>
        /// <param name="auditLevel">Message level.</param>
        /// <param name="message">Message.</param>
        void IErrorContext.Audit(AuditLevel auditLevel, string message)
        {
            this.AuditMessage(auditLevel, message);
        }

        /// <summary>
        /// Audit a device dependent error.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        /// <param name="driverError">Corresponding driver error object</param>
        void IErrorContext.Respond(ushort errorCode, DriverError driverError)
        {   
            // Maps driver error levels to audit levels: AbortInjection is reported as Error and
            // AbortBatch as Abort, while the other levels keep their names.
            var level = driverError.Level;
            switch (level)
            {
                case DriverErrorLevel.Service:
                    {
                        AuditMessage(AuditLevel.Service, driverError.Message);
                        break;
                    }
                case DriverErrorLevel.Message:
                    {
                        AuditMessage(AuditLevel.Message, driverError.Message);
                        break;
                    }
                case DriverErrorLevel.Warning:
                    {
                        AuditMessage(AuditLevel.Warning, driverError.Message);
                        break;
                    }
                case DriverErrorLevel.AbortInjection:
                    {
                        AuditMessage(AuditLevel.Error, driverError.Message);
                        break;
                    }
                case DriverErrorLevel.AbortBatch:
                    {
                        AuditMessage(AuditLevel.Abort, driverError.Message);
                        break;
                    }
                // Ignored errors and any unlisted level produce no audit entry.
                case DriverErrorLevel.Ignore:
                default:
                    {
                        break;
                    }
            }
        }

        #endregion


        #region IPumpFlow
        /// <summary>
        /// Gets or sets the FlowRate
        /// </summary>
        public float FlowRate
        {
            get
            {
                return m_CurrentFlowRate;
            }

            set
            {
                // Listeners hear about a flow change only when the new value differs beyond the
                // flow precision; the event fires before the field is stored, so handlers reading
                // FlowRate still see the old value.
                if ((SharedHelper.Compare(m_CurrentFlowRate, value, PumpFlowPortUserHelper.FlowPrecision) != 0) && (FlowRateChange != null))
                {
                    FlowRateChange(value);
                }

                m_CurrentFlowRate = value;
            }
        }

        float m_CurrentFlowRate;

        public event FlowRateChanged FlowRateChange;

        public PumpMode PumpMode
        {
            get
            {
                return m_PumpMode;
            }

            set
            {
                // When the pump check is disabled or unset (value 0 or null), any requested mode
                // is replaced by On before the comparison.
                if (this.m_PressureGroup.PumpCheckEnableProperty.Value.GetValueOrDefault() == 0)
                {
                    value = PumpMode.On;
                }

                // As with FlowRate, the change event runs before m_PumpMode is updated.
                if (m_PumpMode != value && PumpModeChange != null)
                {
                    this.PumpModeChange(value);
                }

                m_PumpMode = value;
            }
        }

        PumpMode m_PumpMode;
        public event PumpModeChanged PumpModeChange;

        public bool VirtualPump { get; set; }

        public FlowrateUnitType FlowRateUnitType { get; set; }

        #endregion

        #region IHardwareOptions
        /// <summary>
        /// The public event forwards subscriptions to the private handler that OnTimeElapsed raises
        /// for changed hardware options.
        /// </summary>
        public event EventHandler<OptionChangedEventArgs> OptionChangedEventHandler
        {
            add
            {
                this.m_OptionChangedEventHandler += value;
            }

            remove
            {
                this.m_OptionChangedEventHandler -= value;
            }
        }

        #endregion

        private void OnQueueStartTimeReceived(RequestPropertyValueArgs args)
        {
            // Any non-empty queue start time counts as a running queue; null or empty means no
            // queue.
            IsQueueRunning = !string.IsNullOrEmpty((args.Value));
        }

        /// <summary>
        /// Answers firmware requests during emulation. Getters return the stored field through
        /// CommunicationHelper; setters write the request value into the field by reference, so
        /// later getters see it.
        /// </summary>
        private class Emulator
        {
            private short m_OperatingMode;
            private short m_RfOption;
            private short m_RearFanControl;
            private short m_RlayOut1Function;
            private short m_RlayOut2Function;
            private short m_MemoryAccess;
            private short m_LockTabletScreen;
            private short m_SaveUserData;

            /// <summary>
            /// Reset plot has no state; the request is only acknowledged.
            /// </summary>
            public byte[] ResetPlot(byte[] data)
            {
                return CommunicationHelper.DefaultCommandResponse(data);
            }

            public byte[] GetOperatingMode(byte[] data)
            {
                // The emulated operating mode is never set in this class, so it returns the
                // field's initial value.
                return CommunicationHelper.DefaultGetResponse(data, m_OperatingMode);
            }

            public byte[] SetConnect(byte[] data)
            {
                // The connect and auto-response handshakes store into the fields initialized near
                // the end of this class.
                return CommunicationHelper.DefaultSetResponse(data, ref m_Connect);
            }

            public byte[] AutoResponseMode(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_AutoResponseMode);
            }

            public byte[] GetBootBlockMinorVersion(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_BootBlockMinorVersion);
            }

            public byte[] GetBootBlockMajorVersion(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_BootBlockMajorVersion);
            }

            public byte[] GetBootBlockBuildVersion(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_BootBlockBuildVersion);
            }
            public byte[] GetFirmwareMinorVersion(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FirmwareMinorVersion);
            }

            public byte[] GetFirmwareMajorVersion(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FirmwareMajorVersion);
            }

            public byte[] GetFirmwareBuildVersion(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FirmwareBuildVersion);
            }

            public byte[] GetBootBlockUniqueId(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_BootBlockUniqueId);
            }

            public byte[] GetBootBlockIdString(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_BootBlockId);
            }

            public byte[] GetSerialNo(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_SerialNo);
            }

            public byte[] SetSerialNo(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_SerialNo);
            }

            public byte[] GetRfOption(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_RfOption);
            }

            public byte[] GetRfModVerString(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_RfModVer);
            }

            public byte[] GetRfModSerNoString(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_RfModSerNo);
            }

            public byte[] GetPumpSerialNo(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_SerialNo);
            }

            public byte[] GetAmbientTemp(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_AmbientTemperature);
            }

            public byte[] SetRearFanControl(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_RearFanControl);
            }

            public byte[] SetRlayOutput1Function(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_RlayOut1Function);
            }

            public byte[] SetRlayOutput2Function(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_RlayOut2Function);
            }

            public byte[] SetMemoryAccess(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_MemoryAccess);
            }

            public byte[] SetLockTabletScreen(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_LockTabletScreen);
            }

            internal byte[] SaveUserData(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_SaveUserData);
            }

            internal byte[] StartMeasurements(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_StartMeasurements);
            }
            /// <summary>
            /// Fields initialized at construction; setters may overwrite the mutable ones, while
            /// the readonly FirmwareString fields stay fixed.
            /// </summary>
            private Int16 m_Connect = 1;
            private Int16 m_AutoResponseMode = 1;
            private byte m_BootBlockMinorVersion = 0xFD;
            private byte m_BootBlockMajorVersion = 0xFE;
            private byte m_BootBlockBuildVersion = 0xFF;
            private byte m_FirmwareMinorVersion = 0xFF;
            private byte m_FirmwareMajorVersion = 0xFE;
            private byte m_FirmwareBuildVersion = 0xFD;
            /// <summary>
            /// The emulated boot block ID uses the same string as the device property default.
            /// </summary>
            private readonly FirmwareString m_BootBlockId = new FirmwareString(ICS4500Device.s_BootBlockId);
            private readonly FirmwareString m_BootBlockUniqueId = new FirmwareString(string.Empty);
            /// <summary>
            /// The serial number starts as the library's simulation string and can be changed
            /// through the emulated serial number setter.
            /// </summary>
            private FirmwareString m_SerialNo = FirmwareString.SimulationFirmwareString;
            private readonly FirmwareString m_RfModVer = new FirmwareString(ICS4500Device.s_RfModVer);
            private readonly FirmwareString m_RfModSerNo = new FirmwareString(ICS4500Device.s_RfModSerNo);
            private float m_AmbientTemperature = 20.0f;
            /// <summary>
            /// Starts at the same value that SendStartMeasurements sends.
            /// </summary>
            private Int16 m_StartMeasurements = ICS4500Device.s_StartMeasurementsParameter;
        }
    }
}
