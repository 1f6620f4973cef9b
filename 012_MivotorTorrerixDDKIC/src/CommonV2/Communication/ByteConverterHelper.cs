/*
 * Converts values to and from byte arrays by looking up a per-type converter pair in one of two
 * static tables. The built-in table writes numbers, bool and char as their ASCII text, passes byte
 * arrays through unchanged, and hands the firmware types to their own byte routines. Pairs
 * registered through SetCustomConverter go into a second table that is checked after the built-in
 * one, so they take over for that type. Both Try methods and GetConverter resolve through
 * TryGetConverter and report failure by return value or by exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>
    /// Provides common operations for reading and writing byte converters
    /// </summary>
    public static class ByteConverterHelper
    {
        /// <summary>
        /// Sets the toBytesConversion functions for your custom type.
        /// </summary>
        public static void SetCustomConverter<T>(Func<T, byte[]> toBytesConversion, Func<byte[], T> fromBytesConversion)
        {
            // Indexer assignment, so registering the same T again replaces the earlier pair
            // instead of throwing. Because lookup visits this table last, an entry here also hides
            // the built-in one, e.g. a custom int pair replaces the ASCII text form.
            s_CustomConverters[typeof(T)] = new ByteConverter<T>(toBytesConversion, fromBytesConversion);
        }

        public static bool TryConvertToBytes<TValue>(TValue value, out byte[] bytes)
        {
            IByteConverter<TValue> converter;
            if (TryGetConverter<TValue>(out converter))
            {
                // Any exception from the converter is swallowed without tracing and reported as
                // false with null bytes. A type with no converter takes the same path.
                try
                {
                    bytes = converter.ToBytes(value);
                    return true;
                }
                catch
                {
                }
            }
            // something went wrong
            bytes = null;
            return false;
        }

        /// <summary>
        /// Called as an extension on received bytes. For example, the ASCII bytes of "42" read as
        /// int yield 42, while "4x" makes Int32.Parse throw, which is traced and reported as false
        /// with default(TValue).
        /// </summary>
        public static bool TryConvertToValue<TValue>(this byte[] bytes, out TValue value)
        {
            IByteConverter<TValue> converter;
            if (TryGetConverter<TValue>(out converter))
            {
                try
                {
                    value = converter.FromBytes(bytes);
                    return true;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(String.Format("ByteConverterHelper.TryConvertToValue failed: {0}", ex.Message));
                }
            }
            // something went wrong
            value = default(TValue);
            return false;
        }

        /// <summary>
        /// Returns the projected converter for the given type, or throws an
        /// InvalidOperationException otherwise.
        /// </summary>
        public static IByteConverter<T> GetConverter<T>()
        {
            IByteConverter<T> converter;
            if (TryGetConverter<T>(out converter))
            {
                return converter;
            }
            // Reached only when neither table holds an entry for T.
            throw new InvalidOperationException("No known ByteConverter for this type.");
        }

        /// <summary>
        /// Looks up the converter for the given type; a custom converter takes
        /// precedence over a default one.
        /// </summary>
        private static bool TryGetConverter<TValue>(out IByteConverter<TValue> converter)
        {
            converter = null;
            // Both tables are scanned in full with no early exit, so a match in the custom table,
            // visited second, overwrites the one found in the defaults.
            foreach (Dictionary<Type, object> dictionary in s_Converters)
            {
                if (dictionary.ContainsKey(typeof(TValue)))
                {
                    // The as cast yields null if the stored object is not an
                    // IByteConverter<TValue>, and the method then returns false.
                    converter = dictionary[typeof(TValue)] as IByteConverter<TValue>;
                }
            }
            return (null != converter);
        }

        /// <summary>
        /// Filled only by SetCustomConverter, keyed by typeof(T).
        /// </summary>
        private static readonly Dictionary<Type, object> s_CustomConverters = new Dictionary<Type, object>();
        /// <summary>
        /// Numeric types are written as invariant-culture text, so 1.5 becomes "1.5" and never
        /// "1,5", and parsing uses the same culture. Bool is written as "True" or "False". The
        /// byte[] pair returns the very array it is given, and char[] maps each char through ASCII.
        /// </summary>
        private static readonly Dictionary<Type, object> s_DefaultConverters = new Dictionary<Type, object>
        {
            { typeof(byte), new ByteConverter<byte>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => Byte.Parse(Encoding.ASCII.GetString(val), CultureInfo.InvariantCulture)) },
            { typeof(bool), new ByteConverter<bool>(
                (val) => Encoding.ASCII.GetBytes(val.ToString()),
                (val) => Boolean.Parse(Encoding.ASCII.GetString(val))) },
            { typeof(char), new ByteConverter<char>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => Char.Parse(Encoding.ASCII.GetString(val))) },
            { typeof(double), new ByteConverter<double>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => Double.Parse(Encoding.ASCII.GetString(val), CultureInfo.InvariantCulture)) },
            { typeof(float), new ByteConverter<float>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => Single.Parse(Encoding.ASCII.GetString(val), CultureInfo.InvariantCulture)) },
            { typeof(int), new ByteConverter<int>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => Int32.Parse(Encoding.ASCII.GetString(val), CultureInfo.InvariantCulture)) },
            { typeof(long), new ByteConverter<long>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => Int64.Parse(Encoding.ASCII.GetString(val), CultureInfo.InvariantCulture)) },
            { typeof(short), new ByteConverter<short>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => Int16.Parse(Encoding.ASCII.GetString(val), CultureInfo.InvariantCulture)) },
            { typeof(uint), new ByteConverter<uint>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => UInt32.Parse(Encoding.ASCII.GetString(val), CultureInfo.InvariantCulture)) },
            { typeof(ulong), new ByteConverter<ulong>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => UInt64.Parse(Encoding.ASCII.GetString(val), CultureInfo.InvariantCulture)) },
            { typeof(ushort), new ByteConverter<ushort>(
                (val) => Encoding.ASCII.GetBytes(val.ToString(CultureInfo.InvariantCulture)),
                (val) => UInt16.Parse(Encoding.ASCII.GetString(val), CultureInfo.InvariantCulture)) },
            { typeof(byte[]), new ByteConverter<byte[]>(
                (val) => val,
                (val) => val) },
            { typeof(char[]), new ByteConverter<char[]>(
                (val) => Encoding.ASCII.GetBytes(val),
                (val) => Encoding.ASCII.GetChars(val)) },
            { typeof(FirmwareCalibrationData), new ByteConverter<FirmwareCalibrationData>(
                (val) => val.ToBytes(),
                FirmwareCalibrationData.FromBytes) },
            { typeof(FirmwareString), new ByteConverter<FirmwareString>(
                (val) => val.ToBytes(),
                (data) => new FirmwareString(data)) },
        };

        /// <summary>
        /// Declared after both tables because static field initializers run in textual order;
        /// placed earlier, it would capture null entries. The order, defaults first and custom
        /// second, gives custom pairs precedence in TryGetConverter.
        /// </summary>
        private static readonly Dictionary<Type, object>[] s_Converters = new[] { s_DefaultConverters, s_CustomConverters };
    }
}
