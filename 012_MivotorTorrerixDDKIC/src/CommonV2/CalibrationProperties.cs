namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    using Common;
    using CommonV2.Communication;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Symbols;

    /// <summary>
    ///   Calibration properties
    /// </summary>
    public class CalibrationProperties
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="CalibrationProperties" /> class.
        /// </summary>
        public CalibrationProperties()
        {
            this.ValueProperty = new List<IDoubleProperty>();
        }

        /// <summary>
        ///   Gets or sets a property. Readonly.
        /// </summary>
        /// <value>The value indicates the current value of the property.</value>
        public IList<IDoubleProperty> ValueProperty { get; set; }

        /// <summary>
        ///   Gets or sets a date property. Readonly.
        /// </summary>
        public IStringProperty DateProperty { get; set; }

        /// <summary>
        /// Gets or sets the command data.
        /// </summary>
        /// <value>The command data.</value>
        public FirmwareByteCommandData<FirmwareCalibrationData> CommandData { get; set; }

        /// <summary>
        /// Get the property/date value from the <see cref="FirmwareCalibrationData"/>.
        /// </summary>
        /// <param name="calibrationData">The calibration data.</param>
        public void FromCalibrationData(FirmwareCalibrationData calibrationData)
        {
            if (null == calibrationData)
            {
                throw new ArgumentNullException("calibrationData");
            }
            // Values must hold at least as many entries as ValueProperty, or indexing throws;
            // extra values are ignored.
            for (int i = 0; i < this.ValueProperty.Count; i++)
            {
                this.ValueProperty[i].Update(calibrationData.Values[i]);
            }
            // DateProperty must be set before this is called, otherwise it throws a null
            // reference.
            this.DateProperty.Update(DateTimeHelper.GetFirmwareDateTimeString(calibrationData.Date, "g"));
        }

        /// <summary>
        /// Get the property/date value from the array of bytes.
        /// </summary>
        /// <param name="bytes">The bytes array.</param>
        public void FromBytes(byte[] bytes)
        {
            // A null reply is ignored so the properties keep their last values, unlike
            // FromCalibrationData, which throws.
            if (bytes != null)
            {
                FromCalibrationData(FirmwareCalibrationData.FromBytes(bytes));
            }
        }

        /// <summary>
        /// Convert the property/date value to the <see cref="FirmwareCalibrationData"/>.
        /// </summary>
        /// <param name="arguments">The set property arguments.</param>
        /// <returns>
        /// A <see cref="FirmwareCalibrationData"/> instance which represent the <see cref="SetPropertyEventArgs"/> instance
        /// </returns>
        public FirmwareCalibrationData ToCalibrationData(SetPropertyEventArgs arguments)
        {
            if (null == arguments)
            {
                throw new ArgumentNullException("arguments");
            }
            // A value change sends only the first value, together with the stored date, even when
            // there are several value properties.
            if (this.ValueProperty[0] == arguments.Property)
            {
                var argument = arguments as SetDoublePropertyEventArgs;
                if (null != argument)
                {
                    var data = new FirmwareCalibrationData
                    {
                        Values = new List<float>
                       {
                           (float)argument.NewValue.GetValueOrDefault()
                       },
                        Date = DateTimeHelper.GetFirmwareDateTimeOffsetMinutesAcceptDefaultDate(this.DateProperty.Value)
                    };
                    return data;
                }
            }
            else if (this.DateProperty == arguments.Property)
            {
                var argument = arguments as SetStringPropertyEventArgs;
                if (null != argument)
                {
                    var data = new FirmwareCalibrationData
                    {
                        Values = this.ValueProperty.Select(item => (float)(item.Value.GetValueOrDefault())).ToList(),
                        Date = DateTimeHelper.GetFirmwareDateTimeOffsetMinutesAcceptDefaultDate(argument.NewValue)
                    };
                    return data;
                }
            }
            // Returns null when the property is not one of ours or the arguments are of an
            // unexpected type; callers must check for this.
            return null;
        }

        /// <summary>
        /// Convert the property/date value to the <see cref="FirmwareCalibrationData"/>.
        /// </summary>
        /// <returns>A <see cref="FirmwareCalibrationData"/> instance</returns>
        public FirmwareCalibrationData ToCalibrationData()
        {
            FirmwareCalibrationData calibrationData = new FirmwareCalibrationData
            {
                Values = this.ValueProperty.Select(item => (float)(item.Value.GetValueOrDefault())).ToList(),
                Date = DateTimeHelper.GetFirmwareDateTimeOffsetMinutesAcceptDefaultDate(this.DateProperty.Value)
            };
            return calibrationData;
        }

        /// <summary>
        /// Converts the <see cref="CalibrationProperties"/> value to <see cref="String"/>
        /// </summary>
        public override string ToString()
        {
            if (!this.ValueProperty.Any())
            {
                return string.Empty;
            }
            // Uses the first value's name as the label for the whole group.
            return this.ValueProperty[0].Name;
        }
    }
}
