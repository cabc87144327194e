using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The in-process host of a data vault: its data source service with the vault's locking
    /// service, which lives from the first lock until the host closes. It is not published.
    /// </summary>
    internal class DataSourceServiceHost : DataSourceServiceHostBase
    {
        private LockingService m_LockingService;

        public DataSourceServiceHost(IDataVaultServerController dataVaultServerController, IDataItemInfo info, DataVaultConfiguration configuration)
            : base(dataVaultServerController, info, configuration, typeof(DataSourceService))
        {
        }

        protected override IDataService CreateInternalServiceInstance()
        {
            return new DataSourceService(this);
        }

        public override ServiceType DiscoveryServiceType
        {
            get { return ServiceType.DataVault; }
        }

        protected override IDataServiceHostInfoProvider DataServiceHostInfoProvider
        {
            get { throw new NotSupportedException(); }
        }

        public override LockingService LockingService
        {
            get { return m_LockingService ?? (m_LockingService = new LockingService(Configuration)); }
        }

        public override IDataServiceHostPublisher GetPublisher()
        {
            return null;
        }

        /// <summary>The locks the vault held end with the host.</summary>
        protected override void OnClosed()
        {
            if (m_LockingService != null)
            {
                m_LockingService.Dispose();
                m_LockingService = null;
            }
        }
    }
}
