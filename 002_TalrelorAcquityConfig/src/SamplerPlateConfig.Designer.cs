namespace Talrelor.Acquity.Config
{
    partial class SamplerPlateConfig
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SamplerPlateConfig));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.checkBoSampleOrganizer = new System.Windows.Forms.CheckBox();
            this.m_PlateGrid = new System.Windows.Forms.DataGridView();
            this.platePositionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.plateNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.plateBindingContainerBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.laNumPlates = new System.Windows.Forms.Label();
            this.teboNumOfPlates = new System.Windows.Forms.TextBox();
            this.m_ErrProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_checkBoxAllowChangingPlates = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_PlateGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.plateBindingContainerBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoSampleOrganizer
            // 
            resources.ApplyResources(this.checkBoSampleOrganizer, "checkBoSampleOrganizer");
            this.checkBoSampleOrganizer.Name = "checkBoSampleOrganizer";
            this.checkBoSampleOrganizer.UseVisualStyleBackColor = true;
            this.checkBoSampleOrganizer.CheckedChanged += new System.EventHandler(this.checkBoSampleOrganizer_CheckedChanged);
            // 
            // m_PlateGrid
            // 
            this.m_PlateGrid.AllowUserToAddRows = false;
            this.m_PlateGrid.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.m_PlateGrid, "m_PlateGrid");
            this.m_PlateGrid.AutoGenerateColumns = false;
            this.m_PlateGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_PlateGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.platePositionDataGridViewTextBoxColumn,
            this.plateNameDataGridViewTextBoxColumn});
            this.m_PlateGrid.DataSource = this.plateBindingContainerBindingSource;
            this.m_PlateGrid.Name = "m_PlateGrid";
            this.m_PlateGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToFirstHeader;
            this.m_PlateGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_PlateGrid.ShowEditingIcon = false;
            // 
            // platePositionDataGridViewTextBoxColumn
            // 
            this.platePositionDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.platePositionDataGridViewTextBoxColumn.DataPropertyName = "PlatePosition";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.PeachPuff;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            this.platePositionDataGridViewTextBoxColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this.platePositionDataGridViewTextBoxColumn.FillWeight = 30F;
            resources.ApplyResources(this.platePositionDataGridViewTextBoxColumn, "platePositionDataGridViewTextBoxColumn");
            this.platePositionDataGridViewTextBoxColumn.Name = "platePositionDataGridViewTextBoxColumn";
            this.platePositionDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // plateNameDataGridViewTextBoxColumn
            // 
            this.plateNameDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.plateNameDataGridViewTextBoxColumn.DataPropertyName = "PlateName";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.PeachPuff;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            this.plateNameDataGridViewTextBoxColumn.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.plateNameDataGridViewTextBoxColumn, "plateNameDataGridViewTextBoxColumn");
            this.plateNameDataGridViewTextBoxColumn.Name = "plateNameDataGridViewTextBoxColumn";
            // 
            // plateBindingContainerBindingSource
            // 
            this.plateBindingContainerBindingSource.DataSource = typeof(PlateBindingObject);
            // 
            // laNumPlates
            // 
            resources.ApplyResources(this.laNumPlates, "laNumPlates");
            this.laNumPlates.Name = "laNumPlates";
            // 
            // teboNumOfPlates
            // 
            resources.ApplyResources(this.teboNumOfPlates, "teboNumOfPlates");
            this.teboNumOfPlates.Name = "teboNumOfPlates";
            this.teboNumOfPlates.TextChanged += new System.EventHandler(this.teboNumOfPlates_TextChanged);
            // 
            // m_ErrProvider
            // 
            this.m_ErrProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_ErrProvider.ContainerControl = this;
            // 
            // m_checkBoxAllowChangingPlates
            // 
            resources.ApplyResources(this.m_checkBoxAllowChangingPlates, "m_checkBoxAllowChangingPlates");
            this.m_checkBoxAllowChangingPlates.Name = "m_checkBoxAllowChangingPlates";
            this.m_checkBoxAllowChangingPlates.UseVisualStyleBackColor = true;
            // 
            // SamplerPlateConfig
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_checkBoxAllowChangingPlates);
            this.Controls.Add(this.teboNumOfPlates);
            this.Controls.Add(this.laNumPlates);
            this.Controls.Add(this.m_PlateGrid);
            this.Controls.Add(this.checkBoSampleOrganizer);
            this.Name = "SamplerPlateConfig";
            this.Validated += new System.EventHandler(this.SamplerPlateConfig_Validated);
            ((System.ComponentModel.ISupportInitialize)(this.m_PlateGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.plateBindingContainerBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoSampleOrganizer;
        private System.Windows.Forms.DataGridView m_PlateGrid;
        private System.Windows.Forms.Label laNumPlates;
        private System.Windows.Forms.TextBox teboNumOfPlates;
        private System.Windows.Forms.ErrorProvider m_ErrProvider;
        private System.Windows.Forms.BindingSource plateBindingContainerBindingSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn platePositionDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn plateNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.CheckBox m_checkBoxAllowChangingPlates;
    }
}
