/*
 * Holds a serializable snapshot of a license granted by a license server. On top of the serial,
 * expiry, error and mode kept in LicenseInfoBase, it adds the server name, the server version and
 * three feature sets: fixed, floating, and the two combined. Name and feature sets are serialized
 * through CmDataMember attributes, and FeatureSet is registered as a known type. The server
 * version goes through the ICmSerializable ReadFrom and WriteTo pair as a string. Equals and
 * GetHashCode extend the base comparison with these members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
	[CmDataContract( KnownTypes = "GetKnownTypes" )]
	public class LicenseInfo
		: LicenseInfoBase, ILicenseInfo, ICmSerializable
	{
		#region GetKnownTypes

		private static List<Type> s_KnownTypeList;

		/// <summary>
		/// The list is created on first request and reused afterwards.
		/// </summary>
		private static IEnumerable<Type> GetKnownTypes()
		{
			return s_KnownTypeList ?? (s_KnownTypeList = new List<Type> {typeof (FeatureSet)});
		}

		#endregion

		#region Constructor

		public LicenseInfo()
		{
			m_LicenseServer = string.Empty;
			m_GrantedFloatingLicense = new FeatureSet();
			m_GrantedFixedLicense = new FeatureSet();
			m_GrantedLicense = new FeatureSet();
		}

		public LicenseInfo(
			string serverName,
			long serialNumber,
			DateTimeOffset? expirationDate,
			LicenseError licenseError,
			LicenseMode mode,
			LicenseFlagAssignments fixedFeatures,
			LicenseFlagAssignments floatingFeatures,
			Version serverVersion)
			: base( serialNumber, expirationDate, licenseError, mode )
		{
			m_LicenseServer = serverName;
			m_GrantedFixedLicense = new FeatureSet( fixedFeatures );
			m_GrantedFloatingLicense = new FeatureSet( floatingFeatures );
			// GrantedLicense is built from both the fixed and the floating assignments, so it is
			// the union the caller checks against.
			m_GrantedLicense = new FeatureSet( fixedFeatures, floatingFeatures );
			m_LicenseServerVersion = serverVersion;
		}

		public LicenseInfo(
			string serverName,
			long serialNumber,
			DateTimeOffset? expirationDate,
			LicenseError licenseError,
			LicenseMode mode,
			Version serverVersion)
			: base( serialNumber, expirationDate, licenseError, mode )
		{
			m_LicenseServer = serverName;
			m_GrantedFloatingLicense = new FeatureSet();
			m_GrantedFixedLicense = new FeatureSet();
			m_GrantedLicense = new FeatureSet();
			m_LicenseServerVersion = serverVersion.Clone() as Version;
		}

		//Copy constructor
		internal LicenseInfo(ILicenseInfo other)
		{
			// Copies through the property setters and builds new FeatureSet instances, so the copy
			// does not share feature sets with the source.
			LicenseServer = other.LicenseServer;
			LicenseServerVersion = other.LicenseServerVersion.Clone() as Version;
			SerialNumber = other.SerialNumber;
			ExpirationDate = other.ExpirationDate;
			LicenseError = other.LicenseError;
			Mode = other.Mode;

			m_GrantedLicense = new FeatureSet(other.GrantedLicense);
			m_GrantedFixedLicense = new FeatureSet(other.GrantedFixedLicense);
			m_GrantedFloatingLicense = new FeatureSet(other.GrantedFloatingLicense);
		}

		internal LicenseInfo(string serverName, LicenseError licenseError, LicenseMode mode, Version serverVersion)
			: base( licenseError, mode )
		{
			m_LicenseServer = serverName;
			m_GrantedLicense = new FeatureSet();
			m_GrantedFloatingLicense = new FeatureSet();
			m_GrantedFixedLicense = new FeatureSet();
			m_LicenseServerVersion = serverVersion.Clone() as Version;
		}

		#endregion

		#region GetHashCode

		public override int GetHashCode()
		{
			// XORs the same members that Equals compares, so equal instances produce equal hashes.
			return base.GetHashCode() ^
			       GrantedLicense.GetHashCode() ^
			       LicenseServer.GetHashCode() ^
			       GrantedFixedLicense.GetHashCode() ^
			       GrantedFloatingLicense.GetHashCode() ^
			       LicenseServerVersion.GetHashCode();
		}

		#endregion

		#region Equals

		public override bool Equals(object obj)
		{
			// Note: We assume that all other ILicenseInfo implementations are also serializable classes and derived from LicenseInfoBase
			if (!base.Equals(obj))
			{
				return false;
			}

			var other = obj as ILicenseInfo;
			if (other == null)
			{
				return false;
			}

			// The reference shortcut runs only after base.Equals and the cast, so base fields are
			// always compared first.
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			if (!other.GrantedLicense.Equals(GrantedLicense) ||
			    !other.GrantedFloatingLicense.Equals(GrantedFloatingLicense) ||
			    !other.GrantedFixedLicense.Equals(GrantedFixedLicense) ||
			    !other.LicenseServer.Equals(LicenseServer) ||
			    !other.LicenseServerVersion.Equals(LicenseServerVersion))
			{
				return false;
			}

			return true;
		}

		#endregion

		#region Member variables

		[CmDataMember( MemberName = "LicenseServer" )] private string m_LicenseServer = string.Empty;

		/// <summary>
		/// This field has no CmDataMember attribute; ReadFrom and WriteTo handle it instead. The
		/// default new Version() is 0.0.
		/// </summary>
		private Version m_LicenseServerVersion = new Version();

		[CmDataMember( MemberName = "GrantedFloatingLicense" )] private readonly IFeatureSet m_GrantedFloatingLicense;

		[CmDataMember( MemberName = "GrantedFixedLicense" )] private readonly IFeatureSet m_GrantedFixedLicense;

		[CmDataMember( MemberName = "GrantedLicense" )] private readonly IFeatureSet m_GrantedLicense;

		#endregion

		#region Properties

		public string LicenseServer
		{
			get { return m_LicenseServer; }
			internal set { m_LicenseServer = value; }
		}

		public Version LicenseServerVersion
		{
			get { return m_LicenseServerVersion; }
			internal set { m_LicenseServerVersion = value; }
		}

		public IFeatureSet GrantedLicense
		{
			get { return m_GrantedLicense; }
		}

		public IFeatureSet GrantedFixedLicense
		{
			get { return m_GrantedFixedLicense; }
		}

		public IFeatureSet GrantedFloatingLicense
		{
			get { return m_GrantedFloatingLicense; }
		}

		#endregion

		#region LicenseServerVersion

		private const string LicenseServerVersionId = "LicenseServerVersion";

		/// <summary>
		/// If the source has no version entry (the false argument makes it optional), the current
		/// value is kept. Otherwise the string is parsed, for example "2.1.0" becomes Version
		/// 2.1.0.
		/// </summary>
		public void ReadFrom(ICmSerializationSource source)
		{
			string tmp;
			if (source.ReadString( LicenseServerVersionId, out tmp, false ))
			{
				// Backwards compatibility: If the property isn't set the default version is kept
				m_LicenseServerVersion = new Version( tmp );
			}
		}

		#endregion

		public void WriteTo(ICmSerializationTarget target)
		{
			// A null version writes no entry at all; a reader then keeps its default.
			if (m_LicenseServerVersion != null)
			{
				// Backwards compatibility: If the property isn't set don't write the version
				target.WriteString( LicenseServerVersionId, m_LicenseServerVersion.ToString() );
			}
		}
	}
}
