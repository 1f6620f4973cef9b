/*
 * Runs a modal dialog in which the user reorders, adds and deletes grid columns, sets how many
 * columns stay frozen, and edits one column's properties, all on a clone of the column settings
 * passed in. The caller reads the outcome back through the public properties, chiefly
 * EditedObject, AddedCustomFields, RemovedCustomFields, EditedCustomFields and
 * EditedFormulaEditors. Each constructor assigns its context fields, then calls Initialize, which
 * builds the controls, clones the settings and hooks events, and finally shows the properties
 * pane. A static CustomVariableManagerHelper.StateChanged event enables or disables most controls
 * together; the form subscribes to it in Initialize and unsubscribes in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Torrerix;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.CustomVariableManager;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Help;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// Represents the form used to manage columns.
    /// </summary>
    public class ColumnManagerForm : Office2007Form
    {
        #region Fields
        /// <summary>
        /// Working clone of the settings the caller passed in; every edit made in the dialog lands
        /// here, and the caller reads it back through EditedObject.
        /// </summary>
        private IColumnsManagementInfo m_ColumnsManagementInfo;
        /// <summary>
        /// Original names of custom columns that existed before the dialog opened and were deleted
        /// in it; each name is recorded at most once.
        /// </summary>
        private readonly IList<string> m_RemovedCustomFields = new List<string>();
        /// <summary>
        /// Clones of custom fields added in this session; deleting such a column takes its field
        /// back out of this list instead of recording a removal.
        /// </summary>
        private readonly IList<ICustomField> m_AddedCustomFields = new List<ICustomField>();

        private readonly CustomFieldContext m_CustomFieldContext;
        /// <summary>
        /// Form width while the properties pane is shown; HideColumnProperties swaps it for the
        /// narrower width below.
        /// </summary>
        private static readonly int s_ShownPropertiesWidth = 940;
        private static readonly int s_HiddenPropertiesWidth = 420;
        private IDataSource m_DataSource;

        private readonly ICustomFieldCollection m_LocalCustomFields;
        private readonly CustomFieldContext m_ContainerType;
        private IFieldCollection m_EditedCustomFields;
        private readonly ReportColumnInfo m_ResultVariableInfo;
        private readonly IInjectionQueryDataItem m_Query;
        private ReportColumnContext m_ReportContext;
        /// <summary>
        /// Passed to the properties control to allow or block type changes; Initialize overwrites
        /// it from the user's privilege, and DisableDataModifications clears it afterwards.
        /// </summary>
        private bool m_AllowTypeModifications = true;
        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the<see cref="ColumnManagerForm"/> class.
        /// </summary>
        /// <param name="colManagementInfo">The any columns management info.</param>
        /// <param name="customFieldContext">The custom field context.</param>
        /// <param name="dataSource">The data source.</param>
        /// <param name="localCustomFields">The local custom fields.</param>
        /// <param name="containerType">Type of the container.</param>
        /// <param name="selectedColumnName">Name of the selected column; null or empty if no column is selected.</param>
        /// <param name="query">The query that provides the query context for the column manager.</param>
        public ColumnManagerForm(IColumnsManagementInfo colManagementInfo, CustomFieldContext customFieldContext,
                                IDataSource dataSource, ICustomFieldCollection localCustomFields, CustomFieldContext containerType,
                               string selectedColumnName, IInjectionQueryDataItem query)
            : this(colManagementInfo, customFieldContext, dataSource, localCustomFields, containerType, selectedColumnName, null, query)
        { }

        /// <summary>
        /// Initializes a new instance of the<see cref="ColumnManagerForm"/> class.
        /// </summary>
        /// <param name="colManagementInfo">The any columns management info.</param>
        /// <param name="query">The query that provides the query context for the column manager.</param>
        public ColumnManagerForm(IColumnsManagementInfo colManagementInfo, IInjectionQueryDataItem query)
        {
            // This overload sets no result info and no local custom fields, so Initialize disables
            // both add buttons and no report context is built.
            m_Query = query;
            Initialize(colManagementInfo, string.Empty);
            ShowColumnProperties();
        }

        /// <summary>
        /// Initializes a new instance of the<see cref="ColumnManagerForm"/> class.
        /// </summary>
        /// <param name="colManagementInfo">The any columns management info.</param>
        /// <param name="customFieldContext">The custom field context.</param>
        /// <param name="dataSource">The data source.</param>
        /// <param name="localCustomFields">The local custom fields.</param>
        /// <param name="containerType">Type of the container.</param>
        /// <param name="selectedColumnName">Name of the selected column; null or empty if no column is selected.</param>
        /// <param name="columnInfo">The report variable info; if used.</param>
        /// <param name="query">The query that provides the query context for the column manager.</param>
        /// <param name="target">The data item containing the custom fields.</param>
        /// <param name="sequenceRunning">True if a sequence is running, false otherwise</param>
        public ColumnManagerForm(IColumnsManagementInfo colManagementInfo, CustomFieldContext customFieldContext,
                                IDataSource dataSource, ICustomFieldCollection localCustomFields, CustomFieldContext containerType,
                                 string selectedColumnName, ReportColumnInfo columnInfo, IInjectionQueryDataItem query,
                                 IDataItem target = null, bool sequenceRunning = false)
        {
            // These fields must be set before Initialize, which reads m_ResultVariableInfo,
            // m_LocalCustomFields and SequenceRunning to decide which add buttons start enabled.
            m_CustomFieldContext = customFieldContext;
            m_DataSource = dataSource;
            m_LocalCustomFields = localCustomFields;
            m_ContainerType = containerType;
            m_ResultVariableInfo = columnInfo;
            SequenceRunning = sequenceRunning;

            m_Query = query;
            Initialize(colManagementInfo, selectedColumnName, target);
            // Called after Initialize because it needs the properties control that
            // InitializeComponent creates.
            InitializeResultVariableContext();
            ShowColumnProperties();
        }

        /// <summary>
        /// Initializes a new instance of the<see cref="ColumnManagerForm"/> class.
        /// </summary>
        /// <param name="colManagementInfo">The any columns management info.</param>
        /// <param name="containerType">Type of the container.</param>
        /// <param name="columnInfo">The column info.</param>
        /// <param name="query">The query that provides the query context for the column manager.</param>
        public ColumnManagerForm(IColumnsManagementInfo colManagementInfo, CustomFieldContext containerType, ReportColumnInfo columnInfo, IInjectionQueryDataItem query)
        {
            m_ContainerType = containerType;
            m_ResultVariableInfo = columnInfo;
            m_Query = query;
            string selectedColumnName = string.Empty;
            // With no column info there is nothing to preselect, so the empty name is passed on.
            if (columnInfo != null)
            {
                selectedColumnName = columnInfo.SelectedColumnName;
            }
            Initialize(colManagementInfo, selectedColumnName);
            InitializeResultVariableContext();
            ShowColumnProperties();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether a sequence is running
        /// </summary>
        public bool SequenceRunning { get; set; }

        /// <summary>
        /// Gets the edited formula editors.
        /// </summary>
        /// <value>The edited formula editors.</value>
        public IList<EditedFormulaEditor> EditedFormulaEditors
        {
            // Forwarded from the properties control, so it reflects whatever formula editors that
            // control has tracked.
            get { return m_ColumnPropertiesControl.EditedFormulaEditors; }
        }

        /// <summary>
        /// Gets the edited object.
        /// </summary>
        public IColumnsManagementInfo EditedObject
        {
            get { return m_ColumnsManagementInfo; }
        }

        /// <summary>
        /// Gets the removed custom fields.
        /// </summary>
        /// <value>The removed custom fields.</value>
        public IList<string> RemovedCustomFields
        {
            get { return m_RemovedCustomFields; }
        }

        /// <summary>
        /// Gets the added custom fields.
        /// </summary>
        /// <value>The added custom fields.</value>
        public IList<ICustomField> AddedCustomFields
        {
            get { return m_AddedCustomFields; }
        }

        /// <summary>
        /// Gets or sets the custom formula source.
        /// </summary>
        /// <value>The custom formula source.</value>
        public ICustomFormulaSource CustomFormulaSource
        {
            get
            {
                // Null whenever no report context was built, which happens when no result column
                // info was supplied.
                return m_ReportContext == null ? null : m_ReportContext.CustomFormulaSource;
            }
            set
            {
                // Setting is a no-op without a report context; otherwise the value lands on the
                // same context object the properties control holds, and CreateReportColumnWizard
                // passes it on to the wizard.
                if (m_ReportContext != null)
                {
                    m_ReportContext.CustomFormulaSource = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the custom formula sources.
        /// </summary>
        /// <value>The custom formula sources.</value>
        public IEnumerable<ICustomFormulaSource> CustomFormulaSources
        {
            get
            {
                return m_ReportContext == null ? null : m_ReportContext.CustomFormulaSources;
            }
            set
            {
                if (m_ReportContext != null)
                {
                    m_ReportContext.CustomFormulaSources = value;
                }
            }
        }

        /// <summary>
        /// Gets the edited custom fields.
        /// </summary>
        /// <value>The edited custom fields.</value>
        public IFieldCollection EditedCustomFields
        {
            get
            {
                // A new collection is built on every read, so callers get a fresh snapshot of
                // clones rather than live field objects.
                m_EditedCustomFields = new FieldCollection();
                if (m_ColumnsManagementInfo != null)
                {
                    IList<IColumnVisibilityManagement> columnInfos = m_ColumnsManagementInfo.ColumnVisibilityManagement;
                    if (columnInfos != null)
                    {
                        // Only custom columns whose type was changed and that carry a field are
                        // reported; each entry is cast to ColumnInfo, so every custom entry in the
                        // list must be a ColumnInfo.
                        var customFields = columnInfos.Where(item => item.IsCustom);
                        if (customFields != null)
                        {
                            foreach (ColumnInfo columnInfo in customFields)
                            {
                                if (columnInfo.Field != null && columnInfo.ColumnChangeType == ColumnChangeType.TypeChanged)
                                {
                                    m_EditedCustomFields.Add(((ICloneable)columnInfo.Field).Clone() as IField);
                                }
                            }
                        }
                    }
                }
                return m_EditedCustomFields;
            }
        }

        /// <summary>Gets the data source.</summary>
        public IDataSource DataSource
        {
            get { return m_DataSource; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Disables the variable controls.
        /// </summary>
        public void DisableVariableControls()
        {
            // Covers the three buttons that change which columns exist; reordering, freezing and
            // the properties pane stay usable.
            m_ButtonAddCustomVariable.Enabled = false;
            m_ButtonDeleteVariable.Enabled = false;
            m_ButtonAddResultVariable.Enabled = false;
        }

        /// <summary>
        /// Disables the data modifications.
        /// </summary>
        public void DisableDataModifications()
        {
            DisableVariableControls();
            // Clearing this after construction takes effect the next time the properties control
            // is initialized, since it is passed in on every call to its Initialize.
            m_AllowTypeModifications = false;
        }
        #endregion
        #region Helper methods
        /// <summary>
        /// Processes keyboard commands directed to the Form.
        /// </summary>
        /// <param name="msg">The windows message.</param>
        /// <param name="keyData">The keys.</param>
        /// <returns>
        /// <b>True</b> if the keys are processed, otherwise <b>false</b>
        /// </returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Delete:
                    // Delete is taken over only when deleting is allowed and some child of the
                    // column list is active, so a Delete key pressed while editing elsewhere goes
                    // on to normal processing.
                    if (m_ButtonDeleteVariable.Enabled && m_ColumnsVisibilityControl.ActiveControl != null)
                    {
                        OnDeleteVariables(this, EventArgs.Empty);
                        return true;
                    }
                    break;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void InitializeResultVariableContext()
        {
            if (m_ResultVariableInfo != null)
            {
                if (m_ColumnPropertiesControl != null)
                {
                    // The context built here is kept in m_ReportContext so CustomFormulaSource and
                    // CustomFormulaSources can later read and write it.
                    m_ReportContext = new ReportColumnContext(m_Query)
                    {
                        Injection = m_ResultVariableInfo.Injection,
                        ChannelName = m_ResultVariableInfo.SelectedChannel
                    };
                    m_ColumnPropertiesControl.ReportVariableContext = m_ReportContext;
                    m_ColumnPropertiesControl.ResultColumnInfo = m_ResultVariableInfo;
                }
            }
        }

        private void InitializeCustomVariableContext()
        {
            if (m_ColumnPropertiesControl != null)
            {
                // Rebuilt on each call because m_AddedCustomFields grows and shrinks during the
                // session; it joins the caller's local fields with those added so far.
                ICustomFieldCollection customFields = new CustomFieldCollection();
                if (m_LocalCustomFields != null)
                {
                    foreach (IField field in m_LocalCustomFields)
                    {
                        customFields.Add(field);
                    }
                }
                foreach (IField field in m_AddedCustomFields)
                {
                    customFields.Add(field);
                }

                CustomVariablesContext customVariableContext =
                            new CustomVariablesContext
                            {
                                FilteredFields = customFields,
                                DataSource = m_DataSource,

                            };
                m_ColumnPropertiesControl.CustomVariableContext = customVariableContext;
            }
        }

        private void Initialize(IColumnsManagementInfo colManagementInfo, string selectedColumnName, IDataItem target = null) 
        {
            // Must come first: every control used below is created by InitializeComponent.
            InitializeComponent();
            m_ColumnPropertiesControl.ContainerItem = target;
            if (m_ResultVariableInfo == null)
            {
                m_ButtonAddResultVariable.Enabled = false;
            }
            // Adding custom columns needs a local collection to add into and is blocked while a
            // sequence runs.
            if ((m_LocalCustomFields == null) || (SequenceRunning))
            {
                m_ButtonAddCustomVariable.Enabled = false;
            }
            // Overwrites the default of true, so any earlier setting of this flag does not
            // survive.
            m_AllowTypeModifications = LogonData.HasPrivilege("ModifyDataVaultCustomVariables");
            m_GlobalStatisticsCheckBox.Checked = colManagementInfo.GlobalStatistics;
            // Editing a clone keeps the caller's object untouched if the dialog is cancelled; if
            // the argument is not ICloneable, the as cast yields null and Clone throws a
            // NullReferenceException.
            m_ColumnsManagementInfo = (colManagementInfo as ICloneable).Clone() as IColumnsManagementInfo;
            m_ColumnsVisibilityControl.SetColumnsVisibilityManagement(m_ColumnsManagementInfo.ColumnVisibilityManagement,
            selectedColumnName);
            // Handlers are hooked after the list is filled, so populating it above does not run
            // them.
            m_ColumnsVisibilityControl.SelectionChanged += OnColumnsVisibilityControlSelectionChanged;
            m_ColumnsVisibilityControl.VisibleCountChanged += OnColumnsVisibilityControlVisibleCountChanged;
            // Maximum is set before Value so the value assigned below never exceeds it; any
            // ValueChanged raised writes into m_ColumnsManagementInfo, which is why the clone is
            // assigned earlier.
            m_NumericUpDownFrozenColumns.Maximum = m_ColumnsVisibilityControl.VisibleColumnCount;
            // Clamps a stored count that exceeds the visible columns, e.g. 5 frozen with 3 visible
            // gives 3.
            if (colManagementInfo.FrozenColumns <= m_NumericUpDownFrozenColumns.Maximum)
            {
                m_NumericUpDownFrozenColumns.Value = colManagementInfo.FrozenColumns;
            }
            else
            {
                m_NumericUpDownFrozenColumns.Value = m_NumericUpDownFrozenColumns.Maximum;
            }
            // Paired with the unsubscribe in Dispose and with the temporary unsubscribe in
            // OnAddCustomVariables.
            CustomVariableManagerHelper.StateChanged += OnStateChanged;
        }
        private void ShowColumnProperties()
        {
            IList<IColumnVisibilityManagement> columnInfos = m_ColumnsVisibilityControl.SelectedColumnInfos;
            // Only the first selected column is loaded; with nothing selected the pane is shown
            // with whatever it held before.
            if (columnInfos.Count > 0)
            {
                InitializeCustomVariableContext();
                m_ColumnPropertiesControl.Initialize(columnInfos[0], m_AllowTypeModifications);
                m_ColumnPropertiesControl.Enabled = true;
            }
            // Size grows before MinimumSize rises; HideColumnProperties reverses the order because
            // WinForms clamps Size to MinimumSize, so shrinking needs the minimum lowered first.
            Size = new Size(s_ShownPropertiesWidth, Height);
            MinimumSize = new Size(s_ShownPropertiesWidth, MinimumSize.Height);
            m_ColumnPropertiesControl.Visible = true;
            m_ButtonShowProperties.Text = Resources.HideProperties;
            m_ButtonShowProperties.Image = Resources.HeaderButtonMinimize_16x16;
        }

        private void HideColumnProperties()
        {
            m_ColumnPropertiesControl.Visible = false;
            // Lowering MinimumSize before Size lets the form actually shrink to the narrower
            // width.
            MinimumSize = new Size(s_HiddenPropertiesWidth, MinimumSize.Height);
            Size = new Size(s_HiddenPropertiesWidth, Height);
            m_ButtonShowProperties.Text = Resources.ShowProperties;
            m_ButtonShowProperties.Image = Resources.HeaderButtonExpand_16x16;
        }
        private void UpdateNumericUpDownFrozenColumns()
        {
            var visibleCount = m_ColumnsVisibilityControl.VisibleColumnCount;
            // Value is lowered before Maximum so it never lies above the maximum, e.g. value 4
            // with 2 visible columns becomes 2 and then the maximum becomes 2.
            if (m_NumericUpDownFrozenColumns.Value > visibleCount)
            {
                m_NumericUpDownFrozenColumns.Value = visibleCount;
            }
            m_NumericUpDownFrozenColumns.Maximum = visibleCount;
        }

        private void UpdateDeleteButton()
        {
            // Starts disabled and is switched on only by the first selected column that can be
            // deleted; with no selection it stays off.
            m_ButtonDeleteVariable.Enabled = false;
            IList<IColumnVisibilityManagement> colInfos = m_ColumnsVisibilityControl.SelectedColumnInfos;
            if (colInfos == null)
            {
                return;
            }

            foreach (var columnInfo in colInfos)
            {
                // A custom column follows the add-custom button's state; while a sequence runs it
                // falls through to the report-column test instead.
                if (columnInfo.IsCustom)
                {
                    if (!SequenceRunning)
                    {
                        m_ButtonDeleteVariable.Enabled = m_ButtonAddCustomVariable.Enabled;
                        break;
                    }
                }
                // Report columns are recognized by header text and follow the add-result button,
                // so deleting is allowed exactly when adding of that kind is.
                if (ColumnPropertiesControl.IsReportColumn(columnInfo.HeaderText))
                {
                    m_ButtonDeleteVariable.Enabled = m_ButtonAddResultVariable.Enabled;
                    break;
                }
            }
        }
        #endregion
        #region Eventhandlers
        private void OnButtonMoveUp(object sender, EventArgs e)
        {
            m_ColumnsVisibilityControl.MoveUp();
            // Moving can change which columns count as visible, so the frozen-column range is
            // refreshed.
            UpdateNumericUpDownFrozenColumns();
        }

        private void OnButtonMoveDown(object sender, EventArgs e)
        {
            m_ColumnsVisibilityControl.MoveDown();
            UpdateNumericUpDownFrozenColumns();
        }

        private void OnAddResultVariable(object sender, EventArgs e)
        {
            // Only reachable when m_ResultVariableInfo is set, since the add-result button is
            // disabled otherwise; the wizard is disposed when the block ends.
            using (ReportColumnWizard reportColumnWizard = CreateReportColumnWizard())
            {
                if (reportColumnWizard.ShowDialog() == DialogResult.OK)
                {
                    ColumnInfo columnInfo = null;
                    foreach (var reportColumn in reportColumnWizard.SelectedReportFields)
                    {
                        // Each chosen field is recorded as added on the result info and gets a
                        // visible column, 100 wide, whose header is evaluated for the selected
                        // channel.
                        m_ResultVariableInfo.AddedColumns.Add(reportColumn);
                        columnInfo =
                            new ColumnInfo(reportColumn.GetHeaderText(reportColumn.EvaluatedChannel(m_ResultVariableInfo.SelectedChannel)), reportColumn.Id, string.Empty, true, 100,
                                false, "TypedCell",
                                GridFontInfo.Default,
                                GridHorizontalAlignment.General, false);
                        m_ColumnsManagementInfo.ColumnVisibilityManagement.Add(columnInfo);
                    }
                    // The list is reloaded once, selecting the last added column; if the wizard
                    // returned no fields nothing is refreshed.
                    if (columnInfo != null)
                    {
                        m_ColumnsVisibilityControl.SetColumnsVisibilityManagement(m_ColumnsManagementInfo.ColumnVisibilityManagement,
                            columnInfo.OriginalName);
                    }
                }
            }
        }

        private void OnAddCustomVariables(object sender, EventArgs e)
        {
            try
            {
                // The form stops listening while its own wizard runs, so state events raised
                // meanwhile do not toggle this form's controls; the finally block subscribes it
                // again on every exit, early return included.
                CustomVariableManagerHelper.StateChanged -= OnStateChanged;
                if (m_LocalCustomFields == null)
                {
                    return;
                }
                using (CustomVariablesWizard wizard = CreateCustomVariablesWizard(m_CustomFieldContext, m_ContainerType))
                {
                    if (wizard.ShowDialog() == DialogResult.OK)
                    {
                        ColumnInfo columnInfo = null;
                        foreach (ICustomField field in wizard.SelectedCustomFields)
                        {
                            // Fields are cloned so the wizard's instances are not shared with the
                            // columns created here.
                            var addedField = ((ICloneable)field).Clone() as ICustomField;
                            m_AddedCustomFields.Add(addedField);
                            // The header is the custom-column prefix followed by the field's short
                            // name, and the column binds to the field's binding value.
                            string header = ColumnVisibilityManagement.CustomColumnPrefix + addedField.ShortName;
                            columnInfo = new ColumnInfo(addedField, header, true, 100, "TypedCell",
                                GridFontInfo.Default,
                                GridHorizontalAlignment.General, false, "_BindingValue");
                            m_ColumnsManagementInfo.ColumnVisibilityManagement.Add(columnInfo);
                        }
                        // A data source is adopted from the wizard only when the form had none, so
                        // a source supplied by the caller is kept.
                        if (m_DataSource == null && wizard.Context != null)
                        {
                            m_DataSource = wizard.Context.DataSource;
                        }
                        if (columnInfo != null)
                        {
                            m_ColumnsVisibilityControl.SetColumnsVisibilityManagement(m_ColumnsManagementInfo.ColumnVisibilityManagement,
                                              columnInfo.OriginalName);
                        }
                    }
                    else
                    {
                        // On cancel a re-enable state is raised; this form is not subscribed at
                        // that moment, so its own handler does not run.
                        CustomVariableManagerHelper.RaiseStateChangedEvent(this, true);
                    }

                }
            }
            finally
            {
                CustomVariableManagerHelper.StateChanged += OnStateChanged;
            }
        }

        private void OnDeleteVariables(object sender, EventArgs e)
        {
            var somethingDeleted = false;
            foreach (var colInfo in m_ColumnsVisibilityControl.SelectedColumnInfos)
            {
                if (colInfo.IsCustom)
                {
                    m_ColumnsManagementInfo.ColumnVisibilityManagement.Remove(colInfo);
                    // Custom columns match their added field by mapping name, report columns below
                    // match by Id; a column added and deleted in one session leaves no trace in
                    // either list.
                    var addedField = m_AddedCustomFields.FirstOrDefault(c => c.MappingName == colInfo.OriginalName);
                    if (addedField != null)
                    {
                        if (m_AddedCustomFields.Contains(addedField))
                        {
                            m_AddedCustomFields.Remove(addedField);
                        }
                    }
                    else
                    {
                        // A column that existed before the dialog opened is recorded once by
                        // original name, so deleting it twice does not repeat the entry.
                        if (!m_RemovedCustomFields.Contains(colInfo.OriginalName))
                        {
                            m_RemovedCustomFields.Add(colInfo.OriginalName);
                        }
                    }
                    somethingDeleted = true;
                }
                else if (ColumnPropertiesControl.IsReportColumn(colInfo.HeaderText))
                {
                    m_ColumnsManagementInfo.ColumnVisibilityManagement.Remove(colInfo);
                    var addedField = m_ResultVariableInfo.AddedColumns.FirstOrDefault(c => c.Id == colInfo.OriginalName);
                    if (addedField != null)
                    {
                        if (m_ResultVariableInfo.AddedColumns.Contains(addedField))
                        {
                            m_ResultVariableInfo.AddedColumns.Remove(addedField);
                        }

                    }
                    else
                    {
                        if (!m_ResultVariableInfo.RemovedColumns.Contains(colInfo.OriginalName))
                        {
                            m_ResultVariableInfo.RemovedColumns.Add(colInfo.OriginalName);
                        }

                    }
                    somethingDeleted = true;
                }
            }
            // The list is reloaded only when something was removed; the frozen range is refreshed
            // either way.
            if (somethingDeleted)
            {
                m_ColumnsVisibilityControl.SetColumnsVisibilityManagement(m_ColumnsManagementInfo.ColumnVisibilityManagement);
            }
            UpdateNumericUpDownFrozenColumns();
        }

        private void OnColumnsVisibilityControlSelectionChanged(object sender, EventArgs e)
        {
            UpdateDeleteButton();
            IList<IColumnVisibilityManagement> columnInfos = m_ColumnsVisibilityControl.SelectedColumnInfos;
            // The pane is loaded only when it is visible and exactly one column is selected; any
            // other selection disables it.
            if (m_ColumnPropertiesControl.Visible && columnInfos != null && columnInfos.Count == 1)
            {
                InitializeCustomVariableContext();
                m_ColumnPropertiesControl.Initialize(columnInfos[0], m_AllowTypeModifications);
                // Custom columns are read-only while a sequence runs; all other columns stay
                // editable.
                m_ColumnPropertiesControl.Enabled = !columnInfos[0].IsCustom || !SequenceRunning;
            }
            else
            {
                m_ColumnPropertiesControl.Enabled = false;
            }
            // Move buttons follow the list's own checks for the current selection.
            m_ButtonMoveUp.Enabled = m_ColumnsVisibilityControl.CanMoveUp();
            m_ButtonMoveDown.Enabled = m_ColumnsVisibilityControl.CanMoveDown();
        }

        private void OnColumnsVisibilityControlVisibleCountChanged(object sender, EventArgs e)
        {
            UpdateNumericUpDownFrozenColumns();
        }

        private void OnButtonShowProperties(object sender, EventArgs e)
        {
            if (m_ColumnPropertiesControl.Visible)
            {
                HideColumnProperties();
            }
            else
            {
                ShowColumnProperties();
            }
        }

        private void OnNumericUpDownValueChanged(object sender, EventArgs e)
        {
            // Only the frozen-columns control is acted on, and its value is copied straight into
            // the working clone.
            if (sender == m_NumericUpDownFrozenColumns)
            {
                m_ColumnsManagementInfo.FrozenColumns = (int)m_NumericUpDownFrozenColumns.Value;
            }
        }

        private void OnHelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Show the column manager form help if help button is clicked.
            e.Cancel = true;
            m_SimpleHelpManagerProvider.Manager.DisplayTopicId(this, HelpTopicId.ColumnManager);
        }

        private void OnButtonOk(object sender, System.EventArgs e)
        {
            // The OK button's DialogResult closes the form after this handler; the checkbox is
            // copied into the clone only here, so cancelling discards its change.
            m_ColumnsManagementInfo.GlobalStatistics = m_GlobalStatisticsCheckBox.Checked;
            if (m_DataSource != null)
            {
                // Property edits are saved only when a data source exists, either passed in or
                // taken from the custom variables wizard.
                m_ColumnPropertiesControl.Save(m_DataSource);
            }
            Cursor.Current = Cursors.WaitCursor;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a cancel asks for confirmation; answering No keeps the dialog open by
            // cancelling the close.
            if (DialogResult == DialogResult.Cancel)
            {
                // Check if there are any changes
                var sum = EditedCustomFields.Count() + EditedFormulaEditors.Count() +
                    AddedCustomFields.Count() + RemovedCustomFields.Count();
                if (sum > 1)
                {
                    if (MessageBox.Show(Resources.ConfirmationDialogText, Resources.ConfirmationDialogTitle,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)
                        == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }
        private void OnStateChanged(object sender, DataEventArgs<bool> e)
        {
            // A true state re-enables controls under the same conditions Initialize applies, so
            // add buttons stay off when their context is missing or a sequence is running.
            if (e != null)
            {
                m_ButtonOk.Enabled = e.Data;
                m_ColumnsVisibilityControl.Enabled = e.Data;
                m_ButtonMoveDown.Enabled = e.Data;
                m_ButtonMoveUp.Enabled = e.Data;
                m_ButtonAddCustomVariable.Enabled = e.Data && m_LocalCustomFields != null && !SequenceRunning;
                m_ButtonShowProperties.Enabled = e.Data;
                m_ButtonAddResultVariable.Enabled = e.Data && m_ResultVariableInfo != null;
                // On disable the delete button is simply turned off; on enable its state is
                // recomputed from the current selection.
                if (!e.Data)
                {
                    m_ButtonDeleteVariable.Enabled = e.Data;
                }
                else
                {
                    UpdateDeleteButton();
                }
                m_GlobalStatisticsCheckBox.Enabled = e.Data;
                m_NumericUpDownFrozenColumns.Enabled = e.Data;
                m_ColumnPropertiesControl.UpdateControl(e.Data);
            }
        }

        /// <summary>
        /// Repeats the constructors' call so the pane and width are set again once the form has
        /// loaded.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            ShowColumnProperties();
        }
        #endregion
        #region Helper Methods
        private CustomVariablesWizard CreateCustomVariablesWizard(CustomFieldContext customFieldContext, CustomFieldContext containerType)
        {
            // The wizard receives the local fields plus those added this session as its filtered
            // fields, so it works with the same set InitializeCustomVariableContext builds.
            ICustomFieldCollection customFields = new CustomFieldCollection();
            if (m_LocalCustomFields != null)
            {
                foreach (IField field in m_LocalCustomFields)
                {
                    customFields.Add(field);
                }
            }
            foreach (IField field in m_AddedCustomFields)
            {
                customFields.Add(field);
            }

            CustomVariablesContext customVariableContext =
                        new CustomVariablesContext
                        {
                            DataSource = m_DataSource,
                            CustomFieldType = customFieldContext,
                            ContainerType = containerType,
                            FilteredFields = customFields
                        };
            var wiz = new CustomVariablesWizard(customVariableContext);
            return wiz;
        }

        private ReportColumnWizard CreateReportColumnWizard()
        {
            // A fresh context is built for each wizard, carrying the current formula sources,
            // which are null when no report context exists.
            ReportColumnContext context = new ReportColumnContext(m_Query)
            {
                Injection = m_ResultVariableInfo.Injection,
                ChannelName = m_ResultVariableInfo.SelectedChannel,
                CustomFormulaSource = CustomFormulaSource,
                CustomFormulaSources = CustomFormulaSources
            };
            ISequence sequence = null;
            // Without an injection the wizard is created with a null sequence.
            if (m_ResultVariableInfo.Injection != null)
            {
                sequence = m_ResultVariableInfo.Injection.Sequence;
            }
            ReportColumnWizard result = new ReportColumnWizard(sequence)
            {
                Context = context,
                DataSource = m_DataSource,
                FilteredFields = m_ResultVariableInfo.Columns,
                ContainerType = m_ContainerType,
                ContextSource = m_ResultVariableInfo.ContextSource,
                ReportVariableInfo = m_ResultVariableInfo.ResultCallbackValues,
            };
            return result;
        }
        #endregion
        #region Designer code
        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private ColumnsVisibilityControl m_ColumnsVisibilityControl;
        private Mivotor.Common.Controls.SeparatorLine separatorLine1;
        private System.Windows.Forms.Button m_ButtonMoveDown;
        private System.Windows.Forms.Button m_ButtonMoveUp;
        private System.Windows.Forms.Button m_ButtonAddCustomVariable;
        private Mivotor.Common.Controls.SeparatorLine separatorLine3;
        private System.Windows.Forms.Button m_ButtonShowProperties;
        private Mivotor.Common.Controls.SeparatorLine separatorLine2;
        private System.Windows.Forms.Button m_ButtonAddResultVariable;
        private System.Windows.Forms.Button m_ButtonDeleteVariable;
        private System.Windows.Forms.Label labelForzenColumns;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_NumericUpDownFrozenColumns;
        private Syncfusion.Windows.Forms.Tools.CardLayout cardLayout;
        private System.Windows.Forms.Button m_ButtonCancel;
        private System.Windows.Forms.Button m_ButtonOk;
        private ColumnPropertiesControl m_ColumnPropertiesControl;
        private Mivotor.Torrerix.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private System.Windows.Forms.CheckBox m_GlobalStatisticsCheckBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // CustomVariableManagerHelper.StateChanged is static, so the form unsubscribes here to
            // stop its handler running after disposal and to drop the event's reference to it.
            if (disposing)
            {
                CustomVariableManagerHelper.StateChanged -= OnStateChanged;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and hooks the button, value-change, help, closing and
        /// load handlers; the OK and Cancel buttons carry DialogResult values, so clicking either
        /// closes the modal form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnManagerForm));
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_GlobalStatisticsCheckBox = new System.Windows.Forms.CheckBox();
            this.m_ColumnPropertiesControl = new Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.ColumnPropertiesControl();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_ButtonOk = new System.Windows.Forms.Button();
            this.m_ColumnsVisibilityControl = new Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.ColumnsVisibilityControl();
            this.labelForzenColumns = new System.Windows.Forms.Label();
            this.m_NumericUpDownFrozenColumns = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.separatorLine3 = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ButtonShowProperties = new System.Windows.Forms.Button();
            this.m_ButtonAddCustomVariable = new System.Windows.Forms.Button();
            this.m_ButtonMoveUp = new System.Windows.Forms.Button();
            this.m_ButtonDeleteVariable = new System.Windows.Forms.Button();
            this.separatorLine2 = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ButtonMoveDown = new System.Windows.Forms.Button();
            this.m_ButtonAddResultVariable = new System.Windows.Forms.Button();
            this.cardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.m_SimpleHelpManagerProvider = new Mivotor.Torrerix.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownFrozenColumns)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cardLayout)).BeginInit();
            this.SuspendLayout();
            // 
            // m_SimpleHelpManagerProvider
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.m_GlobalStatisticsCheckBox);
            this.formBackgroundPanel1.Controls.Add(this.m_ColumnPropertiesControl);
            this.formBackgroundPanel1.Controls.Add(this.m_ButtonCancel);
            this.formBackgroundPanel1.Controls.Add(this.m_ButtonOk);
            this.formBackgroundPanel1.Controls.Add(this.m_ColumnsVisibilityControl);
            this.formBackgroundPanel1.Controls.Add(this.labelForzenColumns);
            this.formBackgroundPanel1.Controls.Add(this.m_NumericUpDownFrozenColumns);
            this.formBackgroundPanel1.Controls.Add(this.separatorLine3);
            this.formBackgroundPanel1.Controls.Add(this.m_ButtonShowProperties);
            this.formBackgroundPanel1.Controls.Add(this.m_ButtonAddCustomVariable);
            this.formBackgroundPanel1.Controls.Add(this.m_ButtonMoveUp);
            this.formBackgroundPanel1.Controls.Add(this.m_ButtonDeleteVariable);
            this.formBackgroundPanel1.Controls.Add(this.separatorLine2);
            this.formBackgroundPanel1.Controls.Add(this.separatorLine1);
            this.formBackgroundPanel1.Controls.Add(this.m_ButtonMoveDown);
            this.formBackgroundPanel1.Controls.Add(this.m_ButtonAddResultVariable);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // m_GlobalStatisticsCheckBox
            // 
            resources.ApplyResources(this.m_GlobalStatisticsCheckBox, "m_GlobalStatisticsCheckBox");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GlobalStatisticsCheckBox, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.m_GlobalStatisticsCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.m_GlobalStatisticsCheckBox.Checked = true;
            this.m_GlobalStatisticsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_GlobalStatisticsCheckBox.Name = "m_GlobalStatisticsCheckBox";
            this.m_GlobalStatisticsCheckBox.UseVisualStyleBackColor = false;
            // 
            // m_ColumnPropertiesControl
            // 
            resources.ApplyResources(this.m_ColumnPropertiesControl, "m_ColumnPropertiesControl");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ColumnPropertiesControl, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.m_ColumnPropertiesControl.BackColor = System.Drawing.Color.Transparent;
            this.m_ColumnPropertiesControl.Name = "m_ColumnPropertiesControl";
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonCancel, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_ButtonOk
            // 
            resources.ApplyResources(this.m_ButtonOk, "m_ButtonOk");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonOk, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.m_ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ButtonOk.Name = "m_ButtonOk";
            this.m_ButtonOk.UseVisualStyleBackColor = true;
            this.m_ButtonOk.Click += new System.EventHandler(this.OnButtonOk);
            // 
            // m_ColumnsVisibilityControl
            // 
            resources.ApplyResources(this.m_ColumnsVisibilityControl, "m_ColumnsVisibilityControl");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ColumnsVisibilityControl, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.m_ColumnsVisibilityControl.Name = "m_ColumnsVisibilityControl";
            // 
            // labelForzenColumns
            // 
            resources.ApplyResources(this.labelForzenColumns, "labelForzenColumns");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelForzenColumns, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.labelForzenColumns.BackColor = System.Drawing.Color.Transparent;
            this.labelForzenColumns.Name = "labelForzenColumns";
            // 
            // m_NumericUpDownFrozenColumns
            // 
            resources.ApplyResources(this.m_NumericUpDownFrozenColumns, "m_NumericUpDownFrozenColumns");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_NumericUpDownFrozenColumns, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.m_NumericUpDownFrozenColumns.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_NumericUpDownFrozenColumns.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_NumericUpDownFrozenColumns.Name = "m_NumericUpDownFrozenColumns";
            this.m_NumericUpDownFrozenColumns.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
            this.m_NumericUpDownFrozenColumns.ValueChanged += new System.EventHandler(this.OnNumericUpDownValueChanged);
            // 
            // separatorLine3
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.separatorLine3, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.separatorLine3.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine3.Image = null;
            this.separatorLine3.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine3, "separatorLine3");
            this.separatorLine3.Name = "separatorLine3";
            this.separatorLine3.TabStop = false;
            // 
            // m_ButtonShowProperties
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonShowProperties, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.m_ButtonShowProperties.Image = global::Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties.Resources.HeaderButtonExpand_16x16;
            resources.ApplyResources(this.m_ButtonShowProperties, "m_ButtonShowProperties");
            this.m_ButtonShowProperties.Name = "m_ButtonShowProperties";
            this.m_ButtonShowProperties.UseVisualStyleBackColor = true;
            this.m_ButtonShowProperties.Click += new System.EventHandler(this.OnButtonShowProperties);
            // 
            // m_ButtonAddCustomVariable
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonAddCustomVariable, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            resources.ApplyResources(this.m_ButtonAddCustomVariable, "m_ButtonAddCustomVariable");
            this.m_ButtonAddCustomVariable.Name = "m_ButtonAddCustomVariable";
            this.m_ButtonAddCustomVariable.UseVisualStyleBackColor = true;
            this.m_ButtonAddCustomVariable.Click += new System.EventHandler(this.OnAddCustomVariables);
            // 
            // m_ButtonMoveUp
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonMoveUp, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            resources.ApplyResources(this.m_ButtonMoveUp, "m_ButtonMoveUp");
            this.m_ButtonMoveUp.Name = "m_ButtonMoveUp";
            this.m_ButtonMoveUp.UseVisualStyleBackColor = true;
            this.m_ButtonMoveUp.Click += new System.EventHandler(this.OnButtonMoveUp);
            // 
            // m_ButtonDeleteVariable
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonDeleteVariable, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            resources.ApplyResources(this.m_ButtonDeleteVariable, "m_ButtonDeleteVariable");
            this.m_ButtonDeleteVariable.Name = "m_ButtonDeleteVariable";
            this.m_ButtonDeleteVariable.UseVisualStyleBackColor = true;
            this.m_ButtonDeleteVariable.Click += new System.EventHandler(this.OnDeleteVariables);
            // 
            // separatorLine2
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.separatorLine2, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.Image = null;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // separatorLine1
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.separatorLine1, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.Image = null;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // m_ButtonMoveDown
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonMoveDown, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            resources.ApplyResources(this.m_ButtonMoveDown, "m_ButtonMoveDown");
            this.m_ButtonMoveDown.Name = "m_ButtonMoveDown";
            this.m_ButtonMoveDown.UseVisualStyleBackColor = true;
            this.m_ButtonMoveDown.Click += new System.EventHandler(this.OnButtonMoveDown);
            // 
            // m_ButtonAddResultVariable
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonAddResultVariable, Mivotor.Torrerix.Help.HelpTopicId.DialogBox);
            resources.ApplyResources(this.m_ButtonAddResultVariable, "m_ButtonAddResultVariable");
            this.m_ButtonAddResultVariable.Name = "m_ButtonAddResultVariable";
            this.m_ButtonAddResultVariable.UseVisualStyleBackColor = true;
            this.m_ButtonAddResultVariable.Click += new System.EventHandler(this.OnAddResultVariable);
            // 
            // cardLayout
            // 
            this.cardLayout.AutoLayout = false;
            // 
            // ColumnManagerForm
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Torrerix.Help.HelpTopicId.ColumnManager);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.m_ButtonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColumnManagerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownFrozenColumns)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cardLayout)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
