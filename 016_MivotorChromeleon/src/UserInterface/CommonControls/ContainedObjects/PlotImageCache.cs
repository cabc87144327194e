/*
 * Keeps plot images in a binary data cache as serialized byte arrays, keyed by the string form of
 * a PlotCacheKey. Get turns stored bytes back into an item, Set serializes an item and stores it,
 * and Remove drops one key or a batch of keys. Each lookup, store and removal catches and ignores
 * exceptions, so a failure shows up as a miss or a no-op. Dispose releases the underlying cache
 * once.
 */
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    internal class PlotImageCache : IDisposable
    {
        private readonly Mivotor.Chromeleon.Data.Common.Caching.BinaryDataCache m_Cache = new Data.Common.Caching.BinaryDataCache();
        private bool m_Disposed;

        public PlotImageCache()
        {
        }

        public PlotImageCacheItem Get(PlotCacheKey key)
        {
            try
            {
                // The cache is keyed by key.ToString(), so two keys with equal string forms share
                // one entry.
                byte[] data = m_Cache.Get(key.ToString());
                // Null or zero-length data counts as a miss and falls through to return null.
                if ((data != null) && (data.Length > 0))
                    return PlotImageCacheItem.Deserialize(data);
            }
            catch
            {
            }
            return null;
        }

        public void Set(PlotCacheKey key, PlotImageCacheItem item)
        {
            try
            {
                byte[] data = item.Serialize();
                // An item that serializes to null or zero bytes is not stored, so any earlier
                // entry for that key stays.
                if ((data != null) && (data.Length > 0))
                    m_Cache.Set(key.ToString(), data);
            }
            catch
            {
            }
        }

        public void Remove(PlotCacheKey key)
        {
            try
            {
                m_Cache.Remove(key.ToString());
            }
            catch
            {
            }
        }

        public void Remove(IEnumerable<PlotCacheKey> keys)
        {
            try
            {
                // All keys become strings in one list for a single bulk removal; a null sequence
                // throws here and is ignored.
                m_Cache.Remove((from item in keys
                                select item.ToString()).ToList());
            }
            catch
            {
            }
        }

        protected bool Disposed
        {
            get
            {
                lock (this)
                {
                    return m_Disposed;
                }
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                // The flag makes repeated Dispose calls do nothing, and the lock orders this with
                // reads of Disposed.
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_Cache.Dispose();
            }
        }

        ~PlotImageCache()
        {
            // The finalizer passes false, so the managed cache is left alone here.
            Dispose(false);
        }

        protected void CheckDisposed()
        {
            if (Disposed)
                throw new ObjectDisposedException(ToString());
        }
    }
}
