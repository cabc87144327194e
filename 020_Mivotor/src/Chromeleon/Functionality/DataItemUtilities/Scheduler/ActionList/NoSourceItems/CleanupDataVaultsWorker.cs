/*
 * Cleans the online data sources of every local data source host under the item cache root. When
 * the action's controller flag is set, only controller vaults are cleaned. Start checks the action
 * and then calls the recursive folder scan for each qualifying source. The scan removes empty
 * folders and, when enabled, sequence copies whose redirect original is gone or no longer points
 * back at them. Every message goes to the task log and to AuditTrailMessageChanged.
 * ItemCacheAdapter must be set before Start, because all online checks, reloads, lookups and
 * deletions go through it.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using Mivotor.Chromeleon.Data.Common;
using System.Transactions;
using System.Linq;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems
{
    internal class CleanupDataVaultsWorker : ISingleTaskActionWorker
    {
        /// <summary>
        /// Null when the factory's as-cast got an action of another type; Start reports this as a
        /// missing task action and returns false.
        /// </summary>
        private readonly CleanupDataVaults m_CleanupDataVaults;
        public event System.EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        public CleanupDataVaultsWorker(CleanupDataVaults cleanupDataVaults)
        {
            m_CleanupDataVaults = cleanupDataVaults;
        }

        /// <summary>
        /// Dereferenced without a null check by Start, RunCleanup and Delete, so it must be
        /// assigned before Start is called.
        /// </summary>
        public IItemCacheAdapter ItemCacheAdapter
        {
            get;
            set;
        }

        /// <summary>
        /// Returns false only when the action is missing; otherwise returns true no matter how many
        /// items were deleted or failed to delete.
        /// </summary>
        public bool Start()
        {
            if (m_CleanupDataVaults == null)
            {
                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(String.Format(CultureInfo.CurrentCulture,
                    Resources.GeneralException, "Missing task action.")));
                return false;
            }

            InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(String.Format(CultureInfo.CurrentCulture,
                Resources.ActionValidationResult_RunActionsForNoSourceItems)));

            if (ItemCache.RootItem != null && ItemCache.RootItem.DataSourceHosts != null)
            {
                IDataSourceHost[] dataSourcesHost = ItemCache.RootItem.DataSourceHosts.ToArray();
                foreach (IDataSourceHost dataSourceHost in dataSourcesHost)
                {
                    if (dataSourceHost.IsLocalHost)
                    {
                        IDataSource[] dataSources = dataSourceHost.DataSources.ToArray();
                        foreach (IDataSource dataSource in dataSources)
                        {
                            if (ItemCacheAdapter.IsOnline(dataSource.Url))
                            {
                                // With the flag on only controller vaults are cleaned; with the
                                // flag off every vault is cleaned.
                                if (!m_CleanupDataVaults.CleanupXVaultsOnly || dataSource.IsControllerVault)
                                {
                                    bool deleted;
                                    // The data source itself is passed as the parent; Delete
                                    // returns false for IDataSource, so a vault root is never
                                    // removed, only items beneath it.
                                    RunCleanup(new RunCleanupParams(dataSource, m_CleanupDataVaults.CleanupEmptyFolders,
                                        m_CleanupDataVaults.CleanupLeavingsOfRemoteSequences), out deleted);
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The message is logged before listeners run, and the delegate is copied to a local so a
        /// handler detaching after the null check cannot cause a null call.
        /// </summary>
        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            TaskInterpreterLogHelper.LogInfo(e.Message);
            System.EventHandler<AuditTrailEventArgs> eh = AuditTrailMessageChanged;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// Scans one parent depth-first: it deletes the parent if it is an empty folder, recurses
        /// into subfolders and checks sequence children. If anything below was removed, it scans
        /// the same parent again.
        /// </summary>
        private void RunCleanup(RunCleanupParams runCleanupParams, out bool deleted)
        {
            deleted = false;
            if (runCleanupParams.ParentItem == null)
            { return; }

            // When the item cannot be reloaded, it is skipped entirely, and its subtree is not
            // scanned.
            if (!ItemCacheAdapter.Reload(runCleanupParams.ParentItem.Url))
            { return; }

            InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(String.Format(CultureInfo.CurrentCulture,
                Resources.Scan, runCleanupParams.ParentItem.Url)));
            // A folder with no children is deleted here, and the loop below then has nothing to
            // visit.
            if (runCleanupParams.CleanupEmptyFolders &&
                runCleanupParams.ParentItem is IFolder &&
                runCleanupParams.ParentItem.Children.Count == 0)
            {
                deleted = Delete(runCleanupParams.ParentItem);
            }
            var removedInner = false;
            try
            {
                // Iterates a copy of the children because items are deleted inside the loop;
                // children that are neither sequences nor folders are ignored.
                IDataItem[] children = runCleanupParams.ParentItem.Children.ToArray();
                foreach (IDataItem child in children)
                {
                    if (!(child is ISequence))
                    {
                        if (child as IFolder != null)
                        {
                            RunCleanup(new RunCleanupParams(child as IFolder, runCleanupParams.CleanupEmptyFolders,
                                runCleanupParams.CleanupLeavingsOfRemoteSequences), out deleted);
                            // Any subfolder removal is kept, even when a later folder removed nothing.
                            removedInner = removedInner || deleted;
                        }
                    }
                    else
                    {
                        if (runCleanupParams.CleanupLeavingsOfRemoteSequences)
                        {
                            var sequence = child as ISequence;
                            // Leftover sequences are only examined when
                            // CleanupLeavingsOfRemoteSequences is set.
                            if (RunCleanup(sequence))
                            {
                                removedInner = true;
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException) { } // silent exception
            // An InvalidOperationException ends the loop quietly, but removals already made still
            // trigger the rescan. Example: folder A holds only empty folder B. B is deleted, so
            // removedInner is true. A is reloaded, now has zero children, and is deleted when
            // CleanupEmptyFolders is on.
            if (removedInner)
            {
                RunCleanup(runCleanupParams, out deleted);
            }
        }

        /// <summary>
        /// Decides whether a redirected sequence is a leftover, and returns true only if Delete
        /// succeeded. It keeps the sequence when there is no redirect URL, when the original is not
        /// a sequence, or when the original still redirects here.
        /// </summary>
        private bool RunCleanup(IDataItem sequence)
        {
            if (sequence == null ||
               sequence.RedirectInfo == null ||
               null == sequence.RedirectInfo.OriginalUrl)
            { return false; }
            IDataItem dataItem;
            if (!ItemCacheAdapter.TryGetItem(sequence.RedirectInfo.OriginalUrl, out dataItem))
            {
                // The original is not in the cache; the copy is deleted only if the original's
                // parent URL still resolves, and kept otherwise.
                return ItemCacheAdapter.TryGetItem(sequence.RedirectInfo.OriginalUrl.ParentUri(), out dataItem) && Delete(sequence);
            }
            if (dataItem == null) { return false; }
            if (!(dataItem is ISequence))
            {
                return false;
            }
            ISequence originalSequence = dataItem as ISequence;
            // Both URLs are lowercased with the current culture before comparing, so URLs
            // differing only in letter case count as the same.
            if (originalSequence.RedirectInfo != null &&
                originalSequence.RedirectInfo.RedirectUrl != null &&
                originalSequence.RedirectInfo.RedirectUrl.ToString().ToLower(CultureInfo.CurrentCulture).
                    CompareTo(sequence.Url.ToString().ToLower(CultureInfo.CurrentCulture)) == 0)
            {
                return false;
            }
            return Delete(sequence);
        }

        /// <summary>
        /// Refuses data sources and offline items. Otherwise it deletes inside a new transaction
        /// with the longest timeout and logs the scope statistic with a UTC timestamp in "u"
        /// format. Any exception is turned into a RemoveError audit message and a false result.
        /// </summary>
        private bool Delete(IDataItem item)
        {
            try
            {
                if (item is IDataSource)
                {
                    return false;
                }
                string statistic;
                if (ItemCacheAdapter.IsOnline(item.Url))
                {
                    using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                    {
                        item.Delete();
                        Mivotor.Chromeleon.Data.TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                        statistic = TaskInterpreterLogHelper.CompleteAndLogScope("Cleanup Item", scope);
                    }
                    statistic = String.Format("{0} - {1}", statistic, DateTime.Now.ToUniversalTime().ToString("u"));
                    TaskInterpreterLogHelper.LogInfo(statistic);
                    InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(String.Format(CultureInfo.CurrentCulture,
                        Resources.RemoveSuccess, item)));
                    return true;
                }
                return false;
            }
            catch
            {
                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(String.Format(CultureInfo.CurrentCulture,
                    Resources.RemoveError, Resources.Removing, item)));
                return false;
            }
        }
    }
}
