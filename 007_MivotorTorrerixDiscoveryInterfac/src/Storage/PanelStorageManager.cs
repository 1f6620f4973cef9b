using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Mivotor.Torrerix.Common.UserManagement.Core;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Common.Utilities;
using DXAssemblyHelper = Mivotor.Common.Utilities.AssemblyHelper;
using log4net;

namespace Mivotor.Torrerix.Discovery.Interfaces.Storage
{
	/// <summary>
	/// Stores control panels as XML strings in a file store per storage manager. 
	/// </summary>
	public class PanelStorageManager : FileStorageManager, IStreamingPanel
	{
		#region Private Fields
		/// <summary>
		/// These fields are declared above the singletons on purpose: static initializers run in
		/// textual order, so the extension and entry names are already set when the singleton
		/// constructors run.
		/// </summary>
		private static readonly string s_Extension = ".panx";
		private static readonly string s_PanelItemZipEntryName = "PanelItem.xml";
		private static readonly string s_ControlPanelZipEntryName = "ControlPanel.xml";
		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(PanelStorageManager));

		#endregion

		#region Static Ctor and Singletons

		/// <summary>
		/// List of common panels on PC
		/// </summary>
		public static readonly PanelStorageManager Domain = new PanelStorageManager(DomainPanelDirectory)
		{
			Id = "Domain",
			DisplayName = Mivotor.Torrerix.Discovery.Interfaces.Properties.Resources.DomainStorageManagerDisplayName
		};

		/// <summary>
		/// List of Cached centrally stored panels
		/// </summary>
		public static readonly PanelStorageManager Cache = new PanelStorageManager(CachedPanelDirectory)
		{
			Id = "Cache",
			DisplayName = Mivotor.Torrerix.Discovery.Interfaces.Properties.Resources.CacheStorageManagerDisplayName
		};

		/// <summary>
		/// List of local panels on PC
		/// </summary>
		public static readonly PanelStorageManager Local = new PanelStorageManager(LocalPanelDirectory)
		{
			Id = "Local",
			DisplayName = Mivotor.Torrerix.Discovery.Interfaces.Properties.Resources.LocalStorageManagerDisplayName
		};

		/// <summary>
		/// List of default panels on PC
		/// </summary>
		public static readonly PanelStorageManager Default = new PanelStorageManager(DefaultPanelsDirectory)
		{
			Id = "Default",
			DisplayName = Mivotor.Torrerix.Discovery.Interfaces.Properties.Resources.DefaultStorageManagerDisplayName
		};
		#endregion

		#region Static Properties

		private static string LocalPanelDirectory
		{
			get { return Path.Combine(RootStorageDirectory, "ePanels"); }
		}

		private static string CachedPanelDirectory
		{
			// Cache and Domain are subfolders of the Local panel folder, while Default lives under
			// the installation path.
			get { return Path.Combine(LocalPanelDirectory, "Cache"); }
		}

		private static string DomainPanelDirectory
		{
			get { return Path.Combine(LocalPanelDirectory, "Domain"); }
		}

		private static string DefaultPanelsDirectory
		{
			get { return Path.Combine(DXAssemblyHelper.InstallationPath, "ePanelTemplates"); }
		}
		#endregion

		#region Local Variables
		/// <summary>
		/// Local cache to patch properly to file provider management and improve performance especially
		/// on the client side
		/// </summary>
		private readonly Dictionary<string, XElement> m_QueryCache = new Dictionary<string, XElement>();
		#endregion

		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="PanelStorageManager"/> class.
		/// </summary>
		/// <param name="directoryName">Name of the base directory.</param>
		public PanelStorageManager(string directoryName)
			: base(directoryName)
		{
		}

		#endregion

		#region Protected Methods - Overrides

		/// <summary>
		/// Handles the directory changed.
		/// </summary>
		/// <param name="e">The <see cref="DataEventArgs{T}"/> instance containing the event data.</param>
		protected override void HandleDirectoryChanged(DataEventArgs<FileSystemEventArgs[]> e)
		{
			// Ignore changes for all kind of files unrelated to panels, i.e. 
			// if changed files for some reason are located in the folder
			if (e.Data.Any(arg => 0 == string.Compare(Path.GetExtension(arg.FullPath),
				s_Extension, StringComparison.OrdinalIgnoreCase)))
			{
				// The lock is held across the clear and the new query so that no other caller can
				// refill the cache from the old listing in between. QueryObjects takes the same
				// lock again on this thread, which Monitor allows.
				lock (m_QueryCache)
				{
					m_QueryCache.Clear();
					ObjectsChangedEventManager.RaiseEvent(new ObjectsChangedEventArgs(QueryObjects("*")), this);
				}
			}
		}

		/// <summary>
		/// Gets the (full path) filename for the name without extension.
		/// </summary>
		/// <param name="name">The name without extension.</param>
		/// <returns></returns>
		protected override string FileName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			// For example, "Panel1" maps to DirectoryName\Panel1.panx. An empty name also throws
			// ArgumentNullException.
			return Path.Combine(DirectoryName, name) + s_Extension;
		}

		/// <summary>
		/// Gets the data of the panels matching the pattern.
		/// </summary>
		/// <param name="match">The match pattern.</param>
		/// <returns>The panel data as XML.</returns>
		protected override XElement GetObjectData(string match)
		{
			return GetPanelData(match).ToXElement();
		}

		/// <summary>
		/// Raises a directory change in the background for the first subscriber.
		/// </summary>
		protected override void HandleFirstSubscription()
		{
			// The "_" + s_Extension name is there only to pass the extension filter in
			// HandleDirectoryChanged, so the first subscriber gets a full listing. It is queued on
			// the thread pool so that subscribing does not wait for the directory scan.
			ThreadPool.QueueUserWorkItem(state =>
				OnDirectoryChanged(this, new DataEventArgs<FileSystemEventArgs[]>(new[]
				{
					new FileSystemEventArgs(WatcherChangeTypes.All, DirectoryName, "_" + s_Extension)
				})));
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Queries the objects matching the pattern.
		/// </summary>
		/// <param name="match">The match should be form of '*pattern*', which finds any name containing pattern.</param>
		/// <returns>The query result XML.</returns>
		public override XElement QueryObjects(string match)
		{
			if (match == null)
			{
				throw new ArgumentNullException("match");
			}
			// Results are cached per exact match string, so "" and "*" are separate entries. Every
			// caller gets the same XElement instance until a .panx change clears the cache.
			lock (m_QueryCache)
			{
				if (!m_QueryCache.ContainsKey(match))
				{
					m_QueryCache.Add(match, GetObjectData(match));
				}
				return m_QueryCache[match];
			}
		}

		/// <summary>
		/// Checks the access.
		/// </summary>
		/// <param name="logonUserData">The logon user data.</param>
		/// <param name="name">The name of the DXControlPanelModel.</param>
		protected override void CheckAccess(LogonUserData logonUserData, string name)
		{
			if (logonUserData == null)
			{
				throw new ArgumentNullException("logonUserData");
			}
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			// Panels in the Cache manager are opened without this check. All other managers read
			// the panel's metadata to decide access.
			if (Id != PanelStorageManager.Cache.Id)
			{
				string fileName = FileName(name);
				using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					SinglePanelData singlePanelData = ExtractPanelData(fileStream);
					if (!singlePanelData.AllowsAccessTo(logonUserData))
					{
						throw new NotInAnyAccessGroupException();
					}
				}
			}
		}

		/// <summary>
		/// Renames the object.
		/// </summary>
		/// <param name="logonUserData">The logon user data.</param>
		/// <param name="oldName">The old name.</param>
		/// <param name="newName">The new name.</param>
		public override void RenameObject(LogonUserData logonUserData, string oldName, string newName)
		{
			if (string.IsNullOrEmpty(oldName))
			{
				throw new ArgumentNullException("oldName");
			}
			if (string.IsNullOrEmpty(newName))
			{
				throw new ArgumentNullException("newName");
			}
			base.RenameObject(logonUserData, oldName, newName);
		}

		/// <summary>
		/// Gets the panels matching the pattern.
		/// </summary>
		/// <param name="match">The match should be form of '*pattern*', which finds any name containing pattern.</param>
		/// <returns>List of panels with single panel data.</returns>
		/// <exception cref="Mivotor.Chromeleon.Common.UserManagement.Core.NotInAnyAccessGroupException">Thrown when there no access group 
		/// that matches the user or the panel.</exception>
		public PanelsData GetPanelData(string match)
		{
			// Return a list of panels in the directory with
			var panels = new List<SinglePanelData>();

			//Search for all control panels
			match = (string.IsNullOrEmpty(match) ? "*" : match) + s_Extension;

			foreach (var fileName in Directory.GetFiles(DirectoryName, match))
			{
				var exceptionHelper = new StorageExceptionHelper(fileName);
				// Each file is read inside its own wrapper with a handler bound to that file's
				// name.
				Mivotor.Common.Utilities.MethodWrapper.Invoke(() =>
				{
					var fileInfo = new FileInfo(fileName);
					using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						SinglePanelData singlePanelData = ExtractPanelData(fileStream);
						if (!singlePanelData.LastUpdated.HasValue)
						{
							singlePanelData.LastUpdated = new DateTimeOffset(fileInfo.LastWriteTimeUtc);
						}
						panels.Add(singlePanelData);
					}
				}, exceptionHelper.HandleException);
			}
			return new PanelsData(panels);
		}
		#endregion

		#region Private Mothods

		/// <summary>
		/// ZipArchive is created without leaveOpen, so disposing it also disposes the given stream.
		/// XML and XPath errors are rethrown as IOException.
		/// </summary>
		internal static SinglePanelData ExtractPanelData(Stream stream)
		{
			//Open panel file
			using (ZipArchive archive = new ZipArchive(stream))
			{
				ZipArchiveEntry entry = archive.GetEntry(s_PanelItemZipEntryName);
				if (entry != null)
				{
					try
					{
						//Load panel item entry
						using (Stream panelItem = entry.Open())
						{
							XmlDocument xmlDocument = new XmlDocument();
							// With no resolver, loading the document never fetches external DTDs
							// or entities.
							xmlDocument.XmlResolver = null;
							xmlDocument.Load(panelItem);
							SinglePanelData singlePanelData = new SinglePanelData()
							{
								Name = ExtractNodeValue(xmlDocument, "CmData/Name/@value"),
								ModuleId = ExtractNodeValue(xmlDocument, "CmData/ModuleId/@value"),
								Categories = ExtractNodeValue(xmlDocument, "CmData/InstrumentCategories/@value"),
								ModuleTypes = ExtractNodeValue(xmlDocument, "CmData/ModuleTypes/@value"),
								Owner = ExtractNodeValue(xmlDocument, "CmData/Owner/@value"),
								LastUpdated = ExtractDateTime(xmlDocument, "CmData/LastUpdated/@value")
							};
							return singlePanelData;
						}
					}
					catch (XmlException xmle)
					{
						throw new IOException("Invalid panel format", xmle);
					}
					catch (XPathException xpe)
					{
						throw new IOException("Invalid panel format", xpe);
					}
				}
				s_Logger.ErrorFormat("Panel {0} not found in the archive", s_PanelItemZipEntryName);
			}
			return null;
		}

		private static DateTimeOffset? ExtractDateTime(XmlDocument document, string xpath)
		{
			string data = ExtractNodeValue(document, xpath);
			DateTimeOffset parsed;
			// An empty or unparsable value gives null, and GetPanelData then uses the file's last
			// write time instead.
			if (DateTimeOffset.TryParse(data, out parsed))
			{
				return parsed;
			}
			return null;
		}

		private static string ExtractNodeValue(XmlDocument document, string xpath)
		{
			XmlNode xmlNode = document.SelectSingleNode(xpath);
			// A missing node gives an empty string, never null.
			return xmlNode != null ? xmlNode.Value : string.Empty;
		}

		private static void ResolveSerializationReferences(IDictionary<string, XElement> newRefElements, XElement panelElement)
		{
			// ToList takes a snapshot because ReplaceWith changes the tree during the loop. A
			// definition has both refid and newref. A reference has only refid and is resolved
			// only if its definition came earlier in document order.
			List<XElement> elements = panelElement.Descendants().Where(item => item.Attributes("refid").Any()).ToList();
			foreach (XElement element in elements)
			{
				string referenceId = element.Attribute("refid").Value;
				if (element.Attributes("newref").Any())
				{
					//Copy definition into the dictionary
					XElement top = new XElement(element);
					top.Attribute("refid").Remove();
					top.Attribute("newref").Remove();
					// The dictionary is shared by all panels from one stream, so a definition in
					// an earlier panel also resolves references in later ones. A second definition
					// with the same refid makes Add throw.
					newRefElements.Add(referenceId, top);
				}
				else if (newRefElements.ContainsKey(referenceId))
				{
					element.ReplaceWith(newRefElements[referenceId]);
				}
			}
		}

		/// <summary>
		/// Extracts the control panel xml from the unzipped stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="modifier">The modifier.</param>
		/// <returns>XML element for control panel.</returns>
		/// <exception cref="ArgumentNullException">Stream object is null.</exception>
		private static IEnumerable<XElement> StreamUnzippedControlPanelXml(Stream stream, Action<XElement> modifier)
		{
			var newRefElements = new Dictionary<string, XElement>();
			XmlReaderSettings streamSettings = new XmlReaderSettings()
			{
				IgnoreWhitespace = true,
				CloseInput = false
			};
			using (var xmlReader = XmlReader.Create(stream, streamSettings))
			{
				xmlReader.MoveToContent();
				while (!xmlReader.EOF)
				{
					if ((xmlReader.NodeType == XmlNodeType.Element) &&
					   (xmlReader.Name == "Item" && xmlReader.GetAttribute("type") == "ControlPanel"))
					{
						// ReadFrom moves the reader past the whole element, so the loop continues
						// without calling Read; calling Read here would skip the next sibling.
						var panelElement = XNode.ReadFrom(xmlReader) as XElement;
						if (panelElement != null)
						{
							ResolveSerializationReferences(newRefElements, panelElement);
							if (modifier != null)
							{
								modifier(panelElement);
							}
							yield return panelElement;
						}
						continue;
					}
					xmlReader.Read();
				}
			}
		}

		/// <summary>
		/// Streams the zipped control panel XML.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="modifier">The modifier.</param>
		/// <returns></returns>
		public static IEnumerable<XElement> StreamZippedControlPanelXml(Stream stream, Action<XElement> modifier)
		{
			// leaveOpen keeps the caller's stream open after the archive is disposed. The archive
			// stays open across the yields until enumeration ends or the enumerator is disposed.
			using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true))
			{
				//Find the control panel in the archive
				ZipArchiveEntry controlPanelEntry = archive.GetEntry(s_ControlPanelZipEntryName);
				if (controlPanelEntry != null)
				{
					foreach (var controlPanelXml in StreamUnzippedControlPanelXml(controlPanelEntry.Open(), modifier))
					{
						yield return controlPanelXml;
					}
				}
			}
		}

		/// <summary>
		/// Streams the control panel XML.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="modifier">The modifier.</param>
		/// <returns></returns>
		public IEnumerable<XElement> StreamControlPanelXml(string name, Action<XElement> modifier)
		{
			// This is an iterator, so the check runs at the first MoveNext and not when the method
			// is called.
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			Stream stream;
			// If the stream cannot be opened, the sequence is empty. The finally block closes the
			// stream even when the caller stops enumerating early.
			if (TryOpenDataStream(name, out stream))
			{
				try
				{
					foreach (var controlPanelXml in StreamZippedControlPanelXml(stream, modifier))
					{
						yield return controlPanelXml;
					}
				}
				finally
				{
					stream.Close();
				}
			}
		}
		#endregion
	}
}
