/*
 * Defines the user management exception base, which carries a numeric error code that stays 0
 * unless a constructor is given one, and a logon failure subtype that keeps a result string.
 * LogonFailedException's properties test that string against the same WrongPassword and NotAllowed
 * values the logon checks write into LogonResult.
 */
using System;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
	public class UserManagementException : Exception 
	{
		private int m_ErrorCode;
		
		public UserManagementException() : base(UserManagementResources.ERR_USER_MANAGEMENT_GENERAL)
		{
			m_ErrorCode = 0;
		}
		
		public UserManagementException(string errorMessage) : base(errorMessage)
		{
			m_ErrorCode = 0;
		}
		
		public UserManagementException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
		{
			m_ErrorCode = 0; 
		}
		
		public UserManagementException(string errorMessage, int errorCode) : base(errorMessage)
		{
			m_ErrorCode = errorCode;
		}

        public UserManagementException(string errorMessage, int errorCode, Exception innerException)
            : base(errorMessage, innerException)
		{
			m_ErrorCode = errorCode;
		}

		/// <summary>
		/// The enum overload casts to int, so the stored code equals the enum member's numeric
		/// value.
		/// </summary>
		public UserManagementException(string errorMessage, UserManagementError errorCode) : this(errorMessage, (int)errorCode)
		{
		}

		public int ErrorCode
		{
			get { return m_ErrorCode; }
		}

		/// <summary>
		/// Error codes named after the exception, the same numbers as the <see cref="UserManagementResult"/> codes.
		/// </summary>
		public static class ErrorId
		{
			public const int RoleNameAlreadyExists = UserManagementResult.RoleDuplicateName;
		}
	}

	public class LogonFailedException : UserManagementException
	{
		private string m_Result;

		/// <summary>
		/// A message-only failure gets error code 14 and the result Error, so neither
		/// IsUnknownUserOrWrongPassword nor IsNotAllowed is true. The result-string constructor
		/// leaves the code at 0.
		/// </summary>
		public LogonFailedException(string message)
			: base(message, 14)
		{
			m_Result = "Error";
		}

		public LogonFailedException(string message, string result)
			: base(message)
		{
			m_Result = result;
		}

		public bool IsUnknownUserOrWrongPassword
		{
			get { return m_Result == "WrongPassword"; }
		}

		public bool IsNotAllowed
		{
			get { return m_Result == "NotAllowed"; }
		}
	}
}
