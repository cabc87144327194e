/*
 * Gives a scheduler client two helpers for setting up a WCF connection.
 * GetTransportSecurityStrategy wraps the result URI's string in SchedulerTransportSecurityInput
 * and asks the strategy factory for the client-side strategy. CreateEndpointAddress builds the
 * target address and attaches an X.509 certificate identity only when the scheme is net.tcp. The
 * two methods are independent and keep no state.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    using System;
    using System.ServiceModel;

    using Mivotor.Chromeleon.Common.WcfHosts;
    using Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators;

    /// <summary>
    /// This is the definition of the scheduler access util class
    /// </summary>
    public class SchedulerAccessUtil
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the SchedulerAccessUtil class
        /// </summary>
        public SchedulerAccessUtil()
        {
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Get the transport security strategy. This method we used in workstation
        /// </summary>
        /// <param name="resultUri">PutResult uri</param>
        /// <returns>The return value is the transport security strategy object used for creating secure binding of the client</returns>
        internal static TransportSecurityStrategy GetTransportSecurityStrategy(Uri resultUri)
        {
            // The URI is passed in its string form; a null resultUri throws NullReferenceException
            // here.
            ITransportSecurityStrategyParameters clientParameters = new SchedulerTransportSecurityInput(resultUri.ToString());
            ITransportSecurityStrategyFactory factory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
            // The factory chooses the concrete client strategy from the parameters built above.
            TransportSecurityStrategy clientStrategy = factory.CreateClientStrategy(clientParameters);
            return clientStrategy;
        }

        /// <summary>
        /// Create the destination endpoint address for the publisher service.
        /// </summary>
        /// <param name="binder">IWcfCertificateAddressBinding instance available on the client</param>
        /// <param name="address">The address of the publisher.</param>
        /// <returns>EndpointAddress instance representing the destination service endpoint</returns>
        internal static EndpointAddress CreateEndpointAddress(IWcfCertificateAddressBinding binder, Uri address)
        {
            EndpointAddress retEA;
            if (Uri.UriSchemeNetTcp == address.Scheme)
            {
                // With this identity set, WCF checks the service's credentials against the
                // binder's certificate when it connects.
                retEA = new EndpointAddress(address, EndpointIdentity.CreateX509CertificateIdentity(binder.GetX509Certificate2()));
            }
            else
            {
                retEA = new EndpointAddress(address);
            }
            return retEA;
        }
        #endregion
    }
}
