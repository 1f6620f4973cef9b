using System;
using Mivotor.Common.ReportFormula.Properties;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Only the constructors that take a node set FormulaTreeNode. The factory methods leave it
    /// null, so a caller that knows the failing node assigns it through the public setter.
    /// </summary>
    public class FormulaEvaluationException : Exception
    {
        private IFormulaTreeNode m_formulaTreeNode;
        public IFormulaTreeNode FormulaTreeNode
        {
            get { return m_formulaTreeNode; }
            set { m_formulaTreeNode = value; }
        }

        /// <summary>
        /// Constructors without a message fall back to the localized general evaluation error.
        /// </summary>
        public FormulaEvaluationException()
            : base(Resources.ERR_EVAL_GENERAL)
        {
        }

        public FormulaEvaluationException(string message)
            : base(message)
        {
        }

        public FormulaEvaluationException(Exception innerException)
            : base(Resources.ERR_EVAL_GENERAL, innerException)
        {
        }

        public FormulaEvaluationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public FormulaEvaluationException(IFormulaTreeNode formulaTreeNode)
            : base(Resources.ERR_EVAL_GENERAL)
        {
            FormulaTreeNode = formulaTreeNode;
        }

        public FormulaEvaluationException(string message, IFormulaTreeNode formulaTreeNode)
            : base(message)
        {
            FormulaTreeNode = formulaTreeNode;
        }

        public FormulaEvaluationException(Exception innerException, IFormulaTreeNode formulaTreeNode)
            : base(Resources.ERR_EVAL_GENERAL, innerException)
        {
            FormulaTreeNode = formulaTreeNode;
        }

        public FormulaEvaluationException(string message, Exception innerException, IFormulaTreeNode formulaTreeNode)
            : base(message, innerException)
        {
            FormulaTreeNode = formulaTreeNode;
        }

        /// <summary>
        /// Creates a new FormulaEvaluationException for the given variable/function name with the information, that parameters are wrong.
        /// </summary>
        /// <param name="variableName">Variable/function name</param>
        public static FormulaEvaluationException InvalidArguments(string variableName)
        {
            // A null name is formatted as an empty string and does not throw.
            string exceptionText = string.Format(Resources.ERR_EVAL_INVALID_PARAMETER, variableName);
            var exception = new FormulaEvaluationException(exceptionText);
            return exception;
        }

        /// <summary>
        /// Creates a new FormulaEvaluationException for the given variable name with the information, that the name is unknown
        /// </summary>
        /// <param name="variableName">Variable name</param>
        public static FormulaEvaluationException UnknownVariable(string variableName)
        {
            // The return type only compiles because UnknownReportVariableException derives from
            // this class, so callers can catch either the specific type or the base type.
            var exception = new UnknownReportVariableException(variableName);
            return exception;
        }

        /// <summary>
        ///  Creates a new FormulaEvaluationException for the given variable/function name with the information, that the number of parameters is wrong.
        /// </summary>
        /// <param name="variableOrFunction">Variable/function name</param>
        /// <param name="expectedCount">Expected number of parameters</param>
        public static FormulaEvaluationException WrongParameterCount(string variableOrFunction, int expectedCount)
        {
            // The count is placeholder {0} and the name is {1}. Any translation of this resource
            // must keep that order, and a placeholder above {1} makes string.Format throw a
            // FormatException.
            string exceptionText = string.Format(Resources.ERR_EVAL_WRONG_PARAMETER_COUNT_FOR, expectedCount, variableOrFunction);
            var exception = new FormulaEvaluationException(exceptionText);
            return exception;
        }

        /// <summary>
        /// Creates a new FormulaEvaluationException for the given reportobject name with the information, that the object has no default value.
        /// </summary>
        /// <param name="reportObjectName">Report variable name</param>
        public static FormulaEvaluationException NoDefaultValue(string reportObjectName)
        {
            // A null or empty name takes the constructor without a name, so the message never
            // holds an empty name.
            if (string.IsNullOrEmpty(reportObjectName))
            {
                var exception = new NoObjectDefaultValueException();
                return exception;
            }
            else
            {
                var exception = new NoObjectDefaultValueException(reportObjectName);
                return exception;
            }
        }
    }
}
