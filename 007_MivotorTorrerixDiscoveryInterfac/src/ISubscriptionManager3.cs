namespace Mivotor.Torrerix.Discovery.Interfaces {
	
	using System;
	using System.ServiceModel;

	/// <summary>
	/// Represents a Subscription manager contract. This is used by clients, typically, to subscribe to change notifications
	/// to a given kind of service.
	/// </summary>
	/// <remarks>
	/// This version of the protocol has been updated from the *SubscriptionManager2* contract to provide the
	/// information needed so that the service that implements this service can make certain decisions without
	/// having to keep local history. Among others, the information added to this contract is the count sent to
	/// the caller's "notification" service when it was originally published. This can be used by the client
	/// to decide on whether an incoming notification is an update notification or not.
	/// </remarks>
	[ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
	public interface ISubscriptionManager3 {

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
		/// Gets the services published published at some point in time against the specified
		/// <see param="lastUpdate">date/time</see>.
		/// </summary>
		/// <remarks>
		/// This method was added to make optimize queries against the Subscription Manager by offering a version
		/// of the GetService query that is time aware. This functionality can only be used against publications
		/// that have the "tag" member set to something valid, and may be unimplemented against other publication styles.
		/// </remarks>
		/// <param name="type">The type of <see cref="ServiceInfo"/> we are looking for</param>
		/// <param name="lastUpdate">The timestamp we're making the query against. Callers will query against a timestamp to obtain
		///		the services that were published *at the specified timestamp*.</param>
		/// <param name="tag">The tag value we want to appear at the specified timestamp. Only services that were published against
		///		the specified timestamp will be returned.</param>
		/// <returns>A <see cref="ServiceConnectionInfo"/> object with an error code of ServiceAccessError.None if successful, or
		/// ServiceAccessError.BadUrl if there was an error. The result object also contains the service URI, which
		/// can be used to talk to the actual implementors of services (i.e., in most cases it will be identical to the
		/// one passed in as the *type* argument.</returns>
		[OperationContract]
		ServiceConnectionInfo GetServices(ServiceType type, DateTimeOffset lastUpdate, int tag);
	}
}
