// Stand-in for the cell style of the Syncfusion grouping grid (Syncfusion.Grid.Grouping.Windows:
// GridTableCellStyleInfo with its identity, the kinds of table cells, and the event arguments the grid
// raises, each of them carrying the table control and the plain grid's event arguments as Inner).
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Grouping;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
    /// <summary>
    /// Models a cell of a grouping grid and the arguments of the events about it. An identity fixes
    /// a cell's table, row element, column, kind (one of these values) and row and column indexes;
    /// a cell style holds that identity both as TableCellIdentity and as the base Identity, and the
    /// style event arguments read it back through their Style. Most argument classes only pair the
    /// table control with the plain grid's own event arguments through the generic base, so a
    /// handler finds the row, column and other details only in Inner; the cancel arguments keep
    /// their own Cancel apart from Inner's. The query arguments start with sorting and dragging
    /// allowed, an empty covered range and the grid collecting the filter bar choices itself, so a
    /// handler changes the result only by setting AllowSort, AllowDrag, Range,
    /// UniqueFilterBarValues or ShouldCreateSummaryDescriptor. Apart from those, Handled and the
    /// inherited style members, every value here is set only in a constructor.
    /// </summary>
    public enum GridTableCellType
    {
        None,
        Cell,
        Cells,
        CoveredCell,
        HeaderCell,
        TopLeftHeaderCell,
        ColumnHeaderCell,
        AnyRecordFieldHeaderCell,
        TableDescriptorRowHeaderCell,
        RecordRowHeaderCell,
        AlternateRecordRowHeaderCell,
        AnyRecordFieldCell,
        RecordFieldCell,
        AlternateRecordFieldCell,
        AddNewRecordCaptionCell,
        AddNewRecordFieldCell,
        AddNewRecordRowHeaderCell,
        FilterBarCell,
        GroupCaptionCell,
        GroupCaptionPlusMinusCell,
        GroupExpanderIndentCell,
        SummaryCell,
        SummaryFieldCell,
        SummaryTitleCell,
        IndentBody,
        PushButton,
        ColumnChooserButton,
        /// <summary>A header over several column headers (this stand-in shows none).</summary>
        StackedHeaderCell,
    }

    /// <summary>Where a cell of a grouping grid is: its row (DisplayElement), its column and its kind.</summary>
    public class GridTableCellStyleInfoIdentity : GridStyleInfoIdentity
    {
        public GridTableCellStyleInfoIdentity(GridTable table, Element displayElement, GridColumnDescriptor column, GridTableCellType tableCellType, int rowIndex, int colIndex)
        {
            Table = table;
            DisplayElement = displayElement;
            Column = column;
            TableCellType = tableCellType;
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public GridTable Table { get; private set; }

        public GridTableDescriptor TableDescriptor
        {
            get { return Table == null ? null : Table.TableDescriptor; }
        }

        public Element DisplayElement { get; private set; }

        public GridColumnDescriptor Column { get; private set; }

        public GridTableCellType TableCellType { get; private set; }
    }

    public class GridTableCellStyleInfo : GridStyleInfo
    {
        public GridTableCellStyleInfo()
        {
        }

        public GridTableCellStyleInfo(GridTableCellStyleInfoIdentity identity)
        {
            TableCellIdentity = identity;
            Identity = identity;
        }

        public GridTableCellStyleInfoIdentity TableCellIdentity { get; private set; }

        public new GridTableCellStyleInfoIdentity CellIdentity
        {
            get { return TableCellIdentity; }
        }
    }

    public class GridTableCellStyleInfoEventArgs : EventArgs
    {
        public GridTableCellStyleInfoEventArgs(GridTableControl tableControl, GridTableCellStyleInfo style)
        {
            TableControl = tableControl;
            Style = style;
        }

        public GridTableControl TableControl { get; private set; }

        public GridTableCellStyleInfo Style { get; private set; }

        public GridTableCellStyleInfoIdentity TableCellIdentity
        {
            get { return Style.TableCellIdentity; }
        }

        public bool Handled { get; set; }
    }

    public delegate void GridTableCellStyleInfoEventHandler(object sender, GridTableCellStyleInfoEventArgs e);

    /// <summary>Asks for a block of cells to be drawn as one (Range), starting at the given cell.</summary>
    public class GridTableQueryCoveredRangeEventArgs : EventArgs
    {
        public GridTableQueryCoveredRangeEventArgs(int rowIndex, int colIndex, GridTable table)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Table = table;
            Range = GridRangeInfo.Empty;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public GridTable Table { get; private set; }

        public GridRangeInfo Range { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void GridTableQueryCoveredRangeEventHandler(object sender, GridTableQueryCoveredRangeEventArgs e);

    public class GridTableControlEventArgs : EventArgs
    {
        public GridTableControlEventArgs(GridTableControl tableControl)
        {
            TableControl = tableControl;
        }

        public GridTableControl TableControl { get; private set; }
    }

    public delegate void GridTableControlEventHandler(object sender, GridTableControlEventArgs e);

    public class GridTableControlCancelEventArgs : CancelEventArgs
    {
        public GridTableControlCancelEventArgs(GridTableControl tableControl, CancelEventArgs inner)
        {
            TableControl = tableControl;
            Inner = inner;
        }

        public GridTableControl TableControl { get; private set; }

        public CancelEventArgs Inner { get; private set; }
    }

    public delegate void GridTableControlCancelEventHandler(object sender, GridTableControlCancelEventArgs e);

    /// <summary>The event arguments of the table control with the plain grid's arguments as Inner.</summary>
    public class GridTableControlEventArgs<T> : EventArgs
        where T : EventArgs
    {
        public GridTableControlEventArgs(GridTableControl tableControl, T inner)
        {
            TableControl = tableControl;
            Inner = inner;
        }

        public GridTableControl TableControl { get; private set; }

        public T Inner { get; private set; }
    }

    public class GridTableControlCellButtonClickedEventArgs : GridTableControlEventArgs<GridCellButtonClickedEventArgs>
    {
        public GridTableControlCellButtonClickedEventArgs(GridTableControl tableControl, GridCellButtonClickedEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCellButtonClickedEventHandler(object sender, GridTableControlCellButtonClickedEventArgs e);

    /// <summary>Whether the column may be sorted by (a handler sets AllowSort to false to refuse).</summary>
    public class GridQueryAllowSortColumnEventArgs : EventArgs
    {
        public GridQueryAllowSortColumnEventArgs(GridColumnDescriptor column)
        {
            Column = column;
            AllowSort = true;
        }

        public GridColumnDescriptor Column { get; private set; }

        public bool AllowSort { get; set; }
    }

    public delegate void GridQueryAllowSortColumnEventHandler(object sender, GridQueryAllowSortColumnEventArgs e);

    /// <summary>Whether the column may be dragged (a handler sets AllowDrag to false to refuse).</summary>
    public class GridQueryAllowDragColumnEventArgs : EventArgs
    {
        public GridQueryAllowDragColumnEventArgs(GridColumnDescriptor column)
        {
            Column = column;
            AllowDrag = true;
        }

        public GridColumnDescriptor Column { get; private set; }

        public bool AllowDrag { get; set; }
    }

    public delegate void GridQueryAllowDragColumnEventHandler(object sender, GridQueryAllowDragColumnEventArgs e);

    public class GridTableControlCellClickEventArgs : GridTableControlEventArgs<GridCellClickEventArgs>
    {
        public GridTableControlCellClickEventArgs(GridTableControl tableControl, GridCellClickEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCellClickEventHandler(object sender, GridTableControlCellClickEventArgs e);

    public class GridTableControlCellMouseEventArgs : GridTableControlEventArgs<GridCellMouseEventArgs>
    {
        public GridTableControlCellMouseEventArgs(GridTableControl tableControl, GridCellMouseEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCellMouseEventHandler(object sender, GridTableControlCellMouseEventArgs e);

    public class GridTableControlDrawCellEventArgs : GridTableControlEventArgs<GridDrawCellEventArgs>
    {
        public GridTableControlDrawCellEventArgs(GridTableControl tableControl, GridDrawCellEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlDrawCellEventHandler(object sender, GridTableControlDrawCellEventArgs e);

    public class GridTableControlDrawCellDisplayTextEventArgs : GridTableControlEventArgs<GridDrawCellDisplayTextEventArgs>
    {
        public GridTableControlDrawCellDisplayTextEventArgs(GridTableControl tableControl, GridDrawCellDisplayTextEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlDrawCellDisplayTextEventHandler(object sender, GridTableControlDrawCellDisplayTextEventArgs e);

    public class GridTableControlKeyEventArgs : GridTableControlEventArgs<KeyEventArgs>
    {
        public GridTableControlKeyEventArgs(GridTableControl tableControl, KeyEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlKeyEventHandler(object sender, GridTableControlKeyEventArgs e);

    public class GridTableControlResizingColumnsEventArgs : GridTableControlEventArgs<GridResizingColumnsEventArgs>
    {
        public GridTableControlResizingColumnsEventArgs(GridTableControl tableControl, GridResizingColumnsEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlResizingColumnsEventHandler(object sender, GridTableControlResizingColumnsEventArgs e);

    public class GridTableControlResizingRowsEventArgs : GridTableControlEventArgs<GridResizingRowsEventArgs>
    {
        public GridTableControlResizingRowsEventArgs(GridTableControl tableControl, GridResizingRowsEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlResizingRowsEventHandler(object sender, GridTableControlResizingRowsEventArgs e);

    public class GridTableControlCurrentCellMovedEventArgs : GridTableControlEventArgs<GridCurrentCellMovedEventArgs>
    {
        public GridTableControlCurrentCellMovedEventArgs(GridTableControl tableControl, GridCurrentCellMovedEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCurrentCellMovedEventHandler(object sender, GridTableControlCurrentCellMovedEventArgs e);

    public class GridTableControlCurrentCellValidateStringEventArgs : GridTableControlEventArgs<GridCurrentCellValidateStringEventArgs>
    {
        public GridTableControlCurrentCellValidateStringEventArgs(GridTableControl tableControl, GridCurrentCellValidateStringEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCurrentCellValidateStringEventHandler(object sender, GridTableControlCurrentCellValidateStringEventArgs e);

    public class GridTableControlCurrentCellErrorMessageEventArgs : GridTableControlEventArgs<GridCurrentCellErrorMessageEventArgs>
    {
        public GridTableControlCurrentCellErrorMessageEventArgs(GridTableControl tableControl, GridCurrentCellErrorMessageEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCurrentCellErrorMessageEventHandler(object sender, GridTableControlCurrentCellErrorMessageEventArgs e);

    public class GridTableControlCurrentCellActivatingEventArgs : GridTableControlEventArgs<GridCurrentCellActivatingEventArgs>
    {
        public GridTableControlCurrentCellActivatingEventArgs(GridTableControl tableControl, GridCurrentCellActivatingEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCurrentCellActivatingEventHandler(object sender, GridTableControlCurrentCellActivatingEventArgs e);

    public class GridTableControlCurrentCellShowingDropDownEventArgs : GridTableControlEventArgs<GridCurrentCellShowingDropDownEventArgs>
    {
        public GridTableControlCurrentCellShowingDropDownEventArgs(GridTableControl tableControl, GridCurrentCellShowingDropDownEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCurrentCellShowingDropDownEventHandler(object sender, GridTableControlCurrentCellShowingDropDownEventArgs e);

    public class GridTableControlPrepareViewStyleInfoEventArgs : GridTableControlEventArgs<GridPrepareViewStyleInfoEventArgs>
    {
        public GridTableControlPrepareViewStyleInfoEventArgs(GridTableControl tableControl, GridPrepareViewStyleInfoEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlPrepareViewStyleInfoEventHandler(object sender, GridTableControlPrepareViewStyleInfoEventArgs e);

    public class GridTableControlPopupClosedEventArgs : GridTableControlEventArgs<PopupClosedEventArgs>
    {
        public GridTableControlPopupClosedEventArgs(GridTableControl tableControl, PopupClosedEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlPopupClosedEventHandler(object sender, GridTableControlPopupClosedEventArgs e);

    public class GridTableControlCellPushButtonClickEventArgs : GridTableControlEventArgs<GridCellPushButtonClickEventArgs>
    {
        public GridTableControlCellPushButtonClickEventArgs(GridTableControl tableControl, GridCellPushButtonClickEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCellPushButtonClickEventHandler(object sender, GridTableControlCellPushButtonClickEventArgs e);

    public class GridTableControlMouseEventArgs : GridTableControlEventArgs<MouseEventArgs>
    {
        public GridTableControlMouseEventArgs(GridTableControl tableControl, MouseEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlMouseEventHandler(object sender, GridTableControlMouseEventArgs e);

    public class GridTableControlControlEventArgs : GridTableControlEventArgs<ControlEventArgs>
    {
        public GridTableControlControlEventArgs(GridTableControl tableControl, ControlEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlControlEventHandler(object sender, GridTableControlControlEventArgs e);

    public class GridTableControlCurrentCellDeactivatedEventArgs : GridTableControlEventArgs<GridCurrentCellDeactivatedEventArgs>
    {
        public GridTableControlCurrentCellDeactivatedEventArgs(GridTableControl tableControl, GridCurrentCellDeactivatedEventArgs inner)
            : base(tableControl, inner)
        {
        }
    }

    public delegate void GridTableControlCurrentCellDeactivatedEventHandler(object sender, GridTableControlCurrentCellDeactivatedEventArgs e);

    /// <summary>The choices a filter bar cell of <see cref="Column"/> lists; a handler may set them (then no values are collected).</summary>
    public class GridQueryFilterBarChoicesEventArgs : EventArgs
    {
        public GridQueryFilterBarChoicesEventArgs(GridColumnDescriptor column)
        {
            Column = column;
            ShouldCreateSummaryDescriptor = true;
        }

        public GridColumnDescriptor Column { get; private set; }

        public object[] UniqueFilterBarValues { get; set; }

        /// <summary>Whether the grid collects the column's values itself.</summary>
        public bool ShouldCreateSummaryDescriptor { get; set; }
    }

    public delegate void GridQueryFilterBarChoicesEventHandler(object sender, GridQueryFilterBarChoicesEventArgs e);
}
