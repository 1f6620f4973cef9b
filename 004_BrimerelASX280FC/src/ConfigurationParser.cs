/*
 * Looks up single parameters in the driver's configuration XML by XPath, falling back to a given
 * default, the device key or 0 when a node is absent. The document is loaded once in the
 * constructor, and each lookup only reads it.
 */
using System.Globalization;
using System.Xml;

namespace Brimerel.ASX280FC
{
    /// <summary>
    /// Reads the driver's configuration XML (the shape of DefaultConfig.xml, written by the
    /// configuration dialog): /Configuration/Driver/&lt;section name="…"&gt;/Parameter[@name="…"] and
    /// /Configuration/Driver/Device[@name="…"]/Parameter[@name="…"].
    /// </summary>
    internal class ConfigurationParser
    {
        private readonly XmlDocument m_Document = new XmlDocument();

        /// <summary>A null configuration (no embedded default) gives the defaults everywhere.</summary>
        public ConfigurationParser(string configuration)
        {
            // Without a configuration the document stays empty, so every lookup returns its
            // fallback; malformed XML makes LoadXml throw here.
            if (configuration != null)
                m_Document.LoadXml(configuration);
        }

        public string Parameter(string section, string name, string defaultValue)
        {
            // The section is used both as the element name and as its name attribute, so section
            // "Serial" and name "Port" match
            // /Configuration/Driver/Serial[@name="Serial"]/Parameter[@name="Port"].
            XmlNode node = m_Document.SelectSingleNode(string.Format(CultureInfo.InvariantCulture,
                "/Configuration/Driver/{0}[@name=\"{0}\"]/Parameter[@name=\"{1}\"]", section, name));
            return node != null ? node.InnerText : defaultValue;
        }

        public string GetDeviceName(string device)
        {
            XmlNode node = DeviceParameter(device, "Device Name");
            // Without a Device Name entry, the device key itself is used as the name.
            return node != null ? node.InnerText : device;
        }

        public int GetMaximumNumberOfDetectionChannels(string device)
        {
            XmlNode node = DeviceParameter(device, "Maximum Number Of Detection Channels");
            // A missing entry gives 0; text that is not an invariant integer makes int.Parse
            // throw.
            return node != null ? int.Parse(node.InnerText, CultureInfo.InvariantCulture) : 0;
        }

        private XmlNode DeviceParameter(string device, string name)
        {
            return m_Document.SelectSingleNode(string.Format(CultureInfo.InvariantCulture,
                "/Configuration/Driver/Device[@name=\"{0}\"]/Parameter[@name=\"{1}\"]", device, name));
        }
    }
}
