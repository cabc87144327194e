/*
 * Keeps the user management data in memory: org unit modules, users, access groups, roles, tags,
 * per-user admin rights and forbidden user names. Each is held in a dictionary that is created
 * lazily, so a null field reads as empty. Lookups by Guid use the dictionary key, while lookups by
 * name scan the values with HasName and return the first match. The common org unit is special:
 * looking up its Guid creates its module on demand, so the common policy properties always have a
 * module to read. Role and access group memberships live on the user objects, and the
 * Create*SaveData methods project the stored state of one org unit into objects for saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.AdminServices.UserManagement.Common;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule {
	/// <summary>
	/// Every collection is keyed by the item's Id, except forbidden user names, which use the
	/// upper-cased name. Adding an item whose key already exists replaces the stored item, so the
	/// last one added wins.
	/// </summary>
	internal class XmlModuleData {
		/// <summary>
		/// The getter stores a fresh GlobalPolicies when none is set, so later reads return that
		/// same object. The setter turns null into a new default instance, so the common org unit
		/// never holds null here.
		/// </summary>
		public GlobalPolicies GlobalPoliciesOfCommonOrgUnit {
			get {
				if (this.CommonOrgUnitModule.GlobalPolicies == null) {
					this.CommonOrgUnitModule.GlobalPolicies = new GlobalPolicies ();
				}
				return this.CommonOrgUnitModule.GlobalPolicies;
			}
			set {
				if (value == null) {
					this.CommonOrgUnitModule.GlobalPolicies = new GlobalPolicies ();
				} else {
					this.CommonOrgUnitModule.GlobalPolicies = value;
				}
			}
		}

		/// <summary>
		/// Unlike the common-unit property, this returns the stored value as it is, which may be
		/// null. It also returns null when the org unit is unknown.
		/// </summary>
		public GlobalPolicies GetGlobalPoliciesOfOrgUnit (Guid orgUnitId) {
			XmlModuleOrgUnitData module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null)
				return null;

			return module.GlobalPolicies;
		}

		/// <summary>
		/// An unknown org unit is ignored without an error, and a null policies value is stored as
		/// given.
		/// </summary>
		public void SetGlobalPoliciesOfOrgUnit (Guid orgUnitId, GlobalPolicies policies) {
			XmlModuleOrgUnitData module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null)
				return;
			module.GlobalPolicies = policies;
		}

		/// <summary>
		/// GetOrgUnitModuleData throws for an unknown id. When the unit has no policies yet, the
		/// new set is wrapped in a new GlobalPolicies. Otherwise it is merged into the existing set
		/// in place.
		/// </summary>
		public void MergeGlobalPolicies (Guid orgUnitId, PoliciesSet newPolicies) {
			XmlModuleOrgUnitData module = this.GetOrgUnitModuleData (orgUnitId);
			if (module.GlobalPolicies == null) {
				module.GlobalPolicies = new GlobalPolicies (newPolicies);
			} else {
				module.GlobalPolicies.PoliciesSet.Merge (newPolicies);
			}
		}

		/// <summary>
		/// newPolicies must not be null, because its PoliciesSet is read before anything else.
		/// </summary>
		public void MergeGlobalPolicies (Guid orgUnitId, GlobalPolicies newPolicies) {
			this.MergeGlobalPolicies (orgUnitId, newPolicies.PoliciesSet);
		}

		public bool AreOrgUnitsEnabled {
			get {
				GlobalPolicies policies = this.GlobalPoliciesOfCommonOrgUnit;
				// Both flags of the common org unit must be set. Reading through the property
				// first creates default policies if none exist.
				return policies.UserModeEnabled && policies.OrgUnitsEnabled;
			}
		}

		/// <summary>
		/// Works like GlobalPoliciesOfCommonOrgUnit: the getter creates and stores defaults when
		/// missing, and the setter turns null into a new default instance.
		/// </summary>
		public UserDatabasePolicies UserDatabasePoliciesOfCommonOrgUnit {
			get {
				if (this.CommonOrgUnitModule.UserDatabasePolicies == null) {
					this.CommonOrgUnitModule.UserDatabasePolicies = new UserDatabasePolicies ();
				}
				return this.CommonOrgUnitModule.UserDatabasePolicies;
			}
			set {
				if (value == null) {
					this.CommonOrgUnitModule.UserDatabasePolicies = new UserDatabasePolicies ();
				} else {
					this.CommonOrgUnitModule.UserDatabasePolicies = value;
				}
			}
		}

		/// <summary>
		/// For the common unit, the common policies are returned directly. For another unit,
		/// GetUserDatabasePolicies throws if the unit is unknown. If the unit has no policies of
		/// its own, the common policies are returned. Otherwise a new object is built from the
		/// common and the unit's policies.
		/// </summary>
		public UserDatabasePolicies GetActiveUserDatabasePolicies (Guid orgUnitId) {
			if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
				return this.UserDatabasePoliciesOfCommonOrgUnit;

			UserDatabasePolicies policies = null;
			policies = this.GetUserDatabasePolicies (orgUnitId);
			if (policies == null) {
				return this.UserDatabasePoliciesOfCommonOrgUnit;
			} else {
				policies = new UserDatabasePolicies (this.UserDatabasePoliciesOfCommonOrgUnit, policies);
				return policies;
			}
		}

		/// <summary>
		/// Throws for an unknown org unit, while FindUserDatabasePolicies returns null in that
		/// case. Both return null for a known unit that has no policies.
		/// </summary>
		public UserDatabasePolicies GetUserDatabasePolicies (Guid orgUnitId) {
			XmlModuleOrgUnitData module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null)
				throw new UserManagementException (UserManagementResources.ERR_INVALID_ORG_UNIT, UserManagementStatus.E_INVALID_ID);

			return module.UserDatabasePolicies;
		}

		public UserDatabasePolicies FindUserDatabasePolicies (Guid orgUnitId) {
			XmlModuleOrgUnitData module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null)
				return null;

			return module.UserDatabasePolicies;
		}

		/// <summary>
		/// The flag is set only when the unit is the common one and its existing policies have
		/// PasswordRecoveryMode Enabled. After the merge the mode is set back to Enabled, so a
		/// merge cannot switch recovery off for the common unit. For example, if the existing mode
		/// is Enabled and the new set says otherwise, the result is still Enabled. When no policies
		/// exist yet, newPolicies itself is stored and the flag stays false.
		/// </summary>
		public void MergeUserDatabasePolicies (Guid orgUnitId, UserDatabasePolicies newPolicies) {
			XmlModuleOrgUnitData module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null)
				throw new UserManagementException (UserManagementResources.ERR_INVALID_ORG_UNIT, UserManagementStatus.E_INVALID_ID);

			bool recoveryModeChanged = false;
			if (orgUnitId == OrgUnit.CommonOrgUnit.Id && module.UserDatabasePolicies != null) {
				recoveryModeChanged = module.UserDatabasePolicies.PasswordRecoveryMode == UserDatabasePolicies.PasswordRecoveryType.Enabled;
			}

			if (module.UserDatabasePolicies == null) {
				module.UserDatabasePolicies = newPolicies;
			} else {
				module.UserDatabasePolicies.PoliciesSet.Merge (newPolicies.PoliciesSet);
			}

			if (recoveryModeChanged) {
				module.UserDatabasePolicies.PasswordRecoveryMode = UserDatabasePolicies.PasswordRecoveryType.Enabled;
			}
		}

		/// <summary>
		/// The getter makes sure the dictionary exists. The setter rebuilds it from the given
		/// modules, keyed by Id, so a null value clears all org units and duplicate ids keep the
		/// last module.
		/// </summary>
		public IEnumerable<XmlModuleOrgUnitData> OrgUnitModules {
			get {
				if (m_OrgUnits == null) {
					m_OrgUnits = new Dictionary<Guid, XmlModuleOrgUnitData> ();
				}
				return m_OrgUnits.Values;
			}
			set {
				m_OrgUnits = new Dictionary<Guid, XmlModuleOrgUnitData> ();
				if (value != null) {
					foreach (XmlModuleOrgUnitData ou in value) {
						m_OrgUnits [ou.Id] = ou;
					}
				}
			}
		}

		/// <summary>
		/// This is a deferred projection, so it reflects the dictionary as it is when enumerated.
		/// </summary>
		public IEnumerable<OrgUnit> OrgUnits {
			get {
				return this.OrgUnitModules.Select (module => module.OrgUnit);
			}
		}

		/// <summary>
		/// FindOrgUnitModuleData creates the common module on demand, so this returns either the
		/// existing module or a newly created default one.
		/// </summary>
		public XmlModuleOrgUnitData CommonOrgUnitModule {
			get {
				XmlModuleOrgUnitData module;
				module = this.FindOrgUnitModuleData (OrgUnit.CommonOrgUnit.Id);
				if (module == null)
					throw new UserManagementException (UserManagementResources.ERR_INVALID_ORG_UNIT, UserManagementStatus.E_INVALID_ID);

				return module;
			}
		}

		/// <summary>
		/// A null module is ignored, and a module with an existing Id replaces the stored one.
		/// </summary>
		public void AddOrgUnitModule (XmlModuleOrgUnitData data) {
			if (data == null)
				return;

			if (m_OrgUnits == null) {
				m_OrgUnits = new Dictionary<Guid, XmlModuleOrgUnitData> ();
			}

			m_OrgUnits [data.Id] = data;
		}

		/// <summary>
		/// Both the mount info and its OrgUnit must be non-null, or nothing is added.
		/// </summary>
		public void AddOrgUnitModule (OrgUnitMountInfo mountInfo) {
			if (mountInfo == null)
				return;

			var orgUnit = mountInfo.OrgUnit;
			if (orgUnit == null)
				return;

			this.AddOrgUnitModule (new XmlModuleOrgUnitData (mountInfo));
		}

		/// <summary>
		/// Only the common org unit id is created on demand. The dictionary and a module with
		/// default mount info are added, so this lookup can change the stored state. Any other
		/// missing id returns null.
		/// </summary>
		public XmlModuleOrgUnitData FindOrgUnitModuleData (Guid orgUnitId) {
			if (m_OrgUnits == null) {
				if (orgUnitId == OrgUnit.CommonOrgUnit.Id) {
					m_OrgUnits = new Dictionary<Guid, XmlModuleOrgUnitData> ();
				} else {
					return null;
				}
			}

			XmlModuleOrgUnitData module;
			if (!m_OrgUnits.TryGetValue (orgUnitId, out module)) {
				if (orgUnitId == OrgUnit.CommonOrgUnit.Id) {
					module = new XmlModuleOrgUnitData (new OrgUnitMountInfo ());
					m_OrgUnits [orgUnitId] = module;
				} else {
					return null;
				}
			}
			return module;
		}

		public XmlModuleOrgUnitData GetOrgUnitModuleData (Guid orgUnitId) {
			var module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null) {
				throw new UserManagementException (UserManagementResources.ERR_INVALID_ORG_UNIT, UserManagementStatus.E_INVALID_ID);
			}
			return module;
		}

		/// <summary>
		/// A null or empty directory name means the root, which maps to the common module.
		/// Otherwise each module's mount directory is compared with invariant culture, ignoring
		/// case, and the first match found while enumerating the dictionary is returned.
		/// </summary>
		public XmlModuleOrgUnitData FindOrgUnitMountedToDirectory (string dirNameRelativeToRoot) {
			if (String.IsNullOrEmpty (dirNameRelativeToRoot))
				return this.CommonOrgUnitModule;

			if (m_OrgUnits == null)
				return null;

			foreach (var module in m_OrgUnits.Values) {
				var mountInfo = module.MountInfo;
				if (mountInfo != null && dirNameRelativeToRoot.Equals (mountInfo.DirectoryName, StringComparison.InvariantCultureIgnoreCase)) {
					return module;
				}
			}

			return null;
		}

		/// <summary>
		/// The common module is found here only if it is already in the dictionary, because this
		/// name-based path never creates it.
		/// </summary>
		public XmlModuleOrgUnitData FindOrgUnitModuleData (string orgUnitName) {
			if (m_OrgUnits == null) {
				return null;
			}

			foreach (var module in m_OrgUnits.Values) {
				if (module.HasName (orgUnitName) == true) {
					return module;
				}
			}
			return null;
		}

		/// <summary>
		/// A missing unit is created with a new Guid and an empty description. Its directory name
		/// comes from CmUserFileAccess.GetFreeDirectoryNameFor, and it is stored right away so
		/// later name lookups find it.
		/// </summary>
		public XmlModuleOrgUnitData FindOrCreateOrgUnitModuleData (string orgUnitName) {
			var module = this.FindOrgUnitModuleData (orgUnitName);
			if (module != null)
				return module;

			string description = string.Empty;

			OrgUnit newOrgUnit = new OrgUnit (Guid.NewGuid (), orgUnitName, description);
			var dirName = CmUserFileAccess.GetFreeDirectoryNameFor (newOrgUnit);
			module = new XmlModuleOrgUnitData (new OrgUnitMountInfo (newOrgUnit, dirName));
			if (m_OrgUnits == null)
				m_OrgUnits = new Dictionary<Guid, XmlModuleOrgUnitData> ();
			m_OrgUnits [module.Id] = module;
			return module;
		}

		/// <summary>
		/// The common org unit's name is checked first, so it matches even before its module
		/// exists.
		/// </summary>
		public OrgUnit FindOrgUnit (string name) {
			if (OrgUnit.CommonOrgUnit.HasName (name))
				return OrgUnit.CommonOrgUnit;

			var module = this.FindOrgUnitModuleData (name);
			if (module == null)
				return null;

			return module.OrgUnit;
		}

		/// <summary>
		/// The common id is answered without touching the dictionary, so this lookup does not
		/// create the common module.
		/// </summary>
		public OrgUnit FindOrgUnit (Guid id) {
			if (id == OrgUnit.CommonOrgUnit.Id)
				return OrgUnit.CommonOrgUnit;

			var module = this.FindOrgUnitModuleData (id);
			if (module == null)
				return null;

			return module.OrgUnit;
		}

		/// <summary>
		/// An unknown user falls back to the common module. For a known user, the result is null if
		/// the user's org unit id has no module.
		/// </summary>
		public XmlModuleOrgUnitData FindOrgUnitModuleOfUser (string userName) {
			var user = this.FindUser (userName);
			if (user == null)
				return this.FindOrgUnitModuleData (OrgUnit.CommonOrgUnit.Id);

			return this.FindOrgUnitModuleData (user.OrgUnit);
		}

		public OrgUnitMountInfo FindOrgUnitMountInfo (Guid orgUnitId) {
			var module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null)
				return null;

			return module.MountInfo;
		}

		/// <summary>
		/// For an unknown unit this returns a new default mount info without storing it.
		/// </summary>
		public OrgUnitMountInfo GetOrgUnitMountInfoOrDefault (Guid orgUnitId) {
			var module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null)
				return new OrgUnitMountInfo ();

			return module.MountInfo;
		}

		/// <summary>
		/// Falls back in order: the common unit's name, then the unit's name (null becomes empty),
		/// then the Guid as text. For example, an unknown id yields its "D" format string.
		/// </summary>
		public string GetOrgUnitName (Guid id) {
			if (id == OrgUnit.CommonOrgUnit.Id)
				return OrgUnit.CommonOrgUnit.Name;

			var ou = this.FindOrgUnit (id);
			if (ou != null)
				return ou.Name ?? String.Empty;
			return id.ToString ();
		}

		/// <summary>
		/// FindOrgUnit(Guid) accepts the common id even when its module is missing, so that id
		/// always passes.
		/// </summary>
		public void CheckValidOrgUnitId (Guid id) {
			if (this.FindOrgUnit (id) == null)
				throw new UserManagementException (UserManagementResources.ERR_INVALID_ORG_UNIT, UserManagementStatus.E_INVALID_ID);
		}

		/// <summary>
		/// A null sequence is treated as valid. The first invalid id throws, and the remaining ids
		/// are not checked.
		/// </summary>
		public void CheckValidOrgUnitIds (IEnumerable<Guid> ids) {
			if (ids == null)
				return;

			foreach (Guid id in ids) {
				this.CheckValidOrgUnitId (id);
			}
		}

		/// <summary>
		/// Only the module is removed. Users, access groups and roles whose OrgUnit is this id stay
		/// stored.
		/// </summary>
		public void RemoveOrgUnit (Guid id) {
			if (m_OrgUnits == null)
				return;

			m_OrgUnits.Remove (id);
		}

		/// <summary>
		/// The getter creates an empty dictionary when none exists. The setter rebuilds it keyed by
		/// user Id, so null clears all users.
		/// </summary>
		public IEnumerable<FullUserData> Users {
			get {
				if (m_Users == null) {
					m_Users = new Dictionary<Guid, FullUserData> ();
				}
				return m_Users.Values;
			}
			set {
				m_Users = new Dictionary<Guid, FullUserData> ();
				if (value != null) {
					foreach (FullUserData user in value) {
						m_Users [user.Id] = user;
					}
				}
			}
		}

		public void CheckValidUserId (Guid userId) {
			if (this.FindUser (userId) == null) {
				throw new UserManagementException (UserManagementResources.ERR_INVALID_USER, UserManagementStatus.E_UNKNOWN_USER_NAME);
			}
		}

		public void CheckValidUserIds (IEnumerable<Guid> userIds) {
			if (userIds == null)
				return;

			foreach (Guid userId in userIds) {
				this.CheckValidUserId (userId);
			}
		}

		/// <summary>
		/// This is a linear scan, so its cost grows with the number of users. The first user whose
		/// HasName matches is returned.
		/// </summary>
		public FullUserData FindUser (string userName) {
			if (m_Users == null) {
				return null;
			}

			foreach (FullUserData user in m_Users.Values) {
				if (user.HasName (userName) == true) {
					return user;
				}
			}
			return null;
		}

		public FullUserData FindUser (Guid userId) {
			if (m_Users == null) {
				return null;
			}

			FullUserData userData;
			if (!m_Users.TryGetValue (userId, out userData)) {
				return null;
			}
			return userData;
		}

		public FullUserData GetUser (Guid userId) {
			var user = this.FindUser (userId);
			if (user == null) {
				throw new UserManagementException (UserManagementResources.ERR_INVALID_USER, UserManagementStatus.E_UNKNOWN_USER_NAME);
			}
			return user;
		}

		public string GetUserName (Guid userId) {
			var user = this.FindUser (userId);
			if (user != null) {
				return user.Name ?? String.Empty;
			}
			return userId.ToString ();
		}

		/// <summary>
		/// Guid.Empty means no user with that name was found.
		/// </summary>
		public Guid TryGetUserId (string userName) {
			var user = this.FindUser (userName);
			if (user != null) {
				return user.Id;
			}
			return Guid.Empty;
		}

		public void AddUser (FullUserData user) {
			if (user == null) {
				return;
			}

			if (m_Users == null) {
				m_Users = new Dictionary<Guid, FullUserData> ();
			}

			m_Users [user.Id] = user;
		}

		public void RemoveUser (Guid userId) {
			if (m_Users == null) {
				return;
			}
			m_Users.Remove (userId);
		}

		/// <summary>
		/// This is the same as AddUser: it overwrites the user with the same Id, or adds it if
		/// absent.
		/// </summary>
		public void ReplaceUser (FullUserData user) {
			this.AddUser (user);
		}

		public void AddUsers (IEnumerable<FullUserData> users) {
			if (users == null)
				return;

			foreach (FullUserData user in users) {
				this.AddUser (user);
			}
		}

		public IEnumerable<AccessGroup> AccessGroups {
			get {
				if (m_AccessGroups == null) {
					m_AccessGroups = new Dictionary<Guid, AccessGroup> ();
				}
				return m_AccessGroups.Values;
			}
			set {
				m_AccessGroups = new Dictionary<Guid, AccessGroup> ();
				if (value != null) {
					foreach (AccessGroup accessGroup in value) {
						m_AccessGroups [accessGroup.Id] = accessGroup;
					}
				}
			}
		}

		public void CheckValidAccessGroupId (Guid id) {
			if (this.FindAccessGroup (id) == null) {
				throw new UserManagementException (UserManagementResources.ERR_INVALID_ACCESS_GROUP, UserManagementStatus.E_INVALID_ACCESS_GROUP);
			}
		}

		public void CheckValidAccessGroupIds (IEnumerable<Guid> ids) {
			if (ids == null)
				return;

			foreach (Guid id in ids) {
				this.CheckValidAccessGroupId (id);
			}
		}

		public AccessGroup FindAccessGroup (string name) {
			if (m_AccessGroups == null) {
				return null;
			}

			foreach (AccessGroup group in m_AccessGroups.Values) {
				if (group.HasName (name) == true) {
					return group;
				}
			}
			return null;
		}

		public AccessGroup FindAccessGroup (Guid id) {
			if (m_AccessGroups == null) {
				return null;
			}

			AccessGroup group;
			if (!m_AccessGroups.TryGetValue (id, out group)) {
				return null;
			}
			return group;
		}

		public string GetAccessGroupName (Guid id) {
			var accessGroup = this.FindAccessGroup (id);
			if (accessGroup == null)
				return id.ToString ();

			return accessGroup.Name ?? String.Empty;
		}

		public bool IsAccessGroupMember (Guid userId, Guid accessGroupId) {
			var user = this.FindUser (userId);
			if (user == null)
				return false;

			return user.IsAccessGroupMember (accessGroupId);
		}

		/// <summary>
		/// An unknown user is ignored. The access group id is not checked against the stored
		/// groups.
		/// </summary>
		public void AddAccessGroupMember (Guid userId, Guid accessGroupId) {
			var user = this.FindUser (userId);
			if (user == null)
				return;

			user.AddAccessGroup (accessGroupId);
		}

		public void RemoveAccessGroupMember (Guid userId, Guid accessGroupId) {
			var user = this.FindUser (userId);
			if (user == null)
				return;

			user.RemoveAccessGroup (accessGroupId);
		}

		/// <summary>
		/// The group is also removed from the logon access groups of every role and from every
		/// user's memberships. Reading Roles and Users creates empty dictionaries if needed.
		/// </summary>
		public void RemoveAccessGroup (Guid accessGroupId) {
			if (m_AccessGroups != null) {
				m_AccessGroups.Remove (accessGroupId);
			}
			foreach (var role in this.Roles) {
				role.RemoveLogonAccessGroup (accessGroupId);
			}

			foreach (var user in this.Users) {
				user.RemoveAccessGroup (accessGroupId);
			}
		}

		public void AddAccessGroup (AccessGroup group) {
			if (group == null) {
				return;
			}

			if (m_AccessGroups == null) {
				m_AccessGroups = new Dictionary<Guid, AccessGroup> ();
			}

			m_AccessGroups [group.Id] = group;
		}

		public void AddAccessGroups (IEnumerable<AccessGroup> groups) {
			if (groups == null)
				return;

			foreach (var @group in groups) {
				this.AddAccessGroup (group);
			}
		}

		/// <summary>
		/// Scans all users and returns a new list, which is empty when there are no users or no
		/// members.
		/// </summary>
		public IEnumerable<Guid> GetAccessGroupMembers (Guid accessGroupId) {
			List<Guid> members = new List<Guid> ();
			if (m_Users != null) {
				foreach (var user in m_Users.Values) {
					if (user.IsAccessGroupMember (accessGroupId)) {
						members.Add (user.Id);
					}
				}
			}
			return members;
		}

		public IEnumerable<Role> Roles {
			get {
				if (m_Roles == null) {
					m_Roles = new Dictionary<Guid, Role> ();
				}
				return m_Roles.Values;
			}
			set {
				m_Roles = new Dictionary<Guid, Role> ();
				if (value != null) {
					foreach (Role role in value) {
						m_Roles [role.Id] = role;
					}
				}
			}
		}

		public void CheckValidRoleId (Guid id) {
			if (this.FindRole (id) == null) {
				throw new UserManagementException (UserManagementResources.ERR_INVALID_ROLE, UserManagementStatus.E_INVALID_ROLE_NAME);
			}
		}

		public void CheckValidRoleIds (IEnumerable<Guid> ids) {
			if (ids == null)
				return;

			foreach (Guid id in ids) {
				this.CheckValidRoleId (id);
			}
		}

		public Role FindRole (string name) {
			if (m_Roles == null) {
				return null;
			}

			foreach (Role role in m_Roles.Values) {
				if (role.HasName (name) == true) {
					return role;
				}
			}
			return null;
		}

		public Role FindRole (Guid id) {
			if (m_Roles == null) {
				return null;
			}

			Role role;
			if (!m_Roles.TryGetValue (id, out role)) {
				return null;
			}
			return role;
		}

		public void AddRole (Role role) {
			if (role == null) {
				return;
			}

			if (m_Roles == null) {
				m_Roles = new Dictionary<Guid, Role> ();
			}

			m_Roles [role.Id] = role;
		}

		public void AddRoles (IEnumerable<Role> roles) {
			if (roles == null)
				return;

			foreach (var role in roles) {
				this.AddRole (role);
			}
		}

		public string GetRoleName (Guid id) {
			var role = this.FindRole (id);
			if (role == null)
				return id.ToString ();

			return role.Name ?? String.Empty;
		}

		/// <summary>
		/// Guid.Empty stands for the recently used logon role and is reported as
		/// UserData.RecentlyUsedLogonRoleName, not as a Guid string.
		/// </summary>
		public string GetLogonRoleName (Guid id) {
			if (id == Guid.Empty)
				return UserData.RecentlyUsedLogonRoleName;

			var role = this.FindRole (id);
			if (role == null)
				return id.ToString ();

			return role.Name ?? String.Empty;
		}

		public bool IsRoleMember (Guid userId, Guid roleId) {
			var user = this.FindUser (userId);
			if (user == null)
				return false;

			return user.IsRoleMember (roleId);
		}

		public void AddRoleMember (Guid userId, Guid roleId) {
			var user = this.FindUser (userId);
			if (user == null)
				return;

			user.AddRole (roleId);
		}

		public void RemoveRoleMember (Guid userId, Guid roleId) {
			var user = this.FindUser (userId);
			if (user == null)
				return;

			user.RemoveRole (roleId);
		}

		public IEnumerable<Guid> GetRoleMembers (Guid roleId) {
			List<Guid> members = new List<Guid> ();
			if (m_Users != null) {
				foreach (var user in m_Users.Values) {
					if (user.IsRoleMember (roleId)) {
						members.Add (user.Id);
					}
				}
			}
			return members;
		}

		/// <summary>
		/// Besides dropping the membership, any user whose default logon role was this role is
		/// reset to Guid.Empty. GetLogonRoleName then reports that user's default as the recently
		/// used role name.
		/// </summary>
		public void RemoveRole (Guid roleId) {
			if (m_Roles != null) {
				m_Roles.Remove (roleId);
			}
			foreach (FullUserData user in this.Users) {
				user.RemoveRole (roleId);
				if (user.DefaultLogonRole == roleId) {
					user.DefaultLogonRole = Guid.Empty;
				}
			}
		}

		/// <summary>
		/// Created on first read. CreateTagSaveData reads the field directly, so it sees no tags
		/// until this getter has run.
		/// </summary>
		public TagContainer Tags {
			get {
				if (m_Tags == null) {
					m_Tags = new TagContainer ();
				}
				return m_Tags;
			}
		}

		public UserAdminRights FindUserAdminRights (Guid userId) {
			if (m_UserAdminRights == null) {
				return null;
			}

			UserAdminRights rights;
			if (!m_UserAdminRights.TryGetValue (userId, out rights)) {
				return null;
			}
			return rights;
		}

		/// <summary>
		/// USER_ID_QUALIFICATION always gets a fresh empty rights object without a lookup. For
		/// other users, a newly created object is not stored, so SetUserAdminRights must be called
		/// to keep changes.
		/// </summary>
		public UserAdminRights FindOrCreateUserAdminRights (Guid userId) {
			if (userId == UserManagerConst.USER_ID_QUALIFICATION)
				return new UserAdminRights ();

			UserAdminRights rights = this.FindUserAdminRights (userId);
			if (rights == null) {
				rights = new UserAdminRights ();
			}
			return rights;
		}

		/// <summary>
		/// Passing null removes the user's entry instead of storing null.
		/// </summary>
		public void SetUserAdminRights (Guid userId, UserAdminRights rights) {
			if (m_UserAdminRights == null) {
				m_UserAdminRights = new Dictionary<Guid, UserAdminRights> ();
			}
			if (rights == null) {
				m_UserAdminRights.Remove (userId);
				return;
			}

			m_UserAdminRights [userId] = rights;
		}

		/// <summary>
		/// A null value in the dictionary removes that user's rights, because each pair goes
		/// through SetUserAdminRights.
		/// </summary>
		protected void AddUserAdminRights (IDictionary<Guid, UserAdminRights> rights) {
			if (rights == null)
				return;

			foreach (var kvp in rights) {
				this.SetUserAdminRights (kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// Collects the mount info of every stored module, including the common one once it has
		/// been created.
		/// </summary>
		public CmUserCoreData CreateCoreSaveData () {
			var data = new CmUserCoreData ();
			if (m_OrgUnits != null) {
				foreach (var module in m_OrgUnits.Values) {
					data.MountedOrgUnits.Add (module.MountInfo);
				}
			}
			return data;
		}

		public CmUserOrgUnitData CreateOrgUnitSaveData (Guid orgUnitId) {
			var module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null)
				return null;

			// Users, AccessGroups and Roles are deferred Where queries over the live collections,
			// so they reflect changes made until they are enumerated.
			var data = new CmUserOrgUnitData () {
				OrgUnit = module.OrgUnit,
				UserDatabasePolicies = (module.UserDatabasePolicies == null) ? null : module.UserDatabasePolicies.PoliciesSet,
				Users = this.Users.Where (user => user.OrgUnit == orgUnitId),
				AccessGroups = this.AccessGroups.Where (agroup => agroup.OrgUnit == orgUnitId),
				Roles = this.Roles.Where (role => role.OrgUnit == orgUnitId),
			};
			return data;
		}

		public CmUserOrgUnitExtensionData CreateOrgUnitExtensionSaveData (Guid orgUnitId) {
			var module = this.FindOrgUnitModuleData (orgUnitId);
			if (module == null)
				return null;

			// Includes only users of this org unit that have stored admin rights. Users without an
			// entry are left out.
			Dictionary<Guid, UserAdminRights> rights = new Dictionary<Guid, UserAdminRights> ();
			foreach (var user in this.Users) {
				if (user.OrgUnit != orgUnitId)
					continue;

				var ur = this.FindUserAdminRights (user.Id);
				if (ur != null) {
					rights [user.Id] = ur;
				}
			}

			var data = new CmUserOrgUnitExtensionData () {
				UserAdminRights = rights,
			};
			return data;
		}

		/// <summary>
		/// Returns empty tag data when no tag container exists. Otherwise it adds only the
		/// categories whose OrgUnitId matches, each with its tags.
		/// </summary>
		public CmUserTagData CreateTagSaveData (Guid orgUnitId) {
			var tagData = new CmUserTagData ();
			if (m_Tags != null) {
				foreach (var tagCategory in m_Tags.TagCategories) {
					if (tagCategory.OrgUnitId == orgUnitId) {
						tagData.AddTags (tagCategory, m_Tags.GetTagsOf (tagCategory));
					}
				}
			}
			return tagData;
		}

		/// <summary>
		/// An unknown org unit gives empty data. Otherwise the actions are put into a new list and
		/// the settings into a new PoliciesSet built from the module's settings, both keyed by the
		/// org unit id.
		/// </summary>
		public CmUserPrivilegedActionsData CreatePrivilegedActionsSaveData (Guid orgUnitId) {
			var data = new CmUserPrivilegedActionsData ();
			var module = this.FindOrgUnitModuleData (orgUnitId);
			if (module != null) {
				data.PrivilegedActions [orgUnitId] = new List<PrivilegedAction> (module.PrivilegedActions);
				data.PrivilegedActionSettings [orgUnitId] = new PoliciesSet (module.PrivilegedActionSettings);
			}
			return data;
		}

		/// <summary>
		/// Setting null leaves the field null, and the getter later recreates an empty dictionary.
		/// Entries go through AddForbiddenUserNameEntry, so an invalid entry throws partway and
		/// leaves the entries added before it.
		/// </summary>
		public IEnumerable<ForbiddenUserNameEntry> ForbiddenUserNames {
			get {
				if (m_ForbiddenUserNames == null) {
					m_ForbiddenUserNames = new Dictionary<string, ForbiddenUserNameEntry> ();
				}
				return m_ForbiddenUserNames.Values;
			}
			set {
				if (value == null) {
					m_ForbiddenUserNames = null;
				} else {
					m_ForbiddenUserNames = new Dictionary<string, ForbiddenUserNameEntry> ();
					foreach (var entry in value) {
						this.AddForbiddenUserNameEntry (entry);
					}
				}
			}
		}

		/// <summary>
		/// Keys are upper-cased with the invariant culture, so lookups ignore case. For example,
		/// "admin" and "Admin" both map to "ADMIN". Null or empty names return null.
		/// </summary>
		public ForbiddenUserNameEntry FindForbiddenUserNameEntry (string name) {
			if (String.IsNullOrEmpty (name)) {
				return null;
			}

			if (m_ForbiddenUserNames == null) {
				return null;
			}

			string normName = name.ToUpperInvariant ();
			ForbiddenUserNameEntry entry;
			m_ForbiddenUserNames.TryGetValue (normName, out entry);
			return entry;
		}

		/// <summary>
		/// Throws on a null entry or an empty UserName. An entry whose normalized name is already
		/// stored replaces the earlier one.
		/// </summary>
		public void AddForbiddenUserNameEntry (ForbiddenUserNameEntry entry) {
			if (entry == null) {
				throw new ArgumentNullException ("entry");
			}
			if (String.IsNullOrEmpty (entry.UserName)) {
				throw new ArgumentException ("Invalid entry.UserName");
			}

			string normName = entry.UserName.ToUpperInvariant ();
			if (m_ForbiddenUserNames == null) {
				m_ForbiddenUserNames = new Dictionary<string, ForbiddenUserNameEntry> ();
			}
			m_ForbiddenUserNames [normName] = entry;
		}

		/// <summary>
		/// Unlike the other bulk add methods, a null sequence throws here instead of being ignored.
		/// </summary>
		public void AddForbiddenUserNameEntries (IEnumerable<ForbiddenUserNameEntry> entries) {
			if (entries == null)
				throw new ArgumentNullException ("entries");

			foreach (var entry in entries) {
				this.AddForbiddenUserNameEntry (entry);
			}
		}

		/// <summary>
		/// Returns false for a null or empty name, when no dictionary exists, or when no entry
		/// matches the upper-cased name.
		/// </summary>
		public bool RemoveForbiddenUserNameEntry (string name) {
			if (String.IsNullOrEmpty (name)) {
				return false;
			}

			if (m_ForbiddenUserNames == null) {
				return false;
			}

			string normName = name.ToUpperInvariant ();
			return m_ForbiddenUserNames.Remove (normName);
		}

		/// <summary>
		/// Each of these fields stays null until first written or until its getter runs. Every
		/// lookup treats null as an empty collection.
		/// </summary>
		private Dictionary<Guid, FullUserData> m_Users;
		private Dictionary<Guid, UserAdminRights> m_UserAdminRights;
		private Dictionary<Guid, Role> m_Roles;
		private Dictionary<Guid, AccessGroup> m_AccessGroups;
		private Dictionary<Guid, XmlModuleOrgUnitData> m_OrgUnits;
		private TagContainer m_Tags;
		private Dictionary<string, ForbiddenUserNameEntry> m_ForbiddenUserNames;
	}
}
