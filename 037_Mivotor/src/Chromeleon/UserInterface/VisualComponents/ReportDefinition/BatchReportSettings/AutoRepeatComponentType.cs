namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Enum to indicate, which components shall be repeated
    /// </summary>
    internal enum AutoRepeatComponentType
    {
        /// <summary>
        /// Do not repeat, only consider the first component for the given channel
        /// </summary>
        DoNotRepeat,

        /// <summary>
        /// Repeat all components of the given channel
        /// </summary>
        RepeatAllComponents,

        /// <summary>
        /// Repeat all selected components of the given channel
        /// </summary>
        RepeatSelectedComponents,

        /// <summary>
        /// Repeat all components of the given channel which fulfill the given custom condition
        /// </summary>
        RepeatComponentUnderCertainConditions,

        /// <summary>
        /// Unknown enum value, to be used as return value for "impossible" enum-result
        /// </summary>
        UnknownEnumValue
    }
}
