namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Panel that draws the print preview page of a sheet.
    /// </summary>
    public class PrintPreviewPanel : Panel
    {
        private readonly IPreviewer m_PrintPreviewer;
        private string m_ErrorMessage;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="printPreviewer">A print preview class that is used for
        /// drawing the print preview page on the panel.</param>
        public PrintPreviewPanel(IPreviewer printPreviewer)
        {
            m_PrintPreviewer = printPreviewer;
        }

        /// <summary>
        /// Set error message to display.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return m_ErrorMessage;
            }
            set
            {
                m_ErrorMessage = value;
                // Repaints right away so a new or cleared message is shown.
                Invalidate();
            }
        }

        /// <summary>
        /// Gets the print previewer of the panel.
        /// </summary>
        public IPreviewer PrintPreviewer
        {
            get
            {
                return m_PrintPreviewer;
            }
        }

        private bool Render(out string errorMessage)
        {
            // Returns false when the previewer cannot draw; errorMessage then holds its reason.
            return m_PrintPreviewer.DrawCurrentPage(this, out errorMessage);
        }

        /// <summary>
        /// Draw the sheet of the current page.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var backgroundBrush = new SolidBrush(BackColor))
            {
                // The whole panel is cleared first, so a failed render leaves only the message on
                // a blank background.
                e.Graphics.FillRectangle(backgroundBrush, 0, 0, Width, Height);
                string errorMessage;
                if (!Render(out errorMessage))
                {
                    string message;
                    // A message set through ErrorMessage takes precedence over the one the
                    // renderer reported.
                    if (!string.IsNullOrEmpty(ErrorMessage))
                    {
                        message = ErrorMessage;
                    }
                    else
                    {
                        message = errorMessage;
                    }

                    Font messageFont = Font;
                    SizeF messageSize = e.Graphics.MeasureString(message, messageFont);
                    // Centres the text. Example: a panel 600 wide and text 200 wide give x = 300 -
                    // 100 = 200.
                    var position = new PointF((float)(Width / 2.0 - messageSize.Width / 2.0), (float)(Height / 2.0 - messageSize.Height / 2.0));
                    e.Graphics.DrawString(message, messageFont, Brushes.Black, position);
                }
            }
        }

        /// <summary>
        /// Override OnClick to get focused. Without being focused, the panel can
        /// not handle mouse wheel events.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Focus is needed so that mouse wheel events reach the control.
            Focus();
        }
    }
}
