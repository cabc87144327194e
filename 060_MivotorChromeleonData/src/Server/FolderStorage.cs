/*
 * Base storage for container items that carry an access control list, such as groups and vaults.
 * Each item's ACL entries are kept in an AccessControlStorage beside the container data. Inserts
 * write the items through the base and then their ACLs. SaveAccessControl replaces one item's
 * whole list and stamps the item as updated. Deletes clear ACL entries before the base removes the
 * items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Abstract base class implementing the storage functionality for access-controlled chromatographic items like groups and vaults.
	/// </summary>
    internal abstract class FolderStorage : ContainerStorage
    {
        protected FolderStorage(
            CommandManager commandManager,
            GeneralStorages commonStorages,
            DataItemStorages itemStorages,
            SimpleItemStorages simpleItemStorages,
            VersionCompatibility compatibility)
            : base(commandManager, commonStorages, itemStorages, simpleItemStorages, compatibility)
        {
            AccessControlStorage = new AccessControlStorage(commandManager);
        }

        // Wraps InsertItems for implementation of non-standard basic items, i.e. items that have more properties
        // than those in the item or version tables. Classes derived from this class must call this function to insert access
        // controlled items.
        public override void InsertItemsSpecial(IList<ItemTransferData> items, Dictionary<Guid, IList<VersionTransferData>> versions, Version schemaVersion)
        {
            // Works on a copy, so the caller's list object is passed to neither the base call nor
            // the cast.
            var itemList = items.ToList();

            base.InsertItemsSpecial(itemList, versions, schemaVersion);

            // Cast throws InvalidCastException if any item is not a FolderTransferData.
            var folders = itemList.Cast<FolderTransferData>().ToList();

            var acl = new Dictionary<Guid, IEnumerable<AccessControlEntryData>>();

            foreach (var folder in folders)
            {
                // Copies each folder's entries into its own list. A null AccessControlList throws
                // ArgumentNullException here.
                var folderAccessControlList = new List<AccessControlEntryData>(folder.AccessControlList);

                // Dictionary.Add throws on a repeated Id, so two folders with the same Id in one
                // call fail before any ACL is written.
                acl.Add(folder.Id, folderAccessControlList);
            }

            // All folders' ACLs are written in one call, after the base has inserted the items.
            AccessControlStorage.Insert(acl);
        }

        /// <summary>
        /// Replaces rather than merges. With an empty acl the item ends up with no entries. Both
        /// null checks run before anything is changed.
        /// </summary>
        public void SaveAccessControl(Guid itemId, IEnumerable<AccessControlEntryData> acl, SaveOperationContext context)
        {
            if (acl == null)
            {
                throw new ArgumentNullException("acl");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Deleting first means the insert cannot leave old and new entries side by side for
            // this item.
            AccessControlStorage.Delete(new[] { itemId });
            AccessControlStorage.Insert(new Dictionary<Guid, IEnumerable<AccessControlEntryData>>() { { itemId, acl } });

            // Records the update in the common storage with the caller's context, so an ACL change
            // counts as an item update.
            CommonStorage.SetLastItemUpdate(new[] { itemId }, context, true, true);
        }

        protected override void DeleteItem(Guid itemId, Version schemaVersion)
        {
            // The item's ACL entries are removed before the base deletes the item.
            AccessControlStorage.Delete(new[] { itemId });
            base.DeleteItem(itemId, schemaVersion);
        }

        protected override IEnumerable<RawFileIdentity> DeleteAllVersionsRecursivelyByContainer(
            ItemRecord item,
            string contextItem,
            IList<CopiedItemPath> rawDataToKeep,
            int attempt,
            Version schemaVersion,
            ApplicationHint applicationHint)
        {
            var result = new List<RawFileIdentity>();

            // Collects the item's versions recursively and derives the parent items from them;
            // each parent item is then deleted with all its versions.
            IEnumerable<VersionRecord> parents = ItemInfoTools.GetVersionsRecursively(item.Id, true, schemaVersion);
            var parentItems = ItemInfoTools.GetParentItems(parents, false);

            // Parent items are processed in the reverse of the order GetParentItems returns them.
            foreach (var parentItem in parentItems.Reverse()) 
            {
                result.AddRange(DeleteAllVersionsRecursively(parentItem,
                                                             contextItem,
                                                             rawDataToKeep,
                                                             attempt,
                                                             schemaVersion,
                                                             applicationHint)
                               );
            }
         
            // Raw file identities from every deleted parent item, concatenated in processing
            // order.
            return result;
        }

        protected override void DeleteItemsSpecial(ICollection<Guid> itemIds, Version schemaVersion)
        {
            // Bulk form of DeleteItem: ACL entries for all ids go first, then the base deletion.
            AccessControlStorage.Delete(itemIds);
            base.DeleteItemsSpecial(itemIds, schemaVersion);
        }

        /// <summary>
        /// Created once in the constructor and shared by every insert, save and delete path above.
        /// </summary>
        private AccessControlStorage AccessControlStorage { get; set; }
    }
}
