using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Globalization;
using System.Transactions;
using System.Data;
using System.ComponentModel;

using log4net;


using Mivotor.Common;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;
using Mivotor.Common.Globalization;


using Mivotor.Chromeleon.Data.Common;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Utilities;
namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents an item stored in the data source.
    /// </summary>
    /// <remarks>
    /// <para>Item objects are obtained from the <see cref="IDataSource.CatalogRoot"/> folder of the data source.</para>
    /// <para>Item objects are always part of a transaction. On <see cref="IDataSource.Submit()"/>, changes made to Item objects are stored in the data source.
    /// Item objects obtained from a transaction become invalid when the transaction is retired (see <see cref="IDataSource.Refresh()">IDataSource.Refresh()</see>)
    /// or disposed. Item objects become invalid to prevent them from using outdated information from the data source. To refresh the latest information
    /// acquire a new Item object from the <see cref="IDataSource.CatalogRoot">IFolder.CatalogRoot</see> folder.</para>
    /// <para>Item objects must not be shared across threads in an application! Every thread must operate on its own transaction and must not reuse or
    /// transfer any item objects. This is especially true in a .NET background worker thread since they use a shared thread pool.</para>
    /// </remarks>
    public abstract partial class DataItem : IDataItem, INotifyPropertyChanged, ICmSerializable, ICacheable
    {
        #region Audit trail members
        /// <summary>
        /// Builds the audit trail entries to persist for this item when the transaction commits.
        /// The list holds the item's own queued entries, then at most one Inserted group, one
        /// Deleted, one Updated group, one Renamed and one Moved entry, decided by the change
        /// flags. An item that was both inserted and deleted in the same transaction yields no
        /// entries. A null transaction throws ArgumentNullException.
        /// </summary>
        internal virtual IList<SharedItemAuditTrailEntry> GetNewAuditTrailEntries(CacheTransactionBase committingTransaction)
        {
            if (committingTransaction == null)
                throw new ArgumentNullException("committingTransaction");

            var auditTrailEntries = new List<SharedItemAuditTrailEntry>();
            // The entries record the item's public interface type rather than its concrete class,
            // so the type must be registered in KnownTypes or this lookup fails.
            Type auditTrailItemType = ItemTypeCollection.KnownTypes[GetType()].InterfaceType;

            // fix ch-44781: Don't show audit trail entries for items that are newly inserted and deleted.
            if (!Deleted)
            {
                // fix ch-40137: Don't show any audit trail entry for copy operations.
                if (!Inserted || ShowCopyAuditTrailEntries)
                {
                    // Entries queued explicitly on the item are kept only for items that existed
                    // before, or when copies are meant to show entries. A plain copy writes none
                    // of its queued history.
                    foreach (ItemAuditTrailEntry itemAuditTrailEntry in ActiveItemAuditTrail)
                    {
                        auditTrailEntries.Add(new SharedItemAuditTrailEntry(this, itemAuditTrailEntry));
                    }
                }
            }

            if (ShallCreateAuditTrailEntries)
            {
                // The relation to the item itself, with an empty path. Every generated entry
                // starts with a copy of it.
                SharedItemAuditTrailEntryRelation parentRelation1 = new SharedItemAuditTrailEntryRelation(this, string.Empty);
                SharedItemAuditTrailEntryRelation parentRelation2 = null;
                // A data source host or a deleted parent gets no direct relation. Such a relation
                // would point at something not browsable in the audit trail.
                if (Parent != null && !Parent.Deleted && !(Parent is IDataSourceHost))
                {
                    string path = CreateAuditTrailRelationPath(Parent);
                    parentRelation2 = new SharedItemAuditTrailEntryRelation(Parent, path);
                }

                // Read into a local once because the property is read again further down. The move
                // branch reads OldParent through the property instead.
                IParentItem oldParent = OldParent;

                SharedItemAuditTrailEntryRelation oldParentRelation1 = null;
                // The old parent only counts if OldParentIsValid holds. Otherwise OldParent does
                // not describe where the item was before.
                if (OldParentIsValid && oldParent != null && !oldParent.Deleted && !(oldParent is IDataSourceHost))
                {
                    string oldPath = CreateOldAuditTrailRelationPath(oldParent);
                    oldParentRelation1 = new SharedItemAuditTrailEntryRelation(oldParent, oldPath);
                }

                List<SharedItemAuditTrailEntryRelation> parentRelations = new List<SharedItemAuditTrailEntryRelation>();

                // Deleted ancestors are skipped, so the relation list may be shorter than the
                // ancestor chain or empty.
                foreach (IDataItem ancestor in GetAuditTrailAncestors())
                {
                    if (!ancestor.Deleted)
                    {
                        string path = CreateAuditTrailRelationPath(ancestor);
                        SharedItemAuditTrailEntryRelation parentRelation = new SharedItemAuditTrailEntryRelation(ancestor, path);
                        parentRelations.Add(parentRelation);
                    }
                }

                // If the direct parent also shows up among the ancestor relations, the extra
                // parent relation is dropped so the same relation is not written twice to Rename,
                // Move or Insert entries. The comparison uses AuditTrailRelationEqualityComparer,
                // not reference equality.
                if (parentRelation2 != null)
                {
                    bool containsRelation = parentRelations.Any(r => AuditTrailRelationEqualityComparer.DefaultComparer.Equals(r, parentRelation2));

                    if (containsRelation)
                    {
                        // The original relation to the parent is already in the list derived by following the 
                        // relations of the ancestors, so do not show it again.
                        parentRelation2 = null;
                    }
                }

                // The computed path is never used. The call only has whatever side effects
                // CreateAuditTrailRelationPath itself has.
                if (Parent != null && Parent.IsTypeVersioned)
                {
                    string path = CreateAuditTrailRelationPath(Parent);
                }

                List<SharedItemAuditTrailEntryRelation> oldParentRelations = new List<SharedItemAuditTrailEntryRelation>();
                // Same walk as above along the former hierarchy, used for Deleted and Moved
                // entries.
                foreach (IDataItem ancestor in GetOldAuditTrailAncestors())
                {
                    if (!ancestor.Deleted)
                    {
                        string oldPath = CreateOldAuditTrailRelationPath(ancestor);
                        SharedItemAuditTrailEntryRelation oldParentRelation = new SharedItemAuditTrailEntryRelation(ancestor, oldPath);
                        oldParentRelations.Add(oldParentRelation);
                    }
                }

                if (oldParentRelation1 != null)
                {
                    bool containsOldRelation = oldParentRelations.Any(r => AuditTrailRelationEqualityComparer.DefaultComparer.Equals(r, oldParentRelation1));

                    if (containsOldRelation)
                    {
                        // The original relation to the parent is already in the list derived by following the 
                        // relations of the ancestors, so do not show it again.
                        oldParentRelation1 = null;
                    }
                }

                if (Inserted && !Deleted)
                {
                    // Only the description keys are used here; the details half of each pair is
                    // ignored for inserts. One Inserted-type entry is written per description, so
                    // an empty sequence writes no insert entry at all.
                    var detailsAndDescriptions = GetDataAuditTrailDescriptionsAndDetails(ItemOperation.Inserted).ToList();
                    // The operation may come back as something other than Inserted, and the
                    // ancestor test below depends on that.
                    var insOp = GetCurrentAuditTrailOperation(ItemOperation.Inserted);
                    foreach (var desc in detailsAndDescriptions.Select(pair => pair.Key))
                    {
                        var newAuditTrailEntry = new SharedItemAuditTrailEntry(insOp, CombineWithItemAuditTrailMetaData(desc), auditTrailItemType);

                        newAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation1));

                        // fix ch-40137: Optimization.
                        if (Parent != null)
                        {
                            // Ancestor relations are attached only when the parent itself already
                            // existed, or when inserting straight into a folder. When a whole
                            // subtree is inserted, only the top item points upward. The cast
                            // assumes the parent is a DataItem; any other parent would throw a
                            // NullReferenceException here.
                            if (!(Parent as DataItem).Inserted ||
                                insOp == ItemOperation.Inserted && Parent is IFolder)
                            {
                                // add references of all ancestors
                                foreach (SharedItemAuditTrailEntryRelation parentRelation in parentRelations)
                                {
                                    newAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation));
                                }

                                // fix ch-40137: Add an additional parent relation for unversioned renames only.
                                if (parentRelation2 != null)
                                {
                                    newAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation2));
                                }
                            }
                        }

                        auditTrailEntries.Add(newAuditTrailEntry);
                    }
                }

                // A delete entry needs an item that existed before, was not deleted by a version
                // revert, and whose subclass allows it. By default that means a valid, undeleted,
                // non-host old parent.
                if (Deleted && !Inserted && !VersionReverted &&
                    ShowAuditTrailEntriesOnDelete())
                {
                    string deleteDescription = string.Empty;
                    // Raw data pieces removed from an injection that is still idle get a dedicated
                    // description. All other deletes use an empty description, possibly combined
                    // with metadata.
                    if (this is IAuditTrail || this is ISignal || this is ISpectralField || this is IMSRawItem)
                    {
                        IInjection injection = oldParent as IInjection;
                        if (injection != null && injection.Status.Value == (double)InjectionStatus.Idle)
                        {
                            deleteDescription = Mivotor.Chromeleon.Data.Properties.InjectionResources.DeletedRawDataIdleInjection;
                        }
                    }

                    var auditTrailEntry = new SharedItemAuditTrailEntry(ItemOperation.Deleted,
                        CombineWithItemAuditTrailMetaData(deleteDescription), auditTrailItemType);

                    // For an item deleted out of the recycle bin, the ancestor chain would only
                    // lead through the bin. Instead, a relation to the bin's root folder is
                    // recorded under the item's name. It is skipped when the old parent is the
                    // root itself, or when the root has no transaction.
                    if (RecycleBin.IsInRecycleBin(oldParent))
                    {
                        IParentItem recycleBinFolder = RecycleBin.GetRecycleBinFolder(oldParent.DataSource);

                        if (!ReferenceEquals(recycleBinFolder, oldParent) && recycleBinFolder.Transaction != null)
                        {
                            // if we've deleted something from the recyclebin let the person know its root node
                            auditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(recycleBinFolder, this.Name));
                        }
                    }
                    else
                    {
                        foreach (var parentRelation in oldParentRelations)
                        {
                            auditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation));
                        }
                    }

                    if (oldParentRelation1 != null)
                    {
                        auditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(oldParentRelation1));
                    }

                    auditTrailEntries.Add(auditTrailEntry);
                }

                // Access control changes also produce Updated entries, even without a data update.
                if (Updated || AccessControlChanged)
                {
                    if (!Deleted)
                    {
                        // fix ch-40137: Don't show any audit trail entry for copy operations.
                        // fix ch-43552: Do not write an 'Updated' audit trail entry
                        // for inserted item.
                        if (!Inserted || OriginalUrl != null)
                        {
                            List<KeyValuePair<string, DetailsPair>> descriptions = new List<KeyValuePair<string,DetailsPair>>();
                            var operation = ItemOperation.Updated;
                            // A revert replaces all change descriptions with a single "reverted to
                            // version N" text, using VersionRevertedTo as N.
                            if (VersionReverted)
                            {
                                // If a folder is copied with revert, then this will reach here; if not revert, it's old parent is invalid so the changed is insert
                                var revertDescription = string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.Data.Properties.Resources.ObjectAuditTrailRevertDescription, VersionRevertedTo);
                                descriptions.Add(new KeyValuePair<string, DetailsPair>(revertDescription, null));
                            }
                            else
                            {
                                descriptions.AddRange(GetDataAuditTrailDescriptionsAndDetails(ItemOperation.Updated));
                                if (!AccessControlChanged)
                                {
                                    // The operation is only reclassified for data updates. Access
                                    // control changes always stay Updated.
                                    operation = GetCurrentAuditTrailOperation(ItemOperation.Updated);
                                    if (operation != ItemOperation.LocalCopy)
                                    {
                                        //try to determine if this is a result of a local copy operation. These updates create collisions in our sync repo
                                        if (this is Injection)
                                        {
                                            if ((CurrentCopyOptions & CopyOptions.JobHistory) != 0)
                                            {
                                                operation = ItemOperation.LocalCopy;
                                            }
                                            else if( Inserted && OriginalUrl != null && ItemCache.GetItemTypeFromUri(OriginalUrl).ItemTypeId == ItemTypeId.JobHistory )
                                            {
                                                operation = ItemOperation.LocalCopy;
                                            }
                                            else if (Inserted && OriginalUrl != null && !ShowCopyAuditTrailEntries )
                                            {
                                                operation = ItemOperation.LocalCopy;
                                            }
                                        }      
                                    }
                                }
                            }

                            // LocalCopy suppresses every Updated entry for this item, details
                            // included.
                            if (ItemOperation.LocalCopy != operation)
                            {
                                foreach(var pair in descriptions)
                                {
                                    var description = pair.Key;
                                    var details = pair.Value;
                                    var updateAuditTrailEntry = new SharedItemAuditTrailEntry(operation, CombineWithItemAuditTrailMetaData(description), auditTrailItemType);
                                    // Details may be null, for example for the revert description.
                                    updateAuditTrailEntry.SetDetails(details);
                                    updateAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation1));

                                    auditTrailEntries.Add(updateAuditTrailEntry);

                                    foreach (SharedItemAuditTrailEntryRelation parentRelation in parentRelations)
                                    {
                                        // fix ch-44793: References to ancestors on Update should only be written
                                        // if there is no version reverted ancestor (on of them has status3).
                                        // Otherwise it would result in two Updated entries (one for the version
                                        // reverted ancestor and one for the version reverted item beneath it).
                                        if (VersionReverted)
                                        {
                                            // The ancestor is cast to DataItem without a check, so
                                            // every related ancestor must be a DataItem.
                                            DataItem dataItemAncestor = (DataItem)parentRelation.Item;
                                            // An ancestor that was reverted in this same
                                            // transaction already writes its own Updated entry, so
                                            // it is not referenced again from the child's entry.
                                            if (!(dataItemAncestor.VersionReverted && committingTransaction.Contains(dataItemAncestor)))
                                            {
                                                updateAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation));
                                            }
                                        }
                                        else
                                        {
                                            updateAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation));
                                        }
                                    }
                                } 
                            }
                        }
                    }
                }

                // fix ch-40137, ch-46467: Ignore parent relations in case of a copy opertion. Copies of items in DS "A" will have the same
                // item id as in DS "B", so referencing parent relations may mix the parents from DS "A" and DS "B" into one audit trail entry.
                // Same is true in case of a versiond rename (parent relationships are unversioned; referencing the current parent with an older version would mix the parents).
                if (Renamed && !Inserted && !Deleted && !VersionReverted && ShallCreateRenameAuditTrailEntry)
                {
                    string description = string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.Data.Properties.Resources.ObjectAuditTrailRenameDescription, OldName, Name);

                    var renameAuditTrailEntry = new SharedItemAuditTrailEntry(ItemOperation.Renamed, CombineWithItemAuditTrailMetaData(description), auditTrailItemType);
                    renameAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation1));

                    auditTrailEntries.Add(renameAuditTrailEntry);

                    foreach (SharedItemAuditTrailEntryRelation parentRelation in parentRelations)
                    {
                        renameAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation));
                    }

                    if (parentRelation2 != null)
                    {
                        renameAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation2));
                    }
                }

                // fix ch-40137: Ignore parent relations in case of a copy opertion.
                if (Moved && !Inserted && !Deleted && !VersionReverted)
                {
                    SharedItemAuditTrailEntry moveAuditTrailEntry = null;
                    // A parent change is logged with the old and new parent URLs. Any URL inside
                    // the recycle bin shows as the bin's display name, with an extra relation to
                    // the bin root that carries the real path. The old URL comes from OldUrl,
                    // because the old parent may itself have been moved.
                    if (OldParentIsValid && OldParent != null && Parent != null &&
                        !ReferenceEquals(OldParent, Parent))
                    {
                        // The cast assumes OldParent is a DataItem; any other type throws a
                        // NullReferenceException.
                        Uri oldParentUrl = (OldParent as DataItem).OldUrl;
                        bool oldPathInRecycleBin = RecycleBin.IsInRecycleBin(oldParentUrl);
                        string oldPath = oldPathInRecycleBin ? RecycleBin.DisplayName : oldParentUrl.ToString();

                        Uri parentUrl = Parent.Url;
                        bool newPathInRecycleBin = RecycleBin.IsInRecycleBin(parentUrl);
                        string path = newPathInRecycleBin ? RecycleBin.DisplayName : parentUrl.ToString();

                        string description = string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.Data.Properties.Resources.ObjectAuditTrailMoveDescription, oldPath, path);

                        moveAuditTrailEntry = new SharedItemAuditTrailEntry(ItemOperation.Moved, CombineWithItemAuditTrailMetaData(description), auditTrailItemType);
                        moveAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation1));

                        foreach (SharedItemAuditTrailEntryRelation parentRelation in parentRelations)
                        {
                            moveAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation));
                        }

                        if (parentRelation2 != null)
                        {
                            moveAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation2));
                        }

                        foreach (SharedItemAuditTrailEntryRelation oldParentRelation in oldParentRelations)
                        {
                            moveAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(oldParentRelation));
                        }

                        if (oldParentRelation1 != null)
                        {
                            moveAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(oldParentRelation1));
                        }

                        if (newPathInRecycleBin)
                        {
                            // save recycle bin on my new path
                            IParentItem recycleBinFolder = RecycleBin.GetRecycleBinFolder(Parent.DataSource);

                            string newRecycleBinPath = CreateAuditTrailRelationPath(Parent);
                            SharedItemAuditTrailEntryRelation newParentRelation = new SharedItemAuditTrailEntryRelation(recycleBinFolder, newRecycleBinPath);
                            moveAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(newParentRelation));
                        }

                        if (oldPathInRecycleBin)
                        {
                            // save recycle bin on my old path
                            IParentItem recycleBinFolder = RecycleBin.GetRecycleBinFolder(oldParent.DataSource);

                            string oldRecycleBinPath = CreateOldAuditTrailRelationPath(oldParent);
                            SharedItemAuditTrailEntryRelation oldParentRelation = new SharedItemAuditTrailEntryRelation(recycleBinFolder, oldRecycleBinPath);
                            moveAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(oldParentRelation));
                        }
                    }
                    else if (OldIndex != -1)
                    {
                        int index = ContainingList.IndexOf(this);
                        int oldIndex = OldIndex;

                        if (index != oldIndex)
                        {
                            // fix ch-44284: Only show a move position operation if someone
                            // has changed the position
                            string description = string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.Data.Properties.Resources.ObjectAuditTrailMovePositionDescription, OldIndex + 1, index + 1);

                            moveAuditTrailEntry = new SharedItemAuditTrailEntry(ItemOperation.Moved, CombineWithItemAuditTrailMetaData(description), auditTrailItemType);
                            moveAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation1));

                            // Add the parent relations, too; without them there is no way to find
                            // the correct parent
                            foreach (SharedItemAuditTrailEntryRelation parentRelation in parentRelations)
                            {
                                moveAuditTrailEntry.Relations.Add(new SharedItemAuditTrailEntryRelation(parentRelation));
                            }
                        }
                    }

                    if (moveAuditTrailEntry != null)
                    {
                        auditTrailEntries.Add(moveAuditTrailEntry);
                    }
                }
            }

            return auditTrailEntries;
        }

        /// <summary>
        /// Subclasses may override this to suppress or allow Deleted entries. The default requires
        /// a valid, undeleted old parent that is not the data source host.
        /// </summary>
        protected virtual bool ShowAuditTrailEntriesOnDelete()
        {
            IParentItem oldParent = OldParent;

            return OldParentIsValid && oldParent != null && !oldParent.Deleted && !(oldParent is IDataSourceHost);
        }

        /// <summary>
        /// Appends the item's audit trail metadata to the description when a subclass provides it.
        /// The base class provides none, so the text is returned unchanged.
        /// </summary>
        private string CombineWithItemAuditTrailMetaData(string description)
        {
            ItemAuditTrailMetaData itemAuditTrailMetaData = this.GetItemAuditTrailMetaData();
            if (itemAuditTrailMetaData != null)
            {
                description = ItemAuditTrailMetaData.CombineTextWithMetaData(description, itemAuditTrailMetaData);
            }

            return description;
        }
        protected virtual ItemAuditTrailMetaData GetItemAuditTrailMetaData()
        {
            return null;
        }
        #endregion

        // Walk up the hierarchy until we find a root for this versioned item;
        // Start with the parent as we don't care if this is typeVersioned
        internal IList<IDataItem> GetVersionedAncestors()
        {
            var ancestors = new List<IDataItem>();

            // walk the ancestors where the versioning flags are concerned (need the active item as there may be an original as well
            DataItem ancestor = this;
            while (ancestor != null && ancestor.HasVersioningAncestor)
            {
                ancestor = ancestor.Parent as DataItem;

                if (ancestor != null && ancestor.IsTypeVersioned)
                {
                    ancestors.Add(ancestor);
                }
            }

            return ancestors;
        }

        /// <summary>
        /// Same walk over the former hierarchy. At each step the old parent is used when it is
        /// valid, and the current parent otherwise.
        /// </summary>
        internal IList<IDataItem> GetOldVersionedAncestors()
        {
            var ancestors = new List<IDataItem>();

            // walk the ancestors where the versioning flags are concerned (need the active item as there may be an original as well
            DataItem ancestor = this;
            while (ancestor != null && ancestor.HadVersioningAncestor)
            {
                if (ancestor.OldParentIsValid)
                {
                    ancestor = ancestor.OldParent as DataItem;
                }
                else
                {
                    ancestor = ancestor.Parent as DataItem;
                }

                if (ancestor != null && ancestor.IsTypeVersioned)
                {
                    ancestors.Add(ancestor);
                }
            }

            return ancestors;
        }

        /// <summary>
        /// Makes this item's data match oldVersion. Nothing happens unless this is a resurrection
        /// or the version numbers differ. FixRevertedItem runs in every case that does not throw.
        /// </summary>
        internal virtual void RevertInternal(IDataItem oldVersion, PairPredicate<IDataItem> revertChild, bool resurrection)
        {
            if (oldVersion == null)
                throw new ArgumentNullException("oldVersion");
            if (revertChild == null)
                throw new ArgumentNullException("revertChild");

            // Only revert if there is an actual data difference
            if (resurrection || VersionNumber != oldVersion.VersionNumber)
            {
                // Existing data is dropped before cloning. On failure it is dropped again, so no
                // half-cloned data stays loaded.
                DisposeData();
                try
                {
                    // Now that everything is loaded we need to copy its attributes to this node.
                    if (IsTypeVersioned)
                    {
                        // Revert the data itself
                        CloneData(oldVersion);

                        // Just in case the item are children of an instrument (shouldn't happen) - rawdata items have no changes
                        SetChanged();
                    }

                    // We only need to set the name if our parent isn't in a revert
                    // We don't check the revert bit as its not applied until after the top node is committed
                    DataItem parent = this.Parent as DataItem;
                    // Under a reverting parent, the name is left as it is. Version reverted is set
                    // on the top node only after it is committed, so the flag is read directly
                    // rather than through a revert check.
                    bool revertingParent = (parent != null && parent.VersionReverted);

                    //Name comparisons should be ordinal by nature for speed and for the bug we are trying to fix
                    if (!revertingParent && 0 != string.CompareOrdinal(Name.ToUpperInvariant(), oldVersion.Name.ToUpperInvariant()))
                        Name = oldVersion.Name;

                    // Only type-versioned items are marked as reverted. That mark drives the
                    // revert description in the Updated audit trail entry.
                    if (IsTypeVersioned)
                    {
                        VersionReverted = true;
                        VersionRevertedTo = oldVersion.VersionNumber;
                    }
                }
                catch
                {
                    DisposeData();
                    throw;
                }
            }

            FixRevertedItem();
        }

        /// <summary>
        /// Brings a deleted item back under the given parent with the content of oldVersion. The
        /// transaction numbers are carried over from the old instance. oldVersion must be a
        /// DataItem, or the cast throws.
        /// </summary>
        internal virtual void ResurrectItem(IDataItem oldVersion, PairPredicate<IDataItem> revertChild, IParentItem parent)
        {
            if (oldVersion == null)
                throw new ArgumentNullException("oldVersion");
            if (revertChild == null)
                throw new ArgumentNullException("revertChild");
            if (parent == null)
                throw new ArgumentNullException("parent");

            // Deleted is cleared first. On failure it is not reset, but the catch detaches the
            // parent.
            Deleted = false;
            try
            {
                // Fully load the previous version.
                DisposeData();
                CreateData();

                // Even if we were deleted, we are still using the container list of our new parent - this is placed on the undeleted commit list
                Parent = parent;

                // Reset after assigning the parent because the latter will set it, too.
                Moved = false;

                RevertInternal(oldVersion, revertChild, true);

                // When we resurrect an item we need to copy over log records to the new instance.
                DataItem oldData = (DataItem)oldVersion;
                LastTransactionNumber = oldData.LastTransactionNumber;
                LastReloadTransactionNumber = oldData.LastReloadTransactionNumber;
            }
            catch
            {
                // Remove the reference again and dispose any data so we don't appear in our parent's list.
                // Otherwise object would return true to Deleted (!Inserted && !Moved && !Updated), without actually
                // being deleted.
                Parent = null;
                DisposeData();
                throw;
            }
        }

        #region Caching related members
        CacheItemKey ICacheable.CacheKey
        {
            get
            {
                return CacheKey;
            }
        }

        internal CacheItemKey CacheKey
        {
            get { return m_CacheItemKey; }
        }

        /// <summary>
        /// Attempts to link this item to the cache instance's item audit trail. If there is no audit trail loaded for
        /// this instance, it will not be linked. In this case, the other instance within the cache must load their
        /// audit trail and then LinkCachedAuditTrailInternal() to establish the link. This insures that all instances
        /// in the cache point to the exact same list instances.
        /// </summary>
        /// <returns>
        /// True: at least one cached instance's audit trail was established. This should mean that all cache instances are pointing
        /// to the same list instance for their audit trail list.
        /// False: no cached instances had their audit trail loaded, so none are linked.
        /// </returns>
        internal bool LinkToCachedAuditTrail()
        {
            // Only the first cached version is checked, because of the break below. All cached
            // instances are expected to share one list, so the first one decides.
            foreach (IDataItem o in Cache.GetCachedItemVersions(Id))
            {
                var dataItem = o as DataItem;

                // if the audit trail is loaded for this item, the lazy load logic has bypassed the fetch operation
                // so this cached item will not have an audit trail referenced. By Linking this instance, we ensure
                // the found instance of the item will continue to populate it's audit trail.
                if (dataItem.ItemAuditTrailLoaded)
                {
                    // Both the internal list and its read-only view are shared by reference, so
                    // later entries become visible to every linked instance.
                    m_ItemAuditTrailInternal = dataItem.ItemAuditTrailInternal;
                    m_ItemAuditTrail = dataItem.ItemAuditTrail;

                    // because we're not actually fetching the data for this item now (oversight of the lazy
                    // loading logic if the _xxx != null then exit)
                    return true;
                }

                break;
            }

            return false;
        }

        /// <summary>
        /// Points every cached version of this id at the same audit trail lists. The cast assumes
        /// every cached object is a DataItem.
        /// </summary>
        internal void LinkCachedItemsToAuditTrail(IList<IItemAuditTrailEntry> itemAuditTrailInternal, ReadOnlyCollection<IItemAuditTrailEntry> itemAuditTrail)
        {
            foreach (IDataItem o in Cache.GetCachedItemVersions(Id))
            {
                var dataItem = o as DataItem;

                dataItem.LinkToAuditTrail(itemAuditTrailInternal, itemAuditTrail);
            }
        }

        internal void LinkToAuditTrail(IList<IItemAuditTrailEntry> itemAuditTrailInternal, ReadOnlyCollection<IItemAuditTrailEntry> itemAuditTrail)
        {
            m_ItemAuditTrailInternal = itemAuditTrailInternal;
            m_ItemAuditTrail = itemAuditTrail;
        }

        /// <summary>
        /// Clears the references; the audit trail is reloaded on next access.
        /// </summary>
        internal void UnloadAuditTrail()
        {
            m_ItemAuditTrailInternal = null;
            m_ItemAuditTrail = null;
        }
        #endregion

        #region Hash related members
        // Get the version info of the item; If the item isn't loaded or the the list is outdated reload it and device as much information as possible
        // from the item defaults.
        [ForwardNestedChangedEvents(false)]
        internal ReadOnlyCollection<IDataItemVersionInfo> FullVersionInfoList
        {
            // The outdated check runs first so that a stale transaction throws before any load is
            // attempted.
            get
            {
                CheckIfOutdated();
                if (!VersionInfoListLoaded)
                {
                    // Load the value and ignore the return value. We already have it from the cache. It doesn't hurt to cache again :)
                    LoadVersionInfoList();
                }
                return m_FullVersionInfoList;
            }
        }

        // Returns true if the version info list was loaded now or in the past.
        internal bool VersionInfoListLoaded
        {
            get
            {
                return m_VersionInfoList != null;
            }
        }

        // Retrieves this (and only this) item's pre-fetched data (working for child folders only)
        internal PreFetchedData PreFetchedData
        {
            get
            {
                return m_PreFetchedData;
            }
            set
            {
                m_PreFetchedData = value;
            }
        }

        internal bool PreFetchedDataLoaded
        {
            get
            {
                return m_PreFetchedData != null;
            }
        }

        //
        //  Called automatically from OnCommitted, but also directly from ESig scenarios.
        //
        //  Distributes any exceptions encountered to the caller (ESig scenario), instead of wrapping as inner exception of CommitException.
        //
        internal bool UpdateVersionedDataHash(ElectronicSignatureProgressCallback progressCallback)
        {
            SetChanged(); //  update version
            CacheTransaction tx = CacheTransaction;
            s_HashLog.DebugFormat("{0} Updating DataHash for {1}", DateTime.Now, this);
            bool result;
            using (new RawFileOperationScope())
            {
                result = HashComponent.UpdateVersionedDataHashImplementation(this, HashOperationContext.ForSubmit(), progressCallback, tx);
            }
            HashUpdated = true;
            return result;
        }

        internal void UpdateVersionedDataHashOnCommit(ITransactionLogEntry currentLogicalTransaction)
        {
            HashComponent.UpdateVersionedDataHashOnCommitImplementation(this, HashOperationContext.ForSubmit(), currentLogicalTransaction);
        }

        internal void UpdateCumulativeVersionHash()
        {
            HashComponent.UpdateCumulativeVersionHashImplementation(this, HashOperationContext.ForSubmit());
        }

        internal void UpdateItemHash(ITransactionLogEntry currentLogicalTransaction, IDictionary<IDataItem, List<ItemAuditTrailEntry>> newAuditTrailEntries)
        {
            s_HashLog.DebugFormat("{0} Updating ItemHash for {1}", DateTime.Now, this);
            HashComponent.UpdateItemHashImplementation(this, HashOperationContext.ForSubmit(), currentLogicalTransaction, newAuditTrailEntries);
        }

        /// <summary>
        /// The returned list is always empty. Errors thrown by the implementation propagate to the
        /// caller. The progress callback is forwarded only for non-null items.
        /// </summary>
        internal ICollection<Exception> VerifyHash(Version productVersion, Version serverVersion, ElectronicSignatureProgressCallback progressCallback)
        {
            ElectronicSignatureProgressCallback wrappedCallback = null;

            List<Exception> errors = new List<Exception>();

            s_HashLog.DebugFormat("{0} Verifying {1}. Submitted with {2};{3}", DateTime.Now, this, productVersion, serverVersion);
            using (new RawFileOperationScope())
            {
                HashComponent.VerifyHashImplementation(this, productVersion, serverVersion,  wrappedCallback ?? (wrappedCallback = (currentItem, itemsProcessed) =>
                {
                    return progressCallback == null || currentItem == null || progressCallback(currentItem, itemsProcessed);
                }));
            }
            return errors;
        }

        /// <summary>
        /// Snapshots a loader delegate for each unloaded child before invoking any of them. Loading
        /// changes UnloadedChildren, so the collection must not be enumerated while the loads run.
        /// Assumes Count matches the number of elements the enumerator yields.
        /// </summary>
        internal virtual IEnumerable<DataItem> EnumerateChildrenForHash()
        {
            IEnumerator<IDataItem> enumerator = UnloadedChildren.GetEnumerator();
            IDataItem child = enumerator.MoveNext() ? enumerator.Current : null;

            var unloadedChildren = new Action<DataItem>[UnloadedChildren.Count];
            for (int i = 0; i < unloadedChildren.Length; i++)
            {
                IDataItem dataItem = child;
                Trace.Assert(dataItem != null);
                unloadedChildren[i] = ((DataItem)dataItem).LoadForOperation;
                if (enumerator.MoveNext())
                    child = enumerator.Current;
                else
                    child = null;
            }


            foreach (var child1 in unloadedChildren)
            {
                child1(this);
            }
            return ForceLoadedChildren;
        }

        /// <summary>
        /// When verifying, the type version is written only for hashes made with a method older
        /// than VersioningSupport, matching how those hashes were created. When writing, the writer
        /// is forced to at least VersioningSupport.
        /// </summary>
        internal virtual void WriteDataToHashStream(IHashWriter writer)
        {
            CheckItemCompatibilityForHash();

            bool isStrongHash = (writer.Options & HashWriterOptions.StrongHashAlgorithm) != HashWriterOptions.None;
            Version itemVersion = GetCurrentTypeVersion(isStrongHash);

            if (writer.IsVerifying)
            {
                if (writer.Method < ItemHashMethodDetails.VersioningSupport.Method)
                    writer.WriteVersion(itemVersion);

            }
            else
            {
                // Note: It's currently (2012-06) not possible to write a container with a version older than NoEscapedNameInHash (yet
                // newer than Default). That's why we don't add an option for making WriteVersion skip writing the version for container nodes
                // when the version reflects a legacy behavior (in fact, any legacy behavior can be covered this way).
                writer.NeedAtLeast(ItemHashMethodDetails.VersioningSupport.Method);
            }
        }

        internal virtual void WriteVersionedDataToHashStreamOnCommit(IHashWriter writer, ITransactionLogEntry currentLogicalTransaction)
        {
            CheckItemCompatibilityForHash();
        }

        protected virtual Version GetCurrentTypeVersion(bool forSignatureHash)
        {
            return CurrentTypeVersion;
        }

        internal virtual void WriteUnversionedDataToHashStream(IHashWriter writer)
        {
            CheckItemCompatibilityForHash();
        }

        /// <summary>
        /// Throws DataCompatibilityException when this data layer version may not submit a hash for
        /// the item's type version. If no specific message is available, a generic one naming the
        /// URL and the required version is used.
        /// </summary>
        private void CheckItemCompatibilityForHash()
        {

            DataSource ds = (DataSource)this.DataSource;
            DbConnectionAdapter dbconn = (DbConnectionAdapter)ds.ConnectionAdapter;
            VersionCompatibilityManager compatibilityManager = dbconn.ApplicationCompatibilityManager;

            Version itemVersion = this.CurrentTypeVersion;
            Version productVersion = Brimerel.Chromeleon.ProductInfo.DataLayerVersion;

            if (!IsOperationCompatible(itemVersion, productVersion, VersionCompatibilityOperations.HashSubmit, compatibilityManager, out Version requiredVersion, out string message))
            {
                if (String.IsNullOrEmpty(message))
                {
                    message = String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotHashAppIncompatibleItemVersion, Url, requiredVersion);
                }
                throw new DataCompatibilityException(message);
            }
        }

        private bool IsOperationCompatible(Version itemVersion, Version referenceVersion, VersionCompatibilityOperations operation, VersionCompatibilityManager compatibilityManager, out Version requiredVersion, out String message)
        {
            ItemTypeId typeId = Common.ItemTypeCollection.KnownTypes[GetType()].ItemTypeId;

            VersionCompatibilityOperations compat = compatibilityManager.GetCompatibility(typeId, itemVersion, referenceVersion);

            // The operation is allowed only if all of its flag bits are in the compatibility set.
            if ((compat & operation) != operation)
            {
                requiredVersion = compatibilityManager.GetRequiredReferenceVersion(typeId, itemVersion, referenceVersion, operation);
                message = compatibilityManager.GetRequiredReferenceVersionMessage(typeId, itemVersion, referenceVersion, operation);
                return false;
            }
            else
            {
                requiredVersion = null;
                message = null;
                return true;
            }
        }
        #endregion

        #region Workaround methods
        internal virtual bool NameContributesToParentHash { get { return true; } }

        internal virtual bool ModifiesVersionedHashOnCommit { get { return false; } }

        /// <summary>
        /// Renames apply to all versions for unversioned types, and for items with no versioned
        /// ancestor.
        /// </summary>
        internal virtual bool RenamingAffectsAllVersions
        {
            get
            {
                return !IsTypeVersioned || !HasVersioningAncestor;
            }
        }

        internal virtual bool RenamingIsNotLogicalUpdate
        {
            get
            {
                return false;
            }
        }

        internal virtual bool ForceUnversionedUpdate
        {
            get
            {
                return false;
            }
        }

        internal virtual bool DoNotChangeLastUpdate
        {
            get
            {
                return false;
            }
        }

        internal bool TreatCopyAsNewItem
        {
            get
            {
                return !ShowCopyAuditTrailEntries;
            }
        }

        internal virtual IDictionary<CopiedItemPath, IList<string>> GetRawFileIds(CopiedItemPath basePath)
        {
            return new Dictionary<CopiedItemPath, IList<string>>();
        }
        #endregion

        #region Methods for persistence management
        internal virtual HashSet<CopiedItemPath>  GetRawDataItemKeys(CopiedItemPath basePath)
        {
            return new HashSet<CopiedItemPath>();
        }

        internal void DeleteKeepRawData( HashSet<CopiedItemPath> rawDataItemsToKeep)
        {
            RawDataItemsToKeep = rawDataItemsToKeep;
            Delete();
        }

        /// <summary>
        /// Copies all versions of this item, with every child included, into parent under the same
        /// name. Copy options are recorded only when a copy was produced; result may be null.
        /// </summary>
        internal IDataItem CopyToAttachRawData(IParentItem parent, CopyOptions copyOptions, IDictionary<CopiedItemPath, IList<string>> rawFileIds, CopyProgressCallback progressCallback)
        {
            CopyAborted copyAborted = new CopyAborted();
            DataItem result;
            using (RawFileOperationScope rawFileOperationScope = new RawFileOperationScope())
            {
                result = CopyVersions(parent, Name, delegate(IDataItem child)
                {
                    return true;
                }, false, rawFileIds, CopiedItemPath.Empty, null, progressCallback, copyAborted);
                if (result != null)
                {
                    result.CurrentCopyOptions = copyOptions;
                }
            }
            return result;
        }
        #endregion

        #region Properties for persistence management
        internal int RelativeIdInternal
        {
            get { return GetRelativeId(true); }
            set { m_RelativeId = value; }
        }

        internal int GetRelativeId(bool checkIfOutdated)
        {
            if (checkIfOutdated)
            {
                CheckIfOutdated();
            }

            return m_RelativeId;
        }

        internal Guid CopiedIdInternal
        {
            get
            {
                this.RecentlyAccessed = true;
                return m_CopiedId;
            }
            set { m_CopiedId = value; }
        }

        /// <summary>
        /// Built recursively from the root with "/" separators. The extension is appended only when
        /// it is not empty, for example "A/B/name.ext". Assumes every parent is a DataItem.
        /// </summary>
        internal virtual string Path
        {
            get
            {
                string result = Parent == null ? string.Empty : ((DataItem)Parent).Path + "/";
                return result + EscapedName + (this.Extension == string.Empty ? string.Empty : "." + this.Extension);
            }
        }
        #endregion

        #region methods to support integration with instrument method LM's?/??
        //no way around this, instrument methods store the update count in the cache but methods don't call in to
        //the cache because they do not reference DataSource/ItemCache internally
        internal int IndexCache
        {
            get { return m_IndexCache; }
            set { m_IndexCache = value; }
        }
        #endregion

        #region Transaction Logging members

        internal ICollection<ITransactionLogEntry> GetReferencedTransactions(bool includeAuditTrail)
        {
            return GetReferencedTransactionsImpl(includeAuditTrail).Values;
        }
        #endregion
    }
}
