/*
 * Gives code in the same process access to data vault hosts that are not published. The
 * constructor builds a configuration manager over a new configuration storage, and also a
 * NonPublicDataVaultServerHostsController. The HostController getter later combines both into one
 * DataVaultServerController. The two lookup methods scan the Hosts collection from the base class
 * and keep only hosts that implement IDataServerServiceCompatibleServiceHost. They return the
 * first match's internal service instance cast to a service interface, or null when nothing
 * matches.
 */
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Provides access to an internal data vault located in the current executable.
    /// </summary>
    internal sealed class InProcessDataVaultServerController : DataVaultServerControllerBase, 
        IDataVaultServerController, IDataVaultServerServiceConfiguration, IDataVaultServerHostsExtensions, 
        IDataVaultServerHostsDowntime, IDataVaultServerHostsPublisher
    {
        /// <summary>
        /// Created once in the constructor and handed to the DataVaultServerController when
        /// HostController is first read.
        /// </summary>
        private readonly IDataVaultServiceConfigurationManager m_DataVaultServiceConfigurationManager;
        /// <summary>
        /// Controller for non-public hosts; the DataVaultServerHostsController override returns it,
        /// so the lazily built host controller uses this same instance.
        /// </summary>
        private readonly IDataVaultServerHostsController m_InProcessDataVaultServerHostsController;
        /// <summary>
        /// Stays null until the first read of HostController and is reused after that.
        /// </summary>
        private DataVaultServerController m_HostController;
        private readonly object m_HostControllerSyncRoot = new object();


        public InProcessDataVaultServerController()
        {
            var confManager = new DataVaultServiceConfigurationStorage();
            m_DataVaultServiceConfigurationManager = new DataVaultServiceConfigurationManager(confManager, true);
            m_InProcessDataVaultServerHostsController = new NonPublicDataVaultServerHostsController();
        }


        protected override DataVaultServerController HostController
        {
            get
            {
                // The host controller is created on first access, after the constructor has set
                // both fields it depends on; accessing it earlier is not possible since both
                // fields are assigned in the constructor. The lock lets two threads arriving
                // together get the same one.
                lock (m_HostControllerSyncRoot) return m_HostController ?? (m_HostController = new DataVaultServerController(
                    m_DataVaultServiceConfigurationManager,
                    DataVaultServerHostsController));
            }
        }

        protected override IDataVaultServerHostsController DataVaultServerHostsController
        {
            get { return m_InProcessDataVaultServerHostsController; }
        }

        [UsedImplicitly]
        public IDataService GetInternalServerService()
        {
            // Matches by the concrete type DataServerServiceHost; when there are several such
            // hosts, the first in Hosts order wins.
            var serverHost = System.Linq.Enumerable.FirstOrDefault(InProcessHosts, host1 => host1 is DataServerServiceHost);
            if (serverHost == null)
            {
                return null;
            }
            // The as cast gives null when the instance does not implement IDataServerService.
            return serverHost.InternalServiceInstance as IDataServerService;
        }

        private System.Collections.Generic.IEnumerable<IDataServerServiceCompatibleServiceHost> InProcessHosts
        {
            get
            {
                // A new list is filled on each read, so it reflects Hosts at that moment; hosts
                // that do not implement the interface are skipped.
                System.Collections.Generic.List<IDataServerServiceCompatibleServiceHost> inProcessHosts = new System.Collections.Generic.List<IDataServerServiceCompatibleServiceHost>();
                foreach (IDataServiceHost dataServiceHost in Hosts)
                {
                    IDataServerServiceCompatibleServiceHost inProcessHost = dataServiceHost as IDataServerServiceCompatibleServiceHost;
                    if (inProcessHost != null)
                    {
                        inProcessHosts.Add(inProcessHost);
                    }
                }
                return inProcessHosts;
            }
        }

        [UsedImplicitly]
        public IDataSourceService GetInternalDataVaultService(string dataVault)
        {
            var serverHost = System.Linq.Enumerable.FirstOrDefault(
                InProcessHosts,
                host1 => host1 is IDataVaultServiceHost && string.Equals(dataVault, host1.DataItemInfo.Name, System.StringComparison.OrdinalIgnoreCase));
            if (serverHost == null)
            {
                return null;
            }

            return serverHost.InternalServiceInstance as IDataSourceService;
        }
    }
}
