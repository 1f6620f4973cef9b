using Mivotor.Torrerix.DDK.IC.Common.Communication;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    /// A driver error: the message and level an instrument error code is reported with, and how
    /// often it was reported or found inactive since.
    /// </summary>
    public class DriverError
    {
        public DriverError(string message, DriverErrorLevel level)
        {
            Message = message;
            Level = level;
        }

        public string Message { get; private set; }
        public DriverErrorLevel Level { get; private set; }

        /// <summary>
        /// Number of successive error buffers that held this error.
        /// </summary>
        public int RepeatCount { get; set; }

        /// <summary>
        /// Number of successive error buffers without this error since it was last held.
        /// </summary>
        public int ClearCount { get; set; }
    }

    /// <summary>
    /// An error as the firmware reports it: its code and severity (a <see cref="FirmwareErrorLevel"/>).
    /// </summary>
    public class FirmwareError
    {
        public FirmwareError(ushort code, ushort severity)
        {
            Code = code;
            Severity = severity;
        }

        public ushort Code { get; private set; }
        public ushort Severity { get; private set; }
    }
}
