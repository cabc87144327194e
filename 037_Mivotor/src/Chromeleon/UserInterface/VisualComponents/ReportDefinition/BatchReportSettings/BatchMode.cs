namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Enumeration of available  Batch modes
    /// </summary>
    public enum BatchMode
    {
        /// <summary>
        /// Offline type of batch processing.
        /// </summary>
        OfflineBatch,

        /// <summary>
        /// Online type of batch processing.
        /// </summary>
        OnlineBatch
    }
}
