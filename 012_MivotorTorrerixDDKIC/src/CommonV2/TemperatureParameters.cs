using System;
using System.Collections.Generic;
using System.ServiceModel;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// Class with temperature parameters which belong to <see cref="TemperatureSymbolData"/>. These parameters are used by all temperature modules.
    /// </summary>
    [CLSCompliantAttribute(false)]
    public class TemperatureParameters
    {
        /// <summary> Gets minimum allowed temperature.</summary>
        public double Min { get; internal set; }

        /// <summary> Gets maximum allowed temperature.</summary>        
        public double Max { get; internal set; }

        /// <summary> Gets pre-defined temperature in case of empty parameter file.</summary>
        public double DefaultValue { get; internal set; }

        /// <summary> Gets or Sets the Digits.</summary>
        public int Digits { get; set; }

        /// <summary> Gets the data regarding command payload metadata and string reserved value. </summary>
        ///  <returns>CommandData data structure.</returns>
        public IDictionary<Common.TemperatureOption, CommandData> CommandsData { get; internal set; }

        /// <summary> Gets maximum value for temperature delta.</summary>
        /// <remarks>
        ///  Maximum allowed delta between setpoint and actual temperature to indicate that device is ready.
        /// </remarks>
        public double ReadyDeltaMax { get; internal set; }

        /// <summary> Gets or Sets Device Type </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureParameters"/> class.
        /// </summary>
        /// <param name="commandsData">The commands data.</param>
        /// <param name="min">The min temperature.</param>
        /// <param name="max">The max temperature.</param>
        /// <param name="defaultValue">The default temperature.</param>
        /// <param name="deviceType">Name of the device</param>
        public TemperatureParameters(IDictionary<Common.TemperatureOption, CommandData> commandsData,
            double min,
            double max,
            double defaultValue,
            string deviceType)
            : this(commandsData, min, max, defaultValue, deviceType, TemperatureSymbolData.DefaultDigits, TemperatureSymbolData.ReadyDeltaMax)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureParameters"/> class.
        /// </summary>
        /// <param name="commandsData">The commands data.</param>
        /// <param name="min">The min temperature.</param>
        /// <param name="max">The max temperature.</param>
        /// <param name="defaultValue">The default temperature.</param>
        /// <param name="deviceType">Name of the device</param>
        /// <param name="digits">Defines temperature range.</param>
        public TemperatureParameters(IDictionary<Common.TemperatureOption, CommandData> commandsData,
            double min,
            double max,
            double defaultValue,
            string deviceType,
            int digits)
            : this(commandsData, min, max, defaultValue, deviceType, digits, TemperatureSymbolData.ReadyDeltaMax)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureParameters"/> class.
        /// </summary>
        /// <param name="commandsData">The commands data.</param>
        /// <param name="min">The min temperature.</param>
        /// <param name="max">The max temperature.</param>
        /// <param name="defaultValue"> The default temperature.</param>
        /// <param name="deviceType">Name of the device</param>
        /// <param name="digits">Defines temperature range.</param>
        /// <param name="readyDeltaMax">Maximum allowed delta between setpoint and actual temperature.</param>
        public TemperatureParameters(IDictionary<Common.TemperatureOption, CommandData> commandsData,
            double min,
            double max,
            double defaultValue,
            string deviceType,
            int digits,
            double readyDeltaMax)
        {
            // Only commandsData is checked; min, max, defaultValue and deviceType are stored as
            // given, so nothing here enforces min <= defaultValue <= max or a non-null device
            // type.
            if (commandsData == null)
            {
                throw new System.ArgumentNullException("commandsData");
            }

            // The dictionary is stored by reference, not copied, so later changes by the caller to
            // the same dictionary show through CommandsData.
            this.CommandsData = commandsData;
            // Min and Max are stored as two separate values with no check between them, so a
            // swapped pair is kept as passed.
            this.Min = min;
            this.Max = max;
            // DefaultValue is the temperature used when the parameter file is empty, so a value
            // outside Min..Max would be kept as it is.
            this.DefaultValue = defaultValue;
            // Digits and DeviceType keep public setters and can change after construction, while
            // the other values are fixed once set here.
            this.Digits = digits;
            // When a shorter overload is used, digits and readyDeltaMax come from
            // TemperatureSymbolData.DefaultDigits and TemperatureSymbolData.ReadyDeltaMax, so
            // every module built that way shares one readiness tolerance.
            this.ReadyDeltaMax = readyDeltaMax;
            this.DeviceType = deviceType;
        }
    }
}
