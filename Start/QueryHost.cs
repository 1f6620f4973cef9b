/*
 * Builds and drives the environment that the query command works in. LogOn replaces the shared
 * privileges. CreateVault mounts a fresh vault at VaultUrl with sequences, a recycle-bin folder
 * and a query item, which Query looks up again by URL through ItemCache. OpenView hosts the query
 * view in a console object and a shown window. Search and WaitFor drive the view by pumping
 * Windows messages until its work settles. Find, Grid, Rows and SelectRecords reach into the
 * results control's grid to read or select what is displayed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.ConsoleFramework;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Configuration;
using Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Start
{
    /// <summary>
    /// The stand-in console's part for the injection query view: a mounted data vault with a few
    /// sequences (and a recycle bin), an injection query item, the logged-on user's privileges, and
    /// the console that hosts the query view.
    /// </summary>
    public static class QueryHost
    {
        /// <summary>
        /// Item URLs are built by appending paths to this URL's string form.
        /// </summary>
        public static readonly Uri VaultUrl = new Uri("chrom://localhost/DemoVault");

        /// <summary>
        /// Replaces the same shared privilege set as PrintingHost.LogOn, with five privileges.
        /// </summary>
        public static void LogOn()
        {
            AccessCheck.GrantedPrivileges.Clear();
            foreach (string privilege in new[] { "CreateSequenceFromInjectionQueryResults", "DeleteSequence", "GeneralPrint", "ExportPDF", "PrintExportUnsavedData" })
                AccessCheck.GrantedPrivileges.Add(privilege);
        }

        /// <summary>
        /// Mounts a vault: Projects/Calibration (a blank and three standards), Projects/Stability
        /// (four samples), Projects/Impurities (two samples, one with 3D data only), Recycle Bin/Old
        /// (one injection) and Queries/All injections. Both Calibration and Stability have a
        /// processing method "Method A" and an injection field "Analyst" (text in one, a number in
        /// the other).
        /// </summary>
        public static DataVault CreateVault()
        {
            // ToList copies the matches first, so unmounting does not change the collection being
            // enumerated; repeated calls then start from an empty vault.
            foreach (var mounted in DataVault.Mounted.Where(item => item.Url == VaultUrl).ToList())
                DataVault.Unmount(mounted);
            var vault = new DataVault("DemoVault", VaultUrl, DataSourceType.Database);
            DataVault.Mount(vault);
            var projects = new Folder("Projects") { Parent = vault };

            // Uses the same codes as PrintingHost: 0 Unknown, 1 Standard, 2 Blank.
            var injectionType = new TypeNumeric("InjectionType", string.Empty);
            injectionType.DiscreteValues.Add(new DiscreteValue<double>("Unknown", 0));
            injectionType.DiscreteValues.Add(new DiscreteValue<double>("Standard", 1));
            injectionType.DiscreteValues.Add(new DiscreteValue<double>("Blank", 2));

            // Every injection time is an offset from this start time.
            var start = new DateTimeOffset(2026, 12, 1, 8, 0, 0, TimeSpan.Zero);
            // Here the Analyst field holds text, while Stability's field of the same name is
            // numeric and gets the string "7" as its binding value.
            var calibration = AddSequence(projects, "Calibration", "HPLC-1", new CustomField("Analyst", "Analyst", "Analyst", new TypeString(40, string.Empty)));
            AddInjection(calibration, "Blank", "RA1", 2, injectionType, start, 0.0, "Ann");
            AddInjection(calibration, "Std 1", "RA2", 1, injectionType, start.AddMinutes(20), 1.0, "Ann");
            AddInjection(calibration, "Std 2", "RA3", 1, injectionType, start.AddMinutes(40), 2.0, "Bob");
            AddInjection(calibration, "Std 3", "RA4", 1, injectionType, start.AddMinutes(60), 4.0, "Bob");

            var stability = AddSequence(projects, "Stability", "HPLC-2", new CustomField("Analyst", "Analyst", "Analyst", new TypeNumeric("Number", string.Empty)));
            // Gives one injection per day at RB1 to RB4, with peak heights of 3.0, 2.5, 2.0 and
            // 1.5.
            for (int day = 0; day < 4; day++)
                AddInjection(stability, "Sample T" + day, "RB" + (day + 1), 0, injectionType, start.AddDays(day), 3.0 - 0.5 * day, "7");

            // Without a custom field, every injection in this sequence must pass a null analyst,
            // because AddInjection looks the field up by name only when a value is given.
            var impurities = AddSequence(projects, "Impurities", "HPLC-1", null);
            AddInjection(impurities, "Imp 1", "RC1", 0, injectionType, start.AddDays(5), 0.5, null);
            var spectra = AddInjection(impurities, "Imp 2 (3D)", "RC2", 0, injectionType, start.AddDays(5).AddMinutes(20), 0.0, null);
            // Replaces the two-channel signal list that AddInjection built with an empty one and
            // adds a spectral field, so Rows can report this item as having 3D data only.
            spectra.Signals = new SignalList();
            spectra.AddSpectralField();

            var bin = new Folder(RecycleBin.FolderName) { Parent = vault };
            var old = AddSequence(bin, "Old", "HPLC-1", null);
            AddInjection(old, "Discarded 1", "RD1", 0, injectionType, start.AddDays(-30), 1.0, null);

            var queries = new Folder("Queries") { Parent = vault };
            // Creating the item with Queries as its parent places it at the URL that Query
            // resolves: "Queries/All%20injections".
            new InjectionQueryDataItem("All injections") { Parent = queries };
            return vault;
        }

        public static InjectionQueryDataItem Query
        {
            get
            {
                // The item is resolved on every access; a failed lookup gives null, and the cast
                // passes null through.
                IDataItem item;
                ItemCache.TryGetItem(new Uri(VaultUrl + "/Queries/All%20injections"), out item);
                return (InjectionQueryDataItem)item;
            }
        }

        /// <summary>
        /// Each sequence gets the processing method "Method A" and the instrument method
        /// "Gradient", which AddInjection's injections name.
        /// </summary>
        private static Sequence AddSequence(IParentItem parent, string name, string instrument, ICustomField field)
        {
            var sequence = new Sequence(name) { Instrument = instrument, PreferredChannel = "UV_VIS_1" };
            sequence.Parent = parent;
            new ProcessingMethodData("Method A") { Parent = sequence };
            new InstrumentMethod("Gradient") { Parent = sequence };
            // The field is added to the sequence's injection table, so that its injections have an
            // "Analyst" value to set.
            if (field != null)
                sequence.Injections.CustomFields.Add(field);
            return sequence;
        }

        /// <summary>An injected sample with two channels: UV_VIS_1 evaluated (a chromatogram with a main peak of the given height at 2.5 min), UV_VIS_2 raw only.</summary>
        private static Injection AddInjection(Sequence sequence, string name, string position, int type, ITypeNumeric injectionType, DateTimeOffset time, double height, string analyst)
        {
            var injection = new Injection(name)
            {
                Position = new StringValue(position),
                Type = new NumericValue(type, injectionType),
                Status = new NumericValue((int)InjectionStatus.Injected, new TypeNumeric()),
                InjectTime = new DateTimeOffsetValue { Value = time },
                InjectVolume = new NumericValue(10, new TypeNumeric("Volume", "µl")),
                Weight = new NumericValue(1, new TypeNumeric()),
                DilutionFactor = new NumericValue(1, new TypeNumeric()),
                IstdAmount = new NumericValue(0, new TypeNumeric()),
                NumberOfReinjections = new NumericValue(0, new TypeNumeric()),
                ProcessingMethodName = new StringValue("Method A"),
                InstrumentMethodName = new StringValue("Gradient"),
            };
            injection.Parent = sequence;
            var signals = new SignalList();
            var uv1 = new Signal(new Channel("UV_VIS_1"), new Chromatogram(new Channel("UV_VIS_1"), "mAU"));
            var uv2 = new Signal(new Channel("UV_VIS_2"), null);
            // 101 points are produced, from 0 to 5 minutes in steps of 0.05.
            for (int point = 0; point <= 100; point++)
            {
                float minutes = point * 0.05f;
                // A main peak of the given height is centred at 2.5 minutes, plus a small bump of
                // 0.3 at 1.2 minutes; for height 4.0 the value at 2.5 minutes is about 4.0.
                uv1.Points.Add(new PointF(minutes, (float)(height * Math.Exp(-Math.Pow((minutes - 2.5) / 0.15, 2)) + 0.3 * Math.Exp(-Math.Pow((minutes - 1.2) / 0.1, 2)))));
                // The second channel peaks at 3.1 minutes with half the main height.
                uv2.Points.Add(new PointF(minutes, (float)(0.5 * height * Math.Exp(-Math.Pow((minutes - 3.1) / 0.2, 2)))));
            }
            signals.Add(uv1);
            signals.Add(uv2);
            injection.Signals = signals;
            if (analyst != null)
                injection.CustomFieldValues.GetByMappingName("Analyst").Value.BindingValue = analyst;
            return injection;
        }

        /// <summary>The console with the query selected and the query view it hosts, shown in a window.</summary>
        public static InjectionQueryConsoleView OpenView(out Form window, out ConsoleEnvironment console)
        {
            // The console's selected data item is the query, and the new console object is added
            // and selected before its view is read.
            console = new ConsoleEnvironment { SelectedDataItem = Query };
            var consoleObject = new InjectionQueryViewConsoleObject(console);
            console.Add(consoleObject);
            console.SelectedObject = consoleObject;
            var view = (InjectionQueryConsoleView)consoleObject.View;
            // The window is shown before returning; the caller later hides it or runs it.
            window = new Form { Text = "Injection query", ClientSize = new Size(1100, 520) };
            view.Dock = DockStyle.Fill;
            window.Controls.Add(view);
            window.Show();
            return view;
        }

        /// <summary>Runs the view's search and waits (pumping window messages) until it and the background tasks are done.</summary>
        public static bool Search(InjectionQueryConsoleView view, int timeoutMilliseconds = 20000)
        {
            bool finished = false;
            // The handler is removed in the finally block, so repeated searches do not leave
            // stacked handlers.
            EventHandler onFinished = (sender, e) => finished = true;
            view.ResultsControl.SearchFinished += onFinished;
            try
            {
                view.StartSearch();
                // Both the finished event and an idle task master are required, so results loaded
                // in the background after the event are also waited for.
                return WaitFor(() => finished && !view.ResultsControl.TaskMaster.IsBusy, timeoutMilliseconds);
            }
            finally
            {
                view.ResultsControl.SearchFinished -= onFinished;
            }
        }

        /// <summary>
        /// Polls the condition about every 10 ms, pumping window messages between checks, and
        /// returns false once the UTC deadline passes. A condition that is true at once still gets
        /// the extra pumping rounds below.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMilliseconds)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Let the completions posted last run too.
            for (int i = 0; i < 5; i++)
            {
                // Five rounds give roughly 50 ms of extra message processing.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Searches depth-first in child order and returns the first match, which may be deeply
        /// nested; it returns null when none is found.
        /// </summary>
        public static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                // A child is checked before its own descendants.
                var found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Returns the first GridGroupingControl found inside the results control.
        /// </summary>
        public static GridGroupingControl Grid(InjectionQueryConsoleView view) { return Find<GridGroupingControl>(view.ResultsControl); }

        /// <summary>The shown rows: for a record its visible cells' texts (the chromatogram cell as its image size or text), for a group caption its category.</summary>
        public static List<string> Rows(InjectionQueryConsoleView view)
        {
            var grid = Grid(view);
            var rows = new List<string>();
            var descriptor = grid.TableDescriptor;
            // The indent columns, one per grouping level, come before the field columns, so the
            // cell loop starts after them.
            int indent = descriptor.GetColumnIndentCount();
            var shown = grid.Table.DisplayElements;
            // The index into the display elements is also used as the row index for the renderer,
            // style and model lookups.
            for (int row = 0; row < shown.Count; row++)
            {
                var element = shown[row];
                // A caption row of a group at level 1 or deeper prints its category in brackets,
                // indented two spaces per level past the first; level 2 gets two spaces.
                if (element is GridCaptionRow && element.ParentGroup != null && element.ParentGroup.GroupLevel > 0)
                    rows.Add(new string(' ', 2 * (element.ParentGroup.GroupLevel - 1)) + "[" + element.ParentGroup.Category + "]");
                // Captions, summaries and other non-record rows produce no cell line.
                if (element.Kind != DisplayElementKind.Record)
                    continue;
                var cells = new List<string>();
                for (int col = indent; col < indent + descriptor.VisibleColumns.Count; col++)
                {
                    // An image cell is reported by its thumbnail size ("plot WxH"); when there is
                    // no thumbnail, the reason is 3D-only data or else the cell's tip text.
                    var image = grid.TableControl.GetCellRenderer(row, col) as Mivotor.Torrerix.CommonControls.Printing.IImageCell;
                    if (image != null)
                    {
                        // Each thumbnail image is disposed after its size is read.
                        using (var thumbnail = image.GetImage(row, col))
                        {
                            var item = (InjectionQueryResultItem)element.GetRecord().GetData();
                            cells.Add(thumbnail != null ? "plot " + thumbnail.Width + "x" + thumbnail.Height
                                : item.Has3DFieldsOnly ? "no plot (3D data only)" : "no plot " + grid.TableControl.GetTableViewStyleInfo(row, col).CellTipText);
                        }
                    }
                    else
                        cells.Add(grid.TableModel[row, col].FormattedText);
                }
                rows.Add(string.Join(" | ", cells));
            }
            return rows;
        }

        /// <summary>Selects the shown records with these numbers (1 = first record shown).</summary>
        public static void SelectRecords(InjectionQueryConsoleView view, IEnumerable<int> numbers)
        {
            var grid = Grid(view);
            // Records are numbered in display order, so sorting and grouping change which record a
            // number refers to.
            var records = grid.Table.DisplayElements.Where(element => element.Kind == DisplayElementKind.Record).ToList();
            // Any earlier selection is cleared first.
            grid.TableControl.Selections.Clear();
            foreach (int number in numbers)
                if (number >= 1 && number <= records.Count)
                    grid.TableControl.Selections.Add(GridRangeInfo.Row(records[number - 1].GetRowIndex()));
        }
    }
}
