namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// A report object was used as a value, but it has no default value.
    /// </summary>
    public class NoObjectDefaultValueException : FormulaEvaluationException
    {
        public NoObjectDefaultValueException()
            : base("The object has no default value.")
        {
        }

        public NoObjectDefaultValueException(string objectName)
            : base(string.Format("The object {0} has no default value.", objectName))
        {
        }
    }
}
