using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Holds the client of the raw file server for one data vault adapter. The client is made on
    /// first use and fits the server's version: a server that knows the MS commands is reached
    /// through its load balancers, an older one through the legacy service of the current load
    /// balancer. Both install the data vault on the server before the first call.
    /// </summary>
    internal class RawFileServerClientManager : IDisposable
    {
        private readonly IDataVaultLoadBalancer m_LoadBalancer;
        private readonly InstallDatasourceCommand m_InstallCommand;
        private readonly ApplicationHint m_ApplicationHint;
        private IRawFileClient m_Client;

        public RawFileServerClientManager(IDataVaultLoadBalancer loadBalancer, Version serverVersion, InstallDatasourceCommand installCommand, ApplicationHint applicationHint)
        {
            if (loadBalancer == null)
            {
                throw new ArgumentNullException(nameof(loadBalancer));
            }

            if (serverVersion == null)
            {
                throw new ArgumentNullException(nameof(serverVersion));
            }

            if (installCommand == null)
            {
                throw new ArgumentNullException(nameof(installCommand));
            }

            m_LoadBalancer = loadBalancer;
            ServerVersion = serverVersion;
            m_InstallCommand = installCommand;
            m_ApplicationHint = applicationHint;
        }

        /// <summary>The data layer version of the data vault's server.</summary>
        public Version ServerVersion { get; private set; }

        public IRawFileClient Client
        {
            get
            {
                if (m_Client == null)
                {
                    if (ServerVersion >= SchemaVersions.AssemblyVersionWithMSCommands)
                    {
                        m_Client = new RawFileClientExt(m_LoadBalancer, ServerVersion, m_InstallCommand, m_ApplicationHint);
                    }
                    else
                    {
                        string address = Addressing.LegacyRawFileServerServiceUri(m_LoadBalancer.CurrentLoadBalancer.BaseAddress).ToString();
                        m_Client = new RawFileServerClient(address, ServerVersion, m_InstallCommand);
                    }
                }
                return m_Client;
            }
        }

        /// <summary>Closes the client; the next use makes a new one.</summary>
        public void Dispose()
        {
            if (m_Client != null)
            {
                m_Client.Dispose();
                m_Client = null;
            }
        }
    }
}
