using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.Common;


namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
#pragma warning disable 1591

    public class FirmwareCommandInfo : IFirmwareCommandInfo, IEquatable<IFirmwareCommandInfo>
    {
        /// <summary>
        /// The type is scaled by this factor so the id fits in the lower digits. For example, enum
        /// value 2 with id 1234 gives 200000 + 1234 = 201234. Ids up to 65535 stay below the
        /// factor, so the pair never collides.
        /// </summary>
        private static readonly uint s_PacketTypeFactor = 100000;
        //This is used to map command type to a different character which is then transmitted via USB or LAN
        internal static readonly IDictionary<CommandType, byte> CommandTypeChars = new Dictionary<CommandType, byte>()
        {
            {CommandType.Get, (byte)'G'},
            {CommandType.Set, (byte)'S'},
            {CommandType.Control, (byte)'C'},
            {CommandType.Handshake, (byte)'H'},
            {CommandType.UploadData, (byte)'U'},
            {CommandType.DownloadFirmware, (byte)'D'},
            {CommandType.Error, (byte)'E'},
            {CommandType.Read, (byte)'R'},
            {CommandType.Write, (byte)'W'},
            {CommandType.None, (byte)' '}
        };

        public int IndexOfPair(CommandType type)
        {
            // This assumes the enum values of the pair's types start at 1. The result is not
            // range-checked.
            return (int)(type) - 1;
        }

        /// <summary>
        /// Indicates whether this firmware command is a getter or setter, and conforms to the CommunicationCommand type. All other commands
        /// should be control commands.
        /// </summary>
        public CommandType CommandType { get; private set; }

        /// <summary>
        /// Stores the command id for the debug command information.
        /// </summary>
        public ushort CommandId { get; private set; }

        /// <summary>
        /// Stores the command name or string for the debug command information.
        /// </summary>
        public string CommandName { get; private set; }

        /// <summary>
        /// Gets a unique id for the communications command.
        /// </summary>
        public uint UniqueCommandId { get { return (uint)CommandType * s_PacketTypeFactor + CommandId; } }

        /// <summary>
        /// Creates an instance of a <see cref="FirmwareCommandInfo"/> object with the supplied data.
        /// </summary>
        /// <param name="commandType">The command type.</param>
        /// <param name="commandId">The command Id for the transmitter.</param>
        /// <param name="commandName">The command name (as defined in the programmers manual, e.g. RSFr).</param>
        public FirmwareCommandInfo(CommandType commandType, ushort commandId, string commandName)
        {
            CommandType = commandType;
            CommandId = commandId;
            CommandName = commandName;
        }

        /// <summary>
        /// Creates a new <see cref="FirmwareCommandInfo"/> instance from a byte array.
        /// </summary>
        /// <param name="packet">The buffer to create the instance from.</param>
        /// <returns>A new <see cref="FirmwareCommandInfo"/> instance created from the provided buffer.</returns>
        public static IFirmwareCommandInfo FromBytes(byte[] packet)
        {
            return new FirmwareCommandInfo(
                CommunicationHelper.GetCommandType(packet),
                CommunicationHelper.GetCommandId(packet),
                CommunicationHelper.GetCommandName(packet));
        }

        /// <summary>
        /// Creates a <see cref="FirmwareCommandInfo"/> pair.
        /// </summary>
        /// <param name="commandId">The command Id for the transmitter.</param>
        /// <param name="commandName">The command name (as defined in the programmers manual, e.g. RSFr).</param>
        /// <returns>A pair of commands.</returns>
        public static IEnumerable<IFirmwareCommandInfo> CreatePair(ushort commandId, string commandName)
        {
            // The order matters: callers documented on CommandData expect the Get first and Set
            // second, although the accessors search by type.
            return new List<IFirmwareCommandInfo>
                   {
                       new FirmwareCommandInfo(CommandType.Get, commandId, commandName),
                       new FirmwareCommandInfo(CommandType.Set, commandId, commandName)
                   };
        }

        /// <summary>
        /// Creates a <see cref="FirmwareCommandInfo"/> instance.
        /// </summary>
        /// <param name="commandType">The command type.</param>
        /// <param name="commandId">The command Id for the transmitter.</param>
        /// <param name="commandName">The command name (as defined in the programmers manual, e.g. RSFr).</param>
        /// <returns>A single element command collection.</returns>
        public static IEnumerable<IFirmwareCommandInfo> CreateSingle(CommandType commandType, ushort commandId, string commandName)
        {
            return new List<IFirmwareCommandInfo>
                   {
                       new FirmwareCommandInfo(commandType, commandId, commandName)
                   };
        }
      
        /// <summary>
        /// Returns the string form of this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            // Only the first letter of the enum name is used, with the id zero-padded to four
            // digits. For example, Get with id 12 and name RSFr gives "G0012 RSFr".
            return CommandType.ToString()[0] + CommandId.ToString("D4") + " " + CommandName;
        }

        public bool Equals(IFirmwareCommandInfo other)
        {
            // Only the type and id take part, the name is ignored. No GetHashCode override matches
            // this Equals.
            return other != null && UniqueCommandId == other.UniqueCommandId;
        }
    }
}
