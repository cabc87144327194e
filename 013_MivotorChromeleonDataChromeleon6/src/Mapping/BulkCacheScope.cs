/*
 * Keeps the current thread's BulkCache in a thread-static slot. The outermost scope creates and
 * finally disposes the cache, while nested scopes reuse it; scopes must be disposed in reverse
 * order of creation.
 */
using System;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal class BulkCacheScope : IDisposable
    {
        [ThreadStatic]
        private static BulkCache s_CurrentScope;

        private readonly bool m_DisposeCache;
        private readonly BulkCache m_Previous;

        public BulkCacheScope()
        {
            m_Previous = CurrentScope;
            // A nested scope leaves m_DisposeCache false, so only the outermost scope releases the
            // shared cache.
            if (m_Previous == null)
            {
                CurrentScope = new BulkCache();
                m_DisposeCache = true;
            }
        }

        public static BulkCache CurrentScope
        {
            get { return s_CurrentScope; }
            private set { s_CurrentScope = value; }
        }

        public void Dispose()
        {
            if (m_DisposeCache)
            {
                CurrentScope.Dispose();
            }

            // Restoring the previous value gives null again after the outermost scope closes.
            CurrentScope = m_Previous;
        }
    }
}
