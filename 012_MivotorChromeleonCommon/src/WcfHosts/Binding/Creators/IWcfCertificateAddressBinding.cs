using System.ServiceModel.Channels;

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
    /// <summary>
    /// Describes the capabilities of a certificate using binding.
    /// </summary>
    /// <remarks>
    /// If a service indicates to use 
    /// certificate this interface provides the services for doing so.
    /// Supports getting the certificate and providing the x-ts-x509v1 or x-ts-x509v2 
    /// version of the service.
    /// </remarks>
    interface IWcfCertificateAddressBinding : ICertificateEndpointUtil
    {
        /// <summary>
        /// Creates a standard Wcf binding for the given service address.
        /// </summary>
        /// <param name="serviceAddress">The service address to create a binding for.
        /// </param>
        /// <returns>A Standard Wcf binding instance, such as BasicHttpBinding.</returns>
        System.ServiceModel.Channels.Binding GetBinding(string serviceAddress);
    }
}
