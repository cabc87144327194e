// Stand-in for the event arguments and handlers of the Syncfusion grid (Syncfusion.Grid.Windows) that the
// grid raises to its callers: cell clicks, drawing, styles asked for, selection and size changes.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public delegate void GridCellEventHandler(object sender, GridCellEventArgs e);

    public class GridCellEventArgs : EventArgs
    {
        public GridCellEventArgs(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }
    }

    /// <summary>The style a view draws a cell with, before it draws it (a handler may change it).</summary>
    public class GridPrepareViewStyleInfoEventArgs : EventArgs
    {
        public GridPrepareViewStyleInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Style = style;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public GridStyleInfo Style { get; private set; }
    }

    public delegate void GridPrepareViewStyleInfoEventHandler(object sender, GridPrepareViewStyleInfoEventArgs e);

    public class GridCellClickEventArgs : CancelEventArgs
    {
        public GridCellClickEventArgs(int rowIndex, int colIndex, MouseEventArgs mouseEventArgs)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            MouseEventArgs = mouseEventArgs;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public MouseEventArgs MouseEventArgs { get; private set; }
    }

    public delegate void GridCellClickEventHandler(object sender, GridCellClickEventArgs e);

    public class GridCellMouseEventArgs : CancelEventArgs
    {
        public GridCellMouseEventArgs(int rowIndex, int colIndex, MouseEventArgs mouseEventArgs)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            MouseEventArgs = mouseEventArgs;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public MouseEventArgs MouseEventArgs { get; private set; }
    }

    public delegate void GridCellMouseEventHandler(object sender, GridCellMouseEventArgs e);

    public class GridCellPushButtonClickEventArgs : EventArgs
    {
        public GridCellPushButtonClickEventArgs(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }
    }

    public delegate void GridCellPushButtonClickEventHandler(object sender, GridCellPushButtonClickEventArgs e);

    public class GridDrawCellEventArgs : CancelEventArgs
    {
        public GridDrawCellEventArgs(Graphics graphics, int rowIndex, int colIndex, Rectangle bounds, GridCellRendererBase renderer, GridStyleInfo style)
        {
            Graphics = graphics;
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Bounds = bounds;
            Renderer = renderer;
            Style = style;
        }

        public Graphics Graphics { get; private set; }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public Rectangle Bounds { get; private set; }

        public GridCellRendererBase Renderer { get; private set; }

        public GridStyleInfo Style { get; private set; }
    }

    public delegate void GridDrawCellEventHandler(object sender, GridDrawCellEventArgs e);

    public class GridDrawCellDisplayTextEventArgs : CancelEventArgs
    {
        /// <summary>The text of a cell a renderer draws itself (its row and column are not told).</summary>
        public GridDrawCellDisplayTextEventArgs(Graphics graphics, string displayText, Rectangle textRectangle, GridStyleInfo style)
            : this(graphics, displayText, textRectangle, style, -1, -1)
        {
        }

        public GridDrawCellDisplayTextEventArgs(Graphics graphics, string displayText, Rectangle textRectangle, GridStyleInfo style, int rowIndex, int colIndex)
        {
            Graphics = graphics;
            DisplayText = displayText;
            TextRectangle = textRectangle;
            Style = style;
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public Graphics Graphics { get; private set; }

        public string DisplayText { get; set; }

        public Rectangle TextRectangle { get; set; }

        public GridStyleInfo Style { get; private set; }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }
    }

    public delegate void GridDrawCellDisplayTextEventHandler(object sender, GridDrawCellDisplayTextEventArgs e);

    public class GridQueryCellInfoEventArgs : EventArgs
    {
        public GridQueryCellInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Style = style;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public GridStyleInfo Style { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void GridQueryCellInfoEventHandler(object sender, GridQueryCellInfoEventArgs e);

    public class GridSaveCellInfoEventArgs : EventArgs
    {
        public GridSaveCellInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Style = style;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public GridStyleInfo Style { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void GridSaveCellInfoEventHandler(object sender, GridSaveCellInfoEventArgs e);

    public class GridSelectionChangingEventArgs : CancelEventArgs
    {
        public GridSelectionChangingEventArgs(GridRangeInfo range, GridSelectionReason reason)
        {
            Range = range;
            Reason = reason;
        }

        public GridRangeInfo Range { get; private set; }

        public GridSelectionReason Reason { get; private set; }
    }

    public delegate void GridSelectionChangingEventHandler(object sender, GridSelectionChangingEventArgs e);

    public class GridSelectionChangedEventArgs : EventArgs
    {
        public GridSelectionChangedEventArgs(GridRangeInfo range, GridSelectionReason reason)
        {
            Range = range;
            Reason = reason;
        }

        public GridRangeInfo Range { get; private set; }

        public GridSelectionReason Reason { get; private set; }
    }

    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

    public class GridRowColSizeEventArgs : EventArgs
    {
        public GridRowColSizeEventArgs(int index, int size)
        {
            Index = index;
            Size = size;
        }

        public int Index { get; private set; }

        public int Size { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void GridRowColSizeEventHandler(object sender, GridRowColSizeEventArgs e);

    public class GridRowColHidingEventArgs : CancelEventArgs
    {
        public GridRowColHidingEventArgs(int from, int to)
            : this(from, to, new bool[0])
        {
        }

        public GridRowColHidingEventArgs(int from, int to, bool[] values)
        {
            From = from;
            To = to;
            Values = values;
        }

        public int From { get; private set; }

        public int To { get; private set; }

        /// <summary>For each row or column from From to To: whether it is to be hidden.</summary>
        public bool[] Values { get; private set; }
    }

    public delegate void GridRowColHidingEventHandler(object sender, GridRowColHidingEventArgs e);

    public class GridResizingColumnsEventArgs : CancelEventArgs
    {
        public GridResizingColumnsEventArgs(GridRangeInfo columns, int width)
            : this(columns, width, GridResizeCellsReason.MouseUp)
        {
        }

        public GridResizingColumnsEventArgs(GridRangeInfo columns, int width, GridResizeCellsReason reason)
        {
            Columns = columns;
            Width = width;
            Reason = reason;
        }

        public GridResizeCellsReason Reason { get; private set; }

        public GridRangeInfo Columns { get; private set; }

        public int Width { get; set; }
    }

    public delegate void GridResizingColumnsEventHandler(object sender, GridResizingColumnsEventArgs e);

    /// <summary>The arguments of a clipboard event of a grid: whether a handler took it and its answer (Handled with Result false forbids it).</summary>
    public class GridCutPasteEventArgs : EventArgs
    {
        public GridCutPasteEventArgs()
            : this(new GridRangeInfoList())
        {
        }

        public GridCutPasteEventArgs(GridRangeInfoList rangeList)
        {
            RangeList = rangeList;
        }

        /// <summary>The ranges the operation works on.</summary>
        public GridRangeInfoList RangeList { get; private set; }

        public bool Handled { get; set; }

        /// <summary>Whether the clipboard operation goes ahead (read only where Handled is set).</summary>
        public bool Result { get; set; } = true;
    }

    public delegate void GridCutPasteEventHandler(object sender, GridCutPasteEventArgs e);

    public class GridResizingRowsEventArgs : CancelEventArgs
    {
        public GridResizingRowsEventArgs(GridRangeInfo rows, int height)
        {
            Rows = rows;
            Height = height;
        }

        public GridResizeCellsReason Reason { get; set; }

        public GridRangeInfo Rows { get; private set; }

        public int Height { get; set; }
    }

    public delegate void GridResizingRowsEventHandler(object sender, GridResizingRowsEventArgs e);

    public class GridCurrentCellMovedEventArgs : EventArgs
    {
        public GridCurrentCellMovedEventArgs(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }
    }

    public delegate void GridCurrentCellMovedEventHandler(object sender, GridCurrentCellMovedEventArgs e);
}

namespace Syncfusion.Windows.Forms.Grid
{
    /// <summary>The number of rows or columns of a grid whose data is elsewhere (Handled: Count is taken).</summary>
    public class GridRowColCountEventArgs : EventArgs
    {
        public GridRowColCountEventArgs(int count)
        {
            Count = count;
        }

        public int Count { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void GridRowColCountEventHandler(object sender, GridRowColCountEventArgs e);

    public enum GridResizeCellsReason
    {
        MouseMove,
        MouseUp,
        DoubleClick,
        AutoFitCell,
        AutoFitAllCells,
        AutoFitColumnByMouse,
        AutoFitColumnByMenu,
        Reset,
        ResizedFromCode,
    }

    public class GridCurrentCellValidateStringEventArgs : CancelEventArgs
    {
        public GridCurrentCellValidateStringEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public delegate void GridCurrentCellValidateStringEventHandler(object sender, GridCurrentCellValidateStringEventArgs e);

    public class GridCurrentCellErrorMessageEventArgs : CancelEventArgs
    {
        public GridCurrentCellErrorMessageEventArgs(Exception exception, string text)
        {
            Exception = exception;
            Text = text;
        }

        public Exception Exception { get; private set; }

        public string Text { get; set; }
    }

    public delegate void GridCurrentCellErrorMessageEventHandler(object sender, GridCurrentCellErrorMessageEventArgs e);

    public class GridCurrentCellActivatingEventArgs : CancelEventArgs
    {
        public GridCurrentCellActivatingEventArgs(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; set; }

        public int ColIndex { get; set; }
    }

    public delegate void GridCurrentCellActivatingEventHandler(object sender, GridCurrentCellActivatingEventArgs e);

    public class GridCurrentCellShowingDropDownEventArgs : CancelEventArgs
    {
        public GridCurrentCellShowingDropDownEventArgs(Size size)
        {
            Size = size;
        }

        public Size Size { get; set; }
    }

    public delegate void GridCurrentCellShowingDropDownEventHandler(object sender, GridCurrentCellShowingDropDownEventArgs e);

    public enum PopupCloseType
    {
        Done,
        Canceled,
        Deactivated,
    }

    public class PopupClosedEventArgs : EventArgs
    {
        public PopupClosedEventArgs(PopupCloseType popupCloseType)
        {
            PopupCloseType = popupCloseType;
        }

        public PopupCloseType PopupCloseType { get; private set; }
    }

    public delegate void PopupClosedEventHandler(object sender, PopupClosedEventArgs e);

    /// <summary>A button of a cell (a cell button of its renderer) was clicked.</summary>
    public class GridCellButtonClickedEventArgs : EventArgs
    {
        public GridCellButtonClickedEventArgs(int rowIndex, int colIndex, int buttonIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            ButtonIndex = buttonIndex;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public int ButtonIndex { get; private set; }
    }

    public delegate void GridCellButtonClickedEventHandler(object sender, GridCellButtonClickedEventArgs e);

    /// <summary>The cell that stopped being the current cell.</summary>
    public class GridCurrentCellDeactivatedEventArgs : EventArgs
    {
        public GridCurrentCellDeactivatedEventArgs(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }
    }

    /// <summary>The rows or columns whose sizes changed (their range).</summary>
    public class GridRowColSizeChangedEventArgs : EventArgs
    {
        public GridRowColSizeChangedEventArgs(int from, int to)
        {
            From = from;
            To = to;
        }

        public int From { get; private set; }

        public int To { get; private set; }
    }

    /// <summary>The sizes rows or columns are about to take; cancelling keeps the old ones.</summary>
    public class GridRowColSizeChangingEventArgs : CancelEventArgs
    {
        public GridRowColSizeChangingEventArgs(int from, int to, int[] values)
        {
            From = from;
            To = to;
            Values = values;
        }

        public int From { get; private set; }

        public int To { get; private set; }

        public int[] Values { get; private set; }
    }

    /// <summary>A tool tip about to show over a cell; cancelling shows none.</summary>
    public class GridActivateToolTipEventArgs : CancelEventArgs
    {
        public GridActivateToolTipEventArgs(int rowIndex, int colIndex, GridStyleInfo style)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Style = style;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public GridStyleInfo Style { get; private set; }
    }

    /// <summary>The text a cell shows for its value (a handler may set another).</summary>
    public class GridCellTextEventArgs : EventArgs
    {
        public GridCellTextEventArgs(GridStyleInfo style, object value, string text)
        {
            Style = style;
            Value = value;
            Text = text;
        }

        public GridStyleInfo Style { get; private set; }

        public object Value { get; private set; }

        public string Text { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void GridCellTextEventHandler(object sender, GridCellTextEventArgs e);

    /// <summary>The current cell is about to move to the cell given (a handler cancels the move).</summary>
    public class GridCurrentCellMovingEventArgs : CancelEventArgs
    {
        public GridCurrentCellMovingEventArgs(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }
    }

    public delegate void GridCurrentCellMovingEventHandler(object sender, GridCurrentCellMovingEventArgs e);

    /// <summary>A row or column index is about to change to <see cref="Index"/>.</summary>
    public class GridRowColIndexChangingEventArgs : CancelEventArgs
    {
        public GridRowColIndexChangingEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }

    public delegate void GridRowColIndexChangingEventHandler(object sender, GridRowColIndexChangingEventArgs e);

    /// <summary>A scroll position (in pixels) is about to change to <see cref="Position"/>.</summary>
    public class GridScrollPositionChangingEventArgs : CancelEventArgs
    {
        public GridScrollPositionChangingEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; private set; }
    }

    public delegate void GridScrollPositionChangingEventHandler(object sender, GridScrollPositionChangingEventArgs e);

    /// <summary>A key message for the control that edits the current cell.</summary>
    public class GridCurrentCellControlKeyMessageEventArgs : EventArgs
    {
        public GridCurrentCellControlKeyMessageEventArgs(Message msg)
        {
            Msg = msg;
        }

        public Message Msg { get; private set; }

        /// <summary>Set by a handler that dealt with the key: the control does not get it.</summary>
        public bool Handled { get; set; }
    }

    public delegate void GridCurrentCellControlKeyMessageEventHandler(object sender, GridCurrentCellControlKeyMessageEventArgs e);
}
