using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands {
    /// <summary>
    /// Command that changes information about an existing user
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [CmDataContract]
    public class ChangeUserCommand : CmUserCommandBase {

        /// <summary>
        /// Tags 1 to 5 and the member names are the wire contract; keep them stable.
        /// </summary>
        [ProtoMember(1)]
        [CmDataMember(MemberName = "UserData")]
        private FullUserData m_UserData;

        [ProtoMember(2)]
        [CmDataMember(MemberName = "ChangeUser")]
        private bool m_ChangeUser;

        [ProtoMember(3)]
        [CmDataMember(MemberName = "AccessGroups")]
        private bool m_ChangeAccessGroups;

        [ProtoMember(4)]
        [CmDataMember(MemberName = "ChangeRoles")]
        private bool m_ChangeRoles;

        /// <summary>
        /// No constructor sets this, so it remains null unless assigned explicitly.
        /// </summary>
        [ProtoMember(5)]
        [CmDataMember(MemberName = "ManageAdminRights")]
        private UserAdminRights m_UserAdminRights;

      /// <summary>
      /// Intializes an instance of <see cref="ChangeUserCommand"/>
      /// </summary>
      public ChangeUserCommand() {
        }

        /// <summary>
        /// Intializes an instance of <see cref="ChangeUserCommand"/>
        /// </summary>
        /// <param name="userData">User to be changed. Must not be null</param>
        public ChangeUserCommand(FullUserData userData) : this(userData, true, true, true) {
        }

        /// <summary>
        /// Intializes an instance of <see cref="ChangeUserCommand"/>
        /// </summary>
        /// <param name="userData">User to be changed. Must not be null</param>
        /// <param name="changeUserData">If <c>true</c> basic user data will be changed</param>
        /// <param name="changeAccessGroups">If <c>true</c> access group membership is changed</param>
        /// <param name="changeRoles">If <c>true</c> roles are changed</param>
        public ChangeUserCommand(FullUserData userData, bool changeUserData, bool changeAccessGroups, bool changeRoles) {
            if (userData == null) {
                throw new ArgumentNullException("userData");
            }
            m_UserData = userData;
            m_ChangeUser = changeUserData;
            m_ChangeAccessGroups = changeAccessGroups;
            m_ChangeRoles = changeRoles;
        }

        /// <summary>
        /// User to be changed
        /// </summary>
        public FullUserData UserData{
            get{
                return m_UserData;
            }
            set{
                m_UserData = value;
            }
        }

        /// <summary>
        /// If <c>true</c> basic user data will be changed
        /// </summary>
        public bool ChangeUser{
            get{
                return m_ChangeUser;
            }
            set{
                m_ChangeUser = value;
            }
        }

        /// <summary>
        /// if <c>true</c> access group membership is changed
        /// </summary>
        public bool ChangeAccessGroups{
            get{
                return m_ChangeAccessGroups;
            }
            set{
                m_ChangeAccessGroups = value;
            }
        }

        /// <summary>
        /// If <c>true</c> roles are changed
        /// </summary>
        public bool ChangeRoles{
            get{
                return m_ChangeRoles;
            }
            set{
                m_ChangeRoles = value;
            }
        }

        /// <summary>
        /// Administrative rights for the user. Can be null if the admin rights are not changed.
        /// </summary>
        public UserAdminRights UserAdminRights{
            get{
                return m_UserAdminRights;
            }
            set{
                m_UserAdminRights = value;
            }
        }

        /// <summary>
        /// Executes the command on the given module
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module) {
            if (module == null) {
                throw new ArgumentNullException("module");
            }
            return module.ChangeUser(this);
        }

        /// <summary>
        /// Prepares a logon password change for the given user, which must not be null. It replaces
        /// UserData completely and sets ChangeUser, but leaves the access group and role flags as
        /// they were.
        /// </summary>
        public void InitLogonPasswordChange(UserData user, string newPassword)
        {
            // Guid.Empty means no logged-on user was recorded. Only in that case is the changed
            // user taken as the one acting.
            if (LoggedOnUser == Guid.Empty)
            {
                // the logged on user is the user who's password is changed
                LoggedOnUser = user.Id;
                LoggedOnUserName = user.Name;
            }
            ChangeUser = true;
            // The casts select the overload taking IEnumerable<Guid>; access groups and roles are
            // passed as null.
            UserData = new FullUserData(user, (IEnumerable<Guid>)null, (IEnumerable<Guid>)null);
            // Must come after the assignment above, because that assignment replaces the whole
            // user object.
            UserData.SetLogonPassword(newPassword);
        }

    }

    /// <summary>
    /// Command that changes information about an existing user
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class BulkChangeUserCommand : CmUserCommandBase {

        /// <summary>
        /// Bit n set (value 1L &lt;&lt; n) means the field with bit index n is changed; indices 0
        /// to 22 are used. The value travels as tag 1, so the bit indices are part of the wire
        /// contract.
        /// </summary>
        [ProtoMember(1)]
        private long m_ChangeWhat;

        /// <summary>
        /// OverwriteList makes deserialization replace the list instead of appending to an existing
        /// one.
        /// </summary>
        [ProtoMember(2, OverwriteList = true)]
        private List<FullUserData> m_Users;

        [ProtoMember(3, OverwriteList = true)]
        private Dictionary<Guid, UserAdminRights> m_UserAdminRights;

		private const int BIT_INDEX_CHANGE_NAME = 0;
		/// <summary>
		/// Flag for changing name. Bit0
		/// </summary>
		public bool ChangeName {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_NAME);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_NAME, value);
			}
		}

		private const int BIT_INDEX_CHANGE_FULL_NAME = 1;
		/// <summary>
		/// Flag for changing full name. Bit1
		/// </summary>
		public bool ChangeFullName {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_FULL_NAME);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_FULL_NAME, value);
			}
		}

		private const int BIT_INDEX_CHANGE_JOB_TITLE = 2;
		/// <summary>
		/// Flag for changing job title. Bit2
		/// </summary>
		public bool ChangeJobTitle {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_JOB_TITLE);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_JOB_TITLE, value);
			}
		}

		private const int BIT_INDEX_CHANGE_ORG_UNIT = 3;

		/// <summary>
		/// Flag for changing org unit. Bit3
		/// </summary>
		public bool ChangeOrgUnit {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_ORG_UNIT);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_ORG_UNIT, value);
			}
		}

		private const int BIT_INDEX_CHANGE_RETIRED = 4;

		/// <summary>
		/// Flag for changing retired flag Bit4
		/// </summary>
		public bool ChangeRetired {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_RETIRED);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_RETIRED, value);
			}
		}

		/// <summary>
		/// True only when bit 4 is the sole bit set. ChangeWhat 16 gives true; 17 (name and
		/// retired) gives false.
		/// </summary>
		public bool ChangeRetiredOnly {
			get {
				return GetChangeFlagExclusive(BIT_INDEX_CHANGE_RETIRED);
			}
		}


		private const int BIT_INDEX_CHANGE_INTERACTIVE = 5;
		/// <summary>
		/// Flag for changing interactive flag Bit5
		/// </summary>
		public bool ChangeInteractive {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_INTERACTIVE);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_INTERACTIVE, value);
			}
		}

		private const int BIT_INDEX_CHANGE_DEFAULT_ROLE = 6;
		/// <summary>
		/// Flag for changing the default role. Bit6
		/// </summary>
		public bool ChangeDefaultRole {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_DEFAULT_ROLE);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_DEFAULT_ROLE, value);
			}
		}

		private const int BIT_INDEX_CHANGE_LOGON_PASSWORD = 7;
		/// <summary>
		/// Flag for changing logon password. Bit7
		/// </summary>
		public bool ChangeLogonPassword {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD, value);
			}
		}

		private const int BIT_INDEX_CHANGE_LOGON_PASSWORD_CHANGE_INTERVAL = 8;
		/// <summary>
		/// Flag for changing logon password change interval. Bit8
		/// </summary>
		public bool ChangeLogonPasswordChangeInterval {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_CHANGE_INTERVAL);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_CHANGE_INTERVAL, value);
			}
		}

		private const int BIT_INDEX_CHANGE_LOGON_PASSWORD_LOCKED = 9;
		/// <summary>
		/// Flag for changing logon password locked flag. Bit9
		/// </summary>
		public bool ChangeLogonPasswordLocked {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_LOCKED);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_LOCKED, value);
			}
		}

		private const int BIT_INDEX_CHANGE_LOGON_PASSWORD_CANT_BE_CHANGED = 10;
		/// <summary>
		/// Flag for changing logon password can't be changed flag. Bit10
		/// </summary>
		public bool ChangeLogonPasswordCantBeChanged {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_CANT_BE_CHANGED);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_CANT_BE_CHANGED, value);
			}
		}

		private const int BIT_INDEX_CHANGE_LOGON_PASSWORD_MUST_BE_CHANGED = 11;
		/// <summary>
		/// Flag for changing logon password must change flag. Bit11
		/// </summary>
		public bool ChangeLogonPasswordMustBeChanged {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_MUST_BE_CHANGED);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_MUST_BE_CHANGED, value);
			}
		}

		private const int BIT_INDEX_CHANGE_LOGON_PASSWORD_USE_LDAP = 12;
		/// <summary>
		/// Flag for changing logon password use ldap Flag. Bit12
		/// </summary>
		public bool ChangeLogonPasswordUseLDAP {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_USE_LDAP);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_LOGON_PASSWORD_USE_LDAP, value);
			}
		}

		private const int BIT_INDEX_CHANGE_SIGNATURE_PASSWORD = 13;
		/// <summary>
		/// Flag for changing signature password. Bit13
		/// </summary>
		public bool ChangeSignaturePassword {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD, value);
			}
		}

		private const int BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_CHANGE_INTERVAL = 14;
		/// <summary>
		/// Flag for changing signature password change interval. Bit14
		/// </summary>
		public bool ChangeSignaturePasswordChangeInterval {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_CHANGE_INTERVAL);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_CHANGE_INTERVAL, value);
			}
		}

		private const int BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_LOCKED = 15;
		/// <summary>
		/// Flag for changing signature password locked flag. Bit15
		/// </summary>
		public bool ChangeSignaturePasswordLocked {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_LOCKED);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_LOCKED, value);
			}
		}

		private const int BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_CANT_BE_CHANGED = 16;
		/// <summary>
		/// Flag for changing signature password can't be changed flag. Bit16
		/// </summary>
		public bool ChangeSignaturePasswordCantBeChanged {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_CANT_BE_CHANGED);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_CANT_BE_CHANGED, value);
			}
		}

		private const int BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_MUST_BE_CHANGED = 17;
		/// <summary>
		/// Flag for changing signature password must chang flag. Bit17
		/// </summary>
		public bool ChangeSignaturePasswordMustBeChanged {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_MUST_BE_CHANGED);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_MUST_BE_CHANGED, value);
			}
		}

		private const int BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_USE_LDAP = 18;
		/// <summary>
		/// Flag for changing signature password use ldap flag. Bit18
		/// </summary>
		public bool ChangeSignaturePasswordUseLDAP {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_USE_LDAP);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_SIGNATURE_PASSWORD_USE_LDAP, value);
			}
		}

		private const int BIT_INDEX_CHANGE_ACCESS_GROUP_MEMBERSHIP = 19;
		/// <summary>
		/// Flag for changing access group membership. Bit19
		/// </summary>
		public bool ChangeAccessGroupMembership {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_ACCESS_GROUP_MEMBERSHIP);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_ACCESS_GROUP_MEMBERSHIP, value);
			}
		}

		private const int BIT_INDEX_CHANGE_ROLE_MEMBERSHIP = 20;
		/// <summary>
		/// Flag for changing role membership (role list). Bit20
		/// </summary>
		public bool ChangeRoleMembership {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_ROLE_MEMBERSHIP);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_ROLE_MEMBERSHIP, value);
			}
		}

		public bool ChangeAccessGroupOrRoleMembershipOnly {
			get {
				// These literals repeat bit indices 19, 20 and 6, so they must follow any
				// renumbering of those constants. The mask is 524288 + 1048576 + 64 = 1572928
				// (0x180040).
				var bchangeGroupOrRole = (1L << 19) | (1L << 20);
				var bchangeDefaultRole = 1L << 6;
				var mask = bchangeGroupOrRole | bchangeDefaultRole;

				var changeWhat = m_ChangeWhat;
				// True if any of the three bits is set, including the default role bit alone.
				// ChangeWhat 0x80000 gives true; 0x80001 gives false because the name bit lies
				// outside the mask; 0 gives false.
				var isChangeGroupOrRole = (changeWhat & mask) != 0;
				changeWhat &= ~mask;

				return isChangeGroupOrRole && changeWhat == 0;
			}
		}

		private const int BIT_INDEX_CHANGE_EMAIL_ADDRESS = 21;
		/// <summary>
		/// Flag for changing the email address. Bit21
		/// </summary>
		public bool ChangeEmailAddress {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_EMAIL_ADDRESS);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_EMAIL_ADDRESS, value);
			}
		}

		private const int BIT_INDEX_CHANGE_ADMIN_RIGHTS = 22;
		/// <summary>
		/// Flag for changing administrative rights. Bit22
		/// </summary>
		public bool ChangeAdminRights {
			get {
				return GetChangeFlag(BIT_INDEX_CHANGE_ADMIN_RIGHTS);
			}
			set {
				SetChangeFlag(BIT_INDEX_CHANGE_ADMIN_RIGHTS, value);
			}
		}

		/// <summary>
		/// Raw bit mask. Setting it replaces all change flags at once.
		/// </summary>
		public long ChangeWhat {
			get {
				return m_ChangeWhat;
			}
			set {
				m_ChangeWhat = value;
			}
		}

		/// <summary>
		/// The getter creates the list lazily, so it never returns null. The setter stores a copy,
		/// or null when given null.
		/// </summary>
		public IEnumerable<FullUserData> Users {
			get {
				if( m_Users == null ) {
					m_Users = new List<FullUserData>();
				}
				return m_Users;
			}
			set {
				if( value == null ) {
					m_Users = null;
				} else {
					m_Users = new List<FullUserData>(value);
				}
			}
		}

		/// <summary>
		/// Keyed by user id. Same lazy creation and copy rules as Users.
		/// </summary>
		public IDictionary<Guid, UserAdminRights> AdminRights {
			get {
				if (m_UserAdminRights == null) {
					m_UserAdminRights = new Dictionary<Guid, UserAdminRights>();
				}
				return m_UserAdminRights;
			}
			set {
				if( value == null ) {
					m_UserAdminRights = null;
				} else {
					m_UserAdminRights = new Dictionary<Guid,UserAdminRights>( value );
				}
			}
		}

		public BulkChangeUserCommand() : base() {
		}

		public BulkChangeUserCommand(CmUserCommandBase other) : base(other) {
		}

		private bool GetChangeFlag(int flagNumber) {
			// C# masks a long shift count to 6 bits, so index 64 would silently address bit 0. The
			// guard returns false for out-of-range indices instead.
			if (flagNumber < 0 || flagNumber > 63) {
				return false;
			}
			var flag = 1L << flagNumber;
			return (m_ChangeWhat & flag) != 0;
		}

		/// <summary>
		/// Returns true if just one flag is set and this is the bit <paramref name="flagNumber"/>.
		/// </summary>
		private bool GetChangeFlagExclusive(int flagNumber) {
			if (flagNumber < 0 || flagNumber > 63) {
				return false;
			}
			var flag = 1L << flagNumber;
			// Compares the whole mask, so any other set bit makes this false, and so does a mask
			// of 0.
			return (m_ChangeWhat ) == flag;
		}


		private void SetChangeFlag(int flagNumber, bool value) {
			// Out-of-range indices are ignored, for the same shift-wrap reason as in
			// GetChangeFlag.
			if (flagNumber < 0 || flagNumber > 63) {
				return;
			}
			var flag = 1L << flagNumber;
			if (value) {
				m_ChangeWhat |= flag;
			} else {
				m_ChangeWhat &= ~flag;
			}
		}

		/// <summary>
		/// Null users are skipped silently rather than rejected.
		/// </summary>
		public void AddUser(FullUserData user) {
			if (user == null) {
				return;
			}
			if (m_Users == null) {
				m_Users = new List<FullUserData>();
			}
			m_Users.Add (user);
		}

		/// <summary>
		/// Executes the command on the given module
		/// </summary>
		public override CmUserResultBase ExecuteOnModule(ICmUserModule module) {
			return module.BulkChangeUser(this);
		}

		#region methods to set change flags

		/// <summary>
		/// Covers bits 0 to 5 and 21. The default role, passwords, memberships and admin rights are
		/// not affected.
		/// </summary>
		public void SetChangeFlagsAllUserMainFields(bool value) {
			ChangeName = value;
			ChangeFullName = value;
			ChangeJobTitle = value;
			ChangeOrgUnit = value;
			ChangeRetired = value;
			ChangeInteractive = value;
			ChangeEmailAddress = value;
		}

		public void SetChangeFlagsLogonPasswordFields(bool value) {
			ChangeLogonPassword = value;
			ChangeLogonPasswordChangeInterval = value;
			ChangeLogonPasswordLocked = value;
			ChangeLogonPasswordCantBeChanged = value;
			ChangeLogonPasswordMustBeChanged = value;
			ChangeLogonPasswordUseLDAP = value;
		}

		public void SetChangeFlagsSignaturePasswordFields(bool value) {
			ChangeSignaturePassword = value;
			ChangeSignaturePasswordChangeInterval = value;
			ChangeSignaturePasswordLocked = value;
			ChangeSignaturePasswordCantBeChanged = value;
			ChangeSignaturePasswordMustBeChanged = value;
			ChangeSignaturePasswordUseLDAP = value;
		}

		/// <summary>
		/// Includes the default role (bit 6) along with role membership (bit 20).
		/// </summary>
		public void SetChangeFlagsRoleFields(bool value) {
			ChangeRoleMembership = value;
			ChangeDefaultRole = value;
		}

		public void SetChangeFlagsAccessGroupFields(bool value) {
			ChangeAccessGroupMembership = value;
		}
		#endregion

	}

    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class BulkChangeUserResult : CmUserResultBase {

        /// <summary>
        /// OverwriteList replaces rather than appends on deserialization.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        private List<FullUserData> m_ChangedUsers;

        public BulkChangeUserResult()
            : base() {
        }

        /// <summary>
        /// The getter never returns null. The setter stores a copy, or null when given null.
        /// </summary>
        public IEnumerable<FullUserData> ChangedUsers {
            get {
                if( m_ChangedUsers == null ) {
                    m_ChangedUsers = new List<FullUserData>();
                }
                return m_ChangedUsers;
            }
            set {
                if (value == null) {
                    m_ChangedUsers = null;
                } else {
                    m_ChangedUsers = new List<FullUserData>(value);
                }
            }
        }

        /// <summary>
        /// Null users are skipped silently.
        /// </summary>
        public void AddUser(FullUserData user) {
            if (user == null) {
                return;
            }
            if (m_ChangedUsers == null) {
                m_ChangedUsers = new List<FullUserData>();
            }
            m_ChangedUsers.Add(user);
        }
    }

    /// <summary>
    /// Response of a <see cref="ChangeUserCommand"/>
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [CmDataContract]
    public class ChangeUserResult : CmUserResultBase {
        [ProtoMember(1)]
        [CmDataMember(MemberName = "UserData")]
        private FullUserData m_UserData;

        /// <summary>
        /// Intializes an instance of <see cref="ChangeUserResult"/>
        /// </summary>
        public ChangeUserResult() {
        }

        /// <summary>
        /// Changed user or null if the user could not be changed.
        /// In this case <see cref="CmUserResultBase.Success"/> is false
        /// </summary>
        public FullUserData UserData{
            get{
                return m_UserData;
            }
            set{
                m_UserData = value;
            }
        }
    }

    /// <summary>
    /// Command that creates a new <see cref="Data.AccessGroupData"/>
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class CreateAccessGroupCommand : CmUserCommandBase {

        [ProtoMember(1)]
        private AccessGroup m_AccessGroup;

        /// <summary>
        /// OverwriteList replaces rather than appends on deserialization. The Members setter stores
        /// a copy.
        /// </summary>
        [ProtoMember(2, OverwriteList = true)]
        private List<Guid> m_Members;

        [ProtoMember(3)]
        private Guid m_CloneAccessGroup;

        public CreateAccessGroupCommand() {
        }

        /// <summary>
        /// Basic data of the new access groups
        /// </summary>
        public AccessGroup AccessGroup{
            get{
                return m_AccessGroup;
            }
            set{
                m_AccessGroup = value;
            }
        }

        /// <summary>
        /// Ids of the new members
        /// </summary>
        public IEnumerable<Guid> Members{
            get{
                if (m_Members == null) {
                    m_Members = new List<Guid>();
                }
                return m_Members;
            }
            set{
                if (value == null) {
                    m_Members = null;
                } else {
                    m_Members = new List<Guid>(value);
                }
            }
        }

        /// <summary>
        /// Id of the access group to be cloned. If set <see cref="AccessGroup"/> will not be used
        /// </summary>
        public Guid CloneAccessGroup{
            get{
                return m_CloneAccessGroup;
            }
            set{
                m_CloneAccessGroup = value;
            }
        }

        /// <summary>
        /// Executes the command on the given module
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module) {
            if (module == null) {
                throw new ArgumentNullException("module");
            }
            return module.CreateAccessGroup(this);
        }
    }

    /// <summary>
    /// Response of a <see cref="CreateAccessGroupCommand"/>
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class CreateAccessGroupResult : CmUserResultBase {
    }

    /// <summary>
    /// Command that creates a new <see cref="Data.RoleData"/>
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class CreateRoleCommand : CmUserCommandBase {
        [ProtoMember(1)]
        private Role m_Role;

        /// <summary>
        /// OverwriteList replaces rather than appends on deserialization. The Members setter stores
        /// a copy.
        /// </summary>
        [ProtoMember(2, OverwriteList = true)]
        private List<Guid> m_Members;

        [ProtoMember(3)]
        private Guid m_CloneRole;

        public CreateRoleCommand() {
        }

        /// <summary>
        /// Basic data of the new role
        /// </summary>
        public Role Role{
            get{
                return m_Role;
            }
            set{
                m_Role = value;
            }
        }

        /// <summary>
        /// Ids of the new members
        /// </summary>
        public IEnumerable<Guid> Members{
            get{
                if (m_Members == null) {
                    m_Members = new List<Guid>();
                }
                return m_Members;
            }
            set{
                if (value == null) {
                    m_Members = null;
                } else {
                    m_Members = new List<Guid>(value);
                }
            }
        }

        /// <summary>
        /// Id of the role to be cloned. If set <see cref="Role"/> will not be used
        /// </summary>
        public Guid CloneRole {
            get{
                return m_CloneRole;
            }
            set{
                m_CloneRole = value;
            }
        }

        /// <summary>
        /// Executes the command on the given module
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module) {
            if (module == null) {
                throw new ArgumentNullException("module");
            }
            return module.CreateRole(this);
        }
    }

    /// <summary>
    /// Response of a <see cref="CreateRoleCommand"/>
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class CreateRoleResult : CmUserResultBase {
    }

    /// <summary>
    /// Command that creates a new <see cref="UserData"/>.
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [CmDataContract]
    public class CreateUserCommand : CmUserCommandBase {
        [ProtoMember(1)]
        [CmDataMember(MemberName = "UserData")]
        private FullUserData m_UserData;

        /// <summary>
        /// The member name "CloneUser" differs from the property name, but it is the serialized
        /// name and must stay as it is.
        /// </summary>
        [ProtoMember(2)]
        [CmDataMember(MemberName = "CloneUser")]
        private Guid m_CloneUserId;

        public CreateUserCommand() {
        }

        /// <summary>
        /// Basic data of the new user. If <see cref="CloneUserId"/> is set all
        /// data from the clone source is taken over. Than only the properties
        /// Name, FullName, Interactive, Job Title and Retired will be used from this structure
        /// </summary>
        public FullUserData UserData {
            get {
                return m_UserData;
            }
            set {
                m_UserData = value;
            }
        }

        /// <summary>
        /// Users Id whom we clone a new user
        /// </summary>
        public Guid CloneUserId {
            get {
                return m_CloneUserId;
            }
            set {
                m_CloneUserId = value;
            }
        }

        /// <summary>
        /// Executes the command on the given module
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module) {
            if (module == null) {
                throw new ArgumentNullException("module");
            }
            return module.CreateUser(this);
        }
    }

    /// <summary>
    /// Response of a <see cref="CreateUserCommand"/>
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [CmDataContract]
    public class CreateUserResult : CmUserResultBase {
    }

    /// <summary>
    /// Command that deletes an existing user from the database
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [CmDataContract]
    public class DeleteUserCommand : CmUserCommandBase {
        [ProtoMember(1)]
        [CmDataMember(MemberName = "UserIdList")]
        private List<Guid> m_UserIdList = null;

        /// <summary>
        /// Used only by serializers; with SkipConstructor, the list may be null after
        /// deserialization.
        /// </summary>
        private DeleteUserCommand() {
        }

        /// <summary>
        /// Intializes an instance of <see cref="DeleteUserCommand"/>
        /// </summary>
        /// <param name="userId">Id of the user to be deleted</param>
        public DeleteUserCommand(Guid userId) {
            // A Guid cannot be null, so no check is needed. Guid.Empty is stored as given.
            m_UserIdList = new List<Guid>();
            m_UserIdList.Add(userId);
        }

        /// <summary>
        /// Intializes an instance of <see cref="DeleteUserCommand"/>
        /// </summary>
        /// <param name="userIdList">Id list of the users to be deleted</param>
        public DeleteUserCommand(IEnumerable<Guid> userIdList) {
            if (userIdList == null) {
                throw new ArgumentNullException("userIdList");
            }
            // Copies the ids as they are; duplicates are not removed.
            m_UserIdList = new List<Guid>(userIdList);
        }

        /// <summary>
        /// Id list of the users to be deleted
        /// </summary>
        public IList<Guid> UserIdList{
            // Returns IList, so callers can add or remove ids in place before execution.
            get{
                if (m_UserIdList == null) {
                    m_UserIdList = new List<Guid>();
                }
                return m_UserIdList;
            }
        }


        /// <summary>
        /// Executes the command on the given module
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module) {
            if (module == null) {
                throw new ArgumentNullException("module");
            }
            return module.DeleteUser(this);
        }
    }

    /// <summary>
    /// Response of a <see cref="DeleteUserCommand"/>
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class DeleteUserResult : CmUserResultBase {
    }
}
