namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    partial class ReportVariablesBrowser
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportVariablesBrowser));
            this.m_ReportFields = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_Browse = new System.Windows.Forms.Button();
            this.m_TextBoxContainerType = new System.Windows.Forms.TextBox();
            this.m_LabelContainerType = new System.Windows.Forms.Label();
            this.m_CardPanel = new System.Windows.Forms.Panel();
            this.m_ErrorLabel = new System.Windows.Forms.Label();
            this.m_SimpleHelpManagerProvider = new Mivotor.Torrerix.Help.SimpleHelpManagerProvider(this.components);
            this.m_LayoutManager = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_ReportFields)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.m_CardPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_LayoutManager)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ReportFields
            // 
            resources.ApplyResources(this.m_ReportFields, "m_ReportFields");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ReportFields, Mivotor.Torrerix.Help.HelpTopicId.None);
            this.m_ReportFields.BackColor = System.Drawing.SystemColors.Window;
            this.m_LayoutManager.SetCardName(this.m_ReportFields, resources.GetString("m_ReportFields.CardName"));
            this.m_ReportFields.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.None;
            this.m_ReportFields.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Silver;
            this.m_ReportFields.IsDynamicData = false;
            this.m_ReportFields.MinimumSize = new System.Drawing.Size(509, 301);
            this.m_LayoutManager.SetMinimumSize(this.m_ReportFields, ((System.Drawing.Size)(resources.GetObject("m_ReportFields.MinimumSize"))));
            this.m_ReportFields.Name = "m_ReportFields";
            this.m_ReportFields.NestedTableGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_ReportFields.Office2007ScrollBars = true;
            this.m_ReportFields.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Managed;
            this.m_LayoutManager.SetPreferredSize(this.m_ReportFields, ((System.Drawing.Size)(resources.GetObject("m_ReportFields.PreferredSize"))));
            this.m_ReportFields.TableOptions.DefaultColumnWidth = 60;
            this.m_ReportFields.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_ReportFields.TopLevelGroupOptions.ShowCaption = false;
            this.m_ReportFields.VersionInfo = "6.303.0.30";
            // 
            // formBackgroundPanel1
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Torrerix.Help.HelpTopicId.None);
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.m_Browse);
            this.formBackgroundPanel1.Controls.Add(this.m_TextBoxContainerType);
            this.formBackgroundPanel1.Controls.Add(this.m_LabelContainerType);
            this.formBackgroundPanel1.Controls.Add(this.m_CardPanel);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            // 
            // m_Browse
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_Browse, Mivotor.Torrerix.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_Browse, "m_Browse");
            this.m_Browse.Name = "m_Browse";
            this.m_Browse.UseVisualStyleBackColor = true;
            this.m_Browse.Click += new System.EventHandler(this.OnBrowse);
            // 
            // m_TextBoxContainerType
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TextBoxContainerType, Mivotor.Torrerix.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_TextBoxContainerType, "m_TextBoxContainerType");
            this.m_TextBoxContainerType.Name = "m_TextBoxContainerType";
            this.m_TextBoxContainerType.ReadOnly = true;
            this.m_TextBoxContainerType.TextChanged += new System.EventHandler(this.OnContainerTextChanged);
            this.m_TextBoxContainerType.MouseHover += new System.EventHandler(this.OnMouseHoverTextBox);
            // 
            // m_LabelContainerType
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelContainerType, Mivotor.Torrerix.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_LabelContainerType, "m_LabelContainerType");
            this.m_LabelContainerType.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelContainerType.Name = "m_LabelContainerType";
            // 
            // m_CardPanel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CardPanel, Mivotor.Torrerix.Help.HelpTopicId.None);
            this.m_CardPanel.Controls.Add(this.m_ErrorLabel);
            this.m_CardPanel.Controls.Add(this.m_ReportFields);
            resources.ApplyResources(this.m_CardPanel, "m_CardPanel");
            this.m_CardPanel.Name = "m_CardPanel";
            // 
            // m_ErrorLabel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ErrorLabel, Mivotor.Torrerix.Help.HelpTopicId.None);
            this.m_ErrorLabel.BackColor = System.Drawing.SystemColors.Window;
            this.m_ErrorLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_LayoutManager.SetCardName(this.m_ErrorLabel, resources.GetString("m_ErrorLabel.CardName"));
            resources.ApplyResources(this.m_ErrorLabel, "m_ErrorLabel");
            this.m_ErrorLabel.MinimumSize = new System.Drawing.Size(35, 13);
            this.m_LayoutManager.SetMinimumSize(this.m_ErrorLabel, ((System.Drawing.Size)(resources.GetObject("m_ErrorLabel.MinimumSize"))));
            this.m_ErrorLabel.Name = "m_ErrorLabel";
            this.m_LayoutManager.SetPreferredSize(this.m_ErrorLabel, ((System.Drawing.Size)(resources.GetObject("m_ErrorLabel.PreferredSize"))));
            // 
            // m_LayoutManager
            // 
            this.m_LayoutManager.ContainerControl = this.m_CardPanel;
            resources.ApplyResources(this.m_LayoutManager, "m_LayoutManager");
            // 
            // ReportVariablesBrowser
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Torrerix.Help.HelpTopicId.ReportVariablesBrowser);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "ReportVariablesBrowser";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.m_ReportFields)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            this.m_CardPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_LayoutManager)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_ReportFields;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private Mivotor.Torrerix.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private System.Windows.Forms.Panel m_CardPanel;
        private Syncfusion.Windows.Forms.Tools.CardLayout m_LayoutManager;
        private System.Windows.Forms.Label m_ErrorLabel;
        private System.Windows.Forms.Label m_LabelContainerType;
        private System.Windows.Forms.Button m_Browse;
        private System.Windows.Forms.TextBox m_TextBoxContainerType;
        private System.Windows.Forms.ToolTip m_ToolTip;
    }
}
