/*
 * Names raised in PropertyChanged events by ServiceInfo setters. They are separate from the XML
 * element names: for example, the LastUpdated setter raises "LastUpdate", while its element is
 * named "LastUpdated".
 */
using System;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
	public static class ServiceInfoPropertyNames
	{
		public static readonly String Description = "Description";
		public static readonly String Registered = "Registered";
		public static readonly String Acl = "Acl";
		public static readonly String Version = "Version";
		public static readonly String Schema = "Schema";
		public static readonly String OrgUnit = "OrgUnit";
		public static readonly String CompressionEnabled = "CompressionEnabled";
		public static readonly String BindingVersions = "BindingVersions";
		public static readonly String CertificateVersions = "CertificateVersions";
		public static readonly String LastUpdate = "LastUpdate";
		public static readonly String User = "User";
		public static readonly String Locked = "Locked";
		public static readonly String SessionId = "SessionId";
		/// <summary>
		/// The value differs from the field name, so subscribers must match on
		/// "RemoveProblemSubscribers".
		/// </summary>
		public static readonly String RemoveProblemSubscriberTag = "RemoveProblemSubscribers";
		public static readonly String ProcessId = "ProcessId";
		public static readonly String ProcessStartTime = "ProcessStartTime";
		public static readonly String IsHostCanonical = "IsHostCanonical";
	}
}
