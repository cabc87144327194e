/*
 * Resolves discovery data for a data vault from its URI.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication
{
    using System;

    public interface IDataVaultUriDiscovery
    {
        DataVaultDiscoveryData GetDataVaultDiscoveryData(Uri dataVaultUri);
    }
}
