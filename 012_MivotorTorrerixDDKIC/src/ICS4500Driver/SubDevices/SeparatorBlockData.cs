/*
 * Produces the user-data byte image for a separator RFID tag, which carries QAR arrays in addition
 * to the usage and pairing fields. GetDefaultData fills an existing instance from static defaults
 * and from generated QAR ranges. ToBytes writes the scalar fields, then lays the QAR retention,
 * efficiency, asymmetry and resolution values across offsets in SeparatorRfidBlockDataOffsets, and
 * writes the weekly arrays last. Setters are private, so GetDefaultData is the only way here to
 * fill an instance, and FromBytes always throws.
 */
using System;
using System.Linq;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.SubDevices
{
  internal class SeparatorBlockData
  {
    private static readonly uint s_GuardPairedWithProductId = 199999;
    private static readonly uint s_GuardPairedWithSerialNo = 1888888888;
    private static readonly ushort s_ColumnLength = 999;
    private static readonly byte s_ColumnID = 255;
    private static readonly byte s_ParticleSize = 255;
    private static readonly uint s_Capacity = 99999;
    private static readonly byte s_MaxTemperatureAllowed = 99;
    private static readonly ushort s_MaxPressureAllowed = 5000;
    private static readonly ushort s_TotalInjections = 9999;
    private static readonly uint s_VolumeOfInjections = 16000999;
    private static readonly uint s_MaxFlowRateSeen = 99999;
    private static readonly byte s_MaxTemperatureSeen = 99;
    private static readonly ushort s_MaxPressureSeen = 15000;
    private static readonly uint s_TotalEluentVolumeSeen = 1000000;
    private static readonly ushort s_QarFlowRate = 999;
    private static readonly ushort s_QarPressure = 15000;

    public uint GuardPairedWithProductId { get; private set; }
    public uint GuardPairedWithSerialNo { get; private set; }
    public ushort[] QarRetentionTime { get; private set; }
    public uint[] QarEfficiency { get; private set; }
    public ushort[] QarAsymmetry { get; private set; }
    public ushort[] QarResolution { get; private set; }
    public ushort QarPressure { get; private set; }
    public ushort QarFlowRate { get; private set; }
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
    public ushort[] WeeklyPumpPressureValues { get; private set; }
    public byte[] WeeklyPumpFlowRateValues { get; private set; }
    public uint[] WeeklyDates { get; private set; }
    public byte[] EluentTypesSeen { get; private set; }

    public static SeparatorBlockData FromBytes(byte[] bytes)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Indexes the QAR arrays directly. QarRetentionTime and QarResolution need QarValueCount
    /// entries, and QarEfficiency and QarAsymmetry need at least 11 (indices 0 to 10). A null or
    /// shorter array throws partway through, and the partly written buffer is never returned.
    /// </summary>
    public static byte[] ToBytes(SeparatorBlockData data)
    {
      var bytes = BlockDataHelper.AllocateUserData();

      // SPEC-06957
      // RFID_SEPARATOR_1
      BlockDataHelper.SetIntBytes(bytes, data.DateOfFirstInstall, SeparatorRfidBlockDataOffsets.DateOfFirstInstall);
      BlockDataHelper.SetShortBytes(bytes, data.TotalInjections, SeparatorRfidBlockDataOffsets.TotalInjections);
      BlockDataHelper.Set3Bytes(bytes, data.VolumeOfInjections, SeparatorRfidBlockDataOffsets.VolumeOfInjections);
      BlockDataHelper.SetShortBytes(bytes, data.MaxPressureSeen, SeparatorRfidBlockDataOffsets.MaxPressureSeen);
      BlockDataHelper.Set3Bytes(bytes, data.MaxFlowRateSeen, SeparatorRfidBlockDataOffsets.MaxFlowRateSeen);
      Array.Copy(BitConverter.GetBytes((short)data.MaxTemperatureSeen), 0, bytes, SeparatorRfidBlockDataOffsets.MaxTemperatureSeen, 1);
      BlockDataHelper.SetShortBytes(bytes, data.MaxPressureAllowed, SeparatorRfidBlockDataOffsets.MaxPressureAllowed);
      BlockDataHelper.SetColumnLengthAndEluentVolume(bytes, data.ColumnLength,
        data.TotalEluentVolumeSeen, SeparatorRfidBlockDataOffsets.ColumnLengthTotalEluentVolumeSeen);
      Array.Copy(data.EluentTypesSeen, 0, bytes,
        SeparatorRfidBlockDataOffsets.EluentTypesSeen, RfidBlockDataConstants.TotalEluentTypes);
      Array.Copy(BitConverter.GetBytes((short)data.ParticleSize), 0, bytes, SeparatorRfidBlockDataOffsets.ParticleSize, 1);
      Array.Copy(BitConverter.GetBytes((short)data.ColumnId), 0, bytes, SeparatorRfidBlockDataOffsets.ColumnId, 1);
      Array.Copy(BitConverter.GetBytes((short)data.MaxTemperatureAllowed), 0, bytes, SeparatorRfidBlockDataOffsets.MaxTemperatureAllowed, 1);
      BlockDataHelper.Set3Bytes(bytes, data.Capacity, SeparatorRfidBlockDataOffsets.Capacity);
      BlockDataHelper.Set3Bytes(bytes, data.GuardPairedWithProductId, SeparatorRfidBlockDataOffsets.GuardPairedWithProductId);
      BlockDataHelper.SetIntBytes(bytes, data.GuardPairedWithSerialNo, SeparatorRfidBlockDataOffsets.GuardPairedWithSerialNo);

      // RFID_SEPARATOR_2 Start
      // Retention Time
      var start = SeparatorRfidBlockDataOffsets.QarRetentionTimeBlock5;
      // Retention times go into two runs. Within a run the offset starts at the run's base and
      // steps down by 2 per value: index 0 lands at QarRetentionTimeBlock5, index 1 at
      // QarRetentionTimeBlock5 - 2, and index 2 at QarRetentionTimeBlock5 - 4.
      for (var index = 0; index < RfidQarIndex.QarRetentionBlock6; index++)
      {
        BlockDataHelper.SetShortBytes(bytes, data.QarRetentionTime[index], start - (2 * index));
      }

      start = SeparatorRfidBlockDataOffsets.QarRetentionTimeBlock6;
      // Subtracting QarRetentionBlock6 from index restarts the offset at QarRetentionTimeBlock6.
      // The first value of this run goes at that base, the next at base - 2, and so on through
      // index QarValueCount - 1.
      for (var index = RfidQarIndex.QarRetentionBlock6; index < RfidBlockDataConstants.QarValueCount; index++)
      {
        BlockDataHelper.SetShortBytes(bytes, data.QarRetentionTime[index], start - (2 * (index - RfidQarIndex.QarRetentionBlock6)));
      }

      // Efficiency
      BlockDataHelper.Set5NibblePair(bytes, data.QarEfficiency[0], data.QarEfficiency[1], SeparatorRfidBlockDataOffsets.QarEfficiencyBlock6);
      BlockDataHelper.SetQarEfficiencyPairCrossBlock(bytes, data.QarEfficiency[2], data.QarEfficiency[3],
        SeparatorRfidBlockDataOffsets.QarEfficiencyCrossBlock);
      BlockDataHelper.Set5NibblePair(bytes, data.QarEfficiency[4], data.QarEfficiency[5], SeparatorRfidBlockDataOffsets.QarEfficiencyBlock7);
      BlockDataHelper.Set5NibblePair(bytes, data.QarEfficiency[6], data.QarEfficiency[7], SeparatorRfidBlockDataOffsets.QarEfficiencyBlock7Cont);
      BlockDataHelper.Set5NibblePair(bytes, data.QarEfficiency[8], data.QarEfficiency[9], SeparatorRfidBlockDataOffsets.QarEfficiencyBlock8);
      BlockDataHelper.SetQarEfficiencyAsymmetry(bytes, data.QarEfficiency[10], data.QarAsymmetry[0], SeparatorRfidBlockDataOffsets.QarEfficiencyAsymmetry);

      // Asymmetry
      BlockDataHelper.Set3NibblePair(bytes, data.QarAsymmetry[1], data.QarAsymmetry[2], SeparatorRfidBlockDataOffsets.QarAsymmetry3);
      BlockDataHelper.Set3Nibble(bytes, data.QarAsymmetry[3], SeparatorRfidBlockDataOffsets.QarAsymmetry4);
      BlockDataHelper.Set3NibbleCrossBlock(bytes, data.QarAsymmetry[4], SeparatorRfidBlockDataOffsets.QarAsymmetryCrossBlock5);
      BlockDataHelper.Set3NibblePair(bytes, data.QarAsymmetry[5], data.QarAsymmetry[6], SeparatorRfidBlockDataOffsets.QarAsymmetry6);
      BlockDataHelper.Set3NibblePair(bytes, data.QarAsymmetry[7], data.QarAsymmetry[8], SeparatorRfidBlockDataOffsets.QarAsymmetry7);
      BlockDataHelper.Set3NibblePair(bytes, data.QarAsymmetry[9], data.QarAsymmetry[10], SeparatorRfidBlockDataOffsets.QarAsymmetry8);

      // Resolution
      start = SeparatorRfidBlockDataOffsets.QarResolution1;
      // Resolution is written in three runs, based at QarResolution1, QarResolution2 and
      // QarResolution3 and split at QarResolutionBlock9 and QarResolutionBlock10. As with
      // retention time, each run's offset drops by 2 per value from its base.
      for (var index = 0; index < RfidQarIndex.QarResolutionBlock9; index++)
      {
        BlockDataHelper.SetShortBytes(bytes, data.QarResolution[index], start - (2 * index));
      }

      start = SeparatorRfidBlockDataOffsets.QarResolution2;
      for (var index = RfidQarIndex.QarResolutionBlock9; index < RfidQarIndex.QarResolutionBlock10; index++)
      {
        BlockDataHelper.SetShortBytes(bytes, data.QarResolution[index], start - (2 * (index - RfidQarIndex.QarResolutionBlock9)));
      }

      start = SeparatorRfidBlockDataOffsets.QarResolution3;
      for (var index = RfidQarIndex.QarResolutionBlock10; index < RfidBlockDataConstants.QarValueCount; index++)
      {
        BlockDataHelper.SetShortBytes(bytes, data.QarResolution[index], start - (2 * (index - RfidQarIndex.QarResolutionBlock10)));
      }

      // Pressure and flow rate are the last parts of the QAR area and are written after all four
      // arrays, each at its own fixed offset.
      BlockDataHelper.SetShortBytes(bytes, data.QarPressure, SeparatorRfidBlockDataOffsets.QarPressure);
      BlockDataHelper.SetShortBytes(bytes, data.QarFlowRate, SeparatorRfidBlockDataOffsets.QarFlowRate);
      // RFID_SEPARATOR_2 End

      BlockDataHelper.SetWeeklyPressureAndFlowRate(bytes, data.WeeklyDates, data.WeeklyPumpPressureValues,
        data.WeeklyPumpFlowRateValues, SeparatorRfidBlockDataOffsets.WeeklyPressure);

      return bytes;
    }

    /// <summary>
    /// Overwrites every property of an existing instance. Each QAR array is QarValueCount
    /// consecutive values ending one below a ceiling, since Enumerable.Range(C - N, N) yields C - N
    /// through C - 1. If N were 11, resolution would get 9989 through 9999 (0x2710 is 10000) and
    /// retention time 9988 through 9998.
    /// </summary>
    public static void GetDefaultData(SeparatorBlockData data)
    {
      data.ColumnLength = s_ColumnLength;
      data.ColumnId = s_ColumnID;
      data.ParticleSize = s_ParticleSize;
      data.Capacity = s_Capacity;
      data.MaxTemperatureAllowed = s_MaxTemperatureAllowed;
      data.MaxPressureAllowed = s_MaxPressureAllowed;
      // The generated values are non-negative and below 0xFFF, so the ushort cast leaves them
      // unchanged, provided QarValueCount is at most 0xFFF.
      data.QarAsymmetry = Enumerable.Range(0xFFF - RfidBlockDataConstants.QarValueCount, RfidBlockDataConstants.QarValueCount).Select(item => (ushort)item).ToArray();
      // The largest value generated is 0xFFFFE (1048574), so every default efficiency value fits
      // in five hex digits.
      data.QarEfficiency = Enumerable.Range(0xFFFFF - RfidBlockDataConstants.QarValueCount, RfidBlockDataConstants.QarValueCount).Select(item => (uint)item).ToArray();
      data.QarFlowRate = s_QarFlowRate;
      data.QarPressure = s_QarPressure;
      data.QarResolution = Enumerable.Range(0x2710 - RfidBlockDataConstants.QarValueCount, RfidBlockDataConstants.QarValueCount).Select(item => (ushort)item).ToArray();
      data.QarRetentionTime = Enumerable.Range(0x270F - RfidBlockDataConstants.QarValueCount, RfidBlockDataConstants.QarValueCount).Select(item => (ushort)item).ToArray();
      // Unlike the guard and trap types, this type reads the install date from BlockDataHelper on
      // each call instead of using a value captured at type initialisation.
      data.DateOfFirstInstall = BlockDataHelper.DateOfFirstInstall;
      data.TotalInjections = s_TotalInjections;
      data.VolumeOfInjections = s_VolumeOfInjections;
      data.MaxFlowRateSeen = s_MaxFlowRateSeen;
      data.MaxTemperatureSeen = s_MaxTemperatureSeen;
      data.MaxPressureSeen = s_MaxPressureSeen;
      data.GuardPairedWithProductId = s_GuardPairedWithProductId;
      data.GuardPairedWithSerialNo = s_GuardPairedWithSerialNo;
      data.TotalEluentVolumeSeen = s_TotalEluentVolumeSeen;
      data.EluentTypesSeen = BlockDataHelper.DefaultEluentType;
      // WeeklyDates is produced by a call each time, while the other two weekly arrays and
      // EluentTypesSeen are assigned straight from BlockDataHelper members.
      data.WeeklyDates = BlockDataHelper.DefaultWeeklyDates();
      data.WeeklyPumpPressureValues = BlockDataHelper.WeeklyBackgroundPressure;
      data.WeeklyPumpFlowRateValues = BlockDataHelper.WeeklyFlowRate;
    }
  }
}
