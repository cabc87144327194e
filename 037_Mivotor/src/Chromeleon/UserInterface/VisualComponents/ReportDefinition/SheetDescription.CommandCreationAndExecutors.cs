/*
 * Serializes a sheet description into a formatted target and builds and runs the undoable commands
 * that edit the sheet. WriteTo writes the sheet settings, then the graphical and report-table
 * objects, then a Rows tree. That tree holds only cells that have an entry or whose column has a
 * non-default width. To write per-cell formats it borrows the cell renderer's selection and puts
 * it back at the end. The Create methods pair a new value with the previous one in change
 * commands, and the executors apply a command, push it on the undo stack and mostly mark the sheet
 * modified and raise a status notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    ///   Description of an Excel sheet, i.e. cellvalues, cell format, views options, page layout options
    ///   and print area.
    /// </summary>
    internal partial class SheetDescription : ISheetDescription
    {
        #region ICmFormattedSerializable implementation

        /// <summary>
        ///   <see cref="ICmFormattedSerializable.WriteTo" />
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Properties.Resources.SheetDescription_Name_DisplayName, Name);
            target.WriteProperty(
                Properties.Resources.SheetDescription_Protected_DisplayName,
                Protected.ToString(CultureInfo.CurrentCulture));
            // Page setup, view options and the auto-repeat area are passed through an `as` cast,
            // so only objects that implement ICmFormattedSerializable are written as such.
            target.WriteObject(
                Properties.Resources.SheetDescription_PageSetup_DisplayName,
                Renderer.PageSetup as ICmFormattedSerializable);
            target.WriteObject(
                Properties.Resources.SheetDescription_ViewOptions_DisplayName,
                Renderer.ViewOptions as ICmFormattedSerializable);
            target.WriteObject(
                Properties.Resources.SheetDescription_AutorepeatArea_DisplayName,
                AutoRepeatAreaDescription as ICmFormattedSerializable);
            // Both object sub-targets are created before the loop, so each appears in the output
            // even when the sheet holds no object of that kind.
            ICmFormattedSerializationTarget graphicalObjectsSubTarget = target.AddSubObject(
                Properties.Resources.SheetDescription_GraphicalObjects_DisplayName, "GraphicalObjects");
            ICmFormattedSerializationTarget reportTableObjectsSubTarget = target.AddSubObject(
                Properties.Resources.SheetDescription_ReportTableObjects_DisplayName, "ReportTableObjects");
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                // The two type tests are independent, so an object that implements both interfaces
                // is written into both sub-targets.
                IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
                if (graphicalObject != null)
                {
                    graphicalObjectsSubTarget.WriteObject(
                        graphicalObject.Name, graphicalObject as ICmFormattedSerializable, graphicalObject.Id);
                }
                IReportTableObject reportTableObject = sheetObject as IReportTableObject;
                if (reportTableObject != null)
                {
                    reportTableObjectsSubTarget.WriteObject(
                        reportTableObject.Name, reportTableObject as ICmFormattedSerializable, reportTableObject.Id);
                }
            }
            ICmFormattedSerializationTarget rowsMainTarget = target.AddSubObject(
                Properties.Resources.SheetDescription_Rows_DisplayName, "Rows");
            // The cell-format pass below moves the selection cell by cell, so the user's selection
            // is saved here and restored after the loop.
            CellRange backupSheetSelection = Renderer.CellRenderer.Selection;

            int lastRow = Renderer.LastRow;
            int lastColumn = Renderer.LastColumn;

            // Caches, per column index, whether that column's width differs from its default. The
            // width is compared once per column instead of once per cell.
            Dictionary<int, bool> dict = new Dictionary<int, bool>();
            for (int rowIndex = 0; rowIndex <= lastRow; ++rowIndex)
            {
                // A row sub-target is created lazily, on the first cell of the row that must be
                // written, so rows with nothing to write leave no entry.
                ICmFormattedSerializationTarget rowTarget = null;
                for (int columnIndex = 0; columnIndex <= lastColumn; ++columnIndex)
                {
                    bool writeCellValue = false;
                    IReportFormulaObject formulaObject = null;
                    // CellRange takes the column first and the row second here; the lookup returns
                    // the sheet object that covers this single cell, if any.
                    ICellObject cellObject = SheetObjectCollection.Find(new CellRange(columnIndex, rowIndex));
                    if (cellObject != null)
                    {
                        IReportTableObject reportTableObject = cellObject as IReportTableObject;
                        if (reportTableObject != null)
                        {
                            // Only Write real formula, no flattened formula
                            writeCellValue =
                                !reportTableObject.Table.ReportTable.IsChromeleonFormula(
                                    rowIndex - reportTableObject.Range.Top, columnIndex - reportTableObject.Range.Left);
                        }
                        else
                        {
                            writeCellValue = true;
                        }
                        // Only cells that belong to a sheet object can carry a formula object; for
                        // plain cells this stays null and the renderer's entry is used.
                        formulaObject = cellObject as IReportFormulaObject;
                    }
                    else
                    {
                        writeCellValue = true;
                    }
                    if (writeCellValue)
                    {
                        string cellEntry;

                        if (formulaObject != null)
                        {
                            // A formula object's own formula text takes the place of the
                            // renderer's entry, so the formula is stored and not its displayed
                            // value.
                            cellEntry = formulaObject.Formula;
                        }
                        else
                        {
                            cellEntry = Renderer.CellRenderer.GetEntry(rowIndex, columnIndex);
                        }

                        // initialize dictionary
                        if (!dict.ContainsKey(columnIndex))
                        {
                            // The width comparison is made only for columns that reach this point,
                            // that is, columns with at least one cell whose value may be written.
                            dict.Add(columnIndex, (Renderer.GetColumnWidth(columnIndex) != Renderer.GetDefaultColumnWidth(columnIndex)));
                        }

                        // A cell is written if it has an entry, or if its column has a custom
                        // width so the width can be stored. Example: column C has a custom width
                        // and C6 is empty; row 6 still gets a Column entry holding only the width.
                        if (!String.IsNullOrEmpty(cellEntry) || dict[columnIndex] == true)
                        {
                            if (rowTarget == null)
                            {
                                rowTarget = rowsMainTarget.AddSubObject(
                                    String.Format(CultureInfo.CurrentCulture, Properties.Resources.SheetDescription_Row_DisplayName, rowIndex + 1), "Row", "Row" + rowIndex);

                                // The row height is left out only when the conditions define
                                // "SystemTest" with that same value. Otherwise the height is
                                // written with one decimal in the current culture.
                                if (!"SystemTest".Equals(target.Conditions.GetDefinedValue("SystemTest")))
                                {
                                    rowTarget.WriteProperty(
                                        Properties.Resources.SheetDescription_RowHeight_DisplayName,
                                        Renderer.GetRowHeight(rowIndex).ToString("0.0", CultureInfo.CurrentCulture));
                                }
                            }
                            // Each written cell becomes a Column sub-object named after the column
                            // index converted to cell-address form.
                            ICmFormattedSerializationTarget columnTarget = rowTarget.AddSubObject(
                                String.Format(
                                    CultureInfo.CurrentCulture, Properties.Resources.SheetDescription_Column_DisplayName,
                                    CellRange.ConvertColumnToCellAdressFormat(columnIndex)),
                                "Column");
                            // The custom width is repeated on every written cell of that column,
                            // not stored once per column.
                            if (dict[columnIndex] == true)
                            {
                                columnTarget.WriteProperty(
                                    Properties.Resources.SheetDescription_ColumnWidth_DisplayName,
                                    Renderer.GetColumnWidth(columnIndex).ToString("0.0", CultureInfo.CurrentCulture));
                            }
                            if (String.IsNullOrEmpty(cellEntry) == false)
                            {

                                columnTarget.WriteProperty(
                                    Properties.Resources.SheetDescription_CellEntry_DisplayName, cellEntry);
                                // Formats are written only when the target defines the
                                // "SerializeCellFormatsCondition" value.
                                if (target.Conditions.GetDefinedValue("SerializeCellFormatsCondition") !=
                                    null && target.Conditions.GetDefinedValue("SerializeCellFormatsCondition") != null)
                                {
                                    // The cell renderer writes the formats of its current
                                    // selection, so the selection is narrowed to this one cell
                                    // first.
                                    Renderer.CellRenderer.Selection = new CellRange(columnIndex, rowIndex);
                                    (Renderer.CellRenderer as ICmFormattedSerializable).WriteTo(columnTarget);
                                }
                                // A formula object is written only with a non-empty entry, and its
                                // Id is passed along with it.
                                if (formulaObject != null)
                                {
                                    columnTarget.WriteObject(
                                        formulaObject.Name,
                                        formulaObject as ICmFormattedSerializable,
                                        formulaObject.Id);
                                }
                            }
                        }
                    }
                }
            }

            // When no selection existed before, the selection is left on the last cell whose
            // formats were written.
            if (backupSheetSelection != null)
            {
                Renderer.CellRenderer.Selection = backupSheetSelection;
            }
        }
        #endregion ICmFormattedSerializable implementation

        #region Command Creation

        /// <summary>
        /// The command covers the active cell and records how many report-table rows lie above it.
        /// It pairs the typed text as the new value with m_BackupEditString as the value to return
        /// to.
        /// </summary>
        private IChangeCommand CreateChangeCellValueCommand(string editString, CellRange activeCell)
        {
            return new CellRangeChangeCommand<string>(
                this, activeCell, GetNumberOfReportTableRowsAboveRow(activeCell, false),
                "SheetChangeCellValue", "SheetChangeCellValue",
                Properties.Resources.ChangeCellValueCommandName, Properties.Resources.ChangeCellValueCommandName,
                editString, m_BackupEditString);
        }

        /// <summary>
        /// The command targets the object by Id, not by reference. The new value is the object's
        /// current cell coordinates and the old value is m_BackupGraphicalObjectCellRange, which
        /// must hold the position from before the resize.
        /// </summary>
        private IChangeCommand CreateGraphicalObjectResizeCommand(IGraphicalObject graphicalObject)
        {
            return new SheetObjectChangeCommand<GraphicalObjectCellRange>(
                this, graphicalObject.Id,
                "SheetResizeGraphicalObject", "SheetResizeGraphicalObject",
                Properties.Resources.ResizeObjectCommandName, Properties.Resources.ResizeObjectCommandName,
                graphicalObject.CellCoordinates, m_BackupGraphicalObjectCellRange);
        }

        /// <summary>
        /// Built like the resize command, with its own identifiers and names;
        /// m_BackupGraphicalObjectCellRange must hold the position from before the move.
        /// </summary>
        private IChangeCommand CreateGraphicalObjectMoveCommand(IGraphicalObject graphicalObject)
        {
            return new SheetObjectChangeCommand<GraphicalObjectCellRange>(
                this, graphicalObject.Id,
                "SheetMoveGraphicalObject", "SheetMoveGraphicalObject",
                Properties.Resources.MoveObjectCommandName, Properties.Resources.MoveObjectCommandName,
                graphicalObject.CellCoordinates, m_BackupGraphicalObjectCellRange);
        }

        private IChangeCommand CreateMoveRangeCommand(RangeMovedEventArgs e)
        {
            // The command range is the box that encloses both source and target. Example: start
            // (left 2, top 3, right 4, bottom 5) and end (6, 1, 8, 3) give (2, 1, 8, 5).
            CellRange backupRange = new CellRange(
                Math.Min(e.StartRange.Left, e.EndRange.Left), Math.Min(e.StartRange.Top, e.EndRange.Top),
                Math.Max(e.StartRange.Right, e.EndRange.Right), Math.Max(e.StartRange.Bottom, e.EndRange.Bottom));
            // The old value swaps start and end ranges and keeps the content captured before the
            // operation and the copy flag, so it describes the move back.
            return new CellRangeChangeCommand<RangeMovedEventArgs>(
                this, backupRange, GetNumberOfReportTableRowsAboveRow(backupRange, false),
                "SheetMoveRange", "SheetMoveRange",
                Properties.Resources.MoveRangeCommandName, Properties.Resources.MoveRangeCommandName, e,
                new RangeMovedEventArgs(
                    e.EndRange, e.StartRange, e.ContentBeforeEndOfOperation, e.CopyFlag));
        }

        private IChangeCommand CreateFillRangeCommand(RangeFilledEventArgs e)
        {
            // The command range is only the fill target. The old value is rebuilt from the same
            // start and end ranges plus the content captured before the fill; unlike a move, the
            // ranges are not swapped.
            return new CellRangeChangeCommand<RangeFilledEventArgs>(
                this, e.EndRange, GetNumberOfReportTableRowsAboveRow(e.EndRange, false),
                "SheetFillRange", "SheetFillRange",
                Properties.Resources.FillRangeCommandName, Properties.Resources.FillRangeCommandName, e,
                new RangeFilledEventArgs(e.StartRange, e.EndRange, e.ContentBeforeEndOfOperation));
        }

        private IChangeCommand CreateClearRangeCommand(ClearRangeCommandValue deleteRangeCommandValue)
        {
            // The same ClearRangeCommandValue serves as both new and old value. Here the two
            // identifiers differ ("SheetClear" and "SheetUndoClear"), unlike most commands in this
            // file.
            return new CellRangeChangeCommand<ClearRangeCommandValue>(
                this, deleteRangeCommandValue.RangeClearedEventArgs.ClearedRange,
                GetNumberOfReportTableRowsAboveRow(deleteRangeCommandValue.RangeClearedEventArgs.ClearedRange, false),
                "SheetClear", "SheetUndoClear",
                Properties.Resources.ClearCommandName, Properties.Resources.ClearCommandName, deleteRangeCommandValue,
                deleteRangeCommandValue);
        }

        private IChangeCommand CreateRemoveGraphicalObjectCommand(IList<SheetObjectCommandValue> deletedSheetObjects)
        {
            // The command range is the current cell selection, not the position of the removed
            // objects.
            CellRange activeCell = Renderer.CellRenderer.Selection;
            // The one list of removed sheet objects is used as both new and old value, with a
            // separate undo identifier.
            return
                new CellRangeChangeCommand<IList<SheetObjectCommandValue>>(this, activeCell,
                    GetNumberOfReportTableRowsAboveRow(activeCell, false), "SheetRemoveGraphicalObject",
                    "SheetUndoRemoveGraphicalObject",
                    Properties.Resources.RemoveObjectCommandName, Properties.Resources.RemoveObjectCommandName,
                    deletedSheetObjects, deletedSheetObjects);
        }

        /// <summary>
        /// Static and not tied to a sheet range: it builds a plain ChangeCommand whose display
        /// names both come from the given commandName, with the new list placed before the old one.
        /// </summary>
        private static IChangeCommand CreateChangeGraphicalObjectCellRange(
            IList<GraphicalObjectCellRangeCommandValue> oldValue, IList<GraphicalObjectCellRangeCommandValue> newValue, string commandName)
        {
            return
                new ChangeCommand<IList<GraphicalObjectCellRangeCommandValue>>(
                    "SheetChangeGraphicalObjectsCellRange", "SheetChangeGraphicalObjectsCellRange", commandName, commandName, newValue,
                    oldValue);
        }
        #endregion Command Creation

        #region Command Executors

        private void SetLockGraphicalObject(IChangeCommand command)
        {
            // The command value is the requested lock state: true locks, false unlocks.
            CellRangeChangeCommand<bool> rangeChangeCommand = command as CellRangeChangeCommand<bool>;
            try
            {
                // The privilege check runs only when the parent has a data item. Locking needs
                // "ProtectReportTemplate" and unlocking needs "UnprotectReportTemplate".
                if (Parent.DataItem != null)
                {
                    if (rangeChangeCommand.Value)
                    {
                        AccessCheck.CheckPrivilege(Parent.DataItem, "ProtectReportTemplate");
                    }
                    else
                    {
                        AccessCheck.CheckPrivilege(Parent.DataItem, "UnprotectReportTemplate");
                    }
                }

                // The check comes before any change, so a denied privilege leaves the objects
                // unchanged and the command off the undo stack. The new state applies to every
                // currently selected graphical object.
                foreach (IGraphicalObject graphicalObject in SelectedGraphicalObjects)
                {
                    graphicalObject.Locked = rangeChangeCommand.Value;
                }

                AddCommandToUndoStack(command);
                IsModified = true;
                NotifyStatusChanged("GraphicalObjectLockChanged");

                // Update formula bar.
                m_Parent.NotifyFormulaSelectionChanged();
            }
            catch (MissingPrivilegeException e)
            {
                // The missing-privilege error is wrapped in the report definition's access-denied
                // exception and passed to the caller.
                throw new ReportDefinitionAccessDeniedException(e);
            }
        }

        private void SetLockCell(IChangeCommand command)
        {
            CellRangeChangeCommand<bool> rangeChangeCommand = command as CellRangeChangeCommand<bool>;
            try
            {
                // Same privilege rule as for graphical objects: protect privilege to lock,
                // unprotect privilege to unlock, checked only when a data item exists.
                if (Parent.DataItem != null)
                {
                    if (rangeChangeCommand.Value)
                    {
                        AccessCheck.CheckPrivilege(Parent.DataItem, "ProtectReportTemplate");
                    }
                    else
                    {
                        AccessCheck.CheckPrivilege(Parent.DataItem, "UnprotectReportTemplate");
                    }
                }

                // The selection is set to the command's range first because SetCellProtection acts
                // on the current selection; the selection stays there afterwards.
                Renderer.CellRenderer.Selection = GetCurrentSelectionFromCommand(rangeChangeCommand);
                Renderer.CellRenderer.SetCellProtection(rangeChangeCommand.Value);
                if (rangeChangeCommand.Value)
                {
                    // After locking, the cached flag is read back from the renderer rather than
                    // set to true; after unlocking, it is simply false.
                    m_IsCurrentSelectionProtected = Renderer.CellRenderer.GetCellProtection();
                }
                else
                {
                    m_IsCurrentSelectionProtected = false;
                }

                // Marks the cached protection flag as valid for the current selection.
                m_CheckedCurrentSelectionProtected = true;
                AddCommandToUndoStack(command);
                IsModified = true;
                NotifyStatusChanged("CellsLockChanged");

                // Update formula bar.
                m_Parent.NotifyFormulaSelectionChanged();
            }
            catch (MissingPrivilegeException e)
            {
                throw new ReportDefinitionAccessDeniedException(e);
            }
        }

        private void SetProtection(IChangeCommand command)
        {
            CellRangeChangeCommand<bool> sheetChangeCommand = command as CellRangeChangeCommand<bool>;
            try
            {
                // The sheet-wide protection uses the same privilege pair as cell and object
                // locking.
                if (Parent.DataItem != null)
                {
                    if (sheetChangeCommand.Value)
                    {
                        AccessCheck.CheckPrivilege(Parent.DataItem, "ProtectReportTemplate");
                    }
                    else
                    {
                        AccessCheck.CheckPrivilege(Parent.DataItem, "UnprotectReportTemplate");
                    }
                }

                // Unlike the lock executors, this sets only Protected; it neither sets IsModified
                // nor raises a status notification.
                Protected = sheetChangeCommand.Value;
                AddCommandToUndoStack(command);

                // Update formula bar.
                m_Parent.NotifyFormulaSelectionChanged();
            }
            catch (MissingPrivilegeException e)
            {
                throw new ReportDefinitionAccessDeniedException(e);
            }
        }

        private void ViewScaleFactor(IChangeCommand command)
        {
            SheetChangeCommand<int> sheetChangeCommand = command as SheetChangeCommand<int>;
            // The scale goes into the renderer's view options; IsModified is set, so the scale
            // counts as a sheet change.
            m_SheetRenderer.ViewOptions.ViewScale = sheetChangeCommand.Value;
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                // Only instances of the concrete GraphicalObject class are re-rendered, so they
                // are drawn again at the new scale.
                GraphicalObject graphicalObject = sheetObject as GraphicalObject;
                if (graphicalObject != null) graphicalObject.Render();
            }
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("SheetViewChanged");
        }

        private void ShowHeadings(IChangeCommand command)
        {
            SheetChangeCommand<bool> sheetChangeCommand = command as SheetChangeCommand<bool>;
            // One value switches column and row headings together.
            m_SheetRenderer.ViewOptions.DisplayColumnHeadings = sheetChangeCommand.Value;
            m_SheetRenderer.ViewOptions.DisplayRowHeadings = sheetChangeCommand.Value;
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("SheetViewChanged");
        }

        private void ShowGridlines(IChangeCommand command)
        {
            SheetChangeCommand<bool> sheetChangeCommand = command as SheetChangeCommand<bool>;
            m_SheetRenderer.ViewOptions.DisplayGridlines = sheetChangeCommand.Value;
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("SheetViewChanged");
        }

        private void PageSetup(IChangeCommand command)
        {
            SheetChangeCommand<IPageSetup> sheetChangeCommand = command as SheetChangeCommand<IPageSetup>;
            // Update takes all settings from the command's page setup, so the current print area
            // is saved here and written back right after. The page setup command therefore never
            // changes the print area.
            CellRange originalPrintArea = m_SheetRenderer.PageSetup.PrintArea;
            m_SheetRenderer.PageSetup.Update(sheetChangeCommand.Value);
            m_SheetRenderer.PageSetup.PrintArea = originalPrintArea;
            // Page breaks are switched on after every page setup change.
            m_SheetRenderer.PageSetup.ShowPageBreaks = true;
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("PageSetupChanged");
        }

        private void PrintHeadings(IChangeCommand command)
        {
            SheetChangeCommand<bool> sheetChangeCommand = command as SheetChangeCommand<bool>;
            m_SheetRenderer.PageSetup.PrintColumnHeadings = sheetChangeCommand.Value;
            m_SheetRenderer.PageSetup.PrintRowHeadings = sheetChangeCommand.Value;
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("PageLayoutChanged");
        }

        private void PrintGridlines(IChangeCommand command)
        {
            SheetChangeCommand<bool> sheetChangeCommand = command as SheetChangeCommand<bool>;
            m_SheetRenderer.PageSetup.PrintGridlines = sheetChangeCommand.Value;
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("PageLayoutChanged");
        }

        private void PrintScaling(IChangeCommand command)
        {
            SheetChangeCommand<PrintScalingValue> sheetChangeCommand = command as SheetChangeCommand<PrintScalingValue>;
            // When fit-to-pages is off, the page counts are reset to 1. When it is on, they are
            // kept at 1 or more: a requested 0 wide and 3 tall becomes 1 and 3.
            m_SheetRenderer.PageSetup.FitToPages = sheetChangeCommand.Value.FitToPages;
            if (!m_SheetRenderer.PageSetup.FitToPages)
            {
                m_SheetRenderer.PageSetup.FitToPagesWide = 1;
                m_SheetRenderer.PageSetup.FitToPagesTall = 1;
            }
            else
            {
                m_SheetRenderer.PageSetup.FitToPagesWide = Math.Max(sheetChangeCommand.Value.FitToPagesWide, 1);
                m_SheetRenderer.PageSetup.FitToPagesTall = Math.Max(sheetChangeCommand.Value.FitToPagesTall, 1);
            }
            // The scale factor is copied in both cases, whatever the fit-to-pages setting.
            m_SheetRenderer.PageSetup.ScaleFactor = sheetChangeCommand.Value.ScaleFactor;
            m_SheetRenderer.PageSetup.ShowPageBreaks = true;
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("PageLayoutChanged");
        }

        private void RemoveAllPageBreaks(IChangeCommand command)
        {
            CellRangeChangeCommand<IList<CellRange>> cellRangeChangeCommand =
                command as CellRangeChangeCommand<IList<CellRange>>;
            // After the change, the command's value is replaced with the renderer's row page
            // breaks, so the command stored on the undo stack holds the resulting break list.
            m_SheetRenderer.PageSetup.RemoveAllPageBreaks();
            cellRangeChangeCommand.Value = m_SheetRenderer.PageSetup.RowPageBreaks;
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("PageLayoutChanged");
        }

        private void RemovePageBreak(IChangeCommand command)
        {
            CellRangeChangeCommand<IList<CellRange>> cellRangeChangeCommand =
                command as CellRangeChangeCommand<IList<CellRange>>;
            // The break to remove is found from the selection stored in the command, not from the
            // live selection.
            m_SheetRenderer.PageSetup.RemovePageBreak(GetCurrentSelectionFromCommand(cellRangeChangeCommand));
            cellRangeChangeCommand.Value = m_SheetRenderer.PageSetup.RowPageBreaks;
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("PageLayoutChanged");
        }

        private void AddPageBreak(IChangeCommand command)
        {
            CellRangeChangeCommand<IList<CellRange>> cellRangeChangeCommand =
                command as CellRangeChangeCommand<IList<CellRange>>;
            // As with removal, the break is placed at the command's selection, and the resulting
            // row break list is written back into the command.
            m_SheetRenderer.PageSetup.AddPageBreak(GetCurrentSelectionFromCommand(cellRangeChangeCommand));
            cellRangeChangeCommand.Value = m_SheetRenderer.PageSetup.RowPageBreaks;
            IsModified = true;
            AddCommandToUndoStack(command);
            NotifyStatusChanged("PageLayoutChanged");
        }

        #endregion Command Executors
    }
}
