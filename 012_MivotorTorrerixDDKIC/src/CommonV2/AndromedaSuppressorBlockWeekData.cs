/*
 * Reads and writes one 12-byte Andromeda week entry: a 4-byte date, a 4-byte background
 * conductivity float, then average current and average voltage as 16-bit values scaled by
 * s_WeekDataFactor. The order of the last two is the reverse of the base class, and no other field
 * handling differs.
 */
using System;
using System.Text;

using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;

namespace Mivotor.Torrerix.DDK.IC.CommonV2 {
	/// <summary>
	/// Andromeda's voltage/current are swapped (voltage second).
	/// </summary>
	internal class AndromedaSuppressorBlockWeekData : SuppressorBlockWeekData {
		public override ISuppressorBlockWeekData FromBytes(byte[] weekBytes) {
			int index = 0;

			Date = BitConverter.ToUInt32(weekBytes, index);
			index += 4;

			BackgroundConductivity = BitConverter.ToSingle(weekBytes, index);
			index += 4;

			// Dividing by the factor of 10 restores one decimal: a stored 123 becomes 12.3 mA.
			AverageCurrent = BitConverter.ToUInt16(weekBytes, index) / s_WeekDataFactor; // MUST come in this order; current first
			index += 2;

			AverageVoltage = BitConverter.ToUInt16(weekBytes, index) / s_WeekDataFactor;

			return this;
		}

		public override byte[] ToBytes() {
			var bytes = new byte[SuppressorBlockData.s_BytesPerWeek];
			int index = 0;

			Array.Copy(BitConverter.GetBytes(Date), 0, bytes, index, sizeof(uint));
			index += sizeof(uint);

			Array.Copy(BitConverter.GetBytes(BackgroundConductivity), 0, bytes, index, sizeof(float));
			index += sizeof(float);

			// MUST come in this order; current first
			Array.Copy(BitConverter.GetBytes((short)(AverageCurrent * s_WeekDataFactor)), 0, bytes, index, sizeof(short));
			index += sizeof(short);

			// Multiplying by 10 reverses the read scaling, so 4.5 is written as 45 at bytes 10–11.
			Array.Copy(BitConverter.GetBytes((short)(AverageVoltage * s_WeekDataFactor)), 0, bytes, index, sizeof(short));

			return bytes;
		}
	}
}
