/*
 * Wraps an IDataVaultServiceInfoProvider and passes every member straight through to it. Each
 * member is an explicit interface implementation, so it can be reached only through
 * IServiceInfoProvider, IDataVaultServiceInfoProvider or IDataServiceHostInfoProvider and not
 * through the class type.
 */
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.Server
{
    [ExcludeFromCodeCoverage]
    internal class ExtendedDataVaultInfoProvider : IDataVaultServiceInfoProvider
    {
        private readonly IDataVaultServiceInfoProvider m_DataVaultServiceInfoProviderImplementation;

        public ExtendedDataVaultInfoProvider(IDataVaultServiceInfoProvider dataServiceHostInfoProvider)
        {
            m_DataVaultServiceInfoProviderImplementation = dataServiceHostInfoProvider;
        }

        /// <summary>
        /// Returns the wrapped provider's ServiceInfo unchanged, and the arguments are not checked.
        /// </summary>
        ServiceInfo IServiceInfoProvider.CreateDiscoveryServiceInfo(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb)
        {
            var serviceInfo = m_DataVaultServiceInfoProviderImplementation.CreateDiscoveryServiceInfo(registered, accessDb);

            return serviceInfo;
        }

        /// <summary>
        /// Read from the wrapped provider on every access and never cached.
        /// </summary>
        DiscoveryRawFileInfo IDataVaultServiceInfoProvider.RawFileInfo
        {
            get { return m_DataVaultServiceInfoProviderImplementation.RawFileInfo; }
        }

        void IDataServiceHostInfoProvider.Publish(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous)
        {
            m_DataVaultServiceInfoProviderImplementation.Publish(registered, accessDb, synchronous);
        }

        void IDataServiceHostInfoProvider.Unpublish()
        {
            m_DataVaultServiceInfoProviderImplementation.Unpublish();
        }
    }
}
