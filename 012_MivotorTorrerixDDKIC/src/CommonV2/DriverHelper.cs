using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.Common.Communication;
using CmHelpers;
using Mivotor.Torrerix.Symbols;
using AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using System.ServiceModel;
using System.IO;
using System.Threading;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// To Remove obsoleted class ModuleHelper, DriverHelper is defined separately
    /// </summary>
    // There must be same API to use in ICS drivers
    // The namespace must be relative to symbol's namespace
    [SuppressMessageAttribute("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed")]
    public static class DriverHelper
    {
        #region Communication

        /// <summary>
        /// Add a command for Showing Text in !DSP, !SCPI etc. commands
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="firmwareCommand"></param>
        [CLSCompliant(false)]
        public static void AddCommand(this ICommunication communication, IFirmwareCommand firmwareCommand)
        {
            // Every AddCommand overload goes through CheckToAddCommand, so it either executes now
            // or queues. The QueueCommand overloads always queue.
            CheckToAddCommand(communication, firmwareCommand);
        }

        /// <summary>
        /// Add a command with a single value 1-byte/2-byte/4-byte unsigned number, 4-byte signed number, or 4-byte/8-byte float number
        /// The Value type must be:
        /// 1) U1byte, U2byte, U4byte, S4byte, F4byte, F8byte (FirmwareTypeConverter implementation)
        /// 2) BitArray32 and Boolean (in several special cases)
        /// <see cref="ICommunication.AddCommand"/>
        /// </summary>
        /// <typeparam name="TFirmwareType">It should be type of firmware type</typeparam>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandInfo"></param>
        /// <param name="value"></param>
        [CLSCompliant(false)]
        public static void AddCommand<TFirmwareType>(this ICommunication communication
            , IFirmwareCommandInfo firmwareCommandInfo, TFirmwareType value) where TFirmwareType : new()
        {
            CheckToAddCommand(communication, FirmwareCommand.CreateCommand(firmwareCommandInfo, value));
        }

        /// <summary>
        /// Add a command with a single string or byte[]
        /// Usually Value type should be string, ASCII or BASE64
        /// A ASCII or BASE64 type value should hold a byte[] as the Value
        /// <see cref="ICommunication.AddCommand"/>
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandInfo"></param>
        /// <param name="value"></param>
        [CLSCompliant(false)]
        public static void AddCommand(this ICommunication communication, IFirmwareCommandInfo firmwareCommandInfo
            , byte[] value)
        {
            CheckToAddCommand(communication, FirmwareCommand.CreateCommand(firmwareCommandInfo, value));
        }

        /// <summary>
        /// Queue a command without payload.
        /// for symbols like FwDATE, FwDownload, IPSwitch, etc.
        /// <see cref="ICommunication.QueueCmd"/>
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandInfo"></param>
        [CLSCompliant(false)]
        public static void QueueCommand(this ICommunication communication, IFirmwareCommandInfo firmwareCommandInfo)
        {
            communication.QueueCmd(FirmwareCommand.CreateCommand(firmwareCommandInfo));
        }

        /// <summary>
        /// Add a command with a single value 1-byte/2-byte/4-byte unsigned number, 4-byte signed number, or 4-byte/8-byte float number
        /// Add a callback to forward to
        /// The Value type must be:
        /// 1) U1byte, U2byte, U4byte, S4byte, F4byte, F8byte (FirmwareTypeConverter implementation)
        /// 2) BitArray32 and Boolean (in several special cases)
        /// <see cref="ICommunication.AddCommand"/>
        /// </summary>
        /// <typeparam name="TFirmwareType">It should be either firmware type or User type</typeparam>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandInfo"></param>
        /// <param name="value"></param>
        /// <param name="callback"></param>
        /// <param name="callbackTime"></param>
        [CLSCompliant(false)]
        public static void AddCommand<TFirmwareType>(this ICommunication communication,
            IFirmwareCommandInfo firmwareCommandInfo, TFirmwareType value, Action<byte[]> callback, CallbackTime callbackTime)
        {
            CheckToAddCommand(communication,
                FirmwareCommand.CreateCommand(firmwareCommandInfo, value, callback, callbackTime));
        }

        /// <summary>
        /// Add a command with a single value 1-byte/2-byte/4-byte unsigned number, 4-byte signed number, or 4-byte/8-byte float number
        /// Add a CommandData to hold command and response information and handle command exceptions
        /// The Value type must be:
        /// 1) U1byte, U2byte, U4byte, S4byte, F4byte, F8byte (FirmwareTypeConverter implementation)
        /// 2) BitArray32 and Boolean (in several special cases)
        /// <see cref="ICommunication.AddCommand"/>
        /// </summary>
        /// <typeparam name="TFirmwareType">It should be either firmware type or User type</typeparam>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandData"></param>
        /// <param name="data"></param>
        [CLSCompliant(false)]
        public static void AddCommand<TFirmwareType>(this ICommunication communication,
            CommandData firmwareCommandData, TFirmwareType data)
        {
            // Setter() is called on the data, so a null data object is rejected here before it is
            // dereferenced.
            if (firmwareCommandData == null)
            {
                throw new ArgumentNullException("firmwareCommandData");
            }
            CheckToAddCommand(communication,
                FirmwareCommand.CreateCommand(firmwareCommandData.Setter(), data));
        }

        /// <summary>
        /// Queue a command with a single value 1-byte/2-byte/4-byte unsigned number, 4-byte signed number, or 4-byte/8-byte float number,
        /// such as !IPENTIME, !CVM, !MGa
        /// The Value type must be:
        /// 1) U1byte, U2byte, U4byte, S4byte, F4byte, F8byte (FirmwareTypeConverter implementation)
        /// 2) BitArray32 and Boolean (in several special cases)
        /// <see cref="ICommunication.QueueCmd"/>
        /// </summary>
        /// <typeparam name="TFirmwareType">It should be either firmware type or User type</typeparam>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandInfo"></param>
        /// <param name="value"></param>
        [CLSCompliant(false)]
        public static void QueueCommand<TFirmwareType>(this ICommunication communication,
            IFirmwareCommandInfo firmwareCommandInfo, TFirmwareType value ) where TFirmwareType: new()
        {
            communication.QueueCmd(FirmwareCommand.CreateCommand(firmwareCommandInfo, value));
        }

        /// <summary>
        /// Queue a command with a single value 1-byte/2-byte/4-byte unsigned number, 4-byte signed number, or 4-byte/8-byte float number,
        /// such as !IPENTIME, !CVM, !MGa
        /// Add a CommandData to hold command and response information and handle command exceptions
        /// The Value type must be:
        /// 1) U1byte, U2byte, U4byte, S4byte, F4byte, F8byte (FirmwareTypeConverter implementation)
        /// 2) BitArray32 and Boolean (in several special cases)
        /// <see cref="ICommunication.QueueCmd"/>
        /// </summary>
        /// <typeparam name="TFirmwareType">It should be either firmware type or User type</typeparam>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandData"></param>
        /// <param name="data"></param>
        [CLSCompliant(false)]
        public static void QueueCommand<TFirmwareType>(this ICommunication communication,
            CommandData firmwareCommandData, TFirmwareType data)
        {
            // Same null guard as AddCommand, since Setter() is dereferenced below.
            if (firmwareCommandData == null)
            {
                throw new ArgumentNullException("firmwareCommandData");
            }
            communication.QueueCmd(FirmwareCommand.CreateCommand(firmwareCommandData.Setter(), data));
        }

        /// <summary>
        /// Add a command when a property is being changed by third-party sources
        /// <see cref="ICommunication.AddCommand"/>
        /// </summary>
        /// <typeparam name="TFirmwareType"></typeparam>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandInfo"></param>
        /// <param name="args"></param>
        [CLSCompliant(false)]
        // Resharper can't see that TFirmwareType is used below
        public static void AddCommand<TFirmwareType>(this ICommunication communication,
            IFirmwareCommandInfo firmwareCommandInfo, SetPropertyEventArgs args)
        {
            // The converter is chosen from TFirmwareType, so the type argument decides the byte
            // encoding even though it appears in no parameter.
            CheckToAddCommand(communication, FirmwareCommand.CreateCommand(firmwareCommandInfo, args, PropertyConverterHelper.GetConverter<TFirmwareType>()));
        }

        /// <summary>
        /// Add a command when a property is being changed by third-party sources
        /// <see cref="ICommunication.AddCommand"/>
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandData"></param>
        /// <param name="args"></param>
        [CLSCompliant(false)]
        public static void AddCommand(this ICommunication communication,
            CommandData firmwareCommandData, SetPropertyEventArgs args)
        {
            if (firmwareCommandData == null)
            {
                throw new ArgumentNullException("firmwareCommandData");
            }
            CheckToAddCommand(communication, FirmwareCommand.CreateCommand(firmwareCommandData.Setter(), args,
                firmwareCommandData.PropertyConverter));
        }

        /// <summary>
        /// Add a command without payload for symbols like FwDATE, FwDownload, IPSwitch, etc.
        /// <see cref="ICommunication.AddCommand"/>
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandInfo"></param>
        [CLSCompliant(false)]
        public static void AddCommand(this ICommunication communication, IFirmwareCommandInfo firmwareCommandInfo)
        {
            // A null payload makes this a command without data.
            CheckToAddCommand(communication, FirmwareCommand.CreateCommand(firmwareCommandInfo, null));
        }

        /// <summary>
        /// Add a command with a K or K^2 bytes long payload.
        /// for symbols like FwDATE, FwDownload, IPSwitch, etc.
        /// Used instead of AddCommand() when need to have a forward().
        /// <see cref="ItemUpdateHelper.CreateFirmwareCommand"/>
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandInfo"></param>
        /// <param name="callback"></param>
        /// <param name="callbackTime"></param>
        [CLSCompliant(false)]
        public static void AddCommand(this ICommunication communication, 
            IFirmwareCommandInfo firmwareCommandInfo, Action<byte[]> callback, CallbackTime callbackTime)
        {
            CheckToAddCommand(communication,
                FirmwareCommand.CreateCommand(firmwareCommandInfo, callback, callbackTime));
        }

        /// <summary>
        /// Queue a command with a K or K^2 bytes long payload.
        /// for symbols like FwDATE, FwDownload, IPSwitch, etc.
        /// Used instead of QueueCommand() when need to have a forward().
        /// <see cref="ICommunication.QueueCmd"/>
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="firmwareCommandInfo"></param>
        /// <param name="callback"></param>
        /// <param name="callbackTime"></param>
        [CLSCompliant(false)]
        public static void QueueCommand(this ICommunication communication, 
            IFirmwareCommandInfo firmwareCommandInfo, Action<byte[]> callback, CallbackTime callbackTime)
        {
            communication.QueueCmd(FirmwareCommand.CreateCommand(firmwareCommandInfo, callback, callbackTime));
        }

        /// <summary>
        /// Get Multiple Packets
        /// Query firmware continuously where there are multiple response packets for a single Query
        ///
        /// <see cref="ICommunication.SendBlockingCommand"/>
        /// <see cref="DriverHelper.AddCommand"/>
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="type"></param>
        /// <param name="timeout">The time to wait for the response</param> 
        /// <returns>Always true</returns>
        [CLSCompliant(false)]
        public static bool GetMultiplePackets(this ICommunication communication, MultiplePacketsType type, TimeSpan timeout)
        {
            // Only types registered in MultiplePacketsCommands have a query command; anything else
            // is rejected before any traffic.
            if (!Communication.Communication.MultiplePacketsCommands.Keys.Contains(type))
            {
                throw new ArgumentOutOfRangeException("type");
            }
            // The status command collection is refreshed before the blocking query so the
            // responses land in a current collection.
            communication.UpdateStatusCommandCollection();
            communication.SendBlockingCommand<short?>( Communication.Communication.MultiplePacketsCommands[type], null, null, false, timeout );

            // The result is always true; failures surface as exceptions from SendBlockingCommand.
            return true;
        }

        [CLSCompliant(false)]
        public static TResult GetNewValueV2<TResult>(this SetPropertyEventArgs arguments)
        {
            // The conversion result is ignored, so on failure the default value of TResult is
            // returned.
            PropertyConverterHelper.TryConvertToValue(arguments, out TResult value);

            // The value type of EventArgs must be equal to the value type of Property
            return value;
        }

        /// <summary>
        /// Simple update symbol as-is, no type conversion
        /// </summary>
        /// <param name="arguments"></param>
        [CLSCompliant(false)]
        public static void SimplyUpdatePropertyV2(this SetPropertyEventArgs arguments)
        {
            // Only int, double and string arguments are written back; any other kind of argument
            // is silently ignored.
            if (arguments is SetIntPropertyEventArgs setIntPropertyEventArgs)
            {
                ((IIntProperty)setIntPropertyEventArgs.Property).Update(setIntPropertyEventArgs.NewValue);
            }
            else if (arguments is SetDoublePropertyEventArgs setDoublePropertyEventArgs)
            {
                ((IDoubleProperty)setDoublePropertyEventArgs.Property).Update(setDoublePropertyEventArgs.NewValue);
            }
            else
            {
                if (arguments is SetStringPropertyEventArgs setStringPropertyEventArgs)
                {
                    ((IStringProperty)setStringPropertyEventArgs.Property).Update(setStringPropertyEventArgs.NewValue);
                }
            }
        }

        /// <summary>
        /// Return the bytes from property only if not missing.
        /// Handles the BitArray32 and Boolean cases.
        /// </summary>
        /// <typeparam name="TFirmwareType"></typeparam>
        /// <param name="arguments"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        [CLSCompliant(false)]
        // Don't put never used TFirmwareType as a function parameter.
        // Resharper can't see that TFirmwareType is used below,
        //  cause TryConvertToValue() is called
        public static byte[] GetBytesFromPropertyV2<TFirmwareType>(this SetPropertyEventArgs arguments)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            // Both steps must succeed: property value to firmware type, then firmware type to
            // bytes.
            if (PropertyConverterHelper.TryConvertToValue(arguments, out TFirmwareType value)
                && ByteConverterHelper.TryConvertToBytes(value, out byte[] bytes))
            {
                return bytes;
            }

            // This is an assertion. The programmer is responsible for not calling GetBytesFromPropertyV2().
            Common.DriverHelper.ArgumentsMismatchError(arguments.Property, typeof(TFirmwareType));
            // Reached only on a type mismatch, after it has been reported.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Return byte[] from a list of values
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        [CLSCompliant(false)]
        public static byte[] GetBytesFromListOfValues<T>(IList<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            IList<byte[]> byteArrayList = new List<byte[]>();
            int totalBytes = 0;
            foreach (T item in list)
            {
                if (ByteConverterHelper.TryConvertToBytes(item, out byte[] bytes))
                {
                    byteArrayList.Add(bytes);
                    totalBytes += bytes.Length;
                }
                else
                {
                    // A single unconvertible item turns the whole result into null rather than a
                    // partial buffer, so callers must check for null.
                    return null;
                }
            }

            // A 1FFF 2FFF 1FFF 4FFF has length of 19. To achieve that total = 16 + 3 + 1
            byte[] totalBytesInList = new byte[totalBytes + list.Count() - 1];
            int pos = 0;
            for (int i = 0; i < byteArrayList.Count(); i++)
            {
                Array.Copy(byteArrayList[i], 0, totalBytesInList, pos, byteArrayList[i].Length);

                pos += byteArrayList[i].Length;

                if (i != byteArrayList.Count() - 1)
                {
                    // The delimiter is written after every field except the last, so no trailing
                    // delimiter is produced and the layout matches what GetListOfValuesFromBytes
                    // splits on.
                    totalBytesInList[pos++] = CommunicationHelper.FieldDelimiter;
                }
            }

            return totalBytesInList;
        }

        /// <summary>
        /// Return a list of values recorded in globally-managed format from byte array
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bytes"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        [CLSCompliant(false)]
        public static IList<T> GetListOfValuesFromBytes<T>(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            IList<T> listOfValues = new List<T>();
            byte fieldDelimiter = CommunicationHelper.FieldDelimiter;
            int pos = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                // The final field has no delimiter after it, so the last byte closes a field too
                // and must be counted in it. Example: for A,B with the delimiter at index 1, the
                // first field is [0,1) and the last is [2,3).
                bool isTheLastValueInBytes = i == bytes.Length - 1;
                if (bytes[i] == fieldDelimiter || isTheLastValueInBytes)
                {
                    // On a delimiter the field ends before index i; on the last byte it ends at i
                    // inclusive, hence the +1. If the last byte is itself a delimiter, that
                    // delimiter is copied into the final field.
                    var length = isTheLastValueInBytes ? i - pos + 1 : i - pos;
                    byte[] subBytes = new byte[length];
                    Array.Copy(bytes, pos, subBytes, 0, length);

                    if (ByteConverterHelper.TryConvertToValue(subBytes, out T value))
                    {
                        listOfValues.Add(value);
                    }
                    else
                    {
                        // Any field that fails to convert discards the whole list and returns
                        // null. An empty input array skips the loop and returns an empty list.
                        return null;
                    }
                    // The next field starts just past the delimiter, so consecutive delimiters
                    // produce zero-length fields handed to the converter.
                    pos = i + 1;
                }
            }

            return listOfValues;
        }

        /// <summary>
        /// Callback checker with Action callback
        /// <see cref="Action"/>
        /// </summary>
        /// <param name="property"></param>
        /// <param name="device"></param>
        /// <param name="commandData"></param>
        /// <param name="forward"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public static IFirmwareCommand CreateUpdateCommand(this IProperty property, IDevice device,
            CommandData commandData, Action<ushort> forward = null)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            // A missing converter is reported as a null commandData because the response callback
            // cannot work without it.
            if (commandData == null || commandData.PropertyConverter == null)
            {
                throw new ArgumentNullException("commandData");
            }

            // The response handler runs later, when the firmware answers the getter command.
            return new FirmwareCommand(commandData.Getter(), (data) =>
            {
                // A null response is audited as an error and the property is left unchanged;
                // forward is skipped.
                if (data == null)
                {
                    device.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture,
                        Resources.FirmwareReturnsNullCommandData, commandData.Getter().ToString(), property.Name));
                    return;
                }
                commandData.PropertyConverter.TryUpdatePropertyFromBytes(property, data);

                // Forward
                if (forward != null)
                {
                    // forward runs only after the property has been updated, and receives the
                    // getter's command id.
                    forward(commandData.Getter().CommandId);
                }
            });
        }

        /// <summary>
        /// Callback checker for Calibration
        /// </summary>
        /// <typeparam name="TFirmwareType">It should be either firmware type or User type</typeparam>
        /// <param name="property"></param>
        /// <param name="device"></param>
        /// <param name="id"></param>
        /// <param name="commandData"></param>
        /// <param name="forward"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        // To avoid Resharper to demand separating id
        public static IFirmwareCommand CreateUpdateCommand<TFirmwareType>(this IProperty property, IDevice device, CalibrationId id,
            IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandData,
            Action<ushort> forward = null)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            if (commandData == null)
            {
                throw new ArgumentNullException("commandData");
            }

            // Results are looked up under the result id derived from the given id, not under the
            // id itself.
            CalibrationId resultId = CalibrationIdHelper.GetResultId(id);
            if (commandData.ContainsKey(resultId))
            {
                IFirmwareCommandInfo commandInfo = commandData[resultId].CommandInfos.Getter();
                return new FirmwareCommand(commandInfo, (data) =>
                {
                    if (data == null)
                    {
                        device.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture,
                            Resources.FirmwareReturnsNullCommandData, commandInfo.ToString(), property.Name));
                        return;
                    }
                    PropertyConverterHelper.GetConverter<TFirmwareType>().TryUpdatePropertyFromBytes(property, data);

                    // Forward
                    if (forward != null)
                    {
                        forward(commandInfo.CommandId);
                    }
                });
            }
            // Returns null when no command data exists for the result id, so callers must handle
            // null.
            return null;
        }

        /// <summary>
        /// <see cref="ByteConverterHelper.TryConvertToValue"/>
        /// </summary>
        /// <typeparam name="TFirmwareType"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="bytes"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        // Resharper can't see that TFirmwareType is used below
        public static TResult ConvertValue<TFirmwareType,TResult>(this byte[] bytes)
        {
            if (ByteConverterHelper.TryConvertToValue(bytes, out TFirmwareType value))
            {
                // The value is read as TFirmwareType first, then widened or narrowed to TResult by
                // Convert.ChangeType, which can throw on overflow or incompatible types.
                return (TResult)Convert.ChangeType(value, typeof(TResult));
            }
            // Unconvertible bytes raise an exception rather than returning a default.
            throw new InvalidOperationException();
        }

        #endregion

        #region Fault Finding

        /// <summary>
        /// Add Status command
        /// </summary>
        /// <param name="device"></param>
        /// <param name="commands"></param>
        /// <param name="symbolsData"></param>
        /// <param name="property"></param>
        [CLSCompliant(false)]
        // Resharper doesn't understand the use of ISymbol below
        public static void AddStatusCommand(IDevice device, List<IFirmwareCommand> commands,
            IDictionary<ISymbol, CommandData> symbolsData, IProperty property)
        {
            // Properties without registered command data add no status command.
            if (property != null && symbolsData.ContainsKey(property))
            {
                commands.Add(property.CreateUpdateCommand(device, symbolsData[property]));
            }
        }

        #endregion

        #region others helpers
        /// <summary>
        /// for byte[] comparison
        /// </summary>
        /// Write simpler version of LINQ for detecting an equlaity of two arrays: right.SequenceEqual(left);
        /// So array length also will be considered in comparison.
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool ArrayEquals(byte[] left, byte[] right)
        {
            // Two nulls compare equal; null against an array is unequal; otherwise length and
            // contents must match.
            if (left == null && right == null) return true;
            if (left == null || right == null) return false;
            return left.SequenceEqual(right);
        }

        #endregion

        #region Communicatoin
        /// <summary>
        /// Open a virtual communication for Emulation
        /// </summary>
        /// <param name="communicationContext"></param>
        /// <param name="symbolGroups"></param>
        /// <param name="productName"></param>
        /// <param name="usbAddress"></param>
        /// <param name="communication"></param>
        [CLSCompliant(false)]
        public static void CreateVirtualCommunication(ICommunicationContext communicationContext,
            IEnumerable<ISymbolGroup> symbolGroups, string productName, out string usbAddress, ref ICommunication communication)
        {
            if (communicationContext == null)
            {
                throw new ArgumentNullException("communicationContext");
            }

            if (symbolGroups == null)
            {
                throw new ArgumentNullException("symbolGroups");
            }

            if (string.IsNullOrEmpty(productName))
            {
                throw new ArgumentNullException("productName");
            }

            // Once error occurs, we still want to close the previous comm
            if (communication != null)
            {
                // Any previous link is disposed first so a new emulated link never runs beside an
                // old one.
                DebugTrace("***** CreateVirtualCommunication Dispose previous comm");
                communication.Dispose();
            }

            // The emulated link always reports the Demo address through usbAddress.
            usbAddress = CommonConstants.Demo;
            IDataProvider dataProvider = new Emulator(symbolGroups, usbAddress, productName);
            communication = new Communication.Communication(communicationContext, dataProvider);
            communication.Open();
            DebugTrace("***** CreateVirtualCommunication open comm");
        }

        /// <summary>
        /// Open a real communication
        /// </summary>
        /// <param name="communicationContext"></param>
        /// <param name="usbAddress"></param>
        /// <param name="modelNo"></param>
        /// <param name="communication"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public static bool TryCreateRealCommunication(ICommunicationContext communicationContext,
            string usbAddress, string modelNo, ref ICommunication communication)
        {
            if (communicationContext == null)
            {
                throw new ArgumentNullException("communicationContext");
            }

            if (string.IsNullOrEmpty(usbAddress))
            {
                throw new ArgumentNullException("usbAddress");
            }
            if (string.IsNullOrEmpty(modelNo))
            {
                throw new ArgumentNullException("modelNo");
            }

            bool createResult = false;
            //Can't count on the validity of a real comm instance even if it is not null
            if (communication != null)
            {
                // A link already on the same address is reused and treated as success without
                // reopening.
                if (communication.UsbAddress == usbAddress)
                {
                    DebugTrace("***** CreateRealCommunication same address, do nothing");
                    return true;
                }
                else
                {
                    DebugTrace("***** CreateRealCommunication different address, Dispose");
                    communication.Dispose();
                }
            }

            IDataProvider dataProvider = new UsbDataProvider(usbAddress, modelNo);
            communication = new Communication.Communication(communicationContext, dataProvider);
            // Open() is thread-safe
            if (communication.Open())
            {
                DebugTrace("***** CreateRealCommunication new comm address = {0}", communication.UsbAddress);
                createResult = true;
            }
            else
            {
                // A failed Open disposes the new link and leaves communication null.
                CloseCommunication(ref communication);
            }
            return createResult;
        }

        /// <summary>
        /// Close an instance of communication, which closes the USB data provider
        /// </summary>
        /// <param name="communication"></param>
        [CLSCompliant(false)]
        public static void CloseCommunication(ref ICommunication communication)
        {
            if (communication != null)
            {
                DebugTrace("***** CloseCommunication addr = {0}. Before Dispose()",
                    communication.UsbAddress);
                communication.Dispose();
                communication = null;
            }
        }

        /// <summary>
        /// Start to download firmware.
        /// </summary>
        /// <param name="communicationContext"></param>
        /// <param name="filename">The name of Firmware file. The file must be opened & calledd with FileShare.ReadWrite parameter</param>
        /// <param name="modelNo">product base model number</param>
        /// <param name="disconnectAction">A callback being called when closing Instrument</param>
        /// <param name="usbAddress"></param>
        /// <param name="communication"></param>
        /// <param name="stream"></param>
        /// <returns>"OK" if successful, otherwise "Abort"</returns>
        [CLSCompliant(false)]
        public static string StartDownloadFirmware(ICommunicationContext communicationContext, string filename, string modelNo,
            Action disconnectAction, string usbAddress, ref ICommunication communication, ref FileStream stream)
        {
            if (communicationContext == null)
            {
                throw new ArgumentNullException("communicationContext");
            }

            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }

            if (string.IsNullOrEmpty(modelNo))
            {
                throw new ArgumentNullException("modelNo");
            }

            if (string.IsNullOrEmpty(usbAddress))
            {
                throw new ArgumentNullException("usbAddress");
            }

            // guilty until proven innocent
            string result = CommonConstants.Abort;
            try
            {
                if (communication != null)
                {
                    // An existing link is disconnected through the caller before the download link
                    // is set up.
                    disconnectAction();
                }

                // If creation fails, communication is null and the download is aborted.
                if (!TryCreateRealCommunication(communicationContext, usbAddress, modelNo, ref communication))
                {
                    return result;
                }

                // The stream is handed back to the caller through the ref parameter so
                // DownloadFirmware can keep reading from it and EndDownloadFirmware can close it.
                stream = File.OpenRead(filename);

                stream.Seek(0, SeekOrigin.Begin);

                // The Start command is sent only after the file has opened, so a missing or locked
                // file aborts before the instrument enters download mode.
                communication.SendBlockingCommand<short?>(Communication.Communication.FirmwareDownloadCommands[FirmwareDownloadCmd.Start],
                    null, null, false, communication.FirmwareDownloadResponseTimeout);

                DebugTrace("ggg completed StartDownloadFirmware");
                // OK is set only when every step above has succeeded; any handled exception leaves
                // Abort.
                result = CommonConstants.OK;
            }
            catch (CommunicationException e)
            {
                // Only communication and access errors are caught here; other exceptions, such as
                // a missing file, reach the caller.
                Trace.Write(e.Message);
                CloseCommunication(ref communication);
            }
            catch (UnauthorizedAccessException e)
            {
                Trace.Write(e.Message);
                CloseCommunication(ref communication);
            }

            return result;
        }

        /// <summary>
        /// Download firmware.
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="stream"></param>
        /// <returns>"OK" if a full chunk was sent, "Done" after the last chunk, otherwise "Abort"</returns>
        [CLSCompliant(false)]
        public static string DownloadFirmware(ref ICommunication communication, ref FileStream stream)
        {
            string result = CommonConstants.Abort;
            try
            {
                // guilty until proven innocent
                byte[] buff = new byte[1024];
                // Each call sends at most one 1024-byte chunk, and callers loop until Done or
                // Abort.
                int bytesRead = stream.Read(buff, 0, 1024);
                if (bytesRead > 0)
                {
                    // A full 1024-byte read is taken to mean more data may follow, so OK is
                    // returned. A file whose size is an exact multiple of 1024 ends with a call
                    // that reads 0 bytes and returns Done.
                    if (1024 == bytesRead)
                    {
                        communication.SendBlockingCommand<byte[]>(Communication.Communication.FirmwareDownloadCommands[FirmwareDownloadCmd.Download],
                            buff, null, false, communication.FirmwareDownloadResponseTimeout);
                        result = CommonConstants.OK;
                    }
                    else
                    {
                        // this is the last chunk of file with the length < 1K
                        // so we must resize buff to send only what was read
                        byte[] buffLast = new byte[bytesRead];
                        Array.Copy(buff, 0, buffLast, 0, bytesRead);
                        communication.SendBlockingCommand<byte[]>(Communication.Communication.FirmwareDownloadCommands[FirmwareDownloadCmd.Download],
                            buffLast, null, false, communication.FirmwareDownloadResponseTimeout);

                        // A short read is the last chunk, so Done is returned right after sending
                        // it.
                        result = CommonConstants.Done;
                    }

                    DebugTrace("ggg completed  1 DownloadFirmware");
                }
                else
                {
                    // Nothing left to read means the download already finished.
                    result = CommonConstants.Done;
                }
            }
            catch (CommunicationException e)
            {
                Trace.Write(e.Message);
                CloseCommunication(ref communication);
            }

            return result;
        }

        /// <summary>
        /// End of firmware download
        /// </summary>
        /// <param name="communicationContext"></param>
        /// <param name="modelNo"></param>
        /// <param name="communication"></param>
        /// <param name="previousRealCommunicationExisted"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public static string EndDownloadFirmware(ICommunicationContext communicationContext, string modelNo,
            ref ICommunication communication, ref bool previousRealCommunicationExisted,
            ref FileStream stream)
        {
            if (communicationContext == null)
            {
                throw new ArgumentNullException("communicationContext");
            }

            if (string.IsNullOrEmpty(modelNo))
            {
                throw new ArgumentNullException("modelNo");
            }
            string output = CommonConstants.Abort;
            try
            {
                // The file is closed before the End command so the handle is released whatever the
                // outcome.
                stream.Close();

                // Short pause before the End command; the value applies to the firmware noted
                // beside the constant.
                Thread.Sleep(s_WaitBeforeEndOfFirmwareDownload);
                // Send Response Acknowledge command
                communication.SendBlockingCommand<short?>(Communication.Communication.FirmwareDownloadCommands[FirmwareDownloadCmd.End], null,
                    s =>
                    {
                        // Done is set first, then replaced by the OK or Failed text depending on
                        // whether the reply matches the acknowledge string, compared
                        // case-insensitively.
                        output = CommonConstants.Done;

                        // It is converted to ASCII string.
                        string result = Encoding.ASCII.GetString(s);
                        output = string.Equals(result, Communication.Communication.AckString, StringComparison.InvariantCultureIgnoreCase) ?
                            CommonResources.GetResource<string>(ResourcesType.Resources, CommonResourceId.DownloadOK) :
                            CommonResources.GetResource<string>(ResourcesType.Resources, CommonResourceId.DownloadFailed);
                    }, false, communication.FirmwareDownloadResponseTimeout);

                // If it is real device, close and free resources
                CloseCommunication(ref communication);

                // After the link is closed, the thread waits 100 seconds before returning, so this
                // call blocks for that long.
                Thread.Sleep(s_WaitAfterEndOfFirmwareDownload);
            }
            catch (Exception e)
            {
                // Any failure closes the link and returns Abort, or whatever output was set before
                // the failure.
                Trace.Write(e.Message);
                CloseCommunication(ref communication);
            }

            return output;
        }

        /// <summary>
        /// Report a lost communication during a manual pre-execution check
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="device"></param>
        /// <param name="args"></param>
        /// <param name="connected"></param>
        [CLSCompliant(false)]
        public static void CheckCommunication(ICommunication communication, IDevice device, PreflightEventArgs args, bool connected)
        {
            // Reported only for manual pre-execution checks, and only when the device is marked
            // connected but has no link.
            if (connected && communication == null && args.RunContext.IsManual && args.RunContext.IsPreExecCheck)
            {
                device.AuditMessage(AuditLevel.Error, Resources.LostCommunication);
            }
        }

        /// <summary>
        /// Report a lost communication during a batch preflight
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="device"></param>
        /// <param name="args"></param>
        /// <param name="connected"></param>
        [CLSCompliant(false)]
        public static void CheckCommunication(ICommunication communication, IDevice device, BatchPreflightEventArgs args, bool connected)
        {
            // The batch check has no run-context conditions: connected with no link is always
            // reported.
            if (connected && communication == null)
            {
                device.AuditMessage(AuditLevel.Error, Resources.LostCommunication);
            }
        }
        #endregion

        #region Trace
        /// <summary>
        /// Debug Trace
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void DebugTrace(string format, params object[] args)
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        /// <summary>
        /// Debug Trace
        /// </summary>
        /// <param name="message"></param>
        public static void DebugTrace(string message)
        {
            Trace.WriteLine(message);
        }
        #endregion

        /// <summary>
        ///   Convert the internal parameter (SymbolsLevel) to AuditLevel
        /// </summary>
        /// <param name="symbolsLevel">Input SymbolsLevel</param>
        /// <param name="defaultLevel">Default Audit Level</param>
        /// <returns>Converted Audit Level</returns>
        [CLSCompliant(false)]
        public static AuditLevel GetAuditLevel(SymbolsLevel symbolsLevel, AuditLevel defaultLevel = AuditLevel.Normal)
        {
            AuditLevel auditLevel = defaultLevel;
            switch (symbolsLevel)
            {
                case SymbolsLevel.AllServices:
                    auditLevel = AuditLevel.AllServices;
                    break;
                // Default keeps the caller's level; unhandled levels also fall back to it, with a
                // trace message.
                case SymbolsLevel.Default:
                    auditLevel = defaultLevel;
                    break;
                default:
                    DebugTrace("ASSERT: To be implemented SymbolsLevel");
                    break;
            }
            return auditLevel;
        }

        public static readonly IList<string> ConnectRelatedCommands = new List<string>() { "Connect", "Disconnect", "Connected", "Disconnected" };
        public static readonly TimeSpan GetAllTimeOutTime = new TimeSpan(0, 0, 30);
        public static readonly TimeSpan LastCommandTimeOutTime = new TimeSpan(0, 0, 10);
        public static readonly TimeSpan GetMultipleResponsesSleepTime = new TimeSpan(0, 0, 0, 0, 500);

        #region StandardHelper

        /// <summary>
        /// PumpOn for CST and QST for Preflight
        /// </summary>
        /// <param name="runContext"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public static bool PreflightPumpOn(IRunContext runContext)
        {
            var sharedParameter = runContext.CustomData as PreflightSharedParametersV2;
            // A virtual pump, or a run that is neither manual nor a sample, counts as pumping
            // without checking flow.
            if ((sharedParameter != null && sharedParameter.VirtualPump) || (!runContext.IsManual && !runContext.IsSample)) return true;

            // Otherwise both a positive flow and mode On are required; missing shared parameters
            // mean off.
            return sharedParameter != null && sharedParameter.Flow > 0
                   && sharedParameter.Mode == CommonConstants.On;
        }

        /// <summary>
        /// PumpOn for Runtime
        /// </summary>
        /// <param name="pumpFlow"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public static bool IsPumpOn(IPumpFlowV2 pumpFlow)
        {
            // A virtual pump always counts as on.
            if (pumpFlow.VirtualPump) return true;

            return pumpFlow.FlowRate > 0 && pumpFlow.PumpMode == PumpMode.On;
        }

        /// <summary>
        /// Create a ready symbol
        /// </summary>
        /// <param name="ddk"></param>
        /// <param name="device"></param>
        /// <param name="immediateNotReady"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public static IIntProperty CreateReadySymbol(IDDK ddk, IDevice device, bool immediateNotReady=true)
        {
            // Values 0 and 1 are named NotReady and Ready.
            var type = ddk.CreateInt(0, 1);
            type.AddNamedValue(ReadyState.NotReady.ToString(), 0);
            type.AddNamedValue(ReadyState.Ready.ToString(), 1);

            var ready = device.CreateStandardProperty(StandardPropertyID.Ready, type);
            ready.AuditLevel = AuditLevel.Service;
            // The property always starts Ready; immediateNotReady is not used.
            ready.Update(1);
            return ready;
        }

        /// <summary>
        /// To make user enter a value where value is a name whose type is double
        /// </summary>
        /// <param name="ddk"></param>
        /// <param name="device"></param>
        /// <param name="name"></param>
        /// <param name="helpMessage"></param>
        /// <param name="item0"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="digits"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        // The property will be used from device with other types of properties and directly 
        // used as a result without a cast. So Device type is appropriate as a return type
        [SuppressMessageAttribute("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        [CLSCompliant(false)]
        public static IDoubleProperty CreateNameRangeDoubleProperty(IDDK ddk, IDevice device, string name,
            string helpMessage, string item0, double min, double max, int digits, UnitConversion.PhysUnitEnum unit)
        {
            var type = ddk.CreateDouble(min, max, digits);
            // The value 0.0 gets the name item0, which is shown instead of the number.
            type.AddNamedValue(item0, 0.0);
            type.Unit = UnitConversionEx.PhysUnitName(unit);
            return device.CreateProperty( name, helpMessage, type);
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        [CLSCompliant(false)]
        public static IIntProperty CreateLegalValuesIntProperty(IDDK ddk, IDevice device, string name,
            string helpMessage, int[] valuesArray, string unit)
        {
            if (ddk == null)
            {
                throw new ArgumentNullException("ddk");
            }

            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            // An empty array is rejected because min and max would otherwise stay at their
            // extremes.
            if (valuesArray == null || valuesArray.Count() < 1)
            {
                throw new ArgumentNullException("valuesArray");
            }

            int min = int.MaxValue;
            int max = int.MinValue;
            // The range spans the smallest to largest legal value; LegalValues then restricts
            // entries to exactly those values.
            foreach (int value in valuesArray)
            {
                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }

            var type = ddk.CreateInt(min, max);
            type.LegalValues = valuesArray;
            type.Unit = unit;
            return device.CreateProperty(name, helpMessage, type);
        }

        [CLSCompliant(false)]
        public static bool IsTotalChannel(ConfigNode id)
        {
            switch (id)
            {
                case ConfigNode.CD1Total:
                case ConfigNode.CD2Total:
                case ConfigNode.ED1DCAmpTotal:
                case ConfigNode.ED1IntAmpTotal:
                case ConfigNode.ED2DCAmpTotal:
                case ConfigNode.ED2IntAmpTotal:
                case ConfigNode.QD1Total:
                case ConfigNode.QD2Total:
                    return true;
                default:
                    return false;
            }
        }
        #endregion
        #region Connection Check for Preflight

        public static bool IsSpecifiedCommand(PreflightEventArgs args, string command)
        {
            return IsSpecifiedCommand(args, new List<string> { command });
        }

        /// <summary>
        /// Remove the status command of the given command data when the property does not exist
        /// </summary>
        /// <param name="commands"></param>
        /// <param name="commandData"></param>
        /// <param name="property"></param>
        [CLSCompliant(false)]
        public static void CheckToRemoveStatusCommand(List<IFirmwareCommand> commands, IProperty property, CommandData commandData)
        {
            if (property == null && commands != null)
            {
                // The first command whose info matches the getter is removed; if none match,
                // Remove receives null and the list stays unchanged.
                commands.Remove(commands.FirstOrDefault(command => command.FirmwareCommandInfo.Equals(commandData.Getter())));
            }
        }

        public static bool IsSpecifiedCommand(PreflightEventArgs args, IList<string> commands)
        {
            // Both command steps and property assignments match by name.
            foreach (IProgramStep step in args.RunContext.ProgramSteps)
            {
                var commandStep = step as ICommandStep;
                if (commandStep != null && commands.Contains(commandStep.Command.Name))
                {
                    return true;
                }

                var propertyStep = step as IPropertyAssignmentStep;
                if (propertyStep != null && commands.Contains(propertyStep.Property.Name))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Debug Info

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [CLSCompliant(false)]
        public static void DebugLog(object sourceContext, string format, params object[] args)
        {
            ConditionalDebugLog(sourceContext, format, args);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [CLSCompliant(false)]
        public static void DebugLog(object sourceContext, string message)
        {
            ConditionalDebugLog(sourceContext, message);
        }

        #endregion

        #region Help Funcs

        private static void CheckToAddCommand(ICommunication communication, IFirmwareCommand command)
        {
            // Commands run at once when the link can execute them, otherwise they wait in the
            // queue, so the AddCommand overloads never drop a command.
            if (communication.CanExecuteCommand)
            {
                communication.Execute(command);
            }
            else
            {
                communication.QueueCmd(command);
            }

        }

        [Conditional("DEBUGLOG")]
        private static void ConditionalDebugLog(object sourceContext, string format, object[] args)
        {
            // The message is formatted but not passed anywhere. Calls exist only in builds that
            // define DEBUGLOG.
            var message = string.Format(CultureInfo.CurrentCulture, format, args);
        }

        [Conditional("DEBUGLOG")]
        private static void ConditionalDebugLog(object sourceContext, string message)
        {
            // A communication context takes precedence over a device; other source objects are
            // ignored.
            var communicationContext = sourceContext as ICommunicationContext;
            if (communicationContext != null)
            {
                communicationContext.AuditMessage(AuditLevel.Service, message);
                return;
            }

            var device = sourceContext as IDevice;
            if (device != null)
            {
                device.AuditMessage(AuditLevel.Service, message);
            }
        }
        #endregion

        // FW M-100-000 <= 004.020
        static readonly int s_WaitBeforeEndOfFirmwareDownload = 15; // milliseconds
        /// <summary>
        /// The 100000 ms here is the 100-second wait at the end of EndDownloadFirmware.
        /// </summary>
        static readonly int s_WaitAfterEndOfFirmwareDownload = 100000; // milliseconds
    }
}
