using System;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
    /// <summary>
    /// Identifies an assembly as containing resources that should only be visible to services
    /// of the specified types.
    /// If an assembly does not have this attribute, all services are considered to be visible for the assembly.
    /// </summary>
    /// <remarks>
    /// This attribute identifies an assembly only as containing resources for a specific service, not as the implementation itself.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public sealed class DiscoveryResourceVisibilityAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryResourceVisibilityAttribute"/> class. The instance won't be visible to any service.
        /// </summary>
        public DiscoveryResourceVisibilityAttribute()
        {
            // An empty array means the resource is visible to no service. This differs from
            // leaving the attribute off, which makes it visible to all services.
            ServiceTypes = new ServiceType[0];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryResourceVisibilityAttribute"/> class for a set of services.
        /// </summary>
        /// <param name="serviceTypes">The service types.</param>
        public DiscoveryResourceVisibilityAttribute(params ServiceType[] serviceTypes)
        {
            // The array is stored as given, not copied. Calling with no arguments binds to the
            // parameterless constructor, not to this one.
            ServiceTypes = serviceTypes;
        }

        /// <summary>
        /// Gets a value indicating the services for which a resource is visible.
        /// </summary>
        /// <value>
        /// A set of <see cref="ServiceType"/> identifiers.
        /// </value>
        public ServiceType[] ServiceTypes { get; private set; }
    }
}
