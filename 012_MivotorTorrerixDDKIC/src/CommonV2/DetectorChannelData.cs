/*
 * Holds the signal range, digits, physical quantity and delta settings for one detector channel,
 * taken from the CD, QD or ED constants according to the ConfigNode, plus the noise/drift
 * settings. DetectorChannel reads these when it creates the channel symbol. Neither constructor
 * sets ChannelParameters, so the caller must assign it before passing the object to
 * DetectorChannel, whose constructor rejects a null value.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
	using Mivotor.Torrerix.DDK.IC.Common;
	using System;
	[CLSCompliant(false)]
    public class DetectorChannelData
    {
        /// <summary>
        /// Lower limit, upper limit and decimal digits of the double type that DetectorChannel
        /// creates for the signal.
        /// </summary>
        public double SignalMin { get; set; }
        public double SignalMax { get; set; }
        public int SignalDigits { get; set; }
        /// <summary>
        /// Digits given to the channel's SignalFactor property.
        /// </summary>
        public int SignalFactorDigits { get; set; }
        public string PhysicalQuantity { get; set; }
        /// <summary>
        /// Range and digits of delta values, chosen per detector family like the signal limits.
        /// </summary>
        public double DeltaMin { get; set; }
        public double DeltaMax { get; set; }
        public int DeltaDigits { get; set; }

        /// <summary>
        /// DetectorChannel reads this only for nodes that are not total channels.
        /// </summary>
        public NoiseDriftParameters NoiseDriftParameters { get; set; }
        public ChannelParameters ChannelParameters { get; set; }
        /// <summary>
        /// Builds NoiseDriftParameters from the same node, for callers that don't supply their own.
        /// </summary>
        public DetectorChannelData(ConfigNode configNode) : this (configNode, new NoiseDriftParameters(configNode)) { }
        public DetectorChannelData(ConfigNode configNode, NoiseDriftParameters noiseDriftParameters)
        {
            SetDefaultValues(configNode);
            NoiseDriftParameters = noiseDriftParameters;
        }

        /// <summary>
        /// Main and total nodes of the same detector share one constant set; any other node leaves
        /// the numeric members at zero and PhysicalQuantity null.
        /// </summary>
        private void SetDefaultValues(ConfigNode configNode)
        {
            switch (configNode)
            {
                case ConfigNode.CD1Main:
                case ConfigNode.CD1Total:
                case ConfigNode.CD2Main:
                case ConfigNode.CD2Total:
                    {
                        SignalMin = CDConstants.CDSignalMin;
                        SignalMax = CDConstants.CDSignalMax;
                        SignalDigits = CDConstants.CDSignalDigits;
                        SignalFactorDigits = CDConstants.CDSignalFactorDigits;
                        PhysicalQuantity = CDConstants.CDPhysicalQuantity;
                        DeltaMin = CDConstants.CDDeltaMin;
                        DeltaMax = CDConstants.CDDeltaMax;
                        DeltaDigits = CDConstants.CDDeltaDigits;
                        break;
                    }
                case ConfigNode.QD1Main:
                case ConfigNode.QD1Total:
                    {
                        SignalMin = QDConstants.QDSignalMin;
                        SignalMax = QDConstants.QDSignalMax;
                        SignalDigits = QDConstants.QDSignalDigits;
                        SignalFactorDigits = QDConstants.QDSignalFactorDigits;
                        PhysicalQuantity = QDConstants.QDPhysicalQuantity;
                        DeltaMin = QDConstants.QDDeltaMin;
                        DeltaMax = QDConstants.QDDeltaMax;
                        DeltaDigits = QDConstants.QDDeltaDigits;
                        break;
                    }
                // DC and integrated amplifier nodes share the same ED limits; DetectorChannel
                // shows the mode only in its DeviceType text.
                case ConfigNode.ED1DCAmpMain:
                case ConfigNode.ED1DCAmpTotal:
                case ConfigNode.ED1IntAmpMain:
                case ConfigNode.ED1IntAmpTotal:
                case ConfigNode.ED2DCAmpMain:
                case ConfigNode.ED2DCAmpTotal:
                case ConfigNode.ED2IntAmpMain:
                case ConfigNode.ED2IntAmpTotal:
                    {
                        SignalMin = EDConstants.EDSignalMin;
                        SignalMax = EDConstants.EDSignalMax;
                        SignalDigits = EDConstants.EDSignalDigits;
                        SignalFactorDigits = EDConstants.EDSignalFactorDigits;
                        PhysicalQuantity = EDConstants.EDPhysicalQuantity;
                        DeltaMin = EDConstants.EDDeltaMin;
                        DeltaMax = EDConstants.EDDeltaMax;
                        DeltaDigits = EDConstants.EDDeltaDigits;
                        break;
                    }
            }
        }
    }
}
