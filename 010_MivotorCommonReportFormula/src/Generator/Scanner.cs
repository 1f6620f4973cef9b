/*
 * Splits formula text into tokens on demand: the parser calls Scan once per token, and each call
 * skips whitespace, then reads from the current offset and moves it past the token through Make.
 * The order of the checks in Scan decides how a character is read: digit, quote, word start, list
 * separator, then two-character symbols before one-character ones. Bad input never throws; it
 * produces Invalid tokens, and the end of the text yields EOF on every further call.
 */
using System.Text;

namespace Mivotor.Common.ReportFormula.Generator
{
    internal enum TokenKind
    {
        EOF,
        Number,
        String,
        Ident,
        Keyword,        // AND, OR, NOT, CONTAINS, DOESN'T, STARTS, ENDS, IS, BETWEEN (text in upper case)
        Symbol,         // + - * / ^ ( ) . = <> < <= > >= & | and the list separator
        Invalid,        // a character that starts no token, or a string without its closing quote
    }

    internal class Token
    {
        public Token(TokenKind kind, string text, int position, int length)
        {
            Kind = kind;
            Text = text;
            Position = position;
            Length = length;
        }

        public TokenKind Kind { get; private set; }

        /// <summary>Symbols and keywords as written in the grammar, numbers as typed, strings unescaped.</summary>
        public string Text { get; private set; }

        /// <summary>0-based offset into the formula.</summary>
        public int Position { get; private set; }

        /// <summary>
        /// Counted in source characters, so for a string it includes the quotes and escapes and can
        /// differ from Text.Length.
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Exclusive end offset: the first character after the token.
        /// </summary>
        public int End
        {
            get { return Position + Length; }
        }

        /// <summary>1-based column, as error messages report it.</summary>
        public int Column
        {
            get { return Position + 1; }
        }

        public bool Is(TokenKind kind, string text)
        {
            return Kind == kind && Text == text;
        }
    }

    /// <summary>
    /// Splits a report formula into tokens. Numbers use the localization's decimal separator, and
    /// the localization's list separator separates function arguments.
    /// </summary>
    internal class Scanner
    {
        /// <summary>
        /// Stored in upper case; words are upper-cased before lookup, so keywords are
        /// case-insensitive.
        /// </summary>
        private static readonly string[] s_Keywords =
            { "AND", "OR", "NOT", "CONTAINS", "DOESN'T", "STARTS", "ENDS", "IS", "BETWEEN" };
        private static readonly string[] s_TwoCharSymbols = { "<>", "<=", ">=" };
        private const string OneCharSymbols = "+-*/^().=<>&|";

        private readonly string m_Text;
        private readonly IParserLocalization m_Localization;
        private int m_Position;

        public Scanner(string text, IParserLocalization localization)
        {
            // Null text is scanned as empty and yields EOF at once.
            m_Text = text ?? string.Empty;
            m_Localization = localization;
        }

        public Token Scan()
        {
            while (m_Position < m_Text.Length && char.IsWhiteSpace(m_Text[m_Position]))
                m_Position++;
            int start = m_Position;
            if (start >= m_Text.Length)
                return new Token(TokenKind.EOF, string.Empty, start, 0);

            char c = m_Text[start];
            if (char.IsDigit(c))
                return ScanNumber(start);
            if (c == '"')
                return ScanString(start);
            if (char.IsLetter(c) || c == '_' || c == '$')
                return ScanWord(start);
            // Checked before the symbol tables, so a separator such as ';', which is in neither
            // list, still becomes a Symbol.
            if (c == m_Localization.ListSeparator)
                return Make(TokenKind.Symbol, c.ToString(), start, 1);
            foreach (string symbol in s_TwoCharSymbols)
            {
                // Two-character symbols are tried first so that "<=" is not split into "<" and
                // "=". Near the end of the text the shorter comparison never matches.
                if (string.CompareOrdinal(m_Text, start, symbol, 0, 2) == 0)
                    return Make(TokenKind.Symbol, symbol, start, 2);
            }
            if (OneCharSymbols.IndexOf(c) >= 0)
                return Make(TokenKind.Symbol, c.ToString(), start, 1);
            // Any other character, such as "#", becomes a one-character Invalid token.
            return Make(TokenKind.Invalid, c.ToString(), start, 1);
        }

        private Token Make(TokenKind kind, string text, int start, int length)
        {
            m_Position = start + length;
            return new Token(kind, text, start, length);
        }

        private bool IsDigitAt(int position)
        {
            return position < m_Text.Length && char.IsDigit(m_Text[position]);
        }

        private int SkipDigits(int position)
        {
            while (IsDigitAt(position))
                position++;
            return position;
        }

        /// <summary>digits [separator digits] [(e|E) [+|-] digits]</summary>
        private Token ScanNumber(int start)
        {
            int end = SkipDigits(start);
            // The decimal separator is taken only when a digit follows it, so "1." gives Number
            // "1" followed by a separate token for the separator character.
            if (end < m_Text.Length && m_Text[end] == m_Localization.DecimalSeparator && IsDigitAt(end + 1))
                end = SkipDigits(end + 1);
            // The exponent is taken only when digits follow it: "2e+5" is one number, but "2e" is
            // Number "2" followed by the identifier "e".
            if (end < m_Text.Length && (m_Text[end] == 'e' || m_Text[end] == 'E'))
            {
                int exponent = end + 1;
                if (exponent < m_Text.Length && (m_Text[exponent] == '+' || m_Text[exponent] == '-'))
                    exponent++;
                if (IsDigitAt(exponent))
                    end = SkipDigits(exponent);
            }
            // A number never carries a sign; the parser reads a leading minus as unary negation.
            return Make(TokenKind.Number, m_Text.Substring(start, end - start), start, end - start);
        }

        /// <summary>"text" where \" stands for a quote; without the closing quote it is Invalid.</summary>
        private Token ScanString(int start)
        {
            var text = new StringBuilder();
            int i = start + 1;
            while (i < m_Text.Length && m_Text[i] != '"')
            {
                // Backslash-quote is the only escape; any other backslash is kept literally, so
                // "a\"b" yields a"b.
                if (m_Text[i] == '\\' && i + 1 < m_Text.Length && m_Text[i + 1] == '"')
                    i++;
                text.Append(m_Text[i]);
                i++;
            }
            if (i >= m_Text.Length)
                return Make(TokenKind.Invalid, "\"", start, m_Text.Length - start);
            return Make(TokenKind.String, text.ToString(), start, i + 1 - start);
        }

        private bool IsWordCharAt(int position)
        {
            return position < m_Text.Length && (char.IsLetterOrDigit(m_Text[position]) || m_Text[position] == '_');
        }

        /// <summary>An identifier ($ may start it, "$(any text)" is one macro name) or a keyword.</summary>
        private Token ScanWord(int start)
        {
            int end = start + 1;
            // The first ')' ends the macro name, so "$(a(b))" gives the identifier "$(a(b)" and
            // then a ")" symbol.
            if (m_Text[start] == '$' && end < m_Text.Length && m_Text[end] == '(')
            {
                int close = m_Text.IndexOf(')', end);
                if (close < 0)
                    return Make(TokenKind.Invalid, "$", start, m_Text.Length - start);
                return Make(TokenKind.Ident, m_Text.Substring(start, close + 1 - start), start, close + 1 - start);
            }
            // '$' can only start a word, so "a$b" scans as "a" followed by "$b".
            while (IsWordCharAt(end))
                end++;
            string word = m_Text.Substring(start, end - start);
            // DOESN'T is one keyword although it holds an apostrophe.
            if (string.Equals(word, "DOESN", System.StringComparison.OrdinalIgnoreCase)
                && end + 1 < m_Text.Length && m_Text[end] == '\'' && char.ToUpperInvariant(m_Text[end + 1]) == 'T'
                && !IsWordCharAt(end + 2))
            {
                end += 2;
                word = m_Text.Substring(start, end - start);
            }
            // Keywords carry upper-case text, while identifiers keep the case they were typed in.
            string upper = word.ToUpperInvariant();
            if (System.Array.IndexOf(s_Keywords, upper) >= 0)
                return Make(TokenKind.Keyword, upper, start, end - start);
            return Make(TokenKind.Ident, word, start, end - start);
        }
    }
}
