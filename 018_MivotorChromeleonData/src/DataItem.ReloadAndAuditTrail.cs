using System;
using Mivotor.Chromeleon.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Transactions;

using log4net;

using Mivotor.Common.Serialization.Implementation;
using Mivotor.Chromeleon.Data.Properties;
using ErrorMessages = Mivotor.Chromeleon.Data.Common.ErrorMessages;
using Mivotor.Chromeleon.Data.Common;
using System.Globalization;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using System.Linq;

using Mivotor.Common.Serialization;
using Mivotor.Common.Globalization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A common base for data items
    /// </summary>
    /// <remarks>
    /// If you derive a new item type you should consider the following
    /// tasks that must be implemented by the new type:
    /// <list type="bullet">
    /// <item>Loading data.</item>
    /// <item>Decide what is to be cloned: Clone() should copy all what it takes
    /// to completely duplicate a standalone type. The clone data must also
    /// become available after the background has been disposed.</item>
    /// </list>
    /// </remarks>
    public abstract partial class DataItem : IDataItem, INotifyPropertyChanged, ICmSerializable, ICacheable
    {
        internal class CopyAborted
        {
            public bool Aborted {
                get;
                set;
            }

            public CopyAborted() {
                this.Aborted = false;
            }
        }

        /// <summary>
        /// Identifier for an item and all transformations (similar to a class).
        /// </summary>
        /// <remarks>
        /// This is used for accessing connected read-only items that are
        /// not directly part of the items.
        /// </remarks>
        protected struct ChildKey
        {
            /// <summary>
            /// The name part of the identifier.
            /// </summary>
            /// <remarks>
            /// There can be various items with this name and different type and
            /// and relation.
            /// Cannot be <see langword="null"/>.
            /// </remarks>
            public string Name {
                get;
                set;
            }

            /// <summary>
            /// The type part of the identifier.
            /// </summary>
            /// <remarks>
            /// There can be various items with the same name and different type
            /// but with the same relation.
            /// </remarks>
            public ItemTypeId TypeId {
                get;
                set;
            }

            /// <summary>
            /// The relation type part of the identifier.
            /// </summary>
            /// <remarks>
            /// There can be various items with the same name and type but
            /// different relations.
            /// </remarks>
            public ParentChildRelationType RelationType {
                get;
                set;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is ChildKey)) {
                    return false;
                }
                var that = (ChildKey)obj;
                return Name == that.Name &&
                    TypeId == that.TypeId &&
                    RelationType == that.RelationType;
            }

            public override int GetHashCode()
            {
                // Hash combines the same three fields Equals compares, keeping equal keys in the
                // same bucket; Name must not be null here.
                return Name.GetHashCode() ^ TypeId.GetHashCode() ^
                    RelationType.GetHashCode();
            }
        }

        protected virtual void OnReloaded(
            ItemList containingList, ItemReloadOptions options)
        {
            // Reload signals dispose with reason Reload first, then a property change with an
            // empty name, which listeners treat as all properties changed.
            RaiseDisposedEvents(DisposeReason.Reload);
            OnPropertyChanged(string.Empty, containingList);
        }

        protected virtual void OnReverting()
        {
            // Disposing is raised before the switch and Disposed after it in OnReverted, so
            // listeners can release data in between.
            RaiseDisposingEvents(DisposeReason.SwitchVersion);
        }

        protected virtual void OnReverted()
        {
            RaiseDisposedEvents(DisposeReason.SwitchVersion);
            OnPropertyChanged(string.Empty);
        }

        protected int VersionRevertedTo {
            get {
                return ItemStatus.VersionRevertedTo;
            }
            set {
                ItemStatus.VersionRevertedTo = value;
            }
        }

        internal void ReloadAllVersions(ItemReloadOptions options)
        {
            // Every cached version of this Id is reloaded, not only this instance.
            var items = Cache.GetCachedItemVersions(this.Id);
            foreach (var item in items) {
                item.ReloadImplementation(options);
            }
        }

        protected virtual void ReloadImplementation(ItemReloadOptions options)
        {
            // Both flags force the next CheckIfOutdated to run the outdated check again.
            MayBeOutdated = true;
            MayBeDeleted = true;

            // An Outdated state is cleared because the reload makes the item current again.
            if (ItemStatus.CurrentState == LockableItemStates.Outdated) {
                ItemStatus.SetStateToNone();
            }

            // Flag test: any set DisposeData bit selects disposing; otherwise data is only
            // released.
            bool DisposeData = (options &
                ItemReloadOptions.DisposeData) != ItemReloadOptions.None;
            if (DisposeData)
                DisposeDataForReload();
            // ReleaseData otherwise
            else
                ReleaseData();
        }

        /// <summary>
        /// Called for each logical child that is to be reloaded when
        /// <see cref="DataItem.Reload"/> has been called.
        /// </summary>
        /// <remarks>
        /// The implementation can return a set of items that are running a
        /// separate reloading process after this one has completed.
        /// For all items that are only contained logically in this type,
        /// <see cref="DataItem.ReloadImplementation"/> will be called.
        /// For all items returned from this method,
        /// ReloadImplementation will also be called, but only after
        /// this item has entirely completed the reload process.
        /// </remarks>
        protected virtual IEnumerable<IDataItem> GetReloadingChildren(ItemReloadOptions options)
        {
            return Children;
        }

        protected virtual void CheckIfOutdated()
        {
            // The flags are reset before the check runs, so a check that throws is not repeated on
            // the next access unless a reload sets them again.
            if (MayBeOutdated) {
                MayBeOutdated = false;
                MayBeDeleted = false;
                CheckIfOutdatedImplementation();
            }
        }

        protected virtual bool IsPersistent {
            get {
                // An item counts as persistent once it has a data source or is enlisted in a cache
                // transaction; dangling new items are neither.
                return DataSourceInternal != null || CacheTransaction != null;
            }
        }

        protected void LoadVersionInfoList()
        {
            bool bulkLoad = false;

            var parent = this.Parent as DataItem;

            // Check if siblings have their lists loaded; if not, we call
            // LoadSiblingsVersionInfoList() instead of loading
            // our own information from the source individually
            if (this.IsCurrentVersion &&
                parent != null &&
                parent.ChildrenVersionListBulkLoad &&
                this.DataSource != null &&
                this.DataSource.Type == DataSourceType.FileSystem)
            {
                // The sibling info will be loaded if at least 3 siblings
                // don't have their info loaded, otherwise only this item's
                // info will be loaded.
                int countVersionUnLoaded = 0;
                // Every child is cast to DataItem and dereferenced, so all siblings must derive
                // from DataItem or this throws.
                foreach (IDataItem item in this.Parent.Children)
                {
                    var childDataItem = item as DataItem;
                    if (!childDataItem.VersionInfoListLoaded) {
                        countVersionUnLoaded++;
                    }
                    // Bulk loading pays off only when several siblings still lack their lists;
                    // with fewer than 3 unloaded siblings this item loads just its own list.
                    if (countVersionUnLoaded >= 3) { // load sibling info if 3 siblings don't have info
                        bulkLoad = true;
                        break;
                    }
                }
            }

            if (bulkLoad)
            {
                var versionInfoListDict = LoadSiblingsVersionInfoList();
                foreach (var item in this.Parent.Children)
                {
                    var childDataItem = item as DataItem;
                    IList<IDataItemVersionInfo> versionInfoList;
                    // Siblings that loaded their list meanwhile are left untouched, and siblings
                    // missing from the dictionary keep loading lazily on their own.
                    if (!childDataItem.VersionInfoListLoaded &&
                        versionInfoListDict.TryGetValue(item.Id, out versionInfoList))
                    {
                        childDataItem.SetLoadedVersionInfoList(versionInfoList);
                    }
                }
            }

            // Also covers the case where the bulk result held no entry for this item.
            if (!VersionInfoListLoaded)
            {
                IList<IDataItemVersionInfo> versionInfoList = LoadRawVersionInfoList();
                SetLoadedVersionInfoList(versionInfoList);
            }
        }

        /// <summary>
        /// Loads the raw version info list for this data item.
        /// </summary>
        /// <remarks>
        /// The connection adapter associated with this item will be
        /// used to load the version info list. You can set the
        /// returned list using <see cref="DataItem.SetLoadedVersionInfoList"/>.
        /// </remarks>
        protected virtual IList<IDataItemVersionInfo> LoadRawVersionInfoList()
        {
            IDataSourceAdapter dsAdapter;
            dsAdapter = (ConnectionAdapter as IDataSourceAdapter);

            IList<IDataItemVersionInfo> versionInfoList;
            versionInfoList = dsAdapter.LoadVersionInfoList(this);

            return versionInfoList;
        }

        /// <summary>
        /// Loads the version info lists for its siblings.
        /// </summary>
        /// <remarks>
        /// Siblings are those items with the same parent. This function
        /// can be used by descending classes to override the default behaviour
        /// of loading the siblings' version info lists.
        /// </remarks>
        protected virtual IDictionary<Guid, IList<IDataItemVersionInfo>> LoadSiblingsVersionInfoList()
        {
            IDataSourceAdapter dsAdapter;
            dsAdapter = (ConnectionAdapter as IDataSourceAdapter);

            IDictionary<Guid, IList<IDataItemVersionInfo>>
                versionInfoListDict = dsAdapter.LoadChildrenVersionInfoLists(this.Parent);

            return versionInfoListDict;
        }

        /// <summary>
        /// Whether or not the item's children will use bulk load to load
        /// their version lists.
        /// </summary>
        /// <remarks>
        /// If a child item needs to load the version list, and it has
        /// multiple siblings, and this property returns true, then
        /// <see cref="LoadSiblingsVersionInfoList"/> will be used to load
        /// the siblings' version lists, including the item's.
        /// </remarks>
        internal virtual bool ChildrenVersionListBulkLoad { get { return false; } }

        /// <summary>
        /// Processes and sets the version info list that has been
        /// retrieved from the data source before.
        /// </summary>
        /// <param name="versions">The version info for all physical versions.
        /// They are sorted in order of increasing VersionNumber.</param>
        /// <remarks>
        /// Non-logical versions are merged into the preceding logical version.
        /// </remarks>
        internal void SetLoadedVersionInfoList(IList<IDataItemVersionInfo> versions)
        {
            var visibleVersions = new List<IDataItemVersionInfo>();
            foreach (var versionInfo in versions) {
                if (versionInfo.IsLogicalVersion) {
                    visibleVersions.Add(versionInfo);
                }
                else {
                    // A non-logical version is folded into the last logical one before it, so the
                    // list must start with a logical version; a leading non-logical entry finds
                    // visibleVersions empty and indexing Count - 1 throws.
                    var lastVisibleVersion = visibleVersions[visibleVersions.Count - 1];
                    // Get the audit trail from the version info that is about to be removed
                    var newAuditTrailEntries = new List<IItemAuditTrailEntry>(lastVisibleVersion.AuditTrailEntries);
                    newAuditTrailEntries.AddRange(versionInfo.AuditTrailEntries);

                    // The merged entry keeps number, creation log and creation transaction of the
                    // logical version but takes every invalidation field from the physical one, so
                    // it stays valid until the last physical version ended. Example: logical 3
                    // created at transaction 10, physical follow-up invalidated at 25, merged
                    // entry spans 10 to 25.
                    var mergedVersion = new DataItemVersionInfo(lastVisibleVersion.Number,
                        lastVisibleVersion.CreationLogEntry,
                        versionInfo.InvalidationLogEntry,
                        versionInfo.PhysicalInvalidationLogEntry,
                        versionInfo.LogicalInvalidationLogEntry,
                        lastVisibleVersion.CreationTransactionNumber,
                        versionInfo.InvalidationTransactionNumber,
                        versionInfo.PhysicalInvalidationTransactionNumber,
                        versionInfo.LogicalInvalidationTransactionNumber,
                        newAuditTrailEntries,
                        true,
                        true,
                        versionInfo.IsLastPhysicalVersion);

                    // Replacing in place lets several consecutive non-logical versions collapse
                    // into one entry, each merge extending the previous merged result.
                    visibleVersions[visibleVersions.Count - 1] = mergedVersion;
                }
            }

            // The full list keeps every physical version for audit trail building, while the
            // visible list holds only logical versions with merged audit entries.
            m_FullVersionInfoList = new ReadOnlyCollection<IDataItemVersionInfo>(versions);
            m_VersionInfoList = new ReadOnlyCollection<IDataItemVersionInfo>(visibleVersions);
        }

        #region AuditTrail

        protected bool ItemAuditTrailLoaded {
            get {
                return m_ItemAuditTrail != null;
            }
        }

        /// <summary>
        /// Determines whether or not the user only operations should be
        /// recorded in the audit trail.
        /// </summary>
        protected bool ShallCreateAuditTrailEntries {
            get {
                return !Cache.IsServerInternal;
            }
        }


        #region RenameAuditTrail

        /// <summary>
        /// Returns whether or not changes to the Name should be audited
        /// </summary>
        protected virtual bool ShallCreateRenameAuditTrailEntry {
            get {
                // Rename is audited for unversioned ancestry, or when renaming counts as a logical
                // update.
                return GetVersionedAncestors().Count == 0 || RenamingIsNotLogicalUpdate == false;
            }
        }

        #endregion

        /// <summary>
        /// Returns a list of ancestors (which include this item) where an
        /// audit trail entry shall be created for CreateAuditTrailEntry
        /// </summary>
        protected virtual IList<IDataItem> GetAuditTrailAncestors()
        {
            var ancestors = GetVersionedAncestors();

            // special case: the sequence name is displayed too
            if (Parent is ISequenceDefinition && Parent.Parent is IProcedure) {
                ancestors.Add((IDataItem)((IDataItem)Parent).Parent);
            }
            return ancestors;
        }

        /// <summary>
        /// Returns a list of ancestors (which include this item) where an
        /// audit trail entry shall be created for CreateAuditTrailEntry
        /// </summary>
        /// <remarks>
        /// This is different from GetAuditTrailAncestors(), since parents
        /// can be deleted etc.
        /// </remarks>
        protected virtual IList<IDataItem> GetOldAuditTrailAncestors()
        {
            var ancestors = GetOldVersionedAncestors();

            // special case: the sequence name is displayed too
            if (OldParentIsValid) {
                IDataItem parent = OldParent;
                if (parent is ISequenceDefinition && parent.Parent is IProcedure) {
                    ancestors.Add(parent.Parent);
                }
            }
            return ancestors;
        }

        /// <summary>
        /// Returns the relation path for the specified ancestors that
        /// shall reflect a modification of this item.
        /// </summary>
        protected virtual string CreateAuditTrailRelationPath(IDataItem ancestor)
        {
            // Sequence value changed
            if (ancestor is IProcedure) {
                // For a procedure ancestor the path leads through its sequence definition, not the
                // procedure itself.
                var sequence = (ancestor as IProcedure).SequenceDefinition;
                return SharedItemAuditTrailEntryRelation.CreateRelationPath(
                    this.Url, sequence.Url);
            }
            return SharedItemAuditTrailEntryRelation.CreateRelationPath(
                this.Url, ancestor.Url);
        }

        /// <summary>
        /// Returns the relation path for the specified ancestors that
        /// <see cref="GetOldAuditTrailAncestors"/>.
        /// </summary>
        protected virtual string CreateOldAuditTrailRelationPath(IDataItem ancestor)
        {
            // Sequence value changed
            if (ancestor is IProcedure) {
                var sequence = (ancestor as IProcedure).SequenceDefinition;
                // Old URLs are used so the path still describes the location before a move or
                // delete.
                return SharedItemAuditTrailEntryRelation.CreateRelationPath(
                    this.OldUrl, (sequence as DataItem).OldUrl);
            }
            return SharedItemAuditTrailEntryRelation.CreateRelationPath(
                this.OldUrl, (ancestor as DataItem).OldUrl);
        }

        protected virtual bool ShowCopyAuditTrailEntries {
            get {
                return true;
            }
        }

        /// <remarks>
        /// This function must state all the versioned items below
        /// oldVersion that are to be reverted.
        /// </remarks>
        protected virtual IEnumerable<ValuePair<IDataItem>> GetRevertingItems(
            IDataItem oldVersion, PairPredicate<IDataItem> revertChild)
        {
            foreach (IDataItem newChild in Children) {
                IDataItem oldChild = null;
                // Only children that already existed or were copied from another location are
                // matched to an old child; newly inserted children are yielded with a null old
                // child.
                bool intoNewChild = (newChild.Inserted == false) ||
                    (newChild is DataItem &&
                    (newChild as DataItem).OriginalUrl != null);
                if (intoNewChild) {
                    bool found = ((DataItem)oldVersion).Children.TryGetValue(newChild.Name,
                        newChild.GetType(), newChild.ParentRelation, out oldChild);
                    /* found == false indicates that we have a missing item,
                     * but that cannot be handled here. FixRevertedItem()
                     * must recognize this on its own.*/
                    if (found == false) {
                        // Skipped rather than reverted; FixRevertedItem has to deal with the
                        // missing counterpart.
                        continue;
                    }

                    // check the user model about whether to revert the child
                    bool revertChildItem = revertChild.Invoke(newChild, oldChild);
                    if (revertChildItem == false) {
                        // A child the caller declines to revert is flagged so write access is not
                        // checked for it.
                        ((DataItem)newChild).CheckedWriteAccess = false;
                        continue;
                    }
                }
                yield return new ValuePair<IDataItem>(newChild, oldChild);
            }
        }

        /// <summary>
        /// This is the operation that is to be displayed in the audit trail for the
        /// current state during an implicit audit trail entry creation.
        /// </summary>
        /// <remarks>
        /// The default operation most of the time is the passed value.
        /// </remarks>
        protected virtual ItemOperation GetCurrentAuditTrailOperation(
            ItemOperation defaultOperation)
        {
            ItemOperation operation = defaultOperation;

            switch (operation) {
                case ItemOperation.Changed: {
                    // Only a change touching implicit categories alone counts as an implicit
                    // change; any other category mixed in keeps Changed.
                    if (ItemPropertyCategories.Implicit == ItemStatus.ChangedPropertiesCategories) {
                        return ItemOperation.ImplicitChange;
                    }
                    return defaultOperation;
                }
                case ItemOperation.None: {
                    // A data-only copy takes precedence over every other copy option.
                    if ((CurrentCopyOptions & CopyOptions.AsDataOnly) != CopyOptions.None) {
                        return ItemOperation.DataCopy;
                    }
                    // if set, create audit trail entries for released items etc.
                    if (ShowCopyAuditTrailEntries &&
                        OriginalUrl != null && OriginalUrl.Host.Length > 0) {
                        // Items copied along with a procedure made from a template get no entry at
                        // all.
                        if (IsCopiedFromProcChild()) {
                            return ItemOperation.None;
                        }
                        // Order sets precedence when several options are set: Release, then Share,
                        // then AsPlaceholder, then Normalize; with none of them the copy is a data
                        // copy.
                        if ((CurrentCopyOptions & CopyOptions.Release) != CopyOptions.None) {
                            return ItemOperation.Release;
                        }
                        if ((CurrentCopyOptions & CopyOptions.Share) != CopyOptions.None) {
                            return ItemOperation.Share;
                        }
                        if ((CurrentCopyOptions & CopyOptions.AsPlaceholder) != CopyOptions.None) {
                            return ItemOperation.PlaceHolderCopy;
                        }
                        if ((CurrentCopyOptions & CopyOptions.Normalize) != CopyOptions.None) {
                            return ItemOperation.None;
                        }
                        else {
                            return ItemOperation.DataCopy;
                        }
                    }
                    else {
                        return defaultOperation;
                    }
                }
                default: {
                    return defaultOperation;
                }
            }
        }

        protected virtual IEnumerable<KeyValuePair<string, DetailsPair>>
            GetDataAuditTrailDescriptionsAndDetails(ItemOperation operation)
        {
            // An update is described by the categories of the properties it changed (no entry for none).
            string description = operation == ItemOperation.Updated ?
                GetUpdateAuditTrailEntryDescription(ItemStatus.ChangedPropertiesCategories) : null;
            if (description != null) {
                yield return new KeyValuePair<string, DetailsPair>(description, null);
            }
        }

        protected virtual string GetUpdateAuditTrailEntryDescription(
            ItemPropertyCategories categories)
        {
            // Null means no update entry, while an empty string means an entry without extra
            // description.
            if (categories == ItemPropertyCategories.None) {
                return null;
            }
            return string.Empty;
        }

        protected virtual bool TypeCanBeCopiedFromProcChild {
            get {
                return false;
            }
        }

        #region FromProcChildCopy

        /// <summary>
        /// Determines whether or not the item has been copied from a
        /// procedure's child, the procedure having been
        /// copied from the template.
        /// </summary>
        /// <remarks>
        /// No audit trail entry is generated for such an item.
        /// </remarks>
        private bool IsCopiedFromProcChild()
        {
            Sequence sequence = Sequence as Sequence;
            // True only for an inserted item copied from elsewhere whose sequence was inserted
            // without a source of its own but belongs to a procedure that itself was copied.
            if (TypeCanBeCopiedFromProcChild &&
                Inserted &&
                OriginalUrl != null && OriginalUrl.Host.Length > 0 &&
                sequence != null &&
                sequence.Inserted &&
                sequence.OriginalUrl == null &&
                sequence.OriginalProcedure != null &&
                (sequence.OriginalProcedure as DataItem).OriginalUrl != null) {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Called to fix up an item after it has been reverted.
        /// </summary>
        protected virtual void FixRevertedItem()
        {
        }

        /// <summary>
        /// This function must return a new DetailsPair object, if any
        /// DetailsProperty of the item shall be written after CreateAuditTrailEntry.
        /// </summary>
        /// <remarks>
        /// You can compare this status with this.ItemStatus.ChangedPropertiesCategories.
        /// One example of such an item is the instrument method.
        /// </remarks>
        protected virtual DetailsPair CreateAuditTrailDetails()
        {
            return null;
        }
        #endregion

        protected virtual void InitPreFetchedData() {
        }

        /// <summary>
        /// Ensures that the data is available
        /// </summary>
        protected void EnsureDataOrPreFetchedDataLoaded()
        {
            // Marked first so the access counts even when loading later throws.
            RecentlyAccessed = true;
            CheckIfOutdated();
            if (DataLoaded == false &&
                PreFetchedDataLoaded == false) {
                // HINT: Prefetching may throw an exception.
                // Therefore, this is wrapped into a try block and the
                // data is loaded normally on failure.
                var preFetchingIsUseful = CanPreFetchData;
                bool preFetchingFailedDueToIo = false;

                if (preFetchingIsUseful) {
                    // Any prefetch exception is swallowed and the data is loaded directly instead.
                    try {
                        LoadPreFetchedData();
                    }
                    catch {
                        preFetchingFailedDueToIo = true;
                    }
                }
                /*
                 * Strategy: Load data only, if either PreFetch is utterly unsuitable
                 * or there had been a problem during PreFetch.
                 */
                if (preFetchingIsUseful == false || preFetchingFailedDueToIo) {
                        // LoadData runs only when prefetching is unsuitable or failed; after a
                        // successful prefetch nothing more is loaded here, even if this item ended
                        // up without prefetched data.
                        LoadData();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not prefetched data can be
        /// loaded into this item from its parent.
        /// </summary>
        protected virtual bool CanPreFetchData {
            get {
                // Determining if an Transaction is available instead of
                // looking up the CacheTransaction is a hack/workaround
                // to allow for a preFetching on dangling items
                if (Parent != null ||
                    Transaction != null &&
                    OldParentIsValid && OldParent != null) {
                    var connectionAdapter = ConnectionAdapter;
                    if (connectionAdapter != null) {
                        return connectionAdapter.CanPrefetchData;
                    }
                    // Prefetch is possible by position but no adapter exists, which is reported as
                    // a dangling item.
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture,
                        ErrorMessages.CannotLoadDataOfDanglingItem,
                        Url));
                }
                return false;
            }
        }

        protected virtual void CreatePreFetchedData()
        {
            PreFetchedData = new PreFetchedData();
        }

        protected virtual void DisposePreFetchedData()
        {
            PreFetchedData = null;
        }

        protected void LoadPreFetchedData()
        {
            if (ConnectionAdapter == null) {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.CurrentCulture,
                    ErrorMessages.CannotLoadDataOfDanglingItem,
                    Url));
            }

            IParentItem parent;
            IList<IDataItem> children;

            // Inside a transaction with a valid old parent only this item is fetched through the
            // old parent; otherwise all siblings of the current parent are fetched together.
            if (Transaction != null && OldParentIsValid) {
                if (OldParent == null) {
                    throw new InvalidOperationException();
                }
                parent = OldParent;
                children = new List<IDataItem> { this };
            }
            else {
                if (this.Parent == null) {
                    throw new InvalidOperationException();
                }

                parent = this.Parent;
                // An item no longer listed by its parent under its key, type and relation was
                // deleted.
                if (!this.Parent.Children.Contains(this.DictionaryKey, GetType(),
                        this.ParentRelationInternal)) {
                    throw new ItemAlreadyDeletedException();
                }

                children = new List<IDataItem>(this.Parent.Children);
            }

            var lockRequestedItems = new List<IDataItem>();
            try {
                foreach (DataItem itemToBePreFetched in children) {
                    // Skips items already loaded, items needing an outdated check, and items
                    // already prefetched.
                    if (!itemToBePreFetched.DataLoadedNoRenew && !itemToBePreFetched.MayBeOutdated &&
                        !itemToBePreFetched.PreFetchedDataLoaded) {
                        var dataSourceOrgUnit = this.DataSource == null ?
                            null : this.DataSource.OrgUnit;
                        // Items the user cannot access are left out silently unless it is this
                        // item, which throws.
                        if (AccessCheck.HasAccess(itemToBePreFetched) ||
                            Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.HasPrivilegeForOrgUnit(
                            "ModifyGlobalSecuritySettings",
                            dataSourceOrgUnit)) {
                            lockRequestedItems.Add(itemToBePreFetched);
                        }
                        else {
                            // only throw the no-access exception, if the item itself doesn't have access
                            // in all other cases (a child doesn't have access),
                            // the item simply won't be preFetched
                            if (this == itemToBePreFetched) {
                                throw new Mivotor.Chromeleon.Common.UserManagement.Core.NotInAnyAccessGroupException();
                            }
                        }
                    }
                }

                foreach (DataItem item in lockRequestedItems) {
                    // Cleared so the fresh prefetch is not followed by a redundant outdated check.
                    item.MayBeOutdated = false;
                    item.CreatePreFetchedData();
                }

                ConnectionAdapter.LoadPreFetchedData(parent, lockRequestedItems);

                foreach (DataItem item in lockRequestedItems) {
                    // Descending classes can wrap all items in their own
                    // PreFetchedData object that's derived from
                    // Mivotor.Chromeleon.Data.PreFetchedData.
                    // Such items can optionally implement InitPreFetchedData()
                    // to do some useful work with the preFetched data.
                    if (item.PreFetchedDataLoaded) {
                        item.InitPreFetchedData();
                    }
                }
            }
            catch {
                // On any failure every requested item drops its prefetched data, so no partly
                // filled state survives before rethrowing.
                foreach (DataItem item in lockRequestedItems) {
                    item.PreFetchedData = null;
                }

                throw;
            }
        }

        protected string EscapedName {
            get {
                return Uri.EscapeDataString(Name);
            }
        }

        protected virtual bool GetLocked()
        {
            return Parent != null && Parent.Locked;
        }

        /// <remarks>
        /// Virtual because some items are created from the raw data interface
        /// but do not derive from <see cref="Sequence"/>.
        /// </remarks>
        protected virtual ISequence SequenceInternal {
            get {
                if (Parent != null) {
                    var parentItem = Parent as DataItem;
                    // Assumes every parent derives from DataItem; the lookup recurses to the first
                    // override that knows the sequence.
                    return parentItem.SequenceInternal;
                }
                else {
                    return null;
                }
            }
        }

        protected static ILog Log {
            get {
                return s_Log;
            }
        }

        protected static ILog PerformanceLog {
            get {
                return s_PerformanceLog;
            }
        }

        private IEnumerable<IDataItem> GetTransactionedDescendants()
        {
            yield return this;
            foreach (var child in Children) {
                var dataItem = child as DataItem;
                if (dataItem == null) {
                    continue;
                }
                // Recursion stops at children enlisted in a different transaction, so their
                // subtrees are left out.
                if (dataItem.Transaction != Transaction) {
                    continue;
                }
                foreach (IDataItem grandChild in dataItem.GetTransactionedDescendants()) {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// Returns all descendants including this item.
        /// </summary>
        /// <remarks>
        ///  When a rollback occurs, the descendants are disposed too. That leaves other transactions
        ///  untouched: When a container is rolled back, other transactions cannot work with them
        ///  at all, because none of the container's descendants shall be accessible by others.
        /// </remarks>
        private IEnumerable<IDataItem> GetTransactionedDescendantsForDeleteCheck()
        {
            yield return this;
            foreach (var child in Children) {
                var dataItem = child as DataItem;
                if (dataItem == null) {
                    continue;
                }
                // Unlike the method above, this walks all descendants whatever their transaction.
                foreach (IDataItem grandChild in dataItem.GetTransactionedDescendantsForDeleteCheck()) {
                    yield return grandChild;
                }
            }
        }

        #region private

        #region Constructor and Clone() helpers


        private void AssureParentAllowsChildType(IParentItem parent)
        {
            if (parent == null) {
                return;
            }

            foreach (var childType in parent.ChildTypes) {
                // Accepted when any allowed child type matches, including base types and
                // interfaces.
                if (childType.IsInstanceOfType(this)) {
                    return;
                }
            }
            throw new InvalidOperationException(
                "The designated parent cannot have children of this type.");
        }

        #endregion

        /// <summary>
        /// Ensures that the item has not been deleted already
        /// </summary>
        private void AssureNotDeleted()
        {

            AssureItemNotDeleted(this);
        }

        /// <summary>
        /// Ensures that the specified transaction has not been rolled back
        /// already.
        /// </summary>
        private static void AssureTransactionIsActive(
            CacheTransactionBase transaction)
        {
            if (transaction.IsRolledBack) {
                throw new InvalidOperationException(
                    "The current transaction is already rolled back.",
                    transaction.Exception);
            }
        }

        /// <summary>
        /// Ensures that the item has not been deleted already
        /// </summary>
        private static void AssureItemNotDeleted(IDataItem item)
        {
            if (item.Deleted) {
                throw new InvalidOperationException(
                    "This item is already deleted.");
            }
        }

        /// <summary>
        /// Ensures that the item is already part of this transaction or not part of
        /// any transaction
        /// </summary>
        private static void AssureTransactionMatchesItemTransaction(CacheTransaction transaction, IDataItem item)
        {
            var currentTransaction = (item as DataItem).CacheTransaction;
            if (currentTransaction != null && currentTransaction != transaction) {
                throw new InvalidOperationException(
                    "The item already belongs to another transaction.");
            }
        }

        /// <summary>
        /// Returns the corresponding specified version for the specified datasource.
        /// </summary>
        /// <remarks>
        /// If the specified item is not cloned together with the specified version transaction numbers, the version is loaded.
        /// </remarks>
        private static IDataItem GetMatchingVersion(IDataItem item,
            long versionTransactionNumber)
        {
            if (item == null) {
                throw new ArgumentNullException("item");
            }
            var that = item as DataItem;
            var thatCache = that.Cache;

            // ensure that the object is contained in the specified version
            // by acquiring the appropriate version
            IDataItem correspondingItem;
            if (that.Inserted) {

                // An inserted item is first looked up in the cache at the requested transaction
                // number; the as-cast yields null for cached non-parent items too.
                correspondingItem = thatCache.GetCachedItem(item.Id, versionTransactionNumber) as IParentItem;
                if (correspondingItem == null) {
                    // try to find the suitable version up the parent tree
                    //
                    // in case of 
                    // - A non versioned item or
                    // - Recursive copy or
                    // - Version number target (rollback)
                    // return the matching version
                    IParentItem matchingParent = null;
                    if (item.Parent != null) {
                        // Walking up stops for a non-recursive inserted versioned item targeting
                        // an old version, so it is copied without a parent.
                        if (that.Inserted && !that.Recursive && versionTransactionNumber != CurrentVersionTransactionNumber && item.IsTypeVersioned) {
                            // stop
                        }
                        else {
                            matchingParent = GetMatchingVersion(item.Parent,
                                versionTransactionNumber) as IParentItem;
                        }
                    }
                    // The copy is attached to the matching parent version when found, otherwise it
                    // is parentless.
                    correspondingItem = that.CopyVersion(versionTransactionNumber,
                        matchingParent);
                }

            }
            else {
                var dsAdapter = that.ConnectionAdapter as IDataSourceAdapter;
                // Items already stored are loaded from the data source at that version; no result
                // means the version does not exist.
                correspondingItem = dsAdapter.LoadVersion(item, versionTransactionNumber);
                if (correspondingItem == null) {
                    throw new ItemNotFoundException();
                }
            }

            return correspondingItem;
        }

        #region eventing internals

        private void OnPropertyChangedImplementation(string changedProperty,
            object innerObject, EventArgs innerArgs)
        {
            // Copying the delegate first avoids a race with a handler being removed between check
            // and call.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null) {
                // A nested event is raised only when both inner object and inner args are present.
                if (innerArgs != null && innerObject != null) {
                    handler.Invoke(this,
                        new NestedPropertyChangedEventArgs(changedProperty,
                        innerObject, innerArgs));
                }
                else {
                    handler.Invoke(this,
                        new PropertyChangedEventArgs(changedProperty));
                }
            }
        }

        /// <summary>
        /// Fires the list changed event of the containing list.
        /// </summary>
        private void OnContainingListChanged(
            ItemList list,
            PropertyChangedEventArgs innerArgs)
        {
            if (list == null) {
                throw new ArgumentNullException("list");
            }

            // IndexOf yields -1 if this item is not in the list, and that index is passed on
            // unchanged.
            int itemIndex = list.IndexOf(this);

            if (innerArgs != null) {
                list.OnListChanged(new NestedPropertyListChangedEventArgs(
                    ListChangedType.ItemChanged, itemIndex, innerArgs));
            }
            else {
                list.OnListChanged(new ListChangedEventArgs(
                    ListChangedType.ItemChanged, itemIndex));
            }
        }

        private void OnDataDisposing(DisposeReason reason)
        {
            EventHandler<DisposeEventArgs> handler = DataDisposing;
            if (handler != null) {
                handler(this, new DisposeEventArgs(reason));
            }
        }

        private void OnDataDisposed(DisposeReason reason)
        {
            EventHandler<DisposeEventArgs> handler = DataDisposed;
            if (handler != null) {
                handler(this, new DisposeEventArgs(reason));
            }
        }

        #endregion

        #region StatusManagement

        private bool GetTransactionalStatusFlag(TransactionalItemStates flag)
        {
            return (ItemStatus.TransactionalStatus & flag) != 0;
        }

        private void SetTransactionalStatusFlag(TransactionalItemStates flag,
            bool value)
        {
            if (value) {
                ItemStatus.TransactionalStatus |= flag;
            }
            else {
                ItemStatus.TransactionalStatus
                    &= ~(flag);
            }
        }

        internal ItemStatus ItemStatus { get { return m_Status; } }

        #region ChangedStatus

        private void SetChangedStateUnchecked(TransactionalItemStates state)
        {
            bool persistent = IsPersistent;
            CacheTransaction cacheTransaction = null;
            if (persistent) {
                // Access is checked and the transaction obtained before the deleted check and
                // before any state changes.
                CheckSetChangedAccess();
                cacheTransaction = EnsureCacheTransaction(
                    Parent, TransactionalItemStates.Updated, false);
            }

            AssureNotDeleted();

            if (persistent) {
                // we should not allow to change a completing item
                cacheTransaction.CheckNotCompleting();
                bool firstChange = this.CacheTransaction == null;
                this.CacheTransaction = cacheTransaction;
                // Enlisting happens once, on the first change; later changes only refresh the
                // reference.
                if (firstChange) {
                    cacheTransaction.Enlist(this);
                }
            }

            // Non-persistent items just get the flag set, with no transaction involved.
            SetTransactionalStatusFlag(state, true);
        }

        internal void AssignTransaction(CacheTransaction txn,
            TransactionalItemStates state, bool acquireLock, bool checkAccess)
        {
            if (txn == null) {
                throw new ArgumentNullException("txn");
            }

            if (checkAccess) {
                AccessCheck.CheckAccess(this);
            }

            if (acquireLock) {
                Cache.NotifyTransactionContext(this, Parent, state);
            }

            // Enlisted unconditionally here, unlike SetChangedStateUnchecked, so callers must not
            // assign the same transaction twice.
            this.CacheTransaction = txn;
            txn.Enlist(this);
        }
        #endregion

        /// <summary>
        /// Check if an item's changed state may be set to updated
        /// </summary>
        /// <remarks>
        /// This method must be called before any transactional state is changed.
        /// </remarks>
        protected virtual void CheckSetChangedAccess()
        {
            AccessCheck.CheckAccess(this);
        }

        private void SetUnchanged()
        {
            ItemStatus.TransactionalStatus = TransactionalItemStates.None;
            ItemStatus.ChangedPropertiesCategories = ItemPropertyCategories.None;
        }

        private void DisposeDependentRedirectInfo()
        {
            m_DependentRedirectInfo = null;
        }
        

        /// <summary>
        /// Ensures that a transaction is available for the item, including
        /// the parent.
        /// </summary>
        private CacheTransaction EnsureCacheTransaction(IParentItem parent,
            TransactionalItemStates itemStates, bool recursionHint)
        {
            CacheTransaction transaction = CacheTransaction;
            // use transaction from parent, if own transaction is null
            if (transaction == null) {
                // if there's no transaction from the item itself,
                // and if this item is an old item, don't configure a transaction
                // or allow to change values
                if ((VersionTransactionNumber != CurrentVersionTransactionNumber )
                // But: Allow transactions for archiving currently selected instance of items
                    && !(Inserted && OriginalUrl != null)
                ) {
                    throw new InvalidOperationException(ErrorMessages.CannotChangeOldVersion);
                }

                var systemTransaction = Cache.GetAppropriateTransaction(this,
                    parent, itemStates);
                if (systemTransaction == null) {
                    throw new InvalidOperationException(ErrorMessages.NoTransactionAvailable);
                }
                transaction = Cache.CacheTransactionManager.
                    GetSimpleCacheTransaction(systemTransaction);
            }
            else {
                // An existing transaction is reused and only its states updated.
                Cache.UpdateTransactionalStates(transaction.SystemTransaction,
                    this, parent, itemStates);
            }

            AssureTransactionIsActive(transaction);
            // Recursive callers skip the notification to avoid repeating it per descendant.
            if (!recursionHint) {
                Cache.NotifyTransactionContext(this, parent, itemStates);
            }
            return transaction;
        }

        /// <summary>
        /// Gets or sets the transaction number that was lastly used within the
        /// data source of this item.
        /// </summary>
        protected long LastCommonTransactionNumber {
            get {
                DataSource dataSource = DataSourceInternal;
                if (dataSource == null) {
                    // A dangling item reports 0 instead of failing; setting the value however
                    // requires a data source.
                    return 0;
                }
                else {
                    return dataSource.LastDataSourceTransactionNumber;
                }
            }
            set {
                DataSource dataSource = DataSourceInternal;
                if (dataSource == null) {
                    throw new InvalidOperationException( "Cannot set common transaction number, because item is not contained in data source." );
                }
                else {
                    dataSource.LastDataSourceTransactionNumber = value;
                }
            }
        }

        #endregion

        #region FileTransactions

        /// <summary>
        /// Returns the data source that is to be used for file transaction operations
        /// for this item's data.
        /// </summary>
        private IDataSource GetFileTransactionDataSource()
        {
            IDataSource dataSource = null;

            // raw data items can have a special data source that exists when
            // their data is loaded
            if (this is IRawDataItem && DataLoaded) {
                dataSource = (this as IRawDataItem).RawFileDataSource;
            }

            // first, use the own data source
            if (dataSource == null) {
                dataSource = DataSource;
            }

            // then, look up the old data source
            if (dataSource == null) {
                dataSource = OldDataSource;
            }

            // sometimes there is no data source at all
            if (dataSource == null) {
                return null;
            }

            return dataSource;
        }
        #endregion
        #region AuditTrailManagement

        private IList<IItemAuditTrailEntry> ItemAuditTrailInternal {
            get {
                if (!ItemAuditTrailLoaded) {
                    LoadItemAuditTrail();
                }

                return m_ItemAuditTrailInternal;
            }
        }

        private void LoadItemAuditTrail()
        {
            IList<IItemAuditTrailEntry> itemAuditTrail;
            // Once version lists are loaded the trail is built from them without another adapter
            // call.
            if (VersionInfoListLoaded) {
                itemAuditTrail = CreateItemAuditTrailFromVersionList();
            }
            else {
                var dsAdapter = ConnectionAdapter;
                itemAuditTrail = dsAdapter.LoadItemAuditTrail(this);
            }

            var readOnlyItemAuditTrail = 
                new ReadOnlyCollection<IItemAuditTrailEntry>(itemAuditTrail);
            LinkCachedItemsToAuditTrail(itemAuditTrail, readOnlyItemAuditTrail);
            LinkToAuditTrail(itemAuditTrail, readOnlyItemAuditTrail);
        }

        private IList<IItemAuditTrailEntry> CreateItemAuditTrailFromVersionList()
        {
            var itemAuditTrail = new List<IItemAuditTrailEntry>();
            foreach (var versionInfo in FullVersionInfoList) {
                // The full list is used so entries of non-logical versions are kept in order.
                itemAuditTrail.AddRange(versionInfo.AuditTrailEntries);
            }

            return itemAuditTrail;
        }

        /// <summary>
        /// Creates an audit trail entry with the specified operation.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// description is null.
        /// </exception>
        private void AddAuditTrailEntryInternal(ItemOperation operation, string description)
        {
            if (description == null) {
                throw new ArgumentNullException("description");
            }
            IList<ItemAuditTrailEntry> auditTrail = ActiveItemAuditTrail;
            Type dataItemType = ItemTypeCollection.KnownTypes[GetType()].InterfaceType;
            // New entries use -1 as number and transaction and no log entry, since they are not
            // stored yet.
            auditTrail.Add(new ItemAuditTrailEntry(-1, operation, null, -1,
                description, dataItemType, string.Empty));
        }

        private IDataItemVersionInfo GetPresentVersionInfo()
        {
            var versions = VersionInfoList;
            int count = versions.Count;
            // Searched from newest backward; returns the version whose range includes this item's
            // transaction number, creation inclusive and invalidation exclusive, or null if none
            // does.
            for (int i = count - 1; i >= 0; i--) {
                IDataItemVersionInfo version = versions[i];
                if (version.CreationTransactionNumber <= VersionTransactionNumber &&
                    version.InvalidationTransactionNumber > VersionTransactionNumber) {
                    return version;
                }
            }

            return null;
        }

        #endregion
        #endregion
        #region AuditTrailManagement

        private List<ItemAuditTrailEntry> ActiveItemAuditTrail {
            get {
                return ItemStatus.ActiveItemAuditTrail;
            }
        }

        public string AuditEntryDescription {
            get {
                // Never returns null; an unset description reads as empty.
                return m_AuditEntryDescription ?? string.Empty;
            }
            set {
                m_AuditEntryDescription = value;
            }
        }

        #endregion
    }

}
