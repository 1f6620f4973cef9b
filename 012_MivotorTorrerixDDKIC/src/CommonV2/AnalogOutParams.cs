/*
 * Carries the settings used to build an AnalogOut: its name, the range property's min, max, digits
 * and unit, the command map and the detector source, plus RangeFactor. RangeFactor is the only
 * member that code outside the assembly can read and change. It defaults to 1, which leaves range
 * values unscaled.
 */
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    //------------------------------------------------------------//
    // Arguments used during the AnalogOut symbol group object creation
    //------------------------------------------------------------//
    public class AnalogOutParams
    {
        internal string Name { get; set; }
        internal double Min { get; set; }
        internal double Max { get; set; }
        /// <summary>
        /// Given in user units; AnalogOut divides it by RangeFactor for the emulator.
        /// </summary>
        internal double RangeDefaultValue { get; set; }
        internal int Digits { get; set; }
        internal string Unit { get; set; }
        internal IDictionary<AnalogOutCommandType, CommandData> CommandsData { get; set; }
        /// <summary>
        /// Becomes AnalogOut.AnalogOutSource, whose first element is sent as the source.
        /// </summary>
        internal short[] DetectorSource { get; set; }
        public double RangeFactor { get; set; }

        public AnalogOutParams(
            string name,
            double min,
            double max,
            double defaultValue,
            int digits,
            string unit,
            IDictionary<AnalogOutCommandType, CommandData> commandData,
            short[] detectorSource,
            double rangeFactor = 1)
        {
            Name = name;
            Min = min;
            Max = max;
            RangeDefaultValue = defaultValue;
            Digits = digits;
            Unit = unit;
            CommandsData = commandData;
            DetectorSource = detectorSource;
            RangeFactor = rangeFactor;
        }
    }
}
