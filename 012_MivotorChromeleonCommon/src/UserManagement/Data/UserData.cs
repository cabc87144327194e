/*
 * Holds one user's account data: names, job title, e-mail, retired and interactive flags,
 * organisational unit and default logon role. It also keeps logon and signature password records
 * and a history of recent password hashes. The private fields carry both CmData names and protobuf
 * member numbers, and FullUserData extends the type through ProtoInclude tag 100. Password methods
 * set and check each record through PasswordData helpers, choosing the check by a type code read
 * from the stored hash and otherwise falling back to an older hash. WriteTo turns the user into
 * named properties and password sub-objects on a formatted serialization target.
 */
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Required for data contracts in this way.")]
	[ProtoContract(UseProtoMembersOnly=true)]
	[ProtoInclude(100, typeof(FullUserData))]
	[CmDataContract]
	public class UserData : Identity, ICmFormattedSerializable
	{
		public UserData()
		{
		}

		public UserData(string name, Guid id)
			: base(name, id)
		{
		}

		public UserData(UserData userDataToCopy)
			: base(userDataToCopy)
		{
			if (userDataToCopy == null)
			{
				throw new ArgumentNullException("userDataToCopy");
			}
			m_FullName = userDataToCopy.FullName;
			m_JobTitle = userDataToCopy.JobTitle;
			m_EmailAddress = userDataToCopy.EmailAddress;
			// Passwords are read through their getters, which create empty records on the source
			// if missing, and each is wrapped in a new PasswordData for the copy.
			m_LogonPassword = new PasswordData(userDataToCopy.LogonPassword);
			m_SignaturePassword = new PasswordData(userDataToCopy.SignaturePassword);
			// The history is copied into a new list so the two users do not share it; a null
			// history stays null.
			m_RecentPasswordHashs = userDataToCopy.m_RecentPasswordHashs == null ? null : new List<string>(userDataToCopy.m_RecentPasswordHashs);
			m_Retired = userDataToCopy.m_Retired;
			m_Interactive = userDataToCopy.m_Interactive;
			m_OrgUnit = userDataToCopy.OrgUnit;
			m_DefaultRole = userDataToCopy.m_DefaultRole;
		}

		public const int MAX_USERNAME_LENGTH = 32;

		/// <summary>
		/// The name used by the UI to represent when the most recent role
		/// that was used to logon that the user has access to.
		/// </summary>
		public static string RecentlyUsedLogonRoleName
		{
			get { return UserManagementResources.RECENTLY_USED_LOGON_ROLE_NAME; }
		}

		#region Fields

		[CmDataMember(MemberName = "FullName")]
		[ProtoMember(1)]
		private string m_FullName;

		[CmDataMember(MemberName = "JobTitle")]
		[ProtoMember(2)]
		private string m_JobTitle;

		[CmDataMember(MemberName = "LogonPassword")]
		[ProtoMember(3)]
		private PasswordData m_LogonPassword;

		[CmDataMember(MemberName = "SignaturePassword")]
		[ProtoMember(4)]
		private PasswordData m_SignaturePassword;

		[CmDataMember(MemberName = "RecentPasswords")]
		[ProtoMember(5)]
		private List<string> m_RecentPasswordHashs;

		[CmDataMember(MemberName = "Retired")]
		[ProtoMember(6)]
		[DefaultValue(false)]
		private bool m_Retired;

		/// <summary>
		/// IsRequired makes protobuf-net always write this flag, so reading it back does not depend
		/// on the true initializer or the DefaultValue attribute.
		/// </summary>
		[CmDataMember(MemberName = "Interactive")]
		[ProtoMember(7, IsRequired=true)]
		[DefaultValue(true)]
		private bool m_Interactive = true;


		/// <summary>
		/// New users start in the common organisational unit given by this constant.
		/// </summary>
		[CmDataMember(MemberName = "OrgUnit")]
		[ProtoMember(8)]
		private Guid m_OrgUnit = UserManagerConst.COMMON_ORG_UNIT_ID;

		/// <summary>
		/// Guid.Empty means no fixed default role; WriteTo writes RecentlyUsedLogonRoleName for it.
		/// </summary>
		[CmDataMember(MemberName = "DefaultRole")]
		[ProtoMember(9)]
		private Guid m_DefaultRole = Guid.Empty;

		[CmDataMember(MemberName = "EmailAddress")]
		[ProtoMember(10)]
		private string m_EmailAddress = string.Empty;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Entries are kept oldest first: AddPasswordToPasswordHistory appends and trimming removes
		/// from the front. The setter copies the sequence, and a null value makes the List
		/// constructor throw ArgumentNullException.
		/// </summary>
		public IList<string> RecentPasswords
		{
			get
			{
				if (m_RecentPasswordHashs == null)
				{
					m_RecentPasswordHashs = new List<string>();
				}
				return m_RecentPasswordHashs;
			}
			set
			{
				m_RecentPasswordHashs = new List<string>(value);
			}
		}

		public string FullName
		{
			get { return m_FullName; }
			set { m_FullName = value; }
		}

		/// <summary>
		/// The job title.
		/// </summary>
		public string JobTitle
		{
			get
			{
				return m_JobTitle;
			}
			set
			{
				m_JobTitle = value;
			}
		}

		public PasswordData LogonPassword
		{
			get
			{
				if (m_LogonPassword == null)
				{
					m_LogonPassword = new PasswordData();
				}
				return m_LogonPassword;
			}
			// Stores a new PasswordData built from the value, not the caller's instance.
			set
			{
				m_LogonPassword = new PasswordData(value);
			}
		}

		public PasswordData SignaturePassword
		{
			get
			{
				if (m_SignaturePassword == null)
				{
					m_SignaturePassword = new PasswordData();
				}
				return m_SignaturePassword;
			}
		}

		public bool IsRetired
		{
			get { return m_Retired; }
			set { m_Retired = value; }
		}

		/// <summary>
		/// Indicates whether the user may log on interactively.
		/// </summary>
		public bool IsInteractive
		{
			get { return m_Interactive; }
			set { m_Interactive = value; }
		}

		public Guid OrgUnit
		{
			get { return m_OrgUnit; }
			set { m_OrgUnit = value; }
		}

		/// <summary>
		/// Gets a string that can be used to represent the state of the user. It will be "Retired" if the user
		/// is retired, "Non-Interactive" if the user is not retired and interactive is false, or "Active" if interactive
		/// is true and the user is not retired.
		/// </summary>
		public string UserStateDisplayText
		{
			// Retired wins over non-interactive: a retired user with IsInteractive false still
			// shows the retired text.
			get
			{
				if (IsRetired)
				{
					return UserManagementResources.USER_STATE_RETIRED;
				}
				if (!IsInteractive)
				{
					return UserManagementResources.USER_STATE_NON_INTERACTIVE;
				}
				return UserManagementResources.USER_STATE_ACTIVE;
			}
		}

		/// <summary>
		/// The role that the user will default to when logging on. This will return Guid.Empty
		/// if the default is "Recently Used" which means that the user will be logged on with the
		/// role used during the most recent login that the user performed.
		/// </summary>
		public Guid DefaultLogonRole
		{
			get { return m_DefaultRole; }
			set { m_DefaultRole = value; }
		}

		/// <summary>
		/// Contains the user's email address if specified; otherwise, an empty string.
		/// </summary>
		public string EmailAddress
		{
			// The setter accepts null, and the getter turns it into an empty string.
			get { return m_EmailAddress ?? string.Empty; }
			set { m_EmailAddress = value; }
		}

		#endregion Properties

		#region LogonPassword Methods

		/// <summary>
		/// The type code of the stored hash picks the check. P2 recomputes the hash from the
		/// password and Id, and PT compares the string GetPasswordHashTypeCode hands back with the
		/// password. Any other code falls back to the old hash if one is stored, and with no old
		/// hash the result is false.
		/// </summary>
		public bool VerifyLogonPassword(string password)
		{
			string passwordStringIfUnencrypted;
			string preferedHashTypeCode = PasswordData.GetPasswordHashTypeCode(LogonPassword.PasswordHash, out passwordStringIfUnencrypted);
			if (preferedHashTypeCode == "P2")
			{
				return LogonPassword.PasswordHash == PasswordData.ComputePasswordHash(password, Id);
			}
			if (preferedHashTypeCode == "PT")
			{
				return passwordStringIfUnencrypted == password;
			}
			// check the old password no matter what if we dont know/handle the other type
			if (!string.IsNullOrEmpty(LogonPassword.PasswordHashOld))
			{
				// The old hash input is Id followed by the password, the same order
				// SetLogonPassword uses; the signature methods use the reverse order, so the two
				// must not be swapped.
				return PasswordData.ComputePasswordHashOld(Id + password) == LogonPassword.PasswordHashOld;
			}
			return false;
		}

		/// <summary>
		/// Set the password with being sure to encrypt correctly.
		/// This should be used when setting a password that is read from disk/database.
		/// </summary>
		public void SetLogonPasswordEncrypted(string password)
		{
			// Clearing the old hash keeps the fallback branch of VerifyLogonPassword from matching
			// a previous password.
			LogonPassword.PasswordHashOld = null;
			LogonPassword.PasswordHash = PasswordData.ComputePasswordHash(password, Id);
		}

		/// <summary>
		/// Set the password, leaving it unprotected
		/// </summary>
		public void SetLogonPassword(string password)
		{
			// Writes both the old hash and a PT-prefixed value, so VerifyLogonPassword takes the
			// PT branch and the old hash is still there for the fallback.
			LogonPassword.PasswordHashOld = PasswordData.ComputePasswordHashOld(Id + password);
			LogonPassword.PasswordHash = "PT:" + password;
		}

		public bool ExistsPasswordInPasswordHistory(string password, int historyMaxLength, bool signature)
		{
			if (m_RecentPasswordHashs == null)
			{
				return false;
			}
			if (m_RecentPasswordHashs.Count < 1)
			{
				return false;
			}

			// The candidate is hashed with ComputePasswordHash and Id, so only history entries
			// stored in that same form can match.
			string hashedPassword = PasswordData.ComputePasswordHash(password, Id);


			// Only the newest historyMaxLength entries are checked, walking back from the end.
			// Example: five stored hashes and historyMaxLength 3 give count 3 and check indexes 4,
			// 3 and 2; a length of zero or below checks nothing and returns false.
			int count = Math.Min(historyMaxLength, m_RecentPasswordHashs.Count);
			int startIndex = m_RecentPasswordHashs.Count - 1;
			for (int shiftedIndex = 0; shiftedIndex < count; shiftedIndex++)
			{
				string tempHash = m_RecentPasswordHashs[startIndex - shiftedIndex];
				if (tempHash == hashedPassword)
				{
					return true;
				}
			}
			return false;
		}

		public void AddPasswordToPasswordHistory(string passwordHash)
		{
			if (m_RecentPasswordHashs == null)
			{
				m_RecentPasswordHashs = new List<string>();
			}
			m_RecentPasswordHashs.Add(passwordHash);

			// The history is capped at 20 entries after every add, so a 21st hash pushes out the
			// oldest.
			TrimPasswordHistoryLength(20);
		}

		/// <summary>
		/// We should always keep enough recent passwords so that we can validate the full history.
		/// This method exists so that if the setting for the history length is decreased, we can
		/// remove unused past passwords from memory.
		/// </summary>
		/// <returns>True, if the stored password hash history has been trimmed.</returns>
		public bool TrimPasswordHistoryLength(int maxPasswordCount)
		{
			if (m_RecentPasswordHashs == null)
			{
				return false;
			}
			// Example: 25 stored hashes and maxPasswordCount 20 give numberToRemove 5, removing
			// indexes 0 to 4, the oldest entries; 20 or fewer leave the list untouched.
			int numberToRemove = m_RecentPasswordHashs.Count - maxPasswordCount;
			if (numberToRemove < 1)
			{
				return false;
			}
			m_RecentPasswordHashs.RemoveRange(0, numberToRemove);
			return true;
		}

		#endregion LogonPassword Methods

		#region SignaturePassword Methods

		/// <summary>
		/// Same choice of check as VerifyLogonPassword, applied to the signature record.
		/// </summary>
		public bool VerifySignaturePassword(string password)
		{
			string passwordStringIfUnencrypted;
			string preferedHashTypeCode = PasswordData.GetPasswordHashTypeCode(SignaturePassword.PasswordHash, out passwordStringIfUnencrypted);
			if (preferedHashTypeCode == "P2")
			{
				return SignaturePassword.PasswordHash == PasswordData.ComputePasswordHash(password, Id);
			}
			if (preferedHashTypeCode == "PT")
			{
				return passwordStringIfUnencrypted == password;
			}
			// check the old password no matter what if we dont know/handle the other type
			if (!string.IsNullOrEmpty(SignaturePassword.PasswordHashOld))
			{
				// Here the old hash input is the password followed by Id, matching
				// SetSignaturePassword.
				return PasswordData.ComputePasswordHashOld(password + Id) == SignaturePassword.PasswordHashOld;
			}
			return false;
		}

		/// <summary>
		/// Set the password with being sure to encrypt correctly.
		/// This should be used when setting a password that is read from disk/database.
		/// </summary>
		public void SetSignaturePasswordEncrypted(string password)
		{
			SignaturePassword.PasswordHashOld = null;
			SignaturePassword.PasswordHash = PasswordData.ComputePasswordHash(password, Id);
		}

		/// <summary>
		/// Set the password, leaving it unprotected
		/// </summary>
		public void SetSignaturePassword(string password)
		{
			SignaturePassword.PasswordHashOld = PasswordData.ComputePasswordHashOld(password + Id);
			SignaturePassword.PasswordHash = "PT:" + password;
		}

		#endregion SignaturePassword Methods

		/// <summary>
		/// Example: an empty name, a 33-character name or one containing a double quote is
		/// rejected; a 32-character name without quotes passes.
		/// </summary>
		public static bool IsValidUserName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			if (name.Length > MAX_USERNAME_LENGTH)
			{
				return false;
			}
			if (name.IndexOf('\"') >= 0)
			{
				return false;
			}
			return true;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Example: Name admin with FullName Lab Admin gives "admin (Lab Admin)", and
		/// ToReverseCombinedString gives "Lab Admin (admin)"; both return Name alone when FullName
		/// is null or empty.
		/// </summary>
		public string ToCombinedString()
		{
			if (string.IsNullOrEmpty(FullName))
			{
				return Name;
			}
			else
			{
				return Name + " (" + FullName + ")";
			}
		}

		public string ToReverseCombinedString()
		{
			if (string.IsNullOrEmpty(FullName))
			{
				return Name;
			}
			else
			{
				return FullName + " (" + Name + ")";
			}
		}

		/// <summary>
		/// Serializes the user to an ICmFormattedSerializationTarget object.
		/// </summary>
		/// <param name="target">The object to write to.</param>
		/// <param name="userObjectNameResolver">This object resolves IDs to names for access groups and roles.</param>
		public virtual void WriteTo(ICmFormattedSerializationTarget target, IUserObjectNameResolver userObjectNameResolver)
		{
			// A null resolver is replaced by a default UserObjectNameResolver, which is what the
			// single-argument overload relies on. Properties are written in a fixed order, then
			// each password record goes into its own sub-object named after the PasswordData type.
			if (userObjectNameResolver == null)
			{
				userObjectNameResolver = new UserObjectNameResolver();
			}
			target.WriteProperty("OrgUnit", userObjectNameResolver.GetOrgUnitName(this.OrgUnit));
			target.WriteProperty("UserName", Name);
			target.WriteProperty("FullUserName", FullName);
			target.WriteProperty("JobTitle", JobTitle);
			target.WriteProperty("UserState", UserStateDisplayText);

			// Guid.Empty is never passed to the resolver; it is written as the recently used role
			// name.
			string defaultLogonRoleName = DefaultLogonRole == Guid.Empty ? RecentlyUsedLogonRoleName : userObjectNameResolver.GetRoleName(DefaultLogonRole);
			target.WriteProperty("DefaultLogonRole", defaultLogonRoleName);

			//Logon password
			ICmFormattedSerializationTarget passwordSubObjectSerializationTarget = target.AddSubObject("LogonPassword", typeof(PasswordData).Name);
			// Uses the getters, so missing password records are created empty before they are
			// written.
			LogonPassword.WriteTo(passwordSubObjectSerializationTarget);

			//Signature password
			passwordSubObjectSerializationTarget = target.AddSubObject("SignaturePassword", typeof(PasswordData).Name);
			SignaturePassword.WriteTo(passwordSubObjectSerializationTarget);
		}

		/// <summary>
		/// Serializes the user to an ICmFormattedSerializationTarget object.
		/// </summary>
		/// <param name="target">The object to write to.</param>
		public virtual void WriteTo(ICmFormattedSerializationTarget target)
		{
			WriteTo(target, null);
		}
	}
}
