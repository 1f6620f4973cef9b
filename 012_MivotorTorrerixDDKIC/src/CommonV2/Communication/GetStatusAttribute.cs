using System;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>
    /// Specifies the command string to poll for communication with the firmware device, and a bridge to update the supplied property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple=true)]
    public sealed class GetStatusAttribute : Attribute
    {
        /// <summary>
        /// Contains firmware command information.
        /// </summary>
        public IFirmwareCommandInfo FirmwareCommandInfo { get; private set; }

        /// <summary>
        /// Contains bridged status information.
        /// </summary>
        public IStatusBridge StatusBridge { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetStatusAttribute"/> class.
        /// </summary>
        /// <param name="commandId">Command id.</param>
        /// <param name="commandString">Command string.</param>
        /// <param name="firmwareType">Firmware data type.</param>
        public GetStatusAttribute(ushort commandId, string commandString, Type firmwareType)
            : this(CommandType.Get, commandId, commandString, firmwareType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetStatusAttribute"/> class.
        /// </summary>
        /// <param name="commandId">Command id.</param>
        /// <param name="commandString">Command string.</param>
        /// <param name="stringLength">String length to be converted.</param>
        public GetStatusAttribute(ushort commandId, string commandString, int stringLength)
            : this(CommandType.Get, commandId, commandString, stringLength)
        {
        }

        private GetStatusAttribute(CommandType commandType, ushort commandId, string commandString, Type firmwareType)
        {
            // The command type is always Get through the public constructors. The bridge chosen by
            // the firmware type decides how reply bytes become a property value.
            FirmwareCommandInfo = new FirmwareCommandInfo(commandType, commandId, commandString);
            StatusBridge = StatusBridgeFactory.CreateStatusBridge(firmwareType);
        }

        private GetStatusAttribute(CommandType commandType, ushort commandId, string commandString, int stringLength)
        {
            FirmwareCommandInfo = new FirmwareCommandInfo(commandType, commandId, commandString);
            // String replies use a bridge with a fixed length, in place of a type-driven
            // converter.
            StatusBridge = new StringStatusBridge(stringLength);
        }
    }
}
