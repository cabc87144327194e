using System.ComponentModel;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Enum for exectution mode of a setup
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum ExecutionMode
    {
        /// <summary>
        /// Execute setup for the current injection
        /// </summary>
        [ResourceDescription("ExecutionMode_CurrentInjection", typeof(Resources))]
        CurrentInjection = 0,

        /// <summary>
        /// Execute setup for the current sequence
        /// </summary>
        [ResourceDescription("ExecutionMode_CurrentSequence", typeof(Resources))]
        CurrentSequence = 1,

        /// <summary>
        /// Unknown enum value, to be used as return value for "impossible" enum-result
        /// </summary>
        UnknownEnumValue,

        /// <summary>
        /// One export of all injections together (a summary); every sheet is exported.
        /// </summary>
        [ResourceDescription("ExecutionMode_Summary", typeof(Resources))]
        Summary = 3
    }
}
