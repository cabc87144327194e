/*
 * Creates a new user, or clones one from an existing user, in the XML user module after checking
 * the logged-on administrator's rights. Execute runs the whole sequence. It checks rights, names
 * and the Id, validates the org unit, roles and access groups, then adds the user with no admin
 * rights, rehashes its passwords, clears any forbidden-name entry, marks data dirty and writes an
 * audit trail. The command's UserData is the object handed to AddUser, so a new Id set on it is
 * what the audit lookup uses later. Create and clone requests differ only in which rights check
 * runs and in the audit operation name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
	internal class CreateUserCommandExecutor
	{
		private XmlCmUserModule m_Module;
		private CreateUserCommand m_Command;
		private CreateUserResult m_Result;

		public CreateUserCommandExecutor(XmlCmUserModule module, CreateUserCommand command)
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
			m_Result = new CreateUserResult();
		}

		public XmlCmUserModule Module
		{
			get { return (m_Module); }
		}

		public CreateUserCommand Command
		{
			get { return (m_Command); }
		}

		public CreateUserResult Result
		{
			get { return (m_Result); }
		}

		/// <summary>
		/// Collects the org units of the user and of each of its roles and access groups as
		/// dictionary keys. The values are unused, so the dictionary acts as a set and repeated org
		/// units collapse to one key. Role or group ids the module can't find are skipped.
		/// </summary>
		private void AddAllAffectedOrgUnitsTo(Dictionary<Guid, int> affectedOrgUnits, FullUserData user)
		{
			affectedOrgUnits[user.OrgUnit] = 1; // We don't care about this value so dummy "1".
			foreach (Guid roleId in user.Roles)
			{
				Role role = Module.FindRole(roleId);
				if (role != null)
				{
					affectedOrgUnits[role.OrgUnit] = 1; // We don't care about this value so dummy "1".
				}
			}
			foreach (Guid agId in user.AccessGroups)
			{
				AccessGroup ag = Module.FindAccessGroup(agId);
				if (ag != null)
				{
					affectedOrgUnits[ag.OrgUnit] = 1; // We don't care about this value so dummy "1".
				}
			}
		}

		private void CreateAuditTrail()
		{
			// Looks the user up by the command's Id, which Execute may have replaced at 269. If it
			// isn't found, no audit record is written.
			FullUserData newUserData = Module.FindUser(Command.UserData.Id);
			if (newUserData == null)
			{
				return;
			}

			AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);

			Guid cloneUserId = Command.CloneUserId;
			// A non-empty CloneUserId marks a clone request, which changes the operation name and
			// adds the source user's name to the details.
			bool haveClonedUser = (cloneUserId != Guid.Empty);
			record.Operation = (haveClonedUser ? "ClonedUser" : "CreatedUser");
			record.AffectedObject = newUserData.Name;

			CmUnifiedDataWriter oldDataWriter = new CmUnifiedDataWriter();
			CmUnifiedDataWriter newDataWriter = new CmUnifiedDataWriter();
			ICmFormattedSerializationTarget subTargetNew = newDataWriter.Target.AddSubObject("User", typeof(FullUserData).Name);
			IUserObjectNameResolver resolver = Module.CreateDefaultNameResolver();
			newUserData.WriteTo(subTargetNew, resolver);

			if (haveClonedUser)
			{
				string clonedUserName = Module.GetUserName(cloneUserId);
				subTargetNew.WriteProperty("ClonedUserName", clonedUserName);
			}

			// The original version is the root of a writer nothing was written to, since no user
			// existed before; the changed version holds the new user.
			record.SetDetails(new DetailsPair { OriginalVersion = oldDataWriter.RootNode, ChangedVersion = newDataWriter.RootNode });

			// Note that we must also add the new user to the AT, for this we add the new user's own Org-Unit as well.
			Dictionary<Guid, int> affectedOrgUnits = new Dictionary<Guid, int>();
			AddAllAffectedOrgUnitsTo(affectedOrgUnits, newUserData);
			affectedOrgUnits[newUserData.OrgUnit] = 1; // We don't care about this value so dummy "1".

			foreach (Guid oeId in affectedOrgUnits.Keys)
			{
				Module.AddAuditTrail(oeId, "User Manager", record);
			}
		}

		/// <summary>
		/// Both passwords get the same change time, and each hash is passed through
		/// UpdatePasswordHash with the user's Id, so this must run after Execute has settled the
		/// Id.
		/// </summary>
		private void UpdatePasswords(FullUserData user)
		{
			DateTime now = DateTime.Now;
			user.LogonPassword.LastChangeTime = now;
			user.LogonPassword.PasswordHash = PasswordData.UpdatePasswordHash(user.LogonPassword.PasswordHash, user.Id);
			user.SignaturePassword.LastChangeTime = now;
			user.SignaturePassword.PasswordHash = PasswordData.UpdatePasswordHash(user.SignaturePassword.PasswordHash, user.Id);
		}

		/// <summary>
		/// Role and access-group changes are measured against the source user as a symmetric
		/// difference. For example, source groups {A, B} and new groups {B, C} give changed {A, C}.
		/// That is refused if groups can't be assigned at all, or if assigning is restricted and A
		/// or C isn't assignable. Memberships copied unchanged from the source need no assign
		/// right.
		/// </summary>
		private void CheckUserManagementCloneRights(UserAdminRights rights)
		{
			if (!rights.CloneUsers)
			{
				throw UserManagementAdminAccessDeniedException.CannotCloneUsers();
			}

			if (rights.RestrictCloneableUsers)
			{
				if (!rights.CloneableUsers.Contains(Command.CloneUserId))
				{
					throw UserManagementAdminAccessDeniedException.CannotCloneThisUser();
				}
			}

			if (!rights.AssignAccessGroups || rights.RestrictAssignableAccessGroups)
			{
				FullUserData cloneSourceUser = Module.GetUser(Command.CloneUserId);

				FullUserData cloneDestUser = Command.UserData;
				IEnumerable<Guid> added = cloneDestUser.AccessGroups.Except(cloneSourceUser.AccessGroups);
				IEnumerable<Guid> removed = cloneSourceUser.AccessGroups.Except(cloneDestUser.AccessGroups);
				IEnumerable<Guid> changedAccessGroups = added.Union(removed);
				if (changedAccessGroups.Any() && (!rights.AssignAccessGroups))
				{
					throw UserManagementAdminAccessDeniedException.CannotCloneWithChangedAccessGroups();
				}

				if (rights.RestrictAssignableAccessGroups)
				{
					if (changedAccessGroups.Except(rights.AssignableAccessGroups).Any())
					{
						throw UserManagementAdminAccessDeniedException.CannotCloneWithThisChangedAccessGroup();
					}
				}
			}

			if (!rights.AssignRoles || rights.RestrictAssignableRoles)
			{
				FullUserData cloneSourceUser = Module.GetUser(Command.CloneUserId);

				FullUserData cloneDestUser = Command.UserData;
				IEnumerable<Guid> added = cloneDestUser.Roles.Except(cloneSourceUser.Roles);
				IEnumerable<Guid> removed = cloneSourceUser.Roles.Except(cloneDestUser.Roles);
				IEnumerable<Guid> changedRoles = added.Union(removed);
				if (changedRoles.Any() && (!rights.AssignRoles))
				{
					throw UserManagementAdminAccessDeniedException.CannotCloneWithChangedRoles();
				}

				if (rights.RestrictAssignableRoles)
				{
					if (changedRoles.Except(rights.AssignableRoles).Any())
					{
						throw UserManagementAdminAccessDeniedException.CannotCloneWithThisChangedRole();
					}
				}
			}
		}

		/// <summary>
		/// Without an assign right the new user must have no access groups (or roles). With a
		/// restricted right every requested one must be assignable, so requesting {A, C} with
		/// assignable {A} is refused because of C.
		/// </summary>
		private void CheckUserManagementCreateRights(UserAdminRights rights)
		{
			if (!rights.CreateUsers)
			{
				throw UserManagementAdminAccessDeniedException.CannotCreateUsers();
			}

			FullUserData user = Command.UserData;

			if (!rights.AssignAccessGroups)
			{
				if (user.AccessGroups.Any())
				{
					throw UserManagementAdminAccessDeniedException.CannotCreateWithThisAccessGroup();
				}
			}
			else if (rights.RestrictAssignableAccessGroups)
			{
				IEnumerable<Guid> forbiddenAssignedAccessGroups = user.AccessGroups.Except(rights.AssignableAccessGroups);
				if (forbiddenAssignedAccessGroups.Any())
				{
					throw UserManagementAdminAccessDeniedException.CannotCreateWithThisAccessGroup();
				}
			}
			if (!rights.AssignRoles)
			{
				if (user.Roles.Any())
				{
					throw UserManagementAdminAccessDeniedException.CannotCreateWithThisRole();
				}
			}
			else if (rights.RestrictAssignableRoles)
			{
				IEnumerable<Guid> forbiddenAssignedRoles = user.Roles.Except(rights.AssignableRoles);
				if (forbiddenAssignedRoles.Any())
				{
					throw UserManagementAdminAccessDeniedException.CannotCreateWithThisRole();
				}
			}
		}

		/// <summary>
		/// Full administrators skip the rest; otherwise a non-empty CloneUserId selects the clone
		/// rules and an empty one the create rules.
		/// </summary>
		private void CheckUserManagementAccessRights()
		{
			AdminAccessCheck.CheckLoggedOnUserIsAdmin(Module, Command);

			UserAdminRights rights = Module.FindOrCreateUserAdminRights(Command.LoggedOnUser);

			// Full administrator can do anything.
			if (rights.FullAdminRights)
			{
				return;
			}

			bool haveCloneSource = (Command.CloneUserId != Guid.Empty);
			if (haveCloneSource)
			{
				CheckUserManagementCloneRights(rights);
			}
			else
			{
				CheckUserManagementCreateRights(rights);
			}
		}

		public void Execute()
		{
			FullUserData user = Command.UserData;

			CheckUserManagementAccessRights();

			// Check for user with same name.
			if (Module.FindUser(user.Name) != null)
			{
				throw new UserManagementException(String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_DUPLICATE_USER_NAME_1, user.Name), UserManagementError.DuplicateUserName);
			}

			// Check for forbidden user name only if re-use of user names is not allowed
			if (!Module.UserDatabasePoliciesOfCommonOrgUnit.AllowReuseUserNames)
			{
				if (Module.FindForbiddenUserNameEntry(user.Name) != null)
				{
					throw new UserManagementException(String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_FORBIDDEN_USER_NAME_1, user.Name), UserManagementError.ForbiddenUserName);
				}
			}

			// A missing Id, or one already used by another user, is replaced with a fresh Guid;
			// the name checks above don't depend on it.
			if ((user.Id == Guid.Empty) || (Module.FindUser(user.Id) != null))
			{
				user.Id = Guid.NewGuid();
			}

			// Validation runs before AddUser, so an invalid org unit, role or access group stops
			// the request before the user is stored.
			Module.CheckValidOrgUnitId(user.OrgUnit);
			Module.CheckValidRoleIds(user.Roles);
			Module.CheckValidAccessGroupIds(user.AccessGroups);

			Module.AddUser(user);
			// The new user starts with no administration rights of its own, whatever the creating
			// admin holds.
			UserAdminRights rights = new UserAdminRights();
			rights.InitNoAccessRights();
			Module.SetUserAdminRights(user.Id, rights);
			UpdatePasswords(user);
			// This point is reached with an existing entry only when name reuse is allowed;
			// removing it changes management data, which is then marked dirty.
			if (Module.RemoveForbiddenUserNameEntry(user.Name))
			{
				Module.MarkManagementDataAsDirty();
			}
			Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
			CreateAuditTrail();
		}
	}
}
