/*
 * Edits whether a role is a logon role and which access groups it may log on with. Setting Role
 * loads the role into the check boxes and fills the list view with the groups shown for that role,
 * while m_Initializing keeps the change handlers from treating this loading as user edits.
 * HasSomethingChanged compares the controls with the loaded role to drive the modified state, and
 * UpdateLogonSettings copies the control state onto a role object supplied by the caller. Clearing
 * the logon flag asks the user to confirm when users have this role as their default logon role,
 * and re-checks the box on cancel. When the editor reports logon roles as unsupported, only a
 * warning is shown and the role-specific paths return early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Roles
{
    internal partial class RoleLogonControl : EditControlBase
    {
        /// <summary>
        /// The handlers, HasSomethingChanged and FillAccessGroupsBox all return early while this is
        /// null.
        /// </summary>
        private Role m_Role;

        /// <summary>
        /// Lazily built cache of the groups shown for the current role; null forces a rebuild on
        /// the next read of AvailableAccessGroups.
        /// </summary>
        private List<AccessGroup> m_AvailableAccessGroups;
        /// <summary>
        /// True while the controls are set from code, so the CheckedChanged and ItemChecked
        /// handlers ignore those changes.
        /// </summary>
        private bool m_Initializing;
        private bool m_NotSupported;
        /// <summary>
        /// Starts false for a logon role and true for a non-logon role; it becomes true once the
        /// user confirms, or when no user has the role as default logon role, and then stays true
        /// until the next fill.
        /// </summary>
        private bool m_RemovingLogonFlagConfirmed;

        /// <summary>
        /// Set on the first OnActivate and never reset; until then list item check events do not
        /// update the modified state.
        /// </summary>
        private bool m_PageHasBeenActivatedOnce;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public RoleLogonControl() : base()
        {
            InitializeComponent();
        }

        #region Other properties and methods.

        /// <summary>
        /// Specifies the role that is to be edited by this control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Role Role
        {
            get
            {
                return m_Role;
            }

            set
            {
                // Assigning the same role again keeps the current control state and modified flag.
                if (m_Role == value)
                    return;

                m_Role = value;
                ModifiedState = false;
                // The cache is dropped before filling, because the shown groups depend on the new
                // role's org unit.
                m_AvailableAccessGroups = null;
                FillDataToControls();
            }
        }

        UserManagementEditor Editor
        {
            // Looked up on every access rather than stored in a field.
            get { return AdminConsoleServices.GetService<UserManagementEditor>(); }
        }

        public List<AccessGroup> AvailableAccessGroups
        {
            get
            {
                // available access groups depend on the org unit of the role
                if (m_AvailableAccessGroups == null)
                {
                    // Filtered only when the cache is empty, but the cached list is re-sorted by
                    // name on every read and returned itself, not a copy.
                    m_AvailableAccessGroups = new List<AccessGroup>(Editor.AccessGroupList
                        .Where(ag => DisplayThisGroup(ag)));
                }
                m_AvailableAccessGroups.Sort(new AccessGroup.NameComparer());
                return m_AvailableAccessGroups;
            }
        }

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_Role_Logon; }
        }

        public override void OnActivate()
        {
            base.OnActivate();
            m_AvailableAccessGroups = null;// reload the group list to check for any recently added access groups
            m_PageHasBeenActivatedOnce = true; // clicking the check box now will set modified flag
        }

        #endregion

        #region .NET-Event handler and helper methods

        void EnableDisableControls()
        {
            // The group options only apply to a logon role; the list also needs the assign box
            // checked.
            checkBoxAssignAccessGroups.Enabled = checkBoxLogonRole.Checked;
            listViewAccessGroups.Enabled = checkBoxLogonRole.Checked && checkBoxAssignAccessGroups.Checked;
        }

        void FillDataToControls()
        {
            m_Initializing = true;
            try
            {
                // Re-read on every fill, so the warning view follows the editor's current support
                // state.
                m_NotSupported = !Editor.AreLogonRolesSupported;
                UpdateFeatureSupportedControls();

                if (m_Role == null || m_NotSupported)
                    return;

                checkBoxLogonRole.Checked = m_Role.IsLogonRole;
                // A null group list leaves the assign box unchecked; any non-null list, even an
                // empty one, checks it.
                checkBoxAssignAccessGroups.Checked = (m_Role.LogonAccessGroups != null);
                if (m_Role.IsLogonRole)
                    m_RemovingLogonFlagConfirmed = false;
                else
                    m_RemovingLogonFlagConfirmed = true;
                // Checking list items raises ItemChecked, which m_Initializing suppresses here.
                FillAccessGroupsBox();
                EnableDisableControls();
            }
            finally
            {
                m_Initializing = false;
            }
        }

        void FillAccessGroupsBox()
        {
            listViewAccessGroups.Items.Clear();
            if (m_Role == null)
                return;

            // Used as a set, so duplicate ids in the role collapse into one entry.
            Dictionary<Guid, int> groupsInRole = new Dictionary<Guid, int>();
            if (m_Role.LogonAccessGroups != null)
            {
                foreach (Guid groupId in m_Role.LogonAccessGroups)
                {
                    groupsInRole[groupId] = 1;
                }
            }

            foreach (AccessGroup group in AvailableAccessGroups)
            {
                ListViewItem item = new ListViewItem(GroupDisplayName(group));
                // The tag carries the group so GetCheckedAccessGroups can read its Id back.
                item.Tag = group;
                // An assigned id with no matching available group gets no row, so it is also
                // absent from GetCheckedAccessGroups.
                item.Checked = groupsInRole.ContainsKey(group.Id);
                listViewAccessGroups.Items.Add(item);
            }
        }

        string GroupDisplayName(AccessGroup group)
        {
            if (Role == null) return group.Name;
            // A group in the role's org unit shows as "Admins"; one from a unit named "Lab" shows
            // as "Lab\Admins".
            if (Role.OrgUnit == group.OrgUnit) return group.Name; // rely on the same org unit
            OrgUnit orgUnit = Editor.FindOrgUnit(group.OrgUnit);
            // An unknown org unit is shown by its id string; a unit with a null name yields
            // "\Admins".
            string orgUnitName = (orgUnit == null) ? group.OrgUnit.ToString() : (orgUnit.Name ?? string.Empty);
            return orgUnitName + "\\" + group.Name;
        }

        bool DisplayThisGroup(AccessGroup group)
        {
            if (group.OrgUnit == OrgUnit.CommonOrgUnit.Id)
                return true;

            // not common
            if (Role != null) // edit, not create
            {
                if (Role.OrgUnit == OrgUnit.CommonOrgUnit.Id) // the role is in common org unit
                    // all groups are available
                    return true;
                if (group.OrgUnit == Role.OrgUnit) // the same org unit
                    return true;
                // Keeps an already assigned group from another org unit visible so it can still be
                // unchecked.
                if (Role.HasLogonAccessGroup(group.Id)) // this group is assigned to this role
                    return true;
            }
            // edit role in another org unit, rejecting group
            return false;
        }

        private void UpdateFeatureSupportedControls()
        {
            // The warning and the editing controls are shown exclusively of each other.
            pictureBoxFeatureWarning.Visible = m_NotSupported;
            labelFeatureWarning.Visible = m_NotSupported;

            checkBoxLogonRole.Visible = !m_NotSupported;
            checkBoxAssignAccessGroups.Visible = !m_NotSupported;
            listViewAccessGroups.Visible = !m_NotSupported;
        }

        internal void UpdateLogonSettings(Role newRole)
        {
            if (m_NotSupported)
                return;

            // When the assign box is unchecked the group list is set to null whatever items are
            // ticked.
            newRole.IsLogonRole = checkBoxLogonRole.Checked;
            if (!checkBoxAssignAccessGroups.Checked)
                newRole.LogonAccessGroups = null;
            else
                newRole.LogonAccessGroups = GetCheckedAccessGroups();
        }

        IEnumerable<Guid> GetCheckedAccessGroups()
        {
            List<Guid> groups = new List<Guid>();
            // Collects ids in list order, skipping rows whose tag is not an AccessGroup.
            foreach (ListViewItem item in listViewAccessGroups.Items)
            {
                AccessGroup group = item.Tag as AccessGroup;
                if (group != null && item.Checked)
                    groups.Add(group.Id);
            }
            return groups;
        }

        public override bool HasSomethingChanged()
        {
            if (base.HasSomethingChanged())
                return true; // main properties changed
            if (m_NotSupported)
                return false;
            if (m_Role == null)
                return false;

            if (m_Role.IsLogonRole != checkBoxLogonRole.Checked)
                return true;

            // Once the flags match on a non-logon role, access group differences are ignored.
            if (!m_Role.IsLogonRole) // not logon role, ignore acces groups
                return false;

            if (m_Role.LogonAccessGroups == null) // any groups assigned?
                return checkBoxAssignAccessGroups.Checked; // check to see if any groups are checked on the form

            if (!checkBoxAssignAccessGroups.Checked)
                return true;

            // Set comparison: stored {A, B} against checked {A, C} fails on removing C (added);
            // checked {A} leaves B behind (removed).
            Dictionary<Guid, int> groups = new Dictionary<Guid, int>();
            foreach (Guid g in m_Role.LogonAccessGroups)
            {
                groups[g] = 1;
            }

            // matching what is currently selection in the form to what is currently saved in the object:
            foreach (Guid checkedGroupId in GetCheckedAccessGroups())
            {
                if (!groups.Remove(checkedGroupId))
                    return true; // a group has been added
            }
            if (groups.Count > 0)
                return true; // a group has been removed
            return false;
        }

        void ConfirmRemovingLogonFlag()
        {
            if (m_RemovingLogonFlagConfirmed)
                return;
            // inform the user that there are users that will be affected:
            Guid[] roleIds = new Guid[] { m_Role.Id };
            // Counts users whose default logon role is this role.
            int count = Editor.CountUsersHavingOneOfRolesAsDefaultLogonRole(roleIds);
            if (count < 1)
            {
                m_RemovingLogonFlagConfirmed = true;
                return;// all right, truning logon flag off by user is not in the way
            }
            // confirm removing logon flag
            string qstn = string.Format(CultureInfo.CurrentCulture, Resources.REMOVE_LOGON_FLAG_FROM_ROLE_USED_AS_LOGON_ROLE_1, count);
            // On Cancel the flag stays false, and the caller puts the check back.
            if (DialogResult.OK == MessageBox.Show(qstn, Resources.NAME_APPLICATION, MessageBoxButtons.OKCancel))
            {
                m_RemovingLogonFlagConfirmed = true;
            }
        }

        void checkBoxLogonRole_CheckedChanged(object sender, EventArgs e)
        {
            // Ignores changes made while loading and changes with no role loaded.
            if (m_Initializing || m_Role == null)
                return;
            if (!checkBoxLogonRole.Checked)
            {
                ConfirmRemovingLogonFlag();
                if (!m_RemovingLogonFlagConfirmed)
                {
                    // Setting Checked raises CheckedChanged again; the flag makes that nested call
                    // return at once.
                    m_Initializing = true;
                    checkBoxLogonRole.Checked = true;
                    m_Initializing = false;
                    return;
                }
            }
            EnableDisableControls();
            this.UpdateModifiedState();
        }

        private void checkBoxAssignAccessGroups_CheckedChanged(object sender, EventArgs e)
        {
            if (m_Initializing || m_Role == null)
                return;
            EnableDisableControls();
            this.UpdateModifiedState();
        }

        private void listViewAccessGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // listViewAccessGroups_ItemChecked is being called when the page is been activated. Don't want this.
            if (m_Initializing || !m_PageHasBeenActivatedOnce || m_Role == null)
                return;
            // Only reached for user changes after the first activation.
            this.UpdateModifiedState();
        }

        #endregion
    }
}
