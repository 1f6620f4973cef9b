using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>
    /// Stores the information of one tuple of 'get' and 'set' UIDs to the firmware.
    /// </summary>
    [CLSCompliant(false)]
    public class FirmwareByteCommandData<T> : ICommandData
    {
        /// <summary>
        /// Gets the command information array. The first value corresponds the 'get' command, and the second value the 'set' command.
        /// </summary>
        public IEnumerable<IFirmwareCommandInfo> CommandInfos { get; private set; }

        public IByteConverter<T> Converter { get; private set; }

        public static FirmwareByteCommandData<T> Create(IEnumerable<IFirmwareCommandInfo> commandInfos, IByteConverter<T> converter)
        {
            // No validation is done here. A null collection surfaces only when an accessor such as
            // Getter is called.
            return new FirmwareByteCommandData<T> {CommandInfos = commandInfos, Converter = converter};
        }
    }
}
