namespace Mivotor.Common.Controls
{
    /// <summary>The header prefixes that mark custom-variable and report-variable columns in a grid.</summary>
    public static class ColumnVisibilityManagement
    {
        public const string CustomColumnPrefix = "CV: ";
        public const string ReportColumnPrefix = "RV: ";
    }
}
