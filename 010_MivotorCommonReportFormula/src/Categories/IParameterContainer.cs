namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// ToArgumentStrings and Parse should round-trip: arguments written out with one localization
    /// should parse back with the same localization.
    /// </summary>
    public interface IParameterContainer
    {
        string[] ToArgumentStrings(IParserLocalization localization);

        ParameterParseResult Parse(string[] arguments, IParserLocalization localization);

        /// <summary>
        /// Gets a Report Formula string to be inserted for the header in a PivotTable column.
        /// This is optional for report variables that return a value in their
        /// Description.HeaderText. Return null to use that description.
        /// The implementation may also validate the parameters.
        /// </summary>
        string GetHeaderFormula(VariableCall call);

        /// <summary>
        /// Gets a Report Formula string to be inserted for the result unit in a PivotTable column.
        /// This is optional for report variables that return a value in their
        /// Description.Dimension. Return null to use the description, empty string to mark the
        /// variable as dimensionless.
        /// </summary>
        string GetUnitFormula(VariableCall call);
    }
}
