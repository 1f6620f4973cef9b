/*
 * Turns a firmware manufacturing-date field into a short date string on a string property. The
 * constructor fixes the field length, and TryUpdatePropertyFromBytes reads that many characters
 * through a FirmwareString. GetDateTime then splits the integer value into year, month and day,
 * and Get4LetterYear picks the century from the current clock year. A value that fails to parse or
 * is not a valid date leaves the property empty instead of raising an error.
 */
using System;
using System.Linq;
using CmHelpers;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// This class defines the formats of manufacturing date.
    /// </summary>
    public class ManufacturingDatePropertyConverter : FirmwareStringPropertyConverter
    {
        private static readonly int YYMMDDLength = 6;
        /// <summary>
        /// Get4LetterYear keeps a two-digit year in the current century unless it is 90 or more
        /// below the current two-digit year.
        /// </summary>
        private static readonly int s_BestUsedPeriod = 10;

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        private ManufacturingDateFormat Format
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturingDatePropertyConverter"/> class.
        /// </summary>
        /// <param name="format">The format.</param>
        public ManufacturingDatePropertyConverter(ManufacturingDateFormat format)
        {
            Format = format;
            // Both branches set six characters, so every format is read as six characters.
            switch (format)
            {
                case ManufacturingDateFormat.YYMMDD:
                    Length = YYMMDDLength;
                    break;
                default:
                    Length = YYMMDDLength;
                    break;
            }
        }


        /// <summary>
        /// Tries the update property from bytes.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">
        /// property
        /// or
        /// bytes
        /// </exception>
        public override bool TryUpdatePropertyFromBytes(IProperty property, byte[] bytes)
        {
            // Null arguments throw, but a property that is not a string property only makes the
            // method return false.
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            IStringProperty p = property as IStringProperty;
            if (p != null)
            {
                FirmwareString fs = new FirmwareString(bytes, Length);
                DateTime? dt = GetDateTime(fs);
                // When parsing fails, the property is set to an empty string and the method still
                // returns true.
                p.Update(!dt.HasValue ? string.Empty : dt.Value.ToShortDateString());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the date time.
        /// </summary>
        /// <param name="firmwareString">The firmware string.</param>
        /// <returns></returns>
        private DateTime? GetDateTime(FirmwareString firmwareString)
        {
            DateTime? returndate = null;
            try
            {
                switch (Format)
                {
                    case ManufacturingDateFormat.YYMMDD:
                        {
                            // Integer division splits the digits, so a leading zero lost here does
                            // no harm: 070512 reads as 70512, giving year 7, month 5 and day 12.
                            int yymmdd = firmwareString.ToInt32(System.Globalization.CultureInfo.CurrentUICulture);
                            int remainder;
                            int low;
                            int mid;
                            low = (int)Math.DivRem(yymmdd, (int)10000, out remainder);
                            mid = (int)Math.DivRem(remainder, (int)100, out remainder);
                            // A month or day out of range makes this constructor throw, and the
                            // empty catch below turns that into a null result.
                            returndate = new DateTime(Get4LetterYear(low), mid, remainder);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
            return returndate;
        }

        /// <summary>
        /// Gets the 4 letter year.
        /// </summary>
        /// <param name="manufreatureTwoLetterYear">The two letter manufacturing year.</param>
        /// <returns></returns>
        private static int Get4LetterYear(int manufreatureTwoLetterYear)
        {
            DateTime now = DateTime.Now;

            int twoLetterYear;
            twoLetterYear = Convert.ToInt32(now.Year.ToString(System.Globalization.CultureInfo.CurrentCulture).Substring(2, 2));

            int carryOver;
            // With the clock year ending in 95 and an input of 03, 95 - 3 = 92 is not below 90, so
            // the next century is used. An input of 90 gives 5, so it stays in the current
            // century.
            if ((twoLetterYear - manufreatureTwoLetterYear) < 100 - s_BestUsedPeriod)
            {
                carryOver = 0;
            }
            else
            {
                carryOver = 1;
            }

            int firstTwoNumbers;
            firstTwoNumbers = Convert.ToInt32(now.Year.ToString(System.Globalization.CultureInfo.CurrentCulture).Substring(0, 2));


            int return4LetterYear;
            return4LetterYear = ((firstTwoNumbers + carryOver) * 100) + manufreatureTwoLetterYear;
            return return4LetterYear;

        }
    }
}
