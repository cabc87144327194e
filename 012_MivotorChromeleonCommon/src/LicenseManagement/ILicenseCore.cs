using System;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Internal core that owns the server's MFK license. It is disposable, so the owner must
    /// dispose it to release its resources. LicenseChanged fires after the MFK changes.
    /// </summary>
    internal interface ILicenseCore : IDisposable
    {
        /// <summary>
        /// Occurs when license of the server's <i>MFK</i> changes.
        /// </summary>
        event EventHandler LicenseChanged;

        /// <summary>
        /// Update MFK with the given license string.
        /// </summary>
        /// <param name="licenseInfo">MFK update info</param>
        /// <returns>Update result</returns>
        UpdateResult UpdateLicense(String licenseInfo);

        /// <summary>
        /// Returns information about licenses stored on dongle(s).
        /// </summary>
        DongleLicenseInfo DongleLicenseInfo { get; }
    }
}
