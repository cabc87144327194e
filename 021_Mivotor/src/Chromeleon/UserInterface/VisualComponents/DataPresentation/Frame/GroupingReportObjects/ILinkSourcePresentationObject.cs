using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    // link source pane object of the printer layout control object pane
    /// <summary>
    /// Base interface for link sources.
    /// </summary>
    public interface ILinkSourcePresentationObject
    {
        /// <summary>
        /// Gets the name of the link source.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets all possible link sources.
        /// </summary>
        IEnumerable<ILinkSource> LinkSources { get; }

        /// <summary>
        /// Gets the current link source.
        /// </summary>
        ILinkSource CurrentLinkSource { get; }

        /// <summary>
        /// This event is fired whenever the current selected link source changes.
        /// </summary>
        event EventHandler CurrentLinkSourceChanged;
    }
}
