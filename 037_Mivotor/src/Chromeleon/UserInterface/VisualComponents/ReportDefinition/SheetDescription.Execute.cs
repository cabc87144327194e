/*
 * Dispatches sheet change commands to handler methods by their string id, and decides whether cell
 * objects may be inserted and whether rows may be inserted or deleted, given the report tables and
 * report formulas already on the sheet. Execute sets m_AddCommandToUndoStackByEventHandlers to
 * false on entry and back to true after dispatch, so any code reading that flag during a handler
 * sees false. Some branches push their own undo commands through AddCommandToUndoStack and set
 * IsModified, while others leave that to the handler they call. The permission checks walk
 * SheetObjectCollection and compare each cell object with the selection, or with each of its
 * sub-ranges. Before comparing, they widen the selection to full rows, from the renderer's minimum
 * column to its maximum column.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    using Mivotor.Chromeleon.CommonControls.FormulaManager;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
    using Mivotor.Common.Controls;
    using Mivotor.Common.Controls.SpreadsheetControl;
    using Mivotor.Common.LogicUtil.Commands;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Serialization.Cm6Legacy;

    using Res = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources;
    using VerticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment;

    partial class SheetDescription : ISheetDescription
    {
        /// <summary>
        /// Routes the command by comparing CommandId with string.Equals, which is exact and
        /// case-sensitive, in a fixed order where the first match wins. An id that matches no
        /// branch changes nothing, except that ShowActiveCell still runs at the end. Order matters
        /// for the prefix tests: FormatApplyAutoFormatTable and FormatApplyTableFormat are tested
        /// before the StartsWith("Format") branch, so the generic format path never receives them.
        /// </summary>
        public void Execute(IChangeCommand command)
        {
            // Cleared before the disposed check and restored only at the end of the method, so the
            // flag reads false while any handler below runs.
            m_AddCommandToUndoStackByEventHandlers = false;
            // A disposed instance throws ObjectDisposedException. The sheet name is the object
            // name, and the message is formatted with the current culture and names this method.
            if (m_Disposed)
            {
                // Don't execute anymore if the SheetDescription instance was disposed.
                throw new ObjectDisposedException(
                    m_SheetName,
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Res.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT,
                        "SheetDescription.Execute"));
            }

            #region SheetObject

            // Sheet-object handlers receive the whole command and unpack its payload themselves;
            // this method does not push undo entries or set IsModified for them.
            if (command.CommandId.Equals("SheetInsertImage"))
            {
                this.InsertImage(command);
            }
            else if (command.CommandId.Equals("SheetRemoveImage"))
            {
                this.RemoveImage(command);
            }
            else if (command.CommandId.Equals("SheetInsertShape"))
            {
                this.InsertShape(command);
            }
            else if (command.CommandId.Equals("SheetRemoveShape"))
            {
                this.RemoveShape(command);
            }
            else if (command.CommandId.Equals("SheetInsertPlot"))
            {
                this.InsertPlot(command);
            }
            else if (command.CommandId.Equals("SheetInsertPlotObject"))
            {
                this.InsertPlotObject(command);
            }
            else if (command.CommandId.Equals("SheetInsertTrendPlot"))
            {
                // The trend plot id is handled by InsertResultChart, not by InsertPlot.
                this.InsertResultChart(command);
            }
            else if (command.CommandId.Equals("SheetRemovePlot"))
            {
                this.RemovePlot(command);
            }
            else if (command.CommandId.Equals("SheetInsertReportTable"))
            {
                this.InsertReportTable(command);
            }
            else if (command.CommandId.Equals("SheetInsertReportTableObject"))
            {
                this.InsertReportTableObject(command);
            }
            else if (command.CommandId.Equals("SheetRemoveReportTable"))
            {
                this.RemoveReportTable(command);
            }
            else if (command.CommandId.Equals("SheetInsertReportFormula"))
            {
                this.InsertReportFormula(command);
            }
            else if (command.CommandId.Equals("SheetRemoveReportFormula"))
            {
                this.RemoveReportFormula(command);
            }
            else if (command.CommandId.Equals("SheetInsertChart"))
            {
                this.InsertChart(command);
            }
            else if (command.CommandId.Equals("SheetInsertColumns"))
            {
                // Inserting and removing rows or columns each have a separate undo id with its own
                // handler, so undo of these operations also arrives here as an ordinary command.
                this.InsertColumns(command);
            }
            else if (command.CommandId.Equals("SheetInsertRows"))
            {
                this.InsertRows(command);
            }
            else if (command.CommandId.Equals("SheetUndoInsertColumns"))
            {
                this.UndoInsertColumns(command);
            }
            else if (command.CommandId.Equals("SheetUndoInsertRows"))
            {
                this.UndoInsertRows(command);
            }
            else if (command.CommandId.Equals("SheetRemoveColumns"))
            {
                this.RemoveColumns(command);
            }
            else if (command.CommandId.Equals("SheetRemoveRows"))
            {
                this.RemoveRows(command);
            }
            else if (command.CommandId.Equals("SheetUndoRemoveRows"))
            {
                this.UndoRemoveRows(command);
            }
            else if (command.CommandId.Equals("SheetUndoRemoveColumns"))
            {
                this.UndoRemoveColumns(command);
            }
            else if (command.CommandId.Equals("SheetSetSelection"))
            {
                // Selection, row height, column width and auto-fit are each forwarded unchanged;
                // any undo recording is up to the called handler.
                this.SetSelection(command);
            }
            else if (command.CommandId.Equals("SheetRowHeight"))
            {
                this.SetRowHeight(command);
            }
            else if (command.CommandId.Equals("SheetColumnWidth"))
            {
                this.SetColumnWidth(command);
            }
            else if (command.CommandId.Equals("SheetDefaultColumnWidth"))
            {
                this.SetDefaultColumnWidth(command);
            }
            else if (command.CommandId.Equals("SheetAutoFitColumnWidth"))
            {
                this.SetAutoFitColumnWidth(command);
            }
            else if (command.CommandId.Equals("SheetAutoFitRowHeight"))
            {
                this.SetAutoFitRowHeight(command);
            }
            else if (command.CommandId.Equals("SheetSort"))
            {
                this.Sort(command);
            }
            else if (command.CommandId.Equals("SheetClear"))
            {
                this.Clear(command);
            }
            else if (command.CommandId.Equals("SheetUndoClear"))
            {
                this.UndoClear(command);
            }
            else if (command.CommandId.Equals("SheetRemoveGraphicalObject"))
            {
                this.RemoveGraphicalObject(command);
            }
            else if (command.CommandId.Equals("SheetUndoRemoveGraphicalObject"))
            {
                this.UndoRemoveGraphicalObject(command);
            }
            else if (command.CommandId.Equals("SheetRenameSheet"))
            {
                // Rename, show/hide of rows and columns, cell value changes, moves and fills are
                // plain forwards with the full command.
                this.RenameSheet(command);
            }
            else if (command.CommandId.Equals("SheetShowRows"))
            {
                this.ShowRows(command);
            }
            else if (command.CommandId.Equals("SheetHideRows"))
            {
                this.HideRows(command);
            }
            else if (command.CommandId.Equals("SheetShowColumns"))
            {
                this.ShowColumns(command);
            }
            else if (command.CommandId.Equals("SheetHideColumns"))
            {
                this.HideColumns(command);
            }
            else if (command.CommandId.Equals("SheetChangeCellValue"))
            {
                this.ChangeCellValue(command);
            }
            else if (command.CommandId.Equals("SheetMoveRange"))
            {
                this.MoveRange(command);
            }
            else if (command.CommandId.Equals("SheetFillRange"))
            {
                this.FillRange(command);
            }
            else if (command.CommandId.Equals("SheetApplySelectedReportTableColumnsToChart"))
            {
                // Runs only when the parent has an environment; with a null environment this
                // branch does nothing at all.
                if (this.Parent.Environment != null)
                {
                    // Reads context data stored under this key; nothing here uses the returned
                    // value or changes the sheet.
                    this.Parent.Environment.Context.GetOtherData("SelectedReportTableColumnsInPrinterLayout");
                }
            }
            #endregion

            #region Copy, Cut, Paste
            else if (command.CommandId.Equals("SheetCopy"))
            {
                // Copy is the only clipboard handler called without the command, since it takes no
                // payload.
                this.Copy();
            }
            else if (command.CommandId.Equals("SheetCut"))
            {
                this.Cut(command);
            }
            else if (command.CommandId.Equals("SheetPaste"))
            {
                this.Paste(command);
            }
            else if (command.CommandId.Equals("SheetUndoPaste"))
            {
                // Paste and paint-format have dedicated undo ids, handled like any other command.
                this.UndoPaste(command);
            }
            else if (command.CommandId.Equals("SheetPaintFormat"))
            {
                this.PaintFormat(command);
            }
            else if (command.CommandId.Equals("SheetUndoPaintFormat"))
            {
                this.UndoPaintFormat(command);
            }
            #endregion

            #region Main: GraphicalObject
            else if (command.CommandId.Equals("SheetMakeSameHeightOfGraphicalObjects"))
            {
                // The selected objects' cell ranges are captured before and after the resize, and
                // the pair is pushed as one undo command. Capturing only after MakeSameHeight
                // would give equal old and new values, and undo would have nothing to restore.
                var oldValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.MakeSameHeight();
                var newValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.AddCommandToUndoStack(
                    CreateChangeGraphicalObjectCellRange(oldValue, newValue, Res.ResizeObjectsCommandValue));
                this.IsModified = true;
            }
            else if (command.CommandId.Equals("SheetMakeSameSizeOfGraphicalObjects"))
            {
                // Same before/after snapshot pattern as the height branch, with the same resize
                // description for the undo entry.
                var oldValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.MakeSameSize();
                var newValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.AddCommandToUndoStack(
                    CreateChangeGraphicalObjectCellRange(oldValue, newValue, Res.ResizeObjectsCommandValue));
                this.IsModified = true;
            }
            else if (command.CommandId.Equals("SheetMakeSameWidthOfGraphicalObjects"))
            {
                // Same snapshot pattern for width. All three resize branches mark the sheet
                // modified only after the undo entry is pushed.
                var oldValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.MakeSameWidth();
                var newValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.AddCommandToUndoStack(
                    CreateChangeGraphicalObjectCellRange(oldValue, newValue, Res.ResizeObjectsCommandValue));
                this.IsModified = true;
            }
            else if (command.CommandId.Equals("SheetHorizontalAlignmentOfGraphicalObjects"))
            {
                // Cast with as, so a command of any other generic type gives null here and reading
                // Value throws NullReferenceException. Value carries the HorizontalAlignment
                // passed to ArrangeHorizontally, and the undo entry uses the move description
                // rather than the resize one.
                var objects = command as ChangeCommand<HorizontalAlignment, IList<Point>>;
                var oldValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.ArrangeHorizontally(objects.Value);
                var newValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.AddCommandToUndoStack(
                    CreateChangeGraphicalObjectCellRange(oldValue, newValue, Res.MoveObjectsCommandValue));
                this.IsModified = true;
            }
            else if (command.CommandId.Equals("SheetVerticalAlignmentOfGraphicalObjects"))
            {
                // VerticalAlignment here is the System.Windows.Forms.VisualStyles type chosen by
                // the using alias at the top, matching the payload type of this command.
                var objects = command as ChangeCommand<VerticalAlignment, IList<Point>>;
                var oldValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.ArrangeVertically(objects.Value);
                var newValue = this.GetCellRangeOfSelectedGraphicalObjects();
                this.AddCommandToUndoStack(
                    CreateChangeGraphicalObjectCellRange(oldValue, newValue, Res.MoveObjectsCommandValue));
                this.IsModified = true;
            }
            else if (command.CommandId.Equals("SheetResizeGraphicalObject") ||
                     command.CommandId.Equals("SheetMoveGraphicalObject"))
            {
                // Resize and move share one branch because both only assign a stored cell range to
                // the named object. A name missing from the collection is ignored, and this branch
                // pushes no undo entry and leaves IsModified unchanged.
                var objectCommand = command as SheetObjectChangeCommand<GraphicalObjectCellRange>;
                if (SheetObjectCollection.Contains(objectCommand.SheetObjectName))
                {
                    var graphicalObj = SheetObjectCollection[objectCommand.SheetObjectName] as IGraphicalObject;
                    graphicalObj.CellCoordinates = objectCommand.Value;
                }
            }
            #endregion

            #region User Action: GraphicalObject
            else if (command.CommandId.Equals("SheetChangeGraphicalObjectsCellRange"))
            {
                // Each entry pairs an object id with a target cell range, applied in list order,
                // so if two entries name the same object the later range wins. Unlike the move
                // branch above, no Contains check is made before indexing.
                var changeCommand = command as ChangeCommand<IList<GraphicalObjectCellRangeCommandValue>>;
                foreach (var value in changeCommand.Value)
                {
                    var graphicalObj = SheetObjectCollection[value.ObjectId] as IGraphicalObject;
                    graphicalObj.CellCoordinates = value.CellRange;
                }
            }
            else if (command.CommandId.Equals("SheetSelectGraphicalObject"))
            {
                // Only changes which object the renderer shows as selected; the document is not
                // marked modified and no undo entry is pushed.
                var graphicalObjectCommand = command as ChangeCommand<string>;
                this.Renderer.GraphicalObjectRenderer.SelectObject(graphicalObjectCommand.Value);
            }

            #endregion

            #region PageLayout
            else if (command.CommandId.Equals("PageLayoutPrintArea"))
            {
                // Page layout handlers each receive the full command and own their undo handling.
                this.SetPrintArea(command);
            }
                // print titles
            else if (command.CommandId.Equals("PageLayoutPrintTitle"))
            {
                this.SetPrintTitles(command);
            }
                // margins
            else if (command.CommandId.Equals("PageLayoutMargins"))
            {
                this.SetMargins(command);
            }
                // orientation
            else if (command.CommandId.Equals("PageLayoutOrientation"))
            {
                this.SetOrientation(command);
            }
            else if (command.CommandId.Equals("PageLayoutShowPageBreaks"))
            {
                this.ShowPageBreaks(command);
            }
            else if (command.CommandId.Equals("PageLayoutAddPageBreak"))
            {
                this.AddPageBreak(command);
            }
            else if (command.CommandId.Equals("PageLayoutRemovePageBreak"))
            {
                this.RemovePageBreak(command);
            }
            else if (command.CommandId.Equals("PageLayoutRemoveAllPageBreaks"))
            {
                this.RemoveAllPageBreaks(command);
            }
            else if (command.CommandId.Equals("PageLayoutPrintScaling"))
            {
                this.PrintScaling(command);
            }
            else if (command.CommandId.Equals("PageLayoutPrintGridlines"))
            {
                this.PrintGridlines(command);
            }
            else if (command.CommandId.Equals("PageLayoutPrintHeadings"))
            {
                this.PrintHeadings(command);
            }
            else if (command.CommandId.Equals("PageLayoutPageSetup"))
            {
                this.PageSetup(command);
            }
                //AutorepeatArea
            else if (command.CommandId.StartsWith("AutorepeatArea", StringComparison.Ordinal))
            {
                // Any id beginning with AutorepeatArea, compared ordinally, is handed unchanged to
                // the auto-repeat area description, which does its own dispatch.
                this.AutoRepeatAreaDescription.Execute(command);
            }
            #endregion

            #region View

            else if (command.CommandId.Equals("ViewOptionsViewGridlines"))
            {
                // View options affect only how the sheet is displayed; each handler gets the
                // command as is.
                this.ShowGridlines(command);
            }
            else if (command.CommandId.Equals("ViewOptionsViewHeadings"))
            {
                this.ShowHeadings(command);
            }
            else if (command.CommandId.Equals("ViewOptionsViewScaleFactor"))
            {
                this.ViewScaleFactor(command);
            }


            #endregion

            #region Format
            else if (command.CommandId.Equals("SheetChangeCellFormat"))
            {
                // After the format change, listeners are told through the CellFormatChanged status
                // so they can refresh any format state they show.
                this.ChangeCellFormat(command);
                NotifyStatusChanged("CellFormatChanged");
            }
            else if (command.CommandId.Equals("FormatApplyAutoFormatTable"))
            {
                // The auto-format command is not pushed itself. The table's format, without
                // content, is captured before and after applying the style, and a
                // FormatApplyTableFormat command is pushed with the new format as value and the
                // old as inverse, reusing the original command's names. Undo and redo then replay
                // through the FormatApplyTableFormat branch below. A wrong command type or an
                // unknown table id does nothing and pushes nothing.
                var autoFormatCommand = command as TableCommand<TableAutoFormatStyle>;
                if (autoFormatCommand != null)
                {
                    // The table is found by Id with FirstOrDefault; if the matching object is not
                    // a report table object, the cast yields null and the branch stops.
                    IReportTableObject reportTableObject =
                        this.SheetObjectCollection.FirstOrDefault(s => s.Id == autoFormatCommand.TableId)
                        as IReportTableObject;
                    if (reportTableObject != null)
                    {
                        TableFormatInfo oldValue = reportTableObject.Table.ReportTable.GetTableFormatInfo(
                            ContentOption.WithoutContent);
                        reportTableObject.Table.ReportTable.ApplyAutoFormat(autoFormatCommand.Value);
                        TableFormatInfo newValue = reportTableObject.Table.ReportTable.GetTableFormatInfo(
                            ContentOption.WithoutContent);
                        // Argument order puts newValue before oldValue, so executing the pushed
                        // command reapplies the style's result and its inverse restores the
                        // previous format.
                        var command1 = new TableCommand<TableFormatInfo>(
                            autoFormatCommand.TableId, 
                            "FormatApplyTableFormat", 
                            "FormatApplyTableFormat", 
                            autoFormatCommand.Name,
                            autoFormatCommand.InverseCommand.Name, 
                            newValue, 
                            oldValue);
                        this.AddCommandToUndoStack(command1);
                        this.IsModified = true;
                    }
                }
            }
            else if (command.CommandId.Equals("FormatApplyTableFormat"))
            {
                // Replays a stored TableFormatInfo, whether from redo or from the inverse of an
                // auto-format. The command itself is pushed so it can be undone again.
                var autoFormatCommand = command as TableCommand<TableFormatInfo>;
                if (autoFormatCommand != null)
                {
                    IReportTableObject reportTableObject =
                        this.SheetObjectCollection.FirstOrDefault(s => s.Id == autoFormatCommand.TableId)
                        as IReportTableObject;
                    if (reportTableObject != null)
                    {
                        reportTableObject.Table.ReportTable.ApplyTableFormat(autoFormatCommand.Value);
                        this.AddCommandToUndoStack(command);
                        this.IsModified = true;
                    }
                }
            }
            else if (command.CommandId.StartsWith("Format", StringComparison.Ordinal))
            {
                // This catch-all must stay below the two specific Format ids above. Only
                // ICellRangeChangeCommand instances are handled; anything else with a Format
                // prefix is ignored.
                var sheetCommand = command as ICellRangeChangeCommand;
                if (sheetCommand != null)
                {   
                    // The renderer's selection is set from the command first, so CellFormatHelper
                    // applies the format to the command's range rather than to whatever the user
                    // last selected.
                    this.m_SheetRenderer.CellRenderer.Selection =this.GetCurrentSelectionFromCommand(sheetCommand);
                    // With a null Range, the selection is still updated, but no format is applied,
                    // nothing is pushed and IsModified is unchanged.
                    if (sheetCommand.Range != null)
                    {                        
                        CellFormatHelper.ExecuteCommand(command, this.m_SheetRenderer.CellRenderer);
                        this.AddCommandToUndoStack(command);
                        this.IsModified = true;
                    }
                    // The status notifications depend only on the id, so they fire even when Range
                    // was null and nothing was applied.
                    if (command.CommandId.Equals("FormatVerticalAlignment"))
                    {
                        this.NotifyStatusChanged("VerticalAlignChanged");
                    }
                    else if (command.CommandId.Equals("FormatHorizontalAlignment"))
                    {
                        this.NotifyStatusChanged("HorizontalAlignChanged");
                    }
                    else if (command.CommandId.Equals("FormatWordWrap"))
                    {
                        this.NotifyStatusChanged("WordWrapChanged");
                    }
                    else if (command.CommandId.Equals("FormatFont"))
                    {
                        this.NotifyStatusChanged("FontChanged");
                    }
                    else if (command.CommandId.Equals("FormatNumberFormatType"))
                    {
                        this.NotifyStatusChanged("NumberFormatChanged");
                    }
                    else if (command.CommandId.Equals("FormatIncreaseDecimals") ||
                        command.CommandId.Equals("FormatDecreaseDecimals"))
                    {
                        this.NotifyStatusChanged("NumberOfDigits");
                    }
                }
            }
            #endregion

            #region Protection
            else if (command.CommandId.Equals("SheetProtection"))
            {
                // Protection and locking of cells and graphical objects are forwarded with the
                // full command.
                this.SetProtection(command);
            }
            else if (command.CommandId.Equals("SheetLockCell"))
            {
                this.SetLockCell(command);
            }
            else if (command.CommandId.Equals("SheetLockGraphicalObject"))
            {
                this.SetLockGraphicalObject(command);
            }
            #endregion

            // Called after every branch, including ids that matched none.
            this.Renderer.CellRenderer.ShowActiveCell();

            // Restores the flag cleared at entry, but only after a dispatch that did not throw.
            m_AddCommandToUndoStackByEventHandlers = true;
        }

        /// <summary>
        /// A null selection gives ShowDisabled. Otherwise every cell object is checked against each
        /// sub-range, or against the whole selection when there are none, and the first failing
        /// pair gives ShowDisabled. With no cell objects on the sheet, the result is OK.
        /// </summary>
        internal MayExecuteResult MayInsertCellObject(bool insertReportTable, CellRange curSelection)
        {
            if (curSelection == null)
            {
                return MayExecuteResult.ShowDisabled;
            }

            foreach (ISheetObject obj in this.SheetObjectCollection)
            {
                ICellObject cellObject = obj as ICellObject;
                if (cellObject != null)
                {
                    if (curSelection.NumberOfSubRanges > 0)
                    {
                        foreach (CellRange subRange in curSelection.SubRanges)
                        {
                            if (!this.MayInsertCellObject(subRange, cellObject, insertReportTable))
                            {
                                return MayExecuteResult.ShowDisabled;
                            }
                        }
                    }
                    else
                    {
                        if (!this.MayInsertCellObject(curSelection, cellObject, insertReportTable))
                        {
                            return MayExecuteResult.ShowDisabled;
                        }
                    }
                }
            }

            return MayExecuteResult.OK;
        }

        /// <summary>
        /// The selection is widened to full rows between the renderer's minimum and maximum column,
        /// keeping its top and bottom. For example, C5:D6 against a table at A6:B10 is checked as
        /// rows 5–6 across all columns; that overlaps row 6, so the answer is false. This table
        /// check applies to formula insertion too, so nothing may go into rows a table occupies.
        /// </summary>
        private bool MayInsertCellObject(CellRange cellRange, ICellObject cellObject, bool insertReportTable)
        {
            //ReportTable must not intersect with any cell objects.
            IReportTableObject table = cellObject as IReportTableObject;
            if (table != null && (table as ICellObject).IntersectsWithRange(
            new CellRange(Renderer.CellRenderer.MinimumColumn, cellRange.Top, Renderer.CellRenderer.MaximumColumn, cellRange.Bottom)))
            {
                return false;
            }

            IReportFormulaObject formulaObj = cellObject as IReportFormulaObject;
            if (formulaObj != null)
            {
                // When inserting a formula, an existing formula blocks only if its range is
                // exactly equal to the target; overlapping but different ranges are allowed.
                if (!insertReportTable)
                {
                    //ReportFormula must not have the same range as an existing ReportFormula.
                    if (formulaObj.Range.Equals(cellRange))
                    {
                        return false;
                    }
                }
                else
                {
                    //ReportTable must not intersect, any part of an existing ReportFormula.
                    if ((formulaObj as ICellObject).IntersectsWithRange(
                        new CellRange(Renderer.CellRenderer.MinimumColumn, cellRange.Top, Renderer.CellRenderer.MaximumColumn, cellRange.Bottom)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Null selection or a whole-column selection gives ShowDisabled. Otherwise the result
        /// depends on how the widened, row-shifted selection meets each report table: full coverage
        /// of a table allows the operation, partial overlap disables it.
        /// </summary>
        private MayExecuteResult MayInsertDeleteRows(CellRange curSelection, bool deleteRows)
        {
            if (curSelection == null)
            {
                return MayExecuteResult.ShowDisabled;
            }

            if (IsColumnSelected(curSelection))
            {
                return MayExecuteResult.ShowDisabled;
            }

            // Inserting shifts the checked rows up by one; deleting checks the selection as is.
            // For example, inserting at rows 5–7 checks rows 4–6.
            int offSet = 0;
            if (!deleteRows)
                offSet = -1;

            //If the selection partly intersects a report table, return MayNot
            foreach (ISheetObject obj in this.SheetObjectCollection)
            {
                IReportTableObject table = obj as IReportTableObject;
                if (table != null)
                {
                    if (curSelection.NumberOfSubRanges > 0)
                    {
                        foreach (CellRange subRange in curSelection.SubRanges)
                        {
                            // Rows are widened to all columns, so only row overlap with the table
                            // matters.
                            CellRange table2Check =
                                new CellRange(
                                   Renderer.CellRenderer.MinimumColumn, subRange.Top + offSet,
                                   Renderer.CellRenderer.MaximumColumn, subRange.Bottom + offSet);

                            if ((table as ICellObject).IntersectsWithRange(table2Check))
                            {
                                // The intersection equals the table's range only when the checked
                                // rows cover every row of the table. For a table at rows 3–8,
                                // deleting rows 5–6 gives rows 5–6, which is not equal, so
                                // ShowDisabled; deleting rows 2–9 covers rows 3–8, so OK.
                                if ((table as ICellObject).Range.Intersect(table2Check).Equals((table as ICellObject).Range))
                                {
                                    // Returns at the first intersecting table, so sub-ranges and
                                    // tables later in the collection are not examined once one
                                    // table is fully covered.
                                    return MayExecuteResult.OK;
                                }
                                else
                                    return MayExecuteResult.ShowDisabled;
                            }
                        }
                    }
                    else
                    {
                        CellRange table2Check =
                            new CellRange(
                                Renderer.CellRenderer.MinimumColumn, curSelection.Top + offSet,
                                Renderer.CellRenderer.MaximumColumn, curSelection.Bottom + offSet);

                        // Same full-coverage test as the sub-range loop, applied to the single
                        // selection.
                        if ((table as ICellObject).IntersectsWithRange(table2Check))
                        {
                            if ((table as ICellObject).Range.Intersect(table2Check).Equals((table as ICellObject).Range))
                            {
                                return MayExecuteResult.OK;
                            }
                            else
                                return MayExecuteResult.ShowDisabled;
                        }
                    }
                }
            }

            // Reached when no table meets the checked rows at all, including when the sheet has no
            // report tables.
            return MayExecuteResult.OK;
        }
    }
}
