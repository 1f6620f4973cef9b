using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.Common.Communication
{
    public enum ResponseError
    {
        NoError,
        InvalidParameter,
        UnknownCommand,
        ModuleInDirectControl,
        DiagnosticIsRunning,
        CalibrationIsRunning,
        CRCChecksumFailed,
        ResynchronizationOccurred,
        CommunicationBufferOverflowed,
        HardwareNotInstalled
    }

    /// <summary>
    /// Ignored means the command did not take the lock; Finished means a lock it held has been
    /// released.
    /// </summary>
    public enum CommunicationLockState
    {
        Ignored, Locked, Finished
    }

    public enum DriverErrorLevel
    {
        /// <summary>
        /// Service is -64, kept well below Ignore (0) so it cannot collide with the ascending
        /// severity levels.
        /// </summary>
        Service = -64,
        Ignore = 0,
        Message,
        Warning,
        AbortInjection,
        AbortBatch
    }

    // Note: The actual firmware implementation does not use the error level.
    //       They are defined as an example. They can be modified at anytime.
    //       Keep 0 for Info. As it used to determine success/error w/o understanding the codes.
    public enum FirmwareErrorLevel
    {
        Information,
        Warning,
        Noncritical,
        Serious,
        Critical
    }

    public enum FirmwareDownloadCmd
    {
        /// <summary>
        /// Numbering starts at 1 so that 0 is never a valid step.
        /// </summary>
        Start = 1,
        Download,
        End
    }
}
