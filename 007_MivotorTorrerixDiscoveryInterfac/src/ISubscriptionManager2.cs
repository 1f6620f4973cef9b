namespace Mivotor.Torrerix.Discovery.Interfaces {
	using System.ServiceModel;

	/// <summary>
	/// Represents a Subscription manager contract. This is used by clients, typically, to subscribe to change notifications
	/// to a given kind of service.
	/// </summary>
	/// <remarks>
	/// This version of the protocol replaces the first version in that all XML data have been replaced with
	/// <see cref="ServiceInfo"/> objects. Support for *Anonymous Ids* was also added to this contract.
	/// </remarks>
	[ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
	public interface ISubscriptionManager2 {
		
		/// <summary>
		/// Updates the subscriptions for the specified <see cref="ServiceInfo"/>
		/// </summary>
		/// <remarks>
		/// This method is used by clients of the Subscription service to subscribe to a notification
		/// client to take place. Clients can be interested in one or more service types, and usually
		/// set their *NotificationCallBack* as the notification client.
		/// </remarks>
		/// <param name="subscriberInfo">The <see cref="ServiceInfo"/> that represents the client of
		/// the Subscription Manager. This service must be capable of receiving notification callbacks
		/// through its NotificationCallback parameter</param>
		[OperationContract(IsOneWay = true)]
		void UpdateSubscriptions(ServiceInfo subscriberInfo);
		
		/// <summary>
		/// Gets the services that were registered for .
		/// </summary>
		/// <remarks>
		/// Many of the subscription manager methods are oneway methods. This method provides a way for clients
		/// to be able to obtain Details for services registered with the Discovery services.
		/// </remarks>
		/// <param name="type">The type of <see cref="ServiceInfo"/> we are looking for</param>
		/// <returns>A <see cref="ServiceConnectionInfo"/> object with an error code of ServiceAccessError.None if successful, or
		/// ServiceAccessError.BadUrl if there was an error. The result object also contains the service URI, which
		/// can be used to talk to the actual implementors of services (i.e., in most cases it will be identical to the
		/// one passed in as the *type* argument.</returns>
		[OperationContract()]
		ServiceConnectionInfo GetServices(ServiceType type);
	}
}
