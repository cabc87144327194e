// Transport security inputs of the transaction package creation client and the raw file server
// clients; no file declared them. Written like TxpExecutionServiceTransportSecurityInput.
using System;
using Mivotor.Chromeleon.Common.WcfHosts;

namespace Mivotor.Chromeleon.Data.Common.TxpCreation.Client
{
    sealed class TxpCreationServiceTransportSecurityInput : ITransportSecurityStrategyParameters
    {
        private readonly IDataVaultLoadBalancer m_LoadBalancer;

        public TxpCreationServiceTransportSecurityInput(IDataVaultLoadBalancer loadBalancer)
        {
            m_LoadBalancer = loadBalancer;
        }

        public InternalWcfHostNames InternalWcfHostName
        {
            get { return InternalWcfHostNames.TxpCreationService; }
        }

        public string OriginalAddress
        {
            // The creation service of the load balancer in use.
            get { return m_LoadBalancer.CurrentLoadBalancer.TxpCreationServerAddress.ToString(); }
        }

        public bool IsSupportedScheme(string scheme)
        {
            return scheme == Uri.UriSchemeNetTcp;
        }
    }
}

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    sealed class RawFileServerTransportSecurityInput : ITransportSecurityStrategyParameters
    {
        private readonly string m_Address;

        public RawFileServerTransportSecurityInput(string address)
        {
            m_Address = address;
        }

        public InternalWcfHostNames InternalWcfHostName
        {
            get { return InternalWcfHostNames.RawFileServer; }
        }

        public string OriginalAddress
        {
            get { return m_Address; }
        }

        public bool IsSupportedScheme(string scheme)
        {
            return scheme == Uri.UriSchemeNetTcp;
        }
    }

    sealed class LegacyRawFileServerTransportSecurityInput : ITransportSecurityStrategyParameters
    {
        private readonly string m_Address;

        public LegacyRawFileServerTransportSecurityInput(string address)
        {
            m_Address = address;
        }

        public InternalWcfHostNames InternalWcfHostName
        {
            get { return InternalWcfHostNames.LegacyRawFileServer; }
        }

        public string OriginalAddress
        {
            get { return m_Address; }
        }

        public bool IsSupportedScheme(string scheme)
        {
            return scheme == Uri.UriSchemeNetTcp;
        }
    }
}
