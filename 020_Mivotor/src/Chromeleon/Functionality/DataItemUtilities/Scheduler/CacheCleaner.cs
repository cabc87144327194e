/*
 * Enforces one cache limit on the item at CacheUri. When that item is online, the given
 * CacheLimitBase lists which children to remove, and all of them are deleted inside one new
 * transaction scope. The limit also supplies the listing message and the Name shown in the scope
 * statistic. Start and end entries carry UTC timestamps; an offline cache is skipped without any
 * log entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Transactions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    internal class CacheCleaner
    {
        private readonly IItemCacheAdapter m_ItemCacheAdapter;
        private readonly Uri m_CacheUri;

        public CacheCleaner(IItemCacheAdapter itemCacheAdapter, Uri cacheUri)
        {
            m_ItemCacheAdapter = itemCacheAdapter;
            m_CacheUri = cacheUri;
        }

        private IItemCacheAdapter ItemCacheAdapter
        {
            get { return m_ItemCacheAdapter; }
        }

        private Uri CacheUri
        {
            get { return m_CacheUri; }
        }

        public void ObserveLimit(CacheLimitBase cacheLimitBase)
        {
            if (!ItemCacheAdapter.IsOnline(CacheUri))
            {
                return;
            }
            // Start marker: an empty statistic followed by the current UTC time in sortable "u"
            // format, matched by the end entry after the scope.
            string statistic = String.Format("{0} - {1}", String.Empty, DateTime.Now.ToUniversalTime().ToString("u"));
            TaskInterpreterLogHelper.LogInfo(statistic);
            // All deletions run in their own transaction, so they commit together or not at all;
            // TimeSpan.MaxValue asks for the longest timeout, which is the machine-wide maximum.
            using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
            {
                // A missing cache is only logged, and the scope is still completed and logged
                // afterwards.
                if (ItemCacheAdapter.TryExists(CacheUri))
                {
                    IDataItem networkSequencesCache = ItemCacheAdapter.GetItem(CacheUri);
                    string message = cacheLimitBase.GetCreatingItemListMessage(CacheUri);
                    TaskInterpreterLogHelper.LogInfo(message);

                    IList<IDataItem> sequencesToRemove = cacheLimitBase.GetItemsToRemove(networkSequencesCache);

                    message = String.Format(Resources.CacheCleaner_ObserveLimit_Start_removing__0__items_, sequencesToRemove.Count);
                    TaskInterpreterLogHelper.LogInfo(message);

                    // An exception from any Delete leaves the using block before
                    // CompleteAndLogScope runs, and it propagates to the caller.
                    for (int i = 0; i < sequencesToRemove.Count; i++)
                    {
                        sequencesToRemove[i].Delete();
                    }

                    message = String.Format(Resources.CacheCleaner_ObserveLimit_Items_removed_);
                    TaskInterpreterLogHelper.LogInfo(message);
                }
                else
                {
                    string message = string.Format(CultureInfo.InvariantCulture, Resources.NetworkSequenceCacheNotFound, CacheUri);
                    TaskInterpreterLogHelper.LogInfo(message);
                }
                Mivotor.Chromeleon.Data.TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                statistic = TaskInterpreterLogHelper.CompleteAndLogScope("Observed limit: " + cacheLimitBase.Name, scope);
            }

            statistic = String.Format("{0} - {1}", statistic, DateTime.Now.ToUniversalTime().ToString("u"));
            TaskInterpreterLogHelper.LogInfo(statistic);
        }
    }
}
