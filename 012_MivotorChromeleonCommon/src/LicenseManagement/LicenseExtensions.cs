#region using directives

using System;
using Mivotor.Chromeleon.Common.LicenseManagement.Commands;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common;
using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  /// <summary>
  /// Extension methods for the license data model.
  /// </summary>
  public static class LicenseExtensions
  {
    #region constants

    private const string MajorId = "Major";
    private const string MinorId = "Minor";
    private const string BuildId = "Build";
    private const string RevisionId = "Revision";
   
    #endregion

    #region public methods

    /// <summary>
    /// Reads a product version from <paramref name="source"/>.
    /// </summary>
    /// <param name="source">The source to read from.</param>
    /// <param name="name">Name of version.</param>
    /// <param name="productVersion">Product version read.</param>
    /// <param name="required">true, if the entry must be available; otherwise false.</param>
    /// <returns>True, if data was available and was correctly read; otherwise false.</returns>
    public static bool ReadProductVersion(this ICmSerializationSource source, 
      string name, out Version productVersion, bool required)
    {
      productVersion = null;
      // When the entry is optional and absent, the sub-source is null, the version stays null and
      // the method returns false.
      var subSource = source.GetSubSource(name, required);
      if (subSource != null)
      {
        int major;
        // The return value of each ReadInteger call is ignored, so true is returned once the
        // sub-source exists, whatever these reads report.
        subSource.ReadInteger(MajorId, out major, true);

        int minor;
        subSource.ReadInteger(MinorId, out minor, true);

        int revision;
        // Revision is read before Build to mirror the write order in WriteProductVersion; the two
        // methods must keep the same field names.
        subSource.ReadInteger(RevisionId, out revision, true);

        int build;
        subSource.ReadInteger(BuildId, out build, true);

        // System.Version takes build before revision, so the arguments are reordered from the read
        // order; a stored Major 7, Minor 2, Revision 5, Build 100 becomes 7.2.100.5.
        productVersion = new Version(major, minor, build, revision);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Writes a product version to <paramref name="target"/>.
    /// </summary>
    /// <param name="target">The target to write to.</param>
    /// <param name="name">The name of the version to write.</param>
    /// <param name="productVersion">The version to write.</param>
    public static void WriteProductVersion(this ICmSerializationTarget target, 
      string name, Version productVersion)
    {
      // A null version writes nothing at all, so a later ReadProductVersion with required set to
      // false returns false with a null version.
      if (productVersion != null)
      {
        var subTarget = target.AddSubTarget(name);
        subTarget.WriteInteger(MajorId, productVersion.Major);
        subTarget.WriteInteger(MinorId, productVersion.Minor);
        // Revision is written before Build; ReadProductVersion reads them in the same order.
        subTarget.WriteInteger(RevisionId, productVersion.Revision);
        subTarget.WriteInteger(BuildId, productVersion.Build);
      }
    }

    /// <summary>
    /// Gets localized version of this value.
    /// </summary>
    public static string ToLocalizedString(this FeatureCategory value)
    {
      switch (value)
      {
        case FeatureCategory.ClientFeature:
          return Resources.ClientFeature;
        case FeatureCategory.ServerFeature:
          return Resources.ServerFeature;
        case FeatureCategory.Unknown:
          return Resources.UnknownFeatureCategory;
        // Values without a translation fall back to the enum name, so new enum members still
        // produce text.
        default:
          return value.ToString();
      }
    }

    /// <summary>
    /// Gets localized version of this value.
    /// </summary>
    public static string ToLocalizedString( this ServiceFaultReason value )
    {
      switch ( value )
      {
        case ServiceFaultReason.UnknownError:
          return Resources.UnknownError;
        default:
          return value.ToString();
      }
    }

    /// <summary>
    /// Gets localized version of this value.
    /// </summary>
    public static string ToLocalizedString(this LicenseExceptionType value)
    {
      switch (value)
      {
        case LicenseExceptionType.UnknownError:
          return Resources.UnknownError;
        case LicenseExceptionType.CommunicationException:
          return Resources.LicenseServerUnavailable;
        case LicenseExceptionType.CircularReferenceException:
          return Resources.CircularReferenceException;
        default:
          return value.ToString();
      }
    }

    /// <summary>
    /// Returns an information string based on the value.
    /// </summary>
    public static string ToInfoString( this bool value )
    {
      // True maps to the available text and false to the not available text.
      return value ? Resources.Available : Resources.NotAvailable;
    }

    /// <summary>
    /// Gets localized version of this value.
    /// </summary>
    public static string ToLocalizedString( this LicenseMode value )
    {
      switch ( value )
      {
        case LicenseMode.Standard:
          return Resources.LicenseModeStandard;
        case LicenseMode.Nfp:
          return Resources.LicenseModeNfp;
        case LicenseMode.Demo:
          return Resources.LicenseModeDemo;
        case LicenseMode.DongleGracePeriod:
          return Resources.LicenseModeDongleGracePeriod;
        case LicenseMode.Interim:
          return Resources.LicenseModeIterim;
        case LicenseMode.UnknownEnumValue:
          return Resources.LicenseModeUnknownEnumValue;
        default:
          return value.ToString();
      }
    }

    /// <summary>
    /// Gets localized version of this value.
    /// </summary>
    public static string ToLocalizedString(this LicenseError value)
    {
      switch (value)
      {
        case LicenseError.NoLicenseAvailable:
          return Resources.NoLicenseAvailable;
        case LicenseError.LicenseCorrupted:
          return Resources.LicenseCorrupted;
        case LicenseError.InvalidSerialNumber:
          return Resources.InvalidSerialNumber;
        case LicenseError.InvalidProgramVersion:
          return Resources.InvalidProgramVersion;
        case LicenseError.Expired:
          return Resources.Expired;
        case LicenseError.None:
          return Resources.LicenseErrorNone;
        case LicenseError.LicenseServerUnavailable:
          return Resources.LicenseServerUnavailable;
        case LicenseError.TooManyFixedLicenses:
          return Resources.TooManyFixedLicenses;
        case LicenseError.CircularReference:
          return Resources.CircularReference;
        case LicenseError.ServerVersionNotSupported:
          return Resources.ServerVersionNotSupported;
        case LicenseError.UnknownError:
          return Resources.UnknownError;
        // UnknownEnumValue shares the text of UnknownError.
        case LicenseError.UnknownEnumValue:
          return Resources.UnknownError;
        default:
          return value.ToString();
      }
    }

    /// <summary>
    /// Converts the <see cref="LicenseException"/> to a faulted license information data model.
    /// </summary>
    /// <param name="ex">The exception to convert.</param>
    /// <param name="hostName">Host name to use for the information.</param>
    /// <param name="mode">Mode to use for the information.</param>
    /// <returns>Faulted license information.</returns>
    public static ILicenseInfo ToFaultedLicenseInfo(this LicenseException ex, string hostName, 
      LicenseMode mode)
    {
      // Every exception type, including unlisted ones, maps to a license record stamped with the
      // current product version, so the result is never null.
      ILicenseInfo faultedLicenseInfo = null;

      switch (ex.ExceptionType)
      {
        case LicenseExceptionType.UnknownError:
          faultedLicenseInfo = new LicenseInfo(hostName, LicenseError.UnknownError, mode, 
            LicenseUtilities.CurrentProductVersion);
          break;
        case LicenseExceptionType.CommunicationException:
          faultedLicenseInfo = new LicenseInfo(hostName, LicenseError.LicenseServerUnavailable, mode, 
            LicenseUtilities.CurrentProductVersion);
          break;
        case LicenseExceptionType.CircularReferenceException:
          faultedLicenseInfo = new LicenseInfo(hostName, LicenseError.CircularReference, mode, 
            LicenseUtilities.CurrentProductVersion);
          break;
        default:
          // Exception types without a specific mapping are reported as UnknownError.
          faultedLicenseInfo = new LicenseInfo(hostName, LicenseError.UnknownError, mode, 
            LicenseUtilities.CurrentProductVersion);
          break;
      }

      return faultedLicenseInfo;
    }

    /// <summary>
    /// Gets a localized description for this license error.
    /// </summary>
    /// <param name="value">License error.</param>
    /// <returns>Localized description for the license error.</returns>
    public static string GetLocalizedDescription( this LicenseError value )
    {
      switch ( value )
      {
        case LicenseError.NoLicenseAvailable:
          return Resources.NoLicenseAvailable_Description;
        case LicenseError.LicenseCorrupted:
          return Resources.LicenseCorrupted_Description;
        case LicenseError.InvalidSerialNumber:
          return Resources.InvalidSerialNumber_Description;
        case LicenseError.InvalidProgramVersion:
          return Resources.InvalidProgramVersion_Description;
        case LicenseError.Expired:
          return Resources.Expired_Description;
        case LicenseError.None:
          return Resources.LicenseErrorNone_Description;
        case LicenseError.LicenseServerUnavailable:
          return Resources.LicenseServerUnavailable_Description;
        case LicenseError.TooManyFixedLicenses:
          return Resources.TooManyFixedLicenses_Description;
        case LicenseError.CircularReference:
          return Resources.CircularReference_Description;
        case LicenseError.ServerVersionNotSupported:
          return Resources.ServerVersionNotSupported_Description;
        case LicenseError.UnknownError:
          return Resources.UnknownError_Description;
        // UnknownEnumValue shares the description of UnknownError.
        case LicenseError.UnknownEnumValue:
          return Resources.UnknownError_Description;
        default:
          return value.ToString();
      }
    }

    /// <summary>
    /// Gets a localized description for this update result.
    /// </summary>
    /// <param name="value">Update result.</param>
    /// <returns>Localized description for the update result.</returns>
    internal static string GetLocalizedDescription( this UpdateResult value )
    {
      switch ( value )
      {
        case UpdateResult.Successful:
          return Resources.Succesful_Description;
        // A tampered license is described with the same text as a corrupted license error.
        case UpdateResult.LicenseTampered:
          return Resources.LicenseCorrupted_Description;
        case UpdateResult.DongleNotAvailable:
          return Resources.DongleNotAvailable_Description;
        case UpdateResult.InvalidProgramVersion:
          return Resources.InvalidProgramVersion_Description;
        case UpdateResult.InvalidSerialNumber:
          return Resources.InvalidSerialNumber_Description;
        case UpdateResult.EmptyLicense:
          return Resources.EmptyLicense_Description;
        case UpdateResult.WriteError:
          return Resources.WriteError_Description;
        case UpdateResult.InvalidLicenseData:
          return Resources.InvalidLicenseData_Description;
        case UpdateResult.UnknownError:
          return Resources.UnknownError_Description;
        case UpdateResult.LicenseServerUnavailable:
          return Resources.LicenseServerUnavailable_Description;
        default:
          return value.ToString();
      }
    }

    /// <summary>
    /// Resets all license feature ids to <b>0</b>.
    /// </summary>
    internal static void Reset(this LicenseFlagAssignments value)
    {
      // The ids are copied into a new list first because assigning through the indexer while
      // enumerating LicenseIds directly could change the collection being enumerated.
      foreach (var id in new System.Collections.Generic.List<string>(value.LicenseIds))
        value[id] = 0;
    }

    /// <summary>
    /// String representation of flag assignments.
    /// </summary>
    internal static string PrintAssignments(this LicenseFlagAssignments value)
    {
      var builder = new System.Text.StringBuilder();
    
      // Only the known feature ids are printed, so assignments under other ids do not appear in
      // the output.
      foreach( var license in LicenseFeatures.GetKnownFeatureIds() )
      {
        builder.AppendLine( string.Format( "{0}:\t\t{1}", license, value[license] ) );
      }

      return builder.ToString();
    }

    /// <summary>
    /// Determines whether a <see cref="LicenseUserIdentificationType"/> 
    /// be assigned to a certain <see cref="FeatureCategory"/>.
    /// </summary>
    internal static bool CanBeAssigned( this LicenseUserIdentificationType type, 
      FeatureCategory category )
    {
      // Client features accept users, Windows users and client stations; server features accept
      // only instrument controllers; any other category value throws.
      switch (category)
      {
        case FeatureCategory.ClientFeature:
          if (type == LicenseUserIdentificationType.ChromeleonUser
              || type == LicenseUserIdentificationType.WindowsUser
              || type == LicenseUserIdentificationType.ChromeleonClientStation)
          {
            return true;
          }
          break;
        case FeatureCategory.ServerFeature:
          if (type == LicenseUserIdentificationType.ChromeleonInstrumentController)
          {
            return true;
          }
          break;
        case FeatureCategory.Unknown:
          // The Unknown category never accepts any identification type.
          return false;
        default:
          throw new ArgumentOutOfRangeException("category");
      }

      return false;
    }

    /// <summary>
    /// Determines whether license request between client and server is allowed.
    /// </summary>
    internal static bool IsLicenseRequestAllowed(
      this LicenseServerInformation serverInformation, System.Version clientVersion)
    {
      if (serverInformation == null)
        throw new ArgumentNullException("serverInformation");
      if (clientVersion == null)
        throw new ArgumentNullException("clientVersion");

      System.Version serverVersion;
      // A server version that cannot be parsed is treated as compatible, so requests are never
      // blocked by an unreadable server version.
      if (!LicenseUtilities.TryGetVersion(serverInformation.LicenseServerVersion, out serverVersion))
      {
        // Server doesn't publish proper version, so no check possible.
        return true; 
      }

      return LicenseUtilities.IsLicenseRequestAllowed(serverVersion, clientVersion);
    }

    /// <summary>
    /// Determines whether license request between client and server is allowed.
    /// </summary>
    /// <param name="result">The result.</param>
    /// <param name="clientVersion">The version of the client.</param>
    /// <returns><c>true</c> if license request is allowed; otherwise <c>false</c>.</returns>
    internal static bool IsLicenseRequestValid(
      this RequestLicenseResult result, Version clientVersion)
    {
      if (result == null)
        throw new ArgumentNullException("result");
      if (clientVersion == null)
        throw new ArgumentNullException("clientVersion");

      // Unlike IsLicenseRequestAllowed, the raw server version from the result is passed straight
      // on without parsing or a null check on LicenseInfo.
      return LicenseUtilities.IsLicenseRequestAllowed(
        result.LicenseInfo.LicenseServerVersion, clientVersion);
    }
    #endregion
  }
}
