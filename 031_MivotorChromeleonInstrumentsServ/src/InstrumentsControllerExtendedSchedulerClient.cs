/*
 * Wraps the scheduler client's GetTaskStatus, Download and Upload calls so that their failures
 * reach callers as instrument controller exceptions. Each override calls the base implementation
 * and sorts what it catches into two groups: some faults and client exceptions are logged and
 * rethrown at once as InstrumentControllerSchedulerException, while others only record a detailed
 * error text. Download and Upload share a success flag pattern, so an empty task id and the
 * recorded errors all end in one failure path after the try block. Download words that failure by
 * the remote item's type; Upload raises InstrumentControllerReplicationServiceException instead.
 * The dispatcher passed to the second constructor is used here by Upload for an audit trail entry.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.ServiceModel;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Fault;
    using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
    using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
    using Mivotor.Chromeleon.Instruments.Server.Properties;
    using log4net;

    /// <summary>
    /// Extends the SchedulerClientAccess class to override the scheduler methods
    /// and translate their faults into instrument controller exceptions.
    /// </summary>
    internal class InstrumentsControllerExtendedSchedulerClient : ReplicationSchedulerClientAccess
    {
        /// <summary>
        /// Every error branch below writes to this logger before rethrowing, so the log keeps the
        /// original exception that the new exception, built from message text only, does not carry
        /// as an inner exception.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(Data.Common.LogNames.ShortName(typeof(InstrumentsControllerExtendedSchedulerClient)));

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentsControllerExtendedSchedulerClient"/> class
        /// </summary>
        public InstrumentsControllerExtendedSchedulerClient()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentsControllerExtendedSchedulerClient"/> class
        /// </summary>
        /// <param name="dispatcher">Pipe dispatcher for server audit trail logging</param>
        public InstrumentsControllerExtendedSchedulerClient(PipeMessageDispatcher dispatcher)
            : this()
        {
            // Dispatcher is inherited; when it stays null, as with the parameterless constructor,
            // Upload skips its audit trail message.
            this.Dispatcher = dispatcher;
        }

        /// <summary>
        /// Gets the status of a scheduler task
        /// </summary>
        /// <param name="taskIdentifier">Identifier of task being monitored.</param>
        public override Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.TaskStatusResponse GetTaskStatus(string taskIdentifier)
        {
            Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.TaskStatusResponse returnedTaskStatus = null;
            // Only the four exception kinds below are translated; any other exception from the
            // base call propagates unchanged.
            try
            {
                returnedTaskStatus = base.GetTaskStatus(taskIdentifier);
            }
            catch (FaultException<CmSchedulerServiceFault> faultEx)
            {
                s_Log.Error(faultEx.Detail.Message, faultEx);
                // The fault's Detail.Message becomes the new exception's text, so callers see the
                // service's own wording.
                throw new InstrumentControllerSchedulerException(faultEx.Detail.Message);
            }
            catch (FaultException<TxpExecutionServiceFault> faultEx)
            {
                s_Log.Error(faultEx.Detail.Message, faultEx);
                throw new InstrumentControllerSchedulerException(faultEx.Detail.Message);
            }
            catch (ReplicationServiceClientException rsEx)
            {
                // For client exceptions, the text comes from
                // InstrumentServerException.AllErrorMessages rather than from the exception's
                // Message alone.
                string message = InstrumentServerException.AllErrorMessages(rsEx);
                s_Log.Error(rsEx.Message, rsEx);
                throw new InstrumentControllerSchedulerException(message);
            }
            catch (SchedulerClientException scEx)
            {
                string message = InstrumentServerException.AllErrorMessages(scEx);
                s_Log.Error(scEx.Message, scEx);
                throw new InstrumentControllerSchedulerException(message);
            }

            return returnedTaskStatus;
        }

        /// <summary>
        /// Downloads data from a server Document Vault URI (original item)
        /// to a corresponding Instrument Controller Document Vault URI
        /// Returns the download process/task id.
        /// </summary>
        /// <param name="parameters">DownloadParams</param>
        /// <returns>Download task id</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The error is rethrown.")]
        public override string Download(Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.DownloadParams parameters)
        {
            // success becomes true only when the base call returns a non-empty task id;
            // detailedError gathers the text used by the failure path after the try block.
            bool success = false;
            string taskIdentifier = string.Empty;
            string detailedError = null;

            // data item (file) in the original vault
            if (parameters.RemoteItem == null)
            {
                // Both vault items are checked before any logging or service call, so a missing
                // item fails with ArgumentNullException and never reaches the scheduler.
                throw new ArgumentNullException("originalItemUrl");
            }

            // instrument controller vault data item (file)
            if (parameters.ControllerVaultItem == null)
            {
                throw new ArgumentNullException("redirectedItemUrl");
            }

            try
            {
                // The message is formatted only when debug logging is on, so this costs nothing
                // otherwise.
                if (s_Log.IsDebugEnabled)
                {
                    string debugMsg = string.Format(CultureInfo.InvariantCulture, "Download {0} to {1}", parameters.RemoteItem, parameters.ControllerVaultItem);
                    s_Log.Debug(debugMsg);
                }

                taskIdentifier = base.Download(parameters);
                // An empty or null task id is not thrown as an exception; it sets detailedError
                // and falls through to the item-type message below.
                if (string.IsNullOrEmpty(taskIdentifier))
                {
                    // scheduler returned null/Empty taskid
                    detailedError = Resources.ErrorEmptySchedulerTaskId;
                }
                else
                {
                    success = true;
                }
            }
            catch (FaultException<CmSchedulerServiceFault> faultEx)
            {
                s_Log.Error(faultEx.Detail.Message, faultEx);
                // This fault bypasses the item-type wording and is rethrown immediately.
                throw new InstrumentControllerSchedulerException(faultEx.Detail.Message);
            }
            catch (FaultException<TxpExecutionServiceFault> faultEx)
            {
                // A TxpExecutionServiceFault is only logged and recorded, so it still gets the
                // item-specific failure message below.
                detailedError = faultEx.Detail.Message;
                s_Log.Error(detailedError, faultEx);
            }
            catch (SchedulerClientException scEx)
            {
                string message = InstrumentServerException.AllErrorMessages(scEx);
                s_Log.Error(scEx.Message, scEx);
                throw new InstrumentControllerSchedulerException(message);
            }
            catch (Data.Common.Exceptions.UnknownDataVaultHostException udvEx)
            {
                string message = InstrumentServerException.AllErrorMessages(udvEx);
                s_Log.Error(udvEx.Message, udvEx);
                throw new InstrumentControllerSchedulerException(message);
            }
            catch (IllegalDownloadTransportSecurityException idtsEx)
            {
                string message = InstrumentServerException.AllErrorMessages(idtsEx);
                s_Log.Error(idtsEx.Message, idtsEx);
                throw new InstrumentControllerSchedulerException(message);
            }
            catch (ReplicationServiceClientException rsEx)
            {
                string message = InstrumentServerException.AllErrorMessages(rsEx);
                s_Log.Error(rsEx.Message, rsEx);
                throw new InstrumentControllerSchedulerException(message);
            }
            catch (InstrumentServerException instEx)
            {
                // InstrumentServerException is not logged here; its AllMessages text alone becomes
                // the detail.
                detailedError = instEx.AllMessages;
            }
            catch (Exception ex)
            {
                // Catch clauses are tried in order, so this one sees only exceptions that no
                // earlier clause matched; they too end in InstrumentControllerSchedulerException
                // rather than escaping in raw form.
                s_Log.Error(ex.Message, ex);
                detailedError = InstrumentServerException.AllErrorMessages(ex);
            }

            if (!success)
            {
                // The item type is looked up from the remote URI only on failure, and it selects
                // the message format.
                var itemTypeRemote = Data.ItemCache.GetItemTypeFromUri(parameters.RemoteItem);
                var itemTypePublic = itemTypeRemote.ItemTypeId;
                if (detailedError == null)
                {
                    // A null detail becomes an empty string, so each format below receives a
                    // string.
                    detailedError = string.Empty;
                }

                string wholeThing;
                switch (itemTypePublic)
                {
                    case Mivotor.Chromeleon.Data.Common.ItemTypeId.Sequence:
                        // For example, a sequence whose base call returned an empty id gets this
                        // format filled with the sequence's item name and the empty task id
                        // resource text.
                        wholeThing = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorSequenceDownloadStartFailedFormat, parameters.RemoteItem.ItemName(), detailedError);
                        break;

                    case Mivotor.Chromeleon.Data.Common.ItemTypeId.InstrumentMethod:
                        wholeThing = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorMethodDownloadStartFailedFormat, parameters.RemoteItem.ItemName(), detailedError);
                        break;

                    case Mivotor.Chromeleon.Data.Common.ItemTypeId.StartupMethod:
                        // The startup method format takes only the detail text and no item name.
                        wholeThing = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorStartupMethodDownloadStartFailedFormat, detailedError);
                        break;

                    default:
                        // Other item types get the bare detail, which may be an empty string.
                        wholeThing = detailedError;
                        break;
                }

                // Every unsuccessful path ends here, so Download returns only a non-empty task id.
                throw new InstrumentControllerSchedulerException(wholeThing);
            }

            return taskIdentifier;
        }

        /// <summary>
        /// Uploads data from a Instrument Controller Document Vault URI
        /// to an Data Server Document Vault URI (original item)
        /// </summary>
        /// <param name="parameters">UploadParams</param>
        /// <returns>Upload process/task id</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The error is rethrown.")]
        public override string Upload(Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.UploadParams parameters)
        {
            bool success = false;
            string taskIdentifier = string.Empty;
            string detailedError = null;

            // Unlike Download, Upload checks parameters itself before reading its members.
            if ((null == parameters))
            {
                throw new ArgumentNullException("parameters");
            }

            // instrument controller vault data item (file)
            if (null == parameters.ControllerVaultItem)
            {
                throw new ArgumentNullException("redirectedItemUrl");
            }

            try
            {
                // The audit trail entry is written at information level before the service call,
                // so it is recorded even when the upload then fails.
                if (this.Dispatcher != null)
                {
                    string debugMsg = string.Format(CultureInfo.InvariantCulture, "Upload {0}", parameters.ControllerVaultItem);
                    this.Dispatcher.LogAuditTrailMessage(
                        parameters.InstrumentName,
                        debugMsg,
                        Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel.InformationMask);
                }

                taskIdentifier = base.Upload(parameters);

                // As in Download, an empty id is recorded as an error rather than thrown.
                if (string.IsNullOrEmpty(taskIdentifier))
                {
                    // scheduler returned null/Empty taskid
                    detailedError = Resources.ErrorEmptySchedulerTaskId;
                }
                else
                {
                    success = true;
                }
            }
            catch (FaultException<TxpExecutionServiceFault> faultEx)
            {
                // This fault is recorded, not rethrown, and so it ends in the replication
                // exception below.
                detailedError = faultEx.Detail.Message;
                s_Log.Error(detailedError, faultEx);
            }
            catch (FaultException<CmSchedulerServiceFault> faultEx)
            {
                s_Log.Error(faultEx.Detail.Message, faultEx);
                throw new InstrumentControllerSchedulerException(faultEx.Detail.Message);
            }
            catch (ReplicationServiceClientException rsEx)
            {
                string message = InstrumentServerException.AllErrorMessages(rsEx);
                s_Log.Error(rsEx.Message, rsEx);
                throw new InstrumentControllerSchedulerException(message);
            }
            catch (SchedulerClientException scEx)
            {
                string message = InstrumentServerException.AllErrorMessages(scEx);
                s_Log.Error(scEx.Message, scEx);
                throw new InstrumentControllerSchedulerException(message);
            }
            catch (InstrumentServerException instEx)
            {
                detailedError = instEx.AllMessages;
            }
            catch (Exception ex)
            {
                s_Log.Error(ex.Message, ex);
                detailedError = InstrumentServerException.AllErrorMessages(ex);
            }

            // Upload failures get no item-type wording; the detail text, or an empty string,
            // becomes the message.
            if (!success)
            {
                string wholeThing = detailedError ?? string.Empty;
                throw new InstrumentControllerReplicationServiceException(wholeThing);
            }

            return taskIdentifier;
        }
    }
}
