/*
 * Builds undoable change commands for the formatting tab's sheet-level actions, and offers a few
 * static helpers for menus and fonts. Most factories read the current cell selection once and
 * query the command target or sheet for the value currently in force. They then pack a "new value"
 * operation and an "old value" operation, each with its own display text and value, into one
 * command, so the same object can both apply and revert the change. The static clipboard factories
 * take the sheet and selection as arguments instead of reading instance state. Dispose unhooks
 * this control from the editor and the linking ribbon control.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Grid;

using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class FormattingTab : UserControl
    {
        #region public methods

        /// <summary>
        /// AutoFit command
        /// </summary>
        private IChangeCommand CreateAutoFitColumnWidthCommand()
        {
            // The selection is read once into a local so that the width query and the command are
            // built from the same range.
            CellRange currentCellSelection = CurrentCellSelection;

            // The current widths are captured before autofit runs so the "SheetColumnWidth"
            // old-value operation can restore them exactly; the new value is null because autofit
            // works out the widths itself.
            IList<double> columnWidths = GetColumnWidths(currentCellSelection);

            // Unlike the row-based commands, this passes null for the overlying report table row
            // count.
            return new CellRangeChangeCommand<IList<double>>(CurrentSheet, currentCellSelection,
                                                             null,
                                                             "SheetAutoFitColumnWidth", //new value operation
                                                             "SheetColumnWidth",        //old value operation
                                                           autoFitColumnWidthToolStripMenuItem.Text,
                                                                   m_BtColumnWidth.Text,
                                                                   null,
                                                                   columnWidths);
        }

        /// <summary>
        /// AutoFit command
        /// </summary>
        private IChangeCommand CreateAutoFitRowHeightCommand()
        {
            CellRange currentCellSelection = CurrentCellSelection;

            // As with columns, the existing heights become the old value replayed by
            // "SheetRowHeight", while autofit receives a null new value.
            IList<double> rowHeights = GetRowHeights(currentCellSelection);

            // The overlying report table row count is computed for the same selection and handed
            // to the command with the range.
            return new CellRangeChangeCommand<IList<double>>(CurrentSheet,
                currentCellSelection,
                GetNumberOfOverlyingReportTableRows(currentCellSelection),
                "SheetAutoFitRowHeight", //new value operation
                "SheetRowHeight",        //old value operation
                autoFitRowHeightToolStripMenuItem.Text,
                m_BtRowHeight.Text,
                null,
                rowHeights);
        }

        /// <summary>
        /// Rename sheet command
        /// </summary>
        private IChangeCommand CreateRenameSheetCommand(string name)
        {
            //Name is the new value passed by command arg - we have to keep old value
            string oldName = m_CellFormatCommandTarget.QueryStatus("SheetSheetName", null) as string;

            // The old name is read before the command is built because the same "SheetRenameSheet"
            // operation serves both directions: applying passes name and undoing passes oldName.
            // If QueryStatus returns something other than a string, the "as" cast leaves oldName
            // null.
            CellRange currentCellSelection = CurrentCellSelection;

            return new CellRangeChangeCommand<String>(CurrentSheet,
                currentCellSelection,
                GetNumberOfOverlyingReportTableRows(currentCellSelection),
                "SheetRenameSheet",        //new value operation
                "SheetRenameSheet",        //old value operation
                renameSheetToolStripMenuItem.Text,
                renameSheetToolStripMenuItem.Text,
                name,
                oldName);
        }

        /// <summary>
        /// Protect sheet command
        /// </summary>
        private IChangeCommand CreateSheetProtectionCommand(bool protect)
        {
            CellRange currentCellSelection = CurrentCellSelection;

            // The unboxing cast needs QueryStatus to return a boxed bool; a null result would
            // throw NullReferenceException and any other type InvalidCastException. The value is
            // captured so that undo can pass it back through the same "SheetProtection" operation.
            bool oldValue = (bool)m_CellFormatCommandTarget.QueryStatus("SheetIsProtected", null);

            return new CellRangeChangeCommand<bool>(CurrentSheet, currentCellSelection,
                                                     GetNumberOfOverlyingReportTableRows(currentCellSelection),
                                                     "SheetProtection",       //new value operation
                                                     "SheetProtection",        //old value operation
                                                     toolStripButtonProtectSheet.Text,
                                                     toolStripButtonProtectSheet.Text,
                                                     protect,
                                                     oldValue);
        }

        /// <summary>
        /// Lock Cell command
        /// </summary>
        private IChangeCommand CreateLockCellCommand(bool lockCell)
        {
            CellRange currentCellSelection = CurrentCellSelection;

            // The current lock state of the selected cells is captured as the undo value for the
            // symmetric "SheetLockCell" operation; the same unboxing rule applies.
            bool oldValue = (bool)m_CellFormatCommandTarget.QueryStatus("SheetCellsLocked", null);

            return new CellRangeChangeCommand<bool>(CurrentSheet,
                currentCellSelection,
                GetNumberOfOverlyingReportTableRows(currentCellSelection),
                "SheetLockCell",       //new value operation
                "SheetLockCell",        //old value operation
                toolStripButtonLockCell.Text,
                toolStripButtonLockCell.Text,
                lockCell,
                oldValue);
        }

        /// <summary>
        /// Lock graphical object command
        /// </summary>
        private IChangeCommand CreateLockGraphicalObjectCommand(bool lockGraphicalObject)
        {
            CellRange currentCellSelection = CurrentCellSelection;

            // The current graphical-object lock state becomes the undo value, read and cast in the
            // same way as the cell lock state.
            bool oldValue = (bool)m_CellFormatCommandTarget.QueryStatus("SheetGraphicalObjectsLocked", null);

            return new CellRangeChangeCommand<bool>(CurrentSheet,
                currentCellSelection,
                GetNumberOfOverlyingReportTableRows(currentCellSelection),
                "SheetLockGraphicalObject",       //new value operation
                "SheetLockGraphicalObject",        //old value operation
                toolStripButtonLockGraphicalObject.Text,
                toolStripButtonLockGraphicalObject.Text,
                lockGraphicalObject,
                oldValue);
        }

        /// <summary>
        /// Show and hide are exact inverses, so no values are stored; undo simply runs the opposite
        /// operation on the same range.
        /// </summary>
        private IChangeCommand CreateShowRowsCommand()
        {
            CellRange currentCellSelection = CurrentCellSelection;

            return new SimpleCellRangeChangeCommand(CurrentSheet,
                currentCellSelection,
                GetNumberOfOverlyingReportTableRows(currentCellSelection),
                "SheetShowRows",
                "SheetHideRows",
               m_BtShowRows.Text,
               m_BtHideRows.Text);
        }

        /// <summary>
        /// Mirror of the show-rows command: "SheetHideRows" applies and "SheetShowRows" reverts,
        /// with the button texts swapped to match.
        /// </summary>
        private IChangeCommand CreateHideRowsCommand()
        {
            CellRange currentCellSelection = CurrentCellSelection;

            return new SimpleCellRangeChangeCommand(CurrentSheet,
                currentCellSelection,
                GetNumberOfOverlyingReportTableRows(currentCellSelection),
                "SheetHideRows",
                "SheetShowRows",
               m_BtHideRows.Text,
               m_BtShowRows.Text);
        }

        /// <summary>
        /// The column commands pass the selection property straight through and give null as the
        /// overlying row count.
        /// </summary>
        private IChangeCommand CreateShowColumnsCommand()
        {
            return new SimpleCellRangeChangeCommand(CurrentSheet,
                    CurrentCellSelection,
                    null,
                    "SheetShowColumns",
                    "SheetHideColumns",
                    m_BtShowColumns.Text,
                    m_BtHideColumns.Text);
        }

        /// <summary>
        /// Inverse pair of the show-columns command, with operation names and display texts
        /// swapped.
        /// </summary>
        private IChangeCommand CreateHideColumnsCommand()
        {
            return new SimpleCellRangeChangeCommand(CurrentSheet,
                    CurrentCellSelection,
                    null,
                    "SheetHideColumns",
                    "SheetShowColumns",
                    m_BtHideColumns.Text,
                    m_BtShowColumns.Text);
        }

        /// <summary>
        /// Move/Copy Sheet command
        /// </summary>
        private IChangeCommand CreateMoveSheetCommand(int index, bool makeCopy)
        {
            // The target index and copy flag travel together in one MoveSheetCommandValue; the old
            // value is null and both directions name the same operation.
            return new ChangeCommand<MoveSheetCommandValue>("ReportDefinitionMoveSheet", "ReportDefinitionMoveSheet", moveOrCopySheetToolStripMenuItem.Text, moveOrCopySheetToolStripMenuItem.Text,
                                   new MoveSheetCommandValue(index, makeCopy),
                                   null);
        }

        /// <summary>
        /// External linking update command
        /// </summary>
        private IChangeCommand CreateUpdateExternalReferencesCommand()
        {
            // No values are carried; the update operation is given under the same name for both
            // directions.
            return new SimpleChangeCommand("ReportDefinitionUpdateExternalReferences", "ReportDefinitionUpdateExternalReferences", toolStripButtonUpdateExternalReferences.Text, toolStripButtonUpdateExternalReferences.Text);
        }

        /// <summary>
        /// External linking update settings command
        /// </summary>
        private IChangeCommand CreateChangeAutoUpdateExternalReferencesCommand(bool oldValue, bool newValue)
        {
            // Note the argument order: newValue is passed before oldValue, although this method's
            // parameters list oldValue first. The checkbox is cast to ToolStripItem to read its
            // Text.
            return new ChangeCommand<bool>("ReportDefinitionChangeAutoUpdateExternalReferences", "ReportDefinitionChangeAutoUpdateExternalReferences", ((ToolStripItem)toolStripCheckBoxAutomaticUpdate).Text, ((ToolStripItem)toolStripCheckBoxAutomaticUpdate).Text, newValue, oldValue);
        }

        /// <summary>
        /// Show formulas command
        /// </summary>
        private IChangeCommand CreateShowFormulasCommand(bool oldValue, bool newValue)
        {
            // Same newValue-then-oldValue ordering as the auto-update command, with both display
            // texts taken from the show-formulas button.
            return new ChangeCommand<bool>("ReportDefinitionShowFormulas", "ReportDefinitionShowFormulas", toolStripButtonShowFormulas.Text, toolStripButtonShowFormulas.Text, newValue, oldValue);
        }

        /// <summary>
        /// Static, so callers outside a FormattingTab can build it. The sheet itself is asked for
        /// the overlying report table row count for the given selection, and a null result is kept
        /// as a null int?.
        /// </summary>
        public static IChangeCommand CreatePasteCommand(PasteOption pasteOption, ISheetDescription sheet, CellRange currentSelection)
        {
            int? numberOfOverlyingReportTableRows = (int?)sheet.QueryStatus("SheetNumberOfOverlyingReportTableRows", currentSelection);
            // Paste is reverted by a separate "SheetUndoPaste" operation; the paste option is the
            // only value carried, and the old value is null.
            return new CellRangeChangeCommand<object>(sheet, currentSelection, numberOfOverlyingReportTableRows,
                                              "SheetPaste",        //new value operation
                                              "SheetUndoPaste",        //old value operation
                                              Resources.PasteCommandName,       //new value display string
                                              Resources.PasteCommandName,       //old value display string

                                              pasteOption,           //new value operation value
                                              null);           //old value operation value  
        }

        public static IChangeCommand CreateCopyCommand()
        {
            // Both directions name "SheetCopy", and the old-value display text is empty.
            return new SimpleChangeCommand("SheetCopy", "SheetCopy", Resources.CopyCommandName, string.Empty ); //should never be shown to user
        }

        public static IChangeCommand CreateCutCommand(ISheetDescription curSheet)
        {
            // The selection comes from the sheet's cell renderer, not from this control's
            // CurrentCellSelection, which keeps the method static.
            CellRange currentSelection = curSheet.Renderer.CellRenderer.Selection;
            int? numberOfOverlyingReportTableRows = (int?)curSheet.QueryStatus("SheetNumberOfOverlyingReportTableRows", currentSelection);
            // Cut is reverted by running "SheetPaste" on the same range, so its undo text is the
            // paste command name; both operation values are null.
            return new CellRangeChangeCommand<object>(curSheet,
                currentSelection,
                numberOfOverlyingReportTableRows,
                                  "SheetCut", //new value operation
                                  "SheetPaste", //old value operation
                                  Resources.CutCommandName, //new value display string
                                  Resources.PasteCommandName, //old value display string

                                  null, //new value operation value
                                  null);//old value operation value                                                     
        }
        #endregion

        #region public static functions

        /// <summary>
        /// Checks whether all items of the collection, apart from separators, are disabled.
        /// </summary>
        /// <returns>true if no item other than a separator is enabled.</returns>
        public static bool AreAllItemsDisabled(ToolStripItemCollection items)
        {
            // Enabled separators do not count as enabled items, and an empty collection yields
            // true because the loop never returns false.
            foreach (ToolStripItem item in items)
            {
                if (item.Enabled)
                {
                    if ((item is ToolStripSeparator) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Obtain the fontstyle for a font supported for a specific font family.
        /// </summary>
        public static FontStyle GetAvailableFontStyle(string fontFamilyName, bool bold, bool italic, bool underline)
        {
            // The FontFamily constructor throws ArgumentException when no installed family matches
            // the name. The base style is the first style the family supports, in the order
            // Regular, Bold, Italic, Strikeout, with Underline as the fallback. Example: a family
            // supporting only Bold and Italic starts with Bold; with bold=false and italic=true
            // the result is Bold|Italic, so Bold stays even though it was not requested.
            FontFamily fFamily = new FontFamily(fontFamilyName);
            FontStyle fontstyle;
            //Take care that the font fontstyle is available (if not take the first available one)
            if (fFamily.IsStyleAvailable(FontStyle.Regular))            // Regular
                fontstyle = FontStyle.Regular;
            else if (fFamily.IsStyleAvailable(FontStyle.Bold))          //Bold
                fontstyle = FontStyle.Bold;
            else if (fFamily.IsStyleAvailable(FontStyle.Italic))       //Italic
                fontstyle = FontStyle.Italic;
            else if (fFamily.IsStyleAvailable(FontStyle.Strikeout))     // StrikeOut?
                fontstyle = FontStyle.Strikeout;
            else                                                        // Take Underline
                fontstyle = FontStyle.Underline;

            // Each requested flag is OR-ed in only when the family supports that style, so an
            // unsupported request is silently dropped instead of producing a style the family
            // cannot render.
            if (fFamily.IsStyleAvailable(FontStyle.Bold))
            {
                if (bold)
                    fontstyle |= FontStyle.Bold;
            }
            if (fFamily.IsStyleAvailable(FontStyle.Italic))
            {
                if (italic)
                    fontstyle |= FontStyle.Italic;
            }
            if (fFamily.IsStyleAvailable(FontStyle.Underline))
            {
                if (underline)
                    fontstyle |= FontStyle.Underline;
            }

            return fontstyle;
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Only the designer components depend on the disposing flag; the unhooking below runs on
        /// every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            // Unsubscribing stops the editor from calling OnCommandTargetStatusChanged on this
            // control after it is disposed, and removes the editor's reference to it through the
            // delegate.
            m_PrinterLayoutEditor.StatusChanged -= OnCommandTargetStatusChanged;
            // detach binding. Don't let disposed Ribbon linking UI send change commands.
            m_GeneralLinkSettingsRibbonToolStripControl.ChangeCommandTarget = null;
            // The linking control is disposed only after its command target has been cleared, so
            // it cannot send change commands while being torn down.
            m_GeneralLinkSettingsRibbonToolStripControl.Dispose();

            // The base class is disposed last, after this control's own resources and handlers
            // have been released.
            base.Dispose(disposing);
        }
        #endregion
    }
}
