/*
 * Maps sequences, injections and chromatograms to their chromatogram cache, which is held per item
 * cache, and reads cache modes from application settings. Each lookup takes the DataItem's
 * ItemCache and gets or creates its IChromatogramCacheCollection, then asks that collection for
 * the cache of the relevant sequence. Items that are not a DataItem, or that have no ItemCache,
 * get the shared null collection. The collection is created on first access, and its default cache
 * is built from InitialDefaultCacheMode at that moment. Helpers also sum the lengths of cached
 * data over item trees.
 */
using System;
using System.Configuration;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;

using JetBrains.Annotations;

using log4net;

using PublicAPIAttribute = JetBrains.Annotations.PublicAPIAttribute;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
  public static class ChromatogramCacheManager
  {
    private const string DisabledModeString = "Disabled";
    private const string ReadOnlyModeString = "ReadOnly";
    private const string ReadWriteModeString = "ReadWrite";

    private static readonly ILog s_Log = LogManager.GetLogger(typeof(ChromatogramCacheManager));
    /// <summary>
    /// Read only when an item cache's collection is first created, so changing it later does not
    /// affect collections that already exist.
    /// </summary>
    private static ChromatogramCacheMode s_InitialDefaultCacheMode = ChromatogramCacheMode.ReadOnly;

    private static ILog Log { get { return s_Log; } }

    [PublicAPI]
    public static ChromatogramCacheMode InitialDefaultCacheMode
    {
      get { return s_InitialDefaultCacheMode; }
      set { s_InitialDefaultCacheMode = value; }
    }

    [PublicAPI]
    public static void SetCacheMode(ISequence sequence, ChromatogramCacheMode mode)
    {
      // CreateCache returns a new cache object for ReadOnly and ReadWrite; for Disabled it returns
      // the shared NullChromatogramCache instance.
      GetChromatogramCacheCollection(sequence).RegisterCache(sequence, CreateCache(mode));
    }

    [PublicAPI]
    public static void ClearCacheMode(ISequence sequence)
    {
      GetChromatogramCacheCollection(sequence).UnregisterCache(sequence);
    }

    [PublicAPI]
    public static ChromatogramCacheMode GetCacheMode(ISequence sequence)
    {
      return GetCacheMode(GetChromatogramCacheCollection(sequence).GetCache(sequence));
    }

    private static IChromatogramCache CreateCache(ChromatogramCacheMode mode)
    {
      switch (mode)
      {
        case ChromatogramCacheMode.Disabled:
          return NullChromatogramCache.Instance;
        case ChromatogramCacheMode.ReadOnly:
          // ReadOnly is the same data-item cache wrapped in a ReadOnlyChromatogramCache, so reads
          // go through to the item data.
          return new ReadOnlyChromatogramCache(new DataItemChromatogramCache());
        case ChromatogramCacheMode.ReadWrite:
          return new DataItemChromatogramCache();
        default:
          // Reached for any enum value other than the three named modes, such as a cast integer.
          throw new ArgumentOutOfRangeException("mode");
      }
    }

    private static ChromatogramCacheMode GetCacheMode(IChromatogramCache cache)
    {
      // A collection that has no cache for the sequence is reported as Disabled rather than
      // throwing.
      if (cache == null)
        return ChromatogramCacheMode.Disabled; // called from unit tests

      return cache.Mode;
    }

    private static IChromatogramCacheCollection GetChromatogramCacheCollection(IDataItem dataItem)
    {
      // Only a concrete DataItem exposes an ItemCache, and a null argument also yields null here,
      // so both fall through to the null collection.
      var item = dataItem as DataItem;
      
      if (item != null)
        return GetChromatogramCacheCollection(item.Cache);

      // called from unit tests
      return NullChromatogramCacheCollection.Instance;
    }

    private static IChromatogramCacheCollection GetChromatogramCacheCollection(ItemCache cache)
    {
      if (cache == null)
      {
        return NullChromatogramCacheCollection.Instance;
      }

      // A hard cast, so an object of another type stored in ChromatogramCache throws
      // InvalidCastException instead of being replaced.
      var collection = (ChromatogramCacheCollection)cache.ChromatogramCache;

      if (collection == null)
      {
        // first call -> initialize
        Log.InfoFormat("initializing chromatogram cache for item cache {0}", cache.CacheId);

        collection = new ChromatogramCacheCollection();
        cache.ChromatogramCache = collection;

        var mode = InitialDefaultCacheMode;
        var unitTests = cache.IsUnitTestInternal;

        // Item caches marked for unit tests always start as Disabled, whatever
        // InitialDefaultCacheMode says; SetDefaultCacheMode can still change this afterwards.
        if (unitTests)
          mode = ChromatogramCacheMode.Disabled;

        Log.InfoFormat("using default chromatogram cache mode {0} for item cache {1}", mode, cache.CacheId);

        collection.DefaultCache = CreateCache(mode);
      }

      return collection;
    }

    [PublicAPI]
    public static void WriteUpdatedChromatogramsToCache(ISequence sequence, [InstantHandle] Func<int, int, bool> progress = null)
    {
      GetChromatogramCacheCollection(sequence).WriteChromatogramsToCache(sequence, progress);
    }

    internal static IChromatogramCacheData GetCachedData(ICacheableChromatogram cacheableChromatogram)
    {
      return GetCache(cacheableChromatogram).GetCachedData(cacheableChromatogram);
    }

    private static void RegisterCacheWrite(ICacheableChromatogram cacheableChromatogram)
    {
      GetCache(cacheableChromatogram).RegisterCacheWrite(cacheableChromatogram);
    }

    internal static void RegisterCacheWriteIfCacheableChromatogram(ChromatogramModel model)
    {
      // Chromatograms that do not implement ICacheableChromatogram are skipped without any error.
      var cacheableChromatogram = model.Chromatogram as ICacheableChromatogram;

      if (cacheableChromatogram != null)
        RegisterCacheWrite(cacheableChromatogram);
    }

    internal static bool IsRegisteredForCacheWrite(ICacheableChromatogram cacheableChromatogram)
    {
      return GetCache(cacheableChromatogram).IsRegisteredForCacheWrite(cacheableChromatogram);
    }

    internal static void UnregisterCacheWrite(ICacheableChromatogram cacheableChromatogram)
    {
      // Unlike the other chromatogram methods, the collection comes from the chromatogram itself
      // as a data item, not from its associated sequence; a chromatogram that is not a DataItem
      // reaches the null collection.
      GetChromatogramCacheCollection(cacheableChromatogram as IDataItem).UnregisterCacheWrite(cacheableChromatogram);
    }

    [PublicAPI]
    public static void PrecomputeCacheableChromatograms(IInjection injection)
    {
      if (injection == null)
        throw new ArgumentNullException("injection");

      // The collection is found through the injection's own item cache, but the cache inside it is
      // looked up by the injection's sequence.
      GetChromatogramCacheCollection(injection).GetCache(injection.Sequence).PrecomputeCacheableChromatograms(injection);
    }

    private static IChromatogramCache GetCache(ICacheableChromatogram cacheableChromatogram)
    {
      if (cacheableChromatogram == null)
        return NullChromatogramCache.Instance;

      // The cache is chosen by the chromatogram's associated sequence, so all chromatograms of one
      // sequence share one cache.
      ISequence sequence = cacheableChromatogram.AssociatedSequence;

      return GetChromatogramCacheCollection(sequence).GetCache(sequence);
    }

    [PublicAPI]
    public static void SetDefaultCacheMode(ItemCache itemCache, ChromatogramCacheMode mode)
    {
      if (itemCache == null)
        throw new ArgumentNullException("itemCache");

      Log.InfoFormat("set default cache mode {0} for item cache {1}", mode, itemCache.CacheId);
      GetChromatogramCacheCollection(itemCache).DefaultCache = CreateCache(mode);
    }

    [PublicAPI]
    public static ChromatogramCacheMode GetDefaultCacheMode(ItemCache itemCache)
    {
      if (itemCache == null)
        throw new ArgumentNullException("itemCache");

      return GetCacheMode(GetChromatogramCacheCollection(itemCache).DefaultCache);
    }

    [PublicAPI]
    public static ChromatogramCacheMode? TryGetModeFromAppConfig(string key)
    {
      // The AppSettings indexer returns null for a key that is absent, which is treated
      // differently from a value that is present but invalid.
      var value = ConfigurationManager.AppSettings[key];

      if (value == null)
      {
        Log.InfoFormat("cache mode for AppSettings-key '{0}' not specified, using default", key);
        return null;
      }

      ChromatogramCacheMode mode;

      // Example: " readwrite " is trimmed and matched without regard to case, giving ReadWrite;
      // "RW" fails and falls through to Disabled.
      if (TryParse(value, out mode))
        return mode;

      // invalid string...
      Log.ErrorFormat("invalid cache mode '{0}' for AppSettings-key '{1}', returning 'Disabled' instead", value, key);
      // A value that is present but unparseable turns caching off, while a missing key returns
      // null so the caller keeps its own default.
      return ChromatogramCacheMode.Disabled;
    }

    [PublicAPI]
    public static bool TryParse(string value, out ChromatogramCacheMode cacheMode)
    {
      // Preset so that a matching "Disabled" needs no assignment; a failed parse also leaves
      // Disabled, so callers must check the return value to tell the two apart.
      cacheMode = ChromatogramCacheMode.Disabled;

      if (value != null)
      {
        value = value.Trim();

        if (string.Equals(value, DisabledModeString, StringComparison.OrdinalIgnoreCase))
          return true;

        if (string.Equals(value, ReadOnlyModeString, StringComparison.OrdinalIgnoreCase))
        {
          cacheMode = ChromatogramCacheMode.ReadOnly;
          return true;
        }

        if (string.Equals(value, ReadWriteModeString, StringComparison.OrdinalIgnoreCase))
        {
          cacheMode = ChromatogramCacheMode.ReadWrite;
          return true;
        }
      }

      return false;
    }

    public static ChromatogramCacheStatistics GetStatistics(ISequence sequence)
    {
      // Substitutes empty statistics when the cache reports none, so callers never receive null.
      return GetChromatogramCacheCollection(sequence).GetCache(sequence).Statistics 
        ?? new ChromatogramCacheStatistics();
    }

    [PublicAPI]
    public static int GetNumberOfCacheWriteRegistrations(ISequence sequence)
    {
      return GetChromatogramCacheCollection(sequence).GetCache(sequence).NumberOfCacheWriteRegistrations;
    }

    [PublicAPI]
    public static int GetItemCacheSize(IDataItem item)
    {
      // Items that do not implement ICacheDataProperty, or whose CacheData is null, count as size
      // 0.
      var dataPropertyItem = item as ICacheDataProperty;

      if (dataPropertyItem != null)
      {
        var data = dataPropertyItem.CacheData;

        if (data != null)
          return data.Length;
      }

      return 0;
    }

    [PublicAPI]
    public static int GetRecursiveCacheSize(IDataItem item)
    {
      // Adds the item's own size to the recursive sizes of all descendants; for example, a parent
      // of 100 with children of 20 and 30 gives 150.
      var size = GetItemCacheSize(item);

      var parentItem = item as IParentItem;

      if (parentItem != null)
      {
        foreach (var child in parentItem.Children)
          size += GetRecursiveCacheSize(child);
      }

      return size;
    }

    [PublicAPI]
    public static int GetCustomRawItemCacheSize(IInjection injection)
    {
      return DataItemChromatogramCache.GetCustomRawItemCacheSize(injection);
    }

    [PublicAPI]
    public static void ReleaseChromatograms(ISequence sequence)
    {
      ChromatogramProcessingMethodBinding.ReleaseChromatograms(sequence);
    }

    [PublicAPI]
    public static void ReleaseObsoleteChromatogramBindings(ISequence currentSequence)
    {
      ChromatogramProcessingMethodBinding.ReleaseObsoleteChromatogramBindings(currentSequence);
    }
  }
}
