using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Common.Serialization;

using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data {
	/// <summary>
	/// Represents a context for mounting an organizational unit, which contains all needed data
	/// (orgUnit, mounting target, choice whether to overwrite objects and a list of conflicts that where found)
	/// to mount an org unit into user database.
	/// </summary>
	[CmDataContract]
	[ProtoContract( UseProtoMembersOnly = true, SkipConstructor = true )]
	public class MountOrgUnitContext {
		[CmDataMember( MemberName = "MountInfo" )]
		[ProtoMember( 1 )]
		private OrgUnitMountInfo m_MountInfo;

		/// <summary>
		/// OverwriteList replaces any list present on deserialization instead of appending to it.
		/// </summary>
		[ProtoMember( 2, OverwriteList = true )]
		[CmDataMember( MemberName = "MountConflicts", KnownType = typeof( MountConflict ) )]
		private List<MountConflict> m_MountConflicts;

		[ProtoMember( 3 )]
		[CmDataMember( MemberName = "ErrorMessage" )]
		private string m_ErrorMessage;

		/// <summary>
		/// Creates a new instance
		/// </summary>
		public MountOrgUnitContext() {
		}

		/// <summary>
		/// Gets or sets the <see cref="OrgUnitMountInfo"/> needed for mounting
		/// </summary>
		public OrgUnitMountInfo MountInfo {
			get {
				return this.m_MountInfo;
			}
			set {
				this.m_MountInfo = value;
			}
		}

		/// <summary>
		/// Gets or sets the conflicts that where found when mounting
		/// </summary>
		public IEnumerable<MountConflict> MountConflicts {
			get {
				// Reading creates an empty list, so a read changes the stored field from null to
				// empty.
				if( this.m_MountConflicts == null ) {
					this.m_MountConflicts = new List<MountConflict>();
				}
				return this.m_MountConflicts;
			}
			set {
				if( value == null ) {
					this.m_MountConflicts = null;
					return;
				}
				// Stores a private copy of the caller's sequence.
				this.m_MountConflicts = new List<MountConflict>( value );
			}
		}

		/// <summary>
		/// A flag indicating if mount conflicts were found or not
		/// </summary>
		public bool HasMountConflicts {
			get {
				// Checks the field directly so this query does not create the list.
				if( this.m_MountConflicts == null ) {
					return false;
				}
				return this.m_MountConflicts.Any();
			}
		}

		/// <summary>
		/// Gets or sets an error message in case mounting failed.
		/// </summary>
		public string ErrorMessage {
			get {
				return this.m_ErrorMessage;
			}
			set {
				this.m_ErrorMessage = value;
			}
		}

		/// <summary>
		/// Gets the name of the org unit to mount. Empty string if there is no mount info or org unit.
		/// </summary>
		public string OrgUnitName {
			get {
				if( this.m_MountInfo == null ) {
					return String.Empty;
				}

				if( this.m_MountInfo.OrgUnit == null ) {
					return String.Empty;
				}

				// Returns empty rather than null, so callers never need a null check.
				return this.m_MountInfo.OrgUnit.Name ?? String.Empty;
			}
		}

		/// <summary>
		/// Gets the id of the org unit to mount. <see cref="Guid.Empty"/> if there is no mount info or org unit.
		/// </summary>
		public Guid OrgUnitId {
			get {
				if( this.m_MountInfo == null ) {
					return Guid.Empty;
				}

				if( this.m_MountInfo.OrgUnit == null ) {
					return Guid.Empty;
				}

				// Guid.Empty in the other branches is also what a unit with an unset id returns,
				// so the two cannot be told apart.
				return this.m_MountInfo.OrgUnit.Id;
			}
		}
	}
}
