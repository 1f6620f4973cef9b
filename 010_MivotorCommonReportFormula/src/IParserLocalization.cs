using System.Globalization;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Lets formulas follow local number formatting, for example a comma as the decimal separator.
    /// </summary>
    public interface IParserLocalization
    {
        /// <summary>
        /// Gets the decimal separator.
        /// </summary>
        char DecimalSeparator { get; }

        /// <summary>
        /// Gets the list separator.
        /// </summary>
        char ListSeparator { get; }

        NumberFormatInfo NumberFormat { get; }
    }
}
