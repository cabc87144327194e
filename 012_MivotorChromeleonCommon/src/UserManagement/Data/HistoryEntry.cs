using System;
using ProtoBuf;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.Commands;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
	/// <summary>
	/// Contains one entry in the user management history.
	/// </summary>
	[CmDataContract]
	[ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
	public class HistoryEntry
	{
		/// <summary>
		/// The timestamp of the action
		/// </summary>
		[CmDataMember(MemberName = "TimeStamp")]
		[ProtoMember(1)]
		private DateTime m_TimeStamp;

		/// <summary>
		/// The name of the user that executed the action
		/// </summary>
		[ProtoMember(2)]
		[CmDataMember(MemberName = "UserName")]
		private string m_UserName;

		/// <summary>
		/// The id of the user that executed the action
		/// </summary>
		[CmDataMember(MemberName = "UserId")]
		[ProtoMember(3)]
		private Guid m_UserId;

		/// <summary>
		/// The name of the computer where the action that was executed
		/// </summary>
		[ProtoMember(4)]
		[CmDataMember(MemberName = "ComputerName")]
		private string m_ComputerName;

		[CmDataMember(MemberName = "Application")]
		[ProtoMember(5)]
		private string m_Application;

		/// <summary>
		/// The action that was executed
		/// </summary>
		[ProtoMember(6)]
		[CmDataMember(MemberName = "Action")]
		private string m_Action;

		/// <summary>
		/// The object name the action was executed on.
		/// </summary>
		[ProtoMember(7)]
		[CmDataMember(MemberName = "AffectedObject")]
		private string m_AffectedObject;

		/// <summary>
		/// The value which was set prior to the execution of the action.
		/// </summary>
		[ProtoMember(8)]
		[CmDataMember(MemberName = "OldValue")]
		private string m_OldValue;

		/// <summary>
		/// The value which was set during the execution of the action.
		/// </summary>
		[ProtoMember(9)]
		[CmDataMember(MemberName = "NewValue")]
		private string m_NewValue;

		/// <summary>
		/// An optional comment that was associated with the action execution
		/// </summary>
		[ProtoMember(10)]
		[CmDataMember(MemberName = "Comment")]
		private string m_Comment;

		/// <summary>
		/// Initializes a new instance of the <see cref="HistoryEntry"/> class.
		/// </summary>
		public HistoryEntry()
		{
			// DateTime.Now records local time, while the AdminAuditTrailRecord constructor reads
			// from an offset value, so timestamps from the two sources may differ in kind.
			m_TimeStamp = DateTime.Now;
			m_UserName = string.Empty;
			m_ComputerName = string.Empty;
			m_Application = string.Empty;
			m_Action = string.Empty;
			m_AffectedObject = string.Empty;
			m_OldValue = string.Empty;
			m_NewValue = string.Empty;
			m_Comment = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HistoryEntry"/> class.
		/// </summary>
		/// <param name="userId">The Id of the user that executed the action</param>
		/// <param name="userName">The name of the user that executed the action</param>
		/// <param name="computerName">The name of the computer where the action that was executed</param>
		/// <param name="application">The name of the application that was used to execute the action</param>
		/// <param name="action">The action that was executed</param>
		/// <param name="affectedObject">The object name the action was executed on</param>
		/// <param name="oldValue">The value which was set prior to the execution of the action</param>
		/// <param name="newValue">The value which was set after to the execution of the action</param>
		/// <param name="comment">An optional comment that was associated with the action execution</param>
		public HistoryEntry(Guid userId,
			string userName, string computerName, string application,
			string action, string affectedObject,
			string oldValue, string newValue,
			string comment)
		{
			m_TimeStamp = DateTime.Now;
			m_UserId = userId;
			// Every string field is kept non-null so that ToString and Matches can work with it
			// without null checks.
			m_UserName = NotNull(userName);
			m_ComputerName = NotNull(computerName);
			m_Application = NotNull(application);
			m_Action = NotNull(action);
			m_AffectedObject = NotNull(affectedObject);
			m_OldValue = NotNull(oldValue);
			m_NewValue = NotNull(newValue);
			m_Comment = NotNull(comment);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HistoryEntry"/> class.
		/// </summary>
		/// <param name="command"></param>
		/// <param name="action">The action that was executed</param>
		/// <param name="affectedObject">The object name the action was executed on</param>
		/// <param name="oldValue">The value which was set prior to the execution of the action</param>
		/// <param name="newValue">The value which was set after to the execution of the action</param>
		/// <param name="comment">An optional comment that was associated with the action execution</param>
		public HistoryEntry(CmUserCommandBase command, string action, string affectedObject,
			string oldValue, string newValue, string comment)
		{
			m_TimeStamp = DateTime.Now;
			if (command == null)
			{
				// A null command gives an entry with no user: Guid.Empty and empty strings.
				m_UserId = Guid.Empty;
				m_UserName = string.Empty;
				m_ComputerName = string.Empty;
				m_Application = string.Empty;
			}
			else
			{
				m_UserId = command.LoggedOnUser;
				m_UserName = NotNull(command.LoggedOnUserName);
				m_ComputerName = NotNull(command.ComputerName);
				// Stores the combined name-and-version text, which ToAdminAuditTrailRecord later
				// splits at a trailing parenthesis.
				m_Application = NotNull(command.ApplicationNameAndVersion);
			}
			m_Action = NotNull(action);
			m_AffectedObject = NotNull(affectedObject);
			m_OldValue = NotNull(oldValue);
			m_NewValue = NotNull(newValue);
			m_Comment = NotNull(comment);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HistoryEntry"/> class
		/// using an <see cref="AdminAuditTrailRecord"/> as input
		/// </summary>
		/// <param name="record"></param>
		public HistoryEntry(AdminAuditTrailRecord record)
		{
			if (record == null)
				throw new ArgumentNullException("record");

			// DateTimeOffset.DateTime drops the offset and keeps the clock time as it was
			// recorded.
			m_TimeStamp = record.TimeStamp.DateTime;
			m_UserId = record.UserId;
			// These record values are assigned directly, not through NotNull, so fields set here
			// can hold null even though the other constructors never produce one.
			m_UserName = record.UserName;
			m_ComputerName = record.ClientHostName;
			string app = record.Application ?? string.Empty;
			if (!string.IsNullOrEmpty(record.ApplicationVersion))
				app += " (" + record.ApplicationVersion + ")";
			m_Application = app;
			m_Action = record.Operation;
			m_AffectedObject = record.AffectedObject;
			m_OldValue = record.OldValue;
			m_NewValue = record.NewValue;
			m_Comment = record.AdditionalInformation;
		}

		private static string NotNull(string str)
		{
			if (str == null) return string.Empty;
			return str;
		}

		#region public properties
		/// <summary>
		/// Gets or sets the timestamp of the action
		/// </summary>
		public DateTime TimeStamp
		{
			get
			{
				return m_TimeStamp;
			}
			set
			{
				m_TimeStamp = value;
			}
		}

		/// <summary>
		/// Gets or sets the Id of the user that executed the action
		/// </summary>
		public Guid UserId
		{
			get
			{
				return m_UserId;
			}
			set
			{
				m_UserId = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the user that executed the action
		/// </summary>
		public string UserName
		{
			get
			{
				return m_UserName;
			}
			set
			{
				m_UserName = NotNull(value);
			}
		}

		/// <summary>
		/// Gets or sets the name of the computer where the action that was executed
		/// </summary>
		public string ComputerName
		{
			get
			{
				return m_ComputerName;
			}
			set
			{
				m_ComputerName = NotNull(value);
			}
		}

		public string Application
		{
			get
			{
				return m_Application;
			}
			set
			{
				m_Application = NotNull(value);
			}
		}

		/// <summary>
		/// Gets or sets the action that was executed.
		/// </summary>
		public string Action
		{
			get
			{
				return m_Action;
			}
			set
			{
				m_Action = NotNull(value);
			}
		}

		/// <summary>
		/// Gets or sets The object name the action was executed on
		/// </summary>
		public string AffectedObject
		{
			get
			{
				return m_AffectedObject;
			}
			set
			{
				m_AffectedObject = NotNull(value);
			}
		}

		/// <summary>
		/// Gets or sets the value which was set prior to the execution of the action
		/// </summary>
		public string OldValue
		{
			get
			{
				return m_OldValue;
			}
			set
			{
				m_OldValue = NotNull(value);
			}
		}

		/// <summary>
		/// Gets or sets the value which was set during the execution of the action
		/// </summary>
		public string NewValue
		{
			get
			{
				return m_NewValue;
			}
			set
			{
				m_NewValue = NotNull(value);
			}
		}

		/// <summary>
		/// Gets or sets A optional comment that was associated with the action execution
		/// </summary>
		public string Comment
		{
			get
			{
				return m_Comment;
			}
			set
			{
				m_Comment = NotNull(value);
			}
		}

		/// <summary>
		/// Only the six verification and logon actions map to "Logon"; every other action,
		/// including an empty one, maps to "User Manager".
		/// </summary>
		public string AdminAuditTrailCategory
		{
			get
			{
				if (string.IsNullOrEmpty(m_Action))
					return "User Manager";

				if (m_Action == HistoryAction.SuccessfulLogon ||
						 m_Action == HistoryAction.FailedLogon ||
						 m_Action == HistoryAction.LogonPasswordVerified ||
						 m_Action == HistoryAction.LogonPasswordVerificationFailed ||
						 m_Action == HistoryAction.SignaturePasswordVerified ||
						 m_Action == HistoryAction.SignaturePasswordVerificationFailed)
					return "Logon";

				return "User Manager";
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Converts this instance to the string.
		/// </summary>
		/// <returns>A string that represents this instance.</returns>
		public override string ToString()
		{
			// Index 8 is Application and index 0 is TimeStamp; the indices must match the argument
			// order in ToString(string).
			string format = "{0}, {8}, {1} at {2}, {3}, {4}";
			if (!string.IsNullOrEmpty(OldValue) || !string.IsNullOrEmpty(NewValue))
				format += ", \"{5}\" -> \"{6}\"";
			if (!string.IsNullOrEmpty(Comment))
				format += ", {7}";

			return ToString(format);
		}

		/// <summary>
		/// Converts this instance to the string.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <returns>A string that represents this instance.</returns>
		public string ToString(string format)
		{
			// A format index above 8 throws FormatException, because only nine arguments are
			// supplied.
			return string.Format(format,
				 TimeStamp, UserName, ComputerName,
				 Action, AffectedObject, OldValue,
				 NewValue, Comment, Application);
		}

		/// <summary>
		/// Splits at the parenthesis group that ends the string, allowing nested brackets. For
		/// example, "App (v (x))" gives "App" and "v (x)", while "App" or "App (1) x" return false
		/// and keep the whole trimmed text as name.
		/// </summary>
		private static bool TrySplitAppNameAndVersion(string appNameAndVersion, out string name, out string version)
		{
			// Throws on a null input, so this relies on m_Application being non-null.
			appNameAndVersion = appNameAndVersion.Trim();

			name = appNameAndVersion;
			version = string.Empty;

			int end = appNameAndVersion.LastIndexOf(')');
			if (end + 1 != appNameAndVersion.Length)
				return false;

			int numBrackets = 1;
			for (int i = end - 1; i >= 0; i--)
			{
				var c = appNameAndVersion[i];
				if (c == ')')
					numBrackets++;
				else if (c == '(')
				{
					numBrackets--;
					if (numBrackets == 0)
					{
						name = appNameAndVersion.Substring(0, i).TrimEnd();
						int length = end - i - 1;
						// An empty pair "()" yields the name with an empty version.
						if (length > 0)
							version = appNameAndVersion.Substring(i + 1, length).Trim();
						return true;
					}
				}
			}

			return false;
		}

		public AdminAuditTrailRecord ToAdminAuditTrailRecord()
		{
			var e = new AdminAuditTrailRecord();
			e.TimeStamp = m_TimeStamp;
			e.UserId = m_UserId;
			e.UserName = m_UserName;
			e.ClientHostName = m_ComputerName;
			string name;
			string version;
			if (TrySplitAppNameAndVersion(m_Application, out name, out version))
			{
				e.Application = name;
				e.ApplicationVersion = version;
			}
			else
			{
				e.Application = m_Application;
				e.ApplicationVersion = string.Empty;
			}
			e.Operation = m_Action;
			e.AffectedObject = m_AffectedObject;
			e.OldValue = m_OldValue;
			e.NewValue = m_NewValue;
			e.AdditionalInformation = m_Comment;
			// Marks the record as converted from a HistoryEntry so it can be told apart from
			// records made elsewhere.
			e.SetCustomFieldValue("ConvertedHistoryEntry", "Y");
			return e;
		}

		#endregion
	}
}
