/*
 * Hosts a data source inside the server's own process without any WCF endpoint, while still
 * meeting the host interfaces the server uses for endpoint hosts. Open creates the service
 * instance through the subclass's CreateInternalServiceInstance, and Close disposes it. State is
 * moved through the CommunicationState values by hand so callers can query it like a WCF host's.
 * GetInProcessInstance returns the host itself, and callers reach the instance through
 * InternalServiceInstance. Subclasses supply the instance, the discovery type, the locking
 * service, the publisher and the provider used to unpublish.
 */
using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The in-process host of a data source (the non-public hosts of the program's own process):
    /// no WCF endpoint, the service instance is created when the host opens and handed out through
    /// <see cref="IInProcessInstance.InternalServiceInstance"/>.
    /// </summary>
    internal abstract class DataSourceServiceHostBase : IDataVaultServiceHost, IDataServerServiceCompatibleServiceHost
    {
        private readonly IDataVaultServerController m_Controller;
        private readonly IDataItemInfo m_DataItemInfo;
        private readonly DataVaultConfiguration m_Configuration;
        private readonly Type m_ServiceImplementationType;
        private readonly IDiscoveryAccess m_DiscoveryAccess;
        private IDataService m_InternalServiceInstance;
        /// <summary>
        /// The state starts as Created, and only OpenInternal and CloseInternal change it.
        /// </summary>
        private CommunicationState m_State = CommunicationState.Created;

        protected DataSourceServiceHostBase(IDataVaultServerController dataVaultServerController, IDataItemInfo info,
                                            DataVaultConfiguration configuration, Type serviceImplementationType)
        {
            m_Controller = dataVaultServerController;
            m_DataItemInfo = info;
            m_Configuration = configuration;
            m_ServiceImplementationType = serviceImplementationType;
            // The discovery access is fetched from ServiceLocator once, here, so a registration
            // made after the host is built is not seen.
            m_DiscoveryAccess = ServiceLocator.GetService<IDiscoveryAccess>();
        }

        /// <summary>A new service instance working in this host.</summary>
        protected abstract IDataService CreateInternalServiceInstance();

        /// <summary>The provider that publishes this host in discovery.</summary>
        protected abstract IDataServiceHostInfoProvider DataServiceHostInfoProvider { get; }

        public abstract ServiceType DiscoveryServiceType { get; }

        public abstract LockingService LockingService { get; }

        public abstract IDataServiceHostPublisher GetPublisher();

        public IDataVaultServerController Controller
        {
            get { return m_Controller; }
        }

        public DataVaultConfiguration Configuration
        {
            get { return m_Configuration; }
        }

        public IDataItemInfo DataItemInfo
        {
            get { return m_DataItemInfo; }
        }

        public CommunicationState State
        {
            get { return m_State; }
        }

        /// <summary>An in-process host is not published, so the choice is not kept.</summary>
        public bool ForcePublishFromDb
        {
            set { }
        }

        public IDiscoveryAccess DiscoveryAccess
        {
            get { return m_DiscoveryAccess; }
        }

        public IDataService InternalServiceInstance
        {
            get { return m_InternalServiceInstance; }
        }

        /// <summary>
        /// Opening is set before the subclass creates the instance; if creation throws, State stays
        /// Opening and no new instance is stored.
        /// </summary>
        public void OpenInternal()
        {
            m_State = CommunicationState.Opening;
            m_InternalServiceInstance = CreateInternalServiceInstance();
            m_State = CommunicationState.Opened;
        }

        public void CloseInternal()
        {
            // The field is cleared before Dispose, so InternalServiceInstance already returns null
            // while the old instance is being disposed. An instance that is not IDisposable is
            // simply dropped. OnClosed runs only after State has reached Closed.
            m_State = CommunicationState.Closing;
            var disposable = m_InternalServiceInstance as IDisposable;
            m_InternalServiceInstance = null;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            m_State = CommunicationState.Closed;
            OnClosed();
        }

        /// <summary>Called when the host has closed.</summary>
        protected virtual void OnClosed()
        {
        }

        /// <summary>
        /// Abort and Close both run CloseInternal, so an abort also disposes the instance and calls
        /// OnClosed.
        /// </summary>
        public void Abort()
        {
            CloseInternal();
        }

        public void Open()
        {
            OpenInternal();
        }

        public void Close()
        {
            CloseInternal();
        }

        public IInProcessInstance GetInProcessInstance()
        {
            return this;
        }

        /// <summary>The host has no endpoint of its own.</summary>
        public void InitializeEndpoints()
        {
        }

        public void Unpublish()
        {
            // Removal from discovery goes through the subclass's provider and does not change
            // State or the service instance.
            DataServiceHostInfoProvider.Unpublish();
        }

        public override string ToString()
        {
            // Joins the implementation type's short name and the data item's name with a single
            // space; this needs DataItemInfo to be non-null.
            return m_ServiceImplementationType.Name + " " + DataItemInfo.Name;
        }
    }
}
