/*
 * Holds the text of a report formula, parses it into a tree of IFormulaTreeNode as soon as the
 * text is assigned, and keeps either the tree or a FormulaParseException instead of throwing. The
 * text is read and written in a localized form through Formula and in the invariant form through
 * InvariantFormula, which swaps ParserLocalization for the length of the call. ComputeResult
 * expands '$' macros when the context offers them, hands the formula to FormulaEvaluator and turns
 * any exception into an error value. The other methods walk the parsed tree to list category
 * identifiers or to find the node under a text position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.ReportFormula.Generator;
using Mivotor.Common.Serialization;
using Mivotor.Common.ReportFormula.Properties;  

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Only InvariantFormula is marked for serialization, under the name Formula, so stored data
    /// carries the invariant text, and loading it re-parses through the invariant localization.
    /// </summary>
    [CmDataContract()]
    public class ReportFormula
    {
        /// <summary>
        /// Created on first access and then shared by every instance; ParserLocalization falls back
        /// to this object whenever no localization is set.
        /// </summary>
        private static IParserLocalization m_invariantParserLocalization;
        public static IParserLocalization InvariantParserLocalization
        {
            get
            {
                if (m_invariantParserLocalization == null)
                {
                    m_invariantParserLocalization = new InvariantParserLocalization();
                }
                return m_invariantParserLocalization;
            }
        }

        /// <summary>
        /// Returns a new ParserLocalization on every call, unlike InvariantParserLocalization,
        /// which hands out one shared object.
        /// </summary>
        public static IParserLocalization CreateCurrentThreadParserLocalization()
        {
            return new ParserLocalization();
        }

        private string m_formula = string.Empty;
        private FormulaTreeNode m_formulaRootNode = null;
        private FormulaParseException m_parseError = null;
        private IParserLocalization m_parserLocalization;
        private bool? m_mayContainMacros = null;

        /// <summary>
        /// ParseError stays null here although no tree exists, so until Formula is assigned callers
        /// see no error and a null FormulaRootNode.
        /// </summary>
        public ReportFormula()
        {
            ParserLocalization = InvariantParserLocalization;
            // empty formula
        }

        public ReportFormula(string formula)
        {
            ParserLocalization = InvariantParserLocalization;
            Formula = formula;
        }

        /// <summary>
        /// Leaves the formula empty and unparsed; a null localization is replaced by the invariant
        /// one through the property setter.
        /// </summary>
        public ReportFormula(IParserLocalization localization)
        {
            ParserLocalization = localization;
        }

        public ReportFormula(IParserLocalization localization, string formula)
        {
            ParserLocalization = localization;
            Formula = formula;
        }

        public string Formula
        {
            get
            {
                return m_formula;
            }
            set
            {
                m_formula = value;
                // Every derived field is cleared before parsing so that a failed parse never
                // leaves behind the tree, error or macro flag of the previous text.
                m_formulaRootNode = null;
                m_parseError = null;
                m_mayContainMacros = null;
                try
                {
                    // Whitespace-only text counts as empty and gets an error at column 0 without
                    // running the parser. A null value fails at Trim and also ends as a parse
                    // error, through the general catch below.
                    if (string.IsNullOrEmpty(Formula.Trim()))
                    {
                        m_parseError =
                            new FormulaParseException(0, Resources.ERR_PARSE_FORMULA_EMPTY);
                    }
                    else
                    {
                        // Any '$' marks the formula as a macro candidate; the flag only gates
                        // expansion in GetEvaluatedFormula and does not prove that a real macro is
                        // present.
                        m_mayContainMacros = m_formula.Contains('$');
                        // Scanner and parser share this object's current ParserLocalization, so
                        // the text must follow that localization's conventions.
                        Parser parser = new Parser(
                            new Scanner(m_formula, ParserLocalization), ParserLocalization);
                        parser.Parse();

                        m_formulaRootNode = parser.Root;
                        if (m_formulaRootNode != null)
                        {
                            // The back link lets nodes of the tree reach the formula that owns
                            // them.
                            m_formulaRootNode.FormulaObject = this;
                        }

                        //check for error
                        ParseErrors.Error error = parser.errors.FirstError;
                        // Only the first error the parser recorded is reported, as a localized
                        // message that keeps its column. The tree assigned above is kept even when
                        // an error exists, so callers should check ParseError before trusting
                        // FormulaRootNode.
                        if (error != null)
                        {
                            string message = GetLocalizedErrorMessageForCocoParseError(
                                error.ErrorMessage, error.Column);
                            m_parseError = new FormulaParseException(error.Column, message);
                        }
                    }
                }
                catch (FormulaParseException x)
                {
                    // Exceptions the parser throws itself are kept as they are; any other
                    // exception is wrapped below, and only its message is kept.
                    m_parseError = x;
                }
                catch (Exception x)
                {
                    m_parseError = new FormulaParseException(x.Message);
                }
            }
        }

        [CmDataMember(MemberName="Formula")]
        public string InvariantFormula
        {
            get
            {
                // A formula that was never assigned also lands here, because it has no tree.
                if (ParseError != null || FormulaRootNode == null)
                {
                    // while it's broken just return what's in the Formula property
                    return Formula;
                }

                // save the current localization
                IParserLocalization localization = ParserLocalization;
                ParserLocalization = null; // get default (invariant) culture values
                try
                {
                    // The text is rebuilt from the tree rather than taken from m_formula, and it
                    // is rendered while the invariant localization is active.
                    return FormulaRootNode.Formula;
                }
                finally
                { // restore the previous localization
                    ParserLocalization = localization;
                }
            }
            set
            {
                // save the current localization
                IParserLocalization localization = ParserLocalization;
                ParserLocalization = null; // set default (invariant) culture values
                try
                {
                    // Assigning Formula re-parses with the invariant localization, so the value
                    // must use invariant conventions.
                    Formula = value;
                }
                finally
                { // restore the previous localization
                    ParserLocalization = localization;
                }
                if (ParseError == null)
                {
                    // we did successfully parse the report formula
                    // hence, based on the above logic, Formula will equal
                    // FormulaRootNode.Formula, but since we want to convert
                    // to the language invariant version we make the invariant
                    // form vanish, so that Formula = FormulaRootNode.Formula
                    m_formula = FormulaRootNode.Formula;
                }
            }
        }

        private const string FORMULA_VALUE_NAME = "Formula";

        public FormulaParseException ParseError {
            get {
                return m_parseError;
            }
        }

        public IFormulaTreeNode FormulaRootNode {
            get {
                return m_formulaRootNode;
            }
        }

        /// <summary>
        /// Never returns null, because an unset field and a null assignment both resolve to the
        /// shared invariant localization. Changing it does not re-parse the current text.
        /// </summary>
        public IParserLocalization ParserLocalization
        {
            get
            {
                if (m_parserLocalization == null)
                {
                    return InvariantParserLocalization;
                }
                else
                {
                    return m_parserLocalization;
                }
            }
            set
            {
                if (value == null)
                {
                    m_parserLocalization = InvariantParserLocalization;
                }
                else
                {
                    m_parserLocalization = value;
                }
            }
        }

        /// <summary>
        /// Recomputed lazily when the setter left the flag null, which happens for empty text; a
        /// null Formula yields false.
        /// </summary>
        internal bool MayContainMacros
        {
            get
            {
                if(m_mayContainMacros == null)
                {
                    m_mayContainMacros = Formula != null && Formula.Contains("$");
                }
                return m_mayContainMacros.Value;
            }
        }

        /// <summary>
        /// Exceptions from macro expansion or evaluation are returned as an Error ReportValue
        /// instead of being thrown.
        /// </summary>
        public ReportValue ComputeResult(IReportObject context)
        {
            try
            {
                // Evaluates either this object or a freshly parsed copy with its macros expanded;
                // this object's own text is not changed.
                ReportFormula formula = GetEvaluatedFormula(context);
                FormulaEvaluator evaluator = new FormulaEvaluator(context);
                return evaluator.Evaluate(formula, false);
            }
            catch (Exception except)
            {
                return new ReportValue(except);
            }
        }

        private ReportFormula GetEvaluatedFormula(IReportObject context)
        {
            IMacroProvider macroProvider = context as IMacroProvider;
            string evaluatedFormula;
            // Expansion runs only when the context provides macros, the text contains '$' and
            // ExpandMacros reports success. It works on the invariant text, which is why the copy
            // is parsed with the invariant localization.
            if (macroProvider != null && MayContainMacros 
                && StringHelper.ExpandMacros(InvariantFormula, macroProvider.Macros, out evaluatedFormula))
            {
                return new ReportFormula(InvariantParserLocalization, evaluatedFormula);
            }
            // Without expansion the original object is evaluated as it is.
            return this;
        }

        public override string ToString()
        {
            return Formula;
        }

        public IEnumerable<string> FindAllReportCategories()
        {
            // Projects each collected node to its Identifier in the traversal order of
            // CollectCategoryNodesFrom; duplicates are not removed.
            return FindAllReportCategoryNodes().Select(node => node.Identifier);
        }

        /// <summary>
        /// Returns an empty list when the formula has no tree.
        /// </summary>
        public IEnumerable<IFormulaTreeNode> FindAllReportCategoryNodes()
        {
            List<IFormulaTreeNode> list = new List<IFormulaTreeNode>();

            CollectCategoryNodesFrom(FormulaRootNode, list);

            return list;
        }

        /// <summary>
        /// Pre-order walk that visits the node itself, then its parameters in order, then the left
        /// and right children. An identifier is collected unless it is the right operand of a dot:
        /// for a.b only a is kept, while a lone identifier or one inside function parameters is
        /// kept.
        /// </summary>
        private static void CollectCategoryNodesFrom(IFormulaTreeNode node, List<IFormulaTreeNode> list)
        {
            if (node == null)
                return;
            if (node.Type == FormulaNodeType.Identifier)
            {
                // Only include if it's the left node of a dot operator!!!
                var parentNode = node.ParentNode;
                bool included = parentNode == null
                    || parentNode.Type != FormulaNodeType.OperatorDot
                    || parentNode.LeftNode == node;
                if (included)
                {
                    list.Add(node);
                }
            }
            int paramCount = node.ParameterCount;
            for (int i = 0; i < paramCount; i++)
            {
                var paramNode = node.GetParameter(i);
                CollectCategoryNodesFrom(paramNode, list);
            }
            CollectCategoryNodesFrom(node.LeftNode, list);
            CollectCategoryNodesFrom(node.RightNode, list);
        }

        /// <summary>
        /// Searches the children before the node itself, right subtree first, so the deepest node
        /// whose span covers the position wins. Example: a node at position 4 with length 3 covers
        /// 4, 5 and 6 but not 7, and if both it and its parent cover 5, the child is returned.
        /// </summary>
        private IFormulaTreeNode FindNodeAtFormulaPosition(IFormulaTreeNode node, int position)
        {
            if (node == null)
                return null;
            IFormulaTreeNode foundNode = FindNodeAtFormulaPosition(node.RightNode, position);
            if (foundNode != null)
                return foundNode;
            foundNode = FindNodeAtFormulaPosition(node.LeftNode, position);
            if (foundNode != null)
                return foundNode;
            for (int i = 0; i < node.ParameterCount; ++i)
            {
                foundNode = FindNodeAtFormulaPosition(node.GetParameter(i), position);
                if (foundNode != null)
                    return foundNode;
            }
            if (node.PositionInFormula <= position &&
                position < node.PositionInFormula + node.LengthInFormula)
            {
                return node;
            }
            return null;
        }

        /// <summary>
        /// Returns null when no tree exists or when no node covers the position.
        /// </summary>
        public IFormulaTreeNode FindNodeAtFormulaPosition(int position)
        {
            return FindNodeAtFormulaPosition(FormulaRootNode, position);
        }

        /// <summary>
        /// Rewrites the parser's English error text into resource strings. A message of the form 'X
        /// expected' keeps X, with EOF, ident and number replaced by localized words. For example,
        /// 'ident expected' at column 5 becomes ERR_PARSE_EXPECTED_SOMETHING formatted with the
        /// localized identifier word and 5. A negative column leaves the column out of the format.
        /// </summary>
        private static string GetLocalizedErrorMessageForCocoParseError(
            string originalMessage, int columnIndex)
        {
            string message;
            const string suffix = "expected";
            if (originalMessage.EndsWith(suffix))
            {
                string prefix = originalMessage.Substring(0,
                    originalMessage.Length - suffix.Length).Trim();
                if (prefix.Equals("EOF"))
                {
                    prefix = Resources.ERR_PARSE_END_OF_LINE;
                }
                if (prefix.Equals("ident"))
                {
                    prefix = Resources.ERR_PARSE_IDENT;
                }
                if (prefix.Equals("number"))
                {
                    prefix = Resources.ERR_PARSE_NUMBER;
                }
                if (columnIndex >= 0)
                {
                    message = string.Format(Resources.ERR_PARSE_EXPECTED_SOMETHING,
                                            prefix, columnIndex);
                }
                else
                {
                    message = string.Format(Resources.ERR_PARSE_EXPECTED_SOMETHING, prefix);
                }
            }
            else if (originalMessage.Equals("invalid ConstNumber"))
            {
                message = Resources.ERR_PARSE_INVALID_CONST_NUMBER;
            }
            else if (columnIndex >= 0)
            {
                // Any other message loses its own text: only the column is reported, or a general
                // message when there is no column.
                message = string.Format(Resources.ERR_PARSE_AT_POSITION, columnIndex);
            }
            else
            {
                message = Resources.ERR_PARSE_GENERAL;
            }

            return message;
        }
    }
}
