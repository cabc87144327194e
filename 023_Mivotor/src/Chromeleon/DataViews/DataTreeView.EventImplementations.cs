/*
 * Handles the data tree's mouse, keyboard, label-edit, paint and data-item notifications, plus the
 * helpers that fill and collapse folder nodes. A right-click rebuilds the shared context menu for
 * the clicked node's item kind and keeps that node in m_RightMouseNode. The painter reads it to
 * highlight the node, and the menu-command handlers read it through RightMouseItem before calling
 * ResetRMouseAction. A label edit first passes OnTreeNodeValidating, which may cancel it, then
 * OnTreeNodeValidated, which either creates a parentless folder inside a new transaction or
 * renames an existing item, ending with EndTreeEdit. Commit, rollback and dispose notifications
 * from data items refresh, collapse or reselect the matching nodes, and folder nodes carry a dummy
 * child until AddSubItems fills in their accessible children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using System.Transactions;
using Mivotor.Chromeleon.ConsoleFramework;
using System.Windows.Forms;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Common.Configuration;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common;
using Mivotor.EventsHelper;
using Syncfusion.Drawing;
using System.Drawing;

namespace Mivotor.Chromeleon.DataViews
{
    /// <summary>
    /// Provides a Data Tree View
    /// </summary>
    public partial class DataTreeView : UserControl
    {
        #region Event Implementations

        /// <summary>
        /// On a right-click, rebuilds m_ContextMenu for the node under the pointer and shows it
        /// there. On any other button, it records the node and the pressed state for OnTreeMouseUp.
        /// In both cases a label edit still running on the selected node is ended.
        /// </summary>
        private void OnTreeMouseDown(object sender, MouseEventArgs e)
        {
            // This empty item only marks the slot in the chosen item list where third-party
            // entries belong; the finally block takes it out again once the menu has been shown.
            var submenuItem = new ToolStripMenuItem();
            try
            {
                // Kept so the painter can draw the old selection in inactive colours while a menu
                // is pending; OnTreeMouseUp clears it unless m_RightMouseNode is set.
                m_SaveSelectedNode = SelectedNode;
                if (e.Button == MouseButtons.Right)
                {
                    // Empty space or a node that is not a DataItemNode yields null here, so no
                    // menu is shown and m_RightMouseNode is null for the following mouse-up.
                    m_RightMouseNode = m_TreeFolders.GetNodeAtPoint(e.Location) as DataItemNode;
                    if (m_RightMouseNode != null)
                    {
                        // The menu items are shared instances reused by every branch below, so the
                        // previous right-click's set must be removed before a new set is added.
                        m_ContextMenu.Items.Clear();

                        // Tested before the type checks so the recycle bin gets only the audit
                        // trail and empty commands, and the flag also keeps third-party items off
                        // its menu.
                        bool isRecycleBin = RecycleBin.IsRecycleBin(m_RightMouseNode.DataItem);
                        if (isRecycleBin)
                        {
                            m_ContextMenu.Items.AddRange(
                                new ToolStripItem[] {
                                    m_ShowAuditTrailMenuItem,
                                    m_MenuItemEmptyRecycleBin,
                                });
                        }
                        else if (m_RightMouseNode.DataItem is IDataSource)
                        {
                            // A data vault root gets paste, creation and favorite entries but no
                            // cut, copy, rename or delete.
                            m_ContextMenu.Items.AddRange(
                                new ToolStripItem[] {
                                    m_PasteMenuItem,
                                    m_SeparatorAfterPaste,
                                    m_NewFolderMenuItem,
                                    m_NewSequenceMenuItem,
                                    m_NewQueryMenuItem,
                                    m_SeparatorAfterQuery,
                                    submenuItem,
                                    m_LockMenuItem,
                                    m_BackupMenuItem,
                                    m_ShowAuditTrailMenuItem,
                                    m_CustomVariablesMenuItem,
                                    m_PropertiesMenuItem,
                                    m_MenuItemDataVaultSeparator,
                                    m_MenuItemAddDataVaultFavorite,
                                    m_MenuItemRemoveDataVaultFavorite
                                });
                        }
                        else if (m_RightMouseNode.DataItem is IFolder)
                        {
                            m_ContextMenu.Items.AddRange(
                                new ToolStripItem[] {
                                    m_CutMenuItem,
                                    m_CopyMenuItem,
                                    m_PasteMenuItem,
                                    m_SeparatorAfterPaste,
                                    m_RenameMenuItem,
                                    m_DeleteMenuItem,
                                    m_NewFolderMenuItem,
                                    m_NewSequenceMenuItem,
                                    m_NewQueryMenuItem,
                                    m_SeparatorAfterQuery,
                                    submenuItem,
                                    m_LockMenuItem,
                                    m_BackupMenuItem,
                                    m_ShowAuditTrailMenuItem,
                                    m_PropertiesMenuItem
                                });
                        }
                        else if (m_RightMouseNode.DataItem is ISequence)
                        {
                            // Sequences get raw-data deletion, print, export and mark-as-native
                            // entries instead of the New commands.
                            m_ContextMenu.Items.AddRange(
                                new ToolStripItem[] {
                                    m_CutMenuItem,
                                    m_CopyMenuItem,
                                    m_PasteMenuItem,
                                    m_SeparatorAfterPaste,
                                    m_RenameMenuItem,
                                    m_DeleteMenuItem,
                                    m_DeleteRawDataMenuItem,
                                    m_SeparatorAfterQuery,
                                    m_PrintMenuItem,
                                    m_ExportMenuItem,
                                    m_MarkImportAsNativeMenuItem,
                                    m_SeparatorAfterExport,
                                    submenuItem,
                                    m_LockMenuItem,
                                    m_BackupMenuItem,
                                    m_ShowAuditTrailMenuItem,
                                    m_PropertiesMenuItem
                                });
                        }
                        else if (m_RightMouseNode.DataItem is IInjectionQueryDataItem)
                        {
                            m_ContextMenu.Items.AddRange(
                                new ToolStripItem[] {
                                    m_CutMenuItem,
                                    m_CopyMenuItem,
                                    m_PasteMenuItem,
                                    m_SeparatorAfterPaste,
                                    m_RenameMenuItem,
                                    m_DeleteMenuItem,
                                    m_SeparatorAfterQuery,
                                    submenuItem,
                                    m_LockMenuItem,
                                    m_BackupMenuItem,
                                    m_ShowAuditTrailMenuItem,
                                    m_PropertiesMenuItem
                                });
                        }

                        // If no branch above matched, the menu is still empty and the marker is
                        // absent, so index is -1 and the third-party items are appended after a
                        // separator. Example: with the marker at index 10 and two third-party
                        // items, they are inserted at 10 and 11, the separator at 12, and the
                        // marker moves to 13 until the finally block removes it.
                        if (!isRecycleBin && ThirdPartyItems.Count() > 0)
                        {
                            int index = m_ContextMenu.Items.IndexOf(submenuItem);
                            if (index < 0 || index == m_ContextMenu.Items.Count - 1)
                            {
                                m_ContextMenu.Items.Add(new ToolStripSeparator());
                                foreach (ToolStripMenuItem item in ThirdPartyItems)
                                    m_ContextMenu.Items.Add(item);
                            }
                            else
                            {
                                foreach (ToolStripMenuItem item in ThirdPartyItems)
                                    m_ContextMenu.Items.Insert(index++, item);

                                m_ContextMenu.Items.Insert(index, new ToolStripSeparator());
                            }
                        }

                        // Shown at the click point in the tree's own coordinates; the menu keeps
                        // m_RightMouseNode until OnContextMenuClosed or a command handler resets
                        // it.
                        m_ContextMenu.Show(m_TreeFolders, e.Location);
                    }
                }
                else
                {
                    // m_RightMouseNode is not touched on this path, so a pending right-click state
                    // survives a left-click.
                    m_MouseDownNode = m_TreeFolders.GetNodeAtPoint(e.Location) as DataItemNode;
                    m_MouseDown = true;
                }


                // Clicking anywhere in the tree ends an edit left open on the selected node.
                if ((SelectedNode != null) && (SelectedNode.IsEditing))
                {
                    m_TreeFolders.EndEdit();
                }

            }
            finally
            {
                // Runs even if building or showing the menu throws, so the shared menu never keeps
                // the marker for the next right-click.
                m_ContextMenu.Items.Remove(submenuItem);
            }
        }

        private void OnTreeMouseUp(object sender, MouseEventArgs e)
        {
            // A node that is not a DataItemNode, or empty space, gives null and nothing is
            // selected.
            DataItemNode ndCurrent = m_TreeFolders.GetNodeAtPoint(e.Location) as DataItemNode;
            // don't act on drag
            if (ndCurrent != null && ndCurrent == m_CurrentNode && m_RightMouseNode == null)
            {
                // Selection only happens when the button is released over m_CurrentNode and no
                // right-click node is pending.
                HandleNodeSelection(ndCurrent);
            }
            m_MouseDown = false;
            // don't reset selection if a context menu is active, it is not reset in OnMenuClosed
            // that should be ok as right mouse clicks are ignored when menuActive
            if (m_RightMouseNode == null)
                m_SaveSelectedNode = null;

            // The saved item URI is cleared on every mouse-up, independent of any pending context
            // menu.
            m_SavedSelectedItemUri = null;
        }

        // TreeView's TreeNodeAdvCancelableEditEventHandler event: occurs before the node is validated
        private void OnTreeNodeValidating(object sender, TreeNodeAdvCancelableEditEventArgs e)
        {
            // The node is cast and dereferenced without a null check, so every node that can be
            // label-edited must be a DataItemNode.
            DataItemNode dataItemNode = e.Node as DataItemNode;
            IDataItem dataItem = dataItemNode.DataItem;

            // Trimmed the same way as in OnTreeNodeValidated, so both handlers judge the same
            // text.
            string newName = ContainedObjectsHelper.TrimItemName(e.Label);

            // Cancels when the trimmed name is empty, or when an item that already has a parent
            // keeps its exact name (culture-sensitive, case-sensitive). A parentless item, the
            // tentative new folder, passes even with its unchanged name so that it still gets
            // created.
            if (String.IsNullOrEmpty(newName) || dataItem.Parent != null && String.Equals(dataItem.Name, newName, StringComparison.CurrentCulture))
            {
                e.Cancel = true;
                e.ContinueEditing = false;
                // BeginInvoke posts the cleanup to the control's message queue, so it runs after
                // this handler and the tree's cancel processing have returned.
                BeginInvoke(new Action(() =>
                {
                    // Ensure the data tree is not disposed. If it does, the coauthor fails to close properly.
                    // In specific scenario, this still could happen in some circumstances, but a better solution
                    // requires huge rearchitecture, and this should be enough to handle most cases.
                    if (!IsDisposed)
                    {
                        if (m_FocusNodeAfterRename != null)
                            RefocusNodeAfterRename();
                        EndTreeEdit();
                    }
                }));
                return;
            }

            // Validate the name entered and cancel the edit if the name is invalid.
            var itemType = ItemTypeCollection.KnownTypes[dataItem.GetType()];
            // The item type id of the item's runtime class decides which naming rules
            // ValidateItemName applies.
            var result = DataItemArgumentTester.ValidateItemName(newName, itemType.ItemTypeId);
            if (!result.Successful)
            {
                // Only the edit result is cancelled here; the message box is owned by the
                // containing form so it stays in front of it.
                e.Cancel = true;
                MessageBox.Show(
                    FindForm(),
                    result.Message,
                    Application.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation
                    );
            }
        }

        // This event is triggered after the node has been validated, but before it is being committed.
        // TreeView's TreeNodeAdvEditEventHandler event: occurs after the cell edit has completed and before it is discarded.
        private void OnTreeNodeValidated(object sender, TreeNodeAdvEditEventArgs e)
        {
            // Two paths, chosen by whether the item has a parent yet: a parentless item is created
            // as a folder, an item with a parent is renamed.
            DataItemNode nodeToEdit = e.Node as DataItemNode;
            IDataItem item = nodeToEdit.DataItem;

            try
            {
                string newName = ContainedObjectsHelper.TrimItemName(e.Label);
                // A null Parent marks the folder prepared by the new-folder action; setting the
                // name and parent below is what attaches it under the edited node's parent.
                if (item.Parent == null)
                {
                    DataItemNode parentNode = nodeToEdit.Parent as DataItemNode;
                    // The edited node's parent must be a DataItemNode whose item is a parent
                    // container, or the assignment below sets a null parent.
                    IParentItem parentItem = parentNode.DataItem as IParentItem;

                    // by using new transaction scope we make sure the folder creation and renaming
                    // belong to one and the same transaction which might later be aborted alltogether
                    using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                    {
                        item.Name = newName;
                        item.Parent = parentItem;

                        // request proper privilege and comment only after folder has been persisted
                        var result = ContainedObjectsHelper.AuthorizeAndComment(item, "CreateFolder", this);
                        // Returning without Complete lets the using block dispose the scope
                        // uncompleted, so the transaction holding the name and parent assignments
                        // is aborted; the finally block still ends the edit.
                        if (!result.IsAuthorized)
                        {
                            // consider it a rename in this case because the DoNewFolder handler has already
                            // created it in preparation for triggering the rename
                            m_EditingNode = null;
                            if (m_FocusNodeAfterRename == null)
                            {
                                // Focus falls back to the parent folder unless another target was
                                // already queued.
                                m_FocusNodeAfterRename = parentNode;
                            }
                            // no need to renew the editing node, the tentative folder is purged after auditing the create folder action
                            RefocusNodeAfterRename();
                            return;
                        }
                        if (!String.IsNullOrEmpty(result.Comment))
                        {
                            // The comment entered during authorization is attached to the current
                            // transaction before it is completed.
                            TransactionHelper.SetTransactionComment(Transaction.Current, result.Comment);
                        }

                        // Complete must come before the scope is disposed, or the creation is
                        // aborted; the queued focus target is cleared because the new folder is
                        // selected right after.
                        transactionScope.Complete();
                        m_FocusNodeAfterRename = null;

                        HandleNodeSelection(nodeToEdit);
                        ShowNodeInitially(nodeToEdit, item);
                    }
                }
                // rename already persisted corresponding data item
                else if (!DataOperator.RenameItem(item, newName))
                {
                    // When the rename is refused, the label is reset to item.Name so the tree does
                    // not show a name that was not applied.
                    nodeToEdit.Text = item.Name;
                }

                // When the restore operation fails with a conflict name,
                // we still want to refocus the node
                if (m_EditingNode != null && m_FocusNodeAfterRename == null)
                {
                    // Moves a pending editing node into the refocus slot only when no other target
                    // is queued, then clears it so the move happens once.
                    m_FocusNodeAfterRename = m_EditingNode;
                    m_EditingNode = null;
                }

                if (m_FocusNodeAfterRename != null)
                    RefocusNodeAfterRename();
            }
            catch (ArgumentException ae)
            {
                // Argument errors get a message-only report and the label is reverted. Any other
                // exception gets a full report and the tree is rebuilt with UpdateTree.
                ChromeleonExceptionHandler.ReportError(ae, ErrorReportMode.MessageOnly);
                nodeToEdit.Text = item.Name;
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
                UpdateTree();
            }
            finally
            {
                // Runs on every path, including the early return after failed authorization and
                // both exception paths.
                EndTreeEdit();
            }
        }

        /// <summary>
        /// Consumes the queued focus target: the field is cleared before selecting, so a call made
        /// again while the selection changes finds nothing to do. A node still in the tree is
        /// selected directly. A detached node (no Parent) is replaced by the node found under the
        /// same item URL, and when none is found the selection stays as it is. In every case, any
        /// selected item is then passed to ModifyTreeNode.
        /// </summary>
        private void RefocusNodeAfterRename()
        {
            if (m_FocusNodeAfterRename != null)
            {
                DataItemNode node = m_FocusNodeAfterRename;
                m_FocusNodeAfterRename = null;
                if (node.Parent != null)
                {
                    SelectedNode = node;
                }
                else
                {
                    // node is not part of a tree, find substitute by URI
                    IDataItem item = node.DataItem;
                    DataItemNode substNode = GetTreeNode(item.Url);
                    if (substNode != null)
                    {
                        SelectedNode = substNode;
                    }
                }

                // Focus the selected node if any
                if (SelectedItem != null)
                {
                    ModifyTreeNode(SelectedItem);
                }
            }
        }

        private void OnDataItemCommitted(object sender, DataItemCommittedEventArgs e)
        {
            // The sender is used without a null check, so only IDataItem instances may raise this
            // event.
            IDataItem item = sender as IDataItem;

            // Check if this item if forbidden to this user
            if (!item.CanAccessData())
            {
                // let's hide that data item
                CollapseItemNode(item);
            }

            // after creating a new item or renaming an existing one, this item may have a new parent or have been deleted
            if (!item.Deleted)
            {
                // Deleted items are skipped because they have no node to modify;
                // EnsureSelectedNode still runs for them, so the selection can move off them.
                ModifyTreeNode(item);
            }

            EnsureSelectedNode(item);

            // Ensure that tree is up to date
            m_TreeFolders.Update();
        }

        /// <summary>
        /// Restores the display after an item's changes were rolled back. Parentless items, such as
        /// a tentative folder, and items whose parent node is not in the tree are ignored.
        /// </summary>
        private void OnDataItemRolledBack(object sender, DataItemRolledBackEventArgs e)
        {
            IDataItem item = sender as IDataItem;
            if (item.Parent == null)
            {
                return;
            }

            IParentItem parent = item.Parent;
            DataItemNode parentNode = GetTreeNode(parent.Url);
            if (parentNode == null)
            {
                return;
            }

            foreach (DataItemNode node in parentNode.Nodes.OfType<DataItemNode>())
            {
                // Matched by reference against the item, so every child node showing this exact
                // instance redraws its rolled-back state before the same access, modify and
                // selection steps as after a commit.
                if (node.DataItem == item)
                {
                    node.Update();
                }
            }

            // Check if this item if forbidden to this user
            if (!item.CanAccessData())
            {
                // let's hide that data item
                CollapseItemNode(item);
            }

            // after creating a new item or renaming an existing one, this item may have a new parent or have been deleted
            if (!item.Deleted)
            {
                ModifyTreeNode(item);
            }

            EnsureSelectedNode(item);
        }

        /// <summary>
        /// Acts only for folders disposed by a reload or an external change, and not while
        /// m_ReloadingDataItem is set.
        /// </summary>
        private void OnDataItemDataDisposed(object sender, DisposeEventArgs e)
        {
            if (!m_ReloadingDataItem && (e.Reason == DisposeReason.Reload || e.Reason == DisposeReason.ExternalChange))
            {
                IFolder item = sender as IFolder;
                if (item != null)
                {
                    // We want to redisplay the node, but only if it's already there.  
                    // If not, this will e.g. cause the Sequences folder to pop up unnecessarily.
                    DataItemNode node = GetTreeNode(item.Url, false);
                    if (node != null)
                    {
                        // Only expanded nodes are refreshed, since their children are what the
                        // tree is showing.
                        if (node.Expanded)
                        {
                            // Check if this item if forbidden to this user
                            if (!item.CanAccessData())
                            {
                                // let's hide that data item
                                CollapseItemNode(item);
                            }

                            // after creating a new item or renaming an existing one, this item may have a new parent or have been deleted
                            if (!item.Deleted)
                            {
                                ModifyTreeNode(item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints a text background before the node is drawn. The right-click node gets the active
        /// selection colours so it looks selected while its menu is open. The inactive colours go
        /// to the node queued for refocus, to the saved selection while a right-click is pending,
        /// and, during a drag, to the selected node when the pointer is outside its bounds. The
        /// first branch wins when a node matches both.
        /// </summary>
        private void OnTreeBeforeNodePaint(object sender, TreeNodeAdvPaintEventArgs e)
        {
            BrushInfo brush = null;
            if (e.Node == m_RightMouseNode)
            {
                brush = m_TreeFolders.SelectedNodeBackground;
                e.ForeColor = m_TreeFolders.SelectedNodeForeColor;
            }
            else if (e.Node == m_FocusNodeAfterRename ||
                m_RightMouseNode != null && e.Node == m_SaveSelectedNode ||
                m_Dragging && e.Node == SelectedNode && !e.Bounds.Contains(m_TreeFolders.PointToClient(Control.MousePosition)))
            {
                brush = m_TreeFolders.InactiveSelectedNodeBackground;
                e.ForeColor = m_TreeFolders.InactiveSelectedNodeForeColor;
            }

            if (brush != null)
            {
                // Only the text bounds are filled, not the full row.
                BrushPaint.FillRectangle(e.Graphics, e.Node.TextBounds, brush);
            }
        }

        private void OnTreeAfterNodePaint(object sender, TreeNodeAdvPaintEventArgs e)
        {
            // Custom node drawing is skipped while the console is loading.
            if (!ConsoleLoading)
            {
                DataItemNode dataNode = e.Node as DataItemNode;
                if (dataNode != null)
                {
                    dataNode.DrawNode(e);
                }
            }
        }

        private void OnContextMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // After an item click, the right-click state is kept so the command's handler can
            // still read RightMouseItem; handlers such as print, export and empty recycle bin
            // reset it themselves. Any other close reason resets it at once.
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
            {
                ResetRMouseAction();
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (SelectedNode == null)
                return;

            // Keyboard commands are ignored during a label edit and on the recycle bin node.
            if (m_TreeFolders.IsEditing || RecycleBin.IsRecycleBin(SelectedItem))
                return;

            // check key combinations first

            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.C:
                        DataOperator.CopyItem(SelectedItem);
                        break;
                    case Keys.V:
                        // Paste targets the selected item, and signed items refuse both paste and
                        // cut; copy is allowed on them.
                        if (!SelectedItem.IsSigned())
                        {
                            PasteItem(SelectedItem);
                        }
                        break;
                    case Keys.X:
                        if (!SelectedItem.IsSigned())
                        {
                            DataOperator.CutItem(SelectedItem);
                        }
                        break;
                }
            }
            else
            {
                switch (e.KeyCode)
                {
                    case Keys.Add:
                    case Keys.Oemplus:
                        if (!SelectedNode.Expanded)
                        {
                            ExpandNode(SelectedNode);
                        }
                        break;
                    case Keys.Subtract:
                    case Keys.OemMinus:
                        if (SelectedNode.Expanded)
                        {
                            // Minus collapses the whole subtree, while plus expands only the
                            // selected node.
                            SelectedNode.CollapseAll();
                        }
                        break;
                    case Keys.Delete:
                        {
                            if (!m_TreeFolders.IsEditing)
                            {
                                IDataItem item = SelectedItem;

                                // Example: an unlocked, unsigned item is deleted. A locked folder
                                // is never deleted. A locked sequence is deleted only if user mode
                                // is on, the DeleteLockedSequence privilege check succeeds and the
                                // sequence is not signed.
                                bool isDeletionPossible = !item.Locked;
                                if (item.Locked && item is ISequence && LogonData.IsUserModeEnabled)
                                {
                                    isDeletionPossible = TryHasPrivilege(item, "DeleteLockedSequence");
                                }

                                if (isDeletionPossible && !item.IsSigned())
                                {
                                    DeleteNode(SelectedNode);
                                }
                            }
                            break;
                        }
                }
            }
        }

        private void OnPrintSequence(object sender, EventArgs e)
        {
            try
            {
                // The right-clicked item takes priority over the selection, so the menu prints
                // what was clicked even when another node is selected.
                IDataItem dataItem = RightMouseItem ?? SelectedItem;
                if (dataItem != null)
                {
                    // The working item decides; anything that is not a sequence is ignored without
                    // a message.
                    if (dataItem.WorkingDataItem() is ISequence sequence)
                    {
                        ConsoleHelper.PrintSequence(sequence, FindForm());
                    }
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
            // Placed after the try block, so the right-click state is reset after success, after a
            // reported error and when nothing was printed.
            ResetRMouseAction();
        }

        private void OnExportSequence(object sender, EventArgs e)
        {
            try
            {
                // Same rules as printing: the right-clicked item first, only sequences exported,
                // errors reported, then the right-click state reset.
                IDataItem dataItem = RightMouseItem ?? SelectedItem;
                if (dataItem != null)
                {
                    var sequence = dataItem.WorkingDataItem() as ISequence;
                    if (sequence != null)
                    {
                        ConsoleHelper.ExportSequence(sequence, FindForm());
                    }
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
            ResetRMouseAction();
        }

        /// <summary>
        /// Returns null when no data vault node is found for the current selection.
        /// </summary>
        public IDataSource GetSelectedDataVault()
        {
            DataVaultNode dataVaultNode = GetSelectedDataVaultNode();
            if (dataVaultNode == null)
            {
                return null;
            }
            return dataVaultNode.DataVault;
        }

        public static Uri GetLastSelectedItemUri()
        {
            Uri previousUri;
            // The result of TryReadUserSetting is not checked, so whatever the out parameter holds
            // is returned.
            CmConfiguration.TryReadUserSetting(m_DataTreeSectionName, m_SelectedDataItemSettingName, out previousUri);
            return previousUri;
        }

        /// <summary>
        /// Stored as a per-user setting under the same section and key that GetLastSelectedItemUri
        /// reads.
        /// </summary>
        public static void SetLastSelectedItemUri(Uri uri)
        {
            CmConfiguration.TryWriteUserSetting(m_DataTreeSectionName, m_SelectedDataItemSettingName, uri);
        }

        /// <summary>
        /// True only when the selected item's working item is a parent container and the clipboard
        /// content may be pasted into it.
        /// </summary>
        public bool CanPasteNode()
        {
            var dataItem = SelectedItem;
            if (dataItem != null)
            {
                var parentItem = dataItem.WorkingDataItem() as IParentItem;
                return parentItem != null && ClipboardManager.CanPasteFromClipboard(parentItem);
            }
            return false;
        }

        public bool CanDeleteNode()
        {
            return CanDeleteItem(SelectedItem);
        }

        /// <summary>
        /// Decides whether a node's item may be edited. A parentless subfolder, the tentative new
        /// folder, is always editable. An item without a data source, the recycle bin, or an item
        /// in an inaccessible vault is not. Otherwise, parentless items are editable and other
        /// items need an editable working item.
        /// </summary>
        private bool IsDataEditable(DataItemNode node)
        {
            IDataItem dataItem = node.DataItem;
            if (dataItem is ISubFolder && dataItem.Parent == null)
            {
                return true;
            }

            if (dataItem == null || dataItem.DataSource == null || RecycleBin.IsRecycleBin(dataItem) || !DataVaultStatusManagerHelper.IsAccessible(dataItem.DataSource))
            {
                return false;
            }

            IDataItem workingItem = dataItem.WorkingDataItem();
            return dataItem.Parent == null || workingItem != null && ConsoleHelper.IsDataEditable(workingItem);
        }

        private void OnEditCancelled(object sender, TreeNodeAdvEditEventArgs e)
        {
            // Only cancelling the tracked editing node triggers the refocus; the edit is ended for
            // any node.
            if (e.Node == m_EditingNode)
            {
                m_EditingNode = null;
                if (m_FocusNodeAfterRename != null)
                    RefocusNodeAfterRename();
            }
            EndTreeEdit();
        }

        private void OnAddDataVaultFavorite(object sender, EventArgs e)
        {
            SetDataVaultFavorite(true);
        }
        private void OnRemoveDataVaultFavorite(object sender, EventArgs e)
        {
            SetDataVaultFavorite(false);
        }

        private void OnFilterBarPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(FilterBar.ViewOption):
                    // A view option change reapplies the data vault filter at once.
                    ChangeDataVaultFilter(m_FilterBar.ViewOption);
                    break;

                case nameof(FilterBar.FilterText):
                    // Stop followed by Start restarts the timer's full interval, so typing keeps
                    // pushing back its next tick until the text stops changing.
                    m_Timer.Stop();
                    m_DelaySelect = false;
                    m_Timer.Start();
                    break;
            }
        }

        private void OnEmptyRecycleBin(object sender, EventArgs e)
        {
            ISubFolder recycleBin = RightMouseItem as ISubFolder;
            // Acts only when the right-clicked item is the recycle bin; the callbacks reload the
            // parent of each affected URI and then refresh the recycle bin view.
            if (recycleBin != null && RecycleBin.IsRecycleBin(recycleBin))
            {
                DataOperator.EmptyRecycleBin(
                    recycleBin,
                    FindForm(),
                    (type, affectedUri) => affectedUri.ReloadParentUri(),
                    (result, parentUri, affectedUris) => DataOperator.RefreshRecycleBin(this));
            }
            ResetRMouseAction();
        }

        private void OnRunningSequencesChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues the repaint on the control's UI thread without blocking the
            // caller.
            BeginInvoke(new Action(m_TreeFolders.Refresh));
        }
        #endregion

        /// <summary>
        /// Add a DummyNode to the provided TreeViewNode. Used to have Windows show the '+'/'-' Node Indicator.
        /// </summary>
        private static void AddDummyNode(TreeNodeAdv parent)
        {
            // The empty-text child gives the collapsed node an expander; it is not a DataItemNode,
            // so the OfType filters elsewhere skip it.
            parent.Expanded = false;
            TreeNodeAdv node = new TreeNodeAdv(String.Empty);
            parent.Nodes.Add(node);
        }

        private void AddSubItems(DataItemNode parentNode)
        {
            AddSubItems(parentNode.DataItem as IFolder, parentNode);
        }

        /// <summary>
        /// Adds nodes for a folder's visible children without duplicating existing ones. Nothing is
        /// added for a non-folder, a folder in an inaccessible vault, the recycle bin, or a folder
        /// without access.
        /// </summary>
        private void AddSubItems(IFolder parentFolder, DataItemNode node)
        {
            if (parentFolder == null)
                return;
            if (parentFolder.DataSource != null && !DataVaultStatusManagerHelper.IsAccessible(parentFolder.DataSource))
                return;

            if (RecycleBin.IsRecycleBin(parentFolder))
                return;

            if (parentFolder.HasAccess())
            {
                List<IDataItem> itemsToShow = new List<IDataItem>();
                // Only accessible subfolders, sequences and injection queries are listed; children
                // of any other kind are left out of the tree.
                foreach (IDataItem item in parentFolder.Children)
                {
                    var subFolder = item as ISubFolder;
                    if (subFolder != null && subFolder.CanAccessData())
                    {
                        itemsToShow.Add(item);
                        continue;
                    }

                    var sequence = item as ISequence;
                    if (sequence != null && sequence.CanAccessData())
                    {
                        itemsToShow.Add(item);
                        continue;
                    }

                    var query = item as IInjectionQueryDataItem;
                    if (query != null && query.CanAccessData())
                    {
                        itemsToShow.Add(query);
                        continue;
                    }
                }

                var existingItems = node.Nodes.OfType<DataItemNode>().Select(item => item.DataItem).ToList();

                // Except removes items that already have a node and duplicates in the list.
                // Example: children A, B and C with A already shown add nodes for B and C only,
                // and then all nodes are re-sorted with m_Comparer.
                foreach (IDataItem item in itemsToShow.Except(existingItems))
                {
                    AddItemNode(node, item);
                }
                node.Nodes.Sort(m_Comparer);
            }
        }

        /// <summary>
        /// Appends without sorting, so a caller adding several nodes sorts once afterwards, as
        /// AddSubItems does.
        /// </summary>
        private void AddItemNode(DataItemNode parentNode, IDataItem item)
        {
            DataItemNode itemNode = new DataItemNode(item);
            parentNode.Nodes.Add(itemNode);

            ShowNodeInitially(itemNode, item);
        }

        private void CollapseNode(DataItemNode node)
        {
            try
            {
                // Unsubscribed so collapsing the subtree does not re-enter OnTreeAfterCollapse;
                // the finally block subscribes it again even when an exception occurs.
                m_TreeFolders.AfterCollapse -= OnTreeAfterCollapse;
                m_TreeFolders.BeginUpdate(Syncfusion.Windows.Forms.BeginUpdateOptions.PreserveScroll);
                // Child items are detached before the nodes are cleared, while the nodes still
                // reference them.
                CollapseAllNodes(node.Nodes);
                node.Nodes.Clear();
                // The dummy child lets the node be expanded again, which refills it with current
                // children.
                AddDummyNode(node);
            }
            finally
            {
                // this is necessary to ensure, that the node is repainted correctly
                m_TreeFolders.EndUpdate(false);
                // EndUpdate(false) alone does not repaint, so Update forces the repaint.
                m_TreeFolders.Update();
                m_TreeFolders.AfterCollapse += OnTreeAfterCollapse;
            }
        }

        /// <summary>
        /// Walks the subtree depth-first and detaches each node's data item; entries that are not
        /// DataItemNode, such as dummy nodes, are skipped.
        /// </summary>
        private void CollapseAllNodes(TreeNodeAdvCollection nodes)
        {
            foreach (DataItemNode node in nodes.OfType<DataItemNode>())
            {
                IDataItem dataItem = node.DataItem;
                if (dataItem != null)
                {
                    // stop treating dataItem as independent item, forget
                    // about changes to observe or to undo
                    DetachNodeItem(dataItem);
                }
                if (node.HasChildren)
                {
                    // also detach all child nodes' items
                    CollapseAllNodes(node.Nodes);
                }
            }
        }
    }
}
