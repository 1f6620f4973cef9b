namespace Mivotor.Torrerix.Discovery.Interfaces {
	/// <summary>
	/// Represents the kind of <see cref="ServiceInfo"/> objects that can be subscribed against (or that subscriptions
	/// are being made *to*) on a given <see cref="IServicePublisher"/>
	/// </summary>
	public enum ServiceType
	{		
		/// <summary>
		/// UnknownEnumValue
		/// </summary>
		UnknownEnumValue = -1,
		
		/// <summary>
		/// An InstrumentServer. 
		/// </summary>
		InstrumentServer = 0,
		
		/// <summary>
		/// An Instrument.
		/// </summary>
		Instrument = 1,
		
		/// <summary>
		/// A DataServer.
		/// </summary>
		DataServer = 2,
		
		/// <summary>
		/// A DataVault.
		/// </summary>
		DataVault = 3,
		
		/// <summary>
		/// A Panel.
		/// </summary>
		Panel = 4,
		
		/// <summary>
		/// A PanelSet.
		/// </summary>
		PanelSet = 5,
		
		/// <summary>
		/// A Client.
		/// </summary>
		Client = 6,
		
		/// <summary>
		/// All service types
		/// </summary>
		All = 7,
		
		/// <summary>
		/// A Workstation.
		/// </summary>
		Workstation = 8
	}
}
