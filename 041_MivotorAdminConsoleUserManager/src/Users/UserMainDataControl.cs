/*
 * Edits a user's general data: user name, full name, job title, email and, when allowed, the
 * organizational unit. OnUserChanged loads these fields while m_Initializing is set, so the change
 * handlers do not mark the form modified. Later edits set ModifiedState by comparing the inputs
 * with OriginalUser. CheckForValidInputAndUpdateData checks the name, then the email, then
 * org-unit lockout, and only then writes the inputs into User. An optional clone mode lists
 * existing users: picking one fills an empty job title and turns on the duplicate-name check.
 */
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Help;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.AdminConsole.UserManager.Users
{
    internal partial class UserMainDataControl : EditUserControlBase
    {
        #region Construction
        public UserMainDataControl()
            : base()
        {
            InitializeComponent();

            // These check boxes are hidden here and never shown by this class, and neither value
            // is used by ApplyChangesTo or HasSomethingChanged.
            checkBoxInteractive.Visible = false;
            checkBoxRetired.Visible = false;

            // m_CloneUserIsActive is still false at this point, so the clone controls start
            // hidden.
            ShowCloneUserControls(m_CloneUserIsActive);
        }
        #endregion

        #region Fields
        /// <summary>
        /// True while OnUserChanged fills the fields, so that the values it sets are not counted as
        /// user edits.
        /// </summary>
        private bool m_Initializing;
        /// <summary>
        /// Turns on the clone combo box and the duplicate-name check against its entries.
        /// </summary>
        private bool m_CloneUserIsActive;
        #endregion

        #region Properties
        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_User_General; }
        }

        public bool CloneUserIsActive
        {
            get
            {
                return m_CloneUserIsActive;
            }
            set
            {
                // Returning early avoids refilling the combo, which would reset the selection to
                // the "no user" entry.
                if (m_CloneUserIsActive == value)
                    return;

                m_CloneUserIsActive = value;
                ShowCloneUserControls(m_CloneUserIsActive);
                if (m_CloneUserIsActive)
                    FillCloneUserComboBox();
            }
        }

        private bool CanChangeOrgUnit
        {
            get
            {
                // All four checks must pass: the session's active unit is the common one, a user
                // is loaded, units are enabled, and the user is not a built-in account.
                if (LogonData.ActiveOrgUnitId != UserManagerConst.COMMON_ORG_UNIT_ID)
                {
                    return false;
                }

                if (User == null)
                {
                    return false;
                }

                if (!Editor.AreOrgUnitsEnabled)
                {
                    return false;
                }

                // These three built-in accounts always keep their unit.
                if (User.Id == UserManagerConst.USER_ID_SCHEDULER ||
                   User.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER ||
                    User.Id == UserManagerConst.USER_ID_QUALIFICATION)
                {
                    return false;
                }

                return true;
            }
        }

        public UserData SelectedCloneUser
        {
            get
            {
                if (!m_CloneUserIsActive)
                    return null;

                // The "no user" entry is a string, so `as` yields null; the result is null both
                // when clone mode is off and when no user is picked.
                return comboBoxCloneUser.SelectedItem as UserData;
            }
        }

        public Guid SelectedOrgUnit
        {
            get
            {
                // Visible reflects the choice made in UpdateOrgUnitControl. When the selector is
                // hidden, the value falls back to the original user's unit, or to the common unit
                // for a new user.
                if (orgUnitSelectionControl.Visible)
                {
                    return orgUnitSelectionControl.SelectedOrgUnitId;
                }
                if (OriginalUser != null)
                {
                    return OriginalUser.OrgUnit;
                }
                return UserManagerConst.COMMON_ORG_UNIT_ID;
            }
            set
            {
                orgUnitSelectionControl.SelectedOrgUnitId = value;
            }
        }

        #endregion

        #region Private Methods
        private bool CheckValidNameAndUpdateErrorState()
        {
            // The same cleaned name is checked here and stored by ApplyChangesTo, so the check
            // matches what is saved.
            String userName = LogonData.CleanUpUserNameFromInput(textBoxUserName.Text);

            // 
            // check invalid characters
            //
            if (!UserData.IsValidUserName(userName))
            {
                errorProviderUserName.SetError(textBoxUserName, Resources.ERR_INVALID_USER_NAME);
                return false;
            }

            //
            // check duplicate names if clone mode is active
            //
            if (m_CloneUserIsActive)
            {
                foreach (Object item in comboBoxCloneUser.Items)
                {
                    UserData user = item as UserData;
                    if (user != null)
                    {
                        // Invariant, case-insensitive comparison: "Admin" and "admin" count as
                        // duplicates.
                        if (String.Compare(userName, user.Name, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        {
                            errorProviderUserName.SetError(textBoxUserName, Resources.ERR_DUPLICATE_USER_NAME);
                            return false;
                        }
                    }
                }
            }

            // Reached only when both checks pass; on failure the error set above stays visible.
            errorProviderUserName.Clear();
            return true;
        }

        private bool CheckValidEmailAndUpdateErrorState()
        {
            return emailAdd.IsValid();
        }

        #endregion

        #region Public Methods
        public override bool CheckForValidInputAndUpdateData()
        {
            //
            // any input errors?
            //
            if (!CheckValidNameAndUpdateErrorState())
                return false;
            // The first failing check stops the method before ApplyChangesTo, so User is left
            // unchanged.
            if (!CheckValidEmailAndUpdateErrorState())
                return false;


            //
            // check if user would lock himself out of editor because of the org-unit change
            //
            if (IsLockingOutByChangedOrgUnit())
            {
                // The privilege's display name is put into the lockout message.
                string privilegeName = Privileges.GetPrivilegeName("ManageUserDatabase");
                string text = String.Format(Resources.ERR_LOCKED_OUT_BY_CHANGING_ORGUNIT, privilegeName);

                MessageBox.Show(this.ParentForm, text, Resources.ERR_LOCKOUT_DIALOG_CAPTION);

                return false;
            }

            //
            // prepare data and notify control user
            ApplyChangesTo(User);
            // User holds the new values before the base check runs, and the base result decides
            // the outcome.
            return (base.CheckForValidInputAndUpdateData());
        }

        /// <summary>
        /// Returns true only when the original user is in the common unit, the selector is shown, a
        /// non-common unit is chosen, and Helpers reports no other overall admin left.
        /// </summary>
        private bool IsLockingOutByChangedOrgUnit()
        {
            // only common users can lock into org-users, not vice versa
            //
            if (OriginalUser == null)
                return false;

            if (OriginalUser.OrgUnit != OrgUnit.CommonOrgUnit.Id)
                return false;

            //
            // editing was restricted
            //
            if (!orgUnitSelectionControl.Visible)
                return false;

            //
            // org unit change will move it to an org-unit
            //
            if (orgUnitSelectionControl.SelectedOrgUnitId == OrgUnit.CommonOrgUnit.Id)
                return false;

            //
            // there are others with the right that will remain in common org-unit
            //
            if (Helpers.IsOverallAdminLeftExcept(OriginalUser.Id))
            {
                return false;
            }

            return true;
        }

        protected override void OnUserChanged()
        {
            // The finally block clears the flag even if loading a field throws, so change tracking
            // does not stay disabled.
            m_Initializing = true;
            try
            {
                if (User != null)
                {
                    // These assignments fire the change handlers; those handlers for the name and
                    // email still run their validation, because only the ModifiedState update is
                    // skipped.
                    textBoxUserName.Text = User.Name;
                    textBoxFullName.Text = User.FullName;
                    textBoxJobTitle.Text = User.JobTitle;
                    emailAdd.Text = User.EmailAddress;
                }
                else
                {
                    textBoxUserName.Text = string.Empty;
                    textBoxFullName.Text = String.Empty;
                    textBoxJobTitle.Text = String.Empty;
                    emailAdd.Text = String.Empty;
                }

                // May set the selector's unit, which raises its change event; that event is
                // ignored while the flag is set.
                UpdateOrgUnitControl();

                // Cleared after all fields are loaded, so a freshly loaded user starts unmodified,
                // and the name error raised during loading is removed.
                ModifiedState = false;
                errorProviderUserName.Clear();
            }
            finally
            {
                m_Initializing = false;
            }
        }

        public override bool HasSomethingChanged()
        {
            // No original user means a new user, which always counts as changed.
            if (OriginalUser == null)
                return true;

            String userName = LogonData.CleanUpUserNameFromInput(textBoxUserName.Text);
            // Only the name is cleaned; the other fields compare raw text, so "Ann " against an
            // original "Ann" counts as a change. When the selector is hidden, SelectedOrgUnit
            // returns the original unit, so it never reports a change.
            return
                (userName != OriginalUser.Name)
                || (textBoxFullName.Text != OriginalUser.FullName)
                || (textBoxJobTitle.Text != OriginalUser.JobTitle)
                 || (emailAdd.Text != OriginalUser.EmailAddress)
                 || (SelectedOrgUnit != OriginalUser.OrgUnit)
                || base.HasSomethingChanged();
        }

        public override void ApplyChangesTo(FullUserData user)
        {
            base.ApplyChangesTo(user);

            user.Name = LogonData.CleanUpUserNameFromInput(textBoxUserName.Text);
            user.FullName = textBoxFullName.Text;
            user.JobTitle = textBoxJobTitle.Text;
            user.EmailAddress = emailAdd.Text;

            // When the selector is hidden, the user's unit is left as the base call set it.
            if (orgUnitSelectionControl.Visible)
            {
                user.OrgUnit = orgUnitSelectionControl.SelectedOrgUnitId;
            }
        }

        #endregion

        #region Private Methods

        private void ShowCloneUserControls(bool show)
        {
            labelCloneUser.Visible = show;
            comboBoxCloneUser.Visible = show;
            labelCloneUserInfo.Visible = show;
        }

        private void ShowOrganizationalUnitControls(bool show)
        {
            orgUnitSelectionControl.Visible = show;
            labelOrgUnitInfo.Visible = show;
            labelOrgUnit.Visible = show;
        }

        private void FillCloneUserComboBox()
        {
            //
            // first clear the entries
            //
            comboBoxCloneUser.Items.Clear();

            //
            // then add a "no user" entry and make it initial
            //
            int entryNo = comboBoxCloneUser.Items.Add(Resources.COMBOITEM_CLONE_NO_USER);

            // Selecting the "no user" string raises SelectedIndexChanged, but SelectedCloneUser is
            // null for it, so the handler does nothing.
            comboBoxCloneUser.SelectedIndex = entryNo;

            //
            // set the user list as source for the combo box
            //
            foreach (UserData user in Editor.UserList)
            {
                comboBoxCloneUser.Items.Add(user);
            }
        }

        private void UpdateOrgUnitControl()
        {
            // This also covers a null User, which CanChangeOrgUnit rejects before User.OrgUnit is
            // read below.
            if (!CanChangeOrgUnit)
            {
                ShowOrganizationalUnitControls(false);
                return;
            }

            //
            // fill with org-units
            //
            orgUnitSelectionControl.AvailableOrgUnits = Editor.OrgUnits;
            orgUnitSelectionControl.SelectedOrgUnitId = User.OrgUnit;

            //
            // display the controls
            //
            ShowOrganizationalUnitControls(true);
        }

        #endregion

        #region Textbox Event Handlers
        private void textBoxUserName_TextChanged(object sender, EventArgs e)
        {
            if (!m_Initializing)
            {
                ModifiedState = HasSomethingChanged();
            }
            // Validation runs even while the fields are being loaded; only the ModifiedState
            // update is skipped.
            CheckValidNameAndUpdateErrorState();
        }

        private void textBoxFullName_TextChanged(object sender, EventArgs e)
        {
            if (m_Initializing)
                return;

            ModifiedState = HasSomethingChanged();
        }

        private void textBoxJobTitle_TextChanged(object sender, EventArgs e)
        {
            if (m_Initializing)
                return;

            ModifiedState = HasSomethingChanged();
        }
        private void textBoxEmailAdd_TextChanged(object sender, EventArgs e)
        {
            if (!m_Initializing)
            {
                ModifiedState = HasSomethingChanged();
            }
            // The result is not used here; validity is checked again when the input is saved.
            CheckValidEmailAndUpdateErrorState();
        }

        #endregion

        #region Checkbox Event Handlers
        private void checkBoxInteractive_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_Initializing)
                return;

            ModifiedState = HasSomethingChanged();
        }

        private void checkBoxRetired_CheckStateChanged(object sender, EventArgs e)
        {
        }

        #endregion

        #region Combo Box Event Handlers

        private void comboBoxCloneUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!CloneUserIsActive || m_Initializing)
                return;

            // The job title is copied only into an empty box, so typed text is never overwritten.
            // Example: with an empty box, picking a user whose title is "Chemist" fills in
            // "Chemist"; later picks leave it unchanged.
            if (!String.IsNullOrEmpty(textBoxJobTitle.Text))
                return;

            UserData cloneUser = SelectedCloneUser;
            if (cloneUser == null)
                return;

            textBoxJobTitle.Text = cloneUser.JobTitle;
        }

        private void orgUnitSelectionControl_SelectedOrgUnitIdChanged(object sender, EventArgs e)
        {
            // The event is ignored while fields are loading and when the unit cannot be changed.
            if (!CanChangeOrgUnit || m_Initializing)
            {
                return;
            }
            ModifiedState = HasSomethingChanged();
        }

        #endregion
    }
}
