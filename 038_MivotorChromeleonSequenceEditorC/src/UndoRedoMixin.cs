/*
 * Extension methods on SequenceEditorViewControl that turn grid actions into change commands and
 * apply or reverse those commands on the grid and the injection list. User actions such as append,
 * insert, delete, paste and fill build commands through SequenceEditorCommands.BuildCommand and
 * send them through ExecuteCommand or Execute to ChangeCommandTarget. Handlers such as
 * ClipboardDelete, DeleteRows, UndoInsertRows, UpdateList and ChangeGridData then apply the
 * command's data to the grid. Cell edits are recorded in two passes of CollectSelectedCellsValues
 * over the same ranges: one before the change builds per-row snapshots, and one after fills in the
 * new values. Each sequence gets its own undo/redo stack, looked up by sequence Id through
 * UndoRedoHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.LogicUtil.Types;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    internal static class UndoRedoMixin
    {
        #region internal Commands

        /// <summary>
        /// Records cell values of the given ranges into a GridDataChangeCommand. A command of any
        /// other type is rejected with ArgumentNullException, the same as a null one. With
        /// OriginalValue it builds a new snapshot for each record row. With ModifiedValue it
        /// fetches the existing snapshot through GetRowData and overwrites its values, so both
        /// passes must see the same ranges in the same order.
        /// </summary>
        static internal void CollectSelectedCellsValues(this SequenceEditorViewControl sequenceEditor, IChangeCommand command, GridRangeInfoList rangeInfoList, RecordDataHelper.ValueType valueType) {
            var dataCommand = command as GridDataChangeCommand;
            if (dataCommand == null) {
                throw new ArgumentNullException("command");
            }

            if (rangeInfoList == null) {
                throw new ArgumentNullException("rangeInfoList");
            }

            // Running ordinal of record rows across all ranges, in the order they are visited.
            // Non-record rows hit the continue before the increment, so ranges over rows 3–4 and 7
            // with all rows records give 0, 1 and 2.
            int adjustIndex = 0;
            foreach (GridRangeInfo rangeInfo in rangeInfoList) {
                for (int i = rangeInfo.Top; i <= rangeInfo.Bottom; i++) {
                    var element = sequenceEditor.GroupingGrid.TableControl.Table.DisplayElements[i];
                    // Captions, group headers and other non-record display elements carry no
                    // injection and are skipped.
                    if (element == null || element.Kind != DisplayElementKind.Record) {
                        continue;
                    }

                    var record = element.ParentRecord;
                    var injectionItem = record.GetData() as Injection;

                    IdData<Guid, IList<RecordDataHelper>> rowData;
                    if (valueType == RecordDataHelper.ValueType.OriginalValue) {
                        rowData = new IdData<Guid, IList<RecordDataHelper>>(injectionItem.Id, new List<RecordDataHelper>());
                    }
                    else {
                        rowData = dataCommand.GetRowData(injectionItem.Id, adjustIndex);
                    }
                    
                    if (rowData != null) {
                        int left = rangeInfo.Left;
                        int right = rangeInfo.Right;
                        // A whole-row selection has no meaningful column bounds, so every column
                        // of the table descriptor is visited.
                        if (rangeInfo.IsRows) {
                            left = 0;
                            right = sequenceEditor.GroupingGrid.TableDescriptor.Columns.Count - 1;
                        }

                        for (int j = left; j <= right; j++) {
                            var columnDes = sequenceEditor.GroupingGrid.TableControl.Table.GetColumnDescriptorAt(i, j);
                            var fieldDescriptor = columnDes.FieldDescriptor;
                            if (valueType == RecordDataHelper.ValueType.OriginalValue) {
                                // The current value is stored as the original and the modified
                                // slot stays null until the second pass. GetRelatedDataChange may
                                // then append a concentration-level entry without a validity
                                // check.
                                rowData.Data.Add(new RecordDataHelper(fieldDescriptor.MappingName, null, record.GetValue(fieldDescriptor)));
                                GetRelatedDataChange(sequenceEditor, rowData, record, false);
                            }
                            else {
                                // First throws when no entry has this column's mapping name, so
                                // the modified pass relies on the original pass having collected
                                // the same columns.
                                var field = rowData.Data.First(field1 => (field1.FieldName == fieldDescriptor.MappingName));
                                if (field != null) {
                                    field.Value = record.GetValue(fieldDescriptor);
                                    // Entries after the first are related fields added by
                                    // GetRelatedDataChange. They are refreshed from the record
                                    // when the table still has that field. Cloneable values are
                                    // copied so the snapshot does not share a mutable object with
                                    // the record.
                                    foreach (var item in rowData.Data.Skip(1)) {
                                        FieldDescriptor descriptor = sequenceEditor.GroupingGrid.TableDescriptor.Fields.Contains(item.FieldName)
                                            ? sequenceEditor.GroupingGrid.TableDescriptor.Fields[item.FieldName] : null;
                                        if (descriptor != null) {
                                            var value = record.GetValue(descriptor);
                                            var clone = value as ICloneable;
                                            item.Value = clone != null ? clone.Clone() : value;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only the original pass adds snapshots to the command; the modified pass
                    // updates the snapshots already stored there.
                    if (valueType == RecordDataHelper.ValueType.OriginalValue && dataCommand.Data != null) {
                        dataCommand.Data.Add(rowData);
                    }

                    adjustIndex++;
                }
            }
        }

        /// <summary>
        /// Appends one row by passing 1 and the current injection count to the AppendRow command.
        /// Nothing happens when there is no injection list.
        /// </summary>
        static internal void OnAppendRow(this SequenceEditorViewControl sequenceEditor) {
            if (sequenceEditor.InjectionList != null) {
                sequenceEditor.ExecuteCommand(SequenceEditorCommands.BuildCommand<int>(SequenceEditorCommands.CommandId.AppendRow, 1, sequenceEditor.InjectionList.Count));
            }
        }

        /// <summary>
        /// Deletes whole selected rows when any are selected, and otherwise falls back to
        /// ClipboardDelete, which clears cell contents. Deletion is skipped entirely when
        /// EnableDelete is false.
        /// </summary>
        static internal void OnDelete(this SequenceEditorViewControl sequenceEditor)
        {
            if (!sequenceEditor.EnableDelete)
            {
                return;
            }
            List<IdData<int, IInjection>> selections = sequenceEditor.GetDeletionSelections(true);
            List<IdData<int, IInjection>> deletionItems = new List<IdData<int, IInjection>>();
            if (selections.Count > 0)
            {
                var transactionContext = DataTransactionContext.GetTxContext(sequenceEditor.Sequence);
                // An injection counts as modified when it, or any item below it in the parent
                // chain, is among the transaction's modified items. Injections already marked
                // deleted in the transaction are not counted. Modified injections are kept out of
                // the deletion after a warning.
                var modifiedInjections = selections.Where(item => transactionContext.GetOperationType(item.Data) != DataItemOperationType.Deleted && IsInjectionModified(item.Data, transactionContext.AllModifiedDataItems)).Select(item => item.Data).ToList();
                if (modifiedInjections.Count > 0)
                {
                    MessageBox.Show(sequenceEditor.FindForm(), Resources.DeletionSelectionsHaveModification, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    deletionItems.AddRange(selections.Where(item => !modifiedInjections.Contains(item.Data)));
                }
                else
                {
                    deletionItems.AddRange(selections);
                }
                // Sorted by position in the sequence, so items reach DeleteRows in ascending
                // order.
                var batchDeletions = deletionItems.OrderBy(x => sequenceEditor.Sequence.Injections.IndexOf(x.Data)).ToList();
                sequenceEditor.ExecuteCommand(SequenceEditorCommands.BuildCommand(SequenceEditorCommands.CommandId.DeleteRows, batchDeletions));

            }
            else
            {
                sequenceEditor.ExecuteCommand(SequenceEditorCommands.BuildCommand(SequenceEditorCommands.CommandId.ClipboardDelete));
            }
        }

        private static bool IsInjectionModified(IInjection injection, IEnumerable<IDataItem> modifiedDataItems)
        {
            // True when any modified item is the injection itself or lies beneath it.
            return modifiedDataItems.Any(item => IsInjectionModified(injection, item));
        }
        private static bool IsInjectionModified(IInjection injection, IDataItem modifiedDataItem)
        {
            bool isModified = true;

            // Walks up from the modified item by reference until it reaches the injection (true)
            // or an item with no parent (false). For example, a modified item whose parent is the
            // injection returns true after one step.
            while (!ReferenceEquals(modifiedDataItem, injection))
            {
                var parent = modifiedDataItem.Parent;
                if (parent == null)
                {
                    isModified = false;
                    break;
                }
                modifiedDataItem = parent;
            }
            return isModified;
        }

        /// <summary>
        /// Reverses an insert by removing InverseValue rows at index Value. Each RemoveAt shifts
        /// the next row into the same index. BeginUpdate/EndUpdate batch the removals into one
        /// repaint. A command that is not a ChangeCommand&lt;int&gt; leaves the list unchanged but
        /// still refreshes the grid.
        /// </summary>
        static internal void UndoInsertRows(this SequenceEditorViewControl sequenceEditor, IChangeCommand command) {
            sequenceEditor.GroupingGrid.BeginUpdate();
            var insertRowsCommand = command as ChangeCommand<int>;
            if (insertRowsCommand != null) {
                for (int i = 0; i < insertRowsCommand.InverseValue; i++) {
                    sequenceEditor.InjectionList.RemoveAt(insertRowsCommand.Value);
                }
            }
            sequenceEditor.GroupingGrid.EndUpdate(true);
            sequenceEditor.GroupingGrid.Refresh();
        }

        /// <summary>
        /// Inserts at the source index of the topmost selected row. When no record row is selected,
        /// it inserts at index 0.
        /// </summary>
        static internal void OnInsertRows(this SequenceEditorViewControl sequenceEditor, int count) {
            List<int> sortedRows = sequenceEditor.GetSortedSelectedRowIndexes(true, true);
            if (sortedRows.Count > 0 && !sequenceEditor.OnlyNonRecordRowSelected()) {
                // A count above 1 is kept as given; otherwise the selection size wins. For
                // example, count 1 with 3 selected rows inserts 3 rows.
                count = count > 1 ? count : Math.Max(count, sortedRows.Count);
                int rowIndex = sortedRows.Count > 0 ? sortedRows[0] : 1;
                int rowSourceIndex = sequenceEditor.RowIndexToSourceIndex(rowIndex);
                sequenceEditor.ExecuteCommand(SequenceEditorCommands.BuildCommand(SequenceEditorCommands.CommandId.InsertRows, count, rowSourceIndex));
            }
            else {
                sequenceEditor.ExecuteCommand(SequenceEditorCommands.BuildCommand(SequenceEditorCommands.CommandId.InsertRows, count, 0));
            }
        }

        /// <summary>
        /// Returns true as soon as any row in the selected ranges has no parent record, or a parent
        /// whose kind is not Record. Execute uses it to block FillColumn.
        /// </summary>
        static internal bool IsNonRecordRowSelected(this SequenceEditorViewControl sequenceEditor)
        {
            var rangeInfoList = sequenceEditor.GroupingGrid.TableControl.Selections.GetSelectedRows(false, true);
            foreach (GridRangeInfo rangeInfo in rangeInfoList)
            {
                for (int rowIndex = rangeInfo.Top; rowIndex <= rangeInfo.Bottom; rowIndex++)
                {
                    var parentRecord = sequenceEditor.GroupingGrid.TableControl.Table.DisplayElements[rowIndex].ParentRecord;
                    if (parentRecord == null || parentRecord.Kind != DisplayElementKind.Record)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the selection is a single range covering one row, and that row has no
        /// record or its data is not an Injection. Selections of more than one row always give
        /// false.
        /// </summary>
        static internal bool OnlyNonRecordRowSelected(this SequenceEditorViewControl sequenceEditor)
        {
            var rangeInfoList = sequenceEditor.GroupingGrid.TableControl.Selections.GetSelectedRows(false, true);
            foreach (GridRangeInfo rangeInfo in rangeInfoList)
            {
                if (rangeInfoList.Count == 1 && rangeInfo.Top == rangeInfo.Bottom)
                {
                    var displayElement = sequenceEditor.GroupingGrid.TableControl.Table.DisplayElements[rangeInfo.Top];
                    if (displayElement != null)
                    {
                        Record record = displayElement.ParentRecord;
                        return (record == null || null == record.GetData() as Injection);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clearing runs between the two collection passes: original values are captured first,
        /// then editable cells are blanked, then the new values are captured from the same range
        /// list.
        /// </summary>
        static internal void ClipboardDelete(this SequenceEditorViewControl sequenceEditor, IChangeCommand command)
        {
            GridRangeInfoList rangeInfoList = sequenceEditor.GetRangeInfoList(command.CommandId);
            sequenceEditor.CollectSelectedCellsValues(command, rangeInfoList, RecordDataHelper.ValueType.OriginalValue);

            foreach (GridRangeInfo rangeInfo in rangeInfoList) {
                for (int rowIndex = rangeInfo.Top; rowIndex <= rangeInfo.Bottom; rowIndex++) {
                    Record record = sequenceEditor.GroupingGrid.TableControl.Table.DisplayElements[rowIndex].ParentRecord;
                    for (int colIndex = rangeInfo.Left; colIndex <= rangeInfo.Right; colIndex++) {
                        GridStyleInfo styleInfo = sequenceEditor.GroupingGrid.TableControl.GetViewStyleInfo(rowIndex, colIndex);
                        // Read-only cells are left untouched. A cell is cleared only if
                        // CopyPasteMixin.ValidatePasteText accepts an empty string for its column
                        // and record.
                        if (styleInfo != null && !styleInfo.ReadOnly) {
                            var columnDes = sequenceEditor.GroupingGrid.TableControl.Table.GetColumnDescriptorAt(rowIndex, colIndex);
                            if (CopyPasteMixin.ValidatePasteText(sequenceEditor, String.Empty, columnDes.Name,
                                                                                              record)) {
                                record.SetValue(columnDes.FieldDescriptor, String.Empty);
                            }
                        }
                    }
                }
            }

            sequenceEditor.CollectSelectedCellsValues(command, rangeInfoList, RecordDataHelper.ValueType.ModifiedValue);
        }

        static internal void UpdateList(this SequenceEditorViewControl sequenceEditor, IChangeCommand command)
        {
            // Only paste commands are applied here; any other command type is ignored.
            var changeCommand = command as PasteChangeCommand<IInjection>;            
            if (changeCommand != null)
            {
                changeCommand.Execute(sequenceEditor.GroupingGrid, sequenceEditor.InjectionList);
            }
        }

        /// <summary>
        /// For a Remove operation, each injection is passed to MoveTo with its stored index and the
        /// sequence. For an Insert operation, entries are removed from the injection list.
        /// </summary>
        static internal void DeleteRows(this SequenceEditorViewControl sequenceEditor, IChangeCommand command)
        {
            var changeCommand = command as ModifyListCommand<List<IdData<int, IInjection>>>;
            if (changeCommand != null)
            {
                int move = 0;
                foreach (var item in changeCommand.ListItem)
                {
                    switch (changeCommand.Operation)
                    {
                        case ModifyListOperation.Remove:
                            item.Data.MoveTo(item.Id, sequenceEditor.Sequence, false);
                            break;
                        case ModifyListOperation.Insert:
                            // Each earlier removal shifts later rows down by one, so the index is
                            // reduced by the number already removed. This assumes ascending Ids:
                            // Ids 2, 5 and 6 remove at 2, 4 and 4.
                            sequenceEditor.InjectionList.RemoveAt(item.Id - move);
                            move++;
                            break;
                    }
                }
                // The grouping table is reloaded after all list changes so the grid reflects the
                // new injection list.
                sequenceEditor.GroupingGrid.Table.Reload();
                sequenceEditor.GroupingGrid.Update();
            }
        }

        /// <summary>
        /// Collects row indexes from the selected ranges without duplicates and drops rows that map
        /// to source index -1. Callers can treat the first element as the topmost selected record
        /// row.
        /// </summary>
        static public List<int> GetSortedSelectedRowIndexes(this SequenceEditorViewControl sequenceEditor, bool bRangeRowsOnly, bool considerCurrentCell)
        {
            var indexes = new List<int>();

            var ranges = sequenceEditor.GroupingGrid.TableControl.Selections.GetSelectedRows(bRangeRowsOnly, considerCurrentCell);
            foreach (GridRangeInfo range in ranges)
            {
                for (int row = range.Top; row <= range.Bottom; row++)
                {
                    if (!indexes.Contains(row) && (sequenceEditor.RowIndexToSourceIndex(row) != -1))
                    { 
                        indexes.Add(row);
                    }
                }
            }
            indexes.Sort();
            
            return indexes;
        }

        /// <summary>
        /// Called with OriginalValue before a paste and with ModifiedValue after it. Injection
        /// clipboard data takes precedence over text. Injection data yields a whole-row
        /// PasteChangeCommand, which is why command is passed by ref; text uses the two-pass cell
        /// snapshot.
        /// </summary>
        static internal void GetPasteInfo(this SequenceEditorViewControl sequenceEditor, ref IChangeCommand command, GridRangeInfoList rangeInfoList, RecordDataHelper.ValueType type) {
            if (type == RecordDataHelper.ValueType.OriginalValue) {
                if (CopyPasteMixin.HasInjectionClipboardData()) {
                    sequenceEditor.CreatePasteChangeCommand(ref command);
                }    
                else if(CopyPasteMixin.HasTextClipboardData()) {
                    sequenceEditor.CollectSelectedCellsValues(command, rangeInfoList, RecordDataHelper.ValueType.OriginalValue);
                }
            }
            else {
                if (CopyPasteMixin.HasInjectionClipboardData()) {
                    sequenceEditor.UpdatePasteChangeCommand(command);
                }
                else if(CopyPasteMixin.HasTextClipboardData()) {
                    sequenceEditor.CollectSelectedCellsValues(command, rangeInfoList, RecordDataHelper.ValueType.ModifiedValue);
                }
            }
        }

        /// <summary>
        /// After a paste, reads the pasted injections back from the list into InsertList. For
        /// example, AtSourceIndex 4 with 3 clipboard injections takes indexes 4 to 6 and needs at
        /// least 7 items. A shorter list leaves InsertList as it was.
        /// </summary>
        static internal void UpdatePasteChangeCommand(this SequenceEditorViewControl sequenceEditor, IChangeCommand command) {
            var pasteCommand = command as PasteChangeCommand<IInjection>;
            if (pasteCommand != null) {
                int pasteInjectionCount = CopyPasteMixin.GetPasteInjectionCountFromClipboard();
                int endIndex = pasteInjectionCount + pasteCommand.Data.AtSourceIndex;
                if (sequenceEditor.InjectionList.Count >= endIndex) {
                    pasteCommand.Data.InsertList = new List<IInjection>();
                    for (int i = pasteCommand.Data.AtSourceIndex; i < endIndex; i++) {
                        pasteCommand.Data.InsertList.Add(sequenceEditor.InjectionList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the paste command before the paste happens. The selected record injections become
        /// the item list, and the insertion index is the source index of the topmost selected row.
        /// With no selection, the paste goes at the end of the sequence. InsertList starts null and
        /// is filled later by UpdatePasteChangeCommand.
        /// </summary>
        static internal void CreatePasteChangeCommand(this SequenceEditorViewControl sequenceEditor, ref IChangeCommand command) {
            List<int> indexes = sequenceEditor.GetSortedSelectedRowIndexes(true, false);
            var atIndex = 0;
            IList<IInjection> itemList = new List<IInjection>();
            if (indexes.Count > 0) 
            {
                foreach (int row in indexes)            
                {
                    if (sequenceEditor.GroupingGrid.Table.DisplayElements[row].Kind == DisplayElementKind.Record)
                    {
                        Record record = sequenceEditor.GroupingGrid.Table.DisplayElements[row].ParentRecord;
                        // The index is set only when the topmost selected row is a record; if that
                        // row is a caption, atIndex stays 0.
                        if (row == indexes[0]) {
                            atIndex = record.GetSourceIndex();
                        }
                        var injection = sequenceEditor.GroupingGrid.Table.DisplayElements[row].ParentRecord.GetData() as IInjection;
                        itemList.Add(injection);
                    }
                }
            }
            else
            {
                atIndex = sequenceEditor.Sequence.Injections.Count;
            }
                
            command = new PasteChangeCommand<IInjection>(SequenceEditorCommands.CommandId.ClipboardPaste.ToString(),
                                                                     SequenceEditorCommands.CommandId.ClipboardPaste.ToString(),
                                                                     Resources.ClipboardPaste,
                                                                     SequenceEditorCommandBuilder.GetUndoCommandName(Resources.ClipboardPaste),
                                                                     new PasteLists<IInjection>(itemList, null, atIndex));
        }

        /// <summary>
        /// Uses the grid's selected ranges when there are any. Otherwise, when a current cell
        /// exists, it builds a range from that cell. When neither applies, the list comes back as
        /// GetSelectedRanges set it.
        /// </summary>
        static internal GridRangeInfoList GetRangeInfoList(this SequenceEditorViewControl sequenceEditor, string commandName) {
            GridRangeInfoList rangeInfoList;
            if (!sequenceEditor.GroupingGrid.TableControl.Selections.GetSelectedRanges(out rangeInfoList, false) &&
                sequenceEditor.GroupingGrid.TableControl.CurrentCell.HasCurrentCell) {
                var cell = sequenceEditor.GroupingGrid.TableControl.GetNestedCurrentCell();
                int rowIndex = cell.RowIndex;
                int colIndex = cell.ColIndex;
                GridRangeInfo gridRangeInfo;
                // FillColumn spans from the current row down the same column. If the current row
                // is a caption, it starts one row lower. The bottom row is the record count plus
                // one, so 10 records starting at row 3 give rows 3 to 11.
                if (commandName.Equals(SequenceEditorCommands.CommandId.FillColumn.ToString())) {
                    var element = sequenceEditor.GroupingGrid.TableControl.Table.DisplayElements[cell.RowIndex];
                    if (element.Kind == DisplayElementKind.Caption) {
                        rowIndex += 1;
                    }
                    var count = sequenceEditor.GroupingGrid.TableControl.Table.UnsortedRecords.Count;
                    gridRangeInfo = GridRangeInfo.Cells(rowIndex, colIndex, count + 1, colIndex);
                }
                else {
                    gridRangeInfo = GridRangeInfo.Cells(rowIndex, colIndex, rowIndex, colIndex);
                }

                rangeInfoList = new GridRangeInfoList {gridRangeInfo};
            }
            return rangeInfoList;
        }

        /// <summary>
        /// Builds a snapshot of one record's pending edit. It has an entry for each column the
        /// current record manager reports as modified, holding both the modified and the original
        /// value. It then adds the related concentration-level entry, checked for validity.
        /// </summary>
        static internal IdData<Guid, IList<RecordDataHelper>> GetRecordModifiedData(this SequenceEditorViewControl sequenceEditor, CurrentRecordContextChangeEventArgs e)
        {
            Record record = e.Record.GetRecord();
            var data = record.GetData() as Injection;
            var rowData = new IdData<Guid, IList<RecordDataHelper>>(data.Id, new List<RecordDataHelper>());
            foreach (var column in sequenceEditor.GroupingGrid.TableDescriptor.Columns)
            {
                FieldDescriptor field = column.FieldDescriptor;
                Table tbl = record.ParentTable;
                if (tbl != null && field != null 
                    && record.ParentTable.CurrentRecordManager.Properties[field].IsModified)
                {
                    rowData.Data.Add(new RecordDataHelper(field.MappingName,
                                                          tbl.CurrentRecordManager.Properties[field].ModifiedValue,
                                                          tbl.CurrentRecordManager.Properties[field].OriginalValue));
                }
            }

            GetRelatedDataChange(sequenceEditor, rowData, record, true);
            return rowData;
        }

        /// <summary>
        /// When the first entry belongs to the injection-type or processing-method column, appends
        /// a concentration-level entry. That entry has an empty modified value and the record's
        /// current level as its original. By C# precedence the condition reads as (injection
        /// non-null and injection-type column) or processing-method column.
        /// </summary>
        private static void GetRelatedDataChange(SequenceEditorViewControl sequenceEditor, IdData<Guid, IList<RecordDataHelper>> rowData, Record record, bool checkValidity) {
            if (record != null && rowData != null && rowData.Data != null && rowData.Data.Count > 0 && rowData.Data[0] != null) {
                var data = rowData.Data[0];
                var injection = record.GetData() as Injection;
                if (null != injection && String.Equals(data.FieldName, ColumnsSetupMixin.ColumnNameInjectionType + ColumnsSetupMixin.SubPropertyAccess)
                    || String.Equals(data.FieldName, ColumnsSetupMixin.ColumnNameProcessingMethod + ColumnsSetupMixin.SubPropertyAccess)) {
                    var validateConcentrationLevel = true;
                    if (checkValidity) {
                        var valid = CopyPasteMixin.ValidateConcentrationLevel(sequenceEditor.Sequence,
                                                                              injection.ConcentrationLevel.Value,
                                                                              record);
                        // With the check, the level entry is added only when the level is invalid
                        // or the injection type does not use levels. Without the check, it is
                        // always added.
                        validateConcentrationLevel = (!valid || !SequenceEditorHelper.InjectionTypeUsesLevels(record));
                    }

                    if (validateConcentrationLevel) {
                        var levelField = ColumnsSetupMixin.ColumnNameConcentrationLevel + ColumnsSetupMixin.SubPropertyAccess;
                        var originalLevel = record.GetValue(levelField);
                        rowData.Data.Add(new RecordDataHelper(levelField,
                                                              string.Empty,
                                                              originalLevel));
                    }
                }
            }
        }        

        /// <summary>
        /// The dialog caption is the executing assembly's name.
        /// </summary>
        static internal void ShowMessageBox(string error, MessageBoxIcon icon) {
            MessageBox.Show(error, Assembly.GetExecutingAssembly().GetName().Name,
                            MessageBoxButtons.OK, icon);
        }

        static internal void ChangeGridData(this SequenceEditorViewControl sequenceEditor, IChangeCommand command) {
            // Only grid data commands are applied; other command types are ignored.
            var gridDataCommand = command as GridDataChangeCommand;
            if (gridDataCommand != null) {
                gridDataCommand.Execute(sequenceEditor.GroupingGrid);
            }
        }

        static internal void UpdateUndoRedo(this SequenceEditorViewControl sequenceEditor, ISequence oldSequence, ISequence newSequence) {
            // The old sequence's history is discarded only when switching to a different sequence
            // and no transaction is still open on it. A null new sequence leaves UndoRedo as it
            // was.
            if (oldSequence != null && !ReferenceEquals(oldSequence, newSequence) && DataTransactionContext.OpenCount(oldSequence)==0) {
                UndoRedoHelper.RemoveUndoRedo(oldSequence.Id);
            }

            if (newSequence != null) {
                sequenceEditor.UndoRedo = UndoRedoHelper.GetUndoRedo(newSequence.Id);
            }
        }

        static internal void OnClickUndo(this SequenceEditorViewControl sequenceEditor, object sender, EventArgs e) {
            sequenceEditor.Undo();
        }

        /// <summary>
        /// Does nothing when no undo/redo stack is attached.
        /// </summary>
        static internal void Undo(this SequenceEditorViewControl sequenceEditor) {
            if (sequenceEditor.UndoRedo != null) {
                sequenceEditor.UndoRedo.Undo();
            }
        }

        static internal void OnClickRedo(this SequenceEditorViewControl sequenceEditor, object sender, EventArgs e) {
            sequenceEditor.Redo();
        }

        /// <summary>
        /// Does nothing when no undo/redo stack is attached.
        /// </summary>
        static internal void Redo(this SequenceEditorViewControl sequenceEditor) {
            if (sequenceEditor.UndoRedo != null) {
                sequenceEditor.UndoRedo.Redo();
            }
        }
        #endregion

        #region internal Executing Commands on the Sequence

        /// <summary>
        /// A null command, or a missing ChangeCommandTarget, means the command is silently dropped.
        /// </summary>
        static internal void ExecuteCommand(this SequenceEditorViewControl sequenceEditor, IChangeCommand command) {
            if (command != null && sequenceEditor.ChangeCommandTarget != null) {
                sequenceEditor.ChangeCommandTarget.Execute(command);
            }
        }

        static internal void Execute(this SequenceEditorViewControl sequenceEditor, SequenceEditorCommands.CommandId commandId) {
            // FillColumn is refused while any non-record row, such as a caption, is part of the
            // selection.
            if (commandId == SequenceEditorCommands.CommandId.FillColumn && sequenceEditor.IsNonRecordRowSelected()) {
                return;
            }

            if (sequenceEditor.ChangeCommandTarget != null)
                sequenceEditor.ChangeCommandTarget.Execute(SequenceEditorCommands.BuildCommand(commandId));
        }

        /// <summary>
        /// Builds a command carrying one typed value. Nothing is built when no target is attached.
        /// </summary>
        static internal void Execute<T>(this SequenceEditorViewControl sequenceEditor, SequenceEditorCommands.CommandId commandId, T value) {
            if (sequenceEditor.ChangeCommandTarget != null)
                sequenceEditor.ChangeCommandTarget.Execute(SequenceEditorCommands.BuildCommand<T>(commandId, value));
        }
        #endregion
    }
}
