using System.Collections.ObjectModel;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// This class holds a collection of subordinate transactions that are assigned to independent transaction objects in the application code.
	/// </summary>
	internal class AssignedTransactionsCollection : KeyedCollection<System.Transactions.Transaction, CacheTransactionBase>
	{
		public AssignedTransactionsCollection()
		{
		}

		protected override System.Transactions.Transaction GetKeyForItem(CacheTransactionBase cacheTransaction)
		{
			// Keying by the system transaction makes Add throw ArgumentException when a second
			// cache transaction joins the same system transaction.
			return cacheTransaction.SystemTransaction;
		}
	}
}
