/*
 * Deletes one or more users from the XML user module by id. Execute first validates all ids,
 * refuses the two built-in service users, and refuses deletion when the common org unit's policy
 * forbids it. It then checks the admin's delete right. Each found user is removed, its name
 * becomes a forbidden-name entry, and module and org-unit data are marked dirty. The removed users
 * are kept in m_DeletedUsers so CreateAuditTrail can write one record for all of them to every
 * affected org unit.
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
	/// <summary>
	/// Executes DeleteUser.
	/// </summary>
	internal class DeleteUserCommandExecutor
	{
		private XmlCmUserModule m_Module;
		private DeleteUserCommand m_Command;
		private DeleteUserResult m_Result;
		/// <summary>
		/// Filled by Execute with each deleted user once, keyed by Id; it is the audit trail's only
		/// source for users already removed from the module.
		/// </summary>
		private Dictionary<Guid, FullUserData> m_DeletedUsers;

		public DeleteUserCommandExecutor(XmlCmUserModule module, DeleteUserCommand command)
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
			m_Result = new DeleteUserResult();
		}

		public XmlCmUserModule Module
		{
			get { return (m_Module); }
		}

		public DeleteUserCommand Command
		{
			get { return (m_Command); }
		}

		public DeleteUserResult Result
		{
			get { return (m_Result); }
		}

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

		/// <summary>
		/// Merges the org units of every deleted user into one key set, so each org unit gets the
		/// record once even if several users touch it.
		/// </summary>
		private IEnumerable<Guid> GetAllAffectedOrgUnits()
		{
			Dictionary<Guid, int> affectedOrgUnits = new Dictionary<Guid, int>();

			foreach (FullUserData user in m_DeletedUsers.Values)
			{
				AddAllAffectedOrgUnitsTo(affectedOrgUnits, user);
			}

			return (affectedOrgUnits.Keys);
		}

		/// <summary>
		/// The policy check doesn't depend on the id, but since it runs in Execute's per-id loop,
		/// an empty id list skips it.
		/// </summary>
		private void CheckUserCanBeDeleted(Guid userId)
		{
			if (userId == UserManagerConst.USER_ID_INSTRUMENT_SERVER)
			{
				throw new UserManagementException(UserManagementResources.ERR_CANNOT_DELETE_INSTRUMENT_SERVER_USER, UserManagementError.InvalidUserId);
			}
			if (userId == UserManagerConst.USER_ID_SCHEDULER)
			{
				throw new UserManagementException(UserManagementResources.ERR_CANNOT_DELETE_SCHEDULER_USER, UserManagementError.InvalidUserId);
			}

			if (!Module.UserDatabasePoliciesOfCommonOrgUnit.AllowDeleteUsers)
			{
				throw new UserManagementException(UserManagementResources.ERR_CANNOT_DELETE_USER_BY_POLICY, UserManagementError.InvalidUserId);
			}
		}

		private void CreateAuditTrail()
		{
			if ((m_DeletedUsers == null) || (m_DeletedUsers.Count < 1))
			{
				return;
			}

			UserObjectNameResolver resolver = Module.CreateDefaultNameResolver();
			// The deleted users were already removed from the module, so they are handed to the
			// resolver before their data is written with it.
			resolver.AddUsers(m_DeletedUsers.Values);

			AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);
			record.Operation = "DeletedUser";
			// One user is named directly. For more users the affected object is the count
			// formatted with a resource string (3 users give that string with 3), and the names
			// are joined by commas in AdditionalInformation.
			if (m_DeletedUsers.Count == 1)
			{
				record.AffectedObject = m_DeletedUsers.First().Value.Name;
			}
			else
			{
				record.AffectedObject = String.Format(CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_USER_COUNT_1, m_DeletedUsers.Count);
			}
			IEnumerable<string> userNames = m_DeletedUsers.Values.Cast<FullUserData>().Select(
				(user) => { return (user.Name); }
			);
			record.AdditionalInformation = UserManagementResources.AUDIT_TRAIL_USERS + ": " + String.Join(", ", userNames);

			CmUnifiedDataWriter oldDataWriter = new CmUnifiedDataWriter();
			CmUnifiedDataWriter newDataWriter = new CmUnifiedDataWriter();
			// For deletion the users go into the original version, each under its name, and the
			// changed version stays empty.
			ICmFormattedSerializationTarget subTargetOld = oldDataWriter.Target.AddSubObject("DeletedUsers", typeof(IEnumerable<FullUserData>).Name);
			foreach (FullUserData deletedUser in m_DeletedUsers.Values)
			{
				var subUserOld = subTargetOld.AddSubObjectNotLocalizable(deletedUser.Name, typeof(FullUserData).Name);
				deletedUser.WriteTo(subUserOld, resolver);
			}
			record.SetDetails(new DetailsPair { OriginalVersion = oldDataWriter.RootNode, ChangedVersion = newDataWriter.RootNode });

			IEnumerable<Guid> affectedOrgUnits = GetAllAffectedOrgUnits();
			foreach (Guid oeId in affectedOrgUnits)
			{
				Module.AddAuditTrail(oeId, "User Manager", record);
			}
		}

		private static ForbiddenUserNameEntry CreateForbiddenUserNameEntryFor(FullUserData user)
		{
			ForbiddenUserNameEntry entry = new ForbiddenUserNameEntry(user, ForbiddenUserNameEntry.EntryType.UserDeleted, null);
			return (entry);
		}

		private void CheckUserManagementAccessRights()
		{
			AdminAccessCheck.CheckLoggedOnUserIsAdmin(Module, Command);

			UserAdminRights rights = Module.FindOrCreateUserAdminRights(Command.LoggedOnUser);
			if (!rights.DeleteUsers)
			{
				throw UserManagementAdminAccessDeniedException.CannotDeleteUsers();
			}
		}

		public void Execute()
		{
			IEnumerable<Guid> userIds = Command.UserIdList;
			// Every id is checked and the delete right is verified before any user is removed, so
			// a protected id or a missing right stops the request with nothing deleted.
			Module.CheckValidUserIds(userIds);
			foreach (Guid userId in userIds)
			{
				CheckUserCanBeDeleted(userId);
			}

			CheckUserManagementAccessRights();

			m_DeletedUsers = new Dictionary<Guid, FullUserData>();
			foreach (Guid userId in userIds)
			{
				FullUserData user = Module.FindUser(userId);
				if (user != null)
				{
					// One entry per Id, so a user listed twice is counted once in the audit trail.
					if (!m_DeletedUsers.ContainsKey(user.Id))
					{
						m_DeletedUsers[user.Id] = user;
					}
					Module.RemoveUser(userId);
					Module.AddForbiddenUserNameEntry(CreateForbiddenUserNameEntryFor(user));
					Module.MarkManagementDataAsDirty();
					Module.MarkOrgUnitDataAsDirty(user.OrgUnit);
				}
			}
			CreateAuditTrail();
		}
	}
}
