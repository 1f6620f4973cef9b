using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// Represents the <see cref="GradientData"/> Class.
    /// </summary>
    public class GradientData
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the starting concentration.
        /// </summary>
        /// <value>
        /// The starting concentration.
        /// </value>
        public float StartConcentration
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ending concentration.
        /// </summary>
        /// <value>
        /// The ending concentration.
        /// </value>
        public float EndConcentration
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the gradient duration.
        /// </summary>
        /// <value>
        /// The gradient duration.
        /// </value>
        public float Duration
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the gradient curve.
        /// </summary>
        /// <value>
        /// The gradient curve.
        /// </value>
        public ushort Curve
        {
            get;
            set;
        }

        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="GradientData" /> class.
        /// </summary>
        /// <param name="start">The starting concentration.</param>
        /// <param name="end">The ending concentration.</param>
        /// <param name="duration">The gradient duration.</param>
        /// <param name="curve">The gradient curve.</param>
        public GradientData(float start, float end, float duration, ushort curve)
        {
            Initialize(start, end, duration, curve);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GradientData" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public GradientData(GradientData data)
        {
            Initialize(data.StartConcentration, data.EndConcentration, data.Duration, data.Curve);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GradientData"/> class.
        /// </summary>
        public GradientData() : this(0, 0, 0, (ushort)GradientCurveType.Linear)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GradientData" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="System.ArgumentNullException">
        /// </exception>
        public GradientData(double? data)
        {
            if (!data.HasValue)
            {
                throw new ArgumentNullException("data");
            }

            // A single value becomes a flat step: start equals end, zero duration and a linear
            // curve.
            Initialize((float)data, (float)data, 0, (ushort)GradientCurveType.Linear);
        }

        /// <summary>
        /// Initializes the specified starting concentration.
        /// </summary>
        /// <param name="start">The starting concentration.</param>
        /// <param name="end">The ending concentration.</param>
        /// <param name="duration">The gradient duration.</param>
        /// <param name="curve">The gradient curve.</param>
        private void Initialize(float start, float end, float duration, ushort curve)
        {
            StartConcentration = start;
            EndConcentration = end;
            Duration = duration;
            Curve = curve;
        }

        /// <summary>
        /// Gets the bytes representing the gradient data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static byte[] ToBytes(GradientData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Start, end and duration are encoded together as one list; the curve follows after a
            // single field delimiter byte, so the decoder can split on the last delimiter.
            byte[] AllBytes = DriverHelper.GetBytesFromListOfValues(new List<float> { data.StartConcentration, data.EndConcentration, data.Duration });
            byte[] CurveBytes;
            // Returns null rather than throwing when either part cannot be encoded, so callers
            // must check the result.
            if (AllBytes != null && ByteConverterHelper.TryConvertToBytes(data.Curve, out CurveBytes))
            {
                // Layout is the float list, one delimiter byte, then the curve bytes; the extra 1
                // reserves the delimiter slot.
                byte[] returnBytes = new byte[AllBytes.Length + 1 + CurveBytes.Length];
                Array.Copy(AllBytes, 0, returnBytes, 0, AllBytes.Length);
                returnBytes[AllBytes.Length] = CommunicationHelper.FieldDelimiter;
                Array.Copy(CurveBytes, 0, returnBytes, (AllBytes.Length + 1), CurveBytes.Length);
                return returnBytes;
            }
            return null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GradientData"/> class from the given bytes.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">
        /// </exception>
        public static GradientData FromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            GradientData returnobj = new GradientData();
            // The curve is the field after the last delimiter; everything before that delimiter is
            // the float list.
            byte[] curvePartBytes = CommunicationHelper.GetLastDataBytes(bytes);
            // Subtracting 1 drops the delimiter byte that sits between the two parts, mirroring
            // the layout written by ToBytes.
            byte[] primaryPartBytes = new byte[bytes.Length - curvePartBytes.Length - 1];
            Array.Copy(bytes, 0, primaryPartBytes, 0, bytes.Length - curvePartBytes.Length - 1);
            IList<float> firstParts = DriverHelper.GetListOfValuesFromBytes<float>(primaryPartBytes);
            ushort curv;
            // Returns null when either part fails to parse; the float list is then read by
            // position, so it must hold at least three values.
            if (ByteConverterHelper.TryConvertToValue(curvePartBytes, out curv) && firstParts != null)
            {
                returnobj.StartConcentration = firstParts[0];
                returnobj.EndConcentration = firstParts[1];
                returnobj.Duration = firstParts[2];
                returnobj.Curve = curv;
                return returnobj;
            }
            return null;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Formatted with the current culture, so the decimal separator follows the user's
            // locale; meant for display, not for the device.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "({0}, {1}), {2} min, curve {3}", StartConcentration, EndConcentration, Duration, Curve);
        }
    }
}
