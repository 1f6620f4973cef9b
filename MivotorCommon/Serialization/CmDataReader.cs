/*
 * Reads objects back from an XML document whose root element must be named CmDataFormat.RootName.
 * CmDataReader checks that root, builds one CmSerializationContext holding the caller's known
 * types, and wraps the root in a CmDataSource. Each read on a source looks up the member's element
 * with Find and hands it to CmDataFormat.Read along with that shared context. SubSources and every
 * nested source reuse the same context object, so known types registered at any level, and the
 * Conditions, apply to the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace Mivotor.Common.Serialization
{
    /// <summary>Reads objects from a CmData document written by <see cref="CmDataWriter"/>.</summary>
    public class CmDataReader
    {
        /// <summary>
        /// A null knownTypes is treated as an empty array, so the reader then accepts only types
        /// registered later through RegisterKnownObject.
        /// </summary>
        public CmDataReader(XmlDocument document, Type[] knownTypes)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            // A document with no root element fails here with the same SerializationException as
            // one whose root has the wrong name.
            if (document.DocumentElement == null || document.DocumentElement.Name != CmDataFormat.RootName)
                throw new SerializationException("The document's root element is not " + CmDataFormat.RootName);

            var context = new CmSerializationContext();
            foreach (Type type in knownTypes ?? Type.EmptyTypes)
            {
                context.AddKnownType(type);
            }
            Source = new CmDataSource(document.DocumentElement, context);
        }

        public ICmSerializationSource Source { get; }
    }

    internal sealed class CmDataSource : ICmSerializationSource
    {
        private readonly XmlElement m_Element;
        private readonly CmSerializationContext m_Context;

        public CmDataSource(XmlElement element, CmSerializationContext context)
        {
            m_Element = element;
            m_Context = context;
        }

        public CmSerializationConditions Conditions
        {
            get { return m_Context.Conditions; }
        }

        public void RegisterKnownObject(Type type)
        {
            m_Context.AddKnownType(type);
        }

        /// <summary>
        /// A missing member gives false rather than throwing, so callers can test optional members
        /// without catching.
        /// </summary>
        public bool IsNull(string name)
        {
            XmlElement element = CmDataFormat.Child(m_Element, name);
            return element != null && CmDataFormat.IsNull(element);
        }

        /// <summary>
        /// A null or empty name selects this source's own element. A missing named member throws
        /// only when required; otherwise it returns null, which every caller turns into a false
        /// return.
        /// </summary>
        private XmlElement Find(string name, bool required)
        {
            XmlElement element = String.IsNullOrEmpty(name) ? m_Element : CmDataFormat.Child(m_Element, name);
            if (element == null && required)
                throw CmDataFormat.MissingMember(name);
            return element;
        }

        public bool ReadString(string name, out string value, bool required)
        {
            value = null;
            XmlElement element = Find(name, required);
            if (element == null)
                return false;
            value = (string)CmDataFormat.Read(element, typeof(string), null, m_Context);
            return true;
        }

        public bool ReadXmlData(string name, out string xml, bool required)
        {
            xml = null;
            XmlElement element = Find(name, required);
            if (element == null)
                return false;
            // Gives the markup inside the member element, which is the node WriteXmlData appended
            // there.
            xml = element.InnerXml;
            return true;
        }

        /// <summary>
        /// The instance goes to CmDataFormat.Read so it can be filled in place. When the member is
        /// missing and optional, value is left untouched, and a null result becomes default(T).
        /// </summary>
        public bool ReadObject<T>(string name, T instance, bool required, ref T value)
        {
            XmlElement element = Find(name, required);
            if (element == null)
                return false;
            object read = CmDataFormat.Read(element, typeof(T), instance, m_Context);
            value = read == null ? default(T) : (T)read;
            return true;
        }

        public T ReadObject<T>(string name, T instance, bool required)
        {
            // Starting from instance means a missing optional member returns the instance
            // unchanged.
            T value = instance;
            ReadObject(name, instance, required, ref value);
            return value;
        }

        public T ReadObject<T>(string name, T instance)
        {
            return ReadObject(name, instance, true);
        }

        public T ReadKnownObject<T>(string name)
        {
            XmlElement element = Find(name, true);
            object read = CmDataFormat.Read(element, typeof(T), null, m_Context);
            return read == null ? default(T) : (T)read;
        }
    
        public string Name
        {
            get { return m_Element.Name; }
        }

        public IEnumerable<ICmSerializationSource> SubSources
        {
            // ToList builds the sources at once. Only element children are included, so text and
            // comment nodes are skipped.
            get { return m_Element.ChildNodes.OfType<XmlElement>().Select(e => (ICmSerializationSource)new CmDataSource(e, m_Context)).ToList(); }
        }

        public bool ReadString(string name, out string value)
        {
            return ReadString(name, out value, true);
        }

        /// <summary>
        /// A return of true means only that the member exists: when it reads as null, value stays
        /// default(T). For example, ReadInteger on such a member gives true with 0.
        /// </summary>
        private bool ReadValue<T>(string name, out T value, bool required)
        {
            value = default(T);
            XmlElement element = Find(name, required);
            if (element == null)
                return false;
            object read = CmDataFormat.Read(element, typeof(T), null, m_Context);
            if (read != null)
                value = (T)read;
            return true;
        }

        public bool ReadDouble(string name, out double value, bool required)
        {
            return ReadValue(name, out value, required);
        }

        public bool ReadBoolean(string name, out bool value, bool required)
        {
            return ReadValue(name, out value, required);
        }

        public bool ReadInteger(string name, out int value, bool required)
        {
            return ReadValue(name, out value, required);
        }

        public T ReadKnownObject<T>(string name, bool required)
        {
            T value;
            // The return value is ignored, so a missing optional member and a null member both
            // give default(T).
            ReadValue(name, out value, required);
            return value;
        }

        public T TryReadKnownObject<T>(string name, T defaultValue)
        {
            T value;
            // defaultValue is used only when the member is missing; a member that is present but
            // reads as null gives default(T).
            return ReadValue(name, out value, false) ? value : defaultValue;
        }
    }
}
