/*
 * Represents one power supply channel as a DDK device placed under an owner device, with
 * properties for on/off mode, fixed configuration and type, current, voltage and power limits, set
 * points and measured values. A write to a writable property does not change the value directly:
 * its handler queues the matching firmware command from the channel's CommandsData on
 * Communication. Every command is also registered with a nested emulator that keeps simulated
 * values and answers get and set packets. Status polling is limited to tagged getters whose
 * command belongs to this channel. After a connect, the configured current and voltage limits are
 * sent to the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CmHelpers;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;
using DriverHelper = Mivotor.Torrerix.DDK.IC.CommonV2.DriverHelper;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Preflight support is the HasCommand flag, backed by a Preflight object that is replaced each
    /// time the device starts a preflight.
    /// </summary>
    internal class PowerSupplyChannel : ConnectableSymbolGroup, IPreflightDevice
    {
        /// <summary>
        /// Zero start values shared by the measured-value properties and by the emulator's set
        /// point and measured fields.
        /// </summary>
        private static readonly float s_DefaultCurrent = 0.0f;
        private static readonly float s_DefaultVoltage = 0.0f;

        private static readonly string s_ModelNo = "Integrion-PS";
        private static readonly string s_CurrentLimit = "CurrentLimit";
        private static readonly string s_CurrentSetPoint = "CurrentSet";
        private static readonly string s_InstantaneousCurrent = "Current";
        private static readonly string s_VoltageLimit = "VoltageLimit";
        private static readonly string s_VoltageSetPoint = "VoltageSet";
        private static readonly string s_InstantaneousVoltage = "Voltage";
        private static readonly string s_PowerLimit = "PowerLimit";

        /// <summary>
        /// The boolean type property shows index 0 for value 0 and index 1 for value 1, so this
        /// order must follow the int values that PowerSupplyType casts to.
        /// </summary>
        private static readonly string[] s_Type = new[] { "ConstantCurrent", "ConstantVoltage" };
        private static readonly string s_Configuration = "Configuration";
        private static readonly string s_PowerSupplyType = "PowerSupplyType";
        
        /// <summary>
        /// Upper end of the power limit range, in milliwatts, and the emulator's starting power
        /// limit.
        /// </summary>
        private static readonly float s_PowerMax = 6300f;

        /// <summary>
        /// The size of the property caching the device name. Increment this number and recompile if
        /// the name of the largest device supported by the driver is increased.
        /// </summary>
        private static readonly int m_MainDeviceNameSize = 24;

        private readonly IDDK m_Ddk;
        private readonly IDevice m_Owner;
        /// <summary>
        /// Assigned in CreateDevice, so it is not readonly; every property below is created on it.
        /// </summary>
        private IDevice m_Device;
        private readonly PowerSupplyChannelInfo m_PowerSupplyChannelInfo;

        private IStringProperty m_ModelNoProperty;
        internal IStringProperty m_MainDeviceNameProperty;

        /// <summary>
        /// Copied from the channel info in the constructor and used as the top of every current
        /// range; the voltage maximum works the same way for voltage.
        /// </summary>
        private readonly float m_CurrentLimitMax;
        private readonly float m_VoltageLimitMax;

        /// <summary>
        /// Keys into CommandsData. CreateProperties looks up all eight keys, so the channel info
        /// must hold every one of them before construction.
        /// </summary>
        public enum CommandKey
        {
            Mode,
            CurrentLimit,
            VoltageLimit,
            PowerLimit,
            CurrentSetPoint,
            VoltageSetPoint,
            InstantaneousCurrent,
            InstantaneousVoltage,
        }

        /// <summary>
        /// Order matters here: the emulator receives the channel info first, which replaces its
        /// default limits. The maxima are copied before CreateProperties builds its ranges from
        /// them, and CreateDevice must run first because the properties are created on m_Device.
        /// </summary>
        public PowerSupplyChannel(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, PowerSupplyChannelInfo powerSupplyChannelInfo)
        {
            m_Ddk = ddk;
            m_Owner = owner;
            CommunicationProvider = communicationProvider;
            m_PowerSupplyChannelInfo = powerSupplyChannelInfo;
            m_Emulator.PowerSupplyChannelInfo = powerSupplyChannelInfo;

            m_CurrentLimitMax = m_PowerSupplyChannelInfo.CurrentLimit;
            m_VoltageLimitMax = m_PowerSupplyChannelInfo.VoltageLimit;

            CreateDevice();
            CreateProperties();
        }

        /// <summary>
        /// A fresh Preflight starts with HasCommand false, so a flag left over from an earlier
        /// preflight does not carry into this one.
        /// </summary>
        private void OnPreflightBegin(PreflightEventArgs args)
        {
            PreflightData = new Preflight();
        }


        /// <summary>
        /// Returns false until the first preflight has begun and PreflightData exists.
        /// </summary>
        public bool HasCommand
        {
            get { return PreflightData != null && PreflightData.HasCommand; }
        }

        internal Preflight PreflightData { get; set; }


        /// <summary>
        /// Field initializers run before the constructor body, so the constructor can already
        /// assign the emulator's channel info.
        /// </summary>
        private readonly PowerSupplyChannelEmulator m_Emulator = new PowerSupplyChannelEmulator();

        internal class Preflight
        {
            internal bool HasCommand { get; set; }
        }

        #region Device and Property
        private void CreateDevice()
        {
            m_Device = m_Ddk.CreateDevice(m_PowerSupplyChannelInfo.DeviceName, HelpId.PowerSupplyChannelDevice);
            m_Device.SetOwner(m_Owner);


            // Hooked here so that PreflightData is reset for each preflight of this channel's
            // device.
            m_Device.OnPreflightBegin += OnPreflightBegin;
        }


        private IIntProperty ConfigurationProperty { get; set; }

        public IIntProperty TypeProperty { get; private set; }

        /// <summary>
        /// Each measured property carries two status ids, one per channel. CreateStatusCommands
        /// keeps only the one whose command appears in this channel's CommandsData.
        /// </summary>
        [GetStatus(Commands.s_Ps21ModeId, "PS21 PS mode", typeof(short))]
        [GetStatus(Commands.s_Ps22ModeId, "PS22 PS mode", typeof(short))]
        public IIntProperty ModeProperty { get; private set; }

        [GetStatus(Commands.s_Ps21CurrentLimitId, "PS21 current limit", typeof(float))]
        [GetStatus(Commands.s_Ps22CurrentLimitId, "PS22 current limit", typeof(float))]
        public IDoubleProperty CurrentLimitProperty { get; private set; }

        [GetStatus(Commands.s_Ps21CurrentSetPointId, "PS21 current set point", typeof(float))]
        [GetStatus(Commands.s_Ps22CurrentSetPointId, "PS22 current set point", typeof(float))]
        public IDoubleProperty CurrentSetPointProperty { get; private set; }

        [GetStatus(Commands.s_Ps21CurrentId, "PS21 current", typeof(float))]
        [GetStatus(Commands.s_Ps22CurrentId, "PS22 current", typeof(float))]
        public IDoubleProperty InstantaneousCurrentProperty { get; private set; }

        [GetStatus(Commands.s_Ps21VoltageLimitId, "PS21 voltage limit", typeof(float))]
        [GetStatus(Commands.s_Ps22VoltageLimitId, "PS22 voltage limit", typeof(float))]
        public IDoubleProperty VoltageLimitProperty { get; private set; }

        [GetStatus(Commands.s_Ps21VoltageSetPointId, "PS21 voltage set point", typeof(float))]
        [GetStatus(Commands.s_Ps22VoltageSetPointId, "PS22 voltage set point", typeof(float))]
        public IDoubleProperty VoltageSetPointProperty { get; private set; }

        [GetStatus(Commands.s_Ps21VoltageId, "PS21 voltage", typeof(float))]
        [GetStatus(Commands.s_Ps22VoltageId, "PS22 voltage", typeof(float))]
        public IDoubleProperty InstantaneousVoltageProperty { get; private set; }

        [GetStatus(Commands.s_Ps21PowerLimitId, "PS21 power limit", typeof(float))]
        [GetStatus(Commands.s_Ps22PowerLimitId, "PS22 power limit", typeof(float))]
        public IDoubleProperty PowerLimitProperty { get; private set; }

        /// <summary>
        /// Builds the properties in groups. Each writable property gets a handler that queues its
        /// command with the incoming args, and each command gets emulator get and set handlers.
        /// </summary>
        private void CreateProperties()
        {

            #region Mode
            // A boolean property with Off and On labels. It starts at Off, which matches the
            // emulator's starting mode.
            ModeProperty = m_Device.
                CreateBooleanProperty(CommonStringId.Mode.ToString(), HelpId.PowerSupplyMode, CommonStringId.Off.ToString(), CommonStringId.On.ToString());
            ModeProperty.Update((int)Switch.Off);
            ModeProperty.AuditLevel = AuditLevel.Low;
            ModeProperty.Writeable = true;

            ModeProperty.OnSetProperty += delegate(SetPropertyEventArgs args)
            {
                DriverHelper.AddCommand(Communication, m_PowerSupplyChannelInfo.CommandsData[CommandKey.Mode], args);
            };

            EmulatorHelper.Add(m_PowerSupplyChannelInfo.CommandsData[CommandKey.Mode].CommandInfos, m_Emulator.GetMode, m_Emulator.SetMode);
            #endregion Mode

            #region ChannelConfiguration & PowerSupplyType
            // The range runs from the first list entry to the last, so the list needs at least one
            // entry and its first and last entries must be the lowest and highest values.
            // NamedValuesOnly then accepts only the listed entries, not every number in that
            // range.
            var modeVal = m_Ddk.CreateInt((int)m_PowerSupplyChannelInfo.ChannelConfigurationList[0], (int)m_PowerSupplyChannelInfo.ChannelConfigurationList[m_PowerSupplyChannelInfo.ChannelConfigurationList.Count - 1]);
            foreach (var item in m_PowerSupplyChannelInfo.ChannelConfigurationList)
            {
                modeVal.AddNamedValue(item.ToString(), (int)item);
            }
            modeVal.NamedValuesOnly = true;

            ConfigurationProperty = m_Device.CreateProperty(s_Configuration, HelpId.PowerSupplyConfiguration, modeVal);
            ConfigurationProperty.Update((int)m_PowerSupplyChannelInfo.ChannelConfiguration);
            ConfigurationProperty.AuditLevel = AuditLevel.Low;
            // Configuration and type come from the channel info and are shown only; no command is
            // tied to them.
            ConfigurationProperty.Writeable = false;

            TypeProperty = m_Device.CreateBooleanProperty(s_PowerSupplyType, HelpId.PowerSupplyType, s_Type[0], s_Type[1]);
            TypeProperty.Update((int)m_PowerSupplyChannelInfo.PowerSupplyType);
            TypeProperty.AuditLevel = AuditLevel.Low;
            TypeProperty.Writeable = false;
            #endregion ChannelConfiguration & PowerSupplyType

            #region Current

            // One range object is shared by the current limit, the set point and the measured
            // current. For example, a CurrentLimit of 250 gives 0 to 250 microamperes for all
            // three.
            var currentLimitVal = m_Ddk.CreateDouble(0, m_CurrentLimitMax, 1);
            currentLimitVal.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Microampere);

            #region CurrentLimit
            CurrentLimitProperty = m_Device.CreateProperty(s_CurrentLimit, HelpId.CurrentLimit, currentLimitVal);
            CurrentLimitProperty.AuditLevel = AuditLevel.Low;
            CurrentLimitProperty.Update(m_PowerSupplyChannelInfo.CurrentLimit);
            // The limit is read-only here, yet the emulator still gets a set handler because
            // DoTasksAfterConnect sends the limit setter to the device.
            CurrentLimitProperty.Writeable = false;
            EmulatorHelper.Add(m_PowerSupplyChannelInfo.CommandsData[CommandKey.CurrentLimit].CommandInfos, m_Emulator.GetCurrentLimit,
                            m_Emulator.SetCurrentLimit);
            #endregion CurrentLimit

            #region CurrentSetPoint
            CurrentSetPointProperty = m_Device.CreateProperty(s_CurrentSetPoint, HelpId.CurrentSetPoint, currentLimitVal);
            // Only the set point of the quantity this supply regulates is writable. The other set
            // point is read-only and audited only at Detail level.
            if (m_PowerSupplyChannelInfo.PowerSupplyType == ConstantType.ConstantCurrent)
            {
                CurrentSetPointProperty.AuditLevel = AuditLevel.Low;
                CurrentSetPointProperty.Writeable = true;
            }
            else
            {
                CurrentSetPointProperty.AuditLevel = AuditLevel.Detail;
                CurrentSetPointProperty.Writeable = false;
            }
            // Shows the limit, not zero, until a status read replaces it. The emulator's set point
            // starts at zero.
            CurrentSetPointProperty.Update(m_PowerSupplyChannelInfo.CurrentLimit);
            CurrentSetPointProperty.OnSetProperty += delegate(SetPropertyEventArgs args)
            {
                DriverHelper.AddCommand(Communication, m_PowerSupplyChannelInfo.CommandsData[CommandKey.CurrentSetPoint], args);
            };
            EmulatorHelper.Add(m_PowerSupplyChannelInfo.CommandsData[CommandKey.CurrentSetPoint].CommandInfos, m_Emulator.GetCurrentSetPoint,
                       m_Emulator.SetCurrentSetPoint);

            #endregion CurrentSetPoint

            #region InstantaneousCurrent
            InstantaneousCurrentProperty = m_Device.CreateProperty(s_InstantaneousCurrent, HelpId.InstantaneiouCurrent, currentLimitVal);
            InstantaneousCurrentProperty.AuditLevel = AuditLevel.Low;
            InstantaneousCurrentProperty.Update(s_DefaultCurrent);
            InstantaneousCurrentProperty.Writeable = false;
            // Only a getter is registered, because the measured current is never written; its
            // emulator value changes only as a side effect of SetCurrentSetPoint.
            EmulatorHelper.Add(m_PowerSupplyChannelInfo.CommandsData[CommandKey.InstantaneousCurrent].Getter(), m_Emulator.GetInstantaneousCurrent);
            #endregion InstantaneousCurrent

            #endregion Current

            #region Voltage
            // Same pattern as current, but in millivolts, with the voltage maximum from the
            // channel info and 0 passed where current used 1.
            var voltageLimitVal = m_Ddk.CreateDouble(0, m_VoltageLimitMax, 0);
            voltageLimitVal.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Millivolt);

            #region VoltageLimit
            VoltageLimitProperty = m_Device.CreateProperty(s_VoltageLimit, HelpId.VoltageLimit, voltageLimitVal);
            VoltageLimitProperty.AuditLevel = AuditLevel.Low;
            VoltageLimitProperty.Update(m_PowerSupplyChannelInfo.VoltageLimit);
            VoltageLimitProperty.Writeable = false;
            EmulatorHelper.Add(m_PowerSupplyChannelInfo.CommandsData[CommandKey.VoltageLimit].CommandInfos, m_Emulator.GetVoltageLimit,
                     m_Emulator.SetVoltageLimit);

            #endregion VoltageLimit

            #region VoltageSetPoint
            VoltageSetPointProperty = m_Device.CreateProperty(s_VoltageSetPoint, HelpId.VoltageSetPoint, voltageLimitVal);
            if (m_PowerSupplyChannelInfo.PowerSupplyType == ConstantType.ConstantVoltage)
            {
                VoltageSetPointProperty.AuditLevel = AuditLevel.Low;
                VoltageSetPointProperty.Writeable = true;
            }
            else
            {
                VoltageSetPointProperty.AuditLevel = AuditLevel.Detail;
                VoltageSetPointProperty.Writeable = false;
            }
            VoltageSetPointProperty.Update(m_PowerSupplyChannelInfo.VoltageLimit);
            VoltageSetPointProperty.OnSetProperty += delegate(SetPropertyEventArgs args)
            {
                DriverHelper.AddCommand(Communication, m_PowerSupplyChannelInfo.CommandsData[CommandKey.VoltageSetPoint], args);
            };
            EmulatorHelper.Add(m_PowerSupplyChannelInfo.CommandsData[CommandKey.VoltageSetPoint].CommandInfos, m_Emulator.GetVoltageSetPoint,
                  m_Emulator.SetVoltageSetPoint);

            #endregion VoltageSetPoint

            #region InstantaneousVoltage
            InstantaneousVoltageProperty = m_Device.CreateProperty(s_InstantaneousVoltage, HelpId.InstantaneousVoltage, voltageLimitVal);
            InstantaneousVoltageProperty.AuditLevel = AuditLevel.Low;
            InstantaneousVoltageProperty.Update(s_DefaultVoltage);
            InstantaneousVoltageProperty.Writeable = false;
            EmulatorHelper.Add(m_PowerSupplyChannelInfo.CommandsData[CommandKey.InstantaneousVoltage].Getter(), m_Emulator.GetInstantaneousVoltage);

            #endregion InstantaneousVoltage

            #endregion Voltage

            #region Power

            // Range 0 to 6300 milliwatts. The property starts at 0, while the emulator's power
            // limit starts at the maximum.
            var powerLimitVal = m_Ddk.CreateDouble(0, s_PowerMax, 0);
            powerLimitVal.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Milliwatt);

            PowerLimitProperty = m_Device.CreateProperty(s_PowerLimit, HelpId.PowertLimit, powerLimitVal);
            PowerLimitProperty.AuditLevel = AuditLevel.Low;
            PowerLimitProperty.Update(0);
            PowerLimitProperty.Writeable = true;

            PowerLimitProperty.OnSetProperty += delegate(SetPropertyEventArgs args)
                    {
                        DriverHelper.AddCommand(Communication, m_PowerSupplyChannelInfo.CommandsData[CommandKey.PowerLimit], args);
                    };
            EmulatorHelper.Add(m_PowerSupplyChannelInfo.CommandsData[CommandKey.PowerLimit].CommandInfos, m_Emulator.GetPowerLimit,
                   m_Emulator.SetPowerLimit);

            #endregion Power

            // The string is sized to the exact length of the model text, so a longer model string
            // would not fit.
            m_ModelNoProperty = m_Device.CreateStandardProperty(StandardPropertyID.ModelNo, m_Ddk.CreateString(s_ModelNo.Length));
            m_ModelNoProperty.AuditLevel = AuditLevel.Detail;
            m_ModelNoProperty.Update(s_ModelNo);

            // No value is written here, so the property stays empty until code outside this class
            // updates the internal field.
            var stringValue = m_Ddk.CreateString(m_MainDeviceNameSize);

            m_MainDeviceNameProperty = m_Device.CreateProperty(Definitions.PumpDeviceName, HelpId.PumpDeviceName, stringValue);
            m_MainDeviceNameProperty.AuditLevel = AuditLevel.Detail;
        }

        #endregion Device and Property

        #region Emulator
        /// <summary>
        /// Each Get method builds a reply carrying the stored value. Each Set method passes its
        /// field by ref, so the value carried in the request is stored for later Get calls.
        /// </summary>
        private class PowerSupplyChannelEmulator
        {
            private short m_Mode = (short)Switch.Off;

            /// <summary>
            /// These starting limits of 250 and 24 are replaced as soon as PowerSupplyChannelInfo
            /// is assigned.
            /// </summary>
            private float m_CurrentLimit = 250f;
            private float m_CurrentSetPoint = s_DefaultCurrent;
            private float m_InstantaneousCurrent = s_DefaultCurrent;

            private float m_VoltageLimit = 24f;
            private float m_VoltageSetPoint = s_DefaultVoltage;
            private float m_InstantaneousVoltage = s_DefaultVoltage;

            private float m_PowerLimit = s_PowerMax;

            private PowerSupplyChannelInfo m_PowerSupplyChannelInfo;
            internal PowerSupplyChannelInfo PowerSupplyChannelInfo
            {
                get { return m_PowerSupplyChannelInfo; }
                // Also copies the configured limits, so emulated limit reads match the channel
                // info. A null value throws here.
                set
                {
                    m_PowerSupplyChannelInfo = value;
                    m_CurrentLimit = value.CurrentLimit;
                    m_VoltageLimit = value.VoltageLimit;
                }
            }

            public byte[] GetMode(byte[] data)
            {
                return data.DefaultGetResponse(m_Mode);
            }
            public byte[] SetMode(byte[] data)
            {
                return data.DefaultSetResponse(ref m_Mode);
            }

            public byte[] GetCurrentLimit(byte[] data)
            {
                return data.DefaultGetResponse(m_CurrentLimit);
            }
            public byte[] SetCurrentLimit(byte[] data)
            {
                return data.DefaultSetResponse(ref m_CurrentLimit);
            }

            public byte[] GetCurrentSetPoint(byte[] data)
            {
                return data.DefaultGetResponse(m_CurrentSetPoint);
            }
            /// <summary>
            /// Stores the new set point, then, if a measured-current command exists, adds a second
            /// reply for it. That reply's lambda copies the set point into the measured value, so
            /// setting 120 makes the next GetInstantaneousCurrent return 120 as well. Both replies
            /// are joined into one byte array.
            /// </summary>
            public byte[] SetCurrentSetPoint(byte[] data)
            {
                var belowResponsePackets = data.DefaultSetResponse(ref m_CurrentSetPoint);
                byte[] additionalCurrentPackets = null;
                if (PowerSupplyChannelInfo.CommandsData.ContainsKey(CommandKey.InstantaneousCurrent))
                {
                    Func<float> belowGetMethod = () =>
                    {
                        m_InstantaneousCurrent = m_CurrentSetPoint;
                        return m_InstantaneousCurrent;
                    };
                    additionalCurrentPackets = belowGetMethod.CreateSimulateResponse(PowerSupplyChannelInfo.CommandsData[CommandKey.InstantaneousCurrent].Getter(), ref m_InstantaneousCurrent);
                }
                return new List<byte[]> { belowResponsePackets, additionalCurrentPackets }.PacketListToBytesArray();

            }

            public byte[] GetInstantaneousCurrent(byte[] data)
            {
                return data.DefaultGetResponse(m_InstantaneousCurrent);
            }



            public byte[] GetVoltageLimit(byte[] data)
            {
                return data.DefaultGetResponse(m_VoltageLimit);
            }
            public byte[] SetVoltageLimit(byte[] data)
            {
                return data.DefaultSetResponse(ref m_VoltageLimit);

            }

            public byte[] GetVoltageSetPoint(byte[] data)
            {
                return data.DefaultGetResponse(m_VoltageSetPoint);
            }
            /// <summary>
            /// Same as SetCurrentSetPoint: setting 5000 stores it and moves the emulated measured
            /// voltage to 5000 in an added reply.
            /// </summary>
            public byte[] SetVoltageSetPoint(byte[] data)
            {
                var belowResponsePackets = data.DefaultSetResponse(ref m_VoltageSetPoint);
                byte[] additionalVoltagePackets = null;
                if (PowerSupplyChannelInfo.CommandsData.ContainsKey(CommandKey.InstantaneousVoltage))
                {
                    Func<float> belowGetMethod = () =>
                    {
                        m_InstantaneousVoltage = m_VoltageSetPoint;
                        return m_InstantaneousVoltage;
                    };
                    additionalVoltagePackets = belowGetMethod.CreateSimulateResponse(PowerSupplyChannelInfo.CommandsData[CommandKey.InstantaneousVoltage].Getter(), ref m_InstantaneousVoltage);
                }
                return new List<byte[]> { belowResponsePackets, additionalVoltagePackets }.PacketListToBytesArray();

            }

            public byte[] GetInstantaneousVoltage(byte[] data)
            {
                return data.DefaultGetResponse(m_InstantaneousVoltage);
            }



            public byte[] GetPowerLimit(byte[] data)
            {
                return data.DefaultGetResponse(m_PowerLimit);
            }
            /// <summary>
            /// Nothing links the power limit to the current or voltage values; it is only stored
            /// and returned.
            /// </summary>
            public byte[] SetPowerLimit(byte[] data)
            {
                return data.DefaultSetResponse(ref m_PowerLimit);
            }
        }
        #endregion Emulator

        /// <summary>
        /// The calibration device shares this channel's communication provider and is created under
        /// this channel's device.
        /// </summary>
        public IConnectableSymbolGroup CreateCalibrationDevice(IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
        {
            return new CrTcCalibration(m_Ddk, CommunicationProvider, m_Device, commandsData);
        }

        /// <summary>
        /// Keeps a GetStatus attribute only when its command info equals the first CommandInfos
        /// entry of some CommandsData value. Of each PS21 and PS22 pair on the properties, only the
        /// ids this channel configures are polled.
        /// </summary>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            return FirmwareCommand.CreateConditionalStatusCommands(
                              this, getStatus => m_PowerSupplyChannelInfo.CommandsData.Values.Any(item => getStatus.FirmwareCommandInfo.Equals(item.CommandInfos.First()))).ToList();
        }

        /// <summary>
        /// Runs the base connect steps first, then queues the current and voltage limit setters
        /// with the configured values, so the device limits match the read-only limit properties.
        /// </summary>
        public override void DoTasksAfterConnect()
        {
            base.DoTasksAfterConnect();
            DriverHelper.AddCommand(Communication,
                                       m_PowerSupplyChannelInfo.CommandsData[CommandKey.CurrentLimit].Setter(), m_PowerSupplyChannelInfo.CurrentLimit);
            DriverHelper.AddCommand(Communication,
                            m_PowerSupplyChannelInfo.CommandsData[CommandKey.VoltageLimit].Setter(), m_PowerSupplyChannelInfo.VoltageLimit);
        }

    }
}
