// Written from the callers in 034 (the eWorkflow editor's lists of instruments, methods and files).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A list box of <see cref="IListBoxItem"/>s, each drawn with its image and text (in the colours
    /// an item that is <see cref="ISupportListBoxItemColors"/> gives), its tool tip shown for the item
    /// under the mouse or, if so set, for the selected item only; a double click on a selected item
    /// is raised as <see cref="SelectedItemDoubleClicked"/>.
    /// </summary>
    public class CustomListBox : ListBox
    {
        private readonly ToolTip m_ToolTip = new ToolTip();
        private int m_ToolTipIndex = -1;

        public CustomListBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            HighlightColor = SystemColors.Highlight;
            HighlightTextColor = SystemColors.HighlightText;
        }

        public event EventHandler SelectedItemDoubleClicked;

        /// <summary>The images the items name by their <see cref="IListBoxItem.ImageIndex"/> (the list's own, which its owners fill).</summary>
        public ImageList ImageList { get; set; } = new ImageList();

        public Color HighlightColor { get; set; }

        public Color HighlightTextColor { get; set; }

        /// <summary>The indices of the selected items, in ascending order.</summary>
        public new IList<int> SelectedIndices
        {
            get { return base.SelectedIndices.Cast<int>().ToList(); }
        }

        /// <summary>Shows an item's tool tip only for the selected item.</summary>
        public bool ToolTipOnSelectedIndexOnly { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            var item = e.Index >= 0 && e.Index < Items.Count ? Items[e.Index] as IListBoxItem : null;
            if (item == null)
            {
                base.OnDrawItem(e);
                return;
            }
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            var colors = item as ISupportListBoxItemColors;
            using (var back = new SolidBrush(selected ? HighlightColor : BackColor))
            {
                e.Graphics.FillRectangle(back, e.Bounds);
            }
            int left = e.Bounds.Left + 2;
            if (ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
            {
                Image image = ImageList.Images[item.ImageIndex];
                e.Graphics.DrawImage(image, left, e.Bounds.Top + (e.Bounds.Height - image.Height) / 2);
                left += image.Width + 3;
            }
            Color text = selected
                ? (colors != null ? colors.HighlightTextColor : HighlightTextColor)
                : (colors != null ? colors.TextColor : ForeColor);
            var textBounds = Rectangle.FromLTRB(left, e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);
            TextRenderer.DrawText(e.Graphics, item.Text, Font, textBounds, text,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            e.DrawFocusRectangle();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int index = IndexFromPoint(e.Location);
            if (index >= 0 && GetSelected(index) && SelectedItemDoubleClicked != null)
            {
                SelectedItemDoubleClicked(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (ToolTipOnSelectedIndexOnly)
            {
                return;
            }
            int index = IndexFromPoint(e.Location);
            if (index != m_ToolTipIndex)
            {
                m_ToolTipIndex = index;
                var item = index >= 0 && index < Items.Count ? Items[index] as IListBoxItem : null;
                m_ToolTip.SetToolTip(this, item != null ? item.ToolTipText : null);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (ToolTipOnSelectedIndexOnly)
            {
                var item = SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] as IListBoxItem : null;
                m_ToolTip.SetToolTip(this, item != null ? item.ToolTipText : null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_ToolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
