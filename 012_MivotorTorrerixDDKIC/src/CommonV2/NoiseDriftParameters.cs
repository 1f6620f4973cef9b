/*
 * Maps a ConfigNode to the limits and default values used for drift and noise. The constructor
 * copies one family of constants (CD, QD or ED) into the eight properties, grouping the Main and
 * Total nodes of each detector together. The properties keep public setters, so callers can
 * override individual values after construction.
 */
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    public class NoiseDriftParameters
    {
        public double DriftMin { get; set; }
        public double DriftMax { get; set; }
        public int DriftDigits { get; set; }
        public double DefaultDriftLimit { get; set; }

        public double NoiseMin { get; set; }
        public double NoiseMax { get; set; }
        public int NoiseDigits { get; set; }
        public double DefaultNoiseLimit { get; set; }

        /// <summary>
        /// A ConfigNode that matches no case leaves every property at its default of zero, so
        /// DriftMin, DriftMax and both limits read as 0 and both digit counts as 0.
        /// </summary>
        public NoiseDriftParameters(ConfigNode configNode)
        {
            switch (configNode)
            {
                // Both CD1 and CD2, in Main and Total form, share one set of CD constants, so the
                // two detectors cannot be given different limits here.
                case ConfigNode.CD1Main:
                case ConfigNode.CD1Total:
                case ConfigNode.CD2Main:
                case ConfigNode.CD2Total:
                    DriftMin = CDConstants.CDDriftMin;
                    DriftMax = CDConstants.CDDriftMax;
                    DefaultDriftLimit = CDConstants.CDDefaultDriftLimit;
                    DriftDigits = CDConstants.CDDriftDigits;

                    NoiseMin = CDConstants.CDNoiseMin;
                    NoiseMax = CDConstants.CDNoiseMax;
                    DefaultNoiseLimit = CDConstants.CDDefaultNoiseLimit;
                    NoiseDigits = CDConstants.CDNoiseDigits;
                    break;

                case ConfigNode.QD1Main:
                case ConfigNode.QD1Total:
                    DriftMin = QDConstants.QDDriftMin;
                    DriftMax = QDConstants.QDDriftMax;
                    DefaultDriftLimit = QDConstants.QDDefaultDriftLimit;
                    DriftDigits = QDConstants.QDDriftDigits;

                    NoiseMin = QDConstants.QDNoiseMin;
                    NoiseMax = QDConstants.QDNoiseMax;
                    DefaultNoiseLimit = QDConstants.QDDefaultNoiseLimit;
                    NoiseDigits = QDConstants.QDNoiseDigits;
                    break;

                // The DCAmp and IntAmp variants of ED1 and ED2 all receive the same ED constants;
                // the amplifier mode has no effect on these values.
                case ConfigNode.ED1DCAmpMain:
                case ConfigNode.ED1DCAmpTotal:
                case ConfigNode.ED1IntAmpMain:
                case ConfigNode.ED1IntAmpTotal:
                case ConfigNode.ED2DCAmpMain:
                case ConfigNode.ED2DCAmpTotal:
                case ConfigNode.ED2IntAmpMain:
                case ConfigNode.ED2IntAmpTotal:
                    DriftMin = EDConstants.EDDriftMin;
                    DriftMax = EDConstants.EDDriftMax;
                    DefaultDriftLimit = EDConstants.EDDefaultDriftLimit;
                    DriftDigits = EDConstants.EDDriftDigits;

                    NoiseMin = EDConstants.EDNoiseMin;
                    NoiseMax = EDConstants.EDNoiseMax;
                    DefaultNoiseLimit = EDConstants.EDDefaultNoiseLimit;
                    NoiseDigits = EDConstants.EDNoiseDigits;
                    break;
            }
        }
    }
}
