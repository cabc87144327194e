using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Syncfusion.Drawing;
using System.Drawing;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// A class that is used to pass information about overlay views where the information about the
    /// view may be polymorphic.  Basically, the view may be a PanelItem, PanelSet or a custom view.
    /// </summary>
    public class OverlayViewInfo
    {
        /// <summary>
        /// The caption to display on the view's title bar.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Brush info defining how to draw the view's title bar.
        /// </summary>
        public BrushInfo HeaderBrushInfo { get; set; }

        /// <summary>
        /// A 16x16 icon to be drawn to the left of the Caption.
        /// </summary>
        public Image CaptionIcon { get; set; }

        /// <summary>
        /// The PanelItem to create in the overlay view. If the PanelSet property is not null, this is not used.
        /// </summary>
        public IPanelItem PanelItem { get; set; }

        /// <summary>
        /// The PanelSet and Sub-Panel to create in the overlay view. If the PanelItem property is not null, this is not used.
        /// </summary>
        public IPanelSet PanelSet { get; set; }
        /// <summary>
        /// Sub-panel within PanelSet to show; read only alongside PanelSet, so it has no effect for
        /// PanelItem overlays.
        /// </summary>
        public string SubPanelName { get; set; }

        /// <summary>
        /// For PanelSet overlays, this is the help topic to display. For PanelItem overlays, set the
        /// HelpTopic property of the PanelItem, not this value.
        /// </summary>
        public HelpTopicId HelpTopic { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public OverlayViewInfo() { }
    }
}
