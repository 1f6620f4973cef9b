/*
 * Bundles a byte-array getter and setter with a value help id, a date help id and a default value
 * for one calibration property. The four-argument constructor chains to the five-argument one with
 * a default value of 0, and neither constructor checks the delegates for null.
 */
using System;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    /// Stores variables to aid with passing calibration values to neptune using the common object
    /// </summary>
    public class CalibrationPropertiesParams
    {
        public CalibrationPropertiesParams(Func<byte[], byte[]> getter, Func<byte[], byte[]> setter, string valueHelpId, string dateHelpId) : this (getter, setter , valueHelpId,  dateHelpId, 0)
        {
        }

        public CalibrationPropertiesParams(Func<byte[], byte[]> getter, Func<byte[], byte[]> setter, string valueHelpId, string dateHelpId, double defaultValue)
        {
            Getter = getter;
            Setter = setter;
            ValueHelpId = valueHelpId;
            DateHelpId = dateHelpId;
            DefaultValue = defaultValue;
        }
        public Func<byte[], byte[]> Getter { get; set; }
        public Func<byte[], byte[]> Setter { get; set; }
        public string ValueHelpId { get; set; }
        public string DateHelpId { get; set; }
        public double DefaultValue { get; set; }
    }
}
