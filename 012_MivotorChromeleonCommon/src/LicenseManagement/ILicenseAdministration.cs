using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Provides management of the license server and its configuration as well as of
    /// user-specific license configurations.
    /// </summary>
    public interface ILicenseAdministration : IDisposable
    {
        /// <summary>
        /// Sets the license configurations for given user(s).
        /// </summary>
        /// <param name="entries">Entries</param>
        /// <returns>Information on errors that occurred when processing the entries; <b>null</b> if the set succeeded</returns>
        LicenseConfigurationError SetLicenseConfiguration(IEnumerable<LicenseConfigurationEntry> entries);

        /// <summary>
        /// Removing the license configuration of the specified users.
        /// </summary>
        /// <param name="entries">User identifications</param>
        /// <returns>Information on errors that occurred when processing the entries; <b>null</b> if the set succeeded</returns>
        LicenseConfigurationError RemoveLicenseConfiguration(IEnumerable<LicenseUserIdentification> entries);

        /// <summary>
        /// Updates the license from content.
        /// </summary>
        /// <param name="licenseFileContent">License file content.</param>
        /// <returns>Update result</returns>
        LicenseUpdateResult UpdateLicense(String licenseFileContent);

        /// <summary>
        /// Changes the server configuration
        /// </summary>
        /// <param name="changes">The changes to be performed</param>
        void ChangeServerConfiguration(LicenseServerConfigurationChange changes);

        /// <summary>
        /// Gets information on license server.
        /// </summary>
        /// <param name="which">Get which one</param>
        /// <returns>Information on license server</returns>
        LicenseManagementInformation GetInformation(LicenseManagementInformationRequest which);

        /// <summary>
        /// Gets license key content.
        /// </summary>
        /// <returns>License key content</returns>
        String GetLicenseFileContent();

        /// <summary>
        /// Returns a diagnostics document of the license server.
        /// </summary>
        /// <returns></returns>
        String GetDiagnostics();
    }
}
