using System;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface defining item access for cache management
    /// </summary>
    internal interface ICacheable
    {
        /// <summary>
        /// Key under which the cache stores this item.
        /// </summary>
        CacheItemKey CacheKey { get; }

        /// <summary>
        /// Raised when the item is accessed, letting the cache update its access tracking.
        /// </summary>
        event EventHandler<ItemAccessedEventArgs> Accessed;

        /// <summary>
        /// Gets or sets whether the item has been accessed since the last time the item was cached
        /// </summary>
        bool RecentlyAccessed { get; set; }

        /// <summary>
        /// Gets or sets the remaining life time (in minutes) for items that are marked for eviction. 
        /// If this value is 0, item is evicted from the cache
        /// </summary>
        int RemainingLifeTime { get; set; }

        /// <summary>
        /// Gets whether the item's data can be unloaded. 
        /// </summary>
        /// <remarks>
        ///     <para>
        ///     If this property returns true, the cache can invoke <see cref="ICacheable.ReleaseData()"/> to release the data loaded with the item
        ///     </para>
        ///     <para>
        ///     This can be used to release large data like pictures as needed or because the data has changed and should be reloaded before use
        ///     </para>
        /// </remarks>
        bool CanUnloadItem { get; }

        /// <summary>
        /// Gets whether the item's data plus the data of all the descendants can be unloaded. 
        /// </summary>
        /// <remarks>
        ///     <para>
        ///     If this property returns true, the cache can invoke <see cref="ICacheable.ReleaseData()"/> to release the data loaded with the item
        ///     </para>
        ///     <para>
        ///     This can be used to release large data like spectra as needed or because the child data has changed and should be reloaded before use in which case the parent should ensure its version number has been modified
        ///     </para>
        /// </remarks>
        bool CanUnloadDataAndChildren { get; }

        /// <summary>
        /// Returns true if the item has been deleted
        /// </summary>
        bool IsDeleted();

        /// <summary>
        /// Releases the item's cached data and children in case <see cref="CanUnloadItem"/> and <see cref="CanUnloadDataAndChildren"/> return true
        /// </summary>
        void ReleaseData();
    }
}
