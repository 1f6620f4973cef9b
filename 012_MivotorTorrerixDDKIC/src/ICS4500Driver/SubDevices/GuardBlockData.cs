/*
 * Produces the user-data byte image for a guard RFID tag. GetDefaultData loads an existing
 * instance with the static defaults. ToBytes writes each property at its GuardRfidBlockDataOffsets
 * position in a buffer from BlockDataHelper.AllocateUserData, mixing helper setters with
 * single-byte copies. Setters are private, so values come in only through GetDefaultData, and
 * FromBytes always throws, which makes the type write-only.
 */
using System;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.SubDevices
{
  internal class GuardBlockData
  {
    private static readonly uint s_SeparatorPairedWithProductId = 333333;
    private static readonly uint s_SeparatorPairedWithSerialNo = 1444444444;
    private static readonly ushort s_ColumnLength = 999;
    /// <summary>
    /// 255 is the largest byte value. ColumnId and ParticleSize are each written as a single byte
    /// in ToBytes, so this default passes through the one-byte copy unchanged.
    /// </summary>
    private static readonly byte s_ColumnID = 255;
    private static readonly byte s_ParticleSize = 255;
    private static readonly uint s_Capacity = 99999;
    private static readonly byte s_MaxTemperatureAllowed = 99;
    private static readonly ushort s_MaxPressureAllowed = 15000;
    /// <summary>
    /// A static readonly field is evaluated once, when the type is initialised. Every later
    /// GetDefaultData call in the same process therefore gets this same install value, not a fresh
    /// one.
    /// </summary>
    private static readonly uint s_DateOfFirstInstall = DateTimeHelper.GetFirmwareDateTimeNowOffsetMinutes;
    private static readonly ushort s_TotalInjections = 9999;
    private static readonly uint s_VolumeOfInjections = 16000999;
    private static readonly uint s_MaxFlowRateSeen = 99999;
    private static readonly byte s_MaxTemperatureSeen = 99;
    private static readonly ushort s_MaxPressureSeen = 15000;
    private static readonly uint s_TotalEluentVolumeSeen = 1000000;
    private static readonly ushort s_TypicalBackpressure = 999;

    public uint DateOfFirstInstall { get; private set; }
    public uint TotalEluentVolumeSeen { get; private set; }
    public ushort TotalInjections { get; private set; }
    public uint Capacity { get; private set; }
    public ushort MaxPressureAllowed { get; private set; }
    public ushort ColumnLength { get; private set; }
    public byte ColumnId { get; private set; }
    public byte ParticleSize { get; private set; }
    public byte MaxTemperatureAllowed { get; private set; }
    public uint VolumeOfInjections { get; private set; }
    public uint MaxFlowRateSeen { get; private set; }
    public byte MaxTemperatureSeen { get; private set; }
    public ushort MaxPressureSeen { get; private set; }
    public uint SeparatorPairedWithProductId { get; private set; }
    public uint SeparatorPairedWithSerialNo { get; private set; }
    public ushort TypicalBackpressure { get; private set; }
    public ushort[] WeeklyPumpPressureValues { get; private set; }
    public byte[] WeeklyPumpFlowRateValues { get; private set; }
    public uint[] WeeklyDates { get; private set; }
    public byte[] EluentTypesSeen { get; private set; }

    public static GuardBlockData FromBytes(byte[] bytes)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// EluentTypesSeen must be non-null and at least TotalEluentTypes long, or Array.Copy throws.
    /// Run GetDefaultData first on a new instance.
    /// </summary>
    public static byte[] ToBytes(GuardBlockData data)
    {
      var bytes = BlockDataHelper.AllocateUserData();

      // SPEC-06957
      // RFID_GUARD_1
      BlockDataHelper.SetIntBytes(bytes, data.DateOfFirstInstall, GuardRfidBlockDataOffsets.DateOfFirstInstall);
      BlockDataHelper.SetShortBytes(bytes, data.TotalInjections, GuardRfidBlockDataOffsets.TotalInjections);
      BlockDataHelper.Set3Bytes(bytes, data.VolumeOfInjections, GuardRfidBlockDataOffsets.VolumeOfInjections);
      BlockDataHelper.SetShortBytes(bytes, data.MaxPressureSeen, GuardRfidBlockDataOffsets.MaxPressureSeen);
      BlockDataHelper.Set3Bytes(bytes, data.MaxFlowRateSeen, GuardRfidBlockDataOffsets.MaxFlowRateSeen);
      // The byte is widened to short and only the first of the two bytes is copied. On a
      // little-endian machine that first byte is the value itself, so 99 is stored as 0x63.
      Array.Copy(BitConverter.GetBytes((short)data.MaxTemperatureSeen), 0, bytes, GuardRfidBlockDataOffsets.MaxTemperatureSeen, 1);
      BlockDataHelper.SetShortBytes(bytes, data.MaxPressureAllowed, GuardRfidBlockDataOffsets.MaxPressureAllowed);
      // ColumnLength and TotalEluentVolumeSeen share one offset and one helper call. Their packing
      // is therefore decided in BlockDataHelper, and moving either value has to be done there.
      BlockDataHelper.SetColumnLengthAndEluentVolume(bytes, data.ColumnLength,
        data.TotalEluentVolumeSeen, GuardRfidBlockDataOffsets.ColumnLengthTotalEluentVolumeSeen);
      Array.Copy(data.EluentTypesSeen, 0, bytes,
        GuardRfidBlockDataOffsets.EluentTypesSeen, RfidBlockDataConstants.TotalEluentTypes);
      // Follows the same one-byte pattern as MaxTemperatureSeen: each byte property is widened and
      // only its first byte (the low byte on little-endian) reaches the buffer, so 255 is written
      // as 0xFF.
      Array.Copy(BitConverter.GetBytes((short)data.ParticleSize), 0, bytes, GuardRfidBlockDataOffsets.ParticleSize, 1);
      Array.Copy(BitConverter.GetBytes((short)data.ColumnId), 0, bytes, GuardRfidBlockDataOffsets.ColumnId, 1);
      Array.Copy(BitConverter.GetBytes((short)data.MaxTemperatureAllowed), 0, bytes, GuardRfidBlockDataOffsets.MaxTemperatureAllowed, 1);

      BlockDataHelper.Set3Bytes(bytes, data.Capacity, GuardRfidBlockDataOffsets.Capacity);
      BlockDataHelper.Set3Bytes(bytes, data.SeparatorPairedWithProductId, GuardRfidBlockDataOffsets.SeparatorPairedWithProductId);
      BlockDataHelper.SetIntBytes(bytes, data.SeparatorPairedWithSerialNo, GuardRfidBlockDataOffsets.SeparatorPairedWithSerialNo);
      BlockDataHelper.SetShortBytes(bytes, data.TypicalBackpressure, GuardRfidBlockDataOffsets.TypicalBackpressure);

      BlockDataHelper.SetWeeklyPressureAndFlowRate(bytes, data.WeeklyDates, data.WeeklyPumpPressureValues,
        data.WeeklyPumpFlowRateValues, GuardRfidBlockDataOffsets.WeeklyPressure);

      return bytes;
    }

    /// <summary>
    /// Overwrites every property of an existing instance, including its four arrays.
    /// DateOfFirstInstall takes the type-wide value captured at initialisation, while WeeklyDates
    /// is computed afresh by each call.
    /// </summary>
    public static void GetDefaultData(GuardBlockData data)
    {
      data.ColumnLength = s_ColumnLength;
      data.ColumnId = s_ColumnID;
      data.ParticleSize = s_ParticleSize;
      data.Capacity = s_Capacity;
      data.MaxTemperatureAllowed = s_MaxTemperatureAllowed;
      data.MaxPressureAllowed = s_MaxPressureAllowed;
      data.DateOfFirstInstall = s_DateOfFirstInstall;
      data.TotalInjections = s_TotalInjections;
      data.VolumeOfInjections = s_VolumeOfInjections;
      data.MaxFlowRateSeen = s_MaxFlowRateSeen;
      data.MaxTemperatureSeen = s_MaxTemperatureSeen;
      data.MaxPressureSeen = s_MaxPressureSeen;
      data.SeparatorPairedWithProductId = s_SeparatorPairedWithProductId;
      data.SeparatorPairedWithSerialNo = s_SeparatorPairedWithSerialNo;
      data.TotalEluentVolumeSeen = s_TotalEluentVolumeSeen;
      data.EluentTypesSeen = BlockDataHelper.DefaultEluentType;
      data.TypicalBackpressure = s_TypicalBackpressure;
      data.WeeklyDates = BlockDataHelper.DefaultWeeklyDates();
      data.WeeklyPumpPressureValues = BlockDataHelper.WeeklyBackgroundPressure;
      data.WeeklyPumpFlowRateValues = BlockDataHelper.WeeklyFlowRate;
    }
  }
}
