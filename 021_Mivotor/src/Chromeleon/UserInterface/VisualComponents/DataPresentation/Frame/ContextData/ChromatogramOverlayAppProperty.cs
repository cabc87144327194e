/*
 * Keeps the set of chromatogram overlays for one view as an ordered list of items, each flagged
 * permanent or not, with an optional fixed channel, and turns that list into injection and channel
 * pairs to draw. The toggle, add, remove and replace methods leave the list as it is. They build a
 * new list and pass it to the hint constructor, which puts a current-chromatogram entry at the
 * front when none is present. GetChromatograms resolves each item against the caller's current
 * injection and channel through a factory delegate, then drops duplicates and sorts. Two keyed
 * stores map string ids to overlay data and to retention-time windows. ChromatogramZoomArea picks
 * the peaks and components whose time falls inside such a window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    /// <summary>
    /// An instance holds an ordered list of overlay hints plus an optional fixed channel. The list
    /// is null until a constructor fills it or Items is first read. The editing methods only read
    /// it and return new instances where something changed; only the private GetChromatograms
    /// appends to it.
    /// </summary>
    public class ChromatogramOverlayData : ICloneable
    {
        public const string DATA_ID = "ChromatogramOverlayData";

        /// <summary>
        /// GetChromatograms calls this factory once per resolved item, passing the injection and
        /// channel chosen for the item's overlay type. A null return drops that item from the
        /// result.
        /// </summary>
        public delegate OverlayedChromatogram CreateOverlayedChromatogramDelegate(
            ChromatogramOverlayItem chromatogramOverlayItem, IInjection currentInjection,
            IChannel currentChannel);

        /// <summary>
        /// Each hint pairs an item with its IsPermanent flag. The same item can appear twice, once
        /// per flag, as TogglePermanentOverlays produces.
        /// </summary>
        private List<OverlayHint<ChromatogramOverlayItem>> m_Items;

        /// <summary>
        /// Only the constructor that takes plain items sets this. The hint constructor never does,
        /// so new instances made by the editing methods and by Clone have it null.
        /// </summary>
        private IChannel m_FixedChannel = null;

        /// <summary>
        /// Compares names ignoring case under the invariant culture, so "UV_1" and "uv_1" match.
        /// Two nulls count as equal; a single null counts as unequal.
        /// </summary>
        static bool IsSameChannel(string channel1, string channel2)
        {
            if (channel1 == null && channel2 == null)
                return true;
            if (channel1 == null || channel2 == null)
                return false;

            return
                0 == String.Compare(channel1, channel2, true,
                    CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Goes through Channel.Equals, so the object overload of ToggleChannel compares channels
        /// by that rule and not by the name rule above.
        /// </summary>
        static bool IsSameChannel(IChannel channel1, IChannel channel2)
        {
            return Channel.Equals(channel1, channel2);
        }

        /// <summary>
        /// Duplicate test for GetChromatograms. An entry whose chromatogram could not be loaded
        /// matches an existing entry with the same channel name (case-insensitive) and the same
        /// injection (==). A loaded one matches only the same Chromatogram (==), so two items that
        /// resolve to one loaded trace give a single entry.
        /// </summary>
        private static bool ContainsChromatogram(List<OverlayedChromatogram> list, OverlayedChromatogram chmOverlay)
        {
            foreach (OverlayedChromatogram overlay in list)
            {
                if (chmOverlay.Chromatogram == null)
                {
                    if (IsSameChannel(chmOverlay.ChannelName, overlay.ChannelName) &&
                        chmOverlay.Injection == overlay.Injection)
                        return true;
                }
                else
                {
                    if (overlay.Chromatogram == chmOverlay.Chromatogram)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Static counterpart of ContainsOverlay for any hint sequence: true when an entry with the
        /// given permanence holds an item that Equals the argument.
        /// </summary>
        public static bool ContainsChromatogramOverlayItem(IEnumerable<OverlayHint<ChromatogramOverlayItem>> list,
            ChromatogramOverlayItem chromatogramOverlayItem, bool permanent)
        {
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in list)
            {
                if (overlayItem.IsPermanent == permanent && overlayItem.OverlayItem.Equals(chromatogramOverlayItem))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Default factory. The result is never null, so every item it is given yields an entry.
        /// </summary>
        private static OverlayedChromatogram CreateOverlayedChromatogram(ChromatogramOverlayItem overlayItem,
            IInjection injection, IChannel channel)
        {
            OverlayedChromatogram
                ret = new OverlayedChromatogram();
            ret.Injection = injection;
            ret.Channel = channel;
            ret.OverlayItem = overlayItem;
            // The chromatogram is looked up only when both coordinates are present; otherwise it
            // stays null.
            if (injection != null && channel != null)
            {
                // Any exception from the lookup is swallowed, leaving Chromatogram null, so
                // ContainsChromatogram then falls back to matching by channel name and injection.
                try
                {
                    ret.Chromatogram = injection.TryGetChromatogram(channel);
                }
                catch
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Leaves the list null; Items supplies an empty one on first read.
        /// </summary>
        public ChromatogramOverlayData()
        {
        }

        public ChromatogramOverlayData(IEnumerable<ChromatogramOverlayItem> items)
            : this(items, null)
        {
        }

        /// <summary>
        /// Wraps every item as a permanent hint, in input order. Null or empty input leaves the
        /// list null and keeps only the fixed channel.
        /// </summary>
        public ChromatogramOverlayData(IEnumerable<ChromatogramOverlayItem> items, IChannel fixedChannel)
        {
            m_FixedChannel = fixedChannel;
            if (items == null)
            {
                return;
            }

            if (items.Count() == 0)
            {
                return;
            }

            m_Items = new List<OverlayHint<ChromatogramOverlayItem>>();
            bool currentChromContained = false;
            foreach (ChromatogramOverlayItem overlayItem in items)
            {
                m_Items.Add(new OverlayHint<ChromatogramOverlayItem>(overlayItem, true));
                if (overlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChromatogram)
                {
                    currentChromContained = true;
                }
            }

            // With no CurrentChromatogram item, a current-chromatogram hint made with the
            // single-argument constructor goes to index 0: items A, B become [current,
            // A(permanent), B(permanent)].
            if (!currentChromContained)
            {
                m_Items.Insert(0, new OverlayHint<ChromatogramOverlayItem>(ChromatogramOverlayItem.CurrentChromatogram));
            }
        }

        /// <summary>
        /// Used by all the editing methods and by Clone. The sequence is copied into a new list, so
        /// later changes to the caller's list do not reach this instance. Null or empty input
        /// leaves the list null.
        /// </summary>
        public ChromatogramOverlayData(IEnumerable<OverlayHint<ChromatogramOverlayItem>> items)
        {
            if (items == null)
            {
                return;
            }

            if (items.Count() == 0)
            {
                return;
            }

            m_Items = new List<OverlayHint<ChromatogramOverlayItem>>(items);
            bool currentChromContained = false;
            // Stops at the first current-chromatogram entry, since one is enough to skip the
            // insertion below.
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in items)
            {
                if (overlayItem.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChromatogram)
                {
                    currentChromContained = true;
                    break;
                }
            }

            if (!currentChromContained)
            {
                m_Items.Insert(0, new OverlayHint<ChromatogramOverlayItem>(ChromatogramOverlayItem.CurrentChromatogram));
            }
        }

        /// <summary>
        /// False for a null or empty list. True for two or more entries, whatever they are. For one
        /// entry, true only if it is not the current chromatogram: [current] gives false, [A] gives
        /// true.
        /// </summary>
        public bool ContainsOverlaysExceptCurrentChromatogram
        {
            get
            {
                if (m_Items == null)
                    return false;
                if (m_Items.Count == 0)
                    return false;

                if (m_Items.Count > 1)
                    return true;

                return m_Items[0].OverlayItem.OverlayType != ChromatogramOverlayItemType.CurrentChromatogram;
            }
        }

        /// <summary>
        /// Creates the list on first read, so callers never get null. After this read, the null
        /// checks in other members no longer see a null list.
        /// </summary>
        public IEnumerable<OverlayHint<ChromatogramOverlayItem>> Items
        {
            get
            {
                if (m_Items == null)
                    m_Items = new List<OverlayHint<ChromatogramOverlayItem>>();
                return m_Items;
            }
        }

        public bool HasFixedChannelSpecified
        {
            get
            {
                return m_FixedChannel != null;
            }
        }

        public IChannel FixedChannel
        {
            get
            {
                return m_FixedChannel;
            }
        }

        /// <summary>
        /// True when an item on this channel name is a fixed-channel overlay (for any injection) or
        /// a fixed chromatogram of exactly currentInjection, compared by reference with ==. Items
        /// without a channel are skipped, and permanence is ignored.
        /// </summary>
        public bool ContainsChannelOfCurrentInjection(string channelName, IInjection currentInjection)
        {
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
            {
                if (overlayItem.OverlayItem.Channel != null && IsSameChannel(overlayItem.OverlayItem.Channel.ChannelName, channelName))
                {
                    switch (overlayItem.OverlayItem.OverlayType)
                    {
                        case ChromatogramOverlayItemType.FixedChannelCurrentInjection:
                            return true;

                        case ChromatogramOverlayItemType.FixedChromatogram:
                            if (overlayItem.OverlayItem.Injection == currentInjection)
                                return true;
                            break;
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Same test, limited to entries whose IsPermanent equals permanent.
        /// </summary>
        public bool ContainsChannelOfCurrentInjection(string channelName, IInjection currentInjection, bool permanent)
        {
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
            {
                if (overlayItem.IsPermanent == permanent &&
                    overlayItem.OverlayItem.Channel != null && IsSameChannel(overlayItem.OverlayItem.Channel.ChannelName, channelName))
                {
                    switch (overlayItem.OverlayItem.OverlayType)
                    {
                        case ChromatogramOverlayItemType.FixedChannelCurrentInjection:
                            return true;

                        case ChromatogramOverlayItemType.FixedChromatogram:
                            if (overlayItem.OverlayItem.Injection == currentInjection)
                                return true;
                            break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when there is a current-channel overlay of this injection (on any channel), or a
        /// fixed chromatogram of this injection whose channel name matches currentChannel.
        /// Injections are compared by reference, and permanence is ignored.
        /// </summary>
        public bool ContainsInjectionOfCurrentChannel(IInjection injection, string currentChannel)
        {
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
            {
                switch (overlayItem.OverlayItem.OverlayType)
                {
                    case ChromatogramOverlayItemType.CurrentChannelFixedInjection:
                        if (overlayItem.OverlayItem.Injection == injection)
                            return true;
                        break;
                    case ChromatogramOverlayItemType.FixedChromatogram:
                        if (overlayItem.OverlayItem.Injection == injection &&
                            IsSameChannel(overlayItem.OverlayItem.Channel.ChannelName, currentChannel))
                            return true;
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test, limited to entries of the given permanence.
        /// </summary>
        public bool ContainsInjectionOfCurrentChannel(IInjection injection, string currentChannel, bool permanent)
        {
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
            {
                if (overlayItem.IsPermanent == permanent)
                {
                    switch (overlayItem.OverlayItem.OverlayType)
                    {
                        case ChromatogramOverlayItemType.CurrentChannelFixedInjection:
                            if (overlayItem.OverlayItem.Injection == injection)
                                return true;
                            break;
                        case ChromatogramOverlayItemType.FixedChromatogram:
                            if (overlayItem.OverlayItem.Injection == injection &&
                                IsSameChannel(overlayItem.OverlayItem.Channel.ChannelName, currentChannel))
                                return true;
                            break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Looks only at fixed-chromatogram items, matching the injection by reference and the
        /// channel name case-insensitively through the item's ChannelName property.
        /// </summary>
        public bool ContainsFixedOverlay(IInjection injection, string channel)
        {
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
            {
                ChromatogramOverlayItemType type = overlayItem.OverlayItem.OverlayType;
                if (type == ChromatogramOverlayItemType.FixedChromatogram &&
                    overlayItem.OverlayItem.Injection == injection && IsSameChannel(overlayItem.OverlayItem.ChannelName, channel))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only temporary entries on the channel are toggled. Permanent entries, and temporary
        /// entries without a channel, such as the current trace and fixed-injection overlays, are
        /// copied unchanged.
        /// </summary>
        public ChromatogramOverlayData ToggleChannel(string channelName, IInjection currentInjection)
        {
            // containsChannel records whether any entry was dropped; that alone decides between
            // removing and adding.
            List<OverlayHint<ChromatogramOverlayItem>> res = new List<OverlayHint<ChromatogramOverlayItem>>();
            bool containsChannel = false;
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
            {
                if (overlayItem.IsPermanent || overlayItem.OverlayItem.Channel == null)
                {
                    res.Add(overlayItem);
                    continue;
                }
                if (overlayItem.OverlayItem.Channel != null)
                {
                    if (!IsSameChannel(overlayItem.OverlayItem.ChannelName, channelName))
                    {
                        res.Add(overlayItem);
                        continue;
                    }

                    // On the toggled channel, only entries that show it for the current injection
                    // are dropped: any fixed-channel overlay, or a fixed chromatogram of
                    // currentInjection. A fixed chromatogram of another injection, and entries of
                    // other types, stay.
                    switch (overlayItem.OverlayItem.OverlayType)
                    {
                        case ChromatogramOverlayItemType.FixedChannelCurrentInjection:
                        case ChromatogramOverlayItemType.FixedChromatogram:
                            if (overlayItem.OverlayItem.OverlayType == ChromatogramOverlayItemType.FixedChannelCurrentInjection ||
                                (overlayItem.OverlayItem.OverlayType == ChromatogramOverlayItemType.FixedChromatogram &&
                                overlayItem.OverlayItem.Injection == currentInjection))
                            {
                                containsChannel = true;
                            }
                            else
                                res.Add(overlayItem);
                            break;
                        default:
                            res.Add(overlayItem);
                            break;
                    }
                }
            }

            // Nothing was dropped, so the channel is added as a fixed-channel overlay with no
            // injection, built from the name alone. Toggling "UV_1" on a list without it appends
            // the entry; toggling again removes it.
            if (!containsChannel)
            {
                res.Add(new OverlayHint<ChromatogramOverlayItem>(new ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChannelCurrentInjection, null, new Channel(channelName))));
            }

            // The hint constructor puts a current-chromatogram entry at the front if the result
            // lacks one.
            return new ChromatogramOverlayData(res);
        }

        /// <summary>
        /// Works like the name-based overload but only on entries of one permanence. Channels are
        /// compared with Channel.Equals, and an added entry carries the permanent flag.
        /// </summary>
        public ChromatogramOverlayData ToggleChannel(IChannel channel, IInjection currentInjection, bool permanent)
        {
            List<OverlayHint<ChromatogramOverlayItem>> res = new List<OverlayHint<ChromatogramOverlayItem>>();
            bool containsChannel = false;
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
            {
                // Entries of the other permanence are copied unchanged, whatever their channel.
                if (overlayItem.IsPermanent != permanent)
                {
                    res.Add(overlayItem);
                }
                else
                {
                    if (!IsSameChannel(overlayItem.OverlayItem.Channel, channel))
                    {
                        res.Add(overlayItem);
                        continue;
                    }

                    switch (overlayItem.OverlayItem.OverlayType)
                    {
                        case ChromatogramOverlayItemType.FixedChannelCurrentInjection:
                        case ChromatogramOverlayItemType.FixedChromatogram:
                            if (overlayItem.OverlayItem.OverlayType == ChromatogramOverlayItemType.FixedChannelCurrentInjection ||
                                (overlayItem.OverlayItem.OverlayType == ChromatogramOverlayItemType.FixedChromatogram &&
                                overlayItem.OverlayItem.Injection == currentInjection))
                            {
                                containsChannel = true;
                            }
                            else
                                res.Add(overlayItem);
                            break;
                        default:
                            res.Add(overlayItem);
                            break;
                    }
                }
            }

            if (!containsChannel)
            {
                // The new entry has no injection, so it resolves against the current injection
                // when chromatograms are built.
                res.Add(new OverlayHint<ChromatogramOverlayItem>(new ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChannelCurrentInjection, null, channel), permanent));
            }

            return new ChromatogramOverlayData(res);
        }

        /// <summary>
        /// Toggles an injection for the current channel, among entries of the given permanence
        /// only. A current-channel overlay of the injection is dropped, and so is a fixed
        /// chromatogram of it on currentChannel. The current chromatogram is never dropped.
        /// </summary>
        public ChromatogramOverlayData ToggleInjection(IInjection injection, IInjection currentInjection, string currentChannel, bool permanent)
        {
            List<OverlayHint<ChromatogramOverlayItem>> res = new List<OverlayHint<ChromatogramOverlayItem>>();
            bool containsInjection = false;
            bool remove = false;
            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
            {
                // Reset for each entry, so one removal does not drop the entries after it.
                remove = false;
                if (overlayItem.IsPermanent == permanent)
                {
                    switch (overlayItem.OverlayItem.OverlayType)
                    {
                        case ChromatogramOverlayItemType.CurrentChromatogram:
                            break;
                        case ChromatogramOverlayItemType.CurrentChannelFixedInjection:
                            if (injection == overlayItem.OverlayItem.Injection)
                                remove = true;
                            break;
                        case ChromatogramOverlayItemType.FixedChromatogram:
                            if (injection == overlayItem.OverlayItem.Injection &&
                                IsSameChannel(currentChannel, overlayItem.OverlayItem.ChannelName))
                                remove = true;
                            break;
                    }
                }

                if (remove)
                    containsInjection = true;
                else
                    res.Add(overlayItem);
            }

            // Nothing was dropped, so a current-channel overlay of the injection, with no channel
            // and the given flag, is appended at the end.
            if (!containsInjection)
            {
                res.Add(new OverlayHint<ChromatogramOverlayItem>(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, injection, null), permanent));
            }

            return new ChromatogramOverlayData(res);
        }

        /// <summary>
        /// Drops temporary entries of one type and keeps permanent entries and other types in
        /// order. When the list is null or nothing matched, the same instance is returned instead
        /// of a copy.
        /// </summary>
        internal ChromatogramOverlayData RemoveAllTemporaryOverlays(ChromatogramOverlayItemType overlayType)
        {
            if (m_Items == null)
                return this;

            List<OverlayHint<ChromatogramOverlayItem>> res = new List<OverlayHint<ChromatogramOverlayItem>>();
            foreach (OverlayHint<ChromatogramOverlayItem> overlayHint in Items)
            {
                if (overlayHint.IsPermanent || overlayHint.OverlayItem.OverlayType != overlayType)
                    res.Add(overlayHint);
            }

            // Equal counts mean nothing was dropped, since res only ever holds a subset of Items.
            if (res.Count == Items.Count())
                return this;

            return new ChromatogramOverlayData(res);
        }

        /// <summary>
        /// Replaces all temporary overlays of the concerned type by the new overlays.
        /// </summary>
        internal ChromatogramOverlayData ReplaceTemporayOverlays(List<ChromatogramOverlayItem> overlayItems)
        {
            // A null or empty list returns this unchanged.
            if (overlayItems == null)
                return this;

            ChromatogramOverlayItem itemFst = overlayItems.FirstOrDefault();
            if (itemFst == null)
                return this;

            // The type to clear comes from the first item only. With items [A of type X, B of type
            // Y], only temporary X entries are removed, yet both A and B are appended.
            ChromatogramOverlayItemType overlayType = itemFst.OverlayType;

            List<OverlayHint<ChromatogramOverlayItem>> res = new List<OverlayHint<ChromatogramOverlayItem>>();
            foreach (OverlayHint<ChromatogramOverlayItem> overlayHint in Items)
            {
                if (overlayHint.IsPermanent || overlayHint.OverlayItem.OverlayType != overlayType)
                {
                    res.Add(overlayHint);
                }
            }


            // New items go after the kept entries, each as a single-argument hint.
            foreach (ChromatogramOverlayItem item in overlayItems)
            {
                res.Add(new OverlayHint<ChromatogramOverlayItem>(item));
            }

            return new ChromatogramOverlayData(res);
        }

        /// <summary>
        /// The direction comes from the first selected item alone. If it is not yet present as a
        /// permanent entry, every selected item is added twice: as a single-argument hint and as a
        /// permanent hint. Otherwise each gets only the single-argument hint. For [A] with no
        /// permanent A, the result starts [A, A(permanent)]; a second call starts [A].
        /// </summary>
        internal ChromatogramOverlayData TogglePermanentOverlays(List<ChromatogramOverlayItem> selectedOverlays)
        {
            if (selectedOverlays == null)
                return this;

            List<OverlayHint<ChromatogramOverlayItem>> res = new List<OverlayHint<ChromatogramOverlayItem>>();
            bool overlayWasAdded = true;
            bool firstTest = true;
            foreach (ChromatogramOverlayItem overlayItem in selectedOverlays)
            {
                if (firstTest)
                {
                    overlayWasAdded = !ContainsOverlay(overlayItem, true);
                    firstTest = false;
                }
                res.Add(new OverlayHint<ChromatogramOverlayItem>(overlayItem));
                if (overlayWasAdded)
                {
                    res.Add(new OverlayHint<ChromatogramOverlayItem>(overlayItem, true));
                }
            }

            bool copyOverlayItem;
            // Existing entries equal to any selected item are dropped, whatever their flag,
            // because the selected items were re-added above. The remaining entries follow them in
            // their old order.
            foreach (OverlayHint<ChromatogramOverlayItem> existingOverlayItem in Items)
            {
                copyOverlayItem = true;
                foreach (ChromatogramOverlayItem selectedOverlayItem in selectedOverlays)
                {
                    if (existingOverlayItem.OverlayItem.Equals(selectedOverlayItem))
                    {
                        copyOverlayItem = false;
                        break;
                    }
                }
                if (copyOverlayItem)
                {
                    res.Add(existingOverlayItem);
                }
            }

            return new ChromatogramOverlayData(res);
        }

        /// <summary>
        /// Matches by Equals, regardless of permanence. A null item or a null list gives false.
        /// </summary>
        public bool ContainsOverlay(ChromatogramOverlayItem overlayItem)
        {
            if (overlayItem == null)
                return false;

            if (m_Items == null)
                return false;

            foreach (OverlayHint<ChromatogramOverlayItem> overlayHint in Items)
            {
                if (overlayHint.OverlayItem.Equals(overlayItem))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same match, limited to entries whose flag equals permanent.
        /// </summary>
        public bool ContainsOverlay(ChromatogramOverlayItem overlayItem, bool permanent)
        {
            if (overlayItem == null)
                return false;

            if (m_Items == null)
                return false;

            foreach (OverlayHint<ChromatogramOverlayItem> overlayHint in Items)
            {
                if (overlayHint.IsPermanent == permanent && overlayHint.OverlayItem.Equals(overlayItem))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every entry equal to the item with the given permanence, so a copy with the
        /// other flag stays. Returns this for a null item or a null list; otherwise it returns a
        /// new instance even when nothing matched.
        /// </summary>
        public ChromatogramOverlayData RemoveOverlay(ChromatogramOverlayItem overlayItem, bool permanent)
        {
            if (overlayItem == null)
                return this;

            if (m_Items == null)
                return this;

            List<OverlayHint<ChromatogramOverlayItem>> newItems = new List<OverlayHint<ChromatogramOverlayItem>>();
            foreach (OverlayHint<ChromatogramOverlayItem> overlayHint in Items)
            {
                if (overlayHint.IsPermanent != permanent || !overlayHint.OverlayItem.Equals(overlayItem))
                {
                    newItems.Add(overlayHint);
                }
            }

            return new ChromatogramOverlayData(newItems);
        }

        /// <summary>
        /// Returns this when an entry with the same item and flag already exists. Otherwise it
        /// copies the current list and appends the new hint at the end.
        /// </summary>
        public ChromatogramOverlayData AddOverlay(ChromatogramOverlayItem overlayItem, bool permanent)
        {
            if (overlayItem == null)
                return this;

            if (ContainsOverlay(overlayItem, permanent))
                return this;

            return new ChromatogramOverlayData(new List<OverlayHint<ChromatogramOverlayItem>>(m_Items)
                                                   {
                                                       new OverlayHint
                                                           <ChromatogramOverlayItem>(
                                                           overlayItem, permanent)
                                                   });
        }

        /// <summary>
        /// Collects distinct injections in order of first appearance. Current-chromatogram items
        /// contribute currentInjection when it is not null, and current-channel overlays contribute
        /// their own injection. Fixed-chromatogram and fixed-channel items add nothing.
        /// </summary>
        public IList<IInjection> GetInjections(IInjection currentInjection)
        {
            List<IInjection> injections = new List<IInjection>();

            foreach (OverlayHint<ChromatogramOverlayItem> item in Items)
            {
                if (item.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChromatogram)
                {
                    if (currentInjection != null && !injections.Contains(currentInjection))
                        injections.Add(currentInjection);
                }
                else if (item.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChannelFixedInjection)
                {
                    if (item.OverlayItem.Injection != null)
                    {
                        if (!injections.Contains(item.OverlayItem.Injection))
                            injections.Add(item.OverlayItem.Injection);
                    }
                }
            }

            return injections;
        }

        /// <summary>
        /// Uses the default factory, removes duplicates, sorts, and includes the current
        /// chromatogram.
        /// </summary>
        public IEnumerable<OverlayedChromatogram> GetFilteredChromatograms(IInjection currentInjection,
                                                                           IChannel currentChannel)
        {
            return GetChromatograms(currentInjection, currentChannel, CreateOverlayedChromatogram, true, true);
        }

        /// <summary>
        /// As above, but the current-chromatogram entry, and the list insertion that may go with
        /// it, are skipped when addCurrentChromatogram is false.
        /// </summary>
        public IEnumerable<OverlayedChromatogram> GetFilteredChromatograms(IInjection currentInjection,
                                                                           IChannel currentChannel, bool addCurrentChromatogram)
        {
            return GetChromatograms(currentInjection, currentChannel, CreateOverlayedChromatogram, true, true, addCurrentChromatogram);
        }

        /// <summary>
        /// Entry point for a caller-supplied factory; the current chromatogram is always included.
        /// </summary>
        public IEnumerable<OverlayedChromatogram> GetChromatograms(IInjection currentInjection,
                                                                   IChannel currentChannel,
                                                                   CreateOverlayedChromatogramDelegate
                                                                       createOverlaidChromatogram,
                                                                   bool removeDuplicates,
                                                                   bool sortList)
        {
            return GetChromatograms(currentInjection, currentChannel, createOverlaidChromatogram, removeDuplicates, sortList, true);
        }

        /// <summary>
        /// Builds entries in two passes. First, each current-chromatogram item yields one entry for
        /// currentInjection and currentChannel, without any duplicate check. Then every other item
        /// is resolved by type, and each non-null result is added unless removeDuplicates finds a
        /// match already in the list, current entries included.
        /// </summary>
        private IEnumerable<OverlayedChromatogram> GetChromatograms(IInjection currentInjection,
                                                                   IChannel currentChannel,
                                                                   CreateOverlayedChromatogramDelegate
                                                                       createOverlaidChromatogram,
                                                                   bool removeDuplicates,
                                                                   bool sortList,
                                                                   bool addCurrentChromatogram)
        {
            List<OverlayedChromatogram> res = new List<OverlayedChromatogram>();
            // A null factory falls back to CreateOverlayedChromatogram.
            if (createOverlaidChromatogram == null)
            {
                createOverlaidChromatogram = CreateOverlayedChromatogram;
            }
            bool currentChromContained = false;
            if (addCurrentChromatogram)
            {
                foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
                {
                    if (overlayItem.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChromatogram)
                    {
                        res.Add(createOverlaidChromatogram(overlayItem.OverlayItem, currentInjection, currentChannel));
                        currentChromContained = true;
                    }
                }
            }


            // With no current-chromatogram item, one is appended to this instance's own list, so
            // the change stays on the object and later calls find it. Items was read in the loop
            // above, so m_Items is not null here.
            if (addCurrentChromatogram && !currentChromContained)
            {
                var chromOverlayItem = ChromatogramOverlayItem.CurrentChromatogram;
                m_Items.Add(new OverlayHint<ChromatogramOverlayItem>(chromOverlayItem));
                res.Add(createOverlaidChromatogram(chromOverlayItem, currentInjection, currentChannel));
            }

            foreach (OverlayHint<ChromatogramOverlayItem> overlayItem in Items)
            {
                OverlayedChromatogram chrom = null;
                // The overlay type decides where each coordinate comes from. A current-channel
                // overlay takes the item's injection with currentChannel. A fixed-channel overlay
                // takes currentInjection with the item's channel. A fixed chromatogram takes both
                // from the item.
                switch (overlayItem.OverlayItem.OverlayType)
                {
                    case ChromatogramOverlayItemType.CurrentChromatogram:
                        break;
                    case ChromatogramOverlayItemType.CurrentChannelFixedInjection:
                        chrom = createOverlaidChromatogram(overlayItem.OverlayItem, overlayItem.OverlayItem.Injection, currentChannel);
                        break;
                    case ChromatogramOverlayItemType.FixedChannelCurrentInjection:
                        chrom = createOverlaidChromatogram(overlayItem.OverlayItem, currentInjection, overlayItem.OverlayItem.Channel);
                        break;
                    case ChromatogramOverlayItemType.FixedChromatogram:
                        chrom = createOverlaidChromatogram(overlayItem.OverlayItem, overlayItem.OverlayItem.Injection, overlayItem.OverlayItem.Channel);
                        break;
                    default:
                        break;
                }

                if (chrom != null)
                {
                    if (!removeDuplicates || !ContainsChromatogram(res, chrom))
                        res.Add(chrom);
                }
            }

            // The order comes from ChromatogramOverlayOrder.Instance, not from the list order
            // built above.
            if (sortList)
                res.Sort(ChromatogramOverlayOrder.Instance);

            return res;
        }

        #region ICloneable Members

        /// <summary>
        /// Copies the hint list through the hint constructor; the fixed channel is not carried
        /// over.
        /// </summary>
        public object Clone()
        {
            return new ChromatogramOverlayData(Items);
        }

        #endregion
    }

    /// <summary>
    /// Maps string ids to overlay data. Remove and AddOrSet change this instance's dictionary and
    /// return a new wrapper around that same dictionary, so the old and new objects see the same
    /// contents. Only Clone builds a separate dictionary.
    /// </summary>
    public class ChromatogramOverlayDataPrinterLayout : ICloneable
    {
        public const string DATA_ID = "ChromatogramOverlayDataPrinterLayout";

        private Dictionary<string, ChromatogramOverlayData> m_ChromatogramOverlayDataCollection;

        public ChromatogramOverlayDataPrinterLayout()
        {
            m_ChromatogramOverlayDataCollection = new Dictionary<string, ChromatogramOverlayData>();
        }

        private ChromatogramOverlayDataPrinterLayout(Dictionary<string, ChromatogramOverlayData> chromatogramOverlayDataCollection)
        {
            m_ChromatogramOverlayDataCollection = chromatogramOverlayDataCollection;
        }

        /// <summary>
        /// Used by Clone. Each entry gets new items rebuilt from type, injection and channel and
        /// wrapped with the single-argument hint constructor, so the source IsPermanent flags are
        /// not passed on.
        /// </summary>
        private ChromatogramOverlayDataPrinterLayout(ChromatogramOverlayDataPrinterLayout chmOverlayPrinterLayoutData):
            this()
        {
            foreach (KeyValuePair<string, ChromatogramOverlayData> chmOverlayDataKeyValuePair in chmOverlayPrinterLayoutData.m_ChromatogramOverlayDataCollection)
            {
                IList<OverlayHint<ChromatogramOverlayItem>> items = new List<OverlayHint<ChromatogramOverlayItem>>();
                foreach (OverlayHint<ChromatogramOverlayItem> item in chmOverlayDataKeyValuePair.Value.Items)
                {
                    items.Add(new OverlayHint<ChromatogramOverlayItem>(new ChromatogramOverlayItem(item.OverlayItem.OverlayType, item.OverlayItem.Injection, item.OverlayItem.Channel)));
                }
                // The hint constructor adds a current-chromatogram entry at the front if a copied
                // list lacks one. A source with no items gives data whose list is null.
                ChromatogramOverlayData chmOverlayData = new ChromatogramOverlayData(items);
                m_ChromatogramOverlayDataCollection.Add(chmOverlayDataKeyValuePair.Key, chmOverlayData);
            }
        }

        public ChromatogramOverlayDataPrinterLayout RemoveChromatogramOverlayData(string id)
        {
            if (m_ChromatogramOverlayDataCollection.ContainsKey(id))
            {
                m_ChromatogramOverlayDataCollection.Remove(id);
            }

            // The returned wrapper holds the same dictionary that was just changed.
            return new ChromatogramOverlayDataPrinterLayout(m_ChromatogramOverlayDataCollection);
        }

        public ChromatogramOverlayDataPrinterLayout AddOrSetChromatogramOverlayData(string id, ChromatogramOverlayData chromatogramOverlayData)
        {
            if (m_ChromatogramOverlayDataCollection.ContainsKey(id))
            {
                m_ChromatogramOverlayDataCollection[id] = chromatogramOverlayData;
            }
            else
            {
                m_ChromatogramOverlayDataCollection.Add(id, chromatogramOverlayData);    
            }


            return new ChromatogramOverlayDataPrinterLayout(m_ChromatogramOverlayDataCollection);
        }

        /// <summary>
        /// Returns null for a null or empty id, an unknown id, or data whose only content is the
        /// current chromatogram. Callers get data only when there is something beyond the current
        /// trace to overlay.
        /// </summary>
        public ChromatogramOverlayData GetChromatogramOverlayData(string id)
        {
            if (String.IsNullOrEmpty(id))
                return null;
            if (!m_ChromatogramOverlayDataCollection.ContainsKey(id))
                return null;

            ChromatogramOverlayData chmOverlayDataSw = m_ChromatogramOverlayDataCollection[id];
            if (!chmOverlayDataSw.ContainsOverlaysExceptCurrentChromatogram)
                return null;

            return m_ChromatogramOverlayDataCollection[id];
        }

        public object Clone()
        {
            return new ChromatogramOverlayDataPrinterLayout(this);
        }
    }
    
    /// <summary>
    /// Maps string ids to retention-time windows. It shares its dictionary with the returned
    /// wrappers in the same way as the printer layout store, and it has no clone.
    /// </summary>
    public class ChromatogramZoomAreaData
    {
        public const string DATA_ID = "ChromatogramZoomAreaData";

        private Dictionary<string, ChromatogramZoomArea> m_ZoomAreaCollection;

        public ChromatogramZoomAreaData()
        {
            m_ZoomAreaCollection = new Dictionary<string, ChromatogramZoomArea>();
        }

        private ChromatogramZoomAreaData(Dictionary<string, ChromatogramZoomArea> zoomAreaCollection)
        {
            m_ZoomAreaCollection = zoomAreaCollection;
        }
        
        public ChromatogramZoomAreaData RemoveZoomArea(string id)
        {
            if (m_ZoomAreaCollection.ContainsKey(id))
            {
                m_ZoomAreaCollection.Remove(id);
            }

            return new ChromatogramZoomAreaData(m_ZoomAreaCollection);
        }

        public ChromatogramZoomAreaData AddOrSetZoomArea(string id, ChromatogramZoomArea zoomArea)
        {
            if (m_ZoomAreaCollection.ContainsKey(id))
            {
                m_ZoomAreaCollection[id] = zoomArea;
            }
            else
            {
                m_ZoomAreaCollection.Add(id, zoomArea);
            }


            return new ChromatogramZoomAreaData(m_ZoomAreaCollection);
        }

        /// <summary>
        /// Returns null for a null or empty id or an unknown id.
        /// </summary>
        public ChromatogramZoomArea GetZoomArea(string id)
        {
            if (String.IsNullOrEmpty(id))
                return null;
            if (!m_ZoomAreaCollection.ContainsKey(id))
                return null;

            return m_ZoomAreaCollection[id];
        }
    }

    /// <summary>
    /// An immutable retention-time window with both ends inclusive. The order of start and end is
    /// not checked, so a start above the end matches nothing.
    /// </summary>
    public class ChromatogramZoomArea
    {
        double m_RetTimeStart;

        double m_RetTimeEnd;

        public ChromatogramZoomArea(double retTimeStart, double retTimeEnd)
        {
            m_RetTimeStart = retTimeStart;
            m_RetTimeEnd = retTimeEnd; 
        }

        public double RetTimeStart
        {
            get { return m_RetTimeStart; }
        }

        public double RetTimeEnd
        {
            get { return m_RetTimeEnd; }
        }

        /// <summary>
        /// Returns, as a new list and in the chromatogram's order, the peaks that pass CheckPeak.
        /// </summary>
        public IEnumerable<IPeak> GetPeaks(IChromatogram chromatogram)
        {
            IList<IPeak> peaks = new List<IPeak>();
            foreach (IPeak peak in chromatogram.Peaks)
            {
                if (CheckPeak(peak))
                {
                    peaks.Add(peak);
                }
            }
            return peaks;
        }
   
        /// <summary>
        /// Applies the same window to the processing method's components through CheckComponent.
        /// </summary>
        public IEnumerable<IComponent> GetComponents(IProcessingMethod procMeth)
        {
            IList<IComponent> components = new List<IComponent>();
            foreach (IComponent component in procMeth.Components)
            {
                if (CheckComponent(component))
                {
                    components.Add(component);
                }
            }
            return components;
        }
        
        /// <summary>
        /// Tests the apex time against the window inclusively. With start 2.0 and end 5.0, apexes
        /// at 2.0 and 5.0 pass and 5.01 does not.
        /// </summary>
        public bool CheckPeak(IPeak peak)
        {
            if (peak.ApexPoint.X >= RetTimeStart)
            {
                if (peak.ApexPoint.X <= RetTimeEnd)
                {
                    return true;
                }
            }
            return false; 
        }

        /// <summary>
        /// Components without an absolute retention time are never inside the window. Otherwise
        /// that time gets the same inclusive test as a peak apex.
        /// </summary>
        public bool CheckComponent(IComponent component)
        {
            if (!component.Retention.AbsoluteRetentionTime.HasValue)
                return false;
            if (component.Retention.AbsoluteRetentionTime.Value >= RetTimeStart)
            {
                if (component.Retention.AbsoluteRetentionTime.Value <= RetTimeEnd)
                {
                    return true;
                }
            }
            return false; 
        }
    }
}
