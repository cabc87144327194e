using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Replication;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Sets how the items of a system transaction are stored when it commits (comment, user,
    /// versioning, replication) and tells the transactions and items pending in the current item
    /// cache.
    /// </summary>
    public static class TransactionHelper
    {
        /// <summary>The system transactions of the current item cache that have changed items.</summary>
        public static IEnumerable<Transaction> PendingTransactions
        {
            get { return CurrentCache.CacheTransactionManager.PendingTransactions; }
        }

        /// <summary>The items a system transaction changed.</summary>
        public static IEnumerable<IDataItem> PendingItems(this Transaction transaction)
        {
            CacheTransactionBase cacheTransaction = CurrentCache.CacheTransactionManager.GetAssignedCacheTransaction(Check(transaction));
            return cacheTransaction == null ? Enumerable.Empty<IDataItem>() : cacheTransaction.TransactionedItems.Cast<IDataItem>().ToList();
        }

        /// <summary>The comment the transaction is logged with.</summary>
        public static void SetTransactionComment(this Transaction transaction, string comment)
        {
            GetCacheTransaction(transaction).Comment = comment ?? string.Empty;
        }

        /// <summary>The user the transaction is logged for.</summary>
        public static void SetTransactionUser(this Transaction transaction, IIdentity user)
        {
            GetCacheTransaction(transaction).User = user;
        }

        /// <summary>Whether the transaction makes new versions, whatever the data vault's setting.</summary>
        public static void SetVersioningEnabled(Transaction transaction, bool enabled)
        {
            GetCacheTransaction(transaction).VersioningEnabled = enabled;
        }

        /// <summary>Whether the transaction's changes are replicated later rather than at once.</summary>
        public static void SetIsDeferredReplication(Transaction transaction, bool deferred)
        {
            GetCacheTransaction(transaction).DeferredReplication = deferred;
        }

        /// <summary>The transaction's changes are stored without the replication of redirected sequences.</summary>
        public static void IgnoreReplicationFramework(Transaction transaction)
        {
            GetCacheTransaction(transaction).ReplicationSaveOperationType = ReplicationSaveOperationType.IgnoreReplicationFramework;
        }

        /// <summary>The comment the transaction is logged with (empty if none was set).</summary>
        public static string TransactionComment(this Transaction transaction)
        {
            return GetCacheTransaction(transaction).Comment;
        }

        /// <summary>
        /// The callback is told of the progress of the transaction's save (progress 0..1, state,
        /// whether it can still be cancelled); returning false while it can cancels the save with a
        /// <see cref="TransactionCancelledException"/>.
        /// </summary>
        public static void RegisterProgressCallback(this Transaction transaction, Func<double, TransactionCommitState, bool, bool> callback)
        {
            var callbacks = GetCacheTransaction(transaction).ProgressCallbacks;
            lock (callbacks)
            {
                callbacks.Add(callback);
            }
        }

        public static void UnregisterProgressCallback(this Transaction transaction, Func<double, TransactionCommitState, bool, bool> callback)
        {
            CacheTransactionBase cacheTransaction = CurrentCache.CacheTransactionManager.GetAssignedCacheTransaction(Check(transaction));
            if (cacheTransaction == null)
            {
                return;
            }
            lock (cacheTransaction.ProgressCallbacks)
            {
                cacheTransaction.ProgressCallbacks.Remove(callback);
            }
        }

        /// <summary>
        /// Commits the transaction. Its items are stored first; if that fails, the exception is
        /// thrown and the transaction stays active with its changes (nothing is rolled back), so
        /// the caller can resolve the cause and save again, or roll back.
        /// </summary>
        public static void CommitNoRollback(this CommittableTransaction transaction)
        {
            CacheTransactionBase cacheTransaction = CurrentCache.CacheTransactionManager.GetAssignedCacheTransaction(Check(transaction));
            if (cacheTransaction != null)
            {
                cacheTransaction.SaveKeepingChanges();
            }
            transaction.Commit();
        }

        /// <summary>
        /// Makes the transaction the one the given transactions are saved with: committing it
        /// stores their items together and commits them.
        /// </summary>
        public static void MergeTransactions(this CommittableTransaction transaction, IEnumerable<CommittableTransaction> innerTransactions)
        {
            new MergedCacheTransaction(CurrentCache, Check(transaction), innerTransactions);
        }

        /// <summary>
        /// Releases the transactions merged into this one, which stay pending on their own; the
        /// merged transaction then holds nothing (disposing it rolls none of them back).
        /// </summary>
        public static void UnMergeTransaction(this CommittableTransaction transaction)
        {
            var merged = CurrentCache.CacheTransactionManager.GetAssignedCacheTransaction(Check(transaction)) as MergedCacheTransaction;
            if (merged != null)
            {
                merged.UnMerge();
            }
        }

        private static CacheTransactionBase GetCacheTransaction(Transaction transaction)
        {
            return CurrentCache.CacheTransactionManager.GetCacheTransaction(Check(transaction));
        }

        private static Transaction Check(Transaction transaction)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException(nameof(transaction));
            }
            return transaction;
        }

        private static ItemCache CurrentCache
        {
            get
            {
                ItemCache cache = ItemCache.Current;
                if (cache == null)
                {
                    throw new InvalidOperationException("ItemCache.Current");
                }
                return cache;
            }
        }
    }
}
