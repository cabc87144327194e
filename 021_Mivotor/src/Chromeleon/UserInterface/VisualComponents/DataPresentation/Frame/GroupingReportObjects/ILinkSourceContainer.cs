using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    /// <summary>
    /// Defines a container for link sources.
    /// </summary>
    public interface ILinkSourceContainer
    {
        /// <summary>
        /// Returns all children of the linksource container for filtering link sources.
        /// </summary>
        /// <param name="onlyVisibleObjects">Only visible link sources shall be returned, if true.</param>
        /// <returns>Returns an IEnumerable object containing the link sources.</returns>
        IEnumerable<ILinkSource> GetLinkSources(bool onlyVisibleObjects);

        /// <summary>
        /// Gets the link targets linked to the given link source.
        /// </summary>
        /// <param name="linkSource">A link source.</param>
        /// <returns>Returns the link targets which are linked to the given source.</returns>
        IEnumerable<ILinkTarget> GetLinkedTargets(ILinkSource linkSource);
    }
}
