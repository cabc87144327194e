/*
 * Keeps track of ribbon presences and puts their tab groups and tabs into, or takes them out of,
 * one RibbonControlAdv. Presences are stored in a Hashtable keyed by OwnerTypeId, and the ids of
 * the shown presences sit in a separate list. SetRibbonPresence only registers or replaces a
 * presence, ActivateRibbonPresence adds its tabs to the ribbon header, and
 * DeactivateRibbonPresence removes them. DetermineHeight, once called, makes gallery items fit the
 * content height taken from a form, and that also covers panels added later. Dispose releases tabs
 * and panels that were added at some point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon
{
    /// <summary>
    /// Manages the ribbon presences and their tab groups and tabs in the ribbon.
    /// </summary>
    [System.CLSCompliant(false)]
    internal class NewRibbonTabGroupManager : IDataPresentationFrameControls, IDisposable
    {
        /// <summary>
        /// The group is made visible and added to the ribbon before the tabs, so SetTabGroup has a
        /// registered group to attach each tab to. Each tab and its panel are recorded so Dispose
        /// can reach them even after the tab is removed from the header.
        /// </summary>
        private void AddItemToRibbon(IRibbonItem ribbonItem)
        {
            ToolStripTabGroup group = ribbonItem.Group;
            if (group != null)
            {
                group.Visible = true;
                m_RibbonControl.TabGroups.Add(group);
            }

            IList<ToolStripTabItem> tabItems = ribbonItem.TabItems;
            foreach (ToolStripTabItem tab in tabItems)
            {
                if (group != null)
                {
                    m_RibbonControl.TabGroups.SetTabGroup(tab, group);
                }
                tab.Visible = true;
                m_RibbonControl.Header.AddMainItem(tab);

                m_EverAddedControls.Add(tab);
                m_EverAddedControls.Add(tab.Panel);
            }
        }

        /// <summary>
        /// A presence with null RibbonItems adds nothing. Once heights are initialized, each tab
        /// panel's galleries are resized before the tab goes into the header.
        /// </summary>
        private void AddPresenceToRibbon(IRibbonPresence presence)
        {
            if (presence.RibbonItems == null)
            {
                return;
            }

            foreach (IRibbonItem item in presence.RibbonItems)
            {
                if (m_HeightInitialized)
                {
                    foreach (ToolStripTabItem tab in item.TabItems)
                    {
                        UpdateHeight(tab.Panel);
                    }
                }

                AddItemToRibbon(item);
            }
        }

        /// <summary>
        /// Every tab and panel ever put into the ribbon, kept after removal. Being a set, it holds
        /// each one once even when a presence is shown and hidden repeatedly.
        /// </summary>
        private readonly HashSet<IDisposable> m_EverAddedControls = new HashSet<IDisposable>();

        /// <summary>
        /// Detaches each tab from its group and removes the first header main item that is the same
        /// object as the tab. The group itself is removed only after all its tabs are detached.
        /// Nothing is disposed here.
        /// </summary>
        private void RemoveItemFromRibbon(IRibbonItem ribbonItem)
        {
            ToolStripTabGroup group = ribbonItem.Group;
            IList<ToolStripTabItem> tabItems = ribbonItem.TabItems;
            foreach (ToolStripTabItem tab in tabItems)
            {
                if (group != null)
                {
                    m_RibbonControl.TabGroups.SetTabGroup(tab, null);
                }
                int main = 0;
                foreach (object obj in m_RibbonControl.Header.MainItems)
                {
                    if (obj == tab)
                    {
                        // The loop stops right after RemoveAt, so the enumerator never moves on
                        // over a changed collection.
                        m_RibbonControl.Header.MainItems.RemoveAt(main);
                        break;
                    }
                    main++;
                }
            }
            if (group != null)
            {
                m_RibbonControl.TabGroups.Remove(group);
            }
        }

        private void RemovePresenceFromRibbon(IRibbonPresence presence)
        {
            if (presence.RibbonItems == null)
            {
                return;
            }

            foreach (IRibbonItem item in presence.RibbonItems)
            {
                RemoveItemFromRibbon(item);
            }
        }

        /// <summary>
        /// A null list means no presence has been shown yet, so every id counts as hidden.
        /// </summary>
        private bool IsPresenceVisible(string presenceId)
        {
            if (m_CurrentlyVisiblePresences == null)
            {
                return false;
            }
            int index = m_CurrentlyVisiblePresences.IndexOf(presenceId);
            return index >= 0;
        }

        /// <summary>
        /// The list is created on first use, and an id already present is not added again, so each
        /// visible id appears once.
        /// </summary>
        private void SetPresenceIsVisible(string presenceId)
        {
            if (IsPresenceVisible(presenceId))
            {
                // nothing to do
                return;
            }
            if (m_CurrentlyVisiblePresences == null)
            {
                m_CurrentlyVisiblePresences = new List<string>();
            }
            m_CurrentlyVisiblePresences.Add(presenceId);
        }

        /// <summary>
        /// Since ids are stored once, a single Remove clears the presence's visible state.
        /// </summary>
        private void SetPresenceIsNotVisible(string presenceId)
        {
            if (!IsPresenceVisible(presenceId))
            {
                // nothing to do
                return;
            }

            m_CurrentlyVisiblePresences.Remove(presenceId);
        }

        /// <summary>
        /// Returns null when the table was never created, the id is unknown, or the stored value is
        /// not an IRibbonPresence.
        /// </summary>
        private IRibbonPresence FindPresenceInHashtable(string presenceId)
        {
            if (m_Presences == null)
            {
                return null;
            }

            if (m_Presences.ContainsKey(presenceId))
            {
                return m_Presences[presenceId] as IRibbonPresence;
            }
            return null;
        }

        private void RemovePresenceFromHashtable(string presenceId)
        {
            if (m_Presences == null)
            {
                return;
            }

            if (m_Presences.ContainsKey(presenceId))
            {
                m_Presences.Remove(presenceId);
            }
        }

        /// <summary>
        /// An existing entry is removed first because Hashtable.Add throws on a duplicate key.
        /// Visibility is not touched here.
        /// </summary>
        private void SetPresenceToHashtable(IRibbonPresence presence)
        {
            if (FindPresenceInHashtable(presence.OwnerTypeId) != null)
            {
                RemovePresenceFromHashtable(presence.OwnerTypeId);
            }

            if (m_Presences == null)
            {
                m_Presences = new Hashtable();
            }

            m_Presences.Add(presence.OwnerTypeId, presence);
        }

        /// <summary>
        /// The visible check keeps the tabs from being added to the header twice.
        /// </summary>
        private void ShowPresence(IRibbonPresence presence)
        {
            if (IsPresenceVisible(presence.OwnerTypeId))
            {
                return;
            }
            SetPresenceIsVisible(presence.OwnerTypeId);
            AddPresenceToRibbon(presence);
        }
        private void HidePresence(IRibbonPresence presence)
        {
            if (!IsPresenceVisible(presence.OwnerTypeId))
            {
                return;
            }
            SetPresenceIsNotVisible(presence.OwnerTypeId);
            RemovePresenceFromRibbon(presence);
        }

        /// <summary>
        /// Registering the same instance again does nothing. A different instance under the same
        /// OwnerTypeId replaces the old one, and the old one's tabs are first taken off the ribbon
        /// if it was shown. The new presence is not shown until ActivateRibbonPresence is called.
        /// </summary>
        private void SetPresence(IRibbonPresence presence)
        {
            IRibbonPresence original = FindPresenceInHashtable(presence.OwnerTypeId);
            if (original != null)
            {
                if (original == presence)
                {
                    // Nothing to do.
                    return;
                }
                if (IsPresenceVisible(original.OwnerTypeId))
                {
                    HidePresence(original);
                    SetPresenceIsNotVisible(original.OwnerTypeId);
                }
                RemovePresenceFromHashtable(original.OwnerTypeId);
            }
            SetPresenceToHashtable(presence);
        }

        /// <summary>
        /// Counts through RibbonItems in enumeration order; for example, index 2 returns the third
        /// item. A negative or too large index, or null RibbonItems, gives null.
        /// </summary>
        private static IRibbonItem FindItemByIndexInPresence(
            IRibbonPresence presence, int index)
        {
            if (presence.RibbonItems == null)
            {
                return null;
            }
            int i = 0;
            foreach (IRibbonItem item in presence.RibbonItems)
            {
                if (i == index)
                {
                    return item;
                }
                i++;
            }
            return null;
        }

        /// <summary>
        /// Returns null if nothing's selected
        /// </summary>
        private ToolStripItem FindSelectedToolStripItem()
        {
            // Tests Selected, while FindSelectedRibbonItem tests Checked.
            foreach (ToolStripItem item in m_RibbonControl.Header.MainItems)
            {
                if (item.Selected)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first ribbon item whose TabItems contains this exact tab, or null.
        /// </summary>
        private static IRibbonItem FindRibbonItemInPresence(IRibbonPresence presence,
            ToolStripTabItem item)
        {
            if (presence.RibbonItems == null)
            {
                return null;
            }
            foreach (IRibbonItem ribbonItem in presence.RibbonItems)
            {
                if (ribbonItem.TabItems.Contains(item))
                {
                    return ribbonItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches every registered presence, shown or not. Hashtable order is not fixed, so if
        /// several presences hold the tab, which one wins is not defined.
        /// </summary>
        private IRibbonItem FindRibbonItem(ToolStripTabItem item)
        {
            if (m_Presences == null)
            {
                return null;
            }

            foreach (DictionaryEntry entry in m_Presences)
            {
                IRibbonPresence presence = entry.Value as IRibbonPresence;
                if (presence != null)
                {
                    IRibbonItem ribbonItem = FindRibbonItemInPresence(
                        presence, item);
                    if (ribbonItem != null)
                    {
                        return ribbonItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The header tab with Checked set counts as the active tab and is mapped back to its
        /// ribbon item; null if no tab is checked or its owner is not registered.
        /// </summary>
        private IRibbonItem FindSelectedRibbonItem()
        {
            foreach (ToolStripTabItem item in m_RibbonControl.Header.MainItems)
            {
                if (item.Checked)
                {
                    return FindRibbonItem(item);
                }
            }

            return null;
        }

        public NewRibbonTabGroupManager(
            RibbonControlAdv ribbonControl)
        {
            if (ribbonControl == null)
            {
                throw new ArgumentNullException("ribbonControl");
            }
            m_RibbonControl = ribbonControl;
        }

        /// <summary>
        /// Registered presences, keyed by OwnerTypeId; stays null until the first presence is set.
        /// </summary>
        private Hashtable m_Presences;

        private RibbonControlAdv m_RibbonControl;

        /// <summary>
        /// Ids of presences whose tabs are currently in the ribbon; null until one is shown.
        /// </summary>
        private List<string> m_CurrentlyVisiblePresences;

        /// <summary>
        /// Set by DetermineHeight; UpdateHeight does nothing until then.
        /// </summary>
        private bool m_HeightInitialized;
        /// <summary>
        /// Height each gallery item may use, margins included.
        /// </summary>
        private int m_AvailableHeightForContent;

        /// <summary>
        /// Takes the height of the form's ribbon and of one of its tool strip buttons, then removes
        /// and disposes that ribbon from the form. Panels already in the managed ribbon are resized
        /// at once; panels of presences shown later are resized in AddPresenceToRibbon.
        /// </summary>
        internal void DetermineHeight(DataPresentationRibbonForm form)
        {
            m_RibbonControl.Height = form.ribbonControlAdv1.Height;
            m_AvailableHeightForContent = form.toolStripButton1.Height;

            m_HeightInitialized = true;
            form.Controls.Remove(form.ribbonControlAdv1);
            form.ribbonControlAdv1.Dispose();

            foreach (RibbonPanelMergeContainer panel in
                m_RibbonControl.Controls.OfType<RibbonPanelMergeContainer>())
            {
                UpdateHeight(panel);
            }
        }

        /// <summary>
        /// Only ToolStripGallery items are changed. Item height is the available height minus the
        /// top and bottom item margins, and the width is kept: with 60 available and margins 3 and
        /// 3, items become 54 high.
        /// </summary>
        private void UpdateHeight(RibbonPanel panel)
        {
            if (!m_HeightInitialized)
            {
                return;
            }

            foreach (ToolStrip strip in
                panel.Controls.OfType<ToolStrip>())
            {
                foreach (ToolStripItem item1 in strip.Items)
                {
                    if (!(item1 is ToolStripGallery))
                    {
                        continue;
                    }

                    ToolStripGallery gallery = (ToolStripGallery)item1;
                    int calculatedItemHeight = m_AvailableHeightForContent
                        - gallery.ItemMargin.Top
                        - gallery.ItemMargin.Bottom;

                    gallery.ItemSize = new Size(gallery.ItemSize.Width,
                        calculatedItemHeight);
                }
            }
        }

        #region IDataPresentationFrameControls Members

        /// <summary>
        /// Always true here.
        /// </summary>
        public bool HasRibbon
        {
            get { return true; }
        }

        public IRibbonPresence GetRibbonPresence(string id)
        {
            return FindPresenceInHashtable(id);
        }

        public void SetRibbonPresence(IRibbonPresence presence)
        {
            SetPresence(presence);
        }

        /// <summary>
        /// Unknown ids are ignored. A presence already shown stays as it is.
        /// </summary>
        public void ActivateRibbonPresence(string id)
        {
            IRibbonPresence presenceToBeActivated = FindPresenceInHashtable(id);
            if (presenceToBeActivated == null)
            {
                return;
            }

            ShowPresence(presenceToBeActivated); //add the tab item to the form.
        }

        /// <summary>
        /// Unknown ids or presences that are not shown leave the ribbon unchanged.
        /// </summary>
        public void DeactivateRibbonPresence(string id)
        {
            IRibbonPresence presenceToBeRemoved = FindPresenceInHashtable(id);
            if (presenceToBeRemoved == null)
            {
                return;
            }

            HidePresence(presenceToBeRemoved);
        }

        /// <summary>
        /// Selects a tab as if the user clicked it: indices (1, 0) click the first tab of the
        /// second ribbon item. Nothing happens when the checked tab belongs to a Home ribbon item,
        /// when the presence is unknown or hidden, or when either index is out of range.
        /// </summary>
        public void ActivateRibbonTabItem(string presenceId, 
            int indexOfRibbonItem, int indexOfTabItem)
        {
            IRibbonItem selectedRibbonItem = FindSelectedRibbonItem();
            if (selectedRibbonItem != null &&
                selectedRibbonItem.RibbonItemType == RibbonItemType.Home)
            {
                // Do not change the current selected RibbonTabItem
                // only if the currently selected group is a Permanent group.
                return;
            }

            IRibbonPresence presence = FindPresenceInHashtable(presenceId);
            if (presence == null)
            {
                // Programming error
                return;
            }

            if (!IsPresenceVisible(presenceId))
            {
                return;
            }

            IRibbonItem ribbonItem =
                FindItemByIndexInPresence(presence, indexOfRibbonItem);
            if (ribbonItem == null)
            {
                return;
            }

            if (indexOfTabItem < 0 || indexOfTabItem >= ribbonItem.TabItems.Count)
            {
                return;
            }

            ribbonItem.TabItems[indexOfTabItem].PerformClick();
        }

        /// <summary>
        /// Always false here.
        /// </summary>
        public bool HasNavigationPane
        {
            get { return false; }
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        /// <param name="navigationControl"></param>
        public void PlaceNavigationControl(Control navigationControl)
        {
        }

        /// <summary>
        /// No key accelerators are offered for any category.
        /// </summary>
        SuperAccelerator IDataPresentationFrameControls.GetKeyAccelerator(string categoryID)
        {
            return null;
        }

        /// <summary>
        /// Returns the status bar that does nothing
        /// </summary>
        public IDataPresentationStatusBar StatusBar
        {
            get { return NoDataPresentationStatusBar.NoStatusBar; }
        }

        /// <summary>
        /// Always null here.
        /// </summary>
        public IMultiMessageBarController MessageBarController
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region IDisposable Members
        // This disposes all `loose ends`
        public void Dispose()
        {
            // First pass: tabs still in the header are skipped, and every recorded tab no longer
            // there is disposed.
            foreach (IDisposable item in m_EverAddedControls)
            {
                ToolStripTabItem tab = item as ToolStripTabItem;
                if (tab == null)
                {
                    continue;
                }
                if (!m_RibbonControl.Header.MainItems.OfType<ToolStripTabItem>().Contains(tab))
                {
                    item.Dispose();
                }
            }

            // Second pass: every recorded panel that is not yet disposed is disposed, whether or
            // not its tab is still shown.
            foreach (IDisposable item in m_EverAddedControls)
            {
                RibbonPanel panel = item as RibbonPanel;
                if (panel == null)
                {
                    continue;
                }
                if (!panel.IsDisposed)
                {
                    panel.Dispose();
                }
            }
        }
        #endregion
    }
}
