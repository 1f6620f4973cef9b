/*
 * Builds the driver device for the electrolytic components on connectors A to F: suppressors,
 * CR-TCs, eluent generators and auxiliary power supply channels, each created only when checked in
 * the configuration. The constructor calls its steps in a fixed order. It creates the device, then
 * the sub-devices, which fill m_Electrolytics with one ConfiguredElectrolytic per occupied
 * connector. It then creates the per-connector channel-type properties and sets them from what
 * each connector holds. Hardware option changes and preflight-end events keep each connector's
 * ConfigurableState and audit trail current, and a broadcast-armed stopwatch, checked on each
 * timer tick, sends the eluent type seen. The nested Emulator answers the same get and set
 * commands registered with EmulatorHelper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Owns the electrolytics device and its sub-device symbol groups, adding each created
    /// sub-device to the shared m_SymbolGroups list supplied by the caller.
    /// </summary>
    internal class ElectrolyticsGroup : ConnectableTimerSymbolGroup
    {
        /// <summary>
        /// Maps the three-channel board to the name of its serial-number property. The key is also
        /// used to look up the board's saved configuration node before the property is created.
        /// </summary>
        private static readonly IDictionary<InstalledHardware, string> m_3ChannelDictionary
            = new Dictionary<InstalledHardware, string>
            {
                { InstalledHardware.ThreeChannelBoard, "3ChannelBoardSerialNo" }
            };

        /// <summary>
        /// Same mapping for the two- and one-channel boards. At most one property is created from
        /// this dictionary, because the creating methods return on the first key whose saved node
        /// is checked.
        /// </summary>
        private static readonly IDictionary<InstalledHardware, string> m_2Or1ChannelDictionary
            = new Dictionary<InstalledHardware, string>
            {
                { InstalledHardware.TwoChannelBoard, "2ChannelBoardSerialNo" },
                { InstalledHardware.OneChannelBoard, "1ChannelBoardSerialNo" }
            };

        /// <summary>
        /// Indexes into the Emulator's m_ChannelTypes array; Count equals that array's length of
        /// three.
        /// </summary>
        internal enum ConfigurableChannel
        {
            ChannelB = 0,
            ChannelD,
            ChannelE,
            Count,
        }

        /// <summary>
        /// Values written to the non-configurable connectors A and F. UpdatePropertiesStates also
        /// writes its Suppressor value of 1 to connector C, where 1 is
        /// ChannelCType.EluentGenerator.
        /// </summary>
        internal enum ChannelAOrFType
        {
            Not_Installed = 0,
            Suppressor = 1
        }

        internal enum ChannelBType
        {
            Not_Installed = 0,
            CR_TC = 1,
            EluentGenerator = 2
        }

        internal enum ChannelCType
        {
            Not_Installed = 0,
            EluentGenerator = 1
        }

        /// <summary>
        /// Values of the connector D property. The two power-supply values are produced as the
        /// configured ConstantType value plus one in UpdatePropertiesStates.
        /// </summary>
        internal enum ChannelDType
        {
            Not_Installed = 0,
            AUX_PS_1_Constant_Current = 1,
            AUX_PS_1_Constant_Voltage = 2,
            Suppressor = 3,
            CR_TC = 4,
        }
        /// <summary>
        /// Values of the connector E property; as for D, the power-supply values come from the
        /// ConstantType value plus one.
        /// </summary>
        internal enum ChannelEType
        {
            Not_Installed = 0,
            AUX_PS_2_Constant_Current = 1,
            AUX_PS_2_Constant_Voltage = 2,
            EluentGenerator = 3,
        }

        /// <summary>
        /// Keys into the caller-supplied CommandDictionary; features whose key is absent get no
        /// property or emulator handler.
        /// </summary>
        internal enum CommandKey
        {
            EluentTypeSeen = 0,
            OneWireDataReady,
            Channel3BoardSerialNo,
            Channel2Or1BoardSerialNo
        }

        /// <summary>
        /// Prefix that turns a serial-number property name into the name of its writable
        /// counterpart, for example "Set3ChannelBoardSerialNo".
        /// </summary>
        private static readonly string s_Set = "Set";

        /// <summary>
        /// Written to the standard ModelNo property, whose string type is sized to exactly this
        /// text's length.
        /// </summary>
        private static readonly string s_ModelNo = "Integrion-Electrolytics";

        private static readonly string s_OneWireDataReady = "OneWireDataReady";

        /// <summary>
        /// Initial emulated channel types for B, D and E, in ConfigurableChannel order.
        /// </summary>
        private static readonly short s_DefaultB = 1;
        private static readonly short s_DefaultD = 1;
        private static readonly short s_DefaultE = 1;
        private static readonly short s_DefaultEluentTypeSeen = 31;
        /// <summary>
        /// OnTimeElapsed sends the eluent type seen only once the stopwatch has passed this many
        /// milliseconds after an OnEnableStandby broadcast.
        /// </summary>
        private static readonly int s_SetEluentTypeTime = 30000; // 30 seconds

        /// <summary>
        /// Per-connector description: the property name, the enum type giving its named values, the
        /// firmware command carrying the assignment, the configuration nodes that may occupy the
        /// connector, and whether the connector is configurable. Only D and E have a CommandId, so
        /// only they are sent to the module and polled in status commands. B is configurable but is
        /// only logged.
        /// </summary>
        internal static readonly Dictionary<Connector, ConfigurableChannelInfo> m_ConnectorInfos
            = new Dictionary<Connector, ConfigurableChannelInfo>
        {
            { Connector.A, new ConfigurableChannelInfo("ConnectorAType", typeof(ChannelAOrFType), CommandId.None,
            new List<ConfigNode>() { ConfigNode.Suppressor }, false) },
            { Connector.B, new ConfigurableChannelInfo("ConnectorBType", typeof(ChannelBType), CommandId.None,
            new List<ConfigNode>() { ConfigNode.CR_TC, ConfigNode.EluentGenerator3 }, true) },
            { Connector.C, new ConfigurableChannelInfo("ConnectorCType", typeof(ChannelCType), CommandId.None,
            new List<ConfigNode>() { ConfigNode.EluentGenerator }, false) },
            { Connector.D, new ConfigurableChannelInfo("ConnectorDType", typeof(ChannelDType), CommandId.ChannelDType,
            new List<ConfigNode>
            {   { ConfigNode.PS21 },
                { ConfigNode.Suppressor2 },
                { ConfigNode.CR_TC2 }
            }, true) },
            { Connector.E, new ConfigurableChannelInfo("ConnectorEType", typeof(ChannelEType), CommandId.ChannelEType,
            new List<ConfigNode>() {ConfigNode.PS22, ConfigNode.EluentGenerator2 }, true) },
            { Connector.F, new ConfigurableChannelInfo("ConnectorFType", typeof(ChannelAOrFType), CommandId.None,
            new List<ConfigNode>() { ConfigNode.Suppressor3 }, false) }
        };

        /// <summary>
        /// Used as the size for the main device property containing the
        /// name of the current device (IC Pump, CP pump, etc).
        /// </summary>
        private static readonly int m_MainDeviceNameSize = 24;

        /// <summary>
        /// Emulates the module's answers for the commands this group registers with EmulatorHelper,
        /// holding the last value written for each one.
        /// </summary>
        private class Emulator
        {
            /// <summary>
            /// Holds GetChannelDType then GetChannelEType, in the order the constructor adds them.
            /// </summary>
            internal List<Func<byte[], byte[]>> Getters
            {
                get { return m_Getters; }
            }

            /// <summary>
            /// Holds SetChannelDType then SetChannelEType; CreateProperties picks entries by
            /// position, so this order matters.
            /// </summary>
            internal List<Func<byte[], byte[]>> Setters
            {
                get { return m_Setters; }
            }

            /// <summary>
            /// Indexed by ConfigurableChannel: 0 is B, 1 is D, 2 is E.
            /// </summary>
            private readonly short[] m_ChannelTypes = { s_DefaultB, s_DefaultD, s_DefaultE };
            private readonly List<Func<byte[], byte[]>> m_Getters = new List<Func<byte[], byte[]>>();
            private readonly List<Func<byte[], byte[]>> m_Setters = new List<Func<byte[], byte[]>>();
            private short m_EluentTypeSeen = s_DefaultEluentTypeSeen;
            private short m_OneWireDataReady = 15;
            /// <summary>
            /// Both emulated serial numbers start as the empty serial-number firmware string until
            /// a set command writes them.
            /// </summary>
            private FirmwareString m_3ChannelBoardSerialNumber = FirmwareString.EmptySerialNumberFirmwareString;
            private FirmwareString m_2Or1ChannelBoardSerialNumber = FirmwareString.EmptySerialNumberFirmwareString;

            /// <summary>
            /// List positions are fixed here: index 0 is channel D and index 1 is channel E in both
            /// lists.
            /// </summary>
            internal Emulator()
            {
                m_Getters.Add(GetChannelDType);
                m_Getters.Add(GetChannelEType);
                m_Setters.Add(SetChannelDType);
                m_Setters.Add(SetChannelEType);
            }

            /// <summary>
            /// Passes the D slot by reference so the helper can store the value carried by the set
            /// command.
            /// </summary>
            internal byte[] SetChannelDType(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ChannelTypes[(int)ConfigurableChannel.ChannelD]);
            }

            internal byte[] GetChannelDType(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ChannelTypes[(int)ConfigurableChannel.ChannelD]);
            }

            internal byte[] SetChannelEType(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ChannelTypes[(int)ConfigurableChannel.ChannelE]);
            }

            internal byte[] GetChannelEType(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ChannelTypes[(int)ConfigurableChannel.ChannelE]);
            }

            /// <summary>
            /// Registered only when CommandDictionary has an EluentTypeSeen entry; no getter is
            /// registered for this value.
            /// </summary>
            internal byte[] SetEluentTypeSeen(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_EluentTypeSeen);
            }

            /// <summary>
            /// Reports the fixed emulated ready value of 15, matching the initial value of
            /// OneWireDataReadyProperty.
            /// </summary>
            internal byte[] GetOneWireDataReady(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_OneWireDataReady);
            }

            /// <summary>
            /// Bound to the three-channel serial getter command by CreateBoardSerialNumberProperty
            /// when that board's property is created.
            /// </summary>
            public byte[] Get3ChannelBoardSerialNumber(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_3ChannelBoardSerialNumber);
            }

            /// <summary>
            /// Bound to the three-channel serial setter by CreateSetBoardSerialNumberProperty, so a
            /// later get returns the value written here.
            /// </summary>
            public byte[] Set3ChannelBoardSerialNumber(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_3ChannelBoardSerialNumber);
            }

            /// <summary>
            /// Serves the serial-number getter command of whichever two- or one-channel board
            /// property was created.
            /// </summary>
            public byte[] Get2Or1ChannelBoardSerialNumber(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_2Or1ChannelBoardSerialNumber);
            }

            /// <summary>
            /// Stores the value written to the two- or one-channel board's serial number, so a
            /// later get returns it.
            /// </summary>
            public byte[] Set2Or1ChannelBoardSerialNumber(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_2Or1ChannelBoardSerialNumber);
            }
        }

        /// <summary>
        /// One emulator per group; its handlers are registered in CreateProperties and the
        /// serial-number property methods.
        /// </summary>
        private readonly Emulator m_Emulator = new Emulator();

        private bool RunningSample { get; set; }

        /// <summary>
        /// Supplied by the caller; CreateStatusCommands polls a GetStatus only if its command info
        /// is the first command info of one of these entries.
        /// </summary>
        internal IDictionary<CommandKey, CommandData> CommandDictionary { get; set; }

        /// <summary>
        /// Runs across timer ticks and is reset on standby and after the eluent type is sent;
        /// OnTimeElapsed reads it to time the delay.
        /// </summary>
        private Stopwatch m_Stopwatch = new Stopwatch();

        /// <summary>
        /// Holds the configured module name, in a string sized by m_MainDeviceNameSize.
        /// </summary>
        private IStringProperty m_MainDeviceNameProperty { get; set; }

        /// <summary>
        /// Created only when CommandDictionary has a OneWireDataReady entry, with a range of 0 to
        /// 15.
        /// </summary>
        private IIntProperty OneWireDataReadyProperty { get; set; }

        /// <summary>
        /// All six connector keys exist from the start with null values, so indexing by any
        /// Connector never throws. CreateSubDevices replaces the values, and a later Add call for
        /// the same connector overwrites an earlier one.
        /// </summary>
        internal Dictionary<Connector, ConfiguredElectrolytic> m_Electrolytics
           = new Dictionary<Connector, ConfiguredElectrolytic>
        {
            { Connector.A, null},
            { Connector.B, null },
            { Connector.C, null },
            { Connector.D, null },
            { Connector.E, null },
            { Connector.F, null}
        };

        /// <summary>
        /// Status polled from firmware, typed as short; writing it pushes the new flag to every
        /// suppressor and CR-TC.
        /// </summary>
        [GetStatus(Commands.s_OneWireReadyId, "1-wire data ready", typeof(short))]
        private short UserDataReady
        {
            get
            {
                // A null property value reads as 0.
                return (short)(OneWireDataReadyProperty.Value ?? 0);
            }
            set
            {
                // Each sub-device receives the previous flag and the new flag, so it can act on
                // the transition.
                OneWireDataReadyProperty.Update(value);

                foreach (Suppressor suppressor in m_SuppressorGroup)
                {
                    suppressor.GetUserBlockData(m_PreviousUserDataReady, (OneWireDataReadyFlag)value);
                }

                foreach (CrTc crtc in m_CrTcGroup)
                {
                    crtc.GetUserBlockData(m_PreviousUserDataReady, (OneWireDataReadyFlag)value);
                }
                // Updated only after all sub-devices are notified, so each one sees the same
                // previous value.
                m_PreviousUserDataReady = (OneWireDataReadyFlag)value;
            }
        }

        private IStringProperty Board1Or2SerialNumberProperty { get; set; }
        private IStringProperty Board3SerialNumberProperty { get; set; }

        /// <summary>
        /// Writable property with a 32-character limit; the attribute links it to the two- or
        /// one-channel board serial command.
        /// </summary>
        [SetStatus(Commands.s_2CBoardSerialNumberId, "2C/1C board serial number", 32)]
        private IStringProperty SetBoard1Or2SerialNumberProperty { get; set; }

        [SetStatus(Commands.s_3CSerialNumberId, "3C board serial number", 32)]
        private IStringProperty SetBoard3SerialNumberProperty { get; set; }

        /// <summary>
        /// Armed by the OnEnableStandby broadcast and cleared once the eluent type seen has been
        /// sent, so each standby sends at most once.
        /// </summary>
        private bool m_LogEluntTypeSeen = false;

        /// <summary>
        /// Every suppressor created by AddSuppressor; used to fan out the one-wire flag, to check
        /// readiness and as the fallback source of eluent types.
        /// </summary>
        internal System.Collections.Generic.IList<Suppressor> m_SuppressorGroup = new System.Collections.Generic.List<Suppressor>();

        internal System.Collections.Generic.IList<CrTc> m_CrTcGroup = new System.Collections.Generic.List<CrTc>();

        /// <summary>
        /// Last flag passed to sub-devices; set to NotReady before disconnect, so the first value
        /// after reconnecting is compared against NotReady.
        /// </summary>
        private OneWireDataReadyFlag m_PreviousUserDataReady;

        /// <summary>
        /// Created by AddEgcs; creates the eluent generators, handles its own preflight end and
        /// reports which generators are on.
        /// </summary>
        internal EluentGeneratorGroup m_EluentGeneratorGroup;

        private Mivotor.Torrerix.Symbols.IDevice m_Device;
        private readonly IDDK m_Ddk;
        private readonly Symbols.IDevice m_MainDevice;
        private readonly IPumpFlowV2 m_PumpFlow;
        private readonly ICS4500Configuration m_Config;
        private readonly System.Collections.Generic.IList<CommonV2.ISymbolGroup> m_SymbolGroups;
        /// <summary>
        /// Slot 0 holds the PS21 constant type and slot 1 the PS22 type; UpdatePropertiesStates
        /// turns them into channel-type values.
        /// </summary>
        private ConstantType[] m_PowerSupplyTypes = new ConstantType[2];

        /// <summary>
        /// The steps run in a fixed order: sub-devices need m_Device, UpdatePropertiesStates needs
        /// the properties made by CreateProperties, and Initialize runs last.
        /// </summary>
        public ElectrolyticsGroup(IDDK ddk, ICommunicationProvider communicationProvider,
            Symbols.IDevice mainDevice, ICS4500Configuration config,
            IDictionary<CommandKey, CommandData> commandDictionary, IList<CommonV2.ISymbolGroup> symbolGroup,
            IPumpFlowV2 pumpFlow)
        {
            m_Ddk = ddk;
            CommunicationProvider = communicationProvider;
            m_MainDevice = mainDevice;
            m_PumpFlow = pumpFlow;
            // Hardware option tracking is wired only when the pump flow object also implements
            // IHardwareOptions; otherwise connector states change only in UpdatePropertiesStates.
            var hardwareOptions = pumpFlow as IHardwareOptions;
            if (hardwareOptions != null)
            {
                hardwareOptions.OptionChangedEventHandler += OnHardwareOptionChanged;
            }
            m_Config = config;
            m_SymbolGroups = symbolGroup;
            CommandDictionary = commandDictionary;

            CreateDevice();
            CreateSubDevices();
            CreateProperties();
            UpdatePropertiesStates();

            Initialize();
        }

        /// <summary>
        /// Creates the device named from the Electrolytics node under Pump. Its preflight-end and
        /// broadcast events feed the connector audits and the eluent-type timing.
        /// </summary>
        private void CreateDevice()
        {
            m_Device = m_Ddk.CreateDevice(
                m_Config.GetName(ConfigNode.Electrolytics, ConfigNode.Pump), Properties.HelpId.ElectrolyticsDevice);

            m_Device.OnPreflightEnd += OnPreflightEnd;
            m_Device.OnBroadcast += OnBroadcast;
        }

        /// <summary>
        /// Order decides which component a shared connector ends up with, because each Add
        /// overwrites m_Electrolytics. Connector D ends with PS21 if checked, else CR_TC2, else
        /// Suppressor2; E ends with PS22 over EluentGenerator2; B ends with CR_TC over
        /// EluentGenerator3.
        /// </summary>
        private void CreateSubDevices()
        {
            AddSuppressor(ConfigNode.Suppressor, ICS4500CommandsData.s_SuppressorDictionary,
                ICS4500CommandsData.s_SuppressorCalDictionary);

            AddSuppressor(ConfigNode.Suppressor2, ICS4500CommandsData.s_Suppressor2Dictionary,
                ICS4500CommandsData.s_Suppressor2CalDictionary);

            // Suppressor3 is created with the Suppressor2 command and calibration dictionaries.
            AddSuppressor(ConfigNode.Suppressor3, ICS4500CommandsData.s_Suppressor2Dictionary,
                ICS4500CommandsData.s_Suppressor2CalDictionary);

            // Eluent generators must be created before PS21 and PS22.
            AddEgcs();

            AddCrtc(ConfigNode.CR_TC, ICS4500CommandsData.s_CrTcDictionary, ICS4500CommandsData.s_CrtcCalDictionary);
            AddCrtc(ConfigNode.CR_TC2, ICS4500CommandsData.s_CrTc2Dictionary, ICS4500CommandsData.s_Crtc2CalDictionary);

            // PS21 gets no calibration dictionary, so no calibration device is created for it.
            // Limits are parsed with the invariant culture, so the configuration must use '.' as
            // the decimal separator.
            AddPs(ConfigNode.PS21, ICS4500CommandsData.s_Ps21Dictionary, null,
                Convert.ToSingle(m_Config.GetElectrolyticsCurrentLimit(ConfigNode.PS21),
                    CultureInfo.InvariantCulture),    // current 
                Convert.ToSingle(m_Config.GetElectrolyticsVoltageLimit(ConfigNode.PS21),
                    CultureInfo.InvariantCulture));    // voltage 

            AddPs(ConfigNode.PS22, ICS4500CommandsData.s_Ps22Dictionary, ICS4500CommandsData.s_Ps22CalDictionary,
                Convert.ToSingle(m_Config.GetElectrolyticsCurrentLimit(ConfigNode.PS22),
                    CultureInfo.InvariantCulture),    // current 
                Convert.ToSingle(m_Config.GetElectrolyticsVoltageLimit(ConfigNode.PS22),
                    CultureInfo.InvariantCulture));    // voltage 
        }

        /// <summary>
        /// Only generators the group actually created are recorded. Egc2 goes on connector E as
        /// EluentGenerator2, Egc1 on C as EluentGenerator, and any other type on B as
        /// EluentGenerator3.
        /// </summary>
        private void AddEgcs()
        {
            m_EluentGeneratorGroup = new EluentGeneratorGroup(m_Ddk, CommunicationProvider,
                m_Device, m_MainDevice, m_Config, m_SymbolGroups, m_PumpFlow);
            // Walks every EgcType from Egc1 up to, but not including, Count.
            for (var egcType = EgcType.Egc1; egcType < EgcType.Count; ++egcType)
            {
                if (m_EluentGeneratorGroup.EluentGenerators[(int)egcType] != null)
                {
                    var connector = egcType == EgcType.Egc2 ? Connector.E
                        : (egcType == EgcType.Egc1 ? Connector.C : Connector.B);
                    var configNode = egcType == EgcType.Egc2 ? ConfigNode.EluentGenerator2
                        : (egcType == EgcType.Egc1 ? ConfigNode.EluentGenerator : ConfigNode.EluentGenerator3);
                    m_Electrolytics[connector] = new ConfiguredElectrolytic(configNode, m_EluentGeneratorGroup.EluentGenerators[(int)egcType]);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the node is checked under Pump, with false as the default.
        /// </summary>
        private void AddSuppressor(ConfigNode configNode, IDictionary<Suppressor.CommandKey, CommandData> commandData,
            IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> calCommandsData)
        {
            if (m_Config.ConfigManager.IsChecked(ConfigNode.Pump, configNode, false))
            {
                // The type defaults to "0" when the node has no Type value. Enum.Parse throws if
                // the text is neither a ConstantType name nor a number.
                var suppressorTypeString = m_Config.ConfigManager.GetNodeValue(ConfigNode.Pump, configNode, ConfigNode.Type, "0");
                var suppressorType = (ConstantType)Enum.Parse(typeof(ConstantType), suppressorTypeString);
                var suppressor = new Suppressor(m_Ddk, CommunicationProvider, m_Device,
                    m_Config.GetName(configNode, ConfigNode.Pump), m_Config.ConfigManager.ModuleName, m_PumpFlow, suppressorType);
                // Suppressor goes on A, Suppressor2 on D, and any other node, here Suppressor3, on
                // F.
                var connector = (configNode == ConfigNode.Suppressor) ? Connector.A
                    : ((configNode == ConfigNode.Suppressor2) ? Connector.D : Connector.F);
                suppressor.Connector = connector;

                // Created with its commands before being added to m_SymbolGroups and
                // m_SuppressorGroup.
                suppressor.Create(commandData);
                m_SymbolGroups.Add(suppressor);

                m_SuppressorGroup.Add(suppressor);

                m_Electrolytics[connector] = new ConfiguredElectrolytic(configNode, suppressor);

                // The calibration device is a separate symbol group, added only when calibration
                // commands are supplied.
                if (calCommandsData != null)
                {
                    m_SymbolGroups.Add(suppressor.CreateCalibrationDevice(calCommandsData, suppressorType));
                }
            }
        }

        /// <summary>
        /// Adds a CR-TC only when its node is checked under Pump, with false as the default.
        /// </summary>
        private void AddCrtc(ConfigNode configNode, IDictionary<CrTc.CommandKey, CommandData> commandData,
            IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> calCommandsData)
        {
            if (m_Config.ConfigManager.IsChecked(ConfigNode.Pump, configNode, false))
            {
                var crtc = new CrTc(
                    m_Ddk, CommunicationProvider, m_Device,
                    m_Config.GetCrtcName(configNode),
                    m_PumpFlow,
                    commandData);

                crtc.CrtcType = CrtcType.Analytical;
                // CR_TC goes on connector B and any other node, here CR_TC2, on D.
                crtc.Connector = configNode == ConfigNode.CR_TC ? Connector.B : Connector.D;
                crtc.PressureUnit = m_Config.GetPumpPressureUnits();
                crtc.FlowrateUnit = m_Config.GetPumpFlowrateUnits();

                // The main device name property is updated only after CreateDevice, and is set to
                // the configured module name.
                crtc.CreateDevice();
                crtc.m_MainDeviceNameProperty.Update(m_Config.ConfigManager.ModuleName);

                m_SymbolGroups.Add(crtc);

                m_CrTcGroup.Add(crtc);

                m_Electrolytics[crtc.Connector] = new ConfiguredElectrolytic(configNode, crtc);

                if (calCommandsData != null)
                {
                    m_SymbolGroups.Add(crtc.CreateCalibrationDevice(calCommandsData));
                }
            }
        }

        /// <summary>
        /// Adds an auxiliary power supply channel only when its node is checked under Pump. The
        /// parsed current and voltage limits come from AddPs's callers.
        /// </summary>
        private void AddPs(ConfigNode configNode, IDictionary<PowerSupplyChannel.CommandKey, CommandData> commandData,
            IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> calCommandsData,
            float current, float voltage)
        {
            if (m_Config.ConfigManager.IsChecked(ConfigNode.Pump, configNode, false))
            {
                string name = m_Config.GetPsName(configNode);
                var constantType = m_Config.GetConstantType(configNode);
                var channelConfiguration = m_Config.GetElectrolyticsChannelConfiguration(configNode);
                // The configured channel configuration is also the only entry in the
                // allowed-configurations list, so the channel cannot be switched to another
                // configuration.
                PowerSupplyChannelInfo powerSupplyChannelInfo = new PowerSupplyChannelInfo(name, current, voltage,
                    channelConfiguration, new List<ChannelConfiguration>() { channelConfiguration },
                    constantType, commandData);
                var powerSupplyChannel = new PowerSupplyChannel(
                    m_Ddk, CommunicationProvider, m_Device, powerSupplyChannelInfo);

                powerSupplyChannel.m_MainDeviceNameProperty.Update(m_Config.ConfigManager.ModuleName);

                m_SymbolGroups.Add(powerSupplyChannel);

                // PS21 goes on connector D and any other node, here PS22, on E.
                var connector = (configNode == ConfigNode.PS21) ? Connector.D : Connector.E;
                m_Electrolytics[connector]
                    = new ConfiguredElectrolytic(configNode, powerSupplyChannel);

                if (calCommandsData != null)
                {
                    m_SymbolGroups.Add(powerSupplyChannel.CreateCalibrationDevice(calCommandsData));
                }

                // Stored by the node's offset from PS21, so PS21 uses slot 0;
                // UpdatePropertiesStates reads slot 1 for PS22.
                m_PowerSupplyTypes[configNode - ConfigNode.PS21] = constantType;
            }
        }

        /// <summary>
        /// Sends the current channel-type value of each configurable, occupied connector to the
        /// module, when the installed boards allow it.
        /// </summary>
        internal void SetChannelsAssignmentToModule(bool threeChannelInstalled, bool twoChannelInstalled)
        {
            foreach (Connector connector in m_Electrolytics.Keys)
            {
                if (m_ConnectorInfos.ContainsKey(connector) && m_Electrolytics[connector] != null)
                {
                    // B qualifies with the three-channel board. Any connector above A qualifies
                    // with the two-channel board, and among configurable connectors that means B,
                    // D and E.
                    if ((m_ConnectorInfos[connector].Configurable) &&
                        ((connector == Connector.B && threeChannelInstalled) || (connector > Connector.A && twoChannelInstalled)))
                    {
                        // Falls back to 0 when the property or its value is missing.
                        var value = (m_Electrolytics[connector].Property != null) && (null != m_ConnectorInfos)
                            ? m_Electrolytics[connector].Property.Value.GetValueOrDefault() : default(int);

                        m_Device.DebugLog("channel assignment [{0}] = {1}", connector.ToString(), value);
                        // Only D and E have a command, so B is logged here but never sent.
                        if (m_ConnectorInfos[connector].CommandId != CommandId.None)
                        {
                            m_Device.DebugLog("send channel assignment [{0}] = {1}",
                                connector.ToString(), value);
                            CommonV2.DriverHelper.AddCommand(Communication,
                                Commands.s_Dictionary[m_ConnectorInfos[connector].CommandId].Setter(), value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the eluent generator group finish its own preflight, then audits every connector
        /// marked Changed whose preflight device has a command.
        /// </summary>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            try
            {
                m_EluentGeneratorGroup.OnPreflightEnd(args);

                foreach (Connector connector in m_Electrolytics.Keys)
                {
                    var electrolytic = m_Electrolytics[connector];
                    // A connector is audited only if its entry, its preflight device and a pending
                    // command all exist and its state is Changed.
                    if (electrolytic != null && electrolytic.PreflightDevice != null
                       && electrolytic.ConfigurableState == ConfigurableState.Changed
                       && electrolytic.PreflightDevice.HasCommand)
                    {
                        m_Device.AuditMessage(AuditLevel.Change,
                            string.Format(CultureInfo.CurrentCulture, Resources.ElectrolyticChanged, connector,
                            GetConfiguredElectrolyticName(connector)));
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the pass; only its stack trace is written, at error level,
                // and the remaining connectors are not audited.
                m_Device.AuditMessage(AuditLevel.Error, e.StackTrace);
            }
        }

        /// <summary>
        /// Returns the name of the component on a connector for the audit text.
        /// </summary>
        private string GetConfiguredElectrolyticName(Connector connector)
        {
            if (m_Electrolytics.Keys.Contains(connector) && m_Electrolytics[connector] != null)
            {
                var configNode = m_Electrolytics[connector].ConfiguredNode;
                // Numbered variants collapse to one base name: CR_TC2 reports as CR_TC and
                // EluentGenerator3 as EluentGenerator. PS21 and PS22 report as the first and
                // second auxiliary power-supply configuration.
                switch (configNode)
                {
                    case ConfigNode.CR_TC:
                    case ConfigNode.CR_TC2:
                        return ConfigNode.CR_TC.ToString();

                    case ConfigNode.EluentGenerator:
                    case ConfigNode.EluentGenerator2:
                    case ConfigNode.EluentGenerator3:
                        return ConfigNode.EluentGenerator.ToString();

                    case ConfigNode.Suppressor:
                    case ConfigNode.Suppressor2:
                    case ConfigNode.Suppressor3:
                        return ConfigNode.Suppressor.ToString();

                    case ConfigNode.PS21:
                        return ChannelConfiguration.Aux_PowerSupply_1.ToString();
                    case ConfigNode.PS22:
                        return ChannelConfiguration.Aux_PowerSupply_2.ToString();

                    default:
                        break;
                }
            }
            // Empty connectors and unrecognized nodes give an empty name.
            return string.Empty;
        }

        /// <summary>
        /// Updates the ConfigurableState of every occupied connector affected by a hardware option
        /// change.
        /// </summary>
        private void OnHardwareOptionChanged(object sender, OptionChangedEventArgs e)
        {
            m_Device.DebugLog("GGG1 OnHardwareOptionChanged index = {0}, newOption = {1}", e.ConfigNode.ToString(), e.NewOption);
            foreach (Connector connector in m_Electrolytics.Keys)
            {
                if (m_Electrolytics[connector] != null)
                {
                    // When the option is one of the nodes this connector can hold, the state
                    // depends on whether it is the node configured here.
                    if (m_ConnectorInfos.ContainsKey(connector) && m_ConnectorInfos[connector].ConfigNodes.Contains(e.ConfigNode))
                    {
                        // Enabling the configured node marks it Installed; disabling it changes
                        // the state only from Installed, to Uninstalled.
                        if (m_Electrolytics[connector].ConfiguredNode == e.ConfigNode)
                        {
                            if (e.NewOption)
                            {
                                m_Electrolytics[connector].ConfigurableState = ConfigurableState.Installed;
                            }
                            else if (m_Electrolytics[connector].ConfigurableState == ConfigurableState.Installed)
                            {
                                m_Electrolytics[connector].ConfigurableState = ConfigurableState.Uninstalled;
                            }
                        }
                        else
                        {
                            // Enabling another node the connector can hold marks it Changed.
                            // Disabling that node changes the state only from Changed, to
                            // Uninstalled; for example D with PS21, after Suppressor2 is enabled
                            // then disabled, ends Uninstalled.
                            if (e.NewOption)
                            {
                                m_Electrolytics[connector].ConfigurableState = ConfigurableState.Changed;
                            }
                            else if (m_Electrolytics[connector].ConfigurableState == ConfigurableState.Changed)
                            {
                                m_Electrolytics[connector].ConfigurableState = ConfigurableState.Uninstalled;
                            }
                        }
                    }
                    else if (e.ConfigNode == m_Electrolytics[connector].ConfiguredNode)
                    {
                        // For a configured node not in the connector's list the mapping is
                        // inverted: enabling it gives Uninstalled and disabling it gives
                        // Installed.
                        m_Electrolytics[connector].ConfigurableState =
                            e.NewOption ? ConfigurableState.Uninstalled : ConfigurableState.Installed;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the commands polled on each status cycle.
        /// </summary>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            // Keeps a GetStatus attribute only if its command info is the first command info of
            // some CommandDictionary entry. UserDataReady is therefore polled only when the caller
            // supplied a matching command.
            List<IFirmwareCommand> commands =
                FirmwareCommand.CreateConditionalStatusCommands(this,
                    getStatus => CommandDictionary.Values.Any(item => getStatus.FirmwareCommandInfo.Equals(item.CommandInfos.First()))
                ).ToList();

            // Adds an update command for each occupied connector that has a CommandId, so only D
            // and E, reading the value as a short into the connector's property.
            foreach (Connector connector in m_ConnectorInfos.Keys)
            {
                if (m_Electrolytics[connector] != null && m_Electrolytics[connector].Property != null
                    && m_ConnectorInfos[connector] != null && m_ConnectorInfos[connector].CommandId != CommandId.None)
                {
                    commands.Add(CommonV2.DriverHelper.CreateUpdateCommand(m_Electrolytics[connector].Property, m_Device,
                        ICS4500CommandsData.CreatePropertyCommandData<short>(
                        m_ConnectorInfos[connector].CommandId), null));
                }
            }

            // Serial numbers are polled only for the board properties that were actually created.
            if (Board1Or2SerialNumberProperty != null)
            {
                commands.Add(CommonV2.DriverHelper.CreateUpdateCommand(Board1Or2SerialNumberProperty, m_Device,
                    CommandDictionary[CommandKey.Channel2Or1BoardSerialNo], null));
            }

            if (Board3SerialNumberProperty != null)
            {
                commands.Add(CommonV2.DriverHelper.CreateUpdateCommand(Board3SerialNumberProperty, m_Device,
                    CommandDictionary[CommandKey.Channel3BoardSerialNo], null));
            }

            return commands;
        }

        /// <summary>
        /// Tracks sample acquisition and arms the delayed eluent-type send when standby is enabled.
        /// </summary>
        private void OnBroadcast(BroadcastEventArgs args)
        {
            switch (args.Broadcast)
            {
                case Broadcast.OnSampleAcquisitionStarted:
                    RunningSample = true;
                    break;

                case Broadcast.OnSampleAcquisitionEnded:
                    RunningSample = false;
                    break;

                // Restarts the timing from zero, so a new standby broadcast pushes the send back.
                case Broadcast.OnEnableStandby:
                    m_Stopwatch.Reset();
                    m_Stopwatch.Start();
                    m_LogEluntTypeSeen = true;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Stops the stopwatch only to read it, then restarts it; because Stop and Start keep the
        /// elapsed time, it accumulates across ticks until Reset.
        /// </summary>
        protected override void OnTimeElapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            m_Stopwatch.Stop();
            // The test is strict: at 30000 ms nothing is sent, while a tick at 31000 ms after
            // standby sends once and disarms.
            if ((m_Stopwatch.ElapsedMilliseconds > s_SetEluentTypeTime) && m_LogEluntTypeSeen)
            {
                m_LogEluntTypeSeen = false;
                SetEluentTypeSeen();
                m_Stopwatch.Reset();
            }
            m_Stopwatch.Start();
        }

        /// <summary>
        /// Writes each occupied connector's channel-type value and, for B, D and E, marks it
        /// Installed. This must follow CreateProperties, since it uses each connector's Property.
        /// </summary>
        private void UpdatePropertiesStates()
        {
            foreach (Connector connector in m_ConnectorInfos.Keys)
            {
                // Every non-configurable occupied connector, namely A, C or F, gets the value 1.
                if (m_Electrolytics[connector] != null && m_ConnectorInfos[connector].Configurable == false)
                {
                    m_Electrolytics[connector].Property.Update((int)ChannelAOrFType.Suppressor);
                }
            }

            // B gets 1 for CR_TC or 2 for EluentGenerator3. Any other node leaves the
            // Not_Installed value and the state unchanged.
            if (m_Electrolytics[Connector.B] != null)
            {
                bool isCRTC = m_Electrolytics[Connector.B].ConfiguredNode == ConfigNode.CR_TC;
                bool isEluentGenerator = m_Electrolytics[Connector.B].ConfiguredNode == ConfigNode.EluentGenerator3;
                if (isCRTC || isEluentGenerator)
                {
                    m_Electrolytics[Connector.B].Property.Update((int)(isCRTC
                        ? ChannelBType.CR_TC : ChannelBType.EluentGenerator));
                    m_Electrolytics[Connector.B].ConfigurableState = ConfigurableState.Installed;
                }
            }

            if (m_Electrolytics[Connector.D] != null)
            {
                bool isPS21 = m_Electrolytics[Connector.D].ConfiguredNode == ConfigNode.PS21;
                bool isCRTC2 = m_Electrolytics[Connector.D].ConfiguredNode == ConfigNode.CR_TC2;
                bool isSuppressor = m_Electrolytics[Connector.D].ConfiguredNode == ConfigNode.Suppressor2;
                if (isPS21 || isCRTC2 || isSuppressor)
                {
                    // For PS21 the value is the stored ConstantType plus one; a ConstantType of
                    // value 0 gives 1, AUX_PS_1_Constant_Current. CR_TC2 gives 4 and Suppressor2
                    // gives 3.
                    m_Electrolytics[Connector.D].Property.Update((int)(isPS21
                                ? ((int)m_PowerSupplyTypes[0] + 1)
                                : (int)(isCRTC2 ? ChannelDType.CR_TC : ChannelDType.Suppressor)));
                    m_Electrolytics[Connector.D].ConfigurableState = ConfigurableState.Installed;
                }
            }

            if (m_Electrolytics[Connector.E] != null)
            {
                bool isPS22 = m_Electrolytics[Connector.E].ConfiguredNode == ConfigNode.PS22;
                bool isEluentGenerator = m_Electrolytics[Connector.E].ConfiguredNode == ConfigNode.EluentGenerator2;
                if (isPS22 || isEluentGenerator)
                {
                    // PS22 likewise gives its ConstantType plus one, while EluentGenerator2 gives
                    // 3.
                    m_Electrolytics[Connector.E].Property.Update((int)(isPS22
                        ? ((int)m_PowerSupplyTypes[1] + 1) : (int)ChannelEType.EluentGenerator));
                    m_Electrolytics[Connector.E].ConfigurableState = ConfigurableState.Installed;
                }
            }
        }

        /// <summary>
        /// Creates the device's properties and registers the matching emulator handlers.
        /// </summary>
        private void CreateProperties()
        {
            // Counts connectors with a CommandId, so the n-th one enumerated is paired with the
            // n-th entry of Emulator.Setters, which holds D's setter before E's.
            int index = 0;

            foreach (Connector connector in m_Electrolytics.Keys)
            {
                if (m_Electrolytics[connector] != null)
                {
                    var info = m_ConnectorInfos[connector];
                    // The connector's enum type supplies the named values; every occupied
                    // connector starts at 0, Not_Installed.
                    var property = Common.DriverHelper.CreateNamedValueIntProperty(m_Ddk, m_Device, info.Name,
                        Properties.HelpId.ChannelType, info.EnumType);
                    property.AuditLevel = AuditLevel.Operational;
                    property.Update((int)ChannelAOrFType.Not_Installed);
                    m_Electrolytics[connector].Property = property;
                    if (info.CommandId != CommandId.None)
                    {
                        EmulatorHelper.Add(Commands.s_Dictionary[info.CommandId].Setter(), m_Emulator.Setters[index]);
                        ++index;
                    }
                }
            }

            // The string type is sized to the model text, so the value fits exactly.
            var modelNoProperty = m_Device.CreateStandardProperty(StandardPropertyID.ModelNo,
                m_Ddk.CreateString(s_ModelNo.Length));
            modelNoProperty.AuditLevel = AuditLevel.Administrative;
            modelNoProperty.Update(s_ModelNo);

            var nameType = m_Ddk.CreateString(m_MainDeviceNameSize);
            m_MainDeviceNameProperty = m_Device.CreateProperty(Definitions.PumpDeviceName,
                 Properties.HelpId.PumpDeviceName, nameType);
            m_MainDeviceNameProperty.AuditLevel = AuditLevel.Administrative;
            m_MainDeviceNameProperty.Update(m_Config.ConfigManager.ModuleName);

            // The emulator set handler is registered only if the caller supplied this command.
            if (CommandDictionary.ContainsKey(CommandKey.EluentTypeSeen))
            {
                EmulatorHelper.Add(CommandDictionary[CommandKey.EluentTypeSeen].Setter(),
                    m_Emulator.SetEluentTypeSeen);
            }

            if (CommandDictionary.ContainsKey(CommandKey.OneWireDataReady))
            {
                // Range 0 to 15, with the property starting at 15.
                var oneWireDataReadyType = m_Ddk.CreateInt(0, 15);
                OneWireDataReadyProperty = m_Device.CreateProperty(s_OneWireDataReady,
                    Properties.HelpId.OneWireDataReady, oneWireDataReadyType);
                OneWireDataReadyProperty.AuditLevel = AuditLevel.Administrative;
                OneWireDataReadyProperty.Update(15);

                EmulatorHelper.Add(CommandDictionary[CommandKey.OneWireDataReady].Getter(), m_Emulator.GetOneWireDataReady);
            }

            // Either board property may be left null when its board is not checked or its command
            // is missing. CreateStatusCommands then skips polling it.
            Board3SerialNumberProperty = CreateBoardSerialNumberProperty(m_3ChannelDictionary, CommandKey.Channel3BoardSerialNo);
            Board1Or2SerialNumberProperty = CreateBoardSerialNumberProperty(m_2Or1ChannelDictionary, CommandKey.Channel2Or1BoardSerialNo);
            SetBoard3SerialNumberProperty = CreateSetBoardSerialNumberProperty(m_3ChannelDictionary, CommandKey.Channel3BoardSerialNo);
            SetBoard1Or2SerialNumberProperty = CreateSetBoardSerialNumberProperty(m_2Or1ChannelDictionary, CommandKey.Channel2Or1BoardSerialNo);
        }

        /// <summary>
        /// Creates a read-only 32-character serial-number property for the first board in the
        /// dictionary whose saved node is checked, with true as the default, and registers the
        /// emulator getter. Returns null if no board qualifies.
        /// </summary>
        private IStringProperty CreateBoardSerialNumberProperty(IDictionary<InstalledHardware, string> dictionary, CommandKey commandKey)
        {
            IStringProperty boardSerialNumberProperty = null;
            foreach (var key in dictionary.Keys)
            {
                // Both conditions must hold: the board's saved node is checked and
                // CommandDictionary has the command key.
                if (m_Config.ConfigManager.GetChecked(ConfigNode.Pump,
                       ICS4500Configuration.s_SavedConfigNodes[key], true) && CommandDictionary.ContainsKey(commandKey))
                {
                    var type = m_Ddk.CreateString(32);
                    boardSerialNumberProperty = m_Device.CreateProperty(
                        dictionary[key], Properties.HelpId.ChannelBoardSerialNumber, type);
                    boardSerialNumberProperty.Update(string.Empty);
                    boardSerialNumberProperty.AuditLevel = AuditLevel.Operational;
                    if (commandKey == CommandKey.Channel3BoardSerialNo)
                    {
                        EmulatorHelper.Add(CommandDictionary[commandKey].Getter(), m_Emulator.Get3ChannelBoardSerialNumber);
                    }
                    else
                    {
                        EmulatorHelper.Add(CommandDictionary[commandKey].Getter(), m_Emulator.Get2Or1ChannelBoardSerialNumber);
                    }
                    // Returning here means later boards in the dictionary are never considered.
                    return boardSerialNumberProperty;
                }
            }
            return boardSerialNumberProperty;
        }

        /// <summary>
        /// Creates the writable counterpart named with the "Set" prefix, under the same conditions
        /// as the read-only property, and returns null if none qualifies.
        /// </summary>
        private IStringProperty CreateSetBoardSerialNumberProperty(IDictionary<InstalledHardware, string> dictionary, CommandKey commandKey)
        {
            IStringProperty boardSerialNumberProperty = null;
            foreach (var key in dictionary.Keys)
            {
                if (m_Config.ConfigManager.GetChecked(ConfigNode.Pump,
                       ICS4500Configuration.s_SavedConfigNodes[key], true) && CommandDictionary.ContainsKey(commandKey))
                {
                    boardSerialNumberProperty = Common.DriverHelper.CreateSetSerialNumberProperty(m_Ddk, m_Device,
                        s_Set + dictionary[key]);
                    boardSerialNumberProperty.Update(string.Empty);
                    boardSerialNumberProperty.AuditLevel = AuditLevel.Administrative;
                    boardSerialNumberProperty.Writeable = true;
                    // Each write queues the serial-number command carrying the event arguments;
                    // the preflight handler checks the value first.
                    boardSerialNumberProperty.OnSetProperty += args =>
                    {
                        CommonV2.DriverHelper.AddCommand(Communication, CommandDictionary[commandKey], args);
                    };
                    boardSerialNumberProperty.OnPreflightSetProperty += OnBoardSerialNumberPreflightSetProperty;
                    if (commandKey == CommandKey.Channel3BoardSerialNo)
                    {
                        EmulatorHelper.Add(CommandDictionary[commandKey].Setter(), m_Emulator.Set3ChannelBoardSerialNumber);
                    }
                    else
                    {
                        EmulatorHelper.Add(CommandDictionary[commandKey].Setter(), m_Emulator.Set2Or1ChannelBoardSerialNumber);
                    }
                    return boardSerialNumberProperty;
                }
            }
            return boardSerialNumberProperty;
        }

        /// <summary>
        /// Runs the base disconnect tasks, then clears the remembered one-wire flag.
        /// </summary>
        public override void DoTasksBeforeDisconnect()
        {
            base.DoTasksBeforeDisconnect();
            m_PreviousUserDataReady = OneWireDataReadyFlag.NotReady;
        }

        /// <summary>
        /// Sends one EluentTypeSeen command per eluent type and logs each as user data.
        /// </summary>
        internal void SetEluentTypeSeen()
        {
            var onEgcs = m_EluentGeneratorGroup.GetOnEgcs();
            // Only when the group returns an empty collection, not null, are the suppressors'
            // eluent types added instead. Suppressors without an eluent type are skipped.
            if (onEgcs != null && onEgcs.Count() == 0)
            {
                foreach (Suppressor suppressor in m_SuppressorGroup)
                {
                    var eluentType = suppressor.GetEluentType();
                    if (eluentType.HasValue)
                    {
                        onEgcs.Add((short)eluentType.Value);
                    }
                }
            }

            // An empty collection sends nothing.
            foreach (var eluentType in onEgcs)
            {
                CommonV2.DriverHelper.AddCommand(
                    Communication,
                    CommandDictionary[CommandKey.EluentTypeSeen],
                    eluentType
                );
                UserDataHelper.LogUserData(m_Device, UserDataName.EluentType, SuppressorHelper.GetEluentTypeString(eluentType));
            }
        }

        /// <summary>
        /// Checks the suppressors first, then the CR-TCs, against the current one-wire flag. The
        /// first busy one decides the result; with no sub-devices the result is Ready.
        /// </summary>
        internal UserDataState GetUserDataStatus()
        {
            foreach (Suppressor suppressor in m_SuppressorGroup)
            {
                if (suppressor.IsOneWireDataReady((OneWireDataReadyFlag)UserDataReady) == false)
                {
                    return UserDataState.SuppressorBusy;
                }
            }

            foreach (CrTc crtc in m_CrTcGroup)
            {
                if (crtc.IsOneWireDataReady((OneWireDataReadyFlag)UserDataReady) == false)
                {
                    return UserDataState.CrtcBusy;
                }
            }
            return UserDataState.Ready;

        }

        /// <summary>
        /// Validates a serial number before it is set, through the common serial-number preflight
        /// check.
        /// </summary>
        private void OnBoardSerialNumberPreflightSetProperty(SetPropertyEventArgs args)
        {
            Common.DriverHelper.PreflightSetSerialNo(m_Device, args);
        }
    }
}
