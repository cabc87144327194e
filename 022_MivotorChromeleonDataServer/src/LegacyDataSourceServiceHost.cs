/*
 * Hosts a LegacyDataSourceService for a data vault and passes that service type to the base host;
 * each call to CreateInternalServiceInstance returns a new instance. The host reports itself as a
 * DataVault in discovery but has no publisher. Reading DataServiceHostInfoProvider or
 * LockingService throws NotSupportedException, so callers must not use them.
 */
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Interfaces;
using System;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Non-public connection to data vault.
    /// This is used e.g. for importing a database.
    /// </summary>
    internal class LegacyDataSourceServiceHost : DataSourceServiceHostBase
    {
        public LegacyDataSourceServiceHost(IDataVaultServerController dataVaultServerController,
            IDataItemInfo info, DataVaultConfiguration configuration)
            : base(dataVaultServerController, info, configuration, typeof(LegacyDataSourceService))
        {
        }

        protected override IDataService CreateInternalServiceInstance()
        {
            return new LegacyDataSourceService(this);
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
            get { throw new NotSupportedException(); }
        }

        public override IDataServiceHostPublisher GetPublisher()
        {
            // Because the publisher is null, the public hosts controller's RegisterInDiscovery and
            // DeregisterFromDiscovery return false for this host.
            return null;
        }
    }
}
