// Stand-in for the platform's discovery server and its remote domain item store: one in-process
// WCF host on 127.0.0.1 with plain (unsecured) TCP bindings. It keeps published services per type,
// tells subscribers of each change through their INotificationClient address, and stores panels
// and panel sets in memory, reporting faults as DiscoveryServerFault.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Mivotor.Torrerix.Discovery.Interfaces;
using Mivotor.Torrerix.Discovery.Interfaces.Storage;
using V = Mivotor.Torrerix.Discovery.Interfaces.Addressing;

namespace Mivotor.Torrerix.Discovery.Server
{
    public sealed class LoopbackDiscoveryServer : IDisposable
    {
        private readonly ServiceHost m_Host;

        public LoopbackDiscoveryServer(int port)
        {
            BaseAddress = new Uri("net.tcp://127.0.0.1:" + port + "/");
            Service = new DiscoveryService();
            m_Host = new ServiceHost(Service, BaseAddress);
            Binding binding = CreateBinding();
            m_Host.AddServiceEndpoint(typeof(IConfirmingPublisher), binding, V.ConfirmingPublisherPath(V.CertificateVersions.V2, V.DiscoveryBindingVersions.V3));
            m_Host.AddServiceEndpoint(typeof(ISubscriptionManager2), binding, V.SubscriptionManagerPath(V.CertificateVersions.V2, V.DiscoveryBindingVersions.V3));
            m_Host.AddServiceEndpoint(typeof(ISubscriptionManager3), binding, V.SubscriptionManager3Path(V.CertificateVersions.V2, V.DiscoveryBindingVersions.V3));
            // The store answers on every certificate/binding version's path, as the clients fall back through them.
            foreach (var version in new[] { V.DiscoveryBindingVersions.V1, V.DiscoveryBindingVersions.V2, V.DiscoveryBindingVersions.V3 })
            {
                var certificate = version == V.DiscoveryBindingVersions.V3 ? V.CertificateVersions.V2 : V.CertificateVersions.V1;
                m_Host.AddServiceEndpoint(typeof(IDomainItemStorageManager), binding, V.DomainItemStorageManagerPath(certificate, version));
            }
            m_Host.Open();
        }

        public Uri BaseAddress { get; }

        public DiscoveryService Service { get; }

        /// <summary>The plain TCP binding the stand-in's endpoints, its clients and the subscribers' notification hosts use.</summary>
        public static Binding CreateBinding()
        {
            var tcp = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = Int32.MaxValue };
            // Mono's NetTcpBinding always carries transaction flow, whose channel factory and listener
            // leave a TransactionScope open on the thread that opens them; the loopback binding leaves it out.
            var elements = tcp.CreateBindingElements().Where(e => !(e is TransactionFlowBindingElement));
            return new CustomBinding(elements.ToArray()) { SendTimeout = TimeSpan.FromSeconds(10), ReceiveTimeout = TimeSpan.FromSeconds(10), OpenTimeout = TimeSpan.FromSeconds(10), CloseTimeout = TimeSpan.FromSeconds(5) };
        }

        /// <summary>The address of an endpoint of this server with the path of the given URI (as Addressing makes it).</summary>
        public Uri EndpointFor(Uri addressingUri)
        {
            return new Uri(BaseAddress, addressingUri.AbsolutePath.TrimStart('/'));
        }

        public void Dispose()
        {
            try
            {
                m_Host.Close(TimeSpan.FromSeconds(2));
            }
            catch (CommunicationException)
            {
                m_Host.Abort();
            }
            catch (TimeoutException)
            {
                m_Host.Abort();
            }
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DiscoveryService : IConfirmingPublisher, ISubscriptionManager2, ISubscriptionManager3, IDomainItemStorageManager
    {
        private readonly object m_Lock = new object();
        private readonly Dictionary<ServiceType, List<ServiceInfo>> m_Services = new Dictionary<ServiceType, List<ServiceInfo>>();
        private readonly List<ServiceInfo> m_Subscribers = new List<ServiceInfo>();
        private readonly Dictionary<string, byte[]> m_Items = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private int m_Tag;

        // --- publication ---

        public bool Publish(ServiceConnectionInfo connectionInfo)
        {
            return Change(connectionInfo, true);
        }

        public bool Unpublish(ServiceConnectionInfo connectionInfo)
        {
            return Change(connectionInfo, false);
        }

        /// <summary>A publication needs a single service type; each service replaces the one at the same address.</summary>
        private bool Change(ServiceConnectionInfo connectionInfo, bool publish)
        {
            if (connectionInfo == null || connectionInfo.ServiceType == ServiceType.All || connectionInfo.ServiceType == ServiceType.UnknownEnumValue)
                return false;
            ServiceInfo[] subscribers;
            lock (m_Lock)
            {
                List<ServiceInfo> list;
                if (!m_Services.TryGetValue(connectionInfo.ServiceType, out list))
                    m_Services[connectionInfo.ServiceType] = list = new List<ServiceInfo>();
                var comparer = new ServiceInfoComparer();
                foreach (var service in connectionInfo.Services)
                {
                    list.RemoveAll(s => comparer.Equals(s, service));
                    if (publish)
                        list.Add(service);
                }
                m_Tag++;
                connectionInfo.InvalidationTag = m_Tag;
                subscribers = m_Subscribers.ToArray();
            }
            foreach (var subscriber in subscribers)
                Notify(subscriber, connectionInfo);
            return true;
        }

        private static void Notify(ServiceInfo subscriber, ServiceConnectionInfo change)
        {
            var factory = new ChannelFactory<INotificationClient>(LoopbackDiscoveryServer.CreateBinding(), new EndpointAddress(subscriber.Address));
            try
            {
                factory.CreateChannel().ProcessServiceChanges(Mivotor.Common.Utilities.UriHelper.LocalHostName, change);
                factory.Close();
            }
            catch (Exception e) when (e is CommunicationException || e is TimeoutException)
            {
                Console.Error.WriteLine("discovery server: notifying {0} failed: {1}", subscriber.Address, e.Message);
                factory.Abort();
            }
        }

        // --- subscription ---

        /// <summary>The subscribers registered so far (UpdateSubscriptions is one-way: callers wait on this).</summary>
        public int SubscriberCount
        {
            get { lock (m_Lock) return m_Subscribers.Count; }
        }

        /// <summary>Waits until at least <paramref name="count"/> subscribers are registered.</summary>
        public bool WaitForSubscribers(int count, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (SubscriberCount < count && DateTime.UtcNow < end)
                System.Threading.Thread.Sleep(20);
            return SubscriberCount >= count;
        }

        public void UpdateSubscriptions(ServiceInfo subscriberInfo)
        {
            lock (m_Lock)
            {
                var comparer = new ServiceInfoComparer();
                m_Subscribers.RemoveAll(s => comparer.Equals(s, subscriberInfo));
                if (subscriberInfo.Registered)
                    m_Subscribers.Add(subscriberInfo);
            }
        }

        public ServiceConnectionInfo GetServices(ServiceType type)
        {
            lock (m_Lock)
            {
                var services = m_Services.Where(p => type == ServiceType.All || p.Key == type).SelectMany(p => p.Value).ToList();
                var times = services.Select(s => s.LastUpdated).Where(t => t.HasValue).Select(t => t.Value).ToList();
                var info = times.Count > 0 ? new ServiceConnectionInfo(type, services, times.Min()) : new ServiceConnectionInfo(type, services);
                info.InvalidationTag = m_Tag;
                return info;
            }
        }

        /// <summary>The services changed since <paramref name="lastUpdate"/>; none when the tag is the current one.</summary>
        public ServiceConnectionInfo GetServices(ServiceType type, DateTimeOffset lastUpdate, int tag)
        {
            var all = GetServices(type);
            if (tag == all.InvalidationTag)
                return new ServiceConnectionInfo(type) { InvalidationTag = tag };
            var changed = all.Services.Where(s => !s.LastUpdated.HasValue || s.LastUpdated.Value > lastUpdate).ToList();
            return new ServiceConnectionInfo(type, changed, all.OldestRecordTime) { InvalidationTag = all.InvalidationTag };
        }

        // --- domain item storage ---

        private static string Key(string logonUserData, string type, string name)
        {
            if (logonUserData != null && logonUserData.Length == 0)
                throw Fault("No user is logged on.");
            if (type != DomainItemTypes.Panel && type != DomainItemTypes.PanelSet)
                throw Fault("Unknown item type '" + type + "'.");
            if (String.IsNullOrEmpty(name))
                throw Fault("The item needs a name.");
            return type + "/" + name;
        }

        private static FaultException<DiscoveryServerFault> Fault(string message)
        {
            return new FaultException<DiscoveryServerFault>(new DiscoveryServerFault(message), message);
        }

        public void SaveItem(string logonUserData, string type, string name, byte[] data)
        {
            string key = Key(logonUserData ?? String.Empty, type, name);
            lock (m_Lock)
                m_Items[key] = data;
        }

        public byte[] LoadItem(string logonUserData, string type, string name)
        {
            string key = Key(logonUserData ?? String.Empty, type, name);
            lock (m_Lock)
            {
                byte[] data;
                if (!m_Items.TryGetValue(key, out data))
                    throw Fault("The " + type + " '" + name + "' does not exist.");
                return data;
            }
        }

        public string QueryItems(string type, string match)
        {
            Key(null, type, "*");
            var pattern = new Regex("^" + Regex.Escape(String.IsNullOrEmpty(match) ? "*" : match).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            List<byte[]> items;
            lock (m_Lock)
                items = m_Items.Where(p => p.Key.StartsWith(type + "/", StringComparison.Ordinal) && pattern.IsMatch(p.Key.Substring(type.Length + 1)))
                    .Select(p => p.Value).ToList();
            XElement listing = type == DomainItemTypes.Panel
                ? new PanelsData(items.Select(SinglePanelData.Create).ToList()).ToXElement()
                : new PanelSetsData(items.Select(SinglePanelSetData.Create).ToList()).ToXElement();
            return listing.ToString();
        }

        public void DeleteItem(string logonUserData, string type, string name)
        {
            string key = Key(logonUserData ?? String.Empty, type, name);
            lock (m_Lock)
                if (!m_Items.Remove(key))
                    throw Fault("The " + type + " '" + name + "' does not exist.");
        }

        public void RenameItem(string logonUserData, string type, string oldName, string newName)
        {
            string oldKey = Key(logonUserData ?? String.Empty, type, oldName);
            string newKey = Key(logonUserData ?? String.Empty, type, newName);
            lock (m_Lock)
            {
                byte[] data;
                if (!m_Items.TryGetValue(oldKey, out data))
                    throw Fault("The " + type + " '" + oldName + "' does not exist.");
                if (m_Items.ContainsKey(newKey))
                    throw Fault("The " + type + " '" + newName + "' exists already.");
                m_Items.Remove(oldKey);
                m_Items[newKey] = data;
            }
        }
    }
}
