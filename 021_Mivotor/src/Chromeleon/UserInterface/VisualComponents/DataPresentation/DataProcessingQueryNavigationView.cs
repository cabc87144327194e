namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation {
    using System;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
    using Mivotor.Common.Controls;

    /// <summary>Extended navigation UI for data processing</summary>
    internal partial class DataProcessingQueryNavigationView : UserControl, INavigationAction {

        #region private data

        /// <summary>Data presentation frame environment</summary>
        private IDataPresentationEnvironment m_Environment;
        /// <summary>Helper class to handle the DataPresentationContext</summary>
        private DataPresentationContextHelper m_ContextHelper;
        /// <summary>list of all items to be shown in the list box</summary>
        private System.Collections.Generic.List<NavigatorCaptionItem> m_Items;
        /// <summary>The list shown in the UI</summary>
        private RichListBox m_NavigationList;

        /// <summary>Navigator item containing channel information</summary>
        private ChannelNavigatorCaptionItem m_ChannelItem;
        /// <summary>Navigator item containing injection information</summary>
        private GroupedInjectionNavigatorCaptionItem m_InjectionItem;

        /// <summary>Navigator item containing presentation layout information</summary>
        private FileNavigatorCaptionItem m_PresentationLayoutItem;

        /// <summary>font used for the captions</summary>
        private System.Drawing.Font m_CaptionFont;
        /// <summary>font used for the items</summary>
        private System.Drawing.Font m_ItemFont;
        /// <summary>font used for emphesized items</summary>
        private System.Drawing.Font m_EmphasizedItemFont;

        /// <summary>font used for injection data from other file sources</summary>
        private System.Drawing.Font m_ExternalFileDataFont;
        #endregion

        /// <summary>Constructor</summary>
        /// <param name="environment">The environment</param>
        public DataProcessingQueryNavigationView(IDataPresentationEnvironment environment) {
            InitializeComponent();
            m_Environment = environment;
            m_NavigationList = new RichListBox();
            m_NavigationList.Dock = DockStyle.Fill;
            this.panelListArea.Controls.Add(m_NavigationList);
            // The other three fonts are derived from the control font, so all sections scale
            // together with it.
            m_ItemFont = this.Font;
            m_EmphasizedItemFont = OutlookStyleRichListBoxCaptionItem.MakeEmphasizedItemFontFromItemFont(m_ItemFont);
            m_CaptionFont = OutlookStyleRichListBoxCaptionItem.MakeCaptionFontFromItemFont(m_ItemFont);
            // This is a new font instance owned by this view, and it is released in Dispose.
            m_ExternalFileDataFont = new System.Drawing.Font(m_ItemFont, System.Drawing.FontStyle.Italic);
            // This must run after the fonts are created, because the navigator items are assigned
            // these fonts during initialization.
            InitFromEnvironment();
        }

        /// <summary>Public access to the environment</summary>
        public IDataPresentationEnvironment Environment {
            get { return m_Environment; }
        }

        /// <summary>Internal access to the context helper. Access this member only via this property to ensure that it is initialized
        /// correctly.</summary>
        private DataPresentationContextHelper ContextHelper {
            get {
                if (m_ContextHelper == null) {
                    // The context helper is created on first use, so it is never built before the
                    // environment is assigned in the constructor.
                    m_ContextHelper = new DataPresentationContextHelper(Environment.Context);
                }
                return m_ContextHelper;
            }
        }

        #region private methods

        /// <summary>Initializes from the environment</summary>
        private void InitFromEnvironment() {
            this.m_NavigationList.Items.Clear();

            // list only items specific to data processing
            m_Items = new System.Collections.Generic.List<NavigatorCaptionItem>();

            m_InjectionItem = new GroupedInjectionNavigatorCaptionItem(this.m_Environment, true, true);
            // For the injection section, the caption font is used as ItemFont, while the
            // individual injections use the plain item font through InjectionItemFont.
            m_InjectionItem.ItemFont = m_CaptionFont;
            m_InjectionItem.InjectionItemFont = m_ItemFont;
            m_InjectionItem.Font = m_CaptionFont;
            m_Items.Add(m_InjectionItem);

            m_ChannelItem = new ChannelNavigatorCaptionItem(this.m_Environment, true, true);
            m_ChannelItem.ItemFont = m_ItemFont;
            m_ChannelItem.EmphasizedItemFont = m_EmphasizedItemFont;
            m_ChannelItem.Font = m_CaptionFont;
            m_Items.Add(m_ChannelItem);

            m_PresentationLayoutItem = new FileNavigatorCaptionItem(this.m_Environment, FileNavigationMode.DataPresentationLayouts, true);
            m_PresentationLayoutItem.ItemFont = m_ItemFont;
            m_PresentationLayoutItem.EmphasizedItemFont = m_EmphasizedItemFont;
            m_PresentationLayoutItem.Font = m_CaptionFont;
            m_Items.Add(m_PresentationLayoutItem);

            InitializeAndAddAllItems();

            // The button is checked when grouping is active, which is the inverse of NoGrouping.
            toolStripButtonGroupingOnOff.Checked = !m_InjectionItem.NoGrouping;
            // Subscribing before the initial read means a later change to the group setting
            // updates the button as well.
            ContextHelper.Context.OnOtherDataObjectChanged += new System.EventHandler<OtherContextData.EventArgs>(Context_OnOtherDataObjectChanged);
            // A missing or differently typed context entry gives null here, which hides the
            // button.
            ShowGroupButton(ContextHelper.GetOtherData("InjectionNavigationGroup") as InjectionNavigationGroup);
        }

        /// <summary>Adds the items if specified initially as "Visible"</summary>
        private void InitializeAndAddAllItems() {
            foreach (NavigatorCaptionItem item in m_Items) {
                item.VisibleChanged += new EventHandler(Item_VisibleChanged);
                item.ItemSelected += new EventHandler<RichListBoxItemEventArgs>(Item_ItemSelected);
                // Items that start out invisible are left out of the list box; Item_VisibleChanged
                // inserts them when they appear.
                if (item.Visible) {
                    m_NavigationList.Items.Add(item);
                    item.IsGroupOpen = true;
                }

                // Only file navigator items take the font for data from other file sources.
                FileNavigatorCaptionItem fncItem = item as FileNavigatorCaptionItem;
                if (fncItem != null) {
                    fncItem.ExternalFileDataFont = m_ExternalFileDataFont;
                }
            }
        }

        /// <summary>
        /// Find a position to insert the specified item. It will be inserted before the first subsequent item in the list (which is also visible).
        /// If no subsequent item exists, this method returns -1 (to indicate the "Add" operation).
        /// </summary>
        /// <param name="item">item to insert</param>
        /// <returns>first subsequent item, or -1</returns>
        private int FindItemInsertPosition(NavigatorCaptionItem item) {
            // loop through the list of (internal) items and try to locate positions of subsequent items in the (external) list box items 
            int currentItem = m_Items.IndexOf(item);
            // An item not registered in m_Items has no defined order, so it is appended at the end
            // like an item with no visible successor.
            if (currentItem < 0) {
                return -1;
            }
            // The first item in m_Items always belongs at the top, so no successor search is
            // needed.
            if (currentItem == 0) {
                return 0;
            }

            NavigatorCaptionItem testItem = null;
            int listPosition = -1;
            // Only items after this one are searched; items before it stay above it because the
            // insert happens ahead of the first successor found.
            for (int pos = currentItem + 1; pos < m_Items.Count; pos++) {
                testItem = m_Items[pos];
                listPosition = m_NavigationList.Items.IndexOf(testItem);
                if (listPosition >= 0) {
                    return listPosition;
                }
            }

            return -1;
        }

        /// <summary>Displays the grouping button</summary>
        /// <param name="show">show attribute</param>
        private void ShowGroupButton(bool show) {
            this.toolStripButtonGroupingOnOff.Visible = show;
            // The whole toolstrip is hidden together with the button, so no empty strip is left at
            // the border.
            this.toolStrip1.Visible = show;
        }

        /// <summary>
        /// Update the visibility of the grouping button depending on the injection navigation group. It is shown only if there is
        /// an enabled grouping option. This is the case if the group is grouped by more than one group criterion.
        /// </summary>
        /// <param name="group">An injection navigation group</param>
        private void ShowGroupButton(InjectionNavigationGroup group) {
            if (group == null) {
                ShowGroupButton(false);
                return;
            }

            // The button is shown only when the group combines more than one grouping criterion;
            // otherwise toggling would have no effect.
            ShowGroupButton(group.IsGroupOfGroups);
        }

        #endregion

        #region events

        /// <summary>Is called when a navigation item's visibility has changed</summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void Item_VisibleChanged(object sender, EventArgs e) {
            NavigatorCaptionItem item = sender as NavigatorCaptionItem;
            if (item == null) {
                // should never happen
                return;
            }

            // update list box
            bool listContains = m_NavigationList.Items.Contains(item);
            // The handler may fire when the list box already matches the item's visibility;
            // returning here keeps an item from being added twice or removed when absent.
            if (listContains == item.Visible) {
                // no change - still synchronoized
                return;
            }

            if (item.Visible) {
                // Inserting before the next visible successor keeps the list box in the order of
                // m_Items, whatever order the sections become visible in. For example, with
                // m_Items [injection, channel, layout] and the list box holding [injection,
                // layout], a channel item that becomes visible is inserted at 1, ahead of the
                // layout item. A result of -1 means no visible successor exists, so the item is
                // appended.
                int insertPosition = FindItemInsertPosition(item);
                if (insertPosition < 0) {
                    // add (at the end)
                    m_NavigationList.Items.Add(item);
                } else {
                    // insert
                    m_NavigationList.Items.Insert(insertPosition, item);
                }
                // The group is opened only after the item is in the list box, matching the initial
                // setup in InitializeAndAddAllItems.
                item.IsGroupOpen = true;
            } else {
                // The group is closed before the item leaves the list box, so a hidden section
                // never keeps an open state.
                item.IsGroupOpen = false;
                m_NavigationList.Items.Remove(item);
            }
        }

        /// <summary>Is called when any navigation list item was selected - this method forwards this event to outer listeners</summary>
        /// <param name="sender">sender object (should always be <code>m_NavigationList</code>)</param>
        /// <param name="e">event argument containing the index of the item.</param>
        private void Item_ItemSelected(object sender, RichListBoxItemEventArgs e) {
            // The original event arguments are forwarded, but the sender becomes this view rather
            // than the caption item.
            OnNavigationActionPerformed(e);
        }

        /// <summary>Callback handler for grouping on/off</summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        private void toolStripButtonGroupingOnOff_Click(object sender, EventArgs e) {
            // The toggle flips the item's own state, and the check mark is then read back from it
            // so the two cannot drift apart.
            m_InjectionItem.NoGrouping = !m_InjectionItem.NoGrouping;
            this.toolStripButtonGroupingOnOff.Checked = !m_InjectionItem.NoGrouping;
        }

        /// <summary>Callback handler for context events</summary>
        /// <param name="sender">unused</param>
        /// <param name="e">event argument containing the changed context data</param>
        private void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e) {
            // This key must match the one used for the initial lookup in InitFromEnvironment.
            if (e.Id == "InjectionNavigationGroup") {
                InjectionNavigationGroup newGroup = null;
                // Null data, or data that is not an InjectionNavigationGroup, leaves newGroup
                // null, and the button is hidden.
                if (e.Data != null) {
                    newGroup = e.Data.DataObject as InjectionNavigationGroup;
                }
                ShowGroupButton(newGroup);
            }
        }
        #endregion

        #region INavigationAction implementation

        /// <summary>Event for navigation action</summary>
        private event EventHandler m_NavigationActionPerformed;

        /// <summary>Is called if a navigation action is performed</summary>
        /// <param name="e">Event argument</param>
        protected virtual void OnNavigationActionPerformed(EventArgs e) {
            // The handler field is null while no listener is attached.
            if (m_NavigationActionPerformed != null) {
                m_NavigationActionPerformed(this, e);
            }
        }

        /// <summary>Occurs if an action in the navigation list was performed.</summary>
        public event EventHandler NavigationActionPerformed {
            add { m_NavigationActionPerformed += value; }
            remove { m_NavigationActionPerformed -= value; }
        }

        #endregion

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // m_ItemFont is not disposed here because it is this.Font, which the control itself
            // owns; only the fonts created in the constructor are released.
            if (disposing) {
                if (m_EmphasizedItemFont != null) {
                    m_EmphasizedItemFont.Dispose();
                }

                if (m_CaptionFont != null) {
                    m_CaptionFont.Dispose();
                }

                if (m_ExternalFileDataFont != null) {
                    m_ExternalFileDataFont.Dispose();
                }

                if (m_InjectionItem != null) {
                    m_InjectionItem.Dispose();
                }

                if (m_ChannelItem != null) {
                    m_ChannelItem.Dispose();
                }

                if (m_PresentationLayoutItem != null) {
                    m_PresentationLayoutItem.Dispose();
                }

                if (m_ContextHelper != null) {
                    m_ContextHelper.Context.OnOtherDataObjectChanged -= new System.EventHandler<OtherContextData.EventArgs>(Context_OnOtherDataObjectChanged);
                }

                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
