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
