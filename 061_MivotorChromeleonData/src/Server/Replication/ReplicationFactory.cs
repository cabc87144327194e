using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
	/// <summary>
	/// Builds replication engines, data access objects and service clients, and resolves raw file
	/// clients for local or load-balanced remote data vaults.
	/// </summary>
	internal class ReplicationFactory : IReplicationFactory
	{
		private static readonly ILog s_Log = LogManager.GetLogger(typeof (ReplicationFactory));
		private readonly ITxpStoreManager m_TxpStoreManager;
		private ITxpServiceCache m_ServiceCache;

		public ReplicationFactory(ITxpStoreManager txpStoreManager)
		{
			if (txpStoreManager == null)
			{
				throw new ArgumentNullException("txpStoreManager");
			}
			m_TxpStoreManager = txpStoreManager;
		}

		/// <summary>
		/// Tells if the given NetVaultUri is new slave of the local server.
		/// </summary>
		/// <param name="dataVaultUri"> </param>
		/// <returns> True if this is a slave server. </returns>
		private bool IsSlaveOfGivenNetVaultUri(Uri dataVaultUri)
		{
			IDataVaultLoadBalancer syncItemList = GetDataVaultLoadBalancer(dataVaultUri);

			// True when any load balancer entry names this host; an empty balancer gives false.
			bool result = syncItemList.Any(item => UriHelper.IsHostLocal(item.HostName));
			return result;
		}

		/// <see cref="IReplicationFactory.CreateSequenceEngine"/>
		public ISequenceEngine CreateSequenceEngine(TxpItemId txpItemId)
		{
			s_Log.InfoFormat("New sequence engine created for: {0}", txpItemId.XVaultItemId);
			var txpLogger = new ReplicationLogger(txpItemId, m_TxpStoreManager);

			// Log transactions only on server side (not on slave side).
			var isProcessedOnReceiver = true;
			// Passes itself as the factory, so the engine creates its further clients through this
			// instance.
			var sequenceEngine = new SequenceEngine(m_TxpStoreManager, this, txpItemId, txpLogger, isProcessedOnReceiver);
			return sequenceEngine;
		}

		/// <summary>
		/// Creates a new database access instance for accessing the given netvauult.
		/// </summary>
		/// <param name="dataVaultUri"> Data vault to acesss. </param>
		/// <returns> </returns>
		public IDataBaseAccess CreateDataBaseAccess(Uri dataVaultUri)
		{
			if (dataVaultUri == null)
			{
				throw new ArgumentNullException("dataVaultUri");
			}
			IDataVaultServiceFacadeFactory factory = GetDataVaultServiceFacadeFactory();
			return new DataBaseAccess(dataVaultUri, factory);
		}

		public ILoadBalancedTxpExecutionClient CreateLoadBalancedTxpExecutionClient(
			IDataVaultLoadBalancer dataVaultLoadBalancer)
		{
			if (dataVaultLoadBalancer == null)
			{
				throw new ArgumentNullException("dataVaultLoadBalancer");
			}
			return LoadBalancedTxpExecutionClient.Create(dataVaultLoadBalancer);
		}

		/// <summary>
		/// Creates a related TxpServiceClient for a given backup server.
		/// </summary>
		/// <param name="dataVaultUri"> The replactionUri of the backup server. </param>
		/// <returns> Interface for accessing the Txp executionservice. </returns>
		public ITxpExecutionServiceClient CreateTxpServiceClient(Uri dataVaultUri)
		{
			if (dataVaultUri == null)
			{
				throw new ArgumentNullException("dataVaultUri");
			}
			return CreateTxpServiceClient(dataVaultUri.Host);
		}

		/// <summary>
		/// Connects by host name only, so two data vault URIs on the same host get equivalent
		/// clients.
		/// </summary>
		public ITxpExecutionServiceClient CreateTxpServiceClient(String hostName)
		{
			if (String.IsNullOrEmpty(hostName))
			{
				// Rejects both null and empty host names with the same exception type.
				throw new StringArgumentNullOrEmptyException("");
			}
			return TxpExecutionServiceClient.Create(hostName);
		}

		/// <see cref="IReplicationFactory.GetRemoteRawFileClient(Uri )"/>
		public IRawFileClient GetRemoteRawFileClient(IDataVaultLoadBalancer dataVaultLoadBalancer, Uri dataVaultUri)
		{
			// Get load balanced datavault informations.
			DataVaultProperties dataVaultPropertiesOfRedirectedItem = GetDataVaultProperties(dataVaultUri);
			// A null result can come from the cache or from the local TxpService; both end here as
			// a DataException.
			if (dataVaultPropertiesOfRedirectedItem == null)
			{
				throw new DataException(
					string.Format(CultureInfo.CurrentCulture, Resources.CouldNotLoadDataVaultProperties, dataVaultUri));
			}

			// Keeps only discovered vaults whose Id matches the redirected vault; null entries are
			// skipped.
			var dataDiscoveryClient = new DataDiscoveryClient(false);
			var dataVaultDiscoveryDataList = new List<DataVaultDiscoveryData>();
			foreach (DataVaultDiscoveryData discoveryData in dataDiscoveryClient.GetDataVaultsData())
			{
				if (discoveryData != null && discoveryData.Id == dataVaultPropertiesOfRedirectedItem.Id)
				{
					dataVaultDiscoveryDataList.Add(discoveryData);
				}
			}

			// Exactly one match is required: none means the vault is not discoverable, more than
			// one means the Id is ambiguous and the data layer version cannot be picked.
			if (dataVaultDiscoveryDataList.Count == 0)
			{
				throw new InvalidOperationException(Resources.NoDataVaultForId);
			}
			if (dataVaultDiscoveryDataList.Count > 1)
			{
				throw new InvalidOperationException(Resources.DuplicatedDataVaultId);
			}

			DataVaultDiscoveryData dataVaultDiscoveryData = dataVaultDiscoveryDataList[0];

			// The install command is built from the remote properties, while the data layer
			// version comes from discovery.
			var discoveryInformation = new DatasourceDiscoveryInformation(dataVaultUri.ItemName(),
				dataVaultPropertiesOfRedirectedItem.Id,
				dataVaultPropertiesOfRedirectedItem.FileRootPath,
				dataVaultPropertiesOfRedirectedItem.SchemaVersion);
			var installDatasourceCommand = new InstallDatasourceCommand(discoveryInformation);

			// This client will load balance accross all data vault running on different servers
			return new RawFileClientExt(dataVaultLoadBalancer, dataVaultDiscoveryData.DataLayerVersion,
				installDatasourceCommand, ApplicationHint.ServerCommit);
		}

		private DataVaultProperties GetDataVaultProperties(Uri dataVaultUri)
		{
			DataVaultProperties result = null;
			// Prefers the service cache when one is registered; otherwise every call asks the
			// local TxpService again.
			if (TxpServiceCache != null)
			{
				result = TxpServiceCache.GetOrAddCachedDataVaultProperties(dataVaultUri);
			}
			else
			{
				// Use the local host to access any TxpService.
				// Reason is that dataVaultUri can point anywhere including different Chromeleon version.
				ITxpExecutionServiceClient txpExecutionService = TxpExecutionServiceClient.Create(UriHelper.LocalHostName);
				result = txpExecutionService.GetDataVaultProperties(dataVaultUri);
			}
			return result;
		}

		private ITxpServiceCache TxpServiceCache
		{
			// Resolved lazily on first use. While the locator returns null the field stays null,
			// so the lookup repeats on each access.
			get { return m_ServiceCache ?? (m_ServiceCache = ServiceLocator.GetService<ITxpServiceCache>()); }
		}

		/// <see cref="IReplicationFactory.GetRemoteRawFileClient(Uri )"/>
		public IRawFileClient GetRemoteRawFileClient(Uri redirectedItemUrl)
		{
			if (redirectedItemUrl == null)
			{
				throw new ArgumentNullException("redirectedItemUrl");
			}

			// Point to all dataVaultUrls.
			Uri dataVaultUrl = redirectedItemUrl.GetDataVaultUrl();

			// Get load balanced datavault informations.
			IDataVaultLoadBalancer dataVaultLoadBalancer = GetDataVaultLoadBalancer(dataVaultUrl);
			return GetRemoteRawFileClient(dataVaultLoadBalancer, dataVaultUrl);
		}

		/// <summary>
		/// This client will be executed on the LOCAL server. 
		/// </summary>
		/// <param name="txpItemId"> </param>
		public IRemoteSequenceClientWcfExecutor CreateRemoteSequenceClientWcfExecutor(TxpItemId txpItemId)
		{
			return new RemoteSequenceEngineClientWcfExecutor(txpItemId, this);
		}

		/// <see cref="IReplicationFactory.GetLocalRawFileClient(Uri )"/>
		public ILocalRawFileClient GetLocalRawFileClient(Uri dataVaultUri)
		{
			IDataVaultServiceFacadeFactory factory = GetDataVaultServiceFacadeFactory();
			return GetLocalRawFileClient(dataVaultUri, factory);
		}

		/// <see cref="IReplicationFactory.GetLocalRawFileClient( Uri, IDataVaultServiceFacadeFactory )"/>
		public ILocalRawFileClient GetLocalRawFileClient(Uri dataVaultUri, IDataVaultServiceFacadeFactory factory)
		{
			if (dataVaultUri == null)
			{
				throw new ArgumentNullException("dataVaultUri");
			}
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}

			// A remote host is allowed only when this host is one of the vault's load balancer
			// entries; this requires a balancer lookup for that URI.
			if (!UriHelper.IsHostLocal(dataVaultUri.DnsSafeHost))
			{
				bool isSlave = IsSlaveOfGivenNetVaultUri(dataVaultUri);
				if (!isSlave)
				{
					String exceptionText = String.Format(Resources.LocalHostIsNoLoadBalancerForUrl,
						UriHelper.LocalHostName, dataVaultUri);
					throw new InvalidOperationException(exceptionText);
				}
			}

			// Each call builds a new DataBaseAccess, so clients do not share database access
			// instances.
			IDataBaseAccess dataBaseAccess = new DataBaseAccess(dataVaultUri, factory);

			var rfc = new LocalRawFileClient(dataBaseAccess);
			return rfc;
		}

		/// <summary>
		/// Provides a dataVaultLoadbalancer object.
		/// </summary>
		/// <param name="dataVaultUri"> The uri pointing to the datavault. </param>
		/// <returns> </returns>
		public IDataVaultLoadBalancer GetDataVaultLoadBalancer(Uri dataVaultUri)
		{
			// Only looks up the balancer; with startServer false the lookup is asked not to start
			// a server.
			const bool startServer = false;
			return DataVaultLoadBalancerManager.GetDataVaultLoadBalancer(dataVaultUri, startServer);
		}

		public IDataVaultServiceFacadeFactory GetDataVaultServiceFacadeFactory()
		{
			// Creates a wrapper which caches DataVaultService object as long the wrapper instance is still in memory.
			return new DataVaultServiceFacadeFactory();
		}
	}
}
