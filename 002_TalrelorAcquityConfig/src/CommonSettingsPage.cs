/*
 * Implements the wizard page where the user sets the system name, chooses live or demo operation,
 * picks the demo file, selects the pump, sampler, column oven and detectors, and sets the pressure
 * unit. The constructor loads the identification mapping and then fills the controls from the
 * configuration and from device lists fetched through the send/receive channel; setting the mode
 * radio buttons at that point already runs the mode-switch handlers. m_InitContext is set while
 * this runs, so those handlers skip refilling lists and marking the page dirty. When focus leaves
 * the page, Validating checks the entries and, if m_IsDirty is set, rebuilds the device
 * configurations from fresh framework data. Validated then writes the page values back into the
 * configuration and asks the main form to recreate the device pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;
using Talrelor.VelnoZa;
using Talrelor.Acquity.Driver;
using Mivotor.Common;
using System.Diagnostics;
using System.Linq;

namespace Talrelor.Acquity.Config
{
  public partial class CommonSettingsPage : UserControl, AcquityConfigUi.IWizardPage
  {
    #region nested Types

    /// <summary>
    /// List item bound to the module combos and the detector list: one identification with its
    /// serial number, plus the text shown for it, which is fixed when the item is built.
    /// </summary>
    public class TalrelorIdentDataBindingItem
    {
      private readonly TalrelorDeviceIdentification m_Ident;
      private readonly string m_Serial;
      private readonly string m_DisplayName;

      #region Properties

      public string Serial
      {
        get
        {
          return m_Serial;
        }
      }

      public TalrelorDeviceIdentification Ident
      {
        get
        {
          return m_Ident;
        }
      }

      public string DisplayName
      {
        get
        {
          return m_DisplayName;
        }
      }

      #endregion

      /// <summary>
      /// Chooses the display text: empty when there is neither an identification nor a serial; the
      /// formatted module identifier and serial when an identification is present; the serial alone
      /// for the HID_NONE entry; otherwise the HID_Unknown text formatted with the serial.
      /// </summary>
      internal TalrelorIdentDataBindingItem(TalrelorDeviceIdentification item, string ser)
      {
        m_Ident = item;
        m_Serial = ser;

        if ((Ident == null) && string.IsNullOrEmpty(Serial))
        {
          m_DisplayName = string.Empty;
        }
        else
        {
          if (Ident != null)
          {
            m_DisplayName = string.Format(CultureInfo.CurrentCulture, Properties.Resources.HID_FormatDeviceComboBox,
                                          Ident.ModuleIdentifier, Serial);
          }
          else
          {
            // An ordinal compare, so only text exactly equal to the HID_NONE resource is shown
            // bare.
            if (string.CompareOrdinal(ser, Properties.Resources.HID_NONE) == 0)
            {
              m_DisplayName = Serial;
            }
            else
            {
              m_DisplayName = string.Format(CultureInfo.CurrentCulture, Properties.Resources.HID_FormatDeviceComboBox,
                                            Properties.Resources.HID_Unknown, Serial);
            }
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// Separates the command from its arguments in requests and the entries of list responses, e.g.
    /// "PumpA#17;DetB#42" holds two entries.
    /// </summary>
    private const string SendReceiveSplit = ";";
    /// <summary>
    /// Separates instrument type from serial inside one entry, so "PumpA#17" gives type "PumpA" and
    /// serial "17".
    /// </summary>
    private const string TalrelorSerialDeviceIdentSplit = "#";
    /// <summary>
    /// Name of the string property of a DeviceConfig that holds the serial number read by
    /// GetSerialNumberFromCfg.
    /// </summary>
    private const string SerialNoPropName = "SerialNo";

    /// <summary>
    /// Array forms of the two separators, as needed by the string.Split overloads used below.
    /// </summary>
    private readonly string[] m_StrSendRecieveSplit = { SendReceiveSplit };
    private readonly string[] m_StrSplitDeviceIdent = { TalrelorSerialDeviceIdentSplit };

    /// <summary>
    /// Taken from the main form, and null without one; every server request on this page is skipped
    /// or reported as an error when it is null.
    /// </summary>
    private readonly IConfigSendReceive m_SendReceive;
    /// <summary>
    /// The four controls whose selection defines the device set. Their order matters:
    /// CollectSelectedDevicesFromCobos walks them in this order, and a later control overwrites an
    /// earlier one with the same serial.
    /// </summary>
    private readonly List<Control> m_InstrumentSelectionControls;
    private readonly ConfigHelper m_ConfigHelper;
    private readonly AcquityConfigUi m_MainForm;
    private readonly TopicId m_TopicId;
    private readonly XmlHelper m_XmlHelper;
    private readonly ValidationHelper m_ValidationHelper;

    /// <summary>
    /// Mode chosen by the radio button handlers; it reaches the configuration only in
    /// CommonSettingsPage_Validated.
    /// </summary>
    private OperationMode m_ActiveMode;
    /// <summary>
    /// Connection created by the console launch button and used for the launch command.
    /// </summary>
    private IAcquityComm m_CommInstance;
    /// <summary>
    /// Refreshed from the process list before each use, so a stale value lasts only until the next
    /// check.
    /// </summary>
    private bool m_IsConsoleActive;
    /// <summary>
    /// Every device reported by the GetConnectedDevices request, resolved against the mapping; the
    /// fill methods filter it by device type.
    /// </summary>
    private List<TalrelorIdentDataBindingItem> m_ExtItemList;
    /// <summary>
    /// When set, Validating rebuilds the device configurations and Validated recreates the device
    /// pages and then clears it.
    /// </summary>
    private bool m_IsDirty;
    /// <summary>
    /// True while the page is being built. The mode handlers then skip refilling the module lists,
    /// DeviceCobo_SelectedIndexChanged does not mark the page dirty, and ChangeToRealMode takes its
    /// start-up error path.
    /// </summary>
    private bool m_InitContext;
    /// <summary>
    /// Mapping from instrument type to identification, loaded once in the constructor; null when
    /// the mapping text is empty.
    /// </summary>
    private TalrelorDeviceIdentificationList m_TalrelorDeviceIdentList;
    /// <summary>
    /// Snapshot of the selection taken on Enter outside wizard mode; it is cleared in wizard mode
    /// and when Validating forces a rebuild.
    /// </summary>
    private Dictionary<string, string> m_StoredDeviceSelection;
    private Configuration m_Config;

    /// <summary>
    /// The steps run in a fixed order: the mapping must be loaded before InitPage, because
    /// FillModuleCobos disables all selection controls when the mapping is null.
    /// </summary>
    internal CommonSettingsPage(Configuration config, AcquityConfigUi mainForm, bool isDebug, int wizardPageIndex, ValidationHelper validator)
    {
      m_InitContext = true;
      InitializeComponent();
      m_SendReceive = (mainForm != null) ? mainForm.GetSendReceive : null;
      m_Config = config;
      m_ConfigHelper = new ConfigHelper();
      m_XmlHelper = new XmlHelper();
      m_MainForm = mainForm;
      m_TopicId = TopicId.CommonSettingsPage;
      // The order of this list sets which selection wins on a duplicate serial; see
      // CollectSelectedDevicesFromCobos.
      m_InstrumentSelectionControls = new List<Control>
                                        {
                                          m_CoboColumns,
                                          m_DetectorCheckBoxList,
                                          m_CoboPumps,
                                          m_CoboSamplers
                                        };
      // The page's Name holds its wizard index as text.
      Name = wizardPageIndex.ToString();
      m_ValidationHelper = validator;
      InitTalrelorIdentList();
      InitPage(isDebug);
      // ChangeToRealMode can already have cleared this flag during InitPage, after which the rest
      // of the start-up ran as normal user interaction.
      m_InitContext = false;
    }

    /// <summary>
    /// Runs only when a main form exists. A rejected name shows its message and cancels, which
    /// keeps Validated from copying the name into the configuration.
    /// </summary>
    private void teboSystemName_Validating(object sender, CancelEventArgs e)
    {
      if (m_MainForm != null)
      {
        m_SystemNameErrProvider.Clear();
        string errMsg;
        if (!m_ValidationHelper.ValidateAndTryAddName(m_TeboSystemName.Text, out errMsg, m_TeboSystemName))
        {
          m_SystemNameErrProvider.SetError(m_TeboSystemName, errMsg);
          e.Cancel = true;
        }

      }
    }

    /// <summary>
    /// Copies the accepted name into the main device; a configuration without a driver or main
    /// device is left untouched.
    /// </summary>
    private void m_TeboSystemName_Validated(object sender, EventArgs e)
    {
      if ((m_Config != null) && (m_Config.Driver != null) && (m_Config.Driver.MainDevice != null))
      {
        m_Config.Driver.MainDevice.InstrumentName = m_TeboSystemName.Text;
      }
    }

    /// <summary>
    /// CheckedChanged fires both when this button becomes checked and when it is unchecked, so the
    /// first two lines run on both transitions.
    /// </summary>
    private void rbDemoOff_CheckedChanged(object sender, EventArgs e)
    {
      // With the combo disabled, CheckEnteredDemoFileName skips every file check, clears the demo
      // error and re-enables Finish (and Next in wizard mode).
      m_CoboDemoFile.Enabled = false;
      CheckEnteredDemoFileName();

      if (m_RbDemoOff.Checked)
      {
        // The server is asked to switch to live operation only when leaving demo playback or
        // during start-up. Off and demo recording both already run live, so switching between them
        // sends no request.
        if ((m_ActiveMode == OperationMode.DemoRead) || m_InitContext)
        {
          ChangeToRealMode();
        }

        // When live mode cannot be detected the page has fallen back to demo playback, whose
        // handler has set the mode already.
        if (m_RbDemoOff.Checked)
        {
          m_ActiveMode = OperationMode.Real;
        }
      }
    }

    /// <summary>
    /// Unchecking this button re-enables the console button, which ChangeToDemoMode had disabled.
    /// </summary>
    private void rbDemoRead_CheckedChanged(object sender, EventArgs e)
    {
      if (m_RbDemoRead.Checked)
      {
        m_ActiveMode = OperationMode.DemoRead;
        ChangeToDemoMode();
      }
      else
      {
        m_BuLaunchConsole.Enabled = true;
      }
    }

    /// <summary>
    /// The combo is enabled and made editable on both transitions, so a new recording file name can
    /// be typed rather than only picked.
    /// </summary>
    private void rbDemoWrite_CheckedChanged(object sender, EventArgs e)
    {
      m_CoboDemoFile.Enabled = true;
      m_CoboDemoFile.DropDownStyle = ComboBoxStyle.DropDown;

      if (m_RbDemoWrite.Checked)
      {
        // Uses the same rule as the Off button: a server switch happens only when coming from
        // playback or during start-up.
        if ((m_ActiveMode == OperationMode.DemoRead) || m_InitContext)
        {
          ChangeToRealMode();
        }

        // Checked again because a failed switch to live mode falls back to demo playback and
        // unchecks this button.
        if (m_RbDemoWrite.Checked)
        {
          m_ActiveMode = OperationMode.DemoWrite;
        }
        // Checked only after the combo is enabled, so an empty or invalid name now disables
        // Finish.
        CheckEnteredDemoFileName();
      }
    }

    /// <summary>
    /// Sends "GetConnectionInfo;True" or ";False" depending on wizard mode, shows the returned text
    /// in a dialog, or shows the error next to the button.
    /// </summary>
    private void buDumpInfos_Click(object sender, EventArgs e)
    {
      if (m_SendReceive != null)
      {
        m_ErrorProvider.Clear();
        string ret;
        m_SendReceive.SendReceiveEx(string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", SendRecieveCommands.GetConnectionInfo, SendReceiveSplit, IsWizardMode),
                                    out ret);

        var answer = new CmdResponse(ret);
        if (answer.Success)
        {
          var window = new DumpWindow(answer.GetValueOfTypeFromObjectArr<string>());
          window.ShowDialog();
        }
        else
        {
          m_ErrorProvider.SetError(m_BuDumpInfos, answer.ErrMessage);
        }
      }
    }

    /// <summary>
    /// Creates the LAN connection first and stops with an error next to the button if that throws.
    /// It then asks for connection info for the current selection, initialises the connection with
    /// it and sends Launch.
    /// </summary>
    private void buLaunchConsole_Click(object sender, EventArgs e)
    {
      if (m_SendReceive != null)
      {
        m_ConsoleErrProvider.Clear();
        try
        {
          m_CommInstance = new AcquityCommLan(null);
        }
        catch (Exception ex)
        {
          m_ConsoleErrProvider.SetError(m_BuLaunchConsole, ex.Message);
          m_CommInstance = null;
          return;
        }

        try
        {
          string recieved;
          // The request carries the wizard flag and the selection, e.g.
          // "GetConnectionInfo;False;PumpA#17;"; when GetUsedModules returns null, string.Format
          // leaves that part empty.
          m_SendReceive.SendReceiveEx(
            string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", SendRecieveCommands.GetConnectionInfo,
                          IsWizardMode, GetUsedModules()), out recieved);
          var cmdRespSendReciev = new CmdResponse(recieved);

          if (m_CommInstance.IsCommGood() && cmdRespSendReciev.Success)
          {
            m_CommInstance.InitComm(cmdRespSendReciev.GetValueOfTypeFromObjectArr<string>());
            var cmdRespCmInstace = m_CommInstance.ExceuteCmd(Cmd.Launch, new object[0]);
            if ((cmdRespCmInstace != null) && cmdRespCmInstace.Success)
            {
              // A launched console marks the page dirty, so the next Validating rebuilds the
              // configuration.
              m_IsConsoleActive = true;
              m_IsDirty = true;
            }
            else
            {
              MessageBox.Show(Properties.Resources.ERR_LaunchConsole);
            }
          }
          else
          {
            MessageBox.Show(Properties.Resources.ERR_LaunchConsole);
          }
        }
        catch (Exception ex)
        {
          Trace.WriteLine("Exception in LaunchConsole: " + ex.Message + Environment.NewLine + ex.StackTrace);
          MessageBox.Show(Properties.Resources.ERR_LaunchConsole);
        }
      }
    }

    /// <summary>
    /// Shared by the three combos and the detector list. Next is enabled only while at least one
    /// device with an identification is selected; the none entries count as nothing.
    /// </summary>
    private void DeviceCobo_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (!m_InitContext)
      {
        m_IsDirty = true;
      }

      Dictionary<string, string> devices = CollectSelectedDevicesFromCobos();
      if (m_MainForm != null)
      {
        m_MainForm.SetNextButtonStatus((devices != null) && (devices.Count > 0));
      }
    }

    /// <summary>
    /// Outside wizard mode the current selection is stored before editing starts; the pressure unit
    /// is re-read from the configuration in both modes.
    /// </summary>
    private void CommonSettingsPage_Enter(object sender, EventArgs e)
    {
      if (!IsWizardMode)
      {
        m_StoredDeviceSelection = CollectSelectedDevicesFromCobos();
      }
      else
      {
        m_StoredDeviceSelection = null;
      }
      UpdateSystemPressureCobo();
    }

    /// <summary>
    /// Load runs after the constructor has bound the unit list, so the stored unit can be matched
    /// here.
    /// </summary>
    private void CommonSettingsPage_Load(object sender, EventArgs e)
    {
      UpdateSystemPressureCobo();
    }

    /// <summary>
    /// Started by Validating while the console process runs, it polls every 500 ms and stops itself
    /// once the process is gone. It then removes the console error and re-enables Finish.
    /// </summary>
    private void m_TimerCheckConsoleRunning_Tick(object sender, EventArgs e)
    {
      m_IsConsoleActive = CheckConsoleStillRunning();
      if (!m_IsConsoleActive)
      {
        m_TimerCheckConsoleRunning.Enabled = false;
        m_ConsoleErrProvider.Clear();
        if (m_MainForm != null)
        {
          m_MainForm.SetFinishButtonStatus(true);
        }
      }
    }

    /// <summary>
    /// Returns true as soon as any control shows non-empty text (its DisplayName), true when all
    /// four controls are disabled, and false when some are enabled but all show empty text.
    /// </summary>
    private bool CheckCoboDeviceSelection()
    {
      if (m_InstrumentSelectionControls == null)
      {
        return true;
      }

      bool isEmptySelect = true;
      foreach (Control ctrl in m_InstrumentSelectionControls)
      {
        if (ctrl.Enabled)
        {
          isEmptySelect = false;
        }

        if (!string.IsNullOrEmpty(ctrl.Text))
        {
          return true;
        }
      }

      // When all controls are disabled, the device configurations are cleared and the page is
      // marked dirty, so the next rebuild starts from no devices.
      if (isEmptySelect)
      {
        m_Config.Driver.DeviceConfigs.Clear();
        m_IsDirty = true;
      }
      return isEmptySelect;
    }

    /// <summary>
    /// Returns true when the combo is null or disabled or holds an acceptable name; demFileEmpty is
    /// also set for an invalid name. Finish always follows the result, and Next does too, but only
    /// in wizard mode.
    /// </summary>
    private bool CheckEnteredDemoFileName()
    {
      bool demFileEmpty = false;
      m_DemoModeErrProvider.Clear();

      if (m_CoboDemoFile != null && m_CoboDemoFile.Enabled)
      {
        if (string.IsNullOrEmpty(m_CoboDemoFile.Text))
        {
          m_DemoModeErrProvider.SetError(m_CoboDemoFile, Properties.Resources.ERR_DeviceNameEmpty);
          demFileEmpty = true;
        }
        else
        {
          // Matches a leading digit or any character other than letters, digits, underscore,
          // percent and dot, so "1run" and "my run" are rejected and "run_1" is accepted.
          var regEx = new Regex("^\\d|[^a-zA-Z0-9_%.]");
          var m = regEx.Match(m_CoboDemoFile.Text);
          if (m.Success)
          {
            m_DemoModeErrProvider.SetError(m_CoboDemoFile, Properties.Resources.ERR_DeviceNameInvalid);
            demFileEmpty = true;
          }
          else
          {
            // Only a name whose extension is not exactly ".Acquity" (ordinal, case-sensitive) is
            // written, with that ending appended: "run_1" becomes "run_1.Acquity" and "run.x"
            // becomes "run.x.Acquity".
            string demFileEnding = Path.GetExtension(m_CoboDemoFile.Text);
            if (string.Compare(demFileEnding, ".Acquity", StringComparison.Ordinal) != 0)
            {
              if ((m_Config != null) && (m_Config.Driver != null))
              {
                m_Config.Driver.DemoFile = m_CoboDemoFile.Text + ".Acquity";
              }
            }
          }
        }
      }

      if (m_MainForm != null)
      {

        if (demFileEmpty)
        {
          m_MainForm.SetFinishButtonStatus(false);
          if (m_MainForm.IsWizardMode)
            m_MainForm.SetNextButtonStatus(false);
        }
        else
        {
          m_MainForm.SetFinishButtonStatus(true);
          if (m_MainForm.IsWizardMode)
            m_MainForm.SetNextButtonStatus(true);
        }
      }
      return !demFileEmpty;
    }

    private void m_CoboDemoFile_Validating(object sender, CancelEventArgs e)
    {
      if (!CheckEnteredDemoFileName())
      {
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Checks run in this order: device selection, demo file name, console still running, then a
    /// rebuild when needed, then a check of the rebuilt configuration against the selection. Finish
    /// is first enabled and is disabled again by each failing step that cancels.
    /// </summary>
    private void CommonSettingsPage_Validating(object sender, CancelEventArgs e)
    {
      m_ErrorProvider.Clear();

      if (m_MainForm != null)
      {
        m_MainForm.SetFinishButtonStatus(true);
      }

      if (!CheckCoboDeviceSelection())
      {
        m_ErrorProvider.SetError(m_CoboDemoFile, Properties.Resources.ERR_NoDeviceSelected);
        e.Cancel = true;
        if (m_MainForm != null)
        {
          m_MainForm.SetFinishButtonStatus(false);
        }
        return;
      }

      // The name is checked in both demo modes, but in playback the combo only offers existing
      // names.
      if ((m_RbDemoWrite.Checked) || (m_RbDemoRead.Checked))
      {
        if (!CheckEnteredDemoFileName())
        {
          e.Cancel = true;
          return;
        }
      }

      // The page cannot be left while the console process is running; the timer keeps polling and
      // clears the error once it ends.
      m_IsConsoleActive = CheckConsoleStillRunning();
      if (m_IsConsoleActive)
      {
        m_ConsoleErrProvider.SetError(m_BuLaunchConsole, Properties.Resources.ERR_ConsoleIsRunning);
        e.Cancel = true;
        m_TimerCheckConsoleRunning.Enabled = true;
        if (m_MainForm != null)
        {
          m_MainForm.SetFinishButtonStatus(false);
        }
        return;
      }

      if ((m_Config != null) && (m_Config.Driver != null) && (m_Config.Driver.DeviceConfigs != null))
      {
        // TrueForAll returns true on an empty list, so having no device configurations also forces
        // a rebuild.
        bool hasNoChannelConfigs = m_Config.Driver.DeviceConfigs.TrueForAll(elem => elem.Channels.Count == 0);

        if (hasNoChannelConfigs)
        {
          m_IsDirty = true;
          m_StoredDeviceSelection = null;
        }
      }

      string errMsg;
      // Rebuilds only when the page is dirty; the rebuild uses the serialized current
      // configuration, because null is passed as the default.
      if (m_IsDirty && !UpdateConfiguration(null, out errMsg))
      {
        MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_FailedToUpdateConfig,
                                      errMsg));
        e.Cancel = true;
        if (m_MainForm != null)
        {
          m_MainForm.SetFinishButtonStatus(false);
        }
        return;
      }

      // Runs even when no rebuild happened, so an earlier configuration is also checked against
      // the current selection.
      if (!CheckRecievedConfigAgainstInstrumentSelection())
      {
        e.Cancel = true;
        if (m_MainForm != null)
        {
          m_MainForm.SetFinishButtonStatus(false);
        }
      }
    }

    /// <summary>
    /// Writes the system name into every device and sub-module, then writes the mode, the 3D
    /// licence flag (only from version 3.2), and the pressure unit converted from the localized
    /// name shown back to its non-localized name.
    /// </summary>
    private void CommonSettingsPage_Validated(object sender, EventArgs e)
    {
      if ((m_Config != null) && (m_Config.Driver != null) && (m_Config.Driver.DeviceConfigs != null))
      {
        foreach (var dev in m_Config.Driver.DeviceConfigs)
        {
          dev.SystemName = m_TeboSystemName.Text;
          if (dev.SubModules != null)
          {
            foreach (var subdev in dev.SubModules)
            {
              subdev.SystemName = m_TeboSystemName.Text;
            }
          }
        }
        m_Config.Driver.OperationMode = m_ActiveMode;

        if (m_Config.Driver.ConfigVersion >= 3.2)
        {
          m_Config.Driver.Request3DLicense = checkBoxRequest3DLicense.Checked;
        }
        if (m_CoboPressUnit.SelectedItem != null)
        {
          m_Config.Driver.SystemPressureUnit =
            PhysicalUnits.GetNonLocalizedName(PhysicalUnits.FindForLocalizedName(m_CoboPressUnit.SelectedItem as string));
          // Passes the new unit on through ConfigHelper so the unit settings depending on it
          // follow the change.
          m_ConfigHelper.UpdatePresssureUnits(m_Config, m_Config.Driver.SystemPressureUnit);
        }
      }
      // A dirty page makes the main form rebuild its device pages from the updated configuration;
      // the flag is cleared first.
      if (m_IsDirty)
      {
        m_IsDirty = false;

        if (m_MainForm != null)
        {
          m_MainForm.CreateDevicePages(m_Config);
          m_MainForm.SetFinishButtonStatus(true);
        }
      }
    }

    /// <summary>
    /// Without a driver main device the whole page is disabled. Otherwise it fills the controls
    /// from the configuration; setting a radio button here runs its handler with m_InitContext set.
    /// </summary>
    private void InitPage(bool isDebug)
    {
      if ((m_Config == null) || (m_Config.Driver == null) || (m_Config.Driver.MainDevice == null))
      {
        Enabled = false;
        return;
      }

      m_BuDumpInfos.Visible = isDebug;
      m_TeboSystemName.Text = m_Config.Driver.MainDevice.InstrumentName;
      // Registers the stored name with the validator; a duplicate is only flagged and does not
      // stop the page.
      if ((m_ValidationHelper != null) && !m_ValidationHelper.TryAddDeviceName(m_Config.Driver.MainDevice.InstrumentName, m_TeboSystemName))
      {
        m_SystemNameErrProvider.SetError(m_TeboSystemName, Properties.Resources.ERR_DuplicateName);
      }

      // Outside wizard mode, the buttons that would cross between demo playback and the live modes
      // are disabled for the stored mode.
      bool checkForWizMode = !IsWizardMode;

      switch (m_Config.Driver.OperationMode)
      {
        case OperationMode.Real:
          // Chained assignment: both the Checked and the Enabled value are set to true.
          m_RbDemoOff.Checked = m_RbDemoWrite.Enabled = true;
          m_BuDumpInfos.Enabled = true;
          if (checkForWizMode)
          {
            m_RbDemoRead.Enabled = false;
          }
          break;
        case OperationMode.DemoRead:
          m_RbDemoRead.Checked = true;
          m_BuDumpInfos.Enabled = false;
          if (checkForWizMode)
          {
            m_RbDemoOff.Enabled = m_RbDemoWrite.Enabled = false;
          }
          break;
        case OperationMode.DemoWrite:
          m_RbDemoOff.Enabled = m_RbDemoWrite.Checked = true;
          m_BuDumpInfos.Enabled = true;
          if (checkForWizMode)
          {
            m_RbDemoRead.Enabled = false;
          }
          break;
        // An unknown mode leaves every radio button unchecked and the mode field at its default.
        default:
          m_BuDumpInfos.Enabled = false;
          break;
      }

      // The lists are filled after the mode is set, because the mode handlers skip FillModuleCobos
      // while m_InitContext is set.
      FillDemoFileNames();
      FillModuleCobos();

      m_CoboPressUnit.DataSource = new List<string>
                                     {
                                       PhysicalUnits.GetLocalizedName(PhysicalUnits.Unit.Pounds_Per_Square_Inch),
                                       PhysicalUnits.GetLocalizedName(PhysicalUnits.Unit.Bar),
                                       PhysicalUnits.GetLocalizedName(PhysicalUnits.Unit.Megapascal)
                                     };
      m_CoboPressUnit.DisplayMember = "DisplayName";

      // Versions below 3.2 have no licence setting, so the box is hidden and disabled, and
      // Validated writes nothing for it.
      if (m_Config.Driver.ConfigVersion >= 3.2)
      {
        checkBoxRequest3DLicense.Checked = m_Config.Driver.Request3DLicense;
      }
      else
      {
        checkBoxRequest3DLicense.Enabled = false;
        checkBoxRequest3DLicense.Visible = false;
      }
    }

    /// <summary>
    /// Requests the demo file list; a failed answer leaves the combo as it is. Exceptions are only
    /// traced. Example: an answer "a;b;" with DemoFile "c.Acquity" gives items c, a, b with c
    /// selected.
    /// </summary>
    private void FillDemoFileNames()
    {
      try
      {
        if (m_SendReceive != null)
        {
          string ret;
          m_SendReceive.SendReceiveEx(
            string.Format(CultureInfo.InvariantCulture, "{0}", SendRecieveCommands.ListDemoFileNames), out ret);
          var answer = new CmdResponse(ret);

          if (answer.Result != Result.Success)
          {
            return;
          }
          string[] files = answer.GetValueOfTypeFromObjectArr<string>().Split(new[] { SendReceiveSplit },
                                                                              StringSplitOptions.
                                                                                RemoveEmptyEntries);
          var cbItems = new List<string>(files);
          string demoFileFromCfg = Path.GetFileNameWithoutExtension(m_Config.Driver.DemoFile);

          if ((m_Config != null) && (m_Config.Driver != null))
          {
            // The configured file is put first when the server did not list it, so it can still be
            // selected.
            if (!cbItems.Contains(demoFileFromCfg) && !string.IsNullOrEmpty(demoFileFromCfg))
            {
              cbItems.Insert(0, demoFileFromCfg);
            }
          }

          m_CoboDemoFile.DataSource = cbItems;

          if ((m_Config != null) && (m_Config.Driver != null) && !string.IsNullOrEmpty(demoFileFromCfg))
          {
            m_CoboDemoFile.SelectedItem = demoFileFromCfg;
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine(string.Format("Exception in FillDemoFileNames: {0}{1}{2}", ex.Message, Environment.NewLine,
                                      ex.StackTrace));
      }
    }

    /// <summary>
    /// Sends "GetConnectedDevices;" plus the wizard flag, splits the answer into "type#serial"
    /// entries and fills the four selection controls. A failed answer shows an error, disables the
    /// controls and blocks Finish and Next.
    /// </summary>
    private void FillModuleCobos()
    {
      if (m_SendReceive != null)
      {
        string recieved;

        m_SendReceive.SendReceiveEx(
          string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", SendRecieveCommands.GetConnectedDevices,
                        SendReceiveSplit, IsWizardMode), out recieved);

        var cmdRespSendReciev = new CmdResponse(recieved);

        if (cmdRespSendReciev.Success)
        {
          string[] sendRecievList = cmdRespSendReciev.GetValueOfTypeFromObjectArr<string>().Split(m_StrSendRecieveSplit,
                                                                                       StringSplitOptions.
                                                                                         RemoveEmptyEntries);

          if ((m_TalrelorDeviceIdentList != null) && (sendRecievList != null) && (sendRecievList.Length > 0))
          {
            m_ExtItemList = new List<TalrelorIdentDataBindingItem>(6);
            foreach (var wdi in sendRecievList)
            {
              // An entry without '#' yields one part and an empty serial.
              var identifierAndSerialNo = wdi.Split(m_StrSplitDeviceIdent, StringSplitOptions.None);
              string serial = string.Empty;
              if (identifierAndSerialNo.Length > 1)
              {
                serial = identifierAndSerialNo[1];
              }

              TalrelorDeviceIdentification item = GetTalrelorDeviceIdentifierFromList(identifierAndSerialNo[0]);

              if (item != null)
              {
                var talrelorIdentDataBindingItem = new TalrelorIdentDataBindingItem(item, serial);
              
                m_ExtItemList.Add(talrelorIdentDataBindingItem);
              }
              else
              {
                // An instrument type missing from the mapping is kept as Generic, a type none of
                // the four fill calls below ask for, so it appears in no control.
                var unsupportedItem = new TalrelorDeviceIdentification
                                        {TalrelorInstrumentType = identifierAndSerialNo[0], DeviceType = AcquityDeviceType.Generic};
                var talrelorIdentDataBindingItem = new TalrelorIdentDataBindingItem(unsupportedItem, serial);
                          
                m_ExtItemList.Add(talrelorIdentDataBindingItem);
              }
            }

            FillModuleCobo(m_CoboPumps, AcquityDeviceType.Pump);
            FillDetectorCheckListBox(m_DetectorCheckBoxList, AcquityDeviceType.Detector);
            FillModuleCobo(m_CoboSamplers, AcquityDeviceType.AutoSampler);
            FillModuleCobo(m_CoboColumns, AcquityDeviceType.Oven);

            // Finish and Next are enabled here even when every list turned out empty; Validating
            // decides later.
            if (m_MainForm != null)
            {
              m_MainForm.SetFinishButtonStatus(true);
              m_MainForm.SetNextButtonStatus(true);
            }
          }
          else
          {
            // Reached when the mapping is null or the answer had no entries.
            DeactivateCobosInstrumentSelection();
          }
        }
        else
        {
          MessageBox.Show(Properties.Resources.ERR_IncompleteListOfInstruments);
          DeactivateCobosInstrumentSelection();
          if (m_MainForm != null)
          {
            m_MainForm.SetFinishButtonStatus(false);
            m_MainForm.SetNextButtonStatus(false);
          }
        }
      }
    }

    /// <summary>
    /// Afterwards every control is disabled, so CheckCoboDeviceSelection returns true and clears
    /// the device configurations.
    /// </summary>
    private void DeactivateCobosInstrumentSelection()
    {
      m_CoboPumps.DataSource = null;
      m_CoboSamplers.DataSource = null;
      m_CoboColumns.DataSource = null;

      m_CoboColumns.Enabled = false;
      m_CoboSamplers.Enabled = false;
      m_CoboPumps.Enabled = false;
      m_DetectorCheckBoxList.Items.Clear();
      m_DetectorCheckBoxList.Enabled = false;
    }

    /// <summary>
    /// Fills one combo with the devices of one type plus a trailing none entry and preselects the
    /// configured device. Any SelectedIndexChanged these assignments raise goes to
    /// DeviceCobo_SelectedIndexChanged, which marks the page dirty unless m_InitContext is set.
    /// </summary>
    private void FillModuleCobo(ComboBox cb, AcquityDeviceType type)
    {
      if ((m_ExtItemList != null) && (cb != null))
      {
        try
        {
          List<TalrelorIdentDataBindingItem> extPumpItemList = m_ExtItemList.FindAll(elem => elem.Ident.DeviceType == type);
          var noItem = new TalrelorIdentDataBindingItem(null, Properties.Resources.HID_NONE);

          // With no device of this type, only the none entry is shown and the combo is disabled.
          if (extPumpItemList.Count == 0)
          {
            extPumpItemList.Add(noItem);
            cb.DataSource = extPumpItemList;
            cb.DisplayMember = "DisplayName";
            cb.Enabled = false;
            return;
          }

          extPumpItemList.Add(noItem);
          cb.DataSource = extPumpItemList;
          cb.DisplayMember = "DisplayName";
          cb.Enabled = true;

          if ((m_Config != null) && (m_Config.Driver != null) && (m_Config.Driver.DeviceConfigs != null))
          {
            var deviceFromCfg = m_Config.Driver.DeviceConfigs.FindAll(elem => elem.DeviceType == type);

            if (deviceFromCfg.Count == 0)
            {
              cb.SelectedItem = noItem;
            }
            else
            {
              // A configured device matches when its module identifier and its serial from the
              // SerialNo property are both equal by ordinal compare.
              TalrelorIdentDataBindingItem pumpItem = extPumpItemList.Find(
                                     elem => deviceFromCfg.Exists(innerElem =>
                                                                  (elem.Ident != null) &&
                                                                  (String.CompareOrdinal(innerElem.ModuleIdentifier, elem.Ident.ModuleIdentifier) == 0) &&
                                                                  (String.CompareOrdinal(GetSerialNumberFromCfg(innerElem), elem.Serial) == 0)));

              if (pumpItem != null)
              {
                cb.SelectedItem = pumpItem;
              }
              else
              {
                // A configured device that is no longer reported is replaced by the none entry
                // outside wizard mode; in wizard mode the binding's own selection stays.
                if (!IsWizardMode)
                {
                  cb.SelectedItem = noItem;
                }
              }
            }

            // Apart from the no-device case, whether the combo can be changed comes only from the
            // InitialConfig flag.
            cb.Enabled = m_Config.Driver.InitialConfig;            
          }
        }
        catch (Exception)
        {
          cb.Enabled = false;
        }
      }
    }

    /// <summary>
    /// Unlike the combos, the detector list has no none entry: zero or more detectors are checked.
    /// It can be edited only in wizard mode, and any exception disables it.
    /// </summary>
    private void FillDetectorCheckListBox(CheckedListBox checkListBox, AcquityDeviceType type)
    {
      if ((m_ExtItemList != null) && (checkListBox != null))
      {
        checkListBox.Items.Clear();
        try
        {
          List<TalrelorIdentDataBindingItem> extItemList = m_ExtItemList.FindAll(elem => elem.Ident.DeviceType == type);
          if (extItemList.Count == 0)
          {
            checkListBox.Enabled = false;
            return;
          }

          checkListBox.Items.AddRange(extItemList.ToArray());
          checkListBox.DisplayMember = "DisplayName";
          checkListBox.Enabled = true;

          if ((m_Config != null) && (m_Config.Driver != null) && (m_Config.Driver.DeviceConfigs != null))
          {
            var deviceFromCfg = m_Config.Driver.DeviceConfigs.FindAll(elem => elem.DeviceType == type);

            if (deviceFromCfg.Count != 0)
            {
              var extItemsToCheck = extItemList.FindAll(
                                     elem => deviceFromCfg.Exists(innerElem =>
                                        (elem.Ident != null) &&
                                        (String.CompareOrdinal(innerElem.ModuleIdentifier, elem.Ident.ModuleIdentifier) == 0) &&
                                        (String.CompareOrdinal(GetSerialNumberFromCfg(innerElem), elem.Serial) == 0)));

              if ((extItemsToCheck != null) && (extItemsToCheck.Count > 0))
              {
                foreach (TalrelorIdentDataBindingItem item in extItemsToCheck)
                {
                  // FindString matches by prefix, so it returns the first item whose text starts
                  // with this display name.
                  int ind = checkListBox.FindString(item.DisplayName);
                  if ((ind >= 0) && (ind < checkListBox.Items.Count))
                  {
                    checkListBox.SetItemChecked(ind, true);
                  }
                }
              }

              // When configured detectors exist but none matched and exactly one detector is
              // offered, that one is checked.
              if ((extItemsToCheck == null) || (extItemsToCheck.Count == 0))
              {
                if (checkListBox.Items.Count == 1)
                {
                  checkListBox.SetItemChecked(0, true);
                }
              }
            }

            checkListBox.Enabled = IsWizardMode;
          }
        }
        catch (Exception)
        {
          checkListBox.Enabled = false;
        }
      }
    }

    /// <summary>
    /// Returns the SerialNo value or an empty string, so a configured device without that property
    /// matches only an entry reported without a serial.
    /// </summary>
    private string GetSerialNumberFromCfg(DeviceConfig cfg)
    {
      if ((cfg == null) || (cfg.StringProperties == null) ||
          !cfg.StringProperties.Exists(elem => elem.CmPropertyName == SerialNoPropName))
      {
        return string.Empty;
      }

      return cfg.StringProperties.Find(elem => elem.CmPropertyName == SerialNoPropName).Value;
    }

    /// <summary>
    /// Disables the console and dump buttons and allows only existing file names. After a
    /// successful switch outside start-up it clears the error and refills the module lists; a
    /// failure is shown at the playback button.
    /// </summary>
    private void ChangeToDemoMode()
    {
      if ((m_Config != null) && (m_Config.Driver != null))
      {
        m_BuLaunchConsole.Enabled = false;
        m_BuDumpInfos.Enabled = false;
        m_CoboDemoFile.Enabled = true;
        m_CoboDemoFile.DropDownStyle = ComboBoxStyle.DropDownList;

        // Without a channel only the control states change.
        if (m_SendReceive == null)
        {
          return;
        }

        string ret;
        m_SendReceive.SendReceiveEx(string.Format(CultureInfo.InvariantCulture, "{0}", SendRecieveCommands.ChangeToDemoMode), out ret);
 
        var answer = new CmdResponse(ret);
        if (answer.Success && !m_InitContext)
        {
          m_DemoModeErrProvider.Clear();
          FillModuleCobos();
        }
        else
        {
          if (answer.Failed)
          {
            m_DemoModeErrProvider.SetError(m_RbDemoRead, answer.ErrMessage);
          }
        }
      }
    }

    /// <summary>
    /// Asks the server whether live operation is possible, with three outcomes: failure after
    /// start-up, failure during start-up, or success.
    /// </summary>
    private void ChangeToRealMode()
    {
      if (m_SendReceive == null)
      {
        // Without a channel the page falls back to playback with m_InitContext cleared;
        // ChangeToDemoMode then stops early because the channel is null.
        MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_ActivateRealMode, String.Empty));
        m_InitContext = false;
        m_RbDemoRead.Checked = true;
        return;
      }
      
      string ret;

      m_SendReceive.SendReceiveEx(string.Format(CultureInfo.InvariantCulture, "{0}", SendRecieveCommands.IsRealModePossible), out ret);

      var answer = new CmdResponse(ret);

      if (answer.Failed && !m_InitContext)
      {
        MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_ActivateRealMode, answer.ErrMessage));
        // The flag is set around the fallback so the playback handler does not refill the lists,
        // and the live buttons are then locked.
        m_InitContext = true;
        m_RbDemoRead.Checked = true;
        m_RbDemoOff.Enabled = m_RbDemoWrite.Enabled = false;
        m_InitContext = false;
      }

      else if (answer.Failed && m_InitContext)
      {
        // During start-up a failure blocks the page's mode controls and the wizard buttons,
        // instead of falling back to playback.
        m_CoboDemoFile.Enabled = m_RbDemoRead.Enabled = m_RbDemoWrite.Enabled = m_CoboPressUnit.Enabled = false;
        m_InitContext = false;

        if (m_MainForm != null)
        {
          m_MainForm.SetNextButtonStatus(false);
          m_MainForm.SetFinishButtonStatus(false);
        }

        MessageBox.Show(Properties.Resources.Err_RunDriverInRealMode);
      }

      else
      {
        // On success the switch request is sent; the lists are refilled except during start-up,
        // when InitPage fills them afterwards.
        ProcessRealCommInstanceRequest();
        m_BuDumpInfos.Enabled = true;
        if (!m_InitContext)
        {
          FillModuleCobos();
        }
      }
    }

    /// <summary>
    /// Any running process with that name counts as running; an exception while reading the process
    /// list counts as not running.
    /// </summary>
    private bool CheckConsoleStillRunning()
    {
      try
      {
        Process[] allProcess = Process.GetProcessesByName("ACQUITYConsole");
        if (allProcess.Length > 0)
        {
          return true; //process still running
        }
      }
      catch (Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// After a rebuild, each selected combo item and each checked detector must have a device
    /// configuration of the same instrument type; the first one without is marked with an error and
    /// false is returned.
    /// </summary>
    private bool CheckRecievedConfigAgainstInstrumentSelection()
    {
      if ((m_InstrumentSelectionControls == null) || (m_InstrumentSelectionControls.Count == 0))
      {
        return true;
      }

      if ((m_Config == null) || (m_Config.Driver == null) || (m_Config.Driver.DeviceConfigs == null))
      {
        MessageBox.Show(Properties.Resources.ERR_TalrelorConfiguration);
        return false;
      }

      foreach (Control ctrl in m_InstrumentSelectionControls)
      {
        var cb = ctrl as ComboBox;
        if ((cb != null) && (cb.SelectedItem != null))
        {
          if (!CheckInstrumentAvailability(ctrl, cb.SelectedItem as TalrelorIdentDataBindingItem))
          {
            return false;
          }
        }

        var checkblist = ctrl as CheckedListBox;
        if ((checkblist != null) && (checkblist.CheckedItems != null))
        {
          foreach (object clItem in checkblist.CheckedItems)
          {
            if (!CheckInstrumentAvailability(ctrl, clItem as TalrelorIdentDataBindingItem))
            {
              return false;
            }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// A null item or one without identification (the none entry) always passes. The match is by
    /// instrument type only, so one configuration covers two selected modules of the same type.
    /// </summary>
    private bool CheckInstrumentAvailability(Control ctrl, TalrelorIdentDataBindingItem item)
    {
      if ((item != null) && (item.Ident != null))
      {
        if (!m_Config.Driver.DeviceConfigs.Exists(elem => elem.TalrelorInstrumentType == item.Ident.TalrelorInstrumentType))
        {
          m_ErrorProvider.SetError(ctrl,
                                   string.Format(CultureInfo.CurrentCulture,
                                                 Properties.Resources.ERR_SelectedInstWithOutCfg, item.DisplayName));
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Rebuilds the device configurations from the current selection and the framework data. Status
    /// and configuration answers are required, the plate setup is optional, and the result is true
    /// only when the helper returns a list.
    /// </summary>
    private bool UpdateConfiguration(string defaultCfg, out string errMsg)
    {
      errMsg = null;

      if (m_SendReceive == null)
      {
        errMsg = Properties.Resources.ERR_SendRecieveIsNull;
        return false;
      }

      var paramForBuildingConfig = new ParamtersForBuildingConfig
                                     {
                                       CmCurrentConfig = string.IsNullOrEmpty(defaultCfg)
                                                           ? m_XmlHelper.Serialize(m_Config)
                                                           : defaultCfg
                                     };

      string ret;

      var devSelection = CollectSelectedDevicesFromCobos();

      if(devSelection == null
        || devSelection.Count == 0)
      {
        errMsg = Properties.Resources.ERR_NoDeviceSelected;
        return false;
      }

      // InitFramework is sent with the current selection before the three queries, and its own
      // answer is not inspected.
      m_SendReceive.SendReceiveEx(CreateInitFrameworkCmd(SendRecieveCommands.InitFramework), out ret);
      m_SendReceive.SendReceiveEx(string.Format(CultureInfo.InvariantCulture, "{0}",
                                                SendRecieveCommands.GetDallenorConfiguration), out ret);
      var fwAnswer = new CmdResponse(ret);

      if (fwAnswer.Success)
      {
        paramForBuildingConfig.TalrelorConfig = fwAnswer.GetValueOfTypeFromObjectArr<string>();
      }

      m_SendReceive.SendReceiveEx(string.Format(CultureInfo.InvariantCulture, "{0}",
                                                SendRecieveCommands.GetPlateSetup), out ret);
      fwAnswer = new CmdResponse(ret);
      if (fwAnswer.Success)
      {
        paramForBuildingConfig.TalrelorPlateSetup = fwAnswer.GetValueOfTypeFromObjectArr<string>();
      }

      m_SendReceive.SendReceiveEx(string.Format(CultureInfo.InvariantCulture, "{0}",
                                                SendRecieveCommands.GetStatusDetail), out ret);
      fwAnswer = new CmdResponse(ret);
      if (fwAnswer.Success)
      {
        paramForBuildingConfig.TalrelorStatus = fwAnswer.GetValueOfTypeFromObjectArr<string>();
      }

      if ( string.IsNullOrEmpty(paramForBuildingConfig.TalrelorStatus)
        || string.IsNullOrEmpty(paramForBuildingConfig.TalrelorConfig))
      {
        errMsg = Properties.Resources.ERR_TalrelorConfiguration;
        return false;
      }

      m_Config.Driver.DeviceConfigs = m_ConfigHelper .CreateConfigFromTalrelorData(paramForBuildingConfig, devSelection);

      if ((m_Config != null ) && (m_Config.Driver != null ))
      {
        if ((m_Config.Driver.MainDevice != null))
        {
          // The device count follows the rebuilt list, and is 0 when the helper returned null.
          m_Config.Driver.MainDevice.NumberOfDevices = (m_Config.Driver.DeviceConfigs != null)
                                                         ? m_Config.Driver.DeviceConfigs.Count
                                                         : 0;
        }
        return (m_Config.Driver.DeviceConfigs != null );
      }
      return false;
    }

    /// <summary>
    /// Maps serial to instrument type for every selected combo item and checked detector. With no
    /// ValueMember, SelectedValue is the bound item itself; the none entry is skipped because its
    /// identification is null. Example: a detector and a pump with serial "S1" give the pump's
    /// type, since pumps are walked after detectors.
    /// </summary>
    private Dictionary<string, string> CollectSelectedDevicesFromCobos()
    {
      if (m_InstrumentSelectionControls == null)
      {
        return null;
      }

      var devices = new Dictionary<string, string>();

      foreach (var ctrl in m_InstrumentSelectionControls)
      {
        var cb = ctrl as ComboBox;
        if ((cb != null) && (cb.SelectedValue != null) && (cb.SelectedValue is TalrelorIdentDataBindingItem))
        {
          var item = cb.SelectedValue as TalrelorIdentDataBindingItem;
          if ((item != null) && (item.Ident != null))
          {
            // Keyed by serial, so of two selected items with the same serial the later one is kept.
            devices[item.Serial] = item.Ident.TalrelorInstrumentType;
          }
        }

        var clb = ctrl as CheckedListBox;
        if ((clb != null) && (clb.CheckedItems != null))
        {
          foreach (object clbVal in clb.CheckedItems)
          {
            var item = clbVal as TalrelorIdentDataBindingItem;
            if ((item != null) && (item.Ident != null))
            {
              devices[item.Serial] = item.Ident.TalrelorInstrumentType;
            }
          }
        }
      }
      return devices;
    }

    /// <summary>
    /// An empty mapping leaves the list null, which later disables all selection controls.
    /// </summary>
    private void InitTalrelorIdentList()
    {
      string toDeserialize = m_ConfigHelper.LoadCmTalrelorMapping();

      if (!string.IsNullOrEmpty(toDeserialize))
      {
        m_TalrelorDeviceIdentList = m_XmlHelper.Deserialize<TalrelorDeviceIdentificationList>(toDeserialize);
      }
    }

    /// <summary>
    /// Returns null both for a type not in the mapping and, through the caught exception, when the
    /// mapping was never loaded.
    /// </summary>
    private TalrelorDeviceIdentification GetTalrelorDeviceIdentifierFromList(string ident)
    {
      try
      {
        return m_TalrelorDeviceIdentList.List.Find(elem => elem.TalrelorInstrumentType == ident);
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// In wizard mode the switch request carries no selection; otherwise the selection is appended
    /// as for InitFramework. On failure the page falls back to playback with m_InitContext cleared,
    /// so the lists are refilled from the demo source.
    /// </summary>
    private void ProcessRealCommInstanceRequest()
    {
      string ret;
      if (IsWizardMode) {
        m_SendReceive.SendReceiveEx(
          string.Format(CultureInfo.InvariantCulture, "{0}", SendRecieveCommands.ChangeToRealMode), out ret);
      }
      else
      {
        m_SendReceive.SendReceiveEx(CreateInitFrameworkCmd(SendRecieveCommands.ChangeToRealMode), out ret);
      }
      
      var answer = new CmdResponse(ret);
      if (answer.Failed)
      {
        MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_ActivateRealMode,
                                      answer.ErrMessage));
        m_InitContext = false;
        m_RbDemoRead.Checked = true;
        Trace.WriteLine(answer.ErrMessage);
      }
    }

    /// <summary>
    /// Builds "COMMAND;" followed by one "type#serial;" per selected device, e.g.
    /// "InitFramework;PumpA#17;DetB#42;".
    /// </summary>
    private string CreateInitFrameworkCmd(SendRecieveCommands cmd)
    {
      var stb = new StringBuilder();
      stb.AppendFormat(CultureInfo.InvariantCulture, "{0}", cmd);
      stb.AppendFormat(CultureInfo.InvariantCulture, "{0}", SendReceiveSplit);

      var devices = new Dictionary<string, string>(CollectSelectedDevicesFromCobos());
      foreach (var pair in devices)
      {
        if ((pair.Key != null) && (pair.Value != null))
        {
          stb.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}{2}{3}", pair.Value, TalrelorSerialDeviceIdentSplit,
                           pair.Key, SendReceiveSplit);
        }
      }
      return stb.ToString();
    }

    /// <summary>
    /// Acts only once the unit list has been bound; setting Text to the localized name of the
    /// stored unit selects the list entry with that text.
    /// </summary>
    private void UpdateSystemPressureCobo()
    {
      if ((m_Config != null )
        && (m_Config.Driver != null)
        && !string.IsNullOrEmpty(m_Config.Driver.SystemPressureUnit))
      {
        var pressbo = m_CoboPressUnit.DataSource as List<string>;
        if (pressbo != null)
        {
            m_CoboPressUnit.Text =
              PhysicalUnits.GetLocalizedName(PhysicalUnits.FindForNonLocalizedName(m_Config.Driver.SystemPressureUnit));
        }
      }
    }

    /// <summary>
    /// Returns the selection as "type#serial;" entries with no command prefix, or null when the
    /// control list is null.
    /// </summary>
    internal string GetUsedModules()
    {
      var devices = CollectSelectedDevicesFromCobos();
      if (devices != null)
      {
        var stb = new StringBuilder();
        foreach (var pair in devices)
        {
          stb.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}{2};", pair.Value, TalrelorSerialDeviceIdentSplit,
                           pair.Key);
        }
        return stb.ToString();
      }
      return null;
    }

    /// <summary>
    /// False whenever there is no main form.
    /// </summary>
    private bool IsWizardMode
    {
      get
      {
        return ((m_MainForm != null) && m_MainForm.IsWizardMode);
      }
    }

    #region IWizardPage impl

    /// <summary>
    /// Forwards to the Dispose(bool) override, which also disposes the designer components.
    /// </summary>
    void AcquityConfigUi.IWizardPage.Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// This page holds no single device configuration, so it always returns null.
    /// </summary>
    public DeviceConfig GetCurrentConfig()
    {
      return null;
    }

    public TopicId GetCurrentHelpTopic()
    {
      return m_TopicId;
    }

    /// <summary>
    /// Resets the console flag, which the next Validating recomputes from the process list, and
    /// re-reads the pressure unit.
    /// </summary>
    public void SetVisible(bool b)
    {
      Visible = b;
      m_IsConsoleActive = false;
      UpdateSystemPressureCobo();
    }

    public void SetFocus()
    {
      Focus();
    }

    #endregion
  }
}
