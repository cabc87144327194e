/*
 * Builds the navigation pane for data processing: a RichListBox filling the control, plus a set of
 * collapsible caption items created according to what the environment's context holds. m_Items
 * keeps every created item in a fixed order, while the list box shows only the visible ones. When
 * an item's visibility changes, it is re-inserted at the position its place in m_Items implies.
 * Selections inside any item are passed on as NavigationActionPerformed. Data items dropped onto
 * the list become chromatogram overlays when a sequence is current. UpdateFromNavigationData and
 * UpdateNavigationData copy overlays, collapsed groups, filters and component options between this
 * view and a DataProcessingNavigationData object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing;
using Mivotor.Chromeleon.Data;
using System.Collections;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation
    {
    /// <summary>
    /// A <see cref="DataProcessingNavigationView"/> provides the user interface for the navigation inside
    /// the <see cref="DataProcessingFrame"/>.
    /// </summary>
    public partial class DataProcessingNavigationView : UserControl, Frame.Navigator.INavigationAction
        {
        /// <summary>
        /// These ids are the strings stored in DataProcessingNavigationData.ListOfCollapsedItems
        /// and serialized with it, so renaming one stops previously saved collapse states from
        /// matching.
        /// </summary>
        internal const string SubListId_Injections = "Injections";
        internal const string SubListId_ExternalOverlays = "ExternalOverlays";
        internal const string SubListId_FixedCalibrationInjections = "FixedCalibrationInjections";
        internal const string SubListId_Channels = "Channels";
        internal const string SubListId_Components = "Components";

        private Frame.IDataPresentationEnvironment m_Environment;
        private Frame.DataPresentationContextHelper m_ContextHelper;
        /// <summary>
        /// Holds every created caption item, visible or not, in the order they were added;
        /// FindItemInsertPosition relies on this order, and Dispose disposes each entry.
        /// </summary>
        private List<NavigatorCaptionItem> m_Items;
        private Mivotor.Common.Controls.RichListBox m_NavigationList;
        /// <summary>
        /// The typed item fields stay null when the context does not lead InitFromEnvironment to
        /// create them, so every later use checks them for null first.
        /// </summary>
        private GroupableChannelNavigatorCaptionItem m_ChannelItem;
        private InjectionNavigatorCaptionItem m_InjectionItem;
        private GroupableComponentNavigatorCaptionItem m_ComponentItem;
        private FileNavigatorCaptionItem m_ProcessingMethodItem;
        private FileNavigatorCaptionItem m_PresentationLayoutItem;
        private FixedOverlayCaptionItem m_OverlaysItem;
        private FixedCalibrationInjectionCaptionItem m_CalibrationInjectionItem;
        /// <summary>
        /// Caption, emphasized and external-file fonts are created by this control and disposed in
        /// Dispose; m_ItemFont is only the control's own Font and is not disposed here.
        /// </summary>
        private Font m_CaptionFont;
        private Font m_ItemFont;
        private Font m_EmphasizedItemFont;
        private Font m_ExternalFileDataFont;

        /// <summary>
        /// Gets the presentation environment. This environment determines
        /// what the navigation will show (or not show).
        /// </summary>
        /// <value>The presentation environment.</value>
        public Frame.IDataPresentationEnvironment Environment
            {
            get
                {
                return m_Environment;
                }
            }

        /// <summary>
        /// Gets the context helper for the data processing.
        /// </summary>
        /// <value>The context helper for the data processing.</value>
        private Frame.DataPresentationContextHelper ContextHelper
            {
            get
                {
                // Created on first access from Environment.Context, so m_Environment must already
                // be set; after that the same helper is reused for every drag-drop and
                // navigation-data call.
                if (m_ContextHelper == null)
                    m_ContextHelper = new Frame.DataPresentationContextHelper(Environment.Context);

                return m_ContextHelper;
                }
            }

        #region Constructor & Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProcessingNavigationView"/>.
        /// </summary>
        public DataProcessingNavigationView(Frame.IDataPresentationEnvironment environment)
            {
            InitializeComponent();

            // Must be assigned before InitFromEnvironment, because the ContextHelper getter it
            // uses reads Environment.Context.
            m_Environment = environment;

            m_NavigationList = new RichListBox();
            m_NavigationList.Dock = DockStyle.Fill;
            Controls.Add(m_NavigationList);

            // The derived fonts are computed once from the control's font at construction time, so
            // a later change of this.Font does not reach the items.
            m_ItemFont = this.Font;
            m_EmphasizedItemFont = OutlookStyleRichListBoxCaptionItem.MakeEmphasizedItemFontFromItemFont(m_ItemFont);
            m_CaptionFont = OutlookStyleRichListBoxCaptionItem.MakeCaptionFontFromItemFont(m_ItemFont);
            m_ExternalFileDataFont = new Font(m_ItemFont, FontStyle.Italic);

            InitFromEnvironment();
            }

        private void InitFromEnvironment()
            {
            // Clears the list box and subscribes the drag handlers; this runs once, from the
            // constructor.
            m_NavigationList.AllowDrop = true;
            m_NavigationList.Items.Clear();
            m_NavigationList.DragEnter += new DragEventHandler(NavigationList_DragEnter);
            m_NavigationList.DragDrop += new DragEventHandler(NavigationList_DragDrop);

            m_Items = new List<NavigatorCaptionItem>();

            // The context decides which items exist. With a sample list, all seven items are
            // created in this order: injections, overlays, calibration injections, channels,
            // components, processing methods, layouts. With only a processing method, just the
            // processing-method item is created. With neither, m_Items stays empty.
            if (ContextHelper.CurrentSampleList != null)
                {
                m_InjectionItem = new InjectionNavigatorCaptionItem(m_Environment, true, true, true);
                m_Items.Add(m_InjectionItem);
                m_OverlaysItem = new FixedOverlayCaptionItem(m_Environment);
                m_Items.Add(m_OverlaysItem);
                m_CalibrationInjectionItem = new FixedCalibrationInjectionCaptionItem(Environment);
                m_Items.Add(m_CalibrationInjectionItem);
                m_ChannelItem = new GroupableChannelNavigatorCaptionItem(m_Environment, true, true, true, false);
                m_ChannelItem.RegisterExternalOverlayItem(m_OverlaysItem);     // Can be used to add OverlayMenu to ChannelItems
                m_Items.Add(m_ChannelItem);
                m_ComponentItem = new GroupableComponentNavigatorCaptionItem(m_Environment, true, true);
                m_Items.Add(m_ComponentItem);
                }
            if ((ContextHelper.CurrentSampleList != null)
                || (ContextHelper.CurrentProcessingMethod != null)
                )
                {
                m_ProcessingMethodItem = new FileNavigatorCaptionItem(m_Environment, FileNavigationMode.ProcessingMethods, true);
                m_ProcessingMethodItem.SpecialDoubleClickSupport = true;
                m_Items.Add(m_ProcessingMethodItem);
                }
            if (ContextHelper.CurrentSampleList != null)
                {
                m_PresentationLayoutItem = new FileNavigatorCaptionItem(m_Environment, FileNavigationMode.DataPresentationLayouts, true);
                m_Items.Add(m_PresentationLayoutItem);
                }

            InitializeAndAddAllItems();
            }

        /// <summary>
        /// Gives every item the shared fonts and handlers, but adds only the currently visible ones
        /// to the list box; hidden items stay in m_Items and are inserted later by
        /// Item_VisibleChanged.
        /// </summary>
        private void InitializeAndAddAllItems()
            {
            FileNavigatorCaptionItem fileItem; // Tempory item!
            foreach (NavigatorCaptionItem item in m_Items)
                {
                item.ItemFont = m_ItemFont;
                item.EmphasizedItemFont = m_EmphasizedItemFont;
                item.Font = m_CaptionFont;
                item.VisibleChanged += new EventHandler(Item_VisibleChanged);
                item.ItemSelected += new EventHandler<RichListBoxItemEventArgs>(Item_ItemSelected);

                if (item.Visible)
                    m_NavigationList.Items.Add(item);

                // Only file items take the italic external-file font; the other item types are
                // left with the fonts set above.
                fileItem = item as FileNavigatorCaptionItem;
                if (fileItem != null)
                    fileItem.ExternalFileDataFont = m_ExternalFileDataFont;
                }
            }

        #endregion Constructor & Destructor

        #region Drag and Drop handling

        /// <summary>
        /// The effect starts as None and becomes Link only when a sequence is current, the drag
        /// data yields data items, and at least one of the three filters returns a non-null list.
        /// </summary>
        private void NavigationList_DragEnter(object sender, DragEventArgs e)
            {
            e.Effect = DragDropEffects.None;

            if (ContextHelper.CurrentSequence == null)
                return;

            IList<IDataItem> dataItems = StudioDragDropHelper.TryGetDataItems(e.Data);
            if (dataItems == null)
                return;

            IList<IInjection> injections = StudioDragDropHelper.FilterDragDropInjections(dataItems, ContextHelper);
            IList<IChromatogram> chromatograms = StudioDragDropHelper.FilterDragDropChromatograms(dataItems, ContextHelper);
            // chromeleon item set in view mode - Injection Overlay
            IList<String> channels = StudioDragDropHelper.FilterDragDropChannels(dataItems, ContextHelper);
            // chromeleon item set in processing - Channel Overlay
            if (injections == null && chromatograms == null && channels == null)
                return;

            // Masking with AllowedEffect gives Link only if the drag source permits linking;
            // otherwise the result is None.
            e.Effect = e.AllowedEffect & DragDropEffects.Link;
            }

        /// <summary>
        /// Repeats the DragEnter checks, then applies each non-null filtered list in turn
        /// (injections, then chromatograms, then channels), so a single drop can set overlays of
        /// several kinds.
        /// </summary>
        private void NavigationList_DragDrop(object sender, DragEventArgs e)
            {
            ISequence currentSequence = ContextHelper.CurrentSequence;
            if (currentSequence == null)
                return;

            IList<IDataItem> dataItems = StudioDragDropHelper.TryGetDataItems(e.Data);
            if (dataItems == null)
                return;

            IList<IInjection> injections = StudioDragDropHelper.FilterDragDropInjections(dataItems, ContextHelper);
            if (injections != null)
                StudioDragDropHelper.SetChromatogramOverlays(injections, ContextHelper);

            IList<IChromatogram> chromatograms = StudioDragDropHelper.FilterDragDropChromatograms(dataItems, ContextHelper);
            if (chromatograms != null)
                StudioDragDropHelper.SetChromatogramOverlays(chromatograms, ContextHelper);

            IList<String> channel = StudioDragDropHelper.FilterDragDropChannels(dataItems, ContextHelper);
            if (channel != null)
                StudioDragDropHelper.SetChromatogramOverlays(channel, ContextHelper);
            }

        #endregion Drag and Drop handling

        #region Event Handling For Navigator Items

        /// <summary>
        /// Keeps list-box membership in step with each item's Visible flag; senders that are not
        /// NavigatorCaptionItem are ignored.
        /// </summary>
        private void Item_VisibleChanged(object sender, EventArgs e)
            {
            NavigatorCaptionItem item = sender as NavigatorCaptionItem;
            if (item == null)
                return;

            bool contains = m_NavigationList.Items.Contains(item);
            // If membership already matches visibility, returning early avoids inserting a
            // duplicate or removing an absent entry.
            if (contains == item.Visible) // Should not happen (visibilty of item has been changed twice in a row).
                return;

            if (item.Visible)
                {
                // A result of -1 means there is no later item that is visible, so the item is
                // appended at the end.
                int index = FindItemInsertPosition(item);
                if (index < 0)
                    m_NavigationList.Items.Add(item);
                else
                    m_NavigationList.Items.Insert(index, item);
                // A reappearing item is always opened and a hiding one closed first, so any
                // collapse state it had before is not kept across visibility changes.
                item.IsGroupOpen = true;
                }
            else
                {
                item.IsGroupOpen = false;
                m_NavigationList.Items.Remove(item);
                }
            }

        /// <summary>
        /// Passes the item's event args on unchanged; subscribers receive this view as sender, not
        /// the caption item.
        /// </summary>
        private void Item_ItemSelected(object sender, RichListBoxItemEventArgs e)
            {
            OnNavigationActionPerformed(e);
            }

        /// <summary>
        /// Returns the list-box index to insert at, found from the first item after this one in
        /// m_Items that is currently shown. Example: with m_Items holding injections, overlays,
        /// calibration and channels, and the list showing injections at 0 and channels at 1,
        /// overlays becoming visible yields 1. The first item in m_Items always goes to 0.
        /// </summary>
        private int FindItemInsertPosition(NavigatorCaptionItem item)
            {
            // Index of item in all items
            int allIndex = m_Items.IndexOf(item);
            // An item missing from m_Items yields -1, and the caller then appends it.
            if (allIndex < 0)
                return -1;
            else if (allIndex == 0)
                return 0;

            // Index of next item in all items that is part of the visible items.
            NavigatorCaptionItem nextNavItem = null;
            int index = -1;
            for (int idx = allIndex + 1; idx < m_Items.Count; idx++)
                {
                nextNavItem = m_Items[idx];
                index = m_NavigationList.Items.IndexOf(nextNavItem);
                if (index >= 0)
                    return index;
                }

            // no next item is part of visible items.
            return -1;
            }

        #endregion Event Handling For Navigator Items

        #region Initialization from and to navigation data

        /// <summary>
        /// Applies saved state: relative overlays and component selection go into the context,
        /// fixed overlays into the overlays item, then listed groups are collapsed and filters and
        /// component options are restored. A null argument changes nothing.
        /// </summary>
        internal void UpdateFromNavigationData(DataProcessingNavigationData navigationData)
            {
            if (navigationData == null)
                return;

            if (ContextHelper != null)
                RelativeOverlayData.SetRelativeOverlaysToContext(navigationData.RelativeOverlays, ContextHelper);

            if (m_OverlaysItem != null)
                m_OverlaysItem.SetOverlayData(navigationData.FixedOverlays);

            if (ContextHelper != null)
                ComponentOverlayData.SetComponentSelectionToContext(navigationData.ComponentOverlays, ContextHelper);

            // Collapsing only sets IsGroupOpen to false for ids in the list; groups not listed
            // keep whatever state they have now and are not opened.
            if (m_InjectionItem != null)
                if (navigationData.ListOfCollapsedItems.Contains(SubListId_Injections))
                    m_InjectionItem.IsGroupOpen = false;
            if (m_OverlaysItem != null)
                if (navigationData.ListOfCollapsedItems.Contains(SubListId_ExternalOverlays))
                    m_OverlaysItem.IsGroupOpen = false;
            if (m_CalibrationInjectionItem != null)
                if (navigationData.ListOfCollapsedItems.Contains(SubListId_FixedCalibrationInjections))
                    m_CalibrationInjectionItem.IsGroupOpen = false;
            if (m_ChannelItem != null)
                if (navigationData.ListOfCollapsedItems.Contains(SubListId_Channels))
                    m_ChannelItem.IsGroupOpen = false;
            if (m_ComponentItem != null)
                if (navigationData.ListOfCollapsedItems.Contains(SubListId_Components))
                    m_ComponentItem.IsGroupOpen = false;

            // Filters are copied as stored, including null, and only for items that exist in this
            // view.
            if (m_InjectionItem != null)
                m_InjectionItem.FilterString = navigationData.InjectionsFilter;
            if (m_ChannelItem != null)
                m_ChannelItem.FilterString = navigationData.ChannelsFilter;
            if (m_ComponentItem != null)
                {
                m_ComponentItem.ShowAllComponents = navigationData.ShowAllComponents;
                m_ComponentItem.EvaluateIdentificationStatus = navigationData.EvaluateIdentificationStatus;
                m_ComponentItem.FilterString = navigationData.ComponentsFilter;
                }
            }

        /// <summary>
        /// The reverse of UpdateFromNavigationData. Values whose item does not exist (for example
        /// the filters when there is no sample list) keep whatever navigationData already held.
        /// </summary>
        internal void UpdateNavigationData(DataProcessingNavigationData navigationData)
            {
            if (navigationData == null)
                return;

            if (ContextHelper != null)
                navigationData.RelativeOverlays = Frame.Navigator.RelativeOverlayData.GetRelativeOverlaysFromContext(ContextHelper);
            if (m_OverlaysItem != null)
                navigationData.FixedOverlays = m_OverlaysItem.GetOverlayData();
            if (ContextHelper != null)
                navigationData.ComponentOverlays = Frame.Navigator.ComponentOverlayData.GetComponentSelectionFromContext(ContextHelper);

            // The list is rebuilt from scratch from the groups that are closed right now, so ids
            // of items absent from this view are dropped.
            navigationData.ListOfCollapsedItems.Clear();
            if (m_InjectionItem != null)
                if (!m_InjectionItem.IsGroupOpen)
                    navigationData.ListOfCollapsedItems.Add(SubListId_Injections);
            if (m_OverlaysItem != null)
                if (!m_OverlaysItem.IsGroupOpen)
                    navigationData.ListOfCollapsedItems.Add(SubListId_ExternalOverlays);
            if (m_CalibrationInjectionItem != null)
                if (!m_CalibrationInjectionItem.IsGroupOpen)
                    navigationData.ListOfCollapsedItems.Add(SubListId_FixedCalibrationInjections);
            if (m_ChannelItem != null)
                if (!m_ChannelItem.IsGroupOpen)
                    navigationData.ListOfCollapsedItems.Add(SubListId_Channels);
            if (m_ComponentItem != null)
                if (!m_ComponentItem.IsGroupOpen)
                    navigationData.ListOfCollapsedItems.Add(SubListId_Components);

            if (m_InjectionItem != null)
                navigationData.InjectionsFilter = m_InjectionItem.FilterString;
            if (m_ChannelItem != null)
                navigationData.ChannelsFilter = m_ChannelItem.FilterString;
            if (m_ComponentItem != null)
                {
                navigationData.ShowAllComponents = m_ComponentItem.ShowAllComponents;
                navigationData.EvaluateIdentificationStatus = m_ComponentItem.EvaluateIdentificationStatus;
                navigationData.ComponentsFilter = m_ComponentItem.FilterString;
                }
            }

        #endregion Initialization from and to navigation data

        #region INavigationAction Members

        /// <summary>
        /// Backing delegate for the explicit add/remove accessors of NavigationActionPerformed
        /// below.
        /// </summary>
        private event EventHandler m_NavigationActionPerformed;
        /// <summary>
        /// Raises the <see cref="DataProcessingNavigationView.NavigationActionPerformed"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnNavigationActionPerformed(EventArgs e)
            {
            // With no subscribers the delegate is null and nothing is raised.
            if (m_NavigationActionPerformed != null)
                m_NavigationActionPerformed(this, e);
            }

        /// <summary>
        /// Occurs when a navigation action has been performed. Mostly this is
        /// because selection was changed, causing navigation.
        /// </summary>
        public event EventHandler NavigationActionPerformed
            {
            add { m_NavigationActionPerformed += value; }
            remove { m_NavigationActionPerformed -= value; }
            }
        #endregion INavigationAction Members
        }
    }
