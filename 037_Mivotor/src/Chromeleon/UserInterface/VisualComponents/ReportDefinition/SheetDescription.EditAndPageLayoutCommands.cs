/*
 * Applies page-layout and cell-editing commands to a spreadsheet sheet, each handler taking an
 * IChangeCommand and casting it to the concrete command type it expects. Most handlers write the
 * command's value to the renderer, set IsModified, push the command onto the undo stack and raise
 * a status notification. The paste, paint-format and cut handlers save cell contents before and
 * after the change and store them in the command's Value and InverseValue, which the undo handlers
 * and Paste's replay branch later read back. Paste serves two roles: with a PasteOption value it
 * performs a paste, and with a ClearRangeCommandValue it replays a recorded one. Most cell
 * handlers read their target cells through GetCurrentSelectionFromCommand instead of the command's
 * raw Range.
 */
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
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
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    internal partial class SheetDescription : ISheetDescription
                                      
    {
        #region Methods

        /// <summary>
        /// Sets whether page breaks are displayed from the command's bool. The command must be a
        /// SheetChangeCommand&lt;bool&gt;; any other type makes the "as" cast yield null and the
        /// Value access throw.
        /// </summary>
        private void ShowPageBreaks( IChangeCommand command )
        {
            SheetChangeCommand<bool> commandValue = command as SheetChangeCommand<bool>;

            m_SheetRenderer.PageSetup.ShowPageBreaks = commandValue.Value;
            IsModified = true;

            AddCommandToUndoStack( command );
            NotifyStatusChanged( "PageLayoutChanged" );
        }

        /// <summary>
        /// Applies the new page orientation and turns page-break display on. It raises
        /// "PageOrientationChanged", while the other layout handlers here raise
        /// "PageLayoutChanged".
        /// </summary>
        private void SetOrientation( IChangeCommand command )
        {
            SheetChangeCommand<PageOrientation> commandValue = command as SheetChangeCommand<PageOrientation>;

            m_SheetRenderer.PageSetup.Orientation = commandValue.Value;
            m_SheetRenderer.PageSetup.ShowPageBreaks = true;

            IsModified = true;

            AddCommandToUndoStack( command );
            NotifyStatusChanged( "PageOrientationChanged" );
        }

        /// <summary>
        /// Copies all six margins from one MarginsCommandValue, so a single undo entry covers the
        /// whole margin change. Page-break display is switched on afterwards.
        /// </summary>
        private void SetMargins( IChangeCommand command )
        {
            SheetChangeCommand<MarginsCommandValue> commandValue = command as SheetChangeCommand<MarginsCommandValue>;

            m_SheetRenderer.PageSetup.LeftMargin = commandValue.Value.LeftMargin;
            m_SheetRenderer.PageSetup.TopMargin = commandValue.Value.TopMargin;
            m_SheetRenderer.PageSetup.RightMargin = commandValue.Value.RightMargin;
            m_SheetRenderer.PageSetup.BottomMargin = commandValue.Value.BottomMargin;
            m_SheetRenderer.PageSetup.HeaderMargin = commandValue.Value.HeaderMargin;
            m_SheetRenderer.PageSetup.FooterMargin = commandValue.Value.FooterMargin;
            m_SheetRenderer.PageSetup.ShowPageBreaks = true;

            IsModified = true;

            AddCommandToUndoStack( command );
            NotifyStatusChanged( "PageLayoutChanged" );
        }

        /// <summary>
        /// A true value sets the print titles to the command's current selection, and false clears
        /// them by assigning null. Unlike SetPrintArea, this handler leaves page-break display
        /// unchanged.
        /// </summary>
        private void SetPrintTitles( IChangeCommand command )
        {
            CellRangeChangeCommand<bool> commandValue = command as CellRangeChangeCommand<bool>;
            if( commandValue.Value )
            {
                Renderer.PageSetup.PrintTitles = GetCurrentSelectionFromCommand( commandValue );
            }
            else
            {
                Renderer.PageSetup.PrintTitles = null;
            }

            IsModified = true;

            AddCommandToUndoStack( command );
            NotifyStatusChanged( "PageLayoutChanged" );
        }

        /// <summary>
        /// Works like SetPrintTitles but targets the print area. It also forces page breaks
        /// visible, so the new printable region shows at once.
        /// </summary>
        private void SetPrintArea( IChangeCommand command )
        {
            CellRangeChangeCommand<bool> commandValue = command as CellRangeChangeCommand<bool>;
            if( commandValue.Value )
            {
                Renderer.PageSetup.PrintArea = GetCurrentSelectionFromCommand( commandValue );
            }
            else
            {
                Renderer.PageSetup.PrintArea = null;
            }

            m_SheetRenderer.PageSetup.ShowPageBreaks = true;

            IsModified = true;

            AddCommandToUndoStack( command );
            NotifyStatusChanged( "PageLayoutChanged" );
        }

        /// <summary>
        /// Pastes only the formatting from the clipboard onto the command's selection. If the
        /// clipboard holds no copy selection, nothing is pasted, IsModified is left alone and no
        /// undo entry is added.
        /// </summary>
        private void PaintFormat( IChangeCommand command )
        {
            CellRangeChangeCommand<CellRangeContent> commandValue = command as CellRangeChangeCommand<CellRangeContent>;
            Mivotor.Common.Controls.CellRange selection = GetCurrentSelectionFromCommand( commandValue );

            Renderer.CellRenderer.Selection = selection;
            CellRange selectionBeforePositionChange = selection;
            CellRange copySelection = CopyPasteHelper.Instance.GetCopySelectionFromClipboard();
            if (copySelection != null)
            {
                // The saved range starts at the selection's top-left corner and takes the larger
                // width and height of the selection and the copied range. For example, a 1x1
                // selection at column 2, row 3 with a 3-wide, 2-high copy gives a saved range of
                // columns 2..4 and rows 3..4. This makes the snapshot cover every cell the paste
                // can touch.
                selectionBeforePositionChange = new CellRange( selection.Left, selection.Top,
                                                               selection.Left + Math.Max( selection.Width, copySelection.Width ) - 1,
                                                               selection.Top + Math.Max( selection.Height, copySelection.Height ) - 1 );
                CellRangeContent contentBeforePaste = Renderer.CellRenderer.SaveCellContents( selectionBeforePositionChange, ContentOption.FormattingOnly, true );
                // The selection is passed by ref, so the paste can change it. Its final value is
                // what the command stores as Range.
                CopyPasteHelper.Instance.PasteFromClipboard( PasteOption.Formats, this, ref selection );

                // Value and InverseValue both hold the formatting as it was before the paste.
                // UndoPaintFormat restores from Value.
                commandValue.Value = contentBeforePaste;
                commandValue.InverseValue = contentBeforePaste;
                commandValue.Range = selection;

                IsModified = true;

                AddCommandToUndoStack( command );
            }
        }

        /// <summary>
        /// Restores the pre-paste formatting kept in Value. The target is the snapshot's own range,
        /// adjusted by AdjustCellRangeWithOverlyingReportTableRows using the row count recorded in
        /// the command. When Value is null, only the selection is updated.
        /// </summary>
        private void UndoPaintFormat( IChangeCommand command )
        {
            CellRangeChangeCommand<CellRangeContent> commandValue = command as CellRangeChangeCommand<CellRangeContent>;
            Mivotor.Common.Controls.CellRange selection = GetCurrentSelectionFromCommand( commandValue );

            Renderer.CellRenderer.Selection = selection;
            if( commandValue.Value != null )
            {
                CellRangeContent contentBeforePaste = commandValue.Value;

                Renderer.CellRenderer.RestoreCellContents( contentBeforePaste,
                                                           AdjustCellRangeWithOverlyingReportTableRows( contentBeforePaste.Range,
                                                                                                        commandValue.NumberOfOverlyingReportTableRows ) );
            }
        }

        /// <summary>
        /// Reverses a paste recorded by Paste, reading a ClearRangeCommandValue from Value. Cells
        /// are handled first, then the graphical objects listed in DeletedSheetObjects are removed.
        /// </summary>
        private void UndoPaste( IChangeCommand command )
        {
            CellRangeChangeCommand<object> commandValue = command as CellRangeChangeCommand<object>;
            ClearRangeCommandValue clearValue = commandValue.Value as ClearRangeCommandValue;

            if( clearValue.RangeClearedEventArgs != null )
            {
                Mivotor.Common.Controls.CellRange selection = GetCurrentSelectionFromCommand( commandValue );

                //before undoing we need to clear the range. Otherwise the contents saved before the undo 
                //will alter the contents after undo - they would be in addition to contents before paste
                Renderer.ClearRange( selection, clearValue.RangeClearedEventArgs.ClearOption, true );

                // This is the pre-paste snapshot that Paste stored in its undo arguments.
                CellRangeContent contentBeforePaste = clearValue.RangeClearedEventArgs.ClearedCellRangeContent;

                // The restore target comes from the snapshot's own range, shifted by the recorded
                // number of overlying report table rows, not from the current selection.
                selection = AdjustCellRangeWithOverlyingReportTableRows( contentBeforePaste.Range, commandValue.NumberOfOverlyingReportTableRows );
                Renderer.CellRenderer.RestoreCellContents( contentBeforePaste, selection );
            }

            // Only entries whose object is an IGraphicalObject are collected. Any other sheet
            // object in the list is left in place.
            IList<string> objectIdsToRemove = new List<string>();
            foreach( SheetObjectCommandValue sheetObjectValue in clearValue.DeletedSheetObjects )
            {
                if( sheetObjectValue.SheetObject is IGraphicalObject )
                {
                    objectIdsToRemove.Add( sheetObjectValue.ObjectId );
                }
            }

            // Also remove objects which got inserted(and must be removed now)
            if( objectIdsToRemove.Count > 0 )
            {
                RemoveGraphicalObjects( new ObjectRemovedEventArgs( objectIdsToRemove ), true );
            }
        }

        /// <summary>
        /// Performs a paste when Value is a PasteOption. Otherwise it treats Value as a
        /// ClearRangeCommandValue recorded by an earlier paste and replays it. Both paths end by
        /// updating the status, recomputing external references, resetting referenced sheets and
        /// setting IsModified.
        /// </summary>
        private void Paste( IChangeCommand command )
        {
            CellRangeChangeCommand<object> commandValue = command as CellRangeChangeCommand<object>;
            if( commandValue.Value is PasteOption )
            {
                Mivotor.Common.Controls.CellRange selection = GetCurrentSelectionFromCommand( commandValue );
                PasteOption pasteOption = (PasteOption)commandValue.Value;

                if( CopyPasteHelper.Instance.ContainsSheet() )
                {
                    CopyPasteHelper.Instance.PasteSheetFromClipboard( (PasteOption)commandValue.Value, this );

                    // The formula notification covers the range from the renderer's minimum cell
                    // to the last used cell. It is raised only when the sheet has at least one
                    // used row and column, that is, when LastColumn and LastRow are both 0 or
                    // greater.
                    if( (Renderer.LastColumn >= 0) && (Renderer.LastRow >= 0) )
                    {
                        NotifySpreadsheetFormulasChanged( new Mivotor.Common.Controls.CellRange( Renderer.CellRenderer.MinimumColumn, Renderer.CellRenderer.MinimumRow, Renderer.LastColumn, Renderer.LastRow ) );
                    }
                }
                else if( pasteOption == PasteOption.Formats ||
                    CopyPasteHelper.Instance.TryPasteFromClipboard( this, selection ) )
                {
                    // Snapshots and clears must cover the same kind of data the paste writes. For
                    // example, Values maps to ValuesAndFormulasOnly for saving and to ValuesOnly
                    // for clearing.
                    ContentOption contentOption = ConvertToContentOption( pasteOption );
                    ClearOption clearOption = ConvertToClearOption( pasteOption );

                    CellRangeContent contentBeforePaste = null;
                    bool isFullColumnOrRowSelected = false;

                    CellRange copySelection = CopyPasteHelper.Instance.GetCopySelectionFromClipboard();
                    if (copySelection != null)
                    {
                        // The pre-paste snapshot has the copied range's size, anchored at the
                        // selection's top-left corner. For example, a selection at column 5, row
                        // 10 with a 2-wide, 3-high copy saves columns 5..6 and rows 10..12.
                        CellRange selectionBeforePositionChange = new CellRange( selection.Left, selection.Top, selection.Left + copySelection.Width - 1, selection.Top + copySelection.Height - 1 );
                        // The flag passed to both SaveCellContents calls is true only when the
                        // copied range is a whole column or a whole row.
                        if (IsColumnSelected( copySelection ) || IsRowSelected( copySelection ))
                        {
                            isFullColumnOrRowSelected = true;
                        }
                        contentBeforePaste = Renderer.CellRenderer.SaveCellContents( selectionBeforePositionChange, contentOption, isFullColumnOrRowSelected );
                    }

                    // The objects returned by the paste are recorded as the command's deleted
                    // objects. That list is how UndoPaste finds the inserted graphical objects to
                    // remove.
                    IList<ISheetObject> objectsWithUncheckedFormulas = CopyPasteHelper.Instance.PasteFromClipboard( pasteOption, this, ref selection );

                    RangeClearedEventArgs undoPasteArgs = null;
                    RangeClearedEventArgs pasteArgs = null;
                    // Before and after snapshots exist only when the clipboard reports a copy
                    // selection. Otherwise both event args stay null, and the undo and replay
                    // paths skip cell restoration because they check for null.
                    if (copySelection != null)
                    {
                        CellRangeContent contentAfterPaste = Renderer.CellRenderer.SaveCellContents( selection, contentOption, isFullColumnOrRowSelected );

                        undoPasteArgs = new RangeClearedEventArgs( selection, clearOption, contentBeforePaste );
                        pasteArgs = new RangeClearedEventArgs( selection, clearOption, contentAfterPaste );
                    }

                    List<SheetObjectCommandValue> deletedObjects = new List<SheetObjectCommandValue>();
                    if (objectsWithUncheckedFormulas != null)
                    {
                        foreach (ISheetObject sheetObject in objectsWithUncheckedFormulas)
                        {
                            deletedObjects.Add( new SheetObjectCommandValue( sheetObject ) );
                        }
                    }
                    // Both command values share the same object list and differ only in which cell
                    // snapshot they carry.
                    ClearRangeCommandValue undoPasteValue = new ClearRangeCommandValue( undoPasteArgs, deletedObjects );
                    ClearRangeCommandValue pasteValue = new ClearRangeCommandValue( pasteArgs, deletedObjects );

                    // Value holds the after-paste state that the replay branch below passes to
                    // UndoClear. InverseValue holds the pre-paste state in the shape UndoPaste
                    // reads. Range is the selection as updated by the paste.
                    commandValue.Value = pasteValue;
                    commandValue.InverseValue = undoPasteValue;
                    commandValue.Range = selection;

                    NotifySpreadsheetFormulasChanged( selection );

                    if (objectsWithUncheckedFormulas != null)
                    {
                        // External references are re-evaluated here when any pasted object is a
                        // chart.
                        if (objectsWithUncheckedFormulas.Any( s => s is IChartObject ))
                        {
                            HasExternalReferences = CheckIfSheetHasExternalReferences();
                        }
                    }

                    AddCommandToUndoStack( command );

                    // The link which just has been created should 
                    // be highlighted
                    HighlightLinkingObjects();
                }
            }
            else
            {
                // Replay branch: cells are restored first, then the recorded objects are passed to
                // UndoRemoveGraphicalObjects.
                ClearRangeCommandValue value = commandValue.Value as ClearRangeCommandValue;

                //undo the paste first and afterwards remove the inserted objects
                if( value.RangeClearedEventArgs != null )
                {
                    UndoClear( value, commandValue.NumberOfOverlyingReportTableRows );
                }

                UndoRemoveGraphicalObjects( value.DeletedSheetObjects );
            }

            // A null cell selection means a graphical object is selected, so a different status
            // message is raised.
            if( Renderer.CellRenderer.Selection == null )
            {
                NotifyStatusChanged( "GraphicalObjectSelectionChanged" );
            }
            else
            {
                NotifyStatusChanged( "CurrentCellChanged" );
            }

            HasExternalReferences = CheckIfSheetHasExternalReferences();
            ResetReferencedSheets();
            IsModified = true;
        }

        /// <summary>
        /// Maps a paste option to the content kind saved in snapshots: Formats gives
        /// FormattingOnly, Values gives ValuesAndFormulasOnly, and any other option gives
        /// AllExceptNamesAndComments.
        /// </summary>
        private static ContentOption ConvertToContentOption( PasteOption pasteOption )
        {
            if( pasteOption == PasteOption.Formats )
            {
                return ContentOption.FormattingOnly;
            }

            if( pasteOption == PasteOption.Values )
            {
                return ContentOption.ValuesAndFormulasOnly;
            }

            return ContentOption.AllExceptNamesAndComments;
        }

        /// <summary>
        /// Maps a paste option to the clear kind: Formats gives FormattingOnly, Values gives
        /// ValuesOnly, and any other option gives All. This keeps the clear paired with
        /// ConvertToContentOption.
        /// </summary>
        private static ClearOption ConvertToClearOption( PasteOption pasteOption )
        {
            if( pasteOption == PasteOption.Formats )
            {
                return ClearOption.FormattingOnly;
            }

            if( pasteOption == PasteOption.Values )
            {
                return ClearOption.ValuesOnly;
            }

            return ClearOption.All;
        }

        /// <summary>
        /// Cuts either the whole sheet or the command's range. A whole-sheet cut copies the sheet
        /// to the clipboard and calls Clear( true, true ), and this handler records nothing
        /// further. A partial cut snapshots the cells, deletes the cut objects and clears the range
        /// inside one UndoRedoCommandScope.
        /// </summary>
        private void Cut( IChangeCommand command )
        {
            CellRangeChangeCommand<object> commandValue = command as CellRangeChangeCommand<object>;

            // copy selection with values to clipboard
            if( IsWholeSheetSelected( commandValue.Range ) )
            {
                CopyPasteHelper.Instance.CopySheetToClipboard( this );
                Clear( true, true );
            }
            else
            {
                //handle graphical objects
                IList<ISheetObject> cutSheetObjects = CopyPasteHelper.Instance.CopySheetObjectsToClipboard( this, commandValue.Range );

                // Clear the cell contents
                RangeClearedEventArgs rangeClearedEventArgs = null;
                // A null Range gives no cell snapshot, so the recorded RangeClearedEventArgs stays
                // null.
                if( commandValue.Range != null )
                {
                    //save the cell contents first
                    CellRangeContent clearedRangeContent = Renderer.CellRenderer.SaveCellContents( commandValue.Range, ContentOption.AllExceptNamesAndComments, true );
                    rangeClearedEventArgs = new RangeClearedEventArgs( commandValue.Range, ClearOption.All,
                                                                                     clearedRangeContent );
                }

                List<SheetObjectCommandValue> deletedObjects = new List<SheetObjectCommandValue>();
                foreach( ISheetObject cutSheetObject in cutSheetObjects )
                {
                    deletedObjects.Add( new SheetObjectCommandValue( cutSheetObject ) );
                }

                // A single value records both the cleared cell contents and the removed objects.
                ClearRangeCommandValue value = new ClearRangeCommandValue( rangeClearedEventArgs, deletedObjects );

                using( UndoRedoCommandScope commandScope = new UndoRedoCommandScope( Environment.UndoRedo, commandValue.Name, commandValue.InverseName ) )
                {
                    foreach( ISheetObject cutSheetObject in cutSheetObjects )
                    {
                        // The link to the source object is removed before the object itself is
                        // deleted.
                        if( cutSheetObject.LinkSourceObject != null )
                        {
                            // Remove the link to the source
                            RemoveLinkToSource( cutSheetObject.LinkSourceObject );
                        }
                        DeleteObject( cutSheetObject );
                    }

                    // the range can be null because objects may be deleted of the sheet
                    // although the spreadsheet is deactivated
                    if( commandValue.Range != null )
                    {
                        Renderer.ClearRange( commandValue.Range, ClearOption.All, true );
                    }

                    // Value and InverseValue are the same object, which holds the state before the
                    // cut.
                    commandValue.Value = value;
                    commandValue.InverseValue = value;
                    AddCommandToUndoStack( commandValue );
                }
            }

            IsModified = true;
        }

        /// <summary>
        /// Does not create a command, set IsModified or touch the undo stack. A whole-sheet
        /// selection goes through CopySheetToClipboard; any other selection goes to
        /// CopyToClipboard.
        /// </summary>
        private void Copy()
        {
            // If the whole sheet is selected we have to recognize the charts too
            if (IsWholeSheetSelected( Renderer.CellRenderer.Selection ))
            {
                CopyPasteHelper.Instance.CopySheetToClipboard( this );
                return;
            }
            CopyToClipboard( Renderer.CellRenderer.Selection );
        }

        /// <summary>
        /// Replays a recorded range move at current positions. The start range is shifted up by
        /// rows, the difference between the recorded Range.Top and the current selection's top. The
        /// end range gets the same shift only when report table rows lie above it. For example, a
        /// recorded top of 20 and a current top of 17 shift the start range up 3 rows; the end
        /// range moves 3 rows only if GetNumberOfReportTableRowsAboveRow returns nonzero.
        /// </summary>
        private void MoveRange( IChangeCommand command )
        {
            CellRangeChangeCommand<RangeMovedEventArgs> commandValue = command as CellRangeChangeCommand<RangeMovedEventArgs>;

            Mivotor.Common.Controls.CellRange selection = GetCurrentSelectionFromCommand( commandValue );

            int rows = commandValue.Range.Top - selection.Top;
            int topPos;
            if( GetNumberOfReportTableRowsAboveRow( commandValue.Value.EndRange, false ) == 0 )
            {
                topPos = 0;
            }
            else
            {
                topPos = commandValue.Range.Top - selection.Top;
            }
            RangeMovedEventArgs rangeMovedEventArgs = new RangeMovedEventArgs(
                commandValue.Value.StartRange.Shift( 0, -rows ),
                commandValue.Value.EndRange.Shift( 0, -topPos ),
                commandValue.Value.ContentBeforeEndOfOperation,
                commandValue.Value.CopyFlag );

            // m_HandleRangeMovedEvent is false only for the duration of the renderer's MoveRange
            // call.
            m_HandleRangeMovedEvent = false;
            Renderer.CellRenderer.MoveRange( rangeMovedEventArgs.StartRange, rangeMovedEventArgs.EndRange );
            m_HandleRangeMovedEvent = true;

            // If start and end ranges overlap, the content of the command's range is saved first.
            // Restoring the pre-move content into the start range would otherwise overwrite those
            // cells, so the saved content is reapplied afterwards with the single-argument
            // RestoreCellContents.
            if( rangeMovedEventArgs.ContentBeforeEndOfOperation != null )
            {
                CellRangeContent startRangeContent = null;
                if( rangeMovedEventArgs.StartRange.Intersect( rangeMovedEventArgs.EndRange ) != null )
                {
                    startRangeContent = Renderer.CellRenderer.SaveCellContents( commandValue.Range, ContentOption.AllExceptNamesAndComments, false );
                }

                Renderer.CellRenderer.RestoreCellContents( rangeMovedEventArgs.ContentBeforeEndOfOperation, rangeMovedEventArgs.StartRange );

                if( startRangeContent != null )
                {
                    Renderer.CellRenderer.RestoreCellContents( startRangeContent );
                }
            }

            // Cell-anchored objects are moved with the same shifted ranges used for the cells.
            MoveCellObjects( rangeMovedEventArgs );
        }

        /// <summary>
        /// Swaps the selection's current content with the stored pre-fill content and records the
        /// displaced content as the inverse. Running the inverse therefore swaps the content back.
        /// Nothing happens when no content was stored.
        /// </summary>
        private void FillRange( IChangeCommand command )
        {
            CellRangeChangeCommand<RangeFilledEventArgs> commandValue = command as CellRangeChangeCommand<RangeFilledEventArgs>;

            Mivotor.Common.Controls.CellRange selection = GetCurrentSelectionFromCommand( commandValue );
            if( commandValue.Value.ContentBeforeEndOfOperation != null )
            {
                CellRangeContent oldCellRangeContent = Renderer.CellRenderer.SaveCellContents( selection,
                                                                                               ContentOption.AllExceptNamesAndComments,
                                                                                               false );
                Renderer.CellRenderer.RestoreCellContents( commandValue.Value.ContentBeforeEndOfOperation, selection );

                commandValue.InverseValue = new RangeFilledEventArgs( commandValue.Value.StartRange, commandValue.Value.EndRange, oldCellRangeContent );
                // Formula notifications are sent only when the parent requires both changed and
                // deleted notifications. One notification is sent per cell of EndRange, so a
                // 2-column, 3-row range sends six: a change for each cell with a formula and a
                // deletion for each cell without one.
                if (m_Parent.RequiresFormulasChangedNotification && m_Parent.RequiresFormulasDeletedNotification)
                {
                    for (int row = commandValue.Value.EndRange.Top; row <= commandValue.Value.EndRange.Bottom; ++row)
                    {
                        for (int column = commandValue.Value.EndRange.Left; column <= commandValue.Value.EndRange.Right; ++column)
                        {
                            SpreadsheetFormulaInfo formula = Renderer.GetFormula( row, column );
                            if (formula != null)
                            {
                                NotifyFormulasChanged( new List<IFormulaInfo> { formula } );
                            }
                            else
                            {
                                NotifyFormulasDeleted( new List<IFormulaLocation> { new FormulaLocationReportCell( Renderer, new CellRange( column, row ) ) } );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enters the command's string into the top-left cell of the selection. The formula at that
        /// cell is read before and after the entry, to tell whether a formula was created or
        /// changed, removed, or neither.
        /// </summary>
        private void ChangeCellValue( IChangeCommand command )
        {
            CellRangeChangeCommand<string> commandValue = command as CellRangeChangeCommand<string>;

            Mivotor.Common.Controls.CellRange selection = GetCurrentSelectionFromCommand( commandValue );

            var oldFormulaInfo = Renderer.GetFormula( selection.Top, selection.Left );

            // Selection is assigned before Entry. Both formula lookups read the top-left cell of
            // that same selection.
            Renderer.CellRenderer.Selection = selection;
            Renderer.CellRenderer.Entry = commandValue.Value;

            var newFormulaInfo = Renderer.GetFormula( selection.Top, selection.Left );

            HasExternalReferences = CheckIfSheetHasExternalReferences();
            ResetReferencedSheets();
            IsModified = true;

            // A new formula is reported as changed. If there is no new formula but there was an
            // old one, the old location is reported as deleted. If there was no formula before or
            // after, no formula notification is sent.
            if (newFormulaInfo != null)
            {
                NotifyFormulasChanged( new List<IFormulaInfo> { newFormulaInfo } );
            }
            else if (oldFormulaInfo != null)
            {
                NotifyFormulasDeleted( new List<IFormulaLocation> { oldFormulaInfo.Location } );
            }
        }

        /// <summary>
        /// Uses the command's Range directly, not GetCurrentSelectionFromCommand. When the renderer
        /// returns false, nothing is marked modified or recorded.
        /// </summary>
        private void HideColumns( IChangeCommand command )
        {
            SimpleCellRangeChangeCommand commandValue = command as SimpleCellRangeChangeCommand;

            if( Renderer.HideColumns( commandValue.Range.Left, commandValue.Range.Width ) )
            {
                IsModified = true;
                AddCommandToUndoStack( command );
            }
        }

        /// <summary>
        /// Mirrors HideColumns: only a true result from UnhideColumns sets IsModified and adds an
        /// undo entry.
        /// </summary>
        private void ShowColumns( IChangeCommand command )
        {
            SimpleCellRangeChangeCommand commandValue = command as SimpleCellRangeChangeCommand;

            if( Renderer.UnhideColumns( commandValue.Range.Left, commandValue.Range.Width ) )
            {
                IsModified = true;
                AddCommandToUndoStack( command );
            }
        }

        /// <summary>
        /// Row positions come from GetCurrentSelectionFromCommand, unlike the column handlers,
        /// which use the command's Range directly.
        /// </summary>
        private void HideRows( IChangeCommand command )
        {
            SimpleCellRangeChangeCommand commandValue = command as SimpleCellRangeChangeCommand;

            Mivotor.Common.Controls.CellRange selection = GetCurrentSelectionFromCommand( commandValue );

            if( Renderer.HideRows( selection.Top, selection.Height ) )
            {
                IsModified = true;
                AddCommandToUndoStack( command );
            }
        }

        /// <summary>
        /// Mirrors HideRows: it is recorded only when UnhideRows returns true.
        /// </summary>
        private void ShowRows( IChangeCommand command )
        {
            SimpleCellRangeChangeCommand commandValue = command as SimpleCellRangeChangeCommand;

            Mivotor.Common.Controls.CellRange selection = GetCurrentSelectionFromCommand( commandValue );

            if( Renderer.UnhideRows( selection.Top, selection.Height ) )
            {
                IsModified = true;
                AddCommandToUndoStack( command );
            }
        }

        /// <summary>
        /// Assigns the new name without checking it here, then asks the parent to refresh its
        /// formula selection.
        /// </summary>
        private void RenameSheet( IChangeCommand command )
        {
            CellRangeChangeCommand<string> commandValue = command as CellRangeChangeCommand<string>;

            Name = commandValue.Value;

            IsModified = true;
            AddCommandToUndoStack( command );
            m_Parent.NotifyFormulaSelectionChanged();
        }

        /// <summary>
        /// Restores the objects listed in the command's value. It sets no IsModified flag and adds
        /// no undo entry.
        /// </summary>
        private void UndoRemoveGraphicalObject( IChangeCommand command )
        {
            CellRangeChangeCommand<IList<SheetObjectCommandValue>> commandValue = command as CellRangeChangeCommand<IList<SheetObjectCommandValue>>;
            UndoRemoveGraphicalObjects( commandValue.Value );
        }

        #endregion Methods
    }
}
