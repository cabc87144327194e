/*
 * Handles mouse, keyboard, drawing, tooltip and menu events of the sequence grid, a Syncfusion
 * grouping grid, and turns them into row appends, context menus, editing rules and commands on the
 * sequence's injections. Most handlers read the shared GroupingGrid, InjectionList, ViewLayout and
 * ReadOnly state and change no fields of their own. Grid rows are mapped to injections through
 * RowIndexToSourceIndex, and -1 means the row holds no record. Edits that change data, such as
 * appending, pasting and filling, go through UndoRedoMixin. Context menus are shown from
 * OnCellClick, and their item handlers later act on the grid's current cell.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Serialization;
using log4net;
using Syncfusion.Collections;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// View for a Chromeleon Sequence.
    /// </summary>
    public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, ISymbolValueWatcher, ICommandContext
    {
        #region Event handlers

        /// <summary>
        /// handles mouse clicks on the grid view.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Event arguments.</param>
        /// <seealso cref="GridTableControlCellClickEventHandler"/>
        private void OnCellClick(object sender, GridTableControlCellClickEventArgs args)
        {
            // The style of the clicked cell is read once, and its TableCellType decides which
            // branch runs for both the left and the right button.
            GridTableCellStyleInfo styleInfo = args.TableControl.GetTableViewStyleInfo(args.Inner.RowIndex, args.Inner.ColIndex);

            // The left-click branch always returns, so the right-click logic below never runs for
            // a left click.
            if (args.Inner.MouseEventArgs.Button == MouseButtons.Left)
            {

                // A click on the add-new row appends a record only in an editable view; in a
                // read-only view that cell matches neither branch and the click falls through to
                // the return.
                if (styleInfo.TableCellIdentity.TableCellType == GridTableCellType.AddNewRecordFieldCell && !ReadOnly)
                {
                    // The maintenance-window check comes before the append, so a queued sequence
                    // only gets the warning and no row and no undo entry are created.
                    if (IsSequenceQueuedInMaintenanceWindow())
                    {
                        MessageBox.Show(this, Properties.Resources.MWAddingInjectionsRestricted, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // The append goes through UndoRedoMixin so that it can be undone like any
                    // other edit.
                    UndoRedoMixin.OnAppendRow(this);

                    // Report column tasks are added for the last entry of InjectionList with the
                    // current SelectedChannel; the guard skips this when there is no layout or the
                    // list is empty.
                    if (ViewLayout != null && InjectionList != null && InjectionList.Count > 0)
                    {
                        AddReportColumnTasks(InjectionList[InjectionList.Count - 1], SelectedChannel, ViewLayout.ReportColumns);
                    }
                }
                else if (styleInfo.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell && styleInfo.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameChromatogramPlot && Sequence.DataSource != null)
                {
                    // The channel menu is anchored at the top-right corner of the visible part of
                    // the chromatogram plot header cell, and Cancel suppresses the grid's own
                    // header click handling.
                    var b = args.TableControl.ViewLayout.RangeInfoToRectangle(GridRangeInfo.Cell(args.Inner.RowIndex, args.Inner.ColIndex), GridCellSizeKind.VisibleCells);
                    m_ChromatogramChannelsContextMenu.Show(args.TableControl, new Point(b.Right, b.Top));
                    args.Inner.Cancel = true;
                }

                return;
            }

            // Right-click menus are offered only while the sequence has a data source; otherwise
            // the grid handles the click as usual.
            if (args.Inner.MouseEventArgs.Button == MouseButtons.Right && Sequence.DataSource != null)
            {
                // The cursor position is converted to table-control client coordinates so that
                // each menu opens under the pointer and not at the cell origin.
                var gridMousePosition = args.TableControl.PointToClient(Cursor.Position);

                if (styleInfo.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell)
                {
                    int r, c;

                    // PointToRowCol returns false for a point outside any cell; the current cell
                    // then stays where it is, but the header menu is still shown.
                    if (args.TableControl.PointToRowCol(gridMousePosition, out r, out c))
                    {
                        // With a current cell only its column changes and the row is kept; without
                        // one, the cell below the clicked header becomes current, e.g. a header at
                        // row 2, column 5 moves it to (3, 5). Header menu actions then work on
                        // that column.
                        if (args.TableControl.CurrentCell.HasCurrentCell)
                        {
                            args.TableControl.CurrentCell.MoveTo(args.TableControl.CurrentCell.RowIndex, c);
                        }
                        else
                        {
                            args.TableControl.CurrentCell.MoveTo(r + 1, c);
                        }
                    }

                    m_ColumnHeaderContextMenuStrip.Show(args.TableControl, gridMousePosition);
                    args.Inner.Cancel = true;
                    return;
                }

                // The menu's Tag is set to the clicked cell type before the menu opens, so code
                // that reads the Tag while the menu is open sees the type from this click.
                if (ColumnsSetupMixin.IsRecordRow(styleInfo.TableCellIdentity.TableCellType))
                {
                    args.Inner.Cancel = true;
                    m_TableContextMenuStrip.Tag = styleInfo.TableCellIdentity.TableCellType;

                    m_TableContextMenuStrip.Show(args.TableControl, gridMousePosition);
                }
                else if (ColumnsSetupMixin.IsAddNewRecordRow(styleInfo.TableCellIdentity.TableCellType)
                         && SequenceHasPrivilege("AddNewInjection")
                         && CopyPasteMixin.IsClipboardInjectionDataValid()
                         && CopyPasteMixin.IsAddNewRecordCellSelected(this))
                {
                    // The paste menu for the add-new row needs all four conditions; if any fails
                    // the event is not cancelled and the grid handles the right-click normally.
                    args.Inner.Cancel = true;
                    m_AddNewRowContextMenuStrip.Show(args.TableControl, gridMousePosition);
                }
                else if (styleInfo.TableCellIdentity.TableCellType == GridTableCellType.SummaryFieldCell)
                {
                    // Summary cells get the statistics menu; every other cell type is left to the
                    // grid.
                    args.Inner.Cancel = true;
                    m_StatisticsContextMenuStrip.Show(args.TableControl, gridMousePosition);
                }
            }
        }

        /// <summary>
        /// handles mouse double clicks on the grid view.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        /// <seealso cref="GridTableControlCellClickEventHandler"/>
        private void OnCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
        {
            // The grid's default double-click handling is suppressed for every cell, not only for
            // the cells that open a view.
            e.Inner.Cancel = true;
            // DisplayElements is indexed by grid row; header, caption and add-new rows have other
            // kinds and are skipped, so only real records open the data presentation view.
            Element element = e.TableControl.Table.DisplayElements[e.Inner.RowIndex];
            if (DisplayElementKind.Record == element.Kind && element.ParentRecord != null)
            {
                InvokeDataPresentationView(element);
            }
        }

        /// <summary>
        /// Handles scrolling the grid view.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        /// <seealso cref="ScrollEventHandler"/>
        private void OnTableControlHorizontalScroll(object sender, ScrollEventArgs e)
        {
            // invalidate the 'add new' row so it will update
            Element element = null != GroupingGrid.Table.AddNewRecord ? GroupingGrid.Table.AddNewRecord.ParentDisplayElement : null;
            // The add-new row's text is centred on the visible area by OnTableControlDrawCell, so
            // the row must be repainted after a horizontal scroll; it is invalidated only while on
            // screen.
            if (null != element)
            {
                int rowIndex = element.GetRowIndex();
                if (GroupingGrid.TableControl.ViewLayout.IsRowVisible(rowIndex))
                {
                    GroupingGrid.TableControl.InvalidateRange(GridRangeInfo.Row(rowIndex));
                }
            }
        }

        /// <summary>
        /// Intercepts activate tool tip events and shows Report messages as necessary.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        /// <seealso cref="ToolTipEventHandler"/>
        private void OnTableControlActivateToolTip(object sender, GridActivateToolTipEventArgs e)
        {
            // No tooltip is shown while an IntelliMouse drag scroll is active.
            if (IntelliMouseDragScroll.ActiveIntelliMouseDragScroll == null)
            {
                // The hit test uses the current mouse position; when the pointer is over no cell,
                // PointToRowCol returns false and no tooltip is set.
                if (GroupingGrid.TableControl.PointToRowCol(GroupingGrid.TableControl.PointToClient(Control.MousePosition), out int r, out int c))
                {
                    // For a covered (merged) cell, the row and column are moved to the cell that
                    // covers it, so the field lookup below finds the column that is actually
                    // drawn.
                    GroupingGrid.TableControl.CurrentCell.AdjustRowColIfCoveredCell(ref r, ref c);

                    // ColIndexToField turns the grid column into an index among the visible
                    // columns, and that column's name is the key into ViewLayout.ReportColumns.
                    int fieldIndex = GroupingGrid.TableDescriptor.ColIndexToField(c);
                    string name = GroupingGrid.TableDescriptor.VisibleColumns[fieldIndex].Name;
                    // Check for report columns here
                    if (ViewLayout != null && !string.IsNullOrEmpty(name))
                    {
                        var col = ViewLayout.ReportColumns[name];
                        if (col != null)
                        {
                            // The range check drops negative indices, which belong to non-record
                            // rows, and any index beyond the current list.
                            int i = RowIndexToSourceIndex(e.RowIndex);
                            if (i >= 0 && i < InjectionList.Count)
                            {
                                var injection = InjectionList[i];
                                // For a report column whose injection has inconsistent report
                                // values, a fixed warning replaces the cell tip, and Cancel stops
                                // the grid from showing its own tooltip.
                                if (injection != null && !IsValidReportValue(injection))
                                {
                                    GroupingGrid.TableControl.CellToolTip.SetToolTip(GroupingGrid.TableControl, Properties.Resources.InconsistentReportValues);
                                    GroupingGrid.TableControl.CellToolTip.Active = true;
                                    e.Cancel = true;
                                }
                            }
                        }
                    }

                    // The cell's own tip text is used only if the tooltip is not already active,
                    // so the report warning above takes precedence.
                    if (!GroupingGrid.TableControl.CellToolTip.Active)
                    {
                        // let the conventional showing of tooltip
                        var styleInfo = GroupingGrid.TableControl.GetTableViewStyleInfo(r, c);

                        if (styleInfo != null)
                        {
                            string toolTipText = styleInfo.CellTipText;
                            if (!string.IsNullOrEmpty(toolTipText))
                            {
                                GroupingGrid.TableControl.CellToolTip.SetToolTip(GroupingGrid.TableControl, toolTipText);
                                GroupingGrid.TableControl.CellToolTip.Active = true;
                                e.Cancel = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Intercepts draw cell events and forwards to add new rows renderer.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        /// <seealso cref="DrawGridCellEventHandler"/>        
        private void OnTableControlDrawCell(object sender, GridTableControlDrawCellEventArgs e)
        {
            // Only add-new row field cells are custom drawn; every other cell is left to the
            // grid's normal drawing.
            var style = e.Inner.Style as GridTableCellStyleInfo;
            if (style != null && style.TableCellIdentity != null && style.TableCellIdentity.TableCellType == GridTableCellType.AddNewRecordFieldCell)
            {
                // The default renderer draws first so the border and background are painted, and
                // the prompt text is then drawn on top.
                e.Inner.Renderer.Draw(e.Inner.Graphics, e.Inner.Bounds, e.Inner.RowIndex, e.Inner.ColIndex, e.Inner.Style);

                // The text is centred both vertically and horizontally inside the bounds computed
                // below.
                StringFormat stringAlign = new StringFormat();
                {
                    stringAlign.LineAlignment = StringAlignment.Center;
                    stringAlign.Alignment = StringAlignment.Center;
                }

                // Read-only wins over the view type; ASE views show the extraction prompt and
                // every other editable view shows the injection prompt.
                string s;
                if (ReadOnly)
                {
                    s = Properties.Resources.ReadonlySequence;
                }
                else if (ViewLayout != null && ViewLayout.ViewType == SequenceEditorViewType.ASE)
                {
                    s = Properties.Resources.AddNewExtractionText;
                }
                else
                {
                    s = Properties.Resources.AddANewInjection;
                }

                //here bounds are valid even in headers areas. To avoid drawing text in row headers we have to exclude areas they are defined to.
                //Border of AddNewRecordRow need to be drawn and also we want background color to persist consistency
                Rectangle bounds = e.Inner.Bounds;

                // The left edge is clamped so the text never starts inside the row header, e.g.
                // with RowHeaderWidth 20 and bounds.X 5, X becomes 20 while the width stays as it
                // was.
                if (bounds.X - GroupingGrid.TableOptions.RowHeaderWidth < 0)
                {
                    bounds.X = GroupingGrid.TableOptions.RowHeaderWidth;
                }

                // When the cell is wider than the visible area, the width is cut to the visible
                // part, e.g. visible width 400 and X 20 give width 380, so the centred text stays
                // on screen.
                int visibleWidth = GroupingGrid.TableControl.GetVisibleBounds().Width;
                if (visibleWidth < bounds.Width)
                {
                    bounds.Width = visibleWidth - bounds.X;
                }


                // Cancel tells the grid that drawing of this cell is complete, so it does not draw
                // the cell's value over the prompt.
                e.Inner.Graphics.DrawString(s, e.Inner.Style.GdipFont, Brushes.Blue, bounds, stringAlign);
                e.Inner.Cancel = true;
            }
        }

        /// <summary>
        /// Handles grid keyboard events.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        /// <seealso cref="KeyDown"/>
        private void OnCurrentCellKeyDown(object sender, GridTableControlKeyEventArgs e)
        {
            // if KeyChar is missed, the edit box can be opened when it should not
            GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            // The style comes from the table model at the nested current cell, which is the cell
            // that receives the keystroke.
            var styleInfo = GroupingGrid.TableModel[currentCell.RowIndex, currentCell.ColIndex] as GridTableCellStyleInfo;
            if (styleInfo != null)
            {
                // F2 is swallowed on read-only cells so that the edit box does not open for them.
                if (styleInfo.ReadOnly && e.Inner.KeyCode == Keys.F2)
                {
                    e.Inner.Handled = true;
                }

                // In the add-new row of an editable sequence, Return appends a record.
                if (styleInfo.TableCellIdentity != null && DisplayElementKind.AddNewRecord == styleInfo.TableCellIdentity.DisplayElement.Kind && !ReadOnly)
                {
                    if (Keys.Return == e.Inner.KeyCode || Keys.Return == e.Inner.KeyCode)
                    {
                        UndoRedoMixin.OnAppendRow(this);
                    }

                    // Down without modifiers also appends, but only when at least one record
                    // already exists, so pressing Down in an empty grid adds nothing.
                    if (e.Inner.KeyCode == Keys.Down && e.Inner.Modifiers == 0 && GroupingGrid.Table.Records.Count > 0)
                    {
                        UndoRedoMixin.OnAppendRow(this);
                    }
                }
                else if (!ReadOnly)
                {
                    // In ordinary rows, Return moves down only when the current cell has no error
                    // message; a cell with an error is refreshed instead and stays current.
                    if ((Keys.Return == e.Inner.KeyCode || Keys.Return == e.Inner.KeyCode))
                    {
                        if (string.IsNullOrEmpty(currentCell.ErrorMessage))
                        {
                            e.TableControl.CurrentCell.MoveDown();
                        }
                        else
                        {
                            e.TableControl.CurrentCell.Refresh();
                        }
                    }
                }
            }

            // For a read-only sequence F2 is swallowed for every cell, including cells whose style
            // could not be read as a table cell style.
            if (ReadOnly && e.Inner.KeyCode == Keys.F2)
            {
                e.Inner.Handled = true;
            }

        }

        /// <summary>
        /// Handle the resizing columns cell event. Prevent size of columns be changed in response to Cn :no double click
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnTableControlResizingColumns(object sender, GridResizingColumnsEventArgs e)
        {
            // Only double-click resizing is intercepted; a resize by dragging a column edge
            // proceeds normally.
            if (e.Reason.Equals(GridResizeCellsReason.DoubleClick))
            {
                e.Cancel = true;
                // e.Columns.Left is the grid column being resized; it is mapped to a visible
                // column and then by name to its column descriptor.
                int fieldIndex = GroupingGrid.TableDescriptor.ColIndexToField(e.Columns.Left);
                GridVisibleColumnDescriptor columnDescriptor = GroupingGrid.TableDescriptor.VisibleColumns[fieldIndex];
                GridColumnDescriptor desc = GroupingGrid.TableDescriptor.Columns[columnDescriptor.Name];
                // The stored width is cleared, the column is fitted to its content including
                // header text, and the adjustment for columns with icons runs last.
                desc.ResetWidth();
                GroupingGrid.TableControl.Model.ColWidths.ResizeToFit(GridRangeInfo.Cols(e.Columns.Left, e.Columns.Left), GridResizeToFitOptions.IncludeHeaders);
                ColumnsSetupMixin.AdjustWidthForColumnHasIcon(desc);
            }
        }

        /// <summary>
        /// Handles query filter bar choices.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnGridQueryFilterBarChoices(object sender, GridQueryFilterBarChoicesEventArgs e)
        {
            if (InjectionList != null)
            {
                // The grid column is matched to an injection-list field by MappingName; columns
                // without a matching field keep the grid's default filter values.
                var field = InjectionList.Fields.FirstOrDefault(item => item.MappingName == e.Column.Name);
                if (field != null)
                {
                    var typeDefinition = field.TypeDefinitionCollection.FirstOrDefault();
                    if (typeDefinition.Value != null && typeDefinition.Value.UserInterfaceHelper != null)
                    {
                        // Only the first type definition supplies the choice list, formatted with
                        // the default format.
                        var choiceList = typeDefinition.Value.UserInterfaceHelper.GetChoiceList(FormatInfo.DefaultFormat);
                        if (choiceList != null)
                        {
                            // The choice list replaces the values the grid would collect from the
                            // rows, so the filter bar lists every allowed choice, including ones
                            // no row uses yet.
                            e.UniqueFilterBarValues = choiceList.ToArray();
                            e.ShouldCreateSummaryDescriptor = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles grid click event arguments
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        /// <seealso cref="Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler"/>
        private void OnTableControlCheckBoxClick(object sender, GridTableControlCellClickEventArgs e)
        {
            var styleInfo = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);
            // The record is taken from the clicked cell's display element; cells outside a record
            // give null and nothing is queued.
            Record record = styleInfo != null && styleInfo.TableCellIdentity.DisplayElement != null ? styleInfo.TableCellIdentity.DisplayElement.ParentRecord : null;
            //On click of the checkbox first mouse down is getting active, hence making the checkbox changes to table model triggers the check box event.
            if (record != null)
            {
                // BeginInvoke queues EndEdit on the message loop, so it runs only after the
                // current click has been fully processed by the grid.
                BeginInvoke((Action)(() =>
                {
                    record.EndEdit();
                }));
            }
        }

        private void OnQueryRowHeight(object sender, GridRowColSizeEventArgs e)
        {
            // Indices outside DisplayElements give null, and such rows keep the grid's default
            // height.
            Element element = e.Index >= 0 && e.Index < GroupingGrid.Table.DisplayElements.Count
                            ? GroupingGrid.Table.DisplayElements[e.Index]
                            : null;

            // The add-new row always gets s_FixedRowHeight, and Handled makes the grid use that
            // size.
            if (element != null && DisplayElementKind.AddNewRecord == element.Kind)
            {
                e.Size = s_FixedRowHeight;
                e.Handled = true;
            }
        }
        
        private void OnGroupedColumnsChanged(object sender, ListPropertyChangedEventArgs e)
        {
            // Expansions are restored only when a grouped column is added, inserted or removed;
            // other list changes are ignored.
            if (e.Action == ListPropertyChangedType.Add ||
                e.Action == ListPropertyChangedType.Insert ||
                e.Action == ListPropertyChangedType.Remove)
            {
                GroupingGrid.RestoreGroupExpansions();
            }
        }

        /// <summary>
        /// Handles the event once a cell combo box is closed.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnTableControlCurrentCellCloseDropDown(object sender, GridTableControlPopupClosedEventArgs e)
        {
            // Only in the console view does closing a method drop-down create a method from the
            // chosen value, and only for the processing or instrument method columns.
            if (ConsoleView)
            {
                var styleInfo = e.TableControl.GetTableViewStyleInfo(e.TableControl.CurrentCell.RowIndex,
                    e.TableControl.CurrentCell.ColIndex);

                if (styleInfo != null && styleInfo.TableCellIdentity != null && styleInfo.TableCellIdentity.Column != null)
                {
                    string fieldName = styleInfo.TableCellIdentity.Column.Name;
                    if ((fieldName == ColumnsSetupMixin.ColumnNameProcessingMethod || fieldName == ColumnsSetupMixin.ColumnNameInstrumentMethod) &&
                        e.TableControl.Model.CurrentCellRenderer is CellTypes.MethodCellRenderer renderer && renderer.ControlValue != null)
                    {
                        // Without a console environment nothing is created and the chosen value
                        // simply stays in the cell.
                        var environment = ConsoleHelper.GetConsoleEnvironment(this);

                        if (environment != null)
                        {
                            MethodsWizardInvokeHelper.CreateMethod(renderer.ControlValue.ToString(), FindForm(), environment);
                        }
                    }
                }
            }
        }

        private void OnTableControlMouseLeave(object sender, EventArgs e)
        {
            // MouseLeave also fires when the pointer moves onto a child control such as an open
            // editor; the GridBounds test removes tooltips only when the pointer has really left
            // the grid.
            if (GroupingGrid.TableControl.CellToolTip.Active)
            {
                // make sure that active validator tooltips is not canceled (due to out of grid mouse movement)
                var mousePosition = GroupingGrid.TableControl.PointToClient(Control.MousePosition);
                if (!GroupingGrid.TableControl.GridBounds.Contains(mousePosition))
                {
                    GroupingGrid.TableControl.CellToolTip.RemoveAll();
                }
            }
        }

        private void OnTableControlLeave(object sender, EventArgs e)
        {
            // When focus leaves the table, an open edit is ended so the typed value is not left
            // pending in the editor.
            if (GroupingGrid.TableControl.CurrentCell.HasCurrentCell && GroupingGrid.TableControl.CurrentCell.IsEditing)
            {
                GroupingGrid.TableControl.CurrentCell.EndEdit();
            }
        }

        /// <summary>
        /// Handles the extension's context menu item clicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnExtensionToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Exceptions from collecting URLs or running the extension command are logged and
            // reported instead of escaping the event handler.
            try
            {
                List<Uri> urls = new List<Uri>();
                // The URLs of the injections from GetSelectedInjections(true) are collected in
                // selection order and handed to the command as one list.
                var injections = GetSelectedInjections(true);
                foreach (var injection in injections)
                {
                    urls.Add(injection.Url);
                }

                // An item without a command in its Tag does nothing, although the URLs have
                // already been collected.
                if (sender is ToolStripMenuItem menuItem)
                {
                    if (menuItem.Tag is IMenuCommandInfo menuCommandInfo)
                    {
                        menuCommandInfo.Instance.Execute(urls);
                    }
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error(ex);
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        /// <summary>
        /// Handles the Copy Cell Values context menu clicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCopyMenuItemClick(object sender, EventArgs e)
        {
            // Copy uses the grid's built-in clipboard copy of the selected cells and creates no
            // undo entry.
            GroupingGrid.TableModel.CutPaste.Copy();
        }

        /// <summary>
        /// Handles the Paste Values context menu clicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnPasteMenuItemClick(object sender, EventArgs e)
        {
            // The paste runs as an undoable command only after CheckPasteWithErrorReport returns
            // true.
            if (CheckPasteWithErrorReport())
            {
                UndoRedoMixin.Execute(this, SequenceEditorCommands.CommandId.ClipboardPaste);
            }
        }

        /// <summary>
        /// Handles the Fill column context menu clicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="evntArgs">Event arguments.</param>
        private void OnFillColumnMenuItemClick(object sender, EventArgs evntArgs)
        {
            // Filling a column also runs through UndoRedoMixin, so it can be undone as a single
            // command.
            UndoRedoMixin.Execute(this, SequenceEditorCommands.CommandId.FillColumn);
        }

        /// <summary>
        /// Handles the Audit Trail context menu clicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnInstrumentAuditTrailMenuItemClick(object sender, EventArgs e)
        {
            // This and the next three handlers map the nested current cell to an InjectionList
            // index, and a -1 index means the row holds no injection and nothing happens.
            GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            var recordIndex = RowIndexToSourceIndex(currentCell.RowIndex);

            if (-1 < recordIndex)
            {
                IInjection injection = InjectionList[recordIndex];

                // An injection without an audit trail opens nothing.
                if (injection.AuditTrail != null)
                {
                    // When no instrument viewer service is registered, nothing is shown.
                    var viewer = ServiceLocator.GetService<IInstrumentViewer>();

                    if (viewer != null)
                    {
                        // The title uses the injection's 1-based position found by IndexOf, e.g.
                        // the first injection appears as #1.
                        viewer.ShowInstrumentLog(injection.AuditTrail, string.Format(CultureInfo.CurrentCulture, "<{0}> <#{1}> <{2}> - {3}", Sequence.Name, InjectionList.IndexOf(injection) + 1, injection.Name, Properties.Resources.InjectionAuditTrailText));
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Open Instrument Method context menu clicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnInstrumentMethodMenuItemClick(object sender, EventArgs e)
        {
            GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            var recordIndex = RowIndexToSourceIndex(currentCell.RowIndex);

            if (-1 < recordIndex)
            {
                // The injection's instrument method is passed to TryOpenDataPresentationFrame.
                SequenceEditorHelper.TryOpenDataPresentationFrame(InjectionList[recordIndex].InstrumentMethod);
            }
        }

        /// <summary>
        /// Handles the Open Processing Method context menu clicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnProcessingMethodMenuItemClick(object sender, EventArgs e)
        {
            GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            var recordIndex = RowIndexToSourceIndex(currentCell.RowIndex);

            if (-1 < recordIndex)
            {
                // The injection's processing method is passed to TryOpenDataPresentationFrame.
                SequenceEditorHelper.TryOpenDataPresentationFrame(InjectionList[recordIndex].ProcessingMethod);
            }
        }

        /// <summary>
        /// Handles the All Channels context menu clicked event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnAllChannelsMenuItemClick(object sender, EventArgs e)
        {
            GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            var recordIndex = RowIndexToSourceIndex(currentCell.RowIndex);

            if (-1 < recordIndex)
            {
                IInjection injection = InjectionList[recordIndex];
                // Only evaluated signals are included, and the compare view receives their names.
                SequenceEditorHelper.TryOpenChannelsComparePresentationFrame(injection, injection.Signals.Cast<Mivotor.Chromeleon.Data.ISignal>().Where(signal => signal.Metadata.IsEvaluated).Select(signal => signal.Name));
            }
        }

        /// <summary>
        /// Handles the Channels menu on "Open" context menu opening event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnOpenDropDownOpening(object sender, EventArgs e)
        {
            // The channel part of the Open submenu is rebuilt on every opening from the injection
            // in the current row.
            GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            // The separator and All Channels are hidden first, so they stay hidden for non-record
            // rows and for injections without channels.
            m_OpenSubMenuChannelsSeparator.Visible = false;
            m_AllChannelsToolStripMenuItem.Visible = false;

            int firstChannelIndex = m_OpenToolStripMenuItem.DropDownItems.IndexOf(m_OpenSubMenuChannelsSeparator);
            // Entries from the separator's index on are handed to RemoveMenuItems along with
            // OnDetectorSelect, so channel items do not pile up across openings.
            SequenceEditorHelper.RemoveMenuItems(m_OpenToolStripMenuItem.DropDownItems, firstChannelIndex, OnDetectorSelect);

            var recordIndex = RowIndexToSourceIndex(currentCell.RowIndex);

            if (-1 < recordIndex)
            {
                IInjection injection = InjectionList[recordIndex];
                // The state of the Open items is set for this injection before the channel items
                // are added.
                EnableOpenMenuItems(injection);
                // Channel names come back split into evaluated and raw lists, so the two groups
                // can be added separately.
                SequenceHelper.GetChannelNames(new[] { injection }, true, out IList<string> evalChannelNames, out IList<string> rawChannelNames);

                if (evalChannelNames.Any() || rawChannelNames.Any())
                {
                    m_OpenSubMenuChannelsSeparator.Visible = true;
                    m_AllChannelsToolStripMenuItem.Visible = true;

                    OpenChannelMenuAddItems(evalChannelNames);

                    // A separator goes between the groups only when both have names, e.g. two
                    // evaluated and no raw channels add no extra separator.
                    if (evalChannelNames.Any() && rawChannelNames.Any())
                    {
                        m_OpenToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
                    }

                    OpenChannelMenuAddItems(rawChannelNames);
                }
            }
        }

        /// <summary>
        /// Each channel gets one item at the end of the Open submenu, in list order, labelled with
        /// its display name and carrying the channel name, with OnDetectorSelect as its handler.
        /// </summary>
        private void OpenChannelMenuAddItems(IList<string> channelNames)
        {
            String channelDisplayName;
            foreach (var channelName in channelNames)
            {
                channelDisplayName = ChannelHelpers.GetChannelDisplayName(channelName);

                SequenceEditorHelper.AssignSignalMenuItem(Sequence, m_OpenToolStripMenuItem.DropDownItems, channelDisplayName, OnDetectorSelect, channelName);
            }
        }
        #endregion

    }
}
