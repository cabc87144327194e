// Stand-in for the pop-up menus of Syncfusion.Windows.Forms.Tools.XPMenus (Syncfusion.Tools.Windows): a
// parent bar item holding bar items, and the pop-up menu that shows a parent bar item's items. Here the
// pop-up menu shows them as a Windows Forms context menu strip; the look settings are kept but draw nothing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools.XPMenus
{
    /// <summary>A bar item that holds other bar items.</summary>
    public class ParentBarItem : BarItem
    {
        private readonly BarItems m_Items = new BarItems();

        public BarItems Items
        {
            get { return m_Items; }
        }

        /// <summary>The indices of the items that begin a group (a separator is shown before them).</summary>
        public System.Collections.Generic.List<int> SeparatorIndices { get; } = new System.Collections.Generic.List<int>();

        /// <summary>Begins a group at the item (a separator is shown before it).</summary>
        public void BeginGroupAt(BarItem item)
        {
            int index = m_Items.IndexOf(item);
            if (index >= 0 && !SeparatorIndices.Contains(index))
                SeparatorIndices.Add(index);
        }

        public Color MetroColor { get; set; }

        public bool ShowToolTipInPopUp { get; set; }

        public Office2007Theme Office2007Theme { get; set; }

        public VisualStyle Style { get; set; }
    }

    /// <summary>A pop-up menu of the items of its parent bar item.</summary>
    public class PopupMenu : Component
    {
        public PopupMenu()
        {
        }

        public PopupMenu(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public ParentBarItem ParentBarItem { get; set; }

        /// <summary>Raised before the menu shows; a handler may fill the items or cancel.</summary>
        public event CancelMouseEventHandler BeforePopup;

        /// <summary>Raises BeforePopup, then shows the menu unless a handler cancelled it.</summary>
        internal void ShowContextMenu(Control control, MouseEventArgs mouse)
        {
            var e = new CancelMouseEventArgs(mouse);
            BeforePopup?.Invoke(this, e);
            if (!e.Cancel)
                Show(control.PointToScreen(mouse.Location));
        }

        /// <summary>Shows the items at the screen point; a click runs the item.</summary>
        public void Show(Point location)
        {
            if (ParentBarItem == null)
                return;
            var menu = new ContextMenuStrip();
            for (int index = 0; index < ParentBarItem.Items.Count; index++)
            {
                BarItem item = ParentBarItem.Items[index];
                if (!item.Visible)
                    continue;
                if (ParentBarItem.SeparatorIndices.Contains(index) && menu.Items.Count > 0)
                    menu.Items.Add(new ToolStripSeparator());
                BarItem barItem = item;
                var menuItem = new ToolStripMenuItem(item.Text) { Enabled = item.Enabled, Checked = item.Checked };
                menuItem.Click += (sender, e) => barItem.PerformClick();
                menuItem.Paint += (sender, e) => barItem.RaiseAfterPopupItemPaint(new PopupItemPaintEventArgs(e.Graphics, e.ClipRectangle));
                menu.Items.Add(menuItem);
            }
            menu.Show(location);
        }
    }

    /// <summary>Shows a pop-up menu when a control is right-clicked.</summary>
    public class PopupMenusManager : Component
    {
        public PopupMenusManager()
        {
        }

        public PopupMenusManager(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public void SetXPContextMenu(Control control, PopupMenu menu)
        {
            control.MouseUp += (sender, e) =>
            {
                if (e.Button == MouseButtons.Right)
                    menu.ShowContextMenu(control, e);
            };
        }
    }

    public class CancelMouseEventArgs : CancelEventArgs
    {
        public CancelMouseEventArgs(MouseEventArgs mouse)
        {
            MouseEventArgs = mouse;
        }

        public MouseEventArgs MouseEventArgs { get; private set; }
    }

    public delegate void CancelMouseEventHandler(object sender, CancelMouseEventArgs e);

    /// <summary>Tells that a bar item's pop-up entry was painted.</summary>
    public class PopupItemPaintEventArgs : EventArgs
    {
        public PopupItemPaintEventArgs(Graphics graphics, Rectangle bounds)
        {
            Graphics = graphics;
            Bounds = bounds;
        }

        public Graphics Graphics { get; private set; }

        public Rectangle Bounds { get; private set; }
    }

    public delegate void PopupItemPaintEventHandler(object sender, PopupItemPaintEventArgs e);
}
