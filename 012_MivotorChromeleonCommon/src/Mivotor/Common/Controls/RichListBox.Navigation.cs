/*
 * Routes mouse and keyboard input from the list box to its RichListBoxItem objects, and keeps
 * Outlook-style caption groups expanded in place. The list box's RichListBoxItemCollection sets
 * each item's Owner on Add, Insert, Remove and Clear. An open caption inserts its sub-items right
 * below itself through that same collection, so nested captions open and close recursively. Mouse
 * down remembers the pressed item; mouse move then either starts a drag or updates hover, cursor
 * and tool tip; mouse up turns a press and release on one item into a click or a context menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// The navigation part of the rich list box: its items know the list box that shows them, captions show
    /// their sub-items below themselves while their group is open, and the mouse and keys reach the items.
    /// </summary>
    public partial class RichListBox
    {
        /// <summary>
        /// The item under the last mouse press. Mouse up counts a click only on this same item. It
        /// is cleared by mouse up, by a handled double click and when a drag starts.
        /// </summary>
        private RichListBoxItem m_MouseDownItem;
        private Point m_MouseDownLocation;
        /// <summary>
        /// Set only together with m_HoveredControl, so it is non-null whenever that is; SetHovered
        /// relies on this to repaint the item that loses the hover.
        /// </summary>
        private RichListBoxItem m_HoveredItem;
        private RichListBoxItemControl m_HoveredControl;
        private ToolTip m_ToolTip;
        private string m_ToolTipText;
        /// <summary>
        /// Nesting depth of BeginGroupUpdate calls. Opening a caption can open nested captions in
        /// turn, and only the outermost pair may suspend and resume drawing.
        /// </summary>
        private int m_GroupUpdateDepth;

        /// <summary>The items of the list box; an item added is shown by it (and an open caption's group with it).</summary>
        public new RichListBoxItemCollection Items
        {
            // The cast holds because CreateItemCollection makes the base collection a
            // RichListBoxItemCollection. Calls through this property reach its Add, Insert, Remove
            // and Clear, which hide the base ones with new, so items get attached and detached.
            get { return (RichListBoxItemCollection)base.Items; }
        }

        protected override ObjectCollection CreateItemCollection()
        {
            return new RichListBoxItemCollection(this);
        }

        /// <summary>Holds back the drawing while a caption shows or hides its group.</summary>
        internal void BeginGroupUpdate()
        {
            // Only the step from 0 to 1 suspends drawing. For example, a caption showing a nested
            // open caption reaches depth 2, and the list box still gets a single BeginUpdate.
            if (m_GroupUpdateDepth++ == 0)
                BeginUpdate();
        }

        internal void EndGroupUpdate()
        {
            if (--m_GroupUpdateDepth == 0)
                EndUpdate();
        }

        /// <summary>The item at a point with its bounds and its enabled control under the point (null for the item itself).</summary>
        private RichListBoxItem HitTest(Point location, out Rectangle bounds, out RichListBoxItemControl control)
        {
            bounds = Rectangle.Empty;
            control = null;
            int index = IndexFromPoint(location);
            var item = ItemAt(index);
            if (item == null)
                return null;
            bounds = GetItemRectangle(index);
            // The point must also lie inside the row's rectangle; otherwise no item counts as hit.
            if (!bounds.Contains(location))
                return null;
            // A disabled control is reported as null, so a press on it is handled like a press on
            // the item itself.
            control = item.ControlAt(bounds, location);
            if (control != null && !control.Enabled)
                control = null;
            return item;
        }

        private static MouseEventArgs ToItem(MouseEventArgs e, Rectangle bounds, int clicks)
        {
            // Makes the coordinates relative to the item's top-left corner: a point (50, 130) over
            // an item whose bounds start at (0, 120) becomes (50, 10).
            return new MouseEventArgs(e.Button, clicks, e.X - bounds.X, e.Y - bounds.Y, e.Delta);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Rectangle bounds;
            RichListBoxItemControl control;
            var item = HitTest(e.Location, out bounds, out control);
            // Recorded even when no item is hit, so a press on empty space clears an earlier press
            // and cannot start a drag.
            m_MouseDownItem = item;
            m_MouseDownLocation = e.Location;
            if (item == null)
                return;
            var mouse = ToItem(e, bounds, e.Clicks);
            item.RaiseItemClicked(new RichListBoxItemEventArgs(item, control, RichListBoxItemEventArgs.ActionType.MouseDown, mouse));
            // A double click goes to the item's own click handling where it asks for it; the click
            // that ends it is then not handed on.
            if (e.Button == MouseButtons.Left && e.Clicks == 2 && item.SpecialDoubleClickSupport && item.MouseClick(mouse.X, mouse.Y, mouse))
                m_MouseDownItem = null;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Rectangle bounds;
            RichListBoxItemControl control;
            var item = HitTest(e.Location, out bounds, out control);
            var pressed = m_MouseDownItem;
            m_MouseDownItem = null;
            // The press and the release must hit the same item. The pressed item was already
            // cleared above, so one press never yields two clicks.
            if (item == null || item != pressed)
                return;
            var mouse = ToItem(e, bounds, 1);
            item.RaiseItemClicked(new RichListBoxItemEventArgs(item, control, RichListBoxItemEventArgs.ActionType.MouseUp, mouse));
            if (e.Button == MouseButtons.Left)
            {
                // The item's own click handling comes first; when it returns true, no Click or
                // ButtonClick action follows.
                if (item.MouseClick(mouse.X, mouse.Y, mouse))
                    return;
                item.RaiseItemClicked(new RichListBoxItemEventArgs(item, control,
                    control != null ? RichListBoxItemEventArgs.ActionType.ButtonClick : RichListBoxItemEventArgs.ActionType.Click, mouse));
            }
            else if (e.Button == MouseButtons.Right)
            {
                ContextMenuStrip menu = item.ContextMenu;
                if (menu != null && item.Owner == this)
                {
                    int index = Items.IndexOf(item);
                    // The clicked item is selected before its menu opens. Windows Forms throws an
                    // ArgumentException when SelectedIndex is set while SelectionMode is None,
                    // hence the check.
                    if (index >= 0 && SelectionMode != SelectionMode.None)
                        SelectedIndex = index;
                    menu.Show(this, e.Location);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left && m_MouseDownItem != null)
            {
                Size drag = SystemInformation.DragSize;
                // A drag-size rectangle centred on the press. With a 4 x 4 drag size and a press
                // at (100, 50), it spans x 98 to 101 and y 48 to 51, so a move to (102, 50) starts
                // the drag.
                var dragBounds = new Rectangle(m_MouseDownLocation.X - drag.Width / 2, m_MouseDownLocation.Y - drag.Height / 2, drag.Width, drag.Height);
                if (!dragBounds.Contains(e.Location))
                {
                    var dragged = m_MouseDownItem;
                    // Cleared before the drag begins, so the release that ends it is not taken as
                    // a click and later moves start no second drag.
                    m_MouseDownItem = null;
                    dragged.InitiateDragDrop();
                    return;
                }
            }
            Rectangle bounds;
            RichListBoxItemControl control;
            var item = HitTest(e.Location, out bounds, out control);
            SetHovered(item, control);
            // The item picks the cursor from item-relative coordinates; the default cursor is used
            // where it gives none or no item is hit.
            Cursor = item != null ? item.GetCursor(e.X - bounds.X, e.Y - bounds.Y) ?? Cursors.Default : Cursors.Default;
            // A control's non-empty tool tip wins over the item's; with no item hit, the text is
            // null.
            string text = control != null && !string.IsNullOrEmpty(control.ToolTipText) ? control.ToolTipText
                : item != null ? item.ToolTip : null;
            // SetToolTip is called only when the text under the mouse changes, not on every move.
            if (text != m_ToolTipText)
            {
                m_ToolTipText = text;
                if (m_ToolTip == null)
                    m_ToolTip = new ToolTip();
                m_ToolTip.SetToolTip(this, text);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHovered(null, null);
        }

        private void SetHovered(RichListBoxItem item, RichListBoxItemControl control)
        {
            // Only controls are tracked. Moving from a control to the item's plain area passes a
            // null control and clears the hover, while staying on the same control changes
            // nothing.
            if (control == m_HoveredControl)
                return;
            if (m_HoveredControl != null)
            {
                m_HoveredControl.Hovered = false;
                m_HoveredItem.Invalidate();
            }
            m_HoveredControl = control;
            m_HoveredItem = control != null ? item : null;
            if (control != null)
            {
                control.Hovered = true;
                item.Invalidate();
            }
        }

        /// <summary>A key goes to the selected item first; a key it handles goes no further.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            var item = ItemAt(SelectedIndex);
            if (item != null)
            {
                item.RaiseKeyAction(new RichListBoxItemKeyEventArgs(item, e));
                if (e.Handled)
                    return;
            }
            // Reached only when no item is selected or the item left e.Handled false, so the base
            // KeyDown handling sees just the keys the item didn't take.
            base.OnKeyDown(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            foreach (object item in Items)
            {
                var richItem = item as RichListBoxItem;
                if (richItem != null)
                    richItem.RaiseFontChanged(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_ToolTip != null)
            {
                m_ToolTip.Dispose();
                m_ToolTip = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The items of a <see cref="RichListBox"/>: an item added learns the list box that shows it (an open
    /// caption then shows its group below itself); an item removed forgets it (a caption's group goes with it).
    /// </summary>
    public class RichListBoxItemCollection : ListBox.ObjectCollection, IList
    {
        private readonly RichListBox m_ListBox;

        public RichListBoxItemCollection(RichListBox owner)
            : base(owner)
        {
            m_ListBox = owner;
        }

        public new int Add(object item)
        {
            // The item goes into the list before Attach. An open caption looks up its own index to
            // place its sub-items, and it shows nothing while it is missing from the list.
            int index = base.Add(item);
            Attach(item);
            return index;
        }

        public new void Insert(int index, object item)
        {
            base.Insert(index, item);
            Attach(item);
        }

        public new void Remove(object item)
        {
            // Detach runs first, while the item is still listed, so a caption's shown sub-items
            // leave with it. An item not in the list is still detached, and nothing is removed.
            Detach(item);
            int index = IndexOf(item);
            if (index >= 0)
                base.RemoveAt(index);
        }

        public new void RemoveAt(int index)
        {
            Remove(this[index]);
        }

        public new void Clear()
        {
            // Items here only forget their links instead of being hidden, since hiding would
            // remove entries from the collection being enumerated; base.Clear then drops them all
            // at once.
            foreach (object item in this)
            {
                var richItem = item as RichListBoxItem;
                if (richItem == null)
                    continue;
                var caption = richItem as OutlookStyleRichListBoxCaptionItem;
                if (caption != null)
                    caption.ForgetShownSubItems();
                richItem.ShownBy = null;
                richItem.Owner = null;
            }
            base.Clear();
        }

        /// <summary>
        /// Re-implementing IList sends calls made through an IList reference to the attaching and
        /// detaching methods of this class instead of the base collection's.
        /// </summary>
        int IList.Add(object value)
        {
            return Add(value);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, value);
        }

        void IList.Remove(object value)
        {
            Remove(value);
        }

        void IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        void IList.Clear()
        {
            Clear();
        }

        private void Attach(object item)
        {
            var richItem = item as RichListBoxItem;
            if (richItem == null)
                return;
            richItem.Owner = m_ListBox;
            var caption = richItem as OutlookStyleRichListBoxCaptionItem;
            if (caption != null && caption.IsGroupOpen)
                caption.ShowSubItems();
        }

        private void Detach(object item)
        {
            var richItem = item as RichListBoxItem;
            if (richItem == null)
                return;
            var caption = richItem as OutlookStyleRichListBoxCaptionItem;
            if (caption != null)
                caption.HideSubItems();
            // An item placed by an open caption is struck from that caption's shown list, so a
            // later CloseGroup won't try to remove it again.
            if (richItem.ShownBy != null)
            {
                richItem.ShownBy.ForgetShownSubItem(richItem);
                richItem.ShownBy = null;
            }
            richItem.Owner = null;
        }
    }

    public abstract partial class RichListBoxItem
    {
        private Font m_Font;
        private bool m_Selected;
        private IList<IRichListBoxItem> m_SubItems = new List<IRichListBoxItem>();

        /// <summary>The font of the item's text (null: the list box's).</summary>
        public Font Font
        {
            get { return m_Font; }
            set
            {
                if (m_Font == value)
                    return;
                m_Font = value;
                OnFontChanged(EventArgs.Empty);
                Invalidate();
            }
        }

        /// <summary>The color of the item's text (empty: the list box's).</summary>
        public Color ForeColor { get; set; }

        /// <summary>The items below this one (a caption shows them while its group is open).</summary>
        public IList<IRichListBoxItem> SubItems
        {
            get { return m_SubItems; }
            set { m_SubItems = value ?? new List<IRichListBoxItem>(); }
        }

        /// <summary>Whether the item is drawn as selected (the list box's selection is the owner's to follow).</summary>
        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                if (m_Selected == value)
                    return;
                m_Selected = value;
                OnSelectedChanged(new RichListBoxItemEventArgs(this, null));
            }
        }

        /// <summary>Whether a double click on the item goes to its own click handling (<see cref="MouseClick"/>).</summary>
        public bool SpecialDoubleClickSupport { get; set; }

        /// <summary>Raised for each mouse action on the item or its controls (after the item handled it).</summary>
        public event EventHandler<RichListBoxItemEventArgs> ButtonClicked;

        /// <summary>The caption whose open group shows the item in the list box (null otherwise).</summary>
        internal OutlookStyleRichListBoxCaptionItem ShownBy { get; set; }

        internal void RaiseKeyAction(RichListBoxItemKeyEventArgs e)
        {
            OnKeyAction(e);
        }

        internal void RaiseFontChanged(EventArgs e)
        {
            OnFontChanged(e);
        }

        private void RaiseButtonClicked(RichListBoxItemEventArgs e)
        {
            ButtonClicked?.Invoke(this, e);
        }
    }

    public partial class OutlookStyleRichListBoxCaptionItem
    {
        private bool m_IsGroupOpen;
        /// <summary>
        /// The sub-items this caption inserted into its owner's list, in list order. HideSubItems
        /// removes exactly these, and ShownDescendantCount counts through them.
        /// </summary>
        private readonly List<RichListBoxItem> m_ShownSubItems = new List<RichListBoxItem>();

        /// <summary>A caption whose group is closed.</summary>
        public OutlookStyleRichListBoxCaptionItem()
        {
        }

        /// <summary>A caption whose group is open or closed.</summary>
        public OutlookStyleRichListBoxCaptionItem(bool isGroupOpen)
        {
            // Only the flag is set here. The sub-items appear once the caption is added to a list
            // box, whose Attach shows an open caption's group.
            m_IsGroupOpen = isGroupOpen;
        }

        /// <summary>Whether the caption's sub-items show below it; setting it opens or closes the group.</summary>
        public bool IsGroupOpen
        {
            get { return m_IsGroupOpen; }
            set
            {
                if (value)
                    OpenGroup();
                else
                    CloseGroup();
            }
        }

        /// <summary>Opens the group: the sub-items not shown yet are put below the caption, in their order.</summary>
        public void OpenGroup()
        {
            // Taken before the flag changes, so OnIsGroupOpenChanged runs only on a real change,
            // while the sub-items are shown on every call.
            bool changed = !m_IsGroupOpen;
            m_IsGroupOpen = true;
            ShowSubItems();
            if (changed)
                OnIsGroupOpenChanged(EventArgs.Empty);
            Invalidate();
        }

        /// <summary>Closes the group: the sub-items shown below the caption are taken out of the list box.</summary>
        public void CloseGroup()
        {
            bool changed = m_IsGroupOpen;
            m_IsGroupOpen = false;
            HideSubItems();
            if (changed)
                OnIsGroupOpenChanged(EventArgs.Empty);
            Invalidate();
        }

        protected virtual void OnIsGroupOpenChanged(EventArgs e)
        {
        }

        /// <summary>A left mouse press on the caption itself opens or closes its group.</summary>
        protected override void OnItemClicked(RichListBoxItemEventArgs e)
        {
            // Only a first left press on the caption's body toggles. In a double click the first
            // press opens a closed group, and the second press, with Clicks of 2, leaves it open.
            if (e.Action == RichListBoxItemEventArgs.ActionType.MouseDown && e.Control == null
                && e.Mouse != null && e.Mouse.Button == MouseButtons.Left && e.Mouse.Clicks == 1)
            {
                IsGroupOpen = !IsGroupOpen;
            }
            base.OnItemClicked(e);
        }

        internal void ShowSubItems()
        {
            RichListBox owner = Owner;
            // Without an owner, or while the caption is not in its list, nothing is shown; the
            // open flag stays, and Attach shows the group later.
            if (owner == null)
                return;
            int index = owner.Items.IndexOf(this);
            if (index < 0)
                return;
            owner.BeginGroupUpdate();
            try
            {
                int next = index + 1;
                // Runs over a copy, so SubItems may change during the inserts without breaking the
                // loop; sub-items that are not RichListBoxItem objects are skipped.
                foreach (IRichListBoxItem subItem in new List<IRichListBoxItem>(SubItems))
                {
                    var item = subItem as RichListBoxItem;
                    if (item == null)
                        continue;
                    if (item.ShownBy == this)
                    {
                        int at = owner.Items.IndexOf(item);
                        if (at >= 0)
                        {
                            // An already shown sub-item stays where it is. next moves past it and
                            // past everything its own open group shows, so new sub-items keep
                            // their place in the order.
                            next = at + 1 + ShownDescendantCount(item);
                            continue;
                        }
                        ForgetShownSubItem(item);
                        item.ShownBy = null;
                    }
                    else if (item.Owner == owner && owner.Items.Contains(item))
                    {
                        continue;
                    }
                    // Inserting goes through the collection, so an open nested caption shows its
                    // own sub-items right after itself before this loop goes on.
                    owner.Items.Insert(next, item);
                    item.ShownBy = this;
                    m_ShownSubItems.Add(item);
                    // Skips the item and the rows its open group just added. With the caption at
                    // 3, sub-item A goes to 4 and an open caption B to 5, with its two shown items
                    // at 6 and 7; next is then 5 + 1 + 2 = 8.
                    next += 1 + ShownDescendantCount(item);
                }
            }
            finally
            {
                owner.EndGroupUpdate();
            }
        }

        internal void HideSubItems()
        {
            if (m_ShownSubItems.Count == 0)
                return;
            RichListBox owner = Owner;
            var shown = m_ShownSubItems.ToArray();
            m_ShownSubItems.Clear();
            if (owner != null)
                owner.BeginGroupUpdate();
            try
            {
                foreach (var item in shown)
                {
                    // ShownBy is cleared before Remove, so the collection's Detach does not look
                    // this caption up again. A removed caption still hides its own nested group
                    // there.
                    item.ShownBy = null;
                    if (owner != null)
                        owner.Items.Remove(item);
                }
            }
            finally
            {
                if (owner != null)
                    owner.EndGroupUpdate();
            }
        }

        internal void ForgetShownSubItem(RichListBoxItem item)
        {
            m_ShownSubItems.Remove(item);
        }

        internal void ForgetShownSubItems()
        {
            m_ShownSubItems.Clear();
        }

        private static int ShownDescendantCount(RichListBoxItem item)
        {
            var caption = item as OutlookStyleRichListBoxCaptionItem;
            if (caption == null)
                return 0;
            int count = 0;
            // Each shown sub-item counts once, plus everything its own open group shows,
            // recursively; an item that is not a caption counts 0.
            foreach (var shown in caption.m_ShownSubItems)
                count += 1 + ShownDescendantCount(shown);
            return count;
        }

        /// <summary>Draws the group's state (an arrow pointing right while closed, down while open), the image and the text.</summary>
        protected override void DrawItemForeground(DrawItemEventArgs e)
        {
            Font font = Font ?? e.Font ?? Control.DefaultFont;
            bool selected = Selected || (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Color fore = selected ? SystemColors.HighlightText
                : !ForeColor.IsEmpty ? ForeColor
                : (Owner != null ? Owner.ForeColor : SystemColors.WindowText);
            // The arrow size grows with the font but is at least 4: a font 20 pixels high gives 5,
            // and one 12 high gives 4.
            int arrow = Math.Max(4, font.Height / 4);
            int x = e.Bounds.Left + LeftMargin;
            int middle = e.Bounds.Top + e.Bounds.Height / 2;
            Point[] points = m_IsGroupOpen
                ? new[] { new Point(x, middle - arrow / 2), new Point(x + 2 * arrow, middle - arrow / 2), new Point(x + arrow, middle + arrow / 2 + 1) }
                : new[] { new Point(x + arrow / 2, middle - arrow), new Point(x + arrow / 2, middle + arrow), new Point(x + arrow / 2 + arrow, middle) };
            using (var brush = new SolidBrush(fore))
                e.Graphics.FillPolygon(brush, points);
            // Both arrow shapes take the same 2 * arrow of width, so the image and text stay put
            // when the group opens or closes.
            x += 2 * arrow + Padding;
            if (Image != null)
            {
                int top = e.Bounds.Top + (e.Bounds.Height - Image.Height) / 2;
                e.Graphics.DrawImage(Image, x, top, Image.Width, Image.Height);
                // Kept relative to the item's bounds, like the mouse coordinates the item
                // receives; it is empty when there is no image.
                RecentImageLocation = new Rectangle(x - e.Bounds.Left, top - e.Bounds.Top, Image.Width, Image.Height);
                x += Image.Width + Padding;
            }
            else
            {
                RecentImageLocation = Rectangle.Empty;
            }
            DrawItemText(e, Text, x, e.Bounds.Top + (e.Bounds.Height - font.Height) / 2);
        }
    }
}
