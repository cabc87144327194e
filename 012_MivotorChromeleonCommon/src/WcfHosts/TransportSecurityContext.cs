/*
 * Turns a TransportSecurityStrategy into ready-to-use WCF pieces for contract T: bindings,
 * endpoint addresses, service hosts and certificate settings on client and host channels. The
 * strategy supplies the original address, the supported schemes and a binding creator. The creator
 * is fetched lazily once and then reused; it adapts the address and produces both the binding and
 * the X509 certificate. Certificates are attached only for net.tcp when the creator is not an
 * address-only binding. Server-side use through GetServiceHost needs a
 * ServerTransportSecurityStrategy, which also names the service implementation type.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text.RegularExpressions;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common.Utilities;
using Uri = System.Uri;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    public class TransportSecurityContext<T>: ITransportSecurityContext<T> where T : class
    {
        private readonly TransportSecurityStrategy m_TransportSecurityStrategy;
        /// <summary>
        /// Filled on first access of the Binding property and reused after that, so every address,
        /// binding and certificate of this context comes from one creator.
        /// </summary>
        private Binding.Creators.IWcfCertificateAddressBinding m_Binding;

        public TransportSecurityContext(TransportSecurityStrategy transportSecurityStrategy)
        {
            if (transportSecurityStrategy == null)
            {
                throw new ArgumentNullException("transportSecurityStrategy");
            }

            m_TransportSecurityStrategy = transportSecurityStrategy;
        }

        public System.ServiceModel.Channels.Binding GetBinding()
        {
            return Binding.GetBinding(CompatibilityAddress);
        }

        public EndpointAddress GetEndPointAddress(string scheme)
	    {
            // An unsupported scheme yields null instead of an exception, so callers must check the
            // result.
            if (!m_TransportSecurityStrategy.IsSupportedScheme(scheme))
            {
                return null;
            }

            EndpointAddress endpointAddress;
            var serverAddress = GetServerAddressAsUri();

            // With a certificate, the endpoint identity carries the creator's X509 certificate, so
            // the client expects the server to present it; otherwise only the URI is used.
            if (CarriesCertificate(scheme))
            {
                var serverCertificate = GetX509Certificate2();
                endpointAddress = new EndpointAddress(serverAddress, EndpointIdentity.CreateX509CertificateIdentity(serverCertificate));
            }
            else
            {
                endpointAddress = new EndpointAddress(serverAddress);
            }

            return endpointAddress;
        }




        public void ApplyCertificateIfRequired(System.ServiceModel.Channels.Binding binding, ChannelFactory<T> channelFactory)
        {
            if (CarriesCertificate(binding.Scheme))
            {

                StandardChannelModifier.SetCertificate(channelFactory, GetX509Certificate2());
            }
        }

        public void ApplyCertificateIfRequired(System.ServiceModel.Channels.Binding binding, ClientBase<T> clientBase)
        {
            if (CarriesCertificate(binding.Scheme))
            {
                StandardChannelModifier.SetCertificate<T>(clientBase, GetX509Certificate2());
            }
        }

        /// <summary>
        /// Certificates go with net.tcp, except for a binding without certificate that runs on
        /// net.tcp in place of a local pipe (on Mono, see MonoLocalRawFileServerTransport).
        /// </summary>
        private bool CarriesCertificate(string scheme)
        {
            // For example, "net.tcp" with a certificate creator gives true; "net.pipe" gives false
            // whatever the creator; and "net.tcp" with a WcfAddressBindingBase creator gives
            // false.
            return scheme == Uri.UriSchemeNetTcp && !(Binding is Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators.WcfAddressBindingBase);
        }

        public ServiceHost GetServiceHost(out ServiceEndpoint serviceEndpoint)
		{
			// Only a ServerTransportSecurityStrategy knows the service implementation type, so any
			// other strategy is rejected with WrongTransportSecurityStratetyTypeException.
			var legacyStrategyParameters = m_TransportSecurityStrategy as ServerTransportSecurityStrategy;

			if (legacyStrategyParameters != null)
			{
				Type serviceImplType = legacyStrategyParameters.GetHostServiceImplType();
				var serviceHost = new ServiceHost(serviceImplType);

				var channelBinding = GetBinding();
				var compatibilityAddress = CompatibilityAddress;

				// The endpoint and the certificate step use the same binding, so that binding's
				// scheme decides whether the host gets a certificate.
				serviceEndpoint = serviceHost.AddServiceEndpoint(typeof(T), channelBinding, compatibilityAddress);
                ApplyCertificateIfRequired(channelBinding, serviceHost);
                return serviceHost;
			}
			else
			{
				throw new WrongTransportSecurityStratetyTypeException(Resources.ErrorWrongTransportSecurityStrategy);
			}

		}

        public string CreateServiceHostDescription(string name, Type serviceImplementation)
        {
            // Every character outside ASCII letters and digits is dropped; for example, name "Raw
            // File-Server 2" with implementation type Foo gives "Foo_RawFileServer2".
            return serviceImplementation.Name + "_" + Regex.Replace(name, "[^a-zA-Z0-9]", "");
        }

        public bool IsContextOfDifferentHost(string currentLoadBalancerAddress)
        {
            string currentLoadBalancerHost = TransportSecurityStrategyFactory.ExtractHost(currentLoadBalancerAddress);

            string contextHost = TransportSecurityStrategyFactory.ExtractHost(m_TransportSecurityStrategy.OriginalAddress);
            // The comparison is ordinal, so hosts that differ only in letter case count as
            // different.
            return (string.Compare(contextHost, currentLoadBalancerHost, StringComparison.Ordinal) != 0);
        }


        protected string CompatibilityAddress
		{
			get
			{
				// The creator decides how the original address is rewritten; bindings, endpoints
				// and service hosts all use this result rather than Address.
				return Binding.GetAdaptedAddress(Address);
			}
		}

		private Binding.Creators.IWcfCertificateAddressBinding Binding
		{
			get
			{
				return m_Binding ?? (m_Binding = m_TransportSecurityStrategy.GetCertificateAddressBindingCreator());
			}
		}

		private string Address
		{
			get
			{
				return m_TransportSecurityStrategy.OriginalAddress;
			}
		}

		private X509Certificate2 GetX509Certificate2 ()
        {
			return Binding.GetX509Certificate2();
        }

        protected void ApplyCertificateIfRequired(System.ServiceModel.Channels.Binding binding, ServiceHostBase serviceHost)
        {
            if (CarriesCertificate(binding.Scheme))
            {
                ServiceHostHelper.SetCertificate(serviceHost, GetX509Certificate2());
            }
        }

        private Uri GetServerAddressAsUri()
		{
			// Throws UriFormatException if the adapted address is not an absolute URI.
			var uri = new Uri(CompatibilityAddress);
			return uri;
		}
	}
}
