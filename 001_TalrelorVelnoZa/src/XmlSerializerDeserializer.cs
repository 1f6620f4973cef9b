/*
 * Converts objects to and from XML text with XmlSerializer. Both Deserialize overloads read
 * through the same restricted reader settings and cast the result with as, while Serialize writes
 * unindented XML into a string.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Talrelor.VelnoZa
{
  public static class XmlSerializerDeserializer
  {
    public static int DefaultVersion { get { return 3; } }

    public static TConfig Deserialize<TConfig>(Stream stream) where TConfig : class
    {
      XmlSerializer serializer = new XmlSerializer(typeof(TConfig));
      XmlReader reader = XmlReader.Create(stream, CreateSafeReaderSettings());
      return serializer.Deserialize(reader) as TConfig;
    }

    public static TConfig Deserialize<TConfig>(string input) where TConfig : class
    {
      XmlSerializer serializer = new XmlSerializer(typeof(TConfig));
      TextReader textReader = new StringReader(input);
      XmlReader reader = XmlReader.Create(textReader, CreateSafeReaderSettings());

      return serializer.Deserialize(reader) as TConfig;
    }

    public static string Serialize<TConfig>(TConfig config) where TConfig : class
    {
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      XmlSerializer ser = new XmlSerializer(typeof(TConfig));
      var settings = new XmlWriterSettings();
      var stringBuilder = new StringBuilder();
      // Adding an empty prefix for the empty namespace keeps the serializer from writing its
      // default xsi and xsd namespace declarations on the root element.
      ns.Add(String.Empty, String.Empty);
      settings.Indent = false;
      var writer = XmlWriter.Create(stringBuilder, settings);
      if (writer != null)
        ser.Serialize(writer, config, ns);

      return stringBuilder.ToString();
    }

    private static XmlReaderSettings CreateSafeReaderSettings()
    {
      // Ignoring DTDs and setting no resolver means document type declarations are skipped and no
      // external entities or files are fetched while reading.
      return new XmlReaderSettings
               {
                 DtdProcessing = DtdProcessing.Ignore,
                 XmlResolver = null
               };
    }
  }
}
