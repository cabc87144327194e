using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Properties;
using Mivotor.Chromeleon.Data.Server.Replication;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Manipulates save commands.
    /// </summary>
    public static class SaveCommandTransformations
    {
        static readonly IdentityDataMapper s_IdentityMapper = new IdentityDataMapper();

        /// <summary>
        /// Inserts the current transactions' log, user identity, and audit trail data.
        /// </summary>
        /// <param name="cmd">The save command.</param>
        /// <param name="comment">The transaction comment.</param>
        /// <param name="clientComputer">The client computer.</param>
        /// <returns>A reference to the constructed transaction log entry.</returns>
        public static TransactionLogData SetCurrentTransaction(this SaveCommand cmd, string comment = "", string clientComputer = "")
        {
            if (cmd == null) throw new ArgumentNullException("cmd");
            if (comment == null) throw new ArgumentNullException("comment");
            if (clientComputer == null) throw new ArgumentNullException("clientComputer");

            var user = LogonData.LoggedOnUser;
            if (cmd.Identities.All(ident => ident.Id != user.Id))
            {
                cmd.Identities.Add(s_IdentityMapper.ObjectToTransfer(user));
            }

            if (string.IsNullOrEmpty(clientComputer))
            {
                clientComputer = Dns.GetHostName();
            }

            var log = new TransactionLogData
                          {
                              Id = Guid.NewGuid(),
                              Number = -1,
                              UserId = user.Id,
                              StartTime = DateTimeOffset.Now,
                              Duration = TimeSpan.Zero,
                              Comment = comment,
                              DataVaultName = string.Empty,
                              ClientComputer = clientComputer
                          };

            cmd.CurrentTransactionLog = log;

            foreach (var entry in cmd.ObjectAuditTrailEntries)
                if (entry.TransactionId == Guid.Empty)
                    entry.TransactionId = log.Id;

            return log;
        }

        public static IDictionary<Guid, Guid> PrepareForInsert(this SaveCommand cmd, Guid parentId, DataAuditTrailInfoForInsert auditTrailInfo,
            IEnumerable<Guid> existingCopiedIds, IEnumerable<int> existingRelativeIds, bool parentIsVersioned)
        {
            if (cmd == null)
                throw new ArgumentNullException("cmd");

            if (parentId == Guid.Empty)
                throw new ArgumentException();

            if (auditTrailInfo == null)
                throw new ArgumentNullException("auditTrailInfo");

            switch (auditTrailInfo.Operation)
            {
                case ItemOperation.Restore:
                case ItemOperation.Move:
                case ItemOperation.Copy:
                case ItemOperation.Insert:
                case ItemOperation.Restructure:
                case ItemOperation.Import:
                case ItemOperation.BackupRestore:
                    break;
                default:
                    throw new ArgumentException();
            }

            if (parentIsVersioned)
            {
                // Remove any old (invalidated) version data.  We can't have invalidated versions for an object that has never 
                // existed.  As we save old versions of children when the parent is moved, this would otherwise happen if we insert 
                // a node that used to exist as a child of the new parent.
                var removedVersions = new HashSet<Guid>();
                // Walk backwards so that RemoveAt does not shift the entries still to be visited.
                for (var i = cmd.VersionData.Count - 1; i >= 0; i--)
                {
                    var version = cmd.VersionData[i];
                    // Both 0 and FinalTransactionNumber mean "not invalidated"; any other value
                    // marks a historical version that is dropped here.
                    if (version.InvalidateTransactionNumber != TransactionConstants.FinalTransactionNumber && version.InvalidateTransactionNumber != 0)
                    {
                        removedVersions.Add(version.ItemId);
                        cmd.VersionData.RemoveAt(i);
                    }
                }
                for (var i = cmd.LogicalVersionData.Count - 1; i >= 0; i--)
                {
                    var version = cmd.LogicalVersionData[i];
                    if (version.InvalidateTransactionNumber != TransactionConstants.FinalTransactionNumber && version.InvalidateTransactionNumber != 0)
                    {
                        cmd.LogicalVersionData.RemoveAt(i);
                    }
                }

                foreach (var version in cmd.VersionData)
                {
                    // Reset transaction fields so they will be filled in by SaveCommandExecuter.
                    version.CreateTransactionNumber = 0;
                    version.CreateTransactionLogId = Guid.Empty;
                    version.CreateTransactionNumber70 = 0;
                    version.InvalidateTransactionNumber = 0;
                    version.InvalidateTransactionLogId = Guid.Empty;
                    version.InvalidateTransactionNumber70 = 0;
                }
                foreach (var version in cmd.LogicalVersionData)
                {
                    // Reset transaction fields so they will be filled in by SaveCommandExecuter.
                    version.CreateTransactionNumber = 0;
                    version.CreateTransactionLogId = Guid.Empty;
                    version.CreateTransactionNumber70 = 0;
                    version.InvalidateTransactionNumber = 0;
                    version.InvalidateTransactionLogId = Guid.Empty;
                }

                // Remove old version data that has been invalidated inside this transaction.  We can't end up with both
                // versions IN the transaction that we're inserting, and versions OUT of the transaction.
                // When an item is moved, we save back versions for the children, but we are also inserting them, so only
                // the new version should appear.  However, the old version of the parent should be present.
                for (var i = cmd.VersionData.Count - 1; i >= 0; i--)
                {
                    var version = cmd.VersionData[i];
                    removedVersions.Remove(version.ItemId);
                }
                for (var i = cmd.LogicalVersionData.Count - 1; i >= 0; i--)
                {
                    var version = cmd.LogicalVersionData[i];
                    removedVersions.Remove(version.ItemId);
                }

                // Remove old regular data (non-version) data as well.
                for (var i = cmd.ItemData.Count - 1; i >= 0; i--)
                {
                    var item = cmd.ItemData[i];
                    if (removedVersions.Contains(item.Id))
                        cmd.ItemData.RemoveAt(i);
                }

                // Remove the item transaction options for removed versions.
                foreach (var id in removedVersions)
                {
                    cmd.ItemTransactionOptions.Remove(id);
                }
            }

            // Create new transaction options for the inserted versions.
            var itemInfo = new Dictionary<Guid, Tuple<Guid, ItemTypeId, string>>();
            foreach (var data in cmd.ItemData)
            {
                var options = new ItemTransactionOptions
                    {
                        Insert = true,
                        MustBeSaved = true,
                        SetChildrenUpdatedTxnNo = true,
                        SetUpdatedTxnNo = true,
                        SetUpdatedExclusivelyTxnNo = true
                    };
                cmd.ItemTransactionOptions[data.Id] = options;

                string itemName = null;
                // Ordered types are named by their relative id, using the invariant culture so the
                // path does not depend on locale. Unordered types get their name from the version
                // data below.
                if (ItemTypeInfoCollection.Types[data.TypeId].IsOrdered)
                {
                    itemName = data.RelativeId.ToString(CultureInfo.InvariantCulture);
                }

                itemInfo.Add(data.Id, new Tuple<Guid, ItemTypeId, string>(data.ParentId, data.TypeId, itemName));
            }

            // The first pass prefers the name of a current version. The second pass fills names
            // still missing from any version, including historical ones.
            foreach (var version in cmd.VersionData)
            {
                if (version.InvalidateTransactionNumber == 0 ||
                    version.InvalidateTransactionNumber == TransactionConstants.FinalTransactionNumber)
                {
                    Tuple<Guid, ItemTypeId, string> id;
                    if (itemInfo.TryGetValue(version.ItemId, out id))
                    {
                        if (id.Item3 == null)
                        {
                            itemInfo[version.ItemId] = new Tuple<Guid, ItemTypeId, string>(id.Item1, id.Item2, version.Name);
                        }
                    }
                }
            }

            foreach (var version in cmd.VersionData)
            {
                Tuple<Guid, ItemTypeId, string> id;
                if (itemInfo.TryGetValue(version.ItemId, out id))
                {
                    if (id.Item3 == null)
                    {
                        itemInfo[version.ItemId] = new Tuple<Guid, ItemTypeId, string>(id.Item1, id.Item2, version.Name);
                    }
                }
            }

            // Update transaction options for the old parent.  Don't overwrite existing values, which
            // might have come from deleting the first child.
            ItemTransactionOptions parentOptions;
            // Existing parent options are reused rather than replaced, so flags already set, for
            // example by a delete in this command, survive.
            if (!cmd.ItemTransactionOptions.TryGetValue(parentId, out parentOptions))
            {
                parentOptions = new ItemTransactionOptions();
                cmd.ItemTransactionOptions[parentId] = parentOptions;
            }

            parentOptions.SetLastUpdateTxn = true;
            parentOptions.SetUpdatedTxnNo = true;
            parentOptions.ChildrenChanged = true;
            parentOptions.NewLogicalVersion = parentIsVersioned;

            if (parentIsVersioned)
            {
                var versionData = new LogicalVersionTransferData { ItemId = parentId };
                cmd.LogicalVersionData.Add(versionData);
            }


            // Insert here is NOT recursive.  If children depend on us, we expect them to have us
            // as their parent ID, but they will usually refer to their versioned parent as their
            // parent ID instead.  Change those to only go one level deep.  When they are inserted
            // they will update their own versioned parents.  We must NOT decrement version numbers
            // or update time-stamps on anything but the objects defined within the save command.
            foreach (var item in cmd.ItemData)
            {
                // Items whose parent is not itself in the command are the top-level inserted
                // items; they are reattached directly under parentId.
                if (!itemInfo.ContainsKey(item.ParentId))
                {
                    item.ParentId = parentId;
                    ItemTransactionOptions options;
                    if (cmd.ItemTransactionOptions.TryGetValue(item.Id, out options))
                    {
                        options.HasVersionedAncestor = parentIsVersioned;
                    }
                }
            }

            // create audit trail records
            var pathPrefix = new Dictionary<Guid, string>();
            var resultCache = new Dictionary<Guid, Tuple<bool, string>>();
            foreach (var item in cmd.ItemData)
            {
                // This must run after the reparenting above, because the ancestor walk ends at
                // parentId, which is not in itemInfo. That yields an empty path and no versioned
                // ancestor for top-level items. GetAncestorInfo returns null for an id outside
                // itemInfo, which would fail on the next line.
                var itemInfoResult = GetAncestorInfo(resultCache, itemInfo, item.Id);
                var ancestorInfo = itemInfoResult.Item1;
                cmd.ItemTransactionOptions[item.Id].HasVersionedAncestor = ancestorInfo;

                pathPrefix[item.Id] = itemInfoResult.Item2;
            }

            foreach (var item in cmd.ItemData)
            {
                // Without a recursive audit trail, only top-level items get an entry; children are
                // covered by their ancestor's entry.
                if (!itemInfo.ContainsKey(item.ParentId) || auditTrailInfo.RecursiveAuditTrail)
                {
                    SharedAuditTrailTransferData entry = new SharedAuditTrailTransferData();

                    entry.Operation = auditTrailInfo.Operation;
                    entry.TransactionId = Guid.Empty;
                    entry.TransactionNumber = 0;
                    entry.TransactionNumber70 = -1;
                    entry.ItemType = item.TypeId;

                    string description = auditTrailInfo.Message;
                    string pathSuffix;
                    
                    // if OriginalUrl is set, TargetUrl should also be set.
                    if (auditTrailInfo.OriginalUrl != null && auditTrailInfo.TargetUrl != null && 
                        pathPrefix.TryGetValue(item.Id, out pathSuffix))
                    {
                        string originalUrl = auditTrailInfo.OriginalUrl + pathSuffix;
                        string targetUrl = auditTrailInfo.TargetUrl + pathSuffix;
                        // The message is a format string: {0} receives the original URL and {1}
                        // the target URL, each followed by the item's relative path.
                        description = string.Format(CultureInfo.CurrentCulture, description, originalUrl, targetUrl);
                    }
                    entry.Description = description;
                    

                    // Include the actual item that is being inserted/moved/copied.
                    var relation = new AuditTrailRelationTransferData();

                    relation.ItemId = item.Id;
                    relation.Number = -1;
                    relation.RelativePath = string.Empty;
                    entry.Relations.Add(relation);

                    // Include the path information for the actual item.
                    if (!itemInfo.ContainsKey(item.ParentId))
                    {
                        var itemVersion = cmd.VersionData.FirstOrDefault(v => (v.ItemId == item.Id) &&
                                                                              ((v.InvalidateTransactionNumber == TransactionConstants.FinalTransactionNumber) ||
                                                                               (v.InvalidateTransactionNumber == 0)));
                        if (itemVersion != null)
                        {
                            var extension = ItemTypeInfoCollection.Types[item.TypeId].Extension;
                            var quotedName = itemVersion.Name;
                            if (extension.Length > 0)
                            {
                                quotedName = quotedName + "." + extension;
                            }

                            // Only needed when not recursive.  Otherwise, parent item record will be inserted separately.
                            var parentRelation = new AuditTrailRelationTransferData();

                            parentRelation.ItemId = item.ParentId;
                            parentRelation.Number = -1;
                            parentRelation.RelativePath = UriExtensions.GetFriendlyEscapedItemName(quotedName);
                            entry.Relations.Add(parentRelation);
                        }
                    }

                    cmd.ObjectAuditTrailEntries.Add(entry);
                }
            }

            // This needs to lock both the old and new parents, so that the new parent can't be
            // deleted before this external insert is committed.  Locking the old parent prevents
            // the same object from being copied twice at the same time (to the same parent, anyway).
            cmd.LockOptions = GlobalWriteLockOptions.Shared;
            cmd.LockedItems.Add(parentId);

            // Determine new IDs for items (where needed) and keep track of what the IDs are.
            var itemIds = new Dictionary<Guid, Guid>();
            foreach (var data in cmd.ItemData)
            {
                ItemTransactionOptions options;
                if (cmd.ItemTransactionOptions.TryGetValue(data.Id, out options))
                {
                    if (options.Insert)
                    {
                        // Only items marked Insert get fresh ids, together with all their
                        // sub-items. The returned map goes from old id to new id.
                        itemIds[data.Id] = Guid.NewGuid();
                        if (data.SimpleItems != null)
                        {
                            foreach (var simple in data.SimpleItems)
                            {
                                itemIds[simple.Id] = Guid.NewGuid();
                            }
                        }
                    }
                }
            }


            // if item ids are copied, its relative ids need to be change as well. 
            // For relative id, it will be checked against its sibling. For copied Id, check db.
             
            var existingCopiedIdArray = existingCopiedIds == null ? null : existingCopiedIds.ToArray();
            var existingRelativeIdArray = existingRelativeIds == null ? null : existingRelativeIds.ToArray();

            // finally, check CopiedId, RelativeId
            foreach (var item in cmd.ItemData)
            {
                // Copied and relative ids are only checked for top-level items; the collections
                // passed in describe the target parent's existing children.
                if (!itemInfo.ContainsKey(item.ParentId))
                {
                    if (existingCopiedIdArray != null)
                    {
                        if (existingCopiedIdArray.Any(id => id == item.CopiedId))
                        {
                            item.CopiedId = Guid.NewGuid();
                        }
                    }
                    if (existingRelativeIdArray != null)
                    {
                        // simple items need to be recalculated RelativeId as well
                        if (existingRelativeIdArray.Any(id => id == item.RelativeId))
                        {
                            item.RelativeId = RelativeIdGenerator.CreateRelativeId(item.Id, existingRelativeIdArray, item.TypeId);
                        }
                    }
                }
            }

            // Ids are replaced last, because every step above looks items up by their old ids.
            ReplaceItemIds(cmd, itemIds);

            return itemIds;
        }

        /// <summary>
        /// Replaces the item ids found within the command to alternate values.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="itemIds">The item ids.</param>
        public static void ReplaceItemIds(this SaveCommand cmd, IDictionary<Guid, Guid> itemIds)
        {
            Guid newId;

            foreach (var d in cmd.ItemData)
            {
                if (itemIds.TryGetValue(d.Id, out newId))
                    d.Id = newId;

                if (itemIds.TryGetValue(d.ParentId, out newId))
                    d.ParentId = newId;

                if (d.SimpleItems != null)
                {
                    foreach (var simple in d.SimpleItems)
                    {
                        if (itemIds.TryGetValue(simple.Id, out newId))
                            simple.Id = newId;
                    }
                }
            }

            foreach (var entry in cmd.ObjectAuditTrailEntries)
            {
                foreach (var rel in entry.Relations)
                {
                    Guid tempId;
                    if (itemIds.TryGetValue(rel.ItemId, out tempId))
                    {
                        rel.ItemId = tempId;
                    }
                }
            }

            Guid tempGuid;
            foreach (var version in cmd.VersionData)
            {
                // Links of a top-level version are only remapped when the version's own item id
                // was remapped.
                if (itemIds.TryGetValue(version.ItemId, out tempGuid))
                {
                    version.ItemId = tempGuid;

                    if (version.Links != null)
                    {
                        foreach (var linkSet in version.Links.Values)
                        {
                            foreach (var link in linkSet)
                            {
                                if (itemIds.TryGetValue(link.TargetId, out tempGuid))
                                {
                                    link.TargetId = tempGuid;
                                }
                            }
                        }
                    }
                }

                if (version.SimpleItems != null)
                {
                    foreach (var simpleDict in version.SimpleItems.Values)
                    {
                        foreach (var version2 in simpleDict)
                        {
                            if (itemIds.TryGetValue(version2.ItemId, out tempGuid))
                            {
                                version2.ItemId = tempGuid;
                            }
                            var ipiv = version2 as PeakIdentificationTransferData;
                            if (ipiv != null)
                            {
                                if (itemIds.TryGetValue(ipiv.LinkedItem, out tempGuid))
                                {
                                    ipiv.LinkedItem = tempGuid;
                                }
                            }
                            if (version2.Links != null)
                            {
                                foreach (var linkSet in version2.Links.Values)
                                {
                                    foreach (var link in linkSet)
                                    {
                                        
                                        if (itemIds.TryGetValue(link.TargetId, out tempGuid))
                                        {
                                            link.TargetId = tempGuid;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (var version in cmd.LogicalVersionData)
            {
                if (itemIds.TryGetValue(version.ItemId, out tempGuid))
                {
                    version.ItemId = tempGuid;
                }
            }

            var itemOrderKeys = new List<ChildCollectionKey>(cmd.ItemOrder.Keys);
            foreach (var key in itemOrderKeys)
            {
                var children = cmd.ItemOrder[key];
                if (itemIds.TryGetValue(key.ParentId, out tempGuid))
                {
                    cmd.ItemOrder.Remove(key);
                    var newKey = new ChildCollectionKey(tempGuid, key.ChildType, key.RelationType);
                    cmd.ItemOrder.Add(newKey, children);
                }
                // Child entries whose id is not in the map are removed, not kept. So calling this
                // with a partial map drops ordered children that were not remapped.
                if (children != null)
                {
                    int i = 0;
                    while (i < children.Count)
                    {
                        var child = children[i];
                        if (itemIds.TryGetValue(child.ChildId, out tempGuid))
                        {
                            child.ChildId = tempGuid;
                            i++;
                        }
                        else
                        {
                            children.RemoveAt(i);
                        }
                    }
                }
            }

            var itemTransactionOptions = new Dictionary<Guid, ItemTransactionOptions>();
            // Options are rekeyed in two passes: collect under the new ids, remove the old keys,
            // then add. Rekeying in place would modify the dictionary while enumerating it.
            // Options whose key is not in the map are left under their original id.
            foreach (var pair in cmd.ItemTransactionOptions)
            {
                if (itemIds.TryGetValue(pair.Key, out tempGuid))
                {
                    itemTransactionOptions.Add(tempGuid, pair.Value);
                }
            }
        
            foreach (var id in itemIds.Keys)
            {
                cmd.ItemTransactionOptions.Remove(id);
            }
            foreach (var pair in itemTransactionOptions)
            {
                cmd.ItemTransactionOptions.Add(pair);
            }

            for (int i = 0; i < cmd.LockedItems.Count; i++)
            {
                if (itemIds.TryGetValue(cmd.LockedItems[i], out tempGuid))
                {
                    cmd.LockedItems[i] = tempGuid;
                }    
            }
        }

        /// <summary>
        /// Adds a new folder to a command.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="parentId">The parent id.</param>
        /// <param name="name">The name.</param>
        /// <param name="acl">The access control list.</param>
        /// <returns>The new folder's id.</returns>
        public static Guid AddNewFolder(this SaveCommand cmd, Guid parentId, string name, AccessControlListData acl)
        {
            if (cmd == null) throw new ArgumentNullException("cmd");
            if (name == null) throw new ArgumentNullException("name");

            var itemId = Guid.NewGuid();
            FolderTransferData folder = new FolderTransferData()
            {
                Id = itemId,
                TypeId = ItemTypeId.SubFolder,
                ParentId = parentId,
                ParentRelation = ParentChildRelationType.FolderToItemChild,
                CopiedId = Guid.NewGuid(),
                RelativeId = -1
            };
            if (acl != null)
            {
                folder.AccessControlList.AddMany(acl.Entries);
            }

            var versionData = new VersionTransferData
            {
                ItemId = itemId,
                TypeVersion = VersionCompatibilityManager.CommonMinimumTypeVersion,
                Name = name
            };

            var logicalVersionData = new LogicalVersionTransferData { ItemId = itemId, VersionNumber = 1 };

            cmd.ItemData.Add(folder);
            cmd.VersionData.Add(versionData);
            cmd.LogicalVersionData.Add(logicalVersionData);

            if (acl != null)
            {
                foreach (var identity in acl.ReferencedIdentities)
                {
                    if (cmd.Identities.All(i => i.Id != identity.Id))
                    {
                        cmd.Identities.Add(identity);
                    }
                }

                foreach (var role in acl.ReferencedRoles)
                {
                    if (cmd.Roles.All(r => r.Id != role.Id))
                    {
                        cmd.Roles.Add(role);
                    }
                }
            }

            SharedAuditTrailTransferData auditTrailTransferData = new SharedAuditTrailTransferData();
            auditTrailTransferData.Operation = ItemOperation.Insert;
            auditTrailTransferData.TransactionId = Guid.Empty;
            auditTrailTransferData.TransactionNumber = 0;
            auditTrailTransferData.TransactionNumber70 = -1;
            auditTrailTransferData.Description = String.Empty;
            auditTrailTransferData.ItemType = ItemTypeId.SubFolder;

            AuditTrailRelationTransferData childRelation = new AuditTrailRelationTransferData();
            childRelation.ItemId = itemId;
            childRelation.Number = -1;
            childRelation.RelativePath = String.Empty;
            auditTrailTransferData.Relations.Add(childRelation);

            AuditTrailRelationTransferData parentRelation = new AuditTrailRelationTransferData();
            parentRelation.ItemId = parentId;
            parentRelation.Number = -1;
            parentRelation.RelativePath = UriExtensions.GetFriendlyEscapedItemName(name);
            auditTrailTransferData.Relations.Add(parentRelation);

            cmd.ObjectAuditTrailEntries.Add(auditTrailTransferData);

            ItemTransactionOptions options = new ItemTransactionOptions();
            options.Insert = true;
            options.MustBeSaved = true;
            options.SetCreationTxn = true;
            options.SetLastUpdateTxn = true;
            options.SetChildrenUpdatedTxnNo = true;
            options.SetUpdatedExclusivelyTxnNo = true;
            options.SetUpdatedTxnNo = true;
            cmd.ItemTransactionOptions[itemId] = options;

            ItemTransactionOptions parentOptions;
            if (!cmd.ItemTransactionOptions.TryGetValue(parentId, out parentOptions))
            {
                parentOptions = new ItemTransactionOptions();
                cmd.ItemTransactionOptions[parentId] = parentOptions;
            }

            // Don't do updated folder again if already created in this transaction - 
            // happens when first child is added after folder creation.
            if (!parentOptions.Insert)
            {
                parentOptions.SetLastUpdateTxn = true;
                parentOptions.ChildrenChanged = true;
                parentOptions.SetUpdatedTxnNo = true;
            }

            cmd.LockOptions = GlobalWriteLockOptions.Shared;
            if (!cmd.LockedItems.Contains(parentId))
            {
                cmd.LockedItems.Add(parentId);
            }

            return itemId;
        }

        /// <summary>
        /// Removes data items from a save command, used by the SaveCommandTransformations class.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="ids">The ids to remove.</param>
        public static void RemoveDataItems(this SaveCommand cmd, IEnumerable<Guid> ids)
        {
            foreach (Guid id in ids)
            {
                if (cmd.ItemTransactionOptions.ContainsKey(id))
                {
                    cmd.ItemTransactionOptions.Remove(id);
                }

                var dataToRemove = cmd.ItemData.Where(e => e.Id == id).ToList();
                foreach (var data in dataToRemove)
                {
                    cmd.ItemData.Remove(data);
                }

                var versionsToRemove = cmd.VersionData.Where(e => e.ItemId == id).ToList();
                foreach (var version in versionsToRemove)
                {
                    cmd.VersionData.Remove(version);
                }

                var logicalVersionsToRemove = cmd.LogicalVersionData.Where(e => e.ItemId == id).ToList();
                foreach (var logicalVersion in logicalVersionsToRemove)
                {
                    cmd.LogicalVersionData.Remove(logicalVersion);
                }

                // Ordered children cannot be removed here, because item order entries are not
                // cleaned up; the method throws instead.
                if (cmd.ItemOrder.Keys.Any(e => e.ParentId == id) || cmd.ItemOrder.Values.Any(value => value.Any(e => e.ChildId == id)))
                {
                    throw new InvalidOperationException("We shouldn't be removing objects containing ordered items in this method");
                }

                var auditTrailsToRemove = new List<SharedAuditTrailTransferData>();
                foreach (var auditTrail in cmd.ObjectAuditTrailEntries)
                {
                    var relationsToRemove = auditTrail.Relations.Where(e => e.ItemId == id).ToList();
                    foreach (var relation in relationsToRemove)
                    {
                        auditTrail.Relations.Remove(relation);
                    }

                    // An audit entry left with no relations is dropped.
                    if (auditTrail.Relations.Count == 0)
                    {
                        auditTrailsToRemove.Add(auditTrail);
                    }
                }

                foreach (var auditTrail in auditTrailsToRemove)
                {
                    cmd.ObjectAuditTrailEntries.Remove(auditTrail);
                }

                // remove children data
                cmd.RemoveDataItems(
                    cmd.ItemData.Where(e => e.ParentId == id).Select(e => e.Id).ToList());
            }
        }

        public static void AddDataAuditTrailEntry(this SaveCommand cmd, ItemOperation operation, string description, Guid itemId, ItemTypeId itemType)
        {
            if (cmd == null)
                throw new ArgumentNullException("cmd");

            ItemTransactionOptions options;
            if (!cmd.ItemTransactionOptions.TryGetValue(itemId, out options))
            {
                options = new ItemTransactionOptions();
                cmd.ItemTransactionOptions.Add(itemId, options);
            }

            options.SetUpdatedTxnNo = true;

            SharedAuditTrailTransferData auditTrail = new SharedAuditTrailTransferData();

            auditTrail.Operation = operation;
            auditTrail.TransactionId = Guid.Empty;
            auditTrail.TransactionNumber = 0;
            auditTrail.TransactionNumber70 = -1;
            auditTrail.Description = description;
            auditTrail.ItemType = itemType;

            AuditTrailRelationTransferData relation = new AuditTrailRelationTransferData();

            relation.ItemId = itemId;
            relation.Number = -1;
            relation.RelativePath = string.Empty;
            auditTrail.Relations.Add(relation);

            cmd.ObjectAuditTrailEntries.Add(auditTrail);

            // Never downgrade an exclusive lock to shared.
            if (cmd.LockOptions != GlobalWriteLockOptions.Exclusive)
            {
                cmd.LockOptions = GlobalWriteLockOptions.Shared;
            }
            if (!cmd.LockedItems.Contains(itemId))
            {
                cmd.LockedItems.Add(itemId);
            }
        }

        public static void SetRedirectInfo(this SaveCommand cmd, Guid sequenceId, IRedirectInfo info,
            ItemOperation auditTrailOperation, long lastKnownTxnNo)
                                        
        {
            if (cmd == null)
                throw new ArgumentNullException("cmd");

            ItemTransactionOptions options;
            if (!cmd.ItemTransactionOptions.TryGetValue(sequenceId, out options))
            {
                options = new ItemTransactionOptions();
                cmd.ItemTransactionOptions.Add(sequenceId, options);
            }
            else if (options.Rename || options.Delete || options.Move)
            {
                // If deletion, rename or move occur in parallel with redirecting the sequence, locking
                // would be required to avoid corruption of the sequence data by interleaving of 
                // modifications of different properties.  However, there is no way to insert
                // items into the command without another version update operation following the
                // earlier one, so locking is not currently feasible.
                // Update + update is OK, because both are required and are additive.
                throw new InvalidOperationException("Incompatible transactional options for sequence.");
            }


            options.MustBeSaved = true;
            // UpdateRedirectInfo is only set when the item is not already inserted or fully
            // updated, since those save the complete version anyway.
            if (!options.Insert && !options.Update)
            {
                options.UpdateRedirectInfo = true;
            }
            options.SetUpdatedTxnNo = true;

            // A positive last known number turns on the exclusive-change check against that
            // transaction; 0 or a negative value skips it.
            if (lastKnownTxnNo > 0)
            {
                options.ExclusivelyChanged = true;
                options.LastKnownTransactionNumber = lastKnownTxnNo;
            }

            // With no version present, a sequence version is created. With several, the current
            // one (invalidate number 0 or final) is used, and its absence throws.
            var versions = cmd.VersionData.Where(v => v.ItemId == sequenceId).ToList();
            VersionTransferData version;
            switch (versions.Count)
            {
                case 0:
                    version = new SequenceTransferData
                    {
                        ItemId = sequenceId,
                        // No version will be logical in the context we're in.
                        TypeVersion = SchemaVersions.VersionWithSingleInjectionWorkflow
                    };
                    cmd.VersionData.Add(version);
                    break;
                case 1:
                    version = versions[0];
                    break;
                default:
                    // One should be invalidated and the other not, for example if change is part of a version update.
                    version = versions.FirstOrDefault(v => v.InvalidateTransactionNumber == TransactionConstants.FinalTransactionNumber
                                                           || v.InvalidateTransactionNumber == 0);
                    if (version == null)
                    {
                        // If this happens, you didn't create this sequence or add its version to the 
                        // command before calling this method.
                        throw new InvalidOperationException("Version not found.");
                    }
                    break;
            }

            // This cast assumes the sequence's version is a SequenceTransferData; any other
            // version type yields null here and fails on the next line.
            var sequenceVersion = version as SequenceTransferData;
            ExtensibleSequenceDataSurrogate identityData = sequenceVersion.ExtensibleData.DeserializeExtensibleSequenceDataSurrogate();
            // Always set this equal to tolerate client changes.
            if (info != null)
            {
                if (info.OriginalUrl != null)
                {
                    sequenceVersion.OriginalUrl = info.OriginalUrl.ToString();
                }
                else
                {
                    sequenceVersion.OriginalUrl = string.Empty;
                }

                if (info.RedirectUrl != null)
                {
                    sequenceVersion.RedirectUrl = info.RedirectUrl.ToString();
                }
                else
                {
                    sequenceVersion.RedirectUrl = string.Empty;
                }

                if (info.User != null)
                {
                    sequenceVersion.RedirectUser = info.User.Id;
                }
                else
                {
                    sequenceVersion.RedirectUser = Guid.Empty;
                }

                if (info.OriginalDataVaultSettings != null)
                {
                    sequenceVersion.OriginalDataVaultInfo = info.OriginalDataVaultSettings.SerializeDataVaultSetting();
                }
                else
                {
                    sequenceVersion.OriginalDataVaultInfo = string.Empty;
                }
                
                identityData.OriginalDataVaultSchemaVersion = info.OriginalDataVaultSchemaVersion;
                identityData.OriginalDataVaultServiceVersion = info.OriginalDataVaultServiceVersion;
                identityData.XVaultServiceVersion = info.XVaultServiceVersion;
                identityData.OriginalItemId = info.OriginalItemId;
                identityData.RedirectItemId = info.RedirectedItemId;
                identityData.UsesMSDevice = info.UsesMSDevice;
            }
            else
            {
                sequenceVersion.OriginalUrl = string.Empty;
                sequenceVersion.RedirectUrl = string.Empty;
                sequenceVersion.RedirectUser = Guid.Empty;
                sequenceVersion.OriginalDataVaultInfo = string.Empty;

                identityData.OriginalDataVaultSchemaVersion = null;
                identityData.OriginalDataVaultServiceVersion = null;
                identityData.XVaultServiceVersion = null;
                identityData.OriginalItemId = Guid.Empty;
                identityData.RedirectItemId = Guid.Empty;
                identityData.UsesMSDevice = false;
            }
            sequenceVersion.ExtensibleData = identityData.SerializeExtensibleSequenceDataSurrogate();

            SharedAuditTrailTransferData auditTrailTransferData = new SharedAuditTrailTransferData();
            auditTrailTransferData.Operation = auditTrailOperation;
            auditTrailTransferData.TransactionId = Guid.Empty;
            auditTrailTransferData.TransactionNumber = 0;
            auditTrailTransferData.TransactionNumber70 = -1;

            // A null info and an info with neither URL both record a redirection removal.
            if (info == null)
            {
                auditTrailTransferData.Description = Resources.RemoveRedirection;
            }
            else if (info.OriginalUrl != null)
            {
                auditTrailTransferData.Description = Resources.SetRedirectionToNetworkSequence;
            }
            else if (info.RedirectUrl != null)
            {
                auditTrailTransferData.Description = Resources.SetRedirectionToXVaultSequence;
            }
            else
            {
                auditTrailTransferData.Description = Resources.RemoveRedirection;
            }
            auditTrailTransferData.ItemType = ItemTypeId.Sequence;

            AuditTrailRelationTransferData relation = new AuditTrailRelationTransferData();

            relation.ItemId = sequenceId;
            relation.Number = -1;
            relation.RelativePath = string.Empty;
            auditTrailTransferData.Relations.Add(relation);

            cmd.ObjectAuditTrailEntries.Add(auditTrailTransferData);

            if (cmd.LockOptions != GlobalWriteLockOptions.Exclusive)
            {
                cmd.LockOptions = GlobalWriteLockOptions.Shared;
            }
            if (!cmd.LockedItems.Contains(sequenceId))
            {
                cmd.LockedItems.Add(sequenceId);
            }
        }

        public static void IgnoreRedirectInfo(this SaveCommand cmd, Guid sequenceId)
        {
            if (cmd == null)
                throw new ArgumentNullException("cmd");

            ItemTransactionOptions options;
            if (cmd.ItemTransactionOptions.TryGetValue(sequenceId, out options))
            {
                options.KeepRedirectInfo = true;
            }

            // Always must exist already, because only the opening client uses this. 
            // The opening client can only be the work on a sequence that already exists.
            var versions = cmd.VersionData.Where(v => v.ItemId == sequenceId).ToList();
            VersionTransferData version;
            switch (versions.Count)
            {
                case 1:
                    version = versions[0];
                    break;
                default:
                    // One should be invalidated and the other not, for example if change is part of a version update.
                    version = versions.FirstOrDefault(v => v.InvalidateTransactionNumber ==
                                                           TransactionConstants.FinalTransactionNumber);
                    break;

            }
            
            var sequenceVersion = version as SequenceTransferData;
            if (sequenceVersion != null)
            {
                ExtensibleSequenceDataSurrogate identityData = sequenceVersion.ExtensibleData.DeserializeExtensibleSequenceDataSurrogate();
                
                sequenceVersion.OriginalUrl = string.Empty;
                sequenceVersion.RedirectUrl = string.Empty;
                sequenceVersion.RedirectUser = Guid.Empty;
                sequenceVersion.OriginalDataVaultInfo = string.Empty;

                identityData.OriginalDataVaultSchemaVersion = null;
                identityData.OriginalDataVaultServiceVersion = null;
                identityData.XVaultServiceVersion = null;
                identityData.OriginalItemId = Guid.Empty;
                identityData.RedirectItemId = Guid.Empty;
                identityData.UsesMSDevice = false;
                sequenceVersion.ExtensibleData = identityData.SerializeExtensibleSequenceDataSurrogate();
            }
        }

        /// <summary>
        /// Sets the raw file ids for all raw files contained in a command.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="rawFileIds">The ids of raw data file versions, and their raw file ids.</param>
        public static void SetRawFileIds(this SaveCommand cmd, IEnumerable<KeyValuePair<Guid, string>> rawFileIds)
        {
            if (cmd == null) throw new ArgumentNullException("cmd");
            if (rawFileIds == null) throw new ArgumentNullException("rawFileIds");

            // ToDictionary throws on duplicate item ids in the input.
            var rawFileIdDict = rawFileIds.ToDictionary(pair => pair.Key, pair => pair.Value);
            if (rawFileIdDict.Count == 0) return;

            foreach (var version in cmd.VersionData)
            {
                var rawData = version as RawDataItemTransferData;
                string rawFileId;
                if (rawData != null && rawFileIdDict.TryGetValue(version.ItemId, out rawFileId))
                {
                    rawData.RawFileId = rawFileId;
                }
            }
        }

        public static void SetRawFileHashes(this SaveCommand cmd, Dictionary<Guid, byte[]> rawFileHashes)
        {
            if (cmd == null)
                throw new ArgumentNullException("cmd");
            if (rawFileHashes == null)
                throw new ArgumentNullException("rawFileHashes");
            if (rawFileHashes.Count == 0)
                return;

            foreach (var version in cmd.VersionData)
            {
                var rawData = version as RawDataItemTransferData;
                byte[] hash;
                if (rawData != null && rawFileHashes.TryGetValue(version.ItemId, out hash))
                {
                    rawData.RawFileHash = hash;
                }
            }
        }
        /// <summary>
        /// Gets the list of raw files that will be affected by Pre-insert and update operations.
        /// Will not include raw files that are affected by a delete operation.
        /// </summary>
        /// <param name="saveCommand">The save command.</param>
        /// <returns></returns>
        public static IEnumerable<RawDataItemTransferData> GetInsertedOrUpdatedRawFiles(this SaveCommand saveCommand)
        {
            IEnumerable<RawDataItemTransferData> transferDataList = saveCommand.VersionData.OfType<RawDataItemTransferData>();
            foreach (RawDataItemTransferData tempVersionTransferData in transferDataList)
            {
                // This indexer throws KeyNotFoundException if a raw file version has no
                // transaction options.
                ItemTransactionOptions options = saveCommand.ItemTransactionOptions[tempVersionTransferData.ItemId];
                if (options.Insert || options.Update)
                {
                    yield return tempVersionTransferData;
                }
            }
        }

        /// <summary>
        /// Gets the raw file infos from a save command.
        /// </summary>
        /// <param name="saveCommand">The save command.</param>
        /// <returns></returns>
        public static IEnumerable<RawFileInfo> GetRawFileInfos(this SaveCommand saveCommand)
        {
            // ToDictionary throws if two raw file versions share an item id. Raw files lacking
            // item data or options are skipped.
            Dictionary<Guid, RawDataItemTransferData> versionTransferDataDict = saveCommand.VersionData.OfType<RawDataItemTransferData>()
                .ToDictionary(vd => vd.ItemId, vd => vd);

            Dictionary<Guid, ItemTransferData> itemTransferDataDict = saveCommand.ItemData.Where(itd => versionTransferDataDict.ContainsKey(itd.Id))
                    .ToDictionary(itd => itd.Id, itd => itd);

            foreach (var versionTransferDataPair in versionTransferDataDict)
            {
                if (!itemTransferDataDict.ContainsKey(versionTransferDataPair.Key)) continue;
                var itemTransferData = itemTransferDataDict[versionTransferDataPair.Key];
                if (!saveCommand.ItemTransactionOptions.ContainsKey(versionTransferDataPair.Key)) continue;
                var itemTransactionOptions = saveCommand.ItemTransactionOptions[versionTransferDataPair.Key];

                RawFileInfo rawFileInfo = new RawFileInfo(versionTransferDataPair.Value, itemTransferData, itemTransactionOptions);

                yield return rawFileInfo;
            }
        }

        /// <summary>
        /// Sets the saved raw file ranges for all raw files contained in a command.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="ranges">The ranges of raw files that were saved.</param>
        public static void SetSavedRawFileRanges(this SaveCommand cmd, IEnumerable<KeyValuePair<Guid, RawDataRange>> ranges)
        {
            if (cmd == null) throw new ArgumentNullException("cmd");
            if (ranges == null) throw new ArgumentNullException("ranges");

            var rangesDict = ranges.ToDictionary(pair => pair.Key, pair => pair.Value);
            if (rangesDict.Count == 0) return;

            foreach (var version in cmd.VersionData)
            {
                var rawData = version as RawDataItemTransferData;
                RawDataRange range;
                if (rawData != null && rangesDict.TryGetValue(version.ItemId, out range))
                {
                    rawData.SavedRange = range;
                }
            }
        }

        /// <summary>
        /// Fixes known issues in the save command.
        /// </summary>
        /// <param name="cmd">The command.</param>
        public static void FixKnownArchiveIssues(this SaveCommand cmd)
        {
            if (cmd == null) throw new ArgumentNullException("cmd");

            cmd.FixDuplicateSimpleItemIds();
        }

        #region Download Related Methods

        /// <summary>
        /// Merges the transaction options for a given item from a deferred save to the received save.
        /// </summary>
        /// <param name="immediateOptions">The options to which the deferred options should be merged.</param>
        /// <param name="deferredOptions">The options to merge.</param>
        private static void MergeDeferredTransactionOptions(this ItemTransactionOptions immediateOptions, ItemTransactionOptions deferredOptions)
        {
            immediateOptions.MustBeSaved |= deferredOptions.MustBeSaved;
            immediateOptions.SetCreationTxn |= deferredOptions.SetCreationTxn;
            immediateOptions.SetLastUpdateTxn |= deferredOptions.SetLastUpdateTxn;
            immediateOptions.SetUpdatedTxnNo |= deferredOptions.SetUpdatedTxnNo;
            immediateOptions.SetUpdatedExclusivelyTxnNo |= deferredOptions.SetUpdatedExclusivelyTxnNo;
            immediateOptions.SetChildrenUpdatedTxnNo |= deferredOptions.SetChildrenUpdatedTxnNo;
            immediateOptions.SetElectronicReportUpdateTxn |= deferredOptions.SetElectronicReportUpdateTxn;
            // SetSingleInjectionLockTxn is a nullable flag, so it is not OR-ed like the others.
            // The deferred value is taken only when the immediate value is false; a true or null
            // immediate value is kept. So immediate false with deferred null becomes null, while
            // immediate null with deferred true stays null.
            immediateOptions.SetSingleInjectionLockTxn = immediateOptions.SetSingleInjectionLockTxn != true &&
                                                         immediateOptions.SetSingleInjectionLockTxn != null
                                                         ? deferredOptions.SetSingleInjectionLockTxn
                                                         : immediateOptions.SetSingleInjectionLockTxn;
            immediateOptions.Insert |= deferredOptions.Insert;
            immediateOptions.Update |= deferredOptions.Update;
            immediateOptions.Delete |= deferredOptions.Delete;
            immediateOptions.Move |= deferredOptions.Move;
            immediateOptions.Rename |= deferredOptions.Rename;
            immediateOptions.Renumber |= deferredOptions.Renumber;
            immediateOptions.AccessControlChanged |= deferredOptions.AccessControlChanged;
            immediateOptions.ChildrenChanged |= deferredOptions.ChildrenChanged;
            immediateOptions.ForceUnversionedUpdate |= deferredOptions.ForceUnversionedUpdate;
            immediateOptions.HasVersionedAncestor |= deferredOptions.HasVersionedAncestor;
            immediateOptions.RenamingAffectsAllVersions |= deferredOptions.RenamingAffectsAllVersions;
            immediateOptions.RenamingIsNotLogicalUpdate |= deferredOptions.RenamingIsNotLogicalUpdate;
            immediateOptions.DoNotChangeLastUpdate |= deferredOptions.DoNotChangeLastUpdate;
            immediateOptions.NewLogicalVersion |= deferredOptions.NewLogicalVersion;
            immediateOptions.UpdateRedirectInfo |= deferredOptions.UpdateRedirectInfo;
            immediateOptions.SaveHashes |= deferredOptions.SaveHashes;
            immediateOptions.ExclusivelyChanged |= deferredOptions.ExclusivelyChanged;
            immediateOptions.KeepRedirectInfo |= deferredOptions.KeepRedirectInfo;
        }

        /// <summary>
        /// Invoke this on a save command received from the server for immediate replication for a client that's
        /// performing deferred replication (for low memory / low disk scenarios).  Modifies your save command to
        /// reduce memory usage, arguing that the modified versions replace the version already included in your
        /// save command.
        /// </summary>
        /// <param name="immediateCmd">The client-provided command.</param>
        /// <param name="deferredCmd">The server-provided command.</param>
        /// <returns>Indicates if any changes besides the merge operation.</returns>
        public static bool MergeDeferredRawFileCommand(this SaveCommand immediateCmd, SaveCommand deferredCmd)
        {
            if (immediateCmd == null) throw new ArgumentNullException("immediateCmd");
            if (deferredCmd == null) throw new ArgumentNullException("deferredCmd");

            // The merge direction is fixed: the receiver must be an immediate command and the
            // argument a deferred one. The checks that follow limit the deferred command to raw
            // data items and their versions, with no audit entries, roles, item order or imported
            // logs.
            if (immediateCmd.DeferredReplication)
            {
                throw new InvalidOperationException();
            }

            if (!deferredCmd.DeferredReplication)
            {
                throw new InvalidOperationException();
            }

            if (deferredCmd.ImportedTransactionLogs.Count > 0)
            {
                throw new InvalidOperationException();
            }

            if (deferredCmd.Roles.Count > 0)
            {
                throw new InvalidOperationException();
            }

            if (deferredCmd.ItemOrder.Count > 0)
            {
                throw new InvalidOperationException();
            }

            if (deferredCmd.ObjectAuditTrailEntries.Count > 0)
            {
                throw new InvalidOperationException();
            }

            if (deferredCmd.ItemData.Select(item => item.TypeId).Any(type => type != ItemTypeId.AuditTrail &&
                                                                              type != ItemTypeId.MSRawItem &&
                                                                              type != ItemTypeId.Signal &&
                                                                              type != ItemTypeId.SpectralField &&
                                                                              type != ItemTypeId.CustomRawItem))
            {
                throw new InvalidOperationException();
            }

            if (deferredCmd.VersionData.Any(version => !(version is RawDataItemTransferData)))
            {
                throw new InvalidOperationException();
            }

            SaveCommand.LogCommand(immediateCmd, "Merge Immediate", SaveCommand.LogOptions.Transaction | SaveCommand.LogOptions.Options);
            SaveCommand.LogCommand(deferredCmd, "Merge Deferred", SaveCommand.LogOptions.Transaction | SaveCommand.LogOptions.Options);

            var mustBeSavedIds = new Dictionary<Guid, ItemTransactionOptions>();
            var nonSavedOptions = new Dictionary<Guid, ItemTransactionOptions>();

            foreach (var deferred in deferredCmd.ItemTransactionOptions)
            {
                Guid id = deferred.Key;
                ItemTransactionOptions deferredOptions = deferred.Value;

                if (deferredOptions.MustBeSaved)
                {
                    // A deferred item that must be saved may only be a pure update. Any insert,
                    // delete, move, rename or renumber makes the merge invalid.
                    if (deferredOptions.Update == false || deferredOptions.Insert || deferredOptions.Delete ||
                        deferredOptions.Move || deferredOptions.Rename || deferredOptions.Renumber)
                    {
                        // Other combinations are invalid.  Further, we don't know if the client might need these operations
                        // for its own purposes, in which case SaveCommand.ItemTransactionOptions should have been set to null.
                        // This applies to file content of raw files -- the change log for the client preserved the content, so
                        // that it would be identical on both sides.
                        throw new InvalidOperationException();
                    }

                    mustBeSavedIds[id] = deferredOptions;
                }
                else
                {
                    // A deferred item that is not saved must only carry ChildrenChanged and no
                    // structural operation.
                    if (!deferredOptions.ChildrenChanged || deferredOptions.Update || deferredOptions.Insert || deferredOptions.Delete ||
                        deferredOptions.Move || deferredOptions.Rename || deferredOptions.Renumber)
                    {
                        // Other combinations are invalid.  Further, we don't know if the client might need these operations
                        // for its own purposes, in which case SaveCommand.ItemTransactionOptions should have been set to null.
                        // This applies to file content of raw files -- the change log for the client preserved the content, so
                        // that it would be identical on both sides.
                        throw new InvalidOperationException();
                    }

                    nonSavedOptions[id] = deferredOptions;
                }
            }

            //
            // Merge up to byte ranges for saved data
            foreach (var immediate_SaveRange in mustBeSavedIds)
            {
                // immediate_SaveRange.Key for RawFile Content
                // immediate_SaveRange.Value for options for content
                var id = immediate_SaveRange.Key;
                // is there an entry in defered list for that id?

                RawDataItemTransferData deferredContent = deferredCmd.VersionData.FirstOrDefault(version => version.ItemId == id) as RawDataItemTransferData;
                if (deferredContent != null)
                {
                    // yes 
                    //  is there an entry in the immediate list for that id?
                    RawDataItemTransferData immediateContent = immediateCmd.VersionData.FirstOrDefault(version => version.ItemId == id) as RawDataItemTransferData;
                    if (immediateContent != null)
                    {
                        // yes
                        // are they related in any way?
                        var deferredRange = deferredContent.SavedRange;
                        var immediateRange = immediateContent.SavedRange;
                        // If either side's range is unspecified, the later merge keeps the
                        // specified side, or the immediate side when both are unspecified. No
                        // adjacency check applies then.
                        if (deferredRange.Equals(RawDataRange.Unspecified) || immediateRange.Equals(RawDataRange.Unspecified))
                        {
                            // unspecified data, has save to be done for all?
                            // No Modification to merge list, immediate list will be used!
                        }
                        else
                        {
                            // we have save ranges what can be merged
                            // overlap is a failure
                            // adjacent is an "extend" operation.
                            // else multiple save ranges

                            // we do not have yet enough experience if this case (only one client can save) will free us by not to merge completely soon or later!
                            if (deferredContent.SavedRange.Offset + deferredContent.SavedRange.Length != immediateContent.SavedRange.Offset)
                            {
                                throw new InvalidOperationException(String.Format(
                                    CultureInfo.InvariantCulture,
                                    ErrorMessages.CannotMergeFileRangesNotAdjacent,
                                    immediateContent.Name,
                                    immediateCmd.CurrentTransactionLog.Id,
                                    deferredCmd.CurrentTransactionLog.Id,
                                    deferredContent.SavedRange.Offset,
                                    deferredContent.SavedRange.Length,
                                    immediateContent.SavedRange.Offset));
                            }
                        }
                    }
                    else
                    {
                        // no
                        // we insert the deferred entry to its position in the difference list
                        // will be later inserted at its right place.
                    }
                }
                else
                {
                    // no
                    // entry is in the immediate list, nothing to modify
                    // will be inserted!
                }
            }

            //
            // return flag
            // if other changes except raw files save range
            // are processed here, the calling algorithm might
            // take care, and exclude it from merging.
            bool otherChanges = mustBeSavedIds.Count > 0;

            // use always immediate (more administrative) even if defered could be more recent!
            long covertedTransactionLogNr = 0;
            if (immediateCmd.CurrentTransactionLog != null && immediateCmd.CurrentTransactionLog.Number > 0)
            {
                covertedTransactionLogNr = immediateCmd.CurrentTransactionLog.Number;
                // is there a deferred log?
                if (mustBeSavedIds.Count > 0 && deferredCmd.CurrentTransactionLog != null && deferredCmd.CurrentTransactionLog.Number > 0)
                {
                    // yes
                    // Are they compatible?
                    if (immediateCmd.CurrentTransactionLog.Number > deferredCmd.CurrentTransactionLog.Number)
                    {
                        // yes
                        // Use the immediate one
                        // Because client should have allocated it by VaultSequentialAllocation ChangeCounter
                        // But it could be from another client or service for different task!, We do not take any risk
                        // and make the deferred save larger! A revert algorithm might address separate downloads!
                        ReplaceCurrentTransactionNumber(
                            deferredCmd,
                            immediateCmd.CurrentTransactionLog.Number);
                    }
                    else
                    {
                        // no
                        // Should write with higher number!
                        // Though enable the deferred ones as it might be the older one!
                        // and enlarge download by one client over a larger range.
                        ReplaceCurrentTransactionNumber(
                            deferredCmd,
                            immediateCmd.CurrentTransactionLog.Number);

                        // and use the newly stated alternative number in the immediate save command
                        // no other difference is made, as the client has expectation to perform VaultParallelAllocation (i.e. based on deferred transaction number)
                        covertedTransactionLogNr = deferredCmd.CurrentTransactionLog.Number;
                    }
                }
            }



            // Update locked items
            foreach (var item in deferredCmd.LockedItems)
            {
                if (!immediateCmd.LockedItems.Contains(item))
                {
                    immediateCmd.LockedItems.Add(item);
                }
            }

            //
            // Convert Positive mustBeSavedIds (immediateRaw Versions Modified). to our immediate command

            #region Identities

            foreach (var identity in deferredCmd.Identities)
            {
                if (immediateCmd.Identities.All(id => id.Id != identity.Id))
                {
                    immediateCmd.Identities.Add(identity);
                }
            }

            #endregion
            #region ItemTransactionOptions
            foreach (var deferred_Options in mustBeSavedIds)
            {
                var id = deferred_Options.Key;

                ItemTransactionOptions immediateOptions;
                if (immediateCmd.ItemTransactionOptions.TryGetValue(id, out immediateOptions))
                {
                    // ok, if immediateOptions is already present we should reuse it and merge the transaction options
                    immediateOptions.LastKnownTransactionNumber = Math.Min(deferred_Options.Value.LastKnownTransactionNumber,
                        immediateOptions.LastKnownTransactionNumber);

                    immediateOptions.MergeDeferredTransactionOptions(deferred_Options.Value);
                }
                else
                {
                    immediateCmd.ItemTransactionOptions.Add(deferred_Options);
                }


                ItemTransferData itemData = deferredCmd.ItemData.Where(data => data.Id == id).FirstOrDefault();
                if (itemData != null)
                {
                    ItemTransferData immediateItemData = immediateCmd.ItemData.Where(data => data.Id == id).FirstOrDefault();
                    if (immediateItemData == null)
                    {
                        immediateCmd.ItemData.Add(itemData);
                    }
                }

                RawDataItemTransferData defferedRawFileContent = deferredCmd.VersionData.Where(version => version.ItemId == id).FirstOrDefault() as RawDataItemTransferData;
                if (defferedRawFileContent != null)
                {
                    RawDataItemTransferData immediateRawFileContent = immediateCmd.VersionData.Where(version => version.ItemId == id).FirstOrDefault() as RawDataItemTransferData;
                    if (immediateRawFileContent != null)
                    {
                        // merge here the "Saved Range" ( of raw )
                        RawDataRange range = immediateRawFileContent.SavedRange;
                        if (defferedRawFileContent.SavedRange.Equals(RawDataRange.Unspecified))
                        {
                            range = immediateRawFileContent.SavedRange;
                        }
                        else if (range.Equals(RawDataRange.Unspecified))
                        {
                            range = defferedRawFileContent.SavedRange;
                        }
                        else
                        {
                            // we have save ranges what can be merged

                            // we do not have yet enough experience if this case (only one client can save) will free us by not to merge completely soon or later!
                            range = new RawDataRange(defferedRawFileContent.SavedRange.Offset, defferedRawFileContent.SavedRange.Length + immediateRawFileContent.SavedRange.Length);
                        }

                        immediateRawFileContent.SavedRange = range;
                    }
                    else
                    {
                        immediateCmd.VersionData.Add(defferedRawFileContent);
                    }
                }

                LogicalVersionTransferData defferedLogicalVersionData = deferredCmd.LogicalVersionData.Where(version => version.ItemId == id).FirstOrDefault();
                if (defferedLogicalVersionData != null)
                {
                    LogicalVersionTransferData immediateLogivalVersionData = immediateCmd.LogicalVersionData.Where(version => version.ItemId == id).FirstOrDefault();
                    if (immediateLogivalVersionData == null)
                    {
                        immediateCmd.LogicalVersionData.Add(defferedLogicalVersionData);
                    }

                    // update the data first found
                    LogicalVersionTransferData data = immediateLogivalVersionData ?? defferedLogicalVersionData;

                    // The new logical version entry is raised to at least the shared transaction
                    // number. It is never lowered; covertedTransactionLogNr stays 0 when the
                    // immediate log has no positive number.
                    if (data.CreateTransactionNumber < covertedTransactionLogNr)
                    {
                        data.CreateTransactionNumber = covertedTransactionLogNr;
                    }
                }
            }
            #endregion
            #region Not Saved
            // in fact, this elements of deferred list, are mostly available as it is a positive list ( like a locked array, definded by Service protipe). 
            // we cut over possitive defered ( and modified ItemTransactionOptions )  from here.
            foreach (var deferred in nonSavedOptions)
            {
                // Options for non-saved deferred items are only added when absent; existing
                // immediate options are left untouched.
                if (!immediateCmd.ItemTransactionOptions.ContainsKey(deferred.Key))
                {
                    immediateCmd.ItemTransactionOptions.Add(deferred);
                    // id should be already included, updated, whatever!, no merge operation necessary
                }
            }
            #endregion

            return otherChanges;
        }

        /// <summary>
        /// Merges the row of items that contain item ids in the simple version lists that have the 
        /// same type ID so that we can't tell which simple version goes with which item.
        /// </summary>
        /// <param name="simpleItems">The simple items.</param>
        private static void RemoveNonOverlappingSimpleItems(SaveCommand cmd, IList<KeyValuePair<ItemTransferData, SimpleItemTransferData>> simpleItems)
        {
            var simpleIdToVersionListMap = new Dictionary<Guid, IList<SimpleVersionTransferData>>();
            foreach (var pair in simpleItems)
            {
                var parentItem = pair.Key;
                var simpleItem = pair.Value;
                var simpleVersions = FindAllSimpleVersions(cmd, parentItem.Id, simpleItem.Id);
                simpleIdToVersionListMap[simpleItem.Id] = simpleVersions;
            }

            // Create a list in which we will mark an item to be saved if there is an overlap with somebody else
            // in the other list.
            var markedGood = simpleItems.Select(item => false).ToList();
            for (var i = 0; i < simpleItems.Count; i++)
            {
                var simpleItem1 = simpleItems[i].Value;
                var simpleVersions1 = simpleIdToVersionListMap[simpleItem1.Id];
                for (var j = i + 1; j < simpleItems.Count; j++ )
                {
                    var simpleItem2 = simpleItems[j].Value;
                    var simpleVersions2 = simpleIdToVersionListMap[simpleItem2.Id];
                    foreach (var version1 in simpleVersions1)
                    {
                        foreach (var version2 in simpleVersions2)
                        {
                            // We have overlapping data.
                            if ((version2.CreateTransactionNumber < version1.InvalidateTransactionNumber)
                                && (version2.InvalidateTransactionNumber > version1.CreateTransactionNumber))
                            {
                                markedGood[i] = true;
                                markedGood[j] = true;
                            }
                        }
                    }
                }
            }

            // Save the good guys.  Go backwards so that we don't end up trying to access an index that 
            // doesn't exist anymore because we removed it -- thus the counter moves along nicely and never
            // runes off the end of the list by pointing to a non-existent index.
            for (var i = markedGood.Count - 1; i >= 0; i--)
            {
                if (!markedGood[i])
                {
                    // Remove items that do not overlap anything -- i.e. that are duplicates.
                    simpleItems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The the ancestor information.
        /// </summary>
        /// <param name="resultCache">The result cache.</param>
        /// <param name="itemsInfo">The items' information.</param>
        /// <param name="itemId">The item id.</param>
        /// <returns>A pair whose Item1 is set to indicate if the item has a versioned ancestor.  Item2 is set to 
        /// the current path for the item.</returns>
        private static Tuple<bool, string> GetAncestorInfo(Dictionary<Guid, Tuple<bool, string>> resultCache, Dictionary<Guid, Tuple<Guid, ItemTypeId, string>> itemsInfo, Guid itemId)
        {
            Tuple<bool, string> result;
            // Results are cached per id, so shared ancestors are resolved once. An id outside
            // itemsInfo returns null, and that null ends the parent walk.
            if (!resultCache.TryGetValue(itemId, out result))
            {
                Tuple<Guid, ItemTypeId, string> info;
                if (itemsInfo.TryGetValue(itemId, out info))
                {
                    var parentHasAncestor = GetAncestorInfo(resultCache, itemsInfo, info.Item1);
                    bool hasAncestor;
                    string path;
                    if (parentHasAncestor == null)
                    {
                        hasAncestor = false;
                        path = string.Empty;
                    }
                    else
                    {
                        var extension = ItemTypeInfoCollection.Types[info.Item2].Extension;
                        var itemName = info.Item3;
                        if (extension.Length > 0)
                        {
                             itemName = itemName + "." + extension;
                        }
                        
                        // Example: under a parent with path "/A", an item named "B" of a type with
                        // extension "seq" gets the path "/A/B.seq".
                        path = parentHasAncestor.Item2 + "/" + UriExtensions.GetFriendlyEscapedItemName(itemName);

                        if (parentHasAncestor.Item1)
                        {
                            hasAncestor = true;
                        }
                        else
                        {
                            // This index is safe because a non-null parent result means the parent
                            // id is in itemsInfo.
                            var parentInfo = itemsInfo[info.Item1];
                            var parentIsVersioned = ItemTypeInfoCollection.Types[parentInfo.Item2].IsVersioned;
                            hasAncestor = parentIsVersioned;
                        }
                    }
                    result = new Tuple<bool, string>(hasAncestor, path);
                    resultCache.Add(itemId, result);
                }
            }
            return result;
        }

        private static void ReplaceCurrentTransactionNumber(SaveCommand cmd, long newTxnNo)
        {
            var oldTxnNo = cmd.CurrentTransactionLog.Number;
            // Renumbering requires a completed transaction with a positive number; 0 or a negative
            // in-progress number throws.
            if (oldTxnNo <= 0)
            {
                // We're expecting this transaction to be in COMPLETE state, with txn nr nonzero/not InProgressTransactionNumber
                throw new InvalidOperationException();
            }

            cmd.CurrentTransactionLog.Number = newTxnNo;

            ItemTransactionOptions options;
            // Sub-item stamps are only rewritten for items that have transaction options. Only
            // values equal to the old number change, so stamps from other transactions are kept.
            foreach (var simpleData in cmd.ItemData)
            {
                if (cmd.ItemTransactionOptions.TryGetValue(simpleData.Id, out options))
                {
                    if (simpleData.SimpleItems != null)
                    {
                        foreach (var simple in simpleData.SimpleItems)
                        {
                            if (simple.LastUpdateTransactionLogNumber == oldTxnNo)
                            {
                                simple.LastUpdateTransactionLogNumber = newTxnNo;
                            }
                        }
                    }
                }   
            }

            foreach (var version in cmd.VersionData)
            {
                if (version.CreateTransactionNumber == oldTxnNo)
                {
                    version.CreateTransactionNumber = newTxnNo;
                }

                if (version.SimpleItems != null)
                {
                    foreach (var pair in version.SimpleItems)
                    {
                        foreach (var simple in pair.Value)
                        {
                            if (simple.CreateTransactionNumber == oldTxnNo)
                            {
                                simple.CreateTransactionNumber = newTxnNo;
                            }
                        }
                    }
                }
            }

            foreach (var version in cmd.LogicalVersionData)
            {
                if (version.CreateTransactionNumber == oldTxnNo)
                {
                    version.CreateTransactionNumber = newTxnNo;
                }
            }

            foreach (var simpleOrders in cmd.ItemOrder.Values)
            {
                if (simpleOrders != null)
                {
                    foreach (var simpleOrder in simpleOrders)
                    {
                        if (simpleOrder.CreateTransactionNumber == oldTxnNo)
                        {
                            simpleOrder.CreateTransactionNumber = newTxnNo;
                        }
                    }
                }  
            }

            foreach (var audit in cmd.ObjectAuditTrailEntries)
            {
                if (audit.TransactionNumber == oldTxnNo)
                {
                    audit.TransactionNumber = newTxnNo;
                }
            }
        }

        /// <summary>
        /// Fixes duplicate simple items found within a save command.
        /// </summary>
        /// <remarks>
        /// This has to do with fixing archives that have been corrupted by id conflicts resulting from a bug.
        /// </remarks>
        /// <param name="cmd">The save command.</param>
        private static void FixDuplicateSimpleItemIds(this SaveCommand cmd)
        {
            // Duplicates are found per parent and type, by copied id and separately by relative
            // id; each key collects every clash after the first.
            if (cmd.ItemData == null)
            {
                return;
            }

            var copiedIdDict = new Dictionary<SimpleItemCopiedIdKey, KeyValuePair<ItemTransferData, SimpleItemTransferData>>();
            var duplicateCopiedSimpleDict = new Dictionary<SimpleItemCopiedIdKey, IList<KeyValuePair<ItemTransferData, SimpleItemTransferData>>>();

            var relativeIdDict = new Dictionary<SimpleItemRelativeIdKey, KeyValuePair<ItemTransferData, SimpleItemTransferData>>();
            var duplicateRelativeSimpleDict = new Dictionary<SimpleItemRelativeIdKey, IList<KeyValuePair<ItemTransferData, SimpleItemTransferData>>>();

            foreach (var itemTransferData in cmd.ItemData)
            {
                if (itemTransferData.SimpleItems == null)
                {
                    continue;
                }

                foreach (var simpleItemTransferData in itemTransferData.SimpleItems)
                {
                    SimpleItemCopiedIdKey simpleItemCopiedIdKey = new SimpleItemCopiedIdKey
                        {
                            ParentId = itemTransferData.Id,
                            TypeId = simpleItemTransferData.TypeId,
                            CopiedId = simpleItemTransferData.CopiedId
                        };

                    SimpleItemRelativeIdKey simpleItemRelativeIdKey = new SimpleItemRelativeIdKey
                        {
                            ParentId = itemTransferData.Id,
                            TypeId = simpleItemTransferData.TypeId,
                            RelativeId = simpleItemTransferData.RelativeId
                        };

                    #region CopiedId

                    KeyValuePair<ItemTransferData, SimpleItemTransferData> pair;
                    if (copiedIdDict.TryGetValue(simpleItemCopiedIdKey, out pair))
                    {
                        // At this point there is another SimpleItem with the same Id.  If the 
                        // duplicate dict doesn't contain a list for that Id's duplicates, make one.
                        IList<KeyValuePair<ItemTransferData, SimpleItemTransferData>> list;
                        if (!duplicateCopiedSimpleDict.TryGetValue(simpleItemCopiedIdKey, out list))
                        {
                            // list will either be filtered down to those that are actually duplicates, 
                            // or used to update all duplicates to have new unique CopiedIds.
                            list = new List<KeyValuePair<ItemTransferData, SimpleItemTransferData>>();
                            duplicateCopiedSimpleDict.Add(simpleItemCopiedIdKey, list);
                            // The first holder is added when the list is created, so the list
                            // contains every item sharing the key.
                            list.Add(pair);
                        }

                        // Add to list of duplicates.
                        list.Add(new KeyValuePair<ItemTransferData, SimpleItemTransferData>(itemTransferData, simpleItemTransferData));
                    }
                    else
                    {
                        // No duplicate for Id yet, so just note that.
                        copiedIdDict.Add(simpleItemCopiedIdKey, new KeyValuePair<ItemTransferData, SimpleItemTransferData>(itemTransferData, simpleItemTransferData));
                    }

                    #endregion

                    #region RelativeId

                    if (relativeIdDict.TryGetValue(simpleItemRelativeIdKey, out pair))
                    {
                        // At this point there is another SimpleItem with the same Id.  If the 
                        // duplicate dict doesn't contain a list for that Id's duplicates, make one.
                        IList<KeyValuePair<ItemTransferData, SimpleItemTransferData>> list;
                        if (!duplicateRelativeSimpleDict.TryGetValue(simpleItemRelativeIdKey, out list))
                        {
                            // list will either be filtered down to those that are actually duplicates, 
                            // or used to update all duplicates to have new unique CopiedIds.
                            list = new List<KeyValuePair<ItemTransferData, SimpleItemTransferData>>();
                            duplicateRelativeSimpleDict.Add(simpleItemRelativeIdKey, list);
                            list.Add(pair);
                        }

                        // Add to list of duplicates.
                        list.Add(new KeyValuePair<ItemTransferData, SimpleItemTransferData>(itemTransferData, simpleItemTransferData));
                    }
                    else
                    {
                        // No duplicate for Id yet, so just note that.
                        relativeIdDict.Add(simpleItemRelativeIdKey, new KeyValuePair<ItemTransferData, SimpleItemTransferData>(itemTransferData, simpleItemTransferData));
                    }

                    #endregion
                }
            }

            // go through collected dictionaries with duplicated Ids
            // if they are really overlapping
            //   true: we need to assign a new CopiedId
            //   false:  just drop check the next item.
            foreach (var kvp in duplicateCopiedSimpleDict)
            {
                RemoveNonOverlappingSimpleItems(cmd, kvp.Value);
            }
            foreach (var kvp in duplicateRelativeSimpleDict)
            {
                RemoveNonOverlappingSimpleItems(cmd, kvp.Value);
            }

            // Finally, let's process the duplicates -- assigning new IDs where needed.
            // The earlier entries stay the same, the later entries change.
            foreach (var kvp in duplicateCopiedSimpleDict)
            {
                var duplicate = kvp.Value;

                // Lists emptied by the overlap filter need no change.
                if (duplicate.Count == 0)
                {
                    continue;
                }

                var key = kvp.Key;
                var parentId = key.ParentId;
                IList<SimpleVersionTransferData> simpleVersions = null;

                // If this sequence has never been signed, we don't really care which one we re-ID.  So basically,
                // we can let one or more simple items to change their op level Id without affecting versioning
                // information.
                if (SequenceIsSigned(cmd, parentId))
                {
                    var parentVersion = FindCurrentVersion(cmd, parentId);
                    if (parentVersion?.SimpleItems != null)
                    {
                        parentVersion.SimpleItems.TryGetValue(key.TypeId, out simpleVersions);
                    }
                }

                if (simpleVersions == null)
                {
                    // The list hasn't been created yet, so create an empty one.
                    simpleVersions = new List<SimpleVersionTransferData>();
                }

                // We can't re-ID the last item, because it may be associated with a versioned
                // item, which would allow us to keep its Id anyway.  This isn't failsafe 
                // but since the client only supports one level of versioning, it's probably a
                // sufficient rule for now.

                // Gather a set of possible conflicts and loop through them.
                var count = 0;
                foreach (var item in duplicate)
                {
                    // The last entry in each list always keeps its id, so at least one holder of
                    // the original value remains. The counter only advances on a re-id, so
                    // sub-items that appear in the signed versions are skipped without using up
                    // the budget.
                    if (count == duplicate.Count - 1)
                    {
                        // The last one may belong to a signed item, so don't change it.
                        break;
                    }
                    var simpleItem = item.Value;

                    // Don't modify the sub-items if they are not signed, as that would destroy old signatures
                    if (simpleVersions.All(sv => sv.ItemId != simpleItem.Id))
                    {
                        // If an item isn't signed, it doesn't really matter if we don't find the right version.
                        simpleItem.CopiedId = Guid.NewGuid();
                        count++;
                    }
                }
            }
      
            // Finally, let's process the duplicates -- assigning new IDs where needed.
            // The earlier entries stay the same, the later entries change.
            foreach (var kvp in duplicateRelativeSimpleDict)
            {
                var key = kvp.Key;
                var duplicate = kvp.Value;

                if (duplicate.Count == 0)
                {
                    continue;
                }

                var parentId = key.ParentId;

                // Keep allocated id to create new id without collision
                // namely to assert increasing values 
                ItemTransferData parentItem = cmd.ItemData.FirstOrDefault(item => item.Id == parentId);
                // Existing relative ids of that type are passed to the generator and extended as
                // new ones are made, so new relative ids do not collide with each other.
                var allocatedId = parentItem.SimpleItems.Where(simple => simple.TypeId == key.TypeId).Select(simple => simple.RelativeId).ToList();

                IList<SimpleVersionTransferData> simpleVersions = null;

                // If this sequence has never been signed, we don't really care which one we re-ID.  So basically,
                // we can let one or more simple items to change their op level Id without affecting versioning
                // information.
                if (SequenceIsSigned(cmd, parentId))
                {
                    VersionTransferData parentVersion = FindCurrentVersion(cmd, parentId);
                    if (parentVersion?.SimpleItems != null)
                    {
                        parentVersion.SimpleItems.TryGetValue(key.TypeId, out simpleVersions);
                    }
                }

                if (simpleVersions == null)
                {
                    // The list hasn't been created yet, so create an empty one.
                    simpleVersions = new List<SimpleVersionTransferData>();
                }

                // We can't re-ID the last item, because it may be associated with a versioned
                // item, which would allow us to keep its Id anyway.  This isn't failsafe 
                // but since the client only supports one level of versioning, it's probably a
                // sufficient rule for now.

                // Gather a set of possible conflicts and loop through them.
                var count = 0;
                foreach (var item in duplicate)
                {
                    if (count == duplicate.Count - 1)
                    {
                        // The last one may belong to a signed item, so don't change it.
                        break;
                    }
                    var simpleItem = item.Value;

                    // Prevent any Id collisions on top level
                    // Don't modify the sub-items if they are not signed, as that would destroy old signatures
                    if (simpleVersions.All(sv => sv.ItemId != simpleItem.Id))
                    {
                        // If an item isn't signed, it doesn't really matter if we don't find the right version.
                        simpleItem.RelativeId = RelativeIdGenerator.CreateRelativeId(simpleItem.Id, allocatedId, simpleItem.TypeId);
                        allocatedId.Add(simpleItem.RelativeId);
                        count++;
                    }
                }
            }
        }

        private static bool SequenceIsSigned(SaveCommand cmd, Guid id)
        {
            var seq = FindSequence(cmd, id);
            if (seq == null)
            {
                return false;
            }

            var currentSeq = FindCurrentVersion(cmd, seq.Id);
            if (currentSeq == null)
            {
                return false;
            }

            var sequence = currentSeq as SequenceTransferData;
            // If the current version is not a SequenceTransferData, this cast gives null and the
            // next access throws.
            return sequence.Signature != null && sequence.Signature.SignatureStatus != SignatureStatus.Unsigned;  
        }

        /// <summary>
        /// Finds the sequence.
        /// </summary>
        /// <remarks>
        /// This iterates its way up the tree from a given child or grandchild item, until
        /// a sequence data transfer object is found.
        /// </remarks>
        /// <param name="cmd">The command.</param>
        /// <param name="id">The id of an item from which to work backwards.</param>
        /// <returns>The found sequence transfer data object, or null, if none is found.</returns>
        private static ItemTransferData FindSequence(SaveCommand cmd, Guid id)
        {
            var parent = cmd.ItemData.FirstOrDefault(item1 => item1.Id == id);
            if (parent == null)
            {
                return null;
            }
            if (parent.TypeId == ItemTypeId.Sequence)
            {
                return parent;
            }
            // This walks up through parents until a sequence is found; it returns null once a
            // parent is not in the command.
            return FindSequence(cmd, parent.ParentId);
        }

        private static VersionTransferData FindCurrentVersion(SaveCommand cmd, Guid id)
        {
            // We don't care about historical versions as we're adding a new simple version here.
            return cmd.VersionData.FirstOrDefault(version => version.ItemId == id && version.InvalidateTransactionNumber > TransactionConstants.CurrentVersionTransactionNumber);
        }

        private static IList<SimpleVersionTransferData> FindAllSimpleVersions(SaveCommand cmd, Guid parentId, Guid simpleId)
        {
            var list = new List<SimpleVersionTransferData>();

            // We just want to know about versions that exist anywhere for a given sequence.
            foreach (var versionTransferData in cmd.VersionData)
            {
                if (versionTransferData.ItemId != parentId) continue;
                if (versionTransferData.SimpleItems == null) continue;

                foreach (var listPair in versionTransferData.SimpleItems.Values)
                {
                    if (listPair == null) continue;

                    foreach (var simpleVersion in listPair)
                    {
                        if (simpleVersion.ItemId == simpleId)
                        {
                            list.Add(simpleVersion);
                        }
                    }
                }
            }

            return list;
        }

        private struct SimpleItemCopiedIdKey
        {
            public Guid ParentId { get; set; }
            public ItemTypeId TypeId { get; set; }
            public Guid CopiedId { get; set; }

            public override bool Equals(object obj)
            {
                if (obj is SimpleItemCopiedIdKey)
                {
                    SimpleItemCopiedIdKey other = (SimpleItemCopiedIdKey)obj;

                    return this.ParentId == other.ParentId
                           && this.TypeId == other.TypeId
                           && this.CopiedId == other.CopiedId;
                }

                return false;
            }

            public override int GetHashCode()
            {
                // the salt won't matter much
                return ParentId.GetHashCode() ^ TypeId.GetHashCode() * 5 ^ CopiedId.GetHashCode() * 17;
            }
        }

        private struct SimpleItemRelativeIdKey
        {
            public Guid ParentId { get; set; }
            public ItemTypeId TypeId { get; set; }
            public int RelativeId { get; set; }

            public override bool Equals(object obj)
            {
                if (obj is SimpleItemRelativeIdKey)
                {
                    SimpleItemRelativeIdKey other = (SimpleItemRelativeIdKey)obj;

                    return this.ParentId == other.ParentId
                        && this.TypeId == other.TypeId
                        && this.RelativeId == other.RelativeId;
                }

                return false;
            }

            public override int GetHashCode()
            {
                // the salt won't matter much
                return ParentId.GetHashCode() ^ TypeId.GetHashCode() * 5 ^ RelativeId.GetHashCode() * 17;
            }
        }

        #endregion
    }
}
