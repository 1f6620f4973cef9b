/*
 * Counted, indexed list of ReportValue arguments passed to a report variable.
 */
namespace Mivotor.Common.ReportFormula
{
	public interface IReportVariableArguments
	{
		int Count { get; }

		ReportValue this[int index] { get; }
	}
}
