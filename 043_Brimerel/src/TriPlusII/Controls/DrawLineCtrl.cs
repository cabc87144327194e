using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// Draws one line across its area in ForeColor (the flow lines of the large-volume injection
    /// diagram). Straight_1 runs across the middle, Straight_2 down the middle and Diagonal_1 from the
    /// top left to the bottom right.
    /// </summary>
    public class DrawLineCtrl : UserControl
    {
        public enum eLineType
        {
            Straight_1,
            Straight_2,
            Diagonal_1,
        }

        private eLineType m_LineType = eLineType.Straight_1;
        private int m_LineWidth = 1;
        private bool m_IsStraightLine = true;

        public DrawLineCtrl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public eLineType LineType
        {
            get { return m_LineType; }
            set { m_LineType = value; Invalidate(); }
        }

        public int LineWidth
        {
            get { return m_LineWidth; }
            set { m_LineWidth = value; Invalidate(); }
        }

        /// <summary>When false the line is drawn dashed.</summary>
        public bool IsStraightLine
        {
            get { return m_IsStraightLine; }
            set { m_IsStraightLine = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen pen = new Pen(ForeColor, m_LineWidth))
            {
                if (!m_IsStraightLine)
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                int w = ClientSize.Width - 1, h = ClientSize.Height - 1;
                switch (m_LineType)
                {
                    case eLineType.Straight_1: e.Graphics.DrawLine(pen, 0, h / 2, w, h / 2); break;
                    case eLineType.Straight_2: e.Graphics.DrawLine(pen, w / 2, 0, w / 2, h); break;
                    case eLineType.Diagonal_1: e.Graphics.DrawLine(pen, 0, 0, w, h); break;
                }
            }
        }
    }
}
