/*
 * WCF client proxy for ISubscriptionManager3. Every constructor lets ClientBase set up the
 * endpoint from configuration or from its arguments, then Initialize hands this client and the
 * license certificate to StandardChannelModifier.SetCertificate. UpdateSubscriptions sends a
 * ServiceInfo, and GetServices passes a ServiceType, a DateTimeOffset and an int tag through to
 * the channel.
 */
using System;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	public class WcfSubscriptionManager3 : System.ServiceModel.ClientBase<ISubscriptionManager3>, ISubscriptionManager3
	{
		public WcfSubscriptionManager3()
		{
			Initialize();
		}

		public WcfSubscriptionManager3( string endpointConfigurationName ) : base( endpointConfigurationName )
		{
			Initialize();
		}

		public WcfSubscriptionManager3( string endpointConfigurationName, string remoteAddress ) : base( endpointConfigurationName, remoteAddress )
		{
			Initialize();
		}

		public WcfSubscriptionManager3( string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress ) : base( endpointConfigurationName, remoteAddress )
		{
			Initialize();
		}

		public WcfSubscriptionManager3( System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress ) : base( binding, remoteAddress )
		{
			Initialize();
		}

		/// <summary>
		/// Called last in each constructor, so the certificate step is done before any call reaches
		/// Channel.
		/// </summary>
		void Initialize()
		{
			StandardChannelModifier.SetCertificate( this, Mivotor.Chromeleon.Common.LicenseManagement.LicenseUtilities.Certificate );
		}

		#region IDiscovery3 Members

		public void UpdateSubscriptions( ServiceInfo info )
        {
			Channel.UpdateSubscriptions( info );
        }

		/// <summary>
		/// lastUpdate and tag go to the service exactly as given; nothing is filtered or checked on
		/// this side, and channel exceptions propagate.
		/// </summary>
		public ServiceConnectionInfo GetServices( ServiceType type, DateTimeOffset lastUpdate, int tag )
        {
			return Channel.GetServices( type, lastUpdate, tag );
        }

        #endregion
    }
}
