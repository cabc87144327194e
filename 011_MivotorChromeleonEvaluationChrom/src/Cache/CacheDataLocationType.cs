/*
 * Declares the caching contracts for chromatograms: a cache mode, a data-location kind, a
 * cacheable chromatogram that exposes its dependency hashes and model, a per-sequence cache, the
 * cached data that cache hands back, and a collection that maps sequences to caches. The cache
 * interface pairs RegisterCacheWrite, IsRegisteredForCacheWrite and UnregisterCacheWrite with
 * WriteChromatogramsToCache, which takes a progress callback. The DISABLE_CACHING symbol defined
 * at the top applies only to this file.
 */
#define DISABLE_CACHING

using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
  internal enum CacheDataLocationType
  {
    None,
    Injection,
    Chromatogram
  }

  /// <summary>
  /// Chromatogram cache mode.
  /// </summary>
  /// <seealso cref="IChromatogramCacheCollection.DefaultCache"/>
  public enum ChromatogramCacheMode
  {
    /// <summary>
    /// Caching is disabled.
    /// </summary>
    Disabled,
    /// <summary>
    /// Readonly access to the cache.
    /// </summary>
    ReadOnly,
    /// <summary>
    /// Read/write access to cache.
    /// </summary>
    ReadWrite,
  }

  interface ICacheableChromatogram : ICacheDataProperty
  {
    BlobDictionaryKey LocalId {get;}
    /// <summary>
    /// The hash version is a parameter, so one chromatogram can compute hashes for more than one
    /// version.
    /// </summary>
    DependencyHashSet ComputeDependencyHashes(Version hashVersion);

    // Model update
    ChromatogramModel Model {get;}
    void UpdateModelIfRequired();
    ISequence AssociatedSequence {get;}
    IInjection AssociatedInjection {get;}

    bool IsCachingDisabled {set;get;}
    DetectionParametersLocation DetectionSettings {get;}

    DependencyHash PeakListDependencyHash { get;}
    DependencyHash PrimaryResultsDependencyHash { get; }
    DependencyHash ComponentMatchDependencyHash { get; }
  }

  interface IChromatogramCache
  {
    ChromatogramCacheStatistics Statistics { get; }
    ChromatogramCacheMode Mode { get; }
    int NumberOfCacheWriteRegistrations {get;}

    /// <summary>
    /// The result implements IDisposable, so whoever receives it is responsible for disposing it.
    /// </summary>
    IChromatogramCacheData GetCachedData(ICacheableChromatogram cacheableChromatogram);
    void WriteChromatogramsToCache(Func<int, int, bool> progress);
    void RegisterCacheWrite(ICacheableChromatogram cacheableChromatogram);
    bool IsRegisteredForCacheWrite(ICacheableChromatogram cacheableChromatogram);
    void UnregisterCacheWrite(ICacheableChromatogram cacheableChromatogram);
    void PrecomputeCacheableChromatograms(IInjection injection);
  }

  interface IChromatogramCacheData : IDisposable
  {
    /// <summary>
    /// Mirrors the three stage hashes that ICacheableChromatogram exposes.
    /// </summary>
    DependencyHash PeakListHash { get; }
    DependencyHash PrimaryResultsHash { get; }
    DependencyHash ComponentMatchHash { get; }
    CobraCacheData CobraCacheData { get; }

    void CopyTo(ChromatogramModel model);
  }

  interface IChromatogramCacheCollection
  {
    /// <summary>
    /// Settable default that sits beside the per-sequence caches added by RegisterCache and removed
    /// by UnregisterCache.
    /// </summary>
    IChromatogramCache DefaultCache {get; set;}

    void WriteChromatogramsToCache(ISequence sequence,Func<int, int, bool> progress);
    void RegisterCache(ISequence sequence, IChromatogramCache chromatogramCache);
    void UnregisterCache(ISequence sequence);
    IChromatogramCache GetCache(ISequence sequence);

    void UnregisterCacheWrite(ICacheableChromatogram cacheableChromatogram);
  }
}
