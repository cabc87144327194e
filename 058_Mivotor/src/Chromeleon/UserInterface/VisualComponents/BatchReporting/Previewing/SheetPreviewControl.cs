namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    using System.Windows.Forms;

    using Mivotor.Common.Controls.ProgressControls;

    /// <summary>
    /// The page preview of a report template's current sheet (the printer layout editor's page preview mode):
    /// the previewer's current page drawn in a scrolling panel; the animator shows while pages are rendered.
    /// </summary>
    public class SheetPreviewControl : UserControl
    {
        private readonly SheetPreviewer m_Previewer;
        private readonly ProgressAnimator m_ProgressAnimator;
        private readonly PrintPreviewPanel m_PreviewPanel;

        public SheetPreviewControl(SheetPreviewer previewer, ProgressAnimator progressAnimator)
        {
            m_Previewer = previewer;
            m_ProgressAnimator = progressAnimator;
            m_PreviewPanel = new PrintPreviewPanel(previewer) { Dock = DockStyle.Fill };
            Controls.Add(m_PreviewPanel);
            m_Previewer.CurrentPageChanged += OnCurrentPageChanged;
        }

        /// <summary>Whether the tabs of the workbook's sheets are shown below the page (only the current sheet is previewed).</summary>
        public bool ShowTabs { get; set; }

        private void OnCurrentPageChanged(object sender, System.EventArgs e)
        {
            m_PreviewPanel.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_Previewer.CurrentPageChanged -= OnCurrentPageChanged;
            }
            base.Dispose(disposing);
        }
    }
}
