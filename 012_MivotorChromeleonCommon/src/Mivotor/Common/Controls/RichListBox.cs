using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A list box whose items measure, draw and handle clicks themselves (<see cref="RichListBoxItem"/>).
    /// Mouse presses, releases and clicks on an item are handed to it, with the item control (for example
    /// a button at its end) under the mouse pointer (RichListBox.Navigation.cs).
    /// </summary>
    public partial class RichListBox : ListBox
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
    public abstract partial class RichListBoxItem
    {
        private readonly List<RichListBoxItemControl> m_TailControls = new List<RichListBoxItemControl>();

        protected RichListBoxItem()
        {
        }

        /// <summary>The list box showing the item (set when it is added to the list box's items).</summary>
        public RichListBox Owner { get; set; }

        public virtual string Text { get; set; }

        public virtual Image Image { get; set; }

        /// <summary>The controls at the end of the item, in the order they stand.</summary>
        public IList<RichListBoxItemControl> TailControls
        {
            get { return m_TailControls; }
        }

        /// <summary>Sets the item's height from its text, image and controls.</summary>
        public virtual void MeasureItem(MeasureItemEventArgs e)
        {
            Font font = Font ?? (Owner != null ? Owner.Font : Control.DefaultFont);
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
            {
                pair.Key.DrawRectangle = new Rectangle(pair.Value.X - e.Bounds.X, pair.Value.Y - e.Bounds.Y, pair.Value.Width, pair.Value.Height);
                pair.Key.Draw(e.Graphics, pair.Value);
            }
            DrawFocus(e);
        }

        /// <summary>Fills the item's bounds (the highlight color while selected).</summary>
        protected virtual void DrawItemBackground(DrawItemEventArgs e)
        {
            bool selected = Selected || (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Color back = selected ? SystemColors.Highlight : (Owner != null ? Owner.BackColor : SystemColors.Window);
            using (var brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, e.Bounds);
        }

        /// <summary>Draws the image and the text, from the left margin on (the text left of the tail controls).</summary>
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
            Font font = Font ?? e.Font ?? Control.DefaultFont;
            DrawItemText(e, Text, left, e.Bounds.Top + (e.Bounds.Height - font.Height) / 2);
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

        /// <summary>
        /// Handles a mouse action on the item or one of its controls, then raises <see cref="ButtonClicked"/>;
        /// the list box selects the item itself.
        /// </summary>
        protected virtual void OnItemClicked(RichListBoxItemEventArgs e)
        {
            RaiseButtonClicked(e);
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
    }

    /// <summary>A control drawn inside a rich list box item.</summary>
    public abstract class RichListBoxItemControl
    {
        protected RichListBoxItemControl()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }

        /// <summary>Whether the mouse pointer is over the control.</summary>
        public bool Hovered { get; set; }

        /// <summary>The text shown while the mouse pointer rests on the control.</summary>
        public string ToolTipText { get; set; }

        /// <summary>Where the control was drawn last, relative to its item's top left corner.</summary>
        public Rectangle DrawRectangle { get; internal set; }

        public abstract Size Size { get; }

        public abstract void Draw(Graphics graphics, Rectangle bounds);
    }

    /// <summary>
    /// A button of an item, drawn as its image (its disabled image while disabled), framed while the
    /// mouse pointer is over it.
    /// </summary>
    public class RichListBoxItemButton : RichListBoxItemControl
    {
        protected int m_Width;
        protected int m_Height;

        public RichListBoxItemButton()
        {
        }

        public RichListBoxItemButton(Image image)
        {
            EnabledImage = image;
        }

        public Image EnabledImage { get; set; }

        public Image DisabledImage { get; set; }

        public Color BackgroundColorHovered { get; set; }

        public Color FrameColorHovered { get; set; }

        /// <summary>The button's width (set: a fixed width; otherwise its image's).</summary>
        public int Width
        {
            get { return Size.Width; }
            set { m_Width = value; }
        }

        /// <summary>The button's height (set: a fixed height; otherwise its image's).</summary>
        public int Height
        {
            get { return Size.Height; }
            set { m_Height = value; }
        }

        public override Size Size
        {
            get
            {
                var image = EnabledImage ?? DisabledImage;
                Size size = image != null ? new Size(image.Width + 4, image.Height + 4) : new Size(20, 20);
                return new Size(m_Width > 0 ? m_Width : size.Width, m_Height > 0 ? m_Height : size.Height);
            }
        }

        public override void Draw(Graphics graphics, Rectangle bounds)
        {
            if (Enabled && Hovered)
                DrawFrame(graphics, bounds, BackgroundColorHovered, FrameColorHovered);
            var image = Enabled ? EnabledImage : (DisabledImage ?? EnabledImage);
            if (image != null)
                graphics.DrawImage(image, bounds.Left + (bounds.Width - image.Width) / 2, bounds.Top + (bounds.Height - image.Height) / 2, image.Width, image.Height);
        }

        /// <summary>Fills the bounds with a background color and draws a frame around them (empty colors draw nothing).</summary>
        protected static void DrawFrame(Graphics graphics, Rectangle bounds, Color background, Color frame)
        {
            if (!background.IsEmpty && background.A > 0)
            {
                using (var brush = new SolidBrush(background))
                    graphics.FillRectangle(brush, bounds);
            }
            if (!frame.IsEmpty && frame.A > 0)
            {
                using (var pen = new Pen(frame))
                    graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            }
        }
    }

    /// <summary>
    /// An action on a rich list box item: what happened (<see cref="Action"/>), the item, the control of it
    /// under the pointer (null for the item itself) and the mouse event (its location relative to the
    /// item's top left corner; null for actions not made with the mouse).
    /// </summary>
    public class RichListBoxItemEventArgs : EventArgs
    {
        /// <summary>What was done to an item.</summary>
        public enum ActionType
        {
            /// <summary>A mouse button was pressed on the item (or on one of its controls).</summary>
            MouseDown,
            /// <summary>A mouse button was released on the item it was pressed on.</summary>
            MouseUp,
            /// <summary>The item itself was clicked (not one of its enabled controls).</summary>
            Click,
            /// <summary>One of the item's enabled controls was clicked (<see cref="Control"/>).</summary>
            ButtonClick,
        }

        public RichListBoxItemEventArgs(RichListBoxItem item, RichListBoxItemControl control)
            : this(item, control, ActionType.Click, null)
        {
        }

        public RichListBoxItemEventArgs(RichListBoxItem item, RichListBoxItemControl control, ActionType action, MouseEventArgs mouse)
        {
            Item = item;
            Control = control;
            Action = action;
            Mouse = mouse;
        }

        public RichListBoxItem Item { get; private set; }

        public RichListBoxItemControl Control { get; private set; }

        public ActionType Action { get; private set; }

        public MouseEventArgs Mouse { get; private set; }
    }
}
