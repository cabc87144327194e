// Stand-in for the scrolling and update options of Syncfusion.Shared.Base (Syncfusion.Windows.Forms): how a
// control scrolls while its scroll bar is dragged (kept as set), what a batched update keeps, and the wrapper
// of a control's scroll bar that scrolls the control as a scroll bar message would.
using System;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public enum AccelerateScrollingBehavior
    {
        None,
        Immediate,
        Smooth,
    }

    public enum BeginUpdateOptions
    {
        None,
        Invalidate,
        InvalidateAndScroll,
        Synchronize,
        BeginPaint,
        PreserveScroll,
        Paint,
        SmartPaint,
    }

    /// <summary>A control's vertical or horizontal scroll bar; a message scrolls the control.</summary>
    public class ScrollBarWrapper
    {
        private readonly Action<ScrollEventType> m_Scroll;

        public ScrollBarWrapper(Action<ScrollEventType> scroll)
        {
            m_Scroll = scroll;
        }

        public void SendScrollMessage(ScrollEventType type)
        {
            m_Scroll(type);
        }
    }
}
