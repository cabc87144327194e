using System;
using System.Collections.Generic;
using System.Transactions;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Locking;
using log4net;

namespace Mivotor.Chromeleon.Data
{
	// class MultiTransactionContext
	public class MultiTransactionContext : ITransactionContext
	{
		/// <summary>
		/// Sub-contexts are asked in reverse order of addition, so the most recently added one
		/// wins, with the preferred context checked before all of them.
		/// </summary>
		private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(MultiTransactionContext)));

		private readonly List<ITransactionContext> m_SubTransactionContexts;
		private ITransactionContext m_PreferredSubTransactionContext;

		/// <summary>
		/// Creates an instance with zero <see cref="ITransactionContext"/>s added.
		/// </summary>
		public MultiTransactionContext()
		{
			m_SubTransactionContexts = new List<ITransactionContext>();
		} // Constructor()

		/// <summary>
		/// Adds a new sub <see cref="ITransactionContext"/>.
		/// </summary>
		/// <param name="transactionContext">the sub <see cref="ITransactionContext"/> which is to be added</param>
		public void AddSubTransactionContext(ITransactionContext transactionContext)
		{
			m_SubTransactionContexts.Add(transactionContext);
		} // AddSubTransactionContext()

		/// <summary>
		/// Removes an existing sub <see cref="ITransactionContext"/>.
		/// </summary>
		/// <param name="transactionContext">the sub <see cref="ITransactionContext"/> which is to be removed</param>
		public void RemoveSubTransactionContext(ITransactionContext transactionContext)
		{
			m_SubTransactionContexts.Remove(transactionContext);

			if (m_PreferredSubTransactionContext == transactionContext)
			{
				m_PreferredSubTransactionContext = null;
			}
		} // RemoveSubTransactionContext()


		/// <summary>
		/// Lets you specify a <see cref="PreferredSubTransactionContext"/>, which will be used as
		/// first <see cref="ITransactionContext"/> within this <see cref="MultiTransactionContext"/>.
		/// </summary>
		public ITransactionContext PreferredSubTransactionContext
		{
			get
			{
				// A preferred context only counts while it is still among the sub-contexts; one
				// removed later reads as null.
				if (m_SubTransactionContexts.Contains(m_PreferredSubTransactionContext))
				{
					return m_PreferredSubTransactionContext;
				}
				return null;
			}
			set
			{
				// A value that has not been added, or null, clears the preference instead of being
				// stored.
				if (m_SubTransactionContexts.Contains(value))
				{
					m_PreferredSubTransactionContext = value;
				}
				else
				{
					m_PreferredSubTransactionContext = null;
				}
			}
		} // PreferredSubTransactionContext

		#region ITransactionContext Members
		/// <summary>
		/// Determines an appropriate <see cref="Transaction"/> for specified DataItem, ParentItem and TransactionalItemState. 
		/// </summary>
		/// <param name="item">the <see cref = "IDataItem">DataItem</see> for which a transaction should be identified</param>
		/// <param name="parent">The <see cref = "IParentItem">ParentItem</see> of item.</param>
		/// <param name="status">the <see cref = "TransactionalItemStates">TransactionalItemState</see></param>
		/// <returns>The <see cref = "Transaction">Transaction</see> if some transaction can be used or <c>null</c> if no transaction shuld be used at all.</returns>
		public Transaction GetAppropriateTransaction(IDataItem item, IParentItem parent, TransactionalItemStates status)
		{
			// An ambient transaction always wins over every sub-context.
			if (Transaction.Current != null)
			{
				return Transaction.Current;
			}

			var filteredSubTransactionContexts = new List<ITransactionContext>(m_SubTransactionContexts);
			if (PreferredSubTransactionContext != null)
			{
				var transaction = PreferredSubTransactionContext.GetAppropriateTransaction(item, parent, status);
				if (transaction != null)
				{
					return transaction;
				}
				// The preferred context is removed from the list so that it is not asked a second
				// time.
				filteredSubTransactionContexts.Remove(PreferredSubTransactionContext);
			}

			// run through filtered sub transaction contexts in reverse order
			for (int i = filteredSubTransactionContexts.Count - 1; i >= 0; i--)
			{
				ITransactionContext subTransactionContext = filteredSubTransactionContexts[i];
				Transaction transaction = subTransactionContext.GetAppropriateTransaction(item, parent, status);
				if (transaction != null)
				{
					return transaction;
				}
			}
			return null;
		} // GetAppropriateTransaction()

		/// <summary>
		/// Determines whether an associated <see cref = "ITransactionContext">ITransactionContext</see>
		/// instance exists for the specified <paramref name="dataItem"/>.
		/// </summary>
		/// <param name="dataItem">the <see cref = "IDataItem">DataItem</see></param>
		/// <returns><c>true</c> if an associated <see cref = "ITransactionContext">ITransactionContext</see>
		/// instance exists for the specified <paramref name="dataItem"/>, otherwise <c>false</c>.</returns>
		/// <exception cref = "ArgumentNullException">Thrown if <paramref name="dataItem"/> is <c>null</c>.</exception>
		public bool HasTransactionContext(IDataItem dataItem)
		{
			if (dataItem == null)
			{
				throw new ArgumentNullException("dataItem");
			}

			// Under an ambient transaction every item counts as having a context.
			if (Transaction.Current != null)
			{
				// items are always locked in the main transaction and released after this transaction is committed
				return true;
			}

			for (int i = m_SubTransactionContexts.Count - 1; i >= 0; i--)
			{
				if (m_SubTransactionContexts[i].HasTransactionContext(dataItem))
				{
					return true;
				}
			}
			return false;
		} // HasTransactionContext()

		/// <summary>
		/// Updates the transactional states of a specified item.
		/// </summary>
		/// <param name="transaction">the <see cref = "Transaction"/></param>
		/// <param name="item">the <see cref = "IDataItem">DataItem</see></param>
		/// <param name="parent">the <see cref = "IParentItem">ParentItem</see></param>
		/// <param name="states">the <see cref = "TransactionalItemStates">TransactionalItemState</see></param>
		public void UpdateTransactionalStates(Transaction transaction, IDataItem item, IParentItem parent, TransactionalItemStates states)
		{
			// Nothing is done for the ambient transaction; when nothing holds the item, the call
			// has no effect.
			if (transaction == Transaction.Current)
			{
				return;
			}
			var filteredSubTransactionContexts = new List<ITransactionContext>(m_SubTransactionContexts);
			// Unlike the other methods, the preferred context is used only if it holds the item,
			// and it is never removed from the list; a preferred context without the item is
			// therefore asked again in the loop.
			if ((PreferredSubTransactionContext != null) && PreferredSubTransactionContext.HasTransactionContext(item))
			{
				PreferredSubTransactionContext.UpdateTransactionalStates(transaction, item, parent, states);
				return;
			}

			for (int i = filteredSubTransactionContexts.Count - 1; i >= 0; i--)
			{
				ITransactionContext subTransactionContext = filteredSubTransactionContexts[i];
				if (subTransactionContext.HasTransactionContext(item))
				{
					subTransactionContext.UpdateTransactionalStates(transaction, item, parent, states);
					return;
				}
			}
		} // UpdateTransactionalStates()

        /// <summary>
        /// Locks the <see cref = "LockableItemData">LockableItemDatas</see> that are related with the specified Item and ParentItem when the specifed <see cref = "TransactionalItemStates">TransactionalItemState</see> is set.
        /// </summary>
        /// <param name="dataItem">the <see cref = "IDataItem">DataItem</see></param>
        /// <param name="parent">the <see cref = "IParentItem">ParentItem</see> of item.</param>
        /// <param name="status">the <see cref = "TransactionalItemStates">TransactionalItemState</see></param>
        /// <returns><see langword = "true"/> if a <see cref = "ITransactionContext">ITransactionContext</see> was found and used for locking, otherwise <see langword = "false"/>.</returns>
        public bool LockAppropriateDataItems(IDataItem dataItem, IParentItem parent, TransactionalItemStates status)
        {
            if (Transaction.Current != null)
			{
                // With no CacheTransactionScope active, only a plain TransactionScope is present,
                // so locking happens immediately.
                if (CacheTransactionScope.s_currentScope == null)
                {
                    string logMessage = "Direct usage of TransactionScope is deprecated. Use CacheTransactionScope instead.";
                    s_Log.Debug(logMessage);
                    DoLockAppropriateDataItems(dataItem, parent, status);
                }
			    else
                {
                    // A locking option other than Immediate or Late falls through without locking,
                    // yet the method still returns true.
                    switch (CacheTransactionScope.s_currentScope.LockingOption)
                    {
                        case CacheTransactionScopeLockingOption.Immediate:
                            DoLockAppropriateDataItems(dataItem, parent, status);
                            break;
                        // Late locking only associates the collected items with the transaction;
                        // the locks are added later.
                        case CacheTransactionScopeLockingOption.Late:
                            {
                                AtomicLock atomicLock = new AtomicLock(dataItem, status);
                                LockingGranularityHelper.CollectAppropriateDataItemsForLock(dataItem, parent, status, atomicLock);
                                LockingComponent.AssociateLockableItemsWithTransaction(atomicLock, Transaction.Current);
                            }
                            break;
                    }
                }
				// We have at least one Transaction context. This means we must lock all sub-root items in the main
				// transaction to avoid that dependent sub transactions are not all committed in the same moment.
				return true;
			}

			var filteredSubTransactionContexts = new List<ITransactionContext>(m_SubTransactionContexts);
			if (PreferredSubTransactionContext != null)
			{
				bool returnValue = PreferredSubTransactionContext.LockAppropriateDataItems(dataItem, parent, status);
				if (returnValue)
				{
					return true;
				}
				filteredSubTransactionContexts.Remove(PreferredSubTransactionContext);
			}

			// run through filtered sub transaction contexts in reverse order
			for (int i = filteredSubTransactionContexts.Count - 1; i >= 0; i--)
			{
				ITransactionContext subTransactionContext = filteredSubTransactionContexts[i];
				bool returnValue = subTransactionContext.LockAppropriateDataItems(dataItem, parent, status);
				if (returnValue)
				{
					return true;
				}
			}
			return false;
		} // LockAppropriateDataItems()

		/// <summary>
		/// Notfies the <see cref = "ITransactionContext">ITransactionContext</see> about a lock change.
		/// </summary>
		/// <param name="t">the <see cref = "Transaction">Transaction</see></param>
		/// <param name="newState">the new <see cref = "ITransactionLockStatus">ITransactionLockStatus</see></param>
		public void NotifyLockChanged(Transaction t, ITransactionLockStatus newState)
		{
			// Under an ambient transaction no sub-context is notified.
			if (Transaction.Current != null)
			{
				return;
			}

			// Every sub-context is notified, newest first, whatever the preferred context is.
			for (int i = m_SubTransactionContexts.Count - 1; i >= 0; i--)
			{
				ITransactionContext subTransactionContext = m_SubTransactionContexts[i];
				subTransactionContext.NotifyLockChanged(t, newState);
			}
		} // NotifyLockChanged()

		#endregion

		private static void DoLockAppropriateDataItems(IDataItem dataItem, IParentItem parent, TransactionalItemStates status)
		{
			AtomicLock atomicLock = new AtomicLock(dataItem, status);
			LockingGranularityHelper.CollectAppropriateDataItemsForLock(dataItem, parent, status, atomicLock);
			// The locks are added to the ambient transaction, so callers must ensure that
			// Transaction.Current is not null.
			LockingComponent.AddLocksToTransaction(atomicLock, Transaction.Current, true);
		} // DoLockAppropriateDataItems()
	} // class MultiTransactionContext
} // namespace Mivotor.Chromeleon.Data
