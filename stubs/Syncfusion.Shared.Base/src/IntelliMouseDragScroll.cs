// Stand-in for the IntelliMouse drag-scroll of Syncfusion.Shared.Base (Syncfusion.Windows.Forms): while the middle
// mouse button is held down on a control, moving the mouse scrolls the control by the distance moved; the scroll in
// progress is ActiveIntelliMouseDragScroll (null when none is).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public class IntelliMouseDragScroll
    {
        private readonly Control m_Control;
        private Point m_Start;

        public IntelliMouseDragScroll(Control control)
        {
            m_Control = control;
            control.MouseDown += OnMouseDown;
            control.MouseMove += OnMouseMove;
            control.MouseUp += OnMouseUp;
        }

        /// <summary>The drag-scroll in progress (null when no middle button drag is).</summary>
        public static IntelliMouseDragScroll ActiveIntelliMouseDragScroll { get; private set; }

        /// <summary>Raised while dragging, with the distance the mouse moved since the drag began.</summary>
        public event EventHandler<DragScrollEventArgs> DragScroll;

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                m_Start = e.Location;
                ActiveIntelliMouseDragScroll = this;
                m_Control.Capture = true;
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (ActiveIntelliMouseDragScroll == this)
            {
                DragScroll?.Invoke(this, new DragScrollEventArgs(e.X - m_Start.X, e.Y - m_Start.Y));
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (ActiveIntelliMouseDragScroll == this && e.Button == MouseButtons.Middle)
            {
                ActiveIntelliMouseDragScroll = null;
                m_Control.Capture = false;
            }
        }
    }

    /// <summary>How far the mouse moved since a drag-scroll began.</summary>
    public class DragScrollEventArgs : EventArgs
    {
        public DragScrollEventArgs(int dx, int dy)
        {
            Dx = dx;
            Dy = dy;
        }

        public int Dx { get; private set; }

        public int Dy { get; private set; }
    }
}
