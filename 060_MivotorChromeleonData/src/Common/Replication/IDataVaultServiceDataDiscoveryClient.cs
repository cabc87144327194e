/*
 * Discovery client that lists data vault servers, resolves host info and data vaults by name, and
 * reports the unavailability schedule of a discovered item. It also maps Guid ids to relative
 * integer ids and offers try-pattern lookups of server and vault discovery data by id.
 */
#region

using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;

#endregion

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    internal interface IDataVaultServiceDataDiscoveryClient
    {
        IEnumerable<DataItemInfo> GetDataVaultServers();
        IDataItemInfo GetDataVaultInfoFromDiscovery(IDataItemInfo hostInfo, string dataVaultName);
        /// <summary>
        /// The flag selects whether duplicate data vault entries in the list raise an exception.
        /// </summary>
        IEnumerable<DataItemInfo> GetDataVaultListFromDiscovery(IDataItemInfo hostInfo, bool throwExcetpionOnDuplicateDataVaultEntries);
        IDataItemInfo GetHostInfoFromDiscovery(string dnsSaveHostName);

        Guid InstanceId { get; }
        int GetOrCreateRelativeId(Guid id);
        UnavailabilitySchedule GetDataVaultUnavailability(IDataItemInfo dataItemInfo);
        bool TryGetDataVaultServerDiscoveryData(out DataVaultServerDiscoveryData serviceData, Guid id);
        bool TryGetDataVaultData(out DataVaultDiscoveryData discoveryData, Guid id);
    }
}
