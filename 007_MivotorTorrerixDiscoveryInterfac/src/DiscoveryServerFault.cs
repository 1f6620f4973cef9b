using System;
using System.Runtime.Serialization;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
    /// <summary>
    /// Represents faults in the discovery server.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon",
        Name = "DiscoveryServerFault")]
    public class DiscoveryServerFault : IExtensibleDataObject
    {
        /// <summary>
        /// The private field is serialized under the fixed name "Message", so renaming it does not
        /// change the wire format.
        /// </summary>
        [DataMember(Name = "Message")]
        private string m_Message;

        /// <summary>
        /// Keeps members from newer senders, so a fault passed on by this side does not lose them.
        /// </summary>
        private ExtensionDataObject m_ExtensionData;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryServerFault"/> class with the specified message.
        /// </summary>
        /// <param name="message">The error message. Can't be null.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="message"/> is <c>null</c></exception>
        public DiscoveryServerFault(string message)
        {
            // Only the constructor enforces non-null. The Message setter and deserialization can
            // still leave it null.
            if (message == null)
                throw new ArgumentNullException("message");

            m_Message = message;
        }

        /// <summary>
        /// Gets or sets an error message. Can't be null.
        /// </summary>
        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        /// <summary>
        /// Represents data that has been added to a data contract by the Discovery servicewhich is not recognized.
        /// This extension data references datat that is in discovery service, but is not part of the datacontract. 
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return m_ExtensionData;
            }
            set
            {
                m_ExtensionData = value;
            }
        }
    }
}
