using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Implements the Formatting Tab in the PrinterLayoutEditor. 
    /// </summary>
    public partial class FormattingTab : UserControl
    {
        /// <summary>
        /// Handles click on any clear button. Depending on which toolbar button has been pressed, a clear command
        /// is created and executed.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void OnClearButtonClick(object sender, EventArgs e)
        {
            IChangeCommand clearCommand = null;
            if (sender == m_BtClearAll)
            {
                clearCommand = CreateClearCommand(ClearOption.All);
            }
            else if (sender == m_BtClearFormats)
            {
                clearCommand = CreateClearCommand(ClearOption.Formats);
            }
            else if (sender == m_BtClearContents || sender == barItemClearContent)
            {
                clearCommand = CreateClearCommand(ClearOption.Content);
            }

            // A command is executed only if the target approves it. Any other sender leaves the
            // command null, so the click then does nothing.
            if (clearCommand != null && m_CellFormatCommandTarget.MayExecute(clearCommand) == MayExecuteResult.Yes)
            {
                m_CellFormatCommandTarget.Execute(clearCommand);
            }
        }

        /// <summary>
        /// Handles update of clear submenu, when drop down is opened.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void OnClearDropDownOpened(object sender, EventArgs e)
        {
            // The clear buttons are re-evaluated each time the menu opens, because the selection
            // may have changed since the last update.
            UpdateCurrentState_Clear(true);
        }

        /// <summary>
        /// Handles update of clear formats button, when the drop down button is pressed over.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="drawItemInfo"> The draw item info. </param>
        private void OnClearButtonAfterPopupItemPaint(object sender, PopupItemPaintEventArgs drawItemInfo)
        {
            // The clear buttons are re-evaluated again before the popup item is painted, so their
            // state matches the current selection.
            UpdateCurrentState_Clear(true);
        }

        /// <summary>
        /// Handles click of protection button. Creates a command to protect or unprotect the sheet, lock cells or lock graphical objects.
        /// When access is denied, a message is shown.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void OnProtectionButtonClick(object sender, EventArgs e)
        {
            IChangeCommand protectionCommand = null;
            if (sender == toolStripButtonProtectSheet)
            {
                // Each create method gets the button's checked state as it is when the click
                // handler runs.
                protectionCommand = CreateSheetProtectionCommand(toolStripButtonProtectSheet.Checked);
            }
            else if (sender == toolStripButtonLockCell)
            {
                protectionCommand = CreateLockCellCommand(toolStripButtonLockCell.Checked);
            }
            else if (sender == toolStripButtonLockGraphicalObject)
            {
                protectionCommand = CreateLockGraphicalObjectCommand(toolStripButtonLockGraphicalObject.Checked);
            }

            if (!(protectionCommand is null))
            {
                if (m_CellFormatCommandTarget.MayExecute(protectionCommand) == MayExecuteResult.Yes)
                {
                    try
                    {
                        m_CellFormatCommandTarget.Execute(protectionCommand);
                    }
                    catch (ReportDefinitionAccessDeniedException ex)
                    {
                        // On access denied, nothing was changed. The protection buttons are
                        // refreshed so their checked state again shows the real sheet state, not
                        // the state of the click that failed.
                        PrinterLayoutEditor.ShowAccessDeniedMessageBox(this, ex);
                        UpdateCurrentState_SheetProtection();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the external references .
        /// </summary>
        private void OnUpdateExternalReferencesButtonClick(object sender, EventArgs e)
        {
            // Only this button triggers the update. Other senders wired to this handler are
            // ignored.
            if(sender == toolStripButtonUpdateExternalReferences )
            {
                IChangeCommand updateCommand = CreateUpdateExternalReferencesCommand();
                // These external-reference commands go to the editor, not to the cell format
                // target, because they act on the whole report definition.
                if (m_PrinterLayoutEditor.MayExecute(updateCommand) == MayExecuteResult.Yes)
                {
                    m_PrinterLayoutEditor.Execute(updateCommand);
                }
            }
         }

        /// <summary>
        /// Handles change of the auto update Checkbox
        /// </summary> 
        private void OnAutoUpdateCheckedChanged(object sender, EventArgs e)
        {
            // The editor may not be attached yet. In that case, no command can be built or
            // executed.
            if (m_PrinterLayoutEditor == null)
            {
                return;
            }
            // While control events are switched off, changes to the check box create no command.
            if (!m_HandleControlEvents)
            {
                return;
            }
            if (sender == toolStripCheckBoxAutomaticUpdate)
            {
                // The old value comes from the editor, not from the check box, because the check
                // box already shows the new state. Undo restores the editor's value.
                bool oldValue = m_PrinterLayoutEditor.QueryStatusBoolean("ReportDefinitionCurrentAutoUpdateExternalReferences");
                IChangeCommand shouldUpdateCommand = CreateChangeAutoUpdateExternalReferencesCommand(oldValue, toolStripCheckBoxAutomaticUpdate.Checked);
                if (m_PrinterLayoutEditor.MayExecute(shouldUpdateCommand) == MayExecuteResult.Yes)
                {
                    m_PrinterLayoutEditor.Execute(shouldUpdateCommand);
                }
            }
        }

        /// <summary>
        /// Handles click on formulas related buttons.
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the EventArgs</param>
        private void OnFormulasButtonClick(object sender, EventArgs e)
        {
            // There is no command target yet, so there is nowhere to send formula commands.
            if (m_CellFormatCommandTarget == null)
            {
                return;
            }
            if(!m_HandleControlEvents)
            {
                return;
            }
            if (sender == toolStripButtonShowFormulas)
            {
                // The old value comes from the command target, not from the button, which already
                // shows the new state.
                bool oldValue = m_CellFormatCommandTarget.QueryStatusBoolean("ReportDefinitionCurrentShowFormulas");
                IChangeCommand shouldUpdateCommand = CreateShowFormulasCommand(
                    oldValue, toolStripButtonShowFormulas.Checked);
                if (m_CellFormatCommandTarget.MayExecute(shouldUpdateCommand) == MayExecuteResult.Yes)
                {
                    m_CellFormatCommandTarget.Execute(shouldUpdateCommand);
                }
            }
            else if (sender == toolStripButtonCheckFormulas)
            {
                m_PrinterLayoutEditor.ShowFormulaCheckDialog();
            }
            else if (sender == toolStripButtonCustomFormulas)
            {
                // The "as" cast yields null when the status is not a report object. The null is
                // passed to the dialog unchanged.
                IReportObject reportObject = m_CellFormatCommandTarget.QueryStatus("ReportDefinitionCurrentReportContext", null) as IReportObject;
                ICustomFormulasManagerCreator formulasManagerCreator = ServiceLocator.GetService<ICustomFormulasManagerCreator>();
                formulasManagerCreator.ShowDialog(reportObject, m_Environment);
            } 
        }

        /// <summary>
        /// Create alignment command
        /// </summary>
        private IChangeCommand CreateVerticalAlignmentCommand(CellVerticalAlign align)
        {
            CellRange cellSelection = CurrentCellSelection;
            // Format commands pass the number of overlying report table rows, so that the change
            // also covers the report table lying over the selection.
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatVerticalAlignment",
                "FormatVerticalAlignment",
                Resources.VerticalAlignmentCommandName,
                Resources.VerticalAlignmentCommandName,
                align,
                CellRangeAlignments);
        }

        /// <summary>
        /// Create alignment command
        /// </summary>
        private IChangeCommand CreateHorizontalAlignmentCommand(CellHorizontalAlign align)
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatHorizontalAlignment",
                "FormatHorizontalAlignment",
                Resources.HorizontalAlignmentCommandName,
                Resources.HorizontalAlignmentCommandName,
                align,
                CellRangeAlignments);
        }

        /// <summary>
        /// Create word wrap command
        /// </summary>
        private IChangeCommand CreateWordWrapCommand(bool wrap)
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatWordWrap",
                "FormatWordWrap",
                m_BtWrapText.Text,
                m_BtWrapText.Text,
                wrap,
                CellRangeAlignments);
        }

        /// <summary>
        /// Create cell font command
        /// </summary>
        private IChangeCommand CreateFontCommand(Font font)
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatFont",
                "FormatFont",
                Resources.ChangeFontCommandName,
                Resources.ChangeFontCommandName,
                font,
                CellRangeAttributes);
        }

        /// <summary>
        /// Create cell font color command
        /// </summary>
        private IChangeCommand CreateFontColorCommand(Color fontColor)
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatFontColor",
                "FormatFontColor",
                m_SplitFontColor.Text,
                m_SplitFontColor.Text,
                fontColor,
                CellRangeAttributes);
        }

        /// <summary>
        /// Create cell back color command
        /// </summary>
        private IChangeCommand CreateBackColorCommand(Color backColor)
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatBackColor",
                "FormatBackColor",
                m_SplitBackColor.Text,
                m_SplitBackColor.Text,
                backColor,
                CellRangeAttributes);
        }

        /// <summary>
        /// Create command to change cell borders
        /// </summary>
        private IChangeCommand CreateCellBorderCommand(CellBorderCommandValue cellBorderValue)
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatCellBorder",
                "FormatCellBorder",
                m_CellBorders.Text,
                m_CellBorders.Text,
                cellBorderValue,
                CellRangeAttributes);
        }


        /// <summary>
        /// Create decrease Indent command
        /// </summary>
        private IChangeCommand CreateDecreaseIndentCommand()
        {
            CellRange cellSelection = CurrentCellSelection;
            // Decrease and increase indent are each other's undo, so the undo name and label are
            // those of the opposite button. No value is given. The old value is taken from the
            // current number formats as SavedCellFormats.
            return new CellRangeChangeCommand<SavedCellFormats>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatDecreaseIndent",
                "FormatIncreaseIndent",
                m_BtDecreaseIndent.Text,
                m_BtIncreaseIndent.Text,
                null,
                CellRangeNumberFormats);
        }

        /// <summary>
        /// Create Increase Indent Command
        /// </summary>
        private IChangeCommand CreateIncreaseIndentCommand()
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<SavedCellFormats>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatIncreaseIndent",
                "FormatDecreaseIndent",
                m_BtIncreaseIndent.Text,
                m_BtDecreaseIndent.Text,
                null,
                CellRangeNumberFormats);
        }

        /// <summary>
        /// Create command to decrease the number of decimals
        /// </summary>
        private IChangeCommand CreateDecreaseDecimalsCommand()
        {
            CellRange cellSelection = CurrentCellSelection;
            // Decrease decimals is undone by increase decimals. The opposite command also restores
            // the saved formats, because one decimal step is not always reversible on its own.
            return new CellRangeChangeCommand<SavedCellFormats>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatDecreaseDecimals",
                "FormatIncreaseDecimals",
                m_BtDecreaseDecimals.Text,
                m_BtIncreaseDecimals.Text,
                null,
                CellRangeNumberFormats);
        }

        /// <summary>
        /// Create command to increase the number of decimals
        /// </summary>
        private IChangeCommand CreateIncreaseDecimalsCommand()
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<SavedCellFormats>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatIncreaseDecimals",
                "FormatDecreaseDecimals",
                m_BtIncreaseDecimals.Text,
                m_BtDecreaseDecimals.Text,
                null,
                CellRangeNumberFormats);
        }

        /// <summary>
        /// Create command to change the number format type
        /// </summary>
        private IChangeCommand CreateNumberFormatCommand(NumberFormatType numberFormat)
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(
                 CurrentSheet, 
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatNumberFormatType",
                "FormatNumberFormatType",
                Resources.NumberFormatCommandName,
                Resources.NumberFormatCommandName,
                numberFormat,
                CellRangeNumberFormats);
        }

        /// <summary>
        /// Creates command with a null value for oldValue. This command is only used for MayExecute().
        /// </summary>
        /// <param name="numberFormat"> The number format used with the command. </param>
        /// <returns> The created command, that is only usable for MayExecute. </returns>
        private IChangeCommand CreateMayExecuteNumberFormatCommand(NumberFormatType numberFormat)
        {
            CellRange cellSelection = CurrentCellSelection;
            // The old-value source is null, so no current number formats are read. The command is
            // usable only for MayExecute and must not be executed or put on the undo stack.
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatNumberFormatType",
                "FormatNumberFormatType",
                Resources.NumberFormatCommandName,
                Resources.NumberFormatCommandName,
                numberFormat,
                null);
        }

        /// <summary>
        /// Create command to switch the use of the thousands separator
        /// </summary>
        private IChangeCommand CreateUseThousandsSeparatorCommand(bool useThousandsSeparator)
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<object>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "FormatUseThousandsSeparator",
                "FormatUseThousandsSeparator",
                m_BtUseThousandsSeparator.Text,
                m_BtUseThousandsSeparator.Text,
                useThousandsSeparator,
                CellRangeNumberFormats);
        }

        /// <summary>
        /// Create command for the Format Painter
        /// </summary>
        private IChangeCommand CreateFormatPainterCommand()
        {
            CellRange cellSelection = CurrentCellSelection;
            // Both values are null. The formats to paint are not taken from this toolbar, and
            // "SheetUndoPaintFormat" undoes the paint.
            return new CellRangeChangeCommand<CellRangeContent>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "SheetPaintFormat",
                "SheetUndoPaintFormat",
                Resources.PasteFormatCommandName,
                Resources.PasteFormatCommandName,
                null,
                null);
        }

        /// <summary>
        /// Create command to insert Rows
        /// </summary>
        private IChangeCommand CreateInsertRowsCommand()
        {
            CellRange cellSelection = CurrentCellSelection;
            // With a multi-range selection, only the first sub-range is used. The count check
            // before it means FirstOrDefault never runs on an empty list.
            if (cellSelection.NumberOfSubRanges > 0)
            {
                cellSelection = cellSelection.SubRanges.FirstOrDefault();
            }

            // The undo label is the Delete Rows text, because undoing an insert removes the rows
            // again.
            return new SimpleCellRangeChangeCommand(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "SheetInsertRows",
                "SheetUndoInsertRows",
                m_BtInsertRows.Text,
                m_BtDeleteRows.Text);
        }

        /// <summary>
        /// Create command to insert Columns
        /// </summary>
        private IChangeCommand CreateInsertColumnsCommand(bool entireColumn)
        {
            CellRange cellSelection = CurrentCellSelection;
            if (cellSelection.NumberOfSubRanges > 0)
            {
                cellSelection = cellSelection.SubRanges.FirstOrDefault();
            }

            ISheetDescription sheet = CurrentSheet;
            if (entireColumn)
            {
                // select the entire columns
                cellSelection = new CellRange(
                    cellSelection.Left, sheet.Renderer.CellRenderer.MinimumRow, cellSelection.Right, sheet.Renderer.CellRenderer.MaximumRow);
            }

            return new SimpleCellRangeChangeCommand(
                sheet,
                cellSelection,
                null,
                "SheetInsertColumns",
                "SheetUndoInsertColumns",
                m_BtInsertColumns.Text,
                m_BtDeleteColumns.Text);
        }

        /// <summary>
        /// Create command to select a row
        /// </summary>
        private IChangeCommand CreateSelectRowCommand()
        {
            CellRange cellRange = CurrentCellSelection;
            ISheetDescription sheet = CurrentSheet;
            // A row selection keeps the selected rows and spans MinimumColumn to MaximumColumn.
            // Only the rows count against the overlying report table.
            cellRange = new CellRange(
                sheet.Renderer.CellRenderer.MinimumColumn, cellRange.Top, sheet.Renderer.CellRenderer.MaximumColumn, cellRange.Bottom);

            return new SimpleCellRangeChangeCommand(
                sheet,
                cellRange,
                GetNumberOfOverlyingReportTableRows(cellRange),
                "SheetSetSelection",
                "SheetSetSelection",
                Resources.SetSelectionCommandName,
                Resources.SetSelectionCommandName);
        }

        /// <summary>
        /// Create command to delete rows.
        /// </summary>
        /// <returns> The change command. </returns>
        private IChangeCommand CreateDeleteRowsCommand()
        {
            CellRange cellSelection = CurrentCellSelection;
            if (cellSelection.NumberOfSubRanges > 0)
            {
                cellSelection = cellSelection.SubRanges.FirstOrDefault();
            }

            // select the entire rows
            ISheetDescription sheet = CurrentSheet;
            // Rows are always deleted whole, whatever columns were selected.
            CellRange entireRows = new CellRange(sheet.Renderer.CellRenderer.MinimumColumn, cellSelection.Top, sheet.Renderer.CellRenderer.MaximumColumn, cellSelection.Bottom);
            
            // Row heights and the full content of the whole rows are read before the rows are
            // removed. "SheetUndoRemoveRows" needs both to rebuild them, so this must happen while
            // the rows still exist.
            IList<double> heights = GetRowHeights(entireRows);
            // ClearOption.All captures content and formats. One value is passed as both the new
            // and the old value, so do and undo share the same snapshot.
            DeleteRangeCommandValue commandValue = new DeleteRangeCommandValue(heights, new RangeClearedEventArgs(entireRows, ClearOption.All, GetCellRangeContent(ClearOption.All, entireRows)), new List<SheetObjectCommandValue>());
            return new CellRangeChangeCommand<DeleteRangeCommandValue>(
                sheet,
                entireRows,
                GetNumberOfOverlyingReportTableRows(entireRows),
                "SheetRemoveRows",
                "SheetUndoRemoveRows",
                m_BtDeleteRows.Text,
                Resources.RestoreRowsCommandName,
                commandValue,
                commandValue);
        }

        /// <summary>
        /// Create command to select a column
        /// </summary>
        private IChangeCommand CreateSelectColumnCommand()
        {
            CellRange cellRange = CurrentCellSelection;
            ISheetDescription sheet = CurrentSheet;
            // A column selection spans every row. No overlying table rows are passed, as with the
            // other column commands.
            cellRange = new CellRange(
                cellRange.Left, sheet.Renderer.CellRenderer.MinimumRow, cellRange.Right, sheet.Renderer.CellRenderer.MaximumRow);

            return new SimpleCellRangeChangeCommand(
                sheet,
                cellRange,
                null,
                "SheetSetSelection",
                "SheetSetSelection",
                Resources.SetSelectionCommandName,
                Resources.SetSelectionCommandName);
        }

        /// <summary>
        /// Create command to delete columns.
        /// </summary>
        /// <param name="entireColumn"> If the entire columns should be deleted</param>
        /// <returns> The change command. </returns>
        private IChangeCommand CreateDeleteColumnsCommand(bool entireColumn)
        {
            CellRange cellSelection = CurrentCellSelection;
            if (cellSelection.NumberOfSubRanges > 0)
            {
                cellSelection = cellSelection.SubRanges.FirstOrDefault();
            }

            ISheetDescription sheet = CurrentSheet;
            if (entireColumn)
            {
                // select the entire columns
                cellSelection = new CellRange(
                    cellSelection.Left, sheet.Renderer.CellRenderer.MinimumRow, cellSelection.Right, sheet.Renderer.CellRenderer.MaximumRow);
            }

            // Column widths and content are captured before removal, so that
            // "SheetUndoRemoveColumns" can restore them. When entireColumn is false, only the
            // selected rows of those columns are captured.
            IList<double> widths = GetColumnWidths(cellSelection);
            DeleteRangeCommandValue commandValue = new DeleteRangeCommandValue(widths, new RangeClearedEventArgs(cellSelection, ClearOption.All, GetCellRangeContent(ClearOption.All, cellSelection)), new List<SheetObjectCommandValue>());
            return new CellRangeChangeCommand<DeleteRangeCommandValue>(
                sheet,
                cellSelection,
                null, // with colums, we will not delete the overlying report table
                "SheetRemoveColumns",
                "SheetUndoRemoveColumns",
                m_BtDeleteColumns.Text,
                Resources.RestoreColumnsCommandName,
                commandValue,
                commandValue);
        }

        /// <summary>
        /// Creates a command to remove the active sheet.
        /// </summary>
        private IChangeCommand CreateDeleteSheetCommand()
        {
            // This command carries no sheet or range, so it acts on whichever sheet is active when
            // it runs. Its undo reinserts a sheet.
            return new SimpleChangeCommand(
                "ReportDefinitionRemoveSheet",
                "ReportDefinitionInsertSheet",
                m_BtDeleteWorksheet.Text,
                m_BtInsertWorksheet.Text);
        }

        /// <summary>
        /// Create command to ascending or descending sort
        /// </summary>
        private IChangeCommand CreateSortCommand(SortOrder sortOrder)
        {
            // Sort is undone by sorting in the opposite order. This does not restore the row order
            // that existed before the sort when that order was not sorted.
            SortOrder undoSortOrder;
            if (sortOrder == SortOrder.Ascending)
            {
                undoSortOrder = SortOrder.Descending;
            }
            else
            {
                undoSortOrder = SortOrder.Ascending;
            }

            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<SortOrder>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "SheetSort",
                "SheetSort",
                string.Format(CultureInfo.CurrentCulture, Resources.SortCommandName, sortOrder.ToString()),
                string.Format(CultureInfo.CurrentCulture, Resources.SortCommandName, undoSortOrder.ToString()),
                sortOrder,
                undoSortOrder);
        }

        /// <summary>
        /// Create a clear command for the specified clear option but do not execute it.
        /// </summary>
        private IChangeCommand CreateMayClearCommand(ClearOption clearOption)
        {
            CellRange cellRange = CurrentCellSelection;
            // The captured content is null here because this command is only checked with
            // MayExecute. This avoids reading the range content just to enable or disable a
            // button. Don't execute it, because undo would have nothing to restore.
            ClearRangeCommandValue clearCommandValue = new ClearRangeCommandValue(new RangeClearedEventArgs(cellRange, clearOption, null), new List<SheetObjectCommandValue>());
            return new CellRangeChangeCommand<ClearRangeCommandValue>(
                CurrentSheet,
                cellRange,
                GetNumberOfOverlyingReportTableRows(cellRange),
                "SheetClear",
                "SheetUndoClear",
                m_BtClearAll.Text,
                m_BtClearAll.Text,
                clearCommandValue,
                clearCommandValue);
        }

        /// <summary>
        /// Create a clear command for the specified clear option.
        /// </summary>
        private IChangeCommand CreateClearCommand(ClearOption clearOption)
        {
            CellRange cellRange = CurrentCellSelection;
            // The current content of the range is captured for the given option, so that
            // "SheetUndoClear" can restore it. The same value object serves as both the new and
            // the old value.
            ClearRangeCommandValue clearCommandValue = new ClearRangeCommandValue(new RangeClearedEventArgs(cellRange, clearOption, GetCellRangeContent(clearOption, cellRange )), new List<SheetObjectCommandValue>());
            return new CellRangeChangeCommand<ClearRangeCommandValue>(
                CurrentSheet,
                cellRange,
                GetNumberOfOverlyingReportTableRows(cellRange),
                "SheetClear",
                "SheetUndoClear",
                m_BtClearAll.Text,
                m_BtClearAll.Text,
                clearCommandValue,
                clearCommandValue);
        }

        /// <summary>
        /// Create a command for changing an existing cell content.
        /// </summary>
        /// <param name="newContent"> The new content. Must not be null or must not contain more than one cell content, because only one cell can be changed at the same time. </param>
        /// <param name="oldContent"> The old content. Must not be null or must not contain more than one cell content, because only one cell can be changed at the same time. </param>
        /// <returns> The created command. </returns>
        private IChangeCommand CreateChangeCellFormatCommand(CellRangeContent newContent, CellRangeContent oldContent)
        {
            CellRange cellSelection = CurrentCellSelection;
            return new CellRangeChangeCommand<CellRangeContent>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "SheetChangeCellFormat",
                "SheetChangeCellFormat",
                Resources.ChangeCellFormat,
                Resources.ChangeCellFormat,
                newContent,
                oldContent);
        }

        /// <summary>
        /// Creates a command for changing the row height of the selected cell range.
        /// </summary>
        private IChangeCommand CreateRowHeightCommand(double rowHeight)
        {
            CellRange cellSelection = CurrentCellSelection;
            IList<double> oldHeights = GetRowHeights(cellSelection);
            IList<double> newHeights = new List<double>();
            // There is one entry per row in the selection, all with the same height. For example,
            // three selected rows and a height of 20 give [20, 20, 20], while oldHeights keeps the
            // original values for undo.
            for (int i = 0; i < oldHeights.Count; i++)
            {
                newHeights.Add(rowHeight);
            }

            return new CellRangeChangeCommand<IList<double>>(
                CurrentSheet,
                cellSelection,
                GetNumberOfOverlyingReportTableRows(cellSelection),
                "SheetRowHeight",
                "SheetRowHeight",
                m_BtRowHeight.Text,
                m_BtRowHeight.Text,
                newHeights,
                oldHeights);
        }

        /// <summary>
        /// Creates a command for changing the column width of the selected cell range.
        /// </summary>
        private IChangeCommand CreateColumnWidthCommand(double columnWidth)
        {
            CellRange cellSelection = CurrentCellSelection;
            IList<double> oldWidths = GetColumnWidths(cellSelection);
            IList<double> newWidths = new List<double>();
            // There is one new width per selected column, so the lists keep matching lengths. For
            // example, two columns give [w, w].
            for (int i = 0; i < oldWidths.Count; i++)
            {
                newWidths.Add(columnWidth);
            }

            return new CellRangeChangeCommand<IList<double>>(
                CurrentSheet,
                cellSelection,
                null, // with columns, we will not delete the overlying report table
                "SheetColumnWidth",
                "SheetColumnWidth",
                m_BtColumnWidth.Text,
                m_BtColumnWidth.Text,
                newWidths,
                oldWidths);
        }

        /// <summary>
        /// Creates a command for changing the default column width of the sheet.
        /// </summary>
        private IChangeCommand CreateDefaultColumnWidthCommand(double defaultWidth)
        {
            CellRange cellSelection = CurrentCellSelection;
            IList<double> oldWidths = GetColumnWidths(cellSelection);
            IList<double> newWidths = new List<double>();
            for (int i = 0; i < oldWidths.Count; i++)
            {
                newWidths.Add(defaultWidth);
            }

            // The redo sets the default width, but the undo uses "SheetColumnWidth" with the
            // captured old widths, which puts back each column's earlier width.
            return new CellRangeChangeCommand<IList<double>>(
                CurrentSheet,
                cellSelection,
                null, // with columns, we will not delete the overlying report table
                "SheetDefaultColumnWidth",
                "SheetColumnWidth",
                defaultWidthToolStripMenuItem.Text,
                defaultWidthToolStripMenuItem.Text,
                newWidths,
                oldWidths);
        }
    }
}
