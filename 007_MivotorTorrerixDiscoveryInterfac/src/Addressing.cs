using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using Mivotor.Torrerix.Common.LicenseManagement;
using Mivotor.Torrerix.Discovery.Interfaces.Storage;
using Mivotor.Common.Utilities;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Security.Authentication;

namespace Mivotor.Torrerix.Discovery.Interfaces
{
    /// <summary>
    /// Methods to encapsulate all connection settings for a certain set of host.  Callers should not hardcode ports or Uri strings.
    /// </summary>
    public static class Addressing
    {
        private static object m_TcpBindingLock = new object();
        private static object m_StreamingTcpBindingLock = new object();

        private static NetTcpBinding m_TcpBinding;
        private static NetTcpBinding m_StreamingTcpBinding;

        /// <summary>
        ///     Publication Server TCP port.
        /// </summary>
        public const int Port = 1325;

        /// <summary>
        ///     TCP transport binding URI scheme.
        /// </summary>
        public const string Scheme = "net.tcp";

        /// <summary>
        /// The number of slots for in flight connection requests.  This is the queue the network transport
        /// maintains when waiting for connection requests.
        /// </summary>
        static readonly int m_MaxConnections = 4096;

        /// <summary>
        ///     The backlog used by our bindings.
        /// </summary>
        static readonly int m_ListenBacklog = 4096;

        /// <summary>
        ///     Connection pooling group for connections used by the ConfirmingPublisher client.
        /// </summary>
        static readonly string m_ConnectionGroupConfirmingPublisher = "DiscoveryConfirmingPublisher";

        /// <summary>
        ///     Connection pooling group for connections used by the SubscriptionManager client.
        /// </summary>
        static readonly string m_ConnectionGroupSubscriptionManager = "DiscoverySubscriptionManager";

        /// <summary>
        ///     Connection pooling group for connections used by the NotificationClient server.
        /// </summary>
        static readonly string m_ConnectionGroupNotificationClient = "DiscoveryNotificationClient";

        /// <summary>
        ///     Connection pooling group for connections used by the DomainStorage clients and server.
        /// </summary>
        static readonly string m_ConnectionGroupDomainStorage = "DiscoveryDomainStorage";

        /// <summary>
        ///     Cache of the custom bindings.  Custom bindings are expensive to create, if we were to create
        ///     a new on for each connection we'd be creating a lot.  Caching and reusing these doesn't violate
        ///     the threading model besides a small lock while creation/insertion into the cache is happening.
        /// </summary>
        static readonly Dictionary<string, CustomBinding> m_CustomBindings = new Dictionary<string, CustomBinding>();
        static readonly Dictionary<string, CustomBinding> m_StreamingCustomBindings = new Dictionary<string, CustomBinding>();

        /// <summary>
        ///     Time a receiving endpoint will wait for a message.  If this expires the connection will be closed.
        /// </summary>
        static readonly TimeSpan m_ReceiveTimeout = TimeSpan.FromSeconds(3.0);
        static readonly TimeSpan m_ReliableSessionTimeout = TimeSpan.FromSeconds(3.0);
        static readonly TimeSpan m_StreamingReceiveTimeout = TimeSpan.FromMinutes(20);
        static readonly TimeSpan m_SendTimeout = TimeSpan.FromMinutes(1);
        static readonly TimeSpan m_OpenRetryInterval = TimeSpan.FromMilliseconds(200);

        /// <summary>
        ///     Holds the settings for an endpoint to connect to.
        /// </summary>
        public class ConnectionSettings
        {
            /// <summary>
            ///     Constructor.
            /// </summary>
            /// <param name="uri">Endpoint URI.</param>
            /// <param name="binding">Binding to use when connecting to the endpoint.</param>
            /// <param name="certVersions">The <see cref="CertificateVersions" /> supported by the server listening at this endpoint.</param>
            public ConnectionSettings(Uri uri, Binding binding, CertificateVersions certVersions)
            {
                Uri = uri;
                Binding = binding;
                CertVersions = certVersions;
            }

            /// <summary>
            ///     Endpoint URI.
            /// </summary>
            public Uri Uri { get; private set; }

            /// <summary>
            ///     The binding to connect to <see cref="Uri" /> with.
            /// </summary>
            public Binding Binding { get; internal set; }

            /// <summary>
            ///     The <see cref="CertificateVersions" /> supported by the server listening
            ///     at this endpoint.
            /// </summary>
            public CertificateVersions CertVersions { get; private set; }
        }

        /// <summary>
        ///     Versions of Chromeleon certificates.
        /// </summary>
        /// <remarks>
        ///     Bit pattern is important, each bit is one version.  Add
        ///     new versions by making the next value twice as big.
        /// 
        ///     The bits are sequential by design.  The methods in this file
        ///     will return a list of ConnectionSettings to try in order.  This order
        ///     is determined by the bits of this enum.  Lower version (smaller number)
        ///     bits will result in configurations earlier in the order.
        /// </remarks>
        [Flags]
        public enum CertificateVersions
        {
            UnknownEnumValue = 0,
            /// <summary>
            /// This value is obsolete and should not be used.
            /// </summary>
            V1 = 0x1,
            /// <summary>
            ///     Chromeleon 7.0 certificates.
            /// </summary>
            V2 = 0x2,
            /// <summary>
            ///     All certificate versions.
            /// </summary>
            All = 0x3,
        };


        /// <summary>
        ///     Versions of Discovery Communications libraries.
        /// </summary>
        /// <remarks>
        ///     Bit pattern is important, each bit is one version.  Add
        ///     new versions by making the next value twice as big.
        ///
        ///     The bits are sequential by design.  The methods in this file
        ///     will return a list of ConnectionSettings to try in order.  This order
        ///     is determined by the bits of this enum.  Lower version (smaller number)
        ///     bits will result in configurations earlier in the order.
        /// </remarks>
        [Flags]
        public enum DiscoveryBindingVersions
        {
            UnknownEnumValue = 0,
            /// <summary>
            /// This value is obsolete and should not be used.
            /// </summary>
            V1 = 0x1,
            /// <summary>
            /// This value is obsolete and should not be used.
            /// </summary>
            V2 = 0x2,
            /// <summary>
            ///     Chromeleon 7.0 bindings.
            /// </summary>
            V3 = 0x4,
            /// <summary>
            ///     All library versions.  This includes library versions which will be obsolete
            ///     in Chromeleon 7 SR1.
            /// </summary>
            All = 0x7,
        };

        /// <summary>
        ///     The URI for the ConfirmingPublisher service found on hosts with
        ///     <paramref name="certVersions" />.
        /// </summary>
        /// <param name="hostName">The host name of the target host.</param>
        /// <param name="certVersions">The certificate versions used to by the target host.</param>
        /// <param name="bindingVersions">The binding versions used on the host.</param>
        /// <returns>A URI for the ConfirmingPublisherService on the target host.</returns>
        public static Uri ConfirmingPublisherServiceUri(
            string hostName,
            CertificateVersions certVersions,
            DiscoveryBindingVersions bindingVersions)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentNullException(nameof(hostName));
            }

            UriBuilder builder = new UriBuilder(
                Scheme,
                hostName,
                Port,
                ConfirmingPublisherPath(certVersions, bindingVersions));

            return builder.Uri;
        }

        /// <summary>
        ///     The URI for the SubscriptionManager service found on hosts with
        ///     <paramref name="certVersions" />.
        /// </summary>
        /// <param name="hostName">The host name of the target host.</param>
        /// <param name="certVersions">The certificate versions used to by the target host.</param>
        /// <param name="bindingVersions">The binding versions used on the host.</param>
        /// <returns>A URI for the SubscriptionManager on the target host.</returns>
        public static Uri SubscriptionManagerServiceUri(
            string hostName,
            CertificateVersions certVersions,
            DiscoveryBindingVersions bindingVersions)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentNullException(nameof(hostName));
            }

            UriBuilder builder = new UriBuilder(
                Scheme,
                hostName,
                Port,
                SubscriptionManagerPath(certVersions, bindingVersions));

            return builder.Uri;
        }

        /// <summary>
        ///     The URI for the SubscriptionManager service found on hosts with
        ///     <paramref name="certVersions" />.
        /// </summary>
        /// <param name="hostName">The host name of the target host.</param>
        /// <param name="certVersions">The certificate versions used to by the target host.</param>
        /// <param name="bindingVersions">The binding versions used on the host.</param>
        /// <returns>A URI for the SubscriptionManager on the target host.</returns>
        public static Uri SubscriptionManager3ServiceUri(
            string hostName,
            CertificateVersions certVersions,
            DiscoveryBindingVersions bindingVersions)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentNullException(nameof(hostName));
            }

            UriBuilder builder = new UriBuilder(
                Scheme,
                hostName,
                Port,
                SubscriptionManager3Path(certVersions, bindingVersions));

            return builder.Uri;
        }

        /// <summary>
        ///     The URI for the NotificationClient service found on hosts with
        ///     <paramref name="certVersions" />.
        /// </summary>
        /// <param name="hostName">The host name of the target host.</param>
        /// <param name="certVersions">The certificate versions used to by the target host.</param>
        /// <param name="bindingVersions">The binding versions used on the host.</param>
        /// <returns>A URI for the NotificationClient on the target host.</returns>
        public static Uri NotificationClientServiceUri(
            string hostName,
            CertificateVersions certVersions,
            DiscoveryBindingVersions bindingVersions)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentNullException(nameof(hostName));
            }

            UriBuilder builder = new UriBuilder(
                Scheme,
                hostName,
                Port,
                NotificationClientPath(certVersions, bindingVersions));

            return builder.Uri;
        }

        /// <summary>
        /// The URI for the DomainStorageManager on a Publication Server (<paramref name="hostName"/>).
        /// </summary>
        /// <param name="hostName">The host name of a Publication Server.</param>
        /// <param name="certVersions">The certificate version to be used.  This should be the lowest
        /// supported certificate version known to be supported by that Publication Server.</param>
        /// <param name="bindingVersions">The binding version to be used.  This should be the lowest
        /// supported binding version known to be supported by that Publication Server.</param>
        /// <returns>The URI for the DomainStorageManager.</returns>
        public static Uri DomainItemStorageManagerUri(
            string hostName,
            CertificateVersions certVersions,
            DiscoveryBindingVersions bindingVersions)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentNullException(nameof(hostName));
            }

            UriBuilder builder = new UriBuilder(
                Scheme,
                hostName,
                Port,
                DomainItemStorageManagerPath(certVersions, bindingVersions));

            return builder.Uri;
        }

        /// <summary>
        /// The URI for the Console service on a host
        /// </summary>
        /// <param name="hostName">The host name of the host</param>
        /// <param name="consoleId">The id of the console</param>
        /// <returns>The URI for the Console service.</returns>
        public static Uri ConsoleUri(string hostName, string consoleId)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentNullException(nameof(hostName));
            }

            UriBuilder builder = new UriBuilder(
                Scheme,
                hostName,
                Port,
                "Console" + consoleId);

            return builder.Uri;
        }

        /// <summary>
        ///     Endpoints to connect to with the ConfirmingPublisher client, in priority order.
        /// </summary>
        /// <param name="hostName">The host name of the host to use for endpoints.</param>
        /// <param name="certVersions">The certificates this host is expected to support.</param>
        /// <remarks>
        ///     Endpoints with smaller indexes are preferred.  A host only needs to support one set
        ///     of bindings and certificates, but during a transition period it must support some
        ///     subset of older and newer versions.
        /// </remarks>
        /// <returns>
        ///     A list of endpoint connection configurations for a web service client for
        ///     the host list.  <see cref="ConnectionSettings" /> included for versions set in
        ///     <paramref name="certVersions" />.
        /// </returns>
        public static IEnumerable<ConnectionSettings> AllowedConfirmingPublisherSettings(string hostName, CertificateVersions certVersions)
        {
            List<ConnectionSettings> settings = new List<ConnectionSettings>();

            if (certVersions.HasFlag(CertificateVersions.V2))
            {
                // Chromeleon 7.0 (No SR1)
                settings.Add(
                    new ConnectionSettings(
                        ConfirmingPublisherServiceUri(hostName, CertificateVersions.V2, DiscoveryBindingVersions.V3),
                        CustomBinding(m_ConnectionGroupConfirmingPublisher, DiscoveryBindingVersions.V3),
                        CertificateVersions.V2));
            }

            if (certVersions.HasFlag(CertificateVersions.V1))
            {
                settings.Add(
                    new ConnectionSettings(
                        ConfirmingPublisherServiceUri(hostName, CertificateVersions.V1, DiscoveryBindingVersions.V2),
                        CustomBinding(m_ConnectionGroupConfirmingPublisher, DiscoveryBindingVersions.V2),
                        CertificateVersions.V1));
                settings.Add(
                    new ConnectionSettings(
                        ConfirmingPublisherServiceUri(hostName, CertificateVersions.V1, DiscoveryBindingVersions.V1),
                        CustomBinding(m_ConnectionGroupConfirmingPublisher, DiscoveryBindingVersions.V1),
                        CertificateVersions.V1));
            }

            return settings;
        }

        /// <summary>
        ///     Endpoints to connect to with the SubscriptionManager client, in priority order.
        /// </summary>
        /// <param name="hostName">The host name of the host to use for endpoints.</param>
        /// <param name="certVersions">The certificates this host is expected to support.</param>
        /// <remarks>
        ///     Endpoints with smaller indexes are preferred.  A host only needs to support one set
        ///     of bindings and certificates, but during a transition period it must support some
        ///     subset of older and newer versions.
        /// </remarks>
        /// <returns>
        ///     A list of endpoint connection configurations for a web service client for
        ///     the host list.  <see cref="ConnectionSettings" /> included for versions set in
        ///     <paramref name="certVersions" />.
        /// </returns>
        public static IEnumerable<ConnectionSettings> AllowedSubscriptionManagerSettings(string hostName, CertificateVersions certVersions)
        {
            List<ConnectionSettings> settings = new List<ConnectionSettings>();

            if (certVersions.HasFlag(CertificateVersions.V1))
            {
                settings.Add(
                    new ConnectionSettings(
                        SubscriptionManagerServiceUri(hostName, CertificateVersions.V1, DiscoveryBindingVersions.V1),
                        CustomBinding(m_ConnectionGroupSubscriptionManager, DiscoveryBindingVersions.V1),
                        CertificateVersions.V1));
            }

            return settings;
        }

        /// <summary>
        ///     Endpoints to connect to with the SubscriptionManager client, in priority order.
        /// </summary>
        /// <param name="hostName">The host name of the host to use for endpoints.</param>
        /// <param name="certVersions">The certificates this host is expected to support.</param>
        /// <remarks>
        ///     Endpoints with smaller indexes are preferred.  A host only needs to support one set
        ///     of bindings and certificates, but during a transition period it must support some
        ///     subset of older and newer versions.
        /// </remarks>
        /// <returns>
        ///     A list of endpoint connection configurations for a web service client for
        ///     the host list.  <see cref="ConnectionSettings" /> included for versions set in
        ///     <paramref name="certVersions" />.
        /// </returns>
        public static IEnumerable<ConnectionSettings> AllowedSubscriptionManager2Settings(string hostName, CertificateVersions certVersions)
        {
            List<ConnectionSettings> settings = new List<ConnectionSettings>();

            if (certVersions.HasFlag(CertificateVersions.V2))
            {
                // Chromeleon 7.0 (No SR1)
                settings.Add(
                    new ConnectionSettings(
                        SubscriptionManagerServiceUri(hostName, CertificateVersions.V2, DiscoveryBindingVersions.V3),
                        CustomBinding(m_ConnectionGroupSubscriptionManager, DiscoveryBindingVersions.V3),
                        CertificateVersions.V2));
            }

            if (certVersions.HasFlag(CertificateVersions.V1))
            {
                settings.Add(
                    new ConnectionSettings(
                        SubscriptionManagerServiceUri(hostName, CertificateVersions.V1, DiscoveryBindingVersions.V2),
                        CustomBinding(m_ConnectionGroupSubscriptionManager, DiscoveryBindingVersions.V2),
                        CertificateVersions.V1));
            }

            return settings;
        }

        public static IEnumerable<ConnectionSettings> AllowedSubscriptionManager3Settings(string hostName, CertificateVersions certVersions)
        {
            List<ConnectionSettings> settings = new List<ConnectionSettings>();

            if (certVersions.HasFlag(CertificateVersions.V2))
            {
                // Chromeleon 7.0 (No SR1)
                settings.Add(
                    new ConnectionSettings(
                        SubscriptionManager3ServiceUri(hostName, CertificateVersions.V2, DiscoveryBindingVersions.V3),
                        CustomBinding(m_ConnectionGroupSubscriptionManager, DiscoveryBindingVersions.V3),
                        CertificateVersions.V2));
            }

            return settings;
        }

        /// <summary>
        ///     Endpoints to connect to with the NotificationClient client, in priority order.
        /// </summary>
        /// <param name="hostName">The host name of the host to use for endpoints.</param>
        /// <param name="certVersions">The certificates this host is expected to support.</param>
        /// <remarks>
        ///     Endpoints with smaller indexes are preferred.  A host only needs to support one set
        ///     of bindings and certificates, but during a transition period it must support some
        ///     subset of older and newer versions.
        /// </remarks>
        /// <returns>
        ///     A list of endpoint connection configurations for a web service client for
        ///     the host list.  <see cref="ConnectionSettings" /> included for versions set in
        ///     <paramref name="certVersions" />.
        /// </returns>
        public static IEnumerable<ConnectionSettings> DeprecatedNotificationClientSettings(string hostName, CertificateVersions certVersions)
        {
            List<ConnectionSettings> settings = new List<ConnectionSettings>();

            if (certVersions.HasFlag(CertificateVersions.V1))
            {
                settings.Add(
                    new ConnectionSettings(
                        NotificationClientServiceUri(hostName, CertificateVersions.V1, DiscoveryBindingVersions.V1),
                        CustomBinding(m_ConnectionGroupNotificationClient, DiscoveryBindingVersions.V1),
                        CertificateVersions.V1));
            }

            return settings;
        }

         /// <summary>
        ///     Endpoints to connect to with the NotificationClient client, in priority order.
        /// </summary>
        /// <param name="hostName">The host name of the host to use for endpoints.</param>
        /// <param name="certVersions">The certificates this host is expected to support.</param>
        /// <remarks>
        ///     Endpoints with smaller indexes are preferred.  A host only needs to support one set
        ///     of bindings and certificates, but during a transition period it must support some
        ///     subset of older and newer versions.
        /// </remarks>
        /// <returns>
        ///     A list of endpoint connection configurations for a web service client for
        ///     the host list.  <see cref="ConnectionSettings" /> included for versions set in
        ///     <paramref name="certVersions" />.
        /// </returns>
        public static IEnumerable<ConnectionSettings> AllowedNotificationClientSettings(string hostName, CertificateVersions certVersions)
        {
            List<ConnectionSettings> settings = new List<ConnectionSettings>();

            if (certVersions.HasFlag(CertificateVersions.V2))
            {
                // Chromeleon 7.0 (No SR1)
                settings.Add(
                    new ConnectionSettings(
                        NotificationClientServiceUri(hostName, CertificateVersions.V2, DiscoveryBindingVersions.V3),
                        CustomBinding(m_ConnectionGroupNotificationClient, DiscoveryBindingVersions.V3),
                        CertificateVersions.V2));
            }

            if (certVersions.HasFlag(CertificateVersions.V1))
            {
                settings.Add(
                    new ConnectionSettings(
                        NotificationClientServiceUri(hostName, CertificateVersions.V1, DiscoveryBindingVersions.V2),
                        CustomBinding(m_ConnectionGroupNotificationClient, DiscoveryBindingVersions.V2),
                        CertificateVersions.V1));
            }

            return settings;
        }

        /// <summary>
        ///     Endpoints to connect to with the DomainItemStorageManager client, in priority order.
        /// </summary>
        /// <param name="hostName">The host name of the host to use for endpoints.</param>
        /// <param name="certVersions">The certificates this host is expected to support.</param>
        /// <remarks>
        ///     Endpoints with smaller indexes are preferred.  A host only needs to support one set
        ///     of bindings and certificates, but during a transition period it must support some
        ///     subset of older and newer versions.
        /// </remarks>
        /// <returns>
        ///     A list of endpoint connection configurations for a web service client for
        ///     the host list.  <see cref="ConnectionSettings" /> included for versions set in
        ///     <paramref name="certVersions" />.
        /// </returns>
        public static IEnumerable<ConnectionSettings> AllowedDomainItemStorageManagerSettings(string hostName, CertificateVersions certVersions)
        {
            List<ConnectionSettings> settings = new List<ConnectionSettings>();

            if (certVersions.HasFlag(CertificateVersions.V2))
            {
                // Chromeleon 7.0 (No SR1)
                settings.Add(
                    new ConnectionSettings(
                        DomainItemStorageManagerUri(hostName, CertificateVersions.V2, DiscoveryBindingVersions.V3),
                        StreamingCustomBinding(m_ConnectionGroupDomainStorage, DiscoveryBindingVersions.V3),
                        CertificateVersions.V2));
            }

            if (certVersions.HasFlag(CertificateVersions.V1))
            {
                // General precedence is same rules as other library versions.
                settings.AddRange(
                    new[]
                    {
                        new ConnectionSettings(
                            DomainItemStorageManagerUri(hostName, CertificateVersions.V1, DiscoveryBindingVersions.V2),
                            StreamingCustomBinding(m_ConnectionGroupDomainStorage, DiscoveryBindingVersions.V2),
                            CertificateVersions.V1),
                        new ConnectionSettings(
                            DomainItemStorageManagerUri(hostName, CertificateVersions.V1, DiscoveryBindingVersions.V1),
                            StreamingCustomBinding(m_ConnectionGroupDomainStorage, DiscoveryBindingVersions.V1),
                            CertificateVersions.V1),
                    });
            }

            return settings;
        }

        /// <summary>
        ///     Maps an enum value to the right certificate.
        /// </summary>
        /// <param name="certVersion">The certificate version wanted.</param>
        /// <returns>The certificate desired.</returns>
        public static X509Certificate2 Certificate(CertificateVersions certVersion)
        {
            switch (certVersion)
            {
                case CertificateVersions.V2:
                    return LicenseUtilities.Certificate;
                case CertificateVersions.V1:
                    return LicenseUtilities.CompatibilityCertificate;
                default:
                    throw new ArgumentException("unsupported certificate version");
            }
        }

        /// <summary>
        /// Creates a properly configured DMCS web client using the given <see cref="ConnectionSettings" />.
        /// </summary>
        /// <param name="settings">
        /// Connection settings from <see cref="AllowedDomainItemStorageManagerSettings" />.
        /// </param>
        /// <param name="openTimeoutOverride">If not null, this value will be used as the OpenTimeout
        /// for the proxy.</param>
        /// <returns></returns>
        public static IDomainItemStorageManager CreateDomainItemStorageManager(
                ConnectionSettings settings,
                TimeSpan? openTimeoutOverride)
        {
            EndpointAddress endpointAddress = CreateEndpointAddress(settings, openTimeoutOverride);
            ChannelFactory<IDomainItemStorageManager> factory =
                new ChannelFactory<IDomainItemStorageManager>(settings.Binding, endpointAddress);

            // Wire in the security, this is what isn't initially set, it needs to be added
            X509Certificate2 certificate = Certificate(settings.CertVersions);
            factory.SetCertificate<IDomainItemStorageManager>(certificate);

            return factory.CreateChannel();
        }

        public static EndpointAddress CreateEndpointAddress(ConnectionSettings settings, TimeSpan? openTimeoutOverride)
        {
            X509Certificate2 certificate = Certificate(settings.CertVersions);
            EndpointAddress endpointAddress = new EndpointAddress(
                    settings.Uri,
                    EndpointIdentity.CreateX509CertificateIdentity(certificate));
            if (openTimeoutOverride.HasValue)
            {
                // The bindings are cached and shared, so these settings get a copy with the override.
                settings.Binding = new CustomBinding(settings.Binding) { OpenTimeout = openTimeoutOverride.Value };
            }

            return endpointAddress;
        }

        /// <summary>
        ///     WCF proxies open asynchronously, we don't want to make a synchronous call on
        ///     a proxy that's opening.
        /// </summary>
        /// <param name="proxy">The proxy to wait on.</param>
        /// <param name="timeout">
        ///     The length of time to wait for <paramref name="proxy" /> to open, if it isn't already.
        /// </param>
        /// <exception cref="CommunicationException">
        ///     The proxy has either closed or faulted because the connection
        ///     couldn't be established.
        /// </exception>
        public static void WaitForProxyOpened(ICommunicationObject proxy, TimeSpan timeout)
        {
            int retries = (int)Math.Round(timeout.TotalMilliseconds / m_OpenRetryInterval.TotalMilliseconds);

            for (int i = 0; i < retries; i++)
            {
                switch (proxy.State)
                {
                    case CommunicationState.Opened:
                        return;
                    case CommunicationState.Created:
                    case CommunicationState.Opening:
                        // Wait for the proxy to open
                        Thread.Sleep(m_OpenRetryInterval);
                        break;
                    default:
                        // The proxy has closed or faulted.
                        throw new CommunicationException("Proxy failed to open.");
                }
            }
        }

        public static void MultiEndpointRetry<TProxy>(IEnumerable<ConnectionSettings> allowedSettings,
                                          Func<ConnectionSettings, TimeSpan?, TProxy> proxyFactory,
                                          TimeSpan? openOverride,
                                          Action<TProxy> action)
                                          where TProxy : IDisposable, ICommunicationObject
        {
            if (allowedSettings == null || !allowedSettings.Any())
            {
                throw new ArgumentNullException(nameof(allowedSettings), "No endpoints specified");
            }
            if (proxyFactory == null)
            {
                throw new ArgumentNullException(nameof(proxyFactory));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            Exception exception = null;
            foreach (ConnectionSettings settings in allowedSettings)
            {
                using (TProxy proxy = proxyFactory(settings, openOverride))
                {
                    try
                    {
                        action(proxy);
                        // Success, quit trying to connect.
                        exception = null;
                        break;
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        // Try again with the next binding/certificate combo.
                    }
                    finally
                    {
                        if (proxy.State == CommunicationState.Faulted)
                        {
                            proxy.Abort();
                        }
                    }
                }
            }

            // Listen to what happened on the last retry.
            if (exception != null)
            {
                throw exception;
            }
        }

        public static TResult MultiEndpointRetry<TProxy, TResult>(IEnumerable<ConnectionSettings> allowedSettings,
                                          Func<ConnectionSettings, TimeSpan?, TProxy> proxyFactory,
                                          TimeSpan? openOverride,
                                          Func<TProxy, TResult> func)
                                          where TProxy : IDisposable, ICommunicationObject
        {
            TResult result = default(TResult);
            Exception exception = null;
            foreach (ConnectionSettings settings in allowedSettings)
            {
                using (TProxy proxy = proxyFactory(settings, openOverride))
                {
                    try
                    {
                        result = func(proxy);
                        // Success, quit trying to connect.
                        exception = null;
                        break;
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        // Try again with the next binding/certificate combo.
                    }
                    finally
                    {
                        if (proxy.State == CommunicationState.Faulted)
                        {
                            proxy.Abort();
                        }
                    }
                }
            }

            // Listen to what happened on the last retry.
            if (exception != null)
            {
                throw exception;
            }
            else 
            {
                return result;
            }
        }

        private static NetTcpBinding StreamingTcpBinding
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_StreamingTcpBindingLock, ref lockWasTaken);
                    if (m_StreamingTcpBinding == null)
                    {
                        m_StreamingTcpBinding = new NetTcpBinding();
                        m_StreamingTcpBinding.PortSharingEnabled = true;
                        m_StreamingTcpBinding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
                        m_StreamingTcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                        m_StreamingTcpBinding.MaxBufferSize = Int32.MaxValue;
                        m_StreamingTcpBinding.MaxBufferPoolSize = Int32.MaxValue;
                        m_StreamingTcpBinding.MaxConnections = m_MaxConnections;
                        m_StreamingTcpBinding.ListenBacklog = m_ListenBacklog;
                        m_StreamingTcpBinding.TransferMode = TransferMode.Streamed;
                        m_StreamingTcpBinding.ReceiveTimeout = m_StreamingReceiveTimeout;
                        m_StreamingTcpBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
                        m_StreamingTcpBinding.SendTimeout = m_SendTimeout;
                    }
                    return m_StreamingTcpBinding;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(m_StreamingTcpBindingLock);
                    }
                }
            }
        }

        private static NetTcpBinding TcpBinding
        {
            get
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(m_TcpBindingLock, ref lockWasTaken);
                    if (m_TcpBinding == null)
                    {
                        m_TcpBinding = new NetTcpBinding();
                        m_TcpBinding.PortSharingEnabled = true;
                        m_TcpBinding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
                        m_TcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                        m_TcpBinding.MaxBufferSize = Int32.MaxValue;
                        m_TcpBinding.MaxBufferPoolSize = Int32.MaxValue;
                        m_TcpBinding.MaxConnections = m_MaxConnections;
                        m_TcpBinding.ListenBacklog = m_ListenBacklog;
                        // Mono's NetTcpBinding has no reliable session.
                        if (m_TcpBinding.ReliableSession != null)
                        {
                        m_TcpBinding.ReliableSession.Enabled = true;
                        m_TcpBinding.ReliableSession.Ordered = true;
                        }
                        m_TcpBinding.ReceiveTimeout = m_ReceiveTimeout;
                        if (m_TcpBinding.ReliableSession != null)
                        m_TcpBinding.ReliableSession.InactivityTimeout = m_ReliableSessionTimeout;
                        m_TcpBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
                        m_TcpBinding.SendTimeout = m_SendTimeout;
                    }
                    return m_TcpBinding;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(m_TcpBindingLock);
                    }
                }
            }
        }

        /// <summary>
        ///     Configures a TCP binding for a proxy or server endpoint to use.
        /// </summary>
        /// <param name="connectionPoolingGroup">
        ///     The connection pooling group name to set for the binding.  This controls
        ///     which balancing group an endpoint will connect back to.
        /// </param>
        private static CustomBinding CreateCustomBinding(
            string connectionPoolingGroup,
            DiscoveryBindingVersions bindingVersions)
        {
            CustomBinding binding = new CustomBinding(TcpBinding);

            // Allow tons of connections
            BindingHelper.SetMaxReliableSessionConnections(binding, m_MaxConnections);

            // Setup binding with basic connection requirements that both ConfirmingPublication and
            // SubscriptionManager need.  These are calls to change a custom binding's transport rather
            // than to create the transport because none of the settings below require a shared connection
            // cache to avoid needless re-creation.
            BindingHelper.PreventClockSkewProblem(binding);
            BindingHelper.DisableConnectionPooling(binding);
            BindingHelper.SetConnectionPoolingGroup(binding, connectionPoolingGroup);

            // Compression
            if (bindingVersions >= DiscoveryBindingVersions.V2)
            {
                BindingHelper.SetCompression(binding, CompressionFormat.GZip);
            }

            // Older bindings use the default SSL protocols
            if (bindingVersions < DiscoveryBindingVersions.V3)
            {
                BindingHelper.SetSslProtocolIfSupported(
                    binding,
                    SslProtocols.Default);
            }

            return binding;
        }

        private static string PoolingGroupExtension(DiscoveryBindingVersions bindingVersions)
        {
            switch (bindingVersions)
            {
                case DiscoveryBindingVersions.V2:
                    return "_Compressed";
                case DiscoveryBindingVersions.V3:
                    return "_CompressedV3";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Retrieves the hashed instance of binding of the given connection group, creating
        /// if required.
        /// </summary>
        /// <param name="connectionPoolingGroup">
        /// The name of the connection group, which may be suffixed as needed given
        /// the bindingVersions.
        /// </param>
        /// <param name="bindingVersions">
        /// The desired binding capabilities, which may modify the connectionPoolingGroup.
        /// </param>
        /// <returns>
        /// The binding for the given connection pool and group.
        /// </returns>
        private static CustomBinding CustomBinding(
            string connectionPoolingGroup,
            DiscoveryBindingVersions bindingVersions)
        {
            string key = connectionPoolingGroup + PoolingGroupExtension(bindingVersions);
            lock (m_CustomBindings)
            {
                if (!m_CustomBindings.ContainsKey(key))
                {
                    m_CustomBindings.Add(key, CreateCustomBinding(connectionPoolingGroup, bindingVersions));
                }

                return m_CustomBindings[key];
            }
        }

        private static CustomBinding CreateStreamingCustomBinding(
            string connectionPoolingGroup,
            DiscoveryBindingVersions bindingVersions)
        {
            CustomBinding binding = new CustomBinding(StreamingTcpBinding);

            // Setup binding with basic connection requirements.  These are calls to change a custom
            // binding's transport rather than to create the transport because none of the settings
            // below require a shared connection cache to avoid needless re-creation.
            BindingHelper.PreventClockSkewProblem(binding);
            BindingHelper.DisableConnectionPooling(binding);
            BindingHelper.SetConnectionPoolingGroup(binding, connectionPoolingGroup);

            // Compression
            if (bindingVersions >= DiscoveryBindingVersions.V2)
            {
                BindingHelper.SetCompression(binding, CompressionFormat.GZip);
            }

            // Older bindings use the default SSL protocols
            if (bindingVersions < DiscoveryBindingVersions.V3)
            {
                BindingHelper.SetSslProtocolIfSupported(
                    binding,
                    SslProtocols.Default);
            }

            return binding;
        }

        private static CustomBinding StreamingCustomBinding(
            string connectionPoolingGroup,
            DiscoveryBindingVersions bindingVersions)
        {
            string key = connectionPoolingGroup + PoolingGroupExtension(bindingVersions);
            lock (m_StreamingCustomBindings)
            {
                if (!m_StreamingCustomBindings.ContainsKey(key))
                {
                    m_StreamingCustomBindings.Add(key, CreateStreamingCustomBinding(connectionPoolingGroup, bindingVersions));
                }

                return m_StreamingCustomBindings[key];
            }
        }

        public static string ConfirmingPublisherPath(CertificateVersions certVersions, DiscoveryBindingVersions bindingVersions)
        {
            switch (certVersions)
            {
                case CertificateVersions.V2:
                    // Chromeleon 7.0 (No SR1)
                    switch (bindingVersions)
                    {
                        case DiscoveryBindingVersions.V3:
                            return "ConfirmingPublicationServerV2";
                        default:
                            throw new ArgumentException("unsupported certificate/binding combination");
                    }
                case CertificateVersions.V1:
                    switch (bindingVersions)
                    {
                        case DiscoveryBindingVersions.V1:
                            return "ConfirmingPublicationServer";
                        case DiscoveryBindingVersions.V2:
                            return "ConfirmingPublicationServerZip";
                        default:
                            throw new ArgumentException("unsupported certificate/binding combination");
                    }
                default:
                    throw new ArgumentException("unsupported certificate version");
            }
        }

        public static string SubscriptionManagerPath(CertificateVersions certVersions, DiscoveryBindingVersions bindingVersions)
        {
            switch (certVersions)
            {
                case CertificateVersions.V2:
                    // Chromeleon 7.0 (No SR1)
                    switch (bindingVersions)
                    {
                        case DiscoveryBindingVersions.V3:
                            return "SubscriptionManagerV2";
                        default:
                            throw new ArgumentException("unsupported certificate/binding combination");
                    }
                case CertificateVersions.V1:
                    switch (bindingVersions)
                    {
                        case DiscoveryBindingVersions.V1:
                            return "SubscriptionManager";
                        case DiscoveryBindingVersions.V2:
                            return "SubscriptionManagerZip";
                        default:
                            throw new ArgumentException("unsupported certificate/binding combination");
                    }
                default:
                    throw new ArgumentException("unsupported certificate version");
            }
        }

        public static string SubscriptionManager3Path(CertificateVersions certVersions, DiscoveryBindingVersions bindingVersions)
        {
            switch (certVersions)
            {
                case CertificateVersions.V2:
                    // Chromeleon 7.0 (No SR1)
                    switch (bindingVersions)
                    {
                        case DiscoveryBindingVersions.V3:
                            return "SubscriptionManagerV3";
                        default:
                            throw new ArgumentException("unsupported certificate/binding combination");
                    }
                default:
                    throw new ArgumentException("unsupported certificate version");
            }
        }

        public static string NotificationClientPath(CertificateVersions certVersions, DiscoveryBindingVersions bindingVersions)
        {
            switch (certVersions)
            {
                case CertificateVersions.V2:
                    // Chromeleon 7.0 (No SR1)
                    switch (bindingVersions)
                    {
                        case DiscoveryBindingVersions.V3:
                            return "NotificationClientV2";
                        default:
                            throw new ArgumentException("unsupported certificate/binding combination");
                    }
                case CertificateVersions.V1:
                    switch (bindingVersions)
                    {
                        case DiscoveryBindingVersions.V1:
                            return "NotificationClient";
                        case DiscoveryBindingVersions.V2:
                            return "NotificationClientZip";
                        default:
                            throw new ArgumentException("unsupported certificate/binding combination");
                    }
                default:
                    throw new ArgumentException("unsupported certificate version");
            }
        }

        public static string DomainItemStorageManagerPath(CertificateVersions certVersions, DiscoveryBindingVersions bindingVersions)
        {
            switch (certVersions)
            {
                case CertificateVersions.V2:
                    // Chromeleon 7.0 (No SR1)
                    switch (bindingVersions)
                    {
                        case DiscoveryBindingVersions.V3:
                            return "DomainItemStorageManagerV2";
                        default:
                            throw new ArgumentException("unsupported certificate/binding combination");
                    }
                case CertificateVersions.V1:
                    switch (bindingVersions)
                    {
                        case DiscoveryBindingVersions.V1:
                            return "DomainItemStorageManager";
                        case DiscoveryBindingVersions.V2:
                            return "DomainItemStorageManagerZip";
                        default:
                            throw new ArgumentException("unsupported certificate/binding combination");
                    }
                default:
                    throw new ArgumentException("unsupported certificate version");
            }
        }

        private static bool IsSingleVersion(CertificateVersions certVersions)
        {
            int value = (int)certVersions;
            return (value & (value - 1)) == 0;
        }

        private static bool IsSingleVersion(DiscoveryBindingVersions bindingVersions)
        {
            int value = (int)bindingVersions;
            return (value & (value - 1)) == 0;
        }
    }
}
