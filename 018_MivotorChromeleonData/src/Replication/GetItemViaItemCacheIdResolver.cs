/*
 * Resolves an item id and type to the latest stored version of that item through a replication
 * cache mapper over the given database connection. The mapper is created on the first lookup and
 * then reused. Any exception during the lookup is logged and turned into a null result, so callers
 * cannot tell a failure from a missing item.
 */
using System;
using Mivotor.Chromeleon.Data.Common;
using JetBrains.Annotations;
using log4net;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal class GetItemViaItemCacheIdResolver : IItemIdResolver
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(GetItemViaItemCacheIdResolver));

        private readonly DbConnectionAdapter m_DbConnectionAdapter;

        private ReplicationCacheItemMapper m_ReplicationCacheItemMapper;

        public GetItemViaItemCacheIdResolver([NotNull] DbConnectionAdapter dbConnectionAdapter)
        {
            if (dbConnectionAdapter == null)
            {
                throw new ArgumentNullException("dbConnectionAdapter");
            }

            m_DbConnectionAdapter = dbConnectionAdapter;
        }

        private IReplicationCacheItemMapper ReplicationCacheItemMapper
        {
            // Created lazily, so constructing the resolver does not build the mapper.
            get { return m_ReplicationCacheItemMapper ?? (m_ReplicationCacheItemMapper = new ReplicationCacheItemMapper(m_DbConnectionAdapter)); }
        }

        public IDataItem Resolve(Guid itemId, ItemTypeId itemTypeId)
        {
            IDataItem dataItem;
            return TryGetItem(itemId, itemTypeId, out dataItem) ? dataItem : null;
        }

        private bool TryGetItem(Guid itemId, ItemTypeId itemTypeId, out IDataItem dataItem)
        {
            var gotDataItem = false;
            dataItem = null;
            try
            {
                dataItem = ReplicationCacheItemMapper.GetLatestVersionOfItem(itemId, itemTypeId);
                // A null from the mapper counts as not found, so Resolve returns null without
                // logging.
                gotDataItem = dataItem != null;
            }
            catch (Exception e)
            {
                var errorMsg = "Error getting item of item id [" + itemId + "]";
                s_Log.Error(errorMsg, e);
            }

            return gotDataItem;
        }
    }
}
