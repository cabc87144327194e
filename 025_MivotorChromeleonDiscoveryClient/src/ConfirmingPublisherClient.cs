/*
 * WCF client proxy for IConfirmingPublisher. Each constructor lets ClientBase resolve the binding
 * and endpoint, from configuration or from its arguments, and then calls Initialize, which passes
 * this client and the license certificate to StandardChannelModifier.SetCertificate. Publish and
 * Unpublish hand the connection info to the channel and return its boolean reply unchanged.
 */
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	public class ConfirmingPublisherClient : System.ServiceModel.ClientBase<IConfirmingPublisher>, IConfirmingPublisher
	{
		public ConfirmingPublisherClient()
		{
			Initialize();
		}

		public ConfirmingPublisherClient( string endpointConfigurationName ) : base( endpointConfigurationName )
		{
			Initialize();
		}

		public ConfirmingPublisherClient( string endpointConfigurationName, string remoteAddress ) : base( endpointConfigurationName, remoteAddress )
		{
			Initialize();
		}

		public ConfirmingPublisherClient( string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress ) : base( endpointConfigurationName, remoteAddress )
		{
			Initialize();
		}

		public ConfirmingPublisherClient( System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress ) : base( binding, remoteAddress )
		{
			Initialize();
		}

		/// <summary>
		/// Runs at the end of every constructor, after the base has built the endpoint, so the
		/// certificate step comes before any member touches Channel.
		/// </summary>
		void Initialize()
		{
			StandardChannelModifier.SetCertificate( this, Mivotor.Chromeleon.Common.LicenseManagement.LicenseUtilities.Certificate );
		}

		#region IConfirmingPublisher Members

		/// <summary>
		/// Blocking call; channel faults reach the caller as exceptions, not as false.
		/// </summary>
		public bool Publish( ServiceConnectionInfo connectionInfo )
        {
			return Channel.Publish( connectionInfo );
        }

		public bool Unpublish( ServiceConnectionInfo connectionInfo )
        {
			return Channel.Unpublish( connectionInfo );
        }

        #endregion
    }
}
