namespace Mivotor.Torrerix.Discovery.Interfaces.Storage {
	using System;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.ServiceModel;
	using System.Xml.Linq;
	using Mivotor.Torrerix.Common.UserManagement.Logon;

	/// <summary>
	/// Contains properties to express the data of single control panel
	/// </summary>
	/// <remarks>
	/// This object is serializable as XML (NOT AS BINARY, whether set to Serializable or not), thus
	/// any members added to or removed from this object must be coordinated with the class
	/// SerializeControlPanelData.
	/// </remarks>
	[DataContract(Name = "SinglePanelData", Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
	public class SinglePanelData : IExtensibleDataObject {

		// Members: Constants
		
		private static readonly string s_Categories = "Categories";

		/// <summary>
		/// The XSD "DateTimeOffset" element name
		/// </summary>
		private static readonly string s_LastUpdated = "LastUpdated";

		private static readonly string s_ModuleId = "ModuleId";
		private static readonly string s_ModuleTypes = "ModuleTypes";
		private static readonly string s_Owner = "Owner";
		private static readonly string s_Name = "Name";
		private static readonly string s_Panel = "Panel";
		private static readonly string s_BaseUri = "cm-panel://host/";

		// Members: Unpublized data
		
		/// <summary>
		/// contains an empty service data to be used for when we unpublish.
		/// </summary>
		private static XElement s_EmptyData;

		// Members: Persistent Data

		/// <summary>
		/// Gets or Sets the name for this Control Panel
		/// </summary>
		[DataMember(Name = "Name", IsRequired = true)]
		public string Name { get; set; }
		
		/// <summary>
		/// Gets or Sets the category for this Control Panel
		/// </summary>
		[DataMember(Name = "Categories")]
		public string Categories { get; set; }
		
		/// <summary>
		/// Gets or Sets the last time modified information, for this Control Panel
		/// </summary>				
		[DataMember(Name = "LastUpdated")]
		public DateTimeOffset? LastUpdated { get; set; }

		/// <summary>
		/// Gets or Sets the module types that this panel is compatible with
		/// </summary>
		[DataMember(Name = "ModuleTypes")]
		public string ModuleTypes { get; set; }

		/// <summary>
		/// Gets or Sets the module ids that this panel is compatible with
		/// </summary>
		[DataMember(Name = "ModuleId")]
		public string ModuleId { get; set; }

		/// <summary>
		/// Gets or Sets the owner (i.e., user) that is the owner of this Control Panel
		/// </summary>
		[DataMember(Name = "Owner", IsRequired = false)]
		public string Owner { get; set; }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SinglePanelData"/> class.
		/// </summary>
		public SinglePanelData() {			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SinglePanelData"/> class.
		/// </summary>
		/// <param name="serviceInfo">The <see cref="ServiceInfo"/> object to draw information from</param>
		public SinglePanelData(ServiceInfo serviceInfo) {
		
			if(serviceInfo == null) {
				throw new ArgumentNullException("serviceInfo");
			}

			this.Name = serviceInfo.Name;
			this.Initialize(serviceInfo.ServiceData);						
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SinglePanelData"/> class.
		/// </summary>
		/// <param name="element">The <see cref="XElement"/> containing the service data</param>
		public SinglePanelData(XElement element) {
			
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			
			// The Name attribute is required here; if it is missing, Attribute returns null and
			// reading Value throws a NullReferenceException rather than an ArgumentException.
			this.Name = element.Attribute(s_Name).Value;
			this.Initialize(element);		
		}

		private void Initialize(XElement element) {
			
			// Each child element must be present, or Element returns null and this throws. An
			// empty element yields an empty string, never null, so a round-tripped null Owner
			// comes back as "".
			this.Categories   = element.Element(s_Categories).Value;
			this.ModuleId     = element.Element(s_ModuleId).Value;
			this.ModuleTypes  = element.Element(s_ModuleTypes).Value;
			this.Owner        = element.Element(s_Owner).Value;

			var value = element.Element(s_LastUpdated).Value;
			DateTimeOffset dt;
			// An absent or unparseable timestamp leaves LastUpdated null instead of failing. A
			// null LastUpdated is written as an empty element, which fails TryParse, so null
			// round-trips as null.
			if(DateTimeOffset.TryParse(value, out dt)) {
				this.LastUpdated = dt;
			}
		}
		
		/// <summary>
		/// Creates a new <see cref="SinglePanelData"/> from the specified array of bytes
		/// </summary>
		/// <param name="data">The array of bytes with Control Panel data</param>
		/// <returns>The newly created <see cref="SinglePanelData"/> object</returns>
		public static SinglePanelData Create(byte[] data) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			using (var stream = new System.IO.MemoryStream(data)) {
				return PanelStorageManager.ExtractPanelData(stream);
			}
		}

		/// <summary>
		/// converts self to <see cref="ServiceInfo"/>
		/// </summary>
		/// <returns></returns>
		public ServiceInfo ToServiceInfo() {
			// Initialize looks children up by name, so the order they are added in here does not
			// matter to readers in this class.
			var element = ServiceInfo.WrapServiceDataNode(null); // returns an empty '<ServiceData/>'
			element.Add(
				new XElement(s_Categories, this.Categories),
				new XElement(s_LastUpdated, this.LastUpdated),
				new XElement(s_ModuleId, this.ModuleId),
				new XElement(s_ModuleTypes, this.ModuleTypes),
				new XElement(s_Owner, this.Owner),
				new XElement(ServiceInfo.m_IsHostCanonicalName,true)
			);
			// A null or empty Name makes PanelAddress throw, so a panel needs a name before it can
			// be published.
			return new ServiceInfo(this.Name, PanelAddress(Name), element);
		}

		/// <summary>
		/// Gets the name address for this <see cref="SinglePanelData"/> .
		/// </summary>
		public static string PanelAddress(string name) {
			if(string.IsNullOrEmpty(name)) {
				throw new System.ArgumentNullException("name");
			}
			return s_BaseUri + Uri.EscapeDataString(name);
		}

		/// <summary>
		/// Gets or Creates an emptyServiceData.
		/// </summary>
		public static XElement EmptyServiceData {
			get {
				// This is created lazily without a lock, and every caller gets the same shared
				// instance, so adding to the returned element changes it for all later callers.
				if(s_EmptyData == null) {
					s_EmptyData = ServiceInfo.CreateServiceDataNode(false, string.Empty);
					s_EmptyData.Add(new XElement(ServiceInfo.m_IsHostCanonicalName, true));
				}
				return s_EmptyData;
			}
		}

		/// <summary>
		/// Gets an <see cref="XElement"/> containing the serialized contents
		/// of this <see cref="SinglePanelData"/>
		/// </summary>
		/// <returns>The XElement object</returns>
		/// <exception cref="System.InvalidOperationException">Control panel name is invalid</exception>
		public XElement ToXElement() {
			var element = new XElement(s_Panel,
				new XElement(s_Categories, this.Categories),
				new XElement(s_LastUpdated, this.LastUpdated),
				new XElement(s_ModuleId, this.ModuleId),
				new XElement(s_ModuleTypes, this.ModuleTypes),
				new XElement(s_Owner, this.Owner)
			);

			try
			{
				// A null Name removes the attribute instead of throwing, and the
				// SinglePanelData(XElement) constructor then fails on the missing attribute.
				element.SetAttributeValue(s_Name, this.Name);
			}
			catch (ArgumentException e)
			{
				// The ArgumentException is rethrown as the documented InvalidOperationException,
				// so callers only need to handle one exception type.
				throw new InvalidOperationException("Invalid Name", e);
			}

			return element;
		}

		/// <summary>
		/// Returns whether this panel can be seen by a user with the specified login data
		/// </summary>
		/// <param name="logonUserData">The user login data to verify</param>
		/// <returns>*true* if this panel can be seen by user with the specified login data, *false* otherwise</returns>
		public bool AllowsAccessTo(LogonUserData logonUserData) {
			if(logonUserData == null) {
				throw new ArgumentNullException("logonUserData");
			}
			
			// A panel with no owner is visible to every user. Otherwise the resolved user name
			// must match Owner, ignoring case.
			return 	string.IsNullOrEmpty(this.Owner) ||
			        string.Equals(FileStorageManager.UserName(logonUserData), this.Owner, StringComparison.OrdinalIgnoreCase);
		}

		#region IExtenisibleDataObject Members

		/// <summary>
		/// Gets and Sets some data that will be stored in the serialized DataContract
		/// </summary>
		public ExtensionDataObject ExtensionData {
			get;
			set;
		}

		#endregion
	}
}
