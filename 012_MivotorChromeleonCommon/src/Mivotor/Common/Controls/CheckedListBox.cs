/*
 * Keeps the items as ICheckedListBoxItem objects in its own ItemCollection and mirrors each item's
 * Text into the base ListBox items. The base list box therefore lays out and selects rows, while
 * this class paints them. Each row is drawn with a 13-pixel check box, an optional image from
 * ImageList, and the text. A click inside a row's check box, or Space on the selected row, flips
 * the item's IsChecked, repaints that row and raises ItemChecked. The check state lives on the
 * item objects themselves, not in the list box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>An item of a list box: its text, image and tool tip.</summary>
    public interface IListBoxItem
    {
        string Text { get; }

        int ImageIndex { get; }

        string ToolTipText { get; }
    }

    /// <summary>An item of a <see cref="CheckedListBox"/>: an item with a check box.</summary>
    public interface ICheckedListBoxItem : IListBoxItem
    {
        bool IsChecked { get; set; }
    }

    /// <summary>Tells which item of a <see cref="CheckedListBox"/> was checked or unchecked.</summary>
    public class ListBoxItemCheckedEventArgs : EventArgs
    {
        public ListBoxItemCheckedEventArgs(ICheckedListBoxItem item, int index)
        {
            Item = item;
            Index = index;
        }

        public ICheckedListBoxItem Item { get; private set; }

        public int Index { get; private set; }
    }

    /// <summary>
    /// A list box whose items have check boxes and images: a click on an item's box checks or
    /// unchecks it and raises <see cref="ItemChecked"/>.
    /// </summary>
    public class CheckedListBox : ListBox
    {
        /// <summary>
        /// Side of the square check box in pixels. GetCheckBoxBounds uses it both for drawing and
        /// for hit-testing clicks, so the two always agree.
        /// </summary>
        private const int CheckBoxSize = 13;

        /// <summary>
        /// The typed items. The base Items list holds only their texts, kept at the same positions
        /// by ItemCollection.
        /// </summary>
        private readonly ItemCollection m_Items;
        private ToolTip m_ToolTip;

        public CheckedListBox()
        {
            m_Items = new ItemCollection(this);
            DrawMode = DrawMode.OwnerDrawFixed;
            HighlightColor = SystemColors.Highlight;
            HighlightTextColor = SystemColors.HighlightText;
            // Starts as an empty list, and items whose ImageIndex falls outside it draw no image.
            ImageList = new ImageList();
        }

        public event EventHandler<ListBoxItemCheckedEventArgs> ItemChecked;

        /// <summary>The items, in their order.</summary>
        public new ItemCollection Items
        {
            get { return m_Items; }
        }

        /// <summary>The selected items, in their order (the list box itself holds only their texts).</summary>
        public new IList<ICheckedListBoxItem> SelectedItems
        {
            get
            {
                var selected = new List<ICheckedListBoxItem>();
                // SelectedIndices come from the base list, whose positions match m_Items. Indices
                // outside m_Items are skipped.
                foreach (int index in SelectedIndices)
                {
                    if (index >= 0 && index < m_Items.Count)
                        selected.Add(m_Items[index]);
                }
                return selected;
            }
        }

        /// <summary>The images the items name by their <see cref="IListBoxItem.ImageIndex"/>.</summary>
        public ImageList ImageList { get; set; }

        public Color HighlightColor { get; set; }

        public Color HighlightTextColor { get; set; }

        /// <summary>Shows an item's tool tip only for the selected item.</summary>
        public bool ToolTipOnSelectedIndexOnly { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Indexes the base list draws that have no typed item, such as -1 in an empty box, get
            // the default drawing.
            if (e.Index < 0 || e.Index >= m_Items.Count)
            {
                base.OnDrawItem(e);
                return;
            }
            ICheckedListBoxItem item = m_Items[e.Index];
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            using (var back = new SolidBrush(selected ? HighlightColor : BackColor))
            {
                e.Graphics.FillRectangle(back, e.Bounds);
            }
            Rectangle box = GetCheckBoxBounds(e.Bounds);
            ControlPaint.DrawCheckBox(e.Graphics, box, item.IsChecked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
            // The image or text begins 3 pixels after the box. For a row at X 0 with a 16-pixel
            // image, the box spans 1 to 14, the image starts at 17, and the text at 36.
            int left = box.Right + 3;
            if (ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
            {
                Image image = ImageList.Images[item.ImageIndex];
                // Centers the image vertically in the row at its own size, with no scaling.
                e.Graphics.DrawImage(image, left, e.Bounds.Top + (e.Bounds.Height - image.Height) / 2);
                left += image.Width + 3;
            }
            var textBounds = Rectangle.FromLTRB(left, e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);
            TextRenderer.DrawText(e.Graphics, item.Text, Font, textBounds, selected ? HighlightTextColor : ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Only a click whose point lies inside the row's check box toggles the check. Clicks
            // elsewhere in the row do not toggle.
            int index = IndexFromPoint(e.Location);
            if (index >= 0 && index < m_Items.Count && GetCheckBoxBounds(GetItemRectangle(index)).Contains(e.Location))
            {
                ToggleItem(index);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Space toggles only the item at SelectedIndex. Setting Handled stops further handling
            // of that key press.
            if (e.KeyCode == Keys.Space && SelectedIndex >= 0 && SelectedIndex < m_Items.Count)
            {
                ToggleItem(SelectedIndex);
                e.Handled = true;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // One tool tip serves the whole control, so its text is replaced with the selected
            // item's tip on each selection change. It is created on first need, and nothing is set
            // while the option is off.
            if (ToolTipOnSelectedIndexOnly && SelectedIndex >= 0 && SelectedIndex < m_Items.Count)
            {
                if (m_ToolTip == null)
                {
                    m_ToolTip = new ToolTip();
                }
                m_ToolTip.SetToolTip(this, m_Items[SelectedIndex].ToolTipText);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The tool tip is created by this control, so it is disposed here along with it.
            if (disposing && m_ToolTip != null)
            {
                m_ToolTip.Dispose();
                m_ToolTip = null;
            }
            base.Dispose(disposing);
        }

        private void ToggleItem(int index)
        {
            ICheckedListBoxItem item = m_Items[index];
            // The item is flipped before the handler runs, so handlers already see the new
            // IsChecked. Only that row is repainted.
            item.IsChecked = !item.IsChecked;
            Invalidate(GetItemRectangle(index));
            EventHandler<ListBoxItemCheckedEventArgs> handler = ItemChecked;
            if (handler != null)
            {
                handler(this, new ListBoxItemCheckedEventArgs(item, index));
            }
        }

        private static Rectangle GetCheckBoxBounds(Rectangle itemBounds)
        {
            // Places the box 1 pixel from the left, centred vertically. A row at Y 20 with height
            // 17 gives a box at Y 22, since (17 - 13) / 2 is 2.
            return new Rectangle(itemBounds.X + 1, itemBounds.Y + (itemBounds.Height - CheckBoxSize) / 2, CheckBoxSize, CheckBoxSize);
        }

        /// <summary>
        /// The items of the list box; the list box shows each with its text.
        /// </summary>
        public class ItemCollection : Collection<ICheckedListBoxItem>
        {
            /// <summary>
            /// The list box whose base items mirror this collection.
            /// </summary>
            private readonly CheckedListBox m_Owner;

            internal ItemCollection(CheckedListBox owner)
            {
                m_Owner = owner;
            }

            /// <summary>
            /// Every change goes through these four overrides. Each one edits the typed list first
            /// and then the text at the same index, which keeps both lists the same length and
            /// order.
            /// </summary>
            protected override void InsertItem(int index, ICheckedListBoxItem item)
            {
                base.InsertItem(index, item);
                m_Owner.BaseItems.Insert(index, item.Text);
            }

            protected override void SetItem(int index, ICheckedListBoxItem item)
            {
                base.SetItem(index, item);
                // Replacing an item rewrites the text at its index, so the row shows the new
                // item's Text.
                m_Owner.BaseItems[index] = item.Text;
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                m_Owner.BaseItems.RemoveAt(index);
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                m_Owner.BaseItems.Clear();
            }
        }

        /// <summary>
        /// Lets ItemCollection reach the base Items, which the new Items property hides.
        /// </summary>
        private ObjectCollection BaseItems
        {
            get { return base.Items; }
        }
    }
}
