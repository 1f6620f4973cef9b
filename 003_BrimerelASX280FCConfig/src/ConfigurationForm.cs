using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using Brimerel.ASX280FC.Config.Properties;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;

namespace Brimerel.ASX280FC.Config
{
	/// <summary>
	/// Represents the configuration form of the ASX280FC driver.
	/// </summary>
    [CustomIcon("ASX280FC.bmp")]
    [DriverID("Brimerel.ASX280FC")]
	public partial class ConfigurationForm : Form, IConfigurationPlugin, IConfigurationDescriptors
    {
        #region Constants

        /// <summary>
        /// the XML path of the fraction collector node
        /// </summary>
        private const string FractionCollectorNode = "Driver/Device[@name=\"Fraction Collector\"]/";
        /// <summary>
        /// the path of the device name node
        /// </summary>
        private const string DeviceNameNode = "Parameter[@name=\"Device Name\"]";
        /// <summary>
        /// the XML path of the driver general node
        /// </summary>
        private const string GeneralNode = "Driver/General[@name=\"General\"]/";
        /// <summary>
        /// the path of the driver simulation mode node
        /// </summary>
        private const string SimulationModeNode = "Parameter[@name=\"SimulationMode\"]";
        /// <summary>
        /// the path of the driver enable logging node
        /// </summary>
        private const string EnableLoggingNode = "Parameter[@name=\"EnableLogging\"]";
        /// <summary>
        /// the path of the maximum number of detection channels node
        /// </summary>
        private const string MaximumNumberOfDetectionChannelsNode = "Parameter[@name=\"Maximum Number Of Detection Channels\"]";
        /// <summary>
        /// the XML path of the driver communication node
        /// </summary>
        private const string CommunicationNode = "Driver/Communication[@name=\"Communication\"]/";
        /// <summary>
        /// the path of the serial port node
        /// </summary>
		private const string PortNode = "Parameter[@name=\"Port\"]";

        /// <summary>
        /// configuration root node
        /// </summary>
        private const string ConfigurationNode = "/Configuration";

        #endregion Constants

        #region Fields

        /// <summary>
        /// configuration data
        /// </summary>
        private XmlNode m_ConfigurationNode;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationForm"/> class.
        /// </summary>
        public ConfigurationForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // The label is built from the control's own limits, so it follows any change to
            // Minimum or Maximum.
            labelRangeNumberOfDetChannels.Text = GetRangeLabel((int)numericupdownMaximumNumberChannels.Minimum, (int)numericupdownMaximumNumberChannels.Maximum);
		}

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Button OK click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            //check all user inputs
            ValidateSettings();

            List<string> errors = new List<string>();
            // Only top-level controls are scanned, and only the device name box ever gets an error
            // set, so this list holds at most one message. A snapshot: asking the provider may add
            // controls to the form.
            foreach (Control control in Controls.Cast<Control>().ToList())
            {
                string error = _errorProvider.GetError(control);
                if (!string.IsNullOrEmpty(error))
                    errors.Add(error);
            }

            if (errors.Count > 0)
            {
                StringBuilder errorMessage = new StringBuilder();

                // Distinct drops repeated messages before they are joined into one box.
                foreach (string errorItem in errors.Distinct().ToList())
                    errorMessage.AppendFormat(Resources.ErrorItemFormat, errorItem);

                MessageBox.Show(this, string.Format(Resources.ErrorMessageFormat, errorMessage), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Setting None keeps the dialog open after a failed check, so the user can correct
                // the input; nothing is written to the XML in that case.
                DialogResult = DialogResult.None;
                return;
            }

            //on exit copy the selected values to the root node
            XmlNode tempNode = textboxDeviceName.Tag as XmlNode;
            // A null Tag means the parameter was missing when the configuration was loaded; the
            // value is then dropped and no node is created.
            if (tempNode != null)
                tempNode.InnerText = textboxDeviceName.Text;

            tempNode = numericupdownMaximumNumberChannels.Tag as XmlNode;
            if (tempNode != null)
                tempNode.InnerText = numericupdownMaximumNumberChannels.Text;

            tempNode = checkSimulationMode.Tag as XmlNode;
            // Only lowercase "true" is recognized when the file is read back, by the setter, the
            // report and IsSimulationMode, so "True" would read as off.
            if (tempNode != null)
                tempNode.InnerText = (checkSimulationMode.Checked ? "true" : "false");

            tempNode = checkEnableLogging.Tag as XmlNode;
            if (tempNode != null)
                tempNode.InnerText = (checkEnableLogging.Checked ? "true" : "false");

            tempNode = comboboxSerialPort.Tag as XmlNode;
            if (tempNode != null)
                tempNode.InnerText = comboboxSerialPort.Text;

            DialogResult = DialogResult.OK;
        }

        private void ValidateSettings()
        {
            // The checks run in order and stop at the first failure, so only one message is shown
            // at a time. Empty text is caught first, because the regex needs at least one
            // character and would otherwise report it as an invalid name.
            if (textboxDeviceName.Text.Length == 0)
            {
                _errorProvider.SetError(textboxDeviceName, Resources.ErrorEmptyDeviceName);
                return;
            }

            // The length is checked before the pattern, so a 30-character name gets the length
            // message, not the pattern message.
            if (textboxDeviceName.Text.Length > DeviceNameMaximumLength)
            {
                _errorProvider.SetError(textboxDeviceName, string.Format(CultureInfo.CurrentCulture, 
                        Resources.ErrorInvalidDeviceNameLengthFormat, DeviceNameMaximumLength));
                return;
            }

            if (!Regex.IsMatch(textboxDeviceName.Text, ValidDeviceNameRegularExpression))
            {
                _errorProvider.SetError(textboxDeviceName, Resources.ErrorInvalidDeviceName);
                return;
            }

            // Starting with a character

            if (textboxDeviceName.Text.Length > 0 && Char.IsDigit(textboxDeviceName.Text[0]))
            {
                // The regex admits a leading digit, so this separate check is needed: "9Pump"
                // passes the pattern but fails here, while "Pump_9" passes both.
                _errorProvider.SetError(textboxDeviceName, Resources.ErrorDeviceNameStartsWithDigit);
                return;
            }

            // Clearing the error is required because the same provider keeps the last message
            // until it is overwritten, and the OK handler reads it back.
            _errorProvider.SetError(textboxDeviceName, string.Empty);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private void ConfigurationForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        private void ShowHelp()
        {
            HelpManager helpManager = new HelpManager();
            helpManager.CallHelpSystem(Handle, TopicId.GeneralConfigurationofDriver);
        }
        #endregion Public Methods

        #region Private Methods

        private void textboxDeviceName_TextChanged(object sender, EventArgs e)
        {
            // Revalidating on each edit updates the error icon while typing.
            ValidateSettings();
        }

        private void checkSimulationMode_CheckedChanged(object sender, EventArgs e)
        {
            // In simulation mode the port does not apply. The disabled combobox is still written
            // back on OK.
            comboboxSerialPort.Enabled = !(checkSimulationMode.Checked);
        }

        #endregion Private Methods

        #region IConfigurationPlugin Members

        string IConfigurationPlugin.Configuration
		{
			// Returns the whole root element. The OK handler writes into nodes of this same
			// document through the Tags, so accepted edits show up here.
			get
			{
                //Return all parameters as an xml segment
                return m_ConfigurationNode.OuterXml;
			}

			set
			{
                XmlDocument document = new XmlDocument();

                // Malformed XML makes LoadXml throw before any field changes.
                document.LoadXml(value);

                // Every other member reads m_ConfigurationNode without a null check, so they rely
                // on this setter having run and found a /Configuration root.
                m_ConfigurationNode = document.SelectSingleNode(ConfigurationNode);
                if (m_ConfigurationNode != null)
                {
                    XmlNode temp = m_ConfigurationNode.SelectSingleNode(FractionCollectorNode + DeviceNameNode);
                    if (temp != null)
                    {
                        //copy the used node reference, to avoid searching twice
                        textboxDeviceName.Tag = temp;
                        //initialize user input fields
                        textboxDeviceName.Text = temp.InnerText;
                    }

                    temp = m_ConfigurationNode.SelectSingleNode(FractionCollectorNode + MaximumNumberOfDetectionChannelsNode);
                    if (temp != null)
                    {
                        //copy the used node reference, to avoid searching twice
                        numericupdownMaximumNumberChannels.Tag = temp;
                        //initialize user input fields
                        numericupdownMaximumNumberChannels.Text = temp.InnerText;
                    }

                    temp = m_ConfigurationNode.SelectSingleNode(GeneralNode + SimulationModeNode);
                    if (temp != null)
                    {
                        //copy the used node reference, to avoid searching twice
                        checkSimulationMode.Tag = temp;
                        //initialize user input fields
                        checkSimulationMode.Checked = (temp.InnerText == "true");
                    }

                    temp = m_ConfigurationNode.SelectSingleNode(GeneralNode + EnableLoggingNode);
                    if (temp != null)
                    {
                        //copy the used node reference, to avoid searching twice
                        checkEnableLogging.Tag = temp;
                        //initialize user input fields
                        checkEnableLogging.Checked = (temp.InnerText == "true");
                    }

                    temp = m_ConfigurationNode.SelectSingleNode(CommunicationNode + PortNode);
                    if (temp != null)
                    {
                        //copy the used node reference, to avoid searching twice
                        comboboxSerialPort.Tag = temp;
                        //initialize user input fields
                        comboboxSerialPort.Text = temp.InnerText;
                    }
                }
			}
		}


		/// <summary>
		/// Returns a string that gives the information about the configuration data.
		/// </summary>
		string IConfigurationPlugin.ConfigurationReport
		{
			get
			{
                string deviceName = string.Empty;
                XmlNode tempNode = m_ConfigurationNode.SelectSingleNode(FractionCollectorNode + DeviceNameNode);
                if (tempNode != null)
                    deviceName = tempNode.InnerText;

                string channelCount = string.Empty;
                tempNode = m_ConfigurationNode.SelectSingleNode(FractionCollectorNode + MaximumNumberOfDetectionChannelsNode);
                if (tempNode != null)
                    channelCount = tempNode.InnerText;

                string simulationMode = string.Empty;
                tempNode = m_ConfigurationNode.SelectSingleNode(GeneralNode + SimulationModeNode);
                if (tempNode != null)
                    simulationMode = tempNode.InnerText;

                string port = string.Empty;
                tempNode = m_ConfigurationNode.SelectSingleNode(CommunicationNode + PortNode);
                if (tempNode != null)
                    port = tempNode.InnerText;

                StringBuilder reportString = new StringBuilder();
                reportString.AppendLine(string.Format("\t\tDevice Name: {0}", deviceName));
                reportString.AppendLine(string.Format(CultureInfo.CurrentCulture, "\t\tNumber of Detection Channels: {0}", channelCount));
                // Only exact "true" prints On; a missing node prints Off.
                reportString.AppendLine((simulationMode == "true") ? "\t\tSimulation Mode: On" : "\t\tSimulation Mode: Off");
                reportString.AppendLine(string.Format(CultureInfo.CurrentCulture, "\t\tCOM Port: {0}", port));

				return reportString.ToString();
			}
		}


		/// <summary>
		/// Shows the configuration modal dialog box.
		/// </summary>
		/// <param name="configDriverExchange">An object implementing the
		/// <see cref="IConfigDriverExchange"/> interface and which describes
		/// the parent window (always a wizard).</param>
		/// <returns>
		/// True, if configuration settings were changed; otherwise, false.
		/// </returns>
		bool IConfigurationPlugin.ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
		{
            this.IsDebugModeActive = configDriverExchange.DebugMode;
            // The logging box is only shown in debug mode, but its node is still rewritten on OK
            // from the current checked state.
            checkEnableLogging.Visible = this.IsDebugModeActive;

            // The exchange object must also implement IConfigSendReceive; the result is used
            // without a check.
            IConfigSendReceive configSendReceive = configDriverExchange as IConfigSendReceive;

            // get all com ports available through the remote driver
            string availablePorts;
            configSendReceive.SendReceive("ListComPorts", out availablePorts);
            // The reply is a '#'-separated list: "COM3#COM1" gives two entries. An empty reply
            // still yields one item, an empty string.
            string[] comPorts = availablePorts.Split('#');

            int comCount = 0;
            foreach (string port in comPorts)
            {
                comboboxSerialPort.Items.Add(port);
                comCount += 1;
            }

            // Sorting reorders the items already added, so the indices searched below refer to the
            // sorted list.
            comboboxSerialPort.Sorted = true;

            // select the configured port
            string selectedPort = SerialPort;
            int comIndex = 0;
            // If the configured port is not listed, index 0 stays selected. For example, with a
            // configured "COM7" and a reply of "COM3#COM1", COM1 is selected and is saved on OK.
            for (int i = 0; i < comCount; i++)
            {
                if (comboboxSerialPort.GetItemText(comboboxSerialPort.Items[i]) == selectedPort)
                {
                    comIndex = i;
                    break;
                }
            }

            // set combobox to configured com port
            comboboxSerialPort.SelectedIndex = comIndex;

			//Show the form
			ShowDialog(configDriverExchange.ParentWindow);

			// The close box also yields Cancel, so true means the dialog was left through OK.
			if (DialogResult == DialogResult.Cancel)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

        #endregion IConfigurationPlugin Members

        #region IConfigurationDescriptors Members

        /// <summary>
        /// Returns a string that provides information about the configuration 
        /// in a way that the driver can pass it to the device.
        /// </summary>
        string IConfigurationDescriptors.ConnectInfo
        {
			get
			{
				// In simulation mode the driver gets no port to connect to.
				if(!IsSimulationMode)
					return SerialPort;
				else
					return string.Empty;
			}
        }

        /// <summary>
        /// Returns a string that provides information about the configuration 
        /// in a way that the driver can pass it to an instrument running as 
        /// a standalone application.
        /// </summary>
        /// <param name="instrument"> The type of instrument. </param>
        /// <returns> A string that provides information about the configuration. </returns>
        string IConfigurationDescriptors.InstrumentInfo(InstrumentID instrument)
        {
			return string.Empty;
        }

        #endregion

        #region Public properties


        /// <summary>
        /// Property returns the current state of the simulation mode variable
        /// </summary>
        /// <remarks>if something is wrong, e.g. the node does not exist, the method returns false</remarks>
        private bool IsSimulationMode
        {
            get
            {
                XmlNode simulationModeNode = m_ConfigurationNode.SelectSingleNode(GeneralNode + SimulationModeNode);
                return (simulationModeNode != null && simulationModeNode.InnerText == "true");
            }
        }

        /// <summary>
        /// Property returns the current state of the selected serial port
        /// </summary>
        /// <remarks>if something is wrong, e.g. the node does not exist, the method returns an empty string</remarks>
        private string SerialPort
        {
            get
            {
                XmlNode serialPort = m_ConfigurationNode.SelectSingleNode(CommunicationNode + PortNode);
                if (serialPort == null)
                    return string.Empty;

                return serialPort.InnerText;
            }
        }

        /// <summary>
        /// Property returns the current state of the maximum number of detection channels
        /// </summary>
        /// <remarks>if something is wrong, e.g. the node does not exist, the method returns 0</remarks>
        private int MaxNumberOfDetectionChannels
        {
            get
            {
                XmlNode maxNumber = m_ConfigurationNode.SelectSingleNode(FractionCollectorNode + MaximumNumberOfDetectionChannelsNode);
                if (maxNumber == null)
                    return 0;

                // Text that is not a whole number makes int.Parse throw; only a missing node
                // returns 0.
                return int.Parse(maxNumber.InnerText, CultureInfo.InvariantCulture);
            }
        }

        internal bool IsDebugModeActive { get; private set; }

        /// <summary>
        /// The special characters are neither a-z, A-Z, nor 0-9 and they are not leading characters.
        /// </summary>
        public static string ValidDeviceNameRegularExpression
        {
            get
            {
                // This allows ASCII letters, digits and underscore only, and the anchors apply it
                // to the whole name. Leading digits are rejected separately.
                return @"^[a-zA-Z0-9_]+$";
            }
        }
        public static int DeviceNameMaximumLength
        {
            get
            {
                return 24;
            }
        }

        #endregion Public properties

        public static string GetRangeLabel(int minVal, int maxVal)
        {
            // For example, GetRangeLabel(1, 32) gives "[1...32]".
            string result = string.Format("[{0}...{1}]", minVal, maxVal);
            return result;
        }
    }
}
