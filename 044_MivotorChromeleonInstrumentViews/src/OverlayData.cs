/*
 * Carries what a menu entry or tree node stands for: text, tooltip, image, device name, and the
 * panel item or panel set it opens.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using System.Drawing;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class OverlayData
    {
        public string Text { get; set; }

        public string ToolTipText { get; set; }

        public string DeviceName { get; set; }

        public Image Image { get; set; }

        public IPanelItem PanelItem { get; set; }

        public IPanelSet PanelSet { get; set; }
    }
}
