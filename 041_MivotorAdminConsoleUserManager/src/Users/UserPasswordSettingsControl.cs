/*
 * A Windows Forms page for editing a user's password and account-lock settings, built on
 * PasswordBaseControl, which supplies User, OriginalUser, LDAPActive and the load, apply and
 * compare helpers. Changing the user or activating the page loads that user into the controls, and
 * each change handler then recomputes ModifiedState unless the shared Initializing flag is set.
 * When the page is committed, CheckForValidInputAndUpdateData checks the typed password (skipped
 * when LDAP is active) and the lockout rule. Only after both pass does it write the controls back
 * into User and defer to the base class.
 */
using System;
using System.ComponentModel;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using System.Windows.Forms;

namespace Mivotor.AdminConsole.UserManager.Users
{
    internal class UserPasswordSettingsControl : PasswordBaseControl
    {
        /// <summary>
        /// Owns the ErrorProvider created in InitializeComponent and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private Label label1;
        private Label label2;
        private TextBox textBoxPassword;
        private TextBox textBoxRepeatPassword;
        private CheckBox checkBoxUserMustChangePassword;
        private CheckBox checkBoxPasswordExpires;
        private Label label3;
        private NumericUpDown numericUpDownTimeRangeCount;
        private ComboBox comboBoxTimeRangeType;
        private Button buttonGenerate;
        private ErrorProvider errorProviderWrongPassword;
        private CheckBox checkBoxSetPassword;
        private CheckBox checkBoxAccountLocked;
        private Label labelLDAPWarning;
        private PictureBox pictureBoxLDAPWarning;
        private CheckBox checkBoxCantChangePassword;

        public UserPasswordSettingsControl()
        {
            InitializeComponent();
            ControlExtraInitialization();
        }

        public override HelpTopicId HelpTopic => HelpTopicId.UsersUserProperties;

        private void LoadSettingsToControls(UserData user)
        {
            base.LoadDataToControls(user, false);
        }

        /// <summary>
        /// Runs when another user is assigned to the page and shows that user with the set-password
        /// box cleared.
        /// </summary>
        protected override void OnUserChanged()
        {
            LoadSettingsToControls(User);

            // Setting Initializing stops the CheckedChanged handlers from recomputing
            // ModifiedState while the checkbox is reset, and the finally block clears the flag
            // even if the base call throws.
            Initializing = true;
            try
            {
                base.OnUserChanged();
                checkBoxSetPassword.Checked = false;
                EnableDisablePasswordControls();

                // A freshly loaded user counts as unmodified, whatever the handlers did during
                // loading.
                ModifiedState = false;
            }
            finally
            {
                Initializing = false;
            }
        }

        /// <summary>
        /// Each time the page is shown, the controls are reloaded from User and ModifiedState is
        /// recomputed by comparison rather than reset. The designer skips this because it has no
        /// real user.
        /// </summary>
        public override void OnActivate()
        {
            base.OnActivate();

            if (!DesignMode)
            {
                LoadSettingsToControls(User);
                ModifiedState = HasSomethingChanged();
            }
        }


        /// <summary>
        /// Is Logon allowed for original user?
        /// </summary>
        bool CheckNotLockingOut()
        {
            // Returns true when logon stays possible. It returns false only when the page would
            // newly lock a user of the common organizational unit and no other overall
            // administrator would remain.
            if (OriginalUser == null)
            {
                return true;
            }

            // An account that is already locked is not newly locked here, so there is nothing to
            // check.
            if (OriginalUser.LogonPassword.IsLocked)
            {
                return true;
            }

            bool wantChangeLockState = CheckBoxAccountLocked.Checked;
            if (!wantChangeLockState)
                return true;

            // We can only lockout local administrators. And only if there are other overall admins left that can do the unlocking later. 
            if (OriginalUser.OrgUnit != OrgUnit.CommonOrgUnit.Id)
                return true;      // We don't check, since the security is organizational unit dependent. 
            if (Helpers.IsOverallAdminLeftExcept(OriginalUser.Id))
                return true;
            return false;
        }


        /// <summary>
        /// Returns false and leaves User untouched on a password mismatch, a policy violation or a
        /// forbidden lockout. Each failure is reported to the user before returning.
        /// </summary>
        public override bool CheckForValidInputAndUpdateData()
        {
            if (!LDAPActive)
            {
                // ForceSetPassword makes the password check mandatory even when the set-password
                // box is unchecked.
                if (checkBoxSetPassword.Checked || ForceSetPassword)
                {
                    string pw = textBoxPassword.Text;
                    string pwrepeated = textBoxRepeatPassword.Text;

                    // For example, "abc1" against "abc2" fails here, before the policy check ever
                    // runs.
                    if (pw != pwrepeated)
                    {
                        string name = Properties.Resources.ERR_REPEATED_PASSWORD_DIFFERENT;
                        errorProviderWrongPassword.SetError(textBoxRepeatPassword, name);
                        SetStatusBarText(name);
                        return false;
                    }

                    try
                    {
                        // Policy violations arrive as UserManagementException, and the exception's
                        // message is shown next to the repeat box and in the status bar.
                        UserDatabasePoliciesOfCurrentUser.CheckPasswordRestrictions(User, pw, false);
                    }
                    catch (UserManagementException ex)
                    {
                        errorProviderWrongPassword.SetError(textBoxRepeatPassword, ex.Message);
                        SetStatusBarText(ex.Message);
                        return false;
                    }
                }
            }

            // Clears any error left from an earlier failed attempt once the password checks have
            // passed or been skipped.
            errorProviderWrongPassword.SetError(textBoxRepeatPassword, "");
            SetDefaultStatusBarText();
            if (!CheckNotLockingOut())
            {
                string privilegeName = Privileges.GetPrivilegeName("ManageUserDatabase");
                MessageBox.Show(this.ParentForm, String.Format(Properties.Resources.ERR_LOCKED_OUT_BY_LOCKING_USER
                    , privilegeName), Properties.Resources.ERR_LOCKOUT_DIALOG_CAPTION);
                return false;
            }

            // The controls are copied into User before the base validation runs, so the base class
            // sees the edited values.
            ApplyChangesTo(User);
            return base.CheckForValidInputAndUpdateData();
        }


        public override bool HasSomethingChanged()
        {
            return HasSomethingChanged(false);
        }

        public override void ApplyChangesTo(FullUserData user)
        {
            base.ApplyChangesTo(user);
            // The base class applies its part first, then the password fields are written into the
            // user.
            ApplyChangesToPasswordData(user, User, false);
        }

        #region Event Handling

        private void checkBoxSetPassword_CheckedChanged(object sender, EventArgs e)
        {
            // Runs even while initializing, so the enabled state of the password inputs always
            // matches the checkbox.
            EnableDisablePasswordControls();
            if (Initializing)
                return;
            if (checkBoxSetPassword.Checked)
            {
                // Ticking the box starts from empty input, and unticking keeps whatever was typed.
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

        /// <summary>
        /// Each password box passes itself first and its partner second, so one helper serves both
        /// boxes.
        /// </summary>
        private void textBoxPassword_TextChanged(object sender, EventArgs e)
        {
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
        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, positions and sizes come from the resource file. The count box accepts values of
        /// 1 or more and starts at 60.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserPasswordSettingsControl));
            this.label1 = new Label();
            this.label2 = new Label();
            this.textBoxPassword = new TextBox();
            this.textBoxRepeatPassword = new TextBox();
            this.checkBoxUserMustChangePassword = new CheckBox();
            this.checkBoxPasswordExpires = new CheckBox();
            this.label3 = new Label();
            this.numericUpDownTimeRangeCount = new NumericUpDown();
            this.comboBoxTimeRangeType = new ComboBox();
            this.buttonGenerate = new Button();
            this.errorProviderWrongPassword = new ErrorProvider(this.components);
            this.checkBoxSetPassword = new CheckBox();
            this.checkBoxAccountLocked = new CheckBox();
            this.labelLDAPWarning = new Label();
            this.pictureBoxLDAPWarning = new PictureBox();
            this.checkBoxCantChangePassword = new CheckBox();
            ((ISupportInitialize)(this.numericUpDownTimeRangeCount)).BeginInit();
            ((ISupportInitialize)(this.errorProviderWrongPassword)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxLDAPWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxPassword
            // 
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.TextChanged += new EventHandler(this.textBoxPassword_TextChanged);
            // 
            // textBoxRepeatPassword
            // 
            resources.ApplyResources(this.textBoxRepeatPassword, "textBoxRepeatPassword");
            this.textBoxRepeatPassword.Name = "textBoxRepeatPassword";
            this.textBoxRepeatPassword.TextChanged += new EventHandler(this.textBoxRepeatPassword_TextChanged);
            // 
            // checkBoxUserMustChangePassword
            // 
            resources.ApplyResources(this.checkBoxUserMustChangePassword, "checkBoxUserMustChangePassword");
            this.checkBoxUserMustChangePassword.Name = "checkBoxUserMustChangePassword";
            this.checkBoxUserMustChangePassword.UseVisualStyleBackColor = true;
            this.checkBoxUserMustChangePassword.CheckedChanged += new EventHandler(this.checkBoxUserMustChangePassword_CheckedChanged);
            // 
            // checkBoxPasswordExpires
            // 
            resources.ApplyResources(this.checkBoxPasswordExpires, "checkBoxPasswordExpires");
            this.checkBoxPasswordExpires.Name = "checkBoxPasswordExpires";
            this.checkBoxPasswordExpires.UseVisualStyleBackColor = true;
            this.checkBoxPasswordExpires.CheckedChanged += new EventHandler(this.checkBoxPasswordExpires_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // numericUpDownTimeRangeCount
            // 
            resources.ApplyResources(this.numericUpDownTimeRangeCount, "numericUpDownTimeRangeCount");
            this.numericUpDownTimeRangeCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownTimeRangeCount.Name = "numericUpDownTimeRangeCount";
            this.numericUpDownTimeRangeCount.Value = new decimal(new int[] { 60, 0, 0, 0 });
            this.numericUpDownTimeRangeCount.ValueChanged += new EventHandler(this.numericUpDownTimeRangeCount_ValueChanged);
            // 
            // comboBoxTimeRangeType
            // 
            this.comboBoxTimeRangeType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTimeRangeType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTimeRangeType, "comboBoxTimeRangeType");
            this.comboBoxTimeRangeType.Name = "comboBoxTimeRangeType";
            this.comboBoxTimeRangeType.SelectedIndexChanged += new EventHandler(this.comboBoxTimeRangeType_SelectedIndexChanged);
            // 
            // buttonGenerate
            // 
            resources.ApplyResources(this.buttonGenerate, "buttonGenerate");
            this.buttonGenerate.Name = "buttonGenerate";
            this.buttonGenerate.UseVisualStyleBackColor = true;
            this.buttonGenerate.Click += new EventHandler(this.buttonGenerate_Click);
            // 
            // errorProviderWrongPassword
            // 
            this.errorProviderWrongPassword.ContainerControl = this;
            // 
            // checkBoxSetPassword
            // 
            resources.ApplyResources(this.checkBoxSetPassword, "checkBoxSetPassword");
            this.checkBoxSetPassword.Name = "checkBoxSetPassword";
            this.checkBoxSetPassword.UseVisualStyleBackColor = true;
            this.checkBoxSetPassword.CheckedChanged += new EventHandler(this.checkBoxSetPassword_CheckedChanged);
            // 
            // checkBoxAccountLocked
            // 
            resources.ApplyResources(this.checkBoxAccountLocked, "checkBoxAccountLocked");
            this.checkBoxAccountLocked.Name = "checkBoxAccountLocked";
            this.checkBoxAccountLocked.UseVisualStyleBackColor = true;
            this.checkBoxAccountLocked.CheckedChanged += new EventHandler(this.checkBoxAccountLocked_CheckedChanged);
            // 
            // labelLDAPWarning
            // 
            resources.ApplyResources(this.labelLDAPWarning, "labelLDAPWarning");
            this.labelLDAPWarning.Name = "labelLDAPWarning";
            // 
            // pictureBoxLDAPWarning
            // 
            this.pictureBoxLDAPWarning.Image = Properties.Resources.Info_16x16;
            resources.ApplyResources(this.pictureBoxLDAPWarning, "pictureBoxLDAPWarning");
            this.pictureBoxLDAPWarning.InitialImage = Properties.Resources.Info_16x16;
            this.pictureBoxLDAPWarning.Name = "pictureBoxLDAPWarning";
            this.pictureBoxLDAPWarning.TabStop = false;
            // 
            // checkBoxCantChangePassword
            // 
            resources.ApplyResources(this.checkBoxCantChangePassword, "checkBoxCantChangePassword");
            this.checkBoxCantChangePassword.Name = "checkBoxCantChangePassword";
            this.checkBoxCantChangePassword.UseVisualStyleBackColor = true;
            // 
            // UserPasswordSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxCantChangePassword);
            this.Controls.Add(this.labelLDAPWarning);
            this.Controls.Add(this.pictureBoxLDAPWarning);
            this.Controls.Add(this.checkBoxAccountLocked);
            this.Controls.Add(this.checkBoxSetPassword);
            this.Controls.Add(this.buttonGenerate);
            this.Controls.Add(this.comboBoxTimeRangeType);
            this.Controls.Add(this.numericUpDownTimeRangeCount);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkBoxPasswordExpires);
            this.Controls.Add(this.checkBoxUserMustChangePassword);
            this.Controls.Add(this.textBoxRepeatPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "UserPasswordSettingsControl";
            ((ISupportInitialize)(this.numericUpDownTimeRangeCount)).EndInit();
            ((ISupportInitialize)(this.errorProviderWrongPassword)).EndInit();
            ((ISupportInitialize)(this.pictureBoxLDAPWarning)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
