namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Common;
	using Mivotor.Chromeleon.Common;
	using log4net;

	using Properties;

	internal class DatasourceTransactions : IDisposable
	{
		/// <summary>
		/// One day in seconds: 24*60*60 = 86400.
		/// </summary>
		internal const int TRANSACTION_TIMEOUT_SEC = 24*60*60;

		private readonly object SyncRoot = new object ();
		private readonly Dictionary<Guid, TransactionWithTimeStamp> m_Transactions
			= new Dictionary<Guid, TransactionWithTimeStamp> ();
		private static readonly ILog s_Log = LogManager.GetLogger (LogNames.ShortName<DatasourceTransactions> ());

		private class TransactionWithTimeStamp
		{
			public TransactionWithTimeStamp (DatasourceTransaction datasourceTransaction, DateTimeOffset creationTime)
			{
				Transaction = datasourceTransaction;
				CreationTime = creationTime;
			}

			public DatasourceTransaction Transaction { get; private set; }
			public DateTimeOffset CreationTime { get; private set; }
		}

		//for unit testing of subobjects
		internal ILookup<Guid, DatasourceTransaction> Unittest_Transactions
		{
			get
			{
                return this.m_Transactions.Values.ToLookup (p => p.Transaction.Id, p => p.Transaction);
            }
		}

		public DatasourceTransactions ()
		{
		}

		internal void CleanUp ()
		{
			ITimeProvider timeProvider = ServiceLocator.GetService<ITimeProvider> ();
			List<DatasourceTransaction> outdatedTransactions;
			lock (SyncRoot)
			{
				DateTimeOffset now = timeProvider.Now;
				// Collected and removed under the lock, but rolled back outside it so slow
				// rollbacks don't block other callers.
				outdatedTransactions = m_Transactions.Values.Where (t => IsExpired (now, t.CreationTime)).Select (t => t.Transaction).ToList ();
				foreach (DatasourceTransaction outdatedTransaction in outdatedTransactions)
				{
					m_Transactions.Remove (outdatedTransaction.Id);
				}
			}
			// only necessary if a transaction holds a lock on a file
			foreach (DatasourceTransaction outdatedTransaction in outdatedTransactions)
			{
				outdatedTransaction.Rollback ();
			}
		}

		private static bool IsExpired (DateTimeOffset now, DateTimeOffset creationTime)
		{
			// Boundary is inclusive: a transaction exactly 86400 seconds old counts as expired.
			return (now - creationTime).TotalSeconds >= TRANSACTION_TIMEOUT_SEC;
		}

		public DatasourceTransaction this [Guid transactionId]
		{
			get
			{
				lock (SyncRoot)
				{
					if (m_Transactions.ContainsKey (transactionId) == false)
					{
						throw new InvalidOperationException (Resources.ERR_INVALID_TRANSACTION);
					}
					return m_Transactions[transactionId].Transaction;
				}
			}
		}

		public DatasourceTransaction GetOrCreateTransaction (Guid transactionId)
		{
			ITimeProvider timeProvider = ServiceLocator.GetService<ITimeProvider> ();
			lock (SyncRoot)
			{
				// An empty id means "start a new one"; the new transaction's own Id becomes the
				// key, and its creation time starts the timeout clock.
				if (transactionId == Guid.Empty)
				{
					var transaction = new DatasourceTransaction ();
					DateTimeOffset creationTime = timeProvider.Now;
					m_Transactions.Add (transaction.Id, new TransactionWithTimeStamp (transaction, creationTime));

					s_Log.DebugFormat ("creating transaction {0}", transaction.Id);
					return transaction;
				}

				if (m_Transactions.ContainsKey (transactionId) == false)
				{
					throw new InvalidOperationException (Resources.ERR_INVALID_TRANSACTION);
				}
				// Goes through the indexer, which takes the same lock again; that is allowed
				// because Monitor locks are reentrant on one thread.
				return this[transactionId];
			}
		}

		public void Commit (Guid transactionId, bool rollbackOnError)
		{
			s_Log.DebugFormat ("committing transaction {0}", transactionId);
			TransactionWithTimeStamp transactionWithTimeStamp;
			lock (SyncRoot)
			{
				if (m_Transactions.TryGetValue (transactionId, out transactionWithTimeStamp) == false)
				{
					throw new InvalidOperationException (Resources.ERR_INVALID_TRANSACTION);
				}
			}

			try
			{
				transactionWithTimeStamp.Transaction.Commit (rollbackOnError);
			}
			catch
			{
				// if commit fails, because of a bug, or because of corrupt data, the client cannot close the
				// transaction, so it remains forever. So we close it in case of an error. If the error is
				// recoverable, the close operation will fail, and the client must retry the commit!
				if (transactionWithTimeStamp.Transaction.Status != DatasourceTransaction.TransactionStatus.Active)
				{
					// Remove only when no longer Active: a rolled-back or committed transaction no
					// longer needs tracking, but one that failed and is still active must stay
					// tracked so the client can retry the commit.
					lock (SyncRoot)
					{
						m_Transactions.Remove (transactionId);
					}
				}
				throw;
			}

			// Removed only after a successful commit, so a failed lookup-then-commit race never
			// drops an entry that was not committed.
			lock (SyncRoot)
			{
				m_Transactions.Remove (transactionId);
			}
		}

		public void Rollback (Guid transactionId)
		{
			s_Log.DebugFormat ("rolling back transaction {0}", transactionId);
			TransactionWithTimeStamp transactionWithTimeStamp;
			lock (SyncRoot)
			{
				if (m_Transactions.TryGetValue (transactionId, out transactionWithTimeStamp) == false)
				{
					throw new InvalidOperationException (Resources.ERR_INVALID_TRANSACTION);
				}

				// Removed under the lock before rolling back, so a second Rollback or Commit on
				// the same id fails with the invalid-transaction error instead of acting twice.
				m_Transactions.Remove (transactionId);
			}
			transactionWithTimeStamp.Transaction.Rollback ();
		}

		public void Dispose ()
		{
			List<DatasourceTransaction> outstandingTransactions;
			lock (SyncRoot)
			{
				// Snapshot and clear under the lock, then roll back outside it, so every
				// still-open transaction is rolled back exactly once on shutdown.
				outstandingTransactions = m_Transactions.Values.Select (t => t.Transaction).ToList ();
				m_Transactions.Clear ();
			}
			foreach (DatasourceTransaction outstandingTransaction in outstandingTransactions)
			{
				outstandingTransaction.Rollback ();
			}
			GC.SuppressFinalize (this);
		}
	}
}
