using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Mivotor.Torrerix.DDK.IC.Common.Properties;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "OneWired controller Date and Time Constants")]
    public static class DateTimeHelper
    {

        /// <summary>
        /// Default date format used to display the date
        /// </summary>
        public const string DefaultDateTimeFormat = "g";
        /// <summary>
        /// Number of seconds in a minute
        /// </summary>
        public const int SecondsPerMinute = 60;
        private static readonly uint s_CapillaryEGCTotalDays = 548;
        private static readonly uint s_MinCapillaryEGCDate = 1;
        private static readonly string m_DefaultTimeDisplay = "0:00";
        private static DateTime m_InitialModuleReleaseDate = new DateTime(1990, 1, 1, 12, 0, 0, DateTimeKind.Utc);
        private static int s_TestBoxEgcYear = 88;
        private static int s_TestBoxEgcMonth = 8;
        private static int s_TestBoxEgcDate = 8;
        /// <summary>
        /// Date format used to display a date without time
        /// </summary>
        public static readonly string DateTimeDateFormat = "d";
        /// <summary>
        /// Text displayed when no valid date is available
        /// </summary>
        public static readonly string Dashes = "---";
        private static readonly int s_EgcNumberLength = 12;
        private static readonly int s_EgcDateInfoLength = 2;
        private static readonly int s_EgcYearIndex = 0;
        private static readonly int s_EgcMonthIndex = 2;
        private static readonly int s_EgcDateIndex = 5;
        private static readonly int s_YearFactor = 100;
        private static readonly int s_EgcExpiredYear = 2;

        //Wrong intialize date value for uint date.
        private static readonly uint s_WrongInitialDate = uint.MaxValue;

        /// <summary>
        /// Gets the displayable string in [m:ss] format.
        /// </summary>
        /// <param name="timeInSeconds">The time in seconds to be converted.</param>
        /// <returns>
        /// returns "0:00" if timeInSeconds is not positive. otherwise returns displayable srting
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "Not applicable")]
        public static string DisplayTimeInMinuteSecond(int timeInSeconds)
        {
            string timeDisplay = m_DefaultTimeDisplay;
            if (timeInSeconds > 0)
            {
                string minutes = (timeInSeconds / SecondsPerMinute).ToString();
                // The seconds are padded to two digits, so 65 seconds shows as "1:05".
                string seconds = (timeInSeconds % SecondsPerMinute).ToString();
                timeDisplay = string.Format(CultureInfo.CurrentCulture, "{0}:{1}", minutes,
                    seconds.PadLeft(2, '0'));
            }

            return timeDisplay;
        }

        /// <summary>
        /// Gets the number of seconds from the minute & seconds string
        /// </summary>
        /// <param name="displayTimeInMinuteSecond">String in [m:ss] format</param>
        /// <returns>returns -1 if string is not in [m:ss] format.</returns>
        public static int TimeInSeconds(string displayTimeInMinuteSecond)
        {
            if (string.IsNullOrEmpty(displayTimeInMinuteSecond))
            {
                throw new ArgumentNullException("displayTimeInMinuteSecond");
            }

            var timeInSeconds = -1;
            // The only check is that there are exactly two parts, so "90:00" and "1:75" are
            // accepted and summed as they are.
            var temp = displayTimeInMinuteSecond.Split(new[] { ':' });
            if (temp.Length == 2)
            {
                // Unlike the -1 case, parts that are not numbers make int.Parse throw rather than
                // return -1.
                timeInSeconds = (int.Parse(temp[0]) * SecondsPerMinute) + int.Parse(temp[1]);
            }

            return timeInSeconds;
        }

        /// <summary>
        /// Get the difference in DateTime between the module installation date and the input date.
        /// This method is intended to be used only for recording module firmware date and time.
        /// </summary>
        /// <param name="date">Date string in User's DateTimeFormat(short):
        /// 01/01/1990 18:01 or 18:01 1/1/1990 </param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public static uint GetFirmwareDateTimeOffsetMinutes(string date)
        {
            if (string.IsNullOrEmpty(date))
            {
                throw new ArgumentNullException("date");
            }

            DateTime inputDate;
            bool isConverted = DateTime.TryParse(date, CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out inputDate);

            // Text that cannot be parsed returns 0, which the display methods show as dashes.
            uint offsetMinutes = 0;
            if (isConverted)
            {
                //Get difference in UTC time, irrespective of current machine time-zone
                offsetMinutes = (uint)(inputDate.ToUniversalTime() - m_InitialModuleReleaseDate).TotalMinutes;
            }
            return offsetMinutes;
        }

        /// <summary>
        /// Convert the DateTime value in the format (Date and Time since 1990) to display on the UI in DateTime format.
        /// This method is intended to be used only for displaying module firmware date and time to the user.
        /// </summary>
        /// <param name="date">DateTime in minutes starting from 1990</param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public static string GetFirmwareDateTimeString(uint date, string format = DefaultDateTimeFormat)
        {
            string dateToDisplay = Dashes;

            // 0 and uint.MaxValue both mean no date was recorded, so dashes are shown.
            if (date > 0 && date != s_WrongInitialDate)
            {
                //Date is in UTC since srart of 1990
                DateTime dateTime = m_InitialModuleReleaseDate.AddMinutes(date);

                //Convert it to local time zone
                dateToDisplay = dateTime.ToLocalTime().ToString(format, DateTimeFormatInfo.CurrentInfo);
            }
            return dateToDisplay;
        }

        /// <summary>
        /// Converts DateTime to Date string, which does not include Time.
        /// </summary>
        /// <param name="date">DateTime in UTC since 1990</param>
        /// <returns>Date in UserDateFormatSmall</returns>
        [CLSCompliant(false)]
        public static string GetFirmwareDateString(uint date)
        {
            return GetFirmwareDateTimeString(date, DateTimeDateFormat);
        }

        /// <summary>
        /// Get the difference in DateTime between the module installation date and the input date.
        /// This method is intended to be used only for recording module firmware date and time.
        /// This will accept a date string value of "---" which corresponds to the current time. This will not validate the
        /// date string if it is not a valid date string.
        /// </summary>
        /// <param name="date">Date string in User's DateTimeFormat(short):
        /// 01/01/1990 18:01 or 18:01 1/1/1990 </param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public static uint GetFirmwareDateTimeOffsetMinutesAcceptDefaultDate(string date)
        {
            if (string.IsNullOrEmpty(date))
            {
                throw new ArgumentNullException("date");
            }

            // The dashes text stands for the current time, matching what GetFirmwareDateTimeString
            // shows for an unset date.
            if (!date.Equals(Dashes))
            {
                return GetFirmwareDateTimeOffsetMinutes(date);
            }

            return GetFirmwareDateTimeNowOffsetMinutes;
        }

        /// <summary>
        /// Get the difference in DateTime between the module installation date and Now.
        /// This method is intended to be used only for reading module firmware date and time.
        /// You can use GetFirmwareDateTimeString to get the string represration of this value.
        /// </summary>
        [CLSCompliant(false)]
        public static uint GetFirmwareDateTimeNowOffsetMinutes
        {
            get
            {
                // Minutes since the 1990 base, counted in UTC so that the machine's time zone does
                // not shift the stored value.
                return (uint)(DateTime.UtcNow - m_InitialModuleReleaseDate).TotalMinutes;
            }
        }

        /// <summary>
        /// Gets the ole automation date.
        /// </summary>
        /// <param name="dateTime">The date time to be converted.</param>
        ///<returns></returns>
        public static uint GetOleAutomationDate(DateTime dateTime)
        {
            double dateInDouble = s_MinCapillaryEGCDate;
            try
            {
                // ToOADate counts whole days since 30 December 1899. Rounding to the nearest whole
                // number means times from noon onward count as the next day.
                dateInDouble = dateTime.ToOADate();
            }
            catch (OverflowException)
            {
                // A date that OLE automation cannot represent falls back to 1, the smallest valid
                // EGC date.
                dateInDouble = s_MinCapillaryEGCDate;
            }
            return (uint)Math.Round(dateInDouble, 0);
        }

        /// <summary>
        /// Gets the one wired today date.
        /// </summary>
        /// <returns></returns>
        public static uint GetOneWiredTodayDate()
        {
            return GetOleAutomationDate(DateTime.Now);
        }

        /// <summary>
        /// the passed day since OneWire password avtivated.
        /// </summary>
        /// <returns></returns>
        private static uint GetCapillaryEGCDaysPassed(uint activationDate)
        {
            activationDate = CheckToConvertActivationDate(activationDate);
            if (activationDate == 0)
            {
                return 0;
            }
            // Unsigned subtraction: if the activation date is later than today, for example after
            // a clock reset, this wraps to a very large value instead of going negative.
            uint daysPassed = GetOneWiredTodayDate() - activationDate;
            return daysPassed;
        }

        /// <summary>
        /// Gets the string representation of NumberSpecificCapillaryExpirationDate
        /// </summary>
        public static string GetCapillaryEGCExpirationDateString(this uint activationDate, double remainingPercentage)
        {
            activationDate = CheckToConvertActivationDate(activationDate);
            // A percentage above 100 is treated as 100, so it never produces a negative divisor in
            // the expiry calculation.
            remainingPercentage = Math.Min(100.0, remainingPercentage);
            try
            {
                return GetOneWiredDateString(GetCapillaryEGCExpirationDate(activationDate, remainingPercentage));
            }
            catch (ArgumentException)
            {
            }
            // If formatting fails, the not-applicable text is shown instead.
            return Resources.NotApplicable;
        }

        /// <summary>
        /// Gets the analytical EGC expiration date from the date encoded in the EGC number.
        /// Returns null if the EGC number is blank or not applicable.
        /// </summary>
        public static DateTime? GetAnalyticalEgcExpirationDate(string egcNumber)
        {
            if (string.IsNullOrEmpty(egcNumber))
            {
                throw new ArgumentOutOfRangeException("egcNumber");
            }
            bool isNotApplicable = string.Equals(egcNumber, Resources.NotApplicable, StringComparison.CurrentCultureIgnoreCase);
            // Numbers shorter than 12 characters are rejected, except for the not-applicable text,
            // which is allowed through so that it can return null below.
            if (egcNumber.Length < s_EgcNumberLength && !isNotApplicable)
            {
                throw new InvalidOperationException("egcNumber");
            }
            // A number made only of spaces trims to empty and is treated as blank.
            string validEgc = egcNumber.TrimEnd(' ');
            if (String.IsNullOrEmpty(validEgc) || isNotApplicable)
            {
                return null;
            }
            // Fixed positions in the number: the year is characters 0-1, the month 2-3 and the day
            // 5-6. Non-digit text here makes Convert throw FormatException.
            int year = Convert.ToInt32(egcNumber.Substring(s_EgcYearIndex, s_EgcDateInfoLength));
            int month = Convert.ToInt32(egcNumber.Substring(s_EgcMonthIndex, s_EgcDateInfoLength));
            int date = Convert.ToInt32(egcNumber.Substring(s_EgcDateIndex, s_EgcDateInfoLength));
            DateTime nowDateTime = DateTime.Now;
            int baseYear = nowDateTime.Year / s_YearFactor * s_YearFactor + year;
            bool isTestBoxEgc = (year == s_TestBoxEgcYear && month == s_TestBoxEgcMonth && date == s_TestBoxEgcDate);
            // A two-digit year that would land in the future is taken as the previous century,
            // then two years are added for the expiry. Example: in 2024, year "23" gives 2023 + 2
            // = 2025, while "99" gives 2099, which is moved to 1999 and becomes 2001. The test box
            // date 88-08-08 is never moved back.
            year = ((baseYear > nowDateTime.Year) && (!isTestBoxEgc) ? baseYear - s_YearFactor : baseYear) + s_EgcExpiredYear;
            return new DateTime(year, month, date);
        }

        /// <summary>
        /// Gets the string representation of analytical egc expiration date in the short date format
        /// of the current user.
        /// </summary>
        /// <param name="egcNumber">egc number</param>
        /// <returns>a string representation of analytical EGC expiration date.</returns>
        public static string GetAnalyticalEgcExpirationDateString(this string egcNumber)
        {
            var cfr = GetAnalyticalEgcExpirationDate(egcNumber);
            if (cfr == null)
            {
                return Resources.NotApplicable;
            }
            return cfr.Value.ToString(DateTimeDateFormat, DateTimeFormatInfo.CurrentInfo);
        }

        public static int GetAnalyticalEGCRemainingDays(this string egcNumber)
        {
            var expirationDate = GetAnalyticalEgcExpirationDate(egcNumber);

            if(expirationDate == null)
            {
                // int.MinValue marks a blank or not-applicable number, so callers can tell it
                // apart from a real negative day count.
                return int.MinValue;
            }

            // The cast truncates toward zero, so a partial day left is reported as 0.
            var remainingDays = (int)(expirationDate.Value - DateTime.Now).TotalDays;
            return remainingDays;
        }

        /// <summary>
        /// Gets the string representation of <see cref="uint"/> date
        /// </summary>
        public static string GetOneWiredDateString(this uint date)
        {
            return GetOneWiredDateString(date, DateTimeDateFormat);
        }

        /// <summary>
        /// Gets the string representation of <see cref="uint"/> date with the given format.
        /// </summary>
        public static string GetOneWiredDateString(this uint date, string format)
        {
            string dateToDisplay = Resources.NotApplicable;

            if (date > 0 && date != s_WrongInitialDate)
            {
                try
                {
                    // The value is an OLE automation day count; values out of its range throw, and
                    // the not-applicable text is kept.
                    DateTime dateTime = DateTime.SpecifyKind(DateTime.FromOADate(date), DateTimeKind.Local);
                    dateToDisplay = dateTime.ToLocalTime().ToString(format, DateTimeFormatInfo.CurrentInfo);
                }
                catch (ArgumentException)
                {
                }
            }
            return dateToDisplay;
        }

        private static uint CheckToConvertActivationDate(uint activationDate)
        {
            return activationDate;
        }

        private static uint GetDefaultExpirationDate()
        {
            return GetOneWiredTodayDate() + s_CapillaryEGCTotalDays;
        }

        private static uint GetCapillaryEGCExpirationDate(uint activationDate, double remainingPercentage)
        {
            activationDate = CheckToConvertActivationDate(activationDate);

            // With no activation date, or activation today, no days have passed to project from,
            // so the full life counted from today is returned.
            if (activationDate == 0 || activationDate == GetOneWiredTodayDate()) 
            {
                return GetDefaultExpirationDate();
            }

            remainingPercentage = Math.Min(100.0, remainingPercentage);

            uint passedDays = GetCapillaryEGCDaysPassed(activationDate);

            // Once more than 548 days have passed, the usage projection no longer matters and the
            // date-based limit is returned directly.
            if (passedDays > s_CapillaryEGCTotalDays)
            {
                return activationDate + s_CapillaryEGCTotalDays;
            }

            uint expirationByDate = activationDate + s_CapillaryEGCTotalDays;
            // Days implied by the usage rate: passed days divided by the fraction used. Example:
            // 50 days passed with 75% remaining gives 100 * 50 / 25 = 200 days. At 100% remaining
            // the divisor would be zero, so the full 548 days are used instead.
            uint totalDays = 100.0 == remainingPercentage || activationDate == 0 ? s_CapillaryEGCTotalDays : (uint)Math.Round(100.0 * passedDays / (100.0 - remainingPercentage), 0);
            // The earlier of the date-based limit and the usage-based projection wins, so the
            // result is never later than activation plus 548 days.
            return Math.Min(expirationByDate, activationDate + totalDays);
        }

        /// <summary>
        /// Gets the capillary EGC remaining days based on the activation date and remaining percentage. Pls be caution. 
        /// This method will check a scenario regarding clock reset. When customer resets his clock for any reason, daysUsed
        /// could be negative value. This could result in how remainingDays is calcuated.
        /// </summary>
        public static int GetCapillaryEGCRemainingDays(this uint activationDate, double remainingPercentage)
        {
            activationDate = CheckToConvertActivationDate(activationDate);

            remainingPercentage = Math.Min(100, remainingPercentage);
            uint expirationDate = GetCapillaryEGCExpirationDate(activationDate, remainingPercentage);
            uint todayDate = GetOneWiredTodayDate();
            // Both values are unsigned, so at or before today the difference wraps around; the
            // cast to int turns it back into zero or a negative day count.
            if (expirationDate <= todayDate)
            {
                return (int)(expirationDate - todayDate);
            }
            // Future expiries are capped at 548 remaining days.
            return (int)Math.Min(GetCapillaryEGCExpirationDate(activationDate, remainingPercentage) - GetOneWiredTodayDate(), s_CapillaryEGCTotalDays);
        }
    }
}
