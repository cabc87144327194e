using System;
using System.Runtime.CompilerServices;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Temporary injection queries: a query the console creates (stored at once, empty) and hands to
    /// the query editor, which holds it until the user saves it. Until then it cannot be renamed or
    /// deleted from the data tree, its privilege check is that of creating a query, and a window
    /// closed without saving deletes it again.
    /// </summary>
    public static class InjectionQueryHelper
    {
        /// <summary>
        /// The last update of each temporary query when it was marked (0: none); a later save
        /// ends its temporary state.
        /// </summary>
        private static readonly ConditionalWeakTable<IInjectionQueryDataItem, StrongBox<long>> s_TemporaryQueries
            = new ConditionalWeakTable<IInjectionQueryDataItem, StrongBox<long>>();

        /// <summary>
        /// Marks the query as temporary (held by the query editor, not yet saved by the user) or
        /// ends that state.
        /// </summary>
        public static void SetTemporaryQuery(this IInjectionQueryDataItem query, bool temporary)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            lock (s_TemporaryQueries)
            {
                s_TemporaryQueries.Remove(query);
                if (temporary)
                {
                    s_TemporaryQueries.Add(query, new StrongBox<long>(GetLastUpdate(query)));
                }
            }
        }

        /// <summary>
        /// True while the query is marked temporary and has not been saved since.
        /// </summary>
        public static bool IsTemporaryQuery(IInjectionQueryDataItem query)
        {
            if (query == null)
            {
                return false;
            }
            StrongBox<long> markedUpdate;
            lock (s_TemporaryQueries)
            {
                if (!s_TemporaryQueries.TryGetValue(query, out markedUpdate))
                {
                    return false;
                }
            }
            return !query.Deleted && GetLastUpdate(query) == markedUpdate.Value;
        }

        /// <summary>
        /// Deletes a temporary query from its data source (the user closed its window without
        /// saving it); a query that is no longer temporary is left alone.
        /// </summary>
        public static void DeleteTemporaryQuery(IInjectionQueryDataItem query)
        {
            if (!IsTemporaryQuery(query))
            {
                return;
            }
            using (CacheTransactionScope scope = new CacheTransactionScope())
            {
                query.Delete();
                scope.Complete();
            }
            SetTemporaryQuery(query, false);
        }

        private static long GetLastUpdate(IDataItem item)
        {
            ITransactionLogEntry lastUpdate = item.LastUpdateLogEntry;
            return lastUpdate != null ? lastUpdate.Number : 0;
        }
    }
}
