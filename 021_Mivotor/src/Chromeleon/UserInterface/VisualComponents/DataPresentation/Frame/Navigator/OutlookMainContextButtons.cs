/*
 * Shows the environment's categories as items in a Syncfusion GroupBar. Each item is tagged with
 * its category, and an optional filter of object type IDs decides which categories get an item.
 * Selection runs both ways: picking an item sets the environment's active category, and an
 * ActiveCategoryChanged notification selects the matching item. When a parent split container is
 * attached, the splitter distance and the bar's collapsed state are kept in step, and the last
 * expanded width is remembered. Changing the environment or the filter rebuilds all items, so the
 * selection and navigation-pane flags of the old items are not carried over.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Syncfusion.Windows.Forms.Tools;
    using Syncfusion.Windows.Forms.Tools.Events;

    /// <summary>
    /// OutlookBar with no default actions but SelectedCategory or CategoryFilter settings.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OutlookMainContextButtons : UserControl
    {
        #region Private Variables
        /// <summary>
        /// Source of categories and notifications; the Environment setter keeps the Notify handler
        /// attached only to the current instance.
        /// </summary>
        IDataPresentationEnvironment m_Environment;
        SplitContainerAdv m_ParentSplitContainer;
        /// <summary>
        /// Allowed category IDs; null allows every category, and an empty list is never stored.
        /// </summary>
        private List<string> m_CategoryFilter;
        /// <summary>
        /// Object type IDs of categories whose items sit in the navigation pane; stays null until
        /// set, or until a read finds an item in the pane.
        /// </summary>
        List<string> m_MinimizedCategories;

        /// <summary>
        /// Splitter distance restored when the bar expands; updated whenever the user drags the
        /// splitter to an expanded position.
        /// </summary>
        private int m_ExpandedWidth;
        /// <summary>
        /// Set by the first non-null SelectedCategory assignment; until then, item selections are
        /// not forwarded to the environment.
        /// </summary>
        bool m_CategorySelected;
#endregion Private Variables

        #region Public Properties
        public IDataPresentationEnvironment Environment
        {
            get { return m_Environment; }
            // Assigning the same instance returns early, so the handler is never subscribed twice;
            // any other change rebuilds the items from the new category list, or clears them for
            // null.
            set
            {
                if (m_Environment == value)
                    return;

                if (m_Environment != null)
                    m_Environment.Notify -= Environment_OnNotify;

                m_Environment = value;

                if (m_Environment != null)
                    m_Environment.Notify += Environment_OnNotify;

                CreateOutlookBarItems();
            }
        }
     
        internal Control NavigatorViewPane
        {
            get { return panelNavigationPane; }
        }

        public bool Collapsed
        {
            get { return groupBarMainNavigator.Collapsed; }
            set { groupBarMainNavigator.Collapsed = value; }
        }

       public SplitContainerAdv ParentSplitContainer
       {
           get { return m_ParentSplitContainer; }
           // Attaching forces horizontal orientation and a fixed Panel1. It takes the current
           // distance as the expanded width and sets Panel1's minimum size to the collapsed bar
           // width.
           set
           {
               if (m_ParentSplitContainer == value)
                   return;

               if (m_ParentSplitContainer != null)
                   m_ParentSplitContainer.SplitterMoved -= ParentSplitContainer_SplitterMoved;

               m_ParentSplitContainer = value;

               if (m_ParentSplitContainer != null)
               {
                   m_ParentSplitContainer.SplitterMoved += ParentSplitContainer_SplitterMoved;

                   if (m_ParentSplitContainer.Orientation != Orientation.Horizontal)
                       m_ParentSplitContainer.Orientation = Orientation.Horizontal;

                   m_ParentSplitContainer.FixedPanel = Syncfusion.Windows.Forms.Tools.Enums.FixedPanel.Panel1;
                   m_ExpandedWidth = m_ParentSplitContainer.SplitterDistance;
                   m_ParentSplitContainer.Panel1MinSize = groupBarMainNavigator.CollapsedWidth;
               }
           }
       }

        public int ExpandedWidth
        {
            get { return m_ExpandedWidth; }
            // The value is always stored. It is applied to the splitter at once only when a
            // container is attached and the bar is expanded; otherwise StateChanged uses it on the
            // next expand.
            set 
            {
                m_ExpandedWidth = value;

                if (ParentSplitContainer == null)
                    return;

                if (!groupBarMainNavigator.Collapsed)
                {
                    if (ParentSplitContainer.SplitterDistance != m_ExpandedWidth)
                        ParentSplitContainer.SplitterDistance = m_ExpandedWidth;
                }
            }
        }

        internal IDataPresentationCategory SelectedCategory
        {
            get
            {
                if (Environment == null)
                    return null;

                int i = groupBarMainNavigator.SelectedItem;
                // An index outside the item range, such as -1 when nothing is selected, yields
                // null.
                if (i < 0 || i >= groupBarMainNavigator.GroupBarItems.Count)
                    return null;

                return groupBarMainNavigator.GroupBarItems[i].Tag as IDataPresentationCategory;
            }
            // Items are matched by ObjectTypeID rather than by reference, so a different category
            // instance with the same ID still selects its item. Null or an ID with no item clears
            // the selection, and null leaves m_CategorySelected unchanged.
            set
            {
                if (value == null)
                {
                    groupBarMainNavigator.SelectedItem = -1;
                    return;
                }

                m_CategorySelected = true;
                int n = groupBarMainNavigator.GroupBarItems.Count;
                String id = value.ObjectTypeID;

                for (int i = 0; i < n; i++)
                {
                    IDataPresentationCategory c = groupBarMainNavigator.GroupBarItems[i].Tag as IDataPresentationCategory;
                    if (c != null && c.ObjectTypeID == id)
                    {
                        groupBarMainNavigator.SelectedItem = i;
                        return;
                    }
                }

                groupBarMainNavigator.SelectedItem = -1;
            }
        }

        public IEnumerable<String> MinimizedCategories
        {
            // Reading syncs the stored list with the items. IDs of items now in the pane are
            // added, and IDs of items that left it are removed. IDs of categories with no item in
            // the bar are kept.
            get 
            {
                foreach (GroupBarItem item in groupBarMainNavigator.GroupBarItems)
                {
                    IDataPresentationCategory c = item.Tag as IDataPresentationCategory;
                    bool found = m_MinimizedCategories != null && m_MinimizedCategories.Contains(c.ObjectTypeID);

                    if (item.InNavigationPane && !found)
                    {
                        if (m_MinimizedCategories == null)
                            m_MinimizedCategories = new List<string>();
                        m_MinimizedCategories.Add(c.ObjectTypeID);
                    }
                    else if (!item.InNavigationPane)
                    {
                        if (found)
                            m_MinimizedCategories.Remove(c.ObjectTypeID);
                    }
                }

                return m_MinimizedCategories;
            }
            set 
            {
                if (value == null)
                {
                    m_MinimizedCategories = null;
                    return;
                }

                // The sequence is copied, and each item is moved into or out of the pane by
                // whether its ID is listed.
                m_MinimizedCategories = new List<string>(value);

                foreach (GroupBarItem item in groupBarMainNavigator.GroupBarItems)
                {
                    IDataPresentationCategory c = item.Tag as IDataPresentationCategory;
                    item.InNavigationPane = m_MinimizedCategories.Contains(c.ObjectTypeID);
                }
            }
        }
        #endregion

        public OutlookMainContextButtons()
        {
            InitializeComponent();

            // Environment is still null here, so the CreateOutlookBarItems call below only clears
            // the bar.
            groupBarMainNavigator.TextAlign = TextAlignment.Center;

            groupBarMainNavigator.CollapsedText = Frame.Properties.Resources.GroupBarCollapsedText;
            groupBarMainNavigator.MinimizeButtonToolTip = Frame.Properties.Resources.MinimizeButtonToolTip;
            groupBarMainNavigator.ExpandButtonToolTip = Frame.Properties.Resources.ExpandButtonToolTip;
            groupBarMainNavigator.NavigationPaneTooltip = Frame.Properties.Resources.NavigationPaneTooltip;

            CreateOutlookBarItems();
        }
        #region Private Methods

        private void CreateOutlookBarItems()
        {
            // Clearing comes before the null check, so removing the environment leaves an empty
            // bar.
            groupBarMainNavigator.GroupBarItems.Clear();
            groupBarMainNavigator.ShowChevron = false;

            if (Environment == null)
                return;

            foreach (IDataPresentationCategory category in Environment.Categories)
            {
                if (!IsCategoryAllowed(category.ObjectTypeID))
                    continue;

                GroupBarItem gbi = new GroupBarItem();
                gbi.Tag = category;
                // Every item shares the same panel as its client.
                gbi.Client = NavigatorViewPane;
                gbi.Text = category.Name;
                gbi.Icon = category.Icon;
                // Only items with an icon get padding.
                if (gbi.Icon != null)
                    gbi.Padding = 10;
                groupBarMainNavigator.GroupBarItems.Add(gbi);
            }
        }

        // We don't need to remember this in case we toggle from Small to Large, because the other categories
        // are hidden in large mode anyway. But we need a CategoryFilter to hide the behavior in Small mode
        // from other components.
        internal void SetSingleCategory(string categoryId)
        {
            // A null or empty ID removes the filter and shows all categories.
            if (string.IsNullOrEmpty(categoryId))
                m_CategoryFilter = null;
            else
            {
                m_CategoryFilter = new List<string>();
                m_CategoryFilter.Add(categoryId);
            }

            CreateOutlookBarItems();
        }

        internal void SetAllowedCategories(IEnumerable<string> categoryIds)
        {
            // Both null and an empty sequence remove the filter, so no IDs means all categories
            // rather than none.
            if (categoryIds == null)
                m_CategoryFilter = null;
            else
            {
                m_CategoryFilter = new List<string>(categoryIds);

                // New list may have zero items dependent on app layout version
                if (m_CategoryFilter.Count < 1)
                    m_CategoryFilter = null;
            }

            CreateOutlookBarItems();
        }
        private bool IsCategoryAllowed(string categoryId)
        {
            // Null list means: allow all
            if (m_CategoryFilter == null)
                return true;

            return m_CategoryFilter.Contains(categoryId);
        }
     
        #endregion

        #region Public Methods
        internal void HideNavigationPopup()
        {
            // Closes any popup the bar is showing.
            groupBarMainNavigator.HidePopup();
        }
        #endregion Public Methods

        #region EventHandlers
        private void Environment_OnNotify(object sender, FrameNotification.EventArgs e)
        {
            // A notification whose Tag is not a category makes SelectedCategory null, which clears
            // the selection.
            if (e.Notification.Type == FrameNotification.NotificationType.ActiveCategoryChanged)
            {
                IDataPresentationCategory cat = e.Notification.Tag as IDataPresentationCategory;
                SelectedCategory = cat;
            }
        }

        private void groupBarMainNavigator_GroupBarItemSelected(object sender, EventArgs e)
        {
            // Selections made before any category was assigned programmatically are ignored.
            if (Environment == null || !m_CategorySelected)
                return;

            // The category is read back through SelectedCategory, so an out-of-range selection
            // passes null to the environment.
            Environment.ActiveCategory = SelectedCategory;
        }

        private void groupBarMainNavigator_StateChanged(object sender, EventArgs e)
        {
            if (ParentSplitContainer == null)
                return;

            // Collapsing moves the splitter to the bar's collapsed width, and expanding moves it
            // back to the remembered width. Each value is compared before assignment, so the
            // splitter is only set when it differs.
            if (groupBarMainNavigator.Collapsed)
            {
                if (ParentSplitContainer.SplitterDistance != groupBarMainNavigator.CollapsedWidth)
                    ParentSplitContainer.SplitterDistance = groupBarMainNavigator.CollapsedWidth;
            }
            else
            {
                if (ParentSplitContainer.SplitterDistance != m_ExpandedWidth)
                    ParentSplitContainer.SplitterDistance = m_ExpandedWidth;
            }
        }

        private void ParentSplitContainer_SplitterMoved(object sender, SplitterMoveEventArgs e)
        {
            int dist = ParentSplitContainer.SplitterDistance;

            // Example: with a collapsed width of 30, a drag to 50 collapses the bar and snaps the
            // splitter to 30, while a drag to 60 or more becomes the new expanded width and
            // expands the bar. If snapping raises SplitterMoved again, the distance then equals
            // the collapsed width and no further assignment is made.
            if (dist < 2 * groupBarMainNavigator.CollapsedWidth)
            {
                if (!groupBarMainNavigator.Collapsed)
                    groupBarMainNavigator.Collapsed = true;

                if (ParentSplitContainer.SplitterDistance != groupBarMainNavigator.CollapsedWidth)
                    ParentSplitContainer.SplitterDistance = groupBarMainNavigator.CollapsedWidth;

            }
            else
            {
                m_ExpandedWidth = m_ParentSplitContainer.SplitterDistance;
                if (groupBarMainNavigator.Collapsed)
                    groupBarMainNavigator.Collapsed = false;
            }
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here before the base class runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutlookMainContextButtons));
            this.groupBarMainNavigator = new Syncfusion.Windows.Forms.Tools.GroupBar();
            this.panelNavigationPane = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.groupBarMainNavigator)).BeginInit();
            this.groupBarMainNavigator.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBarMainNavigator
            // 
            this.groupBarMainNavigator.AllowCollapse = true;
            this.groupBarMainNavigator.AllowDrop = true;
            this.groupBarMainNavigator.AnimatedSelection = false;
            this.groupBarMainNavigator.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.groupBarMainNavigator.Controls.Add(this.panelNavigationPane);
            resources.ApplyResources(this.groupBarMainNavigator, "groupBarMainNavigator");
            this.groupBarMainNavigator.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(77)))), ((int)(((byte)(140)))));
            this.groupBarMainNavigator.GroupBarItemCursor = System.Windows.Forms.Cursors.Hand;
            this.groupBarMainNavigator.Name = "groupBarMainNavigator";
            this.groupBarMainNavigator.Office2007Theme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.groupBarMainNavigator.PopupClientSize = new System.Drawing.Size(0, 0);
            this.groupBarMainNavigator.StackedMode = true;
            this.groupBarMainNavigator.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.groupBarMainNavigator.GroupBarItemSelected += new System.EventHandler(this.groupBarMainNavigator_GroupBarItemSelected);
            this.groupBarMainNavigator.StateChanged += new System.EventHandler(this.groupBarMainNavigator_StateChanged);
            // 
            // panelNavigationPane
            // 
            resources.ApplyResources(this.panelNavigationPane, "panelNavigationPane");
            this.panelNavigationPane.Name = "panelNavigationPane";
            // 
            // OutlookMainContextButtons
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBarMainNavigator);
            this.Name = "OutlookMainContextButtons";
            ((System.ComponentModel.ISupportInitialize)(this.groupBarMainNavigator)).EndInit();
            this.groupBarMainNavigator.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The navigator whose items, selection and collapsed state this control manages.
        /// </summary>
        private Syncfusion.Windows.Forms.Tools.GroupBar groupBarMainNavigator;
        /// <summary>
        /// The client panel shared by every item; exposed internally as NavigatorViewPane.
        /// </summary>
        private System.Windows.Forms.Panel panelNavigationPane;
    }
}
