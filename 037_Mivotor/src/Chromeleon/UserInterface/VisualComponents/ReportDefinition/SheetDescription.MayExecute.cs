/*
 * Decides whether a sheet change command may run on this sheet, answering OK, No or Hide for the
 * command's id. Before any per-command rule, it enforces four gates in order: a disposed sheet
 * throws, an unrendered sheet refuses, the protection check may refuse, and a sheet-targeted
 * command aimed at another sheet id refuses. After the gates, a chain of id comparisons picks the
 * rule, and the first match returns. Most rules read the command's selection through
 * GetCurrentSelectionFromCommand and test it with IsRowSelected, IsColumnSelected or
 * IsWholeSheetSelected, or look up object ids in SheetObjectCollection and SelectedSheetObjects.
 * Page layout rules consult Renderer.PageSetup, and an id that no branch recognises gets Hide
 * rather than No.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// Describe data and states of the sheet.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
	internal partial class SheetDescription : ISheetDescription, IChangeCommandTarget, ICM6Deserializable, ICloneable,
        ICmSerializable, IDisposable, IEnvironmentObject, ICmFormattedSerializable, IFormulaCheckObject,
        IFormulaSupportObject, IRequiresSpreadsheetSerializationPreparation
	{
        /// <summary>
        /// See <see cref="IChangeCommandTarget"/>.
        /// </summary>
        public MayExecuteResult MayExecute(IChangeCommand command)
        {
            // The disposed test comes before everything else, so a disposed sheet throws instead
            // of answering, even for ids that would otherwise get Hide.
            if (m_Disposed)
            {
                // The sheet name becomes the exception's object name, and the method name is
                // formatted into the localized resource message.
                throw new ObjectDisposedException(m_SheetName, string.Format(CultureInfo.CurrentCulture,
                    Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.MayExecute"));
            }

            // Do not execute any command before the sheet is rendered.
            if (Renderer == null) { return MayExecuteResult.No; }

            // This gate is consulted for every command that reaches it, before dispatch by id; if
            // it refuses, none of the per-command rules below are evaluated.
            if (!this.MayExecuteWithProtection(command)) { return MayExecuteResult.No; }

            // Only commands implementing ISheetChangeCommand carry a target sheet id, and they are
            // refused when it differs from this sheet's Id. Other commands skip this test and are
            // judged by their id alone.
            ISheetChangeCommand sheetChangeCommand = command as ISheetChangeCommand;
            if (sheetChangeCommand != null && sheetChangeCommand.SheetId != this.Id)
            { return MayExecuteResult.No; }

            // A trial insert needs nothing more than a selection that can be read from the
            // command.
            if (command.CommandId.Equals("SheetTryInsert")) {
                return GetCurrentSelectionFromCommand(command) != null ? MayExecuteResult.OK : MayExecuteResult.No; 
            }

            // MayExecute() of InsertImageCommand is called twice:
            // 1. When select an image file on an image selecting dialog box. In the dialog box, the
            //    range of the image e.g. A1:C12 is passed as the "Value" of command. When there is
            //    already an image of this range, it can't be inserted again. 
            // 2. When a valid range e.g. A1:C12 will be passed as the "Cell" parameter as with all
            //    other commands.
            // So we check in the 1st execution and return only when there is already an image at this 
            // range. Otherwise, we need wait for the 2nd execution or we miss checking in the 2nd time.
            if (command.CommandId.Equals("SheetInsertImage")) {
                // When the command's value is a SheetObjectCommandValue, the image is accepted at
                // once, without looking at any selection.
                CellRangeChangeCommand<object> crcc = command as CellRangeChangeCommand<object>;
                if (crcc != null) {
                    SheetObjectCommandValue sheetObjectCommandValue = crcc.Value as SheetObjectCommandValue;
                    if (sheetObjectCommandValue != null) { return MayExecuteResult.OK; }
                }
                // Otherwise a selection must exist and must be neither whole rows nor whole
                // columns. For example, selecting all of row 3 makes IsRowSelected true, so the
                // answer is No.
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if (cellRange != null && !this.IsRowSelected(cellRange) && !this.IsColumnSelected(cellRange)) {
                    return MayExecuteResult.OK;
                } else {
                    return MayExecuteResult.No;
                }
            }

            // Same as above.
            if (command.CommandId.Equals("SheetInsertShape")) {
                // Shapes follow exactly the image rule: a SheetObjectCommandValue accepts at once,
                // and anything else needs a selection that is not whole rows or whole columns.
                CellRangeChangeCommand<object> crcc = command as CellRangeChangeCommand<object>;
                if (crcc != null) {
                    SheetObjectCommandValue sheetObjectCommandValue = crcc.Value as SheetObjectCommandValue;
                    if (sheetObjectCommandValue != null) { return MayExecuteResult.OK; }
                }
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if (cellRange != null && !this.IsRowSelected(cellRange) && !this.IsColumnSelected(cellRange))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            // Same as above.
            if (command.CommandId.Equals("SheetInsertPlot") || command.CommandId.Equals("SheetInsertTrendPlot")
                || command.CommandId.Equals("SheetInsertPlotObject"))
            {
                // The three plot ids share that same two-step rule.
                CellRangeChangeCommand<object> crcc = command as CellRangeChangeCommand<object>;
                if (crcc != null)
                {
                    SheetObjectCommandValue sheetObjectCommandValue = crcc.Value as SheetObjectCommandValue;
                    if (sheetObjectCommandValue != null) { return MayExecuteResult.OK; }
                }
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if (cellRange != null && !this.IsRowSelected(cellRange) && !this.IsColumnSelected(cellRange))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            if (command.CommandId.Equals("SheetInsertReportTable"))
            {
                // Only a No from MayInsertCellObject is passed on, so any other result from it,
                // Hide included, becomes OK for a report table.
                MayExecuteResult mayExecuteResult = MayInsertCellObject(true, this.GetCurrentSelectionFromCommand(command));
                if (mayExecuteResult == MayExecuteResult.No) { return mayExecuteResult; }

                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetInsertReportTableObject"))
            {
                // The report table object id applies the same table rule, with the true flag and
                // the No-only pass-through.
                MayExecuteResult mayExecuteResult = MayInsertCellObject(true, this.GetCurrentSelectionFromCommand(command));
                if (mayExecuteResult == MayExecuteResult.No) { return mayExecuteResult; }

                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetInsertReportFormula"))
            {
                // Formulas are refused outright on a protected sheet. The result of
                // MayInsertCellObject with the false flag is returned as it is, so unlike the
                // table branches a Hide from it stays Hide.
                if (this.Protected) { return MayExecuteResult.No; }

                MayExecuteResult mayExecuteResult = MayInsertCellObject(false, this.GetCurrentSelectionFromCommand(command));

                return mayExecuteResult;
            }

            if (command.CommandId.Equals("SheetInsertChart"))
            {
                // Charts need a selection that is not whole rows or columns; unlike images, shapes
                // and plots, no command value can accept them early.
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if (cellRange != null && !this.IsRowSelected(cellRange) && !this.IsColumnSelected(cellRange))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            if (command.CommandId.Equals("SheetRemoveShape"))
            {
                // Removal reads the object id from the command's SheetObjectCommandValue, and it
                // is allowed only while SheetObjectCollection still contains that id.
                var cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
                var sheetObjectCommandValue = cellRangeChangeCommand.Value as SheetObjectCommandValue;
                if (this.SheetObjectCollection.Contains(sheetObjectCommandValue.ObjectId))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            if (command.CommandId.Equals("SheetRemoveImage"))
            {
                // Image removal uses the same rule: the id must still be present in
                // SheetObjectCollection.
                var cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
                var sheetObjectCommandValue = cellRangeChangeCommand.Value as SheetObjectCommandValue;
                if (this.SheetObjectCollection.Contains(sheetObjectCommandValue.ObjectId))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            if (command.CommandId.Equals("SheetRemovePlot"))
            {
                // Plot removal uses the same rule: the id must still be present in
                // SheetObjectCollection.
                var cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
                var sheetObjectCommandValue = cellRangeChangeCommand.Value as SheetObjectCommandValue;
                if (this.SheetObjectCollection.Contains(sheetObjectCommandValue.ObjectId))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            if (command.CommandId.Equals("SheetRemoveReportTable"))
            {
                // Report table removal uses the same rule: the id must still be present in
                // SheetObjectCollection.
                var cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
                var sheetObjectCommandValue = cellRangeChangeCommand.Value as SheetObjectCommandValue;
                if (this.SheetObjectCollection.Contains(sheetObjectCommandValue.ObjectId))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            if (command.CommandId.Equals("SheetRemoveReportFormula"))
            {
                // Report formula removal uses the same rule: the id must still be present in
                // SheetObjectCollection.
                var cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
                var sheetObjectCommandValue = cellRangeChangeCommand.Value as SheetObjectCommandValue;
                if (this.SheetObjectCollection.Contains(sheetObjectCommandValue.ObjectId))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            // Inserting or removing cells needs a plain block selection; whole rows or whole
            // columns are refused here.
            if (command.CommandId.Equals("SheetInsertCells") || command.CommandId.Equals("SheetRemoveCells"))
            {
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if (cellRange == null) { return MayExecuteResult.No; }

                if (this.IsRowSelected(cellRange) || this.IsColumnSelected(cellRange))
                {
                    return MayExecuteResult.No;
                }

                return MayExecuteResult.OK;
            }

            // Column commands refuse only a whole-row selection, so both whole columns and an
            // ordinary cell block are accepted.
            if (command.CommandId.Equals("SheetInsertColumns") || command.CommandId.Equals("SheetRemoveColumns")
                || command.CommandId.Equals("SheetUndoInsertColumns"))
            {
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if (cellRange == null) { return MayExecuteResult.No; }

                if (!this.IsRowSelected(cellRange))
                {
                    return MayExecuteResult.OK;
                }

                return MayExecuteResult.No;
            }

            // Row removal is decided by MayInsertDeleteRows with the flag set to true.
            if (command.CommandId.Equals("SheetRemoveRows")) {
                return MayInsertDeleteRows(this.GetCurrentSelectionFromCommand(command), true);
            }

            if (command.CommandId.Equals("SheetInsertRows") || command.CommandId.Equals("SheetUndoInsertRows"))
            {
                // Row insertion and undo of row insertion pass false to the same helper.
                return MayInsertDeleteRows(this.GetCurrentSelectionFromCommand(command), false);
            }

            // Undoing a row or column removal is allowed whenever the gates above have passed.
            if (command.CommandId.Equals("SheetUndoRemoveRows") || command.CommandId.Equals("SheetUndoRemoveColumns"))
            {
                return MayExecuteResult.OK;
            }

            // Changing the selection is never refused once the gates have passed.
            if (command.CommandId.Equals("SheetSetSelection"))
            {
                return MayExecuteResult.OK;
            }

            // Row height is refused only when the selection counts as both a row selection and a
            // column selection at once; either one alone still passes.
            if (command.CommandId.Equals("SheetRowHeight") || command.CommandId.Equals("SheetAutoFitRowHeight"))
            {
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if (cellRange == null) { return MayExecuteResult.No; }

                if (this.IsRowSelected(cellRange) && this.IsColumnSelected(cellRange))
                {
                    return MayExecuteResult.No;
                }

                return MayExecuteResult.OK;
            }

            // Column width commands use the same rule as row height: they are refused only when
            // the selection is both a row and a column selection.
            if (command.CommandId.Equals("SheetColumnWidth") || command.CommandId.Equals("SheetDefaultColumnWidth")
                || command.CommandId.Equals("SheetAutoFitColumnWidth"))
            {
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if (cellRange == null) { return MayExecuteResult.No; }

                if (this.IsRowSelected(cellRange) && this.IsColumnSelected(cellRange))
                {
                    return MayExecuteResult.No;
                }

                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetSort"))
            {
                // Sorting needs a selection to exist.
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if(cellRange == null) { return MayExecuteResult.No; }
                // The selection must be exactly one column of more than one row. For example,
                // A1:A10 (width 1, height 10) passes, A1:B10 (width 2) is refused, and a single
                // cell (height 1) is refused.
                if(cellRange.Width > 1 || cellRange.Height == 1) { return MayExecuteResult.No; }

                // Any selected report table or report formula object blocks sorting, whether or
                // not it lies inside the sorted range.
                foreach (ISheetObject sheetObject in this.SelectedSheetObjects)
                {
                    if (sheetObject is IReportTableObject || sheetObject is IReportFormulaObject)
                    {
                        return MayExecuteResult.No;
                    }
                }

                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetClear"))
            {
                // For this id the command is read as a CellRangeChangeCommand carrying a
                // ClearRangeCommandValue, and the clear option comes from its event args.
                CellRangeChangeCommand<ClearRangeCommandValue> cellRangeChangeCommand
                    = command as CellRangeChangeCommand<ClearRangeCommandValue>;
                ClearOption clearOption = (cellRangeChangeCommand.Value).RangeClearedEventArgs.ClearOption;

                // Clearing contents, alone or as part of All, needs a target range.
                if (clearOption == ClearOption.Contents || clearOption == ClearOption.All)
                {
                    if (cellRangeChangeCommand.Range == null) { return MayExecuteResult.No; }
                }

                // Clearing formats, alone or as part of All, requires each selected report table
                // to lie wholly inside the cleared range. For example, with a table at B2:D5,
                // clearing A1:E10 intersects to B2:D5 and is allowed, while clearing C3:E10
                // intersects to C3:D5 and is refused. A contents-only clear skips this test.
                if (clearOption == ClearOption.Formats || clearOption == ClearOption.All)
                {
                    foreach (ISheetObject sheetObject in this.SelectedSheetObjects)
                    {
                        IReportTableObject reportTableObject = sheetObject as IReportTableObject;
                        if (reportTableObject != null)
                        {
                            CellRange intersect = reportTableObject.Range.Intersect(cellRangeChangeCommand.Range);
                            if (intersect == null || !intersect.Equals(reportTableObject.Range))
                            {
                                return MayExecuteResult.No;
                            }
                        }
                    }
                }

                return MayExecuteResult.OK;
            }

            // Undoing a clear is allowed whenever the gates above have passed.
            if (command.CommandId.Equals("SheetUndoClear"))
            {
                return MayExecuteResult.OK;
            }

            // Removing a graphical object, and undoing that removal, are never refused once the
            // gates have passed.
            if (command.CommandId.Equals("SheetRemoveGraphicalObject") || command.CommandId.Equals("SheetUndoRemoveGraphicalObject"))
            {
                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetRenameSheet"))
            {
                // Renaming is decided in two ways. A command without a string value is the
                // availability check, refused on a protected sheet or when the parent renderer has
                // more than one sheet selected. A command with a string value is decided by the
                // renderer.
                CellRangeChangeCommand<string> cellRangeChangeCommand = command as CellRangeChangeCommand<string>;
                if (cellRangeChangeCommand == null)
                {
                    if (Protected || Parent.Renderer.NumberOfSelectedSheets > 1)
                    {
                        return MayExecuteResult.No;
                    }
                    return MayExecuteResult.OK;
                }
                string errorMessage;
                // TryRenaming judges the proposed name, and its error message is not used here;
                // only the success flag decides.
                if (!m_SheetRenderer.TryRenaming((string)cellRangeChangeCommand.Value, out errorMessage))
                {
                    return MayExecuteResult.No;
                }
                else
                {
                    return MayExecuteResult.OK;
                }
            }

            // Hiding or showing rows or columns needs only a selection from the command.
            if (command.CommandId.Equals("SheetHideColumns") || command.CommandId.Equals("SheetHideRows") || command.CommandId.Equals("SheetShowColumns") || command.CommandId.Equals("SheetShowRows"))
            {
                if (GetCurrentSelectionFromCommand(command) != null)
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            // Editing a cell value is never refused once the gates have passed.
            if (command.CommandId.Equals("SheetChangeCellValue"))
            {
                return MayExecuteResult.OK;
            }

            // Moving a range is never refused once the gates have passed.
            if (command.CommandId.Equals("SheetMoveRange"))
            {
                return MayExecuteResult.OK;
            }

            // Filling a range is never refused once the gates have passed.
            if (command.CommandId.Equals("SheetFillRange"))
            {
                return MayExecuteResult.OK;
            }

            // Replacing is never refused once the gates have passed.
            if (command.CommandId.Equals("SheetReplace"))
            {
                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetCopy"))
            {
                // Copy reads the live selection from the cell renderer rather than from the
                // command. A selection with any sub-ranges is refused, and a null selection is
                // allowed.
                CellRange selection = Renderer.CellRenderer.Selection;
                if (selection != null && selection.NumberOfSubRanges > 0)
                {
                    return MayExecuteResult.No;
                }
                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetCut"))
            {
                // Cut reads its range from the command instead. A range with sub-ranges is refused
                // first, and then the same rule as clearing formats applies: each selected report
                // table must lie wholly inside the range. A null range skips both tests and is
                // allowed.
                CellRangeChangeCommand<object> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<object>;
                if (cellRangeChangeCommand.Range != null && cellRangeChangeCommand.Range.NumberOfSubRanges > 0)
                {
                    return MayExecuteResult.No;
                }

                if (cellRangeChangeCommand.Range != null)
                {
                    foreach (ISheetObject sheetObject in this.SelectedSheetObjects)
                    {
                        IReportTableObject reportTableObject = sheetObject as IReportTableObject;
                        if (reportTableObject != null)
                        {
                            CellRange intersect = reportTableObject.Range.Intersect(cellRangeChangeCommand.Range);
                            if (intersect == null || !intersect.Equals(reportTableObject.Range))
                            {
                                return MayExecuteResult.No;
                            }
                        }
                    }
                }

                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetPaste"))
            {
                // The paste checks run in a fixed order: a whole sheet pasted onto a whole-sheet
                // selection, then the whole-sheet refusal, then the type of the value, then
                // selected objects, then the clipboard contents.
                var commandObject = command as CellRangeChangeCommand<object>;
                CellRange range = GetCurrentSelectionFromCommand(command);

                // Allow to paste a sheet into the active sheet.
                if (CopyPasteHelper.Instance.ContainsSheet())
                {
                    if (IsWholeSheetSelected(range))
                    {
                        return MayExecuteResult.OK;
                    }
                }

                // A whole-sheet selection is refused unless the clipboard holds a sheet, which the
                // step above has already allowed.
                if (IsWholeSheetSelected(range))
                {
                    return MayExecuteResult.No;
                }

                // A value that is not a PasteOption is accepted before any object or clipboard
                // test is made.
                if (!(commandObject.Value is PasteOption)) { return MayExecuteResult.OK; }

                foreach (ISheetObject sheetObject in this.SelectedSheetObjects)
                {
                    // Normal pasting is not allowed when the ReportTableObject is selected.
                    // Pasting text is handled in a special way in the command class.
                    if (sheetObject is IReportTableObject) { return MayExecuteResult.No; }
                }

                // Enable "Paste" when plot or report table data is on the clipboard.
                if (DataPresentationClipboardHelper.Instance.ContainsPlotData() ||
                    DataPresentationClipboardHelper.Instance.ContainsReportTableData())
                {
                    return MayExecuteResult.OK;
                }

                // This cast relies on the type test a few lines above.
                PasteOption option = (PasteOption)commandObject.Value;
                // Supported clipboard objects need a target selection. An enhanced metafile takes
                // precedence over text and allows only PastePicture; text is refused only when
                // sheet objects are selected and the option is not PasteText. Every other case
                // ends in No.
                if (CopyPasteHelper.Instance.ContainsSupportedObjects() && range != null)
                {
                    if (CopyPasteHelper.ContainsEnhancedMetafile())
                    {
                        if (option == PasteOption.PastePicture)
                        {
                            return MayExecuteResult.OK;
                        }
                        else
                        {
                            return MayExecuteResult.No;
                        }
                    }

                    if (CopyPasteHelper.ContainsText())
                    {
                        // If there are selected objects but we did not handle the paste commands above,
                        // paste nothing.
                        if (SelectedSheetObjects.Count > 0 && option != PasteOption.PasteText)
                        {
                            return MayExecuteResult.No;
                        }

                        return MayExecuteResult.OK;
                    }
                }

                return MayExecuteResult.No;
            }

            // Undoing a paste is allowed whenever the gates above have passed.
            if (command.CommandId.Equals("SheetUndoPaste"))
            {
                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetPaintFormat") || command.CommandId.Equals("SheetUndoPaintFormat"))
            {
                // Format painting, and undoing it, need a selection without sub-ranges; a null
                // selection is refused.
                var range = GetCurrentSelectionFromCommand(command);
                if (range != null && range.NumberOfSubRanges > 0)
                {
                    return MayExecuteResult.No;
                }
                if (range != null)
                {
                    return MayExecuteResult.OK;
                }
                return MayExecuteResult.No;
            }

            if (command.CommandId.Equals("PageLayoutPrintArea"))
            {
                // A true value sets a print area and needs a selection; false clears it and is
                // offered only when a print area already exists.
                CellRangeChangeCommand<bool> cellRangeChangeCommand = command as CellRangeChangeCommand<bool>;
                if (cellRangeChangeCommand.Value == true)
                {
                    if (this.GetCurrentSelectionFromCommand(command) != null)
                    {
                        return MayExecuteResult.OK;
                    }
                    return MayExecuteResult.No;
                }
                else
                {
                    if (this.Renderer.PageSetup.PrintArea != null)
                    {
                        return MayExecuteResult.OK;
                    }
                    return MayExecuteResult.No;
                }
            }

            if (command.CommandId.Equals("PageLayoutAddPageBreak") || command.CommandId.Equals("PageLayoutRemovePageBreak"))
            {
                // The selection must be either whole rows or start after the first column, and
                // also either whole columns or start after the first row. For example, a cell with
                // Left 1 and Top 2 passes, while a cell with Left 0 that is not part of whole rows
                // is refused.
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                
                if (cellRange == null) { return MayExecuteResult.No; }

                // For removing/adding row breaks, cells must be in column 0
                if ((IsRowSelected(cellRange) || cellRange.Left >= 1))
                {
                    // For removing/adding column breaks, cells must be in row 0
                    if (IsColumnSelected(cellRange) || cellRange.Top >= 1)
                    {
                        return MayExecuteResult.OK;
                    }
                }

                return MayExecuteResult.No;
            }

            if (command.CommandId.Equals("PageLayoutRemoveAllPageBreaks"))
            {
                // Removing all page breaks is available when either the row break list or the
                // column break list is non-empty.
                if (this.Renderer.PageSetup.RowPageBreaks.Count > 0)
                {
                    return MayExecuteResult.OK;
                }
                if (this.Renderer.PageSetup.ColumnPageBreaks.Count > 0)
                {
                    return MayExecuteResult.OK;
                }
                return MayExecuteResult.No;
            }

            if (command.CommandId.Equals("PageLayoutPrintTitle"))
            {
                // A true value with a selection is refused for a whole-sheet selection, accepted
                // for whole rows or columns, and refused for a plain cell block. A false value
                // clears the titles and needs existing PrintTitles. A true value with no selection
                // is refused.
                CellRangeChangeCommand<bool> cellRangeChangeCommand = command as CellRangeChangeCommand<bool>;
                CellRange cellRange = this.GetCurrentSelectionFromCommand(command);
                if (cellRangeChangeCommand.Value == true && cellRange != null)
                {
                    if (this.IsWholeSheetSelected(cellRange))
                    {
                        return MayExecuteResult.No;
                    }
                    if (this.IsRowSelected(cellRange) || this.IsColumnSelected(cellRange))
                    {
                        return MayExecuteResult.OK;
                    }
                }
                else if (cellRangeChangeCommand.Value == false)
                {
                    if (this.Renderer.PageSetup.PrintTitles != null)
                    {
                        return MayExecuteResult.OK;
                    }
                }
                
                return MayExecuteResult.No;
            }

            // Margin changes are never refused once the gates have passed.
            if (command.CommandId.Equals("PageLayoutMargins"))
            {
                return MayExecuteResult.OK;
            }

            // Orientation changes are never refused once the gates have passed.
            if (command.CommandId.Equals("PageLayoutOrientation"))
            {
                return MayExecuteResult.OK;
            }

            // Toggling the page break display is never refused once the gates have passed.
            if (command.CommandId.Equals("PageLayoutShowPageBreaks"))
            {
                return MayExecuteResult.OK;
            }

            // Print scaling is never refused once the gates have passed.
            if (command.CommandId.Equals("PageLayoutPrintScaling"))
            {
                return MayExecuteResult.OK;
            }

            // Printing gridlines or headings is never refused once the gates have passed.
            if (command.CommandId.Equals("PageLayoutPrintGridlines") || command.CommandId.Equals("PageLayoutPrintHeadings"))
            {
                return MayExecuteResult.OK;
            }

            // Paper size is always refused here, whatever the selection.
            if (command.CommandId.Equals("PageLayoutPaperSize"))
            {
                return MayExecuteResult.No;
            }

            if (command.CommandId.Equals("PageLayoutPageSetup"))
            {
                // Page setup depends only on whether a printer is installed; the helper's out
                // value is discarded.
                if (!PrintEngineUtilities.IsAnyPrinterInstalled(out _))
                {
                    return MayExecuteResult.No;
                }
                return MayExecuteResult.OK;

            }

            // Autorepeat.
            if (command.CommandId.StartsWith("AutorepeatArea", StringComparison.Ordinal))
            {
                // Every id starting with this ordinal prefix is handed to the autorepeat area
                // description, and its answer, Hide included, is returned as it is.
                return m_AutoRepeatAreaDescription.MayExecute(command);
            }

            // Gridline and heading view toggles are never refused once the gates have passed.
            if (command.CommandId.Equals("ViewOptionsViewGridlines") || command.CommandId.Equals("ViewOptionsViewHeadings"))
            {
                return MayExecuteResult.OK;
            }

            // Changing the view scale is never refused once the gates have passed.
            if (command.CommandId.Equals("ViewOptionsViewScaleFactor"))
            {
                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetHorizontalAlignmentOfGraphicalObjects")
                || command.CommandId.Equals("SheetVerticalAlignmentOfGraphicalObjects")
                || command.CommandId.Equals("SheetMakeSameHeightOfGraphicalObjects")
                || command.CommandId.Equals("SheetMakeSameSizeOfGraphicalObjects")
                || command.CommandId.Equals("SheetMakeSameWidthOfGraphicalObjects"))
            {
                // Aligning or equalising graphical objects needs at least two selected objects, so
                // a single selected chart gets No.
                if (this.SelectedGraphicalObjects.Count >= 2) 
                { 
                    return MayExecuteResult.OK; 
                }
                else 
                { 
                    return MayExecuteResult.No; 
                }
            }

            if (command.CommandId.Equals("SheetResizeGraphicalObject") || command.CommandId.Equals("SheetMoveGraphicalObject"))
            {
                // Moving or resizing is allowed only while SheetObjectCollection contains the
                // object named in the command.
                var sheetObjectChangeCommand = command as SheetObjectChangeCommand<GraphicalObjectCellRange>;
                if (this.SheetObjectCollection.Contains(sheetObjectChangeCommand.SheetObjectName))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            if (command.CommandId.Equals("SheetChangeGraphicalObjectsCellRange"))
            {
                // Every object id in the list must exist, so one missing id refuses the whole
                // batch; an empty list is allowed.
                var changeCommand = command as ChangeCommand<IList<GraphicalObjectCellRangeCommandValue>>;
                foreach (var value in changeCommand.Value)
                {
                    if (!this.SheetObjectCollection.Contains(value.ObjectId))
                    {
                        // none of the graphical objects are allowed to be moved or resized (eg. charts)
                        return MayExecuteResult.No;
                    }
                }
                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetSelectGraphicalObject"))
            {
                // Selecting a graphical object needs its name, taken from the command value, to be
                // present in SheetObjectCollection.
                var changeCommand = command as ChangeCommand<string>;
                if (this.SheetObjectCollection.Contains(changeCommand.Value))
                {
                    return MayExecuteResult.OK;
                }
                else
                {
                    return MayExecuteResult.No;
                }
            }

            // Changing the cell format needs a selection from the command.
            if (command.CommandId.Equals("SheetChangeCellFormat"))
            {
                if (GetCurrentSelectionFromCommand(command) != null)
                {
                    return MayExecuteResult.OK;
                }
                return MayExecuteResult.No;
            }

            // This prefix test runs after all the exact-id branches, so it catches only the
            // remaining ids that start with "Format". Such an id is allowed when the command
            // yields a selection and is refused otherwise.
            if (command.CommandId.StartsWith("Format", StringComparison.Ordinal))
            {
                if (GetCurrentSelectionFromCommand(command) != null)
                {
                    return MayExecuteResult.OK;
                }

                if (command.CommandId.Equals("FormatUseThousandsSeparator"))
                {
                    if (this.m_SheetRenderer.CellRenderer.NumberFormatType != NumberFormatType.Number
                        && this.m_SheetRenderer.CellRenderer.NumberFormatType != NumberFormatType.Currency)
                    {
                        return MayExecuteResult.No;
                    }
                }

                return MayExecuteResult.No;
            }

            // Toggling protection is never refused once the gates have passed.
            if (command.CommandId.Equals("SheetProtection"))
            {
                return MayExecuteResult.OK;
            }

            if (command.CommandId.Equals("SheetLockCell"))
            {
                // Locking cells is offered only on a protected sheet and only when the command
                // yields a selection.
                if (Protected && GetCurrentSelectionFromCommand(command) != null)
                {
                    return MayExecuteResult.OK;
                }
                return MayExecuteResult.No;
            }

            if (command.CommandId.Equals("SheetLockGraphicalObject"))
            {
                // Locking graphical objects needs a protected sheet, no cell selection from the
                // command, and at least one selected graphical object.
                if (Protected && GetCurrentSelectionFromCommand(command) == null
                    && SelectedGraphicalObjects.Count > 0)
                {
                    return MayExecuteResult.OK;
                }
                return MayExecuteResult.No;
            }

            // Any id no branch recognises gets Hide rather than No, which separates commands this
            // sheet does not handle from commands it refuses.
            return MayExecuteResult.Hide;
        }
    }
}
