namespace Mivotor.Chromeleon.Data
{
	using System;
	using System.Security;

	using Mivotor.Chromeleon.Common.UserManagement.Data;
	using Mivotor.Chromeleon.Common.UserManagement.Logon;
	using Mivotor.Common.Serialization;

	using Wintellect.PowerCollections;

	/// <summary>
	/// This class represents a time stamp that identifies the time at which the method
	/// settings were last applied to the contents of a sequence.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Instances of this class can be serialized as a whole.
	/// Deserializing or cloning an instance of this class will reproduce an equal instance.
	/// </para></remarks>
	[CmDataContract(SerializeDataMember = false)]
	public class FixedInjectionsSynchronizationTimeStamp : ICmSerializable
	{
		#region Property names

		/// <summary>
		/// These names are the serialized keys; renaming one breaks reading of data already
		/// written.
		/// </summary>
		private const string PropertyUserName = "UserName";

		private const string PropertyDateTime = "DateTimeOffset";

		private const string PropertyUserId = "UserId";
		#endregion

		#region Fields

		/// <summary>
		/// Name of the user that last applied the method settings.
		/// </summary>
		private string m_UserName;

		/// <summary>
		/// Unique id of the user that last applied the method settings.
		/// </summary>
		private Guid m_UserId;

		/// <summary>
		/// DateTime at which the method settings were last applied.
		/// </summary>
		private DateTimeOffset m_DateTimeOffset;
		#endregion

		#region Initialization

		/// <summary>
		/// Initializes a new instance of the FixedInjectionsSynchronizationTimeStamp class
		/// with its default values.
		/// </summary>
		/// <remarks>
		/// All time stamp properties are initialized to their default values. This is not
		/// intended for explicit use in end user code but only for deserialization.
		/// </remarks>
		public FixedInjectionsSynchronizationTimeStamp()
		{
			// Empty name, empty id and minimum date form the state ReadFrom starts from; all three
			// fields are overwritten when a source supplies them.
			this.m_UserName = string.Empty;
			this.m_UserId = Guid.Empty;
			this.m_DateTimeOffset = DateTimeOffset.MinValue;
		}

		/// <summary>
		/// Initializes a new instance of the FixedInjectionsSynchronizationTimeStamp class.
		/// </summary>
		/// <param name="name">
		/// <para>
		/// The name of the user that changed the current setting.
		/// </para>
		/// </param>
		/// <param name="userGuid">
		/// <para>
		/// The Guid of the user that changed the current setting.
		/// </para>
		/// </param>
		/// <param name="dateTimeOffset">
		/// <para>
		/// The date and time of the time when the method settings were last applied
		/// to the contents of a sequence.
		/// </para>
		/// </param>
		public FixedInjectionsSynchronizationTimeStamp(string name, Guid userGuid, DateTimeOffset dateTimeOffset)
		{
			// An empty name is rejected as well as null, although the exception type names only
			// null.
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");

			// The user id is not checked, so Guid.Empty is accepted and later makes Operator skip
			// the user lookup.
			this.m_UserName = name;
			this.m_UserId = userGuid;
			this.m_DateTimeOffset = dateTimeOffset;
		}

		/// <summary>
		/// Initializes a new instance of the FixedInjectionsSynchronizationTimeStamp class as a
		/// deep copy from another time stamp.
		/// </summary>
		/// <param name="other">Time stamp to copy from.</param>
		public FixedInjectionsSynchronizationTimeStamp(FixedInjectionsSynchronizationTimeStamp other)
		{
			if (other == null)
				throw new ArgumentNullException("other");

			// All three fields are immutable values or strings, so copying the references gives an
			// independent, equal instance.
			this.m_UserName = other.UserName;
			this.m_UserId = other.UserId;
			this.m_DateTimeOffset = other.DateTimeOffset;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the Guid of the user that last changed the setting identified by
		/// this time stamp.
		/// </summary>
		/// <value>
		/// <para>
		/// The user Guid.
		/// </para>
		/// </value>
		public Guid UserId
		{
			get { return this.m_UserId; }
		}

		/// <summary>
		///  Gets the name of the user that last changed the setting identified by
		///  this time stamp.
		/// </summary>
		/// <value>
		/// <para>
		/// The user name.
		/// </para>
		/// </value>
		public string UserName
		{
			get { return this.m_UserName; }
		}

		/// <summary>
		/// Gets the date and time at which the setting identified by this time stamp was
		/// last changed.
		/// </summary>
		/// <value>
		/// <para>
		/// The date and time.
		/// </para>
		/// </value>
		public DateTimeOffset DateTimeOffset
		{
			get { return this.m_DateTimeOffset; }
		}

		/// <summary>
		/// Gets the user represented by the instance.
		/// </summary>
		/// <value>
		/// <para>
		/// A reference to the user.
		/// </para></value>
		/// <remarks>
		/// <para>
		/// If user mode is enabled and a user id is set, a user instance is returned that
		/// is equal to the one with the id specified by this instance. If no user with that id
		/// exists, a user instance with the user name and id from this instance is
		/// returned.
		/// </para><para>
		/// The caller is supposed to determine if an intended user exists before the
		/// time stamp is constructed so that the returned user is as intended.
		/// </para>
		/// </remarks>
		public IIdentity Operator
		{
			get
			{
				IIdentity user = null;

				// The lookup runs only with user mode on and a real id; otherwise the stored name
				// and id are used directly.
				if (LogonData.IsUserModeEnabled && (this.UserId != Guid.Empty))
				{
					try
					{
						// The looked-up user is wrapped in a new UserData rather than returned as
						// is.
						user = new UserData(LogonData.GetFullUserData(this.UserId));
					}
					catch (Chromeleon.Common.UserManagement.Core.UserManagementException)
					{
						// User not found.
					}
				}

				// This fallback covers user mode off, an empty id, and an id the user store no
				// longer knows.
				if (user == null)
					user = new UserData(this.UserName, this.UserId);

				return user;
			}
		}
		#endregion

		#region Factory methods

		/// <summary>
		/// Create a time stamp for the currently logged-on user and the current time.
		/// </summary>
		/// <returns>The created time stamp.</returns>
		public static FixedInjectionsSynchronizationTimeStamp CreateForCurrentTimeAndUser()
		{
			// Requires a logged-on user; name and id come from that user, the time from the local
			// clock with its offset.
			FullUserData user = LogonData.LoggedOnUser;
			return new FixedInjectionsSynchronizationTimeStamp(user.Name, user.Id, DateTimeOffset.Now);
		}
		#endregion

		#region Overridden Members

		/// <summary>
		/// Determine if the current object is equal to another object.
		/// </summary>
		/// <param name="other">Object to compare with.</param>
		/// <returns>True if equal, false otherwise.</returns>
		public override bool Equals(object other)
		{
			FixedInjectionsSynchronizationTimeStamp otherTimeStamp = other as FixedInjectionsSynchronizationTimeStamp;

			// Equality compares all three fields, including the offset, matching the fields hashed
			// below.
			return ((otherTimeStamp != null) &&
				object.Equals(otherTimeStamp.UserName, this.UserName) &&
				object.Equals(otherTimeStamp.DateTimeOffset, this.DateTimeOffset) &&
				object.Equals(otherTimeStamp.UserId, this.UserId));
		}

		/// <summary>
		/// Calculate the hash code for the object.
		/// </summary>
		/// <returns>Calculated as XOR of hash codes of name, date and time, and guid.</returns>
		public override int GetHashCode()
		{
			// XOR of the three field hashes; a null user name after deserialization would throw
			// here.
			return this.UserName.GetHashCode() ^
				this.UserId.GetHashCode() ^
				this.DateTimeOffset.GetHashCode();
		}
		#endregion

		#region Serialization

		/// <summary>
		/// See ICmSerializable.
		/// </summary>
		void ICmSerializable.WriteTo(ICmSerializationTarget target)
		{
			// Write and read use the same three keys; reading passes true as the third argument
			// for every field.
			target.WriteString(PropertyUserName, this.UserName);
			target.WriteGuid(PropertyUserId, this.UserId);
			target.WriteDateTimeOffset(PropertyDateTime, this.DateTimeOffset);
		}

		/// <summary>
		/// See ICmSerializable.
		/// </summary>
		void ICmSerializable.ReadFrom(ICmSerializationSource source)
		{
			source.ReadString(PropertyUserName, out this.m_UserName, true);
			source.ReadGuid(PropertyUserId, ref this.m_UserId, true);
			source.ReadDateTimeOffset(PropertyDateTime, ref this.m_DateTimeOffset, true);
		}
		#endregion

		#region Cloning

		/// <summary>
		/// Deeply clone a time stamp.
		/// </summary>
		/// <param name="source">Source to clone.</param>
		/// <returns>The deep clone.</returns>
		public static FixedInjectionsSynchronizationTimeStamp Clone(FixedInjectionsSynchronizationTimeStamp source)
		{
			// A null source yields null instead of throwing, unlike the copy constructor.
			if (source == null)
				return null;

			return new FixedInjectionsSynchronizationTimeStamp(source);
		}
		#endregion
	}
}
