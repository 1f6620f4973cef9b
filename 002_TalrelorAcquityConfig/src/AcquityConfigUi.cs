/*
 * Hosts the configuration dialog for the Acquity driver. It takes the stored configuration XML as
 * a string, deserializes it into a Configuration object, lets the user edit it through one page
 * per device, and serializes it back with the original root attributes restored.
 * ShowConfigurationDialog runs Init to parse the string. It then picks wizard mode when the
 * driver's InitialConfig flag is set, showing one page at a time in m_WizardPagePanel with Back
 * and Next; otherwise it picks normal mode, showing every page as a tab. In both modes m_Pages
 * holds the common settings page first, then one page per device and sub-module in depth-first
 * order, and either m_SelectedIndex or the selected tab index points into it. The form passes
 * itself and one shared ValidationHelper to every page, and exposes internal methods that change
 * the page list and the button states.
 */
using System;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;
using Mivotor.PhysicalUnits;

using Talrelor.VelnoZa;

using System.Collections.Generic;
using System.Xml;

namespace Talrelor.Acquity.Config
{
    [DriverID("Mivotor.Talrelor.Acquity.System")]
    [CustomIcon("Acquity.bmp")]
    public partial class AcquityConfigUi : Form, IConfigurationPlugin, IConfigurationDescriptors
    {
        #region Members
        /// <summary>
        /// Set from the host's exchange object in ShowConfigurationDialog; it is null when that
        /// object does not implement IConfigSendReceive.
        /// </summary>
        private IConfigSendReceive m_SendReceive;
        private readonly HelpManager m_HelpManager;
        private Configuration m_AcqConfiguration;
        /// <summary>
        /// Common settings page at 0, then device pages in depth-first order; in normal mode
        /// position i also matches tab i.
        /// </summary>
        private readonly List<IWizardPage> m_Pages;
        private IWizardPage m_FirstPage;
        /// <summary>
        /// Index into m_Pages of the page shown in wizard mode; -1 means no page is active, which
        /// makes OnClickBack and OnClickNext ignore clicks.
        /// </summary>
        private int m_SelectedIndex;
        /// <summary>
        /// Root attributes read from the incoming XML in Init and written back onto the serialized
        /// output by the Configuration getter, so they survive a round trip through the object
        /// model.
        /// </summary>
        private XmlAttributeCollection m_Attributes;
        private readonly XmlHelper m_XmlHelper;
        /// <summary>
        /// Raw XML last handed in through the Configuration setter; Init, ConfigurationReport and
        /// ConnectInfo parse it on demand.
        /// </summary>
        private string m_ConfigString;
        private bool m_IsDebugActive;
        private bool m_IsWizardMode;
        private readonly ValidationHelper m_ValidationHelper;
        private TabControl m_TabControl;
        /// <summary>
        /// Tab captions per device type, filled in the constructor; an entry is null when its
        /// resource is missing, and AddTabPages then falls back to the generic caption.
        /// </summary>
        private readonly Dictionary<AcquityDeviceType, string> m_LocalizedDeviceTypes;
        /// <summary>
        /// Plate controls of sampler device pages; buttonOK_Click asks each one to update its
        /// supported plate names in the configuration.
        /// </summary>
        private readonly List<SamplerPlateConfig> m_SamplerPlateConfigControls;
        #endregion

        #region Constructor
        public AcquityConfigUi()
        {
            InitializeComponent();
            m_HelpManager = new HelpManager();
            m_XmlHelper = new XmlHelper();
            m_Pages = new List<IWizardPage>();
            m_SelectedIndex = -1;
            // No page precedes the first one, so Back starts disabled.
            buBack.Enabled = false;

            m_ValidationHelper = new ValidationHelper();

            m_LocalizedDeviceTypes = new Dictionary<AcquityDeviceType, string>();
            m_SamplerPlateConfigControls = new List<SamplerPlateConfig>();

            // Every enum value gets a caption from the resource named HID_ plus the value's name,
            // e.g. a value named X looks up HID_X.
            Array types = Enum.GetValues(typeof(AcquityDeviceType));
            foreach (AcquityDeviceType type in types)
            {
                m_LocalizedDeviceTypes.Add(
                    type,
                    Properties.Resources.ResourceManager.GetString(
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "HID_{0}", type)));
            }
        }


        #endregion

        #region IConfigurationPlugin Members

        string IConfigurationPlugin.Configuration
        {
            get
            {
                // Without a loaded configuration the getter returns an empty string.
                if (m_AcqConfiguration != null)
                {
                    if (m_AcqConfiguration.Driver != null)
                    {
                        // The debug flag received from the host is copied into the driver section
                        // before serializing, so the saved XML records it.
                        m_AcqConfiguration.Driver.DebugModeActive = m_IsDebugActive;
                    }

                    try
                    {
                        string serXml;

                        serXml = m_XmlHelper.Serialize(this.m_AcqConfiguration);
                        // Re-applies the root attributes captured by Init onto the freshly
                        // serialized XML.
                        serXml = m_XmlHelper.SetAttributeValues(serXml, this.m_Attributes);

                        return serXml;
                    }
                    catch (Exception ex)
                    {
                        // Any serialization failure is traced and yields an empty string rather
                        // than an exception.
                        System.Diagnostics.Trace.WriteLine(string.Format("AcquityConfig GetConfiguration log -> Exp: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                m_ConfigString = value;
            }
        }

        internal OperationMode CurrentOpearationMode
        {
            get
            {
                if (this.m_AcqConfiguration == null 
                    || this.m_AcqConfiguration.Driver == null)
                {
                    // With no configuration or driver loaded, the mode is reported as DemoRead.
                    return OperationMode.DemoRead;
                }

                return this.m_AcqConfiguration.Driver.OperationMode;
            }
        }

        string IConfigurationPlugin.ConfigurationReport
        {
            get
            {
                try
                {
                    // Loads the configuration lazily when the dialog was never shown, so a report
                    // can be built straight from the stored string.
                    if (m_AcqConfiguration == null)
                    {
                        m_AcqConfiguration = m_XmlHelper.Deserialize<Configuration>(m_ConfigString);
                    }

                    ReportGenerator generator = new ReportGenerator(m_AcqConfiguration);
                    return generator.GetReport();
                }
                catch (Exception ex)
                {
                    // Any failure, including a parse error, becomes a localized message carrying
                    // the exception text instead of propagating.
                    return string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Talrelor.Acquity.Config.Properties.Resources.ERR_CreateReport,
                        ex.Message);
                }
            }
        }

        internal IConfigSendReceive GetSendReceive
        {
            get
            {
                return m_SendReceive;
            }
        }

        bool IConfigurationPlugin.ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            m_SendReceive = configDriverExchange as IConfigSendReceive;

            // Must be read before Init and mode selection, since page construction uses
            // m_IsDebugActive to choose generic views.
            m_IsDebugActive = configDriverExchange.DebugMode;
            if (Init() == true)
            {
                // Wizard mode is chosen only when a driver section exists and its InitialConfig
                // flag is true; anything else opens the tab view.
                m_IsWizardMode = (m_AcqConfiguration != null) && 
                                 (m_AcqConfiguration.Driver != null) &&
                                  m_AcqConfiguration.Driver.InitialConfig;

                if (m_IsWizardMode)
                {
                    ActivateWizardMode();
                }
                else
                {
                    ActivateNormalMode();
                }

                // Runs modally; the OK and Cancel handlers set DialogResult.
                ShowDialog(configDriverExchange.ParentWindow);
                // Only Cancel reports false to the host; after a failed Init the error message is
                // shown without the dialog and true is returned.
                if (DialogResult == DialogResult.Cancel)
                {
                    return false;
                }
            }
            else
            {
                MessageBox.Show(Talrelor.Acquity.Config.Properties.Resources.ERR_FailedToReadConfig);
            }

            return true;
        }
        #endregion

        #region UIEvent

        private void buttonOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;

            //After clicking OK/Finish button, will reset the InitialConfig flag as false
            //Until Chromeleon calls the add instrnment for the wizard mode
            if (m_AcqConfiguration != null && m_AcqConfiguration.Driver != null)
            {
                // ShowConfigurationDialog opens the wizard only while this flag is true.
                m_AcqConfiguration.Driver.InitialConfig = false;
            }

            // Each collected sampler plate control updates its supported plate names before the
            // form closes.
            if (m_SamplerPlateConfigControls != null && m_SamplerPlateConfigControls.Count > 0)
            {
                for (int i = 0; i < m_SamplerPlateConfigControls.Count; i++)
                {
                    SamplerPlateConfig ctrl = m_SamplerPlateConfigControls[i];
                    ctrl.UpdateSupportedPlateNamesInCfg();
                }
            }
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, and ShowConfigurationDialog then
            // returns false; the button has CausesValidation off, so it works even while a field
            // is invalid.
            DialogResult = DialogResult.Cancel;
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
        }

        private void Config_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
            // Marking the event handled stops the F1 request from bubbling to a parent control's
            // HelpRequested handler.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Picks the help topic of the visible page. In wizard mode that is
        /// m_Pages[m_SelectedIndex]; in normal mode it is the page whose index equals the selected
        /// tab, which holds because tabs and m_Pages are built in the same order. Any index outside
        /// the list gives the general topic.
        /// </summary>
        private TopicId GetCurrentHelpTopic()
        {
            if (m_IsWizardMode)
            {
                if (m_Pages == null ||
                    m_SelectedIndex < 0 ||
                    m_SelectedIndex >= m_Pages.Count)
                {
                    return TopicId.CntxtGroupGeneral;
                }
            }

            if (!m_IsWizardMode)
            {
                int selectedIndex = m_TabControl.SelectedIndex;
                if (m_Pages != null &&
                    selectedIndex < m_Pages.Count &&
                    selectedIndex >= 0 &&
                    m_Pages[selectedIndex] != null)
                {
                    return m_Pages[selectedIndex].GetCurrentHelpTopic();
                }

                return TopicId.CntxtGroupGeneral;
            }

            // Reached only in wizard mode, with an index already checked to be in range.
            return m_Pages[m_SelectedIndex].GetCurrentHelpTopic();
        }

        /// <summary>
        /// Reads the configuration and initializes the config plugin.
        /// </summary>
        private bool Init()
        {
            // Fallback copy of the configuration already in memory, restored if the new string
            // cannot be used.
            string oldConfigValue = string.Empty;
            m_ValidationHelper.Reset();

            if (string.IsNullOrEmpty(m_ConfigString) == false)
            {

                m_Attributes = m_XmlHelper.GetAttributeValues(m_ConfigString);

                if (m_AcqConfiguration != null)
                {
                    try
                    {
                        oldConfigValue = m_XmlHelper.Serialize(m_AcqConfiguration);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(
                            "AcquityConfig GetConfiguration log -> " + ex.Message + Environment.NewLine + ex.StackTrace);
                        
                    }
                }

                try
                {
                    m_AcqConfiguration = m_XmlHelper.Deserialize<Configuration>(m_ConfigString);
                    // Rejects a missing driver section or a ConfigVersion below 3.0; e.g. version
                    // 2.5 throws here and takes the same path as an XML parse error.
                    if (m_AcqConfiguration == null ||
                        m_AcqConfiguration.Driver == null ||
                        m_AcqConfiguration.Driver.ConfigVersion < 3.0)
                    {
                        throw new Exception(@"Convert config, old config detected");
                    }
                }
                catch (Exception convertEx)
                {
                    System.Diagnostics.Trace.WriteLine(
                        "AcquityConfig GetConfiguration log -> " + convertEx.Message + Environment.NewLine + convertEx.StackTrace);

                    // Puts back the previous in-memory configuration and returns false, so
                    // ShowConfigurationDialog shows the read error instead of the dialog.
                    m_AcqConfiguration = m_XmlHelper.Deserialize<Configuration>(oldConfigValue);
                    return false;
                }

                return true;
            }

            // An empty or null string also counts as a failed read.
            return false;
        }

        /// <summary>
        /// Rebuilds every device page after the common settings page in m_FirstPage, which must be
        /// set first. Wizard mode refills m_Pages and shows page 0; normal mode drops all tabs
        /// after the first and re-adds one tab per device.
        /// </summary>
        internal void CreateDevicePages(Configuration config)
        {
            this.m_ValidationHelper.Reset();
            // Read before config is stored below, so the pages come from the driver that was
            // current on entry.
            Talrelor.VelnoZa.Driver driverCfg = this.m_AcqConfiguration.Driver;

            if (m_IsWizardMode)
            {
                // A configuration without a device list leaves m_Pages untouched and disables
                // Next.
                if (config == null || config.Driver == null || config.Driver.DeviceConfigs == null)
                {
                    this.buNext.Enabled = false;
                    return;
                }

                m_AcqConfiguration = config;

                m_Pages.Clear();
                m_Pages.Add(m_FirstPage); 
                this.AddWizardPages(driverCfg.DeviceConfigs);

                this.m_WizardPagePanel.Controls.Clear();
                this.ActivatePage(0);
                // Next is usable only when at least one device page follows the common settings
                // page.
                this.buNext.Enabled = this.m_Pages.Count > 1;
            }
            else
            {
                // Layout is suspended while tabs are removed and added, and resumed once at the
                // end.
                SuspendLayout();

                m_Pages.Clear();
                m_Pages.Add(m_FirstPage); // Add the common settings page as first page.

                // Remove all device page, exception "CommonSettings"
                if (this.m_TabControl.TabCount > 1)
                {
                    while (this.m_TabControl.TabCount > 1)
                    {
                        this.m_TabControl.TabPages.RemoveAt(
                            this.m_TabControl.TabCount - 1);
                    }
                }

                AddTabPages(driverCfg.DeviceConfigs);

                ResumeLayout(true);
            }
        }

        /// <summary>
        /// Adds one page per device config and then, recursively, its SubModules, giving
        /// depth-first order: device A, A's sub-modules, then device B. The number passed to
        /// DeviceView is the position within the current list, starting at 1, so sub-modules
        /// restart at 1. Debug mode uses GenericDeviceView, and only DeviceView pages are searched
        /// for a plate control.
        /// </summary>
        private void AddWizardPages<T>(IList<T> cfg)
            where T : DeviceConfig
        {
            if (cfg != null &&
                cfg.Count > 0)
            {
                for (int i = 0; i < cfg.Count; i++)
                {
                    DeviceConfig dCfg = cfg[i];
                    DeviceView wizardDeviceView = null;

                    if (m_IsDebugActive)
                    {
                        m_Pages.Add(new GenericDeviceView(dCfg, this, m_ValidationHelper));
                    }
                    else
                    {
                        wizardDeviceView = new DeviceView(dCfg, this, i + 1, this.m_ValidationHelper);
                        
                        m_Pages.Add(wizardDeviceView);
                    }

                    AddWizardPages(cfg[i].SubModules);
                    if (dCfg is SamplerConfig &&
                        wizardDeviceView != null && 
                        wizardDeviceView.SamplerPlateConfigCtrl != null)
                    {
                        m_SamplerPlateConfigControls.Add(wizardDeviceView.SamplerPlateConfigCtrl);
                    }
                }
            }
        }

        /// <summary>
        /// Same depth-first walk as AddWizardPages, but it wraps each page in a docked TabPage and
        /// adds tabs in the same order as m_Pages entries, keeping tab index and list index
        /// aligned.
        /// </summary>
        private void AddTabPages<T>(IList<T> cfg)
            where T : DeviceConfig
        {
            if (cfg != null &&
                cfg.Count > 0)
            {
                for (int i = 0; i < cfg.Count; i++)
                {
                    DeviceConfig devCfg = cfg[i];

                    string value;
                    m_LocalizedDeviceTypes.TryGetValue(devCfg.DeviceType, out value);
                    // A device type with no caption resource gets the generic caption.
                    if (string.IsNullOrEmpty(value))
                    {
                        value = Talrelor.Acquity.Config.Properties.Resources.HID_Generic;
                    }

                    TabPage page = new TabPage(value);
                    DeviceView deviceView = null;

                    if (m_IsDebugActive)
                    {
                        var control = new GenericDeviceView(devCfg, this, m_ValidationHelper)
                                  {
                                      Dock = DockStyle.Fill,
                                  };
                        page.Controls.Add(control);
                        m_Pages.Add(control);
                    }
                    else
                    {
                        deviceView = new DeviceView(devCfg, this, i + 1, m_ValidationHelper)
                                              {
                                                  Dock = DockStyle.Fill,
                                              };
                        page.Controls.Add(deviceView);
                        m_Pages.Add(deviceView);
                    }

                    m_TabControl.TabPages.Add(page);
                    AddTabPages(cfg[i].SubModules);

                    if ((devCfg is SamplerConfig) && 
                        deviceView != null &&
                        deviceView.SamplerPlateConfigCtrl != null)
                    {
                        m_SamplerPlateConfigControls.Add(deviceView.SamplerPlateConfigCtrl);
                    }
                }
            }
        }

        /// <summary>
        /// Changes m_Pages only; tabs and the wizard panel are not touched here. A negative index
        /// becomes 1, just after the common settings page. An index of at least m_Pages.Count
        /// appends: with 3 pages, index 5 appends at position 3, while index 2 inserts and shifts
        /// the old page 2 to 3. Index 0 inserts before the common settings page.
        /// </summary>
        internal void InsertPage(DeviceConfig cfg, int index)
        {
            if (cfg != null)
            {
                // In debug mode the generic view is always appended and the buttons are not
                // refreshed.
                if (m_IsDebugActive)
                {
                    m_Pages.Add(new GenericDeviceView(cfg, this, m_ValidationHelper));
                    return;
                }

                if (index < 0)
                {
                    index = 1;
                }

                // "inserting" in the very end means "adding". 
                // insert somewhere in the middle means inserting.
                if (index > 0 && index >= m_Pages.Count)
                {
                    m_Pages.Add(new DeviceView(
                        cfg, this, index,
                        this.m_ValidationHelper));
                }
                else
                {
                    m_Pages.Insert(
                        index, new DeviceView(
                        cfg, this, index,
                        this.m_ValidationHelper));
                }

                UpdateButtons();
            }
        }

        internal void SetFinishButtonStatus(bool allowFinishing)
        {
            this.buFinish.Enabled = allowFinishing;
        }

        internal void SetNextButtonStatus(bool allowNext)
        {
            this.buNext.Enabled = allowNext;
        }

        /// <summary>
        /// Removes the first page whose GetCurrentConfig() equals cfg by ==; pages of its
        /// sub-modules stay, and m_SelectedIndex is not adjusted. Buttons are refreshed even when
        /// nothing matched.
        /// </summary>
        internal void RemovePage(DeviceConfig cfg)
        {
            if (cfg == null)
            {
                return;
            }

            IWizardPage page = m_Pages.Find(elem => (elem.GetCurrentConfig() == cfg));
            if (page != null)
            {
                m_Pages.Remove(page);
            }

            UpdateButtons();
        }

        /// <summary>
        /// Next is enabled only when a page follows the selected one, and Back only when one
        /// precedes it; e.g. with 4 pages, index 2 enables both, index 3 enables only Back, and -1
        /// enables only Next.
        /// </summary>
        private void UpdateButtons()
        {
            //Only if not the last page : disable Next button
            if ((m_SelectedIndex + 1) < m_Pages.Count)
            {
                buNext.Enabled = (m_SelectedIndex < (m_Pages.Count - 1));
            }
            else
            {
                buNext.Enabled = false;
            }

            buBack.Enabled = (m_SelectedIndex > 0);
        }

        private void ActivateWizardMode()
        {
            // The common settings page must exist before CreateDevicePages puts it at position 0.
            m_FirstPage = new CommonSettingsPage(m_AcqConfiguration, this, m_IsDebugActive, 0, m_ValidationHelper);

            CreateDevicePages(this.m_AcqConfiguration);

            m_SelectedIndex = -1;
            ActivatePage(0);
        }

        /// <summary>
        /// Out-of-range indices are ignored. The page is hidden, made the only control in
        /// m_WizardPagePanel and filled to its size, then shown and focused; m_SelectedIndex
        /// changes even if the page is not a Control.
        /// </summary>
        private void ActivatePage(int newIndex)
        {
            if (m_Pages == null)
            {
                return;
            }

            if (newIndex < 0 || newIndex >= m_Pages.Count)
            {
                return;
            }

            IWizardPage page = m_Pages[newIndex];

            if (page != null)
            {
                page.SetVisible(false);
            }

            Control pageControl = page as Control;

            m_SelectedIndex = newIndex;
            if (pageControl != null)
            {
                pageControl.Dock = DockStyle.Fill;
                m_WizardPagePanel.Controls.Clear();
                m_WizardPagePanel.Controls.Add(pageControl);
            }

            if (page != null)
            {
                page.SetVisible(true);

                //Set focus on the first control on the screen
                page.SetFocus();
            }
        }

        /// <summary>
        /// Validates all enabled, visible child controls of the form before leaving the selected
        /// page. Back and Next have CausesValidation off, so this is the only check when they are
        /// clicked; a failed check returns false and the caller stays on the page.
        /// </summary>
        private bool DeactivatePage()
        {
            if (m_Pages == null)
            {
                return true;
            }

            IWizardPage page = null;
            if (m_SelectedIndex != -1)
            {
                page = m_Pages[m_SelectedIndex];

                //Validata children before deactive curent page
                if (!this.ValidateChildren(ValidationConstraints.Enabled | ValidationConstraints.Visible))
                {
                    return false;
                }
            }

            if (page != null)
            {
                page.SetVisible(false);
            }

            // Any exception from clearing the panel is swallowed, so leaving the page still
            // returns true.
            try
            {
                m_WizardPagePanel.Controls.Clear();
            }
            catch (Exception)
            { 
                
            }

            return true;
        }
        /// <summary>
        /// Does nothing while no page is active; otherwise it moves one page back once the current
        /// page validates.
        /// </summary>
        private void OnClickBack(object sender, EventArgs e)
        {
            if (m_SelectedIndex != -1)
            {
                if (!DeactivatePage())
                {
                    //Stay the same page
                    return;
                }

                if ((m_SelectedIndex - 1) >= 0)
                {
                    ActivatePage(m_SelectedIndex - 1);
                    buBack.Enabled = (m_SelectedIndex > 0);
                }
                else
                {
                    buBack.Enabled = false;
                }

                buNext.Enabled = (m_SelectedIndex < m_Pages.Count);
            }
        }

        /// <summary>
        /// Leaves the current page only after it validates, then moves one page forward; e.g. with
        /// 4 pages, going from index 2 to 3 disables Next and keeps Back enabled.
        /// </summary>
        private void OnClickNext(object sender, EventArgs e)
        {
            if (m_SelectedIndex != -1)
            {
                if (!DeactivatePage())
                {
                    //Stay the same page
                    return;
                }

                if ((m_SelectedIndex + 1) < m_Pages.Count)
                {
                    ActivatePage(m_SelectedIndex + 1);
                    buNext.Enabled = (m_SelectedIndex < (m_Pages.Count - 1));
                }
                else
                {
                    buNext.Enabled = false;
                }

                buBack.Enabled = (m_SelectedIndex > 0);
            }
        }

        internal Boolean IsWizardMode
        {
            get
            {
                return this.m_IsWizardMode;
            }
        }
        /// <summary>
        /// Swaps the wizard panel for a multiline TabControl at the same position and size, and
        /// removes Back and Next, so navigation is by tab only. The common settings page becomes
        /// tab 0 and m_FirstPage, matching position 0 of m_Pages set by CreateDevicePages.
        /// </summary>
        private void ActivateNormalMode()
        {
            //Replace the m_WizardPagePanel with m_TabControl
            this.m_TabControl = new TabControl()
            {
                Size = this.m_WizardPagePanel.Size,
                Location = this.m_WizardPagePanel.Location,
                Anchor = this.m_WizardPagePanel.Anchor,
                Margin = this.m_WizardPagePanel.Margin,
                TabIndex = this.m_WizardPagePanel.TabIndex,
                Multiline = true
            };

            this.Controls.Remove(m_WizardPagePanel);
            this.Controls.Add(this.m_TabControl);

            //Clear the previous and next buttons
            this.Controls.Remove(this.buBack);
            this.Controls.Remove(this.buNext);

            TabPage tabpage = new TabPage(Properties.Resources.Caption_CommonSettings);
            m_FirstPage = new CommonSettingsPage(m_AcqConfiguration, this, m_IsDebugActive, 0, m_ValidationHelper);
            tabpage.Controls.Add(m_FirstPage as Control);
            this.m_TabControl.TabPages.Add(tabpage);

            CreateDevicePages(m_AcqConfiguration);
        }

        /// <summary>
        /// Parses the stored string lazily, like ConfigurationReport, then returns the virtual
        /// caption for DemoRead and the real caption for any other operation mode; it is empty when
        /// no driver section is present.
        /// </summary>
        public string ConnectInfo
        {
            get
            {
                if (m_AcqConfiguration == null && !string.IsNullOrEmpty(m_ConfigString))
                {
                    m_AcqConfiguration = m_XmlHelper.Deserialize<Configuration>(m_ConfigString);
                }

                if (m_AcqConfiguration != null && 
                    m_AcqConfiguration.Driver != null)
                {
                    if (m_AcqConfiguration.Driver.OperationMode == OperationMode.DemoRead)
                    {
                        return Talrelor.Acquity.Config.Properties.Resources.HID_Virtual;
                    }
                    else
                    {
                        return Talrelor.Acquity.Config.Properties.Resources.HID_Real;
                    }
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Returns an empty string for every instrument.
        /// </summary>
        public string InstrumentInfo(InstrumentID instrument)
        {
            return string.Empty;
        }
        #endregion

        #region Inner types

        /// <summary>
        /// Contract every page in m_Pages meets; GetCurrentConfig lets RemovePage find a page by
        /// its device configuration.
        /// </summary>
        internal interface IWizardPage
        {
            void SetVisible(bool b);
            void SetFocus();
            void Dispose();
            TopicId GetCurrentHelpTopic();
            DeviceConfig GetCurrentConfig();
        }

        #endregion
    }
}
