// Stand-in for Syncfusion.Windows.Forms.Tools.TabControlAdv, TabPageAdv and ContextMenuStripEx
// (Syncfusion.Tools.Windows): themed tab control, tab page and context menu. Here the plain Windows Forms
// controls; the theme settings are kept but draw nothing of their own.
using System;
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

        /// <summary>The pages in their order, those whose tab is hidden (TabVisible) among them; the Forms control holds the shown ones.</summary>
        internal readonly List<TabPage> Pages = new List<TabPage>();

        /// <summary>The pages of the control, as TabPageAdv (null for a page of another kind), shown or not.</summary>
        public new TabPageAdvCollection TabPages
        {
            get { return m_TabPages ?? (m_TabPages = new TabPageAdvCollection(this)); }
        }

        /// <summary>The index of the selected page among all the pages (a page whose tab is hidden is not selected).</summary>
        public new int SelectedIndex
        {
            get { return Pages.IndexOf(SelectedTab); }
            set { SelectedTab = value < 0 ? null : Pages[value]; }
        }

        /// <summary>The selected page (a page whose tab is hidden is not selected).</summary>
        public new TabPage SelectedTab
        {
            get { return base.SelectedTab; }
            set
            {
                if (value == null || value.Parent == this)
                    base.SelectedTab = value;
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            var page = e.Control as TabPage;
            if (page != null && !Pages.Contains(page))
                Pages.Add(page);
            base.OnControlAdded(e);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            var page = e.Control as TabPageAdv;
            if (page == null || page.TabVisible)
                Pages.Remove(e.Control as TabPage);
            base.OnControlRemoved(e);
        }

        /// <summary>Shows a page of the control again: its tab goes in among the shown ones where the page is among all.</summary>
        internal void ShowTab(TabPage page)
        {
            base.TabPages.Insert(Pages.TakeWhile(other => other != page).Count(other => other.Parent == this), page);
        }

        /// <summary>Hides the tab of a page of the control (the page stays among its pages).</summary>
        internal void HideTab(TabPage page)
        {
            base.TabPages.Remove(page);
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

    /// <summary>The pages of a TabControlAdv, those whose tab is hidden among them in their place.</summary>
    public class TabPageAdvCollection : TabControl.TabPageCollection, System.Collections.IEnumerable
    {
        private readonly TabControlAdv m_Owner;

        public TabPageAdvCollection(TabControlAdv owner)
            : base(owner)
        {
            m_Owner = owner;
        }

        public new int Count
        {
            get { return m_Owner.Pages.Count; }
        }

        public new TabPageAdv this[int index]
        {
            get { return m_Owner.Pages[index] as TabPageAdv; }
        }

        public new bool Contains(TabPage page)
        {
            return m_Owner.Pages.Contains(page);
        }

        public new int IndexOf(TabPage page)
        {
            return m_Owner.Pages.IndexOf(page);
        }

        public new void Add(TabPage page)
        {
            Insert(Count, page);
        }

        public new void Insert(int index, TabPage page)
        {
            m_Owner.Pages.Insert(index, page);
            var adv = page as TabPageAdv;
            if (adv == null || adv.TabVisible)
                m_Owner.ShowTab(page);
        }

        public new void Remove(TabPage page)
        {
            m_Owner.Pages.Remove(page);
            if (page.Parent == m_Owner)
                m_Owner.HideTab(page);
        }

        public new void RemoveAt(int index)
        {
            Remove(m_Owner.Pages[index]);
        }

        public new void Clear()
        {
            m_Owner.Pages.Clear();
            base.Clear();
        }

        public new System.Collections.IEnumerator GetEnumerator()
        {
            return m_Owner.Pages.ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Moves the page at the index to the new index (the selection stays on it).</summary>
        public void MoveTabPage(int index, int newIndex)
        {
            if (index == newIndex || index < 0 || index >= Count || newIndex < 0 || newIndex >= Count)
                return;
            TabPage page = m_Owner.Pages[index];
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

        /// <summary>Whether the page's tab is shown: a hidden page keeps its place among its tab control's pages, only its tab is taken out.</summary>
        public bool TabVisible
        {
            get { return !m_Hidden; }
            set
            {
                var owner = Parent as TabControlAdv ?? m_Owner;
                if (owner == null || !owner.Pages.Contains(this))
                {
                    return;
                }
                m_Owner = owner;
                m_Hidden = !value;
                TabPage selected = owner.SelectedTab;
                if (!value && Parent == owner)
                {
                    owner.HideTab(this);
                }
                else if (value && Parent != owner)
                {
                    owner.ShowTab(this);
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
                foreach (Control page in ((TabControl)owner).TabPages)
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

        private TabControlAdv m_Owner;
        private bool m_Hidden;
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
