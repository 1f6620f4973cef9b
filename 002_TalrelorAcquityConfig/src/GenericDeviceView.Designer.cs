namespace Talrelor.Acquity.Config
{
    partial class GenericDeviceView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericDeviceView));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_LaModuleName = new System.Windows.Forms.Label();
            this.m_ChannelDataGrid = new System.Windows.Forms.DataGridView();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_3dPanel = new System.Windows.Forms.Panel();
            this.tebo3dMethodEnableElem = new System.Windows.Forms.TextBox();
            this.la3DFieldAcqMethodEnable = new System.Windows.Forms.Label();
            this.tebo3dDisplayName = new System.Windows.Forms.TextBox();
            this.la3DFieldAcqDisplayName = new System.Windows.Forms.Label();
            this.la3DFielSettings = new System.Windows.Forms.Label();
            this.m_TeboModuleName = new System.Windows.Forms.TextBox();
            this.la2DChannelSettings = new System.Windows.Forms.Label();
            this.laActiveErr = new System.Windows.Forms.Label();
            this.displayNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chanTypeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.signalFactorDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.unitDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.minimumDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.maximumDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.channelActiveMethodElementDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.acquityDisplayNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.channelCfgDataBindingObjectBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelDataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.m_3dPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.channelCfgDataBindingObjectBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LaModuleName
            // 
            resources.ApplyResources(this.m_LaModuleName, "m_LaModuleName");
            this.m_LaModuleName.Name = "m_LaModuleName";
            // 
            // m_ChannelDataGrid
            // 
            this.m_ChannelDataGrid.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.m_ChannelDataGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.m_ChannelDataGrid, "m_ChannelDataGrid");
            this.m_ChannelDataGrid.AutoGenerateColumns = false;
            this.m_ChannelDataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.m_ChannelDataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.m_ChannelDataGrid.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.m_ChannelDataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.m_ChannelDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_ChannelDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.displayNameDataGridViewTextBoxColumn,
            this.chanTypeDataGridViewTextBoxColumn,
            this.signalFactorDataGridViewTextBoxColumn,
            this.unitDataGridViewTextBoxColumn,
            this.minimumDataGridViewTextBoxColumn,
            this.maximumDataGridViewTextBoxColumn,
            this.channelActiveMethodElementDataGridViewTextBoxColumn,
            this.acquityDisplayNameDataGridViewTextBoxColumn});
            this.m_ChannelDataGrid.DataSource = this.channelCfgDataBindingObjectBindingSource;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.m_ChannelDataGrid.DefaultCellStyle = dataGridViewCellStyle3;
            this.m_ChannelDataGrid.MinimumSize = new System.Drawing.Size(350, 150);
            this.m_ChannelDataGrid.Name = "m_ChannelDataGrid";
            this.m_ChannelDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_ChannelDataGrid.StandardTab = true;
            this.m_ChannelDataGrid.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.ChannelGrid_CellMouseLeave);
            this.m_ChannelDataGrid.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.m_ChannelDataGrid_RowValidating);
            this.m_ChannelDataGrid.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_ChannelDataGrid_CellValidated);
            this.m_ChannelDataGrid.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.ChannelGrid_CellMouseMove);
            this.m_ChannelDataGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.m_ChannelDataGrid_CellValidating);
            this.m_ChannelDataGrid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.ChannelGrid_CellEndEdit);
            this.m_ChannelDataGrid.RowValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_ChannelDataGrid_RowValidated);
            this.m_ChannelDataGrid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.ChannelGrid_CellPainting);
            this.m_ChannelDataGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.m_ChannelDataGrid_DataError);
            this.m_ChannelDataGrid.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.m_ChannelDataGrid_RowsRemoved);
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_3dPanel
            // 
            resources.ApplyResources(this.m_3dPanel, "m_3dPanel");
            this.m_3dPanel.Controls.Add(this.tebo3dMethodEnableElem);
            this.m_3dPanel.Controls.Add(this.la3DFieldAcqMethodEnable);
            this.m_3dPanel.Controls.Add(this.tebo3dDisplayName);
            this.m_3dPanel.Controls.Add(this.la3DFieldAcqDisplayName);
            this.m_3dPanel.Controls.Add(this.la3DFielSettings);
            this.m_3dPanel.MinimumSize = new System.Drawing.Size(350, 75);
            this.m_3dPanel.Name = "m_3dPanel";
            // 
            // tebo3dMethodEnableElem
            // 
            resources.ApplyResources(this.tebo3dMethodEnableElem, "tebo3dMethodEnableElem");
            this.tebo3dMethodEnableElem.Name = "tebo3dMethodEnableElem";
            this.tebo3dMethodEnableElem.Validated += new System.EventHandler(this.tebo3dMethodEnableElem_Validated);
            this.tebo3dMethodEnableElem.Validating += new System.ComponentModel.CancelEventHandler(this.tebo3dMethodEnableElem_Validating);
            // 
            // la3DFieldAcqMethodEnable
            // 
            resources.ApplyResources(this.la3DFieldAcqMethodEnable, "la3DFieldAcqMethodEnable");
            this.la3DFieldAcqMethodEnable.Name = "la3DFieldAcqMethodEnable";
            // 
            // tebo3dDisplayName
            // 
            resources.ApplyResources(this.tebo3dDisplayName, "tebo3dDisplayName");
            this.tebo3dDisplayName.Name = "tebo3dDisplayName";
            this.tebo3dDisplayName.Validated += new System.EventHandler(this.tebo3dDisplayName_Validated);
            this.tebo3dDisplayName.Validating += new System.ComponentModel.CancelEventHandler(this.tebo3dDisplayName_Validating);
            // 
            // la3DFieldAcqDisplayName
            // 
            resources.ApplyResources(this.la3DFieldAcqDisplayName, "la3DFieldAcqDisplayName");
            this.la3DFieldAcqDisplayName.Name = "la3DFieldAcqDisplayName";
            // 
            // la3DFielSettings
            // 
            resources.ApplyResources(this.la3DFielSettings, "la3DFielSettings");
            this.la3DFielSettings.Name = "la3DFielSettings";
            // 
            // m_TeboModuleName
            // 
            resources.ApplyResources(this.m_TeboModuleName, "m_TeboModuleName");
            this.m_TeboModuleName.Name = "m_TeboModuleName";
            this.m_TeboModuleName.Validated += new System.EventHandler(this.teboModuleName_Validated);
            this.m_TeboModuleName.Validating += new System.ComponentModel.CancelEventHandler(this.teboModuleName_Validating);
            // 
            // la2DChannelSettings
            // 
            resources.ApplyResources(this.la2DChannelSettings, "la2DChannelSettings");
            this.la2DChannelSettings.Name = "la2DChannelSettings";
            // 
            // laActiveErr
            // 
            resources.ApplyResources(this.laActiveErr, "laActiveErr");
            this.laActiveErr.Name = "laActiveErr";
            // 
            // displayNameDataGridViewTextBoxColumn
            // 
            this.displayNameDataGridViewTextBoxColumn.DataPropertyName = "DisplayName";
            resources.ApplyResources(this.displayNameDataGridViewTextBoxColumn, "displayNameDataGridViewTextBoxColumn");
            this.displayNameDataGridViewTextBoxColumn.Name = "displayNameDataGridViewTextBoxColumn";
            // 
            // chanTypeDataGridViewTextBoxColumn
            // 
            this.chanTypeDataGridViewTextBoxColumn.DataPropertyName = "ChanType";
            resources.ApplyResources(this.chanTypeDataGridViewTextBoxColumn, "chanTypeDataGridViewTextBoxColumn");
            this.chanTypeDataGridViewTextBoxColumn.Name = "chanTypeDataGridViewTextBoxColumn";
            // 
            // signalFactorDataGridViewTextBoxColumn
            // 
            this.signalFactorDataGridViewTextBoxColumn.DataPropertyName = "SignalFactor";
            resources.ApplyResources(this.signalFactorDataGridViewTextBoxColumn, "signalFactorDataGridViewTextBoxColumn");
            this.signalFactorDataGridViewTextBoxColumn.Name = "signalFactorDataGridViewTextBoxColumn";
            // 
            // unitDataGridViewTextBoxColumn
            // 
            this.unitDataGridViewTextBoxColumn.DataPropertyName = "Unit";
            resources.ApplyResources(this.unitDataGridViewTextBoxColumn, "unitDataGridViewTextBoxColumn");
            this.unitDataGridViewTextBoxColumn.Name = "unitDataGridViewTextBoxColumn";
            // 
            // minimumDataGridViewTextBoxColumn
            // 
            this.minimumDataGridViewTextBoxColumn.DataPropertyName = "Minimum";
            resources.ApplyResources(this.minimumDataGridViewTextBoxColumn, "minimumDataGridViewTextBoxColumn");
            this.minimumDataGridViewTextBoxColumn.Name = "minimumDataGridViewTextBoxColumn";
            // 
            // maximumDataGridViewTextBoxColumn
            // 
            this.maximumDataGridViewTextBoxColumn.DataPropertyName = "Maximum";
            resources.ApplyResources(this.maximumDataGridViewTextBoxColumn, "maximumDataGridViewTextBoxColumn");
            this.maximumDataGridViewTextBoxColumn.Name = "maximumDataGridViewTextBoxColumn";
            // 
            // channelActiveMethodElementDataGridViewTextBoxColumn
            // 
            this.channelActiveMethodElementDataGridViewTextBoxColumn.DataPropertyName = "ChannelActiveMethodElement";
            resources.ApplyResources(this.channelActiveMethodElementDataGridViewTextBoxColumn, "channelActiveMethodElementDataGridViewTextBoxColumn");
            this.channelActiveMethodElementDataGridViewTextBoxColumn.Name = "channelActiveMethodElementDataGridViewTextBoxColumn";
            // 
            // acquityDisplayNameDataGridViewTextBoxColumn
            // 
            this.acquityDisplayNameDataGridViewTextBoxColumn.DataPropertyName = "AcquityDisplayName";
            resources.ApplyResources(this.acquityDisplayNameDataGridViewTextBoxColumn, "acquityDisplayNameDataGridViewTextBoxColumn");
            this.acquityDisplayNameDataGridViewTextBoxColumn.Name = "acquityDisplayNameDataGridViewTextBoxColumn";
            // 
            // channelCfgDataBindingObjectBindingSource
            // 
            this.channelCfgDataBindingObjectBindingSource.DataSource = typeof(Talrelor.Acquity.Config.ChannelCfgDataBindingObject);
            // 
            // GenericDeviceView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.laActiveErr);
            this.Controls.Add(this.la2DChannelSettings);
            this.Controls.Add(this.m_3dPanel);
            this.Controls.Add(this.m_TeboModuleName);
            this.Controls.Add(this.m_ChannelDataGrid);
            this.Controls.Add(this.m_LaModuleName);
            this.Name = "GenericDeviceView";
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelDataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.m_3dPanel.ResumeLayout(false);
            this.m_3dPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.channelCfgDataBindingObjectBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_LaModuleName;
        private System.Windows.Forms.DataGridView m_ChannelDataGrid;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.Panel m_3dPanel;
        private System.Windows.Forms.TextBox tebo3dMethodEnableElem;
        private System.Windows.Forms.Label la3DFieldAcqMethodEnable;
        private System.Windows.Forms.TextBox tebo3dDisplayName;
        private System.Windows.Forms.Label la3DFieldAcqDisplayName;
        private System.Windows.Forms.Label la3DFielSettings;
        private System.Windows.Forms.TextBox m_TeboModuleName;
        private System.Windows.Forms.Label la2DChannelSettings;
        private System.Windows.Forms.Label laActiveErr;
        private System.Windows.Forms.BindingSource channelCfgDataBindingObjectBindingSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn displayNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn chanTypeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn signalFactorDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn unitDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn minimumDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn maximumDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn channelActiveMethodElementDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn acquityDisplayNameDataGridViewTextBoxColumn;
    }
}
