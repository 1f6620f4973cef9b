using System;
using System.Text;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// Represents the CrtcBlockData Class.
    /// </summary>
    internal class CrtcBlockData
    {
        #region Internal Consts

        /// <summary>
        /// The bytes per week
        /// </summary>
        internal static readonly int s_BytesPerWeek = 12; //date element read as uint

        /// <summary>
        /// The bytes per pages
        /// </summary>
        internal static readonly int s_BytesPerPages = 32;

        /// <summary>
        /// The bytes per block
        /// </summary>
        internal static readonly int s_BytesPerBlock = CrtcBlockProperties.s_TotalPages * s_BytesPerPages;
        
        /// <summary>
        /// The one week offset
        /// </summary>
        internal static readonly uint s_OneWeekOffset = 7 * 24 * 60U; //in minutes

        /// <summary>
        /// The default cumulative voltage exposure
        /// </summary>
        internal static readonly float s_DefaultCumulativeVoltageExposure = 300000;

        /// <summary>
        /// The installed date index
        /// </summary>
        internal static readonly int s_InstalledDateIndex = (0 * s_BytesPerPages) + 4 * 2; //byte 8-11(0-based)
        
        #endregion

        #region Private Fields

        /// <summary>
        /// The egc type start page
        /// </summary>
        internal static readonly int s_EgcTypeStartPage = 2;

        /// <summary>
        /// The default maximum current seen
        /// </summary>
        internal static readonly float DefaultMaxCurrentSeen = 2.0F;

        /// <summary>
        /// The default total eluent volume seen
        /// </summary>
        internal static readonly float s_DefaultTotalEluentVolumeSeen = 3.0F;

        /// <summary>
        /// The default total injections
        /// </summary>
        internal static readonly int DefaultTotalInjections = 4000;

        /// <summary>
        /// The egc type is KOH for default
        /// </summary>
        internal static readonly short[] s_DefaultEgcType = { (short)CrtcBlockProperties.EgcType.KOH, (short)CrtcBlockProperties.EgcType.KOH_500 };

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the cell cramp installed date.
        /// </summary>
        /// <value>
        /// The cell cramp installed date.
        /// </value>
        public uint InstalledDate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the cumulative voltage exposure.
        /// </summary>
        /// <value>
        /// The cumulative voltage exposure.
        /// </value>
        public float CumulativeVoltageExposure
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the maximum current seen.
        /// </summary>
        /// <value>
        /// The maximum current seen.
        /// </value>
        public float MaxCurrentSeen
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the total eluent volume seen.
        /// </summary>
        /// <value>
        /// The total eluent volume seen.
        /// </value>
        public float TotalEluentVolumeSeen
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the total injections.
        /// </summary>
        /// <value>
        /// The total injections.
        /// </value>
        public int TotalInjections
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the egc types used.
        /// </summary>
        /// <value>
        /// The egc types used.
        /// </value>
        public short[] EgcTypesUsed
        {
            get
            {
                return m_EgcTypesUsed;
            }
        }

        /// <summary>
        /// Gets the weeks data.
        /// </summary>
        /// <value>
        /// The weeks data.
        /// </value>
        public CrtcBlockWeekData[] WeeksData
        {
            get
            {
                return m_WeeksData;
            }
        }

        #endregion


        /// <summary>
        /// Froms the bytes.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">bytes</exception>
        /// <exception cref="System.InvalidOperationException">invalid bytes length</exception>
        public static CrtcBlockData FromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            // Anything shorter than a full block is rejected; any bytes past the block are
            // ignored.
            if (bytes.Length < s_BytesPerBlock)
            {
                throw new InvalidOperationException("invalid bytes length");
            }
            CrtcBlockData data = new CrtcBlockData();
            data.InstalledDate = BitConverter.ToUInt32(bytes, s_InstalledDateIndex);
            GetPage1Data(data, bytes, s_BytesPerPages);
            GetPage2EluentTypeSeenData(data, bytes);
            int index;
            // Pages 3 through 15 each hold two weeks: 13 pages make the 26 week slots.
            for (index = CrtcBlockProperties.s_WeekStartPage; index < CrtcBlockProperties.s_TotalPages; index++)
            {
                GetTwoWeeksData(data, bytes, index);
            }
            return data;
        }

        /// <summary>
        /// Gets the page1 data.
        /// </summary>
        /// <param name="blockData">The block data.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        internal static bool GetPage1Data(CrtcBlockData blockData, byte[] bytes, int index)
        {
            blockData.CumulativeVoltageExposure = BitConverter.ToSingle(bytes, index);
            index += 4;
            blockData.MaxCurrentSeen = BitConverter.ToSingle(bytes, index);
            index += 4;
            blockData.TotalEluentVolumeSeen = BitConverter.ToSingle(bytes, index);
            index += 4;
            blockData.TotalInjections = BitConverter.ToInt32(bytes, index);
            return true;
        }

        internal static bool GetPage2EluentTypeSeenData(CrtcBlockData blockData, byte[] blockBytes)
        {
            // The EGC types start on page 2 (byte 64) as ten consecutive int16 values, 20 bytes in
            // all.
            int currStartIndex = s_BytesPerPages * s_EgcTypeStartPage;
            for (int index = 0; index < CrtcBlockProperties.s_TotalEgcTypes; index++)
            {
                blockData.EgcTypesUsed[index] = BitConverter.ToInt16(blockBytes, currStartIndex);
                currStartIndex += 2;
            }
            return true;
        }


        /// <summary>
        /// Gets two weeks data.
        /// </summary>
        /// <param name="blockData">The block data.</param>
        /// <param name="blockBytes">The block bytes.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns></returns>
        internal static bool GetTwoWeeksData(CrtcBlockData blockData, byte[] blockBytes, int pageIndex)
        {
            int currStartIndex = s_BytesPerPages * pageIndex;
            byte[] bytes = CommunicationHelper.GetBytes(blockBytes, currStartIndex, s_BytesPerWeek);
            // Page p fills week slots (p - 3) * 2 and (p - 3) * 2 + 1.
            blockData.WeeksData[(pageIndex - CrtcBlockProperties.s_WeekStartPage) * 2] = CrtcBlockWeekData.FromBytes(bytes);

            currStartIndex += s_BytesPerWeek;

            bytes = CommunicationHelper.GetBytes(blockBytes, currStartIndex, s_BytesPerWeek);
            blockData.WeeksData[((pageIndex - CrtcBlockProperties.s_WeekStartPage) * 2) + 1] = CrtcBlockWeekData.FromBytes(bytes);
            return true;
        }

        /// <summary>
        /// Toes the bytes.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">data</exception>
        public static byte[] ToBytes(CrtcBlockData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Bytes not written below stay zero in the output block.
            byte[] bytes = new byte[s_BytesPerBlock];
            GetPage0Bytes(data, bytes);
            GetPage1Bytes(data, bytes, s_BytesPerPages);
            GetPage2Bytes(data, bytes);
            for (int pageIndex = CrtcBlockProperties.s_WeekStartPage; pageIndex < CrtcBlockProperties.s_TotalPages; pageIndex++)
            {
                GetTwoWeeksBytes(data, bytes, pageIndex);
            }
            return bytes;
        }

        /// <summary>
        /// Gets the page0 bytes.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="bytes">The bytes.</param>
        internal static void GetPage0Bytes(CrtcBlockData data, byte[] bytes)
        {
            int index = s_InstalledDateIndex;
            Array.Copy(BitConverter.GetBytes(data.InstalledDate), 0, bytes, index, 4);
        }

        /// <summary>
        /// Gets the page1 bytes.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="index">The index.</param>
        internal static void GetPage1Bytes(CrtcBlockData data, byte[] bytes, int index)
        {
            Array.Copy(BitConverter.GetBytes(data.CumulativeVoltageExposure), 0, bytes, index, 4);
            index += 4;
            Array.Copy(BitConverter.GetBytes(data.MaxCurrentSeen), 0, bytes, index, 4);
            index += 4;
            Array.Copy(BitConverter.GetBytes(data.TotalEluentVolumeSeen), 0, bytes, index, 4);
            index += 4;
            Array.Copy(BitConverter.GetBytes(data.TotalInjections), 0, bytes, index, 4);
        }

        /// <summary>
        /// Gets the page2 bytes.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="bytes">The bytes.</param>
        internal static void GetPage2Bytes(CrtcBlockData data, byte[] bytes)
        {
            int currStartIndex = s_BytesPerPages * s_EgcTypeStartPage;
            for (int index = 0; index < CrtcBlockProperties.s_TotalEgcTypes; index++)
            {
                Array.Copy(BitConverter.GetBytes(data.EgcTypesUsed[index]), 0, bytes, currStartIndex, 2);
                currStartIndex += 2;
            }
        }

        /// <summary>
        /// Puts the two weeks data into bytes
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="pageIndex">Index of the page.</param>
        internal static void GetTwoWeeksBytes(CrtcBlockData data, byte[] bytes, int pageIndex)
        {
            int currStartIndex = s_BytesPerPages * pageIndex;
            int wks = (pageIndex - CrtcBlockProperties.s_WeekStartPage) << 1 /*(i.e. * 2)*/;
            Array.Copy(CrtcBlockWeekData.ToBytes(data.WeeksData[wks]), 0, bytes, currStartIndex, s_BytesPerWeek);
            currStartIndex += s_BytesPerWeek;

            Array.Copy(CrtcBlockWeekData.ToBytes(data.WeeksData[wks + 1]), 0, bytes, currStartIndex, s_BytesPerWeek);
        }


        /// <summary>
        /// Gets the default data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="analytical">if set to <c>true</c> [analytical].</param>
        /// <exception cref="System.ArgumentNullException">data</exception>
        public static void GetDefaultData(CrtcBlockData data, bool analytical)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The installed date is placed one week before the oldest default week: 27 weeks, or
            // 272160 minutes, before now.
            uint now = DateTimeHelper.GetFirmwareDateTimeNowOffsetMinutes;
            data.InstalledDate = now - (CrtcBlockProperties.s_TotalWeeks + 1) * s_OneWeekOffset;
            data.CumulativeVoltageExposure = s_DefaultCumulativeVoltageExposure;
            data.MaxCurrentSeen = DefaultMaxCurrentSeen;
            data.TotalEluentVolumeSeen = s_DefaultTotalEluentVolumeSeen;
            data.TotalInjections = DefaultTotalInjections;
            for (int index = 0; index < s_DefaultEgcType.Length; index++)
            {
                data.EgcTypesUsed[index] = s_DefaultEgcType[index];
            }

            // Week slot 0 is the oldest and slot 25 is one week before now.
            for (int index = 0; index < CrtcBlockProperties.s_TotalWeeks; index++)
            {
                data.WeeksData[index] = new CrtcBlockWeekData();
                CrtcBlockWeekData.GetDefaultWeekData(data.WeeksData[index], index, now);
            }
        }

        private readonly short[] m_EgcTypesUsed = new short[CrtcBlockProperties.s_TotalEgcTypes];
        private readonly CrtcBlockWeekData[] m_WeeksData = new CrtcBlockWeekData[CrtcBlockProperties.s_TotalWeeks];
    }
}
