/*
 * Client strategy that always requests a certificate binding creator of version V1Compatibility
 * for the configured host name.
 */
using Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts.Strategies
{
    internal sealed class CompatibilityTransportSecurityStrategy : TransportSecurityStrategyBase
    {

        public CompatibilityTransportSecurityStrategy(ITransportSecurityStrategyParameters  strategyParameters) : base(strategyParameters)
        {
        }

        internal override IWcfCertificateAddressBinding GetCertificateAddressBindingCreator()
        {
            return WcfCertificateAddressBindingFactory.Create(StrategyParameters.InternalWcfHostName, TransportSecurityCertificateVersion.V1Compatibility);
        }
    }
}
