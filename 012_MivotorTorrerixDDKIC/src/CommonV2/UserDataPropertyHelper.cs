/*
 * Supports user data in two ways. UserDataHelper writes audit messages that name a user value, and
 * two property converters turn fixed-length firmware bytes into padded text for string properties.
 * PaddedFirmwareStringPropertyConverter decodes the bytes into a FirmwareString of the configured
 * length and pads the text to that length. LotNoPropertyConverter builds on that padded text and
 * rewrites its last digit through a character table.
 */
using System;
using System.Globalization;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    public class UserDataHelper
    {
        #region Internal Methods

        /// <summary>
        /// Both overloads log at the session audit level using the current culture. They produce
        /// "name: value" or, with a unit, "name: value unit".
        /// </summary>
        internal static void LogUserData<T>(IDevice device, UserDataName userDataName, T value)
        {
            device.AuditMessage(UserDataAuditLevel, string.Format(CultureInfo.CurrentCulture, s_LogUserDataFormat, userDataName, value));
        }

        internal static void LogUserData<T>(IDevice device, UserDataName userDataName, T value, string unit)
        {
            device.AuditMessage(UserDataAuditLevel, string.Format(CultureInfo.CurrentCulture, s_LogUserDataFormatHasUnit, userDataName, value, unit));
        }
        #endregion Internal Methods

        #region Constants

        private static readonly string s_LogUserDataFormat = "{0}: {1}";
        private static readonly string s_LogUserDataFormatHasUnit = "{0}: {1} {2}";

        /// <summary>
        /// The symbol level is daily and is used, for example, by the andromeda-only suppressor
        /// properties; logged messages use the session level.
        /// </summary>
        internal static readonly AuditLevel UserDataSymbolLevel = (AuditLevel)AuditLevelDDK.Daily;
        internal static readonly AuditLevel UserDataAuditLevel = (AuditLevel)AuditLevelDDK.Session;
        internal static readonly int TrendDataSecondsAfterTime0 = 30;
        internal static short InjectionIncrementParameter = 1;
        #endregion Constants
    }

    public class PaddedFirmwareStringPropertyConverter : FirmwareStringPropertyConverter
    {
        #region Public Constructors

        public PaddedFirmwareStringPropertyConverter(int length, Padding padding, char fillChar) : base(length)
        {
            Padding = padding;
            FillChar = fillChar;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Throws on a null property or null bytes. Returns false without changes when the property
        /// is not a string property; otherwise it updates the property and returns true.
        /// </summary>
        public override bool TryUpdatePropertyFromBytes(IProperty property, byte[] bytes)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            IStringProperty stringProperty = property as IStringProperty;
            if (stringProperty != null)
            {
                string paddedData = GetPaddedData(bytes);
                stringProperty.Update(paddedData);
                return true;
            }
            return false;

        }

        #endregion Public Methods

        #region Protected Methods

        protected string GetPaddedData(byte[] bytes)
        {
            FirmwareString fwString = new FirmwareString(bytes, Length);
            return GetPaddedData(Length, fwString.ToString(CultureInfo.InvariantCulture), Padding, FillChar);
        }

        /// <summary>
        /// Null or empty data throws, so bytes that decode to empty text fail here. Shorter text is
        /// filled up to length on the chosen side: length 5, "12", Front and '0' give "00012".
        /// Longer text is returned unchanged, and so is any text when padding is neither Front nor
        /// Back.
        /// </summary>
        protected static string GetPaddedData(int length, string data, Padding padding, char fillChar)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("data");
            }

            if (data.Length < length)
            {
                if (padding == Padding.Front)
                {
                    data = new string(fillChar, length - data.Length) + data;
                }
                else if (padding == Padding.Back)
                {
                    data = data + new string(fillChar, length - data.Length);
                }
            }

            return data;
        }

        #endregion Protected Methods

        #region Private Properties

        private Padding Padding { get; set; }
        private char FillChar { get; set; }

        #endregion Private Properties
    }

    public class LotNoPropertyConverter : PaddedFirmwareStringPropertyConverter
    {
        #region Public Constructors

        public LotNoPropertyConverter(int length, Padding padding, char fillChar, char[] conversionTable) : base(length, padding, fillChar)
        {
            if (conversionTable == null)
            {
                throw new ArgumentNullException("conversionTable");
            }
            ConversionTable = conversionTable;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Returns true for any string property, even when it leaves the property unchanged. That
        /// happens when the padded text is not exactly Length long or its last digit is past the
        /// end of the table.
        /// </summary>
        public override bool TryUpdatePropertyFromBytes(IProperty property, byte[] bytes)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            IStringProperty stringProperty = property as IStringProperty;
            if (stringProperty != null)
            {
                string data = GetPaddedData(bytes);
                // With length 6 and text 123452, the last digit is 2, so the result is 12345
                // followed by ConversionTable[2], which is B with the default table. A last digit
                // of 0 is simply dropped, giving 12345.
                int dataValue = data[Length - 1] - '0'; // Convert ASCII character to integer by subtracting ASCII '0'
                string dataToUpdate = string.Empty;
                if ((data.Length == Length) && (ConversionTable != null) && (dataValue < ConversionTable.Length))
                {
                    dataToUpdate = data.Substring(0, data.Length - 1);
                    if (dataValue > 0)
                    {
                         dataToUpdate += ConversionTable[data[Length - 1] - '0'];
                    }
                }

                if (!string.IsNullOrEmpty(dataToUpdate))
                {
                    stringProperty.Update(dataToUpdate);
                }

                return true;
            }
            return false;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Digits 1 to 9 map to A to I. Index 0 is never appended, because only values above 0 read
        /// the table.
        /// </summary>
        public static readonly char[] DefaultConversionTable = { ' ', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I' };

        #endregion Public Properties

        #region Private Properties

        private char[] ConversionTable { get; set; }

        #endregion Private Properties
    }
}
