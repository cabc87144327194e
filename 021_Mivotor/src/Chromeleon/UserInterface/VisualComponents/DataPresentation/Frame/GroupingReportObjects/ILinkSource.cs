namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    // link source object of the printer layout control object pane
    public interface ILinkSource
    {
        /// <summary>
        /// Gets the id of the link source.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the name of the link source.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the type of the link source.
        /// </summary>
        LinkSourceType LinkSourceType { get; }
    }
}
