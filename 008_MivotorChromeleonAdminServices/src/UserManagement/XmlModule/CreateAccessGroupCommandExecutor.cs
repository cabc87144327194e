/*
 * Creates a new access group from a command. Execute checks the group, its name and id, its org
 * unit, the member ids and the optional clone source against the module, then adds the group. It
 * then makes each listed user that exists and is visible for the group's org unit a member, marks
 * every affected org unit dirty, and finally calls CreateAuditTrail. CreateAuditTrail reads the
 * fields that Execute sets (new group, cloned group, affected org units), so it only works after
 * Execute has filled them.
 */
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
    /// Module-side implementation of <see cref="CreateAccessGroupCommand"/>.
    /// </summary>
    /// <remarks>
    /// Note that the XML module intentionally provides some proprietary
    /// objects and methods, solely for the purpose of testing, so keep
    /// the XmlCmUserModule public.
    /// </remarks>
    internal class CreateAccessGroupCommandExecutor
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateAccessGroupCommandExecutor(XmlCmUserModule module, CreateAccessGroupCommand command)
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
            // Created up front so the Result property is never null, even before Execute runs.
            this.m_Result = new CreateAccessGroupResult();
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
        public CreateAccessGroupCommand Command
        {
            get { return m_Command; }
        }

        /// <summary>
        /// The result of the command. To be returned to the caller.
        /// </summary>
        public CreateAccessGroupResult Result
        {
            get { return this.m_Result; }
        }

        /// <summary>
        /// Determines the membership state of a user with respect
        /// to a access group.
        /// </summary>
        private static string GetAccessGroupMemberState(FullUserData user, AccessGroup group)
        {
            if (user == null || group == null)
            {
                // A missing user or group gives an empty state instead of an exception.
                return String.Empty;
            }

            string state = user.IsAccessGroupMember(group.Id)
                            ? UserManagementResources.AUDIT_TRAIL_ACCESS_GROUP_MEMBER_STATE_MEMBER
                            : UserManagementResources.AUDIT_TRAIL_ACCESS_GROUP_MEMBER_STATE_NOT_MEMBER;

            return state;
        }

        /// <summary>
        /// Adds an administrative audit trail record.
        /// </summary>
        private void CreateAuditTrail()
        {
            // Relies on Execute having set m_NewAccessGroup and m_AffectedOrgUnits.
            AdminAuditTrailRecord record = this.Module.CreateAuditTrailRecordFromCommand(this.Command, null);

            record.AffectedObject = this.m_NewAccessGroup.Name;
            record.Operation =
                (this.m_ClonedAccessGroup != null) ? "ClonedAccessGroup" : "CreatedAccessGroup";

            // Without a clone this writer gets no sub-object, so OriginalVersion is an empty root
            // node.
            CmUnifiedDataWriter originalWriter = new CmUnifiedDataWriter();
            ICmFormattedSerializationTarget subOriginal = null;
            ICmFormattedSerializationTarget subOriginalMembers = null;

            string newObjectId = this.m_NewAccessGroup.Id.ToString();

            CmUnifiedDataWriter changedWriter = new CmUnifiedDataWriter();
            // The changed tree has one sub-object for the new group, keyed by its name, its type
            // name and its id string.
            ICmFormattedSerializationTarget subChanged
                = changedWriter.Target.AddSubObjectNotLocalizable(this.m_NewAccessGroup.Name,
                                                     typeof(AccessGroup).Name,
                                                     newObjectId);

            ICmFormattedSerializationTarget subChangedMembers
                = subChanged.AddSubObject("AccessGroupMembers", typeof(IEnumerable<string>).Name, newObjectId);

            // Built from the module's current collections, which already contain the new group and
            // its added memberships.
            IUserObjectNameResolver resolver =
                new UserObjectNameResolver(this.Module.OrgUnits,
                    this.Module.Users, this.Module.AccessGroups, this.Module.Roles);

            this.m_NewAccessGroup.WriteTo(subChanged, resolver);

            // When cloning, the changed tree also records the source name. The original tree holds
            // the cloned group's properties under the new group's name and id, so the two versions
            // line up.
            if (this.m_ClonedAccessGroup != null)
            {
                subChanged.WriteProperty("ClonedAccessGroupName", this.m_ClonedAccessGroup.Name);

                subOriginal = originalWriter.Target.AddSubObjectNotLocalizable(this.m_NewAccessGroup.Name,
                                                             typeof(AccessGroup).Name,
                                                             newObjectId);
                subOriginalMembers = subOriginal.AddSubObject("AccessGroupMembers",
                                                              typeof(AccessGroup).Name,
                                                              newObjectId);
                this.m_ClonedAccessGroup.WriteTo(subOriginal, resolver);
            }

            bool isMember;

            // A user is listed if they belong to the new group or to the cloned one. For example,
            // a member of the clone source who was not added shows "not member" in the changed
            // tree and "member" in the original tree.
            foreach (FullUserData user in this.Module.Users)
            {
                isMember = user.IsAccessGroupMember(this.m_NewAccessGroup.Id);
                if (!isMember && this.m_ClonedAccessGroup != null)
                {
                    isMember = user.IsAccessGroupMember(this.m_ClonedAccessGroup.Id);
                }

                if (isMember)
                {
                    string changed = GetAccessGroupMemberState(user, this.m_NewAccessGroup);
                    subChangedMembers.WritePropertyNotLocalizable(user.Name, changed);

                    if (subOriginalMembers != null)
                    {
                        string original = GetAccessGroupMemberState(user, this.m_ClonedAccessGroup);
                        subOriginalMembers.WritePropertyNotLocalizable(user.Name, original);
                    }
                }
            }
            // Pairs the before and after trees, so the record shows what the creation or clone
            // changed.
            record.SetDetails(new DetailsPair
                                  {
                                      OriginalVersion = originalWriter.RootNode,
                                      ChangedVersion = changedWriter.RootNode
                                  });

            // The record is handed to the module together with every org unit touched by this
            // command.
            this.Module.AddAuditTrail(this.m_AffectedOrgUnits.Keys, "User Manager", record);
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void Execute()
        {
            // The command's own AccessGroup object is used, so assigning an Id below also changes
            // the object the command holds.
            this.m_NewAccessGroup = this.Command.AccessGroup;
            IEnumerable<Guid> members = this.Command.Members;
            Guid cloneId = this.Command.CloneAccessGroup;

            // Abort if creation requirements are not met.
            if (this.m_NewAccessGroup == null)
            {
                throw new UserManagementException(UserManagementResources.ERR_INVALID_ACCESS_GROUP,
                                                  UserManagementExceptionKind.InvalidAccessGroup);
            }
            // Names must be unique. This check runs before the id checks, so a duplicate name is
            // reported even if the id is empty.
            if (this.Module.FindAccessGroup(this.m_NewAccessGroup.Name) != null)
            {
                throw new UserManagementException(
                    String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_DUPLICATE_ACCESS_GROUP_NAME_1, this.m_NewAccessGroup.Name),
                    UserManagementExceptionKind.DuplicateAccessGroupName);
            }
            // An empty id means "assign one", so the group gets a fresh Guid. A given id must not
            // already be used by another access group.
            if (this.m_NewAccessGroup.Id == Guid.Empty)
            {
                this.m_NewAccessGroup.Id = Guid.NewGuid();
            } else if (this.Module.FindAccessGroup(this.m_NewAccessGroup.Id) != null)
            {
                throw new UserManagementException(UserManagementResources.ERR_DUPLICATE_OBJECT_ID,
                                                  UserManagementExceptionKind.DuplicateAccessGroupName);
            }
            this.Module.CheckValidOrgUnitId(this.m_NewAccessGroup.OrgUnit);
            // A null member list is treated as empty so the validation and the loop below still
            // run.
            if (members == null)
            {
                members = new List<Guid>();
            }
            // This also validates each id.
            this.Module.CheckValidUserIds(members);

            // Make sure the clone id denotes an existing access group.
            this.m_ClonedAccessGroup = null;
            // Guid.Empty means no cloning. Any other id must name an existing access group, or the
            // command fails before anything is added.
            if (cloneId != Guid.Empty)
            {
                this.m_ClonedAccessGroup = this.Module.FindAccessGroup(cloneId);
                if (this.m_ClonedAccessGroup == null)
                {
                    throw new UserManagementException(UserManagementResources.ERR_MISSING_CLONE_ACCESS_GROUP,
                        UserManagementExceptionKind.InvalidAccessGroup);
                }
            }

            // All the checks that throw come before this point, so a rejected command never adds
            // the group.
            this.Module.AddAccessGroup(this.m_NewAccessGroup);

            // Collect affected org unit ids.
            this.m_AffectedOrgUnits = new Dictionary<Guid, int>();
            // The dictionary is used as a set of org unit ids. The value 1 only marks presence.
            this.m_AffectedOrgUnits[this.m_NewAccessGroup.OrgUnit] = 1;

            // Add all members to the group - if the user exists
            // and is visible for the access group's organization unit.
            this.m_AddedMembers = new Dictionary<Guid, FullUserData>();
            FullUserData user;
            // Duplicate ids are harmless: after the first pass the user is already a member and is
            // skipped. Users that cannot be found or are not visible for the group's org unit are
            // skipped without error.
            foreach (Guid id in members)
            {
                user = this.Module.FindUser(id);
                if (user != null && this.Module.IsUserVisibleForOrgUnit(this.m_NewAccessGroup.OrgUnit, user) &&
                    !user.IsAccessGroupMember(this.m_NewAccessGroup.Id))
                {
                    this.m_AddedMembers[user.Id] = user;
                    user.AddAccessGroup(this.m_NewAccessGroup.Id);
                    // A new member's own org unit also counts as changed, because that user's
                    // record was modified.
                    this.m_AffectedOrgUnits[user.OrgUnit] = 1;
                }
            }

            // Each affected org unit is marked dirty once, since the dictionary keys are unique.
            foreach (Guid orgUnitId in this.m_AffectedOrgUnits.Keys)
            {
                this.Module.MarkOrgUnitDataAsDirty(orgUnitId);
            }

            // The audit trail comes last so its member lists reflect the memberships added above.
            CreateAuditTrail();
        }

        /// <summary>
        /// The data module (not owned).
        /// </summary>
        private XmlCmUserModule m_Module;

        /// <summary>
        /// The command being executed (not owned).
        /// </summary>
        private CreateAccessGroupCommand m_Command;

        /// <summary>
        /// Result data.
        /// </summary>
        private CreateAccessGroupResult m_Result;

        /// <summary>
        /// The new Access Group.
        /// </summary>
        private AccessGroup m_NewAccessGroup;

        /// <summary>
        /// The ids of the affected organization units.
        /// </summary>
        private Dictionary<Guid, int> m_AffectedOrgUnits;

        /// <summary>
        /// The users that are added to this group.
        /// </summary>
        private Dictionary<Guid, FullUserData> m_AddedMembers;

        /// <summary>
        /// The access group that is to be cloned.
        /// </summary>
        private AccessGroup m_ClonedAccessGroup;
    }
}
