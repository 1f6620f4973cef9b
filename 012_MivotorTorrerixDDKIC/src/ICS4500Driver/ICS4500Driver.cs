/*
 * Drives a USB-attached instrument module by building its main device, detectors, analog outputs,
 * calibrations and electrolytics group from the saved configuration, then connecting over a real
 * or virtual communication and answering text send/receive requests. Init must run before Connect,
 * because Connect and its helpers use m_Device and the symbol groups that Init creates. Connect
 * sends a handshake and reads configuration packets twice with a one-second pause between them. It
 * then compares the reported hardware options with the saved configuration and lets each
 * connectable symbol group run its own connect tasks. Module-info queries may open a communication
 * to another USB address, and EndGetModuleInfo then either reopens the driver's own module or
 * closes the query's communication, depending on m_PreviousCommunicationExisted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using CmHelpers;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Communication;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using DriverHelper = Mivotor.Torrerix.DDK.IC.CommonV2.DriverHelper;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
  /// <summary>
  /// The driver is its own first symbol group: the constructor adds it to m_SymbolGroups before any
  /// device group is created. It also serves as the communication context passed to the
  /// DriverHelper calls.
  /// </summary>
  [DriverID("Mivotor.Integrion")]
  public class ICS4500Driver : SymbolGroup, ICommunicationContext, IDriver, IDriverSendReceive, ICommunicationProvider, IDisposable, IPortProvidingDriver
  {
    /// <summary>
    /// Registry key name that SetVirtualPump reads the virtual-pump flag from. CreateEd and
    /// CreateQd read the same flag under Definitions.ProductName instead.
    /// </summary>
    private static readonly string RegistryName = "Integrion";
    /// <summary>
    /// Formatting 11003 with the default "G" format gives "11003", since no group separator is
    /// used. This string is the default for Suppressor1ProductType and, wrapped to six characters,
    /// is what the emulator returns for the first suppressor.
    /// </summary>
    internal static readonly string AndromedaProductType = 11003.ToString(CultureInfo.CurrentCulture);
    /// <summary>
    /// A six-character firmware string used as the emulator's reply to the first suppressor
    /// product-type query.
    /// </summary>
    internal static readonly FirmwareString AndromedaProductTypeFirmwareString = new FirmwareString(AndromedaProductType, 6);
    internal static readonly FirmwareString AndromedaProductIdFirmwareString = new FirmwareString("088667", 6);
    /// <summary>
    /// The value 11004 formatted the same way as AndromedaProductType. It seeds
    /// Suppressor2ProductType in the constructor.
    /// </summary>
    internal static readonly string NonAndromedaProductType = 11004.ToString(CultureInfo.CurrentCulture);
    internal static readonly FirmwareString NonAndromedaProductTypeFirmwareString = new FirmwareString(NonAndromedaProductType, 6);
    internal static readonly FirmwareString NonAndromedaProductIdFirmwareString = new FirmwareString("082541", 6);
    /// <summary>
    /// USB filter used to enumerate module addresses in Connect, to build the master-list
    /// DeviceInfo, and to answer GetModuleUsbAddress.
    /// </summary>
    private static readonly string s_VidPid = "USB\\\\VID_0994&PID_003A\\\\";
    /// <summary>
    /// Model numbers passed to the ED, CD and QD detector constructors.
    /// </summary>
    private static readonly string s_EdModelNo = "Integrion-ED";
    private static readonly string s_CdModelNo = "Integrion-CD";
    private static readonly string s_QdModelNo = "Integrion-QD";
    /// <summary>
    /// Limits copied onto QdCalibration in CreateQd: the voltage DAC offset runs from 0 to 10000
    /// with 0 decimals, and the slope runs from 0.75 to 1.25 with 2 decimals.
    /// </summary>
    private static readonly double s_QdVoltageDacOffsetMin = 0;
    private static readonly double s_QdVoltageDacOffsetMax = 10000;
    private static readonly int s_QdVoltageDacOffsetPrecision = 0;
    private static readonly double s_QdVoltageDacSlopeMin = 0.75;
    private static readonly double s_QdVoltageDacSlopeMax = 1.25;
    private static readonly int s_QdVoltageDacSlopePrecision = 2;
    /// <summary>
    /// Connect command with parameter 1, sent first in Connect.
    /// SendDisconnectCommandsCloseCommunication sends the same command with parameter 0.
    /// </summary>
    private static readonly IFirmwareCommand FirstConnectCommand = FirmwareCommand.CreateCommand((Commands.s_Dictionary[CommandId.Connect]).Handshaker(), (short)1);
    /// <summary>
    /// Firmware image stream, passed by reference through the StartDownloadFirmware,
    /// DownloadFirmware and EndDownloadFirmware steps.
    /// </summary>
    private FileStream m_Stream;
    private IDDK m_Ddk;
    /// <summary>
    /// Address of the driver's own module. Init sets it from the configuration and Connect sets it
    /// again. DoDisconnect and EndGetModuleInfo compare the live communication's address against
    /// it.
    /// </summary>
    private string m_UsbAddress;
    /// <summary>
    /// True once DoTasksAfterConnect has run, and cleared by every disconnect path.
    /// EndGetModuleInfo uses it to decide whether to reopen the driver's communication after a
    /// query or simply close it.
    /// </summary>
    private bool m_PreviousCommunicationExisted;
    /// <summary>
    /// Cache for GetStatusCommands; it stays null until the first access.
    /// </summary>
    private IEnumerable<IFirmwareCommand> m_StatusCommands;
    private ICS4500Configuration m_Config;
    private ICS4500Device m_Device;
    private EdDevice m_EdDevice;
    /// <summary>
    /// Stays null unless the CD detector node is checked. DoTasksAfterGetAll and Dispose test it
    /// for null.
    /// </summary>
    public CdDevice m_CdDevice;
    private QdDevice m_QdDevice;
    private ICommunication m_Communication;
    /// <summary>
    /// Filled by CreateCd, CreateEd and CreateQd in that order. SubscribeAcquisitionOnEvent walks
    /// it.
    /// </summary>
    private List<DetectorBase> m_Detectors = new List<DetectorBase>();
    /// <summary>
    /// Holds the driver itself and then every group created in Init, in creation order. Connect and
    /// DoTasksBeforeDisconnect iterate over its IConnectableSymbolGroup members in this order.
    /// </summary>
    private readonly List<ISymbolGroup> m_SymbolGroups = new List<ISymbolGroup>();
    /// <summary>
    /// Snapshots of detector serial numbers, suppressor product types and relay functions, keyed by
    /// USB address. GetSerialNumberFirmwareVersionHardwareOptions fills it, and the matching
    /// send/receive commands read it when given an address.
    /// </summary>
    private Dictionary<string, ConfigurationData> m_ConfigurationData = new Dictionary<string, ConfigurationData>();
    /// <summary>
    /// One entry per optional hardware item, each wrapping the getter command that reports it.
    /// GetStatusCommands turns every entry into a status command. CheckConfiguration and
    /// GetHardwareOptionsString depend on the order in which the entries are listed here.
    /// </summary>
    internal Dictionary<InstalledHardware, HardwareOption> m_HardwareOptions = new Dictionary<InstalledHardware, HardwareOption>
    {
      { InstalledHardware.Cd, new HardwareOption(Commands.s_Dictionary[CommandId.CdOption].Getter()) },
      {InstalledHardware.Ed, new HardwareOption(Commands.s_Dictionary[CommandId.EdOption].Getter())},
      {InstalledHardware.Qd, new HardwareOption(Commands.s_Dictionary[CommandId.QdOption].Getter())},
      {InstalledHardware.AuxiliaryPump1, new HardwareOption(Commands.s_Dictionary[CommandId.AuxiliaryPump1Option].Getter())},
      {InstalledHardware.AuxiliaryPump2, new HardwareOption(Commands.s_Dictionary[CommandId.AuxiliaryPump2Option].Getter())},
      {InstalledHardware.CompartmentTc, new HardwareOption(Commands.s_Dictionary[CommandId.CompartmentTcOption].Getter())},
      {InstalledHardware.PumpDegas, new HardwareOption(Commands.s_Dictionary[CommandId.PumpDegasOption].Getter())},
      {InstalledHardware.LoadInjectValve, new HardwareOption(Commands.s_Dictionary[CommandId.LoadInjectValveOption].Getter())},
      {InstalledHardware.HighPressureValve1, new HardwareOption(Commands.s_Dictionary[CommandId.HighPressureValve1Option].Getter())},
      {InstalledHardware.LowPressureValve1, new HardwareOption(Commands.s_Dictionary[CommandId.LowPressureValve1Option].Getter())},
      {InstalledHardware.LowPressureValve2, new HardwareOption(Commands.s_Dictionary[CommandId.LowPressureValve2Option].Getter())},
      {InstalledHardware.ThreeChannelBoard, new HardwareOption(Commands.s_Dictionary[CommandId.ThreeChannelBoardOption].Getter())},
      {InstalledHardware.TwoChannelBoard, new HardwareOption(Commands.s_Dictionary[CommandId.TwoChannelOption].Getter())},
      {InstalledHardware.OneChannelBoard, new HardwareOption(Commands.s_Dictionary[CommandId.OneChannelOption].Getter())},
      {InstalledHardware.Egc3, new HardwareOption(Commands.s_Dictionary[CommandId.Egc3Option].Getter())},
      {InstalledHardware.Egc2, new HardwareOption(Commands.s_Dictionary[CommandId.Egc2Option].Getter())},
      {InstalledHardware.Crtc1, new HardwareOption(Commands.s_Dictionary[CommandId.CrTcOption].Getter())},
      {InstalledHardware.Crtc2, new HardwareOption(Commands.s_Dictionary[CommandId.CrTc2Option].Getter())},
      {InstalledHardware.Egc1, new HardwareOption(Commands.s_Dictionary[CommandId.Egc1Option].Getter())},
      {InstalledHardware.Srs1, new HardwareOption(Commands.s_Dictionary[CommandId.SuppressorOption].Getter())},
      {InstalledHardware.Srs2, new HardwareOption(Commands.s_Dictionary[CommandId.Suppressor2Option].Getter())},
      {InstalledHardware.ColumnTc, new HardwareOption(Commands.s_Dictionary[CommandId.ColumnTcOption].Getter())},
      {InstalledHardware.Ps21, new HardwareOption(Commands.s_Dictionary[CommandId.Ps21Option].Getter())},
      {InstalledHardware.Ps22, new HardwareOption(Commands.s_Dictionary[CommandId.Ps22Option].Getter())},
      {InstalledHardware.CellTc, new HardwareOption(Commands.s_Dictionary[CommandId.CellTcOption].Getter())},
      {InstalledHardware.Rfid, new HardwareOption(Commands.s_Dictionary[CommandId.RfOption].Getter())},
    };

    /// <summary>
    /// Loads the default configuration from resources so that Config is usable before a
    /// Configuration value is assigned. It also seeds the suppressor product types, which
    /// ResetOptions clears before each read.
    /// </summary>
    public ICS4500Driver()
    {
      m_Config = new ICS4500Configuration(Resources.ICS4500DefaultConfig);
      m_SymbolGroups.Add(this);
      Suppressor1ProductType = AndromedaProductType;
      Suppressor2ProductType = NonAndromedaProductType;
    }

    /// <summary>
    /// Returns true for exactly seven options: Crtc1, Crtc2, Srs1, Srs2, Egc1, Egc2 and Egc3. Every
    /// other option returns false.
    /// </summary>
    internal static bool IsConsumable(InstalledHardware installedHardware)
    {
      return installedHardware == InstalledHardware.Crtc1 ||
        installedHardware == InstalledHardware.Crtc2 ||
        installedHardware == InstalledHardware.Srs1 ||
        installedHardware == InstalledHardware.Srs2 ||
        installedHardware == InstalledHardware.Egc1 ||
        installedHardware == InstalledHardware.Egc2 ||
        installedHardware == InstalledHardware.Egc3;
    }

    /// <summary>
    /// Built on first access and cached from then on. It combines the polled status commands
    /// created from this object's GetStatus properties with one command per non-null hardware
    /// option, whose reply is parsed by that option's FromBytes. Because of the cache, options
    /// added after the first access are not included.
    /// </summary>
    private IEnumerable<IFirmwareCommand> GetStatusCommands
    {
      get
      {
        if (m_StatusCommands == null)
        {
          var statusCommands = new List<IFirmwareCommand>();
          statusCommands.AddRange(FirmwareCommand.CreatePolledStatusCommands(this));
          foreach (var hardwareOption in m_HardwareOptions.Values.Where(x => x != null))
          {
            statusCommands.Add(new FirmwareCommand(hardwareOption.FirmwareCommandInfo, hardwareOption.FromBytes));
          }

          m_StatusCommands = statusCommands;
        }
        return m_StatusCommands;
      }
    }

    /// <summary>
    /// Each GetStatus property names a command id, a label, and either a string length (32 or 6
    /// characters) or a value type. ResetOptions clears the string properties to empty before each
    /// packet read.
    /// </summary>
    [GetStatus(Commands.s_SerialNumberId, "sernumb", 32)]
    internal string SerialNumber { get; private set; }

    [GetStatus(Commands.s_CdSerialNumberId, "CD serial number", 32)]
    internal string CdSerialNumber { get; private set; }

    [GetStatus(Commands.s_EdSerialNumberId, "ED serial number", 32)]
    internal string EdSerialNumber { get; private set; }

    [GetStatus(Commands.s_QdSerialNumberId, "QD serial number", 32)]
    internal string QdSerialNumber { get; private set; }

    /// <summary>
    /// Compared through SharedHelper.IsAndromedaSuppressor in CheckSuppressorMismatch to decide
    /// whether the first suppressor is constant voltage or constant current.
    /// </summary>
    [GetStatus(Commands.s_SuppressorProductTypeId, "3C SU 1-wire product type", 6)]
    internal string Suppressor1ProductType { get; private set; }

    [GetStatus(Commands.s_Suppressor2ProductTypeId, "SU2 1-wire product type", 6)]
    internal string Suppressor2ProductType { get; private set; }

    /// <summary>
    /// The relay functions are sent back as text. GetSerialNumberFirmwareVersionHardwareOptions
    /// stores them through ToString, and ConfigurationData parses them back with short.Parse.
    /// </summary>
    [GetStatus(Commands.s_Rlay1FunctionId, "Relay 1 Function", typeof(short))]
    internal short Rlay1Function { get; private set; }

    [GetStatus(Commands.s_Rlay2FunctionId, "Relay 2 Function", typeof(short))]
    internal short Rlay2Function { get; private set; }

    [GetStatus(Commands.s_PumpSerialNumberId, "pump serial number", 32)]
    internal string PumpSerialNumber { get; private set; }

    /// <summary>
    /// The three version bytes are combined by Common.DriverHelper.GetVersion for
    /// FirmwareVersionProperty and for the module-info string. The emulator answers 1, 0 and 0.
    /// </summary>
    [GetStatus(Commands.s_MajorVersionId, "fwmajor", typeof(byte))]
    internal byte FirmwareMajorVersion { get; private set; }

    [GetStatus(Commands.s_MinorVersionId, "fwminor", typeof(byte))]
    internal byte FirmwareMinorVersion { get; private set; }

    [GetStatus(Commands.s_BuildVersionId, "fwbuild", typeof(byte))]
    internal byte FirmwareBuildVersion { get; private set; }

    /// <summary>
    /// Read only in InitPorts within this class.
    /// </summary>
    internal IPumpFlowPort_Provider PumpFlowPortProvider { get; set; }

    private IList<IInputPort_Provider> m_RemoteInjectPorts;
    /// <summary>
    /// The list is created lazily on first access. InitPorts appends to it, so calling InitPorts
    /// twice adds the checked ports a second time.
    /// </summary>
    internal IList<IInputPort_Provider> RemoteInjectPorts
    {
      get
      {
        if (m_RemoteInjectPorts == null)
        {
          m_RemoteInjectPorts = new List<IInputPort_Provider>();
        }
        return m_RemoteInjectPorts;
      }
    }

    internal List<ISymbolGroup> SymbolGroups
    {
      get
      {
        return m_SymbolGroups;
      }
    }

    internal IDDK DDK
    {
      get
      {
        return m_Ddk;
      }
    }

    internal ICS4500Device MainDevice
    {
      get
      {
        return m_Device;
      }
    }

    internal List<DetectorBase> Detectors
    {
      get
      {
        return m_Detectors;
      }
    }

    internal ICS4500Configuration Config
    {
      get
      {
        return m_Config;
      }
    }

    /// <summary>
    /// Reads through Config on each call, so it follows whatever configuration the Configuration
    /// setter last installed.
    /// </summary>
    internal bool IsSimulationMode
    {
      get
      {
        return Config.ConfigManager.IsSimulationMode;
      }
    }

    /// <summary>
    /// Creates the main device, then the CD, ED and QD detectors in that order, then the
    /// electrolytics group. After that it wires the suppressor and eluent-generator events,
    /// subscribes detector acquisition, registers emulators and adds the module to the master list.
    /// </summary>
    public void Init(IDDK cmDdk)
    {
      m_Ddk = cmDdk;
      // This address can be replaced later by Connect, for example by a virtual address in
      // simulation mode.
      m_UsbAddress = Config.ConfigManager.UsbAddress;

      m_Device = new ICS4500Device(this);
      if (m_Device != null)
      {
        m_Device.Create(cmDdk, Config.ConfigManager.ModuleName);

        CreateCd();
        CreateEd();
        CreateQd();

        string errMsg;
        // Counts the analog-out sources configured across ED, CD and QD. When the count is zero,
        // errMsg is logged as a warning and initialisation continues.
        int numAnalogOutSources = Common.DriverHelper.GetAnalogOutSourceCount(Config.ConfigManager,
          new[] { ConfigNode.ED, ConfigNode.CD, ConfigNode.QD }, ConfigNode.AnalogOut,
          out errMsg);
        if (numAnalogOutSources == 0)
        {
          DoAuditMessage(AuditLevel.Warning, errMsg);
        }

        // The electrolytics group receives the shared symbol-group list and the main device. It is
        // then stored on m_Device.ElectrolyticsDevice, which CheckToAdjustPressure and
        // CheckToAdjustFlowRate dereference.
        var electrolyticsGroup = new ElectrolyticsGroup(m_Ddk, this, MainDevice.Device, Config,
          ICS4500CommandsData.s_ElectrolyticsGroupDictionary, SymbolGroups, m_Device);

        m_SymbolGroups.Add(electrolyticsGroup);

        m_Device.ElectrolyticsDevice = electrolyticsGroup;

        // Both wiring steps must run after ElectrolyticsDevice is assigned.
        CheckToAdjustPressure();
        CheckToAdjustFlowRate();
      }
      // Must follow CreateCd, CreateEd and CreateQd, because it walks the detectors those methods
      // add.
      SubscribeAcquisitionOnEvent();
      // The first access to GetStatusCommands happens here, which fixes the cached status-command
      // list.
      AddEmulators();

      // Does nothing in simulation mode. Exit removes the same entry.
      UpdateMasterList(true);
    }

    /// <summary>
    /// Hooks the flow group's OnAdjustFlow handler to each suppressor's AdjustFlow event. Null
    /// suppressors are skipped, as is the whole loop body when there is no flow group. A second
    /// call would subscribe the handler twice.
    /// </summary>
    private void CheckToAdjustFlowRate()
    {
      foreach (var suppressor in m_Device.ElectrolyticsDevice.m_SuppressorGroup)
      {
        if (suppressor != null && m_Device.m_FlowGroup != null)
        {
          suppressor.AdjustFlow += m_Device.m_FlowGroup.OnAdjustFlow;
        }
      }
    }

    /// <summary>
    /// Hooks the pressure group's OnAdjustPressure handler to the AdjustPressure event of each
    /// non-null eluent generator.
    /// </summary>
    private void CheckToAdjustPressure()
    {
      foreach (var eluentGenerator in m_Device.ElectrolyticsDevice.m_EluentGeneratorGroup.EluentGenerators)
      {
        if (eluentGenerator != null)
        {
          eluentGenerator.AdjustPressure += m_Device.m_PressureGroup.OnAdjustPressure;
        }
      }
    }

    /// <summary>
    /// Routes the AcquisitionOnCommand of every channel on every detector to
    /// m_Device.OnAcquisitionOn. Detectors with no AllChannels map are skipped.
    /// </summary>
    private void SubscribeAcquisitionOnEvent()
    {
      if (Detectors != null && m_Device != null)
      {
        foreach (var detector in Detectors)
        {
          if (detector != null && detector.AllChannels != null)
          {
            foreach (var detectorChannel in detector.AllChannels.Values)
            {
              detectorChannel.Channel.AcquisitionOnCommand.OnCommand += m_Device.OnAcquisitionOn;
            }
          }
        }
      }
    }

    /// <summary>
    /// Resets m_EdDevice to null first, so an unchecked ED node leaves no detector from an earlier
    /// call. When the node is checked, the method builds the detector, its trend, an optional
    /// analog out and an optional calibration. Each of these is added to SymbolGroups in that
    /// order.
    /// </summary>
    private void CreateEd()
    {
      m_EdDevice = null;
      if (Config.ConfigManager.IsChecked(ConfigNode.Detectors, ConfigNode.ED))
      {
        m_EdDevice = new EdDevice(m_Ddk, this, SymbolGroups, Config.ConfigManager, DetectorConstants.DetectorConfigNodes[ConfigNode.ED], s_EdModelNo);

        m_EdDevice.DetectorBaseCommandsData = ICS4500CommandsData.s_EdCommonDictionary;
        m_EdDevice.CommandsData = ICS4500CommandsData.s_EdDictionary;
        // The pH limits come from the configuration and are converted to float.
        m_EdDevice.PhMinimum = Convert.ToSingle(Config.GetPhMinimum());
        m_EdDevice.PhMaximum = Convert.ToSingle(Config.GetPhMaximum());
        m_EdDevice.DetectorChannelData = new DetectorChannelData(ConfigNode.ED1IntAmpMain);
        m_EdDevice.AddPumpDeviceNameProperty = true;

        m_EdDevice.Create(
            Config.GetEdDetectorName(),
            new DetectorParams(
                DetectorConstants.DefaultDataCollectionRates,
                EDConstants.EDDefaultDataCollectionRate,
                EDConstants.EDModuleDataCollectionRate));

        m_EdDevice.InitializeTrend(
          m_Ddk,
            m_EdDevice.Device,
            Config.ConfigManager.GetDetectorTrendFunction(ConfigNode.ED),
            Config.ConfigManager.GetDetectorTrendSeconds(ConfigNode.ED),
            EDConstants.EDSignalDigits,
            string.Empty,
            DetectorConstants.TrendName);
        // The virtual-pump flag starts as false, and Convert.ToBoolean keeps that value when the
        // registry lookup leaves it unchanged.
        object pumpVirtualobject = false;
        SharedHelper.TryGetRegistryKeyValue(Definitions.ProductName, Common.DriverHelper.VirtualPump, ref pumpVirtualobject);
        m_EdDevice.VirtualPump = Convert.ToBoolean(pumpVirtualobject);
        // The ED detector takes its pump flow from the main device.
        m_EdDevice.PumpFlow = m_Device;

        SymbolGroups.Add(m_EdDevice);

        // The analog out is created only when the ED AnalogOut node is checked. It offers the pC
        // and pA cell signals as sources, and takes its scaling factor from the ED1DCAmpMain
        // channel defaults.
        if (Config.ConfigManager.IsChecked(ConfigNode.Detectors, ConfigNode.ED, ConfigNode.AnalogOut))
        {
          var analogOutParams = new AnalogOutParams(
                      Config.ConfigManager.GetAnalogOutName(ConfigNode.ED, ConfigNode.AnalogOut),
                      EDConstants.EDAnalogoutMin,
                      EDConstants.EDAnalogoutMax,
                      EDConstants.EDAnalogoutRangeDefaultValue,
                      EDConstants.EDAnalogoutDigits,
                      string.Empty,
                      ICS4500CommandsData.s_AnalogOut1Dictionary,
                      new short[2] { (short)AnalogOutputSource.EdCellpC, (short)AnalogOutputSource.EdCellpA },
                      DetectorConstants.ChannelsDefault[ConfigNode.ED1DCAmpMain].Factor);
          m_EdDevice.AnalogOut = new AnalogOut(DDK, m_EdDevice.Device, this, analogOutParams);
          SymbolGroups.Add(m_EdDevice.AnalogOut);
        }

        // The calibration group is created only when the ED calibration command table is
        // non-empty.
        if (ICS4500CommandsData.s_EdCalDictionary.Count > 0)
        {
          m_EdDevice.EdCalibration = new EdCalibration(DDK, this, m_EdDevice.Device, ICS4500CommandsData.s_EdCalDictionary);
          m_EdDevice.EdCalibration.Create();
          SymbolGroups.Add(m_EdDevice.EdCalibration);
        }

        Detectors.Add(m_EdDevice);
      }
    }

    /// <summary>
    /// Follows the same pattern as CreateEd, but sets no virtual-pump flag or PumpFlow on the
    /// detector and hides its flow-rate property. It can also add a cell-heater temperature device.
    /// </summary>
    private void CreateCd()
    {
      m_CdDevice = null;
      if (Config.ConfigManager.IsChecked(ConfigNode.Detectors, ConfigNode.CD))
      {
        m_CdDevice = new CdDevice(m_Ddk, this, SymbolGroups, Config.ConfigManager, DetectorConstants.DetectorConfigNodes[ConfigNode.CD], s_CdModelNo);
        m_CdDevice.HideFlowRateProperty = true;
        m_CdDevice.DetectorBaseCommandsData = ICS4500CommandsData.s_CdCommonDictionary;
        m_CdDevice.CommandsData = ICS4500CommandsData.s_CdDictionary;
        m_CdDevice.CellControlOptions = CDConstants.NeptuneCDCellControlOptions;
        m_CdDevice.DetectorChannelData = new DetectorChannelData(ConfigNode.CD1Main);
        m_CdDevice.AddPumpDeviceNameProperty = true;

        m_CdDevice.Create(
                     Config.GetCdDetectorName(),
                     new DetectorParams(
                         DetectorConstants.DefaultDataCollectionRates,
                         CDConstants.CDDefaultDataCollectionRate,
                         CDConstants.CDModuleDataCollectionRate));

        // The trend unit is read from the CD1Total Unit node, falling back to that channel's
        // default unit.
        m_CdDevice.InitializeTrend(
            m_Ddk,
            m_CdDevice.Device,
            Config.ConfigManager.GetDetectorTrendFunction(ConfigNode.CD),
            Config.ConfigManager.GetDetectorTrendSeconds(ConfigNode.CD),
            CDConstants.CDSignalDigits,
            Config.ConfigManager.GetNodeValue(ConfigNode.Detectors,
          ConfigNode.CD, ConfigNode.CD1Total, ConfigNode.Unit, DetectorConstants.ChannelsDefault[ConfigNode.CD1Total].Unit),
            DetectorConstants.TrendName);
        SymbolGroups.Add(m_CdDevice);

        // The cell-heater group is added only when its node is checked. Its name comes from the
        // node's Name value, with "CellHeater" as the default.
        if (Config.ConfigManager.IsChecked(ConfigNode.Detectors, ConfigNode.CD, ConfigNode.CellHeater))
        {
          var temperatureDevice = new TemperatureDevice(
              this,
              new TemperatureParameters(
                ICS4500CommandsData.s_CellTcDictionary, Definitions.CellHeaterMin, Definitions.CellHeaterMax,
                Definitions.CellHeaterDefault, ConfigNode.CellHeater.ToString()));
          temperatureDevice.Create(
              DDK,
              m_CdDevice.Device,
              Config.ConfigManager.GetNodeValue(ConfigNode.Detectors, ConfigNode.CD, ConfigNode.CellHeater, ConfigNode.Name.ToString(), ConfigNode.CellHeater.ToString()),
              Properties.HelpId.Heater);
          SymbolGroups.Add(temperatureDevice);
        }

        if (Config.ConfigManager.IsChecked(ConfigNode.Detectors, ConfigNode.CD,
          ConfigNode.AnalogOut))
        {
          // The CD analog out has one source, the CD cell, a factor of 1 and the conductivity
          // unit. It shares s_AnalogOut1Dictionary with the ED analog out.
          var analogOutParams = new AnalogOutParams(
                      Config.ConfigManager.GetAnalogOutName(ConfigNode.CD,
          ConfigNode.AnalogOut),
                      CDConstants.CDAnalogOutMin,
                      CDConstants.CDAnalogOutMax,
                      CDConstants.CDAnalogoutDefaultValue,
                      CDConstants.CDAnalogOutDigits,
                      UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Conductivity),
                      ICS4500CommandsData.s_AnalogOut1Dictionary,
                      new short[1] { (short)AnalogOutputSource.CdCell },
                      1);

          m_CdDevice.AnalogOut = new AnalogOut(DDK, m_CdDevice.Device, this, analogOutParams);
          SymbolGroups.Add(m_CdDevice.AnalogOut);
        }

        // CD calibration uses the dummy-load offset command name and the constant slope command
        // name.
        if (ICS4500CommandsData.s_CdCalDictionary.Count > 0)
        {
          var cdCalibration = new CdCalibration(DDK, this, m_CdDevice.Device, ICS4500CommandsData.s_CdCalDictionary);
          cdCalibration.OffsetCommandName = CdCalibration.OffsetDummyLoad;
          cdCalibration.SlopeCommandName = CdCalibration.SlopeConstant;
          cdCalibration.Create();
          SymbolGroups.Add(cdCalibration);
        }

        Detectors.Add(m_CdDevice);
      }
    }

    /// <summary>
    /// Follows the same pattern as CreateEd. The cell-control options are taken from the names of
    /// the IntegrionQdCellControls enum, and the enum type is kept so those names can be mapped
    /// back to values.
    /// </summary>
    private void CreateQd()
    {
      m_QdDevice = null;
      if (Config.ConfigManager.IsChecked(ConfigNode.Detectors, ConfigNode.QD))
      {
        m_QdDevice = new QdDevice(m_Ddk, this, SymbolGroups, Config.ConfigManager, DetectorConstants.DetectorConfigNodes[ConfigNode.QD], s_QdModelNo);

        m_QdDevice.DetectorBaseCommandsData = ICS4500CommandsData.s_QdCommonDictionary;
        m_QdDevice.CommandsData = ICS4500CommandsData.s_QdDictionary;
        m_QdDevice.CellControlOptions = Enum.GetNames(typeof(QDConstants.IntegrionQdCellControls)).ToList();
        m_QdDevice.CellControlOptionsType = typeof(QDConstants.IntegrionQdCellControls);
        m_QdDevice.DetectorChannelData = new DetectorChannelData(ConfigNode.QD1Main);
        // Overrides the signal digits on the channel data before Create runs.
        m_QdDevice.DetectorChannelData.SignalDigits = QDConstants.ArcaQDSignalDigits;

        m_QdDevice.Create(
                     Config.GetQdDetectorName(),
                     new DetectorParams(
                       DetectorConstants.DefaultDataCollectionRates,
                       QDConstants.QDDefaultDataCollectionRate,
                       QDConstants.QDModuleDataCollectionRate));

        m_QdDevice.InitializeTrend(
            m_Ddk,
            m_QdDevice.Device,
            Config.ConfigManager.GetDetectorTrendFunction(ConfigNode.QD),
            Config.ConfigManager.GetDetectorTrendSeconds(ConfigNode.QD),
            QDConstants.QDSignalDigits,
            Config.ConfigManager.GetNodeValue(ConfigNode.Detectors, ConfigNode.QD, ConfigNode.QD1Total, ConfigNode.Unit, DetectorConstants.ChannelsDefault[ConfigNode.QD1Total].Unit),
            DetectorConstants.TrendName);

        object pumpVirtualobject = false;
        SharedHelper.TryGetRegistryKeyValue(Definitions.ProductName, Common.DriverHelper.VirtualPump, ref pumpVirtualobject);
        m_QdDevice.VirtualPump = Convert.ToBoolean(pumpVirtualobject);
        m_QdDevice.PumpFlow = m_Device;

        SymbolGroups.Add(m_QdDevice);

        // The QD analog out uses s_AnalogOut2Dictionary, not the table that ED and CD share. Its
        // single source is the QD cell and it uses the charge unit.
        if (Config.ConfigManager.IsChecked(ConfigNode.Detectors, ConfigNode.QD, ConfigNode.AnalogOut))
        {
          var analogOutParams = new AnalogOutParams(
                      Config.ConfigManager.GetAnalogOutName(ConfigNode.QD, ConfigNode.AnalogOut),
                      QDConstants.QDAnalogOutMin,
                      QDConstants.QDAnalogOutMax,
                      QDConstants.QDAnalogoutDefaultValue,
                      QDConstants.QDAnalogOutDigits,
                      new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.Charge),
                      ICS4500CommandsData.s_AnalogOut2Dictionary,
                      new short[1] { (short)AnalogOutputSource.QdCell },
                      1);
          m_QdDevice.AnalogOut = new AnalogOut(DDK, m_QdDevice.Device, this, analogOutParams);
          SymbolGroups.Add(m_QdDevice.AnalogOut);
        }

        // The calibration group is built only when the QD calibration table is non-empty. The DAC
        // offset and slope limits are copied from the static fields before Create is called.
        if (ICS4500CommandsData.s_QdCalCommandsData.Count > 0)
        {
          var qdCalibration = new QdCalibration(DDK, this, m_QdDevice.Device, ICS4500CommandsData.s_QdCalCommandsData);
          qdCalibration.OffsetSlopeCommandName = QdCalibration.OffsetSlope;
          qdCalibration.ElectronicCommandName = QdCalibration.Electronic;
          qdCalibration.VoltageDacOffsetMin = s_QdVoltageDacOffsetMin;
          qdCalibration.VoltageDacOffsetMax = s_QdVoltageDacOffsetMax;
          qdCalibration.VoltageDacOffsetPrecision = s_QdVoltageDacOffsetPrecision;
          qdCalibration.VoltageDacSlopeMin = s_QdVoltageDacSlopeMin;
          qdCalibration.VoltageDacSlopeMax = s_QdVoltageDacSlopeMax;
          qdCalibration.VoltageDacSlopePrecision = s_QdVoltageDacSlopePrecision;
          qdCalibration.Create();
          SymbolGroups.Add(qdCalibration);
        }

        Detectors.Add(m_QdDevice);
      }
    }

    /// <summary>
    /// Removes the master-list entry that Init added. In simulation mode this does nothing.
    /// </summary>
    public void Exit()
    {
      DriverHelper.DebugLog(DDK, "***** Exit");
      UpdateMasterList(false);
    }

    /// <summary>
    /// Values are cast to short and passed to AnalogOutParams as the sources each analog out may
    /// select.
    /// </summary>
    private enum AnalogOutputSource
    {
      CdCell = 0, EdCellpA = 1, EdCellpC = 2, QdCell = 3, Diagnostic = 4
    }

    /// <summary>
    /// Builds a DeviceInfo from the USB filter and the configured address, serial number and
    /// firmware version, then adds it to or removes it from the master list. The whole step is
    /// skipped in simulation mode.
    /// </summary>
    private void UpdateMasterList(bool addDevice)
    {
      if (!Config.ConfigManager.IsSimulationMode)
      {
        var deviceInfo = new DeviceInfo(s_VidPid, Config.ConfigManager.UsbAddress, Config.ConfigManager.SerialNumber, Config.ConfigManager.FirmwareVersion);
        if (addDevice)
        {
          DriverHelper.DebugLog(DDK, "*****MasterList.AddDevice");
          MasterList.AddDevice(deviceInfo);
        }
        else
        {
          DriverHelper.DebugLog(DDK, "*****MasterList.RemoveDevice");
          MasterList.RemoveDevice(deviceInfo);
        }
      }
    }

    public ICommunication Communication { get { return m_Communication; } }

    public CommunicationSession CommunicationSession { get; set; }

    /// <summary>
    /// Connect runs in three stages. First it opens a virtual communication in simulation mode, or
    /// a real one on the configured USB address. Next, inside the try block, it reads and checks
    /// the module. Finally, when a communication exists, it runs the after-connect tasks and marks
    /// the session Connected. Any exception from the read stage closes the communication and is
    /// rethrown, leaving the session at Connecting.
    /// </summary>
    public void Connect()
    {
      CommunicationSession = CommunicationSession.Connecting;
      // Dereferences m_Device, so Init must have run before Connect.
      SetVirtualPump();
      m_PreviousCommunicationExisted = false;
      if (IsSimulationMode)
      {
        // In simulation mode the virtual communication also supplies m_UsbAddress.
        DriverHelper.CreateVirtualCommunication(this, SymbolGroups, Definitions.ProductName, out m_UsbAddress, ref m_Communication);
      }
      else
      {
        var usbAddresses = UsbHelper.GetUsbAddresses(s_VidPid);
        if (usbAddresses.Count == 0)
        {
          // With no module attached, the first 12 characters of a new GUID (for example
          // "3f2504e0-4f8") become the address. This makes a later DoDisconnect address comparison
          // unlikely to match, and the exception is thrown right after.
          m_UsbAddress = Guid.NewGuid().ToString().Substring(0, 12);
          Common.DriverHelper.ThrowDeviceNotFoundException(Config.ConfigManager.SerialNumber, Config.ConfigManager.UsbAddress);
        }
        else
        {
          m_UsbAddress = Config.ConfigManager.UsbAddress;
          if (!usbAddresses.Contains(m_UsbAddress))
          {
            // Any older communication is closed before throwing, so no handle is left on an
            // address that is no longer present.
            DriverHelper.CloseCommunication(ref m_Communication);
            DriverHelper.DebugLog(DDK, "*****Connect CloseCommunication: !usbAddresses.Contains(usbAddress)");
            Common.DriverHelper.ThrowDeviceNotFoundException(Config.ConfigManager.SerialNumber, Config.ConfigManager.UsbAddress);
          }
          else
          {
            DriverHelper.CloseCommunication(ref m_Communication);
            // The helper's return value is stored as m_PreviousCommunicationExisted. A null
            // communication afterwards is reported as the module being in use.
            m_PreviousCommunicationExisted = DriverHelper.TryCreateRealCommunication(this, m_UsbAddress, Definitions.ProductName, ref m_Communication);
            if (m_Communication == null)
            {
              throw new Exception(CommonResources.GetResource<string>(ResourcesType.Resources, CommonResourceId.ModuleIsInUse));
            }
            DriverHelper.DebugLog(DDK, "*****Connect CreateRealCommunication succeed");
            (m_Communication as CommonV2.Communication.Communication).MaxRetries = 3;
          }
        }
      }

      try
      {
        // The handshake with parameter 1 must come before the packet reads.
        DriverHelper.AddCommand(Communication, FirstConnectCommand);
        // Clears serial numbers, product types and option flags, so values from an earlier module
        // or session cannot pass as current.
        ResetOptions();
        DriverHelper.GetMultiplePackets(Communication, MultiplePacketsType.GetConfig,
          DriverHelper.GetAllTimeOutTime);

        if (m_Device.ElectrolyticsDevice != null)
        {
          // Channel assignment depends on the ThreeChannelBoard and TwoChannelBoard flags that the
          // GetConfig read just filled.
          m_Device.ElectrolyticsDevice.SetChannelsAssignmentToModule(
            m_HardwareOptions[InstalledHardware.ThreeChannelBoard].Installed,
            m_HardwareOptions[InstalledHardware.TwoChannelBoard].Installed);
        }

        // Blocks the calling thread for one second before the options are cleared again and the
        // full GetAll read runs.
        System.Threading.Thread.Sleep(1000);
        ResetOptions();
        DriverHelper.GetMultiplePackets(Communication, MultiplePacketsType.GetAll, DriverHelper.GetAllTimeOutTime);
        // Throws when the installed hardware disagrees with the saved configuration. The catch
        // below then sends the disconnect commands and closes the communication.
        CheckConfiguration();
      }
      catch (Exception)
      {
        SendDisconnectCommandsCloseCommunication();
        throw;
      }

      // The after-connect tasks run for the driver first, then for each connectable symbol group
      // in list order. Only after all of them does the session become Connected.
      if (Communication != null)
      {
        DriverHelper.DebugLog(DDK, "*****symbolGroups DoTasksAfterConnect Live = {0}", !Config.ConfigManager.IsSimulationMode);
        DoTasksAfterConnect();
        var symbolGroupsToConnect = SymbolGroups.OfType<IConnectableSymbolGroup>();
        foreach (var symbolGroup in symbolGroupsToConnect)
        {
          symbolGroup.DoTasksAfterConnect();
        }
        CommunicationSession = CommunicationSession.Connected;
      }
    }

    /// <summary>
    /// Reads the flag from the registry under RegistryName, defaulting to false, and applies it to
    /// the main device.
    /// </summary>
    private void SetVirtualPump()
    {
      object configValue = false;
      SharedHelper.TryGetRegistryKeyValue(RegistryName, Common.DriverHelper.VirtualPump, ref configValue);
      m_Device.VirtualPump = Convert.ToBoolean(configValue);
    }

    /// <summary>
    /// Sends AutoResponseMode with parameter 0, pushes the values just read into the device
    /// properties, and marks that a live communication now exists.
    /// </summary>
    private void DoTasksAfterConnect()
    {
      DriverHelper.AddCommand(Communication, (Commands.s_Dictionary[CommandId.AutoResponseMode]).Handshaker(), (short)0);
      DoTasksAfterGetAll();
      m_PreviousCommunicationExisted = true;
    }

    private void DoTasksAfterGetAll()
    {
      // ResetOptions sets SerialNumber to an empty string rather than null, so after a packet read
      // this block runs even when the module sent no serial number.
      if (m_Device != null && SerialNumber != null)
      {
        m_Device.SerialNumberProperty.Update(SerialNumber);
        m_Device.FirmwareVersionProperty.Update(Common.DriverHelper.GetVersion(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion));
        // The trimmed pump serial number is stored back and then shown as the pump device name.
        PumpSerialNumber = PumpSerialNumber.Trim();
        m_Device.m_PumpDeviceNameProperty.Update(PumpSerialNumber);
      }
      // Each detector is updated only when it was created and its serial number is non-null.
      UpdateDetectorSerialNumber(m_CdDevice, CdSerialNumber);
      UpdateDetectorSerialNumber(m_EdDevice, EdSerialNumber);
      UpdateDetectorSerialNumber(m_QdDevice, QdSerialNumber);
    }

    /// <summary>
    /// Writes the same value to both the read-only and the settable serial-number properties.
    /// </summary>
    private void UpdateDetectorSerialNumber(DetectorBase detector, string serialNumber)
    {
      if (detector != null && serialNumber != null)
      {
        detector.SerialNoProperty.Update(serialNumber);
        detector.SetSerialNoProperty.Update(serialNumber);
      }
    }

    /// <summary>
    /// Skipped in simulation mode. Otherwise, each option up to MaxCheckConfiugration is checked
    /// with the rule for its kind, either detector, suppressor or other. Each mismatch adds a
    /// fragment shaped like " Name, ". If any fragments exist, the joined text is formatted into
    /// the ConfigurationMismatch resource and thrown.
    /// </summary>
    private void CheckConfiguration()
    {
      if (IsSimulationMode)
      {
        return;
      }
      var missingOptions = new StringBuilder();

      foreach (var option in m_HardwareOptions.Keys)
      {
        // Keys are visited in the order the initializer lists them. The loop stops at the first
        // key whose enum value is above MaxCheckConfiugration, so that key and every entry listed after it are
        // left out of the check.
        if (option > InstalledHardware.MaxCheckConfiugration)
        {
          break;
        }

        // The indexer requires option to be a key of s_SavedConfigNodes; a missing key throws
        // here, before CheckMismatch runs its own ContainsKey test.
        if (IsDetectorGroup(ICS4500Configuration.s_SavedConfigNodes[option]))
        {
          // Detector options are looked up under the Detectors node instead of the default Pump
          // node.
          missingOptions.Append(CheckMismatch(option, ConfigNode.Detectors));
        }
        else if (IsSuppressorGroup(ICS4500Configuration.s_SavedConfigNodes[option]))
        {
          missingOptions.Append(CheckSuppressorMismatch(option));
        }
        else
        {
          missingOptions.Append(CheckMismatch(option));
        }
      }

      if (missingOptions.Length > 0)
      {
        // Drops the last two characters. For example, the fragments " CD, " and " Suppressor, "
        // join to " CD,  Suppressor, " and become " CD,  Suppressor".
        missingOptions.Remove(missingOptions.Length - 2, 2);
        String errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.ConfigurationMismatch, missingOptions);
        DriverHelper.DebugTrace(errorMessage);
        throw new Exception(errorMessage);
      }
    }

    private bool IsDetectorGroup(ConfigNode configNode)
    {
      switch (configNode)
      {
        case ConfigNode.CD:
        case ConfigNode.ED:
        case ConfigNode.QD:
          return true;
      }
      return false;
    }

    private bool IsSuppressorGroup(ConfigNode configNode)
    {
      return configNode == ConfigNode.Suppressor ||
             configNode == ConfigNode.Suppressor2 || configNode == ConfigNode.Suppressor3;
    }

    /// <summary>
    /// Decides whether the suppressor is checked under Pump. For Srs2 it also accepts the
    /// Suppressor3 node. It then compares the constant type the configuration expects with the type
    /// implied by the read product type: Andromeda means constant voltage and anything else means
    /// constant current. A checked suppressor is reported when the types differ, or when it is Srs2
    /// and CRTC2 is installed.
    /// </summary>
    private string CheckSuppressorMismatch(InstalledHardware option)
    {
      var optionNode = ICS4500Configuration.s_SavedConfigNodes[option];
      var configNode = optionNode;
      if (ICS4500Configuration.s_SavedConfigNodes.ContainsKey(option) && IsSuppressorGroup(configNode))
      {
        bool checkedNode = Config.ConfigManager.IsChecked(ConfigNode.Pump, optionNode, false);
        if (checkedNode == false && option == InstalledHardware.Srs2)
        {
          // For backward compatibility, we also need to check the Suppressor3 node
          checkedNode = Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.Suppressor3, false);
          // Switching to Suppressor3 changes only which node the expected constant type is read
          // from. The reported name is still optionNode.
          if (checkedNode)
          {
            configNode = ConfigNode.Suppressor3;
          }
        }
        ConstantType expectedConstantType = Config.GetConstantType(configNode);
        bool installedOption = m_HardwareOptions[option] != null && m_HardwareOptions[option].Installed;
        // Srs1 uses the first product type, and every other option uses the second. For example, a
        // product type the helper recognises as Andromeda gives ConstantVoltage; if the
        // configuration expects ConstantCurrent, " " + optionNode + ", " is returned.
        var installedConstantType = SharedHelper.IsAndromedaSuppressor(option == InstalledHardware.Srs1 ? Suppressor1ProductType : Suppressor2ProductType) ? ConstantType.ConstantVoltage : ConstantType.ConstantCurrent;

        if (checkedNode)
        {
          // For a checked suppressor this test does not look at installedOption; only the CRTC2
          // conflict and the constant type decide the result.
          if ((option == InstalledHardware.Srs2 && m_HardwareOptions[InstalledHardware.Crtc2].Installed)
              || expectedConstantType != installedConstantType)
          {
            return " " + optionNode + ", ";
          }
        }
        else
        {
          // An unchecked suppressor is handed to the same connector rule that CheckMismatch uses.
          return CheckOptionInstalledButPsSaved(optionNode, installedOption);
        }
        return string.Empty;
      }

      return "ConfigNode not defined in s_SavedConfigNodes";
    }

    /// <summary>
    /// A checked node whose option is not installed is reported. An unchecked node goes to the
    /// connector rule, and a node that is both checked and installed returns an empty string.
    /// Options that are not keys of s_SavedConfigNodes return a fixed text instead of a fragment.
    /// </summary>
    private string CheckMismatch(InstalledHardware option, ConfigNode parentNode = ConfigNode.Pump)
    {
      if (ICS4500Configuration.s_SavedConfigNodes.ContainsKey(option))
      {
        var configNode = ICS4500Configuration.s_SavedConfigNodes[option];
        bool checkedNode = Config.ConfigManager.IsChecked(parentNode, configNode, false);
        bool installedOption = m_HardwareOptions[option] != null && m_HardwareOptions[option].Installed;
        if (checkedNode)
        {
          if (!installedOption)
          {
            return " " + configNode + ", ";
          }
        }
        else
        {
          return CheckOptionInstalledButPsSaved(configNode, installedOption);
        }
        return string.Empty;
      }
      return "ConfigNode not defined in s_SavedConfigNodes";
    }

    private string CheckOptionInstalledButPsSaved(ConfigNode optionNode, bool installedOption)
    {
      // GetSavedNode finds another checked node that shares a connector with optionNode.
      var optionToCheck = GetSavedNode(optionNode);
      if (optionToCheck != ConfigNode.None)
      {
        // An installed option is reported only when another checked node on the same connector
        // maps to hardware above MaxCheckConfiugration. An unchecked option whose connector has no other checked
        // node never counts as a mismatch.
        if (ICS4500Configuration.GetInstalledHardware(optionToCheck) > InstalledHardware.MaxCheckConfiugration)
        {
          if (installedOption)
          {
            return " " + optionToCheck + ", ";
          }
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// Scans the connector infos for one that lists optionNode and returns the first other node on
    /// it that is checked under Pump. If none is found on that connector, later connectors listing
    /// optionNode are tried, and ConfigNode.None is returned when nothing matches.
    /// </summary>
    private ConfigNode GetSavedNode(ConfigNode optionNode)
    {
      foreach (var info in ElectrolyticsGroup.m_ConnectorInfos.Values)
      {
        if (info.ConfigNodes.Contains(optionNode))
        {
          foreach (var nodeToCheck in info.ConfigNodes)
          {
            if (nodeToCheck != optionNode && Config.ConfigManager.IsChecked(ConfigNode.Pump, nodeToCheck, false))
            {
              return nodeToCheck;
            }
          }
        }
      }

      return ConfigNode.None;
    }

    public void Disconnect()
    {
      DriverHelper.DebugLog(DDK, "***** Disconnect");

      DoDisconnect();
      // Cleared again after DoDisconnect, which clears it only when the communication is on the
      // driver's own address.
      m_PreviousCommunicationExisted = false;
    }

    /// <summary>
    /// Lets every connectable group run its pre-disconnect tasks first. Disconnect commands are
    /// sent and the communication closed only when it is on m_UsbAddress; a communication on
    /// another address is left open.
    /// </summary>
    private void DoDisconnect()
    {
      DriverHelper.DebugLog(DDK, "*****DoDisconnect before DoTasksBeforeDisconnect");
      DoTasksBeforeDisconnect();
      DriverHelper.DebugLog(DDK, "*****DoDisconnect after DoTasksBeforeDisconnect");

      if (Communication != null && Communication.UsbAddress.Equals(m_UsbAddress))
      {
        DriverHelper.DebugLog(DDK, "***** DoDisconnect SendDisconnectCommandsCloseCommunication");
        SendDisconnectCommandsCloseCommunication();
      }
    }

    /// <summary>
    /// Sends AutoResponseMode 0 and then a blocking Connect with parameter 0, using the
    /// last-command timeout. A failure in either is written to the audit trail instead of thrown.
    /// The finally block closes the communication whether or not the commands succeeded.
    /// </summary>
    private void SendDisconnectCommandsCloseCommunication()
    {
      if (Communication != null)
      {
        try
        {
          try
          {
            short connectParam = 0;
            DriverHelper.AddCommand<short>(Communication, (Commands.s_Dictionary[CommandId.AutoResponseMode]).Handshaker(), connectParam);

            Communication.SendBlockingCommand<short>((Commands.s_Dictionary[CommandId.Connect]).Handshaker(), connectParam, null, true, DriverHelper.LastCommandTimeOutTime);
          }
          catch (Exception e)
          {
            DoAuditMessage(AuditLevel.Error, e.Message);
          }
        }
        finally
        {
          DriverHelper.CloseCommunication(ref m_Communication);
        }
      }

      m_PreviousCommunicationExisted = false;
    }

    /// <summary>
    /// The getter serialises the current configuration. The setter replaces it but does not rebuild
    /// devices that Init already created from the old configuration.
    /// </summary>
    public string Configuration
    {
      get
      {
        return m_Config.ToString();
      }

      set
      {
        DriverHelper.DebugTrace(value);
        m_Config = new ICS4500Configuration(value);
      }
    }

    public void OnSendReceive(IDDK cmDdk, string commandName, out string commandResponse)
    {
      DoSendReceive(cmDdk, commandName, out commandResponse);
    }

    /// <summary>
    /// commandName is split on the common delimiter, and the first token selects the action.
    /// Several actions read names[1] or names[2], so those tokens must be present or indexing
    /// throws. A first token that matches no case leaves the response empty.
    /// </summary>
    private void DoSendReceive(IDDK cmDdk, string commandName, out string commandResponse)
    {
      if (cmDdk == null)
      {
        throw new ArgumentNullException("cmDdk");
      }

      if (string.IsNullOrEmpty(commandName))
      {
        throw new ArgumentNullException("commandName");
      }

      commandResponse = string.Empty;
      var names = commandName.Split(CommonConstants.DelimiterChar);

      var probeName = names[0];
      switch (probeName)
      {
        case "GetModuleUsbAddress":
          // In simulation mode an empty address is passed instead of the configured one.
          commandResponse = MasterList.GetSendReceiveUsbAddresses(s_VidPid, Config.ConfigManager.IsSimulationMode ? string.Empty : Config.ConfigManager.UsbAddress);
          DriverHelper.DebugTrace("***** usbAddress = {0}, result = {1}", Config.ConfigManager.UsbAddress, commandResponse);
          break;
        case "GetSerialNumber_FirmwareVersion_HardwareOptions":
          // The session is shown as Configuring during the query and restored to its earlier value
          // afterwards.
          var session = CommunicationSession;
          CommunicationSession = CommunicationSession.Configuring;
          commandResponse = GetSerialNumberFirmwareVersionHardwareOptions(names[1]);
          DriverHelper.DebugTrace("***** GetSerialNumber_FirmwareVersion_HardwareOptions usbAddr = {0}, result = {1}", names[1], commandResponse);
          CommunicationSession = session;
          break;
        case "EndGetSerialNumber_FirmwareVersion_HardwareOptions":
          EndGetModuleInfo();
          break;
        case "StartDownloadFirmware":
          var start = names[1];
          // Passes DisconnectDriver as a callback, together with the start token from names[1] and
          // the value in names[2].
          commandResponse = DriverHelper.StartDownloadFirmware(this, names[2], Definitions.ProductName, () => DisconnectDriver(), start, ref m_Communication, ref m_Stream);
          break;
        case "DownloadFirmware":
          commandResponse = DriverHelper.DownloadFirmware(ref m_Communication, ref m_Stream);
          break;
        case "EndDownloadFirmware":
          commandResponse = DriverHelper.EndDownloadFirmware(this, Definitions.ProductName, ref m_Communication, ref m_PreviousCommunicationExisted, ref m_Stream);
          break;
        case "FirmwareDownloaded":
          DriverHelper.CloseCommunication(ref m_Communication);
          DriverHelper.DebugTrace("***** CloseCommunication for FirmwareDownloaded");
          break;
        case "IsModuleIdle":
          // Answers No only when a main device exists and is not idle; in every other case it
          // answers Yes.
          commandResponse = (m_Device != null && !m_Device.IsDeviceIdle) ? CommonConstants.No : CommonConstants.Yes;
          break;
        case "GetUnitSet":
          // The instrument map is nullable. Its value is formatted with the invariant culture, and
          // an empty string is returned when it is absent.
          commandResponse = cmDdk.InstrumentMap == null ? string.Empty : cmDdk.InstrumentMap.Value.ToString(CultureInfo.InvariantCulture);
          break;
        case "CDSerialNumber":
          // When an address follows the command name and has a cached snapshot, the cached value
          // is returned. Otherwise the value from the driver's own last read is returned. The next
          // six cases follow the same rule.
          commandResponse = names.Length > 1 && m_ConfigurationData.ContainsKey(names[1])
            ? m_ConfigurationData[names[1]].CdSerialNumber : CdSerialNumber;
          break;
        case "EDSerialNumber":
          commandResponse = names.Length > 1 && m_ConfigurationData.ContainsKey(names[1])
            ? m_ConfigurationData[names[1]].EdSerialNumber : EdSerialNumber;
          break;
        case "QDSerialNumber":
          commandResponse = names.Length > 1 && m_ConfigurationData.ContainsKey(names[1])
            ? m_ConfigurationData[names[1]].QdSerialNumber : QdSerialNumber;
          break;
        case "SuppressorProductType":
          commandResponse = names.Length > 1 && m_ConfigurationData.ContainsKey(names[1])
            ? m_ConfigurationData[names[1]].Suppressor1ProductType : Suppressor1ProductType;
          break;
        case "Suppressor2ProductType":
          commandResponse = names.Length > 1 && m_ConfigurationData.ContainsKey(names[1])
            ? m_ConfigurationData[names[1]].Suppressor2ProductType : Suppressor2ProductType;
          break;
        case "Rlay1Function":
          // Relay functions are converted to text with ToString.
          commandResponse = names.Length > 1 && m_ConfigurationData.ContainsKey(names[1])
            ? m_ConfigurationData[names[1]].Rlay1Function.ToString() : Rlay1Function.ToString();
          break;
        case "Rlay2Function":
          commandResponse = names.Length > 1 && m_ConfigurationData.ContainsKey(names[1])
            ? m_ConfigurationData[names[1]].Rlay2Function.ToString() : Rlay2Function.ToString();
          break;
        case "GetVirtualModeFiles":
          // names[1] is the detector suffix that GetDemoFilesList appends to the file pattern.
          commandResponse = GetDemoFilesList(names[1]);
          break;
      }
    }

    /// <summary>
    /// Returns, as XML, the names of the demo files for the given detector found beside this assembly.
    /// </summary>
    private string GetDemoFilesList(string detector)
    {
      var xmlDocument = new XmlDocument();
      var xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, "VirtualModeFiles", string.Empty);
      var configurationNode = xmlDocument.AppendChild(xmlNode);

      var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      // For example, with an extension value "ext" and detector "CD", the pattern is "*.extCD".
      var filePattern = "*." + DetectorConstants.ICSDemoFileExtension + detector;
      // When the assembly directory cannot be resolved, only the empty root element is returned.
      if (assemblyPath != null)
      {
        var files = Directory.GetFiles(assemblyPath, filePattern);
        foreach (var file in files)
        {
          xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, "File", string.Empty);
          var deviceNode = configurationNode.AppendChild(xmlNode);
          xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, "Name", string.Empty);
          var nameNode = deviceNode.AppendChild(xmlNode);
          nameNode.InnerText = Path.GetFileName(file);
        }
      }

      // The result is one VirtualModeFiles element holding a File element, with a Name child, for
      // each match.
      return xmlDocument.OuterXml;
    }

    private void EndGetModuleInfo()
    {
      // If this driver had a live session and the query left the communication on another address
      // or none, it is reopened on the driver's own module. Otherwise the query's communication is closed.
      if (m_PreviousCommunicationExisted)
      {
        DriverHelper.DebugTrace("***** EndGetModuleInfo m_PreviousRealCommunicationExisted true");
        if (m_Communication == null || m_Communication.UsbAddress != m_UsbAddress)
        {
          DriverHelper.CloseCommunication(ref m_Communication);
          // RecreateCommunication also runs DoTasksAfterConnect, which sets
          // m_PreviousCommunicationExisted back to true.
          RecreateCommunication();
        }
      }
      else
      {
        DriverHelper.DebugTrace("***** EndGetModuleInfo CloseCommunication, m_PreviousRealCommunicationExisted false");
        DriverHelper.CloseCommunication(ref m_Communication);
      }
    }

    private string GetSerialNumberFirmwareVersionHardwareOptions(string usbAddress)
    {
      return GetModuleInfo(usbAddress, GetSerialNumberFirmwareVersionHardwareOptions);
    }

    /// <summary>
    /// An open communication on the requested address is reused. One on any other address is closed
    /// and replaced by a new real communication with three retries. The query function runs on
    /// whichever one is available, and EndGetModuleInfo always runs afterwards.
    /// DefaultFirmwareVersion is returned when no communication could be used.
    /// </summary>
    private string GetModuleInfo(string usbAddress, Func<string> function)
    {
      string serialNumberFwVersionHwOption = CommonConstants.DefaultFirmwareVersion;
      if (Communication != null)
      {
        if (Communication.UsbAddress == usbAddress && !CommonV2.Communication.Communication.IsClosed(m_Communication))
        {
          // After this call Communication is still non-null, so the creation block below is
          // skipped.
          serialNumberFwVersionHwOption = function();
          DriverHelper.DebugTrace("***** GetModuleInfo use existing Communication addr = {0}", usbAddress);
        }
        else
        {
          DriverHelper.CloseCommunication(ref m_Communication);
          DriverHelper.DebugTrace("***** GetModuleInfo CloseCommunication addr diff");
        }
      }

      if (Communication == null)
      {
        DriverHelper.DebugTrace("***** GetModuleInfo CreateRealCommunication Communication == null or not closed addr = {0}", usbAddress);
        // When creation fails, the function is not run and the default result stands.
        if (DriverHelper.TryCreateRealCommunication(this, usbAddress, Definitions.ProductName, ref m_Communication))
        {
          (m_Communication as CommonV2.Communication.Communication).MaxRetries = 3;
          serialNumberFwVersionHwOption = function();
        }
      }

      EndGetModuleInfo();
      return serialNumberFwVersionHwOption;
    }

    /// <summary>
    /// Concatenates the string form of every option in listed order. The QD option's Installed flag
    /// is forced to false before it is appended, so QD always appears as not installed, and the
    /// flag stays false in m_HardwareOptions afterwards.
    /// </summary>
    private string GetHardwareOptionsString()
    {
      var options = new StringBuilder();
      foreach (var option in m_HardwareOptions)
      {
        if (option.Key == InstalledHardware.Qd)
        {
          option.Value.Installed = false;
        }
        options.Append(option.Value);
      }

      return options.ToString();
    }

    /// <summary>
    /// Waits, clears the options, and reads the configuration packets. It then returns "serial" +
    /// delimiter + "version" + delimiter + "options" and caches a ConfigurationData snapshot under
    /// the current address. Errors are audited, and the string assigned before the failure, if any,
    /// is returned.
    /// </summary>
    private string GetSerialNumberFirmwareVersionHardwareOptions()
    {
      System.Threading.Thread.Sleep(DriverHelper.GetMultipleResponsesSleepTime);
      string configuration = string.Empty;
      try
      {
        ResetOptions();
        DriverHelper.GetMultiplePackets(Communication, MultiplePacketsType.GetConfig, DriverHelper.GetAllTimeOutTime);
        configuration = SerialNumber + CommonConstants.Delimiter + Common.DriverHelper.GetVersion(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion) + CommonConstants.Delimiter + GetHardwareOptionsString();
        // If building the snapshot throws, configuration has already been assigned, so the caller
        // still gets the string.
        m_ConfigurationData[Communication.UsbAddress] = new ConfigurationData(EdSerialNumber, CdSerialNumber, QdSerialNumber, Suppressor1ProductType, Suppressor2ProductType, Rlay1Function.ToString(), Rlay2Function.ToString());
        ////Need SuppressorProductType for IC to distinguish Andromeda SRS or not
        DriverHelper.DebugTrace(string.Format(CultureInfo.CurrentCulture, "***** SN, FW version, HW Options = {0}", configuration));
      }
      catch (Exception e)
      {
        DDK.AuditMessage(AuditLevel.Error, e.Message);
        DriverHelper.DebugTrace(e.StackTrace);
      }
      return configuration;
    }

    /// <summary>
    /// Clears the six string status properties and every hardware option. The pump serial number,
    /// relay functions and version bytes are not cleared here.
    /// </summary>
    private void ResetOptions()
    {
      SerialNumber = string.Empty;
      CdSerialNumber = string.Empty;
      EdSerialNumber = string.Empty;
      QdSerialNumber = string.Empty;
      Suppressor1ProductType = string.Empty;
      Suppressor2ProductType = string.Empty;
      foreach (var option in m_HardwareOptions.Values)
      {
        option.Reset();
      }
    }

    /// <summary>
    /// A Demo address gets a new virtual communication, and any other address gets a real one whose
    /// success flag is not checked. DoTasksAfterConnect runs in both cases.
    /// </summary>
    private void RecreateCommunication()
    {
      if (m_UsbAddress == CommonConstants.Demo)
      {
        DriverHelper.DebugTrace("***** RecreateCommunication demo");
        DriverHelper.CreateVirtualCommunication(this, SymbolGroups, Definitions.ProductName, out m_UsbAddress, ref m_Communication);
      }
      else
      {
        DriverHelper.DebugTrace("***** RecreateCommunication live");
        DriverHelper.TryCreateRealCommunication(this, m_UsbAddress, Definitions.ProductName, ref m_Communication);
      }
      DoTasksAfterConnect();
    }

    /// <summary>
    /// Maps status command ids to fixed emulator replies. AddEmulators gives every command id
    /// missing from this map the GetOption reply instead.
    /// </summary>
    private static readonly IDictionary<ushort, Func<byte[], byte[]>> s_NonOptionEmulatorDictionary = new Dictionary<ushort, Func<byte[], byte[]>>
    {
      { (ushort)0, Emulator.GetSerialNumber},
      { (ushort)637, Emulator.GetPumpSerialNumber},
      { (ushort)52, Emulator.GetSerialNumber},
      { (ushort)98, Emulator.GetSerialNumber},
      { (ushort)129, Emulator.GetSerialNumber},
      { (ushort)614, Emulator.GetSuppressorProductType},
      { (ushort)620, Emulator.GetSuppressor2ProductType},
      { (ushort)1, Emulator.GetMajorVersion},
      { (ushort)2, Emulator.GetOtherVersion},
      { (ushort)3, Emulator.GetOtherVersion},
    };

    public void AuditMessage(AuditLevel auditLevel, string message)
    {
      DoAuditMessage(auditLevel, message);
    }

    public void DisconnectDriver()
    {
      DoDisconnectDriver();
    }

    public IEnumerable<ISymbolGroup> CmSymbolGroups
    {
      get { return SymbolGroups; }
    }

    /// <summary>
    /// Audit messages go to the main device when it exists, otherwise to the DDK. With neither, the
    /// message is dropped.
    /// </summary>
    private void DoAuditMessage(AuditLevel auditLevel, string message)
    {
      if (MainDevice != null)
      {
        MainDevice.AuditMessage(auditLevel, message);
      }
      else
      {
        if (DDK != null)
        {
          DDK.AuditMessage(auditLevel, message);
        }
      }
    }

    /// <summary>
    /// Dereferences m_Device without a null check, so it needs Init to have run. The DDK is told to
    /// disconnect only after DoDisconnect has finished.
    /// </summary>
    private void DoDisconnectDriver()
    {
      m_PreviousCommunicationExisted = false;

      m_Device.IsDeviceConnected = false;
      if (DDK != null)
      {
        DoDisconnect();
        m_PreviousCommunicationExisted = false;
        DDK.Disconnect();
      }
    }

    /// <summary>
    /// Disposes the main device and the three detectors and clears their fields, so a second call
    /// finds them null and does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_Device != null)
        {
          m_Device.Dispose();
          m_Device = null;
        }

        if (m_CdDevice != null)
        {
          m_CdDevice.Dispose();
          m_CdDevice = null;
        }

        if (m_EdDevice != null)
        {
          m_EdDevice.Dispose();
          m_EdDevice = null;
        }

        if (m_QdDevice != null)
        {
          m_QdDevice.Dispose();
          m_QdDevice = null;
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs the pre-disconnect tasks of each connectable symbol group in list order.
    /// </summary>
    private void DoTasksBeforeDisconnect()
    {
      var symbolGroupsToConnect = SymbolGroups.OfType<IConnectableSymbolGroup>();
      foreach (var symbolGroup in symbolGroupsToConnect)
      {
        symbolGroup.DoTasksBeforeDisconnect();
      }
    }

    /// <summary>
    /// Returns the same cached list that AddEmulators registered.
    /// </summary>
    protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
    {
      return GetStatusCommands;
    }

    /// <summary>
    /// Registers an emulator reply for each status command: the specific handler from
    /// s_NonOptionEmulatorDictionary when its id is listed, otherwise GetOption.
    /// </summary>
    private void AddEmulators()
    {
      foreach (var command in GetStatusCommands)
      {
        var firmwareCommandInfo = command.FirmwareCommandInfo;
        if (s_NonOptionEmulatorDictionary.ContainsKey(firmwareCommandInfo.CommandId))
        {
          EmulatorHelper.Add(firmwareCommandInfo, s_NonOptionEmulatorDictionary[firmwareCommandInfo.CommandId]);
        }
        else
        {
          EmulatorHelper.Add(firmwareCommandInfo, Emulator.GetOption);
        }
      }
    }

    /// <summary>
    /// Fixed simulation replies: every option answers 1 and serial numbers answer the simulation
    /// string. Versions answer 1, 0 and 0, and the two suppressors answer the Andromeda and the
    /// non-Andromeda product types.
    /// </summary>
    private static class Emulator
    {
      private static readonly byte m_Options = (byte)1;
      private static readonly FirmwareString m_SerialNumber = FirmwareString.SimulationFirmwareString;
      private static readonly byte m_MajorVersion = (byte)1;
      private static readonly byte m_OtherVersion = (byte)0;

      public static byte[] GetOption(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse<byte>(data, m_Options);
      }

      public static byte[] GetSerialNumber(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_SerialNumber);
      }

      public static byte[] GetPumpSerialNumber(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_SerialNumber);
      }

      public static byte[] GetMajorVersion(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_MajorVersion);
      }

      public static byte[] GetOtherVersion(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_OtherVersion);
      }

      public static byte[] GetSuppressorProductType(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, AndromedaProductTypeFirmwareString);
      }

      public static byte[] GetSuppressor2ProductType(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, NonAndromedaProductTypeFirmwareString);
      }
    }

    /// <summary>
    /// Per-address snapshot kept in m_ConfigurationData, so send/receive commands can answer for a
    /// module that was queried earlier.
    /// </summary>
    private class ConfigurationData
    {
      public string EdSerialNumber { get; set; }
      public string CdSerialNumber { get; set; }
      public string QdSerialNumber { get; set; }
      public string Suppressor1ProductType { get; set; }
      public string Suppressor2ProductType { get; set; }
      public short Rlay1Function { get; set; }
      public short Rlay2Function { get; set; }

      public ConfigurationData(string edSerialNo, string cdSerialNo, string qdSerialNo, string suppressor1ProductType, string suppressor2ProducyType,string rlay1Function, string rlay2Function)
      {
        EdSerialNumber = edSerialNo;
        CdSerialNumber = cdSerialNo;
        QdSerialNumber = qdSerialNo;
        Suppressor1ProductType = suppressor1ProductType;
        Suppressor2ProductType = suppressor2ProducyType;
        // Parses text that the caller produced with short.ToString, so the value round-trips
        // unless the text does not parse as a short.
        Rlay1Function = short.Parse(rlay1Function);
        Rlay2Function = short.Parse(rlay2Function);
      }
    }

    /// <summary>
    /// For each of the four TTL inputs and the inject valve that is checked under Pump, an input
    /// port is created with the configured name, falling back to the default name. The port is
    /// added to RemoteInjectPorts.
    /// </summary>
    public void InitPorts(IDDK ddk)
    {
      var ports = new[] {
        new { Node = ConfigNode.TtlInput1, DefaultName = Definitions.TtlInput1 },
        new { Node = ConfigNode.TtlInput2, DefaultName = Definitions.TtlInput2 },
        new { Node = ConfigNode.TtlInput3, DefaultName = Definitions.TtlInput3 },
        new { Node = ConfigNode.TtlInput4, DefaultName = Definitions.TtlInput4 },
        new { Node = ConfigNode.InjectValve, DefaultName = Definitions.InjectValve } };
      foreach (var port in ports)
      {
        if (Config.ConfigManager.IsChecked(ConfigNode.Pump, port.Node, ConfigNode.Checked))
        {
          RemoteInjectPorts.Add(ddk.CreateInputPort(
            this, Config.ConfigManager.GetNodeValue(ConfigNode.Pump, port.Node, ConfigNode.Name, port.DefaultName)));
        }
      }

      _ = PumpFlowPortProvider;
    }
  }
}
