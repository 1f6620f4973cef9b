/*
 * Models a two-position output device as a group of DDK symbols: a state, an optional read-back
 * actual state, an optional type flag, a duration that undoes a state change after a set time, and
 * usage-cycle counters with warning and expire limits. Create builds the device, then its
 * properties, then its commands. Each property is stored in PropertiesData together with its
 * CommandData. Setters, commands, the duration timer and CreateStatusCommands all use that map to
 * queue firmware commands through DriverHelper. A nested emulator registered with EmulatorHelper
 * answers the same get and set packets from local fields. Before a batch preflight, the cycle
 * counter is checked against its limits and audit messages are raised.
 */
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;
using System;
using System.Collections.Generic;
using System.Timers;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// Text arrays and InjectValveDevice are read while Create runs, so callers must set them
    /// between construction and Create.
    /// </summary>
    public class OutputState : ConnectableSymbolGroup, IDisposable
    {
        /// <summary>
        /// Keys of the commandData dictionary passed to the constructor. A property or handler is
        /// created only for the keys that are present.
        /// </summary>
        public enum CommandKey
        {
            State,
            ActualState,
            UsageCounter,
            UsageWarningLimit,
            UsageExpireLimit,
            Type,
            IncrementInjection,
        };

        /// <summary>
        /// Holds the values a simulated device reports. Each Get or Set method takes a request
        /// packet and builds its reply through CommunicationHelper, reading or writing one field.
        /// The cycle fields start at the same defaults the properties are given.
        /// </summary>
        private class OutputStateEmulator
        {
            private int m_ValveCycleValue = s_ValveCycleValueDefault;
            private int m_ValveCycleWarning = s_ValveCycleWarningDefault;
            private int m_ValveCycleExpire = s_ValveCycleExpireDefault;
            private Int16 m_IncrementInjectionParameter = UserDataHelper.InjectionIncrementParameter;
            private Int16 m_Type;
            private Int16 m_State;
            private Int16 m_Actual;

            /// <summary>
            /// Assigned only when the actual-state property is created. While it is null, SetState
            /// builds no actual-state reply.
            /// </summary>
            internal CommandData ActualStateCommandData { private get; set; }

            public byte[] GetType(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Type);
            }

            public byte[] SetType(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_Type);
            }

            public byte[] GetState(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_State);
            }

            public byte[] SetState(byte[] data)
            {
                byte[] setResponse = CommunicationHelper.DefaultSetResponse(data, ref m_State);
                byte[] getResponse = null;
                if (ActualStateCommandData != null)
                {
                    // After the set reply, a simulated actual-state reply is built whose callback
                    // copies the new state into m_Actual. A later GetActualState then reports the
                    // value just set.
                    getResponse = CommunicationHelper.CreateSimulateResponse(() => { m_Actual = m_State; return m_Actual; }, ActualStateCommandData.Getter(), ref m_Actual);
                }
                // The set reply and the actual-state reply are joined into one byte array. When no
                // actual-state data exists, getResponse is still null at this point.
                return CommunicationHelper.PacketListToBytesArray(new List<byte[]> { setResponse, getResponse });
            }

            public byte[] GetActualState(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Actual);
            }

            public byte[] GetValveCycleValue(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ValveCycleValue);
            }
        
            public byte[] SetValveCycleValue(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ValveCycleValue);
            }
        
            /// <summary>
            /// Limit here means the expire limit; both methods use m_ValveCycleExpire.
            /// </summary>
            public byte[] GetValveCycleLimit(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ValveCycleExpire);
            }
        
            public byte[] SetValveCycleLimit(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ValveCycleExpire);
            }
        
            public byte[] GetValveCycleWarning(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ValveCycleWarning);
            }

            
            public byte[] SetValveCycleWarning(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ValveCycleWarning);
            }

            /// <summary>
            /// Registered only for inject-valve devices whose command data has an
            /// IncrementInjection entry. It has no getter counterpart.
            /// </summary>
            internal byte[] SetIncrementInjection(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_IncrementInjectionParameter);
            }
        }

        /// <summary>
        /// One emulator per instance. Its methods are registered as packet handlers while the
        /// properties are created.
        /// </summary>
        private readonly OutputStateEmulator m_Emulator = new OutputStateEmulator();

        /// <summary>
        /// Only validates and stores its arguments. No symbol exists until Create is called.
        /// </summary>
        public OutputState(ICommunicationProvider communicationProvider, IDictionary<CommandKey, CommandData> commandData)
        {
            if (communicationProvider == null)
            {
                throw new ArgumentNullException("communicationProvider");
            }
            if (commandData == null)
            {
                throw new ArgumentNullException("commandData");
            }

            // Defaults to a plain output. It must be set to true before Create for the
            // inject-valve start value and the injection-increment handling to apply.
            InjectValveDevice = false;

            StateText = s_StateDefaultText;
            CommandHelpText = s_CommandHelpDefaultText;

            CommunicationProvider = communicationProvider;
            m_CommandData = commandData;
        }


        private static readonly Int16 s_defaultInjectState = 1;
        private static readonly string s_ValveType = "ValveType";
        private static readonly string s_ValveCycle = "ValveCycle";
        private static readonly int s_ValveCycleMin = 0;
        private static readonly int s_ValveCycleMax = 30000;
        private static readonly int s_ValveCycleValueDefault = 11;
        private static readonly int s_ValveCycleWarningDefault = 14000;
        private static readonly int s_ValveCycleExpireDefault = 15000;
        /// <summary>
        /// Upper bound of the actual-state range, so the allowed values are 0 to 2.
        /// </summary>
        private static readonly int s_IntransitStateValue = 2;
        /// <summary>
        /// Duration bounds and precision. The timer multiplies the value by 1000, so the value is
        /// taken as seconds.
        /// </summary>
        private static readonly double s_DurationMinimum = 0.01;
        private static readonly double s_DurationMaximum = 59999.9;
        private static readonly int s_DurationPrecision = 2;
        private static readonly string[] s_StateDefaultText = new string[] { CommonStringId.Open.ToString(), CommonStringId.Closed.ToString() };
        private static readonly string[] s_CommandHelpDefaultText = new string[] { HelpId.DeviceOff, HelpId.DeviceOn };

        /// <summary>
        /// Taken only by OnDurationTimer, which runs on a timer thread.
        /// </summary>
        private readonly object m_SyncObject = new object();

        protected IDevice Device;

        private readonly IDictionary<CommandKey, CommandData> m_CommandData;
        private IDoubleProperty m_PropertyDuration;
        private IDictionary<IProperty, CommandData> m_PropertiesData;
        private Timer m_DurationTimer;
        private IDoubleParameter m_OffCommandDurationParameter;
        private IDoubleParameter m_OnCommandDurationParameter;
        private ICommand m_OffCommand;
        private ICommand m_OnCommand;

        private IIntProperty PropertyType { get; set; }
        /// <summary>
        /// Last state seen from the device. It is compared with the next reading to detect a change
        /// to 1.
        /// </summary>
        private short PreviousInjectLoadState { get; set;}
        /// <summary>
        /// True between the RealtimeSampleBegin and RealtimeSampleEnd broadcasts.
        /// </summary>
        private bool RunningSample { get; set;}
        private IIntProperty PropertyState { get; set; }
        private IIntProperty PropertyActualState { get; set; }

        public string[] ValveTypeText { get; set; }
        public string[] StateText { get; set; }
        public string[] CommandHelpText { get; set; }

        private IStruct ValveCycleStruct { get; set; }
        private IIntProperty ValveCycleValueProperty { get; set; }
        private IIntProperty ValveCycleExpireProperty { get; set; }
        private IIntProperty ValveCycleWarningProperty { get; set; }

        /// <summary>
        /// Returns CommonConstants.Off when the property was never created, and 0 when it exists
        /// but holds no value. The two getters below follow the same rule.
        /// </summary>
        private int ValveCycleValue
        {
            get { return (ValveCycleValueProperty != null) ? ValveCycleValueProperty.Value.GetValueOrDefault() : CommonConstants.Off; }
        }

        private int ValveCycleExpire
        {
            get { return (ValveCycleExpireProperty != null) ? ValveCycleExpireProperty.Value.GetValueOrDefault() : CommonConstants.Off; }
        }

        private int ValveCycleWarning
        {
            get { return (ValveCycleWarningProperty != null) ? ValveCycleWarningProperty.Value.GetValueOrDefault() : CommonConstants.Off; }
        }

        private ICommand ValveCycleResetCommand { get; set; }

        public IInputPort_Provider InputPort { get; set; }
        public bool InjectValveDevice { get; set; }

        /// <summary>
        /// Properties must be created before commands, because DoCommand and the duration handler
        /// look up PropertyState in PropertiesData.
        /// </summary>
        public void Create(IDDK ddk, IDevice owner, string name)
        {
            if (ddk == null)
            {
                throw new ArgumentNullException("ddk");
            }
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // The broadcast handler is attached straight away, so RunningSample follows sample
            // runs from the start.
            Device = ddk.CreateDevice(name, HelpId.State);
            Device.OnBroadcast += OnBroadcast;
            Device.SetOwner(owner);

            CreateProperties(ddk);
            CreateCommands(ddk);
        }

        private void CreateProperties(IDDK ddk)
        {
            CreateTypeProperty();
            CreateStateProperty();
            CreateActualStateProperty(ddk);

            // A writable duration property. Writing it starts the revert timer and resends the
            // current state.
            var itypeDouble = ddk.CreateDouble(s_DurationMinimum, s_DurationMaximum, s_DurationPrecision);
            itypeDouble.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.unitTime);
            m_PropertyDuration = Device.CreateProperty(CommonStringId.Duration.ToString(), HelpId.DeviceStateDuration, itypeDouble );
            m_PropertyDuration.Writeable = true;
            m_PropertyDuration.OnSetProperty += OnSetDurationProperty;

            CreateValveCycleProperties(ddk);
        }

        private void CreateTypeProperty()
        {   
            // Needs a Type entry and at least two ValveTypeText entries. Otherwise no type
            // property exists and the emulator's type handlers are never registered.
            if (m_CommandData.ContainsKey(CommandKey.Type) && ValveTypeText != null && ValveTypeText.Length > 1)
            {
                PropertyType = Device.CreateBooleanProperty(s_ValveType, HelpId.ValveType, ValveTypeText[0], ValveTypeText[1]);
                PropertyType.Writeable = true;
                PropertyType.Update(0);

                PropertyType.OnSetProperty += (SetPropertyEventArgs args) =>
                {
                    // The handler looks up its command data in PropertiesData. The entry is added
                    // just below, before any write can fire the event.
                    DriverHelper.AddCommand(Communication, PropertiesData[args.Property], args);
                };

                var commandData = m_CommandData[CommandKey.Type];
                PropertiesData[PropertyType] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetType, m_Emulator.SetType);
            }
        }

        private void CreateStateProperty()
        {
            // Needs a State entry and at least two StateText entries. Entry 0 names value 0 and
            // entry 1 names value 1.
            if (m_CommandData.ContainsKey(CommandKey.State) && StateText != null && StateText.Length > 1)
            {
                PropertyState = Device.CreateBooleanProperty(CommonStringId.State.ToString(), HelpId.DeviceState, StateText[0], StateText[1]);
                PropertyState.Writeable = true;

                PropertyState.OnSetProperty += (SetPropertyEventArgs args) =>
                {
                    // The timer is started before the set command is queued, so the countdown runs
                    // from the moment of the write.
                    InitiateDurationTimer();
                    DriverHelper.AddCommand(Communication, PropertiesData[args.Property], args);
                };

                var commandData = m_CommandData[CommandKey.State];
                PropertiesData[PropertyState] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetState, m_Emulator.SetState);

                // An inject valve starts at 1 and records 1 as the previous state. A first status
                // reading of 1 is then not a change and sends no increment.
                if (InjectValveDevice)
                {
                    PropertyState.Update(s_defaultInjectState);
                    PreviousInjectLoadState = s_defaultInjectState;

                    if (m_CommandData.ContainsKey(CommandKey.IncrementInjection))
                    {
                        EmulatorHelper.Add(m_CommandData[CommandKey.IncrementInjection].CommandInfos.Setter(), m_Emulator.SetIncrementInjection);
                    }
                }
                else
                {
                    PropertyState.Update(0);
                }
            }
        }

        private void CreateActualStateProperty(IDDK ddk)
        {
            if (m_CommandData.ContainsKey(CommandKey.ActualState) && StateText != null && StateText.Length > 1)
            {
                // Each StateText entry is named by its index, so the default texts name 0 and 1
                // inside the 0 to 2 range.
                var validValue = ddk.CreateInt(0, s_IntransitStateValue);
                for (int i = 0; i < StateText.Length; i++)
                {
                    validValue.AddNamedValue(StateText[i], i);
                }
                validValue.NamedValuesOnly = true;

                PropertyActualState = Device.CreateProperty(CommandKey.ActualState.ToString(), HelpId.ActualState, validValue);
                PropertyActualState.Update(0);

                var commandData = m_CommandData[CommandKey.ActualState];
                PropertiesData[PropertyActualState] = commandData;
                // Links the emulator so a simulated state set also produces an actual-state reply.
                m_Emulator.ActualStateCommandData = commandData;
                // Only a getter is registered, because this property is never made writable.
                EmulatorHelper.Add(commandData.CommandInfos.Getter(), m_Emulator.GetActualState);
            }
        }

        private void CreateValveCycleProperties(IDDK ddk)
        {
            var valueValidValue = ddk.CreateInt(s_ValveCycleMin, s_ValveCycleMax);
            // One object is shared by the expire and warning properties. The Off name given to 0
            // in the expire branch therefore also applies to the warning limit.
            var limitValidValue = ddk.CreateInt(s_ValveCycleMin, s_ValveCycleMax);

            // The struct exists if any of the three usage keys is present. Each branch below needs
            // its own key, so it never runs without the struct.
            if (m_CommandData.ContainsKey(CommandKey.UsageCounter) || m_CommandData.ContainsKey(CommandKey.UsageExpireLimit) || m_CommandData.ContainsKey(CommandKey.UsageWarningLimit))
            {
                ValveCycleStruct = Device.CreateStruct(s_ValveCycle, HelpId.ValveCyclesCounter);
                Device.OnBatchPreflightBegin += OnBatchPreflightBegin; 
            }   

            //ValveCycle.Value
            if (m_CommandData.ContainsKey(CommandKey.UsageCounter))
            {
                // The reset command exists only when there is a counter to reset.
                CreateResetValveCycleCommand();

                ValveCycleValueProperty = ValveCycleStruct.CreateStandardProperty(StandardPropertyID.Value, valueValidValue);

                ValveCycleValueProperty.HelpText = HelpId.ValveCyclesCounterValue;
                // Not writable by users. It changes only through device status readings and the
                // reset command.
                ValveCycleValueProperty.Writeable = false;
                ValveCycleValueProperty.AuditLevel = AuditLevel.Off;
                ValveCycleValueProperty.Update(s_ValveCycleValueDefault);

                var commandData = m_CommandData[CommandKey.UsageCounter];
                PropertiesData[ValveCycleValueProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetValveCycleValue, m_Emulator.SetValveCycleValue);

                // The counter becomes the struct's default property for both get and set.
                ValveCycleStruct.DefaultGetProperty = ValveCycleValueProperty;
                ValveCycleStruct.DefaultSetProperty = ValveCycleValueProperty;
            }

            //ValveCycle.Expire
            if (m_CommandData.ContainsKey(CommandKey.UsageExpireLimit))
            {
                // 0 is named Off, matching the Off checks in CheckValveUsage.
                limitValidValue.AddNamedValue(CommonStringId.Off.ToString(), 0);

                ValveCycleExpireProperty = ValveCycleStruct.CreateStandardProperty(StandardPropertyID.ExpireLimit, limitValidValue);

                ValveCycleExpireProperty.Update(s_ValveCycleExpireDefault);
                ValveCycleExpireProperty.Writeable = true;
                ValveCycleExpireProperty.HelpText = HelpId.ValveCyclesCounterError;
                ValveCycleExpireProperty.OnSetProperty += OnSetProperty;

                var commandData = m_CommandData[CommandKey.UsageExpireLimit];
                PropertiesData[ValveCycleExpireProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetValveCycleLimit, m_Emulator.SetValveCycleLimit);
            }

            //ValveCycle.Warning
            if (m_CommandData.ContainsKey(CommandKey.UsageWarningLimit))
            {
                ValveCycleWarningProperty = ValveCycleStruct.CreateStandardProperty(StandardPropertyID.WarningLimit, limitValidValue);

                ValveCycleWarningProperty.Update(s_ValveCycleWarningDefault);
                ValveCycleWarningProperty.Writeable = true;
                ValveCycleWarningProperty.HelpText = HelpId.ValveCyclesCounterWarning;
                ValveCycleWarningProperty.OnSetProperty += OnSetProperty;

                var commandData = m_CommandData[CommandKey.UsageWarningLimit];
                PropertiesData[ValveCycleWarningProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetValveCycleWarning, m_Emulator.SetValveCycleWarning);
            }
        }

        private void CreateCommands(IDDK ddk)
        {
            // The commands use StateText and CommandHelpText entries 0 and 1. Off sends state 0
            // and on sends state 1. Both arrays need two entries even when the state property was
            // not created.
            m_OffCommand = Device.CreateCommand(StateText[0], CommandHelpText[0]);
            m_OnCommand = Device.CreateCommand(StateText[1], CommandHelpText[1]);

            // Same bounds, precision and unit as the duration property.
            var durationValid = ddk.CreateDouble(0.01, 59999.9, 2);
            durationValid.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.unitTime);

            m_OffCommandDurationParameter = m_OffCommand.AddParameter(CommonStringId.Duration.ToString(), HelpId.DeviceStateDuration, durationValid);
            m_OnCommandDurationParameter = m_OnCommand.AddParameter(CommonStringId.Duration.ToString(), HelpId.DeviceStateDuration, durationValid);
            m_OnCommand.OnCommand += OnOnCommand;
            m_OffCommand.OnCommand += OnOffCommand;
        }


        private void OnOffCommand(CommandEventArgs args)
        {
            // The cast gives null when no duration was supplied. DoCommand then only sends the
            // state, without a timer.
            var pv = args.ParameterValue(m_OffCommand.FindParameter(CommonStringId.Duration.ToString())) as IDoubleParameterValue;
            DoCommand(pv, 0);
        }

        private void OnOnCommand(CommandEventArgs args)
        {
            var pv = args.ParameterValue(m_OnCommand.FindParameter(CommonStringId.Duration.ToString())) as IDoubleParameterValue;
            DoCommand(pv, 1);
        }

        /// <summary>
        /// Example: the off command with Duration 5 writes 5 to the duration property, starts a
        /// 5000 ms timer and queues state 0. When the timer fires, the opposite of the state the
        /// property holds at that moment is sent.
        /// </summary>
        private void DoCommand(IDoubleParameterValue duration, Int16 state)
        {
            if (duration != null)
            {
                m_PropertyDuration.Update(duration.Value);
                InitiateDurationTimer();
            }
            DriverHelper.AddCommand(Communication, PropertiesData[PropertyState], state);
        }

        /// <summary>
        /// Created the first time it is read. Keys are the created properties and values their
        /// command data. CreateStatusCommands builds one status command for each entry.
        /// </summary>
        internal IDictionary<IProperty, CommandData> PropertiesData
        {
            get
            {
                if (m_PropertiesData == null)
                {
                    m_PropertiesData = new Dictionary<IProperty, CommandData>();
                }
                return m_PropertiesData;
            }
        }

        private void CreateResetValveCycleCommand()
        {
            // The command name is the Reset command ID joined with "ValveCycle".
            ValveCycleResetCommand = Device.CreateCommand(StandardCommandID.Reset + s_ValveCycle, HelpId.ValveCyclesReset);
            ValveCycleResetCommand.AuditLevel = AuditLevel.Off;
            ValveCycleResetCommand.OnCommand += OnResetCommand;
        }

        private void OnResetCommand(CommandEventArgs args)
        {
            // Writes 0 through the usage counter's command data, so the device clears its count.
            DriverHelper.AddCommand(Communication, m_CommandData[CommandKey.UsageCounter], 0);
        }

        private void OnSetProperty(SetPropertyEventArgs args)
        {
            // Writes to properties that have no command data are ignored.
            if (PropertiesData.ContainsKey(args.Property))
            {
                DriverHelper.AddCommand(Communication, PropertiesData[args.Property], args);
            }
        }

        private void OnSetDurationProperty(SetPropertyEventArgs args)
        {
            // The new duration is stored first, because InitiateDurationTimer reads it.
            DriverHelper.SimplyUpdatePropertyV2(args);
            InitiateDurationTimer();

            // A state with no value counts as 0. The current state is resent so the new duration
            // applies to it.
            var didState = (Int16)PropertyState.Value.GetValueOrDefault();
            DriverHelper.AddCommand(Communication, PropertiesData[PropertyState].Setter(), didState);
        }

        /// <summary>
        /// Does nothing while the duration has no value. Any running timer is disposed first, so
        /// only one countdown exists at a time. Example: a duration of 2.5 gives a 2500 ms
        /// interval. AutoReset false makes it fire only once.
        /// </summary>
        protected void InitiateDurationTimer()
        {
            if (m_PropertyDuration.Value != null)
            {
                if (m_DurationTimer != null)
                {
                    m_DurationTimer.Dispose();
                    m_DurationTimer = null;
                }

                m_DurationTimer = new Timer();
                double m_delaytime;
                m_delaytime = (double)m_PropertyDuration.Value.Value;
                m_DurationTimer.Interval = m_delaytime * 1000;
                m_DurationTimer.Elapsed += new ElapsedEventHandler(OnDurationTimer);
                m_DurationTimer.AutoReset = false;
                m_DurationTimer.Start();
            }
        }

        private void OnDurationTimer(Object sender, ElapsedEventArgs e)
        {
            lock (m_SyncObject)
            {
                var didState = (Int16)PropertyState.Value.GetValueOrDefault();
                // 0 becomes 1, and any other value becomes 0.
                Int16 revertState = didState == 0 ? (Int16)1 : (Int16)0;

                DriverHelper.AddCommand(Communication, PropertiesData[PropertyState].Setter(), revertState);

                // Clearing the duration means later state writes start no new timer until a
                // duration is set again.
                m_PropertyDuration.Update(null);

                //need to call this, clean up the thread when finish and run.
                if (m_DurationTimer != null)
                {
                    m_DurationTimer.Dispose();
                    m_DurationTimer = null;
                }
            }
        }

        /// <summary>
        /// First checks the limits against each other: when both are set and the warning exceeds
        /// the expire limit, only that error is raised. Otherwise the counter is checked, expire
        /// first. Example: with warning 14000 and expire 15000, a count of 14500 gives a warning
        /// and 15000 gives an error.
        /// </summary>
        private void CheckValveUsage()
        {
            if ((ValveCycleWarning != CommonConstants.Off) && (ValveCycleExpire != CommonConstants.Off) && (ValveCycleWarning > ValveCycleExpire))
            {
                Device.AuditMessage(AuditLevel.Error, Resources.WarningExceedsLimit);
            }
            else if (ValveCycleValueProperty != null)
            {
                if (ValveCycleExpire != CommonConstants.Off && ValveCycleValue >= ValveCycleExpire)
                {
                    Device.AuditMessage(AuditLevel.Error, string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.CounterExceedsLimit, s_ValveCycle, ValveCycleValue, ValveCycleExpire));
                }
                else if (ValveCycleWarning != CommonConstants.Off && ValveCycleValue >= ValveCycleWarning)
                {
                    Device.AuditMessage(AuditLevel.Warning, string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.CounterExceedsWarning, s_ValveCycle, ValveCycleValue, ValveCycleWarning));
                }
            }
        }

        private void OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            CheckValveUsage();
        }

        /// <summary>
        /// For an inject valve with an input port, the state reading is handled here and not by the
        /// generic update. The reply updates the property and the input port, may send an injection
        /// increment, and is stored as the previous state.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            var result = new System.Collections.Generic.List<IFirmwareCommand>();
            foreach (var property in PropertiesData.Keys)
            {
                if (InjectValveDevice && InputPort != null && property == PropertyState)
                {
                    result.Add(new FirmwareCommand(PropertiesData[property].Getter(), (byte[] x) =>
                        {
                            // An empty reply leaves every value unchanged.
                            if (x != null)
                            {
                                var didState = DriverHelper.ConvertValue<Int16, Int16>(x);
                                PropertyState.Update(didState);
                                // The input port is true only when the state is 1.
                                InputPort.Update(didState == 1); // InputPort update
                                SendIncrementInjection(didState);
                                PreviousInjectLoadState = didState;
                            }
                        }));
                }

                else
                {
                    result.Add(DriverHelper.CreateUpdateCommand(property, Device, PropertiesData[property], (Action<ushort>)null));
                }
            }
            return result;
        }

        private void OnBroadcast(BroadcastEventArgs args)
        {
            switch (args.Broadcast)
            {
                case Broadcast.RealtimeSampleBegin:
                    RunningSample = true;
                    break;
                case Broadcast.RealtimeSampleEnd:
                    RunningSample = false;
                    break;
            }
        }

        /// <summary>
        /// Sends only on a change from another value to 1 while a sample runs and the
        /// IncrementInjection entry exists. Example: a previous state of 0, a new state of 1 and a
        /// running sample send the increment. A repeated 1 sends nothing.
        /// </summary>
        private void SendIncrementInjection(Int16 value)
        {
            if (m_CommandData.ContainsKey(CommandKey.IncrementInjection) && value == 1 &&
                value != PreviousInjectLoadState && RunningSample)
            {
                DriverHelper.AddCommand(Communication, m_CommandData[CommandKey.IncrementInjection].CommandInfos.Setter(), UserDataHelper.InjectionIncrementParameter);
                // The increment value sent is also logged as user data on the device.
                UserDataHelper.LogUserData(Device, UserDataName.InjectionIncrement, UserDataHelper.InjectionIncrementParameter);
            }
        }

        /// <summary>
        /// Queues the state directly through the setter. Unlike the property write and the
        /// commands, it does not start the duration timer.
        /// </summary>
        public void SetState(UInt16 state)
        {
            DriverHelper.AddCommand(Communication, PropertiesData[PropertyState].Setter(), state);
        }

        /// <summary>
        /// The Elapsed handler is detached before the timer is closed and disposed. Nothing is
        /// released when disposing is false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_DurationTimer != null)
                {
                    m_DurationTimer.Elapsed -= OnDurationTimer;
                    m_DurationTimer.Close();
                    m_DurationTimer.Dispose();
                    m_DurationTimer = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
