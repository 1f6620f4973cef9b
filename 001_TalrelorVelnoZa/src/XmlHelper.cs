using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Talrelor.VelnoZa
{
  /// <summary>
  /// XML helpers used by ConfigHelper and the configuration dialog: documents, XPath lookups,
  /// (de)serialization, the root attributes of a configuration and resource loading.
  /// </summary>
  public class XmlHelper
  {
    private const string MergedRootName = "Talrelor";
    private const string StatusElementName = "Status";

    public XmlHelper()
    {
    }

    /// <summary>
    /// Null for null or empty input.
    /// </summary>
    public XmlNode CreateDocument(string xml)
    {
      if (string.IsNullOrEmpty(xml))
      {
        return null;
      }
      var doc = new XmlDocument { XmlResolver = null };
      doc.LoadXml(xml);
      return doc;
    }

    /// <summary>
    /// One document holding the configuration under the root and the status under an element named
    /// Status, so status nodes are found as //Status/XxStatusDetail. Null if either input is missing.
    /// </summary>
    public XmlNode MergeXmlFiles(string talrelorConfig, string talrelorStatus)
    {
      if (string.IsNullOrEmpty(talrelorConfig) || string.IsNullOrEmpty(talrelorStatus))
      {
        return null;
      }
      var config = (XmlDocument)CreateDocument(talrelorConfig);
      var status = (XmlDocument)CreateDocument(talrelorStatus);
      var doc = new XmlDocument { XmlResolver = null };
      XmlElement root = doc.CreateElement(MergedRootName);
      doc.AppendChild(root);
      root.AppendChild(doc.ImportNode(config.DocumentElement, true));
      XmlElement statusElement = doc.CreateElement(StatusElementName);
      root.AppendChild(statusElement);
      statusElement.AppendChild(doc.ImportNode(status.DocumentElement, true));
      return doc;
    }

    /// <summary>
    /// Null, never an exception, on empty or invalid input.
    /// </summary>
    public T Deserialize<T>(string xml) where T : class
    {
      if (string.IsNullOrEmpty(xml))
      {
        return null;
      }
      try
      {
        return XmlSerializerDeserializer.Deserialize<T>(xml);
      }
      catch (InvalidOperationException)
      {
        return null;
      }
      catch (XmlException)
      {
        return null;
      }
    }

    public string Serialize<T>(T obj) where T : class
    {
      return XmlSerializerDeserializer.Serialize(obj);
    }

    public XmlNodeList SelectNodes(XmlNode node, string xpath)
    {
      return node == null || string.IsNullOrEmpty(xpath) ? null : node.SelectNodes(xpath);
    }

    public List<XmlNode> SelectNodes(string xml, string xpath)
    {
      XmlNodeList nodes = SelectNodes(CreateDocument(xml), xpath);
      return nodes == null ? null : new List<XmlNode>(System.Linq.Enumerable.Cast<XmlNode>(nodes));
    }

    public XmlNode SelectSingleNode(XmlNode node, string xpath)
    {
      return node == null || string.IsNullOrEmpty(xpath) ? null : node.SelectSingleNode(xpath);
    }

    /// <summary>
    /// The inner text of the node found by xpath ("." is the node itself), or null.
    /// </summary>
    public string GetStringValueFromNode(XmlNode node, string xpath)
    {
      XmlNode found = SelectSingleNode(node, xpath);
      return found == null ? null : found.InnerText;
    }

    public double? GetDoubleValueFromNode(XmlNode node, string xpath)
    {
      string text = GetStringValueFromNode(node, xpath);
      double value;
      if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
      {
        return value;
      }
      return null;
    }

    /// <summary>
    /// The path of fileName in the folder of the driver assembly.
    /// </summary>
    public string GetPathOfXmlFromDriverDirectory(string fileName)
    {
      string directory = Path.GetDirectoryName(typeof(XmlHelper).Assembly.Location);
      return string.IsNullOrEmpty(directory) ? null : Path.Combine(directory, fileName);
    }

    /// <summary>
    /// The text of a manifest resource, or null when the assembly has none of that name.
    /// </summary>
    public string GetXmlDataFromResource(Assembly assembly, string name)
    {
      if (assembly == null)
      {
        return null;
      }
      using (Stream stream = assembly.GetManifestResourceStream(name))
      {
        if (stream == null)
        {
          return null;
        }
        using (var reader = new StreamReader(stream))
        {
          return reader.ReadToEnd();
        }
      }
    }

    /// <summary>
    /// The attributes of the root element.
    /// </summary>
    public XmlAttributeCollection GetAttributeValues(string xml)
    {
      var doc = CreateDocument(xml) as XmlDocument;
      return doc == null || doc.DocumentElement == null ? null : doc.DocumentElement.Attributes;
    }

    /// <summary>
    /// Puts the attributes back on the root element.
    /// </summary>
    public string SetAttributeValues(string xml, XmlAttributeCollection attributes)
    {
      var doc = CreateDocument(xml) as XmlDocument;
      if (doc == null || doc.DocumentElement == null || attributes == null)
      {
        return xml;
      }
      foreach (XmlAttribute attribute in attributes)
      {
        doc.DocumentElement.Attributes.SetNamedItem(doc.ImportNode(attribute, true));
      }
      return doc.OuterXml;
    }
  }
}
