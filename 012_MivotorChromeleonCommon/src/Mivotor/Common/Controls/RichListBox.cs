using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A list box whose items measure, draw and handle clicks themselves (<see cref="RichListBoxItem"/>).
    /// A click on an item is handed to it, with the item control (for example a button at its end)
    /// under the mouse pointer.
    /// </summary>
    public class RichListBox : ListBox
    {
        public RichListBox()
        {
            DrawMode = DrawMode.OwnerDrawVariable;
            DoubleBuffered = true;
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            var item = ItemAt(e.Index);
            if (item != null)
            {
                item.Owner = this;
                item.MeasureItem(e);
            }
            else
            {
                base.OnMeasureItem(e);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            var item = ItemAt(e.Index);
            if (item == null)
            {
                base.OnDrawItem(e);
                return;
            }
            item.Owner = this;
            item.DrawItem(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int index = IndexFromPoint(e.Location);
            var item = ItemAt(index);
            if (item == null)
                return;
            Rectangle bounds = GetItemRectangle(index);
            RichListBoxItemControl control = item.ControlAt(bounds, e.Location);
            if (control != null && !control.Enabled)
                return;
            item.RaiseItemClicked(new RichListBoxItemEventArgs(item, control));
        }

        private RichListBoxItem ItemAt(int index)
        {
            if (index < 0 || index >= Items.Count)
                return null;
            return Items[index] as RichListBoxItem;
        }

        internal void InvalidateItem(RichListBoxItem item)
        {
            int index = Items.IndexOf(item);
            if (index >= 0)
                Invalidate(GetItemRectangle(index));
        }
    }

    /// <summary>
    /// An item of a <see cref="RichListBox"/>: text, an optional image and, at its end, its tail
    /// controls (buttons).
    /// </summary>
    public abstract class RichListBoxItem
    {
        private readonly List<RichListBoxItemControl> m_TailControls = new List<RichListBoxItemControl>();

        protected RichListBoxItem()
        {
        }

        /// <summary>The list box showing the item (set once it measures or draws it).</summary>
        public RichListBox Owner { get; internal set; }

        public string Text { get; set; }

        public Image Image { get; set; }

        /// <summary>Whether the item is drawn as selected (the list box's selection is the owner's to follow).</summary>
        public bool Selected { get; set; }

        /// <summary>The controls at the end of the item, in the order they stand.</summary>
        public IList<RichListBoxItemControl> TailControls
        {
            get { return m_TailControls; }
        }

        /// <summary>Sets the item's height from its text, image and controls.</summary>
        public virtual void MeasureItem(MeasureItemEventArgs e)
        {
            Font font = Owner != null ? Owner.Font : Control.DefaultFont;
            int height = TextRenderer.MeasureText(e.Graphics, Text ?? string.Empty, font).Height;
            if (Image != null)
                height = Math.Max(height, Image.Height);
            foreach (var control in m_TailControls)
                height = Math.Max(height, control.Size.Height);
            e.ItemHeight = height + 2 * Padding;
        }

        /// <summary>
        /// Draws the item: its background, its content, then its tail controls; an item draws
        /// itself differently by overriding the parts or this whole method.
        /// </summary>
        public virtual void DrawItem(DrawItemEventArgs e)
        {
            DrawItemBackground(e);
            DrawItemForeground(e);
            foreach (var pair in TailControlBounds(e.Bounds))
                pair.Key.Draw(e.Graphics, pair.Value);
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                e.DrawFocusRectangle();
        }

        /// <summary>Fills the item's bounds (the highlight color while selected).</summary>
        protected virtual void DrawItemBackground(DrawItemEventArgs e)
        {
            bool selected = Selected || (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Color back = selected ? SystemColors.Highlight : (Owner != null ? Owner.BackColor : SystemColors.Window);
            using (var brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, e.Bounds);
        }

        /// <summary>Draws the image and the text, from the left margin on.</summary>
        protected virtual void DrawItemForeground(DrawItemEventArgs e)
        {
            int left = e.Bounds.Left + LeftMargin;
            if (Image != null)
            {
                int top = e.Bounds.Top + (e.Bounds.Height - Image.Height) / 2;
                e.Graphics.DrawImage(Image, left, top, Image.Width, Image.Height);
                RecentImageLocation = new Rectangle(left - e.Bounds.Left, top - e.Bounds.Top, Image.Width, Image.Height);
                left += Image.Width + Padding;
            }
            else
            {
                RecentImageLocation = Rectangle.Empty;
            }
            bool selected = Selected || (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Color fore = selected ? SystemColors.HighlightText : (Owner != null ? Owner.ForeColor : SystemColors.WindowText);
            var textBounds = Rectangle.FromLTRB(left, e.Bounds.Top, Math.Max(left, e.Bounds.Right - Padding), e.Bounds.Bottom);
            TextRenderer.DrawText(e.Graphics, Text ?? string.Empty, e.Font ?? Control.DefaultFont, textBounds, fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        /// <summary>The space left of the item's image and text.</summary>
        public int LeftMargin { get; set; } = Padding;

        /// <summary>Where the tail controls stand within the item's height.</summary>
        public System.Windows.Forms.VisualStyles.VerticalAlignment TailControlAlignment { get; set; } =
            System.Windows.Forms.VisualStyles.VerticalAlignment.Center;

        /// <summary>Where the image was drawn last, relative to the item's top left corner (empty when none was).</summary>
        public Rectangle RecentImageLocation { get; set; }

        /// <summary>Repaints the item in its list box.</summary>
        public void Invalidate()
        {
            if (Owner != null)
                Owner.InvalidateItem(this);
        }

        /// <summary>Handles a click on the item or one of its controls; the list box selects the item itself.</summary>
        protected virtual void OnItemClicked(RichListBoxItemEventArgs e)
        {
        }

        internal void RaiseItemClicked(RichListBoxItemEventArgs e)
        {
            OnItemClicked(e);
        }

        /// <summary>The space between the item's border and its content.</summary>
        protected const int Padding = 3;

        /// <summary>The bounds of each tail control within the item's bounds, right to left.</summary>
        protected IEnumerable<KeyValuePair<RichListBoxItemControl, Rectangle>> TailControlBounds(Rectangle bounds)
        {
            int right = bounds.Right - Padding;
            for (int i = m_TailControls.Count - 1; i >= 0; i--)
            {
                var control = m_TailControls[i];
                var size = control.Size;
                int top = TailControlAlignment == System.Windows.Forms.VisualStyles.VerticalAlignment.Top ? bounds.Top + Padding
                    : TailControlAlignment == System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom ? bounds.Bottom - Padding - size.Height
                    : bounds.Top + (bounds.Height - size.Height) / 2;
                var rect = new Rectangle(right - size.Width, top, size.Width, size.Height);
                right = rect.Left - Padding;
                yield return new KeyValuePair<RichListBoxItemControl, Rectangle>(control, rect);
            }
        }

        internal RichListBoxItemControl ControlAt(Rectangle bounds, Point point)
        {
            foreach (var pair in TailControlBounds(bounds))
            {
                if (pair.Value.Contains(point))
                    return pair.Key;
            }
            return null;
        }

        public override string ToString()
        {
            return Text ?? string.Empty;
        }
    }

    /// <summary>
    /// An item drawn as in the navigation lists: image, then text, then its tail controls; selected
    /// items on the highlight color.
    /// </summary>
    public class OutlookStyleRichListBoxItem : RichListBoxItem
    {
        public override void DrawItem(DrawItemEventArgs e)
        {
            Rectangle bounds = e.Bounds;
            bool selected = Selected || (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Color back = selected ? SystemColors.Highlight : (Owner != null ? Owner.BackColor : SystemColors.Window);
            Color fore = selected ? SystemColors.HighlightText : (Owner != null ? Owner.ForeColor : SystemColors.WindowText);
            using (var brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, bounds);

            int left = bounds.Left + Padding;
            if (Image != null)
            {
                e.Graphics.DrawImage(Image, left, bounds.Top + (bounds.Height - Image.Height) / 2, Image.Width, Image.Height);
                left += Image.Width + Padding;
            }
            int right = bounds.Right - Padding;
            foreach (var pair in TailControlBounds(bounds))
            {
                pair.Key.Draw(e.Graphics, pair.Value);
                right = pair.Value.Left - Padding;
            }
            var textBounds = Rectangle.FromLTRB(left, bounds.Top, Math.Max(left, right), bounds.Bottom);
            TextRenderer.DrawText(e.Graphics, Text ?? string.Empty, e.Font ?? Control.DefaultFont, textBounds, fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                e.DrawFocusRectangle();
        }
    }

    /// <summary>A control drawn inside a rich list box item.</summary>
    public abstract class RichListBoxItemControl
    {
        protected RichListBoxItemControl()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }

        public abstract Size Size { get; }

        public abstract void Draw(Graphics graphics, Rectangle bounds);
    }

    /// <summary>A button of an item, drawn as its image (its disabled image while disabled).</summary>
    public class RichListBoxItemButton : RichListBoxItemControl
    {
        public RichListBoxItemButton(Image image)
        {
            Image = image;
        }

        public Image Image { get; set; }

        public Image DisabledImage { get; set; }

        public Color BackgroundColorHovered { get; set; }

        public Color FrameColorHovered { get; set; }

        public override Size Size
        {
            get
            {
                var image = Image ?? DisabledImage;
                return image != null ? new Size(image.Width + 4, image.Height + 4) : new Size(20, 20);
            }
        }

        public override void Draw(Graphics graphics, Rectangle bounds)
        {
            var image = Enabled ? Image : (DisabledImage ?? Image);
            if (image != null)
                graphics.DrawImage(image, bounds.Left + (bounds.Width - image.Width) / 2, bounds.Top + (bounds.Height - image.Height) / 2, image.Width, image.Height);
        }
    }

    /// <summary>A click on a rich list box item: the item and the control of it under the pointer (null for the item itself).</summary>
    public class RichListBoxItemEventArgs : EventArgs
    {
        public RichListBoxItemEventArgs(RichListBoxItem item, RichListBoxItemControl control)
        {
            Item = item;
            Control = control;
        }

        public RichListBoxItem Item { get; private set; }

        public RichListBoxItemControl Control { get; private set; }
    }
}
