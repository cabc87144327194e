using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Threading;
using Brimerel.Chromeleon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The adapter's connection to the database of its data vault: the connection manager, the
    /// data vault service and the mappers that work on it, opened when the first query needs them.
    /// </summary>
    internal partial class DbConnectionAdapter
    {
        private EventHandler<EventArgs> ta;
        private EventHandler<EventArgs> tb;

        private VersionCompatibility m_Compatibility;
        private Chromeleon7DataVaultSettingsAndConfiguration m_Chromeleon7Settings;

        private static log4net.ILog Log
        {
            get { return s_Log; }
        }

        private static log4net.ILog PerformanceLog
        {
            get { return s_PerformanceLog; }
        }

        /// <summary>
        /// The connection to the vault's database. It is made (not opened) when first asked for,
        /// from the connection parameters, and serves the adapter and all its mappers until the
        /// adapter is disposed.
        /// </summary>
        public ConnectionManager ConnectionManager
        {
            get
            {
                return m_ConnectionManager ?? (m_ConnectionManager = new ConnectionManager(
                    m_ConnectionParameters.AdoProvider, m_ConnectionParameters.ConnectionString, m_DataSourceInfo.Name,
                    m_ConnectionParameters.Encrypted, m_ConnectionParameters.SchemaName ?? string.Empty));
            }
        }

        /// <summary>The commands of the adapter itself (transaction numbers, identities, audit trail).</summary>
        private CommandManager CommandManager
        {
            get { return m_CommandManager ?? (m_CommandManager = new CommandManager(ConnectionManager, this)); }
        }

        /// <summary>Turns database and service errors into the exceptions the adapter's callers expect.</summary>
        public DataVaultExceptionHelper ExceptionHelper
        {
            get { return m_ExceptionHelper ?? (m_ExceptionHelper = DataVaultExceptionHelper.CreateExceptionHelper(ConnectionManager)); }
        }

        /// <summary>The data vault this adapter connects to, as its host listed it.</summary>
        public DataItemInfo DataSourceInfo
        {
            get { return m_DataSourceInfo; }
        }

        private Chromeleon7DataVaultConnectionParameters Chromeleon7ConnectionParameters
        {
            get { return m_ConnectionParameters; }
        }

        /// <summary>The mapper of the data vault item itself.</summary>
        private DataSourceMapper DataSourceAdapter
        {
            get { return m_DataSourceAdapter ?? (m_DataSourceAdapter = (DataSourceMapper)ItemAdapter(typeof(IDataSource))); }
        }

        /// <summary>
        /// The settings of the vault, read from its database when first asked for; a new value
        /// replaces them for the adapter and its data vault mapper.
        /// </summary>
        private Chromeleon7DataVaultSettingsAndConfiguration Chromeleon7Settings
        {
            get
            {
                if (m_Chromeleon7Settings == null)
                {
                    m_Chromeleon7Settings = DataSourceAdapter.Settings;
                }
                return m_Chromeleon7Settings;
            }
            set
            {
                m_Chromeleon7Settings = value;
                if (value != null)
                {
                    DataSourceAdapter.Settings = value;
                }
            }
        }

        private DataDiscoveryClient DiscoveryClient { get; set; }

        internal DataTransfer.DataTransferMapping DataTransferMapping { get; private set; }

        /// <summary>The item mappers by the item interface they map.</summary>
        private Dictionary<Type, CacheItemMapper> ItemAdapters
        {
            get { return m_ItemAdapters; }
        }

        /// <summary>The mapper of an item's type.</summary>
        internal CacheItemMapper ItemAdapter(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            return ItemAdapter(ItemTypeCollection.KnownTypes[item.GetType()].InterfaceType);
        }

        /// <summary>The service that saves, commits and rolls back on the adapter's connection.</summary>
        public DataVaultService DataVaultService
        {
            get
            {
                Connect();
                return m_DataVaultService;
            }
        }

        private CurrentTransactionNumberManager CurrentTransactionNumberManager
        {
            get { return m_CurrentTransactionNumberManager ?? (m_CurrentTransactionNumberManager = new CurrentTransactionNumberManager(CommandManager)); }
        }

        private IdentityMapper IdentityMapper
        {
            get { return m_IdentityMapper ?? (m_IdentityMapper = new IdentityMapper(CommandManager)); }
        }

        private RoleMapper RoleMapper
        {
            get { return m_RoleMapper ?? (m_RoleMapper = new RoleMapper(CommandManager)); }
        }

        private TransactionLogMapper TransactionLogMapper
        {
            get { return m_TransactionLogMapper ?? (m_TransactionLogMapper = new TransactionLogMapper(CommandManager, this)); }
        }

        private TransactionLogDataMapper TransactionLogDataMapper
        {
            get { return m_TransactionLogDataMapper ?? (m_TransactionLogDataMapper = new TransactionLogDataMapper(IdentityMapper)); }
        }

        private ObjectAuditTrailMapper AuditTrailMapper
        {
            get { return m_AuditTrailMapper ?? (m_AuditTrailMapper = new ObjectAuditTrailMapper(TransactionLogMapper)); }
        }

        internal ItemAuditTrailMapper ItemAuditTrailMapper
        {
            get { return m_ItemAuditTrailMapper ?? (m_ItemAuditTrailMapper = new ItemAuditTrailMapper(CommandManager, this)); }
        }

        /// <summary>The rules which item versions the vault's schema can hold.</summary>
        internal VersionCompatibilityManager SchemaCompatibilityManager
        {
            get { return Compatibility.SchemaCompatibility; }
        }

        /// <summary>The rules which item versions this application can read and write.</summary>
        internal VersionCompatibilityManager ApplicationCompatibilityManager
        {
            get { return Compatibility.ApplicationCompatibility; }
        }

        private VersionCompatibility Compatibility
        {
            get
            {
                if (m_Compatibility == null)
                {
                    Connect();
                }
                return m_Compatibility;
            }
        }

        /// <summary>The connection string as the open connection shows it (without its password).</summary>
        public string GetSafeConnectionString()
        {
            ConnectDatabase();
            return ConnectionManager.GetSafeConnectionString();
        }

        /// <summary>
        /// Opens the connection to the vault's database and prepares what needs the vault's schema:
        /// the compatibility rules and the data vault service. Does nothing more once connected.
        /// </summary>
        public void Connect()
        {
            ConnectDatabase();

            if (m_Compatibility == null)
            {
                InitializeCompatibility();
            }

            if (m_DataVaultService == null)
            {
                m_DataVaultService = new DataVaultService(CommandManager, m_Compatibility, Environment.MachineName, GetHintFromCacheOptions());
            }
        }

        /// <summary>
        /// Opens the connection only, for work on a database that may have no schema yet.
        /// </summary>
        internal void ConnectDatabase()
        {
            if (Connected)
            {
                return;
            }

            // The vault's transactions are begun and ended by the adapter (the cache transaction
            // commits them in its second phase), so the connection must not enlist in the ambient
            // transaction it happens to be opened in: providers that enlist (SqlClient, Npgsql)
            // refuse a transaction of their own on an enlisted connection.
            using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                ConnectionManager.Open();
            }
            OnConnected();
        }

        /// <summary>
        /// Closes the connection and the raw file server client. The adapter keeps its connection
        /// manager and service and opens the connection again when the next query needs it.
        /// </summary>
        private void Disconnect()
        {
            DisconnectRawFileServer();

            if (m_ConnectionManager == null || !m_ConnectionManager.IsConnected)
            {
                return;
            }

            m_ConnectionManager.Close();
            OnDisconnected();
        }

        /// <summary>
        /// Reads the compatibility rules stored in the vault: which item versions the schema and
        /// this application may read, write and delete.
        /// </summary>
        private void InitializeCompatibility()
        {
            var compatibility = new VersionCompatibility();
            compatibility.UpdateFromDatabase(CommandManager, PresentSchemaVersion);
            m_Compatibility = compatibility;
        }

        /// <summary>Throws unless this application may read the vault's schema.</summary>
        public void AssertSchemaReadCompatibility()
        {
            AssertSchemaCompatibility(VersionCompatibilityOperations.Read);
        }

        /// <summary>
        /// Throws unless this application may do the given operations on the vault's schema: a
        /// schema older than the first supported one needs an upgrade, and a newer one is usable
        /// only as far as its compatibility rules allow.
        /// </summary>
        private void AssertSchemaCompatibility(VersionCompatibilityOperations operations)
        {
            Version schemaVersion = PresentSchemaVersion;
            if (schemaVersion < SchemaVersions.Version70Final)
            {
                throw new DatabaseSchemaException(string.Format(CultureInfo.CurrentCulture,
                    ErrorMessages.SchemaNotSupportedTooOld, ProductInfo.DataLayerVersion, schemaVersion));
            }

            VersionCompatibilityManager manager = ApplicationCompatibilityManager;
            VersionCompatibilityOperations permitted = manager.GetCompatibility(ItemTypeId.DataSource, schemaVersion, ProductInfo.DataLayerVersion);
            if ((permitted & operations) != operations)
            {
                string message = manager.GetRequiredReferenceVersionMessage(ItemTypeId.DataSource, schemaVersion, ProductInfo.DataLayerVersion, operations);
                if (string.IsNullOrEmpty(message))
                {
                    message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.SchemaNotSupportedTooNew, schemaVersion);
                }
                throw new DataCompatibilityException(message);
            }
        }

        /// <summary>
        /// Runs a query, and runs it again after a short, varying wait when it failed for a passing
        /// reason (deadlock, timeout, unavailable or lost connection) and no transaction is open,
        /// as often as the connection allows. With <paramref name="retryRawFileErrors"/> the raw
        /// file server's errors are retried as far as it reports them passing. A lost connection is
        /// opened again before the next try.
        /// </summary>
        private void RetryQuery(Action query, bool retryRawFileErrors = false)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    query();
                    return;
                }
                catch (Exception exception)
                {
                    if (attempt >= ConnectionManager.MaxDbRetryCount || !IsPassingError(exception, retryRawFileErrors))
                    {
                        throw;
                    }

                    Log.WarnFormat("[{0}] Retry Try=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), attempt);
                    if (ExceptionHelper.IsConnectionLost(exception))
                    {
                        Disconnect();
                    }

                    int interval = ConnectionManager.DbRetryMilliSecIntervall;
                    Thread.Sleep(m_RetryWaitRandom.Next(interval, 2 * interval) * attempt);
                }
            }
        }

        private bool IsPassingError(Exception exception, bool retryRawFileErrors)
        {
            // Inside a transaction the work done before the error is lost with it.
            if (m_ConnectionManager != null && m_ConnectionManager.IsTransactionPending)
            {
                return false;
            }

            if (ExceptionHelper.IsRawFileServerException(exception))
            {
                return retryRawFileErrors && ExceptionHelper.ShouldRetryRawFileServerException(exception);
            }

            return ExceptionHelper.IsDeadlock(exception)
                || ExceptionHelper.IsTimeout(exception)
                || ExceptionHelper.IsTemporaryLoginFailure(exception)
                || ExceptionHelper.IsTemporarilyUnavailable(exception)
                || ExceptionHelper.IsConnectionLost(exception);
        }

        /// <summary>The error number of the first database exception in the chain, or 0.</summary>
        private static int DetectSqlExceptionNumber(Exception exception)
        {
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                var dbException = e as DbException;
                if (dbException != null)
                {
                    return dbException.ErrorCode;
                }
            }
            return 0;
        }

        /// <summary>The items for a log line: their names, comma separated.</summary>
        private static string GetItemListForLogging(IEnumerable<IDataItem> items)
        {
            return string.Join(", ", items.Select(item => item == null ? "<null>" : item.ToString()));
        }
    }
}
