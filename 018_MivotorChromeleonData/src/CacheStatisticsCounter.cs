namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Counter identifiers for cache statistics; some counts only include datasource items, as
    /// noted per member.
    /// </summary>
    public enum CacheStatisticsCounter
    {
        /// <summary>
        /// Total number of datasource items
        /// </summary>
        Items,

        /// <summary>
        /// Total number of items with cached data
        /// </summary>
        Data,

        /// <summary>
        /// Total number of items with loaded child collections
        /// </summary>
        ChildCollections,

        /// <summary>
        /// Total number of pending items
        /// </summary>
        PendingItems,

        /// <summary>
        /// Total number of pending transactions
        /// </summary>
        PendingTransactions,

        /// <summary>
        /// Number of items that have been accessed within the configured life time of the cache, only includes datasource items
        /// </summary>
        RecentlyAccessedItems,

        /// <summary>
        /// Number of items that could not be evicted from the cache because they have been accessed recently, only includes datasource items. 
        /// This should be equal to the <see cref="RecentlyAccessedItems"/> plus number of dependant items
        /// </summary>
        CachedItems,

        /// <summary>
        /// DEBUG UNIT TEST ONLY - Number of dead items that are in the cache dictionary (this includes pending items), only includes datasource items
        /// </summary>
        DeadItems
    }
}
