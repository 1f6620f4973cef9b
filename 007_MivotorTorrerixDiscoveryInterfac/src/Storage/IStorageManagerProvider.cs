namespace Mivotor.Torrerix.Discovery.Interfaces.Storage {
	using System.Collections.Generic;

	/// <summary>
	/// Provides for storage providers
	/// </summary>
	public interface IStorageManagerProvider {			
		/// <summary>
		/// Gets the set of <see cref="IStorageManager"/>
		/// </summary>
		IEnumerable<IStorageManager> Managers { get; }
	}
}
