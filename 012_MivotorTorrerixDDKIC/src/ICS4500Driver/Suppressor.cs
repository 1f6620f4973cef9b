/*
 * Runs one suppressor channel as a group of instrument symbols. It builds properties for
 * setpoints, mode, power mode, type, eluent concentrations and product data. It wires their set
 * handlers to firmware commands queued on Communication, and registers a built-in emulator as the
 * responder for each command. Status values arrive through the GetStatus/SetStatus-attributed
 * properties. A new ProductId resolves the suppressor type and then clamps pump flow and current
 * to that type's limits. The Andromeda flag, fixed in the constructor, selects the type enum,
 * firmware map, block layout and limits everywhere. Create must run before any property, status
 * command or preflight use.
 */
namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using CmHelpers;
  using Mivotor.Torrerix.DDK.IC.Common;
  using Mivotor.Torrerix.DDK.IC.CommonV2;
  using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
  using Mivotor.Torrerix.DDK.IC.ICS4500Config;
  using Symbols;
  using CommonConstants = Mivotor.Torrerix.DDK.IC.Common.CommonConstants;
  using CommonDriverHelper = Mivotor.Torrerix.DDK.IC.Common.DriverHelper;
  using CommonResources = Mivotor.Torrerix.DDK.IC.Common.CommonResources;
  using CommonStringId = Mivotor.Torrerix.DDK.IC.Common.CommonStringId;
  using DriverHelper = Mivotor.Torrerix.DDK.IC.CommonV2.DriverHelper;
  using Messages = Properties.Message;
  using ResourcesType = Mivotor.Torrerix.DDK.IC.Common.ResourcesType;

  /// <summary>
  /// Acts as a symbol group for the host, a preflight participant and a pump-flow client. It
  /// listens to pump events and raises AdjustFlow when the detected suppressor type cannot take the
  /// current flow.
  /// </summary>
  internal class Suppressor : ConnectableSymbolGroup, IPreflightDevice, IPumpFlowClient
  {
    /// <summary>
    /// Resolves a product ID, in the six-character form ProductId stores, to a non-Andromeda UI
    /// type inside UpdateSuppressorType. Several IDs share a UI type: both "082540" and "302661"
    /// give AERS_4mm. An ID not listed leaves the type property as it was.
    /// </summary>
    public static readonly IDictionary<string, UINonAndromedaSuppressorType> m_NonAndromedaProductId2Ui =
      new Dictionary<string, UINonAndromedaSuppressorType>
        {
          { "0", UINonAndromedaSuppressorType.None},
          { "082540", UINonAndromedaSuppressorType.AERS_4mm },
          { "082541", UINonAndromedaSuppressorType.AERS_2mm },
          { "082542", UINonAndromedaSuppressorType.CERS_4mm },
          { "082543", UINonAndromedaSuppressorType.CERS_2mm },
          { "088664", UINonAndromedaSuppressorType.SC_CERS_4mm },
          { "088665", UINonAndromedaSuppressorType.SC_CERS_2mm },
          { "085090", UINonAndromedaSuppressorType.ACRS_4mm },
          { "085091", UINonAndromedaSuppressorType.ACRS_2mm },
          { "085092", UINonAndromedaSuppressorType.CCRS_4mm },
          { "085093", UINonAndromedaSuppressorType.CCRS_2mm },
          { "085087", UINonAndromedaSuppressorType.ERD_4mm },
          { "085089", UINonAndromedaSuppressorType.ERD_2mm },
          { "084715", UINonAndromedaSuppressorType.ACRS_ICE_9mm },
          { "084714", UINonAndromedaSuppressorType.ACRS_ICE_4mm },
          { "302661", UINonAndromedaSuppressorType.AERS_4mm },
          { "302662", UINonAndromedaSuppressorType.AERS_2mm },
          { "302663", UINonAndromedaSuppressorType.CERS_4mm },
          { "302664", UINonAndromedaSuppressorType.CERS_2mm },
          { "085029", UINonAndromedaSuppressorType.AERS_Carbonate_4mm },
          { "085028", UINonAndromedaSuppressorType.AERS_Carbonate_2mm },
        };

    /// <summary>
    /// Andromeda counterpart of the map above. UpdateSuppressorType consults it only when Andromeda
    /// is true, so an Andromeda instance never resolves an ID from the other table.
    /// </summary>
    public static readonly IDictionary<string, UIAndromedaSuppressorType> m_AndromedaProductId2Ui =
      new Dictionary<string, UIAndromedaSuppressorType>
        {
          { "0", UIAndromedaSuppressorType.None },
          { "088666", UIAndromedaSuppressorType.AERS_4mm },
          { "088667", UIAndromedaSuppressorType.AERS_2mm },
          { "088668", UIAndromedaSuppressorType.CERS_4mm },
          { "088670", UIAndromedaSuppressorType.CERS_2mm },
        };

    /// <summary>
    /// Flow caps in milliliter units, returned by GetMaxFlow. 0.75 applies to every type
    /// Is2mmSuppressor accepts, and 1.00 applies to the non-Andromeda AERS_Carbonate_2mm.
    /// </summary>
    private static readonly double s_MaxFlow75 = 0.75;
    private static readonly double s_MaxFlow1 = 1.00;
    /// <summary>
    /// Written to the standard ModelNumber property. Its length also sizes that property's string
    /// type, so the stored text exactly fits.
    /// </summary>
    private static readonly string s_ModelNo = "Integrion-SRS";
    private static readonly string s_PowerMode = "PowerMode";

    #region Symbol names
    /// <summary>
    /// Maximum length of the read-only string property that shows the pump name given to the
    /// constructor.
    /// </summary>
    private static readonly int m_PumpNameSize = 24;
    private static readonly string m_PumpDeviceName = "PumpDeviceName";
    /// <summary>
    /// Upper bound, in mA, of the RecommendedCurrent property's integer type. This is a range for
    /// the editor only; GetMaxCurrent never consults it.
    /// </summary>
    private static readonly int m_RecommendedCurrentMaximum = 500;
    private static readonly string m_RecommendedCurrent = "RecommendedCurrent";
    /// <summary>
    /// Upper bound of the other-eluent flow property. The same bound of 200 is reused for the MSA
    /// concentration range in CreateProperties.
    /// </summary>
    private static readonly double m_OtherEluentMaximum = 200;
    /// <summary>
    /// Total flow of other eluents.
    /// </summary>
    private static readonly string m_OtherEluent = "OtherEluent";
    /// <summary>
    /// Methane sulfonic acid
    /// </summary>
    private static readonly string m_MSA = "MSA";
    /// <summary>
    /// Range bound for H2SO4. The same type object is then reused for Tetraborate, so both
    /// properties accept 0 to 100 with one decimal.
    /// </summary>
    private static readonly double m_H2SO4Maximum = 100;
    private static readonly string m_H2SO4 = "H2SO4";
    private static readonly string m_Tetraborate = "Tetraborate";
    /// <summary>
    /// Range bound for the hydroxide concentration property, which gets its own type object.
    /// </summary>
    private static readonly double m_HydroxideMaximum = 400;
    private static readonly string m_Hydroxide = "Hydroxide";
    /// <summary>
    /// Range bound for bicarbonate. Carbonate reuses this type object, so both accept 0 to 25.
    /// </summary>
    private static readonly double m_BicarbonateMaximum = 25;
    private static readonly string m_Bicarbonate = "Bicarbonate";
    private static readonly string m_Carbonate = "Carbonate";
    #endregion Symbol names

    #region Maximum currents
    /// <summary>
    /// Per-type current caps returned by GetMaxCurrent. Any type without a case falls back to
    /// SuppressorBlockProperties.CurrentMaximum.
    /// </summary>
    private static readonly int s_MaxCurrent300 = 300;
    private static readonly int s_MaxCurrent150 = 150;
    private static readonly int s_MaxCurrent110 = 110;
    private static readonly int s_MaxCurrent125 = 125;
    private static readonly int s_MaxCurrent30 = 30;
    #endregion Maximum currents

    #region Maximum voltages
    /// <summary>
    /// Range of the Andromeda voltage setpoint property. The emulator also starts its measured
    /// voltage and voltage setpoint at the minimum, so simulated values lie inside the property
    /// range.
    /// </summary>
    private static readonly float m_VoltageSetMinimum = 1.5f;
    private static readonly float m_VoltageSetMaximum = 15.0f;
    #endregion Maximum voltages

    /// <summary>
    /// Factory for devices, types and properties. All of CreateProperties goes through it.
    /// </summary>
    private readonly IDDK m_Ddk;
    /// <summary>
    /// Optional parent device. Create attaches the new device to it only when it is not null.
    /// </summary>
    private readonly IDevice m_Owner;
    /// <summary>
    /// Null until Create runs. Every audit message and property creation goes through it, and so
    /// does CreateCalibrationDevice.
    /// </summary>
    private IDevice m_Device;
    private readonly string m_Name;
    private readonly string m_PumpName;
    /// <summary>
    /// Supplies live flow rate, pump mode and flow unit. Its FlowRateChange and PumpModeChange
    /// events are subscribed in the constructor.
    /// </summary>
    private IPumpFlowV2 m_PumpFlow;
    /// <summary>
    /// Last option-installed status from firmware. OptionInstalled's setter reads the previous
    /// value here before overwriting it, which lets it detect a 1-to-0 change.
    /// </summary>
    private short m_OptionInstalled;

    /// <summary>
    /// Properties created in CreateProperties. m_VoltageSetProperty stays null unless this is an
    /// Andromeda channel with a VoltageSetPoint command, and every reader of it checks for null.
    /// </summary>
    private IStringProperty m_PumpNameProperty;
	private IIntProperty m_RecommendedCurrentProperty;
	private IDoubleProperty m_OtherEluentProperty;
	private IDoubleProperty m_MsaProperty;
	private IDoubleProperty m_H2SO4Property;
	private IDoubleProperty m_TetraborateProperty;
	private IDoubleProperty m_HydroxideProperty;
	private IDoubleProperty m_BicarbonateProperty;
    private IDoubleProperty m_CarbonateProperty;
    private IDoubleProperty m_VoltageProperty;
    private IDoubleProperty m_VoltageSetProperty;
    private IDoubleProperty m_CurrentProperty;
    private IIntProperty m_CurrentSetProperty;
    private IIntProperty m_TypeProperty;
    private IIntProperty m_ModeProperty;
    private IStringProperty m_ModelNoProperty;
    /// <summary>
    /// Set by Create and indexed by every handler that queues a command. VoltageSetPoint, PowerMode
    /// and ReadOneWireData are checked with ContainsKey and are optional. The other keys are
    /// indexed directly, so a missing one throws KeyNotFoundException.
    /// </summary>
    private IDictionary<CommandKey, CommandData> CommandDictionary { get; set; }

    /// <summary>
    /// Polled by the status commands built from these attributes. Each attribute names one
    /// connector's command ID, and CreateStatusCommands keeps only those present in this instance's
    /// CommandDictionary.
    /// </summary>
    [GetStatus(Commands.s_Suppressor2InjectionCountsId, "SU2 injection counts", typeof(int))]
    [GetStatus(Commands.s_SuppressorInjectionCountsId, "3C SU injection counts", typeof(int))]
    private IIntProperty RealTimeTotalInjectionsProperty { get; set; }

    /// <summary>
    /// Holds the max current seen for Andromeda, or the max voltage seen otherwise.
    /// CreateRealTimeUserDataProperties chooses the name, unit and precision by the same flag.
    /// </summary>
    [GetStatus(Commands.s_Suppressor2MaxDataSeenId, "SU2 max current/voltage seen", typeof(float))]
    [GetStatus(Commands.s_SuppressorMaxDataSeenId, "3C SU max current/voltage seen", typeof(float))]
    private IDoubleProperty RealTimeMaxCurrentOrVoltageSeenProperty { get; set; }

    /// <summary>
    /// Holds simulated firmware state. EmulatorHelper.Add registers its getter and setter methods
    /// as responders for each command created below.
    /// </summary>
    private readonly SuppressorEmulator m_SuppressorEmulator = new SuppressorEmulator();
    /// <summary>
    /// Null unless CommandDictionary has ReadOneWireData. UserBlockDataCallback and the
    /// OptionInstalled setter use it only under that same condition.
    /// </summary>
    private SuppressorBlockProperties m_SuppressorBlockData;
    /// <summary>
    /// Product type. It is read only.
    /// </summary>
    private string m_ProductType;
    private string m_ProductId;
    /// <summary>
    /// Derived from ProductType by SuppressorHelper.GetEluentCategory. GetEluentType branches on
    /// it, and any category other than anion or cation yields no eluent type.
    /// </summary>
    private EluentCategory m_EluentCategory;

    /// <summary>
    /// Replaced on each OnPreflightBegin. The other preflight handlers write into it, so they
    /// expect begin to have run first in the same preflight.
    /// </summary>
    internal Preflight PreflightData { get; set; }

    internal ICS4500Config.Connector Connector { get; set; }

    /// <summary>
    /// Created by CreateEpcProperties in CommandKey order starting at ProductId. Index 1 is
    /// therefore the product type that IsCategoryMatching reads, and CreateStatusCommands pairs
    /// index i with key ProductId + i.
    /// </summary>
    internal IProperty[] EpcProperties { get; set; }

    internal bool Andromeda { get; set; }

    /// <summary>
    /// Reports whether the connected product type is the same kind, Andromeda or not, as this
    /// instance. It returns false if element 1 is not a string property. OnPreflightEnd uses a
    /// false result to warn that the wrong suppressor kind is present.
    /// </summary>
    internal bool IsCategoryMatching
    {
      get
      {
        IStringProperty productTypeProperty = EpcProperties[1] as IStringProperty;
        if (productTypeProperty != null)
        {
          bool isAndromeda = SharedHelper.IsAndromedaSuppressor(productTypeProperty.Value);
          return isAndromeda == Andromeda;
        }

        return false;
      }
    }

    /// <summary>
    /// UI type name resolved from the product ID, reset to empty by each UpdateSuppressorType. When
    /// it is empty after a connected ProductId update, an InvalidSuppressorId message is audited.
    /// </summary>
    private string ProductTypeName { get; set; }

    /// <summary>
    /// Pump flow unit name, computed once from the pump's unit type. It is used only to format flow
    /// messages after the limit has been converted into that unit.
    /// </summary>
    private string FlowUnit { get; set; }

    /// <summary>
    /// Andromeda is true only for ConstantVoltage. Setting it on the emulator also picks the
    /// emulator's product strings, default power mode and block data layout.
    /// </summary>
    public Suppressor(
      IDDK ddk,
      ICommunicationProvider communicationProvider,
      IDevice owner,
      string deviceName,
      string pumpName,
      IPumpFlowV2 pumpFlow,
      ConstantType srsType)
    {
      m_Ddk = ddk;
      m_Owner = owner;
      m_Name = deviceName;
      m_PumpName = pumpName;
      m_PumpFlow = pumpFlow;
      // Subscriptions made here let pump flow and pump mode changes switch the suppressor off
      // through TurnOffSuppressorMode.
      m_PumpFlow.FlowRateChange += OnPumpFlowRateChange;
      m_PumpFlow.PumpModeChange += OnPumpModeChange;
      FlowUnit = SharedHelper.GetFlowUnitName(m_PumpFlow.FlowRateUnitType);

      CommunicationProvider = communicationProvider;
      Andromeda = srsType == ConstantType.ConstantVoltage;
      m_SuppressorEmulator.Andromeda = Andromeda;

      // Registers custom byte converters for both block data layouts. ByteConverterHelper can then
      // read or write whichever layout the emulator and UserBlockDataCallback use.
      ByteConverterHelper.SetCustomConverter<AndromedaSuppressorBlockData>(
        AndromedaSuppressorBlockData.ToBytes,
        AndromedaSuppressorBlockData.FromBytes);
      ByteConverterHelper.SetCustomConverter<SuppressorBlockData>(
        SuppressorBlockData.ToBytes,
        SuppressorBlockData.FromBytes);
    }

    /// <summary>
    /// Passes m_Device, so this is meaningful only after Create has built the device.
    /// </summary>
    public ISymbolGroup CreateCalibrationDevice(
      IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> calCommandsData,
      ConstantType constantType)
    {
      return new SuppressorCalibration(m_Ddk, CommunicationProvider, m_Device, calCommandsData, constantType);
    }

    /// <summary>
    /// The dictionary is stored first because CreateProperties and its helpers index it while
    /// building every property.
    /// </summary>
    internal void Create(IDictionary<CommandKey, CommandData> commandData)
    {
      CommandDictionary = commandData;
      m_Device = m_Ddk.CreateDevice(m_Name, Properties.HelpId.SuppressorDevice);
      if (m_Owner != null)
      {
        m_Device.SetOwner(m_Owner);
      }

      // do preflight checks during the on-line phase before the run has truly started
      m_Device.OnPreflightSync += OnPreflightSync;

      // hook up preflight
      m_Device.OnPreflightBegin += OnPreflightBegin;
      // Preflight begin, end and transfer-to-run handlers all share PreflightData, which begin
      // replaces.
      m_Device.OnPreflightEnd += OnPreflightEnd;
      m_Device.OnTransferPreflightToRun += OnTransferPreflightToRun;

      // Builds all symbols only after the preflight hooks are attached and the device exists.
      CreateProperties();
    }

    /// <summary>
    /// Creates the properties.
    /// </summary>
    private void CreateProperties()
    {
      // The pump name is fixed at construction. This property only displays it and has no set
      // handler.
      ITypeString stringType = m_Ddk.CreateString(m_PumpNameSize);
      m_PumpNameProperty = m_Device.CreateProperty(m_PumpDeviceName, Properties.HelpId.PumpDeviceName, stringType);
      m_PumpNameProperty.Update(m_PumpName);
      m_PumpNameProperty.AuditLevel = AuditLevel.Value;

      // An editable recommendation in mA. Its set handler only calls
      // DriverHelper.SimplyUpdatePropertyV2 and queues no CommandDictionary setter.
      ITypeInt recommendedCurrentType = m_Ddk.CreateInt(0, m_RecommendedCurrentMaximum);
      recommendedCurrentType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UnitCurrentMilliAmperes);
      m_RecommendedCurrentProperty = m_Device.CreateProperty(
        m_RecommendedCurrent,
        Properties.HelpId.SuppressorRecommededCurrent,
        recommendedCurrentType);
      m_RecommendedCurrentProperty.Update(0);
      m_RecommendedCurrentProperty.AuditLevel = AuditLevel.Value | AuditLevel.OnValueEditing;
      m_RecommendedCurrentProperty.Writeable = true;
      m_RecommendedCurrentProperty.OnSetProperty += args => DriverHelper.SimplyUpdatePropertyV2(args);
      
      ITypeInt intType;
      ITypeDouble doubleType;
      // Each concentration property gets a range and unit from this variable. Other eluent is a
      // flow in ml/min, while the named eluents are in microequivalents.
      ITypeDouble eluentConcentrationType = m_Ddk.CreateDouble(0, m_OtherEluentMaximum, 1);
      eluentConcentrationType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.ml_min);

      #region other eluent
      m_OtherEluentProperty = m_Device.CreateProperty(
        m_OtherEluent,
        Properties.HelpId.OtherEluent,
        eluentConcentrationType);
      m_OtherEluentProperty.AuditLevel = AuditLevel.Value | AuditLevel.OnValueEditing;
      m_OtherEluentProperty.Writeable = true;
      m_OtherEluentProperty.Update(0);
      // The eluent properties feed GetEluentType and are reset to 0 when a preflight passes to the
      // run. They have no firmware command.
      m_OtherEluentProperty.OnSetProperty += args => DriverHelper.SimplyUpdatePropertyV2(args);
      #endregion other eluent

      #region MSA
      // MSA gets a new type object because its unit differs from the other-eluent type, although
      // its bound of 200 is the same.
      eluentConcentrationType = m_Ddk.CreateDouble(0, m_OtherEluentMaximum, 1);
      eluentConcentrationType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Microequivalent);
      m_MsaProperty = m_Device.CreateProperty(
        m_MSA,
        Properties.HelpId.MSAConcentration,
        eluentConcentrationType);
      m_MsaProperty.AuditLevel = AuditLevel.Value | AuditLevel.OnValueEditing;
      m_MsaProperty.Writeable = true;
      m_MsaProperty.Update(0);
      m_MsaProperty.OnSetProperty += args => DriverHelper.SimplyUpdatePropertyV2(args);
      #endregion MSA

      #region H2SO4
      eluentConcentrationType = m_Ddk.CreateDouble(0, m_H2SO4Maximum, 1);
      eluentConcentrationType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Microequivalent);
      m_H2SO4Property = m_Device.CreateProperty(
        m_H2SO4,
        Properties.HelpId.H2S04Concentration,
        eluentConcentrationType);
      m_H2SO4Property.AuditLevel = AuditLevel.Value | AuditLevel.OnValueEditing;
      m_H2SO4Property.Writeable = true;
      m_H2SO4Property.Update(0);
      m_H2SO4Property.OnSetProperty += args => DriverHelper.SimplyUpdatePropertyV2(args);
      #endregion H2SO4

      #region Tetraborate
      // No new type object is created here, so Tetraborate inherits the H2SO4 range of 0 to 100
      // and its unit.
      m_TetraborateProperty = m_Device.CreateProperty(
        m_Tetraborate,
        Properties.HelpId.TetraborateConcentration,
        eluentConcentrationType);
      m_TetraborateProperty.AuditLevel = AuditLevel.Value | AuditLevel.OnValueEditing;
      m_TetraborateProperty.Writeable = true;
      m_TetraborateProperty.Update(0);
      m_TetraborateProperty.OnSetProperty += args => DriverHelper.SimplyUpdatePropertyV2(args);
      #endregion Tetraborate

      #region Hydroxide
      eluentConcentrationType = m_Ddk.CreateDouble(0, m_HydroxideMaximum, 1);
      eluentConcentrationType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Microequivalent);
      m_HydroxideProperty = m_Device.CreateProperty(
        m_Hydroxide,
        Properties.HelpId.HydroxideConcentration,
        eluentConcentrationType);
      m_HydroxideProperty.AuditLevel = AuditLevel.Value | AuditLevel.OnValueEditing;
      m_HydroxideProperty.Writeable = true;
      m_HydroxideProperty.Update(0);
      m_HydroxideProperty.OnSetProperty += args => DriverHelper.SimplyUpdatePropertyV2(args);
      #endregion Hydroxide

      #region Bicarbonate
      eluentConcentrationType = m_Ddk.CreateDouble(0, m_BicarbonateMaximum, 1);
      eluentConcentrationType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Microequivalent);
      m_BicarbonateProperty = m_Device.CreateProperty(
        m_Bicarbonate,
        Properties.HelpId.BicarbonateConcentration,
        eluentConcentrationType);
      m_BicarbonateProperty.AuditLevel = AuditLevel.Value | AuditLevel.OnValueEditing;
      m_BicarbonateProperty.Writeable = true;
      m_BicarbonateProperty.Update(0);
      m_BicarbonateProperty.OnSetProperty += args => DriverHelper.SimplyUpdatePropertyV2(args);
      #endregion Bicarbonate

      #region Carbonate
      // Carbonate reuses the bicarbonate type object, so its range is also 0 to 25.
      m_CarbonateProperty = m_Device.CreateProperty(
        m_Carbonate,
        Properties.HelpId.CarbonateConcentration,
        eluentConcentrationType);
      m_CarbonateProperty.AuditLevel = AuditLevel.Value | AuditLevel.OnValueEditing;
      m_CarbonateProperty.Writeable = true;
      m_CarbonateProperty.Update(0);
      m_CarbonateProperty.OnSetProperty += args => DriverHelper.SimplyUpdatePropertyV2(args);
      #endregion Carbonate
      // The integer setpoint in mA. Its set handler checks the value against the current type's
      // cap and queues the firmware setpoint. Its preflight handler records the value and audits
      // conflicts.
      intType = m_Ddk.CreateInt(0, SuppressorBlockProperties.CurrentMaximum);
      intType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UnitCurrentMilliAmperes);
      m_CurrentSetProperty = m_Device.CreateProperty(
        SuppressorBlockProperties.CurrentSet,
        Properties.HelpId.SuppressorCurrentSetpoint,
        intType);
      m_CurrentSetProperty.Writeable = true;
      m_CurrentSetProperty.AuditLevel = AuditLevel.CircumstancesUnderUserControl;
      m_CurrentSetProperty.Update(0);
      m_CurrentSetProperty.OnSetProperty += OnSetCurrenProperty;
      m_CurrentSetProperty.OnPreflightSetProperty += OnPreflightCurrentSetProperty;
      // Registers the emulator as responder for both directions of the current setpoint command. A
      // setter response updates m_CurrentSetPoint, which the getter then returns.
      EmulatorHelper.Add(
        CommandDictionary[CommandKey.CurrentSetPoint].CommandInfos,
        m_SuppressorEmulator.GetCurrentSetPoint,
        m_SuppressorEmulator.SetCurrentSetPoint);

      // The voltage setpoint exists only for Andromeda and only when the command is configured.
      // Otherwise VoltageSetPoint reads 0 and ignores writes.
      if (Andromeda && CommandDictionary.ContainsKey(CommandKey.VoltageSetPoint))
      {
        doubleType = m_Ddk.CreateDouble(
          m_VoltageSetMinimum,
          m_VoltageSetMaximum,
          SuppressorBlockProperties.VoltagePrecision);
        doubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UnitVoltageVolts);
        m_VoltageSetProperty = m_Device.CreateProperty(
          SuppressorBlockProperties.VoltageSet,
          Properties.HelpId.SuppressorVoltageSetpoint,
          doubleType);
        m_VoltageSetProperty.Writeable = true;
        m_VoltageSetProperty.Update(0);
        m_VoltageSetProperty.OnSetProperty += OnSetVoltageProperty;
        m_VoltageSetProperty.OnPreflightSetProperty += OnPreflightVoltageSetProperty;
        EmulatorHelper.Add(
          CommandDictionary[CommandKey.VoltageSetPoint].CommandInfos,
          m_SuppressorEmulator.GetVoltageSetPoint,
          m_SuppressorEmulator.SetVoltageSetPoint);
      }

      // Without a PowerMode command PowerModeProperty stays null. The code that reads its Value
      // does not check for that.
      if (CommandDictionary.ContainsKey(CommandKey.PowerMode))
      {
        PowerModeProperty = CommonDriverHelper.CreateNamedValueIntProperty(
          m_Ddk,
          m_Device,
          s_PowerMode,
          Properties.HelpId.PowerMode,
          typeof(PowerMode));
        PowerModeProperty.AuditLevel = AuditLevel.OnValueEditing;
        // The default is 0 (ConstantVoltage) for Andromeda and 1 (ConstantCurrent) otherwise,
        // which matches the emulator's default m_PowerMode.
        PowerModeProperty.Update(Andromeda ? 0 : 1);
        // Only Andromeda lets the user change power mode and queues a firmware setter. A
        // non-Andromeda instance registers just the getter, so its value only arrives from status.
        if (Andromeda)
        {
          PowerModeProperty.OnSetProperty += OnSetPowerMode;
          PowerModeProperty.OnPreflightSetProperty += OnPreflightPowerModeProperty;
          EmulatorHelper.Add(
            CommandDictionary[CommandKey.PowerMode].CommandInfos,
            m_SuppressorEmulator.GetPowerMode,
            m_SuppressorEmulator.SetPowerMode);
        }
        else
        {
          EmulatorHelper.Add(CommandDictionary[CommandKey.PowerMode].Getter(), m_SuppressorEmulator.GetPowerMode);
        }
      }

      // Product data, one-wire block data and real-time counters are created before the measured
      // voltage and current, type, mode and model properties.
      CreateEpcProperties();
      CreateBlockDataProperties();
      CreateRealTimeUserDataProperties();

      // Measured voltage is read-only. Its value comes only from the Voltage status setter.
      doubleType = m_Ddk.CreateDouble(0, SuppressorBlockProperties.VoltageMaximum, SuppressorBlockProperties.VoltagePrecision);
      doubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UnitVoltageVolts);
      m_VoltageProperty = m_Device.CreateProperty(
        SuppressorBlockProperties.VoltageName,
        Properties.HelpId.SuppressorVoltage,
        doubleType);
      m_VoltageProperty.AuditLevel = AuditLevel.CircumstancesUnderUserControl;
      m_VoltageProperty.Update(0);
      // Only the getter is registered for measured values, because there is nothing to set.
      EmulatorHelper.Add(CommandDictionary[CommandKey.Voltage].Getter(), m_SuppressorEmulator.GetVoltage);

      doubleType = m_Ddk.CreateDouble(
        0,
        SuppressorBlockProperties.CurrentMaximum,
        SuppressorBlockProperties.CurrentPrecision);
      doubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UnitCurrentMilliAmperes);
      m_CurrentProperty = m_Device.CreateProperty(
        SuppressorBlockProperties.CurrentName,
        Properties.HelpId.SuppressorCurrent,
        doubleType);
      m_CurrentProperty.AuditLevel = AuditLevel.CircumstancesUnderUserControl;
      m_CurrentProperty.Update(0);
      EmulatorHelper.Add(CommandDictionary[CommandKey.Current].Getter(), m_SuppressorEmulator.GetMeasuredCurrent);

      // The named values come from the UI enum of the active kind. NamedValuesOnly keeps the
      // editor from accepting numbers outside that enum.
      intType = Andromeda
                  ? CommonDriverHelper.CreateNamedValueIntType(m_Ddk, typeof(UIAndromedaSuppressorType))
                  : CommonDriverHelper.CreateNamedValueIntType(m_Ddk, typeof(UINonAndromedaSuppressorType));
      intType.NamedValuesOnly = true;
      m_TypeProperty = m_Device.CreateStandardProperty(StandardPropertyID.Type, intType);
      m_TypeProperty.AuditLevel = AuditLevel.OnValueEditing;
      m_TypeProperty.Writeable = true;
      m_TypeProperty.OnSetProperty += OnSetTypeProperty;
      m_TypeProperty.OnPreflightSetProperty += OnPreflightTypeSetProperty;
      // Starts at 0, which is None in both UI enums.
      m_TypeProperty.Update(0);
      EmulatorHelper.Add(
        CommandDictionary[CommandKey.Type].CommandInfos,
        m_SuppressorEmulator.GetSuppressorType,
        m_SuppressorEmulator.SetSuppressorType);

      // A boolean mode with Off as 0 and On as 1. Its set handler routes through SetMode, so
      // turning on is refused without pump flow.
      m_ModeProperty = m_Device.CreateBooleanProperty(
        CommonStringId.Mode.ToString(), 
        Properties.HelpId.SuppressorMode, 
        CommonStringId.Off.ToString(),
        CommonStringId.On.ToString());
      m_ModeProperty.Writeable = true;
      // Starts On, which matches the emulator's initial m_Mode of 1.
      m_ModeProperty.Update(1);
      m_ModeProperty.OnSetProperty += OnSetModeProperty;
      m_ModeProperty.OnPreflightSetProperty += OnPreflightModeSetProperty;
      EmulatorHelper.Add(CommandDictionary[CommandKey.Mode].CommandInfos, m_SuppressorEmulator.GetMode, m_SuppressorEmulator.SetMode);

      m_ModelNoProperty = m_Device.CreateStandardProperty(
        StandardPropertyID.ModelNumber,
        m_Ddk.CreateString(s_ModelNo.Length));

      m_ModelNoProperty.AuditLevel = AuditLevel.Value;
      m_ModelNoProperty.Update(s_ModelNo);

      // Publishes the connector as a read-only string, so Connector must be assigned before
      // Create.
      CommonDriverHelper.AddReadOnlyStringSymbol(m_Ddk, m_Device, CommonConstantsV2.Connector, 
        Properties.HelpId.Connector, Connector.ToString(), CommonConstants.DeviceTypeSize, AuditLevel.OnValueEditing);
    }

    /// <summary>
    /// Converts the enum keys to ints because the helper takes an int-keyed dictionary and a
    /// starting key. The emulator callbacks are listed in the order of the consecutive keys:
    /// product ID, product type, date, serial number, lot number.
    /// </summary>
    private void CreateEpcProperties()
    {
      IDictionary<int, CommandData> commandData = new Dictionary<int, CommandData>();
      foreach (KeyValuePair<CommandKey, CommandData> pair in CommandDictionary)
      {
        commandData[(int)pair.Key] = pair.Value;
      }

      EpcProperties = ProductDataHelper.CreateProductDataProperties(
        m_Ddk,
        m_Device,
        commandData,
        (int)CommandKey.ProductId,
        string.Empty,
        string.Empty,
        EmulatorHelper,
        ProductDataHelper.DefaultAuditLevel,
        new List<Func<byte[], byte[]>>
          {
            m_SuppressorEmulator.GetRfidPid,
            m_SuppressorEmulator.GetRfidType,
            m_SuppressorEmulator.GetRfidDate,
            m_SuppressorEmulator.GetRfidSerNo,
            m_SuppressorEmulator.GetRfidLotNo
          });
    }

	  /// <summary>
	  /// The block data properties and their emulator responder are created only when the one-wire
	  /// read command exists. This is the same condition CreateStatusCommands uses to poll it.
	  /// </summary>
	  private void CreateBlockDataProperties()
	  {
		  if (CommandDictionary.ContainsKey(CommandKey.ReadOneWireData))
		  {
        m_SuppressorBlockData = new SuppressorBlockProperties();
        m_SuppressorBlockData.Create(m_Ddk, m_Device, UserDataHelper.UserDataSymbolLevel, Andromeda);
        EmulatorHelper.Add(CommandDictionary[CommandKey.ReadOneWireData].CommandInfos.Reader(), m_SuppressorEmulator.UserBlockData);
      }
	  }

    /// <summary>
    /// Creates injection count and max-seen properties whose values arrive through the GetStatus
    /// attributes above.
    /// </summary>
    private void CreateRealTimeUserDataProperties()
    {
      RealTimeTotalInjectionsProperty = ProductDataHelper.CreateTotalInjectionsProperty(
        m_Ddk,
        m_Device,
        ProductDataHelper.RealTimeTotalInjections,
        CommonResources.GetResource<string>(ResourcesType.HelpId, ProductDataHelper.RealTimeTotalInjections),
        ProductDataHelper.DefaultAuditLevel);
      EmulatorHelper.Add(CommandDictionary[CommandKey.RealTimeInjectionCounts].Getter(), m_SuppressorEmulator.GetRealTimeInjectionCounts);

      string unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UnitCurrentMilliAmperes);
      string voltageUnit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UnitVoltageVolts);
      // Andromeda records the max current seen in mA with current precision. Non-Andromeda records
      // the max voltage seen in volts with voltage precision.
      RealTimeMaxCurrentOrVoltageSeenProperty = ProductDataHelper.CreateMaxDataSeenProperty(
        m_Ddk,
        m_Device,
        Andromeda ? ProductDataHelper.RealTimeMaxCurrentSeen : ProductDataHelper.RealTimeMaxVoltageSeen,
        Andromeda ? Properties.HelpId.RealTimeMaxCurrentSeen : Properties.HelpId.RealTimeMaxVoltageSeen,
        Andromeda ? unit : voltageUnit,
        ProductDataHelper.DefaultAuditLevel,
        Andromeda
          ? SuppressorBlockProperties.CurrentPrecision
          : SuppressorBlockProperties.VoltagePrecision);
      EmulatorHelper.Add(CommandDictionary[CommandKey.RealTimeMaxDataSeen].Getter(), m_SuppressorEmulator.GetRealTimeMaxDataSeen);
    }

    /// <summary>
    /// A value that fails to convert or exceeds the cap sends nothing; IsCurrentInRange audits the
    /// warning. For example, a non-Andromeda CERS_2mm capped at 110 mA rejects 120.
    /// </summary>
    private void OnSetCurrenProperty(SetPropertyEventArgs args)
    {
      ushort current;
      if (PropertyConverterHelper.TryConvertToValue(args, out current) && IsCurrentInRange(m_TypeProperty.Value, current, PowerModeProperty.Value))
      {
        DriverHelper.AddCommand<ushort>(Communication, CommandDictionary[CommandKey.CurrentSetPoint].Setter(), args);

        // When you change the current, switch to constant current mode (if not already) and then reapply
        if (current > 0)
        {
          // SetMode can still refuse here when the pump is off or flow is zero, even though the
          // setpoint command was already queued.
          SetMode(1);
        }
      }
    }

    /// <summary>
    /// The property type bounds the voltage, so no cap check is made here. The greater-than-zero
    /// test uses voltage precision, so a value that rounds to 0 does not turn the mode on.
    /// </summary>
    private void OnSetVoltageProperty(SetPropertyEventArgs args)
    {
      float voltage;
      if (PropertyConverterHelper.TryConvertToValue(args, out voltage))
      {
        DriverHelper.AddCommand<float>(Communication, CommandDictionary[CommandKey.VoltageSetPoint].Setter(), args);

        // When you change the voltage, switch to constant voltage mode and then reapply
        if (SharedHelper.Compare(voltage, 0, SuppressorBlockProperties.VoltagePrecision) > 0)
        {
          SetMode(1);
        }
      }
    }

    /// <summary>
    /// Maps the UI value to a firmware code through the map of the active kind. An undefined UI
    /// value, or one from the other kind's enum, queues nothing.
    /// </summary>
    private void OnSetTypeProperty(SetPropertyEventArgs args)
    {
      short uiSuppressorType;
      bool validConversion = false;

      if (PropertyConverterHelper.TryConvertToValue(args, out uiSuppressorType))
      {
        FirmwareSuppressorType firmwareSuppressorType = FirmwareSuppressorType.None;

        if (!Andromeda && Enum.IsDefined(typeof(UINonAndromedaSuppressorType), (int)uiSuppressorType))
        {
          // Both carbonate UI types map to the plain AERS firmware codes. The firmware type alone
          // therefore cannot tell a carbonate suppressor from a plain one.
          firmwareSuppressorType = s_ErsEditorToFirmware[(UINonAndromedaSuppressorType)uiSuppressorType];

          DriverHelper.DebugTrace(
            "SRS: set UI {0:x}, f/w {1:x}",
            uiSuppressorType,
            firmwareSuppressorType);
          validConversion = true;
        }
        else if (Andromeda && Enum.IsDefined(typeof(UIAndromedaSuppressorType), (int)uiSuppressorType))
        {
          firmwareSuppressorType = s_AndromedaEditorToFirmware[(UIAndromedaSuppressorType)uiSuppressorType];

          DriverHelper.DebugTrace(
            "SRS: set UI {0:x}, f/w {1:x}",
            uiSuppressorType,
            firmwareSuppressorType);
          validConversion = true;
        }

        if (validConversion)
        {
          DriverHelper.AddCommand(Communication, CommandDictionary[CommandKey.Type].Setter(), (short)firmwareSuppressorType);
        }
      }
    }

    /// <summary>
    /// Any converted value goes to SetMode. Zero always queues; nonzero queues only when the pump
    /// is on with positive flow.
    /// </summary>
    private void OnSetModeProperty(SetPropertyEventArgs args)
    {
      ushort mode;

      if (PropertyConverterHelper.TryConvertToValue(args, out mode))
      {
        SetMode(mode);
      }
    }

    /// <summary>
    /// Attached only for Andromeda. Queues the new power mode with no cap or pump check.
    /// </summary>
    private void OnSetPowerMode(SetPropertyEventArgs args)
    {
      ushort mode;

      if (PropertyConverterHelper.TryConvertToValue(args, out mode))
      {
        DriverHelper.AddCommand(Communication, CommandDictionary[CommandKey.PowerMode].Setter(), mode);
      }
    }

    private void OnTransferPreflightToRun(PreflightEventArgs args)
    {
      // When in run mode, the eluent concentration properties need to be set back to zero so when
      // uses without a 2-component pump we can format the title correctly
      m_OtherEluentProperty.Update(0);
      // The eluent properties reset as a group, so GetEluentType sees no eluent until new values
      // are set.
      m_MsaProperty.Update(0);
      m_H2SO4Property.Update(0);
      m_TetraborateProperty.Update(0);
      m_HydroxideProperty.Update(0);
      m_BicarbonateProperty.Update(0);
      m_CarbonateProperty.Update(0);
    }

    /// <summary>
    /// Status setter for whether the option is fitted. A 0 value from a non-demo connection clears
    /// product data and block data. A 1-to-0 change also queues firmware type 0; a 0-to-0 change
    /// only clears.
    /// </summary>
    [GetStatus(Commands.s_SuppressorOptionId, "3C SU option", typeof(short))]
    [GetStatus(Commands.s_Suppressor2OptionId, "SU2 option", typeof(short))]
    internal short OptionInstalled
    {
      get
      {
        return m_OptionInstalled;
      }

      set
      {
        // If the current state is "installed" and the new state is "NOT installed" then simulate push-on SRS.
        if (value == 0 && !String.Equals(Communication.UsbAddress, CommonConstants.Demo))
        {
          // Clearing the EPC properties empties the product type, so IsCategoryMatching reports
          // false until a new product is read.
          ProductDataHelper.ResetProperties(EpcProperties);
          if (m_SuppressorBlockData != null)
          {
            // Because in real time we put the type, mode, and others in SuppressorBlockProperties properties, we need
            // to reset all of these properties in addition to reset the type property.
            m_SuppressorBlockData.ResetProperties();
          }

          // Send the type 0 to firmware for second ICS SU.
          if (m_OptionInstalled == 1)
          {
            DriverHelper.AddCommand(
              Communication,
              CommandDictionary[CommandKey.Type].Setter(),
              (short)0);
          }
        }

        // Stored last, so the check above compares against the previous state.
        m_OptionInstalled = value;
    }
    }

    /// <summary>
    /// Status writes go through Update and not through the set handler, so they do not trigger the
    /// cap check or queue commands. A null or missing property reads as 0.
    /// </summary>
    [GetStatus(Commands.s_SuppressorCurrentSetPointId, "3C SU current set point", typeof(ushort))]
    [GetStatus(Commands.s_Suppressor2CurrentSetPointId, "SU2 current set point", typeof(ushort))]
    internal int CurrentSetPoint
    {
      get
      {
        return (m_CurrentSetProperty != null)
                 ? m_CurrentSetProperty.Value ?? 0
                 : 0;
      }

      set
      {
        if (m_CurrentSetProperty != null)
        {
          m_CurrentSetProperty.Update(value);
        }
      }
    }

    /// <summary>
    /// When the property is null this reads 0 and writes are ignored. That holds for every
    /// non-Andromeda instance and for Andromeda without a VoltageSetPoint command.
    /// </summary>
    [GetStatus(Commands.s_SuppressorVoltageSetPointId, "3C SU voltage set point", typeof(float))]
    [GetStatus(Commands.s_Suppressor2VoltageSetPointId, "SU2 voltage set point", typeof(float))]
    [SetStatus(Commands.s_Suppressor2VoltageSetPointId, "SU2 voltage set point", typeof(float))]
    [SetStatus(Commands.s_SuppressorVoltageSetPointId, "3C SU voltage set point", typeof(float))]
    internal float VoltageSetPoint
    {
      get
      {
        return (m_VoltageSetProperty != null)
                 ? (float)(m_VoltageSetProperty.Value ?? 0)
                 : 0f;
      }

      set
      {
        // Only set the super value of this property if we have one and are connected to a Andromeda
        if (m_VoltageSetProperty != null)
        {
          m_VoltageSetProperty.Update(value);
        }
      }
    }

    /// <summary>
    /// A measured value copied straight into the read-only voltage property. A null value reads as
    /// 0.
    /// </summary>
    [GetStatus(Commands.s_SuppressorVoltageId, "3C SU voltage", typeof(float))]
    [GetStatus(Commands.s_Suppressor2VoltageId, "SU2 voltage", typeof(float))]
    internal float Voltage
    {
      get
      {
        return (m_VoltageProperty.Value != null)
                 ? (float)m_VoltageProperty.Value
                 : 0f;
      }

      set
      {
        m_VoltageProperty.Update(value);
      }
    }

    /// <summary>
    /// The firmware type is applied only while the option is not installed. When installed, the
    /// type comes from the product ID through UpdateSuppressorType, so status cannot overwrite it.
    /// </summary>
    [GetStatus(Commands.s_Suppressor2TypeId, "SU2 type", typeof(short))]
    [GetStatus(Commands.s_SuppressorTypeId, "3C SU type", typeof(short))]
    internal int Type
    {
      get
      {
        return m_TypeProperty.Value ?? 0;
      }

      set
      {

        if (OptionInstalled == 0)
        {
          // FwTypeToUiType turns the firmware code back into a UI value and falls back to 0 (None)
          // for unknown codes.
          m_TypeProperty.Update(FwTypeToUiType(value));
        }
      }
    }

    /// <summary>
    /// Null when CommandDictionary has no PowerMode key. Its values follow the PowerMode enum: 0 is
    /// ConstantVoltage and 1 is ConstantCurrent.
    /// </summary>
    [GetStatus(Commands.s_Suppressor2PowerModeId, "SU2 power mode", typeof(short))]
    [SetStatus(Commands.s_Suppressor2PowerModeId, "SU2 power mode", typeof(short))]
    [GetStatus(Commands.s_SuppressorPowerModeId, "3C SU power mode", typeof(short))]
    [SetStatus(Commands.s_SuppressorPowerModeId, "3C SU power mode", typeof(short))]
    public IIntProperty PowerModeProperty
    {
      get;
      set;
    }


    /// <summary>
    /// Reads 0 when the property has no value. Its setter is used by status updates.
    /// </summary>
    [GetStatus(Commands.s_Suppressor2ModeId, "SU2 mode", typeof(short))]
    [GetStatus(Commands.s_SuppressorModeId, "3C SU mode", typeof(short))]
    internal int Mode
    {
      get
      {
        return (m_ModeProperty.Value != null)
                 ? (int)m_ModeProperty.Value
                 : (int)0;
      }

      set
      {
        // Bypass the onsetproperty
        m_ModeProperty.Update(value);
      }
    }

    /// <summary>
    /// A measured current copied into the read-only current property. A null value reads as 0.
    /// </summary>
    [GetStatus(Commands.s_SuppressorMeasuredCurrentId, "3C SU current actual", typeof(float))]
    [GetStatus(Commands.s_Suppressor2MeasuredCurrentId, "SU2 current actual", typeof(float))]
    internal float Current
    {
      get
      {
        return (m_CurrentProperty.Value != null)
                 ? (float)m_CurrentProperty.Value
                 : 0f;
      }

      set
      {
        m_CurrentProperty.Update(value);
      }
    }

    /// <summary>
    /// Setting the product type also recomputes m_EluentCategory, which decides whether
    /// GetEluentType uses the anion or the cation rules.
    /// </summary>
    [GetStatus(Commands.s_SuppressorProductTypeId, "3C SU 1-wire product type", 6)]
    [GetStatus(Commands.s_Suppressor2ProductTypeId, "SU2 1-wire product type", 6)]
    internal string ProductType
    {
      get
      {
        return m_ProductType;
      }

      set
      {
        // The eluent category is recomputed on every assignment, including an empty one.
        m_ProductType = value;
        m_EluentCategory = SuppressorHelper.GetEluentCategory(value);
      }
    }

    /// <summary>
    /// Gets or sets product ID.
    /// </summary>
    [GetStatus(Commands.s_SuppressorProductIdId, "3C SU 1-wire product ID", 6)]
    [GetStatus(Commands.s_Suppressor2ProductIdId, "SU2 1-wire product ID", 6)]
    internal string ProductId
    {
      get { return m_ProductId; }
      set
      {
        // Normalises the raw firmware ID with the fake and real prefixes, a start of 0, a length
        // of 6 and front padding with '0'. The stored form is the key looked up in the product ID
        // maps.
        m_ProductId = RenameFirmwareStringPropertyConverter.GetRenamedData(
          value,
          ProductDataHelper.FwFakeIdPrefix,
          ProductDataHelper.RealIdPrefix,
          0,
          6,
          Padding.Front,
          '0');

        // The field is assigned first because UpdateSuppressorType reads ProductId. An empty ID
        // skips the type update and leaves the type property as it was.
        if (!String.IsNullOrEmpty(m_ProductId))
        {
          UpdateSuppressorType(true);
        }

        // Audits and limit checks run only on a live session, so polling before connect changes
        // nothing.
        if (CommunicationProvider.CommunicationSession == CommunicationSession.Connected)
        {
          if (String.IsNullOrEmpty(ProductTypeName))
          {
            m_Device.AuditMessage(AuditLevel.Info, String.Format(CultureInfo.CurrentCulture, Messages.InvalidSuppressorId, m_ProductId));
          }

          // Clamps flow, then current, to the just-resolved type's limits. For example, switching
          // to a 2mm type while the pump runs 1.0 raises AdjustFlow with a limit of 0.75.
          CheckToAdjustFlow(m_PumpFlow.FlowRate);
          CheckToAdjustCurrent();
        }
      }
    }

    /// <summary>
    /// A null flow is never out of range. maxFlow is always assigned, so callers can report it
    /// either way. The comparison uses flow precision, so a value equal to the limit at that
    /// precision passes.
    /// </summary>
    private bool IsFlowOutOfRange(double? flow, int? type, out double maxFlow)
    {
      maxFlow = GetMaxFlow(type);

      return flow != null && SharedHelper.Compare(flow.Value, maxFlow, PumpFlowPortUserHelper.FlowPrecision) > 0;
    }

    /// <summary>
    /// Starts at the configured no-suppressor high limit and narrows for specific types.
    /// AERS_Carbonate_2mm is not in Is2mmSuppressor's list, so it keeps 1.00. ACRS_ICE_4mm is in
    /// that list, so it gets 0.75.
    /// </summary>
    private double GetMaxFlow(int? supperssorType)
    {
      double limit = ICS4500Configuration.m_FlowLimitHighNoEgNoSuppressor;

      if (!Andromeda && supperssorType == (int?)UINonAndromedaSuppressorType.AERS_Carbonate_2mm)
      {
        limit = s_MaxFlow1;
      }

      if (Is2mmSuppressor(supperssorType))
      {
        limit = s_MaxFlow75;
      }

      return limit;
    }

    /// <summary>
    /// Casts the stored int to the active kind's enum, and null compares false. The non-Andromeda
    /// list also counts ACRS_ICE_4mm, so the 0.75 cap covers it.
    /// </summary>
    private bool Is2mmSuppressor(int? suppressorType)
    {
      if (Andromeda)
      {
        var suppressor = (UIAndromedaSuppressorType?)suppressorType;
        return suppressor == UIAndromedaSuppressorType.AERS_2mm || suppressor == UIAndromedaSuppressorType.CERS_2mm;
      }

      var non = (UINonAndromedaSuppressorType?)suppressorType;

      return non == UINonAndromedaSuppressorType.AERS_2mm
             || non == UINonAndromedaSuppressorType.CERS_2mm
             || non == UINonAndromedaSuppressorType.SC_CERS_2mm
             || non == UINonAndromedaSuppressorType.ERD_2mm
             || non == UINonAndromedaSuppressorType.ACRS_2mm
             || non == UINonAndromedaSuppressorType.CCRS_2mm
             || non == UINonAndromedaSuppressorType.ACRS_ICE_4mm;
    }

    /// <summary>
    /// Raises AdjustFlow with the original flow, the milliliter limit and a message. The limit is
    /// converted to the pump's unit only for the message text.
    /// </summary>
    private void CheckToAdjustFlow(float flow)
    {
      double maxFlow;
      if (IsFlowOutOfRange(flow, m_TypeProperty.Value, out maxFlow))
      {
        double tempFlow = SharedHelper.ConvertFlowFromMilliLiter(m_PumpFlow.FlowRateUnitType, maxFlow);
        AdjustFlow(
          flow,
          maxFlow,
          String.Format(CultureInfo.CurrentCulture, Messages.SuppressorFlowAdjustment, tempFlow, FlowUnit, GetSuppressorName(m_TypeProperty.Value)));
      }
    }

    /// <summary>
    /// Queues the type's cap when the setpoint exceeds it. For example, a non-Andromeda CERS_4mm at
    /// 400 mA gets an Info message and a setpoint of 300.
    /// </summary>
    private void CheckToAdjustCurrent()
    {
      int maxCurrent = GetMaxCurrent(m_TypeProperty.Value, PowerModeProperty.Value);
      if (CurrentSetPoint > maxCurrent)
      {
        m_Device.AuditMessage(AuditLevel.Info, String.Format(CultureInfo.CurrentCulture, Messages.SuppressorCurrentAdjustment, maxCurrent, GetSuppressorName(m_TypeProperty.Value)));
        DriverHelper.AddCommand(Communication, CommandDictionary[CommandKey.CurrentSetPoint].Setter(), maxCurrent);
      }
    }

    /// <summary>
    /// Clears the type name, remembers the old type, and resolves the ID through the active kind's
    /// map. An ID not in the map leaves the property unchanged with firmware type None.
    /// CheckToSetSuppressorType then queues nothing, because the type did not change.
    /// </summary>
    private void UpdateSuppressorType(bool sendCommand)
    {
      ProductTypeName = string.Empty;

      FirmwareSuppressorType firmwareType = FirmwareSuppressorType.None;

      int? oldType = m_TypeProperty.Value;

      if (Andromeda && m_AndromedaProductId2Ui.ContainsKey(ProductId))
      {
        UIAndromedaSuppressorType currentType = m_AndromedaProductId2Ui[ProductId];
        firmwareType = s_AndromedaEditorToFirmware[currentType];
        ProductTypeName = currentType.ToString();
        m_TypeProperty.Update((int)currentType);
      }
      else if (!Andromeda && m_NonAndromedaProductId2Ui.ContainsKey(ProductId))
      {
        UINonAndromedaSuppressorType currentType = m_NonAndromedaProductId2Ui[ProductId];
        firmwareType = s_ErsEditorToFirmware[currentType];
        ProductTypeName = currentType.ToString();
        m_TypeProperty.Update((int)currentType);
      }

      CheckToSetSuppressorType(oldType, firmwareType, sendCommand);
    }

    /// <summary>
    /// Off or Prime switches the suppressor off with an error naming the priming condition. Other
    /// modes leave it alone.
    /// </summary>
    private void OnPumpModeChange(PumpMode newMode)
    {
      if (newMode == PumpMode.Off || newMode == PumpMode.Prime)
      {
        TurnOffSuppressorMode(Messages.SuppressorPumpPrimingInvalidFlowRate);
      }
    }

    /// <summary>
    /// Zero or negative flow switches the suppressor off. A positive flow does not switch it back
    /// on.
    /// </summary>
    private void OnPumpFlowRateChange(float flowRate)
    {
      if (flowRate <= 0)
      {
        TurnOffSuppressorMode(Messages.SuppressorOffInvalidFlowRate);
      }
    }

    /// <summary>
    /// Queues the firmware type only when the UI type actually changed and sending was requested.
    /// This avoids resending the same type after each product ID poll.
    /// </summary>
    private void CheckToSetSuppressorType(int? oldType, FirmwareSuppressorType firmwareType, bool sendCommand)
    {
      if (oldType != m_TypeProperty.Value)
      {
        if (sendCommand)
        {
          DriverHelper.AddCommand(
            Communication,
            CommandDictionary[CommandKey.Type].Setter(),
            (short)firmwareType);
        }
      }
    }

    /// <summary>
    /// While the option is installed, any type different from the detected one is incompatible.
    /// With nothing installed every type is allowed.
    /// </summary>
    private bool IncompatibleSuppressorType(int selectedUiType)
    {
      return (OptionInstalled == 1 && m_TypeProperty.Value != selectedUiType);
    }

    /// <summary>
    /// Reverse-looks up the UI type for a firmware code in the active kind's map, returning 0
    /// (None) when the code is undefined or absent. Carbonate and plain AERS share codes, so the
    /// first match found in enumeration is returned.
    /// </summary>
    private int FwTypeToUiType(int fwType)
    {
      int result = 0;
      if (Enum.IsDefined(typeof(FirmwareSuppressorType), fwType))
      {
        FirmwareSuppressorType firmwareValue = (FirmwareSuppressorType)fwType;
        if (!Andromeda && s_ErsEditorToFirmware.Values.Contains(firmwareValue))
        {
          result = (int)s_ErsEditorToFirmware.FirstOrDefault(x => x.Value == firmwareValue).Key;
        }

        if (Andromeda && s_AndromedaEditorToFirmware.Values.Contains(firmwareValue))
        {
          result = (int)s_AndromedaEditorToFirmware.FirstOrDefault(x => x.Value == firmwareValue).Key;
        }
      }
      else
      {
        DriverHelper.DebugTrace("SRS Assert: value {0} not found. Rollback to None", fwType);
      }

      return result;
    }

    /// <summary>
    /// A null current always passes. Otherwise it fails above the cap and audits a Warning with the
    /// value, the cap and the type name.
    /// </summary>
    private bool IsCurrentInRange(int? type, int? current, int? powerMode)
    {
      int maxCurrent = GetMaxCurrent(type, powerMode);
      if (current != null && current > maxCurrent)
      {
        string suppressorName = GetSuppressorName(type);
        m_Device.AuditMessage(AuditLevel.Warning, String.Format(CultureInfo.CurrentCulture, Messages.SuppressorOverCurrent, current, maxCurrent, suppressorName));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Every Andromeda type counts, and so do the two non-Andromeda carbonate types. OnPreflightEnd
    /// checks these only when the option is installed.
    /// </summary>
    private bool IsOneWireSuppressor(int? type)
    {
      return this.Andromeda || (type != null && (type == (int)UINonAndromedaSuppressorType.AERS_Carbonate_4mm || type == (int)UINonAndromedaSuppressorType.AERS_Carbonate_2mm));
    }

    /// <summary>
    /// Andromeda is capped only in ConstantCurrent, and its AERS_4mm has no case, so it keeps
    /// CurrentMaximum. Non-Andromeda is capped regardless of power mode; AERS_Carbonate_2mm, for
    /// example, gives 30.
    /// </summary>
    private int GetMaxCurrent(int? suppressorType, int? powerMode)
    {
      int current = SuppressorBlockProperties.CurrentMaximum;

      if (Andromeda && powerMode != null && powerMode == (int)PowerMode.ConstantCurrent)
      {
        var type = (UIAndromedaSuppressorType?)suppressorType;

        if (type != null)
        {
          switch (type.Value)
          {
            case UIAndromedaSuppressorType.AERS_2mm:
              current = s_MaxCurrent150;
              break;
            case UIAndromedaSuppressorType.CERS_4mm:
              current = s_MaxCurrent300;
              break;
            case UIAndromedaSuppressorType.CERS_2mm:
              current = s_MaxCurrent110;
              break;
            default:
              break;
          }
        }
      }
      else if (!Andromeda)
      {
        var type = (UINonAndromedaSuppressorType?)suppressorType;

        if (type != null)
        {
          switch (type.Value)
          {
            case UINonAndromedaSuppressorType.AERS_2mm:
            case UINonAndromedaSuppressorType.ERD_2mm:
              current = s_MaxCurrent150;
              break;
            case UINonAndromedaSuppressorType.CERS_4mm:
            case UINonAndromedaSuppressorType.SC_CERS_4mm:
              current = s_MaxCurrent300;
              break;
            case UINonAndromedaSuppressorType.CERS_2mm:
            case UINonAndromedaSuppressorType.SC_CERS_2mm:
              current = s_MaxCurrent110;
              break;
            case UINonAndromedaSuppressorType.AERS_Carbonate_4mm:
              current = s_MaxCurrent125;
              break;
            case UINonAndromedaSuppressorType.AERS_Carbonate_2mm:
              current = s_MaxCurrent30;
              break;
            default:
              break;
          }
        }
      }

      return current;
    }

    /// <summary>
    /// The name is the active enum's ToString, and null gives an empty string. An int with no enum
    /// name formats as its digits.
    /// </summary>
    private string GetSuppressorName(int? suppressorType)
    {
      string suppressorName = String.Empty;

      if (Andromeda)
      {
        var andromedaSuppressor = (UIAndromedaSuppressorType?)suppressorType;
        if (andromedaSuppressor != null)
        {
          suppressorName = andromedaSuppressor.ToString();
        }
      }
      else
      {
        var nonAndromedaSuppressor = (UINonAndromedaSuppressorType?)suppressorType;
        if (nonAndromedaSuppressor != null)
        {
          suppressorName = nonAndromedaSuppressor.ToString();
        }
      }

      return suppressorName;
    }

    private void TurnOffSuppressorMode(string errorText)
    {
      // We guard it here because when we change the property to 0, it will send the setcommand out.
      // But firmware will not switch it off.
      if (Mode != 0)
      {
        // An empty error text queues the off command without auditing anything.
        if (!String.IsNullOrEmpty(errorText))
        {
          m_Device.AuditMessage(AuditLevel.Error, errorText);
        }

        // Only the command is queued here. The Mode property changes when firmware status reports
        // the new value.
        DriverHelper.AddCommand(Communication, CommandDictionary[CommandKey.Mode].Setter(), (short)0);
      }
    }

    /// <summary>
    /// We should only allow the suppressor to be turned on when the pump is on and is not in prime mode.
    /// </summary>
    /// <param name="mode">
    /// 0: Off;
    /// 1: On;
    /// </param>
    /// <returns>true if add command to the queue, false otherwise.</returns>
    private bool SetMode(ushort mode)
    {
      if (mode == 0 || (m_PumpFlow.FlowRate > 0 && m_PumpFlow.PumpMode == PumpMode.On))
      {
        DriverHelper.AddCommand(Communication, CommandDictionary[CommandKey.Mode].Setter(), mode);
        return true;
      }

      m_Device.AuditMessage(AuditLevel.Error, Messages.SuppressorCannotBeTurnedOnIfZeroFlowRateOrPumpOffOrPriming);
      return false;
    }

    /// <summary>
    /// Used to create status commands for both command based polling techniques.
    /// </summary>
    /// <returns>List of status commands.</returns>
    protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
    {
      List<IFirmwareCommand> statusCommands =
        FirmwareCommand.CreateConditionalStatusCommands(
          this,
          getStatus => CommandDictionary.Values.Any(item => getStatus.FirmwareCommandInfo.Equals(item.CommandInfos.First()))).ToList();

      for (int i = 0; i < ProductDataHelper.ProductDataCount; ++i)
      {
        statusCommands.Add(
          DriverHelper.CreateUpdateCommand(
            EpcProperties[i],
            m_Device,
            CommandDictionary[CommandKey.ProductId + i]));
      }

      if (CommandDictionary.ContainsKey(CommandKey.ReadOneWireData))
      {
        statusCommands.Add(new FirmwareCommand(CommandDictionary[CommandKey.ReadOneWireData].CommandInfos.Reader(), UserBlockDataCallback));
      }

      return statusCommands;
    }

    /// <summary>
    /// Null responses are ignored. The layout decoded matches the one SuppressorBlockProperties was
    /// created for. m_SuppressorBlockData exists whenever this callback is registered, since both
    /// depend on ReadOneWireData.
    /// </summary>
    private void UserBlockDataCallback(byte[] bytes)
    {
      if (bytes != null)
      {
        if (Andromeda)
        {
          m_SuppressorBlockData.Update(AndromedaSuppressorBlockData.FromBytes(bytes));
        }
        else
        {
          m_SuppressorBlockData.Update(SuppressorBlockData.FromBytes(bytes));
        }
      }
    }

    /// <summary>
    /// After the base connect steps, this sets non-Andromeda defaults and then applies the flow and
    /// current clamps for whatever type is now known.
    /// </summary>
    public override void DoTasksAfterConnect()
    {
      base.DoTasksAfterConnect();

      // Setting this property in DoTasksAfterConnect is required due to a loading
      // order issue which exists between the ICS 4000 and ICS 4500 drivers. Recently
      // a On Value Set Property event was added to this property in the ICS4500 driver
      // to send out the power mode command to the H/W when ever this property was set/changed.
      // Due to this change the ICS 4000 driver now has to be loaded before the ICS 4500 driver. 
      // Unfortunatly the ICS 4500 driver also sets the power mode property to its default state
      // when it has its ResetRunHardwareCommands method called. This method is the first method called
      // when a run is "Activated". Due to the loading order of the 4000/4500 drivers and the time the ResetRunHardwareCommands
      // method is called the ICS 4500 driver set this property to its default state. With the On Value Set Property
      // event on this property now there is a connection error because the "Set 3C Suppressor Current Mode Power Mode" command
      // is being sent out while the H/W is trying to connect. As part of the connect process the "Get 3C Suppressor Current Mode Power Mode
      // command is sent out the first time. The properties are then updated with the "Get Power Mode" response data. This will now
      // cause the On Value Set Property event to send the "Set 3C Suppressor Current Mode Power Mode" command out a Second time which
      // causes the EXI connection timeout because the H/W is expecting the "Get 3C Suppressor Current Mode Power Mode" to be returned
      // and not the "Set 3C Suppressor Current Mode Power Mode" command.
      // To fix this issue we delay setting the ener power mode property until here. This assures that the enter run hw commands
      // are done before we set this property and the "Set 3C Suppressor Current Mode Power Mode" is executed. 

      // Toggling 3C Power Mode (CV/CC) to on and back off Causes a "Failed to Connect - Windows I/O="=Win32IocError - Undetermined Error (100ec)" when switching Runs/Drivers
      if (!Andromeda)
      {
      PowerModeProperty.Update(1);

      if (String.Equals(Communication.UsbAddress, CommonConstants.Demo))
      {
        // A demo connection reports no option. The setter skips its reset branch for the demo
        // address and just stores 0.
        OptionInstalled = 0;
      }
      }
      
      CheckToAdjustFlow(m_PumpFlow.FlowRate);
      CheckToAdjustCurrent();
    }

    /// <summary>
    /// Selects the one-wire ready bit for this channel: connector A uses Suppressor1Ready and any
    /// other connector uses Suppressor2Ready.
    /// </summary>
    private OneWireDataReadyFlag DataReadyFlag
    {
      get
      {
        return (Connector == ICS4500Config.Connector.A)
               ? OneWireDataReadyFlag.Suppressor1Ready
               : OneWireDataReadyFlag.Suppressor2Ready;
      }
    }

    /// <summary>
    /// A non-Andromeda channel with no option installed always counts as ready, whatever the flags
    /// say.
    /// </summary>
    internal bool IsOneWireDataReady(OneWireDataReadyFlag flags)
    {
      return ((DataReadyFlag & flags) != 0) || (!Andromeda && OptionInstalled == 0);
    }

    /// <summary>
    /// Queues a block read only on a change from not ready to ready. A non-Andromeda channel with
    /// no option is ready in both flag sets, so no read is queued.
    /// </summary>
    public void GetUserBlockData(OneWireDataReadyFlag oldFlags, OneWireDataReadyFlag newFlags)
    {
      if (CommandDictionary.ContainsKey(CommandKey.ReadOneWireData) && !IsOneWireDataReady(oldFlags) && IsOneWireDataReady(newFlags))
      {
        DriverHelper.AddCommand(Communication, CommandDictionary[CommandKey.ReadOneWireData].CommandInfos.Reader());
      }
    }

    /// <summary>
    /// The product type's category selects the anion or cation rules. Any other category returns
    /// null.
    /// </summary>
    internal EluentType? GetEluentType()
    {
      switch (m_EluentCategory)
      {
        case EluentCategory.Anion:
          return GetAnionEluentType();
        case EluentCategory.Cation:
          return GetCationEluentType();
        default:
          return null;
      }
    }

    /// <summary>
    /// With the mode Off this returns null. A null concentration counts as present. For example,
    /// carbonate 4.5 and bicarbonate 1.4 with all else 0 give CarbonateBicarbonate. Carbonate plus
    /// both bicarbonate and hydroxide falls through to AnionOther.
    /// </summary>
    private EluentType? GetAnionEluentType()
    {
      if (Mode == CommonConstants.Off)
      {
        return null;
      }

      // Each flag is true for a nonzero or null value. Only an explicit 0 marks the eluent absent,
      // and a missing property counts as absent.
      bool isCarbonate = m_CarbonateProperty != null && (m_CarbonateProperty.Value != 0 || m_CarbonateProperty.Value == null);
      bool isBicarbonate = m_BicarbonateProperty != null && (m_BicarbonateProperty.Value != 0 || m_BicarbonateProperty.Value == null);
      bool isHydroxide = m_HydroxideProperty != null && (m_HydroxideProperty.Value != 0 || m_HydroxideProperty.Value == null);
      bool isTetraborate = m_TetraborateProperty != null && (m_TetraborateProperty.Value != 0 || m_TetraborateProperty.Value == null);
      bool isOtherEluent = m_OtherEluentProperty != null && (m_OtherEluentProperty.Value != 0 || m_OtherEluentProperty.Value == null);
      if (isCarbonate && !isTetraborate && !isOtherEluent)
      {
        if (isBicarbonate && !isHydroxide)
        {
          return EluentType.CarbonateBicarbonate;
        }

        if (isHydroxide && !isBicarbonate)
        {
          return EluentType.CarbonateHydroxide;
        }

        if (!isBicarbonate && !isHydroxide)
        {
          // Carbonate alone, with no tetraborate or other eluent, returns EluentTypeStart.
          return EluentType.EluentTypeStart;
        }
      }

      if (isBicarbonate && !isCarbonate && !isHydroxide && !isTetraborate && !isOtherEluent)
      {
        return EluentType.Bicarbonate;
      }

      // Hydroxide plus tetraborate maps to HydroxideTetraborate. Hydroxide alone maps to Hydroxide.
      if (isHydroxide && !isCarbonate && !isBicarbonate && !isOtherEluent)
      {
        return isTetraborate ? EluentType.HydroxideTetraborate : EluentType.Hydroxide;
      }

      if (isTetraborate && !isCarbonate && !isBicarbonate && !isHydroxide && !isOtherEluent)
      {
        return EluentType.Tetraborate;
      }

      // Any present combination not matched above is AnionOther, and nothing present is null. MSA
      // and H2SO4 are ignored on the anion side.
      if (isCarbonate || isBicarbonate || isHydroxide || isTetraborate || isOtherEluent)
      {
        return EluentType.AnionOther;
      }

      return null;
    }

    /// <summary>
    /// The same null-means-present rule applies. H2SO4 with MSA gives H2SO4MSA, and either alone
    /// gives its own type. Any other eluent present makes the result CationOther even when H2SO4 or
    /// MSA is also set.
    /// </summary>
    private EluentType? GetCationEluentType()
    {
      if (Mode == CommonConstants.Off)
      {
        return null;
      }

      bool isH2SO4 = m_H2SO4Property != null && (m_H2SO4Property.Value != 0 || m_H2SO4Property.Value == null);
      bool isMSA = m_MsaProperty != null && (m_MsaProperty.Value != 0 || m_MsaProperty.Value == null);
      bool isOtherEluent = m_OtherEluentProperty != null && (m_OtherEluentProperty.Value != 0 || m_OtherEluentProperty.Value == null);
      if (!isOtherEluent)
      {
        if (isH2SO4)
        {
          return isMSA ? EluentType.H2SO4MSA : EluentType.H2SO4;
        }

        if (isMSA)
        {
          return EluentType.MSA;
        }
      }

      if (isH2SO4 || isMSA || isOtherEluent)
      {
        return EluentType.CationOther;
      }

      return null;
    }

    /// <summary>
    /// Clears the product data properties on disconnect, so a stale ID or type does not survive to
    /// the next connection.
    /// </summary>
    public override void DoTasksBeforeDisconnect()
    {
      base.DoTasksBeforeDisconnect();
      ProductDataHelper.ResetProperties(EpcProperties);
    }

    #region IPumpFlowClient

    /// <summary>
    /// Raised by CheckToAdjustFlow, carrying the current flow, the milliliter limit and an audit
    /// text for the subscriber.
    /// </summary>
    public event AdjustFlow AdjustFlow;

    #endregion

    #region IPreflightDevice

    /// <summary>
    /// Seeds preflight state from the current property values. Samples and semantic checks null the
    /// current, mode and voltage, so only values set in the program count. Without a voltage
    /// property, m_Voltage stays null.
    /// </summary>
    private void OnPreflightBegin(PreflightEventArgs args)
    {
      PreflightData = new Preflight();
      PreflightData.m_DoFlowRequiredMessage = true;
      PreflightData.m_Type = m_TypeProperty.Value;
      PreflightData.m_PowerMode = PowerModeProperty.Value;

      if (args.RunContext.IsSample || args.RunContext.IsSemanticCheck)
      {
        PreflightData.m_Current = null;
        PreflightData.m_Mode = null;
        PreflightData.m_Voltage = null;
      }
      else
      {
        if (m_VoltageSetProperty != null)
        {
          PreflightData.m_Voltage = m_VoltageSetProperty.Value ?? 0;
        }

        PreflightData.m_Current = m_CurrentSetProperty.Value ?? 0;
        PreflightData.m_Mode = m_ModeProperty.Value;
      }
    }

    /// <summary>
    /// A lost connection skips all checks. checkCondition excludes semantic checks, and for
    /// one-wire suppressors it also requires the option to be installed. For example, an
    /// uninstalled Andromeda channel gets no current or flow check.
    /// </summary>
    private void OnPreflightEnd(PreflightEventArgs args)
    {
      // Connection to the ICS 4500 may have been lost
      if (CommunicationProvider.Communication == null)
      {
        return;
      }

      var paras = args.RunContext.CustomData as PreflightSharedParametersV2;
      var flow = paras.Flow;
      bool checkCondition = !args.RunContext.IsSemanticCheck
          && (!IsOneWireSuppressor(PreflightData.m_Type) || OptionInstalled == 1);

      // Messages are audited only when the program set a suppressor property during this
      // preflight.
      if (PreflightData.HasCommand)
      {
        // If the suppressor is disconnected when we start the run, we
        // should audit the warning instead of error. In this case, the type may be Andromeda
        // or non-Andromeda, and the OptionsInstalled is 0.
        if (!IsCategoryMatching)
        {
          if (Andromeda)
          {
            m_Device.AuditMessage(AuditLevel.Warning, Messages.NeedAndromedaSuppressor);
          }
          else
          {
            m_Device.AuditMessage(AuditLevel.Warning, Messages.NeedNonAndromedaSuppressor);
          }
        }
        else if (Andromeda && OptionInstalled == 0)
        {
          // A nonzero type on a disconnected Andromeda channel is only a warning, because the
          // suppressor may be attached before the run.
          if (PreflightData.m_Type != 0)
          {
            m_Device.AuditMessage(AuditLevel.Warning, Messages.SuppressorDisconnected);
          }
        }

        if (checkCondition)
        {
          IsCurrentInRange(PreflightData.m_Type, PreflightData.m_Current, PreflightData.m_PowerMode);
        }
      }

      if (checkCondition)
      {
        CheckFlow(flow);
      }
    }

    /// <summary>
    /// The limit comes from the type recorded in preflight. maxFlow is overwritten by the out
    /// parameter whenever the type check runs, and the Error message shows it in the pump's unit.
    /// </summary>
    private void CheckFlow(double? flow)
    {
      double maxFlow = ICS4500Configuration.m_FlowLimitHighNoEgNoSuppressor;
      if (PreflightData.HasCommand && IsFlowOutOfRange(flow, PreflightData.m_Type, out maxFlow))
      {
        double tempFlow = SharedHelper.ConvertFlowFromMilliLiter(m_PumpFlow.FlowRateUnitType, maxFlow);
        m_Device.AuditMessage(AuditLevel.Error, String.Format(CultureInfo.CurrentCulture, Messages.SuppressorFlowOverLimit, tempFlow, FlowUnit, GetSuppressorName(m_TypeProperty.Value)));
      }
    }

    /// <summary>
    /// Requires pump flow when the program turns the mode on or sets a positive current or voltage.
    /// Manual runs are skipped. Clearing m_DoFlowRequiredMessage limits the error to once per
    /// preflight.
    /// </summary>
    private void OnPreflightSync(PreflightEventArgs args)
    {
      if (PreflightData.HasCommand)
      {
        if (PreflightData.m_DoFlowRequiredMessage && !args.RunContext.IsManual)
        {
          if ((PreflightData.m_Mode == 1)
              || PreflightData.m_Current > 0
              || PreflightData.m_Voltage > 0)
          {
            if (!DriverHelper.PreflightPumpOn(args.RunContext))
            {
              m_Device.AuditMessage(AuditLevel.Error, Messages.SuppressorFlowRequired);
              PreflightData.m_DoFlowRequiredMessage = false;
            }
          }
        }
      }
    }

    /// <summary>
    /// Records the mode and marks a command. It immediately reports an error when the mode is On
    /// and the program's pump is not on.
    /// </summary>
    private void OnPreflightModeSetProperty(SetPropertyEventArgs args)
    {
      short mode;
      if (PropertyConverterHelper.TryConvertToValue(args, out mode))
      {
        PreflightData.m_Mode = mode;
        PreflightData.HasCommand = true;

        if (!DriverHelper.PreflightPumpOn(args.RunContext))
        {
          if (PreflightData.m_Mode == 1)
          {
            m_Device.AuditMessage(AuditLevel.Error, Messages.SuppressorCannotBeTurnedOnIfZeroFlowRateOrPumpOffOrPriming);
          }
        }
      }
    }

    /// <summary>
    /// Only records the power mode. Later current and voltage preflights compare against it, so a
    /// power mode set earlier in the program decides which setpoint is flagged.
    /// </summary>
    private void OnPreflightPowerModeProperty(SetPropertyEventArgs args)
    {
      short mode;
      if (PropertyConverterHelper.TryConvertToValue(args, out mode))
      {
        PreflightData.m_PowerMode = mode;
        PreflightData.HasCommand = true;
      }
    }

    /// <summary>
    /// Checks the pump using the mode recorded so far, so only a mode-on set earlier in the program
    /// triggers the flow error. A positive current with type 0 or power mode 0 audits an error, but
    /// the value is still recorded.
    /// </summary>
    private void OnPreflightCurrentSetProperty(SetPropertyEventArgs args)
    {
      //// Preflight check for the pump flow in real run mode
      if (PreflightData.m_Mode == 1)
      {
        if (!DriverHelper.PreflightPumpOn(args.RunContext))
        {
          m_Device.AuditMessage(AuditLevel.Error, Messages.SuppressorCannotBeTurnedOnIfZeroFlowRateOrPumpOffOrPriming);
        }
      }

      int current;
      if (PropertyConverterHelper.TryConvertToValue(args, out current))
      {
        if (current > 0)
        {
          if (PreflightData.m_Type == 0) // None
          {
            m_Device.AuditMessage(AuditLevel.Error, Messages.SuppressorInvalidType);
          }

          if (PreflightData.m_PowerMode == 0) // ConstantVoltage
          {
            m_Device.AuditMessage(AuditLevel.Error, Messages.CantSetCurrent);
          }
        }

        PreflightData.m_Current = current;
        PreflightData.HasCommand = true;
      }
    }

    /// <summary>
    /// Mirrors the current check. A positive voltage with type 0, or with power mode 1
    /// (ConstantCurrent), audits an error, and the value is still recorded.
    /// </summary>
    private void OnPreflightVoltageSetProperty(SetPropertyEventArgs args)
    {
      //// Preflight check for the pump flow in real run mode
      if (PreflightData.m_Mode == 1)
      {
        if (!DriverHelper.PreflightPumpOn(args.RunContext))
        {
          m_Device.AuditMessage(AuditLevel.Error, Messages.SuppressorCannotBeTurnedOnIfZeroFlowRateOrPumpOffOrPriming);
        }
      }

      double voltage;
      if (PropertyConverterHelper.TryConvertToValue(args, out voltage))
      {
        if (voltage > 0)
        {
          if (PreflightData.m_Type == 0) // None
          {
            m_Device.AuditMessage(AuditLevel.Error, Messages.SuppressorInvalidTypeVoltage);
          }

          if (PreflightData.m_PowerMode == 1) // ConstantCurrent
          {
            m_Device.AuditMessage(AuditLevel.Error, Messages.CantSetVoltage);
          }
        }

        PreflightData.m_Voltage = voltage;
        PreflightData.HasCommand = true;
      }
    }

    /// <summary>
    /// When installed, a type other than the detected one is warned about and not recorded, except
    /// during semantic checks where it is recorded.
    /// </summary>
    private void OnPreflightTypeSetProperty(SetPropertyEventArgs args)
    {
      short type;
      if (PropertyConverterHelper.TryConvertToValue(args, out type))
      {
        if (IncompatibleSuppressorType(type) && !args.RunContext.IsSemanticCheck)
        {
          m_Device.AuditMessage(
            AuditLevel.Warning,
            string.Format(Messages.SuppressorTypeCantSwitch, ProductTypeName, CultureInfo.CurrentCulture));
        }
        else
        {
          PreflightData.m_Type = type;
          PreflightData.HasCommand = true;
        }
      }
    }

    internal enum Category
    {
      NonAndromeda,
      Andromeda
    }

    /// <summary>
    /// False before the first preflight, because PreflightData is null until OnPreflightBegin.
    /// </summary>
    public bool HasCommand
    {
      get { return PreflightData != null && PreflightData.HasCommand; }
    }

    /// <summary>
    /// ProductId through LotNumber must stay consecutive and in the order of the emulator
    /// callbacks. CreateStatusCommands addresses them as ProductId + i, and CreateEpcProperties
    /// starts from ProductId.
    /// </summary>
    internal enum CommandKey
    {
      Type = 0,
      CurrentSetPoint,
      VoltageSetPoint,
      Mode,
      Voltage,
      Current,
      PowerMode,
      OptionInstalled,
      ProductId,
      ProductType,
      BestUsedByDate,
      SerialNumber,
      LotNumber,
      ReadOneWireData,
      OneWireDataReady,
      RealTimeInjectionCounts,
      RealTimeMaxDataSeen
    }

    /// <summary>
    /// These values match the literal 0 and 1 checks in the preflight handlers and the default set
    /// in CreateProperties.
    /// </summary>
    internal enum PowerMode
    {
      ConstantVoltage = 0,
      ConstantCurrent
    }

    /// <summary>
    /// The UI values are what the type property stores and what GetMaxCurrent and GetMaxFlow
    /// compare. They are turned into firmware codes only through s_ErsEditorToFirmware.
    /// </summary>
    public enum UINonAndromedaSuppressorType
    {
      None = 0,
      AERS_4mm = 3,
      AERS_2mm = 4,
      CERS_4mm = 5,
      CERS_2mm = 6,
      SC_CERS_4mm = 21,
      SC_CERS_2mm = 22,
      ACRS_4mm = 23,
      ACRS_2mm = 24,
      CCRS_4mm = 25,
      CCRS_2mm = 26,
      ERD_4mm = 27,
      ERD_2mm = 28,
      ACRS_ICE_9mm = 29,
      ACRS_ICE_4mm = 30,
      AERS_Carbonate_4mm = 35,
      AERS_Carbonate_2mm = 36
    }

    public enum UIAndromedaSuppressorType
    {
      None = 0,
      AERS_4mm = 3,
      AERS_2mm = 4,
      CERS_4mm = 5,
      CERS_2mm = 6
    }

    /// <summary>
    /// Maps each non-Andromeda UI type to its firmware code. The two carbonate entries reuse the
    /// AERS codes, which is why FwTypeToUiType cannot recover them exactly.
    /// </summary>
    private static readonly IDictionary<UINonAndromedaSuppressorType, FirmwareSuppressorType> s_ErsEditorToFirmware =
      new Dictionary<UINonAndromedaSuppressorType, FirmwareSuppressorType>
        {
          { UINonAndromedaSuppressorType.None, FirmwareSuppressorType.None },
          { UINonAndromedaSuppressorType.AERS_4mm, FirmwareSuppressorType.AERS_4mm },
          { UINonAndromedaSuppressorType.AERS_2mm, FirmwareSuppressorType.AERS_2mm },
          { UINonAndromedaSuppressorType.CERS_4mm, FirmwareSuppressorType.CERS_4mm },
          { UINonAndromedaSuppressorType.CERS_2mm, FirmwareSuppressorType.CERS_2mm },
          { UINonAndromedaSuppressorType.SC_CERS_4mm, FirmwareSuppressorType.SC_CERS_4mm },
          { UINonAndromedaSuppressorType.SC_CERS_2mm, FirmwareSuppressorType.SC_CERS_2mm },
          { UINonAndromedaSuppressorType.ACRS_4mm, FirmwareSuppressorType.ACRS_4mm },
          { UINonAndromedaSuppressorType.ACRS_2mm, FirmwareSuppressorType.ACRS_2mm },
          { UINonAndromedaSuppressorType.CCRS_4mm, FirmwareSuppressorType.CCRS_4mm },
          { UINonAndromedaSuppressorType.CCRS_2mm, FirmwareSuppressorType.CCRS_2mm },
          { UINonAndromedaSuppressorType.ERD_4mm, FirmwareSuppressorType.ERD_4mm },
          { UINonAndromedaSuppressorType.ERD_2mm, FirmwareSuppressorType.ERD_2mm },
          { UINonAndromedaSuppressorType.ACRS_ICE_9mm, FirmwareSuppressorType.ACRS_ICE_9mm },
          { UINonAndromedaSuppressorType.ACRS_ICE_4mm, FirmwareSuppressorType.ACRS_ICE_4mm },
          { UINonAndromedaSuppressorType.AERS_Carbonate_4mm, FirmwareSuppressorType.AERS_4mm },
          { UINonAndromedaSuppressorType.AERS_Carbonate_2mm, FirmwareSuppressorType.AERS_2mm }
        };

    /// <summary>
    /// Maps each Andromeda UI type to a firmware code distinct from the non-Andromeda AERS and CERS
    /// codes. UpdateSuppressorType, OnSetTypeProperty and FwTypeToUiType all use it.
    /// </summary>
    private static readonly IDictionary<UIAndromedaSuppressorType, FirmwareSuppressorType> s_AndromedaEditorToFirmware =
      new Dictionary<UIAndromedaSuppressorType, FirmwareSuppressorType>
        {
          { UIAndromedaSuppressorType.None, FirmwareSuppressorType.None},
          { UIAndromedaSuppressorType.AERS_2mm, FirmwareSuppressorType.AAERS_2mm },
          { UIAndromedaSuppressorType.AERS_4mm, FirmwareSuppressorType.AAERS_4mm },
          { UIAndromedaSuppressorType.CERS_2mm, FirmwareSuppressorType.ACERS_2mm },
          { UIAndromedaSuppressorType.CERS_4mm, FirmwareSuppressorType.ACERS_4mm }
        };

    /// <summary>
    /// Holds simulated firmware registers. Set responders store the incoming value through
    /// DefaultSetResponse, and get responders return the stored value, so a set followed by a get
    /// round-trips.
    /// </summary>
    private class SuppressorEmulator
    {
      private bool m_Andromeda;
      private short m_PowerMode;
      private float m_MeasuredCurrent;
      private ushort m_CurrentSetPoint;
      private ushort m_Type;
      private ISuppressorBlockData m_BlockData;

      internal bool Andromeda
      {
        get
        {
          return m_Andromeda;
        }

        // Assigning the flag rewrites the simulated product type, product ID and lot number, and
        // the power mode default. It then builds a block data object of the matching layout filled
        // with defaults.
        set
        {
          m_Andromeda = value;

          m_ProductData.ProductType = value
                                        ? ICS4500Driver.AndromedaProductTypeFirmwareString
                                        : ICS4500Driver.NonAndromedaProductTypeFirmwareString;
          m_ProductData.ProductId = value
                                      ? ICS4500Driver.AndromedaProductIdFirmwareString
                                      : ICS4500Driver.NonAndromedaProductIdFirmwareString;
          m_ProductData.LotNumber = new FirmwareString(value ? s_CversLotNo : s_CcersLotNo);

          // Default to CC mode for non-Andromeda modules else CV
          m_PowerMode = (short)(value ? 0 : 1);

          // Create correct type of suppressor block data
          m_BlockData = !value ? new SuppressorBlockData() : (ISuppressorBlockData)new AndromedaSuppressorBlockData();
          // Filled with defaults so UserBlockData has data to return before any write.
          SuppressorBlockData.GetDefaultData(m_BlockData, true);
        }
      }

      /// <summary>
      /// m_MeasuredCurrent is not assigned anywhere in this emulator, so every response carries its
      /// initial value.
      /// </summary>
      public byte[] GetMeasuredCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_MeasuredCurrent);
      }

      public byte[] GetVoltage(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_Voltage);
      }

      public byte[] SetCurrentSetPoint(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_CurrentSetPoint);
      }

      public byte[] GetCurrentSetPoint(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_CurrentSetPoint);
      }

      public byte[] SetVoltageSetPoint(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_VoltageSetPoint);
      }

      public byte[] GetVoltageSetPoint(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_VoltageSetPoint);
      }

      public byte[] SetSuppressorType(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_Type);
      }

      public byte[] GetSuppressorType(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_Type);
      }

      public byte[] GetMode(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_Mode);
      }

      public byte[] SetMode(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_Mode);
      }

      public byte[] GetPowerMode(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_PowerMode);
      }

      public byte[] SetPowerMode(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_PowerMode);
      }

      public byte[] GetRfidPid(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_ProductData.ProductId);
      }

      public byte[] GetRfidType(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_ProductData.ProductType);
      }

      public byte[] GetRfidDate(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_ProductData.BestUsedByDate);
      }

      public byte[] GetRfidSerNo(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_ProductData.SerialNumber);
      }

      public byte[] GetRfidLotNo(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_ProductData.LotNumber);
      }

      /// <summary>
      /// Casts to the layout chosen in the Andromeda setter, so the bytes match the decoder
      /// UserBlockDataCallback picks for the same flag.
      /// </summary>
      internal byte[] UserBlockData(byte[] data)
      {
        if (Andromeda)
        {
          return CommunicationHelper.DefaultGetResponse(data, m_BlockData as AndromedaSuppressorBlockData);
        }

        return CommunicationHelper.DefaultGetResponse(data, m_BlockData as SuppressorBlockData);
      }

      public byte[] GetRealTimeInjectionCounts(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_RealTimeInjectionCounts);
      }

      public byte[] GetRealTimeMaxDataSeen(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_RealTimeMaxDataSeen);
      }

      private static readonly string s_CversLotNo = "15010020";
      private static readonly string s_CcersLotNo = "15010028";

      /// <summary>
      /// Initial simulated product data. The Andromeda setter replaces the product type, product ID
      /// and lot number, while the date and serial number keep these values.
      /// </summary>
      private ProductData m_ProductData = new ProductData("082540", "12004", "150101", "1401010001", s_CcersLotNo);
      private short m_Mode = 1;
      /// <summary>
      /// Readonly, so GetVoltage always answers with the voltage setpoint minimum.
      /// </summary>
      private readonly float m_Voltage = m_VoltageSetMinimum;
      private float m_VoltageSetPoint = m_VoltageSetMinimum;
      private int m_RealTimeInjectionCounts = SuppressorBlockData.DefaultTotalInjections;
      private float m_RealTimeMaxDataSeen = SuppressorBlockData.DefaultMaxDataSeen;
    }

    /// <summary>
    /// Holds one preflight's collected settings. A null field means the program did not set that
    /// value, or that sample and semantic check contexts suppressed it. HasCommand becomes true
    /// once any suppressor setting is recorded.
    /// </summary>
    internal class Preflight
    {
      internal bool m_DoFlowRequiredMessage;
      internal Nullable<int> m_Mode;
      internal Nullable<int> m_PowerMode;
      internal Nullable<int> m_Type;
      internal Nullable<int> m_Current;
      internal Nullable<double> m_Voltage;
      internal bool HasCommand { get; set; }

    }
    #endregion
  }
}
