using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Enum to indicate, which components shall be repeated
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum ComponentRepeatType
    {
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
        /// Repeat all components of the given channel which fulfill the given CM6 custom condition
        /// </summary>
        RepeatComponentUnderCertainCM6Conditions,

        /// <summary>
        /// Unknown enum value, to be used as return value for "impossible" enum-result
        /// </summary>
        UnknownEnumValue
    }
}
