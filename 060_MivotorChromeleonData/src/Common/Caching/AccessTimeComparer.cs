/*
 * Sorts hashtable keys by the LastAccessTime of the CacheEntry each key maps to, earliest first.
 * It looks keys up in the hashtable reference given at construction on every comparison.
 */
using System.Collections;

namespace Mivotor.Chromeleon.Data.Common.Caching
{
    internal class AccessTimeComparer : IComparer
    {
        private readonly Hashtable m_Hashtable;

        public AccessTimeComparer(Hashtable hashtable)
        {
            m_Hashtable = hashtable;
        }

        public int Compare(object x, object y)
        {
            var cacheEntryX = (CacheEntry) m_Hashtable[x];
            var cacheEntryY = (CacheEntry) m_Hashtable[y];

            // Two keys without an entry compare equal, and a key without an entry sorts before any
            // key with one.
            if (cacheEntryX == null && cacheEntryY == null)
                return 0;
            if (cacheEntryX == null)
                return -1;
            if (cacheEntryY == null)
                return 1;

            int result = cacheEntryX.LastAccessTime.CompareTo(cacheEntryY.LastAccessTime);
            return result;
        }
    }
}
