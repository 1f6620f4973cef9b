/*
 * Evaluation failure for an unrecognized variable id, with the message built from a resource
 * format string; a null id is formatted as an empty string.
 */
using System;

namespace Mivotor.Common.ReportFormula
{
    public class UnknownReportVariableException : FormulaEvaluationException
    {
        public UnknownReportVariableException(string variableId) : base(MakeErrorMessage(variableId))
        {
        }

        private static string MakeErrorMessage(string variableId)
        {
            if (variableId == null)
                variableId = String.Empty;
            return string.Format(Mivotor.Common.ReportFormula.Properties.Resources.ERR_UNKNOWN_VARIBALE, variableId);
        }
    }
}
