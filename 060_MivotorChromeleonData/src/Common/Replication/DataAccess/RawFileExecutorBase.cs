/*
 * Applies the raw data of a transaction package's save command to a target data vault, which the
 * subclass chooses, through a local raw file client. InsertOrUpdate walks the raw file infos
 * marked for insert or update. For each transfer item it either creates a new raw file or resolves
 * the existing target file, then copies bytes or spectra from the package's temp data into it. All
 * of this runs under one raw file transaction whose id is returned. Callers then pass that id to
 * Commit or Rollback and call Cleanup to drop the temp data. Existing target raw file ids come
 * from a lazily built map filled from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Base class used for raw file handling of a transaction package
    /// </summary>
    internal abstract class RawFileExecutorBase
    {  
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(RawFileExecutorBase));
        /// <summary>
        /// Default ChunkSize. ApplyFileData requests at most this much temp data per read, and
        /// ApplySpectraData passes it to the spectra chunking helper.
        /// </summary>
        protected const int DefaultChunkSize = 32768;

        /// <summary>
        /// The raw file id mapping for the saved and copied raw files
        /// </summary>
        private IDictionary<Guid, string> m_RawFileIdMapping;
        /// <summary>
        /// Guards the one-time build of m_RawFileIdMapping, which stays null until RawFileIdMapping
        /// is first read.
        /// </summary>
        private readonly object m_Sync = new object();

        /// <summary>
        /// Maps item id's of existing item id's on the source datavault instance
        /// to item id's existing on the target datavault instance
        /// </summary>
        protected IDictionary<Guid, Guid> ItemIdMap { get; set; }
        protected int ChunkSize { get; set; }
        protected TransactionPackage Package { get; set; }
        protected IRawFileClient LocalRawFileClient { get; set; }
        protected IDataBaseAccess DatabaseAccess { get; set; }
        /// <summary>
        /// Maps the source item id of each package raw file to the raw file id already stored for
        /// it on the target. Example: source item A maps to target item B through ItemIdMap and the
        /// database returns B -&gt; "f1", so the map holds A -&gt; "f1".
        /// </summary>
        protected IDictionary<Guid, string> RawFileIdMapping
        {
            get
            {
                lock (m_Sync)
                {
                    // The lock makes concurrent first reads build the map only once. Later reads
                    // return the cached map for the executor's lifetime, even if it came out
                    // empty.
                    if (m_RawFileIdMapping == null)
                    {
                        m_RawFileIdMapping = new Dictionary<Guid, string>();

                        // The infos are keyed by the package's item ids, so duplicate item ids
                        // make ToDictionary throw. With an ItemIdMap, the next step drops entries
                        // whose source id is unmapped and rekeys the rest by target id. The
                        // RawFileInfo values, including their source ItemId, are left unchanged.
                        var allRawFiles = Package.SaveCommand.GetRawFileInfos()
                                                             .ToDictionary(rfi => rfi.ItemId,
                                                                           rfi => rfi);
                        // the item id's of existing item instances have maybe changed - map them to existing once
                        var rawFiles = ItemIdMap != null
                                       ? allRawFiles
                                               .Where(rfip => ItemIdMap.ContainsKey(rfip.Key))
                                               .ToDictionary(rfip => ItemIdMap[rfip.Key],
                                                             rfip => rfip.Value)
                                       : allRawFiles;

                        // The database lookup takes each remapped or original item id together
                        // with its type id. An empty set skips the query and leaves the map empty.
                        var itemIdTypeMap = rawFiles.ToDictionary(mrfi => mrfi.Key,
                                                                  mrfi => mrfi.Value.TypeId);
                        if (itemIdTypeMap.Count > 0)
                        {
                            var dbRawFileIds = DatabaseAccess.GetRawFileIds(itemIdTypeMap);
                            foreach (var dbrfi in dbRawFileIds)
                            {
                                RawFileInfo rfi;
                                // Rows with a null or empty raw file id, or with a key that was
                                // not asked for, are skipped. The entry is stored under
                                // rfi.ItemId, the source id, because transfer items are later
                                // looked up by their own ItemId.
                                if (!String.IsNullOrEmpty(dbrfi.Value) && rawFiles.TryGetValue(dbrfi.Key, out rfi))
                                {
                                    m_RawFileIdMapping.Add(rfi.ItemId, dbrfi.Value);
                                }
                            }
                        }
                    }
                    return m_RawFileIdMapping;
                }
            }
        }

        /// <summary>
        /// All three collaborators are required. A null itemIdMap is allowed but logged as a
        /// warning, because RawFileIdMapping then queries the database with the package's own item
        /// ids.
        /// </summary>
        protected RawFileExecutorBase(
            TransactionPackage package,
            IRawFileClient localRawFileClient,
            IDataBaseAccess databaseAccess,
            IDictionary<Guid, Guid> itemIdMap = null,
            int chunkSize = DefaultChunkSize)
        {
            if (package == null)
            {
                throw new ArgumentNullException("package");
            }
            if (localRawFileClient == null)
            {
                throw new ArgumentNullException("localRawFileClient");
            }
            if (databaseAccess == null)
            {
                throw new ArgumentNullException("databaseAccess");
            }
            if (itemIdMap == null)
            {
                s_Log.Warn("Using the existing item id's in the transaction package in order to retrieve the affected raw file id's");
            }

            ItemIdMap = itemIdMap;
            LocalRawFileClient = localRawFileClient;
            DatabaseAccess = databaseAccess;
            Package = package;
            ChunkSize = chunkSize;
        }


        /// <summary>
        /// Applies every raw file info marked for insert or update whose transfer data carries raw
        /// content; items without transfer data or with HasNoRawData set are skipped. All copies
        /// share one raw file transaction id, passed by reference through the client calls. The
        /// method returns that id, which stays Guid.Empty when no item qualifies.
        /// </summary>
        public Guid InsertOrUpdate()
        {
            s_Log.Debug("Execute raw file handling for transaction package");

            var fileTransaction = Guid.Empty;
            var rawFiles = Package.SaveCommand.GetRawFileInfos().ToList();
            var affectedRawFiles = rawFiles.Where(af => af.Options.Insert || af.Options.Update);
            foreach (var arf in affectedRawFiles)
            {
                var transferItem = arf.TransferData;
                if (transferItem != null && !transferItem.HasNoRawData)
                {
                    ApplyRawFile(transferItem, ref fileTransaction);
                }
            }
            return fileTransaction;
        }
        /// <summary>
        /// Removes the temp data stored for this package's XVault sequence item and transaction on
        /// the target vault. Errors are logged and swallowed, so cleanup never fails the caller.
        /// </summary>
        public void Cleanup()
        {
            try
            {
                s_Log.DebugFormat("Deleting temporary raw data: '{0}', '{1}'",
                                  Package.XVaultSequenceItemId,
                                  Package.TransactionId);
                LocalRawFileClient.RemoveTempData(GetTargetDataVaultName(), Package.XVaultSequenceItemId, Package.TransactionId);

                s_Log.DebugFormat("Temporary raw data deleted: '{0}', '{1}'",
                                  Package.XVaultSequenceItemId,
                                  Package.TransactionId);
            }
            catch (Exception ex)
            {
                s_Log.Error(string.Format("Failed to clean up temporary raw data for: '{0}'",
                                          Package.TransactionId),
                            ex);
            }
        }
        public void Commit(Guid fileTransaction)
        {
            s_Log.DebugFormat("Committing raw file transaction for: '{0}'", fileTransaction);
            var targetDataVault = GetTargetDataVaultName();
            // Guid.Empty means no raw file transaction was opened, so there is nothing to commit.
            // Unlike Rollback, client errors here propagate to the caller.
            if (fileTransaction == Guid.Empty)
            {
                return;
            }
            LocalRawFileClient.Commit(targetDataVault, fileTransaction, true);

            s_Log.DebugFormat("Commited raw file transaction: '{0}'", fileTransaction);
        }
        /// <summary>
        /// Follows the same empty-id rule as Commit, but any client failure is only logged, so a
        /// rollback made during error handling cannot throw.
        /// </summary>
        public void Rollback(Guid fileTransaction)
        {
            try
            {
                s_Log.DebugFormat("Rolling back raw file transaction for: '{0}'", fileTransaction);
                if (fileTransaction == Guid.Empty)
                {
                    return;
                }
                LocalRawFileClient.Rollback(GetTargetDataVaultName(), fileTransaction);

                s_Log.DebugFormat("Rolled back raw file transaction: '{0}'", fileTransaction);
            }
            catch (Exception ex)
            {
                s_Log.Error(String.Format("Rolling back raw file transaction failed for: {0}", fileTransaction), ex);
            }
        }
        /// <summary>
        /// Spectral field transfer data is copied spectrum by spectrum; every other transfer item
        /// is copied as raw bytes.
        /// </summary>
        protected void ApplyRawFile(RawDataItemTransferData transferItem,
                                    ref Guid fileTransaction)
        {
            if (transferItem is SpectralFieldTransferData)
            {
                s_Log.DebugFormat("Handle spectra raw data item: '{0}'", transferItem.RawFileId);
                ApplySpectraData(transferItem, ref fileTransaction);
                s_Log.DebugFormat("Handled spectra raw data item: '{0}'", transferItem.RawFileId);
            }
            else
            {
                s_Log.DebugFormat("Handle file raw data item: '{0}'", transferItem.RawFileId);
                ApplyFileData(transferItem, ref fileTransaction);
                s_Log.DebugFormat("Handled file raw data item: '{0}'", transferItem.RawFileId);
            }
        }
        /// <summary>
        /// Copies a transfer item's bytes from temp storage onto the end of the target raw file,
        /// resuming where an earlier incomplete run stopped. SavedRange.Offset is the target size
        /// at which the data starts, and SavedRange.Length is the number of bytes to add.
        /// </summary>
        protected void ApplyFileData(RawDataItemTransferData transferItem, ref Guid fileTransaction)
        {
            var targetDataVault = GetTargetDataVaultName();
            var target = GetOrCreateFileIdentification(transferItem, ref fileTransaction);
            s_Log.DebugFormat("Replacing raw file id: '{0}' with '{1}'", transferItem.RawFileId, target.FileId);
            // The id is rewritten before the range check, so even a skipped item ends up referring
            // to the target file.
            transferItem.RawFileId = target.FileId; // update the raw file id to represent the target id

            // An empty, negative or unspecified range means there are no bytes to copy.
            if (transferItem.SavedRange.Length <= 
                0 
                || transferItem.SavedRange.Equals(RawDataRange.Unspecified))
            {
                s_Log.WarnFormat("Nothing to do for '{0}' based on the saved range: '{1}'", transferItem.RawFileId, transferItem.SavedRange);
                return;
            }

            long targetDataLength = 0;
            try
            {
                var fi = LocalRawFileClient.GetFileInfo(target, Guid.Empty, true, true);
                // The current target size decides the resume point. Example with offset 100 and
                // length 50: size 100 starts copying at 0, size 150 counts as already applied and
                // returns, size 120 resumes at 20, and sizes such as 90 or 200 throw as corrupt.
                if ( fi.Size != transferItem.SavedRange.Offset)
                {
                    var requestedSpectraCount = transferItem.SavedRange.Offset + transferItem.SavedRange.Length;
                    
                    if (fi.Size != requestedSpectraCount)
                    {
                        if (fi.Size < requestedSpectraCount && fi.Size > transferItem.SavedRange.Offset)
                        {
                            s_Log.WarnFormat("It seems a previous run did not complete successfully. The target raw file size: '{0}' doesn't fit the desired offset/length. Transfer item offset: '{1}', transfer item length: '{2}'",
                                    fi.Size,
                                    transferItem.SavedRange.Offset,
                                    transferItem.SavedRange.Length);
                            // The part already written past the offset becomes both the temp read
                            // position and the start of the remaining byte count.
                            targetDataLength = fi.Size - transferItem.SavedRange.Offset;
                        }
                        else
                        {
                            s_Log.ErrorFormat("The target raw file size: '{0}' doesn't fit the desired offset/length - data corrupt? Transfer item offset: '{1}', transfer item length: '{2}'",
                                        fi.Size,
                                        transferItem.SavedRange.Offset,
                                        transferItem.SavedRange.Length);
                            throw new InvalidOperationException(ErrorMessages.CorruptRawData);
                        }
                    }
                    else
                    {
                        s_Log.InfoFormat("Raw data: '{0}' already applied for '{1}' of '{2}', so we can skip this transfer item", 
                                         transferItem.RawFileId,
                                         Package.TransactionId,
                                         Package.XVaultSequenceItemId);
                        return;
                    }
                }
            }
            catch (DataAdapterException)
            {
                // Both catches only log the range and then rethrow, so a missing or unreadable
                // target file propagates out of InsertOrUpdate.
                s_Log.ErrorFormat("The target raw file doesn't exist - Transfer item offset: '{0}', transfer item length: '{1}'",
                                    transferItem.SavedRange.Offset,
                                    transferItem.SavedRange.Length);
                throw;
            }
            catch (Mivotor.Chromeleon.RawData.InvalidRawDataException)
            {
                s_Log.ErrorFormat("The target raw file doesn't exist or is corrupt - Transfer item offset: '{0}', transfer item length: '{1}'",
                                        transferItem.SavedRange.Offset,
                                        transferItem.SavedRange.Length);
                throw;
            }

            var transferDataLength = transferItem.SavedRange.Length;
            var tempSpectraInfo = LocalRawFileClient.GetTempFileInformation(targetDataVault, Package.XVaultSequenceItemId, Package.TransactionId, transferItem.ItemId);
            // The temp file must exist and hold exactly SavedRange.Length bytes. A missing or
            // partial upload throws before anything is appended.
            if (!tempSpectraInfo.Exists || 
                tempSpectraInfo.FileLength != transferDataLength)
            {
                s_Log.ErrorFormat("Corrupt temp data. Temp data exists: '{0}', expected length: '{1}', actual length: '{2}'",
                                    tempSpectraInfo.Exists,
                                    transferDataLength,
                                    tempSpectraInfo.FileLength);
                throw new InvalidOperationException(ErrorMessages.CorruptTempData);
            }

            s_Log.DebugFormat("Start copying temp data to the real raw file: '{0}'", target.FileId);

            // The temp read position doubles as the count of bytes already in the target beyond
            // the offset, so temp data and target stay aligned after a resume.
            while (targetDataLength < transferDataLength)
            {
                var data = LocalRawFileClient.GetTempFileData(targetDataVault, Package.XVaultSequenceItemId,
                                                              Package.TransactionId, transferItem.ItemId,
                                                              targetDataLength,
                                                              ChunkSize);
                // A zero-length read before all bytes have arrived throws, because the position
                // would otherwise never advance.
                if (data.Length == 0 && targetDataLength < transferDataLength)
                {
                    s_Log.ErrorFormat("Corrupt temp data. Retrieved length: '{0}', Temp file position: '{1}', expected length: '{2}'",
                                      data.Length,
                                      targetDataLength,
                                      transferDataLength);
                    throw new InvalidOperationException(ErrorMessages.CorruptTempData);
                }
                LocalRawFileClient.AddFileData(target, data, ref fileTransaction);
                // Advancing by the bytes actually returned keeps the position correct when a read
                // returns less than ChunkSize.
                targetDataLength += data.Length;
            }
            s_Log.DebugFormat("Copying temp data to the real raw file '{0}' completed", target.FileId);
        }
        /// <summary>
        /// Spectrum-based counterpart of ApplyFileData. Offset and length in SavedRange count
        /// spectra instead of bytes, the target's spectra count decides the resume point, and the
        /// temp spectra are appended in chunks.
        /// </summary>
        protected void ApplySpectraData(RawDataItemTransferData transferItem, ref Guid fileTransaction)
        {
            var targetDataVault = GetTargetDataVaultName();
            var target = GetOrCreateFileIdentification(transferItem, ref fileTransaction);
            s_Log.DebugFormat("Replacing raw file id: '{0}' with '{1}'", transferItem.RawFileId, target.FileId);
            transferItem.RawFileId = target.FileId; // update the raw file id to represent the target id

            if (transferItem.SavedRange.Length <= 0
                || transferItem.SavedRange.Equals(RawDataRange.Unspecified))
            {
                s_Log.WarnFormat("Nothing to do for '{0}' based on the saved range: '{1}'", transferItem.RawFileId, transferItem.SavedRange);
                return;
            }
            

            int processedSpectraCount = 0;
            try
            {
                LocalRawFileClient.GetFileInfo(target, Guid.Empty, true, true);
                var targetSpectraCount = LocalRawFileClient.GetSpectraCount(target, Guid.Empty);
                // Example with offset 10 and length 5: a target holding 10 spectra starts from the
                // first temp spectrum, 15 returns as already applied, 12 resumes after 2 spectra,
                // and any other count throws as corrupt.
                if (targetSpectraCount != transferItem.SavedRange.Offset)
                {
                    var requestedSpectraCount = transferItem.SavedRange.Offset + transferItem.SavedRange.Length;

                    if (targetSpectraCount != requestedSpectraCount)
                    {
                        if (targetSpectraCount < requestedSpectraCount && targetSpectraCount > transferItem.SavedRange.Offset)
                        {
                            processedSpectraCount = (int)(targetSpectraCount-transferItem.SavedRange.Offset);
                        }
                        else
                        {
                            s_Log.ErrorFormat("The target spectra raw file size doesn't fit the desired offset/length - data corrupt? Current spectra count: '{0}', saved range offset: '{1}', saved range length: '{2}'",
                                        targetSpectraCount,
                                        transferItem.SavedRange.Offset,
                                        transferItem.SavedRange.Length);
                            throw new InvalidOperationException(ErrorMessages.RawDataCorrupt);
                        }
                    }
                    else
                    {
                        s_Log.InfoFormat("Spectra raw data: '{0}' already applied for '{1}' of '{2}', so we can skip this transfer item",
                                         transferItem.RawFileId,
                                         Package.TransactionId,
                                         Package.XVaultSequenceItemId);
                        return;
                    }
                }
            }
            catch (DataAdapterException)
            {
                s_Log.ErrorFormat("The target spectra raw file doesn't exist - Transfer item offset: '{0}', transfer item length: '{1}'",
                                    transferItem.SavedRange.Offset,
                                    transferItem.SavedRange.Length);
                    throw;
            }
            catch (Mivotor.Chromeleon.RawData.InvalidRawDataException)
            {
                s_Log.ErrorFormat("The target spectra raw file doesn't exist or is corrupt - Transfer item offset: '{0}', transfer item length: '{1}'",
                                        transferItem.SavedRange.Offset,
                                        transferItem.SavedRange.Length);
                throw;
            }

            var savedSpectraCount = transferItem.SavedRange.Length;
            var tempSpectraInfo = LocalRawFileClient.GetTempSpectraInformation(targetDataVault, Package.XVaultSequenceItemId, Package.TransactionId, transferItem.ItemId);
            // The temp store must hold exactly SavedRange.Length spectra; any other count is
            // treated as corrupt data.
            if (tempSpectraInfo.SpectrumCount != savedSpectraCount)
            {
                s_Log.ErrorFormat("The stored temp spectra count: '{0}' doesn't fit the saved range length: '{1}'",
                                    tempSpectraInfo.SpectrumCount,
                                    transferItem.SavedRange.Length);
                throw new InvalidOperationException(ErrorMessages.RawDataCorrupt);
            }

            // The helper receives ChunkSize, the temp spectra sizes and the count already
            // processed. Each value it yields is taken as the number of spectra to fetch next,
            // starting at processedSpectraCount.
            var chunks = ReplicationHelper.GetSpectraChunks(ChunkSize, tempSpectraInfo.SpectraSizes, processedSpectraCount);
            s_Log.DebugFormat("Start copying temp spectra data to the real raw file: '{0}'", target.FileId);

            foreach (var numSpec in chunks)
            {
                var data = LocalRawFileClient.GetTempSpectra(targetDataVault, Package.XVaultSequenceItemId,
                                                             Package.TransactionId, transferItem.ItemId, 
                                                             processedSpectraCount, numSpec);
                LocalRawFileClient.AddSpectra(target, data, ref fileTransaction);
                processedSpectraCount += numSpec;
            }
            s_Log.DebugFormat("Copying temp spectra data to the real raw file '{0}' completed", target.FileId);
        }
        /// <summary>
        /// Resolves the target raw file for a transfer item from its transaction options and saved
        /// range. Only offset 0 with Insert creates a new file, under the running file transaction.
        /// An update, or an insert that continues at a non-zero offset, must find the existing
        /// target id in RawFileIdMapping or throw.
        /// </summary>
        protected FileIdentification GetOrCreateFileIdentification(RawDataItemTransferData transferItem,
                                                                   ref Guid fileTransaction)
        {
            FileIdentification fileIdentication;

            var fileIdentType = transferItem.GetFileIdentificationType();
            var fileIdentTypeEx = transferItem.GetFileIdentificationTypeEx();
            var targetDataVault = GetTargetDataVaultName();

            ItemTransactionOptions transactionOptions;
            // Missing options mean the save command has no entry for this item id, which is
            // treated as an error.
            if (!Package.SaveCommand.ItemTransactionOptions.TryGetValue(transferItem.ItemId, out transactionOptions))
            {
                s_Log.ErrorFormat("Failed to find transaction options for: '{0}'", transferItem.ItemId);
                throw new InvalidOperationException(ErrorMessages.NoTransactionOptionsForTransferItem);
            }
            s_Log.DebugFormat("Id: '{0}', Offset: '{1}', Length: '{2}', Insert: '{3}', Update: '{4}'",
                              transferItem.RawFileId,
                              transferItem.SavedRange.Offset,
                              transferItem.SavedRange.Length,
                              transactionOptions.Insert,
                              transactionOptions.Update);
            // An item that is updated rather than inserted reuses its existing target file even at
            // offset 0.
            if (transferItem.SavedRange.Offset == 0 && transactionOptions.Insert)
            {
                s_Log.Info("Based on the saved range we have to create a new raw file");
                fileIdentication = LocalRawFileClient.CreateFile(targetDataVault, ref fileTransaction, fileIdentType, fileIdentTypeEx);
                s_Log.InfoFormat("New raw file created: '{0}'", fileIdentication.FileId);
            }
            else
            {
                s_Log.Info("Based on the saved range we append data to an existing raw file");
                string targetRawFileId;
                if (!RawFileIdMapping.TryGetValue(transferItem.ItemId, out targetRawFileId))
                {
                    s_Log.ErrorFormat("Failed to find raw file id on network data vault for xvault id: '{0}'", transferItem.ItemId);
                    throw new InvalidOperationException(ErrorMessages.RawFileIdShouldBeAlreadyPresent); 
                }
                // Unlike a newly created file, the identification of an existing file carries the
                // transfer item's raw file hash.
                fileIdentication = new FileIdentification(targetDataVault, targetRawFileId, transferItem.RawFileHash, fileIdentTypeEx);
            }

            return fileIdentication;
        }
        /// <summary>
        /// Looks up an existing target raw file for a transfer item without throwing. It returns
        /// false with a null identification when the item id is not mapped.
        /// </summary>
        protected bool TryGetFileIdentification(RawDataItemTransferData transferItem, out FileIdentification fileIdent)
        {
            fileIdent = null;
            var fileIdentTypeEx = transferItem.GetFileIdentificationTypeEx();

            string targetRawFileId;
            if (RawFileIdMapping.TryGetValue(transferItem.ItemId, out targetRawFileId))
            {
                fileIdent = new FileIdentification(GetTargetDataVaultName(), targetRawFileId, transferItem.RawFileHash, fileIdentTypeEx);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Performs the same lookup by raw file item id and item type, for callers without transfer
        /// data; the identification carries no hash.
        /// </summary>
        protected bool TryGetFileIdentification(Guid rawFileItemId, ItemTypeId typeId, out FileIdentification fileIdent)
        {
            fileIdent = null;
            var fileIdentTypeEx = typeId.GetFileIdentificationTypeEx();

            string targetRawFileId;
            if (RawFileIdMapping.TryGetValue(rawFileItemId, out targetRawFileId))
            {
                fileIdent = new FileIdentification(GetTargetDataVaultName(), targetRawFileId, null, fileIdentTypeEx);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Names the data vault that every file operation here runs against; subclasses pick it
        /// from the package.
        /// </summary>
        protected abstract string GetTargetDataVaultName();
    }
}
