/*
 * Turns the scanner's tokens into a FormulaTreeNode tree, reading one token of lookahead. Each
 * grammar rule maps to one method that calls the rule of the next higher precedence, so the loops
 * in the binary rules build left-associative chains. Parse has to be called once: it reads the
 * first token and lets any SyntaxError raised deep in the recursion unwind back to it. Operator
 * nodes record the span of their operator tokens, not of their operands.
 */
using System;
using System.Globalization;

namespace Mivotor.Common.ReportFormula.Generator
{
    /// <summary>
    /// Recursive-descent parser of report formulas. It builds the FormulaTreeNode tree and, on the
    /// first syntax error, stops and records it in errors with its 1-based column (Root stays null).
    /// Grammar, from the lowest precedence to the highest:
    ///   Expression = AndExpr { ("OR" | "|") AndExpr }
    ///   AndExpr    = NotExpr { ("AND" | "&amp;") NotExpr }
    ///   NotExpr    = "NOT" NotExpr | Comparison
    ///   Comparison = Sum [ ("=" | "&lt;&gt;" | "&lt;" | "&lt;=" | "&gt;" | "&gt;=" | "CONTAINS" | "DOESN'T CONTAIN"
    ///                | "STARTS WITH" | "DOESN'T START WITH" | "ENDS WITH" | "DOESN'T END WITH") Sum
    ///                | "IS" ["NOT"] "BETWEEN" Sum "AND" Sum ]
    ///   Sum        = Product { ("+" | "-") Product }
    ///   Product    = Power { ("*" | "/") Power }
    ///   Power      = Unary { "^" Unary }
    ///   Unary      = "-" Unary | Member
    ///   Member     = Primary { "." Call }
    ///   Primary    = number | string | "(" Expression ")" | Call
    ///   Call       = ident [ "(" [ Expression { listSeparator Expression } ] ")" ]
    /// </summary>
    internal class Parser
    {
        public ParseErrors errors = new ParseErrors();

        private readonly Scanner m_Scanner;
        private readonly IParserLocalization m_Localization;
        /// <summary>
        /// The current token, not yet consumed; it is null until Parse reads the first one.
        /// </summary>
        private Token m_Lookahead;

        public Parser(Scanner scanner, IParserLocalization localization)
        {
            m_Scanner = scanner;
            m_Localization = localization;
        }

        public FormulaTreeNode Root { get; private set; }

        private class SyntaxError : Exception
        {
            public SyntaxError(Token token, string message)
                : base(message)
            {
                Column = token.Column;
            }

            public int Column { get; private set; }
        }

        public void Parse()
        {
            try
            {
                m_Lookahead = m_Scanner.Scan();
                FormulaTreeNode root = Expression();
                // A complete expression followed by more input is an error. For example, in "1 2"
                // Expression stops after 1, and the number at column 3 gets "EOF expected".
                if (m_Lookahead.Kind != TokenKind.EOF)
                    throw Expected("EOF");
                // Root is set only when the whole input has been consumed, so it stays null after
                // any error.
                Root = root;
            }
            catch (SyntaxError error)
            {
                errors.AddSyntaxError(1, error.Column, error.Message);
            }
        }

        private Token Next()
        {
            Token token = m_Lookahead;
            // At the end of the text the scanner keeps returning EOF, so calling Next repeatedly
            // is harmless.
            m_Lookahead = m_Scanner.Scan();
            return token;
        }

        private bool IsSymbol(string symbol)
        {
            return m_Lookahead.Is(TokenKind.Symbol, symbol);
        }

        private bool IsKeyword(string keyword)
        {
            return m_Lookahead.Is(TokenKind.Keyword, keyword);
        }

        /// <summary>A word that the grammar reads in one place only (CONTAIN, START, END, WITH).</summary>
        private bool IsWord(string word)
        {
            // CONTAIN, START, END and WITH are not in the scanner's keyword list and arrive as
            // identifiers, so they are matched case-insensitively here.
            return m_Lookahead.Kind == TokenKind.Ident
                && string.Equals(m_Lookahead.Text, word, StringComparison.OrdinalIgnoreCase);
        }

        private SyntaxError Expected(string what)
        {
            return new SyntaxError(m_Lookahead, what + " expected");
        }

        private Token ExpectWord(string word)
        {
            // Accepts either kind of token, because WITH arrives as an identifier and BETWEEN as a
            // keyword. Keyword text is stored in upper case, so keywords also match whatever case
            // was typed.
            if (!IsWord(word) && !IsKeyword(word))
                throw Expected("\"" + word + "\"");
            return Next();
        }

        private static FormulaTreeNode Binary(FormulaNodeType type, int position, int end,
            FormulaTreeNode left, FormulaTreeNode right)
        {
            // The span covers the operator token or tokens, e.g. "a <> b" gives position 2 and
            // length 2.
            var node = new FormulaTreeNode(type, position, end - position);
            node.LeftNode = left;
            node.RightNode = right;
            return node;
        }

        private FormulaTreeNode Expression()
        {
            FormulaTreeNode left = AndExpression();
            // Left-associative: "a OR b OR c" becomes OR(OR(a, b), c).
            while (IsKeyword("OR") || IsSymbol("|"))
            {
                Token op = Next();
                left = Binary(FormulaNodeType.OperatorOr, op.Position, op.End, left, AndExpression());
            }
            return left;
        }

        private FormulaTreeNode AndExpression()
        {
            FormulaTreeNode left = NotExpression();
            while (IsKeyword("AND") || IsSymbol("&"))
            {
                Token op = Next();
                left = Binary(FormulaNodeType.OperatorAnd, op.Position, op.End, left, NotExpression());
            }
            return left;
        }

        private FormulaTreeNode NotExpression()
        {
            // NOT binds more loosely than a comparison, so "NOT a = b" is NOT(a = b), and "NOT NOT
            // x" nests.
            if (IsKeyword("NOT"))
            {
                Token op = Next();
                var node = new FormulaTreeNode(FormulaNodeType.OperatorNot, op.Position, op.Length);
                node.LeftNode = NotExpression();
                return node;
            }
            return Comparison();
        }

        private FormulaTreeNode Comparison()
        {
            FormulaTreeNode left = Sum();
            FormulaNodeType type;
            // The first operator token is saved before it is consumed, so a multi-word operator
            // such as DOESN'T START WITH spans from its first word to its last.
            Token first = m_Lookahead;
            Token last;
            // The Sum above has already consumed + and -, so any other symbol that is not a
            // comparison, such as ")", falls through to the final else.
            if (m_Lookahead.Kind == TokenKind.Symbol && ComparisonSymbol(m_Lookahead.Text, out type))
            {
                last = Next();
            }
            else if (IsKeyword("CONTAINS"))
            {
                type = FormulaNodeType.OperatorContains;
                last = Next();
            }
            else if (IsKeyword("STARTS") || IsKeyword("ENDS"))
            {
                type = IsKeyword("STARTS") ? FormulaNodeType.OperatorStartsWith : FormulaNodeType.OperatorEndsWith;
                Next();
                last = ExpectWord("WITH");
            }
            else if (IsKeyword("DOESN'T"))
            {
                Next();
                // Only identifier words may follow DOESN'T, so "DOESN'T CONTAINS" fails: CONTAINS
                // arrives as a keyword.
                if (IsWord("CONTAIN"))
                {
                    type = FormulaNodeType.OperatorDoesNotContain;
                    last = Next();
                }
                else if (IsWord("START") || IsWord("END"))
                {
                    type = IsWord("START") ? FormulaNodeType.OperatorDoesNotStartWith : FormulaNodeType.OperatorDoesNotEndWith;
                    Next();
                    last = ExpectWord("WITH");
                }
                else
                {
                    throw Expected("\"CONTAIN\", \"START\" or \"END\"");
                }
            }
            else if (IsKeyword("IS"))
            {
                return Between(left);
            }
            else
            {
                // Comparisons do not chain. In "a = b = c" the second "=" goes unused back up to
                // Parse, which reports "EOF expected".
                return left;
            }
            // The right operand is a Sum, so "a = b AND c" is (a = b) AND c.
            return Binary(type, first.Position, last.End, left, Sum());
        }

        private static bool ComparisonSymbol(string symbol, out FormulaNodeType type)
        {
            switch (symbol)
            {
                case "=": type = FormulaNodeType.OperatorEqual; return true;
                case "<>": type = FormulaNodeType.OperatorNotEqual; return true;
                case "<": type = FormulaNodeType.OperatorLess; return true;
                case "<=": type = FormulaNodeType.OperatorLessEqual; return true;
                case ">": type = FormulaNodeType.OperatorGreater; return true;
                case ">=": type = FormulaNodeType.OperatorGreaterEqual; return true;
                // The out value is a placeholder; callers ignore it when the method returns false.
                default: type = FormulaNodeType.Identifier; return false;
            }
        }

        /// <summary>value IS [NOT] BETWEEN lower AND upper: three parameters, no left or right node.</summary>
        private FormulaTreeNode Between(FormulaTreeNode value)
        {
            // Consumes IS; the node spans from IS to BETWEEN.
            Token first = Next();
            var type = FormulaNodeType.OperatorIsBetween;
            if (IsKeyword("NOT"))
            {
                Next();
                type = FormulaNodeType.OperatorIsNotBetween;
            }
            Token last = ExpectWord("BETWEEN");
            var node = new FormulaTreeNode(type, first.Position, last.End - first.Position);
            node.AddParameter(value);
            // Both bounds are parsed as a Sum, so the AND between them is read as the separator,
            // not as a logical AND. For example, "x IS BETWEEN 1 AND 5" gives lower 1 and upper 5.
            node.AddParameter(Sum());
            if (!IsKeyword("AND") && !IsSymbol("&"))
                throw Expected("\"AND\"");
            Next();
            node.AddParameter(Sum());
            return node;
        }

        private FormulaTreeNode Sum()
        {
            FormulaTreeNode left = Product();
            while (IsSymbol("+") || IsSymbol("-"))
            {
                Token op = Next();
                // Sum only enters the loop on + or -, so any text other than "+" is a minus.
                var type = op.Text == "+" ? FormulaNodeType.OperatorAdd : FormulaNodeType.OperatorSub;
                left = Binary(type, op.Position, op.End, left, Product());
            }
            return left;
        }

        private FormulaTreeNode Product()
        {
            FormulaTreeNode left = Power();
            while (IsSymbol("*") || IsSymbol("/"))
            {
                Token op = Next();
                var type = op.Text == "*" ? FormulaNodeType.OperatorMul : FormulaNodeType.OperatorDiv;
                left = Binary(type, op.Position, op.End, left, Power());
            }
            return left;
        }

        private FormulaTreeNode Power()
        {
            FormulaTreeNode left = Unary();
            // Left-associative: 2^3^2 becomes Pow(Pow(2, 3), 2).
            while (IsSymbol("^"))
            {
                Token op = Next();
                left = Binary(FormulaNodeType.OperatorPow, op.Position, op.End, left, Unary());
            }
            return left;
        }

        private FormulaTreeNode Unary()
        {
            // Unary minus binds more tightly than ^, because Power reads its operands through
            // Unary. For example, "-2^2" becomes Pow(Neg(2), 2).
            if (IsSymbol("-"))
            {
                Token op = Next();
                var node = new FormulaTreeNode(FormulaNodeType.OperatorNeg, op.Position);
                node.LeftNode = Unary();
                return node;
            }
            return Member();
        }

        private FormulaTreeNode Member()
        {
            FormulaTreeNode left = Primary();
            while (IsSymbol("."))
            {
                Token op = Next();
                // After the dot any word names a member, keywords included.
                if (m_Lookahead.Kind != TokenKind.Ident && m_Lookahead.Kind != TokenKind.Keyword)
                    throw Expected("ident");
                // Call takes the member's text as written in the token, so a keyword used as a
                // member, as in "x.and", keeps its upper-cased text "AND".
                left = Binary(FormulaNodeType.OperatorDot, op.Position, op.End, left, Call());
            }
            return left;
        }

        private FormulaTreeNode Primary()
        {
            Token token = m_Lookahead;
            switch (token.Kind)
            {
                case TokenKind.Number:
                    Next();
                    return new FormulaTreeNode(FormulaNodeType.ConstNumber, ToNumber(token), token.Position, token.Length);
                case TokenKind.String:
                    Next();
                    return new FormulaTreeNode(FormulaNodeType.ConstString, token.Text, token.Position, token.Length);
                case TokenKind.Ident:
                    // Keywords cannot start an operand; they fall through to "invalid operand".
                    return Call();
                case TokenKind.Symbol:
                    if (token.Text == "(")
                    {
                        Next();
                        FormulaTreeNode inner = Expression();
                        if (!IsSymbol(")"))
                            throw Expected("\")\"");
                        Token close = Next();
                        // The node spans from "(" to ")" inclusive.
                        var node = new FormulaTreeNode(FormulaNodeType.Parenthesis, token.Position, close.End - token.Position);
                        node.LeftNode = inner;
                        return node;
                    }
                    break;
            }
            // An Invalid token, such as an unterminated string, gives "invalid character".
            // Anything else here gives "invalid operand", e.g. EOF at column 4 in "1 +".
            throw new SyntaxError(token, token.Kind == TokenKind.Invalid ? "invalid character" : "invalid operand");
        }

        private FormulaTreeNode Call()
        {
            // Consumes the name without checking its kind; both callers check it first.
            Token name = Next();
            var node = new FormulaTreeNode(FormulaNodeType.Identifier, name.Text, name.Position, name.Length);
            if (IsSymbol("("))
            {
                Next();
                // "f()" adds no parameters.
                if (!IsSymbol(")"))
                {
                    node.AddParameter(Expression());
                    // The scanner emits the list separator as a one-character Symbol, so it is
                    // compared as a string.
                    string separator = m_Localization.ListSeparator.ToString();
                    while (IsSymbol(separator))
                    {
                        Next();
                        node.AddParameter(Expression());
                    }
                }
                if (!IsSymbol(")"))
                    throw Expected("\")\"");
                Next();
            }
            return node;
        }

        private double ToNumber(Token token)
        {
            // The localized separator is replaced by '.' and the text parsed invariantly, so with
            // ',' the text "1,5" becomes 1.5. NumberStyles.Float accepts the exponent part.
            string text = token.Text.Replace(m_Localization.DecimalSeparator, '.');
            double value;
            // A value too large for a double, such as 1e999, is rejected as an invalid constant.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || double.IsInfinity(value))
            {
                throw new SyntaxError(token, ParseErrors.InvalidConstNumber);
            }
            return value;
        }
    }
}
