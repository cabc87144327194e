/*
 * Works out, for changed items about to be sent to the database, which items need writing and in
 * how much detail. Each helper lazily walks items paired with their ItemTransactionOptions and
 * yields results only for the operations it recognises, so an item whose options set none of the
 * checked flags produces nothing. GetOptimalPairForDirtyItems and GetExtraRenameItems apply nearly
 * the same rules but differ in output shape and in how versioned inserts and access-control
 * changes are treated. MapReferencedRoleData gathers the roles that access control entries refer
 * to.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Utilities;


namespace Mivotor.Chromeleon.Data
{
    partial class DbConnectionAdapter
    {
        #region Helper methods

        /// <summary>
        /// Combines the given items with the parent items returned for the materialized list, then
        /// yields only entries that are neither recursive nor newly inserted. Building the list
        /// first means the input is enumerated once.
        /// </summary>
        private IEnumerable<DataItem> GetChangedOrderedItemParentItems(IEnumerable<IDataItem> items)
        {
            List<IDataItem> itemList = items.ToList();

            IEnumerable<IDataItem> qualifyingParentItems = GetChangedOrderedItemParentItems(itemList);

            IEnumerable<IDataItem> finalItemList = itemList.Concat(qualifyingParentItems);

            foreach (IDataItem entry in finalItemList)
            {
                DataItem item = entry as DataItem;

                if (item.Recursive || item.Inserted)
                    continue;

                yield return item;
            }
        }

        #endregion

        #region Send

        /// <summary>
        /// Describes one item to send: whether its physical and logical versions are written, and
        /// whether the full data goes out.
        /// </summary>
        private struct SendVersionRequest
        {
            public DataItem Item;
            public bool Physical;
            public bool Logical;
            public bool FullData;
        }

        private IEnumerable<SendVersionRequest> GetOptimalPairForDirtyItems(IEnumerable<KeyValuePair<DataItem, ItemTransactionOptions>> itemsAndOptions)
        {
            foreach (var kvp in itemsAndOptions)
            {
                DataItem item = kvp.Key;

                // Starts with every flag true; the branches below only narrow them.
                var request = new SendVersionRequest { Item = item, Physical = true, Logical = true, FullData = true };

                ItemTransactionOptions options = kvp.Value;

                if (options.Insert)
                {
                    // An insert is sent only when the item's version state can be determined,
                    // either from VersionInfo or from its version transaction number being the
                    // current one; otherwise the item is skipped.
                    bool canQueryBasedMetaData = false;

                    // The operation is an insert.

                    if (item.IsTypeVersioned)
                    {
                        // The item is versioned.

                        if (item.VersionInfo != null)
                        {
                            // The item has version information.

                            request.Physical = item.VersionInfo.IsPhysicalVersion;
                            request.Logical = item.VersionInfo.IsLogicalVersion;

                            canQueryBasedMetaData = true;
                        }
                        else if (item.VersionTransactionNumber == DataItem.CurrentVersionTransactionNumber)
                        {
                            // The item doesn't have version information, but its version number is the
                            // current one.

                            canQueryBasedMetaData = true;
                        }
                    }
                    else
                    {
                        // The item is unversioned.

                        if (item.VersionInfo != null || item.VersionTransactionNumber == DataItem.CurrentVersionTransactionNumber)
                        {
                            canQueryBasedMetaData = true;
                        }
                    }

                    // For example, a versioned insert whose VersionInfo marks a physical but not a
                    // logical version yields Physical true, Logical false and FullData true. A
                    // versioned item matched only by the current transaction number, or any
                    // unversioned item, keeps Physical and Logical true.
                    if (canQueryBasedMetaData)
                    {
                        yield return request;
                    }
                }
                else
                {
                    // Updates keep FullData true. A rename keeps it only for a versioned type with
                    // a versioning ancestor, and a move, renumber or delete sets it to false.
                    if (options.Update)
                    {
                        // The operation is an update.

                        yield return request;
                    }
                    else if (options.Rename)
                    {
                        // The operation is a rename.

                        request.FullData = item.IsTypeVersioned && item.HasVersioningAncestor;

                        yield return request;
                    }
                    else if (options.Move || options.Renumber || options.Delete)
                    {
                        // The operation is a move, delete or renumber.

                        request.FullData = false;

                        yield return request;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Yields role data for every access control entry of securable items that are being
        /// inserted or whose access control changed. Items that are not ISecurableItem are skipped,
        /// and the HashSet ensures each role id is mapped and yielded at most once across all
        /// items.
        /// </summary>
        private IEnumerable<RoleData> MapReferencedRoleData(IEnumerable<KeyValuePair<DataItem, ItemTransactionOptions>> itemsAndOptions) {
            var roleIds = new HashSet<Guid>();
            foreach (KeyValuePair<DataItem, ItemTransactionOptions> item in itemsAndOptions) {
                ISecurableItem securItem = item.Key as ISecurableItem;
                if (securItem == null)
                    continue;
                ItemTransactionOptions options = item.Value;
                if (!options.Insert && !options.AccessControlChanged)
                    continue;
                foreach (IAccessControlEntry ac in securItem.AccessControlList) {
                    var role = ac.Role;
                    if (!roleIds.Add(role.Id))
                        continue;
                    RoleData roleData = RoleMapper.MapAndCache(role);
                    yield return roleData;
                }
            }
        }

        /// <summary>
        /// Yields each item with a flag that follows the same rules as FullData in
        /// GetOptimalPairForDirtyItems, with two differences. A versioned insert with VersionInfo
        /// qualifies only when it is the last physical version, and an access-control change is
        /// treated like an update.
        /// </summary>
        private IEnumerable<KeyValuePair<DataItem, bool>> GetExtraRenameItems(IEnumerable<KeyValuePair<DataItem, ItemTransactionOptions>> itemsAndOptions)
        {
            foreach (var kp in itemsAndOptions)
            {
                if (kp.Value.Insert)
                {
                    // The operation is an insert.

                    if (kp.Key.IsTypeVersioned ? (kp.Key.VersionInfo != null ? kp.Key.VersionInfo.IsLastPhysicalVersion : kp.Key.VersionTransactionNumber == DataItem.CurrentVersionTransactionNumber) : (kp.Key.VersionInfo != null || kp.Key.VersionTransactionNumber == DataItem.CurrentVersionTransactionNumber))
                    {
                        yield return new KeyValuePair<DataItem, bool>(kp.Key, true);
                    }
                }
                else if (kp.Value.Update || kp.Value.AccessControlChanged)
                {
                    // The operation is an update.

                    yield return new KeyValuePair<DataItem, bool>(kp.Key, true);
                }
                else if (kp.Value.Rename)
                {
                    // The operation is a rename.

                    yield return new KeyValuePair<DataItem, bool>(kp.Key, kp.Key.IsTypeVersioned && kp.Key.HasVersioningAncestor);
                }
                else if (kp.Value.Move || kp.Value.Renumber || kp.Value.Delete)
                {
                    // The operation is a move, renumber or delete.

                    yield return new KeyValuePair<DataItem, bool>(kp.Key, false);
                }
            }
        }
    }
}
