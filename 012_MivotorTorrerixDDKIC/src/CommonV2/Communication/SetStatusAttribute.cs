using System;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>
    /// Provides metadata about a property which is associated with a device set status command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    public sealed class SetStatusAttribute : Attribute
    {
        /// <summary>
        /// Gets the command information.
        /// </summary>
        public IFirmwareCommandInfo FirmwareCommandInfo { get; private set; }

        /// <summary>
        /// Gets the <see cref="IStatusBridge"/>.
        /// </summary>
        public Mivotor.Torrerix.DDK.IC.Common.IStatusBridge StatusBridge { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetStatusAttribute"/>.
        /// </summary>
        /// <param name="commandId">Command ID of the command.</param>
        /// <param name="commandString">ASCII string value of the command.</param>
        /// <param name="firmwareType">Type of the firmware value.</param>
        public SetStatusAttribute(ushort commandId, string commandString, Type firmwareType)
            : this(CommandType.Set, commandId, commandString, firmwareType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetStatusAttribute"/>.
        /// </summary>
        /// <param name="commandType">Command type of the command.</param>
        /// <param name="commandId">Command ID of the command.</param>
        /// <param name="commandString">ASCII string value of the command.</param>
        /// <param name="firmwareType">Type of the firmware value.</param>
        public SetStatusAttribute(CommandType commandType, ushort commandId, string commandString, Type firmwareType)
        {
            // The command type, ID and ASCII string are bundled so the command can be sent when
            // this property is set.
            FirmwareCommandInfo = new FirmwareCommandInfo(commandType, commandId, commandString);
            // The factory picks the bridge for the firmware value type; for string replies of
            // fixed length, use the stringLength overloads instead.
            StatusBridge = StatusBridgeFactory.CreateStatusBridge(firmwareType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetStatusAttribute"/> class.
        /// </summary>
        /// <param name="commandId">Command ID of the command.</param>
        /// <param name="commandString">ASCII string value of the command.</param>
        /// <param name="stringLength">Length of the expected string response.</param>
        public SetStatusAttribute(ushort commandId, string commandString, int stringLength)
            : this(CommandType.Set, commandId, commandString, stringLength)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetStatusAttribute"/> class.
        /// </summary>
        /// <param name="commandType">Command type of the command.</param>
        /// <param name="commandId">Command ID of the command.</param>
        /// <param name="commandString">ASCII string value of the command.</param>
        /// <param name="stringLength">Length of the expected string response.</param>
        public SetStatusAttribute(CommandType commandType, ushort commandId, string commandString, int stringLength)
        {
            // Same command information as the typed overload; only the way the reply is decoded
            // differs.
            FirmwareCommandInfo = new FirmwareCommandInfo(commandType, commandId, commandString);
            // The reply is read as a string of exactly stringLength characters, which also sets
            // the bridge's DataSize.
            StatusBridge = new StringStatusBridge(stringLength);
        }
    }
}
