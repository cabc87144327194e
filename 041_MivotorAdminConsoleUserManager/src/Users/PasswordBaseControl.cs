using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Users
{
    /// <summary>
    /// Base of the pages that edit a user's logon or signature password: setting a new password
    /// (typed twice or generated), whether it must or cannot be changed, when it expires and
    /// whether the account is locked. The pages' designers create the controls; the base finds
    /// them by their names (<see cref="ControlExtraInitialization"/>) and does the common work.
    /// </summary>
    internal class PasswordBaseControl : EditUserControlBase
    {
        /// <summary>The kinds of time range a password's change interval takes.</summary>
        private static readonly TimeRangeType[] s_IntervalTypes = { TimeRangeType.Days, TimeRangeType.Weeks, TimeRangeType.Months, TimeRangeType.Years };

        private TextBox m_TextBoxPassword;
        private TextBox m_TextBoxRepeatPassword;
        private CheckBox m_CheckBoxSetPassword;
        private CheckBox m_CheckBoxUserMustChangePassword;
        private CheckBox m_CheckBoxCantChangePassword;
        private CheckBox m_CheckBoxPasswordExpires;
        private CheckBox m_CheckBoxAccountLocked;
        private NumericUpDown m_NumericUpDownTimeRangeCount;
        private ComboBox m_ComboBoxTimeRangeType;
        private Button m_ButtonGenerate;
        private Label m_LabelLDAPWarning;
        private PictureBox m_PictureBoxLDAPWarning;
        private bool m_Signature;

        /// <summary>
        /// Set while the controls are filled from the user, so their change handlers do not count
        /// that as an edit.
        /// </summary>
        protected bool Initializing { get; set; }

        /// <summary>True where a password must be given (a new user), whether or not "set password" is ticked.</summary>
        public bool ForceSetPassword { get; set; }

        protected CheckBox CheckBoxAccountLocked
        {
            get { return m_CheckBoxAccountLocked; }
        }

        /// <summary>The user database policies that hold for the edited user's org unit.</summary>
        protected UserDatabasePolicies UserDatabasePoliciesOfCurrentUser
        {
            get
            {
                Guid orgUnitId = User == null ? OrgUnit.CommonOrgUnit.Id : User.OrgUnit;
                return Editor.GetActiveUserDatabasePolicies(orgUnitId);
            }
        }

        /// <summary>The edited password data of the user.</summary>
        private PasswordData PasswordOf(UserData user)
        {
            if (user == null)
                return null;
            return m_Signature ? user.SignaturePassword : user.LogonPassword;
        }

        /// <summary>True where the user logs on through LDAP, so no password is set here.</summary>
        protected bool LDAPActive
        {
            get
            {
                PasswordData password = PasswordOf(User);
                return password != null && UserDatabasePoliciesOfCurrentUser.IsLdapLogonEnabledFor(password);
            }
        }

        /// <summary>
        /// Finds the page's controls by the names its designer gives them and fills the list of
        /// time ranges; called by the pages after their InitializeComponent.
        /// </summary>
        protected void ControlExtraInitialization()
        {
            m_TextBoxPassword = Find<TextBox>("textBoxPassword");
            m_TextBoxRepeatPassword = Find<TextBox>("textBoxRepeatPassword");
            m_CheckBoxSetPassword = Find<CheckBox>("checkBoxSetPassword");
            m_CheckBoxUserMustChangePassword = Find<CheckBox>("checkBoxUserMustChangePassword");
            m_CheckBoxCantChangePassword = Find<CheckBox>("checkBoxCantChangePassword");
            m_CheckBoxPasswordExpires = Find<CheckBox>("checkBoxPasswordExpires");
            m_CheckBoxAccountLocked = Find<CheckBox>("checkBoxAccountLocked");
            m_NumericUpDownTimeRangeCount = Find<NumericUpDown>("numericUpDownTimeRangeCount");
            m_ComboBoxTimeRangeType = Find<ComboBox>("comboBoxTimeRangeType");
            m_ButtonGenerate = Find<Button>("buttonGenerate");
            m_LabelLDAPWarning = Find<Label>("labelLDAPWarning");
            m_PictureBoxLDAPWarning = Find<PictureBox>("pictureBoxLDAPWarning");

            m_TextBoxPassword.UseSystemPasswordChar = true;
            m_TextBoxRepeatPassword.UseSystemPasswordChar = true;
            m_ComboBoxTimeRangeType.Items.Clear();
            foreach (TimeRangeType type in s_IntervalTypes)
                m_ComboBoxTimeRangeType.Items.Add(new ComboBoxTimeRangeTypeItem(type));
            m_ComboBoxTimeRangeType.SelectedIndex = 0;
            m_CheckBoxCantChangePassword.CheckedChanged += OnCantChangePasswordCheckedChanged;
        }

        private T Find<T>(string name) where T : Control
        {
            Control[] found = Controls.Find(name, true);
            T control = found.OfType<T>().FirstOrDefault();
            if (control == null)
                throw new InvalidOperationException("The password page has no control " + name + ".");
            return control;
        }

        /// <summary>Shows the user's logon (or, with <paramref name="signature"/>, signature) password settings.</summary>
        protected void LoadDataToControls(UserData user, bool signature)
        {
            m_Signature = signature;
            PasswordData password = PasswordOf(user);
            if (password == null)
                return;

            bool initializing = Initializing;
            Initializing = true;
            try
            {
                m_CheckBoxUserMustChangePassword.Checked = password.MustBeChanged;
                m_CheckBoxCantChangePassword.Checked = password.CantBeChanged;
                m_CheckBoxAccountLocked.Checked = password.IsLocked;
                m_CheckBoxPasswordExpires.Checked = password.ChangeInterval.Type != TimeRangeType.Unlimited;
                if (m_CheckBoxPasswordExpires.Checked)
                    SetInterval(password.ChangeInterval);

                bool ldap = LDAPActive;
                m_LabelLDAPWarning.Visible = ldap;
                m_PictureBoxLDAPWarning.Visible = ldap;
                EnableDisablePasswordControls();
                EnableDisablePasswordExpireControls();
            }
            finally
            {
                Initializing = initializing;
            }
        }

        private void SetInterval(TimeRange interval)
        {
            int index = Array.IndexOf(s_IntervalTypes, interval.Type);
            int count = interval.Count;
            if (index < 0)
            {
                // Shorter units are shown in days.
                index = 0;
                count = Math.Max(1, (int)Math.Ceiling(interval.ToTimeSpan().TotalDays));
            }
            m_ComboBoxTimeRangeType.SelectedIndex = index;
            m_NumericUpDownTimeRangeCount.Value = Math.Max(m_NumericUpDownTimeRangeCount.Minimum, Math.Min(m_NumericUpDownTimeRangeCount.Maximum, count));
        }

        /// <summary>The change interval the controls give (unlimited where the password does not expire).</summary>
        private TimeRange IntervalOfControls()
        {
            if (!m_CheckBoxPasswordExpires.Checked || m_CheckBoxCantChangePassword.Checked)
                return new TimeRange(TimeRangeType.Unlimited);
            var item = (ComboBoxTimeRangeTypeItem)m_ComboBoxTimeRangeType.SelectedItem;
            return new TimeRange((int)m_NumericUpDownTimeRangeCount.Value, item == null ? TimeRangeType.Days : item.Type);
        }

        private bool SetPasswordRequested
        {
            get { return !LDAPActive && (m_CheckBoxSetPassword.Checked || ForceSetPassword); }
        }

        protected override void OnUserChanged()
        {
            base.OnUserChanged();
            ClearPasswordInput(false);
        }

        /// <summary>True where the controls differ from the user's (the original user's, where there is one) password settings.</summary>
        protected bool HasSomethingChanged(bool signature)
        {
            PasswordData password = PasswordOf(OriginalUser ?? User);
            if (password == null)
                return false;
            if (SetPasswordRequested && m_TextBoxPassword.Text.Length > 0)
                return true;
            if (password.MustBeChanged != (m_CheckBoxUserMustChangePassword.Checked && !m_CheckBoxCantChangePassword.Checked)
                || password.CantBeChanged != m_CheckBoxCantChangePassword.Checked
                || password.IsLocked != m_CheckBoxAccountLocked.Checked)
                return true;
            TimeRange interval = IntervalOfControls();
            TimeRange stored = password.ChangeInterval;
            if (interval.Type == TimeRangeType.Unlimited)
                return stored.Type != TimeRangeType.Unlimited && !password.CantBeChanged;
            return interval.Type != stored.Type || interval.Count != stored.Count;
        }

        /// <summary>
        /// Writes the controls' settings (and a new password where one is set) into the password
        /// data of <paramref name="target"/>; <paramref name="user"/> is the user the page shows.
        /// </summary>
        protected void ApplyChangesToPasswordData(FullUserData target, FullUserData user, bool signature)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            PasswordData password = signature ? target.SignaturePassword : target.LogonPassword;
            password.CantBeChanged = m_CheckBoxCantChangePassword.Checked;
            password.MustBeChanged = m_CheckBoxUserMustChangePassword.Checked;
            password.IsLocked = m_CheckBoxAccountLocked.Checked;
            password.ChangeInterval = IntervalOfControls();

            if (SetPasswordRequested && m_TextBoxPassword.Text.Length > 0)
            {
                if (signature)
                    target.SetSignaturePassword(m_TextBoxPassword.Text);
                else
                    target.SetLogonPassword(m_TextBoxPassword.Text);
            }
        }

        protected void EnableDisablePasswordControls()
        {
            bool ldap = LDAPActive;
            if (ForceSetPassword && !ldap)
                m_CheckBoxSetPassword.Checked = true;
            m_CheckBoxSetPassword.Enabled = !ldap && !ForceSetPassword;
            bool enterPassword = SetPasswordRequested;
            m_TextBoxPassword.Enabled = enterPassword;
            m_TextBoxRepeatPassword.Enabled = enterPassword;
            m_ButtonGenerate.Enabled = enterPassword;
            m_CheckBoxUserMustChangePassword.Enabled = !ldap && !m_CheckBoxCantChangePassword.Checked;
            m_CheckBoxCantChangePassword.Enabled = !ldap;
            m_CheckBoxPasswordExpires.Enabled = !ldap && !m_CheckBoxCantChangePassword.Checked;
            EnableDisablePasswordExpireControls();
        }

        protected void EnableDisablePasswordExpireControls()
        {
            bool expires = m_CheckBoxPasswordExpires.Enabled && m_CheckBoxPasswordExpires.Checked;
            m_NumericUpDownTimeRangeCount.Enabled = expires;
            m_ComboBoxTimeRangeType.Enabled = expires;
        }

        private void OnCantChangePasswordCheckedChanged(object sender, EventArgs e)
        {
            EnableDisablePasswordControls();
            if (!Initializing)
                ModifiedState = HasSomethingChanged();
        }

        /// <summary>Empties both password fields (showing them masked again, with <paramref name="focus"/> the first focused).</summary>
        protected void ClearPasswordInput(bool focus)
        {
            m_TextBoxPassword.Text = string.Empty;
            m_TextBoxRepeatPassword.Text = string.Empty;
            m_TextBoxPassword.UseSystemPasswordChar = true;
            m_TextBoxRepeatPassword.UseSystemPasswordChar = true;
            if (focus && m_TextBoxPassword.CanFocus)
                m_TextBoxPassword.Focus();
        }

        /// <summary>Puts a password that keeps the user's policies in both fields, readable, so it can be passed on.</summary>
        protected void GeneratePassword()
        {
            string password = new PasswordGenerator(UserDatabasePoliciesOfCurrentUser).GeneratePassword();
            m_TextBoxPassword.UseSystemPasswordChar = false;
            m_TextBoxRepeatPassword.UseSystemPasswordChar = false;
            m_TextBoxPassword.Text = password;
            m_TextBoxRepeatPassword.Text = password;
            if (!Initializing)
                ModifiedState = HasSomethingChanged();
        }

        /// <summary>
        /// A field edited by hand is masked again, and so is the other while it still shows a
        /// generated password.
        /// </summary>
        protected void UpdateTextBoxPasswordChar(TextBox edited, TextBox other)
        {
            if (edited.UseSystemPasswordChar)
            {
                if (!Initializing)
                    ModifiedState = HasSomethingChanged();
                return;
            }
            if (edited.Text != other.Text)
            {
                edited.UseSystemPasswordChar = true;
                other.UseSystemPasswordChar = true;
            }
            if (!Initializing)
                ModifiedState = HasSomethingChanged();
        }

        protected void SetStatusBarText(string text)
        {
            AdminConsoleCommands.StatusBarText = text;
        }

        protected void SetDefaultStatusBarText()
        {
            AdminConsoleCommands.StatusBarText = string.Empty;
        }
    }
}
