using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Registers and deregisters a host in the discovery service; both methods report success as a
    /// bool.
    /// </summary>
    internal interface IDataVaultServerHostsPublisher
    {
        /// <summary>
        /// Register the datasource in the discovery service (for all endpoints).
        /// </summary>
        bool RegisterInDiscovery(IDataServiceHost dataServiceHost, bool forcePublishFromDatabase);

        /// <summary>
        /// Unregisters the datasource in the discovery service.
        /// </summary>
        /// <returns>True if successful, false if not.</returns>
        bool DeregisterFromDiscovery(IDataServiceHost dataServiceHost);
    }
}
