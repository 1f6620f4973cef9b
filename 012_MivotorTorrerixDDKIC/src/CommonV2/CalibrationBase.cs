/*
 * Builds a calibration device under an owner device and links its properties and commands to
 * firmware calibration commands. For each calibration a value property and a date property exist
 * per history (Current, Previous, Factory), and each entry holds a firmware getter and setter.
 * Writes to current values and calibration commands are queued on Communication under a
 * CommunicationLock, whose callback sets and clears the CalibrationInProgress flag. Two download
 * commands copy one history into Current or Factory. Derived classes must store what
 * CreateProperties and CreateCommand return in PropertiesDictionary and CommandsDictionary,
 * because writes, command dispatch, status polling and downloads find entries only through them.
 * Static helpers build emulator reply bytes for a newly stored calibration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Communication;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// The constructors create the device and the shared download symbols. The subclass then
    /// creates its own calibration symbols and registers them, keyed by CalibrationId.
    /// </summary>
    public abstract class CalibrationBase : ConnectableSymbolGroup
    {
        /// <summary>
        /// Three seconds. It is public so callers can pass it as lockDuration; the value given to
        /// the constructor is the timeout of every CommunicationLock this class creates.
        /// </summary>
        public static readonly TimeSpan LockDefaultDuration = new TimeSpan(0, 0, 3);
        protected static readonly double OffsetMin = -16777216.0;
        protected static readonly double OffsetMax = 16777216.0;
        /// <summary>
        /// The default equals OffsetMax, so an unset offset sits at the top of the
        /// OffsetMin..OffsetMax range.
        /// </summary>
        protected static readonly double OffsetDefault = 16777216.0;
        protected static readonly int OffsetDigits = 6;

        public static readonly string DeviceSuffix = "_Calibration";
        protected static readonly string OffsetSuffix = "Offset";
        protected static readonly string SlopeSuffix = "Slope";
        protected static readonly double SlopeDefault = 0;

        /// <summary>
        /// Position of the Current history in every per-history array. CreateProperties starts its
        /// loop here, and both download parameter properties start with this value.
        /// </summary>
        private static readonly int m_CurrentIndex = (int)CalibrationHistory.Current;
        /// <summary>
        /// Index i of a properties array takes its property names from s_Histories[i], so its order
        /// must match the history indexes. With three names, at most three histories can be named.
        /// It also supplies the named values of the DownloadCalibration parameter.
        /// </summary>
        private static readonly List<string> s_Histories = new List<string>
        {
            CalibrationHistory.Current.ToString(),
            CalibrationHistory.Previous.ToString(),
            CalibrationHistory.Factory.ToString(),
        };

        /// <summary>
        /// Factory is the target of the factory download, so only Current or Previous are offered
        /// as its source.
        /// </summary>
        private static readonly List<string> s_CurrentPreviousOnly =
            new List<string> { CalibrationHistory.Current.ToString(), CalibrationHistory.Previous.ToString() };

        protected static readonly string CurrentSuffix = "Current";
        protected static readonly string VoltageSuffix = "Voltage";

        protected static readonly string Parameter = "Parameter";
        private static readonly string s_DownloadCalibration = "DownloadCalibration";
        /// <summary>
        /// The download command parameter and its mirror property share this name;
        /// GetParameterValue finds the parameter by it.
        /// </summary>
        private static readonly string s_DownloadCalibrationParameter = s_DownloadCalibration + Parameter;
        private static readonly string s_DownloadFactoryCalibration = "DownloadFactoryCal";
        private static readonly string s_DownloadFactoryCalibrationParameter = s_DownloadFactoryCalibration + Parameter;

        private static readonly string s_CalibrationInProgress = "CalibrationInProgress";

        private static readonly string s_Date = "Date";
        private static readonly string s_Value = "Val";

        protected IDDK Ddk { get; set; }
        protected IDevice Device { get; set; }

        protected ITypeString DateType { get; set; }
        /// <summary>
        /// Supplied by the caller and keyed by CalibrationId. CreateProperties, CreateCommand and
        /// GetSimulatedData index it by computed ids, and the first two read it without a key
        /// check.
        /// </summary>
        protected IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData { get; set; }

        private IDictionary<CalibrationId, CalibrationCommand> m_CommandsDictionary;

        /// <summary>
        /// Created on first access and filled by the derived class. OnSetProperty,
        /// CreateStatusCommands and DownloadCalibration all enumerate its values.
        /// </summary>
        protected IDictionary<CalibrationId, CalibrationProperties[]> PropertiesDictionary =>
            m_PropertiesDictionary ?? (m_PropertiesDictionary = new Dictionary<CalibrationId, CalibrationProperties[]>());

        private IDictionary<CalibrationId, CalibrationProperties[]> m_PropertiesDictionary;

        /// <summary>
        /// Created on first access. OnCommand searches its values to find which calibration command
        /// was invoked.
        /// </summary>
        protected IDictionary<CalibrationId, CalibrationCommand> CommandsDictionary =>
            m_CommandsDictionary ?? (m_CommandsDictionary = new Dictionary<CalibrationId, CalibrationCommand>());

        private ICommand CurrentCalibrationDownloadCommand { get; set; }
        private IIntProperty CurrentCalibrationDownloadParameter { get; set; }
        private ICommand FactoryCalibrationDownloadCommand { get; set; }
        private IIntProperty FactoryCalibrationDownloadParameter { get; set; }
        /// <summary>
        /// Set to True when a lock reports Locked, and back to False in CompleteCalibration.
        /// </summary>
        private IIntProperty CalibrationInProgress { get; set; }
        private TimeSpan LockDuration { get; set; }

        protected CalibrationBase(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData, TimeSpan lockDuration)
        {
            // Uses the owner's name as prefix, so the device is named owner.Name + "_Calibration".
            this.Initialization(ddk, communicationProvider, owner, owner.Name, commandsData, lockDuration);
        }

        protected CalibrationBase(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, string prefix, IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData, TimeSpan lockDuration)
        {
            this.Initialization(ddk, communicationProvider, owner, prefix, commandsData, lockDuration);
        }

        private void Initialization(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, string prefix, IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData, TimeSpan lockDuration)
        {
            
            // All reference arguments are checked before any state is stored; prefix and
            // lockDuration are not checked.
            if (ddk == null)
                throw new ArgumentNullException("ddk");

            if (communicationProvider == null)
                throw new ArgumentNullException("communicationProvider");

            if (owner == null)
                throw new ArgumentNullException("owner");

            if (commandsData == null)
                throw new ArgumentNullException("commandsData");

            
            this.Ddk = ddk;
            this.CommunicationProvider = communicationProvider;
            this.CommandsData = commandsData;


            // For example, prefix "Pump" gives a device named "Pump_Calibration", attached under
            // the owner.
            Device = ddk.CreateDevice(prefix + DeviceSuffix, WellnessHelpId.Calibration);
            Device.SetOwner(owner);
            LockDuration = lockDuration;

            // One string type of DateSize characters is shared by every date property this class
            // creates.
            DateType = ddk.CreateString(DateSize);

            // Must run last, because it uses Device and Ddk set above.
            CreateCommonSymbols();
        }

        private void CreateCommonSymbols()
        {
            FactoryCalibrationDownloadCommand = Device.CreateCommand(s_DownloadFactoryCalibration, WellnessHelpId.DownloadFactoryCalibration);
            // The same named-value type serves both the command parameter and its mirror property,
            // so both accept the same choices.
            ITypeInt parameterValueType =
                Common.DriverHelper.CreateNamedValueIntType(Ddk, s_CurrentPreviousOnly, String.Empty);
            IIntParameter factoryCalDownloadCommandParameter =
                FactoryCalibrationDownloadCommand.AddParameter(
                    s_DownloadFactoryCalibrationParameter,
                    WellnessHelpId.DownloadFactoryCalibrationParameter,
                    parameterValueType);
            // Optional parameter: when it is omitted, GetParameterValue falls back to the mirror
            // property.
            factoryCalDownloadCommandParameter.Required = false;
            factoryCalDownloadCommandParameter.AuditLevel = CommonConstants.ParameterAuditLevel;
            FactoryCalibrationDownloadCommand.AuditLevel = CommonConstants.ParameterAuditLevel;
            FactoryCalibrationDownloadCommand.OnCommand += this.OnCommand;

            FactoryCalibrationDownloadParameter = Device.CreateProperty(s_DownloadFactoryCalibrationParameter,
                WellnessHelpId.DownloadFactoryCalibrationParameter,
                parameterValueType);
            FactoryCalibrationDownloadParameter.AuditLevel = CommonConstants.ParameterAuditLevel;
            // Starting at the Current index means the fallback in GetParameterValue normally finds
            // a value.
            FactoryCalibrationDownloadParameter.Update(m_CurrentIndex);
            // Handled by DriverHelper.SimplyUpdatePropertyV2 instead of this class's
            // OnSetProperty. GetParameterValue reads it when the command arrives without a
            // parameter.
            FactoryCalibrationDownloadParameter.OnSetProperty += (SetPropertyEventArgs args) => { DriverHelper.SimplyUpdatePropertyV2(args); };


            // Any of the three histories can be copied into Current. This command is audited at
            // User1, unlike the factory download.
            CurrentCalibrationDownloadCommand = Device.CreateCommand(s_DownloadCalibration, WellnessHelpId.DownloadCalibration);
            parameterValueType =
                Common.DriverHelper.CreateNamedValueIntType(Ddk, s_Histories, String.Empty);
            IIntParameter commandParameter =
                CurrentCalibrationDownloadCommand.AddParameter(s_DownloadCalibrationParameter,
                                                                   WellnessHelpId.DownloadCalibrationParameter,
                                                                   parameterValueType);
            commandParameter.Required = false;
            commandParameter.AuditLevel = AuditLevel.User1;
            CurrentCalibrationDownloadCommand.AuditLevel = AuditLevel.User1;
            CurrentCalibrationDownloadCommand.OnCommand += this.OnCommand;

            CurrentCalibrationDownloadParameter = Device.CreateProperty(s_DownloadCalibrationParameter, WellnessHelpId.DownloadCalibrationParameter, parameterValueType);
            CurrentCalibrationDownloadParameter.AuditLevel = AuditLevel.User1;
            CurrentCalibrationDownloadParameter.Update(m_CurrentIndex);
            CurrentCalibrationDownloadParameter.OnSetProperty += (SetPropertyEventArgs args) => { DriverHelper.SimplyUpdatePropertyV2(args); };

            // False/True named value, starting False until a lock callback reports Locked.
            CalibrationInProgress = Common.DriverHelper.CreateNamedValueIntProperty(Ddk, Device,
                s_CalibrationInProgress,
                WellnessHelpId.CalibrationInProgress,
                typeof(CommonConstants.FalseTrueState));
            CalibrationInProgress.AuditLevel = AuditLevel.User1;
            CalibrationInProgress.Update((int)CommonConstants.FalseTrueState.False);
        }

        /// <summary>
        /// Builds one entry per parameter set, one entry per history. Entry i uses CalibrationId
        /// idStart + i, so CommandsData must hold every id in that range, or the lookup fails.
        /// </summary>
        protected CalibrationProperties[] CreateProperties(
            string name, ITypeDouble valueType, CalibrationId idStart, AuditLevel level,
            bool currentValueWritable, double defaultValue, params CalibrationPropertiesParams[] propertiesParams)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            if (propertiesParams == null)
                throw new ArgumentException("propertyParams");

            // The length comes from the parameter sets; index i also selects s_Histories[i], which
            // limits it to three.
            CalibrationProperties[] properties = new CalibrationProperties[propertiesParams.Count()];

            for (int i = m_CurrentIndex; i < properties.Length; i++)
            {
                // For example, idStart X and i = 1 give CalibrationId X + 1, the id of that
                // entry's firmware commands.
                CalibrationId calibrationId = (CalibrationId)(i + idStart);
                properties[i] = new CalibrationProperties();
                // For example, name "Flow" and i = 1 give "FlowPreviousVal" here and
                // "FlowPreviousDate" for the date property.
                properties[i].ValueProperty.Add(Device.CreateProperty(name + s_Histories[i] + s_Value,
                    propertiesParams[i].ValueHelpId,
                    valueType));
                properties[i].ValueProperty[0].AuditLevel = level;
                properties[i].ValueProperty[0].Update(defaultValue);
                // Only the Current entry can be writable, and only when currentValueWritable is
                // set. The other histories are read-only.
                properties[i].ValueProperty[0].Writeable = i == m_CurrentIndex ? currentValueWritable : false;
                if (properties[i].ValueProperty[0].Writeable)
                {
                    // Only writable properties get the handler, so OnSetProperty only ever sees
                    // current value properties.
                    properties[i].ValueProperty[0].OnSetProperty += this.OnSetProperty;
                }

                properties[i].DateProperty = Device.CreateProperty(name + s_Histories[i] + s_Date,
                    propertiesParams[i].DateHelpId,
                    DateType);
                properties[i].DateProperty.AuditLevel = level;
                // Every date starts as DateTimeHelper.Dashes.
                properties[i].DateProperty.Update(DateTimeHelper.Dashes);

                // Links the entry to its firmware getter and setter, used by OnSetProperty, status
                // polling and downloads.
                properties[i].CommandData = CommandsData[calibrationId];

                // Registers the entry's getter and setter with the emulator for this id's command
                // infos.
                EmulatorHelper.Add(CommandsData[calibrationId].CommandInfos, propertiesParams[i].Getter,
                    propertiesParams[i].Setter);
            }

            return properties;
        }

        /// <summary>
        /// Same as the other overload, but each history gets valueCount value properties numbered
        /// from 1, sharing one date property.
        /// </summary>
        protected CalibrationProperties[] CreateProperties(
                string name, ITypeDouble valueType, CalibrationId idStart, AuditLevel level,
                bool currentValueWritable, double defaultValue, int valueCount, params CalibrationPropertiesParams[] propertiesParams)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            if (propertiesParams == null)
                throw new ArgumentException("propertyParams");

            CalibrationProperties[] properties = new CalibrationProperties[propertiesParams.Count()];

            for (int i = m_CurrentIndex; i < properties.Length; i++)
            {
                CalibrationId calibrationId = (CalibrationId)(i + idStart);
                properties[i] = new CalibrationProperties();
                for (int j = 0; j < valueCount; j++)
                {
                    // ValueHelpId is used as a format string: for j = 0, its {0} becomes 1.
                    string helpId = string.Format(CultureInfo.CurrentCulture, propertiesParams[i].ValueHelpId, j + 1);
                    // For example, name "Flow", j = 1 and i = 1 give "Flow2PreviousVal". The date
                    // property below carries no number.
                    properties[i].ValueProperty.Add(Device.CreateProperty(name + (j + 1).ToString(CultureInfo.InvariantCulture) + s_Histories[i] + s_Value,
                                                                          helpId,
                                                                          valueType));
                    properties[i].ValueProperty[j].AuditLevel = level;
                    properties[i].ValueProperty[j].Update(defaultValue);
                    // Only current values are writeable
                    properties[i].ValueProperty[j].Writeable = i == m_CurrentIndex && currentValueWritable != false && valueCount < 2;
                    // Because valueCount < 2 is required, multi-value sets are all read-only. Only
                    // ValueProperty[0] can ever be writable, which matches OnSetProperty comparing
                    // only ValueProperty[0].
                    if (properties[i].ValueProperty[j].Writeable)
                    {
                        properties[i].ValueProperty[j].OnSetProperty += this.OnSetProperty;
                    }
                }

                properties[i].DateProperty = Device.CreateProperty(name + s_Histories[i] + s_Date,
                    propertiesParams[i].DateHelpId,
                    DateType);
                properties[i].DateProperty.AuditLevel = level;
                properties[i].DateProperty.Update(DateTimeHelper.Dashes);

                properties[i].CommandData = CommandsData[calibrationId];

                EmulatorHelper.Add(CommandsData[calibrationId].CommandInfos, propertiesParams[i].Getter,
                    propertiesParams[i].Setter);
            }

            return properties;
        }

        /// <summary>
        /// CommandsData[calibrationId] must exist. OnCommand finds commands only through
        /// CommandsDictionary, so the caller must store the returned object there for the command
        /// to be dispatched.
        /// </summary>
        protected CalibrationCommand CreateCommand(string name, string helpId,
            CalibrationId calibrationId, AuditLevel level, Func<byte[],byte[]> setter,
            params CalibrationCommandParameterInfo[] parametersParams)
        {
            ICommand command = Device.CreateCommand(name, helpId);
            command.AuditLevel = level;
            command.OnCommand += this.OnCommand;
            CalibrationCommand calibrationCommand = new CalibrationCommand(command, CommandsData[calibrationId]);

            // A null parameter list is accepted and simply adds no parameters.
            if (parametersParams != null)
            {
                foreach (var parameterParam in parametersParams)
                {
                    // Each parameter gets a command parameter and a writable property of the same
                    // name. The property is collected in ParameterList, and OnCommand checks that
                    // list to decide whether to send a payload.
                    var parameter = command.AddParameter(parameterParam.Name, parameterParam.HelpId, parameterParam.Type);
                    parameter.Required = parameterParam.Required;

                    var property = Device.CreateProperty(parameterParam.Name, parameterParam.HelpId, parameterParam.Type);
                    property.AuditLevel = level;
                    property.Update(parameterParam.DefaultValue);
                    property.Writeable = true;
                    property.OnSetProperty += (SetPropertyEventArgs args) => { DriverHelper.SimplyUpdatePropertyV2(args); };
                    calibrationCommand.ParameterList.Add(property);
                }
            }

            // The emulator answers this command's controller with the given byte-to-byte setter.
            EmulatorHelper.Add(calibrationCommand.CommandData.Controller(), setter);

            return calibrationCommand;
        }

        /// <summary>
        /// Turns a write to a current calibration value into a firmware setter command under a
        /// CommunicationLock.
        /// </summary>
        protected virtual void OnSetProperty(SetPropertyEventArgs arguments)
        {
            // A write is dropped silently while no communication is open.
            if (Communication == null)
            {
                return;
            }
            // A non-null lock means a calibration command is still in flight, so the write is
            // refused with an error audit message.
            if (Communication != null && Communication.CommunicationLock != null)
            {
                Device.AuditMessage(AuditLevel.Error, Common.Properties.Resources.CalibrationInProgressCommandIngored);
                return;
            }

            // Finds the registered array whose current entry's first value property is the
            // property being written.
            CalibrationProperties[] calibrationPropertiesArray = new CalibrationProperties[0];
            foreach (CalibrationProperties[] properties in PropertiesDictionary.Values)
            {
                if (properties != null && properties.Count() > m_CurrentIndex &&
                    properties[m_CurrentIndex].ValueProperty.Count() > 0 &&
                    properties[m_CurrentIndex].ValueProperty[0] == arguments.Property)
                {
                    calibrationPropertiesArray = properties;
                    break;
                }
            }

            CalibrationProperties calibrationProperties = calibrationPropertiesArray[m_CurrentIndex];
            if (calibrationProperties != null)
            {
                // A null result sends nothing and takes no lock.
                FirmwareCalibrationData data = calibrationProperties.ToCalibrationData(arguments);
                if (data != null)
                {

                    // The lock is taken with the setter's id before the command is queued, so the
                    // callback reports progress for this write and later writes are refused until
                    // the lock clears.
                    uint uniqueCommandId = calibrationProperties.CommandData.Setter().UniqueCommandId;
                    Communication.CommunicationLock = new CommunicationLock(uniqueCommandId, CommunicationLockCallback, LockDuration);

                    DriverHelper.AddCommand(Communication, calibrationProperties.CommandData.Setter(), data);
                }
            }
        }

        /// <summary>
        /// Queues the given firmware commands as they are, without taking a CommunicationLock.
        /// Enumeration order of the dictionary decides the send order.
        /// </summary>
        protected void SetData(IDictionary<IFirmwareCommandInfo, FirmwareCalibrationData> commands)
        {
            if (commands == null)
                throw new ArgumentNullException("commands");

            // As in OnCommand, a write while no communication is open is dropped.
            if (Communication == null)
            {
                return;
            }

            // Refused while a lock is held, as in the property and command handlers.
            if (Communication.CommunicationLock != null)
            {
                Device.AuditMessage(AuditLevel.Error, Common.Properties.Resources.CalibrationInProgressCommandIngored);
                return;
            }

            foreach (var command in commands)
            {
                DriverHelper.AddCommand(Communication, command.Key, command.Value);
            }
        }

        /// <summary>
        /// Handles the two download commands first, compared by reference. It then looks for a
        /// registered calibration command.
        /// </summary>
        protected virtual void OnCommand(CommandEventArgs arguments)
        {
            // As in OnSetProperty, a command arriving while no communication is open is dropped.
            if (Communication == null)
            {
                return;
            }
            if (Communication.CommunicationLock != null)
            {
                Device.AuditMessage(AuditLevel.Error, Common.Properties.Resources.CalibrationInProgressCommandIngored);
                return;
            }

            if (CurrentCalibrationDownloadCommand == arguments.Command)
            {
                DownloadCalibration(GetParameterValue(arguments, s_DownloadCalibrationParameter, CurrentCalibrationDownloadParameter));
                return;
            }

            if (FactoryCalibrationDownloadCommand == arguments.Command)
            {
                DownloadFactoryCalibration(GetParameterValue(arguments, s_DownloadFactoryCalibrationParameter, FactoryCalibrationDownloadParameter));
                return;
            }

            // Takes the first registered CalibrationCommand whose Command is the invoked one. If
            // none matches, nothing happens.
            CalibrationCommand commandData = (from data in CommandsDictionary.Values
                                                 where data.Command != null && data.Command == arguments.Command
                                                 select data).FirstOrDefault();
            if (commandData != null)
            {
                // A missing controller means the firmware has no such command. It is audited at
                // Debug level, and no lock is taken.
                IFirmwareCommandInfo commandSetter = commandData.CommandData.Controller();
                if (commandSetter == null)
                {
                    Device.AuditMessage(AuditLevel.Debug, WellnessHelpId.CommandNotSuppported);
                    return;
                }

                // The lock is taken before queueing, as in OnSetProperty.
                Communication.CommunicationLock = new CommunicationLock(commandSetter.UniqueCommandId, CommunicationLockCallback, LockDuration);

                // Commands with parameters send the bytes built from the invocation; the others
                // are sent without data.
                if (commandData.ParameterList.Any())
                {
                    byte[] data = commandData.ToBytes(arguments);
                    DriverHelper.AddCommand(Communication, commandSetter, data);
                }
                else
                {
                    DriverHelper.AddCommand(Communication, commandSetter);
                }
            }
        }

        /// <summary>
        /// Polls every history entry of every registered array through its getter and decodes the
        /// reply with that entry's FromBytes. The base class commands are appended after them.
        /// </summary>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            var commands = new List<IFirmwareCommand>();
            foreach (var propertiesArray in PropertiesDictionary.Values)
            {
                foreach (var properties in propertiesArray)
                {
                    commands.Add(new FirmwareCommand(properties.CommandData.Getter(), properties.FromBytes));
                }
            }

            commands.AddRange(base.CreateStatusCommands());
            return commands;
        }

        /// <summary>
        /// Locked raises CalibrationInProgress, Finished runs CompleteCalibration and Ignored is
        /// only audited. Any other state does nothing.
        /// </summary>
        public virtual void CommunicationLockCallback(CommunicationLockState state)
        {
            switch (state)
            {
                case CommunicationLockState.Locked:
                    CalibrationInProgress.Update((int)CommonConstants.FalseTrueState.True);
                    Device.AuditMessage(AuditLevel.Debug, Common.Properties.Resources.Calibrating);
                    break;
                case CommunicationLockState.Finished:
                    CompleteCalibration();
                    break;
                case CommunicationLockState.Ignored:
                    Device.AuditMessage(AuditLevel.Debug, Common.Properties.Resources.CalibrationInProgressCommandIngored);
                    break;
            }
        }

        /// <summary>
        /// Builds emulator reply bytes for a calibration that has just stored newCurrent. The id of
        /// the Current history is the start of the consecutive ids.
        /// </summary>
        public static List<byte[]> GetSimulationData(List<byte[]> list,
                                                     IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData,
                                                     CalibrationId calibrationId,
                                                     float newCurrent, params FirmwareCalibrationData[] histories)
        {
            CalibrationId historyId = calibrationId.GetHistoryId(CalibrationHistory.Current);
            return GetSimulatedData(list, commandsData, historyId, new List<float>() { newCurrent }, histories);
        }

        public static List<byte[]> GetOffsetSimulationData(List<byte[]> list,
                                                     IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData,
                                                     CalibrationId calibrationId,
                                                     float newCurrent, params FirmwareCalibrationData[] histories)
        {
            CalibrationId offsetHistoryId = calibrationId.GetOffsetHistoryId(CalibrationHistory.Current);
            return GetSimulatedData(list, commandsData, offsetHistoryId, new List<float>() { newCurrent }, histories);
        }

        /// <summary>
        /// Wraps the single value in a list for the list overload.
        /// </summary>
        public static List<byte[]> GetSlopeSimulationData(List<byte[]> list,
                                                     IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData,
                                                     CalibrationId calibrationId,
                                                     float newCurrent, params FirmwareCalibrationData[] histories)
        {
            return GetSlopeSimulationData(list, commandsData, calibrationId, new List<float> { newCurrent }, histories);
        }

        public static List<byte[]> GetSlopeSimulationData(List<byte[]> list,
                                             IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData,
                                             CalibrationId calibrationId,
                                             IList<float> newCurrents, params FirmwareCalibrationData[] histories)
        {
            CalibrationId slopeHistoryId = calibrationId.GetSlopeHistoryId(CalibrationHistory.Current);
            return GetSimulatedData(list, commandsData, slopeHistoryId, newCurrents, histories);
        }

        /// <summary>
        /// Updates histories in place as if a new current value had been stored, and appends a
        /// getter reply for each updated entry to list.
        /// </summary>
        private static List<byte[]> GetSimulatedData(List<byte[]> list,
                                                      IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData,
                                                      CalibrationId idStart, IList<float> newCurrents, FirmwareCalibrationData[] histories)
        {
            // Built before the loop overwrites the current entry, so Previous can still receive
            // the old current values. It is null when histories is empty.
            FirmwareCalibrationData currentHistory = histories.Length > 0 ? new FirmwareCalibrationData(histories[m_CurrentIndex]) : null;
            // True with two or fewer histories or when the factory entry already has a date. For
            // example, three histories with factory Date 0 give false, and the factory entry is
            // filled from current.
            bool copyFromCurrent = histories.Length <= 2 || histories[(int)CalibrationHistory.Factory].Date != 0;

            for (int i = 0; i < histories.Length; i++)
            {
                CalibrationId calibrationId = (CalibrationId)(i + idStart);
                // Ids absent from commandsData are skipped: the entry is neither changed nor
                // replied.
                if (commandsData.ContainsKey(calibrationId))
                {
                    bool copyOk = false;
                    switch (i)
                    {
                        case (int)CalibrationHistory.Current:
                            // Current receives the new values and the date derived from
                            // DateTimeHelper.Dashes.
                            histories[m_CurrentIndex].Values = newCurrents;
                            histories[m_CurrentIndex].Date = DateTimeHelper.GetFirmwareDateTimeOffsetMinutesAcceptDefaultDate(DateTimeHelper.Dashes);
                            copyOk = true;
                            break;
                        case (int)CalibrationHistory.Previous:
                            // Previous takes the saved snapshot when copyFromCurrent is set, and
                            // otherwise the current entry as it stands when the loop reaches it.
                            histories[i].Values = new List<float>(copyFromCurrent ? currentHistory.Values : histories[m_CurrentIndex].Values);
                            histories[i].Date = copyFromCurrent ? currentHistory.Date : histories[m_CurrentIndex].Date;
                            copyOk = true;
                            break;
                        case (int)CalibrationHistory.Factory:
                            // A dated factory entry is left alone and gets no reply.
                            if (!copyFromCurrent)
                            {
                                histories[i].Values = new List<float>(histories[m_CurrentIndex].Values);
                                histories[i].Date = histories[m_CurrentIndex].Date;
                                copyOk = true;
                            }
                            break;
                    }

                    if (copyOk)
                    {
                        // Replies are appended to the caller's list, which is also returned.
                        var getter = FirmwareCommand.CreateCommand(commandsData[calibrationId].Getter(), histories[i]);
                        list.Add(FirmwareCommand.ToBytes(getter));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Overrides that skip the base call leave CalibrationInProgress at True.
        /// </summary>
        protected virtual void CompleteCalibration()
        {
            Device.AuditMessage(AuditLevel.Debug, Common.Properties.Resources.CalibrationFinished);
            CalibrationInProgress.Update((int)CommonConstants.FalseTrueState.False);
        }


        /// <summary>
        /// The value sent with the command wins; the mirror property is the fallback. If neither
        /// has a value, this throws ArgumentNullException.
        /// </summary>
        private int GetParameterValue(CommandEventArgs arguments, string parameterName, IIntProperty parameterProperty)
        {
            IIntParameterValue currentCalibrationParameterValue =
                arguments.ParameterValue(arguments.Command.FindParameter(parameterName)) as IIntParameterValue;
            if (currentCalibrationParameterValue != null && currentCalibrationParameterValue.Value.HasValue)
                return currentCalibrationParameterValue.Value.Value;
            if (parameterProperty.Value.HasValue)
                return parameterProperty.Value.Value;
            throw new ArgumentNullException("parameterProperty");
        }

        /// <summary>
        /// Copies the selected history into Current. The selection is also the checked index, so
        /// only arrays long enough to contain it take part.
        /// </summary>
        private void DownloadCalibration(int parameterValue)
        {
            DownloadCalibration(parameterValue,
                (int)CalibrationHistory.Current,
                (int)parameterValue);
        }

        /// <summary>
        /// Copies the selected Current or Previous entry into Factory, for arrays that have a
        /// factory entry.
        /// </summary>
        private void DownloadFactoryCalibration(int parameterValue)
        {
            DownloadCalibration(parameterValue,
                (int)CalibrationHistory.Factory,
                (int)CalibrationHistory.Factory);
        }

        /// <summary>
        /// Sends each array's fromHistory data to the setter of its toHistory entry. Unlike other
        /// writes, it takes no lock and leaves CalibrationInProgress unchanged.
        /// </summary>
        private void DownloadCalibration(int fromHistory, int toHistory, int checkedHistory)
        {
            // A lazy query, evaluated again by Count and by every ElementAt. It relies on the
            // dictionary staying unchanged during the loop.
            var propertiesArrays = PropertiesDictionary.Values
                .Where(properties => properties.Length > checkedHistory)
                .Select(properties => properties);

            int count = propertiesArrays.Count();
            for (int i = 0; i < count; i++)
            {
                // Reads the source entry's values, then replaces the date with one derived from
                // DateTimeHelper.Dashes.
                FirmwareCalibrationData data = propertiesArrays.ElementAt(i)[fromHistory].ToCalibrationData();
                data.Date = DateTimeHelper.GetFirmwareDateTimeOffsetMinutesAcceptDefaultDate(DateTimeHelper.Dashes);
                // Only the last command blocks: with three arrays, two are queued and the third is
                // sent blocking with DriverHelper.LastCommandTimeOutTime, so the method waits for
                // the batch to finish.
                if (i == count - 1)
                {
                    Communication.SendBlockingCommand(propertiesArrays.ElementAt(i)[toHistory].CommandData.Setter(), 
                        data, null, false, DriverHelper.LastCommandTimeOutTime);
                }
                else
                {
                    DriverHelper.AddCommand(Communication, propertiesArrays.ElementAt(i)[toHistory].CommandData.Setter(), data);
                }
            }

            // Audited after the blocking send returns, and also when no array qualified.
            Device.AuditMessage(AuditLevel.Debug, Common.Properties.Resources.CalibrationFinished);
        }

        /// <summary>
        /// Evaluated once when the type is initialized, so the value stays fixed for the life of
        /// the process.
        /// </summary>
        protected static readonly uint TestDate = DateTimeHelper.GetFirmwareDateTimeNowOffsetMinutes;
        protected static readonly uint TestDateDifference = 1450;

        /// <summary>
        /// Length of the shared date string type. Static readonly fields are initialized before any
        /// constructor runs, so Initialization can use it even though it is declared last.
        /// </summary>
        protected static readonly int DateSize = 64;
    }
}
