/*
 * Orders keys of the shared Hashtable by the last access time of the CacheEntry each key maps to,
 * so an ascending sort puts the least recently used keys first.
 */
#region Using Directives

using System.Collections;

#endregion

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    internal class AccessTimeComparer : IComparer 
    {
        private readonly Hashtable m_Hashtable;

        public AccessTimeComparer(Hashtable hashtable)
        {
            m_Hashtable = hashtable;
        }

        #region Implementation of IComparer

        public int Compare(object x, object y)
        {
            // some fast exits
            CacheEntry entryX = (CacheEntry)m_Hashtable[x];
            CacheEntry entryY = (CacheEntry)m_Hashtable[y];

            // Keys with no entry sort ahead of every key that has one, and two such keys count as
            // equal.
            if (entryX == null && entryY == null)
                return 0;

            if (entryX == null)
                return -1;

            if (entryY == null)
                return 1;

            return entryX.LastAccessTimeInTicks.CompareTo(entryY.LastAccessTimeInTicks);
        }

        #endregion
    }
}
