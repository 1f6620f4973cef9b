using System;
using System.Linq;
using System.Globalization;

namespace Mivotor.Common.ReportFormula
{
	/// <summary>
	/// Represents a <see cref="System.DateTimeOffset"/> value, used within the Chromeleon environment.
	/// </summary>
	/// <remarks>
	/// A flag is used internally to indicate that this DateTimeOffset object represents a DateTime which was specified as being UTC,
	/// but for which the time zone offset is unknown, which corresponds to using <see cref="DateTimeKind.Utc"/>
	/// For example, this is the situation when using the CM7 data report actual function to retrieve the data acquisition time.
	/// In this case, <see cref="ReportDateTimeOffset"/> values can only be compared to other DateTimeOffset values indicating the same situation.
	/// If the flag indicating that the time zone offset is unknown is false, then comparisons can be made with any DateTimeOffset values.
	/// In other words, the comparison is based on the actual moment this DateTimeObject represents based on DateTime and TimeZoneOffset,
	/// unless the IsUnknownTimeOffset flag is set.
	/// </remarks>
	public struct ReportDateTimeOffset : IComparable<ReportDateTimeOffset>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportDateTimeOffset"/> struct.
		/// </summary>
		/// <param name="dateTimeOffset">The DateTimeOffset value to wrap. </param>
		/// <param name="isUnknownTimeOffset">A flag indicating whether the wrapped TimeZoneOffset is invalid and should be ignored.
		/// This flag should be true if <see cref="DateTimeOffset"/> is a DateTimeOffset created for a DateTime with Kind = UTC
		/// but for which we do not actually know the time zone offset.</param>
		public ReportDateTimeOffset(DateTimeOffset dateTimeOffset, bool isUnknownTimeOffset) : this()
		{
			this.DateTimeOffset = dateTimeOffset;
			this.IsUnknownTimeOffset = isUnknownTimeOffset;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportDateTimeOffset"/> struct.
		/// </summary>
		/// <param name="value">The DateTime description value which will be wrapped and converted to DateTimeOffset.</param>
		/// <remarks>
		/// A DateTime value with Kind = Unspecified indicates a time zone offset of 0 and the IsUnknownTimeOffset flag is set to true.
		/// </remarks>
		public ReportDateTimeOffset(DateTime value) : this()
		{
			// Only Unspecified marks the offset as unknown. A Utc DateTime gets a known zero
			// offset, and a Local one gets the machine's local offset.
			if (value.Kind == DateTimeKind.Unspecified)
			{
				// For a DateTime with unspecified kind, we assume a DateTimeOffset with offset of zero,
				// and set the flag indicating the time zone offset is unknown.
				this.DateTimeOffset = new DateTimeOffset(value, TimeSpan.Zero);
				// The raw wall-clock value is kept unchanged with a zero offset. The flag makes
				// the conversions, comparisons and formatting below ignore that offset.
				this.IsUnknownTimeOffset = true;
			}
			else
			{
				// The DateTimeOffset(DateTime) constructor takes its offset from Kind: zero for
				// Utc, and the local offset at that moment for Local.
				this.DateTimeOffset = new DateTimeOffset(value);
			}
		}

		/// <summary>
		/// Gets the DateTimeOffset value that is being wrapped.
		/// </summary>
		public DateTimeOffset DateTimeOffset { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the time zone offset of the contained <see cref="DateTimeOffset"/> value is invalid.
		/// This will be true if the wrapped DateTimeOffset value is created from a DateTime with Kind = Utc,
		/// but for which the actual time zone offset is unknown.
		/// </summary>
		public bool IsUnknownTimeOffset { get; private set; }

		/// <summary>
		/// Gets a <see cref="DateTime"/> value that represents the date and time of this ReportDateTimeOffset,
		/// expressed in terms of the time bases as passed in the constructor.
		/// </summary>
		/// <value>The date time.</value>
		/// <remarks>
		/// This property is not adjusted to reflect the IsUnknownTimeOffset flag in any way.
		/// </remarks>
		public DateTime DateTime
		{
			// DateTimeOffset.DateTime always has Kind Unspecified, which the conversions below
			// rely on.
			get { return this.DateTimeOffset.DateTime; }
		}

		/// <summary>
		/// Gets the DateTime value that results from combining the UTC of this instance and the underlying <see cref="DateTimeOffset"/> value
		/// with the <see cref="DateTimeKind"/> value set to Utc.
		/// </summary>
		/// <value>The UTC date time.</value>
		/// <remarks>
		/// This property respects the IsUnknownTimeOffset flag (as does the <see cref="LocalDateTime"/> property).
		/// </remarks>
		public DateTime UtcDateTime
		{
			get
			{
				// With an unknown offset, the raw value is treated as machine-local time. On a
				// UTC+1 machine, a raw 10:00 becomes 09:00 UTC. Two unknown values therefore keep
				// their relative order, and each is placed in time as if it were local.
				if (this.IsUnknownTimeOffset)
					return DateTime.ToUniversalTime();
				return this.DateTimeOffset.UtcDateTime;
			}
		}

		/// <summary>
		/// Gets the DateTime value that results from combining the local time equivalent to this instance and the underlying <see cref="DateTimeOffset"/> value
		/// with the <see cref="DateTimeKind"/> value set to Local.
		/// </summary>
		/// <value>The local date time.</value>
		/// <remarks>
		/// This property respects the IsUnknownTimeOffset flag (as does the <see cref="UtcDateTime"/> property).
		/// </remarks>
		public DateTime LocalDateTime
		{
			get
			{
				// No conversion is done here: the raw wall-clock time is only labelled Local.
				if (this.IsUnknownTimeOffset)
					return DateTime.SpecifyKind(this.DateTime, DateTimeKind.Local);
				return this.DateTimeOffset.LocalDateTime;
			}
		}

		/// <summary>
		/// Gets the date time used for comparisons.
		/// </summary>
		/// <value>The comparison date time.</value>
		/// <remarks>
		/// When the IsUnknownTimeOffset flag is set and one of the objects is not unknown, we need to use something that sorts reasonably
		/// when using methods that compare one DateTime to another directly.  Ideally this should be the local time, because the
		/// current time shown by the Windows user is local time.  However, the problem is that with DST switchover in a timezone that
		/// has a -5 UTC offset, there will be two times of day for which we cannot guarantee what the right local time is.  This could
		/// lead to different execution points being missed.  So we should use UTC for the moment as well.
		/// </remarks>
		private DateTime CompareTime
		{
			// Equality, hashing, ordering and subtraction all go through this one value so that
			// they stay consistent with each other.
			get { return this.UtcDateTime; }
		}

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/>, is equal to the current <see cref="T:System.Object"/>, favoring <see cref="T:ReportDateTimeOffset"/>
		/// for comparison.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		/// <returns>
		/// If the other object is a <see cref="T:ReportDateTimeOffset"/>, then the method will match only if the two dates and time represent the same moment.
		/// Otherwise, false is returned.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Only another ReportDateTimeOffset can be equal. A plain DateTime or DateTimeOffset
			// always gives false.
			if (!(obj is ReportDateTimeOffset))
				return false;

			var other = (ReportDateTimeOffset) obj;
			// DateTime.Equals compares ticks only, so the flag itself is not part of equality. An
			// unknown-offset value equals a known one when both map to the same UTC instant.
			return other.CompareTime.Equals(this.CompareTime);
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
		/// </returns>
		public override int GetHashCode()
		{
			// Built from the same CompareTime as Equals, so values that compare equal always hash
			// equally.
			return this.CompareTime.GetHashCode();
		}

		/// <summary>
		/// Converts the value of the current <see cref="ReportDateTimeOffset"/> object to its equivalent string representation using the formatting conventions
		/// of the current culture.
		/// </summary>
		/// <returns>
		/// The string representation of the value of the current <see cref="ReportDateTimeOffset"/> object.
		/// </returns>
		/// <remarks>
		/// The format depends on the current culture settings.  The time displayed does respect the IsUnknownTimeOffset flag,
		/// meaning that the raw time (without time zone applied) is displayed.
		/// </remarks>
		public override string ToString()
		{
			// The current culture is applied here; the flag is handled in ToString(string,
			// IFormatProvider).
			return this.ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Converts the value of the current <see cref="ReportDateTimeOffset"/> object to its equivalent string representation using the specified format and the formatting conventions
		/// of the current culture.
		/// </summary>
		/// <returns>
		/// A string representation of value of the current <see cref="ReportDateTimeOffset"/> object as specified by <paramref name="format"/>.
		/// </returns>
		/// <remarks>
		/// The format depends on the current culture settings.  The time displayed does respect the IsUnknownTimeOffset flag,
		/// meaning that the raw time (without time zone applied) is displayed.
		/// </remarks>
		public string ToString(string format)
		{
			return this.ToString(format, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Converts the value of the current <see cref="ReportDateTimeOffset"/> object to its equivalent string representation using the
		/// specified format-specific culture formatting information.
		/// </summary>
		/// <param name="provider">An <see cref="IFormatProvider"/> object that supplies culture-specific formatting information.</param>
		/// <returns>
		/// The string representation of the value of the current <see cref="ReportDateTimeOffset"/> object as specified by <paramref name="provider"/>.
		/// </returns>
		/// <remarks>
		/// The time displayed does respect the IsUnknownTimeOffset flag, meaning that the raw time (without time zone applied) is displayed.
		/// </remarks>
		public string ToString(IFormatProvider provider)
		{
			// A null format means the general default pattern of DateTime or DateTimeOffset.
			return this.ToString(null, provider);
		}

		/// <summary>
		/// Converts the value of the current <see cref="ReportDateTimeOffset"/> object to its equivalent string representation using the
		/// specified culture-specific format information.
		/// </summary>
		/// <param name="format">A format string.</param>
		/// <param name="provider">An <see cref="IFormatProvider"/> object that supplies culture-specific formatting information.</param>
		/// <returns>
		/// The string representation of the value of the current <see cref="ReportDateTimeOffset"/> object as specified by <paramref name="format"/> and <paramref name="provider"/>.
		/// </returns>
		/// <remarks>
		/// The time displayed does respect the IsUnknownTimeOffset flag, meaning that the raw time (without time zone applied) is displayed.
		/// </remarks>
		public string ToString(string format, IFormatProvider provider)
		{
			// With an unknown offset, the raw value is formatted as a DateTime, so no offset
			// appears. A known offset is formatted through DateTimeOffset, whose patterns can
			// include the offset.
			if (this.IsUnknownTimeOffset)
				return this.DateTimeOffset.DateTime.ToString(format, provider);
			else
				return this.DateTimeOffset.ToString(format, provider);
		}

		/// <summary>
		/// Compares the current value per <see cref="DateTimeOffset.CompareTo(System.DateTimeOffset)"/>, unless the <see cref="IsUnknownTimeOffset"/>
		/// flag is set, in which case the UtcDateTime of both Dates is compared.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns></returns>
		public int CompareTo(ReportDateTimeOffset other)
		{
			// Values with mixed flags are ordered by their UTC instants, and an unknown value is
			// first converted as machine-local time.
			return this.CompareTime.CompareTo(other.CompareTime);
		}

		/// <summary>
		/// Operators that specify special processing for types with certain capabilities.
		/// </summary>
		public static bool operator ==(ReportDateTimeOffset first, ReportDateTimeOffset second)
		{
			// Goes through Equals, so a boxed copy is made on each comparison.
			return first.Equals(second);
		}

		/// <summary>
		/// Operators that specify special processing for types with certain capabilities.
		/// </summary>
		public static bool operator !=(ReportDateTimeOffset first, ReportDateTimeOffset second)
		{
			return !first.Equals(second);
		}

		/// <summary>
		/// Returns a new <see cref="ReportDateTimeOffset"/> object whose value is the sum of the date and time represented
		/// by this instance and the time interval represented by a specified <see cref="TimeSpan"/>. 
		/// The IsUnknownTimeOffset flag of this object is kept.
		/// </summary>
		/// <param name="timeSpan"> A positive or negative time interval.</param>
		/// <returns> An object whose value is the wrapped DateTimeOffset of this object combined with value of <paramref name="timeSpan"/>.</returns>
		public ReportDateTimeOffset Add(TimeSpan timeSpan)
		{
			// The wrapped offset is kept and only the instant moves. DateTimeOffset addition
			// throws ArgumentOutOfRangeException if the result falls outside the supported range.
			return new ReportDateTimeOffset(this.DateTimeOffset + timeSpan, this.IsUnknownTimeOffset);
		}

		/// <summary>
		/// Returns a <see cref="TimeSpan"/> that is the time interval between this <see cref="ReportDateTimeOffset"/> and <paramref name="other">another
		/// date and time`</paramref>. If the IsUnknownTimeOffset flag is set, the UtcDateTime of both objects is used.
		/// </summary>
		/// <param name="other">The other date time.</param>
		/// <returns></returns>
		public TimeSpan Subtract(ReportDateTimeOffset other)
		{
			// Uses UTC instants, so a DST change between the two values is reflected in the
			// result. For unknown offsets, this depends on the machine's local time zone.
			return this.CompareTime - other.CompareTime;
		}
	}
}
