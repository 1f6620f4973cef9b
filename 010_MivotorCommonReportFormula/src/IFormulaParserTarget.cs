/*
 * Receives parser output as single literal characters and formatted formula parts.
 */
namespace Mivotor.Common.ReportFormula
{
    public interface IFormulaParserTarget
    {
        void AddLiteral(char c);
        void AddFormattedReportFormula(FormattedReportFormula formattedReportFormula);
    }
}
