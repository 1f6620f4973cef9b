namespace Talrelor.Acquity.Config
{
  partial class CommonSettingsPage
  {
    private System.ComponentModel.IContainer components;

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonSettingsPage));
      this.m_GroupBoxDemoMode = new System.Windows.Forms.GroupBox();
      this.m_LabelDemoFileName = new System.Windows.Forms.Label();
      this.m_ComboBoxDemoFileName = new System.Windows.Forms.ComboBox();
      this.m_LaSystemName = new System.Windows.Forms.Label();
      this.m_TeboSystemName = new System.Windows.Forms.TextBox();
      this.m_LaConfigSysComp = new System.Windows.Forms.Label();
      this.m_LaPumps = new System.Windows.Forms.Label();
      this.m_LaSampler = new System.Windows.Forms.Label();
      this.m_LaColManagers = new System.Windows.Forms.Label();
      this.m_LaDetectors = new System.Windows.Forms.Label();
      this.m_GroupBoxMode = new System.Windows.Forms.GroupBox();
      this.m_RbDemoOff = new System.Windows.Forms.RadioButton();
      this.m_RbDemoRead = new System.Windows.Forms.RadioButton();
      this.m_RbDemoWrite = new System.Windows.Forms.RadioButton();
      this.m_LaDemoFileName = new System.Windows.Forms.Label();
      this.m_CoboDemoFile = new System.Windows.Forms.ComboBox();
      this.m_BuLaunchConsole = new System.Windows.Forms.Button();
      this.m_CoboPumps = new System.Windows.Forms.ComboBox();
      this.m_CoboColumns = new System.Windows.Forms.ComboBox();
      this.m_CoboSamplers = new System.Windows.Forms.ComboBox();
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_BuDumpInfos = new System.Windows.Forms.Button();
      this.laSystemPressureUnit = new System.Windows.Forms.Label();
      this.m_CoboPressUnit = new System.Windows.Forms.ComboBox();
      this.m_TimerCheckConsoleRunning = new System.Windows.Forms.Timer(this.components);
      this.m_SystemNameErrProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_ConsoleErrProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_DemoModeErrProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_DetectorCheckBoxList = new System.Windows.Forms.CheckedListBox();
      this.checkBoxRequest3DLicense = new System.Windows.Forms.CheckBox();
      this.m_GroupBoxDemoMode.SuspendLayout();
      this.m_GroupBoxMode.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_SystemNameErrProvider)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ConsoleErrProvider)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_DemoModeErrProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // m_GroupBoxDemoMode
      // 
      this.m_GroupBoxDemoMode.Controls.Add(this.m_LabelDemoFileName);
      this.m_GroupBoxDemoMode.Controls.Add(this.m_ComboBoxDemoFileName);
      resources.ApplyResources(this.m_GroupBoxDemoMode, "m_GroupBoxDemoMode");
      this.m_GroupBoxDemoMode.Name = "m_GroupBoxDemoMode";
      this.m_GroupBoxDemoMode.TabStop = false;
      // 
      // m_LabelDemoFileName
      // 
      resources.ApplyResources(this.m_LabelDemoFileName, "m_LabelDemoFileName");
      this.m_LabelDemoFileName.Name = "m_LabelDemoFileName";
      // 
      // m_ComboBoxDemoFileName
      // 
      this.m_ComboBoxDemoFileName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_ComboBoxDemoFileName.FormattingEnabled = true;
      resources.ApplyResources(this.m_ComboBoxDemoFileName, "m_ComboBoxDemoFileName");
      this.m_ComboBoxDemoFileName.Name = "m_ComboBoxDemoFileName";
      // 
      // m_LaSystemName
      // 
      resources.ApplyResources(this.m_LaSystemName, "m_LaSystemName");
      this.m_LaSystemName.Name = "m_LaSystemName";
      // 
      // m_TeboSystemName
      // 
      resources.ApplyResources(this.m_TeboSystemName, "m_TeboSystemName");
      this.m_TeboSystemName.Name = "m_TeboSystemName";
      this.m_TeboSystemName.Validating += new System.ComponentModel.CancelEventHandler(this.teboSystemName_Validating);
      this.m_TeboSystemName.Validated += new System.EventHandler(this.m_TeboSystemName_Validated);
      // 
      // m_LaConfigSysComp
      // 
      resources.ApplyResources(this.m_LaConfigSysComp, "m_LaConfigSysComp");
      this.m_LaConfigSysComp.Name = "m_LaConfigSysComp";
      // 
      // m_LaPumps
      // 
      resources.ApplyResources(this.m_LaPumps, "m_LaPumps");
      this.m_LaPumps.Name = "m_LaPumps";
      // 
      // m_LaSampler
      // 
      resources.ApplyResources(this.m_LaSampler, "m_LaSampler");
      this.m_LaSampler.Name = "m_LaSampler";
      // 
      // m_LaColManagers
      // 
      resources.ApplyResources(this.m_LaColManagers, "m_LaColManagers");
      this.m_LaColManagers.Name = "m_LaColManagers";
      // 
      // m_LaDetectors
      // 
      resources.ApplyResources(this.m_LaDetectors, "m_LaDetectors");
      this.m_LaDetectors.Name = "m_LaDetectors";
      // 
      // m_GroupBoxMode
      // 
      resources.ApplyResources(this.m_GroupBoxMode, "m_GroupBoxMode");
      this.m_GroupBoxMode.Controls.Add(this.m_RbDemoOff);
      this.m_GroupBoxMode.Controls.Add(this.m_RbDemoRead);
      this.m_GroupBoxMode.Controls.Add(this.m_RbDemoWrite);
      this.m_GroupBoxMode.Controls.Add(this.m_LaDemoFileName);
      this.m_GroupBoxMode.Controls.Add(this.m_CoboDemoFile);
      this.m_GroupBoxMode.Name = "m_GroupBoxMode";
      this.m_GroupBoxMode.TabStop = false;
      // 
      // m_RbDemoOff
      // 
      resources.ApplyResources(this.m_RbDemoOff, "m_RbDemoOff");
      this.m_RbDemoOff.Name = "m_RbDemoOff";
      this.m_RbDemoOff.TabStop = true;
      this.m_RbDemoOff.UseVisualStyleBackColor = true;
      this.m_RbDemoOff.CheckedChanged += new System.EventHandler(this.rbDemoOff_CheckedChanged);
      // 
      // m_RbDemoRead
      // 
      resources.ApplyResources(this.m_RbDemoRead, "m_RbDemoRead");
      this.m_RbDemoRead.Name = "m_RbDemoRead";
      this.m_RbDemoRead.TabStop = true;
      this.m_RbDemoRead.UseVisualStyleBackColor = true;
      this.m_RbDemoRead.CheckedChanged += new System.EventHandler(this.rbDemoRead_CheckedChanged);
      // 
      // m_RbDemoWrite
      // 
      resources.ApplyResources(this.m_RbDemoWrite, "m_RbDemoWrite");
      this.m_RbDemoWrite.Name = "m_RbDemoWrite";
      this.m_RbDemoWrite.TabStop = true;
      this.m_RbDemoWrite.UseVisualStyleBackColor = true;
      this.m_RbDemoWrite.CheckedChanged += new System.EventHandler(this.rbDemoWrite_CheckedChanged);
      // 
      // m_LaDemoFileName
      // 
      resources.ApplyResources(this.m_LaDemoFileName, "m_LaDemoFileName");
      this.m_LaDemoFileName.Name = "m_LaDemoFileName";
      // 
      // m_CoboDemoFile
      // 
      resources.ApplyResources(this.m_CoboDemoFile, "m_CoboDemoFile");
      this.m_CoboDemoFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_CoboDemoFile.FormattingEnabled = true;
      this.m_CoboDemoFile.Name = "m_CoboDemoFile";
      this.m_CoboDemoFile.Validating += new System.ComponentModel.CancelEventHandler(this.m_CoboDemoFile_Validating);
      // 
      // m_BuLaunchConsole
      // 
      resources.ApplyResources(this.m_BuLaunchConsole, "m_BuLaunchConsole");
      this.m_BuLaunchConsole.Name = "m_BuLaunchConsole";
      this.m_BuLaunchConsole.UseVisualStyleBackColor = true;
      this.m_BuLaunchConsole.Click += new System.EventHandler(this.buLaunchConsole_Click);
      // 
      // m_CoboPumps
      // 
      resources.ApplyResources(this.m_CoboPumps, "m_CoboPumps");
      this.m_CoboPumps.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_CoboPumps.FormattingEnabled = true;
      this.m_CoboPumps.Name = "m_CoboPumps";
      this.m_CoboPumps.SelectedIndexChanged += new System.EventHandler(this.DeviceCobo_SelectedIndexChanged);
      // 
      // m_CoboColumns
      // 
      resources.ApplyResources(this.m_CoboColumns, "m_CoboColumns");
      this.m_CoboColumns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_CoboColumns.FormattingEnabled = true;
      this.m_CoboColumns.Name = "m_CoboColumns";
      this.m_CoboColumns.SelectedIndexChanged += new System.EventHandler(this.DeviceCobo_SelectedIndexChanged);
      // 
      // m_CoboSamplers
      // 
      resources.ApplyResources(this.m_CoboSamplers, "m_CoboSamplers");
      this.m_CoboSamplers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_CoboSamplers.FormattingEnabled = true;
      this.m_CoboSamplers.Name = "m_CoboSamplers";
      this.m_CoboSamplers.SelectedIndexChanged += new System.EventHandler(this.DeviceCobo_SelectedIndexChanged);
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // m_BuDumpInfos
      // 
      resources.ApplyResources(this.m_BuDumpInfos, "m_BuDumpInfos");
      this.m_BuDumpInfos.Name = "m_BuDumpInfos";
      this.m_BuDumpInfos.UseVisualStyleBackColor = true;
      this.m_BuDumpInfos.Click += new System.EventHandler(this.buDumpInfos_Click);
      // 
      // laSystemPressureUnit
      // 
      resources.ApplyResources(this.laSystemPressureUnit, "laSystemPressureUnit");
      this.laSystemPressureUnit.Name = "laSystemPressureUnit";
      // 
      // m_CoboPressUnit
      // 
      resources.ApplyResources(this.m_CoboPressUnit, "m_CoboPressUnit");
      this.m_CoboPressUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_CoboPressUnit.FormattingEnabled = true;
      this.m_CoboPressUnit.Name = "m_CoboPressUnit";
      // 
      // m_TimerCheckConsoleRunning
      // 
      this.m_TimerCheckConsoleRunning.Interval = 500;
      this.m_TimerCheckConsoleRunning.Tick += new System.EventHandler(this.m_TimerCheckConsoleRunning_Tick);
      // 
      // m_SystemNameErrProvider
      // 
      this.m_SystemNameErrProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this.m_SystemNameErrProvider.ContainerControl = this;
      // 
      // m_ConsoleErrProvider
      // 
      this.m_ConsoleErrProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this.m_ConsoleErrProvider.ContainerControl = this;
      // 
      // m_DemoModeErrProvider
      // 
      this.m_DemoModeErrProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this.m_DemoModeErrProvider.ContainerControl = this;
      // 
      // m_DetectorCheckBoxList
      // 
      resources.ApplyResources(this.m_DetectorCheckBoxList, "m_DetectorCheckBoxList");
      this.m_DetectorCheckBoxList.CheckOnClick = true;
      this.m_DetectorCheckBoxList.FormattingEnabled = true;
      this.m_DetectorCheckBoxList.Name = "m_DetectorCheckBoxList";
      this.m_DetectorCheckBoxList.SelectedIndexChanged += new System.EventHandler(this.DeviceCobo_SelectedIndexChanged);
      // 
      // checkBoxRequest3DLicense
      // 
      resources.ApplyResources(this.checkBoxRequest3DLicense, "checkBoxRequest3DLicense");
      this.checkBoxRequest3DLicense.Name = "checkBoxRequest3DLicense";
      this.checkBoxRequest3DLicense.UseVisualStyleBackColor = true;
      // 
      // CommonSettingsPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
      this.Controls.Add(this.checkBoxRequest3DLicense);
      this.Controls.Add(this.m_DetectorCheckBoxList);
      this.Controls.Add(this.m_CoboPressUnit);
      this.Controls.Add(this.laSystemPressureUnit);
      this.Controls.Add(this.m_CoboSamplers);
      this.Controls.Add(this.m_CoboColumns);
      this.Controls.Add(this.m_CoboPumps);
      this.Controls.Add(this.m_LaSystemName);
      this.Controls.Add(this.m_TeboSystemName);
      this.Controls.Add(this.m_LaConfigSysComp);
      this.Controls.Add(this.m_LaPumps);
      this.Controls.Add(this.m_LaSampler);
      this.Controls.Add(this.m_LaColManagers);
      this.Controls.Add(this.m_LaDetectors);
      this.Controls.Add(this.m_GroupBoxMode);
      this.Controls.Add(this.m_BuDumpInfos);
      this.Controls.Add(this.m_BuLaunchConsole);
      this.Name = "CommonSettingsPage";
      this.Load += new System.EventHandler(this.CommonSettingsPage_Load);
      this.Enter += new System.EventHandler(this.CommonSettingsPage_Enter);
      this.Validating += new System.ComponentModel.CancelEventHandler(this.CommonSettingsPage_Validating);
      this.Validated += new System.EventHandler(this.CommonSettingsPage_Validated);
      this.m_GroupBoxDemoMode.ResumeLayout(false);
      this.m_GroupBoxDemoMode.PerformLayout();
      this.m_GroupBoxMode.ResumeLayout(false);
      this.m_GroupBoxMode.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_SystemNameErrProvider)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ConsoleErrProvider)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_DemoModeErrProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.GroupBox m_GroupBoxDemoMode;
    private System.Windows.Forms.Label m_LabelDemoFileName;
    private System.Windows.Forms.ComboBox m_ComboBoxDemoFileName;
    private System.Windows.Forms.Label m_LaSystemName;
    private System.Windows.Forms.TextBox m_TeboSystemName;
    private System.Windows.Forms.Label m_LaConfigSysComp;
    private System.Windows.Forms.Label m_LaPumps;
    private System.Windows.Forms.Label m_LaSampler;
    private System.Windows.Forms.Label m_LaColManagers;
    private System.Windows.Forms.Label m_LaDetectors;
    private System.Windows.Forms.GroupBox m_GroupBoxMode;
    private System.Windows.Forms.RadioButton m_RbDemoOff;
    private System.Windows.Forms.RadioButton m_RbDemoRead;
    private System.Windows.Forms.RadioButton m_RbDemoWrite;
    private System.Windows.Forms.Label m_LaDemoFileName;
    private System.Windows.Forms.ComboBox m_CoboDemoFile;
    private System.Windows.Forms.Button m_BuLaunchConsole;
    private System.Windows.Forms.ComboBox m_CoboPumps;
    private System.Windows.Forms.ComboBox m_CoboColumns;
    private System.Windows.Forms.ComboBox m_CoboSamplers;
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;
    private System.Windows.Forms.Button m_BuDumpInfos;
    private System.Windows.Forms.Label laSystemPressureUnit;
    private System.Windows.Forms.ComboBox m_CoboPressUnit;
    private System.Windows.Forms.Timer m_TimerCheckConsoleRunning;
    private System.Windows.Forms.ErrorProvider m_SystemNameErrProvider;
    private System.Windows.Forms.ErrorProvider m_ConsoleErrProvider;
    private System.Windows.Forms.ErrorProvider m_DemoModeErrProvider;
    private System.Windows.Forms.CheckedListBox m_DetectorCheckBoxList;
    private System.Windows.Forms.CheckBox checkBoxRequest3DLicense;
  }
}
