using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Client;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The in-process host of the data vault server's own service (its identity, its vaults and
    /// their configuration): no WCF endpoint and no discovery entry; the service instance is created
    /// when the host opens.
    /// </summary>
    internal class DataServerServiceHost : IDataServerServiceCompatibleServiceHost
    {
        private readonly IDataVaultServerController m_Controller;
        private readonly IDataItemInfo m_DataItemInfo;
        private readonly IDiscoveryAccess m_DiscoveryAccess;
        private IDataService m_InternalServiceInstance;
        private CommunicationState m_State = CommunicationState.Created;

        public DataServerServiceHost(IDataVaultServerController controller, DataItemInfo serverInfo)
        {
            m_Controller = controller;
            m_DataItemInfo = serverInfo;
            m_DiscoveryAccess = ServiceLocator.GetService<IDiscoveryAccess>();
        }

        public IDataVaultServerController Controller
        {
            get { return m_Controller; }
        }

        public IDataItemInfo DataItemInfo
        {
            get { return m_DataItemInfo; }
        }

        public CommunicationState State
        {
            get { return m_State; }
        }

        /// <summary>The host is not published, so the choice is not kept.</summary>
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

        /// <summary>The server holds no locks; its vaults do.</summary>
        public LockingService LockingService
        {
            get { throw new NotSupportedException(); }
        }

        public void OpenInternal()
        {
            m_State = CommunicationState.Opening;
            m_InternalServiceInstance = new DataServerService(this);
            m_State = CommunicationState.Opened;
        }

        public void CloseInternal()
        {
            m_State = CommunicationState.Closing;
            var disposable = m_InternalServiceInstance as IDisposable;
            m_InternalServiceInstance = null;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            m_State = CommunicationState.Closed;
        }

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

        public IDataServiceHostPublisher GetPublisher()
        {
            return null;
        }

        public IInProcessInstance GetInProcessInstance()
        {
            return this;
        }

        /// <summary>The host has no endpoint of its own.</summary>
        public void InitializeEndpoints()
        {
        }

        public override string ToString()
        {
            return typeof(DataServerService).Name + " " + DataItemInfo.Name;
        }
    }
}
