using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Provides information about whether and in which mounted x-vault sequence an sequence item, its child sequence items
    /// or items used by sequences are mounted.
    /// </summary>
    internal interface ISequenceItemIdMap
    {
        /// <summary>
        /// Exposes the map as a plain Guid-to-Guid dictionary. This is the same shape
        /// ITxpServiceCache stores through SetOrUpdateItemIdItemIdMapToCache.
        /// </summary>
        IDictionary<Guid, Guid> ToDictionary();

        /// <summary>
        /// If the item is mounted, the item id must match the mount-replica-item id.
        /// </summary>
        /// <param name="itemId">Id of potentially mounted item (sequence, its child sequence items or items used by sequences).</param>
        bool ContainsKey(Guid itemId);
    }
}
