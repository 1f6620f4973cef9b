/*
 * Builds the user-data byte image for a concentrator RFID tag from a set of properties.
 * GetDefaultData fills an existing instance from the static defaults and BlockDataHelper values.
 * ToBytes then writes each property into a buffer from BlockDataHelper.AllocateUserData, at its
 * offset in ConcentratorRfidBlockDataOffsets. Every setter is private, so these static methods are
 * the only code that can give an instance values, and a new instance holds zeros and null arrays
 * until GetDefaultData runs. FromBytes always throws, so the type only builds images and never
 * reads them back.
 */
using System;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.SubDevices
{
  internal class ConcentratorBlockData
  {
    /// <summary>
    /// These read-only defaults are shared by every instance and only reach an instance when
    /// GetDefaultData copies them in.
    /// </summary>
    private static readonly uint s_Capacity = 99999;
    private static readonly ushort s_MaxPressureAllowed = 15000;
    private static readonly ushort s_TypicalBackpressure = 999;
    private static readonly byte s_MaxTemperatureAllowed = 99;
    private static readonly byte s_MaxTemperatureSeen = 99;
    private static readonly ushort s_SamplesConcentrated = 9999;
    private static readonly uint s_VolumeOfConcentrations = 999999;
    private static readonly uint s_SeparatorPairedWithProductId = 999999;
    private static readonly uint s_SeparatorPairedWithSerialNo = 1666666666;
    private static readonly uint s_GuardPairedWithProductId = 999998;
    private static readonly uint s_GuardPairedWithSerialNo = 1888888888;

    public uint DateOfFirstInstall { get; private set; }
    public uint Capacity { get; private set; }
    public ushort MaxPressureAllowed { get; private set; }
    public ushort MaxTemperatureAllowed { get; private set; }
    public byte MaxTemperatureSeen { get; private set; }
    public ushort TypicalBackpressure { get; private set; }
    public ushort SamplesConcentrated { get; private set; }
    public uint VolumeOfConcentrations { get; private set; }
    public uint SeparatorPairedWithProductId { get; private set; }
    public uint SeparatorPairedWithSerialNo { get; private set; }
    public uint GuardPairedWithProductId { get; private set; }
    public uint GuardPairedWithSerialNo { get; private set; }
    public ushort[] WeeklyPumpPressureValues { get; private set; }
    public byte[] WeeklyPumpFlowRateValues { get; private set; }
    public uint[] WeeklyDates { get; private set; }
    public byte[] EluentTypesSeen { get; private set; }

    /// <summary>
    /// Always throws NotSupportedException, so no caller can turn tag bytes back into this type.
    /// </summary>
    public static ConcentratorBlockData FromBytes(byte[] bytes)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// EluentTypesSeen must be non-null and hold at least TotalEluentTypes bytes, because
    /// Array.Copy throws ArgumentNullException on a null source and ArgumentException on a short
    /// one. On a fresh instance, run GetDefaultData first.
    /// </summary>
    public static byte[] ToBytes(ConcentratorBlockData data)
    {
      var bytes = BlockDataHelper.AllocateUserData();

      // SPEC-06957
      // RFID_CONCENTRATOR
      BlockDataHelper.SetIntBytes(bytes, data.DateOfFirstInstall, ConcentratorRfidBlockDataOffsets.DateOfFirstInstall);
      BlockDataHelper.Set3Bytes(bytes, data.Capacity, ConcentratorRfidBlockDataOffsets.Capacity);
      BlockDataHelper.SetShortBytes(bytes, data.MaxPressureAllowed, ConcentratorRfidBlockDataOffsets.MaxPressureAllowed);
      BlockDataHelper.SetShortBytes(bytes, data.TypicalBackpressure, ConcentratorRfidBlockDataOffsets.TypicalBackpressure);
      BlockDataHelper.SetShortBytes(bytes, data.SamplesConcentrated, ConcentratorRfidBlockDataOffsets.SamplesConcentrated);
      BlockDataHelper.Set3Bytes(bytes, data.VolumeOfConcentrations, ConcentratorRfidBlockDataOffsets.VolumeOfConcentrations);
      BlockDataHelper.Set3Bytes(bytes, data.GuardPairedWithProductId, ConcentratorRfidBlockDataOffsets.GuardPairedWithProductId);
      BlockDataHelper.SetIntBytes(bytes, data.GuardPairedWithSerialNo, ConcentratorRfidBlockDataOffsets.GuardPairedWithSerialNo);
      BlockDataHelper.Set3Bytes(bytes, data.SeparatorPairedWithProductId, ConcentratorRfidBlockDataOffsets.SeparatorPairedWithProductId);
      BlockDataHelper.SetIntBytes(bytes, data.SeparatorPairedWithSerialNo, ConcentratorRfidBlockDataOffsets.SeparatorPairedWithSerialNo);
      Array.Copy(data.EluentTypesSeen, 0, bytes,
        ConcentratorRfidBlockDataOffsets.EluentTypesSeen, RfidBlockDataConstants.TotalEluentTypes);
      // GetBytes on the ushort gives two bytes, and only the first is copied. When
      // BitConverter.IsLittleEndian is true that byte is the low one, so 99 is stored as 0x63, and
      // only values from 0 to 255 come through intact.
      Array.Copy(BitConverter.GetBytes(data.MaxTemperatureAllowed), 0, bytes, ConcentratorRfidBlockDataOffsets.MaxTemperatureAllowed, 1);
      // Widening the byte to short does not change its value. On a little-endian machine the first
      // of the two resulting bytes is the byte itself, so 99 gives 0x63, 0x00 and 0x63 is stored.
      Array.Copy(BitConverter.GetBytes((short)data.MaxTemperatureSeen), 0, bytes, ConcentratorRfidBlockDataOffsets.MaxTemperatureSeen, 1);

      // The three weekly arrays are passed together with one start offset, so BlockDataHelper
      // decides how they are laid out relative to each other.
      BlockDataHelper.SetWeeklyPressureAndFlowRate(bytes, data.WeeklyDates, data.WeeklyPumpPressureValues,
        data.WeeklyPumpFlowRateValues, ConcentratorRfidBlockDataOffsets.WeeklyPressure);

      return bytes;
    }

    /// <summary>
    /// Overwrites every property of an existing instance, arrays included. DateOfFirstInstall is
    /// read from BlockDataHelper on each call. WeeklyDates is produced by a method call each time,
    /// while the other arrays are assigned straight from BlockDataHelper members.
    /// </summary>
    public static void GetDefaultData(ConcentratorBlockData data)
    {
      data.Capacity = s_Capacity;
      data.MaxPressureAllowed = s_MaxPressureAllowed;
      data.TypicalBackpressure = s_TypicalBackpressure;
      data.DateOfFirstInstall = BlockDataHelper.DateOfFirstInstall;
      data.SamplesConcentrated = s_SamplesConcentrated;
      data.VolumeOfConcentrations = s_VolumeOfConcentrations;
      data.SeparatorPairedWithProductId = s_SeparatorPairedWithProductId;
      data.SeparatorPairedWithSerialNo = s_SeparatorPairedWithSerialNo;
      data.GuardPairedWithProductId = s_GuardPairedWithProductId;
      data.GuardPairedWithSerialNo = s_GuardPairedWithSerialNo;
      data.EluentTypesSeen = BlockDataHelper.DefaultEluentType;
      data.MaxTemperatureAllowed = s_MaxTemperatureAllowed;
      data.MaxTemperatureSeen = s_MaxTemperatureSeen;
      data.WeeklyDates = BlockDataHelper.DefaultWeeklyDates();
      data.WeeklyPumpPressureValues = BlockDataHelper.WeeklyBackgroundPressure;
      data.WeeklyPumpFlowRateValues = BlockDataHelper.WeeklyFlowRate;
    }
  }
}
