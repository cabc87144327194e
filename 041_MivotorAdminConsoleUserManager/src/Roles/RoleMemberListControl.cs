/*
 * Shows users as checkable rows for editing one role's membership, with current members checked
 * and a column telling whether the role is a member's default logon role. Setting Role or a user
 * or role-list change event only marks the list stale; ListMembers rebuilds it right away if the
 * control is visible, otherwise on the next OnActivate. The membership loaded from the server is
 * kept in m_Members and compared with the checked rows to detect changes. Before data is accepted,
 * the same comparison is used to refuse removals that could leave nobody able to manage the user
 * database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;

namespace Mivotor.AdminConsole.UserManager.Roles
{
    internal partial class RoleMemberListControl : EditControlBase
    {
        #region construction and destruction

        public RoleMemberListControl() {
            InitializeComponent();

            CmUserAccess.UserChanged += CmUserAccess_UserChanged;
            CmUserAccess.RoleListChanged += CmUserAccess_RoleListChanged;

            // Index 2 is the default logon role column, the third column added in
            // InitializeComponent; servers without this feature get only the name and full name
            // columns.
            if (!CmUserAccess.IsFeatureSupported("DefaultLogonRole"))
                listViewMembers.Columns.RemoveAt(2);
        }

        #endregion

        #region member variables

        private Role m_Role;
        private RoleMemberList m_Members;
        private bool m_ListDirty;
        private bool m_Initializing;

        #endregion

        #region public members

        public Role Role
        {
            get { return m_Role; }
            set
            {
                // Assigning the same role again returns here, so unsaved check changes are kept
                // and the list is not reloaded.
                if (m_Role == value)
                    return;

                m_Role = value;

                // A new role discards the modified state and marks the list stale; when hidden,
                // loading waits for OnActivate.
                ModifiedState = false;
                m_ListDirty = true;

                if (Visible)
                    ListMembers();
            }
        }

        public IEnumerable<Guid> OldMemberList
        {
            get
            {
                // Null until ListMembers has run at least once.
                if (m_Members == null)
                    return null;

                return m_Members.UserIds;
            }
        }

        public IEnumerable<Guid> NewMemberList
        {
            get { return listViewMembers.CheckedIds; }
        }

        #endregion

        #region overrides

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_Role_Members; }
        }

        #endregion

        #region private members

        private UserManagementEditor Editor {
            get { return AdminConsoleServices.GetService<UserManagementEditor>(); }
        }

        private void ListMembers()
        {
            // While this is set, ItemChecked events raised by filling the list skip
            // UpdateModifiedState and HasSomethingChanged reports no change.
            m_Initializing = true;
            try {
                // must disable sorting while populating the list view, otherwise the insertion of items will be slowed down massively
                // for each inserted item, the list view is sorted again, and that may take a lot of time if the list is big
                listViewMembers.ListViewItemSorter = null;

                m_Members = CmUserAccess.GetRoleMembers(Role.Id);

                // Used as a set: only the keys are read, so duplicate ids in UserIds collapse into
                // one entry.
                Dictionary<Guid, int> members = new Dictionary<Guid, int>();
                foreach (Guid guid in m_Members.UserIds)
                    members[guid] = 1;

                List<ItemCheckList.Item> items = new List<ItemCheckList.Item>();
                foreach (UserData user in CmUserAccess.UserListAllOrgUnits) {
                    if (DisplayThisUser(user, members)) {
                        bool isMember = members.ContainsKey(user.Id);

                        // if the user is (going to be) a member of this role, show if the role is the user's default logon role
                        // otherwise, leave the default logon role column empty
                        string defaultLogonRoleName = string.Empty;
                        // Non-members always get an empty cell, even if their default logon role
                        // is this role.
                        if (isMember)
                            defaultLogonRoleName = user.DefaultLogonRole == Role.Id ? Resources.Yes : string.Empty;
                        var item = new ItemCheckList.Item(user.Id, UserDisplayName(user), user.FullName, defaultLogonRoleName, isMember);
                        items.Add(item);
                    }
                }

                listViewMembers.CheckItems = items;

                // Cleared only after the items are assigned, so an exception above leaves the list
                // stale and the next activation retries.
                m_ListDirty = false;

                UpdateModifiedState();
            }
            finally {
                // Runs in finally, so the flag and the sorter are restored even if GetRoleMembers
                // throws.
                m_Initializing = false;

                // reinstate sorting, and sort
                listViewMembers.ListViewItemSorter = listViewMembers;
            }
        }

        private string UserDisplayName(UserData user)
        {
            if (Role == null)
                return user.Name;
            if (Role.OrgUnit == user.OrgUnit)
                return user.Name;

            OrgUnit org = Editor.FindOrgUnit(user.OrgUnit);
            // if this happens, something is very wrong
            // probably the user list prefetching code got it wrong
            string orgUnitName = org == null ? user.OrgUnit.ToString() : org.Name ?? String.Empty;
            return  orgUnitName + "\\" + user.Name;
        }

        private bool DisplayThisUser(UserData user, Dictionary<Guid, int> members)
        {
            // Common users and existing members are always listed; a Common role lists everyone,
            // any other role only adds users of its own org unit.
            if (user.OrgUnit == OrgUnit.CommonOrgUnit.Id)
                return true;
            if (members.ContainsKey(user.Id))
                return true;
            if (Role != null) {
                if (Role.OrgUnit == OrgUnit.CommonOrgUnit.Id)
                    return true;
                if (Role.OrgUnit == user.OrgUnit)
                    return true;
            }
            return false;
        }

        public override bool HasSomethingChanged() {
            // A stale or half-filled list cannot be compared, so it counts as unchanged.
            if (m_ListDirty || m_Initializing)
                return false;

            if (Role != null && m_Members != null) {
                IEnumerable<Guid> oldmembers = m_Members.UserIds;
                IEnumerable<Guid> newmembers = listViewMembers.CheckedIds;

                // Set differences in both directions, so only membership counts, not row order.
                List<Guid> added = new List<Guid>(Helpers.Remove(newmembers, oldmembers));
                List<Guid> removed = new List<Guid>(Helpers.Remove(oldmembers, newmembers));
                if (added.Count > 0 || removed.Count > 0)
                    return true;
            }

            return base.HasSomethingChanged();
        }

        public override void OnActivate()
        {
            base.OnActivate();

            if (m_ListDirty)
                ListMembers();
        }

        public override bool CheckForValidInputAndUpdateData()
        {
            // The lockout check runs first; on failure the message is shown and base validation is
            // skipped.
            if (!CheckNotLockingOut()) {
                string privne = Privileges.GetPrivilegeName("ManageUserDatabase");
                string msg = string.Format(Resources.ERR_LOCKED_OUT_BY_REMOVING_ROLE_MEMBERS, privne);
                MessageBox.Show(ParentForm, msg, Resources.ERR_LOCKOUT_DIALOG_CAPTION);
                return false;
            }

            bool ok = base.CheckForValidInputAndUpdateData();
            return ok;
        }

        private bool CheckNotLockingOut()
        {
            // Nothing can lock out if no role or membership is loaded, the role lacks the
            // privilege, or no member was removed.
            if (m_Role == null || m_Members == null)
                return true;
            if (!m_Role.HasPrivilege("ManageUserDatabase"))
                return true;

            IEnumerable<Guid> oldmembers = m_Members.UserIds;
            IEnumerable<Guid> newmembers = listViewMembers.CheckedIds;
            List<Guid> removed = new List<Guid>(Helpers.Remove(oldmembers, newmembers));
            if (removed.Count < 1)
                return true;

            List<Guid> added = new List<Guid>(Helpers.Remove(newmembers, oldmembers));

            // Any remaining checked member that is an unlocked interactive user of the Common org
            // unit keeps access.
            foreach (Guid usrid in newmembers) {
                if (Helpers.IsUnlockedInteractiveUserOfCommonOrgUnit(usrid))
                    return true;
            }

            // Otherwise a user returned by GetPrivilegeMembers for this privilege and role id must
            // meet the same test; an empty result means lockout.
            Dictionary<Guid, int> privilegemembers = Helpers.GetPrivilegeMembers("ManageUserDatabase", m_Role.Id);
            if (privilegemembers.Count < 1)
                return false;

            foreach (Guid usrid in privilegemembers.Keys) {
                if (Helpers.IsUnlockedInteractiveUserOfCommonOrgUnit(usrid))
                    return true;
            }

            return false;
        }

        private void listViewMembers_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Check changes made while filling the list are not user edits.
            if (!m_Initializing)
                UpdateModifiedState();
        }

        private void CmUserAccess_UserListChanged(object sender, UserListEventArgs e)
        {
            m_ListDirty = true;
        }

        private void CmUserAccess_UserChanged(object sender, FullUserDataEventArgs e)
        {
            // Only marks the list stale; the reload happens on the next OnActivate.
            m_ListDirty = true;
        }

        private void CmUserAccess_RoleListChanged(object sender, RoleListEventArgs e)
        {
            m_ListDirty = true;
        }

        #endregion
    }
}
