using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    // link target pane object of the printer layout control object pane
    /// <summary>
    /// Base interface for link targets.
    /// </summary>
    public interface ILinkTargetPresentationObject
    {
        /// <summary>
        /// Gets the name of the link target.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets all possible link targets.
        /// </summary>
        IEnumerable<ILinkTarget> LinkTargets { get; }

        /// <summary>
        /// Gets the current link target.
        /// </summary>
        ILinkTarget CurrentLinkTarget { get; }

        /// <summary>
        /// This event is fired whenever the current selected link target changes.
        /// </summary>
        event EventHandler CurrentLinkTargetChanged;
    }
}
