using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base class for all items which perform a 1:1 cache loading/caching 
    /// of child objects. Children are loaded at first access, and 
    /// are kept in the cache.
    /// </summary>
    [CmDataContract]
    public abstract class ParentItem<TData> : DataItem<TData>, IParentItemInternal where TData : ItemData
    {
        #region Private variables

        /// <summary>
        /// The collection is held through a soft reference so it can be dropped under memory
        /// pressure; while Strength is Hard it cannot. A null Target means "not loaded", and
        /// Children reloads on next access.
        /// </summary>
        private readonly SoftReference<ChildCollection> m_ChildrenReference = new SoftReference<ChildCollection>(null);

        #endregion

        #region Constructor

        protected ParentItem(string name) : base(name)
        {
            try
            {
                // Every constructor starts with a hard-held, empty collection so that
                // RegisterChildEvents can reach ChildrenInternal.EventForwarders. If any step
                // fails, the cache transaction is rolled back before the exception is rethrown, so
                // no half-built item stays cached.
                m_ChildrenReference.Strength = ReferenceStrength.Hard;
                m_ChildrenReference.Target = new ChildCollection(this);
                ChildrenMayBeLoaded = true;
                RegisterChildEvents();
            }
            catch (Exception exception)
            {
                if (CacheTransaction != null)
                {
                    CacheTransaction.RollbackCache(exception);
                }
                throw;
            }
        }

        protected ParentItem(IDataItem item, string name) : base(item, name)
        {
            try
            {
                m_ChildrenReference.Strength = ReferenceStrength.Hard;
                m_ChildrenReference.Target = new ChildCollection(this);
                ChildrenMayBeLoaded = true;
                RegisterChildEvents();
            }
            catch (Exception exception)
            {
                if (CacheTransaction != null)
                {
                    CacheTransaction.RollbackCache(exception);
                }
                throw;
            }
        }

        internal ParentItem(IDataItem item, Guid id, string name, IDataItemVersionInfo versionInfo) : base(item, id, name, versionInfo)
        {
            try
            {
                m_ChildrenReference.Strength = ReferenceStrength.Hard;
                m_ChildrenReference.Target = new ChildCollection(this);
                ChildrenMayBeLoaded = true;
                RegisterChildEvents();
            }
            catch (Exception exception)
            {
                if (CacheTransaction != null)
                {
                    CacheTransaction.RollbackCache(exception);
                }
                throw;
            }
        }

        internal ParentItem(IDataItem item, long versionTransactionNumber) : base(item, versionTransactionNumber)
        {
            try
            {
                m_ChildrenReference.Strength = ReferenceStrength.Hard;
                m_ChildrenReference.Target = new ChildCollection(this);
                ChildrenMayBeLoaded = true;
                RegisterChildEvents();
            }
            catch (Exception exception)
            {
                if (CacheTransaction != null)
                {
                    CacheTransaction.RollbackCache(exception);
                }
                throw;
            }
        }

        /// <summary>
        /// This cache-loading constructor leaves the child collection null. ChildrenInternal is
        /// therefore null until CreateChildCollection or LoadChildren runs, and the first Children
        /// access triggers LoadChildren.
        /// </summary>
        internal ParentItem(ItemCache cache, Guid id, Guid copiedId,
            long versionTransactionNumber, string name, IParentItem parent,
            int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
            // We don't register for events here, because that is done when
            // the item is loaded into the cache.
        }

        #endregion

        #region public properties

        /// <summary>
        /// Access to children.
        /// </summary>
        [ForwardNestedChangedEvents(false)]
        public override IChildCollection Children
        {
            get
            {
                // The collection is pinned as hard before it is read, so the read below and the
                // load that may follow cannot see it collected in between.
                KeepChildrenAlive();
                RecentlyAccessed = true;

                // Variable used twice
                ChildCollection children = m_ChildrenReference.Target;
                // The freshness check runs only when the collection is flagged MayBeOutdated; a
                // deleted item keeps whatever it holds. Example: with LastTransactionNumber 40 and
                // a common number of 45, a children number of 50 drops the collection, and one of
                // 42 only advances LastReloadTransactionNumber to 45.
                if (children != null && children.MayBeOutdated && !Deleted)
                {
                    // Retrieve transaction numbers
                    var lastCommonTransactionNumber = LastCommonTransactionNumber;
                    // This may be null. It is dereferenced only when DataSource is set, which
                    // assumes a top-level item in a data source always has an IDataSourceAdapter.
                    var dataSourceAdapter = ConnectionAdapter as IDataSourceAdapter;
                    // Check the global transaction number only if this item is
                    // a top-level item in a data source since otherwise our local transaction
                    // number will at least be equal and it is sufficient to just check it.
                    if (lastCommonTransactionNumber <= children.LastTransactionNumber && DataSource != null)
                    {
                        // The adapter reports -1 when it has no number. In that case the cached
                        // number is kept, and the -1 also sends control into the change branch
                        // below.
                        lastCommonTransactionNumber = dataSourceAdapter.GetLastCommonTransactionNumber();
                        if (lastCommonTransactionNumber != -1L)
                            LastCommonTransactionNumber = lastCommonTransactionNumber;
                    }

                    // Now check if the item changed, i.e. if the common transaction number
                    // exceeds the (local) transaction number of the parent
                    if (lastCommonTransactionNumber > children.LastTransactionNumber || lastCommonTransactionNumber == -1L)
                    {
                        if (dataSourceAdapter != null)
                        {
                            // If possible, just check if there are new children (that weren't loaded recently)
                            long lastChildrenTransactionNumber = dataSourceAdapter.GetLastChildrenTransactionNumber(this);
                            // The collection is dropped only when children changed after it was
                            // built. Otherwise the reload number is advanced, so later accesses do
                            // not repeat the query.
                            if (lastChildrenTransactionNumber > children.LastTransactionNumber)
                            {
                                // Dispose this item. It will be reloaded when this is accessed next
                                // time again.
                                DisposeChildCollection();
                            }
                            else if (lastCommonTransactionNumber != -1L)
                            {
                                // It is important to update an item's LastReloadTransactionNumber
                                // even if it does not really change! Otherwise all items are
                                // reloaded at each access.
                                children.LastReloadTransactionNumber = lastCommonTransactionNumber;
                            }
                            // Else: This item is already up to date!
                        }
                        else if (ConnectionAdapter != null)
                        {
                            // We lost track of changes in our children -> dispose
                            // this item.
                            DisposeChildCollection();
                        }
                    }
                    else if (DataSource != null)
                    {
                        // Additionally store this timestamp in the cache
                        Cache.SetItemsNotOutdated(DataSource, lastCommonTransactionNumber);
                    }

                    // The flag is cleared before Target is read again. If DisposeChildCollection
                    // ran, children is now null and the block below reloads.
                    children.MayBeOutdated = false;
                    children = m_ChildrenReference.Target;
                }

                // If the children are (still) unloaded -> load them
                if (children == null)
                {
                    // LoadChildren ends in CreateChildCollection, which assigns Target. The getter
                    // therefore returns the field rather than the local variable.
                    LoadChildren();
                }

                return m_ChildrenReference.Target;
            }
        }

        /// <summary>
        /// Gets an enumerator which retrieves all data item types which may be children of the current item.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Type> ChildTypes
        {
            get
            {
                // A Set is used so that a child type allowed by several relations, or by relations
                // for several base types, is listed once.
                Set<Type> result = new Set<Type>();
                foreach (ParentChildRelation relation in TypeRelations)
                {
                    // IsInstanceOfType matches relations declared for base types and interfaces of
                    // this item as well as for its exact type.
                    if (relation.ParentType.IsInstanceOfType(this))
                    {
                        result.Add(relation.ChildType);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns true, if children of this item are currently loaded.
        /// </summary>
        public bool ChildrenLoaded
        {
            get
            {
                // Variable used twice
                ChildCollection children = m_ChildrenReference.Target;
                // An outdated collection does not count as loaded. Only a current one is pinned
                // hard again and marks the item as recently accessed.
                if (children != null && !children.MayBeOutdated)
                {
                    KeepChildrenAlive();
                    RecentlyAccessed = true;
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region public methods

        public IDataItem ResurrectChildItem(IDataItem oldChildVersion)
        {
            // The default predicate accepts every pair, so all descendants are resurrected along
            // with the child.
            return ResurrectChildItem(oldChildVersion, (oldChild, newChild) => true);
        }

        public IDataItem ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild)
        {
            if (oldChildVersion == null)
                throw new ArgumentNullException(nameof(oldChildVersion));
            if (revertChild == null)
                throw new ArgumentNullException(nameof(revertChild));

            // This is set before any work, so a failure part-way still leaves the item marked as
            // having changed children.
            ChildrenChanged = true;
            // We have to resurrect the item that was deleted before, but
            // we cannot use that item itself, since it was changed pretty much and may not
            // represent its old state at all. Thus we create a new instance which will correctly
            // represent the desired state and then update it using the deleted versioned item.
            ItemCache itemCache = Cache;
            // The cast is unchecked; the old version must derive from DataItem, or
            // RelativeIdInternal throws a NullReferenceException.
            DataItem itemBase = oldChildVersion as DataItem;
            // The item is requested at this item's current version number with a null parent. It
            // is only attached later, by ResurrectItem.
            IDataItem resurrectedItem = itemCache.GetItem(
                oldChildVersion.Id, oldChildVersion.CopiedId, CurrentVersionTransactionNumber,
                oldChildVersion.Name,
                null, oldChildVersion.GetType(),
                itemBase.RelativeIdInternal, oldChildVersion.ParentRelation);
            var itemBaseResurrected = resurrectedItem as DataItem;
            // Parent, name and relation are reset explicitly, because GetItem can return an
            // already cached instance carrying other values.
            itemBaseResurrected.ParentInternal = null;
            itemBaseResurrected.NameInternal = oldChildVersion.Name;
            itemBaseResurrected.ParentRelationInternal = oldChildVersion.ParentRelation;

            // Resurrect the item.
            // Observe that the ID of the resurrected item will be new. This must be taken
            // care of by the caller, for example by remapping the IDs afterwards.
            itemBaseResurrected.ResurrectItem(oldChildVersion, revertChild, this);

            return resurrectedItem;
        }

        /// <summary>
        /// Fires after the children of this item are going to be disposed.
        /// </summary>
        /// <remarks>This event is given the existing children before the event is fired</remarks>
        public event EventHandler<DisposeEventArgs> ChildrenDisposing;

        /// <summary>
        /// Fires after the children of this item have been disposed.
        /// </summary>
        public event EventHandler<DisposeEventArgs> ChildrenDisposed;

        #endregion

        #region IParentItemInternal Members

        ChildCollection IParentItemInternal.ChildrenInternal
        {
            // Returns the collection without loading or pinning it; null means not loaded.
            get { return ChildrenInternal; }
        }

        bool IParentItemInternal.ChildrenMayBeLoaded
        {
            get { return ChildrenMayBeLoaded; }
            set { ChildrenMayBeLoaded = value; }
        }

        IEnumerable<IDataItem> IParentItemInternal.GetLoadedChildren()
        {
            // Returns the live collection when current. Otherwise it returns only children the
            // cache already holds, and never loads from the store.
            if (ChildrenLoaded)
            {
                return Children;
            }
            if (ChildrenMayBeLoaded)
            {
                // Check if any children have been loaded in the meantime
                var items = new System.Collections.Generic.List<IDataItem>(Cache.FindChildren(this));
                // If the cache holds no children, later calls skip the cache lookup.
                // CreateChildCollection sets the flag back to true.
                if (items.Count == 0)
                {
                    ChildrenMayBeLoaded = false;
                }
                return items;
            }
            return new System.Collections.Generic.List<IDataItem>();
        }

        IEnumerable<IDataItem> IParentItemInternal.GetLoadedChildrenRecursively()
        {
            return GetLoadedChildrenRecursively();
        }

        IEnumerable<IDataItem> IParentItemInternal.GetFoldersAndLoadedChildrenRecursively()
        {
            return GetFoldersAndLoadedChildrenRecursively();
        }

        IEnumerable<ValuePair<IDataItem>> IParentItemInternal.GetRevertingChildrenRecursively(IDataItem oldVersion,
            PairPredicate<IDataItem> revertChild)
        {
            // Each pair is (old child, new child), as produced by GetRevertingChildren. Here the
            // names newChild and oldChild are swapped: newChild holds the old version and oldChild
            // holds the current item.
            var result = new System.Collections.Generic.List<ValuePair<IDataItem>>();
            foreach (ValuePair<IDataItem> childPair in GetRevertingChildren(oldVersion, revertChild))
            {
                // Recurse into children of the same version
                result.Add(childPair);
                var newChild = childPair.First as DataItem;
                var oldChild = childPair.Second as DataItem;

                // Both sides exist but their versions differ, so the recursion descends through
                // the current child against the child's old version.
                if (newChild != null && oldChild != null && newChild.VersionNumber != oldChild.VersionNumber)
                {
                    var newParentChild = oldChild as IParentItemInternal;
                    if (newParentChild != null)
                    {
                        result.AddRange(newParentChild.GetRevertingChildrenRecursively(newChild, revertChild));
                    }
                }
                else if (newChild == null)
                {
                    // The child exists only in the old version. Its current cached descendants are
                    // not part of the revert; they are listed as (null, descendant) pairs.
                    var newParentChild = oldChild as IParentItemInternal;
                    if (newParentChild != null)
                    {
                        foreach (IDataItem loadedGrandChild in newParentChild.GetLoadedChildrenRecursively())
                        {
                            result.Add(new ValuePair<IDataItem>(null, loadedGrandChild));
                        }
                    }
                }
                else if (oldChild == null)
                {
                    // The child exists only in the current item. Every descendant, loaded from the
                    // store if needed, is paired with null and will be resurrected.
                    var newParentChild = newChild as IParentItemInternal;
                    if (newParentChild != null)
                    {
                        foreach (IDataItem grandChild in newParentChild.GetChildrenRecursively())
                        {
                            result.Add(new ValuePair<IDataItem>(grandChild, null));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike GetLoadedChildren, this uses Children, so it loads every level from the store. It
        /// is lazy and depth-first, parent before descendants.
        /// </summary>
        IEnumerable<IDataItem> IParentItemInternal.GetChildrenRecursively()
        {
            // Enumerate all children (no matter if in cache or not)
            foreach (IDataItem child in Children)
            {
                yield return child;
                var newParentChild = child as IParentItemInternal;
                if (newParentChild != null)
                {
                    foreach (IDataItem grandChild in newParentChild.GetChildrenRecursively())
                    {
                        yield return grandChild;
                    }
                }
            }
        }

        void IParentItemInternal.ReloadChildren()
        {
            // Disposing is raised only when children are loaded, but Disposed is always raised, so
            // listeners may receive Disposed without a matching Disposing.
            if (ChildrenLoaded)
            {
                OnChildrenDisposing(DisposeReason.Recached);
                ((IParentItemInternal)this).ReloadChildrenImplementation(false);
            }
            OnChildrenDisposed(DisposeReason.Recached);
        }

        void IParentItemInternal.ReloadChildrenImplementation(bool forceDispose)
        {
            ReloadChildrenImplementation(forceDispose);
        }

        bool IParentItemInternal.ChildrenMayBeOutdated
        {
            get { return ChildrenMayBeOutdated; }
            set { ChildrenMayBeOutdated = value; }
        }

        long IParentItemInternal.ChildrenLastTransactionNumber
        {
            get { return ChildrenLastTransactionNumber; }
            set { ChildrenLastTransactionNumber = value; }
        }

        long IParentItemInternal.ChildrenLastReloadTransactionNumber
        {
            get { return ChildrenLastReloadTransactionNumber; }
            set { ChildrenLastReloadTransactionNumber = value; }
        }

        bool IParentItemInternal.ChildrenLoadedNoRenew
        {
            get { return ChildrenLoadedNoRenew; }
        }

        void IParentItemInternal.DisposeChildCollection()
        {
            DisposeChildCollection();
        }

        void IParentItemInternal.ReleaseChildren()
        {
            ReleaseChildren();
        }

        ReferenceStrength IParentItemInternal.ChildReferenceStrength
        {
            // Hard means pinned in memory; Soft means it may be collected.
            get { return m_ChildrenReference.Strength; }
        }

        IChildCollection IParentItemInternal.ForceLoadChildren()
        {
            return Children;
        }

        void IParentItemInternal.CreateChildCollection(IEnumerable<DataItemInfo> childInfos)
        {
            CreateChildCollection(childInfos);
        }

        IEnumerable<DataItem> IParentItemInternal.ChildrenOrderedForCopy
        {
            get
            {

                // Children listed in FirstCopiedChildLists are copied first, so items that refer
                // to them find them already present. The Guid set keeps them from being copied a
                // second time in the remainder pass.
                Set<Guid> seenChildren = new Set<Guid>();
                // Follow first-class relationships.
                foreach (ItemList relatedItemList in FirstCopiedChildLists)
                {
                    foreach (DataItem child in relatedItemList)
                    {
                        seenChildren.Add(child.Id);
                        yield return child;
                    }
                }

                // Now go over the remainder.
                foreach (DataItem child in Children)
                {
                    if (!seenChildren.Contains(child.Id))
                    {
                        yield return child;
                    }
                }
            }
        }

        #endregion

        #region internal members

        internal override void RollbackStatus()
        {
            // Flush children if the old status cannot be restored otherwise!
            if (ChildrenChanged && ChildrenLoadedNoRenew)
            {
                // Mark the children as "unordered" only if the childlist had been modified
                foreach (DataItem child in Children)
                {
                    child.OldIndex = -1;
                }
            }

            // If children were changed and this item was inserted, we do not have
            // to dispose the child list, because they keep their original transaction numbers.
            // If the item was moved outside of an insert operation, the children were renamed and thus
            // disposed while moving.
            if (ChildrenChanged && !Inserted)
            {
                DisposeChildCollection();
            }

            // The child-specific state is cleaned up before the base rollback, which may rely on
            // the flags checked above.
            base.RollbackStatus();
        }

        internal override void RevertInternal(IDataItem oldVersion, PairPredicate<IDataItem> revertChild, bool resurrection)
        {
            if (oldVersion == null)
                throw new ArgumentNullException(nameof(oldVersion));
            if (revertChild == null)
                throw new ArgumentNullException(nameof(revertChild));

            // Only revert this version
            // Exchange the child collections between this and the old version
            // This way we can keep track of which children are new/deleted/etc.

            var originalChildren = ChildrenInternal;
            try
            {
                ChildrenInternal = new ChildCollection(this);
                base.RevertInternal(oldVersion, revertChild, resurrection);
            }
            finally
            {
                ChildrenInternal = originalChildren;
            }

            if (resurrection)
            {
                // When resurrecting, every child is restored regardless of the caller's predicate.
                revertChild = (oldChild, newChild) => true;
            }
            // Recurse through children
            RevertChildren(oldVersion, revertChild);
        }

        internal override void ResurrectItem(IDataItem oldVersion, PairPredicate<IDataItem> revertChild, IParentItem parent)
        {
            try
            {
                // Any existing collection is thrown away and replaced by an empty one, so the
                // resurrected item starts without stale children. If anything fails, the
                // collection is disposed again and will reload on the next access.
                DisposeChildCollection();
                ChildrenInternal = new ChildCollection(this);
                base.ResurrectItem(oldVersion, revertChild, parent);

                // Ensure that the current item is listened to
                // (this is usually done within LoadInit, but in this case
                // we skip this)
                RegisterChildEvents();
            }
            catch
            {
                DisposeChildCollection();
                throw;
            }
        }

        internal override IEnumerable<DataItem> EnumerateChildrenForHash()
        {
            // The children are copied into a new list and sorted, so hashes do not depend on load
            // order.
            var childList = new System.Collections.Generic.List<DataItem>(Children.Cast<DataItem>());
            childList.Sort(ChildrenForHashComparison);
            return childList;
        }

        /// <summary>
        /// Items are sorted by type id, then parent relation, then list position for ordered items,
        /// and then CopiedId. Two items of the same type and relation, one ordered and one not, are
        /// compared by the type of item1 only. KnownTypes must contain both types.
        /// </summary>
        protected static int ChildrenForHashComparison(DataItem item1, DataItem item2)
        {
            int result;
            if (item1.GetType() != item2.GetType())
            {
                // Sort by known type if the types differ
                ItemTypeId item1TypeId = ItemTypeCollection.KnownTypes[item1.GetType()].ItemTypeId;
                ItemTypeId item2TypeId = ItemTypeCollection.KnownTypes[item2.GetType()].ItemTypeId;
                result = item1TypeId.CompareTo(item2TypeId);
            }
            else if (item1.ParentRelation != item2.ParentRelation)
            {
                result = item1.ParentRelation.CompareTo(item2.ParentRelation);
            }
            else if (item1 is IOrderedItem)
            {
                // Instrument items meant, sort by position in list
                var list = item1.ContainingList;
                // IndexOf is called on item1's containing list for both items, which assumes item2
                // sits in the same list.
                result = list.IndexOf(item1).CompareTo(list.IndexOf(item2));
            }
            else
            {
                // All other items to be sorted by copied ID
                result = item1.CopiedId.CompareTo(item2.CopiedId);
            }
            return result;
        }

        /// <summary>
        /// Children are refreshed or dropped before the item's own data is reloaded.
        /// </summary>
        protected override void ReloadImplementation(ItemReloadOptions options)
        {
            // Reload children, if required
            bool forceChildDispose = ((options & ItemReloadOptions.ForceChildDispose) != 0);
            ((IParentItemInternal)this).ReloadChildrenImplementation(forceChildDispose);

            // This DataItem's reload code
            base.ReloadImplementation(options);
        }

        protected override IEnumerable<IDataItem> GetReloadingChildren(ItemReloadOptions options)
        {
            var result = new System.Collections.Generic.List<IDataItem>();
            // Only already loaded descendants are returned, and only those that report they can
            // reload. Nothing is loaded from the store.
            if ((options & ItemReloadOptions.RecurseIntoChildren) != 0)
            {
                var children = GetLoadedChildrenRecursively();
                foreach (var child in children)
                {
                    var childBase = child as DataItem;
                    if (childBase.CanReload(false))
                    {
                        result.Add(child);
                    }
                }
            }
            return result;
        }

        protected override IEnumerable<ValuePair<IDataItem>> GetRevertingItems(IDataItem oldVersion,
            PairPredicate<IDataItem> revertChild)
        {
            // The item's own pairs come first, followed by every descendant pair.
            foreach (ValuePair<IDataItem> item in GetRevertingItemsBase(oldVersion, revertChild))
            {
                yield return item;
            }

            IParentItemInternal parentItem = this;
            foreach (ValuePair<IDataItem> childPair in parentItem.GetRevertingChildrenRecursively(oldVersion, revertChild))
            {
                yield return childPair;
            }
        }

        protected override void RaiseDisposingEvents(DisposeReason reason)
        {
            // Disposing is guarded by ChildrenLoaded, while Disposed below is always raised.
            // Disposed follows the base events, Disposing precedes them.
            if (ChildrenLoaded)
            {
                OnChildrenDisposing(reason);
            }
            base.RaiseDisposingEvents(reason);
        }

        protected override void RaiseDisposedEvents(DisposeReason reason)
        {
            base.RaiseDisposedEvents(reason);
            OnChildrenDisposed(reason);
        }

        protected override void UpdateFromImplementation(IDataItem item)
        {
            base.UpdateFromImplementation(item);
            IParentItemInternal parentItem = this;
            // Only cached children are adjusted after an update; children that are not loaded pick
            // up the values when they load.
            foreach (IDataItem child in parentItem.GetLoadedChildren())
            {
                var childBase = child as DataItem;
                childBase.AdjustCustomValues();
                childBase.AdjustTypeSystemProperties();
            }
        }

        internal bool ChildrenMayBeOutdated
        {
            get
            {
                ChildCollection children = m_ChildrenReference.Target;
                return (children != null && children.MayBeOutdated);
            }
            set
            {
                ChildCollection children = m_ChildrenReference.Target;
                if (children == null)
                {
                    // These accessors require a loaded collection and throw
                    // InvalidOperationException when it is null. Check ChildrenLoadedNoRenew
                    // first.
                    throw new InvalidOperationException();
                }
                children.MayBeOutdated = value;
            }
        }

        internal long ChildrenLastTransactionNumber
        {
            get
            {
                ChildCollection children = m_ChildrenReference.Target;
                if (children == null)
                {
                    throw new InvalidOperationException();
                }
                return children.LastTransactionNumber;
            }
            set
            {
                ChildCollection children = m_ChildrenReference.Target;
                if (children == null)
                {
                    throw new InvalidOperationException();
                }
                children.LastTransactionNumber = value;
            }
        }

        internal long ChildrenLastReloadTransactionNumber
        {
            get
            {
                ChildCollection children = m_ChildrenReference.Target;
                if (children == null)
                {
                    throw new InvalidOperationException();
                }
                return children.LastReloadTransactionNumber;
            }
            set
            {
                ChildCollection children = m_ChildrenReference.Target;
                if (children == null)
                {
                    throw new InvalidOperationException();
                }
                children.LastReloadTransactionNumber = value;
            }
        }

        internal bool ChildrenLoadedNoRenew
        {
            // True even for an outdated collection, and unlike ChildrenLoaded this neither pins
            // the collection nor marks the item as accessed.
            get { return (m_ChildrenReference.Target != null); }
        }

        internal ChildCollection ChildrenInternal
        {
            get { return m_ChildrenReference.Target; }
            set
            {
                // This assignment keeps the current reference strength. When resurrecting, that
                // may be Soft, so the new collection can be collected.
                m_ChildrenReference.Target = value;
            }
        }

        #endregion

        #region Protected Helper Methods

        /// <summary>
        /// A change in one of the child lists is passed on as a change of the list property; the
        /// children themselves are stored separately, so the parent does not change.
        /// </summary>
        private void OnChildListChanged(string changedProperty, object innerObject, EventArgs innerArgs)
        {
            OnPropertyChanged(changedProperty, innerObject, innerArgs);
        }

        protected virtual void ReloadChildrenImplementation(bool forceDispose)
        {
            if (forceDispose)
            {
                DisposeChildCollection();
            }
            else
            {
                ChildCollection children = m_ChildrenReference.Target;
                if (children != null)
                {
                    children.MayBeOutdated = true;
                }
                ReleaseChildren();
            }
        }

        protected virtual void LoadChildren()
        {
            // The cache is cleaned up before loading, presumably to make room for the new entries.
            Cache.CleanUp();
            IConnectionAdapter adapter = ConnectionAdapter;
            IEnumerable<DataItemInfo> childInfos;
            // Without an adapter, an item in a transaction cannot know its children and throws. A
            // loose item simply gets an empty collection.
            if (adapter == null)
            {
                // Allow children loading, if all parents are connected to namespace the root item is connected to.
                if (Transaction != null)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture,
                            ErrorMessages.CannotLoadChildrenOfDanglingItem,
                            this, ItemStatus.TransactionalStatus));
                }
                else
                {
                    // We may be a temporary object, having no children
                    childInfos = new System.Collections.Generic.List<DataItemInfo>();
                }
            }
            else
            {
                childInfos = adapter.LoadChildren(this);
            }
            CreateChildCollection(childInfos);
        }

        internal virtual void CreateChildCollection(IEnumerable<DataItemInfo> childInfos)
        {
            var childCollection = new ChildCollection(this);

            // Access is checked before any cached item is touched.
            AccessCheck.CheckAccess(this);

            // Retrieve cached global transaction number.
            // If the actual transaction number is greater than this,
            // the global transaction number is updated.
            long lastCommonTransactionNumber = LastCommonTransactionNumber;

            // Copy the items, if transaction numbers indicate items have been changed.
            // The actual replacement of these shall occur inside the write lock, as these
            // will not be actually replaced in case the cache value is more current. The loaded
            // items will be deleted then.
            // We first determine whether we have multiple instances of the same item
            // (recognized by name, type, and parent/child relationship) and eliminate all but one of them.
            var childKeys = new System.Collections.Generic.Dictionary<ChildKey, int>();
            var cleanInfos = new System.Collections.Generic.List<DataItemInfo>();
            foreach (DataItemInfo childInfo in childInfos)
            {
                string nameKey;
                Type instanceType = ItemTypeCollection.KnownTypes[childInfo.TypeId].InterfaceType;
                if (typeof (IOrderedItem).IsAssignableFrom(instanceType))
                {
                    nameKey = childInfo.RelativeId.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    nameKey = childInfo.Name.ToUpperInvariant();
                }
                ChildKey childKey = new ChildKey()
                {
                    Name = nameKey,
                    TypeId = childInfo.TypeId,
                    RelationType = childInfo.RelationType,
                };
                int childIndex;
                if (childKeys.TryGetValue(childKey, out childIndex))
                {
                    // Check versions
                    DataItemInfo otherInfo = cleanInfos[childIndex];
                    if (otherInfo.VersionCreateTransactionNumber > childInfo.VersionCreateTransactionNumber)
                    {
                        // Replace that one by the incoming one.
                        cleanInfos[childIndex] = childInfo;
                    }
                    // Else: Just drop the incoming one.
                }
                else
                {
                    // First instance. Store its index.
                    childKeys[childKey] = cleanInfos.Count;
                    cleanInfos.Add(childInfo);
                }
            }
            // Set to checked collection
            childInfos = cleanInfos;

            // Now process all children.
            foreach (DataItemInfo childInfo in childInfos)
            {
                var childType = ItemTypeCollection.KnownTypes[childInfo.TypeId].InterfaceType;
                // GetItem may return an instance already cached, with its own state. The checks
                // that follow reconcile that instance with the stored info.
                IDataItem childItem = Cache.GetItem(childInfo.Id, childInfo.CopiedId,
                                                    VersionTransactionNumber,
                                                    childInfo.Name,
                                                    this, childType,
                                                    childInfo.RelativeId, childInfo.RelationType);
                var itemBase = childItem as DataItem;

                // Check the item versioning status
                var oldParent = itemBase.ParentInternal as DataItem;

                // The transaction number of the cache entry may be -1 (if it has been just loaded).
                if (itemBase.LastTransactionNumber == -1)
                {
                    itemBase.LastTransactionNumber = childInfo.LastTransactionNumber;
                }
                // Same for LastReloadTransactionNumber, which may be zero now
                if (itemBase.LastReloadTransactionNumber == 0)
                {
                    itemBase.LastReloadTransactionNumber = childInfo.LastTransactionNumber;
                }

                // Also refresh global transaction number, if required
                // (cache entry may be more current than the global transaction number!)
                // The datasource itself can be checked against LastCommonTransactionNumber, as
                // this was updated at least upon load.
                if (lastCommonTransactionNumber != 0 && lastCommonTransactionNumber < childInfo.LastTransactionNumber)
                {
                    lastCommonTransactionNumber = childInfo.LastTransactionNumber;
                    LastCommonTransactionNumber = lastCommonTransactionNumber;
                }

                // Once again, cache info may be outdated! We also have to make sure and reload
                // the item in this case.
                if (itemBase.MayBeOutdated)
                {
                    var raw = itemBase as MSRawItem;
                    // Stale cached data is dropped when the store holds a newer version. A
                    // current, unfinished raw item is always dropped too, because its data may
                    // still be growing.
                    if (itemBase.LastTransactionNumber < childInfo.LastTransactionNumber ||
                        (raw != null && !raw.Deleted && raw.IsCurrentVersion &&
                         !raw.Metadata.IsFinished))
                    {
                        itemBase.DisposeDataForReload();
                        itemBase.LastTransactionNumber = childInfo.LastTransactionNumber;
                        itemBase.LastReloadTransactionNumber = childInfo.LastTransactionNumber;
                    }
                    itemBase.MayBeOutdated = false;
                    itemBase.MayBeDeleted = false;
                }

                // After all is cool now:
                // If the item has been moved after the last load of the data source, still our
                // child items contained in the cache may think they are the same.
                // So first check against being moved...
                if (!itemBase.Moved || itemBase.Recursive)
                {
                    // ...and renamed items
                    if (!itemBase.Renamed)
                    {
                        // Items whose previous parent holds unsaved child changes are left alone
                        // and are not added, so a commit retry can still apply those changes.
                        if (oldParent == null || !oldParent.ChildrenChanged)
                        {
                            // Only update items under unmodified branches to allow commit retries needed for shapshot isolation
                            itemBase.NameInternal = childInfo.Name;
                            itemBase.ParentRelationInternal = childInfo.RelationType;
                            if (oldParent != this)
                            {
                                IParentItemInternal oldItemParent = oldParent as IParentItemInternal;
                                if (oldItemParent != null)
                                {
                                    // reloadCollections are required for prior-to-GC-cutoff items as those may still have lazily loaded haven't-been-replaced children 
                                    oldItemParent.ReloadChildren();
                                }
                                itemBase.ParentInternal = this;
                            }
                            childCollection.AddInternal(childItem);
                        }
                    }
                }
                // Otherwise, the item was probably moved to the new instance of this
                // parent item, but will also be returned in the childInfos because it came with
                // its old state. We ignore it, since it will be included from the new parent.
            }

            // The collection numbers come from the possibly raised common number, not from the
            // child infos.
            childCollection.LastTransactionNumber = LastCommonTransactionNumber;
            childCollection.LastReloadTransactionNumber = LastCommonTransactionNumber;

            try
            {
                // The collection is published hard-held. If event registration fails, it is
                // unpublished and the next access reloads.
                m_ChildrenReference.Strength = ReferenceStrength.Hard;
                m_ChildrenReference.Target = childCollection;
                ChildrenMayBeLoaded = true;
                RegisterChildEvents();
            }
            catch
            {
                m_ChildrenReference.Target = null;
                throw;
            }
        }

        /// <summary>
        /// Called when the children of this item shall be disposed.
        /// </summary>
        protected virtual void DisposeChildCollection()
        {
            // Setting Target to null is the only way to drop the children. Events and forwarders
            // are not cleaned up here.
            m_ChildrenReference.Target = null;
        }

        protected void KeepChildrenAlive()
        {
            // Pins the collection so garbage collection cannot discard it.
            m_ChildrenReference.Strength = ReferenceStrength.Hard;
        }

        protected virtual void ReleaseChildren()
        {
            // The collection becomes collectable; Children reloads it if it was collected.
            m_ChildrenReference.Strength = ReferenceStrength.Soft;
        }

        protected virtual IEnumerable<IDataItem> GetFoldersAndLoadedChildrenRecursively()
        {
            // Descendants are yielded before their parent, so children are processed ahead of the
            // folders that hold them.
            foreach (IDataItem child in ((IParentItemInternal)this).GetLoadedChildren())
            {
                var childParent = child as IParentItemInternal;
                if (childParent != null)
                {
                    foreach (IDataItem grandChild in childParent.GetFoldersAndLoadedChildrenRecursively())
                    {
                        yield return grandChild;
                    }
                }
                yield return child;
            }
        }

        protected virtual void RevertChildren(IDataItem oldVersion, PairPredicate<IDataItem> revertChild)
        {
            if (oldVersion == null)
                throw new ArgumentNullException(nameof(oldVersion));
            if (revertChild == null)
                throw new ArgumentNullException(nameof(revertChild));

            // GetRevertingChildren returns a list, so the four passes below see the same pairs.
            // Any failure drops the child collection, so a half-applied revert is reloaded from
            // the store.
            var changePairs = GetRevertingChildren(oldVersion, revertChild);
            try
            {
                // Before we do any real changes, assign temporary names by the ID to
                // get rid of name clashes within the folders.
                // Ordered items are not affected and do not need this change.
                foreach (ValuePair<IDataItem> childPair in changePairs)
                {
                    IDataItem oldChild = childPair.First;
                    IDataItem newChild = childPair.Second;
                    if (oldChild != null &&
                        newChild != null &&
                        oldChild.VersionNumber != newChild.VersionNumber &&
                        NeedsTemporaryNameForRevert(newChild))
                    {
                        newChild.Name = oldChild.Id.ToString("D");
                    }
                }

                bool changed = false;
                // Deletes and revert first.
                foreach (ValuePair<IDataItem> childPair in changePairs)
                {
                    IDataItem oldChild = childPair.First;
                    IDataItem newChild = childPair.Second;
                    if (oldChild != null && newChild != null)
                    {
                        ((newChild as DataItem)).RevertInternal(oldChild, revertChild, false);
                    }
                    else if (oldChild == null)
                    {
                        // Children missing from the old version are deleted and marked
                        // VersionReverted; children present only in the old version are
                        // resurrected.
                        newChild.Delete();
                        (newChild as DataItem).VersionReverted = true;
                        changed = true;
                    }
                    else
                    {
                        ResurrectChildItem(oldChild, revertChild);
                        changed = true;
                    }
                }

                // Then, set the current names.
                foreach (ValuePair<IDataItem> childPair in changePairs)
                {
                    IDataItem oldChild = childPair.First;
                    IDataItem newChild = childPair.Second;
                    if (oldChild != null && newChild != null &&
                        oldChild.VersionNumber != newChild.VersionNumber && newChild.Name.ToUpperInvariant() != oldChild.Name.ToUpperInvariant())
                    {
                        newChild.Name = oldChild.Name;
                        changed = true;
                    }
                }

                {
                    // The cast assumes oldVersion is an IParentItem; RevertChildren calls
                    // oldItem.Children without a check.
                    IParentItem oldItem = oldVersion as IParentItem;
                    foreach (IDataItem oldChild in oldItem.Children)
                    {
                        if (oldChild is IOrderedItem)
                        {
                            // Ordered items will not be handled above. We handle sorting
                            // order here
                            int oldIndex = oldChild.ContainingList.IndexOf(oldChild);

                            var oldChildBase = oldChild as DataItem;
                            IDataItem newChild;
                            // Ordered children are matched by RelativeId, type and relation, and
                            // moved back to their old index. Items missing in the current
                            // collection are skipped.
                            if (Children.TryGetValue(oldChildBase.RelativeIdInternal.ToString(CultureInfo.InvariantCulture),
                                          oldChild.GetType(),
                                          oldChild.ParentRelation,
                                          out newChild))
                            {
                                int newIndex = newChild.ContainingList.IndexOf(newChild);
                                if (newIndex != oldIndex)
                                {
                                    (newChild as IOrderedItem).MoveTo(oldIndex, newChild.Parent, false);
                                    changed = true;
                                }
                            }
                        }
                    }

                    if (changed)
                    {
                        ChildrenChanged = true;
                    }
                }
            }
            catch
            {
                DisposeChildCollection();
                throw;
            }
        }

        internal virtual void CopyChildren(IParentItem item, Predicate<IDataItem> shallCopy,
            CopyProgressCallback progressCallback,
            CopyAborted copyAborted)
        {
            // Copying into this item must not leave it flagged as changed, so the flag is saved
            // and restored. An exception skips the restore.
            bool oldChildrenChangedFlag = ChildrenChanged;
            foreach (DataItem child in ((IParentItemInternal)item).ChildrenOrderedForCopy)
            {
                // After an abort, only children that cannot abort the copy operation are still copied
                if (!copyAborted.Aborted || !child.CanAbortCopyOperation)
                {
                    CopyOneChild(child, shallCopy, progressCallback, copyAborted);
                }
            }
            ChildrenChanged = oldChildrenChangedFlag;
        }

        internal void CopyOneChild(DataItem child, Predicate<IDataItem> shallCopy, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            // Children that can abort the copy operation are only copied if requested
            if (!child.CanAbortCopyOperation || shallCopy(child))
            {
                var name = child.CreateCopyName(this);
                var copy = child.CopyNoVersions(this, name, shallCopy, progressCallback, copyAborted);

                if (copy != null)
                {
                    // Recursive marks the copy as placed by a recursive operation, so
                    // CreateChildCollection keeps it even though it counts as moved.
                    copy.Recursive = true;
                }
            }
        }

        protected virtual IEnumerable<ItemList> FirstCopiedChildLists
        {
            get
            {
                // No children are to be copied first by default.
                yield break;
            }
        }

        protected void RegisterChildEvents()
        {
            // Find ItemList properties in this instance. For some items (i.e. IInstrumentMethod),
            // we need to forward events of particular sub-item list circumventing the ItemList
            // (and thus ChildItemsCollection) objects.
            Type interfaceType = ItemList.GetGenericInterfaceType();

            foreach (PropertyInfo propInfo in GetType().GetProperties())
            {
                if (propInfo.CanRead && propInfo.GetIndexParameters().Length == 0)
                {
                    bool forwardNestedEvents = true;

                    if (propInfo.PropertyType.GetInterface(interfaceType.Name) == null)
                    {
                        forwardNestedEvents = false;
                    }
                    else
                    {
                        object[] customAttributes = propInfo.GetCustomAttributes(true);
                        foreach (object attribute in customAttributes)
                        {
                            var forwardEventsAttribute = attribute as ForwardNestedChangedEventsAttribute;
                            if (forwardEventsAttribute != null)
                            {
                                forwardNestedEvents = forwardEventsAttribute.ForwardEvents;
                            }
                        }
                    }

                    if (forwardNestedEvents)
                    {
                        // Reading each property may itself load data; values that are not an
                        // IItemList are skipped.
                        object valueObject = propInfo.GetValue(this, null);
                        var itemList = valueObject as IItemList;
                        if (itemList != null)
                        {
                            if (!this.ChildrenInternal.EventForwarders.Contains(propInfo.Name))
                            {
                                this.ChildrenInternal.EventForwarders.Add(
                                    new NestedListChangedEventForwarder(propInfo.Name,
                                        OnChildListChanged,
                                        itemList, ForwardChildItemChangedEvents, ForwardChildItemChangedEvents)
                                    );
                            }
                        }
                    }
                }
            }
        }

        protected void UnregisterChildEvents()
        {
            // Forwarders are disposed only when the collection is current; an outdated collection
            // keeps its forwarders.
            if (ChildrenLoaded)
            {
                foreach (NestedEventForwarder forwarder in this.ChildrenInternal.EventForwarders)
                {
                    forwarder.Dispose();
                }
                this.ChildrenInternal.EventForwarders.Clear();
            }
        }

        protected virtual bool ForwardChildItemChangedEvents
        {
            get { return true; }
        }

        protected void OnChildrenDisposing(DisposeReason reason)
        {
            // The handler is copied to a local so a concurrent unsubscribe cannot null it between
            // the check and the call.
            EventHandler<DisposeEventArgs> handler = ChildrenDisposing;
            if (handler != null)
            {
                handler(this, new DisposeEventArgs(reason));
            }
        }

        protected void OnChildrenDisposed(DisposeReason reason)
        {
            EventHandler<DisposeEventArgs> handler = ChildrenDisposed;
            if (handler != null)
            {
                handler(this, new DisposeEventArgs(reason));
            }
        }

        private IEnumerable<ValuePair<IDataItem>> GetRevertingItemsBase(IDataItem oldVersion,
            PairPredicate<IDataItem> revertChild)
        {
            // Lets the iterator in GetRevertingItems reach the base implementation, which cannot
            // be called from inside the iterator directly.
            return base.GetRevertingItems(oldVersion, revertChild);
        }

        private IEnumerable<IDataItem> GetLoadedChildrenRecursively()
        {
            var result = new System.Collections.Generic.List<IDataItem>();

            var itemsToEvaluate = new System.Collections.Generic.List<IParentItem>() { this };

            // Breadth-first, one level per pass, with a single batched cache lookup per level.
            // Parents with no cached children get ChildrenMayBeLoaded cleared, so later scans skip
            // them.
            while (itemsToEvaluate.Count > 0)
            {
                var itemsToTraverse = itemsToEvaluate;
                var childItemsToCheckInCache = new System.Collections.Generic.List<IParentItem>();
                var algorithmOutput = new System.Collections.Generic.List<IDataItem>();
                foreach (var item in itemsToTraverse)
                {
                    if (item.ChildrenLoaded)
                    {
                        algorithmOutput.AddRange(item.Children);
                        continue;
                    }

                    var itemAsInternal = item as IParentItemInternal;
                    if (itemAsInternal.ChildrenMayBeLoaded)
                    {
                        childItemsToCheckInCache.Add(item);
                    }
                }

                if (childItemsToCheckInCache.Count > 0)
                {
                    var itemChildrenInCache = Cache.FindChildren(childItemsToCheckInCache);

                    foreach (var childToCheckInCache in childItemsToCheckInCache)
                    {
                        IList<IDataItem> foundChildren;
                        if (!itemChildrenInCache.TryGetValue(childToCheckInCache, out foundChildren) ||
                            foundChildren.Count == 0)
                        {
                            var itemAsInternal = childToCheckInCache as IParentItemInternal;
                            itemAsInternal.ChildrenMayBeLoaded = false;
                        }
                        else
                        {
                            algorithmOutput.AddRange(foundChildren);
                        }
                    }
                }

                result.AddRange(algorithmOutput);

                itemsToEvaluate = algorithmOutput.Select(child => child as IParentItem).Where(item => item != null).ToList();
            }

            return result;
        }

        /// <summary>
        /// Retrieves all children that shall be reverted.
        /// </summary>
        private IEnumerable<ValuePair<IDataItem>> GetRevertingChildren(IDataItem oldVersion,
            PairPredicate<IDataItem> revertChild)
        {
            // Pairs are (old child, current child), matched by Id: current-only children get
            // (null, child) and old-only children get (old, null). Duplicate Ids among the current
            // children throw from Add.
            var childMap = new System.Collections.Generic.Dictionary<Guid, ValuePair<IDataItem>>();
            foreach (IDataItem child in this.Children)
            {
                childMap.Add(child.Id, new ValuePair<IDataItem>(null, child));
            }

            if (oldVersion is IParentItem)
            {
                foreach (IDataItem oldChild in ((IParentItem)oldVersion).Children)
                {
                    if (childMap.ContainsKey(oldChild.Id))
                    {
                        childMap[oldChild.Id] = new ValuePair<IDataItem>(oldChild, childMap[oldChild.Id].Second);
                    }
                    else
                    {
                        // Not in current item
                        childMap.Add(oldChild.Id, new ValuePair<IDataItem>(oldChild, null));
                    }
                }
            }
            var resultList = new System.Collections.Generic.List<ValuePair<IDataItem>>();
            foreach (ValuePair<IDataItem> childPair in childMap.Values)
            {
                // The predicate decides which pairs take part and sees null on the missing side.
                bool doRevert = revertChild(childPair.First, childPair.Second);
                if (doRevert)
                {
                    resultList.Add(childPair);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Helper method to determine whether the item would require a temporary name for a revert operation
        /// </summary>
        private static bool NeedsTemporaryNameForRevert(IDataItem item)
        {
            // Ordered items and chromatograms keep their names during a revert; only other
            // versioned items are renamed temporarily.
            return !(item is IOrderedItem) && item.IsTypeVersioned && !(item is IChromatogram);
        }

        private bool ChildrenMayBeLoaded { get; set; }

        private IEnumerable<IDataItem> GetChildrenFromAllVersions()
        {
            // The current children are joined by children that exist only in older versions. The
            // cast assumes an IDataSourceAdapter.
            var result = new System.Collections.Generic.List<IDataItem>(Children);
            // Get list of all-old items
            System.Collections.Generic.IEnumerable<DataItemInfo> oldInfos = (ConnectionAdapter as IDataSourceAdapter).LoadAllChildrenVersions(this);
            var latestChildVersionInfos = new System.Collections.Generic.Dictionary<Guid, DataItemInfo>();
            foreach (DataItemInfo info in oldInfos)
            {
                if (latestChildVersionInfos.ContainsKey(info.Id))
                {
                    // For each Id, the info with the latest VersionInvalidateTransactionNumber is
                    // kept.
                    if (latestChildVersionInfos[info.Id].VersionInvalidateTransactionNumber < info.VersionInvalidateTransactionNumber)
                    {
                        latestChildVersionInfos[info.Id] = info;
                    }
                }
                else
                {
                    latestChildVersionInfos.Add(info.Id, info);
                }
            }
            var remainingChildInfos = new System.Collections.Generic.Dictionary<Guid, DataItemInfo>();
            remainingChildInfos.AddMany(latestChildVersionInfos.Values.Select(info => new System.Collections.Generic.KeyValuePair<Guid, DataItemInfo>(info.Id, info)));

            foreach (IDataItem child in result)
            {
                remainingChildInfos.Remove(child.Id);
            }

            // Old versions of this item are loaded starting with the newest remaining creation
            // number. Each loaded version takes every remaining child it contains. The loop stops
            // when no child is found, but a null load still removes that entry so the loop moves
            // on.
            while (remainingChildInfos.Count > 0)
            {
                int lastCount = remainingChildInfos.Count;
                DataItemInfo lastItemChild = null;
                long childCreateTransactionNumber = Int64.MinValue;
                foreach (DataItemInfo remainingInfo in remainingChildInfos.Values)
                {
                    if (remainingInfo.VersionCreateTransactionNumber > childCreateTransactionNumber)
                    {
                        lastItemChild = remainingInfo;
                        childCreateTransactionNumber = remainingInfo.VersionCreateTransactionNumber;
                    }
                }
                var adapter = ConnectionAdapter as IDataSourceAdapter;
                var nextChild = adapter.LoadVersion(this, childCreateTransactionNumber) as IParentItem;
                if (nextChild == null)
                {
                    remainingChildInfos.Remove(lastItemChild.Id);
                    continue;
                }

                foreach (IDataItem grandChild in nextChild.Children)
                {
                    if (remainingChildInfos.Remove(grandChild.Id))
                    {
                        result.Add(grandChild);
                    }
                }

                if (remainingChildInfos.Count == lastCount)
                {
                    // Failed to progress - so escape
                    break;
                }
            }

            return result;
        }
        #endregion

        #region ParentItem IDataHash Members

        //! This method is highly depending on the ordering of the children!
        //! This is maintained only by the way we reload this.
        internal override IDictionary<CopiedItemPath, IList<string>> GetRawFileIds(CopiedItemPath basePath)
        {
            // The result relies on the order of GetChildrenFromAllVersions: id lists for the same
            // path are appended in child order.
            var itemPath = new CopiedItemPath(basePath, CopiedId, ParentRelation);
            var result = new Dictionary<CopiedItemPath, IList<string>>();

            foreach (IDataItem dataItem in GetChildrenFromAllVersions())
            {
                var item2 = dataItem as DataItem;
                IDictionary<CopiedItemPath, IList<string>> dataItemHash = item2.GetRawFileIds(itemPath);
                foreach (KeyValuePair<CopiedItemPath, IList<string>> childHashPair in dataItemHash)
                {
                    IList<string> childHash;
                    if (result.TryGetValue(childHashPair.Key, out childHash))
                    {
                        // This appends to the child's own list instance, which was stored by
                        // reference on first insert.
                        childHash.AddMany(childHashPair.Value);
                    }
                    else
                    {
                        result.Add(childHashPair.Key, childHashPair.Value);
                    }
                }
            }
            return result;
        }

        internal override HashSet<CopiedItemPath> GetRawDataItemKeys(CopiedItemPath basePath)
        {
            var itemPath = new CopiedItemPath(basePath, CopiedId, ParentRelation);
            var result = new HashSet<CopiedItemPath>();

            foreach (IDataItem dataItem in GetChildrenFromAllVersions())
            {
                var item2 = dataItem as DataItem;
                result.AddMany(item2.GetRawDataItemKeys(itemPath));
            }
            return result;
        }
        #endregion
    }
}
