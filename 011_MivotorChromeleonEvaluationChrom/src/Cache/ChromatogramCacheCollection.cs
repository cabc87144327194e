/*
 * Routes chromatogram cache operations to a cache chosen per sequence. When no cache is registered
 * it falls back to a default cache, which starts as the null cache and cannot be set to null.
 * GetCache does the lookup that WriteChromatogramsToCache relies on. UnregisterCacheWrite is sent
 * to every registered cache and to the default. Dispose disposes the caches that implement
 * IDisposable and returns the collection to its initial state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache {
  internal class ChromatogramCacheCollection : IChromatogramCacheCollection, IDisposable {
    [NotNull]
    private IChromatogramCache m_DefaultCache = NullChromatogramCache.Instance;

    [NotNull]
    private readonly Dictionary<Data.ISequence, IChromatogramCache> m_Caches
      = new Dictionary<Data.ISequence, IChromatogramCache>();

    public IChromatogramCache DefaultCache {
      get {
        Debug.Assert(m_DefaultCache != null);
        return m_DefaultCache;
      }
      set {
        if (value == null) {
          throw new ArgumentNullException("value");
        }
        m_DefaultCache = value;
      }
    }

    /// <summary>
    /// Registering again for the same sequence replaces the earlier cache without disposing it.
    /// </summary>
    public void RegisterCache(Data.ISequence sequence, IChromatogramCache cache) {
      if (sequence == null) {
        throw new ArgumentNullException("sequence");
      }
      if (cache == null) {
        throw new ArgumentNullException("cache");
      }
      m_Caches[sequence] = cache;
    }

    public void UnregisterCache(Data.ISequence sequence) {
      if (sequence == null) {
        throw new ArgumentNullException("sequence");
      }
      m_Caches.Remove(sequence);
    }

    /// <summary>
    /// A null sequence, or one with no registration, yields the default cache. Since neither the
    /// default nor any registered cache can be null, the result is never null.
    /// </summary>
    [Pure]
    public IChromatogramCache GetCache(Data.ISequence sequence) {
      IChromatogramCache result;
      if (sequence != null && m_Caches.TryGetValue(sequence, out result)) {
        return result;
      }
      return DefaultCache;
    }

    public void WriteChromatogramsToCache(Data.ISequence sequence, Func<int, int, bool> progress) {
      GetCache(sequence).WriteChromatogramsToCache(progress);
    }

    public void UnregisterCacheWrite(ICacheableChromatogram cacheableChromatogram) {
      if (cacheableChromatogram == null) {
        throw new ArgumentNullException("cacheableChromatogram");
      }
      // The collection does not track which cache a chromatogram was queued on, so every
      // registered cache and then the default are told to drop it.
      foreach (var cache in m_Caches.Values) {
        cache.UnregisterCacheWrite(cacheableChromatogram);
      }
      DefaultCache.UnregisterCacheWrite(cacheableChromatogram);
    }

    /// <summary>
    /// After this, the map is empty and the default is the null cache again, so the collection can
    /// be used once more.
    /// </summary>
    public void Dispose() {
      foreach (var cache in m_Caches.Values) {
        DisposeIfPossible(cache);
      }
      m_Caches.Clear();

      DisposeIfPossible(DefaultCache);
      DefaultCache = NullChromatogramCache.Instance;
    }

    private static void DisposeIfPossible(IChromatogramCache cache) {
      var disposableCache = cache as IDisposable;
      if (disposableCache != null) {
        disposableCache.Dispose();
      }
    }
  }
}
