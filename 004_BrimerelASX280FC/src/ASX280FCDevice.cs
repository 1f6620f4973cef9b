/*
 * Drives one fraction collector through the DDK. Create builds the device, its property and
 * command symbols and its event hooks, and it must run before any other member is used. OnConnect
 * checks the model, pushes the current settings through Driver.Comm, reads the racks back and
 * starts a thread that polls the firmware version until OnDisconnect signals it. Setters and
 * commands send their value to the instrument and update the symbol only on a reply that starts
 * with "OK"; in simulation mode nothing is sent and the symbol is updated directly. During
 * preflight a PreflightVariables object kept in the run context's CustomData collects rack, mode
 * and tube settings, which Sync and End check and TransferPreflightToRun sends to the device. When
 * an integrated fraction collection engine exists, the six rack types and the collect mode become
 * a rack layout with numbered tubes, and the engine's collect events move the head and switch the
 * valve.
 */
using System;
using System.Globalization;
using System.Threading;
using Brimerel.ASX280FC.Properties;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Common;

namespace Brimerel.ASX280FC
{
    /// <summary>
    /// Holds the state of one device instance. Create must run first because it sets m_Ddk,
    /// m_Device and every symbol field that the handlers, OnConnect and the preflight methods use
    /// without a null check. The driver passed to the constructor supplies the simulation flag, the
    /// Comm object and the disconnect call.
    /// </summary>
    internal class ASX280FCDevice : IDisposable
    {
        #region Constants that define Symbol names

        /// <summary>
        /// These are the names the symbols are created with on the device. Changing a value
        /// therefore renames the symbol as the rest of the system sees it.
        /// </summary>
        private const string FirmwareVersionProperty = "FirmwareVersion";
        private const string CollectModeProperty = "CollectMode";
        private const string MovementModeProperty = "MovementMode";
        private const string TubePositionProperty = "TubePosition";
        private const string ValveProperty = "Valve";
        /// <summary>
        /// The rack names serve twice: as property names and as the parameter names of the Rack
        /// command. OnPreflightRack finds the parameters again with FindParameter under these same
        /// strings.
        /// </summary>
        private const string Rack1Property = "Rack1";
        private const string Rack2Property = "Rack2";
        private const string Rack3Property = "Rack3";
        private const string Rack4Property = "Rack4";
        private const string Rack5Property = "Rack5";
        private const string Rack6Property = "Rack6";

        private const string MoveToRinsePosOnSeqEndProperty = "MoveToRinsePosOnSeqEnd";

        private const string MoveToCommand = "MoveTo";
        private const string RackCommand = "Rack";
        private const string RinsePositionCommand = "RinsePosition";

        #endregion

        /// <summary>
        /// This is the timeout for m_ResetEvent.WaitOne in WorkerThreadBody. The connection check
        /// therefore repeats every 10 s unless OnDisconnect sets the event sooner.
        /// </summary>
        private const int StatusUpdateIntervalMilliSec = 10000;

        /// <summary>
        /// OnConnect compares the parsed firmware string with this value and only warns, it does
        /// not refuse. For example "1.02" parses to 1.02, which is less than 1.03, so a warning is
        /// audited and the connection still goes ahead.
        /// </summary>
        private const float RecommendedFirmwareVersion = 1.03f;

        /// <summary>
        /// ReplyIsOk compares only this many leading characters with "OK". Any reply that begins
        /// with "OK", whatever follows, counts as success.
        /// </summary>
        private const int OkReplyLength = 2;

        //  The hard coded tub width and tube height is given in mm.
        //  1.8mm is the value used for the special 96 wps with the 2mL tubes. This assumption
        //  is also used if the 96 wps rack is used.
        private const double TubeWidth = 1.8;   //  x-width of a tube 
        private const double TubeHeight = 1.8;  //  y-height of a tube

        //  The size of the device in millimeters
        private const double DeviceXSizeMillimeters = 212.5;
        /// <summary>
        /// These are the upper bounds of the x and y parameters of the MoveTo command built in
        /// CreateCommandSymbols. Both ranges start at 0, and OnMoveTo scales the values before
        /// sending them.
        /// </summary>
        private const double DeviceYSizeMillimeters = 262.5;

        /// <summary>
        /// This is the range of the TubePosition symbol. 384 is 4 × 96, the largest total
        /// GetMaxTubePosition reaches for a combination CheckRackSettings accepts: four 96 or 54
        /// position racks with racks 5 and 6 unused.
        /// </summary>
        private const int MinimumTubePosition = 1;
        private const int MaximumTubePosition = 384;

        /// <summary>
        /// This is the length limit of the string type given to the FirmwareVersion symbol in
        /// CreatePropertySymbols.
        /// </summary>
        private const int FirmwareVersionStringLength = 100;

        //  Coordinates of rinse position in mm
        private const double RinsePositionXCoordinateMillimeters = 0.0;
        /// <summary>
        /// SendRinsePositionCommand passes these coordinates straight to Comm.MoveTo, with no
        /// scaling step in between.
        /// </summary>
        private const double RinsePositionYCoordinateMillimeters = 0.0;

        /// <summary>
        /// This is the number of rack slots. Every rack array built in this class has this length,
        /// and a rack set counts as complete only when all six entries are non-null.
        /// </summary>
        private const int MaximumNumberOfRacks = 6;

        //  Index for the corresponding rack, zero-based
        private const int Rack2ZeroBasedIndex = 1;
        /// <summary>
        /// These constants address slots 2 to 6 in the rack arrays, where index 0 holds Rack1. The
        /// rack checks and AllRacksNotUsed take them as range bounds.
        /// </summary>
        private const int Rack3ZeroBasedIndex = 2;
        private const int Rack4ZeroBasedIndex = 3;
        private const int Rack5ZeroBasedIndex = 4;
        private const int Rack6ZeroBasedIndex = 5;

        //  Length of "Error:001" is 9
        private const int DeviceErrorPrefixLength = 9;

        #region Members

        /// <summary>
        /// Create sets this field. It is used to build the value types of the symbols and is handed
        /// to each new PreflightVariables.
        /// </summary>
        private IDDK                            m_Ddk;
        /// <summary>
        /// This is the device Create returns. It is either a plain device or an
        /// IFractionCollection, and SetTrayConfigurationInFractionCollectionDevice tells the two
        /// apart by casting.
        /// </summary>
        private IDevice                         m_Device;

        private readonly ASX280FCDriver         m_Driver;

        /// <summary>
        /// The builder exists only when Create makes a fraction collection device. Every later
        /// method reads a null here as "no integrated engine" and skips building the tray layout.
        /// </summary>
        private IRackLayoutDescriptionBuilder   m_RackLayoutBuilder;
        /// <summary>
        /// UpdateTrayDescription caches its last layout and tube total in these fields. They reach
        /// the fraction collection engine only when SetTrayConfigurationInFractionCollectionDevice
        /// runs.
        /// </summary>
        private string                          m_FractionTrayDescription;
        private int                             m_TotalNumberOfTubes;

        //  This is the ManualResetEvent that is used to ask the WorkerThread to exit
        private ManualResetEvent                m_ResetEvent = new ManualResetEvent(false);

        private IStringProperty                 m_SymbolModelNo;
        private IStringProperty                 m_SymbolFirmwareVersion;
        private IIntProperty                    m_SymbolCollectMode;
        private IIntProperty                    m_SymbolMovementMode;
        private IIntProperty                    m_SymbolTubePosition;
        private IIntProperty                    m_SymbolValve;
        private IIntProperty                    m_SymbolRack1;
        private IIntProperty                    m_SymbolRack2;
        private IIntProperty                    m_SymbolRack3;
        private IIntProperty                    m_SymbolRack4;
        private IIntProperty                    m_SymbolRack5;
        private IIntProperty                    m_SymbolRack6;
        private IIntProperty                    m_SymbolMoveToRinsePosOnSeqEnd;
        private ICommand                        m_SymbolMoveTo;
        private ICommand                        m_SymbolRack;
        private ICommand                        m_SymbolReset;
        private ICommand                        m_SymbolRinsePosition;

        /// <summary>
        /// OnConnect starts this thread, and only outside simulation. OnDisconnect asks it to stop
        /// through ThreadBreak and m_ResetEvent but does not wait for it to end.
        /// </summary>
        public Thread                           m_WorkerThread;

        #endregion

        #region Properties

        public ASX280FCDriver Driver        { get { return m_Driver; } }
        public IDevice        Device        { get { return m_Device; } }

        /// <summary>
        /// This flag is the loop condition of WorkerThreadBody. OnConnect clears it before starting
        /// the thread; OnDisconnect and a failed firmware poll set it.
        /// </summary>
        public bool           ThreadBreak   { get; set; }

        #endregion

        /// <summary>
        /// The constructor only stores the driver. The device and all symbols exist only after
        /// Create.
        /// </summary>
        public ASX280FCDevice(ASX280FCDriver driver)
        {
            m_Driver = driver;
        }

        #region Enums

        /// <summary>
        /// The integer values go unchanged to the CollectMode symbol and to Comm.SetCollectMode.
        /// UpdateTrayDescription reads them back to choose rotation and numbering.
        /// </summary>
        public enum CollectType
        {
            Vertical    =   1,
            SawVertical =   2,
        }

        public enum MovementModeType
        {
            Interrupt   =   0,
            Continue    =   1,
        }

        public enum ValveType
        {
            Drain       =   0,
            Collect     =   1,
        }

        /// <summary>
        /// These integers are what the rack symbols, the Comm.Rack call and Comm.GetRacks carry.
        /// They equal the tube count for most types but not for 40Pos_WPS (41), 60Pos_Foxy (61) or
        /// 96Pos_Foxy (97), so tube counts must come from GetNumberOfTubes and never from the enum
        /// value.
        /// </summary>
        public enum RackType
        {
            RackNotUsed             =   0,
            RackBottle              =   6,
            Rack10PosWps            =   10,
            Rack21Pos               =   21,
            Rack22PosWps            =   22,
            Rack24Pos               =   24,
            Rack36PosFoxy           =   36,
            Rack40Pos               =   40,
            Rack40PosWps            =   41,
            Rack54Pos               =   54,
            Rack60Pos               =   60,
            Rack60PosFoxy           =   61,
            Rack72PosFoxy           =   72,
            Rack90Pos               =   90,
            Rack96Pos               =   96,
            Rack96PosFoxy           =   97,
        }

        #endregion

        /// <summary>
        /// This is per-run scratch state for preflight. The nullable fields hold the value each
        /// setting will have, with null meaning unknown. The WasAssigned flags record whether the
        /// program set that value, and they decide whether the Sync, End and Transfer checks run at
        /// all.
        /// </summary>
        private class PreflightVariables
        {
            private readonly IDDK m_Ddk;

            #region Assigned Symbol Values

            public CollectType?      CollectMode;
            public MovementModeType? MovementMode;
            public int?              TubePosition;
            public RackType?         Rack1;
            public RackType?         Rack2;
            public RackType?         Rack3;
            public RackType?         Rack4;
            public RackType?         Rack5;
            public RackType?         Rack6;

            #endregion

            #region Ensemble wide Settings (will be assigned later)

            /// <summary>
            /// The rack flags stay set for the whole preflight. Device_OnPreflightLatch clears the
            /// collect mode, movement mode and tube position flags at every latch, so Sync
            /// re-checks those three only for assignments made since the last latch.
            /// </summary>
            public bool CollectModeWasAssigned;
            public bool MovementModeWasAssigned;
            public bool TubePositionWasAssigned;
            public bool Rack1WasAssigned;
            public bool Rack2WasAssigned;
            public bool Rack3WasAssigned;
            public bool Rack4WasAssigned;
            public bool Rack5WasAssigned;
            public bool Rack6WasAssigned;

            #endregion

            #region Constructor
            internal PreflightVariables(IDDK ddk)
            {
                m_Ddk = ddk;
            }
            #endregion
        }

        #region IDisposable Members

        /// <summary>
        /// This is the dispose pattern without a finalizer in this class, so only the disposing
        /// branch does any work.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The wait handle is closed once. Setting the field to null makes a second Dispose call do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_ResetEvent != null)
                {
                    m_ResetEvent.Close();
                    m_ResetEvent = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds the device and every symbol and must be called once, before connecting. If
        /// maximumNumberOfDetectionChannels is 0, a plain device is created with no rack layout
        /// builder and no collect events. Any other value creates a fraction collection device
        /// whose start, switch and end events drive the tube position and the valve. The rack types
        /// are built here because the rack properties and the Rack command parameters share them.
        /// </summary>
        internal IDevice Create(IDDK cmDDK, string name, int maximumNumberOfDetectionChannels)
        {
            m_Ddk = cmDDK;

            bool fractionCollectionHasIntegratedFCEngine;

            //  Create the device. If we have a diverter valve, the device is treated as fraction collection device.
            //  This yields some prebuilt features.
            if (maximumNumberOfDetectionChannels == 0)
            {
                m_Device = cmDDK.CreateDevice(name, Properties.Resources.FractionCollectorDevice);
                fractionCollectionHasIntegratedFCEngine = false;
            }
            else
            {
                m_Device = cmDDK.CreateFractionCollection(name, "FractionCollection.", true, maximumNumberOfDetectionChannels);
                IFractionCollection fractionCollection = m_Device as IFractionCollection;
                // These three handlers are the only way the engine's collection steps reach the
                // hardware: each one sets the tube position and the valve through
                // UpdateTubePosition and UpdateValve.
                fractionCollection.OnStartCollect += Device_OnStartCollect;
                fractionCollection.OnSwitchTube += Device_OnSwitchTube;
                fractionCollection.OnEndCollect += Device_OnEndCollect;
                m_RackLayoutBuilder = fractionCollection.CreateRackLayoutDescriptionBuilder();
                fractionCollectionHasIntegratedFCEngine = true;
            }

            #region Device events

            // Device_OnPreflightBegin has to run before the other preflight handlers, because the
            // property handlers, the command handler, Latch, Sync, End and Transfer all cast
            // CustomData to the PreflightVariables it stores there.
            m_Device.OnPreflightBegin           += Device_OnPreflightBegin;
            m_Device.OnPreflightEnd             += Device_OnPreflightEnd;
            m_Device.OnPreflightLatch           += Device_OnPreflightLatch;
            m_Device.OnPreflightSync            += Device_OnPreflightSync;
            m_Device.OnTransferPreflightToRun   += Device_OnTransferPreflightToRun;
            m_Device.OnBroadcast                += Device_OnBroadcast;
            m_Device.OnSequenceEnd              += Device_OnSequenceEnd;

            #endregion


#region Properties

            #region Rack Int Types

            // Rack 1 accepts every RackType. The range 0 to 97 covers the largest value,
            // 96Pos_Foxy, and NamedValuesOnly limits input to the listed names instead of any
            // integer in that range.
            ITypeInt rack1Type = m_Ddk.CreateInt(0, 97);
            rack1Type.AddNamedValue("NotUsed", (int)RackType.RackNotUsed);
            rack1Type.AddNamedValue("Bottle", (int)RackType.RackBottle);
            rack1Type.AddNamedValue("10Pos_WPS", (int)RackType.Rack10PosWps);
            rack1Type.AddNamedValue("21Pos", (int)RackType.Rack21Pos);
            rack1Type.AddNamedValue("22Pos_WPS", (int)RackType.Rack22PosWps);
            rack1Type.AddNamedValue("24Pos", (int)RackType.Rack24Pos);
            rack1Type.AddNamedValue("36Pos_Foxy", (int)RackType.Rack36PosFoxy);
            rack1Type.AddNamedValue("40Pos", (int)RackType.Rack40Pos);
            rack1Type.AddNamedValue("40Pos_WPS", (int)RackType.Rack40PosWps);
            rack1Type.AddNamedValue("54Pos", (int)RackType.Rack54Pos);
            rack1Type.AddNamedValue("60Pos", (int)RackType.Rack60Pos);
            rack1Type.AddNamedValue("60Pos_Foxy", (int)RackType.Rack60PosFoxy);
            rack1Type.AddNamedValue("72Pos_Foxy", (int)RackType.Rack72PosFoxy);
            rack1Type.AddNamedValue("90Pos", (int)RackType.Rack90Pos);
            rack1Type.AddNamedValue("96Pos", (int)RackType.Rack96Pos);
            rack1Type.AddNamedValue("96Pos_Foxy", (int)RackType.Rack96PosFoxy);
            rack1Type.NamedValuesOnly = true;


            // Rack 2 leaves out the 36, 60 and 72 position Foxy types, which CheckRackSettings
            // allows only as a single rack in slot 1. It keeps 96Pos_Foxy, which may appear twice.
            ITypeInt rack2Type = m_Ddk.CreateInt(0, 97);
            rack2Type.AddNamedValue("NotUsed", (int)RackType.RackNotUsed);
            rack2Type.AddNamedValue("Bottle", (int)RackType.RackBottle);
            rack2Type.AddNamedValue("10Pos_WPS", (int)RackType.Rack10PosWps);
            rack2Type.AddNamedValue("21Pos", (int)RackType.Rack21Pos);
            rack2Type.AddNamedValue("22Pos_WPS", (int)RackType.Rack22PosWps);
            rack2Type.AddNamedValue("24Pos", (int)RackType.Rack24Pos);
            rack2Type.AddNamedValue("40Pos", (int)RackType.Rack40Pos);
            rack2Type.AddNamedValue("40Pos_WPS", (int)RackType.Rack40PosWps);
            rack2Type.AddNamedValue("54Pos", (int)RackType.Rack54Pos);
            rack2Type.AddNamedValue("60Pos", (int)RackType.Rack60Pos);
            rack2Type.AddNamedValue("90Pos", (int)RackType.Rack90Pos);
            rack2Type.AddNamedValue("96Pos", (int)RackType.Rack96Pos);
            rack2Type.AddNamedValue("96Pos_Foxy", (int)RackType.Rack96PosFoxy);
            rack2Type.NamedValuesOnly = true;


            // Racks 3 and 4 share one type limited to unused, Bottle, the three WPS types, 54Pos
            // and 96Pos. These are the types CheckRackSettings allows beyond slot 2, so the upper
            // bound is 96.
            ITypeInt rack3And4Type = m_Ddk.CreateInt(0, 96);
            rack3And4Type.AddNamedValue("NotUsed", (int)RackType.RackNotUsed);
            rack3And4Type.AddNamedValue("Bottle", (int)RackType.RackBottle);
            rack3And4Type.AddNamedValue("10Pos_WPS", (int)RackType.Rack10PosWps);
            rack3And4Type.AddNamedValue("22Pos_WPS", (int)RackType.Rack22PosWps);
            rack3And4Type.AddNamedValue("40Pos_WPS", (int)RackType.Rack40PosWps);
            rack3And4Type.AddNamedValue("54Pos", (int)RackType.Rack54Pos);
            rack3And4Type.AddNamedValue("96Pos", (int)RackType.Rack96Pos);
            rack3And4Type.NamedValuesOnly = true;


            // Racks 5 and 6 can only be unused or Bottle. A full set of bottles is the only
            // combination CheckRackSettings lets occupy slots 5 and 6.
            ITypeInt rack5And6Type = m_Ddk.CreateInt(0, 6);
            rack5And6Type.AddNamedValue("NotUsed", (int)RackType.RackNotUsed);
            rack5And6Type.AddNamedValue("Bottle", (int)RackType.RackBottle);
            rack5And6Type.NamedValuesOnly = true;

            #endregion

            // The integrated-engine flag is passed so that TubePosition becomes read-only when the
            // engine's events choose the tube.
            CreatePropertySymbols(rack1Type, rack2Type, rack3And4Type, rack5And6Type, fractionCollectionHasIntegratedFCEngine);

#endregion


#region Commands

            CreateCommandSymbols(rack1Type, rack2Type, rack3And4Type, rack5And6Type);

#endregion

            return m_Device;
        }

        /// <summary>
        /// Creates each property with its type, audit level and starting value, then attaches its
        /// set and preflight handlers. The starting values are SawVertical collect mode, Interrupt
        /// movement, tube 1, valve Drain, racks unused except Rack1 = 96Pos in simulation, and
        /// "Yes" for moving to the rinse position at sequence end. With a layout builder present,
        /// the tray is built and pushed once all racks exist.
        /// </summary>
        private void CreatePropertySymbols(ITypeInt rack1Type, ITypeInt rack2Type, ITypeInt rack3And4Type, ITypeInt rack5And6Type, bool integratedFCEngine)
        {
            m_SymbolModelNo = m_Device.CreateStandardProperty(StandardPropertyID.ModelNumber, m_Ddk.CreateString(32));
            m_SymbolModelNo.AuditLevel = (AuditLevel)(-48);

            m_SymbolFirmwareVersion = m_Device.CreateProperty(FirmwareVersionProperty, Resources.Description_FirmwareVersion, m_Ddk.CreateString(FirmwareVersionStringLength));
            m_SymbolFirmwareVersion.AuditLevel = (AuditLevel)(-48);


            ITypeInt collectModeType = m_Ddk.CreateInt((int)CollectType.Vertical, (int)CollectType.SawVertical);
            collectModeType.AddNamedValue("Vertical", (int)CollectType.Vertical);
            collectModeType.AddNamedValue("SawVertical", (int)CollectType.SawVertical);
            m_SymbolCollectMode = m_Device.CreateProperty(CollectModeProperty, Resources.Description_CollectMode, collectModeType);
            m_SymbolCollectMode.AuditLevel = (AuditLevel)(-16);
            // SawVertical together with the default Interrupt movement mode is a pair
            // Device_OnPreflightSync accepts. Only SawVertical together with Continue is reported
            // as an error.
            m_SymbolCollectMode.Update((int)CollectType.SawVertical);
            m_SymbolCollectMode.OnSetProperty += collectMode_OnSetProperty;
            m_SymbolCollectMode.OnPreflightSetProperty += collectMode_OnPreflightSetProperty;


            ITypeInt movementModeType = m_Ddk.CreateInt((int)MovementModeType.Interrupt, (int)MovementModeType.Continue);
            movementModeType.AddNamedValue("Interrupt", (int)MovementModeType.Interrupt);
            movementModeType.AddNamedValue("Continue", (int)MovementModeType.Continue);
            m_SymbolMovementMode = m_Device.CreateProperty(MovementModeProperty, Resources.Description_MovementMode, movementModeType);
            m_SymbolMovementMode.AuditLevel = (AuditLevel)(-16);
            m_SymbolMovementMode.Update((int)MovementModeType.Interrupt);
            m_SymbolMovementMode.OnSetProperty += movementMode_OnSetProperty;
            m_SymbolMovementMode.OnPreflightSetProperty += movementMode_OnPreflightSetProperty;


            m_SymbolTubePosition = m_Device.CreateProperty(TubePositionProperty, Resources.Description_TubePosition, m_Ddk.CreateInt(MinimumTubePosition, MaximumTubePosition));
            m_SymbolTubePosition.AuditLevel = (AuditLevel)(-16);
            m_SymbolTubePosition.Update(MinimumTubePosition);
            // With an integrated engine the engine's collect events choose the tube, so the symbol
            // is not writeable and has no set handlers. UpdateTubePosition still updates its
            // value.
            m_SymbolTubePosition.Writeable = !integratedFCEngine;
            if (!integratedFCEngine)
            {
                m_SymbolTubePosition.OnSetProperty += tubePosition_OnSetProperty;
                m_SymbolTubePosition.OnPreflightSetProperty += tubePosition_OnPreflightSetProperty;
            }


            ITypeInt valveType = m_Ddk.CreateInt((int)ValveType.Drain, (int)ValveType.Collect);
            valveType.AddNamedValue("Drain", (int)ValveType.Drain);
            valveType.AddNamedValue("Collect", (int)ValveType.Collect);
            m_SymbolValve = m_Device.CreateProperty(ValveProperty, Resources.Description_Valve, valveType);
            m_SymbolValve.AuditLevel = (AuditLevel)(-16);
            m_SymbolValve.Update((int)ValveType.Drain);
            // The valve has a direct set handler only. No preflight handler is attached, so no
            // timing check is made on it during preflight.
            m_SymbolValve.OnSetProperty += valve_OnSetProperty;

            m_SymbolRack1 = m_Device.CreateProperty(Rack1Property, Resources.Description_Rack1, rack1Type);
            m_SymbolRack1.AuditLevel = (AuditLevel)(-16);
            //  During simulation mode, set Rack1 to 96 Position rack, otherwise to the default value of RackNotUsed.
            if (Driver.SimulationMode)
            {
                m_SymbolRack1.Update((int)RackType.Rack96Pos);
            }
            else
            {
                m_SymbolRack1.Update((int)RackType.RackNotUsed);
            }

            // No rack symbol gets an OnSetProperty handler. The racks reach the device through
            // Device_OnTransferPreflightToRun, which sends all six in one Comm.Rack call.
            m_SymbolRack1.OnPreflightSetProperty += rack1_OnPreflightSetProperty;


            m_SymbolRack2 = m_Device.CreateProperty(Rack2Property, Resources.Description_Rack2, rack2Type);
            m_SymbolRack2.AuditLevel = (AuditLevel)(-16);
            m_SymbolRack2.Update((int)RackType.RackNotUsed);
            m_SymbolRack2.OnPreflightSetProperty += rack2_OnPreflightSetProperty;


            m_SymbolRack3 = m_Device.CreateProperty(Rack3Property, Resources.Description_Rack3, rack3And4Type);
            m_SymbolRack3.AuditLevel = (AuditLevel)(-16);
            m_SymbolRack3.Update((int)RackType.RackNotUsed);
            m_SymbolRack3.OnPreflightSetProperty += rack3_OnPreflightSetProperty;


            m_SymbolRack4 = m_Device.CreateProperty(Rack4Property, Resources.Description_Rack4, rack3And4Type);
            m_SymbolRack4.AuditLevel = (AuditLevel)(-16);
            m_SymbolRack4.Update((int)RackType.RackNotUsed);
            m_SymbolRack4.OnPreflightSetProperty += rack4_OnPreflightSetProperty;


            m_SymbolRack5 = m_Device.CreateProperty(Rack5Property, Resources.Description_Rack5, rack5And6Type);
            m_SymbolRack5.AuditLevel = (AuditLevel)(-16);
            m_SymbolRack5.Update((int)RackType.RackNotUsed);
            m_SymbolRack5.OnPreflightSetProperty += rack5_OnPreflightSetProperty;


            m_SymbolRack6 = m_Device.CreateProperty(Rack6Property, Resources.Description_Rack6, rack5And6Type);
            m_SymbolRack6.AuditLevel = (AuditLevel)(-16);
            m_SymbolRack6.Update((int) RackType.RackNotUsed);
            m_SymbolRack6.OnPreflightSetProperty += rack6_OnPreflightSetProperty;


            // This must follow the creation of all rack symbols and the collect mode symbol,
            // because UpdateTrayDescription reads them. In simulation Rack1 is 96Pos and the rest
            // are unused, giving one tray of 96 tubes. Otherwise all racks are unused, so no tray
            // is added and the total is 0.
            if (m_RackLayoutBuilder != null)
            {
                UpdateTrayDescription();
                SetTrayConfigurationInFractionCollectionDevice();
            }


            ITypeInt moveToRinsePosOnSeqEnd = m_Ddk.CreateInt(0, 1);
            moveToRinsePosOnSeqEnd.AddNamedValue("No",  0);
            moveToRinsePosOnSeqEnd.AddNamedValue("Yes", 1);
            m_SymbolMoveToRinsePosOnSeqEnd = m_Device.CreateProperty(MoveToRinsePosOnSeqEndProperty, Resources.Description_MoveToRinsePosOnSeqEnd, moveToRinsePosOnSeqEnd);
            m_SymbolMoveToRinsePosOnSeqEnd.AuditLevel = (AuditLevel)(-16);
            // The default of 1 makes Device_OnSequenceEnd drain, move to the rinse position and
            // set the valve back to Collect after every sequence, until the value is set to No.
            m_SymbolMoveToRinsePosOnSeqEnd.Update(1);
            m_SymbolMoveToRinsePosOnSeqEnd.OnSetProperty += moveToRinsePosOnSeqEnd_OnSetProperty;
            m_SymbolMoveToRinsePosOnSeqEnd.OnPreflightSetProperty += moveToRinsePosOnSeqEnd_OnPreflightSetProperty;
        }

        /// <summary>
        /// Creates MoveTo with x and y limited to the device size in millimetres, the Rack command,
        /// the standard Reset command and RinsePosition. Rack has only a preflight handler: its
        /// parameters go into PreflightVariables, and Device_OnTransferPreflightToRun sends them to
        /// the device.
        /// </summary>
        private void CreateCommandSymbols(ITypeInt rack1Type, ITypeInt rack2Type, ITypeInt rack3And4Type, ITypeInt rack5And6Type)
        {
            ITypeDouble xTyp = m_Ddk.CreateDouble(0.0, DeviceXSizeMillimeters, 1);
            xTyp.Unit = PhysicalUnits.GetLocalizedName(PhysicalUnits.Unit.millimeter);
            ITypeDouble yTyp = m_Ddk.CreateDouble(0.0, DeviceYSizeMillimeters, 1);
            yTyp.Unit = PhysicalUnits.GetLocalizedName(PhysicalUnits.Unit.millimeter);

            m_SymbolMoveTo = m_Device.CreateCommand(MoveToCommand, Resources.Description_MoveTo);
            m_SymbolMoveTo.AuditLevel = (AuditLevel)(-48);
            m_SymbolMoveTo.AddParameter("x", Resources.Description_MoveToX, xTyp);
            m_SymbolMoveTo.AddParameter("y", Resources.Description_MoveToY, yTyp);
            m_SymbolMoveTo.OnCommand += OnMoveTo;


            m_SymbolRack = m_Device.CreateCommand(RackCommand, Resources.Description_Rack);
            m_SymbolRack.AuditLevel = (AuditLevel)(-64);
            m_SymbolRack.AddParameter(Rack1Property, Resources.Description_Rack1, rack1Type);
            m_SymbolRack.AddParameter(Rack2Property, Resources.Description_Rack2, rack2Type);
            m_SymbolRack.AddParameter(Rack3Property, Resources.Description_Rack3, rack3And4Type);
            m_SymbolRack.AddParameter(Rack4Property, Resources.Description_Rack4, rack3And4Type);
            m_SymbolRack.AddParameter(Rack5Property, Resources.Description_Rack5, rack5And6Type);
            m_SymbolRack.AddParameter(Rack6Property, Resources.Description_Rack6, rack5And6Type);
            m_SymbolRack.OnPreflightCommand += OnPreflightRack;


            m_SymbolReset = m_Device.CreateStandardCommand(StandardCommandID.Reset);
            m_SymbolReset.AuditLevel = (AuditLevel)(-16);
            m_SymbolReset.OnCommand += OnReset;

            m_SymbolRinsePosition = m_Device.CreateCommand(RinsePositionCommand, Resources.Description_RinsePosition);
            m_SymbolRinsePosition.AuditLevel = (AuditLevel)(-16);
            m_SymbolRinsePosition.OnCommand += OnRinsePosition;
        }

        /// <summary>
        /// Each preflight property handler below uses the shared timing check in
        /// HandleOnPreflightSetProperty. When the check passes, the lambda stores the new value in
        /// this run's PreflightVariables and marks it assigned. Collect mode, movement mode and the
        /// racks report late settings as errors.
        /// </summary>
        private void collectMode_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            HandleOnPreflightSetProperty(args, AuditLevel.Error, Resources.Collect_mode_invalid_unless_initial, (pfVars, value) =>
                                                                                                                 {
                                                                                                                     pfVars.CollectMode = (CollectType?)value;
                                                                                                                     pfVars.CollectModeWasAssigned = true;
                                                                                                                 });
        }

        private void movementMode_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            HandleOnPreflightSetProperty(args, AuditLevel.Error, Resources.Movement_mode_invalid_unless_initial, (pfVars, value) =>
                                                                                                                    {
                                                                                                                        pfVars.MovementMode = (MovementModeType?)value;
                                                                                                                        pfVars.MovementModeWasAssigned = true;
                                                                                                                    });
        }

        /// <summary>
        /// This handler is attached only without an integrated engine. A late tube position gets
        /// only a warning, but because the lambda is then skipped, that value is never assigned and
        /// is not checked in Sync.
        /// </summary>
        private void tubePosition_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            HandleOnPreflightSetProperty(args, AuditLevel.Warning, Resources.TubePosition_only_in_initial, (pfVars, value) =>
                                                                                                             {
                                                                                                                 pfVars.TubePosition = value;
                                                                                                                 pfVars.TubePositionWasAssigned = true;
                                                                                                             });
        }
        
        private void rack1_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            HandleOnPreflightSetProperty(args, AuditLevel.Error, Resources.Rack1_invalid_unless_initial, (pfVars, value) =>
                                                                                                          {
                                                                                                              pfVars.Rack1 = (RackType?)value;
                                                                                                              pfVars.Rack1WasAssigned = true;
                                                                                                          });
        }

        private void rack2_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            HandleOnPreflightSetProperty(args, AuditLevel.Error, Resources.Rack2_invalid_unless_initial, (pfVars, value) =>
                                                                                                          {
                                                                                                              pfVars.Rack2 = (RackType?)value;
                                                                                                              pfVars.Rack2WasAssigned = true;
                                                                                                          });
        }

        private void rack3_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            HandleOnPreflightSetProperty(args, AuditLevel.Error, Resources.Rack3_invalid_unless_initial, (pfVars, value) =>
                                                                                                          {
                                                                                                              pfVars.Rack3 = (RackType?)value;
                                                                                                              pfVars.Rack3WasAssigned = true;
                                                                                                          });
        }

        private void rack4_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            HandleOnPreflightSetProperty(args, AuditLevel.Error, Resources.Rack4_invalid_unless_initial, (pfVars, value) =>
                                                                                                          {
                                                                                                              pfVars.Rack4 = (RackType?)value;
                                                                                                              pfVars.Rack4WasAssigned = true;
                                                                                                          });
        }

        private void rack5_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            HandleOnPreflightSetProperty(args, AuditLevel.Error, Resources.Rack5_invalid_unless_initial, (pfVars, value) =>
                                                                                                          {
                                                                                                              pfVars.Rack5 = (RackType?)value;
                                                                                                              pfVars.Rack5WasAssigned = true;
                                                                                                          });
        }

        private void rack6_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            HandleOnPreflightSetProperty(args, AuditLevel.Error, Resources.Rack6_invalid_unless_initial, (pfVars, value) =>
                                                                                                          {
                                                                                                              pfVars.Rack6 = (RackType?)value;
                                                                                                              pfVars.Rack6WasAssigned = true;
                                                                                                          });
        }

        /// <summary>
        /// This handler only checks timing. The value is not stored in PreflightVariables, and no
        /// preflight check reads it.
        /// </summary>
        private void moveToRinsePosOnSeqEnd_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            IsEmergencyOrInitial(args.RunContext, AuditLevel.Error, Resources.MoveToRinsePosOnSeqEnd_invalid_unless_initial);
        }

        //  Audit Error:001, Error:002, etc. In case of an unknown error, Resources.Unknown_error is audited.
        private void ReportError(string deviceError)
        {
            // Replies shorter than the 9-character prefix, including the empty string, keep this
            // generic message with the raw reply filled in. Longer replies are looked up by their
            // first nine characters, and any code not listed, such as "Error:004", becomes
            // Unknown_error.
            string errorMessage = string.Format(Resources.InvalidResponseReceivedFmt, deviceError);

            if (deviceError.Length >= DeviceErrorPrefixLength)
            {
                switch (deviceError.Substring(0, DeviceErrorPrefixLength))
                {
                    case "Error:001":
                        errorMessage = Resources.Illegal_or_missing_parameter;
                        break;
                    case "Error:002":
                        errorMessage = Resources.XAxis_out_of_range;
                        break;
                    case "Error:003":
                        errorMessage = Resources.YAxis_out_of_range;
                        break;
                    case "Error:006":
                        errorMessage = Resources.Last_tube_reached;
                        break;
                    case "Error:009":
                        errorMessage = Resources.XYAxis_moved_to_home_position;
                        break;
                    case "Error:010":
                        errorMessage = Resources.Serial_connection_timed_out;
                        break;
                    case "Error:013":
                        errorMessage = Resources.Maximum_Y_position_value;
                        break;
                    case "Error:014":
                        errorMessage = Resources.Maximum_X_position_value;
                        break;
                    case "Error:016":
                        errorMessage = Resources.No_racks_configured;
                        break;
                    case "Error:017":
                        errorMessage = Resources.Invalid_rack_setup_configured;
                        break;
                    case "Error:038":
                        errorMessage = Resources.Available_Tubes_Exhausted;
                        break;
                    default:
                        errorMessage = Resources.Unknown_error;
                        break;
                }
            }

            // Every reply that is not OK ends here at Abort level, whichever caller sent the
            // command.
            m_Device.AuditMessage(AuditLevel.Abort, errorMessage);
        }

        /// <summary>
        /// Outside simulation the new mode goes out through Comm.SetCollectMode, and the symbol
        /// changes only if the reply is OK; in simulation the symbol changes directly. A null
        /// NewValue sends nothing, so outside simulation the empty reply fails ReplyIsOk and ends
        /// in ReportError.
        /// </summary>
        private void collectMode_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            string reply = string.Empty;

            if (!Driver.SimulationMode)
            {
                if (setIntPropertyEventArgs.NewValue != null)
                {
                    reply = Driver.Comm.SetCollectMode(setIntPropertyEventArgs.NewValue.Value);
                }
            }

            if (Driver.SimulationMode || ReplyIsOk(reply))
            {
                if (setIntPropertyEventArgs.NewValue != null)
                {
                    m_SymbolCollectMode.Update(setIntPropertyEventArgs.NewValue);
                }

                // The tray is rebuilt because rotation and tube numbering depend on the collect
                // mode. The new description is only cached; it reaches the engine through
                // SetTrayConfigurationInFractionCollectionDevice.
                if (m_RackLayoutBuilder != null)
                    UpdateTrayDescription();
            }
            else
            {
                ReportError(reply);
            }
        }

        /// <summary>
        /// Works like the collect mode setter but calls Comm.SetMovementMode. It does not rebuild
        /// the tray, because UpdateTrayDescription never reads the movement mode.
        /// </summary>
        private void movementMode_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            string reply = string.Empty;

            if (!Driver.SimulationMode)
            {
                if (setIntPropertyEventArgs.NewValue != null)
                {
                    reply = Driver.Comm.SetMovementMode(setIntPropertyEventArgs.NewValue.Value);
                }
            }

            if (Driver.SimulationMode || ReplyIsOk(reply))
            {
                if (setIntPropertyEventArgs.NewValue != null)
                {
                    m_SymbolMovementMode.Update(setIntPropertyEventArgs.NewValue);
                }
            }
            else
            {
                ReportError(reply);
            }
        }

        /// <summary>
        /// Shared by the TubePosition setter and the fraction collection events. It returns false
        /// only when a non-simulated Comm.SetTubePosition reply is not OK, after auditing it.
        /// Device_OnStartCollect uses that result to skip opening the collect valve.
        /// </summary>
        private bool UpdateTubePosition(int tubePos)
        {
            string reply = string.Empty;
            bool returnValue = true;

            if (!Driver.SimulationMode)
            {
                reply = Driver.Comm.SetTubePosition(tubePos);
            }

            if (Driver.SimulationMode || ReplyIsOk(reply))
            {
                m_SymbolTubePosition.Update(tubePos);
            }
            else
            {
                returnValue = false;
                ReportError(reply);
            }

            return returnValue;
        }

        /// <summary>
        /// A null NewValue does nothing here. Otherwise the value goes to the device and the symbol
        /// through UpdateTubePosition.
        /// </summary>
        private void tubePosition_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyEventArgs.NewValue != null)
            {
                UpdateTubePosition(setIntPropertyEventArgs.NewValue.Value);
            }
        }

        /// <summary>
        /// Returns nothing, so callers such as OnReset, OnRinsePosition and the collect events
        /// carry on after a failed valve reply; the failure is only audited. In simulation only the
        /// symbol changes.
        /// </summary>
        private void UpdateValve(int valve)
        {
            string reply = string.Empty;

            if (!Driver.SimulationMode)
            {
                reply = Driver.Comm.SetValve(valve);
            }

            if (Driver.SimulationMode || ReplyIsOk(reply))
            {
                m_SymbolValve.Update(valve);
            }
            else
            {
                ReportError(reply);
            }
        }

        private void valve_OnSetProperty(SetPropertyEventArgs args)
        {

            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyEventArgs.NewValue != null)
            {
                UpdateValve(setIntPropertyEventArgs.NewValue.Value);
            }
        }

        /// <summary>
        /// Only the symbol is stored; no device command is sent. Device_OnSequenceEnd reads this
        /// value later.
        /// </summary>
        private void moveToRinsePosOnSeqEnd_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyEventArgs.NewValue != null)
            {
                m_SymbolMoveToRinsePosOnSeqEnd.Update(setIntPropertyEventArgs.NewValue);
            }
        }

        /// <summary>
        /// Runs only when the timing check passes. Each parameter that has a value overwrites the
        /// matching rack in PreflightVariables and sets its flag. An empty parameter keeps the
        /// value from Device_OnPreflightBegin: the current symbol, or null during the semantic
        /// check. Nothing is sent to the device here.
        /// </summary>
        private void OnPreflightRack(CommandEventArgs args)
        {
            if (IsEmergencyOrInitial(args.RunContext, AuditLevel.Error, Resources.Rack_invalid_unless_initial))
            {
                PreflightVariables pfVars = args.RunContext.CustomData as PreflightVariables;

                IIntParameterValue rackParam1Value = args.ParameterValue(m_SymbolRack.FindParameter(Rack1Property)) as IIntParameterValue;
                IIntParameterValue rackParam2Value = args.ParameterValue(m_SymbolRack.FindParameter(Rack2Property)) as IIntParameterValue;
                IIntParameterValue rackParam3Value = args.ParameterValue(m_SymbolRack.FindParameter(Rack3Property)) as IIntParameterValue;
                IIntParameterValue rackParam4Value = args.ParameterValue(m_SymbolRack.FindParameter(Rack4Property)) as IIntParameterValue;
                IIntParameterValue rackParam5Value = args.ParameterValue(m_SymbolRack.FindParameter(Rack5Property)) as IIntParameterValue;
                IIntParameterValue rackParam6Value = args.ParameterValue(m_SymbolRack.FindParameter(Rack6Property)) as IIntParameterValue;
                
                if (rackParam1Value != null)
                {
                    if (rackParam1Value.Value != null)
                    {
                        pfVars.Rack1 = (RackType)(rackParam1Value.Value.Value);
                        pfVars.Rack1WasAssigned = true;
                    }
                }

                if (rackParam2Value != null)
                {
                    if (rackParam2Value.Value != null)
                    {
                        pfVars.Rack2 = (RackType)rackParam2Value.Value.Value;
                        pfVars.Rack2WasAssigned = true;
                    }
                }

                if (rackParam3Value != null)
                {
                    if (rackParam3Value.Value != null)
                    {
                        pfVars.Rack3 = (RackType)rackParam3Value.Value.Value;
                        pfVars.Rack3WasAssigned = true;
                    }
                }

                if (rackParam4Value != null)
                {
                    if (rackParam4Value.Value != null)
                    {
                        pfVars.Rack4 = (RackType)rackParam4Value.Value.Value;
                        pfVars.Rack4WasAssigned = true;
                    }
                }

                if (rackParam5Value != null)
                {
                    if (rackParam5Value.Value != null)
                    {
                        pfVars.Rack5 = (RackType)rackParam5Value.Value.Value;
                        pfVars.Rack5WasAssigned = true;
                    }
                }

                if (rackParam6Value != null)
                {
                    if (rackParam6Value.Value != null)
                    {
                        pfVars.Rack6 = (RackType)rackParam6Value.Value.Value;
                        pfVars.Rack6WasAssigned = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sends only when both x and y have values; if either is missing nothing happens. Each
        /// millimetre value is multiplied by 10 before it goes to Comm.MoveTo, so x = 12.5 is sent
        /// as 125. In simulation nothing is sent and no symbol changes.
        /// </summary>
        private void OnMoveTo(CommandEventArgs args)
        {
            IDoubleParameterValue xParamValue = args.ParameterValue(m_SymbolMoveTo.FindParameter("x")) as IDoubleParameterValue;
            IDoubleParameterValue yParamValue = args.ParameterValue(m_SymbolMoveTo.FindParameter("y")) as IDoubleParameterValue;

            if (xParamValue != null)
            {
                if (xParamValue.Value != null && yParamValue != null && yParamValue.Value != null)
                {
                    if (!Driver.SimulationMode)
                    {
                        string reply = Driver.Comm.MoveTo(xParamValue.Value.Value * 10.0, yParamValue.Value.Value * 10.0);
                        ReportErrorIfReplyNotOk(reply);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the valve to Drain, resets the device, then sets the valve to Collect. The second
        /// valve step runs even if the reset reply is not OK, which is only audited. In simulation
        /// the whole command does nothing, not even the valve symbol changes.
        /// </summary>
        private void OnReset(CommandEventArgs args)
        {
            if (!Driver.SimulationMode)
            {
                UpdateValve((int) ValveType.Drain);

                string reply = Driver.Comm.Reset();
                ReportErrorIfReplyNotOk(reply);

                UpdateValve((int) ValveType.Collect);
            }
        }

        /// <summary>
        /// Sends Comm.MoveTo with the rinse coordinates and audits a reply that is not OK. It
        /// changes no symbol and does nothing in simulation.
        /// </summary>
        private void SendRinsePositionCommand()
        {
            if (!Driver.SimulationMode)
            {
                string reply = Driver.Comm.MoveTo(RinsePositionXCoordinateMillimeters, RinsePositionYCoordinateMillimeters);
                ReportErrorIfReplyNotOk(reply);
            }
        }

        /// <summary>
        /// The valve is set to Drain for the move and to Collect afterwards. In simulation only the
        /// valve symbol goes through those two values, because UpdateValve still updates it while
        /// SendRinsePositionCommand sends nothing.
        /// </summary>
        private void OnRinsePosition(CommandEventArgs args)
        {
            UpdateValve((int)ValveType.Drain);

            SendRinsePositionCommand();

            UpdateValve((int)ValveType.Collect);
        }

        /// <summary>
        /// Returns false, after auditing an error, when the model check fails or the firmware query
        /// returns an empty string. On success it pushes the valve, movement and collect mode
        /// symbols to the device, reads the racks back, rebuilds the tray and starts the worker
        /// thread last. In simulation it only fills the model and firmware symbols and starts no
        /// thread.
        /// </summary>
        internal bool OnConnect()
        {
            bool returnValue = true;

            if (!Driver.SimulationMode)
            {
                //  Check the device type is a fraction collection
                if (! Driver.Comm.IsModelTypeASX280FractionCollector())
                {
                    //  The returned device type was unknown, report an error : Invalid device ASX-280 FC device
                    m_Device.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, Resources.ErrorInvalidDeviceModel));
                    return false;
                }

                //  Update the model number
                m_SymbolModelNo.Update("ASX-280-FC");

                string firmwareVersion = Driver.Comm.GetFirmwareVersion();
                if (firmwareVersion != string.Empty)
                {
                    m_SymbolFirmwareVersion.Update(firmwareVersion);

                    // The invariant culture makes "1.03" parse the same way on every locale, so
                    // the version comparison does not depend on the local decimal separator.
                    if (float.Parse(firmwareVersion, CultureInfo.InvariantCulture) < RecommendedFirmwareVersion)
                    {
                        m_Device.AuditMessage(AuditLevel.Warning, string.Format(CultureInfo.CurrentCulture, Resources.Firmware_Version_Old, firmwareVersion, RecommendedFirmwareVersion));
                    }

                    string reply;

                    //  Send the current property values to the device and read back the racks
                    if (m_SymbolValve.Value != null)
                    {
                        reply = Driver.Comm.SetValve(m_SymbolValve.Value.Value);
                        ReportErrorIfReplyNotOk(reply);
                    }

                    if (m_SymbolMovementMode.Value != null)
                    {
                        reply = Driver.Comm.SetMovementMode(m_SymbolMovementMode.Value.Value);
                        ReportErrorIfReplyNotOk(reply);
                    }

                    if (m_SymbolCollectMode.Value != null)
                    {
                        reply = Driver.Comm.SetCollectMode(m_SymbolCollectMode.Value.Value);
                        ReportErrorIfReplyNotOk(reply);
                    }

                    int rack1Int, rack2Int, rack3Int, rack4Int, rack5Int, rack6Int;
                    // The racks come from the device, not from the symbols, so after connecting
                    // each rack symbol shows what the instrument reports. The tray below is
                    // rebuilt from these values.
                    Driver.Comm.GetRacks(out rack1Int, out rack2Int, out rack3Int, out rack4Int, out rack5Int, out rack6Int);
                    m_SymbolRack1.Update(rack1Int);
                    m_SymbolRack2.Update(rack2Int);
                    m_SymbolRack3.Update(rack3Int);
                    m_SymbolRack4.Update(rack4Int);
                    m_SymbolRack5.Update(rack5Int);
                    m_SymbolRack6.Update(rack6Int);

                    if (m_RackLayoutBuilder != null)
                    {
                        UpdateTrayDescription();
                    }

                    //  Create and start the WorkerThread. This thread will send the firmware version query every ten seconds, in order to check the connection.

                    m_WorkerThread = new Thread(WorkerThreadBody);
                    m_WorkerThread.Name = "ASX-280-FC worker thread";
                    // ThreadBreak and the event are reset before Start, so a stop request left
                    // over from an earlier OnDisconnect cannot end the new thread at once.
                    ThreadBreak = false;
                    m_ResetEvent.Reset();
                    m_WorkerThread.Start();
                }
                else
                {
                    //  Audit the error: Connection to device failed
                    m_Device.AuditMessage(AuditLevel.Error, Resources.Connection_to_device_failed);
                    returnValue = false;
                }
            }
            else
            {
                m_SymbolFirmwareVersion.Update("(Simulation)");
                m_SymbolModelNo.Update("ASX-280-FC");
            }

            return returnValue;
        }

        /// <summary>
        /// Does not wait for the thread to end. The worker stops once its current firmware query or
        /// wait returns. In simulation no thread exists, so setting the event only changes its
        /// state.
        /// </summary>
        internal void OnDisconnect()
        {
            //  Clear the firmware version
            m_SymbolFirmwareVersion.Update(string.Empty);

            //  Ask the WorkerThread to exit (cleanly shutdown the connection).
            ThreadBreak = true;
            m_ResetEvent.Set();
        }

        //**********************************************************************
  
        #region Device_OnPreflight          

        private void Device_OnPreflightBegin(PreflightEventArgs args)
        {
            //  Assign the PreflightVariables to the run context CustomData property. 
            //  During the semantic check the values are unknown, otherwise the
            //  current symbol values are used.

            args.RunContext.CustomData = new PreflightVariables(m_Ddk);
            // A new object is created for every run context, so no values carry over between runs.
            // The rack flags start false, so only assignments made in this preflight trigger the
            // rack checks and the Rack call.
            PreflightVariables pfVars = args.RunContext.CustomData as PreflightVariables;

            pfVars.Rack1WasAssigned = false;
            pfVars.Rack2WasAssigned = false;
            pfVars.Rack3WasAssigned = false;
            pfVars.Rack4WasAssigned = false;
            pfVars.Rack5WasAssigned = false;
            pfVars.Rack6WasAssigned = false;

            if (args.RunContext.IsSemanticCheck)
            {
                //  Initialize all variables to "unknown" 
                pfVars.CollectMode      = null;
                pfVars.MovementMode     = null;
                pfVars.TubePosition     = null;
                pfVars.Rack1            = null;
                pfVars.Rack2            = null;
                pfVars.Rack3            = null;
                pfVars.Rack4            = null;
                pfVars.Rack5            = null;
                pfVars.Rack6            = null;
            }
            else
            {
                // Outside the semantic check each field starts from its symbol. A null symbol or a
                // null value leaves the field null, which the later checks treat as unknown.
                if (m_SymbolCollectMode != null)
                {
                    if (m_SymbolCollectMode.Value != null)
                    {
                        pfVars.CollectMode = (CollectType)m_SymbolCollectMode.Value;
                    }
                }

                if (m_SymbolMovementMode != null)
                {
                    if (m_SymbolMovementMode.Value != null)
                    {
                        pfVars.MovementMode = (MovementModeType)m_SymbolMovementMode.Value;
                    }
                }

                if (m_SymbolTubePosition != null)
                {
                    if (m_SymbolTubePosition.Value != null)
                    {
                        pfVars.TubePosition = m_SymbolTubePosition.Value.Value;
                    }
                }

                if (m_SymbolRack1 != null)
                {
                    if (m_SymbolRack1.Value != null)
                    {
                        pfVars.Rack1 = (RackType)m_SymbolRack1.Value;
                    }
                }

                if (m_SymbolRack2 != null)
                {
                    if (m_SymbolRack2.Value != null)
                    {
                        pfVars.Rack2 = (RackType)m_SymbolRack2.Value;
                    }
                }
        
                if (m_SymbolRack3 != null)
                {
                    if (m_SymbolRack3.Value != null)
                    {
                        pfVars.Rack3 = (RackType)m_SymbolRack3.Value;
                    }
                }

                if (m_SymbolRack4 != null)
                {
                    if (m_SymbolRack4.Value != null)
                    {
                        pfVars.Rack4 = (RackType)m_SymbolRack4.Value;
                    }
                }

                if (m_SymbolRack5 != null)
                {
                    if (m_SymbolRack5.Value != null)
                    {
                        pfVars.Rack5 = (RackType)m_SymbolRack5.Value;
                    }
                }

                if (m_SymbolRack6 != null)
                {
                    if (m_SymbolRack6.Value != null)
                    {
                        pfVars.Rack6 = (RackType)m_SymbolRack6.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the three non-rack flags, so Sync sees collect mode, movement mode and tube
        /// position assignments made since the previous latch. The rack flags persist, so End and
        /// Transfer still know a rack was assigned anywhere in the run.
        /// </summary>
        private void Device_OnPreflightLatch(PreflightEventArgs args)
        {
            PreflightVariables pfVars = args.RunContext.CustomData as PreflightVariables;

            pfVars.CollectModeWasAssigned   = false;
            pfVars.MovementModeWasAssigned  = false;
            pfVars.TubePositionWasAssigned  = false;
        }

        /// <summary>
        /// True when the program assigned any rack, by property or by Rack command. When it is
        /// false, the rack checks and the device Rack call are skipped, and the device keeps its
        /// current racks.
        /// </summary>
        private bool AtLeastOneRackAssigned(PreflightVariables pfVars)
        {            
            return (pfVars.Rack1WasAssigned ||
                    pfVars.Rack2WasAssigned || 
                    pfVars.Rack3WasAssigned ||
                    pfVars.Rack4WasAssigned ||
                    pfVars.Rack5WasAssigned ||
                    pfVars.Rack6WasAssigned);
        }

        private void Device_OnPreflightSync(PreflightEventArgs args)
        {
            PreflightVariables pfVars = args.RunContext.CustomData as PreflightVariables;
            bool rackWarningOrErrorWasAudited = false;

            // Checked only when a mode was assigned since the last latch. If both modes are known,
            // only SawVertical with Continue is an error; Vertical with Continue passes. If only
            // one is known, a warning is audited because the pair cannot be judged. If both are
            // null, nothing is audited.
            if (pfVars.CollectModeWasAssigned || pfVars.MovementModeWasAssigned)
            {
                if (pfVars.CollectMode != null && pfVars.MovementMode != null)
                {
                    if (pfVars.CollectMode == CollectType.SawVertical && pfVars.MovementMode == MovementModeType.Continue)
                    {
                        m_Device.AuditMessage(AuditLevel.Error, Resources.Collect_mode_movement_mode_incompatible);
                    }
                }
                else if (pfVars.CollectMode != null || pfVars.MovementMode != null)
                {
                    m_Device.AuditMessage(AuditLevel.Warning, Resources.Collect_mode_movement_mode_unspecified);
                }
            }

            if (AtLeastOneRackAssigned(pfVars))
            {
                // Called with logging off, so nothing is audited from here. An incomplete or
                // invalid rack set only suppresses the tube position check below;
                // Device_OnPreflightEnd audits it.
                rackWarningOrErrorWasAudited = !CheckRackSettings(pfVars.Rack1, pfVars.Rack2, pfVars.Rack3, pfVars.Rack4, pfVars.Rack5, pfVars.Rack6, false);
            }

            if (!rackWarningOrErrorWasAudited)
            {
                if (pfVars.TubePositionWasAssigned)
                {

                    //  Check the maximum tube position that can be used is not smaller than the
                    //  rack size. This is possible if the user selects e.g. the "Bottle" rack type. In this case, the total
                    //  number of tubes is 1(onlt one tube can be used). However, the tube position
                    //  is treated independantly and could be e.g. 384.

                    int maxTubePosition = GetMaxTubePosition(pfVars.Rack1, pfVars.Rack2, pfVars.Rack3, pfVars.Rack4, pfVars.Rack5, pfVars.Rack6);

                    // GetMaxTubePosition returns 0 unless all six racks are known, which is the
                    // warning case. Otherwise a tube beyond the total is an error: racks 96Pos,
                    // 96Pos and four unused give 192, so tube 200 is rejected.
                    if (maxTubePosition > 0)
                    {
                        if (pfVars.TubePosition != null && pfVars.TubePosition > maxTubePosition)
                        {
                            m_Device.AuditMessage(AuditLevel.Error, Resources.Tube_position_rack_incompatible);
                        }
                    }
                    else
                    {
                        m_Device.AuditMessage(AuditLevel.Warning, Resources.Tube_position_not_all_rack_types_specified);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the rack check once per preflight, with auditing on. If no rack was assigned,
        /// nothing is checked.
        /// </summary>
        private void Device_OnPreflightEnd(PreflightEventArgs args)
        {
            PreflightVariables pfVars = args.RunContext.CustomData as PreflightVariables;

            //  Only check the preconditions if any rack was assigned (i.e. use symbol value, program variable or command parameter). If none was assigned
            //  then we use the device settings and checking is not necessary as it would already be performed
            //  with the last executed command.

            if (AtLeastOneRackAssigned(pfVars))
            {
                CheckRackSettings(pfVars.Rack1, pfVars.Rack2, pfVars.Rack3, pfVars.Rack4, pfVars.Rack5, pfVars.Rack6);
            }
        }

        /// <summary>
        /// Acts only when a rack was assigned and all six are known. It sends one Comm.Rack call;
        /// if the reply is not OK it audits and returns, leaving the symbols and tray unchanged. In
        /// simulation the call is skipped and treated as success.
        /// </summary>
        private void Device_OnTransferPreflightToRun(PreflightEventArgs args)
        {
            PreflightVariables pfVars = args.RunContext.CustomData as PreflightVariables;

            if (AtLeastOneRackAssigned(pfVars))
            {
                //  Make sure we have all the six racks selected.
                if (pfVars.Rack1 != null && pfVars.Rack2 != null && pfVars.Rack3 != null && pfVars.Rack4 != null && pfVars.Rack5 != null && pfVars.Rack6 != null)
                {
                    #region Rack command on device side
                    string reply = string.Empty;
                    if (!Driver.SimulationMode)
                    {
                        reply = Driver.Comm.Rack((int)pfVars.Rack1, (int)pfVars.Rack2, (int)pfVars.Rack3, (int)pfVars.Rack4, (int)pfVars.Rack5, (int)pfVars.Rack6);
                    }

                    if (!Driver.SimulationMode && !ReplyIsOk(reply))
                    {
                        ReportError(reply);
                        return;
                    }
                    #endregion

                    //  If the RackCommand succeeded.

                    #region Save new racks, update tray description and remember max tube position parameter

                    m_SymbolRack1.Update((int)pfVars.Rack1);
                    m_SymbolRack2.Update((int)pfVars.Rack2);
                    m_SymbolRack3.Update((int)pfVars.Rack3);
                    m_SymbolRack4.Update((int)pfVars.Rack4);
                    m_SymbolRack5.Update((int)pfVars.Rack5);
                    m_SymbolRack6.Update((int)pfVars.Rack6);

                    // This must follow the six symbol updates, because UpdateTrayDescription reads
                    // the symbols and not pfVars.
                    if (m_RackLayoutBuilder != null)
                    {
                        UpdateTrayDescription();
                    }

                    #endregion

                    #region Check the current value of the tube position parameter and set to 1 during a run if the tube position parameter exceeds the maximum tube position

                    int maxTubePosition = GetMaxTubePosition(pfVars.Rack1, pfVars.Rack2, pfVars.Rack3, pfVars.Rack4, pfVars.Rack5, pfVars.Rack6);

                    // Only during the pre-execution check, a tube position larger than the new
                    // total is reset to 1 on the device and in the symbol, and LogValue records
                    // it. For example, tube 150 with a single 96Pos rack becomes 1. A bad reply
                    // returns before the symbol changes.
                    if (args.RunContext.IsPreExecCheck)
                    {
                        if (m_SymbolTubePosition.Value != null)
                        {
                            if (m_SymbolTubePosition.Value > maxTubePosition)
                            {
                                reply = string.Empty;
                                if (!Driver.SimulationMode)
                                {
                                    reply = Driver.Comm.SetTubePosition(1);
                                }

                                if (!Driver.SimulationMode && !ReplyIsOk(reply))
                                {
                                    ReportError(reply);
                                    return;
                                }

                                m_SymbolTubePosition.Update(MinimumTubePosition);
                                m_SymbolTubePosition.LogValue();
                            }
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Only GetFractionTrayDescription is handled; it pushes the cached description and tube
        /// total to the engine. Every other broadcast is ignored, and for a plain device the push
        /// does nothing.
        /// </summary>
        private void Device_OnBroadcast(BroadcastEventArgs args)
        {
            Broadcast broadcast = args.Broadcast;

            if (broadcast != Broadcast.GetFractionTrayDescription)
            {
                return;
            }

            SetTrayConfigurationInFractionCollectionDevice();
        }

        /// <summary>
        /// When the flag is 1, each sequence end sets the valve to Drain, moves to the rinse
        /// position and sets the valve back to Collect. A null value or 0 skips all three steps.
        /// </summary>
        private void Device_OnSequenceEnd(SequencePreflightEventArgs args)
        {
            if (m_SymbolMoveToRinsePosOnSeqEnd.Value != null)
            {
                if (m_SymbolMoveToRinsePosOnSeqEnd.Value.Value == 1)
                {
                    UpdateValve((int)ValveType.Drain);

                    SendRinsePositionCommand();

                    UpdateValve((int)ValveType.Collect);
                }
            }
        }

        /// <summary>
        /// The valve is set to Collect only after the tube move succeeds, so a failed move leaves
        /// the valve as it was.
        /// </summary>
        private void Device_OnStartCollect(FractionCollectionEventArgs args)
        {
            Driver.DumpWithTime(string.Format("Start collecting in tube: {0}", args.TubeNumber));
            if (UpdateTubePosition(args.TubeNumber))
            {
                UpdateValve((int)ValveType.Collect);
            }
        }

        /// <summary>
        /// Only the tube position changes; the valve is not touched, so it stays as
        /// Device_OnStartCollect left it.
        /// </summary>
        private void Device_OnSwitchTube(FractionCollectionEventArgs args)
        {
            Driver.DumpWithTime(string.Format("Switch to tube: {0}", args.TubeNumber));
            UpdateTubePosition(args.TubeNumber);
        }

        /// <summary>
        /// Sets the valve to Drain first, then moves to the tube number the engine passes. A failed
        /// valve reply does not stop the move.
        /// </summary>
        private void Device_OnEndCollect(FractionCollectionEventArgs args)
        {
            Driver.DumpWithTime(string.Format("End collecting. Switch to tube: {0}", args.TubeNumber));
            UpdateValve((int)ValveType.Drain);

            UpdateTubePosition(args.TubeNumber);
        }
        #endregion

        #region Autosampler specific commmon methods

        /// <summary>
        /// Does nothing for a plain device. With an engine it writes the cached description and
        /// total, so callers must run UpdateTrayDescription first whenever the racks or the collect
        /// mode have changed.
        /// </summary>
        private void SetTrayConfigurationInFractionCollectionDevice()
        {
            IFractionCollection fractionCollection = m_Device as IFractionCollection;

            if (fractionCollection != null)
            {
                fractionCollection.WriteFractionTrayDescription(m_FractionTrayDescription);
                fractionCollection.SetTotalNumberInstalled(m_TotalNumberOfTubes);
            }
        }

        /// <summary>
        /// Counts the non-null entries; 6 means the composition is fully known. The array must have
        /// at least MaximumNumberOfRacks entries.
        /// </summary>
        private static int NumberOfRacksAssigned(RackType?[] racks)
        {
            int numberOfRacksAssigned = 0;

            for (int i = 0; i < MaximumNumberOfRacks; ++i)
            {
                if (racks[i] != null)
                {
                    ++numberOfRacksAssigned;
                }
            }

            return numberOfRacksAssigned;
        }

        private static bool AllRacksNotUsed(RackType?[] racks, int firstRackIndex, int lastRackIndex)
        {
            //  Returns true if all racks are set to RackNotUsed, 
            //  starting at firstRackIndex and up to lastRackIndex.
            //
            //  This method is used to check if the rack composition
            //  is valid.

            bool foundUsedRack = false;

            // A null entry counts as used, so an unknown rack anywhere in the range makes the
            // result false.
            for (int i = firstRackIndex; i <= lastRackIndex && !foundUsedRack; ++i)
            {
                if (racks[i] != RackType.RackNotUsed || racks[i] == null)
                {
                    foundUsedRack = true;
                }
            }

            return !foundUsedRack;
        }

        /// <summary>
        /// These group checks serve CheckRackSettings. A slot-1 rack from a group may be followed
        /// by further racks of the same group, mixed in any order, and then only by unused slots. A
        /// null argument matches no group.
        /// </summary>
        private static bool RackIsFrom21Pos24Pos40Pos60Pos90PosGroup(RackType? rack)
        {
            return ( rack == RackType.Rack21Pos || 
                     rack == RackType.Rack24Pos || 
                     rack == RackType.Rack40Pos ||
                     rack == RackType.Rack60Pos ||
                     rack == RackType.Rack90Pos);
        }

        private static bool RackIsFrom10PosWps22PosWps40PosWpsGroup(RackType? rack)
        {
            return (rack == RackType.Rack10PosWps ||
                    rack == RackType.Rack22PosWps ||
                    rack == RackType.Rack40PosWps);
        }

        private static bool RackIsFrom96Pos54PosGroup(RackType? rack)
        {
            return (rack == RackType.Rack96Pos || rack == RackType.Rack54Pos);
        }

        /// <summary>
        /// Returns the tube count per type. Any value not listed gives 0, the same as RackNotUsed.
        /// </summary>
        private static int GetNumberOfTubes(RackType rack)
        {
            int tubes = 0;

            switch (rack)
            {
                case RackType.RackNotUsed:
                    tubes = 0;
                    break;
                case RackType.RackBottle:
                    tubes = 1;
                    break;
                case RackType.Rack10PosWps:
                    tubes = 10;
                    break;
                case RackType.Rack21Pos:
                    tubes = 21;
                    break;
                case RackType.Rack22PosWps:
                    tubes = 22;
                    break;
                case RackType.Rack24Pos:
                    tubes = 24;
                    break;
                case RackType.Rack36PosFoxy:
                    tubes = 36;
                    break;
                case RackType.Rack40Pos:
                    tubes = 40;
                    break;
                case RackType.Rack40PosWps:
                    tubes = 40;
                    break;
                case RackType.Rack54Pos:
                    tubes = 54;
                    break;
                case RackType.Rack60Pos:
                    tubes = 60;
                    break;
                case RackType.Rack60PosFoxy:
                    tubes = 60;
                    break;
                case RackType.Rack72PosFoxy:
                    tubes = 72;
                    break;
                case RackType.Rack90Pos:
                    tubes = 90;
                    break;
                case RackType.Rack96Pos:
                    tubes = 96;
                    break;
                case RackType.Rack96PosFoxy:
                    tubes = 96;
                    break;
                default:
                    break;
            }

            return tubes;
        }

        /// <summary>
        /// Sums the tubes over all six racks, or returns 0 if any rack is unknown. For example
        /// 10Pos_WPS, 22Pos_WPS, 40Pos_WPS, 40Pos_WPS and two unused give 10 + 22 + 40 + 40 = 112.
        /// Six unused racks also give 0.
        /// </summary>
        private static int GetMaxTubePosition(RackType? rack1, RackType? rack2, RackType? rack3, RackType? rack4, RackType? rack5, RackType? rack6)
        {
            int maxTubePosition = 0;
            RackType?[] racks = new RackType?[6] { rack1, rack2, rack3, rack4, rack5, rack6 };
            int numberOfRacksAssigned = NumberOfRacksAssigned(racks);

            if (numberOfRacksAssigned == MaximumNumberOfRacks)
            {
                for (int i = 0; i < MaximumNumberOfRacks; ++i)
                {
                    if (racks[i] != null)
                    {
                        maxTubePosition += GetNumberOfTubes(racks[i].Value);
                    }
                }
            }

            return maxTubePosition;
        }

        private bool CheckRackSettings(RackType? rack1, RackType? rack2, RackType? rack3, RackType? rack4, RackType? rack5, RackType? rack6, bool logErrorOrWarning = true)
        {
            //  Checks the rack composition for 
            //  1. if all six racks are selected
            //  2. if the rack settings are valid
            //
            //  This method returns true if the settings are valid or no rack is assigned. 

            bool settingsAreValid = true;
            // Returns false with a warning when some but not all racks are known, false with an
            // error when all six are known but the combination is invalid, and true otherwise.
            // With logErrorOrWarning set to false both audits are suppressed, but the result is
            // the same.
            RackType?[] racks = new RackType?[6] { rack1, rack2, rack3, rack4, rack5, rack6 };
            int numberOfRacksAssigned = NumberOfRacksAssigned(racks);
            
            if (numberOfRacksAssigned == MaximumNumberOfRacks)
            {
                bool invalidRackSetup = false;

                bool foundNotUsedRack = false;   //  All racks following a rack that is not used must not be used either

                int i;
                // The loop's increment runs once more after the first RackNotUsed is found, so i
                // ends one past it and the second loop checks only the later slots. For example,
                // NotUsed at index 2 leaves i = 3.
                for (i = 0; i < MaximumNumberOfRacks && !foundNotUsedRack; ++i)
                {
                    if (racks[i] == RackType.RackNotUsed)
                    {
                        foundNotUsedRack = true;
                    }
                }

                if (foundNotUsedRack)
                {
                    for (; i < MaximumNumberOfRacks && !invalidRackSetup; ++i)
                    {
                        // Any used or unknown rack after the first unused slot makes the setup
                        // invalid; for example 96Pos, NotUsed, 96Pos.
                        if (racks[i] != RackType.RackNotUsed || racks[i] == null)
                        {
                            invalidRackSetup = true;
                        }
                    }
                }

                if (!invalidRackSetup)
                {
                    // Slot 1 decides the family, and each case allows a number of leading racks
                    // from its group followed only by unused slots. The limits are two of the
                    // 21/24/40/60/90 group, up to four WPS or up to four 96/54 racks, two
                    // 96Pos_Foxy, one of the other Foxy types, or six bottles.
                    switch (rack1)
                    {
                        case RackType.RackNotUsed:
                            //  Rack1 must be used
                            invalidRackSetup = true;
                            break;

                        case RackType.RackBottle:

                            // If a bottle position rack is selected, rack 2 to 6 must be bottles as well

                            if (racks[Rack2ZeroBasedIndex] != RackType.RackBottle ||
                                racks[Rack3ZeroBasedIndex] != RackType.RackBottle ||
                                racks[Rack4ZeroBasedIndex] != RackType.RackBottle ||
                                racks[Rack5ZeroBasedIndex] != RackType.RackBottle ||
                                racks[Rack6ZeroBasedIndex] != RackType.RackBottle)
                            {
                                invalidRackSetup = true;
                            }
                            break;

                        case RackType.Rack21Pos:
                        case RackType.Rack24Pos:
                        case RackType.Rack40Pos:
                        case RackType.Rack60Pos:
                        case RackType.Rack90Pos:
                            // For example, 24Pos, 90Pos and four unused racks is valid. 24Pos,
                            // 90Pos, 40Pos fails because slot 3 must then be unused.
                            if (!RackIsFrom21Pos24Pos40Pos60Pos90PosGroup(rack2))
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack2ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            else
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack3ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            break;

                        case RackType.Rack10PosWps:
                        case RackType.Rack22PosWps:
                        case RackType.Rack40PosWps:
                            if (!RackIsFrom10PosWps22PosWps40PosWpsGroup(rack2))
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack2ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            else if (!RackIsFrom10PosWps22PosWps40PosWpsGroup(rack3))
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack3ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            else if (!RackIsFrom10PosWps22PosWps40PosWpsGroup(rack4))
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack4ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            else
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack5ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            break;

                        case RackType.Rack36PosFoxy:
                        case RackType.Rack60PosFoxy:
                        case RackType.Rack72PosFoxy:
                            //  Rack1 is selected, in this case all other racks have to be RackNotUsed
                            invalidRackSetup = !AllRacksNotUsed(racks, Rack2ZeroBasedIndex, Rack6ZeroBasedIndex);
                            break;

                        case RackType.Rack96Pos:
                        case RackType.Rack54Pos:
                            // For example, 96Pos, 54Pos, 96Pos, NotUsed, NotUsed, NotUsed: slot 4
                            // is not in the group, so slots 4 to 6 must be unused, which they are,
                            // and the setup is valid.
                            if (!RackIsFrom96Pos54PosGroup(rack2))
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack2ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            else if (!RackIsFrom96Pos54PosGroup(rack3))
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack3ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            else if (!RackIsFrom96Pos54PosGroup(rack4))
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack4ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            else
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack5ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            break;

                        case RackType.Rack96PosFoxy:
                            if (rack2 == RackType.Rack96PosFoxy)
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack3ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            else
                            {
                                invalidRackSetup = !AllRacksNotUsed(racks, Rack2ZeroBasedIndex, Rack6ZeroBasedIndex);
                            }
                            break;
                    }
                }

                if (invalidRackSetup)
                {
                    if (logErrorOrWarning)
                    {
                        m_Device.AuditMessage(AuditLevel.Error, Resources.Illegal_rack_type_combination);
                    }
                    settingsAreValid = false;
                }
            }
            else if (numberOfRacksAssigned > 0)
            {
                if (logErrorOrWarning)
                {
                    m_Device.AuditMessage(AuditLevel.Warning, Resources.Not_all_rack_types_specified);
                }
                settingsAreValid = false;
            }

            return settingsAreValid;
        }

        /// <summary>
        /// Swaps dimension 1 and dimension 2 in each distortion kind, keeping the reverse-order or
        /// shifted variant. UpdateTrayDescription calls it when it turns a rack by 90 degrees and
        /// swaps its sizes. NotDistorted and any other value are left unchanged.
        /// </summary>
        private static void FlipDistortion(ref Distortion dist)
        {
            switch (dist)
            {
                case Distortion.DistortAlongDimension1:
                    dist = Distortion.DistortAlongDimension2;
                    break;
                case Distortion.DistortAlongDimension2:
                    dist = Distortion.DistortAlongDimension1;
                    break;
                case Distortion.DistortAlongDimension1ReverseOrder:
                    dist = Distortion.DistortAlongDimension2ReverseOrder;
                    break;
                case Distortion.DistortAlongDimension2ReverseOrder:
                    dist = Distortion.DistortAlongDimension1ReverseOrder;
                    break;
                case Distortion.DistortAlongDimension1Shifted:
                    dist = Distortion.DistortAlongDimension2Shifted;
                    break;
                case Distortion.DistortAlongDimension2Shifted:
                    dist = Distortion.DistortAlongDimension1Shifted;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the layout from the current rack and collect mode symbols. Tubes are laid out
        /// only when all six racks and the collect mode are known; otherwise the builder stays
        /// empty after Reset. Each used rack becomes a tray at a running position, possibly turned,
        /// filled with one rectangular tube group and numbered from the tube after the previous
        /// rack's last one.
        /// </summary>
        private void UpdateTrayDescription()
        {
            m_RackLayoutBuilder.Reset();

            RackType? rack1 = null;
            RackType? rack2 = null;
            RackType? rack3 = null;
            RackType? rack4 = null;
            RackType? rack5 = null;
            RackType? rack6 = null;
            CollectType? collectType = null;

            if (m_SymbolRack1 != null)
            {
                if (m_SymbolRack1.Value != null)
                {
                    var rack1Value = m_SymbolRack1.Value;
                    rack1 = (RackType) rack1Value.Value;
                }
            }

            if (m_SymbolRack2 != null)
            {
                if (m_SymbolRack2.Value != null)
                {
                    var rack2Value = m_SymbolRack2.Value;
                    rack2 = (RackType) rack2Value.Value;
                }
            }

            if (m_SymbolRack3 != null)
            {
                if (m_SymbolRack3.Value != null)
                {
                    var rack3Value = m_SymbolRack3.Value;
                    rack3 = (RackType) rack3Value.Value;
                }
            }

            if (m_SymbolRack4 != null)
            {
                if (m_SymbolRack4.Value != null)
                {
                    var rack4Value = m_SymbolRack4.Value;
                    rack4 = (RackType) rack4Value.Value;
                }
            }

            if (m_SymbolRack5 != null)
            {
                if (m_SymbolRack5.Value != null)
                {
                    var rack5Value = m_SymbolRack5.Value;
                    rack5 = (RackType) rack5Value.Value;
                }
            }

            if (m_SymbolRack6 != null)
            {
                if (m_SymbolRack6.Value != null)
                {
                    var rack6Value = m_SymbolRack6.Value;
                    rack6 = (RackType) rack6Value.Value;
                }
            }

            if (m_SymbolCollectMode != null)
            {
                if (m_SymbolCollectMode.Value != null)
                {
                    var collectModeValue = m_SymbolCollectMode.Value;
                    collectType = (CollectType) collectModeValue.Value;
                }
            }

            RackType?[] racks = new RackType?[6] { rack1, rack2, rack3, rack4, rack5, rack6 };
            int numberOfRacksAssigned = NumberOfRacksAssigned(racks);

            //  Assign currently selected settings to the tray
            if (numberOfRacksAssigned == MaximumNumberOfRacks && collectType !=null)
            {
                double globalXPos = 0.0;
                double globalYPos = 0.0;
                // first is the number of the current rack's first tube. rackNumber adds up the
                // XNumber of the earlier racks, and only its parity is used, to decide which racks
                // are turned.
                int first = 1;
                int rackNumber = 0;

                for (int i = 0; i < MaximumNumberOfRacks; ++i)
                {
                    //  Only add the rack, if it has not been not used
                    if (racks[i].Value != RackType.RackNotUsed)
                    {
                        RackLayoutInformation rackLayoutInfo = new RackLayoutInformation();
                        
                        ComputeRackLayoutInformation(racks[i].Value, ref rackLayoutInfo);


                        // For 21Pos, 21Pos in Vertical mode, rackNumber is 3 when the second rack
                        // is reached, so that rack is turned. For 96Pos, 96Pos it is 8 and nothing
                        // turns. In SawVertical mode no rack is ever turned here.
                        if ((rackNumber % 2) == 1)
                        {
                            //  Sawtooth pattern
                            if ( collectType == CollectType.Vertical )
                            {
                                //  Rotate by 90 degree pos or neg and reflect X and Y number of tubes
                                if (rackLayoutInfo.UseHorizontalEnumerationScheme == true)
                                {
                                    // A 90-degree turn also switches the enumeration direction.
                                    // Below, the distortion axis and the X and Y sizes are swapped
                                    // as well, so sizes and tube axes match the new angle.
                                    rackLayoutInfo.Angle += 90;
                                    rackLayoutInfo.UseHorizontalEnumerationScheme = false;
                                }
                                else
                                {
                                    rackLayoutInfo.Angle -= 90;
                                    rackLayoutInfo.UseHorizontalEnumerationScheme = true;
                                }

                                //  Adjust Distortion

                                FlipDistortion(ref rackLayoutInfo.Distortion);

                                double temp = rackLayoutInfo.XSize;
                                rackLayoutInfo.XSize = rackLayoutInfo.YSize;
                                rackLayoutInfo.YSize = temp;
                            }
                        }

                        double adjustedXPos = globalXPos;
                        double adjustedYPos = globalYPos;

                        //  By default, the rotation angle is applied around the lower left corner of the tray
                        //  that is at position specified by the position calculated for the rack. A good example
                        //  is the 24-pos rack which needs to be rotated by about 90 degrees. It would be logical
                        //  to specify the position at the tray's center of gravity, but it is actually at the
                        //  lower left corner (before rotatation). This is in particular good for the double rack
                        //  and single rack positions (rotated by -90 degrees) as their tray size is for the 96 pos rack
                        //  and we need to make sure that the only one tube is inside the tray after rotation.
                        //  For instance, the bottle tray size is assumed to be 1.8x1.8, and the tray is rotated
                        //  around its center. Now only the center tube is inside this tray and we loose the other tube
                        //  coordinates. If we would know the original lower left coordinate, then the bottle position
                        //  would be really easy to specify.

                        switch (rackLayoutInfo.Angle)
                        {
                            // The tray is added at a shifted point but rotated about the unshifted
                            // global position. For example, a 96Pos tray at angle -90 with the
                            // global position at (0, 0) is added at (-25, 0) and rotated about (0,
                            // 0).
                            case 90:
                                adjustedYPos -= rackLayoutInfo.YSize;
                                break;
                            case -90:
                                adjustedXPos -= rackLayoutInfo.XSize;
                                break;
                        }

                        // Trays are named after their slot number, so the first two slots give
                        // "Tray 1" and "Tray 2".
                        ITray tray = m_RackLayoutBuilder.AddTray("Tray " + (i + 1).ToString(CultureInfo.InvariantCulture), adjustedXPos, adjustedYPos);
                        
                        tray.SetRectangularForm(rackLayoutInfo.XSize, rackLayoutInfo.YSize);
                        tray.Rotate((double)rackLayoutInfo.Angle, globalXPos, globalYPos);

                        ITubesGroup tubeGroup = tray.AddTubesGroup();
                        tubeGroup.SetEllipsoidForm(TubeWidth, TubeHeight);

                        //  In case we use the diverter valve, better set the name tubes to "Any Tube". This is the default, so everything
                        //  is fine.

                        //  Create a rectangle item within the tray and assign it to the tube group
                        //  All these structures start in the lower left corner with the first tube.
                        IRectangularTubeCollection rectCol = null;

                        double xSize;
                        double ySize;

                        // Angles 0 and 180 leave no remainder here. -90 and 90 leave a non-zero
                        // remainder and take the branch below, which swaps the axes.
                        if (rackLayoutInfo.Angle % 180 == 0)
                        {
                            //  The tube arrangement is either looking horizontally or vertically.
                            //  That means that the horizontal X-Axis will be to 1st dimension and the vertical Y-Axis is
                            //  the second dimension. Looking vertically the X-Axis will be to 2nd dimension and
                            //  the Y-Axis will be the 1st dimension.

                            xSize = rackLayoutInfo.XSize;
                            ySize = rackLayoutInfo.YSize;

                            double tubeDistanceX;
                            double tubeDistanceY;

                            switch(rackLayoutInfo.Distortion)
                            {
                                case Distortion.DistortAlongDimension1:
                                    tubeDistanceX = xSize / (rackLayoutInfo.XNumber + 1);
                                    tubeDistanceY = ySize / rackLayoutInfo.YNumber;
                                    // The X pitch divides the size into XNumber + 1 cells, and the
                                    // start offset adds half a pitch to the centring offset. With
                                    // size 17 and 3 tubes, the pitch is 4.25 and the start is
                                    // 1.225 + 2.125 = 3.35.
                                    rectCol = tubeGroup.AddRectangle(rackLayoutInfo.XNumber, rackLayoutInfo.YNumber, (((tubeDistanceX - TubeWidth)/2) + (tubeDistanceX/2)), (tubeDistanceY - TubeHeight)/2, tubeDistanceX, tubeDistanceY);
                                    break;
                                case Distortion.DistortAlongDimension2:
                                    tubeDistanceX = xSize / rackLayoutInfo.XNumber;
                                    tubeDistanceY = ySize / (rackLayoutInfo.YNumber + 1);
                                    rectCol = tubeGroup.AddRectangle(rackLayoutInfo.XNumber, rackLayoutInfo.YNumber, (tubeDistanceX - TubeWidth)/2, (((tubeDistanceY - TubeHeight)/2) + (tubeDistanceY/2)), tubeDistanceX, tubeDistanceY);
                                    break;
                                case Distortion.NotDistorted:
                                {
                                    // This is a plain grid: pitch = size / count, and offset
                                    // (pitch − 1.8) / 2 centres each tube in its cell. A 21Pos
                                    // tray of 13 × 31 with 3 × 7 tubes gives pitches 4.333 and
                                    // 4.429 and offsets 1.267 and 1.314.
                                    tubeDistanceX = xSize / rackLayoutInfo.XNumber;
                                    tubeDistanceY = ySize / rackLayoutInfo.YNumber;
                                    rectCol = tubeGroup.AddRectangle(rackLayoutInfo.XNumber, rackLayoutInfo.YNumber, (tubeDistanceX - TubeWidth)/2, (tubeDistanceY - TubeHeight)/2, tubeDistanceX, tubeDistanceY);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            //  The tube arrangement is either looking up or down.
                            //  That means that the vertical Y-Axis will be to 1st dimension and the horiaontal X-Axis is
                            //  the second dimension. The X-Axis will be the 2nd dimension in this case
                            //  and the Y-Axis will be the 1st dimension.

                            xSize = rackLayoutInfo.YSize;
                            // For ±90 degrees the sizes are swapped and AddRectangle gets YNumber
                            // columns and XNumber rows. For 96Pos (8 × 12 tubes, 25 × 17): xSize
                            // 17, ySize 25, pitches 2.125 and 2.083, giving AddRectangle(12, 8,
                            // 0.142, 0.163, 2.083, 2.125).
                            ySize = rackLayoutInfo.XSize;

                            double tubeDistanceX;
                            double tubeDistanceY;

                            switch (rackLayoutInfo.Distortion)
                            {
                                case Distortion.DistortAlongDimension1:
                                    tubeDistanceX = xSize/rackLayoutInfo.XNumber;
                                    tubeDistanceY = ySize/(rackLayoutInfo.YNumber + 1);
                                    // For 10Pos_WPS at -90 degrees: xSize 11 and ySize 17, so the
                                    // X pitch is 11 / 3 = 3.667 and the Y pitch is 17 / 4 = 4.25.
                                    // The start offsets are 1.225 + 2.125 = 3.35 and 0.933.
                                    rectCol = tubeGroup.AddRectangle(rackLayoutInfo.YNumber, rackLayoutInfo.XNumber, (((tubeDistanceY - TubeWidth)/2) + (tubeDistanceY/2)), (tubeDistanceX - TubeHeight)/2, tubeDistanceY, tubeDistanceX);
                                    break;
                                case Distortion.DistortAlongDimension2:
                                    tubeDistanceX = xSize/(rackLayoutInfo.XNumber + 1);
                                    tubeDistanceY = ySize/rackLayoutInfo.YNumber;
                                    rectCol = tubeGroup.AddRectangle(rackLayoutInfo.YNumber, rackLayoutInfo.XNumber, (tubeDistanceY - TubeWidth)/2, (((tubeDistanceX - TubeHeight)/2) + (tubeDistanceX/2)), tubeDistanceY, tubeDistanceX);
                                    break;
                                case Distortion.NotDistorted:
                                    tubeDistanceX = xSize / rackLayoutInfo.XNumber;
                                    tubeDistanceY = ySize / rackLayoutInfo.YNumber;
                                    rectCol = tubeGroup.AddRectangle(rackLayoutInfo.YNumber, rackLayoutInfo.XNumber, (tubeDistanceY - TubeWidth)/2, (tubeDistanceX - TubeHeight)/2, tubeDistanceY, tubeDistanceX);
                                    break;
                            }
                        }

                        // The rack tables produce only NotDistorted or a dimension 1 distortion,
                        // which FlipDistortion can turn into dimension 2; each of these is handled
                        // above and sets rectCol.
                        rectCol.SetDistortion(rackLayoutInfo.Distortion);

                        #region Adjust X,Y Start Positions for next Rack

                        // (i + 2) % 2 equals i % 2, so slots 1, 3 and 5 use the Even factors and
                        // slots 2, 4 and 6 the Odd ones. The step is the factor times the
                        // axis-adjusted size. Two 96Pos racks move the position to x = 17 after
                        // slot 1, then to x = 0, y = −25 after slot 2.
                        if (((i + 2) % 2) == 0)
                        {
                            globalXPos += xSize * rackLayoutInfo.NextEvenXPositionFactor;
                            globalYPos += ySize * rackLayoutInfo.NextEvenYPositionFactor;
                        }
                        else
                        {
                            globalXPos += xSize * rackLayoutInfo.NextOddXPositionFactor;
                            globalYPos += ySize * rackLayoutInfo.NextOddYPositionFactor;
                        }

                        #endregion

                        #region Create Enumeration

                        if (rectCol != null)
                        {
                            EnumerationScheme enumerationScheme;

                            // SawVertical uses the slave-least-significant schemes and Vertical
                            // the slave-most-significant ones. The rack's flag chooses the
                            // horizontal or vertical form, and numbering starts at first.
                            if (collectType == CollectType.SawVertical)
                            {
                                enumerationScheme = rackLayoutInfo.UseHorizontalEnumerationScheme ? EnumerationScheme.HorizontalSlaveleastSignificant : EnumerationScheme.VerticalSlaveleastSignificant;
                            }
                            else
                            {
                                enumerationScheme = rackLayoutInfo.UseHorizontalEnumerationScheme ? EnumerationScheme.HorizontalSlavemostSignificant : EnumerationScheme.VerticalSlavemostSignificant;
                            }

                            rectCol.AddEnumeration(enumerationScheme, first, first);
                        }

                        #endregion

                        // Numbering for the next rack continues after this one: 96 tubes in slot 1
                        // make slot 2 start at 97.
                        first += GetNumberOfTubes(racks[i].Value);
                        rackNumber += rackLayoutInfo.XNumber;
                    }
                }
            }

            //  Save total number of tubes
            m_TotalNumberOfTubes = GetMaxTubePosition(rack1, rack2, rack3, rack4, rack5, rack6);

            //  Save the description
            m_FractionTrayDescription = m_RackLayoutBuilder.Description;
        }

        /// <summary>
        /// Layout of one rack type as UpdateTrayDescription uses it: tube counts per axis, tray
        /// size, rotation angle, distortion, enumeration direction, and the factors that step the
        /// global position after the rack. The Even factors apply to slots 1, 3 and 5, the Odd
        /// factors to slots 2, 4 and 6.
        /// </summary>
        private struct RackLayoutInformation
        {
            public int          XNumber;
            public int          YNumber;
            public Distortion   Distortion;
            public double       XSize;
            public double       YSize;
            public int          Angle;
            public bool         UseHorizontalEnumerationScheme;
            public int          NextEvenXPositionFactor;
            public int          NextEvenYPositionFactor;
            public int          NextOddXPositionFactor;
            public int          NextOddYPositionFactor;
        }

        /// <summary>
        /// Fills a fixed table per rack type. Apart from 96Pos_Foxy, the Foxy types have all step
        /// factors 0, in line with CheckRackSettings allowing them only alone in slot 1. Unused or
        /// unknown values give an empty layout of zero size.
        /// </summary>
        private static void ComputeRackLayoutInformation(RackType rack, ref RackLayoutInformation rackLayoutInfo)
        {
            switch(rack)
            {
                case RackType.Rack36PosFoxy:
                {
                    rackLayoutInfo.XNumber                          = 6;
                    rackLayoutInfo.YNumber                          = 6;
                    rackLayoutInfo.XSize                            = 16.7;
                    rackLayoutInfo.YSize                            = 24.7;
                    rackLayoutInfo.Angle                            = -90;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 0;
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;
                    rackLayoutInfo.NextOddXPositionFactor           = 0;
                    rackLayoutInfo.NextOddYPositionFactor           = 0;
                    break;
                }
                case RackType.Rack60PosFoxy:
                {
                    rackLayoutInfo.XNumber                          = 12;
                    rackLayoutInfo.YNumber                          = 5;
                    rackLayoutInfo.XSize                            = 16.7;
                    rackLayoutInfo.YSize                            = 24.7;
                    rackLayoutInfo.Angle                            = -90;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 0;
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;
                    rackLayoutInfo.NextOddXPositionFactor           = 0;
                    rackLayoutInfo.NextOddYPositionFactor           = 0;
                    break;
                }
                case RackType.Rack72PosFoxy:
                {
                    rackLayoutInfo.XNumber                          = 9;
                    rackLayoutInfo.YNumber                          = 8;
                    rackLayoutInfo.XSize                            = 16.7;
                    rackLayoutInfo.YSize                            = 24.7;
                    rackLayoutInfo.Angle                            = -90;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 0;
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;
                    rackLayoutInfo.NextOddXPositionFactor           = 0;
                    rackLayoutInfo.NextOddYPositionFactor           = 0;
                    break;
                }
                case RackType.Rack21Pos:
                {
                    rackLayoutInfo.XNumber                          = 3;
                    rackLayoutInfo.YNumber                          = 7;
                    rackLayoutInfo.XSize                            = 13d;
                    rackLayoutInfo.YSize                            = 31d;
                    rackLayoutInfo.Angle                            = 0;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;
                    rackLayoutInfo.NextOddXPositionFactor           = 0;
                    rackLayoutInfo.NextOddYPositionFactor           = 0;
                    break;
                }
                case RackType.Rack24Pos:
                {                    
                    rackLayoutInfo.XNumber                          = 3;
                    rackLayoutInfo.YNumber                          = 8;
                    rackLayoutInfo.XSize                            = 13d;
                    rackLayoutInfo.YSize                            = 31d;
                    rackLayoutInfo.Angle                            = 0;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;
                    rackLayoutInfo.NextOddXPositionFactor           = 0;
                    rackLayoutInfo.NextOddYPositionFactor           = 0;
                    break;
                }
                case RackType.Rack40Pos:
                {                    
                    rackLayoutInfo.XNumber                          = 4;
                    rackLayoutInfo.YNumber                          = 10;
                    rackLayoutInfo.XSize                            = 13d;
                    rackLayoutInfo.YSize                            = 31d;
                    rackLayoutInfo.Angle                            = 0;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;
                    rackLayoutInfo.NextOddXPositionFactor           = 0;
                    rackLayoutInfo.NextOddYPositionFactor           = 0;
                    break;
                }
                case RackType.Rack54Pos:
                {                    
                    rackLayoutInfo.XNumber                          = 6;      
                    rackLayoutInfo.YNumber                          = 9;      
                    rackLayoutInfo.XSize                            = 22d;    
                    rackLayoutInfo.YSize                            = 14d;    
                    rackLayoutInfo.Angle                            = -90;    
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = true;   
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;      
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;   
                    rackLayoutInfo.NextOddXPositionFactor           = -1;     
                    rackLayoutInfo.NextOddYPositionFactor           = -1;
                    break;
                }
                case RackType.Rack60Pos:
                {                    
                    rackLayoutInfo.XNumber                          = 5;
                    rackLayoutInfo.YNumber                          = 12;
                    rackLayoutInfo.XSize                            = 13d;
                    rackLayoutInfo.YSize                            = 31d;
                    rackLayoutInfo.Angle                            = 0;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;
                    rackLayoutInfo.NextOddXPositionFactor           = 0;
                    rackLayoutInfo.NextOddYPositionFactor           = 0;
                    break;
                }
                case RackType.Rack90Pos:
                {                    
                    rackLayoutInfo.XNumber                          = 6;
                    rackLayoutInfo.YNumber                          = 15;
                    rackLayoutInfo.XSize                            = 13d;
                    rackLayoutInfo.YSize                            = 31d;
                    rackLayoutInfo.Angle                            = 0;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;
                    rackLayoutInfo.NextOddXPositionFactor           = 0;
                    rackLayoutInfo.NextOddYPositionFactor           = 0;
                    break;
                }
                // In SawVertical mode the step factors put the six bottle trays at (0, 0), (0,
                // 2.7), (2.7, 0), (2.7, 2.7), (5.4, 0) and (5.4, 2.7).
                case RackType.RackBottle:
                {                    
                    rackLayoutInfo.XNumber                          = 1;
                    rackLayoutInfo.YNumber                          = 1;
                    rackLayoutInfo.XSize                            = 2.7;
                    rackLayoutInfo.YSize                            = 2.7;
                    rackLayoutInfo.Angle                            = 0;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 0;      
                    rackLayoutInfo.NextEvenYPositionFactor          = 1;
                    rackLayoutInfo.NextOddXPositionFactor           = 1;      
                    rackLayoutInfo.NextOddYPositionFactor           = -1;           
                    break;
                }
                case RackType.Rack10PosWps:
                {
                    rackLayoutInfo.XNumber = 3;
                    rackLayoutInfo.YNumber = 3;
                    rackLayoutInfo.XSize = 17d;
                    rackLayoutInfo.YSize = 11d;
                    rackLayoutInfo.Angle = -90;
                    rackLayoutInfo.UseHorizontalEnumerationScheme = true;
                    rackLayoutInfo.Distortion = Distortion.DistortAlongDimension1;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;      
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;      
                    rackLayoutInfo.NextOddXPositionFactor           = -1;      
                    rackLayoutInfo.NextOddYPositionFactor           = -1;           
                    break;
                }
                case RackType.Rack22PosWps:
                {                    
                    rackLayoutInfo.XNumber                          = 5;             
                    rackLayoutInfo.YNumber                          = 4;             
                    rackLayoutInfo.XSize                            = 17d;           
                    rackLayoutInfo.YSize                            = 11d;           
                    rackLayoutInfo.Angle                            = -90;           
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = true;          
                    rackLayoutInfo.Distortion                       = Distortion.DistortAlongDimension1;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;      
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;      
                    rackLayoutInfo.NextOddXPositionFactor           = -1;      
                    rackLayoutInfo.NextOddYPositionFactor           = -1;               
                    break;
                }
                case RackType.Rack40PosWps:
                {                      
                    rackLayoutInfo.XNumber                          = 5;              
                    rackLayoutInfo.YNumber                          = 8;              
                    rackLayoutInfo.XSize                            = 17d;            
                    rackLayoutInfo.YSize                            = 11d;            
                    rackLayoutInfo.Angle                            = -90;            
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = true;           
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;      
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;      
                    rackLayoutInfo.NextOddXPositionFactor           = -1;      
                    rackLayoutInfo.NextOddYPositionFactor           = -1;               
                    break;
                }
                case RackType.Rack96Pos:
                {                    
                    rackLayoutInfo.XNumber                          = 8;
                    rackLayoutInfo.YNumber                          = 12;
                    rackLayoutInfo.XSize                            = 25d;
                    rackLayoutInfo.YSize                            = 17d;
                    rackLayoutInfo.Angle                            = -90;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = true;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 1;          
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;      
                    rackLayoutInfo.NextOddXPositionFactor           = -1;         
                    rackLayoutInfo.NextOddYPositionFactor           = -1;
                    break;
                }
                case RackType.Rack96PosFoxy:
                {                    
                    rackLayoutInfo.XNumber                          = 12;
                    rackLayoutInfo.YNumber                          =  8;
                    rackLayoutInfo.XSize                            = 25d;
                    rackLayoutInfo.YSize                            = 17d;
                    // Angle 180 takes the unswapped branch, and the Even Y factor of −1 places a
                    // second 96Pos_Foxy one tray height, 17, below the first.
                    rackLayoutInfo.Angle                            = 180;
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    rackLayoutInfo.NextEvenXPositionFactor          = 0;
                    rackLayoutInfo.NextEvenYPositionFactor          = -1;
                    rackLayoutInfo.NextOddXPositionFactor           = 0;
                    rackLayoutInfo.NextOddYPositionFactor           = 0;
                    break;
                }
                case RackType.RackNotUsed:
                default:
                {
                    rackLayoutInfo.XNumber                          = 0;            
                    rackLayoutInfo.YNumber                          = 0;            
                    rackLayoutInfo.XSize                            = 0.0;          
                    rackLayoutInfo.YSize                            = 0.0;          
                    rackLayoutInfo.Angle                            = 0;          
                    rackLayoutInfo.UseHorizontalEnumerationScheme   = false;        
                    rackLayoutInfo.NextEvenXPositionFactor          = 0;       
                    rackLayoutInfo.NextEvenYPositionFactor          = 0;       
                    rackLayoutInfo.NextOddXPositionFactor           = 0;       
                    rackLayoutInfo.NextOddYPositionFactor           = 0;       
                    rackLayoutInfo.Distortion                       = Distortion.NotDistorted;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the timing check with the caller's level and message. Only when the check passes
        /// does it call handler with the new int value; a null value calls nothing.
        /// </summary>
        private void HandleOnPreflightSetProperty(SetPropertyEventArgs args, AuditLevel level, string message, PreflightSetPropertyHandler handler)
        {
            if (IsEmergencyOrInitial(args.RunContext, level, message))
            {
                PreflightVariables pfVars = args.RunContext.CustomData as PreflightVariables;
                SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;

                if (setIntPropertyEventArgs.NewValue != null)
                {
                    handler(pfVars, setIntPropertyEventArgs.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Signature of the lambdas that copy one int value into PreflightVariables and set the
        /// matching flag.
        /// </summary>
        private delegate void PreflightSetPropertyHandler(PreflightVariables pfVars, int value);

        /// <summary>
        /// True for emergency programs, the initial time section, or any time at or before 0
        /// minutes. Otherwise it audits the message at the given level and returns false, so a
        /// setting made later in a program is never recorded for the checks.
        /// </summary>
        private bool IsEmergencyOrInitial(IRunContext context, AuditLevel level, string message)
        {
            if (context.IsEmergency || context.ProgramTime.Initial || context.ProgramTime.Minutes <= 0.0)
            {
                return true;
            }

            m_Device.AuditMessage(level, message);
            return false;
        }
        #endregion

        #region Communication specific common methods

        /// <summary>
        /// Uses an ordinal, case-sensitive comparison of the first two characters: "OK" and "OK 1"
        /// pass, while "ok", "O" and the empty string fail.
        /// </summary>
        private bool ReplyIsOk(string reply)
        {
            //  Returns true, if the first two characters are "OK"
            return (reply.Length >= OkReplyLength) && (reply.Substring(0, OkReplyLength) =="OK");
        }

        /// <summary>
        /// Used after commands whose result has no symbol to update; a reply that is not OK goes to
        /// ReportError and is audited at Abort.
        /// </summary>
        private void ReportErrorIfReplyNotOk(string reply)
        {
            if (!ReplyIsOk(reply))
            {
                ReportError(reply);
            }
        }
        #endregion

        #region Control and Worker Thread functions

        /// <summary>
        /// Uses Comm.GetFirmwareVersion as a connection check. An empty reply audits at Abort,
        /// calls Driver.ErrorDisconnect and ends the loop. Otherwise the thread waits up to 10 s on
        /// m_ResetEvent and ends once OnDisconnect has signalled it.
        /// </summary>
        private void WorkerThreadBody()
        {
            // The WorkerThread is started in the OnConnect and after returning reports
            // the connection to the device being established.

            while (!ThreadBreak)
            {
                //  Update the firmware version string to check the connection to the device (error check).
                string repeatFirmwareVersion = Driver.Comm.GetFirmwareVersion();

                if (repeatFirmwareVersion.Length == 0)
                {
                    ThreadBreak = true;
                    m_Device.AuditMessage(AuditLevel.Abort, Resources.ERR_ErrorDisconnect);
                    Driver.ErrorDisconnect();
                }
                else
                {
                    //  Wait for the specified amount of time to elapse until we send the
                    //  FirmwareVersion command again. It could also be possible that we need
                    //  to terminate. In this case, the ResetEvent gets signaled (by us) in the
                    //  OnDisConnect function.
                    bool signalState = m_ResetEvent.WaitOne(StatusUpdateIntervalMilliSec);

                    //  If we had been signalled, we need to terminate
                    if (signalState)
                    {
                        ThreadBreak = true;
                    }
                }
            }
        }
        #endregion
    }
}
