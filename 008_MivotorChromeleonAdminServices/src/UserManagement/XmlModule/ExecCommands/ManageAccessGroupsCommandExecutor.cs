/*
 * Runs one access-group management command against an in-memory user module: it deletes, creates
 * and edits access groups, adds and removes user memberships, and writes audit trail records.
 * Execute validates the command's ids and names, then checks the logged-on user's admin rights. It
 * then runs a delete phase, a create phase and a combined change-and-membership phase, in that
 * order. Each phase that runs first resets two shared snapshot dictionaries. It then fills them
 * with copies of groups and users taken before it touches them. Finally it builds an audit record
 * by comparing those snapshots with the module's current state, and sends that record to every org
 * unit involved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
	/// <summary>
	/// Single-use executor: the constructor stores the module and the command, Execute does the
	/// whole operation, and Result reads the outcome back afterwards.
	/// </summary>
	internal class ManageAccessGroupsCommandExecutor
	{
		/// <summary>
		/// Both arguments are required and a null throws ArgumentNullException; Result starts as an
		/// empty result, so it is non-null even before Execute.
		/// </summary>
		public ManageAccessGroupsCommandExecutor(XmlCmUserModule module, ManageAccessGroupsCommand command)
		{
			if (module == null)
				throw new System.ArgumentNullException("module");
			if (command == null)
				throw new System.ArgumentNullException("command");

			m_Module = module;
			m_Command = command;
			m_Result = new ManageAccessGroupsResult();
		}

		public XmlCmUserModule Module
		{
			get { return m_Module; }
		}

		public ManageAccessGroupsCommand Command
		{
			get { return m_Command; }
		}

		public ManageAccessGroupsResult Result
		{
			get { return m_Result; }
		}

		/// <summary>
		/// Treats null and a sequence with no elements alike, so optional command lists can be
		/// tested without a separate null check: null gives true, {} gives true, {x} gives false.
		/// </summary>
		static bool IsEmpty<T>(IEnumerable<T> list)
		{
			if (list == null)
				return true;

			return !list.Any();
		}

		static bool NotEmpty<T>(IEnumerable<T> list)
		{
			return !IsEmpty(list);
		}

		/// <summary>
		/// Returns the resource label for member or not member, using the membership flags on the
		/// object passed in; returns an empty string if either argument is null. Every caller in
		/// this class checks membership first, so they all get the member label.
		/// </summary>
		static string GetAccessGroupMemberState(FullUserData user, AccessGroup group)
		{
			if (user == null || group == null)
			{
				return String.Empty;
			}

			var state = user.IsAccessGroupMember(group.Id)
				? UserManagementResources.AUDIT_TRAIL_ACCESS_GROUP_MEMBER_STATE_MEMBER
				: UserManagementResources.AUDIT_TRAIL_ACCESS_GROUP_MEMBER_STATE_NOT_MEMBER;

			return state;
		}

		/// <summary>
		/// Replaces both snapshot maps with empty ones, so groups and users captured by an earlier
		/// phase don't show up in the next phase's audit record.
		/// </summary>
		void PrepareAuditTrailData()
		{
			m_OriginalAccessGroups = new Dictionary<Guid, AccessGroup>();
			m_AffectedUsers = new Dictionary<Guid, FullUserData>();
		}

		/// <summary>
		/// The first registration of an Id wins and later calls for the same Id return early. The
		/// stored object is the one built at the first call, before the caller modifies the user,
		/// so it holds the pre-phase state.
		/// </summary>
		static void AddCopyOfUserIfNotAlreadyThere(Dictionary<Guid, FullUserData> userDict, FullUserData user)
		{
			if (userDict.ContainsKey(user.Id))
			{
				return;
			}

			userDict[user.Id] = new FullUserData(user);
		}

		/// <summary>
		/// Same first-wins rule as for users, keyed by group Id.
		/// </summary>
		static void AddCopyOfAccessGroupIfNotAlreadyThere(Dictionary<Guid, AccessGroup> groupDict, AccessGroup group)
		{
			if (groupDict.ContainsKey(group.Id))
			{
				return;
			}

			groupDict[group.Id] = new AccessGroup(group);
		}

		/// <summary>
		/// Creates the map lazily, so a registration still works if PrepareAuditTrailData was not
		/// called first.
		/// </summary>
		void RegisterOriginalAccessGroup(AccessGroup group)
		{
			if (m_OriginalAccessGroups == null)
			{
				m_OriginalAccessGroups = new Dictionary<Guid, AccessGroup>();
			}

			AddCopyOfAccessGroupIfNotAlreadyThere(m_OriginalAccessGroups, group);
		}

		void RegisterAffectedUser(FullUserData user)
		{
			if (m_AffectedUsers == null)
			{
				m_AffectedUsers = new Dictionary<Guid, FullUserData>();
			}

			AddCopyOfUserIfNotAlreadyThere(m_AffectedUsers, user);
		}

		/// <summary>
		/// Uses the dictionary as a set, and its values are unused. It collects each snapshot
		/// group's old org unit, the org unit that group has now, and each affected user's org
		/// unit. Example: a group moved from A to B, with a member in C, gives {A, B, C}; a deleted
		/// group is no longer found, so only its old org unit is added.
		/// </summary>
		IEnumerable<Guid> GetAllAffectedOrgUnits()
		{
			var allAffectedOrgUnits = new Dictionary<Guid, int>();

			if (m_OriginalAccessGroups != null)
			{
				foreach (var original in m_OriginalAccessGroups.Values)
				{
					allAffectedOrgUnits[original.OrgUnit] = 1;

					var current = Module.FindAccessGroup(original.Id);
					if (current != null)
					{
						allAffectedOrgUnits[current.OrgUnit] = 1;
					}
				}
			}

			if (m_AffectedUsers != null)
			{
				foreach (var user in m_AffectedUsers.Values)
				{
					allAffectedOrgUnits[user.OrgUnit] = 1;
				}
			}

			return allAffectedOrgUnits.Keys;
		}

		/// <summary>
		/// Writes the same record once per affected org unit under the source label "User Manager";
		/// with no affected org units nothing is written.
		/// </summary>
		void AddAuditTrailRecordToAllAffectedOrgUnits(AdminAuditTrailRecord record)
		{
			foreach (var orgUnit in GetAllAffectedOrgUnits())
			{
				Module.AddAuditTrail(orgUnit, "User Manager", record);
			}
		}

		/// <summary>
		/// Builds the text "&lt;changed&gt;: f1, f2" from the resource names of the fields that
		/// differ. For members, it scans the module's current users, and only users with a snapshot
		/// are compared, because only they were touched in this phase. The first user whose
		/// membership in the group differs from the snapshot adds the members label. Example: a
		/// rename plus one added user gives "&lt;changed&gt;: &lt;name&gt;, &lt;members&gt;"; no
		/// differences leave an empty list after ": ".
		/// </summary>
		string GetChangedFields(AccessGroup originalGroup, AccessGroup changedGroup)
		{
			if (originalGroup == null || changedGroup == null)
			{
				return String.Empty;
			}

			var fields = new List<string>();

			if (originalGroup.Name != changedGroup.Name)
				fields.Add(UserManagementResources.AGROUP_SETTING_NAME);

			if (originalGroup.OrgUnit != changedGroup.OrgUnit)
				fields.Add(UserManagementResources.AGROUP_SETTING_ORG_UNIT);

			if (originalGroup.Description != changedGroup.Description)
				fields.Add(UserManagementResources.AGROUP_SETTING_DESCRIPTION);

			if (m_AffectedUsers != null)
			{
				var foundChanges = false;
				foreach (var user in Module.Users)
				{
					FullUserData originalUser;
					m_AffectedUsers.TryGetValue(user.Id, out originalUser);
					if (originalUser != null)
					{
						if (user.IsAccessGroupMember(originalGroup.Id) != originalUser.IsAccessGroupMember(originalGroup.Id))
						{
							foundChanges = true;
							break;
						}
					}
				}

				if (foundChanges)
					fields.Add(UserManagementResources.AGROUP_SETTING_MEMBERS);
			}


			return UserManagementResources.AUDIT_TRAIL_CHANGED + ": " + String.Join(", ", fields);
		}

		/// <summary>
		/// Writes the deletion record. The original tree lists each deleted group and the members
		/// it had, read from the user snapshots, because the live users have already lost that
		/// membership. AffectedObject is the group name for exactly one group and otherwise a count
		/// string, which includes the zero case.
		/// </summary>
		void AddDeletedAccessGroupsAuditTrail()
		{
			var deletedGroups = m_OriginalAccessGroups == null
				? new List<AccessGroup>()
				: new List<AccessGroup>(m_OriginalAccessGroups.Values);

			var nameResolver = Module.CreateDefaultNameResolver();
			// The deleted groups are already removed from the module, so they are added to the
			// resolver that WriteTo uses below.
			nameResolver.AddAccessGroups(deletedGroups);

			var auditTrailRec = Module.CreateAuditTrailRecordFromCommand(Command, null);

			auditTrailRec.Operation = "DeletedAccessGroup";

			var origWriter = new CmUnifiedDataWriter();
			var origRoot = origWriter.Target.AddSubObject("DeletedAccessGroups", typeof(IEnumerable<AccessGroup>).Name);

			// The changed tree is left as just an empty root, since a deleted group has no changed
			// version.
			var changedWriter = new CmUnifiedDataWriter();
			var changedRoot = changedWriter.Target.AddSubObject("DeletedAccessGroups", typeof(IEnumerable<AccessGroup>).Name);

			if (deletedGroups.Count == 1)
			{
				auditTrailRec.AffectedObject = deletedGroups[0].Name;
			}
			else
			{
				auditTrailRec.AffectedObject = String.Format(CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_ACCESS_GROUP_COUNT_1, deletedGroups.Count);
			}

			var accessGroupNames = deletedGroups.Cast<AccessGroup>().Select(ag => ag.Name);
			auditTrailRec.AdditionalInformation = UserManagementResources.AUDIT_TRAIL_ACCESS_GROUPS + ": " + String.Join(", ", accessGroupNames);

			foreach (var accessGroup in deletedGroups)
			{
				var origGroup = origRoot.AddSubObjectNotLocalizable(accessGroup.Name, typeof(AccessGroup).Name);
				accessGroup.WriteTo(origGroup, nameResolver);

				var origMembers = origGroup.AddSubObject("AccessGroupMembers", typeof(IEnumerable<FullUserData>).Name);
				if (m_AffectedUsers != null)
				{
					foreach (var member in m_AffectedUsers.Values)
					{
						if (member.IsAccessGroupMember(accessGroup.Id))
						{
							var state = GetAccessGroupMemberState(member, accessGroup);
							origMembers.WritePropertyNotLocalizable(member.Name, state);
						}
					}
				}
			}

			auditTrailRec.SetDetails(new DetailsPair { OriginalVersion = origWriter.RootNode, ChangedVersion = changedWriter.RootNode });

			AddAuditTrailRecordToAllAffectedOrgUnits(auditTrailRec);

		}

		/// <summary>
		/// Writes the creation record: the original tree is only an empty root, and the changed
		/// tree lists each created group as stored after adding. Unlike the delete record, no
		/// AdditionalInformation is set.
		/// </summary>
		void AddCreatedAccessGroupsAuditTrail()
		{
			var createdGroups = m_OriginalAccessGroups == null
				? new List<AccessGroup>()
				: new List<AccessGroup>(m_OriginalAccessGroups.Values);

			var nameResolver = Module.CreateDefaultNameResolver();

			var auditTrailRec = Module.CreateAuditTrailRecordFromCommand(Command, null);

			auditTrailRec.Operation = "CreatedAccessGroup";

			var origWriter = new CmUnifiedDataWriter();
			var origRoot = origWriter.Target.AddSubObject("CreatedAccessGroups", typeof(IEnumerable<AccessGroup>).Name);

			var changedWriter = new CmUnifiedDataWriter();
			var changedRoot = changedWriter.Target.AddSubObject("CreatedAccessGroups", typeof(IEnumerable<AccessGroup>).Name);

			if (createdGroups.Count == 1)
			{
				auditTrailRec.AffectedObject = createdGroups[0].Name;
			}
			else
			{
				auditTrailRec.AffectedObject = String.Format(CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_ACCESS_GROUP_COUNT_1, createdGroups.Count);
			}

			foreach (var accessGroup in createdGroups)
			{
				var createdGroup = changedRoot.AddSubObjectNotLocalizable(accessGroup.Name, typeof(AccessGroup).Name);
				accessGroup.WriteTo(createdGroup, nameResolver);

				var createdMembers = createdGroup.AddSubObject("AccessGroupMembers", typeof(IEnumerable<FullUserData>).Name);

				if (m_AffectedUsers != null)
				{
					foreach (var member in m_AffectedUsers.Values)
					{
						// Reads the live user rather than the snapshot, because the snapshot holds
						// the state from before this phase.
						var currMember = Module.FindUser(member.Id);
						if (currMember != null && currMember.IsAccessGroupMember(accessGroup.Id))
						{
                            var state = GetAccessGroupMemberState(currMember, accessGroup);
							createdMembers.WritePropertyNotLocalizable(currMember.Name, state);
						}
					}
				}
			}

			auditTrailRec.SetDetails(new DetailsPair { OriginalVersion = origWriter.RootNode, ChangedVersion = changedWriter.RootNode });

			AddAuditTrailRecordToAllAffectedOrgUnits(auditTrailRec);
		}

		/// <summary>
		/// Writes one record for the combined change phase, and returns without writing one if no
		/// group was registered. For a single group it records the name and the changed-field list;
		/// for several groups it records a count and all names. Each group goes into both trees
		/// under its Id as key, so the two versions can be paired even after a rename.
		/// </summary>
		void AddChangedAccessGroupsAuditTrail()
		{
			var originalGroups = m_OriginalAccessGroups == null
				? new List<AccessGroup>()
				: new List<AccessGroup>(m_OriginalAccessGroups.Values);

			if (originalGroups.Count < 1)
			{
				return;
			}

			var originalUsers = m_AffectedUsers ?? new Dictionary<Guid, FullUserData>();

			var nameResolver = Module.CreateDefaultNameResolver();

			var auditTrailRec = Module.CreateAuditTrailRecordFromCommand(Command, null);

			auditTrailRec.Operation = "ChangedAccessGroup";

			AccessGroup singleGroup;
			if (originalGroups.Count == 1)
			{
				singleGroup = originalGroups[0];

				auditTrailRec.AffectedObject = singleGroup.Name;

				var changedGroup = Module.FindAccessGroup(singleGroup.Id);
				if (changedGroup != null)
				{
					auditTrailRec.AdditionalInformation = GetChangedFields(singleGroup, changedGroup);
				}
			}
			else
			{
				auditTrailRec.AffectedObject = String.Format(CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_ACCESS_GROUP_COUNT_1, originalGroups.Count);
				var accessGroupNames = originalGroups.Cast<AccessGroup>().Select(ag => ag.Name);
				auditTrailRec.AdditionalInformation = UserManagementResources.AUDIT_TRAIL_ACCESS_GROUPS + ": " + String.Join(", ", accessGroupNames);
			}

			var origWriter = new CmUnifiedDataWriter();
			var origRoot = origWriter.Target.AddSubObject("ChangedAccessGroups", typeof(IEnumerable<AccessGroup>).Name);

			var changedWriter = new CmUnifiedDataWriter();
			var changedRoot = changedWriter.Target.AddSubObject("ChangedAccessGroups", typeof(IEnumerable<AccessGroup>).Name);

			foreach (var origGroup in originalGroups)
			{
				var key = origGroup.Id.ToString();

				var origGroupSub = origRoot.AddSubObjectNotLocalizable(origGroup.Name, typeof(AccessGroup).Name, key);
				origGroup.WriteTo(origGroupSub, nameResolver);
				
				var origMembers = origGroupSub.AddSubObject("AccessGroupMembers", typeof(FullUserData).Name);
				// Rebuilds membership as it was before the phase: a user touched in this phase is
				// read from the snapshot, and any other user is read live because nothing in this
				// phase changed it. Example: user U added to G now has a snapshot saying not
				// member, so U is missing here but appears in the changed list.
				foreach (var origUser in Module.Users)
				{
					FullUserData actionUser;
					originalUsers.TryGetValue(origUser.Id, out actionUser);
					if (actionUser == null) actionUser = origUser;

					if (actionUser.IsAccessGroupMember(origGroup.Id))
					{
                      var state = GetAccessGroupMemberState(actionUser, origGroup);
						origMembers.WritePropertyNotLocalizable(actionUser.Name, state, actionUser.Id.ToString());
					}
				}

				// A group that no longer exists gets only an original entry and no changed entry.
				var changedGroup = Module.FindAccessGroup(origGroup.Id);
				if (changedGroup != null)
				{
					var changedGroupSub = changedRoot.AddSubObjectNotLocalizable(changedGroup.Name, typeof(AccessGroup).Name, key);
					changedGroup.WriteTo(changedGroupSub, nameResolver);

					var changedMembers = changedGroupSub.AddSubObject("AccessGroupMembers", typeof(FullUserData).Name);
					foreach (var changedUser in Module.Users)
					{
						if (changedUser.IsAccessGroupMember(origGroup.Id))
						{
                          var state = GetAccessGroupMemberState(changedUser, origGroup);
							changedMembers.WritePropertyNotLocalizable(changedUser.Name, state, changedUser.Id.ToString());
						}
					}
				}

			}

			auditTrailRec.SetDetails(new DetailsPair { OriginalVersion = origWriter.RootNode, ChangedVersion = changedWriter.RootNode });
			AddAuditTrailRecordToAllAffectedOrgUnits(auditTrailRec);
		}

		/// <summary>
		/// Validates ids and names before anything is modified, so an invalid command throws and
		/// leaves the module unchanged. Create names are compared only against groups that exist at
		/// this point. RemoveMembers user ids are not checked here; the removal loop later skips
		/// users it cannot find.
		/// </summary>
		void CheckCommand()
		{
			if (Command.Delete != null)
			{
				Module.CheckValidAccessGroupIds(Command.Delete);
			}

			if (Command.Create != null)
			{
				foreach (var ag in Command.Create)
				{
					var existingAccessGroup = Module.FindAccessGroup(ag.Name);
					if (existingAccessGroup != null)
					{
						throw new UserManagementException(String.Format(UserManagementResources.ERR_DUPLICATE_ACCESS_GROUP_NAME_1, ag.Name), UserManagementError.DuplicateName);
					}
				}
			}

			if (Command.Change != null)
			{
				Module.CheckValidAccessGroupIds(Command.Change.Select(item => item.Id));
			}

			if (Command.AddMembers != null)
			{
				Module.CheckValidAccessGroupIds(Command.AddMembers.Select(item => item.AccessGroupId));

				foreach (var membershipChange in Command.AddMembers)
				{
					Module.CheckValidUserIds(membershipChange.UserIds);
				}
			}

			if (Command.RemoveMembers != null)
			{
				Module.CheckValidAccessGroupIds(Command.RemoveMembers.Select(item => item.AccessGroupId));
			}
		}

		/// <summary>
		/// Checks membership rights. An unrestricted assign right passes at once. Otherwise the
		/// allowed set is the restricted list, or empty when there is no assign right at all. Only
		/// lists with UserCount &gt; 0 are tested, so an empty add or remove list never fails. For
		/// an org unit change other than to the common org unit on a group that is not assignable,
		/// the check fails if any current member would be invisible in the new org unit, because
		/// RemoveInvalidMembers would drop that member.
		/// </summary>
		void CheckUserManagementAccessRights_AssignMembers(EffectiveUserAdminRights rights)
		{
			if (rights.AssignAccessGroups && !rights.RestrictAssignableAccessGroups)
			{
				return;
			}

			var assignableIds = rights.AssignAccessGroups ? rights.AssignableAccessGroups : new List<Guid>();
			var addMemberGroupIds = Command.AddMembers == null ? null : Command.AddMembers.Cast<AccessGroupMemberList>().Where(lst => lst.UserCount > 0).Select(lst => lst.AccessGroupId);
			var removeMemberGroupIds = Command.RemoveMembers == null ? null : Command.RemoveMembers.Cast<AccessGroupMemberList>().Where(lst => lst.UserCount > 0).Select(lst => lst.AccessGroupId);

			if (!AdminAccessCheck.AreAllAllowed(addMemberGroupIds, assignableIds) || !AdminAccessCheck.AreAllAllowed(removeMemberGroupIds, assignableIds))
			{
				throw UserManagementAdminAccessDeniedException.CannotAddRemoveThisAccessGroupMembers();
			}

			if (Command.Change != null)
			{
				foreach (var ag in Command.Change)
				{
					var newOrgUnit = ag.OrgUnit;

					if (newOrgUnit == OrgUnit.CommonOrgUnit.Id)
						continue;

					var currAccessGroup = Module.FindAccessGroup(ag.Id);
					if (currAccessGroup != null && currAccessGroup.OrgUnit != newOrgUnit)
					{
						if (!assignableIds.Contains(ag.Id))
						{
							var affectedUsers = Module.Users
								.Cast<FullUserData>()
								.Where(user => user.IsAccessGroupMember(ag.Id))
								.Where(user => !Module.IsUserVisibleForOrgUnit(newOrgUnit, user));

							if (affectedUsers.Any())
							{
								throw UserManagementAdminAccessDeniedException.CannotRemoveAccessGroupMembersAfterOrgUnitChange();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Deleting a group strips its members, so a group that still has members may only be
		/// deleted if it is assignable for this admin. Ids that match no group are skipped here.
		/// </summary>
		void CheckUserManagementAccessRights_UnassignMembersDuringDelete(EffectiveUserAdminRights rights)
		{
			if (IsEmpty(Command.Delete))
			{
				return;
			}

			foreach (var agId in Command.Delete)
			{
				var accessGroup = Module.FindAccessGroup(agId);
				if (accessGroup != null)
				{
					var existingMemberIds = Module.GetAccessGroupMembers(agId);
					if ((existingMemberIds.Any() && !rights.IsAssignableAccessGroup(agId)))
					{
						throw UserManagementAdminAccessDeniedException.CannotRemoveAccessGroupMembersDuringDelete();
					}
				}
			}
		}

		/// <summary>
		/// Order: the caller must be an admin, full admins skip every further check, and structural
		/// changes need the manage right. An empty Create, Change or Delete list counts as no
		/// change, and membership rights are checked last.
		/// </summary>
		void CheckUserManagementAccessRights()
		{
			AdminAccessCheck.CheckLoggedOnUserIsAdmin(Module, Command);

			var loggedOnUserRights = Module.FindOrCreateUserAdminRights(Command.LoggedOnUser);

			if (loggedOnUserRights.FullAdminRights)
			{
				return;
			}

			var eLOUR = new EffectiveUserAdminRights(loggedOnUserRights);

			// check general AG administration right
			if (!eLOUR.ManageAccessGroups)
			{
				if (NotEmpty(Command.Change) || NotEmpty(Command.Create) || NotEmpty(Command.Delete))
				{
					throw UserManagementAdminAccessDeniedException.CannotManageAccessGroups();
				}
			}

			CheckUserManagementAccessRights_AssignMembers(eLOUR);
			CheckUserManagementAccessRights_UnassignMembersDuringDelete(eLOUR);
		}


		/// <summary>
		/// Removes membership for each user who is not visible for the group's org unit. Each user
		/// is snapshotted before removal and their org unit is marked dirty. The caller passes the
		/// command item, whose Id and OrgUnit match the group it has just updated.
		/// </summary>
		void RemoveInvalidMembers(AccessGroup group)
		{
			foreach (var user in Module.Users)
			{
				if (!Module.IsUserVisibleForOrgUnit(group.OrgUnit, user))
				{
					if (user.IsAccessGroupMember(group.Id))
					{
						RegisterAffectedUser(user);
						user.RemoveAccessGroup(group.Id);
						Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
					}
				}
			}
		}

		/// <summary>
		/// For each existing id, it snapshots the group, strips it from every member (snapshotting
		/// each user before the removal), removes the group and marks the org units dirty. Unknown
		/// ids are skipped. The record is written once after the loop.
		/// </summary>
		void ManageAccessGroups_Delete()
		{
			if (Command.Delete == null)
			{
				return;
			}

			PrepareAuditTrailData();

			foreach (var id in Command.Delete)
			{
				var accessGroup = Module.FindAccessGroup(id);
				if (accessGroup != null)
				{
					RegisterOriginalAccessGroup(accessGroup);

					foreach (var user in Module.Users)
					{
						if (user.IsAccessGroupMember(id))
						{
							RegisterAffectedUser(user);
							user.RemoveAccessGroup(id);
							Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
						}
					}

					Module.RemoveAccessGroup(id);
					Module.MarkOrgUnitDataAsDirty(accessGroup.OrgUnit);
				}
			}

			AddDeletedAccessGroupsAuditTrail();
		}

		/// <summary>
		/// Gives each command group a new Guid, which changes the command object itself, and adds
		/// it to the module. The snapshot is taken after adding, so it holds the created state used
		/// by the creation record.
		/// </summary>
		void ManageAccessGroups_Create()
		{
			if (Command.Create == null)
			{
				return;
			}

			PrepareAuditTrailData();

			foreach (var accessGroup in Command.Create)
			{
				accessGroup.Id = Guid.NewGuid();
				Module.AddAccessGroup(accessGroup);
				Module.MarkOrgUnitDataAsDirty(accessGroup.OrgUnit);

				RegisterOriginalAccessGroup(accessGroup);
			}

			AddCreatedAccessGroupsAuditTrail();
		}

		/// <summary>
		/// Skips groups that are unknown or equal to the request. A copy is registered before name,
		/// description and org unit are overwritten, and both the old and the new org unit are
		/// marked dirty.
		/// </summary>
		void ManageAccessGroups_ChangeAccessGroupData()
		{
			if (Command.Change == null)
			{
				return;
			}

			foreach (var ag in Command.Change)
			{
				var currentAccessGroup = Module.FindAccessGroup(ag.Id);
				if (currentAccessGroup == null)
				{
					continue;
				}

				if (currentAccessGroup.Equals(ag))
				{
					continue;
				}

				var origGroup = new AccessGroup(currentAccessGroup);
				RegisterOriginalAccessGroup(origGroup);

				currentAccessGroup.Name = ag.Name;
				currentAccessGroup.Description = ag.Description;
				currentAccessGroup.OrgUnit = ag.OrgUnit;

				RemoveInvalidMembers(ag);

				Module.MarkOrgUnitDataAsDirty(origGroup.OrgUnit);
				Module.MarkOrgUnitDataAsDirty(ag.OrgUnit);
			}
		}

		/// <summary>
		/// Adds a user only if both the user and the group exist, the user is visible for the
		/// group's org unit and the user is not yet a member; other ids are skipped without error.
		/// The group and user are snapshotted only on a real change, so no-op entries don't reach
		/// the audit.
		/// </summary>
		void ManageAccessGroups_AddMembers()
		{
			if (Command.AddMembers == null)
			{
				return;
			}

			foreach (var membership in Command.AddMembers)
			{
				var accessGroupId = membership.AccessGroupId;

				var accessGroup = Module.FindAccessGroup(accessGroupId);

				foreach (var userId in membership.UserIds)
				{
					var user = Module.FindUser(userId);
					if (user != null && accessGroup != null && Module.IsUserVisibleForOrgUnit(accessGroup.OrgUnit, user))
					{
						if (!user.IsAccessGroupMember(accessGroupId))
						{
							RegisterOriginalAccessGroup(accessGroup);
							RegisterAffectedUser(user);
							user.AddAccessGroup(accessGroupId);
							Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
						}
					}
				}
			}
		}

		/// <summary>
		/// An existing group is registered even if no user is actually removed from it, so it still
		/// gets a changed record, with identical original and changed versions when nothing else
		/// touched it.
		/// </summary>
		void ManageAccessGroups_RemoveMembers()
		{
			if (Command.RemoveMembers == null)
			{
				return;
			}

			foreach (var membership in Command.RemoveMembers)
			{
				var accessGroupId = membership.AccessGroupId;

				var accessGroup = Module.FindAccessGroup(accessGroupId);
				if (accessGroup != null)
				{
					RegisterOriginalAccessGroup(accessGroup);
				}

				foreach (var userId in membership.UserIds)
				{
					var user = Module.FindUser(userId);
					if (user != null && user.IsAccessGroupMember(accessGroupId))
					{
						RegisterOriginalAccessGroup(accessGroup);
						RegisterAffectedUser(user);
						user.RemoveAccessGroup(accessGroupId);
						Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
					}
				}
			}
		}

		/// <summary>
		/// A single reset covers all three steps, so one record describes them and each user
		/// snapshot holds the state from before the first step. Change runs before AddMembers, so
		/// added users are checked against the group's new org unit.
		/// </summary>
		void ManageAccessGroups_ChangeAccessGroupsAndMembers()
		{
			PrepareAuditTrailData();

			ManageAccessGroups_ChangeAccessGroupData();
			ManageAccessGroups_AddMembers();
			ManageAccessGroups_RemoveMembers();

			AddChangedAccessGroupsAuditTrail();
		}

		/// <summary>
		/// Both checks run before any change. Deletion runs first, so later Change or AddMembers
		/// entries that name deleted ids find no group and are skipped.
		/// </summary>
		public void Execute()
		{
			CheckCommand();
			CheckUserManagementAccessRights();

			ManageAccessGroups_Delete();
			ManageAccessGroups_Create();
			ManageAccessGroups_ChangeAccessGroupsAndMembers();

			// must be after all others because if Create then return value must contain all access groups
			m_Result = new ManageAccessGroupsResult();
			if (Command.ReturnAccessGroupList)
			{
				m_Result.AccessGroups = Module.AccessGroups;
			}
		}

		XmlCmUserModule m_Module;
		ManageAccessGroupsCommand m_Command;
		ManageAccessGroupsResult m_Result;
		/// <summary>
		/// Snapshot maps keyed by Id for the current phase; they are shared by the register
		/// methods, the audit builders and GetAllAffectedOrgUnits.
		/// </summary>
		Dictionary<Guid, AccessGroup> m_OriginalAccessGroups;
		Dictionary<Guid, FullUserData> m_AffectedUsers;

	}
}
