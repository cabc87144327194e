namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Enum to indicate, which channels shall be repeated
    /// </summary>
    internal enum AutoRepeatChannelType
    {
        /// <summary>
        /// Do not repeat, use the first channel in sequence
        /// </summary>
        DoNotRepeat,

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
