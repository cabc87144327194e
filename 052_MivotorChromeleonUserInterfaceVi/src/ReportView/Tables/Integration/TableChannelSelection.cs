/*
 * Holds a report table's choice of which chromatogram channels to show, and turns that choice into
 * chromatogram references for a given injection. The mode decides which of the three string fields
 * matters: one channel name, a list of channel names, or a list of detector names.
 * GetChromatograms switches on the mode, and several paths expand the special channel name
 * MS_Quantitation into the enabled MS quantitation channels of the processing method's components.
 * The class also converts to and from the older two-value form of a flag plus a channel name. It
 * writes itself out both as keyed fields and as localized, human-readable properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;

using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    [CmDataContract(SerializeDataMember = false)]
    public class TableChannelSelection : ICmSerializable, ICmFormattedSerializable
    {
        /// <summary>
        /// Read-only view over one of the selection's string arrays, wrapping the array reference
        /// without copying it. A null array acts as empty for Count and enumeration, but indexing
        /// it throws IndexOutOfRangeException.
        /// </summary>
        public struct ReadonlyStringArrayIndexAccessor : IEnumerable<string>
        {
            private readonly string[] m_Values;

            public ReadonlyStringArrayIndexAccessor(string[] values)
            {
                m_Values = values;
            }

            public int Count
            {
                // A null array reports 0, so callers can loop on Count without checking which mode
                // is active.
                get { return m_Values == null ? 0 : m_Values.Length; }
            }

            public string this[int index]
            {
                get
                {
                    if (m_Values == null)
                    {
                        throw new IndexOutOfRangeException();
                    }
                    return m_Values[index];
                }
            }

            IEnumerator<string> IEnumerable<string>.GetEnumerator()
            {
                if (m_Values == null)
                {
                    // Ends the iteration at once, so a null array enumerates as an empty sequence.
                    yield break;
                }
                foreach (var value in m_Values)
                {
                    yield return value;
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<string>)this).GetEnumerator();
            }
        }

        private const string ModeId = "Mode";
        private const string FixedChannelId = "FixedChannel";
        private const string FixedChannelsId = "FixedChannels";
        private const string FixedDetectorsId = "FixedDetectors";

        /// <summary>
        /// The mode is kept in an adapter so the serializer can read and write it as an object
        /// under ModeId. LocalizedModeName also uses the adapter's ValueName as a fallback.
        /// </summary>
        private readonly EnumSerializationAdapter<TableChannelSelectionMode> m_Mode = new EnumSerializationAdapter<TableChannelSelectionMode>();

        // making sure this is null works as a marker for odd states that might occur when
        // the object is partially initialized in ReadFrom.
        private string m_FixedChannel;
        /// <summary>
        /// Set only for MultipleFixedChannels. Otherwise it stays null, and Equals treats null as
        /// different from an empty array.
        /// </summary>
        private string[] m_FixedChannels;
        /// <summary>
        /// Set only for ChannelsOfDetectors; null in every other mode.
        /// </summary>
        private string[] m_FixedDetectors;

        public TableChannelSelection()
        {
            // The default constructor picks SelectedChannel, so a new instance follows the channel
            // the report is currently showing.
            m_Mode.Value = TableChannelSelectionMode.SelectedChannel;
        }

        public TableChannelSelection(string fixedChannel)
        {
            // A null or empty name does not give a FixedChannel selection with no channel. It
            // falls back to SelectedChannel instead.
            if (string.IsNullOrEmpty(fixedChannel))
            {
                m_Mode.Value = TableChannelSelectionMode.SelectedChannel;
            }
            else
            {
                m_Mode.Value = TableChannelSelectionMode.FixedChannel;
                m_FixedChannel = fixedChannel;
            }
        }

        /// <summary>
        /// Checks that the values fit the mode. Modes without values need an empty list, and
        /// FixedChannel needs exactly one item. The two list modes take the array as given, so the
        /// caller's array becomes the stored field.
        /// </summary>
        public TableChannelSelection(TableChannelSelectionMode mode, params string[] values)
        {
            switch (mode)
            {
                case TableChannelSelectionMode.SelectedChannel:
                case TableChannelSelectionMode.AllChannels:
                case TableChannelSelectionMode.AllQuantitationChannels:
                    if (values.Length != 0)
                    {
                        throw new ArgumentException("values must be empty");
                    }
                    break;
                case TableChannelSelectionMode.FixedChannel:
                    if (values.Length != 1)
                    {
                        throw new ArgumentException(
                            "values must contain exactly one item for FixedChannel");
                    }
                    m_FixedChannel = values[0];
                    break;
                case TableChannelSelectionMode.MultipleFixedChannels:
                    m_FixedChannels = values;
                    break;
                case TableChannelSelectionMode.ChannelsOfDetectors:
                    m_FixedDetectors = values;
                    break;
                default:
                    throw new ArgumentException("unknown mode: " + mode);
            }

            // The mode is set only after the checks pass, so a rejected argument throws before
            // anything is stored.
            m_Mode.Value = mode;
        }

        public TableChannelSelectionMode Mode
        {
            get { return m_Mode.Value; }
        }

        // CM72: only relevant if mode == FixedChannel
        public string FixedChannel
        {
            // Turns null into an empty string, so Equals, GetHashCode and the formatted output
            // never see null here.
            get { return m_FixedChannel ?? string.Empty; }
        }

        // CM72: only relevant if mode == MultipleFixedChannels
        public ReadonlyStringArrayIndexAccessor FixedChannels
        {
            get { return new ReadonlyStringArrayIndexAccessor(m_FixedChannels); }
        }

        // CM72: only relevant if mode == ChannelsOfDetectors
        public ReadonlyStringArrayIndexAccessor Detectors
        {
            get { return new ReadonlyStringArrayIndexAccessor(m_FixedDetectors); }
        }

        /// <summary>
        /// AllChannels counts as single-channel because, with an ordinary reference chromatogram,
        /// GetChromatograms returns just that one reference for it.
        /// </summary>
        public bool IsSingleChannelMode
        {
            get
            {
                return Mode == TableChannelSelectionMode.SelectedChannel ||
                       Mode == TableChannelSelectionMode.FixedChannel ||
                       Mode == TableChannelSelectionMode.AllChannels;
            }
        }

        /// <exception cref="ObjectNotFoundInCmException">if the injection of <paramref name="refChm"/> could not be found</exception>
        internal IEnumerable<ChromatogramReference> GetChromatograms(IChannelProvider channelProvider, ChromatogramReference refChm)
        {
            // A null reference or a reference without an injection gives an empty result. So does
            // a mode that the switch does not handle.
            if (refChm != null)
            {
                var injection = refChm.Injection;
                if (injection != null)
                {
                    switch (Mode)
                    {
                        case TableChannelSelectionMode.SelectedChannel:
                        case TableChannelSelectionMode.AllChannels:
                            {
                                // When the reference itself is the MS quantitation chromatogram,
                                // it is replaced by the separate quantitation channels of the
                                // injection.
                                if (refChm.IsMsQuantitation)
                                {
                                    return GetChromatogramsOfMsQuantitationChannels(injection);
                                }
                                return AsEnumerable(refChm);
                            }
                        case TableChannelSelectionMode.AllQuantitationChannels:
                            {
                                return GetChromatogramsOfMsQuantitationChannels(injection);
                            }
                        case TableChannelSelectionMode.FixedChannel:
                            {
                                return GetChromatogramsForFixedChannel(injection, FixedChannel);
                            }
                        case TableChannelSelectionMode.MultipleFixedChannels:
                            {
                                // SelectMany keeps the order of the configured names, and any name
                                // equal to MS_Quantitation expands into several references.
                                return m_FixedChannels.SelectMany(
                                    c => GetChromatogramsForFixedChannel(injection, c));
                            }
                        case TableChannelSelectionMode.ChannelsOfDetectors:
                            {
                                return GetChromatogramsOfDetectors(channelProvider, injection, m_FixedDetectors);
                            }
                    }
                }
            }
            return new ChromatogramReference[0]; // this handles NPEs as well as errors in the new code paths
        }

        /// <summary>
        /// The name is compared without regard to case. For example, "ms_quantitation" also
        /// expands, and any other name becomes one reference by name without checking that the
        /// channel exists.
        /// </summary>
        private static IEnumerable<ChromatogramReference> GetChromatogramsForFixedChannel(IInjection injection, string channelName)
        {
            // for MS_Quantitation the behavior is slightly different than for all other modes:
            // In the other modes, we do not check whether the MS Quantitation channel is enabled or not
            // in this mode however, we treat MS_Quantitation as alias for "MS quantitation channels"
            // (if existing and enabled)
            if (IdEquals(channelName, "MS_Quantitation"))
            {
                return GetChromatogramsOfMsQuantitationChannels(injection);
            }
            return new[] { new ChromatogramReference(injection, channelName) };
        }

        /// <summary>
        /// Iterator method: the processing method is not looked up until the result is enumerated.
        /// A missing processing method gives an empty sequence.
        /// </summary>
        private static IEnumerable<ChromatogramReference> GetChromatogramsOfMsQuantitationChannels(IInjection injection)
        {
            var pm = injection.TryGetProcessingMethod();

            if (pm != null)
            {
                // Removes duplicates. If two components resolve to the same enabled quantitation
                // channel, only the first one met yields a reference.
                var returned = new HashSet<IChannel>();

                foreach (var component in pm.Components)
                {
                    // effective quant channel name
                    var ch = component.GetMSQuantitationChannelIfEnabled();

                    if (ch != null && returned.Add(ch))
                    {
                        yield return new ChromatogramReference(injection, ch);
                    }
                }
            }
        }

        private static IEnumerable<ChromatogramReference> AsEnumerable(ChromatogramReference refChromatogram)
        {
            if (refChromatogram != null)
            {
                yield return refChromatogram;

            }
        }

        /// <summary>
        /// Walks the channels the provider reports for the injection and keeps those whose detector
        /// device matches one of the given names, ignoring case. A null provider gives an empty
        /// sequence.
        /// </summary>
        private static IEnumerable<ChromatogramReference> GetChromatogramsOfDetectors(IChannelProvider provider, IInjection injection, string[] detectors)
        {
            if (provider != null)
            {
                foreach (var channelDesc in provider.GetAvailableChannels(injection))
                {
                    // Each channel entry is a pair: First holds the channel info with its detector
                    // device, and Second holds the channel itself.
                    var channelInfo = channelDesc.First;
                    var detector = channelInfo.DetectorDevice;
                    if (detectors.Any(d => IdEquals(d, detector)))
                    {
                        var channel = channelDesc.Second;
                        // A matching detector's MS_Quantitation channel is not returned as itself.
                        // It is replaced by the enabled quantitation channels, as in the
                        // fixed-channel path.
                        if (IdEquals(channel.ChannelName, "MS_Quantitation"))
                        {
                            // expand MS_Quantitation to the actual MS quantitation channels
                            foreach (var q in GetChromatogramsOfMsQuantitationChannels(injection))
                            {
                                yield return q;
                            }
                        }
                        else
                        {
                            yield return new ChromatogramReference(injection, channel);
                        }
                    }
                }
            }
        }

        // BEGIN CM71 COMPATIBILITY
        // This functionality mimics old behavior to allow conversion from CM71 to CM72 and "the old mode" to "the new mode".

        public TableChannelSelection Clone()
        {
            return this;
        }

        /// <summary>
        /// In CM72, every TableChannelSelection instance has an implicit setting
        /// <c>UseFixedChannelFilter</c> == <c>Mode == AllChannels</c>. For cm71 backward
        /// compatibility, this property allows to convert back and forth.
        /// </summary>
        public bool UseFixedChannelFilter
        {
            // True for every mode except AllChannels. For example, SelectedChannel, FixedChannel
            // and ChannelsOfDetectors all report true.
            get { return Mode != TableChannelSelectionMode.AllChannels; }
        }

        /// <summary>
        /// Builds a copy of this instance that has <c>UseFixedChannelFilter</c> == <paramref name="value"/>.
        /// Whether the actual <c>FixedChannel</c> constant is preserved or not is not
        /// defined by cm71.
        /// </summary>
        /// <returns>A new TableChannelSelection instance with a <c>UseFixedChannelFilter</c> as defined by <paramref name="value"/>.</returns>
        public TableChannelSelection WithUseFixedChannelFilter(bool value)
        {
            // A true value keeps only the FixedChannel name, so any list of channels or detectors
            // is dropped. If the name is empty, the one-argument constructor gives
            // SelectedChannel.
            if (value)
            {
                return new TableChannelSelection(FixedChannel);
            }

            return new TableChannelSelection(TableChannelSelectionMode.AllChannels);
        }

        /// <summary>
        /// Maps the old pair to a mode. (true, "X") gives FixedChannel "X", (true, "" or null)
        /// gives SelectedChannel, and false gives AllChannels whatever the name is.
        /// </summary>
        public static TableChannelSelection CreateFromCm71(bool useFixedChannelFilter, string fixedChannelName)
        {
            if (useFixedChannelFilter)
            {
                if (!string.IsNullOrEmpty(fixedChannelName))
                {
                    return new TableChannelSelection(fixedChannelName);
                }

                return new TableChannelSelection(TableChannelSelectionMode.SelectedChannel);
            }
            return new TableChannelSelection(TableChannelSelectionMode.AllChannels);
        }

        // END CM71 COMPATIBILITY

        public override bool Equals(object obj)
        {
            var other = obj as TableChannelSelection;
            if (other == null)
            {
                return false;
            }

            // Compares the FixedChannel property, not the field, so a null name and an empty name
            // count as equal. Channel and detector names are compared ignoring case.
            return other.Mode == Mode &&
                   IdEquals(other.FixedChannel, FixedChannel) &&
                   CompareArrays(other.m_FixedChannels, m_FixedChannels) &&
                   CompareArrays(other.m_FixedDetectors, m_FixedDetectors);
        }

        private static bool CompareArrays(string[] a, string[] b)
        {
            // This also covers both arrays being null.
            if (a == b)
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            // Order matters: {"A","B"} and {"B","A"} are not equal.
            for (int i = 0; i < a.Length; ++i)
            {
                if (!IdEquals(a[i], b[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IdEquals(string a, string b)
        {
            // Every name comparison in this class goes through here. Invariant culture with case
            // ignored makes "UV" and "uv" equal.
            return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Names are upper-cased before hashing, so selections that differ only in case, which
            // Equals treats as equal, get the same hash code.
            return Mode.GetHashCode() ^ FixedChannel.ToUpperInvariant().GetHashCode() ^
                   GetHashCode(FixedChannels) ^ GetHashCode(Detectors);
        }

        /// <summary>
        /// XOR ignores order, matching Equals on equal sets. A null or empty array adds 0.
        /// </summary>
        private static int GetHashCode(IEnumerable<string> strings)
        {
            if (strings == null)
            {
                return 0;
            }
            return strings.Aggregate(0, (c, s) => c ^ s.ToUpperInvariant().GetHashCode());
        }

        public static bool operator ==(TableChannelSelection a, TableChannelSelection b)
        {
            // Calls the static object.Equals, which handles nulls on either side before calling
            // the overridden Equals.
            return Equals(a, b);
        }

        public static bool operator !=(TableChannelSelection a, TableChannelSelection b)
        {
            return !Equals(a, b);
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // Overwrites all four fields in turn. The reads use the same keys as WriteTo, and a
            // list missing from the source leaves its field null.
            source.ReadObject(ModeId, m_Mode);
            source.ReadString(FixedChannelId, out m_FixedChannel);
            m_FixedChannels = ReadStringArray(source, FixedChannelsId);
            m_FixedDetectors = ReadStringArray(source, FixedDetectorsId);
        }

        private static string[] ReadStringArray(ICmSerializationSource source, string name)
        {
            var list = source.ReadKnownObject<List<string>>(name);
            // Keeps null separate from an empty list, so a round trip keeps the difference that
            // Equals checks.
            return (list != null) ? list.ToArray() : null;
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(ModeId, m_Mode);
            // Writes the raw field, which may be null, rather than the FixedChannel property.
            target.WriteString(FixedChannelId, m_FixedChannel);
            WriteStringArray(target, FixedChannelsId, m_FixedChannels);
            WriteStringArray(target, FixedDetectorsId, m_FixedDetectors);
        }

        private static void WriteStringArray(ICmSerializationTarget target, string name, string[] values)
        {
            // The array is copied into a List<string> because ReadStringArray reads the value back
            // as that type. A null array is written as a null object.
            var list = (values != null) ? new List<string>(values) : null;
            target.WriteObject(name, list);
        }

        /// <summary>
        /// Human-readable output: always the localized mode name, followed by the mode's own values
        /// for the three modes that carry any.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Resources.FORMATTED_INTEGRATION_TABLE_CHANNEL_MODE, LocalizedModeName);
            switch (Mode)
            {
                case TableChannelSelectionMode.FixedChannel:
                    {
                        target.WriteProperty(Resources.FORMATTED_FIXED_CHANNEL, FixedChannel);
                        break;
                    }
                case TableChannelSelectionMode.MultipleFixedChannels:
                    {
                        target.WriteProperty(Resources.FORMATTED_INTEGRATION_TABLE_CHANNELS, AsString(FixedChannels));
                        break;
                    }
                case TableChannelSelectionMode.ChannelsOfDetectors:
                    {
                        target.WriteProperty(Resources.FORMATTED_INTEGRATION_TABLE_DETECTORS, AsString(Detectors));
                        break;
                    }
            }
        }

        private static string AsString(IEnumerable<string> items)
        {
            // Joins with the current culture's list separator. For example, channels "A" and "B"
            // give "A,B" where that separator is a comma.
            return string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, items);
        }

        private string LocalizedModeName
        {
            get
            {
                switch (m_Mode.Value)
                {
                    case TableChannelSelectionMode.SelectedChannel:
                        return Resources.FORMATTED_INTEGRATION_TABLE_SELECTED_CHANNEL_MODE;
                    case TableChannelSelectionMode.AllChannels:
                        return Resources.FORMATTED_INTEGRATION_TABLE_ANY_CHANNEL_MODE;
                    case TableChannelSelectionMode.AllQuantitationChannels:
                        return Resources.FORMATTED_INTEGRATION_TABLE_ALL_QUANTITATION_CHANNEL_MODE;
                    case TableChannelSelectionMode.FixedChannel:
                        return Resources.FORMATTED_INTEGRATION_TABLE_FIXED_CHANNEL_MODE;
                    case TableChannelSelectionMode.MultipleFixedChannels:
                        return Resources.FORMATTED_INTEGRATION_TABLE_MULTIPLE_FIXED_CHANNELS_MODE;
                    case TableChannelSelectionMode.ChannelsOfDetectors:
                        return Resources.FORMATTED_INTEGRATION_TABLE_CHANNELS_OF_DETECTORS_MODE;
                    default:
                        // Mode values not named in the switch are shown by the adapter's raw value
                        // name instead of a localized label.
                        return m_Mode.ValueName;
                }
            }
        }
    }
}
