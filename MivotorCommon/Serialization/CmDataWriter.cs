/*
 * Builds a fresh XML document containing a single root element named CmDataFormat.RootName and
 * exposes a CmDataTarget that writes into it. Each target method writes one named member as a
 * child element, mostly through CmDataFormat.Write, using a single CmSerializationContext.
 * AddSubTarget hands that same context to child targets. SerializeObjectToCompressedData writes
 * one object under its contract name, then gzips the document's UTF-8 text.
 */
using System;
using System.Xml;

namespace Mivotor.Common.Serialization
{
    /// <summary>Writes objects into a new CmData document (root element <c>CmData</c>).</summary>
    public class CmDataWriter
    {
        public CmDataWriter()
        {
            XmlDocument = new XmlDocument();
            // The root must exist before Target is created, because the target wraps
            // DocumentElement.
            XmlDocument.AppendChild(XmlDocument.CreateElement(CmDataFormat.RootName));
            Target = new CmDataTarget(XmlDocument.DocumentElement, new CmSerializationContext());
        }

        public XmlDocument XmlDocument { get; }

        public ICmSerializationTarget Target { get; }

        /// <summary>The object written as a CmData document (its member named after its contract), gzip-compressed UTF-8.</summary>
        public static byte[] SerializeObjectToCompressedData(object value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var writer = new CmDataWriter();
            // The member name comes from the value's runtime type, not from a declared type.
            writer.Target.WriteObject(CmDataFormat.ContractName(value.GetType()), value);
            var bytes = System.Text.Encoding.UTF8.GetBytes(writer.XmlDocument.OuterXml);
            using (var output = new System.IO.MemoryStream())
            {
                // The gzip stream is disposed before ToArray so its final block and footer reach
                // output. ToArray still works after the MemoryStream itself has been closed.
                using (var gzip = new System.IO.Compression.GZipStream(output, System.IO.Compression.CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }

                return output.ToArray();
            }
        }
    }

    internal sealed class CmDataTarget : ICmSerializationTarget
    {
        private readonly XmlElement m_Element;
        private readonly CmSerializationContext m_Context;

        public CmDataTarget(XmlElement element, CmSerializationContext context)
        {
            m_Element = element;
            m_Context = context;
        }

        public CmSerializationConditions Conditions
        {
            get { return m_Context.Conditions; }
        }

        public void WriteString(string name, string value)
        {
            CmDataFormat.Write(m_Element, name, value, typeof(string), m_Context);
        }

        public void WriteXmlData(string name, XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            // The member element is created directly from name. MoveToContent skips any
            // declaration or whitespace so that ReadNode copies the element the reader stands on.
            XmlElement element = m_Element.OwnerDocument.CreateElement(name);
            m_Element.AppendChild(element);
            reader.MoveToContent();
            element.AppendChild(m_Element.OwnerDocument.ReadNode(reader));
        }

        public void WriteObject(string name, object value)
        {
            // A null or empty name writes the value's content into this element itself, matching
            // the reader's Find, which reads this element for an empty name.
            if (String.IsNullOrEmpty(name))
                CmDataFormat.WriteInto(m_Element, value, typeof(object), m_Context);
            else
                CmDataFormat.Write(m_Element, name, value, typeof(object), m_Context);
        }

        public void WriteDouble(string name, double value)
        {
            CmDataFormat.Write(m_Element, name, value, typeof(double), m_Context);
        }

        public void WriteBoolean(string name, bool value)
        {
            CmDataFormat.Write(m_Element, name, value, typeof(bool), m_Context);
        }

        public void WriteInteger(string name, int value)
        {
            CmDataFormat.Write(m_Element, name, value, typeof(int), m_Context);
        }

        public ICmSerializationTarget AddSubTarget(string name)
        {
            // Names are not checked for duplicates: each call appends a new element, and
            // SubSources later returns each of them.
            XmlElement element = m_Element.OwnerDocument.CreateElement(name);
            m_Element.AppendChild(element);
            return new CmDataTarget(element, m_Context);
        }
    }
}
