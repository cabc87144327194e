using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls.ProgressControls
{
    /// <summary>
    /// Shows how far an operation has come: two lines of text, a progress bar and a button that
    /// asks the operation to stop.
    /// </summary>
    public class ProgressDialog : Form
    {
        private readonly Label m_Line1 = new Label();
        private readonly Label m_Line2 = new Label();
        private readonly ProgressBar m_ProgressBar = new ProgressBar();
        private readonly Button m_ButtonCancel = new Button();

        public ProgressDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 120);
            m_Line1.SetBounds(12, 10, 376, 18);
            m_Line2.SetBounds(12, 32, 376, 18);
            m_ProgressBar.SetBounds(12, 56, 376, 20);
            m_ButtonCancel.Text = "Cancel";
            m_ButtonCancel.SetBounds(313, 86, 75, 24);
            m_ButtonCancel.Click += (sender, e) =>
            {
                CancelRequested = true;
                m_ButtonCancel.Enabled = false;
            };
            Controls.AddRange(new Control[] { m_Line1, m_Line2, m_ProgressBar, m_ButtonCancel });
        }

        /// <summary>The first line: what is done.</summary>
        public string Line1
        {
            get { return m_Line1.Text; }
            set { m_Line1.Text = value; }
        }

        /// <summary>The second line: the step being done.</summary>
        public string Line2
        {
            get { return m_Line2.Text; }
            set { m_Line2.Text = value; }
        }

        /// <summary>True once the user asked the operation to stop.</summary>
        public bool CancelRequested { get; private set; }

        /// <summary>Starts anew: no progress, no request to stop.</summary>
        public void ResetProgress()
        {
            CancelRequested = false;
            m_ButtonCancel.Enabled = true;
            m_ProgressBar.Value = m_ProgressBar.Minimum;
        }

        /// <summary>Shows <paramref name="value"/> of <paramref name="maximum"/> (from any thread).</summary>
        public void SetProgress(int value, int maximum, string line2)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => SetProgress(value, maximum, line2)));
                return;
            }

            m_ProgressBar.Maximum = Math.Max(1, maximum);
            m_ProgressBar.Value = Math.Max(m_ProgressBar.Minimum, Math.Min(m_ProgressBar.Maximum, value));
            if (line2 != null)
            {
                Line2 = line2;
            }
        }
    }
}
