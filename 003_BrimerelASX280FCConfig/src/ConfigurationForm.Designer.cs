using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.ASX280FC.Config.Properties;

namespace Brimerel.ASX280FC.Config
{
	partial class ConfigurationForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationForm));
            this.labelDeviceName = new System.Windows.Forms.Label();
            this.textboxDeviceName = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkSimulationMode = new System.Windows.Forms.CheckBox();
            this.labelSerialPort = new System.Windows.Forms.Label();
            this.labelMaxNumOfChannels = new System.Windows.Forms.Label();
            this.numericupdownMaximumNumberChannels = new System.Windows.Forms.NumericUpDown();
            this.buttonHelp = new System.Windows.Forms.Button();
            this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.comboboxSerialPort = new System.Windows.Forms.ComboBox();
            this.labelRangeNumberOfDetChannels = new System.Windows.Forms.Label();
            this.checkEnableLogging = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericupdownMaximumNumberChannels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDeviceName
            // 
            resources.ApplyResources(this.labelDeviceName, "labelDeviceName");
            this.labelDeviceName.Name = "labelDeviceName";
            // 
            // textboxDeviceName
            // 
            resources.ApplyResources(this.textboxDeviceName, "textboxDeviceName");
            this.textboxDeviceName.Name = "textboxDeviceName";
            this.textboxDeviceName.TextChanged += new System.EventHandler(this.textboxDeviceName_TextChanged);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // checkSimulationMode
            // 
            resources.ApplyResources(this.checkSimulationMode, "checkSimulationMode");
            this.checkSimulationMode.Name = "checkSimulationMode";
            this.checkSimulationMode.UseVisualStyleBackColor = true;
            this.checkSimulationMode.CheckedChanged += new System.EventHandler(this.checkSimulationMode_CheckedChanged);
            // 
            // labelSerialPort
            // 
            resources.ApplyResources(this.labelSerialPort, "labelSerialPort");
            this.labelSerialPort.Name = "labelSerialPort";
            // 
            // labelMaxNumOfChannels
            // 
            resources.ApplyResources(this.labelMaxNumOfChannels, "labelMaxNumOfChannels");
            this.labelMaxNumOfChannels.Name = "labelMaxNumOfChannels";
            // 
            // numericupdownMaximumNumberChannels
            // 
            resources.ApplyResources(this.numericupdownMaximumNumberChannels, "numericupdownMaximumNumberChannels");
            this.numericupdownMaximumNumberChannels.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.numericupdownMaximumNumberChannels.Name = "numericupdownMaximumNumberChannels";
            this.numericupdownMaximumNumberChannels.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // comboboxSerialPort
            // 
            this.comboboxSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxSerialPort.FormattingEnabled = true;
            resources.ApplyResources(this.comboboxSerialPort, "comboboxSerialPort");
            this.comboboxSerialPort.Name = "comboboxSerialPort";
            // 
            // labelRangeNumberOfDetChannels
            // 
            resources.ApplyResources(this.labelRangeNumberOfDetChannels, "labelRangeNumberOfDetChannels");
            this.labelRangeNumberOfDetChannels.Name = "labelRangeNumberOfDetChannels";
            // 
            // checkEnableLogging
            // 
            resources.ApplyResources(this.checkEnableLogging, "checkEnableLogging");
            this.checkEnableLogging.Name = "checkEnableLogging";
            this.checkEnableLogging.UseVisualStyleBackColor = true;
            // 
            // ConfigurationForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.checkEnableLogging);
            this.Controls.Add(this.labelRangeNumberOfDetChannels);
            this.Controls.Add(this.comboboxSerialPort);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.numericupdownMaximumNumberChannels);
            this.Controls.Add(this.labelMaxNumOfChannels);
            this.Controls.Add(this.labelSerialPort);
            this.Controls.Add(this.checkSimulationMode);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textboxDeviceName);
            this.Controls.Add(this.labelDeviceName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ConfigurationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConfigurationForm_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.numericupdownMaximumNumberChannels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private Label labelDeviceName;
		private TextBox textboxDeviceName;
		private Button buttonOK;
		private Button buttonCancel;
        private CheckBox checkSimulationMode;
        private Label labelSerialPort;
        private Label labelMaxNumOfChannels;
        private NumericUpDown numericupdownMaximumNumberChannels;
        private Button buttonHelp;
        private ErrorProvider _errorProvider;
        private ComboBox comboboxSerialPort;
        private Label labelRangeNumberOfDetChannels;
        private CheckBox checkEnableLogging;
	}
}
