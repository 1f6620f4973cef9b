/*
 * Holds the fixed sizes, limits, names and default channel settings for the CD and related
 * detector channels, plus a packed binary format for CD data points. CDQDData.ToBytes and
 * FromBytes turn arrays of two-float records into a flat byte buffer and back, and CDConstants
 * derives its largest point count from that record size. DetectorConstants.ChannelsDefault builds
 * a ChannelParameters for each channel node, and DetectorConfigNodes groups those nodes under the
 * base nodes that channels are created for. DetectorParams bundles a detector's selectable
 * collection rates with its default and module rates.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    /// Storage for a CD data point
    /// </summary>
    public class CDQDData
    {
        /// <summary>
        /// Bytes per record: a four-byte TotalValue followed by a four-byte Offset, matching the
        /// offsets used by ToBytes and FromBytes; CDConstants.CDDataPointsMax is derived from this
        /// value.
        /// </summary>
        public static readonly int Size = 8;

        public CDQDData(float totalValue, float offset)
        {
            TotalValue = totalValue;
            Offset = offset;
        }

        public float TotalValue { get; set; }
        public float Offset { get; set; }

        /// <summary>
        /// Convert Data to Bytes
        /// </summary>
        /// <param name="data">Conductivity data</param>
        /// <returns>Conductivity in bytes </returns>
        public static byte[] ToBytes(CDQDData[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The buffer holds exactly Size bytes per element, so an empty array yields an empty
            // buffer; every element must be non-null.
            int records = data.Length;
            byte[] bytes = new byte[CDQDData.Size * records];
            for (int i = 0; i < records; ++i)
            {
                // Each float is written by BitConverter in the running machine's byte order,
                // TotalValue at i*8 and Offset at i*8+4; for i = 2 that is bytes 16-19 and 20-23.
                Array.Copy(BitConverter.GetBytes(data[i].TotalValue), 0, bytes, i * Size, 4);
                Array.Copy(BitConverter.GetBytes(data[i].Offset), 0, bytes, i * Size + 4, 4);
            }

            return bytes;
        }

        /// <summary>
        /// Return ConductivityData from Bytes
        /// </summary>
        /// <param name="value"> Conductivity data in bytes formate </param>
        /// <returns> Conductivity array</returns>
        public static CDQDData[] FromBytes(byte[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Integer division drops any trailing partial record: a 20-byte buffer gives 2 records
            // and its last 4 bytes are ignored, and fewer than 8 bytes gives an empty array.
            int records = value.Length / Size;
            CDQDData[] data = new CDQDData[records];
            // Offset of the second float inside a record; it has to stay equal to the 4 that
            // ToBytes uses for Offset.
            int type2Len = 4;
            for (int i = 0; i < records; i++)
            {
                // Reads both floats in the same machine byte order that ToBytes writes, so a round
                // trip on one machine returns equal values.
                data[i] = new CDQDData(BitConverter.ToSingle(value, i * Size),
                                         BitConverter.ToSingle(value, i * Size + type2Len));
            }

            return data;
        }
    }


    /// <summary>
    ///  A Collections of Constants for the CD
    /// </summary>    
    public static class CDConstants
    {
        /// <summary>
        /// CDDataPointsMax must stay declared after this field, because static initializers run in
        /// textual order and an earlier position would read 0 here.
        /// </summary>
        public static readonly int CDMaxResponseBufferSize = 3952;
        /// <summary>
        /// 3952 / 8 = 494 records fit in one maximum response.
        /// </summary>
        public static readonly int CDDataPointsMax = CDMaxResponseBufferSize / CDQDData.Size;

        public static readonly string CDDefaultName = "CD";

        public static readonly string TotalConductivity = "TotalConductivity";
        public static readonly string Conductivity = "Conductivity";

        /// <summary>
        /// Six cell control choices in a fixed order; the list that follows has the same order and
        /// its entries differ only at index 1, so positions line up between the two lists.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<string> CDCellControlOptions = new System.Collections.ObjectModel.ReadOnlyCollection<string>(
           new System.Collections.Generic.List<string>() { "Normal", "Cell_Electrically_Disconnected", "1_uS_Dummy", "21_uS_Dummy", "180_uS_Dummy", "3000_uS_Dummy" });
        public static readonly System.Collections.Generic.List<string> NeptuneCDCellControlOptions = new System.Collections.Generic.List<string>()
        {
            "Normal", "Disconnected", "1_uS_Dummy", "21_uS_Dummy", "180_uS_Dummy", "3000_uS_Dummy"
        };

        /// <summary>
        ///  Range of Cell event properties
        /// </summary>       
        public static readonly double CDSignalMin = -10000;
        /// <summary>
        /// The signal range is symmetric around zero, -10000 to 10000, with 3 digits for values and
        /// 5 for factors.
        /// </summary>
        public static readonly double CDSignalMax = 10000;
        public static readonly int CDSignalDigits = 3;
        public static readonly int CDSignalFactorDigits = 5;
        /// <summary>
        ///  Range of Analog output 
        /// </summary>        
        public static readonly double CDAnalogOutMin = 0.001;
        /// <summary>
        /// The analog output default of 1 lies inside the 0.001 to 75e6 range.
        /// </summary>
        public static readonly double CDAnalogOutMax = 75e6;
        public static readonly double CDAnalogoutDefaultValue = 1;
        public static readonly int CDAnalogOutDigits = 3;
        /// <summary>
        ///  Channel Constants
        /// </summary>
        public static readonly float CDUnitConversionFactor = 100000;
        /// <summary>
        /// Drift, noise and delta each have a min, max and digit count; the default drift limit 40
        /// lies within 0.00005-50 and the default noise limit 0.03 within 0.00003-0.05.
        /// </summary>
        internal static readonly string CDPhysicalQuantity = "Conductivity Current";
        internal static readonly double CDDriftMin = 0.00005;
        internal static readonly double CDDriftMax = 50;
        internal static readonly int CDDriftDigits = 5;
        internal static readonly double CDDefaultDriftLimit = 40;
        internal static readonly double CDNoiseMin = 0.00003;
        internal static readonly double CDNoiseMax = 0.05;
        internal static readonly int CDNoiseDigits = 5;
        internal static readonly double CDDefaultNoiseLimit = 0.03;
        internal static readonly double CDDeltaMin = -20000;
        internal static readonly double CDDeltaMax = 20000;
        internal static readonly int CDDeltaDigits = 3;
        /// <summary>
        /// Collection Rates/Preset
        /// </summary>
        public static readonly double CDDefaultDataCollectionRate = 5;
        /// <summary>
        /// The default rate 5 is one of DetectorConstants.DefaultDataCollectionRates, and the
        /// module rate 100 is the largest entry there.
        /// </summary>
        public static readonly double CDModuleDataCollectionRate = 100;
    }

    /// <summary>
    /// Name, unit and scale factor for one detector channel; Name and Factor are fixed after
    /// construction, while Unit can still be changed.
    /// </summary>
    public class ChannelParameters
    {
        public ChannelParameters(string name, string unit, double factor)
        {
            Name = name;
            Unit = unit;
            Factor = factor;
        }

        /// <summary>
        /// constructor with no factor. Defaults to the value defined as DetectorConstants.ChannelDefaultFactor.
        /// </summary>
        public ChannelParameters(string name, string unit)
            : this(name, unit, DetectorConstants.ChannelDefaultFactor)
        {
        }

        public string Name { get; private set; }
        public string Unit { get; set; }
        public double Factor { get; private set; }
    }

    /// <summary>
    /// The private constructor prevents instances, so every member here is used through the type
    /// itself.
    /// </summary>
    public sealed class DetectorConstants
    {
        private DetectorConstants() { }
        public static readonly string IcsDetProductName                              = "ICS-DET";
        public static readonly string ICSDemoFileExtension                           = "ICS";    
        public static readonly string DataPolarity                                   = "DataPolarity";
        public enum DataPolarityOptions
        {
            Normal,
            Inverted,
        }
        /// <summary>
        /// Offered rates in ascending order, from 1 to 100.
        /// </summary>
        public static readonly double[] DefaultDataCollectionRates                   = new double[] { 1, 2, 5, 10, 20, 50, 100 };
        internal static readonly int s_DefaultDataCollectionRateDigits               = 1;
        /// <summary>
        /// Unit names are computed by the unit-conversion helper during type initialization;
        /// ChannelsDefault reads these fields and ChannelDefaultFactor, so they must stay declared
        /// above it or the table would get null units and a factor of 0.
        /// </summary>
        public static readonly string DefaultHertz                                   = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Hz);
        public static readonly string DefaultPicoAmpere                              = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.nA);
        public static readonly string DefaultCDUnit                                  = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.uS_cm);
        public static readonly string DefaultEDDCAmpUnit                             = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.nAmp);
        public static readonly string DefaultEDIntAmpUnit                            = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.nC);
        public static readonly string DefaultQDUnit                                  = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.mV);
        public static readonly double ChannelDefaultFactor                           = 1.0;
        public static readonly string ED1Prefix                                      = "ED";
        public static readonly string ED2Prefix                                      = "ED_2";
        
        /// <summary>
        /// Default name, unit and factor per channel node: ED entries use factor 0.001 while CD and
        /// QD entries use ChannelDefaultFactor (1.0), and second-set names carry "_2". Indexing
        /// with a node that is not listed throws KeyNotFoundException, so use TryGetValue or
        /// ContainsKey for other nodes.
        /// </summary>
        public static readonly IDictionary<ConfigNode, ChannelParameters> ChannelsDefault = new Dictionary<ConfigNode, ChannelParameters>()
        {
           {ConfigNode.CD1Main,         new ChannelParameters("CD"                 , DefaultCDUnit     , ChannelDefaultFactor)},
           {ConfigNode.CD1Total,        new ChannelParameters("CD_Total"           , DefaultCDUnit     , ChannelDefaultFactor)},
           {ConfigNode.ED1DCAmpMain,    new ChannelParameters("ED_DCAmp"           , DefaultEDDCAmpUnit, 0.001)},
           {ConfigNode.ED1DCAmpTotal,   new ChannelParameters("ED_DCAmp_Total"     , DefaultEDDCAmpUnit, 0.001)},
           {ConfigNode.ED1IntAmpMain,   new ChannelParameters("ED_IntAmp"          , DefaultEDIntAmpUnit, 0.001)},
           {ConfigNode.ED1IntAmpTotal,  new ChannelParameters("ED_IntAmp_Total"    , DefaultEDIntAmpUnit, 0.001)},
           {ConfigNode.QD1Main,         new ChannelParameters("QD"                 , DefaultQDUnit    , ChannelDefaultFactor)},
           {ConfigNode.QD1Total,        new ChannelParameters("QD_Total"           , DefaultQDUnit    , ChannelDefaultFactor)},
           {ConfigNode.CD2Main,         new ChannelParameters("CD_2"               , DefaultCDUnit     , ChannelDefaultFactor)},
           {ConfigNode.CD2Total,        new ChannelParameters("CD_2_Total"         , DefaultCDUnit     , ChannelDefaultFactor)},
           {ConfigNode.ED2DCAmpMain,    new ChannelParameters("ED_2_DCAmp"         , DefaultEDDCAmpUnit, 0.001)},
           {ConfigNode.ED2DCAmpTotal,   new ChannelParameters("ED_2_DCAmp_Total"   , DefaultEDDCAmpUnit, 0.001)},
           {ConfigNode.ED2IntAmpMain,   new ChannelParameters("ED_2_IntAmp"        , DefaultEDIntAmpUnit, 0.001)},
           {ConfigNode.ED2IntAmpTotal,  new ChannelParameters("ED_2_IntAmp_Total"  , DefaultEDIntAmpUnit, 0.001)}
        };

        /// <summary>
        /// Mapping of base config node -> additional config nodes.
        /// Base nodes are those nodes for which detector channels can be created.
        /// Additional nodes aren't base nodes, but can combine with a base node for one channel
        /// (e.g. CD+CD_Total)
        /// </summary>
        public readonly static IDictionary< ConfigNode, IList<ConfigNode> > DetectorConfigNodes = new Dictionary<ConfigNode, IList<ConfigNode>>()
        {
            {ConfigNode.CD,     (IList<ConfigNode>) new List<ConfigNode>() { ConfigNode.CD1Main, ConfigNode.CD1Total } },
            {ConfigNode.CD2,    (IList<ConfigNode>) new List<ConfigNode>() { ConfigNode.CD2Main, ConfigNode.CD2Total } },
            {ConfigNode.ED,     (IList<ConfigNode>) new List<ConfigNode>() { ConfigNode.ED1DCAmpMain, ConfigNode.ED1DCAmpTotal, ConfigNode.ED1IntAmpMain, ConfigNode.ED1IntAmpTotal }},
            {ConfigNode.ED2,    (IList<ConfigNode>) new List<ConfigNode>() { ConfigNode.ED2DCAmpMain, ConfigNode.ED2DCAmpTotal, ConfigNode.ED2IntAmpMain, ConfigNode.ED2IntAmpTotal }},
            {ConfigNode.QD,     (IList<ConfigNode>) new List<ConfigNode>() { ConfigNode.QD1Main, ConfigNode.QD1Total}},
        };

        #region Non-Waveform Device Status
        public static readonly string TrendName                                      = "Background";       
        public static readonly string Autozero                                       = "Autozero";   
        public static readonly string CellControl                                    = "CellControl";
        public static readonly string CellControlService                             = "CellControlService";
        public static readonly string CellStatus                                     = "CellStatus";
        public static readonly string CellType                                       = "CellType";
        public static readonly string HeadAmpStatus                                  = "HeadAmpStatus";
        public static readonly string BoardType                                      = "BoardType";
        public static readonly string Location                                       = "Location"; 
        public static readonly string QdReady                                        = "QdReady";
        public static readonly string ReadyForAcq                                    = "ReadyForAcq";
        public static readonly string DataCollectionRate                             = "Data_Collection_Rate";
        public static readonly string ModuleDataCollectionRate                       = "ModuleDataCollectionRate";
        public static readonly string RiseTime                                       = "Rise_Time";
        /// <summary>
        /// Rise time runs from 0 to 10 sec with a default of 0.5 and one digit; flow rate has only
        /// a maximum, 10 mL/min, with 3 digits.
        /// </summary>
        public static readonly double RiseTimeMin                                    = 0;
        public static readonly double RiseTimeMax                                    = 10;
        public static readonly double RiseTimeDefault                                = 0.5;
        public static readonly int RiseTimeDigits                                    = 1;
        public static readonly string RiseTimeUnit                                   = "sec";
        public static readonly string FlowRate                                       = "FlowRate";
        public static readonly double FlowRateMax                                    = 10;
        public static readonly int FlowRateDigits                                    = 3;
        public static readonly string FlowRateUnit                                   = "mL/min";

        #endregion

        #region UserInterface
        /// <summary>
        /// HelpId for AcqChannel.Setup and DQ.DetectorChannel  
        /// </summary>
        public static readonly string DetectorChannelHelpId                          = "DetectorChannel";        
        #endregion

    }

    /// <summary>
    /// Rate settings for one detector type. The constructor stores the rates array reference as
    /// passed, so later changes the caller makes to that array show through DataCollectionRates.
    /// </summary>
    public class DetectorParams
    {
        public DetectorParams(double[] dataCollectionRates, double defaultDataCollectionRate, double moduleDataCollectionRate)
        {
            DataCollectionRates = dataCollectionRates;
            DefaultDataCollectionRate = defaultDataCollectionRate;
            ModuleDataCollectionRate = moduleDataCollectionRate;
        }

        public double[] DataCollectionRates
        {
            get; private set;
        }

        public double DefaultDataCollectionRate
        {
            get; set;
        }

        public double ModuleDataCollectionRate
        {
            get;set;
        }

    }
}
