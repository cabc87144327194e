using System;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring
{
    /// <summary>
    /// The outcome of scoring a component: its status and the text a report shows for it.
    /// </summary>
    public class CompositeScoringResult
    {
        /// <summary>
        /// The status of a scoring.
        /// </summary>
        public enum ScoringStatus
        {
            ComponentNotFound,
            ComponentFound,
            ScoringFailed,
            ScoringIndeterminate,
            ScoringPassed
        }

        public CompositeScoringResult(ScoringStatus status, string reportText)
        {
            Status = status;
            ReportText = reportText;
        }

        public ScoringStatus Status { get; }

        /// <summary>
        /// The status with its reasons, as a report shows it.
        /// </summary>
        public string ReportText { get; }
    }

    /// <summary>
    /// The display texts of the scoring statuses.
    /// </summary>
    public static class CompositeScoringStatusExtensions
    {
        public static string ToLocalizedString(this CompositeScoringResult.ScoringStatus status)
        {
            switch (status)
            {
                case CompositeScoringResult.ScoringStatus.ComponentNotFound:
                    return CompositeScoringResources.StatusComponentNotFound;
                case CompositeScoringResult.ScoringStatus.ComponentFound:
                    return CompositeScoringResources.StatusComponentFound;
                case CompositeScoringResult.ScoringStatus.ScoringFailed:
                    return CompositeScoringResources.StatusScoringFailed;
                case CompositeScoringResult.ScoringStatus.ScoringIndeterminate:
                    return CompositeScoringResources.StatusScoringIndeterminate;
                case CompositeScoringResult.ScoringStatus.ScoringPassed:
                    return CompositeScoringResources.StatusScoringPassed;
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }
    }
}
