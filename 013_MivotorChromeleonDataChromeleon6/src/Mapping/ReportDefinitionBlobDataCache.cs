/*
 * Keeps report definition blobs keyed case-insensitively by CM6 moniker, holding the bytes only
 * through weak references so the garbage collector may reclaim them. TryGetData returns a fresh
 * ReportDefinitionBlobData while the bytes are alive and stamps the entry with a rising counter.
 * AddCache trims the table before storing, keeping the most recently used live entries and
 * renumbering their counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Immutable carrier pairing the blob bytes with the creation and update times read from the
    /// CM6 report file.
    /// </summary>
    internal class ReportDefinitionBlobData
    {
        public byte[] Bytes
        {
            get;
            private set;
        }

        public DateTime CreationTime
        {
            get;
            private set;
        }

        public DateTime LastUpdateTime
        {
            get;
            private set;
        }

        public ReportDefinitionBlobData(byte[] bytes, DateTime creationTime, DateTime lastUpdateTime)
        {
            Bytes = bytes;
            CreationTime = creationTime;
            LastUpdateTime = lastUpdateTime;
        }
    }

    internal class ReportDefinitionBlobDataCache
    {
        private const int MaxNumCacheEntries = 20;

        private readonly Dictionary<string, CacheEntry> m_Cm6MonikerToCacheEntry = new Dictionary<string, CacheEntry>(MaxNumCacheEntries, StringComparer.InvariantCultureIgnoreCase);
        private int m_Counter;

        private class CacheEntry
        {
            /// <summary>
            /// Weak, so an entry can outlive its bytes; TryGetData then treats it as a miss.
            /// </summary>
            public Common.WeakReference<byte[]> Bytes
            {
                get;
                set;
            }

            public DateTime CreationTime
            {
                get;
                set;
            }

            public DateTime LastUpdateTime
            {
                get;
                set;
            }

            /// <summary>
            /// Counter value at the last hit or insert; a higher value means more recent use, and
            /// trimming ranks entries by it.
            /// </summary>
            public int LastUsed
            {
                get;
                set;
            }
        }

        public ReportDefinitionBlobData TryGetData(string cm6Moniker)
        {
            CacheEntry cacheEntry;

            if (m_Cm6MonikerToCacheEntry.TryGetValue(cm6Moniker, out cacheEntry))
            {
                var bytes = cacheEntry.Bytes.Target;

                // Collected bytes count as a miss: null is returned and the dead entry stays until
                // the next trim.
                if (bytes != null)
                {
                    m_Counter++;

                    cacheEntry.LastUsed = m_Counter;

                    return new ReportDefinitionBlobData(bytes, cacheEntry.CreationTime, cacheEntry.LastUpdateTime);
                }
            }

            return null;
        }

        public void AddCache(string cm6Moniker, ReportDefinitionBlobData data)
        {
            RemoveOutdatedEntries();

            // Overwrites any entry for the same moniker; the new entry takes the current counter
            // without raising it.
            m_Cm6MonikerToCacheEntry[cm6Moniker] = new CacheEntry
            {
                Bytes = new Common.WeakReference<byte[]>(data.Bytes),
                CreationTime = data.CreationTime, 
                LastUpdateTime = data.LastUpdateTime,
                LastUsed = m_Counter
            };
        }

        private void RemoveOutdatedEntries()
        {
            // Example: with 21 entries, adding a 22nd keeps the live entries with the ten highest
            // LastUsed values, renumbers them from 10 down to 1 and sets the counter to 10, so the
            // new entry also gets 10.
            if (m_Cm6MonikerToCacheEntry.Count > MaxNumCacheEntries)
            {
                var entries = m_Cm6MonikerToCacheEntry
                    .Where(i=>i.Value.Bytes.IsAlive)
                    .OrderByDescending(i=>i.Value.LastUsed)
                    .Take(MaxNumCacheEntries/2).ToArray();

                m_Cm6MonikerToCacheEntry.Clear();
                
                for (int i = 0; i < entries.Length; i++)
                {
                    var e = entries[i];
                    m_Cm6MonikerToCacheEntry[e.Key] = e.Value;
                    e.Value.LastUsed = entries.Length - i;
                }

                m_Counter = entries.Length;
            }
        }
    }
}
