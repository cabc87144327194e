using System;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// A read-only client license information object containing information and error status.
    /// </summary>
    public interface ILicenseInfo
    {
        /// <summary>
        /// Address of the server that is providing that license of the client
        /// </summary>
        String LicenseServer { get; }

        /// <summary>
        /// Serial number describing the license version.
        /// </summary>
        long SerialNumber { get; }

        /// <summary>
        /// Actual license mode
        /// </summary>
        LicenseMode Mode { get; }

        /// <summary>
        /// Error state
        /// </summary>
        LicenseError LicenseError { get; }

        /// <summary>
        /// Expiration date of the license
        /// </summary>
        /// <remarks><b>Null</b> means no limit.</remarks>
        Nullable<DateTimeOffset> ExpirationDate { get; }

        /// <summary>
        /// Determines whether the license can expire.
        /// </summary>
        /// <remarks>A license is able to expire when <see cref="ExpirationDate" /> is set.</remarks>
        bool CanExpire { get; }

        /// <summary>
        /// Whether the license is expired
        /// </summary>
        bool Expired { get; }

        /// <summary>
        /// Requested licenses in total
        /// </summary>
        IFeatureSet GrantedLicense { get; }

        /// <summary>
        /// Gets the floating license.
        /// </summary>
        IFeatureSet GrantedFloatingLicense { get; }

        /// <summary>
        /// Gets the fixed license.
        /// </summary>
        IFeatureSet GrantedFixedLicense { get; }

        /// <summary>
        /// Version of license server running
        /// </summary>
        Version LicenseServerVersion { get; }
    }
}
