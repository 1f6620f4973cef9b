/*
 * Plain data holder with no behaviour: four formula and format strings, a selected channel and
 * component, a Summaries value and a ReportColumn, all settable and none checked.
 */
using Mivotor.Torrerix.Data.Common;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    public class EditedFormulaEditor
    {
        public string InvariantFormula { get; set; }
        public string InvariantHeaderFormula { get; set; }
        public string InvariantUnitFormula { get; set; }
        public string InvariantFormat { get; set; }
        public string SelectedChannel { get; set; }
        public string SelectedComponent { get; set; }
        public Summaries Summary { get; set; }
        public ReportColumn Column { get; set; }
    }
}
