using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Torrerix.CustomVariableManager;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Summary;
using Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager {
  /// <summary>
  /// Class ReportColumnWizard
  /// </summary>
  public partial class ReportColumnWizard : Syncfusion.Windows.Forms.Office2007Form {
    /// <summary>
    /// The m_ report variables browser
    /// </summary>
    private ReportVariablesBrowser m_ReportVariablesBrowser;

    /// <summary>
    /// The m_ report column
    /// </summary>
    private ReportColumn m_ReportColumn;
    /// <summary>
    /// The m_ container type text
    /// </summary>
    private string m_ContainerTypeText;
    /// <summary>
    /// The m_ container type
    /// </summary>
    private CustomFieldContext m_ContainerType;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportColumnWizard" /> class.
    /// </summary>
    /// <param name="sequence">The sequence.</param>
    public ReportColumnWizard(ISequence sequence) {
      InitializeComponent();

      // The browser is created here rather than in the designer. It sits at the title label's
      // position on the browse page, so it must be added after InitializeComponent has created
      // that page.
      m_ReportVariablesBrowser = new ReportVariablesBrowser { Location = m_ReportColumnLabel.Location };
      m_ReportVariableBrowsePage.Controls.Add(m_ReportVariablesBrowser);
      m_CreateNewReportVariable.Text =
          global::Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties.Resources.
              NewReportVariableText;
      // The designer constructs the formula control with null, so the sequence is supplied here.
      m_ResultFormulaControl.Sequence = sequence;
    }

    /// <summary>
    /// Gets or sets the context.
    /// </summary>
    /// <value>The context.</value>
    public IReportObject Context {
      get {
        return m_ResultFormulaControl.Context;
      }
      set {
        if (m_ResultFormulaControl.Context != value) {
          m_ResultFormulaControl.Context = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets the type of the container.
    /// </summary>
    /// <value>The type of the container.</value>
    public CustomFieldContext ContainerType {
      get {
        return m_ContainerType;
      }
      set {
        if (m_ContainerType != value) {
          m_ContainerType = value;
          // Both texts are built only when the value differs from the current one. A new instance
          // holds default(CustomFieldContext), so assigning that value leaves m_ContainerTypeText
          // null.
          string contaierTypeText = m_ContainerType.GetEnumDescription().ToLowerInvariant();
          m_ContainerTypeText = string.Format(CultureInfo.CurrentCulture, global::Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties.Resources.ContainerType, contaierTypeText);
          if (m_WizardControlSelectionPage != m_WizardControlStatisticsPage) {
              m_WizardControlSelectionPage.Description = string.Format(CultureInfo.CurrentCulture, global::Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties.Resources.SelectionPageDescription, contaierTypeText);
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the report variable unit map and name map.
    /// </summary>
    /// <value>The unit map.</value>
    public Func<Uri, ReportCallbackValues> ReportVariableInfo { get; set; }

    /// <summary>
    /// Gets/sets report data source.
    /// </summary>
    public IDataSource DataSource { get; set; }

    /// <summary>
    /// Gets/sets report fields that are existing.
    /// </summary>
    public IEnumerable<ReportColumn> FilteredFields { get; set; }

    /// <summary>
    /// Gets/sets context source.
    /// </summary>
    public String ContextSource { get; set; }

    /// <summary>
    /// Statisticses summary enum.
    /// </summary>
    public Summaries Summary {
      get {
        return m_StatisticsControl.Summary;
      }
      set {
        if (m_StatisticsControl.Summary != value) {
          m_StatisticsControl.Summary = value;
        }
      }
    }

    /// <summary>
    /// Gets the fixed channel.
    /// </summary>
    /// <value>The fixed channel.</value>
    public String FixedChannel {
      get {
        return m_ResultFormulaControl.FixedChannel;
      }
    }

    /// <summary>
    /// Gets the component.
    /// </summary>
    /// <value>The component.</value>
    public String Component {
      get {
        return m_ResultFormulaControl.Component;
      }
    }

    /// <summary>
    /// Gets the editor to be added into ReportVariablesBrowser control or create or edit new report variable.
    /// </summary>
    /// <value>The editor.</value>
    public FormulaColumnViewModel Editor {
      get {
        return m_ResultFormulaControl.ColumnViewModel;
      }
    }

    /// <summary>
    /// Gets the selected report fields.
    /// </summary>
    /// <value>The selected report fields.</value>
    public IList<ReportColumn> SelectedReportFields {
      get {
        return m_ReportVariablesBrowser.SelectedReportFields;
      }
    }

    /// <summary>
    /// Creates the default result column.
    /// </summary>
    private void CreateDefaultResultColumn() {
      // The column is created once. Clicking the radio again keeps earlier edits instead of
      // resetting them.
      if (m_ReportColumn == null) {
        m_ReportColumn = ReportColumn.DefaultReportColumn;
        // The model is assigned before ColumnViewModel is read, so the view model is filled from
        // this column. Its Summary is then copied into the statistics control.
        m_ResultFormulaControl.ResultColumnModel = m_ReportColumn;
        m_ReportColumn.UpdateFormulaColumnViewModel(m_ResultFormulaControl.ColumnViewModel);
        Summary = m_ReportColumn.Summary;
      }
    }

    #region Event Handlers

    /// <summary>
    /// Called when [cancel finish].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnCancelFinish(Object sender, EventArgs e) {
      // Finish and Cancel both only close the form. The outcome is carried by the buttons'
      // DialogResult, which is OK for Finish and Cancel for Cancel.
      this.Close();
    }

    /// <summary>
    /// Called when [next].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnNext(Object sender, EventArgs e) {
      // Both of these pages have no NextPage and hide Next. The buttons are reordered to Back,
      // Finish, Cancel, Cancel follows Finish in tab order, and Finish gets focus.
      if (m_WizardControl.SelectedPage == m_WizardControlStatisticsPage ||
          m_WizardControl.SelectedPage == m_ReportVariableBrowsePage) {
        m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.BackButton).GridPosX = 0;
        m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.FinishButton).GridPosX = 1;
        m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.CancelButton).GridPosX = 2;
        m_WizardControl.CancelButton.TabIndex = m_WizardControl.FinishButton.TabIndex + 1;
        m_WizardControl.FinishButton.Focus();
      }
    }

    /// <summary>
    /// Called when [statistics page load].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnStatisticsPageLoad(Object sender, EventArgs e) {
      m_StatisticsControl.ApplyStatisticsSetting();
    }

    /// <summary>
    /// Called when [report variable browse load].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnReportVariableBrowseLoad(Object sender, EventArgs e) {
      // These values are pushed every time the page loads, and Initialize runs again each time.
      // Callers must set them before the browse page is shown.
      m_ReportVariablesBrowser.DataSource = DataSource;
      m_ReportVariablesBrowser.ContainerType = ContainerType;
      m_ReportVariablesBrowser.ReportVariableInfo = ReportVariableInfo;
      m_ReportVariablesBrowser.ContextSource = ContextSource;
      m_ReportVariablesBrowser.Initialize(FilteredFields);
    }

    /// <summary>
    /// Called when [create new report variable].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnCreateNewReportVariable(Object sender, EventArgs e) {
      // Only a click changes navigation. The designer leaves the selection page's NextPage on the
      // browse page even though this radio starts checked.
      m_WizardControl.SelectedWizardPage.NextPage = m_WizardControlReportFormulaPage;
      // OnReportFormulaFinish does nothing while m_ReportColumn is null, so the column must exist
      // before the formula page is reached.
      CreateDefaultResultColumn();
    }

    /// <summary>
    /// Called when [select report variable].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnSelectReportVariable(Object sender, EventArgs e) {
      // This stays null until ContainerType has been assigned a value that differs from the
      // current one.
      m_ReportVariableBrowsePage.Description = m_ContainerTypeText;
      m_WizardControl.SelectedWizardPage.NextPage = m_ReportVariableBrowsePage;
    }

    /// <summary>
    /// Called when [report variable browse finish].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnReportVariableBrowseFinish(Object sender, EventArgs e) {
      if (m_ReportVariablesBrowser != null) {
        m_ReportVariablesBrowser.AddSelectedReportVariables();
      }
    }

    /// <summary>
    /// Called when [report formula finish].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnReportFormulaFinish(Object sender, EventArgs e) {
      if (m_ReportVariablesBrowser != null && m_ReportColumn != null) {
        // Summary is read from the statistics control at Finish, so the column takes the user's
        // last choice.
        m_ReportColumn.UpdateFrom(m_ResultFormulaControl.ColumnViewModel, m_ResultFormulaControl.FixedChannel,
                                  m_ResultFormulaControl.Component, Summary);

        // The new column is handed out through SelectedReportFields, the same list that holds
        // variables picked on the browse page.
        m_ReportVariablesBrowser.SelectedReportFields.Add(m_ReportColumn);
        m_StatisticsControl.SaveStatisticsSettings();
      }
    }

    #endregion

    #region Help System

    /// <summary>
    /// Called when [help].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
    private void OnHelp(Object sender, System.ComponentModel.CancelEventArgs e) {
      // The topic follows the page on screen, so each page opens its own help.
      HelpTopicId id = m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(m_WizardControl.SelectedPage);
      m_SimpleHelpManagerProvider.Manager.DisplayTopicId(this, id);
      // Cancelling stops the form's default help-cursor mode after the topic has been shown.
      e.Cancel = true;
    }

    /// <summary>
    /// Called when [after page select].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="Syncfusion.Windows.Forms.Tools.WizardPageSelectEventArgs"/> instance containing the event data.</param>
    private void AfterPageSelect(System.Object sender, Syncfusion.Windows.Forms.Tools.WizardPageSelectEventArgs e) {
      // The wizard control's topic is kept in step with the current page, so help requested on the
      // wizard itself matches the page shown.
      m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_WizardControl, m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(m_WizardControl.SelectedPage));
    }

    #endregion
  }
}
