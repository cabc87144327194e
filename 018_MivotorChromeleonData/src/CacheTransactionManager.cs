/*
 * Maps System.Transactions transactions to cache transactions for one ItemCache. The map is
 * static, so all managers share it; every access locks it, and each lookup checks that the entry
 * found belongs to this manager's cache. GetCacheTransaction creates and registers a
 * CacheTransaction on first use, RegisterMergedTransaction adds a merged entry only if the system
 * transaction is not yet mapped, and RemoveTransactionAssignment drops an entry. Lookup failures
 * are logged with the cache id and rethrown wrapped in a CacheTransactionException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Transactions;

using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
	internal class CacheTransactionManager
	{
		private ItemCache m_Cache;

		public CacheTransactionManager(ItemCache cache)
		{
			if (cache == null)
			{
				throw new ArgumentNullException("cache");
			}
			this.m_Cache = cache;
		}

		/// <summary>
		/// Static and shared by every manager, so a system transaction first used with one cache is
		/// refused by another cache's lookup.
		/// </summary>
		private static readonly AssignedTransactionsCollection s_AssignedTransactions = new AssignedTransactionsCollection();

		/// <summary>
		/// Returns all pending transactions of this cache.
		/// </summary>
		public IEnumerable<Transaction> PendingTransactions
		{
			get
			{
				// The copy is built under the lock, so callers can enumerate the result without
				// holding it.
				List<Transaction> pending = new List<Transaction>();
				lock (AssignedTransactions)
				{
					foreach (CacheTransactionBase cacheTrans in this.AssignedTransactions)
					{
						// Only simple CacheTransaction entries of this cache are listed; merged
						// entries are skipped.
						if ((cacheTrans.Cache == this.Cache) && (cacheTrans is CacheTransaction))
						{
							pending.Add(cacheTrans.SystemTransaction);
						}
					}
				}

				return pending;
			}
		}

		public CacheTransactionBase GetCacheTransaction(Transaction systemTransaction)
		{
			if (systemTransaction == null)
			{
				throw new ArgumentNullException("systemTransaction");
			}

			CacheTransactionBase cacheTrans;
			lock (AssignedTransactions)
			{
				try
				{
					if (this.AssignedTransactions.Contains(systemTransaction))
					{
						cacheTrans = this.AssignedTransactions[systemTransaction];
						// A system transaction maps to a single cache transaction, and that entry
						// is tied to one cache.
						if (cacheTrans.Cache != this.Cache)
						{
							throw new InvalidOperationException(ErrorMessages.TransactionDoesNotBelongToCache);
						}
					}
					else
					{
						cacheTrans = new CacheTransaction(this.Cache, systemTransaction);
						this.AssignedTransactions.Add(cacheTrans);
					}
				}
				catch (Exception exc)
				{
					var wrappedException = new CacheTransactionException(
						string.Format(CultureInfo.CurrentCulture, ErrorMessages.TransactionFailed, "GetCacheTransaction"), exc);

					CacheTransactionManager.Log.ErrorFormat("[{0}] CacheTransactionManager.GetCacheTransaction\r\n{1}",
						this.Cache.CacheId, wrappedException.ExtendedMessage(Environment.StackTrace));
					throw wrappedException;
				}
			}

			return cacheTrans;
		}

		/// <summary>
		/// Returns CacheTransaction assigned to transaction. CacheTransaction will be created if necessary. This method will throw if called for a merged transaction.
		/// </summary>
		/// <param name="systemTransaction">The system transaction which is used.</param>
		/// <returns>A <code>CacheTransaction</code>.</returns>
		public CacheTransaction GetSimpleCacheTransaction(Transaction systemTransaction)
		{
			// The entry found may be a MergedCacheTransaction added by RegisterMergedTransaction;
			// that case is rejected below rather than returned.
			CacheTransactionBase cacheTransaction = this.GetCacheTransaction(systemTransaction);
			CacheTransaction result = cacheTransaction as CacheTransaction;
			if (result == null)
			{
				if (cacheTransaction is MergedCacheTransaction)
				{
					throw new InvalidOperationException(ErrorMessages.CannotUseMergedTransaction);
				}
				else
				{
					throw new InvalidOperationException(ErrorMessages.UnknownTransactionType);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns only previous assigned CacheTransactionBase for transaction. May return null.
		/// </summary>
		/// <param name="systemTransaction">The system transaction which is used.</param>
		/// <returns>A <code>CacheTransaction</code>.</returns>
		internal CacheTransactionBase GetAssignedCacheTransaction(Transaction systemTransaction)
		{
			if (systemTransaction == null)
			{
				throw new ArgumentNullException("systemTransaction");
			}

			lock (AssignedTransactions)
			{
				try
				{
					if (this.AssignedTransactions.Contains(systemTransaction))
					{
						CacheTransactionBase cacheTransaction = this.AssignedTransactions[systemTransaction];

						if (cacheTransaction.Cache != this.Cache)
						{
							throw new InvalidOperationException(ErrorMessages.TransactionDoesNotBelongToCache);
						}

						return cacheTransaction;
					}
				}
				catch (Exception exc)
				{
					var wrappedException = new CacheTransactionException(
						string.Format(CultureInfo.CurrentCulture, ErrorMessages.TransactionFailed, "GetAssignedCacheTransaction"), exc);

					CacheTransactionManager.Log.ErrorFormat("[{0}] CacheTransactionManager.GetAssignedCacheTransaction\r\n{1}",
						this.Cache.CacheId, wrappedException.ExtendedMessage(Environment.StackTrace));
					throw wrappedException;
				}
			}

			// Reached only when nothing is assigned; unlike GetCacheTransaction, this never
			// creates an entry.
			return null;
		}

		internal void RemoveTransactionAssignment(CacheTransactionBase cacheTransaction)
		{
			lock (AssignedTransactions)
			{
				this.AssignedTransactions.Remove(cacheTransaction);
			}
		}

		internal void RegisterMergedTransaction(MergedCacheTransaction mergedTransaction)
		{
			if (mergedTransaction == null)
			{
				throw new ArgumentNullException("mergedTransaction");
			}

			lock (AssignedTransactions)
			{
				// An existing mapping blocks the merge, so an entry already in use is never
				// replaced; this exception is thrown as is, not wrapped.
				if (this.AssignedTransactions.Contains(mergedTransaction.SystemTransaction))
				{
					throw new InvalidOperationException(ErrorMessages.TransactionNotAvailableForMerge);
				}
				this.AssignedTransactions.Add(mergedTransaction);
			}
		}

		private AssignedTransactionsCollection AssignedTransactions
		{
			get
			{
				return s_AssignedTransactions;
			}
		}

		private ItemCache Cache
		{
			get
			{
				return this.m_Cache;
			}
		}

		private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(CacheTransaction)));
	}
}
