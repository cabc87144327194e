using System;
using System.ServiceModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    /// <summary>
    /// Parameter bag for ServerTransportSecurityStrategy
    /// </summary>
    public interface IServerTransportSecurityStrategyParameters : ITransportSecurityStrategyParameters
    {
        /// <summary>
        /// Gets the type of the service implementation.
        /// </summary>        
        Type ServiceImplType { get; }
        /// <summary>
        /// Gets the security policy version of the server certificate.
        /// </summary>
        TransportSecurityCertificateVersion ServerCertVersion { get; }        
    }
}
