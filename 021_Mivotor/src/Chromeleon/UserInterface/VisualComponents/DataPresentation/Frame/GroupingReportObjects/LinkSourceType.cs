namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    /// <summary>
    /// Defines the type of a link source.
    /// </summary>
    public enum LinkSourceType
    {
        /// <summary>
        /// The link source is a chromatogram.
        /// </summary>
        Chromatogram
    }
}
