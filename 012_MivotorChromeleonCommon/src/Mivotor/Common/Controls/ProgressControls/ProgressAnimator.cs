using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls.ProgressControls
{
    /// <summary>
    /// Shows that work is in progress on a panel: while started, the panel shows the text and a
    /// running marquee bar over its other content; stopping removes them again.
    /// </summary>
    public class ProgressAnimator
    {
        private readonly Control m_Panel;
        private Panel m_Overlay;
        private Label m_Text;

        public ProgressAnimator(Control panel)
        {
            if (panel == null)
                throw new ArgumentNullException("panel");
            m_Panel = panel;
        }

        /// <summary>
        /// Shows the text and the running bar (a second start only changes the text); they are painted
        /// before the work that follows runs.
        /// </summary>
        public void StartProgress(string text)
        {
            if (m_Overlay == null)
            {
                m_Text = new Label { Dock = DockStyle.Top, AutoEllipsis = true, TextAlign = ContentAlignment.MiddleCenter, Height = 24 };
                m_Overlay = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
                m_Overlay.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30, Dock = DockStyle.Top, Height = 16 });
                m_Overlay.Controls.Add(m_Text);
                m_Panel.Controls.Add(m_Overlay);
                m_Overlay.BringToFront();
            }
            m_Text.Text = text;
            Application.DoEvents();
        }

        /// <summary>Removes the text and the bar.</summary>
        public void StopProgress()
        {
            if (m_Overlay == null)
                return;
            m_Panel.Controls.Remove(m_Overlay);
            m_Overlay.Dispose();
            m_Overlay = null;
            m_Text = null;
        }
    }
}
