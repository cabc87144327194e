using System.ComponentModel;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Enum which defines, how and if Chromeleon shall wait for the termination of the external program
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum ExternalProgramWaitMode
    {
        /// <summary>
        /// Wait until the called external program has terminated
        /// </summary>
        [ResourceDescription("ExternalProgramWaitMode_WaitForProgramTermination", typeof(Resources))]
        WaitForProgramTermination = 0,

        /// <summary>
        /// Wait a specific amount of time after executing the external program
        /// </summary>
        [ResourceDescription("ExternalProgramWaitMode_WaitSpecifiedTime", typeof(Resources))]
        WaitSpecifiedTime = 1,

        /// <summary>
        /// Don't wait for termination of the external program at all.
        /// </summary>
        [ResourceDescription("ExternalProgramWaitMode_DoNotWaitForProgramTermination", typeof(Resources))]
        DoNotWaitForProgramTermination = 2,

        /// <summary>
        /// Unknown enum value, to be used as return value for "impossible" enum-result
        /// </summary>
        UnknownEnumValue = 3
    }
}
