using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Common.Serialization;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Start
{
    /// <summary>
    /// The client's part for the column commands (part 005): an in-memory sequence of three
    /// injections with two UV channels, a processing method with three components and their
    /// peaks; the injection table's column layout; a logged-on user; and a driver that works a
    /// dialog's controls by name, as a user would, for scripted runs.
    /// </summary>
    public static class ColumnHost
    {
        public static readonly string[] Channels = { "UV_VIS_1", "UV_VIS_2" };

        /// <summary>Sequence "Caffeine Assay": Standard 1, Sample A, Sample B, each with peaks of Caffeine and Theobromine on UV_VIS_1 and Paraxanthine on UV_VIS_2.</summary>
        public static Sequence CreateSequence()
        {
            var method = new ProcessingMethodData("Caffeine PM");
            var caffeine = new Component("Caffeine", "UV_VIS_1");
            var theobromine = new Component("Theobromine", "UV_VIS_1");
            var paraxanthine = new Component("Paraxanthine", "UV_VIS_2");
            caffeine.Retention.Time.Value = 2.1;
            theobromine.Retention.Time.Value = 1.4;
            paraxanthine.Retention.Time.Value = 1.8;
            ((ComponentList)method.Components).AddRange(new IComponent[] { caffeine, theobromine, paraxanthine });

            var sequence = new Sequence("Caffeine Assay") { Url = new Uri("file:///data/Caffeine%20Assay/") };
            var rows = new[]
            {
                new { Name = "Standard 1", Position = "RA1", Volume = 10.0, Weight = 1.0, Dilution = 1.0, Type = SampleType.Standard, Areas = new[] { 12.5, 3.2, 1.1 } },
                new { Name = "Sample A", Position = "RA2", Volume = 10.0, Weight = 1.2, Dilution = 2.0, Type = SampleType.Unknown, Areas = new[] { 10.0, 2.9, 0.9 } },
                new { Name = "Sample B", Position = "RA3", Volume = 20.0, Weight = 0.8, Dilution = 1.0, Type = SampleType.Unknown, Areas = new[] { 14.25, 3.6, 1.4 } },
            };
            foreach (var row in rows)
            {
                var injection = new Injection(row.Name) { Parent = sequence, ProcessingMethod = method };
                injection.Position.Value = row.Position;
                injection.InjectVolume.Value = row.Volume;
                injection.Weight.Value = row.Weight;
                injection.DilutionFactor.Value = row.Dilution;
                injection.Type.Value = (double)row.Type;
                injection.Status.Value = (double)DataStatus.Finished;
                injection.ProcessingMethodName.Value = method.Name;
                var signals = new SignalList();
                var components = new IComponent[] { caffeine, theobromine, paraxanthine };
                foreach (string channelName in Channels)
                {
                    var channel = new Channel(channelName);
                    var chromatogram = new Chromatogram(channel, "mAU");
                    for (int i = 0; i < components.Length; i++)
                    {
                        if (components[i].Channel.Value != channelName) continue;
                        var peak = new Peak(chromatogram, components[i]);
                        peak.Values["area"] = row.Areas[i];
                        peak.Values["height"] = row.Areas[i] * 4;
                        peak.Values["rt"] = components[i].Retention.Time.Value.Value;
                        peak.Values["amount"] = row.Areas[i] / 12.5 * row.Dilution;
                        chromatogram.PeakList.Add(peak);
                    }
                    signals.Add(new Signal(channel, chromatogram));
                }
                injection.Signals = signals;
            }
            return sequence;
        }

        /// <summary>Signs on a user whose role may change custom variables.</summary>
        public static void LogOn()
        {
            LogonData.CurrentUser = new LogonUserData(new User(Environment.UserName, Environment.UserName),
                new LogonRole("Administrator", "ModifyDataVaultCustomVariables"));
        }

        public static string ToXml(InjectionColumnLayout layout)
        {
            var writer = new CmDataWriter();
            writer.Target.WriteObject("ColumnLayout", layout);
            var text = new StringBuilder();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                writer.XmlDocument.Save(xml);
            return text.ToString();
        }

        /// <summary>Restores a saved layout on top of a fresh default layout.</summary>
        public static InjectionColumnLayout FromXml(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            var reader = new CmDataReader(document, new[] { typeof(InjectionColumnLayout) });
            return reader.Source.ReadObject("ColumnLayout", new InjectionColumnLayout());
        }

        /// <summary>
        /// Shows the dialog; once it is up, works the controls of the topmost open dialog (so also
        /// of a dialog a step opens) as the steps say, each step being "click:&lt;control or tool
        /// button&gt;", "select:&lt;list item text&gt;" (in the column list), "value:&lt;control&gt;=&lt;number&gt;",
        /// "text:&lt;control&gt;=&lt;text&gt;" or "check:&lt;control&gt;=true|false". Without a step that
        /// closes it, the dialog waits for the user.
        /// </summary>
        public static DialogResult ShowDialog(Form form, IEnumerable<string> steps)
        {
            var queue = new Queue<string>(steps);
            Exception failure = null;
            var timer = new Timer { Interval = 50 };
            // Forms open when each running step began; a step still running has opened a dialog
            // and waits in it, so the next step waits for that dialog to show.
            var running = new Stack<int>();
            timer.Tick += (sender, e) =>
            {
                if (queue.Count == 0)
                {
                    timer.Stop();
                    return;
                }
                // Only this thread's dialogs: other threads may show dialogs of their own meanwhile.
                List<Form> open = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList();
                if (running.Count > 0 && open.Count <= running.Peek()) return;
                Form target = open.LastOrDefault();
                if (target == null || !target.Visible) return;
                string step = queue.Dequeue();
                running.Push(open.Count);
                target.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        Perform(target, step);
                    }
                    catch (Exception x)
                    {
                        failure = new InvalidOperationException("Step " + step + ": " + x.Message, x);
                        queue.Clear();
                        foreach (Form form2 in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).Reverse().ToList())
                            form2.DialogResult = DialogResult.Abort;
                    }
                    finally
                    {
                        running.Pop();
                    }
                }));
            };
            if (queue.Count > 0)
                form.Shown += (sender, e) => timer.Start();
            DialogResult result;
            try
            {
                result = form.ShowDialog();
            }
            finally
            {
                timer.Dispose();
            }
            if (failure != null)
                throw failure;
            return result;
        }

        /// <summary>The control of that name under <paramref name="root"/>; "a/b" is control b under control a.</summary>
        public static Control Find(Control root, string name)
        {
            foreach (string part in name.Split('/'))
            {
                Control[] found = root.Controls.Find(part, true);
                if (found.Length == 0)
                    throw new ArgumentException("No control named " + name);
                root = found[0];
            }
            return root;
        }

        private static ToolStripItem FindToolStripItem(Control root, string name)
        {
            foreach (Control control in root.Controls)
            {
                ToolStripItem item = (control as ToolStrip)?.Items.Find(name, true).FirstOrDefault() ?? FindToolStripItem(control, name);
                if (item != null) return item;
            }
            return null;
        }

        private static void Perform(Form form, string step)
        {
            int colon = step.IndexOf(':');
            string verb = colon < 0 ? step : step.Substring(0, colon);
            string argument = colon < 0 ? string.Empty : step.Substring(colon + 1);
            string target = argument, value = null;
            int equals = argument.IndexOf('=');
            if (equals >= 0)
            {
                target = argument.Substring(0, equals);
                value = argument.Substring(equals + 1);
            }
            switch (verb)
            {
                case "click":
                    ToolStripItem tool = FindToolStripItem(form, target);
                    if (tool != null)
                    {
                        tool.PerformClick();
                        break;
                    }
                    Control control = Find(form, target);
                    if (!control.Enabled) throw new InvalidOperationException(target + " is disabled");
                    if (control is Button button) button.PerformClick();
                    else if (control is RadioButton radio) radio.PerformClick();
                    else throw new ArgumentException(target + " is not a button");
                    break;
                case "select":
                    ListView list = form.Controls.Find("m_DragDropListViewColumns", true).OfType<ListView>().FirstOrDefault();
                    if (list == null) throw new ArgumentException("The dialog has no column list");
                    ListViewItem item = list.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == target);
                    if (item == null) throw new ArgumentException("No column " + target + " in the list");
                    foreach (ListViewItem other in list.Items) other.Selected = false;
                    item.Selected = true;
                    break;
                case "value":
                    ((NumericUpDown)Find(form, target)).Value = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "text":
                    Control box = Find(form, target);
                    box.Text = value;
                    form.ValidateChildren();
                    break;
                case "check":
                    ((CheckBox)Find(form, target)).Checked = bool.Parse(value);
                    break;
                default:
                    throw new ArgumentException("Unknown step " + step);
            }
            Application.DoEvents();
        }
    }

    /// <summary>The column layout of the injection table: a column per injection field, weight and dilution grouped.</summary>
    public class InjectionColumnLayout : ColumnManagement<ISequence>
    {
        public InjectionColumnLayout()
        {
            AddField(new Field("Name", "Name", "Injection name", Text("Name")), GridCellTypeName.TextBox, null);
            AddField(new Field("Position", "Position", "Vial position", Text("Position")), GridCellTypeName.TextBox, null);
            AddField(new Field("InjectVolume", "Inj. Vol.", "Injection volume", Number("Inj. Vol.", "µl")), GridCellTypeName.TextBox, null);
            var amounts = new GroupedColumnInfo("Amounts", "Amounts", "Sample amounts", true);
            amounts.ColumnVisibilityManagement.Add(new ColumnInfo(new Field("Weight", "Weight", "Sample weight", Number("Weight", "mg")), true, 100, GridCellTypeName.TextBox, null));
            amounts.ColumnVisibilityManagement.Add(new ColumnInfo(new Field("DilutionFactor", "Dil. Factor", "Dilution factor", Number("Dil. Factor", string.Empty)), true, 100, GridCellTypeName.TextBox, null));
            ColumnVisibilityManagement.Add(amounts);
            AddField(new Field("Comment", "Comment", "Comment", Text("Comment")), GridCellTypeName.TextBox, null);
        }

        private InjectionColumnLayout(InjectionColumnLayout other) : base(other) { }

        private static KeyValuePair<string, IType> Text(string name)
        {
            return new KeyValuePair<string, IType>(name, new TypeString());
        }

        private static KeyValuePair<string, IType> Number(string name, string unit)
        {
            return new KeyValuePair<string, IType>(name, new TypeNumeric(name, unit));
        }

        /// <summary>Pushes the layout's columns (a group's members in its place) into the grid, visible ones in order, then lets UpdateGrid settle grouping and the frozen column.</summary>
        public void ApplyTo(GridGroupingControl grid, ISequence sequence)
        {
            grid.TableDescriptor.VisibleColumns.Clear();
            foreach (IColumnVisibilityManagement entry in ColumnVisibilityManagement)
            {
                var group = entry as GroupedColumnInfo;
                IEnumerable<IColumnVisibilityManagement> columns = group != null ? group.ColumnVisibilityManagement : new[] { entry };
                foreach (ColumnInfo column in columns.OfType<ColumnInfo>())
                {
                    AddColumnInfo(grid, column, column.Visible);
                    UpdateColumnInfoType(grid, sequence, column);
                }
            }
            UpdateGrid(grid, sequence);
        }

        /// <summary>A column whose field has no value type cannot be edited in the grid; nor can one read from a saved layout that this layout lacks (its types are not saved).</summary>
        protected override void UpdateColumnInfoType(GridGroupingControl gridCtrl, ISequence sequence, ColumnInfo colInfo)
        {
            if (gridCtrl.TableDescriptor.Columns.Contains(colInfo.OriginalName))
                gridCtrl.TableDescriptor.Columns[colInfo.OriginalName].ReadOnly = colInfo.ReadOnly || colInfo.Types == null || colInfo.Types.Count == 0;
        }

        public override object Clone()
        {
            return new InjectionColumnLayout(this);
        }
    }
}
