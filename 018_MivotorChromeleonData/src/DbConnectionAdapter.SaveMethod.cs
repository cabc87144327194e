using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Replication;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.DataTransfer;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Database based conntection adapter. This can read and write items directly to the
	/// database which should be fastest. Unfortunately this can't work if there is a firewall
	/// so it would need to fallback to using a network adapter then.
	/// </summary>
	internal partial class DbConnectionAdapter : BaseDataSourceConnectionAdapter, ISupportDataBaseQuery, IDatabaseSchemaVersionProvider,
																		  Mivotor.Chromeleon.Data.Server.IConnectionMetadataProvider
	{
		#region Save

		/// <summary>
		/// Per-save state bundled in one value. Save captures the local instance in lambdas, so
		/// fields assigned inside RetryQuery and TryOperation delegates, such as result, can be
		/// read after those calls return.
		/// </summary>
		private struct SaveInputData
		{
			public IList<IDataItem> items;
			public TransactionProgressSettings progress;
			public TransactionLogEntry currentTxn;
			public ReplicationParameters replicationParameters;
			public IList<IRawDataItem> itemsWithNewRawFiles;
			public IEnumerable<IDataItem> itemsWithRawData;
			public bool keepRawFilesReferencedByTxps;
			public SaveResult result;
			public bool rawFilesDeleted;
			public Guid deleteRawFileTransactionId;
			public ISet<Guid> activeNewOrUpdateFileTxnIds;
			public double progressStartSql;
			public double progressEndSql;
			public double progressStartDelRaw;
			public double progressEndDelRaw;
		}

		public AdapterSaveResult Save(IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions,
									  IList<SharedItemAuditTrailEntry> auditTrailEntries,
									  Guid txnId,
									  IIdentity transactionUser,
									  string transactionComment,
									  bool forceEnableAuditTrail, bool? forceEnableVersioning,
									  IList<Guid> transientFileTransactionIds,
									  ReplicationSaveOperationType replicationSaveOperationType,
									  bool deferredReplication,
									  TransactionProgressSettings progress)
		{
			using (var performanceTimer = new PerformanceTimer("Save", ConnectionManager.ConnectionId, PerformanceLog))
			{
				var inp = new SaveInputData { progress = progress, };

				// Schema compatibility is checked before any item or file is touched, so an
				// incompatible database fails without side effects.
				AssertSchemaCompatibility(
					VersionCompatibilityOperations.WriteDataAccess |
					VersionCompatibilityOperations.WriteDataConnector |
					VersionCompatibilityOperations.WriteQuantRes);

				//Only save changed/saved items and leave unchanged items out
				inp.items = savedItemsAndOptions.Where(pair => pair.Value.MustBeSaved).Select(pair => pair.Key).ToList<IDataItem>();

				// The transaction numbers the client knows of the changed items, read before the
				// save loads any item's data: data loaded now comes from the vault as it is, with
				// the number of another client's change made in the meantime, which the vault's
				// check of exclusive changes must see as unknown.
				Dictionary<Guid, long> knownTransactionNumbers = GetExclusivelyChangedItems(inp.items)
					.ToDictionary(item => item.Id, item => item.LastTransactionNumber);

				//Collect all items that are related to the audit trail entries
				IDataItem[] savedItemsWithAuditTrailEntries = auditTrailEntries
					.SelectMany(entry => entry.Relations.Select(relation => relation.Item))
					.ToArray();
				//We dispose the audit trail of these items because they might have unsaved audit
				//entries on the client that would collide with generated entries.
				foreach (IDataItem savedItem in savedItemsWithAuditTrailEntries)
				{
					// Audit trail entries are only expected to relate to DataItem instances. The
					// cast result is used without a null check.
					DataItem savedDataItem = savedItem as DataItem;
					savedDataItem.DisposeAuditTrail();
				}

				//Collect all batches/transaction logs that are needed
				var batches = new List<ITransactionLogEntry>();
				GetAllItemTransactions(inp.items, batches);
				GetAllAuditTrailTransactions(auditTrailEntries, batches); //Include all transaction logs from the atr

				inp.currentTxn = CreateTransactionLogEntry(txnId, transactionUser, transactionComment);

				// Entries that do not have a transaction log yet are attached to the transaction
				// created for this save.
				foreach (SharedItemAuditTrailEntry entry in auditTrailEntries)
				{
					if (entry.TransactionLogEntry == null)
					{
						entry.TransactionLogEntry = inp.currentTxn;
					}
				}

				//Gather all active identities (owners and security cross references). We don't use identities from Identities table, we should expect that it is outdated.
				IEnumerable<IdentityData> ids = GetAllSavedIdentities(batches, transactionUser, inp.items);

				//Now get all roles from items that will be affected by the transaction. Some roles might not be there...
				IEnumerable<RoleData> roles = GetAllSavedRoles(savedItemsAndOptions);

				//Get all items that have changes in local fields...
				IList<IDataItem> hashedItems = GetHashedItems(inp.items).ToList();
				// Hashes are recomputed before transfer data is built, so the new hashes are
				// included in what is sent.
				if (hashedItems.Any())
				{
					UpdateAllItemHashes(hashedItems, auditTrailEntries, inp.currentTxn);
				}
				var shadowItemsToUpdateAuditLogInTxns = new List<IDataItem>();
				foreach (IDataItem hashedItem in hashedItems)
				{
					shadowItemsToUpdateAuditLogInTxns.AddRange(GetHashedItemsRecursively(hashedItem));
				}

				//Iterate over items that have a pending signature assigned
				IEnumerable<ISignableItem> newlySignedItems = GetNewlySignedItems(inp.items);
				foreach (ISignableItem newlySignedItem in newlySignedItems)
				{
					ElectronicSignature signature = newlySignedItem.ElectronicSignature as ElectronicSignature;
					signature.UpdatePendingSignature(inp.currentTxn);
				}

				// copied ID is not set by older schemas => it is set here
				if (PresentSchemaVersion < SchemaVersions.VersionWithCopiedId)
				{
					// Only needed for schemas older than VersionWithCopiedId, because those
					// schemas do not set the copied id themselves.
					FixCopiedIds(inp.items);
				}

				var command = new SaveCommand();

				// Commits made from inside the server are marked so the server can tell them
				// apart.
				if (Cache.IsServerInternal)
				{
					command.ApplicationHint = ApplicationHint.ServerCommit;
				}

				command.CurrentTransactionLog = TransactionLogDataMapper.ObjectToTransfer(inp.currentTxn);
				command.ForceEnableAuditTrail = forceEnableAuditTrail;
				command.ForceEnableVersioning = forceEnableVersioning;
				command.ReturnUpToDateItems = true; // crucial!
				command.DeferredReplication = deferredReplication;

				//Now collect transfer data for all saved items - with itemoptions
				foreach (KeyValuePair<DataItem, ItemTransactionOptions> pair in savedItemsAndOptions)
				{
					// options of current versions are set first
					if (pair.Key.IsCurrentVersion)
					{
						// Options of current versions are written first, so the second loop can
						// only fill ids that are not set yet. An old version therefore never
						// overrides the current version's options for the same id.
						command.ItemTransactionOptions[pair.Key.Id] = pair.Value;
					}
				}

				// options of old versions may only be added once per item id
				// in case of collisions, the options of the current version may not be overwritten by the "old" ones:
				foreach (KeyValuePair<DataItem, ItemTransactionOptions> pair in savedItemsAndOptions)
				{
					// ContainsKey also stops Add from throwing when several old versions share one
					// item id.
					if (!pair.Key.IsCurrentVersion && !command.ItemTransactionOptions.ContainsKey(pair.Key.Id))
					{
						command.ItemTransactionOptions.Add(pair.Key.Id, pair.Value);
					}
				}

				IEnumerable<KeyValuePair<DataItem, bool>> dataItemsToSend = GetExtraRenameItems(savedItemsAndOptions);
				IDictionary<IDataItem, ItemTransferData> itemData = CreateAllItemTransferData(dataItemsToSend);

				IList<SendVersionRequest> versionRequests = GetOptimalPairForDirtyItems(savedItemsAndOptions).ToList();
				IList<KeyValuePair<DataItem, bool>> physicalVersionRequests = versionRequests
					.Where(v => v.Physical)
					.Select(v => new KeyValuePair<DataItem, bool>(v.Item, v.FullData))
					.ToList();
				IEnumerable<DataItem> fullDataPhysicalVersionRequests = physicalVersionRequests
					.Where(pair => pair.Value)
					.Select(v => v.Key);
				IEnumerable<DataItem> logicalVersionRequests = versionRequests
					.Where(v => v.Logical)
					.Select(v => v.Item);

				IDictionary<IDataItem, VersionTransferData> versionData = CreateAllVersionTransferData(physicalVersionRequests);
				foreach (LogicalVersionTransferData version in CreateAllLogicalVersionTransferData(logicalVersionRequests))
				{
					command.LogicalVersionData.Add(version);
				}
				foreach (LogicalVersionTransferData version in CreatePureLogicalVersionTransferData(savedItemsAndOptions))
				{
					command.LogicalVersionData.Add(version);
				}

				//We should also send simple data hashes of items that were changed by shadow items
				foreach (IDataItem shadowItem in shadowItemsToUpdateAuditLogInTxns)
				{
					DataItem shadowDataItem = shadowItem as DataItem;
					ItemData baseData = shadowDataItem.BaseData;

					// A shadow item may not be a saved item itself. It then gets fresh options so
					// the server stores its recomputed hashes and updates its transaction number.
					if (command.ItemTransactionOptions.TryGetValue(shadowItem.Id, out ItemTransactionOptions options) == false)
					{
						options = new ItemTransactionOptions();
						command.ItemTransactionOptions.Add(shadowItem.Id, options);
					}
					options.SaveHashes = true;
					options.SetUpdatedTxnNo = true;

					// Transfer data is reused if the item is already being sent, so only the hash
					// fields are overwritten and no second entry is added.
					if (itemData.TryGetValue(shadowItem, out ItemTransferData shadowItemData) == false)
					{
						shadowItemData = DataTransferMapping.CreateItemTransferData(shadowItem, false);
						itemData.Add(shadowItem, shadowItemData);
					}
					shadowItemData.Hash = baseData.ItemHash;

					// Same rule for version data: an existing entry keeps its content and only
					// receives the new data and version hashes.
					if (versionData.TryGetValue(shadowItem, out VersionTransferData copyOfShadowItemData) == false)
					{
						copyOfShadowItemData = DataTransferMapping.CreateVersionTransferData(shadowItem, shadowDataItem.VersionInfo, false);
						versionData.Add(shadowItem, copyOfShadowItemData);
					}
					copyOfShadowItemData.DataHash = baseData.DataHash;
					copyOfShadowItemData.VersionHash = baseData.VersionHash;
				}

				foreach (ItemTransferData transfer in itemData.Values)
				{
					command.ItemData.Add(transfer);
				}

				foreach (VersionTransferData transfer in versionData.Values)
				{
					command.VersionData.Add(transfer);
				}

				//Merge simple metadata of the items whose full data is sent
				MergeAllSimpleItemTransferData(command.ItemData, fullDataPhysicalVersionRequests);

				//Get all changed child collections of the items whose versions are sent
				IEnumerable<DataItem> needsItemOrderUpdate = versionRequests.Select(v => v.Item);
				foreach (KeyValuePair<ChildCollectionKey, IList<ItemOrderTransferData>> kvp in GetAllItemOrder(needsItemOrderUpdate, savedItemsAndOptions))
				{
					command.ItemOrder.Add(kvp.Key, kvp.Value);
				}

				//Include all roles and identities - server will consider these values to be outdated!
				foreach (IdentityData id in ids)
				{
					command.Identities.Add(id);
				}

				foreach (RoleData role in roles)
				{
					command.Roles.Add(role);
				}

				//Here the transactionlog (batch) is also the primary key. So in order not to add the same batch twice,
				//a set is used to quickly check whether the batch is already added. If server used
				//same batch on commit, it would fail
				var alreadyAdded = new HashSet<Guid>();
				// Transaction logs are keyed by their id on the server. A batch collected both
				// from items and from audit trail entries must be sent only once, or the commit
				// fails.
				foreach (ITransactionLogEntry batch in batches)
				{
					if (!alreadyAdded.Contains(batch.Id))
					{
						TransactionLogData val = TransactionLogDataMapper.ObjectToTransfer(batch);
						command.ImportedTransactionLogs.Add(val);
						alreadyAdded.Add(batch.Id);
					}
				}

				foreach (SharedItemAuditTrailEntry entry in auditTrailEntries)
				{
					command.ObjectAuditTrailEntries.Add(AuditTrailMapper.ObjectToTransfer(entry));
				}

				foreach (KeyValuePair<DataItem, ItemTransactionOptions> kvp in savedItemsAndOptions)
				{
					DataItem savedItem = kvp.Key;
					ItemTransactionOptions savedItemOptions = kvp.Value;

					// Raw data that must survive a deletion is only sent for deleted items that
					// actually list files to keep.
					if (savedItemOptions.Delete && savedItem.RawDataItemsToKeep != null && savedItem.RawDataItemsToKeep.Count > 0)
					{
						command.RawDataItemsToKeep.Add(savedItem.Id, new List<CopiedItemPath>(savedItem.RawDataItemsToKeep));
					}
				}

				foreach (KeyValuePair<Guid, long> known in knownTransactionNumbers)
				{
					if (command.ItemTransactionOptions.TryGetValue(known.Key, out ItemTransactionOptions options) == false)
					{
						options = new ItemTransactionOptions();
						command.ItemTransactionOptions.Add(known.Key, options);
					}

					// Passes the last known transaction number with the exclusive change flag.
					options.ExclusivelyChanged = true;
					options.LastKnownTransactionNumber = known.Value;
				}

				IEnumerable<KeyValuePair<ISequence, IList<IDataItem>>> allChangedItemSequences = GetChangedItemSequences(inp.items);
				foreach (KeyValuePair<ISequence, IList<IDataItem>> changedSequence in allChangedItemSequences)
				{
					var items = new List<Guid>(changedSequence.Value.Select(i => i.Id));
					command.ChangedSequenceItems.Add(changedSequence.Key.Id, items);
				}

				// gather explicit locking info from actual item options:
				var lockGather = new WriteLocksGatherer();
				GlobalWriteLockOptions globalLockType = lockGather.GetGlobalLockType(inp.items);
				IEnumerable<Guid> explicitlyLockedIds = lockGather.GetLockedItemIds(inp.items, auditTrailEntries);

				command.LockOptions = globalLockType;
				command.LockedItems.AddMany(explicitlyLockedIds);
				// Write compatibility is checked after all options are final and before any raw
				// file is uploaded.
				CheckAllWriteCompatibility(savedItemsAndOptions);

				IEnumerable<IDataItem> allItems = inp.items.Union(savedItemsWithAuditTrailEntries);
				inp.replicationParameters = GetReplicationParameters(savedItemsAndOptions, replicationSaveOperationType, command, allItems);
				// Unit tests run without a txp executor. This also turns off
				// keepRawFilesReferencedByTxps below.
				m_ItemCacheBasedTxpExecutor = (ItemCache.IsUnitTest ? null : ItemCacheBasedTxpExecutorFactory.Create(inp.replicationParameters));

				// let's find out which items have local raw files (those have no FileID and require
				// the client to upload it)
				inp.itemsWithNewRawFiles = new List<IRawDataItem>();
				foreach (KeyValuePair<DataItem, bool> pair in physicalVersionRequests)
				{
					if (pair.Value)
					{
						// Only physical versions sent with full data, that have raw data and no
						// FileId yet, count as new raw files that the client must upload.
						if (pair.Key is IRawDataItem rawItem && ItemAdapter(rawItem).HasRawData(rawItem) && string.IsNullOrEmpty(rawItem.FileId))
						{
							inp.itemsWithNewRawFiles.Add(rawItem);
						}
					}
				}

				inp.itemsWithRawData = GetItemsWithRawData(savedItemsAndOptions);

				bool executorIsRemoteXVaultTxp = m_ItemCacheBasedTxpExecutor is ItemCacheBasedRemoteXVaultTxpExecutor;
				bool executorIsRemoteTxp = m_ItemCacheBasedTxpExecutor is ItemCacheBasedRemoteTxpExecutor;

				inp.keepRawFilesReferencedByTxps = (m_ItemCacheBasedTxpExecutor != null);

				//
				// BEGIN of progress calculation preparation
				//
				CountItemsForProgress(savedItemsAndOptions, out var numberOfItems, out int numberOfTransferData, out int numberOfFilesToDelete);

				// Splits the caller's progress range in proportion to estimated work. Example:
				// range 0..1, 2 new raw files, 10 items, no deletes. Work is network 2, export
				// 2*5=10, SQL 10, total 22. That gives files 0..0.091, export 0.091..0.545, SQL
				// 0.545..1.0 and delete 1.0..1.0.
				double progressRangeTotal = inp.progress.Max - inp.progress.Min;

				double speedFactorFilesNetwork = 1.0;
				// Export of a raw file is weighted five times heavier than its upload.
				double speedFactorFilesExport = 5.0;
				double speedFactorSql = 1.0;
				double speedFactorFilesDelete = 1.0;

				double workFilesNetwork = inp.itemsWithNewRawFiles.Count * speedFactorFilesNetwork; // e.g. new raw files
				double workFilesExport = inp.itemsWithNewRawFiles.Count * speedFactorFilesExport;   // e.g. export of raw files
				double workSql = numberOfItems * speedFactorSql;                                     // e.g. SaveCommand
				// When a txp executor keeps referenced raw files, nothing is deleted, so the
				// delete phase gets no share of the range.
				double workFilesDelete = inp.keepRawFilesReferencedByTxps ? 0.0 : numberOfFilesToDelete * speedFactorFilesDelete; // e.g. deleted raw files

				double workTotal = workFilesNetwork + workFilesExport + workSql + workFilesDelete;

				double progressStartFiles = inp.progress.Min;
				double progressEndFiles = (progressStartFiles + workFilesNetwork / workTotal * progressRangeTotal);

				double progressStartExport = progressEndFiles;
				double progressEndExport = (progressStartExport + workFilesExport / workTotal * progressRangeTotal);

				inp.progressStartSql = progressEndExport;

				inp.progressEndSql = (inp.progressStartSql + workSql / workTotal * progressRangeTotal);

				inp.progressStartDelRaw = inp.progressEndSql;

				inp.progressEndDelRaw = (inp.progressStartDelRaw + workFilesDelete / workTotal * progressRangeTotal);

				// 
				// END of progress calculation preparation
				//

				progress.State = TransactionCommitState.Saving;
				// Progress is reset to zero after the state changes to Saving. Each phase then
				// narrows Min and Max to its own share.
				progress.Invoke(0);

				inp.result = null;
				if (executorIsRemoteTxp)
				{
					//
					// get XVault client from the data vault of the sequence
					//
					Uri sequenceUri = inp.replicationParameters.XVaultSequenceUri;

					Uri datavaultUri = sequenceUri.GetDataVaultUrl();
					var dataSource = ItemCache.GetItem(datavaultUri) as DataSource;

					var xVaultConn = dataSource.DataSourceAdapter as DbConnectionAdapter;
					// The XVault connection is tested before anything is uploaded, so an
					// unreachable file server fails the save early.
					xVaultConn.TestFileServerConnection();
					IRawFileClient xVaultRawFileServerClient = xVaultConn.RawFileServerClient;

					IList<KeyValuePair<Guid, RawDataRange>> ranges = null;
					try
					{
						progress.Min = progressStartExport;
						progress.Max = progressEndExport;
						progress.Invoke(0.0);
						var xVaultClient = new RawFileClientIdent(xVaultRawFileServerClient, dataSource.Name, true);
						var networkClient = new RawFileClientIdent(RawFileServerClient, DataSourceInfo.Name, false);
						// The new raw files go to both vaults as temporary data of the redirected
						// sequence; a retry writes them again from the start.
						RetryQuery(() => {
							ranges = SaveImpl2SaveTempRawData(new[] { xVaultClient, networkClient }, inp.itemsWithNewRawFiles,
								inp.replicationParameters.RedirectInfo.RedirectedItemId, txnId).ToList();
						}, true);
						progress.Invoke(1.0);

					}
					catch (Exception ex)
					{
						Exception wrappedException = HandleSaveError(ex, inp.items);
						if (wrappedException == ex)
						{
							throw;
						}
						throw wrappedException;
					}

					Server.SaveCommandTransformations.SetSavedRawFileRanges(command, ranges);
				}
				else if (executorIsRemoteXVaultTxp)
				{
					IList<KeyValuePair<Guid, RawDataRange>> ranges = null;

					try
					{
						progress.Min = progressStartExport;
						progress.Max = progressEndExport;
						progress.Invoke(0.0);
						var client = new RawFileClientIdent(RawFileServerClient, DataSourceInfo.Name, false);
						RetryQuery(delegate {
							// The new raw files go to this vault as temporary data of the redirected sequence.
							ranges = SaveImpl2SaveTempRawData(new[] { client }, inp.itemsWithNewRawFiles,
								inp.replicationParameters.RedirectInfo.RedirectedItemId, txnId).ToList();
						}, true);
						progress.Invoke(1.0);
					}
					catch (Exception ex)
					{
						Exception wrappedException = HandleSaveError(ex, inp.items);
						if (wrappedException == ex)
						{
							throw;
						}
						throw wrappedException;
					}

					Server.SaveCommandTransformations.SetSavedRawFileRanges(command, ranges);
				}
				else
				{
					IList<KeyValuePair<Guid, string>> rawFileIds = null;

					//Push up the raw data files of new items if there are any
					try
					{
						progress.Min = progressStartFiles;
						progress.Max = progressEndFiles;
						progress.Invoke(0.0);
						System.Action action = delegate
						{
							// Creates the raw file of each new item on the raw file server.
							rawFileIds = SaveImpl1CreateRawData(inp.itemsWithNewRawFiles).ToList();
						};
						// The delegate recreates rawFileIds, so a retry does not keep ids from an
						// earlier failed attempt.
						RetryQuery(action, true);
					}
					catch (Exception ex)
					{
						Exception wrappedException = HandleSaveError(ex, inp.items);
						if (wrappedException == ex)
						{
							throw;
						}
						throw wrappedException;
					}

					Server.SaveCommandTransformations.SetRawFileIds(command, rawFileIds);

					// A separate retried step follows the file insert. Its results, ranges and
					// hashes, are attached to the command afterwards.
					IList<KeyValuePair<Guid, RawDataRange>> ranges = null;
					Dictionary<Guid, byte[]> rawFileHashes = null;

					//Export and transform raw files that have at least one usage
					try
					{
						progress.Min = progressStartExport;
						progress.Max = progressEndExport;
						progress.Invoke(0.0);
						System.Action action = delegate
						{
							// Writes the raw data of all items into their files; each write gives the
							// range it took and the file's hash.
							ranges = SaveImpl2SaveRawData(inp.itemsWithRawData.Cast<IRawDataItem>(), out rawFileHashes).ToList();
						};
						RetryQuery(action, true);
						progress.Invoke(1.0);
					}
					catch (Exception ex)
					{
						Exception wrappedException = HandleSaveError(ex, inp.items);
						if (wrappedException == ex)
						{
							throw;
						}
						throw wrappedException;
					}

					Server.SaveCommandTransformations.SetSavedRawFileRanges(command, ranges);
					Server.SaveCommandTransformations.SetRawFileHashes(command, rawFileHashes);
				}

			    //Execute save command on the database
			    var hint = GetHintFromCacheOptions();
				var tryLoop = new TryLoop(hint);
				inp.rawFilesDeleted = false;
				inp.deleteRawFileTransactionId = Guid.Empty;

				// Includes both transient file transactions and those of items with raw data. The
				// set removes duplicates.
				IList<Guid> createOrAppendFileTxnIds = GetCreateOrAppendFileTxnIds(inp.itemsWithRawData, transientFileTransactionIds);

				//We need this collection to remove complete and 'orphaned' raw files when item move from commit to commit.
				inp.activeNewOrUpdateFileTxnIds = new HashSet<Guid>(createOrAppendFileTxnIds);

				progress.Min = inp.progressStartSql;
				progress.Max = inp.progressEndSql;
				try
				{
					// Any exception other than CommitFailedException is retried by the TryLoop. A
					// CommitFailedException leaves the loop at once, and the catch below then runs
					// the raw file rollback.
					tryLoop.TryOperation((int attempts) => {
						inp.result = SaveImpl3Database(inp.replicationParameters, progress);
					}, ex => IsFinalSaveError(ex) ? ExceptionTestResult.ExitLoop : ExceptionTestResult.Retry, (Exception ex, int attempts) => Log.WarnFormat("[{0}] Retry Try=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex.ExtendedMessage(Environment.StackTrace), attempts));
				}
				catch
				{
					// The ids are copied to an array first because each one is removed from the
					// set inside the loop. Removing from a HashSet while enumerating it would
					// throw.
					Guid[] activeIds = inp.activeNewOrUpdateFileTxnIds.ToArray();
					foreach (Guid activeId in activeIds)
					{
						// Every raw file transaction created or appended by this save is rolled
						// back before the original exception is rethrown. This stops uploaded
						// files from staying behind without a committed item.
						RollbackRawFiles(activeId);
						inp.activeNewOrUpdateFileTxnIds.Remove(activeId);
					}
					throw;
				}

				//Only deleting raw files requires raw file server and we don't want to do
				//select regarding that just here.So we execute everything before.
				if (!inp.keepRawFilesReferencedByTxps && inp.result.RawFilesToDelete.Count > 0)
				{
					// A failed raw file deletion is not rethrown. Its file transaction is rolled
					// back and the save still completes with the result returned by the save
					// command.
					try
					{
						progress.Min = inp.progressStartDelRaw;
						progress.Max = inp.progressEndDelRaw;
						RetryQuery(() => inp.deleteRawFileTransactionId = SaveImpl4DeleteRawData(inp.result.RawFilesToDelete, progress), true);
						inp.rawFilesDeleted = true;
					}
					catch (Exception)
					{
						RollbackRawFiles(inp.deleteRawFileTransactionId);
					}
				}

				// The raw file transactions this save opened are finished with the cache
				// transaction: new and appended raw files, deleted raw files, and temporary raw
				// data sent under the transaction's id.
				var openFileTransactions = new List<Guid>(inp.activeNewOrUpdateFileTxnIds);
				if (inp.rawFilesDeleted)
				{
					openFileTransactions.Add(inp.deleteRawFileTransactionId);
				}
				if ((executorIsRemoteTxp || executorIsRemoteXVaultTxp) && inp.itemsWithNewRawFiles.Count > 0)
				{
					openFileTransactions.Add(txnId);
				}
				NoteRawFileTransactions(txnId, openFileTransactions);

				//Update current transaction and set all ids of items that were created as result of the transaction
				inp.currentTxn.Number = inp.result.CurrentTransactionNumber;
				inp.currentTxn.Duration = inp.result.Duration;

				if (inp.currentTxn.Number <= 0)
				{
					inp.currentTxn.Number = inp.result.CurrentTransactionNumber;
				}

				// Replaces temporary transaction numbers in imported logs, items and audit trail
				// entries with the numbers the server assigned.
				FixTransactionNumbers(command.ImportedTransactionLogs, inp.result.TransactionNumbers, inp.currentTxn.Number,
									  inp.items, auditTrailEntries);
				SetAllAuditTrailNumbers(auditTrailEntries, inp.result.NextAuditTrailEntryNumbers);

				progress.State = TransactionCommitState.Committed;
				progress.Invoke(1.0);

				return new AdapterSaveResult(inp.result, inp.currentTxn);
			}
		}

		/// <summary>
		/// The first matching flag wins, in the order server, scheduler, SDK.
		/// </summary>
		private Mivotor.Chromeleon.Data.Common.ApplicationHint GetHintFromCacheOptions()
		{
			if (this.Cache.IsServerInternal)
			{
				return ApplicationHint.ServerCommit;
			}

			if (this.Cache.IsSchedulerInternal)
			{
				return ApplicationHint.Scheduler;
			}

			if (this.Cache.IsSdkInternal)
			{
				return ApplicationHint.Sdk;
			}

			return ApplicationHint.Unspecified;
		}

		private IList<Guid> GetCreateOrAppendFileTxnIds(IEnumerable<IDataItem> itemsWithRawData, IList<Guid> transientFileTxnIds)
		{
			var allFileTxnIds = new HashSet<Guid>(transientFileTxnIds);
			foreach (IDataItem item in itemsWithRawData)
			{
				DataItem savedItem = item as DataItem;
				Guid fileTxnId = savedItem.FileTransactionId;

				//Files with Guid.Empty txn ID shouldn't ever be there
				if (fileTxnId != Guid.Empty)
				{
					allFileTxnIds.Add(fileTxnId);
				}
			}
			return allFileTxnIds.ToList();
		}

		/// <summary>
		/// Updates the numbers of the imported transactions, the saved items and the audit trail entries
		/// with the transaction numbers assigned by the server.
		/// </summary>
		public void FixTransactionNumbers(IList<TransactionLogData> importedLogEntries, IDictionary<Guid, long> transactionNumbers, long currentTxnNo, IEnumerable<IDataItem> items, IList<SharedItemAuditTrailEntry> auditTrailEntries)
		{
			//Mapping entries for 'current imported transactions'. This is needed to match server
			//transaction numbers with the previously created transaction.
			IDictionary<long, long> importedTransMapping = MapImportedTransactionNumbers(importedLogEntries, transactionNumbers);

			//Fix the items of the last transaction
			FixTransactionNumbers(items, importedTransMapping);

			// Entries still without a number, 0 or negative, belong to the current transaction.
			// Entries that already have a positive number keep it.
			foreach (SharedItemAuditTrailEntry entry in auditTrailEntries)
			{
				if (entry.TransactionNumber <= 0)
				{
					entry.TransactionNumber = currentTxnNo;
				}

				if (entry.TransactionLogEntry.Number <= 0)
				{
					// The cast result is used without a null check, so the log entry must be a
					// TransactionLogEntry for the number to be set.
					TransactionLogEntry txn = entry.TransactionLogEntry as TransactionLogEntry;
					txn.Number = currentTxnNo;
				}
			}

			FixTransactionNumbers(auditTrailEntries, importedTransMapping);
		}

		#endregion

		/// <summary>
		/// Errors a second try of the save cannot mend: a failed commit, another client's change
		/// or deletion of a saved item, a name already taken, an inconsistent command and an item
		/// version the vault may not store. The vault gives up on these itself.
		/// </summary>
		private static bool IsFinalSaveError(Exception exception)
		{
			return exception is CommitFailedException
				|| exception is ConcurrencyException
				|| exception is DuplicateItemKeyException
				|| exception is InvalidOperationException
				|| exception is DataCompatibilityException;
		}
	}
}
