using System;
using Mivotor.Chromeleon.Data;

namespace Brimerel.Chromeleon.ReportManager
{
    /// <summary>
    /// What the reporter reads of the sequence it reports (written from BatchReporter's callers).
    /// </summary>
    internal static class SequenceReportExtensions
    {
        /// <summary>
        /// The report definition the sequence's reports are made with: its preferred one.
        /// </summary>
        public static IReportDefinition GetReportDefinition(this ISequence sequence)
        {
            if (sequence == null)
                throw new ArgumentNullException(nameof(sequence));
            var reportDefinition = sequence.PreferredReportDefinition;
            if (reportDefinition == null)
                throw new InvalidOperationException("The sequence has no report definition: " + sequence.Url);
            return reportDefinition;
        }
    }
}
