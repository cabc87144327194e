/*
 * Keeps data items findable by key and by id plus transaction number through weak references,
 * while a per-type set holds strong references to items kept alive by an aging scheme.
 * AddItemToCache subscribes to each item's Accessed event, and each access raised outside cleanup
 * pushes the item onto a stack. CleanUp, throttled by MinimumCleanupInterval, runs CleanUpNow,
 * which drains that stack into the strong sets, ages and expires their items, and releases the
 * data of expired ones above a per-type minimum. It then drops key entries whose targets were
 * collected. TypeSettings must have an entry for every type returned by GetKnownTypes, because
 * cleanup looks up settings for each of them.
 */
using System.Collections.Generic;
using Wintellect.PowerCollections;
using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Event arguments for the accessed event of cached items.
    /// </summary>
    public class ItemAccessedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Implements a cache that stores data items.
    /// </summary>
    public abstract class CacheBase
    {
        /// <summary>
        /// Items whose Accessed event fired since the last cleanup; the same item can appear more
        /// than once, and only the set it is moved into drops duplicates.
        /// </summary>
        readonly Stack<ICacheable> m_RecentlyAccessedItems = new Stack<ICacheable>();
        /// <summary>
        /// Milliseconds, compared against differences of Environment.TickCount.
        /// </summary>
        int m_MinimumCleanupInterval = 2*1000; // don't do cleanup more than once per 2 seconds

        /// <summary>
        /// Returns a map of cache setting for different kinds of data.
        /// </summary>
        /// <value>The type settings.</value>
        public abstract Dictionary<Type, ItemTypeCacheSettings> TypeSettings { get; }

        /// <summary>
        /// Called from the base constructor, so an override runs before the derived constructor
        /// body and cannot rely on fields that body sets.
        /// </summary>
        internal abstract IEnumerable<Type> GetKnownTypes();

        /// <summary>
        /// Weak references do not keep items alive; entries for collected items stay here until the
        /// dead-entry sweep at the end of CleanUpNow.
        /// </summary>
        readonly Dictionary<CacheItemKey, WeakReference> m_Items = new Dictionary<CacheItemKey, WeakReference>();

        /// <summary>
        /// Items by id, then TransactionNumber
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<long, WeakReference>> m_ItemsById =
            new Dictionary<Guid, Dictionary<long, WeakReference>>();
        
        internal Stack<ICacheable> RecentlyAccessedItems {
            get { return m_RecentlyAccessedItems; }
        }
        internal Dictionary<CacheItemKey, WeakReference> Items {
            get { return m_Items; }
        }

        private Dictionary<Guid, Dictionary<long, WeakReference>> ItemsById {
            get { return m_ItemsById; }
        }

        /// <summary>
        /// The only strong references the cache holds, one set per known type; items enter only
        /// during CleanUpNow, from the recently accessed stack.
        /// </summary>
        readonly Dictionary<Type, Set<ICacheable>> m_CachedItems = new Dictionary<Type, Set<ICacheable>>();
        internal Dictionary<Type, Set<ICacheable>> CachedItems {
            get { return m_CachedItems; }
        }

        /// <summary>
        /// Zero makes every CleanUp call run a full cleanup.
        /// </summary>
        internal int MinimumCleanupInterval {
            get { return m_MinimumCleanupInterval; }
            set {
                if (value < 0) {
                    throw new ArgumentException("value < 0");
                }
                m_MinimumCleanupInterval = value;
            }
        }

        private readonly bool m_AutoGC;

        internal bool IsCleaningUp { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheBase"/> class.
        /// </summary>
        public CacheBase()
        {
            // Starting from construction time makes the first throttled cleanup wait a full
            // interval.
            LastCleanup = Environment.TickCount;
            foreach (var type in GetKnownTypes())
            {
                CachedItems.Add(type, new Set<ICacheable>());
            }
            // A missing key gives null, which compares unequal, so auto GC stays off unless the
            // setting is "True" in any letter case.
            string propertyValue = System.Configuration.ConfigurationManager.AppSettings["AutoGC"];
            if (String.Equals(propertyValue, "True", StringComparison.OrdinalIgnoreCase))
            {
                m_AutoGC = true;
            }
        }

        /// <summary>
        /// Accesses raised while cleanup runs are ignored, which also keeps the stack unchanged
        /// while CleanUpNow enumerates it.
        /// </summary>
        private void ItemAccessedHandler(object sender, EventArgs e) {
            if (!IsCleaningUp) {
                RecentlyAccessedItems.Push(sender as ICacheable);
            }
        }
        internal void AddItemToCache(ICacheable item) {
            // Runs before insertion and may do nothing if the last cleanup was too recent.
            CleanUp();
            CacheItemKey key = item.CacheKey;
            WeakReference weakRef = new WeakReference(item);
            // Removing first lets a re-added key replace the old entry; Dictionary.Add alone
            // throws on a duplicate key.
            Items.Remove(key);
            Items.Add(key, weakRef);

            Dictionary<long, WeakReference> itemsPerId;
            // Both indexes share the same WeakReference, so they always agree on whether the
            // target is alive.
            if (!ItemsById.TryGetValue(key.Id, out itemsPerId)) {
                itemsPerId = new Dictionary<long, WeakReference>();
                ItemsById.Add(key.Id, itemsPerId);
            }
            else {
                // Remove it first otherwise .NET 4.0 will not replace it...
                itemsPerId.Remove(key.TransactionNumber);
            }
            itemsPerId.Add(key.TransactionNumber, weakRef);

            item.RecentlyAccessed = false; // force update for those items already in cache.
            // Subscribing before setting the flag lets the handler record the item if setting
            // RecentlyAccessed raises Accessed.
            item.Accessed += ItemAccessedHandler;
            item.RecentlyAccessed = true;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the item's runtime type is not among the known types.
        /// </summary>
        internal void RemoveItemFromCache(ICacheable item) {
            CacheItemKey key = item.CacheKey;
            Type type = item.GetType();
            Set<ICacheable> cachedItems = CachedItems[type];
            if (cachedItems.Contains(item)) {
                cachedItems.Remove(item);
            }
            RemoveItemFromCache(key);
        }

        /// <summary>
        /// Assumes ItemsById holds key.Id whenever Items holds the key; an id left with no versions
        /// is dropped so it no longer appears in GetCachedItemVersions.
        /// </summary>
        internal void RemoveItemFromCache(CacheItemKey key) {
            if (Items.ContainsKey(key)) {
                Items.Remove(key);
                Dictionary<long, WeakReference> itemsPerId = ItemsById[key.Id];
                itemsPerId.Remove(key.TransactionNumber);

                if (itemsPerId.Count == 0) {
                    ItemsById.Remove(key.Id);
                }
            }
        }

        /// <summary>
        /// Returns false both for an unknown key and for a collected target, whose entry lingers
        /// until cleanup; a live hit is marked recently accessed and must be a DataItem or the cast
        /// throws.
        /// </summary>
        internal bool TryGetValue(CacheItemKey key, out IDataItem item) {
            WeakReference weakRef;
            bool result = Items.TryGetValue(key, out weakRef);

            if (result) {
                object target = weakRef.Target;
                if (target == null) {
                    item = null;
                    result = false;
                }
                else {
                    DataItem dataItem = (DataItem)target;
                    dataItem.RecentlyAccessed = true;
                    item = dataItem;
                }
            }
            else {
                item = null;
            }
            return result;
        }

        /// <summary>
        /// Never returns null; unknown ids give an empty list, and collected versions are skipped
        /// without being marked accessed.
        /// </summary>
        internal ICollection<DataItem> GetCachedItemVersions(Guid id) {
            Dictionary<long, WeakReference> itemVersions;
            List<DataItem> ret = new List<DataItem>();

            if (ItemsById.TryGetValue(id, out itemVersions)) {
                foreach (WeakReference weakRef in itemVersions.Values) {
                    object target = weakRef.Target;
                    if (target != null) {
                        ret.Add(target as DataItem);
                    }
                }
            }
            return ret;
        }

        internal void CleanUp() {
            int now = Environment.TickCount;
            // With the default 2000 ms and a last cleanup at tick 10000, a call at 11500 does
            // nothing and one at 12100 runs.
            if (now - LastCleanup >= MinimumCleanupInterval) {
                LastCleanup = now;
                CleanUpNow();
            }
        }

        protected void CleanUpNow() {
            try
            {
                // The finally block resets this flag even if cleanup throws, so access tracking
                // resumes.
                IsCleaningUp = true;

                Dictionary<Type, Stack<ICacheable>> recentlyAccessedByType = new Dictionary<Type, Stack<ICacheable>>();
                foreach (var type in CachedItems.Keys)
                {
                    recentlyAccessedByType.Add(type, new Stack<ICacheable>());
                }

                foreach (ICacheable item in RecentlyAccessedItems)
                {
                    // Items already removed from the key index are not brought back into the
                    // strong sets.
                    if (Items.ContainsKey(item.CacheKey))
                    {
                        recentlyAccessedByType[item.GetType()].Push(item);
                    }
                }

                // Cleared only after grouping, so accesses made during the rest of cleanup are not
                // tracked either.
                RecentlyAccessedItems.Clear();


                //work by type. the cache service might have more cache vars
                //applicable per datatype so we should loop thru them
                foreach (KeyValuePair<Type, Stack<ICacheable>> pair in recentlyAccessedByType)
                {
                    Stack<ICacheable> recentlyAccessedTemp = pair.Value;
                    Type typeOfItem = pair.Key;

                    Set<ICacheable> cachedItems = CachedItems[typeOfItem];
                    ItemTypeCacheSettings settings = TypeSettings[typeOfItem];
                    int minimumCachedItemCount = settings.MinimumCachedItemCount;
                    int initialLifeTime = settings.InitialLifeTime;


                    // age all
                    //make sure the time between CleanUp calls
                    //is similar to our item initial life time ie. 5 sec * 12 = 1min
                    foreach (ICacheable item in cachedItems)
                    {
                        // Lifetime never goes below zero, and deleted items are expired at once.
                        if (item.RemainingLifeTime > 0)
                        {
                            item.RemainingLifeTime -= 1;
                        }

                        if (item.IsDeleted())
                        {
                            item.RemainingLifeTime = 0;
                        }
                    }

                    // rejuvinate those recently accessed
                    foreach (ICacheable item in recentlyAccessedTemp)
                    {
                        item.RecentlyAccessed = false;
                        // Aging runs before this reset, so an item rejuvenated to 12 and never
                        // accessed again reaches zero and can be freed on the twelfth cleanup
                        // after.
                        item.RemainingLifeTime = initialLifeTime;
                    }
                    cachedItems.AddMany(recentlyAccessedTemp);

                    // cleanup the extraneous
                    int count = cachedItems.Count;
                    // Count starts at the set size and drops per chosen item, so with a minimum of
                    // 3 and five expired items only two are freed; deleted items are freed
                    // regardless.
                    Stack<ICacheable> itemsToFree = new Stack<ICacheable>();
                    foreach (ICacheable item in cachedItems)
                    {
                        if (item.RemainingLifeTime <= 0 && item.CanUnloadItem)
                        {
                            if (count > minimumCachedItemCount || item.IsDeleted())
                            {
                                itemsToFree.Push(item);
                                count--;
                            }
                        }
                    }

                    foreach (ICacheable item in itemsToFree)
                    {
                        // Items that cannot unload still leave the strong set below, but keep
                        // their data and children.
                        if (item.CanUnloadDataAndChildren)
                        {
                            item.ReleaseData();
                            DataSource src = item as DataSource;
                            if (src != null && src.DataSourceAdapterExists)
                            {
                                //On cleanup we dont want to dispose cached network protocols that will be reused for other devices
                                //We also dont want to keep a reference indefinetly to the size of in memory strings from cached files
                                if (src.DataSourceAdapter.CanBeDisposedOnCleanup)
                                    src.FreeAdapter();
                            }

                            IParentItemInternal parent = item as IParentItemInternal;
                            if (parent != null)
                            {
                                parent.ReleaseChildren();
                            }
                        }
                    }

                    // Freed items stay reachable through their weak references until collected,
                    // and a later TryGetValue can mark them accessed again.
                    cachedItems.RemoveMany(itemsToFree);
                }


                // Hook that runs after per-type freeing and before dead entries are removed.
                OnBeforeCleanUpItems();

                // lastly, cleanup the dead ones
                {
                    // Keys are gathered first because removing from a Dictionary while enumerating
                    // it throws.
                    Stack<CacheItemKey> itemsToRemove = new Stack<CacheItemKey>();

                    foreach (KeyValuePair<CacheItemKey, WeakReference> kvp in Items)
                    {
                        if (!kvp.Value.IsAlive)
                        {
                            itemsToRemove.Push(kvp.Key);
                        }
                    }
                    foreach (CacheItemKey item in itemsToRemove)
                    {
                        RemoveItemFromCache(item);
                    }

                    OnAfterCleanUpItems();
                }
            }
            finally {
                IsCleaningUp = false;
            }

            // Runs after the flag is reset; the second Collect reclaims objects whose finalizers
            // ran in between, and their entries are swept at the next cleanup.
            if (m_AutoGC)
            {
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }

        protected virtual void OnAfterCleanUpItems()
        {
        }

        protected virtual void OnBeforeCleanUpItems()
        {
        }
        /// <summary>
        /// Tick count of the last throttled run; ForceCleanup does not update it.
        /// </summary>
        protected int LastCleanup { get; set; }

        /// <summary>
        /// Bypasses the interval check in CleanUp.
        /// </summary>
        internal void ForceCleanup() {
            CleanUpNow();
        }

        internal int CountItems() {
            return Items.Count;
        }

        /// <summary>
        /// Counts strongly held items across all types, not the weak index.
        /// </summary>
        internal int CountCachedItems() {
            int ret = 0;
            foreach (Set<ICacheable> val in CachedItems.Values) {
                ret += val.Count;
            }
            return ret;
        }

        internal int CountRecentlyAccessedItems() {
            return RecentlyAccessedItems.Count;
        }

        /// <summary>
        /// Entries whose targets were collected but not yet swept.
        /// </summary>
        internal int CountDeadItems() {
            int ret = 0;
            foreach (WeakReference val in Items.Values) {
                if (!val.IsAlive) {
                    ret++;
                }
            }
            return ret;
        }
    }
}
