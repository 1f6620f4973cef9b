namespace Mivotor.Torrerix.Discovery.Interfaces.Storage {
	
	using System.ServiceModel;

	/// <summary>
	/// Represents a contract for a *Domain Item Storage Manager*, which is an interface that allows
	/// you to store panels and panelsets.
	/// </summary>
	[ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
	public interface IDomainItemStorageManager {
		
		/// <summary>
		/// Saves an item to an underlying storage location.
		/// </summary>
		/// <param name="logonUserData">The user identification for the entity that wants to save an item. Can be empty or null</param>
		/// <param name="type">The type of item to save, e,g., *ControlPanel* or *ControlPanelSet*</param>
		/// <param name="name">The name of this item</param>
		/// <param name="data">The data for this item, encoded as an array of bytes</param>
		[OperationContract]
		[FaultContract(typeof(DiscoveryServerFault))]
		void SaveItem(string logonUserData, string type, string name, byte[] data);

		/// <summary>
		/// Loads a specific Item from underlying storage
		/// </summary>
		/// <param name="logonUserData">The user identification for the entity that wants to save an item. Can be empty or null</param>
		/// <param name="type">The type of item to save, e,g., *ControlPanel* or *ControlPanelSet*</param>
		/// <param name="name">The name of this item</param>
		/// <returns>An array of bytes containing the item</returns>
		[FaultContract(typeof(DiscoveryServerFault))]
		[OperationContract]
		byte[] LoadItem(string logonUserData, string type, string name);

		/// <summary>
		/// Queries the available items using the specified type (e.g., *ControlPanel* or *ControlPanelSet*)
		/// </summary>
		/// <param name="type">The type of item to query</param>
		/// <param name="match">An XPath expression to be used to match against the inventory returned by the back-end</param>
		/// <returns>Returns the an XML string for the serialized method</returns>
		[OperationContract]
		[FaultContract(typeof(DiscoveryServerFault))]
		string QueryItems(string type, string match);
		
		/// <summary>
		///Deletes a specific Item from underlying storage
		/// </summary>
		/// <param name="logonUserData">The user identification for the entity that wants to save an item. Can be empty or null</param>
		/// <param name="type">The type of item to delete, e,g., *ControlPanel* or *ControlPanelSet*</param>
		/// <param name="name">The name of this item</param>
		[OperationContract]
		[FaultContract(typeof(DiscoveryServerFault))]
		void DeleteItem(string logonUserData, string type, string name);

		/// <summary>
		///Renames a specific Item to underlying storage
		/// </summary>
		/// <param name="logonUserData">The user identification for the entity that wants to save an item. Can be empty or null</param>
		/// <param name="type">The type of item to delete, e,g., *ControlPanel* or *ControlPanelSet*</param>
		/// <param name="oldName">The old name of this item</param>
		/// <param name="newName">The new name of this item</param>
		[OperationContract]
		[FaultContract(typeof(DiscoveryServerFault))]
		void RenameItem(string logonUserData, string type, string oldName, string newName);
	}
}
