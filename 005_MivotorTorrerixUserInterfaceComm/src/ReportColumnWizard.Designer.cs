namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager {
  partial class ReportColumnWizard {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private global::System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing ) {
      if ( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ReportColumnWizard));
      this.m_WizardControl = new Syncfusion.Windows.Forms.Tools.WizardControl();
      this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.m_ReportColumnLabel = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.wizardContainer1 = new Syncfusion.Windows.Forms.Tools.WizardContainer();
      this.m_WizardControlSelectionPage = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
      this.m_CreateNewReportVariable = new System.Windows.Forms.RadioButton();
      this.m_SelectReportVariable = new System.Windows.Forms.RadioButton();
      this.m_ReportVariableBrowsePage = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
      this.m_WizardControlReportFormulaPage = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
      this.m_WizardControlStatisticsPage = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
      this.m_SimpleHelpManagerProvider = new Mivotor.Torrerix.Help.SimpleHelpManagerProvider(this.components);
      this.m_ResultFormulaControl = new Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.ResultFormulaControl(null);
      this.m_StatisticsControl = new Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Summary.StatisticsControl();
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl.GridBagLayout)).BeginInit();
      this.m_WizardControl.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).BeginInit();
      this.gradientPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.wizardContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControlSelectionPage)).BeginInit();
      this.m_WizardControlSelectionPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_ReportVariableBrowsePage)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControlReportFormulaPage)).BeginInit();
      this.m_WizardControlReportFormulaPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControlStatisticsPage)).BeginInit();
      this.m_WizardControlStatisticsPage.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_WizardControl
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WizardControl, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      this.m_WizardControl.BackButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.BackButton.Anchor")));
      this.m_WizardControl.BackButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.BackButton.ImeMode")));
      this.m_WizardControl.BackButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.BackButton.Location")));
      this.m_WizardControl.BackButton.Name = "backButton";
      this.m_WizardControl.BackButton.Text = resources.GetString("m_WizardControl.BackButton.Text");
      this.m_WizardControl.Banner = null;
      this.m_WizardControl.BannerPanel = this.gradientPanel1;
      this.m_WizardControl.CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.CancelButton.Anchor")));
      this.m_WizardControl.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_WizardControl.CancelButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.CancelButton.ImeMode")));
      this.m_WizardControl.CancelButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.CancelButton.Location")));
      this.m_WizardControl.CancelButton.Name = "cancelButton";
      this.m_WizardControl.CancelButton.Text = resources.GetString("m_WizardControl.CancelButton.Text");
      this.m_WizardControl.Controls.Add(this.wizardContainer1);
      this.m_WizardControl.Controls.Add(this.gradientPanel1);
      this.m_WizardControl.Description = label2;
      resources.ApplyResources(this.m_WizardControl, "m_WizardControl");
      this.m_WizardControl.FinishButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.FinishButton.Anchor")));
      this.m_WizardControl.FinishButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.m_WizardControl.FinishButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.FinishButton.ImeMode")));
      this.m_WizardControl.FinishButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.FinishButton.Location")));
      this.m_WizardControl.FinishButton.Name = "finishButton";
      this.m_WizardControl.FinishButton.Text = resources.GetString("m_WizardControl.FinishButton.Text");
      this.m_WizardControl.GridBagLayout.ContainerControl = this.m_WizardControl;
      this.m_WizardControl.HelpButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.HelpButton.ImeMode")));
      this.m_WizardControl.HelpButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.HelpButton.Location")));
      this.m_WizardControl.HelpButton.Name = "helpButton";
      this.m_WizardControl.HelpButton.Text = resources.GetString("m_WizardControl.HelpButton.Text");
      this.m_WizardControl.HelpButton.Visible = ((bool)(resources.GetObject("m_WizardControl.HelpButton.Visible")));
      this.m_WizardControl.Name = "m_WizardControl";
      this.m_WizardControl.NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.NextButton.Anchor")));
      this.m_WizardControl.NextButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.NextButton.ImeMode")));
      this.m_WizardControl.NextButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.NextButton.Location")));
      this.m_WizardControl.NextButton.Name = "nextButton";
      this.m_WizardControl.NextButton.Text = resources.GetString("m_WizardControl.NextButton.Text");
      this.m_WizardControl.NextButton.Visible = ((bool)(resources.GetObject("m_WizardControl.NextButton.Visible")));
      this.m_WizardControl.SelectedWizardPage = this.m_WizardControlStatisticsPage;
      this.m_WizardControl.Style = Syncfusion.Windows.Forms.Tools.Theme.Default;
      this.m_WizardControl.Title = this.m_ReportColumnLabel;
      this.m_WizardControl.WizardPageContainer = this.wizardContainer1;
      this.m_WizardControl.WizardPages = new Syncfusion.Windows.Forms.Tools.WizardControlPage[] {
        this.m_WizardControlSelectionPage,
        this.m_WizardControlReportFormulaPage,
        this.m_ReportVariableBrowsePage,
        this.m_WizardControlStatisticsPage};
      this.m_WizardControl.Finish += new System.EventHandler(this.OnCancelFinish);
      this.m_WizardControl.Cancel += new System.EventHandler(this.OnCancelFinish);
      this.m_WizardControl.Next += new System.EventHandler(this.OnNext);
      this.m_WizardControl.AfterPageSelect += new Syncfusion.Windows.Forms.Tools.Wizard.WizardPageSelectEventHandler(this.AfterPageSelect);
      // 
      // gradientPanel1
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.gradientPanel1, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      this.gradientPanel1.Controls.Add(this.pictureBox1);
      this.gradientPanel1.Controls.Add(this.m_ReportColumnLabel);
      this.gradientPanel1.Controls.Add(this.label2);
      resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
      this.gradientPanel1.Name = "gradientPanel1";
      // 
      // pictureBox1
      // 
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.pictureBox1, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      // 
      // m_ReportColumnLabel
      // 
      resources.ApplyResources(this.m_ReportColumnLabel, "m_ReportColumnLabel");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ReportColumnLabel, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      this.m_ReportColumnLabel.Name = "m_ReportColumnLabel";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.label2, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      this.label2.Name = "label2";
      // 
      // wizardContainer1
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.wizardContainer1, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      this.wizardContainer1.Controls.Add(this.m_WizardControlSelectionPage);
      this.wizardContainer1.Controls.Add(this.m_WizardControlReportFormulaPage);
      this.wizardContainer1.Controls.Add(this.m_ReportVariableBrowsePage);
      this.wizardContainer1.Controls.Add(this.m_WizardControlStatisticsPage);
      resources.ApplyResources(this.wizardContainer1, "wizardContainer1");
      this.wizardContainer1.Name = "wizardContainer1";
      // 
      // m_WizardControlSelectionPage
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WizardControlSelectionPage, (Mivotor.Torrerix.Help.HelpTopicId)(963));
      this.m_WizardControlSelectionPage.BackVisible = false;
      this.m_WizardControlSelectionPage.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_WizardControlSelectionPage.Controls.Add(this.m_CreateNewReportVariable);
      this.m_WizardControlSelectionPage.Controls.Add(this.m_SelectReportVariable);
      resources.ApplyResources(this.m_WizardControlSelectionPage, "m_WizardControlSelectionPage");
      this.m_WizardControlSelectionPage.FinishEnabled = false;
      this.m_WizardControlSelectionPage.FinishVisible = false;
      this.m_WizardControlSelectionPage.FullPage = false;
      this.m_WizardControlSelectionPage.HelpVisible = false;
      this.m_WizardControlSelectionPage.LayoutName = "Card1";
      this.m_WizardControlSelectionPage.Name = "m_WizardControlSelectionPage";
      this.m_WizardControlSelectionPage.NextPage = this.m_ReportVariableBrowsePage;
      this.m_WizardControlSelectionPage.PreviousPage = null;
      // 
      // m_CreateNewReportVariable
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CreateNewReportVariable, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      resources.ApplyResources(this.m_CreateNewReportVariable, "m_CreateNewReportVariable");
      this.m_CreateNewReportVariable.Checked = true;
      this.m_CreateNewReportVariable.Name = "m_CreateNewReportVariable";
      this.m_CreateNewReportVariable.TabStop = true;
      this.m_CreateNewReportVariable.UseVisualStyleBackColor = true;
      this.m_CreateNewReportVariable.Click += new System.EventHandler(this.OnCreateNewReportVariable);
      // 
      // m_SelectReportVariable
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_SelectReportVariable, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      resources.ApplyResources(this.m_SelectReportVariable, "m_SelectReportVariable");
      this.m_SelectReportVariable.Name = "m_SelectReportVariable";
      this.m_SelectReportVariable.UseVisualStyleBackColor = true;
      this.m_SelectReportVariable.Click += new System.EventHandler(this.OnSelectReportVariable);
      // 
      // m_ReportVariableBrowsePage
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ReportVariableBrowsePage, (Mivotor.Torrerix.Help.HelpTopicId)(964));
      this.m_ReportVariableBrowsePage.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_ReportVariableBrowsePage.CancelOverFinish = false;
      resources.ApplyResources(this.m_ReportVariableBrowsePage, "m_ReportVariableBrowsePage");
      this.m_ReportVariableBrowsePage.FullPage = false;
      this.m_ReportVariableBrowsePage.HelpVisible = false;
      this.m_ReportVariableBrowsePage.LayoutName = "Card3";
      this.m_ReportVariableBrowsePage.Name = "m_ReportVariableBrowsePage";
      this.m_ReportVariableBrowsePage.NextPage = null;
      this.m_ReportVariableBrowsePage.NextVisible = false;
      this.m_ReportVariableBrowsePage.PreviousPage = this.m_WizardControlSelectionPage;
      this.m_ReportVariableBrowsePage.FinishClick += new System.EventHandler(this.OnReportVariableBrowseFinish);
      this.m_ReportVariableBrowsePage.PageLoad += new System.EventHandler(this.OnReportVariableBrowseLoad);
      // 
      // m_WizardControlReportFormulaPage
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WizardControlReportFormulaPage, (Mivotor.Torrerix.Help.HelpTopicId)(965));
      this.m_WizardControlReportFormulaPage.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_WizardControlReportFormulaPage.Controls.Add(this.m_ResultFormulaControl);
      resources.ApplyResources(this.m_WizardControlReportFormulaPage, "m_WizardControlReportFormulaPage");
      this.m_WizardControlReportFormulaPage.FinishEnabled = false;
      this.m_WizardControlReportFormulaPage.FinishVisible = false;
      this.m_WizardControlReportFormulaPage.FullPage = false;
      this.m_WizardControlReportFormulaPage.HelpVisible = false;
      this.m_WizardControlReportFormulaPage.LayoutName = "Card2";
      this.m_WizardControlReportFormulaPage.Name = "m_WizardControlReportFormulaPage";
      this.m_WizardControlReportFormulaPage.NextPage = this.m_WizardControlStatisticsPage;
      this.m_WizardControlReportFormulaPage.PreviousPage = this.m_WizardControlSelectionPage;
      // 
      // m_WizardControlStatisticsPage
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WizardControlStatisticsPage, (Mivotor.Torrerix.Help.HelpTopicId)(966));
      this.m_WizardControlStatisticsPage.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_WizardControlStatisticsPage.CancelOverFinish = false;
      this.m_WizardControlStatisticsPage.Controls.Add(this.m_StatisticsControl);
      resources.ApplyResources(this.m_WizardControlStatisticsPage, "m_WizardControlStatisticsPage");
      this.m_WizardControlStatisticsPage.FullPage = false;
      this.m_WizardControlStatisticsPage.HelpVisible = false;
      this.m_WizardControlStatisticsPage.LayoutName = "Card4";
      this.m_WizardControlStatisticsPage.Name = "m_WizardControlStatisticsPage";
      this.m_WizardControlStatisticsPage.NextPage = null;
      this.m_WizardControlStatisticsPage.NextVisible = false;
      this.m_WizardControlStatisticsPage.PreviousPage = this.m_WizardControlReportFormulaPage;
      this.m_WizardControlStatisticsPage.FinishClick += new System.EventHandler(this.OnReportFormulaFinish);
      this.m_WizardControlStatisticsPage.PageLoad += new System.EventHandler(this.OnStatisticsPageLoad);
      // 
      // m_ResultFormulaControl
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ResultFormulaControl, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      this.m_ResultFormulaControl.Component = null;
      this.m_ResultFormulaControl.Context = null;
      this.m_ResultFormulaControl.FixedChannel = null;
      resources.ApplyResources(this.m_ResultFormulaControl, "m_ResultFormulaControl");
      this.m_ResultFormulaControl.Name = "m_ResultFormulaControl";
      this.m_ResultFormulaControl.ResultColumnModel = null;
      // 
      // m_StatisticsControl
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_StatisticsControl, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      resources.ApplyResources(this.m_StatisticsControl, "m_StatisticsControl");
      this.m_StatisticsControl.Name = "m_StatisticsControl";
      this.m_StatisticsControl.Summary = Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Summaries.All;
      // 
      // ReportColumnWizard
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, (Mivotor.Torrerix.Help.HelpTopicId)(0));
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.CancelButton = this.m_WizardControl.CancelButton;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.m_WizardControl);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ReportColumnWizard";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelp);
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl.GridBagLayout)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl)).EndInit();
      this.m_WizardControl.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).EndInit();
      this.gradientPanel1.ResumeLayout(false);
      this.gradientPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.wizardContainer1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControlSelectionPage)).EndInit();
      this.m_WizardControlSelectionPage.ResumeLayout(false);
      this.m_WizardControlSelectionPage.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_ReportVariableBrowsePage)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControlReportFormulaPage)).EndInit();
      this.m_WizardControlReportFormulaPage.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_WizardControlStatisticsPage)).EndInit();
      this.m_WizardControlStatisticsPage.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private Syncfusion.Windows.Forms.Tools.WizardControl m_WizardControl;
    private System.Windows.Forms.PictureBox pictureBox1;
    private Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
    private System.Windows.Forms.Label m_ReportColumnLabel;
    private System.Windows.Forms.Label label2;
    private Syncfusion.Windows.Forms.Tools.WizardContainer wizardContainer1;
    private Syncfusion.Windows.Forms.Tools.WizardControlPage m_WizardControlReportFormulaPage;
    private Syncfusion.Windows.Forms.Tools.WizardControlPage m_WizardControlStatisticsPage;
    private Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Summary.StatisticsControl m_StatisticsControl;
    private Syncfusion.Windows.Forms.Tools.WizardControlPage m_WizardControlSelectionPage;
    private System.Windows.Forms.RadioButton m_CreateNewReportVariable;
    private System.Windows.Forms.RadioButton m_SelectReportVariable;
    private Syncfusion.Windows.Forms.Tools.WizardControlPage m_ReportVariableBrowsePage;
    private Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.ResultFormulaControl m_ResultFormulaControl;
    private Mivotor.Torrerix.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
  }
}
