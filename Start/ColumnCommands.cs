/*
 * Runs three console commands over the in-memory sequence that ColumnHost.CreateSequence builds.
 * `columns` loads a saved or default injection-table layout, pushes it into a throwaway grid, and
 * opens the Column Manager, which optional scripted steps can drive; on OK it prints the edited
 * layout as XML. `column-value` evaluates one formula as a report column per channel and prints
 * each injection's value and per-channel statistics. `column-wizard` drives the report column
 * wizard, either by hand or through a generated step list, and prints the columns it made. Exit
 * codes are 0 for success, 1 for a cancelled dialog or failed evaluation, and 2 for bad usage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager;

namespace Start
{
    internal static partial class Program
    {
        [Command("columns", "[layout.xml] [step ...]  opens the Column Manager on the injection table of the in-memory sequence, in the layout a file holds (XML as printed here) or else the default one; on OK prints the layout XML (part 005). Steps work the dialog: select:<column> click:<control> text:<control>=<text> value:<control>=<n> check:<control>=true|false (a/b: control b inside a)")]
        internal static int Columns(string[] args)
        {
            // Signs on a user whose role may change custom variables before any dialog opens,
            // since the dialog can add custom fields (read back at AddedCustomFields below).
            ColumnHost.LogOn();
            Sequence sequence = ColumnHost.CreateSequence();
            IInjection injection = sequence.Injections.First();
            // A first argument that is not a step ("verb:...") names a saved layout.
            bool saved = args.Length > 0 && !Regex.IsMatch(args[0], "^[a-z]+:");
            // For example, `columns my.xml click:x` reads my.xml and leaves one step, while
            // `columns click:x` treats every argument as a step and starts from the default
            // layout.
            InjectionColumnLayout layout = saved ? ColumnHost.FromXml(File.ReadAllText(args[0])) : new InjectionColumnLayout();
            // The injection table shows the layout first; its columns take their fonts from the grid.
            using (var grid = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl())
                layout.ApplyTo(grid, sequence);
            // The report column info carries the first injection and the first channel; after the
            // dialog, its AddedColumns lists the report columns the user created.
            var reportColumns = new ReportColumnInfo { Injection = injection, SelectedChannel = ColumnHost.Channels[0] };
            using (var form = new ColumnManagerForm(layout, CustomFieldContext.Sequence, null, new CustomFieldCollection(),
                CustomFieldContext.Sequence, string.Empty, reportColumns, null, sequence))
            {
                // The first argument is skipped only when it named a layout file. If a step
                // throws, ShowDialog aborts every open dialog and rethrows, so the command ends
                // with an exception instead of an exit code. Without a step that closes it, the
                // dialog waits for the user.
                DialogResult result = ColumnHost.ShowDialog(form, saved ? args.Skip(1) : args);
                Console.WriteLine("Dialog result: " + result);
                // Any result but OK, including Abort from a failed step, ends with 1 and prints
                // nothing more.
                if (result != DialogResult.OK)
                    return 1;
                // The form's edited copy is printed, not the layout passed in.
                var edited = (InjectionColumnLayout)form.EditedObject;
                foreach (var field in form.AddedCustomFields)
                    Console.WriteLine("Added custom variable: " + field.ShortName);
                foreach (var column in reportColumns.AddedColumns)
                    Console.WriteLine("Added report column: " + column.GetHeaderText(ColumnHost.Channels[0]) + " = " + column.Formula);
                // ToXml writes an indented "ColumnLayout" element without a declaration, the shape
                // FromXml reads, so this output can be saved and passed back as the first
                // argument.
                Console.WriteLine(ColumnHost.ToXml(edited));
            }
            return 0;
        }

        [Command("column-value", "\"<formula>\" [\"<header>\" [\"<unit>\"]]  makes a report column with the formula for each channel and prints its value for each injection and channel of the in-memory sequence, with n, sum, mean, SD and RSD (part 005)")]
        internal static int ColumnValue(string[] args)
        {
            // With no formula, prints usage and returns 2 before any sequence is built.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: column-value \"<formula>\" [\"<header>\" [\"<unit>\"]]   e.g. column-value 'peak.area*2' '\"Double area\"' 'chm.signalUnit+\"*min\"'");
                return 2;
            }
            // Parsing once up front reports a syntax error with its column and returns 1 without
            // evaluating anything.
            var parsed = new ReportFormula(args[0]);
            if (parsed.ParseError != null)
            {
                Console.WriteLine("Parse error at column {0}: {1}", parsed.ParseError.Column, parsed.ParseError.Message);
                return 1;
            }
            Sequence sequence = ColumnHost.CreateSequence();
            bool failed = false;
            foreach (string channel in ColumnHost.Channels)
            {
                // A column per channel, as the injection table has: a column's first value fixes its component.
                var column = new ReportColumn { Formula = args[0], HeaderFormula = args.Length > 1 ? args[1] : "\"Value\"", UnitFormula = args.Length > 2 ? args[2] : "\"\"", Format = "0.000" };
                // The cache's active state is reset once per channel. Then each injection's value
                // is added, the column is made active for this channel, and the value is read
                // back, in that order.
                ReportColumnCache.ResetActive();
                var values = new List<double>();
                foreach (IInjection injection in sequence.Injections)
                {
                    ReportColumnCache.AddReportValue(injection, channel, column, null);
                    ReportColumnCache.SetActive(channel, column);
                    string text = ReportColumnCache.GetReportValue(injection, channel, column, null);
                    double number;
                    // Only values readable as numbers enter the statistics. For any other value,
                    // EvaluationError re-evaluates the formula; if that gives an error message,
                    // the message is appended to the printed text and the whole command will
                    // return 1. A non-numeric value that is not an error does neither.
                    if (ReportColumnCache.TryGetNumericReportValue(injection, channel, column, null, out number))
                        values.Add(number);
                    else
                    {
                        string error = EvaluationError(column, injection, channel);
                        if (error != null)
                        {
                            text += "  (" + error + ")";
                            failed = true;
                        }
                    }
                    // The injection name is left-aligned in 12 characters and the channel in 9,
                    // followed by the cached value text.
                    Console.WriteLine("{0,-12} {1,-9} {2}", injection.Name, channel, text);
                }
                // Header newlines become spaces so each channel's summary stays on one line; the
                // component appears only once the column has fixed one.
                Console.WriteLine("{0}: {1}{2}", channel, column.GetHeaderText(channel).Replace(Environment.NewLine, " "),
                    string.IsNullOrEmpty(column.Component) ? string.Empty : " (component " + column.Component + ")");
                // With all three injections numeric, n=3; each failed or non-numeric value lowers
                // n by one.
                var statistics = new StatisticsSummary(values);
                Console.WriteLine("  n={0} sum={1} mean={2} sd={3} rsd={4}", statistics.Count, statistics.Sum, statistics.Average,
                    statistics.StandardDeviation, statistics.RelativeStandardDeviation);
            }
            // One evaluation error on any channel is enough for 1, even though every value is
            // still printed.
            return failed ? 1 : 0;
        }

        /// <summary>The message of the error the formula gives for the injection and channel; null when it gives a value.</summary>
        private static string EvaluationError(ReportColumn column, IInjection injection, string channel)
        {
            // A fresh context outside the cache, built just to recover the error message the
            // cached value does not carry.
            var context = new ReportColumnContext(null) { Injection = injection, ChannelName = channel };
            IProcessingMethod method = injection.ProcessingMethod;
            // Without a processing method the context gets no component at all.
            if (method != null)
            {
                // The component as the column picks it: the one it names, else the channel's first.
                var components = method.Components.Where(c => c.Channel.Value == channel);
                // For example, a column fixed to "Paraxanthine" finds it only on UV_VIS_2 and gets
                // null on UV_VIS_1, while an unfixed column on UV_VIS_1 gets Caffeine, the first
                // component listed there. No match leaves null.
                context.Component = string.IsNullOrEmpty(column.Component)
                    ? components.FirstOrDefault()
                    : components.FirstOrDefault(c => c.Name.Value == column.Component);
            }
            // The formula is parsed again from the column's own text, not from the copy parsed in
            // ColumnValue.
            ReportValue value = new ReportFormula(column.Formula).ComputeResult(context);
            return value.IsError ? value.ErrorValue.Message : null;
        }

        [Command("column-wizard", "[\"<formula>\" [\"<header>\" [\"<unit>\"]]]  opens the report column wizard on the first injection; with a formula it creates the column itself (new variable, Next, formula, Next, Finish); prints the column made (part 005)")]
        internal static int ColumnWizard(string[] args)
        {
            ColumnHost.LogOn();
            Sequence sequence = ColumnHost.CreateSequence();
            IInjection injection = sequence.Injections.First();
            var steps = new List<string>();
            // With no arguments the step list stays empty, so ShowDialog never starts its timer
            // and the wizard waits for the user.
            if (args.Length > 0)
            {
                steps.Add("click:m_CreateNewReportVariable");
                steps.Add("click:nextButton");
                // Perform splits at the first ':' and the first '=', so a formula may itself hold
                // both: "text:m_FormulaTextBox=a==b" sets the box to "a==b".
                steps.Add("text:m_FormulaTextBox=" + args[0]);
                if (args.Length > 1) steps.Add("text:m_HeaderTextBox=" + args[1]);
                if (args.Length > 2) steps.Add("text:m_UnitTextBox=" + args[2]);
                steps.Add("click:nextButton");
                steps.Add("click:finishButton");
            }
            using (var wizard = new ReportColumnWizard(sequence))
            {
                // The wizard evaluates against the first injection on the first channel, the same
                // pair used for the value printed below.
                wizard.Context = new ReportColumnContext(null) { Injection = injection, ChannelName = ColumnHost.Channels[0] };
                wizard.ContainerType = CustomFieldContext.Sequence;
                DialogResult result = ColumnHost.ShowDialog(wizard, steps);
                Console.WriteLine("Dialog result: " + result);
                // A cancel, or OK with no column chosen, returns 1.
                if (result != DialogResult.OK || wizard.SelectedReportFields.Count == 0)
                    return 1;
                foreach (ReportColumn column in wizard.SelectedReportFields)
                {
                    Console.WriteLine("Formula: " + column.Formula);
                    Console.WriteLine("Header:  " + column.HeaderFormula);
                    Console.WriteLine("Unit:    " + column.UnitFormula);
                    Console.WriteLine("Format:  " + column.Format);
                    Console.WriteLine("Summary: " + column.Summary);
                    // The column's value is added to the cache before it is read, and only for the
                    // first injection and first channel.
                    ReportColumnCache.AddReportValue(injection, ColumnHost.Channels[0], column, null);
                    Console.WriteLine("Value:   {0} ({1}, {2})", ReportColumnCache.GetReportValue(injection, ColumnHost.Channels[0], column, null),
                        injection.Name, ColumnHost.Channels[0]);
                    Console.WriteLine("Column:  " + column.GetHeaderText(ColumnHost.Channels[0]).Replace(Environment.NewLine, " "));
                }
            }
            return 0;
        }
    }
}
