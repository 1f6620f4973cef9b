/*
 * Describes one discoverable service. It stores a name, an address string and an XML "ServiceData"
 * element that keeps every other property as a child element. The typed getters read the child
 * element and fall back to a default when it is absent; the enum and date getters also fall back
 * when the text does not parse. The setters write the child element with SetElementValue and then
 * raise PropertyChanged through a lazily created manager. Host values are derived from Address and
 * cached on first read. The value constructors build the ServiceData node, while the XML
 * constructor wraps caller data and may rewrite a local-host address. ReadFrom and WriteTo move
 * name, address and the XML for the custom serializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

using Mivotor.Torrerix.Common.UserManagement.AccessControl;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
	[DataContract]
	[CmDataContract]
	public class ServiceInfo : INotifyPropertyChanged, ICmSerializable
	{
		/// <summary>
		/// These tags name both the serializer fields and the child elements of ServiceData.
		/// </summary>
		private static readonly String m_NameTag = "Name";
		private static readonly String m_AddressTag = "Address";
		private static readonly String m_ServiceDataName = "ServiceData";
		private static readonly String m_DescriptionName = "Description";
		private static readonly String m_RegisteredName = "Registered";
		private static readonly String m_VersionName = "Version";
		private static readonly String m_Acl = "Acl";
		/// <summary>
		/// The Version getter returns this when the ServiceData has no Version element.
		/// </summary>
		private static readonly String m_BaseVersion = "7.0.0.180";
		private static readonly String m_OrgUnit = "OrgUnit";
		private static readonly String m_CompressionEnabledName = "CompressionEnabled";
		private static readonly String m_BindingVersionsName = "BindingVersions";
		private static readonly String m_CertificateVersionsName = "CertificateVersions";
		private static readonly String m_LastUpdatedName = "LastUpdated";
		internal static readonly String m_IsHostCanonicalName = "IsHostCanonical";
		private static readonly String m_User = "User";
		private static readonly String m_xmlNamespace = "xmlns";
		/// <summary>
		/// The pattern is not anchored, so it matches 127.x.x.x anywhere inside the host text.
		/// </summary>
		private static readonly Regex m_IpV4Loopback = new Regex(@"127\.\d{1,3}\.\d{1,3}\.\d{1,3}");

		private static readonly ServiceType[] m_ServiceTypes =
			new[]
				{
					ServiceType.InstrumentServer,
					ServiceType.Instrument,
					ServiceType.DataServer,
					ServiceType.DataVault,
					ServiceType.Client,
					ServiceType.Panel,
					ServiceType.PanelSet,
					ServiceType.Workstation
				};

		/// <summary>
		/// Same as m_ServiceTypes, minus Panel and PanelSet.
		/// </summary>
		private static readonly ServiceType[] m_MovableServiceTypes =
			new[]
				{
					ServiceType.InstrumentServer,
					ServiceType.Instrument,
					ServiceType.DataServer,
					ServiceType.DataVault,
					ServiceType.Client,
					ServiceType.Workstation
				};

		/// <summary>
		/// Same as m_MovableServiceTypes, minus Workstation.
		/// </summary>
		private static readonly ServiceType[] m_LocalPublishOnlyServiceTypes =
			new[]
				{
					ServiceType.InstrumentServer,
					ServiceType.Instrument,
					ServiceType.DataServer,
					ServiceType.DataVault,
					ServiceType.Client
				};

		/// <summary>
		/// Leaves every field null; ServiceData is then created empty on first access.
		/// </summary>
		private ServiceInfo()
		{}

		/// <summary>
		/// Builds ServiceData with Registered, Description, LastUpdated set to now, and the product
		/// version.
		/// </summary>
		public ServiceInfo(String name, String address, Boolean registered, String description)
			: this(name, address, CreateServiceDataNode(registered, description))
		{}

		public ServiceInfo(
			String name, String address, Boolean registered, String description,
			IEnumerable<IAccessControlEntry> acl)
			: this(name, address, CreateServiceDataNode(registered, description, acl))
		{}

		public ServiceInfo(String name, String address, Boolean registered, String description, String orgUnit)
			: this(name, address, CreateServiceDataNode(registered, description, orgUnit))
		{}

		public ServiceInfo(
			String name, String address, Boolean registered, String description,
			IEnumerable<IAccessControlEntry> acl, String orgUnit)
			: this(name, address, CreateServiceDataNode(registered, description, acl, orgUnit))
		{}

		/// <summary>
		/// The wrap must happen first, because IsHostCanonical reads ServiceData. If the data is
		/// not marked canonical and the address's host equals UriHelper.LocalHostName (ignoring
		/// case), the address is replaced by UriHelper.GetNetworkAppropriateLocalAddress. An
		/// unparsable address yields an empty host and is kept as given.
		/// </summary>
		public ServiceInfo(String name, String address, XElement userData)
		{
			m_Name = name;
			m_Address = address;

			m_ServiceData = WrapServiceDataNode(userData);

			if (!IsHostCanonical)
			{
				String createdHostName = CreateUriHost(address);

				if (!String.IsNullOrEmpty(createdHostName) && 
					String.Equals(createdHostName, UriHelper.LocalHostName, StringComparison.OrdinalIgnoreCase))
				{
					m_Address = UriHelper.GetNetworkAppropriateLocalAddress(address);
				}
			}
		}

		[DataMember]
		private String m_Address;

		[DataMember]
		private String m_Name;

		[DataMember]
		private XElement m_ServiceData;

		/// <summary>
		/// Parsed from the Acl element on first read and replaced by the Acl setter.
		/// </summary>
		private List<IAccessControlEntry> m_AclCache;

		/// <summary>
		/// m_Host, m_UriHost and m_IsPoorlySpecifiedHost are computed from Address on first read
		/// and then reused.
		/// </summary>
		private String m_Host;

		private String m_UriHost;

		private Boolean? m_IsPoorlySpecifiedHost;

		public String Address
		{
			get
			{
				return m_Address;
			}
		}

		public String Name
		{
			get
			{
				return m_Name;
			}
		}

		public override String ToString()
		{
			return String.Format(
				CultureInfo.InvariantCulture, "{0}: Address={1}: Registered={2}", Name, Address, Registered);
		}

		/// <summary>
		/// Created on demand as an empty ServiceData element with an empty xmlns attribute, so the
		/// property getters never see null.
		/// </summary>
		public XElement ServiceData
		{
			get
			{
				if (m_ServiceData == null)
				{
					m_ServiceData = new XElement(ServiceDataName, new XAttribute(m_xmlNamespace, String.Empty));
				}
				return m_ServiceData;
			}
		}

		public String Host
		{
			get
			{
				if (null == m_Host)
				{
					m_Host = UriHost;

					if (!String.IsNullOrWhiteSpace(m_Host))
					{
						m_Host = GetFriendlyHostName(m_Host);
					}
				}

				return m_Host;
			}
		}

		/// <summary>
		/// Empty when Address is not a URI or is relative, because CreateUriHost returns
		/// String.Empty in those cases.
		/// </summary>
		public String UriHost
		{
			get
			{
				if (null == m_UriHost)
				{
					m_UriHost = CreateUriHost(Address);
				}
				return m_UriHost;
			}
		}

		/// <summary>
		/// True when the host upper-cases to "LOCALHOST" or "::1", or contains a 127.x.x.x pattern.
		/// </summary>
		public Boolean HasPoorlySpecifiedHost
		{
			get
			{
				if (!m_IsPoorlySpecifiedHost.HasValue ||
				    (!m_IsPoorlySpecifiedHost.HasValue))
				{
					String hostNameUpper = UriHost.ToUpper();

					m_IsPoorlySpecifiedHost =
						(hostNameUpper == "LOCALHOST" || hostNameUpper == "::1" ||
						 m_IpV4Loopback.Match(hostNameUpper).Success);
				}

				return m_IsPoorlySpecifiedHost.Value;
			}
		}

		/// <summary>
		/// Uri.Host throws InvalidOperationException for a relative URI, so the catch turns that
		/// case, like a failed parse, into String.Empty.
		/// </summary>
		public static String CreateUriHost(String address)
		{
			String uriHost = String.Empty;

			try
			{
				Uri serviceAddress;

				if (Uri.TryCreate(address, UriKind.RelativeOrAbsolute, out serviceAddress))
				{
					return serviceAddress.Host;
				}
			}
			catch (UriFormatException)
			{}
			catch (InvalidOperationException)
			{}

			return uriHost;
		}

		/// <summary>
		/// Upper-cases with the invariant culture and keeps the text before the first dot, so
		/// "srv01.lab" becomes "SRV01".
		/// </summary>
		private static String GetFriendlyHostName(String hostName)
		{
			try
			{
				hostName = hostName.ToUpper(CultureInfo.InvariantCulture).Split('.')[0];
			}
			catch (ArgumentException)
			{}
			catch (IndexOutOfRangeException)
			{}

			return hostName;
		}

		/// <summary>
		/// Assigning null removes the element through SetElementValue, so the getter then returns
		/// String.Empty.
		/// </summary>
		public String Description
		{
			get
			{
				XElement element = ServiceData.Element(m_DescriptionName);
				if (element == null)
				{
					return String.Empty;
				}
				return element.Value;
			}
			set
			{
				ServiceData.SetElementValue(m_DescriptionName, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.Description, this);
			}
		}

		/// <summary>
		/// Absent means false; text that is not "true" or "false" makes Boolean.Parse throw
		/// FormatException.
		/// </summary>
		public Boolean Registered
		{
			get
			{
				XElement element = ServiceData.Element(m_RegisteredName);
				if (element == null)
				{
					return false;
				}
				return Boolean.Parse(element.Value);
			}
			set
			{
				ServiceData.SetElementValue(m_RegisteredName, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.Registered, this);
			}
		}

		/// <summary>
		/// Falls back to m_BaseVersion when no Version element is present.
		/// </summary>
		public String Version
		{
			get
			{
				XElement element = ServiceData.Element(m_VersionName);
				if (element == null)
				{
					return m_BaseVersion;
				}
				return element.Value;
			}
			set
			{
				ServiceData.SetElementValue(m_VersionName, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.Version, this);
			}
		}

		public String OrgUnit
		{
			get
			{
				XElement element = ServiceData.Element(m_OrgUnit);
				if (element == null)
				{
					return String.Empty;
				}
				return element.Value;
			}
			set
			{
				ServiceData.SetElementValue(m_OrgUnit, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.OrgUnit, this);
			}
		}

		/// <summary>
		/// Read by the constructor to decide on the local-address rewrite, and by
		/// ServiceInfoComparer to choose strict host comparison.
		/// </summary>
		public Boolean IsHostCanonical
		{
			get
			{
				XElement element = ServiceData.Element(m_IsHostCanonicalName);
				if (element == null)
				{
					return false;
				}
				return Boolean.Parse(element.Value);
			}

			set
			{
				ServiceData.SetElementValue(m_IsHostCanonicalName, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.IsHostCanonical, this);
			}
		}

		public Boolean CompressionEnabled
		{
			get
			{
				XElement element = ServiceData.Element(m_CompressionEnabledName);
				if (element == null)
				{
					return false;
				}
				return Boolean.Parse(element.Value);
			}
			set
			{
				ServiceData.SetElementValue(m_CompressionEnabledName, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.CompressionEnabled, this);
			}
		}

		public String BindingVersions
		{
			get
			{
				XElement element = ServiceData.Element(m_BindingVersionsName);
				if (element != null)
				{
					return element.Value;
				}
				return String.Empty;
			}
			set
			{
				ServiceData.SetElementValue(m_BindingVersionsName, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.BindingVersions, this);
			}
		}

		/// <summary>
		/// Falls back to V1 when the element is absent or its text is not a member name; the setter
		/// stores the enum as text, which Enum.TryParse reads back.
		/// </summary>
		public Addressing.CertificateVersions CertificateVersions
		{
			get
			{
				XElement element = ServiceData.Element(m_CertificateVersionsName);

				Addressing.CertificateVersions versions;

				if ((element != null) && Enum.TryParse(element.Value, out versions))
				{
					return versions;
				}

				return Addressing.CertificateVersions.V1;
			}
			set
			{
				ServiceData.SetElementValue(m_CertificateVersionsName, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.CertificateVersions, this);
			}
		}

		/// <summary>
		/// Null when the element is missing or its text does not parse; assigning null removes the
		/// element.
		/// </summary>
		public DateTimeOffset? LastUpdated
		{
			get
			{
				XElement element = ServiceData.Element(m_LastUpdatedName);

				DateTimeOffset lastUpdated;

				if ((element != null) && DateTimeOffset.TryParse(element.Value, out lastUpdated))
				{
					return lastUpdated;
				}

				return null;
			}
			set
			{
				ServiceData.SetElementValue(m_LastUpdatedName, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.LastUpdate, this);
			}
		}

		public String User
		{
			get
			{
				XElement element = ServiceData.Element(m_User);
				if (element == null)
				{
					return String.Empty;
				}
				return element.Value;
			}
			set
			{
				ServiceData.SetElementValue(m_User, value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.User, this);
			}
		}

		/// <summary>
		/// Delegates to DataAccessDiscoveryHelper, which reads the RawFileServer data. The setter
		/// replaces that element with info that holds only the schema version given here; new
		/// System.Version throws on null or malformed text.
		/// </summary>
		public String Schema
		{
			get
			{
				var rfi = DataAccessDiscoveryHelper.RawFileInfo(this);

				if (rfi == null)
				{
					return String.Empty;
				}

				return rfi.SchemaVersion.ToString();
			}
			set
			{
				var rfi = new DiscoveryRawFileInfo { SchemaVersion = new System.Version(value) };

				ServiceData.SetElementValue("RawFileServer", DataAccessDiscoveryHelper.RawFileInfoToString(rfi));
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.Schema, this);
			}
		}

		/// <summary>
		/// Kept as a list so that repeated reads do not parse the stored text again. The setter
		/// writes the string form and then copies the value into a new cache, so the XML and the
		/// cache agree.
		/// </summary>
		public IEnumerable<IAccessControlEntry> Acl
		{
			get
			{
				if (m_AclCache == null)
				{
					m_AclCache = new List<IAccessControlEntry>();
					XElement element = ServiceData.Element(m_Acl);
					if (element != null)
					{
						m_AclCache.AddRange(AccessControlHelper.StringToAcl(element.Value));
					}
				}
				return m_AclCache;
			}
			set
			{
				ServiceData.SetElementValue(m_Acl, AccessControlHelper.AclToString(value));
				m_AclCache = new List<IAccessControlEntry>(value);
				PropertyChangeManager.RaiseEvent(ServiceInfoPropertyNames.Acl, this);
			}
		}

		private PropertyChangeManager m_PropertyChangeManager;

		/// <summary>
		/// Created on first use, so an instance made without a constructor still gets a manager.
		/// </summary>
		private PropertyChangeManager PropertyChangeManager
		{
			get
			{
				if (m_PropertyChangeManager == null)
				{
					m_PropertyChangeManager = new PropertyChangeManager();
				}
				return m_PropertyChangeManager;
			}
		}

		/// <summary>
		/// Uses the empty namespace, so the node name equals a plain "ServiceData".
		/// </summary>
		private static XName ServiceDataName
		{
			get
			{
				return XName.Get(m_ServiceDataName, string.Empty);
			}
		}

		/// <summary>
		/// Every CreateServiceDataNode overload stamps LastUpdated with DateTimeOffset.Now and
		/// Version with the product version. They differ only in which of Acl, OrgUnit and
		/// CompressionEnabled they add.
		/// </summary>
		public static XElement CreateServiceDataNode(Boolean registered, String description)
		{
			return
				new XElement(
					ServiceDataName,
				             new XAttribute(m_xmlNamespace, String.Empty),
				             new XElement(m_RegisteredName, registered),
				             new XElement(m_DescriptionName, description),
				             new XElement(m_LastUpdatedName, DateTimeOffset.Now),
				             new XElement(m_VersionName, Brimerel.Chromeleon.ProductInfo.Version.ToString()));
		}

		public static XElement CreateServiceDataNode(
			Boolean registered, String description, IEnumerable<IAccessControlEntry> acl)
		{
			return
				new XElement(
					ServiceDataName,
				             new XAttribute(m_xmlNamespace, String.Empty),
				             new XElement(m_RegisteredName, registered),
				             new XElement(m_DescriptionName, description),
				             new XElement(m_LastUpdatedName, DateTimeOffset.Now),
				             new XElement(m_VersionName, Brimerel.Chromeleon.ProductInfo.Version.ToString()),
				             new XElement(m_Acl, AccessControlHelper.AclToString(acl)));
		}

		public static XElement CreateServiceDataNode(Boolean registered, String description, String orgUnit)
		{
			return
				new XElement(
					ServiceDataName,
				             new XAttribute(m_xmlNamespace, string.Empty),
				             new XElement(m_RegisteredName, registered),
				             new XElement(m_DescriptionName, description),
				             new XElement(m_LastUpdatedName, DateTimeOffset.Now),
				             new XElement(m_VersionName, Brimerel.Chromeleon.ProductInfo.Version.ToString()),
				             new XElement(m_OrgUnit, orgUnit));
		}

		public static XElement CreateServiceDataNode(
			Boolean registered, String description,
			IEnumerable<IAccessControlEntry> acl, String orgUnit)
		{
			return
				new XElement(
					ServiceDataName,
				             new XAttribute(m_xmlNamespace, String.Empty),
				             new XElement(m_RegisteredName, registered),
				             new XElement(m_DescriptionName, description),
				             new XElement(m_LastUpdatedName, DateTimeOffset.Now),
				             new XElement(m_VersionName, Brimerel.Chromeleon.ProductInfo.Version.ToString()),
				             new XElement(m_Acl, AccessControlHelper.AclToString(acl)),
				             new XElement(m_OrgUnit, orgUnit));
		}

		public static XElement CreateServiceDataNode(
			Boolean registered, String description,
			IEnumerable<IAccessControlEntry> acl, String orgUnit, Boolean compressionEnabled)
		{
			return
				new XElement(
					ServiceDataName,
				             new XAttribute(m_xmlNamespace, String.Empty),
				             new XElement(m_RegisteredName, registered),
				             new XElement(m_DescriptionName, description),
				             new XElement(m_LastUpdatedName, DateTimeOffset.Now),
				             new XElement(m_VersionName, Brimerel.Chromeleon.ProductInfo.Version.ToString()),
				             new XElement(m_Acl, AccessControlHelper.AclToString(acl)),
				             new XElement(m_OrgUnit, orgUnit),
				             new XElement(m_CompressionEnabledName, compressionEnabled));
		}

		/// <summary>
		/// Three cases: null becomes a new empty node; an element with another name is nested as a
		/// child of a new node; an element already named ServiceData is returned as the same
		/// instance.
		/// </summary>
		public static XElement WrapServiceDataNode(XElement serviceData)
		{
			// If the user property node is null, create a new one

			if (serviceData == null)
			{
				serviceData = new XElement(ServiceDataName, new XAttribute(m_xmlNamespace, String.Empty));
			}
			else if (serviceData.Name != ServiceDataName)
			{
				// Wrap user data in Service data node

				serviceData =
					new XElement(
						ServiceDataName,
					             new XAttribute(m_xmlNamespace, String.Empty),
					             serviceData);
			}

			return serviceData;
		}

		/// <summary>
		/// Looks up an existing ServiceData child and adds a new empty one to the parent when none
		/// is found, so this call can change the parent.
		/// </summary>
		public static XElement GetServiceDataNode(XContainer parentNode)
		{
			XElement serviceData = parentNode.Element(ServiceDataName);

			if (serviceData == null)
			{
				serviceData = new XElement(ServiceDataName, new XAttribute(m_xmlNamespace, String.Empty));
				parentNode.Add(serviceData);
			}

			return serviceData;
		}

		/// <summary>
		/// Each of the three lists is exposed as an IEnumerable over its static array.
		/// </summary>
		public static IEnumerable<ServiceType> ServiceTypes
		{
			get
			{
				return m_ServiceTypes;
			}
		}

		public static IEnumerable<ServiceType> MovableServiceTypes
		{
			get
			{
				return m_MovableServiceTypes;
			}
		}

		public static IEnumerable<ServiceType> LocalPublishOnlyServiceTypes
		{
			get
			{
				return m_LocalPublishOnlyServiceTypes;
			}
		}

		/// <summary>
		/// Handlers are kept by the lazily created PropertyChangeManager, which the setters use to
		/// raise events.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangeManager.Add(value);
			}
			remove
			{
				PropertyChangeManager.Remove(value);
			}
		}

		/// <summary>
		/// Nothing changes unless both Name and Address are read. ServiceData is replaced only when
		/// present and otherwise keeps its current value. XElement.Parse throws on malformed XML.
		/// </summary>
		public void ReadFrom(ICmSerializationSource source)
		{
			String name, address;

			if (source.ReadString(m_NameTag, out name, true) &&
			    source.ReadString(m_AddressTag, out address, true))
			{
				m_Name = name;
				m_Address = address;

				String serviceData;
				// No auto-createing dummy service data node. We do it afterwards
				if (source.ReadXmlData(m_ServiceDataName, out serviceData, false))
				{
					m_ServiceData = XElement.Parse(serviceData);
				}
			}
		}

		public void WriteTo(ICmSerializationTarget target)
		{
			target.WriteString(m_NameTag, Name);
			target.WriteString(m_AddressTag, Address);

			// Streams ServiceData to the target through a reader that drops repeated namespace
			// declarations.
			using (XmlReader reader = ServiceData.CreateReader(ReaderOptions.OmitDuplicateNamespaces))
			{
				target.WriteXmlData(m_ServiceDataName, reader);
			}
		}
	}
}
