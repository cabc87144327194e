/*
 * Holds the command handlers of the sequence editor view: column filling, inserting and appending
 * injection rows, saving as a new sequence, printing and preview, lock toggling, gathering rows
 * for deletion, the maintenance window check and visibility-driven monitoring. Most commands that
 * change the grid bracket their work with GroupingGrid.BeginUpdate and EndUpdate and then Refresh
 * it. Privilege checks in SequenceEditorHelper and ContainedObjectsHelper gate new injections
 * before the grid is touched. Print and PrintPreview share CheckPrinter, the future algorithm
 * version check and PreparePrinting, which changes the grid caption and the chromatogram print
 * mode only while the sheet is written.
 */
#nullable disable
using Mivotor.Chromeleon.CommonControls.Printing;
using Mivotor.Chromeleon.CommonControls.Printing.Utilities;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.Forms;
using Mivotor.Common.LogicUtil.Types;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Syncfusion.Drawing;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.GridHelperClasses;
using Syncfusion.Windows.Forms.Tools;
using System;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.SequenceEditorControl;

/// <summary>
/// An editor (view) for sequences / injection lists.
/// </summary>
public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, IHostableControl, ICommandContext, ISymbolValueWatcher, IDataContext
{
  /// <summary>
  /// Returns true only when ColumnFillHelper.DoFill reports a fill; it returns false if the group
  /// drop area is shown, which gives a message instead, or if the user declines the filter prompt.
  /// </summary>
  internal bool FillColumn()
  {
    bool filled = false;
    if (!this.GroupingGrid.ShowGroupDropArea)
    {
      // The prompt appears only when record filters exist and some records pass them; a No returns
      // before any enumerator is assigned or BeginUpdate runs, so no EndUpdate is owed.
      if (this.GroupingGrid.Table.TableDescriptor.RecordFilters.Count > 0 && this.GroupingGrid.Table.FilteredRecords.Count > 0 && MessageBox.Show((IWin32Window) this, Resources.AllowFillColumns, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        return false;
      // Enumerators and the rollover callback are keyed by column name plus the sub-property
      // suffix and must be assigned before DoFill, which reads them to generate the values for
      // each filled cell.
      FillColumnEnumerator.AssignEnumerator(ColumnsSetupMixin.ColumnNamePosition + ColumnsSetupMixin.SubPropertyAccess, this.PositionEnumeration);
      FillColumnEnumerator.AssignRollOverDelegate(ColumnsSetupMixin.ColumnNamePosition + ColumnsSetupMixin.SubPropertyAccess, new Action<string>(this.DisplayRolloverMessage));
      FillColumnFormatTemplateEnumerator.AssignEnumerator(ColumnsSetupMixin.ColumnNameReplicateId + ColumnsSetupMixin.SubPropertyAccess, this.TemplateUserEnumeration);
      FillColumnFormatTemplateEnumerator.AssignEnumerator(ColumnsSetupMixin.ColumnNameInjectionName, this.TemplateUserEnumeration);
      // Cell and vial position enumerators are registered only for columns present in the table
      // descriptor, each bounded by the instrument helper's minimum and maximum for that column.
      if (this.GroupingGrid.TableDescriptor.Columns.Contains(ColumnsSetupMixin.ColumnNameCellPosition))
        FillColumnEnumerator.AssignEnumerator(ColumnsSetupMixin.ColumnNameCellPosition, AseSequenceHelper.CreatePositionEnumeration(this.GroupingGrid.TableDescriptor.Columns[ColumnsSetupMixin.ColumnNameCellPosition], AseInstrumentHelper.MinimumCellPosition, AseInstrumentHelper.MaximumCellPosition));
      if (this.GroupingGrid.TableDescriptor.Columns.Contains(ColumnsSetupMixin.ColumnNameVialPosition))
        FillColumnEnumerator.AssignEnumerator(ColumnsSetupMixin.ColumnNameVialPosition, AseSequenceHelper.CreatePositionEnumeration(this.GroupingGrid.TableDescriptor.Columns[ColumnsSetupMixin.ColumnNameVialPosition], AseInstrumentHelper.MinimumVialPosition, AseInstrumentHelper.MaximumVialPosition));
      this.GroupingGrid.BeginUpdate();
      // The previous suspension flag is saved and restored in the finally block, so a caller that
      // had already suspended change notifications keeps them suspended after the fill.
      bool modifiedDataItemListChangedEventSuspended = this.TransactionContext.ModifiedDataItemListChangedEventSuspended;
      this.TransactionContext.ModifiedDataItemListChangedEventSuspended = true;
      try
      {
        filled = ColumnFillHelper.DoFill(this.GroupingGrid.TableControl);
      }
      finally
      {
        this.TransactionContext.ModifiedDataItemListChangedEventSuspended = modifiedDataItemListChangedEventSuspended;
      }
      this.GroupingGrid.EndUpdate(false);
      this.GroupingGrid.Refresh();
    }
    else
      MessageBox.Show((IWin32Window) this, Resources.CannotFillWhenGrouped, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
    return filled;
  }

  /// <summary>
  /// An empty list always takes the append path with no privilege check; otherwise both privilege
  /// checks must pass and the target row must not lie between the running and preparing injections.
  /// </summary>
  internal void InsertRows(int rowCount, int atRowIndex)
  {
    this.GroupingGrid.BeginUpdate();
    // On an empty list the undo step is recorded as an append, and the new rows start at index 0.
    if (this.InjectionList.Count == 0)
    {
      UndoRedoMixin.OnAppendRow(this);
      this.InsertRowsInternal(rowCount, 0, 1);
      this.FixUpRangeSelection(this.GetTopRecordRowDisplayIndex(), rowCount);
    }
    else if (!SequenceEditorHelper.CheckAddNewInjectionPrivilege(this.Sequence, atRowIndex) || !SequenceEditorHelper.CheckInsertInjectionBetweenFinishedPrivilege(this.Sequence, atRowIndex))
    {
      // EndUpdate is needed here because this early return skips the EndUpdate at the end of the
      // method.
      this.GroupingGrid.EndUpdate(true);
      return;
    }
    else if (!InjectionStatusHelper.IsBetweenRunningAndPreparing(this.InjectionList[atRowIndex], this.Instrument))
    {
      this.InsertRowsInternal(rowCount, atRowIndex, 0);
      // The selection is placed relative to the first record row; for atRowIndex 3 and rowCount 2
      // it covers the two rows starting at that display index plus 3.
      this.FixUpRangeSelection(this.GetTopRecordRowDisplayIndex() + atRowIndex, rowCount);
    }
    else
      MessageBox.Show((IWin32Window) this, Resources.CannotInsertBeforePreparingInjection, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
    this.GroupingGrid.EndUpdate(true);
    this.GroupingGrid.Refresh();
  }

  internal void ShowInjectionAuditTrail()
  {
    // The current cell's row is a display row, so it is mapped to a source index to pick the right
    // injection when the grid is sorted or filtered.
    GridCurrentCell nestedCurrentCell = this.GroupingGrid.TableControl.GetNestedCurrentCell();
    int idSourceIndex = this.RowIndexToSourceIndex(nestedCurrentCell.RowIndex);
    ObjectAudittrail.Instance.OpenObjectAudittrail(this.InjectionList[idSourceIndex].Url);
  }

  /// <summary>
  /// Returns false, with newSequence set to null, when SaveAs throws; the error is reported rather
  /// than rethrown.
  /// </summary>
  public bool TrySaveAs(out ISequence newSequence)
  {
    try
    {
      string layout = string.Empty;
      // A default layout is saved as an empty string; otherwise the current grid layout is copied
      // into ViewLayout first so that the serialized layout matches what is on screen.
      if (!this.Sequence.TableLayoutIsDefault)
      {
        this.ViewLayout.UpdateLayout(this.GroupingGrid, this.Sequence);
        layout = SequenceEditorViewLayout.SaveLayout(this.ViewLayout);
      }
      newSequence = this.Sequence.SaveAs(layout);
    }
    catch (Exception ex)
    {
      ChromeleonExceptionHandler.ReportError(ex);
      newSequence = (ISequence) null;
    }
    return newSequence != null;
  }

  internal void AppendInjection()
  {
    // The privilege check comes before BeginUpdate, so refusing leaves no update open.
    if (!ContainedObjectsHelper.HasItemPrivilege((IDataItem) this.Sequence, "AddNewInjection"))
      return;
    this.GroupingGrid.BeginUpdate();
    int count;
    string fillPosition;
    if (this.InjectionList.Count > 0)
    {
      // count is the index of the last injection, not the list size, and the next position is
      // derived from that injection.
      count = this.InjectionList.Count - 1;
      fillPosition = this.NextPositionEnumeration(this.InjectionList[count]);
    }
    else
    {
      FillColumnEnumerator positionEnumerator = FillColumnEnumerator.FillPositionEnumerator;
      count = 0;
      // With an empty list the starting position comes from the fill enumerator's renumber start
      // if it indexes into PositionEnumeration; with 5 entries, Start 2 gives the third entry's
      // name, while Start -1 or 5 falls back to the first entry.
      fillPosition = positionEnumerator.FillColumnRenumberParameters.Start >= 0 && positionEnumerator.FillColumnRenumberParameters.Start < this.PositionEnumeration.Count ? this.PositionEnumeration.ElementAt<IDiscreteValue<double>>(positionEnumerator.FillColumnRenumberParameters.Start).Name : this.PositionEnumeration.First<IDiscreteValue<double>>().Name;
    }
    SequenceEditorHelper.AppendInjection(this.Sequence, count, fillPosition);
    // Marking the table dirty makes the grid rebuild its records so the appended injection
    // appears.
    this.GroupingGrid.Table.TableDirty = true;
    this.GroupingGrid.Refresh();
    this.GroupingGrid.EndUpdate(true);
  }

  internal int RowIndexToSourceIndex(int rowIndex)
  {
    return ColumnsSetupMixin.RowIndexToSourceIndex(this.GroupingGrid.Table, rowIndex);
  }

  /// <summary>Opens the selected injection in data presentation.</summary>
  public void OpenSelectedInjection()
  {
    GridCurrentCell currentCell = this.GroupingGrid.TableControl.GetNestedCurrentCell();
    // The display element at the current row is passed on directly, without mapping to a source
    // index.
    this.InvokeDataPresentationView(this.GroupingGrid.Table.DisplayElements[currentCell.RowIndex]);
  }

  /// <summary>Prints the Sequence.</summary>
  /// <param name="quickPrint">quickPrint - true to print without showing the print dialog,
  /// false to show the print dialog.</param>
  /// <returns>boolean value indicating whether the print was successful or not.</returns>
  public bool Print(bool quickPrint)
  {
    // Returns false when no printer is installed, when the future algorithm version check reports
    // true, or on any exception; a cancelled dialog still returns true.
    if (!this.CheckPrinter())
      return false;
    try
    {
      if (this.m_InjectionList != null && AlgorithmVersionHelper.CheckForFutureAlgorithmVersion((IEnumerable<IInjection>) this.m_InjectionList, true))
        return false;
      using (IPrintDocument document = PrintDocumentFactory.Instance.CreatePrintDocument(PrintHeaderHelper.GetSequenceNameWithOperator(this.Sequence), string.Empty, PageOrientation.Portrait, Resources.InjectionListPrintJobName, (IPrintDataContext) new PrintDataContext()
      {
        InjectionList = (IEnumerable<IInjection>) this.m_InjectionList
      }))
      {
        using (PrintDialog dlg = new PrintDialog())
        {
          dlg.PrinterSettings = document.PrinterSettings;
          // Printing only the selection is offered only when rows are selected, and in that case
          // it is also the preset range, which is what quick printing uses since the dialog is
          // never shown.
          dlg.AllowSelection = this.GroupingGrid.TableModel.Selections.GetSelectedRows(true, false).Count > 0;
          dlg.PrinterSettings.PrintRange = dlg.AllowSelection ? PrintRange.Selection : PrintRange.AllPages;
          if (quickPrint || dlg.ShowDialog() == DialogResult.OK)
          {
            // Copies the settings chosen in the dialog back into the document before the sheet is
            // built.
            document.PrinterSettings = dlg.PrinterSettings;
            this.PreparePrinting(document, dlg.PrinterSettings.PrintRange == PrintRange.Selection ? GroupingGridConverter.ConverterOptions.SelectedRowsOnly : GroupingGridConverter.ConverterOptions.None);
            new PrintEngine().Print(document);
          }
        }
      }
      return true;
    }
    catch (MissingPrivilegeException ex)
    {
      MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
      return false;
    }
    catch (Exception ex)
    {
      ChromeleonExceptionHandler.ReportError(ex);
      return false;
    }
  }

  /// <summary>Shows a print preview dialog box of for the Sequence.</summary>
  /// <returns>boolean value indicating whether the print was successful or not.</returns>
  public bool PrintPreview()
  {
    if (!this.CheckPrinter())
      return false;
    try
    {
      if (this.m_InjectionList != null && AlgorithmVersionHelper.CheckForFutureAlgorithmVersion((IEnumerable<IInjection>) this.m_InjectionList, true))
        return false;
      using (IPrintDocument document = PrintDocumentFactory.Instance.CreatePrintDocument(PrintHeaderHelper.GetSequenceNameWithOperator(this.Sequence), string.Empty, PageOrientation.Portrait, Resources.InjectionListPrintJobName, (IPrintDataContext) new PrintDataContext()
      {
        InjectionList = (IEnumerable<IInjection>) this.m_InjectionList
      }))
      {
        // Without a dialog, the preview prints the selected rows whenever any row is selected and
        // all rows otherwise.
        this.PreparePrinting(document, this.GroupingGrid.TableModel.Selections.GetSelectedRows(true, false).Count > 0 ? GroupingGridConverter.ConverterOptions.SelectedRowsOnly : GroupingGridConverter.ConverterOptions.None);
        using (PrintPreviewForm printPreviewDialog = new PrintPreviewForm(document))
          printPreviewDialog.ShowDialog((IWin32Window) this);
      }
      return true;
    }
    catch (MissingPrivilegeException ex)
    {
      MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
      return false;
    }
    catch (Exception ex)
    {
      ChromeleonExceptionHandler.ReportError(ex);
      return false;
    }
  }

  /// <summary>
  /// Writes the grid as one sheet of the document; the caption and the chromatogram print mode are
  /// changed only for the duration of the write and restored in finally, even when writing throws.
  /// </summary>
  private void PreparePrinting(IPrintDocument printDocument, GroupingGridConverter.ConverterOptions options)
  {
    try
    {
      if (this.ChromatogramPlotCellModel != null)
        this.ChromatogramPlotCellModel.PrintMode = true;
      // Sums the height of every selected range; ranges 2–4 and 7–7 give 3 + 1 = 4 rows.
      int selectedRowCount = this.GroupingGrid.TableModel.Selections.GetSelectedRows(true, false).OfType<GridRangeInfo>().Sum<GridRangeInfo>((Func<GridRangeInfo, int>) (rangeInfo => rangeInfo.Bottom - rangeInfo.Top + 1));
      // With no selection the caption counts the filtered records instead, and a count of 1 uses
      // the singular item text.
      int rowCount = selectedRowCount > 0 ? selectedRowCount : this.GroupingGrid.Table.FilteredRecords.Count;
      this.GroupingGrid.TopLevelGroupOptions.CaptionText = string.Format((IFormatProvider) CultureInfo.CurrentCulture, "{0}: {1} {2}", (object) this.Sequence.Name, (object) rowCount.ToString((IFormatProvider) CultureInfo.CurrentCulture), (object) (rowCount == 1 ? Resources.ItemText : Resources.ItemPluralText));
      IPrintSheet printSheet = printDocument.AddSheet(Resources.InjectionListPrintHeader);
      printSheet.WriteGridGroupingControl((GridGroupingControl) this.GroupingGrid, 0, options);
    }
    finally
    {
      this.GroupingGrid.TopLevelGroupOptions.CaptionText = string.Empty;
      if (this.ChromatogramPlotCellModel != null)
        this.ChromatogramPlotCellModel.PrintMode = false;
    }
  }

  private bool CheckPrinter()
  {
    string missingPrinterMessage;
    // When no printer is installed the helper supplies the message text, which is shown to the
    // user before false is returned.
    if (PrintEngineUtilities.IsAnyPrinterInstalled(out missingPrinterMessage))
      return true;
    MessageBox.Show((IWin32Window) this, missingPrinterMessage, Resources.InjectionListCategoryName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
    return false;
  }

  /// <summary>
  /// Only injections that are not yet locked are passed on, so ToggleInjectionLock receives just
  /// the ones whose state changes.
  /// </summary>
  internal void LockSelectedInjections() => this.ToggleInjectionLock(this.GetSelectedInjections(false).Where<IInjection>((Func<IInjection, bool>) (item => !item.SingleInjectionLocked)));

  /// <summary>
  /// Only locked injections are passed on, mirroring LockSelectedInjections.
  /// </summary>
  internal void UnlockSelectedInjections() => this.ToggleInjectionLock(this.GetSelectedInjections(false).Where<IInjection>((Func<IInjection, bool>) (item => item.SingleInjectionLocked)));

  /// <summary>
  /// Walks each selected range row by row and returns the deletable injections paired with their
  /// source indexes; undeletable rows are left out and reported once in a single message.
  /// </summary>
  internal List<IdData<int, IInjection>> GetDeletionSelections(bool bRowsOnly)
  {
    GridTableControl tableControl = this.GroupingGrid.TableControl;
    GridRangeInfoList selectedRows = tableControl.Selections.GetSelectedRows(bRowsOnly, false);
    List<IdData<int, IInjection>> deletionSelections = new List<IdData<int, IInjection>>();
    bool hasUndeletable = false;
    foreach (GridRangeInfo gridRangeInfo in selectedRows)
    {
      for (int index = gridRangeInfo.Top; index <= gridRangeInfo.Bottom; ++index)
      {
        // Rows beyond the display element count are skipped so an index past the end of the table
        // is never read.
        if (index < this.GroupingGrid.Table.DisplayElements.Count)
        {
          if (this.GroupingGrid.Table.DisplayElements[index].Kind == DisplayElementKind.Record)
          {
            Record parentRecord = this.GroupingGrid.Table.DisplayElements[index].ParentRecord;
            IInjection data = parentRecord.GetData() as IInjection;
            bool isDeletable = SequenceEditorHelper.IsDeletable(this.Sequence, data, this.Instrument);
            hasUndeletable |= !isDeletable;
            if (isDeletable)
              deletionSelections.Add(new IdData<int, IInjection>(parentRecord.GetSourceIndex(), data));
          }
          else if (this.GroupingGrid.Table.DisplayElements[index].Kind == DisplayElementKind.VirtualRecord)
            this.GroupingGrid.TableDescriptor.RecordFilters.Clear();
        }
      }
      // Each range is deselected after it has been processed.
      tableControl.Selections.SelectRange(gridRangeInfo, false);
    }
    if (hasUndeletable)
      SequenceEditorHelper.ShowCannotDeleteMessageBox(this.InjectionList[0].Parent, this.FindForm());
    return deletionSelections;
  }

  internal bool IsSequenceQueuedInMaintenanceWindow()
  {
    // The maintenance window is checked only for a queue item that is paused;
    // any other state, or no queue item, gives false.
    if (this.InstrumentQueueItem != null && this.InstrumentQueueItem.RunState == SequenceQueueItemState.Paused)
    {
      // Service data is looked up for the instrument's host, or for the local host name when there
      // is no instrument; missing data counts as not under maintenance.
      XElement serviceData = DiscoveryAccess.Instance.GetServiceData(ServiceType.Workstation, this.Instrument != null ? this.Instrument.ApplicationUri.Host : UriHelper.NetworkAppropriateLocalHostName);
      if (serviceData != null && MaintenanceWindowService.GetState(serviceData) == MaintenanceState.UnderMaintenance)
        return true;
    }
    return false;
  }

  private void OnLoad(object sender, EventArgs ea)
  {
    // Initialization is skipped after disposal and in the designer.
    if (this.m_Disposed || this.DesignMode)
      return;
    this.Initialize();
  }

  protected override void OnVisibleChanged(EventArgs e)
  {
    base.OnVisibleChanged(e);
    // Running-sequence monitoring is active only while the control is visible and stops as soon as
    // it is hidden.
    if (this.Visible)
      this.m_RunningSequenceHelper.StartMonitoring();
    else
      this.m_RunningSequenceHelper.StopMonitoring();
  }
}
