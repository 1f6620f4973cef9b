using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Common.Serialization;
using Mivotor.Torrerix.Common.DataVaultUnavailability;
using Mivotor.Torrerix.Common.UserManagement.AccessControl;
using Mivotor.Torrerix.Discovery.Interfaces;
using Mivotor.Torrerix.Discovery.Interfaces.Storage;
using Mivotor.Torrerix.Discovery.Server;

namespace Start
{
    /// <summary>Receives the stand-in discovery server's change notifications for the service command.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal sealed class NotificationPrinter : INotificationClient
    {
        public readonly List<string> Received = new List<string>();
        public readonly AutoResetEvent Arrived = new AutoResetEvent(false);

        public void ProcessServiceChanges(string hostName, ServiceConnectionInfo info)
        {
            lock (Received) Received.Add("from " + hostName + ": " + info);
            Arrived.Set();
        }
    }

    internal static partial class Program
    {
        private const Addressing.CertificateVersions V2 = Addressing.CertificateVersions.V2;
        private const Addressing.DiscoveryBindingVersions B3 = Addressing.DiscoveryBindingVersions.V3;

        [Command("service", "<host> [port]  describes a data vault and an instrument controller on <host>, prints the endpoint URIs, the CmData and DataContract XML read back, then publishes, subscribes, finds by type and stores a panel set through the loopback discovery server stand-in on 127.0.0.1:[port] (default 1325) (part 007)")]
        internal static int Service(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: service <host> [port]");
                return 2;
            }
            string host = args[0];
            int port = args.Length > 1 ? Int32.Parse(args[1], CultureInfo.InvariantCulture) : Addressing.Port;

            ServiceInfo vault = CreateDataVaultInfo(host, port);
            ServiceInfo controller = CreateControllerInfo(host, port);
            Console.WriteLine("== services");
            foreach (var service in new[] { vault, controller })
                Console.WriteLine("{0}\n  host={1} version={2} acl={3} lastUpdated={4}", service, service.Host, service.Version,
                    AccessControlHelper.AclToString(service.Acl), service.LastUpdated);

            Console.WriteLine("== endpoint URIs for " + host);
            PrintEndpoints(host);

            Console.WriteLine("== CmData XML");
            var writer = new CmDataWriter();
            writer.Target.WriteObject("Service", vault);
            Console.WriteLine(XDocument.Parse(writer.XmlDocument.OuterXml));
            var reader = new CmDataReader(writer.XmlDocument, new[] { typeof(ServiceInfo) });
            PrintDataVault(reader.Source.ReadKnownObject<ServiceInfo>("Service"));

            Console.WriteLine("== DataContract XML");
            string dataContract = ToDataContractXml(new ServiceConnectionInfo(ServiceType.InstrumentServer, new[] { controller }));
            Console.WriteLine(XDocument.Parse(dataContract));
            var controllerBack = FromDataContractXml<ServiceConnectionInfo>(dataContract);
            Console.WriteLine("read back: " + controllerBack);
            Console.WriteLine("running sequences: " + String.Join(", ", controllerBack.Services[0].RunningSequenceCollection()));

            Console.WriteLine("== loopback discovery server stand-in on 127.0.0.1:" + port);
            return RunAgainstServer(host, port, vault, controller);
        }

        internal static ServiceInfo CreateDataVaultInfo(string host, int port)
        {
            var vault = new ServiceInfo("Vault1", "net.tcp://" + host + ":" + port + "/DataVault", true, "data vault",
                new IAccessControlEntry[] { new AccessControlEntry("Administrators", "Full") }, "Lab");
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
            var procedure = new DiscoveryProcedureInfo { ProcedureUri = new Uri("cm-workflow://" + host + "/Vault1/Assay1"), State = "Running", Tags = { "night" } };
            procedure.InstrumentUris.Add(new Uri("cm-instrument://" + host + "/HPLC1"));
            data.SetElementValue(DataAccessDiscoveryHelper.ProcedureTag, DataAccessDiscoveryHelper.ProcedureInfoCollectionToString(new[] { procedure }));
            vault.Schema = "7.2.5";
            var schedule = UnavailabilitySchedule.CreateEmptySchedule();
            schedule.Periods.Add(new UnavailabilityPeriod { Start = new DateTimeOffset(2026, 12, 24, 18, 0, 0, TimeSpan.Zero), Duration = TimeSpan.FromHours(12) });
            data.SetElementValue(DataAccessDiscoveryHelper.UnavailabilityTag, DataAccessDiscoveryHelper.UnavailabilityScheduleToString(schedule));
            return vault;
        }

        internal static ServiceInfo CreateControllerInfo(string host, int port)
        {
            var controller = new ServiceInfo("Controller1", "net.tcp://" + host + ":" + port + "/InstrumentController", true, "instrument controller");
            controller.ServiceData.SetElementValue(InstrumentAccessDiscoveryHelper.SequenceUriTag,
                Uri.EscapeDataString("cm-sequence://" + host + "/Vault1/Sequences/Run 1"));
            controller.ServiceData.SetElementValue(InstrumentAccessDiscoveryHelper.InstrumentCountTag, 1);
            return controller;
        }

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
                foreach (var settings in kind.Value(host, Addressing.CertificateVersions.All))
                {
                    Console.WriteLine("{0,-25} {1,-3} {2} ({3} binding elements)", kind.Key, settings.CertVersions, settings.Uri,
                        ((System.ServiceModel.Channels.CustomBinding)settings.Binding).Elements.Count);
                }
            }
            Console.WriteLine("{0,-25}     {1}", "Console", Addressing.ConsoleUri(host, "1"));
        }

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

        internal static string ToDataContractXml<T>(T value)
        {
            var text = new StringBuilder();
            using (var xmlWriter = XmlWriter.Create(text))
                new DataContractSerializer(typeof(T)).WriteObject(xmlWriter, value);
            return text.ToString();
        }

        internal static T FromDataContractXml<T>(string xml)
        {
            using (var xmlReader = XmlReader.Create(new StringReader(xml)))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(xmlReader);
        }

        private static int RunAgainstServer(string host, int port, ServiceInfo vault, ServiceInfo controller)
        {
            using (var server = new LoopbackDiscoveryServer(port))
            {
                var printer = new NotificationPrinter();
                var notifyAddress = new Uri("net.tcp://127.0.0.1:" + (port + 1) + "/" + Addressing.NotificationClientPath(V2, B3));
                var notificationHost = new ServiceHost(printer);
                notificationHost.AddServiceEndpoint(typeof(INotificationClient), LoopbackDiscoveryServer.CreateBinding(), notifyAddress);
                notificationHost.Open();
                try
                {
                    var binding = LoopbackDiscoveryServer.CreateBinding();
                    var subscriptions = ChannelFactory<ISubscriptionManager3>.CreateChannel(binding,
                        new EndpointAddress(server.EndpointFor(Addressing.SubscriptionManager3ServiceUri(host, V2, B3))));
                    subscriptions.UpdateSubscriptions(new ServiceInfo("Start", notifyAddress.ToString(), true, "subscriber"));
                    // The subscription is one-way: publish only once the server has taken it.
                    server.Service.WaitForSubscribers(1, TimeSpan.FromSeconds(5));

                    var publisher = ChannelFactory<IConfirmingPublisher>.CreateChannel(binding,
                        new EndpointAddress(server.EndpointFor(Addressing.ConfirmingPublisherServiceUri(host, V2, B3))));
                    Console.WriteLine("publish data vault: " + publisher.Publish(new ServiceConnectionInfo(ServiceType.DataVault, new[] { vault })));
                    Console.WriteLine("publish instrument controller: " + publisher.Publish(new ServiceConnectionInfo(ServiceType.InstrumentServer, new[] { controller })));
                    Console.WriteLine("publish with type All: " + publisher.Publish(new ServiceConnectionInfo(ServiceType.All, new[] { controller })));
                    Console.WriteLine("unpublish instrument controller: " + publisher.Unpublish(new ServiceConnectionInfo(ServiceType.InstrumentServer, new[] { controller })));

                    ServiceConnectionInfo vaults = subscriptions.GetServices(ServiceType.DataVault, DateTimeOffset.MinValue, -1);
                    Console.WriteLine("find DataVault: " + vaults);
                    Console.WriteLine("  found vault id " + vaults.Services[0].Id());
                    Console.WriteLine("find InstrumentServer: " + subscriptions.GetServices(ServiceType.InstrumentServer, DateTimeOffset.MinValue, -1));
                    Console.WriteLine("find All with the current tag: " + subscriptions.GetServices(ServiceType.All, DateTimeOffset.MinValue, vaults.InvalidationTag));
                    ((IClientChannel)subscriptions).Close();
                    ((IClientChannel)publisher).Close();

                    for (int i = 0; i < 3 && printer.Arrived.WaitOne(TimeSpan.FromSeconds(2)); i++)
                        Thread.Sleep(100);
                    lock (printer.Received)
                        foreach (var notification in printer.Received)
                            Console.WriteLine("notification " + notification);

                    RemoteStorage(host, server);
                }
                finally
                {
                    notificationHost.Close();
                }
            }
            return 0;
        }

        private static void RemoteStorage(string host, LoopbackDiscoveryServer server)
        {
            var allowed = Addressing.AllowedDomainItemStorageManagerSettings(host, Addressing.CertificateVersions.All).ToList();
            try
            {
                Addressing.CreateDomainItemStorageManager(allowed[0], TimeSpan.FromSeconds(5));
            }
            catch (System.Security.SecurityException e)
            {
                Console.WriteLine("certificate-secured store proxy: refused: " + e.Message);
            }

            // The stand-in speaks plain TCP: each allowed setting is tried on 127.0.0.1 at its path.
            Func<Addressing.ConnectionSettings, TimeSpan?, IClientChannel> proxyFactory = (settings, open) =>
                (IClientChannel)ChannelFactory<IDomainItemStorageManager>.CreateChannel(LoopbackDiscoveryServer.CreateBinding(),
                    new EndpointAddress(server.EndpointFor(settings.Uri)));
            const string user = "Operator";
            var set = new SinglePanelSetData { Name = "RemoteSet" };
            set.Panels.Add(SinglePanelData.PanelAddress("Pump"));
            Addressing.MultiEndpointRetry(allowed, proxyFactory, null,
                proxy => ((IDomainItemStorageManager)proxy).SaveItem(user, DomainItemTypes.PanelSet, set.Name, set.ToBytes()));
            Console.WriteLine("remote query: " + Addressing.MultiEndpointRetry(allowed, proxyFactory, null,
                proxy => ((IDomainItemStorageManager)proxy).QueryItems(DomainItemTypes.PanelSet, "Remote*")));
            byte[] loaded = Addressing.MultiEndpointRetry(allowed, proxyFactory, null,
                proxy => ((IDomainItemStorageManager)proxy).LoadItem(user, DomainItemTypes.PanelSet, "RemoteSet"));
            Console.WriteLine("remote load: " + SinglePanelSetData.Create(loaded).ToXElement());
            try
            {
                Addressing.MultiEndpointRetry(allowed, proxyFactory, null,
                    proxy => ((IDomainItemStorageManager)proxy).LoadItem(user, DomainItemTypes.PanelSet, "Missing"));
            }
            catch (FaultException<DiscoveryServerFault> fault)
            {
                Console.WriteLine("remote load of Missing: DiscoveryServerFault: " + fault.Detail.Message);
            }
        }
    }
}
