/*
 * Handles the data browser's grid selection, its message-bar notice about copied versions, the
 * final steps of renames and clipboard pastes, reloads of the parent item, checks for methods that
 * injections still use, visible-column settings, and the convert-to-native command. Selections are
 * kept as item URIs in m_SelectedDataItems between SaveSelections or a paste and
 * RestoreSelections, so they survive the grid's records being rebuilt. A record is found by
 * position: entry i of DataObjects is taken to be UnsortedRecords[i] of the grid table. Each
 * SuspendDataChangeTracking call is paired with ResumeDataChangeTracking in a finally block so
 * that saves and reloads do not set off the browser's own change handlers.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;
using Syncfusion.Collections;
using Brimerel.Chromeleon.Sdk.Addins;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
  public partial class DataBrowser : UserControl, IControlCmSerializable, IHostableControl, ICmSerializable, ICmExtensibleDataObject, ICommandContext
  {
    #region Methods

    /// <summary>
    /// Shows a medium-importance notice, keeping at most one copy of it, and stores its id in
    /// m_LatestVersionCopiedMessageId so that it can be replaced or cleared later.
    /// </summary>
    private void NotifyLatestVersionCopied()
    {
      if (this.IsDisposed || ParentItem == null)
        return;

      // oldMessage is null when the stored id no longer names a message in the bar.
      NotificationItem oldMessage = MessageBarController.ContainsMessage(m_LatestVersionCopiedMessageId) ? MessageBarController.GetMessage(m_LatestVersionCopiedMessageId) : null;
      // The same text is already shown, so a repeated copy does not add a second notice.
      if (oldMessage != null && String.Equals(oldMessage.Message, Resources.LatestVersionCopiedText))
        return;

      if (oldMessage != null)
        MessageBarController.ClearMessage(oldMessage.MessageId);

      // A message under the old id with different text is removed first and replaced by this one
      // under a new id.
      m_LatestVersionCopiedMessageId = MessageBarController.AddMessage(Resources.LatestVersionCopiedText, MessageImportance.Medium);
    }

    private void ClearLatestVersionCopiedMessage()
    {
      if (MessageBarController.ContainsMessage(m_LatestVersionCopiedMessageId))
        MessageBarController.ClearMessage(m_LatestVersionCopiedMessageId);

      // Resetting the id makes the next NotifyLatestVersionCopied call start fresh and not look up
      // a removed message.
      m_LatestVersionCopiedMessageId = Guid.Empty;
    }

    /// <summary>
    /// Needs m_OldObjectName to hold the name from before the rename. If the user agrees to update
    /// injection references, the rename flag is set and the save-all step is skipped, so the
    /// changes stay pending in the transaction context. Otherwise everything is saved. In both
    /// cases the old name is cleared and the grid refreshed.
    /// </summary>
    private void CompleteRename(IContainedObject renamedObject)
    {
      // Injections refer to sequences and injections by name, so only these two types can leave
      // stale references after a rename.
      if (renamedObject.Type.TypeId == ItemTypeId.Sequence || renamedObject.Type.TypeId == ItemTypeId.Injection)
      {
        // update sequence references
        ISequence parentSequence = ParentItem as ISequence;
        if (parentSequence != null && IsNameInUseBySequence(m_OldObjectName, parentSequence))
        {
          ItemType itemType = ItemTypeCollection.KnownTypes[renamedObject.Type.TypeId];
          // Yes is the default button, so pressing Enter updates the references.
          if (MessageBox.Show(FindForm(), string.Format(CultureInfo.CurrentCulture, Resources.UpdateRenamedReferencesFormat, itemType.Name, renamedObject.Name), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
          {
            UpdateInjectionReferences(ParentItem as ISequence, m_OldObjectName, renamedObject);
            //Need to save context modified state
            m_IsRenameTransactionContextModified = true;
          }
        }
      }
      //Saving all -  context modified state will be saved as well.
      if (!m_IsRenameTransactionContextModified)
      {
        try
        {
          // Tracking is paused so that the save's PropertyChanged, Committed and ListChanged
          // events do not reach this browser's handlers, and the finally block turns it back on
          // even if the save throws.
          SuspendDataChangeTracking();
          DataTransactionContext.DoSaveAll(ParentItem, this);
          // Anything still modified after the save is rolled back, so the context is left
          // unmodified.
          if (DataTransactionContext.IsTransactionContextModified(ParentItem))
          {
            DataTransactionContext.RollbackAllItems(ParentItem);
          }
        }
        catch (Exception ex)
        {
          // The error is reported and not rethrown, so the old name is still cleared and the grid
          // refreshed.
          ChromeleonExceptionHandler.ReportError(ex);
        }
        finally
        {
          ResumeDataChangeTracking();
        }
      }
      m_OldObjectName = string.Empty;
      RefreshData();
    }

    /// <summary>
    /// Detaches the handlers on the parent item and on DataObjects. Each call must be followed by
    /// ResumeDataChangeTracking, or the browser stops seeing data changes.
    /// </summary>
    private void SuspendDataChangeTracking()
    {
      if (this.IsDisposed)
        return;

      if (DataObjects.ParentItem != null)
      {
          DataObjects.ParentItem.PropertyChanged -= new PropertyChangedEventHandler(OnParentItemPropertyChanged);
          DataObjects.ParentItem.Committed -= new EventHandler<DataItemCommittedEventArgs>(OnParentItemCommitted);
          DataObjects.ParentItem.DataDisposed -= new EventHandler<DisposeEventArgs>(OnParentItemDataDisposed);
      }
      DataObjects.ListChanged -= new ListChangedEventHandler(OnDataObjectsListChanged);
    }

    /// <summary>
    /// Each call adds the handlers again, because += does not check for an existing subscription,
    /// so it must only follow a matching suspend. Otherwise the handlers would fire twice.
    /// </summary>
    private void ResumeDataChangeTracking()
    {
      if (this.IsDisposed)
        return;

      if (DataObjects.ParentItem != null)
      {
        DataObjects.ParentItem.PropertyChanged += new PropertyChangedEventHandler(OnParentItemPropertyChanged);
        DataObjects.ParentItem.Committed += new EventHandler<DataItemCommittedEventArgs>(OnParentItemCommitted);
        DataObjects.ParentItem.DataDisposed += new EventHandler<DisposeEventArgs>(OnParentItemDataDisposed);
      }
      DataObjects.ListChanged += new ListChangedEventHandler(OnDataObjectsListChanged);
      }

    /// <summary>
    /// Progress callback for clipboard operations. When the affected item belongs to this browser's
    /// parent item, the parent is reloaded here. For any other container, the data navigator is
    /// asked to refresh that container.
    /// </summary>
    private void ReportClipboardOperationProgress(ProgressCallbackType type, Uri affectedUri)
    {
      if (IsDisposed || affectedUri == null)
        return;

      Uri parentUri = affectedUri.ParentUri();
      if (parentUri != null)
      {
        if (ParentItem != null && UriHelper.IsUriMatch(ParentItem.Url, parentUri))
        {
          // After a failed or cancelled paste, the selection is moved off the affected item before
          // the reload, since that item's record may not return.
          if (type == ProgressCallbackType.PasteFailure || type == ProgressCallbackType.PasteCancel)
          {
            if (IsDataItemUriSelected(affectedUri))
              SelectAvailableDataItem();
          }
          ReloadParentItem();
        }
        else if (ConsoleEnvironment != null)
        {
          ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh, parentUri, false);
        }
      }
    }

    private void CompleteClipboardPaste(IEnumerable<IDataItem> sourceItems, ClipboardOperation operation, ClipboardOperationResult result, Uri parentUri, IEnumerable<Uri> affectedUris)
    {
      // Nothing happens after a failed paste, while the control is hidden or disposed, or when the
      // paste target is not this browser's parent item.
      if (result != ClipboardOperationResult.Success || IsDisposed || !Visible || ParentItem == null || !ClipboardManager.IsBaseUri(ParentItem.Url, parentUri))
        return;

      // Copied items and items restored from the recycle bin (MoveToFolder) are new to this parent and are tracked as creations.
      // Moved items keep their operation type.
      if (operation == ClipboardOperation.Copy || operation == ClipboardOperation.CopyInsteadOfMove || operation == ClipboardOperation.MoveToFolder)
      {
        DataOperator.UpdateOperationType(affectedUris, DataItemOperationType.Created);
      }

      // In versioned types, a source with more than one version produces a copy of only one
      // version. The notice is only flagged as pending here, not shown.
      if (ParentItem.IsTypeVersioned)
      {
        if (sourceItems.Any(item => (item.VersionInfoList != null && item.VersionInfoList.Count > 1)))
          m_NotifyLatestVersionCopyPending = true;
      }

      // With unsaved changes, the pasted items are already in DataObjects and are selected at
      // once, the first of them resetting the old selection.
      if (DataTransactionContext.IsTransactionContextModified(ParentItem))
      {
        SelectDataItemUris(affectedUris, true);
        RefreshData();
      }
      else
      {
        // Without unsaved changes the parent is reloaded and the records are rebuilt, so the
        // pasted URIs are stored for RestoreSelections to select once the records exist.
        ClearSelections();
        ReloadParentItem();

        m_SelectedDataItems.Clear();
        m_SelectedDataItems.AddRange(affectedUris);
      }
    }

    private void ReloadParentItem()
    {
      if (IsDisposed || ConsoleEnvironment == null || ParentItem == null)
        return;

      // The reload is skipped while the transaction context holds unsaved changes, so those
      // changes are kept. The grid is refreshed either way.
      if (!DataTransactionContext.IsTransactionContextModified(ParentItem))
      {
        try
        {
          // Tracking is paused so that the reload's change events do not run the browser's
          // handlers.
          SuspendDataChangeTracking();
          ParentItem.Reload();
        }
        finally
        {
          ResumeDataChangeTracking();
        }
      }

      RefreshData();
    }

    /// <summary>
    /// Stores the URIs of the selected items and then clears the grid selection. When nothing is
    /// selected, m_SelectedDataItems keeps its earlier contents.
    /// </summary>
    private void SaveSelections()
    {
      if (ParentItem != null && m_GridDataObjects.Table.SelectedRecords.Count > 0)
      {
        m_SelectedDataItems.Clear();
        foreach (SelectedRecord sr in m_GridDataObjects.Table.SelectedRecords)
        {
          if (sr.Record != null)
          {
            IContainedObject containedObject = sr.Record.GetData() as IContainedObject;
            if (containedObject.DataItem != null)
              m_SelectedDataItems.Add(containedObject.DataItem.Url);
          }
        }
      }
      ClearSelections();
    }

    /// <summary>
    /// Selects the stored URIs and removes each one once it is matched, so the loop stops when all
    /// are found. Example: stored {A, C} with DataObjects [A, B, C] selects records 0 and 2 and
    /// stops at index 2. If nothing ends up selected, the first filtered record is selected.
    /// </summary>
    private void RestoreSelections()
    {
      if (ParentItem != null)
      {
        if (m_SelectedDataItems.Count > 0)
        {
          for (int i = 0; i < DataObjects.Count; i++)
          {
            if (DataObjects[i].DataItem != null && m_SelectedDataItems.Contains(DataObjects[i].DataItem.Url))
            {
              // reset is false so that earlier matches stay selected.
              SelectRecord(m_GridDataObjects.Table.UnsortedRecords[i], false);
              m_SelectedDataItems.Remove(DataObjects[i].DataItem.Url);
              if (m_SelectedDataItems.Count == 0)
                break;
            }
          }
        }

        if (m_GridDataObjects.Table.SelectedRecords.Count == 0)
          SelectTopDataItem();
      }
    }

    private void ClearSelections()
    {
      m_GridDataObjects.Table.SelectedRecords.Clear();
      m_GridDataObjects.Table.ResetCurrentRecord();
    }

    /// <summary>
    /// Selects the first record that passes the filter, but only when no record is selected and at
    /// least one record is shown.
    /// </summary>
    private void SelectTopDataItem()
    {
      if (m_GridDataObjects.Table.SelectedRecords.Count == 0 && m_GridDataObjects.Table.FilteredRecords.Count > 0)
        SelectRecord(m_GridDataObjects.Table.FilteredRecords[0], true);
    }

    private void SelectAvailableDataItem()
    {
      // look for closest, next or above, unselected data item to last selected data item
      Record availableRecord = FindNextUnselectedRecord() ?? FindPreviousUnselectedRecord();
      // If neither search finds a record, SelectTopDataItem acts only when nothing is selected any
      // more.
      if (availableRecord != null)
        SelectRecord(availableRecord, true);
      else
        SelectTopDataItem();
    }

    private void SelectDataItem(IDataItem dataItem, bool reset)
    {
      SelectRecord(FindRecord(dataItem), reset);
    }

    /// <summary>
    /// A null record with reset set to true just clears the selection.
    /// </summary>
    private void SelectRecord(Record record, bool reset)
    {
      if (reset)
        ClearSelections();

      if (record != null)
      {
        record.SetSelected(true);
        record.SetCurrent();
      }
    }

    /// <summary>
    /// Matches by reference, then uses the object's position in DataObjects as the index into
    /// UnsortedRecords, so both lists must have the same order and count.
    /// </summary>
    private Record FindRecord(IDataItem dataItem)
    {
      IContainedObject containedObject = DataObjects.FirstOrDefault(item => item.DataItem == dataItem);
      if (containedObject == null)
        return null;

      return m_GridDataObjects.Table.UnsortedRecords[DataObjects.IndexOf(containedObject)];
    }

    private Record FindRecord(Uri uri)
    {
      // Like the item lookup, but matched with UriHelper.IsUriMatch.
      IContainedObject containedObject = DataObjects.FirstOrDefault(item => UriHelper.IsUriMatch(item.Url, uri));
      if (containedObject == null)
        return null;

      return m_GridDataObjects.Table.UnsortedRecords[DataObjects.IndexOf(containedObject)];
    }

    /// <summary>
    /// Example: reset true with URIs [X, Y] where X has no record: the first pass clears the
    /// selection and selects nothing, and Y is then added to the empty selection.
    /// </summary>
    private void SelectDataItemUris(IEnumerable<Uri> dataItemUris, bool reset)
    {
      foreach (Uri uri in dataItemUris)
      {
        Record record = FindRecord(uri);
        SelectRecord(record, reset);
        reset = false;  // reset selection only for first item
      }
    }

    private bool IsDataItemUriSelected(Uri uri)
    {
      Record record = FindRecord(uri);
      return record != null && record.IsSelected();
    }

    /// <summary>
    /// Runs lazily when the result is enumerated. URIs that are not found in ItemCache are skipped
    /// without error.
    /// </summary>
    private static IEnumerable<IDataItem> GetDataItems(IEnumerable<Uri> dataItemUris)
    {
      foreach (Uri childUri in dataItemUris)
      {
        IDataItem dataItem;
        if (ItemCache.TryGetItem(childUri, out dataItem))
          yield return dataItem;
      }
      yield break;
    }

    /// <summary>
    /// Stores the requested state even when FindForm returns null. Removing the handler before
    /// adding it keeps the subscription to one.
    /// </summary>
    private void MonitorFormActivated(bool value)
    {
      if (value == m_MonitoringFormActivated)
        return;

      m_MonitoringFormActivated = value;
      Form form = FindForm();
      if (form != null)
      {
        if (m_MonitoringFormActivated)
        {
          form.Activated -= new EventHandler(OnParentFormActivated);
          form.Activated += new EventHandler(OnParentFormActivated);
        }
        else
        {
          form.Activated -= new EventHandler(OnParentFormActivated);
        }
      }
    }

    /// <summary>
    /// The same toggle pattern for Application.Idle. Application.Idle is a static event, so turning
    /// this off is what lets the application stop calling OnApplicationIdle.
    /// </summary>
    private void MonitorApplicationIdle(bool value)
    {
      if (value == m_MonitoringApplicationIdle)
        return;

      m_MonitoringApplicationIdle = value;
      if (m_MonitoringApplicationIdle)
      {
        Application.Idle -= new EventHandler(OnApplicationIdle);
        Application.Idle += new EventHandler(OnApplicationIdle);
      }
      else
      {
        Application.Idle -= new EventHandler(OnApplicationIdle);
      }
    }

    private void SelectAllItems()
    {
      // The selection is left alone while a cell is being edited.
      if (m_GridDataObjects.TableControl.CurrentCell.IsEditing)
        return;

      // Only records that pass the current filter are selected, and they are added to any existing
      // selection.
      foreach (Record record in m_GridDataObjects.Table.FilteredRecords)
      {
        if (!record.IsSelected())
          record.SetSelected(true);
      }
    }

    private void RestoreDataItemUris(IParentItem parentItem, IEnumerable<Uri> itemUris)
    {
      // move data items from recycle bin to parent
      ClipboardData data = new ClipboardData(ClipboardOperation.MoveToFolder, itemUris);
      // The pasted items are treated as new to the parent by CompleteClipboardPaste. Only after a
      // successful move is the recycle bin refreshed.
      ClipboardManager.PasteFromClipboard(parentItem, data, this.FindForm(), ReportClipboardOperationProgress, (result, parentUri, affectedUris) =>
      {
        CompleteClipboardPaste(data.RootDataItems, data.Operation, result, parentUri, affectedUris);
        // finally reload recycle bin when move was successful
        if (!IsDisposed && result == ClipboardOperationResult.Success)
        {
          DataOperator.RefreshRecycleBin(this);
        }
      });
    }

    /// <summary>
    /// Lazily yields the sequence's injections whose processing or instrument method matches one of
    /// the items by name. A null sequence yields nothing.
    /// </summary>
    private static IEnumerable<IInjection> InUseBySequence(IEnumerable<IDataItem> dataItems, ISequence sequence)
    {
      if (sequence == null)
        yield break;

      foreach (IDataItem injection in sequence.Children)
      {
        if (injection is IInjection && InUseBySequence(dataItems, (IInjection)injection))
          yield return (IInjection)injection;
      }
      yield break;
    }

    /// <summary>
    /// Whether the injection's processing or instrument method is one of the items: injections bind
    /// their methods by name (ignoring case, as IsNameInUseBySequence compares them).
    /// </summary>
    private static bool InUseBySequence(IEnumerable<IDataItem> dataItems, IInjection injection)
    {
      return dataItems.Any(item =>
        (item is IProcessingMethod && injection.ProcessingMethodName != null &&
         string.Equals(injection.ProcessingMethodName.BindingValue, item.Name, StringComparison.CurrentCultureIgnoreCase)) ||
        (item is IInstrumentMethod && injection.InstrumentMethodName != null &&
         string.Equals(injection.InstrumentMethodName.BindingValue, item.Name, StringComparison.CurrentCultureIgnoreCase)));
    }

    /// <summary>
    /// Clears method references that point to one of the items, as found by Contains. Injections
    /// that are locked or preparing or running are skipped. An exception on one injection is
    /// swallowed, so the remaining injections are still processed.
    /// </summary>
    private static void RemoveMethodReferences(IEnumerable<IDataItem> dataItems, IEnumerable<IInjection> injections)
    {
      foreach (IInjection injection in injections)
      {
        if (IsReadOnlyInjection(injection))
          continue;
        
        try
        {
          if (dataItems.Contains(injection.ProcessingMethod))
          {
            injection.ProcessingMethod = null;
          }
          if (dataItems.Contains(injection.InstrumentMethod))
          {
            injection.InstrumentMethod = null;
          }
        }
        catch
        { 
          // ignore error when locked method references are removed
        }
      }
    }

    private static bool IsReadOnlyInjection(IInjection injection)
    {
      // An injection counts as read-only when it is single-locked or when InjectionStatusHelper
      // reports it as preparing or running.
      return injection.SingleInjectionLocked || InjectionStatusHelper.IsPreparingOrRunning(injection);
    }

    /// <summary>
    /// Electronic reports are never allowed. Report definitions are always allowed. Processing and
    /// instrument methods are allowed only when no injection of the parent sequence uses them, and
    /// always when the parent is not a sequence, since then the search yields nothing. Any other
    /// type is refused.
    /// </summary>
    private bool CanRenameDeleteImport(IContainedObject item)
    {
      if (item.DataItem is IElectronicReport)
        return false;

      if (item.DataItem is IProcessingMethod || item.DataItem is IInstrumentMethod)
        return !InUseBySequence(new IDataItem[] { item.DataItem }, ParentItem as ISequence).Any<IInjection>();
      
      if (item.DataItem is IReportDefinition)
        return true;

      return false;
    }
    #endregion

    #region IControlCmSerializable 

    //---------------------------------------------------------------------------
    string IControlCmSerializable.SerializationId
    {
      get
      {
        // The fixed id under which this control's state is serialized.
        return "ObjectBrowserControl";
      }
    }
    //---------------------------------------------------------------------------

    #endregion

    #region IHostableControl

    //---------------------------------------------------------------------------
    IDesignerHost IHostableControl.DesignerHost
    {
      get { return m_DesignerHost.Host; }
      // The host is passed on to each serializable child control, each of which is cast to
      // IHostableControl and so must implement it.
      set 
      { 
        m_DesignerHost.Host = value;
       
        foreach (IControlCmSerializable serializationControl in SerializableControls)
        { 
          (serializationControl as IHostableControl).DesignerHost = value;
        }
      }
    }
    //---------------------------------------------------------------------------

    #endregion

    #region ICmSerializable

    //---------------------------------------------------------------------------
    protected virtual void ReadFrom(ICmSerializationSource source)
    {
      // Only the standard control properties are read. Derived classes can override this to read
      // more.
      ControlSerializationHelper.ReadStandardControlProperties(this, source);
    }
    //---------------------------------------------------------------------------
    void ICmSerializable.ReadFrom(ICmSerializationSource source)
    {
      ReadFrom(source);
  }
    //---------------------------------------------------------------------------
    protected virtual void WriteTo(ICmSerializationTarget target)
    {
      // Writes the same standard properties that ReadFrom reads.
      ControlSerializationHelper.WriteStandardControlProperties(this, target);
    }
    //---------------------------------------------------------------------------
    void ICmSerializable.WriteTo(ICmSerializationTarget target)
    {
      WriteTo(target);
    }
    //---------------------------------------------------------------------------

    #endregion

    #region ICmExtensibleDataObject members

    //------------------------------------------------------------------------
    CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
    {
      get;
      set;
    }
    //------------------------------------------------------------------------

    #endregion

    //---------------------------------------------------------------------------
    #region ICommandContext members

    void ICommandContext.Refresh()
    {
      // A command-context refresh only reloads the grid's data from DataObjects.
      RefreshData();
    }

    #endregion

    /// <summary>
    /// Reads the visible-column names for recycle-bin or normal mode and falls back to the defaults
    /// when none are stored or the list is empty. During the rebuild, the last-column autosizer and
    /// the visible-columns change handler are detached, and they are attached again in the finally
    /// block. Afterwards the width of every column is recorded in m_SavedColumnWidths.
    /// </summary>
    private void ApplyDataBrowserSettings()
    {
      string key = IsRecycleBin ? s_RecycleVisibleColumnsSetting : s_VisibleColumnsSetting;

      DataBrowserSetting dataBrowserSetting;
      List<string> columnNames = CmConfiguration.TryReadUserSetting(s_DataBrowserSection, key, out dataBrowserSetting)
        ? dataBrowserSetting.VisibleColumnCollection : null;
      if (columnNames == null || !columnNames.Any())
      {
        columnNames = IsRecycleBin ? s_RecycleColumnNames : s_DefaultColumnNames;
      }

      // check whether DataBrowserSetting columns are already in effect
      if (columnNames.SequenceEqual(m_GridDataObjects.TableDescriptor.VisibleColumns
        .OfType<GridVisibleColumnDescriptor>()
        .Select<GridVisibleColumnDescriptor, string>(item => item.Name)))
        return;

      try
      {
        if (m_LastColumnAutosizer != null)
          m_LastColumnAutosizer.Attached = false;
        m_GridDataObjects.TableDescriptor.VisibleColumns.Changed -= new ListPropertyChangedEventHandler(OnGridVisibleColumnsChanged);

        m_GridDataObjects.BeginUpdate();

        // ensure that last visible column has at least the same width as when it was hidden
        string lastColumnName = m_GridDataObjects.TableDescriptor.VisibleColumns.OfType<GridVisibleColumnDescriptor>().Last().Name;
        // The width comes from the record taken at the end of the previous apply.
        if (m_SavedColumnWidths.ContainsKey(lastColumnName))
          m_GridDataObjects.TableDescriptor.Columns[lastColumnName].Width = m_SavedColumnWidths[lastColumnName];

        m_GridDataObjects.TableDescriptor.VisibleColumns.Clear();

        // Note: column design order is important since last visible column auto-sizes to cover free area
        // 1. add mandtory Name column
        m_GridDataObjects.TableDescriptor.VisibleColumns.Add("Name");

        // 2. add other user desired visible columns
        foreach (string columnName in columnNames)
        {
          // Skips duplicates, so a stored "Name" is not added twice.
          if (!m_GridDataObjects.TableDescriptor.VisibleColumns.Contains(columnName))
            m_GridDataObjects.TableDescriptor.VisibleColumns.Add(columnName);
        }
      }
      finally
      {
        m_GridDataObjects.EndUpdate(false);

        // The record is taken after the rebuild, so the next apply restores the widths as they
        // were after this one.
        m_SavedColumnWidths.Clear();
        foreach (GridColumnDescriptor col in m_GridDataObjects.TableDescriptor.Columns)
        {
          m_SavedColumnWidths.Add(col.Name, col.Width);
        }

        if (m_LastColumnAutosizer != null)
          m_LastColumnAutosizer.Attached = true;
        m_GridDataObjects.TableDescriptor.VisibleColumns.Changed += new ListPropertyChangedEventHandler(OnGridVisibleColumnsChanged);
      }
    }

    /// <summary>
    /// Writes the visible column names in display order, Name included, under the key for the
    /// current mode. It returns whether the write succeeded.
    /// </summary>
    private bool SaveDataBrowserSettings()
    {
      List<String> visibleColumns = new List<String>();
      foreach (GridVisibleColumnDescriptor column in m_GridDataObjects.TableDescriptor.VisibleColumns)
      {
        visibleColumns.Add(column.Name);
      }

      DataBrowserSetting dataBrowserSetting = new DataBrowserSetting() { VisibleColumnCollection = visibleColumns };
      string key = IsRecycleBin ? s_RecycleVisibleColumnsSetting : s_VisibleColumnsSetting;
      if (CmConfiguration.TryWriteUserSetting(s_DataBrowserSection, key, dataBrowserSetting))
        return true;
      else
        return false;
    }

    /// <summary>
    /// Converts each selected import in turn. Authorization is asked for once, with the first
    /// item's privilege ids, and its comment is used for every item. The data navigator is
    /// refreshed even after a refused authorization or an early stop.
    /// </summary>
    private void OnMenuItemConvertToNativeProcessing(object sender, EventArgs e)
    {
      if (m_GridDataObjects.TableControl.CurrentCell.IsEditing)
        return;

      List<IDataItem> markedImports = GetSelectedDataItems();
      bool actionPerformed = true;
      bool isFirstMethod = true;
      PrivilegedActionResult authorizationResult = null;
      // TakeWhile reads actionPerformed before each item. Example: with [A, B, C], if B returns
      // false then C is never processed.
      foreach (IDataItem dataItem in markedImports.TakeWhile<IDataItem>((IDataItem dataItem) => actionPerformed))
      {
        if (authorizationResult == null)
        {
          // request settings privilege
          IList<String> privilegeIds = dataItem.GetPrivilegeIds();
          authorizationResult = ContainedObjectsHelper.AuthorizeAndComment(dataItem, privilegeIds, this);
          // authorize once
          if (!authorizationResult.IsAuthorized)
            break;
        }
        // isFirstMethod is true only for the first item converted.
        actionPerformed = DataOperator.MarkImportAsNative(dataItem, ParentForm, isFirstMethod, authorizationResult.Comment);
        isFirstMethod = false;
      }

      IConsoleEnvironment environment = ConsoleHelper.GetConsoleEnvironment(this);
      if (environment != null)
      {
        ConsoleHelper.InvokeObjectFeature(environment, ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh);
      }
    }
  }
}
