/*
 * A report object yielding named variable values and a default value.
 */
namespace Mivotor.Common.ReportFormula
{
	public interface IReportObject
	{
		ReportValue GetValue(string identifier, IReportVariableArguments arguments);

		ReportValue GetDefaultValue();

		Categories.IReportObjectDescription Description { get; }
	}
}
