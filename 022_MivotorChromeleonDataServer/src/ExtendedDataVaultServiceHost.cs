/*
 * A ServiceHost that stands in for a single data vault service host. At construction it copies the
 * item info, discovery access and vault configuration from the host it wraps and keeps an optional
 * locking service. It also wraps the given info provider in an ExtendedDataVaultInfoProvider and
 * wraps the wrapped host's publisher. Unpublish passes through that info provider, the Controller
 * getter hands off to CallerExceptionUtil, and the in-process members throw
 * InvalidOperationException.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;


namespace Mivotor.Chromeleon.Data.Server
{
	internal class ExtendedDataVaultServiceHost : ServiceHost, IDataVaultServiceHost, IDataServerServiceCompatibleServiceHost
	{
		#region Private instance fields

		private readonly DataVaultConfiguration m_Configuration;
		private readonly IDataItemInfo m_DataItemInfo;
		private readonly IDataVaultServiceInfoProvider m_DataServiceHostInfoProvider;
		private readonly IDataServiceHostPublisher m_DataServiceHostPublisher;
		private readonly IDiscoveryAccess m_DiscoveryAccess;
        private readonly LockingService m_LockingService;

		#endregion

		#region Constructor

		/// <summary>
		/// Passes null as the locking service, so LockingService returns null for hosts built
		/// through this constructor.
		/// </summary>
		public ExtendedDataVaultServiceHost ( Type serviceImplType, IDataVaultServiceHost dataVaultServiceHost, IDataVaultServiceInfoProvider dataServiceHostInfoProvider ) : this ( serviceImplType, dataVaultServiceHost, null, dataServiceHostInfoProvider )
        {
        }

        public ExtendedDataVaultServiceHost ( Type serviceImplType, IDataVaultServiceHost dataVaultServiceHost, LockingService lockingService, IDataVaultServiceInfoProvider dataServiceHostInfoProvider )
			: base ( serviceImplType )
		{
			m_DataItemInfo = dataVaultServiceHost.DataItemInfo;
			m_DiscoveryAccess = dataVaultServiceHost.DiscoveryAccess;
			m_Configuration = dataVaultServiceHost.Configuration;
			m_LockingService = lockingService;
			// Wrapping limits the provider to remote configuration reads and Unpublish; its other
			// calls throw.
			m_DataServiceHostInfoProvider = new ExtendedDataVaultInfoProvider(dataServiceHostInfoProvider);
			m_DataServiceHostPublisher = new ExtendedDataServiceHostPublisher (dataVaultServiceHost.GetPublisher ());
		}

		#endregion
		
		#region Public interface

		public IDataVaultServerController Controller
		{
			get
			{
				// GetCurrentMethod here is the property getter, so the name passed is
				// get_Controller. The null below is returned only if that call comes back.
				CallerExceptionUtil.ThrowCallerException ( MethodBase.GetCurrentMethod().Name );
				return null;
			}
		}

		public LockingService LockingService
		{
			get { return m_LockingService; }
		}
		
		/// <summary>
		/// Reaches the original provider's Unpublish through the ExtendedDataVaultInfoProvider
		/// wrapper.
		/// </summary>
		public void Unpublish ()
		{
			m_DataServiceHostInfoProvider.Unpublish ();
		}

		#endregion

		#region IDataVaultServiceHost

		public DataVaultConfiguration Configuration
		{
			get { return m_Configuration; }
		}

		public IDataItemInfo DataItemInfo
		{
			get { return m_DataItemInfo; }
		}

		/// <summary>
		/// The assigned value is discarded.
		/// </summary>
		public bool ForcePublishFromDb { set {} }

		public IDiscoveryAccess DiscoveryAccess
		{
			get { return m_DiscoveryAccess; }
		}

		public IDataServiceHostPublisher GetPublisher ()
		{
			return m_DataServiceHostPublisher;
		}

		public IInProcessInstance GetInProcessInstance ()
		{
			throw new InvalidOperationException ( string.Format ( "{0} cannot be used as in process instance.", GetType ().FullName) );
		}

		public void InitializeEndpoints ()
		{
			// do nothing here. This class is never used as an actual ServiceHost. It is used as a wrapper only.
		}

		#endregion

		#region Unsupported operations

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
