namespace Mivotor.Chromeleon.Common.WcfHosts.Strategies
{

    /// <summary>
    /// This strategy allows that the client can determine for each wcf call
    /// whether a certificate is required or not.
    /// So the usenage of certifiate based wcf calls can be ensured
    /// for each on demand.
    /// </summary>
    /// <remarks>Must be used if the decission about yes or no certificate cannot be decided now.</remarks>
    internal sealed class DefaultServerTransportSecurityStrategy : ServerTransportSecurityStrategy
    {

        /// <summary>
        /// Adds nothing to the base class; certificate use follows the binding creator the client
        /// strategy supplies.
        /// </summary>
        public DefaultServerTransportSecurityStrategy(IServerTransportSecurityStrategyParameters strategyParametersParameter, TransportSecurityStrategy clientTransportSecurityStrategy)
            : base(strategyParametersParameter, clientTransportSecurityStrategy)
        {
        }
    }

}
