using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing
{
    /// <summary>
    ///     Provides operation for conversion of the instance to the corresponding to the report definition object.
    /// </summary>
    public interface IReportDefinitionConvertible
    {
        /// <summary>
        ///     Returns instance of the IReportDefinition corresponding to this instance.
        /// </summary>
        IReportDefinition ReportDefinition { get; }
    }
}
