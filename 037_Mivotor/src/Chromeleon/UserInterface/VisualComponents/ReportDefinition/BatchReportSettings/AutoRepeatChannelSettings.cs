/*
 * Holds the channel settings of an auto-repeat area, persists them and turns them into the
 * concrete channels of an injection. The repeat type and the two name lists change only through
 * setters that mark the settings modified and raise a notification when the value really differs,
 * and Update copies an edited instance through those same setters. GetFilteredChannels switches on
 * the repeat type and filters the evaluation channels that ChannelHelpers returns; the current
 * sample, the current channel and the sample list come from the sheet's data presentation
 * environment, and every lookup yields an empty result when the area, sheet or environment is
 * missing. Three persistence paths share the same fields: version 6 XML, the current serializer
 * with a fallback for an older repeat member, and a formatted listing for display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// The channel settings of an auto-repeat area: which channels of an injection the area is repeated for
    /// (all, the selected ones, those of the current channel's detector or of the selected detectors).
    /// </summary>
    internal class AutoRepeatChannelSettings : AutoRepeatSettings, IAutoRepeatChannelSettings, ICM6Deserializable, ICmSerializable, ICmFormattedSerializable
    {
        /// <summary>
        /// Both name lists are stored as one string joined by this character; e.g. channels A and B
        /// are written as "A\nB" and split back into two names by ReadList.
        /// </summary>
        private const char ListSeparator = '\n';

        /// <summary>
        /// Starts as RepeatAllChannels, so a new area repeats over all channels until told
        /// otherwise.
        /// </summary>
        private EnumSerializationAdapter<ChannelRepeatType> m_RepeatType = new EnumSerializationAdapter<ChannelRepeatType>(ChannelRepeatType.RepeatAllChannels);
        private List<string> m_SelectedChannelNames = new List<string>();
        private List<string> m_SelectedDetectors = new List<string>();

        public AutoRepeatChannelSettings(AutoRepeatAreaDescription autoRepeatAreaDescription)
            : base(autoRepeatAreaDescription)
        {
        }

        #region IAutoRepeatChannelSettings Members

        public ChannelRepeatType RepeatType
        {
            get { return m_RepeatType.Value; }
            set
            {
                // Comparing first keeps a no-op assignment from marking the settings modified or
                // notifying listeners.
                if (m_RepeatType.Value != value)
                {
                    m_RepeatType.Value = value;
                    IsModified = true;
                    NotifyPropertyChanged(AutoRepeatConstants.PropertyChannelRepeatType);
                }
            }
        }

        public IEnumerable<string> SelectedChannelNames
        {
            get { return m_SelectedChannelNames; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // SequenceEqual also compares order, so the same names in a different order count
                // as a change.
                if (!m_SelectedChannelNames.SequenceEqual(value))
                {
                    // Copies the sequence, so later changes to the caller's collection do not
                    // reach these settings.
                    m_SelectedChannelNames = new List<string>(value);
                    IsModified = true;
                    NotifyPropertyChanged(AutoRepeatConstants.PropertySelectedChannels);
                }
            }
        }

        public IEnumerable<string> SelectedDetectors
        {
            get { return m_SelectedDetectors; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (!m_SelectedDetectors.SequenceEqual(value))
                {
                    m_SelectedDetectors = new List<string>(value);
                    IsModified = true;
                    NotifyPropertyChanged(AutoRepeatConstants.PropertySelectedDetectors);
                }
            }
        }

        /// <summary>The detectors of the injections of the current sample list.</summary>
        public IList<string> GetAvailableDetectors()
        {
            return ChannelHelpers.GetDetectorDeviceList(GetSamples(), true);
        }

        /// <summary>The channels of the injections of the current sample list.</summary>
        public IList<IChannel> GetAvailableChannels()
        {
            return ChannelHelpers.GetChannelList(GetSamples(), true);
        }

        /// <summary>The channels of the current injection the area is repeated for.</summary>
        public IList<IChannel> GetFilteredChannels()
        {
            // With no environment there is no current sample, so the result is an empty list.
            IDataPresentationEnvironment environment = Environment;
            if (environment == null)
            {
                return new List<IChannel>();
            }
            return GetFilteredChannels(new DataPresentationContextHelper(environment.Context).CurrentSample);
        }

        /// <summary>The channels of <paramref name="injection"/> the area is repeated for.</summary>
        public IList<IChannel> GetFilteredChannels(IInjection injection)
        {
            var result = new List<IChannel>();
            if (injection == null)
            {
                return result;
            }
            // A repeat type that matches no case, such as UnknownEnumValue from ReadFrom, falls
            // through and yields an empty list.
            switch (RepeatType)
            {
                case ChannelRepeatType.RepeatAllChannels:
                    result.AddRange(ChannelHelpers.GetAvailableEvaluationChannels(injection));
                    break;
                case ChannelRepeatType.RepeatSelectedChannels:
                    // Names match by exact, case-sensitive string equality, and the result follows
                    // the injection's channel order rather than the order of the selection.
                    result.AddRange(ChannelHelpers.GetAvailableEvaluationChannels(injection)
                        .Where(channel => m_SelectedChannelNames.Contains(channel.ChannelName)));
                    break;
                case ChannelRepeatType.RepeatAllChannelsWithSameDetector:
                    // Picks every detector that has the current channel among its evaluation
                    // channels, then gathers all channels of those detectors.
                    result.AddRange(ChannelsOfDetectors(injection, CurrentDetectors(injection)));
                    break;
                case ChannelRepeatType.RepeatAllChannelsWithSelectedDetectors:
                    result.AddRange(ChannelsOfDetectors(injection, m_SelectedDetectors));
                    break;
            }
            return result;
        }

        #endregion

        private IDataPresentationEnvironment Environment
        {
            get
            {
                // Guards both links of the chain, so every caller only has to check for a null
                // environment.
                if (AutoRepeatAreaDescription == null || AutoRepeatAreaDescription.SheetDescription == null)
                {
                    return null;
                }
                return AutoRepeatAreaDescription.SheetDescription.Environment;
            }
        }

        private IEnumerable<IInjection> GetSamples()
        {
            IDataPresentationEnvironment environment = Environment;
            // A missing environment or a null sample list gives an empty sequence, so the
            // available detector and channel lists come back empty.
            if (environment == null || environment.Context.SampleListContextData.Samples == null)
            {
                return new List<IInjection>();
            }
            // Cast throws InvalidCastException if a sample does not implement IInjection.
            return environment.Context.SampleListContextData.Samples.Cast<IInjection>();
        }

        /// <summary>The detectors of the current channel (those whose evaluation channels hold it).</summary>
        private IEnumerable<string> CurrentDetectors(IInjection injection)
        {
            // With no environment or no current channel the result is empty, so
            // RepeatAllChannelsWithSameDetector then yields no channels at all.
            IDataPresentationEnvironment environment = Environment;
            if (environment == null)
            {
                return new string[0];
            }
            IChannel currentChannel = new DataPresentationContextHelper(environment.Context).CurrentChannel;
            if (currentChannel == null)
            {
                return new string[0];
            }
            // ToList runs the query once here, so the nested detector lookups are not repeated
            // each time the caller enumerates the result.
            return ChannelHelpers.GetDetectorDeviceList(new[] { injection }, true)
                .Where(detector => ChannelHelpers.GetAvailableEvaluationChannels(injection, detector)
                    .Any(channel => channel.ChannelName == currentChannel.ChannelName))
                .ToList();
        }

        /// <summary>
        /// Walks the detectors in the given order and keeps the first channel of each name; e.g. if
        /// detectors D1 and D2 both report channel A, A appears once, taken from D1.
        /// </summary>
        private static IEnumerable<IChannel> ChannelsOfDetectors(IInjection injection, IEnumerable<string> detectors)
        {
            var channels = new List<IChannel>();
            foreach (string detector in detectors)
            {
                foreach (IChannel channel in ChannelHelpers.GetAvailableEvaluationChannels(injection, detector))
                {
                    // Each added channel is checked against all channels kept so far, so
                    // duplicates are removed by name, not by reference.
                    if (!channels.Any(c => c.ChannelName == channel.ChannelName))
                    {
                        channels.Add(channel);
                    }
                }
            }
            return channels;
        }

        /// <summary>
        /// Goes through the setters, so only values that really differ mark the settings modified
        /// and notify; null name lists in the source throw ArgumentNullException.
        /// </summary>
        internal void Update(IAutoRepeatChannelSettings autoRepeatChannelSettings)
        {
            RepeatType = autoRepeatChannelSettings.RepeatType;
            SelectedChannelNames = autoRepeatChannelSettings.SelectedChannelNames;
            SelectedDetectors = autoRepeatChannelSettings.SelectedDetectors;
        }

        #region ICM6Deserializable Members

        /// <summary>
        /// Reads the channel repetition of a version 6 report (attribute RepeatChannelType: 0 no repetition,
        /// 1 all channels, 2 the channels listed under SelectedChannels/Channel); a repetition switches the
        /// area to channel repeating.
        /// </summary>
        public void ReadXml(XmlNode node)
        {
            // A missing attribute counts as 0, while a value that is not an integer makes
            // Convert.ToInt32 throw FormatException.
            XmlAttribute typeAttribute = node.Attributes["RepeatChannelType"];
            int repeatChannelType = typeAttribute == null ? 0 : Convert.ToInt32(typeAttribute.Value, CultureInfo.InvariantCulture);
            // Channel names are read whatever the type, replacing the list; the selected detectors
            // are left as they were.
            m_SelectedChannelNames = new List<string>();
            foreach (XmlNode channelNode in node.SelectNodes("SelectedChannels/Channel"))
            {
                m_SelectedChannelNames.Add(channelNode.InnerText);
            }
            // Type 0 means no repetition: the type is set to all channels but the area's repeat
            // type is not switched, so nothing repeats per channel.
            if (repeatChannelType == 0)
            {
                m_RepeatType.Value = ChannelRepeatType.RepeatAllChannels;
                return;
            }
            // Only 2 selects the listed channels; 1 and any other nonzero value mean all channels.
            // Fields are set directly, so nothing is marked modified or notified.
            m_RepeatType.Value = repeatChannelType == 2 ? ChannelRepeatType.RepeatSelectedChannels : ChannelRepeatType.RepeatAllChannels;
            AutoRepeatAreaDescription.SetAutoRepeatType(AutoRepeatType.RepeatChannels);
        }

        #endregion

        #region ICmSerializable Members

        public void ReadFrom(ICmSerializationSource source)
        {
            // The current member wins when present; the older RepeatChannelType member is only
            // consulted when RepeatType is missing.
            if (!source.ReadObject("RepeatType", m_RepeatType, out m_RepeatType))
            {
                // Older definitions: the area's type said whether channels repeat, this one how.
                var oldType = new EnumSerializationAdapter<AutoRepeatChannelType>();
                // An absent old member, or DoNotRepeat, leaves the repeat type as it was and the
                // area's repeat type untouched.
                if (source.ReadObject("RepeatChannelType", oldType, out oldType) && oldType.Value != AutoRepeatChannelType.DoNotRepeat)
                {
                    AutoRepeatAreaDescription.SetAutoRepeatType(AutoRepeatType.RepeatChannels);
                    ChannelRepeatType repeatType;
                    // The value maps by member name; e.g. an old value whose name also exists in
                    // ChannelRepeatType becomes that member, while any other name becomes
                    // UnknownEnumValue, which filters to no channels.
                    m_RepeatType.Value = Enum.TryParse(oldType.Value.ToString(), out repeatType) ? repeatType : ChannelRepeatType.UnknownEnumValue;
                }
            }
            // The lists are read after the repeat type in both cases, so older definitions also
            // get their saved names.
            m_SelectedChannelNames = ReadList(source, "SelectedChannelNames");
            m_SelectedDetectors = ReadList(source, "SelectedDetectors");
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject("RepeatType", m_RepeatType);
            // An empty list writes an empty string, which ReadList reads back as an empty list
            // rather than as one empty name.
            target.WriteString("SelectedChannelNames", string.Join(ListSeparator.ToString(), m_SelectedChannelNames));
            target.WriteString("SelectedDetectors", string.Join(ListSeparator.ToString(), m_SelectedDetectors));
        }

        private static List<string> ReadList(ICmSerializationSource source, string name)
        {
            string value;
            // A missing or empty value gives a fresh empty list, never null, so the setters'
            // SequenceEqual comparisons stay valid.
            if (!source.ReadString(name, out value, false) || string.IsNullOrEmpty(value))
            {
                return new List<string>();
            }
            return new List<string>(value.Split(ListSeparator));
        }

        #endregion

        #region ICmFormattedSerializable Members

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Each list is shown only for the repeat type that uses it; for every other type the
            // property reads "-".
            target.WriteProperty(Resources.AutoRepeatChannelSettings_RepeatType, RepeatType);
            target.WriteProperty(Resources.AutoRepeatChannelSettings_SelectedChannels,
                RepeatType == ChannelRepeatType.RepeatSelectedChannels ? ConvertToString(m_SelectedChannelNames) : "-");
            target.WriteProperty(Resources.AutoRepeatChannelSettings_SelectedDetectors,
                RepeatType == ChannelRepeatType.RepeatAllChannelsWithSelectedDetectors ? ConvertToString(m_SelectedDetectors) : "-");
        }

        #endregion
    }
}
