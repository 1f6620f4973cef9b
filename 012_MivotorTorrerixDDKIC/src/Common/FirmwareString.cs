namespace Mivotor.Torrerix.DDK.IC.Common
{
    using System;
    using System.Linq;

    /// <summary>
    /// Handle firmware string with non terminating null characters
    /// </summary>
    public class FirmwareString : ITransmittable, IConvertible
    {
        #region Private Data Members
        private byte[] m_Buffer;
        #endregion

        #region Static Readonly
        /// <summary>
        /// Both hold an all-blank 32-byte string. ToString trims only '\0', so this text is 32
        /// spaces and not empty.
        /// </summary>
        public static readonly string EmptySerialNumber = new FirmwareString(32).ToString();
        public static readonly FirmwareString EmptySerialNumberFirmwareString = new FirmwareString(32);
        public static readonly FirmwareString SimulationFirmwareString = new FirmwareString(CommonStringId.Simulation.ToString(), 32);
        #endregion 

        #region FirmwareString
        /// <summary>
        /// Constructor for an empty string (Blank and not null)
        /// </summary>
        /// <param name="length">Length of firmware variable</param>
        public FirmwareString(int length)
        {
            m_Buffer = new byte[length];

            // CB Serial numbers are all spaces
            // if length is 32 then this obj represents some kind of serial number.
            if (length == 32)
            {
                for (int i = 0; i < m_Buffer.Length; i++)
                {
                    m_Buffer[i] = CommonConstants.ASCII_Char_Blank;
                }
            }
        }

        /// <summary>
        /// Constructor bytes only
        /// </summary>
        /// <param name="data">Bytes in the string</param>
        public FirmwareString(byte[] data)
            : this(data, data.Length)
        {
        }

        /// <summary>
        /// Constructor string only
        /// </summary>
        /// <param name="value">String of the firmware variable</param>
        public FirmwareString(string value)
            : this(value, value.Length)
        {
        }

        /// <summary>
        /// Constructor bytes and length
        /// </summary>
        /// <param name="data">Firmware variable of the firmware variable</param>
        /// <param name="length">Length of the firmware variable</param>
        public FirmwareString(byte[] data, int length)
            : this(length)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Input longer than the buffer is cut off. Shorter input keeps the initial fill, which
            // is blanks for 32 and zeros otherwise.
            Array.Copy(data, m_Buffer, Math.Min(Size, data.Length));
        }

        /// <summary>
        /// Constructor string and length
        /// </summary>
        /// <param name="value">String of the firmware variable</param>
        /// <param name="length">Length of the firmware variable</param>
        /// <exception cref="ArgumentNullException"></exception>
        public FirmwareString(string value, int length)
            : this(length)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Each char is cast to one byte. Characters above 255 lose their high byte.
            byte[] data = value.ToCharArray().Select(c => (byte)c).ToArray();
            Array.Copy(data, m_Buffer, Math.Min(Size, data.Length));
        }

        /// <summary>
        /// Constructor with a fill character for the unused part
        /// </summary>
        /// <param name="value">the string value</param>
        /// <param name="firmwareSize">firmware Size</param>
        /// <param name="fillChar">fill character</param>
        public FirmwareString(string value, int firmwareSize, char fillChar)
        {
            // value is not null-checked, so null throws when ToCharArray is called.
            m_Buffer = Enumerable.Repeat((byte)fillChar, firmwareSize).ToArray();
            byte[] data = value.ToCharArray().Select(c => (byte)c).ToArray();
            Array.Copy(data, m_Buffer, Math.Min(Size, data.Length));
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Returns the FirmwareString in a string format.
        /// Trims null characters off the end of the string.
        /// </summary>
        /// <returns>FirmwareString in a string format.</returns>
        public override string ToString()
        {
            string output = new string(m_Buffer.Select(b => (char)b).ToArray());
            // Only trailing nulls are removed. Blank padding stays in the result.
            return output.TrimEnd('\0');
        }

        /// <summary>
        /// Returns the FirmwareString in a string format.
        /// Trims specifiec characters off the end of the string.
        /// </summary>
        /// <param name="trimCharacters">Characters to trim off the string.</param>
        /// <returns>FirmwareString in a string format.</returns>
        public string ToString(char[] trimCharacters)
        {
            string output = new string(m_Buffer.Select(b => (char)b).ToArray());
            return output.TrimEnd(trimCharacters);
        }

        /// <summary>
        /// Returns the FirmwareString in byte array format
        /// </summary>
        /// <returns>FirmwareString in byte array format</returns>
        public byte[] ToBytes()
        {
            // This returns the internal array itself, so any change a caller makes changes this
            // object too. The shared static instances are affected in the same way.
            return m_Buffer;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Size of the firmware string
        /// </summary>
        public int Size
        {
            get { return m_Buffer.Length; }
        }

        /// <summary>
        /// Firmware string in string format
        /// </summary>
        private IConvertible Convertible
        {
            // All IConvertible calls parse the trimmed text. For example "12" gives ToInt32 = 12,
            // and non-numeric text throws FormatException.
            get { return ToString(); }
        }
        #endregion

        #region IConvertible Methods

        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            return Convertible.ToBoolean(provider);
        }

        public char ToChar(IFormatProvider provider)
        {
            return Convertible.ToChar(provider);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return Convertible.ToSByte(provider);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return Convertible.ToByte(provider);
        }

        public short ToInt16(IFormatProvider provider)
        {
            return Convertible.ToInt16(provider);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return Convertible.ToUInt16(provider);
        }

        public int ToInt32(IFormatProvider provider)
        {
            return Convertible.ToInt32(provider);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return Convertible.ToUInt32(provider);
        }

        public long ToInt64(IFormatProvider provider)
        {
            return Convertible.ToInt64(provider);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return Convertible.ToUInt64(provider);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return Convertible.ToSingle(provider);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return Convertible.ToDouble(provider);
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return Convertible.ToDecimal(provider);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return Convertible.ToDateTime(provider);
        }

        public string ToString(IFormatProvider provider)
        {
            return Convertible.ToString(provider);
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return Convertible.ToType(conversionType, provider);
        }
        #endregion
    }
}
