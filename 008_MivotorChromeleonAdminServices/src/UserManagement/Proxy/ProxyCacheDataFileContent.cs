/*
 * Holds a snapshot of cached user-management data for protobuf-net binary serialization: the
 * computer name, a last-access time, per-database policies, users, full user records, access
 * groups, roles, org units, membership maps, server info, per-Guid password hash strings, profile
 * request times, forbidden user names and admin rights. Each property setter stores its own new
 * List or Dictionary built from the incoming collection, or null if given null. Each getter hands
 * back that stored instance typed as IEnumerable or IDictionary, so callers see its later
 * contents.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using ProtoBuf;
using log4net;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
	/// <summary>
	/// UseProtoMembersOnly limits serialization to the ProtoMember fields below. SkipConstructor
	/// means deserialization runs neither a constructor nor field initializers. So the
	/// DateTime.MinValue default of m_LastAccessTime applies only to instances created with new,
	/// not to ones read from a file that lacks tag 10.
	/// </summary>
	[ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
	internal class ProxyCacheDataFileContent
	{
		[ProtoMember(1)]
		private string m_ComputerName;
		/// <summary>
		/// The tag numbers, not declaration order, identify each field in stored data. Tag 10 sits
		/// between 1 and 2 here, and changing or reusing any number would make existing cache files
		/// read into the wrong field.
		/// </summary>
		[ProtoMember(10, OverwriteList = true)]
		private DateTime m_LastAccessTime = DateTime.MinValue;
		[ProtoMember(2, OverwriteList = true)]
		private Dictionary<Guid, PoliciesSet> m_UserDatabasePolicies;
		[ProtoMember(3, OverwriteList = true)]
		private List<UserData> m_UserList;
		[ProtoMember(4, OverwriteList = true)]
		private List<FullUserData> m_FullUserData;
		[ProtoMember(5, OverwriteList = true)]
		private List<AccessGroup> m_AccessGroups;
		[ProtoMember(6, OverwriteList = true)]
		private Dictionary<Guid, AccessGroupMemberList> m_AccessGroupMembers;
		[ProtoMember(7, OverwriteList = true)]
		private List<Role> m_Roles;
		[ProtoMember(8, OverwriteList = true)]
		private List<OrgUnit> m_OrgUnits;
		[ProtoMember(9, OverwriteList = true)]
		private Dictionary<Guid, RoleMemberList> m_RoleMembers;
		[ProtoMember(11, OverwriteList = true)]
		private UserServerInfo m_ServerInfo;
		[ProtoMember(12, OverwriteList = true)]
		private Dictionary<Guid, string> m_CachedLDAPPasswordHashs;
		[ProtoMember(13, OverwriteList = true)]
		private Dictionary<UserProfileId, DateTime> m_ProfileRequests;
		[ProtoMember(14, OverwriteList = true)]
		private List<ForbiddenUserNameEntry> m_ForbiddenUserNames;
		[ProtoMember(15, OverwriteList = true)]
		private Dictionary<Guid, UserAdminRights> m_AdminRights;

		public string ComputerName
		{
			get { return m_ComputerName; }
			set { m_ComputerName = value; }
		}

		public DateTime LastAccessTime
		{
			get { return m_LastAccessTime; }
			set { m_LastAccessTime = value; }
		}

		public IDictionary<Guid, PoliciesSet> UserDatabasePolicies
		{
			get { return m_UserDatabasePolicies; }
			// Like every collection setter here, this copies the entries into a fresh container,
			// so later adds or removes on the caller's collection do not reach the cache. The
			// elements themselves are not copied.
			set { m_UserDatabasePolicies = value == null ? null : new Dictionary<Guid, PoliciesSet>(value); }
		}

		public IEnumerable<UserData> UserList
		{
			get { return m_UserList; }
			set { m_UserList = value == null ? null : new List<UserData>(value); }
		}

		public IEnumerable<FullUserData> FullUserData
		{
			get { return m_FullUserData; }
			set { m_FullUserData = value == null ? null : new List<FullUserData>(value); }
		}

		public IEnumerable<AccessGroup> AccessGroups
		{
			get { return m_AccessGroups; }
			set { m_AccessGroups = value == null ? null : new List<AccessGroup>(value); }
		}

		public IDictionary<Guid, AccessGroupMemberList> AccessGroupMembers
		{
			get { return m_AccessGroupMembers; }
			set { m_AccessGroupMembers = value == null ? null : new Dictionary<Guid, AccessGroupMemberList>(value); }
		}

		public IEnumerable<Role> Roles
		{
			get { return m_Roles; }
			set { m_Roles = value == null ? null : new List<Role>(value); }
		}

		public IEnumerable<OrgUnit> OrgUnits
		{
			get { return m_OrgUnits; }
			set { m_OrgUnits = value == null ? null : new List<OrgUnit>(value); }
		}

		public IDictionary<Guid, RoleMemberList> RoleMembers
		{
			get { return m_RoleMembers; }
			set { m_RoleMembers = value == null ? null : new Dictionary<Guid, RoleMemberList>(value); }
		}

		public UserServerInfo ServerInfo
		{
			get { return m_ServerInfo; }
			// Stores a new UserServerInfo built from the value rather than the caller's instance.
			// Null stays null.
			set { m_ServerInfo = (value == null) ? null : new UserServerInfo(value); }
		}

		public IDictionary<Guid, string> CachedLDAPPasswordHashs
		{
			get { return m_CachedLDAPPasswordHashs; }
			set { m_CachedLDAPPasswordHashs = value == null ? null : new Dictionary<Guid, string>(value); }
		}

		public IDictionary<UserProfileId, DateTime> ProfileRequests
		{
			get { return m_ProfileRequests; }
			set { m_ProfileRequests = value == null ? null : new Dictionary<UserProfileId, DateTime>(value); }
		}

		public IEnumerable<ForbiddenUserNameEntry> ForbiddenUserNames
		{
			get { return m_ForbiddenUserNames; }
			set { m_ForbiddenUserNames = value == null ? null : new List<ForbiddenUserNameEntry>(value); }
		}

		public IDictionary<Guid, UserAdminRights> AdminRights
		{
			get { return m_AdminRights; }
			set { m_AdminRights = value == null ? null : new Dictionary<Guid, UserAdminRights>(value); }
		}
	}
}
