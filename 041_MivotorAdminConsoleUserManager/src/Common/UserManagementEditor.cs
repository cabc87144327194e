using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;

namespace Mivotor.AdminConsole.UserManager.Common
{
    /// <summary>
    /// The user management plug-in's access to the user database: the lists of org units, users,
    /// access groups and roles, the policies, privileged actions and tags, read from the user
    /// service (<see cref="CmUserAccess"/>) and kept until a change made through the editor (or a
    /// call of an Invalidate method) makes it read them again. Each change carries the user's
    /// comment to the service and tells the registered nodes of the org units it concerns.
    /// </summary>
    internal class UserManagementEditor : IAdminConsoleService
    {
        private UserManagementEditorUI m_UI;
        private UserServerInfo m_ServerInfo;
        private List<OrgUnit> m_OrgUnits;
        private List<UserData> m_Users;
        private List<AccessGroup> m_AccessGroups;
        private List<Role> m_Roles;
        private readonly Dictionary<Guid, UserDatabasePolicies> m_UserDatabasePolicies = new Dictionary<Guid, UserDatabasePolicies>();
        private readonly Dictionary<Guid, GlobalPolicies> m_GlobalPolicies = new Dictionary<Guid, GlobalPolicies>();
        private readonly Dictionary<Guid, List<PrivilegedAction>> m_PrivilegedActions = new Dictionary<Guid, List<PrivilegedAction>>();
        private readonly Dictionary<Guid, PrivilegedActionsSettings> m_PrivilegedActionSettings = new Dictionary<Guid, PrivilegedActionsSettings>();
        private readonly Dictionary<Guid, List<IUserManagementEditorNotificationTarget>> m_NotificationTargets =
            new Dictionary<Guid, List<IUserManagementEditorNotificationTarget>>();

        #region IAdminConsoleService

        public void StartUp()
        {
        }

        public void ShutDown()
        {
            InvalidateAll();
            m_NotificationTargets.Clear();
        }

        #endregion

        private CmUserAccess CmUserAccess
        {
            get { return AdminConsoleServices.GetService<CmUserAccess>(); }
        }

        private ICmUserModule ServiceClient
        {
            get { return CmUserAccess.ServiceClient; }
        }

        /// <summary>The plug-in's tree nodes, one set per org unit.</summary>
        public UserManagementEditorUI UI
        {
            get
            {
                if (m_UI == null)
                    m_UI = new UserManagementEditorUI(this);
                return m_UI;
            }
        }

        /// <summary>Forgets everything read, so the next access reads it again.</summary>
        public void InvalidateAll()
        {
            m_ServerInfo = null;
            m_OrgUnits = null;
            m_Users = null;
            m_AccessGroups = null;
            m_Roles = null;
            m_UserDatabasePolicies.Clear();
            m_GlobalPolicies.Clear();
            m_PrivilegedActions.Clear();
            m_PrivilegedActionSettings.Clear();
        }

        #region Server features

        public UserServerInfo ServerInfo
        {
            get
            {
                if (m_ServerInfo == null)
                    m_ServerInfo = CmUserAccess.RefreshUserServerInfo();
                return m_ServerInfo;
            }
        }

        private bool IsFeatureSupported(string featureId)
        {
            for (UserServerInfo info = ServerInfo; info != null; info = info.InnerServerInfo)
            {
                if (!info.IsFeatureSupported(featureId))
                    return false;
            }
            return true;
        }

        public bool AreOrgUnitsSupported
        {
            get { return IsFeatureSupported(UserServerInfo.FEATUREID_ORGUNITS); }
        }

        public bool AreOrgUnitPoliciesSupported
        {
            get { return IsFeatureSupported(UserServerInfo.FEATUREID_ORGUNIT_POLICIES); }
        }

        public bool AreTagsSupported
        {
            get { return IsFeatureSupported(UserServerInfo.FEATUREID_TAGS); }
        }

        public bool AreLogonRolesSupported
        {
            get { return IsFeatureSupported(UserServerInfo.FEATUREID_LOGON_ROLES); }
        }

        public bool IsDefaultLogonRoleSupported
        {
            get { return IsFeatureSupported(UserServerInfo.FEATUREID_DEFAULT_LOGON_ROLE); }
        }

        public bool IsInjectionLockingSupported
        {
            get { return IsFeatureSupported(UserServerInfo.FEATUREID_INJECTION_LOCKING); }
        }

        private bool ArePrivilegedActionsSupported
        {
            get { return IsFeatureSupported(UserServerInfo.FEATUREID_PRIVILEGED_ACTIONS); }
        }

        /// <summary>True when the server knows org units and the common org unit's global policies switch them on.</summary>
        public bool AreOrgUnitsEnabled
        {
            get { return AreOrgUnitsSupported && GlobalPoliciesOfCommonOrgUnit.OrgUnitsEnabled; }
        }

        #endregion

        #region Org units

        public IEnumerable<OrgUnit> OrgUnits
        {
            get
            {
                if (m_OrgUnits == null)
                {
                    m_OrgUnits = AreOrgUnitsSupported
                        ? new List<OrgUnit>(CmUserAccess.AllOrgUnits)
                        : new List<OrgUnit> { OrgUnit.CommonOrgUnit };
                }
                return m_OrgUnits;
            }
        }

        public OrgUnit FindOrgUnit(Guid orgUnitId)
        {
            if (orgUnitId == OrgUnit.CommonOrgUnit.Id && !AreOrgUnitsSupported)
                return OrgUnit.CommonOrgUnit;
            return OrgUnits.FirstOrDefault(unit => unit.Id == orgUnitId);
        }

        public OrgUnit FindOrgUnit(string name)
        {
            return OrgUnits.FirstOrDefault(unit => unit.HasName(name));
        }

        /// <summary>The org unit's name; an unknown org unit gives its id.</summary>
        public string GetOrgUnitName(Guid orgUnitId)
        {
            OrgUnit unit = FindOrgUnit(orgUnitId);
            return unit == null ? orgUnitId.ToString() : unit.Name;
        }

        public void CreateOrgUnit(OrgUnit orgUnit)
        {
            CmUserAccess.CreateOrgUnit(orgUnit);
            OnOrgUnitsChanged();
        }

        public void ChangeOrgUnit(OrgUnit orgUnit)
        {
            CmUserAccess.ChangeOrgUnit(orgUnit);
            OnOrgUnitsChanged();
        }

        public void DismountOrgUnit(Guid orgUnitId)
        {
            CmUserAccess.DismountOrgUnit(orgUnitId);
            OnOrgUnitsChanged();
        }

        public IEnumerable<MountOrgUnitContext> GetUnmoutedOrgUnits()
        {
            return CmUserAccess.GetUnmoutedOrgUnits();
        }

        public MountOrgUnitContext MountOrgUnit(MountOrgUnitContext context)
        {
            MountOrgUnitContext result = CmUserAccess.MountOrgUnit(context);
            OnOrgUnitsChanged();
            return result;
        }

        private void OnOrgUnitsChanged()
        {
            // Mounting and dismounting move users, groups and roles along with the org unit.
            m_OrgUnits = null;
            m_Users = null;
            m_AccessGroups = null;
            m_Roles = null;
            foreach (IUserManagementEditorNotificationTarget target in AllTargets())
                target.EditorNotify_OrgUnitChanged();
        }

        #endregion

        #region Users

        private List<UserData> Users
        {
            get
            {
                if (m_Users == null)
                    m_Users = new List<UserData>(CmUserAccess.UserListAllOrgUnits);
                return m_Users;
            }
        }

        public IEnumerable<UserData> UserList
        {
            get { return Users; }
        }

        public IEnumerable<UserData> GetUserListOfOrgUnit(Guid orgUnitId)
        {
            return Users.Where(user => user.OrgUnit == orgUnitId).ToList();
        }

        public IEnumerable<FullUserData> GetFullUserDataListOfOrgUnit(Guid orgUnitId)
        {
            List<Guid> ids = GetUserListOfOrgUnit(orgUnitId).Select(user => user.Id).ToList();
            if (ids.Count == 0)
                return new List<FullUserData>();
            return CmUserAccess.GetFullUserData(ids);
        }

        public UserData FindUser(Guid userId)
        {
            return Users.FirstOrDefault(user => user.Id == userId);
        }

        /// <summary>The user of that name (in any org unit), compared as the user database compares names.</summary>
        public UserData GetUser(string userName)
        {
            return Users.FirstOrDefault(user => user.HasName(userName));
        }

        public FullUserData GetFullUserData(Guid userId)
        {
            return CmUserAccess.GetFullUserData(userId);
        }

        /// <summary>Creates the user (from the clone's settings where <paramref name="fromUserId"/> names one).</summary>
        public void CreateUser(FullUserData user, Guid fromUserId, UserManagementEditorContext context)
        {
            var command = new CreateUserCommand { UserData = user, CloneUserId = fromUserId };
            Comment(command, context);
            ServiceClient.CreateUser(command);
            m_Users = null;
            NotifyUserListUpdated(user.OrgUnit);
        }

        /// <summary>Stores the user's changes and returns the user as the service holds it now.</summary>
        public UserData ChangeUser(FullUserData user, UserManagementEditorContext context)
        {
            UserData before = FindUser(user.Id);
            var command = new ChangeUserCommand(user);
            Comment(command, context);
            FullUserData changed = ServiceClient.ChangeUser(command).UserData ?? user;
            CmUserAccess.OnUserChanged(new FullUserDataEventArgs(changed));
            m_Users = null;
            // Roles and access groups list their members.
            m_AccessGroups = null;
            m_Roles = null;
            if (before != null && before.OrgUnit != changed.OrgUnit)
            {
                NotifyUserListUpdated(before.OrgUnit);
                NotifyUserListUpdated(changed.OrgUnit);
            }
            else
            {
                foreach (IUserManagementEditorNotificationTarget target in TargetsOf(changed.OrgUnit))
                    target.EditorNotify_UserChanged(changed.Id);
            }
            return FindUser(changed.Id) ?? changed;
        }

        public void DeleteUsers(IEnumerable<Guid> userIds, UserManagementEditorContext context)
        {
            List<Guid> ids = userIds.ToList();
            List<Guid> orgUnits = ids.Select(FindUser).Where(user => user != null).Select(user => user.OrgUnit).Distinct().ToList();
            var command = new DeleteUserCommand(ids);
            Comment(command, context);
            ServiceClient.DeleteUser(command);
            m_Users = null;
            m_AccessGroups = null;
            m_Roles = null;
            foreach (Guid orgUnitId in orgUnits)
                NotifyUserListUpdated(orgUnitId);
        }

        /// <summary>Retires the users, or makes them active again.</summary>
        public void RetireUsers(IEnumerable<UserData> users, bool retired, UserManagementEditorContext context)
        {
            var command = new BulkChangeUserCommand();
            command.ChangeRetired = true;
            foreach (UserData user in users)
            {
                FullUserData full = GetFullUserData(user.Id);
                full.IsRetired = retired;
                command.AddUser(full);
            }
            ChangeUsers(command, context);
        }

        /// <summary>Stores whether each of the users logs on through LDAP (its logon and signature password's UseLDAP).</summary>
        public void ChangeExcludeFromLDAP(IEnumerable<UserData> users, UserManagementEditorContext context)
        {
            var command = new BulkChangeUserCommand();
            command.ChangeLogonPasswordUseLDAP = true;
            command.ChangeSignaturePasswordUseLDAP = true;
            foreach (UserData user in users)
            {
                FullUserData full = GetFullUserData(user.Id);
                full.LogonPassword.UseLDAP = user.LogonPassword.UseLDAP;
                full.SignaturePassword.UseLDAP = user.SignaturePassword.UseLDAP;
                command.AddUser(full);
            }
            ChangeUsers(command, context);
        }

        private void ChangeUsers(BulkChangeUserCommand command, UserManagementEditorContext context)
        {
            if (command.Users == null || !command.Users.Any())
                return;
            Comment(command, context);
            ServiceClient.BulkChangeUser(command);
            m_Users = null;
            foreach (Guid orgUnitId in command.Users.Select(user => user.OrgUnit).Distinct())
                NotifyUserListUpdated(orgUnitId);
        }

        /// <summary>How many users log on with one of the roles by default.</summary>
        public int CountUsersHavingOneOfRolesAsDefaultLogonRole(IEnumerable<Guid> roleIds)
        {
            var roles = new HashSet<Guid>(roleIds);
            return Users.Count(user => roles.Contains(user.DefaultLogonRole));
        }

        private void NotifyUserListUpdated(Guid orgUnitId)
        {
            foreach (IUserManagementEditorNotificationTarget target in TargetsOf(orgUnitId))
                target.EditorNotify_UserListUpdated();
        }

        #endregion

        #region Access groups and roles

        private void ReadAccessGroupsAndRoles()
        {
            IEnumerable<AccessGroup> groups;
            IEnumerable<Role> roles;
            CmUserAccess.GetAllAccessGroupsAndRoles(null, out groups, out roles);
            m_AccessGroups = new List<AccessGroup>(groups ?? Enumerable.Empty<AccessGroup>());
            m_Roles = new List<Role>(roles ?? Enumerable.Empty<Role>());
        }

        public IEnumerable<AccessGroup> AccessGroupList
        {
            get
            {
                if (m_AccessGroups == null)
                    ReadAccessGroupsAndRoles();
                return m_AccessGroups;
            }
        }

        public IEnumerable<Role> RoleList
        {
            get
            {
                if (m_Roles == null)
                    ReadAccessGroupsAndRoles();
                return m_Roles;
            }
        }

        public IEnumerable<AccessGroup> GetAccessGroupListOfOrgUnit(Guid orgUnitId)
        {
            return AccessGroupList.Where(group => group.OrgUnit == orgUnitId).ToList();
        }

        public IEnumerable<Role> GetRoleListOfOrgUnit(Guid orgUnitId)
        {
            return RoleList.Where(role => role.OrgUnit == orgUnitId).ToList();
        }

        public AccessGroup FindAccessGroup(Guid groupId)
        {
            return AccessGroupList.FirstOrDefault(group => group.Id == groupId);
        }

        public Role FindRole(Guid roleId)
        {
            return RoleList.FirstOrDefault(role => role.Id == roleId);
        }

        public IEnumerable<AccessGroupMemberList> GetAccessGroupMembers(IEnumerable<AccessGroup> groups)
        {
            List<Guid> ids = groups.Select(group => group.Id).ToList();
            if (ids.Count == 0)
                return new List<AccessGroupMemberList>();
            return CmUserAccess.GetAccessGroupMembers(ids);
        }

        public AccessGroupMemberList GetAccessGroupMembers(Guid groupId)
        {
            return CmUserAccess.GetAccessGroupMembers(groupId);
        }

        public IEnumerable<RoleMemberList> GetRoleMembers(IEnumerable<Role> roles)
        {
            List<Guid> ids = roles.Select(role => role.Id).ToList();
            if (ids.Count == 0)
                return new List<RoleMemberList>();
            return CmUserAccess.GetRoleMembers(ids);
        }

        public RoleMemberList GetRoleMembers(Guid roleId)
        {
            return CmUserAccess.GetRoleMembers(roleId);
        }

        /// <summary>Fills the lists with every user (full data), access group and role of the user database.</summary>
        public void GetAllUsersRolesAndAccessGroups(List<FullUserData> users, List<AccessGroup> accessGroups, List<Role> roles)
        {
            List<Guid> ids = Users.Select(user => user.Id).ToList();
            if (ids.Count > 0)
                users.AddRange(CmUserAccess.GetFullUserData(ids));
            accessGroups.AddRange(AccessGroupList);
            roles.AddRange(RoleList);
        }

        /// <summary>Creates the access group with its first members.</summary>
        public void CreateAccessGroup(AccessGroup group, IEnumerable<Guid> members, UserManagementEditorContext context)
        {
            var command = new CreateAccessGroupCommand { AccessGroup = group, Members = members };
            Comment(command, context);
            ServiceClient.CreateAccessGroup(command);
            m_AccessGroups = null;
            m_Users = null;
            foreach (IUserManagementEditorNotificationTarget target in TargetsOf(group.OrgUnit))
                target.EditorNotify_AccessGroupListUpdated();
        }

        public void ChangeAccessGroup(AccessGroup group, AccessGroupMemberList removeMembers, AccessGroupMemberList addMembers,
            UserManagementEditorContext context)
        {
            AccessGroup before = FindAccessGroup(group.Id);
            var command = new ManageAccessGroupsCommand { Change = new[] { group } };
            if (removeMembers != null)
                command.RemoveMembers = new[] { removeMembers };
            if (addMembers != null)
                command.AddMembers = new[] { addMembers };
            Comment(command, context);
            ServiceClient.ManageAccessGroups(command);
            m_AccessGroups = null;
            if (before != null && before.OrgUnit != group.OrgUnit)
            {
                foreach (IUserManagementEditorNotificationTarget target in TargetsOf(before.OrgUnit).Concat(TargetsOf(group.OrgUnit)))
                    target.EditorNotify_AccessGroupListUpdated();
            }
            else
            {
                foreach (IUserManagementEditorNotificationTarget target in TargetsOf(group.OrgUnit))
                    target.EditorNotify_AccessGroupChanged(group.Id);
            }
        }

        public void DeleteAccessGroups(IEnumerable<Guid> groupIds, UserManagementEditorContext context)
        {
            List<Guid> ids = groupIds.ToList();
            List<Guid> orgUnits = ids.Select(FindAccessGroup).Where(group => group != null).Select(group => group.OrgUnit).Distinct().ToList();
            var command = new ManageAccessGroupsCommand { Delete = ids };
            Comment(command, context);
            ServiceClient.ManageAccessGroups(command);
            m_AccessGroups = null;
            foreach (IUserManagementEditorNotificationTarget target in orgUnits.SelectMany(TargetsOf))
                target.EditorNotify_AccessGroupListUpdated();
        }

        /// <summary>Creates the role with its first members.</summary>
        public void CreateRole(Role role, IEnumerable<Guid> members, UserManagementEditorContext context)
        {
            var command = new CreateRoleCommand { Role = role, Members = members };
            Comment(command, context);
            ServiceClient.CreateRole(command);
            m_Roles = null;
            m_Users = null;
            foreach (IUserManagementEditorNotificationTarget target in TargetsOf(role.OrgUnit))
                target.EditorNotify_RoleListUpdated();
        }

        public void ChangeRole(Role role, RoleMemberList addMembers, RoleMemberList removeMembers, UserManagementEditorContext context)
        {
            Role before = FindRole(role.Id);
            var command = new ManageRolesCommand { Change = new[] { role } };
            if (addMembers != null)
                command.AddMembers = new[] { addMembers };
            if (removeMembers != null)
                command.RemoveMembers = new[] { removeMembers };
            Comment(command, context);
            ServiceClient.ManageRoles(command);
            m_Roles = null;
            m_Users = null;
            if (before != null && before.OrgUnit != role.OrgUnit)
            {
                foreach (IUserManagementEditorNotificationTarget target in TargetsOf(before.OrgUnit).Concat(TargetsOf(role.OrgUnit)))
                    target.EditorNotify_RoleListUpdated();
            }
            else
            {
                foreach (IUserManagementEditorNotificationTarget target in TargetsOf(role.OrgUnit))
                    target.EditorNotify_RoleChanged(role.Id);
            }
        }

        public void DeleteRoles(IEnumerable<Guid> roleIds, UserManagementEditorContext context)
        {
            List<Guid> ids = roleIds.ToList();
            List<Guid> orgUnits = ids.Select(FindRole).Where(role => role != null).Select(role => role.OrgUnit).Distinct().ToList();
            var command = new ManageRolesCommand { Delete = ids };
            Comment(command, context);
            ServiceClient.ManageRoles(command);
            m_Roles = null;
            m_Users = null;
            foreach (IUserManagementEditorNotificationTarget target in orgUnits.SelectMany(TargetsOf))
                target.EditorNotify_RoleListUpdated();
        }

        #endregion

        #region Policies

        /// <summary>The org unit's own user database policies (an empty set where it has none).</summary>
        public UserDatabasePolicies GetUserDatabasePolicies(Guid orgUnitId)
        {
            UserDatabasePolicies policies;
            if (!m_UserDatabasePolicies.TryGetValue(orgUnitId, out policies))
            {
                policies = CmUserAccess.GetUserDatabasePolicies(orgUnitId) ?? new UserDatabasePolicies();
                m_UserDatabasePolicies[orgUnitId] = policies;
            }
            return policies;
        }

        public UserDatabasePolicies UserDatabasePoliciesOfCommonOrgUnit
        {
            get { return GetUserDatabasePolicies(OrgUnit.CommonOrgUnit.Id); }
        }

        /// <summary>The policies that hold for the org unit: the common org unit's, overridden by the org unit's own.</summary>
        public UserDatabasePolicies GetActiveUserDatabasePolicies(Guid orgUnitId)
        {
            if (orgUnitId == OrgUnit.CommonOrgUnit.Id || !AreOrgUnitPoliciesSupported)
                return UserDatabasePoliciesOfCommonOrgUnit;
            return new UserDatabasePolicies(UserDatabasePoliciesOfCommonOrgUnit, GetUserDatabasePolicies(orgUnitId));
        }

        public void SetUserDatabasePolicies(Guid orgUnitId, UserDatabasePolicies policies, UserManagementEditorContext context)
        {
            if (policies == null)
                throw new ArgumentNullException("policies");
            ChangePoliciesCommand command = AreOrgUnitPoliciesSupported
                ? new ChangePoliciesCommand(orgUnitId, policies.PoliciesSet)
                : new ChangePoliciesCommand(new Mivotor.Chromeleon.Common.UserManagement.Data.Policies(policies.PoliciesSet));
            Comment(command, context);
            ServiceClient.ChangePolicies(command);
            m_UserDatabasePolicies.Remove(orgUnitId);
        }

        /// <summary>The org unit's global policies (an empty set where it has none).</summary>
        public GlobalPolicies GetGlobalPolicies(Guid orgUnitId)
        {
            GlobalPolicies policies;
            if (!m_GlobalPolicies.TryGetValue(orgUnitId, out policies))
            {
                policies = CmUserAccess.GetGlobalPolicies(orgUnitId) ?? new GlobalPolicies();
                m_GlobalPolicies[orgUnitId] = policies;
            }
            return policies;
        }

        public GlobalPolicies GlobalPoliciesOfCommonOrgUnit
        {
            get { return GetGlobalPolicies(OrgUnit.CommonOrgUnit.Id); }
        }

        public void SetGlobalPolicies(Guid orgUnitId, GlobalPolicies policies, IEnumerable<PrivilegedAction> changePrivilegedActions,
            IEnumerable<string> deletePrivilegedActions, PoliciesSet changePrivilegedActionsSettings, UserManagementEditorContext context)
        {
            GlobalPolicies before = GetGlobalPolicies(orgUnitId);
            var command = new SetGlobalPoliciesCommand();
            if (AreOrgUnitPoliciesSupported)
            {
                command.OrgUnitId = orgUnitId;
                command.Policies = policies;
                command.ChangePrivilegedActions = changePrivilegedActions;
                command.DeletePrivilegedActions = deletePrivilegedActions;
                command.ChangePrivilegedActionSettings = changePrivilegedActionsSettings;
            }
            else
            {
                if (orgUnitId != OrgUnit.CommonOrgUnit.Id)
                    return;
                command.SecurityPolicies = new SecurityPolicies(policies.PoliciesSet);
                command.ReportingPolicies = new ReportingPolicies(policies.PoliciesSet);
                command.InstrumentPolicies = new InstrumentPolicies(policies.PoliciesSet);
                command.ProcessingPolicies = new ProcessingPolicies(policies.PoliciesSet);
                command.NetworkPolicies = new NetworkPolicies(policies.PoliciesSet);
            }
            Comment(command, context);
            ServiceClient.SetGlobalPolicies(command);
            InvalidateGlobalPolicies(orgUnitId);
            InvalidatePrivilegedActions(orgUnitId);

            // The nodes that show the policies, or depend on the user and org unit modes of the
            // common org unit, are told.
            AdminConsoleNotifier notifier = AdminConsoleServices.GetService<AdminConsoleNotifier>();
            notifier.DoNotify(this, new AdminConsoleNotifierEventArgs(orgUnitId, AdminConsoleNotifierEventIds.NOTIFYID_GLOBAL_POLICIES_CHANGED));
            if (orgUnitId != OrgUnit.CommonOrgUnit.Id)
                return;
            if (before.UserModeEnabled != policies.UserModeEnabled)
                notifier.DoNotify(this, new AdminConsoleNotifierEventArgs(orgUnitId, AdminConsoleNotifierEventIds.NOTIFYID_USER_MODE_CHANGED, policies.UserModeEnabled));
            if (before.OrgUnitsEnabled != policies.OrgUnitsEnabled)
            {
                m_OrgUnits = null;
                notifier.DoNotify(this, new AdminConsoleNotifierEventArgs(orgUnitId, AdminConsoleNotifierEventIds.NOTIFYID_ORG_UNIT_MODE_CHANGED, policies.OrgUnitsEnabled));
            }
        }

        public void InvalidateGlobalPolicies(Guid orgUnitId)
        {
            m_GlobalPolicies.Remove(orgUnitId);
        }

        #endregion

        #region Privileged actions

        private void ReadPrivilegedActions(Guid orgUnitId)
        {
            var command = new ManagePrivilegedActionsCommand
            {
                WantPrivilegedActions = new[] { orgUnitId },
                WantPrivilegedActionSettings = new[] { orgUnitId },
            };
            ManagePrivilegedActionsResult result = ServiceClient.ManagePrivilegedActions(command);
            List<PrivilegedAction> actions;
            PoliciesSet settings;
            result.PrivilegedActions.TryGetValue(orgUnitId, out actions);
            result.PrivilegedActionSettings.TryGetValue(orgUnitId, out settings);
            m_PrivilegedActions[orgUnitId] = actions ?? new List<PrivilegedAction>();
            m_PrivilegedActionSettings[orgUnitId] = new PrivilegedActionsSettings(settings ?? new PoliciesSet());
        }

        /// <summary>The privileged actions the org unit sets (none where the server knows none).</summary>
        public IEnumerable<PrivilegedAction> GetPrivilegedActions(Guid orgUnitId)
        {
            if (!ArePrivilegedActionsSupported)
                return new List<PrivilegedAction>();
            if (!m_PrivilegedActions.ContainsKey(orgUnitId))
                ReadPrivilegedActions(orgUnitId);
            return m_PrivilegedActions[orgUnitId];
        }

        public PrivilegedActionsSettings GetPrivilegedActionSettings(Guid orgUnitId)
        {
            if (!ArePrivilegedActionsSupported)
                return new PrivilegedActionsSettings();
            if (!m_PrivilegedActionSettings.ContainsKey(orgUnitId))
                ReadPrivilegedActions(orgUnitId);
            return m_PrivilegedActionSettings[orgUnitId];
        }

        public PrivilegedAction FindPrivilegedAction(Guid orgUnitId, string actionId)
        {
            return GetPrivilegedActions(orgUnitId).FirstOrDefault(action => action.Id == actionId);
        }

        public void InvalidatePrivilegedActions(Guid orgUnitId)
        {
            m_PrivilegedActions.Remove(orgUnitId);
            m_PrivilegedActionSettings.Remove(orgUnitId);
        }

        #endregion

        #region Tags

        public IEnumerable<Tag> GetTagsOfOrgUnit(Guid orgUnitId)
        {
            return CmUserAccess.GetTags(orgUnitId, TagCategoryId.TAG_CATEGORY_EWORKFLOW);
        }

        public void CreateTag(Guid orgUnitId, Tag tag, UserManagementEditorContext context)
        {
            var category = new TagCategoryId(orgUnitId, TagCategoryId.TAG_CATEGORY_EWORKFLOW);
            var command = new ManageTagsCommand { WantTags = new[] { category } };
            command.AddOrUpdateTag(category, tag);
            Comment(command, context);
            ServiceClient.ManageTags(command);
        }

        /// <summary>Removes the tags, each of the org unit it is paired with.</summary>
        public void RemoveTags(IEnumerable<Tuple<Guid, Tag>> tags, UserManagementEditorContext context)
        {
            var command = new ManageTagsCommand();
            var categories = new List<TagCategoryId>();
            foreach (Tuple<Guid, Tag> tag in tags)
            {
                var category = new TagCategoryId(tag.Item1, TagCategoryId.TAG_CATEGORY_EWORKFLOW);
                if (!categories.Contains(category))
                    categories.Add(category);
                command.DeleteTag(category, tag.Item2.Name);
            }
            command.WantTags = categories;
            Comment(command, context);
            ServiceClient.ManageTags(command);
        }

        #endregion

        #region Notifications

        /// <summary>Registers a node that is told of the changes the editor makes in the org unit.</summary>
        public void RegisterUserManagementEditorNotificationTarget(Guid orgUnitId, IUserManagementEditorNotificationTarget target)
        {
            List<IUserManagementEditorNotificationTarget> targets;
            if (!m_NotificationTargets.TryGetValue(orgUnitId, out targets))
            {
                targets = new List<IUserManagementEditorNotificationTarget>();
                m_NotificationTargets[orgUnitId] = targets;
            }
            if (!targets.Contains(target))
                targets.Add(target);
        }

        private IEnumerable<IUserManagementEditorNotificationTarget> TargetsOf(Guid orgUnitId)
        {
            List<IUserManagementEditorNotificationTarget> targets;
            if (!m_NotificationTargets.TryGetValue(orgUnitId, out targets))
                return Enumerable.Empty<IUserManagementEditorNotificationTarget>();
            return targets.ToList();
        }

        private IEnumerable<IUserManagementEditorNotificationTarget> AllTargets()
        {
            return m_NotificationTargets.Values.SelectMany(targets => targets).ToList();
        }

        #endregion

        private static void Comment(CmUserCommandBase command, UserManagementEditorContext context)
        {
            if (context != null)
                command.UserComment = context.UserComment;
        }
    }
}
