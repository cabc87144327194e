/*
 * Adapts a bare WCF ServiceHostBase to the compatible service host contract, so it can be handled
 * like the other data service hosts. Only the lifecycle members reach the wrapped host: Open,
 * Close, Abort and State. Discovery access is resolved through the service locator. The identity
 * is a fixed placeholder, and the controller and internal instance are null. Publishing,
 * in-process access, endpoint setup, internal open and close, and locking all throw
 * NotSupportedException, so callers must not use the wrapper where a vault host is needed.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Client;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class UnknownSourceCompatibleServiceHostWrapper : IDataServerServiceCompatibleServiceHost
    {
        private readonly ServiceHostBase m_ServiceHost;
        private readonly IDataVaultServerController m_Controller;
        private readonly IDiscoveryAccess m_DiscoveryAccess;
        private readonly IDataService m_InternalServiceInstance;
        private readonly IDataItemInfo m_DataItemInfo;

        public UnknownSourceCompatibleServiceHostWrapper(ServiceHostBase serviceHost)
        {
            // Resolved once during construction, and the DiscoveryAccess getter returns this same
            // instance.
            m_DiscoveryAccess = ServiceLocator.GetService<IDiscoveryAccess>();

            m_ServiceHost = serviceHost;
            m_InternalServiceInstance = null;

            m_Controller = null;

            // Both ids are Guid.Empty and the type is Unknown, the same for every wrapper
            // regardless of which host it wraps.
            m_DataItemInfo = new DataItemInfo(Guid.Empty, Guid.Empty,
                ItemTypeId.Unknown, "Unknown Data Server Service Host");
        }

        #region IDataServiceHostController Members

        public IDataVaultServerController Controller
        {
            get { return m_Controller; }
        }

        #endregion

        #region IInProcessInstance Members

        public IDataService InternalServiceInstance
        {
            get { return m_InternalServiceInstance; }
        }

        public void OpenInternal()
        {
            throw new NotSupportedException();
        }

        public void CloseInternal()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IDataServiceHost Members

        /// <summary>
        /// Read straight from the wrapped host, so it follows that host's WCF lifecycle with no
        /// separate tracking.
        /// </summary>
        public CommunicationState State { get { return m_ServiceHost.State; } }

        public IDataItemInfo DataItemInfo
        {
            get { return m_DataItemInfo; }
        }

        public bool ForcePublishFromDb
        {
            // The assigned value is discarded, because this wrapper has no publisher that could
            // use it.
            set { }
        }

        public IDiscoveryAccess DiscoveryAccess
        {
            get { return m_DiscoveryAccess; }
        }

        public void Abort()
        {
            m_ServiceHost.Abort();
        }

        public void Open()
        {
            m_ServiceHost.Open();
        }

        public void Close()
        {
            m_ServiceHost.Close();
        }

        public IDataServiceHostPublisher GetPublisher()
        {
            throw new NotSupportedException();
        }

        public IInProcessInstance GetInProcessInstance()
        {
            throw new NotSupportedException();
        }

        public void InitializeEndpoints()
        {
            throw new NotSupportedException();
        }

        public LockingService LockingService
        {
            get { throw new NotSupportedException(); }
        }

        #endregion
    }
}
