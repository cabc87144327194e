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

    public enum GridResizeToFitOptions
    {
        None,
        IncludeHeaders,
        NoShrinkSize,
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
    }
}
