using System.ComponentModel;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Enum to indicate, which channels shall be repeated
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum ChannelRepeatType
    {
        /// <summary>
        /// Repeat all channels in the sequence
        /// </summary>
        RepeatAllChannels,

        /// <summary>
        /// Repeat all selected channels in the sequence
        /// </summary>
        RepeatSelectedChannels,

        /// <summary>
        /// Repeat all channels in the sequence which have the same detector as the currently selected channel
        /// </summary>
        RepeatAllChannelsWithSameDetector,

        /// <summary>
        /// Repeat all channels in the sequence which have a detector in the selected detector list
        /// </summary>   
        RepeatAllChannelsWithSelectedDetectors,

        /// <summary>
        /// Unknown enum value, to be used as return value for "impossible" enum-result
        /// </summary>
        UnknownEnumValue
    }
}
