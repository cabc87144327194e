using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    /// <summary>
    /// Module-side implementation of <see cref="CreateRoleCommand"/>.
    /// </summary>
    /// <remarks>
    /// Note that the XML module intentionally provides some proprietary
    /// objects and methods, solely for the purpose of testing, so keep
    /// the XmlCmUserModule public.
    /// </remarks>
    internal class CreateRoleCommandExecutor
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateRoleCommandExecutor(XmlCmUserModule module, CreateRoleCommand command)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            this.m_Module = module;
            this.m_Command = command;
            this.m_Result = new CreateRoleResult();
        }

        /// <summary>
        /// The current module.
        /// </summary>
        public XmlCmUserModule Module
        {
            get { return this.m_Module; }
        }

        /// <summary>
        /// The command being executed.
        /// </summary>
        public CreateRoleCommand Command
        {
            get { return m_Command; }
        }

        /// <summary>
        /// The result of the command. To be returned to the caller.
        /// </summary>
        public CreateRoleResult Result
        {
            get { return this.m_Result; }
        }

        /// <summary>
        /// Determines the membership state of a user with respect
        /// to a role.
        /// </summary>
        private static string GetRoleMemberState(FullUserData user, Role role)
        {
            if (user == null || role == null)
            {
                return String.Empty;
            }

            // Gives the localized member or not-member text for one user and role in the audit
            // trail.
            string state = user.IsRoleMember(role.Id) ?
                UserManagementResources.AUDIT_TRAIL_ROLE_MEMBER_STATE_MEMBER
                            : UserManagementResources.AUDIT_TRAIL_ROLE_MEMBER_STATE_NOT_MEMBER;

            // When this role is the user's default logon role, the state text gets the
            // default-role text appended. Example: "Member, Default role".
            if (user.DefaultLogonRole == role.Id)
            {
                // Translators: ", " separates a list of states.
                state = state + ", " + UserManagementResources.AUDIT_TRAIL_ROLE_MEMBER_STATE_DEFAULT_ROLE;
            }

            return state;
        }

        /// <summary>
        /// Adds an administrative audit trail record.
        /// </summary>
        private void CreateAuditTrail()
        {
            AdminAuditTrailRecord record = this.Module.CreateAuditTrailRecordFromCommand(this.Command, null);

            record.AffectedObject = this.m_NewRole.Name;
            // An empty clone id yields "CreatedRole"; an existing role to clone yields
            // "ClonedRole".
            record.Operation = (this.m_ClonedRole != null) ? "ClonedRole" : "CreatedRole";

            // If no role is cloned, the original version stays an empty document.
            CmUnifiedDataWriter originalWriter = new CmUnifiedDataWriter();
            ICmFormattedSerializationTarget subOriginal = null;
            ICmFormattedSerializationTarget subOriginalMembers = null;

            string newObjectId = this.m_NewRole.Id.ToString();

            CmUnifiedDataWriter changedWriter = new CmUnifiedDataWriter();
            ICmFormattedSerializationTarget subChanged
                = changedWriter.Target.AddSubObjectNotLocalizable(this.m_NewRole.Name,
                                                     typeof(Role).Name,
                                                     newObjectId);

            ICmFormattedSerializationTarget subChangedMembers
                = subChanged.AddSubObject("RoleMembers", typeof(IEnumerable<string>).Name, newObjectId);

            IUserObjectNameResolver resolver =
                new UserObjectNameResolver(this.Module.OrgUnits,
                    this.Module.Users, this.Module.AccessGroups, this.Module.Roles);

            this.m_NewRole.WriteTo(subChanged, resolver);

            if (this.m_ClonedRole != null)
            {
                subChanged.WriteProperty("ClonedRoleName", this.m_ClonedRole.Name);

                // The cloned role is written under the new role's name and id so both versions
                // line up in the details.
                subOriginal = originalWriter.Target.AddSubObjectNotLocalizable(this.m_NewRole.Name,
                                                             typeof(Role).Name,
                                                             newObjectId);
                subOriginalMembers = subOriginal.AddSubObject("RoleMembers", typeof(Role).Name, newObjectId);
                this.m_ClonedRole.WriteTo(subOriginal, resolver);
            }

            bool isMember;

            // Members of the cloned role are listed too, so the details show which users the clone
            // did not take over.
            foreach (FullUserData user in this.Module.Users)
            {
                isMember = user.IsRoleMember(this.m_NewRole.Id);
                if (!isMember && this.m_ClonedRole != null)
                {
                    isMember = user.IsRoleMember(this.m_ClonedRole.Id);
                }

                if (isMember)
                {
                    string changed = GetRoleMemberState(user, this.m_NewRole);
                    subChangedMembers.WritePropertyNotLocalizable(user.Name, changed);

                    if (subOriginalMembers != null)
                    {
                        string original = GetRoleMemberState(user, this.m_ClonedRole);
                        subOriginalMembers.WritePropertyNotLocalizable(user.Name, original);
                    }
                }
            }
            record.SetDetails(new DetailsPair
                                  {
                                      OriginalVersion = originalWriter.RootNode,
                                      ChangedVersion = changedWriter.RootNode
                                  });

            // The record goes to the role's org unit and to each added member's org unit.
            this.Module.AddAuditTrail(this.m_AffectedOrgUnits.Keys, "User Manager", record);
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void Execute()
        {
            this.m_NewRole = this.Command.Role;
            IEnumerable<Guid> members = this.Command.Members;
            Guid cloneId = this.Command.CloneRole;

            // Abort if creation requirements are not met.
            if (this.m_NewRole == null)
            {
                throw new UserManagementException(UserManagementResources.ERR_INVALID_ROLE,
                                                  UserManagementExceptionKind.InvalidRole);
            }
            // Role names must be unique; this is checked before any id is assigned.
            if (this.Module.FindRole(this.m_NewRole.Name) != null)
            {
                throw new UserManagementException(
                    String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_DUPLICATE_ROLE_NAME_1, this.m_NewRole.Name),
                    UserManagementExceptionKind.DuplicateRoleName);
            }
            // An empty id gets a new one assigned; a supplied id must not already belong to an
            // existing role.
            if (this.m_NewRole.Id == Guid.Empty)
            {
                this.m_NewRole.Id = Guid.NewGuid();
            } else if (this.Module.FindRole(this.m_NewRole.Id) != null)
            {
                throw new UserManagementException(UserManagementResources.ERR_DUPLICATE_OBJECT_ID,
                                                  UserManagementExceptionKind.DuplicateRoleName);
            }
            this.Module.CheckValidOrgUnitId(this.m_NewRole.OrgUnit);
            // A null member list becomes empty, so a role can be created without members.
            if (members == null)
            {
                members = new List<Guid>();
            }
            // This also validates each id.
            this.Module.CheckValidUserIds(members);

            // Make sure the clone id denotes an existing role.
            this.m_ClonedRole = null;
            // A non-empty clone id must name an existing role, otherwise the command fails before
            // the role is added. The cloned role only feeds the audit trail; no members are copied
            // from it.
            if (cloneId != Guid.Empty)
            {
                this.m_ClonedRole = this.Module.FindRole(cloneId);
                if (this.m_ClonedRole == null)
                {
                    throw new UserManagementException(UserManagementResources.ERR_MISSING_CLONE_ROLE,
                                                      UserManagementExceptionKind.InvalidAccessGroup);
                }
            }

            // The role is added only after all checks pass, so a failed command leaves no partial
            // role.
            this.Module.AddRole(this.m_NewRole);

            // Collect affected org unit ids.
            this.m_AffectedOrgUnits = new Dictionary<Guid, int>();
            // Used as a set of org unit ids; the value is ignored.
            this.m_AffectedOrgUnits[this.m_NewRole.OrgUnit] = 1;

            // Add all members to the group - if the user exists
            // and is visible for the role's organization unit.
            this.m_AddedMembers = new Dictionary<Guid, FullUserData>();
            FullUserData user;
            foreach (Guid id in members)
            {
                user = this.Module.FindUser(id);
                // Ids of users who are missing, not visible for the role's org unit, or already in
                // the role are skipped without an error.
                if (user != null && this.Module.IsUserVisibleForOrgUnit(this.m_NewRole.OrgUnit, user) &&
                    !user.IsRoleMember(this.m_NewRole.Id))
                {
                    this.m_AddedMembers[user.Id] = user;
                    user.AddRole(this.m_NewRole.Id);
                    this.m_AffectedOrgUnits[user.OrgUnit] = 1;
                }
            }

            foreach (Guid orgUnitId in this.m_AffectedOrgUnits.Keys)
            {
                // Marking the units dirty makes the new role and membership changes get saved.
                this.Module.MarkOrgUnitDataAsDirty(orgUnitId);
            }

            CreateAuditTrail();
        }

        /// <summary>
        /// The data module (not owned).
        /// </summary>
        private XmlCmUserModule m_Module;

        /// <summary>
        /// The command being executed (not owned).
        /// </summary>
        private CreateRoleCommand m_Command;

        /// <summary>
        /// Result data.
        /// </summary>
        private CreateRoleResult m_Result;

        /// <summary>
        /// The new role.
        /// </summary>
        private Role m_NewRole;

        /// <summary>
        /// The ids of the affected organization units.
        /// </summary>
        private Dictionary<Guid, int> m_AffectedOrgUnits;

        /// <summary>
        /// The users that are added to this role.
        /// </summary>
        private Dictionary<Guid, FullUserData> m_AddedMembers;

        /// <summary>
        /// The role that is to be cloned.
        /// </summary>
        private Role m_ClonedRole;
    }
}
