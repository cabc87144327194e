using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows.Forms;
using ChromCon = Mivotor.Chromeleon;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.DataViews
{
  public partial class DataTreeView : UserControl
  {
    #region DataItem Node Operations

    private DataItemNode ExpandParentNode(string nodePath)
    {
      // Path "Vault/Folder/Seq" splits into three parts and each prefix, "Vault", "Vault/Folder",
      // "Vault/Folder/Seq", is looked up and expanded in turn, so children of each level exist
      // before the next lookup.
      string[] folders = nodePath.Split(m_TreeFolders.PathSeparator.ToCharArray());

      int index = 0;
      DataItemNode node;
      string path = String.Empty;
      try
      {
        m_TreeFolders.BeginUpdate(Syncfusion.Windows.Forms.BeginUpdateOptions.BeginPaint);
        while (index < folders.Length)
        {
          // Reconstruct full path from the beginning
          if (index > 0)
          {
            path += m_TreeFolders.PathSeparator;
          }
          path += folders[index++];
          node = this.m_TreeFolders.GetNodeFromPath(path) as DataItemNode;
          // Don't expand if node doesn't exist
          if (node == null)
          {
            // A missing level stops expansion; the finally block still ends the paint update.
            return null;
          }
          ModifyTreeNode(node);
          ExpandNode(node);
        }
      }
      finally
      {
        this.m_TreeFolders.EndUpdate(false);
        m_TreeFolders.Update();
      }
      // The last node is looked up again after the update ends, since expanding can replace nodes
      // built during the loop.
      node = this.m_TreeFolders.GetNodeFromPath(path) as DataItemNode;
      return node;
    }


     DataItemNode GetChildNode(IParentItem parent, Guid id)
     {
       DataItemNode parentNode = GetTreeNode(parent.Url);
       if (parentNode != null)
       {
         foreach (DataItemNode node in parentNode.Nodes.OfType<DataItemNode>())
         {
           IDataItem item = node.DataItem;
           if (item != null && item.Id == id)
           {
             return node;
           }
         }
       }
       return null;
     }


    private string GetNodePath(Uri itemUrl)
    {

      // Extract node path and remove leading slash to avoid empty tree entry
      string nodePath = itemUrl.LocalPath.TrimStart(m_TreeFolders.PathSeparator.ToCharArray());

      ItemType itemType = ItemCache.GetItemTypeFromUri(itemUrl);

      if (itemType.ItemTypeId == ChromCon.Data.Common.ItemTypeId.Sequence || itemType.ItemTypeId == ItemTypeId.InjectionQuery)
      {
        // To get expand tree working we need to remove the extension of folders on path
        nodePath = nodePath.Remove(nodePath.LastIndexOf('.'));
      }
      else if (itemType.ItemTypeId == ChromCon.Data.Common.ItemTypeId.Folder && RecycleBin.IsRecycleBin(itemUrl))
      {
        // Don't use the hidden name of the folder for the node path (since it's an alias on the tree)
        nodePath = nodePath.Replace(RecycleBin.Name, RecycleBin.DisplayName);
      }

      return nodePath;
    }

    private DataItemNode GetTreeNode(Uri itemUrl)
    {
      return GetTreeNode(itemUrl, false);
    }

    private DataItemNode GetTreeNode(Uri itemUrl, bool expandTree)
    {
      try
      {
        // Extract node path and remove leading slash to avoid empty tree entry
        string nodePath = GetNodePath(itemUrl);
        
        // if not local add location
        if (!UriHelper.IsHostLocal(itemUrl.Host))
        {
          // Remote items sit under a node named by the upper-cased host, for example
          // "LABPC2\Vault/Folder".
          nodePath = itemUrl.Host.ToUpper() + Path.DirectorySeparatorChar + nodePath;
        }
           
        DataItemNode node = m_TreeFolders.GetNodeFromPath(nodePath) as DataItemNode;

        // Expand nodes up to the parent
        if (expandTree && node == null)
        {
          node = ExpandParentNode(nodePath);
        }
        
        // verify that the ndoe is the correct node
        return VerifyNode(itemUrl, node);
      }
      catch (Exception x)
      {
        // Any lookup failure is routed to the owning vault's error handling and the method returns
        // null; failures in vaults not shown are dropped silently.
        Uri dataVaultUri = GetDataVaultUri(itemUrl);
        if (dataVaultUri != null)
        {
          IDataSource vault = GetDisplayedDataVaults().FirstOrDefault(vault2 => vault2.Url == dataVaultUri);

          // The server might be down, or needs to be connected and is logged-in.
          if (vault != null)
          {
            HandleDataItemException(vault, x);
          }
        }
      }
      return null;
    }

    static Uri GetDataVaultUri(Uri dataItemUri)
    {
      if (dataItemUri == null)
      {
        throw new ArgumentNullException("dataItemUri");
      }

      UriBuilder builder = new UriBuilder(dataItemUri.Scheme, dataItemUri.Host);
      if (dataItemUri.Segments.Length > 1)
      {
        // The datavault is the root folder.
        builder.Path += dataItemUri.Segments[1].Trim(Path.AltDirectorySeparatorChar);
      }

      return builder.Uri;
    }

    private DataItemNode VerifyNode(Uri dataItemUrl, DataItemNode dataItemNode)
    {
      // For the case when there are naming discrepancies in the node path, we will select the first node that matches.  
      // Alwasy verify that it's the correct node.
      while (dataItemNode != null && !UriHelper.IsUriMatch(dataItemNode.DataItem.Url, dataItemUrl))
      {
        dataItemNode = dataItemNode.NextNode as DataItemNode;
      }
      return dataItemNode;
    }
    #endregion

    #region Event Handling

    private void HandleNodeSelection(DataItemNode node)
    {
      // don't handle any selection if already dragging
      if (m_Dragging)
      {
        return;
      }


      // prevent unwanted selection of root node
      if (node == null)
      {
        return;
      }

      // Get data item from the selected node
      IDataItem dataItem = node.DataItem;

      ChromCon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.FrameTransactionContext txc = null;

      // Prevent unwanted node selection in navigation tree
      if (m_LastHandledNode != null && m_LastHandledNode != node)
      {
        IDataItem lastDataItem = m_LastHandledNode.DataItem;
        if (lastDataItem != dataItem)
        {
          IDataItem lastNotSavedItem = ConsoleEnvironment.SelectedDataItem;
          if (lastNotSavedItem == null && lastDataItem != null)
          {
            lastNotSavedItem = lastDataItem.WorkingDataItem();
          }

          if (lastNotSavedItem != null)
          {
            int openCount = DataTransactionContext.OpenCount(lastNotSavedItem);
            if (openCount > 0)
            {
              txc = DataTransactionContext.GetTxContext(lastNotSavedItem);
              // With more than one open transaction the dialog is skipped, but txc is still kept
              // so the context can be closed later in this method.
              if (openCount == 1 && !lastNotSavedItem.Deleted)
              {
                // Only a single open transaction on a not-deleted item gets the save dialog;
                // declining it restores the previous node so the user stays on the unsaved item.
                if (!DataTransactionContext.DoSaveDialog(txc, true, false))
                {
                  // undo selection of current node and keep the last selected
                  SelectedNode = m_LastHandledNode.IsVisible ? m_LastHandledNode : GetTreeNode(lastDataItem.Url, true);
                  return;
                }
              }
            }
          }
        }
      }

      bool vaultAccessible = true;
      // must be valid data item & not dragging
      if (!m_TreeDragOver && ConsoleEnvironment != null && dataItem.DataSource != null)
      {
        // verify that data vault is accessible (when clicked from a transaction)
        vaultAccessible = dataItem is ChromCon.Data.IDataSource ?
          VerifyDataVault(node as DataVaultNode, true) :
          DataVaultStatusManagerHelper.IsAccessible(dataItem.DataSource);

        if (vaultAccessible && m_LastHandledNode != null && m_LastHandledNode != node)
        {
          // if the vault reports an error, relay it
          string errorText = DataVaultStatusManagerHelper.GetError(dataItem.DataSource);
          if (!string.IsNullOrEmpty(errorText))
          {
            MessageBox.Show(errorText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }

          bool nodeSelectedFailed = false;
          
          try
          {
            // verify that the item has valid access (new item created from another host) and select a new node
            if (!IsVerifiedDataItem(node, dataItem))
            {
              // if the vault is active, it should be default select
              if (dataItem.DataSource != null && !DataVaultStatusManagerHelper.IsAccessible(dataItem.DataSource))
              {
                SelectNodeFromUri(dataItem.Url.GetDataVaultUrl());
              }
                // select the parent node of the current node
              else if (dataItem.Parent != null)
              {
                // if selected item is a vault, can only select up to the vault root
                if (dataItem is ChromCon.Data.IDataSource)
                {
                  SelectNodeFromUri(dataItem.Url.GetDataVaultUrl());
                }
                else
                {
                  SelectNodeFromUri(dataItem.Parent.Url);
                }
              }
                // select the first node in the navigation tree
              else if (m_TreeFolders.Nodes.Count > 0)
              {
                  SelectedNode = m_TreeFolders.Nodes[0] as DataItemNode;
              }

              // Reaching here means the clicked item failed verification and a different node was
              // already chosen; returning true makes the caller close the pending transaction and
              // record SelectedNode instead of the clicked node.
              nodeSelectedFailed = true; // make sure the last node is selected
            }

            // if the current node is a different vault root, need to switch the new vault selection
            if (dataItem != node.DataItem)
            {
              dataItem = node.DataItem;
            }
          }
          catch (Exception x)
          {
            nodeSelectedFailed = HandleDataItemException(dataItem, x);
          }

          // if there is an exception in node selection, re-select the last item
          if (nodeSelectedFailed)
          {
            if (txc != null)
            {
              DataTransactionContext.CloseContext(txc, ConsoleEnvironment);
            }

            m_LastHandledNode = SelectedNode;
            return;
          }
        }

        // An inaccessible vault keeps the raw item, because asking for its working copy could hit
        // the unreachable store.
        IDataItem item = vaultAccessible ? dataItem.WorkingDataItem() : dataItem;
        // The context of the previous item is closed only when the selection really moves to a
        // different item; reselecting the same working item keeps the transaction open.
        if (txc != null && item != ConsoleEnvironment.SelectedDataItem)
        {
          DataTransactionContext.CloseContext(txc, ConsoleEnvironment);
        }

        // A sequence or query is edited in the console in a transaction context of its own, opened
        // as it is selected (the context of the item left is closed above; a deleted node's is
        // recreated the same way); an open context is reused.
        if ((item is ISequence || item is IInjectionQueryDataItem) && DataTransactionContext.OpenCount(item) == 0)
        {
          DataTransactionContext.CreateTxContext(item, ConsoleEnvironment);
        }

        // set selected item in console                
        try
        {
          // Setting the console item can raise an ExternalException when the data is gone; the
          // handler below restores both the tree node and the console item to the last handled
          // node.
          ConsoleEnvironment.SelectedDataItem = item; // this may invoke UpdateFrame()!
          if (node != SelectedNode) // do not call TreeNodeAfterSelect twice
          {
            SetSelectedNode(node); // selects another node if not visible or removed
          }
        }
        catch (ExternalException)
        {
          // Note that viewer selection is handled!
          MessageBox.Show(string.Format(ChromCon.DataViews.Properties.Resources.DataNotFound, item.Url),
              Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

          SetSelectedNode(m_LastHandledNode);
          ConsoleEnvironment.SelectedDataItem = m_LastHandledNode.DataItem;

          return;
        }
      }

      // Reached also when the dragging-over or no-data-source path skips the checks, so the
      // clicked node still becomes the last handled one.
      m_LastHandledNode = node;
    }


    private void SetSelectedNode(DataItemNode node)
    {
      DataItemNode newSelectedNode = null;
      // A node that is hidden or belongs to another tree is replaced by the node found for its
      // URL, else by the first root node.
      if (!node.IsVisible || node.TreeView != this.m_TreeFolders)
      {
        // select nearest based on data item
        IDataItem dataItem = node.DataItem;
        if (dataItem != null)
        {
          newSelectedNode = GetTreeNode(dataItem.Url, true);
        }
        if (newSelectedNode == null && this.m_TreeFolders.Nodes.Count > 0)
        {
          newSelectedNode = this.m_TreeFolders.Nodes[0] as DataItemNode;
        }
      }
      else
      {
        newSelectedNode = node;
      }
      // may still be null!
      SelectedNode = newSelectedNode;
    }

    /// <summary>
    /// Helper method for handling data vault exceptions to show proper messages to user.
    /// </summary>
    /// <param name="dataItem">The data item that threw the exception.</param>
    /// <param name="exception">Exception thrown.</param>
    /// <returns>True if the selection of the vault node was invoked.</returns>
    bool HandleDataItemException(IDataItem dataItem, Exception exception)
    {
      // Default = false
      bool removeNode = false;
      // In active downtime the vault node is always selected; otherwise only when the vault has
      // become inaccessible after recording the error.
      bool selectVaultFromError = false;

      if (!DataVaultStatusManagerHelper.IsActiveDowntime(dataItem))
      {
        Exception vaultException = GetDataVaultException(exception);

        // A connect or endpoint failure on a disconnected vault is stored as the vault status
        // instead of being reported, so only the first such error is shown through the status.
        if (dataItem.DataSource != null && !dataItem.DataSource.Connected && vaultException != null)
        {
          // Set to the first detected error
          DataVaultStatusManagerHelper.SetStatus(dataItem.DataSource, vaultException);
        }
        else
        {
          ChromeleonExceptionHandler.ReportError(exception.GetMeaningfulDataException());
        }

        if (dataItem.DataSource != null && !DataVaultStatusManagerHelper.IsAccessible(dataItem.DataSource))
        {
          selectVaultFromError = true;
        }
      }
      else
      {
        if (dataItem.DataSource != null && exception != null)
        {
          DataVaultStatusManagerHelper.SetStatus(dataItem.DataSource,exception);
        }

        selectVaultFromError = true;
      }

      if (selectVaultFromError)
      {
        DataVaultNode node = GetDataVaultNode(dataItem);
        removeNode = SelectAndCollapseNode(node);
      }

      return removeNode;
    }

    /// <summary>
    /// Selects and collapses the given node asynchronously via BeginInvoke().
    /// </summary>
    /// <param name="dataItemNode">Node to select.</param>
    /// <returns>True if selection was invoked, false if not.</returns>
    bool SelectAndCollapseNode(DataItemNode dataItemNode)
    {
      bool invoked = false;

      if (dataItemNode != null && !IsDisposed && IsHandleCreated)
      {
        // Clear the selected item until the node is reselected
        if (ConsoleEnvironment != null)
        {
          ConsoleEnvironment.SelectedDataItem = null;
        }
      
        // Selection and collapse are deferred to the message loop, because this can run inside a
        // selection or update handler of the tree; the console item is cleared until then.
        this.BeginInvoke(new Action(() => 
          {
            // The control may be disposed before the queued call runs.
            if (!IsDisposed)
            {
              SelectedNode = dataItemNode;
              dataItemNode.CollapseAll();
              
              // The node should be recovered after root is collapsed.
              if (ConsoleEnvironment != null)
              {
                IDataItem selectedItem = SelectedItem;
                if (selectedItem != null)
                {
                  // Collapsing the vault root can change the selection, so the console item is
                  // taken from whatever node ends up selected.
                  ConsoleEnvironment.SelectedDataItem = selectedItem.WorkingDataItem();
                }
              }
            }
          }));

        invoked = true;
      }

      return invoked;
    }

    /// <summary>
    /// Gets the DataVaultNode that matches the DataItem argument.
    /// </summary>
    /// <param name="dataItem">DataItem to match.</param>
    /// <returns>DataVaultNode within TreeViewAdv.  Default DataVaultNode if argument vault is not found.</returns>
    DataVaultNode GetDataVaultNode(IDataItem dataItem)
    {
      DataVaultNode vault =
        m_TreeFolders.Nodes.OfType<DataVaultNode>().FirstOrDefault(node => node.DataVault == dataItem.DataSource);

      // not found, select the active vault
      if (vault == null)
      {
        // Falls back to the vault containing the current selection, or the first vault when
        // nothing is selected.
        vault = GetSelectedDataVaultNode();
      }

      return vault;
    }

    /// <summary>
    /// Gets the selected DataVaultNode.
    /// </summary>
    /// <returns>Selected DataVaultNode.</returns>
    DataVaultNode GetSelectedDataVaultNode()
    {
      DataItemNode selectedNode = this.SelectedNode;
      if (selectedNode != null)
      {
        foreach (DataVaultNode node in m_TreeFolders.Root.Nodes)
        {
          if (node == selectedNode || node.HasNode(selectedNode))
          {
            return node;
          }
        }
      }

      return m_TreeFolders.Root.FirstNode as DataVaultNode;
    }

    static Exception GetDataVaultException(Exception exception)
    {
      Exception result = null;

      // Can have multiple nested exceptions
      foreach (Exception dataVaultException in GetNestedExceptions(exception))
      {
        // Return any nested exception that will halt data vault access.
        if (dataVaultException.IsDatabaseConnectException() ||
            dataVaultException is EndpointNotFoundException)
        {
          // Return the meaningful exception of the argument.
          result = exception.GetMeaningfulDataException();
          // The outer exception's meaningful form is returned, not the nested one that matched.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Look through each nested exception (of any type), as we won't know to look for the most nested ones.
    /// Main reason is because of the differences in exception types between standard, WCF and ADO.NET.
    /// </summary>
    /// <param name="exception">Main exception passed in.</param>
    /// <returns>Each exception, starting with the main one.</returns>
    static IEnumerable<Exception> GetNestedExceptions(Exception exception)
    {
      while (exception != null)
      {
        yield return exception;

        // Update increasingly nested exception.
        exception = exception.InnerException;
        if (exception != null)
        {
          // The next exception in the data chain is the most nested one.
          exception = exception.GetMeaningfulDataException();
        }
      }
    }


    #endregion

    #region Data Item Methods
    // Verifies the access, and syncs the selected item to the node item, reloads, etc.
    bool IsVerifiedDataItem(DataItemNode node, IDataItem nodeItem)
    {
      // Do not allow access if the DEO is in progress.
      if (DataVaultStatusManagerHelper.IsActiveDowntime(nodeItem))
      {
        string message = DataVaultStatusManagerHelper.GetUnavailabilityMessage(nodeItem);
        // Downtime throws rather than returning false, so callers route it through
        // HandleDataItemException and fall back to the vault node.
        throw new DataVaultAccessDuringDowntimeException(message);
      }

      // No access.
      if (!AccessCheck.HasAccess(nodeItem))
      {
        // Lack of access still counts as verified, so the node stays selected without reloading.
        return true;
      }

      try
      {
        // If it's a different item, it won't reload until after redirect url is checked.
        if (nodeItem.RedirectInfo != null)
        {
          // Will have to reload to check.
          var redirect = nodeItem.RedirectInfo.RedirectUrl;
        }
      }
      catch
      {
      }

      IDataItem selectedItem = null;
      IFolder parent = nodeItem.Parent as IFolder;
      if (parent != null)
      {
        // Check parent reload to enforce DataTreeGrouping policy.
        ReloadDataItem(parent, ItemReloadOptions.None);
        ModifyTreeNode(parent);

        if (!ItemCache.Exists(nodeItem.Url))
        {
          return false;
        }

        // Item may be redirected for policy restriction.
        selectedItem = ItemCache.GetItem(nodeItem.Url);
      }

      //Identifiers or something else changed -> reload and try to find item in cache

      if (selectedItem == null)
      {
        selectedItem = nodeItem;
      }

      // A different cached instance means the item was replaced; the node is detached from both
      // instances and rebound to the new one.
      if (!object.ReferenceEquals(selectedItem, nodeItem))
      {
        DetachNodeItem(nodeItem); // detach source node
        DetachNodeItem(selectedItem); // detach selected item completely

        // now re-attach
        AttachNodeItem(selectedItem);

        // if the node was re-attached to different source, it should be updated
        node.Update(selectedItem);
      }
      else if (selectedItem.Transaction == null)
      {
        ReloadDataItem(selectedItem, ItemReloadOptions.None);
      }

      // the node should also update itself if it's a Folder
      if (selectedItem is IFolder)
      {
        ModifyTreeNode(node);
      }
      // even when this refresh fails, we don't want to return false
      return true;
    }

    // Refreshes the item in the data vault tree.
    void RefreshDataTree(DataItemNode node)
    {
      IDataItem nodeItem = node != null ? node.DataItem : null;

      if (nodeItem != null)
      {
        try
        {
          m_TreeFolders.BeginUpdate(Syncfusion.Windows.Forms.BeginUpdateOptions.BeginPaint);

          // Flag is reset in finally, so it covers only this refresh, including when it fails.
          m_ReloadingDataItem = true;

          // Check if node's data item is a vault
          IDataSource vault = nodeItem as IDataSource;

          // Was the node's data item a data vault?
          if (vault != null)
          {
            if (!DataVaultStatusManagerHelper.IsAccessed(vault) || !DataVaultStatusManagerHelper.IsAccessible(vault))
            {
              // An unreached or inaccessible vault is verified before the vault list is reloaded,
              // so its status is current when nodes are rebuilt.
              VerifyDataVault(node as DataVaultNode, true, false);
            }

            ConsoleHelper.ReloadDataVaultList(); // reload from archivedatavaults.xml (including added Portable Vault)            

            // Rebind the data vault lists and refresh the vault node
            RefreshDataVaults(vault);

            if (DataVaultList.Contains(vault))
            {
              vault.Reload(ItemReloadOptions.None);
            }

            // Reselect current selected node when copy/cut operations
            // Note it cannot reselect the vault when load to local
            if (m_SavedSelectedItemUri != null &&
                UriHelper.IsUriMatch(m_SavedSelectedItemUri.GetDataVaultUrl(), vault.Url) &&
                DataVaultStatusManagerHelper.IsAccessible(vault))
            {
              SelectUnknownDataItemUri(m_SavedSelectedItemUri);
            }

            // The saved URI is used only once, whether or not it led to a reselection.
            m_SavedSelectedItemUri = null; // make sure set it to null
          }
          else
          {
            // Refresh the tree (this is usually done thru the Control+F5 shortcut).
            Mivotor.Chromeleon.Data.Locking.LockingComponent.ResetCommunicationError(nodeItem.DataSource);

            // reload parent first so node can be a member of the folders.
            IFolder parent = nodeItem.Parent as IFolder;
            if (parent != null)
            {
              // The parent is reloaded before the item so the item's node is still found under its
              // folder.
              ReloadDataItem(parent, ItemReloadOptions.None);
              ModifyTreeNode(parent);
            }

            // then reload the node's data item
            ReloadDataItem(nodeItem, ItemReloadOptions.None);

            // If no transaction, will just refresh node item.
            ReloadWorkingItem(nodeItem, true);
            ModifyTreeNode(nodeItem);
          }
        }
        catch (Exception exception)
        {
          HandleDataItemException(nodeItem, exception);
        }
        finally
        {
          m_ReloadingDataItem = false;
          m_TreeFolders.EndUpdate(false);
          m_TreeFolders.Update();
        }
      }
    }

    /// <summary>
    /// Provides a way for outside classes to call the forms internal refresh mechanism.
    /// </summary>
    internal void RefreshDataVaults()
    {
      // Get selected data item and vault
      IDataItem item = this.SelectedItem;
      RefreshDataVaults(item != null ? item.DataSource : null);
    }

    void RefreshDataVaults(IDataSource selectedVault)
    {
      // rebind VaultList
      DataVaultList = new DataVaultBindingList();

      // refresh filtered list
      FilteredDataVaultList = GetFilteredDataVaults(DataVaultFilterOption);

      // refresh nodes
      if (selectedVault != null)
      {
        ModifyTreeNode(selectedVault);
      }
    }

    void RenameTreeNode(DataItemNode node)
    {
      // prevent unwanted selection of root node
      if (node == null)
      {
        return;
      }

      // Get data item from the selected node
      IDataItem dataItem = node.DataItem;

      // must not be a data vault or the recycleBin
      if (dataItem == null || dataItem is IDataSource || RecycleBin.IsRecycleBin(dataItem))
      {
        return;
      }

      BeginTreeEdit(node);
    }
    #endregion

    #region GUI Methods
    // Gets the item that is accessible from the domain user of the item.
    static IDataItem FindAccessibleItem(IDataItem item)
    {
      IDataItem accessibleItem = item;
      // Climbs parents until a vault or a not-deleted accessible item is found; returns null when
      // the chain ends first.
      while(accessibleItem != null)
      {
        if (accessibleItem is IDataSource) // must have access
        {
          break;
        }
        if (!accessibleItem.Deleted && ContainedObjectsHelper.CanAccessData(accessibleItem))
        {
          break;
        }
        accessibleItem = accessibleItem.Parent;
      }
      return accessibleItem;
    }

    void ModifyTreeNode(IDataItem item)
    {
      if (item == null)
      {
        return;
      }

      // Do not grab/reload node if currently taking vault offline.
      if (DataVaultStatusManagerHelper.IsActiveDowntime(item))
      {
        return;
      }

      IDataItem nodeItem = item; // may be changed if inaccessible
      try
      {
        m_TreeFolders.BeginUpdate(Syncfusion.Windows.Forms.BeginUpdateOptions.BeginPaint);

        // When the vault is reachable but the item itself is not accessible, the node of the
        // nearest accessible ancestor is refreshed instead.
        nodeItem =
          (item.DataSource != null &&
          DataVaultStatusManagerHelper.IsAccessible(item.DataSource)) &&
          !ContainedObjectsHelper.CanAccessData(item) ?
          FindAccessibleItem(item) :
          item;

        if (nodeItem != null)
        {          
          DataItemNode node = GetTreeNode(nodeItem.Url);
          // A data item's url may not match the node's url.
          if (node == null) 
          {
        // Try to find the same id in this folder. 
             node = GetChildNode(nodeItem.Parent, nodeItem.Id);
          }

          // Node could have been deleted or moved or did not even exist (adding e.g. sequence).
          if (node != null)
          {
            ModifyTreeNode(node);
          }          
        }
      }
      catch (Exception exception)
      {
        HandleDataItemException(nodeItem, exception);
      }
      finally
      {
        this.m_TreeFolders.EndUpdate(false);
        m_TreeFolders.Update();
      }
    }

    void ModifyTreeNode(DataItemNode node)
    {
      // first update the node itself with latest data item
      node.Update();
      // Are the sub items visible?  Don't reload sub-items unless the node
      // is expanded.
      if (node.Expanded)
      {
        // remove children that whose parent was changed, as well as those that belong to a different parentScope)
        if (node.DataItem is IFolder folder)
        {
          // Validate the user's access.
          if (AccessCheck.HasAccess(folder))
          {
            using (BulkLoadingParentScope parentScope = new BulkLoadingParentScope(folder))
            {
              // let's FIRST update or remove the current children (not changing mutable colletion folder.DataItems)
              // Note: call ToList() for memory and stability
              foreach (DataItemNode child in node.Nodes.OfType<DataItemNode>().ToList())
              {
                IDataItem childItem = child.DataItem;
                // A child is dropped when orphaned, deleted, inaccessible, or no longer the same
                // instance in the folder's lists.
                if (childItem.Parent == null || childItem.Deleted || !ContainedObjectsHelper.CanAccessData(childItem) || !ContainsChildItem(folder, childItem))
                {
                  DetachNodeItem(childItem);

                  // The item might be in the parent still, but is not attached to the node for some
                  // reason.  Fix up this problem.
                  if (childItem.Parent != null && !childItem.Deleted && ContainsChildItemUrl(folder, childItem.Url))
                  {
                    childItem = ItemCache.GetItem(childItem.Url);
                    AttachNodeItem(childItem);
                    child.Update(childItem);
                  }
                  else
                  {
                    // Small hack here: This can appear after moving a vault to local because we don't know
                    // the selected node here
                    if (child.IsSelected)
                    {
                      // Selection moves to the parent first so the tree does not select a removed
                      // node.
                      SelectedNode = child.Parent as DataItemNode;
                    }

                    // collapse any other nodes to avoid becomming visible?
                    if (child.Expanded)
                    {
                      child.CollapseAll();
                    }

                    // now it can safely be removed (and will be garbage collected later on)
                    node.Nodes.Remove(child);
                  }
                }
                else if (child.HasChildren)
                {
                  ModifyTreeNode(child);
                }
                else
                {
                  child.Update();
                }
              }

              // fill in all other child nodes
              AddSubItems(folder, node);
            }
          }
          else
          {
            // collapse and expand the node to release the cached sub-items.
            node.CollapseAll();
            ExpandNode(node);
          }
        }
      }
    }

    static bool ContainsChildItem(IFolder folder, IDataItem childItem)
    {
      ItemType itemType = ItemCache.GetItemTypeFromUri(childItem.Url);
      switch (itemType.ItemTypeId)
      {
        case ChromCon.Data.Common.ItemTypeId.Folder: // (sub)folders in non-locked state may have been changed
          {
            IFolderList folders = folder.Folders;
            // Reference comparison: a reloaded item with the same URL counts as not contained,
            // which the URL check below then catches.
            return folders.Cast<ISubFolder>().Any(folderItem => folderItem == childItem);
          }
        case ItemTypeId.InjectionQuery:
          {
            IInjectionQueryDataItemList queryItems = folder.InjectionQueryDataItems;
            return queryItems.Cast<IInjectionQueryDataItem>().Any(queryItem => queryItem == childItem);
          }
        case ChromCon.Data.Common.ItemTypeId.Sequence:
          {
            ISequenceList sequenceItems = folder.Sequences;
            return sequenceItems.Cast<ISequence>().Any(sequenceItem => sequenceItem == childItem);
          }
        default:
          // Any other item type is never considered a member, so such child nodes are detached.
          return false;
      }
    }


    static bool ContainsChildItemUrl(IFolder folder, Uri childItemUrl)
    {
      ItemType itemType = ItemCache.GetItemTypeFromUri(childItemUrl);
      switch (itemType.ItemTypeId)
      {
        case ChromCon.Data.Common.ItemTypeId.Folder: // (sub)folders in non-locked state may have been changed
          {
            IFolderList folders = folder.Folders;
            return folders.Cast<ISubFolder>().Any(folderItem => folderItem.Url == childItemUrl);
          }
        case ItemTypeId.InjectionQuery:
          {
            IInjectionQueryDataItemList queryItems = folder.InjectionQueryDataItems;
            return queryItems.Cast<IInjectionQueryDataItem>().Any(queryItem => queryItem.Url == childItemUrl);
          }
        case ChromCon.Data.Common.ItemTypeId.Sequence:
          {
            ISequenceList sequenceItems = folder.Sequences;
            return sequenceItems.Cast<ISequence>().Any(sequenceItem => sequenceItem.Url == childItemUrl);
          }
        default:
          return false;
      }
    }

    private void ResetRMouseAction()
    {
      if (m_RightMouseNode != null)
      {
        m_RightMouseNode.TextColor = m_TreeFolders.ForeColor;
        m_RightMouseNode = null;
      }
      m_SaveSelectedNode = null;
    }
    #endregion
  }
}
