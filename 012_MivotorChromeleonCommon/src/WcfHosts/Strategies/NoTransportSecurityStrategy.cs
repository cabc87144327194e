using Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators;

namespace Mivotor.Chromeleon.Common.WcfHosts.Strategies
{
    /// <summary>
    /// The legacy strategy is used for cases where certificates cannot be used. the typice
    /// case is when the pipes are created so neither certificates nor address can be evaluated.
    /// the client needs a special preparation so that the correct address and name exists as result.
    /// </summary>
    internal sealed class NoTransportSecurityStrategy : TransportSecurityStrategyBase
    {

        /// <summary>
        /// For hosts that use no certificate; the binding comes from WcfAddressBindingFactory.
        /// </summary>
        public NoTransportSecurityStrategy(ITransportSecurityStrategyParameters strategyParameters) : base(strategyParameters)
        {
        }

        internal override IWcfCertificateAddressBinding GetCertificateAddressBindingCreator()
        {
           // Throws for the Txp hosts and for unknown host names.
           return WcfAddressBindingFactory.Create(StrategyParameters.InternalWcfHostName);
        }
    }

}
