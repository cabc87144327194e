/*
 * Extends the framework CheckedListBox with owner drawing. The row under the mouse pointer gets
 * HighlightColor as its background, and every other row gets BackColor. Each row shows a flat
 * 13-pixel check box followed by its text. Mouse moves and leaving the control update the hot
 * index, and each change repaints the whole control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A checked list box that highlights the item under the mouse pointer.
    /// </summary>
    public class HighlightedCheckedListBox : System.Windows.Forms.CheckedListBox
    {
        private Color m_HighlightColor = SystemColors.Highlight;
        /// <summary>
        /// -1 means no row is hot. IndexFromPoint also returns it when the pointer is below the
        /// last item.
        /// </summary>
        private int m_HotIndex = -1;

        public HighlightedCheckedListBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>The back color of the item under the mouse pointer.</summary>
        public Color HighlightColor
        {
            get { return m_HighlightColor; }
            set { m_HighlightColor = value; Invalidate(); }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetHotIndex(IndexFromPoint(e.Location));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHotIndex(-1);
        }

        private void SetHotIndex(int index)
        {
            // Moves within the same row cause no repaint; only a change of hot row does.
            if (index == m_HotIndex)
                return;
            m_HotIndex = index;
            Invalidate();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                base.OnDrawItem(e);
                return;
            }
            bool isChecked = GetItemChecked(e.Index);
            // Selection is not painted here; only the hot row differs in colour.
            var back = e.Index == m_HotIndex ? m_HighlightColor : BackColor;
            using (var brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, e.Bounds);
            // Same 13-pixel box and placement as the custom CheckedListBox, 1 pixel from the left
            // and vertically centred.
            var box = new Rectangle(e.Bounds.X + 1, e.Bounds.Y + (e.Bounds.Height - 13) / 2, 13, 13);
            ControlPaint.DrawCheckBox(e.Graphics, box, isChecked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
            var textBounds = Rectangle.FromLTRB(box.Right + 3, e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);
            TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, textBounds, ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            // The focus rectangle is the only mark of the focused row.
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                e.DrawFocusRectangle();
        }
    }
}
