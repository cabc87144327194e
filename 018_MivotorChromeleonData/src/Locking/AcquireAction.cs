/*
 * Builds a lock acquisition request from an AtomicLock, sends it to the data source service or
 * simulates it, and applies the outcome to the lock state of each requested item. PrepareRequest
 * has to run first. It records the requested items, registers this action as pending on each item
 * and with the optional transaction, builds the command tree with a per-node acquire type, and
 * stores the AcquireLocksCommand. DoExecute then fills either AcquireResult or CommunicationError.
 * DoHandleResult clears the pending registrations, sets item states and heartbeat enlistment from
 * the server result tree or from a simulated success, notifies the transaction, and calls at most
 * one of the two callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Common.Utilities;
using DataItem = Mivotor.Chromeleon.Data.DataItem;
using IDataItem = Mivotor.Chromeleon.Data.IDataItem;

namespace Mivotor.Chromeleon.Data.Locking
{
    internal class AcquireAction : BulkableLockingAction, IPendingAction
    {
        private AtomicLock m_AtomicLock;
        /// <summary>
        /// Optional; when null, both transaction notifications are skipped.
        /// </summary>
        private CacheTransaction m_AssociatedTransaction;
        /// <summary>
        /// Both callbacks are set by PrepareRequest and may be null, in which case DoHandleResult
        /// skips the call.
        /// </summary>
        private Action m_SucessCallBack;
        private Action<Exception> m_ErrorCallBack;

        private readonly DateTime m_Sent = DateTime.MinValue;

        private static readonly log4net.ILog s_Log =
            log4net.LogManager.GetLogger(LogNames.ShortName(typeof(AcquireAction)));

        /// <summary>
        /// Wraps a command that is already built. RequestedItems starts empty, so the traversals in
        /// DoHandleResult find no matching items and change no item state.
        /// </summary>
        internal AcquireAction(AcquireLocksCommand acquireLocksCommand)
        {
            AcquireCommand = acquireLocksCommand;
            RequestedItems = new KeyedDataItemCollection();
            NewlyCreatedItemTrees = new List<AcquireCommandItem>();
        }

        public AcquireAction()
        {
        }

        internal KeyedDataItemCollection RequestedItems { get; private set; }

        internal List<AcquireCommandItem> NewlyCreatedItemTrees { get; private set; }

        private AcquireLocksResult AcquireResult { get; set; }

        internal AcquireLocksCommand AcquireCommand { get; private set; }

        /// <summary>
        /// A command without a tree also counts as simulating, so DoExecute sends nothing and
        /// DoHandleResult takes the simulated branch unless an error was recorded.
        /// </summary>
        internal override bool IsSimulating
        {
            get { return base.IsSimulating || (AcquireCommand != null && AcquireCommand.CommandTree == null); }
        }

        internal override CommandBase Command
        {
            get { return AcquireCommand; }
        }

        internal override ResultBase Result
        {
            get { return AcquireResult; }
            // A result of any other type is stored as null. Without a communication error,
            // DoHandleResult then takes the success branch, and UpdateLockStatus marks the newly
            // created item trees as Succeeded.
            set { AcquireResult = value as AcquireLocksResult; }
        }

        /// <summary>
        /// A missing service client is recorded as a communication error, so DoHandleResult
        /// takes the error branch.
        /// </summary>
        protected override void DoExecute()
        {
            try
            {
                if (!IsSimulating)
                {
                    DataSourceServiceClient dataSourceServiceClient = DataVaultClient.DataSourceServiceClient;

                    if (dataSourceServiceClient == null) throw new InvalidOperationException("Data source service client is not available.");
                    AcquireResult = dataSourceServiceClient.AcquireLocks(AcquireCommand);
                }
            }
            catch (Exception e)
            {
                CommunicationError = e;
            }
        }

        /// <summary>
        /// The pending registration is removed from every requested item before any branch runs,
        /// whatever the outcome. Branch order matters: a communication error wins over a LockFailed
        /// result, and both win over simulation.
        /// </summary>
        protected override void DoHandleResult()
        {
            foreach (DataItem requestedItem in RequestedItems) {
                requestedItem.ItemStatus.RemovePendingAction(this);
            }

            if (CommunicationError != null)
            {
                s_Log.Error("encountered exception", CommunicationError);
                UpdateLockStatusAfterError();
                NotifyTransactionAfterError(CommunicationError);
                if (m_ErrorCallBack != null) {
                    m_ErrorCallBack(CommunicationError);
                }
            }
            else if (AcquireResult != null && AcquireResult.Result == AcquireLocksResultType.LockFailed)
            {
                // The LockFailed error code becomes a DataVaultServiceException, so the
                // transaction and the error callback receive it the same way as a communication
                // error. Every requested item is reset to no lock.
                s_Log.Error("Result of Acquire request was: " + AcquireResult.ErrorCode);
                UpdateLockStatusAfterError();
                DataVaultServiceException exception =
                    new DataVaultServiceException(AcquireResult.ErrorCode);
                NotifyTransactionAfterError(exception);
                if (m_ErrorCallBack != null) {
                    m_ErrorCallBack(exception);
                }
            }
            else if (IsSimulating)
            {
                // Simulated success: each item takes its state from its requested acquire type, as
                // though the server had granted it.
                UpdateLockStatusSimulateResult();
                NotifyTransaction();
                if (m_SucessCallBack != null) {
                    m_SucessCallBack();
                }
            }
            else
            {
                // Real success: item states come from the server's per-item result tree, not from
                // the requested acquire types.
                UpdateLockStatus();
                NotifyTransaction();
                if (m_SucessCallBack != null) {
                    m_SucessCallBack();
                }
            }

          
        }

        public DateTime Sent
        {
            get { return m_Sent; }
        }

        /// <summary>
        /// Exposes the requested items as IDataItem for code that tracks pending actions.
        /// </summary>
        IEnumerable<IDataItem> IPendingAction.SentItems
        {
            get { return RequestedItems.Cast<IDataItem>(); }
        }

        /// <summary>
        /// Replaces RequestedItems, the callbacks, the transaction, AcquireCommand and
        /// NewlyCreatedItemTrees, so it must run before the action executes.
        /// </summary>
        internal void PrepareRequest(AtomicLock atomicLock, LockingIdentity identity, bool revokeOwnLocks, CacheTransaction associatedTransaction,
            Action sucessCallBack, Action<Exception> errorCallBack)
        {
            if (s_Log.IsDebugEnabled)
            {
                s_Log.DebugFormat("Requesting {0} items: {1}", atomicLock.AllLocks.Count(), atomicLock.AllLocks.ToDelimitedString(";\n"));
            }
            m_AtomicLock = atomicLock;
            // TryGetValues later returns a list per id, so every entry that shares an id is
            // updated from the same tree node.
            RequestedItems = new KeyedDataItemCollection(atomicLock.AllLocks.Cast<DataItem>());
            m_AssociatedTransaction = associatedTransaction;
            m_SucessCallBack = sucessCallBack;
            m_ErrorCallBack = errorCallBack;
            if (m_AssociatedTransaction != null)
            {
                // The transaction learns of this action here and hears back through
                // OnActionReturned in DoHandleResult.
                m_AssociatedTransaction.OnActionCreated(this);
            }
            foreach (DataItem item in RequestedItems) {
                item.ItemStatus.AddPendingAcquireAction(this);
            }
            AcquireCommandItem tree;
            List<AcquireCommandItem> newItems;
            Dictionary<Guid, AcquireCommandItem> createdItems;

            // CreateAcquireCommandItem starts every node at AcquireType.None. createdItems maps
            // each created node's id to that node, and newItems lists the trees that are stored as
            // NewlyCreatedItemTrees and walked separately when states are set.
            LockingComponent.CreateCommandTree(RequestedItems, out tree, out newItems, out createdItems, CreateAcquireCommandItem);
            // Normal locks become U. Recursive locks from both lists become R in the next loop, so
            // an item in both groups ends as R. Items missing from createdItems keep None.
            foreach (DataItem normalLock in atomicLock.NormalLocks)
            {
                AcquireCommandItem acquireCommandItem;
                bool found = createdItems.TryGetValue(
                    normalLock.Id, out acquireCommandItem);
                if (found)
                {
                    acquireCommandItem.AcquireType = AcquireType.U;
                }

            }

            foreach (DataItem recursiveLock in atomicLock.RecursiveLocks.Concat(atomicLock.RecursiveLocksIgnoreChildrenStale))
            {
                AcquireCommandItem acquireCommandItem;
                bool found = createdItems.TryGetValue(
                    recursiveLock.Id, out acquireCommandItem);
                if (found)
                {
                    acquireCommandItem.AcquireType = AcquireType.R;
                }
            }

            // requestSize starts as the created node count minus the nodes inside the newItems
            // trees; ExtendCommandTree checks its cap against this number. Example: 10 created
            // nodes and one new tree of a parent with two leaves (Count = 3) gives 7.
            int requestSize = createdItems.Count;

            foreach (AcquireCommandItem item in newItems)
            {
                requestSize -= Count(item);
            }

            // Only RecursiveLocks are extended with their loaded children; items in
            // RecursiveLocksIgnoreChildrenStale are not.
            foreach (DataItem recursiveLock in atomicLock.RecursiveLocks)
            {
                ExtendCommandTree(createdItems, recursiveLock, ref requestSize);
            }

            AcquireCommand = new AcquireLocksCommand(identity, tree, revokeOwnLocks);
            NewlyCreatedItemTrees = newItems;
        }

        /// <summary>
        /// Counts the nodes of a subtree including its root; null counts as 0. Example: a root with
        /// a leaf child A and a child B that has one leaf gives 1 + 1 + (1 + 1) = 4.
        /// </summary>
        internal static int Count(AcquireCommandItem item)
        {
            if (item == null)
            {
                return 0;
            }
            if (!item.HasChildren)
            {
                return 1;
            }
            int count = 1;
            foreach (AcquireCommandItem child in item.Children)
            {
                count += Count(child);
            }
            return count;
        }

        private static AcquireCommandItem CreateAcquireCommandItem(DataItem dataItem)
        {
            // The type id is looked up by the item's runtime type. The node starts at
            // AcquireType.None, and the caller assigns the real type afterwards.
            ItemTypeId typeId = ItemTypeCollection.KnownTypes[dataItem.GetType()].ItemTypeId;
            return new AcquireCommandItem(dataItem.Id, dataItem.Name, dataItem.LastTransactionNumber, typeId, AcquireType.None);
        }

        /// <summary>
        /// Adds the item's loaded children under its command node and recurses depth first. Items
        /// that are not parents end the recursion. The item must already be in createdCommandItems,
        /// or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private static void ExtendCommandTree(IDictionary<Guid, AcquireCommandItem> createdCommandItems, DataItem item, ref int requestSize)
        {
            IParentItemInternal parentItem = item as IParentItemInternal;
            if (parentItem == null)
            {
                return;
            }
            AcquireCommandItem commandItem = createdCommandItems[item.Id];
            var loadedChildren = parentItem.GetLoadedChildren();
            foreach (DataItem loadedChild in loadedChildren)
            {
                AcquireCommandItem childCommandItem;
            
                bool created = createdCommandItems.TryGetValue(loadedChild.Id, out childCommandItem);
                // Only children without a node yet are created and counted. Existing nodes are
                // reused and not counted again.
                if (!created) // Create command item and add it to the tree
                {
                    childCommandItem = CreateAcquireCommandItem(loadedChild);
                    requestSize++;
                    createdCommandItems.Add(childCommandItem.Id, childCommandItem);
                    commandItem.Children.Add(childCommandItem);
                }
                // Children already typed U or R keep that type; only untyped nodes become
                // RChildrenIgnoreItem.
                if (childCommandItem.AcquireType == AcquireType.None)
                {
                    childCommandItem.AcquireType = AcquireType.RChildrenIgnoreItem;
                }
                // The cap is checked after each child is counted. Once it is reached, the
                // remaining siblings at this level are still added but not descended into, so the
                // total can pass 8000 by those siblings.
                if (requestSize < 8000)
                {
                    ExtendCommandTree(createdCommandItems, loadedChild, ref requestSize);
                }
                else // Cut the tree here
                {
                    s_Log.DebugFormat("cutting tree at {0}", loadedChild);
                }
            }
        }

        private void NotifyTransaction()
        {
            if (m_AssociatedTransaction != null)
            {
                // A null error tells the transaction the action succeeded.
                m_AssociatedTransaction.OnActionReturned(this, null);
            }
        }

        private void NotifyTransactionAfterError(Exception e)
        {
            if (m_AssociatedTransaction != null)
            {
                m_AssociatedTransaction.OnActionReturned(this, e);
            }
        }


        /// <summary>
        /// Used for both communication errors and LockFailed. Every requested item goes to no lock
        /// and leaves heartbeat enlistment, whatever its per-item outcome would have been.
        /// </summary>
        private void UpdateLockStatusAfterError()
        {
            foreach (DataItem item in RequestedItems)
            {
                UpdateLockStatusAfterError(item);
            }
        }

        /// <summary>
        /// Walks the command tree and the new item trees with Succeeded, so each state follows the
        /// requested acquire type.
        /// </summary>
        private void UpdateLockStatusSimulateResult()
        {
            if (AcquireCommand.CommandTree != null)
            {
                TraverseTreeSimulateResult(AcquireLocksResultType.Succeeded, AcquireCommand.CommandTree);
            }

            foreach (AcquireCommandItem newItemTree in NewlyCreatedItemTrees)
            {
                TraverseTreeSimulateResult(AcquireLocksResultType.Succeeded, newItemTree);
            }
        }

        /// <summary>
        /// Items the server tree reports get their reported state. Items in the new item trees are
        /// set from the overall result type, or from Succeeded when there is no result. Any other
        /// item keeps its state.
        /// </summary>
        private void UpdateLockStatus()
        {
            if (AcquireResult != null && AcquireResult.Tree != null)
            {
                TraverseResultTree(AcquireResult.Tree);
            }
            foreach (AcquireCommandItem newItemTree in NewlyCreatedItemTrees)
            {
                TraverseTreeSimulateResult(AcquireResult != null
                    ? AcquireResult.Result
                    : AcquireLocksResultType.Succeeded, newItemTree);
            }
        }

        /// <summary>
        /// Result nodes whose id is not among RequestedItems change nothing, but their children are
        /// still visited.
        /// </summary>
        private void TraverseResultTree(AcquireResultItem acquireResultItem)
        {
            if (acquireResultItem == null)
            {
                return;
            }
            List<DataItem> items;
            bool success = RequestedItems.TryGetValues(acquireResultItem.Id, out items);
            if (success)
            {
                items.ForEach(item => UpdateLockStatus(item, acquireResultItem));
            }
            foreach (AcquireResultItem childItem in acquireResultItem.Children)
            {
                TraverseResultTree(childItem);
            }
        }

        private void TraverseTreeSimulateResult(AcquireLocksResultType result, AcquireCommandItem acquireCommandItem)
        {
            List<DataItem> items;
            bool success = RequestedItems.TryGetValues(acquireCommandItem.Id, out items);
            if (success)
            {
                items.ForEach(item => UpdateLockStatusSimulateResult(result, item, acquireCommandItem));
            }

            foreach (AcquireCommandItem childItem in acquireCommandItem.Children)
            {
                TraverseTreeSimulateResult(result, childItem);
            }

        }


        /// <summary>
        /// Maps the server's result for one item to a lock state and keeps heartbeat enlistment in
        /// step: Locked and LockedByChildren enlist the item, and the other changing cases remove
        /// it. CheckedIn clears only a LockedStale state. NotToBeChanged leaves state and
        /// enlistment untouched. Any other value resets the item to none.
        /// </summary>
        private void UpdateLockStatus(DataItem item, AcquireResultItem resultItem)
        {
            switch (resultItem.Result)
            {
                case AcquireResultItemType.Locked:
                    item.ItemStatus.SetStateToLocked();
                    AddHeartBeatEnlistment(item);
                    break;
                case AcquireResultItemType.LockedByChildren:
                    item.ItemStatus.SetStateToLockedRecursive();
                    AddHeartBeatEnlistment(item);
                    break;
                case AcquireResultItemType.Stale:
                case AcquireResultItemType.NotLoaded:
                    item.ItemStatus.SetStateToStale();
                    RemoveHeartBeatEnlistment(item);
                    break;
                case AcquireResultItemType.LockedByOtherUser:
                case AcquireResultItemType.LockedByChildrenOfOtherUser:
                    item.ItemStatus.SetStateToLockedByOtherUser(resultItem.Owner);
                    RemoveHeartBeatEnlistment(item);
                    break;
                case AcquireResultItemType.CheckedIn:
                    if (item.ItemStatus.CurrentState == LockableItemStates.LockedStale)
                    {
                        item.ItemStatus.SetStateToNone();
                    }
                    RemoveHeartBeatEnlistment(item);
                    break;
                case AcquireResultItemType.NotToBeChanged:
                    break;
                default:
                    item.ItemStatus.SetStateToNone();
                    RemoveHeartBeatEnlistment(item);
                    break;
            }
            s_Log.DebugFormat(
                "{0} Acquire returned for {1}. setting to {2}",
                LockingComponent.LockingIdentity, item,
                item.ItemStatus.CurrentState);
        }

        /// <summary>
        /// Resets one item to no lock whatever its current state, and removes it from heartbeat
        /// enlistment.
        /// </summary>
        private void UpdateLockStatusAfterError(DataItem item)
        {
            item.ItemStatus.SetStateToNone();

            RemoveHeartBeatEnlistment(item);
            s_Log.DebugFormat(
                "{0} Acquire failed. Resetting {1} to {2}",
                LockingComponent.LockingIdentity, item,
                item.ItemStatus.CurrentState);
        }

        /// <summary>
        /// A result other than Succeeded resets the item to none. On success only U and R change
        /// the state, so nodes typed None or RChildrenIgnoreItem leave their item's state as it
        /// was. Heartbeat enlistment is not touched on this path.
        /// </summary>
        private static void UpdateLockStatusSimulateResult(AcquireLocksResultType result, DataItem item, AcquireCommandItem commandItem)
        {
            if (result != AcquireLocksResultType.Succeeded)
            {
                item.ItemStatus.SetStateToNone();
            }
            else
            {
                switch (commandItem.AcquireType)
                {
                    case AcquireType.U:
                        item.ItemStatus.SetStateToLocked();
                        break;
                    case AcquireType.R:
                        item.ItemStatus.SetStateToLockedRecursive();
                        break;
                }
            }
            s_Log.DebugFormat(
                "{0} Simulating acquire for {1}. setting to {2}",
                LockingComponent.LockingIdentity, item,
                item.ItemStatus.CurrentState);
        }
    }
}
