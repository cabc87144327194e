using System;
using System.Collections.Generic;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon
{
    /// <summary>
    /// An item in the ribbon. Holds on to a tab group and a collection of tab items.
    /// </summary>
    [System.CLSCompliant(false)]
    public class RibbonItem : IRibbonItem
    {
        private ToolStripTabGroup m_Group;
        private IList<ToolStripTabItem> m_TabItems;
        /// <summary>
        /// This is Context unless a constructor that takes a type is used. Only a selected
        /// Permanent item stops ActivateRibbonTabItem from changing the tab.
        /// </summary>
        private RibbonItemType m_Type = RibbonItemType.Context;

        /// <summary>
        /// Construct an item in the ribbon.
        /// </summary>
        /// <param name="group">Tab group. Can be null.</param>
        /// <param name="tabItems">One or more tabs in this group.</param>
        /// <param name="type">Type of this ribbon item.</param>
        public RibbonItem(ToolStripTabGroup group, IList<ToolStripTabItem> tabItems,
            RibbonItemType type)
        {
            m_Group = group;
            // The list is stored as given, not copied, so changes the caller makes to it show
            // through TabItems.
            m_TabItems = tabItems;
            m_Type = type;
        }

        /// <summary>
        /// Construct an item in the ribbon.
        /// </summary>
        /// <param name="group">Tab group. Can be null.</param>
        /// <param name="tabItems">One or more tabs in this group.</param>
        public RibbonItem(ToolStripTabGroup group, IList<ToolStripTabItem> tabItems)
        {
            m_Group = group;
            m_TabItems = tabItems;
        }

        /// <summary>
        /// Construct an item in the ribbon.
        /// </summary>
        /// <param name="group">Tab group. Can be null.</param>
        /// <param name="tabItem">The tab in this group.</param>
        /// <param name="type">Type of this ribbon item.</param>
        public RibbonItem(ToolStripTabGroup group, ToolStripTabItem tabItem, 
            RibbonItemType type)
        {
            m_Group = group;
            // The single-tab overloads wrap the tab in a new list of one.
            List<ToolStripTabItem> items = new List<ToolStripTabItem>();
            items.Add(tabItem);
            m_TabItems = items;
            m_Type = type;
        }

        /// <summary>
        /// Construct an item in the ribbon.
        /// </summary>
        /// <param name="group">Tab group. Can be null.</param>
        /// <param name="tabItem">The tab in this group.</param>
        public RibbonItem(ToolStripTabGroup group, ToolStripTabItem tabItem)
        {
            m_Group = group;
            List<ToolStripTabItem> items = new List<ToolStripTabItem>();
            items.Add(tabItem);
            m_TabItems = items;
        }

        /// <summary>
        /// Construct an item in the ribbon.
        /// </summary>
        /// <param name="tabItem">The tab in this group.</param>
        /// <param name="type">Type of this ribbon item.</param>
        public RibbonItem(ToolStripTabItem tabItem, RibbonItemType type)
        {
            // With no group, the manager adds the tab to the header without assigning it to a tab
            // group.
            m_Group = null;
            List<ToolStripTabItem> items = new List<ToolStripTabItem>();
            items.Add(tabItem);
            m_TabItems = items;
            m_Type = type;
        }

        /// <summary>
        /// Construct an item in the ribbon.
        /// </summary>
        /// <param name="tabItem">The tab in this group.</param>
        public RibbonItem(ToolStripTabItem tabItem)
        {
            m_Group = null;
            List<ToolStripTabItem> items = new List<ToolStripTabItem>();
            items.Add(tabItem);
            m_TabItems = items;
        }

        #region IRibbonItem Members

        /// <summary>
        /// The tab group.
        /// </summary>
        public ToolStripTabGroup Group
        {
            get { return m_Group; }
        }

        /// <summary>
        /// The tabs in this group.
        /// </summary>
        public IList<ToolStripTabItem> TabItems
        {
            // The manager reads this list when adding, removing and looking up tabs. Changing its
            // contents after the item is shown changes which tabs a later removal detaches.
            get { return m_TabItems; }
        }

        /// <summary>
        /// Type of this ribbon item.
        /// </summary>
        public RibbonItemType RibbonItemType
        {
            get { return m_Type; }
        }
        #endregion
    }
}
