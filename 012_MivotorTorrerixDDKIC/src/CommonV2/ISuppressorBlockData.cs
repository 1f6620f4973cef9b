namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// This interface handles storing and manipulating suppressor block data on the driver side.
    /// </summary>
    /// <remarks>
    /// There is a (many) to one relationship between ISuppressorBlockData and Two IDetectors.
    /// </remarks>
    public interface ISuppressorBlockData
    {
        /// <summary>
        /// The per-week history is kept in WeeksData, each entry serialized on its own through
        /// ToBytes and FromBytes.
        /// </summary>
        uint InstalledDate { get; set; }
        float CumulativeDataExposure { get; set; }
        float MaxDataSeen { get; set; }
        float TotalEluentVolumeSeen { get; set; }
        int TotalInjections { get; set; }
        short[] EluentTypesSeen { get; }
        ISuppressorBlockWeekData[] WeeksData { get; }
    }

    public interface ISuppressorBlockWeekData
    {
        uint Date { get; set; }
        float BackgroundConductivity { get; set; }
        float AverageCurrent { get; set; }
        float AverageVoltage { get; set; }
        byte[] ToBytes();
        /// <summary>
        /// Returns a new instance built from weekBytes, which should hold exactly what ToBytes
        /// produced.
        /// </summary>
        ISuppressorBlockWeekData FromBytes(byte[] weekBytes);
    }
}
