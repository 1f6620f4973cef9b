using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    /// Constants shared by the driver's devices: texts of named values, default configuration
    /// values, firmware string sizes and audit levels.
    /// </summary>
    public static class CommonConstants
    {
        public enum CellInstallation
        {
            NotInstalled = 0,
            Installed = 1
        }

        public enum ConnectionStatus
        {
            Off = 0,
            Ok = 1
        }

        public enum DisableEnableState
        {
            Disable = 0,
            Enable = 1
        }

        public enum FalseTrueState
        {
            False = 0,
            True = 1
        }

        public enum InstallState
        {
            Not_Installed = 0,
            Installed = 1
        }

        public enum OffOnState
        {
            Off = 0,
            On = 1
        }

        public enum enQdCellType
        {
            QD_FLOW_CELL = 0
        }

        /// <summary>
        /// Off and On as firmware and property values.
        /// </summary>
        public const short Off = 0;
        public const short On = 1;

        /// <summary>
        /// The named value 0 of a value that may be "None".
        /// </summary>
        public const double None = 0;

        public const string True = "True";
        public const string False = "False";
        public const string Yes = "Yes";
        public const string No = "No";
        public const string Enable = "Enable";
        public const string Disable = "Disable";
        public const string TtlOn = "On";
        public const string TtlOff = "Off";
        public const string Intransit = "Intransit";
        public const ushort NotAvailable = ushort.MaxValue;

        /// <summary>
        /// Results of the firmware download steps.
        /// </summary>
        public const string OK = "OK";
        public const string Done = "Done";
        public const string Abort = "Abort";

        public const string Delimiter = "|";
        public const char DelimiterChar = '|';
        public const string Underscore = "_";
        public const char SpaceChar = ' ';
        public const byte ASCII_Char_Blank = 0x20;

        /// <summary>
        /// Values a configuration or a module reports when nothing else is known.
        /// </summary>
        public const string Demo = "Demo";
        public const string DefaultFirmwareVersion = "0.0.0";
        public const string DefaultModuleName = "ICS4500";
        public const string DefaultModuleLocation = "";
        public const string IdString = "Simulation";

        /// <summary>
        /// Resource key of the message that a gradient was limited by the flow.
        /// </summary>
        public const string AdjustConcentrationBasedOnFlow = "AdjustConcentrationBasedOnFlow";

        /// <summary>
        /// Firmware string and symbol lengths.
        /// </summary>
        public const int DemoFilenameSize = 256;
        public const int DeviceNameSize = 32;
        public const int DeviceTypeSize = 32;
        public const int ModelNoSize = 32;
        public const int ModelVariantSize = 32;
        public const int EgcSerialNumberSize = 12;
        public const int QdVisibleCellSerialNumberBits = 8;

        /// <summary>
        /// Factor from a base unit to its thousandth (V to mV, s to ms).
        /// </summary>
        public const int MilliFactor = 1000;

        public static readonly string[] OperatingModes = { "Init", "DirectControl", "Diagnostic", "Calibration" };
        public static readonly string[] DefaultModesText = { "Normal_Edge", "Inverted_Edge", "Normal_Pulse", "Inverted_Pulse" };
        public static readonly string[] RelayOpenClosedStates = { "Open", "Closed" };
        public static readonly string[] RelayOpenClosedHelpIds = { "Opens the relay.", "Closes the relay." };
        public static readonly string[] InjectValve3States = { "Load", "Inject", Intransit };
        public static readonly string[] LoadInjectHelpIds = { "Switches the valve to the load position.", "Switches the valve to the inject position." };
        public static readonly string[] ValveABHelpIds = { "Switches the valve to position A.", "Switches the valve to position B." };

        public const AuditLevel ProtData = AuditLevel.Debug;
        public const AuditLevel ParameterAuditLevel = AuditLevel.Service;
        public const AuditLevel RfidAuditLevel = AuditLevel.Service;
        public const AuditLevel runAuditTrailLevel = AuditLevel.Normal;
    }

    /// <summary>
    /// Resource keys the driver looks up through <see cref="CommonResources"/>.
    /// </summary>
    public static class CommonResourceId
    {
        public const string ActivationDate = "ActivationDate";
        public const string CDDevice = "CDDevice";
        public const string EDDevice = "EDDevice";
        public const string QDDevice = "QDDevice";
        public const string PressureChannel = "PressureChannel";
        public const string CalibrationInProgress = "CalibrationInProgress";
        public const string DownloadOK = "DownloadOK";
        public const string DownloadFailed = "DownloadFailed";
        public const string ModuleIsInUse = "ModuleIsInUse";
        public const string NotApplicable = "NotApplicable";
    }
}
