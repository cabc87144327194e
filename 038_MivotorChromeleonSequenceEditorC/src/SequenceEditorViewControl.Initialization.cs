namespace Mivotor.Chromeleon.SequenceEditorControl
{
  using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
  using Mivotor.Chromeleon.UserInterface.InstrumentControls;
  #region Using
  using Mivotor.Chromeleon.Common.DataTypes;
  using Mivotor.Chromeleon.ConsoleFramework;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Instruments.Client;
  using Mivotor.Chromeleon.SequenceEditorControl.RackView;
  using Mivotor.Chromeleon.UserInterface.CommonControls;
  using Mivotor.Chromeleon.UserInterface.InstrumentControls;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
  using Mivotor.Common.Controls;
  using Mivotor.Common.Forms;
  using Mivotor.Common.Serialization;
  using Mivotor.Common.Utilities;
  using Syncfusion.Drawing;
  using Syncfusion.Grouping;
  using Syncfusion.Windows.Forms.Grid.Grouping;
  using Syncfusion.Windows.Forms.Grid;
  using Syncfusion.Windows.Forms;
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
  using Brimerel.Chromeleon.Sdk.Addins;
  #endregion

  /// <summary>
  /// The sequence editor.
  /// </summary>
  public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, IHostableControl, ICommandContext,
    Mivotor.Chromeleon.Instruments.Client.ISymbolValueWatcher, IDataContext
  {

    void Initialize()
    {
      SequenceViewHost = SequenceEditorHelper.FindSequenceViewHost(this);

      // Without a console view the rack panel is collapsed, fixed and disabled so the grid takes
      // the whole control.
      if (!ConsoleView)
      {
        m_SplitContainerConsole.Panel2Collapsed = true;
        m_SplitContainerConsole.IsSplitterFixed = true;
        m_SplitContainerConsole.Panel2.Hide();
        m_SplitContainerConsole.Panel2.Enabled = false;
        m_SplitContainerConsole.SplitterWidth = 1;
        m_SplitContainerConsole.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Default;
      }
      else
      {
        // The rack panel cannot be narrowed below its tool strip, keeping the expand/collapse
        // button reachable.
        m_SplitContainerConsole.Panel2MinSize = m_RackViewToolStrip.Width;
        m_InjectionRackView.Initialize(
          this,
          new ExpandCollapseInteractions(
            m_SplitContainerConsole,
            m_RackViewToolStrip,
            m_ExpandCollapseButton));
        m_SplitContainerConsole.SplitterMoved += OnRackViewSplitterMoved;
      }

      // Record values are not cached, so the grid always reads current injection values after the
      // underlying data changes.
      GroupingGrid.CacheRecordValues = false;

      GroupingGrid.Engine.PropertyChanged += OnPropertyChanged;
      GroupingGrid.TableDescriptor.GroupedColumns.Changed += OnGroupedColumnsChanged;

      GroupingGrid.TableControl.PrepareViewStyleInfo += OnPrepareViewStyleInfo;

      // Cells are not activated by a click alone, so edit mode is not entered by mistake.
      GroupingGrid.TableControl.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.None;
      GroupingGrid.TableControlDrawCellDisplayText += OnTableControlDrawCellDisplayText;

      GroupingGrid.TableModel.SelectionChanging += OnSelectionChanging;
      GroupingGrid.TableModel.SelectionChanged += OnSelectionChanged;

      GroupingGrid.TableControl.ResizingColumns += OnTableControlResizingColumns;

      // Must after other code because its external states changes may cause the problem
      // such as the column header displays wrongly.
      GroupingGrid.GridGroupDropArea.DragColumnHeaderText = Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.DragColumnHeaderText;
      m_ShowGroupAreaToolStripMenuItem.Checked = GroupingGrid.ShowGroupDropArea;

      GroupingGrid.TableModel.ClipboardCopy += OnClipboardCopy;
      GroupingGrid.TableModel.ClipboardPaste += OnClipboardPaste;
      GroupingGrid.TableModel.ClipboardCanCut += OnClipboardCanCut;

      GroupingGrid.TableModel.RowHeightsChanging += OnRowHeightsChanging;

      GroupingGrid.TableControl.CellToolTip.AutomaticDelay = 500;
      GroupingGrid.TableControl.CellToolTip.AutoPopDelay = 10000;
      GroupingGrid.Appearance.RowHeaderCell.CellTipText = Mivotor.Chromeleon.SequenceEditorControl.Properties.ColumnTipText.MiniPlot;

      GroupingGrid.TableControl.HorizontalScroll += OnTableControlHorizontalScroll;

      GroupingGrid.TableControl.ActivateToolTip += OnTableControlActivateToolTip;
      GroupingGrid.TableControl.MouseLeave += OnTableControlMouseLeave;
      GroupingGrid.TableControl.Leave += OnTableControlLeave;

      GroupingGrid.TableControlCurrentCellControlGotFocus += OnTableControlCurrentCellControlGotFocus;
      GroupingGrid.TableControlCurrentCellControlLostFocus += OnTableControlCurrentCellControlLostFocus;

      GroupingGrid.TableModel.ColsHiding += OnColsHiding;

      GroupingGrid.TableModel.QueryRowHeight += OnQueryRowHeight;

      GroupingGrid.QueryFilterBarChoices += OnGridQueryFilterBarChoices;

      GroupingGrid.TableControlCheckBoxClick += OnTableControlCheckBoxClick;
      GroupingGrid.TableControlCurrentCellCloseDropDown += OnTableControlCurrentCellCloseDropDown;

      // The placeholders in braces are filled in by the grid for each group caption, for example
      // "Type: Sample - 12" followed by the items text.
      GroupingGrid.ChildGroupOptions.CaptionText = "{CategoryCaption}: {Category} - {RecordCount} " + Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.GroupItemsText;
      InjectionTaskMaster.Instance.PrimaryTasksCompleted += OnInjectionTasksCompleted;

      OnlineInjectionListStatusCache.Instance.InjectionListStatusUpdated += OnOnlineInjectionListStatusUpdated;

      LoadPlugins();
    }

    void SetUpColumns()
    {
      // Every descriptor collection is cleared before columns are assigned, so calling this again
      // does not leave stale or duplicate columns.
      GroupingGrid.TableDescriptor.Reset();
      GroupingGrid.TableDescriptor.Fields.Reset();
      GroupingGrid.TableDescriptor.Columns.Clear();
      GroupingGrid.TableDescriptor.VisibleColumns.Clear();
      GroupingGrid.TableDescriptor.SortedColumns.Clear();

      GroupingGrid.TableDescriptor.Appearance.RowHeaderCell.CellType = ColumnsSetupMixin.RowHeaderCellType;

      // This fixes a bug where an outlook theme would cause the filter cell size to be too tall
      //
      GroupingGrid.TableDescriptor.Appearance.FilterBarCell.CellType = ColumnsSetupMixin.FilterCellType;

      ColumnsSetupMixin.AssignBoundColumns(this, InjectionList);
      ColumnsSetupMixin.AssignUnboundColumns(this);

      ColumnsSetupMixin.InitVialIconPerInjectionType(this);
      ColumnsSetupMixin.SetUpChromatogramColumn(this);

      // The method dictionary is cleared first because Add throws on a duplicate key when columns
      // are set up a second time.
      m_MethodsAvailable.Clear();
      m_MethodsAvailable.Add(ColumnsSetupMixin.ColumnNameInstrumentMethod, m_Sequence.InstrumentMethods);
      m_MethodsAvailable.Add(ColumnsSetupMixin.ColumnNameProcessingMethod, m_Sequence.ProcessingMethods);

      // Don't allow someone to change the column order if they don't have privilege to manage the columns
      // for any non-administrative user even if they are owner.
      //
      GroupingGrid.TableOptions.AllowDragColumns = SequenceHasPrivilege("ManageSequenceVariables");
    }

    void ConnectInstrument(ISequence sequence)
    {
      // A null sequence raises no data-context event at all; a sequence with no instrument reports
      // completion at once so listeners are not left waiting.
      if (sequence != null)
      {
        if (sequence.InstrumentUri != null)
        {
          m_InstrumentConnectionManager.Uri = sequence.InstrumentUri;

          // Started is raised before ConnectAsync so listeners see it before any completion
          // reported by the connection.
          RaiseDataContextChanged(DataContextChangeEventType.InstrumentConnectionStarted);

          m_InstrumentConnectionManager.ConnectAsync(ConnectionRequirements.Full);
        }
        else
        {
          RaiseDataContextChanged(DataContextChangeEventType.InstrumentConnectionCompleted);
        }
      }
    }

    void InitializeLayout(ISequence sequence)
    {
      ViewLayout = SequenceEditorViewLayout.LoadLayout(sequence);

      // Check if this sequence is newly created and if the desired columns are default columns, assign new column layout.
      if ((ViewLayout.ViewType == SequenceEditorViewType.Normal && 0 == ViewLayout.ColumnVisibilityManagement.Count) ||
          sequence.TableLayoutIsDefault)
      {
        SequenceEditorHelper.OptimizeDefaultRowHeight(sequence, GroupingGrid);

        GroupingGrid.TableDescriptor.FrozenColumn = ColumnsSetupMixin.ColumnNameInjectionName;

        ViewLayout.UpdateLayout(GroupingGrid, sequence);
      }

      // SelectedChannel is copied into the layout before UpdateGrid so the grid is built for the
      // channel currently shown.
      ViewLayout.SelectedChannel = this.SelectedChannel;
      ViewLayout.UpdateGrid(GroupingGrid, sequence);

      // Layout events are subscribed only after the grid is updated, so building the layout does
      // not trigger SaveViewLayout through the width and visibility handlers.
      SubscribeLayoutEvents();

      AddInjectionTasks();
    }

    void SubscribeLayoutEvents()
    {
      GroupingGrid.TableDescriptor.VisibleColumns.Changed += OnVisibleColumnsChanged;
      GroupingGrid.TableModel.RowHeightsChanged += OnRowHeightsChanged;
      GroupingGrid.TableModel.ColWidthsChanged += OnColWidthsChanged;

      if (ViewLayout != null)
      {
        foreach (ReportColumn column in ViewLayout.ReportColumns)
        {
          column.ReportColumnPropertyChanged += OnReportColumnPropertyChanged;
        }
      }
    }

    void UnsubscribeLayoutEvents()
    {
      GroupingGrid.TableDescriptor.VisibleColumns.Changed -= OnVisibleColumnsChanged;
      GroupingGrid.TableModel.RowHeightsChanged -= OnRowHeightsChanged;
      GroupingGrid.TableModel.ColWidthsChanged -= OnColWidthsChanged;

      if (ViewLayout != null)
      {
        foreach (ReportColumn column in ViewLayout.ReportColumns)
        {
          column.ReportColumnPropertyChanged -= OnReportColumnPropertyChanged;
        }
      }
    }

    void OnCustomFieldRemoved(object sender, EventArgs e)
    {
      if (!IsDisposed)
      {
        if (InjectionList != null)
        {
          GroupingGrid.TableDescriptor.SetItemProperties(InjectionList);
          GroupingGrid.Table.TableDirty = true;
        }

        m_SequencePropertyChanged.RaiseEvent(this);
      }
    }

    void OnCustomFieldAdded(object sender, EventArgs e)
    {
      if (!IsDisposed)
      {
        if (InjectionList != null)
        {
          GroupingGrid.TableDescriptor.SetItemProperties(InjectionList);
          GroupingGrid.Table.TableDirty = true;
        }

        m_SequencePropertyChanged.RaiseEvent(this);
      }
    }

    void OnModifiedDataItemListChanged(object sender, DataItemListEventArgs e)
    {
      // FB#46500 If this view is destroyed during/between transactions, TransactionContext is set to null
      // and we catch the NullReferenceException here. Also, if the view host is currently in the process of
      // closing the view we take the path of not changing the UI.
      //
      if (IsDisposed || this.TransactionContext == null || (SequenceViewHost != null && SequenceViewHost.IsClosing))
      {
        return;
      }

      // Layout changes are only handled while the transaction context reports unsaved
      // modifications; the loop stops at the first layout that HandleDataPresentationLayoutChanged
      // reports as handled.
      if (TransactionContext.SaveableState.State.IsModified())
      {
        foreach (IDataItem dataItem in e.DataItems)
        {
          // When someone adds a field with the Field Editor, the DataPresentationLayout changes.
          // We need to respond to this to add the values to the injection list.
          //
          DataPresentationLayout dataPresentationLayout = dataItem as DataPresentationLayout;
          if ((dataPresentationLayout != null) && HandleDataPresentationLayoutChanged(dataPresentationLayout))
          {
            break;
          }
        }
      }

      // An empty modification set means every change since the last save has been undone, so the
      // instrument status and the cached message state are rebuilt from scratch.
      if (!TransactionContext.AllModifiedDataItems.Any())
      {
        // When the undo/redo operation is beyond the injection history list,
        // the data of injection history list hasLost and we can not get its
        // original column value. So we need to refresh online injection status
        // list from the instrument.
        //
        ResetOnlineInjectionListStatusCache();
        UpdateForInstrument();

        // #44442 When the modification set is empty (no more changes) we need to
        // reflect the result of all the modifications since the last save for the
        // reported errors and idle injections notification.

        if (m_InconsistentReportValuesMessageId != Guid.Empty)
        {
          // ClearMessage returns the id to keep, so assigning its result resets the stored id once
          // the message is gone.
          m_InconsistentReportValuesMessageId =
            ClearMessage(m_InconsistentReportValuesMessageId);

          // The report values are stored in injection data, we need to refresh
          // the change for reported values.
          //
          ResetReportColumnValues();
        }

        if (m_InconsistentIdleInjectionsMessageId != Guid.Empty)
        {
          m_InconsistentIdleInjectionsMessageId =
            ClearMessage(m_InconsistentIdleInjectionsMessageId);
        }

        // #47043 Add the async call to prevent the "invalid cast exception" from
        // occurring when modifying the columns driven by dropdown list.
        RefreshGridAsync();
      }
      else
      {
        if (e.ModificationType == DataItemListModificationType.Removed)
        {
          // If the pollng task was running and the underlying changes are
          // not executed by the polling task, enable it.
          // This solves FB#45002, if the item is not deleted by the polling task,
          // the changes will be allowed until the polling task update the injection
          // list successfully.
          //
          if (RunningInjection != null)
          {
            // Only a single-item deletion is mapped back to a record index; a bulk deletion yields
            // -1 and skips the idle-injection check.
            int recordIndex = (e.DataItems.Count() == 1) ?
              InjectionList.IndexOf(e.DataItems.Single()) : -1;

            // Although the underlying item is idle, the local data has not learned about it.
            if (recordIndex >= 0 && recordIndex < InjectionList.Count &&
              InjectionStatusHelper.IsIdle(InjectionList[recordIndex]))
            {
              CheckInconsistentIdleInjections(recordIndex);
            }
          }

          NotifyInconsistentReportValues(true, e.DataItems);
        }
      }
    }

    void OnTransactionContextSaveableStateUpdated(object sender, SaveableStateUpdatedEventArgs e)
    {
      UpdateLockStatus();
    }

    void OnInjectionListChanged(object sender, ListChangedEventArgs target)
    {
      if (!IsDisposed)
      {
        switch (target.ListChangedType)
        {
          case ListChangedType.ItemAdded:
          case ListChangedType.ItemDeleted:
            CheckInconsistentIdleInjections(target.NewIndex);
            break;
        }

        m_SequencePropertyChanged.RaiseEvent(this);
        RaiseInjectionListChangedChanged(target);
      }
    }

    void OnSequencePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (IsDisposed || Sequence == null || Sequence.Deleted)
      {
        return;
      }

      // If the view host is currently in the process of closing the view we take the path of not changing the UI.
      if (SequenceViewHost != null && SequenceViewHost.IsClosing)
      {
        return;
      }

      switch (e.PropertyName)
      {
        case "Locked":
          ReadOnly = IsReadOnly(Sequence);
          break;
        case "TableLayout":
          // Layout events are unsubscribed before InitializeLayout subscribes them again; without
          // this each TableLayout change would add another set of handlers.
          UnsubscribeLayoutEvents();
          InitializeLayout(Sequence);
          break;
        case "ElectronicSignature":
          ReadOnly = IsReadOnly(Sequence);
          break;
        case "InstrumentUri":
          ConnectInstrument(Sequence);
          break;
        case "PreferredChannel":
          UpdateChannelColumn(Sequence.PreferredChannel);
          break;
        case "DisplayingImportedResults":
          ReadOnly = IsReadOnly(Sequence);
          break;
      }

      m_SequencePropertyChanged.RaiseEvent(this);
    }

    void OnSequenceDataDisposing(object sender, DisposeEventArgs e)
    {
      if (!IsDisposed)
      {
        if (Sequence == null)
        {
          ISequence deletingSequence = sender as ISequence;
          RemoveSequenceEventHandlers(deletingSequence);
          // When the view no longer holds a sequence, the sender is the only way to reach the
          // disposing item; the cast assumes every DataDisposing sender is an ISequence.
          UndoRedoHelper.ClearUndoRedo(deletingSequence.Id);
        }
        else
        {
          UndoRedoHelper.ClearUndoRedo(Sequence.Id);

          // The reference is captured before Sequence is cleared so the DataDisposed handler can
          // still be attached to the disposing object.
          ISequence disposedSequence = Sequence;
          Sequence = null;

          // Mirror data item occasionally disposes a data item owned by another mirror data item. It's always a bug
          // when the owner is still using that data item. The following checks make such bug easier to detect:
          //  1. We must not keep a reference to a disposed data item object.
          //  2. If we ever need it again, retrieve it from the sequence's persistent URI.
          //
          //  NOTE: FileSequence holds a reference to these objects as part of the in-memory edit cache. However, it
          //        listens for DataDisposing events and flushes its cache when the event comes through.
          if (e.Reason != DisposeReason.DataOwnerDisposed)
          {
            // Don't monitor this event if in the process of closing the view
            // so we don't reassign the sequence which we know there is no
            // need to do since the view is closing.
            if (SequenceViewHost == null || !SequenceViewHost.IsClosing)
            {
              disposedSequence.DataDisposed += OnSequenceDataDisposed;
            }
          }
        }
      }
    }

    void OnSequenceDataDisposed(object sender, DisposeEventArgs e)
    {
      ISequence disposedSequence = sender as ISequence;
      // The handler detaches itself first, so it runs at most once for each disposal that attached
      // it.
      disposedSequence.DataDisposed -= OnSequenceDataDisposed;

      if (!IsDisposed && e.Reason != DisposeReason.DataOwnerDisposed)
      {
        // This case is typically hit when:
        //  1. User opens a sequence whose instrument method has been modified since the sequence was last saved.
        //  2. The instrument method is automatically checked-in by the host.
        //  3. The host automatically checks out the instrument method again and generates a DataDisposing
        //     event for the instrument method and hence for the dependent sequence.
        //  4. The host uses the dependent sequence with its original version, then receives a DataDisposed event,
        //     but fails to find a valid instrument method with that version.
        // (See FB#9017 for details)
        //
        // Another case is when a data item gets deleted and committed, e.g. through the Xml File Remover UI tool.

        if (SequenceViewHost == null || !SequenceViewHost.IsClosing)
        {
          // A deleted sequence cannot be reloaded from its Url, so the view only refreshes;
          // otherwise the sequence is fetched again through its persistent Url.
          if (disposedSequence.Deleted)
          {
            RefreshViewAsync();
          }
          else
          {
            ReassignSequenceAsync(disposedSequence.Url);
          }
        }
      }
    }

    void OnSequenceCommitted(object sender, DataItemCommittedEventArgs e)
    {
      if (IsDisposed)
      {
        return;
      }

      ISequence committedSequence = sender as ISequence;
      // Commits of any other sequence still raise m_SequencePropertyChanged below but leave
      // undo/redo and plots untouched.
      if (committedSequence != null && committedSequence == Sequence)
      {
        if (committedSequence.Deleted)
        {
          // A deleted sequence has its undo/redo history removed entirely, while a saved one only
          // has it cleared.
          UndoRedoHelper.RemoveUndoRedo(committedSequence.Id);
        }
        else
        {
          UndoRedoHelper.ClearUndoRedo(committedSequence.Id);

          // Plots are reset before the async grid refresh so the refreshed rows redraw from the
          // committed data.
          this.ChromatogramPlotCellModel.ResetChromatogramPlots(committedSequence);
          RefreshGridAsync();
        }
      }

      m_SequencePropertyChanged.RaiseEvent(this);
    }

    void OnTableControlCurrentCellControlLostFocus(object sender, GridTableControlControlEventArgs e)
    {
      e.Inner.Control.MouseUp -= OnGridGroupingControlMouseUp;
      Console.WriteLine("xHooked");
    }

    void OnGridGroupingControlMouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        GridCurrentCell currentCell = GroupingGrid.TableControl.CurrentCell;

        Point pt = this.GroupingGrid.TableControl.PointToClient(Cursor.Position);

        int row;
        int col;

        GridControlBase gridControlBase = sender as GridControlBase;

        // With no grid as sender, the row and column come from the current cell instead of the
        // cursor position.
        if (gridControlBase == null)
        {
          gridControlBase = currentCell.Renderer.Grid as GridControlBase;
          row = currentCell.RowIndex;
          col = currentCell.ColIndex;
        }
        else
        {
          gridControlBase.PointToRowCol(pt, out row, out col);
        }

        // For someone reason, the current cell can be in the editing mode. When he clicks the context menu item, this will cause
        // show some controls in the current cell because it was closed during the context menu popping session.
        // Force to close the edit control if it is in that state.
        //
        if (currentCell.IsEditing)
        {
          try
          {
            currentCell.EndEdit();
          }
          catch (Exception ex)
          {
            // *** For Win64: BugFix #299 ***
            // Just log for debugging purpose. Ignore the exception. OPP will reproduce this consistently.
            s_Logger.Error(
              "OnGridGroupingControlMouseUp",
              ex);
            currentCell.BeginEdit(true);
            return;
            // *** For Win64: BugFix #299 ***
          }
        }

        Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfo style = GroupingGrid.TableControl.GetTableViewStyleInfo(row, col);

        // The cell type stored in Tag is read when the menu opens to choose which items to show.
        m_TableContextMenuStrip.Tag = style.TableCellIdentity.TableCellType;  // used by OnTableContextMenuStripOpening to show context menu items.
        m_TableContextMenuStrip.Show(GroupingGrid.TableControl, pt);
      }
    }

    void OnTableControlCurrentCellControlGotFocus(object sender, GridTableControlControlEventArgs e)
    {
      // The handler is attached on focus and removed on focus loss, so each editing control has it
      // only while it holds focus.
      e.Inner.Control.MouseUp += OnGridGroupingControlMouseUp;
      Console.WriteLine("Hooked");
    }

    void OnTableControlCurrentCellActivated(object sender, GridTableControlEventArgs e)
    {
      m_UpdateControlsState.RaiseEvent(this);
      RaiseDataContextChanged(DataContextChangeEventType.InjectionSelectionChanged);
    }

    void OnCurrentCellStartEditing(object sender, GridTableControlCancelEventArgs e)
    {
      GridCurrentCell cell = e.TableControl.GetNestedCurrentCell();

      GridTableCellStyleInfo style = e.TableControl.GetTableViewStyleInfo(
        cell.RowIndex, cell.ColIndex);

      // A cell with no style or a read-only style never enters edit mode.
      e.Inner.Cancel = (style == null || style.ReadOnly);

      if (e.Inner.Cancel == false)
      {
        // #53280 I am actually just forcing a refresh:
        cell.Refresh();

        // #32950 - Put cursor at end instead of beginning of the text string
        GridTextBoxCellRenderer cellRenderer = cell.Renderer as GridTextBoxCellRenderer;
        if (cellRenderer != null)
        {
          // The caret is moved to the end of the existing text, so typing appends instead of
          // inserting at the start.
          cellRenderer.TextBox.SelectionStart = cellRenderer.TextBox.Text.Length;
        }
      }
    }

    void OnPrepareViewStyleInfo(object sender, GridPrepareViewStyleInfoEventArgs e)
    {
      // The sequence or injection list may be null for Console
      if (Sequence == null || InjectionList == null)
      {
        return;
      }

      GridTableCellStyleInfoIdentity gridTableCellStyleInfoIdentity = e.Style.Identity as GridTableCellStyleInfoIdentity;
      if (gridTableCellStyleInfoIdentity != null && gridTableCellStyleInfoIdentity.Column != null &&
          !string.IsNullOrEmpty(gridTableCellStyleInfoIdentity.Column.Name))
      {
        // If we are in the process of editing a column header text, then don't mess with the headertext
        string columnName = gridTableCellStyleInfoIdentity.Column.Name;

        // Header text is rebuilt on each paint from the field definitions, so renamed fields show
        // their current names; an empty result leaves the header as it was.
        if (gridTableCellStyleInfoIdentity.DisplayElement.Kind == DisplayElementKind.ColumnHeader)
        {
          string headerText = String.Empty;

          if (InjectionList.Fields.Contains(columnName))
          {
            // This gets the field from the field collection associated with the
            IField field = InjectionList.Fields[columnName];

            // The inject volume header is built with the current volume type rather than the
            // column name.
            headerText = (columnName == ColumnsSetupMixin.ColumnNameInjectVolume) ?
              SequenceEditorHelper.MakeColumnHeaderText(
                field,
                m_InjectVolumeType) :
              SequenceEditorHelper.MakeColumnHeaderText(field, columnName);
          }
          else if (InjectionList.CustomFields.Contains(columnName))
          {
            IField field = InjectionList.CustomFields[columnName];
            // It is not a predefined report column, simply append the preifx.
            string fieldHeaderText = SequenceEditorHelper.MakeColumnHeaderText(field, columnName);
            if (!string.IsNullOrEmpty(fieldHeaderText))
            {
              // Custom fields are told apart from predefined ones by the prefix on their header.
              headerText = ColumnVisibilityManagement.CustomColumnPrefix + fieldHeaderText;
            }
          }

          if (!String.IsNullOrEmpty(headerText))
          {
            GridColumnDescriptor colDesc = (GridColumnDescriptor)GroupingGrid.TableDescriptor.Columns[columnName];
            colDesc.HeaderText = headerText;
          }
        }
        else if (gridTableCellStyleInfoIdentity.DisplayElement.Kind == DisplayElementKind.Record)
        {
          Record record = gridTableCellStyleInfoIdentity.DisplayElement.ParentRecord;
          if (record != null)
          {
            IInjection injection = record.GetData() as IInjection;
            if (injection != null)
            {
              if (columnName == ColumnsSetupMixin.ColumnNamePosition)
              {
                // When no position names are known, positions are not checked; the comparison
                // ignores case under the current culture.
                if ((m_PositionNames != null) &&
                    !m_PositionNames.Contains(e.Style.Text, StringComparer.CurrentCultureIgnoreCase))
                {
                  e.Style.BackColor = Color.Yellow;
                  e.Style.CellTipText = Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.InvalidAutosamplerPositionEntry;
                }
              }
              else if (columnName == ColumnsSetupMixin.ColumnNameInjectVolume)
              {
                ParseResult parseResult = ParseInjectionVolume(e.Style.Text);
                if (!parseResult.Success)
                {
                  e.Style.BackColor = Color.Yellow;
                  // The parse error is appended to any tip text already on the cell.
                  e.Style.CellTipText = e.Style.CellTipText + Environment.NewLine + parseResult.Message;
                }
              }
              else if (columnName == ColumnsSetupMixin.ColumnNameChromatogramPlot &&
                       !string.IsNullOrEmpty(SelectedChannel))
              {
                byte[] plotImageData;
                string readResultMessage;
                if (this.ChromatogramPlotCellModel.TryGetPlotImageData(
                    injection,
                    SelectedChannel,
                    out plotImageData,
                    out readResultMessage))
                {
                  // If there are data but didn't return a picture, shows the error info.
                  if (plotImageData == null && !string.IsNullOrEmpty(readResultMessage))
                  {
                    e.Style.CellTipText = readResultMessage;
                  }
                }
              }

              // At Sequence level, color only the report columns
              // Chromatogram columns are highlighted from the chromatogram.
              UpdateReportCellsColor(
                e.Style,
                gridTableCellStyleInfoIdentity.DisplayElement,
                columnName,
                injection);

              // Color the injection row with the running or preparing color conditionally
              if (Instrument != null &&
                  Instrument.Connection == Progress.Ready &&
                  InstrumentQueueItem != null &&
                  InstrumentQueueItem.IsRunningOrPaused &&
                  !InjectionStatusHelper.IsSynchronizing(injection, Instrument))
              {
                // Color the injection row according to the preparing
                // request from the instrument.
                //
                if (injection == this.RunningInjection)
                {
                  // The running color wins over the preparing color for the same injection.
                  e.Style.BackColor = s_InjectionRunningColor;
                }
                else if (InjectionStatusHelper.IsPreparing(injection, Instrument))
                {
                  e.Style.BackColor = s_InjectionPreparingColor;
                }
              }

              // When process is running, use the running process text for Status.
              if (columnName == ColumnsSetupMixin.ColumnNameStatus)
              {
                // The status text is chosen from the row color set above, so this must follow the
                // coloring step.
                var text = GetInjectionStatusText(
                  injection,
                  e.Style.BackColor == s_InjectionRunningColor,
                  e.Style.BackColor == s_InjectionPreparingColor);

                // The text is replaced only when it differs beyond case, to avoid needless
                // updates.
                if (!string.IsNullOrEmpty(text) &&
                    !string.Equals(text, e.Style.Text, StringComparison.CurrentCultureIgnoreCase))
                {
                  e.Style.Text = text;
                }
              }
            }
          }
        }
      }
    }

    void OnRowHeightsChanging(object sender, GridRowColSizeChangingEventArgs e)
    {
      // Clamps only the first requested height to s_MinimumRowHeight; when several rows are
      // resized at once, later entries in e.Values pass through unchanged.
      if ((e.Values.Length > 0) && (e.Values[0] < s_MinimumRowHeight))
      {
        e.Values[0] = s_MinimumRowHeight;
      }
    }

    void OnColWidthsChanged(object sender, GridRowColSizeChangedEventArgs e)
    {
      // e.From > 0 skips the row header column at index 0; resizing only that column does not
      // rewrite the layout.
      if (e.From > 0 && e.From <= e.To)
      {
        // Update the view layout after user resizes a column.
        SaveViewLayout();
      }
    }

    void OnColsHiding(object sender, GridRowColHidingEventArgs e)
    {
      // Test #676: We will only save column width for columns that are visible. 
      // We fear that user of console/OPP package will hide some columns in programming way.
      // For example: none of the built-in columns are named with lead $ signal, user can customize a column like this,
      // then hide it.
      // We want to allow them to do that, but the width of the hiden column will not be saved to sequence.method.
      // Only visible columns are to be saved.
      if (e.Values.Length > 0 && e.Values[0])
      {
        Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor colDesc =
          GroupingGrid.TableModel.GetColumnDescriptorAt(
            GroupingGrid.TableControl.TopRowIndex,
            e.From);

        // #54500 - Resetting the width to 1 makes this compatible with the Syncfusion Code for
        // code for hiding columns.
        colDesc.Width = 1;

        // Update the view after user hides a column
        SaveViewLayout();

        // Cancelling the hide keeps the column in the grid at width 1, so it stays a visible
        // column as far as the layout is concerned, and SaveViewLayout above has already recorded
        // the change.
        e.Cancel = true;
      }
    }
  }
}
