/*
 * Keeps the folder tree in step with data items after reloads, clipboard moves and deletes, and
 * runs drag and drop on the tree. ReloadNodeItem and RefreshNodeItem look up an item in ItemCache
 * by URI and find its node, using the original URL when the item is redirected. ReloadNodeItem
 * then reloads the item, its parent folder and its working copy before redrawing the node.
 * Dragging starts in OnItemDrag, OnDragOver picks an effect through CanDrop, which caches the last
 * accepted destination and sources in m_CachedDropUris, and OnDragDrop restores backups, imports
 * files, or moves, recycles or restores items. Clipboard pastes report back through
 * ReportClipboardOperationProgress, which removes deleted or moved nodes and reloads their
 * parents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using log4net;
using SD = System.Drawing;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.DataViews
{
    /// <summary>
    /// Chromeleon data item view; This is the derived Windows Forms tree view control. Its idea is to
    /// encapsulate most of the treeview functionality, and be reusable. </summary>
    ///
    public partial class DataTreeView : UserControl
    {
        /// <summary>
        /// Reloads the item at itemUri and redraws its node. It returns without doing anything when
        /// the item is not in ItemCache, has no data source, or its data vault is not accessible.
        /// Items with a non-null Transaction are only reloaded when forceReload is true, although
        /// the parent folder of a visible node is always reloaded.
        /// </summary>
        internal void ReloadNodeItem(Uri itemUri, bool forceReload)
        {
            IDataItem cachedItem;
            if (!ItemCache.TryGetItem(itemUri, out cachedItem) || cachedItem.DataSource == null || !DataVaultStatusManagerHelper.IsAccessible(cachedItem.DataSource))
            {
                return;
            }

            IRedirectInfo redirectInfo;
            // A redirected item with an OriginalUrl is looked up in the tree under that URL; any
            // other item is looked up under its own Url. RefreshNodeItem uses the same mapping.
            Uri nodeUri = cachedItem.TryGetRedirectInfo(out redirectInfo) && redirectInfo.OriginalUrl != null ? redirectInfo.OriginalUrl : cachedItem.Url;
            DataItemNode node = GetTreeNode(nodeUri, false);
            if (node != null)
            {
                IDataItem nodeItem = node.DataItem;
                if (nodeItem != null)
                {
                    IFolder parentFolder = nodeItem.Parent as IFolder;
                    if (parentFolder != null)
                    {
                        // The parent folder gets a shallow reload (ItemReloadOptions.None) and is
                        // redrawn before the item itself, so the parent's children are current
                        // when the item's node is updated.
                        ReloadDataItem(parentFolder, ItemReloadOptions.None);
                        ModifyTreeNode(parentFolder);
                    }
                    if (nodeItem.Transaction == null || forceReload)
                    {
                        // The order is: force-reload the item, reload its working copy, redraw the
                        // node, and then make sure the selection still fits the reloaded item.
                        ReloadDataItem(nodeItem, ItemReloadOptions.ForceReload);
                        ReloadWorkingItem(nodeItem, forceReload);
                        ModifyTreeNode(nodeItem);
                        EnsureSelectedNode(nodeItem);
                    }
                }
            }
            else
            {
                // When the item has no node in the tree, only the data is refreshed: its parent is
                // reloaded through the item, then the item itself. Items inside the recycle bin
                // get a shallow reload, and all others get a recursive one.
                cachedItem.ReloadParent();
                if (cachedItem.Transaction == null || forceReload)
                {
                    ReloadDataItem(cachedItem, RecycleBin.IsInRecycleBin(cachedItem) ? ItemReloadOptions.None : ItemReloadOptions.Recursive);
                }
                // This call is not gated by the cached item's transaction, because
                // ReloadWorkingItem applies the same Transaction/forceReload test to the working
                // item itself.
                ReloadWorkingItem(cachedItem, forceReload);
            }
        }

        /// <summary>
        /// Recursively reloads the working data item when it is a different object from dataItem
        /// and either has no transaction or forceReload is set. Any exception is swallowed, so a
        /// failure here never stops the caller's remaining reload and redraw steps.
        /// </summary>
        private void ReloadWorkingItem(IDataItem dataItem, bool forceReload)
        {
            if (dataItem == null)
            {
                return;
            }

            try
            {
                IDataItem workingItem = dataItem.WorkingDataItem();
                if (workingItem != dataItem && (workingItem.Transaction == null || forceReload))
                {
                    ReloadDataItem(workingItem, ItemReloadOptions.Recursive);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// m_ReloadingDataItem is true only while this call runs, and the finally block clears it
        /// even when Reload throws. Items whose data vault is in active downtime are not reloaded,
        /// but the flag is still set and cleared.
        /// </summary>
        private void ReloadDataItem(IDataItem dataItem, ItemReloadOptions options)
        {
            try
            {
                m_ReloadingDataItem = true;
                if (!DataVaultStatusManagerHelper.IsActiveDowntime(dataItem))
                {
                    dataItem.Reload(options);
                }
            }
            finally
            {
                m_ReloadingDataItem = false;
            }
        }

        /// <summary>
        /// This is the progress callback that RestoreDataItems passes to
        /// ClipboardManager.PasteFromClipboard. Only ItemDeleted and ItemMoved are handled. Calls
        /// that arrive after the control is disposed, or that carry a null URI, are ignored.
        /// </summary>
        private void ReportClipboardOperationProgress(ProgressCallbackType type, Uri affectedUri)
        {
            if (IsDisposed || affectedUri == null)
            {
                return;
            }
            if (type != ProgressCallbackType.ItemDeleted && type != ProgressCallbackType.ItemMoved)
            {
                return;
            }

            DataItemNode parentNode;
            DataItemNode node = GetTreeNode(affectedUri, false);
            if (node != null)
            {
                parentNode = node.Parent as DataItemNode;
                // If the affected node or one of its descendants is selected, the selection moves
                // to the parent node before the node is removed.
                if (node == SelectedNode || node.IsParent(SelectedNode))
                {
                    SelectedNode = parentNode;
                }
                // The node is collapsed and its item's handlers are detached before removal, so
                // the item no longer raises Committed, RolledBack or DataDisposed into this tree.
                CollapseNode(node);
                IDataItem nodeItem = node.DataItem;
                if (nodeItem != null)
                {
                    DetachNodeItem(nodeItem);
                }
                parentNode.Nodes.Remove(node);
            }
            else
            {
                // When the affected item has no node, the parent is found from the URI's parent so
                // that the parent can still be refreshed.
                parentNode = GetTreeNode(affectedUri.ParentUri(), false);
            }

            IDataItem parentItem = parentNode != null ? parentNode.DataItem : null;
            // The parent gets a shallow reload, a redraw and a selection check, but only when it
            // is not in a transaction.
            if (parentItem != null && parentItem.Transaction == null)
            {
                ReloadDataItem(parentItem, ItemReloadOptions.None);
                ModifyTreeNode(parentItem);
                EnsureSelectedNode(parentItem);
            }
        }

        /// <summary>
        /// Subscribes the tree to an item's commit and rollback events, and to DataDisposed for
        /// folders. DetachNodeItem removes exactly the same set using the same IFolder test, so
        /// subscriptions stay balanced only if both are called for the same item.
        /// </summary>
        private void AttachNodeItem(IDataItem nodeItem)
        {
            nodeItem.Committed += OnDataItemCommitted;
            nodeItem.RolledBack += OnDataItemRolledBack;
            if (nodeItem is IFolder)
            {
                nodeItem.DataDisposed += OnDataItemDataDisposed;
            }
        }

        private void DetachNodeItem(IDataItem nodeItem)
        {
            nodeItem.Committed -= OnDataItemCommitted;
            nodeItem.RolledBack -= OnDataItemRolledBack;
            if (nodeItem is IFolder)
            {
                nodeItem.DataDisposed -= OnDataItemDataDisposed;
            }
        }

        /// <summary>
        /// Adds an unsaved SubFolder node under parent and starts an in-place rename on it. Nothing
        /// happens when the user lacks the CreateFolder privilege or the tree is already editing.
        /// </summary>
        private void CreateNewFolder(IFolder parent)
        {
            if (!ContainedObjectsHelper.HasItemPrivilege(parent, "CreateFolder") || m_TreeFolders.IsEditing)
            {
                return;
            }

            string folderName = Properties.Resources.NewFolder;
            int index = 1;
            // The loop searches for a name no subfolder child uses. With the resource text N, if N
            // and "N (2)" already exist, index becomes 2 and then 3, and the name settles on "N
            // (3)".
            while (((IParentItem)parent).Children.Contains(folderName, typeof(ISubFolder), ParentChildRelationType.All))
            {
                index++;
                folderName = string.Concat(Properties.Resources.NewFolder, " (", index, ")");
            }

            SubFolder folder = new SubFolder(folderName);
            DataItemNode folderNode = new DataItemNode(folder);
            DataItemNode parentNode = GetTreeNode(parent.Url, true);
            // The parent is expanded before the node is added, so the new node is visible when
            // editing begins.
            if (!parentNode.Expanded)
            {
                ExpandNode(parentNode);
            }
            parentNode.Nodes.Add(folderNode);
            // The current selection is saved before the rename starts, while SelectedNode still
            // holds the previous node.
            m_FocusNodeAfterRename = SelectedNode;
            BeginTreeEdit(folderNode);
        }

        /// <summary>
        /// Walks from uri up through its parents and selects the node of the first cached item the
        /// user can access. The loop stops once a URI has only one segment, so the root itself is
        /// never selected here, and nothing changes if no level matches.
        /// </summary>
        private void SelectUnknownDataItemUri(Uri uri)
        {
            for (Uri currentUri = uri; currentUri != null && currentUri.Segments.Length > 1; currentUri = currentUri.ParentUri())
            {
                IDataItem dataItem;
                if (ItemCache.TryGetItem(currentUri, out dataItem) && ContainedObjectsHelper.CanAccessData(dataItem))
                {
                    SelectedNode = GetTreeNode(dataItem.Url, true);
                    return;
                }
            }
        }

        /// <summary>
        /// Redraws the node of a cached item without reloading any data. It returns quietly when
        /// the item is not cached, has no node, or the node has no item.
        /// </summary>
        internal void RefreshNodeItem(Uri itemUri)
        {
            IDataItem cachedItem;
            if (!ItemCache.TryGetItem(itemUri, out cachedItem))
            {
                return;
            }

            IRedirectInfo redirectInfo;
            Uri nodeUri = cachedItem.TryGetRedirectInfo(out redirectInfo) && redirectInfo.OriginalUrl != null ? redirectInfo.OriginalUrl : cachedItem.Url;
            DataItemNode node = GetTreeNode(nodeUri, false);
            if (node == null)
            {
                return;
            }

            IDataItem nodeItem = node.DataItem;
            if (nodeItem == null)
            {
                return;
            }

            try
            {
                // Painting is suspended while the node changes. The finally block always ends the
                // update and forces a repaint, even when ModifyTreeNode throws, and such an
                // exception is swallowed.
                m_TreeFolders.BeginUpdate(BeginUpdateOptions.SmartPaint);
                ModifyTreeNode(node);
                // A collapsed node whose item is its own data source has its children cleared when
                // that vault is not accessible.
                if (!node.Expanded && nodeItem == nodeItem.DataSource && !DataVaultStatusManagerHelper.IsAccessible(nodeItem.DataSource))
                {
                    node.Nodes.Clear();
                }
            }
            catch
            {
            }
            finally
            {
                m_TreeFolders.EndUpdate(false);
                m_TreeFolders.Update();
            }
        }

        /// <summary>
        /// Only items whose data source's own DataSource has type Chromeleon7 can be deleted. A
        /// locked item is deletable only when it is a self-locked sequence, user mode is enabled,
        /// its parent is missing or unlocked, and the user holds DeleteLockedSequence. Temporary
        /// injection queries and signed items are never deletable.
        /// </summary>
        private bool CanDeleteItem(IDataItem item)
        {
            if (item == null || item.DataSource == null || ((IDataItem)item.DataSource).DataSource.Type != DataSourceType.Chromeleon7)
            {
                return false;
            }

            bool canDelete = !item.Locked;
            if (!canDelete)
            {
                ISequence sequence = item as ISequence;
                if (sequence != null && sequence.SelfLocked && LogonData.IsUserModeEnabled)
                {
                    if (sequence.Parent == null || !((IDataItem)sequence.Parent).Locked)
                    {
                        canDelete = TryHasPrivilege(item, "DeleteLockedSequence");
                    }
                }
            }
            if (canDelete)
            {
                IInjectionQueryDataItem query = item as IInjectionQueryDataItem;
                if (query != null && InjectionQueryHelper.IsTemporaryQuery(query))
                {
                    canDelete = false;
                }
            }
            return canDelete && !item.IsSigned();
        }

        /// <summary>
        /// Returns filteredDataVaults unchanged unless the selected item's vault is missing from it
        /// but present in DataVaultList. In that case a new list is built with that vault added and
        /// sorted by DataVaultList.SortComparer. The input list itself is not changed.
        /// </summary>
        private IList<IDataSource> EnsureSelectedDataVault(IList<IDataSource> filteredDataVaults)
        {
            IDataItem selectedItem = SelectedItem;
            if (selectedItem != null && selectedItem.DataSource != null && !filteredDataVaults.Contains(selectedItem.DataSource) && DataVaultList.Contains(selectedItem.DataSource))
            {
                List<IDataSource> dataVaults = filteredDataVaults.ToList();
                dataVaults.Add(selectedItem.DataSource);
                dataVaults.Sort(DataVaultList.SortComparer);
                filteredDataVaults = dataVaults;
            }
            return filteredDataVaults;
        }

        /// <summary>
        /// An exception from the access check counts as the user not holding the privilege.
        /// </summary>
        private static bool TryHasPrivilege(IDataItem dataItem, string privilegeId)
        {
            try
            {
                return AccessCheck.HasPrivilege(dataItem, privilegeId);
            }
            catch
            {
                return false;
            }
        }

        private void OnItemDrag(object sender, ItemDragEventArgs e)
        {
            // A selection saved in m_SaveSelectedNode is restored and cleared, with smart paint,
            // before the drag starts.
            if (m_SaveSelectedNode != null && SelectedNode != m_SaveSelectedNode)
            {
                m_TreeFolders.BeginUpdate(BeginUpdateOptions.SmartPaint);
                SelectedNode = m_SaveSelectedNode;
                m_SaveSelectedNode = null;
                m_TreeFolders.EndUpdate(false);
            }

            TreeNodeAdv[] nodes = e.Item as TreeNodeAdv[];
            // Only the first dragged node is used. Data sources and the recycle bin itself are
            // never dragged.
            DataItemNode node = nodes[0] as DataItemNode;
            IDataItem dataItem = node.DataItem;
            if (dataItem == null || !ContainedObjectsHelper.CanAccessData(dataItem))
            {
                return;
            }
            if (dataItem is IDataSource || RecycleBin.IsRecycleBin(dataItem))
            {
                return;
            }

            IDataItem workingItem = dataItem.WorkingDataItem();
            using (Bitmap dragImage = DragDropHelper.CreatePictorialDragImage(new[] { dataItem }, m_TreeFolders.Font))
            {
                // The drag carries the working item's URL, while the drag image is drawn from the
                // displayed item. The bitmap is disposed once InitiateDragDrop returns.
                ConsoleDragDropHelper.InitiateDragDrop(new[] { workingItem.Url }, DragDropEffects.All, dragImage);
            }
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            // The timer throttles this handler: the body runs only while DragOverTimerReached is
            // true, and the flag is cleared at once so the next pass waits until it is set again.
            m_DragOverTimer.Start();
            if (!DragOverTimerReached)
            {
                return;
            }
            DragOverTimerReached = false;

            if (m_ExpandingNodes.Count > 0)
            {
                // While nodes are still expanding, raising Idle gives idle-time handlers a chance
                // to run before hit-testing.
                Application.RaiseIdle(EventArgs.Empty);
            }

            Point clientPoint = m_TreeFolders.PointToClient(new Point(e.X, e.Y));
            DataItemNode node = m_TreeFolders.GetNodeAtPoint(clientPoint) as DataItemNode;
            if (node == null)
            {
                return;
            }

            // A pointer above the bottom of the first node row scrolls the previous visible node
            // into view. For example, with a node height of 18, a pointer at client y 10 scrolls
            // up.
            if (clientPoint.Y < node.Height)
            {
                m_TreeFolders.EnsureVisible(node.PrevVisibleNode);
            }
            else
            {
                m_TreeFolders.EnsureVisible(node);
            }

            IDataItem targetItem = node.DataItem;
            bool isRecycleBin = RecycleBin.IsRecycleBin(targetItem);
            bool canDropItems = false;
            bool canDropFiles = false;
            // Three payloads are recognised in order: UriItems, plain URI data, and, except over
            // the recycle bin, dropped files. URI payloads are kept in m_DragItems for the effect
            // choice below. An exception while reading URI data leaves canDropItems false.
            if (e.Data.GetDataPresent(typeof(UriItems)))
            {
                m_DragItems = e.Data.GetData(typeof(UriItems)) as UriItems;
                if (m_DragItems != null)
                {
                    canDropItems = CanDrop(m_DragItems, node);
                }
            }
            else if (DragDropHelper.GetUriDataPresent(e.Data))
            {
                try
                {
                    m_DragItems = new UriItems();
                    m_DragItems.AddMany(DragDropHelper.GetUriData(e.Data));
                    canDropItems = CanDrop(m_DragItems, node);
                }
                catch (Exception)
                {
                }
            }
            else if (!isRecycleBin && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Length > 0)
                {
                    // Files can only be dropped on folders. A backup is recognised by the first
                    // file's extension alone, while an import needs every file to qualify.
                    if (Path.GetExtension(files[0]).Equals(m_BackupExtension, StringComparison.InvariantCultureIgnoreCase))
                    {
                        canDropFiles = node.DataItem is IFolder;
                    }
                    if (IsExternalImport(files))
                    {
                        canDropFiles = node.DataItem is IFolder;
                    }
                }
            }

            DragDropEffects effect = DragDropEffects.None;
            if (canDropItems)
            {
                Uri targetVaultUri = ContainedObjectsHelper.GetDataVaultUri(targetItem.Url);
                Uri sourceVaultUri = ContainedObjectsHelper.GetDataVaultUri(m_DragItems[0]);
                bool sourceInRecycleBin = RecycleBin.IsInRecycleBin(m_DragItems[0]);
                bool sameDataVault = sourceVaultUri != null && targetVaultUri != null && UriHelper.IsUriMatch(sourceVaultUri, targetVaultUri);
                // Drops onto the recycle bin, or out of it, are Move only within the same data
                // vault, and None otherwise.
                if (isRecycleBin || sourceInRecycleBin)
                {
                    if (sameDataVault)
                    {
                        effect = DragDropEffects.Move;
                    }
                }
                else
                {
                    // Otherwise the user profile sets the base effect. Ctrl then forces Copy, and
                    // Shift forces Move, but only within the same vault. For example,
                    // MoveInSameDataVault across two vaults gives Copy and Shift has no effect,
                    // while AllowAll with Ctrl held gives Copy.
                    switch (UserProfiles.DragDropOption)
                    {
                        case DragDropOption.AllowAll:
                            effect = DragDropEffects.All;
                            break;
                        case DragDropOption.MoveInSameDataVault:
                            effect = sameDataVault ? DragDropEffects.Move : DragDropEffects.Copy;
                            break;
                        case DragDropOption.AlwaysCopy:
                        default:
                            effect = DragDropEffects.Copy;
                            break;
                    }

                    if (effect != DragDropEffects.Copy && (e.KeyState & m_CtrlMask) != 0)
                    {
                        effect = DragDropEffects.Copy;
                    }
                    else if (effect != DragDropEffects.Move && sameDataVault && (e.KeyState & m_ShiftMask) != 0)
                    {
                        effect = DragDropEffects.Move;
                    }
                }
            }
            else if (canDropFiles)
            {
                effect = DragDropEffects.Copy;
            }

            // The drag flags are set only when something can be dropped, and OnDragDrop clears
            // them. The highlight is updated on every processed pass, even when the effect is
            // None.
            e.Effect = effect;
            if (e.Effect != DragDropEffects.None)
            {
                m_TreeDragOver = true;
                m_Dragging = true;
            }
            m_DragHighlightTracker.SetHighlightNode(node, clientPoint);
        }

        /// <summary>
        /// Decides whether the dragged URIs may go onto the destination node. Sequences never go
        /// onto a sequence, and backup-file data sources never accept drops. A repeat of the last
        /// accepted destination and sources returns true at once without further checks.
        /// </summary>
        private bool CanDrop(UriItems sourceItems, DataItemNode destinationNode)
        {
            IDataItem destinationItem = destinationNode != null ? destinationNode.DataItem : null;
            bool canDrop = true;
            if (destinationItem is ISequence)
            {
                if (sourceItems.Select(uri => ItemCache.GetItemTypeFromUri(uri)).Any(itemType => itemType.ItemTypeId == ItemTypeId.Sequence))
                {
                    canDrop = false;
                }
            }

            canDrop = canDrop && destinationItem != null && destinationItem.DataSource != null && destinationItem.DataSource.Type != DataSourceType.BackupFile;
            if (!canDrop || DropUrisCached(destinationItem.Url, sourceItems))
            {
                return canDrop;
            }

            m_CachedDropUris = null;
            IDataSource dataSource = destinationItem.DataSource;
            // When the destination vault has not been accessed yet, the method answers true from
            // the cheap checks alone and leaves the cache empty.
            if (!DataVaultStatusManagerHelper.IsAccessed(dataSource))
            {
                return canDrop;
            }

            canDrop = DataVaultStatusManagerHelper.IsAccessible(dataSource) && ContainedObjectsHelper.CanAccessData(destinationItem) && !destinationItem.Locked;
            ISequence sequence = destinationItem as ISequence;
            if (canDrop && sequence != null)
            {
                canDrop = TryHasPrivilege(sequence, "ModifySequence") && !sequence.IsSigned();
            }
            if (canDrop)
            {
                bool isRecycleBin = RecycleBin.IsRecycleBin(destinationItem);
                IParentItem destinationParent = destinationItem as IParentItem;
                foreach (Uri sourceUri in sourceItems)
                {
                    IDataItem sourceItem;
                    if (ItemCache.TryGetItem(sourceUri, out sourceItem))
                    {
                        // Each cached source must pass every check: it is not the destination and
                        // not already its direct child, and the destination is not at or below it.
                        // The trailing slash keeps /a/bc from counting as under /a/b. Its type
                        // must be allowed as a child, and for the recycle bin it must not already
                        // be recycled and must be movable. Sources missing from ItemCache are
                        // skipped.
                        canDrop = sourceItem != destinationItem
                            && sourceItem.Parent != destinationItem
                            && !(destinationItem.Url.AbsolutePath.TrimEnd('/') + "/").StartsWith(sourceItem.Url.AbsolutePath.TrimEnd('/') + "/", StringComparison.CurrentCultureIgnoreCase)
                            && DataItem.IsParentOfType(destinationItem.GetType(), sourceItem.GetType())
                            && (!isRecycleBin || (!RecycleBin.IsInRecycleBin(sourceItem) && ClipboardManager.CanMoveDataItem(sourceItem, destinationParent)));
                        if (!canDrop)
                        {
                            break;
                        }
                    }
                }
                if (canDrop)
                {
                    // The cache holds the destination at index 0, followed by the sources in
                    // order; DropUrisCached depends on this layout.
                    m_CachedDropUris = new List<Uri>();
                    m_CachedDropUris.Add(destinationItem.Url);
                    m_CachedDropUris.AddRange(sourceItems);
                }
            }
            return canDrop;
        }

        private bool DropUrisCached(Uri destinationUri, IEnumerable<Uri> dropUris)
        {
            // Matches only when the cache holds a destination plus at least one source, the
            // destination URI is equal, and the sources are equal in the same order.
            return m_CachedDropUris != null
                && m_CachedDropUris.Count > 1
                && m_CachedDropUris[0] == destinationUri
                && m_CachedDropUris.Skip(1).SequenceEqual(dropUris);
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            Point clientPoint = m_TreeFolders.PointToClient(new Point(e.X, e.Y));
            DataItemNode node = m_TreeFolders.GetNodeAtPoint(clientPoint) as DataItemNode;

            // File drops are handled first and always end here. If every file can be imported, it
            // is an external import into the target; otherwise the first file is restored as a
            // backup into the target item and the restored node is shown.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                m_TreeDragOver = false;
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                m_DragHighlightTracker.ClearHighlightNode();
                m_Dragging = false;
                if (node != null)
                {
                    m_MouseDown = false;
                    if (IsExternalImport(files))
                    {
                        IParentItem parentItem = node.DataItem as IParentItem;
                        if (parentItem != null)
                        {
                            ConsoleHelper.PerformExternalDataImport(parentItem.Url, files);
                        }
                        return;
                    }

                    string restoredName;
                    IDataItem targetItem = node.DataItem;
                    // Only files[0] is restored; any other dropped files are ignored on this path.
                    DataOperator.RestoreData(targetItem, files[0], out restoredName, FindForm());
                    ShowRestoredNode(restoredName);
                }
                return;
            }

            m_TreeDragOver = false;
            m_DragHighlightTracker.ClearHighlightNode();
            m_Dragging = false;

            UriItems uriItems = null;
            if (e.Data.GetDataPresent(typeof(UriItems)))
            {
                uriItems = e.Data.GetData(typeof(UriItems)) as UriItems;
            }
            else if (DragDropHelper.GetUriDataPresent(e.Data))
            {
                uriItems = new UriItems();
                uriItems.AddMany(DragDropHelper.GetUriData(e.Data));
            }

            if (uriItems == null || uriItems.Count <= 0 || node == null)
            {
                return;
            }

            m_MouseDown = false;
            IDataItem dropItem = node.DataItem;
            if (dropItem == null)
            {
                return;
            }

            // The drop target is the node item's working copy, and it must be a parent item.
            IParentItem dropParent = dropItem.WorkingDataItem() as IParentItem;
            if (dropParent == null)
            {
                return;
            }

            if (RecycleBin.IsRecycleBin(dropParent))
            {
                RecycleDataItems(uriItems, dropParent);
                return;
            }
            // Only the first URI is checked to decide whether the whole drop is a restore from the
            // recycle bin.
            if (RecycleBin.IsInRecycleBin(uriItems[0]))
            {
                RestoreDataItems(uriItems, dropParent);
                return;
            }
            DropDataItems(e, uriItems, dropParent);
        }

        private bool IsExternalImport(IEnumerable<string> files)
        {
            // Every path must be an existing directory or be accepted by at least one plugin. An
            // empty list counts as an import, because All is true for no elements.
            return files.All(file => Directory.Exists(file) || m_Plugins.Any(plugin => plugin.CanImport(file)));
        }

        /// <summary>
        /// Restores recycled items by pasting them as a Cut into parentItem, with progress reported
        /// through ReportClipboardOperationProgress.
        /// </summary>
        private void RestoreDataItems(UriItems uriItems, IParentItem parentItem)
        {
            try
            {
                ClipboardData clipboardData = new ClipboardData(ClipboardOperation.Cut, uriItems);
                ClipboardManager.PasteFromClipboard(
                    parentItem,
                    clipboardData,
                    FindForm(),
                    ReportClipboardOperationProgress,
                    (result, parentUri, affectedUris) =>
                    {
                        // On success, and only while the control is not disposed, the parent is
                        // force-reloaded and the recycle bin view is refreshed.
                        if (!IsDisposed && result == ClipboardOperationResult.Success)
                        {
                            if (parentUri != null)
                            {
                                ReloadNodeItem(parentUri, true);
                            }
                            DataOperator.RefreshRecycleBin(this);
                        }
                    });
            }
            catch (Exception ex)
            {
                // An exception while starting the paste is reported and then the tree is updated
                // with UpdateTree.
                ChromeleonExceptionHandler.ReportError(ex);
                UpdateTree();
            }
        }
    }
}
