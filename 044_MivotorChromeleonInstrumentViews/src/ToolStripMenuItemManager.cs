/*
 * Builds flat drop-down menu item collections in which each group of panel items or panel sets is
 * headed by an underlined device header item, followed by the child items that a supplied
 * MenuItemCreator produces. Both CreateMenuItems overloads share m_ExpandMap, which holds one
 * expanded flag per header text and survives later calls. Clicking a header flips its flag and
 * shows or hides the matching children, which are found by comparing their OverlayData Tag with
 * the header's grouping. DropDownButton must be assigned so that OnDropDownClosing can keep the
 * drop-down open when a header is clicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;


namespace Mivotor.Chromeleon.InstrumentViews
{
    internal class ToolStripMenuItemManager
    {
        /// <summary>
        /// Device grouping routine to sort items.  Uses ModuleId of
        /// module so that group is based on underlying module instead of
        /// layout it is being displayed in.
        /// </summary>
        private static string DeviceGrouping (IPanelItem item)
        {
            // The cast assumes every IPanelItem also implements IPanelItemBase; if one does not,
            // this throws InvalidCastException.
            return ((IPanelItemBase)item).ModuleId;
        }

        /// <summary>
        /// Device grouping routine to sort sets.  Uses ModuleId of first
        /// child item if one exists else attempts to get the instrument
        /// name from the attached instrument.
        /// </summary>
        private static string DeviceGrouping(IPanelSet set)
        {
            // A set with no panel items and no attached instrument returns null, and the panel set
            // overload of CreateMenuItems turns that into an empty header key.
            if (set.PanelItems.Any ()) {
                return ((IPanelItemBase)set.PanelItems.First ()).ModuleId;
            } else if (null != set.AttachedInstrument) {
                return InstrumentUri.NamesFromApplicationUri (set.AttachedInstrument).Instrument;
            }
            return null;
        }

        public ToolStrip Owner { get; set; }

        public ToolStripDropDownButton DropDownButton {
            get {
                return m_DropDownButton;
            }

            set {
                // The reference check stops a second assignment of the same button from
                // subscribing OnDropDownClosing twice.
                if (ReferenceEquals (value, m_DropDownButton) == false) {
                    // Unhook if existing drop down button
                    if (m_DropDownButton != null) {
                        m_DropDownButton.DropDown.Closing -= OnDropDownClosing;
                    }
                
                    m_DropDownButton = value;

                    // Hook if new drop down button
                    if (m_DropDownButton != null) {
                        m_DropDownButton.DropDown.Closing += OnDropDownClosing;
                    }
                }
            }
        }

        public ToolStripItemCollection CreateMenuItems (IEnumerable<IPanelItem> panelItems, MenuItemCreator creator)
        {
            var items = new ToolStripItemCollection(Owner, new ToolStripItem[0]);
            // LINQ group by keeps keys in order of first appearance and keeps item order within
            // each group, so items from modules A, B, A give header A, item 1, item 3, header B,
            // item 2.
            var deviceGroups = from panelItem in panelItems group panelItem by DeviceGrouping (panelItem);
            foreach (var deviceGroup in deviceGroups) {
                // Only unseen keys default to expanded; a key that was collapsed earlier keeps its
                // false value across rebuilds.
                if (m_ExpandMap.ContainsKey (deviceGroup.Key) == false) {
                    m_ExpandMap [deviceGroup.Key] = true;
                }
                // The header text is the group key, which is also the m_ExpandMap key, and the Tag
                // holds the grouping so the visibility updates can find the children.
                var deviceItem = new ToolStripMenuItem(deviceGroup.Key, Resources.Device_16x16, OnClickDeviceNode) {
                        Tag = deviceGroup,
                        BackColor = SystemColors.GradientInactiveCaption,
                        ForeColor = SystemColors.InactiveCaptionText
                };
                deviceItem.Font = new Font(deviceItem.Font, FontStyle.Underline);
                items.Add (deviceItem);
                foreach (var panelItem in deviceGroup) {
                    var item = creator.Create (panelItem, deviceGroup.Key);
                    items.Add (item);
                }
            }
            return items;
        }

        public ToolStripItemCollection CreateMenuItems (IEnumerable<IPanelSet> panelSets, MenuItemCreator creator)
        {
            var items = new ToolStripItemCollection(Owner, new ToolStripItem[0]);
            // The null key is coalesced because m_ExpandMap is a Dictionary, and a Dictionary
            // throws on a null key.
            var deviceGroups = from panelSet in panelSets group panelSet by (DeviceGrouping (panelSet) ?? string.Empty);
            foreach (var deviceGroup in deviceGroups) {
                if (m_ExpandMap.ContainsKey (deviceGroup.Key) == false) {
                    m_ExpandMap [deviceGroup.Key] = true;
                }
                var deviceItem = new ToolStripMenuItem(deviceGroup.Key, Resources.Device_16x16, OnClickDeviceNode) {
                        Tag = deviceGroup,
                        BackColor = SystemColors.GradientInactiveCaption,
                        ForeColor = SystemColors.InactiveCaptionText
                };
                deviceItem.Font = new Font(deviceItem.Font, FontStyle.Underline);
                items.Add (deviceItem);
                foreach (var panelSet in deviceGroup) {
                    var item = creator.Create (panelSet, deviceGroup.Key);
                    items.Add (item);
                }
            }
            return items;
        }

        /// <summary>
        /// Children are matched by comparing references with the OverlayData that the creator
        /// stored in each menu item's Tag.
        /// </summary>
        private bool IsMatch (ToolStripMenuItem menuItem, IPanelItem panelItem)
        {
            var overlayData = menuItem.Tag as OverlayData;
            return (overlayData != null) && (overlayData.PanelItem == panelItem);
        }

        /// <summary>
        /// Show or hide provided device groupings's panel item child menu
        /// items based on device group's expander state.
        /// </summary>
        private void UpdatePanelItemVisibility (ToolStripMenuItem deviceItem)
        {
            var grouping = deviceItem.Tag as IGrouping<string, IPanelItem>;
            if (grouping != null) {
                foreach (var panelItem in grouping) {
                    // For every panel item in the group, all menu items under the header's current
                    // parent are scanned, so the cost grows with group size times menu size.
                    foreach (var menuItem in deviceItem.GetCurrentParent ().Items.OfType<ToolStripMenuItem>().Where (item => IsMatch (item, panelItem))) {
                        // A child is visible only if its group is expanded and PanelStorage allows
                        // the item to be shown.
                        menuItem.Visible = m_ExpandMap [deviceItem.Text] && PanelStorage.CanBeShown (panelItem);
                    }
                }
            }
        }

        private bool IsMatch (ToolStripMenuItem menuItem, IPanelSet panelSet)
        {
            var overlayData = menuItem.Tag as OverlayData;
            return (overlayData != null) && (overlayData.PanelSet == panelSet);
        }

        /// <summary>
        /// Show or hide provided device groupings's child menus based on device
        /// group's expander state.
        /// </summary>
        private void UpdatePanelSetVisibility (ToolStripMenuItem deviceItem)
        {
            var grouping = deviceItem.Tag as IGrouping<string, IPanelSet>;
            if (grouping != null) {
                foreach (var panelSet in grouping) {
                    foreach (var menuItem in deviceItem.GetCurrentParent ().Items.OfType<ToolStripMenuItem>().Where (item => IsMatch (item, panelSet))) {
                        menuItem.Visible = m_ExpandMap [deviceItem.Text] && PanelStorage.CanBeShown (panelSet);
                    }
                }
            }
        }

        private void OnDropDownClosing (object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Only closes caused by an item click are checked, and the item under the cursor is
            // taken as the clicked one.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked) {
                Point mouseInDropList = m_DropDownButton.DropDown.PointToClient (Cursor.Position);
                ToolStripItem item = m_DropDownButton.DropDown.GetItemAt (mouseInDropList);
                if (item != null) {
                    var deviceItem = item.Tag as IGrouping<string, IPanelItem>;
                    if (deviceItem != null) {
                        // Cancelling the close keeps the drop-down open so that the toggled
                        // header's children can be seen appearing or disappearing.
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handle a mouse click on a device node and show/hide its child items
        /// </summary>
        private void OnClickDeviceNode (object sender, EventArgs args)
        {
            var deviceItem = sender as ToolStripMenuItem;
            if (deviceItem != null && m_ExpandMap.ContainsKey (deviceItem.Text)) {
                // Both updates are called because only the one whose grouping type matches the
                // header's Tag does any work.
                m_ExpandMap [deviceItem.Text] = !m_ExpandMap [deviceItem.Text];

                UpdatePanelItemVisibility (deviceItem);
                UpdatePanelSetVisibility (deviceItem);
            }
        }

        /// <summary>
        /// The map is keyed by header text alone, so a panel item group and a panel set group with
        /// the same key share one expanded flag.
        /// </summary>
        private Dictionary<string, bool> m_ExpandMap = new Dictionary<string, bool> ();
        private ToolStripDropDownButton m_DropDownButton;
    }
}
