using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

using Mivotor.Chromeleon.Data.Locking;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The cache transaction of one system transaction: the items changed in it and the locks it
    /// needs.
    /// </summary>
    internal class CacheTransaction : CacheTransactionBase
    {
        private readonly List<DataItem> m_Items = new List<DataItem>();
        private readonly List<AtomicLock> m_AtomicLocks = new List<AtomicLock>();

        public CacheTransaction(ItemCache cache, Transaction transaction)
            : base(cache, transaction)
        {
        }

        /// <summary>
        /// Adds item to the items stored by this transaction.
        /// </summary>
        internal void Enlist(DataItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (!m_Items.Contains(item))
            {
                m_Items.Add(item);
            }
        }

        internal override IEnumerable<DataItem> TransactionedItems
        {
            get { return m_Items; }
        }

        internal override CacheTransaction FirstSimpleTransaction
        {
            get { return this; }
        }

        internal override void ClearEnlistments()
        {
            foreach (DataItem item in m_Items)
            {
                if (item.CacheTransaction == this)
                {
                    item.CacheTransaction = null;
                }
            }
            m_Items.Clear();
        }

        internal override bool Contains(DataItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            return m_Items.Contains(item);
        }

        /// <summary>
        /// Takes the locks of toLock into the transaction and returns those it did not hold yet.
        /// </summary>
        internal AtomicLock MergeInAtomarLock(AtomicLock toLock)
        {
            if (toLock == null)
                throw new ArgumentNullException("toLock");

            var held = new HashSet<IDataItem>(m_AtomicLocks.SelectMany(l => l.AllLocks));
            var result = new AtomicLock(toLock.ChangedItem, toLock.Operation);
            result.NormalLocks.AddRange(toLock.NormalLocks.Where(item => !held.Contains(item)).Distinct());
            result.RecursiveLocks.AddRange(toLock.RecursiveLocks.Where(item => !held.Contains(item)).Distinct());
            result.RecursiveLocksIgnoreChildrenStale.AddRange(toLock.RecursiveLocksIgnoreChildrenStale.Where(item => !held.Contains(item)).Distinct());
            if (!result.IsEmpty)
            {
                m_AtomicLocks.Add(result);
            }
            return result;
        }

        /// <summary>
        /// The items the transaction holds or requests locks for.
        /// </summary>
        internal IEnumerable<DataItem> GetNeededLockedItems()
        {
            return m_AtomicLocks.SelectMany(l => l.AllLocks).Cast<DataItem>().Distinct();
        }

        internal override IEnumerable<Pair<CacheTransactionBase, AtomicLock>> GetNeededAtomicLocks()
        {
            return m_AtomicLocks.Select(l => new Pair<CacheTransactionBase, AtomicLock>(this, l)).ToList();
        }

        /// <summary>
        /// The needed items that are not locked (any more).
        /// </summary>
        internal override IEnumerable<DataItem> DetermineMissingLocks()
        {
            return GetNeededLockedItems().Where(item =>
                item.ItemStatus.CurrentState != LockableItemStates.Locked &&
                item.ItemStatus.CurrentState != LockableItemStates.LockedRecursive);
        }

        internal override IEnumerable<CacheTransactionLockStatus> GetStates()
        {
            yield return LockState;
        }

        /// <summary>
        /// Called when a lock request of this transaction was sent: the requested items belong to it.
        /// </summary>
        internal void OnActionCreated(AcquireAction action)
        {
            LockState.m_PendingAcquireActions.Add(action);
            foreach (DataItem item in action.RequestedItems)
            {
                item.ItemStatus.LockingTransaction = this;
            }
        }

        /// <summary>
        /// Called when a lock request returned; exception is null on success.
        /// </summary>
        internal void OnActionReturned(AcquireAction action, Exception exception)
        {
            LockState.m_PendingAcquireActions.Remove(action);
            if (exception != null)
            {
                LockState.SetToError(exception);
            }
            else if (!DetermineMissingLocks().Any())
            {
                LockState.SetToLocked();
            }
            else
            {
                LockState.SetToLockMissing();
            }
        }

        /// <summary>
        /// The items no longer belong to the transaction's locks.
        /// </summary>
        internal override void ReleaseLocks()
        {
            foreach (DataItem item in GetNeededLockedItems().Concat(m_Items))
            {
                if (item.ItemStatus.LockingTransaction == this)
                {
                    item.ItemStatus.LockingTransaction = null;
                }
            }
            m_AtomicLocks.Clear();
        }

        /// <summary>
        /// Commits on the raw file servers what the transaction left there: the raw file
        /// transactions its saves opened, and the temporary raw data items sent under its id.
        /// </summary>
        internal override void CommitRawFiles()
        {
            foreach (IDataSourceAdapter adapter in Adapters)
            {
                var dbAdapter = adapter as DbConnectionAdapter;
                if (dbAdapter == null)
                {
                    adapter.CommitRawFiles(Id);
                    continue;
                }
                if (ContainsSentTempRawData)
                {
                    dbAdapter.NoteRawFileTransactions(Id, new[] { Id });
                }
                dbAdapter.CommitRawFileTransactionsOf(Id);
            }
        }

        internal override void RollbackRawFiles()
        {
            foreach (IDataSourceAdapter adapter in Adapters)
            {
                var dbAdapter = adapter as DbConnectionAdapter;
                if (dbAdapter == null)
                {
                    adapter.RollbackRawFiles(Id);
                    continue;
                }
                if (ContainsSentTempRawData)
                {
                    dbAdapter.NoteRawFileTransactions(Id, new[] { Id });
                }
                dbAdapter.RollbackRawFileTransactionsOf(Id);
            }
        }

        private IEnumerable<IDataSourceAdapter> Adapters
        {
            get { return m_Items.Select(GetAdapter).Where(adapter => adapter != null).Distinct().ToList(); }
        }
    }
}
