using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>
    /// Stores the information of one tuple of 'get' and 'set' UIDs to the firmware.
    /// </summary>
    [CLSCompliant(false)]
    public class CommandData : ICommandData
    {
        /// <summary>
        /// Gets the command information array. The first value corresponds the 'get' command, and the second value the 'set' command.
        /// </summary>
        public IEnumerable<IFirmwareCommandInfo> CommandInfos { get; private set; }
        
        /// <summary>
        /// Gets the property converter instance.
        /// </summary>
        public IPropertyConverter PropertyConverter { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandData"/> structure.
        /// </summary>
        /// <param name="commandInfos">Command information.</param>
        /// <param name="converter">Property converter.</param>
        public CommandData(IEnumerable<IFirmwareCommandInfo> commandInfos, IPropertyConverter converter)
        {
            // Both values are stored as given, without null checks. The Getter and Setter
            // extensions search by type, so the order of the collection only matters to code that
            // indexes it.
            CommandInfos = commandInfos;
            PropertyConverter = converter;
        }
    }
}
