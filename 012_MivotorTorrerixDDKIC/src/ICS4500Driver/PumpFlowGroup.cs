/*
 * Exposes the pump of the main ICS4500 device as driver symbols: a flow handler for nominal and
 * actual flow, a PumpMode property, On, Off and Prime commands, and prime flow rate and duration
 * properties. User writes are converted from the configured display unit to milliliters per minute
 * and queued as firmware set commands through Communication. The status commands built in
 * CreateStatusCommands read the device back and push the values into the same symbols. Preflight
 * handlers do not talk to the device; they write the expected flow and mode into a
 * PreflightSharedParametersV2 object kept in the run context's CustomData. A nested emulator holds
 * device-side values so the same firmware commands can be answered without hardware.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.DDK.IC.Common;
using System.Globalization;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// The driver's MainDevice must be set before construction, because the constructor reads it
    /// and creates every command and property on its Device.
    /// </summary>
    internal class PumpFlowGroup : ConnectableSymbolGroup
    {
        #region Non-communicated status
        #region Old ICS5000 props

        private static readonly double[] s_PrimingValues = new double[]
            {
                0.010, 0.020, 0.030, 0.040, 0.050, 0.10, 1, 2
            };
        
        /// <summary>
        /// Symbol name of the prime flow rate property; the min, max and default below are in
        /// milliliters per minute and are converted to the display unit before use.
        /// </summary>
        private static readonly string s_PumpPrimeFlowRate = "PumpPrimeFlowRate";
        private static readonly double s_PumpPrimeFlowRateMin = 1d;
        private static readonly double s_PumpPrimeFlowRateMax = 10d;
        private static readonly double s_PumpPrimeFlowRateDefault = 1d;
        /// <summary>
        /// A prime rate, in milliliters per minute, at or above this value makes
        /// CheckPumpPrimePrompt issue its leak warning.
        /// </summary>
        private static readonly double s_OpenPrimeKnobThreshold = 0.1d;
        /// <summary>
        /// Prime duration limits and default are in seconds, matching the unit set on the property
        /// type.
        /// </summary>
        private static readonly string s_PumpPrimeDuration = "PumpPrimeDuration";
        private static readonly int s_PumpPrimeDurationMin = 300;
        private static readonly int s_PumpPrimeDurationMax = 3600;
        private static readonly int s_PumpPrimeDurationDefault = 300;
        #endregion
        #endregion
        /// <summary>
        /// m_PumpFlow is the same object as m_ICS4500Device seen through IPumpFlowV2; it holds the
        /// device-reported flow in milliliters per minute and the current mode.
        /// </summary>
        private ICS4500Driver m_ICS4500Driver;
        private ICS4500Device m_ICS4500Device;
        private IPumpFlowV2 m_PumpFlow;
        /// <summary>
        /// Set by the ramp handler and consumed by OnSync, which sends m_NewFlowRate once and
        /// clears the flag; m_NewFlowRate is in the display unit, not milliliters.
        /// </summary>
        private bool m_UpdateFlowRate;        
        private float m_NewFlowRate;
        /// <summary>
        /// Display unit read from the config in CreateProperties; every conversion to or from
        /// milliliters per minute depends on it.
        /// </summary>
        private FlowrateUnitType m_FlowRateUnitType;

        private ICommand m_OnCommand;
        private ICommand m_OffCommand;
        private ICommand m_PrimeCommand;

        /// <summary>
        /// Holds the mode as an int; the private PumpMode property maps a null value to Off.
        /// </summary>
        public IIntProperty m_PumpModeProperty;

        private IFlowHandler m_FlowHandler;
        /// <summary>
        /// Configured flow limits, kept in milliliters per minute so DoTasksAfterConnect can
        /// compare them directly with the device-reported flow.
        /// </summary>
        private float ConfiguredFlowMaximum { get; set; }
        private float ConfiguredFlowMinimum { get; set; }
        /// <summary>
        /// Property pump prime flow rate
        /// </summary>
        private IDoubleProperty m_PumpPrimeFlowRateProperty;

        /// <summary>
        /// Registered with EmulatorHelper in CreateProperties, so its fields answer the pump
        /// commands when no hardware replies.
        /// </summary>
        private PumpFlowEmulator m_PumpFlowEmulator = new PumpFlowEmulator();

        /// <summary>
        /// Order matters: CreateProperties reads m_FlowRateUnitType from the config, and the unit
        /// is copied to the device object only afterwards, so moving that copy earlier would pass
        /// the enum's default value.
        /// </summary>
        public PumpFlowGroup(ICS4500Driver driver)
        {
            m_ICS4500Driver = driver;
            m_ICS4500Device = driver.MainDevice;
            CommunicationProvider = driver;

            CreateCommands();
            CreateProperties();

            // initialize members
            m_PumpFlow = m_ICS4500Device;
            m_PumpFlow.FlowRateUnitType = m_FlowRateUnitType;


            // OnSync is where a flow rate captured by the ramp handler is actually sent to the
            // device.
            m_ICS4500Device.Device.OnSync += new RuntimeEventHandler(OnSync);

        }        



        /// <summary>
        /// Each execution handler queues a PumpMode set command with the matching mode, while the
        /// preflight handlers only record the expected mode or run the prime warning check.
        /// </summary>
        protected void CreateCommands()
        {
            // Create the commands
            m_PrimeCommand = m_ICS4500Device.Device.CreateCommand(CommonStringId.Prime.ToString(), HelpId.Prime);
            m_PrimeCommand.AuditLevel = AuditLevel.TraceConfig;
            m_OffCommand = m_ICS4500Device.Device.CreateCommand(CommonStringId.Off.ToString(), HelpId.Off);
            // The off command should be allowed to run always in preflight
            m_OffCommand.AuditLevel = AuditLevel.TraceConfig;
            m_OffCommand.OnPreflightCommand += OnPreflightModeOffCommand;
            m_OnCommand = m_ICS4500Device.Device.CreateCommand(CommonStringId.On.ToString(), HelpId.On);
            m_OnCommand.AuditLevel = AuditLevel.TraceConfig;
                    
            // Assign delegates
            m_OnCommand.OnCommand += new CommandEventHandler(OnOnCommand);
            m_OffCommand.OnCommand += new CommandEventHandler(OnOffCommand);
            m_PrimeCommand.OnCommand += new CommandEventHandler(OnPrimeCommand);
            // Preflight of Prime does no mode bookkeeping; it only checks the current prime rate
            // for the leak warning.
            m_PrimeCommand.OnPreflightCommand += new CommandEventHandler((args => CheckPumpPrimePrompt()));
            m_OnCommand.OnPreflightCommand += new CommandEventHandler(OnPreflightModeOnCommand);
        }  

        /// <summary>
        /// Builds every symbol of the group and registers the emulator getters and setters under
        /// the same firmware command entries that the handlers and status commands use.
        /// </summary>
        private void CreateProperties()
        {
            // Create the PumpMode property
            m_PumpModeProperty = Common.DriverHelper.CreateNamedValueIntProperty(m_ICS4500Driver.DDK, m_ICS4500Device.Device, Definitions.PumpMode, HelpId.PumpMode, typeof(PumpMode));
            m_PumpModeProperty.AuditLevel = AuditLevel.TraceConfig;
            m_PumpModeProperty.Writeable = (true);
            m_PumpModeProperty.Update((int)PumpMode.Off);            

            // Assign delegates
            m_PumpModeProperty.OnSetProperty += new SetPropertyEventHandler(OnSetPumpMode);
            m_PumpModeProperty.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightPumpModeSetProperty);
            // Add an emulator delegate for the Pump mode
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PumpMode], m_PumpFlowEmulator.GetPumpMode, m_PumpFlowEmulator.SetPumpMode);

            // Get from Config file
            string minFlow = m_ICS4500Driver.Config.GetFlowRateMinimum();
            // Both limits come as strings from the config file; the maximum is replaced by the
            // registry value when one exists and is non-empty.
            string maxFlow = m_ICS4500Driver.Config.GetFlowRateMaximum();
            
            object maxFlow2 = null;
            // Get from Registry if it exists
            if (SharedHelper.TryGetRegistryKeyValue(Definitions.ProductName, Common.DriverHelper.MaxFlowRate, ref maxFlow2))
                if (!String.IsNullOrEmpty((string)maxFlow2))
                    maxFlow = Convert.ToString(maxFlow2);

            // Parsed with the invariant culture, so the strings must use a dot as decimal
            // separator whatever the system locale; a malformed string throws here and aborts
            // construction.
            var minFlowDouble = Convert.ToSingle(minFlow, CultureInfo.InvariantCulture);
            var maxFlowDouble = Convert.ToSingle(maxFlow, CultureInfo.InvariantCulture);            

            // Create the Flow Handler
            m_FlowRateUnitType = m_ICS4500Driver.Config.GetPumpFlowrateUnits();
            // Precision follows the unit: a microliter display uses
            // Definitions.MicroLiterPrecision, any other unit the milliliter one; the same
            // precision is reused for the prime rate type and in OnAdjustFlow.
            FlowPrecision = (m_FlowRateUnitType == FlowrateUnitType.MicroLitersPerMin ? Definitions.MicroLiterPrecision : Definitions.MilliLiterPrecision);
            var flowType = m_ICS4500Driver.DDK.CreateDouble(minFlowDouble, maxFlowDouble, FlowPrecision);
            flowType.Unit = SharedHelper.GetFlowUnitName(m_FlowRateUnitType);
            // One component is requested, so ComponentProperties has a single entry, which is
            // later set to 100.
            m_FlowHandler = m_ICS4500Device.Device.CreateFlowHandler(flowType, 1 /* one component */, 0);
            // Configure the FlowNominalProperty
            m_FlowHandler.FlowNominalProperty.HelpText = HelpId.NominalFlow;
            m_FlowHandler.FlowNominalProperty.RampSyntax = false;
            // Configure the FlowValueProperty
            m_FlowHandler.FlowValueProperty.RampSyntax = false;
            float flowDefaultNoLimitCheck = Definitions.FlowDefault;
            // Configure the properties for the only solvent component
            foreach (var solventProperty in m_FlowHandler.ComponentProperties)
            { 
                solventProperty.RampSyntax = false;
            }
            m_FlowHandler.FlowNominalProperty.Update(flowDefaultNoLimitCheck);            

            // Assign delegates, these will be updated when connected
            m_FlowHandler.FlowNominalProperty.OnSetProperty += OnSetFlowNominal;
            m_FlowHandler.FlowNominalProperty.OnPreflightSetProperty += OnPreflightFlowNominalSetProperty;
            m_FlowHandler.FlowNominalProperty.OnSetRamp += OnFlowNominalPropertySetRamp;
            m_FlowHandler.FlowNominalProperty.OnPreflightSetRamp += OnPreflightFlowNominalSetRamp;
            m_FlowHandler.FlowNominalProperty.AuditLevel = AuditLevel.TraceOptional;
            m_FlowHandler.FlowValueProperty.HelpText = HelpId.ActualFlow;
            // Each pump has only one solvent cannel
            m_FlowHandler.ComponentProperties[0].Update(100.0f);

            // Add an emulator delegate for the Pump flow, use the internal value
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.FlowRate],
                                m_PumpFlowEmulator.GetPumpFlow,
                                m_PumpFlowEmulator.SetPumpFlow);     
       

            #region Add Create Pump Prime Flow Rate and Duration

            // Creating Pump Prime Flow Rate Property
            var priimeFlowTypeDouble = m_ICS4500Driver.DDK.CreateDouble(GetFlowRate(s_PumpPrimeFlowRateMin),
                                  GetFlowRate(s_PumpPrimeFlowRateMax),
                                  FlowPrecision);
            // The prime rate range of 1 to 10 milliliters per minute is expressed in the display
            // unit, so the user enters it in the same unit as the main flow.
            priimeFlowTypeDouble.Unit = SharedHelper.GetFlowUnitName(m_FlowRateUnitType);
            m_PumpPrimeFlowRateProperty = m_ICS4500Device.Device.CreateProperty(s_PumpPrimeFlowRate,
                                                                          HelpId.PumpPrimeFlowRate,
                                                                          priimeFlowTypeDouble);
            ((IProperty)m_PumpPrimeFlowRateProperty).Writeable = true;
            ((IProperty)m_PumpPrimeFlowRateProperty).OnSetProperty += new SetPropertyEventHandler(
                OnPumpPrimeFlowRateSetProperty);
            double flowRate = this.GetFlowRate(s_PumpPrimeFlowRateDefault);   //Converts milliliters per minute into whatever user wants
            m_PumpPrimeFlowRateProperty.Update(flowRate);
            m_PumpPrimeFlowRateProperty.AuditLevel = AuditLevel.ReviewOptional;
            // Add an emulator delegate for the Pump flow
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PumpPrimeFlowRate],
                               m_PumpFlowEmulator.GetPumpPrimeFlowRate,
                               m_PumpFlowEmulator.SetPumpPrimeFlowRate);

            // Creating Pump Prime Duration Flow Rate Property
            var primeDurationTypeInteger = m_ICS4500Driver.DDK.CreateInt(
                s_PumpPrimeDurationMin,
                s_PumpPrimeDurationMax);
            primeDurationTypeInteger.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.second);
            PumpPrimeDurationProperty = m_ICS4500Device.Device.CreateProperty(
                s_PumpPrimeDuration,
                HelpId.PumpPrimeDuration,
                primeDurationTypeInteger);
            PumpPrimeDurationProperty.Writeable = (true);
            // Assign delegates
            PumpPrimeDurationProperty.OnSetProperty += OnSetPropertyViaSetStatusAttribute;            
            PumpPrimeDurationProperty.Update(s_PumpPrimeDurationDefault);
            PumpPrimeDurationProperty.AuditLevel = AuditLevel.ReviewOptional;
            // Add an emulator delegate for the Pump flow
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PumpPrimeDuration],
                               m_PumpFlowEmulator.GetPumpPrimeDuration,
                               m_PumpFlowEmulator.SetPumpPrimeDuration);
            #endregion

            // Limits are stored back in milliliters per minute because the device-reported flow
            // they are compared with uses that unit.
            this.ConfiguredFlowMinimum = SharedHelper.ConvertFlowToMilliLiter(m_FlowRateUnitType, minFlowDouble);
            this.ConfiguredFlowMaximum = SharedHelper.ConvertFlowToMilliLiter(m_FlowRateUnitType, maxFlowDouble);

            // Preflight begin seeds the shared parameters object that the other preflight handlers
            // then update.
            m_ICS4500Driver.MainDevice.Device.OnPreflightBegin += OnPreflightBegin;
            // Audit warning to ask users to turn pump on if off. Only display it when
            // download the method.
            m_ICS4500Driver.MainDevice.Device.OnBatchPreflightBegin += OnBatchPreflightBegin;

            // Subscribe events
            SubscribePumpFlowPortProviderEvents();
        }        

        /// <summary>
        /// Converts a milliliter-per-minute value into the configured display unit; the opposite
        /// direction calls SharedHelper.ConvertFlowToMilliLiter directly.
        /// </summary>
        private double GetFlowRate(double flowRate)
        {
            return SharedHelper.ConvertFlowFromMilliLiter(m_FlowRateUnitType, flowRate);
        }

        private float? ChangedFlow { get; set; }
        private int FlowPrecision { get; set; }
        
        /// <summary>
        /// Sends a pending ramp flow at most once; the flag is cleared after queuing, so later
        /// syncs without a new ramp send nothing.
        /// </summary>
        private void OnSync(RuntimeEventArgs args)
        {
            if (m_UpdateFlowRate)
            {
                var flowRate = SharedHelper.ConvertFlowToMilliLiter(m_FlowRateUnitType, m_NewFlowRate);
                Communication.AddCommand(Commands.s_Dictionary[CommandId.FlowRate].Setter(), flowRate);              

                m_UpdateFlowRate = false;
            }
        }
        

        /// <summary>
        /// Converts the entered prime rate from the display unit to milliliters per minute before
        /// queuing the prime rate set command.
        /// </summary>
        private void OnPumpPrimeFlowRateSetProperty(SetPropertyEventArgs args)
        {
            double flowValue;
            var success = args.TryConvertToValue(out flowValue);
            // Convert to the internal unit, milliliter per minute
            var flowRate = SharedHelper.ConvertFlowToMilliLiter(m_FlowRateUnitType, flowValue);
            Communication.AddCommand(Commands.s_Dictionary[CommandId.PumpPrimeFlowRate].Setter(), flowRate);
        }

        private void OnFlowNominalPropertySetRamp(SetRampEventArgs args)
        {
            // DoTasksAfterConnect runs before setting flow nominal, so don't send commands
            // here, set flags
            var singleRampArgs = args as SetDoubleRampEventArgs;
            // Reads only the ramp start value; the args must be SetDoubleRampEventArgs and carry a
            // start value.
            m_NewFlowRate = (float)singleRampArgs.StartValue.Value;
            m_UpdateFlowRate = true;
        }

        /// <summary>
        /// A failed conversion queues nothing.
        /// </summary>
        private void OnSetFlowNominal(SetPropertyEventArgs args)
        {
            float flow;
            var success = args.TryConvertToValue(out flow);

            if (success)
            {
                SetFlowNorminal(flow);

                // A positive flow on a real pump also queues a PumpMode On command after the flow
                // command; zero or negative flow leaves the mode unchanged, and a virtual pump
                // never gets the mode command.
                if ((flow > 0) && (!m_ICS4500Device.VirtualPump))
                {
                    Communication.AddCommand(Commands.s_Dictionary[CommandId.PumpMode].Setter(), (short)PumpMode.On);
                }
            }            
        }

        /// <summary>
        /// Flow arrives in the display unit, and every flow sent to the device is in milliliters
        /// per minute.
        /// </summary>
        private void SetFlowNorminal(float flow)
        {
            var flowRate = SharedHelper.ConvertFlowToMilliLiter(m_FlowRateUnitType, flow);
            Communication.AddCommand(Commands.s_Dictionary[CommandId.FlowRate].Setter(), flowRate);
        }

        /// <summary>
        /// Passes the set arguments through as a short, so the PumpMode value is sent unchanged.
        /// </summary>
        private void OnSetPumpMode(SetPropertyEventArgs args)
        {
            Communication.AddCommand<short>(Commands.s_Dictionary[CommandId.PumpMode].Setter(), args);
        }

        private void OnOnCommand(CommandEventArgs args)
        {
            Communication.AddCommand(Commands.s_Dictionary[CommandId.PumpMode].Setter(), (short)PumpMode.On);
        }

        private void OnOffCommand(CommandEventArgs args)
        {
            Communication.AddCommand(Commands.s_Dictionary[CommandId.PumpMode].Setter(), (short)PumpMode.Off);
        }

        private void OnPrimeCommand(CommandEventArgs args)
        {
            Communication.AddCommand(Commands.s_Dictionary[CommandId.PumpMode].Setter(), (short)PumpMode.Prime);            
        }        

        /// <summary>
        /// Creates the shared preflight object when absent, so later preflight handlers of the same
        /// run context find it.
        /// </summary>
        private void OnPreflightBegin(PreflightEventArgs args)
        {
            if (args.RunContext.CustomData == null)
                args.RunContext.CustomData = new PreflightSharedParametersV2();
            var preflightSharedParameters = args.RunContext.CustomData as PreflightSharedParametersV2;
            preflightSharedParameters.VirtualPump = m_ICS4500Device.VirtualPump;
            if (!args.RunContext.IsSemanticCheck &&
                preflightSharedParameters != null)
            {
                //Set the flow nominal if the run context is manual, semantic or ready check
                if (args.RunContext.IsManual
                    || args.RunContext.IsSemanticCheck 
                    || args.RunContext.IsReadyCheck)
                {
                    // Converted to the display unit because PreflightSetFlow converts it back to
                    // milliliters; the mode assignment below runs afterwards, so the recorded mode
                    // is the pump's current mode even when this flow is positive.
                    PreflightSetFlow(preflightSharedParameters, GetFlowRate(m_PumpFlow.FlowRate));
                }
            }
            if(!args.RunContext.IsSemanticCheck)
                preflightSharedParameters.Mode = (int)m_PumpFlow.PumpMode;
        }

        /// <summary>
        /// Uses the ramp start value and takes a null start value as 0, which leaves the mode
        /// untouched in PreflightSetFlow.
        /// </summary>
        private void OnPreflightFlowNominalSetRamp(SetRampEventArgs args)
        {
            var preflightSharedParameters = args.RunContext.CustomData as PreflightSharedParametersV2;
            if (preflightSharedParameters != null)
            {
                var singleRampArgs = (SetDoubleRampEventArgs)args;
                PreflightSetFlow(preflightSharedParameters,singleRampArgs.StartValue.GetValueOrDefault());
            }
        }       

        /// <summary>
        /// Records the flow in milliliters per minute and marks the mode On when it is above zero
        /// at PumpFlowPortUserHelper.FlowPrecision; e.g. a flow of 0.5 sets Flow and Mode On, while
        /// 0 only sets Flow and keeps any mode recorded earlier in the preflight.
        /// </summary>
        private void PreflightSetFlow(PreflightSharedParametersV2 preflightSharedParameters, double flow)
        {
            if (preflightSharedParameters != null)
            {
                preflightSharedParameters.Flow = SharedHelper.ConvertFlowToMilliLiter(m_FlowRateUnitType, flow);
                // If Flow nominal is not 0, set pump mode 
                if (SharedHelper.Compare(preflightSharedParameters.Flow.Value,
                    0d,
                    PumpFlowPortUserHelper.FlowPrecision) > 0)
                    preflightSharedParameters.Mode = (int)PumpMode.On;
            }
        }

        

        /// <summary>
        /// Acts only when the run context carries the shared object that OnPreflightBegin creates.
        /// </summary>
        private void OnPreflightFlowNominalSetProperty(SetPropertyEventArgs args)
        {
            if (args.RunContext.CustomData is PreflightSharedParametersV2)
            {
                double flow;
                if (args.TryConvertToValue(out flow))
                {
                    PreflightSetFlow((PreflightSharedParametersV2)args.RunContext.CustomData, flow);
                }
            }
        }

        /// <summary>
        /// Selecting Prime in preflight runs the leak warning before recording the mode; any other
        /// converted value is recorded as it is.
        /// </summary>
        private void OnPreflightPumpModeSetProperty(SetPropertyEventArgs args)
        {
            if (args.RunContext.CustomData is PreflightSharedParametersV2)
            {
                int mode;
                if (args.TryConvertToValue(out mode))
                {
                    if (mode == (int)PumpMode.Prime)
                    {
                        CheckPumpPrimePrompt();
                    }
                    var preflightSharedParameters = (PreflightSharedParametersV2)args.RunContext.CustomData;
                    preflightSharedParameters.Mode = mode;
                }
            }
        }

        // The off command should be allowed to perform all semantic checks, always.
        // When downloading a new method, the pump flow port will be off.
        // Semantic checks will be done before that.
        private void OnPreflightModeOffCommand(CommandEventArgs args)
        {
            if (args.RunContext.CustomData is PreflightSharedParametersV2)
            {
                var preflightSharedParameters = (PreflightSharedParametersV2)args.RunContext.CustomData;
                preflightSharedParameters.Mode = CommonConstants.Off;
            }
        }

        private void OntPreflightSetModePrimeCommand(CommandEventArgs args)
        {
            CheckPumpPrimePrompt();
        }

        /// <summary>
        /// Records On as the expected mode, so later preflight checks of the same run see the pump
        /// running.
        /// </summary>
        private void OnPreflightModeOnCommand(CommandEventArgs args)
        {
            if (args.RunContext.CustomData is PreflightSharedParametersV2)
            {
                var preflightSharedParameters = (PreflightSharedParametersV2)args.RunContext.CustomData;
                preflightSharedParameters.Mode = CommonConstants.On;
            }
        }

        /// <summary>
        /// Warns at batch preflight whenever the mode property is not On, including when it has
        /// never been set.
        /// </summary>
        private void OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            // Pump must be on when download the method                        
            if(m_PumpModeProperty.Value != CommonConstants.On ||
                !m_PumpModeProperty.Value.HasValue)
                m_ICS4500Driver.MainDevice.Device.AuditMessage(AuditLevel.Warning, Message.WarningPumpOff);
        }

        #region COMMUNICATION STATUS

        #region configured

       


        #endregion // CONFIGURED


        #region STATIC DIGITAL
        #endregion // STATIC DIGITAL

        #region DYNAMIC DIGITAL
        #endregion // DYNAMIC DIGITAL

        #region NON-CONFIGURED

        /// <summary>
        /// Pump prime rate
        /// </summary>
        [GetStatus(Commands.s_PumpPrimeFlowRateId, "pump prime rate", typeof(float))]
        [SetStatus(Commands.s_PumpPrimeFlowRateId, "pump prime rate", typeof(float))]
        public float PumpPrimeFlowRate
        {
            // Returns the property value converted to milliliters per minute, or 0 when the
            // property has no value, so an unset prime rate stays below the warning threshold.
            get
            {
                return SharedHelper.ConvertFlowToMilliLiter(m_FlowRateUnitType, m_PumpPrimeFlowRateProperty.Value.HasValue ? (float)m_PumpPrimeFlowRateProperty.Value.Value : 0.0f);
            }
            // Receives milliliters per minute from the device and stores the value converted to
            // the display unit.
            set
            {
                var actualRate = SharedHelper.ConvertFlowFromMilliLiter(m_FlowRateUnitType, value);
                m_PumpPrimeFlowRateProperty.Update(actualRate);
            }
        }


        /// <summary>
        /// Pump prime duration
        /// </summary>
        [GetStatus(Commands.s_PumpPrimeDurationId, "pump prime duration", typeof(int))]
        [SetStatus(Commands.s_PumpPrimeDurationId, "pump prime duration", typeof(int))]
        public IIntProperty PumpPrimeDurationProperty { get; set; }

        #endregion // NON-CONFIGURED


        /// <summary>
        /// Builds the poll commands for flow rate, pump mode and pump serial number, then appends
        /// the base class's commands after them.
        /// </summary>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            var statusCommands = new List<IFirmwareCommand>();

            statusCommands.Add(new FirmwareCommand
                             (Commands.s_Dictionary[CommandId.FlowRate].Getter(), bytes =>
                                 {
                                     if (bytes != null)
                                     {
                                         // The device reports milliliters per minute; the raw
                                         // reading goes to m_PumpFlow, and the converted value to
                                         // both the nominal and the actual flow properties.
                                         float newFlow = bytes.ConvertValue<float, float>();
                                         // ChangedFlow becomes null when the actual flow property
                                         // already equals the reported number, the reported number
                                         // when they differ, and 0 when the property has no value
                                         // yet.
                                         ChangedFlow = m_FlowHandler.FlowValueProperty.Value.HasValue ?
                                             (((float)m_FlowHandler.FlowValueProperty.Value.Value) == newFlow ? null : (float?)newFlow)
                                             : 0.0f;
                                         var flowSetting = SharedHelper.ConvertFlowFromMilliLiter(m_FlowRateUnitType, newFlow);
                                         m_FlowHandler.FlowNominalProperty.Update(flowSetting);
                                         m_FlowHandler.FlowValueProperty.Update(flowSetting);
                                         m_PumpFlow.FlowRate = newFlow;
                                     }
                                 }));

            statusCommands.Add(new FirmwareCommand
                    (Commands.s_Dictionary[CommandId.PumpMode].Getter(), bytes =>
                    {
                        if (bytes != null)
                        {
                            // Going through the PumpMode property keeps the mode symbol and the
                            // device object in step.
                            var newVal = (PumpMode)bytes.ConvertValue<short, short>();
                            var val = this.PumpMode;
                            this.PumpMode = newVal;
                        }
                    }));

            statusCommands.Add(new FirmwareCommand
                    (Commands.s_Dictionary[CommandId.PumpSerialNumber].Getter(), bytes =>
                        {
                        }));

            statusCommands.AddRange(base.CreateStatusCommands());

            return statusCommands;
        }


        /// <summary>
        /// Reads Off when the mode property has no value; the setter updates the symbol first and
        /// then the device object.
        /// </summary>
        private PumpMode PumpMode
        {
            get
            {
                return m_PumpModeProperty.Value == null ? PumpMode.Off : (PumpMode)m_PumpModeProperty.Value.Value;
            }

            set
            {                                
                m_PumpModeProperty.Update((int)value);
                m_PumpFlow.PumpMode = value;
            }
        }
        #endregion



        #region ISupportConnection members

        /// <summary>
        /// After connecting, a device flow outside the configured range is pulled to the nearest
        /// limit; e.g. with a maximum of 5 milliliters per minute and a reported 7, the limit is
        /// converted to the display unit and SetFlowNorminal converts it back before sending 5.
        /// </summary>
        public override void DoTasksAfterConnect()
        {
            base.DoTasksAfterConnect();
            if (m_PumpFlow.FlowRate > ConfiguredFlowMaximum)
            {
                SetFlowNorminal((float)GetFlowRate(ConfiguredFlowMaximum));
            }
            else if (m_PumpFlow.FlowRate < ConfiguredFlowMinimum)
            {
                SetFlowNorminal((float)GetFlowRate(ConfiguredFlowMinimum));
            }
        }

        public override void DoTasksBeforeDisconnect()
        {
            base.DoTasksBeforeDisconnect();
        }

        /// <summary>
        /// Caps the flow only when Compare at FlowPrecision reports newFlow above maxFlow; maxFlow
        /// is then sent unconverted and the caller's message is audited as a warning. E.g. newFlow
        /// 5.2 with maxFlow 5 sends 5, while newFlow 5 sends nothing.
        /// </summary>
        internal void OnAdjustFlow(double newFlow, double maxFlow, string message)
        {
            if (SharedHelper.Compare(newFlow, maxFlow, FlowPrecision) > 0)
            {
                Communication.AddCommand(Commands.s_Dictionary[CommandId.FlowRate].Setter(), maxFlow);
                m_ICS4500Driver.MainDevice.Device.AuditMessage(AuditLevel.Warning, message);
            }
        }


        private void SubscribePumpFlowPortProviderEvents()
        {
        }        
        #endregion ISupportConnection members

        /// <summary>
        /// Custom check the pump prime property in normal run mode to warning the user 
        /// there may be a leakage issue if pump prime is open.
        /// </summary>
        private void CheckPumpPrimePrompt()
        {
            // PumpPrimeFlowRate is already in milliliters per minute, the unit of the threshold;
            // e.g. the default prime rate 1 is at least 0.1, so the warning is issued.
            if (SharedHelper.Compare(this.PumpPrimeFlowRate, s_OpenPrimeKnobThreshold, PumpFlowPortUserHelper.FlowPrecision) >= 0)
                m_ICS4500Device.AuditMessage(AuditLevel.Warning, Message.WarningPrimeDuringRun);
        }

        #region emulator

        /// <summary>
        /// Device-side state kept in firmware units: flow and prime rate in milliliters per minute,
        /// duration in seconds, and mode as a short starting at On. Each setter stores the decoded
        /// bytes into its field by reference, and each getter encodes the current field; both go
        /// through CommunicationHelper.
        /// </summary>
        class PumpFlowEmulator
        {
            private short m_PumpMode = CommonConstants.On;
            private float m_PumpFlow = Definitions.FlowDefault;
            private float m_PumpPrimeFlowRate = (float)s_PumpPrimeFlowRateDefault;
            private int m_PumpPrimeDuration = s_PumpPrimeDurationDefault;

            public PumpFlowEmulator()
            {
            }

            public byte[] SetPumpFlow(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse<float>(data, ref m_PumpFlow);
            }

            public byte[] GetPumpFlow(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse<float>(data, m_PumpFlow);
            }
           
            public byte[] SetPumpMode(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse<short>(data, ref m_PumpMode);
            }

            public byte[] GetPumpMode(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse<short>(data, m_PumpMode);
            }
                
            public byte[] SetPumpPrimeFlowRate(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse<float>(data, ref m_PumpPrimeFlowRate);
            }

            public byte[] GetPumpPrimeFlowRate(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse<float>(data, m_PumpPrimeFlowRate);
            }

            public byte[] SetPumpPrimeDuration(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse<int>(data, ref m_PumpPrimeDuration);
            }

            public byte[] GetPumpPrimeDuration(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse<int>(data, m_PumpPrimeDuration);
            }
        }

        #endregion
    }
}
