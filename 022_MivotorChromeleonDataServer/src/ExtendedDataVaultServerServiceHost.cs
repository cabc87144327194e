/*
 * A ServiceHost that stands in for a data vault server host without opening endpoints of its own.
 * It copies the data item info and discovery access from the host it wraps. It wraps the supplied
 * controller, together with a fixed configuration, in an ExtendedDataVaultServerServiceController,
 * and wraps the wrapped host's publisher in an ExtendedDataServiceHostPublisher. LockingService
 * and the in-process members throw InvalidOperationException, while InitializeEndpoints and the
 * ForcePublishFromDb setter do nothing.
 */
using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;


namespace Mivotor.Chromeleon.Data.Server
{
	internal class ExtendedDataVaultServerServiceHost : ServiceHost, IDataServerServiceCompatibleServiceHost
	{
		#region Private fields

		private readonly IDataVaultServerController m_Controller;
		private readonly IDataItemInfo m_DataItemInfo;
		private readonly ExtendedDataServiceHostPublisher m_DataServiceHostPublisher;
		private readonly IDiscoveryAccess m_DiscoveryAccess;

		#endregion

		#region Constructor

		/// <summary>
		/// The chained constructor runs first, so the item info and discovery access are already
		/// set when the controller and publisher are created.
		/// </summary>
		public ExtendedDataVaultServerServiceHost(Type serviceImplType, IDataServiceHost dataVaultServiceHost,
			DataVaultServiceConfiguration dataVaultServiceConfiguration, IDataVaultServerController dataVaultServerServiceController)
			: this(serviceImplType, dataVaultServiceHost)
		{
			m_Controller = new ExtendedDataVaultServerServiceController(dataVaultServiceConfiguration, dataVaultServerServiceController);
			m_DataServiceHostPublisher = new ExtendedDataServiceHostPublisher(dataVaultServiceHost.GetPublisher());
		}

		/// <summary>
		/// Used on its own, this constructor leaves the controller and publisher null, so
		/// Controller and GetPublisher then return null.
		/// </summary>
		public ExtendedDataVaultServerServiceHost(Type serviceImplType, IDataServiceHost dataVaultServiceHost)
			: base(serviceImplType)
		{
			m_DataItemInfo = dataVaultServiceHost.DataItemInfo;
			m_DiscoveryAccess = dataVaultServiceHost.DiscoveryAccess;
		}

		#endregion

		#region Public interface

		public IDataVaultServerController Controller
		{
			get { return m_Controller; }
		}

		public LockingService LockingService
		{
			get
			{
				throw new InvalidOperationException(string.Format("{0} does not provide a Locking Service instance.", GetType().FullName));
			}
		}

		#endregion

		#region IDataVaultServiceHost

		public IDataItemInfo DataItemInfo
		{
			get { return m_DataItemInfo; }
		}

		/// <summary>
		/// The assigned value is discarded, and with no getter there is nothing to read back.
		/// </summary>
		public bool ForcePublishFromDb { set { }}

		public IDiscoveryAccess DiscoveryAccess
		{
			get { return m_DiscoveryAccess; }
		}

		public IDataServiceHostPublisher GetPublisher()
		{
			return m_DataServiceHostPublisher;
		}

		public IInProcessInstance GetInProcessInstance()
		{
			throw new InvalidOperationException(string.Format("{0} cannot be used as in process instance.", GetType().FullName));
		}

		public void InitializeEndpoints()
		{
			// do nothing here. This class is never used as an actual ServiceHost. It is just a wrapper.
		}
		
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
