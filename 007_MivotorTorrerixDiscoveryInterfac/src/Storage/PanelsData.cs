/*
 * Holds a list of SinglePanelData and converts it between DataContract XML strings, XElements and
 * ServiceInfo values. The string constructor and ToString both go through DataContractSerializer
 * under contract name PanelData with member Panels. The XElement constructor reads Panel children,
 * and ToXElement writes them under a PanelData root. Count and the indexer read the same list that
 * Panels exposes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Mivotor.Torrerix.Discovery.Interfaces.Storage
{
    /// <summary>
    /// Uses the same contract name and namespace as PanelSetsData, so the two cannot be told apart
    /// by their XML root.
    /// </summary>
    [DataContract(Name = "PanelData", Namespace = "http://schemas.example/namespaces/chromeleon")] // For backward compatibility
    public class PanelsData : IExtensibleDataObject
    {
        [DataMember(Name = "Panels")] // For backward compatibility
        private IList<SinglePanelData> m_Panels;

        public PanelsData(IList<SinglePanelData> panels)
        {
            if (panels == null)
            {
                throw new ArgumentNullException("panels");
            }
            // Stores the given list by reference, not as a copy.
            m_Panels = panels;
        }

        public PanelsData(string serializedPanelsData)
        {
            if (string.IsNullOrEmpty(serializedPanelsData))
            {
                throw new ArgumentNullException("serializedPanelsData");
            }
            m_Panels = new List<SinglePanelData>();
            using (var stringReader = new StringReader(serializedPanelsData))
                using (var stringXmlReader = XmlReader.Create(stringReader))
                {
                    var serializer = new System.Runtime.Serialization.DataContractSerializer(GetType());
                    var data = (PanelsData) serializer.ReadObject(stringXmlReader);
                    // The deserialized object's list replaces the empty one; that object's
                    // extension data is not carried over.
                    m_Panels = data.Panels;
                }
        }

        public PanelsData(IEnumerable<ServiceInfo> services)
        {
            if (services == null)
            {
                throw new ArgumentNullException("services");
            }
            // Builds one SinglePanelData per service in enumeration order, and ToList walks the
            // sequence once.
            m_Panels = services.Select(serviceInfo => new SinglePanelData(serviceInfo)).ToList();
        }

        public PanelsData(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // Panel is matched by exact name with no namespace, so namespaced children are
            // skipped.
            m_Panels = element.Elements("Panel").Select(item => new SinglePanelData(item)).ToList();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // The writer must be disposed before sb.ToString so its buffered output reaches the
            // builder.
            using (var xmlWriter = XmlWriter.Create(sb))
            {
                var serializer = new System.Runtime.Serialization.DataContractSerializer(GetType());
                serializer.WriteObject(xmlWriter, this);
            }
            return sb.ToString();
        }

        public XElement ToXElement()
        {
            var element = new XElement(XName.Get("PanelData"));
            foreach (var panel in m_Panels)
            {
                element.Add(panel.ToXElement());
            }
            return element;
        }

        public int Count
        {
            get
            {
                // Null is possible after deserialization when the Panels element is absent, since
                // no constructor runs then.
                return m_Panels == null ? 0 : m_Panels.Count;
            }
        }

        public SinglePanelData this[int index]
        {
            get
            {
                return m_Panels[index];
            }
        }

        public IList<SinglePanelData> Panels
        {
            get
            {
                return m_Panels;
            }
        }

        #region Implementation of IExtensibleDataObject

        ExtensionDataObject IExtensibleDataObject.ExtensionData { get; set; }

        #endregion
    }
}
