/*
 * Shows a Windows Forms dialog that lets the user named in UserName set a new electronic signature
 * password. The caller sets UserName before showing the dialog. The text boxes' change events keep
 * the change button enabled only while both new-password entries match and are not empty. On
 * click, DoChangePassword reloads the user from LogonData and checks, in order, LDAP, the old
 * password, whether the password may be changed, retirement and reuse. Only then does it store the
 * new password and expose it through NewPassword, and the dialog closes with OK only after that
 * succeeds.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.UserManager.UserInterface.ElectronicSignature
{
    public class ChangeSignaturePasswordDialog : Form
    {
        /// <summary>
        /// DoChangePassword looks the user up by this name, so it must be set before the change
        /// button is clicked.
        /// </summary>
        private string m_UserName;
        /// <summary>
        /// Stays null until ChangeUserSignaturePassword returns without throwing.
        /// </summary>
        private string m_NewPassword;
        private System.ComponentModel.IContainer components;
        private Button buttonCancel;
        private Button buttonChangePassword;
        private TextBox textBoxOldPassword;
        private TextBox textBoxRetypeNewPassword;
        private TextBox textBoxNewPassword;
        private Mivotor.Chromeleon.Help.HelpManager m_HelpManager = new Mivotor.Chromeleon.Help.HelpManager();

        public ChangeSignaturePasswordDialog()
        {
            InitializeComponent();
            // Must run after InitializeComponent because it reads the text boxes; both start
            // empty, so the button starts disabled.
            EnableDisableChangePasswordButton();
            Icon = Properties.Resources.CmUser;
        }

        public string UserName
        {
            get
            {
                return m_UserName;
            }
            set
            {
                m_UserName = value;
                // A null or empty name still gets stored, but the caption keeps its designer text.
                if (!String.IsNullOrEmpty(m_UserName))
                {
                    Text = String.Format(CultureInfo.CurrentCulture, Properties.Resources.DIALOG_CAPTION_CHANGE_SIGNATURE_PASSWORD_1, m_UserName);
                }
            }
        }

        public string NewPassword
        {
            get
            {
                return m_NewPassword;
            }
        }

        private void ShowHelp()
        {
            m_HelpManager.DisplayTopicId(this, HelpTopicId.UserManager_ChangeSignaturePasswordDialog);
        }

        private void EnableDisableChangePasswordButton()
        {
            string newPassword = textBoxNewPassword.Text;
            string retypeNewPassword = textBoxRetypeNewPassword.Text;

            // The string comparison is ordinal and case-sensitive. For example, "abc" and "abc"
            // enable the button, "abc" and "Abc" do not, and two empty boxes do not because the
            // length is 0.
            buttonChangePassword.Enabled = (newPassword == retypeNewPassword) && (newPassword.Length >= 1);
        }

        private void VerifyOldPassword(UserData user, string password)
        {
            // With neither a current nor an old hash stored, only an empty old-password entry
            // passes. Otherwise the check is left to VerifySignaturePassword, and any failure
            // throws an authentication exception.
            if (String.IsNullOrEmpty(user.SignaturePassword.PasswordHash) && String.IsNullOrEmpty(user.SignaturePassword.PasswordHashOld))
            {
                // no current password
                if (!String.IsNullOrEmpty(password))
                {
                    throw new UserManagementAuthenticationException();
                }
            }
            else if (!user.VerifySignaturePassword(password))
            {
                throw new UserManagementAuthenticationException();
            }
        }

        private void DoChangePassword()
        {
            // need to refresh data in case user has not yet logged in since launching this app
            UserData user = Chromeleon.Common.UserManagement.Logon.LogonData.FindUser(UserName);
            if (user == null)
            {
                // should never happen
                throw new UserManagementAuthenticationException();
            }
            // The first lookup only supplies the Id; the second FindUser reads the user again, so
            // the checks below use the refreshed record.
            Chromeleon.Common.UserManagement.Logon.LogonData.RefreshUser(user.Id);
            user = Chromeleon.Common.UserManagement.Logon.LogonData.FindUser(UserName);
            if (user == null)
            {
                // should never happen
                throw new UserManagementAuthenticationException();
            }

            string newPassword = textBoxNewPassword.Text;

            // A mismatch returns without changing anything and without an exception.
            if (newPassword != textBoxRetypeNewPassword.Text)
            {
                return;
            }

            bool useLdap = user.SignaturePassword.UseLDAP;

            // The user's own LDAP flag blocks the change only while LDAP logon is enabled by
            // policy; with it disabled, the flag is ignored.
            if (LogonData.Policies.LdapLogonEnabled)
            {
                if (useLdap)
                {
                    throw new UserManagementException(Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.ERR_NOT_POSSIBLE_LDAP_ENABLED, UserManagementErrorType.CannotChangeOwnSignaturePasswordLdapEnabled);
                }
            }

            // check existing password
            VerifyOldPassword(user, textBoxOldPassword.Text);

            // check if this password can be changed
            if (user.SignaturePassword.CantBeChanged)
            {
                // Reached only after the old password was verified, so this and the retirement
                // check never run for a wrong old password.
                throw new UserManagementException(String.Format(
                    CultureInfo.CurrentCulture,
                    Properties.Resources.ERR_PASSWORD_OF_USER_CANNOT_BE_CHANGED,
                    user.ToCombinedString()),
                    UserManagementErrorType.SignaturePasswordCannotBeChanged);
            }

            if (user.IsRetired)
            {
                throw new UserManagementException(Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.ERR_ACCOUNT_RETIRED, UserManagementErrorType.AccountRetired);
            }

            // Compares against the typed old password, not the stored hash.
            if (newPassword == textBoxOldPassword.Text)
            {
                throw new UserManagementException(Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.ERR_SAME_PASSWORD_USED_AGAIN, UserManagementErrorType.SignaturePasswordPolicyAnyChange);
            }
            else
            {
                // change the password
                Chromeleon.Common.UserManagement.Logon.LogonData.ChangeUserSignaturePassword(user, newPassword);
                m_NewPassword = newPassword;
            }
        }

        private void ChangeSignaturePasswordDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Cancelling stops the form's default help-cursor mode, so the title-bar button
                // opens the help topic directly.
                e.Cancel = true;
                ShowHelp();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, this);
            }
        }

        private void ChangeSignaturePasswordDialog_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            try
            {
                // Marks the F1 request handled so it is not passed on to the parent control.
                hlpevent.Handled = true;
                ShowHelp();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, this);
            }
        }

        private void textBoxNewPassword_TextChanged(object sender, EventArgs e)
        {
            try
            {
                EnableDisableChangePasswordButton();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, this);
            }
        }

        private void textBoxRetypeNewPassword_TextChanged(object sender, EventArgs e)
        {
            try
            {
                EnableDisableChangePasswordButton();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, this);
            }
        }

        private void buttonChangePassword_Click(object sender, EventArgs e)
        {
            try
            {
                DoChangePassword();
                MessageBox.Show(Properties.Resources.MSG_PASSWORD_CHANGED);
                DialogResult = DialogResult.OK;
            }
            catch (UserManagementException exp)
            {
                // Expected user-management errors are shown as a plain message, while other
                // exceptions get the full report. In both cases DialogResult stays unset, so the
                // dialog remains open for another attempt.
                ChromeleonExceptionHandler.ReportError(exp, this, ErrorReportMode.MessageOnly);
            }
            catch (Exception exp)
            {
                ChromeleonExceptionHandler.ReportError(exp, this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter triggers the change button only while EnableDisableChangePasswordButton has it
        /// enabled. Escape closes the dialog through buttonCancel with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            Label label3;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeSignaturePasswordDialog));
            this.buttonCancel = new Button();
            this.buttonChangePassword = new Button();
            this.textBoxOldPassword = new TextBox();
            this.textBoxRetypeNewPassword = new TextBox();
            this.textBoxNewPassword = new TextBox();
            label3 = new Label();
            Label label2 = new Label();
            Label label1 = new Label();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonChangePassword
            // 
            resources.ApplyResources(this.buttonChangePassword, "buttonChangePassword");
            this.buttonChangePassword.Name = "buttonChangePassword";
            this.buttonChangePassword.UseVisualStyleBackColor = true;
            this.buttonChangePassword.Click += new EventHandler(this.buttonChangePassword_Click);
            // 
            // textBoxOldPassword
            // 
            resources.ApplyResources(this.textBoxOldPassword, "textBoxOldPassword");
            this.textBoxOldPassword.Name = "textBoxOldPassword";
            // 
            // textBoxRetypeNewPassword
            // 
            resources.ApplyResources(this.textBoxRetypeNewPassword, "textBoxRetypeNewPassword");
            this.textBoxRetypeNewPassword.Name = "textBoxRetypeNewPassword";
            this.textBoxRetypeNewPassword.TextChanged += new EventHandler(this.textBoxRetypeNewPassword_TextChanged);
            // 
            // textBoxNewPassword
            // 
            resources.ApplyResources(this.textBoxNewPassword, "textBoxNewPassword");
            this.textBoxNewPassword.Name = "textBoxNewPassword";
            this.textBoxNewPassword.TextChanged += new EventHandler(this.textBoxNewPassword_TextChanged);
            // 
            // ChangeSignaturePasswordDialog
            // 
            this.AcceptButton = this.buttonChangePassword;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonChangePassword);
            this.Controls.Add(this.textBoxOldPassword);
            this.Controls.Add(this.textBoxRetypeNewPassword);
            this.Controls.Add(label3);
            this.Controls.Add(label2);
            this.Controls.Add(label1);
            this.Controls.Add(this.textBoxNewPassword);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeSignaturePasswordDialog";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ChangeSignaturePasswordDialog_HelpButtonClicked);
            this.HelpRequested += new HelpEventHandler(this.ChangeSignaturePasswordDialog_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
