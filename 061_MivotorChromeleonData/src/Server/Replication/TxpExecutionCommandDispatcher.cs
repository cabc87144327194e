/*
 * Turns one incoming replication command and its raw payload into a TxpExecutionServiceResult.
 * Execute picks a private handler by the command's runtime type. Each handler checks the payload
 * for null, deserializes it with SerializationHelper, calls one method on the shared
 * ITxpExecutionFacade, logs the outcome and wraps the facade's answer in a command-specific result
 * header. Transaction packages that are to be executed go through RecreateTxp, which times their
 * deserialization and rethrows any failure. All state is static and read-only, so every call
 * shares the same logger and facade lookup.
 */
using System.Diagnostics;
using System.IO;
using log4net;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    /// <summary>
    /// Stateless static dispatcher with no instance members. Every public path starts at Execute,
    /// and each handler builds and returns its own fresh result object.
    /// </summary>
    internal sealed class TxpExecutionCommandDispatcher
    {
        /// <summary>
        /// One logger for the whole dispatcher. Handler failures are logged at Warn level, and most
        /// other traffic is logged at Debug level only.
        /// </summary>
        static readonly ILog s_Log = LogManager.GetLogger(typeof(TxpExecutionCommandDispatcher));

        /// <summary>
        /// Resolved once, when the type is first used. If the service locator has no registration
        /// at that moment, the field stays null for the life of the process, and the Facade
        /// property then falls back to a lookup on every access.
        /// </summary>
        static readonly ITxpExecutionFacade s_Facade = Mivotor.Chromeleon.Common.ServiceLocator.GetService<ITxpExecutionFacade>();

        /// <summary>
        /// Gives handlers the facade: the cached instance when one was resolved at startup,
        /// otherwise a new lookup each time, which throws if nothing is registered. The handlers
        /// never touch s_Facade directly.
        /// </summary>
        static ITxpExecutionFacade Facade
        {
            get
            {
                if (null != s_Facade)
                {
                    // Logs the instance id on every access, so each handler's facade call leaves
                    // one Debug entry showing which instance served it.
                    s_Log.DebugFormat("Accessing instance {0}", s_Facade.InstanceId);
                    return s_Facade;
                }
                else
                {
                    // The result of this lookup is not stored back, because s_Facade is readonly.
                    // Each later access repeats the lookup until a fresh process resolves the
                    // field.
                    ITxpExecutionFacade facade = Mivotor.Chromeleon.Common.ServiceLocator.GetService<ITxpExecutionFacade>();
                    if (null == facade)
                    {
                        // A missing service is a configuration error, so it surfaces as an
                        // exception rather than as a fault in the result.
                        throw new System.InvalidOperationException("Service for " + typeof(ITxpExecutionFacade) + " MUST BE provided by the Service Locator.");
                    }
                    else
                    {
                        return facade;
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for one received command. The header selects the handler, and bytesReceived
        /// is that command's serialized payload, which may be null. A null header returns a default
        /// result without calling any handler. An unknown header type throws instead of producing a
        /// fault result.
        /// </summary>
        internal static TxpExecutionServiceResult Execute(CommandHeaderBase currentCommandHeader, byte[] bytesReceived)
        {
            // Returned only when currentCommandHeader is null. Every matched command returns the
            // result built by its own handler.
            var result = new TxpExecutionServiceResult();

            if (currentCommandHeader != null)
            {
                // The tests run in order and the first successful cast wins. Because an as-cast
                // also succeeds for derived types, a command that subclasses another listed
                // command must be tested before its base.
                var transmitTxpCommand = currentCommandHeader as TransmitTxpCommand;
                if (transmitTxpCommand != null)
                    return ExecuteTxpCommand(transmitTxpCommand, bytesReceived);

                var downloadTxpCommand = currentCommandHeader as DownloadTxpCommand;
                if (downloadTxpCommand != null)
                    return ExecuteDownloadTxp(downloadTxpCommand, bytesReceived);

                var getServerInfoCommand = currentCommandHeader as GetServerInfoCommand;
                if (getServerInfoCommand != null)
                    return ExecuteGetServerInfo(getServerInfoCommand);

                var getDataVaultPropertiesCommand = currentCommandHeader as GetDataVaultPropertiesCommand;
                // Only the payload is passed on, so this handler always deserializes with the
                // chunk flag set to true, whatever the header carries.
                if (getDataVaultPropertiesCommand != null)
                    return ExecuteGetDataVaultProperties(bytesReceived);

                var removeRedirectInfoCommand = currentCommandHeader as RemoveRedirectInfoCommand;
                if (removeRedirectInfoCommand != null)
                    return ExecuteRemoveRedirectInfo(removeRedirectInfoCommand, bytesReceived);
                
                var setRedirectInfoCommand = currentCommandHeader as SetRedirectInfoCommand;
                if (setRedirectInfoCommand != null)
                    return ExecuteSetRedirectInfo(setRedirectInfoCommand, bytesReceived);
                
                var getLastUploadedTxpCommand = currentCommandHeader as GetLastUploadedTxpCommand;
                if (getLastUploadedTxpCommand != null)
                    return ExecuteGetLastUploadedTxp(bytesReceived);

                var getUploadedTxpCommand = currentCommandHeader as GetUploadedTxpCommand;
                if (getUploadedTxpCommand != null)
                    return ExecuteUploadedTxp(bytesReceived);

                var waitForTxpExecutionCommand = currentCommandHeader as WaitForTxpExecutionCommand;
                if (waitForTxpExecutionCommand != null)
                    return WaitForTxpExecution(bytesReceived);

                var replicationCommand = currentCommandHeader as ReplicateCommand;
                // Replication and the other handlers that take only bytesReceived also read their
                // payload with the chunk flag fixed to true.
                if (replicationCommand != null)
                    return ReplicateTransactionPackages(bytesReceived);

                var saveTxpCommand = currentCommandHeader as SaveTxpCommand;
                if (saveTxpCommand != null)
                    return SaveTransactionPackage(bytesReceived);

                var cleanupTempDataCommand = currentCommandHeader as CleanUpTempDataCommand;
                if (cleanupTempDataCommand != null)
                    return ExecuteCleanupTempData(cleanupTempDataCommand, bytesReceived);

                var isAlreadyUploadingCommand = currentCommandHeader as IsAlreadyUploadingCommand;
                if (isAlreadyUploadingCommand != null)
                    return ExecuteIsAlreadyUploading(isAlreadyUploadingCommand, bytesReceived);

                var getDownloadOperationIdCommand = currentCommandHeader as GetDownloadOperationIdCommand;
                // GetDownloadOperationIdCommand and the other operation-id commands start
                // background work through the facade and return an OperationTaskId. Later status,
                // validation, removal and cancel commands refer to that id.
                if (getDownloadOperationIdCommand != null)
                    return ExecuteTriggerDownload(getDownloadOperationIdCommand, bytesReceived);

                var getSyncOperationIdCommand = currentCommandHeader as GetSyncOperationIdCommand;
                if (getSyncOperationIdCommand != null)
                    return ExecuteTriggerSync(getSyncOperationIdCommand, bytesReceived);

                var getUploadOperationIdCommand = currentCommandHeader as GetUploadOperationIdCommand;
                if (getUploadOperationIdCommand != null)
                    return ExecuteTriggerUpload(getUploadOperationIdCommand, bytesReceived);

                var getOperationStatusCommand = currentCommandHeader as GetOperationStatusCommand;
                if (getOperationStatusCommand != null)
                    return ExecuteGetStatus(getOperationStatusCommand, bytesReceived);

                var isValidTaskIdentifierCommand = currentCommandHeader as IsValidTaskIdentifierCommand;
                if (isValidTaskIdentifierCommand != null)
                    return ExecuteIsValidTaskIdentifier(isValidTaskIdentifierCommand, bytesReceived);

                var removeOperationCommand = currentCommandHeader as RemoveOperationCommand;
                if (removeOperationCommand != null)
                    return ExecuteTriggerRemoveTask(removeOperationCommand, bytesReceived);

                var cancelOperationCommand = currentCommandHeader as CancelOperationCommand;
                if (cancelOperationCommand != null)
                    return ExecuteCancelOperationCommand(cancelOperationCommand, bytesReceived);

                // Reached only when no test matched, for example a newly added CommandHeaderBase
                // subclass that has no branch here yet.
                throw new System.NotImplementedException($"Command of type {currentCommandHeader.GetType()} is not implemented.");
            }

            return result;
        }

        #region Command Execution Implementation

        /// <summary>
        /// Executes a transmitted transaction package. With no payload it returns an error result
        /// with code 5. Otherwise it rebuilds the package, runs it through Facade.Execute and maps
        /// the outcome: a failure becomes a fault carrying the facade's message and code, and a
        /// success carries the SaveResult and, if present, the remote database transaction id.
        /// </summary>
        static TxpExecutionServiceResult ExecuteTxpCommand(TransmitTxpCommand txpCommand, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot execute transaction package, because of missing transaction package data." ,5), null);
            }
            else
            {
                // RecreateTxp rethrows any deserialization exception, so only a null package
                // reaches the else branch below.
                var txp = RecreateTxp(txpCommand, bytesReceived);
                if (txp != null)
                {
                    s_Log.DebugFormat("[{0}] executing txp", txp.TransactionId);
                    // Both success and failure are decided by the facade. This method only
                    // translates TxpExecutionResult into the service result.
                    TxpExecutionResult txpResult = Facade.Execute(txp);
                    if (!txpResult.Success)
                    {
                        // The facade's own FaultErrorCode is passed through here, so the caller
                        // sees the code from the execution engine rather than the fixed 5 used for
                        // a missing payload.
                        result.SetToError(new TxpExecutionServiceFault(txpResult.ErrorMessage, txpResult.FaultErrorCode), null);
                    }
                    else
                    {
                        // A success without a SaveResult breaks the facade's contract. It is
                        // thrown rather than reported as a fault, so the caller never receives a
                        // "done" result with no save data.
                        if (txpResult.SaveResult == null)
                            throw new System.InvalidOperationException("There is no valid Save Result, although the database transaction has been executed.");

                        // The id is sent as a string and only when one exists; otherwise
                        // RemoteDatabaseTransactionIdAsString keeps its default value.
                        if (txpResult.DatabaseTransactionInstanceId != null)
                            result.RemoteDatabaseTransactionIdAsString = txpResult.DatabaseTransactionInstanceId.ToString();
                        result.SaveResult = txpResult.SaveResult;
                        // No result header is attached. The data the caller needs travels in
                        // SaveResult, which was set just above.
                        result.SetToDone(null);
                    }
                    s_Log.DebugFormat("[{0}] executed txp, returning success = '{1}'", txp.TransactionId, txpResult.Success);
                }
                else
                    throw new System.NullReferenceException("Transaction Log Record must be not NULL.");
            }
            return result;
        }

        /// <summary>
        /// Replicates a batch of transaction packages described by ReplicateCommandData. The
        /// facade's ExtendedReplicateResult decides success. Its ReplicateResult is attached as the
        /// header on both paths, so the caller gets per-replication details even on error.
        /// </summary>
        static TxpExecutionServiceResult ReplicateTransactionPackages(byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();
            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot replicate transaction packages, because of missing ReplicationCommandData."
                                     , 5), null);
            }
            else
            {
                // Always reads with the chunk flag true, because this handler does not receive the
                // command header.
                ReplicateCommandData replicationCommandData = SerializationHelper.ReadFromStream<ReplicateCommandData>(new MemoryStream(bytesReceived),true);
                
                // Text used only in the log lines below. For example, ItemId 42 with three
                // packages gives "Command Item Id [42] Count: 3", and a null package list gives
                // "Count: NULL packages".
                string logBegin = "NULL command data.";
                
                if (null != replicationCommandData)
                {
                    string packageCount = null == replicationCommandData.ReplicationPackages ? "NULL packages" : $"{replicationCommandData.ReplicationPackages.Count}";
                    logBegin = $"Command Item Id [{replicationCommandData.ItemId}] Count: {packageCount}";
                }

                s_Log.DebugFormat("Executing ReplicateTransactionPackages");
                // Deserialized data is passed on even when it is null. Handling a null request is
                // left to the facade.
                ExtendedReplicateResult executionResult = Facade.ReplicateTransactionPackages(replicationCommandData);

                if (!executionResult.ReplicateResult.Successful)
                {
                    s_Log.WarnFormat("Executed ReplicateTransactionPackages, returning {0} - {1}", logBegin, executionResult.ReplicateResult.Successful);
                    // The facade supplies the fault object itself, so its message and code come
                    // straight from replication.
                    result.SetToError(executionResult.ServiceFault, executionResult.ReplicateResult);
                }
                else
                {
                    s_Log.DebugFormat("Executed ReplicateTransactionPackages, returning {0} - {1}", logBegin, executionResult.ReplicateResult.Successful);
                    result.SetToDone(executionResult.ReplicateResult);
                }
            }
            return result;
        }

        /// <summary>
        /// Saves one transaction package described by SaveTxpCommandData. Unlike the other handlers
        /// it never calls SetToError for a facade failure. The SaveTxpResult becomes the final
        /// header either way, and its Successful flag tells the caller the outcome.
        /// </summary>
        static TxpExecutionServiceResult SaveTransactionPackage(byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();
            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot save transaction packages, because of missing SaveTxpCommandData."
                                     , 5), null);
            }
            else
            {
                SaveTxpCommandData saveTxpCommandData = SerializationHelper.ReadFromStream<SaveTxpCommandData>(new MemoryStream(bytesReceived),true);

                // Built for logging only. For ItemId 7 with no package it yields "Command Item Id
                // [7] Transaction ID:NULL package"; with a package, the transaction id follows the
                // colon directly, with no space.
                string logBegin = (null == saveTxpCommandData) ? "NULL command data" :
                                    (string.Format("Command Item Id [{0}] Transaction ID:" , saveTxpCommandData.ItemId) + (saveTxpCommandData.Package != null ? saveTxpCommandData.Package.TransactionId.ToString() : "NULL package"));

                s_Log.DebugFormat("Executing SaveTransactionPackage");
                SaveTxpResult executionResult = Facade.SaveTransactionPackage(saveTxpCommandData);

                // Success or failure only changes the log level here (Warn or Debug). The result
                // is filled the same way below.
                if (!executionResult.Successful)
                {
                    s_Log.WarnFormat("Executed SaveTransactionPackage, returning {0} - {1}", logBegin, executionResult.Successful);
                }
                else
                {
                    s_Log.DebugFormat("Executed SaveTransactionPackage, returning {0} - {1}", logBegin, executionResult.Successful);
                }

                result.SetFinalResultHeader(executionResult);
            }
            return result;
        }

        /// <summary>
        /// Blocks for as long as the facade's WaitForTxpExecution takes and reports its
        /// WaitForResultState. Only Succeeded counts as success. Every other state becomes an error
        /// with code 1, and the wait result is still attached so the caller can inspect State and
        /// ErrorMessage.
        /// </summary>
        static TxpExecutionServiceResult WaitForTxpExecution(byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                // This handler reports a missing payload with code 1, while the other handlers use
                // 5 for the same case.
                result.SetToError(new TxpExecutionServiceFault("Cannot wait for txp execution, because of missing WaitForTxpExecutionCommandData.", 1), null);
            }
            else
            {
                var commandData = SerializationHelper.ReadFromStream<WaitForTxpExecutionCommandData>(new MemoryStream(bytesReceived),true);

                s_Log.DebugFormat("Executiong WaitForTxpExecutionCommand");
                var waitForTxpExecutionResult = Facade.WaitForTxpExecution(commandData);

                s_Log.DebugFormat("Executed WaitForTxpExecutionCommand, returning {0}", waitForTxpExecutionResult);

                // States other than Succeeded, whatever they are, take this branch.
                if (waitForTxpExecutionResult.State != WaitForResultState.Succeeded)
                {
                    result.SetToError(new TxpExecutionServiceFault(waitForTxpExecutionResult.ErrorMessage, 1), waitForTxpExecutionResult);
                }
                else
                {
                    result.SetFinalResultHeader(waitForTxpExecutionResult);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Same flow as ExecuteTxpCommand. The differences are that a failure becomes a fault built
        /// from the message alone, that no remote database transaction id is copied, and that a
        /// missing SaveResult on success is not checked, so SaveResult may be null.
        /// </summary>
        static TxpExecutionServiceResult ExecuteDownloadTxp(DownloadTxpCommand downloadTxpCommand, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot execute download txp, because of missing transaction package data."
                                     , 5), null);
            }
            else
            {
                var txp = RecreateTxp(downloadTxpCommand, bytesReceived);
                if (txp != null)
                {
                    s_Log.DebugFormat("[{0}] passing download txp to download engine", txp.TransactionId);
                    TxpExecutionResult txpResult = Facade.Execute(txp);
                    if (!txpResult.Success)
                    {
                        // This fault is built without the facade's FaultErrorCode, so that code is
                        // not passed on from this handler.
                        result.SetToError( new TxpExecutionServiceFault(txpResult.ErrorMessage), null);
                    }
                    else
                    { 
                        result.SaveResult = txpResult.SaveResult;
                        result.SetToDone(null);
                    }
                    s_Log.DebugFormat("[{0}] passed download txp to download engine, Returning {1}", txp.TransactionId, txpResult.Success);
                }
                else
                    throw new System.NullReferenceException("Transaction Log Record must be not NULL.");
            }
            return result;
        }

        /// <summary>
        /// Returns the status of a previously started operation. The payload is an OperationTaskId,
        /// read with the header's chunk flag. The reply echoes that flag so both directions use the
        /// same serialization form.
        /// </summary>
        static TxpExecutionServiceResult ExecuteGetStatus(GetOperationStatusCommand getOperationStatusCommand, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot retrieve task status, because of missing OperationTaskId data."
                                     , 5), null);
            }
            else
            {
                // The command's own chunk flag decides the read mode here, unlike the handlers
                // that hard-code true.
                var taskIdentifier = SerializationHelper.ReadFromStream<OperationTaskId>(new MemoryStream(bytesReceived), getOperationStatusCommand.IsUsingBinarySerializedChunks);

                s_Log.DebugFormat("Instrument Controller Communication: GetOperationStatusCommand, getting status of '{0}'", taskIdentifier);

                OperationStatusResponse operationStatus = Facade.GetOperationStatus(taskIdentifier);

                // A null status is logged as "[no status]" and is still wrapped in the result
                // below, so the caller must handle a result without status.
                s_Log.DebugFormat("Instrument Controller Communication: GetOperationStatusCommand, returning {0}" , (operationStatus!=null)? $"{operationStatus.TaskIdentifier} Status:{operationStatus.OperationStatus} Error Message: {operationStatus.ErrorMessage}":"[no status]");

                var commandResult = new GetOperationStatusResult(operationStatus)
                {
                    IsUsingBinarySerializedChunks = getOperationStatusCommand.IsUsingBinarySerializedChunks
                };
                result.SetFinalResultHeader(commandResult);
            }

            return result;
        }
        
        /// <summary>
        /// Checks a task identifier that arrives as a plain serialized string, not as an
        /// OperationTaskId. The facade's boolean answer is returned in IsValidTaskIdentifierResult.
        /// </summary>
        static TxpExecutionServiceResult ExecuteIsValidTaskIdentifier(IsValidTaskIdentifierCommand isValidTaskIdentifierCommand, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();
            
            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot verify task identifier, because of missing task identifier."
                                     , 5), null);
            }
            else
            {
                var taskIdentifier = SerializationHelper.ReadFromStream<string>(new MemoryStream(bytesReceived), isValidTaskIdentifierCommand.IsUsingBinarySerializedChunks);

                bool isValid = Facade.IsValidTaskIdentifier(taskIdentifier);

                s_Log.DebugFormat("Instrument Controller Communication: IsValidTaskIdentifierCommand, returning {0}", isValid);

                var commandResult = new IsValidTaskIdentifierResult(isValid)
                {
                    IsUsingBinarySerializedChunks = isValidTaskIdentifierCommand.IsUsingBinarySerializedChunks
                };
                result.SetFinalResultHeader(commandResult);
            }
            
            return result;
        }

        /// <summary>
        /// Starts an upload through FinalUploadRequest and returns the OperationTaskId the facade
        /// assigns. That id is what later status, remove and cancel commands must send back.
        /// </summary>
        static TxpExecutionServiceResult ExecuteTriggerUpload(GetUploadOperationIdCommand getUploadOperationId, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot trigger upload, because of missingUploadOperationParams data.", 5), null);
            }
            else
            {
                var params_ = SerializationHelper.ReadFromStream<UploadOperationParams>(new MemoryStream(bytesReceived), getUploadOperationId.IsUsingBinarySerializedChunks);
                
                OperationTaskId taskIdentifier = Facade.FinalUploadRequest(params_);

                s_Log.DebugFormat("Instrument Controller Communication: GetUploadOperationIdCommand, returning {0}" , taskIdentifier);
                
                // Whatever the facade returned, including null, goes into the reply unchanged. No
                // fault is raised for a missing id.
                var commandResult = new GetUploadOperationIdResult
                {
                    OperationTaskId = taskIdentifier,
                    IsUsingBinarySerializedChunks = getUploadOperationId.IsUsingBinarySerializedChunks
                };

                result.SetFinalResultHeader(commandResult);
            }
            return result;
        }

        /// <summary>
        /// Download counterpart of ExecuteTriggerUpload. DownloadOperationParams go to
        /// DownloadRequestOfInstrumentController, and the returned task id is echoed with the
        /// header's chunk flag.
        /// </summary>
        static TxpExecutionServiceResult ExecuteTriggerDownload(GetDownloadOperationIdCommand getDownloadOperationId, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Instrument Controller Communication: Cannot trigger download, because of missing DownloadOperationParams data.", 5), null);
            }
            else
            {
                var params_ = SerializationHelper.ReadFromStream<DownloadOperationParams>(new MemoryStream(bytesReceived), getDownloadOperationId.IsUsingBinarySerializedChunks);
                
                OperationTaskId taskIdentifier = Facade.DownloadRequestOfInstrumentController(params_);

                s_Log.DebugFormat("Instrument Controller Communication: GetDownloadOperationIdCommand, returning {0}", taskIdentifier);
                
                var commandResult = new GetDownloadOperationIdResult
                {
                    OperationTaskId = taskIdentifier,
                    IsUsingBinarySerializedChunks = getDownloadOperationId.IsUsingBinarySerializedChunks
                };

                result.SetFinalResultHeader(commandResult);
            }
            return result;
        }

        /// <summary>
        /// Sync counterpart of the upload and download triggers. SyncOperationParams go to
        /// SyncRequestOfInstrumentController, and the task id comes back in
        /// GetSyncOperationIdResult.
        /// </summary>
        static TxpExecutionServiceResult ExecuteTriggerSync(GetSyncOperationIdCommand getSyncOperationId, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Instrument Controller Communication: Cannot trigger sync, because of missing SyncOperationParams data.", 5), null);
            }
            else
            {
                var params_ = SerializationHelper.ReadFromStream<SyncOperationParams>(new MemoryStream(bytesReceived), getSyncOperationId.IsUsingBinarySerializedChunks);

                OperationTaskId taskIdentifier = Facade.SyncRequestOfInstrumentController(params_);
                
                s_Log.DebugFormat("Instrument Controller Communication: GetSyncOperationIdCommand, returning {0}", taskIdentifier);

                var commandResult = new GetSyncOperationIdResult
                {
                    OperationTaskId = taskIdentifier,
                    IsUsingBinarySerializedChunks = getSyncOperationId.IsUsingBinarySerializedChunks
                };

                result.SetFinalResultHeader(commandResult);
            }
            return result;
        }

        /// <summary>
        /// Removes a finished or unwanted operation by its OperationTaskId. The facade's boolean
        /// answer is returned as Removed.
        /// </summary>
        static TxpExecutionServiceResult ExecuteTriggerRemoveTask(RemoveOperationCommand removeOperation, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Instrument Controller Communication: Cannot remove task, because of missing OperationTaskId data.", 5), null);
            }
            else
            {
                var params_ = SerializationHelper.ReadFromStream<OperationTaskId>(new MemoryStream(bytesReceived), removeOperation.IsUsingBinarySerializedChunks);

                // CleanupOperation is the facade call behind the RemoveOperationCommand name;
                // there is no separate remove method here.
                bool removed = Facade.CleanupOperation(params_);

                s_Log.DebugFormat("Instrument Controller Communication: RemoveOperationCommand {0}, returning {1}", params_, removed);
                
                var commandResult = new RemoveOperationResult()
                {
                    Removed = removed,
                    IsUsingBinarySerializedChunks = removeOperation.IsUsingBinarySerializedChunks
                };

                result.SetFinalResultHeader(commandResult);
            }
            return result;
        }

        /// <summary>
        /// Asks the facade to cancel the operation named by the OperationTaskId payload and logs
        /// the facade's answer next to the task id.
        /// </summary>
        static TxpExecutionServiceResult ExecuteCancelOperationCommand(CancelOperationCommand cancelOperationCommand, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Instrument Controller Communication: Cannot cancel operation, because of missing OperationTaskId data.", 5), null);
            }
            else
            {
                var params_ = SerializationHelper.ReadFromStream<OperationTaskId>(new MemoryStream(bytesReceived), cancelOperationCommand.IsUsingBinarySerializedChunks);

                bool isSuccessfulCanceled = Facade.CancelOperation(params_);

                s_Log.DebugFormat("Instrument Controller Communication: CancelOperationCommand {0}, returning {1}", params_, isSuccessfulCanceled);
                
                var commandResult = new CancelOperationResult()
                {
                    IsUsingBinarySerializedChunks = cancelOperationCommand.IsUsingBinarySerializedChunks
                };

                result.SetFinalResultHeader(commandResult);
            }
            return result;
        }

        /// <summary>
        /// Needs no payload, so it has no null-bytes branch. It always calls the facade and returns
        /// the replication server info with the header's chunk flag.
        /// </summary>
        static TxpExecutionServiceResult ExecuteGetServerInfo(GetServerInfoCommand getServerInfoCommand)
        {
            var result = new TxpExecutionServiceResult();

            s_Log.DebugFormat("GetServerInfoCommand executing.");

            ReplicationServerInfo serverInfo = Facade.GetReplicationServerInfo();

            s_Log.DebugFormat("GetServerInfoCommand, returning {0}", serverInfo);
            
            var commandResult = new GetServerInfoResult
            {
                IsUsingBinarySerializedChunks = getServerInfoCommand.IsUsingBinarySerializedChunks,
                ReplicationServerInfo = serverInfo
            };
            result.SetFinalResultHeader(commandResult);
            
            return result;
        }

        /// <summary>
        /// Removes the redirect information for a TxpItemId and returns the facade's answer as
        /// Removed. Unlike the operation handlers, it finishes with SetToDone instead of
        /// SetFinalResultHeader.
        /// </summary>
        static TxpExecutionServiceResult ExecuteRemoveRedirectInfo(RemoveRedirectInfoCommand removeRedirectInfoCommand, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot remove redirection, because of missing TxpItemId data."
                                     , 5), null);
            }
            else
            {
                var txpItemId = SerializationHelper.ReadFromStream<TxpItemId>(new MemoryStream(bytesReceived), removeRedirectInfoCommand.IsUsingBinarySerializedChunks);

                // Reads txpItemId without a null check, so a payload that deserializes to null
                // fails here with an exception.
                s_Log.DebugFormat("[{0}] removing redirect info ", txpItemId.RedirectedItemUrl);
                bool removed = Facade.RemoveRedirectInfo(txpItemId);
                s_Log.DebugFormat("[{0}] removed redirect info, returning success = '{1}'", txpItemId.RedirectedItemUrl, removed);
                
                var replyResult = new RemoveRedirectInfoResult
                {
                    IsUsingBinarySerializedChunks = removeRedirectInfoCommand.IsUsingBinarySerializedChunks,
                    Removed = removed
                };

                result.SetToDone(replyResult);
            }
            return result;
        }

        /// <summary>
        /// Sets redirect information from a full TransactionPackage. The package is deserialized
        /// directly rather than through RecreateTxp, so there is no timing log and no extra
        /// diagnostics on failure. The facade's answer comes back as Success.
        /// </summary>
        static TxpExecutionServiceResult ExecuteSetRedirectInfo(SetRedirectInfoCommand setRedirectInfoCommand, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();
            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Redirect info cannot be set, because of missing transaction package data."
                                     , 5), null);
            }
            else
            {
                var txp = SerializationHelper.ReadFromStream<TransactionPackage>(new MemoryStream(bytesReceived), setRedirectInfoCommand.IsUsingBinarySerializedChunks);
                
                s_Log.DebugFormat("[{0}] set redirect info ", txp.SequenceUri);
                bool isSuccessful = Facade.SetRedirectInfo(txp);
                s_Log.DebugFormat("[{0}] set redirect info, returning success = '{1}'", txp.SequenceUri, isSuccessful);

                var replyResult = new SetRedirectInfoResult
                {
                    IsUsingBinarySerializedChunks = setRedirectInfoCommand.IsUsingBinarySerializedChunks,
                    Success = isSuccessful
                };

                result.SetToDone(replyResult);
            }
            return result;
        }

        /// <summary>
        /// Asks the facade to clean up temporary data for a TxpItemId and returns a
        /// CleanUpTempDataResult that carries the header's chunk flag.
        /// </summary>
        static TxpExecutionServiceResult ExecuteCleanupTempData(CleanUpTempDataCommand cleanupTempDataCommand, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();
            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Temp data cannot be removed, because of missing TxpItemId."
                                     , 5), null);
            }
            else
            {
                var txpItemId = SerializationHelper.ReadFromStream<TxpItemId>(new MemoryStream(bytesReceived), cleanupTempDataCommand.IsUsingBinarySerializedChunks);

                s_Log.DebugFormat("[{0}] cleaning temp data of ", txpItemId.XVaultItemUrl);
                bool success = Facade.CleanupTempData(txpItemId);
                s_Log.DebugFormat("[{0}] cleaned temp data, returning success = '{1}'", txpItemId.XVaultItemUrl, success);

                var replyResult = new CleanUpTempDataResult
                {
                    IsUsingBinarySerializedChunks = cleanupTempDataCommand.IsUsingBinarySerializedChunks
                };

                result.SetToDone(replyResult);
            }
            return result;
        }

        /// <summary>
        /// Asks whether an upload is already running for a TxpItemId. The facade's boolean answer
        /// goes back as UploadInProgress.
        /// </summary>
        static TxpExecutionServiceResult ExecuteIsAlreadyUploading(IsAlreadyUploadingCommand isAlreadyUploadingCommand, byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();
            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Temp data cannot be removed, because of missing TxpItemId."
                    , 5), null);
            }
            else
            {
                var txpItemId = SerializationHelper.ReadFromStream<TxpItemId>(new MemoryStream(bytesReceived), isAlreadyUploadingCommand.IsUsingBinarySerializedChunks);

                s_Log.DebugFormat("[{0}] cleaning temp data of ", txpItemId.XVaultItemUrl);
                bool success = Facade.IsAlreadyUploading(txpItemId);
                s_Log.DebugFormat("[{0}] cleaned temp data, returning success = '{1}'", txpItemId.XVaultItemUrl, success);

                var replyResult = new IsAlreadyUploadingResult
                {
                    IsUsingBinarySerializedChunks = isAlreadyUploadingCommand.IsUsingBinarySerializedChunks,
                    UploadInProgress = success
                };

                result.SetToDone(replyResult);
            }
            return result;

        }

        /// <summary>
        /// Looks up the properties of one data vault. The payload is a serialized System.Uri,
        /// always read with the chunk flag true, and the facade's DataVaultProperties, which may be
        /// null, go back unchanged.
        /// </summary>
        static TxpExecutionServiceResult ExecuteGetDataVaultProperties(byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();

            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot retrieve data vault properties, because of missing data vault URL."
                                     , 5), null);
            }
            else
            {
                var dataVaultUri = SerializationHelper.ReadFromStream<System.Uri>(new MemoryStream(bytesReceived),true);

                s_Log.DebugFormat("Executing DataVault PropertiesCommand for data vault URI '{0}'; ", dataVaultUri);

                DataVaultProperties serverInfo = Facade.GetDataVaultProperties(dataVaultUri);

                s_Log.DebugFormat("Executed GetDataVaultPropertiesCommand, returning {0}", serverInfo);

                var commandResult = new GetDataVaultPropertiesResult()
                {
                    Properties = serverInfo
                };

                result.SetFinalResultHeader(commandResult);
            }

            return result;
        }
        
        /// <summary>
        /// Lists the transactions already uploaded for the TxpItemId in GetUploadedTxpCommandData.
        /// The facade's list is copied into the result's own UploadedTxp collection with AddRange.
        /// </summary>
        static TxpExecutionServiceResult ExecuteUploadedTxp(byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();
            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot upload txp, because of missing GetUploadedTxpCommandData.", 5), null);
            }
            else
            {
                var getUploadedTxpCommandData = SerializationHelper.ReadFromStream<GetUploadedTxpCommandData>(new MemoryStream(bytesReceived),true);
                
                s_Log.DebugFormat("Executing GetUploadedTxpCommand for: '{0}'" , getUploadedTxpCommandData.TxpItemId);
                var uploadedTxpList = Facade.GetUploadedTxp(getUploadedTxpCommandData.TxpItemId);
                // Reading Count here expects GetUploadedTxp to return a list, not null. An empty
                // list simply returns a result with no entries.
                s_Log.DebugFormat("Executed GetUploadedTxpCommand for: '{0}', returning {1} transaction ids" , getUploadedTxpCommandData.TxpItemId, uploadedTxpList.Count);
                var commandResult = new GetUploadedTxpResult();
                commandResult.UploadedTxp.AddRange(uploadedTxpList);

                result.SetToDone(commandResult);
            }
            return result;
        }
        
        /// <summary>
        /// Returns the last uploaded transaction for a TxpItemId as reported by the facade, read
        /// from a GetLastUploadedTxpCommandData payload with the chunk flag true.
        /// </summary>
        static TxpExecutionServiceResult ExecuteGetLastUploadedTxp(byte[] bytesReceived)
        {
            var result = new TxpExecutionServiceResult();
            if (bytesReceived == null)
            {
                result.SetToError(new TxpExecutionServiceFault("Cannot retrieve last uploaded txp, because of missing GetLastUploadedTxpCommandData.", 5), null);
            }
            else
            {
                var getLastUploadedTxpCommandData = SerializationHelper.ReadFromStream<GetLastUploadedTxpCommandData>(new MemoryStream(bytesReceived),true);
                s_Log.DebugFormat("Executing GetLastUploadedTxpCommand  for: '{0}'" , getLastUploadedTxpCommandData.TxpItemId);
                var lastUploadedTxp = Facade.GetLastUploadedTxp(getLastUploadedTxpCommandData.TxpItemId);
                s_Log.DebugFormat("Executed GetLastUploadedTxpCommand, returning {0}", lastUploadedTxp);
                var commandResult = new GetLastUploadedTxpResult
                {
                    LastUploadedTxp = lastUploadedTxp
                };

                result.SetFinalResultHeader(commandResult);
            }
            return result;
        }

        /// <summary>
        /// Deserializes the payload into a TransactionPackage using the command's chunk flag and
        /// logs how long that took. A null package is returned as is, and the caller decides what
        /// to do with it. Any exception is logged with extra context and rethrown.
        /// </summary>
        static TransactionPackage RecreateTxp(CommandHeaderBase txpCommand, byte[] bytesReceived)
        {
            TransactionPackage sentTxp;
            var stopWatch = new Stopwatch();
            try
            {
                s_Log.DebugFormat("Recreating txp");
                stopWatch.Start();
                // The using block closes the stream before the stopwatch stops. Disposing a
                // MemoryStream is cheap, so the timing covers deserialization only.
                using (var memoryStream = new MemoryStream(bytesReceived))
                {
                    sentTxp = SerializationHelper.ReadFromStream<TransactionPackage>(memoryStream, txpCommand.IsUsingBinarySerializedChunks);
                }
                stopWatch.Stop();
                // Only a real package is logged with its transaction id, because a null package
                // has no id to show.
                if (sentTxp != null)
                {
                    s_Log.DebugFormat("[{0}] txp recreated in {1} ms.", sentTxp.TransactionId, stopWatch.ElapsedMilliseconds);
                }
            }
            catch (System.Exception ex)
            {
                stopWatch.Stop();

                // Logs the chunk flag followed by the payload length, for example "True Byte array
                // length is 2048". The -1 appears only if the bytes were null, which the callers
                // already rule out.
                string additionalDebug = txpCommand.IsUsingBinarySerializedChunks + " Byte array length is " + (bytesReceived != null ? bytesReceived.Length : -1);
                s_Log.Debug(additionalDebug);
                s_Log.Error(string.Empty, ex);
                
                // A bare throw keeps the original stack trace, so the caller sees where
                // deserialization actually failed.
                throw;
            }

            return sentTxp;
        }
        #endregion
    }

}
