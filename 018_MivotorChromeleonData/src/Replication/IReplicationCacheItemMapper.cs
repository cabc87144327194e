using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal interface IReplicationCacheItemMapper
    {
        /// <summary>
        /// Gets the item with itemId and itemTypeId from cache, its versions, and its
        /// children and their versions.
        /// </summary>
        IDataItem GetLatestVersionOfItem(Guid itemId, ItemTypeId itemTypeId);
    }
}
