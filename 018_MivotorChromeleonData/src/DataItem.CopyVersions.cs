using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Abstract base class to provide a common implementation of <see cref="IDataItem"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// DataItems can represent actual physical locations in the data source (persistent data), or purely can be new items (i.e., created but not yet saved).
    /// Persistent or not persistent saved items can be part of an update or delete transaction.
    /// </para>
    /// </remarks>
    public abstract partial class DataItem : IDataItem, ICacheable
    {
        /// <summary>
        /// The abort check comes after the callback. Items that report they cannot be aborted are
        /// copied even after an abort. The raw file scope covers the whole copy.
        /// </summary>
        internal DataItem CopyNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (copyChild == null)
            {
                throw new ArgumentNullException("copyChild");
            }

            if (progressCallback == null)
            {
                throw new ArgumentNullException("progressCallback");
            }

            if (copyAborted == null)
            {
                throw new ArgumentNullException("copyAborted");
            }
            bool progressCallbackReturn = progressCallback(this) == false;
            copyAborted.Aborted = copyAborted.Aborted || progressCallbackReturn;
            using (new RawFileOperationScope())
            {
                DataItem result = null;
                if (!copyAborted.Aborted || !CanAbortCopyOperation)
                {
                    result = CopyItemNoVersions(parent, name, copyChild, progressCallback, copyAborted);
                }
                return result;
            }
        }
        
        internal virtual bool CanAbortCopyOperation => true;

        /// <summary>
        /// This is true for an unsaved copy that stands for a past version, meaning one not yet
        /// saved whose version number is not the current one.
        /// </summary>
        internal bool IsCopiedOldVersion => Inserted && !Deleted && (VersionTransactionNumber != CurrentVersionTransactionNumber && DataSource == null);

        protected abstract void LoadData();
        
        private DataItem CopyVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, bool recursion, IDictionary<CopiedItemPath, IList<string>> rawFilesToAttach, CopiedItemPath basePath, IList<DataItemInfo> versionsToSkip, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (copyChild == null)
            {
                throw new ArgumentNullException("copyChild");
            }

            // A top-level copy must start from the current version. Recursive child copies may
            // start from an older version.
            if (!IsCurrentVersion && !recursion)
            {
                throw new InvalidOperationException(ErrorMessages.CopyVersionsFromCurrentVersionOnly);
            }

            if (progressCallback == null)
            {
                throw new ArgumentNullException("progressCallback");
            }

            // A false return from the callback requests an abort. The flag is sticky and is shared
            // by every recursive call, so one abort stops all later items that can be aborted.
            bool progressCallbackReturn = progressCallback(this) == false;
            copyAborted.Aborted = copyAborted.Aborted || progressCallbackReturn;
            if (copyAborted.Aborted && CanAbortCopyOperation)
            {
                return null;
            }
            IDataSourceAdapter connection = ConnectionAdapter as IDataSourceAdapter;
            IList<IDataItemVersionInfo> versionInfos;

            // An item that was inserted but never saved has no stored history. A single current
            // version is made for it, with final invalidation numbers, and its creation
            // transaction is -1 when no version info exists.
            if (Inserted)
            {
                long currentCreationTransactionNumber = -1;
                if (VersionInfo != null)
                {
                    currentCreationTransactionNumber = VersionInfo.CreationTransactionNumber;
                }
                versionInfos = new List<IDataItemVersionInfo>
                {
                    new DataItemVersionInfo(1, 
                                            CreationLogEntry, 
                                            null, 
                                            null,  
                                            null, 
                                            currentCreationTransactionNumber,
                                            TransactionLogMapper.FinalTransactionNumber,
                                            TransactionLogMapper.FinalTransactionNumber,
                                            TransactionLogMapper.FinalTransactionNumber,
                                            new List<IItemAuditTrailEntry>(), 
                                            true, 
                                            true, 
                                            true)
                };
            }
            else
            {
                versionInfos = FullVersionInfoList;
            }

            Dictionary<long, IDataItem> originalVersions = new Dictionary<long, IDataItem>();
            Dictionary<long, IDataItem> versions = new Dictionary<long, IDataItem>();
            Guid cloneId = Guid.NewGuid();
            IDataItem clone = null;
            bool childrenChanged = false;

            IEnumerable<IDataItemVersionInfo> sortedVersionInfos;
            if (versionInfos.Count > 1)
            {
                // Newest first, so that the current version is copied before older ones. The older
                // versions copy the clone's copy id and relative id, which requires the clone to
                // exist already.
                sortedVersionInfos = versionInfos.OrderByDescending(info => info.CreationTransactionNumber);
            }
            else
            {
                sortedVersionInfos = versionInfos;
            }

            if (versionsToSkip != null && versionsToSkip.Count > 0)
            {
                List<IDataItemVersionInfo> filteredInfos = new List<IDataItemVersionInfo>();
                bool isPhysicalVersionAvailable = false;
                foreach (IDataItemVersionInfo info in sortedVersionInfos)
                {
                    bool skip = false;
                    foreach (DataItemInfo dataItemInfo in versionsToSkip)
                    {
                        if (dataItemInfo.VersionCreateTransactionNumber == info.CreationTransactionNumber)
                        {
                            skip = true;
                            break;
                        }
                    }
                    if (skip)
                    {
                        continue;
                    }

                    // After filtering, at most one of the remaining versions is marked as the
                    // physical version, namely the newest one that was physical. This holds even
                    // when the skipped versions included the original physical one.
                    bool isPhysicalVersion = info.IsPhysicalVersion && !isPhysicalVersionAvailable;
                    if (isPhysicalVersion)
                    {
                        isPhysicalVersionAvailable = true;
                    }
                    DataItemVersionInfo newInfo = new DataItemVersionInfo(info.Number, info.CreationLogEntry, info.InvalidationLogEntry, info.PhysicalInvalidationLogEntry, info.LogicalInvalidationLogEntry, info.CreationTransactionNumber,
                                                                          info.InvalidationTransactionNumber, info.PhysicalInvalidationTransactionNumber, info.LogicalInvalidationTransactionNumber,
                                                                          info.AuditTrailEntries, info.IsPhysicalVersion, info.IsLogicalVersion, isPhysicalVersion);
                    filteredInfos.Add(newInfo);
                }

                sortedVersionInfos = filteredInfos;
            }
            CopiedItemPath newBasePath = new CopiedItemPath(basePath, CopiedId, ParentRelation);
            foreach (IDataItemVersionInfo versionInfo in sortedVersionInfos)
            {
                // Only a current item's version with no invalidation entry is current. That
                // version is this instance itself and is keyed by the current transaction number
                // instead of its creation number.
                bool isCurrent = IsCurrentVersion && versionInfo.InvalidationLogEntry == null;
                long versionTransactionNumber;
                IDataItem version;
                IParentItem newParent = null;
                if (isCurrent)
                {
                    versionTransactionNumber = CurrentVersionTransactionNumber;
                }
                else
                {
                    versionTransactionNumber = versionInfo.CreationTransactionNumber;
                }
                if (isCurrent)
                {
                    version = this;
                    childrenChanged = ChildrenChanged;
                }
                else
                {
                    // Versions that cannot be loaded are skipped and have no entry in either map.
                    version = connection.LoadVersion(this, versionTransactionNumber);
                    if (version == null)
                    {
                        continue;
                    }
                }
                // Both maps are keyed by the same transaction number. A duplicate number would
                // make Add throw.
                originalVersions.Add(versionTransactionNumber, version);
                if (parent != null)
                {
                    if (isCurrent)
                    {
                        newParent = parent;
                    }
                    else if (recursion)
                    {
                        // An older version of a recursively copied child is attached to the copied
                        // parent version with the same transaction number. When no such version
                        // exists, the new parent is null.
                        newParent = GetMatchingVersion(parent, versionTransactionNumber) as IParentItem;
                    }
                }
                DataItem originalVersion = version as DataItem;
                string copyName;
                if (recursion)
                {
                    copyName = version.Name;
                }
                else
                {
                    copyName = name;
                }
                IDataItem copiedVersion;
                IList<string> filesToAttach;
                // Raw files queued for this path are used one per version in the order listed,
                // newest version first. Once the queue is empty, versions keep their original raw
                // file.
                if (rawFilesToAttach.TryGetValue(newBasePath, out filesToAttach))
                {
                    if (filesToAttach.Count > 0)
                    {
                        string rawFileToAttach = filesToAttach[0];
                        filesToAttach.RemoveAt(0);
                        copiedVersion = originalVersion.CopyVersion(cloneId, newParent, copyName, versionInfo, rawFileToAttach);
                    }
                    else
                    {
                        copiedVersion = originalVersion.CopyVersion(cloneId, newParent, copyName, versionInfo, recursion);
                    }
                }
                else
                {
                    copiedVersion = originalVersion.CopyVersion(cloneId, newParent, copyName, versionInfo, recursion);
                }
                DataItem newVersion = copiedVersion as DataItem;
                newVersion.Recursive = recursion;
                versions.Add(versionTransactionNumber, copiedVersion);

                if (isCurrent)
                {
                    clone = copiedVersion;
                }
                else if (!recursion)
                {
                    // Copies the copy id and the relative id from the clone version to all other versions since it is better to have the same id in all versions
                    // (it helps to handle copied items with versions in report designer).
                    // Except for the recursion mode where everything is done on the versions level only
                    DataItem cloneDataItem = clone as DataItem;
                    if (copiedVersion.CopiedId != cloneDataItem.CopiedId)
                    {
                        // The first copy id and relative id are kept in the Old fields only once.
                        // Guid.Empty and -1 mean that nothing has been saved there yet.
                        if (newVersion.OldCopiedId == Guid.Empty)
                        {
                            newVersion.OldCopiedId = newVersion.CopiedId;
                        }
                        newVersion.CopiedIdInternal = cloneDataItem.CopiedId;
                    }
                    if (newVersion.RelativeIdInternal != cloneDataItem.RelativeIdInternal)
                    {
                        if (newVersion.OldRelativeId == -1)
                        {
                            newVersion.OldRelativeId = newVersion.RelativeIdInternal;
                        }
                        newVersion.RelativeIdInternal = cloneDataItem.RelativeIdInternal;
                    }
                }
            }

            CacheTransaction transaction = null;

            // All copied versions join the first cache transaction found on a version, or
            // otherwise the one on the parent, so that they are committed together.
            foreach (DataItem itemInVersion in versions.Values)
            {
                if (itemInVersion.CacheTransaction != null)
                {
                    transaction = itemInVersion.CacheTransaction;
                    break;
                }
            }
            DataItem parentDataItem = parent as DataItem;
            if (transaction == null && parentDataItem != null && parentDataItem.CacheTransaction != null)
            {
                transaction = parentDataItem.CacheTransaction;
            }

            if (transaction != null)
            {
                transaction.CheckNotCompleting();
                foreach (DataItem itemInVersion in versions.Values)
                {
                    if (itemInVersion.CacheTransaction == null)
                    {
                        itemInVersion.CacheTransaction = transaction;
                        transaction.Enlist(itemInVersion);
                    }
                }
            }

            // Has to contain for the whole list of versions
            Dictionary<Guid, Guid> originalIdMap = new Dictionary<Guid, Guid>();
            IParentItemInternal self = this as IParentItemInternal;

            if (self != null)
            {
                IEnumerable<DataItemInfo> childrenVersions = connection.LoadAllChildrenVersions(this as IParentItem);
                Dictionary<ChildKey, List<DataItemInfo>> sortedVersions = new Dictionary<ChildKey, List<DataItemInfo>>();
                List<DataItemInfo> partlyFilteredVersions = new List<DataItemInfo>();
                Dictionary<Guid, IList<DataItemInfo>> childIdMap = new Dictionary<Guid, IList<DataItemInfo>>();

                foreach (DataItemInfo versionInfo in childrenVersions)
                {
                    string relativeId;

                    // Ordered children are keyed by their relative id, and other children by their
                    // upper-cased name. A child that was renamed or moved therefore falls under a
                    // different key, and one under the same key shares a single history.
                    Type interfaceType = ItemTypeCollection.KnownTypes[versionInfo.TypeId].InterfaceType;
                    if (typeof(IOrderedItem).IsAssignableFrom(interfaceType))
                    {
                        relativeId = versionInfo.RelativeId.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        relativeId = versionInfo.Name.ToUpperInvariant();
                    }

                    ChildKey key = new ChildKey
                    {
                        Name = relativeId,
                        TypeId = versionInfo.TypeId,
                        RelationType = versionInfo.RelationType
                    };

                    List<DataItemInfo> list;
                    if (!sortedVersions.TryGetValue(key, out list))
                    {
                        list = new List<DataItemInfo>();
                        sortedVersions[key] = list;
                    }

                    list.Add(versionInfo);
                }

                foreach (List<DataItemInfo> infos in sortedVersions.Values)
                {
                    // Sorting by creation transaction ascending makes overlap a property of
                    // adjacent entries only. The overlap scan below depends on this order.
                    infos.Sort((i1, i2) => i1.VersionCreateTransactionNumber.CompareTo(i2.VersionCreateTransactionNumber));
                    int i;
                    do
                    {
                        for (i = infos.Count - 1; i >= 1; i--)
                        {
                            DataItemInfo currentInfo = infos[i];
                            DataItemInfo previousInfo = infos[i - 1];
                            // Two neighbouring rows of the same child key overlap when the older
                            // row is invalidated after the newer one was created. One of the two
                            // is dropped and remembered in the skip map, so the child's recursive
                            // copy leaves that version out. Example: rows (create 10, invalidate
                            // 30) and (create 20, invalidate 40) overlap, and the row invalidated
                            // first (10..30) is dropped.
                            if (previousInfo.VersionInvalidateTransactionNumber > currentInfo.VersionCreateTransactionNumber)
                            {
                                int childIndexToSkip;
                                // When both rows end at the same transaction, the one created
                                // later is dropped. Otherwise the one that ends earlier is
                                // dropped, so the surviving row always covers the longer span.
                                if (currentInfo.VersionInvalidateTransactionNumber == previousInfo.VersionInvalidateTransactionNumber)
                                {
                                    if (currentInfo.VersionCreateTransactionNumber > previousInfo.VersionCreateTransactionNumber)
                                    {
                                        childIndexToSkip = i;
                                    }
                                    else
                                    {
                                        childIndexToSkip = i - 1;
                                    }
                                }
                                else if (currentInfo.VersionInvalidateTransactionNumber > previousInfo.VersionInvalidateTransactionNumber)
                                {
                                    childIndexToSkip = i - 1;
                                }
                                else
                                {
                                    childIndexToSkip = i;
                                }

                                DataItemInfo childInfoToSkip = infos[childIndexToSkip];

                                IList<DataItemInfo> list;
                                if (!childIdMap.TryGetValue(childInfoToSkip.Id, out list))
                                {
                                    list = new List<DataItemInfo>();
                                    childIdMap[childInfoToSkip.Id] = list;
                                }

                                list.Add(childInfoToSkip);
                                infos.RemoveAt(childIndexToSkip);
                                // The scan restarts after each removal because removal shifts the
                                // indices. The do-while ends only when a full pass finds no
                                // overlap, which leaves i at 0. Lists with zero or one entry skip
                                // the for loop, so i is 0 at once.
                                break;
                            }
                        }
                    }
                    while (i != 0);
                    foreach (DataItemInfo itemInfo in infos)
                    {
                        partlyFilteredVersions.Add(itemInfo);
                    }
                }

                Dictionary<Guid, DataItemInfo> childrenInVersionMap = new Dictionary<Guid, DataItemInfo>();

                foreach (DataItemInfo childInfo in partlyFilteredVersions)
                {
                    // A child id can remain under several keys. Only the row with the largest
                    // invalidation transaction is kept, so each child appears once in the map.
                    if (childrenInVersionMap.ContainsKey(childInfo.Id))
                    {
                        if (childrenInVersionMap[childInfo.Id].VersionInvalidateTransactionNumber < childInfo.VersionInvalidateTransactionNumber)
                        {
                            childrenInVersionMap[childInfo.Id] = childInfo;
                        }
                    }
                    else
                    {
                        childrenInVersionMap.Add(childInfo.Id, childInfo);
                    }
                }

                List<DataItemInfo> filteredChildren = childrenInVersionMap.Values.ToList();
                Dictionary<Guid, DataItemInfo> childrenMap = new Dictionary<Guid, DataItemInfo>();

                foreach (KeyValuePair<Guid, DataItemInfo> pair in filteredChildren.Select(info => new KeyValuePair<Guid, DataItemInfo>(info.Id, info)))
                {
                    childrenMap.Add(pair.Key, pair.Value);
                }

                // This branch runs only when copying from the current version. It copies the
                // current children first and removes them from the map, so the loop below handles
                // only children that exist in older versions.
                if (VersionTransactionNumber == CurrentVersionTransactionNumber)
                {
                    // The current version of copy must not contain any data that does not belong to it.
                    IParentItem cloneAsParent = clone as IParentItem;

                    foreach (IDataItem child in self.Children)
                    {
                        if (childrenMap.ContainsKey(child.Id))
                        {
                            childrenMap.Remove(child.Id);
                        }
                    }
                    // create the current versions of the name-or-position changed children
                    foreach (IDataItem child in self.ChildrenOrderedForCopy)
                    {
                        if (copyChild(child))
                        {
                            IList<DataItemInfo> childrenToSkip;
                            childIdMap.TryGetValue(child.Id, out childrenToSkip);
                            // Recursion is true here, so the child copies its whole history under
                            // the clone and takes its version names from the source. The skip list
                            // stops the child from recreating rows that the overlap pass dropped.
                            IDataItem copiedChild = (child as DataItem).CopyVersions(cloneAsParent, child.Name, copyChild, true, rawFilesToAttach, newBasePath, childrenToSkip, progressCallback, copyAborted);
                            if (copiedChild != null)
                            {
                                originalIdMap[child.Id] = copiedChild.Id;
                            }
                        }
                    }
                }

                // Each pass must remove at least one entry, or the loop stops. A pass that removes
                // nothing ends the loop. This keeps an inconsistent
                // history from looping forever.
                while (childrenMap.Count > 0)
                {
                    int childrenCount = childrenMap.Count;
                    if (IsTypeVersioned)
                    {
                        // If the item is version-aware then it is just enough to known the correct parent version only - one of possibly many - and query the children matching the keys.
                        // Children in that version will be created. Others will be created via recursive calls.
                        long maxParentVersionTransactionNumber = childrenMap.Values.Select(info => info.VersionCreateTransactionNumber).Max();
                        IDataItem maxParentVersion;
                        if (originalVersions.TryGetValue(maxParentVersionTransactionNumber, out maxParentVersion))
                        {
                            IParentItem originParent = maxParentVersion as IParentItem;
                            IParentItem copiedParent = versions[maxParentVersionTransactionNumber] as IParentItem;
                            // Create all children that are available in the source
                            foreach (IDataItem child in originParent.Children)
                            {
                                if (childrenMap.ContainsKey(child.Id))
                                {
                                    childrenMap.Remove(child.Id);

                                    if (copyChild(child))
                                    {
                                        IList<DataItemInfo> childrenToSkip;
                                        childIdMap.TryGetValue(child.Id, out childrenToSkip);
                                        IDataItem copiedChild = (child as DataItem).CopyVersions(copiedParent, child.Name, copyChild, true, rawFilesToAttach, newBasePath, childrenToSkip, progressCallback, copyAborted);
                                        if (copiedChild != null)
                                        {
                                            originalIdMap[child.Id] = copiedChild.Id;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Just skip the part that we do not find in the source version - must not happen, except for an inconsistent database
                            childrenMap.Remove(childrenMap.First().Value.Id);
                        }
                    }
                    else
                    {
                        // If the item is not version-aware then create any child that we find and later ensure that all of them are recreated
                        IParentItem originParent = originalVersions.Values.First() as IParentItem;
                        IParentItem copiedParent = versions.Values.First() as IParentItem;

                        // Create all children that are available in the source
                        foreach (IDataItem child in originParent.Children)
                        {
                            if (childrenMap.ContainsKey(child.Id))
                            {
                                childrenMap.Remove(child.Id);

                                if (copyChild(child))
                                {
                                    (child as DataItem).CopyVersions(copiedParent, child.Name, copyChild, true, rawFilesToAttach, newBasePath, null, progressCallback, copyAborted);
                                }
                                // IMPORTANT: we must check if some but not all children were created and still continue
                            }
                        }
                    }
                    // An aborted copy keeps looping while each pass still removes matched
                    // children from the map.
                    if (childrenMap.Count == childrenCount)
                    {
                        break;
                    }
                }
            }

            foreach (KeyValuePair<long, IDataItem> pair in originalVersions)
            {
                (versions[pair.Key] as DataItem).InitDataAfterVersionCopy(pair.Value);
            }

            // Create the unsaved item orders needed to restore the version history of relative ids
            if (self != null)
            {
                IList<IDataItemVersionInfo> orderedVersions;
                if (sortedVersionInfos.Count() > 1)
                {
                    orderedVersions = sortedVersionInfos.OrderBy(info => info.CreationTransactionNumber).ToList();
                }
                else
                {
                    orderedVersions = sortedVersionInfos.ToList();
                }
                foreach (Type childType in self.ChildTypes)
                {
                    foreach (ParentChildRelationType childRelationType in GetChildRelations(childType))
                    {
                        for (int i = 0; i < orderedVersions.Count; i++)
                        {
                            IDataItemVersionInfo originVersionInfo = orderedVersions[i];
                            bool isCurrentVersion = IsCurrentVersion && originVersionInfo.InvalidationLogEntry == null;
                            long versionCreateTransactionNumber = isCurrentVersion ? CurrentVersionTransactionNumber : originVersionInfo.CreationTransactionNumber;
                            // Versions that were skipped or failed to load have no entry in either
                            // map, and these get no item order.
                            if (originalVersions.ContainsKey(versionCreateTransactionNumber) && versions.ContainsKey(versionCreateTransactionNumber))
                            {
                                IDataItem originVersion = originalVersions[versionCreateTransactionNumber];
                                IDataItem copiedVersion = versions[versionCreateTransactionNumber];
                                DataItem copiedVersionInternal = copiedVersion as DataItem;
                                ChildCollection childrenCollection = (originVersion as IParentItem).Children as ChildCollection;
                                ItemList childrenList = childrenCollection.GetList(childType, childRelationType);
                                // Only ordered children need an order record. The order holds the
                                // copied child ids in the same sequence as the source version's
                                // list. Children that were not copied are left out, so an order
                                // can be shorter than the source list.
                                if (typeof (IOrderedItem).IsAssignableFrom(childrenList.Type))
                                {
                                    long creationTransactionNumber = originVersionInfo.CreationTransactionNumber;
                                    long invalidationTransactionNumber = originVersionInfo.InvalidationTransactionNumber;
                                    UnsavedItemOrder itemOrder = new UnsavedItemOrder(creationTransactionNumber, invalidationTransactionNumber, childrenList.Type, childrenList.RelationType);
                                    // NOTE: copied children does not have to be complete list in which case the order for the copy may be incomplete as well
                                    foreach (IDataItem child in childrenList)
                                    {
                                        if (originalIdMap.ContainsKey(child.Id))
                                        {
                                            itemOrder.ChildIds.Add(originalIdMap[child.Id]);
                                        }
                                    }
                                    if (copiedVersionInternal.UnsavedItemOrders == null)
                                    {
                                        copiedVersionInternal.UnsavedItemOrders = new List<UnsavedItemOrder>();
                                    }
                                    copiedVersionInternal.UnsavedItemOrders.Add(itemOrder);
                                    // Later versions whose child list has the same ids in the same
                                    // positions are merged into this order by extending its
                                    // invalidation. Example: if versions created at 10, 20 and 30
                                    // have identical lists, one order is created at 10 and
                                    // invalidated at the third version's invalidation, and the
                                    // loop resumes at the first version that differs.
                                    int skipOverIndex = i + 1;
                                    for (; skipOverIndex < orderedVersions.Count; skipOverIndex++)
                                    {
                                        IDataItemVersionInfo nextOriginVersionInfo = orderedVersions[skipOverIndex];
                                        bool isNextVersionCurrent = IsCurrentVersion && nextOriginVersionInfo.InvalidationLogEntry == null;
                                        long nextVersionCreateTransactionNumber = isNextVersionCurrent ? CurrentVersionTransactionNumber : nextOriginVersionInfo.CreationTransactionNumber;
                                        // A later version that was skipped or not found is
                                        // missing from the map, and the merge stops there.
                                        IDataItem nextOriginVersion;
                                        if (!originalVersions.TryGetValue(nextVersionCreateTransactionNumber, out nextOriginVersion))
                                        {
                                            break;
                                        }
                                        ChildCollection nextChildrenCollection = (nextOriginVersion as IParentItem).Children as ChildCollection;
                                        ItemList nextChildrenList = nextChildrenCollection.GetList(itemOrder.Type, itemOrder.RelationType);
                                        bool equalRelativeIds = true;

                                        if (childrenList.Count == nextChildrenList.Count)
                                        {
                                            for (int nextIndex = 0; nextIndex < childrenList.Count; nextIndex++)
                                            {
                                                if (childrenList[nextIndex].Id != nextChildrenList[nextIndex].Id)
                                                {
                                                    equalRelativeIds = false;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            equalRelativeIds = false;
                                        }
                                        if (!equalRelativeIds)
                                        {
                                            break;
                                        }

                                        long nextInvalidationTransactionNumber = nextOriginVersionInfo.InvalidationTransactionNumber;
                                        itemOrder.SetInvalidation(nextInvalidationTransactionNumber);
                                    }
                                    // Skip all versions that are before invalidation since it does not bring any changes
                                    // until next version tells something different
                                    i = skipOverIndex - 1;
                                }
                            }
                        }
                    }
                }
            }

            // Only the clone keeps the source item's child-changed state. Every other copied
            // version is reset to unchanged, so that only the current copy reports pending child
            // changes.
            if (clone != null)
            {
                DataItem dataItem = clone as DataItem;
                dataItem.ChildrenChanged = childrenChanged;
            }
            foreach (IDataItem item in versions.Values)
            {
                DataItem dataItemInternal = item as DataItem;
                if (item != clone)
                {
                    dataItemInternal.ChildrenChanged = false;
                }
            }

            if (clone != null)
            {
                DataItem result = clone as DataItem;
                return result;
            }
            // When no current version was copied, as with a recursive copy of a child that no
            // longer exists, the first copied version stands for the result. It is null if nothing
            // was copied.
            if (versions.Count != 0)
            {
                DataItem result = versions.Values.First() as DataItem;
                return result;
            }
            return null;
        }

        /// <summary>
        /// Override this to understand the versioned copy operation - the copied item instance provided is already created and connected
        /// and will be available under CopiedId property.
        /// </summary>
        /// <remarks>
        /// This method will be called after the copy operation has finished but before it returns to the user. 
        /// 
        /// The copy operation will load and copy all versions of the item along with all version-aware child items and their versions. 
        /// 
        /// This method serves as the way to push back back-reference information for container relationships.
        /// </remarks>
        /// <param name="original">Original item to copy version data from. <see cref="CopiedId"/>.</param>
        protected virtual void InitDataAfterVersionCopy(IDataItem original)
        {
        }

        /// <summary>
        /// Creates unique child relative id for a child version belongs to the version with the specified parent item.
        /// </summary>
        /// <param name="parent">Reference to the parent item (which could be null only for some derived classes).</param>
        /// <param name="relationType">One of possible prepared relation types between this item and the parent.</param>
        /// <returns>Created unique id.</returns>
        protected int CreateUniqueRelativeId(IParentItem parent, ParentChildRelationType relationType)
        {
            // The new id avoids every relative id already used by siblings of the same type and
            // relation. With no parent, the set is empty.
            Set<int> relativeIds = new Set<int>();
            ItemType itemType = ItemTypeCollection.KnownTypes[GetType()];

            if (parent != null)
            {
                ChildCollection parentChildren = parent.Children as ChildCollection;
                ItemList children = parentChildren.GetList(GetType(), relationType);
                foreach (IDataItem child in children)
                {
                    DataItem childInternal = child as DataItem;
                    relativeIds.Add(childInternal.RelativeIdInternal);
                }
            }
            return RelativeIdGenerator.CreateRelativeId(Id, relativeIds, itemType.ItemTypeId);
        }

        /// <summary>
        /// Checks if a relative id is unique within the parent children. Override this method
        /// to support versioning order changes.
        /// </summary>
        /// <param name="id">Relative id under question.</param>
        /// <param name="parent">The corresponding parent that contains (or will contain) both of this item and the changed children.</param>
        /// <param name="relationType">The relation type expected from parent children.</param>
        protected virtual bool IsRelativeIdUnique(int id, IParentItem parent, ParentChildRelationType relationType)
        {
            if (parent != null)
            {
                ChildCollection parentChildren = parent.Children as ChildCollection;
                ItemList children = parentChildren.GetList(GetType(), relationType);
                foreach (IDataItem child in children)
                {
                    DataItem childInternal = child as DataItem;
                    // The item's own entry is ignored, so an item never conflicts with itself.
                    // With no parent, any id counts as unique.
                    if (childInternal.RelativeIdInternal == id && !ReferenceEquals(child, this))
                    {
                        return false;
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Checks if a copied id is unique within the parent children.
        /// </summary>
        /// <param name="copiedId">Copied id under question.</param>
        /// <param name="parent">The corresponding parent that contains (or will contain) both of this item and the changed children.</param>
        /// <param name="relationType">The relation type expected from parent children.</param>
        private bool IsCopiedIdUnique(Guid copiedId, IParentItem parent, ParentChildRelationType relationType)
        {
            if (parent != null)
            {
                ChildCollection parentChildren = parent.Children as ChildCollection;
                ItemList children = parentChildren.GetList(GetType(), relationType);
                foreach (IDataItem child in children)
                {
                    // As with relative ids, the item's own entry is ignored, and the result is
                    // true when there is no parent.
                    if (child.CopiedId == copiedId && !ReferenceEquals(child, this))
                    {
                        return false;
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Allows you to notify the base class that something has changed. Derived classes are required to use this to notify their base class.
        /// </summary>
        /// <param name="categories">Describes classes of changed properties.</param>
        protected internal void SetChanged(ItemPropertyCategories categories)
        {
            // The updated state is set only on the first change. Categories from later changes are
            // combined into the changed-category mask, and none are cleared.
            if (!GetTransactionalStatusFlag(TransactionalItemStates.Updated))
            {
                SetChangedStateUnchecked(TransactionalItemStates.Updated);
            }

            ItemStatus.ChangedPropertiesCategories |= categories;
        }

        /// <summary>
        /// Allows derived clasess to be notified of a call to the protected constructor.
        /// </summary>
        /// <remarks>
        /// Typically, this method is used to initialize data fields to an initial value.
        /// </remarks>
        protected virtual void InitDataAfterNew() { }

        protected virtual void InitDataAfterLoadOrCreate() { }

        protected virtual void InitDataAfterUpdateFrom(ItemData originalData)
        {
            InitDataAfterLoadOrCreate();
        }

        protected void LoadData(string category)
        {
            // The cache is cleaned up before loading so that the load does not add to a full
            // cache.
            Cache.CleanUp();
            (ConnectionAdapter as IDataSourceAdapter).LoadData(this, category);
        }

        protected void OnReloading()
        {
            RaiseDisposingEvents(DisposeReason.DataReload);
        }

        protected abstract IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo);

        /// <summary>
        /// Derived classes must implement this since they know their constructor arguments.
        /// </summary>
        /// <param name="fileIdToAttach">Optional id of the raw file which will be attached to the copied version of the item. If this id is <c>null</c> the raw file of the original version, if any, will be kept in the new copied version.</param>
        protected virtual IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo, string fileIdToAttach)
        {
            // These overloads fall back to the plain copy. Derived types override them to attach
            // the given raw file or to use the recursion hint.
            return CopyVersion(id, parent, name, versionInfo);
        }

        protected virtual IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo, bool recursionHint)
        {
            return CopyVersion(id, parent, name, versionInfo);
        }

        protected abstract IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent);
    }
}
