using System;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Members carry implicit values 0 to 3 by order, and NotConfigured is the default of an
    /// uninitialized field. Inserting or reordering members renumbers every later one.
    /// </summary>
    enum ConfigurableState
    {
        NotConfigured,
        Uninstalled,
        Installed,
        Changed,
    }

    /// <summary>
    /// Ready is 0 and so the default. The busy states name which one-wire or RFID source is still
    /// being read.
    /// </summary>
    enum UserDataState
    {
        Ready,
        SuppressorBusy,
        CrtcBusy,
        RfidBusy
    }

    /// <summary>
    /// Values follow declaration order from Independent = 0, so a new mode belongs at the end if
    /// these values are stored or compared as numbers.
    /// </summary>
    enum EgOperation
    {
        Independent,
        Combined_K2CO3,
        Combined_Epm,
        Combined_2,
        Combined_3
    }

    /// <summary>
    /// Egc1 to Egc3 are 0, 1 and 2, so a value can index a per-EGC array of length Count.
    /// </summary>
    enum EgcType
    {
        /// <summary>
        /// EGC connected to the 3-module board.
        /// </summary>
        Egc1,

        /// <summary>
        /// EGC connected to Channel X in the 2-module board (Optional).
        /// </summary>
        Egc2,

        /// <summary>
        /// EGC connected to Channel Y in the 2-module board (Optional).
        /// </summary>
        Egc3,

        /// <summary>
        /// Number of EGC.
        /// </summary>
        Count
    }

    /// <summary>
    /// Members are bit values and may be combined. Test them with a bitwise AND rather than
    /// equality when a single CRTC matters.
    /// </summary>
    [Flags]
    enum CrtcType
    {
        /// <summary>
        /// Zero means no CRTC. HasFlag(None) is true for every value, so check None with equality.
        /// </summary>
        None = 0,
        /// <summary>
        /// CRTC in the 3-module board.
        /// </summary>
        Analytical = 1,
        /// <summary>
        /// CRTC in the 2-module board (Optional).
        /// </summary>
        Capillary = 2,
        /// <summary>
        /// Both equals Analytical | Capillary (1 | 2 = 3). A new member must take the next free
        /// bit, 4, or it will overlap this mask.
        /// </summary>
        Both = 3
    }

    /// <summary>
    /// One bit per one-wire source. Readiness builds up by OR-ing bits as each source reports.
    /// </summary>
    [Flags]
    enum OneWireDataReadyFlag
    {
        /// <summary>
        /// Zero is the starting state before any source has reported.
        /// </summary>
        NotReady = 0,
        Suppressor1Ready = 1,
        Suppressor2Ready = 2,
        Crtc1Ready = 4,
        Crtc2Ready = 8,
        /// <summary>
        /// AllReady is 1 | 2 | 4 | 8 = 15. A partial result such as 5 (Suppressor1 and Crtc1) is
        /// not equal to it, so compare against the full mask.
        /// </summary>
        AllReady = 15
    }

    /// <summary>
    /// The module's operating mode ("SYS mode"). Init is the normal mode; the others are entered
    /// for service work such as calibrations.
    /// </summary>
    enum ICS4500OperatingMode
    {
        Init,
        DirectControl,
        Diagnostic,
        Calibration
    }

    /// <summary>
    /// Initial values of the status and option properties: Idle for a status with nothing to
    /// report, Ok for an option that is present.
    /// </summary>
    static class StatusOffset
    {
        public const int Idle = 0;
        public const int Ok = 1;
    }

    /// <summary>
    /// Off and On of a power supply channel's mode.
    /// </summary>
    enum Switch
    {
        Off,
        On
    }
}
