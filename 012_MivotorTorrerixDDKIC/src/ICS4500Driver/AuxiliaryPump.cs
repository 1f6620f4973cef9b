/*
 * Models one auxiliary pump as a child device whose properties exist only for the firmware
 * commands in the supplied command dictionary, and pairs each property with an in-process
 * emulator. The constructor only stores its inputs. ModeType and the OnDuration settings must be
 * assigned before CreateDevice, because CreateProperties reads them while building the properties.
 * Client writes flow through the OnSetProperty handlers into CommonV2.DriverHelper.AddCommand,
 * either via the SymbolsData map from property to CommandData or, for the two durations, via
 * SetDuration. Status values come back through the GetStatus-attributed properties, and
 * CreateStatusCommands keeps only status entries whose command info matches an entry of the same
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>Implements the auxiliary pump.</summary>
    internal class AuxiliaryPump : ConnectableSymbolGroup
    {
        #region Auxiliary Pump Emulator

        /// <summary>Mock Auxiliary Pump Hardware</summary>
        private class AuxiliaryPumpEmulator
        {
            #region Private Data Members
            /// <summary>
            /// Each field holds the last value written by the matching Set method and is returned
            /// by the matching Get method; the initial values are what Get answers before any Set.
            /// </summary>
            private int m_Flow;
            private short m_Mode;
            /// <summary>
            /// Internal rather than private so CreateProperties can seed it with the on-duration
            /// default.
            /// </summary>
            internal int m_OnDuration;
            private int m_OffDuration = 1;
            /// <summary>
            /// Starts at the outer class's default of 10, the same value the signal-frequency
            /// property is given in CreateProperties.
            /// </summary>
            private short m_SignalFrequency = s_DefaultSignalFrequency;
            /// <summary>
            /// Starts at 1, matching s_SignalDutyCycleMin, which is also the initial value of the
            /// duty-cycle property.
            /// </summary>
            private short m_SignalDutyCycle = 1;
            #endregion

            #region public methods

            #region GetFlow
            /// <summary>Get flow from emulator</summary>
            /// <param name="data">Get flow data</param>
            /// <returns>Emulator response</returns>
            public byte[] GetFlow(byte[] data)
            {
                // DefaultGetResponse builds the reply from the request bytes and the stored value;
                // m_Flow is passed by value, so a get never changes it.
                return CommunicationHelper.DefaultGetResponse(data, m_Flow);
            }
            #endregion

            #region SetFlow
            /// <summary>Set flow in emulator</summary>
            /// <param name="data">Set flow data</param>
            /// <returns>Emulator response</returns>
            public byte[] SetFlow(byte[] data)
            {
                // m_Flow is passed by ref so DefaultSetResponse can write the requested value into
                // it; every Set method below follows the same pattern for its own field.
                return CommunicationHelper.DefaultSetResponse(data, ref m_Flow);
            }
            #endregion

            #region GetMode
            /// <summary>Get mode from emulator</summary>
            /// <param name="data">Get mode data</param>
            /// <returns>Emulator response</returns>
            public byte[] GetMode(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Mode);
            }
            #endregion

            #region SetMode
            /// <summary>Set mode in emulator</summary>
            /// <param name="data">Set mode data</param>
            /// <returns>Emulator response</returns>
            public byte[] SetMode(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_Mode);
            }
            #endregion

            #region GetOnDuration
            /// <summary>Get On-Duration from emulator</summary>
            /// <param name="data">Get On-Duration data</param>
            /// <returns>Emulator response</returns>
            public byte[] GetOnDuration(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_OnDuration);
            }
            #endregion

            #region SetOnDuration
            /// <summary>Set On-Duration in emulator</summary>
            /// <param name="data">Set On-Duration data</param>
            /// <returns>Emulator response</returns>
            public byte[] SetOnDuration(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_OnDuration);
            }
            #endregion

            #region GetOffDuration
            /// <summary>Get Off-Duration from emulator</summary>
            /// <param name="data">Get Off-Duration data</param>
            /// <returns>Emulator response</returns>
            public byte[] GetOffDuration(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_OffDuration);
            }
            #endregion

            #region SetOffDuration
            /// <summary>Set Off-Duration in emulator</summary>
            /// <param name="data">Set Off-Duration data</param>
            /// <returns>Emulator response</returns>
            public byte[] SetOffDuration(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_OffDuration);
            }
            #endregion

            #region GetSignalFrequency
            /// <summary>Get Signal-Frequency from emulator</summary>
            /// <param name="data">Get Signal-Frequency data</param>
            /// <returns>Emulator response</returns>
            public byte[] GetSignalFrequency(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_SignalFrequency);
            }
            #endregion

            #region SetSignalFrequency
            /// <summary>Set Signal-Frequency in emulator</summary>
            /// <param name="data">Set Signal-Frequency data</param>
            /// <returns>Emulator response</returns>
            public byte[] SetSignalFrequency(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_SignalFrequency);
            }
            #endregion

            #region GetSignalDutyCycle
            /// <summary>Get Signal-Duty-Cycle from emulator</summary>
            /// <param name="data">Get Signal-Duty-Cycle data</param>
            /// <returns>Emulator response</returns>
            public byte[] GetSignalDutyCycle(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_SignalDutyCycle);
            }
            #endregion

            #region SetSignalDutyCycle
            /// <summary>Set Signal-Duty-Cycle in emulator</summary>
            /// <param name="data">Set Signal-Duty-Cycle data</param>
            /// <returns>Emulator response</returns>
            public byte[] SetSignalDutyCycle(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_SignalDutyCycle);
            }
            #endregion
            #endregion
        }
        #endregion
        #region Private data members
        private static readonly int[] s_SignalFrequencyArray = new int[] { 10, 20, 30, 40, 50, 60, 80, 100 };
        /// <summary>
        /// Shared by the emulator's initial frequency and the property's initial value, so both
        /// start at 10.
        /// </summary>
        private static readonly short s_DefaultSignalFrequency = 10;

        /// <summary>
        /// Name passed to the named-range helper that builds the off-duration property, together
        /// with the 0 to 1000 range below.
        /// </summary>
        private static readonly string s_AlwaysOn = "Always_On";
        private static readonly double s_OffDurationMin = 0;
        private static readonly double s_OffDurationMax = 1000;
        /// <summary>
        /// Initial off-duration value written to the property, inside the 0 to 1000 range.
        /// </summary>
        private static readonly double s_OffDurationDefault = 59;
        /// <summary>
        /// Property names for the two signal properties, which, unlike speed and the durations, are
        /// not taken from Definitions.
        /// </summary>
        private static readonly string s_SignalFrequency = "SignalFrequency";
        private static readonly string s_SignalDutyCycle = "SignalDutyCycle";

        /// <summary>
        /// Integer ranges for the signal properties: frequency 1 to 65535, duty cycle 1 to 100.
        /// s_FlowMax caps the speed property at 100, with a minimum of 0.
        /// </summary>
        private static readonly int s_SignalFrequencyMin = 1;
        private static readonly int s_SignalFrequencyMax = 65535;
        private static readonly int s_SignalDutyCycleMin = 1;
        private static readonly int s_SignalDutyCycleMax = 100;
        private static readonly int s_FlowMax = 100;

        /// <summary>
        /// Audit level for every property here except signal frequency, which uses the separate
        /// level on the next line.
        /// </summary>
        private const AuditLevel PropertyAuditLevel = unchecked((AuditLevel)(-48));
        private const AuditLevel s_SignalFrequencyAuditLevel = unchecked((AuditLevel)(-64));

        private readonly IDDK m_Ddk;
        private readonly IDevice m_OwnerDevice;
        private readonly string m_Name;
        /// <summary>
        /// Null until CreateDevice runs.
        /// </summary>
        private IDevice m_Device;

        /// <summary>
        /// Each property field stays null unless its key was in the dictionary when
        /// CreateProperties ran. The status properties below dereference these fields without a
        /// check, so they rely on that key being present.
        /// </summary>
        private IIntProperty m_SpeedProperty;
        private IIntProperty m_ModeProperty;
        private IDoubleProperty m_OnDurationProperty;
        private IDoubleProperty m_OffDurationProperty;

        /// <summary>
        /// One emulator per pump instance, so two pumps keep separate emulated state.
        /// </summary>
        private readonly AuxiliaryPumpEmulator m_AuxiliaryPumpEmulator = new AuxiliaryPumpEmulator();

        /// <summary>Keys of the firmware commands</summary>
        public enum CommandKey
        {
            /// <summary>pump flow rate</summary>
            FlowRate,
            /// <summary>pump mode</summary>
            Mode,
            /// <summary>pump on duration</summary>
            OnDuration,
            /// <summary>pump off duration</summary>
            OffDuration,
            /// <summary>pump signal frequency</summary>
            SignalFrequency,
            /// <summary>pump signal duty cycle</summary>
            SignalDutyCycle
        }

        /// <summary>
        /// Supplied by the caller. It decides which properties exist and supplies the CommandData
        /// sent on each write. Indexing a missing key with [] throws KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<CommandKey, CommandData> m_CommandDictionary;
        #endregion

        #region Internal Properties
        /// <summary>
        /// Configuration for the on-duration property and the mode type. CreateProperties reads
        /// these, so they must be set after construction and before CreateDevice.
        /// </summary>
        internal double OnDurationMin { get; set; }
        internal double OnDurationMax { get; set; }
        internal double OnDurationDefault { get; set; }
        internal int OnDurationPrecision { get; set; }
        internal CmHelpers.UnitConversion.PhysUnitEnum OnDurationUnit { get; set; }
        internal Type ModeType { get; set; }
        #endregion

        #region construction
        /// <summary>Initializes an instance of the AuxiliaryPump class</summary>
        /// <param name="ddk">The ddk reference</param>
        /// <param name="communicationProvider">The communication provider</param>
        /// <param name="owner">The owner of the pump</param>
        /// <param name="name">The device name</param>
        /// <param name="commandDictionary">Command dictionary containing firmware command data</param>
        public AuxiliaryPump(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, string name, IDictionary<CommandKey, CommandData> commandDictionary)
        {
            // Only stores the arguments; no device or property exists until CreateDevice is
            // called.
            m_Ddk = ddk;
            m_OwnerDevice = owner;
            CommunicationProvider = communicationProvider;
            m_Name = name;
            m_CommandDictionary = commandDictionary;
        }
        #endregion

        #region Create

        /// <summary>
        /// Creates the DDK device, attaches it to the owner device and then builds its properties.
        /// The configuration properties above must already be set.
        /// </summary>
        internal void CreateDevice()
        {
            m_Device = m_Ddk.CreateDevice(m_Name, HelpId.PeristalticPump);
            m_Device.SetOwner(m_OwnerDevice);
            CreateProperties();
        }

        private void CreateProperties()
        {
            // Each block below runs only when the dictionary holds its key. A configuration
            // without a command therefore gets no property, no command mapping and no emulator
            // entry for it.
            if (m_CommandDictionary.ContainsKey(CommandKey.FlowRate))
            {
                // Speed is an integer from 0 to 100, with its unit name taken from RPM.
                var type = m_Ddk.CreateInt(0, s_FlowMax);
                type.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.RPM);

                m_SpeedProperty = m_Device.CreateProperty(Definitions.Speed, HelpId.PumpSpeed, type);
                m_SpeedProperty.Writeable = true;
                m_SpeedProperty.AuditLevel = PropertyAuditLevel;
                // Set to 0 before the handler is attached, so this initial value never reaches
                // OnSetProperty.
                m_SpeedProperty.Update(0);
                // Maps the property to its CommandData so the shared OnSetProperty handler can
                // find which command to send.
                SymbolsData[m_SpeedProperty] = m_CommandDictionary[CommandKey.FlowRate];
                m_SpeedProperty.OnSetProperty += OnSetProperty;

                // Registers the emulator getter and setter for this command's infos with
                // EmulatorHelper.
                EmulatorHelper.Add(m_CommandDictionary[CommandKey.FlowRate].CommandInfos,
                    m_AuxiliaryPumpEmulator.GetFlow, m_AuxiliaryPumpEmulator.SetFlow);
            }

            if (m_CommandDictionary.ContainsKey(CommandKey.Mode))
            {
                // ModeType supplies the named values for the mode property, so it must be set
                // before this runs.
                m_ModeProperty = Common.DriverHelper.CreateNamedValueIntProperty(m_Ddk, m_Device,
                    CommonStringId.Mode.ToString(), HelpId.AuxiliaryPumpOperatingMode, ModeType);
                m_ModeProperty.Writeable = true;
                m_ModeProperty.AuditLevel = PropertyAuditLevel;
                m_ModeProperty.Update(0);
                SymbolsData[m_ModeProperty] = m_CommandDictionary[CommandKey.Mode];
                m_ModeProperty.OnSetProperty += OnSetProperty;

                EmulatorHelper.Add(m_CommandDictionary[CommandKey.Mode].CommandInfos,
                    m_AuxiliaryPumpEmulator.GetMode, m_AuxiliaryPumpEmulator.SetMode);
            }

            // The duration properties are not put into SymbolsData. Their writes go through
            // dedicated handlers that convert the double value to int before sending.
            if (m_CommandDictionary.ContainsKey(CommandKey.OnDuration))
            {
                // Range, precision and unit all come from the internal configuration properties.
                ITypeDouble onDurationType = m_Ddk.CreateDouble(OnDurationMin, OnDurationMax, OnDurationPrecision);
                onDurationType.Unit = CmHelpers.UnitConversionEx.PhysUnitName(OnDurationUnit);
                m_OnDurationProperty = m_Device.CreateProperty(Definitions.OnDuration, HelpId.OnDuration, onDurationType);
                m_OnDurationProperty.Writeable = true;
                m_OnDurationProperty.AuditLevel = PropertyAuditLevel;
                m_OnDurationProperty.Update(OnDurationDefault);
                // The emulator stores whole numbers, so the default is truncated toward zero; for
                // example, 2.9 starts the emulator at 2.
                m_AuxiliaryPumpEmulator.m_OnDuration = (int)OnDurationDefault;
                m_OnDurationProperty.OnSetProperty += OnOnDurationSetProperty;

                EmulatorHelper.Add(m_CommandDictionary[CommandKey.OnDuration].CommandInfos,
                    m_AuxiliaryPumpEmulator.GetOnDuration, m_AuxiliaryPumpEmulator.SetOnDuration);
            }

            if (m_CommandDictionary.ContainsKey(CommandKey.OffDuration))
            {
                // Off duration uses a fixed configuration: range 0 to 1000, precision 1, unit
                // milliseconds, with the s_AlwaysOn name passed to the named-range helper.
                m_OffDurationProperty = CommonV2.DriverHelper.CreateNameRangeDoubleProperty(m_Ddk, m_Device, Definitions.OffDuration, HelpId.OffDuration,
                    s_AlwaysOn, s_OffDurationMin, s_OffDurationMax, 1, CmHelpers.UnitConversion.PhysUnitEnum.MSEC);
                m_OffDurationProperty.Writeable = true;
                m_OffDurationProperty.AuditLevel = PropertyAuditLevel;
                m_OffDurationProperty.Update(s_OffDurationDefault);
                m_OffDurationProperty.OnSetProperty += OnOffDurationSetProperty;

                EmulatorHelper.Add(m_CommandDictionary[CommandKey.OffDuration].CommandInfos,
                    m_AuxiliaryPumpEmulator.GetOffDuration, m_AuxiliaryPumpEmulator.SetOffDuration);
            }

            // Follows the same pattern as speed, except that it uses its own audit level.
            if (m_CommandDictionary.ContainsKey(CommandKey.SignalFrequency))
            {
                var type = m_Ddk.CreateInt(s_SignalFrequencyMin, s_SignalFrequencyMax);
                SignalFrequencyProperty = m_Device.CreateProperty(s_SignalFrequency, HelpId.SignalFrequency, type);
                SignalFrequencyProperty.Writeable = true;
                SignalFrequencyProperty.AuditLevel = s_SignalFrequencyAuditLevel;
                SignalFrequencyProperty.Update(s_DefaultSignalFrequency);
                SymbolsData[SignalFrequencyProperty] = m_CommandDictionary[CommandKey.SignalFrequency];
                SignalFrequencyProperty.OnSetProperty += OnSetProperty;

                EmulatorHelper.Add(m_CommandDictionary[CommandKey.SignalFrequency].CommandInfos,
                    m_AuxiliaryPumpEmulator.GetSignalFrequency, m_AuxiliaryPumpEmulator.SetSignalFrequency);
            }

            if (m_CommandDictionary.ContainsKey(CommandKey.SignalDutyCycle))
            {
                var type = m_Ddk.CreateInt(s_SignalDutyCycleMin, s_SignalDutyCycleMax);
                SignalDutyCycleProperty = m_Device.CreateProperty(s_SignalDutyCycle, HelpId.SignalDutyCycle, type);
                SignalDutyCycleProperty.Writeable = true;
                SignalDutyCycleProperty.AuditLevel = PropertyAuditLevel;
                // Starts at the minimum duty cycle of 1.
                SignalDutyCycleProperty.Update(s_SignalDutyCycleMin);
                SymbolsData[SignalDutyCycleProperty] = m_CommandDictionary[CommandKey.SignalDutyCycle];
                SignalDutyCycleProperty.OnSetProperty += OnSetProperty;

                EmulatorHelper.Add(m_CommandDictionary[CommandKey.SignalDutyCycle].CommandInfos,
                    m_AuxiliaryPumpEmulator.GetSignalDutyCycle, m_AuxiliaryPumpEmulator.SetSignalDutyCycle);
            }
        }
        #endregion

        #region OnSetOffDurationProperty

        /// <summary>
        /// Looks up OffDuration with the indexer; this handler is attached only when that key
        /// exists.
        /// </summary>
        private void OnOffDurationSetProperty(SetPropertyEventArgs args)
        {
            SetDuration(m_CommandDictionary[CommandKey.OffDuration], args);
        }
        #endregion

        #region OnSetOnDurationProperty
        private void OnOnDurationSetProperty(SetPropertyEventArgs args)
        {
            SetDuration(m_CommandDictionary[CommandKey.OnDuration], args);
        }

        /// <summary>
        /// Sends a duration write as an int command. A write whose args are not
        /// SetDoublePropertyEventArgs, or that carries no new value, sends nothing. The cast
        /// truncates toward zero, so 59.7 is sent as 59.
        /// </summary>
        private void SetDuration(CommandData commandData, SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;
            if (doubleArgs != null)
            {
                if (doubleArgs.NewValue != null)
                {
                    CommonV2.DriverHelper.AddCommand(Communication, commandData, (int)doubleArgs.NewValue);
                }
            }
        }
        #endregion

        #region OnSetProperty
        /// <summary>
        /// Sends the command mapped to the written property and passes the full event args to
        /// AddCommand. Properties missing from SymbolsData, or mapped to null, are ignored.
        /// </summary>
        private void OnSetProperty(SetPropertyEventArgs args)
        {
            if (SymbolsData.ContainsKey(args.Property) && SymbolsData[(args.Property)] != null)
            {
                CommonV2.DriverHelper.AddCommand(Communication, SymbolsData[(args.Property)], args);
            }
        }
        #endregion

        #region Status Properties

        #region FlowRate
        /// <summary>Gets or sets the flow rate value.</summary>
        [GetStatus(Commands.s_AuxiliaryPump1FlowRateId, "SW pump flow rate", typeof(int))]
        [GetStatus(Commands.s_AuxiliaryPump2FlowRateId, "PP2 flow rate", typeof(int))]
        public int FlowRate
        {
            // The two GetStatus attributes name pump 1 and pump 2 commands, and
            // CreateStatusCommands keeps only those matching this pump's dictionary. A null value
            // reads as 0, but the property itself must exist, which requires the FlowRate key.
            get { return m_SpeedProperty.Value ?? 0; }
            set { m_SpeedProperty.Update(value); }
        }
        #endregion

        #region PumpMode
        /// <summary>Gets or sets the mode value.</summary>
        [GetStatus(Commands.s_AuxiliaryPump1ModeId, "SW pump mode", typeof(short))]
        [GetStatus(Commands.s_AuxiliaryPump2ModeId, "PP2 mode", typeof(short))]
        public int PumpMode
        {
            // A null mode value reads as 0; the property exists only when the Mode key was
            // present.
            get { return m_ModeProperty.Value ?? 0; }
            set { m_ModeProperty.Update(value); }
        }
        #endregion

        #region PumpOnDuration
        /// <summary>Gets or sets the value of the on duration.</summary>
        [GetStatus(Commands.s_AuxiliaryPump2OnDurationId, "PP2 on duration", typeof(int))]
        [GetStatus(Commands.s_AuxiliaryPump1OnDurationId, "SW pump on duration", typeof(int))]
        public int PumpOnDuration
        {
            // The stored double is truncated to int, so 12.9 reads as 12; a null value reads as 0.
            get { return (int)(m_OnDurationProperty.Value ?? 0); }
            set { m_OnDurationProperty.Update(value); }
        }
        #endregion

        #region PumpOffDuration
        /// <summary>Gets or sets the value of the off duration.</summary>
        [GetStatus(Commands.s_AuxiliaryPump1OffDurationId, "SW pump off duration", typeof(int))]
        [GetStatus(Commands.s_AuxiliaryPump2OffDurationId, "PP2 off duration", typeof(int))]
        public int PumpOffDuration
        {
            // Same truncation as the on duration: a stored 59.0 reads as 59, and null reads as 0.
            get { return (int)(m_OffDurationProperty.Value ?? 0); }
            set { m_OffDurationProperty.Update(value); }
        }
        #endregion

        #region SignalFrequencyProperty
        /// <summary>Signal Frequency</summary>
        [GetStatus(Commands.s_AuxiliaryPump1SignalFrequencyId, "SW pump signal frequency", typeof(int))]
        private IIntProperty SignalFrequencyProperty { get; set; }
        #endregion

        #region SignalDutyCycleProperty
        /// <summary>Signal Duty Cycle.</summary>
        [GetStatus(Commands.s_AuxiliaryPump1SignalDutyCycleId, "SW pump signal duty cycle", typeof(short))]
        private IIntProperty SignalDutyCycleProperty { get; set; }
        #endregion

        #region GetStatus

        /// <summary>Gather the status for the auxiliary pump</summary>
        /// <returns>The Status</returns>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            // The predicate accepts a status entry only when its FirmwareCommandInfo equals the
            // first CommandInfos item of some dictionary entry, so status for keys this pump lacks
            // is left out. First throws if a CommandData has no command infos. ToList builds the
            // result once, so later enumerations do not re-run the filter.
            return FirmwareCommand.CreateConditionalStatusCommands(this,
                getStatus => m_CommandDictionary.Values
                    .Any(item => getStatus.FirmwareCommandInfo.Equals(item.CommandInfos.First()))).ToList();
        }
        #endregion
        #endregion
    }
}
