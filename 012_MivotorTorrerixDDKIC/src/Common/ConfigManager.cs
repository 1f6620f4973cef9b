using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using CmHelpers;
using Mivotor.Torrerix.DDK.IC.Common.Properties;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    /// Handles the configuration management.
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// Used as the fallback text when the simulation node is absent, so a fresh configuration
        /// starts in simulation mode.
        /// </summary>
        private static readonly bool m_DefaultSimulationMode = true;

        private XDocument m_ConfigDocument;
        
        /// <summary>
        /// Gets the module name.
        /// </summary>
        public string ModuleName
        {
            get
            {
                return GetNodeValue(
                    ConfigNode.General, 
                    ConfigNode.ModuleName, 
                    CommonConstants.DefaultModuleName);
            }
        }
        
        /// <summary>
        /// Gets the location.
        /// </summary>
        public string Location
        {
            get
            {
                return GetNodeValue(
                    ConfigNode.General,
                    ConfigNode.Location,
                    CommonConstants.DefaultModuleLocation);
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether it is a simulation mode.
        /// </summary>
        public bool IsSimulationMode
        {
            get
            {
                // The result is always overwritten by TryParse, so this initial value has no
                // effect.
                var isSimulationMode = true;
                var retVal = bool.TryParse(
                    GetNodeValue(
                        ConfigNode.General,
                        ConfigNode.SimulationMode,
                        m_DefaultSimulationMode.ToString()),
                    out isSimulationMode);

                // An absent node reads as true from the default, but text that is not "True" or
                // "False" reads as false.
                return retVal ? isSimulationMode : false;
            }
            set { SetNodeValue(ConfigNode.General, ConfigNode.SimulationMode, value.ToString()); }
        }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return GetNodeValue(
                    ConfigNode.General,
                    ConfigNode.Connection,
                    ConfigNode.FirmwareVersion,
                    CommonConstants.DefaultFirmwareVersion);
            }
            set 
            { 
                SetNodeValue(
                    ConfigNode.General,
                    ConfigNode.Connection,
                    ConfigNode.FirmwareVersion,
                    value); 
            }
        }

        /// <summary>
        /// Gets or sets the USB address.
        /// </summary>
        public string UsbAddress
        {
            get
            {
                return GetNodeValue(
                    ConfigNode.General,
                    ConfigNode.Connection,
                    ConfigNode.UsbAddress, 
                    CommonConstants.Demo);
            }
            set
            {
                SetNodeValue(
                    ConfigNode.General,
                    ConfigNode.Connection,
                    ConfigNode.UsbAddress, 
                    value);
            }
        }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return GetNodeValue(
                    ConfigNode.General,
                    ConfigNode.Connection,
                    ConfigNode.SerialNumber,
                    CommonConstants.Demo);
            }
            set
            {
                SetNodeValue(
                    ConfigNode.General, 
                    ConfigNode.Connection,
                    ConfigNode.SerialNumber, 
                    value);
            }
        }

        /// <summary>
        /// Gets the pressure unit type.
        /// </summary>
        public PressureUnitType PressureUnitType
        {
            get
            {
                // Missing or unparsable text falls back to 0, the first pressure unit.
                var unitType = GetNodeValue(
                     ConfigNode.Option,
                     ConfigNode.PressureUnit,
                     ConfigNode.Type,
                     "0");

                var value = 0;
                int.TryParse(unitType, out value);

                // Only 0 to 3 are accepted; anything outside that range reverts to 0, so an enum
                // member above 3 can never be read from configuration.
                if (value < 0 || value > 3)
                {
                    value = 0; //0:PSI, 1:MPA 2:bar, 3:Atm
                }

                return (PressureUnitType)value;
            }
        }

        /// <summary>
        /// Gets or sets the driver element in driver.config.
        /// </summary>
        private XElement DriverElement { get; set; }

        /// <summary>
        /// Initializes a new instance of the ConfigManager class.
        /// </summary>
        /// <param name="configXml">The configuration xml passed from Chromeleon to driver.</param>
        public ConfigManager(string configXml)
        {
            // An empty string is rejected as well as null, because XDocument.Parse cannot parse
            // it.
            if (string.IsNullOrEmpty(configXml))
            {
                throw new ArgumentNullException("configXml");
            }

            m_ConfigDocument = XDocument.Parse(configXml);

            // This must run before DriverElement is resolved; otherwise a document without
            // Configuration or Driver would make the next line throw NullReferenceException.
            EnsureRootNodes();

            // Every read and write below resolves paths from this element, so the Configuration
            // and Driver nodes must exist for the whole lifetime of the instance.
            DriverElement = m_ConfigDocument.Element(ConfigNode.Configuration.ToString()).Element(ConfigNode.Driver.ToString());
        }
        
        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        /// <returns>A string that represents the configuration vlaues.</returns>
        public override string ToString()
        {
            return m_ConfigDocument.ToString();
        }

        /// <summary>
        /// Sets the module name.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public void SetModuleName(string value)
        {
            SetNodeValue(ConfigNode.General, ConfigNode.ModuleName, value);
        }

        #region Methods used for reading config
        /// <summary>
        /// Gets node value by given page and node.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="node">The node.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value for the node.</returns>
        public string GetNodeValue(ConfigNode page, ConfigNode node, string defaultValue)
        {
            return ReadNodeValue(page.ToString(), node.ToString(), defaultValue);
        }

        /// <summary>
        /// Gets node value by given page and node name.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value for the node.</returns>
        public string GetNodeValue(ConfigNode page, string node, string defaultValue)
        {
            return ReadNodeValue(page.ToString(), node, defaultValue);
        }

        /// <summary>
        /// Gets node value by given page name and node name.
        /// </summary>
        /// <param name="page">The page name.</param>
        /// <param name="node">The node name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value for the node.</returns>
        public string GetNodeValue(string page, string node, string defaultValue)
        {
            return ReadNodeValue(page, node, defaultValue);
        }
        
        /// <summary>
        /// Gets node value by given page, parent node and node.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value of node under parentNode.</returns>
        public string GetNodeValue(ConfigNode page, ConfigNode parentNode, ConfigNode node, string defaultValue)
        {
            return ReadNodeValue(
                page.ToString(),
                parentNode.ToString(),
                node.ToString(),
                defaultValue);
        }

        /// <summary>
        /// Gets node value by given page, parent node and node name.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value of node under parentNode.</returns>
        public string GetNodeValue(ConfigNode page, ConfigNode parentNode, string node, string defaultValue)
        {
            return ReadNodeValue(
                page.ToString(),
                parentNode.ToString(),
                node,
                defaultValue);
        }

        /// <summary>
        /// Gets node value by given page name, parent node and node name.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value of node under parentNode.</returns>
        public string GetNodeValue(ConfigNode page, string parentNode, string node, string defaultValue)
        {
            return ReadNodeValue(
                page.ToString(),
                parentNode,
                node,
                defaultValue);
        }

        /// <summary>
        /// Gets node value by page, parent node and node name.
        /// </summary>
        /// <param name="page">The page name.</param>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value of node under parentNode.</returns>
        public string GetNodeValue(string page, string parentNode, string node, string defaultValue)
        {
            return ReadNodeValue(
                page,
                parentNode,
                node,
                defaultValue);
        }
        
        /// <summary>
        /// Gets node value by given page, parent node and node.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="grandparentNode">The parent of parent node.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value of node under parentNode.</returns>
        public string GetNodeValue(ConfigNode page, ConfigNode grandparentNode, ConfigNode parentNode, ConfigNode node, string defaultValue)
        {
            return ReadNodeValue(
                page.ToString(),
                grandparentNode.ToString(),
                parentNode.ToString(),
                node.ToString(),
                defaultValue);
        }

        /// <summary>
        /// Gets node value by given page, parent node and node.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="grandparentNode">The parent of parent node.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value of node under parentNode.</returns>
        public string GetNodeValue(ConfigNode page, ConfigNode grandparentNode, ConfigNode parentNode, string node, string defaultValue)
        {
            return ReadNodeValue(
                page.ToString(),
                grandparentNode.ToString(),
                parentNode.ToString(),
                node,
                defaultValue);
        }

        /// <summary>
        /// Gets node value by given page, parent node and node.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="grandparentNode">The parent of parent node.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value of node under parentNode.</returns>
        public string GetNodeValue(ConfigNode page, ConfigNode grandparentNode, string parentNode, string node, string defaultValue)
        {
            return ReadNodeValue(
                page.ToString(),
                grandparentNode.ToString(),
                parentNode,
                node,
                defaultValue);
        }

        /// <summary>
        /// Gets node value by given page, parent node and node.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="grandparentNode">The parent of parent node.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value of node under parentNode.</returns>
        public string GetNodeValue(ConfigNode page, string grandparentNode, string parentNode, string node, string defaultValue)
        {
            return ReadNodeValue(
                page.ToString(),
                grandparentNode,
                parentNode,
                node,
                defaultValue);
        }

        /// <summary>
        /// Gets node value by given page, parent node and node.
        /// </summary>
        /// <param name="page">The page node.</param>
        /// <param name="grandparentNode">The parent of parent node.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The node value of node under parentNode.</returns>
        public string GetNodeValue(string page, string grandparentNode, string parentNode, string node, string defaultValue)
        {
            return ReadNodeValue(
                page,
                grandparentNode,
                parentNode,
                node,
                defaultValue);
        }
        #endregion
        
        #region Methods used for writing config
        /// <summary>
        /// Sets the numeric node value using the default FormatProvider by given page, parent node and node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value of the node.</param>
        [SuppressMessage("Microsoft.Globalization", 
            "CA1303:Do not pass literals as localized parameters", 
            Justification = "Call WriteNodeValue which pass literals as invariant culture info.")]
        public void SetNumericNodeValue(ConfigNode page, ConfigNode parentNode, ConfigNode node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                parentNode.ToString(),
                node.ToString(),
                ConvertNumericString(value));
        }

        /// <summary>
        /// Sets the numeric node value using the default FormatProvider by given page, parent node and node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value of the node.</param>
        [SuppressMessage("Microsoft.Globalization",
            "CA1303:Do not pass literals as localized parameters",
            Justification = "Call WriteNodeValue which pass literals as invariant culture info.")]
        public void SetNumericNodeValue(ConfigNode page, ConfigNode grandparentNode, ConfigNode parentNode, ConfigNode node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                grandparentNode.ToString(),
                parentNode.ToString(),
                node.ToString(),
                ConvertNumericString(value));
        }

        /// <summary>
        /// Sets the node value by given node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(ConfigNode page, ConfigNode node, string value)
        {
            WriteNodeValue(
                page.ToString(), 
                node.ToString(), 
                value);
        }

        /// <summary>
        /// Sets the node value by given node name.
        /// </summary>
        /// <param name="node">The node name.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(ConfigNode page, string node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                node,
                value);
        }

        /// <summary>
        /// Sets the node value by given node.
        /// </summary>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(ConfigNode page, ConfigNode parentNode, ConfigNode node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                parentNode.ToString(),
                node.ToString(),
                value);
        }

        /// <summary>
        /// Sets the node value by given node name.
        /// </summary>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(ConfigNode page, ConfigNode parentNode, string node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                parentNode.ToString(),
                node,
                value);
        }

        /// <summary>
        /// Sets the node value by given node.
        /// </summary>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(ConfigNode page, string parentNode, string node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                parentNode,
                node,
                value);
        }
        
        /// <summary>
        /// Sets the node value by given node name.
        /// </summary>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(ConfigNode page, ConfigNode grandparentNode, ConfigNode parentNode, ConfigNode node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                grandparentNode.ToString(),
                parentNode.ToString(),
                node.ToString(),
                value);
        }

        /// <summary>
        /// Sets the node value by given node name.
        /// </summary>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(ConfigNode page, ConfigNode grandparentNode, ConfigNode parentNode, string node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                grandparentNode.ToString(),
                parentNode.ToString(),
                node,
                value);
        }

        /// <summary>
        /// Sets the node value by given node name.
        /// </summary>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(ConfigNode page, ConfigNode grandparentNode, string parentNode, string node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                grandparentNode.ToString(),
                parentNode,
                node,
                value);
        }

        /// <summary>
        /// Sets the node value by given node name.
        /// </summary>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(ConfigNode page, string grandparentNode, string parentNode, string node, string value)
        {
            WriteNodeValue(
                page.ToString(),
                grandparentNode,
                parentNode,
                node,
                value);
        }
        
        /// <summary>
        /// Sets the node value by given node name.
        /// </summary>
        /// <param name="parentNode">The parent of node.</param>
        /// <param name="node">The node name.</param>
        /// <param name="value">The value of the node.</param>
        public void SetNodeValue(string page, string grandparentNode, string parentNode, string node, string value)
        {
            WriteNodeValue(
                page,
                grandparentNode,
                parentNode,
                node,
                value);
        }
        
        #endregion
        
        #region Methods used for read and write checkboxes' check state
        /// <summary>
        /// Determine whether the check state is true from config by given parent node and node.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <returns>True if it is checked.</returns>
        public bool IsChecked(ConfigNode parentNode, ConfigNode node)
        {
            // An absent Checked node counts as checked, while text that is not a boolean counts as
            // unchecked.
            return SharedHelper.IsTrue(
                GetNodeValue(parentNode, node, ConfigNode.Checked, CommonConstants.True));
        }

        /// <summary>
        /// Determine whether the check state is true from config by given parent node and node.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <param name="defaultChecked">The default check state.</param>
        /// <returns>True if it is checked.</returns>
        public bool IsChecked(ConfigNode parentNode, ConfigNode node, bool defaultChecked)
        {
            return SharedHelper.IsTrue(
                GetNodeValue(
                    parentNode,
                    node,
                    ConfigNode.Checked,
                    defaultChecked ? CommonConstants.True : CommonConstants.False));
        }
        
        /// <summary>
        /// Determine whether the check state is true from config by given parent node and node.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <param name="defaultChecked">The default check state.</param>
        /// <returns>True if it is checked.</returns>
        public bool IsChecked(ConfigNode grandParentNode, ConfigNode parentNode, ConfigNode node, bool defaultChecked)
        {
            return SharedHelper.IsTrue(
                GetNodeValue(
                    grandParentNode,
                    parentNode,
                    node,
                    ConfigNode.Checked,
                    defaultChecked ? CommonConstants.True : CommonConstants.False));
        }

        /// <summary>
        /// Get the checkbox state, when read from configuration page it will use the fromConfiguredFile flag to determine if go the chromeleon read, otherwise just set it to default true.
        /// </summary>
        /// <param name="parentNode">the parent node.</param>
        /// <param name="node">the node.</param>
        /// <param name="fromConfiguredFile">Whether the state is read from the configuration.</param>
        /// <returns></returns>
        public bool GetChecked(ConfigNode parentNode, ConfigNode node, bool fromConfiguredFile)
        {
            // When the state is not taken from the configuration file, the box is always reported
            // as checked.
            return !fromConfiguredFile ? true : IsChecked(parentNode, node);
        }

        /// <summary>
        /// Get the checkbox state, when read from configuration page it will use the fromConfiguredFile flag to determine if go the chromeleon read, otherwise just set it to default true.
        /// </summary>
        /// <param name="parentNode">the parent node.</param>
        /// <param name="node">the node.</param>
        /// <param name="fromConfiguredFile">Whether the state is read from the configuration.</param>
        /// <returns></returns>
        public bool GetChecked(ConfigNode grandParentNode, ConfigNode parentNode, ConfigNode node, bool fromConfiguredFile)
        {
            return !fromConfiguredFile ? true : IsChecked(grandParentNode, parentNode, node);
        }

        /// <summary>
        /// Get the checkbox state, when read from configuration page it will use the fromConfiguredFile flag to determine if go the chromeleon read, otherwise just set it to default true.
        /// </summary>
        /// <param name="parentNode">the parent node.</param>
        /// <param name="node">the node.</param>
        /// <param name="defaultChecked">If no node find in the config xml file, the default check state.</param>
        /// <returns></returns>
        public bool GetChecked(ConfigNode grandParentNode, ConfigNode parentNode, ConfigNode node, bool fromConfiguredFile, bool defaultChecked)
        {
            // Unlike the overloads above, this one falls back to the caller's default rather than
            // to true.
            return !fromConfiguredFile ? defaultChecked : IsChecked(grandParentNode, parentNode, node, defaultChecked);
        }
        
        /// <summary>
        /// Determine whether the check state is true from config by given parent node and node.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <returns>True if it is checked.</returns>
        public bool IsChecked(ConfigNode grandParentNode, ConfigNode parentNode, ConfigNode node)
        {
            return SharedHelper.IsTrue(
                GetNodeValue(
                    grandParentNode,
                    parentNode,
                    node,
                    ConfigNode.Checked,
                    CommonConstants.True));
        }

        /// <summary>
        /// Sets the check state of node in config.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <param name="check">If set the check state to true.</param>
        public void SetChecked(ConfigNode parentNode, ConfigNode node, bool check)
        {
            SetNodeValue(
                parentNode,
                node,
                ConfigNode.Checked,
                check ? CommonConstants.True : CommonConstants.False);
        }

        /// <summary>
        /// Sets the check state of node in config.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="node">The node.</param>
        /// <param name="check">If set the check state to true.</param>
        public void SetChecked(ConfigNode grandParentNode, ConfigNode parentNode, ConfigNode node, bool check)
        {
            SetNodeValue(
                grandParentNode,
                parentNode,
                node,
                ConfigNode.Checked,
                check ? CommonConstants.True : CommonConstants.False);
        }
        #endregion

        /// <summary>
        /// Gets the analog out name by given analog out node.
        /// </summary>
        /// <param name="analogOutNode">The analog out node.</param>
        /// <returns>The analog out name.</returns>
        public string GetAnalogOutName(ConfigNode detectorNode, ConfigNode analogOutNode)
        {
            // Detectors not listed below get an empty prefix, so the default name begins with the
            // underscore.
            string analogOutPrefix = string.Empty;

            switch (detectorNode)
            {
                case ConfigNode.CD:
                case ConfigNode.CD2:
                case ConfigNode.QD:
                    // The name comes from the first channel registered for the detector, which
                    // requires DetectorConfigNodes to hold a non-empty entry for each of these
                    // nodes.
                    analogOutPrefix =
                        DetectorConstants.ChannelsDefault[
                            DetectorConstants.DetectorConfigNodes[detectorNode][0]].Name;                    
                    break;
                case ConfigNode.ED:
                    analogOutPrefix = DetectorConstants.ED1Prefix;
                    break;
                case ConfigNode.ED2:
                    analogOutPrefix = DetectorConstants.ED2Prefix;
                    break;
                default:
                    break;
            }
            
            var analogOutDefaultName =
                analogOutPrefix +
                CommonConstants.Underscore +
                CommonStringId.Analog_Out.ToString();

            return GetNodeValue(
                    ConfigNode.Detectors,
                    detectorNode,
                    analogOutNode,
                    ConfigNode.Name,
                    analogOutDefaultName);
        }

        /// <summary>
        /// Set the analog out name.
        /// </summary>
        /// <param name="analogOutNode">The analog out node.</param>
        /// <param name="name">The name for analog out.</param>
        public void SetAnalogOutName(ConfigNode detectorNode, ConfigNode analogOutNode, string name)
        {
            SetNodeValue(ConfigNode.Detectors, detectorNode, analogOutNode, ConfigNode.Name, name);
        }
                
        /// <summary>
        /// get the connection info for driver logging
        /// </summary>
        /// <param name="isSimulationMode"></param>
        /// <returns></returns>
        public static string GetConnectionInfo(bool isSimulationMode)
        {
            return isSimulationMode ? Resources.Simulation : Resources.Live;
        }

        /// <summary>
        /// get the connection info for driver logging
        /// </summary>
        /// <param name="isSimulationMode"></param>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public static string GetConnectionInfo(bool isSimulationMode, string serialNumber)
        {
            // A live connection reports the serial number when one is known and the generic live
            // text otherwise; simulation ignores the serial number.
            return !isSimulationMode ? string.IsNullOrEmpty(serialNumber) ? 
                Resources.Live : serialNumber : Resources.Simulation;
        }

        #region Detector Trend, Demo
        /// <summary>
        /// Gets the detector trend function.
        /// </summary>
        /// <param name="detectorNode">The detector node.</param>
        /// <returns>The trend function.</returns>
        public TrendFunction GetDetectorTrendFunction(ConfigNode detectorNode)
        {
            var record = GetNodeValue(ConfigNode.Detectors, detectorNode, ConfigNode.Trend, ConfigNode.Record, "-1");
            var enumValue = -1;
            // Text that does not parse leaves 0 instead of the -1 default, because TryParse writes
            // 0 on failure.
            int.TryParse(record, out enumValue);

            // Valid range is -1 to 3; anything outside it becomes -1, the same value an absent
            // node yields.
            if (enumValue < -1 || enumValue > 3)
            {
                enumValue = -1;
            }

            return (TrendFunction)enumValue;
        }

        /// <summary>
        /// Gets the detector trend seconds.
        /// </summary>
        /// <param name="detectorNode">The detector node.</param>
        /// <returns>The trend secondes.</returns>
        public int GetDetectorTrendSeconds(ConfigNode detectorNode)
        {
            var seconds = GetNodeValue(ConfigNode.Detectors, detectorNode, ConfigNode.Trend, ConfigNode.Seconds, "30");

            var trendSeconds = 30;
            // Unparsable text gives 0 seconds, which passes the range check, whereas an absent
            // node gives 30.
            int.TryParse(seconds, out trendSeconds);

            // Only 0 to 6000 seconds are kept; for example 7000 falls back to 30.
            if (trendSeconds < 0 || trendSeconds > 6000)
            {
                trendSeconds = 30;
            }

            return trendSeconds;
        }

        /// <summary>
        /// Sets the trend function by given detector name.
        /// </summary>
        /// <param name="detectorNode">The detector node name.</param>
        /// <param name="record">The trend function string.</param>
        internal void SetDetectorTrendRecord(ConfigNode detectorNode, string record)
        {
            SetNodeValue(
                ConfigNode.Detectors,
                detectorNode,
                ConfigNode.Trend, 
                ConfigNode.Record, 
                record);
        }

        /// <summary>
        /// Sets the trend seconds by given detector name.
        /// </summary>
        /// <param name="detectorNode">The detector node name.</param>
        /// <param name="seconds">The trend seconds.</param>
        internal void SetDetectorTrendSeconds(ConfigNode detectorNode, string seconds)
        {
            SetNodeValue(
                ConfigNode.Detectors,
                detectorNode,
                ConfigNode.Trend,
                ConfigNode.Seconds, 
                seconds);
        }
        
        /// <summary>
        /// Gets the demo state by given Detector.
        /// </summary>
        /// <param name="detectorNode">The Detector node name.</param>
        /// <returns>The demo state value.</returns>
        public bool GetDetectorDemoState(ConfigNode detectorNode)
        {
            // This uses an exact ordinal string match, so "true" in lower case reads as false,
            // unlike IsTrue, which ignores case.
            return CommonConstants.True == GetNodeValue(
                ConfigNode.Detectors,
                detectorNode, 
                ConfigNode.Demo,
                ConfigNode.Checked,
                CommonConstants.False);
        }

        /// <summary>
        /// Gets the demo file by given Detector.
        /// </summary>
        /// <param name="detectorNode">The Detector node name.</param>
        /// <returns>The file name for demo peak.</returns>
        public string GetDetectorDemoFile(ConfigNode detectorNode)
        {
            return GetNodeValue(
                ConfigNode.Detectors,
                detectorNode, 
                ConfigNode.Demo,
                ConfigNode.File,
                string.Empty);
        }

        /// <summary>
        /// Sets the demo file by given Detector.
        /// </summary>
        /// <param name="detectorNode">The Detector node name.</param>
        /// <param name="file">The file for demo peak.</param>
        internal void SetDetectorDemoFile(ConfigNode detectorNode, string file)
        {
            SetNodeValue(
                ConfigNode.Detectors,
                detectorNode,
                ConfigNode.Demo,
                ConfigNode.File, 
                file);
        }

        /// <summary>
        /// Sets the demo state by given Detector name.
        /// </summary>
        /// <param name="detectorNode">The Detector node name.</param>
        /// <param name="state">If set the demo state to true.</param>
        internal void SetDetectorDemoChecked(ConfigNode detectorNode, bool state)
        {
            SetNodeValue(
                ConfigNode.Detectors,
                detectorNode,
                ConfigNode.Demo, 
                ConfigNode.Checked,
                state ? CommonConstants.True : CommonConstants.False);
        }
        #endregion

        #region Private functions
        private string ReadNodeValue(string page, string node, string defaultValue)
        {
            if (string.IsNullOrEmpty(page))
            {
                throw new ArgumentNullException("page");
            }

            if (string.IsNullOrEmpty(node))
            {
                throw new ArgumentNullException("node");
            }

            // A missing element anywhere on the path yields null, and dereferencing it lands here,
            // so any missing level returns the default. An element that exists but is empty
            // returns "" instead of the default.
            try
            {
                return DriverElement.Element(page).Element(node).Value;
            }
            catch (NullReferenceException)
            {
                return defaultValue;
            }
        }

        private string ReadNodeValue(string page, string parentNode, string node, string defaultValue)
        {
            if (string.IsNullOrEmpty(page))
            {
                throw new ArgumentNullException("page");
            }

            if (string.IsNullOrEmpty(parentNode))
            {
                throw new ArgumentNullException("parentNode");
            }

            if (string.IsNullOrEmpty(node))
            {
                throw new ArgumentNullException("node");
            }

            try
            {
                return DriverElement.Element(page).Element(parentNode).Element(node).Value;
            }
            catch (NullReferenceException)
            {
                return defaultValue;
            }
        }

        private string ReadNodeValue(string page, string grandparentNode, string parentNode, string node, string defaultValue)
        {
            if (string.IsNullOrEmpty(page))
            {
                throw new ArgumentNullException("page");
            }

            if (string.IsNullOrEmpty(grandparentNode))
            {
                throw new ArgumentNullException("grandparentNode");
            }

            if (string.IsNullOrEmpty(parentNode))
            {
                throw new ArgumentNullException("parentNode");
            }

            if (string.IsNullOrEmpty(node))
            {
                throw new ArgumentNullException("node");
            }

            try
            {
                return DriverElement.Element(page).Element(grandparentNode).Element(parentNode).Element(node).Value;
            }
            catch (NullReferenceException)
            {
                return defaultValue;
            }
        }
        
        private void WriteNodeValue(string pageName, string nodeName, string value)
        {
            if (string.IsNullOrEmpty(pageName))
            {
                throw new ArgumentNullException("pageName");
            }

            if (string.IsNullOrEmpty(nodeName))
            {
                throw new ArgumentNullException("nodeName");
            }

            // Missing page and node elements are created on the fly, so a write always succeeds
            // and builds the path it needs.
            var pageNode = GetElement(DriverElement, pageName);
            var node = GetElement(pageNode, nodeName);
            node.Value = value;
        }

        private void WriteNodeValue(string pageName, string parentNodeName, string nodeName, string value)
        {
            if (string.IsNullOrEmpty(pageName))
            {
                throw new ArgumentNullException("pageName");
            }

            if (string.IsNullOrEmpty(parentNodeName))
            {
                throw new ArgumentNullException("parentNodeName");
            }

            if (string.IsNullOrEmpty(nodeName))
            {
                throw new ArgumentNullException("nodeName");
            }

            var pageNode = GetElement(DriverElement, pageName);
            var parentNode = GetElement(pageNode, parentNodeName);
            var node = GetElement(parentNode, nodeName);
            node.Value = value;
        }

        private void WriteNodeValue(string pageName, string grandParentNodeName, string parentNodeName, string nodeName, string value)
        {
            if (string.IsNullOrEmpty(pageName))
            {
                throw new ArgumentNullException("pageName");
            }

            if (string.IsNullOrEmpty(grandParentNodeName))
            {
                throw new ArgumentNullException("grandParentNodeName");
            }

            if (string.IsNullOrEmpty(parentNodeName))
            {
                throw new ArgumentNullException("parentNodeName");
            }

            if (string.IsNullOrEmpty(nodeName))
            {
                throw new ArgumentNullException("nodeName");
            }

            var pageNode = GetElement(DriverElement, pageName);
            var grandParentNode = GetElement(pageNode, grandParentNodeName);
            var parentNode = GetElement(grandParentNode, parentNodeName);
            var node = GetElement(parentNode, nodeName);
            node.Value = value;
        }

        private static XElement GetElement(XElement parentNode, string nodeName)
        {
            var node = parentNode.Element(nodeName);
            if (node == null)
            {
                node = new XElement(nodeName);
                // The empty string is added as a sibling text node after the new element, not
                // inside it.
                parentNode.Add(node, string.Empty);
            }

            return node;
        }

        private void EnsureRootNodes()
        {
            try
            {
                var nodeName = ConfigNode.Configuration.ToString();
                var configXElement = m_ConfigDocument.Element(nodeName);
                if (configXElement == null)
                {
                    configXElement = new XElement(nodeName);
                    m_ConfigDocument.Add(configXElement);
                }

                nodeName = ConfigNode.Driver.ToString();
                if (configXElement.Element(nodeName) == null)
                {
                    configXElement.Add(new XElement(nodeName));
                }
            }
            catch (NullReferenceException)
            {
                // This is raised only if the document was never parsed, which the constructor
                // prevents.
                throw new InvalidOperationException("Checking root nodes before initializing m_ConfigDocument.");
            }
        }

        private string ConvertNumericString(string oldString)
        {
            var retVal = oldString;
            var data = GetNumericData(oldString);
            if (data.HasValue)
            {
                // "R" is not specified, so the default double formatting can round values with
                // more than 15 significant digits.
                retVal = data.Value.ToString(CultureInfo.InvariantCulture);
            }

            return retVal;
        }

        /// <summary>
        /// This method is compiled only in debug builds; it parses with the current culture and
        /// discards the result.
        /// </summary>
        [Conditional("DEBUG")]
        private void CheckCallWrongMethod(string value)
        {
            var d = 0.0;
            if (double.TryParse(
                    value,
                    NumberStyles.AllowLeadingSign |
                    NumberStyles.AllowDecimalPoint |
                    NumberStyles.AllowLeadingWhite |
                    NumberStyles.AllowTrailingWhite |
                    NumberStyles.AllowExponent |
                    NumberStyles.AllowThousands,
                    CultureInfo.CurrentCulture.NumberFormat,
                    out d))
            {
                var i = 0;
                int.TryParse(
                    value,
                    NumberStyles.AllowLeadingSign |
                    NumberStyles.AllowLeadingWhite |
                    NumberStyles.AllowTrailingWhite |
                    NumberStyles.AllowThousands,
                    CultureInfo.CurrentCulture.NumberFormat,
                    out i);
            }
        }

        private double? GetNumericData(string value)
        {
            var d = 0.0;
            // The invariant culture is used so the stored value does not depend on the machine's
            // locale. "1.5e3" becomes 1500, and null or empty text returns null.
            if (double.TryParse(
                    value,
                    NumberStyles.AllowLeadingSign |
                    NumberStyles.AllowDecimalPoint |
                    NumberStyles.AllowLeadingWhite |
                    NumberStyles.AllowTrailingWhite |
                    NumberStyles.AllowExponent |
                    NumberStyles.AllowThousands,
                    CultureInfo.InvariantCulture.NumberFormat,
                    out d))
            {
                return d;
            }

            return null;
        }
        #endregion
    }
}
