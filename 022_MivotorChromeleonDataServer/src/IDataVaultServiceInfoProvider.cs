using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Vault info provider that also exposes raw-file information for discovery.
    /// </summary>
    internal interface IDataVaultServiceInfoProvider :
        IDataServiceHostInfoProvider,
        IServiceInfoProvider
    {
        /// <summary>
        /// The <see cref="DiscoveryRawFileInfo" /> object is provided by the hosted DataService and discovery is notified of
        /// the existence of a DocumentVault. Needed to implement <see cref="ISchemaService" /> in discovery.
        /// </summary>
        /// <remarks>
        /// In earlier versions this was based on the existence of DocumentVault extensions (which was also
        /// a metaphor for the notion of DocX (DocumentVault owns Chromeleon data)). This whole concept with the RDB did not
        /// fully work out and was dropped. We consequently still provide the percolation layer for vaults by discovery however
        /// there is no client and no distributor which consumes this information.
        /// </remarks>
        DiscoveryRawFileInfo RawFileInfo { get; }
    }
}
