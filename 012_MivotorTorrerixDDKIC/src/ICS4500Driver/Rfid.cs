/*
 * Exposes the RFID reader of an ICS4500 device as driver commands and properties, and binds the
 * product data of ten tag slots to a fixed set of consumables. CreateCommands and CreateProperties
 * build the user-facing objects. Each feature appears only if its CommandKey is in the command
 * dictionary. CreateStatusCommands then returns the firmware polls, whose completion callbacks
 * push freshly read values into those properties and consumables. When a rescan, user data scan or
 * ready poll reports Ready, UpdateConsumables rebinds each slot to a consumable by product type
 * digit and serial number. The nested Emulator answers the same command ids with canned data.
 */
namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    using Symbols;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using Mivotor.Torrerix.DDK.IC.Common;
    using Mivotor.Torrerix.DDK.IC.CommonV2;
    using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
    using Mivotor.Torrerix.DDK.IC.ICS4500Driver.SubDevices;
    using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
    using System.IO;
    using System.Globalization;
    using DriverHelper = Mivotor.Torrerix.DDK.IC.CommonV2.DriverHelper;

    /// <summary>
    /// RFID class implementation
    /// </summary>
    internal class Rfid
    {
        #region Constructor

        /// <summary>
        /// Stores the collaborators and gives the emulator the same command dictionary, so driver
        /// and emulator resolve command ids from one table. The emulator exists before this body
        /// runs because it is created by a field initializer.
        /// </summary>
        public Rfid(IDDK ddk, ICommunicationProvider communicationProvider, IDevice device, EmulatorHelper emulatorHelper,
            IDictionary<int, CommandData> commandDictionary, Action<bool> updateApproval, Action<CommandEventArgs> saveUserDataPreflightCheck)
        {
            m_Ddk = ddk;
            CommunicationProvider = communicationProvider;
            m_Device = device;
            EmulatorHelper = emulatorHelper;
            m_CommandDictionary = commandDictionary;
            m_Emulator.CommandsData = commandDictionary;
            m_UpdateApproval = updateApproval;
            m_SaveUserDataPreflightCheck = saveUserDataPreflightCheck;

            // Registers byte converters for the five user data block layouts on
            // ByteConverterHelper. Any block packet encoded or decoded afterwards, by the driver
            // or by the emulator, goes through these ToBytes and FromBytes pairs.
            ByteConverterHelper.SetCustomConverter<SeparatorBlockData>(SeparatorBlockData.ToBytes, SeparatorBlockData.FromBytes);
            ByteConverterHelper.SetCustomConverter<GuardBlockData>(GuardBlockData.ToBytes, GuardBlockData.FromBytes);
            ByteConverterHelper.SetCustomConverter<ConcentratorBlockData>(ConcentratorBlockData.ToBytes, ConcentratorBlockData.FromBytes);
            ByteConverterHelper.SetCustomConverter<TrapBlockData>(TrapBlockData.ToBytes, TrapBlockData.FromBytes);
            ByteConverterHelper.SetCustomConverter<CrdCrsBlockData>(CrdCrsBlockData.ToBytes, CrdCrsBlockData.FromBytes);

            // The broadcast subscription drives the injection volume refresh: flow rate changes
            // and stream connects end in a VolumeOfInjection write, via Broadcast and
            // InjectVolumeCallback.
            device.OnBroadcast += Broadcast;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Number of tag slots. It sizes m_UserDataBuffers and the emulator arrays, bounds every
        /// per-slot loop, and spaces the real-time blocks in CommandKey. Changing it therefore
        /// moves every CommandKey value from RealTimeUserDataVolumeOfInjections onward.
        /// </summary>
        private const int s_MaximumNumberOfCartridge = 10;

        /// <summary>
        /// The Rescan command and the RescanStatus property share this audit level; the negative
        /// number is cast unchecked into the AuditLevel enum.
        /// </summary>
        private const AuditLevel s_RescanAuditLevel = unchecked((AuditLevel)(-16));

        private static readonly string s_ForceLocalUpdate = "RfidForceLocalUpdate";

        private static readonly string s_Assigned = "Assigned";
        /// <summary>
        /// Prefix for every per-slot command and property name. Slot index i gets the suffix (i +
        /// 1) formatted with "D2", so slot 0 ends in 01 and slot 9 ends in 10.
        /// </summary>
        private static readonly string s_RfidPrefix = "Rfid";

        private static readonly string s_Rescan = "Rescan";
        private static readonly string s_RescanStatus = "RescanStatus";

        private static readonly string s_ScanUserData = "RfidScanUserData";
        private static readonly string s_ScanUserDataStatus = "RfidScanUserDataStatus";
        private static readonly string s_Ready = "RfidReady";

        /// <summary>
        /// Value written by both the Rescan and the ScanUserData setters to start a scan.
        /// </summary>
        private static readonly short s_RescanParameter = 1;

        private static readonly string s_VolumeOfInjection = "VolumeOfInjection";
        /// <summary>
        /// Limits of the VolumeOfInjection double property, which is shown in millilitres with
        /// three decimal places.
        /// </summary>
        private static readonly double s_VolumeOfInjectionMax = 16000.999;
        private static readonly double s_VolumeOfInjectionMin = 0.0;
        private static readonly int s_VolumeOfInjectionPrecision = 3;
        private static readonly string s_MemoryAccess = "RfidMemoryAccess";

        private static readonly string s_SaveUserData = "RfidSaveUserData";

        private static readonly string s_TagDataStale = "RfidTagDataStale";

        private static readonly string s_RfidRegion = "RfidRegion";

        private static readonly string s_RfidApprove = "RfidApprove";

        private readonly IDDK m_Ddk;
        private readonly IDevice m_Device;
        private readonly IDictionary<int, CommandData> m_CommandDictionary;
        /// <summary>
        /// Called by UpdateApproval with true only when the polled approve value equals
        /// FalseTrueState.True. It may be null, and then approval is never forwarded.
        /// </summary>
        private readonly Action<bool> m_UpdateApproval;
        /// <summary>
        /// Receives the preflight event arguments of the SaveUserData command unchanged.
        /// </summary>
        private readonly Action<CommandEventArgs> m_SaveUserDataPreflightCheck;

        /// <summary>
        /// Pairs the two consumables of one product type with the method that loads tag data into
        /// them. UpdateConsumables calls Update with the chosen consumable, that slot's product
        /// data properties and the slot index.
        /// </summary>
        private class Updater
        {
            public Updater(Action<RfidConsumable, IProperty[], int> update, params RfidConsumable[] consumables)
            {
                this.Update = update;
                RfidConsumable = consumables;
            }

            public readonly Action<RfidConsumable, IProperty[], int> Update;
            public IEnumerable<RfidConsumable> RfidConsumable
            {
                get;
                private set;
            }
        }
        private IIntProperty RescanProperty { get; set; }
        private IIntProperty ScanUserDataStatusProperty { get; set; }

        private IDoubleProperty InjectVolumeProperty { get; set; }
        private IIntProperty RfidReadyProperty { get; set; }

        private IIntProperty RfidRegionProperty { get; set; }

        private IIntProperty RfidApproveProperty { get; set; }
        private IIntProperty TagDataStaleProperty { get; set; }

        private IIntProperty MemoryAccessProperty { get; set; }

        /// <summary>
        /// Product data properties per slot 0 to 9, in ProductDataInfo order. UpdateConsumables
        /// reads the Type and SerialNumber entries by casting the enum to an array index.
        /// </summary>
        private readonly IDictionary<int, IProperty[]> m_RfidProperties = new Dictionary<int, IProperty[]>();
        /// <summary>
        /// Per-slot assignment state properties. In the second pass of UpdateConsumables they
        /// decide whether a tag with an unknown serial number may take over a free consumable.
        /// </summary>
        private readonly IDictionary<int, IIntProperty> m_RfidAssignedProperties = new Dictionary<int, IIntProperty>();
        /// <summary>
        /// Per-slot real-time values. Each is polled from its own block of ten consecutive command
        /// keys and pushed into the bound consumable by the matching UpdateConsumable callback.
        /// </summary>
        private readonly IDictionary<int, IIntProperty> m_RfidTotalInjections = new Dictionary<int, IIntProperty>();
        private readonly IDictionary<int, IIntProperty> m_RfidMaxFlowRateSeen = new Dictionary<int, IIntProperty>();
        private readonly IDictionary<int, IIntProperty> m_RfidMaxPressureSeen = new Dictionary<int, IIntProperty>();
        private readonly IDictionary<int, IIntProperty> m_RfidMaxTemperatureSeen = new Dictionary<int, IIntProperty>();
        private readonly IDictionary<int, IIntProperty> m_RfidVolumeOfInjections = new Dictionary<int, IIntProperty>();

        private readonly Emulator m_Emulator = new Emulator();

        /// <summary>
        /// Raw RAM user data per slot. The RamUserData poll callbacks write it and Update passes it
        /// to RfidConsumable.Update. An entry stays null until that slot's first read completes.
        /// </summary>
        private readonly byte[][] m_UserDataBuffers = new byte[s_MaximumNumberOfCartridge][];

        /// <summary>
        /// Keyed by the integer value of RfidConsumable.ConsumableType. UpdateConsumables indexes
        /// it with the digit parsed from a tag's product type.
        /// </summary>
        private readonly IDictionary<int, Updater> m_ProductTypeDictionary = new Dictionary<int, Updater>();

        /// <summary>
        /// Timer that ends a simulated scan; only the SIMULATE_SCANS methods start, stop or
        /// subscribe to it.
        /// </summary>
        internal System.Timers.Timer m_SimulateScanTimer = new System.Timers.Timer();

        private ICommand RescanCommand { get; set; }
        private IDictionary<int, IProperty[]> RfidProperties { get { return m_RfidProperties; } }
        private EmulatorHelper EmulatorHelper { get; set; }
        public ICommunicationProvider CommunicationProvider { get; set; }
        /// <summary>
        /// Reads through the provider on every access, so each queued command uses the channel the
        /// provider holds at that moment.
        /// </summary>
        public ICommunication Communication { get { return this.CommunicationProvider.Communication; } }

        #endregion

        #region Methods

        /// <summary>
        /// Creates one device command per supported feature and wires its handler to queue a
        /// firmware setter packet. It also registers the emulator's setter for the same command id.
        /// Force local update is created without a key check. Assign and delete commands are
        /// created per slot and carry the zero-based slot index in CustomData, which Assign and
        /// Delete add to Assigned1 to find the setter.
        /// </summary>
        internal void CreateCommands()
        {
            // Rescan
            if (m_CommandDictionary.ContainsKey((int)CommandKey.Rescan))
            {
                RescanCommand = m_Device.CreateCommand(s_Rescan, HelpId.RfidRescan);
                RescanCommand.AuditLevel = s_RescanAuditLevel;
                RescanCommand.OnCommand += this.Rescan;
                // Lets the emulator answer a Rescan write with a complete set of simulated tag
                // packets; see Emulator.SetRescan.
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.Rescan].Setter(), m_Emulator.SetRescan);
            }

            // Scan user data
            if (m_CommandDictionary.ContainsKey((int)CommandKey.ScanUserData))
            {
                var scanUserData = m_Device.CreateCommand(s_ScanUserData, HelpId.RfidScanUserData);
                scanUserData.AuditLevel = ProductDataHelper.DefaultAuditLevel;
                scanUserData.OnCommand += this.ScanUserData;
            }

            // Save user data
            if (m_CommandDictionary.ContainsKey((int)CommandKey.SaveUserData))
            {
                var saveUserData = m_Device.CreateCommand(s_SaveUserData, HelpId.RfidSaveUserData);
                saveUserData.AuditLevel = CommonConstants.runAuditTrailLevel;
                // The handler ignores its arguments; every save request writes 1, the value of
                // SaveUserData.Save.
                saveUserData.OnCommand += args =>
                {
                    SendSaveUserDataCommand();
                };

                // Preflight checking is handed to the callback supplied at construction, together
                // with the same event arguments.
                saveUserData.OnPreflightCommand += args =>
                {
                    m_SaveUserDataPreflightCheck(args);

                };

                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.SaveUserData].Setter(), m_Emulator.SetSaveUserData);
            }

            // Memory access command - enable
            if (m_CommandDictionary.ContainsKey((int)CommandKey.MemoryAccessEnable))
            {
                var rFidAountableAccessState = MemoryAccessState.Enable;
                // The command name is the prefix plus the enum member name, giving
                // RfidMemoryAccessEnable. The disable command below gets RfidMemoryAccessDisable
                // the same way.
                var memoryAccessEnable = m_Device.CreateCommand(s_MemoryAccess + Enum.GetName(typeof(MemoryAccessState), rFidAountableAccessState), HelpId.RfidMemoryAccessEnable);
                memoryAccessEnable.AuditLevel = CommonConstants.RfidAuditLevel;
                memoryAccessEnable.OnCommand += args =>
                {
                    // Passes 1 for enable; SendMemoryAccessCommand turns that into the firmware
                    // value 0. The disable command below passes 0, which becomes 1.
                    SendMemoryAccessCommand(1);
                };
                memoryAccessEnable.OnPreflightCommand += PreflightCommandMemoryAccessEnable;

                var rFidMemoryAccessState = MemoryAccessState.Disable;
                var memoryAccessDisable = m_Device.CreateCommand(s_MemoryAccess + Enum.GetName(typeof(MemoryAccessState), rFidMemoryAccessState), HelpId.RfidMemoryAccessDisable);
                memoryAccessDisable.AuditLevel = CommonConstants.RfidAuditLevel;
                memoryAccessDisable.OnCommand += args =>
                {
                    SendMemoryAccessCommand(0);
                };
                memoryAccessDisable.OnPreflightCommand += PreflightCommandMemoryAccessDisable;
            }

            // Force local update
            var forceLocalUpdate = m_Device.CreateCommand(s_ForceLocalUpdate, HelpId.ForceLocalUpdate);
            forceLocalUpdate.AuditLevel = CommonConstants.RfidAuditLevel;
            // Only rebinds tags to consumables from values already held in properties, so it needs
            // no firmware command id.
            forceLocalUpdate.OnCommand += ForceLocalUpdate;

            // RFID assigned commands
            for (var i = 0; i < s_MaximumNumberOfCartridge; ++i)
            {
                // A slot gets both commands only if its Assigned key is present. For example, i =
                // 3 checks key 62 + 3 = 65 (Assigned4) and names the commands with the suffix 04.
                if (m_CommandDictionary.ContainsKey((int)CommandKey.Assigned1 + i))
                {
                    // assign
                    var assign = m_Device.CreateCommand(s_RfidPrefix + RfidConsumable.Assign + (i + 1).ToString("D2"), HelpId.AssignRfidDevice);
                    assign.AuditLevel = CommonConstants.RfidAuditLevel;
                    assign.CustomData = i;
                    assign.OnCommand += Assign;

                    // delete 
                    var delete = m_Device.CreateCommand(s_RfidPrefix + RfidConsumable.Delete + (i + 1).ToString("D2"), HelpId.DeleteRfidDevice);
                    delete.AuditLevel = CommonConstants.RfidAuditLevel;
                    delete.CustomData = i;
                    delete.OnCommand += Delete;
                    EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.Assigned1 + i].Setter(), m_Emulator.SetRfidAssigned);
                }
            }
        }

        /// <summary>
        /// Creates the per-slot properties first, then two consumables per product type, then the
        /// optional single properties, and registers the emulator handlers for each command id. The
        /// unit arguments are only forwarded to the consumables. The per-slot registrations index
        /// the dictionary without a ContainsKey check, so the RamUserData, Assigned and all
        /// real-time keys for all ten slots must exist. Call this before CreateStatusCommands,
        /// which polls the properties made here.
        /// </summary>
        internal void CreateProperties(PressureUnitType pumpPressureUnits, FlowrateUnitType flowRateUnitType)
        {
            // creat the RFID tag products
            for (int i = 0; i < s_MaximumNumberOfCartridge; ++i)
            {
                // create for each RFID tag the needed product data properties
                RfidProperties[i] = ProductDataHelper.CreateProductDataProperties(m_Ddk, m_Device, m_CommandDictionary, i * ProductDataHelper.ProductDataCount,
                                                                        s_RfidPrefix, (i + 1).ToString("D2"), EmulatorHelper, CommonConstants.RfidAuditLevel,
                                                                          new List<Func<byte[], byte[]>>
                                                                          {
                                                                            m_Emulator.GetRfidPid,
                                                                            m_Emulator.GetRfidType,
                                                                            m_Emulator.GetRfidDate,
                                                                            m_Emulator.GetRfidSerNo,
                                                                            m_Emulator.GetRfidLotNo,
                                                                          });
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.RamUserData1 + i].Getter(), m_Emulator.GetRfidUserData);

                // Non user data Properties (per product data tag)
                m_RfidAssignedProperties[i] = Common.DriverHelper.CreateNamedValueIntProperty(m_Ddk, m_Device, s_RfidPrefix + s_Assigned + (i + 1).ToString("D2"), HelpId.AssignmentStatus, typeof(RfidConsumable.AssignmentState));
                m_RfidAssignedProperties[i].AuditLevel = CommonConstants.RfidAuditLevel;
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.Assigned1 + i].Getter(), m_Emulator.GetRfidAssigned);

                // One int type, ranging from 0 to int.MaxValue, is shared by the five real-time
                // properties of this slot.
                var realTimeDatatypeInfo = m_Ddk.CreateInt(0, int.MaxValue);

                // m_RfidTotalInjections
                m_RfidTotalInjections[i] = m_Device.CreateProperty(s_RfidPrefix + RfidConsumable.TotalInjectionsName + (i + 1).ToString("D2"), HelpId.RealTimeTotalInjections,
                                              realTimeDatatypeInfo);
                m_RfidTotalInjections[i].AuditLevel = CommonConstants.RfidAuditLevel;
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.RealTimeUserDataTotalInjections + i].Getter(), m_Emulator.GetRfidTotalInjections);

                // m_RfidMaxFlowRateSeen
                m_RfidMaxFlowRateSeen[i] = m_Device.CreateProperty(s_RfidPrefix + RfidConsumable.MaxFlowRateSeenName + (i + 1).ToString("D2"), HelpId.RealTimeMaximumFlowRateSeen,
                                              realTimeDatatypeInfo);
                m_RfidMaxFlowRateSeen[i].AuditLevel = CommonConstants.RfidAuditLevel;
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.RealTimeUserDataMaxFlowRateSeen + i].Getter(), m_Emulator.GetRfidMaxFlowRateSeen);

                // m_RfidMaxPressureSeen
                m_RfidMaxPressureSeen[i] = m_Device.CreateProperty(s_RfidPrefix + RfidConsumable.MaxPressureSeenName + (i + 1).ToString("D2"), HelpId.RealTimeMaximumPressureSeen,
                                              realTimeDatatypeInfo);
                m_RfidMaxPressureSeen[i].AuditLevel = CommonConstants.RfidAuditLevel;
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.RealTimeUserDataMaxPressureSeen + i].Getter(), m_Emulator.GetRfidMaxPressureSeen);

                // m_RfidMaxTemperatureSeen
                m_RfidMaxTemperatureSeen[i] = m_Device.CreateProperty(s_RfidPrefix + RfidConsumable.MaxTemperatureSeenName + (i + 1).ToString("D2"), HelpId.RealTimeMaximumTemperatureSeen,
                                              realTimeDatatypeInfo);
                m_RfidMaxTemperatureSeen[i].AuditLevel = CommonConstants.RfidAuditLevel;
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.RealTimeUserDataMaxTemperatureSeen + i].Getter(), m_Emulator.GetRfidMaxTemperatureSeen);

                // m_RfidVolumeOfInjections
                m_RfidVolumeOfInjections[i] = m_Device.CreateProperty(s_RfidPrefix + RfidConsumable.VolumeOfInjectionsName + (i + 1).ToString("D2"), HelpId.RealTimeVolumeOfInjections,
                                              realTimeDatatypeInfo);
                m_RfidVolumeOfInjections[i].AuditLevel = CommonConstants.RfidAuditLevel;
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.RealTimeUserDataVolumeOfInjections + i].Getter(), m_Emulator.GetRfidVolumeOfInjections);
            }

            // Every ConsumableType gets exactly two consumables, named with the type name plus 1
            // or 2, however many tags are present. All of them share this object's Assign and
            // Delete handlers.
            foreach (RfidConsumable.ConsumableType consumableType in Enum.GetValues(typeof(RfidConsumable.ConsumableType)))
            {
                var productType = Enum.GetName(typeof(RfidConsumable.ConsumableType), consumableType);
                // Create for each product type two consumable (ten RFID tags) - create only if the device has RFID tags
                RfidConsumable.RfidConsumableParameters rfidConsumableParameters = new RfidConsumable.RfidConsumableParameters()
                {
                    ConsumableType = consumableType,
                    PumpPressureUnits = pumpPressureUnits,
                    FlowRateUnitType = flowRateUnitType,
                    AssignHandler = this.Assign,
                    DeleteHandler = this.Delete
                };

                // Stored under the enum's integer value. Because UpdateConsumables parses a single
                // character, only types with values 0 to 9 can ever be matched to a tag.
                Updater updater = new Updater(this.Update,
                                              new RfidConsumable(m_Ddk, m_Device, productType + 1, rfidConsumableParameters),
                                              new RfidConsumable(m_Ddk, m_Device, productType + 2, rfidConsumableParameters));

                m_ProductTypeDictionary[(int)consumableType] = updater;
            }

            // Rescan status
            if (m_CommandDictionary.ContainsKey((int)CommandKey.Rescan))
            {
                var typeInfo = Common.DriverHelper.CreateNamedValueIntType(m_Ddk, typeof(RescanState));
                RescanProperty = m_Device.CreateProperty(s_RescanStatus,
                  HelpId.RfidRescanStatus, typeInfo);
                RescanProperty.AuditLevel = s_RescanAuditLevel;
                // Starts at 0, which is RescanState.Ready, rather than unknown; the property is
                // null until its first poll.
                RescanProperty.Update(0);
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.Rescan].CommandInfos.Getter(), m_Emulator.GetRescanStatus);
            }

            // Scan user data status
            if (m_CommandDictionary.ContainsKey((int)CommandKey.ScanUserData))
            {
                // Scan user data status reuses the RescanState names, so ScanInProgress and
                // ScanRequired compare it with Scanning and ScanRequestRejected.
                var typeInfo = Common.DriverHelper.CreateNamedValueIntType(m_Ddk, typeof(RescanState));
                ScanUserDataStatusProperty = m_Device.CreateProperty(s_ScanUserDataStatus,
                  HelpId.RfidScanUserDataStatus, typeInfo);
                ScanUserDataStatusProperty.AuditLevel = ProductDataHelper.DefaultAuditLevel;
                ScanUserDataStatusProperty.Update(0);
                // Both a getter and a setter are registered for the ScanUserData command id, so
                // the emulator also answers the write that starts a scan.
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.ScanUserData].CommandInfos, m_Emulator.GetScanUserDataStatus,
                                        m_Emulator.SetScanUserDataStatus);
            }

            // Inject volume
            if (m_CommandDictionary.ContainsKey((int)CommandKey.InjectVolume))
            {
                var datatypeInfo = m_Ddk.CreateDouble(s_VolumeOfInjectionMin, s_VolumeOfInjectionMax, s_VolumeOfInjectionPrecision);
                datatypeInfo.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.ML);
                InjectVolumeProperty = m_Device.CreateProperty(s_VolumeOfInjection,
                  HelpId.VolumeOfInjection, datatypeInfo);
                InjectVolumeProperty.AuditLevel = CommonConstants.RfidAuditLevel;
                // Null marks the volume as unknown until the first poll or the first
                // broadcast-driven write.
                InjectVolumeProperty.Update(null);
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.InjectVolume].CommandInfos, m_Emulator.GetInjectVolume,
                                        m_Emulator.SetInjectVolume);
            }

            // Ready status
            if (m_CommandDictionary.ContainsKey((int)CommandKey.Ready))
            {
                // Typed from RfidReadyState. GetUserDataStatus, CanStartBatch, ScanInProgress and
                // the disable preflight all branch on this property's value.
                var typeInfo = Common.DriverHelper.CreateNamedValueIntType(m_Ddk, typeof(RfidReadyState));
                RfidReadyProperty = m_Device.CreateProperty(s_Ready,
                  HelpId.RfidReady, typeInfo);
                RfidReadyProperty.AuditLevel = ProductDataHelper.DefaultAuditLevel;
                RfidReadyProperty.Update(null);
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.Ready].CommandInfos.Getter(), m_Emulator.GetReadyStatus);
            }

            // memory access status
            if (m_CommandDictionary.ContainsKey((int)CommandKey.MemoryAccessEnable))
            {
                var typeInfo = Common.DriverHelper.CreateNamedValueIntType(m_Ddk, typeof(MemoryAccessState));
                MemoryAccessProperty = m_Device.CreateProperty(s_MemoryAccess,
                  HelpId.RfidMemoryAccess, typeInfo);
                MemoryAccessProperty.AuditLevel = CommonConstants.RfidAuditLevel;
                MemoryAccessProperty.Update(null);
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.MemoryAccessEnable].CommandInfos,
                         m_Emulator.GetMemoryAccessStatus, m_Emulator.SetMemoryAccessStatus);
            }

            // tag data stale
            if (m_CommandDictionary.ContainsKey((int)CommandKey.TagDataStale))
            {
                // Holds a bit mask in the range of an unsigned 16-bit value; bit n marks slot n's
                // tag data as stale, as read by Update and UpdateConsumablesStale.
                var datatypeInfo = m_Ddk.CreateInt(ushort.MinValue, ushort.MaxValue);
                TagDataStaleProperty = m_Device.CreateProperty(s_TagDataStale,
                  HelpId.RfidTagDataStale, datatypeInfo);
                TagDataStaleProperty.AuditLevel = CommonConstants.RfidAuditLevel;
                TagDataStaleProperty.Update(null);
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.TagDataStale].CommandInfos.Getter(), m_Emulator.GetTagDataStale);
            }

            // rfid region
            if (m_CommandDictionary.ContainsKey((int)CommandKey.Region))
            {
                var rfidRegion = Common.DriverHelper.CreateNamedValueIntType(m_Ddk, typeof(Region));
                RfidRegionProperty = m_Device.CreateProperty(s_RfidRegion,
                 HelpId.RfidRegion, rfidRegion);
                RfidRegionProperty.AuditLevel = CommonConstants.RfidAuditLevel;
                RfidRegionProperty.Update(null);

                // Setting the region queues a short write straight to the firmware through the
                // global Commands table, not through m_CommandDictionary. The shown value changes
                // when the Region poll reads it back.
                RfidRegionProperty.OnSetProperty += args =>
                {
                    DriverHelper.AddCommand<short>(Communication, Commands.s_Dictionary[CommandId.RfidRegion].Setter(), args);
                };

                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.Region].CommandInfos, m_Emulator.GetRegion, m_Emulator.SetRegion);
            }

            // rfid approve
            if (m_CommandDictionary.ContainsKey((int)CommandKey.Approve))
            {
                // Typed from FalseTrueState; GetConsumablesApproved treats the value 1 as
                // approved.
                var rfidApproveTypeInfo = Common.DriverHelper.CreateNamedValueIntType(m_Ddk, typeof(CommonConstants.FalseTrueState));
                RfidApproveProperty = m_Device.CreateProperty(s_RfidApprove,
                    HelpId.RfidApprove, rfidApproveTypeInfo);
                RfidApproveProperty.AuditLevel = CommonConstants.RfidAuditLevel;
                RfidApproveProperty.Update(null);
                EmulatorHelper.Add(m_CommandDictionary[(int)CommandKey.Approve].CommandInfos, m_Emulator.GetApprove, m_Emulator.SetApprove);
            }
        }

        /// <summary>
        /// Update consumables when Rescan command is ready (completed)
        /// </summary>
        /// <param name="command"> Command executed</param>
        private void RescanReadyUpdateConsumables(ushort command)
        {
            //if the finishing command is the get for the Rescan, then update all the RFID tags
            if (command == m_CommandDictionary[(int)CommandKey.Rescan].Getter().CommandId)
            {
                // Every completed Rescan read is written to the audit trail, whether or not it
                // reports Ready.
                LogStateToAuditTrail(RescanProperty);
                if (RescanProperty.Value == (int)RescanState.Ready)
                {
                    // add the new commands to the group list at the end of the Next status command (RescanGet)
                    UpdateConsumables();
                }
            }
        }

        /// <summary>
        /// Completion callback for the ScanUserData poll. The callback receives the id of the
        /// finished command, so it compares that id with the getter id before acting. Every
        /// completed read is logged, but the tag-to-consumable binding is refreshed only when the
        /// scan status reads RescanState.Ready.
        /// </summary>
        private void UserDataReadyUpdateConsumables(ushort command)
        {
            //if the finishing command is the get for the ScanUserData, then update all the RFID tags
            if (command == m_CommandDictionary[(int)CommandKey.ScanUserData].Getter().CommandId)
            {
                LogStateToAuditTrail(ScanUserDataStatusProperty);
                if (ScanUserDataStatusProperty.Value == (int)RescanState.Ready)
                {
                    // add the new commands to the group list at the end of the Next status command (ScanUserDataGet)
                    UpdateConsumables();
                }
            }
        }

        /// <summary>
        /// Update RFID tags when RFID Ready command is ready (completed)
        /// </summary>
        /// <param name="command"> Command executed</param>
        private void ReadyUpdateConsumables(ushort command)
        {
            //if the finishing command is the get for RFIDReady, then update all the RFID tags
            if (command == m_CommandDictionary[(int)CommandKey.Ready].Getter().CommandId)
            {
                // The ready state is logged on every read; only the value Ready (0) triggers
                // rebinding, and UserDataNotScanned (8) does not.
                LogStateToAuditTrail(RfidReadyProperty);
                if (RfidReadyProperty.Value == (int)RfidReadyState.Ready)
                {
                    // add the new commands to the group list at the end of the RfidReadyGet
                    UpdateConsumables();
                }
            }
        }

        /// <summary>
        /// Poll callback for one slot's Assigned read. GetConsumablePerCommand derives the slot
        /// from the command id, and nothing happens if no consumable is bound to that slot. The
        /// returned consumable's SourceIndex already equals the slot, so the fallback to 0 is not
        /// reached here. A null property value is pushed as 0.
        /// </summary>
        private void UpdateConsumableAssignState(ushort command)
        {
            var consumable = GetConsumablePerCommand(command, CommandKey.Assigned1);
            if (consumable != null)
            {
                int sourceIndex = consumable.SourceIndex ?? 0;
                if (m_RfidAssignedProperties.ContainsKey(sourceIndex))
                {
                    int state = m_RfidAssignedProperties[sourceIndex].Value.GetValueOrDefault();
                    consumable.UpdateAssigned(state);
                }
            }
        }

        /// <summary>
        /// Same pattern for total injections; a null reading becomes 0 and is still pushed to the
        /// consumable.
        /// </summary>
        private void UpdateConsumableTotalInjections(ushort command)
        {
            var consumable = GetConsumablePerCommand(command, CommandKey.RealTimeUserDataTotalInjections);
            if (consumable != null)
            {
                int sourceIndex = consumable.SourceIndex ?? 0;
                if (m_RfidTotalInjections.ContainsKey(sourceIndex))
                {
                    int value = m_RfidTotalInjections[sourceIndex].Value.GetValueOrDefault();
                    consumable.UpdateNumberOfInjections(value);
                }
            }
        }

        /// <summary>
        /// Same pattern for injected volume, again pushing 0 when the property holds no value.
        /// </summary>
        private void UpdateConsumableInjectionVolume(ushort command)
        {
            var consumable = GetConsumablePerCommand(command, CommandKey.RealTimeUserDataVolumeOfInjections);
            if (consumable != null)
            {
                int sourceIndex = consumable.SourceIndex ?? 0;
                if (m_RfidVolumeOfInjections.ContainsKey(sourceIndex))
                {
                    int value = m_RfidVolumeOfInjections[sourceIndex].Value.GetValueOrDefault();
                    consumable.UpdateVolumeOfInjections(value);
                }
            }
        }

        /// <summary>
        /// Unlike the injection values, the max-seen values are pushed only when the property holds
        /// a value, so a null read leaves the consumable unchanged. The int is cast to uint.
        /// </summary>
        private void UpdateConsumableMaxFlowRateSeen(ushort command)
        {
            var consumable = GetConsumablePerCommand(command, CommandKey.RealTimeUserDataMaxFlowRateSeen);
            if (consumable != null)
            {
                int sourceIndex = consumable.SourceIndex ?? 0;
                if (m_RfidMaxFlowRateSeen.ContainsKey(sourceIndex))
                {
                    var value = m_RfidMaxFlowRateSeen[sourceIndex].Value;
                    if (value.HasValue)
                    {
                        consumable.UpdateMaxFlowRateSeen((uint)value.Value);
                    }
                }
            }
        }

        private void UpdateConsumableMaxPressureSeen(ushort command)
        {
            var consumable = GetConsumablePerCommand(command, CommandKey.RealTimeUserDataMaxPressureSeen);
            if (consumable != null)
            {
                int sourceIndex = consumable.SourceIndex ?? 0;
                if (m_RfidMaxPressureSeen.ContainsKey(sourceIndex))
                {
                    var value = m_RfidMaxPressureSeen[sourceIndex].Value;
                    if (value.HasValue)
                    {
                        consumable.UpdateMaxPressureSeen((uint)value.Value);
                    }
                }
            }
        }

        private void UpdateConsumableMaxTemperatureSeen(ushort command)
        {
            var consumable = GetConsumablePerCommand(command, CommandKey.RealTimeUserDataMaxTemperatureSeen);
            if (consumable != null)
            {
                int sourceIndex = consumable.SourceIndex ?? 0;
                if (m_RfidMaxTemperatureSeen.ContainsKey(sourceIndex))
                {
                    var value = m_RfidMaxTemperatureSeen[sourceIndex].Value;
                    if (value.HasValue)
                    {
                        // Temperature is narrowed to ushort, while flow rate and pressure are
                        // passed as uint.
                        consumable.UpdateMaxTemperatureSeen((ushort)value.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Poll callback for the stale mask: each consumable of every type tests its own slot's
        /// bit, and the command argument is not examined. A mask of 5 (binary 101) marks slots 0
        /// and 2 stale. A null mask, or a consumable with no SourceIndex, yields null through the
        /// lifted &amp; and &lt;&lt; operators. GetValueOrDefault turns that null into not stale.
        /// </summary>
        private void UpdateConsumablesStale(ushort command)
        {
            var consumables = m_ProductTypeDictionary.Values.SelectMany(item => item.RfidConsumable);

            foreach (var RfidConsumable in consumables)
            {
                var tagDataStaleState = TagDataStaleProperty.Value & ((int?)1 << RfidConsumable.SourceIndex);
                RfidConsumable.SetStale(tagDataStaleState.GetValueOrDefault() > 0);
            }
        }

        /// <summary>
        /// Runs only for the Approve getter and only when an approval callback was supplied. A null
        /// reading is logged but not forwarded, so the owner keeps its previous approval state.
        /// </summary>
        private void UpdateApproval(ushort command)
        {
            if (command == m_CommandDictionary[(int)CommandKey.Approve].Getter().CommandId && m_UpdateApproval != null)
            {
                LogStateToAuditTrail(RfidApproveProperty);
                if (RfidApproveProperty.Value.HasValue)
                {
                    m_UpdateApproval(RfidApproveProperty.Value.Value == (int)CommonConstants.FalseTrueState.True);
                }
            }
        }

        /// <summary>
        /// Builds the polling list. Per slot it adds one poll per product data item, the assignment
        /// poll and the five real-time polls. Then come the optional status polls and finally the
        /// raw RAM user data reads. Polls given a callback hand it the finished command id, which
        /// the callbacks compare with getter ids or subtract from them. The per-slot part indexes
        /// the dictionary without key checks.
        /// </summary>
        internal IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            // Create a status command for each data
            var commands = new List<IFirmwareCommand>();

            // Create status commands for consumable properties
            for (var i = 0; i < s_MaximumNumberOfCartridge; ++i)
            {
                for (var j = 0; j < ProductDataHelper.ProductDataCount; ++j)
                {
                    // Item j of slot i uses key j + i * ProductDataCount, the same offset
                    // CreateProperties used for that slot's properties.
                    commands.Add(DriverHelper.CreateUpdateCommand(RfidProperties[i][j], m_Device, m_CommandDictionary[j + (i * ProductDataHelper.ProductDataCount)]));
                }

                // Assigned per consumable
                commands.Add(DriverHelper.CreateUpdateCommand(m_RfidAssignedProperties[i], m_Device, m_CommandDictionary[(int)CommandKey.Assigned1 + i], UpdateConsumableAssignState));
                commands.Add(DriverHelper.CreateUpdateCommand(m_RfidTotalInjections[i], m_Device, m_CommandDictionary[(int)CommandKey.RealTimeUserDataTotalInjections + i], UpdateConsumableTotalInjections));
                commands.Add(DriverHelper.CreateUpdateCommand(m_RfidVolumeOfInjections[i], m_Device, m_CommandDictionary[(int)CommandKey.RealTimeUserDataVolumeOfInjections + i], UpdateConsumableInjectionVolume));
                commands.Add(DriverHelper.CreateUpdateCommand(m_RfidMaxFlowRateSeen[i], m_Device, m_CommandDictionary[(int)CommandKey.RealTimeUserDataMaxFlowRateSeen + i], UpdateConsumableMaxFlowRateSeen));
                commands.Add(DriverHelper.CreateUpdateCommand(m_RfidMaxPressureSeen[i], m_Device, m_CommandDictionary[(int)CommandKey.RealTimeUserDataMaxPressureSeen + i], UpdateConsumableMaxPressureSeen));
                commands.Add(DriverHelper.CreateUpdateCommand(m_RfidMaxTemperatureSeen[i], m_Device, m_CommandDictionary[(int)CommandKey.RealTimeUserDataMaxTemperatureSeen + i], UpdateConsumableMaxTemperatureSeen));
            }

            // Rescan status command
            if (m_CommandDictionary.ContainsKey((int)CommandKey.Rescan))
            {
                // Each status poll below is added under the same key check that created its
                // property in CreateProperties, so the polled property exists whenever the poll is
                // built.
                commands.Add(DriverHelper.CreateUpdateCommand(this.RescanProperty, this.m_Device, m_CommandDictionary[(int)CommandKey.Rescan], RescanReadyUpdateConsumables));
            }

            // Scan user data status command
            if (m_CommandDictionary.ContainsKey((int)CommandKey.ScanUserData))
            {
                commands.Add(DriverHelper.CreateUpdateCommand(this.ScanUserDataStatusProperty, this.m_Device, m_CommandDictionary[(int)CommandKey.ScanUserData], UserDataReadyUpdateConsumables));
            }

            // RFID Ready command
            if (m_CommandDictionary.ContainsKey((int)CommandKey.Ready))
            {
                commands.Add(DriverHelper.CreateUpdateCommand(this.RfidReadyProperty, this.m_Device, m_CommandDictionary[(int)CommandKey.Ready], ReadyUpdateConsumables));
            }

            // InjectVolume command
            if (m_CommandDictionary.ContainsKey((int)CommandKey.InjectVolume))
            {
                commands.Add(DriverHelper.CreateUpdateCommand(this.InjectVolumeProperty, this.m_Device, m_CommandDictionary[(int)CommandKey.InjectVolume]));
            }

            // Memory access status command
            if (m_CommandDictionary.ContainsKey((int)CommandKey.MemoryAccessEnable))
            {
                commands.Add(DriverHelper.CreateUpdateCommand(this.MemoryAccessProperty, this.m_Device, m_CommandDictionary[(int)CommandKey.MemoryAccessEnable]));
            }

            // Rfid Region
            if (m_CommandDictionary.ContainsKey((int)CommandKey.Region))
            {
                commands.Add(DriverHelper.CreateUpdateCommand(this.RfidRegionProperty, this.m_Device, m_CommandDictionary[(int)CommandKey.Region]));
            }

            // Rfid Approve
            if (m_CommandDictionary.ContainsKey((int)CommandKey.Approve))
            {
                // UpdateApproval forwards the approval state to the owner each time this poll
                // completes.
                commands.Add(DriverHelper.CreateUpdateCommand(this.RfidApproveProperty, this.m_Device, m_CommandDictionary[(int)CommandKey.Approve], UpdateApproval));
            }

            // tag data stale
            if (m_CommandDictionary.ContainsKey((int)CommandKey.TagDataStale))
            {
                // After each read of the mask, UpdateConsumablesStale refreshes the stale flag of
                // every consumable.
                commands.Add(DriverHelper.CreateUpdateCommand(this.TagDataStaleProperty, this.m_Device, m_CommandDictionary[(int)CommandKey.TagDataStale], UpdateConsumablesStale));
            }

            // Rescan RAM user data - Firmware buffers
            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData1))
            {
                // RAM user data reads bypass properties: the received bytes go straight into the
                // slot's buffer, where Update later picks them up. Slot n uses key RamUserData(n +
                // 1), so RamUserData1 fills buffer 0.
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData1].CommandInfos.Getter(),
                                (data) => m_UserDataBuffers[0] = data));
            }

            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData2))
            {
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData2].CommandInfos.Getter(),
                                (data) => m_UserDataBuffers[1] = data));
            }

            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData3))
            {
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData3].CommandInfos.Getter(),
                                (data) => m_UserDataBuffers[2] = data));
            }

            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData4))
            {
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData4].CommandInfos.Getter(),
                                (data) => m_UserDataBuffers[3] = data));
            }

            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData5))
            {
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData5].CommandInfos.Getter(),
                                 (data) => m_UserDataBuffers[4] = data));
            }

            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData6))
            {
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData6].CommandInfos.Getter(),
                                 (data) => m_UserDataBuffers[5] = data));
            }

            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData7))
            {
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData7].CommandInfos.Getter(),
                                 (data) => m_UserDataBuffers[6] = data));
            }

            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData8))
            {
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData8].CommandInfos.Getter(),
                                (data) => m_UserDataBuffers[7] = data));
            }

            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData9))
            {
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData9].CommandInfos.Getter(),
                                 (data) => m_UserDataBuffers[8] = data));
            }

            if (m_CommandDictionary.ContainsKey((int)CommandKey.RamUserData10))
            {
                commands.Add(new FirmwareCommand(m_CommandDictionary[(int)CommandKey.RamUserData10].CommandInfos.Getter(),
                                 (data) => m_UserDataBuffers[9] = data));
            }


            return commands;
        }

        /// <summary>
        /// A manual run writes nothing; any other run context adds a normal audit entry naming the
        /// command.
        /// </summary>
        private void PreflightCommandMemoryAccessEnable(CommandEventArgs args)
        {
            if (args.RunContext.IsManual)
            {
                return;
            }

            var preflightMessage = string.Format(CultureInfo.CurrentCulture, Message.RfidMemoryAccessEnablePreflight, args.Command.Name);
            m_Device.AuditMessage(AuditLevel.Normal, preflightMessage);
        }

        /// <summary>
        /// Only a manual run while the reader reports Ready skips the audit message. Any other
        /// state, any non-manual run, or a Ready value still null (which compares unequal) records
        /// it.
        /// </summary>
        private void PreflightCommandMemoryAccessDisable(CommandEventArgs args)
        {
            if (RfidReadyProperty.Value == (int)RfidReadyState.Ready && args.RunContext.IsManual)
            {
                return;
            }

            var preflightMessage = string.Format(CultureInfo.CurrentCulture, Message.RfidMemoryDisablePreflight, args.Command.Name);
            m_Device.AuditMessage(AuditLevel.Normal, preflightMessage);
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// Reacts to flow rate changes and stream connects by asking the instrument mapped to this
        /// device for its Injection _Volume value. The answer arrives later in
        /// InjectVolumeCallback, which forwards it to the firmware. Other broadcasts are ignored.
        /// </summary>
        private void Broadcast(BroadcastEventArgs args)
        {
            switch (args.Broadcast)
            {
                case Symbols.Broadcast.ChangeFlowrate:
                case Symbols.Broadcast.InstrumentStreamConnect:
                    // InstrumentMap is cast to InstrumentID to look up the name of the instrument
                    // whose property is requested.
                    var pumpName = this.m_Ddk.GetInstrumentName((InstrumentID)m_Device.InstrumentMap);
                    m_Ddk.RequestPropertyValue(pumpName, "Injection", "_Volume", this.InjectVolumeCallback);
                    break;
            }
        }

        private void Rescan(CommandEventArgs args)
        {
            // Marks the scan as running before queuing the setter, so RescanStatus reads Scanning
            // until the next Rescan poll overwrites it with the firmware's value.
            this.RescanProperty.Update((int)RescanState.Scanning);
            // Set the rescan status
            DriverHelper.AddCommand(Communication, m_CommandDictionary[(int)CommandKey.Rescan].Setter(),
                s_RescanParameter);
        }

        private void ScanUserData(CommandEventArgs args)
        {
            ScanUserData();
        }

        /// <summary>
        /// Withdraws approval first and then queues assignment command Delete (3) for the slot held
        /// in CustomData. Both go through the same channel in that order.
        /// </summary>
        private void Delete(CommandEventArgs args)
        {
            SetApprove(false);
            // Assign command
            DriverHelper.AddCommand(Communication, m_CommandDictionary[(int)CommandKey.Assigned1 + (int)args.Command.CustomData].CommandInfos.Setter(),
                (short)AssignmentCommand.Delete);
        }

        /// <summary>
        /// Same order as Delete: approval is withdrawn, then Assign (2) is written to the slot's
        /// Assigned setter.
        /// </summary>
        private void Assign(CommandEventArgs args)
        {
            SetApprove(false);
            // Assign command
            DriverHelper.AddCommand(Communication, m_CommandDictionary[(int)CommandKey.Assigned1 + (int)args.Command.CustomData].CommandInfos.Setter(),
                (short)AssignmentCommand.Assign);
        }

        /// <summary>
        /// Rebinds using only the property values already received; no new firmware reads are
        /// queued.
        /// </summary>
        private void ForceLocalUpdate(CommandEventArgs args)
        {
            UpdateConsumables();
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Casting to IProperty selects LogValue, which writes the property's current value to the
        /// audit trail.
        /// </summary>
        private void LogStateToAuditTrail(IIntProperty property)
        {
            ((IProperty)property).LogValue();
        }

        /// <summary>
        /// Turns a finished command id into a slot and returns the consumable bound to it, or null.
        /// With the Assigned1 getter id X, command X + 3 gives slot 3 and the consumable whose
        /// SourceIndex is 3. Consumables of all product types are searched.
        /// </summary>
        private RfidConsumable GetConsumablePerCommand(ushort command, CommandKey commandKey)
        {
            int index = command - m_CommandDictionary[(int)commandKey].Getter().CommandId;
            var consumables = m_ProductTypeDictionary.Values.SelectMany(item => item.RfidConsumable);
            var consumable = consumables.FirstOrDefault(item => item.SourceIndex == index);
            return consumable;
        }

        private void ScanUserData()
        {
            // A scan may start while the ready state is unknown (null), Ready or
            // UserDataNotScanned; the status is set to Scanning before the setter is queued. Any
            // other state, for example ScanActive (1), only writes a warning naming the state.
            switch (RfidReadyProperty.Value)
            {
                case null:
                case (int)RfidReadyState.Ready:
                case (int)RfidReadyState.UserDataNotScanned:
                    this.ScanUserDataStatusProperty.Update((int)RescanState.Scanning);
                    DriverHelper.AddCommand(Communication, m_CommandDictionary[(int)CommandKey.ScanUserData].Setter(),
                        s_RescanParameter);
                    break;

                default:
                    var state = (RfidReadyState)RfidReadyProperty.Value.Value;
                    var message = string.Format(CultureInfo.CurrentCulture, Message.UserDataScanNotAllowed, state);
                    m_Device.AuditMessage(AuditLevel.Warning, message);
                    break;
            }
        }

        private void InjectVolumeCallback(RequestPropertyValueArgs args)
        {
            if (args.Found)
            {
                double teValue;
                // Only digits and the current culture's decimal separator are accepted. A sign,
                // whitespace or a group separator makes parsing fail, and then nothing is sent.
                // With a comma-decimal culture "2,5" gives 2.5. A value that was not found is
                // ignored as well.
                var result = double.TryParse(args.Value, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out teValue);
                if (result)
                {
                    DriverHelper.AddCommand(Communication, m_CommandDictionary[(int)CommandKey.InjectVolume].CommandInfos.Setter(), teValue);
                }
            }
        }

        #endregion

        /// <summary>
        /// Every Updater calls this. It combines the slot's product properties, assignment
        /// property, raw user data buffer and stale bit into one RfidConsumable.Update call. With a
        /// stale mask of 4 and sourceIndex 2, 4 &amp; (1 &lt;&lt; 2) is 4, so the data is marked
        /// stale. A null mask or null buffer is passed through as not stale or null.
        /// </summary>
        private void Update(RfidConsumable rfidConsumable, IProperty[] properties, int sourceIndex)
        {
            var tagDataStaleState = TagDataStaleProperty.Value & ((int?)1 << sourceIndex);
            var staleState = tagDataStaleState.GetValueOrDefault() > 0;
            rfidConsumable.Update(properties, m_RfidAssignedProperties[sourceIndex], m_UserDataBuffers[sourceIndex], 
                staleState, sourceIndex);
        }

        /// <summary>
        /// Update all the consumables in the list
        /// </summary>
        private void UpdateConsumables()
        {
            // invalidate the update flag for all consumables
            foreach (var rfidConsumable in m_ProductTypeDictionary.Values
                                            .SelectMany(updater => updater.RfidConsumable))
            {
                // Clearing every flag lets each consumable be bound at most once per pass. The
                // consumables left unbound afterwards are exactly the ones no tag claimed.
                rfidConsumable.Updated = false;
            }

            // Update all consumables valid RFID tag
            foreach (var prop in m_RfidProperties)
            {
                var productType = ((IStringProperty)prop.Value[(int)ProductDataInfo.Type]).Value;
                // Tag fields can carry NUL padding; removing it lets the length and last-character
                // checks see only the text. For example, "AB3" followed by two NULs becomes "AB3",
                // and its last character 3 is parsed as the type.
                productType = productType.Replace("\0", string.Empty);

                // the minimum lenght of the product type is 2, so all <size 2 will be immediately rejected
                if (productType.Length > 1)
                {
                    int productTypeIndex;

                    // The last character must be a digit naming a defined ConsumableType; anything
                    // else leaves this slot unbound.
                    var result = int.TryParse(productType.Substring(productType.Length - 1, 1), out productTypeIndex);
                    if (result && Enum.IsDefined(typeof(RfidConsumable.ConsumableType), productTypeIndex))
                    {
                        //Check for valid serial number
                        var serialNumber = ((IStringProperty)prop.Value[(int)ProductDataInfo.SerialNumber]).Value;
                        // Only serial numbers of exactly SerialNoSize characters are matched, and
                        // NUL padding is not removed from them.
                        if (serialNumber.Length == ProductDataHelper.SerialNoSize)
                        {
                            // Try to set the consumable for the valid product type
                            var rfidConsumable = m_ProductTypeDictionary[productTypeIndex].RfidConsumable.FirstOrDefault(
                                item => item.CompareTo(serialNumber) == 0);
                            // A tag binds to a consumable whose CompareTo returns 0 for its
                            // serial. The Updated check stops a second slot with the same serial
                            // from binding the same consumable again.
                            if (rfidConsumable != null && !rfidConsumable.Updated)
                            {
                                var updator = m_ProductTypeDictionary[productTypeIndex];
                                updator.Update(rfidConsumable, prop.Value, prop.Key);
                                rfidConsumable.Updated = true;
                            }
                        }
                    }
                }
            }

            // Clear the disabled consumables not found on this cycle
            foreach (var consumable in m_ProductTypeDictionary.Values.SelectMany(item => item.RfidConsumable).Where(b => !b.Updated))
            {
                // Consumables that no tag matched are reset, so a removed tag's data disappears.
                consumable.Reset();
            }

            // Update the AssignmentStates of all correctly entered consumables
            foreach (var prop in m_RfidProperties)
            {
                // Second pass for tags whose serial matches neither consumable of their type. Such
                // a tag takes the first consumable of that type that is still unbound. This
                // happens only when the slot's assignment state is Assigned or Scanned. Type
                // parsing repeats the first pass, but without the serial length check.
                var productType = ((IStringProperty)prop.Value[(int)ProductDataInfo.Type]).Value;
                productType = productType.Replace("\0", string.Empty);
                if (productType.Length > 1)
                {
                    int productTypeIndex;
                    var result = int.TryParse(productType.Substring(productType.Length - 1, 1), out productTypeIndex);
                    if (result && Enum.IsDefined(typeof(RfidConsumable.ConsumableType), productTypeIndex))
                    {
                        //Check for valid serial number
                        var serialNumber = ((IStringProperty)prop.Value[(int)ProductDataInfo.SerialNumber]).Value;
                        var anyThjatHasTheSerialNumber = m_ProductTypeDictionary[productTypeIndex].RfidConsumable.Any(item => item.CompareTo(serialNumber) == 0);
                        if (!anyThjatHasTheSerialNumber)
                        {
                            var consumable = m_ProductTypeDictionary[productTypeIndex].RfidConsumable.FirstOrDefault(item => !item.Updated && item.CompareTo(serialNumber) != 0);
                            var assignmentState = (RfidConsumable.AssignmentState)m_RfidAssignedProperties[prop.Key].Value.Value;
                            if (consumable != null)
                            {
                                if (assignmentState == RfidConsumable.AssignmentState.Assigned ||
                                    assignmentState == RfidConsumable.AssignmentState.Scanned)
                                {
                                    var updator = m_ProductTypeDictionary[productTypeIndex];
                                    updator.Update(consumable, prop.Value, prop.Key);
                                    consumable.Updated = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnTimer event for simulating a scan complete for now.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void OnSimulateSuccessfulScanTimerElapsed(Object sender, ElapsedEventArgs e)
        {
            // Stops the timer and detaches this handler, so the next SimulateScanStart can attach
            // a fresh handler without stacking handlers.
            m_SimulateScanTimer.Stop();
            m_SimulateScanTimer.Elapsed -= OnSimulateSuccessfulScanTimerElapsed;
        }

        /// <summary>
        /// OnTimer event for simulating a scan failed for now.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void OnSimulateFailedScanTimerElapsed(Object sender, ElapsedEventArgs e)
        {
            m_SimulateScanTimer.Stop();
            m_SimulateScanTimer.Elapsed -= OnSimulateFailedScanTimerElapsed;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled away unless
        /// SIMULATE_SCANS is defined where they are made. On success it reports Ready for both the
        /// scan and the reader and forces approval to False unless a marker file exists. On failure
        /// it reports the scan as rejected and the user data as not scanned.
        /// </summary>
        [System.Diagnostics.Conditional("SIMULATE_SCANS")]
        private void SimulateScanEnd(Boolean success)
        {
            if (success)
            {
                this.ScanUserDataStatusProperty.Update((int)RescanState.Ready);
                this.RfidReadyProperty.Update((int)RfidReadyState.Ready);

                // Make approval conditional on existence of a file for testing purposes.
                if (!File.Exists("c:\\cm7\\integrionApproved.txt"))
                {
                    this.RfidApproveProperty.Update((int)CommonConstants.FalseTrueState.False);
                }
            }
            else
            {
                this.ScanUserDataStatusProperty.Update((int)RescanState.ScanRequestRejected);
                this.RfidReadyProperty.Update((int)RfidReadyState.UserDataNotScanned);
            }
        }

        /// <summary>
        /// Shows a scan in progress and then arms the shared timer. The interval is 2 seconds for
        /// the failure path when the failure marker file exists, otherwise 30 seconds for success.
        /// The elapsed handlers only stop and detach the timer.
        /// </summary>
        [System.Diagnostics.Conditional("SIMULATE_SCANS")]
        private void SimulateScanStart()
        {
            this.ScanUserDataStatusProperty.Update((int)RescanState.Scanning);
            this.RfidReadyProperty.Update((int)RfidReadyState.ScanActive);

            // If the file c:\cm7\scanfailed.txt exists then simulate a failed RFID scan.
            // Using a paticular product type like "MOD 000019" does not work because the
            // RFID scan command can be issued more than once before the engine requests
            // RFID data.  That doesn't leave time for the test procedure to remove the
            // RFID tag to initiate the scan failure.
            if (File.Exists("c:\\cm7\\scanfailed.txt"))
            {
                this.m_SimulateScanTimer.Interval = 2000;
                this.m_SimulateScanTimer.Elapsed += OnSimulateFailedScanTimerElapsed;
            }
            else
            {
                this.m_SimulateScanTimer.Interval = 30000;
                this.m_SimulateScanTimer.Elapsed += OnSimulateSuccessfulScanTimerElapsed;
            }

            this.m_SimulateScanTimer.Start();
        }

        /// <summary>
        /// Set the approval state
        /// </summary>
        /// <param name="approve">Boolean indiciating whether the rfid tags should be approved.</param>
        public void SetApprove(Boolean approve = true)
        {
            // Writes 1 or 0 through the global Commands table; called with no argument it
            // approves.
            DriverHelper.AddCommand(Communication,
                Commands.s_Dictionary[CommandId.RfidApprove].Setter(), (short)(approve ? 1 : 0));
        }

        /// <summary>
        /// Is ready to do some RFID scanning task
        /// </summary>
        /// <returns>Returns Ready if RFID can be scanned, RfidBusy otherwise</returns>
        public UserDataState GetUserDataStatus()
        {
            // Check if initial state (Ready) or user data not scanned
            if (RfidReadyProperty.Value == (int)RfidReadyState.Ready ||
                RfidReadyProperty.Value == (int)RfidReadyState.UserDataNotScanned)
            {
                return UserDataState.Ready;
            }

            // A null ready state matches neither state above and ends here, as does any active
            // scan or access state.
            return UserDataState.RfidBusy;
        }

        /// <summary>
        /// Get the consumables approved status.
        /// </summary>
        /// <returns>True if valid RFID tags w/ unexpired serial numbers are installed.</returns>
        public bool GetConsumablesApproved()
        {
            // Only the value 1 counts as approved; a value never read (null) counts as not
            // approved.
            if (RfidApproveProperty.Value.HasValue)
            {
                return (RfidApproveProperty.Value.Value == 1);
            }

            return false;
        }

        /// <summary>
        /// Ready to start batch 
        /// </summary>
        /// <returns>Returns true if ready</returns>
        public UserDataState CanStartBatch()
        {
            // Stricter than GetUserDataStatus: UserDataNotScanned and a null value both give
            // RfidBusy.
            switch (RfidReadyProperty.Value)
            {
                // Check if is ready
                case (int)RfidReadyState.Ready:
                    return UserDataState.Ready;
            }

            return UserDataState.RfidBusy;
        }

        /// <summary>
        /// Scan in progress
        /// </summary>
        /// <returns>Returns true if scan in progress</returns>
        public bool ScanInProgress()
        {
            // A Scanning status is checked first, so a scan just requested by ScanUserData counts
            // as in progress before any poll returns. Otherwise any ready value other than 0 or 8,
            // including null, counts as in progress.
            if (ScanUserDataStatusProperty.Value == (int)RescanState.Scanning)
            {
                return true;
            }

            switch (RfidReadyProperty.Value)
            {
                case (int)RfidReadyState.Ready:
                case (int)RfidReadyState.UserDataNotScanned:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Scan Required
        /// </summary>
        /// <returns>Returns true if scan required</returns>
        public bool ScanRequired()
        {
            // True only after the firmware has reported ScanRequestRejected; a null status gives
            // false.
            return ScanUserDataStatusProperty.Value == (int)RescanState.ScanRequestRejected;
        }

        public void SendMemoryAccessCommand(short enable)
        {
            // Logs the caller's value before it is inverted for the firmware.
            DriverHelper.DebugLog(m_Device, String.Format(CultureInfo.CurrentCulture, "SendRfidMemoryAccessCommand: {0}", enable));

            // converts from Memory access state (1 = enable, 0 = disable) to value sent to firmware (1 = disable, 0 = enable)
            DriverHelper.AddCommand(Communication, Commands.s_Dictionary[CommandId.RfidMemoryAccessEnable].Setter(), (ushort)((enable == 1) ? 0 : 1));
        }

        public void SendSaveUserDataCommand()
        {
            // The log shows the SaveUserData enum name, while the packet carries 1, the numeric
            // value of SaveUserData.Save.
            DriverHelper.DebugLog(m_Device, String.Format(CultureInfo.CurrentCulture, "SendRfidSaveUserDtatCommand: {0}", SaveUserData.Save));
            DriverHelper.AddCommand(Communication, Commands.s_Dictionary[CommandId.RfidSaveUserData].Setter(), (short)1);
        }

        public void DoTasksAfterConnect()
        {
            // After a connection, memory access is enabled by sending firmware value 0.
            SendMemoryAccessCommand(1);
        }

        /// <summary>
        /// Emulator class
        /// </summary>
        internal class Emulator
        {
            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="Emulator"/> class.
            /// </summary>
            public Emulator()
            {
                // Gives each slot its own product data entry: slot i takes sample i while the
                // sample table lasts, and any later slot gets an empty ProductData.
                for (int i = 0; i < s_MaximumNumberOfCartridge; i++)
                {
                    if (i < s_ProductData.Length)
                    {
                        m_ProductData[i] = s_ProductData[i];
                    }
                    else
                    {
                        m_ProductData[i] = new ProductData();
                    }
                }
            }

            #endregion

            #region Rescan User Data

            /// <summary>
            /// Wraps an index into the sample table; with ten samples, index 11 maps to 1 and index
            /// 10 to 0.
            /// </summary>
            private int GetRescanIndex(int index)
            {
                return index % s_ProductData.Length;
            }

            /// <summary>
            /// Gets the rescan user consumable.
            /// </summary>
            /// <param name="commandIndex">Command number.</param>
            /// <param name="rescanIndex">Rescan index.</param>
            /// <returns> Returns IFirmwareCommand </returns>
            public IFirmwareCommand GetRescanUserData(int commandIndex, int rescanIndex)
            {
                // This is assuming only RfidTag inside the box.
                // This only emualtes the initial tag id type.
                var tagProductType = s_ProductData[rescanIndex].ProductType.ToString(CultureInfo.InvariantCulture);
                // The tag id is at the 5th index for all the tags.
                var tagType = int.Parse(tagProductType.Substring(s_ProductTypeIndex, 1));
                // The character at position 5 (the sixth) of the product type picks the block
                // layout. int.Parse throws if that character is not a digit or if the string has
                // fewer than six characters. Each case fills default block data and wraps it for
                // the RAM user data getter of slot commandIndex (RamUserData1 + commandIndex). CRS
                // and CRD share one layout, and any other digit returns null.
                switch (tagType)
                {
                    case (int)RfidConsumable.ConsumableType.Trap:
                        var trap = new TrapBlockData();
                        TrapBlockData.GetDefaultData(trap);
                        return FirmwareCommand.CreateCommand(CommandsData[s_STARTINDEX + commandIndex].CommandInfos.Getter(), trap);
                    case (int)RfidConsumable.ConsumableType.Separator:
                        var separator = new SeparatorBlockData();
                        SeparatorBlockData.GetDefaultData(separator);
                        return FirmwareCommand.CreateCommand(CommandsData[s_STARTINDEX + commandIndex].CommandInfos.Getter(), separator);
                    case (int)RfidConsumable.ConsumableType.Guard:
                        var guard = new GuardBlockData();
                        GuardBlockData.GetDefaultData(guard);
                        return FirmwareCommand.CreateCommand(CommandsData[s_STARTINDEX + commandIndex].CommandInfos.Getter(), guard);
                    case (int)RfidConsumable.ConsumableType.Concentrator:
                        var concentrator = new ConcentratorBlockData();
                        ConcentratorBlockData.GetDefaultData(concentrator);
                        return FirmwareCommand.CreateCommand(CommandsData[s_STARTINDEX + commandIndex].CommandInfos.Getter(), concentrator);
                    case (int)RfidConsumable.ConsumableType.CRS:                        
                    case (int)RfidConsumable.ConsumableType.CRD:
                    {
                            var crdCrs = new CrdCrsBlockData();
                            CrdCrsBlockData.GetDefaultData(crdCrs);
                            return FirmwareCommand.CreateCommand(CommandsData[s_STARTINDEX + commandIndex].CommandInfos.Getter(), crdCrs);
                    }
                    default:
                        return null;
                }
            }

            /// <summary>
            /// For new version of firmware command parameter will not be available
            /// </summary>
            /// <param name="data">Data.</param>
            public byte[] SetRescan(byte[] data)
            {
                // Send all RFID Tags
                m_RescanStartIndex = GetRescanIndex(m_RescanStartIndex + 1);

                IFirmwareCommand command = null;

                // Each packet is collected as a byte array, and all of them are joined into one
                // reply at the end.
                var commands = new List<byte[]>();

                // Build all the packets
                for (int i = 0; i < s_ProductData.Length; i++)
                {
                    // Slot i takes sample (start + i) modulo the sample count. The start index is
                    // advanced by one before the loop, so after the first call with ten samples
                    // slot 0 gets sample 1 and slot 9 wraps to sample 0.
                    int rescanIndex = GetRescanIndex(m_RescanStartIndex + i);

                    // Interval product data packets
                    foreach (ProductDataInfo productDataInfo in Enum.GetValues(typeof(ProductDataInfo)))
                    {
                        switch (productDataInfo)
                        {
                            case ProductDataInfo.Id:
                                // Slot i's product data keys start at i * ProductDataCount, and
                                // the ProductDataInfo value gives the offset inside that block;
                                // the other cases follow the same rule.
                                command = FirmwareCommand.CreateCommand(CommandsData[(int)productDataInfo + i * ProductDataHelper.ProductDataCount].CommandInfos.Getter(), s_ProductData[rescanIndex].ProductId);
                                break;

                            case ProductDataInfo.Type:
                                command = FirmwareCommand.CreateCommand(CommandsData[(int)productDataInfo + i * ProductDataHelper.ProductDataCount].CommandInfos.Getter(), s_ProductData[rescanIndex].ProductType);
                                break;

                            case ProductDataInfo.BestUsedByDate:
                                command = FirmwareCommand.CreateCommand(CommandsData[(int)productDataInfo + i * ProductDataHelper.ProductDataCount].CommandInfos.Getter(), s_ProductData[rescanIndex].BestUsedByDate);
                                break;

                            case ProductDataInfo.SerialNumber:
                                command = FirmwareCommand.CreateCommand(CommandsData[(int)productDataInfo + i * ProductDataHelper.ProductDataCount].CommandInfos.Getter(), s_ProductData[rescanIndex].SerialNumber);
                                break;

                            case ProductDataInfo.LotNumber:
                                command = FirmwareCommand.CreateCommand(CommandsData[(int)productDataInfo + i * ProductDataHelper.ProductDataCount].CommandInfos.Getter(), s_ProductData[rescanIndex].LotNumber);
                                break;
                        }

                        commands.Add(FirmwareCommand.ToBytes(command));
                    }

                    // Interval user data packets
                    commands.Add(FirmwareCommand.ToBytes(GetRescanUserData(i, rescanIndex)));
                }

                // add rescan status command
                commands.Add(FirmwareCommand.ToBytes(FirmwareCommand.CreateCommand(CommandsData[(int)CommandKey.Rescan].CommandInfos.Getter(), (short)m_RescanStatus)));

                // The single buffer holds, for each slot, its product data packets and its user
                // data packet, followed by the Rescan status packet.
                return CommunicationHelper.PacketListToBytesArray(commands);
            }
            #endregion

            #region RFID User Data

            /// <summary>
            /// Gets the RFID Tag user data.
            /// </summary>
            /// <param name="data">Command data</param>
            /// <returns>Return assignment state</returns>
            public byte[] GetRfidUserData(byte[] data)
            {
                // Get the right value per index
                // This is assuming only RfidTag inside the box.
                // This only emualtes the initial tag id type.
                var tagProductType = m_ProductData[GetUserDataIndex(data)].ProductType.ToString(CultureInfo.InvariantCulture);

                // The tag id is at the 5th index for all the tags.
                var tagType = int.Parse(tagProductType.Substring(s_ProductTypeIndex, 1));
                // Picks the layout the same way as GetRescanUserData, but from the requested
                // slot's own product data, and answers as a plain get response.
                switch (tagType)
                {
                    case (int)RfidConsumable.ConsumableType.Trap:
                        var trap = new TrapBlockData();
                        TrapBlockData.GetDefaultData(trap);
                        return CommunicationHelper.DefaultGetResponse(data, trap);
                    case (int)RfidConsumable.ConsumableType.Separator:
                        var separator = new SeparatorBlockData();
                        SeparatorBlockData.GetDefaultData(separator);
                        return CommunicationHelper.DefaultGetResponse(data, separator);
                    case (int)RfidConsumable.ConsumableType.Guard:
                        var guard = new GuardBlockData();
                        GuardBlockData.GetDefaultData(guard);
                        return CommunicationHelper.DefaultGetResponse(data, guard);
                    case (int)RfidConsumable.ConsumableType.Concentrator:
                        var concentrator = new ConcentratorBlockData();
                        ConcentratorBlockData.GetDefaultData(concentrator);
                        return CommunicationHelper.DefaultGetResponse(data, concentrator);
                    case (int)RfidConsumable.ConsumableType.CRS:
                    case (int)RfidConsumable.ConsumableType.CRD:
                        {
                            var crdCrs = new CrdCrsBlockData();
                            CrdCrsBlockData.GetDefaultData(crdCrs);
                            return CommunicationHelper.DefaultGetResponse(data, crdCrs);
                        }
                    default:
                        return null;
                }
            }
            /// <summary>
            /// Product data getters: GetIndex maps the requested command id to a slot, and each
            /// getter returns one field of that slot's entry.
            /// </summary>
            public byte[] GetRfidPid(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ProductData[GetIndex(data)].ProductId);
            }

            public byte[] GetRfidType(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ProductData[GetIndex(data)].ProductType);
            }

            public byte[] GetRfidDate(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ProductData[GetIndex(data)].BestUsedByDate);
            }

            public byte[] GetRfidSerNo(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ProductData[GetIndex(data)].SerialNumber);
            }

            public byte[] GetRfidLotNo(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ProductData[GetIndex(data)].LotNumber);
            }

            #endregion

            #region Inject Volume
            /// <summary>
            /// Gets the Inject Volume.
            /// </summary>
            /// <param name="data">Command data</param>
            /// <returns>Return inject volume</returns>
            public byte[] GetInjectVolume(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_InjectVolume);
            }

            public byte[] SetInjectVolume(byte[] data)
            {
                m_InjectVolume += m_InjectVolume;
                return CommunicationHelper.DefaultSetResponse(data, ref m_InjectVolume);
            }

            #endregion

            #region Rfid Assigned

            /// <summary>
            /// Gets the RFID Tag assignment state.
            /// </summary>
            /// <param name="data">Command data</param>
            /// <returns>Return assignment state</returns>
            public byte[] GetRfidAssigned(byte[] data)
            {
                // Get the right value per index
                int rfidTagIndex = GetAssignmentIndex(data);

                // The slot is the offset of the command id from the Assigned1 getter id; base id +
                // 4 reads slot 4.
                var assigned = m_Assigned[rfidTagIndex];
                return CommunicationHelper.DefaultGetResponse(data, (short)assigned);
            }

            /// <summary>
            /// Sets the RFID Tag assignment state.
            /// </summary>
            /// <param name="data">Command data</param>
            /// <returns>Return updated assignment state</returns>
            public byte[] SetRfidAssigned(byte[] data)
            {
                // Get the right value per index
                int rfidTagIndex = GetAssignmentIndex(data);

                short assigned = (short)m_Assigned[rfidTagIndex];
                return CommunicationHelper.DefaultSetResponse(data, ref assigned);
            }

            #endregion

            #region Real Time User Data
            #region Total Injections

            public byte[] GetRfidTotalInjections(byte[] data)
            {
                // The slot comes from the offset to the block's base getter id. The initial arrays
                // give slot n the values n, 10 + n, 20 + n, 30 + n and 40 + n for total
                // injections, max flow rate, max pressure, max temperature and volume. For
                // example, slot 3 reports 3 injections and a max flow rate of 13.
                int rfidTagIndex = GetRfidIndex(data, CommandKey.RealTimeUserDataTotalInjections);
                var totalInjections = m_TotalInjections[rfidTagIndex];
                return CommunicationHelper.DefaultGetResponse(data, totalInjections);
            }
            #endregion

            #region Volume of Injections

            public byte[] GetRfidVolumeOfInjections(byte[] data)
            {
                int rfidTagIndex = GetRfidIndex(data, CommandKey.RealTimeUserDataVolumeOfInjections);
                var volumeOfInjections = m_VolumeOfInctions[rfidTagIndex];
                return CommunicationHelper.DefaultGetResponse(data, volumeOfInjections);
            }

            #endregion

            #region Flow Rate

            public byte[] GetRfidMaxFlowRateSeen(byte[] data)
            {
                int rfidTagIndex = GetRfidIndex(data, CommandKey.RealTimeUserDataMaxFlowRateSeen);
                var maxFlowRateSeen = m_MaxFlowRateSeen[rfidTagIndex];
                return CommunicationHelper.DefaultGetResponse(data, maxFlowRateSeen);
            }

            #endregion

            #region Pressure

            public byte[] GetRfidMaxPressureSeen(byte[] data)
            {
                int rfidTagIndex = GetRfidIndex(data, CommandKey.RealTimeUserDataMaxPressureSeen);
                var maxPressureSeen = m_MaxPressureSeen[rfidTagIndex];
                return CommunicationHelper.DefaultGetResponse(data, maxPressureSeen);
            }

            #endregion

            #region Temperature
            /// <summary>
            /// Real Time User Data
            /// </summary>
            public byte[] GetRfidMaxTemperatureSeen(byte[] data)
            {
                int rfidTagIndex = GetRfidIndex(data, CommandKey.RealTimeUserDataMaxTemperatureSeen);
                var maxTemperatureSeen = m_MaxTemperatureSeen[rfidTagIndex];
                return CommunicationHelper.DefaultGetResponse(data, maxTemperatureSeen);
            }

            #endregion

            #endregion
            /// <summary>
            /// Walks the command dictionary in enumeration order and divides the position of the
            /// entry whose getter id matches by ProductDataCount. An id with no match falls back to
            /// slot 0. The result names the intended slot only while the product data entries come
            /// first in the enumeration and in key order.
            /// </summary>
            public int GetIndex(byte[] data)
            {
                var id = CommunicationHelper.GetCommandId(data);

                // now get the index based on the command id
                int offset = 0;
                foreach (var c in CommandsData)
                {
                    if (c.Value.CommandInfos.Getter().CommandId == id)
                    {
                        return offset / ProductDataHelper.ProductDataCount;
                    }
                    ++offset;
                }

                return 0;
            }


            /// <summary>
            /// Gest the RFID tag index
            /// </summary>
            /// <param name="data">Command data.</param>
            /// <param name="baseKey">Base key</param>
            /// <returns>Return index</returns>
            public int GetRfidIndex(byte[] data, CommandKey baseKey)
            {
                var baseCommandId = CommandsData[(int)baseKey].CommandInfos.Getter().CommandId;
                var commandId = CommunicationHelper.GetCommandId(data);

                // The difference is returned unchecked and used directly as an array index by the
                // real-time getters.
                return commandId - baseCommandId;
            }

            /// <summary>
            /// Get the assignment index
            /// </summary>
            /// <param name="data">Data</param>
            /// <returns>Index</returns>
            public int GetAssignmentIndex(byte[] data)
            {
                var commandId = CommunicationHelper.GetCommandId(data);
                return commandId - CommandsData[(int)CommandKey.Assigned1].CommandInfos.Getter().CommandId;
            }

            /// <summary>
            /// Get the index of the user data
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Index</returns>
            public int GetUserDataIndex(byte[] data)
            {
                var commandId = CommunicationHelper.GetCommandId(data);
                int index = commandId - CommandsData[(int)CommandKey.RamUserData1].CommandInfos.Getter().CommandId;
                return index;
            }

            /// <summary>
            /// Get the rescan unknown  status
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>RescanValue</returns>
            public byte[] GetRescanStatus(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_RescanStatus);
            }

            /// <summary>
            /// Gets the user data scan status
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Scan user data</returns>
            public byte[] GetScanUserDataStatus(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_ScanUserDataStatus);
            }

            /// <summary>
            /// Set the user data scan status
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Scan user data</returns>
            public byte[] SetScanUserDataStatus(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_ScanUserDataStatus);
            }

            /// <summary>
            /// Gets the region
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Region</returns>
            public byte[] GetRegion(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Region);
            }

            /// <summary>
            /// Sets the region
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Region</returns>
            public byte[] SetRegion(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_Region);
            }

            /// <summary>
            /// Gets the RFID approval
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Approval</returns>
            public byte[] GetApprove(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Approve);
            }

            /// <summary>
            /// Sets the approval
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Approval</returns>
            public byte[] SetApprove(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_Approve);
            }

            /// <summary>
            /// Save user data
            /// </summary>
            /// <param name="data">Save user data.</param>
            /// <returns>Save User data</returns>
            public byte[] SetSaveUserData(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_SaveUserDataStatus);
            }

            /// <summary>
            /// Gets the ready status
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Ready status</returns>
            public byte[] GetReadyStatus(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, (short)m_RfidReadyState);
            }

            /// <summary>
            /// Gets the memory access status
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Status</returns>
            public byte[] GetMemoryAccessStatus(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, (ushort)m_MemoryAccess);
            }

            /// <summary>
            /// Sets the memory access status
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Status</returns>
            public byte[] SetMemoryAccessStatus(byte[] data)
            {
                var status = (ushort)m_MemoryAccess;
                return CommunicationHelper.DefaultSetResponse(data, ref status);
            }

            /// <summary>
            /// Gets the tag data stale bit
            /// </summary>
            /// <param name="data">Data.</param>
            /// <returns>Stale data</returns>
            public byte[] GetTagDataStale(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_TagDataStale);
            }


            #region Fields

            /// <summary>
            /// The RAM user data keys follow RamUserData1 in order, so adding a slot index gives
            /// that slot's key.
            /// </summary>
            private const int s_STARTINDEX = (int)CommandKey.RamUserData1;
            /// <summary>
            /// Position in the product type string of the digit that selects the user data block
            /// layout.
            /// </summary>
            private const int s_ProductTypeIndex = 5;

            /// <summary>
            /// Sample data from the ICS5000
            /// </summary>
            public static ProductData[] s_ProductData = new ProductData[]
            {
            // Product id, Product type, Best used byDate, Serial numner, lot
            new ProductData("035391", "121720", "150101", "140101000", "000000000"),
            new ProductData("055407", "112001", "150102", "140101001", "000000001"),
            new ProductData("043101", "122042", "150103", "140101002", "000000002"),
            new ProductData("068598", "132033", "150104", "140101003", "000000003"),
            new ProductData("085091", "110064", "150105", "140101004", "000000004"),
            new ProductData("062983", "020115", "150106", "140101005", "000000005"),
            new ProductData("044077", "110360", "150107", "140101006", "000000006"),
            new ProductData("052248", "110331", "150108", "140101007", "000000007"),
            new ProductData("055695", "112382", "150109", "140101008", "000000008"),
            new ProductData("047078", "121773", "150110", "140101009", "100000009"),
            };

            /// <summary>
            /// Enumerable.Range(start, 10) yields start to start + 9, one value per slot, for each
            /// of the five real-time arrays.
            /// </summary>
            private readonly ushort[] m_TotalInjections = Enumerable.Range(0, s_MaximumNumberOfCartridge).Select(item => (ushort)item).ToArray();
            private readonly uint[] m_MaxFlowRateSeen = Enumerable.Range(10, s_MaximumNumberOfCartridge).Select(item => (uint)item).ToArray();
            private readonly ushort[] m_MaxPressureSeen = Enumerable.Range(20, s_MaximumNumberOfCartridge).Select(item => (ushort)item).ToArray();
            private readonly ushort[] m_MaxTemperatureSeen = Enumerable.Range(30, s_MaximumNumberOfCartridge).Select(item => (ushort)item).ToArray();
            private readonly uint[] m_VolumeOfInctions = Enumerable.Range(40, s_MaximumNumberOfCartridge).Select(item => (uint)item).ToArray();

            /// <summary>
            /// Every slot starts as Assigned.
            /// </summary>
            private readonly RfidConsumable.AssignmentState[] m_Assigned = new RfidConsumable.AssignmentState[s_MaximumNumberOfCartridge]
            {
                    RfidConsumable.AssignmentState.Assigned,
                    RfidConsumable.AssignmentState.Assigned,
                    RfidConsumable.AssignmentState.Assigned,
                    RfidConsumable.AssignmentState.Assigned,
                    RfidConsumable.AssignmentState.Assigned,
                    RfidConsumable.AssignmentState.Assigned,
                    RfidConsumable.AssignmentState.Assigned,
                    RfidConsumable.AssignmentState.Assigned,
                    RfidConsumable.AssignmentState.Assigned,
                    RfidConsumable.AssignmentState.Assigned,
            };

            /// <summary>
            /// Gets or sets the command's data
            /// </summary>
            internal IDictionary<int, CommandData> CommandsData { get; set; }

            /// <summary>
            /// State answered by the emulator getters. It starts with the reader Ready, memory
            /// access enabled, both scan statuses Ready, and region and approval at 0.
            /// </summary>
            private double m_InjectVolume = 1.234;
            private RfidReadyState m_RfidReadyState = RfidReadyState.Ready;
            private MemoryAccessState m_MemoryAccess = MemoryAccessState.Enable;
            private readonly ProductData[] m_ProductData = new ProductData[s_MaximumNumberOfCartridge];
            private int m_RescanStartIndex;
            private short m_RescanStatus = (short)RescanState.Ready;
            private short m_ScanUserDataStatus = (short)RescanState.Ready;
            private short m_Region = 0;
            private short m_Approve = 0;
            private short m_SaveUserDataStatus = (short)SaveUserData.Save;
            private short m_TagDataStale = 0x03C0;
            #endregion
        }

        #region Types

        /// <summary>
        /// Command key
        /// </summary>
        public enum CommandKey
        {
            /// <summary>
            /// Keys from 50 upward; lower keys hold product data at i * ProductDataCount + item.
            /// Implicit numbering gives RamUserData1 to 10 the values 51 to 60, InjectVolume 61 and
            /// Assigned1 to 10 the values 62 to 71. It continues with Ready 72, MemoryAccessEnable
            /// 76, ScanUserData 77, SaveUserData 78, TagDataStale 79, Region 80 and
            /// RealTimeUserDataTotalInjections 81.
            /// </summary>
            Rescan = 50,
            RamUserData1,
            RamUserData2,
            RamUserData3,
            RamUserData4,
            RamUserData5,
            RamUserData6,
            RamUserData7,
            RamUserData8,
            RamUserData9,
            RamUserData10,
            InjectVolume,
            Assigned1,
            Assigned2,
            Assigned3,
            Assigned4,
            Assigned5,
            Assigned6,
            Assigned7,
            Assigned8,
            Assigned9,
            Assigned10,
            Ready,
            Option,
            ModVersion,
            ModSerNo,
            MemoryAccessEnable,
            ScanUserData,
            SaveUserData,
            TagDataStale,
            Region,
            RealTimeUserDataTotalInjections,
            /// <summary>
            /// Each real-time block reserves ten keys: volume at 91, max flow rate at 101, max
            /// temperature at 111 and max pressure at 121, with Approve following at 131. Code adds
            /// a slot index to a block's first key, so this spacing must equal the slot count.
            /// </summary>
            RealTimeUserDataVolumeOfInjections = RealTimeUserDataTotalInjections + s_MaximumNumberOfCartridge,
            RealTimeUserDataMaxFlowRateSeen = RealTimeUserDataVolumeOfInjections + s_MaximumNumberOfCartridge,
            RealTimeUserDataMaxTemperatureSeen = RealTimeUserDataMaxFlowRateSeen + s_MaximumNumberOfCartridge,
            RealTimeUserDataMaxPressureSeen = RealTimeUserDataMaxTemperatureSeen + s_MaximumNumberOfCartridge,
            Approve = RealTimeUserDataMaxPressureSeen + s_MaximumNumberOfCartridge
        }

        private enum AssignmentCommand
        {
            /// <summary>
            /// Values written to a slot's Assigned setter: Assign sends 2 and Delete sends 3.
            /// </summary>
            Assign = 2,
            Delete
        }

        /// <summary>
        /// Names the two memory access commands and types the status property. Its Enable value is
        /// 0, while the command handlers pass 1 for enable and SendMemoryAccessCommand inverts that
        /// to 0.
        /// </summary>
        private enum MemoryAccessState
        {
            Enable = 0, // value on the interface
            Disable = 1
        }

        /// <summary>
        /// Shared by the Rescan and ScanUserData status properties. Scanning is also set locally
        /// when either scan is requested.
        /// </summary>
        private enum RescanState
        {
            Ready = 0,
            Scanning,
            ScanRequestRejected,
        }
        /// <summary>
        /// Twenty-five zones numbered 0 to 24, used as the named-value type of the region property.
        /// </summary>
        private enum Region
        {
            Zone_1 = 0,
            Zone_2,
            Zone_3,
            Zone_4,
            Zone_5,
            Zone_6,
            Zone_7,
            Zone_8,
            Zone_9,
            Zone_10,
            Zone_11,
            Zone_12,
            Zone_13,
            Zone_14,
            Zone_15,
            Zone_16,
            Zone_17,
            Zone_18,
            Zone_19,
            Zone_20,
            Zone_21,
            Zone_22,
            Zone_23,
            Zone_24,
            Zone_25,
        }

        /// <summary>
        /// RFID Ready state versus current firmware MVP
        /// </summary>
        private enum RfidReadyState
        {
            /// <summary>
            /// From UserDataNotScanned (8) upward, each value repeats the first eight with the "not
            /// scanned" part added. GetUserDataStatus depends on these values.
            /// </summary>
            Ready = 0,
            ScanActive,
            ProductDataAccessActive,
            ScanAndProductDataAccessActive,
            UserDataAccessActive,
            ScanAndUserDataAccessctive,
            ProductAndUserDataAccessActive,
            ScanAndProductAndUserDataAccessActive,
            UserDataNotScanned,
            UserDataNotScannedAndScanActive,
            UserDataNotScannedAndProductDataAccessActive,
            UserDataNotScannedAndScanAndProductDataAccessActive,
            UserDataNotScannedAndUserDataAccessActive,
            UserDataNotScannedAndScanAndUserDataAccessctive,
            UserDataNotScannedAndProductAndUserDataAccessActive,
            UserDataNotScannedScanAndProductAndUserDataAccessActive
        }

        /// <summary>
        /// Save (1) is the value SendSaveUserDataCommand writes and the emulator's initial save
        /// status.
        /// </summary>
        private enum SaveUserData
        {
            NoSave,
            Save,
        }
        #endregion
    }
}
