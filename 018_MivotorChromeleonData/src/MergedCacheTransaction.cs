using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Locking;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
	// class MergedCacheTransaction
	internal class MergedCacheTransaction : CacheTransactionBase
	{
		private readonly List<CommittableTransaction> m_InnerTransactions = new List<CommittableTransaction>();

		/// <summary>
		/// Merges several (committable) <see cref="Transaction"/>s into one <see cref="CacheTransaction"/>.
		/// </summary>
		/// <param name="cache">see <see cref="CacheTransaction.CacheTransaction(ItemCache, Transaction)"/>.</param>
		/// <param name="transaction">see <see cref="CacheTransaction.CacheTransaction(ItemCache, Transaction)"/>.</param>
		/// <param name="innerTransactions">the <see cref="CommittableTransaction"/>s which are to be merged</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="innerTransactions"/> is <see langword="null"/>.</exception>
		/// <exception cref="InvalidOperationException">Thrown if <paramref name="innerTransactions"/> doesn't meet all the preconditions for being merged.</exception>
		public MergedCacheTransaction(ItemCache cache, Transaction transaction, IEnumerable<CommittableTransaction> innerTransactions)
			: base(cache, transaction)
		{
			if (cache == null)
				throw new ArgumentNullException("cache");
			if (transaction == null)
				throw new ArgumentNullException("transaction");
			if (innerTransactions == null)
				throw new ArgumentNullException("innerTransactions");

			// A null user, an empty comment and Guid.Empty mean "not yet set"; the first inner
			// transaction fills each, and later ones must match it.
			IIdentity mergedUser = null;
			string mergedComment = String.Empty;
			Guid tmpRawDataIndexId = Guid.Empty;
			Guid firstId = Guid.Empty;

			foreach (var innerTransaction in innerTransactions)
			{
				var innerCacheTransaction = cache.CacheTransactionManager.GetCacheTransaction(innerTransaction);

				var innerTransactionUser = innerCacheTransaction.User;
				// A null user on the first inner transaction leaves the slot open, so the next
				// non-null user becomes the merged user instead.
				if (mergedUser == null)
				{
					// first item is added
					mergedUser = innerTransactionUser;
				}
				else
				{
					//combine user information
					if (innerTransactionUser != null && mergedUser.Id != innerTransactionUser.Id)
					{
						// different user ids are not allowed in one merged transaction
						throw new InvalidOperationException();
					}
				}

				var innerTransactionComment = innerCacheTransaction.Comment;
				// An empty comment counts as unset, so an empty first comment lets the next one
				// win; a later empty comment differs from a set one and throws.
				if (mergedComment.Length == 0)
				{
					// first item is added
					mergedComment = innerTransactionComment;
				}
				else
				{
					// Mismatched comments cannot be merged, because the merged transaction carries
					// a single comment.
					if (mergedComment != innerTransactionComment)
					{
						// can't merge different comments
						throw new InvalidOperationException();
					}
				}

				if (innerCacheTransaction.ContainsSentTempRawData)
				{
					// At most one inner transaction may hold sent temporary raw data; a second one
					// throws.
					if (tmpRawDataIndexId != Guid.Empty)
					{
						// only the first inner transaction is allowed to
						// have tmp raw files which were sent to the RawServer
						// all other content is already committed
						throw new InvalidOperationException();
					}
					// Remembered so that the merged Id can be taken from the transaction owning
					// the raw files, not simply the first one.
					tmpRawDataIndexId = innerCacheTransaction.Id;
				}

				if (firstId == Guid.Empty)
				{
					// take the first id.
					firstId = innerCacheTransaction.Id;
				}

				InnerTransactions.Add(innerTransaction);
			}

			if (mergedUser != null)
			{
				User = mergedUser;
			}

			Comment = mergedComment;
			// The Id from the raw-data owner takes priority over the first Id; with no inner
			// transactions, Id keeps its base value.
			if (tmpRawDataIndexId != Guid.Empty)
			{
				// one of the transactions has RawData.TmpRoot content which
				// was already sent to the raw server.
				// The merged Transaction must inherit this id, which
				// is used upon rollback to rollback raw files from the rawserver.
				Id = tmpRawDataIndexId;
				ContainsSentTempRawData = true;
			}
			else if (firstId != Guid.Empty)
			{
				Id = firstId;
			}

			// Registration runs only after every check has passed, so a failed merge is never
			// registered.
			cache.CacheTransactionManager.RegisterMergedTransaction(this);
		} // Constructor()

		/// <summary>
		/// Drops only the references to the inner transactions; they are neither committed nor
		/// rolled back here.
		/// </summary>
		public void UnMerge()
		{
			InnerTransactions.Clear();
		} // UnMerge()

		internal override void ClearEnlistments()
		{
			foreach (CacheTransaction innerTransaction in InnerCacheTransactions)
			{
				innerTransaction.ClearEnlistments();
			}
		} // ClearEnlistments()

		internal override IEnumerable<DataItem> TransactionedItems
		{
			get
			{
				foreach (CacheTransaction transaction in InnerCacheTransactions)
				{
					foreach (DataItem item in transaction.TransactionedItems)
					{
						yield return item;
					}
				}
			}
		} // TransactionedItems

		internal override void ReleaseLocks()
		{
			foreach (CacheTransaction innerTransaction in InnerCacheTransactions)
			{
				innerTransaction.ReleaseLocks();
			}
		} // ReleaseLocks()

		internal override IEnumerable<Pair<CacheTransactionBase, AtomicLock>> GetNeededAtomicLocks()
		{
			// ToList evaluates the locks immediately instead of leaving a lazy sequence, unlike
			// the sibling members below.
			return InnerCacheTransactions.SelectMany(innerCacheTransaction => innerCacheTransaction.GetNeededAtomicLocks()).ToList();
		} // GetNeededAtomicLocks()

		internal override IEnumerable<DataItem> DetermineMissingLocks()
		{
			return InnerCacheTransactions.SelectMany(t => t.DetermineMissingLocks());
		} // DetermineMissingLocks()

		internal override IEnumerable<CacheTransactionLockStatus> GetStates()
		{
			return InnerCacheTransactions.SelectMany(t => t.GetStates());
		} // GetStates()

		internal override bool Contains(DataItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			foreach (CacheTransactionBase innerCacheTransaction in InnerCacheTransactions)
			{
				if (innerCacheTransaction.Contains(item))
					return true;
			}
			return false;
		} // Contains()

		/// <summary>
		/// The base transaction commits first; inner transactions are then committed only while
		/// still Active, so ones that have already finished are skipped.
		/// </summary>
		protected override void CommitTransaction()
		{
			base.CommitTransaction();

			foreach (CommittableTransaction committableTransaction in InnerTransactions)
			{
				if (committableTransaction.TransactionInformation.Status == TransactionStatus.Active)
				{
					committableTransaction.Commit();
				}
			}
		} // CommitTransaction()

        protected override void RollbackTransaction()
        {
            // The base rollback runs before the inner transactions are rolled back.
            base.RollbackTransaction();

            foreach (CommittableTransaction committableTransaction in InnerTransactions)
            {
                // take care that inner transaction is still active. In some situation (due to bugs) we
                // can get already into rollback calls but inner transaction not finished yet
                if (committableTransaction.TransactionInformation.Status == TransactionStatus.Active)
                {
                    committableTransaction.Rollback();
                }
            }
        } // RollbackTransaction()

		private IList<CommittableTransaction> InnerTransactions
		{
			get { return m_InnerTransactions; }
		}

		/// <summary>
		/// Each cache transaction is looked up again on every enumeration, so the result follows
		/// the manager's current mapping.
		/// </summary>
		private IEnumerable<CacheTransactionBase> InnerCacheTransactions
		{
			get
			{
				foreach (CommittableTransaction t in InnerTransactions)
				{
					yield return Cache.CacheTransactionManager.GetCacheTransaction(t);
				}
			}
		} // InnerCacheTransactions

		internal override void SetCommitted()
		{
			// Inner transactions are marked committed before the merged one.
			foreach (CacheTransactionBase innerCacheTransaction in InnerCacheTransactions)
			{
				innerCacheTransaction.SetCommitted();
			}
			base.SetCommitted();
		} // SetCommitted()

		internal override void CommitRawFiles()
		{
			foreach (CacheTransaction innerCacheTransaction in InnerCacheTransactions)
			{
				innerCacheTransaction.CommitRawFiles();
			}
		} // CommitRawFiles()

		internal override void RollbackRawFiles()
		{
			foreach (CacheTransaction innerCacheTransaction in InnerCacheTransactions)
			{
				innerCacheTransaction.RollbackRawFiles();
			}
		} // RollbackRawFiles()

		internal override CacheTransaction FirstSimpleTransaction
		{
			get
			{
				// An empty merge yields null; otherwise the lookup recurses into the first inner
				// transaction, which may itself be merged.
				var firstCacheTransaction = InnerCacheTransactions.FirstOrDefault();
				return (firstCacheTransaction != null) ? firstCacheTransaction.FirstSimpleTransaction : null;
			}
		} // FirstSimpleTransaction

	} // class MergedCacheTransaction
} // namespace Mivotor.Chromeleon.Data
