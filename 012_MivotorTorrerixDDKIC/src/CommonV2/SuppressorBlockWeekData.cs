/*
 * Holds one week of suppressor statistics and converts it to and from 12 bytes: a date, a
 * background conductivity float, then average voltage and average current as 16-bit values scaled
 * by 10. FromBytes and ToBytes are virtual so that the Andromeda subclass can swap the last two
 * fields. GetDefaultWeekData fills any week object with preset values and a date counted back from
 * a given time.
 */
using System;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;

namespace Mivotor.Torrerix.DDK.IC.CommonV2 {
	/// <summary>
	/// Order of voltage/current values in week data is reversed for Mivotor (V/C, versus C/V on Andromeda).
	/// </summary>
	internal class SuppressorBlockWeekData : ISuppressorBlockWeekData {
		/// <summary>
		/// Voltage and current are stored as whole tenths: 3.0 is stored as 30, and a stored 30
		/// reads back as 3.0.
		/// </summary>
		internal static readonly float s_WeekDataFactor = 10.0f;

		// Valid ranges - Chain/Baseline, dCD=[1,15], AverageCurrent=[2,300], AverageVoltage=[3,4100]
		private static readonly float s_DefaultBackgroundConductivity = 1.0f;
		private static readonly float s_DefaultAverageCurrent = 2.0f;
		private static readonly float s_DefaultAverageVoltage = 3.0f;
		

		public uint Date { get; set; }
		public float BackgroundConductivity { get; set; }
		public float AverageCurrent { get; set; }
		public float AverageVoltage { get; set; }

		/// <summary>
		/// The week object is filled in place through the interface.
		/// </summary>
		public static SuppressorBlockWeekData GetDefaultWeekData(ISuppressorBlockWeekData data, int index, uint nowDate) {
			data.AverageCurrent = s_DefaultAverageCurrent;
			data.AverageVoltage = s_DefaultAverageVoltage;
			data.BackgroundConductivity = s_DefaultBackgroundConductivity;
			// Example: with index equal to s_TotalWeeks − 1, the date is nowDate − 10080, one week
			// before now.
			data.Date = nowDate - ((uint)SuppressorBlockProperties.s_TotalWeeks - (uint)index) * SuppressorBlockData.s_OneWeekOffset;
			return null;
		}

		public virtual ISuppressorBlockWeekData FromBytes(byte[] weekBytes) {
			if (weekBytes == null) {
				throw new ArgumentNullException("weekBytes");
			}
			// At least 12 bytes are required; any bytes past the first 12 are ignored.
			if (weekBytes.Length < SuppressorBlockData.s_BytesPerWeek) {
				throw new InvalidOperationException("invalid weekBytes length");
			}
			int index = 0;

			Date = BitConverter.ToUInt32(weekBytes, index);
			index += sizeof(uint);

			BackgroundConductivity = BitConverter.ToSingle(weekBytes, index);
			index += sizeof(float);

			// The stored value is read unsigned, so the result lies between 0 and 6553.5.
			AverageVoltage = BitConverter.ToUInt16(weekBytes, index) / s_WeekDataFactor; // MUST come in this order; voltage first
			index += sizeof(short);

			AverageCurrent = BitConverter.ToUInt16(weekBytes, index) / s_WeekDataFactor;

			return this;
		}

		public virtual byte[] ToBytes() {
			var bytes = new byte[SuppressorBlockData.s_BytesPerWeek];
			int index = 0;

			Array.Copy(BitConverter.GetBytes(Date), 0, bytes, index, sizeof(uint));
			index += sizeof(uint);

			Array.Copy(BitConverter.GetBytes(BackgroundConductivity), 0, bytes, index, sizeof(float));
			index += sizeof(float);

			// MUST come in this order; voltage first
			Array.Copy(BitConverter.GetBytes((short)(AverageVoltage * s_WeekDataFactor)), 0, bytes, index, sizeof(short));
			// The voltage is written at bytes 8–9 and the current at bytes 10–11, matching the
			// order FromBytes expects.
			index += sizeof(short);

			Array.Copy(BitConverter.GetBytes((short)(AverageCurrent * s_WeekDataFactor)), 0, bytes, index, sizeof(short));

			return bytes;
		}
	}
}
