/*
 * Builds the property editor shown for one grid column: a Format tab for font and horizontal
 * alignment, plus either a type tab (numeric, string or custom variable editor) or a report
 * formula tab with a statistics tab. Initialize is the entry point and reads ContainerItem,
 * ResultColumnInfo, ReportVariableContext and CustomVariableContext, so the owner sets those
 * first. While Initialize loads values it turns off m_HandleControlEvents; afterwards user edits
 * go straight into the shared column object and add flags to its ColumnChangeType. Formula edits
 * for report columns are cached in EditedFormulaEditors, one entry per report column, so returning
 * to a column restores its unsaved state. The Validated events of the report and statistics tabs
 * write the controls back into that cache. Type controls also get field limits, computed over
 * every injection of a sequence or every component of a processing method.
 */
using Mivotor.Torrerix.CustomVariableManager;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager;
using Mivotor.Common.ReportFormula;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.Common;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    public partial class ColumnPropertiesControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Card name given to the lazily created ResultFormulaControl in m_ReportCardLayout and
        /// later used to select it; both uses rely on this single value.
        /// </summary>
        private static readonly string s_ReportFormulaCardName = "CardReportFormula";

        /// <summary>
        /// Index into m_Types of the type being shown. Only Initialize and the next/previous
        /// handlers change it, and their bounds checks keep it within 0..Count-1.
        /// </summary>
        private int m_CurrentIndex;
        /// <summary>
        /// Column being edited. The font, alignment and type handlers write into it directly, so
        /// changes are not buffered by this control.
        /// </summary>
        private IColumnVisibilityManagement m_ColumnInfo;
        /// <summary>
        /// Copy of the column's Types. It is null when the column has no types; in that case the
        /// type tab, which holds the navigation buttons, stays hidden.
        /// </summary>
        private IList<TypeInformation> m_Types;
        /// <summary>
        /// Created on the first report column and reused by later Initialize calls, so it is added
        /// to m_ReportPanel only once.
        /// </summary>
        private ResultFormulaControl m_ResultFormulaControl;

        /// <summary>
        /// False while Initialize pushes column values into the controls, so the font and alignment
        /// handlers neither write those values back nor flag the column as changed.
        /// </summary>
        private bool m_HandleControlEvents = true;
        /// <summary>
        /// Besides being stored, this decides whether the custom variable, formula and statistics
        /// controls are enabled.
        /// </summary>
        private bool m_AllowTypeModifications = true;
        /// <summary>
        /// One entry per report column opened during this control's lifetime. It is not cleared by
        /// Initialize, which lets switching back to a column restore its in-progress formula edits.
        /// </summary>
        private readonly IList<EditedFormulaEditor> m_EditedFormulaEditors = new List<EditedFormulaEditor>();

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of <see cref="ColumnPropertiesControl"/>.
        /// </summary>
        public ColumnPropertiesControl()
        {
            // Must run first, because every following line touches controls it creates.
            InitializeComponent();

            // make sure theme is initialized
            Office2007Colors.GetColorTable(Office2007Theme.Blue);
            // Subscribed here and not in InitializeComponent. The type tab stays hidden until
            // Initialize chooses what to show.
            m_SmartFontControl.ControlledFontChanged += OnSmartFontControl_ControlledFontChanged;
            m_SmartFontControl.Office2007ColorTheme = Office2007Theme.Blue;
            m_SmartFontControl.Style = VisualStyle.Office2007;
            m_TabPageType.TabVisible = false;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="ReportColumnInfo"/> for the actual injection table in the access parent.
        /// </summary>
        internal ReportColumnInfo ResultColumnInfo { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="CustomVariablesContext"/>.
        /// </summary>
        internal CustomVariablesContext CustomVariableContext { get; set; }

        /// <summary>
        /// Returns the live list, not a copy, so entries added by InitializeReportVariablePage are
        /// visible to the caller.
        /// </summary>
        internal IList<EditedFormulaEditor> EditedFormulaEditors => m_EditedFormulaEditors;

        /// <summary>
        /// Gets or sets the <see cref="IReportObject"/> for variables.
        /// </summary>
        internal IReportObject ReportVariableContext { get; set; }

        /// <summary>
        /// Stored on the custom variable control rather than in a field. It is also cast to
        /// ISequence or IProcessingMethod for field limits and for the formula control.
        /// </summary>
        internal IDataItem ContainerItem
        {
            get
            {
                return m_CustomVariableControl.ContainerItem;
            }
            set
            {
                m_CustomVariableControl.ContainerItem = value;
            }
        }

        #endregion Properties

        #region Internal Methods

        /// <summary>
        /// Resets per-column state and picks one of three pages. With types, a custom column gets
        /// the custom variable editor and any other column gets the type editor for m_Types[0].
        /// Without types, the report variable page is tried. Font and alignment are loaded in every
        /// case. Example: 3 types gives visible navigation buttons with Next enabled, Previous
        /// disabled, and index 0 shown.
        /// </summary>
        internal void Initialize(IColumnVisibilityManagement columnInfo, Boolean allowTypeModifications)
        {
            m_ColumnInfo = columnInfo;
            m_Types = null;
            m_CurrentIndex = 0;

            // Turned back on at the end. An exception in between would leave font and alignment
            // edits ignored.
            m_HandleControlEvents = false;

            m_AllowTypeModifications = allowTypeModifications;

            // hide all special pages
            m_TabPageType.TabVisible = false;
            m_TabPageReportVariable.TabVisible = false;
            m_TabPageStatistics.TabVisible = false;

            // A null or empty Types list both lead to the report variable page, which shows
            // nothing extra unless the header text carries the report prefix.
            if (columnInfo.Types != null && columnInfo.Types.Count > 0)
            {
                m_Types = new List<TypeInformation>(columnInfo.Types);
                m_CurrentIndex = 0;
                // With a single type there is nothing to page through, so both buttons are hidden
                // rather than disabled.
                if (m_Types.Count <= 1)
                {
                    m_ButtonNext.Visible = false;
                    m_ButtonPrevious.Visible = false;
                }
                else
                {
                    m_ButtonNext.Visible = true;
                    m_ButtonPrevious.Visible = true;

                    m_ButtonNext.Enabled = true;
                    m_ButtonPrevious.Enabled = false;
                }

                // A custom column still passes its current type, m_Types[m_CurrentIndex], to the
                // custom variable control inside InitializeCustomVariablePage.
                if (columnInfo.IsCustom)
                {
                    InitializeCustomVariablePage(columnInfo as ColumnInfo);
                }
                else
                {
                    InitializeType(m_Types[m_CurrentIndex]);
                }
            }
            else
            {
                InitializeReportVariablePage(columnInfo);
            }
            // The check is on CellFont, but the value applied is CellGdipFont.
            if (columnInfo.CellFont != null)
            {
                m_SmartFontControl.ControlledFont = columnInfo.CellGdipFont;
            }

            // All three are cleared first so checks from the previously shown column don't remain.
            // An alignment other than Left, Center or Right leaves none checked.
            m_ToolStripButtonLeft.Checked = false;
            m_ToolStripButtonCenter.Checked = false;
            m_ToolStripButtonRight.Checked = false;
            if (columnInfo.HorizontalAlignment == GridHorizontalAlignment.Left)
            {
                m_ToolStripButtonLeft.Checked = true;
            }
            else if (columnInfo.HorizontalAlignment == GridHorizontalAlignment.Center)
            {
                m_ToolStripButtonCenter.Checked = true;
            }
            else if (columnInfo.HorizontalAlignment == GridHorizontalAlignment.Right)
            {
                m_ToolStripButtonRight.Checked = true;
            }

            // From here on, user changes to font and alignment are written to m_ColumnInfo.
            m_HandleControlEvents = true;
        }

        /// <summary>
        /// Enables or disables only the Format tab; the other tabs are not affected.
        /// </summary>
        internal void UpdateControl(Boolean state)
        {
            m_TabPageFormat.TabEnabled = state;
        }

        /// <summary>
        /// Short-circuits: Save is not called when ValidateInputs fails, and false is returned in
        /// that case.
        /// </summary>
        internal Boolean Save(IDataSource dataSource)
        {
            return m_CustomVariableControl.ValidateInputs() && m_CustomVariableControl.Save(dataSource);
        }

        /// <summary>
        /// Determines whether the parameter <paramref name="columnName"/> is a Report Column Name.
        /// </summary>
        /// <param name="columnName">The column name to be verified.</param>
        /// <returns>
        /// Return <see langword="true" /> if <paramref name="columnName"/> is a Report Column Name, otherwise <see langword="false" />.
        /// </returns>
        internal static Boolean IsReportColumn(String columnName)
        {
            // Null or empty names are never report columns. The prefix check ignores case, so
            // "abc" and "ABC" prefixes both match.
            return !String.IsNullOrEmpty(columnName)
                && columnName.StartsWith(Mivotor.Common.Controls.ColumnVisibilityManagement.ReportColumnPrefix,
                                         StringComparison.OrdinalIgnoreCase);
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Acts only when the header text has the report prefix. The report column is looked up by
        /// OriginalName, first in Columns and then by Id among AddedColumns. The control is then
        /// filled from the model on a first visit, or from the cached editor on a revisit.
        /// </summary>
        private void InitializeReportVariablePage(IColumnVisibilityManagement columnInfo)
        {
            if (IsReportColumn(columnInfo.HeaderText))
            {
                // Lazy creation, so non-report columns never build the formula control.
                if (m_ResultFormulaControl == null)
                {
                    // When ContainerItem is not a sequence, the constructor receives null.
                    ISequence sequence = ContainerItem as ISequence;
                    // only use the existing result columns
                    // no access column extensions
                    m_ResultFormulaControl = new ResultFormulaControl(sequence);
                    {
                        // Makes the first child transparent so the panel background shows through.
                        if (m_ResultFormulaControl.Controls.Count > 0)
                        {
                            m_ResultFormulaControl.Controls[0].BackColor = Color.Transparent;
                        }
                        // The context is assigned only once, when the control is created. A later
                        // change to ReportVariableContext does not reach an existing control.
                        if (m_ResultFormulaControl.Context != ReportVariableContext)
                        {
                            m_ResultFormulaControl.Context = ReportVariableContext;
                        }
                    }
                    m_ReportPanel.Controls.Add(m_ResultFormulaControl);
                    m_ReportCardLayout.SetCardName(m_ResultFormulaControl, s_ReportFormulaCardName);
                }
                // Without ResultColumnInfo, the formula control keeps whatever column model was
                // set for the previous report column, if any.
                if (ResultColumnInfo != null)
                {
                    ReportColumn reportColumn = ResultColumnInfo.Columns[columnInfo.OriginalName];
                    if (reportColumn == null)
                    {
                        reportColumn = ResultColumnInfo.AddedColumns.FirstOrDefault(item => item.Id == columnInfo.OriginalName);
                    }
                    if (reportColumn != null)
                    {
                        // Cache entries are matched by column Id here.
                        EditedFormulaEditor formulaEditor = m_EditedFormulaEditors.FirstOrDefault(item => item.Column.Id == reportColumn.Id);
                        {
                            ReportColumn column = null;
                            if (formulaEditor != null)
                            {
                                column = formulaEditor.Column;
                            }
                            // First visit: the controls are loaded from the model, then
                            // snapshotted into a new cache entry. The order matters, because
                            // UpdateResultFormulaEditor reads back from the formula and statistics
                            // controls, which must already hold this column's values.
                            if (column == null)
                            {
                                m_ResultFormulaControl.ResultColumnModel = reportColumn;
                                reportColumn.UpdateFormulaColumnViewModel(m_ResultFormulaControl.ColumnViewModel);
                                m_StatisticsControl.Summary = reportColumn.Summary;

                                EditedFormulaEditor newFormulaEditor = new EditedFormulaEditor();
                                {
                                    UpdateResultFormulaEditor(newFormulaEditor);
                                }

                                m_EditedFormulaEditors.Add(newFormulaEditor);
                            }
                            else
                            {
                                // Revisit: the controls are restored from the cache rather than
                                // from the model, so edits not yet saved survive switching
                                // columns.
                                UpdateResultFormulaEditorControl(formulaEditor);
                            }
                        }
                    }
                }

                // Runs even when no report column was found, so the formula card and both tabs
                // appear with whatever the controls currently hold.
                m_ReportCardLayout.SelectedCard = s_ReportFormulaCardName;

                m_TabPageReportVariable.TabVisible = true;
                m_TabPageStatistics.TabVisible = true;
                m_TabControl.SelectedTab = m_TabPageReportVariable;

                // Both controls stay visible when editing is not allowed; they are only disabled.
                if (m_AllowTypeModifications)
                {
                    m_ResultFormulaControl.Enabled = true;
                    m_StatisticsControl.Enabled = true;
                }
                else
                {
                    m_ResultFormulaControl.Enabled = false;
                    m_StatisticsControl.Enabled=false;
                }
            }
        }

        /// <summary>
        /// Copies the current state of the formula and statistics controls into formulaEditor. It
        /// re-resolves the report column from m_ColumnInfo, so Initialize must have set it. Nothing
        /// changes when formulaEditor is null or no column is found.
        /// </summary>
        private void UpdateResultFormulaEditor(EditedFormulaEditor formulaEditor)
        {
            if (ResultColumnInfo != null)
            {
                ReportColumn reportColumn = ResultColumnInfo.Columns[m_ColumnInfo.OriginalName];
                if (reportColumn == null)
                {
                    reportColumn = ResultColumnInfo.AddedColumns.FirstOrDefault(item => item.Id == m_ColumnInfo.OriginalName);
                }
                if (formulaEditor != null && reportColumn != null)
                {
                    formulaEditor.Column = reportColumn;

                    // Without a view model, the four invariant strings keep their earlier values;
                    // channel, component and summary are still copied.
                    if (m_ResultFormulaControl.ColumnViewModel != null)
                    {
                        formulaEditor.InvariantFormat = m_ResultFormulaControl.ColumnViewModel.CultureInvariantFormat;
                        formulaEditor.InvariantFormula = m_ResultFormulaControl.ColumnViewModel.CultureInvariantFormula;
                        formulaEditor.InvariantHeaderFormula = m_ResultFormulaControl.ColumnViewModel.CultureInvariantHeader;
                        formulaEditor.InvariantUnitFormula = m_ResultFormulaControl.ColumnViewModel.CultureInvariantUnit;
                    }
                    formulaEditor.SelectedChannel = m_ResultFormulaControl.FixedChannel;
                    formulaEditor.SelectedComponent = m_ResultFormulaControl.Component;
                    formulaEditor.Summary = m_StatisticsControl.Summary;
                }
            }
        }

        /// <summary>
        /// Reverse of UpdateResultFormulaEditor: pushes a cached entry back into the formula and
        /// statistics controls. The column model is set first, since ColumnViewModel is read right
        /// after it.
        /// </summary>
        private void UpdateResultFormulaEditorControl(EditedFormulaEditor formulaEditor)
        {
            if (formulaEditor != null)
            {
                m_ResultFormulaControl.ResultColumnModel = formulaEditor.Column;

                if (m_ResultFormulaControl.ColumnViewModel != null)
                {
                    m_ResultFormulaControl.ColumnViewModel.CultureInvariantFormat = formulaEditor.InvariantFormat;
                    m_ResultFormulaControl.ColumnViewModel.CultureInvariantFormula = formulaEditor.InvariantFormula;
                    m_ResultFormulaControl.ColumnViewModel.CultureInvariantHeader = formulaEditor.InvariantHeaderFormula;
                    m_ResultFormulaControl.ColumnViewModel.CultureInvariantUnit = formulaEditor.InvariantUnitFormula;
                }

                m_StatisticsControl.Summary = formulaEditor.Summary;
                m_ResultFormulaControl.FixedChannel = formulaEditor.SelectedChannel;
                m_ResultFormulaControl.Component = formulaEditor.SelectedComponent;
            }
        }

        /// <summary>
        /// Shows the custom variable card on the type tab and loads the column's field into it for
        /// the current type only. Called again on every next/previous click.
        /// </summary>
        private void InitializeCustomVariablePage(ColumnInfo columnInfo)
        {
            // swap to the custom variable card
            m_TabPageType.TabVisible = true;
            m_TabControl.SelectedTab = m_TabPageType;
            m_TabPageType.Text = Properties.Resources.CustomVariableText;
            m_CardLayout.SelectedCard = "CardTypeCustomVariable";

            // release event handling
            m_CustomVariableControl.SelectedTypeControl.TypeChanged -= OnTypeChanged;
            // Removing the handlers before loading and adding them back afterwards keeps repeated
            // calls from stacking subscriptions. It also keeps any events raised while
            // UpdateControls loads the field away from OnTypeChanged.
            m_CustomVariableControl.DataChanged -= OnTypeChanged;

            // A field that is not an ICustomField is passed on as null.
            ICustomField customField = columnInfo.Field as ICustomField;     // null if none

            // we well get a problem if we just call an updatecontrol. The control is able to create multiple
            // controls of construct multiple GUI at the same time. But we only need one specific type c.f. m_Types[m_CurrentIndex]
            m_CustomVariableControl.Context = CustomVariableContext;
            // Passes only the current type, so one editor is built instead of one per type.
            m_CustomVariableControl.UpdateControls(customField, m_Types[m_CurrentIndex].Type, false);

            // engage event handling
            m_CustomVariableControl.SelectedTypeControl.TypeChanged += OnTypeChanged;
            m_CustomVariableControl.DataChanged += OnTypeChanged;

            // enable/disable the controls
            m_CustomVariableControl.Enabled = m_AllowTypeModifications;
        }

        /// <summary>
        /// Chooses the numeric or string card from the runtime type of type.Type. It gives that
        /// card the type, title, change handler and field limits. Any other type hides the tab.
        /// </summary>
        private void InitializeType(TypeInformation type)
        {
            // swap to the type control
            m_TabPageType.TabVisible = true;
            m_TabControl.SelectedTab = m_TabPageType;

            // release event handling
            m_TypeNumericControl.TypeChanged -= OnTypeChanged;
            // Both are removed before one is re-added, so when the shown type switches between
            // numeric and string, only the visible control stays subscribed.
            m_TypeStringControl.TypeChanged -= OnTypeChanged;

            // select the data type
            m_TabPageType.Text = Properties.Resources.TypeHeaderText;
            if (type.Type is Mivotor.Torrerix.Common.DataTypes.TypeNumeric)
            {
                m_CardLayout.SelectedCard = "CardTypeNumeric";
                m_TypeNumericControl.Type = type.Type as Mivotor.Torrerix.Common.DataTypes.TypeNumeric;
                m_TypeNumericControl.Title = type.DisplayName;
                m_TypeNumericControl.TypeChanged += OnTypeChanged;
                // Limits are recomputed on every call by scanning the whole container.
                m_TypeNumericControl.Limits = GetFieldLimits(ContainerItem, type.DisplayName);
            }
            else if (type.Type is Mivotor.Torrerix.Common.DataTypes.TypeString)
            {
                m_CardLayout.SelectedCard = "CardTypeString";
                m_TypeStringControl.Type = type.Type as Mivotor.Torrerix.Common.DataTypes.TypeString;
                m_TypeStringControl.Title = type.DisplayName;
                m_TypeStringControl.TypeChanged += OnTypeChanged;
                m_TypeStringControl.Limits = GetFieldLimits(ContainerItem, type.DisplayName);
            }
            else
            {
                // not supported, hide tab page
                m_TabPageType.TabVisible = false;
            }
        }

        /// <summary>
        /// Dispatches on the container's runtime type. The lookup key is the column's OriginalName.
        /// Returns null when the container is neither a sequence nor a processing method, including
        /// when it is null.
        /// </summary>
        private FieldLimits GetFieldLimits(IDataItem containerItem, string name)
        {
            ISequence sequence = containerItem as ISequence;
            if (sequence != null)
            {
                return GetSequenceLimits(sequence, m_ColumnInfo.OriginalName);
            }

            IProcessingMethod processingMethod = containerItem as IProcessingMethod;
            if (processingMethod != null)
            {
                return GetComponentLimits(processingMethod, m_ColumnInfo.OriginalName);
            }

            return null;
        }

        /// <summary>
        /// Folds the value of one component property into a single FieldLimits across all
        /// components. The property is chosen by name, which matches a member name produced by
        /// nameof. An unknown name, or an empty component list, returns limits that received no
        /// values.
        /// </summary>
        private FieldLimits GetComponentLimits(IProcessingMethod processingMethod, string name)
        {
            if (processingMethod == null)
            {
                return null;
            }
            IComponentList components = processingMethod.Components;
            if (components == null)
            {
                return null;
            }

            FieldLimits limits = new FieldLimits();
            foreach (Mivotor.Torrerix.Data.IComponent component in components)
            {
                switch (name)
                {
                    case nameof(Mivotor.Torrerix.Data.IComponent.Name):
                        limits.UpdateLimits(component.Name);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.Channel):
                        limits.UpdateLimits(component.Channel);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.Group):
                        limits.UpdateLimits(component.Group);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.Comment):
                        limits.UpdateLimits(component.Comment);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.StandardMethod):
                        // For this key the limit is taken from the standard method's Channel, not
                        // from the StandardMethod object.
                        limits.UpdateLimits(component.StandardMethod.Channel);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.ConcentrationUnit):
                        limits.UpdateLimits(component.ConcentrationUnit);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.CasId):
                        limits.UpdateLimits(component.CasId);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.ChemicalFormula):
                        limits.UpdateLimits(component.ChemicalFormula);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.Retention):
                        limits.UpdateLimits(component.Retention.Time);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.Window):
                        limits.UpdateLimits(component.Window.Width);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.PreviousRetention):
                        limits.UpdateLimits(component.PreviousRetention.NumberOfInjectionsForAverageValue);
                        break;

                    // Calibration coefficients use a composite key, for example
                    // "CalibrationType_ManualC0", built from the two member names joined by an
                    // underscore.
                    case nameof(Mivotor.Torrerix.Data.IComponent.CalibrationType) + "_" +
                         nameof(IComponentCalibration.ManualC0):
                        limits.UpdateLimits(component.CalibrationType.ManualC0);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.CalibrationType) + "_" +
                         nameof(IComponentCalibration.ManualC1):
                        limits.UpdateLimits(component.CalibrationType.ManualC1);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.CalibrationType) + "_" +
                         nameof(IComponentCalibration.ManualC2):
                        limits.UpdateLimits(component.CalibrationType.ManualC2);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.CalibrationType) + "_" +
                         nameof(IComponentCalibration.ManualC3):
                        limits.UpdateLimits(component.CalibrationType.ManualC3);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.Factor):
                        limits.UpdateLimits(component.Factor);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.LeftLimit):
                        limits.UpdateLimits(component.LeftLimit);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.RightLimit):
                        limits.UpdateLimits(component.RightLimit);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.RetentionIndex):
                        limits.UpdateLimits(component.RetentionIndex);
                        break;

                    case nameof(Mivotor.Torrerix.Data.IComponent.MolecularWeight):
                        limits.UpdateLimits(component.MolecularWeight);
                        break;

                    default:
                        break;
                }
            }
            return limits;
        }

        /// <summary>
        /// Same folding as GetComponentLimits, but over the sequence's injections and IInjection
        /// member names. An unmatched name gives limits that received no values.
        /// </summary>
        private FieldLimits GetSequenceLimits(ISequence sequence, string name)
        {
            if (sequence == null)
            {
                return null;
            }

            FieldLimits limits = new FieldLimits();
            foreach (IInjection injection in sequence.Injections)
            {
                switch (name)
                {
                    case nameof(IInjection.ConcentrationLevel):
                        limits.UpdateLimits(injection.ConcentrationLevel);
                        break;

                    case nameof(IInjection.Position):
                        limits.UpdateLimits(injection.Position);
                        break;

                    case nameof(IInjection.InstrumentMethodName):
                        limits.UpdateLimits(injection.InstrumentMethodName);
                        break;

                    case nameof(IInjection.ProcessingMethodName):
                        limits.UpdateLimits(injection.ProcessingMethodName);
                        break;

                    case nameof(IInjection.ReplicateId):
                        limits.UpdateLimits(injection.ReplicateId);
                        break;

                    case nameof(IInjection.Comment):
                        limits.UpdateLimits(injection.Comment);
                        break;

                    case nameof(IInjection.SpikeGroup):
                        limits.UpdateLimits(injection.SpikeGroup);
                        break;

                    case nameof(IInjection.InjectVolume):
                        limits.UpdateLimits(injection.InjectVolume);
                        break;

                    case nameof(IInjection.Weight):
                        limits.UpdateLimits(injection.Weight);
                        break;

                    case nameof(IInjection.DilutionFactor):
                        limits.UpdateLimits(injection.DilutionFactor);
                        break;

                    case nameof(IInjection.IstdAmount):
                        limits.UpdateLimits(injection.IstdAmount);
                        break;

                    case nameof(IInjection.NumberOfReinjections):
                        limits.UpdateLimits(injection.NumberOfReinjections);
                        break;

                    default:
                        break;
                }
            }
            return limits;
        }

        /// <summary>
        /// Moves to the next type and rebuilds the page. Next stays enabled only while more types
        /// remain. Example with 3 types: going from 0 to 1 leaves Next enabled (1 &lt; 2), and
        /// going from 1 to 2 disables it; Previous is enabled after either step.
        /// </summary>
        private void OnButtonNextClick(object sender, EventArgs e)
        {
            if (m_CurrentIndex < m_Types.Count - 1)
            {
                ++m_CurrentIndex;
                // Custom columns rebuild the custom variable editor, which reads
                // m_Types[m_CurrentIndex] for the new type.
                if (m_ColumnInfo.IsCustom)
                {
                    InitializeCustomVariablePage(m_ColumnInfo as ColumnInfo);
                }
                else
                {
                    InitializeType(m_Types[m_CurrentIndex]);
                }
                m_ButtonNext.Enabled = m_CurrentIndex < m_Types.Count - 1;
                m_ButtonPrevious.Enabled = true;
            }
        }

        /// <summary>
        /// Mirror of OnButtonNextClick: at index 0 nothing happens, and reaching index 0 disables
        /// Previous.
        /// </summary>
        private void OnButtonPreviousClick(object sender, EventArgs e)
        {
            if (m_CurrentIndex > 0)
            {
                --m_CurrentIndex;
                if (m_ColumnInfo.IsCustom)
                {
                    InitializeCustomVariablePage(m_ColumnInfo as ColumnInfo);
                }
                else
                {
                    InitializeType(m_Types[m_CurrentIndex]);
                }
                m_ButtonPrevious.Enabled = m_CurrentIndex > 0;
                m_ButtonNext.Enabled = true;
            }
        }

        /// <summary>
        /// Writes the chosen font straight into the column unless Initialize is loading values.
        /// </summary>
        private void OnSmartFontControl_ControlledFontChanged(object sender, EventArgs e)
        {
            if (!m_HandleControlEvents)
            {
                return;
            }
            // The flag is OR-ed in so flags set earlier, such as TypeChanged, are kept.
            m_ColumnInfo.CellGdipFont = m_SmartFontControl.ControlledFont;
            // Inform app code it changed
            m_ColumnInfo.ColumnChangeType |= ColumnChangeType.AppearanceChanged;
        }

        /// <summary>
        /// The buttons use CheckOnClick, so Checked already holds the new state here. Checking one
        /// button unchecks the other two and sets the alignment. Clicking a checked button unchecks
        /// it, leaves HorizontalAlignment unchanged and still flags AppearanceChanged.
        /// </summary>
        private void OnAlignmentButtonClicked(object sender, EventArgs e)
        {
            if (!m_HandleControlEvents)
            {
                return;
            }
            if (sender == m_ToolStripButtonLeft)
            {
                if (m_ToolStripButtonLeft.Checked == true)
                {
                    m_ToolStripButtonRight.Checked = false;
                    m_ToolStripButtonCenter.Checked = false;
                    m_ColumnInfo.HorizontalAlignment = GridHorizontalAlignment.Left;
                }
            }
            else if (sender == m_ToolStripButtonCenter)
            {
                if (m_ToolStripButtonCenter.Checked == true)
                {
                    m_ToolStripButtonRight.Checked = false;
                    m_ToolStripButtonLeft.Checked = false;
                    m_ColumnInfo.HorizontalAlignment = GridHorizontalAlignment.Center;
                }
            }
            else if (sender == m_ToolStripButtonRight)
            {
                if (m_ToolStripButtonRight.Checked == true)
                {
                    m_ToolStripButtonCenter.Checked = false;
                    m_ToolStripButtonLeft.Checked = false;
                    m_ColumnInfo.HorizontalAlignment = GridHorizontalAlignment.Right;
                }
            }
            // Inform app code it changed
            m_ColumnInfo.ColumnChangeType |= ColumnChangeType.AppearanceChanged;
        }

        /// <summary>
        /// Shared by the numeric, string and custom variable controls. It only flags the column;
        /// the edited type itself lives in those controls.
        /// </summary>
        private void OnTypeChanged(object sender, EventArgs e)
        {
            m_ColumnInfo.ColumnChangeType |= ColumnChangeType.TypeChanged;
        }

        /// <summary>
        /// Handles Validated on both the report and statistics tabs. It copies the controls into
        /// this column's existing cache entry. Cache entries are matched by reference here, and no
        /// new entry is created.
        /// </summary>
        private void OnReportVariablePageValidated(object sender, EventArgs e)
        {
            if (ResultColumnInfo != null)
            {
                ReportColumn reportColumn = ResultColumnInfo.Columns[m_ColumnInfo.OriginalName];
                if (reportColumn == null)
                {
                    reportColumn = ResultColumnInfo.AddedColumns.FirstOrDefault(item => item.Id == m_ColumnInfo.OriginalName);
                }
                if (reportColumn != null)
                {
                    EditedFormulaEditor formulaEditor = m_EditedFormulaEditors.FirstOrDefault(item => item.Column == reportColumn);
                    if (formulaEditor != null)
                    {
                        UpdateResultFormulaEditor(formulaEditor);
                    }
                }
            }
        }

        #endregion Private Methods

        #region IDisposable implementation

        // Override Dispose for resource cleanup
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components such as the two CardLayouts.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion IDisposable implementation

        #region Component Designer Implementation

        /// <summary>
        /// Builds the layout. It wires the alignment, navigation and Validated handlers. Card names
        /// and sizes come from the resource file, while the report card name is assigned in
        /// InitializeReportVariablePage.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnPropertiesControl));
            this.m_CardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.panelContainer = new System.Windows.Forms.Panel();
            this.m_CustomVariableControl = new Mivotor.Torrerix.CustomVariableManager.CustomVariableControl();
            this.m_TypeStringControl = new Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.TypeControls.TypeStringControl();
            this.m_TypeNumericControl = new Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.TypeControls.TypeNumericControl();
            this.m_TabControl = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.m_TabPageFormat = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_ToolStripEx = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_ToolStripPanelItem = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_ToolStripButtonLeft = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripButtonCenter = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripButtonRight = new System.Windows.Forms.ToolStripButton();
            this.m_SmartFontControl = new Mivotor.Common.Controls.SmartFontControl();
            this.separatorLineHorizontalAlignment = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLineFont = new Mivotor.Common.Controls.SeparatorLine();
            this.m_TabPageType = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_ButtonPrevious = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ButtonNext = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_TabPageReportVariable = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_ReportPanel = new System.Windows.Forms.Panel();
            this.m_TabPageStatistics = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_StatisticsPanel = new System.Windows.Forms.Panel();
            this.m_StatisticsControl = new Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Summary.StatisticsControl();
            this.buttonAdv1 = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonAdv2 = new Syncfusion.Windows.Forms.ButtonAdv();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_ReportCardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_CardLayout)).BeginInit();
            this.panelContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TabControl)).BeginInit();
            this.m_TabControl.SuspendLayout();
            this.m_TabPageFormat.SuspendLayout();
            this.m_ToolStripEx.SuspendLayout();
            this.m_TabPageType.SuspendLayout();
            this.m_TabPageReportVariable.SuspendLayout();
            this.m_TabPageStatistics.SuspendLayout();
            this.m_StatisticsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ReportCardLayout)).BeginInit();
            this.SuspendLayout();
            // 
            // m_CardLayout
            // 
            this.m_CardLayout.AutoLayout = false;
            this.m_CardLayout.ContainerControl = this.panelContainer;
            resources.ApplyResources(this.m_CardLayout, "m_CardLayout");
            // 
            // panelContainer
            // 
            resources.ApplyResources(this.panelContainer, "panelContainer");
            this.panelContainer.BackColor = System.Drawing.Color.Transparent;
            this.panelContainer.Controls.Add(this.m_CustomVariableControl);
            this.panelContainer.Controls.Add(this.m_TypeStringControl);
            this.panelContainer.Controls.Add(this.m_TypeNumericControl);
            this.panelContainer.Name = "panelContainer";
            // 
            // m_CustomVariableControl
            // 
            this.m_CustomVariableControl.AllowContext = false;
            resources.ApplyResources(this.m_CustomVariableControl, "m_CustomVariableControl");
            this.m_CardLayout.SetCardName(this.m_CustomVariableControl, resources.GetString("m_CustomVariableControl.CardName"));
            this.m_CustomVariableControl.Context = null;
            this.m_CardLayout.SetMinimumSize(this.m_CustomVariableControl, ((System.Drawing.Size)(resources.GetObject("m_CustomVariableControl.MinimumSize"))));
            this.m_CustomVariableControl.MinimumSize = new System.Drawing.Size(426, 269);
            this.m_CustomVariableControl.Name = "m_CustomVariableControl";
            this.m_CardLayout.SetPreferredSize(this.m_CustomVariableControl, ((System.Drawing.Size)(resources.GetObject("m_CustomVariableControl.PreferredSize"))));
            // 
            // m_TypeStringControl
            // 
            resources.ApplyResources(this.m_TypeStringControl, "m_TypeStringControl");
            this.m_CardLayout.SetCardName(this.m_TypeStringControl, resources.GetString("m_TypeStringControl.CardName"));
            this.m_CardLayout.SetMinimumSize(this.m_TypeStringControl, ((System.Drawing.Size)(resources.GetObject("m_TypeStringControl.MinimumSize"))));
            this.m_TypeStringControl.MinimumSize = new System.Drawing.Size(308, 93);
            this.m_TypeStringControl.Name = "m_TypeStringControl";
            this.m_CardLayout.SetPreferredSize(this.m_TypeStringControl, ((System.Drawing.Size)(resources.GetObject("m_TypeStringControl.PreferredSize"))));
            this.m_TypeStringControl.Title = "Textual";
            this.m_TypeStringControl.Type = null;
            // 
            // m_TypeNumericControl
            // 
            resources.ApplyResources(this.m_TypeNumericControl, "m_TypeNumericControl");
            this.m_CardLayout.SetCardName(this.m_TypeNumericControl, resources.GetString("m_TypeNumericControl.CardName"));
            this.m_CardLayout.SetMinimumSize(this.m_TypeNumericControl, ((System.Drawing.Size)(resources.GetObject("m_TypeNumericControl.MinimumSize"))));
            this.m_TypeNumericControl.MinimumSize = new System.Drawing.Size(115, 59);
            this.m_TypeNumericControl.Name = "m_TypeNumericControl";
            this.m_CardLayout.SetPreferredSize(this.m_TypeNumericControl, ((System.Drawing.Size)(resources.GetObject("m_TypeNumericControl.PreferredSize"))));
            this.m_TypeNumericControl.Title = "Numeric";
            this.m_TypeNumericControl.Type = null;
            // 
            // m_TabControl
            // 
            resources.ApplyResources(this.m_TabControl, "m_TabControl");
            this.m_TabControl.Controls.Add(this.m_TabPageFormat);
            this.m_TabControl.Controls.Add(this.m_TabPageType);
            this.m_TabControl.Controls.Add(this.m_TabPageReportVariable);
            this.m_TabControl.Controls.Add(this.m_TabPageStatistics);
            this.m_TabControl.InactiveTabColor = System.Drawing.Color.Transparent;
            this.m_TabControl.Name = "m_TabControl";
            this.m_TabControl.TabPanelBackColor = System.Drawing.Color.WhiteSmoke;
            this.m_TabControl.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererOffice2007);
            this.m_TabControl.ThemesEnabled = true;
            // 
            // m_TabPageFormat
            // 
            this.m_TabPageFormat.Controls.Add(this.m_ToolStripEx);
            this.m_TabPageFormat.Controls.Add(this.m_SmartFontControl);
            this.m_TabPageFormat.Controls.Add(this.separatorLineHorizontalAlignment);
            this.m_TabPageFormat.Controls.Add(this.separatorLineFont);
            this.m_TabPageFormat.Image = null;
            this.m_TabPageFormat.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_TabPageFormat, "m_TabPageFormat");
            this.m_TabPageFormat.Name = "m_TabPageFormat";
            this.m_TabPageFormat.ShowCloseButton = true;
            this.m_TabPageFormat.ThemesEnabled = true;
            // 
            // m_ToolStripEx
            // 
            resources.ApplyResources(this.m_ToolStripEx, "m_ToolStripEx");
            this.m_ToolStripEx.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripEx.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStripEx.Image = null;
            this.m_ToolStripEx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ToolStripPanelItem});
            this.m_ToolStripEx.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.m_ToolStripEx.Name = "m_ToolStripEx";
            this.m_ToolStripEx.ShowCaption = false;
            this.m_ToolStripEx.ShowLauncher = false;
            // 
            // m_ToolStripPanelItem
            // 
            this.m_ToolStripPanelItem.CausesValidation = false;
            resources.ApplyResources(this.m_ToolStripPanelItem, "m_ToolStripPanelItem");
            this.m_ToolStripPanelItem.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripPanelItem.GroupedButtons = true;
            this.m_ToolStripPanelItem.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ToolStripButtonLeft,
            this.m_ToolStripButtonCenter,
            this.m_ToolStripButtonRight});
            this.m_ToolStripPanelItem.Name = "m_ToolStripPanelItem";
            this.m_ToolStripPanelItem.RowCount = 1;
            this.m_ToolStripPanelItem.Transparent = true;
            // 
            // m_ToolStripButtonLeft
            // 
            this.m_ToolStripButtonLeft.CheckOnClick = true;
            this.m_ToolStripButtonLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_ToolStripButtonLeft.Image = global::Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties.Resources.AlignmentLeft_16x16;
            resources.ApplyResources(this.m_ToolStripButtonLeft, "m_ToolStripButtonLeft");
            this.m_ToolStripButtonLeft.Name = "m_ToolStripButtonLeft";
            this.m_ToolStripButtonLeft.Click += new System.EventHandler(this.OnAlignmentButtonClicked);
            // 
            // m_ToolStripButtonCenter
            // 
            this.m_ToolStripButtonCenter.CheckOnClick = true;
            this.m_ToolStripButtonCenter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_ToolStripButtonCenter.Image = global::Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties.Resources.AlignmentCenter_16x16;
            resources.ApplyResources(this.m_ToolStripButtonCenter, "m_ToolStripButtonCenter");
            this.m_ToolStripButtonCenter.Name = "m_ToolStripButtonCenter";
            this.m_ToolStripButtonCenter.Click += new System.EventHandler(this.OnAlignmentButtonClicked);
            // 
            // m_ToolStripButtonRight
            // 
            this.m_ToolStripButtonRight.CheckOnClick = true;
            this.m_ToolStripButtonRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_ToolStripButtonRight.Image = global::Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties.Resources.AlignmentRight_16x16;
            resources.ApplyResources(this.m_ToolStripButtonRight, "m_ToolStripButtonRight");
            this.m_ToolStripButtonRight.Name = "m_ToolStripButtonRight";
            this.m_ToolStripButtonRight.Click += new System.EventHandler(this.OnAlignmentButtonClicked);
            // 
            // m_SmartFontControl
            // 
            resources.ApplyResources(this.m_SmartFontControl, "m_SmartFontControl");
            this.m_SmartFontControl.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.m_SmartFontControl.BackColor = System.Drawing.Color.Transparent;
            this.m_SmartFontControl.Name = "m_SmartFontControl";
            this.m_SmartFontControl.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Blue;
            this.m_SmartFontControl.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            // 
            // separatorLineHorizontalAlignment
            // 
            resources.ApplyResources(this.separatorLineHorizontalAlignment, "separatorLineHorizontalAlignment");
            this.separatorLineHorizontalAlignment.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineHorizontalAlignment.Image = null;
            this.separatorLineHorizontalAlignment.LineColor = System.Drawing.Color.LightGray;
            this.separatorLineHorizontalAlignment.Name = "separatorLineHorizontalAlignment";
            this.separatorLineHorizontalAlignment.TabStop = false;
            // 
            // separatorLineFont
            // 
            resources.ApplyResources(this.separatorLineFont, "separatorLineFont");
            this.separatorLineFont.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineFont.Image = null;
            this.separatorLineFont.LineColor = System.Drawing.Color.LightGray;
            this.separatorLineFont.Name = "separatorLineFont";
            this.separatorLineFont.TabStop = false;
            // 
            // m_TabPageType
            // 
            this.m_TabPageType.Controls.Add(this.m_ButtonPrevious);
            this.m_TabPageType.Controls.Add(this.m_ButtonNext);
            this.m_TabPageType.Controls.Add(this.panelContainer);
            this.m_TabPageType.Image = null;
            this.m_TabPageType.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_TabPageType, "m_TabPageType");
            this.m_TabPageType.Name = "m_TabPageType";
            this.m_TabPageType.ShowCloseButton = true;
            this.m_TabPageType.ThemesEnabled = true;
            // 
            // m_ButtonPrevious
            // 
            resources.ApplyResources(this.m_ButtonPrevious, "m_ButtonPrevious");
            this.m_ButtonPrevious.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.m_ButtonPrevious.ButtonType = Syncfusion.Windows.Forms.Tools.ButtonTypes.LeftNavigationButton;
            this.m_ButtonPrevious.Name = "m_ButtonPrevious";
            this.m_ButtonPrevious.UseVisualStyle = true;
            this.m_ButtonPrevious.Click += new System.EventHandler(this.OnButtonPreviousClick);
            // 
            // m_ButtonNext
            // 
            resources.ApplyResources(this.m_ButtonNext, "m_ButtonNext");
            this.m_ButtonNext.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.m_ButtonNext.ButtonType = Syncfusion.Windows.Forms.Tools.ButtonTypes.RightNavigationButton;
            this.m_ButtonNext.Name = "m_ButtonNext";
            this.m_ButtonNext.UseVisualStyle = true;
            this.m_ButtonNext.Click += new System.EventHandler(this.OnButtonNextClick);
            // 
            // m_TabPageReportVariable
            // 
            this.m_TabPageReportVariable.Controls.Add(this.m_ReportPanel);
            this.m_TabPageReportVariable.Image = null;
            this.m_TabPageReportVariable.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_TabPageReportVariable, "m_TabPageReportVariable");
            this.m_TabPageReportVariable.Name = "m_TabPageReportVariable";
            this.m_TabPageReportVariable.ShowCloseButton = true;
            this.m_TabPageReportVariable.ThemesEnabled = true;
            this.m_TabPageReportVariable.Validated += new System.EventHandler(this.OnReportVariablePageValidated);
            // 
            // m_ReportPanel
            // 
            resources.ApplyResources(this.m_ReportPanel, "m_ReportPanel");
            this.m_ReportPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_ReportPanel.Name = "m_ReportPanel";
            // 
            // m_TabPageStatistics
            // 
            this.m_TabPageStatistics.Controls.Add(this.m_StatisticsPanel);
            this.m_TabPageStatistics.Image = null;
            this.m_TabPageStatistics.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_TabPageStatistics, "m_TabPageStatistics");
            this.m_TabPageStatistics.Name = "m_TabPageStatistics";
            this.m_TabPageStatistics.ShowCloseButton = true;
            this.m_TabPageStatistics.ThemesEnabled = true;
            this.m_TabPageStatistics.Validated += new System.EventHandler(this.OnReportVariablePageValidated);
            // 
            // m_StatisticsPanel
            // 
            resources.ApplyResources(this.m_StatisticsPanel, "m_StatisticsPanel");
            this.m_StatisticsPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_StatisticsPanel.Controls.Add(this.m_StatisticsControl);
            this.m_StatisticsPanel.Name = "m_StatisticsPanel";
            // 
            // m_StatisticsControl
            // 
            resources.ApplyResources(this.m_StatisticsControl, "m_StatisticsControl");
            this.m_StatisticsControl.MinimumSize = new System.Drawing.Size(177, 194);
            this.m_StatisticsControl.Name = "m_StatisticsControl";
            this.m_StatisticsControl.Summary = Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Summaries.All;
            // 
            // buttonAdv1
            // 
            resources.ApplyResources(this.buttonAdv1, "buttonAdv1");
            this.buttonAdv1.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.buttonAdv1.ButtonType = Syncfusion.Windows.Forms.Tools.ButtonTypes.LeftNavigationButton;
            this.buttonAdv1.Name = "buttonAdv1";
            this.buttonAdv1.UseVisualStyle = true;
            // 
            // buttonAdv2
            // 
            resources.ApplyResources(this.buttonAdv2, "buttonAdv2");
            this.buttonAdv2.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.buttonAdv2.ButtonType = Syncfusion.Windows.Forms.Tools.ButtonTypes.RightNavigationButton;
            this.buttonAdv2.Name = "buttonAdv2";
            this.buttonAdv2.UseVisualStyle = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // m_ReportCardLayout
            // 
            this.m_ReportCardLayout.AutoLayout = false;
            this.m_ReportCardLayout.ContainerControl = this.m_ReportPanel;
            // 
            // ColumnPropertiesControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_TabControl);
            this.Name = "ColumnPropertiesControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.m_CardLayout)).EndInit();
            this.panelContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_TabControl)).EndInit();
            this.m_TabControl.ResumeLayout(false);
            this.m_TabPageFormat.ResumeLayout(false);
            this.m_TabPageFormat.PerformLayout();
            this.m_ToolStripEx.ResumeLayout(false);
            this.m_ToolStripEx.PerformLayout();
            this.m_TabPageType.ResumeLayout(false);
            this.m_TabPageReportVariable.ResumeLayout(false);
            this.m_TabPageStatistics.ResumeLayout(false);
            this.m_StatisticsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ReportCardLayout)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Component Designer Implementation
    }
}
