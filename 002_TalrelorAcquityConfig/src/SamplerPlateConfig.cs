using System;
using Talrelor.VelnoZa;
using System.Xml;
using Talrelor.Acquity.Driver;
using System.Globalization;
using Talrelor.Acquity.Config.Properties;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Torrerix.DDK;

namespace Talrelor.Acquity.Config
{
    /// <summary>
    /// Summary description for SamplerPlateConfig.
    /// </summary>
    public partial class SamplerPlateConfig : UserControl
    {
        #region Constants
        // Max number of plates that can be configured.
        private const int MaxNumOfPlates = 22;
        #endregion

        #region Fields

        /// <summary>
        /// store sampler configuration
        /// </summary>
        private SamplerConfig m_SamplerCfg = null;

        /// <summary>
        /// main form
        /// </summary>
        private AcquityConfigUi m_MainForm = null;

        /// <summary>
        /// store the index of this page in wizard mode
        /// </summary>
        private int m_WizardPageIndex;

        /// <summary>
        /// Binding container for plate type data grid View
        /// </summary>
        private BindingList<PlateBindingObject> m_PlateBindingContainer = null;

        // Number of plates to be used in data binding.
        private int m_NumberOfPlates = 0;

        // List of supported plates.
        private List<Plate> m_SupportedPlates = null;
        #endregion

        #region C'tors
        /// <summary>
        /// Constructor
        /// </summary>
        public SamplerPlateConfig()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize control
        /// </summary>
        /// <param name="cfg">Reference object of Sampler config</param>
        /// <param name="mainForm">Pass main form to this control</param>
        /// <param name="pageIndex">the index of this page in wizard mode</param>
        public void Initialize(SamplerConfig cfg, AcquityConfigUi mainForm, int pageIndex)
        {
            try
            {
                m_SamplerCfg = cfg;
                m_MainForm = mainForm;
                m_checkBoxAllowChangingPlates.Checked = (cfg != null) ? cfg.AllowUsersToChangeTrayType : false;

                InitDataGrid();

                FillDataGrid();

                m_WizardPageIndex = pageIndex;
                // Load is subscribed here rather than in the designer, so its handler, which reads
                // m_SamplerCfg and m_MainForm, only runs on a control that has been through
                // Initialize.
                Load += new EventHandler(SamplerPlateConfig_Load);
                m_PlateGrid.Enabled = !m_checkBoxAllowChangingPlates.Checked;
                m_PlateGrid.Visible = !m_checkBoxAllowChangingPlates.Checked;
                // This is subscribed only after Checked was set from the config above, so that
                // first assignment does not write back to AllowUsersToChangeTrayType.
                m_checkBoxAllowChangingPlates.CheckedChanged += new EventHandler(m_checkBoxAllowChangingPlates_CheckedChanged);
            }
            catch (Exception)
            {
                // Any failure during initialization hides the page instead of passing the
                // exception to the caller.
                Visible = false;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Init plate data grid
        /// </summary>
        private void InitDataGrid()
        {
            ConfigHelper cfgHelper = new ConfigHelper();
            string supportedPlates = string.Empty;
            if (m_MainForm != null && m_MainForm.GetSendReceive != null)
            {
                string xmlResult;

                // Get supported plates.
                m_MainForm.GetSendReceive.SendReceiveEx(
                    string.Format(CultureInfo.InvariantCulture, "{0}", SendRecieveCommands.GetSupportedPlates),
                    out xmlResult);

                // Create result and check for succees.
                CmdResponse resp = new CmdResponse(xmlResult);
                if (resp.Success == true)
                {
                    supportedPlates = resp.GetValueOfTypeFromObjectArr<string>();
                }
            }

            if ((!string.IsNullOrEmpty(supportedPlates)))
            {
                m_SupportedPlates = cfgHelper.ExtractPlateDefinitionsFromXml(supportedPlates);
                if ((m_SupportedPlates != null) && (m_SupportedPlates.Count > 0))
                {
                    List<string> allPlates = new List<string>();
                    foreach (Plate currentPlate in m_SupportedPlates)
                    {
                        allPlates.Add(currentPlate.PlateName);
                    }
                    
                    DataGridViewComboBoxColumn columnCombo = new DataGridViewComboBoxColumn();
                    // The combo column takes over the PlateName binding from the designer's text
                    // column at index 1. Removing and inserting at the same index keeps position
                    // in column 0 and name in column 1, so code that reads Columns[1] still finds
                    // the name column.
                    columnCombo.DataPropertyName = m_PlateGrid.Columns[1].DataPropertyName;
                    columnCombo.HeaderText = Resources.HID_PlateCfgColHeader_PlateName;
                    columnCombo.DropDownWidth = 160;
                    columnCombo.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
                    columnCombo.DataSource = allPlates;
                    columnCombo.DefaultCellStyle = m_PlateGrid.Columns[1].DefaultCellStyle;
                    columnCombo.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    m_PlateGrid.Columns.RemoveAt(1);
                    m_PlateGrid.Columns.Insert(1, columnCombo);
                }
            }
            else
            {
                // The whole page is hidden and disabled when the instrument returns no supported
                // plates. That covers a missing main form, a failed response and an empty string,
                // so plate names are never edited without a list to pick from.
                Visible = Enabled = false;
            }
        }

        /// <summary>
        /// Fill the datagridview
        /// </summary>
        private void FillDataGrid()
        {
            if (null != m_SamplerCfg && null != m_SamplerCfg.PlateConfig)
            {
                if (null != m_SamplerCfg.PlateConfig.PlateDefinitions)
                {
                    m_PlateBindingContainer = new BindingList<PlateBindingObject>();
                    foreach (Plate p in m_SamplerCfg.PlateConfig.PlateDefinitions)
                    {
                        m_PlateBindingContainer.Add(new PlateBindingObject(p));
                    }
                }

                m_PlateGrid.DataSource = m_PlateBindingContainer;
            }
        }

        /// <summary>
        /// Event handle when checkBoSampleOrganizer Changed
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">EventArgs e</param>
        private void checkBoSampleOrganizer_CheckedChanged(object sender, EventArgs e)
        {
            if (m_MainForm != null)
            {
                m_MainForm.SetNextButtonStatus(checkBoSampleOrganizer.Checked);
            }
        }

        /// <summary>
        /// When this control being validated, the configuration object should be filled with the new values and 
        /// the samper organizer's configuration page should be inserted or deleted due to the 
        /// status of checkbox SampleOrganizer
        /// </summary>
        /// <param name="sender">Object kind of sender</param>
        /// <param name="e">EvenArgs</param>
        private void SamplerPlateConfig_Validated(object sender, EventArgs e)
        {
            if (null != m_SamplerCfg && null != m_MainForm && m_MainForm.CurrentOpearationMode == OperationMode.Real)
            {
                m_SamplerCfg.HasSampleOrganizer = checkBoSampleOrganizer.Checked;
                if ((null != m_SamplerCfg.PlateConfig) && (null != m_PlateBindingContainer) && (null != m_SupportedPlates))
                {
                    // Plate definitions are rebuilt from the grid rows. A row whose name matches
                    // no supported plate produces no definition and is dropped.
                    m_SamplerCfg.PlateConfig.PlateDefinitions.Clear();
                    Plate plate;
                    foreach (PlateBindingObject b in m_PlateBindingContainer)
                    {
                        try
                        {
                            PlateBindingObject avoidAccessToModifiedClosure = b;
                            // The match is by exact, case-sensitive name. If names repeat, the
                            // first supported plate wins.
                            plate = m_SupportedPlates.Find(elem => elem.PlateName == avoidAccessToModifiedClosure.PlateName);
                            if (null != plate)
                            {
                                // The clone gives each position its own Plate, so setting Position
                                // below leaves the shared entry in m_SupportedPlates unchanged.
                                plate = plate.Clone() as Plate;
                            }
                            if (null != plate)
                            {
                                plate.Position = b.PlatePosition;
                                m_SamplerCfg.PlateConfig.PlateDefinitions.Add(plate);
                            }
                        }
                        catch (Exception) { }
                    }

                    if (checkBoSampleOrganizer.Checked && (m_SamplerCfg.SubModules != null))
                    {
                        // The organizer config and page are added only when none exists yet, so
                        // validating twice does not create a duplicate page.
                        if (!m_SamplerCfg.SubModules.Exists(elem => elem.DeviceType == AcquityDeviceType.SampleOrganizer))
                        {
                            // we didn't find Sampler Organizer's CFG, we should generate it manually.
                            InsertSamplerOrganizerCfgAndPage();
                        }
                    }
                    else if (!checkBoSampleOrganizer.Checked && (m_SamplerCfg.SubModules != null))
                    {
                        // FindAll returns a separate list, so removing from SubModules inside the
                        // loop does not change the list being enumerated.
                        List<DeviceConfig> sampleOrganizerCfgs = m_SamplerCfg.SubModules.FindAll(elem => elem.DeviceType == AcquityDeviceType.SampleOrganizer);
                        if (m_MainForm != null)
                        {
                            foreach (DeviceConfig sampleOrgCfg in sampleOrganizerCfgs)
                            {
                                // Each organizer's page is removed before its config leaves
                                // SubModules.
                                m_MainForm.RemovePage(sampleOrgCfg);
                                m_SamplerCfg.SubModules.Remove(sampleOrgCfg);
                            }
                        }
                    } // End of else
                } // End of if
            }
        }// End of method


        /// <summary>
        /// Event handle when teboNumOfPlates_TextChanged, update the data grid base on 
        /// the number
        /// </summary>
        /// <param name="sender">Object kind of sender</param>
        /// <param name="e">EvenArgs</param>
        private void teboNumOfPlates_TextChanged(object sender, EventArgs e)
        {
            // Every edit starts by clearing the error and re-enabling Finish. The branches below
            // disable Finish again when the input is invalid.
            m_ErrProvider.Clear();
            if (m_MainForm != null)
            {
                m_MainForm.SetFinishButtonStatus(true);
            }

            if ( string.IsNullOrEmpty(teboNumOfPlates.Text))
            {
                // Empty text is not an error: Finish stays enabled and the grid keeps its current
                // rows.
                return;
            }

            int getNumber;
            // NumberStyles.Integer accepts surrounding whitespace and a leading sign. So "-3"
            // parses and is then rejected by the range check.
            if (int.TryParse(teboNumOfPlates.Text, System.Globalization.NumberStyles.Integer, 
                CultureInfo.CurrentCulture, out getNumber))
            {
                if (getNumber > 0 && getNumber <= MaxNumOfPlates)
                {
                    m_NumberOfPlates = getNumber;
                    if (m_NumberOfPlates > 2)
                    {
                        // More than two plates forces the organizer on, which also enables Next
                        // through its CheckedChanged handler. Going back to two or fewer plates
                        // never clears it.
                        checkBoSampleOrganizer.Checked = true;
                    }
                    UpdateDataBinding();
                }
                else
                {
                    // An out-of-range number is only flagged in Configuration mode. Text that does
                    // not parse is flagged in every mode.
                    if ((m_MainForm != null)
                        && (m_MainForm.CurrentOpearationMode == OperationMode.Real))
                    {
                        m_ErrProvider.SetError(teboNumOfPlates, String.Format(CultureInfo.CurrentCulture, Resources.ERR_InvalidNumberOfPlates, MaxNumOfPlates));
                        if (m_MainForm != null)
                        {
                            m_MainForm.SetFinishButtonStatus(false);
                        }
                    }
                }
            }
            else
            {
                m_ErrProvider.SetError(teboNumOfPlates, String.Format(CultureInfo.CurrentCulture, Resources.ERR_InvalidSigns, MaxNumOfPlates));
                if (m_MainForm != null)
                {
                    m_MainForm.SetFinishButtonStatus(false);
                }
            }
        }


        /// <summary>
        /// Update the data grid according to the value of <see cref="m_NumberOfPlates"/>
        /// </summary>
        private void UpdateDataBinding()
        {
            // The row count equals the grid's row count only because the designer disables
            // AllowUserToAddRows, so there is no placeholder row.
            if (m_PlateBindingContainer == null || m_NumberOfPlates == m_PlateBindingContainer.Count)
            {
                return;
            }

            // if the amount of plates is less then the amount of plate objects,
            // remove the latest plate object, decrease the amount.
            if (m_PlateBindingContainer.Count > m_NumberOfPlates)
            {
                // The last row is removed once per surplus plate. For example, 5 rows with 2
                // requested gives 3 removals, leaving positions 1 and 2.
                for (int i = m_PlateBindingContainer.Count - m_NumberOfPlates; i > 0; i--)
                {
                    m_PlateBindingContainer.RemoveAt(m_PlateGrid.Rows.Count - 1);
                }
            }
            else if (m_PlateBindingContainer.Count < m_NumberOfPlates)// if the amount of plates is bigger then the amount of plate objects,
            {
                // add one plate object of the latest one to container, increase the amount.
                int numToAdd = m_NumberOfPlates - m_PlateBindingContainer.Count;
                // Each added row copies the plate and name of the current last row and takes the
                // next position. For example, a last row at position 3 with 2 rows to add gives
                // positions 4 and 5, both with that row's plate.
                for (int i = 0; i < numToAdd && m_PlateBindingContainer.Count > 0; i++)
                {
                    PlateBindingObject oldBinding = 
                                        m_PlateBindingContainer[m_PlateBindingContainer.Count - 1];

                    if (oldBinding != null)
                    {
                        PlateBindingObject newBinding = new PlateBindingObject(oldBinding.Plate);
                        newBinding.PlateName = oldBinding.PlateName;
                        newBinding.PlatePosition = oldBinding.PlatePosition + 1;//next postion
                        m_PlateBindingContainer.Add(newBinding);
                    }
                }
            }
        }


        /// <summary>
        /// If the SampleOrganizer has not been Instrumentalized, the configutation of SampleOrganizer should be obtained 
        /// from the .cmTalrelor file, then inserted to right place aftet the Sampler, and a new TabPage will be insetred also. 
        /// </summary>
        private void InsertSamplerOrganizerCfgAndPage()
        {
            m_ErrProvider.Clear();
            ConfigHelper cfgHelper = new ConfigHelper();
            XmlHelper xmlHelper = new XmlHelper();
            // Without a mapping there is no organizer template, so nothing is added even though
            // the checkbox stays checked.
            string cmTalrelor = cfgHelper.LoadCmTalrelorMapping();
            if (string.IsNullOrEmpty(cmTalrelor))
            {
                return;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(cmTalrelor);
            // This selects the first DeviceConfig under SamplerConfig/SubModules whose DeviceType
            // text equals the enum's name.
            XmlNode soNode =
                xmlDoc.SelectSingleNode(string.Format(CultureInfo.InvariantCulture,
                "//SamplerConfig/SubModules/DeviceConfig[DeviceType= '{0}']",
                AcquityDeviceType.SampleOrganizer));

            if (null != soNode)
            {
                DeviceConfig soCfg = xmlHelper.Deserialize<DeviceConfig>(soNode.OuterXml);
                if (null == soCfg)
                {
                    return;
                }

                #region Sync device properties with Instrument
                // Set properties to Tray values
                // Step 1: get XML data from device which will be used to update DevPropertyValues of MappingObj
                // Step 2: get device's configuration 
                // Step 3: sync properties with help of above data.
                if ((null != m_MainForm) && (null != m_MainForm.GetSendReceive))
                {
                    // Any failure while talking to the instrument is swallowed. soCfg then keeps
                    // whatever value it held when the failure occurred, at least the template
                    // values from the mapping.
                    try
                    {
                        IConfigSendReceive sendRecv = m_MainForm.GetSendReceive;
                        string xmlResult;
                        XmlDocument configXmlDoc = new XmlDocument();
                        XmlDocument statusXmlDoc = new XmlDocument();

                        sendRecv.SendReceiveEx(
                            string.Format(CultureInfo.InvariantCulture, "{0}", SendRecieveCommands.GetDallenorConfiguration),
                            out xmlResult);
                        CmdResponse resp = new CmdResponse(xmlResult);
                        if (resp.Success == true)
                        {
                            configXmlDoc.LoadXml(resp.GetValueOfTypeFromObjectArr<string>());
                        }
                        else
                        {
                            m_ErrProvider.SetError(this, resp.ErrMessage);
                        }

                        // Get the device status.
                        sendRecv.SendReceiveEx(
                            string.Format(CultureInfo.InvariantCulture, "{0}", SendRecieveCommands.GetStatusDetail),
                            out xmlResult);
                        resp = new CmdResponse(xmlResult);
                        if (resp.Success == true)
                        {
                            statusXmlDoc.LoadXml(resp.GetValueOfTypeFromObjectArr<string>());
                        }
                        else
                        {
                            m_ErrProvider.SetError(this, resp.ErrMessage);
                        }

                        soCfg = cfgHelper.SyncDevicePropertiesWithInstrument(
                            configXmlDoc.SelectSingleNode("//" + m_SamplerCfg.ConfigNodeIdentifier),
                            statusXmlDoc.SelectSingleNode("//" +
                            (m_SamplerCfg.ConfigNodeIdentifier).Replace("Config", "StatusDetail"))
                            , soCfg);

                        if (null != soCfg)
                        {
                            // Inherit system name of sampler.
                            soCfg.SystemName = m_SamplerCfg.SystemName;
                        }
                    }
                    catch (Exception) { }
                }
                #endregion

                if (m_SamplerCfg.SubModules == null)
                {
                    m_SamplerCfg.SubModules = new List<DeviceConfig>();
                }
                m_SamplerCfg.SubModules.Add(soCfg);

                // insert the new page to the main form
                if (null != m_MainForm)
                {
                    // The organizer page is inserted at this page's wizard index.
                    m_MainForm.InsertPage(soCfg, m_WizardPageIndex);
                }
            }
        }


        /// <summary>
        /// Handle Loaded Events of user control
        /// </summary>
        /// <param name="sender">SampleOrganizerConfig Control</param>
        /// <param name="e">Event Argument</param>
        private void SamplerPlateConfig_Load(object sender, EventArgs e)
        {
            if (m_MainForm != null)
            {
                if (m_SamplerCfg != null)
                {
                    // Setting Checked raises CheckedChanged, which sets the Next button from the
                    // stored flag.
                    checkBoSampleOrganizer.Checked = m_SamplerCfg.HasSampleOrganizer;
                    if ((null != m_SamplerCfg.PlateConfig)
                        && (null != m_SamplerCfg.PlateConfig.PlateDefinitions))
                    {
                        // Setting Text raises TextChanged. If the count equals the grid rows,
                        // UpdateDataBinding returns at once, but a count above 2 still forces the
                        // organizer on. A count of 0 shows the range error in Configuration mode.
                        teboNumOfPlates.Text = (m_SamplerCfg.PlateConfig.PlateDefinitions.Count).ToString(CultureInfo.CurrentCulture);
                    }

                    // Editing is only possible while configuring in wizard mode. Otherwise the
                    // inputs are disabled and the grid is read-only.
                    bool isEditable = (m_MainForm.CurrentOpearationMode == OperationMode.Real) && m_MainForm.IsWizardMode;

                    checkBoSampleOrganizer.Enabled = isEditable;
                    teboNumOfPlates.Enabled = isEditable;
                    m_PlateGrid.ReadOnly = !isEditable;

                    if (m_SamplerCfg.HasSampleOrganizer)
                    {
                        // if the check box of the SampleOrganizer has been checked,
                        // insert the SOCfg and SOPage.
                        if ((m_SamplerCfg.SubModules == null) 
                            || !m_SamplerCfg.SubModules.Exists(
                                elem => elem.DeviceType == AcquityDeviceType.SampleOrganizer))
                        {
                            InsertSamplerOrganizerCfgAndPage();
                        }
                    }
                    else if (!m_SamplerCfg.HasSampleOrganizer && null != m_SamplerCfg.SubModules)
                    {
                        // When the saved config has no organizer, organizer configs are dropped
                        // from SubModules here. No page is removed at this point.
                        m_SamplerCfg.SubModules.RemoveAll(elem => elem.DeviceType == AcquityDeviceType.SampleOrganizer);
                    }
                }
                else//if we can't find any Sampler, at least we have to disable this control.
                {
                    // Without a sampler config the page is hidden.
                    Visible = false;
                }
            }
        }

        /// <summary>
        /// Event handler for the CheckStateChanged event of the m_checkBoxAllowChangingPlates checkbox.
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">Event information</param>
        private void m_checkBoxAllowChangingPlates_CheckedChanged(object sender, EventArgs e)
        {
            bool isChecked = m_checkBoxAllowChangingPlates.Checked;

            if (m_SamplerCfg != null)
            {
                // Unlike the other settings, which are written back in Validated, this flag is
                // stored as soon as the box changes.
                m_SamplerCfg.AllowUsersToChangeTrayType = m_checkBoxAllowChangingPlates.Checked;
                
            }

            // While users may change the tray type, the fixed plate assignment is hidden and
            // disabled.
            m_PlateGrid.Enabled = !isChecked;
            m_PlateGrid.Visible = !isChecked;
        }


        /// <summary>
        /// Retrieve the supported plate types via m_SendRecieve and update SamplerCfg MappingObject
        /// </summary>
        internal void UpdateSupportedPlateNamesInCfg()
        {
            if (m_MainForm != null && m_MainForm.GetSendReceive != null)
            {
                string xmlResult;
                m_MainForm.GetSendReceive.SendReceiveEx(
                string.Format(CultureInfo.InvariantCulture, "{0}", SendRecieveCommands.GetSupportedPlates),
                out xmlResult);
                CmdResponse resp = new CmdResponse(xmlResult);
                if (resp.Success == true)
                {
                    // The supported plate list is stored in the config as the raw string returned
                    // by the instrument.
                    m_SamplerCfg.SupportedPlateTypes = resp.GetValueOfTypeFromObjectArr<string>();
                }
            }
        }
        #endregion //Private Methods

    }//End class
}
