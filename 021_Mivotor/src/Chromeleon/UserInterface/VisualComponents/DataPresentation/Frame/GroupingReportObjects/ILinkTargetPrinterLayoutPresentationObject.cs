namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    /// <summary>
    /// Base interface for link targets.
    /// </summary>
	public interface ILinkTargetPrinterLayoutPresentationObject
    {
        /// <summary>
        /// Gets the presentation object of the link target.
        /// </summary>
        ILinkTarget LinkTarget { get; }
    }
}
