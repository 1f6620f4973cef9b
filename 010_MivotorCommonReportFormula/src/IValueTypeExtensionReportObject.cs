namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Marks a report object that extends a plain value type, so its default value may be used
    /// wherever a plain value is expected (see ReportValue.IsImplicitConversionAllowed).
    /// </summary>
    public interface IValueTypeExtensionReportObject : IReportObject
    {
    }

    /// <summary>
    /// Marks a report object that stands for its default value: a formula result holding it is
    /// replaced by that value.
    /// </summary>
    public interface IAutoDefaultValue
    {
    }
}
