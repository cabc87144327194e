/*
 * Shows a list of channel data records as navigator sub-items under a group caption item that is
 * indented beneath its parent. Assigning ChannelData copies the records and rebuilds the child
 * items, one ChannelNavigatorItem per record, in list order. ChannelItemFont is pushed down to
 * existing channel items and to nested channel groups. SyncSubItems reads ChannelItemFont, so a
 * font set before the data is assigned also reaches newly built items.
 */
using Syncfusion.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    /// <summary>
    /// A group caption item for channel navigation items.
    /// </summary>
    public class ChannelNavigatorGroupCaptionItem : NavigatorGroupCaptionItem
    {
        /// <summary>
        /// Null until the getter or setter first touches it; the getter then creates an empty list,
        /// so ChannelData is never null to callers.
        /// </summary>
        private List<ChannelData> m_ChannelData;

        private Font m_ChannelItemFont;

        /// <summary>
        /// Creates a new channel group item.
        /// </summary>
        public ChannelNavigatorGroupCaptionItem(NavigatorCaptionItem parent) : base(parent) { }

        /// <summary>
        /// Setting this replaces all sub-items; reading it returns the live internal list, not a
        /// copy.
        /// </summary>
        public IEnumerable<ChannelData> ChannelData
        {
            get
            {
                if (m_ChannelData == null)
                    m_ChannelData = new List<ChannelData>();
                return m_ChannelData;
            }
            set
            {
                // The sequence is copied, so later changes to the caller's collection do not
                // change the items. A null value is rejected by the List copy constructor.
                m_ChannelData = new List<ChannelData>(value);
                SyncSubItems();
            }
        }

        public Font ChannelItemFont
        {
            get { return m_ChannelItemFont; }
            set
            {
                m_ChannelItemFont = value;
                // Nested channel groups are updated recursively below, so one assignment reaches
                // every channel item in the subtree.
                foreach (ChannelNavigatorItem item in SubItems.OfType<ChannelNavigatorItem>())
                {
                    item.Font = m_ChannelItemFont;
                }
                foreach (ChannelNavigatorGroupCaptionItem item in SubItems.OfType<ChannelNavigatorGroupCaptionItem>())
                {
                    item.ChannelItemFont = m_ChannelItemFont;
                }
            }
        }

        /// <summary>
        /// Rebuilds the sub-items from ChannelData, keeping the group open or closed as it was
        /// before the rebuild.
        /// </summary>
        private void SyncSubItems()
        {
            bool wasOpen;
            bool isVisible;
            bool isSelected;
            ChannelNavigatorItem navigatorItem;

            // The group is closed before its sub-items are replaced and reopened afterwards, so an
            // open group ends up open again showing the new items.
            wasOpen = IsGroupOpen;
            if (wasOpen)
                CloseGroup();

            // Old items are disposed, not just removed, because each rebuild creates new ones.
            ClearAndDisposeSubItems();

            // Every rebuilt item starts visible and unselected.
            isVisible = true;
            isSelected = false;
            foreach (ChannelData trace in ChannelData)
            {
                navigatorItem = new ChannelNavigatorItem(Environment, trace, isSelected, isVisible, this);
                navigatorItem.Font = ChannelItemFont;
                SubItems.Add(navigatorItem);
            }

            if (wasOpen)
                OpenGroup();
        }
    }
}
