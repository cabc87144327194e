/*
 * Saves cached items to the database and answers version queries against it. The SaveImpl1 to
 * SaveImpl4 steps do the raw data work: SaveImpl1 creates raw files and stamps their names on the
 * items, the SaveImpl2 methods store file data, SaveImpl3Database writes the transaction package,
 * and SaveImpl4DeleteRawData removes raw files. SaveTransactionPackage and RollbackOfTxpExecutor
 * share the TXP executor field, and a failed database write rolls that executor back. The query
 * methods wrap their internal counterparts in RetryQuery and choose a CacheItemMapper per item
 * through ItemAdapter. Connection events, the Connected state and disposal, which disconnects,
 * complete the adapter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Replication;
using log4net;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Connects the cache with the database.
    /// </summary>
    internal partial class DbConnectionAdapter : BaseDataSourceConnectionAdapter, IDataSourceAdapter, IConnectionAdapter, IDisposable, ISupportDataBaseQuery, IDatabaseSchemaVersionProvider, IConnectionMetadataProvider
    {
        /// <summary>
        /// Sets the audit trail numbers of the audit trail entries.
        /// The audit trail entry numbers must start with 0.
        /// </summary>
        /// <param name="auditTrailEntries">The audit trail entries.</param>
        /// <param name="nextNumbers">The next audit trail item numbers to be used. The dictionary associates the item ID with the next number.</param>
        public void SetAllAuditTrailNumbers(IEnumerable<SharedItemAuditTrailEntry> auditTrailEntries, IDictionary<Guid, int> nextNumbers)
        {
            // The entries are materialized once because they are walked twice: first to collect
            // item IDs, then to number them.
            var auditTrailEntriesList = auditTrailEntries.ToList();
            // Every item ID found in any relation starts at -1, which marks an item whose
            // numbering has not begun. Distinct is required because ToDictionary throws on a
            // repeated key, and one item can appear in several entries.
            Dictionary<Guid, int> currentNumbers = auditTrailEntriesList
                .SelectMany(entry => entry.Relations.Select(relation => relation.Item.Id))
                .Distinct()
                .ToDictionary(id => id, id => -1);

            foreach (var auditTrailEntry in auditTrailEntriesList)
            {
                foreach (var relation in auditTrailEntry.Relations)
                {
                    var id = relation.Item.Id;
                    // The starting number is chosen only the first time an item is met. Later
                    // relations continue from the running counter, so the order of the list
                    // decides the numbering.
                    if (currentNumbers[id] == -1)
                    {
                        var item = relation.Item as DataItem;
                        // An item inserted in this save has no stored entries, so its numbering
                        // starts at 0. Every related item is used as a DataItem here.
                        if (item.Inserted)
                        {
                            currentNumbers[id] = 0;
                        }
                        else
                        {
                            int nextNumber;
                            // The vault reports the first number it gave an item that has stored
                            // entries; an item without any (its audit trail was off so far) was
                            // numbered from 0, as the vault does.
                            currentNumbers[id] = nextNumbers.TryGetValue(id, out nextNumber) ? nextNumber : 0;
                        }
                    }
                    // Example: an existing item with nextNumbers[id] = 7 that appears in three
                    // entries gets 7, 8 and 9 in list order. An inserted item that appears in two
                    // entries gets 0 and 1.
                    relation.Number = currentNumbers[id];
                    currentNumbers[id] = currentNumbers[id] + 1;
                }
            }
        }

        /// <summary>
        /// Counts the work a save will report progress over. An item counts only when it must be
        /// saved and carries at least one change flag, and each such item adds one. For a delete,
        /// the estimated sub-items and files are added to the deleted totals by reference; items
        /// then takes the running deleted-item total, and that total is raised by one for the
        /// deleted item itself.
        /// </summary>
        private void CountItemsForProgress(IEnumerable<KeyValuePair<DataItem, ItemTransactionOptions>> savedItemsAndOptions,
                                           out int items, out int deletedItems, out int deletedFiles)
        {
            items = 0;
            deletedItems = 0;
            deletedFiles = 0;

            foreach (var keyValuePair in savedItemsAndOptions)
            {
                var options = keyValuePair.Value;
                var item = keyValuePair.Key;

                // Items not marked MustBeSaved are ignored, whatever flags they carry.
                if (!options.MustBeSaved)
                {
                    continue;
                }
                // An item marked for saving that has none of these seven flags set does no work
                // and is not counted.
                if (!(options.Insert || options.Update || options.Move || options.Rename || options.Delete || options.Renumber || options.AccessControlChanged))
                {
                    continue;
                }

                ++items;

                // Only deletions go on to add sub-item and file estimates; every other change
                // stays at one item.
                if (!options.Delete)
                {
                    continue;
                }
                CountDeletedSubItemsForProgress(item, ref deletedItems, ref deletedFiles);
                items += deletedItems;
                ++deletedItems;
            }
        }

        /// <summary>
        /// Estimates how many items and raw files are removed with a deleted folder or sequence,
        /// adding to both totals by reference. Loaded children are counted from the cache. When
        /// children are not loaded, fixed amounts are added instead. Any item that is neither a
        /// SubFolder nor a Sequence adds nothing.
        /// </summary>
        private void CountDeletedSubItemsForProgress(DataItem item, ref int deletedItems, ref int deletedFiles)
        {
            var folder = item as SubFolder;
            if (folder != null)
            {
                // For a loaded folder, all direct children count, and each of its sequences is
                // visited recursively so the injections beneath it are counted too.
                if (((item as IParentItemInternal)).ChildrenLoaded)
                {
                    deletedItems += folder.Children.Count;

                    foreach (var subFolder in folder.Sequences)
                    {
                        CountDeletedSubItemsForProgress(subFolder as DataItem, ref deletedItems, ref deletedFiles);
                    }
                }
                else
                {
                    // When the folder's children are not loaded, fixed amounts are added and there
                    // is no recursion.
                    deletedItems += 100;
                    deletedFiles += 60;
                }
                return;
            }

            var sequence = item as Sequence;
            if (sequence != null)
            {
                // For a loaded sequence, its direct children count first, then the injections are
                // estimated from one sample.
                if (((item as IParentItemInternal)).ChildrenLoaded)
                {
                    deletedItems += sequence.Children.Count;

                    if (sequence.Injections.Count > 0)
                    {
                        // Picks the second injection when there are at least two, and otherwise
                        // the only one. With 1 injection idx is 0; with 5 it is 1. That
                        // injection's counts stand for every injection in the sequence.
                        var idx = Math.Min(1, sequence.Injections.Count - 1);
                        IInjection injection = sequence.Injections[idx];

                        if (((injection as IParentItemInternal)).ChildrenLoaded)
                        {
                            // Each count of the sample is multiplied by the number of injections.
                            // Example: 3 injections whose sample has 2 signals add 3 × 2 × 2 = 12
                            // items and 3 × 2 = 6 files, because signals count twice as items but
                            // once as files.
                            deletedItems += sequence.Injections.Count * injection.Signals.Count * 2;
                            deletedFiles += sequence.Injections.Count * injection.Signals.Count;
                            // An audit trail on the sample adds one item and one file per
                            // injection. When it is null, it adds nothing.
                            deletedItems += sequence.Injections.Count * (injection.AuditTrail == null ? 0 : 1);
                            deletedFiles += sequence.Injections.Count * (injection.AuditTrail == null ? 0 : 1);
                            deletedItems += sequence.Injections.Count * injection.SpectralFields.Count;
                            deletedFiles += sequence.Injections.Count * injection.SpectralFields.Count;
                            deletedItems += sequence.Injections.Count * injection.MSRawItems.Count;
                            deletedFiles += sequence.Injections.Count * injection.MSRawItems.Count;
                            deletedItems += sequence.Injections.Count * injection.Children.CustomRawItems.Count;
                            deletedFiles += sequence.Injections.Count * injection.Children.CustomRawItems.Count;
                        }
                        else
                        {
                            // When the sample's children are not loaded, each injection is counted
                            // as 4 items and 3 files. With 3 injections, that adds 12 items and 9
                            // files.
                            deletedItems += sequence.Injections.Count * 4;
                            deletedFiles += sequence.Injections.Count * 3;
                        }
                    }
                }
                else
                {
                    // A sequence whose children are not loaded adds fixed amounts, and its
                    // injections are not inspected.
                    deletedItems += 50;
                    deletedFiles += 30;
                }
            }
        }

        /// <summary>
        /// Creates the replication parameters.
        /// </summary>
        /// <param name="savedItemsAndOptions">The saved items and options.</param>
        /// <param name="replicationSaveOperationType">Type of the replication save operation.</param>
        /// <param name="command">The SaveCommand.</param>
        /// <param name="items">The items.</param>
        /// <returns>The replication parameters.</returns>
        private ReplicationParameters GetReplicationParameters(IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions,
                                                               ReplicationSaveOperationType replicationSaveOperationType,
                                                               SaveCommand command, IEnumerable<IDataItem> items)
        {
            // The timer spans building the parameters and is labelled with the transaction ID of
            // the command's current transaction log.
            using (var timer = new PerformanceTimer("GetReplicationParameters", "Transaction Id: " + command.CurrentTransactionLog.Id, s_PerformanceLog))
            {
                // The command, the items, the per-item options, the operation type and the local
                // machine name are bundled as input. ReplicationParametersCreator then builds the
                // parameters from them with this adapter passed in.
                var inputParameters = new InputParametersOfSaveOperation(command, items, savedItemsAndOptions, replicationSaveOperationType,
                                                                         Environment.MachineName);
                var parametersCreator = new ReplicationParametersCreator(inputParameters);
                var parameters = parametersCreator.Create(this);
                return parameters;
            }
        }

        private IEnumerable<KeyValuePair<Guid, string>> SaveImpl1CreateRawData(IEnumerable<IRawDataItem> rawDataItems)
        {
            // The sequence is reused when it already is an array, so it is enumerated only once
            // for both the count in the timer label and the loop.
            var items = rawDataItems as IRawDataItem[] ?? rawDataItems.ToArray();
            using (var timer = new PerformanceTimer("SaveImpl1CreateRawData", "Raw data items count: " + items.Length, s_PerformanceLog))
            {
                var result = new List<KeyValuePair<Guid, string>>();

                foreach (var item in items)
                {
                    // The mapper is chosen for the item, and it creates the raw file and returns
                    // its name.
                    var cacheItemMapper = ItemAdapter(item);

                    string rawFileName = cacheItemMapper.CreateRawFile(item);

                    // Transfer the raw file name from the data vault to the item so that it is stored in the database.
                    item.FileId = rawFileName;

                    // Save the raw file name on the client side. The file will only be rolled back or deleted by the save operation if it is needed.
                    // However, even if the save operation did not need it, it must be deleted.
                    if (!string.IsNullOrEmpty(rawFileName))
                    {
                        // Only items that received a non-empty file name are returned, paired with
                        // their ID. FileId is still assigned on every item, even when the name is
                        // null or empty.
                        result.Add(new KeyValuePair<Guid, string>(item.Id, rawFileName));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Writes raw data through each item's mapper. Inserted items go through InsertFileData and
        /// all others through UpdateFileData, both given the FileId that SaveImpl1CreateRawData
        /// stamps on items. It returns the stored range per item ID and reports each item's
        /// RawFileHash through the out dictionary.
        /// </summary>
        private IEnumerable<KeyValuePair<Guid, RawDataRange>> SaveImpl2SaveRawData(IEnumerable<IRawDataItem> items, out Dictionary<Guid, byte[]> rawFileHashes)
        {
            IRawDataItem[] itemsToSave = items.ToArray();
            using (var timer = new PerformanceTimer("SaveImpl2SaveRawData", "Saved Items And Options Count: " + itemsToSave.Length, s_PerformanceLog))
            {
                var result = new List<KeyValuePair<Guid, RawDataRange>>();
                // The out dictionary is assigned before the loop, so it exists even when there are
                // no items. Dictionary.Add throws if the same item ID appears twice.
                rawFileHashes = new Dictionary<Guid, byte[]>();

                foreach (var item in itemsToSave)
                {
                    var cacheItemMapper = ItemAdapter(item);
                    RawDataRange range;
                    if (item.Inserted)
                    {
                        range = cacheItemMapper.InsertFileData(item, item.FileId);
                    }
                    else
                    {
                        range = cacheItemMapper.UpdateFileData(item, item.FileId);
                    }
                    result.Add(new KeyValuePair<Guid, RawDataRange>(item.Id, range));

                    // The hash is read after the insert or update call, so it reflects whatever
                    // that call left on the item.
                    rawFileHashes.Add(item.Id, item.RawFileHash);
                }

                return result;
            }
        }

        /// <summary>
        /// Writes temporary raw data for items inserted in this save, passing the client
        /// identities, sequence ID and transaction ID to each mapper. Any item that is not inserted
        /// stops the whole call with InvalidOperationException, so ranges gathered up to that point
        /// are never returned.
        /// </summary>
        private IEnumerable<KeyValuePair<Guid, RawDataRange>> SaveImpl2SaveTempRawData(IEnumerable<RawFileClientIdent> rawFileClients, IEnumerable<IRawDataItem> items, Guid seqId, Guid txnId)
        {
            IRawDataItem[] itemsToSave = items.ToArray();
            // The client identities are materialized once and shared by every mapper call in the
            // loop.
            RawFileClientIdent[] rawFileClientIdents = rawFileClients.ToArray();
            List<KeyValuePair<Guid, RawDataRange>> result = new List<KeyValuePair<Guid, RawDataRange>>();
            using (var timer = new PerformanceTimer("SaveImpl2SaveTempRawData", "Saved Items And Options Count: " + itemsToSave.Length, s_PerformanceLog))
            {
                foreach (var item in itemsToSave)
                {
                    var cacheItemMapper = ItemAdapter(item);
                    if (item.Inserted)
                    {
                        RawDataRange range = cacheItemMapper.InsertTempFileData(rawFileClientIdents, item, seqId, txnId);
                        result.Add(new KeyValuePair<Guid, RawDataRange>(item.Id, range));
                    }
                    else
                    {
                        throw new InvalidOperationException("Saving temporary raw data for existing items is not implemented.");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the items whose raw data must be written. Entries that are not raw data items, or
        /// are already deleted, are skipped. An insert counts only when the item is at the
        /// current-version transaction number or has VersionInfo, while an update always counts.
        /// Options with neither flag, such as a pure move, add nothing, and when both flags are set
        /// the Insert rule decides.
        /// </summary>
        private IList<IRawDataItem> GetItemsWithRawData(IEnumerable<KeyValuePair<DataItem, ItemTransactionOptions>> savedItemsAndOptions)
        {
            var itemsToSave = new List<IRawDataItem>();
            foreach (var keyValuePair in savedItemsAndOptions)
            {
                DataItem dataItem = keyValuePair.Key;

                IRawDataItem rawDataItem = dataItem as IRawDataItem;
                if ((rawDataItem == null) || (rawDataItem.Deleted))
                {
                    continue;
                }

                ItemTransactionOptions options = keyValuePair.Value;
                if (options.Insert)
                {
                    // An inserted item that has neither the current-version transaction number nor
                    // VersionInfo is left out, so no raw data is written for it.
                    if (rawDataItem.VersionTransactionNumber == DataItem.CurrentVersionTransactionNumber || dataItem.VersionInfo != null)
                    {
                        itemsToSave.Add(rawDataItem);
                    }
                }
                else if (options.Update)
                {
                    itemsToSave.Add(rawDataItem);
                }
            }

            return itemsToSave;
        }

        /// <summary>
        /// Writes the transaction package and treats a null result as a failure by throwing
        /// SaveTransactionPackageException. Any exception, including that one, rolls back the TXP
        /// executor before being rethrown.
        /// </summary>
        private SaveResult SaveImpl3Database(ReplicationParameters replicationParameters,
                                             TransactionProgressSettings progress)
        {
            using (var timer = new PerformanceTimer("SaveImpl3Database", "Transaction Id: " + replicationParameters.Command.CurrentTransactionLog.Id, s_PerformanceLog))
            {
                SaveResult result;
                try
                {
                    result = SaveTransactionPackage(replicationParameters, progress);

                    if (result == null)
                    {
                        Log.Error("Executor did not get a valid save result.");
                        throw new SaveTransactionPackageException("Save operation failed.");
                    }
                }
                catch (Exception)
                {
                    RollbackOfTxpExecutor();
                    // A bare throw rethrows the original exception with its stack trace after the
                    // rollback attempt.
                    throw;
                }

                return result;
            }
        }

        /// <summary>
        /// Rolls back and clears the shared executor; with no executor there is nothing to undo.
        /// Rollback errors are only logged, so when this runs inside the catch of SaveImpl3Database
        /// the original save exception keeps propagating. After a failed rollback the field keeps
        /// its executor.
        /// </summary>
        private void RollbackOfTxpExecutor()
        {
            if (m_ItemCacheBasedTxpExecutor == null)
            {
                return;
            }

            try
            {
                m_ItemCacheBasedTxpExecutor.Rollback();
                m_ItemCacheBasedTxpExecutor = null;
            }
            catch (Exception ex)
            {
                Log.Error(m_ItemCacheBasedTxpExecutor.GetType() + " could not rollback properly. ", ex);
            }
        }

        /// <summary>
        /// Saves through the TXP executor when one is set, first handing it this adapter's
        /// DataVaultService if the executor asks for a local instance. Without an executor, the
        /// command goes straight to DataVaultService.Save, and progress is reported only as 0
        /// before and 1 after.
        /// </summary>
        private SaveResult SaveTransactionPackage(ReplicationParameters replicationParameters, TransactionProgressSettings progress)
        {
            using (var t = new PerformanceTimer("SaveTransactionPackage", "Transaction Id: " + replicationParameters.Command.CurrentTransactionLog.Id, s_PerformanceLog))
            {
                var toReturn = default(SaveResult);
                if (m_ItemCacheBasedTxpExecutor != null)
                {
                    try
                    {
                        if (m_ItemCacheBasedTxpExecutor.UseLocalDataVaulServiceInstance)
                        {
                            Log.DebugFormat("Passing DataVaultServiceInstance to TXP executor [{0}].", m_ItemCacheBasedTxpExecutor.GetType());
                            m_ItemCacheBasedTxpExecutor.SetDataVaultServiceInstance(this.DataVaultService);
                        }
                        toReturn = m_ItemCacheBasedTxpExecutor.Save(progress);
                    }
                    catch (Exception ex)
                    {
                        // The log line records the message, the transaction ID and the executor
                        // type, then the exception is rethrown unchanged for SaveImpl3Database to
                        // roll back.
                        Log.Error(string.Format("[{1}] ERROR when executing SaveCommand using TXP executor [{2}]; Exception.Message=\"{0}\"", ex.Message, replicationParameters.Command.CurrentTransactionLog.Id, m_ItemCacheBasedTxpExecutor.GetType()), ex);
                        throw;
                    }
                }
                else
                {
                    progress.Invoke(0.0);
                    //fallback
                    toReturn = this.DataVaultService.Save(replicationParameters.Command);
                    progress.Invoke(1.0);
                }
                return toReturn;
            }
        }

        /// <summary>
        /// Deletes raw files one by one inside a RawFileOperationScope. Each file's mapper is
        /// chosen from the interface type registered for the file's item type. jobGuid starts as
        /// Guid.Empty and is passed by reference to every DeleteRawFile call, so a value set by one
        /// call reaches the next, and the last value is returned.
        /// </summary>
        private Guid SaveImpl4DeleteRawData(IList<RawFileIdentity> rawFilesToDelete, TransactionProgressSettings progressSettings)
        {
            using (var timer = new PerformanceTimer("SaveImpl4DeleteRawData", "Files to delete count: " + rawFilesToDelete.Count, s_PerformanceLog))
            {
                using (RawFileOperationScope s = new RawFileOperationScope())
                {
                    Guid jobGuid = Guid.Empty;
                    for (int i = 0; i < rawFilesToDelete.Count; ++i)
                    {
                        RawFileIdentity rawFileIdentity = rawFilesToDelete[i];

                        Type itemInterfaceType = Common.ItemTypeCollection.KnownTypes[rawFileIdentity.ItemType].InterfaceType;
                        CacheItemMapper hwdInst = ItemAdapters[itemInterfaceType];
                        hwdInst.DeleteRawFile(rawFileIdentity.FileId, ref jobGuid, rawFileIdentity.CopiedId);

                        // Progress is the share of files done. With 4 files it reports 0.25, 0.5,
                        // 0.75 and 1.0. An empty list reports no progress and returns jobGuid
                        // unchanged.
                        double percentComplete = (i + 1.0) / rawFilesToDelete.Count;
                        progressSettings.Invoke(percentComplete);
                    }
                    return jobGuid;
                }
            }
        }

        #region IDataSourceAdapter Members

        /// <inheritdoc/>
        public DataVaultInfo GetDataSourceIdentification()
        {
            // The method remembers whether a connection already existed, so the finally block
            // disconnects only a connection opened here and leaves a caller's connection open.
            bool alreadyConnected = Connected;
            if (!alreadyConnected)
            {
                ConnectDatabase();
            }
            try
            {
                DataSourceMapper dataSourceAdapter = DataSourceAdapter;
                // When the connection lacks the Chromeleon schema, null is returned. The finally
                // block still runs.
                if (dataSourceAdapter.ConnectionContainsChromeleonSchema)
                {
                    return dataSourceAdapter.GetDataSourceIdentification();
                }
                return null;
            }
            finally
            {
                if (!alreadyConnected)
                {
                    Disconnect();
                }
            }
        }

        #endregion // IDataSourceAdapter Members

        #region ISupportDataBaseQuery Members

        /// <inheritdoc/>
        public long GetLastTransactionNumber(IDataItem item)
        {
            long number = 0;
            // RetryQuery runs the lambda, which stores its result in the captured local. The local
            // starts at 0 and is returned as it stands when RetryQuery finishes.
            RetryQuery(() => number = GetLastTransactionNumberInternal(item), false);
            return number;
        }

        private long GetLastTransactionNumberInternal(IDataItem item)
        {
            CacheItemMapper dbWrapper = ItemAdapter(item);
            long number;
            using (new PerformanceTimer("GetLastItemUpdateTransactionNumber", item.ToString(), PerformanceLog))
            {
                number = dbWrapper.GetLastTransactionNumber(item);
            }
            return number;
        }

        /// <inheritdoc/>
        public IDictionary<IDataItem, long> GetLastTransactionNumbers(IList<IDataItem> items)
        {
            IDictionary<IDataItem, long> numbers = null;
            RetryQuery(() => numbers = GetLastTransactionNumbersInternal(items), false);
            // A null left after RetryQuery becomes an empty dictionary, so callers never receive
            // null.
            return numbers ?? new Dictionary<IDataItem, long>();
        }

        private IDictionary<IDataItem, long> GetLastTransactionNumbersInternal(IList<IDataItem> items)
        {
            // The mapper of the first item serves the whole list. An empty list yields an empty
            // dictionary without calling any mapper.
            var item = items.FirstOrDefault();
            if (item != null)
            {
                var dbWrapper = ItemAdapter(item);
                IDictionary<IDataItem, long> numbers;
                using (new PerformanceTimer("GetLastTransactionNumbers", item.ToString(), PerformanceLog))
                {
                    numbers = dbWrapper.GetLastTransactionNumbers(items);
                }
                return numbers;
            }
            return new Dictionary<IDataItem, long>();
        }

        /// <inheritdoc/>
        public bool ItemExists(IDataItem item, bool currentVersion)
        {
            bool exists = false;
            // Same capture pattern as the other queries: exists starts false and holds the last
            // value the lambda assigned.
            RetryQuery(() => exists = ItemExistsInternal(item, currentVersion), false);
            return exists;
        }

        private bool ItemExistsInternal(IDataItem item, bool currentVersion)
        {
            CacheItemMapper dbWrapper = ItemAdapter(item);
            bool exists;
            using(new PerformanceTimer("ItemExistsInternal", item.ToString(), PerformanceLog))
            {
                exists = dbWrapper.ItemExists(item, currentVersion);
            }
            return exists;
        }

        /// <inheritdoc/>
        public long GetLastChildrenTransactionNumber(IDataItem parent)
        {
            long number = 0;
            RetryQuery(() => number = GetLastChildrenTransactionNumberInternal(parent), false);
            return number;
        }

        private long GetLastChildrenTransactionNumberInternal(IDataItem parent)
        {
            CacheItemMapper dbWrapper = ItemAdapter(parent);
            long number;
            using (new PerformanceTimer("GetLastChildrenTransactionNumber", parent.ToString(), PerformanceLog))
            {
                number = dbWrapper.GetLastChildrenTransactionNumber(parent);
                // When the children's number exceeds DataItem.CurrentVersionTransactionNumber, the
                // parent's own last transaction number is returned instead.
                if (number > DataItem.CurrentVersionTransactionNumber)
                {
                    number = dbWrapper.GetLastTransactionNumber(parent);
                }
            }
            return number;
        }

        /// <inheritdoc/>
        public long GetLastCommonTransactionNumber()
        {
            long number = 0;
            RetryQuery(() => number = GetLastCommonTransactionNumberInternal(), false);
            return number;
        }

        private long GetLastCommonTransactionNumberInternal()
        {
            // Connects and checks that the schema can be read before asking the transaction number
            // manager for the committed number. Both steps run inside each retry attempt.
            Connect();

            AssertSchemaReadCompatibility();

            return CurrentTransactionNumberManager.GetCommittedNumber();
        }

        #endregion // ISupportDataBaseQuery Members

        #region Save implementation

        /// <summary>
        /// Collects the transaction log entries referenced by items that are inserted, not deleted
        /// and have their data loaded. Both the referenced transactions and the versioned ones are
        /// added, and every item is used as a DataItem.
        /// </summary>
        private void GetAllItemTransactions(IEnumerable<IDataItem> items, ICollection<ITransactionLogEntry> logEntries)
        {
            foreach (IDataItem item in items)
            {
                DataItem dataItem = item as DataItem;
                if (item.Inserted && !item.Deleted && dataItem.DataLoaded)
                {
                    logEntries.AddMany(dataItem.GetReferencedTransactions(true));
                    logEntries.AddMany(dataItem.GetReferencedVersionedTransactions());
                }
            }
        }

        /// <summary>
        /// Builds the identities to save, mapping each identity ID once through
        /// IdentityMapper.MapAndCache. The order is the users of the log entries, then the current
        /// user, then the extra identities of items that are not deleted. The HashSet makes a
        /// repeated ID from any of these sources count only once.
        /// </summary>
        private IEnumerable<IdentityData> GetAllSavedIdentities(IEnumerable<ITransactionLogEntry> logEntries, IIdentity currentUser, IEnumerable<IDataItem> items)
        {
            var identities = new List<IdentityData>();
            var alreadyTakenIdentities = new HashSet<Guid>();

            foreach (ITransactionLogEntry logEntry in logEntries)
            {
                var identity = logEntry.User;
                if (!alreadyTakenIdentities.Contains(identity.Id))
                {
                    alreadyTakenIdentities.Add(identity.Id);
                    identities.Add(IdentityMapper.MapAndCache(identity));
                }
            }

            if (!alreadyTakenIdentities.Contains(currentUser.Id))
            {
                alreadyTakenIdentities.Add(currentUser.Id);
                identities.Add(IdentityMapper.MapAndCache(currentUser));
            }

            foreach (IDataItem dataItem in items)
            {
                if (!dataItem.Deleted)
                {
                    var item = dataItem as DataItem;
                    var additionalReferencedIdentities = item.GetAdditionalReferencedIdentities();
                    // Union merges the item's own and versioned extra identities; the ID check
                    // below then drops those already taken earlier.
                    additionalReferencedIdentities = additionalReferencedIdentities.Union(item.GetAdditionalReferencedVersionedIdentities());
                    foreach (var additionalIdentity in additionalReferencedIdentities)
                    {
                        if (!alreadyTakenIdentities.Contains(additionalIdentity.Id))
                        {
                            alreadyTakenIdentities.Add(additionalIdentity.Id);
                            identities.Add(IdentityMapper.MapAndCache(additionalIdentity));
                        }
                    }
                }
            }

            return identities;
        }

        private IEnumerable<RoleData> GetAllSavedRoles(IEnumerable<KeyValuePair<DataItem, ItemTransactionOptions>> itemsAndOptions)
        {
            // Role reading is retried like every query. A failed attempt throws away its partial
            // roles and the next starts afresh. Only the first failure is logged; if every attempt
            // fails, no roles are given.
            List<RoleData> roles = null;
            int attempt = 0;
            try
            {
                RetryQuery(() =>
                {
                    attempt++;
                    try
                    {
                        AssertSchemaReadCompatibility(); //this will establish the database connection
                        // ToList runs the whole mapping inside the attempt, so its errors surface
                        // here and are retried instead of appearing later when the caller
                        // enumerates.
                        roles = MapReferencedRoleData(itemsAndOptions).ToList();
                    }
                    catch (Exception e)
                    {
                        if (attempt == 1)
                        {
                            Log.DebugFormat("[{0}] SqlExceptionNuber: {1}\tException.Message=\"{2}\"", attempt, DetectSqlExceptionNumber(e), e.Message);
                        }
                        throw;
                    }
                });
            }
            catch (Exception)
            {
                return new List<RoleData>();
            }

            // Roles are given only after a full attempt succeeded, so the caller never sees roles
            // from an attempt that failed.
            return roles;
        }

        /// <summary>
        /// Adds the log entry of each audit trail entry when it is a TransactionLogEntry. Entries
        /// whose log entry is null or of another type are skipped.
        /// </summary>
        private static void GetAllAuditTrailTransactions(IEnumerable<SharedItemAuditTrailEntry> auditTrailEntries, ICollection<ITransactionLogEntry> logEntries)
        {
            foreach (SharedItemAuditTrailEntry auditTrailEntry in auditTrailEntries)
            {
                var logEntry = auditTrailEntry.TransactionLogEntry as TransactionLogEntry;

                if (logEntry != null)
                {
                    logEntries.Add(logEntry);
                }
            }
        }
        #endregion // Save implementation

        #region IConnection Members

        /// <inheritdoc/>
        public event EventHandler<EventArgs> DataSourceConnected
        {
            add { ta += value; }
            remove { ta -= value; }
        }

        /// <inheritdoc/>
        public event EventHandler<EventArgs> DataSourceDisconnected
        {
            add { tb += value; }
            remove { tb -= value; }
        }

        /// <inheritdoc/>
        public bool Connected
        {
            // The field is tested first, so the ConnectionManager property is read only when a
            // manager exists. Without one, the adapter reports that it is not connected.
            get { return m_ConnectionManager != null && ConnectionManager.IsConnected; }
        }

        /// <summary>
        /// Called when the data source has been connected.
        /// </summary>
        private void OnConnected()
        {
            // The handler is copied to a local before the null check, so a handler removed between
            // the check and the call cannot cause a null invocation.
            var connected = ta;
            if (connected != null)
            {
                connected(this, new EventArgs());
            }
        }

        /// <summary>
        /// Called when the data source has been disconnected.
        /// </summary>
        private void OnDisconnected()
        {
            // The same local copy guards the disconnect notification.
            var disconnected = tb;
            if (disconnected != null)
            {
                disconnected(this, new EventArgs());
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Only the first dispose logs and disconnects. The debug log includes the current
            // stack trace, and Disconnect runs only for an explicit dispose, not when disposing is
            // false. base.Dispose is called in every case.
            if (!Disposed)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("[cache:{0}, {2}] Dispose\r\n{1}", Cache.CacheId, Environment.StackTrace, DataSourceInfo.Name);
                }

                if (disposing)
                {
                    Disconnect();
                }
            }

            base.Dispose(disposing);
        }

        #endregion // IConnection Members

        /// <summary>
        /// Returns the mapper registered for the given type straight from the ItemAdapters indexer.
        /// </summary>
        internal CacheItemMapper ItemAdapter(Type type)
        {
            return ItemAdapters[type];
        }
    }
}
