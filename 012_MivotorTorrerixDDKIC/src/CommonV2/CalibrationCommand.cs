namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    using Common;
    using CommonV2.Communication;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Symbols;

    /// <summary>
    /// Calibration command.
    /// </summary>
    public class CalibrationCommand
    {
        #region Fields
        private IList<IDoubleProperty> m_ParameterList;
        private UnitConverter m_UnitConverter;
        #endregion

        /// <summary>
        /// Sets the unit converter.
        /// </summary>
        /// <param name="converter">The unit converter.</param>
        public void UnitConverter(UnitConverter converter)
        {
            // A null converter becomes the identity, so ToBytes can always call it without a null
            // check.
            m_UnitConverter = (converter == null) ? (x => x) : converter;
        }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>The command.</value>
        public ICommand Command { get; set; }

        /// <summary>
        /// Gets or sets the command data.
        /// </summary>
        /// <value>The command data.</value>
        public FirmwareByteCommandData<FirmwareCalibrationData> CommandData { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationCommand"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="commandData">The command data.</param>
        public CalibrationCommand(ICommand command, FirmwareByteCommandData<FirmwareCalibrationData> commandData)
        {
            Command = command;
            this.CommandData = commandData;
            // Starts with the identity so values pass through unchanged until UnitConverter is
            // called.
            m_UnitConverter = (x => x);
        }

        /// <summary>
        /// Gets or sets the parameter list.
        /// </summary>
        public IList<IDoubleProperty> ParameterList
        {
            // Created on first read, so callers can add parameters without assigning a list first.
            get { return (m_ParameterList == null) ? (m_ParameterList = new List<IDoubleProperty>()) : m_ParameterList; }
            set { m_ParameterList = value; }
        }

        /// <summary>
        /// Converts the <see cref="CommandEventArgs"/> data to bytes which can be sent to the firmware.
        /// </summary>
        /// <param name="arguments">The execute command arguments.</param>
        public byte[] ToBytes(CommandEventArgs arguments)
        {
            if (null == arguments)
            {
                throw new ArgumentNullException("arguments");
            }
            // A command with no parameters would produce an empty payload, so it is refused.
            if (!this.ParameterList.Any())
            {
                throw new InvalidOperationException("Invalid Operation");
            }
            IList<float> valueList = new List<float>();
            for (int i = 0; i < this.ParameterList.Count(); i++)
            {
                // A value the caller supplied takes priority over the property's own value.
                var paramValue = arguments.ParameterValue(arguments.Command.FindParameter(this.ParameterList[i].Name)) as IDoubleParameterValue;
                if (null == paramValue)
                {
                    // With no supplied value and no stored value, the parameter is skipped, so the
                    // payload can hold fewer floats than ParameterList has entries and later
                    // values shift to earlier positions.
                    if (this.ParameterList[i].Value != null)
                    {
                        // The value is unit-converted before it is cast to float, so the
                        // conversion runs at double precision.
                        valueList.Add((float)m_UnitConverter(this.ParameterList[i].Value.GetValueOrDefault()));
                    }
                }
                else
                {
                    valueList.Add((float)m_UnitConverter(paramValue.Value.GetValueOrDefault()));
                }
            }
            return DriverHelper.GetBytesFromListOfValues<float>(valueList);
        }

        /// <summary>
        /// Converts the object into string value.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return this.Command.Name;
        }
    }
}
