using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls.ProgressControls
{
    /// <summary>
    /// A modeless progress window: a title, three lines of text, a progress bar and a cancel button.
    /// The caller shows it, updates it from its own thread while work runs elsewhere, and polls
    /// <see cref="HasUserCancelled"/>.
    /// </summary>
    public class WindowsProgressDialog : IProgressDialog, IDisposable
    {
        private readonly Form m_Form;
        private readonly Label m_Line1;
        private readonly Label m_Line2;
        private readonly Label m_Line3;
        private readonly ProgressBar m_ProgressBar;
        private readonly Button m_CancelButton;
        private bool m_HasUserCancelled;

        public WindowsProgressDialog(bool canCancel = true)
        {
            m_Form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(400, 154)
            };
            m_Line1 = new Label { Location = new Point(12, 12), Size = new Size(376, 20), AutoEllipsis = true };
            m_Line2 = new Label { Location = new Point(12, 36), Size = new Size(376, 20), AutoEllipsis = true };
            m_Line3 = new Label { Location = new Point(12, 60), Size = new Size(376, 20), AutoEllipsis = true };
            m_ProgressBar = new ProgressBar { Location = new Point(12, 86), Size = new Size(376, 20) };
            m_CancelButton = new Button { Location = new Point(313, 119), Size = new Size(75, 25), Text = "Cancel" };
            m_CancelButton.Click += (sender, e) => m_HasUserCancelled = true;
            m_Form.FormClosing += (sender, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    if (CanCancel)
                        m_HasUserCancelled = true;
                }
            };
            m_Form.Controls.AddRange(new Control[] { m_Line1, m_Line2, m_Line3, m_ProgressBar, m_CancelButton });
            CanCancel = canCancel;
        }

        public string Title
        {
            get { return m_Form.Text; }
            set { m_Form.Text = value; }
        }

        public string Line1
        {
            get { return m_Line1.Text; }
            set { SetText(m_Line1, value); }
        }

        public string Line2
        {
            get { return m_Line2.Text; }
            set { SetText(m_Line2, value); }
        }

        public string Line3
        {
            get { return m_Line3.Text; }
            set { SetText(m_Line3, value); }
        }

        /// <summary>The words shown once the user has cancelled (in the second line).</summary>
        public string CancelMessage { get; set; }

        /// <summary>The value the progress bar shows.</summary>
        public int ProgressValue
        {
            get { return m_ProgressBar.Value; }
        }

        /// <summary>The end of the progress bar's scale.</summary>
        public int MaximumProgressValue
        {
            get { return m_ProgressBar.Maximum; }
        }

        /// <summary>Whether the cancel button is offered.</summary>
        public bool CanCancel
        {
            get { return m_CancelButton.Enabled; }
            set { m_CancelButton.Enabled = value; }
        }

        /// <summary>Whether the user has asked to cancel.</summary>
        public bool HasUserCancelled
        {
            get
            {
                Application.DoEvents();
                if (m_HasUserCancelled && !string.IsNullOrEmpty(CancelMessage))
                    Line2 = CancelMessage;
                return m_HasUserCancelled;
            }
        }

        /// <summary>The window's handle once it is shown, <see cref="IntPtr.Zero"/> before.</summary>
        public IntPtr Handle
        {
            get { return m_Form.IsHandleCreated ? m_Form.Handle : IntPtr.Zero; }
        }

        /// <summary>The words of the cancel button (a "Close" where the work can no longer be cancelled).</summary>
        public void SetCancelButtonText(string text)
        {
            m_CancelButton.Text = text;
        }

        public void Show(IWin32Window owner)
        {
            if (owner != null)
                m_Form.Show(owner);
            else
                m_Form.Show();
            Application.DoEvents();
        }

        /// <summary>Shows <paramref name="completed"/> of <paramref name="total"/> on the progress bar.</summary>
        public void UpdateProgress(int completed, int total)
        {
            m_ProgressBar.Maximum = Math.Max(total, 1);
            m_ProgressBar.Value = Math.Max(0, Math.Min(completed, m_ProgressBar.Maximum));
            Application.DoEvents();
        }

        private static void SetText(Label label, string text)
        {
            label.Text = text;
            Application.DoEvents();
        }

        public void Dispose()
        {
            m_Form.Dispose();
        }
    }
}
