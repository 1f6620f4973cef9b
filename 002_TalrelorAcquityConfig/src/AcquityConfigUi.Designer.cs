namespace Talrelor.Acquity.Config
{
    partial class AcquityConfigUi
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcquityConfigUi));
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.buHelp = new System.Windows.Forms.Button();
            this.buCancel = new System.Windows.Forms.Button();
            this.buFinish = new System.Windows.Forms.Button();
            this.buBack = new System.Windows.Forms.Button();
            this.buNext = new System.Windows.Forms.Button();
            this.m_WizardPagePanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // buHelp
            // 
            resources.ApplyResources(this.buHelp, "buHelp");
            this.buHelp.Name = "buHelp";
            this.buHelp.UseVisualStyleBackColor = true;
            this.buHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buCancel
            // 
            resources.ApplyResources(this.buCancel, "buCancel");
            this.buCancel.CausesValidation = false;
            this.buCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buCancel.Name = "buCancel";
            this.buCancel.UseVisualStyleBackColor = true;
            this.buCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buFinish
            // 
            resources.ApplyResources(this.buFinish, "buFinish");
            this.buFinish.Name = "buFinish";
            this.buFinish.UseVisualStyleBackColor = true;
            this.buFinish.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buBack
            // 
            resources.ApplyResources(this.buBack, "buBack");
            this.buBack.CausesValidation = false;
            this.buBack.Name = "buBack";
            this.buBack.UseVisualStyleBackColor = true;
            this.buBack.Click += new System.EventHandler(this.OnClickBack);
            // 
            // buNext
            // 
            resources.ApplyResources(this.buNext, "buNext");
            this.buNext.CausesValidation = false;
            this.buNext.Name = "buNext";
            this.buNext.UseVisualStyleBackColor = true;
            this.buNext.Click += new System.EventHandler(this.OnClickNext);
            // 
            // m_WizardPagePanel
            // 
            resources.ApplyResources(this.m_WizardPagePanel, "m_WizardPagePanel");
            this.m_WizardPagePanel.Name = "m_WizardPagePanel";
            // 
            // AcquityConfigUi
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buCancel;
            this.Controls.Add(this.m_WizardPagePanel);
            this.Controls.Add(this.buFinish);
            this.Controls.Add(this.buNext);
            this.Controls.Add(this.buBack);
            this.Controls.Add(this.buCancel);
            this.Controls.Add(this.buHelp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AcquityConfigUi";
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Config_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.Button buHelp;
        private System.Windows.Forms.Button buCancel;
        private System.Windows.Forms.Button buFinish;
        private System.Windows.Forms.Button buNext;
        private System.Windows.Forms.Button buBack;
        private System.Windows.Forms.Panel m_WizardPagePanel;
    }
}
