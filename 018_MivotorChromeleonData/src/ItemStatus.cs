/*
 * Holds the bookkeeping an ItemCache keeps for one DataItem: cache aging values, the owning cache
 * transaction and its transactional state, the item's tree position from before the current
 * changes (old name, parent, index, relation), and the lock state read through ILockStatus. Lock
 * state changes only through the SetStateTo methods, each of which sets CurrentState and
 * OtherInstance together. As a result, OtherInstance can be non-null only in LockedByOtherUser.
 * Pending acquire and release actions share one list and are split by type each time they are
 * read. TransactionLockState reports the lock state of LockingTransaction, then CacheTransaction,
 * then an empty status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Locking;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The cached informatin about a data item
    /// </summary>
    /// <chromeleon-internal />
    internal class ItemStatus : ILockStatus
    {
        /// <summary>
        /// Static logger shared by all instances; the finalizer is its only user here.
        /// </summary>
        private static log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(ItemStatus)));
        private ItemCache m_Cache;
        private readonly DataItem m_Item;
        private bool m_RecentlyAccessed;
        private int m_RemainingLifeTime;
        private CacheTransaction m_Transaction;
        private TransactionalItemStates m_TransactionalStatus;
        private ItemPropertyCategories m_ChangedPropertiesCategores;
        /// <summary>
        /// Starts at -1 and keeps that value until VersionRevertedTo is assigned.
        /// </summary>
        private int m_VersionRevertedTo = -1;
        private readonly List<ItemAuditTrailEntry> m_ActiveItemAuditTrail = new List<ItemAuditTrailEntry>();
        private Uri m_OriginalUrl;
        private IDataItemVersionInfo m_VersionInfo;
        private IList<UnsavedItemOrder> m_UnsavedItemOrders;
        private CopyOptions m_CurrentCopyOptions;
        private HashSet<CopiedItemPath> m_RawDataItemsToKeep;

        // Tree Position information (data that needs to
        // be available without actuall reading the node.
        private string m_OldName;
        private IParentItem m_OldParent;
        /// <summary>
        /// Tells an OldParent that was set to null apart from one never set. The OldParent setter
        /// turns it true even for a null value, and only the OldParentIsValid setter can clear it.
        /// </summary>
        private bool m_OldParentIsValid;
        private ParentChildRelationType m_OldRelationType = ParentChildRelationType.Normal;
        /// <summary>
        /// This default and the two below (-1, Guid.Empty, -1) stay in place until the matching
        /// Old* property is assigned.
        /// </summary>
        private int m_OldRelativeId = -1;
        private Guid m_OldCopiedId = Guid.Empty;
        private int m_OldIndex = -1;

        private LockableItemStates m_CurrentState;
        /// <summary>
        /// Holds AcquireAction and ReleaseAction entries in insertion order. PendingAcquireActions
        /// and PendingReleaseActions filter this list by type.
        /// </summary>
        private readonly List<LockingAction> m_PendingActions = new List<LockingAction>(); // acquire and releases
        private LockingIdentity m_OtherInstance;

        /// <summary>
        /// The item is fixed for the life of the status, while the cache can be replaced later
        /// through the Cache setter.
        /// </summary>
        public ItemStatus(ItemCache cache, DataItem item)
        {
            m_Cache = cache;
            m_Item = item;
        }

        /// <summary>
        /// Runs on the finalizer thread and only logs a warning when the item still has a locking
        /// transaction or is Locked or LockedRecursive. It releases nothing, so the lock state is
        /// left as it was.
        /// </summary>
        ~ItemStatus()
        {
            // Some buggy code created items and didn't checkout - that is fine but the item will not be put back into the free list
            if ((LockingTransaction != null) || (CurrentState == LockableItemStates.Locked) ||
                (CurrentState == LockableItemStates.LockedRecursive))
            {
                // For example, a Locked item without a locking transaction logs "A data item in
                // state Locked is finalized. LockingTransaction is null"; with one set, the text
                // ends "is not null".
                string message = string.Format("A data item in state {0} is finalized. " +
                    "LockingTransaction is {1}null", this.CurrentState,
                    this.LockingTransaction == null ? "" : "not ");
                s_Log.WarnFormat(message);
            }
        }

        public ItemCache Cache
        {
            get { return m_Cache; }
            set { m_Cache = value; }
        }

        public int RemainingLifeTime
        {
            get { return m_RemainingLifeTime; }
            set { m_RemainingLifeTime = value; }
        }

        public bool RecentlyAccessed
        {
            get { return m_RecentlyAccessed; }
            set { m_RecentlyAccessed = value; }
        }

        public CacheTransaction CacheTransaction
        {
            get { return m_Transaction; }
            set { m_Transaction = value; }
        }

        public TransactionalItemStates TransactionalStatus
        {
            get { return m_TransactionalStatus; }
            set { m_TransactionalStatus = value; }
        }

        public ItemPropertyCategories ChangedPropertiesCategories
        {
            get { return m_ChangedPropertiesCategores; }
            set { m_ChangedPropertiesCategores = value; }
        }

        public int VersionRevertedTo
        {
            get { return m_VersionRevertedTo; }
            set { m_VersionRevertedTo = value; }
        }

        /// <summary>Always points to the Item during an outstanding transaction, as this way we can
        /// revert the Url, as it gets stored more than once in the database</summary>
        public Uri OriginalUrl
        {
            get { return m_OriginalUrl; }
            set { m_OriginalUrl = value; }
        }

        public IDataItemVersionInfo VersionInfo
        {
            get { return m_VersionInfo; }
            set { m_VersionInfo = value; }
        }

        public IList<UnsavedItemOrder> UnsavedItemOrders
        {
            get { return m_UnsavedItemOrders; }
            set { m_UnsavedItemOrders = value; }
        }

        public List<ItemAuditTrailEntry> ActiveItemAuditTrail
        {
            get { return m_ActiveItemAuditTrail; }
        }

        public CopyOptions CurrentCopyOptions
        {
            get { return m_CurrentCopyOptions; }
            set { m_CurrentCopyOptions = value; }
        }

        public HashSet<CopiedItemPath> RawDataItemsToKeep
        {
            get { return m_RawDataItemsToKeep; }
            set { m_RawDataItemsToKeep = value; }
        }

        public string OldName
        {
            get { return m_OldName; }
            set { m_OldName = value; }
        }

        public IParentItem OldParent
        {
            get { return m_OldParent; }
            set
            {
                m_OldParent = value;
                // Any assignment, including null, marks the old parent as recorded.
                m_OldParentIsValid = true;
            }
        }

        public bool OldParentIsValid
        {
            get { return m_OldParentIsValid; }
            set { m_OldParentIsValid = value; }
        }

        public ParentChildRelationType OldRelationType
        {
            get { return m_OldRelationType; }
            set { m_OldRelationType = value; }
        }

        public int OldRelativeId
        {
            get { return m_OldRelativeId; }
            set { m_OldRelativeId = value; }
        }

        public Guid OldCopiedId
        {
            get
            {
                return m_OldCopiedId;
            }
            set
            {
                m_OldCopiedId = value;
            }
        }

        /// <summary>Represents the index of the item within its parent item.</summary>
        public int OldIndex
        {
            get { return m_OldIndex; }
            set { m_OldIndex = value; }
        }

        /// <summary>
        /// There is some redundancy between ItemState and TransactionalState.
        /// </summary>
        public LockableItemStates CurrentState
        {
            get { return m_CurrentState; }
        }

        public bool HasPendingAcquire
        {
            // Re-runs the type filter over the whole list on each call. It is true as soon as one
            // AcquireAction is present.
            get { return PendingAcquireActions.Count() > 0; }
        }

        public bool HasPendingRelease
        {
            get { return PendingReleaseActions.Count() > 0; }
        }

        public LockingIdentity OtherInstance
        {
            get
            {
                return m_OtherInstance;
            }
        }

        public ITransactionLockStatus TransactionLockState
        {
            get
            {
                // LockingTransaction takes precedence when both transactions are set. If neither
                // is set, the shared CacheTransactionLockStatus.Empty is returned rather than
                // null.
                if (LockingTransaction != null)
                {
                    return LockingTransaction.LockState;
                }
                if (CacheTransaction != null)
                {
                    return CacheTransaction.LockState;
                }
                return CacheTransactionLockStatus.Empty;
            }
        }

        /// <summary>
        /// Note that the operation of this is independent from the transaction Locked.
        /// </summary>
        internal CacheTransaction LockingTransaction { get; set; }

        public IEnumerable<IPendingAction> PendingAcquireActions
        {
            // The query is deferred, so each enumeration reflects actions added or removed since
            // it was created.
            get { return m_PendingActions.Where(a => a is AcquireAction).Cast<IPendingAction>(); }
        }
        public IEnumerable<IPendingAction> PendingReleaseActions
        {
            get { return m_PendingActions.Where(a => a is ReleaseAction).Cast<IPendingAction>(); }
        }

        internal void AddPendingAcquireAction(AcquireAction acquireAction)
        {
            m_PendingActions.Add(acquireAction);
        }

        internal void AddPendingReleaseAction(ReleaseAction releaseAction)
        {
            m_PendingActions.Add(releaseAction);
        }

        internal void RemovePendingAction(LockingAction action)
        {
            // List.Remove drops only the first equal entry and does nothing if the action is not
            // in the list.
            m_PendingActions.Remove(action);
        }

        public void SetStateToNone()
        {
            // Every state other than LockedByOtherUser clears the owner, so a stale owner never
            // survives a state change.
            m_CurrentState = LockableItemStates.None;
            m_OtherInstance = null;
        }

        public void SetStateToLocked()
        {
            m_CurrentState = LockableItemStates.Locked;
            m_OtherInstance = null;
        }

        public void SetStateToLockedByOtherUser(LockingIdentity owner)
        {
            m_CurrentState = LockableItemStates.LockedByOtherUser;
            // The owner is stored as passed, and OtherInstance returns it until the next
            // SetStateTo call.
            m_OtherInstance = owner;
        }

        public void SetStateToLockedRecursive()
        {
            m_CurrentState = LockableItemStates.LockedRecursive;
            m_OtherInstance = null;
        }

        public void SetStateToStale()
        {
            m_CurrentState = LockableItemStates.Stale;
            m_OtherInstance = null;
        }
    }
}
