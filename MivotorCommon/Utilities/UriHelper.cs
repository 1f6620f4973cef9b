using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Mivotor.Common.Utilities
{
    public static class UriHelper
    {
        public static string LocalHostName
        {
            get { return Dns.GetHostName(); }
        }

        /// <summary>The address with this machine's short name replaced by its fully qualified name.</summary>
        public static string GetNetworkAppropriateLocalAddress(string address)
        {
            Uri uri;
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
                return address;
            try
            {
                var builder = new UriBuilder(uri) { Host = Dns.GetHostEntry(LocalHostName).HostName };
                return builder.Uri.ToString();
            }
            catch (SocketException)
            {
                return address;
            }
        }

        /// <summary>Same scheme, port and path (ignoring case); relative URIs compare as text.</summary>
        public static bool IsPathMatch(Uri uri, Uri otherUri)
        {
            if (!uri.IsAbsoluteUri || !otherUri.IsAbsoluteUri)
                return String.Equals(uri.OriginalString, otherUri.OriginalString, StringComparison.OrdinalIgnoreCase);
            return String.Equals(uri.Scheme, otherUri.Scheme, StringComparison.OrdinalIgnoreCase) &&
                   uri.Port == otherUri.Port &&
                   String.Equals(uri.AbsolutePath, otherUri.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same host ignoring case; a short name matches the first label of a qualified name; all
        /// names of this machine (localhost, 127.x.x.x, ::1, its short and qualified name) match.
        /// </summary>
        public static bool IsHostMatch(Uri uri, Uri otherUri)
        {
            if (!uri.IsAbsoluteUri || !otherUri.IsAbsoluteUri)
                return false;
            string host = uri.Host, otherHost = otherUri.Host;
            if (String.Equals(host, otherHost, StringComparison.OrdinalIgnoreCase))
                return true;
            if (IsLocal(host) && IsLocal(otherHost))
                return true;
            return !uri.HostNameType.Equals(UriHostNameType.IPv4) && !otherUri.HostNameType.Equals(UriHostNameType.IPv4) &&
                   String.Equals(host.Split('.')[0], otherHost.Split('.')[0], StringComparison.OrdinalIgnoreCase) &&
                   (host.IndexOf('.') < 0 || otherHost.IndexOf('.') < 0);
        }

        /// <summary>Compares URIs by their full text, ignoring case.</summary>
        public static readonly IEqualityComparer<Uri> UriComparer = new UriTextComparer();

        /// <summary>The last path segment, unescaped, without its extension.</summary>
        public static string ItemName(this Uri uri)
        {
            return System.IO.Path.GetFileNameWithoutExtension(ItemNameWithExtension(uri));
        }

        /// <summary>The last path segment, unescaped.</summary>
        public static string ItemNameWithExtension(this Uri uri)
        {
            string path = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
            path = path.TrimEnd('/');
            return Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
        }

        /// <summary>The URI without its last path segment.</summary>
        public static Uri ParentUri(this Uri uri)
        {
            string text = uri.GetLeftPart(UriPartial.Path).TrimEnd('/');
            int slash = text.LastIndexOf('/');
            return slash <= uri.GetLeftPart(UriPartial.Authority).Length ? new Uri(uri.GetLeftPart(UriPartial.Authority) + "/") : new Uri(text.Substring(0, slash));
        }

        private class UriTextComparer : IEqualityComparer<Uri>
        {
            public bool Equals(Uri x, Uri y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;
                return String.Equals(x.ToString(), y.ToString(), StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(Uri obj) { return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.ToString()); }
        }

        /// <summary>IsHostMatch for two host names.</summary>
        public static bool IsHostMatch(string host, string otherHost)
        {
            Uri uri, otherUri;
            return Uri.TryCreate("http://" + host, UriKind.Absolute, out uri) &&
                   Uri.TryCreate("http://" + otherHost, UriKind.Absolute, out otherUri) &&
                   IsHostMatch(uri, otherUri);
        }

        /// <summary>Same host (IsHostMatch) and same scheme, port and path (IsPathMatch).</summary>
        public static bool IsUriMatch(Uri uri, Uri otherUri)
        {
            return uri != null && otherUri != null && IsHostMatch(uri, otherUri) && IsPathMatch(uri, otherUri);
        }

        private static bool IsLocal(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host.Trim('[', ']'), out address))
                return IPAddress.IsLoopback(address);
            string shortName = host.Split('.')[0];
            return String.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) ||
                   String.Equals(shortName, LocalHostName.Split('.')[0], StringComparison.OrdinalIgnoreCase);
        }
    }
}
