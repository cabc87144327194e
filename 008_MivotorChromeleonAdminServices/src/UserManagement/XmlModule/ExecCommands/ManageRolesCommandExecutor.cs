/*
 * Applies one role-management command to the XML user module: it deletes, creates and changes
 * roles, adds and removes role members, and writes audit trail records. Execute first runs
 * validation and access-rights checks, then runs the delete phase, the create phase and a combined
 * change-and-membership phase in that order, and finally builds the result. At the start of a
 * phase, two shared dictionaries are reset; each phase then uses them to hold snapshots of roles
 * and users taken before they are first modified. The audit methods compare these snapshots with
 * the module's current objects and write each record to every org unit the phase touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;
// ReSharper disable CSharpWarnings::CS1591
namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
    internal class ManageRolesCommandExecutor
    {
        private XmlCmUserModule m_Module = null;
        private ManageRolesCommand m_Command = null;
        private ManageRolesResult m_Result = null;
        /// <summary>
        /// Role snapshots keyed by role id, for the current phase. An entry is added on a role's
        /// first registration and never replaced, so it shows the role as it was before the phase
        /// first touched it.
        /// </summary>
        private Dictionary<Guid, Role> m_OriginalRoles = null;
        /// <summary>
        /// User snapshots keyed by user id, for the current phase. They are registered before a
        /// user's membership or default logon role is changed. Like the role snapshots, the first
        /// registration wins, so each entry holds the user's state from before the phase.
        /// </summary>
        private Dictionary<Guid, FullUserData> m_AffectedUsers = null;

        /// <summary>
        /// A result is created here so that Result is non-null even before Execute runs. Execute
        /// replaces it with a fresh object.
        /// </summary>
        public ManageRolesCommandExecutor(XmlCmUserModule module, ManageRolesCommand command)
        {
            if (module == null)
                throw new ArgumentNullException("module");
            if (command == null)
                throw new ArgumentNullException("command");
            m_Module = module;
            m_Command = command;
            m_Result = new ManageRolesResult();
        }

        // ReSharper disable ImplicitlyCapturedClosure
        // ReSharper disable ReturnValueOfPureMethodIsNotUsed
        // ReSharper disable AccessToModifiedClosure


        #region Module & command properties

        public XmlCmUserModule Module { get => m_Module; }

        public ManageRolesCommand Command { get => m_Command; }

        /// <summary>
        /// Execute replaces this object, so callers should read it only after Execute returns.
        /// </summary>
        public ManageRolesResult Result { get => m_Result; }

        #endregion

        #region Utilities

        /// <summary>
        /// A null sequence counts as empty. This lets callers test optional command lists without a
        /// separate null check.
        /// </summary>
        private static bool IsEmpty<T>(IEnumerable<T> list)
        {
            if (list == null)
                return true;
            return !list.Any();
        }

        private static bool NotEmpty<T>(IEnumerable<T> list)
        {
            return !IsEmpty<T>(list);
        }

        /// <summary>
        /// Builds the audit text for one user's relation to one role. It starts with the member or
        /// not-member resource text. If the user's default logon role is this role, it appends ", "
        /// and the default-role resource text. Null input yields an empty string.
        /// </summary>
        private static string GetRoleMemberState(FullUserData user, Role role)
        {
            if (user == null || role == null)
                return string.Empty;

            string result = user.IsRoleMember(role.Id) ?
                UserManagementResources.AUDIT_TRAIL_ROLE_MEMBER_STATE_MEMBER :
                UserManagementResources.AUDIT_TRAIL_ROLE_MEMBER_STATE_NOT_MEMBER;
            if (user.DefaultLogonRole == role.Id)
                result = result + ", " + UserManagementResources.AUDIT_TRAIL_ROLE_MEMBER_STATE_DEFAULT_ROLE;

            return result;
        }

        /// <summary>
        /// Resets both snapshot dictionaries. Each phase calls this before it registers anything,
        /// so its audit record covers only what that phase changed and not what an earlier phase
        /// registered.
        /// </summary>
        private void PrepareAuditTrailData()
        {
            m_OriginalRoles = new Dictionary<Guid, Role>();
            m_AffectedUsers = new Dictionary<Guid, FullUserData>();
        }

        /// <summary>
        /// Keeps the first entry for an id. A later call for the same user leaves the earlier
        /// pre-change state in place.
        /// </summary>
        private static void AddCopyOfUserIfNotAlreadyThere(Dictionary<Guid, FullUserData> userDict, FullUserData user)
        {
            if (userDict.ContainsKey(user.Id))
                return;
            userDict[user.Id] = new FullUserData(user);
        }

        private static void AddCopyOfRoleIfNotAlreadyThere(Dictionary<Guid, Role> roleDict, Role role)
        {
            if (roleDict.ContainsKey(role.Id))
                return;
            roleDict[role.Id] = new Role(role); // NOLINT
        }

        /// <summary>
        /// Creates the dictionary lazily. Registration therefore also works when no phase has
        /// called PrepareAuditTrailData yet.
        /// </summary>
        private void RegisterOriginalRole(Role role)
        {
            if (m_OriginalRoles == null)
                m_OriginalRoles = new Dictionary<Guid, Role>();
            AddCopyOfRoleIfNotAlreadyThere(m_OriginalRoles, role);
        }

        private void RegisterAffectedUser(FullUserData user)
        {
            if (m_AffectedUsers == null)
                m_AffectedUsers = new Dictionary<Guid, FullUserData>();
            AddCopyOfUserIfNotAlreadyThere(m_AffectedUsers, user);
        }

        /// <summary>
        /// Collects the set of org units that a phase's audit record belongs to. The dictionary is
        /// used only as a set; the values are ignored. It covers the org units of all role
        /// snapshots, the org units of the same roles as they are now (deleted roles are no longer
        /// found, so they add only their old unit), the org units of access groups whose logon
        /// assignment differs, and the org units of all user snapshots.
        /// </summary>
        private IEnumerable<Guid> GetAllAffectedOrgUnits()
        {
            Dictionary<Guid, int> dict = new Dictionary<Guid, int>();

            if (m_OriginalRoles != null)
            {
                foreach (Role originalRole in m_OriginalRoles.Values)
                {
                    dict[originalRole.OrgUnit] = 1;
                    Role changedRole = Module.FindRole(originalRole.Id);
                    if (changedRole != null)
                    {
                        dict[changedRole.OrgUnit] = 1;
                        IEnumerable<Guid> accessGroups = null;
                        bool orig_assignAccessGroupsOnLogon = (originalRole.IsLogonRole && originalRole.AssignAccessGroupsOnLogon);
                        bool mod_assignAccessGroupsOnLogon = (changedRole.IsLogonRole && changedRole.AssignAccessGroupsOnLogon);
                        // Picks which logon access groups count as changed. If both versions
                        // assign groups on logon, only the symmetric difference counts. If only
                        // one version assigns, all of that version's groups count. If neither
                        // assigns, no groups count.
                        if (orig_assignAccessGroupsOnLogon && mod_assignAccessGroupsOnLogon)
                        {
                            IEnumerable<Guid> orig_accessGroups = originalRole.LogonAccessGroups;
                            IEnumerable<Guid> mod_accessGroups = changedRole.LogonAccessGroups;
                            IEnumerable<Guid> added = mod_accessGroups.Except(orig_accessGroups);
                            IEnumerable<Guid> removed = orig_accessGroups.Except(mod_accessGroups);
                            // Example: original groups {A, B} and changed groups {B, C} give added
                            // {C} and removed {A}, so the org units of A and C are included and
                            // B's is not.
                            accessGroups = added.Union(removed);
                        }
                        else if (orig_assignAccessGroupsOnLogon)
                        {
                            accessGroups = originalRole.LogonAccessGroups;
                        }
                        else if (mod_assignAccessGroupsOnLogon)
                        {
                            accessGroups = changedRole.LogonAccessGroups;
                        }

                        if (accessGroups != null)
                        {
                            foreach (Guid accessGroupId in accessGroups)
                            {
                                // Ids with no matching access group are skipped. They contribute
                                // no org unit.
                                AccessGroup accessGroup = Module.FindAccessGroup(accessGroupId);
                                if (accessGroup != null)
                                {
                                    dict[accessGroup.OrgUnit] = 1;
                                }
                            }
                        }
                    }
                }
            }

            if (m_AffectedUsers != null)
            {
                // User snapshots are taken before the change, so this uses each user's org unit as
                // it was when the user was registered.
                foreach (FullUserData user in m_AffectedUsers.Values)
                {
                    dict[user.OrgUnit] = 1;
                }
            }

            return dict.Keys;
        }

        /// <summary>
        /// The same record is added once to each affected org unit. The keys are copied into a list
        /// first, so the loop does not iterate over the dictionary while AddAuditTrail runs.
        /// </summary>
        private void AddAuditTrailRecordToAllAffectedOrgUnits(AdminAuditTrailRecord record)
        {
            List<Guid> orgUnits = new List<Guid>(GetAllAffectedOrgUnits());
            foreach (Guid orgUnit in orgUnits)
                Module.AddAuditTrail(orgUnit, "User Manager", record);
        }

        /// <summary>
        /// Builds the audit summary of which role settings differ, as "&lt;changed label&gt;:
        /// field, field". It compares name, org unit, description, privileges, logon settings and
        /// license request. It also marks members as changed if any current module user that has a
        /// snapshot differs from that snapshot in membership of the role. If nothing differs, the
        /// text ends right after ": ".
        /// </summary>
        private string GetChangedFields(Role originalRole, Role changedRole)
        {
            if (originalRole == null || changedRole == null)
                return string.Empty;
            List<string> fields = new List<string>();

            if (originalRole.Name != changedRole.Name)
                fields.Add(UserManagementResources.ROLE_SETTING_NAME);

            if (originalRole.OrgUnit != changedRole.OrgUnit)
                fields.Add(UserManagementResources.ROLE_SETTING_ORG_UNIT);

            if (originalRole.Description != changedRole.Description)
                fields.Add(UserManagementResources.ROLE_SETTING_DESCRIPTION);

            if (!originalRole.HasSamePrivileges(changedRole))
                fields.Add(UserManagementResources.ROLE_SETTING_PRIVILEGES);

            if (originalRole.IsLogonRole != changedRole.IsLogonRole ||
                     !(originalRole.HasSameLogonAccessGroups(changedRole)))
                fields.Add(UserManagementResources.ROLE_SETTING_LOGON);

            if (!(originalRole.LicenseRequest.Equals(changedRole.LicenseRequest)))
                fields.Add(UserManagementResources.ROLE_SETTING_LICENSE_REQUEST);

            if (m_AffectedUsers != null)
            {
                bool bChanged = false;
                // Module.Users holds the current, already modified users, and m_AffectedUsers
                // holds their pre-change snapshots. Users without a snapshot were not touched and
                // are skipped. The loop stops at the first membership difference found.
                foreach (FullUserData oldUserData in Module.Users)
                {
                    m_AffectedUsers.TryGetValue(oldUserData.Id, out FullUserData newUserData); // NOLINT
                    if (newUserData != null)
                    {
                        if (oldUserData.IsRoleMember(originalRole.Id) != newUserData.IsRoleMember(originalRole.Id))
                        {
                            bChanged = true;
                            break;
                        }
                    }
                }
                if (bChanged)
                    fields.Add(UserManagementResources.ROLE_SETTING_MEMBERS);
            }

            return UserManagementResources.AUDIT_TRAIL_CHANGED + ": " + string.Join(", ", (fields));
        }

        /// <summary>
        /// Writes one DeletedRole record for all roles removed in the delete phase. The role
        /// snapshots are the only remaining copy of the deleted roles. Each role is serialized
        /// together with the snapshotted users that were its members before deletion.
        /// </summary>
        private void AddDeletedRolesAuditTrail()
        {
            List<Role> roles = (m_OriginalRoles == null) ? new List<Role>() : new List<Role>(m_OriginalRoles.Values);
            Dictionary<Guid, FullUserData> users = m_AffectedUsers ?? new Dictionary<Guid, FullUserData>();

            UserObjectNameResolver nameResolver = Module.CreateDefaultNameResolver();
            // The resolver is given the deleted roles, so that names can still be found for roles
            // that are no longer in the module.
            nameResolver.AddRoles(roles);

            AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);
            record.Operation = "DeletedRole";
            CmUnifiedDataWriter writer = new CmUnifiedDataWriter();
            ICmFormattedSerializationTarget deletedRolesTarget = writer.Target.AddSubObject("DeletedRoles",
                typeof(IEnumerable<Role>).Name);
            CmUnifiedDataWriter writerOriginal = new CmUnifiedDataWriter();
            writerOriginal.Target.AddSubObject("DeletedRoles", typeof(IEnumerable<Role>).Name);

            // A single role is named directly. Any other count, including zero when an empty
            // delete list was sent, is written through the count format string.
            if (roles.Count == 1)
                record.AffectedObject = roles[0].Name;
            else
                record.AffectedObject = string.Format(CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_ROLE_COUNT_1, roles.Count);
            record.AdditionalInformation = UserManagementResources.AUDIT_TRAIL_ROLES + ": " + string.Join(", ", roles.Cast<Role>().Select<Role, string>((Role r) => { return r.Name; }));

            foreach (Role role in roles)
            {
                ICmFormattedSerializationTarget roleTarget = deletedRolesTarget.AddSubObjectNotLocalizable(role.Name,
                    nameof(Role));
                role.WriteTo(roleTarget, nameResolver);

                ICmFormattedSerializationTarget rolememberTarget = roleTarget.AddSubObject("RoleMembers",
                    typeof(IEnumerable<FullUserData>).Name);
                if (m_AffectedUsers != null)
                {
                    foreach (FullUserData user in m_AffectedUsers.Values)
                    {
                        if (user.IsRoleMember(role.Id))
                        {
                            string info = GetRoleMemberState(user, role);
                            rolememberTarget.WritePropertyNotLocalizable(user.Name, info);
                        }
                    }
                }
            }

            // The version holding the serialized roles is stored as the original version. The
            // changed version holds only the empty "DeletedRoles" node, which represents that the
            // roles are gone.
            record.SetDetails(new DetailsPair {OriginalVersion = writer.RootNode, ChangedVersion = writerOriginal.RootNode});

            AddAuditTrailRecordToAllAffectedOrgUnits(record);
        }

        /// <summary>
        /// Writes one CreatedRole record for the roles added in the create phase. Each new role is
        /// serialized with its current members, which are found by looking up each snapshotted user
        /// in the module. The original version is an empty "CreatedRoles" node, and the changed
        /// version holds the new roles.
        /// </summary>
        private void AddCreatedRolesAuditTrail()
        {
            List<Role> roles = (m_OriginalRoles == null) ? new List<Role>() : new List<Role>(m_OriginalRoles.Values);
            UserObjectNameResolver nameResolver = Module.CreateDefaultNameResolver();

            AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);
            record.Operation = "CreatedRole";
            CmUnifiedDataWriter writerOriginal = new CmUnifiedDataWriter();
            writerOriginal.Target.AddSubObject("CreatedRoles", typeof(IEnumerable<Role>).Name);
            CmUnifiedDataWriter writer = new CmUnifiedDataWriter();
            ICmFormattedSerializationTarget createdRolesTarget = writer.Target.AddSubObject("CreatedRoles",
                typeof(IEnumerable<Role>).Name);

            // An empty but non-null create list still reaches this method and produces a record
            // with a count of zero.
            if (roles.Count == 1)
                record.AffectedObject = roles[0].Name;
            else
                record.AffectedObject = string.Format(CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_ROLE_COUNT_1, roles.Count);

            foreach (Role role in roles)
            {
                ICmFormattedSerializationTarget roleTarget = createdRolesTarget.AddSubObjectNotLocalizable(role.Name,
                    nameof(Role));
                role.WriteTo(roleTarget, nameResolver);

                ICmFormattedSerializationTarget rolememberTarget = roleTarget.AddSubObject("RoleMembers",
                    typeof(IEnumerable<FullUserData>).Name);
                if (m_AffectedUsers != null)
                {
                    foreach (FullUserData oldUserData in m_AffectedUsers.Values)
                    {
                        // The snapshot only provides the id. Membership and state are read from
                        // the user as currently stored in the module.
                        FullUserData newUserData = Module.FindUser(oldUserData.Id);
                        if (newUserData != null)
                        { 
                            if (newUserData.IsRoleMember(role.Id))
                            {
                                string info = GetRoleMemberState(newUserData, role);
                                rolememberTarget.WritePropertyNotLocalizable(newUserData.Name, info);
                            }
                        }
                    }
                }
            }

            record.SetDetails(new DetailsPair {OriginalVersion = writerOriginal.RootNode, ChangedVersion = writer.RootNode});

            AddAuditTrailRecordToAllAffectedOrgUnits(record);
        }

        /// <summary>
        /// Writes one ChangedRole record for the combined change-and-membership phase. If no role
        /// was registered, nothing is written. Each role appears twice: the snapshot with its
        /// members before the phase, and the current role with its current members. Both entries
        /// are keyed by the role id so the two versions can be matched.
        /// </summary>
        private void AddChangedRolesAuditTrail()
        {
            List<Role> roles = (m_OriginalRoles == null) ? new List<Role>() : new List<Role>(m_OriginalRoles.Values);
            if (roles.Count < 1)
                return;

            Dictionary<Guid, FullUserData> users = m_AffectedUsers ?? new Dictionary<Guid, FullUserData>();

            UserObjectNameResolver nameResolver = Module.CreateDefaultNameResolver();

            AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);
            record.Operation = "ChangedRole";
            // For a single role, the summary lists the changed fields. For several roles, it lists
            // only the role names.
            if (roles.Count == 1)
            {
                Role originalRole = roles[0];
                record.AffectedObject = originalRole.Name;
                Role changedRole = Module.FindRole(originalRole.Id);
                if (changedRole != null)
                    record.AdditionalInformation = GetChangedFields(originalRole, changedRole);
            }
            else
            {
                record.AffectedObject = string.Format(CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_ROLE_COUNT_1, roles.Count);
                IEnumerable<string> items = roles.Cast<Role>().Select<Role, string>((Role r) => { return r.Name; });
                record.AdditionalInformation = UserManagementResources.AUDIT_TRAIL_ROLES + ": " + string.Join(", ", items);
            }

            CmUnifiedDataWriter originalWriter = new CmUnifiedDataWriter();
            ICmFormattedSerializationTarget changedRolesOriginalTarget = originalWriter.Target.AddSubObject("ChangedRoles",
                typeof(IEnumerable<Role>).Name);
            CmUnifiedDataWriter writer = new CmUnifiedDataWriter();
            ICmFormattedSerializationTarget updatedRolesTarget = writer.Target.AddSubObject("ChangedRoles",
                typeof(IEnumerable<Role>).Name);

            foreach (Role originalRole in roles)
            {
                Guid originalRoleId = originalRole.Id;
                string id = originalRoleId.ToString();
                ICmFormattedSerializationTarget originalRoleTarget = changedRolesOriginalTarget.AddSubObjectNotLocalizable(originalRole.Name, nameof(Role), id);
                originalRole.WriteTo(originalRoleTarget, nameResolver);

                ICmFormattedSerializationTarget originalRoleMembersTarget = originalRoleTarget.AddSubObject("RoleMembers", nameof(FullUserData));
                // Rebuilds the member list as it was before the phase. For each module user, the
                // snapshot is used if there is one; otherwise the current user is used, because a
                // user without a snapshot was not modified.
                foreach (FullUserData oldUserData in Module.Users)
                {
                    users.TryGetValue(oldUserData.Id, out FullUserData newUserData); // NOLINT
                    if (newUserData == null)
                        newUserData = oldUserData;
                    if (newUserData.IsRoleMember(originalRole.Id))
                    {
                        string info = GetRoleMemberState(newUserData, originalRole);
                        originalRoleMembersTarget.WritePropertyNotLocalizable(newUserData.Name, info, newUserData.Id.ToString());
                    }
                }

                // The current role is looked up again by id. If it is not found, the record keeps
                // only the original version for that role.
                Role changedRole = Module.FindRole(originalRole.Id);
                if (changedRole != null)
                {
                    ICmFormattedSerializationTarget changedRoleTarget = updatedRolesTarget.AddSubObjectNotLocalizable(changedRole.Name, nameof(Role), id);
                    changedRole.WriteTo(changedRoleTarget, nameResolver);

                    ICmFormattedSerializationTarget changedRoleMembersTarget = changedRoleTarget.AddSubObject("RoleMembers", nameof(FullUserData));
                    // The current users are checked against the current role, so members removed
                    // in this phase appear only in the original list.
                    foreach (FullUserData changedUserData in Module.Users)
                    {
                        if (changedUserData.IsRoleMember(originalRole.Id))
                        {
                            string info = GetRoleMemberState(changedUserData, changedRole);
                            changedRoleMembersTarget.WritePropertyNotLocalizable(changedUserData.Name, info, changedUserData.Id.ToString());
                        }
                    }
                }
            }
            DetailsPair details = new DetailsPair 
            { 
               OriginalVersion = originalWriter.RootNode, 
               ChangedVersion = writer.RootNode 
            };
            record.SetDetails(details);

            AddAuditTrailRecordToAllAffectedOrgUnits(record);
        }

        #endregion


        #region Authorization

        /// <summary>
        /// Validates the command's ids against the module before anything is changed. Roles to be
        /// deleted or changed, roles named in member lists, and users to be added must all exist.
        /// </summary>
        private void CheckCommand()
        {
            if (Command.Delete != null)
            {
                Module.CheckValidRoleIds(Command.Delete);
            }
            if (Command.Create != null)
            {
                foreach (Role role in Command.Create)
                {
                    // Each name to be created is looked up among roles that already exist in the
                    // module. A match throws a duplicate-name error.
                    Role existingRole = Module.FindRole(role.Name);
                    if (existingRole != null)
                        throw new UserManagementException(
                            string.Format(UserManagementResources.ERR_DUPLICATE_ROLE_NAME_1, role.Name),
                            UserManagementException.ErrorId.RoleNameAlreadyExists);
                }
            }
            if (Command.Change != null)
            {
                Module.CheckValidRoleIds(Command.Change.Select((Role item) => item.Id));
            }
            if (Command.AddMembers != null)
            {
                Module.CheckValidRoleIds(Command.AddMembers.Select((RoleMemberList item) => item.RoleId));
                foreach (RoleMemberList roleMemberList in Command.AddMembers)
                {
                    Module.CheckValidUserIds(roleMemberList.UserIds);
                }
            }
            if (Command.RemoveMembers != null)
            {
                Module.CheckValidRoleIds(Command.RemoveMembers.Select((RoleMemberList item) => item.RoleId));
            }
        }

        /// <summary>
        /// Restriction: An admin cannot change a role name causing
        /// an org unit change or deny access on certain access groups, 
        /// if he is not allowed to change settings of this role. The reason
        /// is, that the admin usually needs permissions to setup a
        /// role correctly otherwise he would - through this command - reach
        /// a level not foreseen by the full admin.
        /// </summary>
        private void CheckUserManagementAccessRights_ChangeRoles(EffectiveUserAdminRights rights)
        {
            // Blocks changes to logon settings, and org-unit moves that would drop logon access
            // groups, when the admin may not assign access groups freely. An admin who has the
            // unrestricted access-group right skips both checks.
            if (IsEmpty(Command.Change))
                return;
            // Check right to change settings of a role
            if (!rights.AssignAccessGroups || rights.RestrictAssignableAccessGroups)
            {
                foreach (Role role in Command.Change)
                {
                    Role originalRole = Module.FindRole(role.Id);
                    // Role ids were validated in CheckCommand. A role that is still not found is
                    // skipped rather than reported.
                    if (originalRole != null)
                    {
                        if (HaveLogonRoleSettingsChanged(originalRole, role))
                        {
                            throw UserManagementAdminAccessDeniedException.CannotChangeLogonRoleSettings();
                        }
                        if (ChangedOrgUnitRemovesLogonAccessGroups(originalRole, role))
                        {
                            throw UserManagementAdminAccessDeniedException.CannotChangeLogonRoleSettingsDuringOrgUnitChange();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the logon settings differ. If neither version is a logon role, the
        /// answer is false. If the logon-role flag differs, it is true. If neither version assigns
        /// groups on logon, it is false. If that flag differs, it is true. Otherwise the result
        /// depends on whether the group lists differ.
        /// </summary>
        private bool HaveLogonRoleSettingsChanged(Role originalRole, Role role)
        {
            if (!originalRole.IsLogonRole && !role.IsLogonRole)
                return false;
            if (originalRole.IsLogonRole != role.IsLogonRole)
                return true;
            if (!originalRole.AssignAccessGroupsOnLogon && !role.AssignAccessGroupsOnLogon)
                return false;
            if (originalRole.AssignAccessGroupsOnLogon != role.AssignAccessGroupsOnLogon)
                return true;
            return !originalRole.HasSameLogonAccessGroups(role);
        }

        /// <summary>
        /// Returns true when the requested role moves to another org unit, is a logon role that
        /// assigns groups, and has at least one existing logon access group that the new org unit
        /// cannot see. Unknown group ids are ignored.
        /// </summary>
        private bool ChangedOrgUnitRemovesLogonAccessGroups(Role originalRole, Role role)
        {
            if (originalRole.OrgUnit == role.OrgUnit)
                return false;
            if (!role.IsLogonRole)
                return false;
            if (!role.AssignAccessGroupsOnLogon)
                return false;
            foreach (Guid logonAccesGroupId in role.LogonAccessGroups)
            {
                AccessGroup logonAG = Module.FindAccessGroup(logonAccesGroupId);
                // Visibility is tested for the requested org unit because
                // RemoveInvalidLogonAccessGroups later keeps only groups visible there.
                if (logonAG != null && !Module.IsAccessGroupVisibleForOrgUnit(role.OrgUnit, logonAG))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Restriction: The admin has the right to use this command
        /// in general but potentially not for all the roles. To assign
        /// or remove a role member, the admin needs the right to assign
        /// this role.
        /// </summary>
        private void CheckUserManagementAccessRights_AssignMembers(EffectiveUserAdminRights rights)
        {
            // An admin who may assign any role passes at once. Otherwise the set of allowed roles
            // is the admin's assignable list, or empty if the admin lacks the assign right
            // altogether.
            if (rights.AssignRoles && !rights.RestrictAssignableRoles)
                return;

            IEnumerable<Guid> assignableRoles = rights.AssignRoles ? rights.AssignableRoles : new List<Guid>();
            // Only member lists that contain at least one user are checked. A list with a role id
            // but zero users does not require the right to assign that role.
            IEnumerable<Guid> rolesForNewMembers = (Command.AddMembers == null) ? null :
                ((from RoleMemberList lst in Command.AddMembers where lst.UserCount > 0 select lst.RoleId));
            IEnumerable<Guid> rolesForRemovedMembers = (Command.RemoveMembers == null) ? null :
                ((from RoleMemberList lst in Command.RemoveMembers where lst.UserCount > 0 select lst.RoleId));

            if (!(AdminAccessCheck.AreAllAllowed(rolesForNewMembers, assignableRoles) &&
                  AdminAccessCheck.AreAllAllowed(rolesForRemovedMembers, assignableRoles)))
            {
                throw UserManagementAdminAccessDeniedException.CannotAddRemoveThisRoleMembers();
            }

            // Users may be lost for related role if org unit is changed
            if (Command.Change != null)
            {
                foreach (Role role in Command.Change)
                {
                    Guid newOrgUnit = role.OrgUnit;
                    if (newOrgUnit != OrgUnit.CommonOrgUnit.Id)
                    {
                        Role originalRole = Module.FindRole(role.Id);
                        if (originalRole != null && originalRole.OrgUnit != newOrgUnit &&
                            !assignableRoles.Contains(role.Id))
                        {
                            IEnumerable<UserData> users = from user in Module.Users.Cast<FullUserData>()
                                                          where user.IsRoleMember(role.Id) && !Module.IsUserVisibleForOrgUnit(newOrgUnit, user)
                                                          select user;
                            if (users.Any())
                                throw UserManagementAdminAccessDeniedException.
                                    CannotRemoveRoleMembersAfterOrgUnitChange();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restriction: An admin may only delete a role that still has
        /// members if he is allowed to assign this role.
        /// </summary>
        private void CheckUserManagementAccessRights_UnassignMembersDuringDelete(EffectiveUserAdminRights rights)
        {
            // Deleting a role that still has members also removes those memberships. The admin
            // therefore needs the right to assign each such role. Roles without members, and ids
            // that no longer resolve, pass this check.
            if (IsEmpty(Command.Delete))
                return;

            foreach (Guid roleId in Command.Delete)
            {
                Role role = Module.FindRole(roleId);
                if (role != null)
                {
                    IEnumerable<Guid> userIds = Module.GetRoleMembers(roleId);
                    if(userIds.Any() && !rights.IsAssignableRole(roleId))
                        throw UserManagementAdminAccessDeniedException.CannotRemoveRoleMembersDuringDelete();
                }
            }
        }

        /// <summary>
        /// Runs the access-rights checks for a logged-on admin. A full admin skips the detailed
        /// checks.
        /// </summary>
        private void CheckUserManagementAccessRights()
        {
            AdminAccessCheck.CheckLoggedOnUserIsAdmin(Module, Command);

            UserAdminRights rights = Module.FindOrCreateUserAdminRights(Command.LoggedOnUser);
            if (rights.FullAdminRights)
                return;
            EffectiveUserAdminRights effectiveRights = new EffectiveUserAdminRights(rights);
            // Without the manage-roles right, changing, creating or deleting roles is refused.
            // Adding and removing members can still pass, subject to the member checks below.
            if (!effectiveRights.ManageRoles)
            {
                if (NotEmpty(Command.Change) ||
                    NotEmpty(Command.Create) ||
                    NotEmpty(Command.Delete))
                {
                    throw UserManagementAdminAccessDeniedException.CannotManageRoles();
                }
            }
            // All three checks run, in this order. The first check that throws stops the command
            // before any change is made.
            CheckUserManagementAccessRights_ChangeRoles(effectiveRights);
            CheckUserManagementAccessRights_AssignMembers(effectiveRights);
            CheckUserManagementAccessRights_UnassignMembersDuringDelete(effectiveRights);
        }

        #endregion

        #region Adapt other objects related to roles

        /// <summary>
        /// Runs after a role's org unit or logon flag has changed. It removes memberships of users
        /// the role's org unit cannot see, registering each user before changing them and marking
        /// the user's org unit dirty. The role itself is not registered here.
        /// </summary>
        private void RemoveInvalidMembers(Role role)
        {
            foreach (FullUserData userData in Module.Users.Cast<FullUserData>())
            {
                if (!Module.IsUserVisibleForOrgUnit(role.OrgUnit, userData))
                {
                    if (userData.IsRoleMember(role.Id))
                    {
                        RegisterAffectedUser(userData);
                        userData.RemoveRole(role.Id);
                        Module.MarkOrgUnitDataAsDirty(userData.OrgUnit);
                        // Don't register original role if the role is not affected otherwise.
                        // This is because role members normally are not visible in auditrail
                        // requests.
                    }
                }
                // A default logon role is cleared when the role is no longer a logon role, or when
                // the user is no longer a member. The second case includes a membership removed a
                // few lines above.
                if (userData.DefaultLogonRole == role.Id)
                {
                    if (!role.IsLogonRole)
                    {
                        RegisterAffectedUser(userData);
                        userData.DefaultLogonRole = Guid.Empty;
                    }
                    else if (!userData.IsRoleMember(role.Id))
                    {
                        RegisterAffectedUser(userData);
                        userData.DefaultLogonRole = Guid.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only those logon access groups that exist and are visible for the role's current
        /// org unit; unknown ids are dropped. Despite its name, the list collects the ids that are
        /// kept. Roles that are not logon roles, that do not assign groups, or that have no groups
        /// are left unchanged.
        /// </summary>
        private void RemoveInvalidLogonAccessGroups(Role role)
        {
            if (!role.IsLogonRole)
                return;
            if (!role.AssignAccessGroupsOnLogon)
                return;
            if (!role.LogonAccessGroups.Any())
                return;

            List<Guid> invalidAccessGroupIds = new List<Guid>();
            foreach (Guid logonAccessGroupId in role.LogonAccessGroups)
            {
                AccessGroup logonAccessGroup = Module.FindAccessGroup(logonAccessGroupId);
                if (logonAccessGroup != null && Module.IsAccessGroupVisibleForOrgUnit(role.OrgUnit, logonAccessGroup))
                    invalidAccessGroupIds.Add(logonAccessGroupId);
            }
            role.LogonAccessGroups = invalidAccessGroupIds;
        }

        #endregion
        #region Manage roles command

        /// <summary>
        /// Removes each existing role named in the delete list. For every user, it first clears the
        /// default logon role and the membership that point to the role. Each user and each role is
        /// snapshotted before it changes, so the audit record can show them. Ids that no longer
        /// resolve are skipped.
        /// </summary>
        private void ManageRoles_Delete()
        {
            if (Command.Delete == null)
                return;

            // The reset happens only when a delete list exists. An empty list still leads to an
            // audit record.
            PrepareAuditTrailData();

            foreach (Guid roleId in Command.Delete)
            {
                Role role = Module.FindRole(roleId);
                if (role != null)
                {
                    RegisterOriginalRole(role);
                    foreach (FullUserData user in Module.Users.Cast<FullUserData>())
                    {
                        if (user.DefaultLogonRole == roleId)
                        {
                            RegisterAffectedUser(user);
                            user.DefaultLogonRole = Guid.Empty;
                            Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
                        }
                        if (user.IsRoleMember(roleId))
                        {
                            RegisterAffectedUser(user);
                            user.RemoveRole(roleId);
                            Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
                        }
                    }
                    // The role is removed only after all users no longer refer to it. Both the
                    // users' org units and the role's org unit are marked dirty.
                    Module.RemoveRole(roleId);
                    Module.MarkOrgUnitDataAsDirty(role.OrgUnit);
                }
            }

            AddDeletedRolesAuditTrail();
        }

        /// <summary>
        /// Adds each requested role to the module and writes one CreatedRole record for them.
        /// </summary>
        private void ManageRoles_Create()
        {
            if (Command.Create == null)
                return;

            PrepareAuditTrailData();

            foreach (Role role in Command.Create)
            {
                // Any id supplied in the request is replaced with a new one. The role is
                // registered after AddRole, so its snapshot carries the new id.
                role.Id = Guid.NewGuid();
                Module.AddRole(role);
                Module.MarkOrgUnitDataAsDirty(role.OrgUnit);
                RegisterOriginalRole(role);
            }

            AddCreatedRolesAuditTrail();
        }

        /// <summary>
        /// Copies the requested settings onto each stored role in place. It then prunes members and
        /// logon access groups that no longer fit the role's org unit. Missing roles, and roles
        /// equal to their request, are skipped.
        /// </summary>
        private void ManageRoles_ChangeRoleData()
        {
            if (Command.Change == null)
                return;

            foreach (Role role in Command.Change)
            {
                // Skips a role that is missing or equal to its request. Roles later in the list
                // are still processed.
                Role originalRole = Module.FindRole(role.Id);
                if (originalRole == null)
                    continue;

                if (originalRole.Equals(role))
                    continue;

                // The copy taken before the assignments below is what gets registered, so the
                // audit record shows the settings as they were before the change.
                Role originalRoleCopy = new Role(originalRole);
                RegisterOriginalRole(originalRoleCopy);
                    
                originalRole.Name = role.Name;
                originalRole.Description = role.Description; 
                originalRole.OrgUnit = role.OrgUnit;
                originalRole.Privileges = role.Privileges;
                originalRole.LicenseRequest = new Mivotor.Chromeleon.Common.LicenseManagement.LicenseFlagAssignments(role.LicenseRequest);
                originalRole.IsLogonRole = role.IsLogonRole;
                originalRole.LogonAccessGroups = role.LogonAccessGroups;

                // The pruning needs the new org unit and the new logon settings, so it must follow
                // the assignments.
                RemoveInvalidMembers(originalRole);
                RemoveInvalidLogonAccessGroups(originalRole);

                // Both the old and the new org units are marked dirty. Example: a role moved from
                // unit X to unit Y marks both X and Y.
                Module.MarkOrgUnitDataAsDirty(originalRoleCopy.OrgUnit);
                Module.MarkOrgUnitDataAsDirty(role.OrgUnit);
            }
        }

        /// <summary>
        /// Adds members listed per role. A user is skipped without error if the user or role is
        /// unknown, if the role's org unit cannot see the user, or if the user is already a member.
        /// The role and the user are registered before AddRole, so that their pre-change state is
        /// kept.
        /// </summary>
        private void ManageRoles_AddMembers()
        {
            if (Command.AddMembers == null)
                return;

            foreach (RoleMemberList roleMemberList in Command.AddMembers)
            {
                Guid roleId = roleMemberList.RoleId;
                Role role = Module.FindRole(roleId);

                foreach (Guid userId in roleMemberList.UserIds)
                {
                    FullUserData user = Module.FindUser(userId);
                    if (user != null && role != null && Module.IsUserVisibleForOrgUnit(role.OrgUnit, user) && !user.IsRoleMember(roleId))
                    {
                        RegisterOriginalRole(role);
                        RegisterAffectedUser(user);
                        user.AddRole(roleId);
                        Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the listed users from each role, and clears a default logon role that points to
        /// that role.
        /// </summary>
        private void ManageRoles_RemoveMembers()
        {
            if (Command.RemoveMembers == null)
                return;

            foreach (RoleMemberList roleMemberList in Command.RemoveMembers)
            {
                Guid roleId = roleMemberList.RoleId;
                Role role = Module.FindRole(roleId);
                // The role is registered even if none of its listed users change. It therefore
                // still appears in the ChangedRole record.
                if (role != null)
                    RegisterOriginalRole(role);

                foreach (Guid userId in roleMemberList.UserIds)
                {
                    FullUserData user = Module.FindUser(userId);
                    if (user != null)
                    {
                        if (user.IsRoleMember(roleId))
                        {
                            RegisterOriginalRole(role);
                            RegisterAffectedUser(user);
                            user.RemoveRole(roleId);
                            Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
                        }
                        if (user.DefaultLogonRole == roleId)
                        {
                            RegisterOriginalRole(role);
                            RegisterAffectedUser(user);
                            user.DefaultLogonRole = Guid.Empty;
                            Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses one reset for three steps, so role setting changes, member additions and member
        /// removals share a single ChangedRole record. Because the first registration wins, each
        /// role snapshot shows the state before any of the three steps.
        /// </summary>
        private void ManageRoles_ChangeRolesAndMembers()
        {
            PrepareAuditTrailData();
            ManageRoles_ChangeRoleData();
            ManageRoles_AddMembers();
            ManageRoles_RemoveMembers();
            AddChangedRolesAuditTrail();
        }

        /// <summary>
        /// Carries out the whole command. After checking, it deletes, creates, changes and updates
        /// memberships in that order, then builds the result. Each phase writes its own audit
        /// record.
        /// </summary>
        public void Execute()
        {
            // Phase 1: Checks
            CheckCommand();
            // Both checks only read module state and run before any phase that changes roles or
            // users.
            CheckUserManagementAccessRights();
            
            // Phase 2: The actual work
            ManageRoles_Delete();
            // Creation runs after deletion and before changes. The create phase resets the
            // snapshots only when a create list is present, and the following phase always resets
            // them.
            ManageRoles_Create();
            ManageRoles_ChangeRolesAndMembers();

            // Phase 3: Result
            m_Result = new ManageRolesResult();
            // The role list is returned only when the command asks for it. Otherwise Roles keeps
            // whatever value the new result object starts with.
            if (Command.ReturnRoleList)
            {
                m_Result.Roles = Module.Roles;
            }
        }
        #endregion
    }
}
