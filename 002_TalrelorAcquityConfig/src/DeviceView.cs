using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.HelpTopics;
using Mivotor.Torrerix.Forms;
using Talrelor.VelnoZa;


namespace Talrelor.Acquity.Config
{
    public partial class DeviceView : UserControl, AcquityConfigUi.IWizardPage
    {
		#region Members
		private readonly DeviceConfig m_Config;
		private readonly AcquityConfigUi m_MainForm;
		/// <summary>
		/// Current page in the wizard.
		/// </summary>
		private readonly int m_WizardPageIndex;
		private int m_ChannelNumber;
		/// <summary>Validator which contains the devices and its channel"s names. It will check for duplicate names.</summary>
        private readonly ValidationHelper m_ValidationHelper;
		private TopicId m_TopicId;
		#endregion Members


		#region GUI methods
		/// <summary>
		/// Constructor, called by the wizard for every module.
		/// </summary>
		/// <param name="cfg">Config of this page.</param>
		/// <param name="mainForm">Connection to the main form to be shown in its content pane.</param>
		/// <param name="wizardPageIndex">Current page in the wizard.</param>
		/// <param name="validator">Validation helper which contains other module"s name</param>
        public DeviceView(DeviceConfig cfg, AcquityConfigUi mainForm, int wizardPageIndex, ValidationHelper validator)
        {
            InitializeComponent();
			m_Config = cfg;
			m_MainForm = mainForm;
            m_WizardPageIndex = wizardPageIndex;
            m_ValidationHelper = validator;
            // Numbering starts at 1 and runs on across Channels and Channels3D, so a detector with
            // two channels and one 3D channel gets indexes 1, 2 and 3.
            m_ChannelNumber = 1;

            // A page without a config is hidden and never filled, so its help topic stays at the
            // default TopicId.
            if (m_Config == null)
            {
                this.Visible = false;
                return;
            }

            FillPage();
        }


		/// <summary>
		/// Fills the page with information of the module based on its type
		/// </summary>
		private void FillPage()
		{
			if (m_Config != null)
			{
				teboModuleName.Text = m_Config.InstrumentName;
				AddChannelControls(m_Config.Channels);

				DetectorConfig detectorConfig = m_Config as DetectorConfig;
				if (detectorConfig != null)
				{
					AddChannelControls(detectorConfig.Channels3D);
				}

				DisplayDeviceSpecificSettings();

				// The name is registered even when it is already taken; the page is still built
				// and only shows the duplicate-name error.
				if (m_ValidationHelper != null && !m_ValidationHelper.TryAddDeviceName(m_Config.InstrumentName, m_Config))
				{
					// This error stays until the name box is validated, because Validated clears
					// every error on this provider.
					m_ErrorProvider.SetError(teboModuleName, Properties.Resources.ERR_DuplicateName);
				}
			}
		}


		/// <summary>
		/// Displays the device specific settings based on the type of the device
		/// Shows the device as maximized if doesn't have a sampler plate configured
		/// </summary>
		private void DisplayDeviceSpecificSettings()
		{
			if (m_Config == null)
			{
				return;
			}
            switch (m_Config.DeviceType)
            {
                case AcquityDeviceType.Detector:
                    // The help topic depends on whether the config is a DetectorConfig, not only
                    // on the device type.
                    m_TopicId = (m_Config is DetectorConfig ? TopicId.HidKey_AcquityDetector3DChannelSettings : TopicId.HidKey_AcquityDetectorChannelSettings);
                    MaximizeChannelControl();
                    break;
                case AcquityDeviceType.AutoSampler:
                {
                    SamplerConfig samplerConfig = m_Config as SamplerConfig;
                    if (samplerConfig != null)
                    {
                        // The plate control is given the index of the next wizard page.
                        m_SamplerPlateConfigControl.Initialize(samplerConfig, m_MainForm, m_WizardPageIndex+1);
                        m_TopicId = TopicId.HidKey_AcquityAutomatedSamplerSettings;
                    }
                    else
                    {
                        // A sampler without a SamplerConfig gets the channel-only layout and the
                        // detector help topic.
                        MaximizeChannelControl();
                        m_TopicId = TopicId.HidKey_AcquityDetectorChannelSettings;
                    }
                }
                break;
                case AcquityDeviceType.Pump:
                    MaximizeChannelControl();
                    m_TopicId = TopicId.HidKey_AcquityPumpChannelSettings;
                    break;
                default:
                    MaximizeChannelControl();
                    m_TopicId = TopicId.HidKey_AcquityDetectorChannelSettings;
                    break;
            }
		}


		/// <summary>
		/// Maximize the channel control for non sampler devices that don't have a sampler plate.
		/// </summary>
		private void MaximizeChannelControl()
		{
			// Dropping the plate control and collapsing Panel2 lets the channel list fill the
			// whole page.
			m_DevicePropertiesPanel.Controls.Remove(m_SamplerPlateConfigControl);
			m_DevicePropertiesPanel.Panel2Collapsed = true;
			m_FlowLayoutPanel.Dock = DockStyle.Fill;
		}


		/// <summary>
		/// Adds a cloned channel control to the FlowLayoutPanel containing the device configuration.
		/// </summary>
		/// <param name="cfg">The channel config to one module in one page</param>
		/// <param name="idx">The channel index based on the device type</param>
		private void AddElement(int idx, ChannelConfig cfg)
		{
			if (cfg == null)
			{
				return;
			}
			
			// Each channel control takes the size of m_PanelToClone; m_PanelToClone_SizeChanged
			// keeps them in step afterwards.
			ChannelControl cloneChannelControl = new ChannelControl
			{
				Margin = new Padding(0),
				Size = m_PanelToClone.Size,
                Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)
            };

			cloneChannelControl.Initialize(m_ValidationHelper, m_MainForm, cfg, idx);
			m_FlowLayoutPanel.Controls.Add(cloneChannelControl);
		}


		/// <summary>
		/// Gets the channel controls to show in the channels parameters sections 
		/// </summary>
		/// <param name="channels">List of channels which configure every module</param>
		private void AddChannelControls<T>(IList<T> channels) where T:ChannelConfig
		{
			if(channels == null)
			{
				return;
			}
            for (int i = 0; i < channels.Count; i++)
            {
				// Null entries are skipped and do not use up a channel number.
				if (channels[i] == null)
				{
					continue;
				}
				AddElement(m_ChannelNumber, (ChannelConfig)channels[i]);
				m_ChannelNumber++;
			}
		}
		#endregion GUI methods

		#region Event handlers

		#region teboModuleName
		void teboModuleName_Validated(object sender, EventArgs e)
		{
			m_ErrorProvider.Clear();
			if (m_Config != null)
			{
				m_Config.InstrumentName = teboModuleName.Text;
			}
		}


		/// <summary>
		/// Validating runs before Validated. Cancelling here keeps focus in the box, so the name is
		/// copied to the config only after it has been accepted.
		/// </summary>
		void teboModuleName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
            if (m_MainForm == null || m_Config == null || m_ValidationHelper == null)
				return;
			string newName;
			if (!m_ValidationHelper.ValidateAndTryAddName(teboModuleName.Text, out newName, m_Config))
			{
				// On failure, newName holds the message that is shown, not a name.
				m_ErrorProvider.SetError(teboModuleName, newName);
				e.Cancel = true;
			}
			// The Finish button is enabled only while the name is valid.
			m_MainForm.SetFinishButtonStatus(!e.Cancel);
		}


		void DeviceView_Validated(object sender, EventArgs e)
		{
			if (m_Config != null)
				m_Config.InstrumentName = teboModuleName.Text;
		}
		#endregion teboModuleName
		#endregion Event handlers


		#region Misc


		/// <summary>
		/// The wizard calls Dispose through its interface; this forwards it to the control's
		/// Dispose(true).
		/// </summary>
		void AcquityConfigUi.IWizardPage.Dispose()
		{
			Dispose(true);
		}

        public DeviceConfig GetCurrentConfig()
		{
            return this.m_Config;
		}

		public void SetVisible(bool b)
		{
			Visible = b;
		}


		public void SetFocus()
		{
			Focus();
		  	// On sampler pages, focus moves on to the plate control after the page itself is
		  	// focused.
		  	if ((m_Config != null) && (m_Config.DeviceType == AcquityDeviceType.AutoSampler))
			{
				m_SamplerPlateConfigControl.Focus();
			}
		}
		/// <summary>
		/// Gets the TopicId for the specific device.
		/// This method's managed by the upper level container (AcquityConfigUi).
		/// </summary>
		/// <returns>The TopicId for the specific device.</returns>
		public TopicId GetCurrentHelpTopic()
		{
			return m_TopicId;
		}


		/// <summary>
		/// Link to the sampler plate configuration control.
		/// Used for the help file's topic.
		/// </summary>
		internal SamplerPlateConfig SamplerPlateConfigCtrl
		{
			get
			{
				return m_SamplerPlateConfigControl;
			}
		}
		#endregion Misc


        private void m_PanelToClone_SizeChanged(object sender, EventArgs e)
        {
            foreach (Control child in m_FlowLayoutPanel.Controls)
            {
                child.Size = m_PanelToClone.Size;
            }
        }
    }
}
