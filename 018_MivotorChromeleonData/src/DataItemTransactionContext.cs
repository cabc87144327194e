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
        private readonly IDataItem m_DataItem;
        private readonly bool m_IncludeChildren;

        public DataItemTransactionContext(IDataItem dataItem, bool includeChildren)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            m_DataItem = dataItem;
            m_IncludeChildren = includeChildren;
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
            LockingComponent.AddLocksToTransaction(atomicLock, Transaction, true);
            return true;
        }

        public void NotifyLockChanged(Transaction t, ITransactionLockStatus status)
        {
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
