/*
 * Publishes a pump's pressure reading and its upper and lower limits as one DDK struct on the
 * owner device, keeps them in step with values reported by firmware, and queues limit changes as
 * commands to the instrument. The constructor builds the properties through CreateProperties, sets
 * up trending on the struct and subscribes to the preflight events. User writes to the limit
 * properties are converted to psi and queued, while the status setters (InstantaneousPressure,
 * LowPressureLimit, HighPressureLimit) receive psi from firmware and update the properties in the
 * configured unit. Preflight handlers check proposed limits against the pump class maximum and a
 * minimum gap, using nullable preflight copies that OnPreflightBegin seeds. DoTasksAfterConnect
 * pushes the unit, the clamped limits and the pump check setting, and a nested emulator answers
 * the same commands.
 */
using CmHelpers;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;
using DriverHelper = Mivotor.Torrerix.DDK.IC.CommonV2.DriverHelper;
using System;
using System.Globalization;
namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /////////////////////////////////////////////////////////////////////////////
    //
    // All Response Data is Read through: ICS4500Driver.cs
    //    1: TimeOut Call Back: QueryStatus for Non-Gradient, Searching for Pressure "0"
    //    2: Query Gradient Status for Gradient Method.
    //    3: Read and Distribute: ICS4500Driver.cs: ReadAndDistributeMessages: BroadcastResponse and 
    //           assigning to Dictionary<CommandName, CommandData> so that the following callback 
    //           can do Read by their Names. (e.g. GetPressureInstantaneous searches "PressureInstantaneous")
    //    4: CommonDriverV2.s_CommandSequence can call each ICS4500GxxxResponse() method.
    //    5: Each ICS4500GxxxResponse() method calls [ICS4500BasicDriver.cs: ICS4500GetGeneralResponse()] 
    //           to distribute messages to each device.
    //    6: ICS4500*Pump.cs calls each EventHandler for each order. (e.g. GetBPressureInstantaneous -> ICS4500Driver.PressureGroup).
    //    7: Each DDK Requests Only Instant Value, Received from Timeout Call.
    //
    internal class PressureGroup : TrendableSymbolGroup
    {
        /// <summary>
        /// Pump class ceilings in psi: s_Psi3000 caps the upper limit when UpperLimit is Psi3000,
        /// and s_Psi6000 is the ceiling used in DoTasksAfterConnect otherwise.
        /// </summary>
        private static readonly float s_Psi3000 = 3000;
        private static readonly float s_Psi6000 = 6000;
        /// <summary>
        /// Digit count passed to InitializeTrend for the trended pressure signal.
        /// </summary>
        private static readonly int s_SignalFactorDigits = 3;

        private ICS4500Driver m_Driver;
        private ICS4500Device m_MainDevice;

        private IDDK m_DDK;
        private IDevice m_OwnerDevice;
        /// <summary>
        /// Starts as kPa, but CreateProperties overwrites it from the configured pump pressure unit
        /// before InitializeTrend reads it.
        /// </summary>
        private CmHelpers.UnitConversion.PhysUnitEnum m_PhysicalPressureUnit = UnitConversion.PhysUnitEnum.PhysUnitkPascal;

        private IStruct m_PressureStruct;
        private IDoubleProperty m_PressureValueProperty;
        private IDoubleProperty m_PressureUpperLimitProperty;
        private IDoubleProperty m_PressureLowerLimitProperty;

        /// <summary>
        /// Last limits reported by firmware through HighPressureLimit and LowPressureLimit, kept in
        /// psi; both stay 0 until those setters run.
        /// </summary>
        private float m_FwUpperLimit;
        private float m_FwLowerLimit;

        /// <summary>
        /// Working copies of the limits during preflight, in the configured unit; null until
        /// OnPreflightBegin fills them.
        /// </summary>
        private double? m_PreflightPressureUpperLimit = null;
        private double? m_PreflightPressureLowerLimit = null;

        /// <summary>
        /// Configured minimum and maximum converted to psi, used to clamp firmware limits after
        /// connect and as the ceiling for pumps not in the 3000 psi class.
        /// </summary>
        private float m_ConfiguredPressureMinimum;
        private float m_ConfiguredPressureMaximum;

        private PressureUpperLimit UpperLimit { get; set; }
        private PressureEmulator m_PressureEmulator = new PressureEmulator();

        /// <summary>
        /// Minimum gap in psi required between the upper and lower preflight limits; it is
        /// converted to the configured unit before comparing, e.g. 100 psi is roughly 689.5 kPa.
        /// </summary>
        private float m_PressureLimitDifference = 100;

        public PressureGroup(ICS4500Driver driver, IDevice owner)
        {
            // Hard Coded Initialization but Properties will get fixed after hardware connection
            m_Driver = driver;
            m_DDK = driver.DDK;
            m_MainDevice = driver.MainDevice;
            m_OwnerDevice = owner;
            CommunicationProvider = driver;

            // Assumes the 6000 psi class until OnAdjustPressure reports the actual pump class.
            UpperLimit = PressureUpperLimit.Psi6000;
            // Must run before InitializeTrend, because it sets m_PhysicalPressureUnit and
            // m_PressureStruct, which are passed there.
            CreateProperties();
            TrendFunction function = m_Driver.Config.GetPressureTrendFunction();
            // Only ProgramStart and Nothing are accepted; any other configured trend function
            // falls back to Nothing.
            if (TrendFunction.ProgramStart != function && TrendFunction.Nothing != function)
            {
                function = TrendFunction.Nothing;
            }
            InitializeTrend(
                m_DDK,
                m_OwnerDevice,
                function,
                m_Driver.Config.GetPressureTrendSeconds(),
                s_SignalFactorDigits,
                m_PhysicalPressureUnit,
                m_PressureStruct.Name);

            // Subscribe to OnPreflight events, in particular in order to get informed about the start of an 
            // individual preflight test. 
            // The extension symbols inherited from TrendableSymbolGroup (see above) have subscribed to the
            // remaining OnPreflight events, so just let the just mentioned base class forwarding the preflight
            // events to its extension symbols.
            m_OwnerDevice.OnPreflightBegin += OnPreflightBegin;
            m_OwnerDevice.OnPreflightEnd += OnPreflightEnd;
            m_OwnerDevice.OnPreflightSync += OnPreflightSync;
        }

        /// <summary>
        /// Sync and end need no work here; the preflight copies keep their last values until the
        /// next OnPreflightBegin overwrites them.
        /// </summary>
        private void OnPreflightSync(PreflightEventArgs args)
        {
        }

        private void OnPreflightEnd(PreflightEventArgs args)
        {
        }

        /// <summary>
        /// Seeding both copies from the live properties lets each preflight setter check its gap
        /// against the current value of the other limit when only one limit is changed.
        /// </summary>
        private void OnPreflightBegin(PreflightEventArgs args)
        {
            // At the start of a preflight test cases make the preflight pessure limits 
            // dependent on the current pressure limits.
            m_PreflightPressureUpperLimit = m_PressureUpperLimitProperty.Value;
            m_PreflightPressureLowerLimit = m_PressureLowerLimitProperty.Value;
        }

        #region Pressure Related Properties Intialization
        /// <summary>
        /// All three properties share one ITypeDouble whose range is the configured minimum and
        /// maximum, so user input outside that range is bounded by the type.
        /// </summary>
        private void CreateProperties()
        {
            PressureUnitType configPressureUnit = m_Driver.Config.GetPumpPressureUnits();
            m_PhysicalPressureUnit = SharedHelper.GetPhysicalPressureUnitType(configPressureUnit);

            // Config minimum and maximum are read in the configured unit; the psi conversions feed
            // the firmware comparisons, while the unconverted values bound the property type and
            // initialize the limit properties.
            float pressureMinimumPsi = Convert.ToSingle(m_Driver.Config.GetPressureMinimum(), CultureInfo.InvariantCulture);
            m_ConfiguredPressureMinimum = SharedHelper.ConvertPressureToPsi(m_PhysicalPressureUnit, pressureMinimumPsi);
            float pressureMaximumPsi = Convert.ToSingle(m_Driver.Config.GetPressureMaximum(), CultureInfo.InvariantCulture);
            m_ConfiguredPressureMaximum = SharedHelper.ConvertPressureToPsi(m_PhysicalPressureUnit, pressureMaximumPsi);
            ITypeDouble typePressure = m_DDK.CreateDouble(pressureMinimumPsi, pressureMaximumPsi, Definitions.PressureLimitDigits);
            // The display unit comes from the same configured unit as m_PhysicalPressureUnit, so
            // property values and conversions agree.
            typePressure.Unit = Common.DriverHelper.GetConfigPressureUnitType(configPressureUnit);

            m_PressureStruct = m_OwnerDevice.CreateStruct(
                CommonStringId.Pressure.ToString(),
                HelpId.Pressure);

            m_PressureValueProperty = m_PressureStruct.CreateStandardProperty(
                StandardPropertyID.MasterChannel,
                typePressure);
            m_PressureValueProperty.HelpText = HelpId.PressureValue;
            m_PressureValueProperty.AuditLevel = AuditLevel.Data | AuditLevel.ResultCalc;
            m_PressureValueProperty.Update(Definitions.PressureDefaultValue);

            // Reading or writing the struct itself goes to the pressure value property.
            m_PressureStruct.DefaultGetProperty = m_PressureValueProperty;
            m_PressureStruct.DefaultSetProperty = m_PressureValueProperty;

            // Only a getter is registered for instantaneous pressure, matching the emulator's
            // read-only value; the limit, unit and pump check commands register both getter and
            // setter.
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PressureInstantaneous].Getter(), m_PressureEmulator.GetPressureValue);

            m_PressureUpperLimitProperty = m_PressureStruct.CreateStandardProperty(
                StandardPropertyID.PressureUpperLimit,
                typePressure);
            m_PressureUpperLimitProperty.Update(pressureMaximumPsi);
            m_PressureUpperLimitProperty.Writeable = true;
            m_PressureUpperLimitProperty.HelpText = HelpId.PressureLimit;
            // Normal writes queue a firmware command, while preflight writes only validate and
            // update the preflight copies.
            m_PressureUpperLimitProperty.OnSetProperty += OnSetPressureUpperLimitProperty;
            m_PressureUpperLimitProperty.OnPreflightSetProperty += OnPressureUpperLimiPreflightSetProperty;
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PressureUpperLimit], m_PressureEmulator.GetPressureUpperLimit, m_PressureEmulator.SetPressureUpperLimit);

            m_PressureLowerLimitProperty = m_PressureStruct.CreateStandardProperty(
                StandardPropertyID.PressureLowerLimit,
                typePressure);
            m_PressureLowerLimitProperty.Update(pressureMinimumPsi);
            m_PressureLowerLimitProperty.Writeable = true;
            m_PressureLowerLimitProperty.OnSetProperty += OnSetPressureLowerLimitProperty;
            m_PressureLowerLimitProperty.OnPreflightSetProperty += OnPressureLowerLimiPreflightSetProperty;
            m_PressureLowerLimitProperty.HelpText = HelpId.PressureLimit;
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PressureLowerLimit], m_PressureEmulator.GetPressureLowerLimit, m_PressureEmulator.SetPressureLowerLimit);

            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PressureUnit], m_PressureEmulator.GetPressureUnits, m_PressureEmulator.SetPressureUnits);

            // Pump Check Property Boolean Type Enable/Disble are:
            // True: VirtualPumpModule: No PumpCheck Required. Confirmed by Atlantis HW Team when it launched.
            // False: Hardware Check Pressure Information to Disable Periodically due to frequent high pressures.
            PumpCheckEnableProperty = m_OwnerDevice.CreateBooleanProperty(s_PumpCheck, HelpId.PumpCheck, CommonConstants.Disable, CommonConstants.Enable);
            PumpCheckEnableProperty.Writeable = true;
            PumpCheckEnableProperty.AuditLevel = AuditLevel.Method;
            PumpCheckEnableProperty.Update(s_PumpCheckEnable);
            PumpCheckEnableProperty.OnSetProperty += OnSetPropertyViaSetStatusAttribute;
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PumpCheck], m_PressureEmulator.GetPumpCheckEnable, m_PressureEmulator.SetPumpCheckEnable);
        }

        /// <summary>
        /// Runs two checks: exceeding the pump class maximum only logs an error and continues,
        /// while a too-small gap to the lower limit logs an error and returns without storing.
        /// Example in psi: lower copy 500 and new upper 550 gives 50 &lt; 100, so the copy is left
        /// unchanged.
        /// </summary>
        private void OnPressureUpperLimiPreflightSetProperty(SetPropertyEventArgs args)
        {
            double value;
            PropertyConverterHelper.TryConvertToValue(args, out value);
            string pressureUnitName = UnitConversionEx.PhysUnitName(m_PhysicalPressureUnit);
            float pumpclassMaxPressure = SharedHelper.ConvertPressureToPsi(m_PhysicalPressureUnit, value);
            // The maximum pressure depends on the pump class.
            // For a 3000 PSI pump it is 3000
            // For an ICS Analytical pump is shall be 5800
            float limit = UpperLimit == PressureUpperLimit.Psi3000 ? s_Psi3000 : m_ConfiguredPressureMaximum;
            // Compared at PressureLimitDigits precision, with both sides in psi.
            if (SharedHelper.Compare(pumpclassMaxPressure, limit, Definitions.PressureLimitDigits) > 0)
            {
                m_OwnerDevice.AuditMessage(AuditLevel.Errors, string.Format(CultureInfo.CurrentCulture, Message.PressureOverLimit,
                    SharedHelper.ConvertPressureFromPsi(m_PhysicalPressureUnit, limit),
                    pressureUnitName));
            }
            // The gradient backend prevents strange delay times (we are interpolating between the intermittent legacy pressure limits
            // and their new values). At least add some simple a-priory (no delay time) plausibility checks:
            float minimumPressureDifference = SharedHelper.ConvertPressureFromPsi(m_PhysicalPressureUnit, (double)m_PressureLimitDifference);
            // If the lower copy is still null, the lifted subtraction yields null and the
            // comparison is false, so the value is stored.
            if (value - m_PreflightPressureLowerLimit < minimumPressureDifference)
            {
                string warning = string.Format(CultureInfo.CurrentCulture,
                    Message.PreflightPressureLimitDifferenceFormat, minimumPressureDifference, pressureUnitName);
                m_OwnerDevice.AuditMessage(AuditLevel.Errors, warning);
                return;
            }
            m_PreflightPressureUpperLimit = value;
        }

        /// <summary>
        /// Mirrors the upper-limit handler's gap check from the other side, without a pump class
        /// check.
        /// </summary>
        private void OnPressureLowerLimiPreflightSetProperty(SetPropertyEventArgs args)
        {
            double value;
            PropertyConverterHelper.TryConvertToValue(args, out value);

            float minimumPressureDifference = SharedHelper.ConvertPressureFromPsi(m_PhysicalPressureUnit, (double)m_PressureLimitDifference);
            // A null upper copy makes this comparison false, so the value is stored.
            if (m_PreflightPressureUpperLimit - value < minimumPressureDifference)
            {
                string pressureUnitName = UnitConversionEx.PhysUnitName(m_PhysicalPressureUnit);
                string warning = string.Format(CultureInfo.CurrentCulture,
                    Message.PreflightPressureLimitDifferenceFormat, minimumPressureDifference, pressureUnitName);
                m_OwnerDevice.AuditMessage(AuditLevel.Errors, warning);
                return;
            }

            m_PreflightPressureLowerLimit = value;
        }

        /// <summary>
        /// Throws for the 3000 psi class when no message format is given, because that path needs
        /// the format for its audit message. It only ever lowers the limit, never raises it when
        /// the class is 6000, and UpperLimit is updated in every case that does not throw.
        /// </summary>
        internal void OnAdjustPressure(PressureUpperLimit upperLimit, string messageFormat)
        {
            if (PressureUpperLimit.Psi3000 == upperLimit && string.IsNullOrEmpty(messageFormat))
            {
                throw new ArgumentNullException("messageFormat");
            }

            // Example: a firmware upper limit of 5000 psi with class Psi3000 queues 3000 psi and
            // audits 3000 psi converted to the configured unit.
            if (PressureUpperLimit.Psi3000 == upperLimit && m_FwUpperLimit > s_Psi3000)
            {
                SetUpperLimit(s_Psi3000);
                m_OwnerDevice.AuditMessage(AuditLevel.Data, string.Format(
                    CultureInfo.CurrentCulture,
                    messageFormat,
                    SharedHelper.ConvertPressureFromPsi(m_PhysicalPressureUnit, s_Psi3000),
                    SharedHelper.GetPressureUnitName(m_PhysicalPressureUnit)));
            }

            UpperLimit = upperLimit;
        }

        /// <summary>
        /// Turns a user-entered value in the configured unit into psi, the unit the limit setters
        /// send to firmware.
        /// </summary>
        private float GetPressureFromArgument(SetPropertyEventArgs args)
        {
            double value;
            PropertyConverterHelper.TryConvertToValue(args, out value);
            return SharedHelper.ConvertPressureToPsi(m_PhysicalPressureUnit, value);
        }

        private void OnSetPressureLowerLimitProperty(SetPropertyEventArgs args)
        {
            // The handler does not update m_PressureLowerLimitProperty; that property changes only
            // through the LowPressureLimit setter.
            DriverHelper.AddCommand<float>(Communication, Commands.s_Dictionary[CommandId.PressureLowerLimit].Setter(), GetPressureFromArgument(args));
        }

        private void OnSetPressureUpperLimitProperty(SetPropertyEventArgs args)
        {
            DriverHelper.AddCommand<float>(Communication, Commands.s_Dictionary[CommandId.PressureUpperLimit].Setter(), GetPressureFromArgument(args));
        }

        /// <summary>
        /// Get and set use the same command id with a short payload.
        /// </summary>
        [SetStatus(Commands.s_PumpCheckId, "pump check enable", typeof(short))]
        [GetStatus(Commands.s_PumpCheckId, "pump check enable", typeof(short))]
		public IIntProperty PumpCheckEnableProperty { get; set; }

        /// <summary>
        /// The getter returns the configured unit, while the setter receives psi from firmware and
        /// converts it.
        /// </summary>
        [GetStatus(Commands.s_PressureInstantaneousId, "pump instantaneous", typeof(float))]
        public float InstantaneousPressure
        {
            // PumpCheckEnable is FALSE - pump check failed.
            // Go to Passive Mode when sensor fails. Ignore Sensor Data and Return 1000psi
            // Only in PumpCheckFail case mode device knows the check failrue, and write the value. 
            get
            {
                // Pump check value 1 returns the measured value; any other value returns the fixed
                // 1000 psi override converted to the configured unit, about 6895 kPa.
                if (1 == PumpCheckEnableProperty.Value)
                {
                    // Returns 0 while the property has no value yet; a stored value is already in
                    // the configured unit.
                    return m_PressureValueProperty.Value.HasValue == false ? 0 : (float)m_PressureValueProperty.Value.Value;
                }
                else
                {
                    return SharedHelper.ConvertPressureFromPsi(m_PhysicalPressureUnit, s_PumpCheckPressureOverride);
                }
            }
            set
            {
                // Converting before storage keeps the property and the trend log in the configured
                // unit.
                float convertedPressure = SharedHelper.ConvertPressureFromPsi(m_PhysicalPressureUnit, value);
                m_PressureValueProperty.Update(convertedPressure);
                LogTrendIfDataIsInTime(convertedPressure);
            }
        }

        /// <summary>
        /// The getter returns the raw firmware psi value, while the property shows it converted.
        /// </summary>
        [SetStatus(Commands.s_PressureLowerLimitId, "pressure limit low", typeof(float))]
        [GetStatus(Commands.s_PressureLowerLimitId, "pressure limit low", typeof(float))]
        public float LowPressureLimit
        {
            get
            {
                return m_FwLowerLimit;
            }
            set
            {
                m_FwLowerLimit = value;
                m_PressureLowerLimitProperty.Update(SharedHelper.ConvertPressureFromPsi(m_PhysicalPressureUnit, value));
            }
        }

        /// <summary>
        /// Stores the firmware upper limit in psi, which OnAdjustPressure and DoTasksAfterConnect
        /// compare against s_Psi3000.
        /// </summary>
        [SetStatus(Commands.s_PressureUpperLimitId, "pressure limit high", typeof(float))]
        [GetStatus(Commands.s_PressureUpperLimitId, "pressure limit high", typeof(float))]
        public float HighPressureLimit
        {
            get
            {
                return m_FwUpperLimit;
            }
            set
            {
                m_FwUpperLimit = value;
                m_PressureUpperLimitProperty.Update(SharedHelper.ConvertPressureFromPsi(m_PhysicalPressureUnit, value));
            }
        }
        #endregion

        /// <summary>
        /// Order after connect: unit first, then lower limit = max(config minimum, firmware lower),
        /// then upper limit = min(config maximum, firmware upper, class ceiling), then pump check.
        /// Example: firmware 6000, class Psi3000 and config 5800 gives min(6000, 3000) = 3000, then
        /// min(5800, 3000) = 3000.
        /// </summary>
        public override void DoTasksAfterConnect()
        {
            // By Firmware Default Setting, pressure limits are PSI. 
            PressureUnitType configPressureUnit = m_Driver.Config.GetPumpPressureUnits();
            // The unit enum is sent as a short payload.
            DriverHelper.AddCommand<short>(Communication, Commands.s_Dictionary[CommandId.PressureUnit].Setter(), (short)configPressureUnit);

            // Driver makes Pressure Limits Lower bond Max(FW, Config)
            DriverHelper.AddCommand<float>(
                Communication,
                Commands.s_Dictionary[CommandId.PressureLowerLimit].Setter(),
                Math.Max(m_ConfiguredPressureMinimum, m_FwLowerLimit));

            // Driver makes Pressure Limits Upper bond Min(FW, Config)
            float pressureLimit = Math.Min(m_FwUpperLimit, UpperLimit == PressureUpperLimit.Psi3000 ? s_Psi3000 : s_Psi6000);
            SetUpperLimit(Math.Min(m_ConfiguredPressureMaximum, pressureLimit));
            // A virtual pump gets pump check disabled; any other pump gets it enabled.
            DriverHelper.AddCommand<int>(
                Communication,
                Commands.s_Dictionary[CommandId.PumpCheck].Setter(),
                m_MainDevice.VirtualPump ? s_PumpCheckDisable : s_PumpCheckEnable);
            // The base class runs after all pressure commands have been queued.
            base.DoTasksAfterConnect();
        }

        /// <summary>
        /// Queues the value as is, so callers pass psi.
        /// </summary>
        private void SetUpperLimit(float value)
        {
            DriverHelper.AddCommand<float>(Communication, Commands.s_Dictionary[CommandId.PressureUpperLimit].Setter(), value);
        }

        /// <summary>
        /// The base class runs first, then pump check is queued as enabled, whatever value was sent
        /// at connect.
        /// </summary>
        public override void DoTasksBeforeDisconnect()
        {
            base.DoTasksBeforeDisconnect();
            DriverHelper.AddCommand<int>(
                Communication,
                Commands.s_Dictionary[CommandId.PumpCheck].Setter(),
                s_PumpCheckEnable);
        }

        /// <summary>
        /// Pump check payloads and the override pressure (psi) used when the check is disabled.
        /// </summary>
        private static readonly int s_PumpCheckEnable = 1;
        private static readonly int s_PumpCheckDisable = 0;
        private static readonly float s_PumpCheckPressureOverride = 1000f;
        private static readonly string s_PumpCheck = "PumpCheck";

        #region Emulator
        /// <summary>
        /// Holds one stored value per command: each setter stores the payload through
        /// DefaultSetResponse and each getter answers with the stored value. The pressure value is
        /// read-only, so it always answers with the default; pump check starts enabled and the unit
        /// starts at 0.
        /// </summary>
        private class PressureEmulator
        {
            private readonly float m_PressureValue = Definitions.PressureDefaultValue;
            private float m_PressureUpperLimit = Definitions.PressureDefaultUpperLimit;
            private float m_PressureLowerLimit = Definitions.PressureDefaultLowerLimit;
            private short m_PumpCheckEnable = 1;
            private short m_PressureUnits;

            public byte[] GetPressureValue(byte[] data)
            {
                return data.DefaultGetResponse(m_PressureValue);
            }

            public byte[] SetPressureUpperLimit(byte[] data)
            {
                return data.DefaultSetResponse(ref m_PressureUpperLimit);
            }

            public byte[] GetPressureUpperLimit(byte[] data)
            {
                return data.DefaultGetResponse(m_PressureUpperLimit);
            }

            public byte[] SetPressureLowerLimit(byte[] data)
            {
                return data.DefaultSetResponse(ref m_PressureLowerLimit);
            }

            public byte[] GetPressureLowerLimit(byte[] data)
            {
                return data.DefaultGetResponse(m_PressureLowerLimit);
            }

            public byte[] SetPressureUnits(byte[] data)
            {
                return data.DefaultSetResponse(ref m_PressureUnits);
            }

            public byte[] GetPressureUnits(byte[] data)
            {
                return data.DefaultGetResponse(m_PressureUnits);
            }

            public byte[] SetPumpCheckEnable(byte[] data)
            {
                return data.DefaultSetResponse(ref m_PumpCheckEnable);
            }

            public byte[] GetPumpCheckEnable(byte[] data)
            {
                return data.DefaultGetResponse(m_PumpCheckEnable);
            }
        }
        #endregion
    }
}
