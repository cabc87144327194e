using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using log4net;
using ProtoBuf;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Server;

#region Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.TxpExecutionServiceFault

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    #region Class TxpExecutionServiceFault
    /// <summary>
    /// This fault contains information about errors within the TXP execution.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TxpExecutionServiceFault : IExtensibleDataObject
    {
        /// <summary>
        /// Unknown service error - AKA 'TemporaryError'
        /// </summary>
        public const int UNKNOWN_SERVICE_ERROR = -1;

        /// <summary>
        /// No error is found
        /// </summary>
        public const int NONE = 0;

        /// <summary>
        /// Defines no retry is needed
        /// </summary>
        public const int NO_RETRY = 1;

        /// <summary>
        /// Internal service error, No retry is needed
        /// </summary>
        public const int INTERNAL_SERVICE_ERROR = 2;

        /// <summary>
        /// we have a concurrency issue to resolve and we will do so by retrying
        /// </summary>
        public const int OPTIMISTIC_LOCKING_ERROR = 3;

        /// <summary>
        /// there's an inconsistency in the replication state that the user
        /// must resolve by starting a NetMerge
        /// </summary>
        public const int BROKEN_REPLICATION = 4;

        /// <summary>
        /// Unknown service error - AKA 'TemporaryError'
        /// </summary>
        public const int TEMPORARY_ERROR = 5;

        #region Data Members

        /// <summary>
        /// error message
        /// </summary>
        [DataMember(Name = "Message")]
        [ProtoMember(1)]
        private string m_Message;

        /// <summary>
        /// Error code whether the call can be retried
        /// </summary>
        [DataMember(IsRequired = false, Name = "ErrorCode", Order = 2)]
        [ProtoMember(2)]
        public int? ErrorCode { get; set; }
        #endregion Data Members

        #region ctor
        /// <summary>
        /// Creates a new fault object.
        /// </summary>
        public TxpExecutionServiceFault()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TxpExecutionServiceFault"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public TxpExecutionServiceFault(string message)
        {
            // A null message is rejected, so an instance built with a message always has a
            // non-null Message. Only the parameterless constructor, used for deserialization, can
            // leave it null.
            if (message == null) { throw new ArgumentNullException("message"); }
            m_Message = message;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TxpExecutionServiceFault"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="errorCode">The error code.</param>
        public TxpExecutionServiceFault(string message, int errorCode)
            : this(message)
        {
            // The chained constructor has already checked the message and stored it. Here only
            // ErrorCode gets a value in addition.
            m_Message = message;
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the fault message.
        /// </summary>
        public string Message
        {
            get { return m_Message; }
        }
        #endregion ctor

        #region Methods
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return String.Format("Message: {0}", Message);
        }
        #endregion Methods

        #region IExtensibleDataObject
        /// <summary>
        /// This holds members received from a newer contract version that this class does not
        /// declare. Keeping them lets WCF send them back out unchanged.
        /// </summary>
        private ExtensionDataObject m_ExtensionData;

        /// <summary>
        /// Implementation of WCF interface <see cref="IExtensibleDataObject"/>
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }
        #endregion
    }
    #endregion
}

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    #region Class TxpExecutionServiceResult
    /// <summary>
    /// The "content" part of the operation result depending on the result type
    /// </summary>
    [DataContract]
    [KnownType(typeof(GetSyncOperationIdResult))]
    [KnownType(typeof(GetDownloadOperationIdResult))]
    [KnownType(typeof(IsValidTaskIdentifierResult))]
    [KnownType(typeof(WaitForTxpExecutionResult))]
    [KnownType(typeof(DownloadTxpResult))]
    [KnownType(typeof(DatabaseTransactionCommitResult))]
    [KnownType(typeof(DatabaseTransactionRollbackResult))]
    [KnownType(typeof(GetUploadOperationIdResult))]
    [KnownType(typeof(GetOperationStatusResult))]
    [KnownType(typeof(GetUploadedTxpResult))]
    [KnownType(typeof(GetLastUploadedTxpResult))]
    [KnownType(typeof(GetServerInfoResult))]
    [KnownType(typeof(RemoveOperationResult))]
    [KnownType(typeof(GetDataVaultPropertiesResult))]
    [ProtoContract]
    public class TxpExecutionServiceResult
    {

        /// <summary>
        /// Stores what kind of result has been generated
        /// </summary>
        [DataMember(Name = "ResultType")]
        [ProtoMember(1)]
        private OperationResultTypeEnum m_ResultType;

        /// <summary>
        /// Default constructor for serialization
        /// </summary>
        public TxpExecutionServiceResult()
        {
            // A new result starts in the unknown state with no header, chunk or error. A caller
            // has to call one of the Set methods before the result means anything.
            ResultType = OperationResultTypeEnum.UnknownEnumValue;
            ResultHeader = null;
            Error = null;
            Chunk = null;
        }

        /// <summary>
        /// Gets the result type values
        /// </summary>
        /// <value>The result type.</value>
        public OperationResultTypeEnum ResultType
        {
            get { return m_ResultType; }
            private set { m_ResultType = value; }
        }

        ///<summary>
        /// Stores the intermediate operation result.</summary>
        [DataMember(Name = "ResultHeader")]
        [ProtoMember(2)]
        public CommandHeaderBase ResultHeader { get; private set; }

        ///<summary>
        /// Stores the TXP chunk.
        /// </summary>
        [DataMember(Name = "ResultChunk")]
        [ProtoMember(3)]
        public Chunk Chunk { get; private set; }

        /// <summary>
        /// Stores the fault.
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public TxpExecutionServiceFault Error { get; private set; }

        /// <summary>
        /// Stores the save result.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public SaveResult SaveResult { get; set; }

        /// <summary>
        /// Gets or sets the remote database transaction id as string.
        /// </summary>
        /// <value>The remote database transaction id as string.</value>
        [DataMember]
        [ProtoMember(6)]
        public string RemoteDatabaseTransactionIdAsString { get; set; }

        /// <summary>
        /// Set the result to an error.
        /// </summary>
        public void SetToError(TxpExecutionServiceFault fault, CommandHeaderBase resultHeader = null)
        {
            // Every Set method writes all four state fields together. That way a result never
            // carries leftovers from an earlier state. Here the chunk is dropped, but the header
            // may be kept for error context.
            ResultType = OperationResultTypeEnum.ExecutionError;
            ResultHeader = resultHeader;
            Error = fault;
            Chunk = null;
        }

        /// <summary>
        /// Set the result to a not ready state.
        /// </summary>
        public void SetToNotReady()
        {
            // A not-ready result carries no payload and no error. The caller is expected to ask
            // again later.
            ResultType = OperationResultTypeEnum.NotReady;
            ResultHeader = null;
            Chunk = null;
            Error = null;
        }

        /// <summary>
        /// Sets the header of the final result of 'DataBaseChanges' as result header and an optional chunk as result chunk
        /// </summary>
        /// <param name="resultHeader"> The result header to be set</param>
        /// <param name="chunk"> The optional chunk to be set</param>
        public void SetFinalResultHeader(CommandHeaderBase resultHeader, Chunk chunk = null)
        {
            // This differs from SetToDone only in that it may keep a chunk. Both methods clear
            // Error.
            ResultType = OperationResultTypeEnum.Done;
            ResultHeader = resultHeader;
            Chunk = chunk;
            Error = null;
        }

        /// <summary>
        /// Set the result to a done state, without returning any payload data.
        /// </summary>
        /// <param name="resultHeader"> The result header to be set, optional</param>
        public void SetToDone(CommandHeaderBase resultHeader = null)
        {
            // SaveResult and RemoteDatabaseTransactionIdAsString are not touched by any Set
            // method. They keep whatever value was assigned directly.
            ResultType = OperationResultTypeEnum.Done;
            ResultHeader = resultHeader;
            Chunk = null;
            Error = null;
        }
    }
    #endregion
}
#endregion

#region Mivotor.Chromeleon.Data.Common.Replication.DataAccess.DataBaseAccess

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// This wraps one data vault, identified by its URI. The service facade is created on first use
    /// and dropped again on Rollback or Dispose.
    /// </summary>
    public class DataBaseAccess : IDataBaseAccess, IDisposable
    {
        #region Fields
        private readonly Uri m_DataVaultUri;

        /// <summary>
        /// The data vault service facade
        /// </summary>
        private IDataVaultServiceFacade m_DataVaultServiceFacade;

        private readonly IDataVaultServiceFacadeFactory m_DataVaultServiceFacadeFactory;

        private ITxpServiceCache m_ServiceCache;
        #endregion Fields

        #region Constructors
        public DataBaseAccess([NotNull]Uri dataVaultUri, [NotNull]IDataVaultServiceFacadeFactory dataVaultFacadeFactory)
        {
            if (dataVaultUri == null)
            {
                throw new ArgumentNullException("dataVaultUri");
            }
            if (dataVaultFacadeFactory == null)
            {
                throw new ArgumentNullException("dataVaultFacadeFactory");
            }
            m_DataVaultUri = dataVaultUri;
            m_DataVaultServiceFacadeFactory = dataVaultFacadeFactory;
        }
        #endregion Constructors

        #region Logging
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(DataBaseAccess));
        #endregion Logging

        #region Internal Properties
        /// <summary>
        /// Gets the data vault service facade.
        /// </summary>
        /// <exception cref="DataVaultServiceFacadeCreationFailedException"></exception>
        private IDataVaultServiceFacade DataVaultServiceFacade
        {
            get
            {
                // The facade is created lazily, so constructing this object never contacts the
                // service. If the factory returns null, the failure is logged and an exception is
                // thrown, and the field stays null so the next access tries again.
                if (m_DataVaultServiceFacade == null)
                {
                    s_Log.DebugFormat("Creating data vault service facade for {0}", DataVaultUri);
                    m_DataVaultServiceFacade = m_DataVaultServiceFacadeFactory.CreateDataVaultServiceFacadeInstance(DataVaultUri);
                    if (m_DataVaultServiceFacade != null)
                    {
                        s_Log.DebugFormat("Created data vault service facade for {0}", DataVaultUri);
                    }
                    else
                    {
                        s_Log.ErrorFormat("Cannot create data vault service facade for {0}", DataVaultUri);
                        throw (new DataVaultServiceFacadeCreationFailedException(String.Format(ErrorMessages.DataBaseAccess_DataVaultServiceFacade_Cannot_create_data_vault_service_facade_for_data_vault__0,
                            DataVaultUri)));
                    }
                }
                return m_DataVaultServiceFacade;
            }
        }

        /// <summary>
        /// Gets the data vault URI of the data base access object
        /// </summary>
        public Uri DataVaultUri
        {
            get
            {
                return m_DataVaultUri;
            }
        }
        #endregion Internal Properties

        #region IDataBaseAccess Members
        /// <summary>
        /// Gets the transaction info.
        /// </summary>
        /// <param name="itemId"> item Id to get transaction info from</param>
        public IList<ReplicationTransactionInfo> GetTransactionInfo(Guid itemId)
        {
            return DataVaultServiceFacade.GetTransactionInfo(itemId).ToList();
        }

        /// <summary>
        /// Gets the transaction info.
        /// </summary>
        /// <param name="itemId"> </param>
        /// <param name="startId"> </param>
        /// <returns></returns>
        public IList<ReplicationTransactionInfo> GetRecentTransactionInfo(Guid itemId, Guid startId)
        {
            return DataVaultServiceFacade.GetRecentTransactionInfo(itemId, startId).ToList();
        }

        /// <summary>
        /// Gets the last transaction id that was processed for the specified item.
        /// </summary>
        /// <param name="itemId">The item Id.</param>
        public Guid GetLastTransactionInfo(Guid itemId)
        {
            return DataVaultServiceFacade.GetLastTransactionInfo(itemId);
        }

        /// <summary>
        /// Determines whether a specific replication transaction exists.
        /// </summary>
        public bool ReplicationTransactionExists(Guid txnId)
        {
            return DataVaultServiceFacade.ReplicationTransactionExists(txnId);
        }

        ///<summary>
        /// Gets the ID of a data vault item from its other vault Uri.
        ///</summary>
        public Guid GetId(Uri originalSequenceUri)
        {
            return DataVaultServiceFacade.GetId(originalSequenceUri);
        }

        ///<summary>
        /// Gets the list of item ids and names of the child items that are read-only and do not correspond to instruments or networks
        ///</summary>
        public IRedirectInfo GetRedirectInfo(Guid localSequenceItemId)
        {
            return DataVaultServiceFacade.GetRedirectInfo(localSequenceItemId);
        }

        ///<summary>
        /// Get a dictionary containing the raw file ids to be replicated
        ///</summary>
        public IDictionary<Guid, string> GetRawFileIds(IDictionary<Guid, ItemTypeId> itemsOfInterest)
        {
            return DataVaultServiceFacade.GetRawFileIds(itemsOfInterest);
        }

        ///<summary>
        /// Deletes the current transaction info of the item.
        ///</summary>
        public void CleanupReplicationTransactions(Guid sequenceItemId)
        {
            DataVaultServiceFacade.DeleteTransactionInfos(sequenceItemId);
        }

        ///<summary>
        /// Gets the data vault properties. 
        ///</summary>
        ///<returns></returns>
        public DataVaultProperties GetDataVaultProperties()
        {
            return DataVaultServiceFacade.GetDataVaultProperties();
        }

        /// <summary>
        /// Determines whether the item with the specified id exists.
        /// </summary>
        public bool ItemExists(Guid itemId)
        {
            return DataVaultServiceFacade.ItemExists(itemId);
        }

        /// <summary>
        /// Notifies the data vault that the specified transaction was processed - replicated into another data vault.
        /// </summary>
        public void UpdateReplicationTransaction(Guid txnId, bool deferred)
        {
            DataVaultServiceFacade.UpdateReplicationTransaction(txnId, deferred);
        }

        /// <summary>
        /// Executed a save on the target vault.
        /// </summary>
        /// <param name="saveCommand">The save command.</param>
        /// <returns></returns>
        public SaveResult Save(SaveCommand saveCommand)
        {
            return DataVaultServiceFacade.Save(saveCommand);
        }

        /// <summary>
        /// Gets the maps between 'source' item ids for the current data vault and the target item ids for
        /// the specified sequence.
        /// If a source item does not have a corresponding target item an appropriate error message is logged
        /// but no itemid-pair is returned.
        /// </summary>
        /// <param name="transactionPackage">The transaction package.</param>
        /// <returns>The map translating the 'source' item ids for the current data vault to the target item ids for the
        /// corresponding item in the specified sequence.</returns>
        /// <exception cref="InvalidOperationException">
        /// Throws a <see cref="InvalidOperationException"/>, if Error in argument 'sequenceItemId' or when the
        /// specified item id does not match neither X vault item id nor Net item Id for the sequence to which the
        /// items belong to.
        /// </exception>
        public IDictionary<Guid, Guid> GetSourceItemIdTargetItemIdMap(TransactionPackage transactionPackage)
        {
            // Both URIs are required because either of them may point at this vault. The check
            // below decides which one is the target.
            if (transactionPackage.SequenceUri == null)
            {
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_GetSourceItemIdTargetItemIdMap_Invalid_transaction_package___sequenceUri_is_required);
            }

            if (transactionPackage.XVaultSequenceUri == null)
            {
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_GetSourceItemIdTargetItemIdMap_Invalid_transaction_package___XVault_Sequence_Uri_is_required);
            }

            var sequenceUri = transactionPackage.SequenceUri.GetDataVaultUrl();
            var targetSequenceItemId = Guid.Empty;

            Uri targetSequenceUri = null;
            // The vault part of each URI is compared with this vault's URI as text, ignoring case.
            // SequenceUri is tried first, and XVaultSequenceUri only when the first does not
            // match.
            if (string.Equals(sequenceUri.ToString(), DataVaultUri.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                targetSequenceUri = transactionPackage.SequenceUri;
                targetSequenceItemId =
                    ItemUriResolver.GetId(targetSequenceUri, DataVaultServiceFacade);
            }
            else
            {
                sequenceUri = transactionPackage.XVaultSequenceUri.GetDataVaultUrl();
                if (string.Equals(sequenceUri.ToString(), DataVaultUri.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    targetSequenceUri = transactionPackage.XVaultSequenceUri;
                    targetSequenceItemId =
                        ItemUriResolver.GetId(targetSequenceUri, DataVaultServiceFacade);
                }
            }

            // An empty id means that neither URI names this vault, or that the sequence could not
            // be resolved there.
            if (targetSequenceItemId == Guid.Empty)
            {
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_GetSourceItemIdTargetItemIdMap_Invalid_ItemId_of_sequence);
            }

            if (transactionPackage.ItemIdCopyIdPathMap == null)
            {
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_GetSourceItemIdTargetItemIdMap_ItemIdCopiyIdPathMap_is_required);
            }

            var itemIdCopyIdPathMap = transactionPackage.ItemIdCopyIdPathMap;
            // The map is created for the target sequence through the service cache.
            // UpdateItemIdItemIdMap then adds the missing pairs. After that the result is written
            // back to the cache, so later calls for the same sequence see these pairs.
            ISequenceItemIdMap itemIdItemIdMap = new SequenceItemIdMap(ServiceCache, targetSequenceItemId);
            UpdateItemIdItemIdMap(itemIdCopyIdPathMap, itemIdItemIdMap, targetSequenceItemId, targetSequenceUri);
            ServiceCache.SetOrUpdateItemIdItemIdMapToCache(targetSequenceItemId, itemIdItemIdMap.ToDictionary());
            return itemIdItemIdMap.ToDictionary();
        }

        /// <summary>
        /// The cache is looked up from the service locator on first use and kept for the lifetime
        /// of this object.
        /// </summary>
        private ITxpServiceCache ServiceCache => m_ServiceCache ?? (m_ServiceCache = ServiceLocator.GetService<ITxpServiceCache>());

        private void UpdateItemIdItemIdMap(IItemIdCopyIdPathMap itemIdCopyIdPathMap, ISequenceItemIdMap itemIdItemIdMap, Guid targetSequenceItemId, Uri targetSequenceUri)
        {
            ItemIdCopyIdPathMapEntry rootSequenceItemIdCopyIdPathMapEntry = null;
            int i = 0;
            // The last Sequence entry seen becomes the root. Because more than one such entry
            // throws below, the root is unique whenever the method goes on.
            foreach (var entry in itemIdCopyIdPathMap.ItemIdCopiedIdList)
            {
                if (entry.ItemTypeId == ItemTypeId.Sequence)
                {
                    rootSequenceItemIdCopyIdPathMapEntry = entry;
                    i++;
                }
            }

            if (i > 1)
            {
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_UpdateItemIdItemIdMap_There_are_more_than_two_root_sequence_map_entries__which_one_is_the_right_one);
            }
            
            if (rootSequenceItemIdCopyIdPathMapEntry == null)
            {
                s_Log.DebugFormat("No itemId CopyId Path map entry found of ItemType {0} found.", ItemTypeId.Sequence);
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_UpdateItemIdItemIdMap_We_do_not_have_a_map_entry_for_the_root_sequence_item);
            }

            // The lines are collected into one string and logged as a single debug entry at the
            // end, instead of one log call per entry.
            string debugMessage = string.Empty;
            debugMessage +=
                string.Format("ItemId CopyId Path map entry found of ItemType {0} found.",
                    ItemTypeId.Sequence);
            debugMessage +=
                string.Format("{0} Sequence root entry copied Id path is '{1}'", Environment.NewLine,
                    rootSequenceItemIdCopyIdPathMapEntry.CopiedItemPath);

            IList<ItemIdCopyIdPathMapEntry> entryOfItemsInsideSequence = new List<ItemIdCopyIdPathMapEntry>();
            IList<ItemIdCopyIdPathMapEntry> entryOfItemsOutsideSequence = new List<ItemIdCopyIdPathMapEntry>();

            foreach (var mapEntry in itemIdCopyIdPathMap.ItemIdCopiedIdList)
            {
                // An entry whose path starts with the root's path is the sequence itself or an
                // item below it. Every other entry is handled separately below.
                if (rootSequenceItemIdCopyIdPathMapEntry.CopiedItemPath.IsBasePathOf(mapEntry.CopiedItemPath))
                {
                    debugMessage += string.Format("{0} Map entry copied Id path '{1}' is part of sequence.",
                        Environment.NewLine, mapEntry.CopiedItemPath);
                    entryOfItemsInsideSequence.Add(mapEntry);
                }
                else
                {
                    debugMessage += string.Format("{0} Map entry copied Id path '{1}' is outside of sequence.",
                        Environment.NewLine, mapEntry.CopiedItemPath);
                    entryOfItemsOutsideSequence.Add(mapEntry);
                }
            }

            foreach (ItemIdCopyIdPathMapEntry entry in entryOfItemsInsideSequence)
            {
                // Pairs already in the map, for example ones loaded from the cache, are kept and
                // never recomputed.
                if (!itemIdItemIdMap.ContainsKey(entry.ItemId))
                {
                    // An inserted item does not exist in the target vault yet, so it gets a fresh
                    // id. An existing item is located by walking the target sequence's children.
                    // That lookup throws if no match is found.
                    var netVaultItemId = entry.ItemIsInserted
                                             ? Guid.NewGuid()
                                             : GetTargetVaultItemId(targetSequenceItemId, rootSequenceItemIdCopyIdPathMapEntry, entry);
                    debugMessage +=
                        string.Format(
                            "{0} Adding source item id '{1}' with target item id '{2}' - target sequence Uri is {3}",
                            Environment.NewLine, entry.ItemId, netVaultItemId, targetSequenceUri);

                    TryAddUniqueKey(itemIdItemIdMap, entry, netVaultItemId, entryOfItemsInsideSequence, ref debugMessage);
                }
            }

            foreach (ItemIdCopyIdPathMapEntry entry in entryOfItemsOutsideSequence)
            {
                // Of the outside entries, only ancestors of the root sequence are mapped. They are
                // resolved from the target sequence URI shortened by the depth difference. Any
                // other outside entry is only logged as a warning and left out of the map.
                if (entry.CopiedItemPath.IsBasePathOf(rootSequenceItemIdCopyIdPathMapEntry.CopiedItemPath))
                {
                    if (!itemIdItemIdMap.ContainsKey(entry.ItemId))
                    {
                        var baseUri = GetBaseUri(targetSequenceUri,
                            rootSequenceItemIdCopyIdPathMapEntry.CopiedItemPath,
                            entry.CopiedItemPath);
                        var netVaultItemId = ItemUriResolver.GetId(baseUri,
                            DataVaultServiceFacade);

                        debugMessage +=
                            string.Format(
                                "{0} Adding source item id '{1}' with target item id '{2}' for base uri '{3}' - target sequence Uri is {4}",
                                Environment.NewLine, entry.ItemId, netVaultItemId, baseUri, targetSequenceUri);

                        // Note that the list passed here for the error log is the inside list,
                        // even for an ancestor entry.
                        TryAddUniqueKey(itemIdItemIdMap, entry, netVaultItemId, entryOfItemsInsideSequence, ref debugMessage);
                    }
                }
                else
                {
                    s_Log.WarnFormat(
                        "Item with ItemId '{1}' and type '{2}' and CopiedItemPath '{3}' is ignored, because it is not part of sequence '{0}' with reduced CopiedItemPath {4}.",
                        targetSequenceUri, entry.ItemId, entry.ItemTypeId, entry.CopiedItemPath,
                        rootSequenceItemIdCopyIdPathMapEntry.CopiedItemPath);
                }
            }

            if (debugMessage != string.Empty)
            {
                s_Log.Debug(debugMessage);
            }
        }

        /// <summary>
        /// The addition goes through the dictionary returned by ToDictionary. On an
        /// InvalidOperationException the conflicting earlier entry is logged, and then the
        /// exception is rethrown to the caller.
        /// </summary>
        private static void TryAddUniqueKey(ISequenceItemIdMap itemIdItemIdMap, ItemIdCopyIdPathMapEntry entry, Guid netVaultItemId, IList<ItemIdCopyIdPathMapEntry> entryOfItemsInsideSequence, ref string debugMessage)
        {
            try
            {
                AddUniqueKeyValue(itemIdItemIdMap.ToDictionary(),
                    entry.ItemId, netVaultItemId);
                debugMessage += string.Format("Added entry: {0}", entry);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                CreateErrorLogEntry(itemIdItemIdMap.ToDictionary(), netVaultItemId,
                    entryOfItemsInsideSequence, entry, invalidOperationException);
                throw;
            }
        }

        private static void CreateErrorLogEntry(IDictionary<Guid, Guid> itemIdItemIdMap, Guid netVaultItemId, IList<ItemIdCopyIdPathMapEntry> entryOfItemsInsideSequence, ItemIdCopyIdPathMapEntry entry, InvalidOperationException invalidOperationException)
        {
            // Any failure while building this log entry is swallowed. That way the rethrow in
            // TryAddUniqueKey still reports the original exception.
            try
            {
                Guid oldItemId = Guid.Empty;
                // If several keys map to the same target id, the last one found is reported as the
                // previous entry. If none matches, oldItemId stays empty and oldEntry normally
                // stays null.
                foreach (var idtemIdItemIdMapEntry in itemIdItemIdMap)
                { 
                    if (idtemIdItemIdMapEntry.Value == netVaultItemId)
                    {
                        oldItemId = idtemIdItemIdMapEntry.Key;
                    }
                }
                ItemIdCopyIdPathMapEntry oldEntry = null;
                foreach (var entryOfItemsInsideSequenceEntry in entryOfItemsInsideSequence)
                {
                    if (entryOfItemsInsideSequenceEntry.ItemId == oldItemId)
                    {
                        oldEntry = entryOfItemsInsideSequenceEntry;
                    }
                }
                s_Log.Error(string.Format("Error adding ItemId for entry [{0}], because of previous entry [{1}]", entry, oldEntry), invalidOperationException);
            }
            catch (Exception)
            {
                // Ignore any error
            }
        }

        private static void AddUniqueKeyValue(IDictionary<Guid, Guid> itemIdItemIdMap, Guid oldItemId, Guid newItemId)
        {
            // A target id that is already used by another key is logged and rejected. An
            // existing key is overwritten rather than added a second time.
            if (itemIdItemIdMap.Values.Contains(newItemId))
            {
                s_Log.Debug("New Item Id [" + newItemId + "] is already assigned.");
                throw new InvalidOperationException("New Item Id [" + newItemId + "] is already assigned.");
            }
            itemIdItemIdMap[oldItemId] = newItemId;
        }

        private static Uri GetBaseUri(Uri targetSequenceUri, CopiedItemPath targetSequenceCopiedItemPath, CopiedItemPath baseCopiedItemPath)
        {
            if (null == targetSequenceUri)
            {
                throw new ArgumentNullException("targetSequenceUri");
            }
            if (targetSequenceCopiedItemPath == null)
            {
                throw new ArgumentNullException("targetSequenceCopiedItemPath");
            }
            if (baseCopiedItemPath == null)
            {
                throw new ArgumentNullException("baseCopiedItemPath");
            }
            // An empty base path has no ancestor level to cut back to, so it is rejected.
            if (baseCopiedItemPath.Equals(CopiedItemPath.Empty))
            {
                throw new ArgumentException("baseCopiedItemPath");
            }

            CopiedItemKey[] basePath = baseCopiedItemPath.ToArray();
            CopiedItemKey[] sequencePath = targetSequenceCopiedItemPath.ToArray();

            string[] uriSegments = targetSequenceUri.Segments;
            int segmentCount = uriSegments.Length;
            // With fewer than two segments there is no path part left to shorten.
            if (segmentCount < 2)
            {
                throw new ArgumentException();
            }
            // The URI is shortened by as many segments as the sequence path is deeper than the
            // base path. For example, the segments "/", "a/", "b/", "seq" (4 in total), a sequence
            // path of length 3 and a base path of length 1 give index 4 - 2 = 2. Joining the first
            // 2 segments gives "/a/", which is trimmed to "a".
            int index = segmentCount - (sequencePath.Length - basePath.Length);
            string basePath2;

            string path = string.Join("", uriSegments, 0, index);
            basePath2 = path.Trim('/');
            // Only the path is replaced. Scheme, host and port come from the target sequence URI.
            UriBuilder builder = new UriBuilder(targetSequenceUri) { Path = basePath2 };
            return builder.Uri;
        }

        /// <summary>
        /// Get the target vault ItemId of map entry either directly from the ItemId of the map entry or if not read from
        /// the database.
        /// </summary>
        /// <param name="sequenceItemId">The sequence item id.</param>
        /// <param name="rootSequenceEntry">The root sequence entry.</param>
        /// <param name="entry">The entry.</param>
        /// <exception cref="InvalidOperationException">Is thrown when something went wrong with the communication with the service layer.</exception>
        /// <exception cref="ArgumentNullException">Is thrown when rootEntry or entry are null.</exception>
        private Guid GetTargetVaultItemId(Guid sequenceItemId, [NotNull] ItemIdCopyIdPathMapEntry rootSequenceEntry, [NotNull] ItemIdCopyIdPathMapEntry entry)
        {
            if (rootSequenceEntry == null)
            {
                throw new ArgumentNullException("rootSequenceEntry");
            }
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }
            // Inserted items have no counterpart in the target vault, so they must never reach the
            // database lookup. UpdateItemIdItemIdMap gives them a new id before this method is
            // called.
            if (entry.ItemIsInserted)
            {
                s_Log.ErrorFormat("New item id is reqired for entry [{0}] of root sequence [{1}] and sequence item Id [{2}], because it is inserted (cannot be found in database)."
                    , entry, rootSequenceEntry, sequenceItemId);
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_GetTargetVaultItemId_Item_requires_a_new_ItemId__because_it_is_new_two_the_target_data_vault);
            }
            Guid netVaultItemId = GetTargetVaultItemIdFromDatabase(sequenceItemId, rootSequenceEntry, entry);
            // An empty result covers several cases: a child missing at some level, an empty root
            // path, or an empty entry path. All of them end up here as an exception.
            if (netVaultItemId == Guid.Empty)
            {
                s_Log.ErrorFormat("No corresponding item id found for entry [{0}] of root sequence [{1}] and sequence item Id [{2}]", entry, rootSequenceEntry, sequenceItemId);
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_GetTargetVaultItemId_There_is_no_corresponding_ItemId_available);
            }
            return netVaultItemId;
        }

        private Guid GetTargetVaultItemIdFromDatabase(Guid sequenceItemId, ItemIdCopyIdPathMapEntry rootSequenceEntry, ItemIdCopyIdPathMapEntry mapEntry)
        {
            if (rootSequenceEntry == null)
            {
                throw new ArgumentNullException("rootSequenceEntry");
            }
            // The sequence maps to the target sequence itself, whatever the entry's own id is.
            if (mapEntry.ItemTypeId == ItemTypeId.Sequence)
            {
                //same sequence with same name is copied into the database
                return sequenceItemId;
            }
            if (sequenceItemId == mapEntry.ItemId)
            {
                return sequenceItemId;
            }

            if (mapEntry.ItemId == Guid.Empty)
            {
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_GetTargetVaultItemIdFromDatabase_Invalid_CopiedId_path_of_the_ItemIdCopieIdPath_map_entry);
            }

            var rootSequenceCopiedIdPath = rootSequenceEntry.CopiedItemPath;
            var mapEntryCopiedIdPath = mapEntry.CopiedItemPath;
            if (mapEntryCopiedIdPath == null)
            {
                throw new InvalidOperationException(ErrorMessages.DataBaseAccess_GetTargetVaultItemIdFromDatabase_Invalid_CopiedId_path_of_the_ItemIdCopieIdPath_map_entry);
            }
            if (rootSequenceCopiedIdPath == null)
            {
                throw new InvalidOperationException("Sequence root path must not be null.");
            }

            if (rootSequenceCopiedIdPath.Equals(CopiedItemPath.Empty))
            {
                s_Log.Warn("Given root copied path is empty.");
                return Guid.Empty;
            }

            if (mapEntryCopiedIdPath.Equals(CopiedItemPath.Empty))
            {
                s_Log.Warn("Given entry copied path is empty.");
                return Guid.Empty;
            }

            CopiedItemKey[] sequenceCopiedPath = rootSequenceCopiedIdPath.ToArray();
            CopiedItemKey[] entryCopiedPath = mapEntryCopiedIdPath.ToArray();

            // The walk starts at the target sequence's direct children. Each key of the entry path
            // beyond the root's length selects one child, matched by copied id and parent
            // relation.
            ICollection<ChildTransferData> children = DataVaultServiceFacade.LoadCurrentChildren(sequenceItemId, ItemTypeId.Sequence);

            // The difference is the number of levels to descend. For example, with a root path of
            // length 2 and an entry path of length 4, the difference is 2. The key at index 2
            // selects a child, whose children are then loaded (i = 1 < 2). The key at index 3
            // selects the target, and its id is returned (i = 2).
            int difference = entryCopiedPath.Length - sequenceCopiedPath.Length;
            int i = 1;

            for (int index = sequenceCopiedPath.Length; index < entryCopiedPath.Length; index++)
            {
                var childKey = entryCopiedPath[index];
                ChildTransferData foundChild = children.FirstOrDefault(x => x.CopiedId == childKey.CopiedId && x.ParentRelation == childKey.Relation);
                // A missing child at any level ends the walk with Guid.Empty, not with an
                // exception.
                if (foundChild == null)
                {
                    // child not found
                    break;
                }

                if (i < difference)
                {
                    children = DataVaultServiceFacade.LoadCurrentChildren(foundChild.Id, foundChild.TypeId);
                }
                else
                {
                    return foundChild.Id;
                }
                i++;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Commits this instance.
        /// </summary>
        public void Commit()
        {
            // These calls only act when a facade already exists. If nothing has touched the vault
            // yet, there is nothing to commit and no facade is created just for that.
            if (m_DataVaultServiceFacade != null)
            {
                DataVaultServiceFacade.Commit();
            }
        }

        /// <summary>
        /// Commits the save.
        /// </summary>
        public void CommitSave()
        {
            if (m_DataVaultServiceFacade != null)
            {
                DataVaultServiceFacade.CommitSave();
            }
        }

        /// <summary>
        /// Gets the last item updates.
        /// </summary>
        /// <returns></returns>
        public LastItemUpdates GetLastItemUpdates(Guid sequenceItemId)
        {
            return DataVaultServiceFacade.GetLastItemUpdates(sequenceItemId);
        }

        /// <summary>
        /// Rolls back this instance.
        /// </summary>
        public void Rollback()
        {
            if (m_DataVaultServiceFacade != null)
            {
                // After a rollback the facade is dropped. The next access creates a fresh one
                // through the factory.
                DataVaultServiceFacade.Rollback();
                m_DataVaultServiceFacade = null;
            }
        }

        /// <summary>
        /// Dispose of everything we own
        /// </summary>
        public void Dispose()
        {
            // Only a facade that was actually created is disposed. Afterwards a later access would
            // create a new one.
            if (m_DataVaultServiceFacade != null)
            {
                m_DataVaultServiceFacade.Dispose();
                m_DataVaultServiceFacade = null;
            }
        }

        /// <summary>
        /// Begins a transaction. This is a NOP if facade is in a transaction already
        /// </summary>
        public void BeginTransaction()
        {
            // Here too nothing happens unless the facade already exists. A transaction is
            // therefore only started on a facade that some earlier call has created.
            if (m_DataVaultServiceFacade != null)
            {
                m_DataVaultServiceFacade.BeginTransaction();
            }
        }

        #endregion IDataBaseAccess Members
    }
}
#endregion
