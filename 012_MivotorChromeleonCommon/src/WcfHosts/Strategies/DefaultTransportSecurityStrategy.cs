/*
 * A transport security strategy fixed to the DefaultIEF certificate version. It delegates binding
 * creation to the factory, using the host name carried in its strategy parameters.
 */
#region Using Directives

using Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators;
using Mivotor.Common.Utilities;

#endregion

namespace Mivotor.Chromeleon.Common.WcfHosts.Strategies
{
	internal sealed class DefaultTransportSecurityStrategy : TransportSecurityStrategyBase
	{
		public DefaultTransportSecurityStrategy(ITransportSecurityStrategyParameters strategyParameters)
			: base(strategyParameters)
		{
		}

		internal override IWcfCertificateAddressBinding GetCertificateAddressBindingCreator()
		{
			// The version is hard-coded, so this strategy never produces a Compatible binding,
			// whatever the parameters hold.
			return WcfCertificateAddressBindingFactory.Create(StrategyParameters.InternalWcfHostName,
															  TransportSecurityCertificateVersion.DefaultIEF);
		}
	}
}
