/*
 * Hosts the data vault server's own WCF service and publishes it in discovery. The underlying
 * ExtendedDataVaultServerServiceHost is built lazily on the first call that needs it: State, Open,
 * Close or Abort. Its transport security strategy comes from the configured certificate version
 * and the full address. Its Opening and Closing events register and deregister this host in
 * discovery unless publishing is suppressed. Publishing goes through a lazily created
 * DataVaultServerServiceInfoProvider, which is given the public certificate versions.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using log4net;
using Addressing = Mivotor.Chromeleon.Data.Common.Addressing;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The WCF host of the data vault server's own service at the server's base address, published
    /// in discovery as the data vault server of this machine (its identity, data layer version,
    /// load balancing and vault count); written like <see cref="DataVaultServiceHost"/>.
    /// </summary>
    internal class DataVaultServerServiceHost : IDataServiceHost, IDataServiceHostDiscoveryPublisher
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataVaultServerServiceHost)));

        private readonly IDataVaultServerController m_Controller;
        private readonly IDataItemInfo m_DataItemInfo;
        private readonly IDiscoveryAccess m_DiscoveryAccess;
        private readonly string m_BaseAddress;
        private readonly string m_HostName;
        /// <summary>
        /// When set, opening and closing neither register in nor deregister from discovery, and
        /// GetPublisher returns null.
        /// </summary>
        private readonly bool m_SuppressDiscoveryPublishing;
        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;
        private readonly TransportSecurityCertificateVersion m_PublicTransportSecurityCertificateVersions;
        private ExtendedDataVaultServerServiceHost m_CompatibleServiceHost;
        private IDataServiceHostInfoProvider m_DataServiceHostInfoProvider;
        /// <summary>
        /// Read in OnOpening and passed to RegisterInDiscovery, so setting it affects only
        /// registrations made at a later opening.
        /// </summary>
        private bool m_ForcePublishFromDb;

        public DataVaultServerServiceHost(IDataVaultServerController controller, DataItemInfo serverInfo,
                                          TransportSecurityCertificateVersion transportSecurityCertificateVersion, bool suppressDiscoveryPublishing,
                                          TransportSecurityCertificateVersion publicTransportSecurityCertificateVersions)
        {
            m_Controller = controller;
            m_DataItemInfo = serverInfo;
            m_TransportSecurityCertificateVersion = transportSecurityCertificateVersion;
            m_SuppressDiscoveryPublishing = suppressDiscoveryPublishing;
            m_PublicTransportSecurityCertificateVersions = publicTransportSecurityCertificateVersions;
            m_DiscoveryAccess = ServiceLocator.GetService<IDiscoveryAccess>();
            // The base address and host name are read from the controller once, here; Address and
            // PublishedName always use these stored values.
            m_BaseAddress = controller.GetBaseAddress();
            m_HostName = controller.HostName;
        }

        private ExtendedDataVaultServerServiceHost CompatibleServiceHost
        {
            // The WCF host is created on first use and then kept, including after Close or Abort.
            get { return m_CompatibleServiceHost ?? (m_CompatibleServiceHost = CreateServiceHost()); }
        }

        public string Address
        {
            // Built on every read from the stored base address and the always-empty relative
            // address.
            get { return Addressing.CreateFullAddress(BaseAddress, RelativeAddress); }
        }

        private IDataServiceHostInfoProvider DataServiceHostInfoProvider
        {
            get
            {
                // The provider is created on the first Publish and keeps the configuration read
                // from the controller at that time.
                return m_DataServiceHostInfoProvider ??
                       (m_DataServiceHostInfoProvider = new DataVaultServerServiceInfoProvider(
                           new DataServiceInfoProviderParams(DataItemInfo, BaseAddress, RelativeAddress, DiscoveryAccess, DiscoveryServiceType, PublishedName),
                           m_Controller.GetConfiguration(), m_PublicTransportSecurityCertificateVersions));
            }
        }

        private ExtendedDataVaultServerServiceHost CreateServiceHost()
        {
            // The security strategy is built for DataServerService at this host's full address.
            // The WCF host's description name is derived from the data item's name and that type.
            var serviceImplType = typeof(DataServerService);
            IServerTransportSecurityStrategyParameters serverParams = new ServerTransportSecurityStrategyParameters(serviceImplType,
                m_TransportSecurityCertificateVersion, new DataServiceTransportSecurityStrategyInput(Address));
            ServerTransportSecurityStrategy strategy = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory().CreateServerStrategy(serverParams);
            var context = new DataVaultServerTransportSecurityContext<IDataServerService>(strategy);

            ServiceEndpoint serviceEndpoint;
            ExtendedDataVaultServerServiceHost serviceHost = context.GetDataVaultServerServiceHost(out serviceEndpoint, this, m_Controller.GetConfiguration(), m_Controller);
            serviceHost.Description.Name = context.CreateServiceHostDescription(DataItemInfo.Name, serviceImplType);
            // The handlers are attached before the host is returned, so even the first Open raises
            // Opening, and the host registers in discovery before the WCF host finishes opening.
            serviceHost.Opening += OnOpening;
            serviceHost.Opened += OnOpened;
            serviceHost.Closing += OnClosing;
            serviceHost.Closed += OnClosed;
            return serviceHost;
        }

        private void OnOpening(object sender, EventArgs e)
        {
            if (m_SuppressDiscoveryPublishing)
            {
                return;
            }
            m_Controller.RegisterInDiscovery(this, m_ForcePublishFromDb);
        }

        private void OnOpened(object sender, EventArgs e)
        {
            s_Log.InfoFormat("[{0}] Opened on address \"{1}\"", DataItemInfo.Name, Address);
        }

        private void OnClosing(object sender, EventArgs e)
        {
            if (m_SuppressDiscoveryPublishing)
            {
                return;
            }
            // Deregistration happens on Closing, before the WCF host reports Closed.
            m_Controller.DeregisterFromDiscovery(this);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            s_Log.InfoFormat("[{0}] Closed on address \"{1}\"", DataItemInfo.Name, Address);
        }

        public CommunicationState State
        {
            // Reading State creates the WCF host if none exists yet, so a new host reports
            // Created.
            get { return CompatibleServiceHost.State; }
        }

        public IDataItemInfo DataItemInfo
        {
            get { return m_DataItemInfo; }
        }

        public bool ForcePublishFromDb
        {
            set { m_ForcePublishFromDb = value; }
        }

        public IDiscoveryAccess DiscoveryAccess
        {
            get { return m_DiscoveryAccess; }
        }

        public void Abort()
        {
            CompatibleServiceHost.Abort();
        }

        public void Open()
        {
            CompatibleServiceHost.Open();
        }

        public void Close()
        {
            CompatibleServiceHost.Close();
        }

        public IDataServiceHostPublisher GetPublisher()
        {
            // Each call wraps this host in a new publisher.
            return m_SuppressDiscoveryPublishing ? null : new DataServiceHostPublisher(this);
        }

        /// <summary>The service is reached through its endpoint only.</summary>
        public IInProcessInstance GetInProcessInstance()
        {
            return null;
        }

        public void InitializeEndpoints()
        {
        }

        public ServiceType DiscoveryServiceType
        {
            get { return ServiceType.DataServer; }
        }

        /// <summary>The server is published under the name of its machine.</summary>
        public string PublishedName
        {
            get { return m_HostName; }
        }

        /// <summary>The server's service listens at the base address itself.</summary>
        public string RelativeAddress
        {
            get { return string.Empty; }
        }

        public string BaseAddress
        {
            get { return m_BaseAddress; }
        }

        public void Publish(DataServiceHost.PublishAction registerType, DataServiceHost.AccessDb accessDb)
        {
            // This overload always publishes asynchronously.
            Publish(registerType, accessDb, DataServiceHost.PublishSync.Asynchronous);
        }

        public void Publish(DataServiceHost.PublishAction registerType, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous)
        {
            // Publishing goes straight to the provider; m_SuppressDiscoveryPublishing is not
            // checked on this path.
            DataServiceHostInfoProvider.Publish(registerType, accessDb, synchronous);
        }

        public override string ToString()
        {
            // Returns the full service address.
            return Address;
        }
    }
}
