using System;
using System.Collections.Generic;
using System.Text;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>An argument of an identifier as written in the formula text.</summary>
    public class DotSeparatedIdentifierArgument
    {
        public DotSeparatedIdentifierArgument(string text) { Text = text; }
        public string Text { get; }
    }

    /// <summary>One identifier of a dotted chain, with its arguments and its place in the text.</summary>
    public class DotSeparatedIdentifier
    {
        public DotSeparatedIdentifier(string name, int start, int length, IList<DotSeparatedIdentifierArgument> arguments)
        {
            Name = name;
            Start = start;
            Length = length;
            Arguments = arguments;
        }

        public string Name { get; }
        public int Start { get; }
        /// <summary>The length of the name and its argument list.</summary>
        public int Length { get; }
        public IList<DotSeparatedIdentifierArgument> Arguments { get; }
    }

    /// <summary>
    /// The dotted identifier chain that ends at a text position ("peak.area(2)" gives peak and
    /// area with argument 2), and the text before the chain.
    /// </summary>
    public class DotSeparatedIdentifierList : List<DotSeparatedIdentifier>
    {
        private string m_Text = string.Empty;

        public IList<DotSeparatedIdentifierArgument> Arguments
        {
            get { return Count == 0 ? new List<DotSeparatedIdentifierArgument>() : this[Count - 1].Arguments; }
        }

        /// <summary>The text from the start of the formula to the start of identifier <paramref name="index"/>.</summary>
        public string GetMatchedString(int index)
        {
            if (index < 0 || index >= Count) return m_Text;
            return m_Text.Substring(0, this[index].Start);
        }

        public static DotSeparatedIdentifierList Parse(string text, int position)
        {
            var list = new DotSeparatedIdentifierList { m_Text = text ?? string.Empty };
            text = list.m_Text;
            position = Math.Max(0, Math.Min(position, text.Length));
            // Extend the position over the identifier and argument list it stands in.
            int end = position;
            while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_')) end++;
            if (end < text.Length && text[end] == '(')
            {
                int close = text.IndexOf(')', end);
                end = close < 0 ? text.Length : close + 1;
            }
            // Walk back over "name(args)" parts separated by dots.
            var parts = new List<DotSeparatedIdentifier>();
            int i = end;
            while (i > 0)
            {
                int partEnd = i;
                var arguments = new List<DotSeparatedIdentifierArgument>();
                if (text[i - 1] == ')')
                {
                    int open = text.LastIndexOf('(', i - 1);
                    if (open < 0) break;
                    foreach (string argument in SplitArguments(text.Substring(open + 1, i - open - 2)))
                        arguments.Add(new DotSeparatedIdentifierArgument(argument));
                    i = open;
                }
                int nameEnd = i;
                while (i > 0 && (char.IsLetterOrDigit(text[i - 1]) || text[i - 1] == '_')) i--;
                if (i == nameEnd) break;
                parts.Insert(0, new DotSeparatedIdentifier(text.Substring(i, nameEnd - i), i, partEnd - i, arguments));
                if (i > 0 && text[i - 1] == '.') i--;
                else break;
            }
            list.AddRange(parts);
            return list;
        }

        private static IEnumerable<string> SplitArguments(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) yield break;
            var current = new StringBuilder();
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '"') quoted = !quoted;
                if (c == ',' && !quoted)
                {
                    yield return current.ToString().Trim();
                    current.Clear();
                }
                else current.Append(c);
            }
            yield return current.ToString().Trim();
        }
    }
}
