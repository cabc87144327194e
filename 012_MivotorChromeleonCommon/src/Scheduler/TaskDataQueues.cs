/*
 * Keeps one schedule-ordered queue of task entries, each pairing a task definition with its latest
 * instance status, and persists both lists through a storage manager. ExtInitialize loads both
 * lists from the store, repairs statuses left over from a previous engine run, saves once, and
 * only then subscribes the change handler, so later queue changes are written back automatically.
 * Every internal entry point takes one static lock, and most of them hand Clone() results in and
 * out. The engine timer calls ExtCheckConsistency to apply expiration, retry and data vault rules,
 * remove tasks flagged for deletion, and start tasks watched by special observers.
 */
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.AdditionalSettings;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using Mivotor.Chromeleon.Common.Scheduler.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Mivotor.Chromeleon.Common.Scheduler
{
  /// <summary>
  /// Holds the <see cref="Contracts.Data.Task"/> and <see cref="Contracts.Data.TaskInstanceInfo"/> collections.
  /// </summary>
  public sealed class TaskDataQueues : IDisposable
  {
    private readonly IDataVaultUnavailabilityDataCache m_DataVaultUnavailabilityDataCache;
    private readonly IStorageManager m_StorageManager;
    /// <summary>
    /// Ordered by schedule. Lookups by identifier go through Search with the identifier comparer,
    /// and the first hit is treated as the entry. The field is set to null by Dispose.
    /// </summary>
    private UniqueItemPriorityQueue<TaskMetaData, string> m_TaskMetaDataList;
    private readonly ISpecialTaskObserverList m_SpecialTaskObserverList;

    /// <summary>
    /// Static, so all instances share this one lock. Monitor locks are re-entrant, which lets Store
    /// call ExtGetTaskDataList and ExtGetTaskStatusDataList while the same thread already holds the
    /// lock.
    /// </summary>
    private static readonly object SyncMetaDataList = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="TaskDataQueues"/> class.
    /// </summary>
    internal TaskDataQueues(string identifier, bool testMode, IDataVaultUnavailabilityDataCache dataVaultUnavailabilityDataCache)
    {
      Identifier = identifier;
      m_SpecialTaskObserverList = new SpecialTaskObserverList();
      // The queue orders entries by schedule, while membership and lookups compare by identifier
      // through Search.
      m_TaskMetaDataList = new UniqueItemPriorityQueue<TaskMetaData, string>(TaskComparer.CompareStrategy<TaskMetaData>.BySchedule());

      // IsUnitTest of the chosen manager is later passed to the logger and to the update
      // operations.
      m_StorageManager = testMode ? StorageManager.CreateUnitTestStoreManager() : StorageManager.CreateDefaultStoreManager();
      m_DataVaultUnavailabilityDataCache = dataVaultUnavailabilityDataCache;
    }

    private string Identifier { get; set; }

    #region Externals

    /// <summary>
    /// Order matters: load, repair, save the repaired lists, then subscribe OnMetaDataQueueChanged.
    /// Because the handler is attached last, none of the loading and repair steps triggers a store
    /// per change.
    /// </summary>
    internal void ExtInitialize(IAuditTrailLogger auditTrail, ISchedulerEngineTime engineTime)
    {
      lock (SyncMetaDataList)
      {
        InitializeQueuesAndReadInDataFromDisk();
        CheckConsistencyQueue(auditTrail, engineTime);

        SaveMetaDataList();
        EnableSaveToDataStoreEvents();
      }
    }

    internal void ExtInitializeQueuesAndReadInDataFromDisk()
    {
      lock (SyncMetaDataList)
      {
        InitializeQueuesAndReadInDataFromDisk();
      }
    }

    /// <summary>
    /// The empty lists passed to both cleanups mean no task is treated as running at this point, so
    /// none is skipped. Aborted statuses are corrected first, while InstanceCreated still holds the
    /// value read from disk.
    /// </summary>
    private void CheckConsistencyQueue(IAuditTrailLogger auditTrail, ISchedulerEngineTime engineTime)
    {
      UpdateToAbortedTaskStatusData(auditTrail);
      ResetTaskStatusDataOfFormerWaitingTasks();
      UpdateExpirationAndCyclicStartsAfterEngineRestart(engineTime);
      CleanupRemoveOnExpirationTasks(engineTime, new List<string>());
      CleanupRemoveWhenDisabledTasks(new List<string>());
    }

    /// <summary>
    /// Clearing first makes a repeated load replace the contents rather than append to them.
    /// </summary>
    private void InitializeQueuesAndReadInDataFromDisk()
    {
      m_TaskMetaDataList.Clear();

      var types = new[] { typeof(TaskInstanceInfo), typeof(string) };
      // When the store returns nothing, or an object of another type, an empty queue is used and
      // no status data is attached.
      var queue = m_StorageManager.Load(new LoadParams(TaskEngineListTypes.InstanceInfos, typeof(UniqueItemPriorityQueue<TaskInstanceInfo, string>), types, new object[] { TaskComparer.CompareStrategy<TaskInstanceInfo>.BySchedule() })) as UniqueItemPriorityQueue<TaskInstanceInfo, string>
        ?? new UniqueItemPriorityQueue<TaskInstanceInfo, string>(TaskComparer.CompareStrategy<TaskInstanceInfo>.ByIdentifier());

      var definitionList = LoadPriorityQueueFromStore(TaskEngineListTypes.Definitions, TaskComparer.CompareStrategy<Task>.BySchedule(), m_StorageManager);

      // Select runs lazily, one definition per Enqueue, so GetTaskStatusData only sees entries
      // enqueued before this definition. The status data loaded from disk is attached by the loop
      // below.
      foreach (var metaData in definitionList.Select(definition => new TaskMetaData(definition, false) { StatusData = GetTaskStatusData(definition) }))
      {
        m_TaskMetaDataList.Enqueue(metaData);
      }

      // UpdateTaskStatusData matches each status to a definition by identifier. A status whose
      // identifier has no definition is dropped.
      foreach (var taskInstanceInfo in queue)
      {
        UpdateTaskStatusData(taskInstanceInfo);
      }

      // Placeholder {1} is the queue identifier, {0} the number of definitions and {2} the number
      // of entries that carry status data.
      TaskEngineLogger.LogInfo(string.Format("[{1}], , , Loaded {0} definitions, {2} sync points.", m_TaskMetaDataList.Count, Identifier, GetNumberOfTaskStatusData()), m_StorageManager.IsUnitTest);
    }

    internal void ExtEnqueueTaskData(Task taskDataObject, bool isNetworkDataAcquisitionTask)
    {
      lock (SyncMetaDataList)
      {
        // The queue stores the clone, not the caller's object. A duplicate identifier is handled
        // only by Enqueue, not here.
        EnqueueTaskMetaData(new TaskMetaData(taskDataObject.Clone() as Task, isNetworkDataAcquisitionTask));
      }
    }

    internal string ExtGetSchedulerStartMessage()
    {
      lock (SyncMetaDataList)
      {
        return GetSchedulerStartMessage();
      }
    }

    internal Task ExtGetTaskDataByIdentifier(Task item)
    {
      lock (SyncMetaDataList)
      {
        var found = GetTaskDataByIdentifier(item);
        // Returns null when no entry has this identifier.
        return found == null ? null : found.Clone() as Task;
      }
    }

    internal IList<Task> ExtGetTaskDataList()
    {
      // The query is only built here. It is enumerated inside the lock when ToList runs.
      var query = m_TaskMetaDataList.Cast<TaskMetaData>().Select(metaData => metaData.TaskData);

      lock (SyncMetaDataList)
      {
        return query.Select(task => task.Clone()).OfType<Task>().ToList();
      }
    }

    internal TaskInstanceInfo ExtGetTaskStatusData(Task taskDataObject)
    {
      lock (SyncMetaDataList)
      {
        var found = GetTaskStatusData(taskDataObject);
        return found == null ? null : found.Clone() as TaskInstanceInfo;
      }
    }

    internal IList<TaskInstanceInfo> ExtGetTaskStatusDataList()
    {
      // Entries without status data are left out, so the list can be shorter than the definition
      // list.
      var query = m_TaskMetaDataList.Cast<TaskMetaData>().Where(metaData => !(null == metaData.StatusData)).Select(metaData => metaData.StatusData);

      lock (SyncMetaDataList)
      {
        return query.Select<TaskInstanceInfo, object>(info => info.Clone()).OfType<TaskInstanceInfo>().ToList();
      }
    }

    internal TaskInstanceInfo ExtGetOrCreateTaskStatusData(Task taskDataObject)
    {
      lock (SyncMetaDataList)
      {
        // Returns null when no definition has this identifier.
        var found = GetOrCreateTaskStatusData(taskDataObject.Clone() as Task);
        return found == null ? null : found.Clone() as TaskInstanceInfo;
      }
    }

    internal void ExtRemoveTaskData(Task taskDataObject)
    {
      lock (SyncMetaDataList)
      {
        RemoveTaskData(taskDataObject);
      }
    }

    internal void ExtUpdateTaskData(Task taskDataObject)
    {
      lock (SyncMetaDataList)
      {
        UpdateTaskData(taskDataObject.Clone() as Task);
      }
    }

    internal void ExtUpdateTaskDataOfNonRunningTask(Task taskDataObject)
    {
      lock (SyncMetaDataList)
      {
        UpdateTaskDataOfNonRunningTask(taskDataObject.Clone() as Task);
      }
    }

    #endregion Externals

    /// <summary>
    /// Enqueues the task meta data.
    /// </summary>
    private void EnqueueTaskMetaData(TaskMetaData taskMetaData)
    {
      m_TaskMetaDataList.Enqueue(taskMetaData);
    }

    /// <summary>
    /// Counts only entries whose StatusData is set, which is the sync point count in the startup
    /// log.
    /// </summary>
    private int GetNumberOfTaskStatusData()
    {
      var list = m_TaskMetaDataList.ToArrayList();
      return list.Cast<TaskMetaData>().Count(metaData => metaData.StatusData != null);
    }

    /// <summary>
    /// Gets or creates the task status data.
    /// </summary>
    private TaskInstanceInfo GetOrCreateTaskStatusData(Task taskDataObject)
    {
      TaskInstanceInfo found = null;
      if (ContainsTaskData(taskDataObject))
      {
        var task = GetTaskStatusData(taskDataObject);
        found = task ?? new TaskInstanceInfo(taskDataObject);
      }

      return found;
    }

    private string GetSchedulerStartMessage()
    {
      return string.Format(SchedulerResources.AuditTrailMessageSchedulerStartedDetails, m_TaskMetaDataList.Count, GetNumberOfTaskStatusData());
    }

    private Task GetTaskDataByIdentifier(Task taskDataWithIdentifier)
    {
      var dataList = m_TaskMetaDataList.Search(new TaskMetaData(taskDataWithIdentifier), TaskComparer.CompareStrategy<TaskMetaData>.ByIdentifier());
      // Takes the first matching entry. Returns null when none matches.
      return dataList.Count <= 0 ? null : dataList.DequeueNext().TaskData;
    }

    /// <summary>
    /// Gets the task status data.
    /// </summary>
    private TaskInstanceInfo GetTaskStatusData(IUniqueItem<string> taskDataObject)
    {
      TaskInstanceInfo status = null;
      if (!string.IsNullOrEmpty(taskDataObject.Identifier))
      {
        var taskMetaData = new TaskMetaData(new Task { Identifier = taskDataObject.Identifier });
        var metaDataItems = m_TaskMetaDataList.Search(taskMetaData, TaskComparer.CompareStrategy<TaskMetaData>.ByIdentifier());
        if (metaDataItems.Count <= 0)
        {
          return null;
        }

        status = metaDataItems.Select(itemInstance => itemInstance.StatusData).FirstOrDefault();
      }

      return status;
    }

    /// <summary>
    /// Removes the task data.
    /// </summary>
    private void RemoveTaskData(Task taskDataObject)
    {
      try
      {
        var metaData = GetByIdentifier(taskDataObject);
        m_TaskMetaDataList.RemoveQueueItem(metaData);

        if (m_DataVaultUnavailabilityDataCache != null)
        {
          m_DataVaultUnavailabilityDataCache.ExternalRemoveTaskReference(metaData.Identifier);
        }

        m_SpecialTaskObserverList.Remove(taskDataObject);
      }
      catch (ItemNotFoundException)
      {
        // do nothing
      }
    }

    /// <summary>
    /// Resets the DataVaultUnvailability flag
    /// </summary>
    private static void ResetDataVaultUnavailabilityRestartFlagWhenTaskWasTerminated(Task taskDataObject, TaskMetaData metaData)
    {
      //Reset retry waiting status line if task was deleted or rescheduled and not started yet.
      if (metaData.StatusData.DataVaultUnvailability && HasNoDelayedStartingTime(taskDataObject))
      {
        metaData.StatusData.DataVaultUnvailability = false;
        metaData.StatusData.Result = string.Format(CultureInfo.CurrentCulture, SchedulerResources.DelayedTaskStartWasTerminated);
      }
    }

    /// <summary>
    /// Updates the task data.
    /// </summary>
    private void UpdateTaskData(Task taskDataObject)
    {
      var metaData = GetByIdentifier(taskDataObject);
      if (metaData.StatusData != null)
      {
        ResetDataVaultUnavailabilityRestartFlagWhenTaskWasTerminated(taskDataObject, metaData);
      }

      metaData.TaskData = taskDataObject;
      m_TaskMetaDataList.FireQueueChanged(metaData);

      m_SpecialTaskObserverList.Update(taskDataObject);
    }

    /// <summary>
    /// Does nothing for a null task, for a task whose status shows a created instance in Running
    /// state, or for a task whose settings forbid demand start.
    /// </summary>
    private void UpdateTaskDataOfNonRunningTask(Task taskDataObject)
    {
      if (taskDataObject == null)
      {
        return;
      }

      var task = GetTaskStatusData(taskDataObject);

      if (IsRunningInstance(task))
      {
        return;
      }

      if (!taskDataObject.Settings.AllowDemandStart)
      {
        return;
      }

      UpdateTaskData(taskDataObject);
    }

    /// <summary>
    /// Every operation receives the same cloned task, so changes made by earlier operations carry
    /// over to later ones. Each operation that returns true stores a further clone through
    /// UpdateTaskData, so two successful operations cause two updates and two queue changes. A
    /// status whose task cannot be found is ignored.
    /// </summary>
    private void UpdateTaskDataTrigger(IEnumerable<TaskEngineUtil.TaskDataUpdateTriggerOperation> listOfUpdateTriggerOperations, TaskInstanceInfo taskInstanceInfo, bool unitTest, ISchedulerEngineTime schedulerEngineTime, IDataVaultUnavailabilityDataCache unavailabilityDataCache)
    {
      var func = GetCorrespondingTask(taskInstanceInfo);
      if (func == null)
      {
        return;
      }

      var cloned = func.Clone() as Task;
      if (cloned == null)
      {
        return;
      }

      foreach (var updateOperation in listOfUpdateTriggerOperations)
      {
        if (!updateOperation.Invoke(taskInstanceInfo, cloned, unitTest, schedulerEngineTime, unavailabilityDataCache))
        {
          continue;
        }

        UpdateTaskData(cloned.Clone() as Task);
      }
    }

    #region EngineTimerTick

    /// <summary>
    /// The identifiers list names tasks that the worker is currently running. These are skipped by
    /// the expiration, retry and cleanup steps.
    /// </summary>
    internal void ExtCheckConsistency(ISchedulerEngineTime engineTime, List<string> taskIdentifiersOfWorkerList)
    {
      lock (SyncMetaDataList)
      {
        CheckConsistency(engineTime, taskIdentifiersOfWorkerList);
      }
    }

    internal IEnumerable<TaskMetaData> ExtGetTaskMetaDataList()
    {
      lock (SyncMetaDataList)
      {
        // Returns the Clone() of the queue, cast to IEnumerable<TaskMetaData>. The cast yields
        // null when Clone returns another type.
        return GetTaskMetaDataList().Clone() as IEnumerable<TaskMetaData>;
      }
    }

    internal bool ExtTryRemoveExistingTaskData(Task taskDataObject)
    {
      lock (SyncMetaDataList)
      {
        return TryRemoveExistingTaskData(taskDataObject);
      }
    }

    internal void ExtUpdateForNextStart(TaskInstanceInfo taskStatusData, ISchedulerEngineTime schedulerEngineTime, IDataVaultUnavailabilityDataCache engineDataVaultUnavailabilityCache)
    {
      lock (SyncMetaDataList)
      {
        // The status is cloned first, and the update operations work on that clone.
        UpdateForNextStart(taskStatusData.Clone() as TaskInstanceInfo, schedulerEngineTime, engineDataVaultUnavailabilityCache);
      }
    }

    internal void ExtUpdateIfExists(TaskInstanceInfo info)
    {
      lock (SyncMetaDataList)
      {
        UpdateIfExists(info.Clone() as TaskInstanceInfo);
      }
    }

    internal void ExtUpdateNextStartTime(Task taskDataObject, ISchedulerEngineTime schedulerTime)
    {
      lock (SyncMetaDataList)
      {
        UpdateNextStartTime(taskDataObject.Clone() as Task, schedulerTime);
      }
    }

    internal void ExtUpdateTaskStatusData(TaskInstanceInfo taskStatusData)
    {
      lock (SyncMetaDataList)
      {
        UpdateTaskStatusData(taskStatusData.Clone() as TaskInstanceInfo);
      }
    }

    /// <summary>
    /// Updates the task status data.
    /// </summary>
    private void UpdateTaskStatusData(TaskInstanceInfo taskStatusData)
    {
      var metaData = new TaskMetaData(new Task { Identifier = taskStatusData.Identifier });

      if (!m_TaskMetaDataList.Contains(metaData))
      {
        return;
      }

      var enqueuedItems = m_TaskMetaDataList.Search(metaData, TaskComparer.CompareStrategy<TaskMetaData>.ByIdentifier());
      if (enqueuedItems == null || enqueuedItems.Count <= 0)
      {
        return;
      }

      var item = enqueuedItems.PeekNext();
      item.StatusData = taskStatusData;
    }

    /// <summary>
    /// marks expired start units as expired
    /// </summary>
    private void CheckConsistency(ISchedulerEngineTime engineTime, List<string> taskIdentifiersOfWorkerList)
    {
      // Expirations and retries run before the cleanups, so a task that an update operation marks
      // as expired in this tick can already be removed by CleanupRemoveOnExpirationTasks.
      UpdateExpirationsAndRetries(engineTime, taskIdentifiersOfWorkerList, m_DataVaultUnavailabilityDataCache);
      CleanupRemoveOnExpirationTasks(engineTime, taskIdentifiersOfWorkerList);
      CleanupRemoveWhenDisabledTasks(taskIdentifiersOfWorkerList);
      // Empty observers are dropped before the triggered ones are processed below.
      m_SpecialTaskObserverList.RemoveEmptyTaskObserver();

      UpdateSpecialObservedTasks(engineTime, taskIdentifiersOfWorkerList);
    }

    private void UpdateSpecialObservedTasks(ISchedulerEngineTime engineTime, ICollection<string> taskIdOfRunningTasks)
    {
      // A triggered task that is running gets its trigger count raised again, so it is retried on
      // a later tick instead of being started now.
      var observedTasks = m_SpecialTaskObserverList.GetTriggeredObservedTasks();
      foreach (var task in observedTasks)
      {
        if (!taskIdOfRunningTasks.Contains(task.Identifier))
        {
          var currentTime = engineTime.Now;
          // Example: at 12:00:00 the manual trigger is set to 12:00:02, LastUpdateSend to 12:00:00
          // and LastUpdateReceived to 12:00:01.
          var startBoundary = currentTime.AddSeconds(2); //Wait for remote client to be initialized. Otherwise, the task might been updated inside the task too early.
          var alreadyContains = false;
          // Only the first manual trigger is moved and enabled, because the loop breaks after one
          // pass. A new manual trigger is added only when the task has none.
          foreach (var trigger in task.Definition.Triggers.Where(taskTrigger => taskTrigger.TriggerType == TriggerType.Manually))
          {
            trigger.StartBoundry = startBoundary;
            trigger.Enabled = true;
            alreadyContains = true;
            break;
          }

          if (!alreadyContains)
          {
            var manualTrigger = new Contracts.Data.Trigger.Manually { StartBoundry = startBoundary, Enabled = true };
            task.Definition.AddTaskTrigger(manualTrigger);
          }

          task.Definition.LastUpdateSend = currentTime;
          task.Definition.LastUpdateReceived = currentTime.AddSeconds(1);

          AddOrUpdate(task);
          // Resets every observer's trigger, not only the one belonging to this task.
          m_SpecialTaskObserverList.ResetAllTriggers();
        }
        else
        {
          m_SpecialTaskObserverList.IncrementTrigger(new TriggerArgs(SpecialTaskObserverType.CachedNetworkSequencesCleanupAlgorithm));
        }
      }
    }

    /// <summary>
    /// Determines whether [contains task status data] [the specified operation unit].
    /// </summary>
    private bool ContainsTaskStatusData(IUniqueItem<string> taskStatusData)
    {
      var taskMetaData = new TaskMetaData(new Task { Identifier = taskStatusData.Identifier });
      if (!m_TaskMetaDataList.Contains(taskMetaData))
      {
        return false;
      }

      var enqueuedItems = m_TaskMetaDataList.Search(taskMetaData, TaskComparer.CompareStrategy<TaskMetaData>.ByIdentifier());
      return enqueuedItems != null && enqueuedItems.Count > 0 && !(null == enqueuedItems.DequeueNext().StatusData);
    }

    /// <summary>
    /// Gets the task meta data list.
    /// </summary>
    private UniqueItemPriorityQueue<TaskMetaData, string> GetTaskMetaDataList()
    {
      return m_TaskMetaDataList;
    }

    /// <summary>
    /// Tries to remove the data of a task.
    /// </summary>
    private bool TryRemoveExistingTaskData(Task taskDataObject)
    {
      if (!ContainsTaskData(taskDataObject))
      {
        return false;
      }

      RemoveTaskData(taskDataObject);
      return true;
    }

    private void UpdateExpirationsAndRetries(ISchedulerEngineTime schedulerEngineTime, ICollection<string> taskIdsOfRunningTasks, IDataVaultUnavailabilityDataCache dataVaultUnavailabilityDataCache)
    {
      // With no engine time, nothing is updated in this tick.
      if (schedulerEngineTime == null)
      {
        return;
      }

      var query = m_TaskMetaDataList.Cast<TaskMetaData>().Where(metaData => !(null == metaData.StatusData)).Select(metaData => metaData.StatusData);
      // The three operations run in this order for each status. A status is skipped while its task
      // identifier is in the running list.
      var list = new List<TaskEngineUtil.TaskDataUpdateTriggerOperation>
        {
          TaskEngineUtil.HandleDataVaultUnavailabilityUpdate,
          TaskEngineUtil.HandleExpirationOnSuccessOrFailure,
          TaskEngineUtil.HandleWaitingForRetry
        };

      foreach (var taskDataUpdateOperation in query)
      {
        if (!taskIdsOfRunningTasks.Contains(taskDataUpdateOperation.Identifier))
        {
          UpdateTaskDataTrigger(list, taskDataUpdateOperation, m_StorageManager.IsUnitTest, schedulerEngineTime, dataVaultUnavailabilityDataCache);
        }
      }
    }

    /// <summary>
    /// updates the task status data to be ready for the next start of the instance manager
    /// </summary>
    private void UpdateForNextStart(TaskInstanceInfo taskStatusData, ISchedulerEngineTime schedulerEngineTime, IDataVaultUnavailabilityDataCache dataVaultUnavailabilityDataCache)
    {
      var list = new List<TaskEngineUtil.TaskDataUpdateTriggerOperation>
        {
          TaskEngineUtil.HandleDataVaultUnavailability,
          TaskEngineUtil.HandleExpirationOnSuccessOrFailure,
          TaskEngineUtil.HandleWaitingForRetry,
          TaskEngineUtil.HandleNextStartCyclic
        };

      UpdateTaskDataTrigger(list, taskStatusData, m_StorageManager.IsUnitTest, schedulerEngineTime, dataVaultUnavailabilityDataCache);
    }

    /// <summary>
    /// A status is accepted only for an entry that already carries status data. An entry with only
    /// a definition is left unchanged.
    /// </summary>
    private void UpdateIfExists(TaskInstanceInfo info)
    {
      if (ContainsTaskStatusData(info))
      {
        UpdateTaskStatusData(info);
      }
    }

    /// <summary>
    /// Updates the next start time for cyclic restarts.
    /// </summary>
    private void UpdateNextStartTime(Task taskDataObject, ISchedulerEngineTime schedulerTime)
    {
      if (NextStartTime.IsCyclicRestart(taskDataObject.Definition, schedulerTime))
      {
        var list = taskDataObject.Definition.Triggers.ToList();

        // Example: with three triggers the method returns here. LastUpdateReceived is not touched
        // and UpdateTaskData is not called.
        if (list.Count() > 2)
        {
          return;
        }

        var manualTriggerList = new List<TaskTrigger>();
        var cyclicTriggerList = new List<TaskTrigger>();
        foreach (var trigger in list)
        {
          if (trigger.TriggerType == TriggerType.Manually)
          {
            manualTriggerList.Add(trigger.Clone() as TaskTrigger);
          }
          else
          {
            cyclicTriggerList.Add(trigger.Clone() as TaskTrigger);
          }
        }

        var updatedCyclicTrigger = new List<TaskTrigger>();
        foreach (var tr in cyclicTriggerList)
        {
          var cycl = tr;
          if (cycl.Enabled)
          {
            if (!StartBoundryUpdater.UpdateCyclicTrigger(cycl, schedulerTime.Now))
            {
              TaskEngineLogger.LogWarn("Could not update " + tr, taskDataObject.NeedsUnitTestDataSource);
            }
            updatedCyclicTrigger.Add(cycl);
          }
        }

        taskDataObject.Definition.ClearTriggers();
        foreach (var cyclicTrigger in updatedCyclicTrigger)
        {
          taskDataObject.Definition.AddTaskTrigger(cyclicTrigger);
        }
      }
      else
      {
        var firstOrDefault = taskDataObject.Definition.Triggers.FirstOrDefault();
        // A non-cyclic task has its first trigger pushed to DateTime.MaxValue, so it will not
        // start until it is set again; a task with no triggers is left without a trigger change.
        if (firstOrDefault != null)
        {
          firstOrDefault.StartBoundry = DateTime.MaxValue;
        }
      }

      // Set to one second after now before the stored update, matching the offset used for
      // observed tasks.
      taskDataObject.Definition.LastUpdateReceived = schedulerTime.Now.AddSeconds(1);
      UpdateTaskData(taskDataObject);
    }

    private void CleanupRemoveOnExpirationTasks(ISchedulerEngineTime schedulerEngineTime, ICollection<string> skipRunning)
    {
      // ToList materialises the matches before removal starts, so RemoveTaskData does not change
      // the sequence being enumerated. Example: with DeleteExpiredTaskAfter and Expires set, an
      // Expiration of 10:00 and a current time of 10:00, the task is removed, because the check is
      // <=.
      var query = m_TaskMetaDataList.Cast<TaskMetaData>().Select(metaData => metaData.TaskData).Where(definition =>
        definition.Settings.DeleteExpiredTaskAfter && !skipRunning.Contains(definition.Identifier)
                                                   && definition.Definition.Expires
                                                   && definition.Definition.Expiration <= schedulerEngineTime.Now)
        .ToList();

      foreach (var taskData in query)
      {
        RemoveTaskData(taskData);
      }
    }

    private void CleanupRemoveWhenDisabledTasks(ICollection<string> skipRunning)
    {
      // Any task with DeleteWhenDisabled set is removed, unless it is running. The check does not
      // look at whether its triggers are enabled.
      var query = m_TaskMetaDataList.Cast<TaskMetaData>().Select(metaData => metaData.TaskData).Where(definition =>
         definition.Settings.DeleteWhenDisabled && !skipRunning.Contains(definition.Identifier)).ToList();

      foreach (var taskData in query)
      {
        RemoveTaskData(taskData);
      }
    }

    /// <summary>
    /// Changes the stored status objects in place. A created instance left Waiting or with an
    /// unknown status is marked as not created. Statuses already rewritten by
    /// UpdateToAbortedTaskStatusData have InstanceCreated false and are passed over.
    /// </summary>
    private void ResetTaskStatusDataOfFormerWaitingTasks()
    {
      var taskStatusDataList = m_TaskMetaDataList.Cast<TaskMetaData>().Where(metaData => !(null == metaData.StatusData)).Select(metaData => metaData.StatusData);

      foreach (var taskStatusData in taskStatusDataList)
      {
        if (!taskStatusData.InstanceCreated)
        {
          continue;
        }

        if (taskStatusData.Status == TaskStatus.Waiting || taskStatusData.Status == TaskStatus.UnknownEnumValue)
        {
          taskStatusData.InstanceCreated = false;
        }
      }
    }

    private void UpdateExpirationAndCyclicStartsAfterEngineRestart(ISchedulerEngineTime schedulerTime)
    {
      var taskStatusDataList = m_TaskMetaDataList.Cast<TaskMetaData>().Where(metaData => !(null == metaData.StatusData)).Select(metaData => metaData.StatusData);

      foreach (var sd in taskStatusDataList)
      {
        // Only the expiration rule is applied to each stored status here. Retry and data vault
        // handling are left to the timer.
        UpdateTaskDataTrigger(new List<TaskEngineUtil.TaskDataUpdateTriggerOperation> { TaskEngineUtil.HandleExpirationOnSuccessOrFailure }, sd, m_StorageManager.IsUnitTest, schedulerTime, m_DataVaultUnavailabilityDataCache);
      }

      var taskDataList = m_TaskMetaDataList.Cast<TaskMetaData>().Select(metaData => metaData.TaskData);

      // Each stored definition passes through UpdateNextStartTime, which ends in UpdateTaskData,
      // so every loaded definition is rewritten.
      foreach (var td in taskDataList)
      {
        UpdateNextStartTime(td, schedulerTime);
      }
    }

    /// <summary>
    /// Works on clones, gathers the corrected statuses in a list, and only then writes them back
    /// with UpdateTaskStatusData. Keeping the writes out of the loop means the queue is not changed
    /// while it is being read.
    /// </summary>
    private void UpdateToAbortedTaskStatusData(IAuditTrailLogger auditTrailLogger)
    {
      var identifiers = GetInstrumentAuditTrailSynchronizationTaskIdsToBeAborted();

      var handledIdentifiers = new List<string>();
      var correctedSyncPoints = new List<TaskInstanceInfo>();

      var taskInstanceInfoList = m_TaskMetaDataList.Cast<TaskMetaData>().Where(metaData => !(null == metaData.StatusData)).Select(metaData => metaData.StatusData);
      foreach (var taskInstanceInfo in taskInstanceInfoList.Select(info => info.Clone() as TaskInstanceInfo))
      {
        if (!taskInstanceInfo.InstanceCreated)
        {
          CorrectStatusOfFormerNotRunningTasks(taskInstanceInfo, handledIdentifiers, identifiers, correctedSyncPoints);
          continue;
        }

        CorrectStatusOfFormerRunningTasks(taskInstanceInfo, handledIdentifiers, identifiers, correctedSyncPoints);
      }

      // Covers tasks to abort that had no stored status at all. Each of these gets a new Failed
      // status.
      CorrectUnhandledTaskStatus(handledIdentifiers, identifiers, correctedSyncPoints);

      foreach (var taskInstanceInfo in correctedSyncPoints)
      {
        UpdateTaskStatusData(taskInstanceInfo);

        //update the audit trail only if it exist for the synchronization
        if (auditTrailLogger != null)
        {
          var task = GetCorrespondingTask(taskInstanceInfo);
          auditTrailLogger.Append(task, taskInstanceInfo, "TaskInstanceAborted");
        }
      }
    }

    /// <summary>
    /// Selects the identifiers of tasks whose first action is a CustomizedSynchronization with
    /// SmartXSettings and whose download status is Pending or UnknownEnumValue. Tasks with another
    /// first action, or with no such settings, are not included.
    /// </summary>
    private ICollection<string> GetInstrumentAuditTrailSynchronizationTaskIdsToBeAborted()
    {
      var idsOfTasksToAbort = new List<string>();

      var customizedTasks = SelectAllCustomizedTasks();
      idsOfTasksToAbort.AddRange(customizedTasks
                                   .Select(customizedTask => new { customizedTask, customizedSynchronization = customizedTask.Definition.Actions.FirstOrDefault() as CustomizedSynchronization })
        .Where(c => c.customizedSynchronization != null && c.customizedSynchronization.CustomizedSyncParameters != null && !(null == c.customizedSynchronization.CustomizedSyncParameters.AdditionalSettings))
        .Select(c => new { c.customizedTask, smartXSettings = c.customizedSynchronization.CustomizedSyncParameters.AdditionalSettings as SmartXSettings })
        .Where(c => !(null == c.smartXSettings))
        .Where(c => c.smartXSettings.DownloadStatus == InstrumentsItemSubStatus.Pending || c.smartXSettings.DownloadStatus == InstrumentsItemSubStatus.UnknownEnumValue)
        .Select(c => c.customizedTask.Identifier));

      return idsOfTasksToAbort;
    }

    private Task GetCorrespondingTask(IUniqueItem<string> uniqueItem)
    {
      var taskDataObject = new Task { Identifier = uniqueItem.Identifier };
      var task = GetTaskDataByIdentifier(taskDataObject);
      return task;
    }

    /// <summary>
    /// A task in the abort list always becomes Failed. For any other task, the outcome depends on
    /// its restart settings through GetFailedOrRetry.
    /// </summary>
    private void CorrectAndAddTaskStatus(TaskInstanceInfo taskInstanceInfo, ICollection<string> identifiers, ICollection<TaskInstanceInfo> correctedSyncPoints)
    {
      var task = GetCorrespondingTask(taskInstanceInfo);

      taskInstanceInfo.InstanceCreated = false;
      taskInstanceInfo.Result = SchedulerResources.Task_Aborted;
      taskInstanceInfo.Status = identifiers.Contains(taskInstanceInfo.Identifier) ? TaskStatus.Failed : GetFailedOrRetry(task, taskInstanceInfo.RestartCount);

      var cloned = (TaskInstanceInfo)taskInstanceInfo.Clone();
      correctedSyncPoints.Add(cloned);
    }

    /// <summary>
    /// Example: RestartInterval five minutes and RestartCount 3 with one former restart gives
    /// WaitingForRetry. With three former restarts, a zero interval or a null task, the result is
    /// Failed.
    /// </summary>
    private static TaskStatus GetFailedOrRetry(Task taskObject, int numberOfFormerRestarts)
    {
      if (taskObject != null && taskObject.Settings.RestartInterval != TimeSpan.Zero && taskObject.Settings.RestartCount > numberOfFormerRestarts)
      {
        return TaskStatus.WaitingForRetry;
      }
      return TaskStatus.Failed;
    }

    private void CorrectUnhandledTaskStatus(ICollection<string> handledIdentifiers, IEnumerable<string> idsOfTasksToAbort, ICollection<TaskInstanceInfo> correctedTaskStatusList)
    {
      foreach (var id in idsOfTasksToAbort)
      {
        if (!handledIdentifiers.Contains(id))
        {
          // The new status is built from the looked-up task, which can be null if no definition
          // has this identifier.
          var taskModel = new Task { Identifier = id };
          var task = GetCorrespondingTask(taskModel);

          TaskEngineLogger.LogDebug("New status for " + id, false);
          var newStatus = new TaskInstanceInfo(task)
            {
              Result = SchedulerResources.Task_Aborted,
              Status = TaskStatus.Failed
            };

          correctedTaskStatusList.Add(newStatus);
        }
      }
    }

    /// <summary>
    /// The identifier is recorded as handled before any check, so CorrectUnhandledTaskStatus does
    /// not create a second status for it. Only tasks in the abort list that are Waiting or of
    /// unknown status are corrected. Finished, Failed and WaitingForRetry are left as they are.
    /// </summary>
    private void CorrectStatusOfFormerNotRunningTasks(TaskInstanceInfo taskInstanceInfo, List<string> handledIdentifiers, ICollection<string> idsOfTasksToAbort, List<TaskInstanceInfo> correctedSyncPoints)
    {
      handledIdentifiers.Add(taskInstanceInfo.Identifier);
      if (!idsOfTasksToAbort.Contains(taskInstanceInfo.Identifier))
      {
        return;
      }

      if (taskInstanceInfo.Status == TaskStatus.Finished || taskInstanceInfo.Status == TaskStatus.Failed || taskInstanceInfo.Status == TaskStatus.WaitingForRetry)
      {
        TaskEngineLogger.LogInfo("Nothing to update for " + taskInstanceInfo.Identifier, false);
        return;
      }

      if (taskInstanceInfo.Status == TaskStatus.UnknownEnumValue || taskInstanceInfo.Status == TaskStatus.Waiting)
      {
        var message = string.Format("Update status for [1] {0}", taskInstanceInfo.Identifier);

        LogAndAddCorrectedTaskStatus(taskInstanceInfo, idsOfTasksToAbort, correctedSyncPoints, message);
      }
    }

    /// <summary>
    /// A task that had a created instance is corrected when its status is unknown, Running or
    /// WaitingForRetry, whether or not it is in the abort list.
    /// </summary>
    private void CorrectStatusOfFormerRunningTasks(TaskInstanceInfo taskInstanceInfo, List<string> handledIdentifiers, ICollection<string> idsOfTasksToAbort, List<TaskInstanceInfo> correctedSyncPoints)
    {
      handledIdentifiers.Add(taskInstanceInfo.Identifier);
      if (taskInstanceInfo.Status == TaskStatus.UnknownEnumValue || taskInstanceInfo.Status == TaskStatus.Running || taskInstanceInfo.Status == TaskStatus.WaitingForRetry)
      {
        var message = string.Format("Update status for [2] {0}", taskInstanceInfo.Identifier);
        LogAndAddCorrectedTaskStatus(taskInstanceInfo, idsOfTasksToAbort, correctedSyncPoints, message);
      }
    }

    private void LogAndAddCorrectedTaskStatus(TaskInstanceInfo taskInstanceInfo, ICollection<string> identifiers, ICollection<TaskInstanceInfo> correctedSyncPoints, string message)
    {
      TaskEngineLogger.LogDebug(message, m_StorageManager.IsUnitTest);
      CorrectAndAddTaskStatus(taskInstanceInfo, identifiers, correctedSyncPoints);
    }

    /// <summary>
    /// Returns false as soon as a manual trigger has StartBoundry other than DateTime.MaxValue.
    /// Non-manual triggers are never checked. A null definition or a null trigger list gives true.
    /// </summary>
    private static bool HasNoDelayedStartingTime(Task task)
    {
      var hasNoDelayedStartingTime = true;
      if (task.Definition != null && task.Definition.Triggers != null)
      {
        foreach (var taskTrigger in task.Definition.Triggers)
        {
          var currentTriggerType = taskTrigger.TriggerType;
          if (currentTriggerType == TriggerType.Manually)
          {
            if (taskTrigger.StartBoundry != DateTime.MaxValue)
            {
              hasNoDelayedStartingTime = false;
            }
          }

          if (!hasNoDelayedStartingTime)
          {
            break;
          }
        }
      }

      return hasNoDelayedStartingTime;
    }

    #endregion EngineTimerTick

    #region Delegates

    internal void ExtAddOrUpdateTaskData(Task taskDataObject)
    {
      lock (SyncMetaDataList)
      {
        // Updates the entry when the identifier exists. Otherwise the clone is enqueued as a new
        // entry.
        AddOrUpdate(taskDataObject.Clone() as Task);
      }
    }

    internal void ExtAddSpecialTaskObserver(SpecialTaskObserver specialTaskObserver)
    {
      lock (SyncMetaDataList)
      {
        var observedTask = GetObservedTask(specialTaskObserver);
        if (observedTask == null)
        {
          return;
        }

        foreach (var task in observedTask)
        {
          AddOrUpdate(task.Clone() as Task);
        }

        // The observer is registered only after its task has been added or updated.
        m_SpecialTaskObserverList.Add(specialTaskObserver);
      }
    }

    internal List<Task> ExtFindInstrumentTasks(CustomizedSyncParameters customizedSyncParameters)
    {
      lock (SyncMetaDataList)
      {
        var instrumentTasks = FindInstrumentTasks(customizedSyncParameters);
        return instrumentTasks.Select(task => task.Clone()).OfType<Task>().ToList();
      }
    }

    internal List<Task> ExtFindDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
    {
      lock (SyncMetaDataList)
      {
        var instrumentTasks = FindDiagnosticTasks(taskIdentifier);
        return instrumentTasks.Select(task => task.Clone()).OfType<Task>().ToList();
      }
    }

    internal IEnumerable<Task> ExtSelectAllCustomizedTasks()
    {
      lock (SyncMetaDataList)
      {
        var list = SelectAllCustomizedTasks();
        return list.Select(task => task.Clone()).OfType<Task>().ToList();
      }
    }

    internal bool ExtTrigger(ITriggerArgs taskObserverTriggerArgs)
    {
      lock (SyncMetaDataList)
      {
        return m_SpecialTaskObserverList.IncrementTrigger(taskObserverTriggerArgs);
      }
    }

    internal Task ExtGetObservedCleanupTask()
    {
      lock (SyncMetaDataList)
      {
        return m_SpecialTaskObserverList.GetObservedCleanupTask();
      }
    }

    /// <summary>
    /// Existence is checked by identifier. An existing entry keeps its status data, and only its
    /// task data is replaced.
    /// </summary>
    private void AddOrUpdate(Task taskDataObject)
    {
      if (ContainsTaskData(taskDataObject))
      {
        UpdateTaskData(taskDataObject);
        return;
      }

      m_TaskMetaDataList.Enqueue(new TaskMetaData(taskDataObject));
    }

    private bool ContainsTaskData(Task taskDataObject)
    {
      var taskData = m_TaskMetaDataList.Search(new TaskMetaData(taskDataObject), TaskComparer.CompareStrategy<TaskMetaData>.ByIdentifier());
      return taskData != null && taskData.Count > 0;
    }

    /// <summary>
    /// Two null parameter sets count as equal, and so do two null URLs. URLs are compared
    /// case-insensitively by lowering both strings and comparing them ordinally.
    /// </summary>
    private static bool EqualSourceUrls(CustomizedSyncParameters taskCustomizedSyncParameters, CustomizedSyncParameters customizedSyncParameters)
    {
      if (taskCustomizedSyncParameters == null || customizedSyncParameters == null)
      {
        return taskCustomizedSyncParameters == customizedSyncParameters;
      }

      if (null == taskCustomizedSyncParameters.SourceUrl || null == customizedSyncParameters.SourceUrl)
      {
        return null == taskCustomizedSyncParameters.SourceUrl && null == customizedSyncParameters.SourceUrl;
      }

      return string.CompareOrdinal(taskCustomizedSyncParameters.SourceUrl.ToString().ToLower(), customizedSyncParameters.SourceUrl.ToString().ToLower()) == 0;
    }

    /// <summary>
    /// A task matches when its first action is a CustomizedSynchronization with the same source URL
    /// and item type. In addition, either both parameter sets have no additional settings, or both
    /// carry SmartXSettings with the same UniqueTicketIdentifier.
    /// </summary>
    private IEnumerable<Task> FindInstrumentTasks(CustomizedSyncParameters customizedSyncParameters)
    {
      var list = new List<Task>();
      foreach (var metaData in m_TaskMetaDataList)
      {
        var action = metaData.TaskData.Definition.Actions.FirstOrDefault();
        if (action == null || action.ActionType != ActionType.CustomizedSynchronization)
        {
          continue;
        }

        if (!(action is CustomizedSynchronization customizedSynchronization))
        {
          continue;
        }

        var definition = customizedSynchronization.CustomizedSyncParameters;
        if (definition == null)
        {
          continue;
        }

        if (!EqualSourceUrls(definition, customizedSyncParameters) ||
          string.CompareOrdinal(definition.ItemTypeIdOfSource, customizedSyncParameters.ItemTypeIdOfSource) != 0)
        {
          continue;
        }

        if (definition.AdditionalSettings == null && customizedSyncParameters.AdditionalSettings == null)
        {
          list.Add(metaData.TaskData);
        }

        if (definition.AdditionalSettings == null || customizedSyncParameters.AdditionalSettings == null)
        {
          continue;
        }

        var settings = definition.AdditionalSettings as SmartXSettings;
        var otherSmartXSettings = customizedSyncParameters.AdditionalSettings as SmartXSettings;
        if (settings != null && otherSmartXSettings != null &&
          settings.UniqueTicketIdentifier == otherSmartXSettings.UniqueTicketIdentifier)
        {
          list.Add(metaData.TaskData);
        }
      }

      return list;
    }

    /// <summary>
    /// Only the first DiagnosticTestItem handle of each task is checked. An empty CommandIdentifier
    /// in the request matches every command on the named instrument.
    /// </summary>
    private IEnumerable<Task> FindDiagnosticTasks(DiagnosticTaskIdentifier diagnosticTaskIdentifier)
    {
      var list = new List<Task>();
      foreach (var metaData in m_TaskMetaDataList)
      {
        var objectHandles = metaData.TaskData.Definition.ObjectHandles.Where(c => c.Type == ObjectHandleType.DiagnosticTestItem).ToList();
        if (!objectHandles.Any())
        {
          continue;
        }

        var first = objectHandles.First() as DiagnosticTestItem;
        if (first == null)
        {
          continue;
        }

        var testInfo = first.DiagnosticTaskInfo;
        if (testInfo == null)
        {
          continue;
        }

        if (string.CompareOrdinal(testInfo.InstrumentName, diagnosticTaskIdentifier.InstrumentName) != 0)
        {
          continue;
        }

        if (string.IsNullOrEmpty(diagnosticTaskIdentifier.CommandIdentifier))
        {
          list.Add(metaData.TaskData);
          continue;
        }

        if (string.CompareOrdinal(testInfo.CommandIdentifier, diagnosticTaskIdentifier.CommandIdentifier) == 0)
        {
          list.Add(metaData.TaskData);
        }
      }

      return list;
    }

    /// <summary>
    /// Only the cache cleanup observer type yields its observed task. Any other type yields a list
    /// holding one null entry.
    /// </summary>
    private static IEnumerable<Task> GetObservedTask(SpecialTaskObserver specialTaskObserver)
    {
      Task task = null;
      switch (specialTaskObserver.ObserverType)
      {
        case SpecialTaskObserverType.CachedNetworkSequencesCleanupAlgorithm:
          task = ((CacheAlgorithmObserver)specialTaskObserver).ObservedTask;
          break;
      }

      return new List<Task> { task };
    }

    private IEnumerable<Task> SelectAllCustomizedTasks()
    {
      // ToList returns the matches as they stand now, so later queue changes do not alter the
      // result.
      return m_TaskMetaDataList.Select(data => new { data, action = data.TaskData.Definition.Actions.FirstOrDefault() })
        .Where(c => c.action != null && c.action.ActionType == ActionType.CustomizedSynchronization)
        .Select(c => c.data.TaskData).ToList();
    }

    #endregion Delegates

    #region IDisposable Members

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      // The storage manager is disposed first. The queue is then released under the lock, unless
      // it was already null.
      m_StorageManager.Dispose();

      if (m_TaskMetaDataList == null)
      {
        return;
      }

      lock (SyncMetaDataList)
      {
        // The handler is detached before Clear, so a Clear change cannot reach Store.
        m_TaskMetaDataList.QueueChanged -= OnMetaDataQueueChanged;
        m_TaskMetaDataList.Clear();
        m_TaskMetaDataList = null;
      }
    }

    #endregion IDisposable Members

    #region Unit Test Externals

    /// <summary>
    /// After this, queue changes are no longer written to the store until the handler is attached
    /// again.
    /// </summary>
    internal void ExtDisableSaveToDataStoreEvents()
    {
      if (m_TaskMetaDataList == null)
      {
        return;
      }

      lock (SyncMetaDataList)
      {
        m_TaskMetaDataList.QueueChanged -= OnMetaDataQueueChanged;
      }
    }

    internal void ExtSaveTaskDataQueues()
    {
      if (m_TaskMetaDataList == null)
      {
        return;
      }

      lock (SyncMetaDataList)
      {
        SaveMetaDataList();
      }
    }

    internal void ExtRenewDataStore()
    {
      m_StorageManager.RenewDataStore();
    }

    #endregion Unit Test Externals

    #region Utilities

    private void EnableSaveToDataStoreEvents()
    {
      m_TaskMetaDataList.QueueChanged += OnMetaDataQueueChanged;
    }

    /// <summary>
    /// Definitions are stored first, then instance infos. Each list is read through its Ext method,
    /// which clones the entries.
    /// </summary>
    private void SaveMetaDataList()
    {
      Store(TaskEngineListTypes.Definitions);
      Store(TaskEngineListTypes.InstanceInfos);
    }

    private static IEnumerable<Task> LoadPriorityQueueFromStore(TaskEngineListTypes instanceManagerList, IComparer<Task> comparer, IStorageManager storageManager)
    {
      var types = new[] { typeof(Task), typeof(string) };
      // A missing or wrongly typed stored object yields an empty queue, so the caller always gets
      // a sequence.
      var queue = storageManager.Load(new LoadParams(instanceManagerList, typeof(UniqueItemPriorityQueue<Task, string>), types, new object[] { comparer })) as UniqueItemPriorityQueue<Task, string>
        ?? new UniqueItemPriorityQueue<Task, string>(TaskComparer.CompareStrategy<Task>.BySchedule());
      return queue;
    }

    /// <summary>
    /// Called when [meta data queue changed].
    /// </summary>
    private void OnMetaDataQueueChanged(object sender, QueueChangedEventArg<TaskMetaData> e)
    {
      if ((e.Item != null && e.Item.TaskData != null && e.Item.TaskData.StorePersistent) || e.QueueChange == QueueChange.Clear)
      {
        Store(TaskEngineListTypes.Definitions);
      }

      if (e.QueueChange == QueueChange.Clear || (e.Item != null && e.Item.StatusData != null && !e.Item.StatusData.DoNotSaveOnProgressChanged && e.Item.TaskData != null && e.Item.TaskData.StorePersistent))
      {
        Store(TaskEngineListTypes.InstanceInfos);
      }
    }
    /// <summary>
    /// Stores the specified argument.
    /// </summary>
    private void Store(TaskEngineListTypes argument)
    {
      var storeParams = GetStoreParams(argument);

      m_StorageManager.Store(storeParams);
    }

    /// <summary>
    /// Gets the store params.
    /// </summary>
    private IStoreParams GetStoreParams(TaskEngineListTypes argument)
    {
      // Any list type other than the two handled here leaves the result null.
      IStoreParams retVal = null;
      object obj = null;
      switch (argument)
      {
        case TaskEngineListTypes.Definitions:
          obj = ExtGetTaskDataList();
          break;

        case TaskEngineListTypes.InstanceInfos:
          obj = ExtGetTaskStatusDataList();
          break;
      }

      if (obj != null)
      {
        retVal = new StoreParams(argument, obj);
      }

      return retVal;
    }

    /// <summary>
    /// A status counts as running only when an instance was created and its status is Running.
    /// </summary>
    private static bool IsRunningInstance(TaskInstanceInfo taskInstanceInfo)
    {
      return taskInstanceInfo != null && taskInstanceInfo.InstanceCreated && taskInstanceInfo.Status == TaskStatus.Running;
    }

    /// <summary>
    /// Throws ItemNotFoundException when no entry has the identifier. RemoveTaskData catches it,
    /// while UpdateTaskData lets it propagate.
    /// </summary>
    private TaskMetaData GetByIdentifier(Task taskDataObject)
    {
      var queue = m_TaskMetaDataList.Search(new TaskMetaData(taskDataObject), TaskComparer.CompareStrategy<TaskMetaData>.ByIdentifier());
      if (queue == null || queue.Count == 0)
      {
        throw new ItemNotFoundException();
      }

      return queue.DequeueNext();
    }
    #endregion Utilities

    #region TestMethods

    internal void ExtUnitTestCheckConsistencyQueue(IAuditTrailLogger engineAuditTrail, ISchedulerEngineTime schedulerEngineTime)
    {
      lock (SyncMetaDataList)
      {
        CheckConsistencyQueue(engineAuditTrail, schedulerEngineTime);
      }
    }

    internal int ExtUnitTestGetNumberOfTaskData()
    {
      lock (SyncMetaDataList)
      {
        return m_TaskMetaDataList.Count;
      }
    }

    internal int ExtUnitTestGetNumberOfTaskStatusData()
    {
      lock (SyncMetaDataList)
      {
        return GetNumberOfTaskStatusData();
      }
    }

    internal void ExtUnitTestEnqueueTaskMetaData(TaskMetaData taskMetaData)
    {
      lock (SyncMetaDataList)
      {
        EnqueueTaskMetaData(taskMetaData.Clone() as TaskMetaData);
      }
    }

    internal void ExtUnitTestRemoveTaskStatusData(TaskInstanceInfo taskStatusData)
    {
      lock (SyncMetaDataList)
      {
        RemoveTaskStatusData(taskStatusData);
      }
    }

    /// <summary>
    /// Clears only the status of the first matching entry. The definition stays in the queue, and
    /// an unknown identifier does nothing.
    /// </summary>
    private void RemoveTaskStatusData(IUniqueItem<string> taskStatusData)
    {
      var metaData = new TaskMetaData(new Task { Identifier = taskStatusData.Identifier });
      var queue = m_TaskMetaDataList.Search(metaData, TaskComparer.CompareStrategy<TaskMetaData>.ByIdentifier());

      if (queue == null || queue.Count <= 0)
      {
        return;
      }

      var nextMetaData = queue.DequeueNext();
      nextMetaData.StatusData = null;
    }

    #endregion TestMethods
  }
}
