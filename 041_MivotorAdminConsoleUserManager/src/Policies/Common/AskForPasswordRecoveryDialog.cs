using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using static Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit;
using Mivotor.Chromeleon.Help;

using Mivotor.Chromeleon.UserManager.UserInterface;

using Mivotor.AdminConsole.UserManager.Common;

namespace Mivotor.AdminConsole.UserManager.Policies.Common
{
    /// <summary>
    /// Dialog to ask the user about how s/he wants password recovery to be handled.
    /// 
    /// This dialog could be reduced in size to just show the RadioButtons.
    /// However, that could be confusing because the user could not decide on what to choose.
    /// Therefore, the dialog also contains some text to put the decision into a context.
    /// </summary>
    internal class AskForPasswordRecoveryDialog : Form
    {
        private ChoosePasswordRecoveryModeControl m_ChooseControl;

        private IContainer components;
        private Label label1;
        private Label label2;
        private LinkLabel linkLabelMoreDetails;
        private Panel panelForRadioButtons;
        private Button buttonOK;

        /// <summary>
        /// The private constructors avoids that an instance can be constructed that contains
        /// password recovery data.
        /// This way, is it impossible to create an instance where the data is messed up by a good faith programmer.
        /// </summary>
        private AskForPasswordRecoveryDialog()
            : base()
        {
            InitializeComponent();

            Icon = UserManagementImages.ToIcon(UserManagementImages.UserDBImage_16x16);

            m_ChooseControl = new ChoosePasswordRecoveryModeControl();
            m_ChooseControl.Dock = DockStyle.Fill;

            panelForRadioButtons.Controls.Add(m_ChooseControl);

            // The dialog starts at None so OK stays disabled until a mode is picked. This is set
            // before the handler is attached, so no change event fires here, and
            // UpdateRecoveryMode is called explicitly to set the initial button state.
            m_ChooseControl.SelectedPasswordRecoveryMode = UserDatabasePolicies.PasswordRecoveryType.Unspecified;
            m_ChooseControl.SelectedPasswordRecoveryModeChanged += ChooseControl_SelectedPasswordRecoveryModeChanged;

            UpdateRecoveryMode();
        }

        /// <summary>
        /// The editor is looked up from the service registry on every access.
        /// </summary>
        private static UserManagementEditor Editor 
        {
            get
            {
                return AdminConsoleServices.GetService<UserManagementEditor>();
            }
        }

        private UserDatabasePolicies.PasswordRecoveryType SelectedRecoveryMode
        {
            get
            {
                return m_ChooseControl.SelectedPasswordRecoveryMode;
            }
        }

        /// <summary>
        /// Returns true only when a mode was chosen and saved.
        /// </summary>
        public static bool UpdatePolicyIfRequired()
        {
            UserDatabasePolicies policies = Editor.UserDatabasePoliciesOfCommonOrgUnit;

            // Only an unset mode (None) needs a decision; any other value is left alone and no
            // dialog is shown.
            if (policies.PasswordRecoveryMode != UserDatabasePolicies.PasswordRecoveryType.Unspecified)
            {
                // Not uninitialized, nothing to do!
                return false;
            }

            using (AskForPasswordRecoveryDialog dialog = new AskForPasswordRecoveryDialog())
            {
                // Any result other than OK leaves the policies unchanged and returns false.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }

                // Read the selection before the using block disposes the dialog. The fetched
                // policies object is changed in place and then written back for the common org
                // unit.
                policies.PasswordRecoveryMode = dialog.SelectedRecoveryMode;

                UserManagementEditorContext context = new UserManagementEditorContext();
                Editor.SetUserDatabasePolicies(CommonOrgUnit.Id, policies, context);
            }
            return true;
        }
        private void ShowPasswordRecoveryHelp()
        {
            AdminConsoleCommands.ShowHelp(this, HelpTopicId.AUP_UsersAndGroupsTab_PasswordRecovery);
        }

        /// <summary>
        /// Updates the enabled state of the OK button.
        /// This prevents that the user takes an action that allows no recovery at all.
        /// </summary>
        private void UpdateRecoveryMode()
        {
            buttonOK.Enabled = m_ChooseControl.SelectedPasswordRecoveryMode != UserDatabasePolicies.PasswordRecoveryType.Unspecified;
        }

        /// <summary>
        /// Knows the help topic and invokes it.
        /// </summary>
        private void linkLabelMoreDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowPasswordRecoveryHelp();
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            base.OnHelpRequested(hevent);

            // Help is shown only if a subscriber of the base event has not already handled it.
            // Marking it handled stops the request from going on to the parent.
            if (!hevent.Handled)
            {
                hevent.Handled = true;
                ShowPasswordRecoveryHelp();
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The Enter key also reaches this button as AcceptButton, so None is checked again.
            // DialogResult None keeps the dialog open.
            if (m_ChooseControl.SelectedPasswordRecoveryMode != UserDatabasePolicies.PasswordRecoveryType.Unspecified)
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Updates the OK button as the selection changes.
        /// </summary>
        void ChooseControl_SelectedPasswordRecoveryModeChanged(object sender, EventArgs e)
        {
            UpdateRecoveryMode();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AskForPasswordRecoveryDialog));
            this.label1 = new Label();
            this.label2 = new Label();
            this.linkLabelMoreDetails = new LinkLabel();
            this.panelForRadioButtons = new Panel();
            this.buttonOK = new Button();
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
            // linkLabelMoreDetails
            // 
            resources.ApplyResources(this.linkLabelMoreDetails, "linkLabelMoreDetails");
            this.linkLabelMoreDetails.Name = "linkLabelMoreDetails";
            this.linkLabelMoreDetails.TabStop = true;
            this.linkLabelMoreDetails.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelMoreDetails_LinkClicked);
            // 
            // panelForRadioButtons
            // 
            resources.ApplyResources(this.panelForRadioButtons, "panelForRadioButtons");
            this.panelForRadioButtons.Name = "panelForRadioButtons";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // AskForPasswordRecoveryDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panelForRadioButtons);
            this.Controls.Add(this.linkLabelMoreDetails);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AskForPasswordRecoveryDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
