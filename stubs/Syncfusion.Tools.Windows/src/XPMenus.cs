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

        /// <summary>Shows the items at the screen point; a click runs the item.</summary>
        public void Show(Point location)
        {
            if (ParentBarItem == null)
                return;
            var menu = new ContextMenuStrip();
            foreach (BarItem item in ParentBarItem.Items)
            {
                if (!item.Visible)
                    continue;
                BarItem barItem = item;
                var menuItem = new ToolStripMenuItem(item.Text) { Enabled = item.Enabled, Checked = item.Checked };
                menuItem.Click += (sender, e) => barItem.PerformClick();
                menu.Items.Add(menuItem);
            }
            menu.Show(location);
        }
    }
}
