/*
 * Handles the context-menu commands and tree events of a tree whose top level holds data vault
 * nodes and whose lower levels hold data item nodes. Each menu handler acts on the right-clicked
 * node (m_RightMouseNode / RightMouseItem), mostly through its working data item, and ends with
 * ResetRMouseAction. OnContextMenuOpening sets which commands are enabled before the menu shows.
 * Mouse selection is deferred: OnTreeBeforeSelect sets m_DelaySelect and starts m_Timer, and
 * OnTimerTick later calls HandleNodeSelection. The same timer also applies filter bar changes.
 * VerifyDataVault decides whether a vault may be opened or expanded, and may start a status check
 * in the background.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

using log4net;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.CommonControls.ObjectProperties;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

#nullable enable

namespace Mivotor.Chromeleon.DataViews
{
    public partial class DataTreeView : UserControl
    {
        /// <summary>
        /// Reselects the item at url by first finding the vault node whose Url matches the vault
        /// part of url. If that vault cannot be verified yet, the vault node is selected instead
        /// and url is kept in m_SavedSelectedItemUri. OnTimerTick later clears that field.
        /// </summary>
        private void RestoreSelectedNode(Uri url)
        {
            Uri? dataVaultUri = ContainedObjectsHelper.GetDataVaultUri(url);
            if (dataVaultUri == null)
                return;

            DataVaultNode? vaultNode = null;
            // The foreach casts each top-level node to DataVaultNode, so the root level must hold
            // only vault nodes.
            foreach (DataVaultNode node in m_TreeFolders.Nodes)
            {
                if (UriHelper.IsUriMatch(node.DataVault.Url, dataVaultUri))
                {
                    vaultNode = node;
                    break;
                }
            }

            if (vaultNode == null)
                return;

            // async is true, so an unchecked remote vault returns false here and starts a status
            // check instead of blocking.
            if (VerifyDataVault(vaultNode, true))
            {
                SelectUnknownDataItemUri(url);
                return;
            }

            // The item itself is not reachable yet, so the vault node becomes the selection and
            // the target URI is remembered.
            m_SavedSelectedItemUri = url;
            SelectedNode = vaultNode;
            ModifyTreeNode(vaultNode);
        }

        #region Events

        #region Context Menu Item Events

        /// <summary>
        /// Backs up the working copy of the right-clicked item, not the item object the node holds.
        /// </summary>
        private void OnBackupData(object sender, EventArgs e)
        {
            IDataItem dataItem = RightMouseItem;
            if (dataItem != null)
            {
                IDataItem item = dataItem.WorkingDataItem();
                if (item != null)
                    BackupDataItem(item);
            }

            ResetRMouseAction();
        }

        /// <summary>
        /// The checks below run in order and return early: vault without access, active downtime,
        /// recycle bin, item without access, and then the general rules. Each early case leaves the
        /// remaining items as they were set before.
        /// </summary>
        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var emptyNode = m_TreeFolders.RMouseDownNode as DataItemNode;
            if (emptyNode != null)
            {
                if (emptyNode is DataVaultNode dataVaultNode)
                {
                    // Exactly one of the add/remove favorite items is enabled, depending on
                    // whether the vault is already a favorite.
                    m_MenuItemAddDataVaultFavorite.Enabled = !DataVaultFavorites.IsFavorite(dataVaultNode.DataVault);
                    m_MenuItemRemoveDataVaultFavorite.Enabled = !m_MenuItemAddDataVaultFavorite.Enabled;

                    if (!VerifyDataVault(dataVaultNode, false) || !AccessCheck.HasAccess(dataVaultNode.DataVault))
                    {
                        // Only the favorite menu items stay enabled for an inaccessible data vault.
                        m_ContextMenu.Items.Cast<ToolStripItem>().Except(FavoriteMenuItems).ToList().ForEach(s => s.Enabled = false);

                        // Properties is still offered to users who may change security settings,
                        // either globally for the vault's org unit or on the vault itself.
                        if (LogonData.HasPrivilegeForOrgUnit("ModifyGlobalSecuritySettings", dataVaultNode.DataVault.OrgUnit)
                            || TryHasPrivilege(dataVaultNode.DataVault, "ModifyDataVaultSecuritySettings"))
                            m_PropertiesMenuItem.Enabled = true;

                        return;
                    }
                }

                IDataItem dataItem = emptyNode.DataItem;
                IDataItem item = dataItem.WorkingDataItem();
                // An active downtime disables every item but Properties, and the checks and
                // general rules below are skipped.
                if (item.IsActiveDowntime())
                {
                    // Disable all menu items for active downtimes.
                    m_ContextMenu.Items.Cast<ToolStripItem>().ToList().ForEach(s => s.Enabled = false);
                    m_PropertiesMenuItem.Enabled = true;
                    return;
                }

                // For the recycle bin, only Empty Recycle Bin is updated, and only when it holds
                // recycled items; all other items keep their earlier Enabled state.
                if (RecycleBin.IsRecycleBin(item))
                {
                    m_MenuItemEmptyRecycleBin.Enabled = RecycleBin.GetRecycledItems(item as ISubFolder).Any();
                    return;
                }

                // An item without access gets only Audit Trail, plus Properties for users with the
                // global security privilege or, for folders, the vault security privilege.
                if (!AccessCheck.HasAccess(item))
                {
                    m_ContextMenu.Items.Cast<ToolStripItem>().ToList().ForEach(s => s.Enabled = false);
                    string? orgUnit = item.DataSource?.OrgUnit;
                    if (LogonData.HasPrivilegeForOrgUnit("ModifyGlobalSecuritySettings", orgUnit)
                        || (item is IFolder && TryHasPrivilege(item, "ModifyDataVaultSecuritySettings")))
                        m_PropertiesMenuItem.Enabled = true;
                    m_ShowAuditTrailMenuItem.Enabled = true;
                    return;
                }

                // From here on, the item is accessible. Each flag below feeds one or more of the
                // Enabled settings at the end.
                bool itemIsLocked = item.Locked;

                // No write access for datastores
                bool existDataSource = item.DataSource != null &&
                        item.DataSource.DataSource.Type == DataSourceType.Chromeleon;

                // Creating items (folder, sequence, query) is only allowed inside a folder.
                bool isFolder = item is IFolder;
                bool isSigned = item.IsSigned();

                IParentItem? folder = item as IParentItem;

                // You cannot paste items into signed folders
                bool canPaste = folder != null && ClipboardManager.CanPasteFromClipboard(folder) && !isSigned;

                // Locking needs a lockable item with a parent that is not itself locked; a
                // top-level item without a parent can never be locked.
                bool canLock = item is ILockableItem && item.Parent != null && !item.Parent.Locked;

                // canDelete drives both Cut and Delete, since cutting removes the item from its
                // place.
                var canDelete = CanDeleteItem(item);

                // You cannot rename or delete data source
                bool renderDataSource = (emptyNode is DataVaultNode);

                // The ISequence cast is used for Delete Raw Data and for Mark Import As Native.
                var downtime = item as ISequence;

                var injectionItem = item as IInjectionQueryDataItem;

                // The conditional binds last, so this reads (!existDataSource || itemIsLocked) ?
                // false : isFolder. For example, an unlocked folder in a Chromeleon data source
                // gives true, and the same folder when locked gives false.
                m_NewFolderMenuItem.Enabled = !existDataSource || itemIsLocked ? false : isFolder;
                m_NewSequenceMenuItem.Enabled = !existDataSource || itemIsLocked ? false : isFolder;
                m_NewQueryMenuItem.Enabled = !existDataSource || itemIsLocked ? false : isFolder;
                m_CutMenuItem.Enabled = existDataSource && canDelete && !renderDataSource;
                m_PasteMenuItem.Enabled = !existDataSource || itemIsLocked ? false : canPaste;
                // A temporary injection query cannot be renamed, in addition to the lock,
                // signature and vault checks.
                m_RenameMenuItem.Enabled = existDataSource && !itemIsLocked && !renderDataSource && !isSigned
                    && !(injectionItem != null && InjectionQueryHelper.IsTemporaryQuery(injectionItem));
                m_DeleteMenuItem.Enabled = existDataSource && canDelete && !isSigned;
                m_DeleteRawDataMenuItem.Enabled = downtime != null && ConsoleHelper.IsDataEditable(downtime);
                m_LockMenuItem.Enabled = existDataSource && canLock && !isSigned;
                // The lock item shows a check mark for items that are already locked.
                m_LockMenuItem.Checked = itemIsLocked;
                // Custom variables are only offered on vault nodes of a writable, unlocked data
                // source.
                m_CustomVariablesMenuItem.Enabled = !existDataSource || itemIsLocked ? false : renderDataSource;
                m_BackupMenuItem.Enabled = existDataSource;
                m_ShowAuditTrailMenuItem.Enabled = true;
                m_PropertiesMenuItem.Enabled = true;
                // Needs an imported ISequence that displays imported results, is writable,
                // unlocked and unsigned, and has no modified electronic report.
                m_MarkImportAsNativeMenuItem.Enabled = existDataSource && !itemIsLocked && !isSigned && downtime != null && downtime.Imported && downtime.DisplayingImportedResults
                    && !downtime.ContainsModifiedElectronicReport();
            }
        }

        /// <summary>
        /// Copies the working copy of the item; Cut below passes RightMouseItem as it is.
        /// </summary>
        private void OnCopyTreeNode(object sender, EventArgs e)
        {
            IDataItem dataItem = RightMouseItem;
            if (dataItem != null)
            {
                IDataItem item = dataItem.WorkingDataItem();
                if (item != null)
                    DataOperator.CopyItem(item);
            }

            ResetRMouseAction();
        }

        private void OnCutTreeNode(object sender, EventArgs e)
        {
            DataOperator.CutItem(RightMouseItem);

            ResetRMouseAction();
        }

        private void OnDeleteTreeNode(object sender, EventArgs e)
        {
            DeleteNode(m_RightMouseNode);

            ResetRMouseAction();
        }

        /// <summary>
        /// Deletes raw data of the right-clicked item with a progress display. The callback then
        /// saves and refreshes the affected item.
        /// </summary>
        private void OnDeleteRawData(object sender, EventArgs e)
        {
            if (m_RightMouseNode != null)
            {
                var dataItem = m_RightMouseNode.DataItem;
                // Captured before the delete starts, so that the callback can see whether unsaved
                // changes already existed.
                var transactionContextModified = DataTransactionContext.IsTransactionContextModified(dataItem);
                var clipboardOpCallback = new Action<ClipboardOperationResult, Uri, IEnumerable<Uri>>(
                    (ClipboardOperationResult result, Uri parentUri, IEnumerable<Uri> affectedUris) =>
                    {
                        // if the treeview has been disposed or there could be pending tx changes - bail
                        if (IsDisposed || transactionContextModified || parentUri == null || affectedUris == null || !affectedUris.Any())
                            return;

                        // The single affected URI is looked up in ItemCache. Nothing happens if
                        // that item is not cached.
                        if (ItemCache.TryGetItem(affectedUris.Single(), out IDataItem? parentItem))
                        {
                            // The save may leave changes behind. Any that remain are rolled back
                            // so the context does not stay modified.
                            DataTransactionContext.DoSaveAll(parentItem, this);
                            if (DataTransactionContext.IsTransactionContextModified(parentItem))
                                DataTransactionContext.RollbackAllItems(parentItem);

                            // With a console environment, the data navigator is refreshed through
                            // its Refresh feature; otherwise only this tree reloads the node.
                            if (ConsoleEnvironment != null)
                                ConsoleEnvironment.LazyInvokeObjectFeature(ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh, parentItem.Url, true);
                            else
                                ReloadNodeItem(parentItem.Url);
                        }
                    });
                ClipboardManager.DeleteRawDataWithProgress(new[] { dataItem }, FindForm(), true, ReportClipboardOperationProgress, clipboardOpCallback);
            }

            ResetRMouseAction();
        }

        private void OnLockData(object sender, EventArgs e)
        {
            DataOperator.LockItem(RightMouseItem, ParentForm);

            ResetRMouseAction();
        }

        /// <summary>
        /// Requests authorization, with a comment, for the item's privilege ids. The import is
        /// marked as native only if authorized, and the tree refreshes only when marking succeeds.
        /// </summary>
        private void OnMarkImportAsNative(object sender, EventArgs e)
        {
            if (RightMouseItem != null)
            {
                var privIds = RightMouseItem.GetPrivilegeIds();
                var authorizationResult = ContainedObjectsHelper.AuthorizeAndComment(RightMouseItem, privIds, this);
                if (authorizationResult.IsAuthorized &&
                    DataOperator.MarkImportAsNative(RightMouseItem, ParentForm, true, authorizationResult.Comment))
                    RefreshSelectedNode();
            }

            ResetRMouseAction();
        }

        /// <summary>
        /// The folder is read from the right-mouse state before that state is reset. Creation
        /// happens after the reset.
        /// </summary>
        private void OnNewFolder(object sender, EventArgs e)
        {
            var rightMouseItem = RightMouseItem as IFolder;

            ResetRMouseAction();

            if (rightMouseItem != null)
                CreateNewFolder(rightMouseItem);
        }

        /// <summary>
        /// Runs only when the current selection may be left. ModifyTreeNode runs on the folder
        /// first, and then the new query's node is looked up and selected.
        /// </summary>
        private void OnNewInjectionQuery(object sender, EventArgs e)
        {
            if (RightMouseItem is IFolder folder && CanLeaveSelectedNode)
            {
                ResetRMouseAction();
                ModifyTreeNode(folder);
                if (ConsoleHelper.TryCreateInjectionQuery(ConsoleEnvironment, folder, out var newQuery))
                {
                    DataItemNode? node = GetTreeNode(newQuery.Url, true);
                    this.SelectedNode = node;
                }
            }

            ResetRMouseAction();
        }

        /// <summary>
        /// The cast yields null when the right-clicked item is not a folder; TryCreateSequence
        /// receives that null as it is.
        /// </summary>
        private void OnNewSequence(object? sender, EventArgs e)
        {
            if (ConsoleEnvironment != null &&
                ConsoleEnvironment.TryCreateSequence(RightMouseItem as IFolder, out var seqcnt))
                this.SelectedNode = GetTreeNode(seqcnt.Url, true);

            ResetRMouseAction();
        }

        private void OnPasteTreeNode(object sender, EventArgs e)
        {
            PasteItem(RightMouseItem);

            ResetRMouseAction();
        }

        /// <summary>
        /// While m_FocusNodeAfterRename is set, OnTreeBeforeSelect lets every selection through,
        /// and OnTreeAfterSelect does not call HandleNodeSelection.
        /// </summary>
        private void OnRenameTreeNode(object sender, EventArgs e)
        {
            m_FocusNodeAfterRename = m_SaveSelectedNode;

            RenameTreeNode(m_RightMouseNode);

            ResetRMouseAction();
        }

        private void OnShowAuditTrail(object sender, EventArgs e)
        {
            IDataItem dataItem = RightMouseItem;
            if (dataItem != null)
            {
                IDataItem item = dataItem.WorkingDataItem();
                if (item != null)
                    ObjectAudittrail.Instance.OpenObjectAudittrail(item.Url);
            }

            ResetRMouseAction();
        }

        /// <summary>
        /// Returns without ResetRMouseAction when no node was right-clicked.
        /// </summary>
        private void OnShowProperties(object sender, EventArgs e)
        {
            if (m_RightMouseNode == null)
                return;

            IDataItem dataItem = RightMouseItem;
            if (dataItem != null)
            {
                IDataItem item = dataItem.WorkingDataItem();
                // The selected injection query shows its properties through its own console feature.
                if (ConsoleEnvironment != null && ConsoleEnvironment.SelectedDataItem == item && ConsoleEnvironment.SelectedDataItem is IInjectionQueryDataItem)
                    ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.InjectionQueryView, ConsoleFeatures.ShowProperties);
                else
                    MethodWrapper.Invoke(DoShowProperties, item, GeneralExceptionHandler);
            }

            ResetRMouseAction();
        }

        private static void GeneralExceptionHandler(Exception ex) => ChromeleonExceptionHandler.ReportError(ex);

        /// <summary>
        /// Shows the properties dialog and settles the transaction. If the item already had unsaved
        /// changes, this method neither saves nor rolls back. Otherwise, OK saves everything and
        /// rolls back what the save left, and any other result rolls back.
        /// </summary>
        private void DoShowProperties(IDataItem item)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                var wasInTransaction = DataTransactionContext.IsTransactionContextModified(item);

                var result = DataItemHelper.ShowItemProperties(item, this);

                if (result == DialogResult.OK)
                {
                    if (!wasInTransaction)
                    {
                        DataTransactionContext.DoSaveAll(item, this);
                        if (DataTransactionContext.IsTransactionContextModified(item))
                            DataTransactionContext.RollbackAllItems(item);
                    }
                }
                else if (!wasInTransaction)
                    DataTransactionContext.RollbackAllItems(item);
            }
            finally
            {
                // Restored in finally, so an exception from the dialog does not leave the wait
                // cursor showing.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The timer is one-shot: it is stopped first and serves either a delayed selection or a
        /// filter change, never both in one tick.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            m_Timer.Stop();

            if (m_DelaySelect)
            {
                HandleNodeSelection(m_CurrentNode);
                m_DelaySelect = false;
            }
            else if (!string.Equals(m_FilterText, m_FilterBar.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                ChangeDataVaultFilter(m_FilterBar.FilterText);
            }

            // Both pending values are cleared on every tick, so a saved restore URI lasts only
            // until the next tick.
            m_FilterText = null;
            m_SavedSelectedItemUri = null;
        }

        #endregion

        #region Tree Events

        /// <summary>
        /// Only nodes that have children are passed to CollapseNode.
        /// </summary>
        private void OnTreeAfterCollapse(object sender, TreeViewAdvNodeEventArgs e)
        {
            if (e.Node is DataItemNode node && node.Nodes.Count > 0)
                CollapseNode(node);
        }

        /// <summary>
        /// Both the old and the new current node are updated, so the two of them repaint their
        /// selection state.
        /// </summary>
        private void OnTreeAfterSelect(object sender, EventArgs e)
        {
            if (m_CurrentNode != null)
                m_CurrentNode.Update();

            m_CurrentNode = SelectedNode;

            if (m_CurrentNode != null)
                m_CurrentNode.Update();

            // Selection is handled at once only when no mouse button is down, no delayed selection
            // is pending and no rename is in progress; mouse selections arrive later through
            // OnTimerTick.
            if (!m_MouseDown && !m_DelaySelect && (m_FocusNodeAfterRename == null))
                HandleNodeSelection(m_CurrentNode);
        }

        private void OnTreeBeforeEdit(object sender, TreeNodeAdvBeforeEditEventArgs e)
        {
            DataItemNode node = e.Node as DataItemNode;
            // Nodes at Level 1 and nodes whose data is not editable cannot be renamed in place.
            if ((node.Level == 1) || (!IsDataEditable(node)))
            {
                e.Cancel = true;
                return;
            }

            // Remembers the node being edited for the rest of the edit.
            m_EditingNode = node;
        }

        /// <summary>
        /// Determines if the node can be expanded
        /// </summary>
        private void OnTreeBeforeExpand(object sender, TreeViewAdvCancelableNodeEventArgs e)
        {
            DataItemNode selectedNode = e.Node as DataItemNode;

            // Cancels an expand of a different node while a mouse press is in progress, unless
            // expansion is explicitly allowed or a drag is running.
            if ((m_MouseDownNode != null) && (m_MouseDownNode != selectedNode) &&
                !m_AllowNodeExpand && !m_Dragging)
            {
                m_MouseDownNode = null;
                e.Cancel = true;
                return;
            }

            // Non-vault nodes cast to null here, and VerifyDataVault returns true for null, so
            // only vault nodes can block the expand.
            if (!VerifyDataVault(selectedNode as DataVaultNode, true))
            {
                m_MouseDownNode = null;
                e.Cancel = true;
                return;
            }

            try
            {
                //Prevent the queued expanding nodes from being expanded
                //while we are loading subitems for this node.
                EndUpdateExpandingNodes();

                // Children are rebuilt on every expand: the old nodes are cleared and reloaded
                // with AddSubItems.
                m_TreeFolders.BeginUpdate();
                selectedNode.Nodes.Clear();
                AddSubItems(selectedNode);
                //Queue any child nodes for expansion that were expanded previously.
                QueueExpandingNodes(selectedNode.Nodes.OfType<DataItemNode>());
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
                e.Cancel = true;
            }
            finally
            {
                m_TreeFolders.EndUpdate();
                m_TreeFolders.Update();
                // The expansion queue is restarted only if AddSubItems produced previously
                // expanded children to reopen.
                if (m_ExpandingNodes.Count > 0)
                    BeginUpdateExpandingNodes();
            }
        }

        private void OnTreeAfterExpand(object sender, TreeViewAdvNodeEventArgs e)
        {
            // Clears the Loading mark that VerifyDataVault set while the vault status was being
            // checked.
            if (e.Node is DataVaultNode node)
                node.Loading = false;
        }

        /// <summary>
        /// Checks without forcing a recheck when the vault was already accessed.
        /// </summary>
        private bool VerifyDataVault(DataVaultNode? vaultNode, bool @async)
            => VerifyDataVault(vaultNode, false, @async);

        /// <summary>
        /// Returns whether the vault may be opened. It returns true for null, and false while a
        /// status check is running or has just been started. Because the finally block runs even on
        /// the early returns, the node is always updated and repainted.
        /// </summary>
        private bool VerifyDataVault(DataVaultNode? vaultNode, bool recheck, bool @async)
        {
            bool isAccessible = true;
            if (vaultNode == null)
                return isAccessible;

            try
            {
                IDataSource dataVault = vaultNode.DataVault;
                IDataVaultStatusManager statusManager = DataVaultStatusManagerHelper.GetDataVaultStatusManager(dataVault);
                if (statusManager.IsCheckingStatus)
                {
                    vaultNode.Loading = true;
                    isAccessible = false;
                    return isAccessible;
                }

                bool isVaultAccessed = statusManager.IsVaultAccessed;
                // A background check is used only for remote Chromeleon vaults that were not
                // accessed yet, with a console environment present and the application not
                // exiting.
                if (@async && !isVaultAccessed && dataVault.Type == DataSourceType.Chromeleon && !dataVault.Url.Host.IsHostLocal() && ConsoleEnvironment != null && !ConsoleEnvironment.IsApplicationExiting)
                {
                    // The selected vault, or any vault while the console is loading, is checked
                    // through the console environment. Other vaults start CheckVaultStatusAsync at
                    // most once while Loading is set.
                    if (vaultNode == SelectedNode || ConsoleEnvironment.IsConsoleLoading)
                    {
                        vaultNode.Loading = true;
                        ConsoleEnvironment.CheckVaultStatus(dataVault);
                    }
                    else
                    {
                        if (!vaultNode.Loading)
                        {
                            vaultNode.Loading = true;
                            CheckVaultStatusAsync(statusManager, vaultNode);
                        }
                    }

                    return false;
                }

                // A synchronous check runs when the vault was never accessed, or when recheck
                // forces it.
                if (!isVaultAccessed || recheck)
                    statusManager.CheckStatus();

                vaultNode.Update();

                isAccessible = statusManager.IsVaultAccessible;
                // An inaccessible vault loses its children. An accessible vault with no children
                // gets a dummy node.
                if (!isAccessible)
                    vaultNode.Nodes.Clear();

                else if (vaultNode.Nodes.Count == 0)
                    AddDummyNode(vaultNode);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
                vaultNode.Nodes.Clear();
            }
            finally
            {
                UpdateNode(vaultNode);

                m_TreeFolders.Invalidate(m_TreeFolders.NodeToRectangle(vaultNode));
            }

            return isAccessible;
        }

        /// <summary>
        /// Awaits the status check off the UI thread. When the vault is accessible, the node update
        /// is marshalled back to the UI thread through RunOnUIThreadAsync.
        /// </summary>
        private async void CheckVaultStatusAsync(IDataVaultStatusManager statusManager, DataVaultNode vaultNode)
        {
            Task<IDataVaultStatusManager> vaultTask = statusManager.CheckStatusAsync();
            var verifyResult = await vaultTask.ConfigureAwait(false);
            if (verifyResult.IsVaultAccessible)
                await ConfigureAwaitExtensions.RunOnUIThreadAsync(vaultNode, () => { vaultNode.Update(); }).ConfigureAwait(false);
        }

        /// <summary>
        /// Joins the messages of the exception and of all its inner exceptions, one per line. For
        /// example, an outer "A" wrapping "B" gives "A", a newline and "B".
        /// </summary>
        private static string ErrorMessages(Exception ex)
        {
            StringBuilder msg = new StringBuilder(ex.Message);
            while (ex.InnerException != null)
            {
                msg.Append(Environment.NewLine);
                msg.Append(ex.InnerException.Message);
                ex = ex.InnerException;
            }

            return msg.ToString();
        }

        /// <summary>
        /// Determines if the selection is allowed and initiate Timer on mouse move action.
        /// </summary>
        private void OnTreeBeforeSelect(object sender, TreeViewAdvCancelableSelectionEventArgs args)
        {
            // Deny if node is not selected.
            if (args.SelectedNodes.Count == 0)
            {
                // An empty selection is always refused.
                args.Cancel = true;
                return;
            }

            // During a rename or a drag, the selection change passes without starting the delay
            // timer.
            if (m_FocusNodeAfterRename != null)
                return;

            if (m_Dragging)
                return;

            // While a right-clicked node differs from the current selection, selection changes are
            // refused, so opening a context menu does not move the selection.
            if (m_RightMouseNode != null && m_RightMouseNode != SelectedNode)
            {
                args.Cancel = true;
                return;
            }

            // Every accepted selection restarts the timer. Mouse selections set m_DelaySelect so
            // that OnTimerTick handles them, while other actions are handled at once by
            // OnTreeAfterSelect.
            m_Timer.Stop();
            if (args.Action == TreeViewAdvAction.ByMouse)
            {
                m_DelaySelect = true;
                m_Timer.Start();
            }
        }

        #endregion

        #endregion
    }
}
