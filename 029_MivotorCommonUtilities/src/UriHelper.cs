using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Host name helpers.
    /// </summary>
    public static class UriHelper
    {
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

        /// <summary>
        /// True when the host names this computer: its name (short or fully qualified),
        /// "localhost", "." or one of its addresses.
        /// </summary>
        public static bool IsHostLocal(string host)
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
    }
}
