/*
 * Wraps one data vault database connection. It offers retried reads and a single transactional
 * save, and recovers from temporary database errors by reconnecting and reloading the schema and
 * cached vault properties. The constructors check their arguments, open the connection and call
 * Initialize, which builds one storage per item type plus shared storages, all over the same
 * CommandManager. Each read runs in the TryLoop: it reopens the connection, refreshes outdated
 * schema and properties, then queries a storage. Save begins a database transaction, takes a write
 * lock and runs SaveImpl's fixed sequence of checks, inserts, updates, deletes, hashes and
 * bookkeeping. The transaction stays open, marked by PendingTxnNo and PendingTxnId, until
 * CommitSave or Rollback ends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Transactions;
using log4net;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Provides methods to access the data vault's data. Also tries to deal with temporary errors.
    /// The service uses a <see cref="ConnectionManager"/> to open databases. 
    /// A transaction is only started, if <see cref="BeginTransaction"/> is called  
    /// or if <see cref="Save"/> is called with a <see cref="SaveCommand"/> containing items to save.
    /// 
    /// Note: This class is internal in .Net terms, but has public methods on purpose. This is necessary for the <see cref="RelaxedTryLoopProxyClass"/> to perform more relaxed logging on error, if the call was made
    ///       in scope of a WCF operation. Within a WCF operation, temporary network failures are treated as expected and are only logged with Info level.
    /// </summary>
    internal class DataVaultService : IDisposable
    {
        /// <summary>
        /// Shared by all instances. Most code reaches it through the Log property below, while
        /// Dispose writes to it directly.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataVaultService)));
        /// <summary>
        /// Passed to the PerformanceTimer in SaveImpl, so each save attempt's timing is written to
        /// a separate performance logger.
        /// </summary>
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(DataVaultService)));
        /// <summary>
        /// UpdateOutdatedProperties reloads the cached vault properties once this much time has
        /// passed since LastPropertyUpdate. A read 59 seconds after the last refresh keeps the
        /// cache, and one at 60 seconds or later rereads it, unless the schema was reloaded, which
        /// forces a reread at once.
        /// </summary>
        private static readonly TimeSpan s_PropertyUpdateInterval = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Guards Dispose(bool), so the connection manager is disposed at most once even when
        /// Dispose is called repeatedly.
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataVaultService"/> class using the specified options for opening a connection manager.
        /// </summary>
        public DataVaultService(string adoProvider, string connectionString, bool encrypted, string schemaName, string dataVaultName, string hostName, ApplicationHint hint)
        {
            // adoProvider, connectionString, dataVaultName and hostName must be non-empty, while
            // schemaName below is only checked for null.
            if (string.IsNullOrEmpty(adoProvider))
            {
                throw new StringArgumentNullOrEmptyException("adoProvider");
            }
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new StringArgumentNullOrEmptyException("connectionString");
            }
            if (schemaName == null)
            {
                throw new ArgumentNullException("schemaName");
            }
            if (string.IsNullOrEmpty(dataVaultName))
            {
                throw new StringArgumentNullOrEmptyException("dataVaultName");
            }
            if (string.IsNullOrEmpty(hostName))
            {
                throw new StringArgumentNullOrEmptyException("hostName");
            }
            // HostName is later joined with the vault name to label every saved transaction log.
            this.HostName = hostName;

            // The last argument is true only when the hint is
            // ApplicationHint.InstrumentController; the same hint also goes to Initialize and from
            // there to the TryLoop.
            ConnectionManager connectionManager = new ConnectionManager(adoProvider, connectionString, dataVaultName, encrypted, schemaName,
                                                                        hint == ApplicationHint.InstrumentController);

            // The connection is opened before the metadata is fetched and reloaded, because both
            // of those calls receive this connection manager.
            connectionManager.Open();

            // Metadata comes from the shared ConnectionMetadataCache singleton, not from a
            // per-service object, and ReloadOutdatedSchema then brings it up to date before any
            // storage is built on it.
            ConnectionMetadata metadata = ConnectionMetadataCache.Instance.GetOrCreateMetadata(connectionManager);
            metadata.ReloadOutdatedSchema(connectionManager);

            CommandManager commandManager = new CommandManager(connectionManager, metadata);
            VersionCompatibility compatibility = new VersionCompatibility();

            // Initialize has to come before UpdateCachedProperties, because the properties are
            // read through the DataVaultStorage that Initialize creates.
            Initialize(commandManager, compatibility, hint);
            UpdateCachedProperties();

            // CachedProperties can be null when the vault has no stored properties yet. In that
            // case no compatibility check runs and NeedsCompatibilityUpdate keeps its default of
            // false.
            if (CachedProperties != null)
            {
                // The result decides whether SaveImpl rewrites the version compatibility rows in
                // the next save; CommitSave clears the flag after a successful commit.
                this.NeedsCompatibilityUpdate = compatibility.UpdateFromDatabase(commandManager, this.CachedProperties.SchemaVersion);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataVaultService"/> class using the specified <see cref="CommandManager"/>.
        /// </summary>
        public DataVaultService(CommandManager commandManager, VersionCompatibility compatibility, string hostName, ApplicationHint hint)
        {
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }

            if (compatibility == null)
            {
                throw new ArgumentNullException("compatibility");
            }

            if (string.IsNullOrEmpty(hostName))
            {
                throw new StringArgumentNullOrEmptyException("hostName");
            }

            this.HostName = hostName;

            // Initialize runs first so that ConnectionManager, which is read through
            // CommandManager, is available for the Open call that follows.
            Initialize(commandManager, compatibility, hint);
            this.ConnectionManager.Open();
            // Properties are read only after the connection is open; they may be null for a vault
            // without stored properties.
            UpdateCachedProperties();
        }

        /// <summary>
        /// Saves the specified command. Note, that the save procedure will abort a currently pending transaction (e.g. by calling <see cref="BeginTransaction"/>) and commit.
        /// </summary>
        /// <remarks>
        /// The logic is a bit complicated in order to handle versioning of parameters and hashes :
        /// <para>
        /// The storages know which properties can be saved without versioning (simple) and which properties require a version (complex). All properties in a command marked for timestamping 
        /// are considered to be complex, because they may contain properties that are simple and may parameters.
        /// When a command is executed the steps are as follows:
        /// <list type="number">
        /// <item>Items are marked to be saved (timestamped, rolled back, deleted) in the command -> that's what we get here.</item>
        /// <item>It is determined which simple, non-parameter properties need to be saved. Only those for timestamped items.</item>
        /// <item>It is determined which simple, non-parameter properties are changed inside new versions. All properties in new versions must be saved.</item>
        /// <item>For all items the complex parameters are saved (link, fields, custom values).</item>
        /// <item>For all items simple properties and complex parameters from new versions are saved (items).</item>
        /// <item>Simple and complex parameters of new versions are saved (links, fields, custom values).</item>
        /// <item>For all other items, simple properties that need to be saved rely on the fact, that a version exists already.</item>
        /// <item>Item order for folder are inserted.</item>
        /// <item>For all items the hashes are updated. Note, that this requires the (last) link, field and custom value versions to exist already. This is why (3) does not include complex params.</item>
        /// <item>Exclusive (simple) properties are updated (last exclusive transaction numbers/ids).</item>
        /// <item>All other properties are updated (last update transaction ids/numbers).</item>
        /// <item>Audit trail entries are saved.</item>
        /// <item>The currently pending transaction number, transaction log id, identities, roles, imported transactions etc. are saved.</item>
        /// <item>Logical versions are saved.</item>
        /// </list>
        /// </para>
        /// </remarks>
        public SaveResult Save(SaveCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // A command without a current transaction log is rejected with an ArgumentException
            // that carries no parameter name.
            if (command.CurrentTransactionLog == null)
            {
                throw new ArgumentException();
            }

            // Any pending transaction blocks a save, whether it came from BeginTransaction or from
            // an earlier Save not yet committed, so the caller must commit or roll back first.
            if (this.ConnectionManager.IsTransactionPending)
            {
                throw new InvalidOperationException("Saving is not possible. There is already an active transaction.");
            }

            // The command must name a real global lock option, because SaveOperation builds a
            // WriteLock from it for every attempt.
            if (command.LockOptions == GlobalWriteLockOptions.NoLock || command.LockOptions == GlobalWriteLockOptions.UnknownEnumValue)
            {
                throw new InvalidOperationException("No valid global lock option has been specified in the save command.");
            }

            // check the compatibility between the command and the DbAccess version
            if (command.RequiredVersion > Brimerel.Chromeleon.ProductInfo.DataLayerVersion)
            {
                throw new DataCompatibilityException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.IncompatibleSaveCommandVersion, command.RequiredVersion));
            }

            Log.InfoFormat("[{0}] Save Command TxnId=\"{1}\" TxnNo=\"{2}\" ReplicatedItem=\"{3}\"", this.ConnectionManager.ConnectionId,
                           command.CurrentTransactionLog.Id, command.CurrentTransactionLog.Number, command.ReplicatedItem);

            // The full command dump uses LogOptions.All and is written only at debug level.
            if (Log.IsDebugEnabled)
            {
                SaveCommand.LogCommand(command, string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", this.ConnectionManager.ConnectionId, "Save"), SaveCommand.LogOptions.All);
            }

            // Assigned inside the lambda. Each attempt overwrites it, so after the loop it holds
            // the result of the attempt that succeeded.
            SaveResult result = null;

            // Each attempt runs SaveOperation, which rolls back and clears the pending ids when it
            // fails, so a retry starts from an empty transaction. The attempt number is passed
            // through to SaveOperationContext.
            TryOperation(attempt => result = this.SaveOperation(command, attempt));

            Log.InfoFormat("[{0}] Save Result TxnNo=\"{1}\" Duration=\"{2}\"",
                           this.ConnectionManager.ConnectionId, result.CurrentTransactionNumber, result.Duration);

            return result;
        }

        /// <summary>
        /// Begins a transaction. A data vault transaction groups together any read and write operation on a data vault.
        /// So do not start a transaction for the complete sequence of operations that loads a sequence of chromatograms.
        /// </summary>
        public void BeginTransaction()
        {
            TryOperation(attempt => this.ConnectionManager.BeginTransaction());
        }

        /// <summary>
        /// Commits the pending transaction that was started with <see cref="BeginTransaction"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">This transaction has not been started with <see cref="BeginTransaction"/>.</exception>
        /// <exception cref="InvalidOperationException">This transaction has been started with <see cref="Save"/>.</exception>
        public void Commit()
        {
            // A nonzero PendingTxnNo means the open transaction came from Save. Such a transaction
            // must go through CommitSave, which also stores the committed transaction number.
            if (this.PendingTxnNo != 0)
            {
                throw new InvalidOperationException("This transaction has been started with Save(). Use CommitSave() instead.");
            }

            // If the commit still fails after the retry loop, any transaction left open is rolled
            // back before rethrowing; otherwise it would stay pending and make every later Save
            // throw.
            try
            {
                TryOperation(attempt => this.ConnectionManager.Commit());
            }
            catch
            {
                if (this.ConnectionManager.IsTransactionPending)
                {
                    this.ConnectionManager.Rollback();
                }

                throw;
            }
        }

        /// <summary>
        /// Commits the pending transaction that was started with <see cref="Save"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">This transaction has not been started with <see cref="Save"/>.</exception>
        /// <exception cref="InvalidOperationException">This transaction has been started with <see cref="BeginTransaction"/>.</exception>
        public void CommitSave()
        {
            if (this.PendingTxnNo == 0)
            {
                throw new InvalidOperationException("This transaction has not been started with Save(). Use Commit() instead.");
            }

            try
            {
                // The committed number is written through the same command manager, inside the
                // still-pending transaction, so it becomes visible only together with the saved
                // data.
                TryOperation(attempt => this.TransactionNumberManager.SetCommittedNumber(this.PendingTxnNo));

                // TryCommit uses its own exception test, which can accept a commit that reported
                // an error as long as the transaction log row proves it went through.
                this.TryCommit();

                // Any compatibility rows that SaveImpl rewrote are now committed, so the flag is
                // cleared and the next save does not rewrite them again.
                this.NeedsCompatibilityUpdate = false;
            }
            catch
            {
                if (this.ConnectionManager.IsTransactionPending)
                {
                    this.ConnectionManager.Rollback();
                }
                throw;
            }
            finally
            {
                // Runs on success and on failure alike, so the next Commit or CommitSave check
                // sees no save-started transaction.
                this.PendingTxnNo = 0;
                this.PendingTxnId = Guid.Empty;
            }
        }

        /// <summary>
        /// Rolls back the pending transaction that was started with <see cref="BeginTransaction"/>.
        /// </summary>
        public void Rollback()
        {
            this.ConnectionManager.Rollback();

            this.PendingTxnNo = 0;
            this.PendingTxnId = Guid.Empty;
        }

        /// <summary>
        /// Tests whether an item exists.
        /// </summary>
        /// <exception cref="TransientDatabaseFailureException">Cannot connect database</exception>
        /// <exception cref="UnauthorizedDatabaseAccessException">The Chromeleon database has an incompatible schema version</exception>
        public bool ItemExists(Guid itemId)
        {
            // All read methods follow this pattern. The result is captured by the lambda, and each
            // attempt reopens the connection and refreshes outdated schema and properties before
            // querying, so a retry after a reconnect works on fresh metadata.
            bool result = false;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                // Does nothing while a transaction is pending, so reads inside a transaction see
                // the properties cached when that transaction started.
                this.UpdateOutdatedProperties();

                result = this.ItemInfoTools.ItemExists(itemId);
            });

            return result;
        }

        /// <summary>
        /// Loads the current children of an item. The children are held in one of the item's folder fields.
        /// </summary>
        /// <exception cref="TransientDatabaseFailureException">Cannot connect database</exception>
        /// <exception cref="UnauthorizedDatabaseAccessException">The Chromeleon database has an incompatible schema version</exception>
        public ICollection<ChildTransferData> LoadCurrentChildren(Guid parentId, ItemTypeId parentType)
        {
            ICollection<ChildTransferData> result = null;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                // The cached schema version is passed so the storage can shape its query for that
                // version.
                result = this.CommonStorage.LoadCurrentChildren(parentId, parentType, this.CachedProperties.SchemaVersion);
            });

            return result;
        }

        /// <summary>
        /// Loads the current children of an item. The children of the specified child type are held in one of the parent's folder fields.
        /// </summary>
        /// <exception cref="TransientDatabaseFailureException">Cannot connect database</exception>
        /// <exception cref="UnauthorizedDatabaseAccessException">The Chromeleon database has an incompatible schema version</exception>
        public ICollection<ChildTransferData> LoadCurrentChildrenOfType(Guid parentId, ItemTypeId childType)
        {
            ICollection<ChildTransferData> result = null;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                result = this.CommonStorage.LoadCurrentChildrenOfType(parentId, childType, this.CachedProperties.SchemaVersion);
            });

            return result;
        }

        /// <summary>
        /// Loads LastTransactionId, LastTransactionNumber, LastExclusiveTransactionId and LastExclusiveTransactionNumber
        /// of the specified item.
        /// </summary>
        /// <exception cref="ItemNotFoundException">Item does not exist</exception>
        /// <exception cref="TransientDatabaseFailureException">Cannot connect database</exception>
        /// <exception cref="UnauthorizedDatabaseAccessException">The Chromeleon database has an incompatible schema version</exception>
        public LastItemUpdates LoadLastItemUpdates(Guid itemId)
        {
            LastItemUpdates result = null;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                // Asks for a single id. A missing key means the database returned no last-update
                // row for the item, which is reported as an already deleted item.
                IDictionary<Guid, LastItemUpdates> lastItemUpdates = this.ItemInfoTools.GetLastItemUpdates(new[] { itemId }, this.CachedProperties.SchemaVersion);

                if (!lastItemUpdates.TryGetValue(itemId, out result))
                {
                    throw new ItemAlreadyDeletedException();
                }
            });

            return result;
        }

        /// <summary>
        /// Gets the data for all non-overwritten replication transactions of an item. The data consists of the unique GUID identifying the transaction and a flag whether it was deferred or not.
        /// </summary>
        public IList<ReplicationTransactionInfo> GetReplicationTransactions(Guid itemId)
        {
            IList<ReplicationTransactionInfo> result = null;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                result = this.ReplicationTransactionStorage.GetTransactions(itemId, this.CachedProperties.SchemaVersion);
            });

            return result;
        }

        /// <summary>
        /// Gets more recent replication transactions than a known transaction id. The transactions are ordered ascending by 64-bit sequence number.
        /// </summary>
        public IList<ReplicationTransactionInfo> GetMoreRecentReplicationTransactions(Guid itemId, Guid lastKnownTransactionId)
        {
            IList<ReplicationTransactionInfo> result = null;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                result = this.ReplicationTransactionStorage.GetMoreRecentTransactions(itemId, lastKnownTransactionId, this.CachedProperties.SchemaVersion);
            });

            return result;
        }

        /// <summary>
        /// Gets the transaction id of the last (i.e. greatest) replication transaction of an item. Empty if no replication transaction was found.
        /// </summary>
        public Guid GetLastReplicationTransactions(Guid itemId)
        {
            // Stays Guid.Empty if the storage finds no replication transaction for the item.
            Guid result = Guid.Empty;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                result = this.ReplicationTransactionStorage.GetLastTransaction(itemId, this.CachedProperties.SchemaVersion);
            });

            return result;
        }

        /// <summary>
        /// Tests whether a replication transaction with the specified logical transaction id exists.
        /// </summary>
        public bool ReplicationTransactionExists(Guid txnId)
        {
            bool result = false;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                result = this.ReplicationTransactionStorage.TransactionExists(txnId, this.CachedProperties.SchemaVersion);
            });

            return result;
        }

        /// <summary>
        /// Deletes all replication transactions of an item.
        /// </summary>
        public void DeleteReplicationTransactions(Guid itemId)
        {
            if (!this.ConnectionManager.IsTransactionPending)
            {
                throw new InvalidOperationException("Begin transaction is required, before calling 'DeleteReplicationTransactions'.");
            }

            TryOperation(attempt => this.ReplicationTransactionStorage.DeleteTransactions(itemId, this.CachedProperties.SchemaVersion));
        }

        /// <summary>
        /// Marks the specified replication transaction as (not) deferred.
        /// </summary>
        /// <exception cref="ReplicationTransactionNotFoundException">Transaction with given id not found</exception>
        public void UpdateReplicationTransaction(Guid txnId, bool deferred)
        {
            if (!this.ConnectionManager.IsTransactionPending)
            {
                throw new InvalidOperationException("Begin transaction is required, before calling 'UpdateReplicationTransaction'.");
            }

            TryOperation(attempt => this.ReplicationTransactionStorage.UpdateTransaction(txnId, deferred, this.CachedProperties.SchemaVersion));
        }

        /// <summary>
        /// Gets the raw file ids from the item ids (required to export the raw files). The results are a collection of pairs (id, raw file id).
        /// Ids that are not contained in the dictionary of the result do not have a raw file id.
        /// </summary>
        /// <remarks>
        /// This methods processes several item ids at a time. The specified ids must be of a mixture of 
        /// item types (to support different tables by joining with the respective id tables).
        /// The behavior if ids do not exist, is currently undefined.
        /// </remarks>
        /// <param name="itemIds">A collection of item ids. The current implementation returns all specified ids bundled within a new collection typed as HashMap.</param>
        public IDictionary<Guid, string> GetRawFileIds(IEnumerable<KeyValuePair<Guid, ItemTypeId>> itemIds)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            // Built outside the loop and returned to the caller. Ids that no storage maps to a raw
            // file are simply absent from it.
            Dictionary<Guid, string> fileIds = new Dictionary<Guid, string>();

            // the raw file ids are queried per one item type at a time, so the ids are pregrouped
            IEnumerable<IGrouping<ItemTypeId, Guid>> idsByType = from pair in itemIds group pair.Key by pair.Value;

            this.TryOperation(attempt =>
            {
                // Cleared at the start of every attempt, so entries added by a failed earlier
                // attempt are dropped before the groups are queried again.
                fileIds.Clear();
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                foreach (IGrouping<ItemTypeId, Guid> itemGroup in idsByType)
                {
                    // The as cast yields null for item types whose storage is not a
                    // RawDataItemStorage. The InvalidOperationException thrown then is one that
                    // TestException aborts on instead of retrying.
                    RawDataItemStorage storage = this.TypeStorages[itemGroup.Key] as RawDataItemStorage;
                    if (storage == null)
                    {
                        throw new InvalidOperationException("No storage has been set for this item type.");
                    }

                    IDictionary<Guid, string> fileIdsForType = storage.GetRawFileIdsFromItemIds(itemGroup);
                    fileIds.AddMany(fileIdsForType);
                }
            });

            return fileIds;
        }

        /// <summary>
        /// Gets the properties of the data vault.
        /// </summary>
        public DataVaultProperties GetDataVaultProperties()
        {
            DataVaultProperties result = null;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                // Returns the cached object itself, after a refresh if the interval has passed or
                // the schema changed.
                result = this.CachedProperties;
            });

            return result;
        }

        /// <summary>
        /// Loads the redirect info of a sequence. The sequence data is not loaded.
        /// </summary>
        /// <param name="sequenceId">The id of the sequence for which to load the redirect
        /// information.</param>
        /// <exception cref="DependentItemNotFoundException">Sequence does not exist.</exception>
        /// <exception cref="TransientDatabaseFailureException">Cannot connect database</exception>
        /// <exception cref="UnauthorizedDatabaseAccessException">The Chromeleon database has an incompatible schema version</exception>
        public RedirectInfoData LoadRedirectInfo(Guid sequenceId)
        {
            RedirectInfoData result = null;

            // Looked up outside the loop, because the per-type storages are fixed once Initialize
            // has run.
            SequenceStorage storage = this.TypeStorages[ItemTypeId.Sequence] as SequenceStorage;

            TryOperation(attempt =>
            {
                this.ConnectionManager.Open();
                this.UpdateOutdatedProperties();

                result = storage.LoadRedirectInfo(sequenceId, this.CachedProperties.SchemaVersion);
            });

            return result;
        }

        /// <summary>
        /// Updates the metadata of the data vault.
        /// </summary>
        public void UpdateMetadata()
        {
            this.ConnectionManager.Close();
            this.ConnectionManager.ClearPool();
            this.ConnectionManager.Open();
            this.Metadata.ReloadSchema(this.ConnectionManager);
            UpdateCachedProperties();

            // Problem: During this call this service cannot know, whether the data vault was downgraded (because the config service still exists) or upgraded manually (by
            // using the loader and then re-creating this service).
            // Solution: When the update command in the config service writes the new els, it will set the compatibility flag on anyway.
            this.NeedsCompatibilityUpdate = this.Compatibility.UpdateFromDatabase(this.CommandManager, this.CachedProperties.SchemaVersion);
        }

        /// <summary>
        /// Indicates whether a versioning upgrade has taken place when opening the database. Setting an upgrade is considered as a change and 
        /// will be made persistent when <see cref="CommitSave"/> is called next time.
        /// </summary>
        public bool NeedsCompatibilityUpdate { get; set; }

        /// <summary>
        /// Gets the data vault name.
        /// </summary>
        public string DataVaultName
        {
            // Read from the connection manager, because the name was given to it when it was
            // created.
            get { return this.ConnectionManager.DataVaultName; }
        }

        /// <summary>
        /// Gets the host name.
        /// </summary>
        public string HostName { get; private set; }

        /// <inheritdoc cref="IDisposable"/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.m_Disposed)
            {
                if (disposing)
                {
                    try
                    {
                        this.ConnectionManager.Dispose();
                    }
                    catch (Exception ex)
                    {
                        s_Log.Error(string.Format("[{0}] Dispose", this.ConnectionManager.ConnectionId), ex);
                    }
                }

                this.m_Disposed = true;
            }
        }

        #region Initialization

        /// <summary>
        /// CommandManager is stored first, because ConnectionManager, Metadata and ConnectionId all
        /// read through it. Every storage built below shares this one command manager.
        /// </summary>
        private void Initialize(CommandManager commandManager, VersionCompatibility compatibility, ApplicationHint hint)
        {
            this.CommandManager = commandManager;
            this.Compatibility = compatibility;
            this.Hint = hint;

            // Reset at the start of each save attempt and later read out by
            // ReplaceTemporarySiblingsTransactions in SaveImpl.
            this.TemporaryTransactionNumbers = new TemporaryTransactionNumbers();

            // These two cached storages back InsertIdentities and InsertRoles, which only add the
            // entries that are not present yet, and CheckExlusiveItemChanges reads identities from
            // them.
            this.IdentityStorage = new CachedIdentityStorage(commandManager);
            this.RoleStorage = new CachedRoleStorage(commandManager);

            LogStorage = new TransactionLogStorage(commandManager);
            // The cache slot key joins the schema name and the connection string with a bar, so
            // schema s and connection string c give the key s|c.
            string cachedTransactionLogsSlotKey = commandManager.ConnectionManager.SchemaName + "|" + commandManager.ConnectionManager.GetSafeConnectionString();
            TransactionLogCache logCache = new TransactionLogCache(cachedTransactionLogsSlotKey);
            CachedLogStorage = new CachedTransactionLogStorage(LogStorage, logCache);
            ItemInfoTools = new ItemInfoTools(commandManager);
            // The item order storage also receives ItemInfoTools.
            OrderStorage = new ItemOrderStorage(commandManager, this.ItemInfoTools);

            this.ObjectAuditTrailStorage = new ObjectAuditTrailStorage(commandManager);

            this.ReplicationTransactionStorage = new ReplicationTransactionStorage(commandManager);

            this.TransactionNumberManager = new CurrentTransactionNumberManager(commandManager);

            ItemLinkStorage linkStorage = new ItemLinkStorage(commandManager);
            FieldStorage fieldStorage = new FieldStorage(commandManager);
            CustomValueStorage customValueStorage = new CustomValueStorage(commandManager);

            // The link, field, custom value, audit trail, order and item info storages are bundled
            // once and passed to the common storages and to every per-type storage.
            GeneralStorages generalStorages = new GeneralStorages(this.ItemInfoTools, linkStorage, fieldStorage, customValueStorage, this.ObjectAuditTrailStorage, this.OrderStorage);
            this.CommonSimpleItemStorage = new CommonSimpleItemStorage(commandManager, generalStorages);

            // Only processing methods and sequence definitions get simple item storages. Every
            // other type shares the empty set built below.
            SimpleItemStorages processingMethodSimpleItems = new SimpleItemStorages(
                new ComponentStorage(commandManager, this.CommonSimpleItemStorage),
                new UnidentfiedPeakGroupStorage(commandManager, this.CommonSimpleItemStorage),
                new DetectionSettingStorage(commandManager, this.CommonSimpleItemStorage),
                new SmartDetectionSettingStorage(commandManager, this.CommonSimpleItemStorage),
                new SystemSuitabilityTestStorage(commandManager, this.CommonSimpleItemStorage)
            );

            SimpleItemStorages sequenceDefinitionSimpleItems = new SimpleItemStorages(
                new AssociatedInstrumentStorage(commandManager, this.CommonSimpleItemStorage)
            );

            SimpleItemStorages emptySimpleItems = new SimpleItemStorages();

            CommonItemStorage commonStorage = new CommonItemStorage(commandManager, generalStorages);
            // DataItemStorages owns both the common storage and the TypeStorages collection, which
            // maps each ItemTypeId to the storage added for it below. Every lookup by type in this
            // class goes through that collection.
            this.DataItemStorages = new DataItemStorages(commonStorage);

            SubFolderStorage subFolderStorage = new SubFolderStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(subFolderStorage);

            DataVaultStorage dataVaultStorage = new DataVaultStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            // Kept in its own property as well, because UpdateCachedProperties reads the vault
            // properties through it.
            this.DataVaultStorage = dataVaultStorage;
            this.TypeStorages.Add(dataVaultStorage);

            SequenceStorage sequenceStorage = new SequenceStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(sequenceStorage);
            InjectionStorage injectionStorage = new InjectionStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(injectionStorage);

            SignalStorage signalStorage = new SignalStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(signalStorage);
            SpectralFieldStorage spectralFieldStorage = new SpectralFieldStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(spectralFieldStorage);
            AuditTrailStorage auditTrailStorage = new AuditTrailStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(auditTrailStorage);

            ChromatogramStorage chromatogramStorage = new ChromatogramStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(chromatogramStorage);
            // The processing method storage is the only one built with an extra
            // CalibrationStorage.
            ProcessingMethodStorage processingMethodStorage = new ProcessingMethodStorage(commandManager, generalStorages, this.DataItemStorages, processingMethodSimpleItems, compatibility, new CalibrationStorage(commandManager));
            this.TypeStorages.Add(processingMethodStorage);
            InstrumentMethodStorage instrumentMethodStorage = new InstrumentMethodStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(instrumentMethodStorage);
            ReportDefinitionStorage reportDefinitionStorage = new ReportDefinitionStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(reportDefinitionStorage);
            SpectralLibraryStorage spectralLibraryStorage = new SpectralLibraryStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(spectralLibraryStorage);
            SpectrumStorage spectrumStorage = new SpectrumStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(spectrumStorage);
            LibrarySpectrumStorage librarySpectrumStorage = new LibrarySpectrumStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(librarySpectrumStorage);
            ProcedureStorage procedureStorage = new ProcedureStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(procedureStorage);
            SequenceDefinitionStorage sequenceDefinitionStorage = new SequenceDefinitionStorage(commandManager, generalStorages, this.DataItemStorages, sequenceDefinitionSimpleItems, compatibility);
            this.TypeStorages.Add(sequenceDefinitionStorage);
            SequenceLayoutStorage sequenceLayoutStorage = new SequenceLayoutStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(sequenceLayoutStorage);
            ProcedureSampleStorage procedureSampleStorage = new ProcedureSampleStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(procedureSampleStorage);
            AssociatedFileStorage associatedFileStorage = new AssociatedFileStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(associatedFileStorage);
            DataPresentationLayoutStorage dataPresentationLayoutStorage = new DataPresentationLayoutStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(dataPresentationLayoutStorage);
            InjectionQueryStorage injectionQueryStorage = new InjectionQueryStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(injectionQueryStorage);
            ElectronicReportStorage electronicReportStorage = new ElectronicReportStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(electronicReportStorage);
            ElectronicInjectionReportStorage electronicInjectionReportStorage = new ElectronicInjectionReportStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(electronicInjectionReportStorage);            
            MSRawItemStorage msRawItemStorage = new MSRawItemStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(msRawItemStorage);
            CustomRawItemStorage customRawItemStorage = new CustomRawItemStorage(commandManager, generalStorages, this.DataItemStorages, emptySimpleItems, compatibility);
            this.TypeStorages.Add(customRawItemStorage);            

            // The retry loop is built from the application hint, and every TryOperation and
            // TryCommit call runs through it.
            this.Loop = new TryLoop(hint);

            // Built from the connection manager, because TestException and TestCommitException use
            // it to tell temporary, connection, space and general database errors apart.
            this.ExceptionHelper = DataVaultExceptionHelper.CreateExceptionHelper(ConnectionManager);
        }

        #endregion

        #region Save Command

        /// <summary>
        /// Save operation called from the try loop (this should save as much as possible, because a retry is initiated
        /// when any exception is thrown.
        /// </summary>
        private SaveResult SaveOperation(SaveCommand command, int attempt)
        {
            this.ConnectionManager.Open();
            // No transaction is pending here, because Save checked that and failed attempts roll
            // back, so the refresh can take effect.
            this.UpdateOutdatedProperties();

            // For example, host HostA and vault Vault1 give HostA/Vault1, which is stored on the
            // transaction log.
            string dataVaultName = this.HostName + "/" + this.DataVaultName;
            command.CurrentTransactionLog.DataVaultName = dataVaultName;

            long importedTransactionNumber = this.GetGreatestImportedTransactionNumber(command);

            // The allocator receives the greatest number already used by imported data, so the new
            // number can be placed relative to it.
            long transactionNumber = this.TransactionNumberManager.GetNextNumber(importedTransactionNumber);

            // A log that already carries a positive number keeps it, while PendingTxnNo still
            // takes the freshly allocated number below.
            if (command.CurrentTransactionLog.Number <= 0)
            {
                command.CurrentTransactionLog.Number = transactionNumber;
            }

            Log.InfoFormat("[{0}] SaveOperation Attempt=\"{1}\" NewTxnNo=\"{2}\"", this.ConnectionManager.ConnectionId, attempt, transactionNumber);

            // The database transaction starts only after the number has been allocated, and
            // PendingTxnNo and PendingTxnId are set right away so CommitSave and Rollback can find
            // them.
            this.ConnectionManager.BeginTransaction();
            this.PendingTxnNo = transactionNumber;
            this.PendingTxnId = command.CurrentTransactionLog.Id;

            try
            {
                WriteLock writeLock = new WriteLock(this.CommandManager, command.LockedItems, command.LockOptions);
                // The lock scope ends when SaveImpl returns or throws, before the rollback in the
                // catch runs.
                using (new WriteLockScope(writeLock))
                {
                    return this.SaveImpl(command, attempt);
                }
            }
            catch (Exception)
            {
                // The rollback happens in every failure case, so a retried attempt never sees
                // half-written rows from the previous one.
                this.ConnectionManager.Rollback();
                this.PendingTxnNo = 0;
                this.PendingTxnId = Guid.Empty;
                throw;
            }
        }

        /// <summary>
        /// Writes one save into the open transaction in a fixed order. Checks come first, then
        /// identities, roles and logs, then number and id fixing, inserts, updates, redirect info,
        /// deletes, order, access control, hashes, audit trail, last-update markers, logical
        /// versions, sibling numbers and replication. Later steps depend on rows written by earlier
        /// ones.
        /// </summary>
        private SaveResult SaveImpl(SaveCommand command, int attempt)
        {
            using (PerformanceTimer timer = new PerformanceTimer("Save", this.ConnectionId, PerformanceLog))
            {
                SaveResult saveResult = new SaveResult();
                // Temporary children transaction numbers are collected afresh for each attempt.
                this.TemporaryTransactionNumbers.Reset();

                AssortedItemData assortedData = this.CreateAssortedData(command);

                // if it has not been set by a parameter, use the database context
                bool dataVaultPropertiesChanged = false;
                DataVaultProperties dVProps = this.CachedProperties;
                // Cached properties are missing only when the vault has none stored yet. The
                // command must then insert a DataSource item whose first entry is a
                // DataVaultTransferData carrying the properties, and the cache is refreshed at the
                // end.
                if (dVProps == null)
                {
                    dataVaultPropertiesChanged = true;
                    IList<ItemTransferData> dataVaultLst;

                    if (assortedData.ItemsToInsertByType.TryGetValue(ItemTypeId.DataSource, out dataVaultLst) && dataVaultLst.Count > 0)
                    {
                        DataVaultTransferData dataVaultTransferData = dataVaultLst[0] as DataVaultTransferData;
                        dVProps = dataVaultTransferData.Properties;
                    }
                    else
                    {
                        throw new InvalidOperationException("The data vault properties have neither been cached nor specified in the SaveCommand.");
                    }
                }


                // A forced value overrides the vault setting. A null ForceEnableVersioning uses
                // dVProps.VersioningEnabled, while false disables versioning even for a versioned
                // vault.
                bool isVersioningEnabled = command.ForceEnableVersioning.HasValue
                                               ? command.ForceEnableVersioning.GetValueOrDefault()
                                               : dVProps.VersioningEnabled;

                SaveOperationContext context = new SaveOperationContext(command.CurrentTransactionLog, this.PendingTxnNo, command.ApplicationHint, this.TemporaryTransactionNumbers,
                                                                        command.RawDataItemsToKeep, attempt, isVersioningEnabled);

                // Both checks run before anything item-related is written, so a conflict or write
                // protection violation throws early and SaveOperation rolls the transaction back.
                this.CheckExlusiveItemChanges(command.ItemTransactionOptions, assortedData.ItemMap, assortedData.VersionMap, dVProps.SchemaVersion);
                this.CheckSequencesWriteProtectionViolation(command.ChangedSequenceItems, command.ItemTransactionOptions, assortedData.ItemMap, command.CurrentTransactionLog.UserId, command.ReplicatedItem != Guid.Empty, dVProps.SchemaVersion);

                // This is computed before any last-update numbers change, so it compares against
                // the database state as it was before this save.
                if (command.ReturnUpToDateItems)
                {
                    saveResult.UpToDateItems.AddMany(this.GetUpToDateItems(command.ItemTransactionOptions, dVProps.SchemaVersion));
                }

                this.InsertIdentities(command.Identities);
                this.InsertRoles(command.Roles);
                // Identities and roles go first, then the transaction logs. The returned map holds
                // the number each log id received in the database.
                IDictionary<Guid, long> insertedLogNumbers = this.InsertTransactions(command.ImportedTransactionLogs, command.CurrentTransactionLog, command.ReplicatedItem != Guid.Empty, dVProps.SchemaVersion);

                // These steps change the command's transfer objects in place before InsertItems
                // writes them: relative ids, imported numbers remapped, blank transaction ids and
                // numbers filled, and fresh version ids.
                this.SetRelativeIds(command.ItemTransactionOptions, assortedData.ItemMap);
                this.FixTransactionNumbers(command, insertedLogNumbers);
                this.SetCurrentTransaction(command.CurrentTransactionLog, command.ItemData, command.VersionData, assortedData, command.ItemTransactionOptions);
                this.SetNewVersionIds(assortedData.VersionsToInsert);

                this.InsertItems(context, assortedData, dVProps);

                // Updates, renames, moves and renumbers need both the item data and at least one
                // version, and the first version listed is the one written. Updating a DataSource
                // item marks the cached vault properties for a refresh.
                foreach (KeyValuePair<Guid, ItemTransactionOptions> pair in command.ItemTransactionOptions)
                {
                    Guid itemId = pair.Key;
                    ItemTransactionOptions options = pair.Value;
                    if (options.Update || options.Rename || options.Move || options.Renumber)
                    {
                        ItemTransferData item;
                        assortedData.ItemMap.TryGetValue(itemId, out item);
                        VersionTransferData version = null;
                        List<VersionTransferData> versions;
                        if (assortedData.VersionMap.TryGetValue(itemId, out versions))
                        {
                            version = versions.FirstOrDefault();
                        }
                        if (item != null && version != null)
                        {
                            if (item.TypeId == ItemTypeId.DataSource)
                            {
                                dataVaultPropertiesChanged = true;
                            }

                            this.UpdateMoveRenameItem(item, version, options, context, dVProps.SchemaVersion);
                        }
                        else
                        {
                            throw new InvalidOperationException("Data for updated item are missing.");
                        }
                    }
                }

                // A redirect info update needs exactly one version for the sequence, and that
                // version must be a SequenceTransferData.
                foreach (var pair in command.ItemTransactionOptions)
                {
                    ItemTransactionOptions options = pair.Value;
                    if (options.UpdateRedirectInfo)
                    {
                        var seqId = pair.Key;
                        List<VersionTransferData> versions;
                        if (assortedData.VersionMap.TryGetValue(seqId, out versions))
                        {
                            if (versions.Count != 1)
                            {
                                throw new InvalidOperationException("Exactly one sequence version must be contained in the SaveCommand to update the redirect info.");
                            }

                            SequenceTransferData seqData = versions[0] as SequenceTransferData;
                            if (seqData == null)
                            {
                                throw new InvalidOperationException("A null sequence version has been specified in the SaveCommand.");
                            }

                            SequenceStorage storage = this.TypeStorages[ItemTypeId.Sequence] as SequenceStorage;
                            storage.UpdateRedirectInfo(seqData, context, dVProps.SchemaVersion);
                        }
                        else
                        {
                            throw new InvalidOperationException("No sequence versions are contained in the SaveCommandwhen updating the redirect info.");
                        }
                    }
                }

                // Deletes come after inserts and updates. The raw files they release are returned
                // to the caller in the result.
                saveResult.RawFilesToDelete.AddMany(this.DeleteItems(assortedData.ItemsToDelete, context, dVProps.SchemaVersion));

                this.SaveItemOrder(assortedData.ItemOrder, command.ItemTransactionOptions, context);

                // Access control is saved only for existing folders that are neither inserted nor
                // deleted in this save, and the item data must be a FolderTransferData.
                foreach (var it in command.ItemTransactionOptions)
                {
                    var id = it.Key;
                    var options = it.Value;

                    if (options.AccessControlChanged && !options.Insert && !options.Delete)
                    {
                        ItemTransferData item;
                        assortedData.ItemMap.TryGetValue(id, out item);

                        var folder = item as FolderTransferData;
                        if (folder == null)
                        {
                            throw new InvalidOperationException("Missing item data for access control update.");
                        }

                        FolderStorage storage = this.TypeStorages[folder.TypeId] as FolderStorage;
                        storage.SaveAccessControl(id, folder.AccessControlList, context);
                    }
                }

                // Hashes are computed after all inserts and updates, because they need the latest
                // link, field and custom value versions to exist already.
                List<KeyValuePair<ItemTransferData, VersionTransferData>> hashParams = new List<KeyValuePair<ItemTransferData, VersionTransferData>>();
                foreach (var pair in command.ItemTransactionOptions)
                {
                    var itemId = pair.Key;
                    var options = pair.Value;

                    if (options.SaveHashes && !options.Delete)
                    {
                        ItemTransferData item;
                        if (!assortedData.ItemMap.TryGetValue(itemId, out item))
                        {
                            throw new InvalidOperationException("Missing item data for hashes.");
                        }

                        List<VersionTransferData> versionData;
                        if (!assortedData.VersionMap.TryGetValue(itemId, out versionData))
                        {
                            throw new InvalidOperationException("Missing item version data for hashes.");
                        }

                        // The current version is the one whose invalidate number is the final
                        // marker, which SetCurrentTransaction put on every version that had none.
                        VersionTransferData version = versionData.FirstOrDefault(v => v.InvalidateTransactionNumber == TransactionConstants.FinalTransactionNumber);
                        if (version == null)
                        {
                            throw new InvalidOperationException("Missing item version data for hashes.");
                        }

                        hashParams.Add(new KeyValuePair<ItemTransferData, VersionTransferData>(item, version));
                    }
                }

                this.CommonStorage.SaveItemHashes(hashParams, dVProps.SchemaVersion);

                // The audit trail is enabled if the vault enables it or the command forces it, and
                // that decides whether entries of the current transaction are stored.
                IEnumerable<KeyValuePair<Guid, int>> insertedAuditTrailNumbers = this.SaveObjectAuditTrail(command.ObjectAuditTrailEntries, command.ItemTransactionOptions, dVProps.AuditTrailEnabled || command.ForceEnableAuditTrail, command.CurrentTransactionLog.Number, dVProps.SchemaVersion);

                // Three separate passes set last-update markers, each selecting items by its own
                // combination of option flags.
                this.SaveLastLogicalUpdate(command.ItemTransactionOptions, context);
                this.SaveLastExclusiveUpdate(command.ItemTransactionOptions, context);
                this.SaveLastUpdateForReload(command.ItemTransactionOptions, context);

                // Logical versions are appended only when versioning is on and the save does not
                // come from an instrument controller.
                if (isVersioningEnabled && context.ApplicationHint != ApplicationHint.InstrumentController)
                {
                    this.AppendNextLogicalVersions(command.ItemTransactionOptions, assortedData.LogicalVersionMap, context, dVProps.SchemaVersion);
                }

                // Temporary children numbers are replaced by actual ones before the last siblings
                // transaction is updated for items whose children changed.
                this.ReplaceTemporarySiblingsTransactions(this.TemporaryTransactionNumbers.GetTemporaryNumbers());
                this.UpdateLastSiblingsTransaction(command.ItemTransactionOptions, context);

                // A replicated save records which item it replicated, together with its
                // transaction log id and the deferred flag.
                if (command.ReplicatedItem != Guid.Empty)
                {
                    this.ReplicationTransactionStorage.Insert(command.ReplicatedItem, command.CurrentTransactionLog.Id, command.DeferredReplication, dVProps.SchemaVersion);
                }

                saveResult.TransactionNumbers.AddMany(insertedLogNumbers);
                saveResult.NextAuditTrailEntryNumbers.AddMany(insertedAuditTrailNumbers);
                saveResult.CurrentTransactionNumber = command.CurrentTransactionLog.Number;

                // The compatibility rows are replaced inside this transaction, so they are
                // committed or rolled back together with the save; CommitSave then clears the
                // flag.
                if (this.NeedsCompatibilityUpdate)
                {
                    VersionCompatibilityMapper compatibilityMapper = new VersionCompatibilityMapper(this.CommandManager);
                    compatibilityMapper.DeleteAll();
                    compatibilityMapper.Insert(VersionCompatibilityRules.Current, true);
                }

                // Rereading here, inside the pending transaction, picks up vault properties that
                // this save inserted or changed.
                if (dataVaultPropertiesChanged)
                {
                    this.UpdateCachedProperties();
                }



                // Measured from the log's StartTime to now. The log object is the same across
                // attempts, so the time of failed earlier attempts counts too.
                TimeSpan duration = DateTimeOffset.Now - command.CurrentTransactionLog.StartTime;
                saveResult.Duration = duration;
                command.CurrentTransactionLog.Duration = duration;
                // This uses CachedProperties rather than dVProps. When the vault was created in
                // this save, the refresh just above has filled it.
                this.CachedLogStorage.UpdateDuration(command.CurrentTransactionLog, this.CachedProperties.SchemaVersion);
                return saveResult;
            }
        }

        #endregion

        #region Exception Handling

        /// <summary>
        /// Created once in Initialize from the application hint.
        /// </summary>
        private TryLoop Loop { get; set; }

        /// <summary>
        /// Runs the operation through the retry loop, using the general exception test and the
        /// warning logger.
        /// </summary>
        private void TryOperation(Action<int> operation)
        {
            this.Loop.TryOperation(operation, this.TestException, this.LogOnRetry);
        }

        /// <summary>
        /// Commits through the retry loop with the commit-specific test. Any failure that escapes
        /// is wrapped in CommitFailedException, with the original as the inner exception.
        /// </summary>
        private void TryCommit()
        {
            try
            {
                this.Loop.TryOperation(attempt => this.ConnectionManager.Commit(), this.TestCommitException, this.LogOnRetry);
            }
            catch (Exception ex)
            {
                throw new CommitFailedException(ErrorMessages.DatabaseCommitFailed, ex);
            }
        }

        /// <summary>
        /// Logs a warning with the connection id, the attempt count and the exception's extended
        /// message, including the current stack trace.
        /// </summary>
        private void LogOnRetry(Exception ex, int attempts)
        {
            Log.WarnFormat("[{0}] Retry Try=\"{2}\"\r\n{1}", this.ConnectionId, ex.ExtendedMessage(Environment.StackTrace), attempts);
        }

        /// <summary>
        /// Classifies a failed attempt. Temporary unavailability or login failures are retried on
        /// the same connection. Concurrency, InvalidOperationException and insufficient space
        /// abort. Other database errors reconnect first and then retry, and anything else is
        /// retried unchanged.
        /// </summary>
        private ExceptionTestResult TestException(Exception exception)
        {
            // These are retried without dropping the connection.
            if (this.ExceptionHelper.IsTemporarilyUnavailable(exception) || this.ExceptionHelper.IsTemporaryLoginFailure(exception))
            {
                return ExceptionTestResult.Retry;
            }

            if (exception is ConcurrencyException)
            {
                return ExceptionTestResult.Abort;
            }

            // Argument and state checks inside the operations throw InvalidOperationException, and
            // retrying them would fail the same way.
            if (exception is InvalidOperationException)
            {
                return ExceptionTestResult.Abort;
            }

            if (this.ExceptionHelper.IsInsufficientSpace(exception))
            {
                return ExceptionTestResult.Abort;
            }

            // A general database error forces a full disconnect, pool clear and reconnect before
            // the next attempt.
            if (this.ExceptionHelper.IsDatabaseError(exception))
            {
                try
                {
                    this.DisconnectOnError();
                    this.ConnectAfterError();
                }
                catch
                {
                    // two nested catches are are required so that the inner exception is intercepted and the DB state is checked in the next loop
                }

                return ExceptionTestResult.Retry;
            }

            return ExceptionTestResult.Retry;
        }

        /// <summary>
        /// Decides what a failed commit means. A lost connection or InvalidOperationException
        /// leaves the outcome unknown, so the service reconnects and looks up the pending
        /// transaction log id: found means the commit went through, missing means abort, and a
        /// failed lookup means retry. Insufficient space aborts, and everything else retries.
        /// </summary>
        private ExceptionTestResult TestCommitException(Exception exception)
        {
            if (exception is InvalidOperationException || this.ExceptionHelper.IsConnectionLost(exception))
            {
                this.DisconnectOnError();
                this.ConnectAfterError();

                try
                {
                    // PendingTxnId is still set here, because CommitSave clears it only in its
                    // finally block after TryCommit returns or throws.
                    if (this.LogStorage.Exists(this.PendingTxnId))
                    {
                        return ExceptionTestResult.Success;
                    }

                    return ExceptionTestResult.Abort;
                }
                catch (Exception)
                {
                    return ExceptionTestResult.Retry;
                }
            }

            if (this.ExceptionHelper.IsInsufficientSpace(exception))
            {
                return ExceptionTestResult.Abort;
            }

            return ExceptionTestResult.Retry;
        }

        private DataVaultExceptionHelper ExceptionHelper { get; set; }

        // since this is designed to also work as part of a higher level transaction, errors can occur while deliberately not handling them like e.g. an UpdateCompletedCommand
        private void DisconnectOnError()
        {
            // SUPPRESS the transaction, it doesn't work properly if disposed in another thread (exception is a red herring)
            using (TransactionScope suppressTransaction = new TransactionScope(TransactionScopeOption.Suppress))
            {
                // Closes and clears the pool only if a connection is open, so calling it on a
                // closed connection does nothing.
                if (this.ConnectionManager.IsConnected)
                {
                    this.ConnectionManager.Close();
                    this.ConnectionManager.ClearPool();
                }
            }
        }

        // Reconnecting to the database can be part of a retry loop, but cannot be part of a higher level transaction.
        // connect again, reload the schema [which might be imported by a loader] and update the cached access control policy
        private void ConnectAfterError()
        {
            this.ConnectionManager.Open();
            this.Metadata.ReloadOutdatedSchema(this.ConnectionManager);

            this.UpdateCachedProperties();

            this.Compatibility.UpdateFromDatabase(this.CommandManager, this.CachedProperties.SchemaVersion);
        }
        #endregion

        #region Private Members

        /// <summary>
        /// The connection manager, metadata and connection id are all read through CommandManager,
        /// so they always refer to the manager that Initialize stored.
        /// </summary>
        private ConnectionManager ConnectionManager
        {
            get
            {
                return this.CommandManager.ConnectionManager;
            }
        }

        private ConnectionMetadata Metadata
        {
            get
            {
                return this.CommandManager.ConnectionMetadata;
            }
        }

        private CommandManager CommandManager
        {
            get;
            set;
        }

        private string ConnectionId
        {
            get
            {
                return this.CommandManager.ConnectionManager.ConnectionId;
            }
        }

        /// <summary>
        /// Null while the vault has no stored properties. Set only by UpdateCachedProperties.
        /// </summary>
        private DataVaultProperties CachedProperties
        {
            get;
            set;
        }

        /// <summary>
        /// A UTC timestamp of the last property read. UpdateOutdatedProperties compares it against
        /// s_PropertyUpdateInterval.
        /// </summary>
        private DateTime LastPropertyUpdate
        {
            get;
            set;
        }

        private CachedIdentityStorage IdentityStorage
        {
            get;
            set;
        }

        private CachedRoleStorage RoleStorage
        {
            get;
            set;
        }

        private TransactionLogStorage LogStorage
        {
            get;
            set;
        }

        private CachedTransactionLogStorage CachedLogStorage
        {
            get;
            set;
        }

        private DataVaultStorage DataVaultStorage
        {
            get;
            set;
        }

        private DataItemStorages DataItemStorages
        {
            get;
            set;
        }

        private DataItemStorageCollection TypeStorages
        {
            get
            {
                return this.DataItemStorages.TypeStorages;
            }
        }

        private CommonItemStorage CommonStorage
        {
            get
            {
                return this.DataItemStorages.CommonStorage;
            }
        }

        private CommonSimpleItemStorage CommonSimpleItemStorage
        {
            get;
            set;
        }

        private ItemOrderStorage OrderStorage
        {
            get;
            set;
        }

        private ObjectAuditTrailStorage ObjectAuditTrailStorage
        {
            get;
            set;
        }

        private ReplicationTransactionStorage ReplicationTransactionStorage
        {
            get;
            set;
        }

        private VersionCompatibility Compatibility
        {
            get;
            set;
        }

        private ApplicationHint Hint
        {
            get;
            set;
        }

        private ItemInfoTools ItemInfoTools
        {
            get;
            set;
        }

        /// <summary>
        /// Static insert order for the per-type inserts. InsertItemsSpecial, InsertVersionsSpecial
        /// and InsertSimpleVersionsSpecial walk types in this order.
        /// </summary>
        private static List<ItemTypeId> ItemTypeInsertOrder
        {
            get;
            set;
        }

        /// <summary>
        /// DataSource, SubFolder and Sequence are placed first, and the remaining ItemTypeId values
        /// follow in the order Enum.GetValues returns them, which is by underlying value. None and
        /// UnknownEnumValue are left out.
        /// </summary>
        static DataVaultService()
        {
            ItemTypeInsertOrder = new List<ItemTypeId>();

            ItemTypeInsertOrder.Add(ItemTypeId.DataSource);
            ItemTypeInsertOrder.Add(ItemTypeId.SubFolder);
            ItemTypeInsertOrder.Add(ItemTypeId.Sequence);

            foreach (ItemTypeId id in Enum.GetValues(typeof(ItemTypeId)))
            {
                if (!ItemTypeInsertOrder.Contains(id) && id != ItemTypeId.None && id != ItemTypeId.UnknownEnumValue)
                {
                    ItemTypeInsertOrder.Add(id);
                }
            }
        }

        /// <summary>
        /// Holds the temporary children numbers collected during one save attempt.
        /// </summary>
        private TemporaryTransactionNumbers TemporaryTransactionNumbers
        {
            get;
            set;
        }

        private CurrentTransactionNumberManager TransactionNumberManager
        {
            get;
            set;
        }

        /// <summary>
        /// Zero means no save-started transaction is pending. It is set only in SaveOperation and
        /// reset by rollbacks and by CommitSave.
        /// </summary>
        private long PendingTxnNo
        {
            get;
            set;
        }

        /// <summary>
        /// The transaction log id of the pending save, used by TestCommitException to check whether
        /// a commit actually went through.
        /// </summary>
        private Guid PendingTxnId
        {
            get;
            set;
        }

        /// <summary>
        /// Scans every transaction number the command carries, including logs, audit entries,
        /// items, versions, logical versions and order entries, and returns the greatest one in
        /// range. With numbers 0, 17 and 42 plus the current version marker, the result is 42.
        /// </summary>
        private long GetGreatestImportedTransactionNumber(SaveCommand command)
        {
            // note, that the current number may be the version number (MaxValue)
            long greatest = 0;

            this.TestImportedTransactionNumber(command.CurrentTransactionLog.Number, ref greatest);

            foreach (TransactionLogData transaction in command.ImportedTransactionLogs)
            {
                this.TestImportedTransactionNumber(transaction.Number, ref greatest);
            }

            foreach (SharedAuditTrailTransferData entry in command.ObjectAuditTrailEntries)
            {
                this.TestImportedTransactionNumber(entry.TransactionNumber, ref greatest);
            }

            foreach (ItemTransferData item in command.ItemData)
            {
                this.TestImportedTransactionNumber(item.LastUpdateTransactionNumber, ref greatest);
            }

            foreach (VersionTransferData version in command.VersionData)
            {
                this.TestImportedTransactionNumber(version.CreateTransactionNumber, ref greatest);
                this.TestImportedTransactionNumber(version.InvalidateTransactionNumber, ref greatest);
            }

            foreach (LogicalVersionTransferData version in command.LogicalVersionData)
            {
                this.TestImportedTransactionNumber(version.CreateTransactionNumber, ref greatest);
                this.TestImportedTransactionNumber(version.InvalidateTransactionNumber, ref greatest);
            }

            foreach (var pair in command.ItemOrder)
            {
                IList<ItemOrderTransferData> order = pair.Value;
                if (order != null)
                {
                    foreach (ItemOrderTransferData item in order)
                    {
                        this.TestImportedTransactionNumber(item.CreateTransactionNumber, ref greatest);
                        this.TestImportedTransactionNumber(item.InvalidateTransactionNumber, ref greatest);
                    }
                }
            }

            return greatest;
        }

        /// <summary>
        /// Only numbers above zero and below CurrentVersionTransactionNumber count, so blank values
        /// and the current version marker never raise the maximum.
        /// </summary>
        private void TestImportedTransactionNumber(long no, ref long greatest)
        {
            if (no > 0 && no < TransactionConstants.CurrentVersionTransactionNumber)
            {
                if (no > greatest)
                {
                    greatest = no;
                }
            }
        }

        /// <summary>
        /// Indexes the command's items, versions and logical versions by item id, and derives the
        /// insert lists grouped by type and the delete tuples. A duplicate item id makes
        /// ItemMap.Add throw.
        /// </summary>
        private AssortedItemData CreateAssortedData(SaveCommand command)
        {
            AssortedItemData data = new AssortedItemData();

            foreach (ItemTransferData item in command.ItemData)
            {
                data.ItemMap.Add(item.Id, item);
            }

            foreach (VersionTransferData version in command.VersionData)
            {
                List<VersionTransferData> versions;
                if (!data.VersionMap.TryGetValue(version.ItemId, out versions))
                {
                    versions = new List<VersionTransferData>();
                    data.VersionMap.Add(version.ItemId, versions);
                }

                versions.Add(version);
            }

            foreach (LogicalVersionTransferData version in command.LogicalVersionData)
            {
                List<LogicalVersionTransferData> versions;
                if (!data.LogicalVersionMap.TryGetValue(version.ItemId, out versions))
                {
                    versions = new List<LogicalVersionTransferData>();
                    data.LogicalVersionMap.Add(version.ItemId, versions);
                }

                versions.Add(version);
            }

            foreach (var pair in command.ItemTransactionOptions)
            {
                Guid itemId = pair.Key;
                ItemTransactionOptions options = pair.Value;
                // An inserted item must have item data, otherwise an ArgumentException is thrown.
                // Its versions and logical versions are optional.
                if (options.Insert)
                {
                    // if there is no item, the data is corrupt (missing item data)
                    ItemTransferData item;
                    if (data.ItemMap.TryGetValue(itemId, out item))
                    {
                        data.ItemsToInsert.Add(item);

                        IList<ItemTransferData> itemsOfType;
                        if (!data.ItemsToInsertByType.TryGetValue(item.TypeId, out itemsOfType))
                        {
                            itemsOfType = new List<ItemTransferData>();
                            data.ItemsToInsertByType.Add(item.TypeId, itemsOfType);
                        }

                        itemsOfType.Add(item);
                    }
                    else
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Data for inserted item {0} are missing.", itemId));
                    }

                    // the item may not have versions...
                    List<VersionTransferData> versions;
                    if (data.VersionMap.TryGetValue(itemId, out versions))
                    {
                        data.VersionsToInsert.AddRange(versions);

                        List<VersionTransferData> versionsOfType;
                        if (!data.VersionsToInsertByType.TryGetValue(item.TypeId, out versionsOfType))
                        {
                            versionsOfType = new List<VersionTransferData>();
                            data.VersionsToInsertByType.Add(item.TypeId, versionsOfType);
                        }

                        versionsOfType.AddRange(versions);
                    }

                    List<LogicalVersionTransferData> logicalVersions;
                    if (data.LogicalVersionMap.TryGetValue(itemId, out logicalVersions))
                    {
                        data.LogicalVersionsToInsert.AddRange(logicalVersions);
                    }
                }

                // A deleted item is listed only when both its item data and at least one version
                // are present, and otherwise it is skipped silently. The first version goes into
                // the tuple.
                if (options.Delete)
                {
                    // the item must exist here
                    ItemTransferData item;
                    List<VersionTransferData> versions;
                    if (data.ItemMap.TryGetValue(itemId, out item) && data.VersionMap.TryGetValue(itemId, out versions) && versions.Count > 0)
                    {
                        data.ItemsToDelete.Add(new Tuple<ItemTransferData, VersionTransferData, ItemTransactionOptions>(item, versions[0], options));
                    }
                }
            }

            // parent types may have simple items too, if they are part of the same transaction  
            foreach (ItemTransferData item in data.ItemsToInsert)
            {
                // Simple items are grouped by parent only for inserted parents.
                if (item.SimpleItems != null && item.SimpleItems.Count > 0)
                {
                    data.SimpleItemsByParentId.Add(item.Id, item.SimpleItems);
                }
            }

            data.ItemOrder = command.ItemOrder;
            data.ObjectAuditTrailEntries = command.ObjectAuditTrailEntries;

            return data;
        }

        /// <summary>
        /// Assigns new GUIDs to every inserted version and to each of its simple versions. This
        /// runs again on each attempt, so a retry writes fresh ids.
        /// </summary>
        private void SetNewVersionIds(IEnumerable<VersionTransferData> insertedVersions)
        {
            foreach (VersionTransferData version in insertedVersions)
            {
                version.VersionId = Guid.NewGuid();

                if (version.SimpleItems != null)
                {
                    foreach (IList<SimpleVersionTransferData> items in version.SimpleItems.Values)
                    {
                        foreach (SimpleVersionTransferData simpleVersion in items)
                        {
                            simpleVersion.VersionId = Guid.NewGuid();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives each inserted item that still has RelativeId -1 an id that CreateRelativeId picks
        /// from its siblings' relative ids. Siblings are the items in the command with the same
        /// parent and type that already have an id, plus, if the parent is not being inserted, the
        /// stored children of that type. Items numbered earlier in this loop count as siblings for
        /// later ones.
        /// </summary>
        private void SetRelativeIds(IDictionary<Guid, ItemTransactionOptions> options, IDictionary<Guid, ItemTransferData> items)
        {
            Dictionary<Guid, List<int>> parentChildrenInDatabase = new Dictionary<Guid, List<int>>();

            foreach (var pair in options)
            {
                if (pair.Value.Insert)
                {
                    ItemTransferData item;
                    if (items.TryGetValue(pair.Key, out item) && item.RelativeId == -1)
                    {
                        IEnumerable<ItemTransferData> siblings = from it2 in items.Values where it2.ParentId == item.ParentId && it2.RelativeId != -1 && it2.TypeId == item.TypeId
                                                                 select it2;
                        List<int> siblingRelativeIds = siblings.Select(it2 => it2.RelativeId).ToList();
                       
                        ItemTransactionOptions parentOptions;
                        if (!options.TryGetValue(item.ParentId, out parentOptions) || !parentOptions.Insert)
                        {
                            List<int> parentChildren;
                            if (!parentChildrenInDatabase.TryGetValue(item.ParentId, out parentChildren))
                            {
                                // Goes through the public loader, so it runs its own try loop
                                // within the current attempt. Stored children are read at most
                                // once per parent during this call.
                                // A vault whose properties are not stored yet (the save that
                                // creates it) stores no children either.
                                parentChildren = this.CachedProperties == null
                                    ? new List<int>()
                                    : this.LoadCurrentChildrenOfType(item.ParentId, item.TypeId).Select(child => child.RelativeId).ToList();
                                parentChildrenInDatabase[item.ParentId] = parentChildren;
                            }

                            siblingRelativeIds.AddRange(parentChildren);
                        }

                        item.RelativeId = RelativeIdGenerator.CreateRelativeId(item.Id, siblingRelativeIds, item.TypeId);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the properties through DataVaultStorage and stamps the time in UTC. The value may
        /// be null.
        /// </summary>
        private void UpdateCachedProperties()
        {
            this.CachedProperties = this.DataVaultStorage.ReadDataVaultProperties();
            this.LastPropertyUpdate = DateTime.UtcNow;
        }

        /// <summary>
        /// Skipped while a transaction is pending. Otherwise it reloads an outdated schema, and
        /// rereads properties when the schema changed or the interval has passed.
        /// </summary>
        private void UpdateOutdatedProperties()
        {
            if (!this.ConnectionManager.IsTransactionPending)
            {
                bool connectionUpdated = this.Metadata.ReloadOutdatedSchema(this.ConnectionManager);

                TimeSpan sinceLast = DateTime.UtcNow - this.LastPropertyUpdate;
                if (sinceLast >= s_PropertyUpdateInterval || connectionUpdated)
                {
                    this.UpdateCachedProperties();
                }
            }
        }

        /// <summary>
        /// When imported logs received different numbers in the database, every reference in the
        /// command's data is rewritten to match. If imported log 17 was stored as 105, a version
        /// created by 17 becomes created by 105.
        /// </summary>
        private void FixTransactionNumbers(SaveCommand command, IDictionary<Guid, long> transactionNumbers)
        {
            IDictionary<long, long> fixedTransactionNumbers = this.FixTransactionNumbers(command.ImportedTransactionLogs, transactionNumbers);

            this.FixTransactionNumbers(fixedTransactionNumbers, command.ItemData);
            this.FixTransactionNumbers(fixedTransactionNumbers, command.VersionData);
            this.FixTransactionNumbers(fixedTransactionNumbers, command.LogicalVersionData);
            this.FixTransactionNumbers(fixedTransactionNumbers, command.ObjectAuditTrailEntries);
        }

        /// <summary>
        /// Builds a map from the number in the command to the stored number, and updates each
        /// imported log whose number changed. Two logs with the same old number but different new
        /// ones would make Add throw.
        /// </summary>
        private IDictionary<long, long> FixTransactionNumbers(IEnumerable<TransactionLogData> importedTransactionLogs, IDictionary<Guid, long> transactionNumbers)
        {
            Dictionary<long, long> fixedTransactionNumbers = new Dictionary<long, long>();

            long actualNumber;
            foreach (TransactionLogData transaction in importedTransactionLogs)
            {
                if (transactionNumbers.TryGetValue(transaction.Id, out actualNumber) && transaction.Number != actualNumber)
                {
                    fixedTransactionNumbers.Add(transaction.Number, actualNumber);
                    transaction.Number = actualNumber;
                }
            }

            return fixedTransactionNumbers;
        }

        private void FixTransactionNumbers(IDictionary<long, long> fixedTransactionNumbers, IEnumerable<ItemTransferData> items)
        {
            foreach (ItemTransferData item in items)
            {
                this.FixTransactionNumbers(fixedTransactionNumbers, item);
            }
        }

        private void FixTransactionNumbers(IDictionary<long, long> fixedTransactionNumbers, IEnumerable<VersionTransferData> versions)
        {
            foreach (VersionTransferData version in versions)
            {
                this.FixTransactionNumbers(fixedTransactionNumbers, version);
            }
        }

        private void FixTransactionNumbers(IDictionary<long, long> fixedTransactionNumbers, IEnumerable<LogicalVersionTransferData> versions)
        {
            foreach (LogicalVersionTransferData version in versions)
            {
                this.FixTransactionNumbers(fixedTransactionNumbers, version);
            }
        }

        private void FixTransactionNumbers(IDictionary<long, long> fixedTransactionNumbers, IEnumerable<SharedAuditTrailTransferData> auditTrailEntries)
        {
            foreach (SharedAuditTrailTransferData auditTrailEntry in auditTrailEntries)
            {
                this.FixTransactionNumber(fixedTransactionNumbers, auditTrailEntry);
            }
        }

        /// <summary>
        /// For items, only the numbers on their simple items are remapped.
        /// </summary>
        private void FixTransactionNumbers(IDictionary<long, long> fixedTransactionNumbers, ItemTransferData item)
        {
            if (item.SimpleItems != null)
            {
                foreach (SimpleItemTransferData simpleItem in item.SimpleItems)
                {
                    this.FixTransactionNumbers(fixedTransactionNumbers, simpleItem);
                }
            }
        }

        /// <summary>
        /// A zero number is left alone, and only numbers present in the map are replaced.
        /// </summary>
        private void FixTransactionNumbers(IDictionary<long, long> fixedTransactionNumbers, SimpleItemTransferData simpleItem)
        {
            long actualNumber;
            if (simpleItem.CreateTransactionLogNumber != 0 && fixedTransactionNumbers.TryGetValue(simpleItem.CreateTransactionLogNumber, out actualNumber))
            {
                simpleItem.CreateTransactionLogNumber = actualNumber;
            }

            if (simpleItem.LastUpdateTransactionLogNumber != 0 && fixedTransactionNumbers.TryGetValue(simpleItem.LastUpdateTransactionLogNumber, out actualNumber))
            {
                simpleItem.LastUpdateTransactionLogNumber = actualNumber;
            }
        }

        /// <summary>
        /// Remaps the create and invalidate numbers, both the plain ones and the 70 ones, and then
        /// those of each simple version.
        /// </summary>
        private void FixTransactionNumbers(IDictionary<long, long> fixedTransactionNumbers, VersionTransferData version)
        {
            long actualNumber;
            if (version.CreateTransactionNumber != 0 && fixedTransactionNumbers.TryGetValue(version.CreateTransactionNumber, out actualNumber))
            {
                version.CreateTransactionNumber = actualNumber;
            }

            if (version.InvalidateTransactionNumber != 0 && fixedTransactionNumbers.TryGetValue(version.InvalidateTransactionNumber, out actualNumber))
            {
                version.InvalidateTransactionNumber = actualNumber;
            }

            if (version.CreateTransactionNumber70 != 0 && fixedTransactionNumbers.TryGetValue(version.CreateTransactionNumber70, out actualNumber))
            {
                version.CreateTransactionNumber70 = actualNumber;
            }

            if (version.InvalidateTransactionNumber70 != 0 && fixedTransactionNumbers.TryGetValue(version.InvalidateTransactionNumber70, out actualNumber))
            {
                version.InvalidateTransactionNumber70 = actualNumber;
            }

            if (version.SimpleItems != null)
            {
                foreach (KeyValuePair<ItemTypeId, IList<SimpleVersionTransferData>> pair in version.SimpleItems)
                {
                    foreach (SimpleVersionTransferData simpleVersion in pair.Value)
                    {
                        this.FixTransactionNumbers(fixedTransactionNumbers, simpleVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Logical versions have no InvalidateTransactionNumber70, so three fields are remapped
        /// here.
        /// </summary>
        private void FixTransactionNumbers(IDictionary<long, long> fixedTransactionNumbers, LogicalVersionTransferData version)
        {
            long actualNumber;
            if (version.CreateTransactionNumber != 0 && fixedTransactionNumbers.TryGetValue(version.CreateTransactionNumber, out actualNumber))
            {
                version.CreateTransactionNumber = actualNumber;
            }

            if (version.InvalidateTransactionNumber != 0 && fixedTransactionNumbers.TryGetValue(version.InvalidateTransactionNumber, out actualNumber))
            {
                version.InvalidateTransactionNumber = actualNumber;
            }

            if (version.CreateTransactionNumber70 != 0 && fixedTransactionNumbers.TryGetValue(version.CreateTransactionNumber70, out actualNumber))
            {
                version.CreateTransactionNumber70 = actualNumber;
            }
        }

        private void FixTransactionNumber(IDictionary<long, long> fixedTransactionNumbers, SharedAuditTrailTransferData auditTrailEntry)
        {
            long actualNumber;
            if (auditTrailEntry.TransactionNumber != 0 && fixedTransactionNumbers.TryGetValue(auditTrailEntry.TransactionNumber, out actualNumber))
            {
                auditTrailEntry.TransactionNumber = actualNumber;
            }

            if (auditTrailEntry.TransactionNumber70 != 0 && fixedTransactionNumbers.TryGetValue(auditTrailEntry.TransactionNumber70, out actualNumber))
            {
                auditTrailEntry.TransactionNumber70 = actualNumber;
            }
        }

        private void FixTransactionNumbers(IDictionary<long, long> fixedTransactionNumbers, SimpleVersionTransferData simpleVersion)
        {
            long actualNumber;
            if (simpleVersion.CreateTransactionNumber != 0 && fixedTransactionNumbers.TryGetValue(simpleVersion.CreateTransactionNumber, out actualNumber))
            {
                simpleVersion.CreateTransactionNumber = actualNumber;
            }

            if (simpleVersion.InvalidateTransactionNumber != 0 && fixedTransactionNumbers.TryGetValue(simpleVersion.InvalidateTransactionNumber, out actualNumber))
            {
                simpleVersion.InvalidateTransactionNumber = actualNumber;
            }

            if (simpleVersion.CreateTransactionNumber70 != 0 && fixedTransactionNumbers.TryGetValue(simpleVersion.CreateTransactionNumber70, out actualNumber))
            {
                simpleVersion.CreateTransactionNumber70 = actualNumber;
            }

            if (simpleVersion.InvalidateTransactionNumber70 != 0 && fixedTransactionNumbers.TryGetValue(simpleVersion.InvalidateTransactionNumber70, out actualNumber))
            {
                simpleVersion.InvalidateTransactionNumber70 = actualNumber;
            }
        }

        /// <summary>
        /// Fills blank transaction ids and numbers across the command's data with the current log's
        /// values, and blank invalidate fields with the final markers. Values that are already set,
        /// such as those of imported data, are kept.
        /// </summary>
        private void SetCurrentTransaction(TransactionLogData currentTransaction, IEnumerable<ItemTransferData> items, IEnumerable<VersionTransferData> versions, AssortedItemData assortedData,
                                           IDictionary<Guid, ItemTransactionOptions> options)
        {
            this.SetCurrentTransaction(currentTransaction, items, options);
            this.SetCurrentTransaction(currentTransaction, versions);
            this.SetCurrentTransaction(currentTransaction, options, assortedData.VersionMap);
            
            this.SetCurrentTransaction(currentTransaction, assortedData.LogicalVersionsToInsert);
            this.SetCurrentTransaction(currentTransaction, assortedData.ItemOrder.Values);

            this.SetCurrentTransaction(currentTransaction, assortedData.ObjectAuditTrailEntries);
        }

        private void SetCurrentTransaction(TransactionLogData logicalTransaction, IEnumerable<ItemTransferData> items, IDictionary<Guid, ItemTransactionOptions> options)
        {
            ItemTransactionOptions itemOptions;
            foreach (ItemTransferData item in items)
            {
                if (options.TryGetValue(item.Id, out itemOptions))
                {
                    this.SetCurrentTransaction(logicalTransaction, item, itemOptions);
                }
            }
        }

        /// <summary>
        /// Item-level creation and last-update log ids are set only when the options ask for it,
        /// while simple items are always filled in.
        /// </summary>
        private void SetCurrentTransaction(TransactionLogData logicalTransaction, ItemTransferData item, ItemTransactionOptions options)
        {
            if (options.SetCreationTxn)
            {
                item.CreateTransactionLogId = logicalTransaction.Id;
            }

            if (options.SetLastUpdateTxn)
            {
                item.LastUpdateTransactionLogId = logicalTransaction.Id;
            }

            if (item.SimpleItems != null)
            {
                foreach (SimpleItemTransferData simpleItem in item.SimpleItems)
                {
                    SetCurrentTransaction(logicalTransaction, simpleItem);
                }
            }
        }

        /// <summary>
        /// Blank ids and the blank creation number are filled, but the last-update number is always
        /// overwritten with the current log's number.
        /// </summary>
        private void SetCurrentTransaction(TransactionLogData logicalTransaction, SimpleItemTransferData simpleItem)
        {
            if (simpleItem.CreateTransactionLogId == Guid.Empty)
            {
                simpleItem.CreateTransactionLogId = logicalTransaction.Id;
            }

            if (simpleItem.LastUpdateTransactionLogId == Guid.Empty)
            {
                simpleItem.LastUpdateTransactionLogId = logicalTransaction.Id;
            }

            if (simpleItem.CreateTransactionLogNumber == 0)
            {
                simpleItem.CreateTransactionLogNumber = logicalTransaction.Number;
            }

            simpleItem.LastUpdateTransactionLogNumber = logicalTransaction.Number;
        }

        private void SetCurrentTransaction(TransactionLogData currentTransaction, IEnumerable<VersionTransferData> versions)
        {
            foreach (VersionTransferData version in versions)
            {
                SetCurrentTransaction(currentTransaction, version);
            }
        }

        /// <summary>
        /// A version without an invalidate number gets FinalTransactionNumber, which marks it as
        /// the current version for the hash step and the special transaction fields.
        /// </summary>
        private void SetCurrentTransaction(TransactionLogData currentTransaction, VersionTransferData version)
        {
            if (version.CreateTransactionLogId == Guid.Empty)
            {
                version.CreateTransactionLogId = currentTransaction.Id;
            }

            if (version.CreateTransactionNumber == 0)
            {
                version.CreateTransactionNumber = currentTransaction.Number;
            }

            if (version.CreateTransactionNumber70 == 0)
            {
                version.CreateTransactionNumber70 = currentTransaction.Number;
            }

            if (version.InvalidateTransactionLogId == Guid.Empty)
            {
                version.InvalidateTransactionLogId = TransactionConstants.FinalTransactionId;
            }

            if (version.InvalidateTransactionNumber == 0)
            {
                version.InvalidateTransactionNumber = TransactionConstants.FinalTransactionNumber;
            }

            if (version.InvalidateTransactionNumber70 == 0)
            {
                version.InvalidateTransactionNumber70 = TransactionConstants.FinalTransactionNumber;
            }

            if (version.SimpleItems != null)
            {
                foreach (KeyValuePair<ItemTypeId, IList<SimpleVersionTransferData>> pair in version.SimpleItems)
                {
                    foreach (SimpleVersionTransferData simpleVersion in pair.Value)
                    {
                        this.SetCurrentTransaction(currentTransaction, simpleVersion);
                    }
                }
            }
        }

        /// <summary>
        /// For items whose options ask for a lock, report update or signature state transaction,
        /// the current log id is written into the matching field of the item's current version.
        /// Items without versions in the command are skipped.
        /// </summary>
        private void SetCurrentTransaction(TransactionLogData currentTransaction, IEnumerable<KeyValuePair<Guid, ItemTransactionOptions>> allOptions, Dictionary<Guid, List<VersionTransferData>> allVersions)
        {
            foreach (var pair in allOptions)
            {
                ItemTransactionOptions options = pair.Value;
                Guid itemId = pair.Key;

                if ((options.SetSingleInjectionLockTxn ?? false) || options.SetElectronicReportUpdateTxn ||
                    options.SetSignatureStateTxn.Values.Any(state => state ?? false))
                {
                    List<VersionTransferData> versions;
                    if (!allVersions.TryGetValue(itemId, out versions))
                    {
                        continue;
                    }

                    foreach (VersionTransferData version in versions)
                    {
                        if (version.InvalidateTransactionNumber == TransactionConstants.FinalTransactionNumber)
                        {
                            // The version is assumed to be an InjectionTransferData whenever this
                            // option is set.
                            if (options.SetSingleInjectionLockTxn ?? false)
                            {
                                InjectionTransferData injection = version as InjectionTransferData;
                                injection.LockTransaction = currentTransaction.Id;
                            }
                            
                            if (options.SetElectronicReportUpdateTxn)
                            {
                                ElectronicReportTransferData ers = version as ElectronicReportTransferData;
                                ers.LastUpdateTransaction = currentTransaction.Id;
                            }

                            if (options.SetSignatureStateTxn.Values.Any(state => state.GetValueOrDefault()))
                            {
                                SequenceTransferData seq = version as SequenceTransferData;
                                ElectronicReportTransferData ers = version as ElectronicReportTransferData;
                                ElectronicSignatureTransferData s = null;

                                // The signature comes from a sequence version or an electronic
                                // report version. Each state flagged true then stamps the current
                                // log id into its submit, review or approve field.
                                if (seq != null)
                                {
                                    s = seq.Signature;
                                }
                                else if (ers != null)
                                {
                                    s = ers.Signature;
                                }

                                foreach (var state in options.SetSignatureStateTxn)
                                {
                                    if (state.Value ?? false)
                                    {
                                        switch (state.Key)
                                        {                                        
                                            case SignatureStates.Submitted:
                                                s.SubmitTransaction = currentTransaction.Id;
                                                break;
                                            case SignatureStates.Reviewed:
                                                s.ReviewTransaction = currentTransaction.Id;
                                                break;
                                            case SignatureStates.Approved:
                                                s.ApproveTransaction = currentTransaction.Id;
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void SetCurrentTransaction(TransactionLogData currentTransaction, SimpleVersionTransferData simpleVersion)
        {
            if (simpleVersion.CreateTransactionLogId == Guid.Empty)
            {
                simpleVersion.CreateTransactionLogId = currentTransaction.Id;
            }

            if (simpleVersion.CreateTransactionNumber == 0)
            {
                simpleVersion.CreateTransactionNumber = currentTransaction.Number;
            }

            if (simpleVersion.CreateTransactionNumber70 == 0)
            {
                simpleVersion.CreateTransactionNumber70 = currentTransaction.Number;
            }

            if (simpleVersion.InvalidateTransactionLogId == Guid.Empty)
            {
                simpleVersion.InvalidateTransactionLogId = TransactionConstants.FinalTransactionId;
            }

            if (simpleVersion.InvalidateTransactionNumber == 0)
            {
                simpleVersion.InvalidateTransactionNumber = TransactionConstants.FinalTransactionNumber;
            }

            if (simpleVersion.InvalidateTransactionNumber70 == 0)
            {
                simpleVersion.InvalidateTransactionNumber70 = TransactionConstants.FinalTransactionNumber;
            }
        }

        private void SetCurrentTransaction(TransactionLogData currentTransaction, IEnumerable<LogicalVersionTransferData> versions)
        {
            foreach (LogicalVersionTransferData version in versions)
            {
                this.SetCurrentTransaction(currentTransaction, version);
            }
        }

        private void SetCurrentTransaction(TransactionLogData currentTransaction, LogicalVersionTransferData version)
        {
            if (version.CreateTransactionLogId == Guid.Empty)
            {
                version.CreateTransactionLogId = currentTransaction.Id;
            }

            if (version.CreateTransactionNumber == 0)
            {
                version.CreateTransactionNumber = currentTransaction.Number;
            }

            if (version.InvalidateTransactionLogId == Guid.Empty)
            {
                version.InvalidateTransactionLogId = TransactionConstants.FinalTransactionId;
            }

            if (version.InvalidateTransactionNumber == 0)
            {
                version.InvalidateTransactionNumber = TransactionConstants.FinalTransactionNumber;
            }

            if (version.CreateTransactionNumber70 == 0)
            {
                version.CreateTransactionNumber70 = currentTransaction.Number;
            }
        }

        /// <summary>
        /// Order entries carry only numbers. Blank create numbers become the current one, and blank
        /// invalidate numbers become the final marker. Null lists are skipped.
        /// </summary>
        private void SetCurrentTransaction(TransactionLogData currentTransaction, IEnumerable<IList<ItemOrderTransferData>> orders)
        {
            foreach (IList<ItemOrderTransferData> order in orders)
            {
                if (order != null)
                {
                    foreach (ItemOrderTransferData entry in order)
                    {
                        if (entry.CreateTransactionNumber == 0)
                        {
                            entry.CreateTransactionNumber = currentTransaction.Number;
                        }

                        if (entry.InvalidateTransactionNumber == 0)
                        {
                            entry.InvalidateTransactionNumber = TransactionConstants.FinalTransactionNumber;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Audit entries get the current log id and number wherever they are blank. The plain and
        /// 70 numbers are filled independently.
        /// </summary>
        private void SetCurrentTransaction(TransactionLogData currentTransaction, IEnumerable<SharedAuditTrailTransferData> auditTrailEntries)
        {
            foreach (SharedAuditTrailTransferData auditTrailEntry in auditTrailEntries)
            {
                if (auditTrailEntry.TransactionId == Guid.Empty)
                {
                    auditTrailEntry.TransactionId = currentTransaction.Id;
                }

                if (auditTrailEntry.TransactionNumber == 0)
                {
                    auditTrailEntry.TransactionNumber = currentTransaction.Number;
                }

                if (auditTrailEntry.TransactionNumber70 == 0)
                {
                    auditTrailEntry.TransactionNumber70 = currentTransaction.Number;
                }
            }
        }

        /// <summary>
        /// Guards against concurrent exclusive changes. For each exclusively changed item, the
        /// stored LastExclusiveTransactionNumber is compared with the command's
        /// LastKnownTransactionNumber, and a stored value of 45 against a known 40 is a conflict. A
        /// conflict throws ItemAlreadyChangedException with the author details it can find. An item
        /// with no stored row throws ItemAlreadyDeletedException.
        /// </summary>
        private void CheckExlusiveItemChanges(IDictionary<Guid, ItemTransactionOptions> itemOptions, Dictionary<Guid, ItemTransferData> itemData, Dictionary<Guid, List<VersionTransferData>> versionData, Version schemaVersion)
        {
            List<KeyValuePair<Guid, long>> exclusivelyChangedOptions = itemOptions.Where(pair => pair.Value.ExclusivelyChanged).Select(pair => new KeyValuePair<Guid, long>(pair.Key, pair.Value.LastKnownTransactionNumber)).ToList();

            IEnumerable<Guid> ids = exclusivelyChangedOptions.Select(pair => pair.Key);

            IDictionary<Guid, LastItemUpdates> exclusivelyChangedItems = this.ItemInfoTools.GetLastItemUpdates(ids, schemaVersion);

            foreach (KeyValuePair<Guid, long> pair in exclusivelyChangedOptions)
            {
                LastItemUpdates updated;
                if (exclusivelyChangedItems.TryGetValue(pair.Key, out updated))
                {
                    if (updated.LastExclusiveTransactionNumber > pair.Value)
                    {
                        // item has been changed exclusively -> try to get authorship
                        ItemTransactionOptions options = itemOptions[pair.Key];

                        ItemTypeId typeId = ItemTypeId.None;
                        ItemTransferData item;
                        if (itemData.TryGetValue(pair.Key, out item))
                        {
                            typeId = item.TypeId;
                        }

                        // delete should be able to succeed in some scenarios when signals & co. have been changed (as long as the folder itself hasn't changed)
                        bool skipVersionCheck = false;
                        // For these raw data types a conflicting exclusive change does not stop a
                        // delete, while any other operation on them still fails.
                        switch (typeId)
                        {
                            case ItemTypeId.Signal:
                            case ItemTypeId.SpectralField:
                            case ItemTypeId.AuditTrail:
                            case ItemTypeId.MSRawItem:
                            case ItemTypeId.CustomRawItem:
                                skipVersionCheck = true;
                                break;
                        }

                        if (!options.Delete || !skipVersionCheck)
                        {
                            List<VersionTransferData> versions;
                            if (versionData.TryGetValue(pair.Key, out versions) && versions.Count > 0)
                            {
                                VersionTransferData item2 = versions[0];
                                string itemName = item2.Name;
                                string userName = string.Empty;
                                DateTime startTime = DateTime.MinValue;
                                string computer = string.Empty;
                                try
                                {
                                    // Indexing [0] and First() throw when the log or the identity
                                    // is missing. The catch turns that into an
                                    // ItemAlreadyChangedException without details.
                                    TransactionLogData log = this.CachedLogStorage.Get(new[] { updated.LastTransactionId }, schemaVersion)[0];
                                    IdentityData identity = this.IdentityStorage.Get(new[] { log.UserId }).First();
                                    startTime = log.StartTime.LocalDateTime;
                                    computer = log.ClientComputer;
                                    userName = identity.Name;
                                    if (string.IsNullOrEmpty(itemName))
                                    {
                                        itemName = this.ItemInfoTools.GetCurrentVersion(item2.ItemId, schemaVersion).Name;
                                    }
                                }
                                catch (Exception)
                                {
                                    // A DB corruption has been detected. Item no longer exists.
                                    throw new ItemAlreadyChangedException();
                                }

                                // throw an exception that exclusivlly changed items cannot be saved
                                throw new ItemAlreadyChangedException(itemName, userName, startTime, computer);
                            }

                            // item has been deleted exlusively -> no more version left
                            throw new ItemAlreadyChangedException();
                        }
                    }
                }
                else
                {
                    List<VersionTransferData> versions;
                    if (versionData.TryGetValue(pair.Key, out versions) && versions.Count > 0)
                    {
                        VersionTransferData item2 = versions[0];

                        // item has been exclusively deleted -> throw am exception that exclusivly changed items cannot be saved
                        throw new ItemAlreadyDeletedException(item2.Name, pair.Key);
                    }

                    // item has been deleted not by another user -> no more version left
                    throw new ItemAlreadyDeletedException();
                }
            }
        }

        /// <summary>
        /// Enforces sequence write protection. For each changed sequence with a stored state, a
        /// redirect held by another user blocks changes to its children unless the save is a
        /// replication. A signed sequence blocks changes to any child except electronic reports, as
        /// well as renaming the sequence, and electronic reports under it may not be inserted,
        /// deleted or renamed. Every changed child must be present in itemData.
        /// </summary>
        private void CheckSequencesWriteProtectionViolation(IDictionary<Guid, IList<Guid>> changedSequenceItems,
                                                            IDictionary<Guid, ItemTransactionOptions> itemOptions,
                                                            Dictionary<Guid, ItemTransferData> itemData,
                                                            Guid currentUserId, bool isReplicated, Version schemaVersion)
        {
            if (changedSequenceItems == null)
            {
                throw new ArgumentNullException("changedSequenceItems");
            }

            // An empty map returns before the sequence storage is asked for any state.
            if (changedSequenceItems.Count == 0)
            {
                return;
            }

            var storage = TypeStorages[ItemTypeId.Sequence] as SequenceStorage;

            var wpStates = storage.GetSequencesWriteProtectionStates(changedSequenceItems.Keys, schemaVersion);

            foreach (var pair in changedSequenceItems)
            {
                var seqId = pair.Key;
                var changedItems = pair.Value;

                SequenceWriteProtectionStatus state;
                if (wpStates.TryGetValue(seqId, out state))
                {
                    // If this computer is redirected, nothing must be changed (of the sequence or
                    // any of its children) -- except when replicating, since then no storage
                    // service methods are called.
                    if (state.RedirectUrl != null && state.RedirectUserId != currentUserId && !isReplicated)
                    {
                        if (changedItems.Any(itemId => itemId != seqId))
                        {
                            throw new DataAccessDeniedException(
                                string.Format(CultureInfo.CurrentCulture,  ErrorMessages.CannotSaveItemIsRedirected2));
                        }
                    }

                    // If the sequence is (electronically) signed, nothing must change any more.
                    if (state.ElectronicSignatureStatus != SignatureStatus.None)
                    {
                        if (changedItems.Any(itemId => itemId != seqId && itemData[itemId].TypeId != ItemTypeId.ElectronicReport))
                        {
                            throw new DataAccessDeniedException(
                                string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotSaveItemIsSigned2));
                        }

                        if (changedItems.Any(itemId => itemId == seqId) && itemOptions[seqId].Rename)
                        {
                            throw new DataAccessDeniedException(
                                string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotSaveItemIsSigned2));
                        }

                        foreach (var itemId in changedItems.Where(itemId => itemData[itemId].TypeId == ItemTypeId.ElectronicReport))
                        {
                            var options = itemOptions[itemId];

                            if (options.Insert || options.Delete || options.Rename)
                            {
                                throw new DataAccessDeniedException(
                                    string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotSaveItemIsSigned2));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the items whose caller-known transaction number is still current. Candidates set
        /// an update marker, are not MustBeSaved and have a known number above zero. A known 50
        /// against stored numbers 50 and 48 is up to date, while a stored 51 is not.
        /// </summary>
        private IList<Guid> GetUpToDateItems(IDictionary<Guid, ItemTransactionOptions> itemOptions, Version schemaVersion)
        {
            var versionChangedOptions =
                itemOptions
                .Where(pair => (pair.Value.SetUpdatedTxnNo || pair.Value.SetLastUpdateTxn) &&
                               !pair.Value.MustBeSaved &&
                               pair.Value.LastKnownTransactionNumber > 0).ToArray();

            IEnumerable<Guid> ids = versionChangedOptions.Select(pair => pair.Key);
            IDictionary<Guid, LastItemUpdates> versionChangedItems = this.ItemInfoTools.GetLastItemUpdates(ids, schemaVersion);

            var result = new List<Guid>();
            LastItemUpdates updated;

            foreach (var pair in versionChangedOptions)
            {
                if (versionChangedItems.TryGetValue(pair.Key, out updated) &&
                    pair.Value.LastKnownTransactionNumber >= updated.LastExclusiveTransactionNumber &&
                    pair.Value.LastKnownTransactionNumber >= updated.LastTransactionNumber)
                {
                    result.Add(pair.Key);
                }
            }

            return result;
        }

        private void InsertIdentities(IEnumerable<IdentityData> identities)
        {
            this.IdentityStorage.InsertMissing(identities);
        }

        private void InsertRoles(IEnumerable<RoleData> roles)
        {
            this.RoleStorage.InsertMissing(roles);
        }

        /// <summary>
        /// A replicated current log is imported, and its stored number is kept. Otherwise it is
        /// inserted as a new log, and the imported logs are imported after it. The returned map of
        /// log id to stored number then has the replicated log's entry forced to its import number.
        /// </summary>
        private IDictionary<Guid, long> InsertTransactions(IEnumerable<TransactionLogData> importedTransactionLogs, TransactionLogData currentTransactionLog, bool isReplicated, Version schemaVersion)
        {
            long replicatingLogNumber = 0;

            if (isReplicated)
            {
                IDictionary<Guid, long> numbers = this.CachedLogStorage.Import(new[] { currentTransactionLog }, schemaVersion);
                replicatingLogNumber = numbers[currentTransactionLog.Id];
            }
            else
            {
                // if the current one is inserted, use the actual tmp number in the number cache
                this.CachedLogStorage.Insert(new[] { currentTransactionLog }, schemaVersion);
            }

            IDictionary<Guid, long> numbers2 = this.CachedLogStorage.Import(importedTransactionLogs, schemaVersion);

            if (isReplicated)
            {
                // if a log is replicated, the number of the current one must not be changed
                numbers2[currentTransactionLog.Id] = replicatingLogNumber;
            }

            // return all inserted numbers (must be modified by a remote replication slave)
            return numbers2;
        }

        /// <summary>
        /// Insert order matters: pre-inserts come first, then common items and versions, logical
        /// versions, type-specific items and versions in ItemTypeInsertOrder, simple items and
        /// versions, simple children order, and finally links, fields and custom values of versions
        /// and simple versions once those exist.
        /// </summary>
        private void InsertItems(SaveOperationContext context, AssortedItemData assortedData, DataVaultProperties dVProps)
        {
            this.PreInsertItems(assortedData.ItemsToInsertByType, context, dVProps.SchemaVersion);

            this.InsertItemsCommon(assortedData.ItemsToInsert, context, dVProps.SchemaVersion);
            this.InsertVersionsCommon(assortedData.ItemsToInsert, assortedData.VersionsToInsert, context, dVProps.SchemaVersion);

            this.InsertLogicalVersions(assortedData.LogicalVersionsToInsert, dVProps.SchemaVersion);

            this.InsertItemsSpecial(assortedData.ItemsToInsertByType, assortedData.VersionMap, dVProps.SchemaVersion);
            this.InsertVersionsSpecial(assortedData.VersionsToInsertByType, dVProps.SchemaVersion);

            this.InsertSimpleItems(assortedData.SimpleItemsByParentId, context, dVProps.SchemaVersion);

            this.InsertSimpleVersionsCommon(assortedData.VersionsToInsert, assortedData.SimpleItemsByParentId, dVProps.SchemaVersion);
            this.InsertSimpleVersionsSpecial(assortedData.VersionsToInsertByType, dVProps.SchemaVersion);

            this.CommonStorage.InsertSimpleChildrenOrder(assortedData.VersionsToInsert, dVProps.SchemaVersion);

            if (assortedData.VersionsToInsert.Count > 0)
            {
                this.CommonStorage.InsertLinks(assortedData.VersionsToInsert);
                this.CommonStorage.InsertFields(assortedData.VersionsToInsert);
                this.CommonStorage.InsertCustomValues(assortedData.VersionsToInsert);

                this.InsertSimpleVersionLinks(assortedData.VersionsToInsert);
                this.InsertSimpleVersionCustomValues(assortedData.VersionsToInsert);
            }
        }

        // parameterless items and types are inserted first (parent types, like define|result sequence, need the items without params to exists first)
        private void PreInsertItems(IEnumerable<KeyValuePair<ItemTypeId, IList<ItemTransferData>>> itemsByType, SaveOperationContext context, Version schemaVersion)
        {
            // Types are visited in the dictionary's own order, not in ItemTypeInsertOrder, and
            // empty lists are skipped.
            foreach (KeyValuePair<ItemTypeId, IList<ItemTransferData>> pair in itemsByType)
            {
                ItemTypeId typeId = pair.Key;
                IList<ItemTransferData> items = pair.Value;

                DataItemStorage itemStorage = this.TypeStorages[typeId];
                if (items.Count > 0)
                {
                    itemStorage.PreInsertItems(items, context, schemaVersion);
                }
            }
        }

        /// <summary>
        /// Skips the storage call when nothing is inserted. The version and logical version helpers
        /// below guard the same way.
        /// </summary>
        private void InsertItemsCommon(IList<ItemTransferData> items, SaveOperationContext context, Version schemaVersion)
        {
            if (items.Count > 0)
            {
                this.CommonStorage.InsertItemsCommon(items, context, schemaVersion);
            }
        }

        private void InsertVersionsCommon(IEnumerable<ItemTransferData> items, IList<VersionTransferData> versions, SaveOperationContext context, Version schemaVersion)
        {
            if (versions.Count > 0)
            {
                this.CommonStorage.InsertVersionsCommon(items, versions, false, context, schemaVersion);
            }
        }

        private void InsertLogicalVersions(IList<LogicalVersionTransferData> versions, Version schemaVersion)
        {
            if (versions.Count > 0)
            {
                this.CommonStorage.InsertLogicalVersions(versions, schemaVersion);
            }
        }

        /// <summary>
        /// Each type's storage receives its items together with the versions of those items that
        /// have any, and types are visited in ItemTypeInsertOrder.
        /// </summary>
        private void InsertItemsSpecial(IDictionary<ItemTypeId, IList<ItemTransferData>> itemsByType, IDictionary<Guid, List<VersionTransferData>> versionsById, Version schemaVersion)
        {
            foreach (ItemTypeId id in ItemTypeInsertOrder)
            {
                IList<ItemTransferData> items;
                if (itemsByType.TryGetValue(id, out items))
                {
                    DataItemStorage itemStorage = this.TypeStorages[id];
                    if (items.Count > 0)
                    {
                        Dictionary<Guid, IList<VersionTransferData>> versions = new Dictionary<Guid, IList<VersionTransferData>>();
                        foreach (ItemTransferData item in items)
                        {
                            List<VersionTransferData> versionList;
                            if (versionsById.TryGetValue(item.Id, out versionList))
                            {
                                versions.Add(item.Id, versionList);
                            }
                        }

                        itemStorage.InsertItemsSpecial(items, versions, schemaVersion);
                    }
                }
            }
        }

        private void InsertVersionsSpecial(IDictionary<ItemTypeId, List<VersionTransferData>> versionsByType, Version schemaVersion)
        {
            foreach (ItemTypeId id in ItemTypeInsertOrder)
            {
                List<VersionTransferData> versions;
                if (versionsByType.TryGetValue(id, out versions))
                {
                    DataItemStorage itemStorage = this.TypeStorages[id];
                    if (versions.Count > 0)
                    {
                        itemStorage.InsertVersionsSpecial(versions, schemaVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the simple items of all inserted parents into one list and inserts them with a
        /// single common call.
        /// </summary>
        private void InsertSimpleItems(Dictionary<Guid, IList<SimpleItemTransferData>> simpleItemsByParentId, SaveOperationContext context, Version schemaVersion)
        {
            List<SimpleItemTransferData> allSimpleItems = simpleItemsByParentId.SelectMany(pair => pair.Value).ToList();
            if (allSimpleItems.Count > 0)
            {
                this.CommonSimpleItemStorage.InsertItemsCommon(allSimpleItems, context, schemaVersion);
            }
        }

        /// <summary>
        /// Collects the simple versions of every inserted version across all simple types and
        /// inserts them together, passing the per-parent simple items along.
        /// </summary>
        private void InsertSimpleVersionsCommon(IEnumerable<VersionTransferData> versions, Dictionary<Guid, IList<SimpleItemTransferData>> simpleItemsByParentId, Version schemaVersion)
        {
            List<SimpleVersionTransferData> simpleVersions = new List<SimpleVersionTransferData>();

            foreach (VersionTransferData version in versions)
            {
                if (version.SimpleItems != null)
                {
                    foreach (KeyValuePair<ItemTypeId, IList<SimpleVersionTransferData>> pair in version.SimpleItems)
                    {
                        simpleVersions.AddRange(pair.Value);
                    }
                }
            }

            if (simpleVersions.Count > 0)
            {
                this.CommonSimpleItemStorage.InsertVersionsCommon(simpleVersions, simpleItemsByParentId, schemaVersion);
            }
        }

        /// <summary>
        /// Called only when versions are being inserted, but it passes the collected list on even
        /// when that list is empty.
        /// </summary>
        private void InsertSimpleVersionLinks(IEnumerable<VersionTransferData> versions)
        {
            List<SimpleVersionTransferData> simpleVersions = new List<SimpleVersionTransferData>();

            foreach (VersionTransferData version in versions)
            {
                if (version.SimpleItems != null)
                {
                    foreach (KeyValuePair<ItemTypeId, IList<SimpleVersionTransferData>> pair in version.SimpleItems)
                    {
                        simpleVersions.AddRange(pair.Value);
                    }
                }
            }

            this.CommonSimpleItemStorage.InsertLinks(simpleVersions);
        }

        private void InsertSimpleVersionCustomValues(IEnumerable<VersionTransferData> versions)
        {
            List<SimpleVersionTransferData> simpleVersions = new List<SimpleVersionTransferData>();

            foreach (VersionTransferData version in versions)
            {
                if (version.SimpleItems != null)
                {
                    foreach (KeyValuePair<ItemTypeId, IList<SimpleVersionTransferData>> pair in version.SimpleItems)
                    {
                        simpleVersions.AddRange(pair.Value);
                    }
                }
            }

            this.CommonSimpleItemStorage.InsertCustomValues(simpleVersions);
        }

        private void InsertSimpleVersionsSpecial(IDictionary<ItemTypeId, List<VersionTransferData>> versionsByType, Version schemaVersion)
        {
            foreach (ItemTypeId id in ItemTypeInsertOrder)
            {
                List<VersionTransferData> versions;
                if (versionsByType.TryGetValue(id, out versions))
                {
                    DataItemStorage itemStorage = this.TypeStorages[id];
                    if (versions.Count > 0)
                    {
                        itemStorage.InsertSimpleVersionsSpecial(versions, schemaVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Hands the item to the storage registered for its type, which applies the update, move,
        /// rename or renumber described by the options.
        /// </summary>
        private void UpdateMoveRenameItem(ItemTransferData item, VersionTransferData version, ItemTransactionOptions options, SaveOperationContext context, Version schemaVersion)
        {
            DataItemStorage itemStorage = this.TypeStorages[item.TypeId];
            itemStorage.UpdateMoveRename(item, version, options, context, schemaVersion);
        }

        /// <summary>
        /// Each item is deleted by the storage for its type, with the application hint passed
        /// along. The raw file identities the storages return are gathered for the caller.
        /// </summary>
        private IEnumerable<RawFileIdentity> DeleteItems(IEnumerable<Tuple<ItemTransferData, VersionTransferData, ItemTransactionOptions>> items, SaveOperationContext context, Version schemaVersion)
        {
            List<RawFileIdentity> rawFiles = new List<RawFileIdentity>();

            foreach (Tuple<ItemTransferData, VersionTransferData, ItemTransactionOptions> pair in items)
            {
                ItemTransferData item = pair.Item1;

                DataItemStorage itemStorage = this.TypeStorages[item.TypeId];

                rawFiles.AddRange(itemStorage.DeleteItem(item, pair.Item2, pair.Item3, context, schemaVersion, this.Hint));
            }

            return rawFiles;
        }

        /// <summary>
        /// Order lists of parents inserted in this save are inserted whole, and the lists of
        /// existing parents are appended with the context. A null list is treated as empty.
        /// </summary>
        private void SaveItemOrder(IEnumerable<KeyValuePair<ChildCollectionKey, IList<ItemOrderTransferData>>> orders, IDictionary<Guid, ItemTransactionOptions> options, SaveOperationContext context)
        {
            Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>> regular = new Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>>();
            Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>> inserted = new Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>>();

            foreach (KeyValuePair<ChildCollectionKey, IList<ItemOrderTransferData>> pair in orders)
            {
                IList<ItemOrderTransferData> order = pair.Value;
                if (order == null)
                {
                    order = new List<ItemOrderTransferData>();
                }

                ItemTransactionOptions parentOptions;
                if (options.TryGetValue(pair.Key.ParentId, out parentOptions) && parentOptions.Insert)
                {
                    inserted.Add(pair.Key, order);
                }
                else
                {
                    regular.Add(pair.Key, order);
                }
            }

            this.OrderStorage.Insert(inserted);
            this.OrderStorage.Append(regular, context);
        }

        // returns all inserted numbers per item (must be modified by a remote replication slave)
        private IEnumerable<KeyValuePair<Guid, int>> SaveObjectAuditTrail(ICollection<SharedAuditTrailTransferData> entries, IDictionary<Guid, ItemTransactionOptions> allOptions, bool auditTrailEnabled, long currentTransactionNumber, Version schemaVersion)
        {
            // query numbers for normal relations (not for new items and not when the entry applies to the same creating transaction)
            HashSet<Guid> itemIds = new HashSet<Guid>();
            // Items inserted in this save are not queried, because they have no stored audit
            // entries yet.
            foreach (SharedAuditTrailTransferData entry in entries)
            {
                foreach (AuditTrailRelationTransferData relation in entry.Relations)
                {
                    ItemTransactionOptions options;
                    if (!allOptions.TryGetValue(relation.ItemId, out options) || !options.Insert)
                    {
                        itemIds.Add(relation.ItemId);
                    }
                }
            }

            IDictionary<Guid, int> numbers = this.ObjectAuditTrailStorage.GetNextEntryNumbers(itemIds);

            // create the numbers for new items
            Dictionary<Guid, int> allNumbers = entries.SelectMany(entry => entry.Relations.Select(relation => relation.ItemId)).Distinct().ToDictionary(id => id, id => 0);
            foreach (var pair in numbers)
            {
                allNumbers[pair.Key] = pair.Value;
            }

            // update the relations with the respective numbers
            foreach (SharedAuditTrailTransferData entry in entries)
            {
                foreach (AuditTrailRelationTransferData relation in entry.Relations)
                {
                    // Each relation takes the item's current number, which is then incremented.
                    // Two entries for an item whose next number is 7 get 7 and 8.
                    relation.Number = allNumbers[relation.ItemId];
                    allNumbers[relation.ItemId] = allNumbers[relation.ItemId] + 1;
                }
            }



            // All entries are numbered, but when the audit trail is disabled, entries of the
            // current transaction are not stored.
            var filteredEntries = entries.Where(entry => auditTrailEnabled || entry.TransactionNumber != currentTransactionNumber);
            this.ObjectAuditTrailStorage.Insert(filteredEntries, schemaVersion);

            // return the inserted numbers
            return numbers;
        }

        /// <summary>
        /// Selects items with SetLastUpdateTxn that are not MustBeSaved. The next two methods
        /// differ only in their selection and in the two flags passed to SetLastItemUpdate.
        /// </summary>
        private void SaveLastLogicalUpdate(IEnumerable<KeyValuePair<Guid, ItemTransactionOptions>> allOptions, SaveOperationContext context)
        {
            IEnumerable<Guid> ids = allOptions.Where(pair => pair.Value.SetLastUpdateTxn && !pair.Value.MustBeSaved).Select(pair => pair.Key);

            this.CommonStorage.SetLastItemUpdate(ids, context, true, false);
        }

        private void SaveLastExclusiveUpdate(IEnumerable<KeyValuePair<Guid, ItemTransactionOptions>> allOptions, SaveOperationContext context)
        {
            IEnumerable<Guid> ids = allOptions.Where(pair => pair.Value.SetUpdatedExclusivelyTxnNo && !pair.Value.MustBeSaved).Select(pair => pair.Key);

            this.CommonStorage.SetLastItemUpdate(ids, context, true, true);
        }

        /// <summary>
        /// Items already covered by SetLastUpdateTxn are excluded here.
        /// </summary>
        private void SaveLastUpdateForReload(IEnumerable<KeyValuePair<Guid, ItemTransactionOptions>> allOptions, SaveOperationContext context)
        {
            IEnumerable<Guid> ids = allOptions.Where(pair => pair.Value.SetUpdatedTxnNo && !pair.Value.SetLastUpdateTxn && !pair.Value.MustBeSaved).Select(pair => pair.Key);

            this.CommonStorage.SetLastItemUpdate(ids, context, false, false);
        }

        /// <summary>
        /// Each selected item gets the hash of its first logical version in the command, or null
        /// when the command has none for it.
        /// </summary>
        private void AppendNextLogicalVersions(IEnumerable<KeyValuePair<Guid, ItemTransactionOptions>> allOptions, Dictionary<Guid, List<LogicalVersionTransferData>> logicalVersionMap, SaveOperationContext context, Version schemaVersion)
        {
            IEnumerable<Guid> ids = allOptions.Where(pair => pair.Value.NewLogicalVersion && !pair.Value.MustBeSaved).Select(pair => pair.Key);

            Dictionary<Guid, byte[]> newVersions = new Dictionary<Guid, byte[]>();
            foreach (Guid id in ids)
            {
                byte[] hash = null;

                List<LogicalVersionTransferData> versions;
                if (logicalVersionMap.TryGetValue(id, out versions))
                {
                    hash = versions[0].VersionHash;
                }
                newVersions.Add(id, hash);
            }

            this.CommonStorage.AppendNextLogicalVersions(newVersions, context, schemaVersion);
        }

        /// <summary>
        /// Swaps each parent's temporary siblings transaction number for the actual one recorded
        /// during this attempt.
        /// </summary>
        private void ReplaceTemporarySiblingsTransactions(IEnumerable<TemporaryChildrenTransactionNumber> temporaryNumbers)
        {
            foreach (TemporaryChildrenTransactionNumber tmp in temporaryNumbers)
            {
                this.CommonStorage.ReplaceTemporarySiblingsTransaction(tmp.ParentId, tmp.Temporary, tmp.Actual);                
            }
        }

        /// <summary>
        /// Only items whose options mark their children as changed get their last siblings
        /// transaction updated.
        /// </summary>
        private void UpdateLastSiblingsTransaction(IEnumerable<KeyValuePair<Guid, ItemTransactionOptions>> allOptions, SaveOperationContext context)
        {
            IEnumerable<Guid> ids = allOptions.Where(pair => pair.Value.ChildrenChanged).Select(pair => pair.Key);

            this.CommonStorage.UpdateLastSiblingsTransaction(ids, context);
        }
        #endregion

        #region Performance and Log

        private static ILog PerformanceLog
        {
            get
            {
                return s_PerformanceLog;
            }
        }

        private static ILog Log
        {
            get
            {
                return s_Log;
            }
        }
        #endregion
    }
}
