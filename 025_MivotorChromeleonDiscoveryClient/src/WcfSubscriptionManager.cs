/*
 * WCF client proxy for ISubscriptionManager. Every constructor lets ClientBase set up the endpoint
 * from configuration or from its arguments, then calls Initialize, which hands this client and the
 * license certificate to StandardChannelModifier.SetCertificate. UpdateSubscriptions sends a
 * ServiceSubscriptionInfo and GetServices asks about one ServiceType, both passed to the channel
 * unchanged.
 */
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	public class WcfSubscriptionManager : System.ServiceModel.ClientBase<ISubscriptionManager>, ISubscriptionManager
	{
		public WcfSubscriptionManager()
		{
			Initialize();
		}

		public WcfSubscriptionManager( string endpointConfigurationName ) : base( endpointConfigurationName )
		{
			Initialize();
		}

		public WcfSubscriptionManager( string endpointConfigurationName, string remoteAddress ) : base( endpointConfigurationName, remoteAddress )
		{
			Initialize();
		}

		public WcfSubscriptionManager( string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress ) : base( endpointConfigurationName, remoteAddress )
		{
			Initialize();
		}

		public WcfSubscriptionManager( System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress ) : base( binding, remoteAddress )
		{
			Initialize();
		}

		/// <summary>
		/// Called last in each constructor, so the certificate step is done before any member
		/// reaches Channel.
		/// </summary>
		void Initialize()
		{
			StandardChannelModifier.SetCertificate( this, Mivotor.Chromeleon.Common.LicenseManagement.LicenseUtilities.Certificate );
		}

        #region IDiscovery Members

        public void UpdateSubscriptions( ServiceSubscriptionInfo info )
        {
			Channel.UpdateSubscriptions( info );
        }

		/// <summary>
		/// Returns whatever single ServiceConnectionInfo the channel replies with; channel
		/// exceptions propagate to the caller.
		/// </summary>
		public ServiceConnectionInfo GetServices( ServiceType type )
        {
			return Channel.GetServices( type );
        }

        #endregion
    }
}
