using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A snapshot of the statistics of an item cache.
    /// </summary>
    /// <example>
    /// // Get statistics for all content cached in the application:
    /// ItemCache cache = ItemCache.Current;
    /// CacheStatistics cacheStatistics = new CacheStatistics(cache);
    /// foreach (KeyValuePair&lt;CacheStatisticsCounter, int&gt; counter in cacheStatistics.Counters)
    /// {
    ///     System.Console.WriteLine("{0}: {1}", counter.Key, counter.Value);
    /// }
    /// </example>
    public class CacheStatistics
    {
        /// <summary>
        /// Created empty and filled once by the constructor, so it holds values from that moment
        /// only.
        /// </summary>
        private Dictionary<CacheStatisticsCounter, int> m_counters = new Dictionary<CacheStatisticsCounter, int>();

        /// <summary>
        /// Creates and fills an instance of the CacheStatistics class.
        /// </summary>
        /// <param name="cache">The ItemCache which shall be sampled.</param>
        public CacheStatistics(ItemCache cache)
        {
            // A null cache throws NullReferenceException here. The counters are filled into this
            // instance's own dictionary, so later cache activity does not change this snapshot
            // unless the dictionary is edited.
            cache.FillStatistics(Counters);
        }

        /// <summary>
        /// Contains the statistics counters.
        /// </summary>
        public Dictionary<CacheStatisticsCounter, int> Counters
        {
            get { return m_counters; }
        }
    }
}
