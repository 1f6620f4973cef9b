using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.CommonV2;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
#pragma warning disable 1591
    /// <summary>
    /// A command pairs firmware command info with an optional data payload and an optional reply
    /// callback. Equality compares the info and the data bytes only, so the callback and callback
    /// time never affect it.
    /// </summary>
    public class FirmwareCommand : IFirmwareCommand, IEquatable<IFirmwareCommand>
#pragma warning restore 1591
    {
        /// <summary>
        /// Information associated with a <see cref="FirmwareCommand"/>.
        /// </summary>
        public IFirmwareCommandInfo FirmwareCommandInfo { get; private set; }

        /// <summary>
        /// Callback associated with the <see cref="FirmwareCommand"/>.
        /// </summary>
        public Action<byte[]> DeviceCallback { get; private set; }

        /// <summary>
        /// Time at which the callback is invoked.
        /// </summary>
        public CallbackTime CallbackTime { get; private set; }

        /// <summary>
        /// Command data associated with the <see cref="FirmwareCommand"/>.
        /// </summary>
        public byte[] CommandData { get; set; }

        /// <summary>
        /// Size of command data in bytes.
        /// </summary>
        public uint CommandDataSize
        {
            get
            {
                // A null payload counts as zero bytes, so a command without data is sized the same
                // as one with an empty array.
                return (this.CommandData == null) ? 0 : (uint)this.CommandData.Length;
            }
        }

        /// <summary>
        /// Size of the command in bytes.
        /// </summary>
        public uint CommandSize
        {
            // This call does not need to be cached. GetPacketLength is fast enough in itself.
            [DebuggerStepThrough]
            get { return CommunicationHelper.GetPacketLength(this); }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCommand"/> class.
        /// </summary>
        public FirmwareCommand()
        {
            // The parameterless form leaves the info null. Equals and GetHashCode dereference
            // FirmwareCommandInfo, so such an instance is only suited to ToString until its info
            // is set.
            Initialize(null, null, null);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCommand"/> class with firmware command information.
        /// </summary>
        /// <param name="firmwareCommandInfo">Information corresponding to the <see cref="FirmwareCommand"/>.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommandInfo"/> is <b>null</b>.</exception>
        public FirmwareCommand(IFirmwareCommandInfo firmwareCommandInfo)
        {
            if (firmwareCommandInfo == null) { throw new ArgumentNullException("firmwareCommandInfo"); }

            Initialize(firmwareCommandInfo, null, null);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCommand"/> class with firmware command information and command data.
        /// </summary>
        /// <param name="firmwareCommandInfo">Information corresponding to the <see cref="FirmwareCommand"/>.</param>
        /// <param name="commandData">Data associated with the <see cref="FirmwareCommand"/>.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommandInfo"/> is <b>null</b>.</exception>
        public FirmwareCommand(IFirmwareCommandInfo firmwareCommandInfo, byte[] commandData)
        {
            if (firmwareCommandInfo == null) { throw new ArgumentNullException("firmwareCommandInfo"); }
                        
            Initialize(firmwareCommandInfo, commandData, null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCommand"/> class with firmware command information and a command callback.
        /// </summary>
        /// <param name="firmwareCommandInfo">Information corresponding to the <see cref="FirmwareCommand"/>.</param>
        /// <param name="deviceCallback">Callback associated with the <see cref="FirmwareCommand"/>.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommandInfo"/> is <b>null</b>.</exception>
        public FirmwareCommand(IFirmwareCommandInfo firmwareCommandInfo, Action<byte[]> deviceCallback)
        {
            if (firmwareCommandInfo == null) { throw new ArgumentNullException("firmwareCommandInfo"); }

            // Supplying a callback without an explicit time defaults it to AfterReceived. Without
            // a callback, Initialize leaves CallbackTime at None.
            Initialize(firmwareCommandInfo, null, deviceCallback, CallbackTime.AfterReceived);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCommand"/> class with firmware command information, command data, and a command callback.
        /// </summary>
        /// <param name="firmwareCommandInfo">Information corresponding to the <see cref="FirmwareCommand"/>.</param>
        /// <param name="commandData">Data associated with the <see cref="FirmwareCommand"/>.</param>
        /// <param name="deviceCallback">Callback associated with the <see cref="FirmwareCommand"/>.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommandInfo"/> or <paramref name="commandData"/> is <b>null</b>.</exception>
        public FirmwareCommand(IFirmwareCommandInfo firmwareCommandInfo, byte[] commandData, Action<byte[]> deviceCallback)
        {
            if (firmwareCommandInfo == null) { throw new ArgumentNullException("firmwareCommandInfo"); }
            // Unlike the info-and-data constructor, this overload rejects null data, because a
            // callback paired with data requires a payload.
            if (commandData == null) { throw new ArgumentNullException("commandData"); }

            Initialize(firmwareCommandInfo, commandData, deviceCallback, CallbackTime.AfterReceived);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCommand"/> class with firmware command information, a command callback, and a callback time.
        /// </summary>
        /// <param name="firmwareCommandInfo">Information corresponding to the <see cref="FirmwareCommand"/>.</param>
        /// <param name="deviceCallback">Callback associated with the <see cref="FirmwareCommand"/>.</param>
        /// <param name="callbackTime">Time at which the callback is invoked.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommandInfo"/> is <b>null</b>.</exception>
        public FirmwareCommand(IFirmwareCommandInfo firmwareCommandInfo, Action<byte[]> deviceCallback, CallbackTime callbackTime)
        {
            if (firmwareCommandInfo == null) { throw new ArgumentNullException("firmwareCommandInfo"); }

            Initialize(firmwareCommandInfo, null, deviceCallback, callbackTime);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCommand"/> class with firmware command information, command data, a command callback, and a callback time.
        /// </summary>
        /// <param name="firmwareCommandInfo">Information corresponding to the <see cref="FirmwareCommand"/>.</param>
        /// <param name="commandData">Data associated with the <see cref="FirmwareCommand"/>.</param>
        /// <param name="deviceCallback">Callback associated with the <see cref="FirmwareCommand"/>.</param>
        /// <param name="callbackTime">Time at which the callback is invoked.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommandInfo"/> or <paramref name="commandData"/> is <b>null</b>.</exception>
        public FirmwareCommand(IFirmwareCommandInfo firmwareCommandInfo, byte[] commandData, Action<byte[]> deviceCallback, CallbackTime callbackTime)
        {
            if (firmwareCommandInfo == null) { throw new ArgumentNullException("firmwareCommandInfo"); }
            if (commandData == null) { throw new ArgumentNullException("commandData"); }

            Initialize(firmwareCommandInfo, commandData, deviceCallback, callbackTime);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCommand"/> class having no arguments and no response.
        /// </summary>
        /// <param name="commandTypes">The type of firmware command.</param>
        /// <param name="commandId">The command to send to the device.</param>
        /// <param name="commandName">The name of the command to send to the device.</param>
        public FirmwareCommand(CommandType commandTypes, ushort commandId, string commandName)
            : this(new FirmwareCommandInfo(commandTypes, commandId, commandName))
        {
            // Nothing to do...
        }

        /// <summary>
        /// Creates a new <see cref="FirmwareCommand"/> instance from a byte array.
        /// </summary>
        /// <param name="packet">The byte array (packet sent to a device).</param>
        /// <returns>A <see cref="FirmwareCommand"/> instance equivalent to the byte array.</returns>
        public static IFirmwareCommand FromBytes(byte[] packet)
        {
            // The packet is parsed twice, once for the header fields and once for the payload.
            // Both helpers read the same buffer, so the packet must be a complete host-to-device
            // layout.
            return new FirmwareCommand(
                CommonV2.Communication.FirmwareCommandInfo.FromBytes(packet),
                CommunicationHelper.GetCommandData(packet));
        }

        /// <summary>
        /// Converts a <see cref="IFirmwareCommand"/> to a corresponding byte array.
        /// </summary>
        /// <param name="command">The <see cref="IFirmwareCommand"/> instance to convert.</param>
        /// <returns>A byte array equivalent to the <see cref="IFirmwareCommand"/> instance.</returns>
        public static byte[] ToBytes(IFirmwareCommand command)
        {
            // The buffer is sized from CommandSize before it is filled. The packet helper must
            // write exactly that many bytes for the round trip through FromBytes to hold.
            var commandBuffer = new byte[command.CommandSize];
            CommunicationHelper.CreateHostToDevicePacket(command, ref commandBuffer);

            return commandBuffer;
        }

        /// <summary>
        /// Creates a firmware command.
        /// </summary>
        /// <param name="firmwareCommand">The firmware command to use as the template for the created <see cref="IFirmwareCommand"/>; cannot be <b>null</b>.</param>
        /// <returns>An <see cref="IFirmwareCommand"/> with no data or callback.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommand"/> is <b>null</b>.</exception>
        public static IFirmwareCommand CreateCommand(IFirmwareCommandInfo firmwareCommand)
        {
            if (firmwareCommand == null) { throw new ArgumentNullException("firmwareCommand"); }

            return new FirmwareCommand(firmwareCommand);
        }

        /// <summary>
        /// Creates a firmware command.
        /// </summary>
        /// <param name="firmwareCommand">The firmware command to use as the template for the created <see cref="IFirmwareCommand"/>; cannot be <b>null</b>.</param>
        /// <param name="callback">The device callback to include in the command; cannot be <b>null</b>.</param>
        /// <returns>An <see cref="IFirmwareCommand"/> with no data.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommand"/> or <paramref name="callback" /> is <b>null</b>.</exception>
        public static IFirmwareCommand CreateCommand(IFirmwareCommandInfo firmwareCommand, Action<byte[]> callback)
        {
            if (firmwareCommand == null) { throw new ArgumentNullException("firmwareCommand"); }

            // The callback is not checked here, despite the documented contract. A null callback
            // still produces a command, with CallbackTime set to AfterReceived.
            return new FirmwareCommand(firmwareCommand, callback);
        }

        /// <summary>
        /// Creates a firmware command.
        /// </summary>
        /// <param name="firmwareCommand">The firmware command to use as the template for the created <see cref="IFirmwareCommand"/>; cannot be <b>null</b>.</param>
        /// <param name="callback">The device callback to include in the command; cannot be <b>null</b>.</param>
        /// <param name="callbackTime">Time at which the callback is invoked.</param>
        /// <returns>An <see cref="IFirmwareCommand"/> with no data.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommand"/> or <paramref name="callback" /> is <b>null</b>.</exception>
        public static IFirmwareCommand CreateCommand(IFirmwareCommandInfo firmwareCommand, Action<byte[]> callback, CallbackTime callbackTime)
        {
            if (firmwareCommand == null) { throw new ArgumentNullException("firmwareCommand"); }

            return new FirmwareCommand(firmwareCommand, callback, callbackTime);
        }

        /// <summary>
        /// Creates a firmware command from a value.
        /// </summary>
        /// <typeparam name="TFirmwareDataType">The firmware type.</typeparam>
        /// <param name="firmwareCommand">The firmware command to use as the template for the created <see cref="IFirmwareCommand"/>; cannot be <b>null</b>.</param>
        /// <param name="value">The property value to use as a firmware command value; cannot be <b>null</b>.</param>
        /// <returns>An <see cref="IFirmwareCommand"/> with command data.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommand"/> is <b>null</b>.</exception>
        /// <exception cref="InvalidOperationException">Thrown when data cannot be converted to a byte array.</exception>
        public static IFirmwareCommand CreateCommand<TFirmwareDataType>(IFirmwareCommandInfo firmwareCommand, TFirmwareDataType value)
        {
            if (firmwareCommand == null) { throw new ArgumentNullException("firmwareCommand"); }

            byte[] data;
            // A value whose type has no byte converter yields an InvalidOperationException naming
            // the type, rather than a command with empty data.
            if (ByteConverterHelper.TryConvertToBytes(value, out data))
            {
                return new FirmwareCommand(firmwareCommand, data);
            }

            throw new InvalidOperationException(
                String.Format(CultureInfo.InvariantCulture, "No converter available for type {0}", typeof(TFirmwareDataType)));
        }

        /// <summary>
        /// Creates a firmware command from a value with a callback.
        /// </summary>
        /// <typeparam name="TFirmwareDataType">The firmware type.</typeparam>
        /// <param name="firmwareCommand">The firmware command to use as the template for the created <see cref="IFirmwareCommand"/>; cannot be <b>null</b>.</param>
        /// <param name="value">The property value to use as a firmware command value; cannot be <b>null</b>.</param>
        /// <param name="callback">The device callback to use for the created <see cref="IFirmwareCommand"/>; cannot be <b>null</b>.</param>
        /// <param name="callbackTime">Time at which the callback is invoked.</param>
        /// <returns>An <see cref="IFirmwareCommand"/> with command data.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommand"/> or <paramref name="callback" /> is <b>null</b>.</exception>
        /// <exception cref="InvalidOperationException">Thrown when data cannot be converted to a byte array.</exception>
        public static IFirmwareCommand CreateCommand<TFirmwareDataType>(IFirmwareCommandInfo firmwareCommand, TFirmwareDataType value, Action<byte[]> callback, CallbackTime callbackTime)
        {
            if (firmwareCommand == null) { throw new ArgumentNullException("firmwareCommand"); }

            byte[] data;
            if (ByteConverterHelper.TryConvertToBytes(value, out data))
            {
                return new FirmwareCommand(firmwareCommand, data, callback, callbackTime);
            }

            throw new InvalidOperationException(
                String.Format(CultureInfo.InvariantCulture, "No converter available for type {0}", typeof(TFirmwareDataType)));
        }

        /// <summary>
        /// Creates a firmware command from a <see cref="SetPropertyEventArgs"/> instance.
        /// </summary>
        /// <typeparam name="TFirmwareDataType">The firmware type.</typeparam>
        /// <param name="firmwareCommand">The firmware command to use as the template for the created <see cref="IFirmwareCommand"/>; cannot be <b>null</b>.</param>
        /// <param name="args">The argument instance to retrieve the data from; cannot be <b>null</b>.</param>
        /// <returns>An <see cref="IFirmwareCommand"/> with command data.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommand"/> or <paramref name="args" /> is <b>null</b>.</exception>
        public static IFirmwareCommand CreateCommand<TFirmwareDataType>(IFirmwareCommandInfo firmwareCommand, SetPropertyEventArgs args)
        {
            if (firmwareCommand == null) { throw new ArgumentNullException("firmwareCommand"); }
            if (args == null) { throw new ArgumentNullException("args"); }

            var command = new FirmwareCommand(firmwareCommand, args.GetBytesFromPropertyV2<TFirmwareDataType>());
            return command;
        }

        /// <summary>
        /// Creates a firmware command from a <see cref="SetPropertyEventArgs"/> instance.
        /// </summary>
        /// <param name="firmwareCommand">The firmware command to use as the template for the created <see cref="IFirmwareCommand"/>; cannot be <b>null</b>.</param>
        /// <param name="args">The argument instance to retrieve the data from; cannot be <b>null</b>.</param>
        /// <param name="converter">The converter to use for retrieving the data from <paramref name="args"/>; cannot be <b>null</b>.</param>
        /// <returns>An <see cref="IFirmwareCommand"/> with command data.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="firmwareCommand"/>, <paramref name="args" />, or <paramref name="converter"/> is <b>null</b>.</exception>
        /// <exception cref="InvalidOperationException">Thrown when data cannot be converted to a byte array.</exception>
        public static IFirmwareCommand CreateCommand(IFirmwareCommandInfo firmwareCommand, SetPropertyEventArgs args, IPropertyConverter converter)
        {
            if (firmwareCommand == null) { throw new ArgumentNullException("firmwareCommand"); }
            if (args == null) { throw new ArgumentNullException("args"); }
            if(converter == null) { throw new ArgumentNullException("converter"); }

            byte[] bytes;
            if (converter.TryGetBytesFromProperty(args, out bytes))
            {
                // The cast selects the data-and-callback overload, which rejects null data. A
                // converter reporting success with null bytes therefore throws
                // ArgumentNullException.
                var command = new FirmwareCommand(firmwareCommand, bytes, (Action<byte[]>)null);
                return command;
            }
            // A converter that reports failure gives an InvalidOperationException with no message,
            // unlike the typed overloads.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Creates a set of firmware status commands from a symbol group.
        /// </summary>
        /// <param name="symbolGroup">The symbol group to retrieve the polled <see cref="GetStatusAttribute"/> attributes from; cannot be <b>null</b>.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> of <see cref="IFirmwareCommand"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="symbolGroup"/> is <b>null</b>.</exception>
        public static IEnumerable<IFirmwareCommand> CreatePolledStatusCommands(object symbolGroup)
        {
            if (symbolGroup == null) { throw new ArgumentNullException("symbolGroup"); }
            
            // Every GetStatus attribute matches here, so each attributed property yields at most
            // one command: the first attribute in reflection order.
            return CreateStatusCommands(symbolGroup, getStatus => true);
        }

        /// <summary>
        /// Creates a set of conditional (with regard to poll count) firmware status commands from a symbol group.
        /// </summary>
        /// <param name="symbolGroup">The symbol group to retrieve the <see cref="GetStatusAttribute"/> attributes from; cannot be <b>null</b>.</param>
        /// <param name="predicate">Function based on <see cref="GetStatusAttribute"/> that determines if attribute is used for constructing command.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> of <see cref="IFirmwareCommand"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="symbolGroup"/> is <b>null</b>.</exception>
        public static IEnumerable<IFirmwareCommand> CreateConditionalStatusCommands(object symbolGroup, Func<GetStatusAttribute, bool> predicate)
        {
            if (symbolGroup == null) { throw new ArgumentNullException("symbolGroup"); }

            return CreateStatusCommands(symbolGroup, predicate);
        }

        /// <summary>
        /// Properties are scanned across public and non-public instance members. Each match
        /// produces one Get-style command whose callback writes the reply back into that property
        /// through the attribute's status bridge.
        /// </summary>
        private static IEnumerable<IFirmwareCommand> CreateStatusCommands(object symbolGroup, Func<GetStatusAttribute, bool> predicate)
        {
            var statusCommands = new List<IFirmwareCommand>();

            var properties = symbolGroup.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var property in properties)
            {
                // get list of firmware command info attributes
                var getStatusAttribute = property.GetCustomAttributes(false)
                    .OfType<GetStatusAttribute>()
                    .FirstOrDefault(predicate);

                // no status command for this attribute
                if (getStatusAttribute == null) { continue; }

                // Update the references in the respective attribute to the property and the instance that 
                // contains the property.
                getStatusAttribute.StatusBridge.PropertyInfo = property;
                // The bridge lives on the attribute instance and is overwritten on every call.
                // Calling this for a second group can redirect earlier commands' callbacks if the
                // runtime hands back the same attribute objects, so the last group scanned wins.
                getStatusAttribute.StatusBridge.Target = symbolGroup;
                
                // The callback is the bridge's UpdateProperty method, bound at this point. Its
                // target and property are read when the reply arrives, not when the command is
                // created.
                statusCommands.Add(
                    new FirmwareCommand(getStatusAttribute.FirmwareCommandInfo, getStatusAttribute.StatusBridge.UpdateProperty));
            }

            return statusCommands;
        }

        /// <summary>
        /// Creates a dictionary indexed by data bound properties and set status attributes from a symbol group.
        /// </summary>
        /// <param name="symbolGroup">The symbol group to retrieve the polled <see cref="SetStatusAttribute"/> attributes from; cannot be <b>null</b>.</param>
        /// <param name="predicate">Function based on <see cref="SetStatusAttribute"/> that determines if attribute is used for constructing command.</param>
        /// <returns>An <see cref="IDictionary{T1,T2}"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="symbolGroup"/> is <b>null</b>.</exception>
        public static IDictionary<IProperty, SetStatusAttribute> CreateSetPropertyLookup(object symbolGroup, Func<SetStatusAttribute, bool> predicate)
        {
            if (symbolGroup == null) { throw new ArgumentNullException("symbolGroup"); }

            IDictionary<IProperty, SetStatusAttribute> setPropertyLookup = new Dictionary<IProperty, SetStatusAttribute>();

            var properties = symbolGroup.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var property in properties)
            {
                // get list of firmware command info attributes
                var setStatusAttribute = property.GetCustomAttributes(false)
                    .OfType<SetStatusAttribute>()
                    .FirstOrDefault(predicate);

                // no status command for this attribute
                if (setStatusAttribute == null)
                {
                    continue;
                }

                // The property getter runs here and may have side effects. Null or non-IProperty
                // values are skipped without error.
                var symbolObject = property.GetValue(symbolGroup, null);

                var symbol = symbolObject as IProperty;
                // Value is output of data-bound property in DDK.
                if (symbol != null)
                {
                    // Add throws if two properties return the same IProperty instance.
                    setPropertyLookup.Add(symbol, setStatusAttribute);
                }
            }

            return setPropertyLookup;
        }

        /// <summary>
        /// Returns the string form of this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            if (FirmwareCommandInfo != null)
            {
                return FirmwareCommandInfo.ToString();
            }

            return base.ToString();
        }

        #region Private Methods

        /// <summary>
        /// Initializes private fields and properties.
        /// </summary>
        /// <param name="firmwareCommandInfo">Information corresponding to the <see cref="FirmwareCommand"/>.</param>
        /// <param name="commandData">Data associated with the <see cref="FirmwareCommand"/>.</param>
        /// <param name="deviceCallback">Callback associated with the <see cref="FirmwareCommand"/>.</param>
        /// <param name="callbackTime">Time at which the callback is invoked.</param>
        private void Initialize(IFirmwareCommandInfo firmwareCommandInfo, byte[] commandData, Action<byte[]> deviceCallback, CallbackTime callbackTime = CallbackTime.None)
        {
            FirmwareCommandInfo = firmwareCommandInfo;
            
            if (commandData != null)
            {
                CommandData = new byte[commandData.Length];
                Array.Copy(commandData, CommandData, commandData.Length);
            }
            else
            {
                CommandData = null;
            }

            DeviceCallback = deviceCallback;
            CallbackTime = callbackTime;
        }

        #endregion

        public bool Equals(IFirmwareCommand other)
        {
            if (other == null)
                return false;

            // FirmwareCommandInfo equality uses only the type and id, so two commands with
            // different names but the same type, id and data are equal.
            return other.FirmwareCommandInfo.Equals(FirmwareCommandInfo) && DriverHelper.ArrayEquals(other.CommandData, CommandData);
        }

        public override int GetHashCode()
        {
            // The hash uses only the command id and the data bytes by content, matching Equals,
            // which ignores the name and the callback and compares the arrays by content.
            unchecked
            {
                int hash = FirmwareCommandInfo.CommandId.GetHashCode();
                if (CommandData != null)
                {
                    foreach (var b in CommandData)
                    {
                        hash = (hash * 31) + b;
                    }
                }
                return hash;
            }
        }
    }

    /// <summary>
    /// Null-tolerant comparer that delegates to the commands' own Equals. GetHashCode throws on
    /// null.
    /// </summary>
    public class CommandComparer : IEqualityComparer<IFirmwareCommand>
    {
        public bool Equals(IFirmwareCommand x, IFirmwareCommand y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            else if (x != null && y != null)
            {
                return x.Equals(y);
            }
            else
            {
                return false;
            }
        }

        public int GetHashCode(IFirmwareCommand obj)
        {
            return obj.GetHashCode();
        }
    }
}
