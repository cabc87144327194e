/*
 * Provides a token that holds a UserData only after its password has passed every logon rule,
 * together with the exceptions those rules raise and a random password generator. LogonUserToken
 * resolves the user from the current logon, a name, an id or a given object, and sends every
 * password path through VerifyPassword. VerifyPassword audits unknown or retired users and reports
 * wrong and correct attempts to LogonData. It throws coded UserManagementExceptions: 2 when user
 * mode is off, 14 for an unknown user or wrong password, and 15 for a locked, expired or
 * must-change password.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
	public abstract class UserToken
	{
		public abstract UserData User { get; }
	}

	public class LogonUserToken : UserToken
	{
      private UserData m_User;

		/// <summary>
		/// Wraps the already logged-on user without any password check, and throws
		/// NotLoggedOnException when no one is logged on.
		/// </summary>
		public LogonUserToken()
		{
			if (!LogonData.IsLoggedOn)
				throw new NotLoggedOnException();

			m_User = LogonData.LogonUserData.User;
		}

		public LogonUserToken(string userName, string password)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");

			// An unknown name is audited under the common org unit, with the name as typed. It
			// then fails with the same message and code 14 as a wrong password, so the exception
			// does not tell the two cases apart.
			UserData user = LogonData.FindUser(userName);
			if (user == null) 
			{
               AdminAuditTrailRecord record = new AdminAuditTrailRecord(true);
               record.AffectedObject = userName;
               record.Operation = "LogonPasswordVerificationFailed";
               AdminAuditTrailSlot slot = new AdminAuditTrailSlot("Logon", OrgUnit.CommonOrgUnit.Id);
               AdminAuditTrail.AddRecord(slot, record, null, true, true);

				throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, 14);
			}

			VerifyPassword(user, password);
		}

		public LogonUserToken(Guid userId, string password)
		{
			// A null result from FindUser is passed on, and VerifyPassword then audits it with an
			// empty name and rejects it.
			VerifyPassword(LogonData.FindUser(userId), password);
		}

		public LogonUserToken(UserData user, string password)
		{
			VerifyPassword(user, password);
		}

		public override UserData User
		{
			get { return m_User;  }
		}

		/// <summary>
		/// m_User is assigned only at the very end, after every check has passed. Any failure
		/// throws first, so the token never holds a user that failed a check.
		/// </summary>
		private void VerifyPassword(UserData user, string password)
		{
			if (password == null)
				throw new ArgumentNullException("password");

			if (!LogonData.IsUserModeEnabled)
				throw new UserManagementException(UserManagementResources.ERR_USER_MODE_NOT_ENABLED, 2);

			// Retired users are handled like unknown ones: they are audited under their own org
			// unit and get the same generic error.
			if (user == null || user.IsRetired)
			{
               AdminAuditTrailRecord record = new AdminAuditTrailRecord(true);
               record.AffectedObject = user == null ? string.Empty : user.Name;
               record.Operation = "LogonPasswordVerificationFailed";
               Guid orgUnit = user == null ? OrgUnit.CommonOrgUnit.Id : user.OrgUnit;
               AdminAuditTrailSlot slot = new AdminAuditTrailSlot("Logon", orgUnit);
               AdminAuditTrail.AddRecord(slot, record, null, true, true);

					throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, 
						14);
			}

         // LDAP users are checked against all configured domains. The must-change and expiry rules
         // below apply only to locally stored passwords.
         if (LogonData.Policies.LdapLogonEnabled && user.LogonPassword.UseLDAP)
         {
				bool result = LogonData.VerifyLDAPCredentials(user.Name, password, LogonData.Policies.LdapDomains);

					if (!result)
               {
						// When LogonData's report of the wrong attempt returns true, a
						// locked-account email goes to the user before the failure is thrown.
						if (LogonData.NotifyWrongLogonPassword(user))
						{
			            	EmailNotificationHelper.SendAccountLockedNotificationEmail(user);
						}

						throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, 14);
               }
         } 
         else 
         {
				if (!user.VerifyLogonPassword(password))
					{
						if (LogonData.NotifyWrongLogonPassword(user))
						{
			            EmailNotificationHelper.SendAccountLockedNotificationEmail(user);
						}

					throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, 14);
					}

				// Must-change and expiry are tested only after the password matched, so a wrong
				// password never reaches them. Expiry raises the exception with Automatic set to
				// true.
				if (user.LogonPassword.MustBeChanged)
					throw new PasswordMustBeChangedException(false, UserManagementResources.ERR_LOGON_PASSWORD_MUST_BE_CHANGED);

				if (user.LogonPassword.IsExpired)
					throw new PasswordMustBeChangedException(true, UserManagementResources.ERR_LOGON_PASSWORD_IS_EXPIRED);
         }

         // The lock is checked after the password, so a locked account with a wrong password still
         // gets the generic code 14, and only a correct password sees code 15.
         // NotifyCorrectLogonPassword runs only for accounts that are not locked.
         if (user.LogonPassword.IsLocked)
				throw new UserManagementException(UserManagementResources.ERR_LOGON_PASSWORD_IS_LOCKED, 15);

         LogonData.NotifyCorrectLogonPassword(user);

			m_User = user;
		}
	}

	/// <summary>
	/// All access-denied exceptions share error code 24.
	/// </summary>
	public abstract class UserManagementAccessDeniedException : UserManagementException
	{
		public UserManagementAccessDeniedException(string errorMessage) : base (errorMessage, 24)
		{
		}

        public UserManagementAccessDeniedException(string errorMessage, Exception innerException) : base(errorMessage, 24, innerException)
		{
		}
	}

	public class MissingPrivilegeException : UserManagementAccessDeniedException
	{
        private string m_PrivilegeId;

		public MissingPrivilegeException(string privilegeId) : base(String.Format(UserManagementResources.ERR_MISSING_PRIVILEGE_1, Privileges.GetPrivilegeName(privilegeId)))
		{
            m_PrivilegeId = privilegeId;
        }

		public MissingPrivilegeException(string privilegeId, Exception innerException)
            : base(String.Format(UserManagementResources.ERR_MISSING_PRIVILEGE_1, Privileges.GetPrivilegeName(privilegeId)), innerException)
		{
		    m_PrivilegeId = privilegeId;
        }

        /// <summary>
        /// Keeps only the first id of the list, and an empty list leaves PrivilegeId null.
        /// </summary>
        public MissingPrivilegeException(IList<string> privilegeIds, string errorMessage) : base(errorMessage)
        {
            if (privilegeIds == null)
                throw new ArgumentNullException("privilegeIds");

            if ((privilegeIds != null) && (privilegeIds.Count > 0))
                m_PrivilegeId = privilegeIds[0];
        }

        public string PrivilegeId { get { return m_PrivilegeId; } }
        public string PrivilegeName { get { return Privileges.GetPrivilegeName(m_PrivilegeId); } }
        public string PrivilegeDescription { get { return Privileges.GetPrivilegeDescription(m_PrivilegeId); } }
    }

	public class MissingPrivilegeMultiException : System.Exception
    {
        private IList<MissingPrivilegeException> m_MissingPrivilegeExceptionList;
    
        public MissingPrivilegeMultiException()
            : base()
        {
            m_MissingPrivilegeExceptionList = new List<MissingPrivilegeException>();
        }

        public void Add(MissingPrivilegeException ex)
        {
            m_MissingPrivilegeExceptionList.Add(ex);
        }

        public IList<MissingPrivilegeException> MissingPrivilegeExceptionList 
        {
            get { return m_MissingPrivilegeExceptionList; }
        }

        /// <summary>
        /// Joins the messages of all collected exceptions, one per line. With none collected, the
        /// message is empty.
        /// </summary>
        public override string Message
        {
            get
            {
                System.Text.StringBuilder result = new System.Text.StringBuilder();

                foreach (MissingPrivilegeException ex in MissingPrivilegeExceptionList)
                {
                    result.AppendLine(ex.Message);
                }
                
                return result.ToString();
            }
        }   
    }

	public class NotInAnyAccessGroupException : UserManagementAccessDeniedException
	{
		public NotInAnyAccessGroupException() : base(UserManagementResources.ERR_NOT_IN_ANY_ACCESS_GROUP)
		{
		}

		public NotInAnyAccessGroupException(string errorMessage) : base (errorMessage)
		{
		}

        public NotInAnyAccessGroupException(Exception innerException) 
            : base (UserManagementResources.ERR_NOT_IN_ANY_ACCESS_GROUP, innerException)
		{
		}

        public NotInAnyAccessGroupException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
		{
		}
	}

	public class NotLoggedOnException : UserManagementException
	{
		public NotLoggedOnException() : base (UserManagementResources.ERR_NOT_LOGGED_ON)
		{
		}
	}

	public class PasswordGenerator
	{
      private readonly UserDatabasePolicies m_Policies;
		public PasswordGenerator()
		{
		}
      public PasswordGenerator(UserDatabasePolicies policies)
      {
         m_Policies = policies;
      }
       public UserDatabasePolicies Policies { get { return m_Policies; } }
		
		private const string UPPER_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		private const string LOWER_CHARS = "abcdefghijklmnopqrstuvwxyz";
		private const string NUMBER_CHARS = "0123456789";
		private const string SPECIAL_CHARS = ".:,;-+*/#+_!§$%&()=?<>[]{}";

        public const int MINIMAL_GENERATED_PASSWORD_LENGTH = 8;
		
		private static  char ChooseChar(System.Security.Cryptography.RNGCryptoServiceProvider random, string str)
		{
			int idx = GetInteger(random, str.Length);
			return str[idx];
		}

		/// <summary>
		/// Maps four random bytes to the range 0 to range-1. A negative value is flipped with XOR
		/// -1, which is a bitwise NOT, so -5 becomes 4 and the remainder is never negative. A range
		/// below 2 returns 0 without drawing any bytes.
		/// </summary>
		private static int GetInteger(System.Security.Cryptography.RNGCryptoServiceProvider random, int range)
		{
			if (range < 2) return 0;
			
			byte[] buffer = new byte[4];
			random.GetBytes(buffer);
			int value32 = BitConverter.ToInt32(buffer, 0);
			if (value32 < 0) value32 ^= -1; // XOR - > makes value positive
			
			return value32 % range;
		}

		/// <summary>
		/// Removing the chosen entry means each list entry is used exactly once.
		/// </summary>
		private static string ChooseAndRemoveString(System.Security.Cryptography.RNGCryptoServiceProvider random, System.Collections.Generic.List<string> list)
		{
			int idx = GetInteger(random, list.Count);
			string str = list[idx];
			list.RemoveAt(idx);
			
			return str;
		}

		public string GeneratePassword()
		{
			// The length is the policy minimum but never less than 8, and 8 when there are no
			// policies. A policy minimum of 10 gives 10, and a minimum of 6 gives 8.
			int LEN = Policies == null ? MINIMAL_GENERATED_PASSWORD_LENGTH : Math.Max(Policies.MinimalPasswordLength, MINIMAL_GENERATED_PASSWORD_LENGTH);
			string[] arrChoice = new string[] {UPPER_CHARS, LOWER_CHARS, NUMBER_CHARS, SPECIAL_CHARS};
			// The list starts with one entry per character class and is padded with the combined
			// set up to the length; a length of 10 gives 4 class entries plus 6 combined ones.
			// Drawing the entries in random order places at least one upper, lower, digit and
			// special character at random positions.
			System.Collections.Generic.List<string> choice = new System.Collections.Generic.List<string>(arrChoice);
			string chars = UPPER_CHARS + LOWER_CHARS + NUMBER_CHARS + SPECIAL_CHARS;
			
			while (choice.Count < LEN) choice.Add(chars);
			
			// The generator is disposed in the finally block even when building the password
			// fails.
			System.Security.Cryptography.RNGCryptoServiceProvider random = new System.Security.Cryptography.RNGCryptoServiceProvider();
			try
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				while (choice.Count > 0)
				{
					String str = ChooseAndRemoveString(random, choice);
					builder.Append(ChooseChar(random, str));
				}
				
				String result = builder.ToString();
				return result;
			}
			finally
			{
				if (random != null)
				{
					random.Dispose();
				}
			}
		}
	}

	public class PasswordMustBeChangedException : UserManagementException
	{
		private bool m_Automatic;

		/// <summary>
		/// Automatic true means the password expired, and false means it was flagged to be changed;
		/// both use error code 15.
		/// </summary>
		public PasswordMustBeChangedException(bool automatic) : base(automatic? UserManagementResources.ERR_LOGON_PASSWORD_IS_EXPIRED : UserManagementResources.ERR_LOGON_PASSWORD_MUST_BE_CHANGED, 15)
		{
			m_Automatic = automatic;
		}

		public PasswordMustBeChangedException(bool automatic, string errorMessage) : base(errorMessage, 15)
		{
			m_Automatic = automatic;
		}

		public bool Automatic
		{
			get { return m_Automatic; }
		}
	}
}
