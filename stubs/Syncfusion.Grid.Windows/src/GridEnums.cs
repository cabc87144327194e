// Stand-in for the option enumerations of the Syncfusion grid (Syncfusion.Grid.Windows) that its callers set.
using System;

namespace Syncfusion.Windows.Forms
{
    public enum GridVisualStyles
    {
        SystemTheme,
        Office2003,
        Office2007Blue,
        Office2007Silver,
        Office2007Black,
        Office2010Blue,
        Metro,
    }

    public enum ColorStyles
    {
        SystemTheme,
        Office2007Blue,
        Office2007Silver,
        Office2007Black,
        VS2005,
    }
}

namespace Syncfusion.Windows.Forms.Grid
{
    [Flags]
    public enum GridSelectionFlags
    {
        None = 0,
        Row = 1,
        Column = 2,
        Table = 4,
        Cell = 8,
        Multiple = 16,
        Shift = 32,
        Keyboard = 64,
        AlphaBlend = 128,
        Any = Row | Column | Table | Cell | Multiple | Shift | Keyboard | AlphaBlend,
    }

    public enum GridShowCurrentCellBorder
    {
        AlwaysVisible,
        WhenGridActive,
        GrayWhenLostFocus,
        HideAlways,
        ThickBorder,
        MetroNoFocus,
    }

    [Flags]
    public enum GridResizeToFitOptions
    {
        None = 0,
        IncludeHeaders = 1,
        NoShrinkSize = 2,
        /// <summary>The header row is not measured.</summary>
        NoColumnHeaders = 4,
        /// <summary>Cells inside covered ranges are measured too.</summary>
        IncludeCellsWithinCoveredRange = 8,
        /// <summary>Covered ranges are sized to fit their content too.</summary>
        ResizeCoveredCells = 16,
    }

    /// <summary>How thick a cell border is drawn.</summary>
    public enum GridBorderWeight
    {
        ExtraThin,
        Thin,
        Medium,
        Thick,
    }

    /// <summary>How a cell's image is sized and placed in the cell.</summary>
    public enum GridImageSizeMode
    {
        Normal,
        CenterImage,
        StretchImage,
        AutoSize,
    }

    /// <summary>What the mouse does in a grid (flags).</summary>
    [Flags]
    public enum GridControllerOptions
    {
        None = 0,
        ClickCells = 1,
        ResizeCells = 2,
        DragColumnHeader = 4,
        SelectCells = 8,
        All = ClickCells | ResizeCells | DragColumnHeader | SelectCells,
    }

    /// <summary>Which cells a grid writes when it is serialized.</summary>
    public enum GridSerializeCellsBehavior
    {
        SerializeAsRangeStylesIntoCode,
        SerializeIntoCode,
        SerializeIntoResource,
        SerializeAll,
        SerializeNone,
    }

    /// <summary>When a cell shows its buttons (e.g. a combo box's drop-down button).</summary>
    public enum GridShowButtons
    {
        Show,
        ShowCurrentRow,
        ShowCurrentCell,
        ShowCurrentCellEditing,
        Hide,
        /// <summary>The buttons always show (as Show).</summary>
        Normal,
    }

    public enum GridScrollCurrentCellReason
    {
        Any,
        MoveTo,
        HScrollWithForceToLeftEdge,
    }

    public enum GridCellActivateAction
    {
        None,
        SetCurrent,
        SelectAll,
        ClickOnCell,
        DblClickOnCell,
        PositionCaret,
    }

    public enum GridQueryBounds
    {
        Width,
        Height,
    }

    [Flags]
    public enum GridSetCurrentCellOptions
    {
        None = 0,
        SetFocus = 1,
        ScrollInView = 2,
    }

    public enum GridSelectionReason
    {
        Any,
        MouseDown,
        KeyPressed,
        SetCurrentCell,
        SelectRange,
        Clear,
        MouseMove,
        MouseUp,
    }

    /// <summary>How a range is widened before it is drawn again.</summary>
    [Flags]
    public enum GridRangeOptions
    {
        None = 0,
        MergeCoveredCells = 1,
        MergeFloatedCells = 2,
        MergeAllSpannedCells = 3,
    }
}

namespace Syncfusion.Windows.Forms
{
    /// <summary>A handler of the mouse in a grid (resizing, selecting, dragging data), named for the cells' hit tests.</summary>
    public interface IMouseController
    {
        string Name { get; }
    }
}
