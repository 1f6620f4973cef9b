/*
 * Packs values into a byte buffer in BitConverter's byte order, mostly for user data blocks.
 * Several methods pack a 12-bit (3-nibble) or 20-bit (5-nibble) value so that it shares a byte
 * with its neighbour. They shift the first value left by 4, write it, read the shared byte back,
 * and OR that byte into the high part of the second value before writing it at the lower offset.
 * The call order inside each method is therefore required. The class also supplies default weekly
 * dates, pressures, flow rates and a 0xFF-filled 400-byte buffer.
 */
using System;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.SubDevices
{
    internal static class BlockDataHelper
    {
        public static void Set3NibbleCrossBlock(byte[] bytes, ushort value, int offset)
        {
            // The low 8 bits of the value go to offset, and bits 8-11 are ORed into the byte
            // already at offset+3. For example, value 0xABC with 0x50 at offset+3 leaves 0xBC at
            // offset and 0x5A at offset+3.
            ushort lastByte = bytes[offset + 3];
            value |= (ushort)(lastByte << 8);
            var convertedBytes = BitConverter.GetBytes(value);
            bytes[offset + 3] = convertedBytes[1];
            bytes[offset] = convertedBytes[0];
        }

        public static void Set3Nibble(byte[] bytes,ushort value, int offset)
        {
            // Shifting left by 4 leaves a free low nibble. For example, 0xABC becomes 0xABC0 and
            // is written as C0 AB.
            value = (ushort)(value << 4);
            Array.Copy(BitConverter.GetBytes(value), 0, bytes, offset, 2);
        }

        public static void Set3NibblePair(byte[] bytes, ushort value, ushort value2, int offset)
        {
            // Example: value 0xABC and value2 0x123 give C0 AB at offset+1. The byte C0 is then
            // merged into value2 as 0xC123, leaving 23 C1 AB, which is two 12-bit values in 3
            // bytes. This works only if value2 fits in 12 bits.
            value = (ushort)(value << 4);
            Array.Copy(BitConverter.GetBytes(value), 0, bytes, offset + 1, 2);
            var holder = bytes[offset + 1];
            value2 |= (ushort)(holder << 8);
            Array.Copy(BitConverter.GetBytes(value2), 0, bytes, offset, 2);
        }

        public static void SetQarEfficiencyAsymmetry(byte[] bytes, uint efficiency, ushort asymmetry, int offset)
        {
            // A 20-bit efficiency goes into offset+1 to offset+3. Its low byte, with an empty low
            // nibble, is merged into a 12-bit asymmetry written at offset and offset+1.
            var value = efficiency << 4;
            Array.Copy(BitConverter.GetBytes(value), 0, bytes, offset + 1, 3);
            ushort efficiencyOverFlow = bytes[offset + 1];
            efficiencyOverFlow<<= 8;
            asymmetry |= efficiencyOverFlow;
            Array.Copy(BitConverter.GetBytes(asymmetry), 0, bytes, offset, 2);
        }

        public static void Set5NibblePair(byte[] bytes, uint value1, uint value2, int offset)
        {
            // Two 20-bit values span offset-2 to offset+2. value2 takes the low byte of the
            // shifted value1 as its third byte at offset.
            value1 <<= 4;
            Array.Copy(BitConverter.GetBytes(value1), 0, bytes, offset, 3);
            var holder = bytes[offset];
            value2 |= (uint)holder << 16;
            Array.Copy(BitConverter.GetBytes(value2), 0, bytes, offset - 2, 3);
        }

        public static void SetQarEfficiencyPairCrossBlock(byte[] bytes, uint value1, uint value2, int offset)
        {
            // Works like Set5NibblePair, except that the top byte of the shifted value1 goes to
            // offset+4 instead of offset+2, skipping two bytes in between.
            var value = BitConverter.GetBytes(value1 << 4);
             
            bytes[offset + 4] = value[2];
            Array.Copy(value, 0, bytes, offset, 2);
            var overFlow = bytes[offset];
            value2 |= (uint)overFlow << 16;
            Array.Copy(BitConverter.GetBytes(value2), 0, bytes, offset - 2, 3);
        }

        public static void SetShortBytes(byte[] bytes, ushort value, int offset)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, bytes, offset, 2);
        }

        public static void Set3Bytes(byte[] bytes, uint value, int offset)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, bytes, offset, 3);
        }
 
        public static void SetIntBytes(byte[] bytes, uint value, int offset)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, bytes, offset, 4);
        }

        public static void SetByte(byte[] bytes, byte value, int offset)
        {
            bytes[offset] = value;
        }

        public static void SetWeeklyPressureAndFlowRate(byte[] bytes, uint[] dates, ushort[] pressure, byte[] flowrate, int offset)
        {
            // Each week takes 7 bytes laid downward from offset: a 4-byte date, a 2-byte pressure
            // and a 1-byte flow rate. Weeks are written in pairs i and i+1, after which offset
            // drops by WeeklyBlockSize. The input arrays need at least TotalWeeks entries.
            for (int i = 0; i < RfidBlockDataConstants.TotalWeeks - 1; i += 2)
            {
                SetIntBytes(bytes, dates[i], offset);
                SetShortBytes(bytes, pressure[i], offset - 2);
                SetByte(bytes, flowrate[i], offset - 2 - 1);

                SetIntBytes(bytes, dates[i + 1], offset - 4 - 2 - 1);
                SetShortBytes(bytes, pressure[i + 1], offset - 2 - 4 - 2 - 1);
                SetByte(bytes, flowrate[i + 1], offset - 2 - 4 - 2 - 1 - 1);

                offset -= RfidBlockDataConstants.WeeklyBlockSize;
            }
        }

        public static void SetColumnLengthAndEluentVolume(byte[] data, ushort columnLength, uint volume, int offset)
        {
            // The 12-bit column length is written at offset+2 and offset+3. Byte offset+2 is then
            // rewritten as its low byte ORed with the third byte of the volume, and the low two
            // volume bytes go to offset and offset+1.
            ushort value =(ushort)( columnLength << 4);
            var valueBytes = BitConverter.GetBytes(value);
            Array.Copy(valueBytes, 0, data, offset + 2, 2);

            var volumeBytes = BitConverter.GetBytes(volume);
            var overFlow = (byte)(valueBytes[0] | volumeBytes[2]);

            data[offset + 2] = overFlow;
            
            Array.Copy(volumeBytes, 0, data, offset, 2);
        }

        public static uint[] DefaultWeeklyDates()
        {
            var result = new uint[RfidBlockDataConstants.TotalWeeks];
            for (uint i = 0; i < RfidBlockDataConstants.TotalWeeks; i++)
            {
                // Every base date is the same, TotalWeeks weeks before DateOfFirstInstall. Adding
                // i weeks gives dates one week apart, the last of them one week before
                // DateOfFirstInstall.
                result[i] = s_WeeklyDates[i] + (s_OneWeekOffset * i);
            }
            return result;
        }

        public static byte[] AllocateUserData()
        {
            // The buffer starts with every byte set to 0xFF.
            var m_Data = Enumerable.Repeat<byte>(0xFF, (int)UserDataSize).ToArray();
            return m_Data;
        }

        public static readonly int UserDataSize = 400;
        public static readonly byte[] DefaultEluentType = new byte[] { 0x15, 0x1F, 0x1, 0x58, 0x57, 0x56, 0x55, 0x54, 0x53, 0x52 };

        /// <summary>
        /// One week in minutes: 7*24*60 = 10080.
        /// </summary>
        private static readonly uint s_OneWeekOffset = 7*24*60;
        /// <summary>
        /// Read once, during type initialization. It must stay declared above s_WeeklyDates,
        /// because static initializers run in textual order and s_WeeklyDates would otherwise see
        /// 0.
        /// </summary>
        public static readonly uint DateOfFirstInstall = DateTimeHelper.GetFirmwareDateTimeNowOffsetMinutes;
        private static readonly uint[] s_WeeklyDates = Enumerable.Repeat((int)DateOfFirstInstall - (int)(s_OneWeekOffset * RfidBlockDataConstants.TotalWeeks), (int)RfidBlockDataConstants.TotalWeeks).Select(item => (uint)item).ToArray();
        /// <summary>
        /// Pressures run from 14999-TotalWeeks up to 14998, and flow rates below run from
        /// 255-TotalWeeks up to 254, one entry per week.
        /// </summary>
        public static readonly ushort[] WeeklyBackgroundPressure = Enumerable.Range(14999 - (int)RfidBlockDataConstants.TotalWeeks, (int)RfidBlockDataConstants.TotalWeeks).Select(item => (ushort)item).ToArray();
        public static readonly byte[] WeeklyFlowRate = Enumerable.Range(255 - (int)RfidBlockDataConstants.TotalWeeks, (int)RfidBlockDataConstants.TotalWeeks).Select(item => (byte)item).ToArray();
    }
}
