// Written from its callers in 034 (ProcedureGeneralCtrl shows the eWorkflow's states with it).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Shows a row of states joined by a line, from the first to the last, with the selected state
    /// marked: a dot for each state (the two ends in their own colour) and its label beneath.
    /// </summary>
    internal class StatesCtrl : Control
    {
        /// <summary>
        /// This is the diameter of each dot in pixels. It is also the line's distance from the top
        /// and the gap between a dot and its label.
        /// </summary>
        private const int DotSize = 8;
        private readonly List<string> m_Labels = new List<string>();
        private string m_SelectedItem = string.Empty;

        public StatesCtrl()
        {
            // Double buffering avoids flicker, and the control is redrawn fully on resize because
            // every dot position depends on the width.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            EndsColor = Color.Black;
            ItemColor = Color.Black;
            LineColor = Color.Black;
            LineWidth = 1;
            SelectedItemColor = Color.Blue;
            SelectedItemStyle = FontStyle.Bold;
        }

        /// <summary>The states, in their order.</summary>
        public List<string> Labels
        {
            get { return m_Labels; }
        }

        /// <summary>The label of the selected state.</summary>
        public string SelectedItem
        {
            get { return m_SelectedItem; }
            set
            {
                // A null value is kept as the empty string, so the ordinal comparison in OnPaint
                // never sees null.
                m_SelectedItem = value ?? string.Empty;
                Invalidate();
            }
        }

        public Color EndsColor { get; set; }

        public Color ItemColor { get; set; }

        public Color LineColor { get; set; }

        public int LineWidth { get; set; }

        public Color SelectedItemColor { get; set; }

        public FontStyle SelectedItemStyle { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int count = m_Labels.Count;
            if (count == 0)
            {
                return;
            }
            // Each end is inset by half of one state's share of the width, but never by less than
            // one dot. Example: a width of 300 with 3 states gives a margin of 50 and a span of
            // 200, so the dots sit at 50, 150 and 250.
            int margin = Math.Max(DotSize, Width / (2 * count));
            int y = DotSize;
            int span = Math.Max(0, Width - 2 * margin);
            // A single state gets no line; its dot is centred instead.
            if (count > 1)
            {
                using (var pen = new Pen(LineColor, LineWidth))
                {
                    e.Graphics.DrawLine(pen, margin, y, margin + span, y);
                }
            }
            // The bold font is made once per paint, shared by every selected label, and disposed
            // after the loop.
            using (var selectedFont = new Font(Font, SelectedItemStyle))
            {
                for (int i = 0; i < count; i++)
                {
                    int x = count > 1 ? margin + span * i / (count - 1) : Width / 2;
                    // States are matched by their text, so every state carrying the selected label
                    // is marked.
                    bool selected = string.Equals(m_Labels[i], m_SelectedItem, StringComparison.Ordinal);
                    // The selected colour takes precedence over the end colour.
                    Color dotColor = selected ? SelectedItemColor : (i == 0 || i == count - 1 ? EndsColor : ItemColor);
                    using (var brush = new SolidBrush(dotColor))
                    {
                        e.Graphics.FillEllipse(brush, x - DotSize / 2, y - DotSize / 2, DotSize, DotSize);
                    }
                    var font = selected ? selectedFont : Font;
                    // The label is measured so it can be centred under its dot.
                    var size = TextRenderer.MeasureText(m_Labels[i], font);
                    TextRenderer.DrawText(e.Graphics, m_Labels[i], font, new Point(x - size.Width / 2, y + DotSize), selected ? SelectedItemColor : ItemColor);
                }
            }
        }
    }
}
