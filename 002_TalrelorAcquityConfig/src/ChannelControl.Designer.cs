namespace Talrelor.Acquity.Config
{
    partial class ChannelControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelControl));
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_LaChanName = new System.Windows.Forms.Label();
            this.m_ChannelNameTebo = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_LaChanName
            // 
            resources.ApplyResources(this.m_LaChanName, "m_LaChanName");
            this.m_LaChanName.Name = "m_LaChanName";
            // 
            // m_ChannelNameTebo
            // 
            resources.ApplyResources(this.m_ChannelNameTebo, "m_ChannelNameTebo");
            this.m_ChannelNameTebo.Name = "m_ChannelNameTebo";
            // 
            // ChannelControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ChannelNameTebo);
            this.Controls.Add(this.m_LaChanName);
            this.Name = "ChannelControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.Label m_LaChanName;
        private System.Windows.Forms.TextBox m_ChannelNameTebo;
    }
}
