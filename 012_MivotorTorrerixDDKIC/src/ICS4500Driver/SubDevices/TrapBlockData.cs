/*
 * Produces the user-data byte image for a trap RFID tag. Unlike the other block types, most
 * scalars here are written with Array.Copy over BitConverter output, so their byte order follows
 * the machine's endianness. The pairing fields and weekly arrays go through BlockDataHelper.
 * GetDefaultData must fill an instance before ToBytes, because setters are private and the arrays
 * start null; FromBytes always throws.
 */
using System;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.SubDevices
{
  internal class TrapBlockData
  {
    private static readonly uint s_Capacity = 99999;
    private static readonly ushort s_MaxPressureAllowed = 15000;
    private static readonly ushort s_TypicalBackpressure = 999;
    /// <summary>
    /// Evaluated once at type initialisation, so every instance defaulted in the same process gets
    /// the same install value.
    /// </summary>
    private static readonly uint s_DateOfFirstInstall = DateTimeHelper.GetFirmwareDateTimeNowOffsetMinutes;
    private static readonly uint s_MaxFlowRateSeen = 99999;
    private static readonly uint s_SeparatorPairedWithProductId = 555555;
    private static readonly uint s_SeparatorPairedWithSerialNo = 1666666666;
    private static readonly uint s_GuardPairedWithProductId = 777777;
    private static readonly uint s_GuardPairedWithSerialNo = 18888888;
    private static readonly uint s_TotalEluentVolumeSeen = 1000000;

    public uint Capacity { get; private set; }
    public ushort MaxPressureAllowed { get; private set; }
    public ushort TypicalBackpressure { get; private set; }
    public uint DateOfFirstInstall { get; private set; }
    public uint SeparatorPairedWithProductId { get; private set; }
    public uint SeparatorPairedWithSerialNo { get; private set; }
    public uint GuardPairedWithProductId { get; private set; }
    public uint GuardPairedWithSerialNo { get; private set; }
    public uint TotalEluentVolumeSeen { get; private set; }
    public uint MaxFlowRateSeen { get; private set; }
    public ushort[] WeeklyPumpPressureValues { get; private set; }
    public byte[] WeeklyPumpFlowRateValues { get; private set; }
    public uint[] WeeklyDates { get; private set; }
    public byte[] EluentTypesSeen { get; private set; }

    public static TrapBlockData FromBytes(byte[] bytes)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// EluentTypesSeen must be non-null and at least TotalEluentTypes long, or Array.Copy throws.
    /// </summary>
    public static byte[] ToBytes(TrapBlockData data)
    {
      var bytes = BlockDataHelper.AllocateUserData();
      // SPEC-06957
      // RFID_TRAP
      Array.Copy(BitConverter.GetBytes(data.DateOfFirstInstall), 0, bytes, TrapRfidBlockDataOffsets.DateOfFirstInstall, sizeof(uint));
      Array.Copy(BitConverter.GetBytes(data.Capacity), 0, bytes, TrapRfidBlockDataOffsets.Capacity, sizeof(uint));
      Array.Copy(BitConverter.GetBytes(data.MaxPressureAllowed), 0, bytes, TrapRfidBlockDataOffsets.MaxPressureAllowed, sizeof(short));
      Array.Copy(BitConverter.GetBytes(data.TypicalBackpressure), 0, bytes, TrapRfidBlockDataOffsets.TypicalBackpressure, sizeof(short));
      // Shifts the volume up one nibble and keeps three bytes. For example, 1000000 is 0x0F4240,
      // which shifts to 0xF42400; its little-endian bytes 00 24 F4 are stored and the top byte is
      // dropped. Only values below 0x100000 (1048576) keep every bit, and the low nibble of the
      // field is always zero.
      Array.Copy(BitConverter.GetBytes(data.TotalEluentVolumeSeen << 4), 0, bytes, TrapRfidBlockDataOffsets.TotalEluentVolumeSeen, 4 - 1);
      Array.Copy(BitConverter.GetBytes(data.MaxFlowRateSeen), 0, bytes, TrapRfidBlockDataOffsets.MaxFlowRateSeen, sizeof(uint));
      Array.Copy(data.EluentTypesSeen, 0, bytes,
        TrapRfidBlockDataOffsets.EluentTypesSeen, RfidBlockDataConstants.TotalEluentTypes);
      // The pairing fields use the same BlockDataHelper setters as the other block types rather
      // than direct BitConverter copies.
      BlockDataHelper.Set3Bytes(bytes, data.GuardPairedWithProductId, TrapRfidBlockDataOffsets.GuardPairedWithProductId);
      BlockDataHelper.SetIntBytes(bytes, data.GuardPairedWithSerialNo, TrapRfidBlockDataOffsets.GuardPairedWithSerialNo);
      BlockDataHelper.Set3Bytes(bytes, data.SeparatorPairedWithProductId, TrapRfidBlockDataOffsets.SeparatorPairedWithProductId);
      BlockDataHelper.SetIntBytes(bytes, data.SeparatorPairedWithSerialNo, TrapRfidBlockDataOffsets.SeparatorPairedWithSerialNo);

      BlockDataHelper.SetWeeklyPressureAndFlowRate(bytes, data.WeeklyDates, data.WeeklyPumpPressureValues,
        data.WeeklyPumpFlowRateValues, TrapRfidBlockDataOffsets.WeeklyPressure);

      return bytes;
    }

    /// <summary>
    /// Overwrites every property of an existing instance. The install date is the type-wide value
    /// captured at initialisation, and WeeklyDates is recomputed on each call.
    /// </summary>
    public static void GetDefaultData(TrapBlockData data)
    {
      data.Capacity = s_Capacity;
      data.MaxPressureAllowed = s_MaxPressureAllowed;
      data.TypicalBackpressure = s_TypicalBackpressure;
      data.DateOfFirstInstall = s_DateOfFirstInstall;
      data.MaxFlowRateSeen = s_MaxFlowRateSeen;
      data.SeparatorPairedWithProductId = s_SeparatorPairedWithProductId;
      data.SeparatorPairedWithSerialNo = s_SeparatorPairedWithSerialNo;
      data.GuardPairedWithProductId = s_GuardPairedWithProductId;
      data.GuardPairedWithSerialNo = s_GuardPairedWithSerialNo;
      data.TotalEluentVolumeSeen = s_TotalEluentVolumeSeen;
      data.EluentTypesSeen = BlockDataHelper.DefaultEluentType;
      data.WeeklyDates = BlockDataHelper.DefaultWeeklyDates();
      data.WeeklyPumpPressureValues = BlockDataHelper.WeeklyBackgroundPressure;
      data.WeeklyPumpFlowRateValues = BlockDataHelper.WeeklyFlowRate;
    }
  }
}
