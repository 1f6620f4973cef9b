namespace Mivotor.Torrerix.Discovery.Interfaces.Storage {

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.ServiceModel;
	using System.Xml.Linq;
	using global::Mivotor.Common.Utilities;
	using global::Mivotor.Common.Globalization;
	using Mivotor.Torrerix.Common.UserManagement.Logon;
	using System.ComponentModel;

	/// <summary>
	/// Data Structure that expresses the persistence information for the control panel set
	/// </summary>
	/// <remarks>
	/// This object is serializable as XML (NOT AS BINARY, whether set to Serializable or not), thus
	/// any members added to or removed from this object must be coordinated with the class
	/// SerializeSinglePanelSetData
	/// </remarks>
	[TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
	[DataContract(Name = "SinglePanelSetData", Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Discovery.Interfaces.Properties.Resources")]
	public class SinglePanelSetData : IExtensibleDataObject {

		// Members: Constants

		private static readonly string s_Id = "Id";
		private static readonly string s_Owner = "Owner";
		private static readonly string s_Name = "Name";
		private static readonly string s_CompatibleWith = "CompatibleWith";
		private static readonly string s_PreferredOn = "PreferredOn";
		private static readonly string s_Panels = "Panels";
		private static readonly string s_Uri = "Uri";
		private static readonly string s_PanelSet = "PanelSet";
		private static readonly string s_BaseUri = "cm-panelset://host/";
		private static readonly string s_MacroOverrides = "MacroOverrides";
		private static readonly string s_Override = "Override";
		private static readonly string s_Macro = "Macro";
		private static readonly string s_Value = "Value";


		// Members: Unpublish Data

		/// <summary>
		/// contains an empty service Data to be used when we need an empty service data
		/// </summary>
		private static XElement s_EmptyData;


		// Members: Persistent Data

		[DataMember(Name = "CompatibleWith")]
		private IList<string> m_CompatibleWithUris;

		[DataMember(Name = "PreferredOn")]
		private IList<string> m_PreferredOnUris;

		[DataMember(Name = "Panels")]
		private IList<string> m_PanelUris;

		[DataMember(Name = "MacroOverrides", IsRequired = false)]
		private Dictionary<int, Dictionary<string, string>> m_MacroOverrides;

		/// <summary>
		/// Gets or sets the name of control panel set.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		[GlobalizedProperty(DisplayNameId = "NameDisplayName")]
		[DataMember(Name = "Name", IsRequired = true)]
		[Bindable(true)]
		[PropertyOrder(1)]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>
		/// The id.
		/// </value>
		[DataMember(Name = "Id")]
		public string Id { get; set; }

		/// <summary>
		/// Gets the control panels this panel set be used with.
		/// </summary>
		/// <value>
		/// The compatible with.
		/// </value>
		[GlobalizedProperty(DisplayNameId = "CompatibleWithDisplayName")]
		[Bindable(true)]
		[PropertyOrder(3)]
		public IList<string> CompatibleWith {
			// DataContractSerializer skips constructors and field initializers, so this field can
			// be null after Create. The getter therefore never returns null.
			get {
				if (m_CompatibleWithUris == null) {
					m_CompatibleWithUris = new List<string>();
				}
				return m_CompatibleWithUris;
			}
		}

		/// <summary>
		/// Gets what static instruments this control panel set is preferred on.
		/// </summary>
		/// <value>
		/// The preferred static instruments.
		/// </value>
		[GlobalizedProperty(DisplayNameId = "PreferredOnDisplayName")]
		[Bindable(true)]
		[PropertyOrder(4)]
		public IList<string> PreferredOn {
			// This is lazily created for the same reason as CompatibleWith, so PreferredOn never
			// returns null.
			get {
				if (m_PreferredOnUris == null) {
					m_PreferredOnUris = new List<string>();
				}
				return m_PreferredOnUris;
			}
		}

		/// <summary>
		/// Gets the control panels associated with this control panel.
		/// </summary>
		/// <value>
		/// The panels.
		/// </value>
		[GlobalizedProperty(DisplayNameId = "PanelsDisplayName")]
		[Bindable(true)]
		[PropertyOrder(2)]
		public IList<string> Panels {
			// This is lazily created for the same reason as CompatibleWith, so Panels never
			// returns null.
			get {
				if (m_PanelUris == null) {
					m_PanelUris = new List<string>();
				}
				return m_PanelUris;
			}
		}

		/// <summary>
		/// Gets or sets the owner.
		/// </summary>
		/// <value>
		/// The owner.
		/// </value>
		[DataMember(Name = "Owner", IsRequired = false)]
		public string Owner { get; set; }

		/// <summary>
		/// Gets the macro overrides for the control panels, keyed off of the index of the associated
		/// module.
		/// </summary>
		public IDictionary<int, Dictionary<string, string>> MacroOverrides {
			// This is lazily created, so MacroOverrides never returns null even when the
			// serialized data had no MacroOverrides member.
			get {
				if (m_MacroOverrides == null) {
					m_MacroOverrides = new Dictionary<int, Dictionary<string, string>>();
				}
				return m_MacroOverrides;
			}
		}

		// .Ctor and Related

		/// <summary>
		/// Initializes a new instance of the <see cref="SinglePanelSetData"/> class.
		/// </summary>
		public SinglePanelSetData() {

			// A new instance gets a fresh GUID Id. Deserialization via Create does not run this
			// constructor, so the stored Id is kept.
			this.Id = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SinglePanelSetData"/> class.
		/// </summary>
		/// <param name="serviceInfo">The <see cref="ServiceInfo"/> object to collect information from</param>
		public SinglePanelSetData(ServiceInfo serviceInfo) {
			if (serviceInfo == null) {
				throw new ArgumentNullException("serviceInfo");
			}
			this.Name = serviceInfo.Name;
			this.Initialize(serviceInfo.ServiceData);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SinglePanelSetData"/> class.
		/// </summary>
		/// <param name="element">An <see cref="XElement"/> that represents a ControlPanel service data.</param>
		public SinglePanelSetData(XElement element) {

			if (element == null) {
				throw new ArgumentNullException("element");
			}

			this.Name = element.Attribute(s_Name).Value;
			this.Initialize(element);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SinglePanelSetData"/> class.
		/// </summary>
		/// <param name="other">Another <see cref="SinglePanelSetData"/></param>
		public SinglePanelSetData(SinglePanelSetData other) {
			if (other == null) {
				throw new ArgumentNullException("other");
			}

			this.Name = other.Name;
			this.Owner = other.Owner;
			// A copy is a distinct panel set, so it gets its own Id rather than the source's.
			this.Id = Guid.NewGuid().ToString();
			// Reading through the public getters means a source with null backing lists yields
			// empty lists here, not null.
			this.m_PanelUris = other.Panels.SafeToList(false);
			this.m_CompatibleWithUris = other.CompatibleWith.SafeToList(false);
			this.m_PreferredOnUris = other.PreferredOn.SafeToList(false);
			this.m_MacroOverrides = new Dictionary<int, Dictionary<string, string>>();
			// The outer dictionary is new, but the per-module inner dictionaries are added as the
			// same instances the source holds.
			this.m_MacroOverrides.AddMany(other.MacroOverrides.SafeToList(false));
		}

		/// <summary>
		/// Creates a new <see cref="SinglePanelSetData"/> from the specified array of bytes
		/// </summary>
		/// <param name="data">The array of bytes with Control Panel set data</param>
		/// <returns>The newly created <see cref="SinglePanelSetData"/> object</returns>
		public static SinglePanelSetData Create(byte[] data) {

			if (data == null) {
				throw new ArgumentNullException("data");
			}

			using (var stream = new System.IO.MemoryStream(data)) {
				var serializer = new DataContractSerializer(typeof(SinglePanelSetData));
				return serializer.ReadObject(stream) as SinglePanelSetData;
			}
		}

		/// <summary>
		/// initializes self from a <see cref="XElement"/>
		/// </summary>
		/// <param name="element"></param>
		private void Initialize(XElement element) {

			// Id, Owner, Panels, CompatibleWith and PreferredOn are required. A missing element
			// makes Element return null and the read throws.
			this.Id = element.Element(s_Id).Value;
			this.Owner = element.Element(s_Owner).Value;

			m_PanelUris = element.Element(s_Panels)
				.Elements(s_Uri)
				.Select(item => { return item.Value; })
				.ToList();

			m_CompatibleWithUris = element.Element(s_CompatibleWith)
				.Elements(s_Uri)
				.Select(item => { return item.Value; })
				.ToList();

			m_PreferredOnUris = element.Element(s_PreferredOn)
				.Elements(s_Uri)
				.Select(item => { return item.Value; })
				.ToList();

			this.m_MacroOverrides = new Dictionary<int, Dictionary<string, string>>();
			var macroElement = element.Element(s_MacroOverrides);
			// MacroOverrides is optional, so data without it loads with an empty override map.
			if (macroElement != null) {

				foreach (var item in macroElement.Elements(s_Override)) {

					var index = 0;
					// An Override whose Id is not an integer is skipped without error. A missing
					// Id attribute throws.
					if (int.TryParse(item.Attribute(s_Id).Value, out index)) {

						// A repeated Override Id makes Add throw ArgumentException, and so does a
						// repeated macro Name within one Override.
						m_MacroOverrides.Add(index, new Dictionary<string, string>());
						foreach (var macro in item.Elements(s_Macro)) {
							m_MacroOverrides[index].Add(
								macro.Attribute(s_Name).Value,
								macro.Attribute(s_Value).Value);
						}
					}
				}
			}
		}

		/// <summary>
		/// converts self to <see cref="ServiceInfo"/>
		/// </summary>
		/// <returns></returns>
		public ServiceInfo ToServiceInfo() {

			// The child layout here mirrors Initialize, which reads by element name, so a new
			// member must be added in both places and in ToXElement.
			XElement element = ServiceInfo.WrapServiceDataNode(null); // returns '<ServiceData/>'
			element.Add(
				new XElement(s_Id, this.Id),
				new XElement(s_Panels, this.Panels.Select(item => new XElement(s_Uri, item)).ToArray()),
				new XElement(s_CompatibleWith, this.CompatibleWith.Select(item => new XElement(s_Uri, item)).ToArray()),
				new XElement(s_PreferredOn, this.PreferredOn.Select(item => new XElement(s_Uri, item)).ToArray()),
				new XElement(s_Owner, this.Owner),
				new XElement(s_MacroOverrides, this.MacroOverrides.Select(item => CreateMacroOverrideElement(item)).ToArray()),
				new XElement(ServiceInfo.m_IsHostCanonicalName, true)
			);

			// A null or empty Name makes PanelSetAddress throw, so a set needs a name before it
			// can be published.
			return new ServiceInfo(this.Name, PanelSetAddress(this.Name), element);
		}

		/// <summary>
		/// returns self address
		/// </summary>
		/// <returns></returns>
		public static string PanelSetAddress(string name) {
			if (string.IsNullOrEmpty(name)) {
				throw new System.ArgumentNullException("name");
			}
			return s_BaseUri + Uri.EscapeDataString(name);
		}

		/// <summary>
		/// Gets or Creates an emptyServiceData.
		/// </summary>
		public static XElement EmptyServiceData {
			get {
				// This is created lazily without a lock and shared by every caller, so it must not
				// be modified by callers.
				if (s_EmptyData == null) {
					s_EmptyData = ServiceInfo.CreateServiceDataNode(false, string.Empty);
					s_EmptyData.Add(new XElement(ServiceInfo.m_IsHostCanonicalName, true));
				}
				return s_EmptyData;
			}
		}

		/// <summary>
		/// Gets an <see cref="XElement"/> containing the serialized contents
		/// of this <see cref="SinglePanelSetData"/>
		/// </summary>
		/// <returns>The XElement object</returns>
		/// <exception cref="System.InvalidOperationException">Name is invalid</exception>		
		public XElement ToXElement() {
			var element = new XElement(s_PanelSet,
				new XElement(s_Id, this.Id),
				new XElement(s_Panels, this.Panels.Select(item => new XElement(s_Uri, item)).ToArray()),
				new XElement(s_CompatibleWith, this.CompatibleWith.Select(item => new XElement(s_Uri, item)).ToArray()),
				new XElement(s_PreferredOn, this.PreferredOn.Select(item => new XElement(s_Uri, item)).ToArray()),
				new XElement(s_Owner, this.Owner),
				new XElement(s_MacroOverrides, this.MacroOverrides.Select(item => CreateMacroOverrideElement(item)).ToArray())
			);

			try
			{
				// A null Name removes the attribute instead of throwing, and the
				// SinglePanelSetData(XElement) constructor then fails on the missing attribute.
				element.SetAttributeValue(s_Name, this.Name);
			}
			catch (ArgumentException e)
			{
				throw new InvalidOperationException("Name is invalid", e);
			}

			return element;
		}

		/// <summary>
		/// converts to binary
		/// </summary>
		/// <returns></returns>
		public byte[] ToBytes() {
			using (var stream = new System.IO.MemoryStream()) {
				var serializer = new DataContractSerializer(typeof(SinglePanelSetData));
				// This writes the DataContract form, which Create reads back. It is not the
				// XElement layout used by ToXElement.
				serializer.WriteObject(stream, this);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// gets self name
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			return this.Name;
		}

		/// <summary>
		/// Returns whether this panel set can be seen by a user with the specified login data
		/// </summary>
		/// <param name="logonUserData">The user login data to verify</param>
		/// <returns>*true* if this panel set can be seen by user with the specified login data, *false* otherwise</returns>
		public bool AllowsAccessTo(LogonUserData logonUserData) {
			if (logonUserData == null) {
				throw new ArgumentNullException("logonUserData");
			}
			// A set with no owner is visible to every user. Otherwise the resolved user name must
			// match Owner, ignoring case.
			return string.IsNullOrEmpty(this.Owner) ||
					string.Equals(FileStorageManager.UserName(logonUserData), this.Owner, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Creates a special <see cref="XElement"/> from an individual macro override element (i.e., one item
		/// of <see cref="MacroOverrides"/>)
		/// </summary>
		private static XElement CreateMacroOverrideElement(KeyValuePair<int, Dictionary<string, string>> pair) {

			// For example, key 2 with {"Flow":"1.0"} gives an Override element with Id 2 holding
			// one Macro with Name "Flow" and Value "1.0".
			var result = new XElement(s_Override, new XAttribute(s_Id, pair.Key));
			foreach (var item in pair.Value) {
				var child = new XElement(s_Macro);
				child.Add(new XAttribute(s_Name, item.Key));
				// XAttribute rejects a null value, so every macro override value must be non-null
				// or serialization throws.
				child.Add(new XAttribute(s_Value, item.Value));
				result.Add(child);
			}
			return result;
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
