using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    /// <summary>
    /// Provides methods for wcf clients and servers for accessing configuration 
    /// requiring certificates.
    /// </summary>
    /// <typeparam name="T">A service type.</typeparam>
    public interface ITransportSecurityContext<T> where T : class
    {
        /// <summary>
        /// Gets the standard Wcf win binding, provided that certificates are not needed, 
        /// because they are then not supported by any Wcf Binding.
        /// </summary>
        /// <returns>A standard Wcf binding instance.</returns>
        /// <exception cref="InvalidOperationException">If there is a 
        /// certificate version set.</exception> 
        System.ServiceModel.Channels.Binding GetBinding();

        /// <summary>
        /// Gets the adapted end point address with the adapted scheme depending on the 
        /// certificate version.
        /// </summary>
        /// <param name="scheme">Tcp or net.pipe or ws.</param>
        /// <returns>A new endpoint address with possibly adapted tcp or net.pipe.</returns>
        EndpointAddress GetEndPointAddress(string scheme);
        
        /// <summary>
        /// Applies the security certificate to the service's endpoint from the policy, 
        /// if required.
        /// </summary>
        /// <param name="binding">The binding to check for required certificates.</param>
        /// <param name="channelFactory">The channel factory containing
        /// its credentials.</param>
        /// <remarks>If there is no certificate policy installed this method returns without
        /// applying a certificate to the end point.</remarks>
        void ApplyCertificateIfRequired(System.ServiceModel.Channels.Binding binding, ChannelFactory<T> channelFactory);
        /// <summary>
        /// Applies the security certificate to the service's endpoint from the policy, 
        /// if required.
        /// </summary>
        /// <param name="binding">The binding to check for required certificates.</param>
        /// <param name="clientBase">The client containing its credentials.
        /// </param>
        /// <remarks>If there is no certificate policy installed this method returns without
        /// applying a certificate to the end point.</remarks>
        void ApplyCertificateIfRequired(System.ServiceModel.Channels.Binding binding, ClientBase<T> clientBase);

        /// <summary>
        /// Gets a ServiceHost with its endpoint untampered.
        /// </summary>
        /// <param name="serviceEndpoint">The newly configured service's endpoint.</param>
        /// <returns>A ServiceHost.</returns>
        ServiceHost GetServiceHost(out ServiceEndpoint serviceEndpoint);

        /// <summary>
        /// Creates the service host description or once initialized throws an exception.
        /// </summary>
        /// <param name="name">Local wcf hosts name.</param>
        /// <param name="serviceImplementation">The implemented service.</param>
        /// <returns>
        /// The full service description, potentially including the transport security 
        /// policy's suffix.
        /// </returns>
        string CreateServiceHostDescription(string name, Type serviceImplementation);

        /// <summary>
        /// Determines if the address is of a different host, i.e. can only be satisified
        /// by connecting to a different .NET process.
        /// </summary>
        /// <param name="address">An address as passed to any IWcfHostStarter.</param>
        /// <returns>True if it cannot be satisfied by this .NET process.</returns>
        bool IsContextOfDifferentHost(string address);
    }
}
