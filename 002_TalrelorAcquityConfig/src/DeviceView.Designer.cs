namespace Talrelor.Acquity.Config
{
	partial class DeviceView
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceView));
			this.m_DevicePropertiesPanel = new System.Windows.Forms.SplitContainer();
			this.m_FlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.m_SamplerPlateConfigControl = new SamplerPlateConfig();
			this.m_PanelToClone = new System.Windows.Forms.Panel();
			this.teboModuleName = new System.Windows.Forms.TextBox();
			this.laModuleName = new System.Windows.Forms.Label();
			this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.m_DevicePropertiesPanel.Panel1.SuspendLayout();
			this.m_DevicePropertiesPanel.Panel2.SuspendLayout();
			this.m_DevicePropertiesPanel.SuspendLayout();
			this.m_PanelToClone.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_DevicePropertiesPanel
			// 
			resources.ApplyResources(this.m_DevicePropertiesPanel, "m_DevicePropertiesPanel");
			this.m_DevicePropertiesPanel.Name = "m_DevicePropertiesPanel";
			// 
			// m_DevicePropertiesPanel.Panel1
			// 
			resources.ApplyResources(this.m_DevicePropertiesPanel.Panel1, "m_DevicePropertiesPanel.Panel1");
			this.m_DevicePropertiesPanel.Panel1.Controls.Add(this.m_FlowLayoutPanel);
			// 
			// m_DevicePropertiesPanel.Panel2
			// 
			resources.ApplyResources(this.m_DevicePropertiesPanel.Panel2, "m_DevicePropertiesPanel.Panel2");
			this.m_DevicePropertiesPanel.Panel2.Controls.Add(this.m_SamplerPlateConfigControl);
			// 
			// m_FlowLayoutPanel
			// 
			resources.ApplyResources(this.m_FlowLayoutPanel, "m_FlowLayoutPanel");
			this.m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
			// 
			// m_SamplerPlateConfigControl
			// 
			this.m_SamplerPlateConfigControl.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.m_SamplerPlateConfigControl, "m_SamplerPlateConfigControl");
			this.m_SamplerPlateConfigControl.Name = "m_SamplerPlateConfigControl";
			// 
			// m_PanelToClone
			// 
			resources.ApplyResources(this.m_PanelToClone, "m_PanelToClone");
			this.m_PanelToClone.Controls.Add(this.teboModuleName);
			this.m_PanelToClone.Controls.Add(this.laModuleName);
			this.m_PanelToClone.Name = "m_PanelToClone";
			this.m_PanelToClone.SizeChanged += new System.EventHandler(this.m_PanelToClone_SizeChanged);
			// 
			// teboModuleName
			// 
			resources.ApplyResources(this.teboModuleName, "teboModuleName");
			this.teboModuleName.Name = "teboModuleName";
			this.teboModuleName.Validated += new System.EventHandler(this.teboModuleName_Validated);
			this.teboModuleName.Validating += new System.ComponentModel.CancelEventHandler(this.teboModuleName_Validating);
			// 
			// laModuleName
			// 
			resources.ApplyResources(this.laModuleName, "laModuleName");
			this.laModuleName.Name = "laModuleName";
			// 
			// m_ErrorProvider
			// 
			this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_ErrorProvider.ContainerControl = this;
			// 
			// DeviceView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_DevicePropertiesPanel);
			this.Controls.Add(this.m_PanelToClone);
			this.Name = "DeviceView";
			this.Validated += new System.EventHandler(this.DeviceView_Validated);
			this.m_DevicePropertiesPanel.Panel1.ResumeLayout(false);
			this.m_DevicePropertiesPanel.Panel2.ResumeLayout(false);
			this.m_DevicePropertiesPanel.ResumeLayout(false);
			this.m_PanelToClone.ResumeLayout(false);
			this.m_PanelToClone.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel m_PanelToClone;
		private System.Windows.Forms.TextBox teboModuleName;
		private System.Windows.Forms.Label laModuleName;
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
		private SamplerPlateConfig m_SamplerPlateConfigControl;
		private System.Windows.Forms.SplitContainer m_DevicePropertiesPanel;
		private System.Windows.Forms.FlowLayoutPanel m_FlowLayoutPanel;
	}
}
