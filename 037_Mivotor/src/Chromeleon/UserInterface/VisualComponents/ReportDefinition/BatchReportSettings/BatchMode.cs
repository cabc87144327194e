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
        OnlineBatch,

        /// <summary>
        /// A report printed or exported by the user (the report is executed).
        /// </summary>
        Execution,

        /// <summary>
        /// A report made for the print preview only.
        /// </summary>
        Preview,

        /// <summary>
        /// A report that the queue of an instrument triggered.
        /// </summary>
        Queue,

        /// <summary>
        /// An export started from the data browser.
        /// </summary>
        Legacy,

        /// <summary>
        /// An export started from the report template designer.
        /// </summary>
        BatchReport,

        /// <summary>
        /// An export of batch processing, without user interaction.
        /// </summary>
        BatchProcessingNoInteraction
    }
}
