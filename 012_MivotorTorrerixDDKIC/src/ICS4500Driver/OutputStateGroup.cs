/*
 * Builds output symbols for the channels that are checked under the pump node of the
 * configuration: relays, TTL outputs, the inject valve, the first high-pressure valve and the
 * low-pressure valves. It also keeps the inject valve in step with sampler broadcasts. The
 * constructor runs CreateDevices. For each checked channel, CreateDevices builds a
 * CommonV2.OutputState bound to that channel's static command dictionary, creates its symbols
 * under the configured name, and appends it to the caller's symbol group list. Unchecked channels
 * leave null slots. Afterwards OnBroadcast moves the inject valve on Ready and NotReady. On
 * acquisition start it asks the instrument for the sampler's inject valve state, and
 * InjectValvePositionCallback copies that state onto the valve.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    internal class OutputStateGroup
    {
        #region Members --------------------------------------------------------

        readonly IDDK m_Ddk;
        readonly Symbols.IDevice m_OwnerDevice;
        readonly CommonV2.Communication.ICommunicationProvider m_CommunicationProvider;
        private readonly ICS4500Config.ICS4500Configuration m_Config;
        /// <summary>
        /// Supplied by the caller. This class only appends the output states it creates, so the
        /// caller sees every configured channel in one list.
        /// </summary>
        private readonly IList<CommonV2.ISymbolGroup> m_SymbolGroups;

        /// <summary>
        /// Not assigned anywhere in this class, so it keeps its default 0. That is the slot
        /// CreateDevices fills with the inject valve.
        /// </summary>
        private int m_InjectValveIndex;
        /// <summary>
        /// Configuration value meaning the sampler drives the inject valve. It is compared
        /// case-insensitively with the configured controller.
        /// </summary>
        private static readonly String s_ControlledBySampler = "1";

        /// <summary>
        /// Stays false unless the inject valve is checked, because it is only assigned inside that
        /// branch. So whenever it is true, slot 0 of m_HighPressureValves holds an OutputState.
        /// </summary>
        private bool ControlledBySampler { get; set; }

        /// <summary>
        /// One slot per relay, indexed from 0 for relay 1. A slot stays null when its relay is not
        /// checked in the configuration.
        /// </summary>
        internal readonly CommonV2.OutputState[] m_Relays = new CommonV2.OutputState[Definitions.MaxRelays];
        private static readonly string[] s_TtlOutStates = new[] {
            Common.CommonConstants.TtlOn,
            Common.CommonConstants.TtlOff
        };
        /// <summary>
        /// High-pressure valve 1 shows A, B and an in-transit state, while low-pressure valves show
        /// only A and B.
        /// </summary>
        private static readonly string[] s_Valve2States = new[]
        {
            Definitions.Valve2StateA,
            Definitions.Valve2StateB,
            Common.CommonConstants.Intransit
        };

        private static readonly string[] s_LowPressureValveStatesText = new[] {
                CommonV2.PositionAB.A.ToString(),
                CommonV2.PositionAB.B.ToString()
            };

        private readonly CommonV2.OutputState[] m_Ttls = new CommonV2.OutputState[Definitions.MaxTtls];
        /// <summary>
        /// Slot 0 is the inject valve and slot 1 is high-pressure valve 1. CreateDevices assigns no
        /// other slot.
        /// </summary>
        private readonly CommonV2.OutputState[] m_HighPressureValves = new CommonV2.OutputState[3];
        private readonly CommonV2.OutputState[] m_LowPressureValves = new CommonV2.OutputState[Definitions.MaxLowPressureValves];
        /// <summary>
        /// Serialises the broadcast branches that read the valve slots and the sampler flag.
        /// </summary>
        private readonly object m_SyncObject = new object();

        #endregion

        #region Member Functions -----------------------------------------------

        public OutputStateGroup(
            IDDK ddk,
            CommonV2.Communication.ICommunicationProvider communicationProvider,
            Symbols.IDevice ownerDevice,
            ICS4500Config.ICS4500Configuration config,
            IList<CommonV2.ISymbolGroup> symbolGroups,
            IList<IInputPort_Provider> inputPorts)
        {
            m_Ddk = ddk;
            m_CommunicationProvider = communicationProvider;
            m_OwnerDevice = ownerDevice;
            m_Config = config;
            m_SymbolGroups = symbolGroups;

            // Subscribes to broadcasts and creates all symbols, so the object is fully set up when
            // the constructor returns.
            CreateDevices(inputPorts);
        }

        void CreateDevices(IList<IInputPort_Provider> inputPorts)
        {
            // Subscribes before any valve exists. Each broadcast branch checks slots for null, so
            // broadcasts for unconfigured valves change nothing.
            m_OwnerDevice.OnBroadcast += new Symbols.BroadcastEventHandler(OnBroadcast);
            
            // Name and checked flag per relay, in the same order as s_RelayDictionaries. The loop
            // bound Definitions.MaxRelays must not exceed these two entries.
            var relays = new[]
                {
                    new { Name = m_Config.GetRelay1Name(), Configured = m_Config.ConfigManager.IsChecked(Common.ConfigNode.Pump, Common.ConfigNode.Relay1) },
                    new { Name = m_Config.GetRelay2Name(), Configured = m_Config.ConfigManager.IsChecked(Common.ConfigNode.Pump, Common.ConfigNode.Relay2) },
                };
            for (int i = 0;i <Definitions.MaxRelays;i++)
            {
                if(relays[i].Configured)
                {
                    // The per-index dictionary ties this symbol to its own device command, so
                    // relay 1 uses RlayOutput1State and relay 2 uses RlayOutput2State.
                    m_Relays[i] = new CommonV2.OutputState(m_CommunicationProvider, s_RelayDictionaries[i])
                    {
                        StateText = Common.CommonConstants.RelayOpenClosedStates,
                        CommandHelpText = Common.CommonConstants.RelayOpenClosedHelpIds
                    };
                    m_Relays[i].Create(m_Ddk, m_OwnerDevice, relays[i].Name);
                    m_SymbolGroups.Add(m_Relays[i]);
                }
            }

            // Same pattern as the relays, paired by index with s_TtlCommandDictionaries and
            // bounded by Definitions.MaxTtls.
            var ttls = new[]
                {
                    new { Name = m_Config.GetTtlOut1Name(), Configured = m_Config.ConfigManager.IsChecked(Common.ConfigNode.Pump, Common.ConfigNode.TtlOut1) },
                    new { Name = m_Config.GetTtlOut2Name(), Configured = m_Config.ConfigManager.IsChecked(Common.ConfigNode.Pump, Common.ConfigNode.TtlOut2) },
                };
            for (int i = 0; i < Definitions.MaxTtls; i++)
            {
                if (ttls[i].Configured)
                {
                    // TTL outputs get the on/off texts but no command help texts.
                    m_Ttls[i] = new CommonV2.OutputState(m_CommunicationProvider, s_TtlCommandDictionaries[i])
                    {
                        StateText = s_TtlOutStates
                    };
                    m_Ttls[i].Create(m_Ddk, m_OwnerDevice, ttls[i].Name);
                    m_SymbolGroups.Add(m_Ttls[i]);
                }
            }

            //High Pressure Valves
            if (m_Config.ConfigManager.IsChecked(Common.ConfigNode.Pump, Common.ConfigNode.InjectValve))
            {
                // The inject valve uses dictionary 0, which also carries the usage counter, the
                // warning and expire limits, and the IncrementInjection command.
                m_HighPressureValves[0] = new CommonV2.OutputState(m_CommunicationProvider, s_HighPressureValveCommandDictionaries[0])
                {
                    InjectValveDevice = true,
                    StateText = Common.CommonConstants.InjectValve3States,
                    CommandHelpText = Common.CommonConstants.LoadInjectHelpIds,
                    ValveTypeText = CommonV2.CommonConstantsV2.ValveTypeText,
                };
                m_HighPressureValves[0].Create(m_Ddk, m_OwnerDevice, m_Config.GetInjectValveName());
                // Case-insensitive match against "1". A configured controller of "1" gives true,
                // and any other value gives false.
                ControlledBySampler = String.Compare(m_Config.GetInjectValveControlledBy(), s_ControlledBySampler, true,
                                                     CultureInfo.InvariantCulture) ==
                                      0;
                // The inject valve reads input port index 4, so inputPorts must hold at least five
                // entries when the inject valve is checked.
                m_HighPressureValves[0].InputPort = inputPorts[4];
                m_SymbolGroups.Add(m_HighPressureValves[0]);
            }

            if (m_Config.ConfigManager.IsChecked(Common.ConfigNode.Pump, Common.ConfigNode.HPValve1))
            {
                // High-pressure valve 1 has counters and limits but no IncrementInjection command.
                m_HighPressureValves[1] = new CommonV2.OutputState(m_CommunicationProvider, s_HighPressureValveCommandDictionaries[1])
                {
                    StateText = s_Valve2States,
                    CommandHelpText = Common.CommonConstants.ValveABHelpIds,
                    ValveTypeText = CommonV2.CommonConstantsV2.ValveTypeText,
                };
                m_HighPressureValves[1].Create(m_Ddk, m_OwnerDevice, m_Config.GetHpValve1Name());
                m_SymbolGroups.Add(m_HighPressureValves[1]);
            }

            //Low Pressure Valves
            var lowPressureValves = new[]
                {
                    new { Name = m_Config.GetLpValve1Name(), Configured = m_Config.ConfigManager.IsChecked(Common.ConfigNode.Pump, Common.ConfigNode.LPValve1) },
                    new { Name = m_Config.GetLpValve2Name(), Configured = m_Config.ConfigManager.IsChecked(Common.ConfigNode.Pump, Common.ConfigNode.LPValve2) },
                };
            for (int i = 0; i < Definitions.MaxLowPressureValves; i++)
            {
                if (lowPressureValves[i].Configured)
                {
                    // Low-pressure valves write the valve's mode command and use the same A/B help
                    // texts as high-pressure valve 1.
                    m_LowPressureValves[i] = new CommonV2.OutputState(m_CommunicationProvider, s_LowPressureValveDictionaries[i])
                    {
                        StateText = s_LowPressureValveStatesText,
                        CommandHelpText = Common.CommonConstants.ValveABHelpIds,
                    };
                    m_LowPressureValves[i].Create(m_Ddk, m_OwnerDevice, lowPressureValves[i].Name);
                    m_SymbolGroups.Add(m_LowPressureValves[i]);
                }
            }
        }

        /// <summary>
        /// Reacts to only three broadcasts. The Ready and NotReady branches have an effect only
        /// when the sampler controls the inject valve.
        /// </summary>
        void OnBroadcast(Symbols.BroadcastEventArgs args)
        {
            // Every broadcast is traced, including the ones the switch ignores.
            Trace.WriteLine(args.Broadcast);

            switch (args.Broadcast)
            {
                case Symbols.Broadcast.Ready:
                    lock (m_SyncObject)
                    {
                        // On Ready the inject valve is set to state 1. On NotReady, below, it is
                        // set to state 0.
                        if (ControlledBySampler && m_HighPressureValves[m_InjectValveIndex] != null)
                            m_HighPressureValves[m_InjectValveIndex].SetState(1);
                    }
                    break;

                case Symbols.Broadcast.NotReady:

                    lock (m_SyncObject)
                    {
                        if (ControlledBySampler && m_HighPressureValves[m_InjectValveIndex] != null)
                            m_HighPressureValves[m_InjectValveIndex].SetState(0);
                    }
                    break;

                case Symbols.Broadcast.AcquisitionStarted:
                    
                    lock (m_SyncObject)
                    {
                        // The request goes out when any high-pressure valve exists. The callback
                        // still ignores the answer unless the inject valve is sampler-controlled.
                        if (m_HighPressureValves.Any(x => x != null))
                        {
                            // Looks up the instrument that owns this device by turning its
                            // InstrumentMap into an InstrumentID.
                            var instrumentName = m_Ddk.GetInstrumentName((InstrumentID)(int)m_OwnerDevice.InstrumentMap);
                            // Asks for the State property of the Sampler_InjectValve symbol. The
                            // answer arrives in InjectValvePositionCallback.
                            m_Ddk.RequestPropertyValue(instrumentName, "Sampler_InjectValve", "State", InjectValvePositionCallback);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the sampler's reported inject valve state. It does nothing when the property was
        /// not found, the value does not parse, or the valve is not sampler-controlled.
        /// </summary>
        void InjectValvePositionCallback(RequestPropertyValueArgs args)
        {
            if (args.Found)
            {
                ushort actualPosition;
                // AllowDecimalPoint accepts a decimal point only with zero fractions. For example
                // "1.00" gives 1, while "1.5", negative values and values above 65535 return false
                // and leave the valve unchanged.
                bool result = ushort.TryParse(args.Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out actualPosition);
                if (result && ControlledBySampler)
                {
                    // No null check is needed: ControlledBySampler is true only after
                    // CreateDevices filled slot 0, and m_InjectValveIndex is 0.
                    m_HighPressureValves[m_InjectValveIndex].SetState(actualPosition);
                }
            }
        }
        #endregion

        #region DeviceCommandDictionaries --------------------------------------

        /// <summary>
        /// Index 0 serves relay 1 and index 1 serves relay 2. Each maps the State key to a ushort
        /// property command for that relay output.
        /// </summary>
        private static readonly IDictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>[] s_RelayDictionaries = new IDictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>[]
            {
                new Dictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>
                {
                    { CommonV2.OutputState.CommandKey.State, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.RlayOutput1State) },
                },
                new Dictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>
                {
                    { CommonV2.OutputState.CommandKey.State, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.RlayOutput2State) },
                }
            };

        /// <summary>
        /// Index 0 serves TTL output 1 and index 1 serves TTL output 2. Each maps State to its own
        /// ushort output command.
        /// </summary>
        private static readonly IDictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>[] s_TtlCommandDictionaries = new IDictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>[] {
            new Dictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>
            {
                { CommonV2.OutputState.CommandKey.State, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlOutput1State) },
            },
            new Dictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>
            {
                { CommonV2.OutputState.CommandKey.State, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlOutput2State) },
            }
        };
        /// <summary>
        /// Index 0 serves the inject valve and index 1 serves high-pressure valve 1. Positions are
        /// ushort properties, while counters and limits are int properties.
        /// </summary>
        private static readonly IDictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>[]
            s_HighPressureValveCommandDictionaries = new IDictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>[]
            {
                new Dictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>
                {
                    { CommonV2.OutputState.CommandKey.State, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.LoadInjectValveSetPos) },
                    { CommonV2.OutputState.CommandKey.ActualState, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.LoadInjectValveActualPos) },
                    { CommonV2.OutputState.CommandKey.UsageCounter, ICS4500CommandsData.CreatePropertyCommandData<int>(CommandId.InjectValveCounter) },
                    { CommonV2.OutputState.CommandKey.UsageWarningLimit, ICS4500CommandsData.CreatePropertyCommandData<int>(CommandId.InjectValveWarning) },
                    { CommonV2.OutputState.CommandKey.UsageExpireLimit, ICS4500CommandsData.CreatePropertyCommandData<int>(CommandId.InjectValveExpire) },
                    { CommonV2.OutputState.CommandKey.IncrementInjection, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.IncrementInjection) }
                },
                new Dictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>
                {
                    { CommonV2.OutputState.CommandKey.State, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.HighPressureValve1SetPos) },
                    { CommonV2.OutputState.CommandKey.ActualState, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.HighPressureValve1ActualPos) },
                    { CommonV2.OutputState.CommandKey.UsageCounter, ICS4500CommandsData.CreatePropertyCommandData<int>(CommandId.HighPresValve1Counter) },
                    { CommonV2.OutputState.CommandKey.UsageWarningLimit, ICS4500CommandsData.CreatePropertyCommandData<int>(CommandId.HighPresValve1Warning) },
                    { CommonV2.OutputState.CommandKey.UsageExpireLimit, ICS4500CommandsData.CreatePropertyCommandData<int>(CommandId.HighPresValve1Expire) },
                },
            };
        /// <summary>
        /// Index 0 serves low-pressure valve 1 and index 1 serves low-pressure valve 2. Their State
        /// key maps to the valve's Mode command.
        /// </summary>
        private static readonly IDictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>[] s_LowPressureValveDictionaries = new IDictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>[] {
            new Dictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>
            {
                { CommonV2.OutputState.CommandKey.State, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.LowPressureValve1Mode) },
            },
            new Dictionary<CommonV2.OutputState.CommandKey, CommonV2.Communication.CommandData>
            {
                { CommonV2.OutputState.CommandKey.State, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.LowPressureValve2Mode) },
            }
        };

        #endregion
    }
}
