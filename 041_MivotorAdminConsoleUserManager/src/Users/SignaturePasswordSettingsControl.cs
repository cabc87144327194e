/*
 * Shows and edits a user's signature password settings on top of PasswordBaseControl. Loading a
 * user fills the controls while Initializing is raised, so the change handlers skip their
 * ModifiedState update. After a user edit, the check box, spinner and combo box handlers recompute
 * ModifiedState from HasSomethingChanged. On save, a new password is checked only when LDAP is
 * inactive and set-password is ticked: both entries must match and pass the current user's
 * password restrictions, otherwise the message goes beside the repeat box and into the status bar
 * and false is returned.
 */
namespace Mivotor.AdminConsole.UserManager.Users
{
    using Mivotor.Chromeleon.Common.UserManagement.Core;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using System;
    using System.Windows.Forms;

    internal partial class SignaturePasswordSettingsControl : PasswordBaseControl
    {
        public SignaturePasswordSettingsControl()
            : base()
        {
            InitializeComponent();
            ControlExtraInitialization();
        }

        public override Chromeleon.Help.HelpTopicId HelpTopic => Chromeleon.Help.HelpTopicId.UserMgr_User_SignaturePassword;

        private void LoadSettingsToControls(UserData user)
        {
            LoadDataToControls(user, true);
        }

        protected override void OnUserChanged()
        {
            LoadSettingsToControls(User);

            // Raised so that resetting the set-password box below does not mark the page as
            // edited; its handler still updates enabled states but returns before clearing input.
            Initializing = true;
            try
            {
                base.OnUserChanged();

                // A newly selected user starts with password entry turned off.
                checkBoxSetPassword.Checked = false;
                EnableDisablePasswordControls();

                // Right after loading, the page counts as unedited.
                ModifiedState = false;
            }
            finally
            {
                Initializing = false;
            }
        }

        public override void OnActivate()
        {
            base.OnActivate();

            // User might have changed. Show new user data.
            LoadSettingsToControls(User);

            // Recomputed, not cleared as in OnUserChanged, because the user's data may differ from
            // what was shown before.
            ModifiedState = HasSomethingChanged();
        }

        public override bool HasSomethingChanged()
        {
            return HasSomethingChanged(true);
        }

        public override bool CheckForValidInputAndUpdateData()
        {
            if (!LDAPActive)
            {
                if (checkBoxSetPassword.Checked)
                {
                    string password = textBoxPassword.Text;
                    string repeat = textBoxRepeatPassword.Text;

                    // Plain ordinal comparison; two empty entries count as equal and go on to the
                    // restriction check.
                    if (password != repeat)
                    {
                        string message = Properties.Resources.ERR_REPEATED_PASSWORD_DIFFERENT;
                        errorProviderWrongPassword.SetError(textBoxRepeatPassword, message);
                        SetStatusBarText(message);
                        return false;
                    }

                    try
                    {
                        // A violated restriction arrives as UserManagementException, and its
                        // message becomes the shown error.
                        UserDatabasePoliciesOfCurrentUser.CheckPasswordRestrictions(User, password, true);
                    }
                    catch (UserManagementException ex)
                    {
                        errorProviderWrongPassword.SetError(textBoxRepeatPassword, ex.Message);
                        SetStatusBarText(ex.Message);
                        return false;
                    }
                }
            }

            // An empty message clears the error mark left by an earlier failed attempt.
            errorProviderWrongPassword.SetError(textBoxRepeatPassword, "");
            SetDefaultStatusBarText();

            // Reached also when LDAP is active or set-password is unticked, so the other settings
            // are still written back.
            ApplyChangesTo(User);

            return base.CheckForValidInputAndUpdateData();
        }

        /// <summary>
        /// Update the data, that has been changed in the data mask controls to the
        /// user object user.
        /// </summary>
        public override void ApplyChangesTo(FullUserData user)
        {
            base.ApplyChangesTo(user);
            // Base fields are applied first, then the password data, which takes both the target
            // user and this page's User.
            ApplyChangesToPasswordData(user, User, true);
        }

        private void checkBoxSetPassword_CheckedChanged(object sender, EventArgs e)
        {
            // Runs before the Initializing check, so the enabled state follows the box even while
            // loading.
            EnableDisablePasswordControls();

            if (Initializing)
                return;

            if (checkBoxSetPassword.Checked)
            {
                // Ticking the box empties any earlier input, so no stale text is taken as the new
                // password.
                ClearPasswordInput(true);
            }

            ModifiedState = HasSomethingChanged();
        }

        private void checkBoxPasswordExpires_CheckedChanged(object sender, EventArgs e)
        {
            EnableDisablePasswordExpireControls();

            if (Initializing)
                return;

            ModifiedState = HasSomethingChanged();
        }

        private void buttonGenerate_Click(object sender, EventArgs e)
        {
            GeneratePassword();
        }

        private void textBoxPassword_TextChanged(object sender, EventArgs e)
        {
            // Each text box handler passes the edited box first and its partner second.
            UpdateTextBoxPasswordChar(textBoxPassword, textBoxRepeatPassword);
        }

        private void textBoxRepeatPassword_TextChanged(object sender, EventArgs e)
        {
            UpdateTextBoxPasswordChar(textBoxRepeatPassword, textBoxPassword);
        }

        private void checkBoxUserMustChangePassword_CheckedChanged(object sender, EventArgs e)
        {
            if (Initializing)
                return;

            ModifiedState = HasSomethingChanged();
        }

        private void numericUpDownTimeRangeCount_ValueChanged(object sender, EventArgs e)
        {
            if (Initializing)
                return;

            ModifiedState = HasSomethingChanged();
        }

        private void comboBoxTimeRangeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Initializing)
                return;

            ModifiedState = HasSomethingChanged();
        }

        private void checkBoxAccountLocked_CheckedChanged(object sender, EventArgs e)
        {
            if (Initializing)
                return;

            ModifiedState = HasSomethingChanged();
        }
    }
}
