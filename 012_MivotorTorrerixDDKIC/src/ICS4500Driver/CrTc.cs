/*
 * Drives one CRTC sub-device owned by a pump device: it creates the DDK device and its symbols,
 * turns user property changes into queued firmware commands, and maps status replies back into
 * those symbols. Voltage and current-limit setpoints are held per sub-operating mode, so writing
 * one switches the firmware operating mode, sends the value and switches back. Pump flow and pump
 * mode events can switch the purifier off or pick a new RFIC sub-mode from the flow rate. The
 * preflight handlers share a Preflight record and a one-shot message flag across the begin,
 * property, sync and end events. The nested CrTcEmulator answers each command from values it
 * stores per mode. CrtcType, Connector and the units must be set before CreateDevice, because
 * property creation reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CmHelpers;
using System.Xml.XPath;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.Common;

using Mivotor.Torrerix.DDK.IC.ICS4500Config;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;

using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using DriverHelper = Mivotor.Torrerix.DDK.IC.CommonV2.DriverHelper;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
  /// <summary>
  /// One instance per CRTC. The command dictionary given to the constructor decides which firmware
  /// commands this instance sends and which status attributes it turns into commands.
  /// </summary>
  internal class CrTc:ConnectableSymbolGroup, IPreflightDevice
  {
    // The Emulator is an inner class that calculates responses messages to requests
    private readonly CrTcEmulator m_Emulator = new CrTcEmulator();

    private readonly IDDK m_Ddk;

    // The Parent Device of the CRSR
    private readonly IDevice m_OwnerDevice;

    /// <summary>
    /// Used as the DDK device name in CreateDevice.
    /// </summary>
    private readonly string m_Name;

    /// <summary>
    /// Source of flow rate and pump mode. The constructor subscribes to both change events, and the
    /// flow rate also feeds sub-mode selection whenever the operating mode is set.
    /// </summary>
    private readonly IPumpFlowV2 m_PumpFlow;

    /// <summary>
    /// A value of 0 marks the CRTC as absent. It clears product data outside demo mode and triggers
    /// the disconnected warning at preflight end.
    /// </summary>
    private short m_OptionInstalled;
    /// <summary>
    /// Set only by the CrtcType setter: 2 (RFIC_Capillary) for a capillary type, otherwise 0
    /// (RFIC_StandardBore). It stays 0 if the type is never set, and it indexes the default tables
    /// when the instantaneous symbols are created.
    /// </summary>
    private short m_DefaultSubModes;
    private CrtcType m_CrtcType;

    /// <summary>
    /// The model number string symbol is created with exactly this string's length.
    /// </summary>
    private static readonly string s_ModelNo = "Integrion-CRTC";

    // This is used to check to see if the flow rate is less than the max MicroBore flow rate
    private static readonly float s_MicroBoreMaxFlow = 0.75F;

    // Main device name (owner pump)
    private static readonly int m_MainDeviceNameSize = 24;
    /// <summary>
    /// Created in CreateProperties as a 24-character string symbol holding the owner pump's device
    /// name.
    /// </summary>
    internal IStringProperty m_MainDeviceNameProperty
    {
      get; set;
    }

    /// <summary>
    /// Null until CreateDevice runs. The pump event handlers, the audit messages and
    /// CreateCalibrationDevice all use it.
    /// </summary>
    private IDevice m_Device;

    // Electronic Chemical Suppressor Enable/Disable property
    private static readonly string m_EluentPurifierModeName = "CR_TC";
    /// <summary>
    /// Status sub-mode 0 to 5 as read back from the firmware. It is read and written only through
    /// the Mode property.
    /// </summary>
    private IIntProperty m_ModeProperty;
    /// <summary>
    /// User-facing operating mode: RFIC, sample preparation or water purification. Its named values
    /// come from the capillary or analytical enum chosen at creation.
    /// </summary>
    private IIntProperty m_OperatingModeProperty;

    // Common physical unit
    internal PressureUnitType PressureUnit
    {
      // Passed together with FlowrateUnit to the block data symbols when they are created, so both
      // must be set before CreateDevice.
      get; set;
    }

    internal FlowrateUnitType FlowrateUnit
    {
      get; set;
    }

    internal CrtcType CrtcType
    {
      get { return m_CrtcType; }
      // Setting the type also resets the default sub-mode and the emulator's operating mode.
      // CreateProperties reads both to pick named values, setpoint sets and initial readings, so
      // the type must be set before CreateDevice.
      set
      {
        m_CrtcType = value;
        m_DefaultSubModes = m_CrtcType == CrtcType.Capillary ?
            (short)SubOperatingMode.RFIC_Capillary : (short)SubOperatingMode.RFIC_StandardBore;
        m_Emulator.OperatingMode = m_DefaultSubModes;
      }
    }

    // Real time data properties
    private static readonly string m_OperatingModeName = "OperatingMode";
    /// <summary>
    /// Instantaneous readings are read-only: current ranges 0 to 100 and voltage 0 to 24, both with
    /// two decimals.
    /// </summary>
    private static readonly string m_InstCurrent = "InstCurrent";
    private static readonly double m_InstCurrentMaximum = 100;
    private static readonly int m_InstCurrentPrecision = 2;
    private static readonly string m_InstVoltage = "InstVoltage";
    private static readonly double m_InstVoltageMaximum = 24;
    private static readonly int m_InstVoltagePrecision = 2;
    private static readonly string m_StandardVoltage = "StandardVoltage";

    /// <summary>
    /// Range shared by every voltage setpoint symbol, whatever its sub-mode: 0 to 100 with two
    /// decimals.
    /// </summary>
    private static readonly double m_StandardVoltageMaximum = 100;
    private static readonly int m_StandardVotagePrecision = 2;

    /// <summary>
    /// One voltage symbol name per sub-mode. The analytical ones are created only for an analytical
    /// type and the capillary ones only for a capillary type.
    /// </summary>
    private static readonly string m_MicroBoreVoltage = "MicroBoreVoltage";
    private static readonly string m_CapillaryVoltage = "CapillaryVoltage";
    private static readonly string m_SamplePrepVoltage = "SamplePrepVoltage";
    private static readonly string m_AnalyticalWaterPurificationVoltage = "AnalyticalWaterPurificationVoltage";
    private static readonly string m_CapillaryWaterPurificationVoltage = "CapillaryWaterPurificationVoltage";

    private static readonly string m_StandardCurrentLimit = "StandardCurrentLimit";

    /// <summary>
    /// Analytical current-limit setpoints accept up to 100 and capillary ones only up to 2, both
    /// with two decimals.
    /// </summary>
    private static readonly double m_AnalyticalStandardCurrentLimitMaximum = 100;
    private static readonly double m_CapillaryStandardCurrentLimitMaximum = 2;
    private static readonly int m_StandardCurrentLimitPrecision = 2;

    private static readonly string m_MicroBoreCurrentLimit = "MicroBoreCurrentLimit";
    private static readonly string m_CapillaryCurrentLimit = "CapillaryCurrentLimit";
    private static readonly string m_SamplePrepCurrentLimit = "SamplePrepCurrentLimit";
    private static readonly string m_AnalyticalWaterPurificationCurrentLimit = "AnalyticalWaterPurificationCurrentLimit";
    private static readonly string m_CapillaryWaterPurificationCurrentLimit = "CapillaryWaterPurificationCurrentLimit";

    /// <summary>
    /// Defaults indexed by SubOperatingMode 0 to 5. For example, index 1 (RFIC_MicroBore) starts at
    /// a current limit of 25 and 12 V, and index 4 (analytical water purification) at 20 and 24 V.
    /// Both arrays need TotalModes entries because the emulator copies them by index.
    /// </summary>
    private static readonly float[] s_DefaultCurrents = { 100F, 25F, 1F, 100F, 20F, 1F };
    private static readonly float[] s_DefaultVoltages = { 24F, 12F, 12F, 24F, 24F, 12F };

    /// <summary>
    /// Setpoint symbols keyed by the sub-mode they belong to. Only the sub-modes created for this
    /// CrtcType are present, so lookups elsewhere test for membership before use.
    /// </summary>
    private readonly Dictionary<SubOperatingMode, IDoubleProperty> m_VoltageProperties =
      new Dictionary<SubOperatingMode, IDoubleProperty>();

    private readonly Dictionary<SubOperatingMode, IDoubleProperty> m_CurrentProperties =
      new Dictionary<SubOperatingMode, IDoubleProperty>();

    /// <summary>
    /// Stays null unless the command dictionary has ReadOneWireData; the option-installed reset
    /// checks for that.
    /// </summary>
    private CrtcBlockProperties m_CrtcBlockData;
    /// <summary>
    /// Each status property carries one attribute per command set. CreateStatusCommands keeps only
    /// those whose command matches an entry of m_CommandDictionary.
    /// </summary>
    [GetStatus(Commands.s_CrTcInjectionCountsId, "3C CRTC injection counts", typeof(int))]
    [GetStatus(Commands.s_CrTc2InjectionCountsId, "2C CRTC2 injection counts", typeof(int))]
    private IIntProperty RealTimeTotalInjectionsProperty
    {
      get; set;
    }
    [GetStatus(Commands.s_CrTcMaxCurrentSeenId, "3C CRTC max current seen", typeof(float))]
    [GetStatus(Commands.s_CrTc2MaxCurrentSeenId, "2C CRTC2 max current seen", typeof(float))]
    private IDoubleProperty RealTimeMaxCurrentSeenProperty
    {
      get; set;
    }

    /// <summary>
    /// The indexer lookups in CreateProperties and CreateStatusCommands need these keys present:
    /// Mode, OperatingMode, InstCurrent, InstVoltage, VoltageSetPoint, CurrentLimitSetPoint, the
    /// product data keys and both real-time keys.
    /// </summary>
    private readonly IDictionary<CrTc.CommandKey, CommandData> m_CommandDictionary;

    /// <summary>
    /// Per-preflight record, replaced at each preflight begin. It holds whether any CRTC property
    /// was set and the purifier mode the run will end up with.
    /// </summary>
    internal class Preflight
    {
      internal bool HasCommand
      {
        get; set;
      }

      /// <summary>
      /// Null during a semantic check, so the sync handler never raises the flow-required message
      /// then.
      /// </summary>
      internal int? m_EluentPurifierMode;
    }

    internal Preflight PreflightData
    {
      get; set;
    }

    /// <summary>
    /// One-shot flag per preflight. Whichever of the property handler or the sync handler reports
    /// missing flow first clears it, so at most one such message appears per preflight.
    /// </summary>
    private bool m_DoFlowRequiredMessage;

    /// <summary>
    /// Selects the one-wire ready bit: connector B maps to the CRTC1 flag, any other connector to
    /// CRTC2. It is also published as a read-only symbol, so it must be set before CreateDevice.
    /// </summary>
    internal Mivotor.Torrerix.DDK.IC.ICS4500Config.Connector Connector
    {
      get; set;
    }

    /// <summary>
    /// Product data symbols in CommandKey order starting at ProductId: index i pairs with key
    /// ProductId + i.
    /// </summary>
    internal IProperty[] EpcProperties
    {
      get; set;
    }

    /// <summary>
    /// Numeric order matters. ProductId through LotNumber (7 to 11) must stay contiguous, because
    /// product data commands are found by adding an offset to ProductId, and CreateEpcProperties
    /// passes the keys as ints.
    /// </summary>
    internal enum CommandKey
    {
      Mode = 0,
      InstCurrent,
      InstVoltage,
      OperatingMode,
      CurrentLimitSetPoint,
      VoltageSetPoint,
      OptionInstalled,
      ProductId,
      ProductType,
      BestUsedByDate,
      EpcSerialNumber,
      LotNumber,
      ReadOneWireData,
      OneWireDataReady,
      RealTimeInjectionCounts,
      RealTimeMaxCurrentSeen
    }

    /// <summary>
    /// Each method takes a request packet and returns the reply built from fields the emulator
    /// keeps. Voltage and current setpoints live in per-mode arrays, indexed by the operating mode
    /// last set.
    /// </summary>
    internal class CrTcEmulator
    {
      private short m_EluentPurifierMode;
      private uint m_RunningHours;
      private short m_OperatingMode;
      /// <summary>
      /// One slot per SubOperatingMode (6 entries), so the operating mode used as an index must
      /// stay between 0 and 5.
      /// </summary>
      private readonly float[] m_Currents = new float[(int)SubOperatingMode.TotalModes];
      private readonly float[] m_Voltages = new float[(int)SubOperatingMode.TotalModes];
      private FirmwareString m_ActivationDate = FirmwareString.EmptySerialNumberFirmwareString;
      /// <summary>
      /// Fixed product data returned by the five RFID getters below.
      /// </summary>
      private ProductData m_ProductData = new ProductData("088662", "13002", "150101", "1401010001", "1");
      private float m_InstantaneousVoltage = 12F; // default is Analytical solvent
      private float m_InstantaneousCurrent = 1F; // default is Analytical solvent
      private CrtcBlockData m_BlockData = new CrtcBlockData();
      private int m_RealTimeInjectionCounts = (int)CrtcBlockData.DefaultTotalInjections;
      private float m_RealTimeMaxCurrentSeen = (float)CrtcBlockData.DefaultMaxCurrentSeen;

      // The command set being used by the emulator
      internal IDictionary<CrTc.CommandKey, CommandData> CommandsData
      {
        get; set;
      }

      internal short OperatingMode
      {
        get { return m_OperatingMode; }
        set { m_OperatingMode = value; }
      }

      /// <summary>
      /// Copies the default tables slot by slot. With TotalModes at 6, the six default entries fill
      /// each array exactly.
      /// </summary>
      internal CrTcEmulator()
      {
        // Default currents
        for (var i = 0; i < m_Currents.Count(); i++)
        {
          m_Currents[i] = s_DefaultCurrents[i];
        }

        // Default voltages
        for (var i = 0; i < m_Voltages.Count(); i++)
        {
          m_Voltages[i] = s_DefaultVoltages[i];
        }
      }

      public byte[] GetInstantaneousCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_InstantaneousCurrent);
      }

      public byte[] GetInstantaneousVoltage(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_InstantaneousVoltage);
      }

      public byte[] GetEluentPurifierMode(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_EluentPurifierMode);
      }

      /// <summary>
      /// Stores the mode sent by the driver and returns the standard set response.
      /// </summary>
      public byte[] SetEluentPurifierMode(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_EluentPurifierMode);
      }

      public byte[] GetOperatingMode(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_OperatingMode);
      }

      /// <summary>
      /// Besides acknowledging the new mode, returns instantaneous voltage and current readings for
      /// it, so the status symbols follow the mode change. For example, setting mode 1 gives 12 V
      /// and 25, or whatever was last set for mode 1.
      /// </summary>
      public byte[] SetOperatingMode(byte[] data)
      {
        var opmodeRespose = CommunicationHelper.DefaultSetResponse(data, ref m_OperatingMode);
        // Simulate the crtc voltages and currents changing when we set the opertating mode
        m_InstantaneousVoltage = m_Voltages[m_OperatingMode];
        m_InstantaneousCurrent = m_Currents[m_OperatingMode];

        // Each reading is added only when the command set has its getter; otherwise its slot stays
        // null in the packet list.
        byte[] instVoltGetCommand = null;
        byte[] instCurrGetCommand = null;
        if (CommandsData != null)
        {
          if (CommandsData.ContainsKey(CrTc.CommandKey.InstVoltage))
            instVoltGetCommand =
                    FirmwareCommand.ToBytes(
                            FirmwareCommand.CreateCommand(
                            CommandsData[CrTc.CommandKey.InstVoltage].CommandInfos.Getter(), m_InstantaneousVoltage));
          if (CommandsData.ContainsKey(CrTc.CommandKey.InstCurrent))
            instCurrGetCommand =
                    FirmwareCommand.ToBytes(
                            FirmwareCommand.CreateCommand(
                            CommandsData[CrTc.CommandKey.InstCurrent].CommandInfos.Getter(), m_InstantaneousCurrent));
        }

        // The mode reply comes first, then the voltage reading, then the current reading.
        return CommunicationHelper.PacketListToBytesArray(new List<byte[]> { opmodeRespose, instVoltGetCommand, instCurrGetCommand });
      }

      /// <summary>
      /// Writes the setpoint into the slot of whichever mode is current, so the driver selects the
      /// mode before sending a setpoint.
      /// </summary>
      public byte[] SetVoltage(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_Voltages[m_OperatingMode]);
      }

      public byte[] GetVoltage(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_Voltages[m_OperatingMode]);
      }

      public byte[] SetCurrentLimit(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_Currents[m_OperatingMode]);
      }

      public byte[] GetCurrentLimit(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_Currents[m_OperatingMode]);
      }

      public byte[] GetActivationDate(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_ActivationDate);
      }

      public byte[] SetActivationDate(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_ActivationDate);
      }

      public byte[] GetRunningHours(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_RunningHours);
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
      /// Refills the block from the analytical defaults before each reply.
      /// </summary>
      internal byte[] UserBlockData(byte[] data)
      {
        CrtcBlockData.GetDefaultData(m_BlockData, analytical: true);
        return CommunicationHelper.DefaultGetResponse(data, m_BlockData);
      }

      public byte[] GetRealTimeInjectionCounts(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_RealTimeInjectionCounts);
      }

      public byte[] GetRealTimeMaxCurrentSeen(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_RealTimeMaxCurrentSeen);
      }
    }

    // Status operating mode, which combines the current suppressor and sample prep configuration
    internal short Mode
    {
      // A null status value reads as 0, RFIC_StandardBore.
      get
      {
        var value = m_ModeProperty.Value;
        return value == null ? (short)0 : (short)m_ModeProperty.Value;
      }
      // Updating the status mode also derives the user operating mode. Sub-modes 0 to 2 give RFIC,
      // 3 gives sample preparation, and 4 or 5 give water purification, whose number depends on
      // the type: 5 on a capillary CRTC gives 1, and 4 on an analytical one gives 2.
      set
      {
        var oldMode = m_ModeProperty.Value;
        m_ModeProperty.Update(value);
        // Logs only a real change, and only after SetSubOperatingMode has asked for it. Setpoint
        // writes and the connect-time loop clear the flag, so their temporary mode switches are
        // not logged.
        if (oldMode != value && LogModePropertyValue)
        {
          m_ModeProperty.LogValue();
        }
        if (value < (short)SubOperatingMode.Sample_Preparation)
        {
          m_OperatingModeProperty.Update((int)AnalyticalOperatingMode.RFIC);
        }
        else if (value > (short)SubOperatingMode.Sample_Preparation)
        {
          m_OperatingModeProperty.Update(CrtcType == CrtcType.Capillary ?
              (int)CapillaryOperatingMode.Water_Purification : (int)AnalyticalOperatingMode.Water_Purification);
        }
        else
        {
          m_OperatingModeProperty.Update((int)AnalyticalOperatingMode.Sample_Preparation);
        }
      }
    }
    /// <summary>
    /// True when the user operating mode is RFIC; both operating mode enums put RFIC at 0.
    /// </summary>
    private bool RficOperatingMode
    {
      get
      {
        return (m_OperatingModeProperty.Value == (CrtcType == CrtcType.Capillary ?
            (int)CapillaryOperatingMode.RFIC : (int)AnalyticalOperatingMode.RFIC));
      }
    }

    // Current and Voltage properties

    // CR_TC status commands
    [GetStatus(Commands.s_CrTcModeId, "3C CRTC mode", typeof(short))]
    [GetStatus(Commands.s_CrTc2ModeId, "2C CRTC2 mode", typeof(short))]
    public IIntProperty EluentPurifierModeProperty
    {
      get; set;
    }

    [GetStatus(Commands.s_CrTcInstCurrentId, "3C CRTC current", typeof(float))]
    [GetStatus(Commands.s_CrTc2InstCurrentId, "2C CRTC2 current", typeof(float))]
    public IDoubleProperty InstCurrentProperty
    {
      get; set;
    }

    [GetStatus(Commands.s_CrTcInstVoltageId, "3C CRTC voltage actual", typeof(float))]
    [GetStatus(Commands.s_CrTc2InstVoltageId, "2C CRTC2 voltage actual", typeof(float))]
    public IDoubleProperty InstVoltageProperty
    {
      get; set;
    }

    // Option Installed feedback control
    [GetStatus(Commands.s_CrTcOptionId, "2C CRTC option", typeof(short))]
    [GetStatus(Commands.s_CrTc2OptionId, "2C CRTC2 option", typeof(short))]
    internal short OptionInstalled
    {
      get { return m_OptionInstalled; }
      // A value of 0 outside demo mode resets the EPC symbols and, when they exist, the block data
      // symbols.
      set
      {
        m_OptionInstalled = value;

        // In SDS emulation mode, don't clear the product data
        // because the CreateDevice method is invoked again.
        // Moreover, the UsbAddress becomes null after Uninitialize().
        if (value == 0 && !string.Equals(Communication.UsbAddress, CommonConstants.Demo))
        {
          ProductDataHelper.ResetProperties(EpcProperties);

          if (m_CrtcBlockData != null)
          {
            m_CrtcBlockData.ResetProperties();
          }
        }
      }
    }

    // Returns true if this CRTC has active command
    // for use with preflight to check if commit required
    public bool HasCommand
    {
      // False before the first preflight begin, while no record exists yet.
      get { return PreflightData != null && PreflightData.HasCommand; }
    }

    /// <summary>
    /// Gives the driver and the emulator the same command dictionary. It subscribes to pump events
    /// at once, before the device and its symbols exist, and registers the CrtcBlockData byte
    /// converter used for one-wire block data.
    /// </summary>
    public CrTc(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, string name, IPumpFlowV2 pumpFlow,
                     IDictionary<CrTc.CommandKey, CommandData> commandDictionary)
    {
      m_Ddk = ddk;
      CommunicationProvider = communicationProvider;
      m_OwnerDevice = owner;
      m_Name = name;
      m_CommandDictionary = commandDictionary;
      m_Emulator.CommandsData = commandDictionary;

      m_PumpFlow = pumpFlow;
      m_PumpFlow.FlowRateChange += OnFlowRateChange;
      m_PumpFlow.PumpModeChange += OnPumpModeChange;

      ByteConverterHelper.SetCustomConverter(CrtcBlockData.ToBytes, CrtcBlockData.FromBytes);
    }

    /// <summary>
    /// Passes on m_Device, so it is only meaningful after CreateDevice.
    /// </summary>
    public IConnectableSymbolGroup CreateCalibrationDevice(IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> calCommandsData)
    {
      return new CrTcCalibration(m_Ddk, CommunicationProvider, m_Device, calCommandsData);
    }

    /// <summary>
    /// Off and Prime both force an active purifier off: a Mode command with 0 is queued and the
    /// change is audited. The symbol itself is not changed here.
    /// </summary>
    private void OnPumpModeChange(PumpMode newMode)
    {
      // if the pump is off or going into the priming mode
      if (newMode == PumpMode.Off || newMode == PumpMode.Prime)
      {
        // If the chemical suppressor is enabled it is disabled
        if (EluentPurifierModeProperty.Value == CommonConstants.On)
        {
          DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.Mode], (short)0);
          m_Device.AuditMessage(AuditLevel.Qualification, Message.CRTCOffInvalidFlowRate);
        }
      }
    }

    /// <summary>
    /// Zero or negative flow turns an active purifier off, as a pump stop does. In addition, while
    /// the operating mode is RFIC, every flow change re-evaluates the RFIC sub-mode, which on an
    /// analytical CRTC can move between standard bore and microbore.
    /// </summary>
    private void OnFlowRateChange(float newFlowRate)
    {
      // If the current mode is on, and there is no flow, turn the CrTC off.
      if (newFlowRate <= 0)
      {
        // Attempting to set the crtc mode ON with no flow is an error on the firmware.
        // So there isn't an emulator for this condition and it doesn't work in SDS mode.
        if (EluentPurifierModeProperty.Value == CommonConstants.On)
        {
          DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.Mode], (short)0);
          m_Device.AuditMessage(AuditLevel.Qualification, Message.CRTCOffInvalidFlowRate);
        }
      }
      if (RficOperatingMode)
      {
        SetSubOperatingMode(m_OperatingModeProperty.Value, newFlowRate);
      }
    }

    /// <summary>
    /// Creates the device under its owner, then its symbols, then attaches the three preflight
    /// handlers.
    /// </summary>
    internal void CreateDevice()
    {
      m_Device = m_Ddk.CreateDevice(m_Name,
      HelpId.CrtcSubDevice);
      m_Device.SetOwner(m_OwnerDevice);

      CreateProperties();

      m_Device.OnPreflightSync += OnPreflightSync;
      m_Device.OnPreflightBegin += OnPreflightBegin;
      m_Device.OnPreflightEnd += OnPreflightEnd;
    }

    /// <summary>
    /// Builds every symbol and registers the matching emulator handlers. Setpoint symbols are
    /// created per flag in CrtcType, so a type carrying both flags gets all six voltage and current
    /// pairs.
    /// </summary>
    private void CreateProperties()
    {
      // CR-TC Power
      EluentPurifierModeProperty = m_Device.CreateBooleanProperty(m_EluentPurifierModeName, HelpId.CrtcEluentPurifier, CommonStringId.Off.ToString(), CommonStringId.On.ToString());
      // All these properties are writeable and feedback will be the case by addition of the appropriate GeyStatus command
      EluentPurifierModeProperty.Writeable = true;
      // Starts Off; the real state arrives through the mode status command.
      EluentPurifierModeProperty.Update(CommonConstants.Off);

      EluentPurifierModeProperty.OnSetProperty += OnEluentPurifierModeSetProperty;
      EluentPurifierModeProperty.OnPreflightSetProperty += OnPreflightEluentPurifierModeSetProperty;
      // Registers both a getter and a setter for the Mode command with the emulator; the read-only
      // values below register only a getter.
      EmulatorHelper.Add(m_CommandDictionary[CommandKey.Mode].CommandInfos, m_Emulator.GetEluentPurifierMode, m_Emulator.SetEluentPurifierMode);

      // Main pump device name
      var nameString = m_Ddk.CreateString(m_MainDeviceNameSize);
      m_MainDeviceNameProperty = (IStringProperty)m_Device.CreateProperty(Definitions.PumpDeviceName, HelpId.PumpDeviceName, nameString);
      m_MainDeviceNameProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;

      // The named-value enum is chosen from CrtcType once, here; changing the type later does not
      // rebuild it.
      m_OperatingModeProperty = m_Ddk.CreateNamedValueIntProperty(m_Device,
          m_OperatingModeName, HelpId.OperatingMode, CrtcType == CrtcType.Capillary ?
          typeof(CapillaryOperatingMode) : typeof(AnalyticalOperatingMode));
      m_OperatingModeProperty.Writeable = true;
      m_OperatingModeProperty.Update(0);
      m_OperatingModeProperty.OnSetProperty += OnSetOperatingMode;
      m_OperatingModeProperty.OnPreflightSetProperty += OnPreflightOperatingModeSetProperty;
      EmulatorHelper.Add(m_CommandDictionary[CommandKey.OperatingMode].CommandInfos, m_Emulator.GetOperatingMode, m_Emulator.SetOperatingMode);

      // Electronic Ion Suppressor status property 
      // 0 = Analytical, 1 = MicroBore, 2 = Capillary, 3 = Analytical SamplePrep, 4 = Analytical WaterPurification, 5 = Capillary WaterPurification
      m_ModeProperty = m_Ddk.CreateNamedValueIntProperty(m_Device, CommonStringId.Mode.ToString(), HelpId.CR_TCMode, typeof(SubOperatingMode));
      // Read-only status, changed afterwards only through the Mode property setter.
      m_ModeProperty.Update(0);

      // Instantaneous Current
      var currentProperty = m_Ddk.CreateDouble(0, m_InstCurrentMaximum, m_InstCurrentPrecision);
      currentProperty.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.unit_Current03);
      InstCurrentProperty = (IDoubleProperty)m_Device.CreateProperty(m_InstCurrent, HelpId.InstCurrent, currentProperty);
      // Initial readings come from the default tables at the default sub-mode: 100 and 24 V for
      // standard bore, 1 and 12 V for capillary.
      InstCurrentProperty.Update(s_DefaultCurrents[(int)m_DefaultSubModes]);
      EmulatorHelper.Add(m_CommandDictionary[CrTc.CommandKey.InstCurrent].CommandInfos.Getter(), m_Emulator.GetInstantaneousCurrent);

      // Instantaneous Voltage
      var voltageProperty = m_Ddk.CreateDouble(0, m_InstVoltageMaximum, m_InstVoltagePrecision);
      voltageProperty.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.unit_Voltage02);
      InstVoltageProperty = (IDoubleProperty)m_Device.CreateProperty(m_InstVoltage, HelpId.InstVoltage, voltageProperty);
      InstVoltageProperty.Update(s_DefaultVoltages[(int)m_DefaultSubModes]);
      EmulatorHelper.Add(m_CommandDictionary[CrTc.CommandKey.InstVoltage].CommandInfos.Getter(), m_Emulator.GetInstantaneousVoltage);

      // For Voltage set points calculate the maximum values

      // Voltage properties
      var spVoltageProperty = m_Ddk.CreateDouble(0, m_StandardVoltageMaximum, m_StandardVotagePrecision);
      spVoltageProperty.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.unit_Voltage02);

      // Analytical flag: creates four voltage and four current-limit setpoints, for standard bore,
      // microbore, sample preparation and analytical water purification. Each starts at its table
      // default and is routed to OnSetVoltage or OnSetCurrent.
      if ((CrtcType & CrtcType.Analytical) != 0)
      {
        // RFIC_OpMode - RFIC_StandardBore
        var standardBoreProperty = m_Device.CreateProperty(m_StandardVoltage,
          HelpId.CrtcVoltageSetPoint, spVoltageProperty);
        standardBoreProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        standardBoreProperty.Writeable = true;
        standardBoreProperty.Update(s_DefaultVoltages[(int)SubOperatingMode.RFIC_StandardBore]);
        standardBoreProperty.OnSetProperty += OnSetVoltage;
        // This dictionary entry is how OnSetVoltageOrCurrent finds the sub-mode of the changed
        // symbol.
        m_VoltageProperties[SubOperatingMode.RFIC_StandardBore] = standardBoreProperty;

        // RFIC_OpMode - RFIC_MicroBore
        var microBoreProperty = m_Device.CreateProperty(m_MicroBoreVoltage, HelpId.CrtcVoltageSetPoint,
          spVoltageProperty);
        microBoreProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        microBoreProperty.Writeable = true;
        microBoreProperty.Update(s_DefaultVoltages[(int)SubOperatingMode.RFIC_MicroBore]);
        microBoreProperty.OnSetProperty += OnSetVoltage;
        m_VoltageProperties[SubOperatingMode.RFIC_MicroBore] = microBoreProperty;

        // RFIC_OpMode - SamplePreparation
        var samplePrepVoltProperty = m_Device.CreateProperty(m_SamplePrepVoltage,
          HelpId.CrtcVoltageSetPoint, spVoltageProperty);
        samplePrepVoltProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        samplePrepVoltProperty.Writeable = true;
        samplePrepVoltProperty.Update(s_DefaultVoltages[(int)SubOperatingMode.Sample_Preparation]);
        samplePrepVoltProperty.OnSetProperty += OnSetVoltage;
        m_VoltageProperties[SubOperatingMode.Sample_Preparation] = samplePrepVoltProperty;

        // WaterPurification_OpMode - Analytical     
        var awpVoltageProperty = m_Device.CreateProperty(m_AnalyticalWaterPurificationVoltage,
          HelpId.CrtcVoltageSetPoint, spVoltageProperty);
        awpVoltageProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        awpVoltageProperty.Writeable = true;
        awpVoltageProperty.Update(s_DefaultVoltages[(int)SubOperatingMode.Water_Purification_Analytical]);
        awpVoltageProperty.OnSetProperty += OnSetVoltage;
        m_VoltageProperties[SubOperatingMode.Water_Purification_Analytical] = awpVoltageProperty;

        // Current Limit properties
        var spCurrentLimitProperty = m_Ddk.CreateDouble(0, m_AnalyticalStandardCurrentLimitMaximum,
          m_StandardCurrentLimitPrecision);
        spCurrentLimitProperty.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.unit_Current03);

        // RFIC_OpMode - StandardBore
        var standardBoreCurrLimitProperty = m_Device.CreateProperty(m_StandardCurrentLimit,
          HelpId.CrtcCurrentLimitSetPoint, spCurrentLimitProperty);
        standardBoreCurrLimitProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        standardBoreCurrLimitProperty.Writeable = true;
        standardBoreCurrLimitProperty.Update(s_DefaultCurrents[(int)SubOperatingMode.RFIC_StandardBore]);
        standardBoreCurrLimitProperty.OnSetProperty += OnSetCurrent;
        m_CurrentProperties[SubOperatingMode.RFIC_StandardBore] = standardBoreCurrLimitProperty;

        // RFIC_OpMode - MicroBore
        var microBoreMoperatingModeLimitProperty = m_Device.CreateProperty(
          m_MicroBoreCurrentLimit, HelpId.CrtcCurrentLimitSetPoint, spCurrentLimitProperty);
        microBoreMoperatingModeLimitProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        microBoreMoperatingModeLimitProperty.Writeable = true;
        microBoreMoperatingModeLimitProperty.Update(s_DefaultCurrents[(int)SubOperatingMode.RFIC_MicroBore]);
        microBoreMoperatingModeLimitProperty.OnSetProperty += OnSetCurrent;
        m_CurrentProperties[SubOperatingMode.RFIC_MicroBore] = microBoreMoperatingModeLimitProperty;

        // RFIC_OpMode - SamplePreparation
        var samplePrepCurrentLimit = m_Device.CreateProperty(m_SamplePrepCurrentLimit,
          HelpId.CrtcCurrentLimitSetPoint, spCurrentLimitProperty);
        samplePrepCurrentLimit.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        samplePrepCurrentLimit.Writeable = true;
        samplePrepCurrentLimit.Update(s_DefaultCurrents[(int)SubOperatingMode.Sample_Preparation]);
        samplePrepCurrentLimit.OnSetProperty += OnSetCurrent;
        m_CurrentProperties[SubOperatingMode.Sample_Preparation] = samplePrepCurrentLimit;

        // WaterPurification_OpMode - Analytical       
        var awpCurrentLimit = m_Device.CreateProperty(
          m_AnalyticalWaterPurificationCurrentLimit, HelpId.CrtcCurrentLimitSetPoint, spCurrentLimitProperty);
        awpCurrentLimit.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        awpCurrentLimit.Writeable = true;
        awpCurrentLimit.Update(s_DefaultCurrents[(int)SubOperatingMode.Water_Purification_Analytical]);
        awpCurrentLimit.OnSetProperty += OnSetCurrent;
        m_CurrentProperties[SubOperatingMode.Water_Purification_Analytical] = awpCurrentLimit;
      }

      // Capillary flag: creates two voltage and two current-limit setpoints, with current limits
      // capped at 2.
      if ((CrtcType & CrtcType.Capillary) != 0)
      {
        // RFIC_OpMode - Capillary
        var capillaryProperty = m_Device.CreateProperty(m_CapillaryVoltage,
          HelpId.CrtcVoltageSetPoint, spVoltageProperty);
        capillaryProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        capillaryProperty.Writeable = true;
        capillaryProperty.Update(s_DefaultVoltages[(int)SubOperatingMode.RFIC_Capillary]);
        capillaryProperty.OnSetProperty += OnSetVoltage;
        m_VoltageProperties[SubOperatingMode.RFIC_Capillary] = capillaryProperty;


        // WaterPurification_OpMode - Capillary        
        var cwpProperty = m_Device.CreateProperty(m_CapillaryWaterPurificationVoltage,
          HelpId.CrtcVoltageSetPoint, spVoltageProperty);
        cwpProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        cwpProperty.Writeable = true;
        cwpProperty.Update(s_DefaultVoltages[(int)SubOperatingMode.Water_Purification_Capillary]);
        cwpProperty.OnSetProperty += OnSetVoltage;
        m_VoltageProperties[SubOperatingMode.Water_Purification_Capillary] = cwpProperty;

        // Capillary - RFIC
        var csCurrentLimitProperty = m_Ddk.CreateDouble(0, m_CapillaryStandardCurrentLimitMaximum,
          m_StandardCurrentLimitPrecision);
        csCurrentLimitProperty.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.unit_Current03);
        var capillaryCurrLimitProperty = m_Device.CreateProperty(m_CapillaryCurrentLimit,
          HelpId.CrtcCurrentLimitSetPoint, csCurrentLimitProperty);
        capillaryCurrLimitProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        capillaryCurrLimitProperty.Writeable = true;
        capillaryCurrLimitProperty.Update(s_DefaultCurrents[(int)SubOperatingMode.RFIC_Capillary]);
        capillaryCurrLimitProperty.OnSetProperty += OnSetCurrent;
        m_CurrentProperties[SubOperatingMode.RFIC_Capillary] = capillaryCurrLimitProperty;

        // Capillary - WaterPurification
        var cwpCurrentLimitProperty = m_Device.CreateProperty(
          m_CapillaryWaterPurificationCurrentLimit, HelpId.CrtcCurrentLimitSetPoint, csCurrentLimitProperty);
        cwpCurrentLimitProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
        cwpCurrentLimitProperty.Writeable = true;
        cwpCurrentLimitProperty.Update(s_DefaultCurrents[(int)SubOperatingMode.Water_Purification_Capillary]);
        cwpCurrentLimitProperty.OnSetProperty += OnSetCurrent;
        m_CurrentProperties[SubOperatingMode.Water_Purification_Capillary] = cwpCurrentLimitProperty;
      }

      // One emulator getter/setter pair per setpoint command; the slot it touches depends on the
      // emulator's current operating mode.
      EmulatorHelper.Add(m_CommandDictionary[CrTc.CommandKey.VoltageSetPoint].CommandInfos, m_Emulator.GetVoltage, m_Emulator.SetVoltage);
      EmulatorHelper.Add(m_CommandDictionary[CrTc.CommandKey.CurrentLimitSetPoint].CommandInfos, m_Emulator.GetCurrentLimit, m_Emulator.SetCurrentLimit);

      // Model number
      m_ModelNoProperty = m_Device.CreateStandardProperty(StandardPropertyID.ModelNumber, m_Ddk.CreateString(s_ModelNo.Length));
      m_ModelNoProperty.AuditLevel = AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification;
      m_ModelNoProperty.Update(s_ModelNo);

      // Product data, block data and real-time data symbols come last; block data uses the units
      // set beforehand.
      CreateEpcProperties();
      CreateBlockDataProperties();
      CreateRealTimeUserDataProperties();

      // connector to the module
      m_Ddk.AddReadOnlyStringSymbol(m_Device, CommonConstantsV2.Connector, HelpId.Connector, Connector.ToString(), CommonConstants.DeviceTypeSize, AuditLevel.Create | AuditLevel.Apply | AuditLevel.Insert | AuditLevel.Qualification | AuditLevel.UserInfo);
    }

    private IStringProperty m_ModelNoProperty;

    /// <summary>
    /// Converts the keys to ints for the shared helper. The helper builds the product data symbols
    /// from ProductId onward, and the five emulator getters are passed in CommandKey order: id,
    /// type, date, serial number, lot number.
    /// </summary>
    private void CreateEpcProperties()
    {
      // turn m_CommandDictionary from <CrTc.CommandKey, CommandData> to <int, CommandData>
      var convertedCommandDictionary = new Dictionary<int, CommandData>();
      foreach (var pair in m_CommandDictionary)
        convertedCommandDictionary[(int)pair.Key] = pair.Value;

      EpcProperties = ProductDataHelper.CreateProductDataProperties(m_Ddk, m_Device, convertedCommandDictionary,
              (int)CommandKey.ProductId, string.Empty, string.Empty, EmulatorHelper, ProductDataHelper.DefaultAuditLevel, new List<Func<byte[], byte[]>>
              {
                        m_Emulator.GetRfidPid,
                        m_Emulator.GetRfidType,
                        m_Emulator.GetRfidDate,
                        m_Emulator.GetRfidSerNo,
                        m_Emulator.GetRfidLotNo,
              });
    }

    /// <summary>
    /// Runs only when the one-wire read command is supported; otherwise no block symbols exist and
    /// m_CrtcBlockData stays null.
    /// </summary>
    private void CreateBlockDataProperties()
    {
      if (m_CommandDictionary.ContainsKey(CommandKey.ReadOneWireData))
      {
        m_CrtcBlockData = new CrtcBlockProperties();
        m_CrtcBlockData.Create(m_Ddk, m_Device, UserDataHelper.UserDataSymbolLevel, PressureUnit, FlowrateUnit);
        EmulatorHelper.Add(m_CommandDictionary[CommandKey.ReadOneWireData].CommandInfos.Reader(), m_Emulator.UserBlockData);
      }
    }

    /// <summary>
    /// Both real-time keys are looked up directly, so a command set without them fails here. The
    /// symbols are refreshed through their GetStatus attributes.
    /// </summary>
    private void CreateRealTimeUserDataProperties()
    {
      // Get Injection count  
      RealTimeTotalInjectionsProperty = ProductDataHelper.CreateTotalInjectionsProperty(m_Ddk, m_Device,
          ProductDataHelper.RealTimeTotalInjections,
          CommonResources.GetResource<string>(ResourcesType.HelpId, ProductDataHelper.RealTimeTotalInjections),
          ProductDataHelper.DefaultAuditLevel);

      EmulatorHelper.Add(m_CommandDictionary[CommandKey.RealTimeInjectionCounts].CommandInfos.Getter(),
          m_Emulator.GetRealTimeInjectionCounts);

      // Get Max Current Seen    
      RealTimeMaxCurrentSeenProperty = ProductDataHelper.CreateMaxDataSeenProperty(m_Ddk, m_Device,
          ProductDataHelper.RealTimeMaxCurrentSeen, HelpId.RealTimeMaxCurrentSeen,
          CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.unit_Current03),
          ProductDataHelper.DefaultAuditLevel, CrtcBlockProperties.CurrentPrecision);

      EmulatorHelper.Add(m_CommandDictionary[CommandKey.RealTimeMaxCurrentSeen].CommandInfos.Getter(),
          m_Emulator.GetRealTimeMaxCurrentSeen);
    }

    // This callback is used when one of the operating mode properties are changed
    private void OnSetOperatingMode(SetPropertyEventArgs args)
    {
      // The property takes the new value first. The sub-mode is then derived from it and the
      // current pump flow, which may queue an operating mode command.
      args.SimplyUpdatePropertyV2();
      short opMode;
      if (args.TryConvertToValue(out opMode))
      {
        SetSubOperatingMode(opMode, m_PumpFlow.FlowRate);
      }
    }

    // These callbacks are used when one of the voltage properties are changed
    private void OnSetVoltage(SetPropertyEventArgs args)
    {
      OnSetVoltageOrCurrent(args, m_VoltageProperties, CommandKey.VoltageSetPoint);
    }

    // These callbacks are used when one of the current properties are changed
    private void OnSetCurrent(SetPropertyEventArgs args)
    {
      OnSetVoltageOrCurrent(args, m_CurrentProperties, CommandKey.CurrentLimitSetPoint);
    }

    /// <summary>
    /// Set by SetSubOperatingMode and cleared by setpoint writes and the connect-time loop; it
    /// gates mode-change logging in the Mode setter.
    /// </summary>
    private bool LogModePropertyValue
    {
      get; set;
    }

    /// <summary>
    /// Writes a setpoint that may belong to a sub-mode other than the active one. It finds the
    /// changed symbol's sub-mode, queues a switch to it, queues the value, then queues a switch
    /// back. For example, with standard bore (0) active, editing MicroBoreVoltage queues mode 1,
    /// then the voltage, then mode 0.
    /// </summary>
    private void OnSetVoltageOrCurrent(SetPropertyEventArgs args, IDictionary<SubOperatingMode, IDoubleProperty> properties, CommandKey commandKey)
    {
      // Keeps the temporary mode switches below from being logged.
      LogModePropertyValue = false;
      foreach (var pair in properties)
      {
        // Nothing is sent unless both the operating mode command and this setpoint command exist.
        if (pair.Value == args.Property && m_CommandDictionary.ContainsKey(CommandKey.OperatingMode)
            && m_CommandDictionary.ContainsKey(commandKey))
        {
          var oldOpMode = Mode;
          var newOpMode = (short)pair.Key;
          DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.OperatingMode].CommandInfos.Setter(), newOpMode);
          // The local status mode follows the switch at once; the restore command below does not
          // change it locally.
          Mode = newOpMode;

          // The value comes straight from the event args, converted as a float.
          DriverHelper.AddCommand<float>(Communication, m_CommandDictionary[commandKey].CommandInfos.Setter(), args);

          // Switches back to the mode that was active before, read before the switch.
          DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.OperatingMode].CommandInfos.Setter(), oldOpMode);
        }
      }
    }

    // Suppressor mode
    // 0 = Analytical, 1 = MicroBore, 2 = Capillary
    // Sample Preparation mode
    // 0 = RFIC, 1 = Sample Preparation, 2 = Water Purification
    private void SetSubOperatingMode(int? uiMode, float flowRate)
    {
      // Starts from the type's RFIC sub-mode; the Both type keeps this value, which is
      // RFIC_StandardBore.
      var subOpMode = (SubOperatingMode)(CrtcType == CrtcType.Capillary ? (int)SubOperatingMode.RFIC_Capillary : (int)SubOperatingMode.RFIC_StandardBore);
      // Both operating mode enums use 0 for RFIC. uiMode must have a value, since reading Value
      // from an empty nullable throws.
      var uiModeIsOff = (uiMode.Value == (int)AnalyticalOperatingMode.RFIC);
      if (CrtcType == CrtcType.Analytical)
      {
        // On an analytical CRTC, RFIC depends on flow. When Compare returns 1 for the flow against
        // 0.75 at flow precision, standard bore is chosen; otherwise microbore. So 1.0 gives
        // standard bore, and 0.5 gives microbore.
        if (uiModeIsOff)
        {
          // Based on the flow rate
          subOpMode = SharedHelper.Compare(flowRate, s_MicroBoreMaxFlow, PumpFlowPortUserHelper.FlowPrecision) == 1 ?
      SubOperatingMode.RFIC_StandardBore : SubOperatingMode.RFIC_MicroBore;
        }
        else
        {
          // A value of 1 selects sample preparation; any other non-RFIC value selects analytical
          // water purification.
          subOpMode = uiMode.Value == (int)AnalyticalOperatingMode.Sample_Preparation ?
              SubOperatingMode.Sample_Preparation : SubOperatingMode.Water_Purification_Analytical;
        }
      }
      else if (CrtcType == CrtcType.Capillary)
      {
        // Capillary has no flow split: RFIC maps to sub-mode 2, anything else to 5.
        subOpMode = uiModeIsOff ? SubOperatingMode.RFIC_Capillary : SubOperatingMode.Water_Purification_Capillary;
      }
      else if (CrtcType == CrtcType.Both)
      {
        // The Both CrtcType only exists to keep Capillary and Analytical Current and Voltage Sets seperate if we ever want to
        // allow both capillary and analytical at the same time
      }
      else
      {
        // Any type other than the three handled ones is rejected here.
        throw new InvalidOperationException("Not supported crtc type");
      }

      // A command is queued only when the derived sub-mode differs from the status; the status
      // itself changes when the mode is read back.
      if ((int)subOpMode != m_ModeProperty.Value)
      {
        DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.OperatingMode], (short)subOpMode);
        // Allows the Mode setter to log the coming change.
        LogModePropertyValue = true;
      }
    }

    /// <summary>
    /// Queues the new purifier state when it is allowed; otherwise audits why it was refused.
    /// </summary>
    private void OnEluentPurifierModeSetProperty(SetPropertyEventArgs args)
    {
      short newValue;
      if (args.TryConvertToValue(out newValue))
      {
        // Because && binds tighter than ||, Off is always accepted, while On needs positive flow
        // and the pump On. Any other value falls through to the audit message.
        if ((m_PumpFlow.FlowRate > 0)
           && (m_PumpFlow.PumpMode == PumpMode.On)
           && (newValue == (Int16)CommonConstants.On) || (newValue == (Int16)CommonConstants.Off))
        {
          DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.Mode], args);
          return;
        }
        m_Device.AuditMessage(AuditLevel.Qualification, Message.CRTCModeCannotBeTurnedOnIfZeroFlowRateOrPumpOffOrPriming);
      }
    }

    /// <summary>
    /// Starts a fresh record and re-arms the one-shot message. Outside a semantic check, it seeds
    /// the expected purifier mode from the current property value, so sync still sees the purifier
    /// state when the program sets only the operating mode.
    /// </summary>
    private void OnPreflightBegin(PreflightEventArgs args)
    {
      m_DoFlowRequiredMessage = true;
      PreflightData = new Preflight();

      PreflightData.m_EluentPurifierMode = args.RunContext.IsSemanticCheck ? null : EluentPurifierModeProperty.Value;
    }

    /// <summary>
    /// Records that the program sets the purifier and the value it will have. A request to turn it
    /// on while preflight sees the pump not on produces one audit message.
    /// </summary>
    private void OnPreflightEluentPurifierModeSetProperty(SetPropertyEventArgs args)
    {
      PreflightData.HasCommand = true;

      short newValue;
      if (args.TryConvertToValue(out newValue))
      {
        PreflightData.m_EluentPurifierMode = newValue;

        // When changing the CRTC power to on
        // no command required ddk gets set automatically
        // User message Flow required to overcome this firmware limitation (in previous versions it resulted in auto aborting of sequence)
        if (m_DoFlowRequiredMessage && (newValue == 1) && !DriverHelper.PreflightPumpOn(args.RunContext))
        {
          m_Device.AuditMessage(AuditLevel.Qualification, Message.CRTCModeCannotBeTurnedOnIfZeroFlowRateOrPumpOffOrPriming);
          m_DoFlowRequiredMessage = false;
        }
      }
    }

    /// <summary>
    /// Only marks that the program touches the CRTC.
    /// </summary>
    private void OnPreflightOperatingModeSetProperty(SetPropertyEventArgs args)
    {
      PreflightData.HasCommand = true;
    }

    /// <summary>
    /// For non-manual runs, warns once that flow is required when the program touches the CRTC, the
    /// purifier will be on, and preflight sees the pump not on.
    /// </summary>
    private void OnPreflightSync(PreflightEventArgs args)
    {
      if (PreflightData.HasCommand
          && m_DoFlowRequiredMessage
          && !args.RunContext.IsManual
          && PreflightData.m_EluentPurifierMode.HasValue
          && (PreflightData.m_EluentPurifierMode.Value == 1)
          && !DriverHelper.PreflightPumpOn(args.RunContext))
      {
        m_Device.AuditMessage(AuditLevel.Qualification, Message.CRTCFlowRequired);
        m_DoFlowRequiredMessage = false;
      }
    }

    private void OnPreflightEnd(PreflightEventArgs args)
    {
      // A program that sets CRTC properties while no option is reported installed gets a
      // disconnected warning.
      if (PreflightData.HasCommand && (OptionInstalled == 0))
      {
        m_Device.AuditMessage(AuditLevel.Warning, Message.CrtcDisconnected);
      }
    }

    // This method is used to add the status commands after 'ReadyForCommands' is true
    protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
    {
      // Order of the list: operating mode, both setpoints, product data, block data, then the
      // attribute-driven status commands.
      var result = new List<IFirmwareCommand>();

      // A null reply leaves Mode untouched; otherwise the status mode and the derived operating
      // mode are both updated.
      result.Add(new FirmwareCommand(
                      m_CommandDictionary[CommandKey.OperatingMode].CommandInfos.Getter(),
                      (x) =>
                      {
                        if (x != null)
                        {
                          short res;
                          ByteConverterHelper.TryConvertToValue(x, out res);
                          Mode = res;
                        }
                      }));
      // Setpoint replies are stored against the current status Mode.
      result.Add(new FirmwareCommand(m_CommandDictionary[CommandKey.CurrentLimitSetPoint].CommandInfos.Getter(), SetCurrentProperty));
      result.Add(new FirmwareCommand(m_CommandDictionary[CommandKey.VoltageSetPoint].CommandInfos.Getter(), SetVoltageProperty));

      // Product Data commands
      for (var i = 0; i < ProductDataHelper.ProductDataCount; i++)
      {
        // Pairs EpcProperties[i] with CommandKey ProductId + i; for example, i = 3 gives key 10,
        // EpcSerialNumber.
        var index = i + (int)CommandKey.ProductId;
        result.Add(DriverHelper.CreateUpdateCommand(EpcProperties[i], m_Device, m_CommandDictionary[(CommandKey)index]));
      }

      if (m_CommandDictionary.ContainsKey(CommandKey.ReadOneWireData))
      {
        result.Add(new FirmwareCommand(m_CommandDictionary[CommandKey.ReadOneWireData].CommandInfos.Reader(), UserBlockDataCallback));
      }

      // Only GetStatus attributes whose command equals the first command info of a dictionary
      // entry become commands, so the attribute set that matches this instance's dictionary is
      // used.
      result.AddRange(FirmwareCommand.CreateConditionalStatusCommands(this,
          (getStatus) => m_CommandDictionary.Values.Any(item => getStatus.FirmwareCommandInfo.Equals(item.CommandInfos.First()))));

      return result;
    }

    private void SetVoltageProperty(byte[] x)
    {
      SetVoltageOrCurrentProperty(x, m_VoltageProperties);
    }

    private void SetCurrentProperty(byte[] x)
    {
      SetVoltageOrCurrentProperty(x, m_CurrentProperties);
    }

    /// <summary>
    /// Stores a setpoint reply in the symbol of the current status mode. A mode with no symbol for
    /// this type, such as capillary mode 2 on an analytical-only CRTC, is audited instead.
    /// </summary>
    private void SetVoltageOrCurrentProperty(byte[] x, IDictionary<SubOperatingMode, IDoubleProperty> properties)
    {
      var currentMode = (SubOperatingMode)Mode;
      if (properties.ContainsKey(currentMode))
      {
        properties[currentMode].Update(DriverHelper.ConvertValue<float, float>(x));
      }
      else
      {
        m_Device.AuditMessage(AuditLevel.Qualification, Properties.Resources.SetVoltageCurrentFailed);
      }
    }

    /// <summary>
    /// Null replies are ignored. m_CrtcBlockData exists here because this callback is only
    /// registered when ReadOneWireData is supported.
    /// </summary>
    private void UserBlockDataCallback(byte[] bytes)
    {
      if (bytes != null)
      {
        m_CrtcBlockData.Update(CrtcBlockData.FromBytes(bytes));
      }
    }

    /// <summary>
    /// After the base connect work, walks sub-modes 0 to 5. For each one with a voltage symbol, it
    /// queues a mode switch, sets the local status mode to it, and queues the voltage and
    /// current-limit getters. Finally it queues a switch back to the previous mode.
    /// </summary>
    public override void DoTasksAfterConnect()
    {
      base.DoTasksAfterConnect();

      // Keeps these temporary mode switches from being logged.
      LogModePropertyValue = false;
      //Upload all of the setpoints to the Module
      if ((m_ModeProperty != null)
          && m_CommandDictionary.ContainsKey(CommandKey.OperatingMode)
            && m_CommandDictionary.ContainsKey(CommandKey.VoltageSetPoint)
            && m_CommandDictionary.ContainsKey(CommandKey.CurrentLimitSetPoint))
      {
        // Mode to switch back to afterwards; an unset status counts as 0.
        var oldOpMode = (short)(m_ModeProperty.Value ?? 0);
        // There could be as many as 6 operating modes
        for (short i = 0; i < 6; i++)
        {
          // Only sub-modes created for this CrtcType pass, such as 0, 1, 3 and 4 for analytical,
          // and 2 and 5 for capillary.
          if (m_VoltageProperties.ContainsKey((SubOperatingMode)i)
            && m_VoltageProperties.ContainsKey((SubOperatingMode)i))
          {
            DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.OperatingMode], i);
            Mode = i;
            DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.VoltageSetPoint].CommandInfos.Getter());
            DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.CurrentLimitSetPoint].CommandInfos.Getter());
          }
        }
        DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.OperatingMode], oldOpMode);
      }
    }

    /// <summary>
    /// Values of the user operating mode on an analytical CRTC.
    /// </summary>
    private enum AnalyticalOperatingMode
    {
      RFIC = 0,
      Sample_Preparation,
      Water_Purification
    }

    /// <summary>
    /// Capillary has no sample preparation, so water purification is 1 here rather than 2.
    /// </summary>
    private enum CapillaryOperatingMode
    {
      RFIC = 0,
      Water_Purification
    }

    /// <summary>
    /// Status sub-modes, sent as the argument of the operating mode command; TotalModes sizes the
    /// emulator arrays.
    /// </summary>
    private enum SubOperatingMode
    {
      RFIC_StandardBore = 0,
      RFIC_MicroBore,
      RFIC_Capillary,
      Sample_Preparation,
      Water_Purification_Analytical,
      Water_Purification_Capillary,
      TotalModes
    }

    /// <summary>
    /// The bit that flags fresh one-wire data for this connector.
    /// </summary>
    private OneWireDataReadyFlag DataReadyFlag
    {
      get
      {
        return (Connector == Connector.B ? OneWireDataReadyFlag.Crtc1Ready : OneWireDataReadyFlag.Crtc2Ready);
      }
    }
    internal bool IsOneWireDataReady(OneWireDataReadyFlag flags)
    {
      return ((DataReadyFlag & flags) != 0);
    }

    /// <summary>
    /// Queues a one-wire read only when this connector's bit goes from clear in the old flags to
    /// set in the new flags. A bit that stays set does not trigger another read.
    /// </summary>
    public void GetUserBlockData(OneWireDataReadyFlag oldFlags, OneWireDataReadyFlag newFlags)
    {
      if (m_CommandDictionary.ContainsKey(CommandKey.ReadOneWireData)
        && (!IsOneWireDataReady(oldFlags)) && IsOneWireDataReady(newFlags))
      {
        DriverHelper.AddCommand(Communication, m_CommandDictionary[CommandKey.ReadOneWireData].CommandInfos.Reader());
      }
    }
  }
}
