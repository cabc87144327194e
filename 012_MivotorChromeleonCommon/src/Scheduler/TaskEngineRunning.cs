/*
 * Runs the scheduler while it is in the running state. The constructor takes over the task data
 * queues from the previous engine state, then builds a RunningTasks helper over them, initializes
 * it and starts its heartbeat. Most requests pass straight to extension methods on TaskDataQueues.
 * The add methods build a task with InstrumentsTaskFactory, set its LastUpdateSend and
 * LastUpdateReceived about one second apart, and enqueue or add-or-update it.
 * ItemNotFoundException and ItemAlreadyQueuedException from the queues become
 * FaultException<CmSchedulerServiceFault> with the same message, so service callers get a fault.
 * Stop and RunTestModeCleanup stop running tasks before they save or reload the queue data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.AdditionalSettings;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Fault;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal partial class TaskEngineRunning : TaskEngineStateBase, ITaskEngineStatus, IInstrumentTaskScheduleEngine, IInstrumentAuditTrailTaskScheduleEngine
    {
        /// <summary>
        /// Built in the constructor over the same TaskDataQueues this instance uses, and disposed
        /// in Dispose before the base class is disposed.
        /// </summary>
        private readonly RunningTasks m_RunningTasks;

        public TaskEngineRunning(ITaskEngineStatus taskEngineStatus)
        {
            Engine = taskEngineStatus.Engine;

            // After taking over the queues, the previous state's reference is set to null, so the
            // outgoing state object no longer holds them.
            TaskDataQueues = taskEngineStatus.TaskDataQueues;
            taskEngineStatus.TaskDataQueues = null;

            // Receives the queues just taken over along with the engine's audit trail, clock, data
            // vault unavailability cache and legacy access, so both objects work on one shared
            // queue set.
            m_RunningTasks = new RunningTasks(
                Identifier,
                IsInTestMode,
                Engine.AuditTrail,
                Engine.EngineTime,
                TaskDataQueues,
                Engine.DataVaultUnavailabilityDataCache,
                Engine.ChromeleonLegacyAccess);
            // Initialize runs before the heartbeat timer starts; Stop undoes these steps in
            // reverse, stopping the timer before StopAndCleanup.
            m_RunningTasks.Initialize();
            m_RunningTasks.StartHeartbeatTimer();

            // The audit trail gets a scheduler-start entry only outside test mode.
            if (!IsInTestMode)
            {
                Engine.AuditTrail.Append("SchedulerServiceStarting", TaskDataQueues.ExtGetSchedulerStartMessage());
            }
        }

        public override void Dispose()
        {
            m_RunningTasks.Dispose();
            base.Dispose();
        }

        public EngineStates Name
        {
            get { return EngineStates.Running; }
        }

        public void SendStopTaskInstanceRequest(Task taskDataObject)
        {
            // Any outcome of the stop attempt is not passed back to the caller.
            m_RunningTasks.TryStopInstance(taskDataObject);
        }

        public void SendStartManuallyRequest(Task taskDataObject)
        {
            // Passes a clone, so the caller's object is not the one stored; if Clone does not
            // return a Task, the 'as' cast passes null.
            TaskDataQueues.ExtUpdateTaskDataOfNonRunningTask(taskDataObject.Clone() as Task);
        }

        public void EnqueueTaskData(Task taskDataObject)
        {
            // Public callers always enqueue with the network data acquisition flag false; only the
            // Add methods below pass true.
            EnqueueTaskData(taskDataObject, false);
        }

        public bool RemoveTaskData(Task taskDataObject)
        {
            return TaskDataQueues.ExtTryRemoveExistingTaskData(taskDataObject);
        }

        public void UpdateTaskData(Task taskDataObject)
        {
            try
            {
                TaskDataQueues.ExtUpdateTaskData(taskDataObject);
            }
            catch (ItemNotFoundException e)
            {
                // A missing task becomes a service fault carrying the original exception message,
                // so a service client sees it as a fault instead of an unhandled exception.
                throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(e.Message));
            }
        }

        public Task GetTaskDataByIdentifier(Task taskDataWithTaskIdentifier)
        {
            return TaskDataQueues.ExtGetTaskDataByIdentifier(taskDataWithTaskIdentifier);
        }

        public IList<Task> GetTaskDataList()
        {
            return TaskDataQueues.ExtGetTaskDataList();
        }

        public IList<TaskInstanceInfo> GetTaskStatusDataList()
        {
            return TaskDataQueues.ExtGetTaskStatusDataList();
        }

        public TaskInstanceInfo GetTaskStatusData(Task taskDataObject)
        {
            return TaskDataQueues.ExtGetTaskStatusData(taskDataObject);
        }

        public IList<Task> GetDiagnosticTestTaskList(DiagnosticTaskIdentifier diagnosticTaskIdentifier)
        {
            return TaskDataQueues.ExtFindDiagnosticTasks(diagnosticTaskIdentifier);
        }

        public void RunTestModeCleanup()
        {
            // Save-to-data-store events are turned off before running tasks are stopped, so the
            // cleanup itself is not saved through them; then the store is renewed and the queues
            // are reloaded from disk.
            TaskDataQueues.ExtDisableSaveToDataStoreEvents();
            m_RunningTasks.StopAndCleanup();

            TaskDataQueues.ExtRenewDataStore();
            TaskDataQueues.ExtInitializeQueuesAndReadInDataFromDisk();
        }

        /// <summary>
        /// A running engine never reports itself as starting up.
        /// </summary>
        public bool IsStartingUp { get { return false; } }

        public void Start()
        {
            // Start only logs a message here; nothing is restarted.
            TaskEngineLogger.LogInfo(string.Format(CultureInfo.CurrentCulture, SchedulerResources.TaskEngineIsAlreadyStarted), IsInTestMode);
        }

        public void Stop()
        {
            // The heartbeat stops first, then the running tasks. After that, save events are
            // turned off and the queues are saved once, explicitly.
            m_RunningTasks.StopHeartbeatTimer();

            m_RunningTasks.StopAndCleanup();

            TaskDataQueues.ExtDisableSaveToDataStoreEvents();
            TaskDataQueues.ExtSaveTaskDataQueues();
        }

        public string AddOrUpdateInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject)
        {
            // The factory creates a fresh definition. If exactly one matching task already exists,
            // its identifier is copied in, so the add-or-update replaces that task instead of
            // adding a second one.
            var taskDefinition = InstrumentsTaskFactory.CreateCustomizedSynchronizationTask(dataObject);
            var tasks = TaskDataQueues.ExtFindInstrumentTasks(dataObject);
            if (tasks.Count == 1)
            {
                taskDefinition.Identifier = tasks[0].Identifier;
            }
            else if (tasks.Count != 0)
            {
                // More than one matching task is treated as an invalid state; the exception
                // message is the parameter object's text.
                throw new InvalidOperationException(dataObject.ToString());
            }

            taskDefinition.ConsiderDataVaultUnavailability = true;
            // Unlike the other add methods, LastUpdateSend is set to DateTime.MinValue, while
            // LastUpdateReceived is one second after the current engine time.
            taskDefinition.Definition.LastUpdateSend = DateTime.MinValue;
            taskDefinition.Definition.LastUpdateReceived = EngineTime.Now.AddSeconds(1);
            TaskDataQueues.ExtAddOrUpdateTaskData(taskDefinition);

            return taskDefinition.Identifier;
        }

        public void RemoveInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject)
        {
            // Throws a service fault when no matching task exists; if several match, the first is
            // used.
            var task = GetTaskOrThrowExceptionWhenNotExists(dataObject, string.Format(CultureInfo.CurrentCulture, SchedulerResources.CustomSyncTaskNotFound, dataObject));
            if (dataObject.AdditionalSettings == null)
            {
                if (task != null)
                {
                    // Instead of being removed at once, the task is rescheduled as a one-shot
                    // manual run that expires on success and is then deleted.
                    if (dataObject.UploadSourceItemsAndRemoveFinishedTask)
                    {
                        task.Settings.ExpiresOnSuccess = true;
                        task.Settings.DeleteExpiredTaskAfter = true;
                        task.Definition.ClearTriggers();
                        // A request at time t sets the start boundary to t plus 10 seconds, and
                        // LastUpdateReceived below to t plus 1 second, both from the local clock.
                        var trigger = new Manually { StartBoundry = DateTime.Now.AddSeconds(10), Enabled = true };
                        task.Definition.AddTaskTrigger(trigger);
                        task.Definition.LastUpdateSend = DateTime.Now;
                        task.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);
                        UpdateTaskData(task);
                    }
                    else
                    {
                        // Without the upload flag, the task is removed only if RunningTasks
                        // considers it stoppable.
                        m_RunningTasks.RemoveTaskIfStoppable(task);
                    }
                }
            }
            else
            {
                var smartXSettings = dataObject.AdditionalSettings as SmartXSettings;
                if (smartXSettings != null && dataObject.DeleteTargetItemsAndRemoveFinishedTask)
                {
                    // The status call updates the request's own SmartXSettings object and returns
                    // it, so currentSmartXSettings is the same instance as smartXSettings, now
                    // holding the fresh DownloadStatus and URL.
                    var taskStatus = GetTaskStatusOfInstrumentAuditTrailSynchronization(dataObject);
                    var currentSmartXSettings = taskStatus.AdditionalSettings as SmartXSettings;
                    if (currentSmartXSettings.DownloadStatus == InstrumentsItemSubStatus.Done)
                    {
                        // The removal task targets the method URL reported by the finished sync
                        // and refers to the sync task by its identifier.
                        var delTask = InstrumentsTaskFactory.CreateRemoveDownloadAndItsItemTask(currentSmartXSettings.SmartXInstrumentMethodUrl, task.Identifier);
                        delTask.Definition.LastUpdateSend = DateTime.Now;
                        delTask.Definition.LastUpdateReceived = DateTime.Now.AddSeconds(1);
                        EnqueueTaskData(delTask);
                    }

                    // A failed download only removes the task data. A pending one is left alone,
                    // so the request does nothing until the status becomes Done or Failed.
                    if (currentSmartXSettings.DownloadStatus == InstrumentsItemSubStatus.Failed && task != null)
                    {
                        this.RemoveTaskData(task);
                    }
                }
            }
        }

        /// <summary>
        /// Supports only SmartX settings. It fills the request's SmartXSettings in place from the
        /// first matching task's status and returns them wrapped; any other settings, or no
        /// matching task, raise a service fault.
        /// </summary>
        public CustomizedSyncStatusInfo GetTaskStatusOfInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject)
        {
            var smartXSettings = dataObject.AdditionalSettings as SmartXSettings;
            if (smartXSettings != null)
            {
                var task = TaskDataQueues.ExtFindInstrumentTasks(dataObject).FirstOrDefault();
                if (task != null)
                {
                    var taskInstanceInfo = this.GetTaskStatusData(task.Clone() as Task);
                    if (taskInstanceInfo != null)
                    {
                        // Finished maps to Done and Failed maps to Failed; every other status, or
                        // no status info at all, maps to Pending.
                        if (taskInstanceInfo.Status == TaskStatus.Finished ||
                            taskInstanceInfo.Status == TaskStatus.Failed)
                        {
                            smartXSettings.DownloadStatus = taskInstanceInfo.Status == TaskStatus.Failed ? InstrumentsItemSubStatus.Failed : InstrumentsItemSubStatus.Done;

                            if (taskInstanceInfo.Status == TaskStatus.Finished)
                            {
                                // A finished task must have a CustomizedSynchronization with
                                // parameters as its first action; otherwise a SystemError fault is
                                // raised instead of returning a partial result.
                                var firstTaskAction = taskInstanceInfo.Actions.FirstOrDefault();
                                var customizedSync = firstTaskAction as CustomizedSynchronization;
                                if (customizedSync == null || customizedSync.CustomizedSyncParameters == null)
                                {
                                    throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(SchedulerResources.SystemError));
                                }

                                var sxSettings = customizedSync.CustomizedSyncParameters.AdditionalSettings as SmartXSettings;
                                if (sxSettings != null)
                                {
                                    smartXSettings.SmartXInstrumentMethodUrl = sxSettings.SmartXInstrumentMethodUrl;
                                }
                            }
                        }
                        else
                        {
                            smartXSettings.DownloadStatus = InstrumentsItemSubStatus.Pending;
                        }
                    }
                    else
                    {
                        smartXSettings.DownloadStatus = InstrumentsItemSubStatus.Pending;
                    }

                    // The task's Result text is copied whatever the status; with no status info,
                    // the message is empty.
                    smartXSettings.DownloadMessage = taskInstanceInfo != null ? taskInstanceInfo.Result : string.Empty;

                    var result = new CustomizedSyncStatusInfo { AdditionalSettings = smartXSettings };
                    return result;
                }
            }

            throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(string.Format(SchedulerResources.CustomSyncTaskDoesNotSupportStatus, dataObject)));
        }

        /// <summary>
        /// Collects the sync parameters of every customized task. A task with several customized
        /// synchronization actions adds one entry per action.
        /// </summary>
        public IList<CustomizedSyncParameters> GetTaskStatusListOfInstrumentAuditTrailSynchronization()
        {
            var list = new List<CustomizedSyncParameters>();
            var taskList = TaskDataQueues.ExtSelectAllCustomizedTasks();
            foreach (var task in taskList)
            {
                IEnumerable<TaskAction> taskActions = task.Definition.Actions;
                // An action must both have the CustomizedSynchronization action type and be of
                // that class; an action with the type but another class is skipped.
                list.AddRange(taskActions.Where(taskAction => taskAction.ActionType == ActionType.CustomizedSynchronization).OfType<CustomizedSynchronization>().Select(customizedSynchronization => customizedSynchronization.CustomizedSyncParameters));
            }
            return list;
        }

        public string AddDownload(DownloadParams downloadParams)
        {
            // Only BaseMethodFromEWorkflow passes the mode explicitly; every other mode uses the
            // two-argument factory overload.
            var taskDefinition = downloadParams.Mode == DownloadMode.BaseMethodFromEWorkflow
                                           ? InstrumentsTaskFactory.CreateDownloadTaskDefinition(downloadParams.ControllerVaultItem, downloadParams.RemoteItem,
                                                                                                 DownloadMode.BaseMethodFromEWorkflow)
                                           : InstrumentsTaskFactory.CreateDownloadTaskDefinition(downloadParams.ControllerVaultItem, downloadParams.RemoteItem);
            // A factory that cannot build the task returns null, which is reported as a fault
            // naming the controller vault item.
            if (taskDefinition == null)
            {
                throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(string.Format(SchedulerResources.DownloadTaskCouldNotBeCreated, downloadParams.ControllerVaultItem)));
            }

            taskDefinition.NeedsUnitTestDataSource = IsInTestMode;
            // EngineTime.Now is read twice, so LastUpdateReceived lands at least one second after
            // LastUpdateSend.
            taskDefinition.Definition.LastUpdateSend = EngineTime.Now;
            taskDefinition.Definition.LastUpdateReceived = EngineTime.Now.AddSeconds(1);
            // Enqueued as a network data acquisition task; a task that is already queued raises a
            // fault through the private EnqueueTaskData.
            EnqueueTaskData(taskDefinition, true);
            return taskDefinition.Identifier;
        }

        public string AddSynchronizeRawData(Uri urlOfTheSequenceLocatedOnXVault, bool interactive)
        {
            var taskDefinition = InstrumentsTaskFactory.CreateSynchronizationTaskDefinition(urlOfTheSequenceLocatedOnXVault);
            taskDefinition.NeedsUnitTestDataSource = IsInTestMode;
            taskDefinition.Definition.LastUpdateSend = EngineTime.Now;
            taskDefinition.Definition.LastUpdateReceived = EngineTime.Now.AddSeconds(1);
            // Interactive requests ignore data vault unavailability; non-interactive ones take it
            // into account.
            taskDefinition.ConsiderDataVaultUnavailability = !interactive;
            EnqueueTaskData(taskDefinition, true);
            return taskDefinition.Identifier;
        }

        public string AddUpload(Uri urlOfTheSequenceLocatedOnTheXVault, bool interactive)
        {
            // Same setup as synchronization, but a null definition from the factory is reported as
            // a fault naming the URL.
            var taskDefinition = InstrumentsTaskFactory.CreateUploadTaskDefinition(urlOfTheSequenceLocatedOnTheXVault);
            if (taskDefinition == null)
            {
                throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(String.Format(SchedulerResources.UploadTaskCouldNotBeCreated, urlOfTheSequenceLocatedOnTheXVault)));
            }

            taskDefinition.NeedsUnitTestDataSource = IsInTestMode;
            taskDefinition.Definition.LastUpdateSend = EngineTime.Now;
            taskDefinition.Definition.LastUpdateReceived = EngineTime.Now.AddSeconds(1);
            taskDefinition.ConsiderDataVaultUnavailability = !interactive;
            EnqueueTaskData(taskDefinition, true);
            return taskDefinition.Identifier;
        }

        public string AddCleanupXVault()
        {
            // First tries to trigger an existing cleanup observer. Only if that returns false is a
            // new cleanup task created; otherwise the observed task's identifier is returned.
            bool added = Trigger(SpecialTaskObserverType.CachedNetworkSequencesCleanupAlgorithm);

            if (!added)
            {
                var taskDefinition = InstrumentsTaskFactory.CreateCleanupXVaultKeptRawDataTaskDefinition();
                taskDefinition.NeedsUnitTestDataSource = IsInTestMode;
                taskDefinition.Definition.LastUpdateSend = EngineTime.Now;
                taskDefinition.Definition.LastUpdateReceived = EngineTime.Now.AddSeconds(1);
                // Goes through the public overload, so the cleanup task is not flagged as network
                // data acquisition.
                EnqueueTaskData(taskDefinition);
                return taskDefinition.Identifier;
            }

            var observedCleanupTask = GetObservedCleanupTask();
            return observedCleanupTask.Identifier;
        }

        public TaskStatusResponse GetInstrumentTaskStatusData(Task taskDataObject)
        {
            string resultMessage;
            InstrumentsItemSubStatus status;
            TaskProgress progress;
            Uri xVaultUrl = null;
            Uri originalUrl = null;
            // Gets the status record, creating it if needed; null means the task is unknown.
            var taskInstanceInfo = TaskDataQueues.ExtGetOrCreateTaskStatusData(taskDataObject);
            if (taskInstanceInfo != null)
            {
                status = TranslateTaskStatus(taskInstanceInfo);

                // A Done status also fires the cached network sequences cleanup observer for that
                // task and its instances.
                if (status == InstrumentsItemSubStatus.Done)
                {
                    TaskDataQueues.ExtTrigger(new TriggerArgs(SpecialTaskObserverType.CachedNetworkSequencesCleanupAlgorithm, taskInstanceInfo.Identifier, taskInstanceInfo.Instances));
                }

                // An error message is reported only for Failed; other statuses get an empty
                // message.
                resultMessage = status == InstrumentsItemSubStatus.Failed ? taskInstanceInfo.Result : string.Empty;
                progress = taskInstanceInfo.Progress;
                xVaultUrl = taskInstanceInfo.XVaultUrl;
                originalUrl = taskInstanceInfo.OriginalUrl;
            }
            else
            {
                // For an unknown task, the response carries TaskNotExists, a NoTaskFound message
                // with the identifier, an empty progress and null URLs.
                status = InstrumentsItemSubStatus.TaskNotExists;
                resultMessage = string.Format(CultureInfo.CurrentCulture, SchedulerResources.NoTaskFound, taskDataObject.Identifier);
                progress = new TaskProgress();
            }

            // ErrorInfo is always set, with an empty message when there is no error.
            var result = new TaskStatusResponse { TaskIdentifier = taskDataObject.Identifier, ErrorInfo = new TaskStatusErrorInfo(resultMessage), TaskStatus = status, Progress = progress, OriginalUrl = originalUrl, XVaultUrl = xVaultUrl };
            return result;
        }

        public Task SetScheduledDiagnosticTask(DiagnosticTaskInfo taskInfo)
        {
            // The factory receives this engine. When it returns null, null is returned and the
            // queues are not changed.
            var datTask = InstrumentsTaskFactory.CreateDiagnosticTask(taskInfo, this);
            if (datTask == null)
            {
                return null;
            }

            datTask.NeedsUnitTestDataSource = IsInTestMode;
            datTask.Definition.LastUpdateSend = EngineTime.Now;
            datTask.Definition.LastUpdateReceived = EngineTime.Now.AddSeconds(1);
            // Add-or-update instead of enqueue, so an existing diagnostic task with the same
            // identity is replaced rather than rejected.
            TaskDataQueues.ExtAddOrUpdateTaskData(datTask);
            return datTask;
        }

        public IList<DiagnosticTaskInfo> GetScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            List<Task> diagnosticTasks = TaskDataQueues.ExtFindDiagnosticTasks(taskIdentifier);
            var taskInfoCollection = new List<DiagnosticTaskInfo>();
            foreach (Task task in diagnosticTasks)
            {
                // Only tasks whose first object handle is a DiagnosticTestItem are reported; tasks
                // with no handles or another handle type are skipped.
                if (task.Definition.ObjectHandles.Any())
                {
                    var objectHandle = task.Definition.ObjectHandles.First() as DiagnosticTestItem;
                    if (objectHandle != null)
                    {
                        // Writes the next start time onto the stored task's info object, then
                        // returns a clone of it.
                        objectHandle.DiagnosticTaskInfo.NextStartDateTime = CalculateNextStartTime(task);
                        taskInfoCollection.Add((DiagnosticTaskInfo)objectHandle.DiagnosticTaskInfo.Clone());
                    }
                }
            }

            return taskInfoCollection;
        }

        private static DateTime CalculateNextStartTime(Task task)
        {
            // Uses the machine clock and the local time zone, not the EngineTime used by the add
            // methods.
            DateTime nextStartTime = NextStartTime.FindOut(task.Definition, task.Settings, DateTime.MinValue, DateTime.Now, TimeZoneInfo.Local, false);
            return nextStartTime;
        }

        public void RemoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            List<Task> tasklist = TaskDataQueues.ExtFindDiagnosticTasks(taskIdentifier);
            foreach (Task task in tasklist)
            {
                // Each task is stopped first if stoppable, and its data is removed in either case.
                m_RunningTasks.RemoveTaskIfStoppable(task);
                RemoveTaskData(task);
            }
        }

        public bool MoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier sourceTaskIdentifier, DiagnosticTaskIdentifier targetTaskIdentifier)
        {
            // Searches by instrument name with an empty second identifier part. When nothing is
            // found, the move counts as successful.
            var taskIdentifier = new DiagnosticTaskIdentifier(sourceTaskIdentifier.InstrumentName, string.Empty);
            var findTasklist = TaskDataQueues.ExtFindDiagnosticTasks(taskIdentifier);
            var isMove = !(findTasklist.Count > 0) ? true : MoveDiagnosticTask(findTasklist, targetTaskIdentifier);
            return isMove;
        }

        /// <summary>
        /// Stops at the first task whose identifier update fails. With three tasks where the second
        /// fails, the first is already saved, the third is never processed, and the result is
        /// false.
        /// </summary>
        private bool MoveDiagnosticTask(IList<Task> diagnosticTasks, DiagnosticTaskIdentifier targetTaskIdentifier)
        {
            foreach (Task diagnosticTask in diagnosticTasks)
            {
                var isToolUpdate = InstrumentsTaskFactory.UpdateIdentifierForDiagnosticTask(targetTaskIdentifier, diagnosticTask);
                if (!isToolUpdate)
                {
                    return false;
                }

                diagnosticTask.NeedsUnitTestDataSource = IsInTestMode;
                diagnosticTask.Definition.LastUpdateSend = EngineTime.Now;
                diagnosticTask.Definition.LastUpdateReceived = EngineTime.Now.AddSeconds(1);
                TaskDataQueues.ExtAddOrUpdateTaskData(diagnosticTask);
            }

            return true;
        }

        /// <summary>
        /// Converts a duplicate-enqueue exception from the queues into a service fault with the
        /// same message.
        /// </summary>
        private void EnqueueTaskData(Task taskDataObject, bool isNetworkDataAcquistionTask)
        {
            try
            {
                TaskDataQueues.ExtEnqueueTaskData(taskDataObject, isNetworkDataAcquistionTask);
            }
            catch (ItemAlreadyQueuedException e)
            {
                throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(e.Message));
            }
        }

        /// <summary>
        /// While data vault unavailability is set, the result is Pending whatever the task status.
        /// Otherwise Failed maps to Failed, Finished to Done and anything else to Pending; null
        /// also gives Pending.
        /// </summary>
        private static InstrumentsItemSubStatus TranslateTaskStatus(TaskInstanceInfo taskInstanceInfo)
        {
            if (taskInstanceInfo != null)
            {
                if (!taskInstanceInfo.DataVaultUnvailability)
                {
                    if (taskInstanceInfo.Status == TaskStatus.Failed)
                    {
                        return InstrumentsItemSubStatus.Failed;
                    }

                    return taskInstanceInfo.Status != TaskStatus.Finished
                                   ? InstrumentsItemSubStatus.Pending
                                   : InstrumentsItemSubStatus.Done;
                }

                return InstrumentsItemSubStatus.Pending;
            }

            return InstrumentsItemSubStatus.Pending;
        }

        /// <summary>
        /// Returns whether the queues accepted the trigger; AddCleanupXVault reads false as a sign
        /// that a cleanup task must be created.
        /// </summary>
        private bool Trigger(SpecialTaskObserverType specialTaskObserverType)
        {
            return TaskDataQueues.ExtTrigger(new TriggerArgs(specialTaskObserverType));
        }

        private Task GetObservedCleanupTask()
        {
            return TaskDataQueues.ExtGetObservedCleanupTask();
        }

        /// <summary>
        /// Returns the first match when several exist, and raises a fault with the caller's message
        /// when there are none, so callers never receive null.
        /// </summary>
        private Task GetTaskOrThrowExceptionWhenNotExists(CustomizedSyncParameters customizedSyncParameters, string message)
        {
            var tasks = TaskDataQueues.ExtFindInstrumentTasks(customizedSyncParameters);
            if (tasks.Count > 0)
            {
                return tasks[0];
            }

            throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(message));
        }
    }
}
