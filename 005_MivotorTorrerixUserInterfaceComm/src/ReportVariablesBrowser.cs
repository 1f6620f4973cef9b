/*
 * Lists the report columns of one container, a sequence or an injection query identified by a URI,
 * in a read-only multi-select grid, and collects the rows the user picks. The container URI lives
 * in a read-only text box that is filled by Initialize or by the Browse picker. Each change to
 * that text stores it in a static slot for the container type, asks the ReportVariableInfo
 * delegate for the columns and refills the BindingList bound to the grid. Columns passed to
 * Initialize as already in use are greyed with an info icon, and picking one stops
 * AddSelectedReportVariables with an error message. A card layout switches between the grid and an
 * error label when the lookup throws. ContainerType and ReportVariableInfo must be set before
 * Initialize is called.
 */
using Mivotor.Torrerix.CustomVariableManager;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Common;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties;
using Mivotor.Torrerix.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Common.Controls;
using Mivotor.Common.FrameworkExtensions;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Utilities;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    public partial class ReportVariablesBrowser : UserControl
    {
        #region Constructor, Destructor

        /// <summary>
        /// Tab, Enter and Escape are not captured by the grid, so they fall through to the normal
        /// dialog key handling of the parent form.
        /// </summary>
        public ReportVariablesBrowser()
        {
            InitializeComponent();
            m_ReportFields.WantTabKey = false;
            m_ReportFields.TableControl.WantEnterKey = false;
            m_ReportFields.TableControl.WantEscapeKey = false;

            m_ReportFields.QueryCellStyleInfo += OnCustomFieldsQueryCellStyleInfo;

            // The card names set here from the helper constants replace the names loaded from
            // resources in InitializeComponent; ReportError and ApplyDataSource switch cards by
            // these names.
            m_LayoutManager.BeginInit();
            m_LayoutManager.SetCardName(m_ErrorLabel, CustomVariableManagerHelper.ErrorCard);
            m_LayoutManager.SetCardName(m_ReportFields, CustomVariableManagerHelper.DataCard);
            m_LayoutManager.EndInit();

            // The list is bound once here, so later refills only need to Clear and Add on the same
            // BindingList for the grid to update.
            m_ReportFields.DataSource = m_ReportFieldDataSource;
            m_LayoutManager.SelectedCard = CustomVariableManagerHelper.DataCard;
        }
        #endregion

        #region Properties

        /// <summary>
        /// For restoring the container, Sequence uses one static slot and every other value uses
        /// the injection-query slot; the Browse picker uses injection queries only for Result and
        /// sequences otherwise.
        /// </summary>
        public CustomFieldContext ContainerType { get; set; }
        public IDataSource DataSource { get; set; }
        /// <summary>
        /// Called with the container URI; a null result yields no columns, and any exception it
        /// throws is shown on the error card.
        /// </summary>
        public Func<Uri, ReportCallbackValues> ReportVariableInfo { get; set; }
        /// <summary>
        /// Filled only by AddSelectedReportVariables; it is the same list instance on every read
        /// and is cleared at the start of each call.
        /// </summary>
        public IList<ReportColumn> SelectedReportFields
        {
            get
            {
                return m_SelectedReportFields;
            }
        }
        /// <summary>
        /// Fallback container used only when the static slot for the current ContainerType is still
        /// empty; it is then copied into that slot.
        /// </summary>
        public string ContextSource { get; set; }
        #endregion

        #region Delegates, Events

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool shiftTab = (keyData & Keys.Shift) != 0;
            Keys keyCode = keyData & Keys.KeyCode;

            // The base handling runs first for every key, so only the result of Shift+Tab inside
            // the grid is overridden below.
            bool processed = base.ProcessCmdKey(ref msg, keyData);

            if (keyCode == Keys.Tab)
            {
                if (shiftTab && m_ReportFields.ContainsFocus)
                {
                    // User is tabbing in reverse to exit the control.  This doesn't work by default so manually call SelectNextControl instead.
                    SelectNextControl(m_ReportFields, false, true, true, true);
                    return true;
                }
            }

            return processed;
        }

        /// <summary>
        /// The grid columns are built here rather than in the constructor, and SetTableStyle clears
        /// the descriptor first, so each load starts from the same four columns.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SetTableStyle();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Records are visited in SelectedRecords order, and any whose data is not a
        /// ResultFormulaDataSource or has no Field are skipped. On the first in-use field the loop
        /// stops, so fields added before it stay in the list. Example: selecting A, B (in use) and
        /// C shows one message and leaves only A.
        /// </summary>
        public void AddSelectedReportVariables()
        {
            m_SelectedReportFields.Clear();

            foreach (SelectedRecord selectedRecord in this.m_ReportFields.Table.SelectedRecords)
            {
                ResultFormulaDataSource dataRow = selectedRecord.Record.GetData() as ResultFormulaDataSource;
                if (dataRow != null && dataRow.Field != null)
                {
                    if (m_FilteredReportFields.Count > 0)
                    {
                        if (m_FilteredReportFields.ContainsKey(dataRow.Field.Id))
                        {
                            MessageBox.Show(this, Resources.ReportFieldInUse, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        else if (!m_FilteredReportFields.ContainsKey(dataRow.Field.Id))
                        {
                            m_SelectedReportFields.Add(dataRow.Field);
                        }
                    }
                    else
                    {
                        m_SelectedReportFields.Add(dataRow.Field);
                    }
                }
            }
        }

        /// <summary>
        /// The label and filter are set first, then the container text is restored with the
        /// TextChanged handler detached so that setting it does not load the grid;
        /// PopulateReportColumns then loads it exactly once. If neither the static slot nor
        /// ContextSource has a value, the text box keeps whatever it showed before.
        /// </summary>
        public void Initialize(IEnumerable<ReportColumn> reportFilteredFields)
        {
            m_LabelContainerType.Text = EnumHelper.GetEnumDescription(this.ContainerType);
            ApplyFieldFilter(reportFilteredFields);
            try
            {
                this.m_TextBoxContainerType.TextChanged -= OnContainerTextChanged;
                string container;
                // Picks the value last stored for this container type, shared with every other
                // instance of the control.
                container = this.ContainerType == CustomFieldContext.Sequence ? s_SelectedSequence : s_SelectedInjectionQuery;
                //From Custom variables, when reportVariableInfo returns no chrom group, ContextSource should have value after the first call
                //But the selected query in the other panel should take higher priority and used, thus we must check further.
                if (!string.IsNullOrEmpty(ContextSource) && string.IsNullOrEmpty(container))
                {
                    // Writing ContextSource into the static slot means later instances of the same
                    // type restore it without needing ContextSource again.
                    container = ContextSource;
                    if (this.ContainerType == CustomFieldContext.Sequence)
                    {
                        s_SelectedSequence = container;
                    }
                    else
                    {
                        s_SelectedInjectionQuery = container;
                    }
                    m_TextBoxContainerType.Text = container;
                }
                else if (!string.IsNullOrEmpty(container)) // user can go back and forth from two browsers so value should be preserved for each.
                {
                    m_TextBoxContainerType.Text = container;
                }
            }
            finally
            {
                // Reattached in finally so the box keeps reacting to Browse even if restoring the
                // text throws.
                this.m_TextBoxContainerType.TextChanged += OnContainerTextChanged;
            }
            this.PopulateReportColumns();
        }

        /// <summary>
        /// Rebuilds the in-use set keyed by ReportColumn.Id; null input leaves it empty, which
        /// turns off greying and blocking, and two columns with the same Id make Dictionary.Add
        /// throw.
        /// </summary>
        private void ApplyFieldFilter(IEnumerable<ReportColumn> filteredFields)
        {
            m_FilteredReportFields.Clear();
            if (filteredFields != null)
            {
                foreach (ReportColumn field in filteredFields)
                {
                    m_FilteredReportFields.Add(field.Id, field);
                }
            }
        }

        #endregion

        #region Proteceted methods

        /// <summary>
        /// Cell selection is turned off and list-box selection uses MultiExtended, so whole records
        /// are picked with Ctrl and Shift; AddSelectedReportVariables reads these as
        /// SelectedRecords.
        /// </summary>
        private void SetTableStyle()
        {
            this.m_ReportFields.TableDescriptor.Fields.Clear();
            this.m_ReportFields.TableDescriptor.Columns.Clear();

            //Set the basic properties of the Grid control
            this.m_ReportFields.TableOptions.AllowSelection = GridSelectionFlags.None;
            this.m_ReportFields.TableOptions.ListBoxSelectionMode = SelectionMode.MultiExtended;
            this.m_ReportFields.TableOptions.ListBoxSelectionCurrentCellOptions = GridListBoxSelectionCurrentCellOptions.None;

            this.m_ReportFields.TableDescriptor.AllowEdit = false;
            this.m_ReportFields.TableDescriptor.AllowNew = false;
            this.m_ReportFields.TableDescriptor.AllowRemove = false;
           
            this.m_ReportFields.AutoPopulateRelations = false;
            this.m_ReportFields.ShowNestedPropertiesFields = false;

            //Create all the Descriptor Columns
            this.m_ReportFields.TableDescriptor.ForceEmptyColumns = true;

            // Add the fields to the table descriptor
            this.m_ReportFields.TableDescriptor.Fields.Add("ShortName");
            this.m_ReportFields.TableDescriptor.Fields.Add(Resources.UnitHeaderText);
            this.m_ReportFields.TableDescriptor.Fields.Add(Resources.ComponentHeaderText);
            this.m_ReportFields.TableDescriptor.Fields.Add(Resources.ChannelHeaderText);

            //The following code line creates the columns and initializes its default properties.
            GridColumnDescriptor gridcoldesc;
            gridcoldesc = new GridColumnDescriptor("ShortName", "ShortName", Resources.NameHeaderText);
            // StaticCell keeps every value read-only, in line with AllowEdit being false.
            gridcoldesc.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            this.m_ReportFields.TableDescriptor.Columns.Add(gridcoldesc);

            gridcoldesc = new GridColumnDescriptor(Resources.UnitHeaderText, Resources.UnitHeaderText, Resources.UnitHeaderText);
            gridcoldesc.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            this.m_ReportFields.TableDescriptor.Columns.Add(gridcoldesc);

            gridcoldesc = new GridColumnDescriptor(Resources.ComponentHeaderText, Resources.ComponentHeaderText, Resources.ComponentHeaderText);
            gridcoldesc.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            this.m_ReportFields.TableDescriptor.Columns.Add(gridcoldesc);

            gridcoldesc = new GridColumnDescriptor(Resources.ChannelHeaderText, Resources.ChannelHeaderText, Resources.ChannelHeaderText);
            gridcoldesc.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            this.m_ReportFields.TableDescriptor.Columns.Add(gridcoldesc);

            m_AutoSizer = new GridLastColumnAutosizer(this.m_ReportFields);
        }

        /// <summary>
        /// Only the visible card changes; the grid keeps its rows underneath until ApplyDataSource
        /// switches back.
        /// </summary>
        private void ReportError(string message)
        {
            this.m_LayoutManager.SelectedCard = CustomVariableManagerHelper.ErrorCard;
            this.m_ErrorLabel.Text = message;
        }

        /// <summary>
        /// BeginUpdate and EndUpdate(true) stop the grid repainting on each Add. Switching to the
        /// data card first hides any earlier error once columns load again. m_SelectedChannel must
        /// already be set by GetReportColumns, because each row's channel is evaluated against it.
        /// </summary>
        private void ApplyDataSource(IEnumerable<ReportColumn> reportFields)
        {
            this.m_ReportFields.BeginUpdate();
            try
            {
                this.m_LayoutManager.SelectedCard = CustomVariableManagerHelper.DataCard;
                m_ReportFieldDataSource.Clear();

                foreach (ReportColumn reportField in reportFields)
                {
                    string selectedChannel = reportField.EvaluatedChannel(m_SelectedChannel);
                    reportField.GetHeaderText(selectedChannel);
                    string component = string.Empty;
                    // A null or empty Component becomes an empty string in the row.
                    if (!string.IsNullOrEmpty(reportField.Component))
                        component = reportField.Component;

                    string headerFormula = reportField.EvaluatedHeaderFormula;
                    // The evaluated header wins; when it is empty, the raw HeaderFormula with
                    // double quotes removed is shown, so a formula "Area" displays as Area.
                    var shortName = string.IsNullOrEmpty(headerFormula) ? reportField.HeaderFormula.Replace("\"", string.Empty) : headerFormula;  
                    ResultFormulaDataSource dataSourceField = new ResultFormulaDataSource()
                    {
                        ShortName = shortName,
                        Unit = reportField.Unit,
                        Channel = reportField.EvaluatedChannel(m_SelectedChannel),
                        Component = component,
                        Field = reportField
                    };

                    m_ReportFieldDataSource.Add(dataSourceField);
                }
                // Columns are fitted to the new contents after all rows are added.
                m_ReportFields.TableControl.Model.ColWidths.ResizeToFit(GridRangeInfo.Table(), GridResizeToFitOptions.None);
            }
            finally
            {
                m_ReportFields.EndUpdate(true);
            }
        }

        /// <summary>
        /// Empty text does nothing, so the grid keeps its rows. When the lookup returns nothing the
        /// rows are cleared without calling ApplyDataSource, so an error card set during the lookup
        /// stays visible.
        /// </summary>
        private void PopulateReportColumns()
        {
            if (!string.IsNullOrEmpty(m_TextBoxContainerType.Text))
            {
                Uri sequenceUri = new Uri(m_TextBoxContainerType.Text);
                IEnumerable<ReportColumn> fields = GetReportColumns(sequenceUri);
                if (fields.Any())
                {
                    ApplyDataSource(fields);
                }
                else
                {
                    m_ReportFieldDataSource.Clear();
                }
            }
        }

        /// <summary>
        /// Always returns a list, never null; exceptions from the delegate are reported on the
        /// error card and give an empty list. The channel is updated only when the delegate returns
        /// values; otherwise the previous channel is kept.
        /// </summary>
        private IEnumerable<ReportColumn> GetReportColumns(Uri sequenceUri)
        {
            List<ReportColumn> reportFields = new List<ReportColumn>();
            if (sequenceUri != null)
            {
                try
                {
                    ReportColumnCollection reportColumns = null;
                    ReportCallbackValues reportVariableValues = ReportVariableInfo(sequenceUri);

                    if (reportVariableValues != null)
                    {
                        reportColumns = reportVariableValues.SelectedReportColumns;
                        m_SelectedChannel = reportVariableValues.SelectedChannel;
                    }

                    if (reportColumns != null && reportColumns.Count() > 0)
                    {
                        reportFields.AddRange(reportColumns);
                    }
                }
                catch (Exception ex)
                {
                    ReportError(ex.Message);
                }
            }
            return reportFields;
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs for each cell the grid draws, so it returns early when nothing is filtered. Rows
        /// whose field Id is in use get italic grey text and a tooltip on every cell. The info
        /// image is added only to record field cells, plain and alternate, with a 20-pixel left
        /// margin so the text starts to the right of the image.
        /// </summary>
        private void OnCustomFieldsQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            if (m_FilteredReportFields.Count > 0)
            {
                Record parentRecord = e.TableCellIdentity.DisplayElement.GetRecord();
                if (parentRecord != null)
                {
                    ResultFormulaDataSource dateRow = parentRecord.GetData() as ResultFormulaDataSource;

                    if (dateRow != null && dateRow.Field != null && m_FilteredReportFields.ContainsKey(dateRow.Field.Id))
                    {
                        e.Style.Font.Italic = true;
                        e.Style.TextColor = Color.LightGray;
                        e.Style.CellTipText = Resources.FieldInUse;

                        if (e.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell
                            || e.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell)
                        {
                            //Display "Info Image"
                            e.Style.BackgroundImage = Resources.Info_16x16;

                            //Indent the image.
                            e.Style.BorderMargins = new GridMarginsInfo(20, 0, 0, 0);
                        }
                    }
                }
            }
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (ObjectPickerDialog dialog = new ObjectPickerDialog())
            {
                // ContainerType is formatted by its enum name into both the title and the pick
                // button.
                string title = string.Format(Resources.ObjectPickerTitle, ContainerType);
                dialog.Title = title;
                dialog.PickButtonText = title;
                ItemTypeId typeId = ItemTypeId.Sequence;
                if (ContainerType == CustomFieldContext.Result)
                {
                    typeId = ItemTypeId.InjectionQueries;
                }
                dialog.AddFilter(typeId);
                dialog.DefaultView = ObjectPickerView.List;
                dialog.StartPosition = FormStartPosition.CenterParent;

                // Only the first picked URL is used. Setting Text fires OnContainerTextChanged,
                // which stores it and reloads the grid; Cancel leaves everything unchanged.
                if (dialog.ShowDialog(this) == DialogResult.OK && dialog.SelectedUrls.Count > 0)
                {
                    m_TextBoxContainerType.Text = dialog.SelectedUrls[0].ToString();
                }
            }
        }

        /// <summary>
        /// Saving the text in the static slot lets another browser of the same type, or a later
        /// instance, reopen on the same container.
        /// </summary>
        private void OnContainerTextChanged(object sender, EventArgs e)
        {
            if (this.ContainerType == CustomFieldContext.Sequence)
            {
                s_SelectedSequence = m_TextBoxContainerType.Text;
            }
            else
            {
                s_SelectedInjectionQuery = m_TextBoxContainerType.Text;
            }

            this.PopulateReportColumns();
        }

        private void OnMouseHoverTextBox(object sender, EventArgs e)
        {
            // Shows the full URI on hover, since the read-only box can be too narrow for it.
            this.m_ToolTip.SetToolTip(m_TextBoxContainerType, m_TextBoxContainerType.Text);
        }
        #endregion

        #region Member variables

        /// <summary>
        /// Bound to the grid in the constructor; each row wraps one ReportColumn.
        /// </summary>
        private readonly BindingList<ResultFormulaDataSource> m_ReportFieldDataSource = new BindingList<ResultFormulaDataSource>();

        /// <summary>
        /// Keyed by ReportColumn.Id; non-empty means in-use rows are greyed and cannot be picked.
        /// </summary>
        private readonly Dictionary<string, ReportColumn> m_FilteredReportFields = new Dictionary<string, ReportColumn>();
        private readonly IList<ReportColumn> m_SelectedReportFields = new List<ReportColumn>();
        private GridLastColumnAutosizer m_AutoSizer;

        /// <summary>
        /// Last channel returned by ReportVariableInfo, passed to EvaluatedChannel for every row.
        /// </summary>
        private string m_SelectedChannel = string.Empty;
        /// <summary>
        /// Static, so shared by all instances in the process: one slot for Sequence and one for
        /// every other container type.
        /// </summary>
        private static string s_SelectedSequence;
        private static string s_SelectedInjectionQuery;
        #endregion
    }

    /// <summary>
    /// One grid row. Field is not shown as a column; it carries the ReportColumn back to
    /// AddSelectedReportVariables and the cell style handler.
    /// </summary>
    internal class ResultFormulaDataSource
    {
        public string ShortName { get; set; }
        public string Unit { get; set; }
        public string Channel { get; set; }
        public string Component { get; set; }
        public ReportColumn Field { get; set; }
    }
}
