using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow
{
    /// <summary>
    /// UserControl that is used to display the navigation pane in the detector
    /// or pump property windows.
    /// </summary>
    internal class PropertyDialogNavigator : UserControl
    {
        #region Subclasses

        /// <summary>
        /// NavigationItem wraps the given PropertyWindowContent so it can be
        /// added to the navigation pane with no information lost.
        /// </summary>
        public class NavigationItem
        {
            /// <summary>
            /// NavigationItem stores only the content and a page index. Text, Page and HelpTopicId
            /// are asked of the content on every read, so they always reflect what the content
            /// returns now.
            /// </summary>
            private IPropertyWindowContent m_PropertyWindowContent;
            private int m_PageIndex;

            /// <summary>
            /// Constructor for a NavigationItem
            /// </summary>
            public NavigationItem(IPropertyWindowContent propertyWindowContent,
                int pageIndex)
            {
                m_PropertyWindowContent = propertyWindowContent;
                m_PageIndex = pageIndex;
            }

            /// <summary>
            /// The wrapped IPropertyWindowContent.
            /// </summary>
            public IPropertyWindowContent PropertyWindowContent
            {
                get { return m_PropertyWindowContent; }
            }

            /// <summary>
            /// The page index.
            /// </summary>
            public int PageIndex
            {
                get { return m_PageIndex; }
            }

            /// <summary>
            /// The text used to display in the navigation pane.
            /// </summary>
            public string Text
            {
                get { return PropertyWindowContent.GetPageName(PageIndex); }
            }

            /// <summary>
            /// The page that corresponds to this navigation item.  This is the page
            /// that would get returned from the IpropertyWindowContent.GetPage(int).
            /// </summary>
            public Control Page
            {
                // Every read calls GetPage on the content. With PropertyWindowContent this builds
                // the page on the first read and records it as the last active page, so reading
                // Page is not free of side effects.
                get { return PropertyWindowContent.GetPage(PageIndex); }
            }

            /// <summary>
            /// Help topic id associted with the page if available. NoHelp otherwise.
            /// </summary>
            public HelpTopicId HelpTopicId
            {
                get 
                {
                    // Help is optional. Content that does not implement IPropertyWindowHelp gives
                    // NoHelp for every page.
                    IPropertyWindowHelp help =
                            m_PropertyWindowContent as IPropertyWindowHelp;
                    if (help != null)
                    {
                        return help.GetHelpTopicId(PageIndex);
                    }
                    return HelpTopicId.None;
                }
            }

            /// <summary>
            /// The navigation list shows items by their string form, so this is what supplies the
            /// visible page name.
            /// </summary>
            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// Used to notify listeners that the selected index has changed.
        /// </summary>
        public class NavigationEventArgs : EventArgs
        {
            private NavigationItem m_NavigationItem;

            /// <summary>
            /// The NavigationItem that is selected.
            /// </summary>
            public NavigationItem NavigationItem
            {
                get { return m_NavigationItem; }
            }

            /// <summary>
            /// Default constructor for a NavigationEventArgs.  
            /// </summary>
            public NavigationEventArgs()
            {
                m_NavigationItem = null;
            }

            /// <summary>
            /// Constructor for a NavigationEventArgs.  
            /// </summary>
            /// <param name="navigationItem">
            /// The NavigationItem that is selected.
            /// </param>
            public NavigationEventArgs(NavigationItem navigationItem)
            {
                m_NavigationItem = navigationItem;
            }
        }
        #endregion
        #region Delegates
        private EventHandler<NavigationEventArgs> m_SelectedItemChanged;

        /// <summary>
        /// Invoked when the selected index changes.
        /// </summary>
        public event EventHandler<NavigationEventArgs> SelectedItemChanged
        {
            add { m_SelectedItemChanged += value; }
            remove { m_SelectedItemChanged -= value; }
        }
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor for a <see cref="PropertyDialogNavigator"/>
        /// </summary>
        public PropertyDialogNavigator()
        {
            InitializeComponent();
            // Passing null yields an empty list, so m_Items is never null after construction.
            // SelectedPageIndex and MeasureHorizontalExtension depend on that.
            Items = null;
            // Every selection change in the list, including one made from code, is raised again as
            // SelectedItemChanged. The item it carries may be null.
            listBoxNavigator.SelectedIndexChanged +=
                new EventHandler(listBoxNavigator_SelectedIndexChanged);
            // set itemHeight to 2 times more than height of font, due to the
            // samples device manager add-in. CDS-44233
            float fHeight = listBoxNavigator.Font.Height;
            // Rows are twice the font height, truncated to whole pixels. For example, a 13-pixel
            // font gives 26-pixel rows.
            listBoxNavigator.ItemHeight = (int)(fHeight * 2);
        }
        #endregion
        #region Properties
        /// <summary>
        /// The currently selected item.
        /// </summary>
        public NavigationItem SelectedItem
        {
            get { return listBoxNavigator.SelectedItem as NavigationItem; }
        }

        /// <summary>
        /// The items that are displayed in the navigation pane.
        /// </summary>
        public IList<NavigationItem> Items
        {
            get { return m_Items; }
            set 
            {
                if (value == null)
                {                    
                    m_Items = new List<PropertyDialogNavigator.NavigationItem>();
                }
                else
                {
                    // The caller's list is copied, so later changes to it do not affect m_Items or
                    // the rows shown.
                    m_Items =
                        new List<PropertyDialogNavigator.NavigationItem>(value);
                }

                // Rebuilding the rows drops the current selection. Callers select again through
                // SelectedPageIndex.
                listBoxNavigator.Items.Clear();
                foreach (NavigationItem item in m_Items)
                {
                    listBoxNavigator.Items.Add(item);
                }

                MeasureHorizontalExtension();
            }
        }

        /// <summary>
        /// The Page index of the currently selected item.  Also used to set
        /// the currently selected item.  If the selected Page is not found then
        /// the listbox is deselected.
        /// </summary>
        public int SelectedPageIndex
        {
            get
            {
                // With no items loaded, the getter returns the value last given to the setter, or
                // -1 if none was given.
                if (m_Items.Count == 0)
                {
                    // return the intermediate select index
                    return m_SelectedIndex;
                }

                NavigationItem item = SelectedItem;
                if (item == null)
                {
                    // -1 means items exist but none is selected.
                    return -1;
                }

                return item.PageIndex;
            }
            set
            {
                // Matching is by PageIndex, not by position in the list. If several items share a
                // page index, the first one wins.
                foreach (NavigationItem item in m_Items)
                {
                    if (item.PageIndex == value)
                    {
                        listBoxNavigator.SelectedItem = item;
                        return;
                    }
                }
                
                // An index that matches no item is remembered for the empty-list case above, and
                // the list is deselected.
                m_SelectedIndex = value;
                listBoxNavigator.SelectedItem = null;
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Invokes the SelectedItemChanged delegate.
        /// </summary>
        /// <param name="e"></param>
        protected void OnSelectedItemChanged(NavigationEventArgs e)
        {
            if (m_SelectedItemChanged != null)
            {
                m_SelectedItemChanged(this, e);
            }
        }
        #endregion
        #region Helper methods

        #region Event handler for listBoxNavigtor
        /// <summary>
        /// Event handler for the SelectedIndexChanged event for the
        /// listBoxNavigator.
        /// </summary>
        /// <param name="sender">
        /// Always the listBoxNavigator.
        /// </param>
        /// <param name="e">
        /// not used.
        /// </param>
        private void listBoxNavigator_SelectedIndexChanged(object sender,
            EventArgs e)
        {
            OnSelectedItemChanged(new NavigationEventArgs(SelectedItem));
        }
        #endregion

        #region Horizontal Extension measurement
        /// <summary>
        /// Determines the width in pixels that that the list box should be able
        /// to use to display the names of the navigation pages.  The widest
        /// possible item determines the size of the list box.
        /// </summary>
        private void MeasureHorizontalExtension()
        {
            // CreateGraphics fails on a disposed control, so measuring stops here.
            if (IsDisposed)
            {
                return;
            }

            // The Graphics object from CreateGraphics holds a device context, and the using block
            // releases it.
            using (Graphics g = CreateGraphics())
            {
                // Reset the horizontal extent to zero so it is recalculated
                // when new nav items come in.
                listBoxNavigator.HorizontalExtent = 0;

                foreach (NavigationItem item in m_Items)
                {
                    // The extent ends up as the width of the widest name, truncated. For example,
                    // widths of 80.6 and 112.3 give 112.
                    SizeF size = g.MeasureString(item.Text, listBoxNavigator.Font);
                    if (size.Width > listBoxNavigator.HorizontalExtent)
                    {
                        listBoxNavigator.HorizontalExtent = (int)size.Width;
                    }
                }
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #endregion
        #region Component Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogNavigator));
            this.listBoxNavigator = new ListBoxAdv();
            this.SuspendLayout();
            // 
            // listBoxNavigator
            // 
            resources.ApplyResources(this.listBoxNavigator, "listBoxNavigator");
            this.listBoxNavigator.Name = "listBoxNavigator";
            this.listBoxNavigator.Office2007ColorSchema =
                (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            this.listBoxNavigator.Style = (Syncfusion.Windows.Forms.VisualStyle)4;
            // 
            // PropertyDialogNavigator
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.listBoxNavigator);
            this.Name = "PropertyDialogNavigator";
            this.ResumeLayout(false);
        }
        #endregion
        #region Data
        private System.ComponentModel.IContainer components;

        private ListBoxAdv listBoxNavigator;

        private List<NavigationItem> m_Items;
        private int m_SelectedIndex = -1;

        #endregion
    }
}
