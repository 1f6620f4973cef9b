/*
 * Reads panel set files kept as XML in one directory, one DataContract-serialized
 * SinglePanelSetData per file, and serves them as an XElement listing. QueryObjects caches each
 * listing by its match pattern under a lock. On a miss, GetObjectData builds the entry through
 * GetPanelSetData, which searches the directory, deserializes each file and wraps the results in
 * PanelSetsData. When a .xml file in the directory changes, HandleDirectoryChanged empties the
 * cache and raises ObjectsChanged with a fresh full listing. The first subscription queues a
 * synthetic change so that subscriber also gets a listing. PanelSetsData converts panel set lists
 * to and from XML strings and XElements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.Discovery.Interfaces.Properties;
using Mivotor.Common.Utilities;

namespace Mivotor.Torrerix.Discovery.Interfaces.Storage
{
    public class PanelSetStorageManager : FileStorageManager
    {
        /// <summary>
        /// Appended to every name in FileName and to the search pattern in GetPanelSetData, and
        /// used to filter directory change events.
        /// </summary>
        private static readonly string s_Extension = ".xml";

        private static string LastUsedPanelSetDirectory
        {
            get { return Path.Combine(RootStorageDirectory, "ePanelSets"); }
        }

        /// <summary>
        /// Maps the exact match string to its cached listing, so "*" and "" are separate keys even
        /// though both list every file; every access locks the dictionary itself.
        /// </summary>
        private Dictionary<string, XElement> m_QueryCache = new Dictionary<string, XElement>();

        /// <summary>
        /// Shared instance over the ePanelSets folder under RootStorageDirectory.
        /// </summary>
        public static readonly PanelSetStorageManager LastUsed = new PanelSetStorageManager(LastUsedPanelSetDirectory) { Id = "LastUsed", DisplayName = Resources.LastUsedStorageManagerDisplayName };

        public PanelSetStorageManager(string directoryName) : base(directoryName)
        {
        }

        protected override string FileName(string name)
        {
            // An empty name is rejected like null, since it would produce only the directory plus
            // ".xml"; the name "Lab" gives DirectoryName\Lab.xml.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            return Path.Combine(DirectoryName, name) + s_Extension;
        }

        public override XElement QueryObjects(string match)
        {
            if (match == null)
            {
                throw new ArgumentNullException("match");
            }

            // The cache is cleared by HandleDirectoryChanged when a panel set file changes.
            lock (m_QueryCache)
            {
                // On a miss the listing is built while the lock is held, so a concurrent caller
                // with the same key waits instead of scanning the directory a second time.
                if (!m_QueryCache.ContainsKey(match))
                {
                    m_QueryCache.Add(match, GetObjectData(match));
                }
                return m_QueryCache[match];
            }
        }

        /// <summary>
        /// The body is empty, so no check against the logon user is made for panel set names.
        /// </summary>
        protected override void CheckAccess(LogonUserData logonUserData, string name)
        {
        }

        protected override XElement GetObjectData(string match)
        {
            return GetPanelSetData(match).ToXElement();
        }

        /// <summary>
        /// A change of a panel set file clears the query cache and hands the new listing to the
        /// subscribers.
        /// </summary>
        protected override void HandleDirectoryChanged(DataEventArgs<FileSystemEventArgs[]> e)
        {
            // Only paths whose extension is .xml, compared case-insensitively, count; a change to
            // notes.txt leaves the cache as it is.
            if (e.Data.Any(arg => 0 == string.Compare(Path.GetExtension(arg.FullPath),
                s_Extension, StringComparison.OrdinalIgnoreCase)))
            {
                lock (m_QueryCache)
                {
                    // Clearing and rebuilding happen under one lock, and the nested QueryObjects
                    // call can take it again because Monitor locks are re-entrant, so a concurrent
                    // query waits for the new "*" entry.
                    m_QueryCache.Clear();
                    ObjectsChangedEventManager.RaiseEvent(new ObjectsChangedEventArgs(QueryObjects("*")), this);
                }
            }
        }

        protected override void HandleFirstSubscription()
        {
            // Runs on a pool thread so the subscriber is not blocked by the directory scan; the
            // made-up name "_.xml" carries the extension that HandleDirectoryChanged filters on.
            ThreadPool.QueueUserWorkItem(
                state => OnDirectoryChanged(this, 
                    new DataEventArgs<FileSystemEventArgs[]>(new[] { 
                        new FileSystemEventArgs(WatcherChangeTypes.All, DirectoryName, "_" + s_Extension)
                    })));
        }

        private static SinglePanelSetData ExtractPanelSetData(Stream stream)
        {

            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(SinglePanelSetData));
            // The stream must hold a single SinglePanelSetData written by DataContractSerializer.
            return serializer.ReadObject(stream) as SinglePanelSetData;
        }

        public PanelSetsData GetPanelSetData(string match)
        {
            var panelSets = new List<SinglePanelSetData>();
            // Null or empty becomes "*" before the extension is appended, so "Lab" searches for
            // "Lab.xml" and "*" for "*.xml".
            match = (string.IsNullOrEmpty(match) ? "*" : match) + s_Extension;
            string[] ePanelSetFileNames = Directory.GetFiles(DirectoryName, match);

            foreach (string fileName in ePanelSetFileNames)
            {
                // Each file gets its own helper bound to its file name, and the read runs inside
                // MethodWrapper.Invoke with that helper's HandleException as the handler.
                FileStorageManager.StorageExceptionHelper helper = new FileStorageManager.StorageExceptionHelper(fileName);
                MethodWrapper.Invoke(() =>
                {
                    // FileShare.Read lets other readers open the same file while it is
                    // deserialized.
                    using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var panelSet = ExtractPanelSetData(fileStream);
                        panelSets.Add(panelSet);
                    }
                }, helper.HandleException);
            }

            return new PanelSetsData(panelSets);
        }
    }

    /// <summary>
    /// Contract name, namespace and member name match those of PanelsData, so both classes write
    /// the same element names.
    /// </summary>
    [DataContract(Name = "PanelData", Namespace = "http://schemas.example/namespaces/chromeleon")] // For backward compatibility, DO NOT TOUCH THIS !!!
    public class PanelSetsData : IExtensibleDataObject 
    {
        [DataMember(Name = "Panels")] // For backward compatibility, DO NOT TOUCH THIS  !!!
        private IList<SinglePanelSetData> m_PanelSets;

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes to it show through
        /// PanelSets and Count.
        /// </summary>
        public PanelSetsData(IList<SinglePanelSetData> panelSets)
        {
            if (panelSets == null)
            {
                throw new ArgumentNullException("panelSets");
            }
            m_PanelSets = panelSets;
        }

        public PanelSetsData(string serializedPanelSetsData)
        {
            if (string.IsNullOrEmpty(serializedPanelSetsData))
            {
                throw new ArgumentNullException("serializedPanelSetsData");
            }
            // This empty list is replaced by the deserialized object's list; only the list is
            // taken over, not that object's extension data.
            m_PanelSets = new List<SinglePanelSetData>();
            using (var stringReader = new StringReader(serializedPanelSetsData))
            using (var stringXmlReader = XmlReader.Create(stringReader))
            {
                var serializer = new System.Runtime.Serialization.DataContractSerializer(GetType());
                var data = (PanelSetsData)serializer.ReadObject(stringXmlReader);
                m_PanelSets = data.PanelSets;
            }
        }

        public PanelSetsData(IEnumerable<ServiceInfo> services)
        {
            if (services == null)
            {
                throw new ArgumentNullException("services");
            }
            m_PanelSets = services.Select(serviceInfo => new SinglePanelSetData(serviceInfo)).ToList();
        }

        public PanelSetsData(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // Only direct PanelSet children with no namespace are read; an element without any
            // gives an empty list.
            m_PanelSets = element.Elements("PanelSet").Select(item => new SinglePanelSetData(item)).ToList();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // The writer is disposed before sb.ToString runs, which flushes its buffered output
            // into the builder.
            using (var xmlWriter = XmlWriter.Create(sb))
            {
                var serializer = new System.Runtime.Serialization.DataContractSerializer(GetType());
                serializer.WriteObject(xmlWriter, this);
            }
            return sb.ToString();
        }

        public XElement ToXElement()
        {
            // The root name PanelSetData differs from the DataContract name, so this XML shape is
            // separate from what ToString writes.
            XElement element = new XElement(XName.Get("PanelSetData"));
            foreach (var panelSetData in m_PanelSets)
            {
                element.Add(panelSetData.ToXElement());
            }
            return element;
        }

        public int Count
        {
            get
            {
                // The field can be null after deserialization, because DataContractSerializer runs
                // no constructor and leaves it unset when the Panels element is missing.
                return m_PanelSets == null ? 0 : m_PanelSets.Count;
            }
        }

        public SinglePanelSetData this[int index]
        {
            get
            {
                return m_PanelSets[index];
            }
        }

        public IList<SinglePanelSetData> PanelSets
        {
            get
            {
                return m_PanelSets;
            }
        }

        #region Implementation of IExtensibleDataObject

        /// <summary>
        /// Holds elements that the contract does not declare, so they survive a read-then-write
        /// round trip through the serializer.
        /// </summary>
        ExtensionDataObject IExtensibleDataObject.ExtensionData { get; set; }

        #endregion
    }
}
