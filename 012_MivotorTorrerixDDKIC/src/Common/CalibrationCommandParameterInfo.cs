/*
 * Holds the name, help id, numeric type, default value and required flag for one calibration
 * command parameter. The only public constructor passes false for Required, so each instance
 * starts optional and becomes required only if the Required property is set afterwards.
 */
using System;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    /// Contains useful fields for various types of calibration parameters
    /// </summary>
    public class CalibrationCommandParameterInfo
    {
        private CalibrationCommandParameterInfo(string name, string helpId, ITypeDouble type, double defaultValue, bool required)
        {
            Name = name;
            HelpId = helpId;
            Type = type;
            DefaultValue = defaultValue;
            Required = required;
        }

        public CalibrationCommandParameterInfo(string name, string helpId, ITypeDouble type, double defaultValue) : this(name, helpId, type, defaultValue, false) { }

        public string Name { get; set; }
        public ITypeDouble Type { get; set; }
        public double DefaultValue { get; set; }
        public string HelpId { get; set; }
        public bool Required { get; set; }
    }
}
