/*
 * Tests the injection column layout on a Syncfusion grouping grid: its column moves, hiding,
 * freezing, cloning and XML round trip. Further tests cover the column manager dialog and the
 * report column wizard, which ColumnHost.ShowDialog drives with scripted steps, and report values
 * that are computed and cached per injection and channel. The Start.exe column commands are
 * checked as a child process, along with the statistics summary rows. ColumnHost supplies the
 * sample sequence, the channels, control lookup and the XML conversion. xUnit builds a new
 * instance for each test, so the constructor's settings redirect and logon run before every test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.TypeControls;
using Start;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Xunit;

namespace Embedded.Tests
{
    public class ColumnManagerTests
    {
        public ColumnManagerTests()
        {
            // The wizard saves the user's statistics choice; keep it out of the user's profile.
            Environment.SetEnvironmentVariable("MIVOTOR_USER_SETTINGS", Path.Combine(Path.GetTempPath(), "ColumnManagerTests"));
            ColumnHost.LogOn();
        }

        /// <summary>
        /// Lists the top-level columns by original name in layout order and marks hidden ones with
        /// "(hidden)". A grouped column appears once under its own name, such as "Amounts".
        /// </summary>
        private static string[] Order(IColumnsManagementInfo layout)
        {
            return layout.ColumnVisibilityManagement.Select(c => c.OriginalName + (c.Visible ? "" : "(hidden)")).ToArray();
        }

        private static ColumnManagerForm CreateColumnManager(Sequence sequence, InjectionColumnLayout layout, ReportColumnInfo reportColumns)
        {
            // The layout is applied to a throwaway grid before the dialog is built, and that grid
            // is disposed straight away.
            using (var grid = new GridGroupingControl())
                layout.ApplyTo(grid, sequence);
            return new ColumnManagerForm(layout, CustomFieldContext.Sequence, null, new CustomFieldCollection(),
                CustomFieldContext.Sequence, string.Empty, reportColumns, null, sequence);
        }

        /// <summary>Runs Start.exe with the arguments; returns what it printed.</summary>
        private static string RunStart(string arguments, out int exitCode)
        {
            // All of standard output is read before WaitForExit, so a full pipe can't stall the
            // child. Standard error is not captured.
            var info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Start.exe") + " " + arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return output;
            }
        }

        // Jobs

        [Fact]
        public void ColumnLayoutIsMovedHiddenFrozenClonedAndRestoredFromItsXml()
        {
            var layout = new InjectionColumnLayout();
            var grid = new GridGroupingControl();
            // In the grid, the grouped Weight and DilutionFactor columns show as two separate
            // visible columns.
            layout.ApplyTo(grid, ColumnHost.CreateSequence());
            Assert.Equal(new[] { "Name", "Position", "InjectVolume", "Weight", "DilutionFactor", "Comment" },
                grid.TableDescriptor.VisibleColumns.Select(c => c.Name));

            // Moves Comment from visible index 5 to index 0.
            layout.MoveColumn("Comment", 5, 0, grid);
            layout.GetColumnInfo("Position").Visible = false;
            layout.FrozenColumns = 2;
            // The clone is independent of the original: renaming the header on the clone leaves
            // the original's header unchanged.
            var clone = (InjectionColumnLayout)layout.Clone();
            clone.GetColumnInfo("Name").HeaderText = "Injection";
            Assert.Equal("Name", layout.GetColumnInfo("Name").HeaderText);
            Assert.Equal(new[] { "Comment", "Name", "Position(hidden)", "InjectVolume", "Amounts" }, Order(layout));

            // The XML round trip keeps the order, the hidden flags, the frozen count, the group's
            // member columns and the cell fonts.
            string xml = ColumnHost.ToXml(layout);
            InjectionColumnLayout restored = ColumnHost.FromXml(xml);
            Assert.Equal(Order(layout), Order(restored));
            Assert.Equal(2, restored.FrozenColumns);
            Assert.Equal(new[] { "Weight", "DilutionFactor" },
                ((GroupedColumnInfo)restored.GetColumnInfo("Weight")).ColumnVisibilityManagement.Select(c => c.OriginalName));
            Assert.Equal(layout.GetColumnInfo("Name").CellFont.Facename, restored.GetColumnInfo("Name").CellFont.Facename);

            // The frozen column must not be the last visible one: freezing moves to the column before it.
            layout.ApplyTo(grid, ColumnHost.CreateSequence());
            // After the move and the hide, five columns are visible. Freezing the last of them,
            // DilutionFactor, is moved back to Weight.
            Assert.Equal(new[] { "Comment", "Name", "InjectVolume", "Weight", "DilutionFactor" }, grid.TableDescriptor.VisibleColumns.Select(c => c.Name));
            grid.TableDescriptor.FrozenColumn = "DilutionFactor";
            layout.UpdateGrid(grid, ColumnHost.CreateSequence());
            Assert.Equal("Weight", grid.TableDescriptor.FrozenColumn);
        }

        [Fact]
        public void ColumnManagerDialogHidesMovesFreezesAndAddsCustomAndReportColumnsOnAClone()
        {
            Sequence sequence = ColumnHost.CreateSequence();
            var layout = new InjectionColumnLayout();
            var reportColumns = new ReportColumnInfo { Injection = sequence.Injections.First(), SelectedChannel = "UV_VIS_1" };
            using (var form = CreateColumnManager(sequence, layout, reportColumns))
            {
                // The step prefixes select a row, click a button, or set a numeric, check box or
                // text control by name. The steps add two custom variables and delete Batch again,
                // add one report variable through the wizard, and confirm.
                DialogResult result = ColumnHost.ShowDialog(form, new[]
                {
                    "select:Comment", "click:m_ButtonMoveDown", "select:Position", "click:m_ButtonMoveUp",
                    "value:m_NumericUpDownFrozenColumns=2", "check:m_GlobalStatisticsCheckBox=false",
                    "click:m_ButtonAddCustomVariable", "text:m_NameTextBox=Purity", "click:m_OkButton",
                    "click:m_ButtonAddCustomVariable", "text:m_NameTextBox=Batch", "click:m_OkButton",
                    "select:CV: Batch", "click:m_ButtonDeleteVariable",
                    "click:m_ButtonAddResultVariable", "click:m_CreateNewReportVariable", "click:nextButton",
                    "text:m_FormulaTextBox=peak.amount", "click:nextButton", "click:finishButton",
                    "click:m_ButtonOk"
                });
                Assert.Equal(DialogResult.OK, result);
                var edited = (InjectionColumnLayout)form.EditedObject;
                // The added report column is listed under its generated Id rather than a name.
                string reportColumnId = reportColumns.AddedColumns.Single().Id;
                Assert.Equal(new[] { "Position", "Name", "InjectVolume", "Amounts", "Comment(hidden)", "Purity", reportColumnId }, Order(edited));
                Assert.Equal("peak.amount", reportColumns.AddedColumns.Single().Formula);
                Assert.Equal(new[] { "Purity" }, form.AddedCustomFields.Select(f => f.ShortName));
                Assert.Equal(2, edited.FrozenColumns);
                Assert.False(edited.GlobalStatistics);
                // The layout passed in is unchanged, because the dialog edits a clone exposed as
                // EditedObject.
                Assert.Equal(new[] { "Name", "Position", "InjectVolume", "Amounts", "Comment" }, Order(layout));
            }
        }

        [Fact]
        public void ColumnPropertiesSetTheAlignmentAndKeepTypeLimitsWithinTheData()
        {
            Sequence sequence = ColumnHost.CreateSequence();
            using (var form = CreateColumnManager(sequence, new InjectionColumnLayout(), new ReportColumnInfo()))
            {
                // The right alignment is accepted but the maximum of 15 is refused.
                DialogResult result = ColumnHost.ShowDialog(form, new[]
                {
                    "select:Inj. Vol.", "click:m_ToolStripButtonRight",
                    "text:m_TypeNumericControl/m_MaximumTextBox=15", "click:m_ButtonOk"
                });
                Assert.Equal(DialogResult.OK, result);
                var numeric = (TypeNumericControl)ColumnHost.Find(form, "m_TypeNumericControl");
                // The injections hold volumes up to 20 µl, so a maximum of 15 is refused.
                Assert.Equal("This value is greater than the allowed maximum.", numeric.GetError(ColumnHost.Find(numeric, "m_MaximumTextBox")));
                IColumnVisibilityManagement volume = form.EditedObject.ColumnVisibilityManagement.First(c => c.OriginalName == "InjectVolume");
                Assert.Equal(GridHorizontalAlignment.Right, volume.HorizontalAlignment);
                // Only the alignment changed, so the change type is AppearanceChanged and the
                // numeric maximum stays unset.
                Assert.Equal(ColumnChangeType.AppearanceChanged, volume.ColumnChangeType);
                Assert.Null(((TypeNumeric)volume.Types.Single().Type).Maximum);
            }
            using (var form = CreateColumnManager(sequence, new InjectionColumnLayout(), new ReportColumnInfo()))
            {
                // Second dialog: a maximum of 25 covers the data and is kept, while a maximum
                // length of 2 on Position is refused.
                ColumnHost.ShowDialog(form, new[]
                {
                    "select:Inj. Vol.", "text:m_TypeNumericControl/m_MaximumTextBox=25", "select:Position",
                    "text:m_TypeStringControl/m_MaxLengthTextBox=2", "click:m_ButtonOk"
                });
                var columns = form.EditedObject.ColumnVisibilityManagement;
                IColumnVisibilityManagement volume = columns.First(c => c.OriginalName == "InjectVolume");
                Assert.Equal(25, ((TypeNumeric)volume.Types.Single().Type).Maximum);
                // A kept type limit gives the change type TypeChanged instead of
                // AppearanceChanged.
                Assert.Equal(ColumnChangeType.TypeChanged, volume.ColumnChangeType);
                // Positions are three characters long ("RA1"), so two is too short.
                var text = (TypeStringControl)ColumnHost.Find(form, "m_TypeStringControl");
                Assert.Equal("This value is less than the allowed minimum.", text.GetError(ColumnHost.Find(text, "m_MaxLengthTextBox")));
                Assert.Null(((TypeString)columns.First(c => c.OriginalName == "Position").Types.Single().Type).MaxLength);
            }
        }

        [Fact]
        public void ReportColumnWizardCreatesAFormulaColumn()
        {
            Sequence sequence = ColumnHost.CreateSequence();
            IInjection injection = sequence.Injections.First();
            using (var wizard = new ReportColumnWizard(sequence))
            {
                // The wizard evaluates the formula against the first injection on UV_VIS_1.
                wizard.Context = new ReportColumnContext(null) { Injection = injection, ChannelName = "UV_VIS_1" };
                DialogResult result = ColumnHost.ShowDialog(wizard, new[]
                {
                    "click:m_CreateNewReportVariable", "click:nextButton", "text:m_FormulaTextBox=peak.area/peak.height",
                    "text:m_HeaderTextBox=\"Area ratio\"", "click:nextButton", "click:finishButton"
                });
                Assert.Equal(DialogResult.OK, result);
                ReportColumn column = wizard.SelectedReportFields.Single();
                Assert.Equal("peak.area/peak.height", column.Formula);
                Assert.Equal("\"Area ratio\"", column.HeaderFormula);
                // The unit formula is not set by the steps, so this is the wizard's default, and
                // the summary default is All.
                Assert.Equal("chm.signalUnit+\"*min\"", column.UnitFormula);
                Assert.Equal(Summaries.All, column.Summary);
                ReportColumnCache.AddReportValue(injection, "UV_VIS_1", column, null);
                Assert.Equal("0.250", ReportColumnCache.GetReportValue(injection, "UV_VIS_1", column, null));
                // The header text combines the header formula with the unit, which is resolved for
                // the channel.
                Assert.Equal("RV: Area ratio [mAU*min]", column.GetHeaderText("UV_VIS_1"));
            }
        }

        [Fact]
        public void ColumnValuesAreEvaluatedPerInjectionAndChannelAndAFailingFormulaGivesNotAvailable()
        {
            Sequence sequence = ColumnHost.CreateSequence();
            var column = new ReportColumn { Formula = "peak.area*2", HeaderFormula = "\"Double area\"", UnitFormula = "chm.signalUnit", Format = "0.00" };
            var failing = new ReportColumn { Formula = "peak.width", HeaderFormula = "\"Width\"", UnitFormula = "\"\"", Format = "0.00" };
            var values = new List<string>();
            // Channels form the outer loop, so the first three values are UV_VIS_1's injections
            // and the last three are UV_VIS_2's.
            foreach (string channel in ColumnHost.Channels)
                foreach (IInjection injection in sequence.Injections)
                {
                    ReportColumnCache.AddReportValue(injection, channel, column, null);
                    ReportColumnCache.AddReportValue(injection, channel, failing, null);
                    values.Add(ReportColumnCache.GetReportValue(injection, channel, column, null));
                    // The failing formula gives "n.a." on every injection and channel.
                    Assert.Equal("n.a.", ReportColumnCache.GetReportValue(injection, channel, failing, null));
                }
            // The column takes the first component it meets (Caffeine, on UV_VIS_1), which has no peak on UV_VIS_2.
            Assert.Equal(new[] { "25.00", "20.00", "28.50", "n.a.", "n.a.", "n.a." }, values);
            Assert.Equal("Caffeine", column.Component);
            Assert.Equal("RV: Double area [mAU]", column.GetHeaderText("UV_VIS_1"));

            var context = new ReportColumnContext(null) { Injection = sequence.Injections.First(), ChannelName = "UV_VIS_1" };
            // Evaluating the formula directly gives an error result rather than throwing, and its
            // message names the formula.
            var error = new Mivotor.Common.ReportFormula.ReportFormula("peak.width").ComputeResult(context);
            Assert.True(error.IsError);
            Assert.Contains("peak.width", error.ErrorValue.Message);
        }

        [Fact]
        public void ColumnValueCommandGivesValuesOnEveryChannel()
        {
            int exitCode;
            // A zero exit code and output for UV_VIS_2 show that the command evaluates every
            // channel.
            string output = RunStart("column-value peak.area", out exitCode);
            Assert.Equal(0, exitCode);
            Assert.Contains("Sample B     UV_VIS_2  1.400", output);
            Assert.Contains("UV_VIS_2: RV: Value (component Paraxanthine)", output);
        }

        [Fact]
        public void ColumnsCommandOpensOnASavedLayout()
        {
            var saved = new InjectionColumnLayout();
            // The saved layout has no Name column, has a hidden Comment and two frozen columns,
            // and has an extra Purity column.
            saved.ColumnVisibilityManagement.Remove(saved.GetColumnInfo("Name"));
            saved.GetColumnInfo("Comment").Visible = false;
            saved.FrozenColumns = 2;
            // A column the layout lacks (a custom variable added in the earlier run) comes back without types.
            saved.ColumnVisibilityManagement.Add(new ColumnInfo(new Field("Purity", "CV: Purity", "Purity"), true, 100, GridCellTypeName.TextBox, null));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, ColumnHost.ToXml(saved));
            int exitCode;
            string output = RunStart("columns " + file + " click:m_ButtonOk", out exitCode);
            File.Delete(file);
            Assert.Equal(0, exitCode);
            // The layout XML begins at "<CmData>" in Start's output; everything before it is other
            // printed text.
            InjectionColumnLayout edited = ColumnHost.FromXml(output.Substring(output.IndexOf("<CmData>")));
            // The saved order comes first and Name, which the saved layout lacked, is appended at
            // the end.
            Assert.Equal(new[] { "Position", "InjectVolume", "Amounts", "Comment(hidden)", "Purity", "Name" }, Order(edited));
            Assert.Equal(2, edited.FrozenColumns);
        }

        [Fact]
        public void StatisticsSummaryRowsAreMadeForTheFiguresTheColumnsAskFor()
        {
            var grid = new GridGroupingControl();
            var column = new ReportColumn { Formula = "peak.area", Summary = Summaries.Count | Summaries.Average | Summaries.Rsd };
            // Each flag in Summary gets its own summary row, in the order count, mean and relative
            // standard deviation.
            column.UpdateGrid(0, grid, true);
            // The factory builds an empty statistics summary for every record.
            var rows = new SummaryRowsAndColumns(grid, (descriptor, record) => new StatisticsSummary(new double[0]));
            rows.UpdateSummaryColumns(new List<ReportColumn> { column });
            Assert.Equal(new[] { "n", "x̄", "σrel" }, grid.TableDescriptor.SummaryRows.Select(r => r.Appearance.RowHeaderCell.Text));
            Assert.All(grid.TableDescriptor.SummaryRows, r => Assert.Equal(column.Id, r.SummaryColumns.Single().DataMember));

            var statistics = new StatisticsSummary(new[] { 1.0, 2.0, 3.0, 4.0 });
            Assert.Equal(4, statistics.Count);
            // The expected values are formatted with "0.###" in the current culture, as the
            // summary does. For 1, 2, 3 and 4: the sum is 10, the mean is 2.5, and the sample
            // standard deviation is sqrt(5/3) ≈ 1.291. The relative deviation is 1.291 / 2.5 ≈
            // 51.64%.
            Assert.Equal(10.0.ToString("0.###"), statistics.Sum);
            Assert.Equal(2.5.ToString("0.###"), statistics.Average);
            Assert.Equal(1.291.ToString("0.###"), statistics.StandardDeviation);
            Assert.Equal(51.64.ToString("0.###") + "%", statistics.RelativeStandardDeviation);
            // Combining a summary of four values with one of a single value counts 5 values.
            var combined = (StatisticsSummary)statistics.Combine((Syncfusion.Grouping.SummaryBase)new StatisticsSummary(new[] { 5.0 }));
            Assert.Equal(5, combined.Count);
            // One value has no sample deviation, and a mean of zero leaves no relative deviation;
            // both read "n.a.".
            Assert.Equal("n.a.", new StatisticsSummary(new[] { 3.0 }).StandardDeviation);
            Assert.Equal("n.a.", new StatisticsSummary(new[] { -1.0, 1.0 }).RelativeStandardDeviation);
        }

        // Faults in the rules the jobs rest on

        [Fact]
        public void MovingAColumnToTheLastPositionKeepsIt()
        {
            var layout = new InjectionColumnLayout();
            var grid = new GridGroupingControl();
            layout.ApplyTo(grid, ColumnHost.CreateSequence());
            // Six visible positions: Name, Position, InjectVolume, Weight + DilutionFactor (the group), Comment.
            layout.MoveColumn("Name", 0, 6, grid);
            Assert.Equal(new[] { "Position", "InjectVolume", "Amounts", "Comment", "Name" }, Order(layout));
        }

        [Fact]
        public void AFontSetOnTheColumnGroupReachesItsColumns()
        {
            var amounts = new InjectionColumnLayout().ColumnVisibilityManagement.OfType<GroupedColumnInfo>().Single();
            // Setting the font on the Amounts group also sets it on each of its member columns.
            amounts.CellGdipFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 12);
            Assert.Equal(12, amounts.ColumnVisibilityManagement.First().CellFont.Size);
        }

        [Fact]
        public void RestoringALayoutPutsTheSavedOrderFirstMatchingNamesInAnyCase()
        {
            var saved = new InjectionColumnLayout();
            saved.ColumnVisibilityManagement.Remove(saved.GetColumnInfo("Name"));
            saved.GetColumnInfo("Comment").Visible = false;
            // Upper-casing the saved name checks that saved names match the layout columns
            // regardless of case.
            string xml = ColumnHost.ToXml(saved).Replace("value=\"Position\"", "value=\"POSITION\"");

            InjectionColumnLayout restored = ColumnHost.FromXml(xml);
            Assert.Equal(new[] { "Position", "InjectVolume", "Amounts", "Comment(hidden)", "Name" }, Order(restored));
        }

        [Fact]
        public void ValuesOfAnInjectionBeingEditedAreNeverCached()
        {
            Sequence sequence = ColumnHost.CreateSequence();
            var injection = (Injection)sequence.Injections.First();
            // An injection whose status is Edit is never cached, so each read recomputes the
            // value: first 10.0, then 12.5 after the volume change.
            injection.Status.Value = (double)DataStatus.Edit;
            var column = new ReportColumn { Formula = "smp.injVol", HeaderFormula = "\"Volume\"", UnitFormula = "\"µl\"", Format = "0.0" };
            ReportColumnCache.AddReportValue(injection, "UV_VIS_1", column, null);
            Assert.False(ReportColumnCache.IsReportValueCached(injection, "UV_VIS_1", column));
            Assert.Equal("10.0", ReportColumnCache.GetReportValue(injection, "UV_VIS_1", column, null));
            injection.InjectVolume.Value = 12.5;
            Assert.Equal("12.5", ReportColumnCache.GetReportValue(injection, "UV_VIS_1", column, null));

            // Once the injection is Finished, the value is cached, so a later change of the volume
            // to 15 still reads as 12.5.
            injection.Status.Value = (double)DataStatus.Finished;
            ReportColumnCache.AddReportValue(injection, "UV_VIS_1", column, null);
            injection.InjectVolume.Value = 15;
            Assert.Equal("12.5", ReportColumnCache.GetReportValue(injection, "UV_VIS_1", column, null));
        }
    }
}
