using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using log4net;
using Addressing = Mivotor.Chromeleon.Data.Common.Addressing;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Represents the service host for the Chromeleon 6 legacy data source.
    /// </summary>
    internal class Chromeleon6DataSourceServiceHost : IDataVaultServiceHost, IDataServiceHostDiscoveryPublisher
    {
        #region Class Data

        /// <summary>
        /// Forwards the IDataVaultServiceHost calls to a lazily built
        /// ExtendedLegacyDataSourceServiceHost, which is a WCF host. Discovery registration happens
        /// in the Opening and Closing events unless publishing is suppressed.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(Chromeleon6DataSourceServiceHost)));

        #endregion

        #region Private data fields

        private readonly string m_BaseAddress;
        private readonly DataVaultConfiguration m_Configuration;
        private readonly IDataVaultServerHostsPublisher m_DataVaultServerHostsPublisher;
        private readonly IDataItemInfo m_DataItemInfo;
        private readonly IDiscoveryAccess m_DiscoveryAccess;

        private readonly ServiceType m_DiscoveryServiceType;
        private readonly string m_HostName;
        private readonly bool m_SuppressDiscoveryPublishing;
        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;
        private ExtendedLegacyDataSourceServiceHost m_CompatibleServiceHost;
        private IDataVaultServerTransportSecurityContext<IDataSourceService> m_Context;
        private IDataServiceHostInfoProvider m_DataServiceHostInfoProvider;
        private bool m_ForcePublishFromDb;

        #endregion

        /// <summary>
        /// Constructor of the Chromeleon 6 data source service host.
        /// </summary>
        /// <param name="dataVaultServerHostsExtensions">The data vault server hosts service.</param>
        /// <param name="info">The Data Source info.</param>
        /// <param name="configuration">The Data Source configuration.</param>
        /// <param name="transportSecurityCertificateVersion">The certificate version to use.</param>
        /// <param name="suppressDiscoveryPublishing">True to suppress Discovery publishing of this host. Otherwise false.</param>
        public Chromeleon6DataSourceServiceHost(IDataVaultServerHostsExtensions dataVaultServerHostsExtensions, IDataItemInfo info,
            DataVaultConfiguration configuration, TransportSecurityCertificateVersion transportSecurityCertificateVersion, bool suppressDiscoveryPublishing)
        {
            m_DataItemInfo = info;
            m_Configuration = configuration;
            m_TransportSecurityCertificateVersion = transportSecurityCertificateVersion;
            m_SuppressDiscoveryPublishing = suppressDiscoveryPublishing;

            // The IDiscoveryAccess service is looked up once, in the constructor, so it must be
            // registered before the host is created.
            m_DiscoveryAccess = ServiceLocator.GetService<IDiscoveryAccess>();

            m_DataVaultServerHostsPublisher = dataVaultServerHostsExtensions;
            // The base address and host name are copied once here. Later changes in the controller
            // do not reach this host.
            m_BaseAddress = dataVaultServerHostsExtensions.GetBaseAddress();
            m_HostName = dataVaultServerHostsExtensions.HostName;

            m_DiscoveryServiceType = ServiceType.DataV6Service;
        }

        private ExtendedLegacyDataSourceServiceHost CompatibleServiceHost
        {
            get
            {
                // The first access to State, Open, Close or Abort builds the WCF host and hooks
                // its events. The extended host calls GetPublisher on this instance, so the
                // suppression flag must already be set, which it is because fields are set in the
                // constructor.
                return m_CompatibleServiceHost ?? (m_CompatibleServiceHost = CreateServiceHost());
            }
        }

        /// <summary>
        /// Gets the reference to the data vault server hosts publisher.
        /// </summary>
        public IDataVaultServerHostsPublisher DataVaultServerHostsPublisher
        {
            get { return m_DataVaultServerHostsPublisher; }
        }

        /// <summary>
        /// Gets the endpoint combined from the base address and the relative address.
        /// </summary>
        public string Address
        {
            get { return Addressing.CreateFullAddress(BaseAddress, RelativeAddress); }
        }

        private IDataServiceHostInfoProvider DataServiceHostInfoProvider
        {
            get
            {
                // A new params object is built on every access but used only the first time. After
                // that the cached provider keeps its original values.
                var param = new DataServiceInfoProviderParams(DataItemInfo, BaseAddress, RelativeAddress,
                                                              DiscoveryAccess, DiscoveryServiceType,
                                                              PublishedName);

                return m_DataServiceHostInfoProvider ?? (m_DataServiceHostInfoProvider = new DataServiceHostInfoProvider(param));
            }
        }

        /// <summary>
        /// Creates the WCF service host.
        /// </summary>
        /// <returns>The created WCF service host.</returns>
        private ExtendedLegacyDataSourceServiceHost CreateServiceHost()
        {
            // Create the host
            var serviceImplementation = typeof(LegacyDataSourceService);
            // The transport security context is cached, so only the first address and
            // implementation type passed in ever take effect.
            var context = GetTransportSecurityContext(Address, serviceImplementation);
            ServiceEndpoint compatibleEndpoint;

            var serviceHost =
                context.GetLegacyDataSourceServiceHost(out compatibleEndpoint, this, DataServiceHostInfoProvider);
            serviceHost.Description.Name =
                context.CreateServiceHostDescription(DataItemInfo.Name, serviceImplementation);

            // Register event handlers
            serviceHost.Opening += OnOpening;
            serviceHost.Opened += OnOpened;
            serviceHost.Closing += OnClosing;
            serviceHost.Closed += OnClosed;

            return serviceHost;
        }

        private IDataVaultServerTransportSecurityContext<IDataSourceService> GetTransportSecurityContext(string address, Type serviceImplementation)
        {
            if (m_Context != null)
            {
                return m_Context;
            }

            IServerTransportSecurityStrategyParameters serverStrategyParameters =
                new ServerTransportSecurityStrategyParameters(serviceImplementation, m_TransportSecurityCertificateVersion,
                    new DataServiceTransportSecurityStrategyInput(address));

            var transportSecurityStrategyFactory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
            var serverStrategy = transportSecurityStrategyFactory.CreateServerStrategy(serverStrategyParameters);
            m_Context = new DataVaultServerTransportSecurityContext<IDataSourceService>(serverStrategy);
            return m_Context;
        }

        #region Event handlers

        private void OnOpened(object sender, EventArgs e)
        {
            s_Log.InfoFormat(@"[{0}] Opened on address ""{1}""", DataItemInfo.Name, Address);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            s_Log.InfoFormat(@"[{0}] Closed on address ""{1}""", DataItemInfo.Name, Address);
        }

        private void OnClosing(object sender, EventArgs e)
        {
            s_Log.DebugFormat("[{0}] Closing", DataItemInfo.Name);

            // With publishing suppressed, closing does not deregister, so any earlier publication
            // made by another host is left as it is.
            if (m_SuppressDiscoveryPublishing)
            {
                return;
            }

            if (DataVaultServerHostsPublisher.DeregisterFromDiscovery(this))
            {
                s_Log.DebugFormat("[{0}] Continue closing (after discontinue of subscription)", DataItemInfo.Name);
            }
        }

        private void OnOpening(object sender, EventArgs e)
        {
            s_Log.DebugFormat("[{0}] Opened (begin)", DataItemInfo.Name);

            if (m_SuppressDiscoveryPublishing)
            {
                return;
            }

            // Registration happens during Opening, before the endpoint is open. ForcePublishFromDb
            // decides whether the data comes from the database.
            if (DataVaultServerHostsPublisher.RegisterInDiscovery(this, ForcePublishFromDb))
            {
                s_Log.DebugFormat("[{0}] Continue opening (after subscription)", DataItemInfo.Name);
            }
        }

        #endregion

        #region Implementation of IDataVaultServiceHost

        /// <summary>
        /// Gets the communication state, see <see cref="CommunicationState"/>
        /// </summary>
        public CommunicationState State
        {
            get { return CompatibleServiceHost.State; }
        }

        /// <summary>
        /// Gets the information object of the Data Source.
        /// </summary>
        public IDataItemInfo DataItemInfo
        {
            get { return m_DataItemInfo; }
        }

        /// <summary>
        /// Publishes the hosts dada from the database or not, based on registerType.
        /// </summary>
        public bool ForcePublishFromDb
        {
            get
            {
                return m_ForcePublishFromDb;
            }

            set
            {
                m_ForcePublishFromDb = value;
            }
        }

        /// <summary>
        /// Gets the instance of the IDataSerive of the service host implementation. This is used for inproc.
        /// </summary>
        public IDataService InternalServiceInstance
        {
            // Legacy hosts offer no in-process instance.
            get { return null; }
        }

        /// <summary>
        /// Gets the reference to the Discovery access instance.
        /// </summary>
        public IDiscoveryAccess DiscoveryAccess
        {
            get { return m_DiscoveryAccess; }
        }

        /// <summary>
        /// Aborts the host connection immidiately
        /// </summary>
        public void Abort()
        {
            CompatibleServiceHost.Abort();
        }

        /// <summary>
        /// Opens the service host (Discovery and WCF host).
        /// </summary>
        public void Open()
        {
            CompatibleServiceHost.Open();
        }

        /// <summary>
        /// Closes the service host.
        /// </summary>
        public void Close()
        {
            CompatibleServiceHost.Close();
        }

        /// <summary>
        /// Gets the instance of the implementation of <see cref="IDataService"/>. Is null if no in process communication is possible.
        /// </summary>
        /// <returns>The instance of the implementation of <see cref="IDataService"/>. Value is null if no in-process communicatation is possible.</returns>
        public IInProcessInstance GetInProcessInstance()
        {
            return null;
        }

        /// <summary>
        /// Is called to initialize the endpoints.
        /// </summary>
        public void InitializeEndpoints()
        {
        }

        /// <summary>
        /// Gets the publisher instance.
        /// </summary>
        /// <returns>The publisher instance.</returns>
        public IDataServiceHostPublisher GetPublisher()
        {
            // Returns a new publisher on every call, or null when publishing is suppressed.
            // UpdateDiscovery reads null as "another host publishes".
            return m_SuppressDiscoveryPublishing ? null : new DataServiceHostPublisher(this);
        }

        /// <summary>
        /// Removes all persistent Discovery data of the service.
        /// </summary>
        public void Unpublish()
        {
            DataServiceHostInfoProvider.Unpublish();
        }


        /// <summary>
        /// Gets the Configuration used for setting up the service host.
        /// </summary>
        public DataVaultConfiguration Configuration
        {
            get { return m_Configuration; }
        }

        /// <summary>
        /// Gets the Discovery service type.
        /// </summary>
        public ServiceType DiscoveryServiceType
        {
            get
            {
                return m_DiscoveryServiceType;
            }
        }

        /// <summary>
        /// Gets the published name.
        /// </summary>
        public string PublishedName
        {
            // An example: host name "LAB1" and data source "DS 1" give the published name "LAB1/DS
            // 1", while RelativeAddress escapes the same name to "DS%201".
            get { return HostName + "/" + DataItemInfo.Name; }
        }

        #endregion

        #region Implementation of IDataVaultServerService

        /// <summary>
        /// Gets the hostname the service is running on.
        /// </summary>
        public string HostName
        {
            get { return m_HostName; }
        }

        /// <summary>
        /// Gets the relative path to the services endpoint.
        /// </summary>
        public string RelativeAddress
        {
            get { return Uri.EscapeDataString(DataItemInfo.Name); }
        }

        /// <summary>
        /// Gets the url of the Discovery and service host base address.
        /// </summary>
        public string BaseAddress
        {
            get
            {
                return m_BaseAddress;
            }
        }

        /// <summary>
        /// Method to call publish only from a host implementation of a Data Source.
        /// </summary>
        /// <param name="registerType">The behaviour of the Data Source update on the server.</param>
        /// <param name="accessDb">Indicates if information about the Data Source are returned.</param>
        public void Publish(DataServiceHost.PublishAction registerType, DataServiceHost.AccessDb accessDb)
        {
            // The overload without a sync argument always publishes asynchronously.
            Publish(registerType, accessDb, DataServiceHost.PublishSync.Asynchronous);
        }

        /// <summary>
        /// Method to call publish only from a host implementation of a Data Source. If publish synchronuous is set the datasource is published continuous.
        /// If it's not set, the datasource is published only one time. It is assumed that there is a problem with the connection to the Message Store.
        /// </summary>
        /// <param name="registerType">The behaviour of the Data Source update on the server.</param>
        /// <param name="accessDb">Indicates if information about the Data Source are returned.</param>
        /// <param name="synchronous">Indicates if the publish method will be tried only one time (false) or continuously (true).</param>
        public void Publish(DataServiceHost.PublishAction registerType, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous)
        {
            DataServiceHostInfoProvider.Publish(registerType, accessDb, synchronous);
        }

        #endregion
    }
}
