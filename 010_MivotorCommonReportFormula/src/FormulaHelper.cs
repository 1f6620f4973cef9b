using System.Linq;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Common.ReportFormula
{
    public static class FormulaHelper
    {
        /// <summary>
        /// The formula that reaches the last variable through the ones before it: their ids joined
        /// with the member operator, e.g. "peak.area".
        /// </summary>
        public static string GetCombinedId(IReportVariableDescription[] variables)
        {
            return string.Join(".", variables.Select(v => v.Id));
        }
    }
}
