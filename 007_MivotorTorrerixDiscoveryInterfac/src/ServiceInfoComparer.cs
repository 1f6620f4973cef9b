/*
 * Two equality comparers for service records. ServiceInfoComparer treats two services as equal
 * when both addresses parse and UriHelper reports matching paths. Their hosts must then match
 * exactly, ignoring case, if either service is host-canonical; otherwise UriHelper.IsHostMatch
 * decides. Two nulls are equal. ServiceInfoDataComparer adds an ordinal comparison of the
 * ServiceData XML text. Both comparers take hash codes from the instance's own GetHashCode.
 */
using System;
using System.Collections.Generic;

using Mivotor.Common.Utilities;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
	public class ServiceInfoComparer : IEqualityComparer<ServiceInfo>
	{
		public static Boolean EquivalentUri(ServiceInfo service, ServiceInfo anotherService)
		{
			Uri serviceUri;
			Uri anotherServiceUri;

			if ((service != null) && (anotherService != null) &&
				Uri.TryCreate(service.Address, UriKind.RelativeOrAbsolute, out serviceUri) &&
				Uri.TryCreate(anotherService.Address, UriKind.RelativeOrAbsolute, out anotherServiceUri))
			{
				if (UriHelper.IsPathMatch(serviceUri, anotherServiceUri))
				{
					if (service.IsHostCanonical || anotherService.IsHostCanonical)
					{
						return String.Equals(serviceUri.Host, anotherServiceUri.Host, StringComparison.OrdinalIgnoreCase);
					}

					return UriHelper.IsHostMatch(serviceUri, anotherServiceUri);
				}

				return false;
			}

			// Reached when either service is null or an address does not parse; the result is true
			// only when both are null.
			return ((service == null) && (null == anotherService));
		}

		public Boolean Equals(ServiceInfo service, ServiceInfo anotherService)
		{
			return EquivalentUri(service, anotherService);
		}

		public Int32 GetHashCode(ServiceInfo obj)
		{
			return obj.GetHashCode();
		}
	}

	public class ServiceInfoDataComparer : IEqualityComparer<ServiceInfo>
	{
		public Boolean Equals(ServiceInfo service, ServiceInfo anotherService)
		{
			// EquivalentUri returns true with a null service only when both are null, so the XML
			// comparison runs only when both services are non-null.
			return
				ServiceInfoComparer.EquivalentUri(service, anotherService) &&
				((service == null) ||
				 (0 == String.Compare(service.ServiceData.ToString(), anotherService.ServiceData.ToString(), StringComparison.Ordinal)));
		}

		public Int32 GetHashCode(ServiceInfo obj)
		{
			return obj.GetHashCode();
		}
	}
}
