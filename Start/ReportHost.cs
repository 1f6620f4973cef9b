/*
 * Builds a tree of report objects from name=value command-line arguments and serves it to the
 * formula evaluator as its context. FromArguments walks each dotted name down from a nameless
 * root, creating nodes on first use, and stores the parsed value on the last node. Names beginning
 * with $ go into the root's macro table instead. During evaluation, GetValue looks up a member of
 * one node and returns the node itself when that member has members, or its own value otherwise.
 * GetDefaultValue returns the node's own value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Start
{
    /// <summary>
    /// The report host's part for the formula commands: report objects whose values come from
    /// name=value arguments. "peak.area=12.5" makes an object peak with the member area; "peak=3"
    /// gives peak a default value; "$name=text" defines a macro. Values are numbers (invariant),
    /// true/false, times (yyyy-MM-dd[THH:mm[:ss]][+hh:mm]), "quoted" or plain text.
    /// </summary>
    public class ReportHostObject : IReportObject, IMacroProvider
    {
        private readonly string m_Name;
        /// <summary>
        /// Member names are matched ignoring case, so peak.Area and peak.area address the same
        /// node.
        /// </summary>
        private readonly Dictionary<string, ReportHostObject> m_Members =
            new Dictionary<string, ReportHostObject>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// This stays null until an argument assigns this exact node, and GetDefaultValue treats
        /// null as having no default value.
        /// </summary>
        private ReportValue m_Value;

        private ReportHostObject(string name)
        {
            m_Name = name;
            // Every node gets its own macro table, but FromArguments fills only the root's.
            Macros = new Dictionary<string, string>();
        }

        public IDictionary<string, string> Macros { get; private set; }

        public IReportObjectDescription Description
        {
            get { return new ReportObjectDescription(m_Name); }
        }

        /// <summary>The context object built from name=value arguments.</summary>
        public static ReportHostObject FromArguments(IEnumerable<string> arguments)
        {
            var context = new ReportHostObject(string.Empty);
            foreach (string argument in arguments)
            {
                int equals = argument.IndexOf('=');
                // Arguments with no '=' are rejected, and so are those that start with it, because
                // the name would be empty. Everything after the first '=' is the value, so "a=b=c"
                // gives a the text "b=c".
                if (equals <= 0)
                    throw new ArgumentException("name=value expected: " + argument);
                string name = argument.Substring(0, equals);
                string text = argument.Substring(equals + 1);
                if (name.StartsWith("$"))
                {
                    context.Macros[name.Substring(1)] = text;
                    continue;
                }
                ReportHostObject target = context;
                // Walking "peak.area" creates or reuses peak under the root, then area under peak,
                // and the value lands on area. A later "peak=3" reuses peak and sets its own
                // value, which GetDefaultValue returns.
                foreach (string part in name.Split('.'))
                {
                    ReportHostObject member;
                    if (!target.m_Members.TryGetValue(part, out member))
                    {
                        member = new ReportHostObject(part);
                        target.m_Members[part] = member;
                    }
                    target = member;
                }
                // A repeated name overwrites the earlier value.
                target.m_Value = ParseValue(text);
            }
            return context;
        }

        /// <summary>
        /// The readings are tried in a fixed order and the first match wins: invariant number, then
        /// true/false, then a time with offset, then a plain time, then text. So "1e3" becomes the
        /// number 1000, never text. Text is unquoted when StringHelper.Unquote gives a result and
        /// is kept as typed otherwise.
        /// </summary>
        private static ReportValue ParseValue(string text)
        {
            double number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return new ReportValue(number);
            bool boolean;
            if (bool.TryParse(text, out boolean))
                return new ReportValue(boolean);
            // An offset time needs the T part with at least minutes plus an offset such as +01:00.
            // A bare date can only be read as a DateTime below.
            string[] offsetFormats = { "yyyy-MM-dd'T'HH:mmzzz", "yyyy-MM-dd'T'HH:mm:sszzz" };
            DateTimeOffset offsetTime;
            if (DateTimeOffset.TryParseExact(text, offsetFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out offsetTime))
                return new ReportValue(offsetTime);
            string[] timeFormats = { "yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm", "yyyy-MM-dd'T'HH:mm:ss" };
            DateTime time;
            if (DateTime.TryParseExact(text, timeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                return new ReportValue(time);
            return new ReportValue(StringHelper.Unquote(text) ?? text);
        }

        /// <summary>A member is an object when it has members of its own, else its value.</summary>
        public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            ReportHostObject member;
            if (!m_Members.TryGetValue(identifier, out member))
                throw FormulaEvaluationException.UnknownVariable(identifier);
            // Members take no arguments, and any argument list is reported as an error that
            // expects zero parameters.
            if (arguments.Count > 0)
                throw FormulaEvaluationException.WrongParameterCount(identifier, 0);
            // A node with members is returned as an object, which further member access then
            // queries; its own value is reached through GetDefaultValue.
            if (member.m_Members.Count > 0)
                return new ReportValue(member);
            return member.m_Value;
        }

        public ReportValue GetDefaultValue()
        {
            if (m_Value == null)
                throw FormulaEvaluationException.NoDefaultValue(m_Name);
            return m_Value;
        }

        public override string ToString()
        {
            return m_Name;
        }
    }
}
