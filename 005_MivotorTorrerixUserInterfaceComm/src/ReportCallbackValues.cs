/*
 * Holds a selected report column collection and a selected channel as two settable values.
 */
#pragma warning disable 1591
namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
	public class ReportCallbackValues
	{
		public ReportColumnCollection SelectedReportColumns
		{
			get;
			set;
		}
		public string SelectedChannel
		{
			get;
			set;
		}
	}
}
#pragma warning restore 1591
