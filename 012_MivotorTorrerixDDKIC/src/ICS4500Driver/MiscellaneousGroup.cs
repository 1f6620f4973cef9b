/*
 * Exposes the instrument's miscellaneous status values as device properties: leak status and leak
 * abort, the CRD, RFID and eluent degas options, the eluent bottle level, and two door switch
 * sensors. The constructor creates every property, sets its audit level and initial value, and
 * adds the group to the shared symbol group list. Each property is also registered with
 * EmulatorHelper against a handler in the nested emulator, so that a matching command receives a
 * built response instead of going to hardware. Only leak abort and eluent bottle level can be
 * written; their set requests are routed through OnSetProperty to the base class.
 */
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;
using DriverHelper = Mivotor.Torrerix.DDK.IC.Common.DriverHelper;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
  internal class MiscellaneousGroup : ConnectableSymbolGroup
  {
    /// <summary>
    /// Dry (0) and Leak (1) match the 0 and 1 values of the boolean leak property. Their names are
    /// passed in that order as the property's two labels.
    /// </summary>
    private enum LeakStatus
    {
      Dry = 0,
      Leak = 1
    };
    /// <summary>
    /// These strings are the device-facing names of the two door properties and of the leak status
    /// property.
    /// </summary>
    private static readonly string s_ColumnCompartmentDoor = "ColumnCompartment";
    private static readonly string s_DetectorCompartmentDoor = "DetectorCompartment";
    private static readonly string s_LeakStatus = "LeakStatus";
    private readonly IDDK m_Ddk;
    private readonly IDevice m_OwnerDevice;

    /// <summary>
    /// The GetStatus and SetStatus attributes tie each property to a command id, a symbol name and
    /// the wire type. Only properties that carry SetStatus also subscribe to OnSetProperty in
    /// CreateProperties.
    /// </summary>
    [GetStatus(Commands.s_LeakStatusId, "SYS leak", typeof(short))]
    public IIntProperty LeakStatusProperty { get; private set; }

    [SetStatus(Commands.s_LeakAbortId, "SYS leak abort", typeof(short))]
    [GetStatus(Commands.s_LeakAbortId, "SYS leak abort", typeof(short))]
    public IIntProperty LeakAbortProperty { get; private set; }

    [GetStatus(Commands.s_CrdOptionId, "SYS CRD option", typeof(short))]
    public IIntProperty CrdOptionProperty { get; private set; }

    [GetStatus(Commands.s_RfOptionId, "Rfid option", typeof(short))]
    public IIntProperty RfidOptionProperty { get; private set; }

    [GetStatus(Commands.s_EluentBottleLevelId, "SYS eluent bottle level", typeof(float))]
    [SetStatus(Commands.s_EluentBottleLevelId, "SYS eluent bottle level", typeof(float))]
    private IDoubleProperty EluentBottleLevelProperty { get; set; }

    [GetStatus(Commands.s_EgDegasOptionId, "SYS EG degas option", typeof(short))]
    private IIntProperty EluentDegasOptionProperty { get; set; }

    [GetStatus(Commands.s_ColumnCompartmentDoorId, "CH door switch sensor", typeof(short))]
    private IIntProperty ColumnCompartmentDoorProperty { get; set; }

    [GetStatus(Commands.s_DetectorCompartmentDoorId, "Detector compartment door switch sensor", typeof(short))]
    private IIntProperty DetectorCompartmentDoorProperty { get; set; }

    /// <summary>
    /// One emulator instance holds the simulated values for every handler registered in
    /// CreateProperties.
    /// </summary>
    private readonly MiscelaneousGroupEmulator m_MiscelaneousGroupEmulator = new MiscelaneousGroupEmulator();

    /// <summary>
    /// CommunicationProvider must be assigned before CreateProperties runs, and the group joins
    /// symbolGroups only after all of its properties exist.
    /// </summary>
    public MiscellaneousGroup(IDDK ddk,
                              ICommunicationProvider communicationProvider,
                              IDevice ownerDevice,
                              IList<ISymbolGroup> symbolGroups)
    {
      m_Ddk = ddk;
      m_OwnerDevice = ownerDevice;
      CommunicationProvider = communicationProvider;
      CreateProperties();
      symbolGroups.Add(this);
    }

    private void CreateProperties()
    {
      // The leak status is recorded in the audit trail only as status, not as changes.
      LeakStatusProperty = m_OwnerDevice.CreateBooleanProperty(s_LeakStatus, HelpId.LeakStatus,
                                                               LeakStatus.Dry.ToString(),
                                                               LeakStatus.Leak.ToString());
      LeakStatusProperty.AuditLevel = AuditLevel.StatusOnlyInAuditTrail;
      LeakStatusProperty.Update(StatusOffset.Idle);
      // For a read-only property, only the command's getter is registered, paired with a single
      // emulator get handler.
      EmulatorHelper.Add(Commands.s_Dictionary[CommandId.LeakStatus].Getter(),
                         m_MiscelaneousGroupEmulator.GetLeakStatus);

      LeakAbortProperty = m_OwnerDevice.CreateBooleanProperty(Definitions.LeakAbort, HelpId.LeakAbort,
                                                              Definitions.NoYes[0], Definitions.NoYes[1]);
      LeakAbortProperty.AuditLevel = AuditLevel.ChangesOnlyInAuditTrail;
      LeakAbortProperty.Update(StatusOffset.Idle);
      // Subscribing here is what forwards a user's write of leak abort to the command layer.
      LeakAbortProperty.OnSetProperty += OnSetProperty;
      // For a writable property, the whole command entry is registered with both a get handler and
      // a set handler.
      EmulatorHelper.Add(Commands.s_Dictionary[CommandId.LeakAbort],
                         m_MiscelaneousGroupEmulator.GetLeakAbort,
                         m_MiscelaneousGroupEmulator.SetLeakAbort);

      CrdOptionProperty = DriverHelper.CreateHardwarePresenceProperty(m_OwnerDevice, Definitions.CRDOption);
      CrdOptionProperty.Update(StatusOffset.Idle);
      EmulatorHelper.Add(Commands.s_Dictionary[CommandId.CrdOption].Getter(),
                         m_MiscelaneousGroupEmulator.GetCrdOption);

      RfidOptionProperty = DriverHelper.CreateHardwarePresenceProperty(m_OwnerDevice, Definitions.RfidOption);
      RfidOptionProperty.Update(StatusOffset.Idle);
      EmulatorHelper.Add(Commands.s_Dictionary[CommandId.RfOption].Getter(),
                         m_MiscelaneousGroupEmulator.GetRfOption);

      // The bottle level uses a double type ranging from 0.0 to 4.0, with its unit set to liters.
      ITypeDouble type = m_Ddk.CreateDouble(0.0, 4.0, 2);
      type.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnit_Liter);

      EluentBottleLevelProperty = m_OwnerDevice.CreateProperty(Definitions.EluentBottleLevel,
                                                               HelpId.EluentBottleLevel, type);
      EluentBottleLevelProperty.AuditLevel = AuditLevel.StatusOnlyInAuditTrail;
      EluentBottleLevelProperty.Update(0.0);
      EluentBottleLevelProperty.OnSetProperty += OnSetProperty;
      EmulatorHelper.Add(Commands.s_Dictionary[CommandId.EluentBottleLevel],
                         m_MiscelaneousGroupEmulator.GetEluentBottleLevelValue,
                         m_MiscelaneousGroupEmulator.SetEluentBottleLevelValue);

      EluentDegasOptionProperty = DriverHelper.CreateHardwarePresenceProperty(m_OwnerDevice,
                                                                              Definitions.EluentDegasserOption,
                                                                              HelpId.DegasOption);
      // Unlike the option properties created before it, the degas option starts at
      // StatusOffset.Ok. This matches the emulator's starting value for the degas option.
      EluentDegasOptionProperty.Update(StatusOffset.Ok);
      EmulatorHelper.Add(Commands.s_Dictionary[CommandId.EgDegasOption].Getter(),
                         m_MiscelaneousGroupEmulator.GetEluentDegasOption);

      // Both door sensors are built by the same helper; they differ only in their name and
      // firmware getter command.
      ColumnCompartmentDoorProperty = CreateDoorSwitchSensorProperty(m_OwnerDevice, s_ColumnCompartmentDoor,
                                                                     Commands.s_Dictionary[CommandId.ColumnTcDoorSwitchSensor].Getter());

      DetectorCompartmentDoorProperty = CreateDoorSwitchSensorProperty(m_OwnerDevice, s_DetectorCompartmentDoor,
                                                                       Commands.s_Dictionary[CommandId.CompartmentTcDoorSwitchSensor].Getter());
    }

    /// <summary>
    /// The helper creates a boolean property labeled Closed for 0 and Open for 1, starts it at
    /// Idle, and registers the getter with the shared door emulator handler.
    /// </summary>
    private IIntProperty CreateDoorSwitchSensorProperty(IDevice device, string name, IFirmwareCommandInfo getter)
    {
      IIntProperty doorswitchSensor = device.CreateBooleanProperty(name, HelpId.DoorSwitchSensor,
                                                                   CommonStringId.Closed.ToString(),
                                                                   CommonStringId.Open.ToString());
      doorswitchSensor.AuditLevel = AuditLevel.StatusOnlyInAuditTrail;
      doorswitchSensor.Update(StatusOffset.Idle);
      EmulatorHelper.Add(getter,
                         m_MiscelaneousGroupEmulator.GetDoorSwitchSensor);
      return doorswitchSensor;
    }

    /// <summary>
    /// Both writable properties share this single handler, which defers to the base class's
    /// SetStatus attribute processing.
    /// </summary>
    private void OnSetProperty(SetPropertyEventArgs args)
    {
      OnSetPropertyViaSetStatusAttribute(args);
    }

    /// <summary>
    /// Each handler takes the raw request bytes and returns a response built from one field. Get
    /// handlers pass the current value, and set handlers pass the field by ref so the request can
    /// overwrite it.
    /// </summary>
    private class MiscelaneousGroupEmulator
    {
      private short m_LeakStatus;
      private short m_LeakAbort;
      /// <summary>
      /// The CRD and degas options start at StatusOffset.Ok, while every other field starts at
      /// zero.
      /// </summary>
      private short m_CRDOption = (short)StatusOffset.Ok;
      private short m_RfOption;
      private float m_EluentBottleLevel;
      private short m_EluentDegasOption = (short)StatusOffset.Ok;
      /// <summary>
      /// Both door sensors read this one field, so in emulation the two doors always report the
      /// same state. No handler writes this field, so it stays zero.
      /// </summary>
      private short m_DoorSwitchSensor;

      public byte[] GetLeakStatus(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse<short>(data, m_LeakStatus);
      }

      public byte[] GetLeakAbort(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse<short>(data, m_LeakAbort);
      }

      public byte[] SetLeakAbort(byte[] data)
      {
        // SetLeakAbort and SetEluentBottleLevelValue are the only emulator methods that write a
        // field. Every other emulated value keeps its starting value.
        return CommunicationHelper.DefaultSetResponse<short>(data, ref m_LeakAbort);
      }

      public byte[] GetCrdOption(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse<short>(data, m_CRDOption);
      }

      public byte[] GetRfOption(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse<short>(data, m_RfOption);
      }

      public byte[] GetEluentBottleLevelValue(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse<float>(data, m_EluentBottleLevel);
      }

      public byte[] SetEluentBottleLevelValue(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse<float>(data, ref m_EluentBottleLevel);
      }

      public byte[] GetEluentDegasOption(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse<short>(data, m_EluentDegasOption);
      }

      public byte[] GetDoorSwitchSensor(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse<short>(data, m_DoorSwitchSensor);
      }
    }
  }
}
