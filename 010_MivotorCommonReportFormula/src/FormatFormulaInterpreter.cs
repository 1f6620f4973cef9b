/*
 * Turns a format formula into text for one report object. The internal routine checks both
 * arguments, then runs FormatFormulaParser over the formula with a private target. That target
 * appends each literal character and the formatted value of each braced field to a buffer. The
 * public methods return that text, and one of them also reports whether any field produced an
 * error.
 */
using System;
using System.Text;

namespace Mivotor.Common.ReportFormula
{
    public static class FormatFormulaInterpreter
    {
        public static string InterpretFormula(string formula, IReportObject context, FormatFormulaOptions options = FormatFormulaOptions.None)
        {
            return InterpretFormulaInternal(formula, context, options).GetResultString();
        }

        /// <summary>
        /// formattedResult is filled even when errors occur; the return value is false as soon as
        /// any single field's value reports an error.
        /// </summary>
        public static bool IsInterpretableWithoutReportFormulaErrors(string formatFormula, IReportObject context, out string formattedResult, FormatFormulaOptions options = FormatFormulaOptions.None)
        {
            var interpreterTarget = InterpretFormulaInternal(formatFormula, context, options);
            formattedResult = interpreterTarget.GetResultString();
            return !interpreterTarget.HasError;
        }

        private static InterpreterParserTarget InterpretFormulaInternal(string formula, IReportObject context, FormatFormulaOptions options)
        {
            if (formula == null)
            {
                throw new ArgumentNullException(nameof(formula));
            }
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            var interpreterTarget = new InterpreterParserTarget(context, options);
            var parser = new FormatFormulaParser(interpreterTarget);
            parser.Parse(formula);
            return interpreterTarget;
        }

        /// <summary>
        /// Receives parser callbacks for one interpretation; a new instance is made per call, so no
        /// output carries over between formulas.
        /// </summary>
        class InterpreterParserTarget : IFormulaParserTarget
        {
            private readonly StringBuilder m_Builder;
            private readonly IReportObject m_Context;
            private readonly FormatFormulaOptions m_Options;

            public InterpreterParserTarget(IReportObject context, FormatFormulaOptions options)
            {
                m_Context = context;
                m_Builder = new StringBuilder();
                m_Options = options;
            }

            public bool HasError { get; private set; }

            public void AddLiteral(char c)
            {
                m_Builder.Append(c);
            }

            public void AddFormattedReportFormula(FormattedReportFormula formattedReportFormula)
            {
                var resultString = formattedReportFormula.ToFormattedValue(m_Context, m_Options);
                m_Builder.Append(resultString);
                // The |= keeps the flag once it is set, so one erroneous field among several still
                // marks the whole result as an error.
                HasError |= resultString.IsError;
            }

            public string GetResultString()
            {
                return m_Builder.ToString();
            }
        }
    }
}
