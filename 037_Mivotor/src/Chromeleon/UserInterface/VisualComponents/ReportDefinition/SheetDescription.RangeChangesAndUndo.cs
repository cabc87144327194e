/*
 * Keeps the sheet's own objects (cell objects, graphical objects and report tables) in step with
 * edits the spreadsheet renderer makes to cell ranges: moves, fills, clears and object removals,
 * plus the undo of clears and removals. Most handlers first return unless this sheet's Renderer is
 * the workbook's current sheet, then change SheetObjectCollection, build or push an undo command,
 * set IsModified and send formula or status notifications. Move and fill can veto the renderer's
 * edit by setting Cancel on the event args. Report table row counts and table-free sub-ranges are
 * computed here to adjust ranges around report tables.
 */
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    internal partial class SheetDescription
    {
        /// <summary>
        /// Handles a dragged range: cell objects lying fully inside StartRange are moved by the
        /// offset to EndRange (or copied when CopyFlag is set), while all other cell objects act as
        /// fixed obstacles. The move is vetoed through e.Cancel when a candidate cannot move or a
        /// non-moving object overlaps the destination, and the renderer's own move is then
        /// reversed.
        /// </summary>
        private void MoveCellObjects(RangeMovedEventArgs e)
        {
            // Only the sheet shown in the workbook reacts to renderer events; for any other sheet
            // the event is ignored.
            if (Renderer != Renderer.Workbook.CurrentSheet)
            {
                return;
            }
            IList<ICellObject> cellObjects = new List<ICellObject>();
            // Objects not fully inside the start range stay put; TryMove gets this list so it can
            // check the moved objects against them.
            IList<ICellObject> objectsToStay = new List<ICellObject>();
            IList<ICellObject> movedObjects = new List<ICellObject>();
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                if (sheetObject is ICellObject cellObject)
                {
                    cellObjects.Add(cellObject);
                    if (!cellObject.IsIncludedByRange(e.StartRange))
                    {
                        objectsToStay.Add(cellObject);
                    }
                }
            }
            ICellObject copiedObject;
            IChangeCommand command;
            {
                IList<ICellObject> successfullyMovedObjects = new List<ICellObject>();
                // The offset is the shift between the two ranges, e.g. StartRange.Left 2 and
                // EndRange.Left 5 give deltaX 3, three columns to the right.
                int deltaX = e.EndRange.Left - e.StartRange.Left;
                {
                    int deltaY = e.EndRange.Top - e.StartRange.Top;
                    foreach (ICellObject candidate in cellObjects)
                    {
                        if (candidate.IsIncludedByRange(e.StartRange))
                        {
                            // Nothing is moved yet; Move is called in the second loop only after
                            // every candidate passed, so one failure leaves all objects where they
                            // were and the blocking object is selected.
                            if (!candidate.TryMove(deltaX, deltaY, objectsToStay))
                            {
                                e.Cancel = true;
                                candidate.Select(SelectionType.Replace);
                                break;
                            }
                            successfullyMovedObjects.Add(candidate);
                        }
                        else if (candidate.IntersectsWithRange(e.EndRange))
                        {
                            // A non-moving object that overlaps the destination blocks the move;
                            // the loop does not break here, so later candidates are still checked.
                            e.Cancel = true;
                            movedObjects.Add(candidate);
                        }
                    }
                    if (!e.Cancel)
                    {
                        foreach (ICellObject successfullyMovedObject in successfullyMovedObjects)
                        {
                            // With CopyFlag the original stays and a shifted clone is inserted as
                            // a new object; otherwise the original itself is shifted.
                            if (e.CopyFlag)
                            {
                                copiedObject = successfullyMovedObject.Clone() as ICellObject;
                                copiedObject.Move(e.EndRange.Left - e.StartRange.Left, e.EndRange.Top - e.StartRange.Top);
                                InsertSheetObject(copiedObject, SheetDescription.InsertObjectOperationType.MakeCopyOperation);
                                movedObjects.Add(copiedObject);
                            }
                            else
                            {
                                successfullyMovedObject.Move(e.EndRange.Left - e.StartRange.Left, e.EndRange.Top - e.StartRange.Top);
                                movedObjects.Add(successfullyMovedObject);
                            }
                        }
                        // Without an Environment nothing is rendered, no undo command is recorded
                        // and IsModified is not set, but the formula notifications below are still
                        // sent.
                        if (Environment != null)
                        {
                            foreach (ICellObject objectToRender in movedObjects)
                            {
                                objectToRender.Render();
                            }
                            command = CreateMoveRangeCommand(e);
                            AddCommandToUndoStack(command);
                            IsModified = true;
                        }
                        // A copy leaves the source cells in place, so only a real move reports the
                        // source formulas as deleted.
                        if (!e.CopyFlag)
                        {
                            NotifySpreadsheetFormulasDeleted(e.StartRange);
                        }
                        NotifySpreadsheetFormulasChanged(e.EndRange);
                        m_Parent.NotifyFormulaSelectionChanged();
                        return;
                    }
                    // The renderer has already moved the cells, so they are moved back; the flag
                    // is cleared around the call so this move-back is not handled as a new user
                    // move.
                    m_HandleRangeMovedEvent = false;
                    m_SheetRenderer.CellRenderer.MoveRange(e.EndRange, e.StartRange);
                    m_HandleRangeMovedEvent = true;
                }
            }
        }

        /// <summary>
        /// Vetoes a fill whose target range holds a cell object, or partly overlaps one without
        /// lying entirely inside that object's range; because &amp;&amp; binds tighter than ||, a
        /// fill contained in a single object's range is allowed. Each blocking object is selected
        /// with Replace, so the last one found ends up selected, and on cancel every cell object is
        /// re-rendered; otherwise a fill command goes to the undo stack.
        /// </summary>
        private void FillCellObjects(RangeFilledEventArgs e)
        {
            if (Renderer != Renderer.Workbook.CurrentSheet)
            {
                return;
            }
            IList<ICellObject> allCellObjects = new List<ICellObject>();
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                if (sheetObject is ICellObject cellObject)
                {
                    if (cellObject.IsIncludedByRange(e.EndRange) || cellObject.IntersectsWithRange(e.EndRange) && !e.EndRange.IsIncludedBy(cellObject.Range))
                    {
                        e.Cancel = true;
                        cellObject.Select(SelectionType.Replace);
                    }
                    allCellObjects.Add(cellObject);
                }
            }
            if (e.Cancel)
            {
                foreach (ICellObject item in allCellObjects)
                {
                    item.Render();
                }
                return;
            }
            if (Environment != null)
            {
                IChangeCommand command = CreateFillRangeCommand(e);
                AddCommandToUndoStack(command);
                NotifySpreadsheetFormulasChanged(e.EndRange);
                IsModified = true;
            }
        }

        /// <summary>
        /// When the clear option includes Values, deletes the cell objects lying fully inside the
        /// cleared range, unlinking their link sources first, and re-renders those that only
        /// overlap it; report tables are re-rendered only when renderReportTables is true. The
        /// returned clear command carries the event args and snapshots of the deleted objects for
        /// UndoClear; it is returned to the caller rather than pushed here, and null is returned
        /// for a sheet that is not current.
        /// </summary>
        private IChangeCommand ClearCellObjects(RangeClearedEventArgs e, bool renderReportTables)
        {
            if (Renderer != Renderer.Workbook.CurrentSheet)
            {
                return null;
            }
            IList<SheetObjectCommandValue> deletedObjects = new List<SheetObjectCommandValue>();
            if ((e.ClearOption & ClearOption.Values) == ClearOption.Values)
            {
                IEnumerator<ISheetObject> enumerator = SheetObjectCollection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is ICellObject cellObject)
                    {
                        if (cellObject.IsIncludedByRange(e.ClearedRange))
                        {
                            // The snapshot is taken before DeleteObject so the object can be
                            // reinserted by UndoClear.
                            deletedObjects.Add(new SheetObjectCommandValue(cellObject));
                            if (cellObject.LinkSourceObject != null)
                            {
                                RemoveLinkToSource(cellObject.LinkSourceObject);
                            }
                            DeleteObject(cellObject, false, true, false);
                            // DeleteObject changes the collection, so enumeration restarts from
                            // the beginning; objects already passed are visited again and
                            // overlapping ones may be rendered again.
                            enumerator = SheetObjectCollection.GetEnumerator();
                        }
                        else if (cellObject.IntersectsWithRange(e.ClearedRange) && (!(cellObject is IReportTableObject) || renderReportTables))
                        {
                            cellObject.Render();
                        }
                    }
                }
                if (deletedObjects.Count > 0)
                {
                    NotifyStatusChanged("SheetObjectRemoved");
                }
            }
            // Formula deletion is reported even when the clear option does not include Values.
            NotifySpreadsheetFormulasDeleted(e.ClearedRange);
            IChangeCommand result = CreateClearRangeCommand(new ClearRangeCommandValue(e, deletedObjects));
            IsModified = true;
            return result;
        }

        /// <summary>
        /// Removes the graphical objects whose Id is listed in e.RemovedObjects, first clearing
        /// every link that points to them, and returns a command with their snapshots for
        /// UndoRemoveGraphicalObjects. Objects are gathered before deleting so the collection is
        /// not changed while it is enumerated. The command, IsModified and the status notification
        /// happen even when no object matched.
        /// </summary>
        private IChangeCommand RemoveGraphicalObjects(ObjectRemovedEventArgs e, bool removeFromRenderer)
        {
            if (Renderer != Renderer.Workbook.CurrentSheet)
            {
                return null;
            }
            IList<IGraphicalObject> objects = new List<IGraphicalObject>();
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                if (sheetObject is IGraphicalObject graphicalObject && e.RemovedObjects.Contains(graphicalObject.Id))
                {
                    if (graphicalObject.LinkSourceObject != null)
                    {
                        RemoveLinkToSource(graphicalObject.LinkSourceObject);
                    }
                    objects.Add(graphicalObject);
                }
            }
            {
                IList<SheetObjectCommandValue> deletedObjects = new List<SheetObjectCommandValue>();
                if (objects.Count > 0)
                {
                    foreach (IGraphicalObject item in objects)
                    {
                        deletedObjects.Add(new SheetObjectCommandValue(item));
                        DeleteObject(item, removeFromRenderer, true, removeFromRenderer);
                    }
                }
                {
                    IChangeCommand result = CreateRemoveGraphicalObjectCommand(deletedObjects);
                    IsModified = true;
                    NotifyStatusChanged("SheetObjectRemoved");
                    HasExternalReferences = CheckIfSheetHasExternalReferences();
                    return result;
                }
            }
        }

        /// <summary>
        /// Scans every sheet of the parent and, for each link setting whose LinkedSourceId equals
        /// the source's Id, runs a change-link-source command with an empty new source id. The
        /// command runs only when the target answers Yes to MayExecute; other targets keep their
        /// link.
        /// </summary>
        private void RemoveLinkToSource(ILinkSource linkSource)
        {
            foreach (ISheetDescription sheet in Parent.SheetCollection)
            {
                foreach (ISheetObject sheetObject in sheet.SheetObjectCollection)
                {
                    ILinkTarget linkTargetObject = sheetObject.LinkTargetObject;
                    if (linkTargetObject == null)
                    {
                        continue;
                    }
                    foreach (ILinkSettings linkSettings in linkTargetObject.LinkSettingsCollection)
                    {
                        if (linkSettings.LinkedSourceId == linkSource.Id)
                        {
                            IChangeCommand command = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LinkSettingsCommands.CreateChangeLinkSourceCommand(linkSettings.LinkSourceType, linkSettings.LinkedSourceId, string.Empty);
                            if (linkTargetObject.MayExecute(command) == MayExecuteResult.Yes)
                            {
                                linkTargetObject.Execute(command);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverses RemoveGraphicalObjects by reinserting each stored graphical object as an
        /// undo/redo insert and rendering it; entries that are not graphical objects are skipped.
        /// External references are rechecked only when a chart object came back, and the selection
        /// status is sent only for a non-empty list.
        /// </summary>
        private void UndoRemoveGraphicalObjects(IList<SheetObjectCommandValue> deletedSheetObjects)
        {
            if (Renderer != Renderer.Workbook.CurrentSheet)
            {
                return;
            }
            bool sheetHasExternalReferences = false;
            foreach (SheetObjectCommandValue deletedSheetObject in deletedSheetObjects)
            {
                if (deletedSheetObject.SheetObject is IGraphicalObject graphicalObject)
                {
                    InsertGraphicalObject(graphicalObject, SheetDescription.InsertObjectOperationType.RedoUndoOperation);
                    graphicalObject.Render();
                    if (graphicalObject is IChartObject)
                    {
                        sheetHasExternalReferences = true;
                    }
                }
            }
            HighlightLinkingObjects();
            if (sheetHasExternalReferences)
            {
                HasExternalReferences = CheckIfSheetHasExternalReferences();
            }
            if (deletedSheetObjects.Count > 0)
            {
                NotifyStatusChanged("GraphicalObjectSelectionChanged");
            }
        }

        /// <summary>
        /// Reverses ClearCellObjects: selects the cleared range, restores the saved cell contents
        /// and reinserts the deleted cell objects. Both ranges are shifted by
        /// numOfOverlyingTableRows through AdjustCellRangeWithOverlyingReportTableRows, so restored
        /// cells line up with rows added or removed by report tables above them.
        /// </summary>
        private void UndoClear(ClearRangeCommandValue deleteRangeCommandValue, int? numOfOverlyingTableRows)
        {
            if (Renderer != Renderer.Workbook.CurrentSheet)
            {
                return;
            }
            CellRange range = AdjustCellRangeWithOverlyingReportTableRows(deleteRangeCommandValue.RangeClearedEventArgs.ClearedRange, numOfOverlyingTableRows);
            Renderer.CellRenderer.Selection = range;
            if (deleteRangeCommandValue.RangeClearedEventArgs.ClearedCellRangeContent != null)
            {
                CellRangeContent cellRangeContent = deleteRangeCommandValue.RangeClearedEventArgs.ClearedCellRangeContent;
                Renderer.CellRenderer.RestoreCellContents(cellRangeContent, AdjustCellRangeWithOverlyingReportTableRows(cellRangeContent.Range, numOfOverlyingTableRows));
            }
            foreach (SheetObjectCommandValue deletedSheetObject in deleteRangeCommandValue.DeletedSheetObjects)
            {
                if (deletedSheetObject.SheetObject is ICellObject cellObject)
                {
                    InsertCellObject(cellObject, SheetDescription.InsertObjectOperationType.RedoUndoOperation);
                    cellObject.Render();
                    // Formula check objects report their incorrect formulas only when a parent
                    // exists and asks for formula change notifications.
                    if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification && cellObject is IFormulaCheckObject formulaCheckObject)
                    {
                        NotifyFormulasChanged(cellObject, formulaCheckObject.GetIncorrectFormulas());
                    }
                }
            }
            HasExternalReferences = CheckIfSheetHasExternalReferences();
            HighlightLinkingObjects();
            ResetReferencedSheets();
            NotifySpreadsheetFormulasChanged(range);
            NotifyStatusChanged("CurrentCellChanged");
        }

        /// <summary>
        /// Pushes a command only when the parent allows it (a ReportDefinition with
        /// AddCommandsToUndoStack false blocks it), an Environment and command target exist, and an
        /// undo stack is active; otherwise the command is dropped without notice.
        /// </summary>
        private void AddCommandToUndoStack(IChangeCommand command)
        {
            if (Parent is ReportDefinition { AddCommandsToUndoStack: false })
            {
                return;
            }
            if (Environment != null && UndoRedoChangeCommandTarget != null && !string.IsNullOrEmpty(Environment.UndoRedo.ActiveStackId))
            {
                Environment.UndoRedo.AddCommand(command, UndoRedoChangeCommandTarget);
            }
        }

        /// <summary>
        /// Sums ReportTable.NumberOfRows for report tables that lie entirely above range.Top, plus
        /// tables that intersect the range without the range covering the whole table, unless
        /// ignoreIntersection is true. A null range gives null and a sheet without report tables
        /// gives 0. Example: a table on rows 2 to 4 with 10 report rows and a range starting at row
        /// 8 has Bottom 4 &lt; 8 and no intersection, so 10 is added; a table lying fully inside
        /// the range is not counted.
        /// </summary>
        internal int? GetNumberOfReportTableRowsAboveRow(CellRange range, bool ignoreIntersection = false)
        {
            if (range == null)
            {
                return null;
            }
            var numOfOverlyingTableRows = 0;
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                if (!(sheetObject is IReportTableObject reportTableObject))
                {
                    continue;
                }
                CellRange intersection = reportTableObject.Range.Intersect(range);
                // Tables that are neither entirely above the range nor intersecting it are
                // skipped.
                if (!(reportTableObject.Range.Bottom < range.Top) && intersection == null)
                {
                    continue;
                }
                if (intersection != null)
                {
                    if (!ignoreIntersection && !intersection.Equals(reportTableObject.Range))
                    {
                        numOfOverlyingTableRows += reportTableObject.Table.ReportTable.NumberOfRows;
                    }
                }
                else
                {
                    numOfOverlyingTableRows += reportTableObject.Table.ReportTable.NumberOfRows;
                }
            }
            return numOfOverlyingTableRows;
        }

        /// <summary>
        /// Shows status text only for a single cell with no sub-ranges: its spreadsheet formula if
        /// it has one, else the content of the selected report table at that cell, or the localized
        /// formula of a selected formula object. In every other case the empty text clears the
        /// status bar.
        /// </summary>
        private void UpdateStatusBar(CellRange curSelection)
        {
            if (Environment != null && Environment.FrameControls.StatusBar.HasStatusBar)
            {
                string statusText = string.Empty;
                if (curSelection != null && curSelection.Height == 1 && curSelection.Width == 1 && curSelection.NumberOfSubRanges == 0)
                {
                    string excelFormula = Renderer.CellRenderer.GetFormula(curSelection.Top, curSelection.Left);
                    if (!string.IsNullOrEmpty(excelFormula))
                    {
                        statusText = string.Format(CultureInfo.CurrentCulture, Resources.ExcelFormula, excelFormula);
                    }
                    else
                    {
                        IList<ISheetObject> selection = SelectedSheetObjects;
                        if (selection.Count == 1 && selection[0] is IReportTableObject table)
                        {
                            // Offsets are relative to the table's top-left cell, e.g. cell column
                            // 5 row 7 in a table starting at column 3 row 4 reads
                            // GetCellContent(3, 2), row offset first.
                            int deltaX = curSelection.Left - table.Range.Left;
                            int deltaY = curSelection.Top - table.Range.Top;
                            statusText = table.Table.ReportTable.GetCellContent(deltaY, deltaX);
                        }
                        if (selection.Count == 1 && selection[0] is IReportFormulaObject formulaObject)
                        {
                            statusText = FormulaLocalizer.GetLocalizedFormula(formulaObject.Formula);
                        }
                    }
                }
                Environment.FrameControls.StatusBar.Text = statusText;
            }
        }

        /// <summary>
        /// Cuts curSelection into full-width horizontal bands that skip the rows of report tables
        /// intersecting it, and joins the bands into one multi-part CellRange, or null when nothing
        /// is left. extendReportTableWidth widens each table by one column, capped at
        /// MaximumColumn. Bands follow the order tables appear in SheetObjectCollection: a
        /// selection on rows 0 to 20 with a table on rows 5 to 9 gives bands 0 to 4 and 10 to 20.
        /// </summary>
        private CellRange GetCellRangeWithoutTables(CellRange curSelection, bool extendReportTableWidth)
        {
            IList<CellRange> tableRanges = new List<CellRange>();
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                if (!(sheetObject is IReportTableObject reportTableObject))
                {
                    continue;
                }
                var tableRange = reportTableObject.Range;
                if (extendReportTableWidth)
                {
                    tableRange = new CellRange(tableRange.Left, tableRange.Top, Math.Min(tableRange.Right + 1, Renderer.CellRenderer.MaximumColumn), tableRange.Bottom);
                }
                CellRange intersection = tableRange.Intersect(curSelection);
                // A table counts only when it overlaps the selection and the selection's right
                // edge lies past the table's left column.
                if (intersection != null && curSelection.Right > tableRange.Left)
                {
                    tableRanges.Add(tableRange);
                }
            }
            IList<CellRange> ranges = new List<CellRange>();
            {
                var prevBottom = curSelection.Top;
                foreach (CellRange range in tableRanges)
                {
                    // No band is added above a table that starts at row 0 or starts at or above
                    // the end of the previous table.
                    if (range.Top - 1 >= 0 && range.Top > prevBottom)
                    {
                        ranges.Add(new CellRange(curSelection.Left, prevBottom, curSelection.Right, range.Top - 1));
                    }
                    prevBottom = range.Bottom + 1;
                }
                // Check if the last table range reaches curSelection bottom
                if (prevBottom <= curSelection.Bottom)
                {
                    ranges.Add(new CellRange(curSelection.Left, prevBottom, curSelection.Right, curSelection.Bottom));
                }
                if (ranges.Count > 0)
                {
                    return new CellRange(ranges);
                }
                return null;
            }
        }

        /// <summary>
        /// Deletes graphical objects whose Id the graphical object renderer no longer lists, so the
        /// sheet's collection matches what is drawn. It runs only for the parent's current sheet,
        /// and objects are gathered first so the collection is not changed while it is enumerated.
        /// </summary>
        public void CleanupMissingGraphicalObjects()
        {
            if (this != Parent.CurrentSheet)
            {
                return;
            }
            IList<string> objectIDs = Renderer.GraphicalObjectRenderer.GetAllObjects();
            IList<IGraphicalObject> graphicalObjectsToRemove = new List<IGraphicalObject>();
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                if (sheetObject is IGraphicalObject graphicalObject && !objectIDs.Contains(graphicalObject.Id))
                {
                    graphicalObjectsToRemove.Add(graphicalObject);
                }
            }
            foreach (IGraphicalObject objectToRemove in graphicalObjectsToRemove)
            {
                DeleteObject(objectToRemove, false, false, false);
            }
        }
    }
}
