using System;
using System.Transactions;
using Mivotor.Chromeleon.Data.Locking;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The transaction context of one data item that a screen edits: changes to the item (and, when
    /// children are included, to the items below it) go into the context's <see cref="Transaction"/>,
    /// which locks them. The screen adds the context to the cache's <see cref="MultiTransactionContext"/>
    /// and commits or disposes the transaction itself.
    /// </summary>
    public class DataItemTransactionContext : ITransactionContext
    {
        /// <summary>How the context takes the locks of the items changed in it.</summary>
        public enum LockingBehavior
        {
            /// <summary>The first change starts the transaction and sends its lock request in the background; the result arrives later.</summary>
            StartsTransaction,
            /// <summary>The lock request is made at once, so a lock held elsewhere shows in the lock status
            /// before the change goes on (and the commit fails).</summary>
            FailsIfDataItemLocked
        }

        private readonly IDataItem m_DataItem;
        private readonly bool m_IncludeChildren;
        private readonly LockingBehavior m_LockingBehavior;

        /// <summary>Raised when the lock state of the context's transaction changes.</summary>
        public event EventHandler<LockingChangedEventArgs> LockingChanged;

        public DataItemTransactionContext(IDataItem dataItem, bool includeChildren)
            : this(dataItem, includeChildren, LockingBehavior.StartsTransaction)
        {
        }

        public DataItemTransactionContext(IDataItem dataItem, bool includeChildren, LockingBehavior lockingBehavior)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            m_DataItem = dataItem;
            m_IncludeChildren = includeChildren;
            m_LockingBehavior = lockingBehavior;
        }

        /// <summary>The transaction the item's changes go into.</summary>
        public Transaction Transaction { get; set; }

        public Transaction GetAppropriateTransaction(IDataItem item, IParentItem parent, TransactionalItemStates status)
        {
            return IsInContext(item, parent) ? Transaction : null;
        }

        public bool HasTransactionContext(IDataItem dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            return IsInContext(dataItem, null);
        }

        public void UpdateTransactionalStates(Transaction transaction, IDataItem item, IParentItem parent, TransactionalItemStates states)
        {
            // The transaction holds all changes of the item; nothing is recorded apart from it.
        }

        public bool LockAppropriateDataItems(IDataItem item, IParentItem parent, TransactionalItemStates status)
        {
            if (Transaction == null || !IsInContext(item, parent))
            {
                return false;
            }
            var atomicLock = new AtomicLock(item, status);
            LockingGranularityHelper.CollectAppropriateDataItemsForLock(item, parent as IDataItem, status, atomicLock);
            LockingComponent.AddLocksToTransaction(atomicLock, Transaction, m_LockingBehavior != LockingBehavior.FailsIfDataItemLocked);
            return true;
        }

        public void NotifyLockChanged(Transaction t, ITransactionLockStatus status)
        {
            var handler = LockingChanged;
            if (handler != null && t == Transaction)
            {
                handler(this, new LockingChangedEventArgs(t, status));
            }
        }

        private bool IsInContext(IDataItem item, IParentItem parent)
        {
            if (item == m_DataItem)
            {
                return true;
            }
            if (!m_IncludeChildren || item == null)
            {
                return false;
            }
            for (IDataItem ancestor = (parent as IDataItem) ?? item.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                if (ancestor == m_DataItem)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
