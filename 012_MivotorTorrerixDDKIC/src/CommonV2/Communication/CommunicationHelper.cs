/*
 * Builds and parses the byte packets exchanged with the firmware, and provides helpers that let an
 * emulator answer them. A packet is a two-byte little-endian length, an operation char, a
 * four-digit ASCII command id, FieldDelimiter, the command name, FieldDelimiter, the command data
 * and a closing PacketDelimiter; the fixed indexes below all assume this layout.
 * CreateHostToDevicePacket writes that layout, the Get* readers pull fields back out through
 * GetBytesBetweenDelimiters, and the Default*Response methods turn a received request into a reply
 * through CreateDeviceToHostPacket. Streams of several packets are split and joined by their
 * length prefixes, and GetAllResponse ends a get-all sequence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    public static class CommunicationHelper
    {
        /// <summary>
        /// Maps each upload-capable config node to its UploadData command; IsUploadCommand treats a
        /// command as an upload only when it is among these values.
        /// </summary>
        public static readonly IDictionary<ConfigNode, IFirmwareCommandInfo> UploadDataCommands =
            new Dictionary<ConfigNode, IFirmwareCommandInfo>
            {
                { ConfigNode.CD, new FirmwareCommandInfo(CommandType.UploadData, 0, "CD data") },
                { ConfigNode.ED, new FirmwareCommandInfo(CommandType.UploadData, 1, "ED data") },
                { ConfigNode.QD, new FirmwareCommandInfo(CommandType.UploadData, 3, "QD data") }
            };

        private static readonly string s_Info = "info";

        private static readonly string s_NoError = "No Error";

        /// <summary>
        /// Filled on the first read of NoErrorResponse and reused afterwards.
        /// </summary>
        private static byte[] s_NoErrorResponse;

        /// <summary>
        /// An error-command reply that reuses the error command's type and id, with s_Info as its
        /// name and s_NoError as its data.
        /// </summary>
        internal static byte[] NoErrorResponse
        {
            get
            {
                if (s_NoErrorResponse == null)
                {
                    s_NoErrorResponse = FirmwareCommand.ToBytes(new FirmwareCommand(
                        new FirmwareCommandInfo(Communication.GetErrorCommand.FirmwareCommandInfo.CommandType,
                            Communication.GetErrorCommand.FirmwareCommandInfo.CommandId, s_Info), 
                        Encoding.ASCII.GetBytes(s_NoError)));
                }
                return s_NoErrorResponse;
            }
        }
        internal static readonly byte PacketDelimiter = (byte)13;

        internal static readonly byte EndOfGetAll = (byte)43;

        internal static readonly byte FieldDelimiter = (byte)44;

        /// <summary>
        /// Width of the little-endian length prefix at the start of every packet.
        /// </summary>
        internal static readonly ushort LengthBytes = 2;

        private static readonly ushort s_OperationSize = 1;

        private static readonly ushort s_DelimiterSize = 1;

        private static readonly ushort s_CommandIdSize = 4;

        private static readonly int s_OperationByteIndex = 2;

        private static readonly int s_CommandIdByteIndex = 3;

        /// <summary>
        /// A command id whose first ASCII digit is this byte (9000 to 9999 in four-digit form)
        /// marks a command-related error; see IsCommandRelatedError.
        /// </summary>
        private static readonly byte s_CommandRelatedErrorByte = (byte)'9';

        /// <summary>
        /// 3 + 4 + 1 = 8, the first byte after the delimiter that follows the command id; the
        /// delimiter scan starts one byte earlier, at 7, so that delimiter counts as the start of
        /// field 0.
        /// </summary>
        private static readonly int s_StringIdByteIndex = s_CommandIdByteIndex + s_CommandIdSize + s_DelimiterSize;

        /// <summary>
        /// Error replies carry a third field, so the error text starts after the third
        /// FieldDelimiter, which is position 2 when counting from 0.
        /// </summary>
        private static readonly int s_ErrorCommandFieldDelimiterIndex = 2;

        /// <summary>
        /// The two-byte marker that closes a get-all response; GetPacketLength reports its length
        /// as 2 because its first byte is not a length.
        /// </summary>
        public static readonly byte[] GetAllResponse = new byte[] { EndOfGetAll, PacketDelimiter };

        /// <summary>
        /// Reads the length prefix low byte first, so {22, 0} gives 22 and {0, 1} gives 256. The
        /// get-all end marker is recognised first and reported as 2, and at least LengthBytes bytes
        /// are required.
        /// </summary>
        public static int GetPacketLength(byte[] packet)
        {
            if (packet == null)
            {
                throw new ArgumentNullException("packet");
            }
            if (packet.Length < LengthBytes)
            {
                throw new System.InvalidOperationException("invalid packet length");
            }
            if (IsEndOfGetMultipleResponse(packet))
            {
                return 2;
            }

            return (packet[1] << 8) + packet[0];
        }

        /// <summary>
        /// Predicts the serialized size: prefix 2 + operation 1 + id 4 + delimiter + name +
        /// delimiter + data + PacketDelimiter. With the name "info" and 8 data bytes that is
        /// 2+1+4+1+4+1+8+1 = 22, and the sum is truncated to ushort.
        /// </summary>
        public static ushort GetPacketLength(IFirmwareCommand command)
        {
            return
                (ushort)
                (LengthBytes + s_OperationSize + s_CommandIdSize + 1 + command.FirmwareCommandInfo.CommandName.Length +
                 1 + command.CommandDataSize + 1);
        }

        /// <summary>
        /// Looks up the operation char at index 2 in reverse in CommandTypeChars; an unknown char
        /// yields CommandType.None rather than an exception.
        /// </summary>
        public static CommandType GetCommandType(byte[] packet)
        {
            if (packet == null)
            {
                throw new ArgumentNullException("packet");
            }
            if (packet.Length <= s_OperationByteIndex)
            {
                throw new System.InvalidOperationException("invalid packet length");
            }

            foreach (KeyValuePair<CommandType, byte> commandTypeChar in FirmwareCommandInfo.CommandTypeChars)
            {
                if (commandTypeChar.Value == packet[s_OperationByteIndex])
                {
                    return commandTypeChar.Key;
                }
            }

            return CommandType.None;
        }

        /// <summary>
        /// The four ASCII digits at indexes 3 to 6 are handed to ByteConverterHelper, and if it
        /// cannot convert them the result is CommonConstants.NotAvailable. The packet must be
        /// longer than 7 bytes.
        /// </summary>
        public static ushort GetCommandId(byte[] packet)
        {
            if (packet == null)
            {
                throw new ArgumentNullException("packet");
            }
            if (packet.Length <= s_CommandIdByteIndex + s_CommandIdSize)
            {
                throw new System.InvalidOperationException("invalid packet length");
            }

            var src = new byte[s_CommandIdSize];
            Array.Copy(packet, s_CommandIdByteIndex, src, 0, s_CommandIdSize);
            ushort value;
            if (ByteConverterHelper.TryConvertToValue(src, out value))
            {
                return value;
            }

			return Common.CommonConstants.NotAvailable;
        }

        /// <summary>
        /// Field 0 ends at the next FieldDelimiter, or at a PacketDelimiter that is the packet's
        /// last byte.
        /// </summary>
        public static string GetCommandName(byte[] packet)
        {
            var bytes = GetBytesBetweenDelimiters(packet, 0, FieldDelimiter, new[] { FieldDelimiter, PacketDelimiter });
            return Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Field 1 runs only up to the final PacketDelimiter, so FieldDelimiter bytes inside the
        /// data are kept. An empty data field gives null.
        /// </summary>
        public static byte[] GetCommandData(byte[] packet)
        {
            return GetBytesBetweenDelimiters(packet, 1, FieldDelimiter, new[] { PacketDelimiter });
        }

        /// <summary>
        /// Reads everything after the third FieldDelimiter up to the closing PacketDelimiter; a
        /// missing field becomes an empty string instead of null.
        /// </summary>
        public static string GetErrorCommand(byte[] packet)
        {
            var bytes = GetBytesBetweenDelimiters(packet, s_ErrorCommandFieldDelimiterIndex, FieldDelimiter, new[] { PacketDelimiter });
            return bytes == null ? string.Empty : Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Scans from index 7 up to the declared packet length, counting startDelimiter bytes, and
        /// when the count equals position the field starts just after that delimiter. The field
        /// ends one byte before the first later match in endDelimiters, except that a
        /// PacketDelimiter counts only as the packet's last byte. Example: for "…0005,ab,xy" plus
        /// the closing PacketDelimiter, position 1 starts after the second delimiter and gives
        /// "xy". The result is null if no start or end was found, or if the field would be only the
        /// closing PacketDelimiter.
        /// </summary>
        private static byte[] GetBytesBetweenDelimiters(byte[] packet, int position, byte startDelimiter, byte[] endDelimiters)
        {
            if (packet == null)
            {
                throw new ArgumentNullException("packet");
            }

            var length = GetPacketLength(packet);
            var position1 = 0;
            // Zero stands for "not found" for both indexes; no real field starts that early.
            var startByteIndex = 0;
            var endByteIndex = 0;
            for (var index = s_StringIdByteIndex - 1; index < length; ++index)
            {
                if (packet[index] == startDelimiter)
                {
                    if (position1 == position)
                    {
                        startByteIndex = index + 1;
                    }
                    ++position1;
                }
                if (endDelimiters.Where(
                    t =>
                    packet[index] == t && startByteIndex != 0 && index >= startByteIndex)
                    .Any(t => packet[index] != PacketDelimiter || index == length - 1))
                {
                    endByteIndex = index > startByteIndex ? index - 1 : index;
                }
                if (endByteIndex != 0)
                {
                    break;
                }
            }
            if (startByteIndex != 0 && endByteIndex != 0 && startByteIndex < length && 
                endByteIndex < length && startByteIndex <= endByteIndex && !(packet[startByteIndex] == PacketDelimiter && startByteIndex == length - 1))
            {
                var length2 = endByteIndex - startByteIndex + 1;
                var destinationArray = new byte[length2];
                Array.Copy(packet, startByteIndex, destinationArray, 0, length2);
                return destinationArray;
            }
            return null;
        }

        /// <summary>
        /// Scans backwards for the last FieldDelimiter that has at least one byte after it and
        /// returns those trailing bytes, including any closing PacketDelimiter; a delimiter in the
        /// last byte is passed over. E.g. {…, FieldDelimiter, 5, 6} gives {5, 6}, and the result is
        /// null when no such delimiter exists.
        /// </summary>
        public static byte[] GetLastDataBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            for (var index = bytes.Length - 1; index >= 0; --index)
            {
                if (bytes[index] == FieldDelimiter)
                {
                    var length = bytes.Length - index - 1;
                    if (length > 0)
                    {
                        var destinationArray = new byte[length];
                        Array.Copy(bytes, index + 1, destinationArray, 0, length);
                        return destinationArray;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the packet layout into senderBuffer, which must hold at least CommandSize bytes;
        /// only the low 16 bits of CommandSize are stored. The operation char is written only when
        /// CommandTypeChars has one for the type, and the method returns CommandSize, not the count
        /// of bytes written.
        /// </summary>
        public static uint CreateHostToDevicePacket(IFirmwareCommand command, ref byte[] senderBuffer)
        {
            var commandSize = command.CommandSize;
            var index = 0;
            senderBuffer[index++] = (byte)(commandSize & byte.MaxValue);
            senderBuffer[index++] = (byte)(commandSize >> 8);
            if (FirmwareCommandInfo.CommandTypeChars.ContainsKey(command.FirmwareCommandInfo.CommandType))
            {
                senderBuffer[index++] = FirmwareCommandInfo.CommandTypeChars[command.FirmwareCommandInfo.CommandType];
            }
            // Pads the id to four digits, so id 7 becomes "0007".
            var str = command.FirmwareCommandInfo.CommandId.ToString(string.Format(CultureInfo.CurrentCulture, "D{0}", s_CommandIdSize));
            var bytes1 = Encoding.ASCII.GetBytes(str);
            Array.Copy(bytes1, 0, senderBuffer, index, s_CommandIdSize);
            index += s_CommandIdSize;
            senderBuffer[index++] = FieldDelimiter;
            var bytes2 = Encoding.ASCII.GetBytes(command.FirmwareCommandInfo.CommandName);
            if (bytes2.Length > 0)
            {
                Array.Copy(bytes2, 0, senderBuffer, index, bytes2.Length);
                index += bytes2.Length;
            }
            senderBuffer[index++] = FieldDelimiter;
            if (command.CommandData != null)
            {
                // The room left once one byte is kept for the closing PacketDelimiter; data longer
                // than that is cut off.
                var Length = senderBuffer.Length - index - 1;
                var commandDataSize = command.CommandDataSize;
                var num = Math.Min((long)commandDataSize, Length);
                Array.Copy(command.CommandData, 0L, senderBuffer, index, num);
                index += (int)num;
            }
            // Written right after the last data byte, so it lands at the buffer's end only when
            // CommandSize matches what was written.
            senderBuffer[index] = PacketDelimiter;
            return commandSize;
        }

        /// <summary>
        /// Copies the request up to its declared length and turns a Set operation char into the Get
        /// char, while other operations are echoed unchanged. This echo is the reply for set and
        /// plain commands.
        /// </summary>
        public static byte[] CreateDeviceToHostPacket(byte[] packet)
        {
            var packetLength = GetPacketLength(packet);
            var destinationArray = new byte[packetLength];
            Array.Copy(packet, destinationArray, packetLength);
            destinationArray[s_OperationByteIndex] = GetResponseOperationTypeChar(packet[s_OperationByteIndex]);
            return destinationArray;
        }

        /// <summary>
        /// Builds a get reply by parsing the request, replacing its data with value's bytes and
        /// serializing it again. Types ByteConverterHelper cannot convert raise
        /// InvalidOperationException.
        /// </summary>
        public static byte[] DefaultGetResponse<T>(this byte[] data, T value)
        {
            byte[] bytes;
            if (ByteConverterHelper.TryConvertToBytes(value, out bytes))
            {
                var firmwareCommand = FirmwareCommand.FromBytes(data);
                firmwareCommand.CommandData = bytes;
                return FirmwareCommand.ToBytes(firmwareCommand);
            }
            throw new System.InvalidOperationException("data type not supported");
        }

        /// <summary>
        /// Parses the request's data field into T and echoes the request back as the reply. value
        /// is overwritten with the converter's output before success is checked, so it changes even
        /// when the exception is thrown.
        /// </summary>
        public static byte[] DefaultSetResponse<T>(this byte[] data, ref T value)
        {
            T result;
            var success = ByteConverterHelper.TryConvertToValue(GetCommandData(data), out result);
            value = result;
            if (success)
            {
                return CreateDeviceToHostPacket(data);
            }
            throw new System.InvalidOperationException("data type not supported");
        }

        public static byte[] DefaultCommandResponse(this byte[] data)
        {
            return CreateDeviceToHostPacket(data);
        }

        /// <summary>
        /// Parses an error packet: the id field gives the command, and the name field is matched
        /// against the FirmwareErrorLevel names.
        /// </summary>
        internal static FirmwareError FromBytes(byte[] bytes)
        {
            var commandId = GetCommandId(bytes);
            var errorLevel = GetErrorLevel(GetCommandName(bytes));
            return new FirmwareError(commandId, errorLevel);
        }

        /// <summary>
        /// True for the two-byte get-all end marker; only the first two bytes are compared, so
        /// longer arrays that start with the marker also match.
        /// </summary>
        internal static bool IsEndOfGetMultipleResponse(byte[] bytes)
        {
            return bytes.Length >= LengthBytes && bytes[0] == EndOfGetAll && bytes[LengthBytes - 1] == PacketDelimiter;
        }

        /// <summary>
        /// Puts Communication.AckBytes into the data of the given command and serializes it into a
        /// buffer of exactly CommandSize bytes.
        /// </summary>
        internal static byte[] CreateAckPacket(IFirmwareCommandInfo command)
        {
            var command1 = FirmwareCommand.CreateCommand(command, Communication.AckBytes);
            var commandSize = command1.CommandSize;
            var senderBuffer = new byte[commandSize];
            CreateHostToDevicePacket(command1, ref senderBuffer);
            return senderBuffer;
        }

        internal static bool IsUploadCommand(IFirmwareCommandInfo command)
        {
            return command != null && UploadDataCommands.Values.Contains(command);
        }

        public static bool IsGetOperationType(byte[] response)
        {
            return response != null && response.Length > s_OperationByteIndex && response[s_OperationByteIndex] == FirmwareCommandInfo.CommandTypeChars[CommandType.Get];
        }

        /// <summary>
        /// Compares the first digit of the command id, at index 3, with s_CommandRelatedErrorByte.
        /// </summary>
        internal static bool IsCommandRelatedError(byte[] response)
        {
            return response != null && response.Length > s_CommandIdByteIndex && response[s_CommandIdByteIndex] == s_CommandRelatedErrorByte;
        }

        /// <summary>
        /// Concatenates the packets in order and skips null entries; BytesArrayToPacketList splits
        /// the result again.
        /// </summary>
        public static byte[] PacketListToBytesArray(this List<byte[]> list)
        {
            var length = 0;
            foreach (var bytes in list.Where(bytes => bytes != null))
            {
                length += bytes.Length;
            }
            var destinationArray = new byte[length];
            var destinationIndex = 0;
            foreach (var sourceArray in list.Where(bytes => bytes != null))
            {
                Array.Copy(sourceArray, 0, destinationArray, destinationIndex, sourceArray.Length);
                destinationIndex += sourceArray.Length;
            }
            return destinationArray;
        }

        /// <summary>
        /// Walks packets placed back to back, taking each length from the two bytes at the current
        /// offset and cutting that many bytes; a get-all end marker is cut as 2 bytes. Example: a
        /// 22-byte packet followed by the marker gives a list of two arrays.
        /// </summary>
        public static List<byte[]> BytesArrayToPacketList(byte[] bytes)
        {
            var objList = new List<byte[]>();
            var num = 0;
            while (num < bytes.Length)
            {
                var packetLength = GetPacketLength(new[] { bytes[num], bytes[num + 1] });
                var destinationArray = new byte[packetLength];
                Array.Copy(bytes, num, destinationArray, 0, packetLength);
                objList.Add(destinationArray);
                num += packetLength;
            }
            return objList;
        }

        /// <summary>
        /// Refreshes changedField from function when one is given and otherwise keeps its current
        /// value, then serializes a command for commandInfo that carries that value.
        /// </summary>
        public static byte[] CreateSimulateResponse<T>(this Func<T> function, IFirmwareCommandInfo commandInfo,
                                              ref T changedField)
        {
            if (function != null)
            {
                changedField = function();
            }
            var command = FirmwareCommand.CreateCommand(commandInfo, changedField);
            return FirmwareCommand.ToBytes(command);
        }

        /// <summary>
        /// Copies length bytes starting at startIndex after checking that the array reaches
        /// startIndex + length.
        /// </summary>
        public static byte[] GetBytes(byte[] bytes, int startIndex, int length)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            if (bytes.Length < startIndex + length)
            {
                throw new System.InvalidOperationException("invalid bytes length");
            }
            var destinationArray = new byte[length];
            Array.Copy(bytes, startIndex, destinationArray, 0, length);
            return destinationArray;
        }

        /// <summary>
        /// A Set request is answered with the Get char; every other char is returned as is.
        /// </summary>
        private static byte GetResponseOperationTypeChar(byte operationTypeChar)
        {
            var responseOperationTypeChar = operationTypeChar;
            if (operationTypeChar == FirmwareCommandInfo.CommandTypeChars[CommandType.Set])
            {
                responseOperationTypeChar = FirmwareCommandInfo.CommandTypeChars[CommandType.Get];
            }
            return responseOperationTypeChar;
        }

        /// <summary>
        /// Compares levelString case-insensitively with the FirmwareErrorLevel names; no match,
        /// including a null string, gives 0 through FirstOrDefault.
        /// </summary>
        private static ushort GetErrorLevel(string levelString)
        {
            return Enum.GetValues(typeof(FirmwareErrorLevel)).Cast<FirmwareErrorLevel>().Where(
                        level => level.ToString().Equals(levelString, StringComparison.InvariantCultureIgnoreCase)
                    ).Select(level => (ushort)level).FirstOrDefault();
        }
    }
}
