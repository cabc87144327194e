using System;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Provides client access to the license server or capable 'license agent'.
    /// </summary>
    public interface ILicenseClient : IDisposable
    {
        /// <summary>
        /// Gets the license server information.
        /// </summary>
        /// <param name="which">Which information</param>
        LicenseManagementInformation GetInformation(LicenseManagementInformationRequest which);

        /// <summary>
        /// Gets the client's license information.
        /// </summary>
        /// <param name="identification">Client identification</param>
        /// <param name="requestedFeatures">Features to be requested</param>
        /// <returns>Respone on client's license request</returns>
        /// <remarks>This method will not request a new license from the server
        /// if there is a valid cached license available for this user. Instead, the
        /// license that is cached will be returned. To explicitly request a license from
        /// the server, use the <see cref="GetLicense(LicenseUserIdentification,IFeatureSet,bool)" /> overload with the
        /// <c>forceUpdate</c> argument set to <c>true</c>.</remarks>
        ILicenseInfo GetLicense(LicenseUserIdentification identification, IFeatureSet requestedFeatures);

        /// <summary>
        /// Gets the client's license information.
        /// </summary>
        /// <param name="id">Client identification</param>
        /// <param name="requestedFeatures">Features to be requested</param>
        /// <param name="forceUpdate">Cause the client to request a license from the server (if
        /// true), or return the cached license for this user (if false)</param>
        /// <returns>Respone on client's license request</returns>
        ILicenseInfo GetLicense(LicenseUserIdentification id, IFeatureSet requestedFeatures, bool forceUpdate);

        /// <summary>
        /// Occurs when license of a client changes
        /// </summary>
        event EventHandler<LicenseChangedEventArgs> LicenseChanged;
    }
}
