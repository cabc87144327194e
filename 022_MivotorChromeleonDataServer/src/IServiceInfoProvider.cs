using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Interface for obtaining access to a <see cref="ServiceInfo" /> instance used to publish the vault in discovery
    /// and provide connection information for clients.
    /// </summary>
    internal interface IServiceInfoProvider
    {
        /// <summary>
        /// Creates a Discover ServiceInfo instance needed to publish the data vault in discovery and make it known to clients.
        /// </summary>
		ServiceInfo CreateDiscoveryServiceInfo(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb);
    }
}
