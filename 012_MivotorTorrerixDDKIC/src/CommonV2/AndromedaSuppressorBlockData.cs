/*
 * Converts the Andromeda form of the suppressor block to and from a fixed-size byte block. It
 * differs from the shared layout only in page 1, where a recommended voltage setting and a
 * suppressor constant come first and push the shared page-1 fields back by eight bytes. Page 0,
 * page 2 and the week pages are read and written by the static helpers of SuppressorBlockData. The
 * week entries are AndromedaSuppressorBlockWeekData, so each week uses the Andromeda
 * current-then-voltage byte order.
 */
using System;

using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;

namespace Mivotor.Torrerix.DDK.IC.CommonV2 {
	/// <summary>
	/// Supports all members of SuppressorBlockData with added ones for Andromeda.
	/// </summary>
	internal class AndromedaSuppressorBlockData : ISuppressorBlockData {
		private readonly short[] m_EluentTypesSeen = new short[SuppressorBlockProperties.s_TotalEluentTypes];
		/// <summary>
		/// The array's runtime type is the Andromeda week class, so storing a base
		/// SuppressorBlockWeekData in it would throw ArrayTypeMismatchException. The constructor
		/// fills every slot, which lets the shared week helpers reach the Andromeda FromBytes and
		/// ToBytes overrides.
		/// </summary>
		private readonly ISuppressorBlockWeekData[] m_WeeksData = new AndromedaSuppressorBlockWeekData[SuppressorBlockProperties.s_TotalWeeks];

		internal float RecommendedVoltageSetting { get; set; }
		internal float SuppressorConstant { get; set; }

		public uint InstalledDate { get; set; }
		public float CumulativeDataExposure { get; set; }
		public float MaxDataSeen { get; set; }
		public float TotalEluentVolumeSeen { get; set; }
		public int TotalInjections { get; set; }

		public short[] EluentTypesSeen { get { return m_EluentTypesSeen; } }

		public ISuppressorBlockWeekData[] WeeksData { get { return m_WeeksData; } }

		public AndromedaSuppressorBlockData() {
			for (int i = 0; i < WeeksData.Length; ++i) {
				WeeksData[i] = new AndromedaSuppressorBlockWeekData();
			}
		}

		public static AndromedaSuppressorBlockData FromBytes(byte[] bytes) {
			if (bytes == null) {
				throw new ArgumentNullException("bytes");
			}
			// The same full-block length is required as for the shared layout, because the week
			// pages are read up to the last page.
			if (bytes.Length < SuppressorBlockData.s_BytesPerBlock) {
				throw new InvalidOperationException("invalid bytes length");
			}
			var blockData = new AndromedaSuppressorBlockData();

			// V2 ONLY PROPERTY, SO CAN'T BE "01"
			blockData.InstalledDate = BitConverter.ToUInt32(bytes, SuppressorBlockData.s_InstalledDateIndex);

			// Page 1 starts at byte 32, one 32-byte page in. The two Andromeda floats use bytes
			// 32–39, and the shared page-1 fields follow at 40–55.
			GetAndromedaPage1Data(blockData, bytes, SuppressorBlockData.s_BytesPerPages);
			SuppressorBlockData.GetPage2EluentTypeSeenData(blockData, bytes);

			for (int pageIndex = SuppressorBlockProperties.s_WeekStartPage; pageIndex < SuppressorBlockProperties.s_TotalPages; ++pageIndex) {
				SuppressorBlockData.GetTwoWeeksData(blockData, bytes, pageIndex);
			}

			return blockData;
		}

		private static void GetAndromedaPage1Data(AndromedaSuppressorBlockData blockData, byte[] blockBytes, int index) {
			// The index moves by 4 after each float, so GetPage1Data receives 40 and not the page
			// start.
			blockData.RecommendedVoltageSetting = BitConverter.ToSingle(blockBytes, index); index += sizeof(float);
			blockData.SuppressorConstant = BitConverter.ToSingle(blockBytes, index); index += sizeof(float);

			// Andromeda's page two data matches exactly the same as Mivotor
			SuppressorBlockData.GetPage1Data(blockData, blockBytes, index);
		}

		public static byte[] ToBytes(AndromedaSuppressorBlockData data) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			// A new array starts zeroed, so any byte no helper writes stays 0, such as page 0
			// before the installed date at byte 8.
			var bytes = new byte[SuppressorBlockData.s_BytesPerBlock];
			SuppressorBlockData.GetPage0Bytes(data, bytes);
			GetAndromedaPage1Bytes(data, bytes);
			SuppressorBlockData.GetPage2Bytes(data, bytes);

			for (int pageIndex = SuppressorBlockProperties.s_WeekStartPage; pageIndex < SuppressorBlockProperties.s_TotalPages; ++pageIndex) {
				SuppressorBlockData.GetTwoWeeksBytes(data, bytes, pageIndex);
			}

			return bytes;
		}

		private static void GetAndromedaPage1Bytes(AndromedaSuppressorBlockData data, byte[] bytes) {
			// These offsets must match GetAndromedaPage1Data exactly, or a written block reads
			// back with its fields shifted.
			int index = SuppressorBlockData.s_BytesPerPages;
			Array.Copy(BitConverter.GetBytes(data.RecommendedVoltageSetting), 0, bytes, index, sizeof(float));
			index += sizeof(float);
			Array.Copy(BitConverter.GetBytes(data.SuppressorConstant), 0, bytes, index, sizeof(float));
			index += sizeof(float);

			SuppressorBlockData.GetPage1Bytes(data, bytes, index);
		}
	}
}
