namespace Mivotor.Torrerix.Discovery.Interfaces {
	
	using System.ServiceModel;

	/// <summary>
	/// Represents a client that is subscribing to service changes from the ind "SubscriptionManager", and wants to
	/// be informed when changes are made.
	/// </summary>
	/// <remarks>
	/// Clients implementing this interface should host it in their own channel, and send the individual
	/// who will be hosting the "SubscriptionManager" service the channel and service details so that service can
	/// relay proper events when changes to a given service are published/unpublished. 
	/// </remarks>
	[ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
	public interface INotificationClient {

		/// <summary>
		/// Method called for each published service change
		/// </summary>
		/// <param name="hostName">Name of host that originated publication</param>
		/// <param name="info">The <see cref="ServiceConnectionInfo"/> that represents the change. Note that even for
		///		published services, this object might have an *empty* ServiceInfo if the <see cref="ChangeMask"/>
		///		has the "Empty" flag.</param>
		[OperationContract(IsOneWay = true)]
		void ProcessServiceChanges(string hostName, ServiceConnectionInfo info);
	}
}
