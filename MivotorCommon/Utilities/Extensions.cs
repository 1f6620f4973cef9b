using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

namespace Mivotor.Common.Utilities
{
    public static class Extensions
    {
        /// <summary>A copy of the sequence as a new list; a null sequence gives null or an empty list.</summary>
        public static List<T> SafeToList<T>(this IEnumerable<T> source, bool nullForNull)
        {
            if (source == null)
                return nullForNull ? null : new List<T>();
            return source.ToList();
        }

        public static string ToDelimitedString(this IEnumerable<string> source, string separator)
        {
            return String.Join(separator, source);
        }

        public static void AddMany<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            foreach (var pair in pairs)
            {
                dictionary.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>Sets the client certificate the factory's channels present.</summary>
        public static void SetCertificate<T>(this ChannelFactory<T> factory, X509Certificate2 certificate)
        {
            factory.Credentials.ClientCertificate.Certificate = certificate;
        }
    }
}
