using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    /// <summary>
    /// Factory for new certificate policies.
    /// At infrastructure level (such as TransportSecurityUtil) it queries the registry.
    /// Supports fake implementations with fixed certificate version.
    /// It can be completely faked for System Tests.
    /// </summary>
    public interface ITransportSecurityStrategyFactory
    {
        /// <summary>
        /// Creates a new server strategy.
        /// </summary>
        ServerTransportSecurityStrategy CreateServerStrategy(
            IServerTransportSecurityStrategyParameters strategyParameters);
        
        /// <summary>
        /// Creates a new client strategy.
        /// </summary>
        TransportSecurityStrategy CreateClientStrategy(
            ITransportSecurityStrategyParameters strategyParameters);

        /// <summary>
        /// Provides a means of setting the policy for legacy Dbs/DataService/TxpService
        /// to true WS transport security so that the local address fits in to the client Url.
        /// </summary>
        TransportSecurityCertificateVersion GetLocalDataVaultServerTransportSecurityPolicy();
    }
}
