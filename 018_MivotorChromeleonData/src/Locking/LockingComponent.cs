using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using log4net;
using Wintellect.PowerCollections;


namespace Mivotor.Chromeleon.Data.Locking
{
    /// <summary>
    /// Static class representing the client-side of the locking component.
    /// </summary>
    public static partial class LockingComponent
    {
        private static readonly Version VersionWithServerVersion = new Version("7.1.0.683");

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(LockingComponent)));

        internal static LockingIdentity LockingIdentity
        {
            get
            {
                if (ItemCache.Current != null) {
                    return ItemCache.Current.LockingManager.Identity;
                }
                // Without a current item cache a placeholder identity with empty Guids is returned
                // instead of throwing.
                return new LockingIdentity("unknown", System.Guid.Empty, System.Guid.Empty, "unknown");
            }
        }

        /// <summary>
        /// Add Locking Request to transaction
        /// </summary>
        /// <param name="toLock">IDataItems to lock</param>
        /// <param name="transaction">associated transaction</param>
        /// <param name="asynchronous">should this be executed asynchron or not</param>
        public static void AddLocksToTransaction(AtomicLock toLock, Transaction transaction, bool asynchronous)
        {
            if (toLock == null) throw new ArgumentNullException("toLock");
            if (transaction == null) throw new ArgumentNullException("transaction");

            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();

            AddLocksToTransactionInternal(toLock, transaction, asynchronous);
        }

        /// <summary>
        /// Sends a lock request that will be executed asynchronously
        /// On Error: clears and adds all cached items that have not been locked.
        /// </summary>
        /// <param name="toBeLocked">non recursive locks</param>
        /// <param name="toBeLockedRecursive">recursive locks</param>
        public static void RequestLocksAsync(IEnumerable<IDataItem> toBeLocked, IEnumerable<IDataItem> toBeLockedRecursive, Action successCallBack, Action<Exception> errorCallBack)
        {
            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();


            // Null inputs are treated as empty, so an empty request makes CreateAcquireAction
            // return null and nothing is sent.
            if (toBeLocked == null) toBeLocked = new List<IDataItem>();
            if (toBeLockedRecursive == null) toBeLockedRecursive = new List<IDataItem>();

            AtomicLock toLock = new AtomicLock();
            toLock.NormalLocks.AddRange(toBeLocked);
            toLock.RecursiveLocks.AddRange(toBeLockedRecursive);

            RequestLockInternal(toLock, true, false, null, successCallBack, errorCallBack);
        }


        /// <summary>
        /// Sends a lock request that will be executed synchroneously
        /// On Error: clears and adds all cached items that have not been locked.
        /// </summary>
        /// <param name="toBeLocked"></param>
        /// <param name="toBeLockedRecursive"></param>
        public static void RequestLocks(IEnumerable<IDataItem> toBeLocked, IEnumerable<IDataItem> toBeLockedRecursive)
        {
            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();

            if (toBeLocked == null) toBeLocked = new List<IDataItem>();
            if (toBeLockedRecursive == null) toBeLockedRecursive = new List<IDataItem>();

            AtomicLock toLock = new AtomicLock();
            toLock.NormalLocks.AddRange(toBeLocked);
            toLock.RecursiveLocks.AddRange(toBeLockedRecursive);

            ExceptionHandlerSynchronizer sync = new ExceptionHandlerSynchronizer();
            // The error callback only records the exception; RethrowIfError then raises it on the
            // calling thread as a service error, which relies on the synchronous Execute having
            // finished before it returns.
            RequestLockInternal(toLock, false, false, null, null, sync.OnError);
            sync.RethrowIfError();
        }

        /// <summary>
        /// Associates Lockableitems with a transaction and all subtransactions of the transaction.
        /// </summary>
        /// <param name="toLock">The lockable transaction delimiting the recursive scope of the lock</param>
        /// <param name="transaction">Transaction</param>
        public static void AssociateLockableItemsWithTransaction(AtomicLock toLock, Transaction transaction)
        {
            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();

            var lockTransactions = ItemCache.Current.CacheTransactionManager.GetSimpleCacheTransaction(transaction);
            lockTransactions.MergeInAtomarLock(toLock);

        }


        /// <summary>
        /// Release Locks of a transaction
        /// toLock Lockabletransactions must not exist in the actual environment.
        /// </summary>
        /// <param name="toLock">the locks to release</param>
        /// <param name="successCallBack">gets called on success</param>
        /// <param name="errorCallBack">gets called on error</param>
        public static void ReleaseLocksAsync(IEnumerable<IDataItem> dataItems, Action successCallBack, Action<Exception> errorCallBack)
        {
            if (dataItems == null) throw new ArgumentNullException("dataItems");

            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();

            ReleaseLocksInternal(dataItems.Cast<DataItem>(), true, successCallBack, errorCallBack);
        }


        /// <summary>
        /// Release Locks of a transaction
        /// </summary>
        /// <param name="toLock">the locks to release</param>
        public static void ReleaseLocks(IEnumerable<IDataItem> dataItems)
        {
            if (dataItems == null) throw new ArgumentNullException("dataItems");
            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();

            // Items still held by a locking transaction are left out; those locks stay until the
            // transaction lets them go.
            bool noneHeldByTransaction = dataItems.All(item => ((DataItem)item).ItemStatus.LockingTransaction == null);
            if (!noneHeldByTransaction)
            {
                dataItems = dataItems.Where(item => ((DataItem)item).ItemStatus.LockingTransaction == null).ToList();
            }

            ExceptionHandlerSynchronizer sync = new ExceptionHandlerSynchronizer();
            ReleaseLocksInternal(dataItems.Cast<DataItem>(), false, null, sync.OnError);
            sync.RethrowIfError();
        }


        /// <summary>
        /// Recheck locks of transactions and merge them into the actual transaction.
        /// </summary>
        /// <param name="transactions">A collection of transactions.</param>
        /// <param name="asynchronous">indicates wether the detection of lost locks is asynchronous.</param>
        /// <param name="revokeOwnLocks">Indicates wether lost locks</param>
        public static void RecheckLocksOfTransactions(IEnumerable<Transaction> transactions, bool asynchronous, bool revokeOwnLocks)
        {
            // Only transactions whose needed locks yield an acquire action are collected, and all
            // of them go to one data source in a single Execute call.
            var recheckLocksActions = new List<AcquireAction>();
            var changedAtomicLockList = new List<AtomicLock>();

            foreach (var transaction in transactions)
            {
                var lockTransactions = ItemCache.Current.CacheTransactionManager.GetCacheTransaction(transaction);
                var transactionAndLockPairs = lockTransactions.GetNeededAtomicLocks();
                foreach (var transactionAndLockPair in transactionAndLockPairs)
                {
                    var acquireAction = CreateAcquireAction(
                                transactionAndLockPair.Second,
                                revokeOwnLocks,
                                (CacheTransaction)transactionAndLockPair.First,
                                null,
                                null);
                    if (acquireAction != null)
                    {
                        recheckLocksActions.Add(acquireAction);
                        changedAtomicLockList.Add(transactionAndLockPair.Second);
                    }
                }
            }

            if (recheckLocksActions.Count > 0)
            {
                // The data source is taken from the first changed item that has a persistent one;
                // items from other sources in the same batch are sent there too.
                DataSource source = DeterminePersistentDataSource((from l in changedAtomicLockList from r in l.AllLocks select (DataItem)r).Cast<DataItem>());
                ItemCache.Current.LockingManager.Execute(source, recheckLocksActions.Cast<LockingAction>(), asynchronous);
            }
        }

        /// <summary>
        /// Gets information if an item is already locked. (synchronously)
        /// </summary>
        /// <param name="item">item to get information about</param>
        /// <returns>information to specific item</returns>
        public static GetInfoResultItem GetInformation(IDataItem item)
        {
            var dictionary = GetInformation(new List<IDataItem>{item});
            GetInfoResultItem info;
            // A missing entry leaves info null, so null means the vault returned nothing for this
            // item.
            dictionary.TryGetValue(item, out info);
            return info;
        }

        /// <summary>
        /// Gets information if an item is already locked. (synchronously)
        /// </summary>
        /// <param name="iitems">items to get information about</param>
        /// <returns>item-information relations</returns>
        public static IDictionary<IDataItem, GetInfoResultItem> GetInformation(IEnumerable<IDataItem> iitems)
        {
            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();

            var items = iitems.Cast<DataItem>();
            var sync = new GetInfoCallBackSynchronizer();
            var sync2 = new ExceptionHandlerSynchronizer();
            var action = new GetInfoAction(items, LockingIdentity, sync.OnSuccess, sync2.OnError);
            DataSource source = DeterminePersistentDataSource(items);
            ItemCache.Current.LockingManager.Execute(source, action, false);
            sync2.RethrowIfError();
            // Relies on the synchronous Execute having invoked OnSuccess; if it never ran, null is
            // returned.
            return sync.m_Dictionary;
        }



        /// <summary>
        /// Gets information if an item is already locked. (asynchronously)
        /// </summary>
        /// <param name="iitems">items to get information about</param>
        /// <param name="callBack">gets called after information are available (with param result)</param>
        /// <param name="errorCallBack">errorcallback</param>
        public static void GetInformationAsync(IDataItem iitem, Action<GetInfoResultItem> successCallBack, Action<Exception> errorCallBack)
        {
            if (successCallBack == null) throw new ArgumentNullException("successCallBack");
            if (iitem == null) throw new ArgumentNullException("iitem");
            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();

            var item = (DataItem)iitem;
            var callBacks = new GetInfoCallBackSingleItem(iitem, successCallBack);
            GetInfoAction action = new GetInfoAction(
                new List<DataItem>() { item },
                LockingIdentity,
                callBacks.OnSuccess,
                errorCallBack);

            DataSource source = DeterminePersistentDataSource(item);
            ItemCache.Current.LockingManager.Execute(source, action, true);
        }


        /// <summary>
        /// Revoke all locks in any depth.
        /// </summary>
        /// <param name="items">Items whose and whose subitems locks are revoked</param>
        public static void RevokeLocksRecursive(IEnumerable<IDataItem> items)
        {
            if (items == null) throw new ArgumentNullException("items");
            // An empty collection returns before any privilege or cache work.
            if (items.Count() == 0)
            {
                return;
            }

            foreach (IDataItem item in items)
            {
                AccessCheck.CheckPrivilege(item, "RevokeLock");
            }

            ExceptionHandlerSynchronizer sync = new ExceptionHandlerSynchronizer();
            // No plain ids are passed; only the items themselves are revoked recursively.
            RevokeAction action = new RevokeAction(Enumerable.Empty<IDataItem>(), items, LockingIdentity, null, sync.OnError);
            DataSource dataSource = DeterminePersistentDataSource(items.Cast<DataItem>());
            // Items without a persistent data source were never stored in a vault, so there is
            // nothing to revoke.
            if (dataSource == null) return;
            ItemCache.Current.LockingManager.Execute(dataSource, action, false);
            sync.RethrowIfError();
        }

        /// <summary>
        /// Revokes the lock of the matrix-item and the ids of its direct children 
        /// </summary>
        /// <param name="parent">not null</param>
        /// <param name="items">can be empty</param>
        public static void RevokeLocks(IDataItem parent, IEnumerable<System.Guid> itemIds)
        {
            // itemIds must not be null; an empty list returns before the privilege check.
            if (itemIds.Count() == 0)
            {
                return;
            }

            AccessCheck.CheckPrivilege(parent, "RevokeLock");


            ExceptionHandlerSynchronizer sync = new ExceptionHandlerSynchronizer();
            RevokeAction action = new RevokeAction(itemIds, LockingIdentity, null, sync.OnError);
            DataSource dataSource = DeterminePersistentDataSource(parent as DataItem);
            if (dataSource == null) return;
            ItemCache.Current.LockingManager.Execute(dataSource, action, false);
            sync.RethrowIfError();
        }

        /// <summary>
        /// Retrieves basic status about a CM-Transactions Lock
        /// </summary>
        /// <param name="transaction">CM-Transaction</param>
        /// <returns>TransactionLockStatus</returns>
        public static ITransactionLockStatus GetTransactionLockStatus(Transaction transaction)
        {
            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();
            if (transaction == null) throw new ArgumentNullException("transaction");
            // A transaction that is no longer active reports the empty lock status instead of
            // looking up its cache transaction.
            if (transaction.TransactionInformation.Status != TransactionStatus.Active)
            {
                return CacheTransactionLockStatus.Empty;
            }
            var transactions = ItemCache.Current.CacheTransactionManager.GetCacheTransaction(transaction);
            if (transactions is CacheTransaction)
            {
                return ((CacheTransaction)transactions).LockState;
            }
            // Merged transactions have no single lock state.
            throw new ArgumentException("cannot determine lock state of merged transactions");
        }


        /// <summary>
        /// Determines if locking is supported or not.
        /// </summary>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public static bool SupportsLocking(IDataSource dataSource)
        {
            if (dataSource == null)
            {
                return false;
            }


            if (dataSource.IsRemoteAccess && dataSource.Host.CurrentTypeVersion >= VersionWithServerVersion)
            {
                return true;
            }

            // Under unit tests a local file-based data source also counts as supporting locking.
            if (ItemCache.IsUnitTest && dataSource.Type == Data.Configuration.DataSourceType.BrokerSqlServerFile)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resets the communication state of a datasource.
        /// This is needed when a datasource has lost communication because
        /// it was removed and re-added to a Datastore.
        /// </summary>
        public static void ResetCommunicationError(IDataSource dataVault)
        {
            DataSource dataSource = dataVault as DataSource;
            ItemCache.AssureCurrentExists();
            ItemCache.Current.CheckThread();
            if (dataSource != null)
            {
                IDataVaultClient client = ItemCache.Current.LockingManager.GetQueue(dataSource);
                if (client != null)
                {
                    client.ResetCommunicationError();
                }
            }
        }

        /// <summary>
        /// Determines based on item.DataSource whether communication errors are to be ignored.
        /// </summary>
        /// <param name="dataItem">the data item giving the context</param>
        /// <returns>whether communication errors are to be ignored</returns>
        public static bool IgnoreCommunicationErrors(IDataItem dataItem)
        {
            if (dataItem == null) throw new ArgumentNullException("dataItem");
// ReSharper disable PossibleNullReferenceException
            return dataItem.DataSource == null || (dataItem.DataSource.ConnectionParameters as Data.Configuration.Chromeleon7DataVaultConnectionParameters != null &&
                ((Data.Configuration.Chromeleon7DataVaultConnectionParameters)dataItem.DataSource.ConnectionParameters).FileServers.Count >= 2);
// ReSharper restore PossibleNullReferenceException
        }

        #region internals


        internal static AcquireAction AddLocksToTransactionInternal(AtomicLock toLock, Transaction transaction, bool asynchronous)
        {
            CacheTransaction lockTransactions =
                ItemCache.Current.CacheTransactionManager.GetSimpleCacheTransaction(transaction);

            // The items already needed are taken before the merge so the check below sees the
            // state before the new locks were added.
            List<DataItem> neededLockedItems = lockTransactions.GetNeededLockedItems().ToList();
            toLock = lockTransactions.MergeInAtomarLock(toLock);

            bool anyLocksLeft = !toLock.IsEmpty;
            // A request is sent only when something new is left to lock and no needed item is
            // already Acquired or NotSupported; otherwise the merged locks ride on the existing
            // state.
            anyLocksLeft &= neededLockedItems.All(item => item.LockStatus.CurrentState != LockableItemStates.Acquired && item.LockStatus.CurrentState != LockableItemStates.NotSupported);
            if (anyLocksLeft)
            {
                // No callbacks are given, so failures of this request are not reported back to the
                // caller here.
                return RequestLockInternal(toLock, asynchronous, false, lockTransactions, null, null);
            }
            return null;
        }

        private static AcquireAction RequestLockInternal(AtomicLock toLock, bool asynchronous, bool revokeOwnLocks, CacheTransaction associatedTransaction, Action successCallBack, Action<Exception> errorCallBack)
        {
            AcquireAction action = CreateAcquireAction(toLock, revokeOwnLocks, associatedTransaction, successCallBack, errorCallBack);
            if (action != null)
            {
                ItemCache.Current.LockingManager.Execute(DeterminePersistentDataSource(toLock.AllLocks.Cast<DataItem>()), action, asynchronous);
            }
            return action;
        }

        private static AcquireAction CreateAcquireAction(AtomicLock toLock, bool revokeOwnLocks, CacheTransaction associatedTransaction, Action successCallBack, Action<Exception> errorCallBack)
        {
            // Returns null for an empty lock so callers can skip Execute.
            if (toLock.IsEmpty)
                return null;

            AcquireAction action = new AcquireAction();
            action.PrepareRequest(
                toLock,
                LockingIdentity,
                revokeOwnLocks,
                associatedTransaction,
                successCallBack,
                errorCallBack);
            return action;
        }

        #region LockingComponent release methods

        /// <summary>
        /// This methods must be called when a transaction is removed from memory
        /// </summary>
        /// <param name="dataItems"></param>
        internal static void RemoveLocksFromTransaction(IEnumerable<DataItem> dataItems)
        {
            // Without a current cache there is no locking manager, so nothing is released.
            ItemCache cache = ItemCache.Current;
            if (cache != null)
            {
                ReleaseLocksInternal(dataItems, true, null, null);
            }

            // if cache is != null it must be living on CM-Thread so it must be called supportsAsync = true and the callbacks don't exist

        }

        /// <summary>
        /// Releases the locks of the parents
        /// </summary>
        internal static ReleaseAction ReleaseLocksInternal(IEnumerable<DataItem> dataItems, bool asynchronous, Action successCallBack, Action<Exception> errorCallBack)
        {

            // An empty collection sends no request and returns null.
            if (dataItems.Count() == 0)
                return null;

            ReleaseAction action = new ReleaseAction();
            action.PrepareRequest(
                dataItems,
                LockingIdentity,
                successCallBack,
                errorCallBack);

            ItemCache.Current.LockingManager.Execute(DeterminePersistentDataSource(dataItems), action, asynchronous);
            return action;
        }

        #region command tree creation
        /// <summary>
        /// Create needed hierarchy upto the shortest line from root over dataitems.
        /// </summary>
        /// <param name="dataItems"></param>
        /// <param name="rootCommandItem"></param>
        /// <param name="newItemSubtrees"></param>
        /// <param name="createdCommandItems"></param>
        /// <param name="creatorDelegate"></param>
        internal static void CreateCommandTree<T>(IEnumerable<DataItem> dataItems, out T rootCommandItem, out List<T> newItemSubtrees, out Dictionary<System.Guid, T> createdCommandItems, Func<DataItem, T> creatorDelegate) where T : ParentItemInfo<T>
        {

            // Builds a tree of command items from each data item up toward the root, reusing
            // command items already created for an Id so shared ancestors appear once.
            createdCommandItems = new Dictionary<System.Guid, T>();
            newItemSubtrees = new List<T>();
            rootCommandItem = default(T);


            foreach (DataItem item in dataItems)
            {
                T curCommandItem = default(T);

                for (DataItem curItem = item; ;)
                {
                    T newCommandItem;
                    // If the command item already existed the walk stops here; only a newly
                    // created command item continues upward.
                    var existed = GetOrCreateCommandItem(createdCommandItems, creatorDelegate, curItem, curCommandItem, out newCommandItem);
                    if (existed)
                    {
                        break;
                    }
                    DataItem iparent = LockingComponent.DeterminePersistentParent(curItem);
                    if (iparent == null)
                    {
                        // An item without a persistent parent starts a separate subtree; each such
                        // subtree is recorded once.
                        if (newItemSubtrees.Contains(newCommandItem))
                        {
                            break;
                        }
                        newItemSubtrees.Add(newCommandItem);
                        break;
                    }
                    // The data source is the top of the tree, so its command item becomes the root
                    // and the walk ends.
                    if (curItem is DataSource)
                    {
                        // this must be root
                        rootCommandItem = newCommandItem;
                        break;
                    }
                    curItem = iparent;
                    curCommandItem = newCommandItem;
                }
            }
        }
        #endregion


        /// <summary>
        /// Finds the command item of an item, or makes it with the creator, and hangs the command
        /// item of the child below it. Returns true when the command item existed already: the
        /// walk up to the root then ends there, as the item's ancestors are in the tree already.
        /// </summary>
        private static bool GetOrCreateCommandItem<T>(Dictionary<System.Guid, T> createdCommandItems, Func<DataItem, T> creatorDelegate,
            DataItem item, T childCommandItem, out T commandItem) where T : ParentItemInfo<T>
        {
            bool existed = createdCommandItems.TryGetValue(item.Id, out commandItem);
            if (!existed)
            {
                commandItem = creatorDelegate(item);
                createdCommandItems.Add(item.Id, commandItem);
            }

            if (childCommandItem != null && !commandItem.Children.Contains(childCommandItem))
            {
                commandItem.Children.Add(childCommandItem);
            }
            return existed;
        }

        public static DataItem DeterminePersistentParent(IDataItem iitem)
        {
            var item = (DataItem)iitem;
            // The old parent is preferred when valid, because the vault still stores the item
            // under its persisted location until the change is saved.
            if (item.OldParentIsValid)
            {
                return (DataItem)item.OldParent;
            }
            return (DataItem)item.Parent;
        }

        private static DataSource DeterminePersistentDataSource(DataItem item)
        {
            // Only the persisted data source counts; a newly placed item without one yields null.
            return (item.OldDataSource as DataSource);
        }

        private static DataSource DeterminePersistentDataSource(IEnumerable<DataItem> dataItems)
        {
            return dataItems.Select(i => DeterminePersistentDataSource(i)).FirstOrDefault(d => d != null);
        }

        /// <summary>
        /// Gets a datasourceServiceClient from a DataSource-Item.
        /// </summary>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        internal static DataSourceServiceClient GetDataSourceServiceClient(DataSource dataSource)
        {
            try
            {
                // A data source without a host has no service client; a warning with the stack is
                // logged and null returned.
                if (dataSource.Parent == null)
                {
                    s_Log.WarnFormat("could not access DataSourceServiceClient. DataSourceHost was null. \r\n{0}", Environment.StackTrace.CleanupEnvironmentStack());
                    return null;
                }
                return dataSource.DataSourceAdapter.DataSourceService;
            }
            catch (Exception e)
            {
                s_Log.Warn("could not access DataSourceServiceClient", e);
            }
            return null;
        }


        #endregion

        #endregion

        #region callbacks


        private class GetInfoCallBackSynchronizer
        {
            internal IDictionary<IDataItem, GetInfoResultItem> m_Dictionary;

            internal void OnSuccess(IDictionary<IDataItem, GetInfoResultItem> dictionary)
            {
                m_Dictionary = dictionary;
            }
        }

        private class GetInfoCallBackSingleItem
        {
            private readonly IDataItem m_DataItem;
            private readonly Action<GetInfoResultItem> m_OrigCallBack;

            public GetInfoCallBackSingleItem(IDataItem dataItem, Action<GetInfoResultItem> origCallBack)
            {
                m_DataItem = dataItem;
                m_OrigCallBack = origCallBack;
            }

            internal void OnSuccess(IDictionary<IDataItem, GetInfoResultItem> dictionary)
            {
                if (m_OrigCallBack != null)
                {
                    GetInfoResultItem result;
                    bool found = dictionary.TryGetValue(m_DataItem, out result);
                    if (found)
                    {
                        m_OrigCallBack(result);
                    }
                    else
                    {
                        // A missing result is passed on as null so the caller is always called
                        // back once on success.
                        m_OrigCallBack(null);
                    }
                }
            }
        }

        private class ExceptionHandlerSynchronizer
        {
            private Exception m_Exception;

            internal void OnError(Exception e)
            {
                m_Exception = e;
            }

            internal void RethrowIfError()
            {
                if (m_Exception != null)
                {
                    // Every recorded error is wrapped as a generic service error with the original
                    // as inner exception.
                    throw new DataVaultServiceException(DataVaultError.GenericError, m_Exception);
                }
            }
        }

        #endregion
    }
}
