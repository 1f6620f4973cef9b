namespace Mivotor.Torrerix.Discovery.Interfaces.Storage {
	using System;
	using System.Xml.Linq;
	using Mivotor.Torrerix.Common.UserManagement.Logon;

	/// <summary>
	/// Represents an interface that can save and load panel and panel set data.
	/// </summary>
	public interface IStorageManager {
		
		/// <summary>
		/// Gets the manager's Id
		/// </summary>
		string Id { get; }
		
		/// <summary>
		/// Saves an item to an underlying storage location.
		/// </summary>
		/// <param name="logonUserData">The user identification for the entity that wants to save an item. Can be empty or null</param>
		/// <param name="name">The name of this item</param>
		/// <param name="data">The data for this item, encoded as an array of bytes</param>
		void SaveObject(LogonUserData logonUserData, string name, byte[] data);

		/// <summary>
		/// Loads a specific Item from underlying storage
		/// </summary>
		/// <param name="logonUserData">The user identification for the entity that wants to save an item. Can be empty or null</param>
		/// <param name="name">The name of this item</param>
		/// <returns>An array of bytes containing the item</returns>
		byte[] LoadObject(LogonUserData logonUserData, string name);

		/// <summary>
		/// Queries the available items using using the specified regular expression *match* on their names
		/// </summary>
		/// <param name="match">An XPath expression to be used to match against the inventory returned by the back-end</param>
		/// <returns>Returns the an XML string for the serialized method</returns>
		XElement QueryObjects(string match);

		/// <summary>
		///Deletes a specific Item from underlying storage
		/// </summary>
		/// <param name="logonUserData">The user identification for the entity that wants to save an item. Can be empty or null</param>
		/// <param name="name">The name of this item</param>
		void DeleteObject(LogonUserData logonUserData, string name);

		/// <summary>
		/// Renames a specific Item to underlying storage
		/// </summary>
		/// <param name="logonUserData">The user identification for the entity that wants to save an item. Can be empty or null</param>
		/// <param name="oldName">The old name of this item</param>
		/// <param name="newName">The new name of this item</param>
		void RenameObject(LogonUserData logonUserData, string oldName, string newName);

		/// <summary>
		/// Event that signals that the stored objects have changed.
		/// </summary>
		event EventHandler<ObjectsChangedEventArgs> ObjectsChanged;
	}
}
