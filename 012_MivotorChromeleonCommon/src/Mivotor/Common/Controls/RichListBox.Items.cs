using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>An item of a rich list box, as the lists hold and walk them (captions hold sub-items).</summary>
    public interface IRichListBoxItem
    {
        string Text { get; }

        bool Selected { get; set; }

        RichListBox Owner { get; }

        /// <summary>The items below this one (those a caption shows while its group is open).</summary>
        IList<IRichListBoxItem> SubItems { get; }
    }

    public abstract partial class RichListBoxItem : IRichListBoxItem
    {
        /// <summary>The item's name (its text unless an item says otherwise).</summary>
        public virtual string Name
        {
            get { return Text; }
        }

        /// <summary>The text shown as the item's tool tip.</summary>
        public virtual string ToolTip { get; set; }

        /// <summary>The context menu the item shows on a right click (none by default).</summary>
        public virtual ContextMenuStrip ContextMenu
        {
            get { return null; }
        }

        /// <summary>Raised when a key is pressed while the item has the focus.</summary>
        public event EventHandler<RichListBoxItemKeyEventArgs> KeyAction;

        /// <summary>Starts dragging the item; false when it cannot be dragged.</summary>
        public virtual bool InitiateDragDrop()
        {
            return false;
        }

        /// <summary>Handles a mouse click at a point of the item (item coordinates); true when the item handled it.</summary>
        public virtual bool MouseClick(int x, int y, MouseEventArgs e)
        {
            return false;
        }

        /// <summary>The cursor shown over a point of the item (item coordinates).</summary>
        public virtual Cursor GetCursor(int x, int y)
        {
            return Cursors.Default;
        }

        /// <summary>Called when the item's selection changes.</summary>
        protected virtual void OnSelectedChanged(RichListBoxItemEventArgs e)
        {
        }

        /// <summary>Called when the font of the item's list box changes.</summary>
        protected virtual void OnFontChanged(EventArgs e)
        {
        }

        /// <summary>Handles a key pressed while the item has the focus, then raises <see cref="KeyAction"/>.</summary>
        protected virtual void OnKeyAction(RichListBoxItemKeyEventArgs e)
        {
            KeyAction?.Invoke(this, e);
        }

        /// <summary>Draws the item's text at a point, in its font and color, cut off left of its tail controls.</summary>
        protected virtual void DrawItemText(DrawItemEventArgs e, string text, int x, int y)
        {
            bool selected = Selected || (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Color fore = selected ? SystemColors.HighlightText
                : !ForeColor.IsEmpty ? ForeColor
                : (Owner != null ? Owner.ForeColor : SystemColors.WindowText);
            Font font = Font ?? e.Font ?? Control.DefaultFont;
            int right = e.Bounds.Right - Padding;
            foreach (var pair in TailControlBounds(e.Bounds))
                right = pair.Value.Left - Padding;
            var bounds = Rectangle.FromLTRB(x, y, Math.Max(x, right), Math.Max(y, e.Bounds.Bottom));
            TextRenderer.DrawText(e.Graphics, text ?? string.Empty, font, bounds, fore,
                TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        /// <summary>Draws the focus rectangle of the item.</summary>
        protected virtual void DrawFocus(DrawItemEventArgs e)
        {
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                e.DrawFocusRectangle();
        }
    }

    /// <summary>
    /// A caption of a navigation list: an item in the caption font that holds the items below it and
    /// shows them below itself while its group is open (RichListBox.Navigation.cs).
    /// </summary>
    public partial class OutlookStyleRichListBoxCaptionItem : OutlookStyleRichListBoxItem
    {
        /// <summary>The font of the emphasized items of a list whose items take the given font: bold.</summary>
        public static Font MakeEmphasizedItemFontFromItemFont(Font itemFont)
        {
            return new Font(itemFont, itemFont.Style | FontStyle.Bold);
        }

        /// <summary>The font of the captions of a list whose items take the given font: bold, a little larger.</summary>
        public static Font MakeCaptionFontFromItemFont(Font itemFont)
        {
            return new Font(itemFont.FontFamily, itemFont.Size + 1, itemFont.Style | FontStyle.Bold, itemFont.Unit);
        }
    }

    /// <summary>A key pressed on a rich list box item.</summary>
    public class RichListBoxItemKeyEventArgs : RichListBoxItemEventArgs
    {
        public RichListBoxItemKeyEventArgs(RichListBoxItem item, KeyEventArgs key)
            : base(item, null)
        {
            Key = key;
        }

        public KeyEventArgs Key { get; private set; }

        /// <summary>Whether the key was handled (the list box then does not act on it).</summary>
        public bool Handled
        {
            get { return Key.Handled; }
            set { Key.Handled = value; }
        }
    }

    /// <summary>A button of an item with a drop-down part at its right (the split).</summary>
    public class RichListBoxItemSplitButton : RichListBoxItemButton
    {
        public RichListBoxItemSplitButton(Image image)
            : base(image)
        {
            SplitterWidth = 10;
        }

        public Color BackgroundColorEnabled { get; set; }

        public Color FrameColorEnabled { get; set; }

        /// <summary>The width of the drop-down part.</summary>
        public int SplitterWidth { get; set; }

        /// <summary>The size: a fixed width holds both parts; otherwise the image's part and the drop-down part.</summary>
        public override Size Size
        {
            get
            {
                Size size = base.Size;
                return m_Width > 0 ? size : new Size(size.Width + SplitterWidth, size.Height);
            }
        }

        /// <summary>Whether a point (relative to the item's top left corner) lies on the drop-down part of the button.</summary>
        public bool PositionIsInsideSplitButton(Point point)
        {
            return DrawRectangle.Contains(point) && point.X >= DrawRectangle.Right - SplitterWidth;
        }

        public override void Draw(Graphics graphics, Rectangle bounds)
        {
            if (Enabled)
                DrawFrame(graphics, bounds, Hovered ? BackgroundColorHovered : BackgroundColorEnabled, Hovered ? FrameColorHovered : FrameColorEnabled);
            base.Draw(graphics, new Rectangle(bounds.Left, bounds.Top, bounds.Width - SplitterWidth, bounds.Height));
            int x = bounds.Right - SplitterWidth / 2;
            int y = bounds.Top + bounds.Height / 2;
            graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText,
                new[] { new Point(x - 3, y - 1), new Point(x + 3, y - 1), new Point(x, y + 2) });
        }
    }

    /// <summary>A button of an item drawn with its image and text (and an optional drop-down arrow).</summary>
    public class RichListBoxItemButtonAdv : RichListBoxItemControl
    {
        public Image EnabledImage { get; set; }

        public string Text { get; set; }

        public Font Font { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool DrawDropDownArrow { get; set; }

        public Color FrameColorHovered { get; set; }

        public Color BackgroundColorHovered { get; set; }

        public override Size Size
        {
            get { return new Size(Width, Height); }
        }

        public override void Draw(Graphics graphics, Rectangle bounds)
        {
            if (Enabled && Hovered)
            {
                using (var brush = new SolidBrush(BackgroundColorHovered))
                    graphics.FillRectangle(brush, bounds);
                using (var pen = new Pen(FrameColorHovered))
                    graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            }
            int left = bounds.Left + 2;
            if (EnabledImage != null)
            {
                graphics.DrawImage(EnabledImage, left, bounds.Top + (bounds.Height - EnabledImage.Height) / 2, EnabledImage.Width, EnabledImage.Height);
                left += EnabledImage.Width + 2;
            }
            int right = DrawDropDownArrow ? bounds.Right - 10 : bounds.Right;
            TextRenderer.DrawText(graphics, Text ?? string.Empty, Font ?? Control.DefaultFont,
                Rectangle.FromLTRB(left, bounds.Top, Math.Max(left, right), bounds.Bottom),
                Enabled ? SystemColors.ControlText : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (DrawDropDownArrow)
            {
                int x = bounds.Right - 5;
                int y = bounds.Top + bounds.Height / 2;
                graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText,
                    new[] { new Point(x - 3, y - 1), new Point(x + 3, y - 1), new Point(x, y + 2) });
            }
        }
    }

    /// <summary>
    /// The filter box of a caption item: a filter text behind a filter icon; a filter text that lets no
    /// item through is framed red.
    /// </summary>
    public class RichListBoxItemFilterTextBox : RichListBoxItemControl
    {
        public string Text { get; set; }

        public Font Font { get; set; }

        /// <summary>Whether the filter text lets none of the items through.</summary>
        public bool InvalidFilterText { get; set; }

        public override Size Size
        {
            get
            {
                Size text = TextRenderer.MeasureText(string.IsNullOrEmpty(Text) ? "W" : Text, Font ?? Control.DefaultFont);
                return new Size(Math.Max(80, text.Width + 24), text.Height + 4);
            }
        }

        /// <summary>Whether a point (relative to the item's top left corner) lies on the filter icon at the box's left.</summary>
        public bool PositionInsideFilterIcon(Point point)
        {
            return new Rectangle(DrawRectangle.Left, DrawRectangle.Top, 18, DrawRectangle.Height).Contains(point);
        }

        public override void Draw(Graphics graphics, Rectangle bounds)
        {
            graphics.FillRectangle(SystemBrushes.Window, bounds);
            graphics.DrawRectangle(!InvalidFilterText ? SystemPens.ControlDark : Pens.Red, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            int x = bounds.Left + 4;
            int y = bounds.Top + bounds.Height / 2;
            graphics.FillPolygon(SystemBrushes.ControlDark, new[] { new Point(x, y - 4), new Point(x + 10, y - 4), new Point(x + 6, y), new Point(x + 6, y + 4), new Point(x + 4, y + 4), new Point(x + 4, y) });
            TextRenderer.DrawText(graphics, Text ?? string.Empty, Font ?? Control.DefaultFont,
                Rectangle.FromLTRB(bounds.Left + 18, bounds.Top, bounds.Right - 2, bounds.Bottom), SystemColors.WindowText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    /// <summary>
    /// Edits the text of a caption item's filter box in a text box laid over it; the new text is handed on
    /// when the editing ends with Enter or the focus leaves.
    /// </summary>
    public class FilterTextBoxInplaceEditor : IDisposable
    {
        private readonly RichListBoxItemFilterTextBox m_FilterBox;
        private readonly RichListBoxItem m_Item;
        private TextBox m_TextBox;

        public FilterTextBoxInplaceEditor(RichListBoxItemFilterTextBox filterBox, RichListBoxItem item)
        {
            m_FilterBox = filterBox;
            m_Item = item;
        }

        /// <summary>The filter box edited.</summary>
        public RichListBoxItemFilterTextBox FilterTextBoxControl
        {
            get { return m_FilterBox; }
        }

        /// <summary>Whether the edited filter text lets none of the items through.</summary>
        public bool InvalidFilterText
        {
            get { return m_FilterBox.InvalidFilterText; }
            set { m_FilterBox.InvalidFilterText = value; }
        }

        /// <summary>Raised once the editing ended with a new filter text (the filter box holds it).</summary>
        public event EventHandler<EventArgs> FilterChanged;

        /// <summary>Shows the text box over the filter box in the list box that shows the item.</summary>
        public void ShowParameterValueEditControl(RichListBox owner)
        {
            if (owner == null || m_TextBox != null)
                return;
            int index = owner.Items.IndexOf(m_Item);
            if (index < 0)
                return;
            Rectangle itemBounds = owner.GetItemRectangle(index);
            Rectangle bounds = m_FilterBox.DrawRectangle;
            bounds.Offset(itemBounds.Location);
            m_TextBox = new TextBox
            {
                Text = m_FilterBox.Text ?? string.Empty,
                Font = m_FilterBox.Font ?? owner.Font,
                Bounds = new Rectangle(bounds.Left + 18, bounds.Top, Math.Max(20, bounds.Width - 18), bounds.Height),
            };
            m_TextBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.SuppressKeyPress = true;
                    EndEdit(true);
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    e.SuppressKeyPress = true;
                    EndEdit(false);
                }
            };
            m_TextBox.LostFocus += (s, e) => EndEdit(true);
            owner.Controls.Add(m_TextBox);
            m_TextBox.Focus();
            m_TextBox.SelectAll();
        }

        private void EndEdit(bool accept)
        {
            TextBox textBox = m_TextBox;
            if (textBox == null)
                return;
            m_TextBox = null;
            string text = textBox.Text;
            if (textBox.Parent != null)
                textBox.Parent.Controls.Remove(textBox);
            textBox.Dispose();
            if (accept && text != (m_FilterBox.Text ?? string.Empty))
            {
                m_FilterBox.Text = text;
                FilterChanged?.Invoke(this, EventArgs.Empty);
            }
            m_Item.Invalidate();
        }

        public void Dispose()
        {
            EndEdit(false);
        }
    }
}
