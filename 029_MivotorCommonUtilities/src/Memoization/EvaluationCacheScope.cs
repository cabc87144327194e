/*
 * Installs a cache as the current thread's EvaluationCache for the scope's lifetime and restores
 * the previous one on Dispose. Dispose is explicit, so it is reached through using or an
 * IDisposable cast.
 */
using System;

namespace Mivotor.Common.Utilities.Memoization
{
    public class EvaluationCacheScope : IDisposable
    {

        public EvaluationCacheScope()
        {
            // If a cache is already active, it is kept, so nested scopes share entries. Scopes
            // must be disposed on the creating thread in reverse order, or a stale previous cache
            // is restored.
            Previous = EvaluationCache.Current;
            if (Previous is NullEvaluationCache)
            {
                // Only replace null caches. if there's already an active cache, don't destroy the cache.
                EvaluationCache.Current = new InMemoryEvaluationCache();
            }
                
        }

        public EvaluationCacheScope(IEvaluationCache cache)
        {
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }

            Previous = EvaluationCache.Current;
            EvaluationCache.Current = cache;
        }

        void IDisposable.Dispose()
        {
            EvaluationCache.Current = Previous;
        }

        private IEvaluationCache Previous { get; set; }
    }
}
