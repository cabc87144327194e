using System;
using System.Linq;
using System.Xml.Linq;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
    /// <summary>
    ///  Contains extension methods for <see cref="Discovery.Interfaces.IDiscoveryAccess"/>.
    /// </summary>
    public static class DiscoveryExtensions
    {
        /// <summary>
        /// Returns the first service data of the provided <see cref="Discovery.Interfaces.ServiceType"/> registered for the specified host.
        /// </summary>
        /// <param name="discoveryAccess">The discovery access.</param>
        /// <param name="type">The <see cref="Discovery.Interfaces.ServiceType"/>.</param>
        /// <param name="hostName">Host name of the service provider to search for.</param>
        /// <returns>The first available service data of the provided <see cref="Discovery.Interfaces.ServiceType"/> and host.</returns>
        public static XElement GetServiceData(this IDiscoveryAccess discoveryAccess, ServiceType type, string hostName)
        {
            if (discoveryAccess == null)
            {
                throw new ArgumentNullException("discoveryAccess");
            }
            // An empty host name is rejected the same way as null, so callers see
            // ArgumentNullException for both.
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentNullException("hostName");
            }

            var services = discoveryAccess.GetServices(type);
            // Only the first service whose name matches the host is used; any later matches are
            // ignored, and matching rules live in UriHelper.IsHostMatch.
            var service = services.FirstOrDefault(x => UriHelper.IsHostMatch(x.Name, hostName));
            // No matching service is not an error: callers receive null and must check for it.
            if (service == null)
            {
                return null;
            }
            return service.ServiceData;
        }
    }
}
