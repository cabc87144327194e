using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Globalization;
using System.Reflection;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Fault;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Services;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using Mivotor.Chromeleon.Common.Scheduler.Model;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using log4net;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
    /// <summary>
    /// IAdministration is part of the SystemService.  This class is just the WCF
    /// implementation of this interface.
    /// </summary>
    public class SchedulerServerBase : IAdministration, IConsole, IDisposable, IInstruments, ICommon
    {
        /// <summary>
        /// The chunk size of elements to send back to the UI. It must never happen that all elements of a large audit trail are transferred
        /// in a single chunk, because instrument controller can not handle this. 
        /// </summary>
        private const int AuditTrailResponseChunkSize = 100;

        #region Implementation Of IAdministration

        /// <summary>
        /// Adds a task to the task engine.  Returns the resulting task list including the
        /// new task.
        /// </summary>
        /// <param name="otaTask"> the wrapper containing teh info needed to build the task
        /// to add to the Task Engine.</param>
        /// <returns>The wrapper of the complete Task List: definitions and status</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> AddTask(XmlSerializationAdapter<Task> otaTask)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);
            var task = otaTask.DataObject;

            try
            {
                // Stamps the incoming task one second ahead of the server clock before the engine
                // sees it. For example, a request received at 10:00:00 is stamped 10:00:01. Every
                // mutating call below sets the same stamp.
                otaTask.DataObject.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);
                // If the engine rejects the task with a scheduler fault, the catch below runs and
                // no success audit entries are written.
                InstrumentsTaskEngine.EnqueueTaskData(task);
                logInfo += string.Format(" task added {0:u}", DateTime.Now.ToUniversalTime());
            }
            catch (FaultException<CmSchedulerServiceFault> e)
            {
                LogEndRequestAndFaultException(logInfo, e);

                AuditTrailLogger.Append(new AuditTrailEntry
                {
                    Level = AuditTrailEntryLevel.Error,
                    Category = "CategoryService",
                    Action = SchedulerResources.AuditTrailErrorTaskCreationFailed,
                    Message = e.Message
                });

                // A bare throw keeps the original fault and its detail, so WCF sends the client
                // the same SOAP fault.
                throw; // Do not return response - it should be a SOAP exception
            }

            // The audit entries are written only after the engine accepted the task. A failed add
            // leaves just the error entry from the catch.
            var createdBy = GetCreatedBy(task);

            AuditTrailLogger.Append("TaskCreated", createdBy);
            AuditTrailLogger.Append(task, new TaskListOperation(TaskListOperationType.Created, createdBy), "TaskListEntryAdded");

            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// Disables a task so it will not be executed .  Returns the resulting task 
        /// list including the changes.
        /// </summary>
        /// <param name="otaTask">the task to be disabled</param>
        /// <returns>The wrapper of the complete Task List: definitions and status</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> DisableTask(XmlSerializationAdapter<Task> otaTask)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);
            // The engine's stored copy is looked up by identifier, and only the fields set below
            // are changed on it. The rest of the incoming task is not applied.
            Task task = GetTaskToUpdate(otaTask);

            // The editor comes from the request, so the audit text below names the client's user
            // rather than the previous editor.
            task.RegistrationInfo.LastChangedBy = otaTask.DataObject.RegistrationInfo.LastChangedBy;

            task.Settings.Enabled = false;
            otaTask.DataObject.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);

            InstrumentsTaskEngine.UpdateTaskData(task);
            logInfo += string.Format(" task updated {0:u}", DateTime.Now.ToUniversalTime());

            // Produces an empty string if the task has no registration info or the resource format
            // fails, so auditing never throws here.
            var changedBy = FormatLastChangedBy(task, SchedulerResources.AuditTrailMessageTaskDisabledBy);

            AuditTrailLogger.Append("TaskDisabled", changedBy);
            AuditTrailLogger.Append(task, new TaskListOperation(TaskListOperationType.Disabled, changedBy), changedBy);

            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// Enables a task so it will be executed.  Returns the resulting task list
        /// including the changes.
        /// </summary>
        /// <param name="otaTask">the task to be enabled</param>
        /// <returns>The wrapper of the complete Task List: definitions and status</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> EnableTask(XmlSerializationAdapter<Task> otaTask)
        {
            
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);
            Task task = GetTaskToUpdate(otaTask);
            // The editor comes from the request, so the audit text below names the client's user
            // rather than the previous editor.
            task.RegistrationInfo.LastChangedBy = otaTask.DataObject.RegistrationInfo.LastChangedBy;

            task.Settings.Enabled = true;
            otaTask.DataObject.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);
	        InstrumentsTaskEngine.UpdateTaskData(task);
            logInfo += string.Format(" task updated {0:u}", DateTime.Now.ToUniversalTime());

            var changedBy = FormatLastChangedBy(task, SchedulerResources.AuditTrailMessageTaskEnabledBy);

            AuditTrailLogger.Append("TaskEnabled", changedBy);
            AuditTrailLogger.Append(task, new TaskListOperation(TaskListOperationType.Enabled, changedBy), changedBy);

            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// Gets the wrapped Task List with Definitions and Task Instance IInfo.  The query
        /// object is not evaluated; the complete list is returned.
        /// </summary>
        /// <param name="otaQuery">the Query object.</param>
        /// <returns>The wrapped TaskListInfo.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> GetTasks(XmlSerializationAdapter<Query> otaQuery)
        {
            // The query is ignored, and the full task list and status list are always returned.
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);
            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// The complete remove of a task is only possible if no task instance is running. The fault message is
        /// transported embedded in the TaskListCommandResponse object. 
        /// </summary>
        /// <param name="otaTask">the task to remove.</param>
        /// <returns>The wrapped TaskListInfo.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> RemoveTask(XmlSerializationAdapter<Task> otaTask)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                otaTask.DataObject.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);
                // A false return means an instance is still running. It is turned into a scheduler
                // fault so that the catch below writes the audit error and rethrows to the client.
                if (!(InstrumentsTaskEngine.RemoveTaskData(otaTask.DataObject)))
                {
                    throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault("This task is still running."));
                }
                logInfo += string.Format(" task removed {0:u}", DateTime.Now.ToUniversalTime());
            }
            catch (FaultException<CmSchedulerServiceFault> e)
            {
                LogEndRequestAndFaultException(logInfo, e);
                var auditTrailEntry = new AuditTrailEntry
                {
                    Level = AuditTrailEntryLevel.Error,
                    Category = "CategoryService",
                    Action = SchedulerResources.AuditTrailErrorTaskRemovalFailed,
                    Message = e.Message
                };

                AuditTrailLogger.Append(auditTrailEntry);

                throw; // Do not return response - it should be a SOAP exception
            }

            // The audit uses the task as the client sent it, because the engine has already
            // dropped its own copy.
            Task task = otaTask.DataObject;
            var changedBy = FormatLastChangedBy(task, SchedulerResources.AuditTrailMessageTaskRemovedBy);

            AuditTrailLogger.Append("TaskDeleted", changedBy);
            AuditTrailLogger.Append(task, new TaskListOperation(TaskListOperationType.Deleted, changedBy), "TaskListEntryDeleted");

            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// Updates the task given in task engine. Returns the updated task list.
        /// </summary>
        /// <param name="otaTask">the wrapper to contain the task to be updated.</param>
        /// <returns>The wrapped TaskListInfo.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> UpdateTask(XmlSerializationAdapter<Task> otaTask)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                otaTask.DataObject.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);
                InstrumentsTaskEngine.UpdateTaskData(otaTask.DataObject);
                logInfo += string.Format(" task updated {0:u}", DateTime.Now.ToUniversalTime());
            }
            catch (FaultException<CmSchedulerServiceFault> e)
            {
                LogEndRequestAndFaultException(logInfo, e);

                throw; // Do not return response - it should be a SOAP exception
            }

            var changedBy = FormatLastChangedBy(otaTask.DataObject, SchedulerResources.AuditTrailMessageTaskUpdatedBy);

            AuditTrailLogger.Append("TaskUpdated", changedBy);
            AuditTrailLogger.Append(otaTask.DataObject, new TaskListOperation(TaskListOperationType.Updated, changedBy), "TaskListEntryUpdated");

            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// Stops all running task instances of a task. Only one instance or zero instances can run due to the task
        /// state model, but this is not checked.
        /// </summary>
        /// <param name="otaTask">the wrapper to contain the task to be aborted.</param>
        /// <returns>The wrapped TaskListInfo.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> AbortTaskInstances(XmlSerializationAdapter<Task> otaTask)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            otaTask.DataObject.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);
            // The request is handed to the engine and the method returns at once. The returned
            // list may still show the instance running.
            InstrumentsTaskEngine.SendStopTaskInstanceRequest(otaTask.DataObject);

            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// Returns the current task list; the passed task instance is not evaluated.
        /// </summary>
        /// <param name="otaTaskInstanceInfo">the task instance to abort.</param>
        /// <returns>The wrapped TaskListInfo.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> AbortTaskInstance(XmlSerializationAdapter<TaskInstanceInfo> otaTaskInstanceInfo)
        {
            // The passed instance info is not read. This only returns the current lists.
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);

            logInfo = AddStartDateTimeToLogInfo(logInfo);
            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// Starts a task with a trigger reason. 
        /// </summary>
        /// <returns>The wrapped TaskListInfo.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> StartTaskInstance(XmlSerializationAdapter<Task> otaTask)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            otaTask.DataObject.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);

            InstrumentsTaskEngine.SendStartManuallyRequest(otaTask.DataObject);

            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// Indicates the next task instance to be executed via Start in Chromeleon 7.
        /// </summary>
        /// <returns>The wrapped TaskListInfo.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> IndicateNextTaskInstance(XmlSerializationAdapter<Task> otaTask)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            // Only the stamp is set. The task is not passed to the engine.
            otaTask.DataObject.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);
            return CreateDefaultResponse(logInfo);
        }

        /// <summary>
        /// Gets the TaskInstaceInfo for the task indicated by the given Task.  The input is
        /// a wrapped Task object containing everything needed by the Engine to find
        /// the matching task. 
        /// </summary>
        /// <param name="otaTask">the Wrapped Task object</param>
        /// <returns>The wrapped TaskInstanceInfo.</returns>
        public XmlSerializationAdapter<TaskInstanceInfo> LoadTaskInstanceInfo(XmlSerializationAdapter<Task> otaTask)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);
            TaskInstanceInfo taskInstanceInfo;

            try
            {
                
                // Any exception is logged here, not only scheduler faults, and then rethrown
                // unchanged.
                taskInstanceInfo = InstrumentsTaskEngine.GetTaskStatusData(otaTask.DataObject);
                CloseLogInfoAndLogIt(logInfo);
            }
            catch (Exception ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            return new XmlSerializationAdapter<TaskInstanceInfo>(taskInstanceInfo);
        }

        #region Audit Trail

        public XmlSerializationAdapter<GetAuditTrailResponse> GetAuditTrail(XmlSerializationAdapter<GetAuditTrailRequest> wrappedRequest)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            var request = wrappedRequest.DataObject;

            // Either get next chunk from buffer or first chunk from disk
            var response = !string.IsNullOrEmpty(request.ChunkIdentifier)
                        ? ReadAuditTrailFromBuffer(request.ChunkIdentifier)
                        : ReadAuditTrailFromDisk(request.Filter);

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<GetAuditTrailResponse>(response);
        }

        private GetAuditTrailResponse ReadAuditTrailFromBuffer(string chunkIdentifier)
        {
            bool remainingElements;
            // Returns at most the chunk size of entries and reports whether more entries remain
            // under this identifier.
            var chunk = AuditTrailBuffer.GetChunk(chunkIdentifier, AuditTrailResponseChunkSize, out remainingElements);

            var response = new GetAuditTrailResponse 
            {
                AuditTrailEntries = chunk,

                // No more chunks remaining -> set identifier to null to signal this
                ChunkIdentifier = remainingElements 
                                ? chunkIdentifier 
                                : null  
            };

            return response;
        }

        private GetAuditTrailResponse ReadAuditTrailFromDisk(AuditTrailFilter filter)
        {
            var entriesFromDisk = AuditTrailAdministrator.GetMatchingEntries(filter);
            // Materialised once so the count and the buffered copy both come from the same
            // snapshot.
            var resultSet = entriesFromDisk as AuditTrailEntry[] ?? entriesFromDisk.ToArray();

            // Small result set, send in single response
            if (resultSet.Count() <= AuditTrailResponseChunkSize)
            {
                return new GetAuditTrailResponse
                {
                    AuditTrailEntries = resultSet,
                    ChunkIdentifier = null
                };
            }

            // Large result set, add to buffer and return first chunk
            var identifier = AuditTrailBuffer.Add(resultSet);
            bool remainingElements;
            var chunk = AuditTrailBuffer.GetChunk(identifier, AuditTrailResponseChunkSize, out remainingElements);

            return new GetAuditTrailResponse
            {
                AuditTrailEntries = chunk,

                // No more chunks remaining -> set identifier to null to signal this
                ChunkIdentifier = remainingElements 
                                ? identifier
                                : null
            };
        }
        #endregion


        #region SchedulerSettings

        public XmlSerializationAdapter<SchedulerSettingsResponse> GetSchedulerSettings()
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            var response = new SchedulerSettingsResponse
            {
                Settings = AuditTrailSettingsManager.CurrentSettings,
            };

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<SchedulerSettingsResponse>(response);
        }

        public XmlSerializationAdapter<SchedulerSettingsResponse> SetSchedulerSettings(XmlSerializationAdapter<SetSchedulerSettingsRequest> serializedRequest)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            var request = serializedRequest.DataObject;

            // A null expiry leaves the stored setting unchanged, so clients can send a request
            // that only reads the current settings back.
            if (request.AuditTrailExpiry != null)
            {
                AuditTrailSettingsManager.AuditTrailExpiry = request.AuditTrailExpiry;
            }

            var response = new SchedulerSettingsResponse
            {
                Settings = AuditTrailSettingsManager.CurrentSettings,
            };

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<SchedulerSettingsResponse>(response);
        }

        #endregion

        #region Scheduler and server information

        public string GetServerTime()
        {
            // The universal sortable format, with date and time in UTC and a trailing Z. It is
            // independent of the server culture.
            return DateTime.UtcNow.ToString("u");
        }

        public string GetTimeZoneInfo()
        {
            // The Windows time zone identifier of the server, not its display name.
            return TimeZoneInfo.Local.Id;
        }

        /// <summary>
        /// Should return whether the cm6 user mode is disabled or not
        /// </summary>
        /// <param name="serializedRequest">The request to check the specified data source</param>
        /// <returns>True, if the cm6 user mode is disabled</returns>
        /// <remarks>
        /// Could be implemented just for Chromeleon7, because in a Chromeleon6 environment the user mode is always available. 
        /// </remarks>
        public XmlSerializationAdapter<CheckCm6UserAccountResponse> CheckCm6UserAccount(XmlSerializationAdapter<CheckCm6UserAccountRequest> serializedRequest)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            var response = new CheckCm6UserAccountResponse
            {
                IsCm6UserModeDisabled = InstrumentsTaskEngine.ChromeleonLegacyAccess.IsCm6UserModeDisabled()
            };

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<CheckCm6UserAccountResponse>(response);
        }

        /// <summary>
        /// Should check if the data source is mounted
        /// </summary>
        /// <param name="serializedRequest">The request to check the specified data source</param>
        /// <returns>True, if data source is available; False otherwise</returns> 
        /// <remarks>
        /// Could be implemented just for Chromeleon7, because file path of the data sources are always valid in CM6. 
        /// </remarks>
        public XmlSerializationAdapter<CheckCm6DataSourcesResponse> CheckCm6DataSources(XmlSerializationAdapter<CheckCm6DataSourcesRequest> serializedRequest)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);
            // For a null request the response has a null URI and reports not mounted, without
            // asking the engine.
            Uri queryFileUri = null;
            bool isAvailable = false;

            var request = serializedRequest.DataObject;
            if (request != null)
            {
                queryFileUri = request.QueryFileUri;
                isAvailable = InstrumentsTaskEngine.ChromeleonLegacyAccess.CheckDataSourceMountPoint(request);
            }

            var response = new CheckCm6DataSourcesResponse
            {
                QueryFileUri = queryFileUri,
                IsMounted = isAvailable
            };

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<CheckCm6DataSourcesResponse>(response);
        }

        #region ConnectionBase

        public XmlSerializationAdapter<SupportedTaskVersion> GetHighestSupportedTaskVersion()
        {
            // A fixed value. Clients compare it with their own task version to decide which task
            // format they may send.
            var supported = new SupportedTaskVersion
            {
                TaskCompatibility = TaskCompatibility.V1
            };

            return new XmlSerializationAdapter<SupportedTaskVersion>(supported);
        }

        public XmlSerializationAdapter<ServerInfo> GetServerInfo()
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            ServerInfo serverInfo = new ServerInfo
            {
                ComputerName = Environment.MachineName,
                OsVersion = Environment.OSVersion.VersionString,
                ProductVersion = Brimerel.Chromeleon.ProductInfo.Version.ToString(),
                SchedulerVersion = SchedulerServerVersions.CurrentVersion.ToString()
            };

            logInfo = string.Format("{0} {1:u}", logInfo, DateTime.Now.ToUniversalTime());
            s_WcfServerLogger.Info(logInfo);

            return new XmlSerializationAdapter<ServerInfo>(serverInfo);
        }

        public XmlSerializationAdapter<StartUpInfo> IsServiceCompletelyStarted()
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            // Reports true once the engine has left its startup phase.
            bool isStarted = !InstrumentsTaskEngine.IsStartingUp;
            logInfo += " IsStarted=" + isStarted;

            CloseLogInfoAndLogIt(logInfo);

            var serverInfo = new StartUpInfo
            {
                ComputerName = Environment.MachineName,
                OsVersion = Environment.OSVersion.VersionString,
                IsStarted = isStarted
            };

            return new XmlSerializationAdapter<StartUpInfo>(serverInfo);
        }

        public void Copy(Uri sourceUri, Uri targetUri)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            // Null URIs end the call silently. Nothing is queued and no end-of-request line is
            // logged.
            if (null == sourceUri || null == targetUri)
            {
                return;
            }

            // The factory may return null, for example for an unsupported URI pair. In that case
            // nothing is queued, and the call still returns normally.
            var copyTask = ConsoleTaskFactory.GetCopyTask(sourceUri, targetUri);
            if (copyTask != null)
            {
                InstrumentsTaskEngine.EnqueueTaskData(copyTask);
            }

            CloseLogInfoAndLogIt(logInfo);
        }

        public void Copy(Uri sourceUri, Uri[] targetUris)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            // Only a null array is rejected here. An empty array is passed on to the factory.
            if (null == sourceUri || targetUris == null)
            {
                return;
            }

            var copyTask = ConsoleTaskFactory.GetCopyToManyTask(sourceUri, targetUris);
            if (copyTask != null)
            {
                InstrumentsTaskEngine.EnqueueTaskData(copyTask);
            }

            CloseLogInfoAndLogIt(logInfo);
        }

        #endregion

        #endregion

        #endregion


        #region Properties

        protected static IInstrumentTaskScheduleEngine InstrumentsTaskEngine
        {
            get { return SchedulerWcfHost.TaskEngine; }
        }

        protected static SettingsManager AuditTrailSettingsManager
        {
            get { return SchedulerWcfHost.SettingsManager; }
        }

        protected static IAuditTrailLogger AuditTrailLogger
        {
            get { return SchedulerWcfHost.AuditTrailLogger; }
        }

        protected static IAuditTrailAdministration AuditTrailAdministrator
        {
            get { return SchedulerWcfHost.AuditTrailAdministrator; }
        }

        private static AuditTrailResponseBuffer AuditTrailBuffer
        {
            get { return SchedulerWcfHost.AuditTrailResponseBuffer; }
        }

        /// <summary>
        /// Resolved on every access from the current WCF operation context, so it is null outside a
        /// service call, for example in the static host notifications. Every static accessor above
        /// depends on it, so those accessors only work while a WCF operation is in progress.
        /// </summary>
        private static ISchedulerWcfHost SchedulerWcfHost
        {
            get 
            {
                if (OperationContext.Current != null)
                {
                    return OperationContext.Current.Host as ISchedulerWcfHost;
                }

                return null;
            }
        }
        #endregion

        #region Notifications

        public static void NotifyHostClosed()
        {
            TaskEngineLogger.LogInfo("Host is closed.", false);
            // Host events can arrive outside a service call, where no host can be resolved. In
            // that case only the task engine log gets the entry and no audit entry is written.
            if (SchedulerWcfHost != null)
            {
                AuditTrailLogger.Append("SchedulerServiceStopped", SchedulerResources.SchedulerServiceStoppedMessage);
            }
        }

        public static void NotifyHostOpened(bool unitTest)
        {
            TaskEngineLogger.LogInfo("Host is opened.", unitTest);
            var userAccountSettings = SchedulerServerUtil.GetUserAccountSettings();
            TaskEngineLogger.LogInfo(
                        String.Format(CultureInfo.InvariantCulture, "{0}", userAccountSettings), false
                    );
            // Host events can arrive outside a service call, where no host can be resolved. In
            // that case only the task engine log gets the entry and no audit entry is written.
            if (SchedulerWcfHost != null)
            {
                AuditTrailLogger.Append("SchedulerServiceStarted", userAccountSettings);
            }
        }

        public static void NotifyHostOpening()
        {
            TaskEngineLogger.LogInfo("Host is opening.", false);
        }

        public static void NotifyHostFaulted()
        {
            TaskEngineLogger.LogWarn("Host is faulted.", false);
            if (SchedulerWcfHost != null)
            {
                AuditTrailLogger.Append("SchedulerServiceFaulted", SchedulerResources.SchedulerServiceFaultedMessage);
            }
        }

        public static void NotifyHostClosing(bool unitTest)
        {
            TaskEngineLogger.LogInfo("Host is closing.", unitTest);

            // The scheduler's own logon is ended while the host is closing, before the closed
            // notification.
            LogonData.DoLogoff();
            TaskEngineLogger.LogInfo("Logoff Scheduler done.", unitTest);
        }

        #endregion


        public void Dispose()
        {
            //no dispose at this time
        }

        /// <summary>
        /// The logger is named after CmSchedulerServer, so entries from this class appear under
        /// that logger name.
        /// </summary>
        static private readonly ILog s_WcfServerLogger = LogManager.GetLogger(typeof(CmSchedulerServer));

        private static void CloseLogInfoAndLogIt(string logInfo)
        {
            // Appends the end time to a line that began with the method name and start time.
            // Example: "AddTask <start> - task added <t> <end>".
            logInfo = string.Format("{0} {1:u}", logInfo, DateTime.Now.ToUniversalTime());
            s_WcfServerLogger.Info(logInfo);
        }

        private static string AddStartDateTimeToLogInfo(string logInfo)
        {
            logInfo = string.Format("{0} {1:u} -", logInfo, DateTime.Now.ToUniversalTime());
            return logInfo;
        }

        /// <summary>
        /// Despite its name, the first parameter receives the accumulated log line, so the error
        /// line carries the method name and start time.
        /// </summary>
        private static void LogEndRequestAndFaultException(string methodName, Exception exception)
        {
            if (exception is FaultException<CmSchedulerServiceFault>)
            {
                // get message from SOAP payload
                CmSchedulerServiceFault serviceFault = ((FaultException<CmSchedulerServiceFault>)exception).Detail;
                // Prefers the message carried in the fault detail, which is what the client sees.
                // It falls back to the exception message when the detail is null.
                string message = (serviceFault != null) ? serviceFault.Message : exception.Message;              

                s_WcfServerLogger.Error(string.Format("{1} {0:u} - Exception: {2} ",
                    DateTime.Now.ToUniversalTime(), methodName, message));
            }
            else
            {
                // Other exceptions are logged through their full ToString output, including the
                // stack trace.
                s_WcfServerLogger.Error(string.Format("{1} {0:u} - Exception: {2} ",
                  DateTime.Now.ToUniversalTime(), methodName, exception));
            }
        }

        private static string GetCreatedBy(Task task)
        {
            string createdBy = string.Empty;

            if (task != null && task.RegistrationInfo != null)
            {
                try
                {
                    // The resource string receives the task name as {0} and the author as {1}.
                    createdBy = string.Format(
                        SchedulerResources.AuditTrailMessageTaskCreatedBy,
                            task.RegistrationInfo.Name,
                            task.RegistrationInfo.Author);
                }
                catch (Exception)
                {
                    createdBy = string.Empty;
                }
            }

            return createdBy;
        }
        private static Task GetTaskToUpdate(XmlSerializationAdapter<Task> otaTask)
        {
            return InstrumentsTaskEngine.GetTaskDataByIdentifier(otaTask.DataObject);
        }
        private static XmlSerializationAdapter<TaskListCommandResponse> CreateDefaultResponse(string responseMethod)
        {
            // Both lists are read from the engine at response time, so they include the change
            // just made. The as casts give null if the engine returns a non-IList collection.
            TaskListCommandResponse response = new TaskListCommandResponse
            {
                Tasks = InstrumentsTaskEngine.GetTaskDataList() as IList,
                TaskInstanceInfos = InstrumentsTaskEngine.GetTaskStatusDataList() as IList
            };

            CloseLogInfoAndLogIt(responseMethod);
            return new XmlSerializationAdapter<TaskListCommandResponse>(response);
        }

        private static string FormatLastChangedBy(Task task, string formatString)
        {
            string lastChangedBy = string.Empty;

            if (task != null && task.RegistrationInfo != null)
            {
                try
                {
                    // The format string receives the task name as {0} and the last editor as {1}.
                    lastChangedBy = string.Format(
                        formatString,
                            task.RegistrationInfo.Name,
                            task.RegistrationInfo.LastChangedBy);
                }
                catch (Exception)
                {
                    lastChangedBy = string.Empty;
                }
            }

            return lastChangedBy;
        }
#region ICommon

        /// <summary>
        /// Implementation of the ICommon method used to perform a file (single or batch) data file transfer
        /// from XVault to workstation.
        /// </summary>
        /// <param name="downloadParams">Wrapped request object</param>
        /// <returns>Wrapped DownloadResponse object</returns>
        public XmlSerializationAdapter<DownloadResponse> Download(XmlSerializationAdapter<DownloadParams> downloadParams)
        {
            DownloadResponse downloadResponse;
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                // Requests missing the data object or either item are refused as a SOAP fault
                // before anything is queued.
                if (downloadParams.DataObject == null || null == downloadParams.DataObject.ControllerVaultItem || null == downloadParams.DataObject.RemoteItem)
                {
                    throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault("Empty arguments for the download task."));
                }

                // The line logs the mode followed by the remote item and then the vault item.
                logInfo += string.Format("Mode: {2} {0} -> {1}", downloadParams.DataObject.RemoteItem, downloadParams.DataObject.ControllerVaultItem, downloadParams.DataObject.Mode);

                // The engine returns the identifier the client uses later to poll status or remove
                // the transfer.
                var taskIdentifier = InstrumentsTaskEngine.AddDownload(downloadParams.DataObject);
                downloadResponse = new DownloadResponse {TaskIdentifier = taskIdentifier};
            }
            catch(FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<DownloadResponse>(downloadResponse);
        }



        /// <summary>
        ///  Implements the ICommon method used to perform local cache synchonization of content cache
        /// </summary>
        /// <param name="syncParams">Wrapped request object.</param>
        /// <returns>Wrapped SyncRawDataResponse object.</returns>
        public XmlSerializationAdapter<SyncRawDataResponse> SynchronizeRawData(XmlSerializationAdapter<SyncParams> syncParams)
        {
            SyncRawDataResponse syncRawDataResponse;
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                if (syncParams.DataObject != null)
                {
                    logInfo += syncParams.DataObject.ControllerVaultItem;
                }

                // The engine returns the identifier the client uses later to poll status or remove
                // the job.
                var taskIdentifier = InstrumentsTaskEngine.AddSynchronizeRawData(syncParams.DataObject.ControllerVaultItem, syncParams.DataObject.InteractiveOperation);
                syncRawDataResponse = new SyncRawDataResponse { TaskIdentifier = taskIdentifier };
            }
            catch (FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<SyncRawDataResponse>(syncRawDataResponse);
        }

        /// <summary>
        /// Implementation of the ICommon method used to perform a file (single or batch) data file transfer
        /// from XVault to workstation.
        /// </summary>
        /// <param name="uploadParams">Wrapped request object</param>
        /// <returns>Wrapped UploadResponse object</returns>
        public XmlSerializationAdapter<UploadResponse> Upload(XmlSerializationAdapter<UploadParams> uploadParams)
        {
            UploadResponse uploadResponse;
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                if (uploadParams.DataObject != null)
                {
                    logInfo += uploadParams.DataObject.ControllerVaultItem;
                }

                // The engine returns the identifier the client uses later to poll status or remove
                // the job.
                var taskIdentifier = InstrumentsTaskEngine.AddUpload(uploadParams.DataObject.ControllerVaultItem, uploadParams.DataObject.InteractiveOperation);

                uploadResponse = new UploadResponse {TaskIdentifier = taskIdentifier};
            }
            catch (FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<UploadResponse>(uploadResponse);
        }
#endregion ICommon

#region IInstruments
        /// <summary>
        /// Gets the wrapped status of the transfer task identified by the taskIdentifier
        /// </summary>
        /// <param name="task">the wrapped task object.</param>
        /// <returns>The wrapped Status object.</returns>
        public XmlSerializationAdapter<TaskStatusResponse> GetTaskStatus(XmlSerializationAdapter<Task> task)
        {
            TaskStatusResponse taskStatus;
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                if (task.DataObject != null)
                {
                    logInfo += (task.DataObject.Identifier);
                }
                
                taskStatus = InstrumentsTaskEngine.GetInstrumentTaskStatusData(task.DataObject);

                // A null status is passed back to the client as is, and only the log line is
                // skipped.
                if (taskStatus != null)
                {
                    logInfo += (string.Format(" {0} {1} {2}", taskStatus.TaskStatus, taskStatus.Progress.Current, taskStatus.Progress.Max));
                }
            }
            catch( FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<TaskStatusResponse>(taskStatus);
        }

        /// <summary>
        /// Removes all data of the transfer task from the transfer task queue and if the task is currently running
        /// it cancels the task.
        /// </summary>
        /// <param name="task">the wrapped transfer task object to be removed.</param>
        /// <returns>The wrapped RemoveTaskResponse object.</returns>
        XmlSerializationAdapter<RemoveTaskResponse> IInstruments.RemoveTask(XmlSerializationAdapter<Task> task)
        {
            RemoveTaskResponse removeTaskResponse;
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                try
                {
                    if (task.DataObject != null)
                    {
                        logInfo += (task.DataObject.Identifier);
                    }
                    // A false return is reported to the client as Removed = false, not as a fault.
                    bool isRemoved = InstrumentsTaskEngine.RemoveTaskData(task.DataObject);
                    removeTaskResponse = new RemoveTaskResponse { Removed = isRemoved };
                }
                catch(CannotDeleteRunningTaskException)
                {
                    throw new FaultException<CmSchedulerServiceFault>(
                             new CmSchedulerServiceFault(Mivotor.Chromeleon.Common.Scheduler.SchedulerResources.CannotDeleteARunningTask));
                }
            }
            catch (FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<RemoveTaskResponse>(removeTaskResponse);
        }

        /// <summary>
        /// Start the clean-up task to the the XVault task queue.
        /// </summary>
        /// <returns>The wrapped CleanupXVaultResponse.</returns>
        public XmlSerializationAdapter<CleanupXVaultResponse> CleanupXVault()
        {
            CleanupXVaultResponse cleanupXVaultResponse;
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                // Only queues the cleanup. The identifier lets the client follow its progress.
                var taskIdentifier = InstrumentsTaskEngine.AddCleanupXVault();
                cleanupXVaultResponse = new CleanupXVaultResponse { TaskIdentifier = taskIdentifier };
            }
            catch (FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<CleanupXVaultResponse>(cleanupXVaultResponse);
        }
        public XmlSerializationAdapter<DiagnosticTaskResponse> SetScheduledDiagnosticTask(XmlSerializationAdapter<DiagnosticTaskInfo> task)
        {
            return RunDiagnosticTaskOperation(MethodBase.GetCurrentMethod().Name, response =>
            {
                response.Succeeded = InstrumentsTaskEngine.SetScheduledDiagnosticTask(task.DataObject) != null;
                if (response.Succeeded)
                {
                    response.DiagnosticTaskInfo.Add(task.DataObject);
                }
            });
        }

        public XmlSerializationAdapter<DiagnosticTaskResponse> GetScheduledDiagnosticTasks(XmlSerializationAdapter<DiagnosticTaskIdentifier> task)
        {
            return RunDiagnosticTaskOperation(MethodBase.GetCurrentMethod().Name, response =>
            {
                response.DiagnosticTaskInfo.AddRange(InstrumentsTaskEngine.GetScheduledDiagnosticTasks(task.DataObject));
                response.Succeeded = true;
            });
        }

        public XmlSerializationAdapter<DiagnosticTaskResponse> RemoveScheduledDiagnosticTasks(XmlSerializationAdapter<DiagnosticTaskIdentifier> task)
        {
            return RunDiagnosticTaskOperation(MethodBase.GetCurrentMethod().Name, response =>
            {
                InstrumentsTaskEngine.RemoveScheduledDiagnosticTasks(task.DataObject);
                response.Succeeded = true;
            });
        }

        public XmlSerializationAdapter<DiagnosticTaskResponse> MoveScheduledDiagnosticTasks(XmlSerializationAdapter<DiagnosticTaskIdentifier> sourceTaskIdentifier, XmlSerializationAdapter<DiagnosticTaskIdentifier> targetTaskIdentifier)
        {
            return RunDiagnosticTaskOperation(MethodBase.GetCurrentMethod().Name, response =>
            {
                response.Succeeded = InstrumentsTaskEngine.MoveScheduledDiagnosticTasks(sourceTaskIdentifier.DataObject, targetTaskIdentifier.DataObject);
            });
        }

        /// <summary>
        /// Runs a diagnostic task operation of the engine into a new response, logged like the other requests.
        /// </summary>
        private static XmlSerializationAdapter<DiagnosticTaskResponse> RunDiagnosticTaskOperation(string methodName, Action<DiagnosticTaskResponse> operation)
        {
            var logInfo = AddStartDateTimeToLogInfo(methodName);
            var response = new DiagnosticTaskResponse();

            try
            {
                operation(response);
            }
            catch (FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            CloseLogInfoAndLogIt(logInfo);
            return new XmlSerializationAdapter<DiagnosticTaskResponse>(response);
        }
#endregion IInstruments

#region IConsole

        /// <summary>
        /// Adds customized synchronization job to the instrument task engine. If this customized synchronization job
        /// already exists, the data are updated.
        /// </summary>
        /// <param name="customizedSyncParameters">transport object containing the synchronization job parameters.</param>
        public void SynchronizeCustomized(XmlSerializationAdapter<CustomizedSyncParameters> customizedSyncParameters)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                if (customizedSyncParameters.DataObject != null)
                {
                    logInfo += customizedSyncParameters.DataObject.ToString();
                }

                InstrumentsTaskEngine.AddOrUpdateInstrumentAuditTrailSynchronization(customizedSyncParameters.DataObject);

            }
            catch (FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            CloseLogInfoAndLogIt(logInfo);
        }

        /// <summary>
        /// Removes the customized synchronization job from the instrument task engine task queue.
        /// </summary>
        /// <param name="customizedSyncParameters">transport object containing the synchronization job parameters.</param>
        public void RemoveSynchronizeCustomized(XmlSerializationAdapter<CustomizedSyncParameters> customizedSyncParameters)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                if (customizedSyncParameters.DataObject != null)
                {
                    logInfo += customizedSyncParameters.DataObject.ToString();
                }

                InstrumentsTaskEngine.RemoveInstrumentAuditTrailSynchronization(customizedSyncParameters.DataObject);
                // The end line is written only on success. A fault logs the error line instead.
                CloseLogInfoAndLogIt(logInfo);
            }
            catch (FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }
        }

        /// <summary>
        /// Cancels a running task. If the task is not running no action will be done.
        /// </summary>
        /// <param name="cancelTaskParameter">transport object containing the task identifier, which is identifying the task to be canceled.</param>
        public void CancelTask(XmlSerializationAdapter<CancelTaskParams> cancelTaskParameter)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                if (cancelTaskParameter.DataObject != null)
                {
                    logInfo += cancelTaskParameter.DataObject.ToString();
                }

                InstrumentsTaskEngine.SendStopTaskInstanceRequest(
                    new Task {Identifier = cancelTaskParameter.DataObject.TaskIdentifier});

                CloseLogInfoAndLogIt(logInfo);
            }
            catch (FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }
        }
        /// <summary>
        /// Gets the wrapped status of the instrument audit trail synchronization job identified by the identifier within the data object passed in the wrapper.
        /// </summary>
        /// <param name="customizedSyncParameters">the wrapper containing the task identifier.</param>
        /// <returns>The wrapped Status object.</returns>
        public XmlSerializationAdapter<CustomizedSyncStatusInfo> GetSynchronizeCustomizedStatus(XmlSerializationAdapter<CustomizedSyncParameters> customizedSyncParameters)
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            try
            {
                // The status is fetched before the parameters are added to the log line, so the
                // line only grows if the lookup succeeds.
                CustomizedSyncStatusInfo customizedSyncParametersTaskStatus = InstrumentsTaskEngine.GetTaskStatusOfInstrumentAuditTrailSynchronization(customizedSyncParameters.DataObject);
                if (customizedSyncParameters.DataObject != null)
                {
                     logInfo += customizedSyncParameters.DataObject.ToString();                     
                }


                CloseLogInfoAndLogIt(logInfo);
                return new XmlSerializationAdapter<CustomizedSyncStatusInfo>(customizedSyncParametersTaskStatus);
            }
            catch (FaultException<CmSchedulerServiceFault> ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }
        }

        /// <summary>
        /// Returns the status of all instrument audit trail synchronization tasks currently in the task queue of the task service.
        /// </summary>
        /// <returns>The wrapped Status object.</returns>
        public XmlSerializationAdapter<AllCustomizedSyncParameterResponse> GetAllCustomizedSyncParameters()
        {
            var logInfo = string.Format("{0}", MethodBase.GetCurrentMethod().Name);
            logInfo = AddStartDateTimeToLogInfo(logInfo);

            AllCustomizedSyncParameterResponse allCustomizedSyncParameterResponse = new AllCustomizedSyncParameterResponse();

            try
            {
                IList<CustomizedSyncParameters> customizedSyncParameterses = InstrumentsTaskEngine.GetTaskStatusListOfInstrumentAuditTrailSynchronization();
                // Copied into the response's own list, which the response object provides.
                foreach (CustomizedSyncParameters customizedSyncParameterse in customizedSyncParameterses)
                {
                    allCustomizedSyncParameterResponse.CustomizedSyncParameters.Add(customizedSyncParameterse);
                }


                CloseLogInfoAndLogIt(logInfo);
            }
            catch (Exception ex)
            {
                LogEndRequestAndFaultException(logInfo, ex);

                throw; // Do not return response - it should be a SOAP exception
            }

            return new XmlSerializationAdapter<AllCustomizedSyncParameterResponse>(allCustomizedSyncParameterResponse);
        }

#endregion IConsole






    }
}
