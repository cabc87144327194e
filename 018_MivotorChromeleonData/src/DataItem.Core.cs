using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.Transactions;

using log4net;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data
{
    // The core of DataItem: identity, name, position in the tree, the transactional item status,
    // the commit/rollback events and the cache bookkeeping the other DataItem files build on.
    public abstract partial class DataItem : IReloadable
    {
        #region Fields
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataItem)));
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(DataItem)));
        private static readonly ILog s_HashLog = LogManager.GetLogger(LogNames.ShortName(typeof(DataItem)) + ".Hash");

        internal static readonly long CurrentVersionTransactionNumber = TransactionConstants.CurrentVersionTransactionNumber;

        public static readonly Version CommonMinimumTypeVersion = VersionCompatibilityManager.CommonMinimumTypeVersion;

        private static readonly IList<ParentChildRelation> s_TypeRelations = CreateTypeRelations();

        private readonly ItemStatus m_Status;
        private readonly Guid m_Id;
        private Guid m_CopiedId;
        private string m_Name;
        private IParentItem m_Parent;
        private ParentChildRelationType m_ParentRelation = ParentChildRelationType.Normal;
        private int m_RelativeId = -1;
        private CacheItemKey m_CacheItemKey;
        private IRedirectInfo m_DependentRedirectInfo;
        private ReadOnlyCollection<IDataItemVersionInfo> m_FullVersionInfoList;
        private ReadOnlyCollection<IDataItemVersionInfo> m_VersionInfoList;
        private IList<IItemAuditTrailEntry> m_ItemAuditTrailInternal;
        private ReadOnlyCollection<IItemAuditTrailEntry> m_ItemAuditTrail;
        private PreFetchedData m_PreFetchedData;
        private string m_AuditEntryDescription;
        private int m_IndexCache;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new item, not yet stored, under a fresh id.
        /// </summary>
        protected DataItem(string name)
            : this(Guid.NewGuid(), name)
        {
        }

        // A new item is its own original: its copied id is its id. It is stored by inserting it.
        private DataItem(Guid id, string name)
            : this(ItemCache.Current, id, id, CurrentVersionTransactionNumber, name, null, -1, ParentChildRelationType.Normal)
        {
            Inserted = true;
        }

        /// <summary>
        /// Creates a new item as a copy of item (new id, the copy remembers the id it was copied from).
        /// </summary>
        protected DataItem(IDataItem item, string name)
            : this(item, Guid.NewGuid(), CurrentVersionTransactionNumber, name)
        {
            Inserted = true;
        }

        /// <summary>
        /// Creates the copy of one version of item under the given id.
        /// </summary>
        internal DataItem(IDataItem item, Guid id, string name, IDataItemVersionInfo versionInfo)
            : this(item, id, CurrentVersionTransactionNumber, name)
        {
            ItemStatus.VersionInfo = versionInfo;
        }

        /// <summary>
        /// Creates an instance of item as stored at versionTransactionNumber.
        /// </summary>
        internal DataItem(IDataItem item, Guid id, long versionTransactionNumber, string name)
            : this(GetCacheOf(item), id, item == null ? Guid.NewGuid() : item.CopiedId, versionTransactionNumber, name, null, -1, ParentChildRelationType.Normal)
        {
        }

        /// <summary>
        /// Creates the instance the cache builds for a stored item.
        /// </summary>
        internal DataItem(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
        {
            m_Status = new ItemStatus(cache, this);
            m_Id = id;
            m_CopiedId = copiedId;
            m_Name = name;
            m_Parent = parent;
            m_RelativeId = relativeId;
            m_ParentRelation = relationType;
            m_CacheItemKey = new CacheItemKey(id, versionTransactionNumber);
        }

        private static ItemCache GetCacheOf(IDataItem item)
        {
            DataItem dataItem = item as DataItem;
            return dataItem != null && dataItem.Cache != null ? dataItem.Cache : ItemCache.Current;
        }
        #endregion

        #region Identification and name
        public Guid Id
        {
            get
            {
                RecentlyAccessed = true;
                return m_Id;
            }
        }

        public Guid CopiedId
        {
            get
            {
                CheckIfOutdated();
                return CopiedIdInternal;
            }
        }

        [Bindable(true)]
        public virtual string Name
        {
            get
            {
                CheckIfOutdated();
                RecentlyAccessed = true;
                return m_Name;
            }
            set { Rename(value); }
        }

        internal string NameInternal
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Renames the item: the name must be unique among the siblings, the item joins a transaction
        /// and is marked renamed; the first old name is kept for the audit trail.
        /// </summary>
        protected virtual void Rename(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("value");
            }
            if (name == m_Name)
            {
                return;
            }
            if (m_Parent != null)
            {
                AssureNameIsUnique(name, m_Parent, ParentRelation);
            }
            SetChangedStateUnchecked(TransactionalItemStates.Renamed);
            if (ItemStatus.OldName == null)
            {
                ItemStatus.OldName = m_Name;
            }
            m_Name = name;
            OnPropertyChanged("Name");
        }

        public virtual string Extension
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// chrom://host/data vault/folder/name.ext, with the transaction number as query for an
        /// old version; for an item outside a data vault (a new one not yet placed) its path alone,
        /// chrom:/name.ext.
        /// </summary>
        public virtual Uri Url
        {
            get
            {
                IDataSourceHost host = Host;
                if (host == null || DataSource == null)
                {
                    return new Uri(DataSourceHost.UrlSchema + ":/" + Path);
                }
                string url = host.Url.GetLeftPart(UriPartial.Authority) + "/" + Path;
                if (VersionTransactionNumber != CurrentVersionTransactionNumber)
                {
                    url += string.Format(CultureInfo.InvariantCulture, "?{0}={1}", DataSourceHost.UriQueryTransactionNumberField, VersionTransactionNumber);
                }
                return new Uri(url);
            }
        }

        public virtual bool TypeHasUrlLimit
        {
            get { return false; }
        }

        internal virtual Uri OldUrl
        {
            get { return ItemStatus.OriginalUrl ?? Url; }
        }

        internal string OldName
        {
            get { return ItemStatus.OldName ?? m_Name; }
        }

        internal virtual string OldPath
        {
            get
            {
                string name = EscapedOldName + (Extension == string.Empty ? string.Empty : "." + Extension);
                DataItem oldParent = (OldParentIsValid ? OldParent : Parent) as DataItem;
                return oldParent == null ? name : oldParent.OldPath + "/" + name;
            }
        }

        private string EscapedOldName
        {
            get { return Uri.EscapeDataString(OldName); }
        }
        #endregion

        #region Hierarchy
        [ForwardNestedChangedEvents(false)]
        public virtual IParentItem Parent
        {
            get
            {
                CheckIfOutdated();
                return m_Parent;
            }
            set
            {
                MoveToInternal(-1, value, ParentChildRelationType.Normal);
            }
        }

        internal IParentItem ParentInternal
        {
            get { return m_Parent; }
            set { m_Parent = value; }
        }

        public ParentChildRelationType ParentRelation
        {
            get { return m_ParentRelation; }
            internal set { m_ParentRelation = value; }
        }

        public IEnumerable<Type> ParentTypes
        {
            get
            {
                Type interfaceType = GetInterfaceType(GetType());
                return TypeRelations.Where(relation => relation.ChildType == interfaceType).Select(relation => relation.ParentType).Distinct();
            }
        }

        /// <summary>
        /// The parent-child relations of the item interfaces, from the child lists of the item types.
        /// </summary>
        internal static IEnumerable<ParentChildRelation> TypeRelations
        {
            get { return s_TypeRelations; }
        }

        private static IList<ParentChildRelation> CreateTypeRelations()
        {
            var relations = new List<ParentChildRelation>();
            foreach (ItemTypeInfo info in ItemTypeInfoCollection.Types)
            {
                // Simple children (components, associated instruments) live in their parent's data,
                // not in its child lists.
                foreach (ItemRelation relation in info.ChildRelations.Where(r => ItemTypeInfoCollection.Types[r.ChildType].IsCacheItem))
                {
                    relations.Add(new ParentChildRelation(ItemTypeInfoCollection.Types[relation.ParentType].InterfaceType,
                        ItemTypeInfoCollection.Types[relation.ChildType].InterfaceType, 0, int.MaxValue, relation.RelationType));
                }
            }
            return relations;
        }

        /// <summary>
        /// The item interface of an item class; null for a type that is no item type.
        /// </summary>
        internal static Type GetInterfaceType(Type type)
        {
            if (!ItemTypeCollection.KnownTypes.Any(itemType => itemType.InterfaceType.IsAssignableFrom(type)))
            {
                return null;
            }
            return ItemTypeCollection.KnownTypes[type].InterfaceType;
        }

        public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
        {
            return GetParentChildRelationTypes(childType);
        }

        [ForwardNestedChangedEvents(false)]
        public ISequence Sequence
        {
            get { return SequenceInternal; }
        }

        internal virtual ISequence OldSequence
        {
            get
            {
                DataItem oldParent = (OldParentIsValid ? OldParent : Parent) as DataItem;
                ISequence sequence = oldParent as ISequence;
                return sequence ?? (oldParent == null ? null : oldParent.OldSequence);
            }
        }

        [ForwardNestedChangedEvents(false)]
        public IItemList ContainingList
        {
            get
            {
                if (m_Parent == null)
                {
                    return null;
                }
                return ((ChildCollection)m_Parent.Children).GetList(GetType(), ParentRelation);
            }
        }

        [ForwardNestedChangedEvents(false)]
        public virtual IDataSource DataSource
        {
            get { return DataSourceInternal; }
        }

        /// <summary>
        /// The data source that holds this item, found by walking up the parents.
        /// </summary>
        internal virtual DataSource DataSourceInternal
        {
            get
            {
                DataItem parent = m_Parent as DataItem;
                return parent == null ? null : parent.DataSourceInternal;
            }
        }

        internal virtual DataSource OldDataSource
        {
            get
            {
                DataItem oldParent = (OldParentIsValid ? OldParent : m_Parent) as DataItem;
                return oldParent == null ? null : oldParent.DataSourceInternal;
            }
        }

        [ForwardNestedChangedEvents(false)]
        public virtual IDataSourceHost Host
        {
            get
            {
                IDataSource dataSource = DataSource;
                return dataSource == null ? null : dataSource.Host;
            }
        }

        internal virtual IConnectionAdapter ConnectionAdapter
        {
            get
            {
                // An item moved out of its parent is still stored through its old one.
                DataItem parent = (m_Parent ?? (OldParentIsValid ? OldParent : null)) as DataItem;
                return parent == null ? null : parent.ConnectionAdapter;
            }
        }

        public virtual bool HasVersioningAncestor
        {
            get
            {
                IDataItem parent = Parent;
                return parent != null && (parent.IsTypeVersioned || parent.HasVersioningAncestor);
            }
        }

        internal virtual bool HadVersioningAncestor
        {
            get
            {
                DataItem oldParent = (OldParentIsValid ? OldParent : m_Parent) as DataItem;
                return oldParent != null && (oldParent.IsTypeVersioned || oldParent.HadVersioningAncestor);
            }
        }

        public virtual IRedirectInfo RedirectInfo
        {
            // An item's redirect information is its sequence's (none for an item outside a sequence), made when first asked.
            get { return m_DependentRedirectInfo ?? (m_DependentRedirectInfo = new DependentRedirectInfo(this)); }
        }

        [ForwardNestedChangedEvents(false)]
        public virtual ILockableItem TopLockingItem
        {
            get
            {
                ILockableItem top = this as ILockableItem;
                for (IDataItem item = m_Parent; item != null; item = item.Parent)
                {
                    if (item is ILockableItem)
                    {
                        top = (ILockableItem)item;
                    }
                }
                return top;
            }
        }
        #endregion

        #region Item status
        internal ItemCache Cache
        {
            get { return ItemStatus.Cache; }
            set { ItemStatus.Cache = value; }
        }

        internal CacheTransaction CacheTransaction
        {
            get { return ItemStatus.CacheTransaction; }
            set { ItemStatus.CacheTransaction = value; }
        }

        public Transaction Transaction
        {
            get
            {
                CacheTransaction transaction = CacheTransaction;
                return transaction == null ? null : transaction.SystemTransaction;
            }
        }

        public bool Inserted
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.Inserted); }
            internal set { SetTransactionalStatusFlag(TransactionalItemStates.Inserted, value); }
        }

        public bool Deleted
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.Deleted); }
            internal set { SetTransactionalStatusFlag(TransactionalItemStates.Deleted, value); }
        }

        internal bool Updated
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.Updated); }
            set { SetTransactionalStatusFlag(TransactionalItemStates.Updated, value); }
        }

        internal bool Renamed
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.Renamed); }
            set { SetTransactionalStatusFlag(TransactionalItemStates.Renamed, value); }
        }

        internal bool Moved
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.Moved); }
            set { SetTransactionalStatusFlag(TransactionalItemStates.Moved, value); }
        }

        internal bool Recursive
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.Recursive); }
            set { SetTransactionalStatusFlag(TransactionalItemStates.Recursive, value); }
        }

        internal bool ChildrenChanged
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.ChildrenChanged); }
            set { SetTransactionalStatusFlag(TransactionalItemStates.ChildrenChanged, value); }
        }

        /// <summary>
        /// True for an item created by copying that is not stored yet.
        /// </summary>
        public bool Copied
        {
            get { return Inserted && CopiedId != Id; }
        }

        public bool Locked
        {
            get { return GetLocked(); }
        }

        public ILockStatus LockStatus
        {
            get { return ItemStatus; }
        }

        public ITransactionLockStatus TransactionLockStatus
        {
            get { return ItemStatus.TransactionLockState; }
        }

        internal IParentItem OldParent
        {
            get { return ItemStatus.OldParent; }
            set { ItemStatus.OldParent = value; }
        }

        internal bool OldParentIsValid
        {
            get { return ItemStatus.OldParentIsValid; }
        }

        internal ParentChildRelationType OldParentRelation
        {
            get { return ItemStatus.OldRelationType; }
            set { ItemStatus.OldRelationType = value; }
        }

        internal int OldRelativeId
        {
            get { return ItemStatus.OldRelativeId; }
            set { ItemStatus.OldRelativeId = value; }
        }

        internal Guid OldCopiedId
        {
            get { return ItemStatus.OldCopiedId; }
            set { ItemStatus.OldCopiedId = value; }
        }

        internal int OldIndex
        {
            get { return ItemStatus.OldIndex; }
            set { ItemStatus.OldIndex = value; }
        }

        internal Uri OriginalUrl
        {
            get { return ItemStatus.OriginalUrl; }
            set { ItemStatus.OriginalUrl = value; }
        }

        internal CopyOptions CurrentCopyOptions
        {
            get { return ItemStatus.CurrentCopyOptions; }
            set { ItemStatus.CurrentCopyOptions = value; }
        }

        internal HashSet<CopiedItemPath> RawDataItemsToKeep
        {
            get { return ItemStatus.RawDataItemsToKeep; }
            set { ItemStatus.RawDataItemsToKeep = value; }
        }

        /// <summary>Set when a newer transaction may have changed the stored item.</summary>
        internal bool MayBeOutdated { get; set; }

        /// <summary>Set when a newer transaction may have deleted the stored item.</summary>
        internal bool MayBeDeleted { get; set; }

        /// <summary>The transaction number the item was last loaded or checked at.</summary>
        internal long LastReloadTransactionNumber { get; set; }

        /// <summary>
        /// Marks the item changed so the next submit stores it.
        /// </summary>
        public void ForceChanged()
        {
            SetChangedStateUnchecked(TransactionalItemStates.Updated);
        }
        #endregion

        #region Versions
        public long VersionTransactionNumber
        {
            get { return m_CacheItemKey.TransactionNumber; }
        }

        public bool IsCurrentVersion
        {
            get { return VersionTransactionNumber == CurrentVersionTransactionNumber; }
        }

        public bool IsTypeVersioned
        {
            get { return ItemTypeCollection.KnownTypes[GetType()].IsVersioned; }
        }

        public ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList
        {
            get
            {
                CheckIfOutdated();
                if (!VersionInfoListLoaded)
                {
                    LoadVersionInfoList();
                }
                return m_VersionInfoList;
            }
        }

        /// <summary>
        /// The number of the version this instance stands for; 0 for an item not stored yet.
        /// </summary>
        public int VersionNumber
        {
            get
            {
                if (Inserted)
                {
                    return 0;
                }
                IDataItemVersionInfo version = GetPresentVersionInfo();
                return version == null ? 0 : version.Number;
            }
        }

        public IDataItem GetVersion(int versionNumber)
        {
            foreach (IDataItemVersionInfo version in VersionInfoList)
            {
                if (version.Number == versionNumber)
                {
                    return LoadVersion(version.CreationTransactionNumber);
                }
            }
            throw new ArgumentOutOfRangeException("versionNumber");
        }

        public IDataItem GetCurrentVersion()
        {
            return IsCurrentVersion ? this : LoadVersion(CurrentVersionTransactionNumber);
        }

        /// <summary>
        /// The instance of this item at versionTransactionNumber, from the cache or the data source.
        /// </summary>
        private IDataItem LoadVersion(long versionTransactionNumber)
        {
            IDataItem item = Cache.GetCachedItem(Id, versionTransactionNumber);
            if (item == null)
            {
                IDataSourceAdapter adapter = ConnectionAdapter as IDataSourceAdapter;
                if (adapter == null)
                {
                    throw new InvalidOperationException("The item is not contained in a data source.");
                }
                item = adapter.LoadVersion(this, versionTransactionNumber);
            }
            return item;
        }

        public ITransactionLogEntry CreationLogEntry
        {
            get
            {
                ReadOnlyCollection<IDataItemVersionInfo> versions = FullVersionInfoList;
                return versions == null || versions.Count == 0 ? null : versions[0].CreationLogEntry;
            }
        }

        public ITransactionLogEntry LastUpdateLogEntry
        {
            get
            {
                ReadOnlyCollection<IDataItemVersionInfo> versions = FullVersionInfoList;
                return versions == null || versions.Count == 0 ? null : versions[versions.Count - 1].CreationLogEntry;
            }
        }

        public ITransactionLogEntry VersionCreationLogEntry
        {
            get
            {
                IDataItemVersionInfo version = GetPresentVersionInfo();
                return version == null ? null : version.CreationLogEntry;
            }
        }

        public ITransactionLogEntry VersionInvalidationLogEntry
        {
            get
            {
                IDataItemVersionInfo version = GetPresentVersionInfo();
                return version == null ? null : version.InvalidationLogEntry;
            }
        }

        public virtual Version MinimumTypeVersion
        {
            get { return CommonMinimumTypeVersion; }
        }

        public abstract Version CurrentTypeVersion { get; }
        #endregion

        #region Audit trail
        public ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail
        {
            get
            {
                if (!ItemAuditTrailLoaded)
                {
                    LoadItemAuditTrail();
                }
                return m_ItemAuditTrail;
            }
        }

        public void AddAuditTrailEntry(ItemOperation operation, string description)
        {
            SetChangedStateUnchecked(TransactionalItemStates.AuditTrailChanged);
            AddAuditTrailEntryInternal(operation, description);
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DataItemCommittingEventArgs> Committing;
        public event EventHandler<DataItemCommittedEventArgs> Committed;
        public event EventHandler<DataItemRolledBackEventArgs> RolledBack;
        public event EventHandler<DisposeEventArgs> DataDisposing;
        public event EventHandler<DisposeEventArgs> DataDisposed;

        /// <summary>
        /// Called by the cache transaction before the item is stored.
        /// </summary>
        internal virtual void OnCommitting()
        {
            EventHandler<DataItemCommittingEventArgs> handler = Committing;
            if (handler != null)
            {
                handler(this, new DataItemCommittingEventArgs());
            }
        }

        /// <summary>
        /// Called by the cache transaction after the item was stored: the status is committed, then
        /// the Committed event is raised.
        /// </summary>
        internal virtual void OnCommitted()
        {
            bool deleted = Deleted;
            CommitStatus();
            if (deleted && m_Parent != null)
            {
                // A stored deletion takes the item out of its parent's children.
                var list = ((ChildCollection)m_Parent.Children).GetList(GetType(), ParentRelation);
                int index = list.IndexOf(this);
                if (list.RemoveInternal(this))
                {
                    list.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
                }
            }
            EventHandler<DataItemCommittedEventArgs> handler = Committed;
            if (handler != null)
            {
                handler(this, new DataItemCommittedEventArgs());
            }
        }

        /// <summary>
        /// Called by the cache transaction when the transaction was rolled back.
        /// </summary>
        internal virtual void OnRolledBack()
        {
            RollbackStatus();
            EventHandler<DataItemRolledBackEventArgs> handler = RolledBack;
            if (handler != null)
            {
                handler(this, new DataItemRolledBackEventArgs());
            }
        }

        /// <summary>
        /// The stored state becomes the present state: the change flags, the remembered old position
        /// and the queued audit trail entries are cleared, and the item leaves its transaction.
        /// </summary>
        internal virtual void CommitStatus()
        {
            SetUnchanged();
            ClearOldPosition();
            ActiveItemAuditTrail.Clear();
            CacheTransaction = null;
            OriginalUrl = null;
        }

        /// <summary>
        /// The changes are dropped: the item leaves its transaction and its data is reloaded on
        /// next access.
        /// </summary>
        internal virtual void RollbackStatus()
        {
            SetUnchanged();
            ClearOldPosition();
            ActiveItemAuditTrail.Clear();
            CacheTransaction = null;
            MayBeOutdated = true;
            MayBeDeleted = true;
        }

        private void ClearOldPosition()
        {
            ItemStatus.OldName = null;
            ItemStatus.OldParentIsValid = false;
            ItemStatus.OldRelativeId = -1;
            ItemStatus.OldCopiedId = Guid.Empty;
            ItemStatus.OldIndex = -1;
        }
        #endregion

        #region Copy
        public IDataItem CopyTo(IParentItem parent)
        {
            return CopyTo(parent, Name, AllChildren, CopyOptions.None, NoProgress);
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options)
        {
            return CopyTo(parent, Name, AllChildren, options, NoProgress);
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return CopyTo(parent, Name, AllChildren, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, string name)
        {
            return CopyTo(parent, name, AllChildren, CopyOptions.None, NoProgress);
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options)
        {
            return CopyTo(parent, name, AllChildren, options, NoProgress);
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return CopyTo(parent, name, AllChildren, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild)
        {
            return CopyTo(parent, Name, copyChild, CopyOptions.None, NoProgress);
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            return CopyTo(parent, Name, copyChild, options, NoProgress);
        }

        public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return CopyTo(parent, Name, copyChild, options, progressCallback);
        }

        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild)
        {
            return CopyTo(parent, name, copyChild, CopyOptions.None, NoProgress);
        }

        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            return CopyTo(parent, name, copyChild, options, NoProgress);
        }

        /// <summary>
        /// Copies the item (with the children copyChild accepts) into parent under name; with
        /// IncludeVersions every stored version is copied. Null when the callback aborted the copy.
        /// </summary>
        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            CopyAborted copyAborted = new CopyAborted();
            DataItem result;
            if ((options & CopyOptions.IncludeVersions) != CopyOptions.None)
            {
                using (new RawFileOperationScope())
                {
                    result = CopyVersions(parent, name, copyChild, false, GetRawFileIds(CopiedItemPath.Empty), CopiedItemPath.Empty, null, progressCallback, copyAborted);
                }
            }
            else
            {
                result = CopyNoVersions(parent, name, copyChild, progressCallback, copyAborted);
            }
            if (result != null)
            {
                result.CurrentCopyOptions = options;
            }
            return result;
        }

        private static bool AllChildren(IDataItem child)
        {
            return true;
        }

        private static bool NoProgress(IDataItem item)
        {
            return true;
        }

        /// <summary>
        /// Copies this item alone: by default a new instance of the present data under a fresh id.
        /// </summary>
        internal virtual DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            DataItem copy = (DataItem)CopyVersion(Guid.NewGuid(), null, name, null);
            if (copy != null && parent != null)
            {
                copy.MoveToInternal(-1, parent, ParentRelation);
            }
            return copy;
        }
        #endregion

        #region Cache
        public event EventHandler<ItemAccessedEventArgs> Accessed;

        /// <summary>
        /// Set on each access; the first access since the last cache clean-up tells the cache.
        /// </summary>
        internal bool RecentlyAccessed
        {
            get { return ItemStatus.RecentlyAccessed; }
            set
            {
                bool wasAccessed = ItemStatus.RecentlyAccessed;
                ItemStatus.RecentlyAccessed = value;
                if (value && !wasAccessed)
                {
                    EventHandler<ItemAccessedEventArgs> handler = Accessed;
                    if (handler != null)
                    {
                        handler(this, new ItemAccessedEventArgs());
                    }
                }
            }
        }

        internal int RemainingLifeTime
        {
            get { return ItemStatus.RemainingLifeTime; }
            set { ItemStatus.RemainingLifeTime = value; }
        }

        bool ICacheable.RecentlyAccessed
        {
            get { return RecentlyAccessed; }
            set { RecentlyAccessed = value; }
        }

        int ICacheable.RemainingLifeTime
        {
            get { return RemainingLifeTime; }
            set { RemainingLifeTime = value; }
        }

        /// <summary>
        /// An item in a transaction or holding a lock must stay in the cache.
        /// </summary>
        internal virtual bool CanUnloadItem
        {
            get
            {
                return CacheTransaction == null && ItemStatus.LockingTransaction == null
                    && ItemStatus.TransactionalStatus == TransactionalItemStates.None;
            }
        }

        internal virtual bool CanUnloadDataAndChildren
        {
            get { return CanUnloadItem; }
        }

        bool ICacheable.CanUnloadItem
        {
            get { return CanUnloadItem; }
        }

        bool ICacheable.CanUnloadDataAndChildren
        {
            get { return CanUnloadDataAndChildren; }
        }

        bool ICacheable.IsDeleted()
        {
            return Deleted;
        }

        void ICacheable.ReleaseData()
        {
            ReleaseData();
        }
        #endregion

        #region Delete, update, reload and revert
        /// <summary>
        /// Deletes the item and its descendants; the deletion is stored on submit.
        /// </summary>
        public virtual void Delete()
        {
            AssureNotDeleted();
            CheckDelete(false);
            SetChangedStateUnchecked(TransactionalItemStates.Deleted);
            // As a move, the delete keeps the first parent the item had in the transaction.
            if (!OldParentIsValid)
            {
                OldParent = Parent;
                OldParentRelation = ParentRelation;
            }
            foreach (IDataItem descendant in GetTransactionedDescendantsForDeleteCheck())
            {
                DataItem item = descendant as DataItem;
                if (item != null && item != this && !item.Deleted)
                {
                    item.Deleted = true;
                    item.Recursive = true;
                }
            }
            OnPropertyChanged("Deleted");
        }

        /// <summary>
        /// Takes the data of item (an instance of the same type) as this item's data.
        /// </summary>
        public virtual void UpdateFrom(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            SetChanged(ItemPropertyCategories.General);
            UpdateFromImplementation(item);
            OnPropertyChanged(string.Empty);
        }

        protected abstract void UpdateFromImplementation(IDataItem item);

        public bool Reload()
        {
            return Reload(ItemReloadOptions.None);
        }

        /// <summary>
        /// Drops the loaded data of this item (and, with the options, of its loaded children) so
        /// it is read again from the store. False when the item cannot be reloaded now.
        /// </summary>
        public bool Reload(ItemReloadOptions options)
        {
            if (!CanReload(false))
            {
                return false;
            }
            ItemList containingList = ContainingList as ItemList;
            // The item's own data is dropped only when it is loaded or changed elsewhere; its loaded
            // children are reloaded either way (another client may have changed them alone).
            if (CanReload())
            {
                ReloadAllVersions(options);
            }
            foreach (IDataItem child in GetReloadingChildren(options))
            {
                DataItem item = child as DataItem;
                if (item != null)
                {
                    item.ReloadImplementation(options);
                }
            }
            OnReloaded(containingList, options);
            return true;
        }

        /// <summary>
        /// An item that is new or changed in a transaction keeps its data.
        /// </summary>
        internal virtual bool CanReload(bool checkRemoteChanges = true)
        {
            if (Inserted || CacheTransaction != null || !IsPersistent)
            {
                return false;
            }
            return !checkRemoteChanges || HasChangedExternally() || DataLoaded;
        }

        /// <summary>
        /// True when another transaction stored a newer state of the item than the one loaded.
        /// </summary>
        public bool HasChangedExternally()
        {
            IDataSourceAdapter adapter = ConnectionAdapter as IDataSourceAdapter;
            if (adapter == null || Inserted || !IsCurrentVersion)
            {
                return false;
            }
            return adapter.GetLastTransactionNumber(this) > LastReloadTransactionNumber;
        }

        /// <summary>
        /// Drops the loaded data when the stored item has changed since it was loaded.
        /// </summary>
        internal virtual void CheckIfOutdatedImplementation()
        {
            if (CacheTransaction == null && HasChangedExternally())
            {
                DisposeDataForReload();
                m_VersionInfoList = null;
                m_FullVersionInfoList = null;
                LastReloadTransactionNumber = LastCommonTransactionNumber;
            }
        }

        internal virtual void DisposeDataForReload()
        {
            DisposeData();
        }

        public void Revert(int versionNumber)
        {
            Revert(versionNumber, AllPairs);
        }

        /// <summary>
        /// Makes the data of this item (and of the children revertChild accepts) that of the
        /// given version; stored as a new version on submit.
        /// </summary>
        public void Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
        {
            IDataItem oldVersion = GetVersion(versionNumber);
            OnReverting();
            RevertInternal(oldVersion, revertChild, false);
            VersionRevertedTo = versionNumber;
            OnReverted();
        }

        public IDataItem MakeCurrentVersion()
        {
            return MakeCurrentVersion(AllPairs);
        }

        /// <summary>
        /// Reverts the current version of the item to this version and returns the current version.
        /// </summary>
        public IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
        {
            IDataItem current = GetCurrentVersion();
            current.Revert(VersionNumber, revertChild);
            return current;
        }

        private static bool AllPairs(IDataItem first, IDataItem second)
        {
            return true;
        }

        IEnumerable<ICm6HistoryEntry> IDataItem.Cm6History
        {
            get
            {
                IConnectionAdapter adapter = ConnectionAdapter;
                return adapter == null ? new ICm6HistoryEntry[0] : adapter.LoadCm6History(this);
            }
        }

        public IRawDataStatistic GetRawDataStatistic()
        {
            IDataSourceAdapter adapter = ConnectionAdapter as IDataSourceAdapter;
            return adapter == null ? null : adapter.GetRawDataStatistic(this, new Dictionary<IDataItem, FileIdentificationExtended>());
        }
        #endregion

        #region Data
        internal abstract ItemData BaseData { get; }

        /// <summary>The data without loading it; may be null.</summary>
        internal abstract ItemData BaseDataInternal { get; }

        internal abstract bool DataLoaded { get; }

        internal abstract bool DataLoadedNoRenew { get; }

        internal abstract ReferenceStrength DataReferenceStrength { get; }

        /// <summary>
        /// Drops the loaded data of the item; derived items drop their data object.
        /// </summary>
        internal virtual void DisposeData()
        {
            if (PreFetchedDataLoaded)
            {
                DisposePreFetchedData();
            }
        }

        internal abstract void ReleaseData();

        protected abstract void KeepDataAlive();

        protected abstract void CreateData();

        protected abstract void CloneData(IDataItem item);

        /// <summary>
        /// Keeps what derived types need to compare the data before and after a change.
        /// </summary>
        protected virtual void KeepOriginalData()
        {
        }

        internal void AssureAllDataLoaded()
        {
            AssureAllVersionedDataLoaded();
            AssureAllUnversionedDataLoaded();
        }

        internal virtual void AssureAllVersionedDataLoaded()
        {
            KeepDataAlive();
        }

        internal virtual void AssureAllUnversionedDataLoaded()
        {
        }

        internal void SetChanged()
        {
            SetChanged(ItemPropertyCategories.General);
        }

        /// <summary>
        /// The key of the item in its list: the upper-cased name.
        /// </summary>
        internal virtual string DictionaryKey
        {
            get { return Name.ToUpperInvariant(); }
        }

        internal virtual bool IsKeyedByName
        {
            get { return true; }
        }

        internal virtual void AdjustCustomValues(bool recursionHint = false)
        {
        }

        internal virtual void AdjustTypeSystemProperties(bool recursionHint = false)
        {
        }

        internal virtual ItemPropertyCategories GetNestedPropertyCategory(string changedProperty, object innerObject, EventArgs innerArgs)
        {
            return ItemPropertyCategories.General;
        }
        #endregion

        #region Members for the data layer
        /// <summary>
        /// The name of the <see cref="Name"/> property, as its globalized attributes are looked up.
        /// </summary>
        public const string PropertyDataItemName = "Name";

        /// <summary>
        /// The type version of items whose unversioned additional item data is stored in the data
        /// vault.
        /// </summary>
        internal static readonly Version TypeVersionWithUnversionedAdditionalItemData = SchemaVersions.VersionWithUnversionedAdditionalItemData;

        private long m_LastTransactionNumber = -1;
        private IChildCollection m_NoChildren;

        /// <summary>
        /// The newest transaction known to have changed the item; -1 while unknown.
        /// </summary>
        internal long LastTransactionNumber
        {
            get
            {
                ItemData data = BaseDataInternal;
                return data != null && data.LastTransactionNumber > m_LastTransactionNumber ? data.LastTransactionNumber : m_LastTransactionNumber;
            }
            set
            {
                m_LastTransactionNumber = value;
                ItemData data = BaseDataInternal;
                if (data != null)
                {
                    data.LastTransactionNumber = value;
                }
            }
        }

        /// <summary>
        /// The version this instance was copied as (set for versions of an item); null for others.
        /// </summary>
        internal IDataItemVersionInfo VersionInfo
        {
            get { return ItemStatus.VersionInfo; }
            set { ItemStatus.VersionInfo = value; }
        }

        internal IList<UnsavedItemOrder> UnsavedItemOrders
        {
            get { return ItemStatus.UnsavedItemOrders; }
            set { ItemStatus.UnsavedItemOrders = value; }
        }

        internal ParentChildRelationType ParentRelationInternal
        {
            get { return m_ParentRelation; }
            set { m_ParentRelation = value; }
        }

        internal bool AccessControlChanged
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.AccessControlChanged); }
            set { SetTransactionalStatusFlag(TransactionalItemStates.AccessControlChanged, value); }
        }

        internal bool VersionReverted
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.VersionReverted); }
            set { SetTransactionalStatusFlag(TransactionalItemStates.VersionReverted, value); }
        }

        /// <summary>
        /// True while the item holds changes not yet stored.
        /// </summary>
        internal bool Changed
        {
            get { return ItemStatus.TransactionalStatus != TransactionalItemStates.None; }
        }

        /// <summary>
        /// Set when the versioned data hash was computed in this transaction (for a signature); the
        /// save then stores the item hashes too.
        /// </summary>
        internal bool HashUpdated
        {
            get { return GetTransactionalStatusFlag(TransactionalItemStates.HashUpdated); }
            set { SetTransactionalStatusFlag(TransactionalItemStates.HashUpdated, value); }
        }

        /// <summary>
        /// Cleared for a child that a revert leaves alone, so its write access is not checked.
        /// </summary>
        internal bool CheckedWriteAccess { get; set; } = true;

        /// <summary>
        /// The raw file service transaction that the raw data of the item is written in.
        /// </summary>
        internal Guid FileTransactionId { get; set; }

        /// <summary>
        /// Items that are not securable have no access control list of their own; securable items
        /// hide this with theirs.
        /// </summary>
        internal AccessControlListData AccessControlList
        {
            get { return null; }
        }

        /// <summary>
        /// The cache this item lives in.
        /// </summary>
        internal ItemCache ItemCache
        {
            get { return Cache; }
        }

        /// <summary>
        /// True when the raw data of the item can be written to the raw file service of the data
        /// source it belongs to.
        /// </summary>
        internal bool AdapterSupportsRawFileService
        {
            get
            {
                DataItem rawFileDataSource = GetCurrentRawFileDataSource() as DataItem;
                return rawFileDataSource != null && rawFileDataSource.ConnectionAdapter is DbConnectionAdapter;
            }
        }

        /// <summary>
        /// The children of the item; an item that holds no children has an empty collection.
        /// </summary>
        public virtual IChildCollection Children
        {
            get { return m_NoChildren ?? (m_NoChildren = new ChildCollection(this as IParentItem)); }
        }

        /// <summary>
        /// The children whose data is not loaded yet.
        /// </summary>
        internal ICollection<IDataItem> UnloadedChildren
        {
            get { return Children.Where(child => !((DataItem)child).DataLoaded).ToList(); }
        }

        /// <summary>
        /// All children, after each one's data was loaded.
        /// </summary>
        internal IEnumerable<DataItem> ForceLoadedChildren
        {
            get { return Children.Cast<DataItem>().ToList(); }
        }

        /// <summary>
        /// Loads all data of the item for an operation of <paramref name="owner"/> (e.g. the hash of
        /// its parent).
        /// </summary>
        internal void LoadForOperation(DataItem owner)
        {
            AssureAllDataLoaded();
        }

        /// <summary>
        /// Puts the item at <paramref name="index"/> of the children of <paramref name="parent"/>
        /// (the end for -1), or removes it from its parent for null.
        /// </summary>
        internal void SetParent(int index, IParentItem parent, ParentChildRelationType relationType)
        {
            MoveToInternal(index, parent, relationType);
        }

        /// <summary>
        /// A change inside nested data of the item (a custom field value, a field collection ...)
        /// changes the item, unless the changed property is excluded.
        /// </summary>
        internal void OnNestedPropertyChanged(string changedProperty, object innerObject, EventArgs innerArgs)
        {
            if (NestedEventChangesItem(changedProperty, innerObject, innerArgs))
            {
                SetChanged(GetNestedPropertyCategory(changedProperty, innerObject, innerArgs));
            }
            OnPropertyChanged(changedProperty, innerObject, innerArgs);
        }

        /// <summary>
        /// Called for every item before the cache disposes the items' data.
        /// </summary>
        internal virtual void OnShuttingDownCache()
        {
            RaiseDisposingEvents(DisposeReason.Shutdown);
        }

        /// <summary>
        /// Drops the data of a cached old version, so that it is read again from its data source.
        /// </summary>
        internal void ReloadCachedOldVersion()
        {
            ReloadImplementation(ItemReloadOptions.DisposeData);
            OnReloaded(ContainingList as ItemList, ItemReloadOptions.DisposeData);
        }

        /// <summary>
        /// Drops the loaded audit trail of all cached versions of the item (and the version lists it
        /// is built from); it is loaded again on next access.
        /// </summary>
        internal void DisposeAuditTrail()
        {
            foreach (DataItem version in Cache.GetCachedItemVersions(Id))
            {
                version.UnloadAuditTrail();
                version.m_VersionInfoList = null;
                version.m_FullVersionInfoList = null;
            }
            UnloadAuditTrail();
            m_VersionInfoList = null;
            m_FullVersionInfoList = null;
        }
        #endregion

        #region Serialization
        /// <summary>
        /// An item is serialized with its name; derived items add their data.
        /// </summary>
        public virtual void ReadFrom(ICmSerializationSource source)
        {
            string name;
            source.ReadString("Name", out name, true);
            m_Name = name;
        }

        public virtual void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString("Name", Name);
        }
        #endregion
    }

    /// <summary>
    /// The identities and roles an access control list of the data layer refers to.
    /// </summary>
    internal static class AccessControlListDataExtensions
    {
        internal static IEnumerable<IIdentity> GetReferencedIdentities(this AccessControlListData accessControlList)
        {
            IdentityDataMapper mapper = new IdentityDataMapper();
            return accessControlList.ReferencedIdentities.Select(identity => mapper.TransferToObject(identity)).ToList();
        }

        internal static IEnumerable<IRole> GetReferencedRoles(this AccessControlListData accessControlList)
        {
            RoleDataMapper mapper = new RoleDataMapper();
            return accessControlList.ReferencedRoles.Select(role => mapper.TransferToObject(role)).ToList();
        }
    }
}
