/*
 * Rebuilds and maintains the data vault folder tree. UpdateTree saves the URIs of expanded folders
 * and works out which vaults to show from the view option and the filter text. It then clears the
 * tree, adds one node per vault, and restores expansion and selection. The filter bar handlers
 * write DataVaultFilterOption and FilteredDataVaultList, and GetDisplayedDataVaults reads them.
 * Paste, delete and backup go through ClipboardManager and DataOperator, and affected nodes are
 * reloaded in their result callbacks. Shared state includes the m_UpdatingTree guard,
 * m_ExpandedFolders, the m_AllowNodeExpand flag and the m_ExpandingNodes stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.DataViews;
using Mivotor.Chromeleon.DataViews.Properties;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using log4net;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using DataItemAction = Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.DataItemAction;
using ContextMenu = System.Windows.Forms.ContextMenu;
using DragEventArgs = System.Windows.Forms.DragEventArgs;
using DragEventHandler = System.Windows.Forms.DragEventHandler;

namespace Mivotor.Chromeleon.DataViews
{
  public partial class DataTreeView : UserControl
  {
    /// <summary>
    /// When item.DataSource is null, only the vault node update runs. A vault that is connected but
    /// not accessible also gets no detach, attach or dummy node.
    /// </summary>
    private void ShowNodeInitially(DataItemNode node, IDataItem item)
    {
      // order is important, because of following:
      // 1. on initite for disconneced datavault, for example can not access to data vault because it was deleted by administrator
      // 2. click on Retry-link on Datavault node
      // 3. reconnected data vault because "before" we operate on not complete data vault (without data vault connection,
      // which was initialited by first call of "ShowNodeInitially"

      // first connect node events
      if (node is DataVaultNode)
        node.Update();

      // second call AttachNodeItem
      if (item.DataSource != null)
      {
        // but these calls make only sense, if datavault is connected or can be inacceessed
        if (item.DataSource.Connected == false || DataVaultStatusManagerHelper.IsAccessible(item.DataSource))
        {
          // handle subnodes
          DetachNodeItem(item);
          AttachNodeItem(item);

          // Only folders other than the recycle bin get the dummy child; plain items and the
          // recycle bin are left without one.
          if (item is IFolder && !RecycleBin.IsRecycleBin(item))
          {
            AddDummyNode(node);
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds the whole tree from the displayed vault list and tries to keep the user's expanded
    /// folders and selected item.
    /// </summary>
    private void UpdateTree()
    {
      // A nested call, for example from an event raised while the tree is being rebuilt, returns
      // at once, so two rebuilds never overlap.
      if (m_UpdatingTree)
        return;

      m_UpdatingTree = true;
      try
      {
        m_TreeFolders.BeginUpdate(BeginUpdateOptions.Paint);
        // Expanded folders and the vault list must be read before ResetTree, because clearing the
        // nodes loses ExpandedNodes.
        SaveExpandedFolders();
        var dataVaultList = GetDisplayedDataVaults();
        ResetTree();
        // Mouse, drag and timer state is reset because it may refer to nodes that ResetTree just
        // removed. Stopping the timer cancels a pending delayed selection such as the one
        // EnsureSelectedNode schedules.
        m_MouseDown = false;
        m_Dragging = false;
        m_TreeDragOver = false;
        ResetRMouseAction();
        m_Timer.Stop();

        foreach (var dataVault in dataVaultList)
        {
          AddDataVaultNode(dataVault);
        }

        if (m_TreeFolders.Nodes.Count > 0)
        {
          RestoreExpandedFolders();

          // Selection is not restored while the console is loading. Otherwise the console's
          // selected item is preferred, then the first vault node.
          if (!ConsoleLoading)
          {
            if (ConsoleEnvironment != null && ConsoleEnvironment.SelectedDataItem != null)
              SelectedNode = GetTreeNode(ConsoleEnvironment.SelectedDataItem.Url);

            if (SelectedNode == null)
              SelectedNode = m_TreeFolders.Nodes[0] as DataItemNode;
          }
        }
      }
      catch (Exception ex)
      {
        // Errors are reported, not thrown. The finally block always ends the update and clears the
        // guard, so a failure cannot leave painting suspended or block later rebuilds.
        ChromeleonExceptionHandler.ReportError(ex);
      }
      finally
      {
        m_TreeFolders.EndUpdate(false);
        m_TreeFolders.Update();
        m_UpdatingTree = false;
      }
    }

    /// <summary>
    /// Does nothing on an empty tree.
    /// </summary>
    private void ResetTree()
    {
      if (m_TreeFolders.Nodes.Count > 0)
      {
        // Selection and edit handlers are detached while nodes are collapsed and cleared, so
        // removed nodes raise no selection or validation callbacks. They are re-attached
        // afterwards.
        m_TreeFolders.BeforeSelect -= OnTreeBeforeSelect;
        m_TreeFolders.AfterSelect -= OnTreeAfterSelect;
        m_TreeFolders.EditCancelled -= OnEditCancelled;
        m_TreeFolders.NodeEditorValidating -= OnTreeNodeValidating;
        m_TreeFolders.NodeEditorValidated -= OnTreeNodeValidated;
        m_TreeFolders.Root.CollapseAll();
        m_TreeFolders.Nodes.Clear();
        // The root is expanded through ExpandNode so that m_AllowNodeExpand is set around the
        // call.
        ExpandNode(m_TreeFolders.Root);
        m_TreeFolders.BeforeSelect += OnTreeBeforeSelect;
        m_TreeFolders.AfterSelect += OnTreeAfterSelect;
        m_TreeFolders.EditCancelled += OnEditCancelled;
        m_TreeFolders.NodeEditorValidating += OnTreeNodeValidating;
        m_TreeFolders.NodeEditorValidated += OnTreeNodeValidated;
      }
    }

    private void AddDataVaultNode(IDataSource dataVault)
    {
      var dataVaultNode = new DataVaultNode(dataVault);
      // The node is added before it is initialized, so it stays in the tree even if
      // ShowNodeInitially throws.
      m_TreeFolders.Nodes.Add(dataVaultNode);
      s_Log.InfoFormat("Added Data Vault {0}", dataVaultNode.Text);
      try
      {
        ShowNodeInitially(dataVaultNode, dataVault);
      }
      catch (Exception ex)
      {
        // The failure is stored on the vault with SetStatus instead of propagating, so one broken
        // vault does not stop UpdateTree's loop over the others.
        dataVault.SetStatus(ex);
      }
    }

    private void RestoreExpandedFolders()
    {
      // The saved list is used once and then emptied, ready for the next SaveExpandedFolders.
      RestoreExpandedFolders(m_ExpandedFolders);
      m_ExpandedFolders.Clear();
    }

    private void RestoreExpandedFolders(List<Uri> expandedFolders)
    {
      foreach (var folderUri in expandedFolders)
      {
        // A URI is used only if its item is still cached and its vault still has a node. For
        // example, a folder in a vault that the current filter hides is skipped.
        if (ItemCache.TryGetItem(folderUri, out var item) && m_TreeFolders.Root.Nodes.OfType<DataVaultNode>().Any(node => node.DataVault == item.DataSource))
        {
          var folder = item as IFolder;
          if (folder != null && folder.HasAccess())
          {
            var folderNode = GetTreeNode(folder.Url, true);
            if (folderNode != null && folderNode.Expanded == false)
              ExpandNode(folderNode);
          }
        }
      }
    }

    /// <summary>
    /// Starts from an empty list, so only the expansion state at the latest rebuild is kept.
    /// </summary>
    private void SaveExpandedFolders()
    {
      m_ExpandedFolders.Clear();
      if (m_TreeFolders.Nodes.Count > 0)
        SaveExpandedFolders(m_TreeFolders.ExpandedNodes);
    }

    private void SaveExpandedFolders(TreeNodeAdvCollection expandedNodes)
    {
      // Only nodes whose data item is a folder are recorded; other expanded nodes are ignored.
      foreach (var node in expandedNodes.OfType<DataItemNode>())
      {
        var folder = node.DataItem as IFolder;
        if (folder != null)
          m_ExpandedFolders.Add(folder.Url);
      }
    }

    /// <summary>
    /// Selects the tree node for an item URI and adds its vault node if needed. It shows a warning
    /// when the item cannot be shown.
    /// </summary>
    public void SelectNodeFromUri(Uri itemUri)
    {
      // When the current node cannot be left, it returns without selecting anything and without a
      // message.
      if (CanLeaveSelectedNode == false)
        return;

      var result = false;
      IDataItem item;
      if (ItemCache.TryGetItem(itemUri, out item) && item.DataSource != null)
      {
        // Controller vaults are shown only in service mode. Otherwise result stays false and the
        // not-found message appears.
        var isVisible = UserProfiles.ServiceMode || !item.DataSource.IsControllerVault;
        if (isVisible)
        {
          if (m_TreeFolders.Root.Nodes.OfType<DataVaultNode>().Any(node => node.DataVault == item.DataSource) == false)
          {
            AddDataVaultNode(item.DataSource);
            // A vault node added on demand is sorted into place with m_Comparer.
            m_TreeFolders.Nodes.Sort(m_Comparer);
          }

          var folderPath = item.Url.ToString();
          var cycle = true;
          // Strips trailing path segments whose extension is neither m_ExtSequence nor m_ExtQuery.
          // Take "…/F/S.X/I.Y" where X equals m_ExtSequence and Y is any other extension. The
          // first pass removes "/I.Y"; the second pass finds X and stops, so the sequence node is
          // selected. A last segment without a dot, such as a plain folder, stops the loop at
          // once.
          while (cycle)
          {
            var pointIndex = folderPath.LastIndexOf('.');
            var slashIndex = folderPath.LastIndexOf(m_TreeFolders.PathSeparator);
            if (pointIndex > slashIndex)
            {
              var ext = folderPath.Substring(pointIndex + 1);
              if ((ext != m_ExtSequence) && (ext != m_ExtQuery))
              {
                folderPath = folderPath.Remove(slashIndex);
                continue;
              }
            }
            cycle = false;
          }
          SelectedNode = GetTreeNode(new Uri(folderPath), true);
          result = true;
        }
      }

      // The saved URI is cleared whatever the outcome.
      m_SavedSelectedItemUri = null;

      // Reached when the item is not cached, has no data source, or belongs to a hidden controller
      // vault.
      if (result == false)
      {
        MessageBox.Show(GetDataNotExistMessage(itemUri), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // The filter bar gets the first chance at every key.
      if (m_FilterBar.ProcessCmdKey(keyData))
        return true;

      // Pressing Ctrl while Shift is held, or Shift while Ctrl is held, is consumed here and never
      // reaches the base class.
      if ((keyData & Keys.Shift) > 0 && (keyData & Keys.KeyCode) == Keys.ControlKey)
        return true;

      if ((keyData & Keys.Control) > 0 && (keyData & Keys.KeyCode) == Keys.ShiftKey)
        return true;

      // Alt+Enter opens the properties of the selected item, with errors routed to
      // GeneralExceptionHandler. The key is consumed even when nothing is selected.
      if ((keyData & Keys.Alt) > 0 && (keyData & Keys.KeyCode) == Keys.Return)
      {
        var contextItem = SelectedItem;
        if (contextItem != null)
          Mivotor.Common.Utilities.MethodWrapper.Invoke(DoShowProperties, contextItem, GeneralExceptionHandler);
        return true;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// The Local and Favorites options are enabled only when filtering by them leaves at least one
    /// vault.
    /// </summary>
    private void UpdateDataVaultFilterButtons()
    {
      m_FilterBar.EnableFilterOption(GetFilteredDataVaults(DataVaultFilterOption.Locals).Count > 0, FilterBarViewOption.Local);
      m_FilterBar.EnableFilterOption(GetFilteredDataVaults(DataVaultFilterOption.Favorites).Count > 0, FilterBarViewOption.Favorites);
    }

    private void SetDataVaultFavorite(bool favorite)
    {
      // Reads the right-clicked vault before ResetRMouseAction clears the right-click state.
      var selectedDataVault = RightMouseItem as IDataSource;
      DataVaultFavorites.SetFavorite(selectedDataVault, favorite);
      UpdateDataVaultFilterButtons();

      ResetRMouseAction();

      // Switch to updated list if we are in Favorites view option.
      if (DataVaultFilterOption == DataVaultFilterOption.Favorites)
      {
        // If this removed the last favorite, the view falls back to All so that it is not left
        // empty.
        var updatedFilteredList = GetFilteredDataVaults(DataVaultFilterOption);
        if (updatedFilteredList.Count > 0)
          FilteredDataVaultList = updatedFilteredList;
        else
          DataVaultFilterOption = DataVaultFilterOption.All;
      }
    }

    private DataVaultFilterOption LoadDataVaultFilterOption()
    {
      EnumSerializationAdapter<DataVaultFilterOption> filterOption;
      // A missing or unreadable setting yields All.
      return CmConfiguration.TryReadUserSetting(m_DataTreeSectionName, m_DataVaultFilterOptionSettingName, out filterOption) ? filterOption.Value : DataVaultFilterOption.All;
    }

    private void SaveDataVaultFilterOption(DataVaultFilterOption filterOption)
    {
      EnumSerializationAdapter<DataVaultFilterOption> settingValue = new EnumSerializationAdapter<DataVaultFilterOption>(filterOption);
      // The write result is ignored; a failed save only means the default is loaded next time.
      CmConfiguration.TryWriteUserSetting(m_DataTreeSectionName, m_DataVaultFilterOptionSettingName, settingValue);
    }

    private IList<IDataSource> GetFilteredDataVaults(DataVaultFilterOption filterOption)
    {
      try
      {
        // Creates the vault list lazily. A failure while creating it is reported and does not stop
        // the method.
        if (DataVaultList == null)
          DataVaultList = new DataVaultBindingList();
      }
      catch (Exception rethrow)
      {
        ChromeleonExceptionHandler.ReportError(rethrow);
      }

      // In service mode,
      //   when the datavault list contains service vaults, they will be displayed; and all status, even acked critical errors, in order to check them with filterOption,
      //   when the datavault list doesn't contain service vault, they should be loaded. see CR116439.
      var allDataVaults = UserProfiles.ServiceMode
          ? (IList<IDataSource>)DataVaultList
          : DataVaultList.Where(dataVault => dataVault.Type == DataSourceType.InfoVault || !dataVault.IsControllerVault)
                              .Where(dataVault => DataVaultBindingList.CanShowDataVault(dataVault))
                              .ToList();
      // Outside service mode, the favorites filter receives only vaults that are InfoVault type or
      // not controller vaults, and that CanShowDataVault accepts.
      var result = DataVaultFavorites.FilterDataVaults(allDataVaults, filterOption);

      return result;
    }

    private void ChangeDataVaultFilter(string filterText)
    {
      // Text filtering starts from the list already narrowed by the view option.
      var filteredList = DataVaultFavorites.FilterDataVaults(FilteredDataVaultList, filterText);

      // Text that matches nothing marks the filter invalid and leaves the tree unchanged.
      m_FilterBar.FilterTextValid = filteredList.Count > 0;

      // Conditionally update data vault list.
      if (m_FilterBar.FilterTextValid && !filteredList.SequenceEqual(DisplayedDataVaults) && (CanLeaveSelectedNode))
        UpdateTree();
    }

    private void ChangeDataVaultFilter(FilterBarViewOption filterBarViewOption)
    {
      // Update the data vault list when switch between views.
      if (CanLeaveSelectedNode)
      {
        // Any other view option leaves DataVaultFilterOption unchanged.
        switch (filterBarViewOption)
        {
          case FilterBarViewOption.All:
            DataVaultFilterOption = DataVaultFilterOption.All;
            break;
          case FilterBarViewOption.Favorites:
            DataVaultFilterOption = DataVaultFilterOption.Favorites;
            break;
          case FilterBarViewOption.Local:
            DataVaultFilterOption = DataVaultFilterOption.Locals;
            break;
        }
      }

      // Update service view visibility.
      m_DataVaultServiceStatus.UpdateVisibility();
    }

    private bool ServiceViewVisibility()
    {
      // True only in the Locals view while the service binding reports that the service is not
      // running.
      return (DataVaultFilterOption == DataVaultFilterOption.Locals) && (!m_DataVaultServiceStatus.ServiceBinding.IsServiceRunning);
    }

    private IEnumerable<IDataSource> GetDisplayedDataVaults()
    {
      IList<IDataSource> filteredList = null;
      if (!string.IsNullOrEmpty(m_FilterBar.FilterText))
      {
        // Filter the DataVault list (tree nodes) with filter bar search text.
        var updatedFilteredList = DataVaultFavorites.FilterDataVaults(FilteredDataVaultList, m_FilterBar.FilterText);
        // Text with no matches falls back to the unfiltered list, in line with
        // ChangeDataVaultFilter marking such text invalid.
        if (updatedFilteredList.Count > 0)
          filteredList = updatedFilteredList;
      }

      // In this case, don't filter the list with search text.
      if (filteredList == null)
        filteredList = FilteredDataVaultList;

      // To ensure any existing selectted data vault has been included.
      return EnsureSelectedDataVault(filteredList);
    }

    /// <summary>
    /// When the selected item is gone or deleted, picks an accessible item through
    /// FindAccessibleItem and selects it later through the timer, not at once.
    /// </summary>
    private void EnsureSelectedNode(IDataItem affectedItem)
    {
      var selectedItem = SelectedItem;
      if (selectedItem == null || selectedItem.Deleted)
      {
        var targetItem = FindAccessibleItem(affectedItem);
        if (targetItem != null)
        {
          var targetNode = GetTreeNode(targetItem.Url);
          if (targetNode != null)
          {
            ResetRMouseAction();
            // The timer is restarted, so when calls come close together, the last target set in
            // m_CurrentNode is the one selected.
            m_Timer.Stop();
            m_CurrentNode = targetNode;
            m_DelaySelect = true;
            m_Timer.Start();
          }
        }
      }
    }

    /// <summary>
    /// Ignores null. m_AllowNodeExpand is true only for the duration of this node.Expand() call.
    /// </summary>
    private void ExpandNode(TreeNodeAdv node)
    {
      if (node == null)
        return;

      m_AllowNodeExpand = true;
      node.Expand();
      m_AllowNodeExpand = false;
    }

    private void SelectAllDataVaultFilter()
    {
      // The handler is detached so that setting ViewOption here does not reach
      // OnFilterBarPropertyChanged; it is re-attached right after.
      m_FilterBar.PropertyChanged -= OnFilterBarPropertyChanged;
      DataVaultFilterOption = DataVaultFilterOption.All;
      m_FilterBar.ViewOption = FilterBarViewOption.All;
      m_FilterBar.PropertyChanged += OnFilterBarPropertyChanged;
    }

    private void CollapseItemNode(IDataItem item)
    {
      var targetNode = GetTreeNode(item.Url);
      if (targetNode != null)
        CollapseNode(targetNode);
    }

    /// <summary>
    /// Backs up an item. For a sequence, injections selected in the data view are excluded from the
    /// list passed on.
    /// </summary>
    private void BackupDataItem(IDataItem item)
    {
      IEnumerable<Uri> injections = null;
      if (ConsoleEnvironment != null)
      {
        var sequence = item as ISequence;
        if (sequence != null)
        {
          var dataUrlsToBackup = ConsoleHelper.QueryObjectStatus<IEnumerable<Uri>>(ConsoleEnvironment, ConsoleObjectId.DataView, ConsoleObjectStatus.SelectedInjectionUris);
          // With injections A, B and C and B selected, injections becomes {A, C}. With no
          // selection, or without a console, it stays null.
          if (dataUrlsToBackup != null && dataUrlsToBackup.Count() > 0)
            injections = sequence.Injections.Cast<IInjection>().Select(injection => injection.Url).Except(dataUrlsToBackup).ToList();
        }
      }
      DataOperator.BackupData(item, injections, FindForm());
    }

    private void QueueExpandingNodes(IEnumerable<DataItemNode> expandingNodes)
    {
      // Postpone the scan, expand and sorting of expanded nodes until the current event has been completed.
      // In this way, we know which nodes need to be expanded.   
      foreach (var node in expandingNodes.Reverse().OfType<DataItemNode>())
      {
        if (!m_ExpandingNodes.Contains(node))
          m_ExpandingNodes.Push(node);
      }
    }

    private void BeginUpdateExpandingNodes()
    {
      // Removing before adding keeps exactly one Idle subscription however often this is called.
      Application.Idle -= OnApplicationIdle;
      Application.Idle += OnApplicationIdle;
    }

    private void EndUpdateExpandingNodes()
    {
      Application.Idle -= OnApplicationIdle;
    }

    private void UpdateNode(DataItemNode node)
    {
      // Nodes no longer in this tree are not updated.
      if (node.TreeView == m_TreeFolders)
        node.Update();
    }

    private static string GetDataNotExistMessage(Uri dataUri)
    {
      var isControllerVault = false;
      // In service mode, the controller vault check is skipped and the plain not-found text is
      // used.
      if (!UserProfiles.ServiceMode)
      {
        var dataVaultUri = ContainedObjectsHelper.GetDataVaultUri(dataUri);
        if (dataVaultUri != null)
        {
          try
          {
            IDataItem dataVaultItem;
            if (ItemCache.TryGetItem(dataVaultUri, out dataVaultItem))
            {
              var dataVault = dataVaultItem as IDataSource;
              isControllerVault = dataVault != null && dataVault.IsControllerVault;
            }
          }
          catch
          {
            // Any failure while looking up the vault falls back to the plain not-found message.
            isControllerVault = false;
          }
        }
      }

      if (!isControllerVault)
        return string.Format(CultureInfo.CurrentCulture, Resources.DataNotExist, dataUri);

      return string.Format(CultureInfo.CurrentCulture, Resources.DataOnXVault, dataUri);
    }

    /// <summary>
    /// If the navigation pane is collapsed, it is opened for the edit and
    /// NavigationPaneWasCollapsed records this. EndTreeEdit reads that flag to collapse the pane
    /// again.
    /// </summary>
    private void BeginTreeEdit(DataItemNode node)
    {
      if (ConsoleEnvironment != null)
      {
        if (ConsoleEnvironment.NavigationPaneNowCollapsed)
        {
          ConsoleEnvironment.NavigationPaneWasCollapsed = true;
          ConsoleEnvironment.NavigationPaneNowCollapsed = false;
        }
      }

      m_TreeFolders.BeginEdit(node);
    }

    private void EndTreeEdit()
    {
      if (ConsoleEnvironment != null)
      {
        if (ConsoleEnvironment.NavigationPaneWasCollapsed)
        {
          ConsoleEnvironment.NavigationPaneNowCollapsed = true;
          ConsoleEnvironment.NavigationPaneWasCollapsed = false;
        }
      }
    }

    private void PasteItem(IDataItem targetItem)
    {
      if (targetItem == null)
        throw new ArgumentException("targetItem");

      // Pastes into the item's working item when that is a parent item. Otherwise, or when the
      // clipboard content cannot be pasted there, it returns silently.
      var parentFolder = targetItem.WorkingDataItem() as IParentItem;
      if (parentFolder == null)
        return;

      if (ClipboardManager.CanPasteFromClipboard(parentFolder) == false)
        return;

      ClipboardManager.PasteFromClipboard(parentFolder, FindForm(), ReportClipboardOperationProgress, (result, parentUri, affectedUris) =>
      {
        // The parent is reloaded only on success, with a parent URI, and while the control is not
        // disposed.
        if (IsDisposed == false && result == ClipboardOperationResult.Success && parentUri != null)
        {
          // Signal the end of the operation on the affected items.
          DataOperator.UpdateOperationType(affectedUris, DataItemOperationType.Created);
          ReloadNodeItem(parentUri);
        }
      });
    }

    private void DeleteItem(IDataItem item)
    {
      if (item == null)
        throw new ArgumentNullException("item");

      // Data sources are never deleted from here.
      if (item is IDataSource)
        return;

      // Check permissions.
      var result = DataTransactionContext.CanPerform(item, DataItemAction.Delete);
      // A refused transaction check shows its reason. A missing item privilege returns without a
      // message.
      if (result.Success == false)
      {
        MessageBox.Show(FindForm(), result.Reason, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      if (!item.HasItemPrivilege(AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Delete)))
        return;

      // Any open transaction context on the item is closed before deletion.
      var txContext = DataTransactionContext.GetTxContext(item);
      if (txContext != null)
        DataTransactionContext.CloseContext(txContext, ConsoleEnvironment);

      // Save the url.
      var itemUri = item.Url;

      GetTreeNode(itemUri, false);
      var formName = FindForm();
      // Check if the item should be recycled.
      var recycle = ModifierKeys == Keys.None && RecycleBin.CanRecycle(item);
      Action<ProgressCallbackType, Uri> progressCb = ReportClipboardOperationProgress;
      Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> resultCb = (operationResult, parentUri, affectedUris) =>
      {
        // The callback runs whatever the operation result, provided the control is alive and a
        // parent URI is given.
        if (!IsDisposed && parentUri != null)
        {
          // Reload the node
          ReloadNodeItem(parentUri, true);

          // If the item is gone from the cache, the parent is selected. Otherwise the item is
          // still there and its own node is reloaded.
          if (!ItemCache.TryExists(itemUri))
            SelectNodeFromUri(parentUri);
          else
            ReloadNodeItem(itemUri, true);

          // Refresh recycle bin.
          if (recycle)
            DataOperator.RefreshRecycleBin(this);
        }
      };
      if (recycle)
      {
        // If the User presses Delete, the selected item should be recycled.
        ClipboardManager.RecycleWithProgress(new[] { item.Url }, formName, progressCb, resultCb);
      }
      else
      {
        ClipboardManager.DeleteWithProgress(new[] { item.Url }, formName, true, progressCb, resultCb);
      }
    }

    /// <summary>
    /// Forwards to the two-argument overload with false.
    /// </summary>
    internal void ReloadNodeItem(Uri itemUri)
    {
      ReloadNodeItem(itemUri, false);
    }
  }
}
