namespace Talrelor.Acquity.Config
{
	partial class DumpWindow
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DumpWindow));
			this.m_TalrelorEditorPanel = new System.Windows.Forms.Panel();
			this.m_MethodEditor = new AxInstrumentEditorControlEDITMGRLib.AxInstrumentEditorControlEditMgr();
			this.budumpConfig = new System.Windows.Forms.Button();
			this.buDumpDetailedStatus = new System.Windows.Forms.Button();
			this.buDumpMethod = new System.Windows.Forms.Button();
			this.buDumpSupportedPlates = new System.Windows.Forms.Button();
			this.laPath = new System.Windows.Forms.Label();
			this.teboDumpPath = new System.Windows.Forms.TextBox();
			this.buSelectPath = new System.Windows.Forms.Button();
			this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.m_SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.buDispActiveChan = new System.Windows.Forms.Button();
			this.buDumpActiveChannels = new System.Windows.Forms.Button();
			this.m_TalrelorEditorPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_MethodEditor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_TalrelorEditorPanel
			// 
			resources.ApplyResources(this.m_TalrelorEditorPanel, "m_TalrelorEditorPanel");
			this.m_TalrelorEditorPanel.Controls.Add(this.m_MethodEditor);
			this.m_TalrelorEditorPanel.Name = "m_TalrelorEditorPanel";
			// 
			// m_MethodEditor
			// 
			resources.ApplyResources(this.m_MethodEditor, "m_MethodEditor");
			this.m_MethodEditor.Name = "m_MethodEditor";
			this.m_MethodEditor.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("m_MethodEditor.OcxState")));
			// 
			// budumpConfig
			// 
			resources.ApplyResources(this.budumpConfig, "budumpConfig");
			this.budumpConfig.Name = "budumpConfig";
			this.budumpConfig.UseVisualStyleBackColor = true;
			this.budumpConfig.Click += new System.EventHandler(this.budumpConfig_Click);
			// 
			// buDumpDetailedStatus
			// 
			resources.ApplyResources(this.buDumpDetailedStatus, "buDumpDetailedStatus");
			this.buDumpDetailedStatus.Name = "buDumpDetailedStatus";
			this.buDumpDetailedStatus.UseVisualStyleBackColor = true;
			this.buDumpDetailedStatus.Click += new System.EventHandler(this.buDumpDetailedStatus_Click);
			// 
			// buDumpMethod
			// 
			resources.ApplyResources(this.buDumpMethod, "buDumpMethod");
			this.buDumpMethod.Name = "buDumpMethod";
			this.buDumpMethod.UseVisualStyleBackColor = true;
			this.buDumpMethod.Click += new System.EventHandler(this.buDumpMethod_Click);
			// 
			// buDumpSupportedPlates
			// 
			resources.ApplyResources(this.buDumpSupportedPlates, "buDumpSupportedPlates");
			this.buDumpSupportedPlates.Name = "buDumpSupportedPlates";
			this.buDumpSupportedPlates.UseVisualStyleBackColor = true;
			this.buDumpSupportedPlates.Click += new System.EventHandler(this.buDumpSupportedPlates_Click);
			// 
			// laPath
			// 
			resources.ApplyResources(this.laPath, "laPath");
			this.laPath.Name = "laPath";
			// 
			// teboDumpPath
			// 
			resources.ApplyResources(this.teboDumpPath, "teboDumpPath");
			this.teboDumpPath.Name = "teboDumpPath";
			// 
			// buSelectPath
			// 
			resources.ApplyResources(this.buSelectPath, "buSelectPath");
			this.buSelectPath.Name = "buSelectPath";
			this.buSelectPath.UseVisualStyleBackColor = true;
			this.buSelectPath.Click += new System.EventHandler(this.buSelectPath_Click);
			// 
			// m_ErrorProvider
			// 
			this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_ErrorProvider.ContainerControl = this;
			// 
			// m_SaveFileDialog
			// 
			resources.ApplyResources(this.m_SaveFileDialog, "m_SaveFileDialog");
			// 
			// buDispActiveChan
			// 
			resources.ApplyResources(this.buDispActiveChan, "buDispActiveChan");
			this.buDispActiveChan.Name = "buDispActiveChan";
			this.buDispActiveChan.UseVisualStyleBackColor = true;
			this.buDispActiveChan.Click += new System.EventHandler(this.buDispActiveChan_Click);
			// 
			// buDumpActiveChannels
			// 
			resources.ApplyResources(this.buDumpActiveChannels, "buDumpActiveChannels");
			this.buDumpActiveChannels.Name = "buDumpActiveChannels";
			this.buDumpActiveChannels.UseVisualStyleBackColor = true;
			this.buDumpActiveChannels.Click += new System.EventHandler(this.buDumpActiveChannels_Click);
			// 
			// DumpWindow
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buSelectPath);
			this.Controls.Add(this.teboDumpPath);
			this.Controls.Add(this.laPath);
			this.Controls.Add(this.buDumpSupportedPlates);
			this.Controls.Add(this.buDumpActiveChannels);
			this.Controls.Add(this.buDumpMethod);
			this.Controls.Add(this.buDispActiveChan);
			this.Controls.Add(this.buDumpDetailedStatus);
			this.Controls.Add(this.budumpConfig);
			this.Controls.Add(this.m_TalrelorEditorPanel);
			this.Name = "DumpWindow";
			this.m_TalrelorEditorPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_MethodEditor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Panel m_TalrelorEditorPanel;
		private System.Windows.Forms.Button budumpConfig;
		private System.Windows.Forms.Button buDumpDetailedStatus;
		private System.Windows.Forms.Button buDumpMethod;
		private System.Windows.Forms.Button buDumpSupportedPlates;
		private System.Windows.Forms.Label laPath;
		private System.Windows.Forms.TextBox teboDumpPath;
		private System.Windows.Forms.Button buSelectPath;
		private AxInstrumentEditorControlEDITMGRLib.AxInstrumentEditorControlEditMgr m_MethodEditor;
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
		private System.Windows.Forms.SaveFileDialog m_SaveFileDialog;
		private System.Windows.Forms.Button buDispActiveChan;
		private System.Windows.Forms.Button buDumpActiveChannels;
	}
}
