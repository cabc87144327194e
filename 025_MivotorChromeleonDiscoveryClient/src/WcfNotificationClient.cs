/*
 * Sends service change notifications for a host to a remote INotificationClient endpoint over WCF.
 * The constructors choose the endpoint through the matching ClientBase overload, and each calls
 * Initialize, whose body is empty, so no credentials are set beyond what the binding or
 * configuration supplies.
 */
using System.ServiceModel;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Discovery.Interfaces.Security;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// The client for the notification service
	/// </summary>
	public class WcfNotificationClient : ClientBase<INotificationClient>, INotificationClient
	{
        ///<summary>
        ///Default Constructor	
        ///</summary>
        public WcfNotificationClient()
            : base()
        {
            Initialize();
        }

		///<summary>
		///Non-default Constructor	
		///</summary>
		public WcfNotificationClient(string endpointConfigurationName)
			: base(endpointConfigurationName)
		{
			Initialize();
		}

		///<summary>
		///Non-default Constructor	
		///</summary>
		public WcfNotificationClient(string endpointConfigurationName, string remoteAddress)
			: base(endpointConfigurationName, remoteAddress)
		{
			Initialize();
		}

		///<summary>
		///Non-default Constructor	
		///</summary>
		public WcfNotificationClient(string endpointConfigurationName, EndpointAddress remoteAddress)
			: base(endpointConfigurationName, remoteAddress)
		{
			Initialize();
		}

		///<summary>
		///Non-default Constructor	
		///</summary>
		public WcfNotificationClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
			: base(binding, remoteAddress)
		{
			Initialize();
		}

        private void Initialize()
        {
        }

		public void ProcessServiceChanges(string hostName, ServiceConnectionInfo info)
		{
			// The call blocks until the service replies unless the contract marks it one-way, and
			// hostName and info are passed through unchanged.
			Channel.ProcessServiceChanges(hostName, info);
		}
	}
}
