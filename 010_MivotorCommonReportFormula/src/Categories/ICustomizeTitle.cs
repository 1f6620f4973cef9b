using Mivotor.Common.ReportFormula;

namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// You can implement this interface in a IParameterContainer.
    /// </summary>
    public interface ICustomizeTitle
    {
        /// <summary>
        /// Returns the title to show for this particular variable call.
        /// </summary>
        string GetTitle(VariableCall call);
    }
}
