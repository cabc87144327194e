/*
 * These private handlers carry out sheet edits for cell range, row, column, report formula and
 * report table commands. Each one casts the incoming IChangeCommand to the typed command it
 * expects and usually sets the cell renderer's selection from the command's range. It then makes
 * the change through the cell renderer or the sheet objects, sets IsModified, and in most cases
 * pushes the command onto the undo stack. Column inserts and deletes are split in two: plain cells
 * outside report tables go through GetCellRangeWithoutTables, and columns inside report tables go
 * through the report table's own column API. Remove handlers write the deleted sheet objects into
 * the inverse command's value so that the matching undo handler can restore them through
 * UndoClear.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    internal partial class SheetDescription : ISheetDescription
    {
        #region CommandManager real Commands

        #region Deleting

        /// <summary>
        /// Gathers the ObjectId of every SheetObjectCommandValue in the command's list and removes
        /// all of them in a single RemoveGraphicalObjects call, then refreshes link highlighting.
        /// An empty list leads to a removal call with no IDs.
        /// </summary>
        private void RemoveGraphicalObject(IChangeCommand command)
        {
            var cellRangeChangeCommand = command as CellRangeChangeCommand<IList<SheetObjectCommandValue>>;
            IList<string> graphicalObjectIDs = new List<string>();
            foreach (SheetObjectCommandValue commandValue in cellRangeChangeCommand.Value)
            {
                graphicalObjectIDs.Add(commandValue.ObjectId);
            }

            RemoveGraphicalObjects(new ObjectRemovedEventArgs(graphicalObjectIDs), true);
            HighlightLinkingObjects();
            AddCommandToUndoStack(command);
        }

        /// <summary>
        /// Restores the content recorded in the ClearRangeCommandValue, passing the number of
        /// overlying report table rows so positions can be adjusted. This handler marks the sheet
        /// modified but does not push anything onto the undo stack.
        /// </summary>
        private void UndoClear(IChangeCommand command)
        {
            var cellRangeChangeCommand = command as CellRangeChangeCommand<ClearRangeCommandValue>;

            UndoClear(cellRangeChangeCommand.Value, cellRangeChangeCommand.NumberOfOverlyingReportTableRows);

            IsModified = true;
        }

        private void Clear(IChangeCommand command)
        {
            var cellRangeChangeCommand = command as CellRangeChangeCommand<ClearRangeCommandValue>;
            var rangeToClear = GetCurrentSelectionFromCommand(cellRangeChangeCommand);
            // When the command yields no range, the existing selection is left as it is and the
            // clear acts on that selection.
            if (rangeToClear != null)
            {
                Renderer.CellRenderer.Selection = rangeToClear;
            }

            // Unlike most handlers here, Clear does not call AddCommandToUndoStack itself; it sets
            // this flag before m_SheetRenderer.Clear runs.
            m_AddCommandToUndoStackByEventHandlers = true;
            m_SheetRenderer.Clear(cellRangeChangeCommand.Value.RangeClearedEventArgs.ClearOption);

            // The cleared cells may have held links or external references, so highlighting and
            // the external-reference state are recomputed after the clear.
            HighlightLinkingObjects();
            //Refresh the external reference
            HasExternalReferences = CheckIfSheetHasExternalReferences();
            ResetReferencedSheets();
            IsModified = true;
        }

        #endregion

        #region Sort/Format

        /// <summary>
        /// CellRenderer.Sort is given only the SortOrder; the range it works on is the selection
        /// set on the line before, so the order of these two calls matters.
        /// </summary>
        private void Sort(IChangeCommand command)
        {
            var cellRangeChangeCommand = command as CellRangeChangeCommand<SortOrder>;
            m_SheetRenderer.CellRenderer.Selection = GetCurrentSelectionFromCommand(cellRangeChangeCommand);
            m_SheetRenderer.CellRenderer.Sort(cellRangeChangeCommand.Value);
            IsModified = true;
            AddCommandToUndoStack(command);
        }

        /// <summary>
        /// Row auto-fit takes its range from GetCurrentSelectionFromCommand, while column auto-fit
        /// below uses the command's Range directly; neither reads the IList&lt;double&gt; value.
        /// </summary>
        private void SetAutoFitRowHeight(IChangeCommand command)
        {
            var cellRangeChangeCommand = command as CellRangeChangeCommand<IList<double>>;
            m_SheetRenderer.AutoFitRowHeight(GetCurrentSelectionFromCommand(cellRangeChangeCommand));
            IsModified = true;
            AddCommandToUndoStack(command);
        }

        private void SetAutoFitColumnWidth(IChangeCommand command)
        {
            var cellRangeChangeCommand = command as CellRangeChangeCommand<IList<double>>;
            m_SheetRenderer.AutoFitColumnWidth(cellRangeChangeCommand.Range);
            IsModified = true;
            AddCommandToUndoStack(command);
        }

        /// <summary>
        /// Applies the stored widths to the command's range through SetColumnWidths; the only
        /// difference from SetColumnWidth is the third argument, true here and false there.
        /// </summary>
        private void SetDefaultColumnWidth(IChangeCommand command)
        {
            CellRangeChangeCommand<IList<double>> cellRangeChangeCommand = command as CellRangeChangeCommand<IList<double>>;
            SetColumnWidths(cellRangeChangeCommand.Range, cellRangeChangeCommand.Value, true);
            IsModified = true;
            AddCommandToUndoStack(command);
        }

        private void SetColumnWidth(IChangeCommand command)
        {
            CellRangeChangeCommand<IList<double>> cellRangeChangeCommand = command as CellRangeChangeCommand<IList<double>>;
            SetColumnWidths(cellRangeChangeCommand.Range, cellRangeChangeCommand.Value, false);
            IsModified = true;
            AddCommandToUndoStack(command);
        }

        private void SetRowHeight(IChangeCommand command)
        {
            CellRangeChangeCommand<IList<double>> cellRangeChangeCommand = command as CellRangeChangeCommand<IList<double>>;
            SetRowHeights(GetCurrentSelectionFromCommand(cellRangeChangeCommand), cellRangeChangeCommand.Value);
            IsModified = true;
            AddCommandToUndoStack(command);
        }

        /// <summary>
        /// Only moves the selection: it neither sets IsModified nor adds anything to the undo
        /// stack.
        /// </summary>
        private void SetSelection(IChangeCommand command)
        {
            SimpleCellRangeChangeCommand cellRangeChangeCommand = command as SimpleCellRangeChangeCommand;
            Renderer.CellRenderer.Selection = GetCurrentSelectionFromCommand(cellRangeChangeCommand);
        }
        # endregion

        #region Remove/Insert Columns/Rows

        /// <summary>
        /// Reverses a column removal. Plain cells outside report tables are reinserted by shifting
        /// right, then UndoClear restores the cleared content and sheet objects, and finally the
        /// recorded column widths are applied again.
        /// </summary>
        private void UndoRemoveColumns(IChangeCommand command)
        {
            ChartRangeSelector.Restore();

            var cellRangeChangeCommand = command as CellRangeChangeCommand<DeleteRangeCommandValue>;
            var rangeToInsert = GetCurrentSelectionFromCommand(cellRangeChangeCommand);
            Renderer.CellRenderer.Selection = rangeToInsert;
            // A null result means there are no cells outside tables to shift, so InsertRange is
            // skipped.
            var cellRangeWithoutTables = GetCellRangeWithoutTables(rangeToInsert, true);

            if (cellRangeWithoutTables != null)
            {
                Renderer.CellRenderer.InsertRange(ShiftType.Right, cellRangeWithoutTables, FixupType.Format);
            }

            // reinsert report table column separately because there are multiple ranges involved in this operation, see CM-32149
            if (cellRangeChangeCommand.Value != null)
            {
                UndoClear(cellRangeChangeCommand.Value, cellRangeChangeCommand.NumberOfOverlyingReportTableRows);

                //Set the old Column Width to undo
                SetColumnWidths(rangeToInsert, cellRangeChangeCommand.Value.ColumnRowSizes, false);
            }

            // enable redo of removing a whole column within a report table via context menu
            CellRangeChangeCommand<DeleteRangeCommandValue> inverseCommand = cellRangeChangeCommand.InverseCommand as CellRangeChangeCommand<DeleteRangeCommandValue>;
            // With IsRedoCommand set, a later redo through RemoveColumns skips its undo-stack push
            // and its DeleteReportTableColumns call.
            inverseCommand.IsRedoCommand = true;
            IsModified = true;
        }

        /// <summary>
        /// Reverses a row removal. Unlike the column case, the whole range is reinserted by
        /// shifting down with no split around report tables. UndoClear and the row-height restore
        /// both read Value, so Value must be set.
        /// </summary>
        private void UndoRemoveRows(IChangeCommand command)
        {
            ChartRangeSelector.Restore();

            var cellRangeChangeCommand = command as CellRangeChangeCommand<DeleteRangeCommandValue>;
            var rangeToInsert = GetCurrentSelectionFromCommand(cellRangeChangeCommand);
            Renderer.CellRenderer.Selection = rangeToInsert;
            Renderer.CellRenderer.InsertRange(ShiftType.Down, rangeToInsert, FixupType.Format);

            UndoClear(cellRangeChangeCommand.Value, cellRangeChangeCommand.NumberOfOverlyingReportTableRows);

            //Set the old Row height to undo
            SetRowHeights(rangeToInsert, cellRangeChangeCommand.Value.ColumnRowSizes);

            IsModified = true;
        }

        /// <summary>
        /// The cell objects are cleared before the rows are deleted, while they still sit in the
        /// range, so that the returned clear command can report which sheet objects were removed.
        /// </summary>
        private void RemoveRows(IChangeCommand command)
        {
            ChartRangeSelector.Restore();

            var cellRangeChangeCommand = command as CellRangeChangeCommand<DeleteRangeCommandValue>;
            var rangeToRemove = GetCurrentSelectionFromCommand(cellRangeChangeCommand);
            Renderer.CellRenderer.Selection = rangeToRemove;
            var clearCommand = ClearCellObjects(cellRangeChangeCommand.Value.RangeClearedEventArgs, true) as CellRangeChangeCommand<ClearRangeCommandValue>;
            Renderer.CellRenderer.DeleteRange(ShiftType.Up, rangeToRemove);

            //Update the inverse Command with the new created Value
            CellRangeChangeCommand<DeleteRangeCommandValue> inverseCommand = cellRangeChangeCommand.InverseCommand as
                CellRangeChangeCommand<DeleteRangeCommandValue>;
            // Rebuilds the inverse value with the same sizes and clear arguments plus the objects
            // just deleted, so that UndoRemoveRows can put them back through UndoClear.
            inverseCommand.Value = new DeleteRangeCommandValue(cellRangeChangeCommand.Value.ColumnRowSizes,
                cellRangeChangeCommand.Value.RangeClearedEventArgs, clearCommand.Value.DeletedSheetObjects);

            AddCommandToUndoStack(command);
            IsModified = true;
        }

        /// <summary>
        /// Value is optional here: when it is null, no cell objects are cleared and the inverse
        /// command keeps its old value.
        /// </summary>
        private void RemoveColumns(IChangeCommand command)
        {
            ChartRangeSelector.Restore();

            var cellRangeChangeCommand = command as CellRangeChangeCommand<DeleteRangeCommandValue>;
            // The range comes from the command's Range directly, not from
            // GetCurrentSelectionFromCommand.
            var range = cellRangeChangeCommand.Range;
            Renderer.CellRenderer.Selection = range;
            CellRangeChangeCommand<ClearRangeCommandValue> clearCellValues = null;

            if (cellRangeChangeCommand.Value != null)
            {
                clearCellValues = ClearCellObjects(cellRangeChangeCommand.Value.RangeClearedEventArgs, false) as CellRangeChangeCommand<ClearRangeCommandValue>;

            }
            var cellRangeWithoutTables = GetCellRangeWithoutTables(range, false);

            if (cellRangeWithoutTables != null)
            {
                Renderer.CellRenderer.DeleteRange(ShiftType.Left, cellRangeWithoutTables);
            }

            // NB: The deletion of columns within tables needs to avoid any command intercepting methods of SheetForm.
            // Otherwise the selection change made within the method might trigger additional implicit commands due
            // the SelectionChanged and Refreshed events and release all multiple selections of tables within the selected
            // range, as in CM-25024.
            // Enclose any calls of this method in redo case implicitly within composite commands to prevent any messing the commands up.
            if (!cellRangeChangeCommand.IsRedoCommand)
            {
                // The undo push and the report-table column deletion run together inside this
                // scope, which is created with the command's descriptions. This block is reached
                // only when the command is not a redo.
                using (UndoRedoCommandScope scope = new UndoRedoCommandScope(Environment.UndoRedo, command.Description, command.UndoDescription))
                {
                    //Update the inverse Command with the new created Value
                    if (clearCellValues != null)
                    {
                        CellRangeChangeCommand<DeleteRangeCommandValue> inverseCommand = cellRangeChangeCommand.InverseCommand as
                            CellRangeChangeCommand<DeleteRangeCommandValue>;
                        // Records the objects removed by ClearCellObjects in the inverse command,
                        // as RemoveRows does, so that UndoRemoveColumns can restore them.
                        inverseCommand.Value = new DeleteRangeCommandValue(cellRangeChangeCommand.Value.ColumnRowSizes,
                            cellRangeChangeCommand.Value.RangeClearedEventArgs, clearCellValues.Value.DeletedSheetObjects);
                    }

                    AddCommandToUndoStack(command);
                    DeleteReportTableColumns(range);
                }
            }
            IsModified = true;
        }

        /// <summary>
        /// Undoes a row insert by deleting the same range and shifting up. Unlike UndoRemoveRows,
        /// this handler pushes the command onto the undo stack.
        /// </summary>
        private void UndoInsertRows(IChangeCommand command)
        {
            ChartRangeSelector.Restore();

            var cellRangeChangeCommand = command as SimpleCellRangeChangeCommand;
            var rangeToRemove = GetCurrentSelectionFromCommand(cellRangeChangeCommand);
            Renderer.CellRenderer.Selection = rangeToRemove;
            Renderer.CellRenderer.DeleteRange(ShiftType.Up, rangeToRemove);
            AddCommandToUndoStack(command);
            IsModified = true;
        }

        /// <summary>
        /// Mirrors InsertColumns: cells outside tables are deleted by shifting left, then
        /// report-table columns are removed using the full, unsplit range.
        /// </summary>
        private void UndoInsertColumns(IChangeCommand command)
        {
            ChartRangeSelector.Restore();

            var cellRangeChangeCommand = command as SimpleCellRangeChangeCommand;
            var range = cellRangeChangeCommand.Range;
            Renderer.CellRenderer.Selection = range;
            // see CM-32149
            var cellRangeWithoutTables = GetCellRangeWithoutTables(range, false);

            if (cellRangeWithoutTables != null)
            {
                Renderer.CellRenderer.DeleteRange(ShiftType.Left, cellRangeWithoutTables);
            }

            DeleteReportTableColumns(range);
            AddCommandToUndoStack(command);
            IsModified = true;
        }

        /// <summary>
        /// Maps the absolute columns to indices relative to each affected report table. A table is
        /// affected only if it intersects the range and the range starts to the right of the
        /// table's first column. Example: a table with Left 3 and a range spanning columns 5 to 6
        /// gives indices 2 and 3.
        /// </summary>
        private void DeleteReportTableColumns(CellRange rangeToDelete)
        {
            CellRange currentSelection = Renderer.CellRenderer.Selection;

            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                var reportTableObj = sheetObject as IReportTableObject;
                if (reportTableObj != null && reportTableObj.IntersectsWithRange(rangeToDelete) &&
                    rangeToDelete.Left > reportTableObj.Range.Left)
                {
                    int deleteColumnIndex1 = rangeToDelete.Left - reportTableObj.Range.Left;
                    int deleteColumnIndex2 = rangeToDelete.Right - reportTableObj.Range.Left;
                    if (deleteColumnIndex1 >= 0 && deleteColumnIndex1 <= reportTableObj.Range.Right)
                    {
                        if (currentSelection != null)
                        {
                            // During the deletion, the selection is widened to cover the table's
                            // rows from Top to Bottom while keeping the current selection's
                            // columns.
                            Renderer.CellRenderer.Selection = new CellRange(currentSelection.Left, reportTableObj.Range.Top,
                                currentSelection.Right, reportTableObj.Range.Bottom);
                        }
                        for (int index = deleteColumnIndex1; index <= deleteColumnIndex2; index++)
                        {
                            // Each pass deletes at the first index because the following column
                            // moves into that index after a deletion. In the example above, column
                            // 2 is deleted twice.
                            reportTableObj.Table.ReportTable.DeleteColumn(new ColumnSelection((ColumnIndex)deleteColumnIndex1));
                        }
                        reportTableObj.Render();
                    }
                }
            }
            // The original selection is put back after all tables have been processed, even when
            // it was null.
            Renderer.CellRenderer.Selection = currentSelection;
        }

        /// <summary>
        /// Refuses the insert when the inserted height plus the renderer's LastRow would exceed
        /// MaximumRow. Example: LastRow 990, height 20 and MaximumRow 1000 give 1010, so a message
        /// is shown and nothing is inserted, pushed or marked modified. The selection has already
        /// been changed by then.
        /// </summary>
        private void InsertRows(IChangeCommand command)
        {
            ChartRangeSelector.Restore();

            var cellRangeChangeCommand = command as SimpleCellRangeChangeCommand;
            var rangeToInsert = GetCurrentSelectionFromCommand(cellRangeChangeCommand);
            Renderer.CellRenderer.Selection = rangeToInsert;
            if (rangeToInsert.Height + Renderer.LastRow > Renderer.CellRenderer.MaximumRow)
            {
                MessageBox.Show(Properties.Resources.ErrorInsertCells, Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                return;
            }
            Renderer.CellRenderer.InsertRange(ShiftType.Down, rangeToInsert, FixupType.Format);
            AddCommandToUndoStack(command);
            IsModified = true;
        }

        /// <summary>
        /// Applies the same limit to columns, using Range.Width plus LastColumn against
        /// MaximumColumn, before any cells are shifted.
        /// </summary>
        private void InsertColumns(IChangeCommand command)
        {
            ChartRangeSelector.Restore();

            var cellRangeChangeCommand = command as SimpleCellRangeChangeCommand;
            Renderer.CellRenderer.Selection = cellRangeChangeCommand.Range;
            if (cellRangeChangeCommand.Range.Width + Renderer.LastColumn > Renderer.CellRenderer.MaximumColumn)
            {
                MessageBox.Show(Properties.Resources.ErrorInsertCells, Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                return;
            }
            var range = cellRangeChangeCommand.Range;
            // see CM-32149
            var cellRangeWithoutTables = GetCellRangeWithoutTables(range, false);

            if (cellRangeWithoutTables != null)
            {
                Renderer.CellRenderer.InsertRange(ShiftType.Right, cellRangeWithoutTables, FixupType.Format);
            }

            InsertReportTableColumns(range);
            AddCommandToUndoStack(command);
            IsModified = true;
        }

        /// <summary>
        /// Uses the same relative-index mapping as DeleteReportTableColumns. Inserting repeatedly
        /// at the first index adds as many columns as the range is wide; for example, a range
        /// spanning columns 5 to 6 on a table with Left 3 gives two inserts at index 2.
        /// </summary>
        private void InsertReportTableColumns(CellRange rangeToInsert)
        {
            CellRange currentSelection = Renderer.CellRenderer.Selection;

            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                var reportTableObj = sheetObject as IReportTableObject;
                if (reportTableObj != null && reportTableObj.IntersectsWithRange(rangeToInsert) &&
                    rangeToInsert.Left > reportTableObj.Range.Left)
                {
                    int insertColumnIndex1 = rangeToInsert.Left - reportTableObj.Range.Left;
                    int insertColumnIndex2 = rangeToInsert.Right - reportTableObj.Range.Left;
                    if (insertColumnIndex1 >= 0 && insertColumnIndex1 <= reportTableObj.Range.Right)
                    {
                        if (currentSelection != null)
                        {
                            Renderer.CellRenderer.Selection = new CellRange(currentSelection.Left, reportTableObj.Range.Top,
                                currentSelection.Right, reportTableObj.Range.Bottom);
                        }
                        for (int index = insertColumnIndex1; index <= insertColumnIndex2; index++)
                        {
                            reportTableObj.Table.ReportTable.InsertColumn(insertColumnIndex1);
                        }
                        reportTableObj.Render();
                    }
                }
            }
            Renderer.CellRenderer.Selection = currentSelection;
        }

        #endregion

        #region Report Formula

        /// <summary>
        /// Value must be a SheetObjectCommandValue. When its ID is no longer in the collection,
        /// nothing is deleted, yet the sheet is still marked modified and the command is still
        /// pushed.
        /// </summary>
        private void RemoveReportFormula(IChangeCommand command)
        {
            var cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
            var value = cellRangeChangeCommand.Value as SheetObjectCommandValue;
            if (SheetObjectCollection.Contains(value.ObjectId))
            {
                DeleteObject(SheetObjectCollection[value.ObjectId]);
                HighlightLinkingObjects();
            }
            IsModified = true;
            AddCommandToUndoStack(command);
        }

        /// <summary>
        /// On first execution, Value is a ReportFormulaCommandValue: a new object is built from the
        /// formula, the number format is applied only when it is non-empty, and the fixed channel
        /// and component are copied. On replay, Value is a SheetObjectCommandValue: the existing
        /// object is shifted for overlying report table rows and reinserted.
        /// </summary>
        private void InsertReportFormula(IChangeCommand command)
        {
            var cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
            Renderer.CellRenderer.Selection = GetCurrentSelectionFromCommand(cellRangeChangeCommand);
            var rptFormulaValue = cellRangeChangeCommand.Value as SheetObjectCommandValue;
            IReportFormulaObject reportFormulaObj = null;
            if (rptFormulaValue == null)
            {
                var value = cellRangeChangeCommand.Value as ReportFormulaCommandValue;
                if (value != null)
                {
                    reportFormulaObj = AddReportFormulaObject(value.Formula);
                    if (!String.IsNullOrEmpty(value.NumberFormat))
                    {
                        reportFormulaObj.Renderer.NumberFormat = value.NumberFormat;
                    }

                    reportFormulaObj.FixedChannel = value.FixedChannel;
                    reportFormulaObj.FixedComponent = value.FixedComponent;
                }
            }
            else
            {
                reportFormulaObj = rptFormulaValue.SheetObject as IReportFormulaObject;
                AdjustSheetObjectWithOverlyingReportTableRows(reportFormulaObj, cellRangeChangeCommand.NumberOfOverlyingReportTableRows, false);
                InsertCellObject(reportFormulaObj, InsertObjectOperationType.RedoUndoOperation);
            }
            reportFormulaObj.Render();
            reportFormulaObj.Select(SelectionType.Click);
            HighlightLinkingObjects();
            // The status string tells listeners that the selected cell object has changed to the
            // formula just selected.
            NotifyStatusChanged("CellObjectSelectionChanged");

            // After the first execution, Value and InverseValue are replaced by a wrapper around
            // the created object. Later replays then take the reinsert branch, and
            // RemoveReportFormula can find the object by its ID.
            if (rptFormulaValue == null)
            {
                rptFormulaValue = new SheetObjectCommandValue(reportFormulaObj);
                cellRangeChangeCommand.Value = rptFormulaValue;
                cellRangeChangeCommand.InverseValue = rptFormulaValue;
            }
            IsModified = true;
            AddCommandToUndoStack(command);
        }

        /// <summary>
        /// The table's range is read before DeleteObject runs and is then deleted with an upward
        /// shift, which removes the rows the table occupied. For an object that is not a report
        /// table, clearRange stays null and no cells are deleted.
        /// </summary>
        private void RemoveReportTable(IChangeCommand command)
        {
            var cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
            var value = cellRangeChangeCommand.Value as SheetObjectCommandValue;
            if (SheetObjectCollection.Contains(value.ObjectId))
            {
                ISheetObject sheetObject = SheetObjectCollection[value.ObjectId];
                var reportTableObj = sheetObject as IReportTableObject;
                CellRange clearRange = null;
                if (reportTableObj != null)
                {
                    clearRange = reportTableObj.Range;
                }
                DeleteObject(reportTableObj);
                if (clearRange != null)
                {
                    Renderer.CellRenderer.DeleteRange(ShiftType.Up, clearRange);
                }
                HighlightLinkingObjects();
            }
            IsModified = true;
            AddCommandToUndoStack(command);
        }
        #endregion

        #endregion
    }
}
