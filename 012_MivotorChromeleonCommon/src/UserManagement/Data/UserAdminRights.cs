using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Common.Serialization;

using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data {
	/// <summary>
	/// Represents granular aspects of administrative permissions
	/// </summary>
	[ProtoContract( UseProtoMembersOnly = true, SkipConstructor = true )]
	public class UserAdminRights : ICmFormattedSerializable {
		/// <summary>
		/// Proto field numbers are the wire format; renumbering or reusing one breaks reading of
		/// stored data.
		/// </summary>
		[ProtoMember( 1 )]
		private bool m_FullAdminRights = false;

		[ProtoMember( 2 )]
		private bool m_ManagePolicies = false;

		[ProtoMember( 3 )]
		private bool m_ManageAccessGroups = false;

		[ProtoMember( 4 )]
		private bool m_ManageRoles = false;

		[ProtoMember( 5 )]
		private bool m_CreateUsers = false;

		[ProtoMember( 6 )]
		private bool m_CloneUsers = false;

		[ProtoMember( 7 )]
		private bool m_ModifyUsers = false;

		[ProtoMember( 8 )]
		private bool m_DeleteUsers = false;

		[ProtoMember( 9 )]
		private bool m_AssignAccessGroups = false;

		[ProtoMember( 10 )]
		private bool m_AssignRoles = false;

		/// <summary>
		/// OverwriteList makes deserialization replace the list instead of appending to one already
		/// present.
		/// </summary>
		[ProtoMember( 11, OverwriteList = true )]
		private List<Guid> m_CloneableUsers = null;

		[ProtoMember( 12, OverwriteList = true )]
		private List<Guid> m_AssignableRoles = null;

		[ProtoMember( 13, OverwriteList = true )]
		private List<Guid> m_AssignableAccessGroups = null;

		[ProtoMember( 14 )]
		private bool m_RestrictCloneableUsers = false;

		[ProtoMember( 15 )]
		private bool m_RestrictAssignableRoles = false;

		[ProtoMember( 16 )]
		private bool m_RestrictAssignableAccessGroups = false;

		/// <summary>
		/// ResetUserPasswords was given the last number, 17, although it is copied, hashed and
		/// compared next to ModifyUsers.
		/// </summary>
		[ProtoMember( 17 )]
		private bool m_ResetUserPasswords = false;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public UserAdminRights() {
			// The default is maximum rights, not none; callers wanting a restricted object must
			// call InitNoAccessRights.
			InitDefault();
		}

		/// <summary>
		/// Initializes a new instance from the given instance.
		/// </summary>
		/// <param name="other">An instance to copy the properties from.</param>
		public UserAdminRights( UserAdminRights other ) {
			if( other == null ) {
				// A null source yields the same maximum-rights defaults as the parameterless
				// constructor instead of throwing.
				InitDefault();
				return;
			}
			this.CopyFrom( other );
		}

		/// <summary>
		/// Administrative rights to do any operation in User Management
		/// </summary>
		public bool FullAdminRights {
			get {
				return this.m_FullAdminRights;
			}
			set {
				this.m_FullAdminRights = value;
			}
		}

		/// <summary>
		/// Rights to manage user database policies.
		/// </summary>
		public bool ManagePolicies {
			get {
				return this.m_ManagePolicies;
			}
			set {
				this.m_ManagePolicies = value;
			}
		}

		/// <summary>
		/// Rights to manage access groups after initial assign.
		/// </summary>
		public bool ManageAccessGroups {
			get {
				return this.m_ManageAccessGroups;
			}
			set {
				this.m_ManageAccessGroups = value;
			}
		}

		/// <summary>
		/// Rights to manage roles after initial assign.
		/// </summary>
		public bool ManageRoles {
			get {
				return this.m_ManageRoles;
			}
			set {
				this.m_ManageRoles = value;
			}
		}

		/// <summary>
		/// Rights to create new users.
		/// </summary>
		public bool CreateUsers {
			get {
				return this.m_CreateUsers;
			}
			set {
				this.m_CreateUsers = value;
			}
		}

		/// <summary>
		/// Rights to clone existing users.
		/// </summary>
		public bool CloneUsers {
			get {
				return this.m_CloneUsers;
			}
			set {
				this.m_CloneUsers = value;
			}
		}

		/// <summary>
		/// Rights to modify existing users.
		/// </summary>
		public bool ModifyUsers {
			get {
				return this.m_ModifyUsers;
			}
			set {
				this.m_ModifyUsers = value;
			}
		}

		/// <summary>
		/// Rights to reset passwords of existing users.
		/// </summary>
		/// <seealso cref="ModifyUsers"/>
		public bool ResetUserPasswords {
			get {
				return m_ResetUserPasswords;
			}
			set {
				m_ResetUserPasswords = value;
			}
		}

		/// <summary>
		/// Rights to delete existing users.
		/// </summary>
		public bool DeleteUsers {
			get {
				return this.m_DeleteUsers;
			}
			set {
				this.m_DeleteUsers = value;
			}
		}

		/// <summary>
		/// Rights to manage access groups of modified users.
		/// </summary>
		public bool AssignAccessGroups {
			get {
				return this.m_AssignAccessGroups;
			}
			set {
				this.m_AssignAccessGroups = value;
			}
		}

		/// <summary>
		/// Rights to assign default roles immediately after creating/cloning new users.
		/// and to modify role assignments.
		/// </summary>
		public bool AssignRoles {
			get {
				return this.m_AssignRoles;
			}
			set {
				this.m_AssignRoles = value;
			}
		}

		/// <summary>
		/// Rights to clone only certain users.
		/// Make effect only if <see cref="CloneUsers"/> is <see langword="true"/>.
		/// </summary>
		public bool RestrictCloneableUsers {
			get {
				return this.m_RestrictCloneableUsers;
			}
			set {
				this.m_RestrictCloneableUsers = value;
			}
		}

		/// <summary>
		/// Specific users which may be cloned.
		/// Make effect only if <see cref="CloneUsers"/> is <see langword="true"/>
		/// and <see cref="RestrictCloneableUsers"/> is <see langword="true"/>.
		/// </summary>
		public IEnumerable<Guid> CloneableUsers {
			get {
				// Reading replaces null with an empty list, so a read changes the stored field
				// from null to empty; equality treats both alike.
				if( this.m_CloneableUsers == null ) {
					this.m_CloneableUsers = new List<Guid>();
				}
				return this.m_CloneableUsers;
			}
			set {
				if( value == null ) {
					this.m_CloneableUsers = null;
					return;
				}
				// Stores a private copy so later changes to the caller's sequence do not leak in.
				this.m_CloneableUsers = new List<Guid>( value );
			}
		}

		/// <summary>
		/// Rights to assign only certain roles. Effectively for new users only.
		/// Make effect only if <see cref="AssignRoles"/> is <see langword="true"/>.
		/// </summary>
		public bool RestrictAssignableRoles {
			get {
				return this.m_RestrictAssignableRoles;
			}
			set {
				this.m_RestrictAssignableRoles = value;
			}
		}

		/// <summary>
		/// Certain roles which may be assigned to users.
		/// Make effect only if <see cref="AssignRoles"/> is <see langword="true"/>
		/// and <see cref="RestrictAssignableRoles"/> is <see langword="true"/>
		/// </summary>
		public IEnumerable<Guid> AssignableRoles {
			get {
				if( this.m_AssignableRoles == null ) {
					this.m_AssignableRoles = new List<Guid>();
				}
				return this.m_AssignableRoles;
			}
			set {
				if( value == null ) {
					this.m_AssignableRoles = null;
					return;
				}
				this.m_AssignableRoles = new List<Guid>( value );
			}
		}

		/// <summary>
		/// Rights to manage only certain access groups.
		/// Make effect only if <see cref="AssignAccessGroups"/> is <see langword="true"/>.
		/// </summary>
		public bool RestrictAssignableAccessGroups {
			get {
				return m_RestrictAssignableAccessGroups;
			}
			set {
				m_RestrictAssignableAccessGroups = value;
			}
		}

		/// <summary>
		/// Certain access groups which may be managed.
		/// Make effect only if <see cref="AssignAccessGroups"/> is <see langword="true"/>
		/// and <see cref="RestrictAssignableAccessGroups"/> is <see langword="true"/>
		/// </summary>
		public IEnumerable<Guid> AssignableAccessGroups {
			get {
				if( this.m_AssignableAccessGroups == null ) {
					this.m_AssignableAccessGroups = new List<Guid>();
				}
				return this.m_AssignableAccessGroups;
			}
			set {
				if( value == null ) {
					this.m_AssignableAccessGroups = null;
					return;
				}
				this.m_AssignableAccessGroups = new List<Guid>( value );
			}
		}

		/// <summary>
		/// Assigns default property values.
		/// </summary>
		public void InitDefault() {
			// SkipConstructor means protobuf deserialization does not run this; fields absent from
			// the stream keep their CLR defaults (false, null).
			InitMaxAccessRights();
		}

		private static List<Guid> CreateCopyIfNotNull( List<Guid> list ) {
			if( list == null ) {
				return null;
			}

			return new List<Guid>( list );
		}

		/// <summary>
		/// Copies all properties from the given instance.
		/// </summary>
		/// <param name="other">An instance to copy the properties from.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="other"/> is <see langword="null"/>.</exception>
		public void CopyFrom( UserAdminRights other ) {
			if( other == null ) {
				throw new ArgumentNullException( "other" );
			}

			this.m_FullAdminRights = other.m_FullAdminRights;
			this.m_ManagePolicies = other.m_ManagePolicies;
			this.m_ManageAccessGroups = other.m_ManageAccessGroups;
			this.m_ManageRoles = other.m_ManageRoles;
			this.m_CreateUsers = other.m_CreateUsers;
			this.m_CloneUsers = other.m_CloneUsers;
			this.m_ModifyUsers = other.m_ModifyUsers;
			this.m_ResetUserPasswords = other.m_ResetUserPasswords;
			this.m_DeleteUsers = other.m_DeleteUsers;
			this.m_AssignAccessGroups = other.m_AssignAccessGroups;
			this.m_AssignRoles = other.m_AssignRoles;

			this.m_RestrictCloneableUsers = other.m_RestrictCloneableUsers;
			// Lists are copied so the two instances never share a mutable list.
			this.m_CloneableUsers = CreateCopyIfNotNull( other.m_CloneableUsers );

			this.m_RestrictAssignableRoles = other.m_RestrictAssignableRoles;
			this.m_AssignableRoles = CreateCopyIfNotNull( other.m_AssignableRoles );

			this.m_RestrictAssignableAccessGroups = other.m_RestrictAssignableAccessGroups;
			this.m_AssignableAccessGroups = CreateCopyIfNotNull( other.m_AssignableAccessGroups );
		}

		/// <summary>
		/// Provides the hash code value for this instance.
		/// </summary>
		/// <returns>
		/// A 32-bit signed integer hash code.
		/// </returns>
		public override int GetHashCode() {
			// Each flag maps to its own bit, set when the flag is false; with all eleven flags
			// true this part is 0, with all false it is 2047.
			var result = ( this.m_FullAdminRights ? 0 : 1 )
				| ( this.m_ManagePolicies ? 0 : 2 )
				| ( this.m_ManageAccessGroups ? 0 : 4 )
				| ( this.m_ManageRoles ? 0 : 8 )
				| ( this.m_CreateUsers ? 0 : 16 )
				| ( this.m_CloneUsers ? 0 : 32 )
				| ( this.m_ModifyUsers ? 0 : 64 )
				| ( this.m_ResetUserPasswords ? 0 : 128 )
				| ( this.m_DeleteUsers ? 0 : 256 )
				| ( this.m_AssignAccessGroups ? 0 : 512 )
				| ( this.m_AssignRoles ? 0 : 1024 );

			// XOR of the per-list hashes keeps the result independent of GUID order, matching
			// SameGuids, which ignores order.
			result ^= HashCodeFrom( this.m_RestrictCloneableUsers, this.m_CloneableUsers );
			result ^= HashCodeFrom( this.m_RestrictAssignableAccessGroups, this.m_AssignableAccessGroups );
			result ^= HashCodeFrom( this.m_RestrictAssignableRoles, this.m_AssignableRoles );
			return result;
		}

		private static int HashCodeFrom( bool restrictFlag, IEnumerable<Guid> list ) {
			// Null and empty lists hash the same, matching SameGuids, which counts both as zero
			// items.
			var result = restrictFlag ? 0 : 1;
			if( list != null ) {
				foreach( var item in list ) {
					// A GUID that appears twice cancels itself out; equal objects still hash
					// equally because that only adds collisions.
					result ^= item.GetHashCode();
				}
			}
			return result;
		}

		/// <summary>
		/// Collapses duplicates; only key presence matters, the value 1 is a placeholder.
		/// </summary>
		private static Dictionary<Guid, int> ToDict( IEnumerable<Guid> list ) {
			var result = new Dictionary<Guid, int>();
			if( list != null ) {
				foreach( var item in list ) {
					result[item] = 1;
				}
			}
			return result;
		}

		private static bool SameGuids( List<Guid> list1, List<Guid> list2 ) {
			var count1 = list1 == null ? 0 : list1.Count;
			var count2 = list2 == null ? 0 : list2.Count;

			// Fast exit on raw counts, duplicates included; e.g. [a, a] and [a] differ here even
			// though their distinct sets match.
			if( count1 != count2 ) {
				return false;
			}

			var dict1 = ToDict( list1 );
			var dict2 = ToDict( list2 );

			// Equal raw counts but different distinct counts, e.g. [a, a] against [a, b], are
			// unequal.
			if( dict1.Count != dict2.Count ) {
				return false;
			}

			// With equal distinct counts, every key of one in the other means the two sets are the
			// same, in any order.
			foreach( var value in dict1.Keys ) {
				if( !dict2.ContainsKey( value ) ) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns>
		/// true if the specified object is equal to the current object; otherwise, false.
		/// </returns>
		/// <param name="obj">The object to compare with the current object. </param>
		public override bool Equals( object obj ) {
			var that = obj as UserAdminRights;
			if( that == null ) {
				return false;
			}

			// Every field is compared, including ResetUserPasswords; a new field must be added
			// here and in GetHashCode together.
			if(
				this.m_FullAdminRights != that.m_FullAdminRights
				|| this.m_ManagePolicies != that.m_ManagePolicies
				|| this.m_ManageAccessGroups != that.m_ManageAccessGroups
				|| this.m_ManageRoles != that.m_ManageRoles
				|| this.m_CreateUsers != that.m_CreateUsers
				|| this.m_CloneUsers != that.m_CloneUsers
				|| this.m_ModifyUsers != that.m_ModifyUsers
				|| this.m_ResetUserPasswords != that.m_ResetUserPasswords
				|| this.m_DeleteUsers != that.m_DeleteUsers
				|| this.m_AssignAccessGroups != that.m_AssignAccessGroups
				|| this.m_AssignRoles != that.m_AssignRoles

				|| this.m_RestrictCloneableUsers != that.m_RestrictCloneableUsers
				|| !SameGuids( this.m_CloneableUsers, that.m_CloneableUsers )

				|| this.m_RestrictAssignableAccessGroups != that.m_RestrictAssignableAccessGroups
				|| !SameGuids( this.m_AssignableAccessGroups, that.m_AssignableAccessGroups )

				|| this.m_RestrictAssignableRoles != that.m_RestrictAssignableRoles
				|| !SameGuids( this.m_AssignableRoles, that.m_AssignableRoles )
			) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Assigns administrative aspect values which specify no granted administrative rights.
		/// </summary>
		public void InitNoAccessRights() {
			this.m_FullAdminRights = false;
			this.m_ManagePolicies = false;
			this.m_ManageAccessGroups = false;
			this.m_ManageRoles = false;
			this.m_CreateUsers = false;
			this.m_CloneUsers = false;
			this.m_ModifyUsers = false;
			this.m_ResetUserPasswords = false;
			this.m_DeleteUsers = false;
			this.m_AssignAccessGroups = false;
			this.m_AssignRoles = false;

			// Restrict is on with a null list, so nothing may be cloned or assigned even if the
			// base flag is later set.
			this.m_RestrictCloneableUsers = true;
			this.m_CloneableUsers = null;

			this.m_RestrictAssignableRoles = true;
			this.m_AssignableRoles = null;

			this.m_RestrictAssignableAccessGroups = true;
			this.m_AssignableAccessGroups = null;
		}

		/// <summary>
		/// Assigns administrative aspect values which specify maximum administrative rights.
		/// </summary>
		public void InitMaxAccessRights() {
			this.m_FullAdminRights = true;
			this.m_ManagePolicies = true;
			this.m_ManageAccessGroups = true;
			this.m_ManageRoles = true;
			this.m_CreateUsers = true;
			this.m_CloneUsers = true;
			this.m_ModifyUsers = true;
			this.m_ResetUserPasswords = true;
			this.m_DeleteUsers = true;
			this.m_AssignAccessGroups = true;
			this.m_AssignRoles = true;

			// Restriction off means the lists are ignored, so they are cleared.
			this.m_RestrictCloneableUsers = false;
			this.m_CloneableUsers = null;

			this.m_RestrictAssignableRoles = false;
			this.m_AssignableRoles = null;

			this.m_RestrictAssignableAccessGroups = false;
			this.m_AssignableAccessGroups = null;
		}

		/// <summary>
		/// Writes itself into the given target.
		/// </summary>
		/// <param name="target">A target to write itself to.</param>
		/// <param name="userObjectNameResolver">A resolver for names of objects saved by <see cref="System.Guid"/>
		/// in this instance. May be <see langword="null"/>.</param>
		public virtual void WriteTo( ICmFormattedSerializationTarget target, IUserObjectNameResolver userObjectNameResolver ) {
			if( userObjectNameResolver == null ) {
				// Without a resolver a default UserObjectNameResolver supplies the names.
				userObjectNameResolver = new UserObjectNameResolver();
			}

			target.WriteYesNo( "AllowAllUserManagementOperations", FullAdminRights );
			target.WriteYesNo( "ManageUserDatabasePolicies", ManagePolicies );
			target.WriteYesNo( "ManageAccessGroups", ManageAccessGroups );
			target.WriteYesNo( "ManageRoles", ManageRoles );

			target.WriteYesNo( "CreateUsers", CreateUsers );
			target.WriteYesNo( "CloneUsers", CloneUsers );
			{
				// The sub-object is always added, even when the list is empty, so the output
				// layout does not depend on the contents.
				var subTarget = target.AddSubObject( "CloneableUsers", typeof( List<UserData> ).Name );

				if( this.m_CloneableUsers != null && this.m_CloneableUsers.Any() ) {
					foreach( var id in this.m_CloneableUsers ) {
						// Each entry is written with the resolved name as its key and an empty
						// value.
						subTarget.WritePropertyNotLocalizable( userObjectNameResolver.GetUserName( id ), String.Empty );
					}
				}
			}

			target.WriteYesNo( "ModifyUsers", ModifyUsers );
			target.WriteYesNo( "ResetUserPasswords", ResetUserPasswords );
			target.WriteYesNo( "DeleteUsers", DeleteUsers );

			target.WriteYesNo( "AssignAccessGroups", AssignAccessGroups );
			{
				var subTarget = target.AddSubObject( "AssignableAccessGroups", typeof( List<AccessGroup> ).Name );

				if( this.m_AssignableAccessGroups != null && this.m_AssignableAccessGroups.Any() ) {
					foreach( var id in this.m_AssignableAccessGroups ) {
						subTarget.WritePropertyNotLocalizable( userObjectNameResolver.GetAccessGroupName( id ), String.Empty );
					}
				}
			}

			target.WriteYesNo( "AssignRoles", AssignRoles );
			{
				var subTarget = target.AddSubObject( "AssignableRoles", typeof( List<Role> ).Name );

				if( this.m_AssignableRoles != null && this.m_AssignableRoles.Any() ) {
					foreach( var id in this.m_AssignableRoles ) {
						subTarget.WritePropertyNotLocalizable( userObjectNameResolver.GetRoleName( id ), String.Empty );
					}
				}
			}
		}

		/// <summary>
		/// Writes itself into the given target.
		/// </summary>
		/// <param name="target">A target to write itself to.</param>
		public virtual void WriteTo( ICmFormattedSerializationTarget target ) {
			this.WriteTo( target, null );
		}
	}
}
