/*
 * Tests the printing layer by converting a grouped Syncfusion grid of six injections into a print
 * sheet, building documents through the factory, paging and zooming the preview form and exporting
 * to PDF under different privilege sets. Most tests go through Convert, which builds a grid and a
 * document over the same injection list, lets the test change the grid or sheet first, writes the
 * grid from row 0 and reads back one "column: text" string per written row. Privileges are static
 * state. The privilege tests log on again before each change and in a finally block, so later
 * tests start with a full set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Torrerix.Common.UserManagement.Core;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Views;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition;
using Start;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Xunit;

namespace Embedded.Tests
{
    /// <summary>
    /// Each test builds its own grid and document and disposes them, so only logon state and temp
    /// files outlive a test.
    /// </summary>
    public class PrintingTests
    {
        /// <summary>
        /// The "Left" and "Job" arguments are what the factory test finds in the left and right
        /// headers. The injections go into the data context, so marking one of them as part of a
        /// transaction later changes what the engine's unsaved-data check sees.
        /// </summary>
        private static IPrintDocument CreateDocument(List<IInjection> injections)
        {
            return PrintDocumentFactory.Instance.CreatePrintDocument("Left", "Center", PageOrientation.Portrait, "Job",
                new PrintDataContext { InjectionList = injections });
        }

        /// <summary>Converts the host's grid of six injections (grouped by type) and returns the sheet's rows as text.</summary>
        private static List<string> Convert(ConverterOptions options, Action<GridGroupingControl> prepare = null, Action<ISheet> prepareSheet = null)
        {
            // The grid and the document share one list, so a record changed through the grid is
            // the same object the document's data context holds.
            List<IInjection> injections = PrintingHost.CreateInjections();
            using (GridGroupingControl grid = PrintingHost.CreateGrid(injections))
            using (IPrintDocument document = CreateDocument(injections))
            {
                // Grid changes must come before the write, because the converter reads the grid's
                // expansion, selection and cell types when it runs.
                prepare?.Invoke(grid);
                IPrintSheet sheet = document.AddSheet("Grid");
                // The sheet hook runs after AddSheet because it needs the renderer the new sheet
                // owns.
                prepareSheet?.Invoke(sheet.Renderer);
                int next = PrintSheetExtensions.WriteGridGroupingControl(sheet, grid, 0, options);
                var writer = new StringWriter();
                PrintingHost.WriteCells(sheet.Renderer, writer);
                // Removing the first ten characters of each written line leaves text such as "0:
                // Blank | 1: RA1". RemoveEmptyEntries drops only truly empty lines, so rows that
                // hold just blanks still count.
                List<string> rows = writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                                          .Select(line => line.Substring(10)).ToList();
                // Writing starts at row 0, so the returned next free row equals the number of rows
                // written. For the default grid that is 14.
                Assert.Equal(next, rows.Count);
                return rows;
            }
        }

        private static T Field<T>(object owner, string name)
        {
            // Reads a private instance field by name. A wrong name makes GetField return null and
            // GetValue throw, and a wrong T fails the cast.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        [Fact]
        public void ConvertingTheGroupedGridWritesHeaderCaptionsRecordsAndSummaries()
        {
            List<string> rows = Convert(ConverterOptions.Default);

            // 14 = 1 header + Blank (caption, 1 record, summary) 3 + Standard (caption, 2 records,
            // summary) 4 + Unknown (caption, 3 records, summary) 5 + 1 grand summary. This puts
            // the Unknown caption at index 8 and the grand summary at 13.
            Assert.Equal(14, rows.Count);
            Assert.Equal("0: Name | 1: Position | 2: Type | 3: Inj. Volume | 4: Dil. Factor", rows[0]);
            Assert.Equal("0: Type: Blank - 1 Items", rows[1]);
            Assert.Equal("0: Blank | 1: RA1 | 2: Blank | 3: 10.0 | 4: 1", rows[2]);
            // Summary rows carry text only in column 0 (count) and column 3 (summed volume).
            // Columns without a summary are left out of the row text.
            Assert.Equal("0: 1 injections | 3: 10.0", rows[3]);
            Assert.Equal("0: Type: Unknown - 3 Items", rows[8]);
            Assert.Equal("0: 6 injections | 3: 90.0", rows[13]);

            // A check box column draws its values as images, also for a record without a value.
            rows = Convert(ConverterOptions.Default, grid =>
            {
                grid.TableDescriptor.Columns["Position"].Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.CheckBox;
                ((IInjection)grid.Table.Records[0].GetData()).Position = null;
            });
            Assert.Equal("0: Blank | 2: Blank | 3: 10.0 | 4: 1", rows[2]);
        }

        [Fact]
        public void OnlySelectedRecordsAndRowsArePrintedWithTheirCaptionsAndSummaries()
        {
            List<string> rows = Convert(ConverterOptions.SelectedRows, grid =>
            {
                PrintingHost.SelectInjections(grid, "Standard 2");
                Syncfusion.Grouping.Record sample1 = grid.Table.Records.First(r => ((IInjection)r.GetData()).Name == "Sample 1");
                grid.Table.TableModel.Selections.Add(GridRangeInfo.Row(sample1.GetRecordDisplayElement().GetRowIndex()));
            });

            // Picks the record rows whose position begins with R. It then takes the text between
            // the leading "0: " and the first " |", so "0: Blank | 1: RA1 | ..." yields "Blank".
            Assert.Equal(new[] { "Standard 2", "Sample 1" }, rows.Where(r => r.Contains("| 1: R")).Select(r => r.Substring(3, r.IndexOf(" |") - 3)));
            Assert.Contains("0: Type: Blank - 1 Items", rows);
            // The grand summary still reports all six injections and 90.0, not only the two
            // selected ones.
            Assert.Equal("0: 6 injections | 3: 90.0", rows.Last());
        }

        [Fact]
        public void UnitsAreAddedToNumbersWithAUnitButNotToNamedValues()
        {
            List<string> rows = Convert(ConverterOptions.Units, grid =>
            {
                // Record 5 is the last Unknown record, written at row 11. Adding a named value of
                // 25 to its volume type makes that volume print as the name.
                var volume = (Mivotor.Torrerix.Common.DataTypes.TypeNumeric)((IInjection)grid.Table.Records[5].GetData()).InjectVolume.Type;
                volume.DiscreteValues.Add(new Mivotor.Torrerix.Common.DataTypes.DiscreteValue<double>("Full loop", 25));
            });

            Assert.Equal("0: Blank | 1: RA1 | 2: Blank | 3: 10.0 [µl] | 4: 1", rows[2]);
            // With Units on, the summary volume stays without a unit, while the record above it
            // shows "[µl]".
            Assert.Equal("0: 1 injections | 3: 10.0", rows[3]);
            Assert.Equal("0: Sample 3 | 1: RB3 | 2: Unknown | 3: Full loop | 4: 5", rows[11]);
        }

        [Fact]
        public void ACollapsedGroupPrintsOnlyItsCaptionWhenVisibleAndEverythingOtherwise()
        {
            // Collapses the group whose category is "Standard". That group holds two records.
            Action<GridGroupingControl> collapseStandards = grid => grid.Table.TopLevelGroup.Groups.First(g => g.Category.ToString() == "Standard").IsExpanded = false;

            List<string> visible = Convert(ConverterOptions.Visible, collapseStandards);
            // 11 = 14 minus the two Standard records and their summary. Only the collapsed caption
            // remains, which is why the Unknown caption moves up to index 5.
            Assert.Equal(11, visible.Count);
            Assert.Equal("0: Type: Standard - 2 Items", visible[4]);
            Assert.Equal("0: Type: Unknown - 3 Items", visible[5]);
            Assert.Equal("0: 6 injections | 3: 90.0", visible.Last());

            Group standards = null;
            // The grid is disposed when Convert returns, so the group is captured inside the
            // callback for the check afterwards.
            List<string> all = Convert(ConverterOptions.Default, grid => { collapseStandards(grid); standards = grid.Table.TopLevelGroup.Groups[1]; });
            // Without the Visible option the collapsed group is written in full, and the last
            // assertion shows the converter leaves it collapsed.
            Assert.Equal(14, all.Count);
            Assert.StartsWith("0: Standard 1 |", all[5]);
            Assert.False(standards.IsExpanded);
        }

        [Fact]
        public void GroupCaptionsFillSummariesAndFormatSpecifiers()
        {
            // The template mixes a category, a summary sum, a record count with an N1 format and a
            // summary name that does not exist. It checks how each kind of placeholder is filled.
            List<string> rows = Convert(ConverterOptions.Default,
                grid => grid.ChildGroupOptions.CaptionText = "{Category}: {Total.SumInjectVolume} µl in {RecordCount:N1} | {NoSuchSummary}");

            // Unknown gives 65.0 µl over 3 records, shown as 3.0 by N1. The unknown placeholder
            // becomes empty, while the literal " | " from the template stays.
            Assert.Equal("0: Unknown: 65.0 µl in 3.0 | ", rows[8]);
        }

        [Fact]
        public void RowsPastTheSheetEndAreRefusedWithTheEndOfPageMessage()
        {
            // With MaximumRow set to 4, rows 0 to 3 are written normally, row 4 gets the
            // end-of-page message and every later row holds only blanks.
            List<string> rows = Convert(ConverterOptions.Default, prepareSheet: sheet => ((Sheet)sheet).MaximumRow = 4);

            Assert.Equal("0: Type: Blank - 1 Items", rows[1]);
            Assert.StartsWith("0: End of page range reached.", rows[4]);
            Assert.All(rows.Skip(5), row => Assert.Equal(string.Empty, row.Trim()));
        }

        [Fact]
        public void TheFactoryMakesADocumentWhoseSheetsCarryHeadersFootersAndPrint()
        {
            using (IPrintDocument document = CreateDocument(PrintingHost.CreateInjections()))
            {
                IPrintSheet first = document.AddSheet("First");
                document.AddSheet("Second");

                IReportDefinition definition = ((IReportDefinitionConvertible)document).ReportDefinition;
                // The factory adds a "Summary" sheet after the sheets the test added. The print
                // settings below leave it unprinted.
                Assert.Equal(new[] { "First", "Second", "Summary" }, definition.SheetCollection.Select(s => s.Name));
                Assert.Same(first, document["First"]);
                IPageSetup setup = first.Renderer.PageSetup;
                Assert.False(setup.PrintGridlines);
                // Header and footer texts are wrapped in FONT tags naming a font, a size and a
                // weight. The patterns leave the font name and size open.
                Assert.Matches("^<FONT=[^,]+,[0-9.]+,BOLD>Left</FONT>$", setup.LeftHeader);
                Assert.Matches("^<FONT=[^,]+,[0-9.]+,NORMAL>Page {PageNumber}</FONT>$", setup.CenterFooter);
                Assert.Matches("^<FONT=[^,]+,[0-9.]+,ITALIC>Version: ", setup.RightFooter);
                Assert.EndsWith(">Job</FONT>", setup.RightHeader);
                var settings = (Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.PrintSettings)definition.PrintSettings;
                Assert.True(settings.SheetSetupCollection.IsPrinted("First"));
                Assert.False(settings.SheetSetupCollection.IsPrinted("Summary"));
                // A second sheet with an existing name is refused.
                Assert.Throws<ArgumentException>(() => document.AddSheet("First"));
            }
        }

        [Fact]
        public void ThePreviewPagesThroughTheReportAndZooms()
        {
            PrintingHost.LogOn();
            using (IPrintDocument document = CreateDocument(PrintingHost.CreateInjections()))
            {
                IPrintSheet sheet = document.AddSheet("Long");
                // Fills 120 rows so the preview needs three pages.
                for (int row = 0; row < 120; row++)
                    sheet.Renderer.CellRenderer.SetValue(row, 0, "Row " + row);

                using (var form = new PrintPreviewForm(document))
                {
                    var previewer = Field<IInjectionPrintPreviewer>(form, "m_Previewer");
                    Assert.Equal(3, previewer.PageCount);
                    // Going back from page 1 stays on page 1. Three steps forward from page 1 stop
                    // at the last page, 3.
                    Field<ToolStripButton>(form, "toolStripButtonPreviousPage").PerformClick();
                    Assert.Equal(1, previewer.CurrentPage);
                    Field<ToolStripButton>(form, "toolStripButtonNextPage").PerformClick();
                    Field<ToolStripButton>(form, "toolStripButtonNextPage").PerformClick();
                    Field<ToolStripButton>(form, "toolStripButtonNextPage").PerformClick();
                    Assert.Equal(3, previewer.CurrentPage);

                    Assert.Equal("100 %", Field<ToolStripDropDownButton>(form, "toolStripDropDownButtonZoom").Text);
                    Field<ToolStripMenuItem>(form, "toolStripMenuItemZoom200").PerformClick();
                    Assert.Equal(2.0, previewer.QueryStatusDouble("ZoomFactor"));
                    Assert.Equal("200 %", Field<ToolStripDropDownButton>(form, "toolStripDropDownButtonZoom").Text);
                    // Choosing 200 % updates the zoom factor and the button text, and unchecks the
                    // 100 % item.
                    Assert.False(Field<ToolStripMenuItem>(form, "toolStripMenuItemZoom100").Checked);
                }
            }
        }

        [Fact]
        public void ExportingToPdfWritesTheFileWithoutItsExtensionAndPadsTheSheetToThePageWidth()
        {
            PrintingHost.LogOn();
            // A directory unique to each run keeps the export separate from other files. The
            // finally block deletes it with its contents.
            string directory = Path.Combine(Path.GetTempPath(), "printing-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                List<IInjection> injections = PrintingHost.CreateInjections();
                using (GridGroupingControl grid = PrintingHost.CreateGrid(injections))
                using (IPrintDocument document = CreateDocument(injections))
                {
                    IPrintSheet sheet = document.AddSheet("Grid");
                    PrintSheetExtensions.WriteGridGroupingControl(sheet, grid, 0, ConverterOptions.Default);

                    // The path is given with an upper-case ".PDF", while the read below uses
                    // "Report.pdf".
                    new PrintEngine().PrintToPDF(document, Path.Combine(directory, "Report.PDF"));

                    byte[] pdf = File.ReadAllBytes(Path.Combine(directory, "Report.pdf"));
                    // A PDF file begins with the bytes "%PDF".
                    Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
                    Assert.True(sheet.Renderer.LastColumn > 4);
                    // The grid fills columns 0 to 4. The extra last column, holding a single space
                    // in row 0, is the padding to page width.
                    Assert.Equal(" ", sheet.Renderer.CellRenderer.GetText(0, sheet.Renderer.LastColumn));
                }
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void MissingPrintExportOrUnsavedDataPrivilegesStopBeforeAnythingIsWritten()
        {
            string file = Path.Combine(Path.GetTempPath(), "printing-tests-" + Guid.NewGuid().ToString("N"));
            List<IInjection> injections = PrintingHost.CreateInjections();
            using (IPrintDocument document = CreateDocument(injections))
            {
                // One value gives the sheet content to print or export.
                document.AddSheet("Empty").Renderer.CellRenderer.SetValue(0, 0, "x");
                try
                {
                    PrintingHost.LogOn();
                    AccessCheck.GrantedPrivileges.Remove("GeneralPrint");
                    Assert.Equal("GeneralPrint", Assert.Throws<MissingPrivilegeException>(() => new PrintEngine().Print(document)).PrivilegeId);

                    PrintingHost.LogOn();
                    AccessCheck.GrantedPrivileges.Remove("ExportPDF");
                    Assert.Equal("ExportPDF", Assert.Throws<MissingPrivilegeException>(() => new PrintEngine().PrintToPDF(document, file)).PrivilegeId);

                    PrintingHost.LogOn();
                    AccessCheck.GrantedPrivileges.Remove("PrintExportUnsavedData");
                    // Without the unsaved-data privilege, export still succeeds while no injection
                    // is in a transaction. Deleting that file lets the last check see only the
                    // refused export.
                    new PrintEngine().PrintToPDF(document, file);
                    File.Delete(file + ".pdf");
                    using (var transaction = new CommittableTransaction())
                    {
                        ((Injection)injections[3]).Transaction = transaction;
                        Assert.Equal("PrintExportUnsavedData", Assert.Throws<MissingPrivilegeException>(() => new PrintEngine().PrintToPDF(document, file)).PrivilegeId);
                    }
                    Assert.False(File.Exists(file + ".pdf"));
                }
                finally
                {
                    // Logging on again restores the privileges for later tests, which share this
                    // static state.
                    PrintingHost.LogOn();
                    File.Delete(file + ".pdf");
                }
            }
        }
    }
}
