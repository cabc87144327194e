using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Common.Controls
{
    public enum EditCancelOption
    {
        NoCancel = 0,
        YesCancel = 1,
        /// <summary>Refused once editing has started (the cell keeps its entry).</summary>
        AfterEditingStarted = 2,
    }

    /// <summary>The current sheet changed; the index of the sheet current before.</summary>
    public class SheetIndexEventArgs : EventArgs
    {
        public SheetIndexEventArgs(int previousSheetIndex)
        {
            PrevoiusSheetIndex = previousSheetIndex;
        }

        public int PrevoiusSheetIndex { get; private set; }
    }

    /// <summary>Rows or columns of the range were inserted or deleted.</summary>
    public class SheetChangedEventArgs : EventArgs
    {
        public SheetChangedEventArgs(SheetChangedType changedType, CellRange range)
        {
            ChangedType = changedType;
            Range = range;
        }

        public SheetChangedType ChangedType { get; private set; }

        public CellRange Range { get; private set; }
    }

    /// <summary>A range was cleared; what it held before.</summary>
    public class RangeClearedEventArgs : EventArgs
    {
        public RangeClearedEventArgs(CellRange clearedRange, ClearOption clearOption, CellRangeContent clearedCellRangeContent)
        {
            ClearedRange = clearedRange;
            ClearOption = clearOption;
            ClearedCellRangeContent = clearedCellRangeContent;
        }

        public CellRange ClearedRange { get; private set; }

        public ClearOption ClearOption { get; private set; }

        public CellRangeContent ClearedCellRangeContent { get; private set; }
    }

    /// <summary>Graphical objects were removed from a sheet.</summary>
    public class ObjectRemovedEventArgs : EventArgs
    {
        public ObjectRemovedEventArgs(IList<string> removedObjects)
        {
            RemovedObjects = removedObjects ?? new List<string>();
        }

        public IList<string> RemovedObjects { get; private set; }
    }
}

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>A range was moved or copied by dragging.</summary>
    public class RangeMovedEventArgs : EventArgs
    {
        public RangeMovedEventArgs(CellRange startRange, CellRange endRange, CellRangeContent contentBeforeEndOfOperation, bool copyFlag)
        {
            StartRange = startRange;
            EndRange = endRange;
            CopyFlag = copyFlag;
            ContentBeforeEndOfOperation = contentBeforeEndOfOperation;
        }

        public CellRange StartRange { get; private set; }

        public CellRange EndRange { get; private set; }

        public bool CopyFlag { get; private set; }

        /// <summary>What the target held before.</summary>
        public CellRangeContent ContentBeforeEndOfOperation { get; private set; }

        /// <summary>Set by a handler to refuse the move.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>A range was filled from its first cells.</summary>
    public class RangeFilledEventArgs : EventArgs
    {
        public RangeFilledEventArgs(CellRange startRange, CellRange endRange, CellRangeContent contentBeforeEndOfOperation)
        {
            StartRange = startRange;
            EndRange = endRange;
            ContentBeforeEndOfOperation = contentBeforeEndOfOperation;
        }

        public CellRange StartRange { get; private set; }

        public CellRange EndRange { get; private set; }

        public CellRangeContent ContentBeforeEndOfOperation { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>A cell was clicked (sheet coordinates).</summary>
    public class RowColumnEventArgs : EventArgs
    {
        public RowColumnEventArgs(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; private set; }

        public int Column { get; private set; }
    }

    /// <summary>Heights of rows of the range changed.</summary>
    public class RowHeightChangedEventArgs : EventArgs
    {
        public RowHeightChangedEventArgs(CellRange range)
        {
            Range = range;
        }

        public CellRange Range { get; private set; }
    }

    /// <summary>Rows were hidden or shown.</summary>
    public class RowsVisibilityChangedEventArgs : EventArgs
    {
        public RowsVisibilityChangedEventArgs(int firstRow, int numberOfRows, bool rowsVisible)
        {
            FirstRow = firstRow;
            NumberOfRows = numberOfRows;
            RowsVisible = rowsVisible;
        }

        public int FirstRow { get; private set; }

        public int NumberOfRows { get; private set; }

        public bool RowsVisible { get; private set; }
    }

    /// <summary>The user ends editing a cell; handlers may refuse the entry or act after it is stored.</summary>
    public class EditEventArgs : EventArgs
    {
        public EditEventArgs(CellRange activeCell, string editString)
        {
            ActiveCell = activeCell;
            EditString = editString;
        }

        public CellRange ActiveCell { get; private set; }

        public string EditString { get; set; }

        public EditCancelOption Cancel { get; set; }

        /// <summary>Run once the entry is stored.</summary>
        public Action AfterEditAction { get; set; }
    }

    /// <summary>Something of the range changed (e.g. its number format).</summary>
    public class CellRangeEventArgs : EventArgs
    {
        public CellRangeEventArgs(CellRange range)
        {
            Range = range;
        }

        public CellRange Range { get; private set; }
    }

    /// <summary>A graphical object was clicked.</summary>
    public class ObjectClickEventArgs : EventArgs
    {
        public ObjectClickEventArgs(string clickedObject)
        {
            ClickedObject = clickedObject;
        }

        public string ClickedObject { get; private set; }
    }

    /// <summary>A graphical object was moved or resized; its new size in points.</summary>
    public class ObjectResizedEventArgs : EventArgs
    {
        public ObjectResizedEventArgs(string objName, SizeF newSizeInPoints)
        {
            ObjName = objName;
            NewSizeInPoints = newSizeInPoints;
        }

        public string ObjName { get; private set; }

        public SizeF NewSizeInPoints { get; private set; }
    }

    /// <summary>The selection of graphical objects changed.</summary>
    public class ObjectSelectionChangedEventArgs : EventArgs
    {
        public ObjectSelectionChangedEventArgs(IList<string> selectedObjects)
        {
            SelectedObjects = selectedObjects ?? new List<string>();
        }

        public IList<string> SelectedObjects { get; private set; }
    }

    /// <summary>The mouse wheel turned over the spreadsheet; whether Ctrl was held.</summary>
    public class ExtendedMouseWheelEventArgs : MouseEventArgs
    {
        public ExtendedMouseWheelEventArgs(MouseEventArgs e, bool control)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            Control = control;
        }

        public bool Control { get; private set; }

        /// <summary>Set by a handler that scrolled or zoomed itself.</summary>
        public bool Handled { get; set; }
    }
}
