/*
 * Implements the data browser's context-menu commands on the grid's selected items: backup, copy,
 * cut, delete, rename, paste and extension commands. It also shows, hides and enables the menu
 * items as the menu opens. Most commands first return while a cell is being edited or when the
 * matching Can* property is false. They then check the action with
 * DataTransactionContext.CanPerform and hand the work to ClipboardManager, the backup dialog or an
 * extension command. Completion callbacks reload the shown parent item or the recycle bin. Dispose
 * detaches the event handlers the control holds, and list-change events either finish a pending
 * rename or refresh the data.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

using Syncfusion.Windows.Forms.Grid;

using Syncfusion.Grouping;
using Mivotor.BackupRestore.UI;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
  public partial class DataBrowser : UserControl, IControlCmSerializable, ICommandContext
  {
    #region context menu data objects actions

    /// <summary>
    /// Collects the working data item of each selected record that has one, then opens the backup
    /// dialog with their URLs and reloads each item after the dialog closes. When no selected
    /// record carries a data item, no dialog is shown.
    /// </summary>
    public void BackupSelectedItems()
    {
      var uris = new List<Uri>();
      var containerItems = new List<IDataItem>();

      foreach (var record in m_GridDataObjects.Table.SelectedRecords)
      {
        // Each grid record wraps an IContainedObject; records whose DataItem is null are skipped.
        IContainedObject obj = record.Record.GetData() as IContainedObject;
        if (obj.DataItem != null)
        {
          var dataItem = obj.DataItem.WorkingDataItem();

          // One item failing CheckSendTo abandons the whole backup, so the items gathered so far
          // are neither backed up nor reloaded.
          if (!DataOperator.CheckSendTo(dataItem))
            return;

          containerItems.Add(dataItem);
          uris.Add(dataItem.Url);
        }
      }

      if (uris.Count > 0)
      {
        // ShowDialog blocks, so the reload loop below runs only after the backup form has been
        // closed.
        using (var form = new BackupOptionsForm(uris))
          form.ShowDialog(FindForm());

        // reload containers that got backup up
        foreach (var item in containerItems)
          item.Reload();
      }
    }

    /// <summary>
    /// Copies the selected items into the clipboard
    /// </summary>
    public void CopySelectedItems()
    {
      // Nothing is copied while a grid cell is in edit mode or when CanCopy is false.
      if (!m_GridDataObjects.TableControl.CurrentCell.IsEditing && CanCopy)
      {
        List<IDataItem> source = GetSelectedDataItems();
        List<Uri> itemUris = new List<Uri>();
        foreach (IDataItem item in source)
        {
          // Items whose WorkingDataItem is null are left out of the URI list, but they are still
          // part of the selection passed to CanPerform below.
          IDataItem dataItem = item.WorkingDataItem();
          if (dataItem != null)
          {
            itemUris.Add(dataItem.Url);
          }
        }

        // One result covers the whole selection; on failure its Reason is shown in an error box
        // and the clipboard is not written.
        var result = DataTransactionContext.CanPerform(source, DataItemAction.Copy);

        if (!result.Success)
        {
          MessageBox.Show(FindForm(), result.Reason, Application.ProductName,
            MessageBoxButtons.OK, MessageBoxIcon.Error);

          return;
        }
        // Only the items' URIs go to the clipboard.
        ConsoleDragDropHelper.CopyDataUris(itemUris);
      }
    }

    /// <summary>
    /// Cuts the selected items into the clipboard
    /// </summary>
    public void CutSelectedItems()
    {
      // The same guard as copy, using CanCut.
      if (m_GridDataObjects.TableControl.CurrentCell.IsEditing || !CanCut)
        return;

      var items = GetSelectedDataItems();
      // Cutting is checked as a move, from a folder or any other container.
      var action = DataItemAction.Move;
      var result = DataTransactionContext.CanPerform(items, action);

      if (!result.Success)
      {
        MessageBox.Show(FindForm(), result.Reason, Application.ProductName,
          MessageBoxButtons.OK, MessageBoxIcon.Error);

        return;
      }

      // The items are only handed to the clipboard manager here; this method deletes nothing.
      ClipboardManager.CutToClipboard(items);

    }

    /// <summary>
    /// Deletes the selected items
    /// </summary>
    public void DeleteSelectedItems()
    {
      // Same guard as copy, using CanDelete; the selection must also pass a Delete check before
      // any prompt is shown.
      if (m_GridDataObjects.TableControl.CurrentCell.IsEditing || !CanDelete)
        return;

      var items = GetSelectedDataItems();
      var action = DataItemAction.Delete;
      var canPerformResult = DataTransactionContext.CanPerform(items, action);

      if (!canPerformResult.Success)
      {
        MessageBox.Show(FindForm(), canPerformResult.Reason, Application.ProductName,
          MessageBoxButtons.OK, MessageBoxIcon.Error);

        return;
      }

      // parentItemDeletionNotify decides whether deletion goes ahead and turns false when the user
      // declines a prompt below. seqInUseInjWriteAccess is passed to DeleteWithProgress and
      // becomes false once method references have been removed from the injections.
      var parentItemDeletionNotify = true;
      var seqInUseInjWriteAccess = true;

      var sequence = ParentItem as ISequence;
      if (sequence != null)
      {
        // Injections are checked only when the browsed container is a sequence; for folders and
        // other containers no prompt appears.
        var injectionsInUse = InUseBySequence(items, sequence).ToList();
        if (injectionsInUse.Count > 0)
        {
          // References from injections judged read-only are not removed, so the user is asked
          // whether to go on without deleting the methods they use.
          var readOnlyInjections = injectionsInUse.Where(injection => IsReadOnlyInjection(injection)).ToList();
          if (readOnlyInjections.Count > 0)
          {
            var methodNames = readOnlyInjections.Select(injection => injection.InstrumentMethodName.BindingValue).Distinct(StringComparer.CurrentCultureIgnoreCase);
            var processingMethodNames = readOnlyInjections.Select(injection => injection.ProcessingMethodName.BindingValue).Distinct(StringComparer.CurrentCultureIgnoreCase);

            // The instrument and processing method names are merged, without duplicates and
            // ignoring case, into one delimited string, and trailing list-separator characters of
            // the current culture are trimmed. For example, instrument methods "A" and "a" with
            // processing method "P" give the two names A and P.
            var names = methodNames.Union(processingMethodNames).Distinct(StringComparer.CurrentCultureIgnoreCase).ToDelimitedString().Trim().TrimEnd(CultureInfo.CurrentCulture.TextInfo.ListSeparator.ToCharArray());
            var readOnlyMessage = string.Format(CultureInfo.CurrentCulture, Resources.ReadOnlyInjectionReferencesText, names);

            // Yes keeps the flag true; No makes it false, which cancels the whole deletion.
            parentItemDeletionNotify = MessageBox.Show(
              FindForm(),
              readOnlyMessage,
              Application.ProductName,
              MessageBoxButtons.YesNo,
              MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;

            if (parentItemDeletionNotify)
            {
              // Methods still used by read-only injections are removed from the selection, so they
              // survive while the other selected items can still be deleted.
              foreach (var injection in readOnlyInjections)
              {
                if (items.Contains(injection.InstrumentMethod))
                  items.Remove(injection.InstrumentMethod);

                if (items.Contains(injection.ProcessingMethod))
                  items.Remove(injection.ProcessingMethod);
              }
            }
          }

          // In-use injections are found again because the item list may have shrunk; if the
          // read-only pass removed every item, nothing is deleted.
          if (parentItemDeletionNotify && items.Count > 0)
          {
            injectionsInUse = InUseBySequence(items, sequence).ToList();
            if (injectionsInUse.Count > 0)
            {
              var writeMessage = Resources.DeleteInUseBySequencePrompt;
              // No is the default button, and both No and Cancel stop the deletion. Yes first
              // removes the method references from the injections, then deletes.
              parentItemDeletionNotify = MessageBox.Show(
                FindForm(),
                writeMessage,
                Application.ProductName,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;

              if (parentItemDeletionNotify)
              {
                RemoveMethodReferences(items, injectionsInUse);
                seqInUseInjWriteAccess = false;
              }
            }
          }
        }
      }

      if (parentItemDeletionNotify && items.Count > 0)
      {
        // Items go to the recycle bin only when three things hold: the browser is not showing the
        // recycle bin, no modifier key is held and every item can be recycled. If a single item in
        // the selection cannot be recycled, all items are deleted permanently.
        var recycle = !IsRecycleBin &&
                      ModifierKeys == Keys.None &&
                      items.All(item => RecycleBin.CanRecycle(item));

        Action<ProgressCallbackType, Uri> reportProgressCallback =
          new Action<ProgressCallbackType, Uri>(ReportClipboardOperationProgress);
        // Runs when the operation finishes, so it checks IsDisposed first. After success it
        // reloads the shown parent when the operation's parent URI is based on it. It refreshes
        // the recycle bin when items were recycled or deleted from inside it.
        Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completedCallback =
          (result, parentUri, affectedUris) =>
          {
            if ((result == ClipboardOperationResult.Success) && !IsDisposed)
            {
              if (Visible && (ParentItem != null) && ClipboardManager.IsBaseUri(ParentItem.Url, parentUri))
              {
                ReloadParentItem();
              }

              if (recycle || RecycleBin.IsInRecycleBin(parentUri))
              {
                DataOperator.RefreshRecycleBin(this);
              }
            }
          };

        if (recycle)
        {
          ClipboardManager.RecycleWithProgress(items, FindForm(), reportProgressCallback, completedCallback);
        }
        else
        {
          ClipboardManager.DeleteWithProgress(items, FindForm(),
            seqInUseInjWriteAccess, reportProgressCallback, completedCallback);
        }
      }
    }

    /// <summary>
    /// Renames the selected item
    /// </summary>
    public void RenameSelectedItem()
    {
      // Editing starts in column 1 of the first selected record's display row. The current cell is
      // moved there only if it is not already there. When the record has no display element,
      // nothing happens.
      if (m_GridDataObjects.TableControl.CurrentCell.IsEditing || !CanRename)
        return;

      Element recordDisplayElement = m_GridDataObjects.Table.SelectedRecords[0].Record.GetRecordDisplayElement();
      if (recordDisplayElement != null)
      {
        int elementIndex = m_GridDataObjects.Table.DisplayElements.IndexOf(recordDisplayElement);
        if (!m_GridDataObjects.TableControl.CurrentCell.HasCurrentCellAt(elementIndex, 1))
          m_GridDataObjects.TableControl.CurrentCell.MoveTo(elementIndex, 1);
        m_GridDataObjects.TableControl.CurrentCell.BeginEdit(true);
      }
    }
    #endregion

    #region public members

    /// <summary>
    /// Returns the total of the row heights that the table model's GetTotal reports for the range
    /// from 0 to minimumRows.
    /// </summary>
    public int GetOptimalHeight(int minimumRows)
    {
      return m_GridDataObjects.TableModel.RowHeights.GetTotal(0, minimumRows);
    }

    /// <summary>
    /// Paste the clipboard data
    /// </summary>
    public void PasteSelectedItems()
    {
      // A paste needs a parent item to paste into, besides the usual edit-mode and CanPaste
      // checks.
      if (m_GridDataObjects.TableControl.CurrentCell.IsEditing || ParentItem == null || !CanPaste)
        return;

      ClipboardData data;
      // If the clipboard holds nothing ClipboardManager can load, the method does nothing.
      if (ClipboardManager.TryLoadFromClipboard(out data))
      {
        // The loaded data is captured by the completion lambda, so CompleteClipboardPaste gets the
        // root items and operation read at this point.
        ClipboardManager.PasteFromClipboard(ParentItem, FindForm(),
          new Action<ProgressCallbackType, Uri>(ReportClipboardOperationProgress),
          (result, parentUri, affectedUris) => CompleteClipboardPaste(data.RootDataItems, data.Operation, result, parentUri, affectedUris));
      }
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Removes the handler from the tracker's static instance. That instance outlives the control,
    /// so without this it would keep the disposed control reachable and call it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        RunningSequencesTracker.Instance.RunningSequencesChanged -= OnRunningSequencesChanged;

        // Unhook event handlers
        MonitorApplicationIdle(false);
        MonitorFormActivated(false);

        // Stop the timer to refresh columns in the grid
        m_TimerRefresh.Stop();

        // Detach the column autosizer
        if (m_LastColumnAutosizer != null)
        {
          m_LastColumnAutosizer.Detach();
        }

        // Unhook the GridDataObjects events
        if (m_GridDataObjects != null)
        {
          if (m_GridDataObjects.TableModel != null)
          {
            m_GridDataObjects.TableModel.ColWidthsChanged -= OnGridColWidthsChanged;
          }

          if (m_GridDataObjects.TableDescriptor != null)
          {
            m_GridDataObjects.TableDescriptor.VisibleColumns.Changed -= OnGridVisibleColumnsChanged;
          }
        }

        // Unhook the DataObjects events
        if (m_DataObjects != null)
        {
          if (m_DataObjects.ParentItem != null)
          {
            // Handlers are removed from the parent item currently held by m_DataObjects.
            m_DataObjects.ParentItem.PropertyChanged -= OnParentItemPropertyChanged;
            m_DataObjects.ParentItem.Committed -= OnParentItemCommitted;
            m_DataObjects.ParentItem.DataDisposed -= OnParentItemDataDisposed;
          }

          m_DataObjects.ListChanged -= OnDataObjectsListChanged;
        }

        // Dispose the attachment image cache
        DisposeAttachmentImageCache();

        if (components != null)
        {
          components.Dispose();
        }
      }

      // The base class is disposed whether or not disposing is true.
      base.Dispose(disposing);
    }

    #endregion

    #region Events

    protected override void OnClientSizeChanged(EventArgs e)
    {
      base.OnClientSizeChanged(e);

      // Update position of the grid text (if currently shown)
      if (!DesignMode && m_LabelGridText.Visible)
      {
        // The grid text label's position depends on the client size, so it is recomputed only
        // while the label is visible.
        UpdateGridText();
      }
    }

    #region Context Menu

    /// <summary>
    /// Passes the URL of each selected item to the extension command stored in the clicked item's
    /// Tag. Exceptions are logged and reported instead of reaching the Windows Forms message loop.
    /// </summary>
    private void OnExtensionToolStripMenuItemClick(object sender, EventArgs e)
    {
      try
      {
        List<Uri> dataUris = new List<Uri>();
        var dataItems = GetSelectedDataItems();
        foreach (IDataItem item in dataItems)
        {
          dataUris.Add(item.Url);
        }
        ToolStripMenuItem menuitem = sender as ToolStripMenuItem;

        if (menuitem != null)
        {
          IMenuCommandInfo commandInfo = menuitem.Tag as IMenuCommandInfo;
          if (commandInfo != null)
            commandInfo.Instance.Execute(dataUris);
        }
      }
      catch (Exception ex)
      {
        s_Logger.Error(ex);
        ChromeleonExceptionHandler.ReportError(ex);
      }
    }

    private void OnColumnHeaderContextMenuOpening(object sender, CancelEventArgs e)
    {
      var isRecycleBin = IsRecycleBin;
      // The menu items are found by column name. Columns that are only shown for the recycle bin
      // appear only there, while columns that are also defaults stay as they are.
      foreach (var columnName in s_RecycleColumnNames.Except(s_DefaultColumnNames))
      {
        var toolStripItem = m_ContextMenuColumnHeaders.Items[columnName];
        toolStripItem.Visible = isRecycleBin;
      }
    }

    /// <summary>
    /// Shows or hides the grid column named after the toggled menu item. The autosizer is detached
    /// while the grid is updating and reattached afterwards.
    /// </summary>
    private void OnColumnHeaderMenuItemCheckedChanged(object sender, EventArgs e)
    {
      ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
      if (toolStripMenuItem != null)
      {
        if (m_LastColumnAutosizer != null)
        {
          // Disable the column autosizer before updating the table descripter
          m_LastColumnAutosizer.Attached = false;
        }

        m_GridDataObjects.BeginUpdate();

        if (toolStripMenuItem.Checked)
        {
          if (!m_GridDataObjects.TableDescriptor.VisibleColumns.Contains(toolStripMenuItem.Name))
          {
            int index = m_GridDataObjects.TableDescriptor.VisibleColumns.Count;
            // With visible columns [A, B, DisplayName], the count is 3, so the new column is
            // inserted at index 2, giving [A, B, New, DisplayName]. With one column or none it is
            // appended.
            if (index > 1)
            {
              // Insert before the DisplayName column
              m_GridDataObjects.TableDescriptor.VisibleColumns.Insert(index - 1, toolStripMenuItem.Name);
            }
            else
            {
              m_GridDataObjects.TableDescriptor.VisibleColumns.Add(toolStripMenuItem.Name);
            }
          }
        }
        else if (m_GridDataObjects.TableDescriptor.VisibleColumns.Contains(toolStripMenuItem.Name))
        {
          m_GridDataObjects.TableDescriptor.VisibleColumns.Remove(toolStripMenuItem.Name);
        }

        m_GridDataObjects.EndUpdate(false);

        if (m_LastColumnAutosizer != null)
        {
          // Enable the column autosizer after updating the table descriptor
          m_LastColumnAutosizer.Attached = true;
        }
      }
    }

    /// <summary>
    /// Print Report and Export may have been disabled while the menu was opening; closing the menu
    /// enables both again.
    /// </summary>
    private void OnContextMenuDataObjectsClosing(object sender, ToolStripDropDownClosingEventArgs e)
    {
      m_MenuItemPrintReport.Enabled = true;
      m_MenuItemExport.Enabled = true;
    }

    private void OnContextMenuDataObjectsOpening(object sender, CancelEventArgs e)
    {
      var isRecycleBin = IsRecycleBin;
      foreach (ToolStripItem item in m_ContextMenuDataObjects.Items)
      {
        // Items are told apart by name prefix: inside the recycle bin only items named
        // m_MenuItemRecycleBin* are shown, elsewhere only the others.
        item.Visible = isRecycleBin
          ? item.Name.StartsWith("m_MenuItemRecycleBin")
          : !item.Name.StartsWith("m_MenuItemRecycleBin");
      }

      if (isRecycleBin)
      {
        // In the recycle bin, all four commands, Empty included, depend only on whether anything
        // is selected.
        var enabled = SelectedDataObjects.Any();
        m_MenuItemRecycleBinRestore.Enabled = enabled;
        m_MenuItemRecycleBinRestoreTo.Enabled = enabled;
        m_MenuItemRecycleBinDelete.Enabled = enabled;
        m_MenuItemRecycleBinEmpty.Enabled = enabled;
      }
      else
      {
        var parentItemIsReadOnly = IsParentItemReadOnly;
        var parentItemIsSA = ParentItem.DataSource.Type == DataSourceType.SecondaryAccumulation;
        var selectedDataObjects = SelectedDataObjects;

        m_MenuItemRename.Enabled = CanRename;
        // Lock needs a writable parent, exactly one selected item, and that item being lockable,
        // unsigned and accessible to the user.
        m_MenuItemLock.Enabled = !parentItemIsReadOnly &&
                                  selectedDataObjects.Count == 1 &&
                                  selectedDataObjects[0].DataItem != null &&
                                  typeof(ILockableItem).IsInstanceOfType(selectedDataObjects[0].DataItem) &&
                                  !selectedDataObjects[0].DataItem.IsSigned() &&
                                  AccessCheck.HasAccess(selectedDataObjects[0].DataItem);
        m_MenuItemLock.Checked = selectedDataObjects.Count == 1 && selectedDataObjects[0].Locked;
        m_MenuItemShowAuditTrail.Enabled = selectedDataObjects.Count == 1 &&
                                            selectedDataObjects[0].DataItem != null &&
                                            !typeof(IAuditTrail).IsInstanceOfType(selectedDataObjects[0].DataItem);
        m_MenuItemProperties.Enabled = selectedDataObjects.Count == 1 &&
                                        selectedDataObjects[0].DataItem != null &&
                                        ContainedObjectsHelper.CanAccessData(selectedDataObjects[0].DataItem);
        m_MenuItemCopy.Enabled = CanCopy;
        m_MenuItemSelectAll.Enabled = selectedDataObjects.Count > 0;
        m_MenuItemSendTo.Enabled = !parentItemIsSA && CanCopy;
        m_MenuItemAddAttachments.Enabled = !parentItemIsReadOnly && ParentItem.ChildTypes.Contains(typeof(IAssociatedFile));
        m_MenuItemSaveAttachments.Enabled = CanSave;

        m_MenuItemPaste.Enabled = CanPaste;
        m_MenuItemCut.Enabled = CanCut;
        m_MenuItemDelete.Enabled = CanDelete;

        m_MenuItemOpen.Enabled = CurrentDataObject != null;

        // Report and Export
        var allSequences =
          selectedDataObjects.All(item => item.DataItem is ISequence);
        // All returns true for an empty selection, so with nothing selected Print Report and
        // Export are enabled.
        m_MenuItemPrintReport.Enabled = allSequences;
        m_MenuItemExport.Enabled = allSequences;

        // Delete Raw Data
        m_MenuItemDeleteRawData.Enabled = allSequences &&
                                          selectedDataObjects.All(item => item.DataItem != null && item.DataItem.IsDataEditable());

        m_MenuItemConvertToNativeProcessing.Enabled = CanConvert;

        // Extension items are recognised by an IMenuCommandInfo tag. Their tooltip shows the
        // description when the item is enabled, or the reason returned by IsEnabled when it is
        // not.
        foreach (object o in m_ContextMenuDataObjects.Items)
        {
          ToolStripMenuItem item = o as ToolStripMenuItem;
          if (item != null)
          {
            IMenuCommandInfo commandInfo = item.Tag as IMenuCommandInfo;
            if (commandInfo != null)
            {
              item.Enabled = commandInfo.IsEnabled(out string tooltip);
              item.ToolTipText = item.Enabled ? commandInfo.Description : tooltip;
            }
          }
        }
      }

      // Set menu item delete text
      SetMenuItemDeleteText(isRecycleBin);
    }

    /// <summary>
    /// Adds the ellipsis and the confirmation note to the delete item only when the parent is not a
    /// folder or the recycle bin is shown. Both are stripped first, so opening the menu again does
    /// not stack them. A tooltip "Delete" gets ", " plus the note, while an empty tooltip gets the
    /// note alone.
    /// </summary>
    private void SetMenuItemDeleteText(bool recycleBin)
    {
      var menuItem = recycleBin ? m_MenuItemRecycleBinDelete : m_MenuItemDelete;

      var text = menuItem.Text;
      var tooltip = menuItem.ToolTipText ?? string.Empty;

      var uponConfirmation = Resources.UponConfirmation;
      if (tooltip != uponConfirmation)
      {
        uponConfirmation = (tooltip == string.Empty ? string.Empty : ", ") + uponConfirmation;
      }

      text = text.Replace("...", "");
      tooltip = tooltip.Replace(uponConfirmation, string.Empty);

      if (!(ParentItem is IFolder) || recycleBin)
      {
        text += "...";
        tooltip += uponConfirmation;
      }

      menuItem.Text = text;
      menuItem.ToolTipText = tooltip;
    }

    #endregion

    #region Data objects

    /// <summary>
    /// Ignored after disposal or when there is no parent item or it has been deleted. Change types
    /// other than ItemChanged and Reset do nothing.
    /// </summary>
    private void OnDataObjectsListChanged(object sender, ListChangedEventArgs e)
    {
      if (IsDisposed || ParentItem is null || ParentItem.Deleted)
      {
        return;
      }

      switch (e.ListChangedType)
      {
      case ListChangedType.ItemChanged:
        // A non-empty m_OldObjectName marks a pending rename. CompleteRename runs only when the
        // name really changed; a change in case alone does not count. The stored name is cleared
        // either way.
        if (!string.IsNullOrEmpty(m_OldObjectName))
        {
          var containedObject = DataObjects[e.NewIndex];
          if (!string.Equals(containedObject.Name, m_OldObjectName, StringComparison.CurrentCultureIgnoreCase))
          {
            CompleteRename(containedObject);
          }

          m_OldObjectName = string.Empty;
        }
        break;

      case ListChangedType.Reset:
        RefreshData();
        break;
      }
    }

    #endregion

    #endregion
  }
}
