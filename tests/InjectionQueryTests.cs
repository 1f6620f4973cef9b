/*
 * Tests the injection query view on a demo vault that QueryHost sets up. Search mounts the vault,
 * puts parsed criteria on QueryHost.Query, opens the view in a window and runs the query; the test
 * then reads results from the grid, the labels and the console object. Tests own the returned
 * window and dispose it, and a test that runs a second search or reopens the view does so only
 * after the first window is disposed. Beyond searching they cover sorting, grouping and selection,
 * building a new sequence from selected results, printing, chromatogram thumbnails, recycled and
 * offline data, and how conflicts are listed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.Helpers;
using Mivotor.Common.Utilities;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.Common.InjectionQuery;
using Mivotor.Torrerix.ConsoleFramework;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView;
using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation;
using Start;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Xunit;
using ConverterOptions = Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter.ConverterOptions;

namespace Embedded.Tests
{
    public class InjectionQueryTests
    {
        /// <summary>Mounts the host's vault, opens the query view with the criteria and runs the search.</summary>
        private static InjectionQueryConsoleView Search(string criteria, out Form window)
        {
            // A fresh vault for each search, so changes made by an earlier test do not leak into
            // this one.
            QueryHost.CreateVault();
            // The criteria go on the shared query before the view opens; the view runs whatever
            // QuickSearch the query holds.
            QueryHost.Query.QuickSearch = InjectionQueryDataModel.Parse(criteria);
            ConsoleEnvironment console;
            var view = QueryHost.OpenView(out window, out console);
            // True means the search ran; a search with no results or an offline vault still
            // returns true, as later tests show.
            Assert.True(QueryHost.Search(view));
            return view;
        }

        /// <summary>
        /// Lists result names in display order, taking only record elements, so group headers and
        /// captions are skipped and the list follows the current sort and grouping.
        /// </summary>
        private static List<string> Names(InjectionQueryConsoleView view)
        {
            var grid = QueryHost.Grid(view);
            return grid.Table.DisplayElements.Where(element => element.Kind == DisplayElementKind.Record)
                .Select(element => ((InjectionQueryResultItem)element.GetRecord().GetData()).Name).ToList();
        }

        /// <summary>
        /// The link label shows the grid's message; when it is hidden there is none and an empty
        /// string is returned.
        /// </summary>
        private static string GridText(InjectionQueryConsoleView view)
        {
            var label = QueryHost.Find<GradientLinkLabel>(view.ResultsControl);
            return label.Visible ? label.DisplayText : string.Empty;
        }

        [Fact]
        public void AQueryListsTheMatchingInjectionsAndOneWithoutMatchesSaysSo()
        {
            Form window;
            var view = Search("sequence = Calibration and type = 1", out window);
            using (window)
            {
                Assert.Equal(new[] { "Std 1", "Std 2", "Std 3" }, Names(view));
                // The first row as text, with columns separated by " | "; the first column is
                // skipped before the seven compared values.
                var row = QueryHost.Rows(view)[0].Split(new[] { " | " }, StringSplitOptions.None);
                Assert.Equal(new[] { "Std 1", "2", "/Projects", "Calibration", "HPLC-1", "Standard", "RA2" }, row.Skip(1).Take(7));
                Assert.Equal("Ann", row.Last());
                // The results tool strip shows the number of found items.
                Assert.Equal("3 items found", QueryHost.Find<ToolStrip>(view.ResultsControl).Items["m_LabelItemsFound"].Text);
            }
            var empty = Search("name contains Nothing like this", out window);
            using (window)
            {
                // A search with no match gives an empty result collection and the "No items
                // found." message in the grid label.
                Assert.Empty(empty.ResultsControl.ResultCollection);
                Assert.Equal("No items found.", GridText(empty));
            }
        }

        /// <summary>
        /// Re-sorts and groups the grid of one search, then selects rows and checks the selection
        /// and the copy and delete commands.
        /// </summary>
        [Fact]
        public void TheResultsSortGroupAndSelect()
        {
            Form window;
            var view = Search("position contains R", out window);
            using (window)
            {
                var grid = QueryHost.Grid(view);
                // The default sort is by injection time.
                Assert.Equal("Imp 2 (3D)", Names(view)[9]);

                // The default sort is cleared, so the name sort below decides the order alone.
                grid.TableDescriptor.SortedColumns.Clear();
                grid.TableDescriptor.SortedColumns.Add(new SortColumnDescriptor("Name", ListSortDirection.Descending));
                grid.TableDescriptor.GroupedColumns.Add("Sequence");
                // Groups are listed by sequence name in ascending order even though records inside
                // each group sort by name descending.
                Assert.Equal(new[] { "Calibration", "Impurities", "Stability" }, grid.Table.TopLevelGroup.Groups.Select(group => group.Category.ToString()));
                Assert.Equal(new[] { "Std 3", "Std 2", "Std 1", "Blank", "Imp 2 (3D)", "Imp 1", "Sample T3", "Sample T2", "Sample T1", "Sample T0" }, Names(view));

                // Record positions start at 1: in the grouped list above, 2 is Std 2 and 6 is Imp
                // 1.
                QueryHost.SelectRecords(view, new[] { 2, 6 });
                Assert.Equal(new[] { "Std 2", "Imp 1" }, view.SelectedInjectionUris.Select(uri => uri.ItemNameWithExtension()));
                // The query's own URL comes first among the selected items.
                Assert.Equal(QueryHost.Query.Url, view.SelectedItemUris.First());
                Assert.True(view.CanCopy);
                Assert.False(view.CanDelete);
            }
        }

        /// <summary>
        /// Turns two selected results from different sequences into a new sequence and checks the
        /// copies, the renamed items and the conflict list.
        /// </summary>
        [Fact]
        public void TheSelectedResultsBecomeANewSequenceWithRenamedMethodsAndFields()
        {
            Form window;
            var view = Search("position contains R", out window);
            using (window)
            {
                var names = Names(view);
                // IndexOf is zero-based and selection positions start at 1, hence the added 1.
                QueryHost.SelectRecords(view, new[] { names.IndexOf("Std 1") + 1, names.IndexOf("Sample T0") + 1 });
                var target = new Uri(QueryHost.VaultUrl + "/Projects/Merged");
                var parameters = new InjectionQuerySequenceGenerator.SequenceCreationParameters(target, view.SelectedInjectionUris.ToList(),
                    new Uri[0], new Uri[0], "merged", true);
                IList<InjectionQuerySequenceGenerator.ConflictResolutionInfo> conflicts;
                var progress = new List<int>();
                // Percentages reported are collected; the cancel callback always answers false, so
                // generation runs to the end.
                InjectionQuerySequenceGenerator.GenerateSequence(parameters, (percent, state) => progress.Add(percent), () => false, out conflicts);

                ISequence sequence;
                Assert.True(ItemCache.TryGetItem(target, out sequence));
                Assert.True(sequence.Imported);
                Assert.Equal(new[] { "Std 1", "Sample T0" }, sequence.Injections.Select(injection => injection.Name));
                var copy = sequence.Injections.Last();
                Assert.True(copy.Copied);
                // Each copied injection records the injection it came from in a custom field.
                Assert.Equal("chrom://localhost/DemoVault/Projects/Stability/Sample T0",
                    copy.CustomFieldValues.GetByMappingName(Sequence.CreatedFromInjQueryResults_CustomFieldMappingName).Value.BindingValue);
                // Both sources have a "Method A": the second copy is renamed and the injection follows it.
                Assert.Equal("Method A (2)", (string)copy.ProcessingMethodName);
                // Both sources bring a "Method A"; the second is stored as "Method A (2)" so
                // neither is overwritten.
                Assert.Equal(new[] { "Method A", "Method A (2)" }, sequence.ProcessingMethods.Keys.OrderBy(key => key));
                // "Analyst" is text in Calibration and a number in Stability: the number gets its own field.
                Assert.Equal("7", copy.CustomFieldValues.Single(value => value.CustomField.ShortName == "Analyst_1").Value.BindingValue);
                // After the first two reports, progress goes 50, 100, 100.
                Assert.Equal(new[] { 50, 100, 100 }, progress.Skip(2));

                // One row per renamed item or field: the source path and the name it got in the
                // new sequence.
                using (var conflictsView = new InjectionQueryConflictsResolutionView(conflicts))
                    Assert.Equal(new[] { "DemoVault/Projects/Stability/Method A|Method A (2)", "DemoVault/Projects/Stability/Gradient|Gradient (2)",
                        "DemoVault/Projects/Stability - Injection custom variable Analyst|Injection custom variable Analyst_1" },
                        conflictsView.Rows.Select(row => row[0] + "|" + row[1]));
                // The renamed method name is also written into the sequence's associated file.
                Assert.Contains("Method A (2)", System.Text.Encoding.UTF8.GetString(sequence.AssociatedFiles.Single().Data));
            }
        }

        /// <summary>
        /// Prints the selected result rows into a print document and checks the sheet's name
        /// column.
        /// </summary>
        [Fact]
        public void PrintingTheResultsWritesTheGridIntoAPrintSheet()
        {
            Form window;
            var view = Search("sequence = Calibration", out window);
            using (window)
            {
                // Position 3 in the Calibration results is Std 2, the only row the sheet should
                // hold.
                QueryHost.SelectRecords(view, new[] { 3 });
                using (var document = PrintDocumentFactory.Instance.CreatePrintDocument("Query", "Vault", PageOrientation.Landscape, "Job",
                           new PrintDataContext { InjectionList = new List<IInjection>() }))
                {
                    // PreparePrinting is private, so it is invoked by reflection, with only the
                    // selected rows to be converted.
                    typeof(InjectionQueryResultsControl).GetMethod("PreparePrinting", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(view.ResultsControl, new object[] { document, ConverterOptions.SelectedRows });
                    var sheet = document.Sheets.Single().Renderer;
                    // Column 1 of the sheet holds names: row 0 is the header and the rest are data
                    // rows.
                    var texts = Enumerable.Range(0, sheet.LastRow + 1).Select(row => sheet.CellRenderer.GetText(row, 1)).ToList();
                    Assert.Equal("Name", texts[0]);
                    // Apart from empty cells, only the header and the one selected name are
                    // printed.
                    Assert.Equal(new[] { "Name", "Std 2" }, texts.Where(text => !string.IsNullOrEmpty(text)));
                }
                // After printing, the grid's top-level caption text is empty.
                Assert.Equal(string.Empty, QueryHost.Grid(view).TopLevelGroupOptions.CaptionText);
            }
        }

        /// <summary>
        /// Checks the size of the chromatogram thumbnail, the case of a 3D-only injection, and that
        /// drawing the cell paints the plot.
        /// </summary>
        [Fact]
        public void ChromatogramThumbnailsAreDrawnInTheirCells()
        {
            Form window;
            var view = Search("sequence = Impurities", out window);
            using (window)
            {
                var grid = QueryHost.Grid(view);
                // The table control counts indent columns before the visible ones, so the plot
                // column index is their count plus the column's visible index.
                int plotColumn = grid.TableDescriptor.GetColumnIndentCount() + grid.TableDescriptor.VisibleColumns.IndexOf("Chromatogram");
                var records = grid.Table.DisplayElements.Where(element => element.Kind == DisplayElementKind.Record).ToList();
                var renderer = grid.TableControl.GetCellRenderer(records[0].GetRowIndex(), plotColumn);
                var plotted = records.Single(element => ((InjectionQueryResultItem)element.GetRecord().GetData()).Name == "Imp 1").GetRowIndex();
                var spectra = records.Single(element => ((InjectionQueryResultItem)element.GetRecord().GetData()).Name == "Imp 2 (3D)").GetRowIndex();

                using (var image = ((IImageCell)renderer).GetImage(plotted, plotColumn))
                    Assert.Equal(new Size(155, grid.TableControl.GetRowHeight(plotted) - 4), image.Size);
                // An injection with only 3D data gets no thumbnail image.
                Assert.Null(((IImageCell)renderer).GetImage(spectra, plotColumn));
                Assert.True(((InjectionQueryResultItem)grid.Table.DisplayElements[spectra].GetRecord().GetData()).Has3DFieldsOnly);

                // The cell shows the plot: blue pixels in a cell-sized bitmap.
                using (var bitmap = new Bitmap(155, 40))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    renderer.Draw(graphics, new Rectangle(0, 0, 155, 40), plotted, plotColumn, grid.TableControl.GetTableViewStyleInfo(plotted, plotColumn));
                    // The plot is drawn in blue: some pixel has a blue value above 200 and a red
                    // value below 100.
                    Assert.Contains(Enumerable.Range(0, 155).SelectMany(x => Enumerable.Range(0, 40).Select(y => bitmap.GetPixel(x, y))), pixel => pixel.B > 200 && pixel.R < 100);
                }
            }
        }

        /// <summary>
        /// Recycled injections are left out of results, and an offline vault turns the search into
        /// a red error message.
        /// </summary>
        [Fact]
        public void RecycledInjectionsAreLeftOutAndAnOfflineVaultShowsAnError()
        {
            Form window;
            var recycled = Search("name contains Discarded", out window);
            using (window)
                Assert.Empty(recycled.ResultsControl.ResultCollection);

            // The vault is mounted again and set offline before the view opens, so the search
            // meets an unavailable vault.
            QueryHost.CreateVault();
            DataVault.Mounted.Single(vault => vault.Url == QueryHost.VaultUrl).Online = false;
            ConsoleEnvironment console;
            var view = QueryHost.OpenView(out window, out console);
            using (window)
            {
                // The search still reports success; the failure shows only in the grid label.
                Assert.True(QueryHost.Search(view));
                Assert.StartsWith("The data vault DemoVault is not available.", GridText(view));
                Assert.Equal(Color.Red, QueryHost.Find<GradientLinkLabel>(view.ResultsControl).ForeColor);
            }
        }

        /// <summary>
        /// Follows the console object before and after the view opens, and with and without a
        /// selection.
        /// </summary>
        [Fact]
        public void TheConsoleObjectOffersCopyForASelectionAndReportsTheSelectedUris()
        {
            QueryHost.CreateVault();
            var console = new ConsoleEnvironment { SelectedDataItem = QueryHost.Query };
            var consoleObject = new InjectionQueryViewConsoleObject(console);
            // Before the view exists the console's status questions get no answer.
            Assert.Null(consoleObject.GetStatus(ConsoleObjectStatus.UriCollection));

            Form window;
            var view = QueryHost.OpenView(out window, out console);
            using (window)
            {
                // Once the view is open, the console's selected object is the view's own console
                // object.
                consoleObject = (InjectionQueryViewConsoleObject)console.SelectedObject;
                Assert.True(QueryHost.Search(view));
                Assert.Equal(ConsoleFeatures.CreateEditProcessing | ConsoleFeatures.DataEditable, consoleObject.Features);

                QueryHost.SelectRecords(view, new[] { 1, 2 });
                // A selection adds EditCopy to the features.
                Assert.Equal(ConsoleFeatures.CreateEditProcessing | ConsoleFeatures.DataEditable | ConsoleFeatures.EditCopy, consoleObject.Features);
                // The iterated collection holds every injection the query shows, selected or not.
                var injections = ((IEnumerable<Uri>)consoleObject.GetStatus(ConsoleObjectStatus.IteratedUriCollection)).ToList();
                Assert.Equal(view.ResultsControl.ResultCollection.Count, injections.Count);
                Assert.Equal(2, view.SelectedInjectionUris.Count());
                // The URI collection is the query's URL followed by the selected injections.
                Assert.Equal(new[] { QueryHost.Query.Url }.Concat(view.SelectedInjectionUris), (IEnumerable<Uri>)consoleObject.GetStatus(ConsoleObjectStatus.UriCollection));
            }
        }

        /// <summary>
        /// Converts conflict entries to text: source, a tab, then the new name.
        /// </summary>
        [Fact]
        public void AConflictListsAFieldByItsQueryAndAnItemByItsPath()
        {
            var field = new InjectionQuerySequenceGenerator.ConflictResolutionInfo(new Uri("chrom://host/V/Seq%201?Seq%201%20-%20Field"), new Uri("chrom://host/V/New?Field_1"));
            var item = new InjectionQuerySequenceGenerator.ConflictResolutionInfo(new Uri("chrom://host/V/Seq%201/PM"), new Uri("chrom://host/V/New/PM%20(2)"));
            // A field conflict is named by its URI's decoded query: Seq%201%20-%20Field reads Seq
            // 1 - Field, and the new side gives Field_1.
            Assert.Equal("Seq 1 - Field\tField_1", field.ToString());
            // An item conflict shows its decoded path after the host, and its new name is the last
            // path segment, PM (2).
            Assert.Equal("V/Seq 1/PM\tPM (2)", item.ToString());
        }
    }
}
