// Stand-in for Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl and its GridTableControl
// (Syncfusion.Grid.Grouping.Windows): a grid over a list (DataSource) drawn by the plain grid's view. A
// click on a record selects it (SelectedRecords, as TableOptions.ListBoxSelectionMode says, or the
// model's row selections) and makes it current; a click on a column header sorts by the column (where
// sorting is allowed), on a group caption expands or collapses the group, on a filter bar cell lists the
// column's values to filter by. The table control's events are told again by the grouping control as
// TableControlXxx, with the table control and the plain grid's arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Grouping;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
    public class GridTableControl : GridControlBase
    {
        private readonly GridGroupingControl m_Grid;
        private int m_AnchorRow = -1;

        internal GridTableControl(GridGroupingControl grid, GridTableModel model)
            : base(model)
        {
            m_Grid = grid;
            CurrentCellStartEditing += (sender, e) => m_Grid.RaiseTableControlCurrentCellStartEditing(new GridTableControlCancelEventArgs(this, e));
        }

        protected override void OnCurrentCellDeactivated(GridCurrentCellDeactivatedEventArgs e)
        {
            base.OnCurrentCellDeactivated(e);
            m_Grid.RaiseTableControlCurrentCellDeactivated(new GridTableControlCurrentCellDeactivatedEventArgs(this, e));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_Grid.RaiseEvent(m_Grid.TableControlMouseDownHandler, new GridTableControlMouseEventArgs(this, e));
            base.OnMouseDown(e);
        }

        public GridGroupingControl GroupingControl
        {
            get { return m_Grid; }
        }

        /// <summary>Draws the rows of <paramref name="element"/> (a record, a caption) again.</summary>
        public void InvalidateElement(Element element)
        {
            GridRangeInfo range = Table.GetElementRangeInfo(element);
            if (!range.IsEmpty)
            {
                InvalidateRange(range);
            }
        }

        /// <summary>The current cell of the table the user works in (there are no nested tables shown here).</summary>
        public GridCurrentCell GetNestedCurrentCell()
        {
            // This stub always returns the table control's own current cell. In Syncfusion, when
            // the current cell lies in a nested child table, the nested table control's current
            // cell is returned instead.
            return CurrentCell;
        }

        /// <summary>Whether the control is being disposed.</summary>
        public bool IsDisposing
        {
            get { return Disposing; }
        }

        /// <summary>Whether the cell lies in the part of the grid shown.</summary>
        public bool IsVisibleCell(int rowIndex, int colIndex)
        {
            Rectangle bounds = RangeInfoToRectangle(GridRangeInfo.Cell(rowIndex, colIndex));
            return !bounds.IsEmpty && ClientRectangle.IntersectsWith(bounds);
        }

        /// <summary>The area the cells take in the control.</summary>
        public Rectangle GridBounds
        {
            get { return ClientRectangle; }
        }

        public GridTable Table
        {
            get { return m_Grid.Table; }
        }

        public GridTableDescriptor TableDescriptor
        {
            get { return m_Grid.TableDescriptor; }
        }

        public new GridTableModel Model
        {
            get { return (GridTableModel)base.Model; }
        }

        public bool IsRightToLeft()
        {
            return RightToLeft == RightToLeft.Yes;
        }

        public bool ShowRowHeaderErrorIcon { get; set; }

        public bool ShowRowHeaderErroricon
        {
            get { return ShowRowHeaderErrorIcon; }
            set { ShowRowHeaderErrorIcon = value; }
        }

        /// <summary>The style of a shown cell.</summary>
        public GridTableCellStyleInfo GetTableViewStyleInfo(int rowIndex, int colIndex)
        {
            return (GridTableCellStyleInfo)Model.GetCellInfo(rowIndex, colIndex);
        }

        protected override GridStyleInfo GetViewStyleInfoCore(int rowIndex, int colIndex)
        {
            return GetTableViewStyleInfo(rowIndex, colIndex);
        }

        /// <summary>The client point of a point of the grid's area (the same here).</summary>
        public Point GridPointToClient(Point point)
        {
            // This stub returns the point unchanged. Syncfusion converts the point from the grid's
            // coordinates to the client's coordinates.
            return point;
        }

        protected override bool IsRowSelected(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= Table.DisplayElements.Count)
            {
                return false;
            }
            Record record = Table.DisplayElements[rowIndex].GetRecord();
            if (TableDescriptor.TableOptions.ListBoxSelectionMode != SelectionMode.None)
            {
                return record != null && Table.SelectedRecords.Contains(record);
            }
            return base.IsRowSelected(rowIndex);
        }

        /// <summary>Selects the clicked record (see the file's head) and makes it current.</summary>
        protected override void OnCellSelect(int row, int col, MouseEventArgs e)
        {
            Element element = row >= 0 && row < Table.DisplayElements.Count ? Table.DisplayElements[row] : null;
            Record record = element == null ? null : element.GetRecord();
            SelectionMode mode = TableDescriptor.TableOptions.ListBoxSelectionMode;
            if (record == null || mode == SelectionMode.None || TableDescriptor.TableOptions.AllowSelection == GridSelectionFlags.None)
            {
                if (record != null || element != null && element.Kind == DisplayElementKind.AddNewRecord)
                {
                    base.OnCellSelect(row, col, e);
                    Table.CurrentRecord = record;
                }
                return;
            }
            bool control = (ModifierKeys & Keys.Control) != 0;
            bool shift = (ModifierKeys & Keys.Shift) != 0;
            if (mode == SelectionMode.MultiSimple || mode == SelectionMode.MultiExtended && control)
            {
                if (!Table.SelectedRecords.Remove(record))
                {
                    Table.SelectedRecords.Add(record);
                }
                m_AnchorRow = row;
            }
            else if (mode == SelectionMode.MultiExtended && shift && m_AnchorRow >= 0)
            {
                Table.SelectedRecords.Clear();
                for (int index = Math.Min(m_AnchorRow, row); index <= Math.Max(m_AnchorRow, row); index++)
                {
                    Record inRange = index < Table.DisplayElements.Count ? Table.DisplayElements[index].GetRecord() : null;
                    if (inRange != null)
                    {
                        Table.SelectedRecords.Add(inRange);
                    }
                }
            }
            else
            {
                if (Table.SelectedRecords.Count != 1 || !Table.SelectedRecords.Contains(record))
                {
                    Table.SelectedRecords.Clear();
                    Table.SelectedRecords.Add(record);
                }
                m_AnchorRow = row;
            }
            CurrentCell.MoveTo(row, col);
            Table.CurrentRecord = record;
        }

        /// <summary>Clicks on headers sort, on captions expand or collapse, on the filter bar filter.</summary>
        protected override void OnCellClick(GridCellClickEventArgs e)
        {
            base.OnCellClick(e);
            m_Grid.RaiseTableControlCellClick(new GridTableControlCellClickEventArgs(this, e));
            if (e.Cancel || e.RowIndex < 0 || e.RowIndex >= Table.DisplayElements.Count)
            {
                return;
            }
            Element element = Table.DisplayElements[e.RowIndex];
            GridColumnDescriptor column = TableDescriptor.ColIndexToColumn(e.ColIndex);
            switch (element.Kind)
            {
                case DisplayElementKind.ColumnHeader:
                    if (column != null && column.AllowSort && TableDescriptor.TableOptions.AllowSortColumns)
                    {
                        var query = new GridQueryAllowSortColumnEventArgs(column);
                        m_Grid.RaiseEvent(m_Grid.TableControlQueryAllowSortColumnHandler, query);
                        if (query.AllowSort)
                        {
                            SortBy(column);
                        }
                    }
                    break;
                case DisplayElementKind.Caption:
                    if (element.ParentGroup != null && !element.ParentGroup.IsTopLevelGroup)
                    {
                        element.ParentGroup.SetExpanded(!element.ParentGroup.IsExpanded, true, true);
                    }
                    break;
                case DisplayElementKind.TopLevelFilterBar:
                case DisplayElementKind.FilterBar:
                    if (column != null && GetCellRenderer(e.RowIndex, e.ColIndex).GetType() == typeof(GridStaticCellRenderer))
                    {
                        ShowFilterChoices(column, e.RowIndex, e.ColIndex);
                    }
                    break;
            }
        }

        private void SortBy(GridColumnDescriptor column)
        {
            SortColumnDescriptorCollection sorted = TableDescriptor.SortedColumns;
            SortColumnDescriptor current = sorted[column.Name];
            ListSortDirection direction = current != null && current.SortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
            if (!TableDescriptor.TableOptions.AllowMultiColumnSort || (ModifierKeys & Keys.Control) == 0)
            {
                sorted.Clear();
            }
            else if (current != null)
            {
                sorted.Remove(column.Name);
            }
            sorted.Add(column.Name, direction);
        }

        /// <summary>Lists "(All)" and the column's values; the chosen value becomes the column's record filter.</summary>
        private void ShowFilterChoices(GridColumnDescriptor column, int row, int col)
        {
            string field = column.MappingName ?? column.Name;
            var menu = new ContextMenuStrip();
            menu.Items.Add("(All)", null, (sender, e) => TableDescriptor.RecordFilters.Remove(field));
            var choices = new GridQueryFilterBarChoicesEventArgs(column);
            m_Grid.RaiseQueryFilterBarChoices(choices);
            IEnumerable<object> source = choices.UniqueFilterBarValues != null
                ? choices.UniqueFilterBarValues
                : Table.UnsortedRecords.Select(r => r.GetValue(field));
            var values = source.Where(v => v != null)
                .GroupBy(v => Convert.ToString(v)).OrderBy(g => g.Key, StringComparer.CurrentCultureIgnoreCase);
            foreach (var value in values)
            {
                object compare = value.First();
                menu.Items.Add(value.Key, null, (sender, e) =>
                {
                    TableDescriptor.RecordFilters.Remove(field);
                    TableDescriptor.RecordFilters.Add(new RecordFilterDescriptor(field, new FilterCondition(FilterCompareOperator.Equals, compare)));
                });
            }
            Rectangle bounds = RangeInfoToRectangle(GridRangeInfo.Cell(row, col));
            menu.Show(this, new Point(bounds.Left, bounds.Bottom));
        }

        protected override void OnCellDoubleClick(GridCellClickEventArgs e)
        {
            base.OnCellDoubleClick(e);
            m_Grid.RaiseTableControlCellDoubleClick(new GridTableControlCellClickEventArgs(this, e));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            m_Grid.RaiseTableControlKeyDown(new GridTableControlKeyEventArgs(this, e));
            if (e.Handled)
            {
                return;
            }
            if (e.KeyCode == Keys.C && e.Control && !CurrentCell.IsEditing && m_Grid.TableModel.CopyToClipboard())
            {
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.X && e.Control && !CurrentCell.IsEditing && m_Grid.TableModel.CutToClipboard())
            {
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.Delete && !CurrentCell.IsEditing)
            {
                m_Grid.RaiseDeleteKey(e);
                if (e.Handled)
                {
                    return;
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnDrawCell(GridDrawCellEventArgs e)
        {
            base.OnDrawCell(e);
            m_Grid.RaiseTableControlDrawCell(new GridTableControlDrawCellEventArgs(this, e));
        }

        protected override void OnCellDrawn(GridDrawCellEventArgs e)
        {
            base.OnCellDrawn(e);
            m_Grid.RaiseTableControlCellDrawn(new GridTableControlDrawCellEventArgs(this, e));
        }

        protected override void OnDrawCellDisplayText(GridDrawCellDisplayTextEventArgs e)
        {
            base.OnDrawCellDisplayText(e);
            m_Grid.RaiseTableControlDrawCellDisplayText(new GridTableControlDrawCellDisplayTextEventArgs(this, e));
        }

        protected override void OnCellMouseDown(GridCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCellMouseDownHandler, new GridTableControlCellMouseEventArgs(this, e));
        }

        protected override void OnCellMouseHoverEnter(GridCellMouseEventArgs e)
        {
            base.OnCellMouseHoverEnter(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCellMouseHoverEnterHandler, new GridTableControlCellMouseEventArgs(this, e));
        }

        protected override void OnCellMouseHoverLeave(GridCellMouseEventArgs e)
        {
            base.OnCellMouseHoverLeave(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCellMouseHoverLeaveHandler, new GridTableControlCellMouseEventArgs(this, e));
        }

        protected override void OnResizingColumns(GridResizingColumnsEventArgs e)
        {
            base.OnResizingColumns(e);
            m_Grid.RaiseEvent(m_Grid.TableControlResizingColumnsHandler, new GridTableControlResizingColumnsEventArgs(this, e));
            GridColumnDescriptor column = TableDescriptor.ColIndexToColumn(e.Columns.Left);
            if (!e.Cancel && column != null)
            {
                column.Width = e.Width;
            }
        }

        protected override void OnCurrentCellMoved(GridCurrentCellMovedEventArgs e)
        {
            base.OnCurrentCellMoved(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellMovedHandler, new GridTableControlCurrentCellMovedEventArgs(this, e));
        }

        protected override void OnCurrentCellActivating(GridCurrentCellActivatingEventArgs e)
        {
            base.OnCurrentCellActivating(e);
            m_Grid.RaiseTableControlCurrentCellActivating(new GridTableControlCurrentCellActivatingEventArgs(this, e));
        }

        protected override void OnCurrentCellActivated(EventArgs e)
        {
            base.OnCurrentCellActivated(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellActivatedHandler, new GridTableControlEventArgs(this));
        }

        protected override void OnCurrentCellValidateString(GridCurrentCellValidateStringEventArgs e)
        {
            base.OnCurrentCellValidateString(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellValidateStringHandler, new GridTableControlCurrentCellValidateStringEventArgs(this, e));
        }

        protected override void OnCurrentCellValidating(CancelEventArgs e)
        {
            base.OnCurrentCellValidating(e);
            var args = new GridTableControlCancelEventArgs(this, e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellValidatingHandler, args);
            e.Cancel |= args.Cancel;
        }

        protected override void OnCurrentCellErrorMessage(GridCurrentCellErrorMessageEventArgs e)
        {
            base.OnCurrentCellErrorMessage(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellErrorMessageHandler, new GridTableControlCurrentCellErrorMessageEventArgs(this, e));
        }

        protected override void OnCurrentCellAcceptedChanges(EventArgs e)
        {
            base.OnCurrentCellAcceptedChanges(e);
            m_Grid.RaiseTableControlCurrentCellAcceptedChanges(new GridTableControlCancelEventArgs(this, new CancelEventArgs()));
        }

        protected override void OnCurrentCellRejectedChanges(EventArgs e)
        {
            base.OnCurrentCellRejectedChanges(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellRejectedChangesHandler, new GridTableControlEventArgs(this));
        }

        protected override void OnCurrentCellEditingComplete(EventArgs e)
        {
            base.OnCurrentCellEditingComplete(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellEditingCompleteHandler, new GridTableControlEventArgs(this));
        }

        protected override void OnCurrentCellKeyDown(KeyEventArgs e)
        {
            base.OnCurrentCellKeyDown(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellKeyDownHandler, new GridTableControlKeyEventArgs(this, e));
        }

        protected override void OnCurrentCellShowingDropDown(GridCurrentCellShowingDropDownEventArgs e)
        {
            base.OnCurrentCellShowingDropDown(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellShowingDropDownHandler, new GridTableControlCurrentCellShowingDropDownEventArgs(this, e));
        }

        protected override void OnCurrentCellCloseDropDown(PopupClosedEventArgs e)
        {
            base.OnCurrentCellCloseDropDown(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellCloseDropDownHandler, new GridTableControlPopupClosedEventArgs(this, e));
        }

        protected override void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e)
        {
            base.OnPrepareViewStyleInfo(e);
            m_Grid.RaiseTableControlPrepareViewStyleInfo(new GridTableControlPrepareViewStyleInfoEventArgs(this, e));
        }

        protected override void OnCurrentCellControlGotFocus(ControlEventArgs e)
        {
            base.OnCurrentCellControlGotFocus(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellControlGotFocusHandler, new GridTableControlControlEventArgs(this, e));
        }

        protected override void OnCurrentCellControlLostFocus(ControlEventArgs e)
        {
            base.OnCurrentCellControlLostFocus(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCurrentCellControlLostFocusHandler, new GridTableControlControlEventArgs(this, e));
        }

        protected override void OnCheckBoxClick(GridCellClickEventArgs e)
        {
            base.OnCheckBoxClick(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCheckBoxClickHandler, new GridTableControlCellClickEventArgs(this, e));
        }

        /// <summary>The element shown at a point of the control (null where there is none).</summary>
        public Element PointToNestedDisplayElement(Point point)
        {
            int row, col;
            if (!PointToRowCol(point, out row, out col) || row < 0 || row >= Table.DisplayElements.Count)
            {
                return null;
            }
            return Table.DisplayElements[row];
        }

        protected override void OnPushButtonClick(GridCellPushButtonClickEventArgs e)
        {
            base.OnPushButtonClick(e);
            m_Grid.RaiseEvent(m_Grid.TableControlPushButtonClickHandler, new GridTableControlCellPushButtonClickEventArgs(this, e));
        }

        protected override void OnCellButtonClicked(GridCellButtonClickedEventArgs e)
        {
            base.OnCellButtonClicked(e);
            m_Grid.RaiseEvent(m_Grid.TableControlCellButtonClickedHandler, new GridTableControlCellButtonClickedEventArgs(this, e));
        }
    }

    public class GridGroupingControl : Control, ISupportInitialize
    {
        private readonly GridTableDescriptor m_TableDescriptor = new GridTableDescriptor();
        private readonly GridTable m_Table;
        private readonly GridTableModel m_TableModel;
        private readonly GridTableControl m_TableControl;
        private object m_DataSource;
        private int m_UpdateCount;
        private readonly GridEngine m_Engine;

        public GridGroupingControl()
            : this(null)
        {
        }

        /// <summary>A grid whose table <paramref name="engine"/> makes (a derived engine makes a derived table).</summary>
        public GridGroupingControl(GridEngine engine)
        {
            m_Table = (engine != null ? engine.CreateTable(m_TableDescriptor, null) as GridTable : null) ?? new GridTable(m_TableDescriptor);
            m_Engine = engine ?? new GridEngine();
            m_Engine.Attach(this);
            m_TableDescriptor.GroupedColumns.Changed += (sender, e) => m_Engine.RaisePropertyChanged(
                new DescriptorPropertyChangedEventArgs("TableDescriptor", m_TableDescriptor,
                    new DescriptorPropertyChangedEventArgs("GroupedColumns", m_TableDescriptor.GroupedColumns, e)));
            m_TableModel = new GridTableModel(this);
            m_Table.TableModel = m_TableModel;
            m_TableDescriptor.TableModel = m_TableModel;
            m_TableModel.Rows.HeaderCount = 0;
            m_TableModel.Cols.HeaderCount = 0;
            m_TableControl = new GridTableControl(this, m_TableModel) { Dock = DockStyle.Fill };
            m_Table.DisplayElementsChanged += (sender, e) => OnTableChanged();
            m_Table.GroupExpanded += (sender, e) => OnGroupExpanded(e);
            m_Table.GroupCollapsed += (sender, e) => OnGroupCollapsed(e);
            m_Table.SourceListListChangedCompleted += (sender, e) => OnSourceListListChangedCompleted(e);
            m_TableDescriptor.ColumnsChanged += (sender, e) => OnTableChanged();
            Controls.Add(m_TableControl);
            m_TableDescriptor.FirstItem = () => m_Table.SourceList != null && m_Table.SourceList.Count > 0 ? m_Table.SourceList[0] : null;
        }

        public event GridTableCellStyleInfoEventHandler QueryCellStyleInfo;

        /// <summary>Asked for the text a cell shows for its value (the table model's event).</summary>
        public event GridCellTextEventHandler QueryCellFormattedText
        {
            add { m_TableModel.QueryCellFormattedText += value; }
            remove { m_TableModel.QueryCellFormattedText -= value; }
        }

        public event GridTableQueryCoveredRangeEventHandler QueryCoveredRange;

        public event GridTableControlCellClickEventHandler TableControlCellClick;

        public event GridTableControlCellClickEventHandler TableControlCellDoubleClick;

        public event GridTableControlDrawCellEventHandler TableControlDrawCell;

        public event GridTableControlKeyEventHandler TableControlKeyDown;

        /// <summary>Raised when Delete is pressed on the table while no cell is being edited.</summary>
        public event KeyEventHandler DeleteKeyPressed;

        public event SelectedRecordsChangedEventHandler SelectedRecordsChanging
        {
            add { m_Table.SelectedRecordsChanging += value; }
            remove { m_Table.SelectedRecordsChanging -= value; }
        }

        public event SelectedRecordsChangedEventHandler SelectedRecordsChanged
        {
            add { m_Table.SelectedRecordsChanged += value; }
            remove { m_Table.SelectedRecordsChanged -= value; }
        }

        public event FieldValueEventHandler QueryValue
        {
            add { m_Table.QueryValue += value; }
            remove { m_Table.QueryValue -= value; }
        }

        public event FieldValueEventHandler SaveValue
        {
            add { m_Table.SaveValue += value; }
            remove { m_Table.SaveValue -= value; }
        }

        public event GroupEventHandler GroupExpanded
        {
            add { m_Table.GroupExpanded += value; }
            remove { m_Table.GroupExpanded -= value; }
        }

        public event GroupEventHandler GroupCollapsed
        {
            add { m_Table.GroupCollapsed += value; }
            remove { m_Table.GroupCollapsed -= value; }
        }

        public event TableListChangedEventHandler SourceListListChangedCompleted
        {
            add { m_Table.SourceListListChangedCompleted += value; }
            remove { m_Table.SourceListListChangedCompleted -= value; }
        }

        /// <summary>Raised when an edit of a record ends (the table's CurrentRecordManager holds the fields it changed).</summary>
        public event CurrentRecordContextChangeEventHandler CurrentRecordContextChange
        {
            add { m_Table.CurrentRecordContextChange += value; }
            remove { m_Table.CurrentRecordContextChange -= value; }
        }

        public event RecordValueChangingEventHandler RecordValueChanging
        {
            add { m_Table.RecordValueChanging += value; }
            remove { m_Table.RecordValueChanging -= value; }
        }

        public event RecordValueChangedEventHandler RecordValueChanged
        {
            add { m_Table.RecordValueChanged += value; }
            remove { m_Table.RecordValueChanged -= value; }
        }

        public event EventHandler CurrentRecordChanged
        {
            add { m_Table.CurrentRecordChanged += value; }
            remove { m_Table.CurrentRecordChanged -= value; }
        }

        public event GridTableControlDrawCellEventHandler TableControlCellDrawn;

        public event GridTableControlDrawCellDisplayTextEventHandler TableControlDrawCellDisplayText;

        public event GridTableControlCellMouseEventHandler TableControlCellMouseDown;

        public event GridTableControlCellMouseEventHandler TableControlCellMouseHoverEnter;

        public event GridTableControlCellMouseEventHandler TableControlCellMouseHoverLeave;

        public event GridTableControlResizingColumnsEventHandler TableControlResizingColumns;

        public event GridTableControlResizingRowsEventHandler TableControlResizingRows;

        public event GridTableControlCurrentCellMovedEventHandler TableControlCurrentCellMoved;

        public event GridTableControlCurrentCellActivatingEventHandler TableControlCurrentCellActivating;

        public event GridTableControlCurrentCellValidateStringEventHandler TableControlCurrentCellValidateString;

        public event GridTableControlCancelEventHandler TableControlCurrentCellValidating;

        public event GridTableControlCurrentCellErrorMessageEventHandler TableControlCurrentCellErrorMessage;

        public event GridTableControlCancelEventHandler TableControlCurrentCellAcceptedChanges;

        public event GridTableControlEventHandler TableControlCurrentCellEditingComplete;

        /// <summary>Raised when the edit of the current cell is cancelled.</summary>
        public event GridTableControlEventHandler TableControlCurrentCellRejectedChanges;

        public event GridTableControlKeyEventHandler TableControlCurrentCellKeyDown;

        public event GridTableControlCurrentCellShowingDropDownEventHandler TableControlCurrentCellShowingDropDown;

        public event GridTableControlPopupClosedEventHandler TableControlCurrentCellCloseDropDown;

        public event GridTableControlCellPushButtonClickEventHandler TableControlPushButtonClick;

        public event GridTableControlCellButtonClickedEventHandler TableControlCellButtonClicked;

        /// <summary>Asked before a click on a column header sorts by the column.</summary>
        public event GridQueryAllowSortColumnEventHandler TableControlQueryAllowSortColumn;

        /// <summary>Asked before a column header is dragged (columns are not dragged in this stand-in, so it is not raised).</summary>
        public event GridQueryAllowDragColumnEventHandler TableControlQueryAllowDragColumn;

        internal Delegate TableControlCellButtonClickedHandler => TableControlCellButtonClicked;

        /// <summary>The control the current cell is edited in got the focus.</summary>
        public event GridTableControlControlEventHandler TableControlCurrentCellControlGotFocus;

        /// <summary>The control the current cell is edited in lost the focus.</summary>
        public event GridTableControlControlEventHandler TableControlCurrentCellControlLostFocus;

        internal Delegate TableControlCurrentCellControlGotFocusHandler => TableControlCurrentCellControlGotFocus;

        internal Delegate TableControlCurrentCellControlLostFocusHandler => TableControlCurrentCellControlLostFocus;

        internal Delegate TableControlQueryAllowSortColumnHandler => TableControlQueryAllowSortColumn;

        /// <summary>Raised for each cell of the table control before it is drawn, with its style.</summary>
        public event GridTableControlPrepareViewStyleInfoEventHandler TableControlPrepareViewStyleInfo;

        /// <summary>Raised when a check box cell was clicked (its value toggled).</summary>
        public event GridTableControlCellClickEventHandler TableControlCheckBoxClick;

        /// <summary>Raised when the source list changed (before the table reads it again).</summary>
        public event TableListChangedEventHandler SourceListListChanged
        {
            add { m_Table.SourceListListChanged += value; }
            remove { m_Table.SourceListListChanged -= value; }
        }

        public event GridTableControlEventHandler TableControlCurrentCellActivated;

        internal Delegate TableControlCurrentCellActivatedHandler => TableControlCurrentCellActivated;

        internal Delegate TableControlCellDrawnHandler => TableControlCellDrawn;
        internal Delegate TableControlDrawCellDisplayTextHandler => TableControlDrawCellDisplayText;
        internal Delegate TableControlCellMouseDownHandler => TableControlCellMouseDown;
        internal Delegate TableControlCellMouseHoverEnterHandler => TableControlCellMouseHoverEnter;
        internal Delegate TableControlCellMouseHoverLeaveHandler => TableControlCellMouseHoverLeave;
        internal Delegate TableControlResizingColumnsHandler => TableControlResizingColumns;
        internal Delegate TableControlCurrentCellMovedHandler => TableControlCurrentCellMoved;
        internal Delegate TableControlCurrentCellActivatingHandler => TableControlCurrentCellActivating;
        internal Delegate TableControlCurrentCellValidateStringHandler => TableControlCurrentCellValidateString;
        internal Delegate TableControlCurrentCellValidatingHandler => TableControlCurrentCellValidating;
        internal Delegate TableControlCurrentCellErrorMessageHandler => TableControlCurrentCellErrorMessage;
        internal Delegate TableControlCurrentCellAcceptedChangesHandler => TableControlCurrentCellAcceptedChanges;
        internal Delegate TableControlCurrentCellEditingCompleteHandler => TableControlCurrentCellEditingComplete;
        internal Delegate TableControlCurrentCellRejectedChangesHandler => TableControlCurrentCellRejectedChanges;
        internal Delegate TableControlCurrentCellKeyDownHandler => TableControlCurrentCellKeyDown;
        internal Delegate TableControlCurrentCellShowingDropDownHandler => TableControlCurrentCellShowingDropDown;
        internal Delegate TableControlCurrentCellCloseDropDownHandler => TableControlCurrentCellCloseDropDown;
        internal Delegate TableControlPushButtonClickHandler => TableControlPushButtonClick;
        internal Delegate TableControlPrepareViewStyleInfoHandler => TableControlPrepareViewStyleInfo;
        internal Delegate TableControlCheckBoxClickHandler => TableControlCheckBoxClick;

        /// <summary>The list whose items are the records.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource
        {
            get { return m_DataSource; }
            set
            {
                m_DataSource = value;
                var source = value as IListSource;
                IList list = source != null ? source.GetList() : value as IList;
                if (list == null && value is IEnumerable)
                {
                    list = ((IEnumerable)value).Cast<object>().ToList();
                }
                m_TableDescriptor.ItemType = GridTable.ItemType(list);
                m_Table.SourceList = list;
                m_TableDescriptor.ResetShownColumns();
                m_TableControl.CurrentCell.Deactivate(true);
                OnTableChanged();
            }
        }

        /// <summary>
        /// This stub only stores DataMember; the DataSource setter never reads it. Syncfusion uses
        /// DataMember to choose which table or list of the data source the grid shows.
        /// </summary>
        public string DataMember { get; set; }

        public GridTable Table
        {
            get { return m_Table; }
        }

        public GridTableDescriptor TableDescriptor
        {
            get { return m_TableDescriptor; }
        }

        public GridTableModel TableModel
        {
            get { return m_TableModel; }
        }

        public GridTableControl TableControl
        {
            get { return m_TableControl; }
        }

        public GridTableOptionsStore TableOptions
        {
            get { return m_TableDescriptor.TableOptions; }
        }

        public GridTableDescriptorAppearance Appearance
        {
            get { return m_TableDescriptor.Appearance; }
        }

        public GridGroupOptionsStore TopLevelGroupOptions
        {
            get { return m_TableDescriptor.TopLevelGroupOptions; }
        }

        public GridGroupOptionsStore ChildGroupOptions
        {
            get { return m_TableDescriptor.ChildGroupOptions; }
        }

        public GridGroupOptionsStore NestedTableGroupOptions
        {
            get { return m_TableDescriptor.NestedTableGroupOptions; }
        }

        public bool ShowNestedPropertiesFields
        {
            get { return m_TableDescriptor.ShowNestedPropertiesFields; }
            set { m_TableDescriptor.ShowNestedPropertiesFields = value; }
        }

        public bool AutoPopulateRelations { get; set; }

        public bool AllowSetCurrentRecordOnFocus { get; set; }

        public bool IsDynamicData { get; set; }

        public string VersionInfo { get; set; }

        public bool UseRightToLeftCompatibleTextBox { get; set; }

        public bool AllowResetTableDescriptorWhenDataSourceSetNull { get; set; }

        public bool CacheRecordValues { get; set; }

        /// <summary>The grouping engine's settings of this grid.</summary>
        public GridEngine Engine
        {
            get { return m_Engine; }
        }

        // Settings of the engine's work and repainting, kept as set: the stand-in recounts and repaints in full.
        public bool InvalidateAllWhenListChanged { get; set; } = true;

        public EngineOptimizations AllowedOptimizations { get; set; }

        public EngineCounters CounterLogic { get; set; }

        public bool UseDefaultsForFasterDrawing { get; set; }

        public bool UseLazyUniformChildListRelation { get; set; }

        /// <summary>Writes the table's schema (its columns: name, mapping name, header text, width) as XML.</summary>
        public void WriteXmlSchema(System.Xml.XmlWriter writer)
        {
            // This stub writes only these column attributes. Syncfusion's schema also holds the
            // table descriptor's other settings, such as its sorted and grouped columns.
            writer.WriteStartElement("GridGroupingControl");
            writer.WriteStartElement("TableDescriptor");
            foreach (GridColumnDescriptor column in TableDescriptor.Columns)
            {
                writer.WriteStartElement("Column");
                writer.WriteAttributeString("Name", column.Name);
                writer.WriteAttributeString("MappingName", column.MappingName);
                writer.WriteAttributeString("HeaderText", column.HeaderText);
                writer.WriteAttributeString("Width", column.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
        }

        public bool TableDirtyOnSourceListReset { get; set; } = true;

        /// <summary>
        /// This stub only stores the value, so no drop area ever appears above the table. In
        /// Syncfusion, true shows the area that column headers are dragged to for grouping.
        /// </summary>
        public bool ShowGroupDropArea { get; set; }

        private GridGroupDropArea m_GridGroupDropArea;

        /// <summary>The area columns are dragged to for grouping (its texts; the stand-in draws none).</summary>
        public GridGroupDropArea GridGroupDropArea
        {
            get { return m_GridGroupDropArea ?? (m_GridGroupDropArea = new GridGroupDropArea()); }
        }

        /// <summary>True once the control's window was destroyed (not only recreated).</summary>
        public bool IsHandleDestroyed { get; private set; }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (!RecreatingHandle)
            {
                IsHandleDestroyed = true;
            }
            base.OnHandleDestroyed(e);
        }

        /// <summary>Stops drawing until <see cref="ResumeRedraw"/>.</summary>
        public void SuspendRedraw()
        {
            BeginUpdate();
        }

        /// <summary>Draws again what changed since <see cref="SuspendRedraw"/>.</summary>
        public void ResumeRedraw()
        {
            EndUpdate(true);
        }

        public bool HorizontalThumbTrack { get; set; }

        public int UpdateDisplayFrequency { get; set; }

        public Office2010ColorScheme Office2010ScrollBarsColorScheme { get; set; }

        /// <summary>Whether the records follow the currency manager of their list (kept as set).</summary>
        public bool BindToCurrencyManager { get; set; }

        /// <summary>Runs the action on the control's thread.</summary>
        public void SafeInvoke(Delegate method, params object[] args)
        {
            if (InvokeRequired)
            {
                Invoke(method, args);
            }
            else
            {
                method.DynamicInvoke(args);
            }
        }

        public GridVisualStyles GridVisualStyles
        {
            get { return m_TableControl.GridVisualStyles; }
            set { m_TableControl.GridVisualStyles = value; }
        }

        public OfficeScrollBars GridOfficeScrollBars { get; set; }

        public bool Office2007ScrollBars { get; set; }

        /// <summary>Whether the fields of related tables are shown as columns (no related tables here).</summary>
        public ShowRelationFields ShowRelationFields { get; set; }

        public ColorStyles ColorStyles { get; set; }

        public Office2007ColorScheme Office2007ScrollBarsColorScheme { get; set; }

        public GridShowCurrentCellBorder ShowCurrentCellBorderBehavior
        {
            get { return m_TableControl.ShowCurrentCellBorderBehavior; }
            set { m_TableControl.ShowCurrentCellBorderBehavior = value; }
        }

        public bool WantTabKey
        {
            get { return m_TableControl.WantTabKey; }
            set { m_TableControl.WantTabKey = value; }
        }

        /// <summary>
        /// This stub only stores the value and draws no border for it. Syncfusion draws the
        /// control's border in the chosen style.
        /// </summary>
        public BorderStyle BorderStyle { get; set; }

        /// <summary>The border of the cells (None draws none; the others the default line).</summary>
        public GridBorderStyle DefaultGridBorderStyle
        {
            get { return m_DefaultGridBorderStyle; }
            set
            {
                m_DefaultGridBorderStyle = value;
                m_TableControl.BorderStyle = value == GridBorderStyle.None ? BorderStyle.None : value == GridBorderStyle.Flat ? BorderStyle.FixedSingle : BorderStyle.Fixed3D;
                m_TableControl.Invalidate();
            }
        }

        private GridBorderStyle m_DefaultGridBorderStyle = GridBorderStyle.Solid;

        /// <summary>Drops the columns, sorting, grouping and relations set on the table descriptor.</summary>
        public void ResetTableDescriptor()
        {
            m_TableDescriptor.Reset();
        }

        public override ContextMenuStrip ContextMenuStrip
        {
            get { return base.ContextMenuStrip; }
            set
            {
                base.ContextMenuStrip = value;
                m_TableControl.ContextMenuStrip = value;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void BeginUpdate()
        {
            m_UpdateCount++;
            m_TableControl.BeginUpdate();
        }

        public void EndUpdate()
        {
            EndUpdate(true);
        }

        public void EndUpdate(bool update)
        {
            if (m_UpdateCount > 0)
            {
                m_UpdateCount--;
            }
            m_TableControl.EndUpdate(update);
            if (m_UpdateCount == 0 && update)
            {
                OnTableChanged();
            }
        }

        /// <summary>Reads the records of the data source again and redraws the grid.</summary>
        public void Reinitialize()
        {
            m_Table.Reload();
            OnTableChanged();
        }

        public override void Refresh()
        {
            m_Table.EnsureInitialized();
            OnTableChanged();
            base.Refresh();
        }

        /// <summary>Sizes the shown columns to their content.</summary>
        public void AutoSizeColumns()
        {
            m_TableModel.ColWidths.ResizeToFit(GridRangeInfo.Table(), GridResizeToFitOptions.NoShrinkSize);
        }

        /// <summary>Raised when a value typed into a cell is refused by its record; a handler that cancels keeps the exception from being thrown on.</summary>
        public event ExceptionRaisedEventHandler ExceptionRaised;

        internal void RaiseExceptionRaised(ExceptionRaisedEventArgs e)
        {
            ExceptionRaised?.Invoke(this, e);
        }

        internal void RaiseQueryCellStyleInfo(GridTableCellStyleInfoEventArgs e)
        {
            OnQueryCellStyleInfo(e);
        }

        protected virtual void OnQueryCellStyleInfo(GridTableCellStyleInfoEventArgs e)
        {
            QueryCellStyleInfo?.Invoke(this, e);
        }

        internal void RaiseTableControlCellClick(GridTableControlCellClickEventArgs e)
        {
            OnTableControlCellClick(e);
        }

        protected virtual void OnTableControlCellClick(GridTableControlCellClickEventArgs e)
        {
            TableControlCellClick?.Invoke(this, e);
        }

        internal void RaiseTableControlCellDoubleClick(GridTableControlCellClickEventArgs e)
        {
            OnTableControlCellDoubleClick(e);
        }

        protected virtual void OnTableControlCellDoubleClick(GridTableControlCellClickEventArgs e)
        {
            TableControlCellDoubleClick?.Invoke(this, e);
        }

        internal void RaiseTableControlDrawCell(GridTableControlDrawCellEventArgs e)
        {
            OnTableControlDrawCell(e);
        }

        protected virtual void OnTableControlDrawCell(GridTableControlDrawCellEventArgs e)
        {
            TableControlDrawCell?.Invoke(this, e);
        }

        internal void RaiseTableControlCellDrawn(GridTableControlDrawCellEventArgs e)
        {
            OnTableControlCellDrawn(e);
        }

        protected virtual void OnTableControlCellDrawn(GridTableControlDrawCellEventArgs e)
        {
            TableControlCellDrawn?.Invoke(this, e);
        }

        internal void RaiseTableControlDrawCellDisplayText(GridTableControlDrawCellDisplayTextEventArgs e)
        {
            OnTableControlDrawCellDisplayText(e);
        }

        protected virtual void OnTableControlDrawCellDisplayText(GridTableControlDrawCellDisplayTextEventArgs e)
        {
            TableControlDrawCellDisplayText?.Invoke(this, e);
        }

        internal void RaiseTableControlPrepareViewStyleInfo(GridTableControlPrepareViewStyleInfoEventArgs e)
        {
            OnTableControlPrepareViewStyleInfo(e);
        }

        protected virtual void OnTableControlPrepareViewStyleInfo(GridTableControlPrepareViewStyleInfoEventArgs e)
        {
            TableControlPrepareViewStyleInfo?.Invoke(this, e);
        }

        internal void RaiseTableControlKeyDown(GridTableControlKeyEventArgs e)
        {
            OnTableControlKeyDown(e);
        }

        protected virtual void OnTableControlKeyDown(GridTableControlKeyEventArgs e)
        {
            TableControlKeyDown?.Invoke(this, e);
        }

        internal void RaiseDeleteKey(KeyEventArgs e)
        {
            DeleteKeyPressed?.Invoke(this, e);
        }

        internal void RaiseEvent(Delegate handler, EventArgs e)
        {
            handler?.DynamicInvoke(this, e);
        }

        /// <summary>Asks QueryCoveredRange for a block starting at the cell (empty when none).</summary>
        public GridRangeInfo GetCoveredRange(int rowIndex, int colIndex)
        {
            var e = new GridTableQueryCoveredRangeEventArgs(rowIndex, colIndex, m_Table);
            OnQueryCoveredRange(e);
            return e.Range;
        }

        /// <summary>Raised when a filter bar cell lists its choices; a handler may give them itself.</summary>
        public event GridQueryFilterBarChoicesEventHandler QueryFilterBarChoices;

        internal void RaiseQueryFilterBarChoices(GridQueryFilterBarChoicesEventArgs e)
        {
            QueryFilterBarChoices?.Invoke(this, e);
        }

        protected virtual void OnQueryCoveredRange(GridTableQueryCoveredRangeEventArgs e)
        {
            QueryCoveredRange?.Invoke(this, e);
        }

        /// <summary>Raised before the current cell of the table control becomes editable; cancelling keeps it read-only.</summary>
        public event GridTableControlCancelEventHandler TableControlCurrentCellStartEditing;

        /// <summary>Raised when the current cell of the table control stopped being current.</summary>
        public event GridTableControlCurrentCellDeactivatedEventHandler TableControlCurrentCellDeactivated;

        /// <summary>Raised when the mouse button goes down over the table control.</summary>
        public event GridTableControlMouseEventHandler TableControlMouseDown;

        /// <summary>Raised after a record of the source list was added, removed or changed (its record).</summary>
        public event RecordChangedEventHandler SourceListRecordChanged;

        internal Delegate TableControlMouseDownHandler => TableControlMouseDown;

        internal void RaiseTableControlCurrentCellActivating(GridTableControlCurrentCellActivatingEventArgs e)
        {
            OnTableControlCurrentCellActivating(e);
        }

        protected virtual void OnTableControlCurrentCellActivating(GridTableControlCurrentCellActivatingEventArgs e)
        {
            RaiseEvent(TableControlCurrentCellActivatingHandler, e);
        }

        internal void RaiseTableControlCurrentCellAcceptedChanges(GridTableControlCancelEventArgs e)
        {
            OnTableControlCurrentCellAcceptedChanges(e);
        }

        protected virtual void OnTableControlCurrentCellAcceptedChanges(GridTableControlCancelEventArgs e)
        {
            RaiseEvent(TableControlCurrentCellAcceptedChangesHandler, e);
        }

        internal void RaiseTableControlCurrentCellStartEditing(GridTableControlCancelEventArgs e)
        {
            OnTableControlCurrentCellStartEditing(e);
            e.Inner.Cancel |= e.Cancel;
        }

        protected virtual void OnTableControlCurrentCellStartEditing(GridTableControlCancelEventArgs e)
        {
            TableControlCurrentCellStartEditing?.Invoke(this, e);
        }

        internal void RaiseTableControlCurrentCellDeactivated(GridTableControlCurrentCellDeactivatedEventArgs e)
        {
            OnTableControlCurrentCellDeactivated(e);
        }

        protected virtual void OnTableControlCurrentCellDeactivated(GridTableControlCurrentCellDeactivatedEventArgs e)
        {
            TableControlCurrentCellDeactivated?.Invoke(this, e);
        }

        /// <summary>A group of the table was expanded (the table has raised GroupExpanded).</summary>
        protected virtual void OnGroupExpanded(GroupEventArgs e)
        {
        }

        /// <summary>A group of the table was collapsed (the table has raised GroupCollapsed).</summary>
        protected virtual void OnGroupCollapsed(GroupEventArgs e)
        {
        }

        /// <summary>The table has taken a change of its source list: the record it concerns is told.</summary>
        protected virtual void OnSourceListListChangedCompleted(TableListChangedEventArgs e)
        {
            ListChangedEventArgs inner = e.Inner;
            if (inner == null)
            {
                return;
            }
            RecordChangedType action;
            switch (inner.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    action = RecordChangedType.Add;
                    break;
                case ListChangedType.ItemDeleted:
                    action = RecordChangedType.Remove;
                    break;
                case ListChangedType.ItemChanged:
                    action = inner.PropertyDescriptor != null ? RecordChangedType.PropertyChanged : RecordChangedType.Change;
                    break;
                default:
                    return;
            }
            Record record = action != RecordChangedType.Remove && inner.NewIndex >= 0
                ? m_Table.Records.FirstOrDefault(item => item.GetSourceIndex() == inner.NewIndex)
                : null;
            OnSourceListRecordChanged(new RecordChangedEventArgs(action, record));
        }

        protected virtual void OnSourceListRecordChanged(RecordChangedEventArgs e)
        {
            SourceListRecordChanged?.Invoke(this, e);
        }

        /// <summary>Lays out the rows and columns again after the table or its columns changed.</summary>
        private void OnTableChanged()
        {
            if (m_UpdateCount > 0)
            {
                return;
            }
            m_Table.EnsureInitialized();
            GridTableOptionsStore options = m_TableDescriptor.TableOptions;
            m_TableModel.Rows.HeaderCount = Math.Max(0, m_Table.HeaderRowCount - 1);
            m_TableModel.ColWidths[0] = options.ShowRowHeader ? options.RowHeaderWidth : 0;
            GridColumnDescriptor[] columns = m_TableDescriptor.ShownColumns;
            for (int index = 0; index < columns.Length; index++)
            {
                if (columns[index].Width >= 0)
                {
                    m_TableModel.ColWidths[index + 1] = columns[index].Width;
                }
            }
            m_TableControl.UpdateScrollBars();
            m_TableControl.Invalidate();
        }
    }

    /// <summary>The area of a grouping grid that columns are dragged to for grouping.</summary>
    public class GridGroupDropArea
    {
        /// <summary>The text shown while the area holds no column.</summary>
        public string DragColumnHeaderText { get; set; }
    }

    /// <summary>The grouping engine behind a <see cref="GridGroupingControl"/>: its settings are the control's.</summary>
    /// <summary>The base of grouping engines: the list the engine's table shows.</summary>
    public abstract class GridEngineBase
    {
        /// <summary>The list the engine's grid shows (null before it is given one).</summary>
        public abstract object DataSource { get; }
    }

    public class GridEngine : GridEngineBase
    {
        private GridGroupingControl m_Grid;

        /// <summary>Raised when a descriptor of the engine's table changes (a grouping change comes as the table descriptor's, whose inner change is the grouped columns').</summary>
        public event DescriptorPropertyChangedEventHandler PropertyChanged;

        internal void RaisePropertyChanged(DescriptorPropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        public override object DataSource
        {
            get { return m_Grid == null ? null : m_Grid.DataSource; }
        }

        /// <summary>An engine not yet given to a grid (a grid made with it takes it).</summary>
        public GridEngine()
        {
        }

        internal void Attach(GridGroupingControl grid)
        {
            m_Grid = grid;
        }

        public bool CacheRecordValues
        {
            get { return m_Grid != null && m_Grid.CacheRecordValues; }
            set
            {
                if (m_Grid != null)
                    m_Grid.CacheRecordValues = value;
            }
        }

        /// <summary>Makes the table of <paramref name="tableDescriptor"/> (a nested one under <paramref name="parentRelationTable"/>).</summary>
        public virtual Table CreateTable(TableDescriptor tableDescriptor, Table parentRelationTable)
        {
            return new GridTable((GridTableDescriptor)tableDescriptor, parentRelationTable as GridTable);
        }
    }

    /// <summary>Makes the engines of grids (a derived factory makes a derived engine).</summary>
    public abstract class GridEngineFactoryBase
    {
        public abstract GridEngine CreateEngine();
    }

    /// <summary>What a grouping engine counts.</summary>
    public enum EngineCounters
    {
        All,
        YAmount,
        FilteredRecords,
    }

    /// <summary>The caption row of a group (the stand-in's tables show no caption rows).</summary>
    public class GridCaptionRow : Element
    {
        internal GridCaptionRow(Table table, Group group)
            : base(table, group, DisplayElementKind.Caption)
        {
            ParentSection = new GridCaptionSection(group);
        }

        /// <summary>The caption section of the group the row captions.</summary>
        public GridCaptionSection ParentSection { get; private set; }
    }

    /// <summary>The caption part of a group.</summary>
    public class GridCaptionSection
    {
        internal GridCaptionSection(Group group)
        {
            ParentGroup = group;
        }

        public Group ParentGroup { get; private set; }
    }
}

namespace Syncfusion.Grouping
{
    /// <summary>The work a grouping engine may skip for large lists (flags).</summary>
    [Flags]
    public enum EngineOptimizations
    {
        None = 0,
        DisableCounters = 1,
        RecordsAsDisplayElements = 2,
        VirtualMode = 4,
        All = DisableCounters | RecordsAsDisplayElements | VirtualMode,
    }
}
