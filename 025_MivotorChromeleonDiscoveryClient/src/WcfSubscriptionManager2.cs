/*
 * WCF client proxy for ISubscriptionManager2. Each constructor lets ClientBase build the endpoint
 * from configuration or from its arguments, then Initialize hands this client and the license
 * certificate to StandardChannelModifier.SetCertificate. UpdateSubscriptions sends a plain
 * ServiceInfo and GetServices asks about one ServiceType; both are passed to the channel
 * unchanged.
 */
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	public class WcfSubscriptionManager2 : System.ServiceModel.ClientBase<ISubscriptionManager2>, ISubscriptionManager2
	{
		public WcfSubscriptionManager2()
		{
			Initialize();
		}

		public WcfSubscriptionManager2( string endpointConfigurationName ) : base( endpointConfigurationName )
		{
			Initialize();
		}

		public WcfSubscriptionManager2( string endpointConfigurationName, string remoteAddress ) : base( endpointConfigurationName, remoteAddress )
		{
			Initialize();
		}

		public WcfSubscriptionManager2( string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress ) : base( endpointConfigurationName, remoteAddress )
		{
			Initialize();
		}

		public WcfSubscriptionManager2( System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress ) : base( binding, remoteAddress )
		{
			Initialize();
		}

		/// <summary>
		/// Runs at the end of every constructor, so the certificate step precedes the first use of
		/// Channel.
		/// </summary>
		void Initialize()
		{
			StandardChannelModifier.SetCertificate( this, Mivotor.Chromeleon.Common.LicenseManagement.LicenseUtilities.Certificate );
		}

        #region IDiscovery2 Members

        public void UpdateSubscriptions( ServiceInfo info )
        {
			Channel.UpdateSubscriptions( info );
        }

        /// <summary>
        /// Blocking call that returns the channel's ServiceConnectionInfo as is; communication
        /// exceptions reach the caller.
        /// </summary>
        public ServiceConnectionInfo GetServices( ServiceType type )
        {
			return Channel.GetServices( type );
        }

        #endregion
    }
}
