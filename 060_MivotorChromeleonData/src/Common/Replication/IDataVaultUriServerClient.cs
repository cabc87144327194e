/*
 * Queries the data layer version reported for a requested data vault URL.
 */
using System;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    internal interface IDataVaultUriServerClient
    {
        Version GetDataVaultDataLayerVersion(Uri requestedDataVaultUrl);
    }
}
