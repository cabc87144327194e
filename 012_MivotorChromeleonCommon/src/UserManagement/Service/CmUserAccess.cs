using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using System.Globalization;
using Mivotor.Chromeleon.Common.AdminConsole;
using System.Timers;

namespace Mivotor.Chromeleon.Common.UserManagement.Service
{
	/// <summary>
	/// Interface of the class that supports access to the CM web service.
	/// </summary>
	public class CmUserAccess : IAdminConsoleService
	{
		private ICmUserModule m_ServiceClient;
		private UserServerInfo m_UserServerInfo;

		/// <summary>
		/// Initializes a new instance of the <see cref="CmUserAccess"/> class.
		/// </summary>
		/// <remarks>
		/// ICmUserModule object doesn't exist after this constructor. User and password needed to create
		/// ICmUserModule is not prepared. In some situation such as pre-logon, passive connection, we
		/// should not automatically start, because it initiates login request. Therefore, we
		/// support only manually mode to give opportunity to user to set up n at first. <see cref="ShutDown"/>, <see cref="StartUp"/> methods are to support this case.
		/// </remarks>
		public CmUserAccess()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="CmUserAccess"/> class with the given interface.
		/// Currently it is used only for unit test, but it can also be used for another purpose safely.
		/// </summary>
		/// <param name="cmUserModule">The proxy of CM web service.</param>
		public CmUserAccess(ICmUserModule cmUserModule)
		{
			// A null module is refused here. Without this check, the later calls would fail far
			// from where the null was passed in.
			if (cmUserModule == null)
			{
				throw new ArgumentNullException("cmUserModule");
			}
			m_ServiceClient = cmUserModule;
		}

		/// <summary>
		/// Displays message box for error.
		/// </summary>
		public void ReportError(Exception ex)
		{
			// The message box is modal and blocks the calling thread until it is closed. Call this
			// from the UI thread.
			MessageBox.Show(ex.Message, LogonData.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#region IAdminConsoleService Members
		public ICmUserModule ServiceClient
		{
			get { return m_ServiceClient; }
		}

		public UserDatabasePolicies GetUserDatabasePolicies(Guid orgUnitId)
		{
			GetCmUserDataCommand cmd = new GetCmUserDataCommand();
			// Servers without "OrgUnit Policies" keep one policy set only, which belongs to the
			// common org unit. Any other org unit gets null there, and no request is sent.
			bool oldServer = !IsFeatureSupported( "OrgUnit Policies" );
			GetCmUserDataResult result;
			PoliciesSet policies;

			if (oldServer)
			{
				if (orgUnitId != OrgUnit.CommonOrgUnit.Id)
				{
					return null;
				}

				// On this branch the org unit is always the common one, so this is always true.
				cmd.WantPolicies = (orgUnitId == OrgUnit.CommonOrgUnit.Id);
			}
			else
			{
				cmd.WantOrgUnitPolicies = new Guid[] { orgUnitId };
			}

			result = ServiceClient.GetCmUserData( cmd );

			if (!string.IsNullOrEmpty( result.ErrorMessage ))
			{
				throw new InvalidOperationException( result.ErrorMessage );
			}

			// The old reply carries the single policy set in its own format. It is converted here,
			// so callers get the same UserDatabasePolicies type from both kinds of server.
			if (oldServer)
			{
				return new UserDatabasePolicies( result.Policies.ToPoliciesSet() );
			}

			// If the server has no entry for the org unit, TryGetValue leaves the policies null,
			// and null is returned instead of an empty policy set.
			result.UserDbPolicies.TryGetValue( orgUnitId, out policies );

			if (policies == null)
			{
				return null;
			}

			return new UserDatabasePolicies( policies );
		}

		public void SetUserDatabasePolicies(Guid orgUnitId, PoliciesSet policies)
		{
			if (policies == null)
			{
				throw new ArgumentNullException("policies");
			}

			if (IsFeatureSupported( "OrgUnit Policies" ))
			{
				ChangePoliciesCommand cmd = new ChangePoliciesCommand( orgUnitId, policies );
				ServiceClient.ChangePolicies( cmd );
				return;
			}

			// With an old server, only the common org unit can be written. Any other org unit
			// throws NotSupportedException, so callers learn the change was not stored.
			if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
			{
				Policies oldPolicies = new Policies( policies );
				ChangePoliciesCommand cmd = new ChangePoliciesCommand( oldPolicies );
				ServiceClient.ChangePolicies( cmd );
				return;
			}

			throw new NotSupportedException();
		}

		// same as SetUserDatabasePolicies, but with a name closer to the call in IUserDatabase
		public void ChangePolicies(Guid orgUnitId, PoliciesSet policies)
		{
			SetUserDatabasePolicies(orgUnitId, policies);
		}

		// same as SetUserDatabasePolicies, but with a name closer to the call in IUserDatabase
		public void ChangePolicies(Guid orgUnitId, UserDatabasePolicies policies)
		{
			SetUserDatabasePolicies(orgUnitId, policies.PoliciesSet);
		}

		public void SetUserDatabasePolicies(Guid orgUnitId, UserDatabasePolicies policies)
		{
			if (policies == null)
			{
				throw new ArgumentNullException("policies");
			}

			SetUserDatabasePolicies(orgUnitId, policies.PoliciesSet);
		}

		public UserServerInfo RefreshUserServerInfo()
		{
			GetCmUserDataCommand cmd = new GetCmUserDataCommand();
			cmd.WantServerInfo = true;

			GetCmUserDataResult result = ServiceClient.GetCmUserData(cmd);

			m_UserServerInfo = result.ServerInfo;

			return m_UserServerInfo;
		}

		public UserServerInfo UserServerInfo
		{
			get
			{
				// The first call to this getter makes a server round trip. After that the cached
				// value is reused until RefreshUserServerInfo is called again. If the server
				// returns no info, the next access asks again.
				if (m_UserServerInfo == null)
				{
					// Lazy loading of UserServerInfo, because the server might not be initialized yet at the client startup.
					m_UserServerInfo = RefreshUserServerInfo();
				}
					
				return m_UserServerInfo;
			}
		}

		public bool IsFeatureSupported(string featureId)
		{
			UserServerInfo info = UserServerInfo;

			// A feature counts as supported only if every server in the chain of inner server
			// infos supports it. For example, if the outer server has "Tags" but its inner server
			// lacks it, the result is false. A null info stops the walk and counts as supported.
			while (info != null)
			{
				if (!info.IsFeatureSupported(featureId))
				{
					return false;
				}

				info = info.InnerServerInfo;
			}

			return true;
		}

		private IEnumerable<UserData> GetUserListFromOrgUnit(Guid? orgUnitFilter)
		{
			GetCmUserDataCommand cmd = new GetCmUserDataCommand
			{
				WantUserList = true,
				OrgUnitFilter = orgUnitFilter,
			};

			GetCmUserDataResult result = ServiceClient.GetCmUserData(cmd);

			// A non-empty error message from the server is raised as InvalidOperationException. A
			// missing list becomes an empty list, so callers never get null.
			if (!string.IsNullOrEmpty(result.ErrorMessage))
			{
				throw new InvalidOperationException(result.ErrorMessage);
			}

			if (result.UserList == null)
			{
				return new List<UserData>();
			}

			return result.UserList;
		}

		/// <summary>
		/// Gets the list of all users in the current organizational unit.
		/// </summary>
		public IEnumerable<UserData> UserList
		{
			// The list is fetched from the server on every read, filtered to the active org unit
			// of the logon.
			get { return GetUserListFromOrgUnit( LogonData.ActiveOrgUnitId ); }
		}

		/// <summary>
		/// Gets the list of all users in all OrgUnits.
		/// </summary>
		public IEnumerable<UserData> UserListAllOrgUnits
		{
			// A null filter asks the server for users of all org units.
			get { return GetUserListFromOrgUnit( null ); }
		}

		/// <summary>
		/// Returns the list of all users of the specified OrgUnit.
		/// </summary>
		/// <param name="orgUnitId">He OrgUnitId.</param>
		/// <returns></returns>
		public IEnumerable<UserData> GetUserListOfOrgUnit(Guid orgUnitId)
		{
			return GetUserListFromOrgUnit( orgUnitId );
		}

		public FullUserData GetFullUserData(Guid userId)
		{
			// This takes the first element of the batch result. It expects the server to return at
			// least one entry for the id.
			IEnumerable<Guid> list = new List<Guid> { userId };
			IEnumerable<FullUserData> fullUserData = GetFullUserData( list );
			IEnumerator<FullUserData> en = fullUserData.GetEnumerator();
			en.MoveNext();
			return en.Current;
		}

		public IEnumerable<FullUserData> GetFullUserData(IEnumerable<Guid> userIdList)
		{
			GetCmUserDataCommand cmd = new GetCmUserDataCommand { WantFullUserData = userIdList };

			GetCmUserDataResult result = ServiceClient.GetCmUserData(cmd);

			if (!string.IsNullOrEmpty(result.ErrorMessage))
			{
				throw new InvalidOperationException(result.ErrorMessage);
			}

			if (result.FullUserDataList == null)
			{
				return new List<FullUserData>();
			}

			return result.FullUserDataList;
		}

		/// <summary>
		/// Gets the specified user included in the <see cref="FullUserData"/> object.
		/// </summary>
		/// <param name="userName">The user's full name (domain name is left empty)</param>
		/// <returns>The <see cref="FullUserData"/> instance.</returns>
		public FullUserData FindFullUserData(string userName)
		{
			if (string.IsNullOrEmpty( userName ))
			{
				return null;
			}

			// Servers with "ProtoBuf" look the name up themselves. Other servers need two calls:
			// the full user list across all org units, then the full data for the match.
			if (IsFeatureSupported( "ProtoBuf" ))
			{
				GetCmUserDataCommand cmd = new GetCmUserDataCommand { WantFullUserDataByName = userName };

				GetCmUserDataResult result = ServiceClient.GetCmUserData( cmd );

				if (!string.IsNullOrEmpty( result.ErrorMessage ))
				{
					throw new InvalidOperationException( result.ErrorMessage );
				}

				return result.FullUserDataList == null ? null : result.FullUserDataList.FirstOrDefault();
			}
			else
			{
				UserData data = FindUserByName( userName );

				if (data == null)
				{
					return null;
				}

				return GetFullUserData( data.Id );
			}
		}

		/// <summary>
		/// Adds a new user with all properties saved in <see cref="FullUserData"/> to the user database.
		/// </summary>
		/// <param name="user">The user data.</param>
		public void CreateUser(FullUserData user)
		{
			CreateUserCommand cmd = new CreateUserCommand { UserData  = user };
			ServiceClient.CreateUser( cmd );
		}

		/// <summary>
		/// Deletes the user with the specified id.
		/// </summary>
		/// <param name="userId"></param>
		public void DeleteUser(Guid userId)
		{
			var list = new List<Guid>();
			list.Add( userId );

			DeleteUser( list );
		}

		/// <summary>
		/// Deletes the list of users.
		/// </summary>
		/// <param name="userIdList">The list of user ids.</param>
		public void DeleteUser(IEnumerable<Guid> userIdList)
		{
			ServiceClient.DeleteUser(new DeleteUserCommand(userIdList));
		}

		/// <summary>
		/// Updates the data of an user with the specified id.
		/// </summary>
		/// <param name="fullUserData"></param>
		/// <returns>return just changed user data</returns>
		public FullUserData ChangeUser(FullUserData fullUserData)
		{
			ChangeUserCommand cmd = new ChangeUserCommand( fullUserData );

			FullUserData changedUser = ServiceClient.ChangeUser( cmd ).UserData;

			// The event carries the user data returned by the server, not the object passed in.
			OnUserChanged(new FullUserDataEventArgs(changedUser));

			return changedUser;
		}

		/// <summary>
		/// Returns the user object of an user with a given name.
		/// </summary>
		/// <param name="userName"></param>
		public UserData FindUserByName(string userName)
		{
			if( string.IsNullOrEmpty( userName ) )
			{
				return null;
			}

			// Every lookup fetches the full user list of all org units from the server. Nothing is
			// cached.
			return UserListAllOrgUnits.FirstOrDefault( delegate( UserData user )
			{
				// Names are compared case-insensitively with the invariant culture. For example,
				// "Admin" matches "admin". The first match in the list wins.
				return string.Compare( user.Name, userName, true, CultureInfo.InvariantCulture ) == 0;
			} );
		}

		/// <summary>
		/// Returns the user object of a user with a given id.
		/// </summary>
		/// <param name="userId"></param>
		public FullUserData FindUserById( Guid userId )
		{
			GetCmUserDataCommand cmd = new GetCmUserDataCommand { WantFullUserData = new Guid[] { userId } };
			
			GetCmUserDataResult result = ServiceClient.GetCmUserData( cmd );

			if (!string.IsNullOrEmpty( result.ErrorMessage ))
			{
				throw new InvalidOperationException( result.ErrorMessage );
			}

			// The list is filtered by id again instead of taking its first element. A reply with
			// extra or other users then still yields only the asked-for user, or null.
			return result.FullUserDataList == null ? null : result.FullUserDataList.FirstOrDefault( delegate( FullUserData user )
			{
				return user.Id == userId;
			});
		}

		/// <summary>
		/// Occurs when the a user object in the user database has changed.
		/// </summary>
		public event EventHandler<FullUserDataEventArgs> UserChanged;

		public virtual void OnUserChanged(FullUserDataEventArgs e)
		{
			UserChanged?.Invoke(this, e);
		}

		#endregion

		#region Access Groups and Roles

		/// <summary>
		///Retrieves the access groups and roles that belong to the specified organizational unit or that exist in all organizational units. 
		///</summary>
		/// <param name="orgUnitFilter">The GUID of the organizational unit or null to retrieve the groups and roles of all organizational units.</param>
		/// <param name="wantAccessGroups">A value indicating whether the method shall return access groups.</param>
		/// <param name="wantRoles">A value indicating whether the method shall return roles.</param>
		/// <param name="accessGroups">If a value for <paramref name="wantAccessGroups"/> is passed, the list of access groups that belong to the specified organizational unit.</param>
		/// <param name="roles">If a value for <paramref name="wantRoles"/> is passed, the list of roles that belong to the specified organizational unit.</param>
		/// <remarks>Either the list of access groups or roles is returned.</remarks>
		public void GetAllAccessGroupsAndRoles(Guid? orgUnitFilter, bool wantAccessGroups,
			bool wantRoles, out IEnumerable<AccessGroup> accessGroups, out IEnumerable<Role> roles)
		{
			accessGroups = null;
			roles = null;

			// When neither list is wanted, no request is sent and both outputs stay null.
			if (!wantAccessGroups && !wantRoles)
			{
				return;
			}

			GetCmUserDataCommand cmd = new GetCmUserDataCommand { WantAccessGroups = wantAccessGroups, WantRoles = wantRoles, OrgUnitFilter = orgUnitFilter };

			GetCmUserDataResult result = ServiceClient.GetCmUserData( cmd );

			// The error message of the reply is not checked here. Either output may be null when
			// the server sends no list, and the overloads below turn that into an empty list.
			accessGroups = result.AccessGroups;
			roles = result.Roles;
		}

		/// <summary>
		///Retrieves the access groups and roles that belong to the specified organizational unit. 
		///</summary>
		/// <param name="orgUnitFilter">The GUID of the organizational unit or null to retrieve the groups and roles of all organizational units.</param>
		/// <param name="accessGroups">The list of access groups that belong to the specified organizational unit.</param>
		/// <param name="roles">The list of roles that belong to the specified organizational unit.</param>
		public void GetAllAccessGroupsAndRoles(Guid? orgUnitFilter,
			out IEnumerable<AccessGroup> accessGroups, out IEnumerable<Role> roles)
		{
			GetAllAccessGroupsAndRoles(orgUnitFilter, true, true, out accessGroups, out roles);

			if (accessGroups == null)
			{
				accessGroups = new List<AccessGroup>();
			}
			if (roles == null)
			{
				roles = new List<Role>();
			}
		}

		/// <summary>
		/// A null org unit filter asks for access groups of all org units.
		/// </summary>
		public IEnumerable<AccessGroup> AllAccessGroups
		{
			get
			{
				IEnumerable<AccessGroup> r1;
				IEnumerable<Role> r2;

				GetAllAccessGroupsAndRoles( null, true, false, out r1, out r2 );

				if (r1 == null)
				{
					r1 = new List<AccessGroup>();
				}

				return r1;
			}
		}

		public IEnumerable<AccessGroup> AccessGroups
		{
			get
			{
				IEnumerable<AccessGroup> r1;
				IEnumerable<Role> r2;

				GetAllAccessGroupsAndRoles( LogonData.ActiveOrgUnitId, true, false, out r1, out r2 );

				if (r1 == null)
				{
					r1 = new List<AccessGroup>();
				}

				return r1;
			}
		}

		/// <summary>
		/// Returns the list of <see cref="Member"/>s which can be a <see cref="User"/>, a <see cref="AccessGroup"/> or a <see cref="Role"/>.
		/// </summary>
		/// <param name="accessGroupId">Retrieve the access group with the given id.</param>
		/// <returns>The list of members of the access group.</returns>
		public AccessGroupMemberList GetAccessGroupMembers(Guid accessGroupId)
		{
			// This takes the first member list of the batch reply for the single id.
			IEnumerable<Guid> list = new List<Guid>(new Guid[] { accessGroupId });
			IEnumerable<AccessGroupMemberList> members = GetAccessGroupMembers( list );
			IEnumerator<AccessGroupMemberList> en = members.GetEnumerator();
			en.MoveNext();
			return en.Current;
		}

		/// <summary>
		/// Returns the list of <see cref="Member"/>s which can be a <see cref="User"/>, a <see cref="AccessGroup"/> or a <see cref="Role"/>.
		/// </summary>
		/// <param name="accessGroupIds">Retrieve the access groups with the given ids.</param>
		/// <returns>The list of members of the access group.</returns>
		public IEnumerable<AccessGroupMemberList> GetAccessGroupMembers(IEnumerable<Guid> accessGroupIds)
		{
			GetCmUserDataCommand cmd = new GetCmUserDataCommand { WantAccessGroupMembers = accessGroupIds };

			GetCmUserDataResult result = ServiceClient.GetCmUserData( cmd );

			if (!string.IsNullOrEmpty( result.ErrorMessage ))
			{
				throw new InvalidOperationException( result.ErrorMessage );
			}

			if (result.AccessGroupMembers == null)
			{
				return new List<AccessGroupMemberList>();
			}

			return result.AccessGroupMembers;
		}

		/// <summary>
		/// Changes the access group members list.
		/// </summary>
		/// <param name="addMembers">The new members.</param>
		/// <param name="removeMembers">The removed members.</param>
		public void ChangeAccessGroupMembers(AccessGroupMemberList addMembers, AccessGroupMemberList removeMembers)
		{
			// With nothing to add or remove, no request is sent and no event is raised.
			if (addMembers == null && removeMembers == null)
			{
				return;
			}
			ManageAccessGroupsCommand cmd = new ManageAccessGroupsCommand();
			// The server is asked to return the full access group list. This lets the event carry
			// the current state after the change.
			cmd.ReturnAccessGroupList = true;
			if (addMembers != null)
			{
				cmd.AddMembers = new List<AccessGroupMemberList>(new AccessGroupMemberList[] { addMembers });
			}
			if (removeMembers != null)
			{
				cmd.RemoveMembers = new List<AccessGroupMemberList>(new AccessGroupMemberList[] { removeMembers });
			}
			var result = ServiceClient.ManageAccessGroups( cmd );
			// Listeners get the complete access group list returned by the server, not only the
			// changed members.
			OnAccessGroupListChanged( new AccessGroupListEventArgs(result.AccessGroups) );
		}

		/// <summary>
		/// Creates an access group and adds it to the user management database.
		/// </summary>
		/// <param name="accessGroup"></param>
		public void CreateAccessGroup(AccessGroup accessGroup)
		{
			IEnumerable<AccessGroup> accessGroups = new List<AccessGroup>(new AccessGroup[] { accessGroup });

			CreateAccessGroups( accessGroups );
		}

		/// <summary>
		/// Creates a list of access groups and adds them to the user management database.
		/// </summary>
		/// <param name="accessGroups"></param>
		public void CreateAccessGroups(IEnumerable<AccessGroup> accessGroups)
		{
			ManageAccessGroupsCommand cmd = new ManageAccessGroupsCommand() { Create = accessGroups, ReturnAccessGroupList = true };
			ManageAccessGroupsResult result = ServiceClient.ManageAccessGroups( cmd );
			OnAccessGroupListChanged( new AccessGroupListEventArgs(result.AccessGroups) );
		}

		/// <summary>
		/// Changes the data of an access group.
		/// </summary>
		/// <param name="accessGroup"></param>
		public void ChangeAccessGroup(AccessGroup accessGroup)
		{
			IEnumerable<AccessGroup> list = new List<AccessGroup>(new AccessGroup[] { accessGroup });

			ChangeAccessGroups( list );
		}

		/// <summary>
		/// Changes the data of the specified list of access groups.
		/// </summary>
		/// <param name="accessGroups">The list of access groups that shall be changed.</param>
		private void ChangeAccessGroups(IEnumerable<AccessGroup> accessGroups)
		{
			ManageAccessGroupsCommand cmd = new ManageAccessGroupsCommand() { Change = accessGroups, ReturnAccessGroupList = true };
			ManageAccessGroupsResult result = ServiceClient.ManageAccessGroups( cmd );
			OnAccessGroupListChanged( new AccessGroupListEventArgs(result.AccessGroups) );
		}

		/// <summary>
		/// Deletes an access group and all its members.
		/// </summary>
		/// <param name="accessGroupId"></param>
		public void DeleteAccessGroup(Guid accessGroupId)
		{
			IEnumerable<Guid> accessGroups = new List<Guid>(new Guid[] { accessGroupId });

			DeleteAccessGroups( accessGroups );
		}

		/// <summary>
		/// Deletes a list of access groups and all their members.
		/// </summary>
		/// <param name="accessGroupIdList"></param>
		public void DeleteAccessGroups(IEnumerable<Guid> accessGroupIdList)
		{
			ManageAccessGroupsCommand cmd = new ManageAccessGroupsCommand() { Delete = accessGroupIdList, ReturnAccessGroupList = true };
			ManageAccessGroupsResult result = ServiceClient.ManageAccessGroups( cmd );
			OnAccessGroupListChanged( new AccessGroupListEventArgs(result.AccessGroups) );
		}

		/// <summary>
		/// Occurs when the list of all access groups has changed.
		/// </summary>
		public event EventHandler<AccessGroupListEventArgs> AccessGroupListChanged;

		/// <summary>
		/// Raises the AccessGroupListChanged event
		/// </summary>
		/// <param name="e">EventArgs containing the list of all access groups</param>
		public virtual void OnAccessGroupListChanged(AccessGroupListEventArgs e)
		{
			if (AccessGroupListChanged != null)
				AccessGroupListChanged(this, e);
		}
		#endregion

		#region Roles

		/// <summary>
		/// Gets the list of all roles in ALL organizational units.
		/// </summary>
		public IEnumerable<Role> AllRoles
		{
			// A null org unit filter asks for roles of all org units.
			get
			{
				IEnumerable<AccessGroup> r1;
				IEnumerable<Role> r2;

				GetAllAccessGroupsAndRoles( null, false, true, out r1, out r2 );

				if (r2 == null)
				{
					r2 = new List<Role>();
				}

				return r2;
			}
		}

		/// <summary>
		/// Gets the list of roles of the current organizational unit.
		/// </summary>
		public IEnumerable<Role> Roles
		{
			get
			{
				IEnumerable<AccessGroup> r1;
				IEnumerable<Role> r2;

				GetAllAccessGroupsAndRoles( LogonData.ActiveOrgUnitId, false, true, out r1, out r2 );

				if (r2 == null)
				{
					r2 = new List<Role>();
				}

				return r2;
			}
		}
		/// <summary>
		/// Returns the list of <see cref="Member"/>s which can be a <see cref="User"/>, a <see cref="AccessGroup"/> or a <see cref="Role"/>.
		/// </summary>
		/// <param name="roleId">Retrieve the role with the given id.</param>
		/// <returns>The list of members of the role.</returns>
		public RoleMemberList GetRoleMembers(Guid roleId)
		{
			// This takes the first member list of the batch reply for the single id.
			IEnumerable<Guid> list = new List<Guid>(new Guid[] { roleId });
			IEnumerable<RoleMemberList> members = GetRoleMembers( list );
			IEnumerator<RoleMemberList> en = members.GetEnumerator();
			en.MoveNext();
			return en.Current;
		}

		/// <summary>
		/// Returns the list of <see cref="Member"/>s which can be a <see cref="User"/>, a <see cref="AccessGroup"/> or a <see cref="Role"/>.
		/// </summary>
		/// <param name="roleIds">Retrieve the roles with the given ids.</param>
		/// <returns>The list of members of the roles.</returns>
		public IEnumerable<RoleMemberList> GetRoleMembers(IEnumerable<Guid> roleIds)
		{
			GetCmUserDataCommand cmd = new GetCmUserDataCommand { WantRoleMembers = roleIds };

			GetCmUserDataResult result = ServiceClient.GetCmUserData( cmd );

			if (!string.IsNullOrEmpty( result.ErrorMessage ))
			{
				throw new InvalidOperationException( result.ErrorMessage );
			}

			if (result.RoleMembers == null)
			{
				return new List<RoleMemberList>();
			}

			return result.RoleMembers;
		}

		/// <summary>
		/// Changes the role members list.
		/// </summary>
		/// <param name="addMembers">The new members.</param>
		/// <param name="removeMembers">The removed members.</param>
		public void ChangeRoleMembers(RoleMemberList addMembers, RoleMemberList removeMembers)
		{
			if (addMembers == null && removeMembers == null)
			{
				return;
			}
			ManageRolesCommand cmd = new ManageRolesCommand();
			// The server is asked to return the full role list. This lets the event carry the
			// current state after the change.
			cmd.ReturnRoleList = true;
			if (addMembers != null)
			{
				cmd.AddMembers = new List<RoleMemberList>(new RoleMemberList[] { addMembers });
			}
			if (removeMembers != null)
			{
				cmd.RemoveMembers = new List<RoleMemberList>(new RoleMemberList[] { removeMembers });
			}
			var result = ServiceClient.ManageRoles( cmd );
			// Listeners get the complete role list returned by the server, not only the changed
			// members.
			OnRoleListChanged( new RoleListEventArgs(result.Roles) );
		}

		/// <summary>
		/// Creates a role and adds it to the user management database.
		/// </summary>
		/// <param name="role"></param>
		public void CreateRole(Role role)
		{
			IEnumerable<Role> roles = new List<Role>(new Role[] { role });

			CreateRoles( roles );
		}

		/// <summary>
		/// Creates a list of roles and adds them to the user management database.
		/// </summary>
		/// <param name="roles"></param>
		public void CreateRoles(IEnumerable<Role> roles)
		{
			ManageRolesCommand cmd = new ManageRolesCommand() { Create = roles, ReturnRoleList = true };
			ManageRolesResult result = ServiceClient.ManageRoles( cmd );
			OnRoleListChanged( new RoleListEventArgs(result.Roles) );
		}

		/// <summary>
		/// Changes the data of an role.
		/// </summary>
		/// <param name="role"></param>
		public void ChangeRole(Role role)
		{
			IEnumerable<Role> list = new List<Role>(new Role[] { role });
			ChangeRoles( list );
		}

		/// <summary>
		/// Changes the data of the specified list of roles.
		/// </summary>
		/// <param name="roles">The list of roles that shall be changed.</param>
		public void ChangeRoles(IEnumerable<Role> roles)
		{
			ManageRolesCommand cmd = new ManageRolesCommand() { Change = roles, ReturnRoleList = true };
			ManageRolesResult result = ServiceClient.ManageRoles( cmd );
			OnRoleListChanged( new RoleListEventArgs(result.Roles) );
		}

		/// <summary>
		/// Deletes a role and all its members.
		/// </summary>
		/// <param name="roleId"></param>
		public void DeleteRole(Guid roleId)
		{
			IEnumerable<Guid> roles = new List<Guid>(new Guid[] { roleId });

			DeleteRoles( roles );
		}

		/// <summary>
		/// Deletes a list of roles and all their members.
		/// </summary>
		/// <param name="roleIdList"></param>
		public void DeleteRoles(IEnumerable<Guid> roleIdList)
		{
			ManageRolesCommand cmd = new ManageRolesCommand() { Delete = roleIdList, ReturnRoleList = true };
			ManageRolesResult result = ServiceClient.ManageRoles( cmd );
			OnRoleListChanged( new RoleListEventArgs(result.Roles) );
		}
		#endregion

		public bool VerifyLDAP(string userName, string password, string domains)
		{
			if (userName == null)
			{
				throw new ArgumentNullException( "userName" );
			}

			if (userName == null)
			{
				throw new ArgumentNullException( "password" );
			}

			if (userName == null)
			{
				throw new ArgumentNullException( "domains" );
			}

			return ICmUserModule_Extensions.VerifyLDAP( ServiceClient, userName, password, domains );
		}

		/// <summary>
		/// Occurs when the list of all roles has changed.
		/// </summary>
		public event EventHandler<RoleListEventArgs> RoleListChanged;

		/// <summary>
		/// Raises the RoleListChanged event
		/// </summary>
		/// <param name="e">EventArgs containing the list of all roles</param>
		public virtual void OnRoleListChanged(RoleListEventArgs e)
		{
			if (RoleListChanged != null)
				RoleListChanged(this, e);
		}

		/// <summary>
		/// Returns the list of all OrgUnits.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<OrgUnit> AllOrgUnits
		{
			get
			{
				GetCmUserDataCommand cmd = new GetCmUserDataCommand();
				cmd.WantOrgUnits = true;

				GetCmUserDataResult result = ServiceClient.GetCmUserData( cmd );

				// Missing org unit data becomes an empty list. The error message of the reply is
				// not checked here.
				if (result.OrgUnits == null)
				{
					return new List<OrgUnit>();
				}

				return result.OrgUnits;
			}
		}

		/// <summary>
		/// Creates a new organizational unit.
		/// </summary>
		/// <param name="unit">The new organizational unit.</param>
		/// <returns>The list of all organizational units.</returns>
		public IEnumerable<OrgUnit> CreateOrgUnit(OrgUnit unit)
		{
			// A null unit is ignored: no request is sent, and null is returned instead of a list.
			if (unit == null)
			{
				return null;
			}

			ManageOrgUnitsCommand cmd = new ManageOrgUnitsCommand();
			cmd.Create = new OrgUnit[] { unit };
			cmd.ReturnOrgUnitList = true;
			ManageOrgUnitsResult res = ServiceClient.ManageOrgUnits( cmd );
			return res.OrgUnits;
		}

		/// <summary>
		/// Changes the specified organizational unit.
		/// </summary>
		/// <param name="unit">Change the given organizational unit.</param>
		public void ChangeOrgUnit(OrgUnit unit)
		{
			if (unit == null)
			{
				return;
			}

			ManageOrgUnitsCommand cmd = new ManageOrgUnitsCommand();
			cmd.Change = new OrgUnit[] { unit };
			// No list is needed back, so the server is not asked for one.
			cmd.ReturnOrgUnitList = false;
			ServiceClient.ManageOrgUnits( cmd );
		}

		/// <summary>
		/// Removes the specified organizational unit from the active organizational unit.
		/// This creates a new transfer file and adds as unmounted organizational unit.
		/// </summary>
		/// <returns>The list of all organizational units.</returns>
		public IEnumerable<OrgUnit> DismountOrgUnit(Guid guid)
		{
			ManageOrgUnitsCommand cmd = new ManageOrgUnitsCommand();
			cmd.DismountOrgUnit = guid;
			// The full org unit list is returned, so the caller sees the state after the dismount.
			cmd.ReturnOrgUnitList = true;
			ManageOrgUnitsResult res = ServiceClient.ManageOrgUnits( cmd );
			return res.OrgUnits;
		}

		/// <summary>
		/// Returns the list of new organizational units that had been transferred from another organizational unit.
		/// </summary>
		/// <returns>The list of new organizational units.</returns>
		public IEnumerable<MountOrgUnitContext> GetUnmoutedOrgUnits()
		{
			ManageOrgUnitsCommand cmd = new ManageOrgUnitsCommand();
			cmd.WantUnmountedOrgUnits = true;
			ManageOrgUnitsResult res = ServiceClient.ManageOrgUnits( cmd );
			return res.UnmountedOrgUnits;
		}

		/// <summary>
		/// Mounts an organizational unit within the active organization unit.
		/// </summary>
		/// <param name="ctx">The mount context.</param>
		/// <returns></returns>
		public MountOrgUnitContext MountOrgUnit(MountOrgUnitContext ctx)
		{
			ManageOrgUnitsCommand cmd = new ManageOrgUnitsCommand();
			cmd.MountOrgUnit = ctx;
			ManageOrgUnitsResult res = ServiceClient.ManageOrgUnits( cmd );
			return res.MountResult;
		}

		/// <summary>
		/// Returns the History entries for the specified org unit and filter.
		/// </summary>
		public IEnumerable<HistoryEntry> GetHistory(Guid orgUnit, HistoryFilter filter)
		{
			// A filter is required, and the server is asked for history by filter.
			if (filter == null)
			{
				throw new ArgumentNullException( "filter" );
			}

			GetCmUserDataCommand cmd = new GetCmUserDataCommand();
			cmd.WantHistory = filter;
			cmd.OrgUnitFilter = orgUnit;
			GetCmUserDataResult result = ServiceClient.GetCmUserData( cmd );

			if (result.History == null)
			{
				return new List<HistoryEntry>();

			}

			// HasMoreHistory is a continuation value, and zero means the first reply already holds
			// every entry. In that case the server's list is returned as is, without copying.
			if (result.HasMoreHistory == 0)
			{
				return result.History;
			}

			List<HistoryEntry> entries = new List<HistoryEntry>( result.History );

			cmd = new GetCmUserDataCommand();

			// Follow-up pages are asked for only by the continuation value from the previous
			// reply. The org unit and filter are not resent, so each request depends on the reply
			// before it. The loop ends only when the server reports zero.
			while (result.HasMoreHistory != 0)
			{
				cmd.WantMoreHistory = result.HasMoreHistory;

				result = ServiceClient.GetCmUserData( cmd );

				// A follow-up page may come without entries while still reporting more to come.
				// Such a page adds nothing, and the loop goes on.
				if (result.History != null)
				{
					entries.AddRange( result.History );
				}
			}

			return entries;
		}

		#region GlobalPolicies

		/// <summary>
		/// Retrieves the GlobalPolicies of an organizational unit.
		/// </summary>
		/// <param name="orgUnitId">Specifies the organizational unit.</param>
		/// <returns>An instance of GlobalPolicies.</returns>
		public GlobalPolicies GetGlobalPolicies(Guid orgUnitId)
		{
			GetGlobalPoliciesCommand cmd = new GetGlobalPoliciesCommand();
			GetGlobalPoliciesResult result;

			if (IsFeatureSupported( "OrgUnit Policies" ))
			{
				cmd.AddOrgUnitId( orgUnitId );

				result = GetGlobalPolicies( cmd );

				return result.TryGetPoliciesOf( orgUnitId );
			}

			// backwards compatibility
			if (orgUnitId != OrgUnit.CommonOrgUnit.Id)
			{
				return null;
			}

			cmd.SetWantAll();

			result = GetGlobalPolicies( cmd );

			PoliciesSet policies = result.ConvertOldPoliciesToPoliciesSet();

			return new GlobalPolicies( policies );
		}

		/// <summary>
		/// Sets the GlobalPolicies of an org unit.
		/// </summary>
		/// <param name="orgUnitId">Specifies the organizational unit.</param>
		/// <param name="policies">Holds the policies to be applied.</param>
		/// <param name="changePrivilegedActions">The privileges for specific actions that shall be updated.</param>
		/// <param name="deletePrivilegedActions">Identifiers of privileges for specific action that shall be deleted.</param>
		/// <param name="changePrivilegedActionsSettings">Setting values of privileged actions that shall be updated.</param>
		public void SetGlobalPolicies(Guid orgUnitId, GlobalPolicies policies, IEnumerable<PrivilegedAction> changePrivilegedActions = null, IEnumerable<string> deletePrivilegedActions = null, PoliciesSet changePrivilegedActionsSettings = null)
		{
			// With null policies, the common org unit is left unchanged and no request is sent.
			if (policies == null && orgUnitId == OrgUnit.CommonOrgUnit.Id)
			{
				return;
			}

			SetGlobalPoliciesCommand cmd = new SetGlobalPoliciesCommand();

			// Only servers with "OrgUnit Policies" take the privileged-action changes and
			// settings. With an old server these arguments are dropped.
			if (IsFeatureSupported( "OrgUnit Policies" ))
			{
				cmd.OrgUnitId = orgUnitId;
				cmd.Policies = policies;

				cmd.ChangePrivilegedActions = changePrivilegedActions;
				cmd.DeletePrivilegedActions = deletePrivilegedActions;
				cmd.ChangePrivilegedActionSettings = changePrivilegedActionsSettings;

				SetGlobalPolicies( cmd );
			}
			else
			{
				// backwards compatibility
				if (orgUnitId != OrgUnit.CommonOrgUnit.Id)
				{
					return;
				}

				// The old server wants the policies split into five separate groups. Each group is
				// built from the same full PoliciesSet.
				cmd.SecurityPolicies = new SecurityPolicies( policies.PoliciesSet );
				cmd.ReportingPolicies = new ReportingPolicies( policies.PoliciesSet );
				cmd.InstrumentPolicies = new InstrumentPolicies( policies.PoliciesSet );
				cmd.ProcessingPolicies = new ProcessingPolicies( policies.PoliciesSet );
				cmd.NetworkPolicies = new NetworkPolicies( policies.PoliciesSet );
				SetGlobalPolicies( cmd );
			}
		}

		/// <summary>
		/// Get Global Policies of an org unit. (old interface)
		/// </summary>
		public GetGlobalPoliciesResult GetGlobalPolicies(GetGlobalPoliciesCommand command)
		{
			return ServiceClient.GetGlobalPolicies( command );
		}

		/// <summary>
		/// Set Global Policies of an org unit. (old interface)
		/// </summary>
		public SetGlobalPoliciesResult SetGlobalPolicies(SetGlobalPoliciesCommand command)
		{
			return ServiceClient.SetGlobalPolicies( command );
		}

		#endregion

		#region User Profile Settings

		/// <summary>
		/// Retrieves all tag names of the given category that exist in all organizational units.
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public IEnumerable<string> GetAllTags(string category)
		{
			// Without server support for "Tags", reads return an empty list and writes do nothing.
			// No exception is thrown.
			if (IsFeatureSupported( "Tags" ))
			{
				ManageTagsCommand cmd = new ManageTagsCommand();

				cmd.WantTagCategoryOfAllOrgUnits = category;

				ManageTagsResult result = ServiceClient.ManageTags( cmd );

				// The same tag name can exist in several org units. Distinct leaves one entry per
				// name, and the names are sorted alphabetically.
				return result.GetTagsAllOrgUnits( category ).Select( t => t.Name).Distinct().OrderBy( t => t );
			}

			else
			{

				return new List<string>();
			}
		}

		/// <summary>
		/// Retrieves all tag names of the given category that are relevant for the current user (i.e. of the current organizational unit and the common organizational unit).
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public IEnumerable<string> GetUserTags(string category)
		{
			return GetUserTags( LogonData.LogonUserData, category);
		}

		/// <summary>
		/// Retrieves all tag names of the current organizational unit and the common organizational unit of the given category.
		/// </summary>
		public IEnumerable<string> GetUserTags(LogonUserData logonUserData, string category)
		{
			if (IsFeatureSupported( "Tags" ))
			{
				// Without logon data, the common org unit is used, and the tags of all org units
				// are returned.
				Guid orgUnitId = logonUserData == null ? OrgUnit.CommonOrgUnit.Id : logonUserData.ActiveOrgUnitId;

				ManageTagsCommand cmd = new ManageTagsCommand();

				// A user in the common org unit sees the tags of every org unit, so that case is
				// handed to GetAllTags.
				if (orgUnitId == OrgUnit.CommonOrgUnit.Id) // get the tags of the category from all organizational units
				{
					return GetAllTags(category);
				}

				TagCategoryId tagCategoryIdCurrentOrgUnit = new TagCategoryId(orgUnitId, category);
				TagCategoryId tagCategoryIdCommonOrgUnit = new TagCategoryId(OrgUnit.CommonOrgUnit.Id, category);

				// Two categories are asked for in one request: the user's org unit and the common
				// org unit. Names found in both are merged with Distinct and sorted, so each name
				// comes back once.
				cmd.WantTags = new TagCategoryId[] { tagCategoryIdCurrentOrgUnit, tagCategoryIdCommonOrgUnit };

				ManageTagsResult result = ServiceClient.ManageTags( cmd );

				return result.GetTagsOfCategory( tagCategoryIdCommonOrgUnit).Select( t => t.Name ).Concat(
					result.GetTagsOfCategory( tagCategoryIdCurrentOrgUnit ).Select( t => t.Name ) ).Distinct().OrderBy( t => t );
			}
			else
			{
				return Enumerable.Empty<string>();
			}
		}

		/// <summary>
		/// Retrieves all tags of the specified organizational unit.
		/// </summary>
		/// <param name="orgUnitId">The Id of the organizational unit to retrieve the tags from.</param>
		/// <param name="category">The category of tags to retrieve.</param>
		/// <returns></returns>
		public IEnumerable<Tag> GetTags(Guid orgUnitId, string category)
		{
			if (IsFeatureSupported( "Tags" ))
			{
				ManageTagsCommand cmd = new ManageTagsCommand();

				TagCategoryId tagCategoryId = new TagCategoryId(orgUnitId, category);

				cmd.WantTags = new TagCategoryId[] { tagCategoryId };

				ManageTagsResult result = ServiceClient.ManageTags( cmd );

				// Tags are sorted with their own comparison, not by name.
				return result.GetTagsOfCategory( tagCategoryId ).OrderBy( t => t );
			}
			else
			{
				return Enumerable.Empty<Tag>();
			}
		}

		/// <summary>
		/// Adds the given tag or updates an existing tag for the given organizational unit and category.
		/// </summary>
		/// <param name="orgUnitId">the Id of the organizational unit to add or update the tag for.</param>
		/// <param name="tag">the tag to add or update.</param>
		/// <param name="category">the category of the tag to add or update.</param>
		public void AddOrUpdateTag(Guid orgUnitId, Tag tag, string category)
		{
			if (IsFeatureSupported( "Tags" ))
			{
				ManageTagsCommand cmd = new ManageTagsCommand();

				TagCategoryId tagCategoryId = new TagCategoryId(orgUnitId, category);

				cmd.WantTags = new TagCategoryId[] { tagCategoryId };

				cmd.AddOrUpdateTag( tagCategoryId, tag );

				ServiceClient.ManageTags( cmd );
			}
		}

		public void RemoveTag(Guid orgUnitId, Tag tag, string category)
		{
			if (IsFeatureSupported( "Tags" ))
			{
				ManageTagsCommand cmd = new ManageTagsCommand();

				TagCategoryId tagCategoryId = new TagCategoryId(orgUnitId, category);

				// The tag category is also requested in the same command as the delete. The reply
				// is not used here.
				cmd.WantTags = new TagCategoryId[] { tagCategoryId };

				cmd.DeleteTag( tagCategoryId, tag.Name);

				ServiceClient.ManageTags( cmd );
			}
		}
		#endregion

		#region IUserManager members

		public UserProfile GetUserProfile(UserProfileId userProfileId)
		{
			return ICmUserModule_Extensions.GetUserProfile(ServiceClient, userProfileId);
		}

		public UserProfile GetUserProfile(Guid userId)
		{
			return GetUserProfile(new UserProfileId(userId));
		}

		public UserProfile GetUserProfile(string domain, string user)
		{
			return GetUserProfile(new UserProfileId(domain, user));
		}

		public void StartUp()
		{
			// A module that already exists is kept, so calling this twice does not replace it.
			// ShutDown clears it, so the next StartUp creates a new one.
			if (m_ServiceClient == null)
			{
				m_ServiceClient = new CmUserRemoteModule();
			}
		}

		public void ShutDown()
		{
			// After this, every server call fails until StartUp runs again. The cached server info
			// is kept.
			m_ServiceClient = null;
		}
		#endregion

		#region Privileged Actions

		private static void CheckPrivilegedActionsExistResult(Guid orgUnitId, ManagePrivilegedActionsResult result)
		{
			// The reply must hold an entry for every org unit asked for. A missing entry throws
			// UserManagementException here, before the dictionary is read.
			if (!result.PrivilegedActions.ContainsKey( orgUnitId ))
			{
				string errMsg = "User management server did not return privileged actions for organizational unit " + orgUnitId.ToString() + ".";
				throw new UserManagementException( errMsg );
			}
		}

		private static void CheckPrivilegedActionsSettingsExistResult(Guid orgUnitId, ManagePrivilegedActionsResult result)
		{
			if (!result.PrivilegedActionSettings.ContainsKey( orgUnitId ))
			{
				string errMsg = "User management server did not return settings of privileged actions for organizational unit " + orgUnitId.ToString() + ".";
				throw new UserManagementException( errMsg );
			}
		}

		/// <summary>
		/// Retrieves the globally available privileged actions.
		/// </summary>
		/// <param name="orgUnitId">Specifies the organizational unit (currently should be OrgUnit.CommonOrgUnit.Id).</param>
		/// <returns>The privileged actions.</returns>
		internal IEnumerable<PrivilegedAction> GetPrivilegedActions(Guid orgUnitId)
		{
			// This throws NotSupportedException when any server in the chain lacks the feature.
			// The request is not tried.
			if (!IsFeatureSupported( "Privileged Actions" ))
			{
				throw new NotSupportedException();
			}

			ManagePrivilegedActionsCommand cmd = new ManagePrivilegedActionsCommand();
			cmd.WantPrivilegedActions = new Guid[] { orgUnitId };

			ManagePrivilegedActionsResult result = ServiceClient.ManagePrivilegedActions( cmd );

			CheckPrivilegedActionsExistResult( orgUnitId, result );

			return result.PrivilegedActions[orgUnitId];
		}

		/// <summary>
		/// Retrieves the globally available privileged actions and privileged action settings.
		/// </summary>
		/// <param name="wantActionsOfOrgUnit">Specifies the organizational units of which privileged actions should be retrieved (i.e. should be OrgUnit.CommonOrgUnit.Id only).</param>
		/// <param name="wantSettingsOfOrgUnit">Specifies the organizational units of which privileged action settings should be retrieved (currently should be OrgUnit.CommonOrgUnit.Id only).</param>
		/// <returns>An instance of ManagePrivilegedActionsResult that can either contain the globally available privileged actions or privileged action settings.</returns>
		internal ManagePrivilegedActionsResult GetPrivilegedActionsAndSettings(IEnumerable<Guid> wantActionsOfOrgUnit, IEnumerable<Guid> wantSettingsOfOrgUnit)
		{
			if (!IsFeatureSupported( "Privileged Actions" ))
			{
				throw new NotSupportedException();
			}

			ManagePrivilegedActionsCommand cmd = new ManagePrivilegedActionsCommand();
			cmd.WantPrivilegedActions = wantActionsOfOrgUnit;
			cmd.WantPrivilegedActionSettings = wantSettingsOfOrgUnit;

			ManagePrivilegedActionsResult result = ServiceClient.ManagePrivilegedActions( cmd );

			// Each requested org unit is checked, so a partial reply fails as a whole and is never
			// returned.
			if (wantActionsOfOrgUnit != null)
			{
				foreach (Guid orgUnitId in wantActionsOfOrgUnit)
				{
					CheckPrivilegedActionsExistResult( orgUnitId, result );
				}
			}

			if (wantSettingsOfOrgUnit != null)
			{
				foreach (Guid orgUnitId in wantSettingsOfOrgUnit)
				{
					CheckPrivilegedActionsSettingsExistResult( orgUnitId, result );
				}
			}

			return result;
		}

		#endregion
	}
}
