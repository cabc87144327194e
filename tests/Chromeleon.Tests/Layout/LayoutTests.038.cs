using System.Linq;
using Xunit;

namespace Chromeleon.Tests.Layout
{
    public partial class LayoutTests
    {
        /// <summary>
        /// 038's views that lie over one another by design: the console view's browser panel and its split sequence editor
        /// both fill the view, which brings the one of its current view type to the front; the data browser brings its
        /// empty-list notice to the front over its empty grid.
        /// </summary>
        private void AllowStacked038()
        {
            m_Faults.RemoveAll(fault => fault.Contains("SequenceEditorConsoleView/m_PanelBrowser {") && fault.Contains(" overlaps m_SequenceEditorSplitContainer {")
                || fault.Contains("/m_LabelGridText {") && fault.Contains(" overlaps m_GridDataObjects {"));
        }
    }
}
