/*
 * Adjusts the elements of a WCF CustomBinding in place. Each public method looks up one element
 * type with Elements.Find and changes a setting on it only when the binding holds such an element,
 * so a call on a binding without that element does nothing. The methods are independent and can be
 * called in any order on the same binding.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.ServiceModel.Channels;

namespace Mivotor.Common.Utilities
{
    /// <summary>Changes the elements of a custom binding; a setting whose element the binding lacks is skipped.</summary>
    public static class BindingHelper
    {
        /// <summary>
        /// Upper bound for MaxPendingChannels; a larger request is cut down to this value.
        /// </summary>
        private const int MaxPendingChannelsLimit = 16384;

        public static void SetMaxReliableSessionConnections(CustomBinding binding, int connections)
        {
            // Example: 20000 connections sets 16384 pending channels, while 100 sets 100.
            var session = binding.Elements.Find<ReliableSessionBindingElement>();
            if (session != null)
                session.MaxPendingChannels = Math.Min(connections, MaxPendingChannelsLimit);
        }

        public static void PreventClockSkewProblem(CustomBinding binding)
        {
            var security = binding.Elements.Find<SecurityBindingElement>();
            if (security != null)
            {
                // Both the client-side and the service-side settings are raised, because the same
                // binding may serve either side; MaxValue lets any time difference between the two
                // machines pass the timestamp check.
                security.LocalClientSettings.MaxClockSkew = TimeSpan.MaxValue;
                security.LocalServiceSettings.MaxClockSkew = TimeSpan.MaxValue;
            }
        }

        public static void DisableConnectionPooling(CustomBinding binding)
        {
            var tcp = binding.Elements.Find<TcpTransportBindingElement>();
            // With zero outbound connections kept per endpoint, idle TCP connections are not kept
            // for reuse.
            if (tcp != null)
                tcp.ConnectionPoolSettings.MaxOutboundConnectionsPerEndpoint = 0;
        }

        public static void SetConnectionPoolingGroup(CustomBinding binding, string groupName)
        {
            var tcp = binding.Elements.Find<TcpTransportBindingElement>();
            // Bindings with the same group name share one TCP connection pool, and different names
            // keep their connections apart.
            if (tcp != null)
                tcp.ConnectionPoolSettings.GroupName = groupName;
        }

        public static void SetCompression(CustomBinding binding, CompressionFormat format)
        {
            var encoding = binding.Elements.Find<BinaryMessageEncodingBindingElement>();
            if (encoding != null)
            {
                // Only MissingMemberException and NotImplementedException are caught; any other
                // failure still propagates to the caller.
                try
                {
                    SetCompressionFormat(encoding, format);
                }
                catch (Exception e) when (e is MissingMemberException || e is NotImplementedException)
                {
                    // The runtime's binary encoder has no compression (Mono): messages go uncompressed.
                }
            }
        }

        /// <summary>
        /// NoInlining keeps the CompressionFormat access in its own method, so a runtime without
        /// that property fails when this method is compiled, which happens inside the try in
        /// SetCompression rather than when SetCompression itself is compiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetCompressionFormat(BinaryMessageEncodingBindingElement encoding, CompressionFormat format)
        {
            encoding.CompressionFormat = format;
        }

        /// <summary>Sets the SSL protocols of the transport's SSL stream where the runtime has that setting.</summary>
        public static void SetSslProtocolIfSupported(CustomBinding binding, SslProtocols protocols)
        {
            var ssl = binding.Elements.Find<SslStreamSecurityBindingElement>();
            // The property is reached by reflection because the element may not have it; a null
            // element or a missing or read-only property leaves the binding unchanged.
            var property = ssl?.GetType().GetProperty("SslProtocols");
            if (property != null && property.CanWrite)
                property.SetValue(ssl, protocols);
        }
    }
}
