/*
 * Defines the shared suppressor block layout and reads and writes it as a flat byte array of
 * 32-byte pages. FromBytes and ToBytes walk the pages in order: the installed date in page 0, four
 * totals in page 1, the eluent types in page 2, then two 12-byte week entries per week page. The
 * page helpers are internal and take ISuppressorBlockData, so AndromedaSuppressorBlockData reuses
 * them around its own page-1 handling. GetDefaultData fills either variant with preset values and
 * with week dates counted back from now.
 */
using System;

// Page 0 - Installed date
// Page 1 - Model 1/Andromeda 1,2 - Cumul Data Exp, Max Data Seen, Total Eluent, Total Injections
// Page 2 - Eluent types seen (1/2 page)
// Page 3/4/5 - 2 weeks of data per page

using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;

namespace Mivotor.Torrerix.DDK.IC.CommonV2 {
	internal class SuppressorBlockData : ISuppressorBlockData {
		/// <summary>
		/// One week entry is 4 + 4 + 2 + 2 bytes, so two weeks use 24 of a page's 32 bytes and the
		/// last 8 stay zero.
		/// </summary>
		internal static readonly int s_BytesPerWeek = 12;
		internal static readonly int s_BytesPerPages = 32;
		internal static readonly int s_BytesPerBlock = SuppressorBlockProperties.s_TotalPages * s_BytesPerPages;

		/// <summary>
		/// Dates are counted in minutes, so one week is 10080 of them.
		/// </summary>
		internal static readonly uint s_OneWeekOffset = 10080; // 7 * 24 * 60
		internal static readonly float s_DefaultCumulativeDataExposure = 300000.0f;

		/// <summary>
		/// The installed date occupies bytes 8–11 of page 0, and both FromBytes and GetPage0Bytes
		/// use this offset.
		/// </summary>
		internal static readonly int s_InstalledDateIndex = 8;
		internal static readonly int s_EluentTypeSeeStartPage = 2;

		internal static readonly float DefaultMaxDataSeen = 2.0f;
		internal static readonly float s_DefaultTotalEluentVolumeSeen = 3.0f;
		internal static readonly int DefaultTotalInjections = 4000;
		internal static readonly short[] s_DefaultEluentType = { 31, 32, 82, 87 };

		private readonly short[] m_EluentTypesSeen = new short[SuppressorBlockProperties.s_TotalEluentTypes];
		private readonly ISuppressorBlockWeekData[] m_WeeksData = new SuppressorBlockWeekData[SuppressorBlockProperties.s_TotalWeeks];

		public uint InstalledDate { get; set; }
		public float CumulativeDataExposure { get; set; }
		public float MaxDataSeen { get; set; }
		public float TotalEluentVolumeSeen { get; set; }
		public int TotalInjections { get; set; }

		public short[] EluentTypesSeen { get { return m_EluentTypesSeen; } }

		public ISuppressorBlockWeekData[] WeeksData { get { return m_WeeksData; } }

		public SuppressorBlockData() {
			for (int i = 0; i < WeeksData.Length; ++i) {
				WeeksData[i] = new SuppressorBlockWeekData();
			}
		}

		public static SuppressorBlockData FromBytes(byte[] bytes) {
			if (bytes == null) {
				throw new ArgumentNullException("bytes");
			}
			// A short array is rejected before any read, so BitConverter never reads past the end
			// of a partial block.
			if (bytes.Length < s_BytesPerBlock) {
				throw new InvalidOperationException("invalid bytes length");
			}
			var blockData = new SuppressorBlockData();

			// V2 ONLY PROPERTY, but is NOT overwritten when DDK property reset occurs later
			blockData.InstalledDate = BitConverter.ToUInt32(bytes, s_InstalledDateIndex);

			// Page 1 starts one page in, at byte 32, and its four values take bytes 32–47.
			GetPage1Data(blockData, bytes, s_BytesPerPages);
			GetPage2EluentTypeSeenData(blockData, bytes);

			for (int pageIndex = SuppressorBlockProperties.s_WeekStartPage; pageIndex < SuppressorBlockProperties.s_TotalPages; ++pageIndex) {
				GetTwoWeeksData(blockData, bytes, pageIndex);
			}

			return blockData;
		}

		// ISuppressorBlockData is what DEFINES the content that must be in this page
		internal static bool GetPage1Data(ISuppressorBlockData blockData, byte[] bytes, int index) {
			// The four values are read in this fixed order, and GetPage1Bytes must write them in
			// the same order; the index is local, so the caller's offset is unchanged. The method
			// always returns true.
			blockData.CumulativeDataExposure = BitConverter.ToSingle(bytes, index);
			index += sizeof(float);

			blockData.MaxDataSeen = BitConverter.ToSingle(bytes, index);
			index += sizeof(float);

			blockData.TotalEluentVolumeSeen = BitConverter.ToSingle(bytes, index);
			index += sizeof(float);

			blockData.TotalInjections = BitConverter.ToInt32(bytes, index);

			return true;
		}

		internal static bool GetPage2EluentTypeSeenData(ISuppressorBlockData blockData, byte[] blockBytes) {
			// The eluent types start at byte 64 (page 2) and are read as consecutive 2-byte
			// values.
			int index = s_BytesPerPages * s_EluentTypeSeeStartPage;
			for (int i = 0; i < SuppressorBlockProperties.s_TotalEluentTypes; ++i) {
				blockData.EluentTypesSeen[i] = BitConverter.ToInt16(blockBytes, index);
				index += sizeof(short);
			}
			return true;
		}

		internal static bool GetTwoWeeksData(ISuppressorBlockData blockData, byte[] blockBytes, int pageIndex) {
			// Each week page holds two entries back to back. With a week start page of 3, page 4
			// gives week indexes 2 and 3, read from bytes 128–139 and 140–151.
			int index = s_BytesPerPages * pageIndex;

			var bytes = CommunicationHelper.GetBytes(blockBytes, index, s_BytesPerWeek);
			int weekIndex = ((pageIndex - SuppressorBlockProperties.s_WeekStartPage) * 2);
			// FromBytes is virtual, so the week object already in the slot decides the byte order
			// of current and voltage.
			blockData.WeeksData[weekIndex].FromBytes(bytes);

			index += s_BytesPerWeek;
			bytes = CommunicationHelper.GetBytes(blockBytes, index, s_BytesPerWeek);
			blockData.WeeksData[weekIndex + 1].FromBytes(bytes);

			return true;
		}

		public static byte[] ToBytes(SuppressorBlockData data) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			// The array is sized to the full block and starts zeroed, so bytes 0–7, the unused
			// ends of pages and any bytes after the eluent types are written as 0.
			var bytes = new byte[s_BytesPerBlock];

			GetPage0Bytes(data, bytes);
			GetPage1Bytes(data, bytes, s_BytesPerPages);
			GetPage2Bytes(data, bytes);

			for (int pageIndex = SuppressorBlockProperties.s_WeekStartPage; pageIndex < SuppressorBlockProperties.s_TotalPages; ++pageIndex) {
				GetTwoWeeksBytes(data, bytes, pageIndex);
			}
			return bytes;
		}

		internal static void GetPage0Bytes(ISuppressorBlockData data, byte[] bytes) {
			// Only the installed date is written in page 0.
			int index = s_InstalledDateIndex;
			Array.Copy(BitConverter.GetBytes(data.InstalledDate), 0, bytes, index, sizeof(uint));
		}

		internal static void GetPage1Bytes(ISuppressorBlockData data, byte[] bytes, int index) {
			Array.Copy(BitConverter.GetBytes(data.CumulativeDataExposure), 0, bytes, index, sizeof(float));
			index += sizeof(float);

			Array.Copy(BitConverter.GetBytes(data.MaxDataSeen), 0, bytes, index, sizeof(float));
			index += sizeof(float);

			Array.Copy(BitConverter.GetBytes(data.TotalEluentVolumeSeen), 0, bytes, index, sizeof(float));
			index += sizeof(float);

			Array.Copy(BitConverter.GetBytes(data.TotalInjections), 0, bytes, index, sizeof(int));
		}

		// Where EluentTypeSeen begins.
		internal static void GetPage2Bytes(ISuppressorBlockData data, byte[] bytes) {
			int index = s_BytesPerPages * s_EluentTypeSeeStartPage;
			for (int i = 0; i < SuppressorBlockProperties.s_TotalEluentTypes; ++i) {
				Array.Copy(BitConverter.GetBytes(data.EluentTypesSeen[i]), 0, bytes, index, sizeof(short));
				index += sizeof(short);
			}
		}

		internal static void GetTwoWeeksBytes(ISuppressorBlockData data, byte[] bytes, int pageIndex) {
			int index = s_BytesPerPages * pageIndex;
			int weekIndex = ((pageIndex - SuppressorBlockProperties.s_WeekStartPage) * 2);

			Array.Copy(data.WeeksData[weekIndex].ToBytes(), 0, bytes, index, s_BytesPerWeek);
			index += s_BytesPerWeek;

			Array.Copy(data.WeeksData[weekIndex + 1].ToBytes(), 0, bytes, index, s_BytesPerWeek);
		}

		/// <summary>
		/// Works for both block types through the interface. The Andromeda-only fields are filled
		/// when the runtime type is AndromedaSuppressorBlockData.
		/// </summary>
		public static void GetDefaultData(ISuppressorBlockData data, bool analytical) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			uint now = DateTimeHelper.GetFirmwareDateTimeNowOffsetMinutes;
			// The install date is set one week before the earliest default week. Week i is dated
			// (s_TotalWeeks − i) weeks before now, so week 0 starts s_TotalWeeks weeks back and
			// the install date is s_TotalWeeks + 1 weeks back.
			data.InstalledDate = now - ((uint)SuppressorBlockProperties.s_TotalWeeks + 1) * s_OneWeekOffset;

			var andromeda = data as AndromedaSuppressorBlockData;
			if (andromeda != null) {
				andromeda.RecommendedVoltageSetting = 5.0f;
				andromeda.SuppressorConstant = 6.0f;
			}

			data.CumulativeDataExposure = s_DefaultCumulativeDataExposure;
			data.MaxDataSeen = DefaultMaxDataSeen;
			data.TotalEluentVolumeSeen = s_DefaultTotalEluentVolumeSeen;
			data.TotalInjections = DefaultTotalInjections;
			// Only the first four eluent slots are overwritten; any further slots keep their
			// existing values.
			for (int i = 0; i < s_DefaultEluentType.Length; ++i) {
				data.EluentTypesSeen[i] = s_DefaultEluentType[i];
			}
			for (int i = 0; i < SuppressorBlockProperties.s_TotalWeeks; ++i) {
				// The same now value is passed to every week, so the week dates are exactly one
				// week apart.
				SuppressorBlockWeekData.GetDefaultWeekData(data.WeeksData[i], i, now);
			}
		}
	}
}
