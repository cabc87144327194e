using System;
using System.Threading;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Sets the cache to be used by the current thread. See Current.
    /// </summary>
    public class CacheScope : IDisposable
    {
        private ItemCache m_PreviousCache;
        private Thread m_ScopeThread;
        private bool m_Disposed = false;

        /// <summary>
        /// The previous cache is saved before switching, so nested scopes restore in reverse order
        /// when each is disposed.
        /// </summary>
        public CacheScope(ItemCache cache)
        {
            // The owning thread is recorded because Current is per thread and only this thread may
            // restore it.
            m_ScopeThread = Thread.CurrentThread;
            m_PreviousCache = ItemCache.Current;
            ItemCache.Current = cache;
        }

        #region IDisposable Members

        /// <summary>
        /// May throw InvalidOperationException if dispose is called in any thread other than
        /// the one which created the scope.
        /// </summary>
        public void Dispose()
        {
            if (!m_Disposed)
            {
                // Restoring from another thread would overwrite that thread's cache, so it is
                // refused.
                if (!ReferenceEquals(m_ScopeThread, Thread.CurrentThread))
                {
                    throw new InvalidOperationException("A scope must not be disposed in a thread it does not belong to.");
                }

                ItemCache.Current = m_PreviousCache;
                // Set only after restoring, so a second Dispose does nothing.
                m_Disposed = true;
            }
        }

        #endregion
    }
}
