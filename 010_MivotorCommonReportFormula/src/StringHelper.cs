using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Mivotor.Common.ReportFormula
{
    public static class StringHelper
    {
        /// <summary>
        /// Returns a copy of the text with quotation marks escaped.
        /// </summary>
        public static string EscapeQuotationMarks(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            // Only double quotes are escaped. Existing backslashes are left as they are, so text
            // that ends in a backslash will not read back the same after Quote and Unquote.
            return text.Replace("\"", "\\\"");
        }

        /// <summary>
        /// Returns a copy of the text surrounded with double quotes after making
        /// sure there are no quotation marks in the middle of the text.
        /// </summary>
        public static string Quote(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            return "\"" + EscapeQuotationMarks(text) + "\"";
        }//Quote

        /// <summary>
        /// Checks whether text is quoted with either single or double quotation marks
        /// and takes the quotation marks out. Escaped quotation marks
        /// are resolved. If text has no quotes, null is returned.
        /// </summary>
        /// <param name="text">The quoted text.</param>
        public static string Unquote(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            string result = null;
            // Needs at least two characters, so a lone quote mark gives null. Text with matching
            // quotes but nothing between them gives an empty string, not null.
            if (text.Length > 1)
            {
                if (text[0] == '"' && text[text.Length - 1] == '"')
                {
                    result = text.Substring(1, text.Length - 2);
                    result = result.Replace("\\\"", "\"");
                }
                else
                {
                    if (text[0] == '\'' && text[text.Length - 1] == '\'')
                    {
                        result = text.Substring(1, text.Length - 2);
                        result = result.Replace("\\'", "'");
                    }
                }
            }
            return result;
        } //Unquote

        /// <summary>
        /// Raises ArgumentOutOfRangeException from Substring when start or start + length falls
        /// outside the text.
        /// </summary>
        public static string ReplaceSubstring(this string text, int start, int length, string replacement)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            return text.Substring(0, start) + replacement + text.Substring(start + length);
        } //ReplaceSubString

        /// <summary>
        /// Creates a new string in which all occurrences of invalid file name chars are
        /// replaced with an underscore character.
        /// </summary>
        public static string ReplaceInvalidFileNameCharsWithUnderscore(this string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            StringBuilder sb = new StringBuilder(text.Length);
            HashSet<char> charsToReplace = new HashSet<char>(Path.GetInvalidFileNameChars());

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (charsToReplace.Contains(c))
                    c = '_';
                sb.Append(c);
            }
            return sb.ToString();
        } //ReplaceInvalidFileNameCharsWithUnderscore

        /// <summary>
        /// Creates a new string in which all occurrences of invalid file path chars are
        /// replaced with an underscore character.
        /// </summary>
        public static string ReplaceInvalidPathCharsWithUnderscore(this string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            StringBuilder sb = new StringBuilder(text.Length);

            // GetInvalidPathChars does not list the wildcard characters or the forward slash, so
            // they are added here; the backslash is kept, so the path separators stay in place.
            HashSet<char> charsToReplace = new HashSet<char>(Path.GetInvalidPathChars());
            charsToReplace.Add('*');
            charsToReplace.Add('?');
            charsToReplace.Add('/');

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (charsToReplace.Contains(c))
                    c = '_';
                sb.Append(c);
            }
            return sb.ToString();
        } //ReplaceInvalidPathCharsWithUnderscore

        /// <summary>
        /// Recognizes and resolves macros in the text. Macros are strings starting with $ and 
        /// are either simple names, e.g. "$Macro" or names enclosed in parenthesis with any
        /// characters inside, e.g. $(Macro). The Name of the macro is everything between 
        /// the "$" and the end of the string or everything between "$(" and a ")" ignoring
        /// possible ")" followng the terminating ")"  
        /// </summary>
        internal static bool ExpandMacros(this string text, IDictionary<string, string> macros,
            out string resolvedText)
        {
            // Returns false and leaves the text as it is when there are no macros, the text is
            // null, or nothing was replaced.
            if (macros != null && macros.Count > 0 && text != null)
            {
                //look for a $
                int i = 0;
                while (i < text.Length && text[i] != '$')
                    i++;
                if (i < text.Length)
                {
                    //There is at least one macro. We will construct a new string
                    //while we scan this one
                    bool somethingReplaced = false;
                    // Copies the text before the first $ in one step; the capacity is only a guess
                    // for growth.
                    StringBuilder sb = new StringBuilder(text, 0, i, text.Length * 2);

                    while (i < text.Length)
                    {
                        while (i < text.Length && text[i] != '$')
                        {
                            sb.Append(text[i]);
                            i++;
                        }
                        if (i < text.Length)
                        {
                            //We are at a macro, extract it
                            i++;    //Skip $
                            int start = i;
                            string resolvedValue = null;

                            if (i < text.Length)
                            {
                                if (text[i] == '(')
                                {
                                    // A parenthesised name ends at the first ")". With no closing
                                    // ")" the rest of the text is copied unchanged.
                                    while (i < text.Length && text[i] != ')')
                                        i++;
                                    if (i < text.Length)
                                    {
                                        // For "$(A b)" the name is "A b", taken from between the
                                        // parentheses.
                                        string name = text.Substring(start + 1, i - start - 1);
                                        macros.TryGetValue(name, out resolvedValue);
                                        i++;    //Skip ")"
                                    }
                                }
                                else 
                                {
                                    // A plain name starts with a letter or "_" and goes on through
                                    // letters, digits and "_": in "$Ab_1.x" the name is "Ab_1". A
                                    // lone "$" or "$5" is copied unchanged.
                                    if (text[i] == '_' || char.IsLetter(text[i]))
                                    {
                                        while (i < text.Length 
                                            && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                                            i++;

                                        string name = text.Substring(start, i - start);
                                        macros.TryGetValue(name, out resolvedValue);
                                    }
                                }
                            }
                            if (resolvedValue == null)
                            {
                                // Macro not found, leave string intact
                                sb.Append(text, start - 1, i - start + 1);
                            }
                            else
                            {
                                // Macro found, put its value into the string
                                sb.Append(resolvedValue.Replace("\r\n", " ").
                                    Replace('\r', ' ').Replace('\n', ' '));
                                somethingReplaced = true;
                            }
                        }
                    } //while
                    if (somethingReplaced)
                    {
                        resolvedText = sb.ToString();
                        return true;
                    }
                }
            }
            resolvedText = text;
            return false;
        } //ExpandMacros
    }
}
