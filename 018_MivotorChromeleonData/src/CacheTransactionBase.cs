using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Data.Replication;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The cache side of a system transaction: enlisted in the transaction, it stores the changed
    /// items when the transaction prepares, lets them take the stored state when it commits and
    /// drops their changes when it rolls back.
    /// </summary>
    internal abstract class CacheTransactionBase : IEnlistmentNotification
    {
        protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(CacheTransactionBase)));

        protected CacheTransactionBase(ItemCache cache, Transaction transaction)
        {
            if (cache == null)
                throw new ArgumentNullException("cache");
            if (transaction == null)
                throw new ArgumentNullException("transaction");

            Cache = cache;
            SystemTransaction = transaction;
            Id = Guid.NewGuid();
            Comment = string.Empty;
            ReplicationSaveOperationType = ReplicationSaveOperationType.ConsiderReplicationFramework;
            LockState = new CacheTransactionLockStatus();
            transaction.EnlistVolatile(this, EnlistmentOptions.None);
        }

        internal ItemCache Cache { get; private set; }

        internal Transaction SystemTransaction { get; private set; }

        /// <summary>The id the stored transaction and its raw files are filed under.</summary>
        internal Guid Id { get; set; }

        internal IIdentity User { get; set; }

        internal string Comment { get; set; }

        /// <summary>Whether the save makes new versions whatever the data vault's setting; null follows the setting.</summary>
        internal bool? VersioningEnabled { get; set; }

        /// <summary>Whether the save takes part in the replication of redirected sequences.</summary>
        internal ReplicationSaveOperationType ReplicationSaveOperationType { get; set; }

        /// <summary>Whether the replication of the save is done later.</summary>
        internal bool DeferredReplication { get; set; }

        /// <summary>Set once temporary raw data was sent to a raw file server.</summary>
        internal bool ContainsSentTempRawData { get; set; }

        internal CacheTransactionLockStatus LockState { get; private set; }

        /// <summary>Set while the transaction stores its items; items may not change any more.</summary>
        internal bool IsCompleting { get; private set; }

        /// <summary>Set once the items were stored (also when a merged transaction stored them).</summary>
        internal bool IsSaved { get; set; }

        internal bool IsCommitted { get; private set; }

        internal bool IsRolledBack { get; private set; }

        /// <summary>The exception that rolled the transaction back, if any.</summary>
        internal Exception Exception { get; private set; }

        internal abstract IEnumerable<DataItem> TransactionedItems { get; }

        internal abstract CacheTransaction FirstSimpleTransaction { get; }

        internal abstract void ClearEnlistments();

        internal abstract void ReleaseLocks();

        internal abstract IEnumerable<Pair<CacheTransactionBase, AtomicLock>> GetNeededAtomicLocks();

        internal abstract IEnumerable<DataItem> DetermineMissingLocks();

        internal abstract IEnumerable<CacheTransactionLockStatus> GetStates();

        internal abstract bool Contains(DataItem item);

        internal abstract void CommitRawFiles();

        internal abstract void RollbackRawFiles();

        internal void CheckNotCompleting()
        {
            if (IsCompleting)
            {
                throw new InvalidOperationException("The transaction is already completing; its items cannot be changed.");
            }
        }

        /// <summary>
        /// Stores the changed items, one save per data source, each with the audit trail entries
        /// of its items.
        /// </summary>
        protected virtual void CommitTransaction()
        {
            List<DataItem> items = TransactionedItems.ToList();
            foreach (DataItem item in items)
            {
                // An item moved out of its parent without a new one (Parent set to null) leaves the
                // vault: it is stored, and audited, as deleted (the Studio counts it so, too).
                if (item.Moved && !item.Recursive && item.ParentInternal == null)
                {
                    item.Deleted = true;
                }
                item.OnCommitting();
            }

            var itemsByAdapter = new Dictionary<IDataSourceAdapter, Dictionary<DataItem, ItemTransactionOptions>>();
            var entriesByAdapter = new Dictionary<IDataSourceAdapter, List<SharedItemAuditTrailEntry>>();
            foreach (DataItem item in items)
            {
                IDataSourceAdapter adapter = GetAdapter(item);
                ItemTransactionOptions options = CacheTransactionOptions.Create(item);
                if (adapter == null || options == null)
                {
                    continue;
                }
                if (!itemsByAdapter.ContainsKey(adapter))
                {
                    itemsByAdapter.Add(adapter, new Dictionary<DataItem, ItemTransactionOptions>());
                    entriesByAdapter.Add(adapter, new List<SharedItemAuditTrailEntry>());
                }
                itemsByAdapter[adapter][item] = options;
                entriesByAdapter[adapter].AddRange(item.GetNewAuditTrailEntries(this));
            }

            // A transaction without a user of its own is made by the user logged on to this
            // thread (or process); without one nothing can be saved.
            IIdentity user = itemsByAdapter.Count > 0 ? User ?? Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.LoggedOnUser : User;
            foreach (KeyValuePair<IDataSourceAdapter, Dictionary<DataItem, ItemTransactionOptions>> pair in itemsByAdapter)
            {
                m_SavedAdapters.Add(pair.Key);
                AdapterSaveResult result = pair.Key.Save(pair.Value, entriesByAdapter[pair.Key], Id, user, Comment, false, VersioningEnabled,
                    new List<Guid>(), ReplicationSaveOperationType, DeferredReplication,
                    new TransactionProgressSettings(ReportProgress));
                m_SaveResults.Add(new KeyValuePair<IDictionary<DataItem, ItemTransactionOptions>, AdapterSaveResult>(pair.Value, result));
            }

            // Items of the inner transactions of a merge are stored now; those transactions must
            // not store them again when they prepare.
            foreach (DataItem item in items)
            {
                if (item.CacheTransaction != null)
                {
                    item.CacheTransaction.IsSaved = true;
                }
            }
            IsSaved = true;
        }

        /// <summary>
        /// The callbacks told of the save's progress (0..1), its state and whether it can still be
        /// cancelled; one that returns false while it can cancels the save.
        /// </summary>
        internal List<Func<double, TransactionCommitState, bool, bool>> ProgressCallbacks { get; } =
            new List<Func<double, TransactionCommitState, bool, bool>>();

        private void ReportProgress(TransactionCommitState state, double progress)
        {
            // Until the data vaults commit, nothing stored is visible and the save can be cancelled.
            bool canCancel = state == TransactionCommitState.Saving;
            List<Func<double, TransactionCommitState, bool, bool>> callbacks;
            lock (ProgressCallbacks)
            {
                callbacks = ProgressCallbacks.ToList();
            }
            foreach (var callback in callbacks)
            {
                if (!callback(progress, state, canCancel) && canCancel)
                {
                    throw new TransactionCancelledException();
                }
            }
        }

        /// <summary>
        /// Stores the items ahead of the commit of the system transaction (which then only commits
        /// the data vaults). If storing fails, the data vault transactions are rolled back, but the
        /// items keep their changes and the system transaction stays active, so the save can be
        /// tried again.
        /// </summary>
        internal void SaveKeepingChanges()
        {
            if (IsSaved)
            {
                return;
            }
            IsCompleting = true;
            try
            {
                CommitTransaction();
            }
            catch
            {
                RollbackDataVaults();
                throw;
            }
            finally
            {
                IsCompleting = false;
            }
        }

        /// <summary>
        /// Drops the changes of the items after the system transaction rolled back.
        /// </summary>
        protected virtual void RollbackTransaction()
        {
            RollbackCache(null);
        }

        /// <summary>
        /// Commits the data vault transactions the save opened; the stored items become visible
        /// to other clients.
        /// </summary>
        protected virtual void CommitDataVaults()
        {
            foreach (IDataSourceAdapter adapter in m_SavedAdapters)
            {
                adapter.Commit();
            }
            m_SavedAdapters.Clear();
            ApplySaveResults();
        }

        /// <summary>
        /// The items the transaction stored are now known as of its transaction: the number a
        /// later change of them tells the vault (which refuses the change if another client changed
        /// the item after that number), and the number up to which they count as read.
        /// </summary>
        private void ApplySaveResults()
        {
            foreach (KeyValuePair<IDictionary<DataItem, ItemTransactionOptions>, AdapterSaveResult> saved in m_SaveResults)
            {
                long number = saved.Value.CurrentTransaction.Number;
                var upToDate = new HashSet<Guid>(saved.Value.Result.UpToDateItems);
                foreach (KeyValuePair<DataItem, ItemTransactionOptions> pair in saved.Key)
                {
                    DataItem item = pair.Key;
                    if (item.Deleted || number <= 0 || !(pair.Value.MustBeSaved || upToDate.Contains(item.Id)))
                    {
                        continue;
                    }
                    item.LastTransactionNumber = number;
                    item.LastReloadTransactionNumber = number;
                    // its versions and audit trail now hold this transaction's: read again when asked for
                    item.DisposeAuditTrail();
                    // a stored new item is found by its id from now on (an old version's GetCurrentVersion)
                    ItemCache.AddItem(item);
                }
            }
            m_SaveResults.Clear();
        }

        /// <summary>
        /// Rolls back the data vault transactions the save opened. A failure is logged only, as a
        /// rollback runs after another error.
        /// </summary>
        protected void RollbackDataVaults()
        {
            foreach (IDataSourceAdapter adapter in m_SavedAdapters)
            {
                try
                {
                    adapter.Rollback();
                }
                catch (Exception exception)
                {
                    Log.Error("Rolling back the data vault transaction failed.", exception);
                }
            }
            m_SavedAdapters.Clear();
            m_SaveResults.Clear();
        }

        /// <summary>The adapters whose save opened a data vault transaction that is not ended yet.</summary>
        private readonly List<IDataSourceAdapter> m_SavedAdapters = new List<IDataSourceAdapter>();

        /// <summary>What each save stored, with the vault's result, until the transaction ends.</summary>
        private readonly List<KeyValuePair<IDictionary<DataItem, ItemTransactionOptions>, AdapterSaveResult>> m_SaveResults =
            new List<KeyValuePair<IDictionary<DataItem, ItemTransactionOptions>, AdapterSaveResult>>();

        /// <summary>
        /// The stored state becomes the items' state; the transaction leaves the cache.
        /// </summary>
        internal virtual void SetCommitted()
        {
            if (IsCommitted)
            {
                return;
            }
            IsCommitted = true;
            foreach (DataItem item in TransactionedItems.ToList())
            {
                item.OnCommitted();
            }
            ReleaseLocks();
            ClearEnlistments();
            Cache.CacheTransactionManager.RemoveTransactionAssignment(this);
        }

        /// <summary>
        /// Drops the changes of every item of the transaction; exception is the cause, if any.
        /// </summary>
        internal void RollbackCache(Exception exception)
        {
            if (IsRolledBack)
            {
                return;
            }
            IsRolledBack = true;
            Exception = exception;
            RollbackRawFiles();
            var items = TransactionedItems.ToList();
            foreach (DataItem item in items)
            {
                item.OnRollingBack();
            }
            foreach (DataItem item in items)
            {
                // One item failing (a chromatogram loading its sequence that was never stored) does
                // not stop the others; a failure is logged only, as a rollback runs after another error.
                try
                {
                    item.OnRolledBack();
                }
                catch (Exception rollbackException)
                {
                    Log.Error("Rolling back an item of the transaction failed.", rollbackException);
                }
            }
            ReleaseLocks();
            ClearEnlistments();
            Cache.CacheTransactionManager.RemoveTransactionAssignment(this);
        }

        internal static IDataSourceAdapter GetAdapter(DataItem item)
        {
            DataSource dataSource = item.DataSourceInternal ?? item.OldDataSource;
            return dataSource == null ? null : dataSource.ConnectionAdapter as IDataSourceAdapter;
        }

        #region IEnlistmentNotification
        // The transaction manager may call these on a thread of its own (Mono prepares every
        // volatile enlistment on a pool thread and waits for it), where the item cache of this
        // transaction is not the current one; they run with it as the current cache.
        void IEnlistmentNotification.Prepare(PreparingEnlistment preparingEnlistment)
        {
            InCache(() =>
            {
                try
                {
                    IsCompleting = true;
                    if (!IsSaved)
                    {
                        CommitTransaction();
                    }
                    preparingEnlistment.Prepared();
                }
                catch (Exception exception)
                {
                    Log.Error("Storing the items of the transaction failed.", exception);
                    RollbackDataVaults();
                    RollbackCache(exception);
                    preparingEnlistment.ForceRollback(exception);
                }
            });
        }

        void IEnlistmentNotification.Commit(Enlistment enlistment)
        {
            try
            {
                InCache(() =>
                {
                    CommitDataVaults();
                    CommitRawFiles();
                    SetCommitted();
                });
            }
            finally
            {
                enlistment.Done();
            }
        }

        void IEnlistmentNotification.Rollback(Enlistment enlistment)
        {
            try
            {
                InCache(() =>
                {
                    RollbackDataVaults();
                    RollbackTransaction();
                });
            }
            finally
            {
                enlistment.Done();
            }
        }

        private void InCache(Action action)
        {
            if (ReferenceEquals(ItemCache.Current, Cache))
            {
                action();
                return;
            }

            using (new CacheScope(Cache))
            {
                action();
            }
        }

        void IEnlistmentNotification.InDoubt(Enlistment enlistment)
        {
            enlistment.Done();
        }
        #endregion
    }
}
