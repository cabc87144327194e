/*
 * Handles deleting items to the recycle bin, dropping dragged items onto a folder, the drag-state
 * events, and disposal of the tree. The recycle and drop methods both turn URIs into items through
 * ItemCache and check DataTransactionContext first. They then pass the work to ClipboardManager
 * with a callback that reloads the affected tree nodes, unless the control has been disposed by
 * then. An exception in either method is reported and followed by a full UpdateTree. Dispose
 * unhooks handlers, stores the selected item's URI and empties the tree.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using log4net;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Common;

#endregion Using Directives

namespace Mivotor.Chromeleon.DataViews
{
    /// <summary>
    /// Represents the data tree view beside the main view.
    /// </summary>
    public partial class DataTreeView : UserControl
    {
        #region Methods

        #region Private Methods

        /// <summary>
        /// Process deletion and removal to the recycle bin ('Delete' or 'Shift+Delete').
        /// </summary>
        private void RecycleDataItems(UriItems uriItems,
                                    IParentItem parentItem)
        {
            try
            {
                // Only a single URI that resolves to a tree node goes through DeleteNode and
                // returns. Several URIs, or one URI with no node, fall through to the batch path
                // below.
                DataItemNode treeNode =
                    uriItems.Count == 1 ? GetTreeNode(uriItems[0]) : null;

                if (treeNode != null)
                {
                    DeleteNode(treeNode);
                    return;
                }

                // URIs missing from ItemCache are dropped without notice, so if none resolve the
                // method does nothing at all.
                List<IDataItem> dataItems =
                    uriItems.Where(url => ItemCache.TryExists(url)).Select(url => ItemCache.GetItem(url)).ToList();
     
                if (dataItems.Count > 0)
                {
                    // should not delete in-use objects, and within allowed delete level
		            CanPerformResult deleteResult = DataTransactionContext.CanPerform(dataItems, DataItemAction.Delete);
		            // On failure the reason from the check is shown in a message box and no item
		            // is recycled.
		            if (!deleteResult.Success)
		            {
		                MessageBox.Show(FindForm(), deleteResult.Reason, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			            return;
		            }
	
                    // [2.0] Check for authentication
		            if (!dataItems.All(item => ContainedObjectsHelper.HasItemPrivilege(item, AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Delete))))
		            {
			            // If any single item lacks the delete privilege, the whole batch is
			            // abandoned, and no message is shown here.
			            return;
		            }

                    // Close all open transactions
                    foreach (IDataItem dataItem in dataItems)
                    {
                        // Items with no open context return null and are skipped. Contexts are
                        // closed before RecycleWithProgress is called.
                        FrameTransactionContext txContext = DataTransactionContext.GetTxContext(dataItem);
                        if (txContext != null)
                        {
                            DataTransactionContext.CloseContext(txContext, ConsoleEnvironment);
                        }
                    }

                    // The callback runs after the recycle finishes. Only on success does it reload
                    // the parent node, when a parent URI is given, and refresh the recycle bin
                    // view. The IsDisposed test keeps it from touching a control that was torn
                    // down meanwhile.
                    ClipboardManager.RecycleWithProgress(dataItems, FindForm(), null,
                        (result, parentUri, affectedUris) =>
                        {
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
            }
            catch (Exception exception)
            {
                // The tree is rebuilt after reporting, because a failure part-way may leave nodes
                // out of step with the data.
                ChromeleonExceptionHandler.ReportError(exception);

                // something wrong, so need to recover the tree
                UpdateTree();
            }
        }

        /// <summary>
        /// Process list of different drag drop operations, depending on the modifier key held down.
        /// </summary>
        private void DropDataItems(DragEventArgs e,
                                    UriItems uriItems,
                                    IParentItem parentItem)
        {
            try
            {
                // get list of data items from Uris
                List<IDataItem> dataItems =
                    uriItems.Where(url => ItemCache.TryExists(url)).Select(url => ItemCache.GetItem(url)).ToList();
     
                if (dataItems.Count > 0)
                {
                    // The Move check is made once, and its result is reused by both the All
                    // mapping and the in-use prompt below.
                    bool inUse = !DataTransactionContext.CanPerform(dataItems, DataItemAction.Move).Success;

                    // drag drop: map modifier keys or selected drag drop operation to clipboard operation
                    ClipboardOperation operation;
                    // Example: with effect All and one item in use, the operation is
                    // CopyInsteadOfMove. With Move it is MoveToFolder whatever the in-use state.
                    // Copy, Link or any other effect gives CopyToFolder.
                    switch (e.Effect)
                    {
                        case DragDropEffects.All:
                            operation = inUse ? ClipboardOperation.CopyInsteadOfMove : ClipboardOperation.DropToFolder;
                            break;
                        case DragDropEffects.Move:
                            operation = ClipboardOperation.MoveToFolder;
                            break;
                        default:
                            operation = ClipboardOperation.CopyToFolder;
                            break;
                    }

                    // [1.13] In-use move handled by obtaining updated item (copy) 
                    bool result = true;
                    if (operation == ClipboardOperation.MoveToFolder)
                    {
                        // If the user answers No, the whole drop is cancelled. If Yes, the move
                        // becomes a plain copy. Otherwise, a single item that cannot move to
                        // parentItem turns the whole batch into CopyInsteadOfMove.
                        if (inUse)
                        {
                            // Move prompt if any item is in use 
                            if (MessageBox.Show(FindForm(), global::Mivotor.Chromeleon.DataViews.Properties.Resources.ObjectsInUseMovePrompt, Application.ProductName,
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            {
                                result = false;
                            }
                            else
                            {
                                operation = ClipboardOperation.CopyToFolder;
                            }
                        }
                        else if (dataItems.Any(item => !ClipboardManager.CanMoveDataItem(item, parentItem)))
                        {
                            // Copy instead of move if any item cannot be moved to the destination
                            operation = ClipboardOperation.CopyInsteadOfMove;
                        }
                    }

                    // Every copy operation, including one converted from a move above, must pass
                    // the Copy check. DropToFolder and MoveToFolder skip it.
                    if (operation == ClipboardOperation.CopyInsteadOfMove || operation == ClipboardOperation.CopyToFolder)
                    {
                        CanPerformResult createResult = DataTransactionContext.CanPerform(dataItems, DataItemAction.Copy);
		                if (!createResult.Success)
		                {
		                    MessageBox.Show(FindForm(), createResult.Reason, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			                result = false;
		                }
                    }
      	        
                    if (result)
                    {
                        IParentItem destinationParent = parentItem;
                        // Only the URLs are passed, and progress is reported through
                        // ReportClipboardOperationProgress. The operation variable captured by the
                        // callback holds the value it had after the conversions above.
                        ClipboardManager.DropWithProgress(destinationParent,
                                                          dataItems.Select(item => item.Url), 
		                                                  ParentForm,
                                                          operation,
                                                          ReportClipboardOperationProgress,
                            (opResult, parentUri, affectedUris) =>
                            {
                                if (!IsDisposed && parentUri != null)
                                {
                                    // MoveToFolder is the only operation left out here, so moved
                                    // items keep their operation type.
                                    if (operation == ClipboardOperation.CopyToFolder ||
                                        operation == ClipboardOperation.DropToFolder ||
                                        operation == ClipboardOperation.CopyInsteadOfMove)
                                    {
                                        // Update the operation type URI to inform the audit engine
                                        DataOperator.UpdateOperationType(affectedUris, DataItemOperationType.Copied);
                                    }
                                    // The source-side parent is reloaded first, then each affected
                                    // destination parent.
                                    ReloadNodeItem(parentUri);
                                    
                                    // reload affected destination parents if tree node is visible
                                    if (affectedUris != null)
                                    {
                                        // affectedUris is materialised into a list before the
                                        // loop, so the sequence is enumerated once before any
                                        // reload runs.
                                        foreach (Uri uri in affectedUris.ToList())
                                        {
                                            ReloadNodeItem(uri);
                                        }
                                    }
                                }
                            });
                    }
                }
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);

                // something wrong, so need to recover the tree
                UpdateTree();
            }
        }

        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // We need to send the cancel to the sender because the drag was initiated from there
            if (e.EscapePressed)
            {
                // Escape cancels the whole drag, not just the hover over this tree.
                e.Action = DragAction.Cancel;
            }
        }

        private void OnDragLeave(Object sender, EventArgs e)
        {
            // Leaving the control resets both drag flags and removes any drop highlight, so a
            // later drag starts clean.
            m_TreeDragOver = false;
            m_Dragging = false;
            m_DragHighlightTracker.ClearHighlightNode();
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            // Both flags are set on entry and cleared in OnDragLeave.
            m_TreeDragOver = true;
            m_Dragging = true;
        }

        private void OnDragOverTimerTick(Object sender, EventArgs e)
        {
            // Stopping on the first tick makes the timer fire once per start. After that,
            // DragOverTimerReached remains true until other code resets it.
            m_DragOverTimer.Stop();
            DragOverTimerReached = true;
        }
        #endregion Private Methods        
        #endregion Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if disposing; false otherwise.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                #region intersystem communication

                // The handlers are unsubscribed first, because the application and the singleton
                // tracker hold references to them. Otherwise they would keep this control alive
                // and call into it after disposal.
                Application.Idle -= OnApplicationIdle;

                RunningSequencesTracker.Instance.RunningSequencesChanged -= OnRunningSequencesChanged;

                #endregion intersystem communication

                #region remember state of data tree nodes

                // The selection is saved before the nodes are cleared below, while SelectedItem
                // can still be read.
                if ( SelectedItem != null )
                {
                    SetLastSelectedItemUri(SelectedItem.Url);
                }
                
                ConsoleEnvironment = null;

                #endregion

                #region tree cleanup

                // Selection and edit handlers are detached before the nodes are collapsed and
                // cleared. This way, removing nodes cannot call back into the control while it is
                // half disposed.
                m_TreeFolders.BeforeSelect -= OnTreeBeforeSelect;
                m_TreeFolders.AfterSelect -= OnTreeAfterSelect;
                m_TreeFolders.EditCancelled -= OnEditCancelled;
                m_TreeFolders.NodeEditorValidating -= OnTreeNodeValidating;
                m_TreeFolders.NodeEditorValidated -= OnTreeNodeValidated;
                // BeginUpdate and EndUpdate group the collapse and clear into one update of the
                // tree control.
                m_TreeFolders.BeginUpdate();
                m_TreeFolders.Root.CollapseAll();
                m_TreeFolders.Nodes.Clear();
                m_TreeFolders.EndUpdate(false);

                // The filtered list is emptied and then released. The null check lets Dispose run
                // when the list was never built.
                if (m_FilteredDataVaultList != null)
                {
                    m_FilteredDataVaultList.Clear();
                    m_FilteredDataVaultList = null;
                }

                DataVaultList = null;

                #endregion
		
                // components holds designer-created components and may be null when none were
                // added.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // The base call runs whether or not disposing is true, so base cleanup also happens on
            // the finaliser path.
            base.Dispose( disposing );
        }
    }
}
