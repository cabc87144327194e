/*
 * Builds a fixed-size modal form in code: a table with the user name, a masked signature password,
 * a comment and a red error label, with OK and Cancel buttons below it. OK first checks the
 * comment rule, then builds a SignatureUserToken from the typed name and password. A
 * UserManagementException from that constructor is shown in the error label, and the dialog stays
 * open. After ShowDialog returns OK, the caller reads SignatureUserToken and Comment.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.UserManager.UserInterface.ElectronicSignature.SignatureCommitDialog
{
    /// <summary>
    /// Asks the signing user for user name, signature password and comment before a signature change
    /// (written from the callers in 028). OK verifies the password through a <see cref="SignatureUserToken"/>;
    /// a wrong entry keeps the dialog open with the user management's message.
    /// </summary>
    public class SignatureCommitDialog : Form
    {
        private readonly bool m_CommentRequired;
        private readonly TextBox m_TextBoxUserName;
        private readonly TextBox m_TextBoxPassword;
        private readonly TextBox m_TextBoxComment;
        private readonly Label m_LabelError;

        public SignatureCommitDialog(DesiredSignatureState state, bool commentRequired)
        {
            DesiredState = state;
            m_CommentRequired = commentRequired;

            // An enum in a format string gives its member name, e.g. "Electronic Signature:
            // Reviewed".
            Text = String.Format(CultureInfo.CurrentCulture, "Electronic Signature: {0}", state);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 230);

            // The table is 180 high in a 230 high client area, which leaves the strip at y=192 for
            // the buttons. The buttons are placed outside the table.
            var table = new TableLayoutPanel { ColumnCount = 2, RowCount = 4, Dock = DockStyle.Top, Height = 180, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // Prefilled with the logged-on user's name, or empty where there is none, so Text is
            // never null.
            m_TextBoxUserName = new TextBox { Dock = DockStyle.Fill, Text = LogonData.LoggedOnUserName ?? String.Empty };
            m_TextBoxPassword = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };
            m_TextBoxComment = new TextBox { Dock = DockStyle.Fill, Multiline = true, Height = 60 };
            m_LabelError = new Label { Dock = DockStyle.Fill, ForeColor = Color.Red, AutoSize = false, Height = 30 };
            table.Controls.Add(new Label { Text = "User name:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(m_TextBoxUserName, 1, 0);
            table.Controls.Add(new Label { Text = "Signature password:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(m_TextBoxPassword, 1, 1);
            table.Controls.Add(new Label { Text = commentRequired ? "Comment (required):" : "Comment:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
            table.Controls.Add(m_TextBoxComment, 1, 2);
            // The error label takes the second column of the last row, under the input fields.
            table.Controls.Add(m_LabelError, 1, 3);

            var buttonOk = new Button { Text = "OK", Location = new Point(212, 192), Size = new Size(75, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            // Cancel closes the dialog through its own DialogResult. OK has no DialogResult, so
            // the form stays open until the handler sets one.
            var buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(295, 192), Size = new Size(75, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            buttonOk.Click += OnButtonOkClick;
            Controls.Add(table);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            // Enter runs the OK handler and Escape cancels.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
        }

        /// <summary>The state the signature is to be changed to.</summary>
        public DesiredSignatureState DesiredState { get; private set; }

        /// <summary>The verified token of the signing user; null until OK succeeded.</summary>
        public SignatureUserToken SignatureUserToken { get; private set; }

        /// <summary>The comment entered for the signature.</summary>
        public string Comment
        {
            get { return m_TextBoxComment.Text; }
        }

        private void OnButtonOkClick(object sender, EventArgs e)
        {
            // A comment of only whitespace counts as missing. This check runs before any token is
            // built.
            if (m_CommentRequired && String.IsNullOrWhiteSpace(m_TextBoxComment.Text))
            {
                m_LabelError.Text = "A comment is required.";
                return;
            }
            try
            {
                // The property is assigned only if the constructor returns. If it throws, the
                // token keeps its earlier value, which is null on the first try.
                SignatureUserToken = new SignatureUserToken(m_TextBoxUserName.Text, m_TextBoxPassword.Text);
            }
            catch (UserManagementException ex)
            {
                m_LabelError.Text = ex.Message;
                // Only the password is cleared, so a retry keeps the user name and comment.
                m_TextBoxPassword.Clear();
                return;
            }
            // Reached only after a token was built, so a caller that gets OK has a non-null token.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
