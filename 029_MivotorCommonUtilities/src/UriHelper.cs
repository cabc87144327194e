using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Host name helpers.
    /// </summary>
    public static class UriHelper
    {
        private static readonly Dictionary<string, IPAddress[]> s_DnsCache = new Dictionary<string, IPAddress[]>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> s_FixedHostNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The host name of this computer.
        /// </summary>
        public static string LocalHostName
        {
            get { return Dns.GetHostName(); }
        }

        /// <summary>
        /// The host part of an address such as "net.tcp://host:1325/path"; an address that is no
        /// URI is taken as a host name already.
        /// </summary>
        public static string GetDnsSafeHostName(string address)
        {
            Uri uri;
            return Uri.TryCreate(address, UriKind.Absolute, out uri) ? uri.DnsSafeHost : address;
        }

        /// <summary>True when the host of the URI is this computer.</summary>
        public static bool IsHostLocal(this Uri uri)
        {
            return uri != null && IsHostLocal(uri.Host);
        }

        /// <summary>
        /// True when the host names this computer: its name (short or fully qualified),
        /// "localhost", "." or one of its addresses.
        /// </summary>
        public static bool IsHostLocal(this string host)
        {
            if (string.IsNullOrEmpty(host))
                return false;
            if (host == "." || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
                return true;
            var localName = LocalHostName;
            if (string.Equals(host, localName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return true;
            var domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            if (!string.IsNullOrEmpty(domain) && string.Equals(host, localName + "." + domain, StringComparison.OrdinalIgnoreCase))
                return true;
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
            {
                if (IPAddress.IsLoopback(address))
                    return true;
                try
                {
                    return Dns.GetHostAddresses(localName).Contains(address);
                }
                catch (System.Net.Sockets.SocketException)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>How this computer's name is given to others.</summary>
        public static NetworkNamePolicy NamePolicy { get; set; }

        /// <summary>This computer's name as <see cref="NamePolicy"/> asks for it.</summary>
        public static string NetworkAppropriateLocalHostName
        {
            get
            {
                switch (NamePolicy)
                {
                    case NetworkNamePolicy.UseNetBiosNames:
                        return Environment.MachineName;
                    case NetworkNamePolicy.UseFullyQualifiedNames:
                        var domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                        return string.IsNullOrEmpty(domain) ? LocalHostName : LocalHostName + "." + domain;
                    default:
                        return LocalHostName;
                }
            }
        }

        /// <summary>
        /// True when both name the same host: the same name (ignoring case), a short name and its
        /// fully qualified form, or both this computer. Addresses are reduced to their host first.
        /// </summary>
        public static bool IsHostMatch(this string left, string right)
        {
            left = GetDnsSafeHostName(left);
            right = GetDnsSafeHostName(right);
            if (string.IsNullOrEmpty(left) || string.IsNullOrEmpty(right))
                return false;
            if (string.Equals(left, right, StringComparison.OrdinalIgnoreCase))
                return true;
            IPAddress address;
            if (!IPAddress.TryParse(left, out address) && !IPAddress.TryParse(right, out address)
                && (left.IndexOf('.') < 0 || right.IndexOf('.') < 0)
                && string.Equals(left.Split('.')[0], right.Split('.')[0], StringComparison.OrdinalIgnoreCase))
                return true;
            return IsHostLocal(left) && IsHostLocal(right);
        }

        /// <summary>True when both addresses have the same scheme, port and path and a matching host.</summary>
        public static bool IsUriMatch(this Uri left, Uri right)
        {
            if (left == null || right == null)
                return left == right;
            if (!left.IsAbsoluteUri || !right.IsAbsoluteUri)
                return string.Equals(left.OriginalString, right.OriginalString, StringComparison.OrdinalIgnoreCase);
            return string.Equals(left.Scheme, right.Scheme, StringComparison.OrdinalIgnoreCase)
                && left.Port == right.Port
                && string.Equals(left.AbsolutePath, right.AbsolutePath, StringComparison.OrdinalIgnoreCase)
                && IsHostMatch(left.Host, right.Host);
        }

        /// <summary>True when the list holds an address that matches <paramref name="uri"/> as <see cref="IsUriMatch"/> compares them.</summary>
        public static bool ContainsUri(this IEnumerable<Uri> uris, Uri uri)
        {
            return uris.Any(item => IsUriMatch(item, uri));
        }

        /// <summary>
        /// The text as a URI of the kind; null where it is none (e.g. a plain item name where an absolute
        /// link is asked for). An absolute URI names its scheme: a rooted path is no link.
        /// </summary>
        public static Uri ConvertToUri(string text, UriKind uriKind)
        {
            Uri uri;
            if (string.IsNullOrEmpty(text) || !Uri.TryCreate(text, uriKind, out uri))
                return null;
            if (uri.IsAbsoluteUri && !text.StartsWith(uri.Scheme + ":", StringComparison.OrdinalIgnoreCase))
                return null;
            return uri;
        }

        /// <summary>The address as a URI; a local host is given the name <see cref="NamePolicy"/> asks for.</summary>
        public static Uri CreateNetworkAppropriateUri(string address)
        {
            Uri uri;
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
                return new Uri(address, UriKind.RelativeOrAbsolute);
            if (!IsHostLocal(uri.Host) || uri.HostNameType != UriHostNameType.Dns)
                return uri;
            return new UriBuilder(uri) { Host = NetworkAppropriateLocalHostName }.Uri;
        }

        /// <summary>
        /// True where look-ups that the caller does not wait for run in the background (the desktop client sets it at
        /// start); otherwise every look-up finishes before the call returns.
        /// </summary>
        public static bool AsyncCaching { get; set; }

        /// <summary>
        /// Looks up the addresses of the hosts not looked up yet, so that later connections do not
        /// look the same host up in parallel; waits for the lookups when <paramref name="wait"/> or while
        /// <see cref="AsyncCaching"/> is off.
        /// </summary>
        public static void CacheDnsHostEntries(IEnumerable<string> hosts, bool wait)
        {
            List<string> missing;
            lock (s_DnsCache)
                missing = hosts.Where(host => !string.IsNullOrEmpty(host) && !s_DnsCache.ContainsKey(host)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            if (missing.Count == 0)
                return;
            WaitCallback lookup = state =>
            {
                foreach (var host in missing)
                {
                    IPAddress[] addresses;
                    try
                    {
                        addresses = Dns.GetHostAddresses(host);
                    }
                    catch (System.Net.Sockets.SocketException)
                    {
                        addresses = new IPAddress[0];
                    }
                    lock (s_DnsCache)
                        s_DnsCache[host] = addresses;
                }
            };
            if (wait || !AsyncCaching)
                lookup(null);
            else
                ThreadPool.QueueUserWorkItem(lookup);
        }

        /// <summary>Compares addresses as <see cref="IsUriMatch"/> does (keys of lists of items by address).</summary>
        public static IEqualityComparer<Uri> UriComparer { get; } = new UriMatchComparer();

        private sealed class UriMatchComparer : IEqualityComparer<Uri>
        {
            public bool Equals(Uri left, Uri right)
            {
                return IsUriMatch(left, right);
            }

            public int GetHashCode(Uri uri)
            {
                // The host is left out: a short name and its full form match.
                if (uri == null)
                    return 0;
                return uri.IsAbsoluteUri
                    ? StringComparer.OrdinalIgnoreCase.GetHashCode(uri.Scheme + ":" + uri.Port + uri.AbsolutePath)
                    : StringComparer.OrdinalIgnoreCase.GetHashCode(uri.OriginalString);
            }
        }

        /// <summary>The DNS entry of a host name or address; null where it cannot be resolved.</summary>
        public static IPHostEntry DnsHostEntry(string host)
        {
            if (string.IsNullOrEmpty(host))
                return null;
            try
            {
                return Dns.GetHostEntry(host);
            }
            catch (System.Net.Sockets.SocketException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, IPHostEntry> s_HostEntries =
            new System.Collections.Concurrent.ConcurrentDictionary<string, IPHostEntry>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The DNS entry of the host, resolved once and kept for the process (refresh resolves it
        /// again); null where it cannot be resolved (nothing is kept then).
        /// </summary>
        public static IPHostEntry CacheDnsHostEntry(this string host, bool refresh)
        {
            if (string.IsNullOrEmpty(host))
                return null;
            IPHostEntry entry;
            if (!refresh && s_HostEntries.TryGetValue(host, out entry))
                return entry;
            entry = DnsHostEntry(host);
            if (entry != null)
                s_HostEntries[host] = entry;
            return entry;
        }

        /// <summary>The host name without its domain ("lab01" of "lab01.example.com"); an address stays as it is.</summary>
        public static string NonQualifiedName(string host)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(host) || IPAddress.TryParse(host, out address))
                return host;
            return host.Split('.')[0];
        }

        /// <summary>Registers host names given in full, which need no look-up of their canonical form.</summary>
        public static void AddFixedHostNames(params string[] hostNames)
        {
            lock (s_FixedHostNames)
            {
                foreach (var hostName in hostNames.Where(name => !string.IsNullOrEmpty(name)))
                    s_FixedHostNames.Add(hostName);
            }
        }
    }
}
