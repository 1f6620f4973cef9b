/*
 * Drives one eluent generator module. It publishes the cartridge's type, serial number, ion count,
 * voltage, current, mode and concentration as device symbols, turns user sets into firmware
 * commands, and checks programs during preflight. Status replies come in through the
 * GetStatus-tagged properties and the gradient reader built in CreateStatusCommands; their setters
 * recompute the remaining percentage, expiration date and cartridge connection. Concentration
 * requests pass through m_GradientData: they are clamped to what the flow allows, shared with
 * EgsManager in combined operation, and sent at once in manual mode or at the next OnSync in a
 * run. The constructor and then CreateDevice must run before any handler, and EgsManager must be
 * assigned before cartridge type or unadjusted concentration status arrives.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;
using Mivotor.Torrerix.DDK.IC.Common;
using System.Globalization;
using CmHelpers;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Implements the preflight and pump-pressure client roles. AdjustPressure is raised when a
    /// low-pressure cartridge is detected, and HasCommand reports whether the last preflight saw
    /// any command for this device.
    /// </summary>
    internal class EluentGenerator : ConnectableSymbolGroup, IPreflightDevice, IPumpPressureClient
    {
        /// <summary>
        /// Invoked from the CartridgeType setter with true when the reported type is between 1 and
        /// 254 inclusive, and with false otherwise, including 0 and 255.
        /// </summary>
        public delegate void UpdateCatridgeConnection(bool connection);

        private readonly IDDK m_Ddk;
        private readonly IDevice m_Owner;
        /// <summary>
        /// Created by CreateDevice and null until then, so CreateCalibrationDevice and every event
        /// handler depend on CreateDevice having run first.
        /// </summary>
        private IDevice m_Device;

        private readonly string m_Name;
        private readonly string m_PumpName;
        /// <summary>
        /// Source of the flow rate and pump mode used to clamp concentrations and to gate the mode
        /// command; its change events are subscribed in the constructor.
        /// </summary>
        private IPumpFlowV2 m_PumpFlow;
        /// <summary>
        /// Backing value for OptionInstalled; a 0 from status also resets the cartridge type to 0.
        /// </summary>
        private short m_OptionInstalled;

        /// <summary>
        /// Published as the ModelNo standard symbol, and its length sizes that symbol's string
        /// type.
        /// </summary>
        private static readonly string s_ModelNo = "Integrion-EG";
        internal static readonly Cartridge DefaultCartridgeType = Cartridge.KOH_500;
        /// <summary>
        /// Default serial number, used for the initial expiration text and by the emulator.
        /// </summary>
        private static readonly string s_DefaultEgcNumber = "150970101318";
        private static readonly string s_TotalConcentration = "TotalConcentration";

        /// <summary>
        /// Sizes, ranges and precisions for the symbol types built in CreateProperties.
        /// m_ExpirationDateSize also sets the padded length of the expiration string sent to
        /// firmware and of the emulator's buffer.
        /// </summary>
        private static readonly int m_PumpNameSize = 24;
        private static readonly double m_VoltageMaximum = 35;
        private static readonly int m_VoltagePrecision = 3;
        private static readonly double m_CurrentMaximum = 250;
        private static readonly int m_CurrentPrecision = 3;
        private static readonly int m_CartridgeTypeSize = 32;
        private static readonly double m_RemainingThresholdMaximum = 100;
        private static readonly double m_RemainingThresholdDefault = 0.1;
        private static readonly double m_RemainingPercentageDefault = 100;
        private static readonly int m_ExpirationDateSize = 64;
        private static readonly int m_CurveMaximum = 9;
        private static readonly int m_CurveDefault = 5;
        private static readonly int m_CartridgeNumberSize = 32;
        /// <summary>
        /// Two decimal places, used for the concentration data types, for the comparisons that
        /// decide whether a clamp changed a value, and for the tolerance in the preflight range
        /// check.
        /// </summary>
        internal static readonly int s_ConcentrationPrecision = 2;
        private readonly string m_NotApplicable;
        /// <summary>
        /// Upper bounds of the concentration symbol range; the capillary bound also caps the
        /// computed capillary maximum in GetMaximumConcentration.
        /// </summary>
        private static readonly float s_MaxAnalyticalConcentration = 100f;
        private static readonly float s_MaxCapillaryConcentration = 200f;

        /// <summary>
        /// Ion counts treated as 100 % remaining in GetIonCountPercentage; pH modifier cartridges
        /// reuse the CO3 count.
        /// </summary>
        private static readonly double s_InitialKOHIonCount = 2.89455e8;
        private static readonly double s_InitialMSAIonCount = 1.447275e8;
        private static readonly double s_InitialCAPKOHIonCount = 5.6270052e7;
        private static readonly double s_InitialCAPMSAIonCount = 3.3762031e7;
        private static readonly double s_InitialCO3IonCount = 1.563057e8;
        private static readonly double s_InitialNAOHIonCount = 2.89455e8;
        private static readonly double s_InitialLIOHIonCount = 2.605095e8;

        /// <summary>
        /// Last unadjusted concentration reported by status; its setter passes it on to EgsManager.
        /// </summary>
        private float m_UnadjustedConcentration;

        private IStringProperty m_PumpNameProperty;
        private IIntProperty m_IonCountProperty;
        private IIntProperty m_ModeProperty;
        private IDoubleProperty m_VoltageProperty;
        private IDoubleProperty m_CurrentProperty;
        private IStringProperty m_CartridgeTypeProperty;
        private IDoubleProperty m_RemainingThresholdProperty;
        private IDoubleProperty m_RemainingPercentageProperty;
        private IIntProperty m_CurveProperty;
        private IStringProperty m_CartridgeNumberProperty;
        private IDoubleProperty m_InstantaneousConcentrationProperty;
        private IDoubleProperty m_TotalConcentrationProperty;
        private IStringProperty m_ModelNoProperty;
        /// <summary>
        /// Typed copy of the cartridge type that drives the percentage, maximum-concentration and
        /// capillary decisions.
        /// </summary>
        private Cartridge m_CartridgeType;
        /// <summary>
        /// Set when a concentration or curve change is waiting; OnSync sends m_GradientData and
        /// clears it.
        /// </summary>
        private bool m_ConcentrationUpdate;
        /// <summary>
        /// Activation date as a raw uint; 0 means not yet activated, which lets
        /// CheckToSetActivationDate write today's date.
        /// </summary>
        private uint m_ActivationDate;
        /// <summary>
        /// Last expiration text sent to firmware, so SetExpirationDate sends a command only when
        /// the text changes; DoTasksAfterConnect resets it to empty.
        /// </summary>
        private string m_PreviousExpirationDate;
        /// <summary>
        /// Remembers that the expired-lifetime message was already issued, so the next sample run
        /// with an expired cartridge logs an error instead; it is cleared when a run finds the
        /// lifetime not expired.
        /// </summary>
        private bool m_WarnExpiredCartridge;
        /// <summary>
        /// Limits the flow-required preflight warning to once per preflight: it is set in
        /// OnPreflightBegin and cleared after the warning or in OnPreflightEnd.
        /// </summary>
        private bool m_DoFlowRequiredMessage;
        /// <summary>
        /// Flow unit name used in the range and clamp messages.
        /// </summary>
        private readonly string m_PumpFlowUnit;

        private readonly UpdateCatridgeConnection m_UpdateCartridgeConnection;
        /// <summary>
        /// Writable set-point symbol, also updated from status replies and by the combined K2CO3
        /// logic.
        /// </summary>
        internal IDoubleProperty ConcentrationProperty;

        /// <summary>
        /// Maps each CommandKey to this slot's firmware command. Indexer lookups throw
        /// KeyNotFoundException for an absent key; CreateProperties checks only EgcActivationDate
        /// before use.
        /// </summary>
        private readonly IDictionary<CommandKey, CommandData> m_CommandDictionary;
        private readonly EluentGeneratorEmulator m_EluentGeneratorEmulator = new EluentGeneratorEmulator();

        /// <summary>
        /// Working gradient (start, end, duration, curve) shared by the set handlers, the flow
        /// clamp, the status reader and SetConcentrationToModule; SendConcentration sends it with
        /// EgcGradientConc.
        /// </summary>
        private readonly GradientData m_GradientData = new GradientData();

        /// <summary>
        /// Keys for the commands this class sends or reads; the caller supplies the matching
        /// CommandData in the dictionary.
        /// </summary>
        internal enum CommandKey
        {
            EgcOption,
            EgcType,
            EgcIonCount,
            EgcNumber,
            EgcMode,
            EgcGradientConc,
            EgcInstantaneousConc,
            EgcCurrent,
            EgcVoltage,
            EgcActivationDate,
            EgcExpirationDate,
            EgcUnadjustedConc,
            EgcAdjustedConc
        }

        /// <summary>
        /// Raised by CheckToAdjustPressure without a null check, so a handler must be attached
        /// before a low-pressure cartridge type is set.
        /// </summary>
        public event AdjustPressure AdjustPressure;

        /// <summary>
        /// Stores the dependencies and subscribes to the pump's flow and mode events at once, so
        /// pumpFlow must not be null. The device and its symbols are created later by CreateDevice.
        /// </summary>
        public EluentGenerator(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, string deviceName, string pumpName, IPumpFlowV2 pumpFlow, IDictionary<CommandKey, CommandData> commandDictionary, UpdateCatridgeConnection hasCartridge)
        {
            m_Ddk = ddk;
            m_Owner = owner;
            m_Name = deviceName;
            m_PumpName = pumpName;
            m_PumpFlow = pumpFlow;
            m_PumpFlow.FlowRateChange += OnPumpFlowRateChange;
            m_PumpFlow.PumpModeChange += OnPumpModeChange;
            CommunicationProvider = communicationProvider;
            m_CommandDictionary = commandDictionary;
            m_UpdateCartridgeConnection = hasCartridge;
            // GradientData is used as a command value in SendConcentration and in the emulator, so
            // its byte converter is registered before any command is built.
            ByteConverterHelper.SetCustomConverter(GradientData.ToBytes, GradientData.FromBytes);

            m_NotApplicable = CommonResources.GetResource<string>(ResourcesType.Resources, CommonResourceId.NotApplicable);
            m_PumpFlowUnit = m_PumpFlow.FlowRateUnitType.GetFlowUnitName();
            // Starts as an independent generator. EgOperation later selects the combined K2CO3 or
            // EPM branches and the divisor in the maximum-concentration calculations.
            EgOperation = EgOperation.Independent;
        }

        /// <summary>
        /// Uses m_Device, so it must be called after CreateDevice.
        /// </summary>
        public ISymbolGroup CreateCalibrationDevice(IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
        {
            return new EluentGeneratorCalibration(m_Ddk, CommunicationProvider, m_Device, commandsData);
        }


        /// <summary>
        /// Returns null; no diagnostic symbol group is built for the generator.
        /// </summary>
        public ISymbolGroup CreateDiagnosticDevice()
        {
            return null;
        }



        /// <summary>
        /// Creates the device, parents it to the owner when there is one, builds its symbols and
        /// then hooks the preflight, sync and broadcast events. An egCount above 1 adds the
        /// TotalConcentration symbol. AnalyticalEg must be set beforehand because it picks the
        /// concentration range.
        /// </summary>
        internal void CreateDevice(int egCount)
        {
            m_Device = m_Ddk.CreateDevice(m_Name, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.EluentGeneratorDevice);
            if (m_Owner != null)
            {
                m_Device.SetOwner(m_Owner);
            }

            CreateProperties(egCount);
            m_Device.OnTransferPreflightToRun += OnTransferPreflightToRun;
            m_Device.OnSync += OnSync;
            m_Device.OnBroadcast += OnBroadcast;
            m_Device.OnPreflightEnd += OnPreflightEnd;
            m_Device.OnPreflightBegin += OnPreflightBegin;
            m_Device.OnPreflightSync += OnPreflightSync;
        }

        /// <summary>
        /// Creates each symbol, gives it an initial value, audit level and handlers, and registers
        /// emulator responders for the matching firmware commands. The concentration data type is
        /// shared by the instantaneous, total and set-point symbols, so all three have the same
        /// range and unit.
        /// </summary>
        private void CreateProperties(int egCount)
        {
            ITypeString typeString = m_Ddk.CreateString(m_PumpNameSize);
            m_PumpNameProperty = m_Device.CreateProperty(Definitions.PumpDeviceName, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.PumpDeviceName, typeString);
            m_PumpNameProperty.Update(m_PumpName);
            m_PumpNameProperty.AuditLevel = AuditLevel.ServiceInfo | AuditLevel.Off;
            ITypeInt typeInt = m_Ddk.CreateInt(0, int.MaxValue);
            m_IonCountProperty = m_Device.CreateProperty(Definitions.IonCount, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.EGCIonCountValue, typeInt);
            m_IonCountProperty.Update(0);
            m_IonCountProperty.AuditLevel = AuditLevel.ServiceInfo | AuditLevel.Off;
            // Each getter, and each setter where the symbol is writable, is wired to
            // EluentGeneratorEmulator, so emulated commands read and write the emulator's stored
            // values.
            EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcIonCount].Getter(), m_EluentGeneratorEmulator.GetIonCount);
            m_ModeProperty = m_Device.CreateBooleanProperty(CommonStringId.Mode.ToString(), Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.EGCMode, CommonStringId.Off.ToString(), CommonStringId.On.ToString());
            m_ModeProperty.Update(0);
            m_ModeProperty.AuditLevel = AuditLevel.SystemInfo | AuditLevel.Off;
            m_ModeProperty.Writeable = true;
            // Live sets go to OnSetModeProperty, which talks to firmware; preflight sets only
            // record the simulated mode.
            m_ModeProperty.OnSetProperty += OnSetModeProperty;
            m_ModeProperty.OnPreflightSetProperty += OnPreflightModeSetProperty;
            EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcMode].CommandInfos, m_EluentGeneratorEmulator.GetMode, m_EluentGeneratorEmulator.SetMode);
            ITypeDouble typeDouble = m_Ddk.CreateDouble(0, m_VoltageMaximum, m_VoltagePrecision);
            typeDouble.Unit = UnitConversion.PhysUnitEnum.Volts.PhysUnitName();
            m_VoltageProperty = m_Device.CreateProperty(Definitions.EGCVoltage, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.EGCVoltage, typeDouble);
            m_VoltageProperty.Update(0);
            m_VoltageProperty.AuditLevel = AuditLevel.SystemError | AuditLevel.SystemInfo | AuditLevel.Off;
            EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcVoltage].Getter(), m_EluentGeneratorEmulator.GetVoltage);
            typeDouble = m_Ddk.CreateDouble(0, m_CurrentMaximum, m_CurrentPrecision);
            typeDouble.Unit = UnitConversion.PhysUnitEnum.Microamperes.PhysUnitName();
            m_CurrentProperty = m_Device.CreateProperty(Definitions.EGCCurrent, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.EGCCurrent, typeDouble);
            m_CurrentProperty.Update(0);
            m_CurrentProperty.AuditLevel = AuditLevel.SystemError | AuditLevel.SystemInfo | AuditLevel.Off;
            EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcCurrent].Getter(), m_EluentGeneratorEmulator.GetCurrent);
            typeString = m_Ddk.CreateString(m_CartridgeTypeSize);
            m_CartridgeTypeProperty = m_Device.CreateProperty(Definitions.CartridgeType, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.CartridgeType, typeString);
            // Only the field is set here; the type-name symbol has no value until the first
            // cartridge type goes through the CartridgeType setter.
            m_CartridgeType = DefaultCartridgeType;
            EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcType].Getter(), m_EluentGeneratorEmulator.GetCartridgeType);
            // One decimal place; the same type object is reused for the remaining-percentage
            // symbol below.
            typeDouble = m_Ddk.CreateDouble(0, m_RemainingThresholdMaximum, 1);
            typeDouble.Unit = UnitConversion.PhysUnitEnum.Percent.PhysUnitName();
            m_RemainingThresholdProperty = m_Device.CreateProperty(Definitions.RemainingPercentageThreshold, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.RemainingThreshold, typeDouble);
            m_RemainingThresholdProperty.Update(m_RemainingThresholdDefault);
            m_RemainingThresholdProperty.Writeable = true;
            // A user set only stores the new threshold through OnSetSimpleProperty.
            m_RemainingThresholdProperty.OnSetProperty += OnSetSimpleProperty;
            m_RemainingPercentageProperty = m_Device.CreateProperty(Definitions.CartridgeRemainingPercentage, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.CartridgeRemainingThreshold, typeDouble);
            m_RemainingPercentageProperty.Update(m_RemainingPercentageDefault);
            m_RemainingPercentageProperty.AuditLevel = AuditLevel.SystemError | AuditLevel.Off;
            typeString = m_Ddk.CreateString(m_ExpirationDateSize);
            ExpirationDateProperty = m_Device.CreateProperty(Definitions.CartridgeExpirationDate, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.CartridgeExpirationDate, typeString);
            // Initial expiration text, computed from the default serial number until real status
            // arrives.
            ExpirationDateProperty.Update(s_DefaultEgcNumber.GetAnalyticalEgcExpirationDateString());
            EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcExpirationDate].CommandInfos, m_EluentGeneratorEmulator.GetExpirationDate, m_EluentGeneratorEmulator.SetExpirationDate);
            // Curve range is 1 to m_CurveMaximum. 5 is the default and the only value the
            // preflight curve checks accept at the start of a program.
            typeInt = m_Ddk.CreateInt(1, m_CurveMaximum);
            m_CurveProperty = m_Device.CreateProperty(Definitions.Curve, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.Curve, typeInt);
            m_CurveProperty.Writeable = true;
            m_CurveProperty.Update(m_CurveDefault);
            // Ramp syntax is allowed, but OnCurveSetRamp uses only the ramp's end value.
            m_CurveProperty.RampSyntax = true;
            m_CurveProperty.OnSetProperty += OnSetSimpleProperty;
            m_CurveProperty.OnSetRamp += OnCurveSetRamp;
            m_CurveProperty.OnPreflightSetProperty += OnPreflightSetCurveProperty;
            m_CurveProperty.OnPreflightSetRamp += OnPreflightSetCurveRamp;
            typeString = m_Ddk.CreateString(m_CartridgeNumberSize);
            m_CartridgeNumberProperty = m_Device.CreateProperty(Definitions.CartridgeNumber, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.CartridgeNumber, typeString);
            m_CartridgeNumberProperty.Update(string.Empty);
            EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcNumber].Getter(), m_EluentGeneratorEmulator.GetCartridgeNumber);
            // The range depends on AnalyticalEg at this moment: 0 to 100 for analytical and 0 to
            // 200 for capillary, both with two decimals.
            typeDouble = m_Ddk.CreateDouble(0, AnalyticalEg ? s_MaxAnalyticalConcentration : s_MaxCapillaryConcentration, s_ConcentrationPrecision);
            typeDouble.Unit = UnitConversion.PhysUnitEnum.Millimoles.PhysUnitName();
            m_InstantaneousConcentrationProperty = m_Device.CreateProperty(Definitions.InstConcentration, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.InstantaneousEluentConcentration, typeDouble);
            m_InstantaneousConcentrationProperty.Update(0);
            EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcInstantaneousConc].Getter(), m_EluentGeneratorEmulator.GetInstantaneousConcentration);
            // Only with more than one generator; the status reader later fills it with the
            // reported end concentration.
            if (egCount > 1)
            {
                m_TotalConcentrationProperty = m_Device.CreateProperty(s_TotalConcentration, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.TotalConcentration, typeDouble);
                m_TotalConcentrationProperty.Update(0);
            }
            // Set-point symbol: isocratic sets go to OnSetConcentrationProperty and ramps to
            // OnConcentrationSetRamp, with matching handlers during preflight.
            ConcentrationProperty = m_Device.CreateProperty(Definitions.Concentration, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.EluentConcentration, typeDouble);
            ConcentrationProperty.Writeable = true;
            ConcentrationProperty.RampSyntax = true;
            ConcentrationProperty.Update(0);
            ConcentrationProperty.OnSetProperty += OnSetConcentrationProperty;
            ConcentrationProperty.OnPreflightSetProperty += OnPreflightConcentrationSetProperty;
            ConcentrationProperty.OnSetRamp += OnConcentrationSetRamp;
            ConcentrationProperty.OnPreflightSetRamp += OnPreflightConcentrationSetRamp;
            EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcGradientConc].CommandInfos, m_EluentGeneratorEmulator.GetConcentration, m_EluentGeneratorEmulator.SetConcentration);
            m_ModelNoProperty = m_Device.CreateStandardProperty(StandardPropertyID.ModelNo, m_Ddk.CreateString(s_ModelNo.Length));
            m_ModelNoProperty.AuditLevel = AuditLevel.ServiceInfo | AuditLevel.Off;
            m_ModelNoProperty.Update(s_ModelNo);

            Common.DriverHelper.AddReadOnlyStringSymbol(m_Ddk, m_Device, CommonConstantsV2.Connector, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.Connector, Connector.ToString(), CommonConstants.DeviceTypeSize, AuditLevel.SystemError | AuditLevel.Off);

            // Only slots whose dictionary has an activation date command get this symbol;
            // otherwise ActivationDateProperty stays null and the ActivationDate setter skips the
            // symbol update.
            if (m_CommandDictionary.ContainsKey(CommandKey.EgcActivationDate))
            {
                // Ranges up to float.MaxValue with zero decimals, so the raw uint date is held as
                // a whole number.
                ITypeDouble typeActivationDate = m_Ddk.CreateDouble(0, float.MaxValue, 0);
                ActivationDateProperty = m_Device.CreateProperty(CommonConstantsV2.ActivationDate,
                    CommonResources.GetResource<string>(ResourcesType.HelpId, CommonResourceId.ActivationDate),
                    typeActivationDate);
                ActivationDateProperty.AuditLevel = AuditLevel.ServiceInfo | AuditLevel.Off;
                ActivationDateProperty.Update(0);
                EmulatorHelper.Add(m_CommandDictionary[CommandKey.EgcActivationDate].CommandInfos, 
                    m_EluentGeneratorEmulator.GetActivationDate, m_EluentGeneratorEmulator.SetActivationDate);
            }
        }

        /// <summary>
        /// Chooses the expiration text. Capillary cartridges derive it from the activation date and
        /// remaining percentage, and analytical non-EPM cartridges with a serial number derive it
        /// from that number. Every other case shows the not-applicable text. The symbol is always
        /// updated, but the firmware command goes out only when the text differs from the last one
        /// sent.
        /// </summary>
        private void SetExpirationDate()
        {
            string expirationDate = m_NotApplicable;
            if (CapillaryEgc)
            {
                // A missing remaining percentage counts as 0.
                expirationDate = m_ActivationDate.GetCapillaryEGCExpirationDateString(m_RemainingPercentageProperty.Value.GetValueOrDefault());
            }
            else if (!IsEpmEgc(CartridgeType) && !string.IsNullOrEmpty(m_CartridgeNumberProperty.Value))
            {
                expirationDate = m_CartridgeNumberProperty.Value.GetAnalyticalEgcExpirationDateString();
            }
            ExpirationDateProperty.Update(expirationDate);
            // Ordinal comparison, so repeated ion-count or serial statuses that leave the text
            // unchanged send nothing.
            if (!string.Equals(expirationDate, m_PreviousExpirationDate, StringComparison.Ordinal))
            {
                // Padded with spaces to m_ExpirationDateSize characters.
                Communication.AddCommand(m_CommandDictionary[CommandKey.EgcExpirationDate], new FirmwareString(expirationDate, m_ExpirationDateSize, CommonConstants.SpaceChar));
            }
            m_PreviousExpirationDate = expirationDate;
        }

        /// <summary>
        /// True for either pH modifier type. These cartridges get no analytical expiration date and
        /// skip the run-start lifetime checks.
        /// </summary>
        internal static bool IsEpmEgc(short cartridge)
        {
            var cartridgeType = (Cartridge)cartridge;
            return cartridgeType == Cartridge.pHModifier || cartridgeType == Cartridge.pHModifier_500;
        }

        /// <summary>
        /// True for either CO3 cartridge type.
        /// </summary>
        internal static bool IsK2CO3Egc(short cartridge)
        {
            var cartridgeType = (Cartridge)cartridge;
            return cartridgeType == Cartridge.CO3 || cartridgeType == Cartridge.CO3_500;
        }

        /// <summary>
        /// Converts a raw ion count to a percentage of the full count for the current cartridge
        /// type; for example, 2.89455e7 ions in a KOH cartridge gives 10. Types not listed,
        /// including 0, return 0.
        /// </summary>
        private double GetIonCountPercentage(double ionCount)
        {
            double percentage = 0;
            switch (m_CartridgeType)
            {
                case Cartridge.KOH:
                case Cartridge.KOH_500:
                    percentage = ionCount / s_InitialKOHIonCount * 100;
                    break;
                case Cartridge.MSA:
                case Cartridge.MSA_500:
                    percentage = ionCount / s_InitialMSAIonCount * 100;
                    break;
                case Cartridge.CO3:
                case Cartridge.CO3_500:
                    percentage = ionCount / s_InitialCO3IonCount * 100;
                    break;
                case Cartridge.NaOH:
                case Cartridge.NaOH_500:
                    percentage = ionCount / s_InitialNAOHIonCount * 100;
                    break;
                case Cartridge.LiOH:
                case Cartridge.LiOH_500:
                    percentage = ionCount / s_InitialLIOHIonCount * 100;
                    break;
                // pH modifier cartridges share the CO3 reference count.
                case Cartridge.pHModifier:
                case Cartridge.pHModifier_500:
                    percentage = ionCount / s_InitialCO3IonCount * 100;
                    break;
                case Cartridge.CapillaryKOH:
                    percentage = ionCount / s_InitialCAPKOHIonCount * 100;
                    break;
                case Cartridge.CapillaryMSA:
                    percentage = ionCount / s_InitialCAPMSAIonCount * 100;
                    break;
            }

            return percentage;
        }

        /// <summary>
        /// True if either the preflight-simulated mode or the live mode symbol is 1; PreflightData
        /// must already exist.
        /// </summary>
        private bool IsModeOn => PreflightData.Mode == 1 || Mode == 1;

        /// <summary>
        /// An analytical generator accepts only types in the analytical table, and a capillary
        /// generator only types in the capillary table.
        /// </summary>
        internal static bool IsValidEgc(EluentGenerator eg)
        {
            return eg.AnalyticalEg && CommonConstantsV2.AnalyticalCartridges.ContainsKey((Cartridge)(int)eg.CartridgeType)
                || !eg.AnalyticalEg && CommonConstantsV2.CapillaryCartridges.ContainsKey((Cartridge)(int)eg.CartridgeType);
        }

        /// <summary>
        /// Returns factor / flowRate, truncated down to a multiple of 1 / factor and capped at
        /// factor, after the factor is divided by the number of combined generators. Example with
        /// factor 100 and flow 3: 100 / 3 * 100 = 3333.3, truncated to 3333, then divided by 100
        /// gives 33.33. With Combined_2 the factor becomes 50, so flow 1 gives min(50, 2500 / 50) =
        /// 50.
        /// </summary>
        private float CalculateConcentrationMaximum(float flowRate, float factor)
        {
            // Zero flow, compared at the pump's flow precision, allows no concentration at all.
            if (flowRate.Compare(0, PumpFlowPortUserHelper.FlowPrecision) == 0)
            {
                return 0f;
            }

            var numberOfConnectedEgs = this.EgOperation == EgOperation.Combined_2 ? 2 : this.EgOperation == EgOperation.Combined_3 ? 3 : 1;
            factor /= numberOfConnectedEgs;

            // The cast to long does the truncation, and the final division by factor turns the
            // result back into concentration units.
            var roundedFlowRate = (long)((factor / flowRate) * factor) / factor;
            return Math.Min(factor, roundedFlowRate);
        }

        /// <summary>
        /// Picks the factor per cartridge family: 100 for KOH, MSA and NaOH, 15 for CO3, 80 for
        /// LiOH and 10 for pH modifier. Any other type, including 0, yields 0.
        /// </summary>
        internal float GetMaximumConcentration(float flowRate)
        {
            float maximumConcentration = 0;
            switch (m_CartridgeType)
            {
                case Cartridge.KOH:
                case Cartridge.MSA:
                case Cartridge.NaOH:
                case Cartridge.KOH_500:
                case Cartridge.MSA_500:
                case Cartridge.NaOH_500:
                    maximumConcentration = CalculateConcentrationMaximum(flowRate, 100);
                    break;
                case Cartridge.CO3:
                case Cartridge.CO3_500:
                    maximumConcentration = CalculateConcentrationMaximum(flowRate, 15);
                    break;
                case Cartridge.LiOH:
                case Cartridge.LiOH_500:
                    maximumConcentration = CalculateConcentrationMaximum(flowRate, 80);
                    break;
                case Cartridge.pHModifier:
                case Cartridge.pHModifier_500:
                    maximumConcentration = CalculateConcentrationMaximum(flowRate, 10);
                    break;
                // Capillary cartridges divide 200, split across combined generators, by flow × 100
                // and cap the result at 200; for example, flow 0.02 alone gives 200 / 2 = 100.
                // Zero flow gives float infinity, which the cap turns into 200, whereas the
                // analytical branch returns 0.
                case Cartridge.CapillaryKOH:
                case Cartridge.CapillaryMSA:
                    var numberOfConnectedEgs = this.EgOperation == EgOperation.Combined_2 ? 2 :  this.EgOperation == EgOperation.Combined_3 ? 3 : 1;
                    var factor = s_MaxCapillaryConcentration / numberOfConnectedEgs;
                    var capillaryEgRatio = factor / (flowRate * 100);
                    maximumConcentration = Math.Min(s_MaxCapillaryConcentration, capillaryEgRatio);
                    break;
            }

            return maximumConcentration;
        }

        /// <summary>
        /// At the start of a sample run with a valid, non-EPM cartridge, reports the days left and
        /// the remaining lifetime. The lifetime counts as expired for a capillary cartridge that is
        /// activated, set above zero concentration with mode on, and past its day count, or for any
        /// cartridge with less than 0.1 % left.
        /// </summary>
        private void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            if (args.RunContext.IsSample && string.IsNullOrEmpty(CheckValidEgc()) && !IsEpmEgc(CartridgeType))
            {
                bool concentationIsNonZero = (ActivationDate != 0 && ConcentrationProperty.Value > 0 && Mode == 1);
                var remainingPercentage = m_RemainingPercentageProperty.Value.GetValueOrDefault();
                // Capillary cartridges count days from the activation date and remaining
                // percentage; analytical ones count from the serial number.
                int remainingDays = CapillaryEgc
                    ? ActivationDate.GetCapillaryEGCRemainingDays(remainingPercentage)
                    : m_CartridgeNumberProperty.Value.GetAnalyticalEGCRemainingDays();
                bool eluentGenerateLifetimeExpired = (concentationIsNonZero && CapillaryEgc && remainingDays < 0) || (remainingPercentage < 0.1);

                // A run that finds the lifetime not expired rearms the two-step expired handling
                // below.
                if (!eluentGenerateLifetimeExpired)
                {
                    m_WarnExpiredCartridge = false;
                }

                // 0 to 30 days left gives a days-left message. A negative count without an expired
                // lifetime gives an expiration warning instead.
                if (remainingDays <= 30 && remainingDays >= 0)
                {
                    string expiredDays = string.Format(CultureInfo.CurrentCulture, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGCartridgeDaysLeftWarningFormat, remainingDays);
                    m_Device.AuditMessage(AuditLevel.Message, expiredDays);
                }
                else if (remainingDays < 0 && !eluentGenerateLifetimeExpired)
                {
                    m_Device.AuditMessage(AuditLevel.Message, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGCartridgeExpirationWarning);
                }

                // 0.1 to 10 % warns with the value. The first run found expired only logs a
                // message and sets m_WarnExpiredCartridge, and the next expired run logs the
                // batch-abort error; for example, 0.05 % on two runs gives a message, then an
                // error. A capillary cartridge expired by days but still holding 0.1 to 10 % takes
                // only this first branch.
                if (remainingPercentage <= 10 && remainingPercentage >= 0.1)
                {
                    string eluentGenerateLifetime = string.Format(CultureInfo.CurrentCulture, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGRemainingEluGenLifeTimeWarningFormat, remainingPercentage);
                    m_Device.AuditMessage(AuditLevel.Message, eluentGenerateLifetime);
                }
                else if (eluentGenerateLifetimeExpired && !m_WarnExpiredCartridge)
                {
                    m_Device.AuditMessage(AuditLevel.Message, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGRemainingEluGenLifeTimeExpiredWarning);
                    m_WarnExpiredCartridge = true;
                }
                else if (eluentGenerateLifetimeExpired && m_WarnExpiredCartridge)
                {
                    m_Device.AuditMessage(AuditLevel.Error, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGCartridgeExpirationBatchAbort);
                }
            }
        }

        /// <summary>
        /// Starts a fresh preflight record that snapshots the current concentration and live mode,
        /// clears the per-run flags and arms the flow-required warning.
        /// </summary>
        private void OnPreflightBegin(PreflightEventArgs args)
        {
            PreflightData = new Preflight(ConcentrationProperty.Value);
            m_DoFlowRequiredMessage = true;
            // A new Preflight has no FlowHandler, so one is always created here.
            if (PreflightData.FlowHandler == null)
            {
                PreflightData.FlowHandler = new FlowHandlerPreflightData(1);
            }
            PreflightData.FlowHandler.bCurveSetInThisTimestamp = false;
            PreflightData.FlowHandler.bAtLeastOneSolventSetAtThisTimeStep = false;
            PreflightData.FlowHandler.bCurveSetInThisPGM = false;
            PreflightData.FlowHandler.bTimestampWithoutCurveSetting = false;
            PreflightData.Mode = (int)Mode;
            // Null means no concentration command yet in this preflight; ConcentrationValue then
            // falls back to the snapshot.
            PreflightData.Concentration = null;
            PreflightData.LastLoggedTime = null;
        }

        /// <summary>
        /// In non-manual programs, warns when the curve was set in some timestep but another
        /// timestep ramped the concentration without a curve. It then reports an invalid or
        /// disconnected generator as an error, but only if the program commanded this device and
        /// the concentration is not exactly zero; a null concentration also passes that test.
        /// </summary>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            if (!args.RunContext.IsManual && PreflightData.FlowHandler != null
                && PreflightData.FlowHandler.bCurveSetInThisPGM
                && PreflightData.FlowHandler.bTimestampWithoutCurveSetting)
            {
                m_Device.AuditMessage(AuditLevel.Warning,
                    Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.CurveAllOrNever);
            }

            var message = CheckValidEgc();
            if (!string.IsNullOrEmpty(message) && PreflightData.HasCommand && PreflightData.Concentration != 0)
            {
                m_Device.AuditMessage(AuditLevel.Error, message);
            }

            m_DoFlowRequiredMessage = false;
        }

        /// <summary>
        /// Records the simulated mode and warns when the program turns the generator on while
        /// preflight sees the pump as off.
        /// </summary>
        private void OnPreflightModeSetProperty(SetPropertyEventArgs args)
        {
            PreflightData.HasCommand = true;
            short mode;
            if (args.TryConvertToValue(out mode))
            {
                PreflightData.Mode = mode;
                if (!CommonV2.DriverHelper.PreflightPumpOn(args.RunContext) && PreflightData.Mode == 1)
                {
                    m_Device.AuditMessage(AuditLevel.Warning, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGCannotBeTurnedOnIfZeroFlowRateOrPumpOffOrPriming);
                }
            }
        }

        /// <summary>
        /// Only ramps mark a solvent set for this timestep, which feeds the curve all-or-never
        /// check; the ramp's start value becomes the preflight concentration.
        /// </summary>
        private void OnPreflightConcentrationSetRamp(SetRampEventArgs args)
        {
            PreflightData.HasCommand = true;
            PreflightData.FlowHandler.bAtLeastOneSolventSetAtThisTimeStep = true;
            PreflightSetConcentration(((SetDoubleRampEventArgs)args).StartValue, args.RetentionTime);
        }

        /// <summary>
        /// The retention time is kept so PreflightImTotalConcentration logs at most once per time.
        /// </summary>
        private void PreflightSetConcentration(double? concentration, RetentionTime retentionTime)
        {
            PreflightData.Concentration = concentration;
            PreflightData.ConcentrationRetention = retentionTime;
            SetPreflightMode();
        }

        /// <summary>
        /// Derives the simulated mode from the concentration: above 0 means On, and zero or null
        /// means Off.
        /// </summary>
        private void SetPreflightMode()
        {
            // Preflight is a class, so assigning through this alias changes PreflightData itself.
            var pfIsocraticConcentration = PreflightData;
            pfIsocraticConcentration.Mode = PreflightData.Concentration > 0 ? CommonConstants.On : CommonConstants.Off;
        }

        /// <summary>
        /// Isocratic sets record the concentration but do not mark a solvent set for the curve
        /// check.
        /// </summary>
        private void OnPreflightConcentrationSetProperty(SetPropertyEventArgs args)
        {
            PreflightData.HasCommand = true;
            double concentration;
            if (args.TryConvertToValue(out concentration))
            {
                PreflightSetConcentration(concentration, args.RetentionTime);
            }
        }

        /// <summary>
        /// Runs at each preflight timestep end. When the shared parameters are present and this
        /// device was commanded, it checks the combined K2CO3 total, then either warns once that
        /// flow is required or checks the concentration against the flow-dependent maximum. Finally
        /// it closes out the curve bookkeeping for the timestep.
        /// </summary>
        private void OnPreflightSync(PreflightEventArgs args)
        {
            var sharedParameters = args.RunContext.CustomData as PreflightSharedParametersV2;
            if (sharedParameters != null && PreflightData.HasCommand)
            {
                // A null concentration counts as zero.
                bool concentrationIsZero = PreflightData.Concentration.GetValueOrDefault() == 0;
                double? flow = sharedParameters.Flow;
                PreflightImTotalConcentration(args, flow);
                if (m_DoFlowRequiredMessage && !args.RunContext.IsManual && !concentrationIsZero && !CommonV2.DriverHelper.PreflightPumpOn(args.RunContext))
                {
                    m_Device.AuditMessage(AuditLevel.Warning, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGFlowRequired);
                    m_DoFlowRequiredMessage = false;
                }
                else if (flow.HasValue && !concentrationIsZero)
                {
                    float maximumConcentration = GetMaximumConcentration((float)flow.Value);
                    // Cartridge type 0 skips the range check, and a small two-digit tolerance lets
                    // values that match after rounding pass.
                    if (CartridgeType != 0 && PreflightData.Concentration.HasValue
                        && (float)PreflightData.Concentration.Value > maximumConcentration + SharedHelper.GetEpsilonFromDigits(s_ConcentrationPrecision))
                    {
                        m_Device.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGConcentrationRange, flow.Value, m_PumpFlowUnit, PreflightData.Concentration, maximumConcentration, ConcentrationProperty.DataType.Unit));
                    }
                }
            }

            // A timestep that ramped the concentration but set no curve is remembered for
            // OnPreflightEnd; the per-timestep flags are then cleared for the next step.
            if (PreflightData.FlowHandler.bAtLeastOneSolventSetAtThisTimeStep && !PreflightData.FlowHandler.bCurveSetInThisTimestamp)
            {
                PreflightData.FlowHandler.bTimestampWithoutCurveSetting = true;
            }
            PreflightData.FlowHandler.bCurveSetInThisTimestamp = false;
            PreflightData.FlowHandler.bAtLeastOneSolventSetAtThisTimeStep = false;
        }

        /// <summary>
        /// In combined K2CO3 operation, for non-manual runs only, reports when this generator's
        /// concentration plus the EPM preflight concentration exceeds the maximum for the flow; for
        /// example, 10 + 8 against a maximum of 15 is logged. LastLoggedTime stops the same
        /// retention time from being logged twice.
        /// </summary>
        private void PreflightImTotalConcentration(PreflightEventArgs args, double? flow)
        {
            double? epmConcentration = EgsManager.EpmPreflightConcentration;
            if (IsCombinedK2CO3 && flow.HasValue && PreflightData.Concentration.HasValue && epmConcentration.HasValue
                && PreflightData.ConcentrationRetention != null
                && PreflightData.LastLoggedTime != PreflightData.ConcentrationRetention
                && !args.RunContext.IsManual)
            {
                float maximumConcentration = GetMaximumConcentration((float)flow.Value);
                if (PreflightData.Concentration.Value + epmConcentration.Value > maximumConcentration)
                {
                    m_Device.AuditMessage(AuditLevel.Message, string.Format(CultureInfo.CurrentCulture, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.TotalConcentrationOutOfRange, PreflightData.ConcentrationRetention.Minutes, PreflightData.Concentration.Value, epmConcentration.Value, maximumConcentration, flow.Value));
                    PreflightData.LastLoggedTime = PreflightData.ConcentrationRetention;
                }
            }
        }

        /// <summary>
        /// Marks the curve as set in both the program and this timestep, for the all-or-never
        /// check.
        /// </summary>
        private void OnPreflightSetCurveRamp(SetRampEventArgs args)
        {
            PreflightData.HasCommand = true;
            PreflightData.FlowHandler.bCurveSetInThisPGM = true;
            PreflightData.FlowHandler.bCurveSetInThisTimestamp = true;
            // At or before time 0 the curve must be 5, and any other value warns; a null start
            // value counts as 0 and also warns.
            if (args.RetentionTime.Minutes <= 0)
            {
                var rampArgs = (SetDoubleRampEventArgs)args;
                if (rampArgs.StartValue.GetValueOrDefault() != 5)
                {
                    m_Device.AuditMessage(AuditLevel.Warning, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.BadCurveAtInitTime);
                }
            }
        }

        private void OnPreflightSetCurveProperty(SetPropertyEventArgs args)
        {
            PreflightData.HasCommand = true;
            PreflightData.FlowHandler.bCurveSetInThisPGM = true;
            PreflightData.FlowHandler.bCurveSetInThisTimestamp = true;
            if (args.RetentionTime.Minutes <= 0)
            {
                // A null new value compares unequal to 5 and therefore also warns.
                var intArgs = (SetIntPropertyEventArgs)args;
                if (intArgs.NewValue != 5)
                {
                    m_Device.AuditMessage(AuditLevel.Warning, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.BadCurveAtInitTime);
                }
            }
        }

        /// <summary>
        /// False until the first preflight begins.
        /// </summary>
        public bool HasCommand => PreflightData != null && PreflightData.HasCommand;

        internal Preflight PreflightData { get; set; }

        /// <summary>
        /// Per-preflight state: the simulated mode and concentration, the retention time of the
        /// last concentration command, the last time a total-concentration message was logged, and
        /// the curve bookkeeping.
        /// </summary>
        internal class Preflight
        {
            private readonly double? m_ConcentrationSymbolValue;

            internal bool HasCommand { get; set; }
            internal FlowHandlerPreflightData FlowHandler;
            internal int? Mode;
            internal double? Concentration;
            internal RetentionTime ConcentrationRetention;
            internal RetentionTime LastLoggedTime;

            /// <summary>
            /// The commanded concentration if there is one, otherwise the value the symbol had when
            /// the preflight began.
            /// </summary>
            internal double? ConcentrationValue => Concentration ?? m_ConcentrationSymbolValue;

            public Preflight(double? concentration)
            {
                m_ConcentrationSymbolValue = concentration;
            }
        }

        /// <summary>
        /// Set by inject or sample-start broadcasts and cleared at sample end; while true,
        /// SendK2CO3AdjustedConcentration does nothing.
        /// </summary>
        internal bool RunningSample { get; private set; }
        
        private bool IsCombinedK2CO3 => this.EgOperation == EgOperation.Combined_K2CO3;
        private bool IsCombinedEpm => this.EgOperation == EgOperation.Combined_Epm;
        /// <summary>
        /// Last mode the driver requested or recorded, kept apart from the mode symbol that status
        /// updates.
        /// </summary>
        internal short SetMode { get; set; }
        /// <summary>
        /// Coordinator for combined operation. It must be assigned before the CartridgeType or
        /// UnadjustedConcentration setters run, since both call it unconditionally.
        /// </summary>
        internal IEgsManager EgsManager { get; set; }
        internal EgOperation EgOperation { get; set; }
        internal ICS4500Config.Connector Connector { get; set; }
        /// <summary>
        /// Selects analytical or capillary behaviour: the concentration range, the valid cartridge
        /// table, the invalid-cartridge message and whether activation dates are written.
        /// </summary>
        public bool AnalyticalEg { get; set; }
        private IDoubleProperty ActivationDateProperty { get; set; }

        /// <summary>
        /// The GetStatus attributes bind this property to one of three firmware IDs. Setting it
        /// also mirrors the value into the activation-date symbol when that symbol exists.
        /// </summary>
        [GetStatus(Commands.s_Egc2ActivationDateId, "2C EG cartridge activation date", typeof(uint))]
        [GetStatus(Commands.s_Egc3ActivationDateId, "EG3 cartridge activation date", typeof(uint))]
        [GetStatus(Commands.s_Egc1ActivationDateId, "3C EG cartridge activation date", typeof(uint))]
        public uint ActivationDate
        {
            get
            {
                return m_ActivationDate;
            }
            set
            {
                m_ActivationDate = value;
                if (ActivationDateProperty != null)
                {
                    ActivationDateProperty.Update(value);
                }
            }
        }

        /// <summary>
        /// The symbol itself is the status target; the attributes declare a 32-character string.
        /// </summary>
        [GetStatus(Commands.s_Egc3ExpirationDateId, "EG3 cartridge expiration date", 32)]
        [GetStatus(Commands.s_Egc2ExpirationDateId, "EG2 cartridge expiration date", 32)]
        [GetStatus(Commands.s_Egc1ExpirationDateId, "3C EG cartridge expiration date", 32)]
        public IStringProperty ExpirationDateProperty { get; set; }

        /// <summary>
        /// A reported 0 resets CartridgeType to 0. That runs the full cartridge-type setter: the
        /// connection callback gets false, the type name is cleared and the serial number shows not
        /// applicable.
        /// </summary>
        [GetStatus(Commands.s_Egc1OptionId, "EG1 option", typeof(short))]
        [GetStatus(Commands.s_Egc2OptionId, "2C EG option", typeof(short))]
        [GetStatus(Commands.s_Egc3OptionId, "EG3 option", typeof(short))]
        internal short OptionInstalled
        {
            get
            {
                return m_OptionInstalled;
            }
            set
            {
                m_OptionInstalled = value;
                if (value == 0)
                {
                    CartridgeType = 0;
                }
            }
        }

        /// <summary>
        /// Setter order matters. It reports the connection, stores the type and updates the display
        /// name from the analytical or capillary table (empty for 0, the invalid text otherwise).
        /// It then recomputes the expiration date, lets EgsManager re-evaluate the combined
        /// operation and checks for a low-pressure cartridge.
        /// </summary>
        [GetStatus(Commands.s_Egc1TypeId, "3C EG cartridge type", typeof(short))]
        [GetStatus(Commands.s_Egc3TypeId, "EG3 cartridge type", typeof(short))]
        [GetStatus(Commands.s_Egc2TypeId, "2C EG cartridge type", typeof(short))]
        internal short CartridgeType
        {
            get
            {
                return (short)m_CartridgeType;
            }
            set
            {
                if (m_UpdateCartridgeConnection != null)
                {
                    // For example, 255 reports no cartridge, just as 0 does.
                    m_UpdateCartridgeConnection(value < 255 && value > 0);
                }
                m_CartridgeType = (Cartridge)value;
                if (CommonConstantsV2.AnalyticalCartridges.ContainsKey((Cartridge)(int)value))
                {
                    m_CartridgeTypeProperty.Update(CommonConstantsV2.AnalyticalCartridges[(Cartridge)(int)value]);
                }
                else if (CommonConstantsV2.CapillaryCartridges.ContainsKey((Cartridge)(int)value))
                {
                    m_CartridgeTypeProperty.Update(CommonConstantsV2.CapillaryCartridges[(Cartridge)(int)value]);
                }
                else
                {
                    var clear = value == 0;
                    m_CartridgeTypeProperty.Update(clear ? string.Empty : Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Resources.Invalid);
                    if (clear)
                    {
                        m_CartridgeNumberProperty.Update(Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.NotApplicable);
                    }
                }

                SetExpirationDate();
                EgsManager.UpdateEgsOperation();
                CheckToAdjustPressure();
            }
        }

        /// <summary>
        /// The setter converts the count to the remaining percentage first, so the capillary
        /// expiration date computed next uses the new percentage.
        /// </summary>
        [GetStatus(Commands.s_Egc1IonCountId, "3C EG ion count", typeof(uint))]
        [GetStatus(Commands.s_Egc2IonCountId, "2C EG ion count", typeof(uint))]
        [GetStatus(Commands.s_Egc3IonCountId, "EG3 ion count", typeof(uint))]
        internal uint IonCount
        {
            get
            {
                return (uint)(m_IonCountProperty.Value ?? 0);
            }
            set
            {
                var percentageRemain = GetIonCountPercentage(value);
                m_RemainingPercentageProperty.Update(percentageRemain);
                m_IonCountProperty.Update((int)value);
                SetExpirationDate();
            }
        }

        [GetStatus(Commands.s_Egc3VoltageId, "EG3 voltage", typeof(float))]
        [GetStatus(Commands.s_Egc1VoltageId, "3C EG voltage", typeof(float))]
        [GetStatus(Commands.s_Egc2VoltageId, "2C EG voltage", typeof(float))]
        internal float Voltage
        {
            get
            {
                return (float)(m_VoltageProperty.Value ?? 0);
            }
            set
            {
                m_VoltageProperty.Update(value);
            }
        }

        [GetStatus(Commands.s_Egc3CurrentId, "EG3 current", typeof(float))]
        [GetStatus(Commands.s_Egc2CurrentId, "2C EG current", typeof(float))]
        [GetStatus(Commands.s_Egc1CurrentId, "3C EG current", typeof(float))]
        internal float Current
        {
            get
            {
                return (float)(m_CurrentProperty.Value ?? 0);
            }
            set
            {
                m_CurrentProperty.Update(value);
            }
        }

        /// <summary>
        /// A status reply writes both the mode symbol and SetMode.
        /// </summary>
        [GetStatus(Commands.s_Egc3ModeId, "EG3 mode", typeof(short))]
        [GetStatus(Commands.s_Egc1ModeId, "3C EG mode", typeof(short))]
        [GetStatus(Commands.s_Egc2ModeId, "2C EG mode", typeof(short))]
        internal short Mode
        {
            get
            {
                return (short)(m_ModeProperty.Value ?? 0);
            }
            set
            {
                m_ModeProperty.Update(value);
                SetMode = value;
            }
        }

        /// <summary>
        /// Relies on enum ordering: types from CapillaryMSA up to, but not including,
        /// pHModifier_EPM count as capillary.
        /// </summary>
        private bool CapillaryEgc
        {
            get
            {
                return m_CartridgeType >= Cartridge.CapillaryMSA && m_CartridgeType < Cartridge.pHModifier_EPM;
            }
        }
        #region Pump subscriber methods
        /// <summary>
        /// Uses the pump's current flow rate.
        /// </summary>
        internal float GetMaximumConcentration()
        {
            return this.GetMaximumConcentration(m_PumpFlow.FlowRate);
        }

        private void OnBroadcast(BroadcastEventArgs args)
        {
            switch (args.Broadcast)
            {
                case Broadcast.Inject:
                case Broadcast.SampleStart:
                    RunningSample = true;
                    break;
                case Broadcast.SampleEnd:
                    RunningSample = false;
                    break;
            }
        }

        /// <summary>
        /// Deferred sends from run-time sets go out here, once per sync, and then the flag clears.
        /// </summary>
        private void OnSync(RuntimeEventArgs args)
        {
            if (m_ConcentrationUpdate)
            {
                SetConcentrationToModule();
                m_ConcentrationUpdate = false;
            }
        }

        /// <summary>
        /// Ramp start and end, the duration in minutes and curve 5 go into m_GradientData, which is
        /// then clamped to the flow maximum and shared with the combined partner. The send waits
        /// for OnSync, and a missing start or end becomes 0.
        /// </summary>
        private void OnConcentrationSetRamp(SetRampEventArgs args)
        {
            var arg = args as SetDoubleRampEventArgs;
            m_GradientData.StartConcentration = (float)arg.StartValue.GetValueOrDefault();
            m_GradientData.EndConcentration = (float)arg.EndValue.GetValueOrDefault();
            m_GradientData.Duration = (float)args.Duration.Minutes;
            // Resets the curve to 5, so only a curve ramp handled after this one and before OnSync
            // gets sent.
            m_GradientData.Curve = 5;
            m_ConcentrationUpdate = true;
            UpdateEpmK2CO3Data(m_GradientData);
        }

        /// <summary>
        /// Only the ramp's end value is used: it updates the curve symbol and the pending gradient
        /// and marks a send for OnSync.
        /// </summary>
        private void OnCurveSetRamp(SetRampEventArgs args)
        {
            var arg = args as SetDoubleRampEventArgs;
            // Convert.ToInt32 rounds a double to the nearest integer, with ties to even (4.5 gives
            // 4), and a null boxed value gives 0.
            var endValue = Convert.ToInt32(arg.EndValue);
            m_CurveProperty.Update(endValue);
            m_GradientData.Curve = (ushort)endValue;
            m_ConcentrationUpdate = true;
        }

        /// <summary>
        /// With the pump on, the new mode is sent, and a switch on with a positive concentration
        /// also sets the activation date if it is still 0. With the pump off, turning on is refused
        /// with a warning while turning off is still sent, and SetMode ends up Off either way. In
        /// combined EPM operation the K2CO3 partner then recalculates.
        /// </summary>
        private void OnSetModeProperty(SetPropertyEventArgs args)
        {
            short newMode;
            args.TryConvertToValue(out newMode);
            if (CommonV2.DriverHelper.IsPumpOn(m_PumpFlow))
            {
                Communication.AddCommand(m_CommandDictionary[CommandKey.EgcMode], newMode);
                if (IsSetModeOn(args))
                {
                    CheckToSetActivationDate();
                }

                SetMode = newMode;
            }
            else
            {
                if (newMode == 1)
                {
                    m_Device.AuditMessage(AuditLevel.Warning, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGCannotBeTurnedOnIfZeroFlowRateOrPumpOffOrPriming);
                }
                else
                {
                    Communication.AddCommand(m_CommandDictionary[CommandKey.EgcMode], newMode);
                }

                SetMode = CommonConstants.Off;
            }

            if (IsCombinedEpm)
            {
                EgsManager.SendK2CO3AdjustedConcentrationFromEpm();
            }
        }

        /// <summary>
        /// Stores the value, then treats it as an isocratic gradient: start and end equal, duration
        /// 0 and curve 5.
        /// </summary>
        private void OnSetConcentrationProperty(SetPropertyEventArgs args)
        {
            OnSetSimpleProperty(args);
            float concentration;
            if (args.TryConvertToValue(out concentration))
            {
                SetIsocraticConcentration(args, concentration, concentration, 0, (ushort)5);
            }
        }

        /// <summary>
        /// Fills m_GradientData, clamps it to the maximum for the given flow (or the pump's flow
        /// when flow is null) and updates the combined data. Null args or a manual context send at
        /// once, while a run context waits for OnSync.
        /// </summary>
        private void SetIsocraticConcentration(SetPropertyEventArgs args, float start, float end, float duration, ushort curve, float? flow = null)
        {
            m_GradientData.StartConcentration = start;
            m_GradientData.EndConcentration = end;
            m_GradientData.Duration = duration;
            m_GradientData.Curve = curve;
            UpdateEpmK2CO3Data(m_GradientData, flow);
            if (args == null || args.RunContext.IsManual)
            {
                SetConcentrationToModule();
            }
            else
            {
                m_ConcentrationUpdate = true;
            }
        }

        /// <summary>
        /// Send sequence: adjust for the EPM when this is the K2CO3 partner, flag mode on for a
        /// combined EPM with a nonzero end, send the gradient, then send the K2CO3 unadjusted value
        /// and the EPM-driven adjustment. If either concentration is positive, mode on is sent only
        /// with flow above 0 and the pump on; otherwise a warning is logged.
        /// </summary>
        private void SetConcentrationToModule()
        {
            HandleCombinedK2CO3();
            HandleCombinedEpm();
            SendConcentration();
            SendK2CO3UnadjustedConcentration();
            SendK2CO3AdjustedConcentrationFromEpm();
            if (m_GradientData.StartConcentration > 0 || m_GradientData.EndConcentration > 0)
            {
                if (m_PumpFlow.FlowRate > 0 && m_PumpFlow.PumpMode == PumpMode.On)
                {
                    Communication.AddCommand(m_CommandDictionary[CommandKey.EgcMode].Setter(), 1);
                    CheckToSetActivationDate();
                }
                else
                {
                    m_Device.AuditMessage(AuditLevel.Warning, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGCannotBeTurnedOnIfZeroFlowRateOrPumpOffOrPriming);
                }
            }
        }

        /// <summary>
        /// EgsManager decides whether the K2CO3 gradient is adjusted for the EPM; if it is, the
        /// gradient is clamped to the flow maximum again.
        /// </summary>
        private void HandleCombinedK2CO3()
        {
            if (IsCombinedK2CO3 && EgsManager.IsCombinedEpmOn)
            {
                EgsManager.EpmK2CO3Data.K2CO3Adjusted = EgsManager.AdjustK2CO3GradientDataFromEpm(m_GradientData);
                if (EgsManager.EpmK2CO3Data.K2CO3Adjusted)
                {
                    AdjustGradientDataBasedOnFlow(m_GradientData);
                }
            }
        }

        /// <summary>
        /// Only SetMode changes here; no mode command is sent.
        /// </summary>
        private void HandleCombinedEpm()
        {
            if (IsCombinedEpm && m_GradientData.EndConcentration.Compare(0, s_ConcentrationPrecision) != 0)
            {
                SetMode = CommonConstants.On;
            }
        }

        private void SendK2CO3AdjustedConcentrationFromEpm()
        {
            if (IsCombinedEpm)
            {
                EgsManager.SendK2CO3AdjustedConcentrationFromEpm();
            }
        }

        /// <summary>
        /// Recomputes the combined data from the current gradient. For K2CO3 it then replaces the
        /// unadjusted end just written with the last status-reported unadjusted concentration.
        /// </summary>
        internal void UpdateEpmK2CO3Data()
        {
            UpdateEpmK2CO3Data(m_GradientData);
            if (IsCombinedK2CO3)
            {
                EgsManager.EpmK2CO3Data.K2CO3UnadjustedEnd = UnadjustedConcentration;
            }
        }

        /// <summary>
        /// Clamps first, then publishes either the K2CO3 unadjusted end or the EPM start and end,
        /// depending on the operation; a null flow uses the pump's flow.
        /// </summary>
        internal void UpdateEpmK2CO3Data(GradientData gradientData, float? flow = null)
        {
            AdjustGradientDataBasedOnFlow(gradientData, flow);
            UpdateK2CO3Data(gradientData);
            UpdateEpmData(gradientData);
        }

        /// <summary>
        /// Caps start and end at the maximum for the flow and logs a message when either changes at
        /// two decimals. Example: KOH at flow 2 has maximum 50, so a 60 to 80 gradient becomes 50
        /// to 50 and is reported. Duration and curve are left untouched.
        /// </summary>
        private void AdjustGradientDataBasedOnFlow(GradientData gradientData, float? flow = null)
        {
            var flowToBeUsed = !flow.HasValue ? m_PumpFlow.FlowRate : flow.Value;
            var maximumConcentration = GetMaximumConcentration(flowToBeUsed);
            // A copy is taken before clamping so the comparison sees the requested values.
            GradientData originalGradientData = new GradientData(gradientData);
            gradientData.StartConcentration = Math.Min(maximumConcentration, gradientData.StartConcentration);
            gradientData.EndConcentration = Math.Min(maximumConcentration, gradientData.EndConcentration);
            if (originalGradientData.StartConcentration.Compare(gradientData.StartConcentration, s_ConcentrationPrecision) != 0
                || originalGradientData.EndConcentration.Compare(gradientData.EndConcentration, s_ConcentrationPrecision) != 0)
            {
                // The flow is converted from milliliters to the pump's unit for the message.
                var flowUnderCurrentUnit = SharedHelper.ConvertFlowFromMilliLiter(m_PumpFlow.FlowRateUnitType, flowToBeUsed);
                var messageFormat = CommonResources.GetResource<string>(ResourcesType.Resources, CommonConstants.AdjustConcentrationBasedOnFlow);
                m_Device.AuditMessage(AuditLevel.Message, string.Format(CultureInfo.CurrentCulture, messageFormat, flowUnderCurrentUnit, m_PumpFlowUnit, gradientData.StartConcentration, gradientData.EndConcentration, ConcentrationProperty.DataType.Unit));
            }
        }

        internal void UpdateK2CO3Data(GradientData gradientData)
        {
            if (IsCombinedK2CO3)
            {
                EgsManager.EpmK2CO3Data.K2CO3UnadjustedEnd = gradientData.EndConcentration;
            }
        }

        internal void UpdateEpmData(GradientData gradientData)
        {
            if (IsCombinedEpm)
            {
                EgsManager.EpmK2CO3Data.EpmStart = gradientData.StartConcentration;
                EgsManager.EpmK2CO3Data.EpmEnd = gradientData.EndConcentration;
            }
        }

        /// <summary>
        /// Queues the whole gradient and shows its end value as the current set point.
        /// </summary>
        private void SendConcentration()
        {
            Communication.AddCommand(m_CommandDictionary[CommandKey.EgcGradientConc], m_GradientData);
            ConcentrationProperty.Update(m_GradientData.EndConcentration);
            m_Device.DebugLog("EG SetConcentrationToModule: ({0}-{1})", m_GradientData.StartConcentration, m_GradientData.EndConcentration);
        }

        private void SendK2CO3UnadjustedConcentration()
        {
            if (IsCombinedK2CO3)
            {
                Communication.AddCommand(m_CommandDictionary[CommandKey.EgcUnadjustedConc], EgsManager.EpmK2CO3Data.K2CO3UnadjustedEnd);
                m_Device.DebugLog("EG SendK2CO3UnadjustedConcentration: {0}", EgsManager.EpmK2CO3Data.K2CO3UnadjustedEnd);
            }
        }

        /// <summary>
        /// Acts only for the K2CO3 partner, outside a sample, with a nonzero unadjusted end. The
        /// new end is the displayed concentration plus the EPM end while the EPM is on, otherwise
        /// the unadjusted end; it is clamped, marked adjusted and sent together with the unadjusted
        /// value, while the start is left as it was.
        /// </summary>
        internal void SendK2CO3AdjustedConcentration()
        {
            if (IsCombinedK2CO3 && !RunningSample && EgsManager.EpmK2CO3Data.K2CO3UnadjustedEnd.Compare(0, s_ConcentrationPrecision) != 0)
            {
                m_GradientData.EndConcentration = EgsManager.IsCombinedEpmOn ? (float)ConcentrationProperty.Value.GetValueOrDefault() + EgsManager.EpmK2CO3Data.EpmEnd : EgsManager.EpmK2CO3Data.K2CO3UnadjustedEnd;
                AdjustGradientDataBasedOnFlow(m_GradientData);
                EgsManager.EpmK2CO3Data.K2CO3Adjusted = true;
                SendConcentration();
                m_Device.DebugLog("EG SendK2CO3AdjustedConcentration: RunningSample = {0}", RunningSample);
                SendK2CO3UnadjustedConcentration();
            }
        }

        /// <summary>
        /// Capillary generators only: the first time the mode goes on, today's date is stored and
        /// sent. A nonzero date is never overwritten here.
        /// </summary>
        private void CheckToSetActivationDate()
        {
            if (ActivationDate == 0 && !AnalyticalEg)
            {
                ActivationDate = DateTimeHelper.GetOneWiredTodayDate();
                Communication.AddCommand(m_CommandDictionary[CommandKey.EgcActivationDate], ActivationDate);
            }
        }

        /// <summary>
        /// True only for an int set to On while the set point is above 0; any other argument type
        /// or a null value gives false.
        /// </summary>
        private bool IsSetModeOn(SetPropertyEventArgs args)
        {
            var setIntProperty = args as SetIntPropertyEventArgs;
            if (setIntProperty != null && setIntProperty.NewValue != null)
            {
                return setIntProperty.NewValue.Value == CommonConstants.On
                    && ConcentrationProperty.Value.GetValueOrDefault() > 0;
            }

            return false;
        }

        /// <summary>
        /// EgsManager returns the upper pressure limit for the connector and cartridge and says
        /// whether the cartridge is low-pressure; only in that case the event fires with the limit
        /// and the message.
        /// </summary>
        private void CheckToAdjustPressure()
        {
            bool isLowPressure;
            var upperLimit = EgsManager.GetPressureUpperLimit(Connector, m_CartridgeType, out isLowPressure);
            if (isLowPressure)
            {
                AdjustPressure(upperLimit, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.LowPressureEGCInstalled);
            }
        }

        private void OnSetSimpleProperty(SetPropertyEventArgs args)
        {
            CommonV2.DriverHelper.SimplyUpdatePropertyV2(args);
        }

        /// <summary>
        /// Flow at or below 0 switches an active generator off. Positive flow re-clamps the current
        /// concentration to the new maximum and sends it at once.
        /// </summary>
        private void OnPumpFlowRateChange(float flowRate)
        {
            if (flowRate <= 0)
            {
                if (m_ModeProperty.Value == 1)
                {
                    TurnOffEgcMode();
                }
            }
            else
            {
                CheckToAdjustConcentrationBasedOnFlow(flowRate);
            }
        }

        /// <summary>
        /// Pump mode value 0 or Prime switches an active generator off; any other mode re-clamps
        /// with the pump's current flow.
        /// </summary>
        private void OnPumpModeChange(PumpMode newMode)
        {
            if (newMode == 0 || newMode == PumpMode.Prime)
            {
                if (m_ModeProperty.Value == 1)
                {
                    TurnOffEgcMode();
                }
            }
            else
            {
                CheckToAdjustConcentrationBasedOnFlow(null);
            }
        }

        /// <summary>
        /// Returns empty when the generator is valid. Otherwise it returns the disconnected message
        /// when no option is installed, or the invalid-cartridge message naming the trimmed serial
        /// number or the not-applicable text.
        /// </summary>
        private string CheckValidEgc()
        {
            if (OptionInstalled == 0)
            {
                return Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EgDisconnected;
            }

            if (IsValidEgc(this))
            {
                return string.Empty;
            }

            // The serial number symbol starts as an empty string, so Trim has a value to work on.
            string cartridgeNumber = m_CartridgeNumberProperty.Value.Trim();
            cartridgeNumber = string.IsNullOrEmpty(cartridgeNumber) ? Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.NotApplicable : cartridgeNumber;
            string messageFormat = AnalyticalEg ? Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.InvalidAnalyticalEgc : Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.InvalidCapillaryEgc;
            return string.Format(CultureInfo.CurrentCulture, messageFormat, cartridgeNumber);
        }

        /// <summary>
        /// Uses the set point's current value, which must not be null for the float cast. Null args
        /// mean the result is sent immediately, whatever the run context.
        /// </summary>
        private void CheckToAdjustConcentrationBasedOnFlow(float? flowRate)
        {
            SetIsocraticConcentration(null, (float)ConcentrationProperty.Value, (float)ConcentrationProperty.Value, 0, (ushort)5, flowRate ?? m_PumpFlow.FlowRate);
        }

        /// <summary>
        /// Warns and sends mode 0; the mode symbol itself is not changed here.
        /// </summary>
        private void TurnOffEgcMode()
        {
            m_Device.AuditMessage(AuditLevel.Warning, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Message.EGOffInvalidFlowRate);
            Communication.AddCommand(m_CommandDictionary[CommandKey.EgcMode], (short)0);
        }

        /// <summary>
        /// In combined K2CO3 operation, shows the unadjusted concentration when the display still
        /// holds the sum with the EPM concentration or when that sum exceeds the flow maximum. For
        /// example, unadjusted 10, EPM 8 and a display of 18 makes the display 10.
        /// </summary>
        internal void AdjustConcentrationFromStatusChange(double? epmConcentration)
        {
            if (IsCombinedK2CO3 && epmConcentration != null)
            {
                var re = UnadjustedConcentration + epmConcentration.Value;
                if (ConcentrationProperty.Value == re || GetMaximumConcentration(m_PumpFlow.FlowRate) < re)
                {
                    ConcentrationProperty.Update(UnadjustedConcentration);
                }
            }
        }
        #endregion Pump methods

        #region Status commands

        public override void DoTasksAfterConnect()
        {
            base.DoTasksAfterConnect();
            // Clearing the last sent text makes any non-empty computed expiration differ from it,
            // so it is sent to the newly connected module.
            m_PreviousExpirationDate = string.Empty;
        }

        /// <summary>
        /// Builds status readers from the GetStatus attributes, keeping only those whose command
        /// matches the first command info of a dictionary entry, so only this slot's IDs are
        /// polled. The gradient concentration gets its own reader because its reply is a
        /// GradientData.
        /// </summary>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            var commands = FirmwareCommand.CreateConditionalStatusCommands(this, getStatus => m_CommandDictionary.Values.Any(item => getStatus.FirmwareCommandInfo.Equals(item.CommandInfos.First()))).ToList();
            commands.Add(new FirmwareCommand(m_CommandDictionary[CommandKey.EgcGradientConc].Getter(), x =>
            {
                // A null reply is ignored.
                if (x != null)
                {
                    var gd = GradientData.FromBytes(x);
                    // The reported end is shown as the set point and, when present, as the total.
                    // Start and end are copied into m_GradientData so later sends build on the
                    // module's values.
                    ConcentrationProperty.Update(gd.EndConcentration);
                    // In combined EPM operation, EgsManager re-evaluates the K2CO3 partner's
                    // concentration after this change.
                    if (IsCombinedEpm)
                    {
                        EgsManager.AdjustK2CO3ConcentrationFromStatusChange();
                    }
                    if (m_TotalConcentrationProperty != null)
                    {
                        m_TotalConcentrationProperty.Update(gd.EndConcentration);
                    }
                    m_GradientData.StartConcentration = gd.StartConcentration;
                    m_GradientData.EndConcentration = gd.EndConcentration;
                    UpdateEpmData(gd);
                }
            }));
            return commands;
        }

        [GetStatus(Commands.s_Egc1InstantaneousConcId, "3C EG concentration", typeof(float))]
        [GetStatus(Commands.s_Egc2InstantaneousConcId, "2C EG concentration", typeof(float))]
        [GetStatus(Commands.s_Egc3InstantaneousConcId, "EG3 concentration", typeof(float))]
        internal float InstantaneousConcentration
        {
            get
            {
                return (float)(m_InstantaneousConcentrationProperty.Value ?? 0);
            }
            set
            {
                m_InstantaneousConcentrationProperty.Update(value);
            }
        }

        /// <summary>
        /// The setter stores the value, lets EgsManager re-evaluate the K2CO3 concentration and,
        /// for the K2CO3 partner, copies it into the shared unadjusted end.
        /// </summary>
        [GetStatus(Commands.s_Egc3UnadjustedConcId, "EG3 unadjusted concentration", typeof(float))]
        [GetStatus(Commands.s_Egc2UnadjustedConcId, "2C EG unadjusted concentration", typeof(float))]
        [GetStatus(Commands.s_Egc1UnadjustedConcId, "3C EG unadjusted concentration", typeof(float))]
        internal float UnadjustedConcentration
        {
            get
            {
                return m_UnadjustedConcentration;
            }
            set
            {
                m_UnadjustedConcentration = value;
                EgsManager.AdjustK2CO3ConcentrationFromStatusChange();
                if (IsCombinedK2CO3)
                {
                    EgsManager.EpmK2CO3Data.K2CO3UnadjustedEnd = value;
                }
            }
        }

        /// <summary>
        /// The setter keeps the first EgcSerialNumberSize characters, so a shorter value makes
        /// Substring throw ArgumentOutOfRangeException. The expiration date is then recomputed from
        /// the new number.
        /// </summary>
        [GetStatus(Commands.s_Egc3NumberId, "EG3 cartridge serial number", 32)]
        [GetStatus(Commands.s_Egc1NumberId, "3C EG cartridge serial number", 32)]
        [GetStatus(Commands.s_Egc2NumberId, "2C EG cartridge serial number", 32)]
        internal string CartridgeNumber
        {
            get
            {
                return m_CartridgeNumberProperty.Value;
            }
            set
            {
                m_CartridgeNumberProperty.Update(value.Substring(0, CommonConstants.EgcSerialNumberSize));
                SetExpirationDate();
            }
        }

        #endregion Status commands

        /// <summary>
        /// Holds in-memory values that answer the getter and setter commands registered in
        /// CreateProperties; set commands overwrite the stored value.
        /// </summary>
        private class EluentGeneratorEmulator
        {
            /// <summary>
            /// Starting ion count; with the default KOH_500 type it reads as about 3.45 % remaining
            /// (1e7 / 2.89455e8 × 100).
            /// </summary>
            private uint m_IonCount = 10000000;
            private short m_Mode;
            private float m_Voltage;
            private float m_Current;
            private readonly short m_CartridgeType = (short)EluentGenerator.DefaultCartridgeType;
            /// <summary>
            /// Same default serial number used for the initial expiration text, held in a
            /// 32-character firmware string.
            /// </summary>
            private readonly FirmwareString m_CartridgeNumber = new FirmwareString(EluentGenerator.s_DefaultEgcNumber, 32);
            private FirmwareString m_ExpirationDate = new FirmwareString(EluentGenerator.m_ExpirationDateSize);
            private float m_InstantaneousConcentration;
            private GradientData m_GradientData = new GradientData();
            private uint m_ActivationDate;

            public byte[] GetActivationDate(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ActivationDate);
            }

            public byte[] SetActivationDate(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ActivationDate);
            }

            public byte[] GetExpirationDate(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ExpirationDate);
            }

            public byte[] SetExpirationDate(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ExpirationDate);
            }

            public byte[] GetMode(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Mode);
            }

            public byte[] SetMode(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_Mode);
            }

            public byte[] GetVoltage(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Voltage);
            }

            public byte[] GetCurrent(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Current);
            }

            public byte[] GetIonCount(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_IonCount);
            }

            public byte[] GetCartridgeNumber(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CartridgeNumber);
            }

            public byte[] GetCartridgeType(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CartridgeType);
            }

            public byte[] GetInstantaneousConcentration(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_InstantaneousConcentration);
            }

            public byte[] GetConcentration(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_GradientData);
            }

            /// <summary>
            /// The instantaneous concentration jumps to the new start value, so an emulated
            /// gradient reads back its start.
            /// </summary>
            public byte[] SetConcentration(byte[] data)
            {
                var result = CommunicationHelper.DefaultSetResponse(data, ref m_GradientData);
                m_InstantaneousConcentration = m_GradientData.StartConcentration;

                return result;
            }
        }
    }
}
