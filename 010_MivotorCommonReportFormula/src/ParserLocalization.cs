using System.Globalization;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// The culture-neutral form of a formula: '.' separates decimals, ',' separates arguments, and
    /// AND/OR are written as "&amp;" and "|".
    /// </summary>
    public class InvariantParserLocalization : IParserLocalization
    {
        public char DecimalSeparator
        {
            get { return '.'; }
        }

        public char ListSeparator
        {
            get { return ','; }
        }

        public NumberFormatInfo NumberFormat
        {
            get { return NumberFormatInfo.InvariantInfo; }
        }
    }

    /// <summary>
    /// The form the user types: separators of the current thread's culture, taken when created.
    /// </summary>
    public class ParserLocalization : IParserLocalization
    {
        private readonly CultureInfo m_Culture = CultureInfo.CurrentCulture;

        public char DecimalSeparator
        {
            get { return m_Culture.NumberFormat.NumberDecimalSeparator[0]; }
        }

        public char ListSeparator
        {
            get { return m_Culture.TextInfo.ListSeparator[0]; }
        }

        public NumberFormatInfo NumberFormat
        {
            get { return m_Culture.NumberFormat; }
        }
    }
}
