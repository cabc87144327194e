/*
 * Keeps the set of task workers that are currently running and starts new ones from the task data
 * queues on a one-second timer. On each heartbeat, under the workers lock, it checks queue
 * consistency and picks the tasks whose next start falls within the current second. While slots
 * are free, it creates a RunningTask for each such task, subscribes to its events and starts it on
 * the thread pool. Worker events feed status back into TaskDataQueues and remove finished or
 * aborted workers from the dictionary. Initialize must run before the timer starts; StopAndCleanup
 * stops and forgets every worker, and Dispose drops the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;

using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// m_Workers is keyed by task identifier, so at most one worker per task is registered at a
    /// time. Every change to it is made while holding m_SyncWorkers.
    /// </summary>
    internal sealed class RunningTasks
    {
        #region Fields
        
        /// <summary>
        /// Shared task data store; status updates, next-start calculations, removals and saving all
        /// go through its Ext methods.
        /// </summary>
        private readonly TaskDataQueues m_TaskDataQueues;

        private System.Timers.Timer m_HeartbeatTimer;
        private Dictionary<string, RunningTask> m_Workers;

        /// <summary>
        /// There are two separate locks. One guards creation and disposal of the timer; the other
        /// guards the worker dictionary and the queue updates made from worker events.
        /// </summary>
        private readonly object m_SyncHeartbeatTimer = new object();
        private readonly object m_SyncWorkers = new object();
        #endregion

        internal RunningTasks(
            string identifier,
            bool testMode,
            IAuditTrailLogger auditTrail,
            ISchedulerEngineTime engineTime,
            TaskDataQueues taskDataQueues,
            IDataVaultUnavailabilityDataCache dataVaultUnavailabilityDataCache,
            IChromeleonLegacyAccess chromeleonLegacyAccess
            )
        {
            this.Identifier = identifier;
            this.IsInTestMode = testMode;
            this.EngineTime = engineTime;
            this.EngineAuditTrail = auditTrail;
            this.EngineDataVaultUnavailabilityCache = dataVaultUnavailabilityDataCache;
            this.EngineChromeleonLegacyAccess = chromeleonLegacyAccess;

            this.m_TaskDataQueues = taskDataQueues;
            this.m_Workers = new Dictionary<string, RunningTask>();
        }

        #region Properties

        private IDataVaultUnavailabilityDataCache EngineDataVaultUnavailabilityCache { get; set; }

        private IChromeleonLegacyAccess EngineChromeleonLegacyAccess { get; set; }
        
        private ISchedulerEngineTime EngineTime { get; set; }

        private IAuditTrailLogger EngineAuditTrail { get; set; }

        /// <summary>
        /// Stays zero until Initialize reads the configuration. While it is zero, the slot check in
        /// GetWorkerToStartList skips every task.
        /// </summary>
        private int MaxParallelRunningTasks { get; set; }

        private string Identifier { get; set; }

        private bool IsInTestMode { get; set; }

        #endregion

        /// <summary>
        /// Sets m_Workers to null, after which TryStopInstance, StopAndCleanup and the heartbeat
        /// return without doing anything. The timer is not stopped here.
        /// </summary>
        public void Dispose()
        {
            if (this.m_Workers == null)
            {
                return;
            }

            lock (m_SyncWorkers)
            {
                this.m_Workers.Clear();
                this.m_Workers = null;
            }
        }

        internal void Initialize()
        {
            // Get settings from config file
            this.GetValueForMaxParallelTaskFromConfig();
        }

        /// <summary>
        /// Asks the worker to stop. The worker and its task data are removed only if the worker
        /// reports CanBeRemoved at that moment; otherwise the entry stays until CloseInstancedTask
        /// handles a Finished or Aborted status.
        /// </summary>
        internal void RemoveTaskIfStoppable(Task task)
        {
            if (this.TryStopInstance(task))
            {
                lock (m_SyncWorkers)
                {
                    // TryStopInstance releases the lock before this line runs, so the entry could
                    // be gone by now. Nothing is removed here if it is.
                    RunningTask worker;
                    if (this.m_Workers.TryGetValue(task.Identifier, out worker) && worker.CanBeRemoved)
                    {
                        this.m_Workers.Remove(task.Identifier);
                        this.m_TaskDataQueues.ExtRemoveTaskData(task);
                    }
                }
            }
        }

        internal void StartHeartbeatTimer()
        {
            lock (m_SyncHeartbeatTimer)
            {
                // Calling this twice leaves the running timer in place, so the heartbeat handler
                // is subscribed on one timer only.
                if (this.m_HeartbeatTimer != null && this.m_HeartbeatTimer.Enabled)
                {
                    return;
                }

                // AutoReset makes the timer fire every second. System.Timers raises Elapsed on
                // thread pool threads, so handler calls can overlap and rely on the workers lock
                // to serialize.
                this.m_HeartbeatTimer = new System.Timers.Timer
                {
                    Interval  = 1000, // One second heartbeat
                    AutoReset = true,
                };

                this.m_HeartbeatTimer.Elapsed += this.OnHeartbeatTimerElapsed;
                this.m_HeartbeatTimer.Start();
            }
        }

        internal void StopHeartbeatTimer()
        {
            lock (m_SyncHeartbeatTimer)
            {
                if (this.m_HeartbeatTimer == null)
                {
                    return;
                }

                // A timer that exists but is disabled is left in place; a later
                // StartHeartbeatTimer replaces it with a new one.
                if (!this.m_HeartbeatTimer.Enabled)
                {
                    return;
                }
            
                this.m_HeartbeatTimer.Stop();
                this.m_HeartbeatTimer.Elapsed -= this.OnHeartbeatTimerElapsed;
                this.m_HeartbeatTimer.Dispose();
                this.m_HeartbeatTimer = null;
            }
        }

        internal void StopAndCleanup()
        {
            if (this.m_Workers == null)
            {
                return;
            }

            lock (m_SyncWorkers)
            {
                // Handlers are detached before StoppedByTaskEngine, so status events raised while
                // stopping no longer reach this object or update the queues.
                foreach (var item in from runningTask in this.m_Workers select runningTask.Value)
                {
                    if (item != null)
                    {
                        item.StatusChanged                              -= this.OnWorkerStatusChanged;
                        item.ReconstructionInfoChanged                  -= this.OnTaskStatusDataChanged;
                        item.CleanupOtherTaskCommand                    -= this.OnCleanupOtherTaskCommandReceived;

                        item.StoppedByTaskEngine();
                    }
                }
                // Task data in the queues is left alone; only the running instances are forgotten.
                this.m_Workers.Clear();
            }
        }
        

        /// <summary>
        /// Returns true when a worker for the task exists and has been told to stop by the user. A
        /// null task or an unknown identifier gives false without logging.
        /// </summary>
        internal bool TryStopInstance(Task taskDataObject)
        {
            if (this.m_Workers == null)
            {
                return false;
            }

            lock (m_SyncWorkers)
            {
                if (taskDataObject != null)
                {
                    if (!this.m_Workers.ContainsKey(taskDataObject.Identifier))
                    {
                        return false;
                    }

                    TaskEngineLogger.LogInfo(string.Format(
                        "[{1}], [{0}], [{2}], Instance stopping.",
                        this.m_Workers[taskDataObject.Identifier].InstanceIdentifier,
                        this.Identifier,
                        taskDataObject), this.IsInTestMode);

                    this.m_Workers[taskDataObject.Identifier].StoppedByUser();

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Method for starting a new instance of a worker.<br/>
        /// </summary>
        /// <param name="state">A RunningTask</param>
        private static void StartWorkerInstance(object state)
        {
            // Runs on a thread pool thread. The cast skips any state object that is not a
            // RunningTask.
            var currentWorker = state as RunningTask;
            if (currentWorker == null)
            {
                return;
            }

            try
            {
                // Start Task
                currentWorker.Start();
            }
            catch (Exception exception)
            {
                // An exception from Start is logged and the worker is stopped by the engine. This
                // keeps the exception from escaping the thread pool callback, where by default it
                // would end the process.
                TaskEngineLogger.LogError(exception, false);
                currentWorker.StoppedByTaskEngine();
            }
        }

        /// <summary>
        /// Read the current config and check for max parallel tasks allowed in scheduler mode
        /// </summary>
        private void GetValueForMaxParallelTaskFromConfig()
        {
            // Passing true lets ReadSection write a default or repaired scheduler section back.
            // Only the first settings entry supplies the limit, and 2 is used when no section is
            // returned.
            SchedulerSection currentSchedulerSettingsSection = SchedulerSection.ReadSection(true);
            this.MaxParallelRunningTasks = currentSchedulerSettingsSection != null
                                               ? currentSchedulerSettingsSection.Settings[0].MaxParallelTasks
                                               : 2; // Set 2 as fallback
            // Called only for its side effect of creating or repairing the network data
            // acquisition section in the common settings; the returned section is not used.
            NetworkDataAcquisition.ReadSection(true);
            TaskEngineLogger.LogInfo(string.Format(
                "{0} of section [{1}]", this.MaxParallelRunningTasks, currentSchedulerSettingsSection != null ? currentSchedulerSettingsSection.Name : string.Empty), this.IsInTestMode);
        }

        #region Event Handler

        private void OnCleanupOtherTaskCommandReceived(object sender, SchedulerTaskInterpreterEventArgs e)
        {
            lock (m_SyncWorkers)
            {
                // A Task with only its identifier set serves as the key for removal from the
                // queues.
                var taskToDelete = new Task
                {
                    Identifier = e.IdentifierOfItemToRemove
                };

                // Can I delete the instanced task now?
                if (this.m_Workers.ContainsKey(taskToDelete.Identifier))
                {
                    // A registered worker blocks deletion unless it reports CanBeRemoved; in that
                    // case only an error is logged and the task data stays. The worker remains in
                    // m_Workers in every branch.
                    if (this.m_Workers[taskToDelete.Identifier].CanBeRemoved)
                    {
                        this.m_TaskDataQueues.ExtTryRemoveExistingTaskData(taskToDelete);
                    }
                    else
                    {
                        TaskEngineLogger.LogError(new CannotDeleteRunningTaskException(), this.IsInTestMode);
                    }
                }
                else
                {
                    this.m_TaskDataQueues.ExtTryRemoveExistingTaskData(taskToDelete);
                }
            }
        }

        private void OnTaskStatusDataChanged(object sender, ReconstructionInfoChangedEventArgs<Task, TaskInstanceInfo> e)
        {
            var updatedTaskStatusData = e.ItemInstanceInfo;

            // Events without instance info are ignored. Otherwise the queues update the entry only
            // if it still exists.
            if (updatedTaskStatusData == null)
            {
                return;
            }

            this.m_TaskDataQueues.ExtUpdateIfExists(updatedTaskStatusData);
        }

        private void OnWorkerStatusChanged(object sender, RunningTaskStatusChangedEventArgs e)
        {
            var taskStatusData = e.RunningTaskStatusInfo;
            switch (e.Status)
            {
                case RunningTaskStatus.Started:
                    this.m_TaskDataQueues.ExtUpdateTaskStatusData(taskStatusData);

                    break;

                // Finished and Aborted both end the instance and free its slot; any other status
                // only reaches the persistence step below.
                case RunningTaskStatus.Finished:
                case RunningTaskStatus.Aborted:
                    this.CloseInstancedTask(taskStatusData);
                    break;
            }

            // To remember the last failure or success
            if (taskStatusData.StorePersistent)
            {
                // This runs after the switch, so for a finished task the updated status and next
                // start are already in the queues when they are saved.
                this.m_TaskDataQueues.ExtSaveTaskDataQueues();
            }
        }

        private void CloseInstancedTask(TaskInstanceInfo taskStatusData)
        {
            lock (m_SyncWorkers)
            {
                // Status and next start are updated before the dictionary is checked, so the queue
                // data is refreshed even when no worker with that identifier is registered.
                this.m_TaskDataQueues.ExtUpdateTaskStatusData(taskStatusData);
                this.m_TaskDataQueues.ExtUpdateForNextStart(taskStatusData, this.EngineTime, this.EngineDataVaultUnavailabilityCache);

                // If there is a running instance of the task, we can remove it
                if (!this.m_Workers.ContainsKey(taskStatusData.Identifier)) return;

                var runningWorker = this.m_Workers[taskStatusData.Identifier];
                // Handlers are detached before the worker leaves the dictionary, so late events
                // from it no longer reach this object.
                runningWorker.StatusChanged                 -= this.OnWorkerStatusChanged;
                runningWorker.ReconstructionInfoChanged     -= this.OnTaskStatusDataChanged;
                runningWorker.CleanupOtherTaskCommand       -= this.OnCleanupOtherTaskCommandReceived;

                // Removing the entry frees a slot that the next heartbeat can fill.
                this.m_Workers.Remove(taskStatusData.Identifier);
                TaskEngineLogger.LogInfo(string.Format("Instance {0} removed from running instances.",
                                                          runningWorker.InstanceIdentifier),
                                            this.IsInTestMode);
            }
        }

        private void OnHeartbeatTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The whole heartbeat runs under the workers lock. Worker events and stop requests
            // therefore wait until the start list is built and the workers are queued.
            lock (m_SyncWorkers)
            {
                try
                {
                    if (this.m_TaskDataQueues == null)
                    {
                        return;
                    }

                    if (this.m_Workers == null)
                    {
                        return;
                    }

                    if (this.EngineTime == null)
                    {
                        return;
                    }

                    // The consistency check runs first, so it sees only the identifiers of workers
                    // registered before this heartbeat adds new ones.
                    this.CheckConsistency();
                    var workerToStartList = this.GetWorkerToStartList();
                    foreach (var worker in workerToStartList)
                    {
                        // Events are subscribed before the worker is queued, so a status change
                        // raised during Start reaches the handlers. Those handlers then wait for
                        // this lock to be released.
                        worker.StatusChanged                  += this.OnWorkerStatusChanged;
                        worker.ReconstructionInfoChanged      += this.OnTaskStatusDataChanged;
                        worker.CleanupOtherTaskCommand        += this.OnCleanupOtherTaskCommandReceived;
                        
                        ThreadPool.QueueUserWorkItem(StartWorkerInstance, worker);
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions are logged and swallowed, so the timer keeps firing on later
                    // heartbeats.
                    TaskEngineLogger.LogError(exception, this.IsInTestMode);
                }
            }
        }

        #endregion

        /// <summary>
        /// Passes a copied list of the registered identifiers to the queues' consistency check
        /// rather than the live key collection.
        /// </summary>
        private void CheckConsistency()
        {
            // This is to fix any issue that comes in buggy scenarios when data is not correctly updated.
            this.m_TaskDataQueues.ExtCheckConsistency(this.EngineTime, this.m_Workers.Keys.ToList());
        }
        #region Run One
        /// <summary>
        /// To be called at every heartbeat to collect the tasks whose scheduled start time has been reached,<br/>
        /// as long as the maximum number of parallel running tasks is not exceeded.
        /// </summary>
        private IEnumerable<RunningTask> GetWorkerToStartList()
        {
            var workerToStart = new List<RunningTask>();
            // Callers such as OnHeartbeatTimerElapsed already hold this lock. Monitor locks are
            // reentrant on the same thread, so this does not block.
            lock (m_SyncWorkers)
            {
                try
                {
                    var now                   = this.EngineTime.Now;
                    // untilDateTime is the start of the next whole second: for now = 10:00:00.400
                    // it is 10:00:01.
                    var untilDateTime         = now.Truncate(DateTimeExtensions.TruncateTo.Second).AddSeconds(1);
                    var orderedTaskMetaDataList = this.m_TaskDataQueues.ExtGetTaskMetaDataList();

                    foreach (var task in orderedTaskMetaDataList)
                    {
                        // A task without status data counts as never started, so DateTime.MinValue
                        // is used as its previous start.
                        var previousStart = task.StatusData != null ? task.StatusData.PreviousStart : DateTime.MinValue;
                        var nextStart     = NextStartTime.FindOut(task.TaskData.Definition, task.TaskData.Settings, previousStart, now, TimeZoneInfo.Local, false);

                        // Now or in the past
                        // OR Within this heartbeat
                        if (now < nextStart && nextStart.Truncate(DateTimeExtensions.TruncateTo.Second) > untilDateTime)
                        {
                            // A task is skipped only if its next start is still ahead and,
                            // truncated to whole seconds, lies after untilDateTime. With now =
                            // 10:00:00.400, a next start of 10:00:01.700 truncates to 10:00:01 and
                            // starts now. A next start of 10:00:02.000 waits for a later
                            // heartbeat.
                            continue;
                        }

                        // Is there a free slot;
                        // Is it not already started
                        if (this.m_Workers.Count >= this.MaxParallelRunningTasks || this.m_Workers.ContainsKey(task.Identifier))
                        {
                            // m_Workers grows inside this loop. With a limit of 2 and one worker
                            // already running, only the first due task in the ordered list starts
                            // in this heartbeat.
                            continue;
                        }

                        if (task.StatusData == null)
                        {
                            // Tasks without status data get new instance info built from their
                            // task data before a worker is created for them.
                            task.StatusData = new TaskInstanceInfo(task.TaskData);
                        }

                        // Create task worker
                        var worker = new RunningTask(task.TaskData, task.StatusData,
                                                     this.EngineAuditTrail,
                                                     this.EngineDataVaultUnavailabilityCache,
                                                     this.EngineTime,
                                                     this.EngineChromeleonLegacyAccess);
                        workerToStart.Add(worker);

                        // Add them to the running workers
                        this.m_Workers.Add(task.Identifier, worker);
                        TaskEngineLogger.LogInfo(string.Format("Instance {0} added to running instances.",
                        worker.InstanceIdentifier), this.IsInTestMode);

                        // The worker is registered before the next start is updated. If the task
                        // has vanished from the queues meanwhile, the catch undoes both
                        // registrations, so the worker is neither started nor counted against the
                        // limit.
                        try
                        {
                            // Update the next start time
                            this.m_TaskDataQueues.ExtUpdateNextStartTime(task.TaskData, this.EngineTime);
                        }
                        catch (ItemNotFoundException)
                        {
                            var taskToRemove = this.m_Workers[task.Identifier];
                            this.m_Workers.Remove(task.Identifier);
                            workerToStart.Remove(taskToRemove);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // On any other exception, the list built so far is returned, and those workers
                    // stay registered in m_Workers.
                    TaskEngineLogger.LogError(exception, this.IsInTestMode);
                }

                return workerToStart;
            }
        }

        #endregion
    }
}
