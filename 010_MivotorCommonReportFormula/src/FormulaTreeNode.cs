/*
 * Builds one node of a parsed formula tree: a node type, a string or number value, left and right
 * children, a parent link, an optional ordered parameter list, and the node's position and length
 * in the source text. Setting LeftNode or RightNode, or calling AddParameter, also sets the
 * child's parent link. FormulaObject and Localization walk up these links to the nearest node that
 * holds a formula object, falling back to the invariant localization. ToFormulaString rebuilds
 * formula text by recursing through children and parameters, while ToString gives only the node's
 * own token. The explicit IFormulaTreeNode members give a read-only view of the same data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.ReportFormula
{
    internal class FormulaTreeNode : IFormulaTreeNode
    {
        /// <summary>
        /// Marks a position or length that has not been set; both fields start with this value, and
        /// the first constructor keeps it as the length for any type its switch does not list.
        /// </summary>
        internal const int NOT_KNOWN_YET = -1;

        // Token members
        private FormulaNodeType m_type;
        /// <summary>
        /// Shared by Identifier and ConstString; Type decides which meaning applies, since both
        /// getters return this same field.
        /// </summary>
        private string m_stringValue;
        private double m_numericValue;
        private FormulaTreeNode m_leftNode;
        private FormulaTreeNode m_rightNode;
        /// <summary>
        /// Set only by the LeftNode and RightNode setters and by AddParameter; replacing a child
        /// does not clear the old child's link.
        /// </summary>
        private FormulaTreeNode m_parentNode;
        /// <summary>
        /// Stays null until the first AddParameter call; ParameterCount treats null as zero.
        /// </summary>
        private List<FormulaTreeNode> m_parameters;
        /// <summary>
        /// Usually set on one node only; descendants find it through the FormulaObject getter's
        /// walk up the parents.
        /// </summary>
        private ReportFormula m_formulaObject;
        private int m_positionInFormula = NOT_KNOWN_YET;
        private int m_lengthInFormula = NOT_KNOWN_YET;

        /// <summary>
        /// Derives the token length from the operator's width in the text: one-character operators
        /// such as "+" or the unary "-" get 1, "&lt;&gt;", "&gt;=" and "&lt;=" get 2, and the
        /// keyword NOT gets 3.
        /// </summary>
        public FormulaTreeNode(FormulaNodeType type, int positionInFormula)
        {
            this.Type = type;
            this.PositionInFormula = positionInFormula;

            switch (Type)
            {
                // binary operator
                case FormulaNodeType.OperatorAdd:
                case FormulaNodeType.OperatorSub:
                case FormulaNodeType.OperatorMul:
                case FormulaNodeType.OperatorDiv:
                case FormulaNodeType.OperatorPow:
                case FormulaNodeType.OperatorAnd:
                case FormulaNodeType.OperatorOr:
                case FormulaNodeType.OperatorEqual:
                case FormulaNodeType.OperatorGreater:
                case FormulaNodeType.OperatorLess:
                case FormulaNodeType.OperatorDot:
                case FormulaNodeType.OperatorNeg:
                    LengthInFormula = 1;
                    break;
                case FormulaNodeType.OperatorNotEqual:
                case FormulaNodeType.OperatorGreaterEqual:
                case FormulaNodeType.OperatorLessEqual:
                    LengthInFormula = 2;
                    break;
                case FormulaNodeType.OperatorNot:
                    LengthInFormula = 3;
                    break;
            }
        }

        public FormulaTreeNode(FormulaNodeType type, int positionInFormula, int lengthInFormula)
        {
            this.Type = type;
            this.PositionInFormula = positionInFormula;
            this.LengthInFormula = lengthInFormula;
        }

        /// <summary>
        /// Chains to the position and length constructor, then stores the value through the
        /// matching setter, which also sets Type again; for any type other than ConstString or
        /// Identifier the string is dropped.
        /// </summary>
        public FormulaTreeNode(FormulaNodeType type, string value, int positionInFormula, int lengthInFormula)
            : this(type, positionInFormula, lengthInFormula)
        {
            this.Type = type;
            switch (type)
            {
                case FormulaNodeType.ConstString:
                    this.ConstString = value;
                    break;
                case FormulaNodeType.Identifier:
                    this.Identifier = value;
                    break;
            }
        }

        /// <summary>
        /// Only ConstNumber keeps the value; for any other type the number is ignored and
        /// m_numericValue stays 0.
        /// </summary>
        public FormulaTreeNode(FormulaNodeType type, double value, int positionInFormula, int lengthInFormula)
            : this(type, positionInFormula, lengthInFormula)
        {
            this.Type = type;
            switch (type)
            {
                case FormulaNodeType.ConstNumber:
                    this.ConstNumber = value;
                    break;
            }
        }

        public FormulaNodeType Type
        {
            get { return m_type; }
            protected set { m_type = value; }
        }

        /// <summary>
        /// The setter forces Type to Identifier, so storing a value through it also changes the
        /// node's kind.
        /// </summary>
        public string Identifier
        {
            get { return m_stringValue; }
            protected set
            {
                this.Type = FormulaNodeType.Identifier;
                m_stringValue = value;
            }
        }

        public string ConstString
        {
            get { return m_stringValue; }
            protected set
            {
                this.Type = FormulaNodeType.ConstString;
                m_stringValue = value;
            }
        }

        public double ConstNumber
        {
            get { return m_numericValue; }
            protected set
            {
                this.Type = FormulaNodeType.ConstNumber;
                m_numericValue = value;
            }
        }

        /// <summary>
        /// The parent link is set on the new child before it is stored; passing null detaches
        /// nothing and only clears the slot.
        /// </summary>
        public FormulaTreeNode LeftNode
        {
            get { return m_leftNode; }
            set
            {
                if (value != null)
                {
                    value.ParentNode = this;
                }
                m_leftNode = value;
            }
        }

        public FormulaTreeNode RightNode
        {
            get { return m_rightNode; }
            set
            {
                if (value != null)
                {
                    value.ParentNode = this;
                }
                m_rightNode = value;
            }
        }

        public FormulaTreeNode ParentNode
        {
            get { return m_parentNode; }
            protected set { m_parentNode = value; }
        }

        public int PositionInFormula
        {
            get { return m_positionInFormula; }
            set { m_positionInFormula = value; }
        }

        public int LengthInFormula
        {
            get { return m_lengthInFormula; }
            set { m_lengthInFormula = value; }
        }

        public int ParameterCount
        {
            get { return ((m_parameters == null) ? 0 : m_parameters.Count); }
        }

        public bool HasParameters
        {
            get { return (this.ParameterCount > 0); }
        }

        /// <summary>
        /// Returns this node's own formula object if set, otherwise the parent's, recursively. For
        /// example, a leaf two levels below a root holding the object resolves it through two
        /// recursive calls; a tree where no node holds one yields null.
        /// </summary>
        public ReportFormula FormulaObject
        {
            get
            {
                if (m_formulaObject == null)
                {
                    if (this.ParentNode == null)
                    {
                        return null;
                    }
                    else
                    {
                        return this.ParentNode.FormulaObject;
                    }
                }
                else
                {
                    return m_formulaObject;
                }
            }
            internal set { m_formulaObject = value; }
        }

        /// <summary>
        /// Falls back to ReportFormula.InvariantParserLocalization when the node is not attached to
        /// any formula object.
        /// </summary>
        public IParserLocalization Localization
        {
            get
            {
                var f = this.FormulaObject;
                return (f == null ? ReportFormula.InvariantParserLocalization : f.ParserLocalization);
            }
        }

        /// <summary>
        /// A null node is ignored; others are appended, so call order fixes both the order in the
        /// output text and the GetParameter index.
        /// </summary>
        public void AddParameter(FormulaTreeNode parameterNode)
        {
            if (parameterNode == null)
            {
                return;
            }

            if (m_parameters == null)
            {
                m_parameters = new List<FormulaTreeNode>();
            }

            parameterNode.ParentNode = this;
            m_parameters.Add(parameterNode);
        }

        public override string ToString()
        {
            return this.ToString(Localization);
        }

        /// <summary>
        /// Returns the single token for this node, not the whole subtree; AND and OR print as
        /// "&amp;" and "|" only under InvariantParserLocalization, and any type not listed gives an
        /// empty string.
        /// </summary>
        private string ToString(IParserLocalization localization)
        {
            switch (Type)
            {
                case FormulaNodeType.OperatorAdd:
                    return "+";
                case FormulaNodeType.OperatorSub:
                    return "-";
                case FormulaNodeType.OperatorMul:
                    return "*";
                case FormulaNodeType.OperatorDiv:
                    return "/";
                case FormulaNodeType.OperatorPow:
                    return "^";
                case FormulaNodeType.OperatorAnd:
                    return (localization is InvariantParserLocalization ? "&" : "AND");
                case FormulaNodeType.OperatorOr:
                    return (localization is InvariantParserLocalization ? "|" : "OR");
                case FormulaNodeType.OperatorEqual:
                    return "=";
                case FormulaNodeType.OperatorNotEqual:
                    return "<>";
                case FormulaNodeType.OperatorGreater:
                    return ">";
                case FormulaNodeType.OperatorGreaterEqual:
                    return ">=";
                case FormulaNodeType.OperatorLess:
                    return "<";
                case FormulaNodeType.OperatorLessEqual:
                    return "<=";
                case FormulaNodeType.OperatorDot:
                    return ".";
                case FormulaNodeType.Parenthesis:
                    return "()";
                case FormulaNodeType.Identifier:
                    return this.Identifier;
                case FormulaNodeType.ConstString:
                    return StringHelper.Quote(this.ConstString);
                case FormulaNodeType.ConstNumber:
                    // The number is formatted with the localization's NumberFormat, so separators
                    // such as the decimal mark follow that localization.
                    return this.ConstNumber.ToString(localization.NumberFormat);
                case FormulaNodeType.OperatorIsBetween:
                    return "IS BETWEEN";
                case FormulaNodeType.OperatorIsNotBetween:
                    return "IS NOT BETWEEN";
                case FormulaNodeType.OperatorStartsWith:
                    return "STARTS WITH";
                case FormulaNodeType.OperatorDoesNotStartWith:
                    return "DOESN'T START WITH";
                case FormulaNodeType.OperatorEndsWith:
                    return "ENDS WITH";
                case FormulaNodeType.OperatorDoesNotEndWith:
                    return "DOESN'T END WITH";
                case FormulaNodeType.OperatorContains:
                    return "CONTAINS";
                case FormulaNodeType.OperatorDoesNotContain:
                    return "DOESN'T CONTAIN";
                case FormulaNodeType.OperatorNot:
                    return "NOT";
                case FormulaNodeType.OperatorNeg:
                    return "-";
                default:
                    return string.Empty;
            }
        }

        public string ToFormulaString()
        {
            return this.ToFormulaString(Localization);
        }

        /// <summary>
        /// Rebuilds the text of the whole subtree under this node by recursion; a null localization
        /// throws ArgumentNullException before any work is done.
        /// </summary>
        public string ToFormulaString(IParserLocalization localization)
        {
            if (localization == null)
            {
                throw new ArgumentNullException("localization");
            }

            string formula;
            switch (this.Type)
            {
                // Reads the tested value and both bounds from parameters 0, 1 and 2, so the node
                // needs three parameters; for example "x IS BETWEEN 1 AND 5".
                case FormulaNodeType.OperatorIsBetween:
                    formula = string.Format("{0} IS BETWEEN {1} AND {2}", FormulaStringFrom(m_parameters[0], localization), FormulaStringFrom(m_parameters[1], localization), FormulaStringFrom(m_parameters[2], localization));
                    break;
                case FormulaNodeType.OperatorIsNotBetween:
                    formula = string.Format("{0} IS NOT BETWEEN {1} AND {2}", FormulaStringFrom(m_parameters[0], localization), FormulaStringFrom(m_parameters[1], localization), FormulaStringFrom(m_parameters[2], localization));
                    break;
                case FormulaNodeType.Parenthesis:
                    formula = "(" + FormulaStringFrom(this.LeftNode, localization) + ")";
                    break;
                // An identifier with parameters prints as a call, joined by the localization's
                // ListSeparator: with ";" as the separator, name Max and parameters a and b give
                // "Max(a;b)". With no parameters only the bare name is printed.
                case FormulaNodeType.Identifier:
                    formula = this.Identifier;
                    if (this.HasParameters)
                    {
                        formula += "(";
                        var n = this.ParameterCount;
                        for (var i = 0; i < n; i++)
                        {
                            if (i > 0)
                            {
                                formula += localization.ListSeparator;
                            }
                            // No null check is needed here because AddParameter never stores null.
                            formula += m_parameters[i].ToFormulaString(localization);
                        }
                        formula += ")";
                    }
                    break;
                case FormulaNodeType.OperatorNeg:
                    formula = "-" + FormulaStringFrom(this.LeftNode, localization);
                    break;
                case FormulaNodeType.OperatorNot:
                    formula = "NOT " + FormulaStringFrom(this.LeftNode, localization);
                    break;
                // Constants return at once because their text is exactly their token.
                case FormulaNodeType.ConstString:
                case FormulaNodeType.ConstNumber:
                    return this.ToString(localization);
                default:
                    {
                        var op = this.ToString(localization);
                        formula = string.Format(IsOperatorSymbol(op) ? "{0}{1}{2}" : "{0} {1} {2}", FormulaStringFrom(this.LeftNode, localization), op, FormulaStringFrom(this.RightNode, localization));
                        break;
                    }
            }

            return formula;
        }

        /// <summary>
        /// Looks only at the first character, so "&lt;&gt;" counts as a symbol while "IS BETWEEN"
        /// does not.
        /// </summary>
        private static bool IsOperatorSymbol(string operatorName)
        {
            return !char.IsLetterOrDigit(operatorName[0]);
        }

        /// <summary>
        /// A missing child becomes an empty string, so an operator with no right operand prints as,
        /// for example, "a+".
        /// </summary>
        private static string FormulaStringFrom(FormulaTreeNode node, IParserLocalization localization)
        {
            if (node == null)
            {
                return string.Empty;
            }
            else
            {
                return node.ToFormulaString(localization);
            }
        }

        /// <summary>
        /// Follows the LeftNode chain down to the leftmost leaf and returns its start. For "a+b",
        /// with a at 0 and + at 1, the result is 0.
        /// </summary>
        internal int LeftMostItemPosition
        {
            get
            {
                if (LeftNode == null)
                {
                    return this.PositionInFormula;
                }
                else
                {
                    return LeftNode.LeftMostItemPosition;
                }
            }
        }

        internal int RightMostItemPosition
        {
            get
            {
                if (RightNode == null)
                {
                    // The end is exclusive, position plus length: in "a+b", b at 2 with length 1
                    // gives 3.
                    return this.PositionInFormula + this.LengthInFormula;
                }
                else
                {
                    return RightNode.RightMostItemPosition;
                }
            }
        }

        /// <summary>
        /// The interface members only read; every setter stays reachable only through the class
        /// itself.
        /// </summary>
        FormulaNodeType IFormulaTreeNode.Type
        {
            get { return this.Type; }
        }

        IFormulaTreeNode IFormulaTreeNode.LeftNode
        {
            get { return this.LeftNode; }
        }

        IFormulaTreeNode IFormulaTreeNode.RightNode
        {
            get { return this.RightNode; }
        }

        IFormulaTreeNode IFormulaTreeNode.ParentNode
        {
            get { return this.ParentNode; }
        }

        /// <summary>
        /// Uses the node's own Localization, found through its formula object or the invariant
        /// fallback.
        /// </summary>
        string IFormulaTreeNode.Formula
        {
            get { return this.ToFormulaString(); }
        }

        int IFormulaTreeNode.ParameterCount
        {
            get { return this.ParameterCount; }
        }

        /// <summary>
        /// The range check runs first, so a node with no parameter list throws
        /// IndexOutOfRangeException rather than failing on the null list.
        /// </summary>
        IFormulaTreeNode IFormulaTreeNode.GetParameter(int index)
        {
            if (index < 0 || index >= this.ParameterCount)
            {
                throw new IndexOutOfRangeException();
            }
            return m_parameters[index];
        }

        string IFormulaTreeNode.Identifier
        {
            get { return this.Identifier; }
        }

        string IFormulaTreeNode.ConstString
        {
            get { return this.ConstString; }
        }

        double IFormulaTreeNode.ConstNumber
        {
            get { return this.ConstNumber; }
        }

        int IFormulaTreeNode.PositionInFormula
        {
            get { return this.PositionInFormula; }
        }

        int IFormulaTreeNode.LengthInFormula
        {
            get { return this.LengthInFormula; }
        }

    }
}
