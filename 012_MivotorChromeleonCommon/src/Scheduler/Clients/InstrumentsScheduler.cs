/*
 * Gives callers a typed client for the instruments scheduler service, which is reached over WCF.
 * InstrumentsScheduler is the raw proxy: it sets up transport security from the endpoint URI and
 * forwards each call to the channel, with requests and replies wrapped in XmlSerializationAdapter.
 * InstrumentsSchedulerAccess is the facade callers use, and each of its operations follows the
 * same sequence. It resolves the server address, builds a new proxy, opens it, wraps the plain
 * argument, calls, closes, and unwraps the reply. Failures go through one shared exception mapper.
 * No connection is kept between calls; only the last resolved address is stored, in a static
 * property.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Services;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    /// <summary>
    /// WCF proxy over IInstrumentsSchedulerChannel. Each instance is built for one endpoint and
    /// owns one channel. InstrumentsSchedulerAccess creates a new instance per operation and closes
    /// or aborts it before returning.
    /// </summary>
    public class InstrumentsScheduler : ClientBase<IInstrumentsSchedulerChannel>, IInstruments, ICommon
    {
        /// <summary>
        /// ClientBase takes the binding and address first, so the certificate is applied after the
        /// base has created its channel factory but before the caller opens the client.
        /// </summary>
        public InstrumentsScheduler(Binding binding, EndpointAddress remoteEndpoint):base(binding,remoteEndpoint)
        {
            // The security strategy is chosen from the remote URI. Its certificate binding creator
            // is fetched for every scheme, but it is only used in the net.tcp branch below.
            TransportSecurityStrategy transportSecurityStrategy = SchedulerAccessUtil.GetTransportSecurityStrategy(remoteEndpoint.Uri);
            IWcfCertificateAddressBinding certificateAddressBinding = transportSecurityStrategy.GetCertificateAddressBindingCreator();
            // Only net.tcp bindings get a certificate from this constructor. Any other scheme
            // keeps whatever security the passed binding already carries.
            if (binding.Scheme == Uri.UriSchemeNetTcp)
            {
                StandardChannelModifier.SetCertificate(this, certificateAddressBinding.GetX509Certificate2());
            }
        }
        
        /// <summary>
        /// This and the following members pass the adapter straight to Channel and return its reply
        /// unchanged. No null check, retry or exception mapping happens at this level; all of that
        /// is done by InstrumentsSchedulerAccess.
        /// </summary>
        public XmlSerializationAdapter<SupportedTaskVersion> GetHighestSupportedTaskVersion()
        {
            return Channel.GetHighestSupportedTaskVersion();
        }

        public XmlSerializationAdapter<ServerInfo> GetServerInfo()
        {
            return Channel.GetServerInfo();
        }

        public XmlSerializationAdapter<DownloadResponse> Download(XmlSerializationAdapter<DownloadParams> downloadParams)
        {
            return Channel.Download(downloadParams);
        }

        public XmlSerializationAdapter<SyncRawDataResponse> SynchronizeRawData(XmlSerializationAdapter<SyncParams> syncParams)
        {
            return Channel.SynchronizeRawData(syncParams);
        }

        public XmlSerializationAdapter<UploadResponse> Upload(XmlSerializationAdapter<UploadParams> uploadParams)
        {
            return Channel.Upload(uploadParams);
        }

        public XmlSerializationAdapter <TaskStatusResponse> GetTaskStatus(XmlSerializationAdapter<Task> task)
        {
            return Channel.GetTaskStatus(task);
        }

        public XmlSerializationAdapter<RemoveTaskResponse> RemoveTask(XmlSerializationAdapter<Task> task)
        {
            return Channel.RemoveTask(task);
        }

        public XmlSerializationAdapter<CleanupXVaultResponse> CleanupXVault()
        {
            return Channel.CleanupXVault();
        }

        /// <summary>
        /// Returns nothing, so the caller learns that the service failed only through an exception
        /// raised by the channel.
        /// </summary>
        public void SynchronizeCustomized(XmlSerializationAdapter<CustomizedSyncParameters> customizedSyncParameters)
        {
            Channel.SynchronizeCustomized(customizedSyncParameters);
        }

        public void RemoveSynchronizeCustomized(XmlSerializationAdapter<CustomizedSyncParameters> customizedSyncParameters)
        {
            Channel.RemoveSynchronizeCustomized(customizedSyncParameters);
        }

        public XmlSerializationAdapter<CustomizedSyncStatusInfo> GetSynchronizeCustomizedStatus(XmlSerializationAdapter<CustomizedSyncParameters> customizedSyncParameters)
        {
            return Channel.GetSynchronizeCustomizedStatus(customizedSyncParameters);
        }

        public XmlSerializationAdapter<AllCustomizedSyncParameterResponse> GetAllCustomizedSyncParameters()
        {
            return Channel.GetAllCustomizedSyncParameters();
        }

        public XmlSerializationAdapter<StartUpInfo> IsServiceCompletelyStarted()
        {
            return Channel.IsServiceCompletelyStarted();
        }

        public void CancelTask(XmlSerializationAdapter<CancelTaskParams> cancelTaskParameter)
        {
            Channel.CancelTask(cancelTaskParameter);
        }

        /// <summary>
        /// Diagnostic task calls are forwarded like the rest. The reply is held in a local only
        /// before it is returned, and is not inspected.
        /// </summary>
        public XmlSerializationAdapter<DiagnosticTaskResponse> SetScheduledDiagnosticTask(
            XmlSerializationAdapter<DiagnosticTaskInfo> taskInfo)
        {
            XmlSerializationAdapter<DiagnosticTaskResponse> result = Channel.SetScheduledDiagnosticTask(taskInfo);
            return result;
        }

        public XmlSerializationAdapter<DiagnosticTaskResponse> GetScheduledDiagnosticTasks(
            XmlSerializationAdapter<DiagnosticTaskIdentifier> taskIdentifier)
        {
            var result = Channel.GetScheduledDiagnosticTasks(taskIdentifier);
            return result;
        }

        public XmlSerializationAdapter<DiagnosticTaskResponse> RemoveScheduledDiagnosticTasks(
            XmlSerializationAdapter<DiagnosticTaskIdentifier> taskIdentifier)
        {
            var result = Channel.RemoveScheduledDiagnosticTasks(taskIdentifier);
            return result;
        }

        /// <summary>
        /// The first adapter is the origin and the second is the target. The argument order must
        /// match the service contract, because both have the same type and a swap would not be
        /// caught at compile time.
        /// </summary>
        public XmlSerializationAdapter<DiagnosticTaskResponse> MoveScheduledDiagnosticTasks(
            XmlSerializationAdapter<DiagnosticTaskIdentifier> originInstrument,
            XmlSerializationAdapter<DiagnosticTaskIdentifier> targetInstrument)
        {
            var result = Channel.MoveScheduledDiagnosticTasks(originInstrument, targetInstrument); return result;
        }
    }

    /// <summary>
    /// Facade that turns plain scheduler data objects into proxy calls. Every operation opens a new
    /// InstrumentsScheduler and always closes or aborts it in the same call. Task-creating
    /// operations return the service's task identifier, or an empty string when the reply carries
    /// none. Connection-type failures are raised to callers as SchedulerClientException.
    /// </summary>
    public class InstrumentsSchedulerAccess : BaseSchedulerAccessBase, IExtendedInstrumentsSchedulerClient, IInstrumentsSchedulerClient, IUnitTestClient
    {
        /// <summary>
        /// Protected so that instances come from New or from a subclass. A subclass can override
        /// the virtual operations, and UnitTest starts false so that address resolution takes the
        /// non-test path.
        /// </summary>
        protected InstrumentsSchedulerAccess()
        {
            UnitTest = false;
        }

        /// <summary>
        /// Factory for the default, non-test configuration.
        /// </summary>
        public static InstrumentsSchedulerAccess New()
        {
            return new InstrumentsSchedulerAccess();
        }

        /// <summary>
        /// Static, so it is shared by all instances and overwritten by every address lookup. It
        /// holds only the most recently resolved address and is never read for reuse: each call
        /// resolves the address again.
        /// </summary>
        private static Uri ServerUrl { get; set; }

        /// <summary>
        /// Explicit implementation, because the class also has a private GetServerInfo with the
        /// same signature. The interface version is reachable only through an
        /// IInstrumentsSchedulerClient reference.
        /// </summary>
        ServerInfo IInstrumentsSchedulerClient.GetServerInfo()
        {
            return GetServerInfo();
        }

        /// <summary>
        /// Cancellation goes through StopTask, which swallows connection errors. A cancel against
        /// an unreachable server therefore returns silently instead of throwing, unlike the other
        /// operations.
        /// </summary>
        public void CancelTask(CancelTaskParams cancelTaskParams)
        {
            StopTask(cancelTaskParams);
        }

        /// <summary>
        /// Returns the task identifier assigned by the service, or an empty string if the reply or
        /// its DataObject is null.
        /// </summary>
        public virtual string Download(DownloadParams parameters)
        {
            return CreateDownload(parameters);
        }

        public virtual string SynchronizeRawData(SyncParams parameters)
        {
            return CreateSync(parameters);
        }

        public virtual string Upload(UploadParams parameters)
        {
            return CreateUpload(parameters);
        }

        public virtual TaskStatusResponse GetTaskStatus(string taskIdentifier)
        {
            return GetInstrumentTaskStatus(taskIdentifier);
        }

        /// <summary>
        /// parameters is dereferenced here, before any connection is opened. A null argument raises
        /// NullReferenceException directly and is not mapped by ExectionHandling.
        /// </summary>
        public virtual bool RemoveTask(RemoveTaskParams parameters)
        {
            return DeleteTask(parameters.TaskIdentifier);
        }
        
        /// <summary>
        /// A null StartUpInfo is reported as not started, so callers get false and not an exception
        /// when the service answers without data. Connection failures still throw from
        /// GetStartupInfo.
        /// </summary>
        public bool IsServiceCompletelyStarted()
        {
            StartUpInfo startupInfo = GetStartupInfo();
            if (startupInfo == null)
            {
                return false;
            }

            return startupInfo.IsStarted;
        }

        public virtual string CleanupXVault()
        {
            return CreateCleanupXVault();
        }

        /// <summary>
        /// Explicit implementation that exposes the private address resolution, which has the same
        /// signature. Each call re-resolves the address and updates ServerUrl.
        /// </summary>
        Uri IInstrumentsSchedulerClient.GetServerAddress()
        {
            return GetServerAddress();
        }

        void IInstrumentsSchedulerClient.ResetAll()
        {
            //intentionally left empty
        }

        /// <summary>
        /// Creates and schedules a custom task for the specified synchronization. If a task for the requested instrument and preference exists already the task
        /// will be updated to the new information. The frequency will be changed to once.
        /// </summary>
        /// <param name="customizedSyncParameters">Preference, parameters and instrument for which an customized sync task should be created.</param>
        public virtual void SynchronizeCustomized(CustomizedSyncParameters customizedSyncParameters)
        {
            CreateOrUpdateCustomizedSynchronization(customizedSyncParameters);
        }

        /// <summary>
        /// Removes an existing task based on the instrument, preference and customer account from the customized sync store.
        /// If the task is also valid for another customer account the task will still exists in the scheduler/customized sync store.
        /// For the other customer account the existing task will get a default name set.
        /// In the affected CompManagerCommandsourceLogging.txt file a warning will be written.
        /// If the Scheduler is running no sync task will be removed. 
        /// </summary>
        /// <param name="customizedSyncParameters">Preference, parameters and instrument for which an customized sync task should be removed.</param>
        public virtual void RemovedSynchronizeCustomized(CustomizedSyncParameters customizedSyncParameters)
        {
            // Forwards to the service's RemoveSynchronizeCustomized operation; the method name
            // differs from the contract name by one letter.
            CreateRemoveCustomizedSynchronization(customizedSyncParameters);
        }

        /// <summary>
        /// Returns a status of a requested customized sync task.
        /// </summary>
        /// <param name="customizedSyncParameters">Defines for which instrument, customer account, preference (common parameter) customized sync you want the status.</param>
        /// <returns>Status information</returns>
        public virtual CustomizedSyncStatusInfo GetSynchronizeCustomizedStatus(CustomizedSyncParameters customizedSyncParameters)
        {
            return CreateGetStatusOfCustomizedSynchronization(customizedSyncParameters);
        }

        /// <summary>
        /// Returns a list of all customized sync parameters regardless if the parameters are not correct or if the related task does not exists. No status and progress report!
        /// </summary>
        /// <returns>List of values which contain the used parameters of a customized sync</returns>
        IEnumerable<CustomizedSyncParameters> IInstrumentsSchedulerClient.GetCustomizedSyncParameters()
        {
            return CreateGetAllCustomizedSyncParameters();
        }

        /// <summary>
        /// Template for the proxy lifecycle used by nearly all operations here. The proxy is
        /// opened, called, and closed, and then the local is set to null. If anything throws before
        /// that, finally sees a non-null local and calls Abort, which releases the channel without
        /// the graceful Close handshake.
        /// </summary>
        private StartUpInfo GetStartupInfo()
        {
            StartUpInfo startupInfoResponse = null;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                // GetInstrumentsScheduler may throw InstrumentsTcpAddressException before a proxy
                // exists. In that case the local stays null and finally does nothing.
                instrumentsScheduler.Open();

                XmlSerializationAdapter<StartUpInfo> startupInfo = instrumentsScheduler.IsServiceCompletelyStarted();

                // The adapter is dereferenced without a null check. A null reply raises
                // NullReferenceException, which ExectionHandling rethrows unwrapped.
                startupInfoResponse = startupInfo.DataObject;

                // Close can itself throw, for example on a timeout. The local is cleared only
                // after Close succeeds, so a failed Close still leads to Abort in finally.
                instrumentsScheduler.Close();
                instrumentsScheduler = null;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                // Non-null here means the call did not complete normally. Abort is used because
                // Close on a faulted channel would throw again.
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return startupInfoResponse;
        }

        /// <summary>
        /// Uses the same open, call and close lifecycle, but with its own catch list instead of
        /// ExectionHandling. Address, timeout, endpoint and general communication errors are
        /// swallowed. Service faults are rethrown, and any other exception type propagates
        /// unchanged.
        /// </summary>
        private void StopTask(CancelTaskParams cancelTaskParams)
        {
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                var cancelTaskParamsSerial = new XmlSerializationAdapter<CancelTaskParams>(cancelTaskParams);
                instrumentsScheduler.CancelTask(cancelTaskParamsSerial);

                // The proxy is closed and cleared only after the cancel call has returned, so a
                // failure during the call still reaches the Abort in finally.
                instrumentsScheduler.Close();
                instrumentsScheduler = null;
            }
            catch (AdminTcpAddressException)
            {
                //handle to null
            }
            catch (InstrumentsTcpAddressException)
            {
                //handle to null
            }
            catch (TimeoutException)
            {
                //handle to null
            }
            catch (EndpointNotFoundException)
            {
                //handle to null
            }
            catch (FaultException<Contracts.Fault.CmSchedulerServiceFault>)
            {
                // The fault catch sits above CommunicationException, because FaultException
                // derives from it. Reordering would not compile, and removing this clause would
                // make service faults be swallowed like connection errors.
                throw;
            }
            catch (CommunicationException)
            {
                //handle to null
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }
        }

        /// <summary>
        /// Asks the service to start an XVault cleanup and returns the identifier of the resulting
        /// task. An empty string means that the reply had no data.
        /// </summary>
        private string CreateCleanupXVault()
        {
            var result = string.Empty;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                XmlSerializationAdapter<CleanupXVaultResponse> cleanupXVaultResponse = instrumentsScheduler.CleanupXVault();

                // The proxy is closed before the reply is read, which is fine because the reply
                // has already been deserialized into a local object.
                instrumentsScheduler.Close();
                instrumentsScheduler = null;
                // Both the adapter and its DataObject are checked. Either one being null leaves
                // result as string.Empty rather than null.
                if (cleanupXVaultResponse != null && cleanupXVaultResponse.DataObject != null)
                {
                    result = cleanupXVaultResponse.DataObject.TaskIdentifier;
                }
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns every stored customized sync parameter set, without status. It returns null when
        /// the call fails in a way that ExectionHandling does not rethrow, or when the cast below
        /// fails.
        /// </summary>
        private IEnumerable<CustomizedSyncParameters> CreateGetAllCustomizedSyncParameters()
        {
            IList<CustomizedSyncParameters> result = null;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                XmlSerializationAdapter<AllCustomizedSyncParameterResponse> allCustomizedSyncParametersResponse = instrumentsScheduler.GetAllCustomizedSyncParameters();
                // The service collection is cast with as. If its runtime type does not implement
                // IList<CustomizedSyncParameters>, result becomes null even though the service
                // returned items. A null DataObject raises NullReferenceException here.
                result = allCustomizedSyncParametersResponse.DataObject.CustomizedSyncParameters as IList<CustomizedSyncParameters>;

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result;
        }

        /// <summary>
        /// Sends the parameters to the service, which creates or updates the customized sync task.
        /// Nothing is returned, so success is shown only by the absence of an exception.
        /// </summary>
        private void CreateOrUpdateCustomizedSynchronization(CustomizedSyncParameters customizedSyncParameters)
        {
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                var parameterInXmlSerialization = new XmlSerializationAdapter<CustomizedSyncParameters>(customizedSyncParameters);
                instrumentsScheduler.SynchronizeCustomized(parameterInXmlSerialization);

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }
        }

        /// <summary>
        /// Sends the parameters to the service's remove operation. Like the create call it returns
        /// nothing, and failures are reported only as exceptions.
        /// </summary>
        private void CreateRemoveCustomizedSynchronization(CustomizedSyncParameters customizedSyncParameters)
        {
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                var parameterInXmlSerialization = new XmlSerializationAdapter<CustomizedSyncParameters>(customizedSyncParameters);
                instrumentsScheduler.RemoveSynchronizeCustomized(parameterInXmlSerialization);

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }
        }

        /// <summary>
        /// Returns the service's status object for one customized sync. It is null only if the
        /// service replies with an adapter whose DataObject is null.
        /// </summary>
        private CustomizedSyncStatusInfo CreateGetStatusOfCustomizedSynchronization(CustomizedSyncParameters customizedSyncParameters)
        {
            CustomizedSyncStatusInfo result = null;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                var parameterInSerializationAdapter = new XmlSerializationAdapter<CustomizedSyncParameters>(customizedSyncParameters);

                XmlSerializationAdapter<CustomizedSyncStatusInfo> customizedSyncStatusInfo = instrumentsScheduler.GetSynchronizeCustomizedStatus(parameterInSerializationAdapter);
                result = customizedSyncStatusInfo.DataObject;

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result;
        }

        /// <summary>
        /// Each of CreateUpload, CreateSync and CreateDownload wraps its parameters, calls the
        /// matching proxy operation, and extracts TaskIdentifier. A missing reply or DataObject
        /// yields string.Empty.
        /// </summary>
        private string CreateUpload(UploadParams parameters)
        {
            var result = string.Empty;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                var uploadParameter = new XmlSerializationAdapter<UploadParams>(parameters);
                XmlSerializationAdapter<UploadResponse> uploadResponse = instrumentsScheduler.Upload(uploadParameter);

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
                if (uploadResponse != null && uploadResponse.DataObject != null)
                {
                    result = uploadResponse.DataObject.TaskIdentifier;
                }
            }
            catch(Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result; 
        }

        /// <summary>
        /// Same flow as CreateUpload, for a raw data synchronization task.
        /// </summary>
        private string CreateSync(SyncParams syncParams)
        {
            string result = string.Empty;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                var syncTaskParams = new XmlSerializationAdapter<SyncParams>(syncParams);
                XmlSerializationAdapter<SyncRawDataResponse> syncResponse = instrumentsScheduler.SynchronizeRawData(syncTaskParams);

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
                if (syncResponse != null && syncResponse.DataObject != null)
                {
                    result = syncResponse.DataObject.TaskIdentifier;
                }
            }
            
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow as CreateUpload, for a download task.
        /// </summary>
        private string CreateDownload(DownloadParams parameters)
        {
            var result = string.Empty;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                var downloadParameter = new XmlSerializationAdapter<DownloadParams>(parameters);
                XmlSerializationAdapter<DownloadResponse> downloadResponse = instrumentsScheduler.Download(downloadParameter);

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
                if (downloadResponse != null && downloadResponse.DataObject != null)
                {
                    result = downloadResponse.DataObject.TaskIdentifier;
                }
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result; 
        }

        /// <summary>
        /// Reads the server description. Unlike the task-creating methods, it does not null-check
        /// the reply adapter before reading DataObject.
        /// </summary>
        private ServerInfo GetServerInfo()
        {
            ServerInfo serverInfo = null;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                XmlSerializationAdapter<ServerInfo> serverInformation = instrumentsScheduler.GetServerInfo();
                serverInfo = serverInformation.DataObject;

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return serverInfo;
        }

        /// <summary>
        /// Builds a new, unopened proxy for the current server address. The caller owns it and must
        /// Close or Abort it. The binding and endpoint both come from the base class, derived from
        /// the same URI.
        /// </summary>
        private InstrumentsScheduler GetInstrumentsScheduler()
        {
            InstrumentsScheduler result;
            Uri serverTcpAdress = GetServerAddress();
            if (null != serverTcpAdress)
            {
                Binding binding = GetBinding(serverTcpAdress);
                EndpointAddress endpoint = GetEndpointAddress(serverTcpAdress);
                result = (new InstrumentsScheduler(binding, endpoint));
            }
            else
            {
                // This exception is raised outside any proxy, so the calling method's finally has
                // nothing to abort. ExectionHandling turns it into SchedulerClientException with
                // the connection error message.
                throw new InstrumentsTcpAddressException("Instruments Tcp Address must not be null.");
            }

            return result;
        }

        /// <summary>
        /// Queries the status of one task by its identifier string. A null or unknown identifier is
        /// sent as is; how it is handled is up to the service.
        /// </summary>
        private TaskStatusResponse GetInstrumentTaskStatus(string taskIdentifier)
        {
            TaskStatusResponse result = null;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                // The Task sent to the service has only Identifier set. Every other field keeps
                // its default value.
                XmlSerializationAdapter<TaskStatusResponse> taskStatusResponse = 
                    instrumentsScheduler.GetTaskStatus(
                        new XmlSerializationAdapter<Task>(
                            new Task
                            {
                                Identifier = taskIdentifier
                            }));
                result = taskStatusResponse.DataObject;
                
                instrumentsScheduler.Close();
                instrumentsScheduler = null;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result;
        }

        /// <summary>
        /// Resolved on every call from the configured instruments address extension and the
        /// UnitTest flag. Configuration or mode changes therefore take effect on the next operation
        /// without recreating this object.
        /// </summary>
        private Uri GetServerAddress()
        {
            ServerUrl = GetLocalServerUrl(SchedulerClient.Default.instrumentAddressExtension, UnitTest);
            return ServerUrl;
        }

        /// <summary>
        /// Asks the service to remove a task. It reports success only when the service returns a
        /// response whose Removed flag is set.
        /// </summary>
        private bool DeleteTask(string taskIdentifier)
        {
            RemoveTaskResponse response = null;
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();
                var uploadParameter = new XmlSerializationAdapter<Task>(new Task { Identifier = taskIdentifier });
                XmlSerializationAdapter<RemoveTaskResponse> removeTaskResponse = instrumentsScheduler.RemoveTask(uploadParameter);

                response = removeTaskResponse.DataObject;

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            // For example, a reply with Removed true gives true. A reply whose DataObject is null
            // gives false, the same as a reply saying that nothing was removed.
            return ((null != response) && response.Removed);
        }

        /// <summary>
        /// Creates or updates a scheduled diagnostic task. This method talks to the proxy directly
        /// instead of through a private helper, so a subclass override replaces the whole round
        /// trip.
        /// </summary>
        public virtual DiagnosticTaskResponse SetScheduledDiagnosticTask(DiagnosticTaskInfo taskInfo)
        {
            // Starts as an empty response object, so a reply without data returns a default
            // DiagnosticTaskResponse, not null.
            var result = new DiagnosticTaskResponse();
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                XmlSerializationAdapter<DiagnosticTaskResponse> diagnosticTaskResponse =
                    instrumentsScheduler.SetScheduledDiagnosticTask(new XmlSerializationAdapter<DiagnosticTaskInfo>(taskInfo));

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
                if (diagnosticTaskResponse != null && diagnosticTaskResponse.DataObject != null)
                {
                    result = diagnosticTaskResponse.DataObject;
                }
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result;
        }
        
        /// <summary>
        /// Fetches the scheduled diagnostic tasks matching the identifier. It returns an empty
        /// response object when the reply has no data.
        /// </summary>
        public virtual DiagnosticTaskResponse GetScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            var result = new DiagnosticTaskResponse();
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                XmlSerializationAdapter<DiagnosticTaskResponse> diagnosticTaskResponse =
                    instrumentsScheduler.GetScheduledDiagnosticTasks(
                        new XmlSerializationAdapter<DiagnosticTaskIdentifier>(
                            taskIdentifier));

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
                if (diagnosticTaskResponse != null && diagnosticTaskResponse.DataObject != null)
                {
                    result = diagnosticTaskResponse.DataObject;
                }
                // Returns from inside try. The finally block still runs, but the local was already
                // cleared, so no Abort happens on success.
                return result;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the scheduled diagnostic tasks matching the identifier, with the same
        /// empty-response default as the other diagnostic calls.
        /// </summary>
        public virtual DiagnosticTaskResponse RemoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            var result = new DiagnosticTaskResponse();
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                XmlSerializationAdapter<DiagnosticTaskResponse> diagnosticTaskResponse =
                    instrumentsScheduler.RemoveScheduledDiagnosticTasks(
                        new XmlSerializationAdapter<DiagnosticTaskIdentifier>(
                            taskIdentifier));

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
                if (diagnosticTaskResponse != null && diagnosticTaskResponse.DataObject != null)
                {
                    result = diagnosticTaskResponse.DataObject;
                }
                return result;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result;
            
        }

        /// <summary>
        /// Moves scheduled diagnostic tasks from the source identifier to the target identifier.
        /// Both are wrapped separately and passed in that order.
        /// </summary>
        public virtual DiagnosticTaskResponse MoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier sourceTaskIdentifier, DiagnosticTaskIdentifier targetDiagnosticTaskIdentifier)
        {
            var result = new DiagnosticTaskResponse();
            InstrumentsScheduler instrumentsScheduler = null;
            try
            {
                instrumentsScheduler = GetInstrumentsScheduler();
                instrumentsScheduler.Open();

                XmlSerializationAdapter<DiagnosticTaskResponse> diagnosticTaskResponse =
                    instrumentsScheduler.MoveScheduledDiagnosticTasks(
                        new XmlSerializationAdapter<DiagnosticTaskIdentifier>(
                            sourceTaskIdentifier),new XmlSerializationAdapter<DiagnosticTaskIdentifier>(
                                targetDiagnosticTaskIdentifier));

                instrumentsScheduler.Close();
                instrumentsScheduler = null;
                if (diagnosticTaskResponse != null && diagnosticTaskResponse.DataObject != null)
                {
                    result = diagnosticTaskResponse.DataObject;
                }
                return result;
            }
            catch (Exception exception)
            {
                ExectionHandling(exception);
            }
            finally
            {
                if (instrumentsScheduler != null)
                {
                    instrumentsScheduler.Abort();
                }
            }

            return result;
        }

        /// <summary>
        /// Shared error mapper, and it always throws. Address, invalid-operation, timeout,
        /// endpoint-not-found and other communication errors become SchedulerClientException with
        /// the connection error message and the original as inner exception. Service faults and
        /// every other exception type are rethrown as they are.
        /// </summary>
        private void ExectionHandling(Exception exception)
        {
            if (exception is InstrumentsTcpAddressException)
            {
                throw new SchedulerClientException(SchedulerResources.ConnectionError, exception);
            }
            if (exception is InvalidOperationException)
            {
                throw new SchedulerClientException(SchedulerResources.ConnectionError, exception);
            }
            if (exception is TimeoutException)
            {
                throw new SchedulerClientException(SchedulerResources.ConnectionError, exception);
            }
            if (exception is EndpointNotFoundException)
            {
                throw new SchedulerClientException(SchedulerResources.ConnectionError, exception);
            }
            // Checked before CommunicationException, because FaultException derives from it.
            // Moving this test lower would wrap service faults as connection errors, and callers
            // would lose the fault detail type.
            if (exception is FaultException<Contracts.Fault.CmSchedulerServiceFault>)
            {
                throw exception;
            }
            if (exception is CommunicationException)
            {
                throw new SchedulerClientException(SchedulerResources.ConnectionError, exception);
            }
            // Any exception not matched above, such as NullReferenceException from an empty reply,
            // leaves the class unwrapped.
            throw exception;
        }
    }
}
