using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for describing objects which provide environment variables
    /// </summary>
    /// <remarks>Only for internal use</remarks>
    internal interface IEnvironmentObject
    {
        /// <summary>
        /// Gets the current report context
        /// </summary>
        /// <remarks>Only for internal use</remarks>
        IReportObject CurrentReportContext { get; }
    }
}
