namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Enum to indicate, which injections shall be repeated
    /// </summary>
    internal enum AutoRepeatInjectionType
    {
        /// <summary>
        /// Do not repeat, only consider the current injection
        /// </summary>
        DoNotRepeat,

        /// <summary>
        /// Repeat all injections
        /// </summary>
        RepeatAllInjections,

        /// <summary>
        /// Repeat all injections of the selected injection types
        /// </summary>
        RepeatSelectedInjectionTypes,

        /// <summary>
        /// Repeat all injections which fulfill the given custom condition
        /// </summary>
        RepeatInjectionUnderCertainConditions,

        /// <summary>
        /// Unknown enum value, to be used as return value for "impossible" enum-result
        /// </summary>
        UnknownEnumValue
    }
}
