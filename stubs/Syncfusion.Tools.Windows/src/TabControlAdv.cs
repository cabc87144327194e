// Stand-in for Syncfusion.Windows.Forms.Tools.TabControlAdv, TabPageAdv and ContextMenuStripEx
// (Syncfusion.Tools.Windows): themed tab control, tab page and context menu. Here the plain Windows Forms
// controls; the theme settings are kept but draw nothing of their own.
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class TabControlAdv : TabControl, ISupportInitialize
    {
        public bool ThemesEnabled { get; set; }

        public bool FocusOnTabClick { get; set; } = true;

        /// <summary>The renderer type of the tabs (kept as set).</summary>
        public Type TabStyle { get; set; }

        public Color TabPanelBackColor { get; set; }

        public Office2007Theme Office2007ColorScheme { get; set; }

        public BorderStyle BorderStyle { get; set; }

        public bool BorderVisible { get; set; }

        public int BorderWidth { get; set; }

        public Color InactiveTabColor { get; set; }

        public Color FixedSingleBorderColor { get; set; }

        /// <summary>Whether the user may drag the tabs into another order (kept as set).</summary>
        public bool UserMoveTabs { get; set; }

        /// <summary>Raised when a tab page moved to another position.</summary>
        public event EventHandler TabsOrderChanged;

        private TabPageAdvCollection m_TabPages;

        /// <summary>The pages of the control, as TabPageAdv (null for a page of another kind).</summary>
        public new TabPageAdvCollection TabPages
        {
            get { return m_TabPages ?? (m_TabPages = new TabPageAdvCollection(this)); }
        }

        internal void RaiseTabsOrderChanged()
        {
            TabsOrderChanged?.Invoke(this, EventArgs.Empty);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>The pages of a TabControlAdv.</summary>
    public class TabPageAdvCollection : TabControl.TabPageCollection
    {
        private readonly TabControlAdv m_Owner;

        public TabPageAdvCollection(TabControlAdv owner)
            : base(owner)
        {
            m_Owner = owner;
        }

        public new TabPageAdv this[int index]
        {
            get { return base[index] as TabPageAdv; }
        }

        /// <summary>Moves the page at the index to the new index (the selection stays on it).</summary>
        public void MoveTabPage(int index, int newIndex)
        {
            if (index == newIndex || index < 0 || index >= Count || newIndex < 0 || newIndex >= Count)
                return;
            TabPage page = base[index];
            bool selected = m_Owner.SelectedTab == page;
            RemoveAt(index);
            Insert(newIndex, page);
            if (selected)
                m_Owner.SelectedTab = page;
            m_Owner.RaiseTabsOrderChanged();
        }
    }

    public class TabPageAdv : TabPage
    {
        public TabPageAdv()
        {
        }

        public TabPageAdv(string text)
            : base(text)
        {
        }

        public Image Image { get; set; }

        public Size ImageSize { get; set; }

        public bool ShowCloseButton { get; set; }

        public bool ThemesEnabled { get; set; }

        /// <summary>Whether the page's tab is shown: a hidden page is taken out of its tab control and put back in its place when shown.</summary>
        public bool TabVisible
        {
            get { return m_Owner == null || Parent == m_Owner; }
            set
            {
                var owner = Parent as TabControl ?? m_Owner;
                if (owner == null)
                {
                    return;
                }
                m_Owner = owner;
                // The pages' order as the control has them, each hidden page after the one it followed
                // (pages added since are taken in): a page shown again goes back among the shown ones there.
                List<TabPage> order = s_Orders.GetValue(owner, control => new List<TabPage>());
                List<TabPage> pages = owner.TabPages.Cast<TabPage>().ToList();
                int at = 0;
                foreach (TabPage page in order)
                {
                    if (pages.Contains(page))
                        at = pages.IndexOf(page) + 1;
                    else if (!page.IsDisposed)
                        pages.Insert(at++, page);
                }
                order.Clear();
                order.AddRange(pages);
                TabPage selected = owner.SelectedTab;
                if (!value && Parent == owner)
                {
                    owner.TabPages.Remove(this);
                }
                else if (value && Parent != owner)
                {
                    int position = order.IndexOf(this);
                    int index = owner.TabPages.Cast<TabPage>().Count(page => order.IndexOf(page) < position);
                    owner.TabPages.Insert(index, this);
                }
                else
                {
                    return;
                }
                // The page the user saw stays selected and alone shown (the Forms control keeps the index, not
                // the page, when a tab goes in before it); when its own tab is hidden, the one the control chose.
                TabPage shown = selected != null && selected.Parent == owner ? selected : owner.SelectedTab;
                if (shown != null && owner.SelectedTab != shown)
                {
                    owner.SelectedTab = shown;
                }
                foreach (Control page in owner.TabPages)
                {
                    page.Visible = page == shown;
                }
            }
        }

        /// <summary>Shows the page's tab (TabVisible); which page shows its controls stays the tab control's choice.</summary>
        public new void Show()
        {
            TabVisible = true;
        }

        /// <summary>Hides the page's tab (TabVisible).</summary>
        public new void Hide()
        {
            TabVisible = false;
        }

        private static readonly ConditionalWeakTable<TabControl, List<TabPage>> s_Orders = new ConditionalWeakTable<TabControl, List<TabPage>>();
        private TabControl m_Owner;
    }

    /// <summary>Tab renderer of the Office 2007 look (a TabControlAdv.TabStyle value).</summary>
    public class TabRendererOffice2007
    {
    }

    /// <summary>Tab renderer of the Visual Studio 2008 look (a TabControlAdv.TabStyle value).</summary>
    public class TabRendererVS2008
    {
    }

    /// <summary>Tab renderer of the Visual Studio 2005 look (a TabControlAdv.TabStyle value).</summary>
    public class TabRendererWhidbey
    {
    }

    public class ContextMenuStripEx : ContextMenuStrip
    {
        public enum ContextMenuStyle
        {
            Default,
            Office2007,
            Metro,
            Office2010TaskBar,
        }

        public ContextMenuStyle Style { get; set; }

        public Color MetroColor { get; set; }

        public ContextMenuStripEx()
        {
        }

        public ContextMenuStripEx(IContainer container)
            : base(container)
        {
        }
    }
}
