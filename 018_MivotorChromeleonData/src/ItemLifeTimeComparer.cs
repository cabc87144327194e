/*
 * Orders data items by remaining lifetime, shortest first.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data {
    class ItemLifeTimeComparer : IComparer<DataItem> {
        public ItemLifeTimeComparer () {
        }

        #region IComparer<DataItem> Members

        public int Compare (DataItem x, DataItem y) {
            int result = x.RemainingLifeTime.CompareTo (y.RemainingLifeTime);
            // Ties fall back to the cache key, so two items compare equal only when both their
            // lifetime and their key match.
            if (result == 0)
                result = x.CacheKey.CompareTo (y.CacheKey);
            return result;
        }

        #endregion
    }
}
