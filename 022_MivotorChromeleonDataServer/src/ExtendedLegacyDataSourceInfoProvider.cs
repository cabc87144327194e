/*
 * Wraps an IDataServiceHostInfoProvider and forwards its three members one for one. The wrapped
 * provider is not checked for null, so a null constructor argument fails only when a member is
 * first called.
 */
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.Server
{
    [ExcludeFromCodeCoverage]
    internal class ExtendedLegacyDataSourceInfoProvider : IDataServiceHostInfoProvider
    {
        private readonly IDataServiceHostInfoProvider m_DataServiceInfoProviderImplementation;

        public ExtendedLegacyDataSourceInfoProvider(IDataServiceHostInfoProvider dataServiceHostInfoProvider)
        {
            m_DataServiceInfoProviderImplementation = dataServiceHostInfoProvider;
        }

        public ServiceInfo CreateDiscoveryServiceInfo(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb)
        {
            var serviceInfo = m_DataServiceInfoProviderImplementation.CreateDiscoveryServiceInfo(registered, accessDb);

            return serviceInfo;
        }

        /// <summary>
        /// Passes the publish action, database access choice and sync mode on unchanged.
        /// </summary>
        public void Publish(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous)
        {
            m_DataServiceInfoProviderImplementation.Publish(registered, accessDb, synchronous);
        }

        public void Unpublish()
        {
            m_DataServiceInfoProviderImplementation.Unpublish();
        }
    }
}
