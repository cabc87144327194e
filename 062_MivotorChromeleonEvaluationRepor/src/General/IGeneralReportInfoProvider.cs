using System;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.General
{
    /// <summary>What the general report variables read from the program printing the report.</summary>
    public interface IGeneralReportInfoProvider
    {
        /// <summary>The time of the report (one time for reports printed together).</summary>
        DateTimeOffset ReportTime { get; }
    }
}
