/*
 * Parses, stores, evaluates and formats report formula elements, and supplies the number, date and
 * time-offset formatting they rely on. A FormattedReportFormula holds a formula with either a
 * quoted format string or a numeric format (decimal places plus a unit flag), and it can be read
 * from or written back to an element text like "{formula; format}". ToFormattedValue evaluates the
 * formula and any unit formula against a report object, and FormattedReportValue turns the result
 * into display text. FormatUtilities does the actual formatting through one shared, lazily created
 * F1Book whose cell (1,1) is used as scratch space, so every access to it is serialized on
 * m_SyncRoot.
 */
using System;
using System.Globalization;
using System.Threading;

using Formula1Type = CM7RE.F1BookClass;
using Mivotor.Common.Utilities;

namespace Mivotor.Common.ReportFormula
{
	/// <summary>
	/// A formula carries either FormatString (and optionally UnitFormula) or
	/// DecimalPlaces/AppendDefaultUnit; the constructors set one group, and numeric parsing clears
	/// FormatString so that the two groups never apply together.
	/// </summary>
	public class FormattedReportFormula
	{
		public string Formula { get; private set; }
		public string FormatString { get; private set; }
		public bool HasFormatString => FormatString != null;
		public string UnitFormula { get; private set; }
		public bool HasUnitFormula => UnitFormula != null;
		public int? DecimalPlaces { get; private set; }
		public bool? AppendDefaultUnit { get; private set; }

		public FormattedReportFormula(string formula, string format)
			: this(formula, format, null)
		{
		}

		public FormattedReportFormula(string formula, string format, string unitFormula)
		{
			if (formula == null)
				throw new ArgumentNullException("formula");

			// The formula is required, but the format and unit are optional; whitespace-only
			// values become null, so the Has* properties are false for them.
			Formula = formula.Trim();
			FormatString = TrimmedOrNullIfNullOrEmpty(format);
			UnitFormula = TrimmedOrNullIfNullOrEmpty(unitFormula);
		}

		/// <summary>
		/// FormatString and UnitFormula stay null here, so GetEffectiveFormat falls through to
		/// ComposeNumericFormat.
		/// </summary>
		public FormattedReportFormula(string formula, int decimalPlaces, bool appendDefaultUnit)
		{
			if (formula == null)
				throw new ArgumentNullException("formula");

			Formula = formula.Trim();
			DecimalPlaces = decimalPlaces;
			AppendDefaultUnit = appendDefaultUnit;
		}

		/// <summary>
		/// For example, "  " and "" both give null, and " 0.0 " gives "0.0".
		/// </summary>
		private static string TrimmedOrNullIfNullOrEmpty(string text)
		{
			string trimmed = TrimIfNotNull(text);
			if (string.IsNullOrEmpty(trimmed))
				trimmed = null;

			return trimmed;
		}

		private static string TrimIfNotNull(string text)
		{
			if (text != null)
				text = text.Trim();
			return text;
		}

		/// <summary>
		/// Examples: formula "A+B" with DecimalPlaces 2 and AppendDefaultUnit true gives "{A+B;
		/// 2u}". With no format at all it gives "{A+B}". A format string is written through
		/// StringHelper.Quote so that parsing can tell it from a numeric format.
		/// </summary>
		public string ToFormatElement()
		{
			string formula = Formula;
			string format = GetEffectiveFormat();
			
			if (format != null)
			{
				return string.Format("{{{0}; {1}}}", formula, format);
			}
			return string.Format("{{{0}}}", formula);
		}

		private string GetEffectiveFormat()
		{
			if (HasFormatString)
				return StringHelper.Quote(FormatString);

			return ComposeNumericFormat();
		}

		/// <summary>
		/// Returns null when no decimal places are set, even if AppendDefaultUnit is set, and so
		/// the element is written without a format part.
		/// </summary>
		private string ComposeNumericFormat()
		{
			string format = null;
			if (DecimalPlaces != null)
			{
				format = DecimalPlaces.ToString();
				if (AppendDefaultUnit ?? false)
					format += "u";
			}
			return format;
		}

		/// <summary>
		/// Format text that unquotes to a value is kept as a format string. Non-empty format text
		/// for which Unquote yields null is read as a numeric format such as "2u" instead.
		/// </summary>
		public static FormattedReportFormula ParseFromFormatElementFields(string formula, string format, string unit)
		{
			string quote = format != null ? StringHelper.Unquote(format.Trim()) : null;
			var retval = new FormattedReportFormula(formula, quote, unit);

			bool hasNonQuotedFormat = quote == null && !string.IsNullOrEmpty(format);
			if (hasNonQuotedFormat)
			{
				ParseNumericFormatToFormattedReportFormula(format, retval);
			}

			return retval;
		}

		private static void ParseNumericFormatToFormattedReportFormula(string format, FormattedReportFormula target)
		{
			int numDigits;
			bool addUnit;
			ParseNumericFormat(format, out numDigits, out addUnit);

			// An explicit unit formula wins, so the unit flag from the format text is only kept
			// when no unit formula was given.
			if (target.UnitFormula == null)
			{
				target.AppendDefaultUnit = addUnit;
			}

			target.DecimalPlaces = numDigits;
			// Clearing FormatString makes HasFormatString false, so later formatting uses
			// DecimalPlaces.
			target.FormatString = null;
		}

		/// <summary>
		/// Scans one index past the end, where the '\0' sentinel closes a number that ends the
		/// string. Trace for "2u": '2' starts a number; 'u' closes it, so numDigits is 2 and
		/// addUnit is true. The last number parsed wins ("2 5" gives 5), and values are clamped to
		/// 0..MaxNumDecimalPlaces ("99" gives 31). A number too long for int fails TryParse and
		/// leaves the earlier value. Any 'u' or 'd', in either case, sets addUnit, and that flag is
		/// never reset.
		/// </summary>
		public static void ParseNumericFormat(string format, out int numDigits, out bool addUnit)
		{
			if (format == null)
				throw new ArgumentNullException("format");

			numDigits = 0;
			addUnit = false;

			int numberStartIndex = 0;
			bool foundNumber = false;
			for (int i = 0; i <= format.Length; ++i)
			{
				char c = (i < format.Length) ? format[i] : '\0';
				if (char.IsDigit(c))
				{
					if (!foundNumber)
					{
						numberStartIndex = i;
						foundNumber = true;
					}
				}
				else
				{
					if (foundNumber)
					{
						string number = format.Substring(numberStartIndex, i - numberStartIndex);
						int result;
						if (int.TryParse(number, out result))
						{
							numDigits = Math.Min(Math.Max(0, result), FormatUtilities.MaxNumDecimalPlaces);
						}
					}

					addUnit = IsAddUnitOptionCharacter(c) || addUnit;
					foundNumber = false;
				}
			}
		}

		private static bool IsAddUnitOptionCharacter(char c)
		{
			return c == 'u' || c == 'U' || c == 'd' || c == 'D';
		}

		/// <summary>
		/// Text that starts with "{" is parsed as literal text that holds braced elements, and any
		/// other text is parsed as a bare formula element. Only the first formula the parser
		/// reports is returned, and the result is null if it reports none.
		/// </summary>
		public static FormattedReportFormula ParseFromFormatElement(string element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			string trimmedElement = element.Trim();

			var target = new SplitBySemicolonsTarget();
			var parser = new FormatFormulaParser(target);
			var startState = GetInitialState(trimmedElement);
			parser.Parse(trimmedElement, startState);

			return target.FormattedReportFormula;
		}

		private static FormatFormulaParser.State GetInitialState(string trimmedElement)
		{
			return trimmedElement.StartsWith("{")
				? FormatFormulaParser.State.LiteralText
				: FormatFormulaParser.State.FormattedReportFormula;
		}

		/// <summary>
		/// The unit formula is evaluated in the same context. A missing or non-string unit becomes
		/// an empty string, and then no unit is appended.
		/// </summary>
		internal FormattedReportValue ToFormattedValue(IReportObject context, FormatFormulaOptions options)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			ReportValue reportValue = EvaluateFormula(Formula, context);
			string unit = EvaluateUnitFormula(UnitFormula, context);

			return new FormattedReportValue(this, reportValue, unit, options);
		}

		private static string EvaluateUnitFormula(string unitFormulaCode, IReportObject context)
		{
			string unit = string.Empty;
			if (!string.IsNullOrEmpty(unitFormulaCode))
			{
				ReportValue unitResult = EvaluateFormula(unitFormulaCode, context);
				if (unitResult.IsString)
					unit = unitResult.StringValue;
			}
			return unit;
		}

		public ReportValue EvaluateFormula(IReportObject context)
		{
			return EvaluateFormula(Formula, context);
		}

		/// <summary>
		/// A result that is itself a report object is replaced by that object's default value, so
		/// callers only see plain values to format.
		/// </summary>
		private static ReportValue EvaluateFormula(string code, IReportObject context)
		{
			var formula = new ReportFormula(code);
			ReportValue reportValue = formula.ComputeResult(context);
			if (reportValue.IsReportObject)
				reportValue = reportValue.ReportObjectValue.GetDefaultValue();
			return reportValue;
		}

		/// <summary>
		/// Parser sink that ignores literal characters and keeps only the first formatted formula,
		/// so later elements in the same text are dropped.
		/// </summary>
		private class SplitBySemicolonsTarget : IFormulaParserTarget
		{
			public FormattedReportFormula FormattedReportFormula { get; private set; }

			public void AddLiteral(char c)
			{
			}

			public void AddFormattedReportFormula(FormattedReportFormula formula)
			{
				if (this.FormattedReportFormula == null)
					this.FormattedReportFormula = formula;
			}
		}
	}

	/// <summary>
	/// Builds the display text once, in the constructor, from the value's type. Error values and
	/// unhandled types both give "n.a." with IsError set.
	/// </summary>
	internal class FormattedReportValue
	{
		public FormattedReportValue(FormattedReportFormula formattedReportFormula, ReportValue reportValue, string unit, FormatFormulaOptions options)
		{
			if (formattedReportFormula == null)
				throw new ArgumentNullException("formattedReportFormula");
			if (reportValue == null)
				throw new ArgumentNullException("reportValue");

			bool formatIsLocalized = options.HasFlag(FormatFormulaOptions.ReportFormulaFormatsAreLocalized);

			this.ReportValue = reportValue;
			this.FormattedReportFormula = formattedReportFormula;
			switch (reportValue.Type)
			{
				case ReportValue.ValueType.Boolean:
					// Booleans use the current culture and ignore any format string.
					Text = reportValue.BooleanValue.ToString(CultureInfo.CurrentCulture);
					break;
				case ReportValue.ValueType.Error:
					Text = "n.a.";
					IsError = true;
					break;
				case ReportValue.ValueType.Numeric:
					Text = FormatNumeric(reportValue, unit, formatIsLocalized);
					break;
				case ReportValue.ValueType.Time:
					Text = FormatTime(reportValue, formatIsLocalized);
					break;
				case ReportValue.ValueType.String:
					Text = reportValue.StringValue;
					if (options.HasFlag(FormatFormulaOptions.QuoteStringResults))
						Text = "\"" + Text + "\"";
					break;
				default:
					Text = "n.a.";
					IsError = true;
					break;
			}

			// This replacement runs last, so it also applies to the added quotes, units and
			// "n.a.".
			if (options.HasFlag(FormatFormulaOptions.ReplaceInvalidFileNameCharacters))
				Text = StringHelper.ReplaceInvalidFileNameCharsWithUnderscore(Text);
		}

		private string FormatTime(ReportValue value, bool formatIsLocalized)
		{
			// An empty or missing format string falls back to the fixed DateTimeFormat pattern.
			string format = FormattedReportFormula.FormatString;
			if (string.IsNullOrEmpty(format))
				format = FormatUtilities.DateTimeFormat;

			return FormatUtilities.Format(format, value.TimeValueAdv, formatIsLocalized);
		}

		private string FormatNumeric(ReportValue value, string unit, bool formatIsLocalized)
		{
			string format = FormattedReportFormula.FormatString;
			// Without an explicit format, DecimalPlaces picks a fixed pattern, such as 2 giving
			// "0.00", and null means 0 and gives "0".
			if (string.IsNullOrEmpty(format))
			{
				format = FormatUtilities.GetFormat(FormattedReportFormula.DecimalPlaces ?? 0);
			}

			string result = FormatUtilities.Format(format, value.NumericValue, formatIsLocalized);
			return AddUnitIfNotNullOrEmpty(result, unit);
		}

		/// <summary>
		/// The unit is separated by a single space, such as "12.50" and "kg" giving "12.50 kg".
		/// </summary>
		private static string AddUnitIfNotNullOrEmpty(string value, string unit)
		{
			if (!string.IsNullOrEmpty(unit))
				value = value + " " + unit;
			return value;
		}

		public FormattedReportFormula FormattedReportFormula { get; private set; }
		public string Text { get; private set; }
		public ReportValue ReportValue { get; private set; }
		public bool IsError { get; private set; }

		public override string ToString()
		{
			return Text;
		}
	}

    public static class FormatUtilities
    {
        public static readonly string GeneralFormat = "General";
        public static readonly string DateTimeFormat = "dd/mmm/yyyy hh:mm";

        public const int MaxNumDecimalPlaces = 31;
        public const string TimeOffsetToken = "tzo";

        static object m_SyncRoot = new object();

		private static string[] m_DigitsToFormat;

		private static CM7RE.F1Book m_F1Book;
		/// <summary>
		/// Every access creates the shared book on first use. Monitor locks are re-entrant, so this
		/// is also safe to read while m_SyncRoot is already held.
		/// </summary>
		private static CM7RE.F1Book Book
		{
			get
			{
				EnsureInitialized();
				return m_F1Book;
			}
		}

		/// <summary>
		/// The order matters: the value is written to cell (1,1) first, then the number format is
		/// applied to that cell, and then the formatted text is read back. All of this happens
		/// under the lock, because each caller reuses the same cell. A format that the book rejects
		/// with a COMException gives the resource error message in place of the text.
		/// </summary>
		public static string Format(string formatString, double value, bool localizedFormat)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);

				Book.SetActiveCell(1, 1);
				Book.set_NumberRC(1, 1, value);
				var cellFormat = Book.GetCellFormat();

				try
				{
					if (localizedFormat)
						cellFormat.set_NumberFormatLocal(0, formatString);
					else
						cellFormat.set_NumberFormat(0, formatString);

					Book.SetCellFormat(cellFormat);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					string message = Properties.Resources.ERR_INVALID_FORMAT;
					return message;
				}

				return Book.get_FormattedTextRC(1, 1);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}

		/// <summary>
		/// Looks for "tzo" at the end of the string after trailing whitespace is skipped, comparing
		/// characters one by one and so case-sensitively. For example, "hh:mm tzo  " returns 6, the
		/// index of 't', and "hh:mm" returns -1.
		/// </summary>
		private static int IndexOfTimeOffsetToken(string formatString)
		{
			if (string.IsNullOrEmpty(formatString))
				throw new ArgumentNullException("formatString");

            int pos = formatString.Length - 1;
            while (pos >= 0 && char.IsWhiteSpace(formatString[pos]))
                pos--;


			int tokenChar = TimeOffsetToken.Length - 1;
            while (tokenChar >= 0 && pos >= 0 && formatString[pos] == TimeOffsetToken[tokenChar])
			{
				tokenChar--;
                pos--;
			}

			if (tokenChar != -1)
                return -1;

            return pos + 1;
		}

		public static string FormatWithTimeOffset(string formatString, ReportDateTimeOffset dateTimeOffset,
			bool localizedFormat)
		{
			if (string.IsNullOrEmpty(formatString))
				throw new ArgumentNullException("formatString");

			// A "cm7:" prefix, with only whitespace allowed before it and in any case, hands the
			// rest to ReportDateTimeOffset.ToString. For example, " CM7: default " passes an empty
			// format.
			int cm7TokenIndex = formatString.IndexOf("cm7:", StringComparison.OrdinalIgnoreCase);
            if (cm7TokenIndex != -1 && formatString.Substring(0, cm7TokenIndex + "cm7:".Length).TrimStart().Length == "cm7:".Length)
			{
				var unquotedFormatString = formatString.Substring(cm7TokenIndex + "cm7:".Length).Trim();
				if (string.Equals(unquotedFormatString, "default", StringComparison.OrdinalIgnoreCase))
					unquotedFormatString = "";

				return dateTimeOffset.ToString(unquotedFormatString);
			}

			if (IndexOfTimeOffsetToken(formatString) != -1)
			{
				int indexOfTimeOffsetToken = IndexOfTimeOffsetToken(formatString);
				string substringBeforeTimeOffset = formatString.Substring(0, indexOfTimeOffsetToken);
				string textBeforeTimeOffset = Format(substringBeforeTimeOffset, dateTimeOffset.DateTime.ToExcelDateTime(),
					localizedFormat);

				// localized versions of 'tzo' will be converted by formulaOne to an evil, other format/location-specific time-offset
				// whose purpose seems only to baffle and amuse.
				// avoid the devil in the detail and format he time ourselves

				if (dateTimeOffset.IsUnknownTimeOffset)
				{
					// if the offset is not known we'll show nothing
					// for the time offset section
					textBeforeTimeOffset = textBeforeTimeOffset.TrimEnd();
				}
				else
				{
					TimeSpan offsetToLocationOfUnknown = dateTimeOffset.DateTimeOffset.Offset;
					string sign = offsetToLocationOfUnknown.Ticks < 0 ? "-" : "+";
					// The TimeSpan custom format has no sign, so the sign is added first. An
					// offset of -5:30 gives "-05:30".
					textBeforeTimeOffset += sign + offsetToLocationOfUnknown.ToString(@"hh\:mm");
				}

				if (indexOfTimeOffsetToken == (formatString.Length - TimeOffsetToken.Length))
				{
					// if tzo was the last part of the format, then there's nothing else we need to output
					return textBeforeTimeOffset;
				}
				else
				{
					// The text after the token, which here is only trailing whitespace, is
					// appended as it stands.
					string stringAfterTimeOffset = formatString.Substring(indexOfTimeOffsetToken + TimeOffsetToken.Length);
					return textBeforeTimeOffset + stringAfterTimeOffset;
				}
			}

			return Format(formatString, dateTimeOffset, localizedFormat);
		}

		public static string Format(string formatString, ReportDateTimeOffset dateTimeOffset, bool localizedFormat)
		{
			return Format(formatString, dateTimeOffset.DateTime.ToExcelDateTime(), localizedFormat);
		}

		/// <summary>
		/// ToOADate throws OverflowException for dates outside its range, and this method then
		/// returns a fixed serial value instead of throwing.
		/// </summary>
		public static double ToExcelDateTime(this DateTime dateTime)
		{
			try
			{
				var retval = dateTime.ToOADate();
				if (retval < 61) // formulaOne has a Feb 29th 1900 day which actually never existed (it's a "Lotus 1, 2, 3 bug feature")
					retval--;    // this makes formulaone always return us default dates rather than our true ones in that miniscule period
				return retval;
			}
			catch (OverflowException)
			{
				return -657435;
			}
		}

		public static string Format(ReportValue valueToFormatValue, ReportValue formatValue, ReportValue dimensionValue, bool localizedFormat)
		{
			if (valueToFormatValue == null)
				throw new ArgumentNullException("valueToFormatValue");

			string format = GeneralFormat;
			if (formatValue != null)
			{
				if (formatValue.IsString)
				{
					format = formatValue.StringValue;
				}
				else if (formatValue.IsNumeric)
				{
					// Numeric formats are rounded to decimal places by adding 0.5 and truncating,
					// so 2.4 gives 2 ("0.00") and 2.5 gives 3.
					format = GetFormat((int)(0.5 + formatValue.NumericValue));
				}
				else
				{
					throw new ArgumentException("formatValue");
				}
			}

			// The dimension is appended directly, with no separator, for numeric, string and time
			// values, but not for errors.
			string dimension = (dimensionValue != null) ? dimensionValue.StringValue : string.Empty;

			switch (valueToFormatValue.Type)
			{
				case ReportValue.ValueType.Numeric:
					return Format(format, valueToFormatValue.NumericValue, localizedFormat) + dimension;
				case ReportValue.ValueType.String:
					return valueToFormatValue.StringValue + dimension;
				case ReportValue.ValueType.Time:
					return Format(format, valueToFormatValue.TimeValueAdv, localizedFormat) + dimension;
				case ReportValue.ValueType.Error:
					return valueToFormatValue.ErrorValue.Message;
				case ReportValue.ValueType.Boolean:
				case ReportValue.ValueType.ReportObject:
				default:
					return "Unable to format " + valueToFormatValue.TypeName;
			}
		}

		/// <summary>
		/// The pattern table is built once under the lock: index 0 is "0", index 1 is "0.0", index
		/// 3 is "0.000", and so on up to 31 zeros. Values outside 0..MaxNumDecimalPlaces throw.
		/// </summary>
		public static string GetFormat(int decimalPlaces)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);

				if (m_DigitsToFormat == null)
				{
					m_DigitsToFormat = new string[MaxNumDecimalPlaces + 1];
					m_DigitsToFormat[0] = "0";
					string format = "0.";
					for (int i = 1; i <= MaxNumDecimalPlaces; ++i)
					{
						format += "0";
						m_DigitsToFormat[i] = format;
					}
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}

			if (decimalPlaces < 0 || decimalPlaces >= m_DigitsToFormat.Length)
				throw new ArgumentException("digits");

			return m_DigitsToFormat[decimalPlaces];
		}

		/// <summary>
		/// Converts a format to its localized form by setting it on the book's cell format and
		/// reading it back in the other form. A format that the book rejects is returned unchanged,
		/// and null or empty input gives an empty string.
		/// </summary>
		public static string ToLocalizedFormat( string invariantFormat)
		{
			if (!string.IsNullOrEmpty(invariantFormat))
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(m_SyncRoot, ref lockTaken);

                    var cellFormat = Book.GetCellFormat();
					try
					{
						cellFormat.set_NumberFormat(0, invariantFormat);
						return cellFormat.get_NumberFormatLocal(0);
					}
					catch (System.Runtime.InteropServices.COMException)
					{
						return invariantFormat;
					}
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_SyncRoot);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// This is the reverse of ToLocalizedFormat, with the same fallbacks: rejected input is
		/// returned unchanged, and null or empty input gives an empty string.
		/// </summary>
		public static string ToInvariantFormat(string localizedFormat)
		{
			if (!string.IsNullOrEmpty(localizedFormat))
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(m_SyncRoot, ref lockTaken);

					var cellFormat = Book.GetCellFormat();
					try
					{
						cellFormat.set_NumberFormatLocal(0, localizedFormat);
						return cellFormat.get_NumberFormat(0);
					}
					catch (System.Runtime.InteropServices.COMException)
					{
						return localizedFormat;
					}
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_SyncRoot);
				}
			}
			return string.Empty;
		}

        /// <summary>
        /// Callers dispose the returned scope to leave the side-by-side activation context built
        /// from the Formula1SideBySideActivationContext.manifest file.
        /// </summary>
        public static IDisposable CreateFormula1ActivationContextScope()
        {
            return new Formula1ActivationContextScope();
        }

		public static void EnsureInitialized()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);

				if (m_F1Book == null)
					m_F1Book = new Formula1Type();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}

		/// <summary>
		/// Null or empty formats are treated as "General".
		/// </summary>
		public static string GetEffectiveFormat(string format)
		{
			if (string.IsNullOrEmpty(format))
				return GeneralFormat;
			return format;
		}

		/// <summary>
		/// Computes the specified formula but does not format the result as numeric.
		/// If the formula cannot be evaluated, the error message is returned instead.
		/// </summary>
		/// <param name="formula">The actual formula that shall be computed.</param>
		public static string ComputeFormula(string formula)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);

				try
				{
					Book.set_EntryRC(1, 1, formula);
					return Book.get_TextRC(1, 1);
				}
				catch (Exception exception)
				{
					return exception.Message;
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}

        /// <summary>
        /// Dispose deactivates and destroys the context and then drops the shared book under the
        /// lock. The next access to Book therefore creates a new one in whatever context is active
        /// at that time.
        /// </summary>
        private class Formula1ActivationContextScope : IDisposable
        {
            private ComActivationContext m_Formula1ActivationContext;
            private ComActivationContext.Activation m_Formula1Activation;

            public Formula1ActivationContextScope()
            {
                m_Formula1ActivationContext = new ComActivationContext(@"Formula1SideBySideActivationContext.manifest");
                m_Formula1Activation = m_Formula1ActivationContext.Activate();
            }

            public void Dispose()
            {
                m_Formula1ActivationContext.Deactivate(m_Formula1Activation);
                m_Formula1ActivationContext.DestroyContext();

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_SyncRoot, ref lockTaken);
                    m_F1Book = null;
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(m_SyncRoot);
                }
            }
        }
    }
}
