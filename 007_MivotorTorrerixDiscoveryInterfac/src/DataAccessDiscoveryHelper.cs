using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Torrerix.Discovery.Interfaces.Properties;
using Mivotor.Torrerix.Common.DataVaultUnavailability;
using Mivotor.Common.Serialization;
using System.Collections;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
    /// <summary>
    /// Helper class to read and write data access discovery info. 
    /// </summary>
    public static class DataAccessDiscoveryHelper
    {
        /// <summary>
        /// Serializer root name for the eWorkflow list, distinct from the discovery tag that
        /// carries the serialized string.
        /// </summary>
        private const String ProcedureInfoTag = "InfoList";
        /// <summary>
        /// Serializer root name for the raw file info, distinct from RawFileTag, the element in the
        /// discovery document.
        /// </summary>
        private const String RawFileInfoTag = "RawFileInfoList";

        /// <summary>
        /// XML tag of the element containing the data access service id.
        /// </summary>
        public const String GuidTag = "Guid";
        /// <summary>
        /// XML tag of the element containing the information of the procedure on the data access discovery info document. 
        /// </summary>
        public const String ProcedureTag = "eWorkflows";
        /// <summary>
        /// XML tag of the element containing the data access service's provider factory. 
        /// </summary>
        public const String AdoProviderTag = "AdoProvider";
        /// <summary>
        /// XML tag of the element containing the data access service's connection string. 
        /// </summary>
        public const String ConnectionStringTag = "ConnectionString";
        /// <summary>
        /// XML tag of the element denoting if the connection string in the data access discovery info document is encrypted or not. 
        /// </summary>
        public const String EncryptedTag = "Encrypted";
        /// <summary>
        /// XML tag of the element containing the data access service's schema name.
        /// </summary>
        public const String SchemaNameTag = "SchemaName";
        /// <summary>
        /// XML tag of the element containing the file server's list of the data access service. 
        /// </summary>
        public const String FileServersTag = "FileServers";
        /// <summary>
        /// XML tag of the element denoting if the data access service is the controller's data vault storage or not.
        /// </summary>
        public const String ControllerVaultTag = "IsControllerVault";
        /// <summary>
        /// XML tag of the element containing raw file discovery info. 
        /// </summary>
        public const String RawFileTag = "RawFileServer";
        /// <summary>
        /// XML tag of the element containing the information of the unavailability schedule.
        /// </summary>
        public const String UnavailabilityTag = "Unavailability";
        /// <summary>
        /// XML tag of the element denoting if load balancing is enabled or not.
        /// </summary>
        public const String LoadBalancingTag = "LoadBalancingEnabled";
        /// <summary>
        /// XML tag of the element containing the data access service's version.
        /// </summary>
        public const String VersionTag = "Version";
        /// <summary>
        /// XML tag of the element containing the version of the used data layer. 
        /// </summary>
        public const String DataLayerVersionTag = "DataLayerVersion";
        /// <summary>
        /// XML tag of the element containing the number of vaults handled by the discovered data access. 
        /// </summary>
        public const String VaultCountTag = "VaultCount";
        /// <summary>
        /// XML tag of the element denoting if the data versioning feature is enabled.
        /// </summary>
        public const String VersioningEnabledTag = "VersioningEnabled";
        /// <summary>
        /// XML tag of the element denoting if the privileged actions are enabled. 
        /// </summary>
        public const String PrivilegedActionsEnabledTag = "CommentRequired";

        /// <summary>
        /// Extracts the service id from the discovery info.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The service id.</returns>
        public static Guid Id(this ServiceInfo serviceInfo)
        {
            // No null check here, unlike most readers in this class, so a null serviceInfo fails
            // on the member access instead of with ArgumentNullException.
            XElement element = serviceInfo.ServiceData;

            var idElement = element.Element(GuidTag);

            // The id is mandatory, so a missing element is an error rather than a default value.
            if (idElement == null)
                throw new XmlException(Resources.NoIdInDiscoveryInfo);

            String idString = idElement.Value;

            try
            {
                // Any parse failure is rewrapped as XmlException with the original as inner
                // exception, so callers only need to handle XmlException for a bad document.
                return new Guid(idString);
            }
            catch (Exception ex)
            {
                throw new XmlException(Resources.NoValidIdInDiscoveryInfo, ex);
            }
        }

        /// <summary>
        /// Extracts the end point version from the discovery info. If the version is not found,
        /// the method returns version 1.0.0.0.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The service end point version.</returns>
        public static Version Version(this ServiceInfo serviceInfo)
        {
            XElement element = serviceInfo.ServiceData;

            var versionElement = element.Element(VersionTag);

            if (versionElement == null)
                return new Version(1, 0, 0, 0);

            String versionString = versionElement.Value;

            try
            {
                return new Version(versionString);
            }
            catch (Exception ex)
            {
                throw new XmlException(Resources.NoValidVersionInDiscoveryInfo, ex);
            }
        }

        /// <summary>
        /// Extracts the schema(data layer) version from the discovery info. If the version is not found,
        /// the method returns version 1.0.0.0.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The service schema version.</returns>
        public static Version DataLayerVersion(this ServiceInfo serviceInfo)
        {
            XElement element = serviceInfo.ServiceData;

            var versionElement = element.Element(DataLayerVersionTag);

            if (versionElement == null)
                return new Version(1, 0, 0, 0);

            String versionString = versionElement.Value;

            try
            {
                return new Version(versionString);
            }
            catch (Exception ex)
            {
                throw new XmlException(Resources.NoValidVersionInDiscoveryInfo, ex);
            }
        }

        /// <summary>
        /// Extracts the ADO.NET provider factory from the discovery info.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The service's provider factory name, or null if not present.</returns>
        public static String AdoProvider(this ServiceInfo serviceInfo)
        {
            if (serviceInfo == null)
                throw new ArgumentNullException(nameof(serviceInfo));

            XElement element = serviceInfo.ServiceData.Element(AdoProviderTag);

            if (element == null)
                return null;

            return element.Value;
        }

        /// <summary>
        /// Extracts the ADO.NET connection string from the discovery info.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The service's connection string, or null if not present.</returns>
        public static String ConnectionString(this ServiceInfo serviceInfo)
        {
            if (serviceInfo == null)
                throw new ArgumentNullException(nameof(serviceInfo));

            XElement element = serviceInfo.ServiceData.Element(ConnectionStringTag);

            if (element == null)
                return null;

            return element.Value;
        }

        /// <summary>
        /// Returns a bool value from the discovery info document denoting if the connection string is encrypted or not.
        /// If the document does not have the element defined, the return value is null.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>true, if encrypted, false otherwise. Additionally, null is there was no element found in the discovery info.</returns>
        public static Boolean? IsConnectionStringEncrypted(this ServiceInfo serviceInfo)
        {
            if (serviceInfo == null)
                throw new ArgumentNullException(nameof(serviceInfo));

            XElement element = serviceInfo.ServiceData.Element(EncryptedTag);

            if (element == null)
                return null;

            // A value that is not "true" or "false" (case-insensitive) reads as false, not null.
            // Null is reserved for the element being absent.
            return StringToBoolean(element.Value);
        }

        /// <summary>
        /// Extracts the ADO.NET schema name from the discovery info.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The database schema name.</returns>
        public static String SchemaName(this ServiceInfo serviceInfo)
        {
            if (serviceInfo == null)
                throw new ArgumentNullException(nameof(serviceInfo));

            XElement element = serviceInfo.ServiceData.Element(SchemaNameTag);

            if (element == null)
                return null;

            return element.Value;
        }

        /// <summary>
        /// Checks whether the service is the controller data store. This allows  to discover
        /// the controller vault before database schema updates are performed.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>true if it is a controller data store, <c>false</c> otherwise.</returns>
        public static Boolean IsControllerVault(this ServiceInfo serviceInfo)
        {
            if (serviceInfo == null)
                throw new ArgumentNullException(nameof(serviceInfo));

            XElement element = serviceInfo.ServiceData.Element(ControllerVaultTag);

            if (element == null)
                return false;

            // Absent and unparsable values both yield false.
            return StringToBoolean(element.Value);
        }

        /// <summary>
        /// Checks whether load balancing is enabled for this service. 
        /// When load balancing is enabled service load is considered
        /// when chosing a service.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>true if enabled <c>false</c> otherwise.</returns>
        public static Boolean LoadBalancingEnabled(this ServiceInfo serviceInfo)
        {
            if (serviceInfo == null)
                throw new ArgumentNullException(nameof(serviceInfo));

            XElement element = serviceInfo.ServiceData;

            var loadBalancingElement = element.Element(LoadBalancingTag);

            if (loadBalancingElement == null)
                return false;

            return StringToBoolean(loadBalancingElement.Value);
        }

        /// <summary>
        /// Gets collection of the eWorkflow information.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The collection of the eWorkflow information, each consisting of the eWorkflow uri and the sequence uri list indicating the instruments of the eWorkflow.</returns>
        public static IEnumerable<DiscoveryProcedureInfo> ProcedureInfoCollection(this ServiceInfo serviceInfo)
        {
            if (serviceInfo == null)
                throw new ArgumentNullException(nameof(serviceInfo));

            XElement element = serviceInfo.ServiceData.Element(ProcedureTag);

            // The element holds serialized XML as text, so its Value is parsed again as a separate
            // document. An absent element gives an empty list, never null.
            if (element != null)
                return StringToProcedureInfoCollection(element.Value);

            return new List<DiscoveryProcedureInfo>();
        }

        /// <summary>
        /// Converts an arbitrary eWorkflow collection to an XML string.
        /// </summary>
        /// <param name="infoCollection">The eWorkflow collection.</param>
        /// <returns>A string representing the eWorkflow collection.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="infoCollection"/> is <c>null</c>.</exception>
        public static string ProcedureInfoCollectionToString(IEnumerable<DiscoveryProcedureInfo> infoCollection)
        {
            if (infoCollection == null)
                throw new ArgumentNullException("infoCollection");

            CmDataWriter writer = new CmDataWriter();

            // The input is copied into a concrete List so the writer serializes a known collection
            // type, matching the List type read back in StringToProcedureInfoCollection.
            List<DiscoveryProcedureInfo> toSerialize = infoCollection.ToList();

            writer.Target.WriteObject(ProcedureInfoTag, toSerialize);

            return writer.XmlDocument.OuterXml;
        }

        /// <summary>
        /// Converts the boolean value into a string.
        /// </summary>
        /// <param name="value">The boolean value.</param>
        /// <returns>A string representing the boolean value.</returns>
        public static string BooleanToString(bool value)
        {
            // This produces "True" or "False", which Boolean.TryParse in StringToBoolean accepts,
            // so values written here read back correctly.
            return value.ToString();
        }

        /// <summary>
        /// Gets the raw file information from the discovery info document.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The dir BasePath:name=value, Server:name=value and Share:name=value location information.</returns>
        public static DiscoveryRawFileInfo RawFileInfo(this ServiceInfo serviceInfo)
        {
            // No null check on serviceInfo. An absent element returns null, as does a document
            // whose root is marked null.
            XElement element = serviceInfo.ServiceData.Element(RawFileTag);

            if (element != null)
                return StringToRawFileInfo(element.Value);

            return null;
        }

        /// <summary>
        /// Returns the raw file information.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <returns>The dir BasePath:name=value, Server:name=value and Share:name=value location information.</returns>
        public static String RawFileInfoToString(DiscoveryRawFileInfo info)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            CmDataWriter writer = new CmDataWriter();

            writer.Target.WriteObject(RawFileInfoTag, info);

            return writer.XmlDocument.OuterXml;
        }

        /// <summary>
        /// Returns the unavailability schedule.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>The unavailability schedule if the file server is or becomes unavailable.</returns>
        public static UnavailabilitySchedule GetUnavailabilityInfo(this ServiceInfo serviceInfo)
        {
            var element = serviceInfo.ServiceData.Element(UnavailabilityTag);

            // Both an absent element and an empty one mean no schedule. An empty string is checked
            // first because LoadXml would throw on it.
            if (element != null && !String.IsNullOrEmpty(element.Value))
                return StringToUnavailabilitySchedule(element.Value);

            return null; //null indicates that the root data vault is available at all times
        }

        /// <summary>
        /// Converts a vault unavailability schedule to a string.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        /// <returns>A string representing the unavailability schedule.</returns>
        public static string UnavailabilityScheduleToString(UnavailabilitySchedule schedule)
        {
            CmDataWriter writer = new CmDataWriter();
            // The same define must be added on the reading side in StringToUnavailabilitySchedule,
            // or the time zone part of the schedule won't round-trip.
            writer.Target.Conditions.AddDefine("SerializeTimeZoneInfo", "SerializeTimeZoneInfo");
            writer.Target.WriteObject(UnavailabilityTag, schedule);

            return writer.XmlDocument.OuterXml;
        }

        /// <summary>
        /// Tests whether the data versioning feature is enabled or not.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>True if data versioning is enabled, false otherwise.</returns>
        public static Boolean IsVersioningEnabled(this ServiceInfo serviceInfo)
        {
            if (serviceInfo == null)
                throw new ArgumentNullException(nameof(serviceInfo));

            XElement element = serviceInfo.ServiceData.Element(VersioningEnabledTag);

            if (element == null)
                return false;

            return StringToBoolean(element.Value);
        }

        /// <summary>
        /// Tests whether the privileged actions (changing audit trail, etc.)
        /// are enabled or not.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        /// <returns>True if privileged actions are possible, false otherwise.</returns>
        public static Boolean PrivilegedActionsEnabled(this ServiceInfo serviceInfo)
        {
            if (serviceInfo == null)
                throw new ArgumentNullException(nameof(serviceInfo));

            XElement element = serviceInfo.ServiceData.Element(PrivilegedActionsEnabledTag);

            if (element == null)
                return false;

            return StringToBoolean(element.Value);
        }

        private static IEnumerable<DiscoveryProcedureInfo> StringToProcedureInfoCollection(string serializedInfo)
        {
            if (serializedInfo == null)
                throw new ArgumentNullException("serializedInfo");

            XmlDocument document = new XmlDocument();

            document.LoadXml(serializedInfo);

            CmDataReader reader = new CmDataReader(document,
                new Type[] { typeof(DiscoveryProcedureInfo) });

            List<DiscoveryProcedureInfo> deserializedInfoList = new List<DiscoveryProcedureInfo>();
            // A root marked null gives an empty list, keeping the never-null contract of
            // ProcedureInfoCollection.
            if (reader.Source.IsNull(ProcedureInfoTag)) return deserializedInfoList;
            // The prepared list is passed as the instance to fill.
            return reader.Source.ReadObject<List<DiscoveryProcedureInfo>>(
                ProcedureInfoTag, deserializedInfoList, false);
        }

        private static DiscoveryRawFileInfo StringToRawFileInfo(string serializedInfo)
        {
            if (serializedInfo == null)
                throw new ArgumentNullException("serializedInfo");

            XmlDocument document = new XmlDocument();

            document.LoadXml(serializedInfo);

            CmDataReader reader = new CmDataReader(document,
                new Type[] { typeof(DiscoveryRawFileInfo) });

            DiscoveryRawFileInfo deserializedInfo = new DiscoveryRawFileInfo();
            // Unlike the procedure list, a null root maps to null, so callers of RawFileInfo must
            // handle null.
            if (reader.Source.IsNull(RawFileInfoTag)) return null;

            return reader.Source.ReadObject<DiscoveryRawFileInfo>(
                RawFileInfoTag, deserializedInfo);
        }

        private static Boolean StringToBoolean(String str)
        {
            if (str == null)
                throw new ArgumentNullException("str");

            Boolean result;
            // Lenient parsing: anything but "true" or "false" becomes false instead of throwing.
            if (Boolean.TryParse(str, out result))
                return result;
            else return false;
        }

        private static UnavailabilitySchedule StringToUnavailabilitySchedule(string serializedInfo)
        {
            if (serializedInfo == null)
                throw new ArgumentNullException("serializedInfo");

            XmlDocument document = new XmlDocument();

            document.LoadXml(serializedInfo);

            CmDataReader reader = new CmDataReader(document, new[] { typeof(UnavailabilitySchedule) });
            // Must match the define set in UnavailabilityScheduleToString, or the time zone data
            // written there is not read.
            reader.Source.Conditions.AddDefine("SerializeTimeZoneInfo", "SerializeTimeZoneInfo");

            // A present but null-marked schedule gives an empty schedule. This differs from
            // GetUnavailabilityInfo, which returns null when the element is absent or empty.
            if (reader.Source.IsNull(UnavailabilityTag))
                return UnavailabilitySchedule.CreateEmptySchedule(); //vault is available at all times, e.g. "Normal" vaults

            UnavailabilitySchedule deserializedInfo =
                reader.Source.ReadKnownObject<UnavailabilitySchedule>(UnavailabilityTag);

            return deserializedInfo;
        }
    }
}
