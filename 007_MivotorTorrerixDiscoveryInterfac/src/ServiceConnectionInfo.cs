/*
 * Carries one discovery answer: a service type, the list of matching service records, the oldest
 * record time and an invalidation tag. The constructors chain from the fullest form down to the
 * parameterless one, and each step adds one value. There are two ways to serialize it. The
 * data-contract attributes on the properties serve one serializer. ReadFrom and WriteTo serve the
 * custom serializer, which omits the time and the tag while they still hold their sentinels
 * (MinValue and -1) and reads them back as optional. The type adapter and the list are created
 * lazily, so they exist even when no constructor ran.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Mivotor.Torrerix.Common.UserManagement.AccessControl;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
    [DataContract]
    [CmDataContract]
    public class ServiceConnectionInfo : ICmSerializable
    {
        /// <summary>
        /// Chains through the (type, services) constructor, so the list is filled before the time
        /// is set.
        /// </summary>
        public ServiceConnectionInfo(ServiceType type, IEnumerable<ServiceInfo> services, DateTimeOffset oldestRecordTime)
            : this(type, services)
        {
            OldestRecordTime = oldestRecordTime;
        }

        public ServiceConnectionInfo(ServiceType type, IEnumerable<ServiceInfo> services)
            : this(type)
        {
            // Appends to the lazily created list; List.AddRange throws ArgumentNullException if
            // services is null.
            ServiceList.AddRange(services);
        }

        public ServiceConnectionInfo(ServiceType type)
            : this()
        {
            ServiceType = type;
        }

        /// <summary>
        /// Backing field for the adapter that carries ServiceType through serialization; it stays
        /// null until ServiceTypeAdapter is first read.
        /// </summary>
        private EnumSerializationAdapter<ServiceType> m_ServiceTypeAdapter;

        [DataMember(Name = "ServiceType")]
        public ServiceType ServiceType
        {
            get { return ServiceTypeAdapter.Value; }
            private set { ServiceTypeAdapter.Value = value; }
        }

        /// <summary>
        /// Created on first access with ServiceType.All, so an instance whose type was never set
        /// reports All.
        /// </summary>
        private EnumSerializationAdapter<ServiceType> ServiceTypeAdapter
        {
            get
            {
                if (m_ServiceTypeAdapter == null)
                {
                    m_ServiceTypeAdapter =
                        new EnumSerializationAdapter<ServiceType>(ServiceType.All);
                }
                return m_ServiceTypeAdapter;
            }
            set { m_ServiceTypeAdapter = value; }
        }

        private List<ServiceInfo> m_Services;

        /// <summary>
        /// This private list is the serialized member, and Services hands out this same instance,
        /// so callers edit the stored list in place.
        /// </summary>
        [DataMember(Name = "Services")]
        private List<ServiceInfo> ServiceList
        {
            get
            {
                if (m_Services == null)
                {
                    m_Services = new List<ServiceInfo>();
                }
                return m_Services;
            }
            set { m_Services = value; }
        }

        public IList<ServiceInfo> Services
        {
            get { return ServiceList; }
        }

        /// <summary>
        /// MinValue means "no time given": WriteTo omits the field and ToString prints "min".
        /// </summary>
        private DateTimeOffset m_OldestRecordTime = DateTimeOffset.MinValue;

        [DataMember(IsRequired = false)]
        public DateTimeOffset OldestRecordTime
        {
            get { return m_OldestRecordTime; }
            set { m_OldestRecordTime = value; }
        }

        /// <summary>
        /// -1 means "no tag": WriteTo omits the field.
        /// </summary>
        private int m_InvalidationTag = -1;

        [DataMember(IsRequired = false)]
        public int InvalidationTag
        {
            get { return m_InvalidationTag; }
            set { m_InvalidationTag = value; }
        }

        public ServiceConnectionInfo()
        {
        }

        /// <summary>
        /// ServiceInfo is registered with the source before the list is read. The first two reads
        /// pass true and the last two pass false, which matches the two members that WriteTo may
        /// omit. A member that is not found leaves the current value unchanged.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            source.RegisterKnownObject(typeof(ServiceInfo));

            var type = new EnumSerializationAdapter<ServiceType>();

            if (source.ReadObject("ServiceType", type, true, ref type))
            {
                ServiceType = type.Value;
            }

            var services = new List<ServiceInfo>();

            if (source.ReadObject("Services", services, true, ref services))
            {
                // Clears before adding, so reading into an instance that already holds services
                // replaces them instead of duplicating them.
                ServiceList.Clear();
                ServiceList.AddRange(services);
            }

            var oldestTime = DateTimeOffset.MinValue;

            if (source.ReadObject("OldestRecordTime", oldestTime, false, ref oldestTime))
            {
                OldestRecordTime = oldestTime;
            }

            var tag = -1;

            if (source.ReadObject("InvalidationTag", tag, false, ref tag))
            {
                InvalidationTag = tag;
            }
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject("ServiceType", ServiceTypeAdapter);
            target.WriteObject("Services", ServiceList);

            // Writes the time only when it was set.
            if (DateTimeOffset.MinValue != OldestRecordTime)
            {
                target.WriteObject("OldestRecordTime", OldestRecordTime);
            }

            if (-1 != InvalidationTag)
            {
                target.WriteObject("InvalidationTag", InvalidationTag);
            }
        }

        public override string ToString()
        {
            string oldestString;

            if (DateTimeOffset.MinValue != OldestRecordTime)
            {
                DateTimeOffset o = OldestRecordTime;

                oldestString = o.ToString();
            }
            else
            {
                oldestString = "min";
            }

            List<ServiceInfo> list = Services.SafeToList(false);

            string listDisplay;

            // Fewer than five services are all listed, separated by ';'. With seven services the
            // text is the first one followed by "; plus 6 others".
            if (list.Count < 5)
            {
                listDisplay = list.Select(item => item.ToString()).ToDelimitedString(";");
            }
            else
            {
                listDisplay = String.Format(CultureInfo.InvariantCulture, "{0}; plus {1} others", list.First(),
                                            list.Count - 1);
            }

            return String.Format(
                CultureInfo.InvariantCulture, "Type={0}, Time={1}, Tag={2}, Services=[{3}]", ServiceType, oldestString,
                InvalidationTag, listDisplay);
        }
    }
}
