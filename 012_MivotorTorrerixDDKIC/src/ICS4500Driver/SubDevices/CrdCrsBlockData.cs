/*
 * Builds the byte image of a CrdCrs RFID block from a data object. Each field is placed at its
 * position in CrdCrsRfidBlockDataOffsets, inside a buffer from BlockDataHelper.AllocateUserData.
 * GetDefaultData fills an existing instance with fixed defaults, after which ToBytes can encode
 * it. Decoding is not supported: FromBytes always throws.
 */
using System;
using System.Linq;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.SubDevices
{
    internal class CrdCrsBlockData
    {
        public uint DateOfFirstInstall { get; private set; }
        public ushort TotalInjections { get; private set; }
        public int TotalEluentVolumeSeen { get; private set; }
        public byte[] EluentTypesSeen { get; private set; }
        public uint[] WeeklyDates { get; private set; }
        public ushort[] WeeklyBackgroundConductivityValues { get; private set; }

        private readonly static ushort s_TotalInjections = 9999;
        private readonly static int s_TotalEluentVolumeSeen = 1000000;
        /// <summary>
        /// Default conductivities run 12 through 37, one per week. GetDefaultData hands this same
        /// array instance to every object it fills.
        /// </summary>
        private readonly static ushort[] s_WeeklyBackgroundConductivity = Enumerable.Range(12, RfidBlockDataConstants.TotalWeeks)
                                                                                    .Select(item => (ushort)item).ToArray();

        public static CrdCrsBlockData FromBytes(byte[] bytes)
        {
            throw new NotSupportedException();
        }

        public static byte[] ToBytes(CrdCrsBlockData data)
        {
            var bytes = BlockDataHelper.AllocateUserData();
            BlockDataHelper.SetIntBytes(bytes, data.DateOfFirstInstall, CrdCrsRfidBlockDataOffsets.DateOfFirstInstall);
            BlockDataHelper.SetShortBytes(bytes, data.TotalInjections, CrdCrsRfidBlockDataOffsets.TotalInjections);

            // The volume is shifted left four bits (multiplied by 16), and only the first three
            // bytes that BitConverter produces are stored. The default 1000000 becomes 16000000,
            // which fits in 24 bits; any bits above 24 after the shift are dropped.
            Array.Copy(BitConverter.GetBytes((data.TotalEluentVolumeSeen << 4)), 0,
                       bytes, CrdCrsRfidBlockDataOffsets.TotalEluentVolumeSeen, 3);
            Array.Copy(data.EluentTypesSeen, 0, bytes,
                       CrdCrsRfidBlockDataOffsets.EluentTypesSeen, RfidBlockDataConstants.TotalEluentTypes);

            int weeklyDatesOffset = CrdCrsRfidBlockDataOffsets.BackgroundConductivity;
            // Each pass writes two weeks: the first date at the base offset, its conductivity 2
            // below, the second date 7 below and its conductivity 9 below. The base then moves
            // down 16 bytes. WeeklyDates and WeeklyBackgroundConductivityValues must each hold at
            // least 26 entries.
            for (int idx = 0; idx < RfidBlockDataConstants.TotalWeeks - 1; idx += 2)
            {
                BlockDataHelper.SetIntBytes(bytes, data.WeeklyDates[idx], weeklyDatesOffset);
                BlockDataHelper.SetShortBytes(bytes, data.WeeklyBackgroundConductivityValues[idx], weeklyDatesOffset - 2);
                BlockDataHelper.SetIntBytes(bytes, data.WeeklyDates[idx + 1], weeklyDatesOffset - 4 - 2 - 1);
                BlockDataHelper.SetShortBytes(bytes, data.WeeklyBackgroundConductivityValues[idx + 1], weeklyDatesOffset - 2 - 4 - 2 - 1);
                weeklyDatesOffset = weeklyDatesOffset - RfidBlockDataConstants.WeeklyBlockSize;
            }

            return bytes;
        }

        public static void GetDefaultData(CrdCrsBlockData data)
        {
            data.DateOfFirstInstall = BlockDataHelper.DateOfFirstInstall;
            data.TotalInjections = s_TotalInjections;
            data.TotalEluentVolumeSeen = s_TotalEluentVolumeSeen;
            data.EluentTypesSeen = BlockDataHelper.DefaultEluentType;
            data.WeeklyDates = BlockDataHelper.DefaultWeeklyDates();
            data.WeeklyBackgroundConductivityValues = s_WeeklyBackgroundConductivity;
        }
    }
}
