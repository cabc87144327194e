using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A flow layout panel that, with <see cref="DisableScrollToControl"/>, keeps its scroll position when a child
    /// gets the focus instead of scrolling that child into view.
    /// </summary>
    public class CustomFlowLayoutPanel : FlowLayoutPanel
    {
        public bool DisableScrollToControl { get; set; }

        protected override Point ScrollToControl(Control activeControl)
        {
            return DisableScrollToControl ? DisplayRectangle.Location : base.ScrollToControl(activeControl);
        }
    }
}
