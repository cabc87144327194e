/*
 * Implements the item and parent-item interfaces for objects that exist only in memory below a
 * stored parent, and answers every query with a fixed value or one taken from the parent.
 * Hierarchy, lock and transaction queries go to the parent through null-conditional access, so a
 * ghost without a parent reports null or false instead of failing. Version and history queries
 * describe one current version with no log. Anything that would store, copy, revert or serialize
 * throws the NotSupportedException built by NotPersistent. Subclasses raise PropertyChanged and
 * the disposing pair through the protected helpers, and the owning accessor tracks the ghost
 * through RecentlyAccessed and Forget.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base of the items that are shown below a persistent parent but are never stored (such as
    /// signals extracted from an MS raw file on demand). A ghost has no versions, log entries or
    /// audit trail of its own; it takes its hierarchy, lock and transaction state from its parent.
    /// Storing, copying or changing it needs a persistent item, so those operations are refused.
    /// </summary>
    internal abstract class GhostItem : IParentItem, ISerializableBinaryData
    {
        /// <summary>
        /// The accessor that Delete notifies; it stays the same for the ghost's whole lifetime.
        /// </summary>
        private readonly MSAccessor m_Owner;
        private readonly IParentItem m_Parent;
        /// <summary>
        /// Each instance gets a new identifier, so a ghost built again for the same data has a
        /// different Id. CopiedId returns the same value because a ghost is never a copy.
        /// </summary>
        private readonly Guid m_Id = Guid.NewGuid();
        private string m_Name;
        private bool m_Deleted;
        /// <summary>
        /// Created the first time Children is read and reused after that.
        /// </summary>
        private ChildCollection m_Children;

        protected GhostItem(MSAccessor owner, string name, IParentItem parent)
        {
            m_Owner = owner;
            m_Name = name;
            m_Parent = parent;
            // A new ghost counts as accessed, so the first clean-up after it is created does not
            // drop it.
            RecentlyAccessed = true;
        }

        /// <summary>The accessor that created and keeps this ghost.</summary>
        internal MSAccessor Owner => m_Owner;

        /// <summary>
        /// Set on each data access; the accessor's clean-up drops ghosts not accessed since the
        /// previous clean-up.
        /// </summary>
        internal bool RecentlyAccessed { get; set; }

        /// <summary>
        /// Returns the exception instead of throwing it, so each refusing member writes "throw
        /// NotPersistent()" and the throw stays visible where it happens.
        /// </summary>
        private static NotSupportedException NotPersistent()
        {
            return new NotSupportedException("A ghost item is not persistent; make it persistent first.");
        }

        #region Identification, name
        public Guid Id => m_Id;

        public Guid CopiedId => m_Id;

        public string Name
        {
            get { return m_Name; }
            set
            {
                // Assigning an equal name (ordinal string comparison) raises no PropertyChanged
                // event.
                if (m_Name == value) return;
                m_Name = value;
                InvokePropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public string Extension => string.Empty;

        /// <summary>A ghost is not stored, so it has no address in the data vault.</summary>
        public Uri Url => null;

        public bool TypeHasUrlLimit => false;
        #endregion

        #region Hierarchy
        public IParentItem Parent
        {
            get { return m_Parent; }
            // The parent can be read, but moving a ghost to another parent is refused like every
            // other change that needs storage.
            set { throw NotPersistent(); }
        }

        public ISequence Sequence => m_Parent?.Sequence;

        public IItemList ContainingList => null;

        public IDataSource DataSource => m_Parent?.DataSource;

        public IDataSourceHost Host => m_Parent?.Host;

        /// <summary>
        /// Lists the runtime type of the actual parent, or nothing for a ghost without a parent; it
        /// does not list every type that could hold a ghost.
        /// </summary>
        public IEnumerable<Type> ParentTypes => m_Parent == null ? Enumerable.Empty<Type>() : new[] { m_Parent.GetType() };

        /// <summary>
        /// A ghost allows no child relation of any type, which matches the empty ChildTypes.
        /// </summary>
        public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
        {
            return Enumerable.Empty<ParentChildRelationType>();
        }

        public ParentChildRelationType ParentRelation => ParentChildRelationType.GeneralChild;

        public IChildCollection Children => m_Children ?? (m_Children = new ChildCollection(this));

        public IEnumerable<Type> ChildTypes => Enumerable.Empty<Type>();

        /// <summary>
        /// The children count as loaded because there is no storage to load them from.
        /// </summary>
        public bool ChildrenLoaded => true;

        public IDataItem ResurrectChildItem(IDataItem oldChildVersion)
        {
            throw NotPersistent();
        }

        public IDataItem ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild)
        {
            throw NotPersistent();
        }
        #endregion

        #region State
        /// <summary>Deleting a ghost only forgets it; nothing is stored.</summary>
        public void Delete()
        {
            // The flag is set before the accessor forgets the ghost, so Deleted already reads true
            // while Forget runs.
            m_Deleted = true;
            m_Owner.Forget(this);
        }

        public bool Inserted => false;

        public bool Copied => false;

        public bool Deleted => m_Deleted;

        /// <summary>
        /// A ghost is locked exactly when its parent is; without a parent it is never locked.
        /// </summary>
        public bool Locked => m_Parent != null && m_Parent.Locked;

        public ILockableItem TopLockingItem => m_Parent?.TopLockingItem;

        public ILockStatus LockStatus => m_Parent?.LockStatus;

        public ITransactionLockStatus TransactionLockStatus => m_Parent?.TransactionLockStatus;

        public Transaction Transaction => m_Parent?.Transaction;

        public virtual bool Reload()
        {
            return Reload(ItemReloadOptions.None);
        }

        /// <summary>Nothing stored to reload by default.</summary>
        public virtual bool Reload(ItemReloadOptions options)
        {
            // Subclasses that can rebuild their data override this overload. The parameterless
            // Reload calls it, so one override covers both.
            return false;
        }

        public bool HasChangedExternally()
        {
            return false;
        }

        public void ForceChanged()
        {
            throw NotPersistent();
        }

        public IRawDataStatistic GetRawDataStatistic()
        {
            return null;
        }

        /// <summary>
        /// Minimum and current type version are the same value, so a ghost never reports a range of
        /// type versions.
        /// </summary>
        public Version MinimumTypeVersion => DataItem.CommonMinimumTypeVersion;

        public Version CurrentTypeVersion => DataItem.CommonMinimumTypeVersion;
        #endregion

        #region Versions, history
        public int VersionNumber => 0;

        /// <summary>
        /// Reports the transaction number of the current version, which fits IsCurrentVersion
        /// always being true.
        /// </summary>
        public long VersionTransactionNumber => DataItem.CurrentVersionTransactionNumber;

        public bool IsCurrentVersion => true;

        public bool IsTypeVersioned => false;

        public ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList => new ReadOnlyCollection<IDataItemVersionInfo>(new IDataItemVersionInfo[0]);

        public IDataItem GetVersion(int versionNumber)
        {
            throw NotPersistent();
        }

        /// <summary>
        /// The ghost is its own and only version, so these three return it unchanged; asking for or
        /// reverting to a numbered version throws instead.
        /// </summary>
        public IDataItem GetCurrentVersion()
        {
            return this;
        }

        public IDataItem MakeCurrentVersion()
        {
            return this;
        }

        public IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
        {
            return this;
        }

        public void Revert(int versionNumber)
        {
            throw NotPersistent();
        }

        public void Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
        {
            throw NotPersistent();
        }

        /// <summary>
        /// True when any ancestor is versioned. The parent is asked, and it asks its own parent in
        /// turn; the ghost itself is never versioned.
        /// </summary>
        public bool HasVersioningAncestor => m_Parent != null && (m_Parent.IsTypeVersioned || m_Parent.HasVersioningAncestor);

        public ITransactionLogEntry CreationLogEntry => null;

        public ITransactionLogEntry LastUpdateLogEntry => null;

        public ITransactionLogEntry VersionCreationLogEntry => null;

        public ITransactionLogEntry VersionInvalidationLogEntry => null;

        public ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail => new ReadOnlyCollection<IItemAuditTrailEntry>(new IItemAuditTrailEntry[0]);

        public void AddAuditTrailEntry(ItemOperation operation, string description)
        {
            throw NotPersistent();
        }

        public IEnumerable<ICm6HistoryEntry> Cm6History => Enumerable.Empty<ICm6HistoryEntry>();

        public IRedirectInfo RedirectInfo => null;
        #endregion

        #region Copy, update, binary data
        /// <summary>
        /// Every copy overload throws, whatever target, name, filter, options or progress callback
        /// is passed.
        /// </summary>
        public IDataItem CopyTo(IParentItem parent) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, CopyOptions options) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, string name) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options) { throw NotPersistent(); }
        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback) { throw NotPersistent(); }

        public void UpdateFrom(IDataItem item)
        {
            throw NotPersistent();
        }

        /// <summary>
        /// Binary data is refused in both directions, so a ghost can be neither written to a stream
        /// nor restored from one.
        /// </summary>
        public void WriteBinaryDataTo(BinaryWriter writer)
        {
            throw NotPersistent();
        }

        public void ReadBinaryDataFrom(BinaryReader reader)
        {
            throw NotPersistent();
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised only by InvokePropertyChanged, that is when Name changes or when a subclass calls
        /// it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // A ghost is never committed or rolled back, so these are never raised.
        public event EventHandler<DataItemCommittingEventArgs> Committing { add { } remove { } }
        public event EventHandler<DataItemCommittedEventArgs> Committed { add { } remove { } }
        public event EventHandler<DataItemRolledBackEventArgs> RolledBack { add { } remove { } }
        public event EventHandler<DisposeEventArgs> ChildrenDisposing { add { } remove { } }
        public event EventHandler<DisposeEventArgs> ChildrenDisposed { add { } remove { } }

        /// <summary>
        /// These two events are backed, unlike the empty ones above, so subclasses can signal that
        /// the data they hold is being released.
        /// </summary>
        public event EventHandler<DisposeEventArgs> DataDisposing;
        public event EventHandler<DisposeEventArgs> DataDisposed;

        protected void InvokePropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        protected void InvokeDataDisposed(DisposeEventArgs e)
        {
            // DataDisposing always fires before DataDisposed, with the same arguments. The helper
            // releases nothing itself, so a subclass releases its data before or after calling it.
            DataDisposing?.Invoke(this, e);
            DataDisposed?.Invoke(this, e);
        }
        #endregion
    }
}
