/*
 * Base for server-side strategies that wrap a client strategy. The address, the scheme checks and
 * the binding creator all come from that client strategy. The server parameters add only the
 * service implementation type, which TransportSecurityContext.GetServiceHost needs to build a
 * ServiceHost.
 */
using System;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    public abstract class ServerTransportSecurityStrategy : TransportSecurityStrategy
    {

        #region private attributes
        private readonly TransportSecurityStrategy m_ClientTransportSecurityStrategy;
        private readonly Type m_ServiceImplType;
        #endregion

        protected ServerTransportSecurityStrategy(IServerTransportSecurityStrategyParameters strategyParametersParameter, TransportSecurityStrategy clientTransportSecurityStrategy)  {

			m_ClientTransportSecurityStrategy = clientTransportSecurityStrategy;
			// strategyParametersParameter must not be null, because its ServiceImplType is read
			// here and kept.
			m_ServiceImplType = strategyParametersParameter.ServiceImplType;
		}


		public override string OriginalAddress {
			get {
				return m_ClientTransportSecurityStrategy.OriginalAddress;
			}
		}

		internal override Binding.Creators.IWcfCertificateAddressBinding GetCertificateAddressBindingCreator()
		{
			return m_ClientTransportSecurityStrategy.GetCertificateAddressBindingCreator();
		}

        public override bool IsSupportedScheme(string scheme)
        {
            return m_ClientTransportSecurityStrategy.IsSupportedScheme(scheme);
        }

        /// <summary>
        /// Returns the type captured at construction; GetServiceHost hosts exactly this type.
        /// </summary>
        public Type GetHostServiceImplType()
        {
            return m_ServiceImplType;
        }
    }
}
