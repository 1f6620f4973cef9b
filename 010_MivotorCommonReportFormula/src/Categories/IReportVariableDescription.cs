using Mivotor.Common.ReportFormula;

namespace Mivotor.Common.ReportFormula.Categories
{
    public interface IReportVariableDescription
    {
        string Id { get; }
        string Name { get; }

        /// <summary>
        /// When ReturnType is an object, ReturnObjectDescription describes that object.
        /// </summary>
        ReportValue.ValueType ReturnType { get; }
        IReportObjectDescription ReturnObjectDescription { get; }
        IReportVariableParameterDescription ParameterDescription { get; }

        /// <summary>
        /// Gets the default format for the return type, or an empty string if there is no default
        /// and no format shall be applied. Multiple date and time formats are recorgnized, for
        /// numeric types use the native .NET format.
        /// </summary>
        string DefaultFormat { get; }

        /// <summary>
        /// Gets the dimension of the value, to be displayed in a PivotTable column header. For
        /// list items, return a semicolon-separated list of dimensions, one per item.
        /// </summary>
        string Dimension { get; }
        /// <summary>
        /// Gets the standard text for  the column header in a PivotTable. This may be overridden
        /// by an IParameterContainer that implements an ICustomizeHeader property.
        /// </summary>
        string HeaderText { get; }
        int HelpTopic { get; }
    }
}
