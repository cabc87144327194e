using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
	internal class BulkChangeUserCommandExecutor
	{
		public XmlCmUserModule Module
		{
			get { return m_Module; } 
		}

		public BulkChangeUserCommand Command
		{
			get { return m_Command; }
		}

		public BulkChangeUserResult Result
		{
			get { return m_Result; }
		}

		private bool AllowRenameUsers
		{
			get { return m_AllowRenameUsers; }
		}

		private bool AllowReuseUserNames
		{
			get { return m_AllowReuseUserNames; }
		}
		
		public BulkChangeUserCommandExecutor( 
			XmlCmUserModule module,
			BulkChangeUserCommand command)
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
			m_Result = new BulkChangeUserResult();

			// The policies are read once when the executor is created, so all users in one command
			// are checked against the same rename and reuse rules.
			m_AllowRenameUsers = Module.UserDatabasePoliciesOfCommonOrgUnit.AllowRenameUsers;
			m_AllowReuseUserNames = Module.UserDatabasePoliciesOfCommonOrgUnit.AllowReuseUserNames;
		}

		public void Execute()
		{
			// An empty user list or no change flags skips all checks and writes no audit record.
			if (!Command.Users.Any() || Command.ChangeWhat == 0)
			{
				return;
			}

			// Every user is validated before any user is changed, so a failing check leaves the
			// database untouched.
			CheckCommandAndSaveOriginalUsers();

			foreach (FullUserData newUser in Command.Users)
			{
				UserAdminRights rights;
				// Missing rights stay null, and DoChangeUser then leaves that user's admin rights
				// unchanged.
				Command.AdminRights.TryGetValue(newUser.Id, out rights);
				DoChangeUser(newUser, rights);
			}

			// The result and the audit both hold each user once, even if the command lists a user
			// twice.
			foreach (FullUserData origUser in m_OriginalUsers.Values)
			{
				var changedUser = Module.FindUser(origUser.Id);
				if (changedUser != null)
				{
					Result.AddUser(changedUser);
				}
			}

			// The audit runs last, because it compares the saved copies with the users as they are
			// after the change.
			CreateAuditTrail();
		}
		
		private enum PasswordChangeType
		{
			NoChange,
			OldClientAllowed,
			OldClientForbidden,
			NewClient,
		}


		private static string AuthenticationTypeText(bool useLdap)
		{
			return useLdap ?
				 UserManagementResources.AUTHENTICATION_LDAP :
				 UserManagementResources.AUTHENTICATION_CM;
		}

		private static PasswordChangeType DetectPasswordChangeType(
			PasswordData oldPwd,
			PasswordData newPwd)
		{
			// An empty new hash means the client sent only the old-style hash. If that hash
			// matches the stored one, nothing changed. If it differs, the change is allowed only
			// while the user has no new-style hash yet, so an old client cannot overwrite a
			// new-style password.
			if (String.IsNullOrEmpty(newPwd.PasswordHash))
			{
				if (oldPwd.PasswordHashOld == newPwd.PasswordHashOld)
				{
					return PasswordChangeType.NoChange;
				}

				if (string.IsNullOrEmpty(oldPwd.PasswordHash))
				{
					return PasswordChangeType.OldClientAllowed;
				}

				return PasswordChangeType.OldClientForbidden;
			}
			else
			{
				// A non-empty hash counts as a password change only for the "PT" type code. Any
				// other code is treated as NoChange and leaves the stored password alone.
				string passwordType = PasswordData.GetPasswordHashTypeCode(newPwd.PasswordHash);

				if (passwordType == "PT")
				{
					return PasswordChangeType.NewClient;
				}

				return PasswordChangeType.NoChange;
			}
		}

		private static void ChangePasswordData(
			PasswordData passwordDataExisting, 
			PasswordData passwordDataNew,
			bool changeChangeInterval,
			bool changeLocked,
			bool changeCantBeChanged,
			bool changeMustBeChanged,
			bool changeUseLDAP)
		{
			if (changeChangeInterval)
			{
				passwordDataExisting.ChangeInterval = passwordDataNew.ChangeInterval;
			}

			if (changeLocked)
			{
				// WrongTries is reset only when the lock state actually flips to unlocked. Sending
				// "unlocked" for an already unlocked user leaves the counter as it is.
				if (passwordDataExisting.IsLocked != passwordDataNew.IsLocked)
				{
					passwordDataExisting.IsLocked = passwordDataNew.IsLocked;

					if (!passwordDataExisting.IsLocked)
					{
						passwordDataExisting.WrongTries = 0;
					}
				}
			}

			if (changeCantBeChanged)
			{
				passwordDataExisting.CantBeChanged = passwordDataNew.CantBeChanged;
			}

			if (changeMustBeChanged)
			{
				passwordDataExisting.MustBeChanged = passwordDataNew.MustBeChanged;
			}

			if (changeUseLDAP)
			{
				passwordDataExisting.UseLDAP = passwordDataNew.UseLDAP;
			}
		}

		/// <summary>
		/// Falls back to the live rights when no saved copy exists, such as before
		/// CheckCommandAndSaveOriginalUsers has run.
		/// </summary>
		private UserAdminRights FindOrCreateOriginalUserAdminRights(Guid userId)
		{
			UserAdminRights rights = null;
			if (m_OriginalRights != null)
			{
				m_OriginalRights.TryGetValue(userId, out rights);
			}

			if (rights == null)
			{
				rights = Module.FindOrCreateUserAdminRights(userId);
			}

			return rights;
		}

		/// remove AccessGroups which are not common group and in not orgnzation
		private IEnumerable<Guid> RemoveInvalidAccessGroups(IEnumerable<Guid> groupIds, Guid targetOrgUnitId)
		{
			// For duplicate entry elimination.
			Dictionary<Guid, int> groupIdsCleaned = new Dictionary<Guid, int>();
			// Every id is first added once, and ids owned by a foreign org unit are then removed.
			// Unknown ids, which FindAccessGroup returns as null, are kept. With input {A, A, B},
			// where B belongs to another unit, the result is {A}.
			foreach (Guid id in groupIds)
			{
				groupIdsCleaned[id] = 1;
			}

			foreach (Guid accessGroupId in groupIds)
			{
				AccessGroup accessgroup = Module.FindAccessGroup(accessGroupId);
				if (accessgroup != null
					&& accessgroup.OrgUnit != OrgUnit.CommonOrgUnit.Id
					&& accessgroup.OrgUnit != targetOrgUnitId)
				{
					groupIdsCleaned.Remove(accessGroupId);
				}
			}

			// The keys are returned as a live view of the dictionary's key collection. Callers
			// store it directly as the user's list.
			return groupIdsCleaned.Keys;
		}

		private void RemoveInvalidAccessGroups(FullUserData user)
		{
			user.AccessGroups = RemoveInvalidAccessGroups(user.AccessGroups, user.OrgUnit);
		}

		/// remove Roles which are not common group and in not orgnzation
		private IEnumerable<Guid> RemoveInvalidRoles(IEnumerable<Guid> roleIds, Guid targetOrgUnitId)
		{
			// For duplicate entry elimination.
			Dictionary<Guid, int> roleIdsCleaned = new Dictionary<Guid, int>();
			// Same filtering as for access groups. Roles of the common org unit or the target org
			// unit survive, and duplicates collapse to one entry.
			foreach (Guid id in roleIds)
			{
				roleIdsCleaned[id] = 1;
			}

			foreach (Guid roleId in roleIds)
			{
				Role role = Module.FindRole(roleId);
				if (role != null
					 && role.OrgUnit != OrgUnit.CommonOrgUnit.Id
					 && role.OrgUnit != targetOrgUnitId)
				{
					roleIdsCleaned.Remove(roleId);
				}
			}

			return roleIdsCleaned.Keys;
		}

		private void RemoveInvalidRoles(FullUserData user)
		{
			user.Roles = RemoveInvalidRoles(user.Roles, user.OrgUnit);
		}

		private void AddAllAffectedOrgUnitsTo(Dictionary<Guid, int> affectedOrgUnits, FullUserData user)
		{
			// This runs after DoChangeUser, so FindUser returns the changed user, while the
			// parameter is the saved copy from before the change.
			FullUserData originalUser = Module.FindUser(user.Id);

			// the org unit of the user before the change
			affectedOrgUnits[user.OrgUnit] = 1;
			// the org unit of the user after the change
			if (Command.ChangeOrgUnit && originalUser != null)
			{
				affectedOrgUnits[originalUser.OrgUnit] = 1;
			}

			// A user deleted in the meantime contributes only its own org unit.
			if (originalUser == null)
			{
				return;
			}

			// the org units of the roles added or removed by the change
			IEnumerable<Guid> userRoles = user.Roles;
			IEnumerable<Guid> originalUserRoles = originalUser.Roles;
			// Only roles present on one side are counted. For example, from {R1, R2} to {R2, R3},
			// the org units of R1 and R3 are added. R2's unit is not added through roles.
			IEnumerable<Guid> rolesRemoved = originalUserRoles.Except(userRoles);
			IEnumerable<Guid> rolesAdded = userRoles.Except(originalUserRoles);
			IEnumerable<Guid> rolesXored = rolesRemoved.Union(rolesAdded);
			foreach (Guid id in rolesXored)
			{
				Role role = Module.FindRole(id);
				if (role != null)
				{
					affectedOrgUnits[role.OrgUnit] = 1;
				}
			}

			// the org units of the access groups added or removed by the change
			IEnumerable<Guid> userGroups = user.AccessGroups;
			IEnumerable<Guid> originalUserGroups = originalUser.AccessGroups;
			IEnumerable<Guid> groupsRemoved = originalUserGroups.Except(userGroups);
			IEnumerable<Guid> groupsAdded = userGroups.Except(originalUserGroups);
			IEnumerable<Guid> groupsXored = groupsRemoved.Union(groupsAdded);
			foreach (Guid id in groupsXored)
			{
				AccessGroup group = Module.FindAccessGroup(id);
				if (group != null)
				{
					affectedOrgUnits[group.OrgUnit] = 1;
				}
			}
		}

		private IEnumerable<Guid> GetAllAffectedOrgUnits()
		{
			Dictionary<Guid, int> affectedOrgUnits = new Dictionary<Guid, int>();

			foreach (FullUserData user in m_OriginalUsers.Values)
			{
				AddAllAffectedOrgUnitsTo(affectedOrgUnits, user);
			}

			return affectedOrgUnits.Keys;
		}

		private string GetAuditTrailOperation()
		{
			// A pure retire or reactivate command gets its own operation name only when all
			// changed users end in the same state. A mixed result falls back to "ChangedUser".
			if (Command.ChangeRetiredOnly)
			{
				bool retired = false;
				bool unretired = false;
				foreach (FullUserData originalUser in m_OriginalUsers.Values)
				{
					FullUserData changedUser = Module.FindUser(originalUser.Id);
					if (changedUser != null)
					{
						if (changedUser.IsRetired)
						{
							retired = true;
						}
						else
						{
							unretired = true;
						}
					}
				}

				if (retired && !unretired)
				{
					return "RetiredUser";
				}
				else if (!retired && unretired)
				{
					return "ReactivatedUser";
				}
			}

			return "ChangedUser";
		}

		private string GetAuditTrailAffectedObject()
		{
			if (m_OriginalUsers.Count == 1)
			{
				return m_OriginalUsers.First().Value.Name;
			}
			else
			{
				return (string.Format(
					CultureInfo.CurrentCulture,
					UserManagementResources.AUDIT_TRAIL_USER_COUNT_1,
					m_OriginalUsers.Count));
			}
		}

		private void GetAuditTrailAdditionalInfo_PasswordData(
			List<string> changedFields,
			FullUserData originalUser,
			FullUserData changedUser,
			bool logonPassword)
		{
			PasswordData originalPasswordInfo = logonPassword
				 ? originalUser.LogonPassword
				 : originalUser.SignaturePassword;

			PasswordData changedPasswordInfo = logonPassword
				 ? changedUser.LogonPassword
				 : changedUser.SignaturePassword;

			// Hashes are compared as strings. A change in only the old-style hash is not listed as
			// a password change here.
			bool passwordChanged = (originalPasswordInfo.PasswordHash != changedPasswordInfo.PasswordHash);
			if (passwordChanged)
			{
				changedFields.Add(logonPassword
					 ? UserManagementResources.USER_SETTING_LOGON_PASSWORD
					 : UserManagementResources.USER_SETTING_SIGNATURE_PASSWORD);
			}

			bool otherPasswordInfoChanged =
				 originalPasswordInfo.IsLocked != changedPasswordInfo.IsLocked
				 || originalPasswordInfo.CantBeChanged != changedPasswordInfo.CantBeChanged
				 || originalPasswordInfo.UseLDAP != changedPasswordInfo.UseLDAP
				 || !originalPasswordInfo.ChangeInterval.Equals(changedPasswordInfo.ChangeInterval);

			// When a new password clears MustBeChanged, that is logged as a password change only.
			// Any other flip of MustBeChanged counts as a settings change.
			if (originalPasswordInfo.MustBeChanged != changedPasswordInfo.MustBeChanged)
			{
				bool wasChangedBySetting = passwordChanged &&
					 originalPasswordInfo.MustBeChanged && !changedPasswordInfo.MustBeChanged;
				if (!wasChangedBySetting)
				{
					otherPasswordInfoChanged = true;
				}
			}

			if (otherPasswordInfoChanged)
			{
				changedFields.Add(logonPassword
					 ? UserManagementResources.USER_SETTING_LOGON_PASSWORD_SETTINGS
					 : UserManagementResources.USER_SETTING_SIGNATURE_PASSWORD_SETTINGS);
			}
		}

		private string GetAuditTrailAdditionalInfo()
		{
			// With several users, only the names are listed. The detailed field list is built for
			// a single user only.
			if (m_OriginalUsers.Count > 1)
			{
				var userNames = from originalUser in m_OriginalUsers.Values.Cast<FullUserData>()
									 select originalUser.Name;

				return UserManagementResources.AUDIT_TRAIL_USERS + ": " + String.Join(", ", userNames);
			}

			FullUserData origUser = m_OriginalUsers.First().Value;
			Guid userId = origUser.Id;
			FullUserData user = Module.FindUser(userId);

			if (user == null)
			{
				return String.Empty;
			}

			List<string> changedFields = new List<string>();
			if (origUser.Name != user.Name)
			{
				changedFields.Add(UserManagementResources.USER_SETTING_NAME);
			}

			if (origUser.FullName != user.FullName)
			{
				changedFields.Add(UserManagementResources.USER_SETTING_FULL_NAME);
			}

			if (origUser.JobTitle != user.JobTitle)
			{
				changedFields.Add(UserManagementResources.USER_SETTING_JOB_TITLE);
			}

			if (origUser.EmailAddress != user.EmailAddress)
			{
				changedFields.Add(UserManagementResources.USER_SETTING_EMAIL_ADDRESS);
			}

			if (origUser.OrgUnit != user.OrgUnit)
			{
				changedFields.Add(UserManagementResources.USER_SETTING_ORG_UNIT);
			}
			
			if (origUser.IsRetired != user.IsRetired || 
				 origUser.IsInteractive != user.IsInteractive)
			{
				changedFields.Add(UserManagementResources.USER_SETTING_STATE);
			}

			GetAuditTrailAdditionalInfo_PasswordData(changedFields, origUser, user, true);
			GetAuditTrailAdditionalInfo_PasswordData(changedFields, origUser, user, false);

			if (origUser.DefaultLogonRole != user.DefaultLogonRole)
			{
				changedFields.Add(UserManagementResources.USER_SETTING_DEFAULT_LOGON_ROLE);
			}

			if (!origUser.IsRoleMemberOfAll(user.Roles) ||
				 !user.IsRoleMemberOfAll(origUser.Roles))
			{
				changedFields.Add(UserManagementResources.USER_SETTING_ROLES);
			}

			if (!origUser.IsAccessGroupMemberOfAll(user.AccessGroups) ||
				 !user.IsAccessGroupMemberOfAll(origUser.AccessGroups))
			{
				changedFields.Add(UserManagementResources.USER_SETTING_ACCESS_GROUPS);
			}

			// The saved copy from before the change is used when it exists. Otherwise the current
			// rights are read, which then always compare equal.
			UserAdminRights origRights = FindOrCreateOriginalUserAdminRights(userId);
			UserAdminRights changedRights = Module.FindOrCreateUserAdminRights(userId);
			if (!origRights.Equals(changedRights))
			{
				changedFields.Add(UserManagementResources.USER_SETTING_ADMIN_ACCESS_RIGHTS);
			}

			return UserManagementResources.AUDIT_TRAIL_CHANGED + ": " + String.Join(", ", changedFields);
		}

		private void CreateAuditTrail()
		{
			// Also guards against Execute returning early before m_OriginalUsers was created.
			if (m_OriginalUsers == null || m_OriginalUsers.Count < 1)
			{
				return;
			}

			IUserObjectNameResolver nameResolver = Module.CreateDefaultNameResolver();

			var auditTrail = Module.CreateAuditTrailRecordFromCommand(Command, null);

			auditTrail.Operation = GetAuditTrailOperation();
			auditTrail.AffectedObject = GetAuditTrailAffectedObject();
			auditTrail.AdditionalInformation = GetAuditTrailAdditionalInfo();

			var originalDataWriter = new CmUnifiedDataWriter();
			var changedDataWriter = new CmUnifiedDataWriter();

			ICmFormattedSerializationTarget originalUsers = originalDataWriter.Target.AddSubObject("Users", typeof(IEnumerable<FullUserData>).Name);
			ICmFormattedSerializationTarget changedUsers =	changedDataWriter.Target.AddSubObject("Users", typeof(IEnumerable<FullUserData>).Name);

			// the original users before changed
			foreach (FullUserData originalUser in m_OriginalUsers.Values)
			{
				string guid = originalUser.Id.ToString();
				ICmFormattedSerializationTarget originalUserNode = originalUsers.AddSubObjectNotLocalizable(
					originalUser.Name, typeof(FullUserData).Name, guid);
				originalUser.WriteTo(originalUserNode, nameResolver);

				UserAdminRights origRights = FindOrCreateOriginalUserAdminRights(originalUser.Id);
				UserAdminRights changedRights = Module.FindOrCreateUserAdminRights(originalUser.Id);

				ICmFormattedSerializationTarget userRightsNode = originalUserNode.AddSubObject("UserAdminRights", typeof(UserAdminRights).Name);
				origRights.WriteTo(userRightsNode, nameResolver);

				FullUserData changedUser = Module.FindUser(originalUser.Id);
				if (changedUser != null)
				{
					// Before and after nodes share the user id as key, so the two trees can be
					// matched even after a rename.
					ICmFormattedSerializationTarget changedUserNode = changedUsers.AddSubObjectNotLocalizable(
						changedUser.Name, typeof(FullUserData).Name, guid);
					changedUser.WriteTo(changedUserNode, nameResolver);
					ICmFormattedSerializationTarget changedRightsNode = changedUserNode.AddSubObject("UserAdminRights", typeof(UserAdminRights).Name);

					changedRights.WriteTo(changedRightsNode, nameResolver);
				}
			}

			DetailsPair details = new DetailsPair();
			details.OriginalVersion = originalDataWriter.RootNode;
			details.ChangedVersion = changedDataWriter.RootNode;
			auditTrail.SetDetails(details);

			// add this audit trail record to all the affected org units
			foreach (Guid orgUnitId in GetAllAffectedOrgUnits())
			{
				Module.AddAuditTrail(orgUnitId, "User Manager", auditTrail);
			}
		}

		/// <summary>
		/// check whether <paramref name="command" /> is valid when the changes are applied to <paramref name="originalUser" />
		/// by comparing this user with <paramref name="user" />.
		/// </summary>
		private void CheckCommand_CanChangeUser(FullUserData originalUser, FullUserData user)
		{
			if (Command.ChangeName)
			{
				// Renaming is refused by policy only when the new name is not already one of the
				// user's names.
				if (!AllowRenameUsers && !originalUser.HasName(user.Name))
				{
					throw new UserManagementException(
						 UserManagementResources.ERR_CHANGE_USER_NAME_NOT_ALLOWED,
						 ErrorCode.AdministratorOperationDenied);
				}

				if (!UserData.IsValidUserName(user.Name))
				{
					throw new UserManagementException(
						 UserManagementResources.ERR_INVALID_USER_NAME,
						 ErrorCode.AdministratorOperationDenied);
				}

				// Names given up earlier by a rename stay blocked unless the policy allows reuse.
				if (!AllowReuseUserNames)
				{
					var forbidden = Module.FindForbiddenUserNameEntry(user.Name);
					if (forbidden != null)
					{
						throw new UserManagementException(
							String.Format(
								CultureInfo.CurrentCulture,
								UserManagementResources.ERR_FORBIDDEN_USER_NAME_1,
								user.Name),
							ErrorCode.AdministratorOperationDenied);
					}
				}

				var foundUser = Module.FindUser(user.Name);
				// The user's own current name does not count as a duplicate.
				if (foundUser != null && foundUser.Id != originalUser.Id)
				{
					throw new UserManagementException(
						 string.Format(
							  CultureInfo.CurrentCulture,
							  UserManagementResources.ERR_DUPLICATE_USER_NAME_1,
							  user.Name),
						 ErrorCode.DuplicateName);
				}
			}

			if (Command.ChangeOrgUnit)
			{
				Module.CheckValidOrgUnitId(user.OrgUnit);
			}
			
			if (Command.ChangeRoleMembership)
			{
				Module.CheckValidRoleIds(user.Roles);
			}
			
			if (Command.ChangeAccessGroupMembership)
			{
				Module.CheckValidAccessGroupIds(user.AccessGroups);
			}

			if (Command.ChangeDefaultRole)
			{
				// user can have no default logon role nor access groups at all
				if (user.DefaultLogonRole != Guid.Empty)
				{
					Module.CheckValidRoleId(user.DefaultLogonRole);
				}
			}

			// A user who is being retired gets fixed invalid hashes in DoChangeUser, so the
			// password type is not checked.
			bool isBeingRetired = (Command.ChangeRetired
				 && !originalUser.IsRetired && user.IsRetired);

			// don't check passwords if user is being retired
			if (!isBeingRetired)
			{
				// try to change password with old client => failure 
				// except for the reset password back case.
				if (Command.ChangeLogonPassword)
				{
					var changeType = DetectPasswordChangeType(originalUser.LogonPassword,
						user.LogonPassword);
					if (changeType == PasswordChangeType.OldClientForbidden)
					{
						throw new UserManagementException(
							UserManagementResources.ERR_PASSWORD_CHANGE_BY_OLD_CLIENT_NOT_SUPPORTED,
							ErrorCode.PasswordTooSimple);
					}
				}

				if (Command.ChangeSignaturePassword)
				{
					var changeType = DetectPasswordChangeType(originalUser.SignaturePassword,
						user.SignaturePassword);
					if (changeType == PasswordChangeType.OldClientForbidden)
					{
						throw new UserManagementException(
							UserManagementResources.ERR_PASSWORD_CHANGE_BY_OLD_CLIENT_NOT_SUPPORTED,
							ErrorCode.PasswordTooSimple);
					}
				}
			}
		}

		/// <summary>
		/// when write operation is allowed only in admin console, check whether the command involves
		/// only fields which can be changed in admin console
		/// </summary>
		private void CheckChangeOperationAllowedForAdminConsole()
		{
			if (Command.ChangeName
				 || Command.ChangeFullName 
				 || Command.ChangeJobTitle 
				 || Command.ChangeEmailAddress
				 || Command.ChangeOrgUnit
				 || Command.ChangeRetired
				 || Command.ChangeInteractive
				 || Command.ChangeDefaultRole
				 || Command.ChangeLogonPasswordChangeInterval
				 || Command.ChangeLogonPasswordLocked
				 || Command.ChangeLogonPasswordCantBeChanged
				 || Command.ChangeLogonPasswordMustBeChanged
				 || Command.ChangeLogonPasswordUseLDAP
				 || Command.ChangeSignaturePasswordChangeInterval
				 || Command.ChangeSignaturePasswordLocked
				 || Command.ChangeSignaturePasswordCantBeChanged
				 || Command.ChangeSignaturePasswordMustBeChanged
				 || Command.ChangeSignaturePasswordUseLDAP
				 || Command.ChangeAccessGroupMembership
				 || Command.ChangeRoleMembership)
			{
				Module.CheckChangeOperationAllowedForAdminConsole();
			}
		}

		/// <summary>
		/// checks whether changed fields (except access groups and roles) require full administration right to change
		/// </summary>
		private static bool ChangedFieldsContainAdminOnlyFields(BulkChangeUserCommand command)
		{
			// ChangeLogonPasswordMustBeChanged and ChangeSignaturePasswordMustBeChanged and the
			// password hashes are not listed. Alone they need no
			// admin rights when users change only themselves.
			return (command.ChangeName
					  || command.ChangeFullName
					  || command.ChangeJobTitle
					  || command.ChangeOrgUnit
					  || command.ChangeRetired
					  || command.ChangeInteractive
					  || command.ChangeDefaultRole
					  || command.ChangeLogonPasswordChangeInterval
					  || command.ChangeLogonPasswordLocked
					  || command.ChangeLogonPasswordCantBeChanged
					  || command.ChangeLogonPasswordUseLDAP
					  || command.ChangeSignaturePasswordChangeInterval
					  || command.ChangeSignaturePasswordLocked
					  || command.ChangeSignaturePasswordCantBeChanged
					  || command.ChangeSignaturePasswordUseLDAP
					  || command.ChangeAccessGroupMembership
					  || command.ChangeRoleMembership
					  || command.ChangeEmailAddress);
		}
		
		private void CheckUserManagementAccessRights_AssignAccessGroups(UserAdminRights rights)
		{
			// we only need something if access groups are being modified
			if (!Command.ChangeAccessGroupMembership)
			{
				return;
			}

			// nothing to do either if any change is allowed
			if (rights.AssignAccessGroups && !rights.RestrictAssignableAccessGroups)
			{
				return;
			}

			// we have to check: for each user, compare the current assignments with the proposed assignments
			foreach (var newUser in Command.Users)
			{
				var currentUser = Module.FindUser(newUser.Id);
				if (currentUser == null)
				{
					throw new UserManagementException(
						 UserManagementResources.ERR_INVALID_USER,
						 ErrorCode.UnknownUser);
				}

				// The proposed groups are cleaned the same way DoChangeUser would clean them, so
				// rights are checked on what will really be stored.
				var cleanedNewGroups = RemoveInvalidAccessGroups(newUser.AccessGroups, newUser.OrgUnit);

				if (!AdminAccessCheck.IsAccessGroupAssignmentChangeAllowed(
					rights, currentUser.AccessGroups, cleanedNewGroups))
				{
					throw UserManagementAdminAccessDeniedException.CannotChangeAccessGroupAssignment();
				}
			}
		}

		private void CheckUserManagementAccessRights_AssignRoles(UserAdminRights rights)
		{
			// we only need something if roles are being modified
			if (!Command.ChangeRoleMembership)
			{
				return;
			}

			// nothing to do either if any change is allowed
			if (rights.AssignRoles && !rights.RestrictAssignableRoles)
			{
				return;
			}

			// we have to check: for each user, compare the current assignments with the proposed assignments
			foreach (var newUser in Command.Users)
			{
				var currentUser = Module.FindUser(newUser.Id);
				if (currentUser == null)
				{
					throw new UserManagementException(
						 UserManagementResources.ERR_INVALID_USER,
						 ErrorCode.UnknownUser);
				}

				// The proposed roles are cleaned here as well, so the check sees the same set that
				// DoChangeUser stores.
				var cleanedNewRoles = RemoveInvalidRoles(newUser.Roles, newUser.OrgUnit);

				if (!AdminAccessCheck.IsRoleAssignmentChangeAllowed(
					rights, currentUser.Roles, cleanedNewRoles))
				{
					throw UserManagementAdminAccessDeniedException.CannotChangeRoleAssignment();
				}
			}
		}
		
		private void CheckUserManagementAccessRights()
		{
			// user has to be supervisor to change a admin rights =>
			bool changeRights = Command.ChangeAdminRights;
			if (changeRights)
			{
				AdminAccessCheck.CheckLoggedOnUserIsAdmin(Module, Command);

				var loggedOnRights = Module.FindOrCreateUserAdminRights(Command.LoggedOnUser);
				if (!loggedOnRights.FullAdminRights)
				{
					throw UserManagementAdminAccessDeniedException.CannotChangeUserAdminRights();
				}
			}

			bool changesContainAdminOnlyFields = ChangedFieldsContainAdminOnlyFields(Command);
			// Changing only one's own allowed fields needs no admin check. Any other user in the
			// list makes the command an admin change.
			if (!changesContainAdminOnlyFields)
			{
				// changing more than the own user => supervisor required
				foreach (var newUser in Command.Users)
				{
					if (newUser.Id != Command.LoggedOnUser)
					{
						changesContainAdminOnlyFields = true;
						break;
					}
				}
			}

			if (changesContainAdminOnlyFields)
			{
				AdminAccessCheck.CheckLoggedOnUserIsAdmin(Module, Command);

				var loggedOnRights = Module.FindOrCreateUserAdminRights(Command.LoggedOnUser);
				if (loggedOnRights.FullAdminRights)
				{
					return;
				}

				// check whether user has 'modify users'
				// Note: user also needs 'administer org unit' to change other orgunit or can change user to other orgunit.
				// This is checked when check command.
				if (!Command.ChangeAccessGroupOrRoleMembershipOnly &&
					 !loggedOnRights.ModifyUsers)
				{
					throw UserManagementAdminAccessDeniedException.CannotModifyUsers();
				}

				// user can only modify the access groups of the users only if he has "AssignAccessGroups"
				// if user cannot assign any access group, he cannot change the assignments at all
				// if user is restricted to specified assignable access groups, he can also change the assignments
				// but only within the set of his assignable access groups
				CheckUserManagementAccessRights_AssignAccessGroups(loggedOnRights);

				// user can only modify the roles of the users only if he has "AssignRoles"
				// if user cannot assign any role, he cannot change the assignments at all
				// if user is restricted to specified assignable roles, he can also change the assignments
				// but only within the set of his assignable roles
				CheckUserManagementAccessRights_AssignRoles(loggedOnRights);
			}
		}
		
		private void CheckCommandAndSaveOriginalUsers()
		{
			CheckChangeOperationAllowedForAdminConsole();
			CheckUserManagementAccessRights();

			m_OriginalUsers = new Dictionary<Guid, FullUserData>();
			m_OriginalRights = new Dictionary<Guid, UserAdminRights>();
			foreach (FullUserData user in Command.Users)
			{
				// Changing anyone but oneself needs the ManageUserDatabase privilege.
				if (user.Id != Command.LoggedOnUser)
				{
					Module.CheckUserHasPrivilege(Command.LoggedOnUser, "ManageUserDatabase");
				}

				FullUserData foundUser = Module.FindUser(user.Id);
				if (foundUser == null)
				{
					throw new UserManagementException(
						 UserManagementResources.ERR_INVALID_USER,
						 ErrorCode.UnknownUser);
				}
				CheckCommand_CanChangeUser(foundUser, user);

				// Only the first entry of a duplicated user is saved, so the copy reflects the
				// state before any change.
				if (!m_OriginalUsers.ContainsKey(user.Id))
				{
					// Copies are stored, because the live objects are changed in place later.
					m_OriginalUsers.Add(user.Id, new FullUserData(foundUser));
				}
				if (!m_OriginalRights.ContainsKey(user.Id))
				{
					m_OriginalRights.Add(user.Id, new UserAdminRights(Module.FindOrCreateUserAdminRights(user.Id)));
				}
			}
		}

		private bool ChangeUserPassword(
			UserData existingUser,
			UserData newUser,
			bool signaturePassword)
		{
			PasswordData oldPasswordData = signaturePassword
				 ? existingUser.SignaturePassword
				 : existingUser.LogonPassword;
			PasswordData newPasswordData = signaturePassword
				 ? newUser.SignaturePassword
				 : newUser.LogonPassword;
			// NoChange returns false before LastChangeTime is touched, so only a real hash update
			// moves the change time.
			PasswordChangeType passwordChange = DetectPasswordChangeType(
				 oldPasswordData,
				 newPasswordData);

			switch (passwordChange)
			{
				case PasswordChangeType.NoChange:
					return false;

				case PasswordChangeType.OldClientAllowed:
					// The old-style hash is taken over and the new-style hash is cleared, so the
					// stored data again holds only the old-style value that the client sent.
					oldPasswordData.PasswordHashOld = newPasswordData.PasswordHashOld;
					oldPasswordData.PasswordHash = null;
					break;

				case PasswordChangeType.NewClient:
					string passwordTypeCode;
					PasswordData.GetPasswordHashTypeCode(
						newPasswordData.PasswordHash,
						out passwordTypeCode);

					// The previous hash goes into the history only when there is one, so a user
					// with no new-style hash gets no empty history entry.
					if (!String.IsNullOrEmpty(oldPasswordData.PasswordHash))
					{
						existingUser.AddPasswordToPasswordHistory(oldPasswordData.PasswordHash);
					}

					// change password hash
					oldPasswordData.PasswordHash = PasswordData.UpdatePasswordHash(
						 newPasswordData.PasswordHash,
						 newUser.Id);

					// For the logon password the old-style hash is cleared. For the signature
					// password it is recomputed from the type code and the user id, so both hash
					// fields stay filled for signatures.
					oldPasswordData.PasswordHashOld = null;
					if (signaturePassword)
					{
						oldPasswordData.PasswordHashOld = PasswordData.ComputePasswordHashOld(
							passwordTypeCode + newUser.Id.ToString());
					}
					break;

				default:
					Debug.Assert(false);
					return false;
			}

			// reset last change time
			oldPasswordData.LastChangeTime = DateTime.Now;

			return true;
		}

		private void DoChangeUser(FullUserData user, UserAdminRights rights)
		{
			FullUserData foundUser = Module.FindUser(user.Id);
			if (foundUser == null)
			{
				return;
			}

			// changing any user settings affects the org unit,
			// so this org unit data file must be updated when the Commit is called
			Module.MarkOrgUnitDataAsDirty(foundUser.OrgUnit);

			bool retired = false;

			bool orgUnitChanged = false;

			// change name: old name must be saved so that it can not be reused by other users
			if (Command.ChangeName)
			{
				// A rename adds a forbidden-name entry and removes the new name from that list, so
				// only the name the user now holds is free of an entry.
				if (!foundUser.HasName(user.Name))
				{
					// name has been changed
					// => add a new entry to the forbidden user name list
					Module.AddForbiddenUserNameEntry(
						 new ForbiddenUserNameEntry(
							  foundUser,
							  ForbiddenUserNameEntry.EntryType.UserRenamed,
							  user.Name));

					// the org unit of the changed user is also changed,
					// so the forbidden user name list in the org unit is also changed,
					// and the org unit data file must also be updated when the Commit is called
					Module.MarkManagementDataAsDirty();

					// remove the new user name from the forbidden list
					// it is no longer forbidden, because the user is using this name,
					// and this can also avoid the duplicated name
					Module.RemoveForbiddenUserNameEntry(user.Name);
				}

				foundUser.Name = user.Name;
			}
			
			// change full name
			if (Command.ChangeFullName)
			{
				foundUser.FullName = user.FullName;
			}

			// change job title
			if (Command.ChangeJobTitle)
			{
				foundUser.JobTitle = user.JobTitle;
			}

			// change email address
			if (Command.ChangeEmailAddress)
			{
				foundUser.EmailAddress = user.EmailAddress;
			}

			// change Org Unit
			if (Command.ChangeOrgUnit && foundUser.OrgUnit != user.OrgUnit)
			{
				orgUnitChanged = true;

				// org unit of the target user also changed
				Module.MarkOrgUnitDataAsDirty(user.OrgUnit);

				// admin user extensions are also changed
				Module.MarkOrgUnitExtensionDataAsDirty(foundUser.OrgUnit);
				Module.MarkOrgUnitExtensionDataAsDirty(user.OrgUnit);

				foundUser.OrgUnit = user.OrgUnit;
			}

			// change retired state
			if (Command.ChangeRetired)
			{
				if (!foundUser.IsRetired && user.IsRetired)
				{
					retired = true;
				}
				foundUser.IsRetired = user.IsRetired;
			}
			// change interactive state
			if (Command.ChangeInteractive)
			{
				foundUser.IsInteractive = user.IsInteractive;
			}
			//change default role
			if (Command.ChangeDefaultRole)
			{
				foundUser.DefaultLogonRole = user.DefaultLogonRole;
			}

			// Retiring overrides any password change in the same command. Both hashes are replaced
			// by a fixed marker and the old-style hashes are cleared, so no stored password
			// matches any more.
			if (retired)
			{
				// invalidate passwords
				foundUser.LogonPassword.PasswordHashOld = null;
				foundUser.LogonPassword.PasswordHash = "XX:invalidPwd";

				foundUser.SignaturePassword.PasswordHashOld = null;
				foundUser.SignaturePassword.PasswordHash = "XX:invalidPwd";
			}
			else
			{
				// change user logon password
				if (Command.ChangeLogonPassword)
				{
					ChangeUserPassword(foundUser, user, false/* signaturePassword commandpassword */);
				}

				// change signature password
				if (Command.ChangeSignaturePassword)
				{
					ChangeUserPassword(foundUser, user, true/* signaturePassword commandpassword */);
				}

				if (Command.ChangeLogonPassword || Command.ChangeSignaturePassword)
				{
					// History is trimmed with the policies of the new org unit, because the org
					// unit was already changed above.
					UserDatabasePolicies policies = Module.GetActiveUserDatabasePolicies(user.OrgUnit);
					// check password history count to remove overflow entries.
					foundUser.TrimPasswordHistoryLength(policies.PasswordHistoryLength);
				}
			}

			// change password data
			ChangePasswordData(
				foundUser.LogonPassword,
				user.LogonPassword,
				Command.ChangeLogonPasswordChangeInterval,
				Command.ChangeLogonPasswordLocked,
				Command.ChangeLogonPasswordCantBeChanged,
				Command.ChangeLogonPasswordMustBeChanged,
				Command.ChangeLogonPasswordUseLDAP);
			// Signature flags are applied the same way as logon flags. ChangePasswordData runs
			// even for a user being retired, so lock, interval and LDAP settings still follow the
			// command after the hashes are replaced.
			ChangePasswordData(
				 foundUser.SignaturePassword,
				 user.SignaturePassword,
				 Command.ChangeSignaturePasswordChangeInterval,
				 Command.ChangeSignaturePasswordLocked,
				 Command.ChangeSignaturePasswordCantBeChanged,
				 Command.ChangeSignaturePasswordMustBeChanged,
				 Command.ChangeSignaturePasswordUseLDAP);

			// change access groups
			if (Command.ChangeAccessGroupMembership)
			{
				foundUser.AccessGroups = user.AccessGroups;
			}

			// Cleaning runs after the assignment from the command, so groups that the command
			// sends for a foreign org unit are also dropped when the user moves.
			if (orgUnitChanged)
			{
				RemoveInvalidAccessGroups(foundUser);
			}

			// change roles
			if (Command.ChangeRoleMembership)
			{
				foundUser.Roles = user.Roles;
			}

			// Same ordering as for access groups: the roles from the command are cleaned against
			// the new org unit.
			if (orgUnitChanged)
			{
				RemoveInvalidRoles(foundUser);
			}

			// change admin rights
			if (Command.ChangeAdminRights && rights != null)
			{
				// admin user extensions are also changed
				Module.MarkOrgUnitExtensionDataAsDirty(user.OrgUnit);
				Module.SetUserAdminRights(user.Id, rights);
			}
		}
		
		private XmlCmUserModule m_Module;
		private BulkChangeUserCommand m_Command;
		private BulkChangeUserResult m_Result;

		private Dictionary<Guid, FullUserData> m_OriginalUsers;
		private Dictionary<Guid, UserAdminRights> m_OriginalRights;
		private bool m_AllowRenameUsers;
		private bool m_AllowReuseUserNames;
	}
}
