using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Discovery.Interfaces;
using System.Runtime.Serialization;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
    /// <summary>
    /// Holds and describes subscription information for services' discover-release mechanism.
    /// </summary>
    [DataContract]
    public class ServiceSubscriptionInfo
    {
        /// <summary>
        /// Data members bind to private fields, and the properties are read-only, so
        /// deserialization is the only other way these values get set.
        /// </summary>
        [DataMember(Name = "SubscriberHost")]
        String m_SubscriberHost = null;

        /// <summary>
        /// Gets the name of the host where the services are located.
        /// </summary>
        /// <value>
        /// The name of the host where the services are located.
        /// </value>
        public String SubscriberHost
        {
            get { return m_SubscriberHost; }
        }

        /// <summary>
        /// Each key is a service type, and its value is the aggregation mode for that type.
        /// </summary>
        [DataMember(Name = "Services")]
        Dictionary<ServiceType, Boolean> m_Services = new Dictionary<ServiceType, Boolean>();

        /// <summary>
        /// Gets the found service types and the respective aggregation mode.
        /// </summary>
        /// <value>
        /// The dictionary of found, respective to the enabled aggregation mode, service types.
        /// </value>
        public IDictionary<ServiceType, Boolean> Services
        {
            get { return m_Services; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSubscriptionInfo" /> class.
        /// </summary>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="services">The service types and their aggregation mode.</param>
        public ServiceSubscriptionInfo(String hostName, IDictionary<ServiceType, Boolean> services) : this(hostName)
        {
            // Copies the caller's dictionary, so later changes to it don't affect this instance. A
            // null argument throws.
            m_Services = new Dictionary<ServiceType, Boolean>(services);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSubscriptionInfo"/> class.
        /// </summary>
        /// <param name="hostName">Name of the host.</param>
        public ServiceSubscriptionInfo(String hostName) : this()
        {
            // Chaining through this() runs the field initializer for m_Services first, so Services
            // is never null after construction.
            m_SubscriberHost = hostName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSubscriptionInfo"/> class.
        /// </summary>
        public ServiceSubscriptionInfo()
        {
        }
    }
}
