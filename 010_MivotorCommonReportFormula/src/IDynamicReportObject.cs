/*
 * A report object whose description can be refreshed through UpdateDescription.
 */
namespace Mivotor.Common.ReportFormula
{
	public interface IDynamicReportObject : IReportObject
	{
		void UpdateDescription();
	} //IDynamicReportObject
}
