/*
 * Adapts the WCF ServiceHost for a Chromeleon 6 data source so that it also acts as an
 * IDataVaultServiceHost. The outer host supplies configuration, item info, Discovery access and
 * publisher when it is built, and info provider and publisher are wrapped in the delegating
 * Extended classes. Members for in-process use, controller access and locking throw instead of
 * returning a value.
 */
using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Client;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class ExtendedLegacyDataSourceServiceHost : ServiceHost, IDataVaultServiceHost, IDataServerServiceCompatibleServiceHost, ILockServiceProvider
    {
        private readonly DataVaultConfiguration m_Configuration;
        private readonly IDataItemInfo m_DataItemInfo;
        private readonly IDataServiceHostInfoProvider m_DataServiceHostInfoProvider;
        private readonly IDataServiceHostPublisher m_DataServiceHostPublisher;
        private readonly IDiscoveryAccess m_DiscoveryAccess;


        /// <summary>
        /// The base ServiceHost is built from the service type, so WCF creates service instances
        /// itself. The other values are copied from dataVaultServiceHost once, in this constructor.
        /// </summary>
        public ExtendedLegacyDataSourceServiceHost(Type serviceImplType, IDataVaultServiceHost dataVaultServiceHost, IDataServiceHostInfoProvider dataServiceHostInfoProvider) :
            base(serviceImplType)
        {
            m_DataItemInfo = dataVaultServiceHost.DataItemInfo;
            m_DiscoveryAccess = dataVaultServiceHost.DiscoveryAccess;
            m_Configuration = dataVaultServiceHost.Configuration;

            m_DataServiceHostInfoProvider = new ExtendedLegacyDataSourceInfoProvider(dataServiceHostInfoProvider);

            // GetPublisher may return null, and the wrapper turns Register and DeRegister into
            // no-ops in that case.
            m_DataServiceHostPublisher = new ExtendedDataServiceHostPublisher(dataVaultServiceHost.GetPublisher());
        }


        public IDataVaultServerController Controller
        {
            get
            {
                // Always throws NotImplementedException. The null becomes the params array itself,
                // so the message gets the getter's name from reflection and "[]" as the parameter
                // list.
                CallerExceptionUtil.ThrowCallerException(
                    System.Reflection.MethodBase.GetCurrentMethod().Name, null);

                // Never reached and only there so the getter returns a value.
                return null;
            }
        }

        public LockingService LockingService
        {
            get { throw new InvalidOperationException(string.Format("{0} does not provide a Locking Service instance.", GetType().FullName)); }
        }

        public void Unpublish()
        {
            m_DataServiceHostInfoProvider.Unpublish();
        }


        #region Implementation of IDataVaultServiceHost

        /// <summary>
        /// Gets the Configuration used for setting up the service host.
        /// </summary>
        public DataVaultConfiguration Configuration
        {
            get { return m_Configuration; }
        }

        /// <summary>
        /// Gets the information object of the Data Source.
        /// </summary>
        public IDataItemInfo DataItemInfo
        {
            get
            {
                return m_DataItemInfo;
            }
        }

        public bool ForcePublishFromDb
        {
            // The value is thrown away and there is no getter, so forced database publishing is
            // not stored on this host.
            set { }
        }

        /// <summary>
        /// Gets the reference to the Discovery access
        /// </summary>
        public IDiscoveryAccess DiscoveryAccess
        {
            get { return m_DiscoveryAccess; }
        }

        /// <summary>
        /// Gets the publisher instance.
        /// </summary>
        /// <returns>The publisher instance.</returns>
        public IDataServiceHostPublisher GetPublisher()
        {
            return m_DataServiceHostPublisher;
        }

        /// <summary>
        /// Gets the instance of the implementation of IDataService. Is null if no in process communication is possible.
        /// </summary>
        /// <returns></returns>
        public IInProcessInstance GetInProcessInstance()
        {
            // This host gives no in-process instance, so the call always throws instead of
            // returning null.
            throw new InvalidOperationException(string.Format("{0} cannot be used as in process instance.", GetType().FullName));
        }

        /// <summary>
        /// Is called to initialize the endpoints.
        /// </summary>
        public void InitializeEndpoints()
        {
        }

        /// <summary>
        /// InternalServiceInstance, OpenInternal and CloseInternal all throw
        /// InvalidOperationException and name the concrete type in the message.
        /// </summary>
        public IDataService InternalServiceInstance
        {
            get { throw new InvalidOperationException(string.Format("{0} cannot be used as in process instance.", GetType().FullName)); }
        }

        public void OpenInternal()
        {
            throw new InvalidOperationException(string.Format("{0} cannot be used as in process instance.", GetType().FullName));
        }

        public void CloseInternal()
        {
            throw new InvalidOperationException(string.Format("{0} cannot be used as in process instance.", GetType().FullName));
        }

        #endregion
    }
}
