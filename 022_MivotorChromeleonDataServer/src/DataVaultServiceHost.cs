/*
 * Runs one data vault as a WCF service and as a discovery publisher. The underlying
 * ExtendedDataVaultServiceHost is created on the first use of Open, Close, Abort or State, with a
 * transport security context that is built once and then reused. Unless publishing is suppressed,
 * the host's Opening and Closing events register and deregister the vault with discovery through
 * the host extensions. Opened passes the raw file schema version on, and Closed disposes the
 * locking service. Publication data comes from a lazily created DataVaultServiceInfoProvider, and
 * a duplicate publication closes an opened host before the exception is rethrown.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.RawFileServer.Server;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using log4net;
using Addressing = Mivotor.Chromeleon.Data.Common.Addressing;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Encapsulates the Data Access Server Host
    /// </summary>
    internal class DataVaultServiceHost : IDataVaultServiceHost, IDataServiceHost, ILockServiceProvider, IDataServiceHostDiscoveryPublisher
    {
        #region ILog stuff
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataVaultServiceHost)));
        #endregion

        #region Private/Internal fields

        private readonly string m_BaseAddress;
        private readonly DataVaultConfiguration m_Configuration;
        private readonly IDataItemInfo m_DataItemInfo;
        private readonly IDiscoveryAccess m_DiscoveryAccess;
        private readonly ServiceType m_DiscoveryServiceType;
        private readonly string m_HostName;
        /// <summary>
        /// When true, Opening and Closing skip discovery registration and GetPublisher returns
        /// null.
        /// </summary>
        private readonly bool m_SuppressDiscoveryPublishing;
        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;
        /// <summary>
        /// Created on first access through CompatibleServiceHost and kept for the lifetime of this
        /// object.
        /// </summary>
        private ExtendedDataVaultServiceHost m_CompatibleServiceHost;
        /// <summary>
        /// Cached transport security context; once it is set, later requests ignore the address and
        /// implementation type passed in.
        /// </summary>
        private IDataVaultServerTransportSecurityContext<IDataSourceService> m_Context;
        private IDataVaultServiceInfoProvider m_DataServiceHostInfoProvider;

        private IDataVaultServerHostsExtensions m_DataVaultServerHostsExtensions;

        /// <summary>
        /// Read by OnOpening and passed to RegisterInDiscovery, so it must be set before Open to
        /// affect that registration.
        /// </summary>
        private bool m_ForcePublishFromDb;

        private LockingService m_LockingService;
        #endregion

        /// <summary>
        /// Resolves discovery access from the ServiceLocator and reads the base address and host
        /// name once from the extensions; the discovery type is always DataVault.
        /// </summary>
        public DataVaultServiceHost(IDataVaultServerHostsExtensions dataVaultServerHostsExtensions, IDataItemInfo info, DataVaultConfiguration configuration, TransportSecurityCertificateVersion transportSecurityCertificateVersion, bool suppressDiscoveryPublishing)
        {
            m_DataItemInfo = info;
            m_Configuration = configuration;
            m_TransportSecurityCertificateVersion = transportSecurityCertificateVersion;
            m_SuppressDiscoveryPublishing = suppressDiscoveryPublishing;

            DataVaultServerHostsExtensions = dataVaultServerHostsExtensions;
            m_DiscoveryAccess = ServiceLocator.GetService<IDiscoveryAccess>();
            
            m_BaseAddress = dataVaultServerHostsExtensions.GetBaseAddress();
            m_HostName = dataVaultServerHostsExtensions.HostName;

            m_DiscoveryServiceType = ServiceType.DataVault;
        }

        #region Implementation of IDataVaultServiceHost

        private ExtendedDataVaultServiceHost CompatibleServiceHost
        {
            get
            {
                return m_CompatibleServiceHost ?? (m_CompatibleServiceHost = CreateServiceHost());
            }
        }

        #region Implementation of IDataReceiver

        public string Address
        {
            get
            {
                // The relative part is the escaped item name, so an item named "My Vault" gives
                // "My%20Vault", which is combined with the base address.
                return Addressing.CreateFullAddress(BaseAddress, RelativeAddress);
            }
        }

        private IDataVaultServiceInfoProvider DataServiceHostInfoProvider
        {
            get
            {
                // Parameters are built on every read, but only the first read creates the
                // provider, which keeps the name, addresses and discovery access from that moment.
                var serviceInfoProviderParams =
                    new DataServiceInfoProviderParams(DataItemInfo, BaseAddress, RelativeAddress,
                                                      DiscoveryAccess, DiscoveryServiceType, PublishedName);
                return m_DataServiceHostInfoProvider ??
                       (m_DataServiceHostInfoProvider =
                        new DataVaultServiceInfoProvider(serviceInfoProviderParams, DataVaultServerHostsExtensions,
                                                       Configuration));
            }
        }

        private DiscoveryRawFileInfo DiscoveryRawFileInfo
        {
            get
            {
                // Yields the info provider's raw file information, which may be null; reading it
                // creates the provider if needed.
                if (DataServiceHostInfoProvider == null)
                    return null;
                
                return DataServiceHostInfoProvider.RawFileInfo;
            }
        }

        public IDataVaultServerHostsExtensions DataVaultServerHostsExtensions
        {
            get
            {
                return m_DataVaultServerHostsExtensions;
            }
            set
            {
                m_DataVaultServerHostsExtensions = value;
            }
        }
       
        /// <summary>
        /// DataSourceService is the implementation type given to the security strategy. The host
        /// receives this object, the locking service (created here if not yet present) and the info
        /// provider, and the four lifecycle handlers are attached before it is returned.
        /// </summary>
        private ExtendedDataVaultServiceHost CreateServiceHost()
        {
            var serviceImplType = typeof(DataSourceService);

            var context = GetTransportSecurityContext(Address, serviceImplType);
            ServiceEndpoint serviceEndpoint;
            ExtendedDataVaultServiceHost serviceHost = context.GetDataVaultServiceHost(out serviceEndpoint, this, LockingService, DataServiceHostInfoProvider);
            serviceHost.Description.Name = context.CreateServiceHostDescription(DataItemInfo.Name, serviceImplType);
            serviceHost.Opening += OnOpening;
            serviceHost.Opened += OnOpened;
            serviceHost.Closing += OnClosing;
            serviceHost.Closed += OnClosed;

            return serviceHost;
        }

        /// <summary>
        /// Builds the server strategy from the implementation type, the configured certificate
        /// version and the service address, and wraps it in a context for the IDataSourceService
        /// contract.
        /// </summary>
        private IDataVaultServerTransportSecurityContext<IDataSourceService> GetTransportSecurityContext(string address, Type serviceImplementation)
        {
            if (m_Context != null)
            {
                return m_Context;
            }
            IServerTransportSecurityStrategyParameters serverParams = new ServerTransportSecurityStrategyParameters(serviceImplementation, 
                m_TransportSecurityCertificateVersion,
                new DataServiceTransportSecurityStrategyInput(address));
            ITransportSecurityStrategyFactory strategyFactory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
            ServerTransportSecurityStrategy strategy = strategyFactory.CreateServerStrategy(serverParams);
            
            m_Context = new DataVaultServerTransportSecurityContext<IDataSourceService>(strategy);
            return m_Context;
        }

        private void OnOpened(object sender, EventArgs e)
        {
            // Schema info is updated only when the provider reports raw file information.
            if (DiscoveryRawFileInfo != null)
            {
                RawFileServerCoreModule.Instance.UpdateSchemaInfo(DataItemInfo.Name, DiscoveryRawFileInfo.SchemaVersion);
            }
            s_Log.InfoFormat("[{0}] Opened on address \"{1}\"", DataItemInfo.Name, Address);
        }
        
        private void OnClosed(object sender, EventArgs e)
        {
            // Disposes the locking service that was handed to the host when it was created, once
            // the host has closed.
            LockingService.Dispose();
            s_Log.InfoFormat("[{0}] Closed on address \"{1}\"", DataItemInfo.Name, Address);
        }
        
        /// <summary>
        /// Deregistration runs while the host is closing, before it is closed; the return value
        /// only controls the debug message.
        /// </summary>
        private void OnClosing(object sender, EventArgs e)
        {
            s_Log.DebugFormat("[{0}] Closing", DataItemInfo.Name);

            if (m_SuppressDiscoveryPublishing)
            {
                return;
            }

            if (DataVaultServerHostsExtensions.DeregisterFromDiscovery(this))
            {
                s_Log.DebugFormat("[{0}] Continue closing (after discontinue of subscription)", DataItemInfo.Name);
            }
        }
        
        /// <summary>
        /// Registration runs while the host is opening and uses ForcePublishFromDb; the return
        /// value only controls the debug message.
        /// </summary>
        private void OnOpening(object sender, EventArgs e)
        {
            s_Log.DebugFormat("[{0}] Opened (begin)", DataItemInfo.Name);

            if (m_SuppressDiscoveryPublishing)
            {
                return;
            }

            if (DataVaultServerHostsExtensions.RegisterInDiscovery(this, ForcePublishFromDb))
            {
                s_Log.DebugFormat("[{0}] Continue opening (after subscription)", DataItemInfo.Name);
            }
        }

        #endregion

        #region Implementation of IDataReceiverBase

        public CommunicationState State
        {
            get
            {
                // Reading State creates the service host if it does not exist yet.
                return CompatibleServiceHost.State;
            }
        }

        #endregion

        #region Implementation of IDataSource
        
        public IDataItemInfo DataItemInfo
        {
            get
            {
                return m_DataItemInfo;
            }
        }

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

        #endregion

        #region Implementation of IInProcessHost

        public IDataService InternalServiceInstance
        {
            // Returns null, so no in-process service instance is offered.
            get { return null; }
        }

        #endregion

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public IDiscoveryAccess DiscoveryAccess
        {
            get
            {
                return m_DiscoveryAccess;
            }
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
            // Returns null when publishing is suppressed, so callers must handle a missing
            // publisher.
            return m_SuppressDiscoveryPublishing ? null : new DataServiceHostPublisher(this);
        }

        public IInProcessInstance GetInProcessInstance()
        {
            return null;
        }

        public void InitializeEndpoints()
        {

        }

        public void Unpublish()
        {
            // Creates the info provider if needed and removes the publication through it.
            DataServiceHostInfoProvider.Unpublish();
        }

        #region Virtual Data Vault related

        public DataVaultConfiguration Configuration
        {
            get
            {
                return m_Configuration;
            }
        }

        #endregion

        #region LockingService

        /// <summary>
        /// Lazy loading of locking service
        /// </summary>
        public LockingService LockingService
        {
            // Created on first read from this vault's configuration and disposed in OnClosed.
            get { return m_LockingService ?? (m_LockingService = new LockingService(Configuration)); }
        }

        #endregion
        #endregion

        #region Implementation of IDataServiceHostDiscoveryPublisher

        public ServiceType DiscoveryServiceType
        {
            get
            {
                return m_DiscoveryServiceType;
            }
        }

        public string PublishedName
        {
            get
            {
                // For example, host "LAB01" and item "Vault A" publish as "LAB01/Vault A"; unlike
                // RelativeAddress, the name is not escaped.
                return HostName + "/" + DataItemInfo.Name;
            }
        }

        public string RelativeAddress
        {
            get
            {
                return Uri.EscapeDataString(DataItemInfo.Name);
            }
        }

        public string BaseAddress
        {
            get
            {
                return m_BaseAddress;
            }
        }

        public void Publish(DataServiceHost.PublishAction registerType, DataServiceHost.AccessDb accessDb)
        {
            // Defaults to asynchronous publishing.
            Publish(registerType, accessDb, DataServiceHost.PublishSync.Asynchronous);
        }

        public void Publish(DataServiceHost.PublishAction registerType, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous)
        {
            try
            {
                // If the info provider reports a duplicate, an opened host is closed, which also
                // runs the Closing deregistration and the Closed disposal, and the exception is
                // then rethrown to the caller.
                DataServiceHostInfoProvider.Publish(registerType, accessDb, synchronous);
            }
            catch (DuplicatePublicationException)
            {
                if (State == CommunicationState.Opened)
                {
                    // If our registration failed due to a duplicate registration disconnect the DataSource.
                    Close();
                }

                throw;
            }
        }

        public string HostName
        {
            get
            {
                return m_HostName;
            }
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            // The full service address serves as the text form, as used in log output and
            // diagnostics.
            return Address;
        }

        #endregion
    }
}
