using System;
using System.Collections.Generic;
using System.Linq;
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    /// <summary>
    /// The distinct channel group class is designed to support grouping of a channel list.   
    /// </summary>
    public class ChannelDataGroup
    {
        #region Member Fields

        /// <summary>
        /// Exactly one of m_Channels or m_Groups is set, chosen by the constructor; the other stays
        /// null.
        /// </summary>
        private bool m_IsGroupOfGroups;
        private String m_Text;
        private List<ChannelData> m_Channels;
        private List<ChannelDataGroup> m_Groups;

        #endregion // Member Fields

        #region Constructors

        /// <summary>
        /// Create a new ChannelDataGroup containing ChannelData objects.
        /// </summary>
        /// <param name="text">The text to display.</param>
        /// <param name="channels">The channels to display.</param>
        public ChannelDataGroup(string text, IEnumerable<ChannelData> channels)
        {
            m_Text = text;
            m_IsGroupOfGroups = false;
            // A null channel sequence produces an empty group instead of failing.
            if (channels == null)
            {
                m_Channels = new List<ChannelData>();
            }
            else
            {
                m_Channels = new List<ChannelData>(channels);
            }
        }

        /// <summary>
        /// Create a new ChannelDataGroup for a sub tree of ChannelDataGroup objects.
        /// </summary>
        /// <param name="text">The text to display.</param>
        /// <param name="groups">The sub groups.</param>
        public ChannelDataGroup(string text, IEnumerable<ChannelDataGroup> groups)
        {
            m_Text = text;
            m_IsGroupOfGroups = true;
            if (groups == null)
            {
                m_Groups = new List<ChannelDataGroup>();
            }
            else
            {
                m_Groups = new List<ChannelDataGroup>(groups);
            }
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Is this group of ChannelDataGroup objects.
        /// </summary>
        public bool IsGroupOfGroups
        {
            get
            {
                return m_IsGroupOfGroups;
            }
        }

        /// <summary>
        /// The channels data objects.
        /// </summary>
        public IEnumerable<ChannelData> Channels
        {
            // This returns null for a group of groups; use Groups in that case.
            get
            {
                return m_Channels;
            }
        }

        /// <summary>
        /// The channel data sub groups.
        /// </summary>
        public IEnumerable<ChannelDataGroup> Groups
        {
            get
            {
                // This returns null for a channel group.
                return m_Groups;
            }
        }

        /// <summary>
        /// The text to display for the group.
        /// </summary>
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

        /// <summary>
        /// Count of channels if interating all group elements.
        /// </summary>
        public int ChannelCount
        {
            // Counts recursively through nested groups, so a group of groups reports the total
            // number of leaf channels.
            get
            {
                if (m_IsGroupOfGroups)
                {
                    if (m_Groups == null)
                        return 0;
                    else
                    {
                        int count = 0;
                        foreach (ChannelDataGroup element in m_Groups)
                        {
                            count += element.ChannelCount;
                        }
                        return count;
                    }
                }
                else
                {
                    if (m_Channels == null)
                        return 0;
                    else
                        return m_Channels.Count;
                }
            }
        }
        #endregion // Properties

        /// <summary>
        /// Group the channels by detector.
        /// </summary>
        /// <param name="channels">The channels to group.</param>
        /// <returns>Set of groups of channels based on the detector name.</returns>
        public static ChannelDataGroup ChannelDataGroupedByDetector(IEnumerable<ChannelData> channels)
        {
            var distinctDetectors = new List<string>();
            // The input is enumerated here and again once per detector, so it must be safe to
            // enumerate more than once.
            foreach (ChannelData channel in channels)
            {
                // Detectors are collected in order of first appearance; the final order comes from
                // the sort below.
                if (!distinctDetectors.Contains(channel.Device, StringComparer.CurrentCultureIgnoreCase))
                {
                    distinctDetectors.Add(channel.Device);
                }
            }

            var groupedChannels = new List<ChannelDataGroup>(distinctDetectors.Count);

            foreach (string detector in distinctDetectors)
            {
                var detectorChannels = channels.Where(channel => channel.Device.Equals(detector, StringComparison.CurrentCultureIgnoreCase));
                var detectorList = new List<ChannelData>(detectorChannels);
                detectorList.Sort(new ChannelDataComparer());
                groupedChannels.Add(new ChannelDataGroup(detector, detectorList));
            }
            // Groups are ordered by ChannelGroupComparer, and channels within each group by
            // ChannelDataComparer.
            groupedChannels.Sort(new ChannelGroupComparer());

            return new ChannelDataGroup(Properties.Resources.NAME_CAPTION_CHANNEL_NAVIGATOR, groupedChannels);
        }

        public static ChannelDataGroup ChannelDataGroupedByEvaluationFlag(IEnumerable<ChannelData> channels)
        {
            // Both groups are always created, even when one of them has no channels.
            var groupedChannels = new List<ChannelDataGroup>(2);

            // The input is enumerated twice, once for each flag value.
            var evalChannels = channels.Where(channel => channel.IsEvaluationChannel);
            var evalList = new List<ChannelData>(evalChannels);
            evalList.Sort(new ChannelDataComparer());
            groupedChannels.Add(new ChannelDataGroup("Evaluation Channels", evalList));

            var nonEvalChannels = channels.Where(channel => !channel.IsEvaluationChannel);
            var nonEvalList = new List<ChannelData>(nonEvalChannels);
            nonEvalList.Sort(new ChannelDataComparer());
            groupedChannels.Add(new ChannelDataGroup("Nonevaluation Channels", nonEvalList));

            return new ChannelDataGroup(Properties.Resources.NAME_CAPTION_CHANNEL_NAVIGATOR, groupedChannels);
        }

        public static ChannelDataGroup FlatChannelDataGroup(IEnumerable<ChannelData> channels)
        {
            // The input is copied before sorting, so the caller's sequence is never reordered.
            var channelList = new List<ChannelData>(channels);
            channelList.Sort(new ChannelDataComparer());
            return new ChannelDataGroup(Properties.Resources.NAME_CAPTION_CHANNEL_NAVIGATOR, channelList);
        }

    }
}
