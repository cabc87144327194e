// Written from its caller in 005 (InstanceController.LockClient): the dialog a locked client shows until the logged-on
// user unlocks it, logs off or exits.
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Shell.Properties;

namespace Mivotor.Chromeleon.Shell
{
    /// <summary>
    /// The logged-on user unlocks the client with the password (OK). Log off ends the session and starts the program
    /// again (Retry), Exit ends it (Abort); both keep the comment given. Cancel (Cancel) only where the lock allows it.
    /// </summary>
    internal class UnlockClientForm : Form
    {
        private readonly Label m_LabelUser = new Label();
        private readonly Label m_LabelPassword = new Label();
        private readonly TextBox m_TextBoxPassword = new TextBox();
        private readonly Label m_LabelComment = new Label();
        private readonly TextBox m_TextBoxComment = new TextBox();
        private readonly Label m_LabelError = new Label();
        private readonly Button m_ButtonUnlock = new Button();
        private readonly Button m_ButtonLogoff = new Button();
        private readonly Button m_ButtonExit = new Button();
        private readonly Button m_ButtonCancel = new Button();

        public UnlockClientForm()
        {
            Text = Resources.UnlockClientTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 210);

            m_LabelUser.SetBounds(12, 12, 396, 20);
            m_LabelUser.Text = string.Format(Resources.UnlockClientUser, LogonData.LoggedOnUserName);
            m_LabelPassword.SetBounds(12, 44, 110, 20);
            m_LabelPassword.Text = Resources.UnlockClientPassword;
            m_TextBoxPassword.SetBounds(128, 42, 280, 20);
            m_TextBoxPassword.UseSystemPasswordChar = true;
            m_LabelComment.SetBounds(12, 74, 110, 20);
            m_LabelComment.Text = Resources.UnlockClientComment;
            m_TextBoxComment.SetBounds(128, 72, 280, 20);
            m_LabelError.SetBounds(12, 104, 396, 50);
            m_LabelError.ForeColor = Color.DarkRed;

            m_ButtonUnlock.SetBounds(9, 172, 95, 26);
            m_ButtonUnlock.Text = Resources.UnlockClientUnlock;
            m_ButtonUnlock.Click += OnUnlock;
            m_ButtonLogoff.SetBounds(110, 172, 95, 26);
            m_ButtonLogoff.Text = Resources.UnlockClientLogoff;
            m_ButtonLogoff.DialogResult = DialogResult.Retry;
            m_ButtonExit.SetBounds(211, 172, 95, 26);
            m_ButtonExit.Text = Resources.UnlockClientExit;
            m_ButtonExit.DialogResult = DialogResult.Abort;
            m_ButtonCancel.SetBounds(312, 172, 95, 26);
            m_ButtonCancel.Text = Resources.UnlockClientCancel;
            m_ButtonCancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { m_LabelUser, m_LabelPassword, m_TextBoxPassword, m_LabelComment, m_TextBoxComment, m_LabelError, m_ButtonUnlock, m_ButtonLogoff, m_ButtonExit, m_ButtonCancel });
            AcceptButton = m_ButtonUnlock;
            CanCancel = false;
        }

        /// <summary>Whether the dialog may be left without unlocking (Cancel).</summary>
        public bool CanCancel
        {
            get { return m_ButtonCancel.Visible; }
            set
            {
                m_ButtonCancel.Visible = value;
                ControlBox = value;
                CancelButton = value ? m_ButtonCancel : null;
            }
        }

        /// <summary>The comment the user gives for logging off or exiting.</summary>
        public string LogoffComment
        {
            get { return m_TextBoxComment.Text; }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing the window otherwise than by a button leaves the client locked.
            if (e.CloseReason == CloseReason.UserClosing && DialogResult == DialogResult.None)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        private void OnUnlock(object sender, EventArgs e)
        {
            try
            {
                var role = LogonData.LogonUserData == null ? null : LogonData.LogonUserData.LogonRole;
                LogonData.GetLogOnUserData(LogonData.LoggedOnUserName, m_TextBoxPassword.Text, role, true);
                DialogResult = DialogResult.OK;
            }
            catch (UserManagementException ex)
            {
                m_LabelError.Text = ex.Message;
                m_TextBoxPassword.SelectAll();
                m_TextBoxPassword.Focus();
            }
        }
    }
}
