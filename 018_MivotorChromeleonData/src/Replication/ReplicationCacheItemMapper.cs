using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    /// Gets replicated items through the item cache of a data vault connection.
    /// </summary>
    internal class ReplicationCacheItemMapper : IReplicationCacheItemMapper
    {
        private readonly DbConnectionAdapter m_DbConnectionAdapter;

        public ReplicationCacheItemMapper(DbConnectionAdapter dbConnectionAdapter)
        {
            if (dbConnectionAdapter == null)
            {
                throw new ArgumentNullException("dbConnectionAdapter");
            }

            m_DbConnectionAdapter = dbConnectionAdapter;
        }

        /// <summary>
        /// The current version of the item, loaded through the mapper of its type; null if the
        /// vault holds no such item.
        /// </summary>
        public IDataItem GetLatestVersionOfItem(Guid itemId, ItemTypeId itemTypeId)
        {
            Type interfaceType = ItemTypeCollection.KnownTypes[itemTypeId].InterfaceType;
            return m_DbConnectionAdapter.ItemAdapter(interfaceType).GetItem(itemId, DataItem.CurrentVersionTransactionNumber);
        }
    }
}
