namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Enum for print type, used in print settings
    /// </summary>
    public enum PrintType
    {
        /// <summary>
        /// Perform normal printing
        /// </summary>
        Print,

        /// <summary>
        /// Create electronic report
        /// </summary>
        ElectronicReport,
    }
}
