using System;

using Mivotor.Common.Serialization;

using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data {
	/// <summary>
	/// Represents a mount conflict
	/// </summary>
	[CmDataContract]
	[ProtoContract( UseProtoMembersOnly = true, SkipConstructor = true )]
	public class MountConflict {
		/// <summary>
		/// Types of mount conflicts
		/// </summary>
		public enum ConflictType {
			/// <summary>A user or an organizational unit has the same name</summary>
			SameName,

			/// <summary>A user or an organizational unit has forbidden name (restricted from mounting)</summary>
			ForbiddenName,

			/// <summary>A user or an organizational unit has the same id</summary>
			SameId,

			/// <summary>Unrecognized string from data object, provided by outdated or incompatible driver.</summary>
			UnknownEnumValue
		}

		/// <summary>
		/// Types of possibly conflicted objects.
		/// </summary>
		public enum ConflictedObjectType {
			/// <summary>An organizational unit</summary>
			OrgUnit,

			/// <summary>A user</summary>
			User,

			/// <summary>An access gropu</summary>
			AccessGroup,

			/// <summary>A role</summary>
			Role,

			/// <summary>Unrecognized string from data object, provided by outdated or incompatible driver.</summary>
			UnknownEnumValue
		}

		[CmDataMember( MemberName = "ObjectType" )]
		[ProtoMember( 1 )]
		private string m_ObjectType;

		[CmDataMember( MemberName = "ObjectId" )]
		[ProtoMember( 2 )]
		private Guid m_ObjectId;

		[CmDataMember( MemberName = "ObjectName" )]
		[ProtoMember( 3 )]
		private string m_ObjectName;

		[CmDataMember( MemberName = "ConflictType" )]
		[ProtoMember( 4 )]
		private string m_ConflictType;

		/// <summary>
		/// Private and empty; with SkipConstructor protobuf does not call it.
		/// </summary>
		private MountConflict() {
		}

		/// <summary>
		/// Creates a new instance based on supplied information
		/// </summary>
		/// <param name="objectType">Type of the possibly conflicted object</param>
		/// <param name="objectId">Id of the possibly conflicted object</param>
		/// <param name="objectName">Name of the possibly conflicted object</param>
		/// <param name="conflictType">The type of mount conflict</param>
		public MountConflict( ConflictType conflictType, ConflictedObjectType objectType, Guid objectId, string objectName ) {
			// Stored as strings, not enum numbers, so a renamed or reordered enum member does not
			// change stored data.
			this.TypoOfConflict = conflictType;
			this.ObjectType = objectType;
			this.ObjectId = objectId;
			this.ObjectName = objectName;
		}

		/// <summary>
		/// Creates a new mount conflict from supplied information
		/// </summary>
		/// <param name="conflictType">The type of mount conflicty</param>
		/// <param name="unit">An organizational unit that has conflicts</param>
		/// <exception cref="ArgumentNullException">If <paramref name="unit"/> is <see langword="null"/></exception>
		public MountConflict( ConflictType conflictType, OrgUnit unit ) {
			if( unit == null ) {
				throw new ArgumentNullException( "unit" );
			}

			this.TypoOfConflict = conflictType;
			this.ObjectType = ConflictedObjectType.OrgUnit;
			this.ObjectId = unit.Id;
			this.ObjectName = unit.Name;
		}

		/// <summary>
		/// Creates a new instance from supplied information
		/// </summary>
		/// <param name="conflictType">The conflict type</param>
		/// <param name="user">A user that has conflicts</param>
		/// <exception cref="ArgumentNullException">If <paramref name="user"/> is <see langword="null"/></exception>
		public MountConflict( ConflictType conflictType, UserData user ) {
			if( user == null ) {
				throw new ArgumentNullException( "user" );
			}

			this.TypoOfConflict = conflictType;
			this.ObjectType = ConflictedObjectType.User;
			this.ObjectId = user.Id;
			this.ObjectName = user.Name;
		}

		/// <summary>
		/// Creates a new mount conflict from supplied information
		/// </summary>
		/// <param name="conflictType">The conflict type</param>
		/// <param name="role">A role that has conflicts</param>
		/// <exception cref="ArgumentNullException">If <paramref name="role"/> is <see langword="null"/></exception>
		public MountConflict( ConflictType conflictType, Role role ) {
			if( role == null ) {
				throw new ArgumentNullException( "role" );
			}

			this.TypoOfConflict = conflictType;
			this.ObjectType = ConflictedObjectType.Role;
			this.ObjectId = role.Id;
			this.ObjectName = role.Name;
		}

		/// <summary>
		/// Creates a new mount conflict from supplied information
		/// </summary>
		/// <param name="conflictType">The conflict type</param>
		/// <param name="group">An access group that has conflicts</param>
		/// <exception cref="ArgumentNullException">If <paramref name="group"/> is <see langword="null"/></exception>
		public MountConflict( ConflictType conflictType, AccessGroup group ) {
			if( group == null ) {
				throw new ArgumentNullException( "group" );
			}

			this.TypoOfConflict = conflictType;
			this.ObjectType = ConflictedObjectType.AccessGroup;
			this.ObjectId = group.Id;
			this.ObjectName = group.Name;
		}

		/// <summary>
		/// Gets or sets the id of the possibly conflicted object
		/// </summary>
		public Guid ObjectId {
			get {
				return this.m_ObjectId;
			}
			set {
				this.m_ObjectId = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the possibly conflicted object
		/// </summary>
		public string ObjectName {
			get {
				return this.m_ObjectName;
			}
			set {
				this.m_ObjectName = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the possibly conflicted object
		/// </summary>
		public ConflictedObjectType ObjectType {
			get {
				// A null stored value reads back as UnknownEnumValue, the same as an unrecognized
				// string.
				if( this.m_ObjectType == null ) {
					return ConflictedObjectType.UnknownEnumValue;
				}

				// Case-sensitive match; these literals must stay equal to the ones written by the
				// setter.
				switch( this.m_ObjectType ) {
					case "OrgUnit":
						return ConflictedObjectType.OrgUnit;
					case "Role":
						return ConflictedObjectType.Role;
					case "AccessGroup":
						return ConflictedObjectType.AccessGroup;
					case "User":
						return ConflictedObjectType.User;
					default:
						return ConflictedObjectType.UnknownEnumValue;
				}
			}
			set {
				switch( value ) {
					case ConflictedObjectType.OrgUnit:
						this.m_ObjectType = "OrgUnit";
						break;
					case ConflictedObjectType.Role:
						this.m_ObjectType = "Role";
						break;
					case ConflictedObjectType.AccessGroup:
						this.m_ObjectType = "AccessGroup";
						break;
					case ConflictedObjectType.User:
						this.m_ObjectType = "User";
						break;
					default:
						// UnknownEnumValue and any undefined value are stored as null, which reads
						// back as UnknownEnumValue.
						this.m_ObjectType = null;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the type of conflict
		/// </summary>
		public ConflictType TypoOfConflict {
			get {
				// Null means unset or unknown; the setter stores null for any value it does not
				// list.
				if( this.m_ConflictType == null ) {
					return ConflictType.UnknownEnumValue;
				}

				switch( this.m_ConflictType ) {
					case "SameId":
						return ConflictType.SameId;
					case "SameName":
						return ConflictType.SameName;
					case "ForbiddenName":
						return ConflictType.ForbiddenName;
					default:
						return ConflictType.UnknownEnumValue;
				}
			}
			set {
				switch( value ) {
					case ConflictType.SameId:
						this.m_ConflictType = "SameId";
						break;
					case ConflictType.SameName:
						this.m_ConflictType = "SameName";
						break;
					case ConflictType.ForbiddenName:
						this.m_ConflictType = "ForbiddenName";
						break;
					default:
						this.m_ConflictType = null;
						break;
				}
			}
		}

		/// <summary>
		/// Returns string representation of current instance's value.
		/// </summary>
		/// <returns>String representation of current instance's value.</returns>
		public override string ToString() {
			// Null parts print as empty, e.g. "SameName: User=\"Smith\"" or ": =\"\"" when nothing
			// is set. The id is not shown.
			return ( this.m_ConflictType ?? String.Empty )
				+ ": "
				+ ( this.m_ObjectType ?? String.Empty )
				+ "=\""
				+ ( this.m_ObjectName ?? String.Empty )
				+ "\""
				;
		}

		/// <summary>
		/// Calculates a hash code.
		/// </summary>
		/// <returns>A hash code for the current object.</returns>
		public override int GetHashCode() {
			// ObjectName is left out of the hash although Equals compares it; equal objects still
			// hash alike.
			var hc1 = this.m_ConflictType == null ? 0 : this.m_ConflictType.GetHashCode();
			var hc2 = this.m_ObjectId.GetHashCode();
			var hc3 = this.m_ObjectType == null ? 0 : this.m_ObjectType.GetHashCode();
			return hc1 ^ hc2 ^ hc3;
		}

		/// <summary>
		/// Default implementation of equality comparison.
		/// </summary>
		/// <param name="obj">An object to compare to.</param>
		/// <returns>true if current object and the given object are equal, and
		/// false otherwise.</returns>
		public override bool Equals( object obj ) {
			var that = obj as MountConflict;
			if( that == null ) {
				return false;
			}
			// Compares the stored strings, so two unknown values stored as null are equal to each
			// other.
			return  this.m_ConflictType == that.m_ConflictType
				&&  this.m_ObjectType == that.m_ObjectType
				&&  this.m_ObjectId == that.m_ObjectId
				&&  this.m_ObjectName == that.m_ObjectName;
		}
	}
}
