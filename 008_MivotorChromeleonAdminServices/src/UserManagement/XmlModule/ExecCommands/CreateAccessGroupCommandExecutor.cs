/*
 * Creates a new access group, optionally as a clone of an existing one, and adds the requested
 * users as members. Execute first validates everything: the group is present, its name is unused,
 * its id is unused or generated, its org unit and the member ids are valid, and any clone source
 * exists. It then checks the logged-on user's admin rights; none of these steps changes data. Only
 * after that does it add the group and its members and mark the affected org units dirty. Execute
 * stores the new group, the cloned group and the affected org units in fields, and
 * CreateAuditTrail reads them, so it is called last.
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
    /// Executes one CreateAccessGroupCommand. The fields below are filled by Execute and are not
    /// valid before it runs.
    /// </summary>
    internal class CreateAccessGroupCommandExecutor
    {
        private XmlCmUserModule m_Module;
        private CreateAccessGroupCommand m_Command;
        private CreateAccessGroupResult m_Result;
        /// <summary>
        /// Used as a set of org unit ids; the int value is always 1 and carries no meaning.
        /// </summary>
        private Dictionary<Guid, int> m_AffectedOrgUnits;
        private Dictionary<Guid, FullUserData> m_AddedMembers;
        private AccessGroup m_NewAccessGroup;
        private AccessGroup m_ClonedAccessGroup;

        public CreateAccessGroupCommandExecutor(
            XmlCmUserModule module,
            CreateAccessGroupCommand command)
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
            m_Result = new CreateAccessGroupResult();
        }

        public XmlCmUserModule Module
        {
            get { return m_Module; }
        }
        public CreateAccessGroupCommand Command
        {
            get { return m_Command; }
        }
        public CreateAccessGroupResult Result
        {
            get { return m_Result; }
        }

        /// <summary>
        /// Returns the localized member or not-member text, or an empty string when the user or
        /// group is null.
        /// </summary>
        private static string GetAccessGroupMemberState(FullUserData user, AccessGroup group)
        {
            if (user == null || group == null)
            {
                return string.Empty;
            }

            var state = user.IsAccessGroupMember(group.Id)
                ? UserManagementResources.AUDIT_TRAIL_ACCESS_GROUP_MEMBER_STATE_MEMBER
                : UserManagementResources.AUDIT_TRAIL_ACCESS_GROUP_MEMBER_STATE_NOT_MEMBER;

            return state;
        }

        /// <summary>
        /// Builds a before/after record. The original side stays empty unless a group was cloned,
        /// in which case it holds the source group written under the new group's name and id.
        /// </summary>
        private void CreateAuditTrail()
        {
            var atRecord = Module.CreateAuditTrailRecordFromCommand(Command, null);

            //
            // For Access Group
            //
            atRecord.AffectedObject = m_NewAccessGroup.Name;
            atRecord.Operation = m_ClonedAccessGroup != null ? "ClonedAccessGroup" : "CreatedAccessGroup";

            var oldWriter = new CmUnifiedDataWriter();
            ICmFormattedSerializationTarget oldMain = null;
            ICmFormattedSerializationTarget oldMembers = null;

            // The same id string identifies both the main object and its members sub-object, tying
            // the two together.
            var objIdString = m_NewAccessGroup.Id.ToString();

            var newWriter = new CmUnifiedDataWriter();
            var newMain = newWriter.Target.AddSubObjectNotLocalizable(
                m_NewAccessGroup.Name,
                typeof(AccessGroup).Name,
                objIdString);

            var newMembers = newMain.AddSubObject(
                "AccessGroupMembers",
                typeof(IEnumerable<string>).Name,
                objIdString);

            var nameResolver = Module.CreateDefaultNameResolver();

            m_NewAccessGroup.WriteTo(newMain, nameResolver);
            // When cloning, the new version also records the source group's name.
            if (m_ClonedAccessGroup != null)
            {
                newMain.WriteProperty("ClonedAccessGroupName", m_ClonedAccessGroup.Name);

                oldMain = oldWriter.Target.AddSubObjectNotLocalizable(
                    m_NewAccessGroup.Name,
                    typeof(AccessGroup).Name,
                    m_NewAccessGroup.Id.ToString());

                oldMembers = oldMain.AddSubObject(
                    "AccessGroupMembers",
                    typeof(AccessGroup).Name,
                    m_NewAccessGroup.Id.ToString());

                m_ClonedAccessGroup.WriteTo(oldMain, nameResolver);
            }

            bool find;
            string oldState, newState;
            // A user is listed if it belongs to the new group or the cloned group. For example, a
            // member of the source group that was not added gets the not-member text on the new
            // side and the member text on the old side.
            foreach (FullUserData u in Module.Users)
            {
                find = u.IsAccessGroupMember(m_NewAccessGroup.Id);
                if (!find && m_ClonedAccessGroup != null)
                {
                    find = u.IsAccessGroupMember(m_ClonedAccessGroup.Id);
                }

                if (find)
                {
                    newState = GetAccessGroupMemberState(u, m_NewAccessGroup);
                    newMembers.WritePropertyNotLocalizable(u.Name, newState);
                    if (oldMembers != null)
                    {
                        oldState = GetAccessGroupMemberState(u, m_ClonedAccessGroup);
                        oldMembers.WritePropertyNotLocalizable(u.Name, oldState);
                    }
                }
            }

            atRecord.SetDetails(new DetailsPair()
            {
                OriginalVersion = oldWriter.RootNode,
                ChangedVersion = newWriter.RootNode
            });
            // The record is filed under every affected org unit, so each org unit whose data was
            // marked dirty also gets the audit entry.
            Module.AddAuditTrail(m_AffectedOrgUnits.Keys, "User Manager", atRecord);
        }

        /// <summary>
        /// Throws unless the logged-on user may create this group; full admin rights skip every
        /// further check.
        /// </summary>
        private void CheckUserManagementAccessRights()
        {
            AdminAccessCheck.CheckLoggedOnUserIsAdmin(Module, Command);

            var logonUserAdminRights
                = Module.FindOrCreateUserAdminRights(Command.LoggedOnUser);
            if (logonUserAdminRights.FullAdminRights)
            {
                return;
            }

            var logonRights = new EffectiveUserAdminRights(logonUserAdminRights);

            // ManageAccessGroups is read from the effective rights, while the assignment flags
            // below are read from the raw rights object.
            if (!logonRights.ManageAccessGroups)
            {
                throw UserManagementAdminAccessDeniedException.CannotManageAccessGroups();
            }
            // Members need unrestricted assignment rights. For example, AssignAccessGroups true
            // with RestrictAssignableAccessGroups true and one member still throws.
            if (Command.Members != null && Command.Members.Any())
            {
                if (!logonUserAdminRights.AssignAccessGroups
                    || logonUserAdminRights.RestrictAssignableAccessGroups)
                {
                    throw UserManagementAdminAccessDeniedException.CannotCreateNewAccessGroupWithMembers();
                }
            }
        }

        public void Execute()
        {
            m_NewAccessGroup = Command.AccessGroup;
            var members = Command.Members;
            var cloneGroup = Command.CloneAccessGroup;

            if (m_NewAccessGroup == null)
            {
                throw new UserManagementException(
                    UserManagementResources.ERR_INVALID_ACCESS_GROUP,
                    UserManagementResult.AccessGroupInvalid);
            }

            // The name is checked before the id, so a request with both a duplicate name and a
            // duplicate id reports the name.
            if (Module.FindAccessGroup(m_NewAccessGroup.Name) != null)
            {
                throw new UserManagementException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        UserManagementResources.ERR_DUPLICATE_ACCESS_GROUP_NAME_1,
                        m_NewAccessGroup.Name),
                    UserManagementResult.AccessGroupDuplicateName);
            }

            // An empty id is replaced in place on the command's group object, so the caller's
            // object carries the generated id afterwards.
            if (m_NewAccessGroup.Id == Guid.Empty)
            {
                // Create a non-empty Guid as new id
                m_NewAccessGroup.Id = Guid.NewGuid();
            }
            else if (Module.FindAccessGroup(m_NewAccessGroup.Id) != null)
            {
                // A duplicate id reports the same result code as a duplicate name, with a
                // different message.
                throw new UserManagementException(
                    UserManagementResources.ERR_DUPLICATE_OBJECT_ID,
                    UserManagementResult.AccessGroupDuplicateName);
            }

            Module.CheckValidOrgUnitId(m_NewAccessGroup.OrgUnit);

            // A null member list is treated as empty, so the checks and the loop below need no
            // null handling.
            if (members == null)
            {
                members = new List<Guid>();
            }
            Module.CheckValidUserIds(members);

            m_ClonedAccessGroup = null;
            if (cloneGroup != Guid.Empty)
            {
                m_ClonedAccessGroup = Module.FindAccessGroup(cloneGroup);
                if (m_ClonedAccessGroup == null)
                {
                    throw new UserManagementException(
                        UserManagementResources.ERR_MISSING_CLONE_ACCESS_GROUP,
                        UserManagementResult.AccessGroupInvalid);
                }
            }

            // The rights check runs after validation, so invalid input is reported before access
            // is denied.
            CheckUserManagementAccessRights();

            Module.AddAccessGroup(m_NewAccessGroup);

            m_AffectedOrgUnits = new Dictionary<Guid, int>();
            // The group's own org unit is always affected, even when no member is added.
            m_AffectedOrgUnits[m_NewAccessGroup.OrgUnit] = 1;

            // Add members
            m_AddedMembers = new Dictionary<Guid, FullUserData>();
            FullUserData user;
            // Unknown ids, users not visible for the group's org unit and users who are already
            // members are skipped silently. A repeated id is kept once in m_AddedMembers, because
            // the dictionary key is the user id.
            foreach (Guid userId in members)
            {
                user = Module.FindUser(userId);
                if (user != null
                    && Module.IsUserVisibleForOrgUnit(m_NewAccessGroup.OrgUnit, user)
                    && !user.IsAccessGroupMember(m_NewAccessGroup.Id))
                {
                    m_AddedMembers[user.Id] = user;
                    user.AddAccessGroup(m_NewAccessGroup.Id);
                    // Each added member's own org unit is affected too, since that user's data has
                    // changed.
                    m_AffectedOrgUnits[user.OrgUnit] = 1;
                }
            }

            foreach (var orgUnitId in m_AffectedOrgUnits.Keys)
            {
                Module.MarkOrgUnitDataAsDirty(orgUnitId);
            }

            // The audit trail is written last so that the member states it reads include the
            // memberships just added.
            CreateAuditTrail();
        }
    }
}
