/*
 * Implements the "query" command, which runs an injection query over an in-memory vault and
 * reports what it finds. It parses a criteria string and options, grants privileges, mounts the
 * vault and sets the parsed criteria as the query's quick search. It then opens the query view in
 * a window, runs the search, and prints the found count, columns and rows. Then, as asked, it
 * sorts and groups the results grid, selects rows by their shown number, saves a new sequence,
 * writes a PDF, or runs the window. Each step reads the grid as the one before left it, so sorting
 * or grouping changes which record a --select number picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.Common.InjectionQuery;
using Mivotor.Torrerix.ConsoleFramework;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Common;
using Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Start
{
    internal static partial class Program
    {
        /// <summary>
        /// Main dispatches "query" here with the remaining arguments.
        /// </summary>
        [Command("query", "[\"<criteria>\"] [--sort <column>[:desc]] [--group <column>] [--select <n,n,...>] [--save <sequence>] [--pdf <file>] [--show]  opens the injection query view (part 008) over a stand-in vault of a few sequences, runs the query (field op value [and ...], e.g. 'type = 1 and name contains Std'), lists the matching injections with their chromatogram thumbnails; then sorts, groups, selects, saves the selected (else all) results as a new sequence in Projects and lists it, prints the results through part 009 to a PDF file, or shows the window")]
        internal static int Query(string[] args)
        {
            // Without a criteria argument, the quick search is parsed from an empty string.
            string criteria = string.Empty, sort = null, group = null, save = null, pdf = null;
            var select = new List<int>();
            bool show = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--sort" when i + 1 < args.Length: sort = args[++i]; break;
                    case "--group" when i + 1 < args.Length: group = args[++i]; break;
                    // "--select 1,3" adds 1 and 3. A non-numeric entry makes int.Parse throw
                    // FormatException outside any catch here, so Main reports it with exit code 1.
                    case "--select" when i + 1 < args.Length: select.AddRange(args[++i].Split(',').Select(int.Parse)); break;
                    case "--save" when i + 1 < args.Length: save = args[++i]; break;
                    case "--pdf" when i + 1 < args.Length: pdf = args[++i]; break;
                    case "--show": show = true; break;
                    // Unknown "--" tokens, and value-taking options given last without a value,
                    // end with exit code 2. Any other token becomes the criteria, and the last one
                    // wins.
                    default:
                        if (args[i].StartsWith("--", StringComparison.Ordinal))
                        {
                            Console.Error.WriteLine("unknown option " + args[i]);
                            return 2;
                        }
                        criteria = args[i];
                        break;
                }
            }

            // Grants the privileges needed to create and delete sequences and to print and export.
            QueryHost.LogOn();
            // Each run mounts a freshly built vault in place of any vault at the same URL.
            QueryHost.CreateVault();
            try
            {
                // A criteria string that cannot be parsed throws FormatException, which is
                // reported with exit code 2 before any window opens.
                QueryHost.Query.QuickSearch = InjectionQueryDataModel.Parse(criteria);
            }
            catch (FormatException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }

            Form window;
            ConsoleEnvironment console;
            var view = QueryHost.OpenView(out window, out console);
            // The window is disposed when the block ends, including on every early return.
            using (window)
            {
                Console.WriteLine("Query \"{0}\" over {1}", criteria, QueryHost.VaultUrl);
                // Search returns false when the search has not finished and the background tasks
                // are not idle within its timeout.
                if (!QueryHost.Search(view))
                {
                    Console.WriteLine("The search did not finish.");
                    return 1;
                }
                var grid = QueryHost.Grid(view);
                // The found-count text comes from the results control's tool strip item named
                // "m_LabelItemsFound".
                Console.WriteLine(QueryHost.Find<ToolStrip>(view.ResultsControl).Items["m_LabelItemsFound"].Text);
                var gridText = QueryHost.Find<Mivotor.Common.Controls.Helpers.GradientLinkLabel>(view.ResultsControl);
                // The link label's text is printed only when the label is visible and has text.
                if (gridText.Visible && gridText.DisplayText.Length > 0)
                    Console.WriteLine(gridText.DisplayText);

                // BeginUpdate and EndUpdate(true) batch the sort and group changes. The wait
                // allows 10 seconds for the background tasks, and its result is ignored, so the
                // listing continues even after a timeout.
                if (sort != null || group != null)
                {
                    grid.BeginUpdate();
                    if (sort != null)
                    {
                        // "Name:desc" sorts descending, while "Name" or any other suffix sorts
                        // ascending; earlier sort columns are cleared, so only this one applies.
                        string[] parts = sort.Split(':');
                        grid.TableDescriptor.SortedColumns.Clear();
                        grid.TableDescriptor.SortedColumns.Add(new SortColumnDescriptor(parts[0],
                            parts.Length > 1 && parts[1] == "desc" ? ListSortDirection.Descending : ListSortDirection.Ascending));
                    }
                    // The group column is added to any existing grouping rather than replacing it.
                    if (group != null)
                        grid.TableDescriptor.GroupedColumns.Add(group);
                    grid.EndUpdate(true);
                    QueryHost.WaitFor(() => !view.ResultsControl.TaskMaster.IsBusy, 10000);
                }

                // Prints the header texts of the visible columns in their display order.
                Console.WriteLine("Columns: " + string.Join(" | ", grid.TableDescriptor.VisibleColumns.Select(column => grid.TableDescriptor.Columns[column.Name].HeaderText)));
                foreach (string row in QueryHost.Rows(view))
                    Console.WriteLine("  " + row);

                if (select.Count > 0)
                {
                    // The numbers count the records as currently shown, starting at 1.
                    QueryHost.SelectRecords(view, select);
                    Console.WriteLine("Selected: " + string.Join(", ", view.SelectedInjectionUris));
                }

                // Each of these steps runs only when its option is given, and a failure ends the
                // command with exit code 1 before the next step.
                if (save != null && !SaveAsSequence(view, save))
                    return 1;

                if (pdf != null && !PrintResults(view, pdf))
                    return 1;

                if (show)
                {
                    // Application.Run shows the form again and blocks until the window is closed.
                    window.Hide();
                    Application.Run(window);
                }
                return 0;
            }
        }

        /// <summary>Creates a sequence in Projects from the selected (else all) results, as the view's Save As does, and lists what the vault holds then.</summary>
        private static bool SaveAsSequence(InjectionQueryConsoleView view, string name)
        {
            // When nothing is selected, every result's URL is used instead.
            var uris = view.SelectedInjectionUris.ToList();
            if (uris.Count == 0)
                uris = view.ResultsControl.ResultCollection.Select(item => item.Url).ToList();
            // The name is escaped into the URL, so "My run" becomes ".../Projects/My%20run".
            var target = new Uri(QueryHost.VaultUrl + "/Projects/" + Uri.EscapeDataString(name));
            var query = QueryHost.Query;
            // The new sequence takes the URLs of the query's report definitions and data
            // presentation layouts, and a fixed comment text.
            var parameters = new InjectionQuerySequenceGenerator.SequenceCreationParameters(target, uris,
                query.ReportDefinitions.Select(item => item.Url).ToList(), query.DataPresentationLayouts.Select(item => item.Url).ToList(),
                "Created from injection query results", false);
            IList<InjectionQuerySequenceGenerator.ConflictResolutionInfo> conflicts;
            // Progress is printed as a percentage and a state text. The cancel callback always
            // returns false, so generation is never cancelled.
            InjectionQuerySequenceGenerator.GenerateSequence(parameters, (percent, state) => Console.WriteLine("  {0,3}% {1}", percent, state), () => false, out conflicts);

            // Each conflict is printed from the first two cells of its row in the conflicts view.
            if (conflicts.Count > 0)
                using (var conflictsView = new InjectionQueryConflictsResolutionView(conflicts))
                    foreach (var row in conflictsView.Rows)
                        Console.WriteLine("Renamed: {0} -> {1}", row[0], row[1]);

            ISequence sequence;
            // Success is judged by whether the target URL now resolves to a sequence in ItemCache.
            if (!ItemCache.TryGetItem(target, out sequence))
            {
                Console.WriteLine("The sequence {0} was not created.", target);
                return false;
            }
            // The audit comment is the last entry in TransactionHelper.Comments, or empty when
            // there are none.
            Console.WriteLine("Sequence {0}: {1} injections; audit comment: {2}", sequence.Url, sequence.Injections.Count, TransactionHelper.Comments.LastOrDefault());
            foreach (var injection in sequence.Injections)
                Console.WriteLine("  {0} | {1} | PM {2} | copied: {3} | {4}", injection.Name, injection.Position, (string)injection.ProcessingMethodName, injection.Copied,
                    string.Join(", ", injection.CustomFieldValues.Select(value => value.CustomField.ShortName + "=" + value.Value.BindingValue)));
            Console.WriteLine("  methods: " + string.Join(", ", sequence.ProcessingMethods.Keys.Concat(sequence.InstrumentMethods.Keys)));
            // Each associated file's bytes are decoded as UTF-8 text and printed.
            foreach (var file in sequence.AssociatedFiles)
                Console.WriteLine("  file {0}:{1}{2}", file.Name, Environment.NewLine, System.Text.Encoding.UTF8.GetString(file.Data).TrimEnd());
            return true;
        }

        /// <summary>
        /// Prints the results list as the view's "Injection list" does after its print dialog (which is
        /// modal, so the command takes the step after it): the grid into a print sheet through
        /// part 009, then the document to a PDF file.
        /// </summary>
        private static bool PrintResults(InjectionQueryConsoleView view, string file)
        {
            var results = view.ResultsControl;
            // The landscape document's data context receives the real injection behind each result
            // item.
            using (var document = PrintDocumentFactory.Instance.CreatePrintDocument("Injection query", QueryHost.VaultUrl.ToString(), PageOrientation.Landscape,
                       "Injection query results", new PrintDataContext { InjectionList = results.ResultCollection.Select(item => item.GetRealInjection()).ToList() }))
            {
                // PreparePrinting is a non-public instance method, so it is found by reflection
                // and invoked with the document and converter options.
                var prepare = typeof(InjectionQueryResultsControl).GetMethod("PreparePrinting", BindingFlags.Instance | BindingFlags.NonPublic);
                // Only the selected rows are converted when any URL is selected; otherwise the
                // default options apply.
                var options = view.SelectedInjectionUris.Any()
                    ? Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter.ConverterOptions.SelectedRows
                    : Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter.ConverterOptions.Default;
                prepare.Invoke(results, new object[] { document, options });
                // Lists every sheet that PreparePrinting added, before the export.
                foreach (var sheet in document.Sheets)
                {
                    Console.WriteLine("Print sheet:");
                    PrintingHost.WriteCells(sheet.Renderer, Console.Out);
                }
                // No exception is caught here, so an export failure reaches Main's handler and
                // exit code 1.
                new PrintEngine().PrintToPDF(document, file);
            }
            // A trailing ".pdf" of any case is removed and ".pdf" appended, so "out" and "out.PDF"
            // both give "out.pdf".
            string written = (file.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? file.Substring(0, file.Length - 4) : file) + ".pdf";
            Console.WriteLine(File.Exists(written) ? "Written " + written + " (" + new FileInfo(written).Length + " bytes)" : "No PDF written.");
            // The result depends only on whether the expected file exists afterwards.
            return File.Exists(written);
        }
    }
}
