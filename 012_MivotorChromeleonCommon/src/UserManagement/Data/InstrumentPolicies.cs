/*
 * Holds three audit-trail policies (archive flag, archive location and persist time) and converts
 * them to and from a PoliciesSet through GlobalPolicies. The copy constructor shares the Uri and
 * TimeRange references, while CreateDeepCopy builds new instances of both. A null persist time
 * reads as Unlimited through its property, and DeleteAuditTrails reads the stored field.
 */
using System;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data {
	/// <summary>
	/// Reprnsents policies obtained from data source (instrument/workstation)
	/// </summary>
	/// <remarks>
	/// <para>
	/// DESIGN NOTE: This type may contain only those policies which user with
	/// current roles can see and edit.
	/// </para>
	/// </remarks>
	[CmDataContract]
	public class InstrumentPolicies {
		[CmDataMember(MemberName = "ArchiveAuditTrails")]
		private bool m_ArchiveAuditTrails = false;

		[CmDataMember(MemberName = "ArchiveAuditTrailsLocation")]
		private Uri m_ArchiveAuditTrailsLocation = null;

		[CmDataMember(MemberName = "AuditTrailPersistTime")]
		private TimeRange m_AuditTrailPersistTime = null;

		/// <summary>
		/// The cast selects the copy-constructor overload, because a bare null would be ambiguous
		/// with the PoliciesSet overload; the null path leaves every field at its default.
		/// </summary>
		public InstrumentPolicies() : this( (InstrumentPolicies) null ) {
		}

		public InstrumentPolicies( InstrumentPolicies other ) {
			if( other == null ) {
				return;
			}
			this.m_ArchiveAuditTrails = other.m_ArchiveAuditTrails;
			this.m_ArchiveAuditTrailsLocation = other.m_ArchiveAuditTrailsLocation;
			this.m_AuditTrailPersistTime = other.m_AuditTrailPersistTime;
		}

		public InstrumentPolicies( PoliciesSet policies ) {
			var gp = new GlobalPolicies( policies );
			this.m_ArchiveAuditTrails = gp.ArchiveAuditTrails;
			this.m_ArchiveAuditTrailsLocation = gp.ArchiveAuditTrailsLocation;
			this.m_AuditTrailPersistTime = gp.AuditTrailPersistTime;
		}

		public bool ArchiveAuditTrails {
			get {
				return this.m_ArchiveAuditTrails;
			}
			set {
				this.m_ArchiveAuditTrails = value;
			}
		}

		public Uri ArchiveAuditTrailsLocation {
			get {
				return this.m_ArchiveAuditTrailsLocation;
			}
			set {
				this.m_ArchiveAuditTrailsLocation = value;
			}
		}

		/// <summary>
		/// When no range is set, the first read stores a new Unlimited range, so calling this
		/// getter changes the field that DeleteAuditTrails and ToPoliciesSet read.
		/// </summary>
		public TimeRange AuditTrailPersistTime {
			get {
				if( this.m_AuditTrailPersistTime == null ) {
					this.m_AuditTrailPersistTime = new TimeRange( TimeRangeType.Unlimited );
				}
				return this.m_AuditTrailPersistTime;
			}
			set {
				this.m_AuditTrailPersistTime = value;
			}
		}

		/// <summary>
		/// True only when a range is set and its type is neither Unlimited nor UnknownEnumValue; an
		/// unset range gives false without creating one.
		/// </summary>
		public bool DeleteAuditTrails {
			get {
				if( this.m_AuditTrailPersistTime == null ) {
					return false;
				}
				//should be redundant, but let us to be sure
				if( this.m_AuditTrailPersistTime.Type == TimeRangeType.Unlimited ) {
					return false;
				}
				if( this.m_AuditTrailPersistTime.Type == TimeRangeType.UnknownEnumValue ) {
					return false;
				}
				return true;
			}
		}

		public InstrumentPolicies CreateDeepCopy() {
			var result = new InstrumentPolicies();
			result.m_ArchiveAuditTrails = this.m_ArchiveAuditTrails;
			if( this.m_ArchiveAuditTrailsLocation != null ) {
				// The Uri is rebuilt from its string form so the copy does not share the instance.
				result.m_ArchiveAuditTrailsLocation = new Uri( this.m_ArchiveAuditTrailsLocation.ToString() );
			}
			if( this.m_AuditTrailPersistTime != null ) {
				result.m_AuditTrailPersistTime = new TimeRange( this.m_AuditTrailPersistTime );
			}
			return result;
		}

		/// <summary>
		/// Passes the raw field, so an unset persist time that was never read goes over as null,
		/// not Unlimited.
		/// </summary>
		public PoliciesSet ToPoliciesSet() {
			return new GlobalPolicies() {
				ArchiveAuditTrails = this.m_ArchiveAuditTrails,
				ArchiveAuditTrailsLocation = this.m_ArchiveAuditTrailsLocation,
				AuditTrailPersistTime = this.m_AuditTrailPersistTime
			}.PoliciesSet;
		}
	}
}
