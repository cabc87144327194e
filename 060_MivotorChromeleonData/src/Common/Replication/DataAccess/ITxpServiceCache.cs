using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Provides a shared caching mechanism for information which i
    /// /// is gathered by the txp-service of the executing x-vault by communicating with
    /// other x-vault txp services.  
    /// </summary>
    public interface ITxpServiceCache
    {
        /// <summary>
        /// Sets or updates the cache for mapping (Dictionary) the source item id of the sequence of certain x-vault (identified by its item id) to the item id mount within the x-vault.
        /// </summary>
        void SetOrUpdateItemIdItemIdMapToCache(Guid sequenceItemId, IDictionary<Guid, Guid> itemIdItemIdMap);

        /// <summary>
        /// Removes the cached source item id mount item id map of the sequence by its given item id.
        /// </summary>
        void RemoveCachedItemIdItemIdMap(Guid xVaultItemId);

        /// <summary>
        /// Gets or add the <see cref="DataVaultProperties"/> for the x-vault specified by its URL.
        /// </summary>
        DataVaultProperties GetOrAddCachedDataVaultProperties(Uri dataVaultUrl);

        /// <summary>
        /// Gets the new or cached x-vault sequence replication service.
        /// </summary>
        /// <remarks>
        /// Use for checking whether the remote service is yet supporting replicated x-vault sequences.
        /// </remarks>
        bool GetNewOrCachedSupportsReplicatedSequenceStatus(Uri dataVaultUrl);

        /// <summary>
        /// Try pattern: use result only when this returns true.
        /// </summary>
        bool GetLastKnownStatus(OperationTaskId operationTaskId, out OperationStatusResponse result);

        /// <summary>
        /// Caches the status for expirationTimeOut. After that a fresh status must be fetched.
        /// </summary>
        void SetLastKnownOperationStatus(OperationTaskId operationTaskId, OperationStatusResponse lastKnownStatus, TimeSpan expirationTimeOut);

        /// <summary>
        /// Returns cached discovery data for the URI, adding it on first request.
        /// </summary>
        DataVaultDiscoveryData GetOrAddDataVaultDiscoveryData(Uri dataVaultUri);

        /// <summary>
        /// Try pattern: mappedGuid is meaningful only when this returns true. The lookup is scoped
        /// to one sequence item's map.
        /// </summary>
        bool TryGetCachedMappedItemId(Guid sequenceItemId, Guid itemId, out Guid mappedGuid);

    }
}
