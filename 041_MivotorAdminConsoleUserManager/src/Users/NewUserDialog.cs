/*
 * Runs a five-step wizard that collects a new user in one FullUserData object shared by all step
 * controls: main data, logon password, signature password, access groups and roles. Next checks
 * the current step through CheckForValidInputAndUpdateData before it advances, while Back moves
 * without checking. Moving forward off the first step copies settings from the user chosen there
 * to clone. Finish, available from the second step on, checks the current step, asks for
 * authorization and a comment, then passes the user and the clone source's Id to
 * UserManagementEditor.CreateUser and closes with OK. Only the active step control sits in
 * panelCurrentStepControl at any time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.Users
{
    /// <summary>
    /// Dialog for creation of a new user.
    /// </summary>
    internal partial class NewUserDialog : Form
    {
        #region Instance data

        /// <summary>
        /// List of controls.
        /// </summary>
        private List<EditUserControlBase> m_ControlList;

        /// <summary>
        /// Current position index of the wizard.
        /// </summary>
        private int m_WizardPosition;

        /// <summary>
        /// Position, from where Finish is enabled.
        /// </summary>
        private int m_WizardPositionWithEnabledFinish;

        /// <summary>
        /// Last used user control.
        /// </summary>
        private EditUserControlBase m_CurrentControl;

        /// <summary>
        /// Id of the last cloned user.
        /// </summary>
        private Guid m_LastClonedUserId;

        /// <summary>
        /// Typed references to each step; the main data control is also read for the clone source
        /// and the org unit.
        /// </summary>
        private UserMainDataControl m_UserMainDataControl;
        private UserPasswordSettingsControl m_PasswordControl;
        private SignaturePasswordSettingsControl m_SignPasswordControl;
        private UserAccessGroupsControl m_UserAccessGroupsControl;
        private UserRolesControl m_UserRolesControl;

        /// <summary>
        /// The single user object that every step edits; ActivateCurrentControl assigns it again to
        /// each step as that step is shown.
        /// </summary>
        private FullUserData m_User = new FullUserData();

        #endregion

        #region Contro-/destruction

        /// <summary>
        /// Opens the dialog.
        /// </summary>
        public NewUserDialog()
        {
            InitializeComponent();

            Icon = Resources.CmUser;

            // Create a new ID early, otherwise other sub controls may get an empty user ID (default Guid)
            m_User.Id = Guid.NewGuid();

            // Create control list
            // Step 1: Select user name and type
            m_UserMainDataControl = new UserMainDataControl();
            // Enabled because CloneUser and buttonFinish_Click read SelectedCloneUser from this
            // step.
            m_UserMainDataControl.CloneUserIsActive = true;
            // All steps get the same User instance, so data written by one step is seen by the
            // others.
            m_UserMainDataControl.User = User;
            ControlList.Add( m_UserMainDataControl );

            // Step 2: Password options
            m_PasswordControl = new UserPasswordSettingsControl();
            m_PasswordControl.ForceSetPassword = true;
            m_PasswordControl.User = User;
            ControlList.Add( m_PasswordControl );

            // Step 3: Signature password options
            m_SignPasswordControl = new SignaturePasswordSettingsControl();
            m_SignPasswordControl.User = User;
            ControlList.Add( m_SignPasswordControl );

            // Step 4: Access groups
            m_UserAccessGroupsControl = new UserAccessGroupsControl();
            m_UserAccessGroupsControl.User = User;
            ControlList.Add( m_UserAccessGroupsControl );

            // Step 5: Roles
            m_UserRolesControl = new UserRolesControl();
            m_UserRolesControl.User = User;
            ControlList.Add( m_UserRolesControl );

            // Activate the first control
            m_WizardPosition = 0;

            // The position, where Finish becomes enabled
            m_WizardPositionWithEnabledFinish = 1;

            // Finish is enabled from index 1, so the user can finish once the password step is
            // shown; the later steps keep whatever values User holds.
            ActivateCurrentControl();
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }

            // Only the active step is a child of the panel, and the others have no parent, so the
            // form's own disposal would not reach them. Each one is disposed here, skipping any
            // already disposed, and the list is dropped so that a later ControlList read starts
            // empty.
            if ( disposing && m_ControlList != null )
            {
                foreach ( EditUserControlBase control in m_ControlList )
                {
                    if ( ! control.IsDisposed )
                        control.Dispose();
                }

                m_ControlList = null;
            }

            base.Dispose( disposing );
        }

        #endregion // Construction

        #region Public properties

        /// <summary>
        /// Collection of controls.
        /// </summary>
        public List<EditUserControlBase> ControlList
        {
            // Created on first use; its order is the wizard order, and m_WizardPosition is an
            // index into it.
            get
            {
                if ( m_ControlList == null )
                    m_ControlList = new List<EditUserControlBase>();

                return m_ControlList;
            }
        }

        /// <summary>
        /// Edited user.
        /// </summary>
        public FullUserData User
        {
            get
            {
                return m_User;
            }

            set
            {
                m_User = value;
            }
        }

        /// <summary>
        /// Gets the CmUserAccess service.
        /// </summary>
        public CmUserAccess CmUserAccess
        {
            get
            {
                // The service is looked up on every read, not cached.
                return AdminConsoleServices.GetService<CmUserAccess>();
            }
        }

        #endregion

        /// <summary>
        /// Returns the help topic of the current dialog page.
        /// </summary>
        private HelpTopicId HelpTopic
        {
            get
            {
                // With no active step there is no topic, and ShowHelp then does nothing.
                if ( m_CurrentControl == null )
                    return HelpTopicId.None;

                return m_CurrentControl.HelpTopic;
            }
        }

        public Guid SelectedOrgUnit
        {
            get
            {
                return m_UserMainDataControl.SelectedOrgUnit;
            }

            // Sets both the first step's selection and User.OrgUnit, which buttonFinish_Click
            // authorizes against; the getter reads only the control.
            set
            {
                m_UserMainDataControl.SelectedOrgUnit = value;
                m_User.OrgUnit = value;
            }
        }

        /// <summary>
        /// Swaps the shown step: the old one is deactivated and removed, the new one is docked,
        /// added and activated, and the buttons then follow the new position. A position outside
        /// ControlList makes the indexer throw before m_CurrentControl changes, and
        /// buttonBack_Click relies on this.
        /// </summary>
        private void ActivateCurrentControl()
        {
            if ( m_CurrentControl != null )
                m_CurrentControl.OnDeactivate();

            panelCurrentStepControl.Controls.Clear();

            m_CurrentControl = ControlList[ m_WizardPosition ];
            // Assigned each time so that a User replaced through the property reaches the step.
            m_CurrentControl.User = User;
            m_CurrentControl.Dock = DockStyle.Fill;

            panelCurrentStepControl.Controls.Add( m_CurrentControl );

            m_CurrentControl.OnActivate();

            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            if ( m_CurrentControl == null )
            {
                buttonBack.Enabled = false;
                buttonNext.Enabled = false;
                buttonFinish.Enabled = false;
                buttonCancel.Enabled = true;
                return;
            }

            // Example with five steps: at 0, Back and Finish are off and Next is on; at 1 to 3 all
            // are on; at 4, Next is off. Cancel is always on.
            bool disableBack = (m_WizardPosition == 0);
            bool disableNext = (m_WizardPosition == ControlList.Count - 1);

            buttonBack.Enabled = ! disableBack;
            buttonNext.Enabled = ! disableNext;
            buttonFinish.Enabled = m_WizardPosition >= m_WizardPositionWithEnabledFinish;
            buttonCancel.Enabled = true;
        }

        private void ShowHelp()
        {
            HelpTopicId helpTopicId = HelpTopic;

            if ( helpTopicId == HelpTopicId.None )
                return;

            AdminConsoleCommands.ShowHelp( this, helpTopicId );
        }

        private void buttonHelp_Click( object sender, EventArgs e )
        {
            if ( m_CurrentControl == null )
                return;

            m_CurrentControl.ShowHelp();
        }

        private void buttonBack_Click( object sender, EventArgs e )
        {
            bool disableBack = (m_WizardPosition == 0);
            if ( disableBack )
                return;

            // Going back skips checking; BeforeLeavePage with forward set to false clones nothing.
            BeforeLeavePage( m_CurrentControl, false );

            try
            {
                m_WizardPosition--;

                ActivateCurrentControl();
            }
            catch ( Exception exception )
            {
                MessageBox.Show( exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );

                // If activation failed before m_CurrentControl was replaced, the shown step no
                // longer matches the lowered position, so the move is undone. For example, moving
                // back from 2 leaves step 2 shown and the position at 2 again. If the failure came
                // after the swap, the new position is kept.
                if ( m_CurrentControl != ControlList[ m_WizardPosition ] )
                    m_WizardPosition++;
            }
        }

        private void buttonNext_Click( object sender, EventArgs e )
        {
            bool disableNext = (m_WizardPosition == ControlList.Count - 1);
            if ( disableNext )
                return;

            if ( m_CurrentControl == null )
                return;

            try
            {
                // Checking also writes the step's input into User; a false result keeps the wizard
                // on this step.
                bool success = m_CurrentControl.CheckForValidInputAndUpdateData();
                if ( ! success )
                    return;
            }
            catch ( Exception exception )
            {
                MessageBox.Show( exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                return;
            }

            // Called before the increment, while m_CurrentControl is still the page being left.
            BeforeLeavePage( m_CurrentControl, true );

            m_WizardPosition++;

            ActivateCurrentControl();
        }

        private void BeforeLeavePage( EditUserControlBase page, bool forward )
        {
            // Cloning happens only when moving forward off the first step.
            if ( forward && m_CurrentControl == m_UserMainDataControl )
                CloneUser();
        }

        private void CloneUser()
        {
            UserData cloneUser = m_UserMainDataControl.SelectedCloneUser;
            if ( cloneUser == null )
                return;

            // Skips cloning the same user again, so edits made on later steps survive going back
            // to step 1 and forward again. Choosing a different user overwrites those edits, and
            // clearing the choice keeps the earlier copy.
            if ( cloneUser.Id == m_LastClonedUserId )
                return;

            // Copy password settings
            User.LogonPassword.ChangeInterval = cloneUser.LogonPassword.ChangeInterval;
            User.LogonPassword.MustBeChanged = cloneUser.LogonPassword.MustBeChanged;
            User.LogonPassword.IsLocked = cloneUser.LogonPassword.IsLocked;

            User.SignaturePassword.ChangeInterval = cloneUser.SignaturePassword.ChangeInterval;
            User.SignaturePassword.MustBeChanged = cloneUser.SignaturePassword.MustBeChanged;
            User.SignaturePassword.IsLocked = cloneUser.SignaturePassword.IsLocked;

            // Load full user data of the clone user
            FullUserData userData = CmUserAccess.GetFullUserData( cloneUser.Id );
            if ( userData != null )
            {
                User.AccessGroups = userData.AccessGroups;
                User.Roles = userData.Roles;
            }

            // Recorded only after copying, so an exception raised earlier in this method lets the
            // next forward move clone again.
            m_LastClonedUserId = cloneUser.Id;
        }

        private void buttonFinish_Click( object sender, EventArgs e )
        {
            if ( m_CurrentControl == null )
                return;

            // Same rule as UpdateButtonState: Finish works only from
            // m_WizardPositionWithEnabledFinish onward.
            bool enabled = (m_WizardPosition >= m_WizardPositionWithEnabledFinish);
            if ( ! enabled )
                return;

            try
            {
                // Only the current step is checked and written to User before creation; steps that
                // were never shown are not checked here.
                bool success = m_CurrentControl.CheckForValidInputAndUpdateData();
                if ( ! success )
                    return;

                BeforeLeavePage( m_CurrentControl, true );

                // Finished, show "Authorize and comment" dialog
                PrivilegedActionResult result = Helpers.AuthorizeAndComment( User.OrgUnit, Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminUserDatabaseUsers.Create, null );
                if ( ! result.IsAuthorized )
                    return;

                UserManagementEditorContext context = new UserManagementEditorContext();
                context.UserComment = result.Comment;

                UserManagementEditor editor = AdminConsoleServices.GetService<UserManagementEditor>();
                UserData fromUser = m_UserMainDataControl.SelectedCloneUser;
                // Without a clone source, the editor receives Guid.Empty as fromUserId.
                Guid fromUserId = (fromUser == null) ? Guid.Empty : fromUser.Id;

                editor.CreateUser( User, fromUserId, context );

                // Close this as OK
                DialogResult = DialogResult.OK;
            }
            catch ( Exception exp )
            {
                ChromeleonExceptionHandler.ReportError( exp, ErrorReportMode.MessageBox );
            }
        }

        private void NewUserDialog_HelpButtonClicked( object sender, CancelEventArgs e )
        {
            // Cancelling stops the title-bar help button from entering context-help mode and shows
            // the current step's topic instead.
            e.Cancel = true;
            ShowHelp();
        }

        private void NewUserDialog_HelpRequested( object sender, HelpEventArgs hlpevent )
        {
            // Marking the request handled stops the F1 help request from being passed on to the
            // parent.
            hlpevent.Handled = true;
            ShowHelp();
        }
    }
}
