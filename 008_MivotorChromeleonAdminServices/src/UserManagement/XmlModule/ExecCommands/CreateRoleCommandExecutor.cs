/*
 * Creates a new role, optionally as a clone of an existing one, and adds the requested users as
 * members. Execute checks that the role is present, its name is unused, its id is unused or
 * generated, and that the org unit, member ids and any clone source are valid. It then checks the
 * logged-on user's admin rights; none of these steps changes data. After that it adds the role and
 * its visible members, marks the affected org units dirty and writes an audit record. The new
 * role, the cloned role and the affected org units are kept in fields that CreateAuditTrail reads,
 * so it runs only at the end of Execute.
 */
namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
    using Mivotor.Chromeleon.Common.UserManagement.Commands;
    using Mivotor.Chromeleon.Common.UserManagement.Core;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Serialization.Implementation;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Executes one CreateRoleCommand. The fields below are filled by Execute and read by
    /// CreateAuditTrail.
    /// </summary>
    internal class CreateRoleCommandExecutor
    {
        private XmlCmUserModule m_Module;
        private CreateRoleCommand m_Command;
        private CreateRoleResult m_Result;
        /// <summary>
        /// Used as a set of org unit ids; the value 1 carries no meaning.
        /// </summary>
        private Dictionary<Guid, int> m_AffectedOrgUnits;
        private Dictionary<Guid, FullUserData> m_AddedMembers;
        private Role m_NewRole;
        private Role m_ClonedRole;

        public CreateRoleCommandExecutor(
            XmlCmUserModule module,
            CreateRoleCommand command)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            m_Module = module;
            m_Command = command;
            m_Result = new CreateRoleResult();
        }

        public XmlCmUserModule Module
        {
            get { return m_Module; }
        }
        public CreateRoleCommand Command
        {
            get { return m_Command; }
        }
        public CreateRoleResult Result
        {
            get { return m_Result; }
        }

        /// <summary>
        /// Returns an empty string when the user or role is null. Otherwise it returns the member
        /// or not-member text.
        /// </summary>
        private static string GetRoleMemberState(FullUserData user, Role role)
        {
            if (user == null || role == null)
            {
                return string.Empty;
            }

            var state = user.IsRoleMember(role.Id)
                ? UserManagementResources.AUDIT_TRAIL_ROLE_MEMBER_STATE_MEMBER
                : UserManagementResources.AUDIT_TRAIL_ROLE_MEMBER_STATE_NOT_MEMBER;

            // The default-role note is added whether or not the user is a member. For example, a
            // member whose default logon role is this role gets the member text, a comma, then the
            // default-role text.
            if (user.DefaultLogonRole == role.Id)
            {
                state += ", "
                    + UserManagementResources.AUDIT_TRAIL_ROLE_MEMBER_STATE_DEFAULT_ROLE;
            }

            return state;
        }

        /// <summary>
        /// Builds a before/after record. The original side is filled only when cloning, with the
        /// source role written under the new role's name and id.
        /// </summary>
        private void CreateAuditTrail()
        {
            var atRecord = Module.CreateAuditTrailRecordFromCommand(Command, null);

            //
            // For Role
            //
            atRecord.AffectedObject = m_NewRole.Name;
            atRecord.Operation = m_ClonedRole != null ? "ClonedRole" : "CreatedRole";

            var oldWriter = new CmUnifiedDataWriter();
            ICmFormattedSerializationTarget oldMain = null;
            ICmFormattedSerializationTarget oldMembers = null;

            var objIdString = m_NewRole.Id.ToString();

            var newWriter = new CmUnifiedDataWriter();
            var newMain = newWriter.Target.AddSubObjectNotLocalizable(
                m_NewRole.Name,
                typeof(Role).Name,
                objIdString);

            var newMembers = newMain.AddSubObject(
                "RoleMembers",
                typeof(IEnumerable<string>).Name,
                objIdString);

            var nameResolver = Module.CreateDefaultNameResolver();

            m_NewRole.WriteTo(newMain, nameResolver);
            // When cloning, the new version also records the source role's name.
            if (m_ClonedRole != null)
            {
                newMain.WriteProperty("ClonedRoleName", m_ClonedRole.Name);

                oldMain = oldWriter.Target.AddSubObjectNotLocalizable(
                    m_NewRole.Name,
                    typeof(Role).Name,
                    objIdString);

                oldMembers = oldMain.AddSubObject(
                    "RoleMembers",
                    typeof(Role).Name,
                    objIdString);

                m_ClonedRole.WriteTo(oldMain, nameResolver);
            }

            bool find;
            string oldState, newState;
            // Users of either the new role or the cloned role are listed, each with its state for
            // the new side and, when cloning, for the old side.
            foreach (FullUserData u in Module.Users)
            {
                find = u.IsRoleMember(m_NewRole.Id);
                if (!find && m_ClonedRole != null)
                {
                    find = u.IsRoleMember(m_ClonedRole.Id);
                }

                if (find)
                {
                    newState = GetRoleMemberState(u, m_NewRole);
                    newMembers.WritePropertyNotLocalizable(u.Name, newState);
                    if (oldMembers != null)
                    {
                        oldState = GetRoleMemberState(u, m_ClonedRole);
                        oldMembers.WritePropertyNotLocalizable(u.Name, oldState);
                    }
                }
            }

            atRecord.SetDetails(new DetailsPair()
            {
                OriginalVersion = oldWriter.RootNode,
                ChangedVersion = newWriter.RootNode
            });
            // The record is filed under every org unit in the affected set, matching the org units
            // marked dirty.
            Module.AddAuditTrail(m_AffectedOrgUnits.Keys, "User Manager", atRecord);
        }

        /// <summary>
        /// Throws unless the logged-on user may create this role; full admin rights return before
        /// any other check.
        /// </summary>
        private void CheckUserManagementAccessRights()
        {
            AdminAccessCheck.CheckLoggedOnUserIsAdmin(Module, Command);

            var logonUserAdminRights =
                Module.FindOrCreateUserAdminRights(Command.LoggedOnUser);
            if (logonUserAdminRights.FullAdminRights)
            {
                return;
            }

            var logonRights = new EffectiveUserAdminRights(logonUserAdminRights);

            // ManageRoles comes from the effective rights, while the assignment flags below come
            // from the raw rights object.
            if (!logonRights.ManageRoles)
            {
                throw UserManagementAdminAccessDeniedException.CannotManageRoles();
            }

            // Members need unrestricted role assignment. For example, AssignRoles true with
            // RestrictAssignableRoles true and any member throws.
            if (Command.Members != null && Command.Members.Any())
            {
                if (!logonUserAdminRights.AssignRoles
                    || logonUserAdminRights.RestrictAssignableRoles)
                {
                    throw UserManagementAdminAccessDeniedException.CannotCreateNewRoleWithMembers();
                }
            }

            // A logon role that assigns access groups on logon also needs unrestricted access
            // group assignment. Command.Role is known to be non-null here because Execute has
            // already checked it.
            if (Command.Role.IsLogonRole && Command.Role.AssignAccessGroupsOnLogon)
            {
                if (!logonUserAdminRights.AssignAccessGroups
                    || logonUserAdminRights.RestrictAssignableAccessGroups)
                {
                    throw UserManagementAdminAccessDeniedException.CannotCreateNewRoleWithAccessGroups();
                }
            }
        }

        public void Execute()
        {
            m_NewRole = Command.Role;
            var members = Command.Members;
            var cloneRole = Command.CloneRole;

            if (m_NewRole == null)
            {
                throw new UserManagementException(
                    UserManagementResources.ERR_INVALID_ROLE,
                    UserManagementResult.RoleInvalid);
            }

            // The name is checked before the id, so a request with both a duplicate name and a
            // duplicate id reports the name.
            if (Module.FindRole(m_NewRole.Name) != null)
            {
                throw new UserManagementException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        UserManagementResources.ERR_DUPLICATE_ROLE_NAME_1,
                        m_NewRole.Name),
                    UserManagementResult.RoleDuplicateName);
            }

            // An empty id is replaced on the command's role object itself, so the caller sees the
            // generated id.
            if (m_NewRole.Id == Guid.Empty)
            {
                // Create a non-empty Guid as id
                m_NewRole.Id = Guid.NewGuid();
            }
            else if (Module.FindRole(m_NewRole.Id) != null)
            {
                // A duplicate id reports RoleDuplicateName, the same result code as a duplicate
                // name, with a different message.
                throw new UserManagementException(
                    UserManagementResources.ERR_DUPLICATE_OBJECT_ID,
                    UserManagementResult.RoleDuplicateName);
            }

            Module.CheckValidOrgUnitId(m_NewRole.OrgUnit);

            // A null member list is treated as empty, so later steps need no null handling.
            if (members == null)
            {
                members = new List<Guid>();
            }
            Module.CheckValidUserIds(members);

            m_ClonedRole = null;
            if (cloneRole != Guid.Empty)
            {
                m_ClonedRole = Module.FindRole(cloneRole);
                if (m_ClonedRole == null)
                {
                    throw new UserManagementException(
                        UserManagementResources.ERR_MISSING_CLONE_ROLE,
                        UserManagementResult.RoleInvalid);
                }
            }

            // The rights check runs after validation, so invalid input is reported first and
            // nothing has been added yet.
            CheckUserManagementAccessRights();

            Module.AddRole(m_NewRole);

            m_AffectedOrgUnits = new Dictionary<Guid, int>();
            // The role's own org unit is always affected, even with no members.
            m_AffectedOrgUnits[m_NewRole.OrgUnit] = 1;

            // Add members
            m_AddedMembers = new Dictionary<Guid, FullUserData>();
            FullUserData user;
            // Unknown ids, users not visible for the role's org unit and users already in the role
            // are skipped. A repeated id is stored once in m_AddedMembers because the dictionary
            // is keyed by user id.
            foreach (Guid userId in members)
            {
                user = Module.FindUser(userId);
                if (user != null
                    && Module.IsUserVisibleForOrgUnit(m_NewRole.OrgUnit, user)
                    && !user.IsRoleMember(m_NewRole.Id))
                {
                    m_AddedMembers[user.Id] = user;
                    user.AddRole(m_NewRole.Id);
                    // The member's own org unit is affected too, since that user's data has
                    // changed.
                    m_AffectedOrgUnits[user.OrgUnit] = 1;
                }
            }

            foreach (var orgUnitId in m_AffectedOrgUnits.Keys)
            {
                Module.MarkOrgUnitDataAsDirty(orgUnitId);
            }

            // The audit trail comes last so the member states it reads include the roles just
            // added.
            CreateAuditTrail();
        }
    }
}
