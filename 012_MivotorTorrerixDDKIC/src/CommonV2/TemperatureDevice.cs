/*
 * Exposes a temperature-controlled unit as a driver device whose symbols are built only for the
 * options that appear in the parameters' command table. It also keeps a built-in emulator that
 * answers the same firmware commands. Create must run after construction to make the device, link
 * each symbol to its command data in SymbolsData, and register emulator getters and setters. User
 * writes pass through OnPreflightSetProperty for checks and shared preflight data, then
 * OnSetProperty queues firmware commands. Polling runs through CreateStatusCommands, whose
 * callbacks store mode, setpoint, actual and raw status, then recompute the derived status and
 * ready state in UpdateTemperatureData.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Mivotor.Torrerix.DDK.IC.Common;
    using Mivotor.Torrerix.DDK.IC.Common.Properties;
    using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
    using Mivotor.Torrerix.Symbols;
    using Microsoft.Win32;

    /// <summary>
    /// Device wrapper built on ConnectableSymbolGroup, which supplies SymbolsData, Communication
    /// and CommunicationProvider. Every symbol with a command entry is polled and written through
    /// that shared map.
    /// </summary>
    public class TemperatureDevice : ConnectableSymbolGroup
    {
        /// <summary>
        /// Configuration from the constructor. Its CommandsData keys decide which symbols Create
        /// builds. Min, Max, Digits, DefaultValue, DeviceType and ReadyDeltaMax shape their ranges
        /// and defaults.
        /// </summary>
        private TemperatureParameters Parameters { get; set; }

        // Symbols
        private IIntProperty ModeProperty { get; set; }

        /// <summary>
        /// Writable setpoint. Writing it also queues a Mode On command. Its value feeds the status
        /// and ready calculations and the preflight shared data.
        /// </summary>
        private IDoubleProperty TemperatureSetProperty { get; set; }

        /// <summary>
        /// Read-only measured temperature. It is updated by ActualCallback and compared with the
        /// setpoint in UpdateTemperatureData.
        /// </summary>
        private IDoubleProperty TemperatureActualProperty { get; set; }

        private IDoubleProperty TemperatureDisplayProperty { get; set; }

        /// <summary>
        /// Gets or sets the symbol that represents the lower limit for the blower speed(Type: Analog, Access: R/W)
        /// </summary>
        private IDoubleProperty BlowerLowSpeedLimitProperty { get; set; }

        /// <summary>
        /// Gets or sets the symbol that represents the current control mode of the blower (Type: State, Access: R/W)
        /// </summary>
        private IIntProperty BlowerControlModeProperty { get; set; }

        /// <summary>
        /// Gets or sets the symbol that represents the current speed value of the blower (Type: Analog, Access: RO)
        /// </summary>
        private IIntProperty BlowerControlValueProperty { get; set; }


        /// <summary>
        /// Status symbol shown to the user. Its value is derived in UpdateTemperatureData rather
        /// than copied straight from the device, which is why the raw reading is kept in
        /// TemperatureStatusValue.
        /// </summary>
        private IIntProperty TemperatureStatusProperty { get; set; }

        /// <summary>
        /// Ready state symbol. It has no command entry in SymbolsData, so it is never polled or
        /// written directly. It changes only through UpdateTemperatureData.
        /// </summary>
        private IIntProperty TemperatureStateProperty { get; set; }

        private IStringProperty SerialNoProperty { get; set; }

        private IStringProperty SetSerialNoProperty { get; set; }

        /// <summary>
        /// Last door switch reading, stored by the door sensor poll in CreateStatusCommands.
        /// CheckDoorOpened treats 1 as open. It stays 0 until the first non-null response arrives.
        /// </summary>
        private short DoorSwitchSensor { get; set; }

        private IDoubleProperty HeatsinkTemperatureProperty { get; set; }

        /// <summary>
        /// Allowed distance between actual and setpoint for the Ready state. It is handled locally
        /// in OnSetProperty and never sent as a write command.
        /// </summary>
        private IDoubleProperty ReadyTempDeltaProperty { get; set; }

        /// <summary>
        /// Raw status decoded by StatusCallback. UpdateTemperatureData shows it only when the mode
        /// is on and the temperature is outside the margin.
        /// </summary>
        private int TemperatureStatusValue { get; set; }

        /// <summary>
        /// Read by GetAuditLevel while Create builds the symbols, so it must be set before Create
        /// is called. Later changes do not affect symbols that already exist.
        /// </summary>
        public SymbolsLevel SymbolsLevel { get; set; }

        /// <summary>
        /// Null until Create runs. The preflight and audit handlers use it afterwards.
        /// </summary>
        public IDevice Device { get; private set; }

        /// <summary>
        /// Emulated firmware state. It is created with the object and registered command by command
        /// in Create, so it only answers options that are configured.
        /// </summary>
        private readonly Emulator m_Emulator = new Emulator();

        /// <summary>
        /// Only the parameters are checked for null. The emulator receives the command table and
        /// digit count here, so it can compare temperatures and simulate responses before Create
        /// runs.
        /// </summary>
        [CLSCompliant(false)]
        public TemperatureDevice(ICommunicationProvider communicationProvider, TemperatureParameters tempearatureParameters)
        {
            if (tempearatureParameters == null)
            {
                throw new ArgumentNullException("tempearatureParameters");
            }

            Parameters = tempearatureParameters;
            CommunicationProvider = communicationProvider;
            SymbolsLevel = SymbolsLevel.Default;

            m_Emulator.CommandsData = tempearatureParameters.CommandsData;
            m_Emulator.Digits = tempearatureParameters.Digits;
        }

        /// <summary>
        /// Builds the device and one symbol per configured option. Each block follows the same
        /// pattern: create the typed symbol, set its audit level from SymbolsLevel, set an initial
        /// value, attach handlers, store its command data in SymbolsData, and register emulator
        /// functions for its command infos. Options missing from CommandsData leave their property
        /// null.
        /// </summary>
        public void Create(IDDK ddk, IDevice owner, string deviceName, string deviceHelp)
        {
            if (ddk == null)
            {
                throw new ArgumentNullException("ddk");
            }

            if (string.IsNullOrEmpty(deviceName))
            {
                throw new ArgumentNullException("deviceName");
            }

            Device = ddk.CreateDevice(deviceName, deviceHelp);
            Device.SetOwner(owner);

            IIntProperty property;
            CommandData commandData;

            // Mode is a two-state property. It starts as On, matching the emulator's initial
            // m_Mode.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.Mode))
            {
                ModeProperty = Device.CreateBooleanProperty(CommonStringId.Mode.ToString(), HelpId.TemperatureMode2, CommonStringId.Off.ToString(), CommonStringId.On.ToString());
                ModeProperty.Writeable = true;
                ModeProperty.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                ModeProperty.Update((int)CommonConstants.On);
                ModeProperty.OnSetProperty += OnSetProperty;
                ModeProperty.OnPreflightSetProperty += OnPreflightSetProperty;

                commandData = Parameters.CommandsData[TemperatureOption.Mode];
                SymbolsData[ModeProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetMode, m_Emulator.SetMode);
            }

            // One shared double type, from Parameters.Min to Parameters.Max at Parameters.Digits
            // in degrees Celsius, is used for setpoint, actual and display. All three therefore
            // have the same range and precision.
            var tempTypeDouble = ddk.CreateDouble(Parameters.Min, Parameters.Max, Parameters.Digits);
            tempTypeDouble.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Absolute_Temp_C);

            if (Parameters.CommandsData.ContainsKey(TemperatureOption.SetPoint))
            {
                TemperatureSetProperty = Device.CreateProperty(TemperatureSymbolData.TemperatureSet, HelpId.TemperatureSet, tempTypeDouble);
                TemperatureSetProperty.Writeable = true;
                TemperatureSetProperty.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                TemperatureSetProperty.Update(Parameters.DefaultValue);
                TemperatureSetProperty.OnPreflightSetProperty += OnPreflightSetProperty;
                TemperatureSetProperty.OnSetProperty += OnSetProperty;

                commandData = Parameters.CommandsData[TemperatureOption.SetPoint];
                SymbolsData[TemperatureSetProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetSetPoint, m_Emulator.SetSetPoint);
            }

            // Actual has no handlers because it is read-only. Both emulator fields start at
            // DefaultValue, so the emulated device begins at its setpoint and reports At_setpoint
            // until the setpoint changes.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.Actual))
            {
                TemperatureActualProperty = Device.CreateProperty(TemperatureSymbolData.TemperatureActual, HelpId.TemperatureActual, tempTypeDouble);
                TemperatureActualProperty.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                TemperatureActualProperty.Update(Parameters.DefaultValue);
                m_Emulator.Actual = (float)Parameters.DefaultValue;
                m_Emulator.SetPoint = m_Emulator.Actual;

                commandData = Parameters.CommandsData[TemperatureOption.Actual];
                SymbolsData[TemperatureActualProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos.Getter(), m_Emulator.GetActualTemperature);
                // The simulated changes command is registered only together with Actual, because
                // GetSimulatedChanges has nothing to report without an actual temperature.
                EmulatorHelper.Add(SymbolGroup.GetSimulatedChangesCommand.FirmwareCommandInfo, m_Emulator.GetSimulatedChanges);
            }

            if (Parameters.CommandsData.ContainsKey(TemperatureOption.Display))
            {
                TemperatureDisplayProperty = Device.CreateProperty(TemperatureSymbolData.TemperatureDisplay, HelpId.TemperatureDisplay, tempTypeDouble);
                TemperatureDisplayProperty.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                TemperatureDisplayProperty.Update(Parameters.DefaultValue);

                commandData = Parameters.CommandsData[TemperatureOption.Display];
                SymbolsData[TemperatureDisplayProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos.Getter(), m_Emulator.GetDisplayTemperature);
            }

            if (Parameters.CommandsData.ContainsKey(TemperatureOption.Status))
            {
                TemperatureStatusProperty = Common.DriverHelper.CreateNamedValueIntProperty(ddk, Device, CommonStringId.Status.ToString(), HelpId.TemperatureStatus, typeof(TemperatureStatus));
                TemperatureStatusProperty.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Device_Set | AuditLevel.Device_Set_Run);

                commandData = Parameters.CommandsData[TemperatureOption.Status];
                SymbolsData[TemperatureStatusProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos.Getter(), m_Emulator.GetStatus);
            }

            // Control value uses the integer range from TemperatureSymbolData. It has no set
            // handler, so it is never written through OnSetProperty.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.ControlValue))
            {
                var controlValueType = ddk.CreateInt(TemperatureSymbolData.ControlValueMin, TemperatureSymbolData.ControlValueMax);
                property = Device.CreateProperty(TemperatureSymbolData.ControlValue, HelpId.ControlValue, controlValueType);
                property.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                property.Update(1); // Value 1 (Auto) is the default value.

                commandData = Parameters.CommandsData[TemperatureOption.ControlValue];
                SymbolsData[property] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetControlValue, m_Emulator.SetControlValue);
            }

            // The serial number is a 32-character string. It shows the simulation text until a
            // poll returns the device's value. Only its getter is emulated.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.SerialNumber))
            {
                SerialNoProperty = Device.CreateStandardProperty(StandardPropertyID.SerialNumber, ddk.CreateString(32));
                SerialNoProperty.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Control_Set_on | AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                SerialNoProperty.Update(CommonStringId.Simulation.ToString());

                commandData = Parameters.CommandsData[TemperatureOption.SerialNumber];
                SymbolsData[SerialNoProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos.Getter(), m_Emulator.GetSerialNo);
            }

            // Setting a serial number is write-only. Only the setter command is emulated, and
            // OnPreflightSetProperty checks it through PreflightSetSerialNo.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.SetSerialNumber))
            {
                SetSerialNoProperty = Common.DriverHelper.CreateSetSerialNumberProperty(ddk, Device);
                SetSerialNoProperty.OnSetProperty += OnSetProperty;
                SetSerialNoProperty.OnPreflightSetProperty += OnPreflightSetProperty;

                commandData = Parameters.CommandsData[TemperatureOption.SetSerialNumber];
                SymbolsData[SetSerialNoProperty] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos.Setter(), m_Emulator.SetSerialNo);
            }

            // The value must be one of s_ControlFrequencyArray, and the default is 60, which is in
            // that list. For example, a write of 70 is outside the legal values the property was
            // created with.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.ControlFrequency))
            {
                property = DriverHelper.CreateLegalValuesIntProperty(ddk, Device, TemperatureSymbolData.ControlFrequency, HelpId.ControlFrequency, s_ControlFrequencyArray, string.Empty);
                property.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Control_Set_on | AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                property.Update(s_DefaultControlFrequency);
                property.OnSetProperty += OnSetProperty;

                commandData = Parameters.CommandsData[TemperatureOption.ControlFrequency];
                SymbolsData[property] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetControlFrequency, m_Emulator.SetControlFrequency);
            }

            if (Parameters.CommandsData.ContainsKey(TemperatureOption.ManualOverride))
            {
                property = Common.DriverHelper.CreateNamedValueIntProperty(ddk, Device, TemperatureSymbolData.ManualOverride, HelpId.ManualOverride, typeof(CommonConstants.DisableEnableState));
                property.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Control_Set_on | AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                property.Update(0);
                property.OnSetProperty += OnSetProperty;

                commandData = Parameters.CommandsData[TemperatureOption.ManualOverride];
                SymbolsData[property] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetManualOverride, m_Emulator.SetManualOverride);
            }

            // The front and rear fan controls are byte-ranged (0 to 255) integers starting at 0.
            // They have no set handler, so only polling updates them.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.TECFrontFanControl))
            {
                var frontFanControlType = ddk.CreateInt(0, 255);
                property = Device.CreateProperty(TemperatureSymbolData.TECFrontFanControl, HelpId.TECFrontFanControl, frontFanControlType);
                property.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Control_Set_on | AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                property.Update(0);

                commandData = Parameters.CommandsData[TemperatureOption.TECFrontFanControl];
                SymbolsData[property] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetFrontFanControl, m_Emulator.SetFrontFanControl);
            }

            if (Parameters.CommandsData.ContainsKey(TemperatureOption.TECRearFanControl))
            {
                var rearFanControlType = ddk.CreateInt(0, 255);
                property = Device.CreateProperty(TemperatureSymbolData.TECRearFanControl, HelpId.TECRearFanControl, rearFanControlType);
                property.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Control_Set_on | AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                property.Update(0);

                commandData = Parameters.CommandsData[TemperatureOption.TECRearFanControl];
                SymbolsData[property] = commandData;
                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetRearFanControl, m_Emulator.SetRearFanControl);
            }

            // The door switch gets no symbol. Only an emulator getter is registered here; the real
            // reading is polled separately in CreateStatusCommands.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.DoorSwitchSensor))
            {
                EmulatorHelper.Add(Parameters.CommandsData[TemperatureOption.DoorSwitchSensor].CommandInfos.Getter(), m_Emulator.GetDoorSwitchSensor);
            }

            // Built without a SymbolsData entry. Its Ready default holds until
            // UpdateTemperatureData has mode, setpoint and actual values.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.State))
            {
                TemperatureStateProperty = Common.DriverHelper.CreateNamedValueIntProperty(ddk, Device, TemperatureSymbolData.TemperatureState, HelpId.TemperatureState, typeof(ReadyState));
                TemperatureStateProperty.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                TemperatureStateProperty.Update((int)ReadyState.Ready); // default value
            }

            // Range 0 to Parameters.ReadyDeltaMax, with a named "None" entry. It is stored in
            // SymbolsData, so polling can refresh it, but no emulator functions are registered for
            // it.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.ReadyDelta))
            {
                ReadyTempDeltaProperty = DriverHelper.CreateNameRangeDoubleProperty(ddk, Device, TemperatureSymbolData.ReadyTempDelta, HelpId.ReadyTempDelta, CommonStringId.None.ToString(), 0.0, Parameters.ReadyDeltaMax, TemperatureSymbolData.ReadyTempDeltaDigits, CmHelpers.UnitConversion.PhysUnitEnum.Absolute_Temp_C);
                ReadyTempDeltaProperty.Writeable = true;
                ReadyTempDeltaProperty.AuditLevel = DriverHelper.GetAuditLevel(SymbolsLevel, AuditLevel.Device_Set | AuditLevel.Device_Set_Run);
                ReadyTempDeltaProperty.Update(0.0);
                ReadyTempDeltaProperty.OnSetProperty += OnSetProperty;
                ReadyTempDeltaProperty.OnPreflightSetProperty += OnPreflightSetProperty;

                commandData = Parameters.CommandsData[TemperatureOption.ReadyDelta];
                SymbolsData[ReadyTempDeltaProperty] = commandData;
            }

            // Heatsink temperature has its own 0-to-maximum range but reuses the Celsius unit of
            // the main temperature type. It has no emulator registration, so it is answered only
            // if the emulator holds some other handler for its command.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.HeatsinkTemperature))
            {
                var controlValueType = ddk.CreateDouble(0.0, TemperatureSymbolData.HeatsinkTemperatureMax, TemperatureSymbolData.HeatsinkTemperatureDigits);
                controlValueType.Unit = tempTypeDouble.Unit;
                HeatsinkTemperatureProperty = Device.CreateProperty(TemperatureSymbolData.HeatsinkTemperature, HelpId.HeatsinkTemperature, controlValueType);
                HeatsinkTemperatureProperty.AuditLevel = AuditLevel.Device_Set | AuditLevel.Device_Set_Run | AuditLevel.SystemClear | AuditLevel.SystemWarmup;
                HeatsinkTemperatureProperty.Update(0);

                commandData = Parameters.CommandsData[TemperatureOption.HeatsinkTemperature];
                SymbolsData[HeatsinkTemperatureProperty] = commandData;
            }

            // Low speed limit ranges from 102 to 255 with one decimal digit and starts at the
            // minimum. This matches the emulator's initial m_LowSpeedLimit.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.BlowerLowSpeedLimit))
            {
                var lowSpeedLimitType = ddk.CreateDouble(s_LowSpeedLimitMin, s_LowSpeedLimitMax, s_LowSpeedLimitDigits);

                BlowerLowSpeedLimitProperty = Device.CreateProperty(s_LowSpeedLimit, HelpId.TemperatureLowSpeedLimit, lowSpeedLimitType);

                BlowerLowSpeedLimitProperty.Writeable = true;
                BlowerLowSpeedLimitProperty.AuditLevel = AuditLevel.Control_Set_on | AuditLevel.Device_Set | AuditLevel.Device_Set_Run;
                BlowerLowSpeedLimitProperty.Update(s_LowSpeedLimitDefault);
                BlowerLowSpeedLimitProperty.OnSetProperty += OnSetProperty;

                commandData = Parameters.CommandsData[TemperatureOption.BlowerLowSpeedLimit];
                SymbolsData[BlowerLowSpeedLimitProperty] = commandData;

                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetLowSpeedLimit, m_Emulator.SetLowSpeedLimit);
            }

            // Blower mode starts as Auto, which is 0 in BlowerControlMode. This matches the
            // emulator's m_BlowerControlMode, which starts at its default of 0.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.BlowerControlMode))
            {
                BlowerControlModeProperty = Common.DriverHelper.CreateNamedValueIntProperty(ddk, Device, s_BlowerControlMode, HelpId.TemperatureBlowerControlMode, typeof (BlowerControlMode));

                BlowerControlModeProperty.Writeable = true;
                BlowerControlModeProperty.AuditLevel = AuditLevel.Device_Set | AuditLevel.Device_Set_Run | AuditLevel.SystemClear | AuditLevel.SystemWarmup;
                BlowerControlModeProperty.Update((int)BlowerControlMode.Auto);
                BlowerControlModeProperty.OnSetProperty += OnSetProperty;

                commandData = Parameters.CommandsData[TemperatureOption.BlowerControlMode];
                SymbolsData[BlowerControlModeProperty] = commandData;

                EmulatorHelper.Add(commandData.CommandInfos, m_Emulator.GetBlowerControlMode, m_Emulator.SetBlowerControlMode);
            }

            // Blower control value is read-only from 0 to 255, starting at 5 on both the symbol
            // and the emulator. Only its getter is emulated.
            if (Parameters.CommandsData.ContainsKey(TemperatureOption.BlowerControlValue))
            {
                var blowerControlValueType = ddk.CreateInt(s_BlowerControlValueMin, s_BlowerControlValueMax);

                BlowerControlValueProperty = Device.CreateProperty(s_BlowerControlValue, HelpId.TemperatureBlowerControlValue, blowerControlValueType);

                BlowerControlValueProperty.AuditLevel = AuditLevel.Device_Set | AuditLevel.Device_Set_Run | AuditLevel.SystemClear | AuditLevel.SystemWarmup;
                BlowerControlValueProperty.Update(s_BlowerControlValueDefault);

                commandData = Parameters.CommandsData[TemperatureOption.BlowerControlValue];
                SymbolsData[BlowerControlValueProperty] = commandData;

                EmulatorHelper.Add(commandData.CommandInfos.Getter(), m_Emulator.GetBlowerControlValue);
            }

            // DeviceType is always published, whatever options are configured. OnPreflightBegin
            // and OnPreflightSetProperty compare the same string to decide which shared setpoint
            // slot to fill.
            Common.DriverHelper.AddReadOnlyStringSymbol(ddk, Device, CommonStringId.DeviceType.ToString(), HelpId.InternalUsed, Parameters.DeviceType, CommonConstants.DeviceTypeSize, AuditLevel.Device_Set | AuditLevel.Device_Set_Run | AuditLevel.SystemClear | AuditLevel.SystemWarmup);

            Device.OnPreflightBegin += new PreflightEventHandler(OnPreflightBegin);
            Device.OnPreflightEnd += new PreflightEventHandler(OnPreflightEnd);
        }

        private void OnPreflightEnd(PreflightEventArgs args)
        {
            if (args.RunContext.IsSample)
            {
                foreach (var programStep in args.RunContext.ProgramSteps)
                {
                    var assignmentStep = programStep as IPropertyAssignmentStep;
                    var commandStep = programStep as ICommandStep;
                }
            }
        }

        /// <summary>
        /// Ensures the run context carries a PreflightSharedParametersV2 object, creating it if
        /// absent. For manual runs it seeds the slot that matches DeviceType with the current
        /// setpoint. Other device types leave the shared data untouched.
        /// </summary>
        private void OnPreflightBegin(PreflightEventArgs args)
        {
            if (args.RunContext.CustomData == null)
            {
                args.RunContext.CustomData = new PreflightSharedParametersV2();
            }

            var sharedData = args.RunContext.CustomData as PreflightSharedParametersV2;

            if (args.RunContext.IsManual)
            {
                if (Parameters.DeviceType == ConfigNode.CellHeater.ToString())
                {
                    sharedData.CdCellHeaterSetPoint = TemperatureSetProperty.Value;
                }
                else if (Parameters.DeviceType == ConfigNode.Compartment_TC.ToString())
                {
                    sharedData.CompartmentHeaterSetPoint = TemperatureSetProperty.Value;
                }
                else if (Parameters.DeviceType == ConfigNode.Column_TC.ToString())
                {
                    sharedData.ColumnHeaterSetPoint = TemperatureSetProperty.Value;
                }
            }
        }

        /// <summary>
        /// Dispatches by property. The serial number write gets the shared serial check. Mode and
        /// setpoint writes warn if the door is open. A setpoint write also records the new value in
        /// shared data, overwriting the value seeded in OnPreflightBegin, so later preflight steps
        /// see the planned setpoint.
        /// </summary>
        private void OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            if (args.Property == SetSerialNoProperty)
            {
                Common.DriverHelper.PreflightSetSerialNo(Device, args);
            }
            else if (args.Property == ModeProperty)
            {
                var intArgs = args as SetIntPropertyEventArgs;
                CheckDoorOpened(intArgs.NewValue.Value);
            }
            else if (args.Property == TemperatureSetProperty)
            {
                var tempArgs = args as SetDoublePropertyEventArgs;
                CheckDoorOpened(tempArgs.NewValue);

                var sharedData = args.RunContext.CustomData as PreflightSharedParametersV2;

                // The shared data is present only when the run context's CustomData holds a
                // PreflightSharedParametersV2, as created in OnPreflightBegin. Otherwise the
                // setpoint is not recorded.
                if (tempArgs != null && sharedData != null)
                {
                    if (Parameters.DeviceType == ConfigNode.CellHeater.ToString())
                    {
                        sharedData.CdCellHeaterSetPoint = tempArgs.NewValue;
                    }
                    else if (Parameters.DeviceType == ConfigNode.Compartment_TC.ToString())
                    {
                        sharedData.CompartmentHeaterSetPoint = tempArgs.NewValue;
                    }
                    else if (Parameters.DeviceType == ConfigNode.Column_TC.ToString())
                    {
                        sharedData.ColumnHeaterSetPoint = tempArgs.NewValue;
                    }
                }
            }
        }

        /// <summary>
        /// Audits a door-open message only when the new value is above zero at Parameters.Digits
        /// precision and the last polled door reading is 1. A null value or a zero setpoint never
        /// warns. For example, a setpoint of 0.0 with the door open gives no message.
        /// </summary>
        private void CheckDoorOpened(double? value)
        {
            if (value.HasValue && SharedHelper.Compare(value.Value, 0.0, Parameters.Digits) > 0)
            {
                if (DoorSwitchSensor == 1)
                {
                    Device.AuditMessage(AuditLevel.None, Resources.TemperatureDeviceDoorOpened);
                }
            }
        }

        /// <summary>
        /// The ready delta exists only in the driver. It is stored locally and the derived status
        /// and state are recomputed at once, with no firmware command. Every other property is sent
        /// through its command data in SymbolsData.
        /// </summary>
        private void OnSetProperty(SetPropertyEventArgs args)
        {
            if (args.Property == ReadyTempDeltaProperty)
            {
                DriverHelper.SimplyUpdatePropertyV2(args);
                UpdateTemperatureData();

                return;
            }

            DriverHelper.AddCommand(Communication, SymbolsData[args.Property], args);

            // After a setpoint write, a Mode On command is queued as well, so writing a setpoint
            // also switches the unit on. This relies on the Mode entry being present in
            // SymbolsData.
            if (args.Property == TemperatureSetProperty)
            {
                DriverHelper.AddCommand<short>(Communication, SymbolsData[ModeProperty], CommonConstants.On);
            }
        }

        /// <summary>
        /// Builds the poll list from every symbol with non-null command data. Mode, status,
        /// setpoint and actual get callbacks that recompute the derived values. Every other
        /// property gets a generic update command. The door sensor is added last because it has no
        /// symbol in SymbolsData.
        /// </summary>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            var commands = new List<IFirmwareCommand>();

            foreach (var symbol in SymbolsData.Keys)
            {
                if (SymbolsData[symbol] != null)
                {
                    if (symbol == ModeProperty)
                    {
                        commands.Add(new FirmwareCommand(SymbolsData[symbol].Getter(), ModeCallback));
                    }
                    else if (symbol == TemperatureStatusProperty)
                    {
                        commands.Add(new FirmwareCommand(SymbolsData[symbol].Getter(), StatusCallback));
                    }
                    else if (symbol == TemperatureSetProperty)
                    {
                        commands.Add(new FirmwareCommand(SymbolsData[symbol].Getter(), SetCallback));
                    }
                    else if (symbol == TemperatureActualProperty)
                    {
                        commands.Add(new FirmwareCommand(SymbolsData[symbol].Getter(), ActualCallback));
                    }
                    else
                    {
                        var property = symbol as IProperty;
                        if (property != null)
                        {
                            commands.Add(DriverHelper.CreateUpdateCommand(property, Device, SymbolsData[symbol]));
                        }
                    }
                }
            }

            if (Parameters.CommandsData.ContainsKey(TemperatureOption.DoorSwitchSensor))
            {
                // Null responses are ignored, so DoorSwitchSensor keeps its previous reading when
                // a poll returns nothing.
                commands.Add(new FirmwareCommand(Parameters.CommandsData[TemperatureOption.DoorSwitchSensor].CommandInfos.Getter(), x =>
                    {
                        if (x != null)
                        {
                            DoorSwitchSensor = DriverHelper.ConvertValue<short, short>(x);
                        }
                    }));
            }

            return commands;
        }

        /// <summary>
        /// Runs only when mode, setpoint and actual all exist and hold values. Otherwise the status
        /// and state keep their last values.
        /// </summary>
        private void UpdateTemperatureData()
        {
            if (ModeProperty != null && ModeProperty.Value != null && TemperatureSetProperty != null && TemperatureSetProperty.Value != null && TemperatureActualProperty != null && TemperatureActualProperty.Value != null)
            {
                var mode = ModeProperty.Value.Value;
                var setPoint = TemperatureSetProperty.Value.Value;
                var actual = TemperatureActualProperty.Value.Value;

                if (TemperatureStatusProperty != null)
                {
                    // Status reads At_setpoint when the mode is off or the difference is below
                    // 0.2. Otherwise it shows the raw device status. For example, setpoint 40 and
                    // actual 39.9 give a difference of 0.1, so At_setpoint; actual 39.7 gives 0.3,
                    // so the polled value.
                    if (mode == CommonConstants.Off || (Math.Abs(actual - setPoint) < s_TemperatureMargin))
                    {
                        TemperatureStatusProperty.Update((int)TemperatureStatus.At_setpoint);
                    }
                    else
                    {
                        TemperatureStatusProperty.Update(TemperatureStatusValue);
                    }
                }

                if (TemperatureStateProperty != null)
                {
                    // With a ready delta, Ready means the delta equals the None value or the
                    // difference is within the delta. For example, delta 0.5, setpoint 40 and
                    // actual 39.6 give 0.4, so Ready. Without a ready delta, the state follows
                    // whether the status is At_setpoint.
                    if (ReadyTempDeltaProperty != null)
                    {
                        var isReady = ReadyTempDeltaProperty.Value == CommonConstants.None || (Math.Abs(actual - setPoint) <= ReadyTempDeltaProperty.Value);
                        TemperatureStateProperty.Update((isReady ? (int)ReadyState.Ready : (int)ReadyState.NotReady));
                    }
                    else
                    {
                        if (TemperatureStatusProperty != null)
                        {
                            TemperatureStateProperty.Update(TemperatureStatusProperty.Value.GetValueOrDefault() == (int)TemperatureStatus.At_setpoint ? (int)ReadyState.Ready : (int)ReadyState.NotReady);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each callback decodes one polled response, as short for mode and status or float for
        /// setpoint and actual. It stores the value and recomputes the derived status and state, so
        /// the order in which the four polls arrive does not matter.
        /// </summary>
        internal void ModeCallback(byte[] bytes)
        {
            ModeProperty.Update(DriverHelper.ConvertValue<short, short>(bytes));
            UpdateTemperatureData();
        }

        /// <summary>
        /// Stores the raw value in TemperatureStatusValue instead of the property, because
        /// UpdateTemperatureData may replace it with At_setpoint.
        /// </summary>
        internal void StatusCallback(byte[] bytes)
        {
            TemperatureStatusValue = DriverHelper.ConvertValue<short, short>(bytes);
            UpdateTemperatureData();
        }

        internal void SetCallback(byte[] bytes)
        {
            TemperatureSetProperty.Update(DriverHelper.ConvertValue<float, float>(bytes));
            UpdateTemperatureData();
        }

        internal void ActualCallback(byte[] bytes)
        {
            TemperatureActualProperty.Update(DriverHelper.ConvertValue<float, float>(bytes));
            UpdateTemperatureData();
        }

        /// <summary>
        /// Simulated firmware. Get methods encode a field with DefaultGetResponse, and Set methods
        /// decode into a field by ref with DefaultSetResponse. Reads of status, actual and display
        /// first advance the simulation. The fields keep their state across calls.
        /// </summary>
        private class Emulator
        {
            private short m_Mode = (short)CommonConstants.On;
            private short m_Status;
            private float m_LowSpeedLimit = (float)s_LowSpeedLimitDefault;

            internal float SetPoint = 0;
            internal float Actual = 0;
            private float m_Display = 0;
            private short m_ControlValue = 0;
            private short m_ManualOverride = 0;
            private short m_FrontFanControl = 0;
            private short m_RearFanControl = 0;
            private short m_DoorSwitchSensor;
            private FirmwareString m_SerialNo = FirmwareString.SimulationFirmwareString;
            private short m_ControlFrequency = s_DefaultControlFrequency;
            private short m_BlowerControlMode;
            private short m_BlowerControlValue = s_BlowerControlValueDefault;

            internal IDictionary<TemperatureOption, CommandData> CommandsData { get; set; }

            internal int Digits 
            { 
                get; 
                set; 
            }

            /// <summary>
            /// Sign of Actual minus SetPoint at Digits precision: positive when above, negative
            /// when below, zero when equal at that precision.
            /// </summary>
            private int CompareTemperatures
            {
                get
                {
                    return SharedHelper.Compare(Actual, SetPoint, Digits);
                }
            }

            public byte[] GetMode(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Mode);
            }

            public byte[] SetMode(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_Mode);
            }

            /// <summary>
            /// Recomputes the status from the current actual, setpoint and mode before answering,
            /// so the reply reflects the state at that moment.
            /// </summary>
            public byte[] GetStatus(byte[] data)
            {
                m_Status = SimulateTemperatureStatus();
                return CommunicationHelper.DefaultGetResponse(data, m_Status);
            }

            public byte[] GetSetPoint(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, SetPoint);
            }

            public byte[] SetSetPoint(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref SetPoint);
            }

            /// <summary>
            /// Moves Actual one step toward SetPoint on every read. Repeated polls therefore walk
            /// the emulated temperature to the setpoint.
            /// </summary>
            public byte[] GetActualTemperature(byte[] data)
            {
                Actual = SimulateActualTemperature();
                return CommunicationHelper.DefaultGetResponse(data, Actual);
            }

            public byte[] GetDisplayTemperature(byte[] data)
            {
                m_Display = SimulateDisplayTemperature();
                return CommunicationHelper.DefaultGetResponse(data, m_Display);
            }

            public byte[] GetControlValue(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ControlValue);
            }

            public byte[] SetControlValue(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ControlValue);
            }

            public byte[] GetSerialNo(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_SerialNo);
            }

            public byte[] SetSerialNo(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_SerialNo);
            }

            public byte[] GetControlFrequency(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ControlFrequency);
            }

            public byte[] SetControlFrequency(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ControlFrequency);
            }

            public byte[] GetManualOverride(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ManualOverride);
            }

            public byte[] SetManualOverride(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ManualOverride);
            }

            public byte[] GetFrontFanControl(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FrontFanControl);
            }

            public byte[] SetFrontFanControl(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FrontFanControl);
            }

            public byte[] GetRearFanControl(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_RearFanControl);
            }

            public byte[] SetRearFanControl(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_RearFanControl);
            }

            public byte[] GetDoorSwitchSensor(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DoorSwitchSensor);
            }

            public byte[] GetSimulatedChanges(byte[] data)
            {
                // We need at least the actual temperature value. Without this, there is no need to simulate data (the call with  data == null returns null packets).
                if (CompareTemperatures != 0 && CommandsData.ContainsKey(TemperatureOption.Actual))
                {
                    // Actual is simulated first, then status and display. Options missing from
                    // CommandsData yield null packets in the list.
                    var actualSimulatedBytes = SimulateResponse<float>(new Func<float>(SimulateActualTemperature), TemperatureOption.Actual, ref Actual);
                    var statusSimulatedBytes = SimulateResponse<short>(new Func<short>(SimulateTemperatureStatus), TemperatureOption.Status, ref m_Status);
                    var displaySimulatedBytes = SimulateResponse<float>(new Func<float>(SimulateDisplayTemperature), TemperatureOption.Display, ref m_Display);

                    return CommunicationHelper.PacketListToBytesArray(new List<byte[]>()
                    {
                        actualSimulatedBytes,
                        statusSimulatedBytes,
                        displaySimulatedBytes
                    });
                }

                return null;
            }

            /// <summary>
            /// Returns Over_temperature when Actual is above SetPoint and Under_temperature when
            /// below, but only while the mode is not Off. Otherwise it returns At_setpoint. For
            /// example, Actual 45 and SetPoint 40 with mode On gives Over_temperature.
            /// </summary>
            private short SimulateTemperatureStatus()
            {
                var compareTemperatures = CompareTemperatures;

                if (compareTemperatures != 0 && m_Mode != CommonConstants.Off)
                {
                    return compareTemperatures > 0 ? (short)TemperatureStatus.Over_temperature : (short)TemperatureStatus.Under_temperature;
                }

                return (short)TemperatureStatus.At_setpoint;
            }

            private static readonly float s_TemperatureDeltaPerPoll = 0.5f;

            /// <summary>
            /// Returns the next value without storing it; callers store it. Each step is 0.5, and
            /// it snaps to the setpoint when closer than that. For example, Actual 38.0 and
            /// SetPoint 40.0 give 38.5. Actual 39.8 is 0.2 away, so it becomes 40.0.
            /// </summary>
            private float SimulateActualTemperature()
            {
                var actual = Actual;
                if (CompareTemperatures != 0)
                {
                    if (Math.Abs(Actual - SetPoint) < s_TemperatureDeltaPerPoll)
                    {
                        actual = SetPoint;
                    }
                    else
                    {
                        actual += (Actual > SetPoint ? -s_TemperatureDeltaPerPoll : s_TemperatureDeltaPerPoll);
                    }
                }

                return actual;
            }

            /// <summary>
            /// Derives the display value from Actual with a fixed linear mapping. It therefore
            /// changes only when Actual changes.
            /// </summary>
            private float SimulateDisplayTemperature()
            {
                return (Actual - 3.988f) / 0.9466f;
            }

            /// <summary>
            /// Returns null when the option is not configured, leaving the field unchanged.
            /// Otherwise it hands the simulation function, the option's getter command info and the
            /// field by ref to CreateSimulateResponse.
            /// </summary>
            private byte[] SimulateResponse<T>(Func<T> function, TemperatureOption option, ref T changedField)
            {
                if (CommandsData.ContainsKey(option))
                {
                    return CommunicationHelper.CreateSimulateResponse(function, CommandsData[option].CommandInfos.Getter(), ref changedField);
                }

                return null;
            }

            /// <summary>
            /// Emulates the low speed limit response to Get command.
            /// </summary>
            public byte[] GetLowSpeedLimit(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_LowSpeedLimit);
            }

            /// <summary>
            /// Emulates the low speed limit response to Set command.
            /// </summary>
            public byte[] SetLowSpeedLimit(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_LowSpeedLimit);
            }

            /// <summary>
            /// Emulates the temperature blower control option response to Get command.
            /// </summary>
            public byte[] GetBlowerControlMode(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse<short>(data, m_BlowerControlMode);
            }

            /// <summary>
            /// Emulates the temperature blower control option response to Set command.
            /// </summary>
            public byte[] SetBlowerControlMode(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_BlowerControlMode);
            }

            /// <summary>
            /// Emulates the temperature blower control value response to Get command.
            /// </summary>
            public byte[] GetBlowerControlValue(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse<short>(data, m_BlowerControlValue);
            }
        }

        /// <summary>
        /// Temperature Blower control mode.
        /// </summary>
        public enum BlowerControlMode
        {
            /// <summary>
            /// Auto is 0, the default for both the symbol and the emulator field.
            /// </summary>
            Auto,
            High,
            Low,
        }

        /// <summary>
        /// Legal control frequency values for the ControlFrequency property. A write must match one
        /// of these entries exactly.
        /// </summary>
        private static readonly int[] s_ControlFrequencyArray = new int[] { 10, 20, 30, 40, 50, 60, 80, 100, 140, 180, 200, 240, 300, 360, 400, 500, 600 };

        private static readonly short s_DefaultControlFrequency = 60;

        /// <summary>
        /// Low speed limit range 102 to 255. The default equals the minimum and is used by both the
        /// symbol and the emulator.
        /// </summary>
        private static readonly double s_LowSpeedLimitMin = 102;
        private static readonly double s_LowSpeedLimitMax = 255;
        private static readonly double s_LowSpeedLimitDefault = s_LowSpeedLimitMin;
        private static readonly string s_LowSpeedLimit = "LowSpeedLimit";
        private static readonly int s_LowSpeedLimitDigits = 1;

        private static readonly string s_BlowerControlMode = "BlowerControlMode";
        private static readonly string s_BlowerControlValue = "BlowerControlValue";

        /// <summary>
        /// Blower control value range 0 to 255, starting at 5 on both the symbol and the emulator.
        /// </summary>
        private static readonly short s_BlowerControlValueMin = 0;
        private static readonly short s_BlowerControlValueMax = 255;
        private static readonly short s_BlowerControlValueDefault = 5;

        /// <summary>
        /// A temperature within this distance of the setpoint is shown as At_setpoint, whatever
        /// status the device reports. The comparison is strict, so a difference of exactly 0.2
        /// falls outside.
        /// </summary>
        private static readonly double s_TemperatureMargin = 0.2;
    }
}
