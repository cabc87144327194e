using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    /// <summary>
    /// Defines, which options are possible for chromatogram linking.
    /// </summary>
    [Flags]
    public enum ChromatogramLinkOptions
    {
        /// <summary>
        /// The chromatogram is linked with respect to the zoom area.
        /// </summary>
        ChromatogramZoomArea = 1,

        /// <summary>
        /// The chromatogram is linked with respect to its overlays.
        /// </summary>
        ChromatogramOverlays = 1 << 1,

        /// <summary>
        /// The chromatogram is linked with respect to multiple peak selection.
        /// </summary>
        MultiplePeakSelection = 1 << 2
    }
}
