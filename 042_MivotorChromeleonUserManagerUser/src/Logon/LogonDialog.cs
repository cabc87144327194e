/*
 * Runs the modal logon form: it prefills the user name according to the logon policy, lists the
 * logon roles the entered user is assigned to, and passes name, password and chosen role to
 * LogonData.DoLogon. The role list is rebuilt when the user-name box loses focus and again just
 * before logon. The selection prefers the user's default role, then the role remembered in user
 * settings, then the first entry. When LogonOptions contains NoLogonRole, every role step returns
 * early. A close without an OK result calls LogonData.DoLogoff(null), and the Cancel button also
 * calls it directly.
 */
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;

namespace Mivotor.Chromeleon.UserManager.UserInterface.Logon
{
    public class LogonDialog : Form
    {
        /// <summary>
        /// Win32 SendMessage import, called here by comboBoxRoles_GotFocus to send a UI-state
        /// message to the combo box window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int
          wParam, int lParam);

        /// <summary>
        /// Backing field for LogonOptions; only the NoLogonRole bit is tested here, and the whole
        /// value is passed to ServiceLogonDialog.CheckServiceLogonIsAllowed.
        /// </summary>
        private LogonOptions m_LogonOptions;

        private IContainer components;
        private Button buttonCancel;
        private Button buttonLogon;
        private TextBox textBoxPassword;
        private Label labelPassword;
        private TextBox textBoxUserName;
        private Label labelUserName;
        private Button buttonChangePassword;
        private Label labelRole;
        private ComboBox comboBoxRoles;
        private Label labelApplicationName;
        private Label labelChromeleon;
        private PictureBox pictureBox1;
        private Button buttonHelp;
        private Button buttonPasswordRecovery;
        /// <summary>
        /// Shared by ShowHelp, which all three help entry points call.
        /// </summary>
        private HelpManager m_HelpManager = new HelpManager();

        public LogonDialog()
        {
            InitializeComponent();

            Icon = UserManagementImages.CmUserApplicationIcon;

            labelApplicationName.Text = LogonData.ShortApplicationName;
            buttonPasswordRecovery.Visible = false;
            // With Blank, or with MostRecentUser and no stored name, focus starts in the user-name
            // box; every other listed case starts in the password box. ForceWindowsUser also
            // disables the box so the Windows account name cannot be edited. A policy value not
            // listed leaves the designer state unchanged.
            switch (LogonData.Policies.LogonUserNameDefault)
            {
                case LogonUserNameDefault.Blank:
                    textBoxUserName.Text = string.Empty;
                    ActiveControl = textBoxUserName;
                    break;
                case LogonUserNameDefault.MostRecentUser:
                    textBoxUserName.Text = RecentUserName;

                    if (string.IsNullOrEmpty(textBoxUserName.Text))
                        ActiveControl = textBoxUserName;
                    else
                        ActiveControl = textBoxPassword;
                    break;
                case LogonUserNameDefault.WindowsUser:
                    textBoxUserName.Text = Environment.UserName;
                    ActiveControl = textBoxPassword;
                    break;
                case LogonUserNameDefault.ForceWindowsUser:
                    textBoxUserName.Text = Environment.UserName;
                    textBoxUserName.Enabled = false;
                    ActiveControl = textBoxPassword;
                    break;
            }

            // The handler removes itself on the first focus, so the UI-state message is sent once
            // per dialog.
            comboBoxRoles.GotFocus += comboBoxRoles_GotFocus;
        }

        /// <summary>
        /// Null when role selection is off or nothing is selected; the as cast also gives null for
        /// an item that is not a Role.
        /// </summary>
        public Role SelectedRole => NoRoleSelection ? null : comboBoxRoles.SelectedItem as Role;

        public LogonOptions LogonOptions
        {
            get { return m_LogonOptions; }
            // Setting the value immediately shows or hides the role controls. OnLoad fills the
            // combo box only if NoLogonRole is absent at that moment, so set this before the form
            // is shown.
            set
            {
                m_LogonOptions = value;
                UpdateLogonOptions();
            }
        }

        /// <summary>
        /// A mask test, so NoLogonRole can be combined with other flags.
        /// </summary>
        private bool NoRoleSelection => (m_LogonOptions & LogonOptions.NoLogonRole) == LogonOptions.NoLogonRole;

        /// <summary>
        /// Stored per user under UserManagement/RecentUserName. Every exception is swallowed: a
        /// failed read yields an empty string and a failed write is ignored, so a settings error
        /// never blocks logon.
        /// </summary>
        private string RecentUserName
        {
            get
            {
                try
                {
                    return CmConfiguration.ReadUserSetting("UserManagement", "RecentUserName", string.Empty);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    CmConfiguration.WriteUserSetting("UserManagement", "RecentUserName", value);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Same storage and error handling as RecentUserName. A failed read yields Guid.Empty,
        /// which SelectRoleIfInComboBox treats as no role. The setter does nothing when role
        /// selection is off, so any role stored earlier is kept.
        /// </summary>
        private Guid RecentUserRole
        {
            get
            {
                try
                {
                    return CmConfiguration.ReadUserSetting("UserManagement", "RecentUserRole", Guid.Empty);
                }
                catch (Exception)
                {
                    return Guid.Empty;
                }
            }
            set
            {
                if (NoRoleSelection)
                    return;

                try
                {
                    CmConfiguration.WriteUserSetting("UserManagement", "RecentUserRole", value);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Changes visibility only; the combo box contents are not refilled here.
        /// </summary>
        private void UpdateLogonOptions()
        {
            comboBoxRoles.Visible = NoRoleSelection == false;
            labelRole.Visible = NoRoleSelection == false;
        }

        //---------------------------------------------------------------------
        // FillRolesComboBox - Files the "Logon As:" combobox with Logon Roles.
        //
        // This function has the special role to filter roles in this combobox to
        // only display logon roles to which the user is assigned to.

        private static IEnumerable<Role> FilterRoles(IEnumerable<Role> rolesToFilter, IEnumerable<Guid> filter)
        {
            // To use the fastest way to lookup a role, we put all valid role guids in a dictionary
            var found = new Dictionary<Guid, int>();
            // Used as a set: a repeated Guid in filter just overwrites the same key.
            foreach (var g in filter)
                found[g] = 1;

            // It is more stable to generate a list
            var matchingRoles = new List<Role>();
            // The output keeps the order of rolesToFilter, not of filter; for example, roles A, B,
            // C with filter C, A, A give A, C.
            foreach (var r in rolesToFilter)
                if (found.ContainsKey(r.Id))
                    matchingRoles.Add(r);

            // Returns a built list, so callers can enumerate it more than once without re-running
            // the lookup.
            return matchingRoles;
        }

        /// <summary>
        /// An unknown user name, or any exception during lookup, falls back to listing every role
        /// instead of leaving the box without choices.
        /// </summary>
        private void FillRolesComboBox()
        {
            if (NoRoleSelection)
                return;

            try
            {
                // Find roles of specific user
                string userName = LogonData.CleanUpUserNameFromInput(textBoxUserName.Text);
                var userData = LogonData.FindFullUserData(userName);
                if (userData == null)
                {
                    // User not found
                    FillRolesComboBox(LogonData.AllRoles);
                    return;
                }

                FillRolesComboBox(FilterRoles(LogonData.AllRoles, userData.Roles));
            }
            catch
            {
                FillRolesComboBox(LogonData.AllRoles);
            }
        }

        /// <summary>
        /// Shared by both fill paths; it drops roles that are not logon roles and tries to keep the
        /// previous selection.
        /// </summary>
        private void FillRolesComboBox(IEnumerable<Role> roles)
        {
            if (NoRoleSelection)
                return;

            // Save the current selected role
            Role selectedRole = SelectedRole;

            // Initialize the list of roles displayed
            comboBoxRoles.Items.Clear();

            // Test if we have to fill the list
            if (roles == null || roles.Any() == false)
                return;

            var loginRoles = new List<Role>();

            // Build a temporary list of the roles
            foreach (var role in roles)
            {
                // Only collect logon roles
                if (role.IsLogonRole == false)
                    continue;

                loginRoles.Add(role);
            }

            // Display the roles
            Role roleSelection = null;
            foreach (Role role in loginRoles)
            {
                comboBoxRoles.Items.Add(role);
                // Matches by Id, not by object, so a role equal by Id from another list still
                // restores the selection.
                if ((roleSelection == null) && (selectedRole != null) && (role.Id == selectedRole.Id))
                    roleSelection = role;
            }

            // Falls back to the first item. For example, with B selected before and a new list A,
            // C, the result is A. A selection therefore exists whenever at least one logon role is
            // listed.
            if (roleSelection != null)
                comboBoxRoles.SelectedItem = roleSelection;
            else if (comboBoxRoles.Items.Count > 0)
                comboBoxRoles.SelectedItem = comboBoxRoles.Items[0];
        }

        /// <summary>
        /// Select a combobox item by an identifier
        /// </summary>
        /// <param name="roleId">Identifier that shall be selected</param>
        /// <returns>true - identifier found and selected, false - identifier not found</returns>
        private bool SelectRoleIfInComboBox(Guid roleId)
        {
            // Guid.Empty is rejected up front. On false, the current selection is left as it was.
            if (NoRoleSelection || roleId == Guid.Empty)
                return false;

            foreach (Role item in comboBoxRoles.Items)
            {
                if (item.Id == roleId)
                {
                    comboBoxRoles.SelectedItem = item;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The default role wins. The recent role is tried only when the default is missing or not
        /// listed. If neither matches, the first item chosen during the fill stays selected.
        /// </summary>
        private void SelectRecentOrDefaultRole()
        {
            if (NoRoleSelection)
                return;

            if (SelectDefaultRole())
                return;

            Guid roleId = RecentUserRole;
            SelectRoleIfInComboBox(roleId);
        }

        private bool SelectDefaultRole()
        {
            if (NoRoleSelection)
                return false;

            // Any lookup exception is swallowed and yields false, so SelectRecentOrDefaultRole
            // moves on to the recent role.
            try
            {
                string userName = LogonData.CleanUpUserNameFromInput(textBoxUserName.Text);
                var userData = LogonData.FindFullUserData(userName);
                if (userData != null)
                {
                    return SelectRoleIfInComboBox(userData.DefaultLogonRole);
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Does nothing when no role is selected, so an empty list never overwrites the stored
        /// role.
        /// </summary>
        private void SaveRecentRole()
        {
            if (NoRoleSelection)
                return;

            Role selectedRole = SelectedRole;
            if (selectedRole != null)
                RecentUserRole = selectedRole.Id;
        }

        /// <summary>
        /// Filling must come before selecting because selection only searches items already in the
        /// combo box. Errors are reported, not rethrown, so the form still opens.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                FillRolesComboBox();
                SelectRecentOrDefaultRole();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        /// <summary>
        /// Also covers the window close box, which sets no OK result.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (DialogResult != DialogResult.OK)
            {
                LogonData.DoLogoff(null);
            }
        }

        /// <summary>
        /// Each step depends on the one before it: the name is stored even if logon fails, and
        /// roles are refilled for the typed name because the box may never have lost focus. The
        /// role is saved only after that refill. The password box is cleared before DoLogon so the
        /// text does not stay in the control whatever the outcome.
        /// </summary>
        private void buttonLogon_Click(object sender, EventArgs e)
        {
            try
            {
                //
                // Retrieve full user list
                //
                string username = LogonData.CleanUpUserNameFromInput(textBoxUserName.Text);
                RecentUserName = username;
                FillRolesComboBox();
                SaveRecentRole();
                // The password is held only in this local for the DoLogon call.
                string password = textBoxPassword.Text;
                textBoxPassword.Text = string.Empty;

                //
                // Do logon
                //
                LogonData.DoLogon(username, password, SelectedRole, true);

                //
                // Password must be changed?
                //
                if (LogonData.LogonResult.PasswordMustBeChanged)
                {
                    // The logon result's message is shown first. If the change-password dialog
                    // does not end with OK, a failed-logon entry is recorded and the method
                    // returns without an OK result. The dialog then stays open, and a later close
                    // logs off through OnClosing.
                    MessageBox.Show(LogonData.LogonResult.Message);
                    using (var dlg = new ChangePasswordDialog())
                    {
                        dlg.UserData = LogonData.FindUser(username);
                        if (DialogResult.OK != dlg.ShowDialog())
                        {
                            // Get user orgunit
                            var userOrgUnit = dlg.UserData?.OrgUnit ?? LogonData.ActiveOrgUnitId;
                            LogonData.AddLogonFailedHistory(userOrgUnit, Resources.ERR_LOGON_ABORT_PASSWORD_NOT_CHANGED);

                            return;
                        }
                    }
                }

                // Setting DialogResult on a modal form closes it, and OnClosing then skips the
                // logoff.
                DialogResult = DialogResult.OK;
                return;
            }
            catch (LogonFailedException ex)
            {
                // Reported without a message box. The recovery button appears only for an unknown
                // user or wrong password, and only when service logon is allowed for the current
                // options.
                ChromeleonExceptionHandler.ReportError(ex, this, ErrorReportMode.None);
                if (ex.IsUnknownUserOrWrongPassword && ServiceLogonDialog.CheckServiceLogonIsAllowed(this.LogonOptions))
                    buttonPasswordRecovery.Visible = true;
            }
            catch (UserManagementException ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, this, ErrorReportMode.ChromeleonMessageBox);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, this);
            }

            //
            // The user cannot logon - Especially if the password is incorrect, the user
            // must retry again and again. The password must be negated, so we provide
            // an empty password. The user can then enter the correct password. User
            // name is still ok.
            //
            textBoxPassword.Text = string.Empty;
            // Reached from every catch branch, so each failed attempt leaves the user name and an
            // empty, focused password box.
            ActiveControl = textBoxPassword;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The designer also sets this button's DialogResult to Cancel.
            LogonData.DoLogoff(null);
            DialogResult = DialogResult.Cancel;
        }

        private void buttonChangePassword_Click(object sender, EventArgs e)
        {
            string username = LogonData.CleanUpUserNameFromInput(textBoxUserName.Text);
            var userData = LogonData.FindUser(username);
            // userData can be null for an unknown name. It is passed to the dialog unchanged, and
            // the LDAP check treats it as a non-LDAP user.
            bool isLdapUser = userData != null && userData.LogonPassword.UseLDAP;

            // LDAP users cannot change their password here while LDAP logon is enabled
            if (LogonData.Policies.LdapLogonEnabled && isLdapUser)
            {
                MessageBox.Show(Resources.ERR_NOT_POSSIBLE_LDAP_ENABLED);
                return;
            }

            try
            {
                using (var dlg = new ChangePasswordDialog())
                {
                    dlg.UserData = userData;
                    // The dialog's result is ignored; changing the password here does not log on.
                    dlg.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, this);
            }
        }

        /// <summary>
        /// Only the default role is applied here; the recent role is consulted only in OnLoad.
        /// </summary>
        private void textBoxUserName_Leave(object sender, EventArgs e)
        {
            FillRolesComboBox();
            SelectDefaultRole();
        }

        private void ShowHelp()
        {
            m_HelpManager.DisplayTopicId(this, HelpTopicId.UserMgr_Logon);
        }

        private void LogonDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Marking the event handled stops the framework's own help handling, so only the help
            // topic opens.
            hlpevent.Handled = true;
            ShowHelp();
        }

        private void LogonDialog_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Cancelling stops the title-bar help button from entering the framework's
            // context-help mode.
            e.Cancel = true;
            ShowHelp();
        }

        /// <summary>
        /// Wired to buttonHelp in InitializeComponent.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private void buttonPasswordRecovery_Click(object sender, EventArgs e)
        {
            // Permission is checked again on click; if it is no longer allowed, the button is
            // hidden and nothing opens.
            if (ServiceLogonDialog.CheckServiceLogonIsAllowed(this.LogonOptions) == false)
            {
                buttonPasswordRecovery.Visible = false;
                return;
            }

            using (var dlg = new ServiceLogonDialog())
            {
                dlg.Owner = this;

                var result = dlg.ShowDialog();
                // An OK from service logon closes this form with OK too, so OnClosing does not log
                // off.
                if (result == DialogResult.OK)
                    DialogResult = DialogResult.OK;
            }
        }

        private void comboBoxRoles_GotFocus(object sender, EventArgs e)
        {
            comboBoxRoles.GotFocus -= comboBoxRoles_GotFocus;
            const int UIS_CLEAR = 2;
            const int UISF_HIDEFOCUS = 1;
            const int WM_UPDATEUISTATE = 0x0128;

            // Clear the "hide focus" UI state so the focus rectangle of the combo box is shown
            int wparam = UISF_HIDEFOCUS << 16 | UIS_CLEAR;
            int lparam = 0;

            // The high word carries the flag and the low word the action: (1 << 16) | 2 = 0x10002.
            SendMessage(comboBoxRoles.Handle, WM_UPDATEUISTATE, wparam, lparam);
        }

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Most texts, sizes and positions come from the form's resources through ApplyResources.
        /// AcceptButton lets Enter run the logon, and CancelButton lets Escape run
        /// buttonCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            var panel1 = new System.Windows.Forms.Panel();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(LogonDialog));
            this.labelApplicationName = new System.Windows.Forms.Label();
            this.labelChromeleon = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonLogon = new System.Windows.Forms.Button();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.labelUserName = new System.Windows.Forms.Label();
            this.buttonChangePassword = new System.Windows.Forms.Button();
            this.labelRole = new System.Windows.Forms.Label();
            this.comboBoxRoles = new System.Windows.Forms.ComboBox();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonPasswordRecovery = new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.White;
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel1.Controls.Add(this.labelApplicationName);
            panel1.Controls.Add(this.labelChromeleon);
            panel1.Controls.Add(this.pictureBox1);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // labelApplicationName
            // 
            resources.ApplyResources(this.labelApplicationName, "labelApplicationName");
            this.labelApplicationName.BackColor = System.Drawing.Color.Transparent;
            this.labelApplicationName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelApplicationName.Name = "labelApplicationName";
            // 
            // labelChromeleon
            // 
            resources.ApplyResources(this.labelChromeleon, "labelChromeleon");
            this.labelChromeleon.BackColor = System.Drawing.Color.Transparent;
            this.labelChromeleon.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelChromeleon.Name = "labelChromeleon";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.Chromeleon_7_Simply_Intelligent_Logo_92x92;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonLogon
            // 
            resources.ApplyResources(this.buttonLogon, "buttonLogon");
            this.buttonLogon.Name = "buttonLogon";
            this.buttonLogon.UseVisualStyleBackColor = true;
            this.buttonLogon.Click += new System.EventHandler(this.buttonLogon_Click);
            // 
            // textBoxPassword
            // 
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            // 
            // labelPassword
            // 
            resources.ApplyResources(this.labelPassword, "labelPassword");
            this.labelPassword.BackColor = System.Drawing.Color.Transparent;
            this.labelPassword.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelPassword.Name = "labelPassword";
            // 
            // textBoxUserName
            // 
            resources.ApplyResources(this.textBoxUserName, "textBoxUserName");
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Leave += new System.EventHandler(this.textBoxUserName_Leave);
            // 
            // labelUserName
            // 
            resources.ApplyResources(this.labelUserName, "labelUserName");
            this.labelUserName.BackColor = System.Drawing.Color.Transparent;
            this.labelUserName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelUserName.Name = "labelUserName";
            // 
            // buttonChangePassword
            // 
            resources.ApplyResources(this.buttonChangePassword, "buttonChangePassword");
            this.buttonChangePassword.Name = "buttonChangePassword";
            this.buttonChangePassword.UseVisualStyleBackColor = true;
            this.buttonChangePassword.Click += new System.EventHandler(this.buttonChangePassword_Click);
            // 
            // labelRole
            // 
            resources.ApplyResources(this.labelRole, "labelRole");
            this.labelRole.BackColor = System.Drawing.Color.Transparent;
            this.labelRole.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelRole.Name = "labelRole";
            // 
            // comboBoxRoles
            // 
            resources.ApplyResources(this.comboBoxRoles, "comboBoxRoles");
            this.comboBoxRoles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRoles.FormattingEnabled = true;
            this.comboBoxRoles.Name = "comboBoxRoles";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.button1_Click);
            // 
            // buttonPasswordRecovery
            // 
            resources.ApplyResources(this.buttonPasswordRecovery, "buttonPasswordRecovery");
            this.buttonPasswordRecovery.Name = "buttonPasswordRecovery";
            this.buttonPasswordRecovery.UseVisualStyleBackColor = true;
            this.buttonPasswordRecovery.Click += new System.EventHandler(this.buttonPasswordRecovery_Click);
            // 
            // LogonDialog
            // 
            this.AcceptButton = this.buttonLogon;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonPasswordRecovery);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(panel1);
            this.Controls.Add(this.comboBoxRoles);
            this.Controls.Add(this.labelRole);
            this.Controls.Add(this.buttonChangePassword);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonLogon);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxUserName);
            this.Controls.Add(this.labelUserName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "LogonDialog";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.LogonDialog_HelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.LogonDialog_HelpRequested);
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
