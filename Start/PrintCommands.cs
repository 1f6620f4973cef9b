/*
 * Implements the "print" command, which turns a grouped injection grid into a print document and
 * then outputs it. The command parses its flags into converter options and an output mode, grants
 * print and PDF privileges, and builds a list of injections and a grid over them grouped by Type.
 * It can collapse one group, then selects two named records. Next it writes the grid into a sheet
 * of a new print document and lists the sheet's cells. Finally it exports the document to PDF,
 * prints it, or opens a preview. PrintingHost supplies each step: CreateGrid takes the list
 * CreateInjections returns, and SelectInjections reads the records of that populated grid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Views;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Start
{
    internal static partial class Program
    {
        /// <summary>
        /// Main finds this method by reflection through the "print" name and passes it the
        /// arguments after the command name; the usage text is what Main lists when the command is
        /// unknown.
        /// </summary>
        [Command("print", "[--visible] [--selected] [--units] [--collapse <type>] [--injections <n>] [--print | --pdf <file>]  converts a grid of n (6) injections grouped by type into a print sheet (part 009), lists its cells, then opens the print preview, prints or exports to PDF")]
        internal static int Print(string[] args)
        {
            // Each flag ORs its bit into Default, so flags combine: "--visible --units" gives
            // Default | Visible | Units.
            var options = ConverterOptions.Default;
            string pdfFile = null, collapse = null;
            bool print = false;
            // Six is the number of built-in rows CreateInjections starts from.
            int count = 6;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--visible": options |= ConverterOptions.Visible; break;
                    case "--selected": options |= ConverterOptions.SelectedRows; break;
                    case "--units": options |= ConverterOptions.Units; break;
                    case "--print": print = true; break;
                    // The when guard needs a following argument; "--collapse" as the last argument
                    // fails the guard and falls to default, which reports it as incomplete.
                    case "--collapse" when i + 1 < args.Length: collapse = args[++i]; break;
                    case "--pdf" when i + 1 < args.Length: pdfFile = args[++i]; break;
                    // TryParse overwrites count even when it fails, but any failure, and any value
                    // of 0 or less, also falls to default and returns 2, so a bad count is never
                    // used. "--injections 9" sets count to 9, and i++ skips the value.
                    case "--injections" when i + 1 < args.Length && int.TryParse(args[i + 1], out count) && count > 0: i++; break;
                    // Any other token, including a value-taking flag without its value, ends the
                    // command with exit code 2.
                    default:
                        Console.Error.WriteLine("Unknown or incomplete option: " + args[i]);
                        return 2;
                }
            }

            // Replaces the shared privilege set before the document is created.
            PrintingHost.LogOn();
            List<IInjection> injections = PrintingHost.CreateInjections(count);
            using (GridGroupingControl grid = PrintingHost.CreateGrid(injections))
            {
                // Each top-level group's Category is compared as a string to the argument, exactly
                // and case-sensitively; if nothing matches, no group is collapsed.
                if (collapse != null)
                    foreach (Group group in grid.Table.TopLevelGroup.Groups.Where(g => Convert.ToString(g.Category) == collapse))
                        group.IsExpanded = false;
                // Sample 3 only exists when count is at least 6, and Standard 2 only when it is at
                // least 3, so smaller counts select fewer records or none.
                PrintingHost.SelectInjections(grid, "Standard 2", "Sample 3");

                // injections[0] always exists because parsing only accepts a count above zero.
                using (IPrintDocument document = PrintDocumentFactory.Instance.CreatePrintDocument(
                           "Sequence: " + injections[0].Sequence.Name, "Injections by type", PageOrientation.Portrait, "Injection list",
                           new PrintDataContext { InjectionList = injections }))
                {
                    IPrintSheet sheet = document.AddSheet("Injections");
                    // Conversion starts at row 0, and the returned next free row is printed as the
                    // number of rows written.
                    int nextRow = PrintSheetExtensions.WriteGridGroupingControl(sheet, grid, 0, options);
                    Console.WriteLine("Converted with options {0}: {1} rows", options, nextRow);
                    // Lists the sheet's cells before output, so the conversion can be checked even
                    // if the later output step fails.
                    PrintingHost.WriteCells(sheet.Renderer, Console.Out);

                    // Only the output step is caught here, with exit code 1; exceptions thrown
                    // earlier go to Main's handler, which also returns 1.
                    try
                    {
                        // --pdf wins over --print, and the preview is shown only when neither is
                        // given.
                        if (pdfFile != null)
                        {
                            new PrintEngine().PrintToPDF(document, pdfFile);
                            // The export cuts a trailing ".pdf" in any case and writes "<name>.pdf".
                            string written = (pdfFile.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? pdfFile.Substring(0, pdfFile.Length - 4) : pdfFile) + ".pdf";
                            // For "--pdf out" the file read back is "out.pdf"; FileInfo.Length
                            // throws FileNotFoundException if no such file was written, and the
                            // catch below turns that into exit code 1.
                            Console.WriteLine("PDF written: {0} ({1} bytes)", Path.GetFullPath(written), new FileInfo(written).Length);
                        }
                        else if (print)
                        {
                            new PrintEngine().Print(document);
                            Console.WriteLine("Printed.");
                        }
                        else
                        {
                            // Visual styles are enabled before the preview form is created.
                            Application.EnableVisualStyles();
                            // Application.Run blocks until the preview window is closed, and the
                            // form is disposed afterwards.
                            using (var form = new PrintPreviewForm(document))
                                Application.Run(form);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Only the exception's type name and message are written, with no stack
                        // trace.
                        Console.Error.WriteLine("{0}: {1}", exception.GetType().Name, exception.Message);
                        return 1;
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// The stand-in client's part for printing: the logged-on user's privileges, a sequence of
    /// injections and a grouping grid over them, as the injection views fill it.
    /// </summary>
    public static class PrintingHost
    {
        /// <summary>
        /// AccessCheck.GrantedPrivileges is a shared static set: it is cleared first, so only these
        /// three privileges remain, and QueryHost.LogOn replaces the same set.
        /// </summary>
        public static void LogOn()
        {
            AccessCheck.GrantedPrivileges.Clear();
            foreach (string privilege in new[] { "GeneralPrint", "ExportPDF", "PrintExportUnsavedData" })
                AccessCheck.GrantedPrivileges.Add(privilege);
        }

        /// <summary>The injections of a sequence: a blank, two standards and samples (three unless more are asked for).</summary>
        public static List<IInjection> CreateInjections(int count = 6)
        {
            // The discrete values label the type codes that each row's third item uses: 0 Unknown,
            // 1 Standard, 2 Blank.
            var injectionType = new TypeNumeric("InjectionType", string.Empty);
            injectionType.DiscreteValues.Add(new DiscreteValue<double>("Unknown", 0));
            injectionType.DiscreteValues.Add(new DiscreteValue<double>("Standard", 1));
            injectionType.DiscreteValues.Add(new DiscreteValue<double>("Blank", 2));
            var volume = new TypeNumeric("Volume", "µl");
            var factor = new TypeNumeric("Factor", string.Empty);

            // The sequence becomes the parent of every injection, and the print command uses its
            // name in the document title.
            var sequence = new Sequence("Demo sequence") { Url = new Uri("chrom://localhost/Data/Demo%20sequence") };
            // Each tuple holds the name, position, type code, injection volume and dilution
            // factor.
            var rows = new[]
            {
                Tuple.Create("Blank", "RA1", 2.0, 10.0, 1.0),
                Tuple.Create("Standard 1", "RA2", 1.0, 5.0, 1.0),
                Tuple.Create("Standard 2", "RA3", 1.0, 10.0, 1.0),
                Tuple.Create("Sample 1", "RB1", 0.0, 20.0, 2.0),
                Tuple.Create("Sample 2", "RB2", 0.0, 20.0, 2.0),
                Tuple.Create("Sample 3", "RB3", 0.0, 25.0, 5.0),
            };
            var injections = new List<IInjection>();
            // For count 3 only Blank and Standards 1 and 2 are taken. For count 8 all six rows are
            // taken, plus Sample 4 (RC4) and Sample 5 (RC5). Math.Max keeps the Range count from
            // going negative when count is under six, since a negative count would throw.
            foreach (var row in rows.Take(count).Concat(Enumerable.Range(4, Math.Max(0, count - rows.Length)).Select(
                         n => Tuple.Create("Sample " + n, "RC" + n, 0.0, 20.0, 1.0))))
            {
                var injection = new Injection(row.Item1)
                {
                    Position = new StringValue(row.Item2),
                    Type = new NumericValue(row.Item3, injectionType),
                    InjectVolume = new NumericValue(row.Item4, volume),
                    DilutionFactor = new NumericValue(row.Item5, factor),
                };
                injection.Parent = sequence;
                injections.Add(injection);
            }
            return injections;
        }

        /// <summary>A grid grouped by type, with a total row (injection count and volume sum).</summary>
        public static GridGroupingControl CreateGrid(IList<IInjection> injections)
        {
            var grid = new GridGroupingControl();
            GridTableDescriptor descriptor = grid.TableDescriptor;
            // The mapping names match IInjection property names, and the third argument is the
            // header text shown for the column.
            descriptor.Columns.Add(new GridColumnDescriptor("Name", "Name", "Name") { Width = 110 });
            descriptor.Columns.Add(new GridColumnDescriptor("Position", "Position", "Position") { Width = 70 });
            descriptor.Columns.Add(new GridColumnDescriptor("Type", "Type", "Type") { Width = 80 });
            descriptor.Columns.Add(new GridColumnDescriptor("InjectVolume", "InjectVolume", "Inj. Volume") { Width = 90 });
            descriptor.Columns.Add(new GridColumnDescriptor("DilutionFactor", "DilutionFactor", "Dil. Factor") { Width = 80 });
            // Every column is made visible and gets the same header colour.
            foreach (GridColumnDescriptor column in descriptor.Columns)
            {
                descriptor.VisibleColumns.Add(column.Name);
                column.Appearance.ColumnHeaderCell.BackColor = System.Drawing.Color.LightSteelBlue;
            }
            descriptor.Columns["InjectVolume"].Appearance.AnyRecordFieldCell.HorizontalAlignment = GridHorizontalAlignment.Right;
            // Volumes are right-aligned and shown with one decimal, so 10 appears as "10.0".
            descriptor.Columns["InjectVolume"].Appearance.AnyRecordFieldCell.Format = "0.0";
            descriptor.Appearance.GroupCaptionCell.BackColor = System.Drawing.Color.Lavender;
            // Grouping by Type creates the top-level groups whose categories --collapse compares
            // against.
            descriptor.GroupedColumns.Add("Type");

            // For the six default rows, the total shows "6 injections" and a volume of
            // 10+5+10+20+20+25 = "90.0".
            var total = new GridSummaryRowDescriptor("Total", "Total");
            total.SummaryColumns.Add(new GridSummaryColumnDescriptor("CountName", SummaryType.Count, "Name", "{Count} injections"));
            total.SummaryColumns.Add(new GridSummaryColumnDescriptor("SumInjectVolume", SummaryType.DoubleAggregate, "InjectVolume", "{Sum:0.0}"));
            descriptor.SummaryRows.Add(total);
            // The data source is assigned after the descriptor is fully set up.
            grid.DataSource = injections;
            return grid;
        }

        /// <summary>Selects the named injections' records.</summary>
        public static void SelectInjections(GridGroupingControl grid, params string[] names)
        {
            // Names must match exactly. Matching records are added to any existing selection, and
            // none is cleared first.
            foreach (Record record in grid.Table.Records.Where(r => names.Contains(((IInjection)r.GetData()).Name)))
                grid.Table.SelectedRecords.Add(record);
        }

        /// <summary>Lists the sheet's rows: the non-empty cells as "column: text".</summary>
        public static void WriteCells(ISheet sheet, TextWriter writer)
        {
            // LastRow and LastColumn are inclusive bounds.
            for (int row = 0; row <= sheet.LastRow; row++)
            {
                var cells = new List<string>();
                for (int col = 0; col <= sheet.LastColumn; col++)
                {
                    string text = sheet.CellRenderer.GetText(row, col);
                    // Cells whose text is empty are skipped, but the row is still printed, even if
                    // it has no text at all.
                    if (!string.IsNullOrEmpty(text)) cells.Add(col + ": " + text);
                }
                // {0,2} right-aligns the row number to a width of two characters.
                writer.WriteLine("  row {0,2}  {1}", row, string.Join(" | ", cells));
            }
        }
    }
}
