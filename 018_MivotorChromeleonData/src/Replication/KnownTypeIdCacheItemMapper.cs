/*
 * Exposes one CacheItemMapper through the ICacheItemMapper interface by passing each item lookup
 * straight to it.
 */
using System;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal class KnownTypeIdCacheItemMapper : ICacheItemMapper
    {
        private readonly CacheItemMapper m_ItemAdapter;

        public KnownTypeIdCacheItemMapper( CacheItemMapper itemAdapter )
        {
            m_ItemAdapter = itemAdapter;
        }

        /// <summary>
        /// Returns whatever the wrapped mapper returns, with no check or fallback of its own.
        /// </summary>
        public IDataItem GetItem(Guid itemId, long currentVersionTransactionNumber)
        {
            return m_ItemAdapter.GetItem(itemId, currentVersionTransactionNumber);
        }
    }
}
