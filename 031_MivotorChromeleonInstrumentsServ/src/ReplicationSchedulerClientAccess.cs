/*
 * Routes instrument-server transfer requests (download, upload, raw-data sync, task status, remove
 * and cancel) either to a replication service client or to the older scheduler client. Download
 * takes the replication path only when the item is a sequence, configuration allows it and both
 * vaults report replication support. Upload and sync decide through an xvault support check built
 * from the controller vault item. Task operations are routed by asking the replication client
 * whether it recognizes the task identifier. Upload parameters are built from the item cache,
 * retrying while the item cannot be found, and discovery and service-cache lookups are resolved
 * lazily from the ServiceLocator and kept in fields.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.Scheduler.Clients;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Common.Exceptions;
    using Mivotor.Chromeleon.Data.Common.Replication;
    using Mivotor.Chromeleon.Data.Common.Replication.Client;
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
    using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
    using Mivotor.Chromeleon.Instruments.Server.Properties;
    using Mivotor.Common.Utilities;
    using log4net;
    using JetBrains.Annotations;

    internal class ReplicationSchedulerClientAccess : IExtendedInstrumentsSchedulerClient, IInstrumentsSchedulerClient, IUnitTestClient
    {
        static readonly ILog s_Log = LogManager.GetLogger(typeof(ReplicationSchedulerClientAccess));


        /// <summary>
        /// Filled on the first access of ServiceCache and reused by every later replication-support
        /// check of this instance.
        /// </summary>
        private ITxpServiceCache m_ServiceCache;

        /// <summary>
        /// Filled on the first non-null result from the ServiceLocator; see
        /// DiscoveryAccessProvider.
        /// </summary>
        private IDiscoveryAccessProvider m_DiscoveryAccessProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicationSchedulerClientAccess"/> class.
        /// </summary>
        protected ReplicationSchedulerClientAccess()
        {
            // Both clients are created once here. Their setters are private and are not called
            // elsewhere in this class, so every call on an instance goes to the same pair.
            SchedulerClient = new InstrumentControllerSchedulerClient();
            ReplicationServiceClient = new InstrumentsReplicationServiceAccess();            
        }

        private InstrumentControllerSchedulerClient SchedulerClient { get; set; }
        private IInstrumentsReplicationServiceClient ReplicationServiceClient { get; set; }

        /// <summary>
        /// Passes straight through to the scheduler client; the replication client has no
        /// dispatcher here.
        /// </summary>
        internal PipeMessageDispatcher Dispatcher
        {
            get { return SchedulerClient.Dispatcher; }
            set { SchedulerClient.Dispatcher = value; }
        }

        /// <summary>
        /// the server info
        /// </summary>
        /// <returns>server info</returns>
        public ServerInfo GetServerInfo()
        {
            return null;
        }

        /// <summary>
        /// Downloads the given remote item to the given subfolder.
        /// </summary>
        /// <param name="parameters">parameters the download parameters.</param>
        /// <returns>task Identifier</returns>
        public virtual string Download(DownloadParams parameters)
        {
            // All four conditions are evaluated before the branch, so both vault lookups run even
            // for a non-sequence item. RemoteItem and ControllerVaultItem must both be non-null: a
            // null remote item makes IsSequenceDownload return false, but
            // IsReplicationSupportedByRemoteVault then throws ArgumentNullException.
            var isSequenceDownload = IsSequenceDownload(parameters.RemoteItem);

            var isReplicationAllowedByConfiguration =
                IsReplicationEnabledViaConfiguration(parameters.IsWanImprovedChromeleonClient);

            var isReplicationSupportedByRemoteVault = IsReplicationSupportedByRemoteVault(parameters.RemoteItem);

            // The remote-vault check is reused for the local controller vault item, because it
            // works only from the item's data vault URL.
            var isReplicationSupportedByControllerVault =
                IsReplicationSupportedByRemoteVault(parameters.ControllerVaultItem);

            if (isSequenceDownload &&
                isReplicationAllowedByConfiguration &&
                isReplicationSupportedByRemoteVault &&
                isReplicationSupportedByControllerVault)
            {
                // Throws IllegalDownloadTransportSecurityException when the controller vault
                // requires enhanced security but the remote one does not, which stops the download
                // instead of falling back. The returned flag only feeds the debug message below.
                var enhancedSecurityRequired = ConsiderEnhancedSecurityRequiredOnLocalMachine(parameters);

                // True when any of the instrument's driver ids appears in the configured
                // redirection list; the flag is handed to the replication service with the
                // operation.
                var deviceDriverIdInConfigurationSection = IsDeviceDriverIdInConfigurationSection(parameters.InstrumentDriverIdList);

                var operationParams = new DownloadOperationParams(
                    parameters.RemoteItem,
                    parameters.ControllerVaultItem,
                    deviceDriverIdInConfigurationSection);

                s_Log.Debug(string.Format("Using new download strategy {0} [{1}] [{2}]", parameters.RemoteItem, deviceDriverIdInConfigurationSection ? " uses MS device " : string.Empty, enhancedSecurityRequired ? " enhanced security required " : " no enhanced security required "));
                // The returned operation id is later recognized by IsValidTaskIdentifier, which is
                // how GetTaskStatus, RemoveTask and CancelTask send it back to the replication
                // service.
                return ReplicationServiceClient.CreateDownload(operationParams);
            }

            // Each condition that failed adds its reason; each one that held adds an empty string.
            s_Log.Debug(string.Format("Using old download strategy. Reason: [{0} {1} {2} {3}]", isSequenceDownload ? string.Empty : " Is not a sequence. ", isReplicationAllowedByConfiguration ? string.Empty : "Replication is disabled via configuration.", isReplicationSupportedByRemoteVault ? string.Empty : "Remote data vault does not support replication.", isReplicationSupportedByControllerVault ? string.Empty : "Local data vault does not support replication."));
            return SchedulerClient.Download(parameters);
        }

        /// <summary>
        /// The remote vault is queried only when the controller vault requires enhanced security.
        /// Outcomes: local not required gives false without asking the remote; both required gives
        /// true; local required but remote not logs an error and throws.
        /// </summary>
        private bool ConsiderEnhancedSecurityRequiredOnLocalMachine(DownloadParams parameters)
        {
            var enhancedSecurityRequired = IsEnhancedSecurityRequired(parameters.ControllerVaultItem);

            if (enhancedSecurityRequired)
            {
                var remoteEnhancedSecurityRequired = IsEnhancedSecurityRequired(parameters.RemoteItem);

                if (!remoteEnhancedSecurityRequired)
                {                    
                    // Placeholder {2} is the controller vault host and {1} the remote host,
                    // matching the message wording.
                    s_Log.Error(string.Format("New download strategy for '{0}' requires enhanced security. Enhanced security is enabled on host '{2}', but remote host '{1}' does not support enhanced security.", parameters.RemoteItem, parameters.RemoteItem.Host, parameters.ControllerVaultItem.Host));
                    throw new IllegalDownloadTransportSecurityException(TransportSecurityCertificateVersion.V1, parameters.RemoteItem, string.Format(Resources.ErrorDownloadIncompatibleTransportSecurityLevel, parameters.ControllerVaultItem.Host, parameters.RemoteItem.Host));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// A local host is answered by the discovery provider's local-machine setting. Any other
        /// host must be known to discovery, or UnknownDataVaultHostException is thrown; for a known
        /// server the answer is whether it supports certificate version V1.
        /// </summary>
        private bool IsEnhancedSecurityRequired(Uri dataVaultItemUri)
        {
            if (dataVaultItemUri == null) 
                throw new ArgumentNullException("dataVaultItemUri");
            
            var hostDataVault = dataVaultItemUri.Host;

            if (UriHelper.IsHostLocal(hostDataVault))
                return DiscoveryAccessProvider.IsEnhancedSecurityOnLocalMachineRequired();

            var dataVaultServer = DiscoveryAccessProvider.GetDataVaultServer(dataVaultItemUri.ToString());
            
            if (dataVaultServer == null)
                throw new UnknownDataVaultHostException(hostDataVault);

            return dataVaultServer.SupportsEnhancedSecurityVersion(TransportSecurityCertificateVersion.V1);
        }

        private IDiscoveryAccessProvider DiscoveryAccessProvider
        {
            // While the ServiceLocator returns null, each access asks it again; the first non-null
            // provider is kept for the life of the instance.
            get { return (m_DiscoveryAccessProvider ?? (m_DiscoveryAccessProvider = ServiceLocator.GetService<IDiscoveryAccessProvider>())); }
        }

        /// <summary>
        /// Returns true if the specified item is a sequence.
        /// </summary>
        /// <param name="remoteUri">the item to be checked</param>
        /// <returns>true if the item is a sequence</returns>
        private static bool IsSequenceDownload(Uri remoteUri)
        {
            // A null item counts as not a sequence instead of throwing.
            if (remoteUri == null)
                return false;

            var itemName = remoteUri.ItemNameWithExtension();

            // EndsWith with a plain string is case-sensitive and culture-aware: "Run1.seq"
            // matches, "Run1.SEQ" does not, and any name ending in "seq" matches even without a
            // dot.
            return !string.IsNullOrEmpty(itemName) && itemName.EndsWith("seq");
        }

        private static bool IsDeviceDriverIdInConfigurationSection(IEnumerable<string> instrumentDriverIdList)
        {
            // Materialized once, reusing the argument when it already is an array, so the sequence
            // is not enumerated again by Any and by the loop.
            var instrumentDeviceDriverNames = instrumentDriverIdList == null
                ? null
                : instrumentDriverIdList as string[] ?? instrumentDriverIdList.ToArray();

            // A null or empty driver list means no redirection, without reading configuration.
            if (instrumentDriverIdList == null || !instrumentDeviceDriverNames.Any())
                return false;

            // A missing configuration section also means no redirection.
            var configurationSection = ReplicationDeviceDriverIdListConfigSection.ReadSection(false);
            if (configurationSection == null)
                return false;

            // Only the first settings element is consulted; any further elements are ignored.
            var settingsElement = configurationSection.Settings[0];

            var instrumentRequireRedirectionToXVault = settingsElement.InstrumentListRedirectionToXVaultRequired;


            // Returns on the first match. With ids {"X", "Brimerel.LCSQ.LC"} and the list from
            // InstrumentDeviceDriverIdListSettings, "X" misses and the second id returns true.
            foreach (var deviceDriverIdTo in instrumentDeviceDriverNames)
            {
                if (instrumentRequireRedirectionToXVault.Contains(deviceDriverIdTo))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Prefers the service cache, which returns a new or cached status per data vault URL.
        /// Without it, a RemoteDataVaultVersionsQuery asks the vault directly, and any exception is
        /// logged and treated as no support, so Download then uses the old strategy.
        /// </summary>
        private bool IsReplicationSupportedByRemoteVault([JetBrains.Annotations.NotNull]Uri remoteItem)
        {
            if (remoteItem == null) throw new ArgumentNullException("remoteItem");

            var remoteVaultUri = remoteItem.GetDataVaultUrl();

            if (ServiceCache != null)
                return ServiceCache.GetNewOrCachedSupportsReplicatedSequenceStatus(remoteVaultUri);

            var supportsReplication = false;

            s_Log.Debug("No txp service cache available.");

            try
            {
                s_Log.DebugFormat("Requesting replication support.");

                var versionsQuery = new RemoteDataVaultVersionsQuery(ServiceCache);

                supportsReplication = versionsQuery.IsDataVaultSupportingReplicationService(remoteVaultUri);
            }
            catch (Exception ex)
            {
                s_Log.Error("Could not retrieve a value to find out if replication is supported for URI='" + remoteItem + "' or not.", ex);
            }

            return supportsReplication;
        }

        private ITxpServiceCache ServiceCache
        {
            get
            {
                if (m_ServiceCache == null)
                {
                    // If no cache is registered yet, a new TxpServiceCache is registered in the
                    // ServiceLocator, so later callers, including other instances, share that one
                    // cache.
                    m_ServiceCache = ServiceLocator.GetService<ITxpServiceCache>();

                    if (m_ServiceCache == null)
                    {
                        ServiceLocator.AddService(new TxpServiceCache());
                        m_ServiceCache = ServiceLocator.GetService<ITxpServiceCache>();
                    }

                }
                return m_ServiceCache;
            }

        }


        /// <summary>
        /// WAN-improved clients are governed by their own switch; all other clients by the
        /// new-download-for-old-clients switch.
        /// </summary>
        private static bool IsReplicationEnabledViaConfiguration(bool isWanImprovedChromeleonClient)
        {
            ISequenceReplicationConfigurationCheck configCheck = new SequenceReplicationConfigurationCheck();

            if (isWanImprovedChromeleonClient)
            {
                return configCheck.IsReplicationEnabledForWanImprovedCmClients;
            }
           
            return configCheck.IsNewDownloadEnabledForOldClients;
        }


        /// <summary>
        /// Synchronizes the rawdata directory 
        /// </summary>
        /// <param name="parameters">the upload parameters</param>
        /// <returns>taskId</returns>
        public string SynchronizeRawData(SyncParams parameters)
        {
            // A new check object is built per call from the controller vault item, so nothing is
            // cached between sync requests.
            var sequenceReplicationSupportCheck = new InstrumentControllerXVaultSequenceReplicationSupportCheck(parameters.ControllerVaultItem);

            var sequenceReplicationSupportCheckIsEnabled = sequenceReplicationSupportCheck.IsEnabled;

            if (sequenceReplicationSupportCheckIsEnabled)
                return
                    ReplicationServiceClient.SynchronizeRawData(new SyncOperationParams(parameters.ControllerVaultItem));

            return SchedulerClient.SynchronizeRawData(parameters); //Don't use replication service
        }

        /// <summary>
        /// Uploads the given local item to the given remote folder.
        /// </summary>
        /// <param name="parameters">the upload parameters</param>
        /// <returns>taskId</returns>
        public virtual string Upload(UploadParams parameters)
        {
            // Same per-call check as SynchronizeRawData.
            var sequenceReplicationSupportCheck = new InstrumentControllerXVaultSequenceReplicationSupportCheck(parameters.ControllerVaultItem);
            
            var sequenceReplicationSupportCheckIsEnabled = sequenceReplicationSupportCheck.IsEnabled;

            if (sequenceReplicationSupportCheckIsEnabled)
            {
                // Can throw InstrumentControllerReplicationServiceException once the item-cache
                // retries are used up.
                var uploadOperationParams = GetUploadOperationParams(parameters);

                // Guid.Empty means the controller vault item is not a redirected copy (no redirect
                // info, or the redirect names a different id). The upload then goes to the
                // scheduler even though replication is enabled.
                if (uploadOperationParams.ControllerVaultItemItemId != Guid.Empty)
                    return ReplicationServiceClient.CreateUpload(uploadOperationParams);
            }

            return SchedulerClient.Upload(parameters); //Don't use replication service
        }

        public virtual TaskStatusResponse GetTaskStatus(string taskIdentifier)
        {
            // An identifier the replication client does not recognize is taken to be a scheduler
            // task.
            var isReplicationServiceUsed = IsReplicationServiceUsed(taskIdentifier);

            if (isReplicationServiceUsed)
            {
                var repositoryGetStatusAssignmentResponse = ReplicationServiceClient.GetOperationStatus(new OperationTaskId(taskIdentifier));

                // Throws InvalidEnumArgumentException for any status outside the five mapped ones.
                var subStatus = GetInstrumentItemSubStatus(repositoryGetStatusAssignmentResponse.OperationStatus);

                return new TaskStatusResponse
                {
                    ErrorMessage =  repositoryGetStatusAssignmentResponse.ErrorMessage,
                    OriginalUrl = repositoryGetStatusAssignmentResponse.OriginalUrl,
                    Progress =  new TaskProgress
                    {
                        Current = repositoryGetStatusAssignmentResponse.Current,   
                        Max = repositoryGetStatusAssignmentResponse.Max
                    },
                     
                    TaskStatus =subStatus,
                    TaskIdentifier = taskIdentifier,
                    XVaultUrl = repositoryGetStatusAssignmentResponse.XVaultUrl,
                    ExtensionData = null
                };
            }

            return SchedulerClient.GetTaskStatus(taskIdentifier);
        }

        public bool RemoveTask(RemoveTaskParams parameters)
        {
            // Same routing as GetTaskStatus.
            var isReplicationServiceUsed = IsReplicationServiceUsed(parameters.TaskIdentifier);

            if (!isReplicationServiceUsed)
                return SchedulerClient.RemoveTask(parameters);

            return ReplicationServiceClient.RemoveOperation(new OperationTaskId(parameters.TaskIdentifier));
        }


        // This one is only interesting for remote job server support (NOT relevant for Replication Service)
        public System.Uri GetServerAddress()
        {
            throw new InvalidOperationException();
        }


        public void ResetAll()
        {
        }



        /// <summary>
        /// Starts the synchronization customized
        /// </summary>
        /// <param name="customizedSyncParameters">the customized sync parameters</param>
        public void SynchronizeCustomized(CustomizedSyncParameters customizedSyncParameters)
        {
            SchedulerClient.SynchronizeCustomized(customizedSyncParameters);
        }
        /// <summary>
        /// Removes a synchronization customized
        /// </summary>
        /// <param name="customizedSyncParameters">the customized sync parameters</param>
        public void RemovedSynchronizeCustomized(CustomizedSyncParameters customizedSyncParameters)
        {
            SchedulerClient.RemovedSynchronizeCustomized(customizedSyncParameters);
        }
        /// <summary>
        /// Gets the status info of a synchronize customized
        /// </summary>
        /// <param name="customizedSyncParameters">the customized sync parameters</param>
        /// <returns>the status</returns>
        public CustomizedSyncStatusInfo GetSynchronizeCustomizedStatus(CustomizedSyncParameters customizedSyncParameters)
        {
            return SchedulerClient.GetSynchronizeCustomizedStatus(customizedSyncParameters);
        }

        /// <summary>
        /// Returns the IDs of active customized stretegies
        /// </summary>
        /// <returns>The active customized stretegies' IDs</returns>
        IEnumerable<CustomizedSyncParameters> IInstrumentsSchedulerClient.GetCustomizedSyncParameters()
        {
            return ((IInstrumentsSchedulerClient)SchedulerClient).GetCustomizedSyncParameters();
        }
 
        bool IInstrumentsSchedulerClient.IsServiceCompletelyStarted()
        {
            return IsServiceCompletelyStarted();
        }

        private bool IsServiceCompletelyStarted()
        {
            return SchedulerClient.IsServiceCompletelyStarted();
        }

        private bool IsReplicationServiceUsed(string taskIdentifier)
        {
            return ReplicationServiceClient.IsValidTaskIdentifier(taskIdentifier);
        }
 
        /// <summary>
        /// Done maps to Done; PreparingXVault and Pending both map to Pending; Aborted and Failed
        /// both map to Failed, so callers cannot tell an aborted operation from a failed one.
        /// </summary>
        private static InstrumentsItemSubStatus GetInstrumentItemSubStatus(OperationStatus operationStatus)
        {
            switch (operationStatus)
            {
                case OperationStatus.Done:
                    return InstrumentsItemSubStatus.Done;

                case OperationStatus.PreparingXVault:
                    return InstrumentsItemSubStatus.Pending;

                case OperationStatus.Pending:
                    return InstrumentsItemSubStatus.Pending;

                case OperationStatus.Aborted:
                    return InstrumentsItemSubStatus.Failed;

                case OperationStatus.Failed:
                    return InstrumentsItemSubStatus.Failed;

                default:
                    throw new InvalidEnumArgumentException(operationStatus.ToString());
            }           
        }


        private static UploadOperationParams GetUploadOperationParams(UploadParams parameters)
        {
            // Both ids start as Guid.Empty and are filled in the loop below. A null RemoteItem is
            // derived inside the loop from the controller item's redirect info.
            var uploadOperationParams = new UploadOperationParams(parameters.ControllerVaultItem, 
                Guid.Empty, 
                parameters.RemoteItem, 
                parameters.InteractiveOperation,
                Guid.Empty);

            /*
                Generally, the method 'IDataItem ItemCache.GetItemFromUri(Uri)' has a timeout when the element isn't available in the ItemCache.
                Therefore the attempt may be repeated if necessary.
                If the ItemCache is reloaded in independent of RSInstrumentDataListener the sequence is still not available.
                
                We try it repeated 3 times -> this should be enough!? 
             */
            var defaultExecutionCount = 3;
            // The count starts at 1 and is tested before it is raised, so three
            // ItemNotFoundExceptions are tolerated and the fourth is rethrown wrapped: 1→2, 2→3,
            // 3→4, then 4 > 3 throws. Attempts follow each other with no delay, and any other
            // exception leaves the loop at once.
            var executionCount = 1;
            // Set true only after every lookup in an attempt succeeds; that ends the loop.
            var repeatOperation = false;

            do
            {
                try
                {

                    if (null == uploadOperationParams.RemoteItem)
                    {
                        // Once resolved, the remote item stays non-null, so later attempts skip
                        // this lookup.
                        uploadOperationParams.RemoteItem = GetOriginalUri(uploadOperationParams.ControllerVaultItem);
                    }

                    // The remote id is resolved first; if it fails, the controller id is not
                    // attempted in that pass.
                    uploadOperationParams.RemoteVaultItemId = GetRemoteVaultItemId(parameters.SchedulerFolderUrl, uploadOperationParams.ControllerVaultItem);
                    uploadOperationParams.ControllerVaultItemItemId = GetControllerVaultItemId(uploadOperationParams.ControllerVaultItem);
                    repeatOperation = true;
                }

                catch (ItemNotFoundException ex)
                {
                    if (executionCount > defaultExecutionCount)
                    {
                        throw new InstrumentControllerReplicationServiceException(ex.Message, ex);
                    }

                    executionCount++;
                }
            }
            while (!repeatOperation);

            return uploadOperationParams;
        }

        /// <summary>
        /// Looks the item up in ItemCache and, on a miss, reloads the scheduler folder recursively
        /// and tries again. A still-missing item throws ItemNotFoundException, which the retry loop
        /// catches. The original item id is returned only when the cached item is the redirected
        /// copy (RedirectedItemId equals its Id); otherwise Guid.Empty.
        /// </summary>
        private static Guid GetRemoteVaultItemId(Uri schedulerFolderUri, Uri controllerVaultItemUri)
        {
            IDataItem dataItem;
            bool itemCouldNotBeLoaded;

            if (!ItemCache.TryGetItem(controllerVaultItemUri, out dataItem))
            {
                itemCouldNotBeLoaded = TryGetItemAfterSchedulerFolderReload(schedulerFolderUri, controllerVaultItemUri, out dataItem);

                if (itemCouldNotBeLoaded)
                    throw new ItemNotFoundException(string.Format(Resources.ReplicationSchedulerClientAccess_GetVaultItemId_Item__0__could_not_be_loaded, controllerVaultItemUri));
            }

            if (null == dataItem)
            {
                return Guid.Empty;
            }

            var redirectInfo = dataItem.RedirectInfo;

            if (null == redirectInfo)
            {
                return Guid.Empty;
            }

            if (redirectInfo.RedirectedItemId != dataItem.Id)
            {
                return Guid.Empty;
            }
            return redirectInfo.OriginalItemId;
        }

        /// <summary>
        /// Returns true when the item could not be loaded, the reverse of the usual Try convention.
        /// With a null folder URI nothing is reloaded and the result is true with dataItem null.
        /// </summary>
        private static bool TryGetItemAfterSchedulerFolderReload(Uri schedulerFolderUri, Uri controllerVaultItemUri, out IDataItem dataItem)
        {
            dataItem = null;
            bool itemCouldNotBeLoaded = true;

            if (null != schedulerFolderUri)
            {
                ItemCache.Reload(schedulerFolderUri, ItemReloadOptions.Recursive);
                if (ItemCache.TryGetItem(controllerVaultItemUri, out dataItem))
                {
                    itemCouldNotBeLoaded = false;
                }
            }
            return itemCouldNotBeLoaded;
        }


        /// <summary>
        /// The cached item must be a sequence carrying redirect info. Every failure is an
        /// ItemNotFoundException, so these failures are retried by the loop as well.
        /// </summary>
        private static Uri GetOriginalUri(Uri controllerVaultItemUri)
        {
            IDataItem dataItem;

            if (!ItemCache.TryGetItem(controllerVaultItemUri, out dataItem))
            {
                throw new ItemNotFoundException(string.Format(Resources.ReplicationSchedulerClientAccess_GetOriginalUri_Sequence__0__could_not_be_loaded, controllerVaultItemUri));
            }

            if (!(dataItem is ISequence))
            {
                throw new ItemNotFoundException(string.Format(Resources.ReplicationSchedulerClientAccess_GetOriginalUri_Item__0__must_be_a_sequence, controllerVaultItemUri));
            }

            var redirectInfo = dataItem.RedirectInfo;
            if (null != redirectInfo)
            {
                return redirectInfo.OriginalUrl;
            }

            throw new ItemNotFoundException(string.Format(Resources.ReplicationSchedulerClientAccess_GetOriginalUri_Ascertaining_original_sequence_URI_of__0__failed, controllerVaultItemUri));
        }


        /// <summary>
        /// Same redirect test as GetRemoteVaultItemId, but it returns the item's own id and has no
        /// folder-reload fallback. A Guid.Empty result sends Upload to the scheduler.
        /// </summary>
        private static Guid GetControllerVaultItemId(Uri controllerVaultItemUri)
        {
            IDataItem dataItem;
            if (!ItemCache.TryGetItem(controllerVaultItemUri, out dataItem))
            {
                throw new ItemNotFoundException(string.Format(Resources.ReplicationSchedulerClientAccess_GetVaultItemId_Item__0__could_not_be_loaded, controllerVaultItemUri));
            }

            if (null == dataItem)
            {
                return Guid.Empty;
            }

            var redirectInfo = dataItem.RedirectInfo;
            if (null == redirectInfo)
            {
                return Guid.Empty;
            }

            if (redirectInfo.RedirectedItemId != dataItem.Id)
            {
                return Guid.Empty;
            }

            return dataItem.Id;
        }

        #region IUnitTestClient Members
        /// <summary>
        /// Forwarded to the scheduler client only.
        /// </summary>
        public bool UnitTest
        {
            get { return SchedulerClient.UnitTest; }
            set { SchedulerClient.UnitTest = value; }
        }

        public string CleanupXVault()
        {
            throw new NotSupportedException();
        }
        #endregion

        public void CancelTask(CancelTaskParams cancelTaskParams)
        {
            // Same routing as GetTaskStatus: recognized identifiers are cancelled by the
            // replication service, all others by the scheduler.
            if (IsReplicationServiceUsed(cancelTaskParams.TaskIdentifier))
            {
                ReplicationServiceClient.CancelOperation(new OperationTaskId(cancelTaskParams.TaskIdentifier));
            }
            else
            {
                SchedulerClient.CancelTask(cancelTaskParams);
            }
        }
    
        // Diagnostic tasks are kept by the scheduler alone.
        public DiagnosticTaskResponse SetScheduledDiagnosticTask(DiagnosticTaskInfo taskInfo)
        {
            return SchedulerClient.SetScheduledDiagnosticTask(taskInfo);
        }

        public DiagnosticTaskResponse GetScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            return SchedulerClient.GetScheduledDiagnosticTasks(taskIdentifier);
        }

        public DiagnosticTaskResponse RemoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            return SchedulerClient.RemoveScheduledDiagnosticTasks(taskIdentifier);
        }

        public DiagnosticTaskResponse MoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier sourceTaskIdentifier, DiagnosticTaskIdentifier targetTaskIdentifier)
        {
            return SchedulerClient.MoveScheduledDiagnosticTasks(sourceTaskIdentifier, targetTaskIdentifier);
        }
    }
}
