using Syncfusion.Windows.Forms.Tools;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.SequenceEditorControl.RackView
{
    /// <summary>
    /// Class that encapsulates some of the common objects needed for handling the expand/collapse logic of the view.
    /// </summary>
    internal class ExpandCollapseInteractions
    {
        public SplitContainerAdv SplitContainer { get; private set; }
        public ToolStripEx RackViewToolStrip { get; private set; }
        public ToolStripButton ExpandCollapseButton { get; private set; }

        public ExpandCollapseInteractions(SplitContainerAdv container, ToolStripEx toolStrip, ToolStripButton expandCollapseButton)
        {
            SplitContainer = container;
            RackViewToolStrip = toolStrip;
            ExpandCollapseButton = expandCollapseButton;
        }
    }
}
