// Transport security inputs of the transaction package creation client, the raw file server clients and the
// data services, and the binding timeout of the data services; no file declared them. Written like
// TxpExecutionServiceTransportSecurityInput.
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
            // The in-process raw file server listens on a local pipe.
            return scheme == Uri.UriSchemeNetTcp || scheme == Uri.UriSchemeNetPipe;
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
            // The in-process raw file server listens on a local pipe.
            return scheme == Uri.UriSchemeNetTcp || scheme == Uri.UriSchemeNetPipe;
        }
    }
}

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>The transport security input of the data server and data vault services.</summary>
    public sealed class DataServiceTransportSecurityStrategyInput : ITransportSecurityStrategyParameters
    {
        private readonly string m_Address;

        public DataServiceTransportSecurityStrategyInput(string address)
        {
            m_Address = address;
        }

        public InternalWcfHostNames InternalWcfHostName
        {
            get { return InternalWcfHostNames.DataServiceService; }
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

    /// <summary>The bindings of the data services.</summary>
    public static class DataServiceBindingFactory
    {
        /// <summary>The send timeout of the net.tcp binding of the data services (WCF's default, one minute).</summary>
        public static TimeSpan GetNetTcpTimeout()
        {
            return new System.ServiceModel.NetTcpBinding().SendTimeout;
        }
    }
}
