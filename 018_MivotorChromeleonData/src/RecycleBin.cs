using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using log4net;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Manages the unique data chromeleon recycle bin.
    /// </summary>
    public static class RecycleBin
    {
        /// <summary>
        /// Logger for the error paths; failures in folder creation, deletion and recycle-data
        /// rebuild are logged here with the cache id.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(Common.LogNames.ShortName(typeof(RecycleBin)));
        /// <summary>
        /// The recycle bin is a top-level folder with this exact name; every membership check
        /// compares against it.
        /// </summary>
        private static readonly string s_RecycleBinFolderName = "$RecycleBin$";
        /// <summary>
        /// Each recycle record ends with a tab, so records can be concatenated in one
        /// display-settings string and cut out by searching from an id to the next tab.
        /// </summary>
        private static readonly char s_RecycleDataSeparator = '\t';
        /// <summary>
        /// Fields inside one record: id, deleted-by, file time, original path. A user name or path
        /// containing this character breaks the four-field parse on read.
        /// </summary>
        private static readonly char s_RecycleDataFieldSeparator = '|';
        /// <summary>
        /// Cap on children per holding folder; when every matching folder is full a new one is
        /// created.
        /// </summary>
        private static readonly int s_MaxRecycledItemPerParent = 100;
        private static readonly AccessControlEqualityComparer s_AccessControlComparer = new AccessControlEqualityComparer();

        /// <summary>
        /// Gets the name of the recycle bin.
        /// </summary>
        public static string Name
        {
            get { return s_RecycleBinFolderName; }
        }

        /// <summary>
        /// Gets a localized version of the name of the recycle bin (if available).
        /// </summary>
        public static string DisplayName
        {
            get { return Properties.Resources.RecycleBinDisplayName; }
        }

        /// <summary>
        /// Enlist the recycle bin in the cache transaction of the item if it has one.
        /// </summary>
        /// <param name="dataItem">Item to enlist the recycle bin with.</param>
        public static void EnlistRecycleBinInTransaction(IDataItem dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            DataItem dataItemImpl = dataItem as DataItem;
            if (dataItemImpl != null && dataItemImpl.CacheTransaction != null)
            {
                // The data source may have no recycle bin folder; then there is nothing to enlist.
                DataItem recycleBinImpl = GetRecycleBinFolder(dataItem.DataSource) as DataItem;
                // Enlist only once, so later items in the same transaction reuse the bin's
                // existing enlistment.
                if (recycleBinImpl != null && recycleBinImpl.CacheTransaction == null)
                {
                    recycleBinImpl.CacheTransaction = dataItemImpl.CacheTransaction;
                    dataItemImpl.CacheTransaction.Enlist(recycleBinImpl);
                }
            }
        }

        /// <summary>
        /// Determines if a data item can be recycled.
        /// </summary>
        /// <param name="dataItem">The data item in question.</param>
        /// <returns>true if a data item can be put in the recycle bin, false otherwise.</returns>
        public static bool CanRecycle(IDataItem dataItem)
        {
            // root data items are not recycled,
            // and the data vault needs to support it
            return dataItem != null
                && dataItem.Parent != null
                && dataItem.Parent is IFolder
                && dataItem.DataSource != null
                && GetRecycleBinFolder(dataItem.DataSource) != null;
        }

        /// <summary>
        /// Determines if a data item uri is inside the recycle bin.
        /// </summary>
        /// <param name="uri">The data item uri.</param>
        /// <returns>true if the data item is in the recycle bin, false otherwise.</returns>
        public static bool IsInRecycleBin(Uri uri)
        {
            return uri != null
                && string.Equals(uri.Scheme, "chrom", StringComparison.OrdinalIgnoreCase)
                && uri.Segments.Length >= 3
                && Uri.UnescapeDataString(uri.Segments[2]).StartsWith(s_RecycleBinFolderName);
        }

        /// <summary>
        /// Determines if a data item is inside the recycle bin.
        /// </summary>
        /// <param name="dataItem">The data item in question.</param>
        /// <returns>true if the data item is in the recycle bin, false otherwise.</returns>
        public static bool IsInRecycleBin(IDataItem dataItem)
        {
            return dataItem != null
                && IsInRecycleBin(dataItem.Url);
        }

        /// <summary>
        /// Determines if a data item uri is the recycle bin uri.
        /// </summary>
        /// <param name="uri">The data item uri.</param>
        /// <returns>true if the data item is the recycle bin, false otherwise.</returns>
        public static bool IsRecycleBin(Uri uri)
        {
            // Exactly three segments means the bin folder itself, not something under it.
            return uri != null
                && string.Equals(uri.Scheme, "chrom", StringComparison.OrdinalIgnoreCase)
                && uri.Segments.Length == 3
                && Uri.UnescapeDataString(uri.Segments[2]).StartsWith(s_RecycleBinFolderName);
        }

        /// <summary>
        /// Determines if a data item is the recycle bin.
        /// </summary>
        /// <param name="dataItem">The data item in question.</param>
        /// <returns>true if the data item is the recycle bin, false otherwise.</returns>
        public static bool IsRecycleBin(IDataItem dataItem)
        {
            return dataItem != null
                && dataItem.Name == s_RecycleBinFolderName
                && dataItem.DataSource != null
                && dataItem == GetRecycleBinFolder(dataItem.DataSource);
        }

        /// <summary>
        /// Gets the recycle bin root folder from a data vault.
        /// </summary>
        /// <param name="dataVault">The data vault.</param>
        /// <returns>The recycle bin root folder or null if it does not exist.</returns>
        public static ISubFolder GetRecycleBinFolder(IDataSource dataVault)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }
            // Assumes every data source is also a folder; otherwise this cast throws.
            IFolder dataVaultImpl = dataVault;
            return dataVaultImpl.Folders.FirstOrDefault<ISubFolder>(child => { return child.Name == s_RecycleBinFolderName; });
        }

        /// <summary>
        /// Tries to create the recycle bin folder in the data vault.
        /// </summary>
        /// <param name="dataVault">The data vault.</param>
        /// <returns>true if the recycle bin folder was successfully created or already exist, false otherwise.</returns>
        public static bool TryCreateRecycleBinFolder(IDataSource dataVault)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }
            try
            {
                if (GetRecycleBinFolder(dataVault) != null)
                {
                    return true;
                }
                // Any failure, including a name clash with an existing folder, is reported as
                // false rather than thrown.
                CreateFolder(dataVault, s_RecycleBinFolderName, null);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Gets all the data items in the recycle bin.
        /// </summary>
        /// <param name="dataVault">The data vault.</param>
        /// <returns>All the data items in the recycle bin.</returns>
        public static IEnumerable<IDataItem> GetRecycledItems(IDataSource dataVault)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }
            return GetRecycledItems(GetRecycleBinFolder(dataVault));
        }

        /// <summary>
        /// Gets all the data items in the recycle bin.
        /// </summary>
        /// <param name="recycleBinFolder">The recycle bin root folder.</param>
        /// <returns>All the data items in the recycle bin.</returns>
        public static IEnumerable<IDataItem> GetRecycledItems(ISubFolder recycleBinFolder)
        {
            if (recycleBinFolder == null)
            {
                throw new ArgumentNullException("recycleBinFolder");
            }
            // Only the holding folders directly under the bin are walked; items sitting directly
            // in the bin are not returned.
            foreach (SubFolder folder in recycleBinFolder.Folders)
            {
                // Do not recycle items from folders accessible if current user
                // if the containing folder has access control (if user does not have folder access, 
                // folder children cannot be loaded because of case CHROM-20145)
                if (!AccessCheck.HasAccess(folder))
                {
                    continue;
                }
                // need to reload the folder, the cached children might be outdated
                folder.Reload();
                // Lazily yielded, so the access checks and reloads happen while the caller
                // enumerates, not when this is called.
                foreach (IDataItem dataItem in folder.Children)
                {
                    yield return dataItem;
                }
            }
        }

        /// <summary>
        /// Gets recycle data from a deleted data item.
        /// </summary>
        /// <param name="dataItem">The deleted data item.</param>
        /// <param name="deletedBy">Who deleted the data item.</param>
        /// <param name="dateDeleted">When the data item was deleted.</param>
        /// <param name="originalUri">Uri to the parent of the deleted data item.</param>
        public static void GetRecycleData(IDataItem dataItem, out string deletedBy, out DateTime dateDeleted, out Uri originalUri)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            GetRecycleData(dataItem.Parent, dataItem.Id, out deletedBy, out dateDeleted, out originalUri);
        }

        /// <summary>
        /// Gets the available parent item.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <returns>A parent item where the data item can be added or null if the recycle bin does not exist.</returns>
        public static IParentItem GetRecycleParentItem(IDataItem dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            ISubFolder recycleBinFolder = GetRecycleBinFolder(dataItem.DataSource);
            if (recycleBinFolder == null)
            {
                return null;
            }
            return GetAvailableParentItem(recycleBinFolder, dataItem);
        }

        /// <summary>
        /// Cleans up, empty and does not use anymore, recycle parent item.
        /// </summary>
        /// <param name="parentItem">The parent item in the recycle bin.</param>
        public static void CleanupRecycleParentItem(IParentItem parentItem)
        {
            if (parentItem == null)
            {
                throw new ArgumentNullException("parentItem");
            }
            try
            {
                // Clean up empty data folders to preserve database space
                if (parentItem.Children.Count == 0 && AccessCheck.HasAccess(parentItem))
                {
                    // Do not delete folder with default access control, this could mean that a data item
                    // was delete while renaming the parent in another thread. In that case let the SDS cleanup
                    // empty recycle folders.
                    ISecurableItem securable = parentItem as ISecurableItem;
                    // An empty or missing ACL leaves the folder in place; only folders carrying
                    // the ACL copied at creation are deleted here.
                    if (securable != null && securable.AccessControlList != null && securable.AccessControlList.Count > 0)
                    {
                        DeleteItem(securable);
                    }
                }
            }
            catch
            {
                // This can happen if
                // a) the item was deleted in another session in the whole time since we checked
                // b) we don't have folder access
                // c) the item is locked
            }
        }

        /// <summary>
        /// Enlists a data item to the recycle bin.
        /// </summary>
        /// <param name="dataItem">The data item to recycle.</param>
        /// <param name="parentItem">The recycle parent item returned by GetRecycleParentItem.</param>
        public static void RecycleItem(IDataItem dataItem, IParentItem parentItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            if (parentItem == null)
            {
                throw new ArgumentNullException("parentItem");
            }

            // The record must be written while dataItem.Parent still points at the original
            // location, since its Url is stored before the move.
            AddRecycleData(parentItem, dataItem.Id, dataItem.Parent.Url);
            dataItem.Parent = parentItem;
        }

        #region Recycle data management
        private static void AddRecycleData(IParentItem parentItem, Guid dataItemId, Uri originalUri)
        {
            DataItem dataItemImpl = parentItem as DataItem;
            // Clearing the default flag keeps the records from being dropped as default settings
            // when the folder is saved.
            dataItemImpl.BaseData.DisplaySettingsAreDefault = false;
            string originalData = dataItemImpl.BaseData.DisplaySettings;
            // Rebuilds the records from only the ids of current children, which drops records for
            // items already restored or purged, then appends the new one. The item being recycled
            // is not yet a child, so its record comes only from the append.
            dataItemImpl.BaseData.DisplaySettings = GetRecycleData(parentItem, originalData)
                + CreateRecycleData(dataItemId, originalUri);
            dataItemImpl.SetChanged(); // Need to force a database write
        }
        #endregion

        #region Item management (locking, discarding, creating, loading)
        /// <summary>
        /// This methods find a parent (recycle folder) for the data item to recycle. The conditions are:
        /// - the number of children is less than s_MaxRecycledItemPerParent
        /// - the access control list is the same
        /// - the child item name and type are different from other children of the parent (to avoid name conflict)
        /// - the current user has access to the folder (new recycle folders are created with access only for them)
        /// If no parent is found, a new one is created in the recycle bin folder.
        /// </summary>
        /// <returns>The available recycle folder.</returns>
        private static IParentItem GetAvailableParentItem(ISubFolder recycleBinFolder, IDataItem dataItem)
        {
            ISubFolder folder = null;
            ISecurableItem securable = dataItem.Parent as ISecurableItem;
            // A null ACL matches only holding folders whose ACL is also null, as decided by
            // SameAccessControl.
            IList<IAccessControlEntry> accessControlList = (securable != null && securable.AccessControlList != null) ? securable.AccessControlList : null;
            string itemName = dataItem.Name;
            Type itemType = dataItem.GetType();
            // The name check is case-insensitive under the current culture and also requires the
            // same runtime type, so a same-named item of another type may share a folder.
            folder = recycleBinFolder.Folders.FirstOrDefault<ISubFolder>(f => AccessCheck.HasAccess(f)
                && f.Children.Count < s_MaxRecycledItemPerParent
                && SameAccessControl(f.AccessControlList, accessControlList)
                && !ContainsItem(f.Children, itemName, itemType));
            if (folder == null)
            {
                // A 32-hex-digit name without dashes keeps new holders unique within the bin.
                folder = CreateFolder(recycleBinFolder, Guid.NewGuid().ToString("N"), accessControlList);
            }

            return folder;
        }

        /// <summary>
        /// Compares two access control lists for equality
        /// </summary>
        /// <param name="x">First ACL.</param>
        /// <param name="y">Second ACL.</param>
        /// <returns>true if equals, false otherwise.</returns>
        private static bool SameAccessControl(IList<IAccessControlEntry> x, IList<IAccessControlEntry> y)
        {
            // The order of entries matters; two lists with the same entries in a different order
            // count as different, and lead to a separate holding folder.
            return ReferenceEquals(x, y)
                || (x != null && y != null
                    && x.SequenceEqual(y, s_AccessControlComparer));
        }

        /// <summary>
        /// Compares data item name and type to another item for equality
        /// </summary>
        /// <param name="children">The data item collection to compare against.</param>
        /// <param name="itemName">The data item name.</param>
        /// <param name="itemType">The data item type.</param>
        /// <returns>true if an equal item is found, false otherwise.</returns>
        private static bool ContainsItem(IChildCollection children, string itemName, Type itemType)
        {
            return children.Any(child => string.Equals(child.Name, itemName, StringComparison.CurrentCultureIgnoreCase) && child.GetType() == itemType);
        }

        /// <summary>
        /// Creates a subfolder.
        /// </summary>
        /// <param name="parent">The subfolder's parent.</param>
        /// <param name="name">The subfolder name.</param>
        /// <param name="accessControlList">The subfolder access control list.</param>
        /// <returns>The newly created subfolder.</returns>
        private static ISubFolder CreateFolder(IParentItem parent, string name, IList<IAccessControlEntry> accessControlList)
        {
            try
            {
                // The new folder is committed in its own transaction, independent of any ambient
                // one, so it stays created even if the caller's recycle fails.
                using (var transactionScope = new CacheTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Late))
                {
                    var folder = new SubFolder(name, parent);
                    if (accessControlList != null)
                    {
                        foreach (IAccessControlEntry securityEntry in accessControlList)
                        {
                            folder.AccessControlList.Add(securityEntry);
                        }
                    }
                    transactionScope.Complete();
                    return folder;
                }
            }
            catch (Exception ex)
            {
                s_Log.ErrorFormat("[{0}] CreateFolder Uri=\"{2}\"\r\n{1}", ItemCache.Current.CacheId, ex.ExtendedMessage(Environment.StackTrace), parent.Url);
                throw;
            }
        }
        #endregion

        #region Data Item Delete
        /// <summary>
        /// Deletes a data item in its own cache transaction.
        /// </summary>
        /// <param name="dataItem">The data item to delete.</param>
        private static void DeleteItem(IDataItem dataItem)
        {
            try
            {
                // Immediate locking, unlike Late in CreateFolder; failures are logged and
                // swallowed, never rethrown.
                using (var transactionScope = new CacheTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate))
                {
                    dataItem.Delete();
                    transactionScope.Complete();
                }
            }
            catch (Exception ex)
            {
                s_Log.ErrorFormat("[{0}] DeleteItem Uri=\"{2}\"\r\n{1}", ItemCache.Current.CacheId, ex.ExtendedMessage(Environment.StackTrace), dataItem.Url);
            }
        }

        private sealed class AccessControlEqualityComparer : IEqualityComparer<IAccessControlEntry>
        {
            public bool Equals(IAccessControlEntry x, IAccessControlEntry y)
            {
                return ReferenceEquals(x, y)
                    || (x != null && y != null
                        && x.EntryType == y.EntryType
                        && SameIdentity(x.Identity, y.Identity)
                        && SameRole(x.Role, y.Role));
            }

            public int GetHashCode(IAccessControlEntry obj)
            {
                // Hashes by the entry's own hash code, not by the fields Equals compares.
                // SequenceEqual only calls Equals, so the hash code is not used here.
                return (obj != null) ? obj.GetHashCode() : GetHashCode();
            }

            private bool SameIdentity(IIdentity x, IIdentity y)
            {
                return ReferenceEquals(x, y)
                    || (x != null && y != null
                        && x.Id == y.Id
                        && string.Equals(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase));
            }

            private bool SameRole(IRole x, IRole y)
            {
                return ReferenceEquals(x, y)
                    || (x != null && y != null
                        && x.Id == y.Id
                        && string.Equals(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase));
            }
        }
        #endregion

        #region Recycle data management
        private static string CreateRecycleData(Guid dataItemId, Uri originalUri)
        {
            return dataItemId.ToString("N") // recycled data item id
                + s_RecycleDataFieldSeparator
                + LogonData.LoggedOnUser.Name // who did it (logon user, actor name is not know in this context)
                + s_RecycleDataFieldSeparator
                + DateTime.Now.ToFileTimeUtc() // when the time it was deleted
                + s_RecycleDataFieldSeparator
                + originalUri.LocalPath // the original path (uri), also the item name is the last path segment
                + s_RecycleDataSeparator;
        }

        private static void GetRecycleData(IParentItem parentItem, Guid dataItemId, out string deletedBy, out DateTime dateDeleted, out Uri originalUri)
        {
            deletedBy = string.Empty;
            dateDeleted = DateTime.MinValue;
            originalUri = null;
            DataItem dataItemImpl = parentItem as DataItem;
            if (dataItemImpl != null && !string.IsNullOrEmpty(dataItemImpl.BaseData.DisplaySettings))
            {
                string originalData = dataItemImpl.BaseData.DisplaySettings;
                string recycleData = GetRecycleData(originalData, dataItemId);
                // Strips the record's trailing tab before the fields are split.
                string dataLine = recycleData.Trim(s_RecycleDataSeparator);
                if (!string.IsNullOrEmpty(dataLine))
                {
                    string[] dataFields = dataLine.Split(s_RecycleDataFieldSeparator);
                    if (dataFields.Length == 4)
                    {
                        // field 0 is the recycled data id
                        deletedBy = dataFields[1];
                        long longDateDeleted;
                        if (long.TryParse(dataFields[2], out longDateDeleted))
                        {
                            dateDeleted = DateTime.FromFileTimeUtc(longDateDeleted).ToLocalTime();
                        }
                        // Rebuilds the uri with the holder's scheme and host, keeping only the
                        // path from the record.
                        UriBuilder builder = new UriBuilder(parentItem.Url.Scheme, parentItem.Url.Host);
                        builder.Path = dataFields[3];
                        originalUri = builder.Uri;
                    }
                }
            }
        }

        private static string GetRecycleData(string data, Guid dataItemId)
        {
            string target = dataItemId.ToString("N");
            // Finds the first occurrence of the id as 32 hex digits anywhere in the string, not
            // only at a record start.
            int iOriginalDataLineStart = data.IndexOf(target);
            if (iOriginalDataLineStart > -1)
            {
                int iOriginalDataLineEnd = data.IndexOf(s_RecycleDataSeparator, iOriginalDataLineStart);
                // Includes the trailing tab. If no tab follows, the end index is -1 and the length
                // goes negative, so Substring throws.
                return data.Substring(iOriginalDataLineStart, iOriginalDataLineEnd + 1 - iOriginalDataLineStart);
            }
            return string.Empty;
        }

        private static string GetRecycleData(IParentItem parentItem, string data)
        {
            StringBuilder result = new StringBuilder();
            try
            {
                foreach (IDataItem child in parentItem.Children)
                {
                    result.Append(GetRecycleData(data, child.Id));
                }
            }
            catch (Exception ex)
            {
                // On failure every old record is discarded, not just the bad one, and only the new
                // record is written.
                result = null;
                s_Log.ErrorFormat("[{0}] GetRecycleData Uri=\"{2}\"\r\n{1}", ItemCache.Current.CacheId, ex.ExtendedMessage(Environment.StackTrace), parentItem.Url);
            }
            return (result != null) ? result.ToString() : string.Empty;
        }
        #endregion
    }
}
