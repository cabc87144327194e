using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using log4net;
using System;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
	public class RemoteDataVaultVersionsQuery
	{
		private static readonly ILog s_Log = LogManager.GetLogger(typeof(RemoteDataVaultVersionsQuery));
		/// <summary>
		/// The same constant is the threshold for both the data layer version and the schema
		/// version in the final check.
		/// </summary>
		private static readonly Version s_DataLayerVersionWithWanImprovements = SchemaVersions.VersionWithWanReplication;
		private IDataVaultUriDiscovery m_DataVaultUriDiscovery;
		private IDataVaultUriServerClient m_DataVaultUriServerClient;
		private readonly ITxpServiceCache m_ServiceCache;

		public RemoteDataVaultVersionsQuery(ITxpServiceCache txpServiceCache)
		{
			m_ServiceCache = txpServiceCache;
		}

		/// <summary>
		/// Returns true if the remote data vault is supporting replication service, false otherwise.
		/// </summary>
		/// <param name="requestedDataVaultUrl">The requested data vault url.</param>
		public bool IsDataVaultSupportingReplicationService(Uri requestedDataVaultUrl)
		{
			if (null == requestedDataVaultUrl)
			{
				throw new ArgumentNullException("requestedDataVaultUrl");
			}
			try
			{
				Version dataLayerVersion = null;
				Version databaseSchemaVersion = null;
				//Try 1:
				s_Log.Debug("Getting data vault discovery data");
				var data = GetDataVaultDiscoveryData(requestedDataVaultUrl);
				s_Log.Debug("Data vault discovery data retrieved");
				if (data != null)
				{
					dataLayerVersion = data.DataLayerVersion;
					databaseSchemaVersion = data.DatabaseSchemaVersion;
				}


				//Try 2:
				if (null == dataLayerVersion || dataLayerVersion == new Version(1, 0, 0, 0) ||
					null == databaseSchemaVersion || databaseSchemaVersion == new Version(1, 0, 0, 0))
				{
					s_Log.Debug("Getting DataVaultService data vault data");
					var serviceData = GetDataVaultServiceDataVaultData(requestedDataVaultUrl, databaseSchemaVersion);
					s_Log.Debug("DataVaultService data vault data retrieved");
					if (serviceData != null)
					{
						dataLayerVersion = serviceData.DataLayerVersion ?? new Version(1, 0, 0, 0);
						databaseSchemaVersion = serviceData.DatabaseSchemaVersion ?? new Version(1, 0, 0, 0);
					}
				}

				// Both versions must be known and at least the threshold; for example, a data
				// layer at the threshold with a null schema gives false.
				return null != dataLayerVersion &&
					   dataLayerVersion >= s_DataLayerVersionWithWanImprovements &&
					   null != databaseSchemaVersion &&
					   databaseSchemaVersion >= SchemaVersions.VersionWithWanReplication;
			}
			catch (Exception ex)
			{
				s_Log.Error(string.Format("Cannot evaluate replication framework support for {0}. ", requestedDataVaultUrl), ex);
				// The error is logged with the URL and rethrown unchanged, so callers see the
				// original exception.
				throw;
			}
		}

		private DataVaultDiscoveryData GetDataVaultDiscoveryData(Uri requestedDataVaultUrl)
		{
			var discovered = DataVaultUriDiscovery.GetDataVaultDiscoveryData(requestedDataVaultUrl);
			return discovered;
		}

		private IDataVaultUriDiscovery DataVaultUriDiscovery
		{
			get
			{
				return m_DataVaultUriDiscovery ??
					   (m_DataVaultUriDiscovery = ServiceLocator.GetService<IDataVaultUriDiscovery>());
			}
		}

		private DataVaultData GetDataVaultServiceDataVaultData(Uri requestedDataVaultUrl, Version knownSchemaVersionFromDisovery)
		{
			DataVaultData result = new DataVaultData() { DatabaseSchemaVersion = knownSchemaVersionFromDisovery };

			s_Log.Debug("Get data vault data layer version");
			var dataLayerVersion = DataVaultUriServerClient.GetDataVaultDataLayerVersion(requestedDataVaultUrl);
			s_Log.Debug("Data vault data layer version retrieved");

			result.DataLayerVersion = dataLayerVersion;
			if (null == knownSchemaVersionFromDisovery || knownSchemaVersionFromDisovery == new Version(1, 0, 0, 0) && dataLayerVersion >= s_DataLayerVersionWithWanImprovements)
			{
				DataVaultProperties properties;
				if (m_ServiceCache != null)
				{
					properties = m_ServiceCache.GetOrAddCachedDataVaultProperties(requestedDataVaultUrl);
				}
				else
				{
					s_Log.DebugFormat("Create txp execution service client for: {0}", Environment.MachineName);
					var executionClient = TxpExecutionServiceClient.Create(Environment.MachineName);
					s_Log.Debug("Get data vault properties");
					properties = executionClient.GetDataVaultProperties(requestedDataVaultUrl);
					s_Log.Debug("Data vault properties retrieved");
				}
				// A null properties reply leaves the discovered schema version in the result.
				if (properties != null)
				{
					result.DatabaseSchemaVersion = properties.SchemaVersion;
				}
			}
			return result;
		}

		private IDataVaultUriServerClient DataVaultUriServerClient
		{
			get
			{
				return m_DataVaultUriServerClient ??
					(m_DataVaultUriServerClient = ServiceLocator.GetService<IDataVaultUriServerClient>());
			}
		}
	}
}
