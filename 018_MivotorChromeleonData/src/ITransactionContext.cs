/*
 * Declares transaction handling for data items. This covers picking a transaction for an item, its
 * parent and its state flags, recording those states, locking the items, and receiving lock status
 * changes.
 */
using System.Transactions;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Data
{
	public interface ITransactionContext
	{
		Transaction GetAppropriateTransaction(IDataItem item, IParentItem parent, TransactionalItemStates status);
		bool HasTransactionContext(IDataItem dataItem);
		void UpdateTransactionalStates(Transaction transaction, IDataItem item, IParentItem parent, TransactionalItemStates states);

		bool LockAppropriateDataItems(IDataItem item, IParentItem parent, TransactionalItemStates status);
		void NotifyLockChanged(Transaction t, ITransactionLockStatus status);
	}

}
