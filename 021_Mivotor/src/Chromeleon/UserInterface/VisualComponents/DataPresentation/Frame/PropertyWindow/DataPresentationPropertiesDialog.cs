/*
 * Shows the pages of an IPropertyWindowContent in a modeless dialog. A navigator on the left of a
 * vertical split lists one entry per page, and the selected page's control fills the right panel.
 * Setting Content also casts it to ISimpleNavigator and IRandomAccessNavigator, whose change
 * events drive the previous/next buttons and the item combo box. When the user closes the dialog
 * it is only hidden, and only after validation passes. Event-broker notifications of bulk
 * component list changes hold back combo rebuilding until the matching completion event arrives.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;
using Mivotor.Common.EventBroker;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow
{
    internal class DataPresentationPropertiesDialog : Office2007Form, IDataPresentationPropertyWindow
    {
        #region Data

        /// <summary>
        /// Current content; while null, or when it has no pages, the empty placeholder is shown
        /// instead of pages.
        /// </summary>
        private IPropertyWindowContent m_Content;
        private SplitContainer m_MainSplitter;
        private PropertyDialogNavigator m_Navigator;
        private EmptyPropertyDialog m_EmptyPropertyDialog;
        /// <summary>
        /// Holds the same object as m_Content when the content implements the interface, otherwise
        /// null; handlers are attached only through the property setter.
        /// </summary>
        private ISimpleNavigator m_SimpleNavigator;
        private IRandomAccessNavigator m_RandomAccessNavigator;

        private readonly HelpManager m_HelpManger = new HelpManager();

        /// <summary>
        /// Resource title captured after InitializeComponent, kept so that UpdateTitle can append
        /// the source name without accumulating it.
        /// </summary>
        private string m_DefaultTitle;
        #endregion

        #region Properties

        public IPropertyWindowContent Content
        {
            get { return m_Content; }
            set
            {
                // Reassigning the same reference returns early, so it does not rebuild pages or
                // reset the selected page.
                if (m_Content == value) return;

                m_Content = value;
                // A content that does not implement a navigator interface yields null here, which
                // hides the matching toolbar controls.
                SimpleNavigator = m_Content as ISimpleNavigator;
                RandomAccessNavigator = m_Content as IRandomAccessNavigator;

                UpdateContent();
                // Runs after UpdateContent because the navigator items must exist before a page
                // index can be selected.
                SetLastActivePage();
            }
        }

        /// <summary>
        /// Restores the page the content last had active, or the first page when there is no
        /// content.
        /// </summary>
        void SetLastActivePage()
        {
            if (m_Content != null)
                Navigator.SelectedPageIndex = m_Content.LastActivePageIndex;
            else
                Navigator.SelectedPageIndex = 0;
        }


        public IRandomAccessNavigator RandomAccessNavigator
        {
            get { return m_RandomAccessNavigator; }
            set
            {
                if (value != m_RandomAccessNavigator)
                {
                    // Detaches from the previous navigator before replacing it so that its events
                    // no longer reach this dialog.
                    if (m_RandomAccessNavigator != null)
                    {
                        if (m_RandomAccessNavigator.Items != null)
                            m_RandomAccessNavigator.Items.ListChanged -= OnRandomAccessNavigatorListChanged;
                        m_RandomAccessNavigator.PropertyChanged -= OnRandomAccessNavigatorPropertyChanged;
                    }
                    m_RandomAccessNavigator = value;
                    // Controls are refreshed before subscribing, so this refresh never triggers
                    // the handlers attached below.
                    UpdateRandomAccessNavigationControls();
                    if (m_RandomAccessNavigator != null)
                    {
                        if (m_RandomAccessNavigator.Items != null)
                            m_RandomAccessNavigator.Items.ListChanged += OnRandomAccessNavigatorListChanged;

                        m_RandomAccessNavigator.PropertyChanged += OnRandomAccessNavigatorPropertyChanged;
                    }
                }
            }
        }

        public ISimpleNavigator SimpleNavigator
        {
            get { return m_SimpleNavigator; }
            set
            {
                if (value != m_SimpleNavigator)
                {
                    if (m_SimpleNavigator != null)
                        m_SimpleNavigator.PropertyChanged -= OnSimpleNavigatorPropertyChanged;

                    m_SimpleNavigator = value;
                    UpdateSimpleNavigationControls();

                    if (m_SimpleNavigator != null)
                        m_SimpleNavigator.PropertyChanged += OnSimpleNavigatorPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Created on first use and then reused for every empty state.
        /// </summary>
        public EmptyPropertyDialog EmptyPropertyDialog
        {
            get
            {
                if (m_EmptyPropertyDialog == null)
                    m_EmptyPropertyDialog = new EmptyPropertyDialog();

                return m_EmptyPropertyDialog;
            }
        }

        public SplitContainer MainSplitter
        {
            get { return m_MainSplitter; }
            set { m_MainSplitter = value; }
        }

        public PropertyDialogNavigator Navigator
        {
            get { return m_Navigator; }
            set { m_Navigator = value; }
        }

        /// <summary>
        /// Right panel of the splitter; page controls and the empty placeholder are hosted here one
        /// at a time.
        /// </summary>
        public Control ContentControl
        {
            get { return MainSplitter.Panel2; }
        }

        /// <summary>
        /// True between the ComponentListBulkChanging and ComponentListBulkChanged events for the
        /// navigator's own list; while set, ListChanged events do not rebuild the combo box.
        /// </summary>
        private bool IsBulkChangingComponentList { get; set; }
        #endregion

        #region Construction

        public DataPresentationPropertiesDialog()
        {
            InitializeComponent();

            //Create Main Splitter control
            MainSplitter = new SplitContainer();
            // m_PanelClientArea comes from InitializeComponent, so the splitter can only be added
            // after it has run.
            m_PanelClientArea.Controls.Add(MainSplitter);
            MainSplitter.Dock = DockStyle.Fill;
            MainSplitter.Orientation = Orientation.Vertical;
            MainSplitter.SplitterDistance = 125;

            //Create navigator
            Navigator = new PropertyDialogNavigator();
            MainSplitter.Panel1.Controls.Add(Navigator);
            Navigator.Dock = DockStyle.Fill;


            // Every selection change in the navigator swaps the page shown in ContentControl.
            Navigator.SelectedItemChanged += OnNavigatorSelectedItemChanged;

            m_DefaultTitle = Text;

            // Content is still null here, so this shows the empty placeholder and clears the
            // navigator.
            UpdateContent();
            Navigator.SelectedPageIndex = 0;

            // Registers the EventSubscription methods below with the broker; Dispose unregisters
            // them.
            EventInspector.Register(this);
        }
        #endregion

        #region Event helper methods

        /// <summary>
        /// Update the property window for the current content
        /// </summary>
        private void UpdateContent()
        {
            //hide all currently visible controls
            UserInterface.VisualComponents.DataPresentation.Frame.Utilities.Extensions.Hide(ContentControl.Controls);

            //remove all control from the content control
            ContentControl.Controls.Clear();

            UpdateTitle();

            //check for null content
            if (Content == null || Content.NumberOfPages < 1)
            {
                // No items means no page can be selected while the placeholder is displayed.
                Navigator.Items = null;

                //ok, lets display the empty page...
                ContentControl.Controls.Add(EmptyPropertyDialog);
                EmptyPropertyDialog.Dock = DockStyle.Fill;
                EmptyPropertyDialog.Show();
            }
            else if (Visible)
            {
                // Items are only rebuilt while the dialog is visible; OnVisibleChanged rebuilds
                // them when it is shown. For example, a content with 3 pages produces items for
                // indexes 0, 1 and 2.
                var newItems = new List<PropertyDialogNavigator.NavigationItem>();

                int numberOfPages = Content.NumberOfPages;
                for (int i = 0; i < numberOfPages; i++)
                {
                    newItems.Add(new PropertyDialogNavigator.NavigationItem(Content, i));
                }
                Navigator.Items = newItems;
            }
        }
        /// <summary>
        /// updates the title of the dialog
        /// </summary>
        private void UpdateTitle()
        {
            // With content the title is the default title, a space and the source name; without
            // content the plain default title is restored.
            if (Content != null)
                Text = string.Format("{0} {1}", m_DefaultTitle, Content.SourceName);
            else
                Text = m_DefaultTitle;
        }

        /// <summary>
        /// adds the list of supported rows to the toolstrip combo box and 
        /// sets the selected row
        /// </summary>
        private void ResetNavigationList()
        {
            // Rebuilds the combo box from scratch; callers must ensure RandomAccessNavigator is
            // not null.
            m_ComboBoxNav.Items.Clear();

            if (m_RandomAccessNavigator.Items != null)
            {
                // The SortedSet orders the item texts with the default string comparer and merges
                // duplicates; for example, items "B", "A", "B" become "A", "B".
                var itemSource = new SortedSet<string>(from object item in RandomAccessNavigator.Items.OfType<object>().SafeToList()
                                                       select item.ToString());

                m_ComboBoxNav.Items.AddRange(itemSource.ToArray());
            }

            // An empty list leaves the combo box disabled.
            m_ComboBoxNav.Enabled = m_ComboBoxNav.Items.Count > 0;
            // Reselects the entry matching the navigator's current id after the rebuild.
            SyncNavigationList();
        }
        /// <summary>
        /// sync the selected row that is choosen in the combobox 
        /// </summary>
        private void SyncNavigationList()
        {
            // Does nothing when the list is empty or the navigator has no current id.
            if (m_ComboBoxNav.Items.Count > 0 && !string.IsNullOrEmpty(RandomAccessNavigator.CurrentId))
            {
                int newIndex = m_ComboBoxNav.FindStringExact(RandomAccessNavigator.CurrentId);
                // FindStringExact returns -1 when the id is not listed, so the first entry is
                // chosen instead. Setting SelectedIndex raises OnMoveToItem, which can then move
                // the navigator to that entry.
                m_ComboBoxNav.SelectedIndex = Math.Max(newIndex, 0);
            }
        }

        /// <summary>
        /// update the status of the tool strip controls
        /// dealing with item navigation
        /// </summary>
        private void UpdateRandomAccessNavigationControls()
        {
            if (RandomAccessNavigator != null)
            {
                ResetNavigationList();
                m_ComboBoxNav.Visible = true;
            }
            else
            {
                m_ComboBoxNav.Visible = false;
            }
        }

        /// <summary>
        /// update the status of the tool strip controls
        /// dealing with page navigation
        /// </summary>
        private void UpdateSimpleNavigationControls()
        {
            if (SimpleNavigator != null)
            {
                m_ButtonNext.Visible = true;
                m_ButtonNext.Enabled = SimpleNavigator.CanMoveNext;
                m_ButtonNext.Image = SimpleNavigator.NextImage;
                // A text label is shown only when the navigator supplies no image; otherwise the
                // button shows the image alone.
                m_ButtonNext.Text = m_ButtonNext.Image == null
                                        ? Properties.Resources.Next
                                        : string.Empty;

                m_ButtonPrevious.Visible = true;
                m_ButtonPrevious.Enabled = SimpleNavigator.CanMovePrevious;
                m_ButtonPrevious.Image = SimpleNavigator.PreviousImage;
                m_ButtonPrevious.Text = m_ButtonPrevious.Image == null
                                        ? Properties.Resources.Previous
                                        : string.Empty;
            }
            else
            {
                m_ButtonNext.Visible = false;
                m_ButtonPrevious.Visible = false;
            }
        }

        /// <summary>
        /// Hides and removes the previous page before adding the new one; a null item or page
        /// leaves the panel empty.
        /// </summary>
        private void ShowPageOfNavigationItem(PropertyDialogNavigator.NavigationItem navigationItem)
        {
            //hide all currently visible controls
            UserInterface.VisualComponents.DataPresentation.Frame.Utilities.Extensions.Hide(ContentControl.Controls);

            //remove all controls from the content panel
            ContentControl.Controls.Clear();

            //add the selected page
            if (navigationItem != null && navigationItem.Page != null)
            {
                ContentControl.Controls.Add(navigationItem.Page);
                navigationItem.Page.Visible = true;
                navigationItem.Page.Dock = DockStyle.Fill;
                // Focus is set after docking so that keyboard input goes to the newly shown page.
                navigationItem.Page.Focus();
            }
        }

        private void DisplayHelpTopic()
        {
            PropertyDialogNavigator.NavigationItem navigationItem = Navigator.SelectedItem;
            if (navigationItem == null) return;
            Control page = navigationItem.Page;
            HelpTopicId topicId = navigationItem.HelpTopicId;
            // Help is shown only for a live page whose topic id is not the default value.
            if (page != null && topicId != default(HelpTopicId))
            {
                m_HelpManger.DisplayTopicId(page, topicId);
            }
        }

        #endregion

        #region Overrides
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape hides the dialog only if validation passes; otherwise the key falls through
            // to the base handling.
            if (keyData == Keys.Escape && Validate())
            {
                Hide();
                return true;
            }

            if (SimpleNavigator != null)
            {
                // Alt+Left and Alt+Right page through the simple navigator only when a move in
                // that direction is allowed.
                if (keyData == (Keys.Alt | Keys.Left) && SimpleNavigator.CanMovePrevious)
                {
                    SimpleNavigator.MovePrevious();
                    return true;
                }
                if (keyData == (Keys.Alt | Keys.Right) && SimpleNavigator.CanMoveNext)
                {
                    SimpleNavigator.MoveNext();
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                // UpdateContent rebuilds the items on show, so the selected index is saved
                // beforehand and restored afterwards.
                int index = Navigator.SelectedPageIndex;
                UpdateContent();
                Navigator.SelectedPageIndex = index;
            }

            // On hide, the owner form is brought forward and activated again.
            if (!Visible && Owner != null)
            {
                Owner.BringToFront();
                Owner.Activate();
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// is fired when the navigator list is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnRandomAccessNavigatorListChanged(object sender, ListChangedEventArgs args)
        {
            // Suppressed during a bulk change; OnComponentListBulkChanged rebuilds once at the
            // end.
            if (!IsBulkChangingComponentList)
                ResetNavigationList();
        }

        /// <summary>
        /// is fired when the navigator oinformation is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRandomAccessNavigatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SyncNavigationList();
        }

        private void OnDataPresentationPropertiesDialogFormClosing(object sender, FormClosingEventArgs e)
        {
            // Only user-initiated closes are intercepted; other close reasons let the form close
            // normally.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                //cancel the form closing and only hide the dialog
                //if all pages are valid
                if (Validate())
                {
                    Hide();
                    UserInterface.VisualComponents.DataPresentation.Frame.Utilities.Extensions.Hide(ContentControl.Controls);
                }

                // Cancelled even when validation fails, which keeps the dialog open on the invalid
                // page.
                e.Cancel = true;
            }
        }

        private void OnNavigatorSelectedItemChanged(object sender, PropertyDialogNavigator.NavigationEventArgs e)
        {
            ShowPageOfNavigationItem(e.NavigationItem);
        }

        private void OnShowHelp(object sender, CancelEventArgs e)
        {
            DisplayHelpTopic();
            // Cancelling stops the form from entering its default help-cursor mode after the help
            // button is clicked.
            e.Cancel = true;
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            DisplayHelpTopic();
        }

        private void OnClose(object sender, EventArgs e)
        {
            Hide();
        }

        private void OnMoveNext(object sender, EventArgs e)
        {
            if (SimpleNavigator != null)
                SimpleNavigator.MoveNext();
        }

        private void OnMovePrevious(object sender, EventArgs e)
        {
            if (SimpleNavigator != null)
                SimpleNavigator.MovePrevious();
        }

        /// <summary>
        /// is fired when the simple property changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSimpleNavigatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to CanMoveNext or CanMovePrevious only refresh the buttons. Any other
            // property change rebuilds the pages and reselects the page with the same text,
            // falling back to the first page.
            if (e.PropertyName == SimpleNavigatorPropertyNames.CanMoveNext || e.PropertyName == SimpleNavigatorPropertyNames.CanMovePrevious)
            {
                UpdateSimpleNavigationControls();
            }
            else
            {
                string text = (Navigator.SelectedItem != null) ?
                    Navigator.SelectedItem.Text : string.Empty;

                UpdateContent();

                PropertyDialogNavigator.NavigationItem item =
                   Navigator.Items.FirstOrDefault(obj => obj.Text == text);

                Navigator.SelectedPageIndex = item != null ? Navigator.Items.IndexOf(item) : 0;
            }
        }

        private void OnMoveToItem(object sender, EventArgs e)
        {
            // Skipped when the combo box already matches the current id, so SyncNavigationList
            // setting the selection does not issue a redundant MoveTo.
            if (RandomAccessNavigator != null
                && m_ComboBoxNav.SelectedItem != null
                && RandomAccessNavigator.CurrentId != m_ComboBoxNav.SelectedItem.ToString())
                RandomAccessNavigator.MoveTo(m_ComboBoxNav.SelectedItem.ToString());
        }

        [EventSubscription("ComponentListBulkChanging", Thread = ThreadOption.UserInterface)]
        public void OnComponentListBulkChanging(Object sender, DataEventArgs<IProcessingMethod> eventArgs)
        {
            // The event is acted on only when the navigator's items are an IComponentList whose
            // parent is the processing method in the event.
            if (RandomAccessNavigator != null && RandomAccessNavigator.Items != null)
            {
                var componentList = RandomAccessNavigator.Items as IComponentList;
                if (componentList != null && eventArgs.Data == componentList.Parent)
                    IsBulkChangingComponentList = true;
            }
        }

        [EventSubscription("ComponentListBulkChanged", Thread = ThreadOption.UserInterface)]
        public void OnComponentListBulkChanged(Object sender, DataEventArgs<IProcessingMethod> eventArgs)
        {
            if (RandomAccessNavigator != null && RandomAccessNavigator.Items != null)
            {
                var componentList = RandomAccessNavigator.Items as IComponentList;
                if (componentList != null && eventArgs.Data == componentList.Parent)
                {
                    IsBulkChangingComponentList = false;
                    ResetNavigationList();
                }
            }
        }

        #endregion

        #region IDataPresentationPropertyWindow Members

        /// <summary>
        /// Always reports a window, in contrast to NoDataPresentationPropertyWindow.
        /// </summary>
        bool IDataPresentationPropertyWindow.HasWindow
        {
            get { return true; }
        }

        bool IDataPresentationPropertyWindow.Visible
        {
            get { return Visible; }
            set
            {
                if (value)
                    Show();
                else
                    Hide();
            }
        }

        IPropertyWindowContent IDataPresentationPropertyWindow.Content
        {
            get { return Content; }
            set { Content = value; }
        }

        int IDataPresentationPropertyWindow.ActivePage
        {
            get { return Navigator.SelectedPageIndex; }
            set
            {
                // Valid pages run from 0 to NumberOfPages - 1; with 3 pages, setting 3 throws.
                if (value < 0 || value >= Content.NumberOfPages)
                    throw new IndexOutOfRangeException();
                Navigator.SelectedPageIndex = value;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventInspector.Unregister(this);

                // Assigning null through the setters detaches all navigator event handlers.
                SimpleNavigator = null;
                RandomAccessNavigator = null;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private const Office2007Theme UndefinedOffice2007Theme = (Office2007Theme)(-1);

        private IContainer components;
        private FormBackgroundPanel m_BackgroundPanel;
        private ButtonAdv m_ButtonClose;
        private Panel m_PanelClientArea;
        private SeparatorLine m_SeparatorLine;
        private ButtonAdv m_ButtonNext;
        private ButtonAdv m_ButtonPrevious;
        private TableLayoutPanel m_TableLayoutNavigation;
        private ComboBoxAdv m_ComboBoxNav;
        private ToolTip m_ToolTip;

        /// <summary>
        /// Builds the layout and wires the buttons, the combo box selection, help and closing
        /// events to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataPresentationPropertiesDialog));
            this.m_BackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_TableLayoutNavigation = new System.Windows.Forms.TableLayoutPanel();
            this.m_ButtonPrevious = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ButtonNext = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ComboBoxNav = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_ButtonClose = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_PanelClientArea = new System.Windows.Forms.Panel();
            this.m_SeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_BackgroundPanel)).BeginInit();
            this.m_BackgroundPanel.SuspendLayout();
            this.m_TableLayoutNavigation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxNav)).BeginInit();
            this.SuspendLayout();
            // 
            // m_BackgroundPanel
            // 
            this.m_BackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.m_BackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.m_BackgroundPanel.Controls.Add(this.m_TableLayoutNavigation);
            this.m_BackgroundPanel.Controls.Add(this.m_ButtonClose);
            this.m_BackgroundPanel.Controls.Add(this.m_PanelClientArea);
            this.m_BackgroundPanel.Controls.Add(this.m_SeparatorLine);
            resources.ApplyResources(this.m_BackgroundPanel, "m_BackgroundPanel");
            this.m_BackgroundPanel.Name = "m_BackgroundPanel";
            this.m_BackgroundPanel.Office2007ColorSchema = UndefinedOffice2007Theme;
            // 
            // m_TableLayoutNavigation
            // 
            resources.ApplyResources(this.m_TableLayoutNavigation, "m_TableLayoutNavigation");
            this.m_TableLayoutNavigation.Controls.Add(this.m_ButtonPrevious, 0, 0);
            this.m_TableLayoutNavigation.Controls.Add(this.m_ButtonNext, 2, 0);
            this.m_TableLayoutNavigation.Controls.Add(this.m_ComboBoxNav, 1, 0);
            this.m_TableLayoutNavigation.Name = "m_TableLayoutNavigation";
            // 
            // m_ButtonPrevious
            // 
            resources.ApplyResources(this.m_ButtonPrevious, "m_ButtonPrevious");
            this.m_ButtonPrevious.Name = "m_ButtonPrevious";
            this.m_ToolTip.SetToolTip(this.m_ButtonPrevious, resources.GetString("m_ButtonPrevious.ToolTip"));
            this.m_ButtonPrevious.Click += new System.EventHandler(this.OnMovePrevious);
            // 
            // m_ButtonNext
            // 
            resources.ApplyResources(this.m_ButtonNext, "m_ButtonNext");
            this.m_ButtonNext.Name = "m_ButtonNext";
            this.m_ToolTip.SetToolTip(this.m_ButtonNext, resources.GetString("m_ButtonNext.ToolTip"));
            this.m_ButtonNext.Click += new System.EventHandler(this.OnMoveNext);
            // 
            // m_ComboBoxNav
            // 
            this.m_ComboBoxNav.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboBoxNav.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_ComboBoxNav, "m_ComboBoxNav");
            this.m_ComboBoxNav.Name = "m_ComboBoxNav";
            this.m_ComboBoxNav.Office2007ColorTheme = UndefinedOffice2007Theme;
            this.m_ComboBoxNav.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_ComboBoxNav.UseOffice2007ColorsInActiveMode = true;
            this.m_ComboBoxNav.SelectedIndexChanged += new System.EventHandler(this.OnMoveToItem);
            // 
            // m_ButtonClose
            // 
            resources.ApplyResources(this.m_ButtonClose, "m_ButtonClose");
            this.m_ButtonClose.Name = "m_ButtonClose";
            this.m_ButtonClose.Click += new System.EventHandler(this.OnClose);
            // 
            // m_PanelClientArea
            // 
            resources.ApplyResources(this.m_PanelClientArea, "m_PanelClientArea");
            this.m_PanelClientArea.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelClientArea.Name = "m_PanelClientArea";
            // 
            // m_SeparatorLine
            // 
            this.m_SeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLine.Image = null;
            this.m_SeparatorLine.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.m_SeparatorLine, "m_SeparatorLine");
            this.m_SeparatorLine.Name = "m_SeparatorLine";
            this.m_SeparatorLine.TabStop = false;
            // 
            // DataPresentationPropertiesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_BackgroundPanel);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataPresentationPropertiesDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnShowHelp);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnDataPresentationPropertiesDialogFormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.m_BackgroundPanel)).EndInit();
            this.m_BackgroundPanel.ResumeLayout(false);
            this.m_BackgroundPanel.PerformLayout();
            this.m_TableLayoutNavigation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxNav)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
