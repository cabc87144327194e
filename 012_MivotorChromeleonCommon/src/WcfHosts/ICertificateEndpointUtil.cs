using System.Security.Cryptography.X509Certificates;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    /// <summary>
    /// Describes the capabilities of a certificate using binding.
    /// </summary>
    /// <remarks>
    /// Supports getting the certificate and providing the x-ts-x509v1 or x-ts-x509v2 
    /// version of the service.
    /// </remarks>
    interface ICertificateEndpointUtil
    {
        /// <summary>
        /// Gets the certificate to be used during secure wcf connections.
        /// </summary>
        /// <returns>The certificate used during certifiacte secured websocket connections.</returns>
        X509Certificate2 GetX509Certificate2();

        /// <summary>
        /// Gets the service name including the endpoint name.
        /// </summary>
        string GetNameInclSecurityVersion(string serviceName);

        /// <summary>
        /// Gets the adapted address with scheme depending on the transport security policy.
        /// </summary>
        /// <param name="address">The address to connect to.</param>
        /// <returns>The full address including the adapted scheme.</returns>
        string GetAdaptedAddress(string address);
    }
}
