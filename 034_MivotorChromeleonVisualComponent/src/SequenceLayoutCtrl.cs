/*
 * Handles events of a Syncfusion grouping grid that shows the samples of the current procedure's
 * sequence. The row-height and column-width handlers copy grid sizes into m_ColumnManagement and
 * serialize it into CurrentProcedure.SequenceDefinition.Layout, so sizes are stored with the
 * procedure. The other handlers control editing, key shortcuts, cell styles and custom drawing.
 * OnQueryCellStyleInfo, OnQueryCoveredRange and OnTableControlDrawCell work together to show
 * caption rows as one centred band across all columns, and the scroll handlers repaint that band.
 * OnTableControlCurrentCellStartEditing sets m_RowEditing and m_ColEditing to the edited cell, and
 * OnTableControlCurrentCellEditingComplete resets both to -1.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl;
using Mivotor.Common.Utilities;
using log4net;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using System.Threading;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal partial class SequenceLayoutCtrl : UserControl, IProcedureControl
    {
        #region Column resize

        /// <summary>
        /// Runs only when both column management and a current procedure exist. It copies the
        /// grid's default record-row and header-row heights into the column management, then writes
        /// the result into the procedure's layout.
        /// </summary>
        private void OnTableModelRowHeightsChanged ( object sender, GridRowColSizeChangedEventArgs e )
        {
            if ( m_ColumnManagement != null && CurrentProcedure != null )
            {
                // A height of zero or less is not copied, so the stored height stays as it was.
                if ( m_GridCtrl.Table.DefaultRecordRowHeight > 0 )
                    m_ColumnManagement.TableRowHeight = m_GridCtrl.Table.DefaultRecordRowHeight;
                if ( m_GridCtrl.Table.DefaultColumnHeaderRowHeight > 0 )
                    m_ColumnManagement.HeaderRowHeight = m_GridCtrl.Table.DefaultColumnHeaderRowHeight;

                // Serialization runs even when neither height was copied, so every row-size event
                // rewrites the stored layout.
                SerializeColumnManagement ( m_ColumnManagement, CurrentProcedure.SequenceDefinition.Layout );
            }
        }

        /// <summary>
        /// Goes through the columns known to the visibility management and copies the current grid
        /// width back for each column whose OriginalName is in the grid's table descriptor. Columns
        /// not in the descriptor keep their stored width. The updated management is then serialized
        /// into the procedure layout.
        /// </summary>
        private void OnTableModelColWidthsChanged ( object sender, GridRowColSizeChangedEventArgs e )
        {
            if ( m_ColumnManagement != null && CurrentProcedure != null )
            {
                // Cast throws if an entry is not a ColumnInfo, so the visibility collection must
                // hold only ColumnInfo items.
                var columns = m_ColumnManagement.ColumnVisibilityManagement.Cast<ColumnInfo> ();
                foreach ( ColumnInfo columnInfo in columns )
                {
                    if ( m_GridCtrl.TableDescriptor.Columns.Contains ( columnInfo.OriginalName ) )
                    {
                        var columnDescriptor = m_GridCtrl.TableDescriptor.Columns[columnInfo.OriginalName];
                        columnInfo.Width = columnDescriptor.Width;
                    }
                }

                SerializeColumnManagement ( m_ColumnManagement, CurrentProcedure.SequenceDefinition.Layout );
            }
        }

        /// <summary>
        /// On a double click on a column border, the default resizing is cancelled and the
        /// column is reset and resized to fit its content.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Contains the main cell args of the resized column.</param>        
        private void OnTableControlResizingColumns ( object sender, GridResizingColumnsEventArgs e )
        {
            // Only a double-click on a border is intercepted; drag resizing and other reasons go
            // through the grid's default handling.
            if ( e.Reason.Equals ( GridResizeCellsReason.DoubleClick ) )
            {
                ((CancelEventArgs)e).Cancel = true;

                // ColIndexToField turns the grid column index, which counts indent columns, into
                // an index into VisibleColumns. The column name found there selects the descriptor
                // whose explicit width is reset before the grid measures that one column's
                // content.
                int field = m_GridCtrl.TableDescriptor.ColIndexToField ( e.Columns.Left );
                var COLUMN = m_GridCtrl.TableDescriptor.VisibleColumns[field];
                var columnDescriptor = m_GridCtrl.TableDescriptor.Columns[COLUMN.Name];
                // The width is reset first so that ResizeToFit measures from the default width and
                // not from the width set earlier.
                columnDescriptor.ResetWidth ();
                m_GridCtrl.TableControl.Model.ColWidths.ResizeToFit (
                    GridRangeInfo.Cols ( e.Columns.Left, e.Columns.Left ) );
            }
        }

        /// <summary>
        /// Cancels extending the selection while the mouse moves with the right button held, so a
        /// right-button drag leaves the current selection unchanged.
        /// </summary>
        private static void OnTableModelSelectionChanging ( object sender, GridSelectionChangingEventArgs e )
        {
            if ( e.Reason == GridSelectionReason.MouseMove && Control.MouseButtons == MouseButtons.Right )
            {
                ((CancelEventArgs)e).Cancel = true;
            }
        }

        #endregion
        #region Grid behavior

        /// <summary>
        /// Cancels the pending change when the current cell lies on a caption row, so caption cells
        /// cannot be changed through the current cell.
        /// </summary>
        private void OnTableControlCurrentCellChanging ( object sender, System.ComponentModel.CancelEventArgs e )
        {
            var currentCell = m_GridCtrl.TableControl.CurrentCell;

            if ( currentCell != null )
            {
                var curCelStyleInfo = m_GridCtrl.TableControl.GetTableViewStyleInfo ( currentCell.RowIndex,
                                                                                      currentCell.ColIndex );
                if ( curCelStyleInfo?.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Caption )
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Reset ConcentrationLevel_BindingValue if the ConcentrationLevel_CellValue was set to empty
        /// </summary>
        private void OnTableControlCurrentCellChanged ( object sender, EventArgs e )
        {
            // Keeps the ConcentrationLevel binding in line with the ProcessingMethodName and Type
            // cells after the current cell changes. Without a procedure there are no associated
            // methods to check, so it returns at once.
            if ( CurrentProcedure == null )
                return;

            var currentCell = m_GridCtrl.TableControl.CurrentCell;
            // Uses the grid row index to find the display element; its ParentRecord is checked for
            // null below, and when it is null nothing is updated.
            var record = m_GridCtrl.Table.DisplayElements[currentCell.RowIndex].ParentRecord;
            var columnDescriptorType = m_GridCtrl.TableDescriptor.GetColumnDescriptor ( "Type" );
            var columnDescriptorProcessingMethod =
                m_GridCtrl.TableDescriptor.GetColumnDescriptor ( "ProcessingMethodName" );
            // Grid column indexes count the indent columns before the data columns, so the indent
            // count is added to the descriptor's relative index. For example, relative index 3
            // with 2 indent columns matches ColIndex 5. The checks for zero or more below keep
            // negative sums from matching.
            var columnIndexType = columnDescriptorType.GetRelativeColumnIndex () +
                                  m_GridCtrl.TableDescriptor.GetColumnIndentCount ();
            var columnIndexProcessingMethod = columnDescriptorProcessingMethod.GetRelativeColumnIndex () +
                                              m_GridCtrl.TableDescriptor.GetColumnIndentCount ();

            if ( record != null )
            {
                // If ProcessingMethod cell in edit mode and the cell value is empty, reset the 
                // ConcentrationLevel cell because PRO was reset.
                if ( columnIndexProcessingMethod >= 0 && currentCell.ColIndex == columnIndexProcessingMethod )
                {
                    var columnDescriptorConcentrationLevel =
                        m_GridCtrl.TableDescriptor.GetColumnDescriptor ( "ConcentrationLevel" );
                    var columnIndexConcentrationLevel = columnDescriptorConcentrationLevel.GetRelativeColumnIndex () +
                                                        m_GridCtrl.TableDescriptor.GetColumnIndentCount ();
                    if ( columnIndexConcentrationLevel >= 0 )
                    {
                        var curConcLevelCellStyleInfo =
                            m_GridCtrl.TableControl.GetTableViewStyleInfo ( currentCell.RowIndex,
                                                                            columnIndexConcentrationLevel );
                        // Reads the concentration level text the grid shows for the same row,
                        // which is then compared with the new processing method.
                        var concentrationLevelCellValue =
                            m_GridCtrl.TableModel[currentCell.RowIndex, columnIndexConcentrationLevel].Text;
                        // The concentration level is only cleared when its cell is editable.
                        // OnQueryCellStyleInfo makes it read-only for sample types other than
                        // Unknown and Blank.
                        if ( curConcLevelCellStyleInfo != null && !curConcLevelCellStyleInfo.ReadOnly )
                        {
                            // ControlText is the text now in the processing method editor. When
                            // that editor is cleared but a concentration level is still shown, the
                            // binding value is emptied.
                            if ( String.IsNullOrEmpty ( currentCell.Renderer.ControlText ) &&
                                 !String.IsNullOrEmpty ( concentrationLevelCellValue ) )
                            {
                                record.SetValue ( "ConcentrationLevel_BindingValue", String.Empty );
                                return;
                            }

                            var associatedMethodsCollection =
                                CurrentProcedure.SequenceDefinition.AssociatedProcessingMethods;
                            // Finds the first associated processing method whose name matches the
                            // editor text, ignoring case.
                            IAssociatedMethod<IProcessingMethod> assMethod =
                                associatedMethodsCollection.FirstOrDefault (
                                    assMeth =>
                                        assMeth.Name.Equals (
                                            currentCell.Renderer.ControlText,
                                            StringComparison.InvariantCultureIgnoreCase ) );

                            // When no matching method is found, or it has no Method, the
                            // concentration level is kept. When the method is found but has no
                            // concentration level with the shown short name, the binding is
                            // cleared. For example, "L1" is cleared if the new method defines only
                            // "L2" and "L3".
                            if ( assMethod != null && assMethod.Method != null )
                            {
                                var concentrationLevel =
                                    assMethod.Method.Components.ConcentrationLevelCollection.GetByShortName (
                                        concentrationLevelCellValue );
                                if ( concentrationLevel == null )
                                {
                                    record.SetValue ( "ConcentrationLevel_BindingValue", String.Empty );
                                    return;
                                }
                            }
                        }
                    }
                }
                // If the cell's SampleType value is edited, update the dependent ConcentrationLevel field, and restrict the 
                // cell's editing.
                else if ( columnIndexType >= 0 && currentCell.ColIndex == columnIndexType )
                {
                    // get an updated value
                    var currentValue = currentCell.Renderer.ControlValue.ToString ();
                    // An empty editor value leaves the record untouched.
                    if ( !String.IsNullOrEmpty ( currentValue ) )
                    {
                        // try to convert the value because it retrieves a numeric value that must be converted to 
                        // the enum textual representation
                        var sampleType = (SampleType)EnumHelper.GetEnumValue ( currentValue, typeof ( SampleType ) );

                        // For any sample type other than Blank and Unknown, a stored concentration
                        // level is removed. This matches OnQueryCellStyleInfo, which makes that
                        // cell read-only for those types.
                        if ( sampleType != SampleType.Blank &&
                             sampleType != SampleType.Unknown )
                        {
                            string concLevel = record.GetValue ( "ConcentrationLevel_BindingValue" ) as string;
                            if ( !String.IsNullOrEmpty ( concLevel ) )
                            {
                                record.SetValue ( "ConcentrationLevel_BindingValue", String.Empty );
                                // The whole record is repainted so the cleared concentration level
                                // cell shows its new value at once.
                                m_GridCtrl.TableControl.InvalidateElement ( record );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invalidate the captions so that the text in the captions doesn't get cut off and invisible.
        /// </summary>
        private void OnTableControlLeftColChanging ( object sender, GridRowColIndexChangingEventArgs e )
        {
            // Caption text is drawn in bounds worked out from the visible area, so captions are
            // repainted whenever the left column changes.
            InvalidateCaptions ();
        }

        /// <summary>
        /// Pixel-based horizontal scrolling also changes the caption bounds, so captions are
        /// repainted here as well.
        /// </summary>
        private void OnTableControlHScrollPixelPosChanging ( object sender, GridScrollPositionChangingEventArgs e )
        {
            InvalidateCaptions ();
        }

        /// <summary>
        /// For values with a numeric type and a default unit, adds the unit in brackets to the
        /// shown text. For example, "2.5" with unit "ml" becomes "2.5 [ml]". Text that matches the
        /// name of one of the type's discrete values is left as it is.
        /// </summary>
        private void OnTableControlDrawCellDisplayText ( object sender, GridDrawCellDisplayTextEventArgs e )
        {
            try
            {
                IValue tblValue = GetCurrentValue ( e.RowIndex, e.ColIndex );
                if ( tblValue != null )
                {
                    ITypeNumeric numType = tblValue.ChromeleonType as ITypeNumeric;

                    if ( numType != null && numType.DefaultUnit.Length > 0 )
                    {
                        var value = numType.DiscreteValues.FindByName ( e.DisplayText );
                        if ( value == null )
                        {
                            e.DisplayText = e.DisplayText + "" + " [" + numType.DefaultUnit + "]";
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                // A failure is logged and the cell keeps its original display text, so drawing
                // goes on.
                s_Logger.Error ( "Error during cell draw display text", ex );
            }
        }

        /// <summary>
        /// Repaints the current cell when it has an error message or an exception, so the error
        /// state becomes visible.
        /// </summary>
        private void OnTableControlCurrentCellErrorMessage ( object sender, GridCurrentCellErrorMessageEventArgs e )
        {
            GridCurrentCell currentCell = this.m_GridCtrl.TableControl.CurrentCell;
            if ( currentCell.ErrorMessage.Length > 0 || currentCell.Exception != null )
            {
                currentCell.Invalidate ();
            }
        }

        private void OnTableControlCurrentCellControlKeyMessage (
            object sender, GridCurrentCellControlKeyMessageEventArgs e )
        {
            GridCurrentCell currentCell = m_GridCtrl.TableControl.CurrentCell;
            // The low 16 bits of WParam hold the virtual key code. F9 while the cell is in edit
            // mode calls FillColumn, and Handled stops the grid from processing the key as well.
            Keys key = (Keys)((int)e.Msg.WParam & 65535);
            if ( key == Keys.F9 && currentCell.IsEditing )
            {
                FillColumn ();

                e.Handled = true;
            }
        }

        private static void OnGridCtrlTableControlResizingRows (
            object sender, GridTableControlResizingRowsEventArgs e )
        {
        }

        /// <summary>
        /// Provides a placeholder value for the chromatogram plot column.
        /// </summary>
        private static void OnGridCtrlQueryValue ( object sender, FieldValueEventArgs e )
        {
            // Static handler that takes the shared static lock s_LockObject. Passing lockTaken by
            // ref to Monitor.Enter lets the finally block call Exit only when the lock was really
            // acquired. Only the chromatogram plot field gets a placeholder value; other fields
            // keep their values.
            var lockTaken = false;
            try
            {
                // Lock the clr object
                Monitor.Enter ( s_LockObject, ref lockTaken );
                if ( e.Field.Name == ColumnsSetupMixin.ChromatogramPlotCellType )
                {
                    e.Value = "n.A.";
                }
            }
            finally
            {
                // Ensure that the lock is released.
                if ( lockTaken )
                {
                    Monitor.Exit ( s_LockObject );
                }
            }
        }

        private void OnTableControlHorizontalScroll ( object sender, ScrollEventArgs e )
        {
            InvalidateCaptions ();
        }

        /// <summary>
        /// Sets the style of each grid cell as it is queried. It sets the sample icon on Name
        /// cells, makes ConcentrationLevel read-only for some sample types, chooses dropdown modes
        /// and makes caption-row cells static.
        /// </summary>
        private void OnQueryCellStyleInfo ( object sender, GridTableCellStyleInfoEventArgs e )
        {
            var element = e.TableCellIdentity.DisplayElement;
            if ( e.TableCellIdentity.Column != null && e.TableCellIdentity.Column.Name.Equals ( "Name" ) )
            {
                var record = element.GetRecord ();
                if ( record != null )
                {
                    var injection = record.GetData () as IProcedureSample;
                    if ( injection != null )
                    {
                        // The image index comes from the sample object bound to the row, so each
                        // row's Name cell shows the icon for its own sample.
                        e.Style.ImageIndex = ContainedObjectType.GetNormalImageIndex ( injection );
                    }
                }
            }

            if ( e.TableCellIdentity.Column != null && e.TableCellIdentity.Column.Name.Equals ( "ConcentrationLevel" ) )
            {
                var record = element.GetRecord ();
                if ( record != null )
                {
                    var procedureSample = record.GetData () as IProcedureSample;

                    if ( procedureSample != null )
                    {
                        if ( procedureSample.Type.Value != null )
                        {
                            // The stored type value is cast first to int and then to SampleType.
                            // Any type other than Unknown or Blank makes the concentration level
                            // read-only, in line with the clearing done in
                            // OnTableControlCurrentCellChanged.
                            var sampleType = (SampleType)(int)procedureSample.Type.Value.Value;
                            if ( sampleType != SampleType.Unknown && sampleType != SampleType.Blank )
                            {
                                SetStyleReadOnly ( e.Style );
                            }
                        }
                    }
                }
            }

            // Concentration level dropdowns on rows with a record allow picking only from the
            // list.
            if ( e.Style.CellType.Equals ( ConcentrationLevelCell ) )
            {
                var record = element.GetRecord ();
                if ( record != null )
                {
                    e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                }
            }

            if ( e.Style.CellType.Equals ( TypedCell ) &&
                 e.TableCellIdentity.DisplayElement.Kind != DisplayElementKind.Caption )
            {
                var record = element.GetRecord ();
                if ( record != null )
                {
                    var currentValue = GetCurrentValue (
                        e.TableCellIdentity.RowIndex, e.TableCellIdentity.ColIndex );
                    if ( currentValue != null )
                    {
                        // The look of dropdown are different when the cell value is LocalListType or FreeStringListType
                        // The exclusive dropdown style hides the editable part of the control for those types, therefore, if it's 
                        // LocalListType or FreeStringListType, set the dropdown style to editable so it will still have the editable box.
                        // However, for the following columns, it should be exclusive because a user should not be able to enter 
                        // arbitrary strings e.g. something that's not a valid processing method or instrument method name for the instrument that was set.

                        if ( e.TableCellIdentity.Column.Name == "ProcessingMethodName" ||
                             e.TableCellIdentity.Column.Name == "InstrumentMethodName" )
                        {
                            e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                        }
                        else
                        {
                            // When the value's type has a user-interface helper, UseTypeInEditor
                            // decides the mode: true gives an editable box and false a pick-only
                            // list. Without a helper the dropdown stays editable.
                            var uiHelper = currentValue.ChromeleonType.UserInterfaceHelper;
                            if ( uiHelper != null )
                            {
                                e.Style.DropDownStyle = uiHelper.UseTypeInEditor
                                    ? GridDropDownStyle.Editable
                                    : GridDropDownStyle.Exclusive;
                            }
                            else
                            {
                                e.Style.DropDownStyle = GridDropDownStyle.Editable;
                            }
                        }
                    }
                }
            }

            // Caption-row cells to the right of the group indent get a light blue background,
            // centred text and a static cell type. With group level 0 this covers every column
            // index above 0. OnTableControlDrawCell draws over these cells.
            if ( e.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Caption &&
                 e.TableCellIdentity.ColIndex > element.GroupLevel )
            {
                e.Style.BackColor = Color.AliceBlue;
                e.Style.HorizontalAlignment = GridHorizontalAlignment.Center;
                e.Style.CellType = "Static"; //No interaction.
            }
        }

        /// <summary>
        /// Spans the caption horizontally.
        /// This event is overwritten by onDrawTableCell
        /// as the covered range is not honored in QueryCellStyle
        /// http://support.syncfusion.com/forum/windowsuiextended/grid/spanning-one-cell-over-a-summary-row-1.aspx
        /// </summary>
        private static void OnQueryCoveredRange ( object sender, GridTableQueryCoveredRangeEventArgs e )
        {
            // Makes a caption row span the visible width by covering all cells from just after the
            // group indent to the last column. For example, with group level 1, 8 visible columns
            // and 1 grouped column, the range runs from column 2 to column 9. Rows beyond the
            // display elements and fields past the visible columns are left alone.
            var grid = sender as GridGroupingControl;
            if ( grid != null && e.RowIndex < grid.Table.DisplayElements.Count )
            {
                var element = grid.Table.DisplayElements[e.RowIndex];
                if ( element.Kind == DisplayElementKind.Caption &&
                     e.ColIndex >= element.GroupLevel + 1 )
                {
                    int field = grid.TableControl.TableDescriptor.ColIndexToField ( e.ColIndex );

                    if ( field < grid.TableDescriptor.VisibleColumns.Count )
                    {
                        var summaryRowBounds = grid.Table.GetElementRangeInfo ( element );
                        var rightMostColIndex =
                            grid.TableDescriptor.VisibleColumns.Count + grid.TableDescriptor.GroupedColumns.Count;
                        // headerCount is zero, so it adds nothing to the right boundary.
                        const int headerCount = 0;
                        // Set the range that is to be spanned i.e. column headers to the last column inclusive.
                        e.Range = GridRangeInfo.Cells (
                            summaryRowBounds.Top,
                            element.GroupLevel + 1,
                            summaryRowBounds.Bottom,
                            rightMostColIndex + headerCount );
                        // Handled makes the grid use this range instead of its default covered
                        // range.
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Draws caption-row cells right of the group indent by first letting the renderer paint
        /// the styled cell. It then writes the new-sample text centred in blue and cancels the
        /// default drawing.
        /// </summary>
        private void OnTableControlDrawCell ( object sender, GridTableControlDrawCellEventArgs e )
        {
            GridGroupingControl grid = sender as GridGroupingControl;
            var styleInfo = (GridTableCellStyleInfo)e.Inner.Style;
            var element = styleInfo.TableCellIdentity.DisplayElement;
            if ( styleInfo.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Caption &&
                 e.Inner.ColIndex > element.GroupLevel )
            {
                e.Inner.Renderer.Draw ( e.Inner.Graphics, e.Inner.Bounds,
                                          e.Inner.RowIndex, e.Inner.ColIndex, e.Inner.Style );
                var format = new System.Drawing.StringFormat();
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Center;
                int gridWidth = grid.TableDescriptor.VisibleColumns.TotalWidth;
                var bounds = e.Inner.Bounds;

                // The left edge is moved right to the row header width when it would fall under
                // the row header. For example, with a header width of 20 and bounds.X of 5, X
                // becomes 20.
                if ( bounds.X - grid.TableOptions.RowHeaderWidth < 0 )
                    bounds.X = grid.TableOptions.RowHeaderWidth;

                // When the grid is wider than all visible columns together, the text area is as
                // wide as the columns, for example 600 in an 800-wide grid. Otherwise it reaches
                // from X to the control's right edge.
                if ( grid.Width > gridWidth )
                    bounds.Width = gridWidth;
                else
                    bounds.Width = m_GridCtrl.Width - bounds.X;

                e.Inner.Graphics.DrawString ( Properties.Resources.NewProcedureSampleRow,
                    new GridFontInfo().GdipFont,
                    System.Drawing.Brushes.Blue,
                    bounds,
                    format );
                e.Inner.Cancel = true;
            }
            // Group caption cells are filled with the colour CategoryColors gives for the group's
            // category. A category that is not a string is looked up as an empty string.
            if ( styleInfo.TableCellIdentity.TableCellType == GridTableCellType.GroupCaptionCell )
            {
                var captionRow = styleInfo.TableCellIdentity.DisplayElement as GridCaptionRow;
                if ( captionRow != null )
                {
                    var captionSection = captionRow.ParentSection as GridCaptionSection;
                    var groupSummaryInfo = captionSection.ParentGroup.Category as string;
                    if ( groupSummaryInfo == null )
                        groupSummaryInfo = String.Empty;
                    // The caption shows one less than the child count of the group. For example, 4
                    // children give "Category - 3" followed by the plural item text.
                    var groupCount = captionSection.ParentGroup.GetChildCount () - 1;
                    e.Inner.Cancel = true;

                    e.Inner.Graphics.FillRectangle (
                        new System.Drawing.SolidBrush ( CategoryColors[groupSummaryInfo] ),
                        e.Inner.Bounds );
                    int gridWidth = grid.TableDescriptor.VisibleColumns.TotalWidth;
                    var bounds = e.Inner.Bounds;

                    if ( bounds.X - grid.TableOptions.RowHeaderWidth < 0 )
                        bounds.X = grid.TableOptions.RowHeaderWidth;

                    if ( grid.Width > gridWidth )
                        bounds.Width = gridWidth;
                    else
                        bounds.Width = m_GridCtrl.Width - bounds.X;

                    string caption;
                    // Zero or fewer items uses the empty-category text, exactly one uses the
                    // singular item text, and more uses the plural text.
                    if ( groupCount <= 0 )
                    {
                        caption = String.Format ( "{0} - {1}", groupSummaryInfo, Properties.Resources.EmptyCategory );
                    }
                    else if ( groupCount == 1 )
                    {
                        caption = String.Format ( "{0} - {1} {2}",
                                                  groupSummaryInfo,
                                                  groupCount,
                                                  Properties.Resources.GroupItem );
                    }
                    else
                    {
                        caption = String.Format ( "{0} - {1} {2}",
                                                  groupSummaryInfo,
                                                  groupCount,
                                                  Properties.Resources.GroupItems );
                    }
                    e.Inner.Graphics.DrawString ( caption,
                                                  e.Inner.Style.GdipFont,
                                                  new System.Drawing.SolidBrush ( e.Inner.Style.TextColor ),
                                                  bounds );
                }
            }
        }

        private void OnTableControlKeyDown ( object sender, GridTableControlKeyEventArgs e )
        {
            e.TableControl.GetTableViewStyleInfo ( e.TableControl.CurrentCell.RowIndex,
                                                   e.TableControl.CurrentCell.ColIndex );
            // Ctrl+Plus on the keypad fits the column widths, and Ctrl+Shift+Plus fits all row
            // heights to their content. The row fit never shrinks rows and includes covered cells.
            if ( ( e.Inner.Modifiers == Keys.Control ) && ( e.Inner.KeyCode == Keys.Add ) )
            {
                OptimizeColumnWidth ();
            }
            //Optimize the row heights based on the contents in the rows.
            if ( ( e.Inner.Modifiers == ( Keys.Control | Keys.Shift ) ) && ( e.Inner.KeyCode == Keys.Add ) )
            {
                m_GridCtrl.TableModel.RowHeights.ResizeToFit ( GridRangeInfo.Table (),
                                                               GridResizeToFitOptions.NoShrinkSize |
                                                               GridResizeToFitOptions.ResizeCoveredCells );
            }
            else if ( ( e.Inner.Modifiers == Keys.Control ) && ( e.Inner.KeyCode == Keys.V ) )
            {
                var currentCell = m_GridCtrl.TableControl.CurrentCell;
                var cellInfo = m_GridCtrl.TableControl.GetTableViewStyleInfo ( currentCell.RowIndex, currentCell.ColIndex );
                // Ctrl+V is handled here only on record and caption rows. On other rows the grid's
                // default paste handling runs.
                if ( cellInfo.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Record ||
                     cellInfo.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Caption )
                {
                    e.Inner.Handled = true;
                    m_GridCtrl.TableModel.CutPaste.Paste ();
                }
            }
            else if ( e.Inner.KeyCode == Keys.Delete )
            {
                // Delete removes rows through RowDelete in any cell and is marked handled, so the
                // grid does not clear the cell itself.
                RowDelete ();
                e.Inner.Handled = true;
            }
        }

        /// <summary>
        /// Handles the cell button clicked to start editing.
        /// </summary>
        private void OnTableControlCurrentCellStartEditing ( object sender, GridTableControlCancelEventArgs e )
        {
            // When editing starts on a cell that shows placeholder text, the text is cleared and
            // turned black so the user starts typing in an empty box. The placeholder is the
            // "defined at launch" text for the Position column and the empty-list text for the
            // instrument and processing method columns. The edited row and column are kept in
            // m_RowEditing and m_ColEditing until editing completes.
            var currentCell = e.TableControl.CurrentCell;

            if ( currentCell != null )
            {
                var curCelStyleInfo = e.TableControl.GetTableViewStyleInfo ( currentCell.RowIndex,
                                                                             currentCell.ColIndex );
                if ( curCelStyleInfo != null )
                {
                    string cellText = curCelStyleInfo.Text;
                    var gridTableCellStyleInfoIdentity = curCelStyleInfo.Identity as GridTableCellStyleInfoIdentity;
                    if ( gridTableCellStyleInfoIdentity != null )
                    {
                        var column = gridTableCellStyleInfoIdentity.Column;
                        if ( String.Equals ( column.Name, ColumnsSetupMixin.ColumnNamePosition, StringComparison.OrdinalIgnoreCase ) )
                        {
                            if ( String.Equals ( cellText, Properties.Resources.PositionDefinedAtLaunch, StringComparison.OrdinalIgnoreCase ) )
                            {
                                var currentCelRendererStyleInfo = currentCell.Renderer.StyleInfo;
                                if ( currentCelRendererStyleInfo != null )
                                {
                                    currentCelRendererStyleInfo.TextColor = Color.Black;
                                    currentCelRendererStyleInfo.Text = "";
                                    m_RowEditing = currentCell.RowIndex;
                                    m_ColEditing = currentCell.ColIndex;
                                    currentCell.Refresh ();
                                }
                            }
                        }
                        else if ( String.Equals ( column.Name, ColumnsSetupMixin.ColumnNameInstrumentMethod, StringComparison.OrdinalIgnoreCase ) ||
                                  String.Equals ( column.Name, ColumnsSetupMixin.ColumnNameProcessingMethod, StringComparison.OrdinalIgnoreCase ) )
                        {
                            if ( String.Equals ( cellText, Properties.Resources.CustomListEmptyField, StringComparison.OrdinalIgnoreCase ) )
                            {
                                var currentCelRendererStyleInfo = currentCell.Renderer.StyleInfo;
                                if ( currentCelRendererStyleInfo != null )
                                {
                                    currentCelRendererStyleInfo.TextColor = Color.Black;
                                    currentCelRendererStyleInfo.Text = "";
                                    m_RowEditing = currentCell.RowIndex;
                                    m_ColEditing = currentCell.ColIndex;
                                    currentCell.Refresh ();
                                }
                            }
                        }
                    }
                }
            }
        }

        private void OnTableControlCurrentCellEditingComplete ( object sender, GridTableControlEventArgs e )
        {
            var currentCell = e.TableControl.CurrentCell;

            // -1 in both fields means no placeholder cell is being edited, and refreshing the cell
            // lets it be drawn normally again.
            m_RowEditing = -1;
            m_ColEditing = -1;

            currentCell.Refresh ();
        }

        /// <summary>
        /// A button click in the Name column of a record row with a button cell opens a dialog
        /// filled in with the sample's current name and the sample wildcard list. Only when the
        /// dialog closes with OK is the new name written to the sample. The using block disposes
        /// the dialog on every path.
        /// </summary>
        private void OnTableControlCellButtonClicked ( object sender, GridTableControlCellButtonClickedEventArgs e )
        {
            var cellInfo = e.TableControl.GetTableViewStyleInfo ( e.Inner.RowIndex, e.Inner.ColIndex );
            if ( cellInfo != null && cellInfo.CellType == ButtonCell && cellInfo.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Record
                 && cellInfo.TableCellIdentity.Column.MappingName.Equals ( "Name" ) )
            {
                var record = cellInfo.TableCellIdentity.DisplayElement.GetRecord ();
                if ( record != null )
                {
                    var injection = record.GetData () as IProcedureSample;
                    if ( injection != null )
                    {
                        using ( var dlg = new ProcedureSampleDlg () )
                        {
                            dlg.Title = Properties.Resources.ModifyProcedureSampleName;
                            dlg.OkButtonTitle = Properties.Resources.Apply;
                            dlg.WildcardList = m_SampleWildcardList;
                            dlg.ProcedureSampleName = injection.Name;
                            if ( dlg.ShowDialog () == DialogResult.OK )
                            {
                                injection.Name = dlg.ProcedureSampleName;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
