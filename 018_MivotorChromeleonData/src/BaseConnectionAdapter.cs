/*
 * Abstract base for connection adapters: it requires a non-null ItemCache at construction, leaves
 * loading of children, data, audit trail and history to subclasses, reports prefetching as
 * unsupported by default, and implements the standard dispose pattern through a disposed flag.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    abstract class BaseConnectionAdapter : IConnectionAdapter
    {
        public abstract IEnumerable<DataItemInfo> LoadChildren(IParentItem parentItem);
        public abstract void LoadData(IDataItem item);
        public abstract IList<IItemAuditTrailEntry> LoadItemAuditTrail(IDataItem item);
        public abstract IEnumerable<ICm6HistoryEntry> LoadCm6History(IDataItem item);

        private ItemCache m_Cache;
        private bool m_Disposed;

        protected BaseConnectionAdapter(ItemCache cache)
        {
            // Rejecting null here means Cache never returns null, since m_Cache is only assigned
            // in this constructor.
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }
            m_Cache = cache;
        }

        public ItemCache Cache
        {
            get { return m_Cache; }
        }

        /// <summary>
        /// Throws by default, consistent with CanPrefetchData returning false here.
        /// </summary>
        public virtual void LoadPreFetchedData(IParentItem parent, IList<IDataItem> children)
        {
            throw new NotSupportedException();
        }

        public virtual bool CanPrefetchData
        {
            get { return false; }
        }


        protected bool Disposed
        {
            get { return m_Disposed; }
            set { m_Disposed = value; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless at this level.
            if (!m_Disposed)
            {
                m_Disposed = true;
            }
        }
    }
}
