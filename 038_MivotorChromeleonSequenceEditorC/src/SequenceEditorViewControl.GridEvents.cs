/*
 * Handles the sequence grid's events so that the grid's layout, clipboard, keyboard, drag,
 * validation, value and selection behaviour follow the sequence editor's rules. Changes to columns
 * and row heights are saved through SaveViewLayout. Edits, pastes, fills, inserts and deletes go
 * through UndoRedoMixin as commands. Per-cell styling, read-only state and computed column values
 * are supplied whenever the grid queries a cell. The handlers share the control's ReadOnly flag,
 * GroupingGrid, Sequence and InjectionList, and most of them return early or do nothing when those
 * are not set.
 */
using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.SequenceEditorControl.CellTypes;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using System.Xml.Linq;
using Mivotor.Common.LogicUtil.Types;
using Mivotor.Common.Forms;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Syncfusion.Collections;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Brimerel.Chromeleon.Sdk.Addins;
using DisplayElementKind = Syncfusion.Grouping.DisplayElementKind;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, ICommandContext, ISymbolValueWatcher, IDataContext
    {
        /// <summary>
        /// Saves the view layout only for an insert, remove, item change or move on the visible
        /// columns list; any other list action is ignored.
        /// </summary>
        private void OnVisibleColumnsChanged(object sender, ListPropertyChangedEventArgs e)
        {
            if (e.Action == ListPropertyChangedType.Insert ||
                e.Action == ListPropertyChangedType.Remove ||
                e.Action == ListPropertyChangedType.ItemChanged ||
                e.Action == ListPropertyChangedType.Move)
            {
                // The sender is compared by reference, so a change raised by any other column list
                // does not save the layout.
                if (GroupingGrid.TableDescriptor.VisibleColumns == sender)
                {
                    SaveViewLayout();
                }
            }
        }

        /// <summary>
        /// Saves the layout after rows are resized, except when exactly one row changed and that
        /// row's display element is the column header. Example: resizing only row 3, where
        /// DisplayElements[3] is the header, returns without saving; resizing rows 2 to 5 saves.
        /// </summary>
        private void OnRowHeightsChanged(object sender, GridRowColSizeChangedEventArgs e)
        {
            // The index is checked against DisplayElements.Count before it is used; index 0 is
            // excluded and falls through to a save.
            if (e.From == e.To && e.From > 0 && e.From < ((Table)GroupingGrid.Table).DisplayElements.Count &&
                ((Table)GroupingGrid.Table).DisplayElements[e.From].Kind == DisplayElementKind.ColumnHeader)
            {
                return;
            }

            SaveViewLayout();
        }

        /// <summary>
        /// Unwraps three levels of nested event arguments (table descriptor, then GroupedColumns,
        /// then the list change) to react only when a grouped column is added or removed.
        /// </summary>
        private void OnPropertyChanged(object sender, Syncfusion.Grouping.DescriptorPropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TableDescriptor")
            {
                Syncfusion.Grouping.DescriptorPropertyChangedEventArgs eventArgs = e.Inner as Syncfusion.Grouping.DescriptorPropertyChangedEventArgs;
                //Freeze the range when group row is added or deleted.
                if (eventArgs != null && eventArgs.PropertyName == "GroupedColumns")
                {
                    ListPropertyChangedEventArgs listEventArgs = eventArgs.Inner as ListPropertyChangedEventArgs;
                    if (listEventArgs != null && listEventArgs.Action == ListPropertyChangedType.Insert)
                    {
                        // The frozen range grows by one when a grouping column is inserted, but
                        // only if something was already frozen. Example: FrozenCount 2 gives
                        // FreezeRange(1, 3); with FrozenCount 0 the count stays 0.
                        int freezeCount = GroupingGrid.TableControl.Model.Cols.FrozenCount > 0 ? GroupingGrid.TableControl.Model.Cols.FrozenCount + 1 : 0;
                        this.GroupingGrid.TableControl.Model.Cols.FreezeRange(1, freezeCount);
                    }
                    if (listEventArgs != null && listEventArgs.Action == ListPropertyChangedType.Remove)
                    {
                        // The frozen range shrinks by one on removal. Example: FrozenCount 3 gives
                        // FreezeRange(1, 2).
                        int freezeCount = GroupingGrid.TableControl.Model.Cols.FrozenCount > 0 ? GroupingGrid.TableControl.Model.Cols.FrozenCount - 1 : 0;
                        this.GroupingGrid.TableControl.Model.Cols.FreezeRange(1, freezeCount);
                    }
                }
            }
        }
        private void OnClipboardPaste(object sender, GridCutPasteEventArgs e)
        {
            // Always set the Handled property to true to ensure no other clipboard data is pasted, regardless the action is allowed or not. This can prevent nDC at valve or other flat table drivers when pasting normal text.
            e.Handled = true;
            if (!ReadOnly)
            {
                GridTableModel gridTableModel = sender as GridTableModel;
                if (gridTableModel != null)
                {
                    // The nested current cell is used because the current cell can sit inside a
                    // nested table; its row and column indices are then read from the model that
                    // raised the event.
                    GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
                    GridTableCellStyleInfo currentCellInfo = gridTableModel[currentCell.RowIndex, currentCell.ColIndex];

                    if (currentCellInfo.TableCellIdentity != null && CopyPasteMixin.IsClipboardDataValid(currentCellInfo.TableCellIdentity.TableCellType))
                    {
                        GridTableCellType cellType = currentCellInfo.TableCellIdentity.TableCellType;
                        // On the add-new row, paste needs the AddNewInjection privilege. In a
                        // record cell, it needs either copy/paste permission for this control or
                        // text on the clipboard.
                        if ((cellType == GridTableCellType.AddNewRecordFieldCell && SequenceHasPrivilege("AddNewInjection")) ||
                            (ColumnsSetupMixin.IsRecordCell(cellType) && (CopyPasteMixin.CanCopyPaste(this) || CopyPasteMixin.HasTextClipboardData())))
                        {
                            // Runs the paste as an undoable command, the same path as Ctrl+V in
                            // OnGridCommandKeyDown. Result is set to true only when this command
                            // ran.
                            UndoRedoMixin.Execute(this, SequenceEditorCommands.CommandId.ClipboardPaste);
                            e.Result = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Handled to whether CopyPasteMixin performed the copy.
        /// </summary>
        private void OnClipboardCopy(object sender, GridCutPasteEventArgs e)
        {
                e.Handled = CopyPasteMixin.ClipboardCopy(this);
            }

        /// <summary>
        /// Refuses a cut only while a record row is selected and either whole rows are in the range
        /// list or the current cell is in the injection name column. In every other case the event
        /// is left untouched.
        /// </summary>
        private void OnClipboardCanCut(object sender, GridCutPasteEventArgs e)
        {
            if (ColumnsSetupMixin.IsRecordRowSelected(this))
            {
                bool canCut = true;
                GridRangeInfoList ranges = e.RangeList.GetRowRanges(GridRangeInfoType.Rows);
                if (ranges != null && ranges.Count > 0)
                {
                    canCut = false;
                }
                else
                {
                    // Reads the style of the current cell, not of the cut range, to find the
                    // column being cut from.
                    GridTableCellStyleInfo currentCell = GroupingGrid.TableControl.GetTableViewStyleInfo(GroupingGrid.TableControl.CurrentCell.RowIndex, GroupingGrid.TableControl.CurrentCell.ColIndex);
                    if (currentCell != null && currentCell.TableCellIdentity != null && currentCell.TableCellIdentity.Column != null
                        && currentCell.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameInjectionName)
                    {
                        canCut = false;
                    }
                }

                if (!canCut)
                {
                    e.Result = false;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Draws an arrow image at the right end of the chromatogram plot column header. It does
        /// this only when the sequence has a data source and a parent.
        /// </summary>
        private void OnTableControlDrawCellDisplayText(object sender, GridTableControlDrawCellDisplayTextEventArgs e)
        {
            if (Sequence != null && Sequence.DataSource != null && Sequence.Parent !=null)
            { 			
			    GridTableCellStyleInfo style = e.Inner.Style as GridTableCellStyleInfo;

                if (style.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell && style.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameChromatogramPlot)
			    {
				    // Example: with a text rectangle at Top 10, Height 20, and an image width of
				    // 8, the image is drawn at y = 10 + (20 - 8) / 2 - 1 = 15, and 2 pixels left
				    // of the right edge minus the image width.
				    Point location = new Point(e.Inner.TextRectangle.Right - Resources.ArrowHeadRight.Width - 2, e.Inner.TextRectangle.Top + (e.Inner.TextRectangle.Height - Resources.ArrowHeadRight.Width) / 2 - 1);
				    e.Inner.Graphics.DrawImage(Resources.ArrowHeadRight, location);
			    }
            }
        }

        /// <summary>
        /// A plain left press starts a drag only when it lands on a row that is already selected
        /// and on a record cell. The selected injections are then dragged as URIs that allow copy
        /// or link.
        /// </summary>
        private void OnTableControlMouseDown(object sender, GridTableControlMouseEventArgs e)
        {
            if (e.Inner.Button == MouseButtons.Left && ModifierKeys == Keys.None)
            {
                int clientRowIndex, clientColIndex;
                // Converts the mouse position into grid row and column indices, counting only
                // visible cells.
                e.TableControl.ViewLayout.PointToClientRowCol(e.Inner.Location, out clientRowIndex, out clientColIndex,
                    true, GridCellSizeKind.VisibleCells);
                if (e.TableControl.Selections.Ranges.AnyRangeContains(GridRangeInfo.Row(clientRowIndex)))
                {
                    GridTableCellStyleInfo cellInfo = e.TableControl.GetTableViewStyleInfo(clientRowIndex, clientColIndex);
                    if (cellInfo != null && cellInfo.TableCellIdentity != null && ColumnsSetupMixin.IsRecordCell(cellInfo.TableCellIdentity.TableCellType))
                    {
                        UriItems uris = CopyPasteMixin.GetSelectedUriItems(this);
                        // No drag starts when the selection yields no URIs.
                        if (uris.Count > 0)
                        {
                        // The drag image is disposed by the using block once InitiateDragDrop
                        // returns.
                        using (var dragImage = CreatePictorialDragImage())
                        {
                            // Initiate drag and drop of dataItems
                                VirtualFileDataObject obj = new VirtualFileDataObject();
                                DragDropHelper.SetUriData(obj, uris);
                                        DragDropHelper.InitiateDragDrop(obj, DragDropEffects.Copy | DragDropEffects.Link, dragImage);
                        }
                    }
                }
            }
        }
        }

        /// <summary>
        /// Builds the drag picture by pairing each selected injection's display name with its
        /// normal icon from the contained-object image list.
        /// </summary>
        private Bitmap CreatePictorialDragImage()
        {
            var dataItemDisplayNameImages =
                new List<KeyValuePair<string, Bitmap>>();
            IList<IInjection> selectedInjections = GetSelectedInjections(true);
            foreach (IInjection item in selectedInjections)
            {
                string displayName = item.Name;
                // An unnamed injection is labelled by its 1-based position in InjectionList.
                // Example: index 4 is formatted as "5" through InjectionNumberFormat. An injection
                // not found in the list gets IndexOf -1, which becomes 0.
                if (string.IsNullOrEmpty(displayName) && InjectionList != null)
                {
                    int number = InjectionList.IndexOf(item);
                    displayName = string.Format(CultureInfo.CurrentCulture, Resources.InjectionNumberFormat, (number + 1).ToString());
                }
                // get icon of the item
                Bitmap itemImage = ContainedObjectType.ImageList.Images[ContainedObjectType.GetNormalImageIndex(item)] as Bitmap;

                dataItemDisplayNameImages.Add(new KeyValuePair<string, Bitmap>(displayName, itemImage));
            }
            return DragDropHelper.CreatePictorialDragImage(dataItemDisplayNameImages, this.Font);
        }

        /// <summary>
        /// KeyData includes modifier keys, so each case matches only that exact combination; for
        /// example, Shift+Insert does not match Insert. Enter, Ctrl+P, Ctrl+S, Ctrl+Z and Ctrl+Y
        /// act here whether or not the control is read-only.
        /// </summary>
        private void OnGridCommandKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Insert:
                    if (!ReadOnly)
                    {
                        // During cell editing, commit the edit first before AddInjection.
                        if (GroupingGrid.TableControl.CurrentCell.IsEditing)
                        {
                            GroupingGrid.TableControl.CurrentCell.EndEdit();
                        }
                        // Inserts one injection row through the undo/redo path.
                        UndoRedoMixin.OnInsertRows(this, 1);
                    }
                    break;
                case Keys.F9:
                    if (!ReadOnly)
                    {
                        // During cell editing, commit the edit first before Fill Down.
                        if (GroupingGrid.TableControl.CurrentCell.IsEditing)
                        {
                            GroupingGrid.TableControl.CurrentCell.EndEdit();
                        }
                        // Fill down runs only when the selection includes at least one record row.
                        if (!UndoRedoMixin.OnlyNonRecordRowSelected(this))
                        {
                            UndoRedoMixin.Execute(this, SequenceEditorCommands.CommandId.FillColumn);
                        }
                    }
                    break;
                case Keys.Back:
                case Keys.Delete:
                case Keys.Delete | Keys.Shift:
                case Keys.Delete | Keys.Control:
                case Keys.Delete | Keys.Alt:
                // Ctrl+X is routed to the delete command, the same as the Delete variants, and
                // needs EnableDelete.
                case Keys.Control | Keys.X:
                    if (!ReadOnly && EnableDelete)
                    {
                        UndoRedoMixin.OnDelete(this);
                    }
                    break;
                case Keys.Enter:
                    OpenSelectedInjection();
                    break;
                case Keys.Control | Keys.P:
                    PrintWithReport();
                    break;
                case Keys.Control | Keys.S:
                    // Raises the save-modifications event to its subscribers; this handler does
                    // not check ReadOnly.
                    m_SaveModifications.RaiseEvent(this);
                    break;
                case Keys.Control | Keys.V:
                    // Ctrl+V uses the same undoable paste command as OnClipboardPaste, gated by
                    // EnablePaste.
                    if (!ReadOnly && EnablePaste)
                    {
                        UndoRedoMixin.Execute(this, SequenceEditorCommands.CommandId.ClipboardPaste);
                    }
                    break;
                case Keys.Control | Keys.Z:
                    UndoRedoMixin.Undo(this);
                    break;
                case Keys.Control | Keys.Y:
                    UndoRedoMixin.Redo(this);
                    break;
            }
        }

        /// <summary>
        /// When editing of a real record ends, the changed field values are collected and replayed
        /// as an undoable ChangeCellValue command. Other record-context actions are ignored.
        /// </summary>
        private void OnCurrentRecordContextChange(object sender, CurrentRecordContextChangeEventArgs e)
        {
            if (e.Record != null && e.Record.IsRecord())
            {
                switch (e.Action)
                {
                    case CurrentRecordAction.EndEditCalled:
                        IdData<Guid, IList<RecordDataHelper>> modifiedData = UndoRedoMixin.GetRecordModifiedData(this, e);
                        // If no field actually changed, nothing is recorded and the table is not
                        // marked dirty.
                        if (modifiedData.Data.Count > 0)
                        {
                            UndoRedoMixin.Execute(this, SequenceEditorCommands.CommandId.ChangeCellValue, modifiedData);
                            ((Table)GroupingGrid.Table).TableDirty = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Decides how a cell validation error is shown. With the instrument ready, a
        /// CantParseAsType error in the inject volume column is parsed again as an inject volume.
        /// If that succeeds, a unit mismatch notice is shown and the grid error is cancelled, so
        /// the user can keep editing.
        /// </summary>
        private void OnCurrentCellErrorMessage(object sender, GridTableControlCurrentCellErrorMessageEventArgs e)
        {
            // Customize the handling of validation, which is applied only when the instrument is on-line.
            if (Instrument != null && Instrument.Connection == Progress.Ready && e.TableControl.CurrentCell.HasCurrentCell)
            {
                if (e.TableControl.CurrentCell.Renderer != null && !string.IsNullOrEmpty(e.TableControl.CurrentCell.Renderer.ControlText))
                {
                    // IN-15067 and IN-15078: Allow scientist continue to edit when inject volume's unit is not matching with the unit defined for valve.
                    ParseException exception = e.TableControl.CurrentCell.Exception as ParseException;
                    if (exception != null && exception.Result != null && exception.Result.Error == ParseError.CantParseAsType)
                    {
                        GridTableCellStyleInfo styleInfo = e.TableControl.GetTableViewStyleInfo(e.TableControl.CurrentCell.RowIndex, e.TableControl.CurrentCell.ColIndex);
                        if (styleInfo != null && styleInfo.TableCellIdentity != null && styleInfo.TableCellIdentity.Column != null &&
                            styleInfo.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameInjectVolume)
                        {
                        // ParseInjectionVolume gets the raw editor text, not the value the grid
                        // failed to convert.
                        ParseResult parseResult = ParseInjectionVolume(e.TableControl.CurrentCell.Renderer.ControlText);
                        if (parseResult.Success)
                        {
                            NotifyInjectVolumeTypeMismatch();
                            e.Inner.Cancel = true;
                        }
                    }
                }
            }
            }

            // Any error not cancelled above shows the cell's error icon, not a message box, and
            // passes the text to SetErrorText.
            if (!e.Inner.Cancel)
            {
                e.TableControl.CurrentCell.ShowErrorIcon = true;
                e.TableControl.CurrentCell.ShowErrorMessageBox = false;
                SetErrorText(e.Inner.Text);
            }
        }

        //Handle the non validating exception.
        private void OnExceptionRaised(object sender, ExceptionRaisedEventArgs e)
        {
            // Shows exceptions raised outside validation through the same error text display used
            // for cell validation errors.
            SetErrorText(e.Exception.Message);
        }

        /// <summary>
        /// Can veto or adjust a value before it is stored in a record; only the status and
        /// injection name columns are inspected.
        /// </summary>
        private void OnRecordValueChanging(object sender, RecordValueChangingEventArgs e)
        {
            if (e.Record != null)
            {
                if (e.Column == ColumnsSetupMixin.ColumnNameStatus)
                {
                    var injection = e.Record.GetData() as IInjection;
                    if (injection != null && e.NewValue != null)
                    {
                        // Once an injection is in the state of Finished, Error, Invalid or Aborted, we don't allow to switch to other statuses. This is also to prevent scientist switching from Processing to Inject then go to the injection list where no running injection is available.
                        if (InjectionStatusHelper.IsFinishedOrInterrupted(injection))
                        {
                            // The new value's string form is converted to InjectionStatus by
                            // EnumHelper.
                            InjectionStatus newStatus =
                                (InjectionStatus)
                                    EnumHelper.GetEnumValue(e.NewValue.ToString(), typeof(InjectionStatus));
                            // For a finished or interrupted injection, a change to Idle is refused
                            // when CanResetToIdle is false; the user sees an error box and the
                            // change is cancelled.
                            if (newStatus == InjectionStatus.Idle && !InjectionStatusHelper.CanResetToIdle(injection))
                            {
                                MessageBox.Show(
                                this,
                                    Resources.ResetToIdleError,
                                    Application.ProductName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                }
                else if (e.Column == ColumnsSetupMixin.ColumnNameInjectionName && e.NewValue == null)
                {
                    //Delete injection name value using 'Delete' key
                    e.NewValue = string.Empty;
                }
            }
        }

        /// <summary>
        /// Runs every time the grid asks for a cell's style. It layers customisations in a fixed
        /// order: text padding, drop-down style, frozen column line, add-new row, column-specific
        /// styling, then read-only state. The last step always wins for a read-only control. It
        /// returns without any change while there is no sequence or injection list.
        /// </summary>
        private void OnQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            if (Sequence == null || InjectionList == null)
            {
                return;
            }

            // Extend text borders for columns with center alignment, which is necessary to truncate the master symbol/profile path correctly.
            if (e.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell ||
                e.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell ||
                e.TableCellIdentity.TableCellType == GridTableCellType.FilterBarCell)
            {
                e.Style.TextMargins.Right = s_CellTextBorderPadding;
                e.Style.TextMargins.Left = s_CellTextBorderPadding;
            }

            if (e.Style.CellModel is TypedCellModel)
            {
                CustomizeDropDownStyle(e);
            }

            // Applies to the cell whose column index equals FrozenCount, below the first two rows.
            // Example: with FrozenCount 3, cells at column 3 from row 2 down.
            if (e.TableCellIdentity.ColIndex == GroupingGrid.TableControl.Model.Cols.FrozenCount && e.TableCellIdentity.RowIndex > 1)
            {
                CustomizeFrozenColumnLine(e);
            }

            if (e.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.AddNewRecord)
            {
                CustomizeAddNewRecord(e);
            }

            if (ColumnsSetupMixin.IsRecordCell(e.TableCellIdentity.TableCellType))
            {
                if (e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameCellPosition ||
                    e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameVialPosition)
                {
                    CustomizePositionCell(e);
                }
                // The inject volume cell gets its own customisation, and every other record column
                // gets tooltips from UpdateToolTips.
                if (e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameInjectVolume &&
                    GroupingGrid.TableDescriptor.Columns.Contains(ColumnsSetupMixin.ColumnNameInjectVolume))
                {
                    CustomizeInjectionVolumeCell(e);
                }
                else
                {
                    ColumnsSetupMixin.UpdateToolTips(InjectionList, e);
                }
                // The injection name cell is customised only in the Normal view and only when the
                // injection type column exists in the descriptor.
                if (e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameInjectionName &&
                    GroupingGrid.TableDescriptor.Columns.Contains(ColumnsSetupMixin.ColumnNameInjectionType)
                    && ViewLayout != null && ViewLayout.ViewType == SequenceEditorViewType.Normal)
                {
                    CustomizeInjectionNameCell(e);
                }
                // Customize the display of 'Concentration Level' column as the numeric value with the default culture.
                else if (e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameConcentrationLevel &&
                    GroupingGrid.TableDescriptor.Columns.Contains(ColumnsSetupMixin.ColumnNameConcentrationLevel))
                {
                    CustomizeConcentrationLevelCell(e);
                }
                else if (e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameInstrumentMethod && !ReadOnly)
                {
                    CustomizeInjectionMethodCell(e);
                }
                else if (e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameStatus && !ReadOnly)
                {
                    CustomizeStatusCell(e);
                }
                if (!ReadOnly)
                {
                    // Per-injection locking: a record becomes read-only if SequenceEditorHelper
                    // says it is not modifiable, or if it is the running injection, or is
                    // preparing or synchronizing on the instrument.
                    Record record = e.TableCellIdentity.DisplayElement.GetRecord();
                    if (record != null && record.Kind == DisplayElementKind.Record)
                    {
                        IInjection injection = record.GetData() as IInjection;
                        if (injection != null)
                        {
                            if (!SequenceEditorHelper.IsModifiable(Sequence, injection, Instrument))
                        {
                                e.Style.ReadOnly = true;
                            }
                            if (!e.Style.ReadOnly && (injection == RunningInjection || InjectionStatusHelper.IsPreparing(injection, Instrument) || InjectionStatusHelper.IsSynchronizing(injection, Instrument)))
                            {
                                e.Style.ReadOnly = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-record cells, such as headers and the filter bar, have their tooltips
                // suppressed.
                ColumnsSetupMixin.SuppressCellToolTips(e, InjectionList);
            }

            // Forces every cell read-only when the control is read-only, whatever the earlier
            // steps set.
            if (ReadOnly && e.Style.ReadOnly == false)
            {
                e.Style.ReadOnly = true;
            }
        }

        /// <summary>
        /// Supplies values for computed columns. Cell position, vial position and the
        /// single-injection-locked text come from helpers. Any other field is looked up by name in
        /// the layout's report columns and read from ReportColumnCache for the selected channel. A
        /// field with no matching report column leaves the value unchanged.
        /// </summary>
        private void OnGridQueryValue(object sender, FieldValueEventArgs e)
        {
            if (e.Field == null || e.Record == null)
                return;

            if (e.Field.Name == ColumnsSetupMixin.ColumnNameCellPosition)
            {
                e.Value = AseSequenceHelper.GetCellPosition(e.Record);
            }
            else if (e.Field.Name == ColumnsSetupMixin.ColumnNameVialPosition)
            {
                e.Value = AseSequenceHelper.GetVialPosition(e.Record);
            }
            else if (e.Field.Name == ColumnsSetupMixin.ColumnNameSingleInjectionLocked)
            {
                e.Value = GetSingleInjectionLockedText(e.Record);
            }
            else
            {
                // Report values are supplied only for real records, not for summary or add-new
                // elements, and only when a view layout is set.
                if (e.Record.Kind == DisplayElementKind.Record && ViewLayout != null)
                {
                    ReportColumn column = ViewLayout.ReportColumns[e.Field.Name];
                    if (column != null)
                    {
                        var injection = e.Record.GetData() as IInjection;
                        if (injection != null)
                        {
                            e.Value = ReportColumnCache.GetReportValue(injection, SelectedChannel, column, null);
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Writes back only the cell and vial position columns. The value is parsed as an integer;
        /// for example, "12" saves 12, while non-numeric text such as "A1" is ignored without an
        /// error. Null values and all other fields are not handled here.
        /// </summary>
        private void OnGridSaveValue(object sender, FieldValueEventArgs e)
        {
            if (e.Field != null && e.Record != null && e.Value != null)
            {
                if (e.Field.Name == ColumnsSetupMixin.ColumnNameCellPosition)
                {
                    int position;
                    if (int.TryParse(e.Value.ToString(), out position))
                    {
                        AseSequenceHelper.SaveCellPosition(e.Record, position);
                    }
                }
                else if (e.Field.Name == ColumnsSetupMixin.ColumnNameVialPosition)
                {
                    int position;
                    if (int.TryParse(e.Value.ToString(), out position))
                    {
                        AseSequenceHelper.SaveVialPosition(e.Record, position);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels a selection change in two cases: when a right-button mouse-up would select
        /// anything other than whole rows, and when the range covers the add-new row.
        /// </summary>
        private void OnSelectionChanging(object sender, GridSelectionChangingEventArgs e)
        {
            if (e.Reason == GridSelectionReason.MouseUp && MouseButtons == MouseButtons.Right)
            {
                if (e.Range.RangeType != GridRangeInfoType.Rows)
                {
                    e.Cancel = true;
                }
            }

            // Scans every row from Top to Bottom of the requested range. Example: for rows 5 to 8
            // with the add-new record at 8, the whole change is cancelled, not trimmed.
            for (int index = e.Range.Top; index <= e.Range.Bottom; index++)
            {
                Element element = GroupingGrid.Table.NestedDisplayElements[index];
                if (element != null && element.Kind == DisplayElementKind.AddNewRecord)
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Only range selection, mouse-move selection and current-cell moves refresh the command
        /// states and raise InjectionSelectionChanged; other selection reasons raise nothing.
        /// </summary>
        private void OnSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (e.Reason == GridSelectionReason.SelectRange || e.Reason == GridSelectionReason.MouseMove || e.Reason == GridSelectionReason.SetCurrentCell)
            {
                try
                {
                    m_UpdateControlsState.RaiseEvent(this);
                    RaiseDataContextChanged(DataContextChangeEventType.InjectionSelectionChanged);
                }
                catch (Exception)
                {
                    // There is a issue for Syncfusion funcionality IceModuleContainer parting with containing module. The workaround is to ignore the exception and let the Dispose method be invoked when clean up user control.
                }
            }
        }
    }
}
