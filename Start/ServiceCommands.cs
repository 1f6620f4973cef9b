/*
 * The service command builds discovery descriptions of a data vault and an instrument controller
 * for a given host and prints them. It also lists the endpoint addresses the addressing helpers
 * allow for that host. Both descriptions are round-tripped through XML: the vault through the
 * CmData writer and reader, the controller through DataContractSerializer. Finally it saves a
 * one-panel set to the host's domain item storage manager, trying the allowed endpoints, and
 * reports a SecurityException as a refusal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Common.Serialization;
using Mivotor.Torrerix.Common.DataVaultUnavailability;
using Mivotor.Torrerix.Common.UserManagement.AccessControl;
using Mivotor.Torrerix.Discovery.Interfaces;
using Mivotor.Torrerix.Discovery.Interfaces.Storage;

namespace Start
{
    internal static partial class Program
    {
        [Command("service", "<host>  describes a data vault and an instrument controller on <host>, prints the endpoint URIs, the CmData and DataContract XML read back, then stores a panel set on <host>'s discovery server the way part 007 connects, which stops at the licence refusal (part 007)")]
        internal static int Service(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: service <host>");
                return 2;
            }
            string host = args[0];
            // Both service URIs use the single port from Addressing.Port.
            int port = Addressing.Port;

            ServiceInfo vault = CreateDataVaultInfo(host, port);
            ServiceInfo controller = CreateControllerInfo(host, port);
            Console.WriteLine("== services");
            // Each description is printed with its host, version, ACL in text form and
            // last-updated time. The controller is built without any ACL arguments.
            foreach (var service in new[] { vault, controller })
                Console.WriteLine("{0}\n  host={1} version={2} acl={3} lastUpdated={4}", service, service.Host, service.Version,
                    AccessControlHelper.AclToString(service.Acl), service.LastUpdated);

            Console.WriteLine("== endpoint URIs for " + host);
            PrintEndpoints(host);

            Console.WriteLine("== CmData XML");
            var writer = new CmDataWriter();
            // The vault is written under the key Service and read back under the same key, with
            // ServiceInfo listed as a known type for the reader. XDocument.Parse re-reads the XML
            // only so that it prints indented.
            writer.Target.WriteObject("Service", vault);
            Console.WriteLine(XDocument.Parse(writer.XmlDocument.OuterXml));
            var reader = new CmDataReader(writer.XmlDocument, new[] { typeof(ServiceInfo) });
            PrintDataVault(reader.Source.ReadKnownObject<ServiceInfo>("Service"));

            Console.WriteLine("== DataContract XML");
            // The controller travels wrapped in a ServiceConnectionInfo of type InstrumentServer.
            // The running sequences are then read from the first service of the copy read back,
            // which shows whether its service data survived serialization.
            string dataContract = ToDataContractXml(new ServiceConnectionInfo(ServiceType.InstrumentServer, new[] { controller }));
            Console.WriteLine(XDocument.Parse(dataContract));
            var controllerBack = FromDataContractXml<ServiceConnectionInfo>(dataContract);
            Console.WriteLine("read back: " + controllerBack);
            Console.WriteLine("running sequences: " + String.Join(", ", controllerBack.Services[0].RunningSequenceCollection()));

            Console.WriteLine("== remote panel set store on " + host);
            // The exit code is whatever RemoteStorage returns.
            return RemoteStorage(host);
        }

        /// <summary>
        /// Fills ServiceData with one child per DataAccessDiscoveryHelper tag. Booleans go through
        /// BooleanToString, but the versioning flag is written as the literal True. The procedure
        /// list and the unavailability schedule are stored as strings made by the helper's
        /// converters, and PrintDataVault reads them back through the ServiceInfo accessors.
        /// </summary>
        internal static ServiceInfo CreateDataVaultInfo(string host, int port)
        {
            var vault = new ServiceInfo("Vault1", "net.tcp://" + host + ":" + port + "/DataVault", true, "data vault",
                new IAccessControlEntry[] { new AccessControlEntry("Administrators", "Full") }, "Lab");
            // SetElementValue adds the child when it is missing and replaces its value when
            // present, so each tag appears at most once.
            XElement data = vault.ServiceData;
            data.SetElementValue(DataAccessDiscoveryHelper.GuidTag, new Guid("6f1d2a3b-0c4d-4e5f-8a9b-0c1d2e3f4a5b"));
            data.SetElementValue(DataAccessDiscoveryHelper.AdoProviderTag, "System.Data.SqlClient");
            data.SetElementValue(DataAccessDiscoveryHelper.ConnectionStringTag, "Data Source=" + host + ";Initial Catalog=Vault1");
            data.SetElementValue(DataAccessDiscoveryHelper.EncryptedTag, DataAccessDiscoveryHelper.BooleanToString(false));
            data.SetElementValue(DataAccessDiscoveryHelper.SchemaNameTag, "dbo");
            data.SetElementValue(DataAccessDiscoveryHelper.ControllerVaultTag, DataAccessDiscoveryHelper.BooleanToString(true));
            data.SetElementValue(DataAccessDiscoveryHelper.LoadBalancingTag, DataAccessDiscoveryHelper.BooleanToString(true));
            data.SetElementValue(DataAccessDiscoveryHelper.DataLayerVersionTag, Brimerel.Chromeleon.ProductInfo.DataLayerVersion);
            data.SetElementValue(DataAccessDiscoveryHelper.VersioningEnabledTag, "True");
            // This is one procedure with one tag and one instrument URI. Tags uses a collection
            // initializer, which calls Add on the existing collection, so a new
            // DiscoveryProcedureInfo must already have one.
            var procedure = new DiscoveryProcedureInfo { ProcedureUri = new Uri("cm-workflow://" + host + "/Vault1/Assay1"), State = "Running", Tags = { "night" } };
            procedure.InstrumentUris.Add(new Uri("cm-instrument://" + host + "/HPLC1"));
            data.SetElementValue(DataAccessDiscoveryHelper.ProcedureTag, DataAccessDiscoveryHelper.ProcedureInfoCollectionToString(new[] { procedure }));
            vault.Schema = "7.2.5";
            // The schedule starts empty and gets a single twelve-hour period before it is stored
            // as text.
            var schedule = UnavailabilitySchedule.CreateEmptySchedule();
            schedule.Periods.Add(new UnavailabilityPeriod { Start = new DateTimeOffset(2026, 12, 24, 18, 0, 0, TimeSpan.Zero), Duration = TimeSpan.FromHours(12) });
            data.SetElementValue(DataAccessDiscoveryHelper.UnavailabilityTag, DataAccessDiscoveryHelper.UnavailabilityScheduleToString(schedule));
            return vault;
        }

        internal static ServiceInfo CreateControllerInfo(string host, int port)
        {
            var controller = new ServiceInfo("Controller1", "net.tcp://" + host + ":" + port + "/InstrumentController", true, "instrument controller");
            // Uri.EscapeDataString escapes the whole URI, so ':', '/' and the space in "Run 1" all
            // become percent escapes, the space as %20.
            controller.ServiceData.SetElementValue(InstrumentAccessDiscoveryHelper.SequenceUriTag,
                Uri.EscapeDataString("cm-sequence://" + host + "/Vault1/Sequences/Run 1"));
            controller.ServiceData.SetElementValue(InstrumentAccessDiscoveryHelper.InstrumentCountTag, 1);
            return controller;
        }

        /// <summary>
        /// Each kind maps to the Addressing method that yields its allowed connection settings for
        /// a host. Every setting prints its certificate versions, its URI and the element count of
        /// its binding. The cast requires each binding to be a CustomBinding.
        /// </summary>
        private static void PrintEndpoints(string host)
        {
            var kinds = new Dictionary<string, Func<string, Addressing.CertificateVersions, IEnumerable<Addressing.ConnectionSettings>>>
            {
                { "ConfirmingPublisher", Addressing.AllowedConfirmingPublisherSettings },
                { "SubscriptionManager", Addressing.AllowedSubscriptionManagerSettings },
                { "SubscriptionManager2", Addressing.AllowedSubscriptionManager2Settings },
                { "SubscriptionManager3", Addressing.AllowedSubscriptionManager3Settings },
                { "NotificationClient", Addressing.AllowedNotificationClientSettings },
                { "DomainItemStorageManager", Addressing.AllowedDomainItemStorageManagerSettings },
            };
            foreach (var kind in kinds)
            {
                // Every kind is queried with CertificateVersions.All. A kind may yield several
                // settings and prints one line for each.
                foreach (var settings in kind.Value(host, Addressing.CertificateVersions.All))
                {
                    Console.WriteLine("{0,-25} {1,-3} {2} ({3} binding elements)", kind.Key, settings.CertVersions, settings.Uri,
                        ((System.ServiceModel.Channels.CustomBinding)settings.Binding).Elements.Count);
                }
            }
            // The console URI is built with "1" as its second argument and has no binding to
            // count.
            Console.WriteLine("{0,-25}     {1}", "Console", Addressing.ConsoleUri(host, "1"));
        }

        /// <summary>
        /// Prints every field through the ServiceInfo accessors, including privileged actions and
        /// raw file info, which CreateDataVaultInfo never sets. Their output therefore shows what
        /// the accessors give for data that is absent.
        /// </summary>
        private static void PrintDataVault(ServiceInfo vault)
        {
            Console.WriteLine("read back: " + vault);
            Console.WriteLine("  id={0} version={1} dataLayerVersion={2}", vault.Id(), DataAccessDiscoveryHelper.Version(vault), vault.DataLayerVersion());
            Console.WriteLine("  adoProvider={0} connectionString={1} encrypted={2} schemaName={3}", vault.AdoProvider(), vault.ConnectionString(),
                vault.IsConnectionStringEncrypted(), vault.SchemaName());
            Console.WriteLine("  controllerVault={0} loadBalancing={1} versioning={2} privilegedActions={3}", vault.IsControllerVault(),
                vault.LoadBalancingEnabled(), vault.IsVersioningEnabled(), vault.PrivilegedActionsEnabled());
            foreach (var procedure in vault.ProcedureInfoCollection())
                Console.WriteLine("  eWorkflow {0} state={1} tags={2} instruments={3}", procedure.ProcedureUri, procedure.State,
                    String.Join(",", procedure.Tags), String.Join(",", procedure.InstrumentUris));
            Console.WriteLine("  rawFile={0} schema={1}", vault.RawFileInfo(), vault.Schema);
            Console.WriteLine("  unavailability={0}", vault.GetUnavailabilityInfo());
        }

        /// <summary>
        /// XmlWriter.Create over a StringBuilder writes a utf-16 declaration. Disposing the writer
        /// at the end of the using block flushes it, which is why the text is read only after the
        /// block.
        /// </summary>
        internal static string ToDataContractXml<T>(T value)
        {
            var text = new StringBuilder();
            using (var xmlWriter = XmlWriter.Create(text))
                new DataContractSerializer(typeof(T)).WriteObject(xmlWriter, value);
            return text.ToString();
        }

        /// <summary>
        /// Reads with a serializer for the same T as ToDataContractXml, so the type argument must
        /// match the one used for writing.
        /// </summary>
        internal static T FromDataContractXml<T>(string xml)
        {
            using (var xmlReader = XmlReader.Create(new StringReader(xml)))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(xmlReader);
        }

        /// <summary>
        /// Saves a set holding one panel, Pump, as user Operator. MultiEndpointRetry is given the
        /// host's allowed storage manager settings, a factory that opens a client channel for each,
        /// and a five-second value. A SecurityException is printed as a refusal. The method returns
        /// 0 whether the save succeeded or was refused, and any other exception propagates.
        /// </summary>
        private static int RemoteStorage(string host)
        {
            var set = new SinglePanelSetData { Name = "RemoteSet" };
            set.Panels.Add(SinglePanelData.PanelAddress("Pump"));
            try
            {
                Addressing.MultiEndpointRetry(Addressing.AllowedDomainItemStorageManagerSettings(host, Addressing.CertificateVersions.All),
                    (settings, open) => (IClientChannel)Addressing.CreateDomainItemStorageManager(settings, open), TimeSpan.FromSeconds(5),
                    proxy => ((IDomainItemStorageManager)proxy).SaveItem("Operator", DomainItemTypes.PanelSet, set.Name, set.ToBytes()));
                Console.WriteLine("remote save: " + set.Name);
            }
            catch (System.Security.SecurityException e)
            {
                Console.WriteLine("remote save: refused: " + e.Message);
            }
            return 0;
        }
    }
}
