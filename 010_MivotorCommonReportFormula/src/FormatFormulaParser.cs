/*
 * Scans the string one character at a time through a four-state machine, whose state lives in
 * fields, so one instance handles one parse at a time. In literal text, every character except '{'
 * goes to AddLiteral. Inside braces, quotes switch to quoted-string state, where a backslash skips
 * the next character, and parentheses track nesting depth. A top-level ';' ends a field and '}'
 * ends the formula. On close, up to three field ranges are sliced out as value, unit-format and
 * dimension-format formulas and passed to the target as one FormattedReportFormula.
 */
using System;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// The responsibility of FormatFormulaParser class is to parse a format formula 
    /// and to call a target class for every parsed token.
    /// Tokens other than formatted report formula are treated as literal text.
    /// </summary>
    public class FormatFormulaParser
    {
        private int m_Position;
        private string m_ParsedString;

        private readonly IFormulaParserTarget m_Target;

        /// <summary>
        /// Counts '(' open inside the current braces, so a ';' within a call's arguments does not
        /// split fields.
        /// </summary>
        private int m_ParenthesisDepth;
        /// <summary>
        /// Index of the first character of the field currently being read.
        /// </summary>
        private int m_StartOfLastFormattedReportFormulaField;
        /// <summary>
        /// Number of fields recorded for the current braces, from 0 to 3; only this many array
        /// entries are valid.
        /// </summary>
        private int m_CurrentFormattedReportFormulaField;

        /// <summary>
        /// Fields past the third are dropped: "{a;b;c;d}" records a, b and c, and "d" is ignored.
        /// </summary>
        private const int MaxNumberOfFormattedReportFormulaFields = 3;
        private readonly int[] m_FormattedReportFormulaPartStartIndices;
        /// <summary>
        /// Inclusive end indices, paired by position with the start indices above.
        /// </summary>
        private readonly int[] m_FormattedReportFormulaFieldEndIndices;

        private State m_State;

        public enum State
        {
            LiteralText,
            FormattedReportFormula,
            QuotedString,
            EscapedInQuotedString
        }

        private char CurrentSymbol => m_ParsedString[m_Position];

        public FormatFormulaParser(IFormulaParserTarget parserTarget)
        {
            m_FormattedReportFormulaPartStartIndices = new int[MaxNumberOfFormattedReportFormulaFields];
            m_FormattedReportFormulaFieldEndIndices = new int[MaxNumberOfFormattedReportFormulaFields];
            m_Target = parserTarget;
        }

        #region Parsing

        /// <summary>
        /// Starting in FormattedReportFormula treats the whole input as brace contents from index
        /// 0: Parse("x;y", State.FormattedReportFormula) yields value "x" and unit "y".
        /// </summary>
        public void Parse(string parsedString, State initialState = State.LiteralText)
        {
            InitializeParser(parsedString, initialState);

            ProcessAllCharactersOfInputString();

            // Only an open formula is closed here; input that ends inside a quoted string, or
            // right after a backslash, emits no formula.
            CloseFormattedFormulaWithMissingClosingBracket();
        }

        private void InitializeParser(string parsedString, State initialState)
        {
            m_ParsedString = parsedString;
            m_ParenthesisDepth = 0;
            // The index arrays are not cleared between parses; this counter alone decides which
            // entries are read.
            m_CurrentFormattedReportFormulaField = 0;
            m_StartOfLastFormattedReportFormulaField = 0;
            m_State = initialState;
        }

        private void CloseFormattedFormulaWithMissingClosingBracket()
        {
            if (m_State == State.FormattedReportFormula)
            {
                EndFormattedReportFormula();
            }
        }

        private void ProcessAllCharactersOfInputString()
        {
            // After the loop m_Position equals the length, which lets an unterminated last field
            // include the final character.
            m_Position = 0;
            int len = m_ParsedString.Length;
            while (m_Position < len)
            {
                DispatchToState();
                m_Position++;
            }
        }

        private void DispatchToState()
        {
            switch (m_State)
            {
                case State.LiteralText:
                    ProcessInLiteralTextState();
                    break;

                case State.EscapedInQuotedString:
                    ProcessEscapedInQuotedString();
                    break;

                case State.QuotedString:
                    ProcessInQuotedString();
                    break;

                case State.FormattedReportFormula:
                    ProcessInFormattedReportFormula();
                    break;
            }
        }

        #endregion Parsing
        #region States

        private void ProcessInLiteralTextState()
        {
            var c = CurrentSymbol;
            switch (c)
            {
                // The '{' itself is not emitted, and a '}' seen in literal text falls to the
                // default case as ordinary text.
                case '{':
                    BeginFormattedReportFormula();
                    break;

                default:
                    m_Target.AddLiteral(c);
                    break;
            }
        }

        private void BeginFormattedReportFormula()
        {
            m_ParenthesisDepth = 0;
            // The field starts just after the brace.
            m_StartOfLastFormattedReportFormulaField = m_Position + 1;
            m_CurrentFormattedReportFormulaField = 0;
            m_State = State.FormattedReportFormula;
        }

        private void ProcessInFormattedReportFormula()
        {
            var c = CurrentSymbol;
            switch (c)
            {
                // Quote characters remain part of the field text; only the state changes, so ';',
                // '}' and parentheses inside quotes are ignored.
                case '"':
                    m_State = State.QuotedString;
                    break;

                case '(':
                    m_ParenthesisDepth++;
                    break;

                case ')':
                    // Clamping keeps a stray ')' from making the depth negative, which would stop
                    // later top-level ';' from splitting fields.
                    m_ParenthesisDepth = Math.Max(0, m_ParenthesisDepth - 1);
                    break;

                case ';':
                    if (m_ParenthesisDepth == 0)
                    {
                        EndFormattedReportFormulaField();
                        m_StartOfLastFormattedReportFormulaField = m_Position + 1;
                    }
                    break;

                // Closes regardless of parenthesis depth, so "{f(a}" still ends the formula.
                case '}':
                    EndFormattedReportFormula();
                    break;
            }
        }

        private void EndFormattedReportFormulaField()
        {
            if (m_CurrentFormattedReportFormulaField < MaxNumberOfFormattedReportFormulaFields)
            {
                m_FormattedReportFormulaPartStartIndices[m_CurrentFormattedReportFormulaField] = m_StartOfLastFormattedReportFormulaField;
                // The end is inclusive and is the character before ';' or '}'; "{}" gives start 1
                // and end 0, which slices an empty string.
                m_FormattedReportFormulaFieldEndIndices[m_CurrentFormattedReportFormulaField] = m_Position - 1;
                m_CurrentFormattedReportFormulaField++;
            }
        }

        /// <summary>
        /// Returns null, not an empty string, for a field that was never recorded.
        /// </summary>
        private string GetFormattedReportFormulaFieldOrEmptyString(int index)
        {
            if (index < m_CurrentFormattedReportFormulaField)
            {
                var start = m_FormattedReportFormulaPartStartIndices[index];
                var end = m_FormattedReportFormulaFieldEndIndices[index];
                return m_ParsedString.Substring(start, end - start + 1);
            }
            return null;
        }

        private void EndFormattedReportFormula()
        {
            EndFormattedReportFormulaField();
            CallTargetForFormattedReportFormula();
            m_State = State.LiteralText;
        }

        private void CallTargetForFormattedReportFormula()
        {
            if (m_CurrentFormattedReportFormulaField > 0)
            {
                string valueFormula = GetFormattedReportFormulaFieldOrEmptyString(0);
                string unitFormatFormula = GetFormattedReportFormulaFieldOrEmptyString(1);
                string dimensionFormatFormula = GetFormattedReportFormulaFieldOrEmptyString(2);

                // For "{v;u}", the three formulas are "v", "u" and null.
                var formattedReportFormula = FormattedReportFormula.ParseFromFormatElementFields(valueFormula, unitFormatFormula, dimensionFormatFormula);
                m_Target.AddFormattedReportFormula(formattedReportFormula);
            }
        }

        private void ProcessInQuotedString()
        {
            var c = CurrentSymbol;
            switch (c)
            {
                // The backslash makes the following character, including '"', part of the string
                // rather than its end.
                case '\\':
                    m_State = State.EscapedInQuotedString;
                    break;

                case '"':
                    m_State = State.FormattedReportFormula; // Return from QuotedString to FormattedReportFormula
                    break;
            }
        }

        /// <summary>
        /// Consumes exactly one character, whatever it is, and returns to the quoted string.
        /// </summary>
        private void ProcessEscapedInQuotedString()
        {
            m_State = State.QuotedString;
        }

        #endregion States
    }
}
