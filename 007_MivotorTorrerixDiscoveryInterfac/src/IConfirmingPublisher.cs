namespace Mivotor.Torrerix.Discovery.Interfaces {
	using System.ServiceModel;

	/// <summary>
	/// Represents a confirming service publishing interface. This service is used by a publisher that wants to 
	/// provide a return value from the publish command.
	/// </summary>
	[ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
	public interface IConfirmingPublisher {
		
		/// <summary>
		/// Publish a service to the <see cref="PublicationService"/>
		/// </summary>
		/// <param name="connectionInfo">The <see cref="ServiceConnectionInfo"/> that represents the service that will be published</param>
		/// <returns>*true* if publishing was successful, *false* otherwise</returns>
		[OperationContract]
		bool Publish(ServiceConnectionInfo connectionInfo);
		
		/// <summary>
		/// Unpublish a service from the <see cref="PublicationService"/>
		/// </summary>
		/// <param name="connectionInfo">The <see cref="ServiceConnectionInfo"/> that represents the service that will be published</param>
		/// <returns>*true* if unublishing was successful, *false* otherwise</returns>
		[OperationContract]
		bool Unpublish(ServiceConnectionInfo connectionInfo);
	}
}
