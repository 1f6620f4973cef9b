namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    using Common;
    using CommonV2.Communication;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Firmware calibration data
    /// </summary>
    public class FirmwareCalibrationData
    {
        #region Properties

        private IList<float> m_Values;
        /// <summary>
        /// Gets or sets the calibration values.
        /// </summary>
        /// <value>The calibration values.</value>
        public IList<float> Values
        {
            // Created on first read, so Values is never null even after a null is assigned.
            get
            {
                if (m_Values == null)
                {
                    m_Values = new List<float>();
                }
                return m_Values;
            }
            set { m_Values = value; }
        }

        /// <summary>
        /// Gets the value.
        /// It should have only one element in the list.
        /// </summary>
        /// <value>The value.</value>
        public float Value
        {
            // Throws when Values is empty, for example after FromBytes reads a buffer with no
            // delimiter.
            get { return Values[0]; }
        }

        /// <summary>
        /// Gets or sets the calibration/history date.
        /// </summary>
        /// <value>The date.</value>
        public uint Date { get; set; }
        #endregion
        public FirmwareCalibrationData()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCalibrationData"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public FirmwareCalibrationData(float value)
            : this(value, 0)
        { }

        /// <summary>
        /// The list is copied, so later changes to one instance do not affect the other.
        /// </summary>
        public FirmwareCalibrationData(FirmwareCalibrationData data)
            : this(data.Values, data.Date)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCalibrationData"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="date">The date.</param>
        public FirmwareCalibrationData(float value, uint date)
        {
            Values = new List<float> { value };
            Date = date;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareCalibrationData"/> class.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="date">The date.</param>
        public FirmwareCalibrationData(IList<float> values, uint date)
        {
            Values = new List<float>(values);
            Date = date;
        }

        /// <summary>
        /// Convert the calibration data to bytes and send to device.
        /// </summary>
        /// <param name="data">The <see cref="FirmwareCalibrationData"/>.</param>
        /// <returns>The array of bytes</returns>
        public static byte[] ToBytes(FirmwareCalibrationData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Layout: the value bytes, one FieldDelimiter, then the date bytes; for one float and
            // a 4-byte date that is 4+1+4 = 9 bytes.
            var valueBytes = DriverHelper.GetBytesFromListOfValues<float>(data.Values);
            var dateBytes = DriverHelper.GetBytesFromListOfValues<uint>(new List<uint> { data.Date });
            var bytes = new byte[valueBytes.Length + dateBytes.Length + 1];
            Array.Copy(valueBytes, 0, bytes, 0, valueBytes.Length);
            // FromBytes relies on this delimiter to split each value from the date.
            bytes[valueBytes.Length] = CommunicationHelper.FieldDelimiter;
            Array.Copy(dateBytes, 0, bytes, valueBytes.Length + 1, dateBytes.Length);
            return bytes;
        }

        /// <summary>
        /// Get the calibration data from bytes.
        /// </summary>
        /// <param name="bytes">The array of bytes</param>
        /// <returns><see cref="FirmwareCalibrationData"/></returns>
        public static FirmwareCalibrationData FromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            var data = new FirmwareCalibrationData();
            var start = 0;
            for (var i = 0; i < bytes.Length; i++)
            {
                // Each delimiter ends one value, and whatever follows the last delimiter is the
                // date; a value byte equal to the delimiter would split a value in the wrong
                // place.
                if (bytes[i] == CommunicationHelper.FieldDelimiter)
                {
                    var len = i - start;
                    var temp = new byte[len];
                    Array.Copy(bytes, start, temp, 0, len);
                    data.Values.Add(DriverHelper.ConvertValue<float, float>(temp));
                    start = i + 1;
                }
            }
            var timelen = bytes.Length - start;
            // With nothing after the last delimiter, Date stays 0.
            if (timelen > 0)
            {
                var datebytes = new byte[timelen];
                Array.Copy(bytes, start, datebytes, 0, timelen);
                data.Date = DriverHelper.ConvertValue<uint, uint>(datebytes);
            }
            return data;
        }

        /// <summary>
        /// Convert the calibration data to bytes and send to device.
        /// </summary>
        /// <returns>
        /// The array of bytes
        /// </returns>
        public byte[] ToBytes()
        {
            return ToBytes(this);
        }
    }
}
