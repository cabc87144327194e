/*
 * Builds scheduler Task objects for instrument jobs: diagnostic tests, downloads, uploads,
 * synchronizations and cleanups. Each builder gets a task from Task.GetInstrumentTask and sets its
 * registration name, description and settings. It then clears the definition's object handles,
 * triggers and actions and adds the ones that describe the job. Diagnostic tasks are the stateful
 * path: CreateDiagnosticTask asks the schedule engine for tasks with the same identifier.
 * Depending on TaskUpdateType it either patches the one existing task in place or removes it and
 * builds a new one. The registration name ties a diagnostic task to its instrument and command
 * identifier, and is split back apart for error messages.
 */
namespace Mivotor.Chromeleon.Common.Scheduler {
  using Contracts.Data;
  using Contracts.Fault;
  using System;
  using System.Linq;
  using System.ServiceModel;
  using Properties;
  using static Scheduler;
  using Contracts.Data.Actions;
  using Contracts.Data.ObjectHandles;
  using Contracts.Data.Trigger;
  using System.Globalization;

  /// <summary>
  /// Stateless factory; every member is static, so callers never need an instance.
  /// </summary>
  public class InstrumentsTaskFactory {

    /// <summary>
    /// Returns null for null input, otherwise a created or updated task. The caller must pass a
    /// non-null engine, because it is dereferenced at once. Tasks are matched by
    /// DiagnosticTaskIdentifier, so the result depends on how many the engine already holds for
    /// that identifier.
    /// </summary>
    internal static Task CreateDiagnosticTask(DiagnosticTaskInfo diagnosticTaskInfo, IInstrumentTaskScheduleEngine taskEngine) {
      if (null == diagnosticTaskInfo) return null;

      var existingTasks = taskEngine.GetDiagnosticTestTaskList( diagnosticTaskInfo.DiagnosticTaskIdentifier);
      var numOfExistingTasks = existingTasks.Count;
      // Two or more matches are refused with a service fault, because the update paths below
      // expect one task to patch.
      if (numOfExistingTasks > 1) {
        var message = string.Format("Number of task is {0}. Allowed maximum is 1 for creation or update of diagnostic task.", numOfExistingTasks);
        throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(message));
      }

      // With exactly one match, Identifier, Result and Definition patch the stored task in place
      // and return that same instance instead of building a new one.
      if (numOfExistingTasks == 1) {
        var existingTask = existingTasks.First();
        switch (diagnosticTaskInfo.TaskUpdateType) {
          case TaskUpdateType.Identifier:
           UpdateIdentifierForDiagnosticTask(diagnosticTaskInfo.DiagnosticTaskIdentifier, existingTask);
            // LastChangedBy is set here after the helper runs, so the incoming editor wins over
            // the value the helper copies from the stored handle.
            existingTask.RegistrationInfo.LastChangedBy = diagnosticTaskInfo.LastChangedBy;
           return existingTask;
         case TaskUpdateType.Result:
           UpdateTaskResultForDiagnosticTask(diagnosticTaskInfo.TaskResult, existingTask);
            existingTask.RegistrationInfo.LastChangedBy = diagnosticTaskInfo.LastChangedBy;
           return existingTask;
         case TaskUpdateType.Definition:
           // No LastChangedBy assignment follows, because UpdateTaskDefinitionForDiagnosticTask
           // sets it itself from the incoming info.
           UpdateTaskDefinitionForDiagnosticTask(diagnosticTaskInfo, existingTask);
           return existingTask;
          default: //case TaskUpdateType.All:
           // All, and any other value, replaces the task: the engine first drops the scheduled
           // tasks for the identifier, then a new task is built. The new task therefore starts
           // with the incoming result and trigger.
           taskEngine.RemoveScheduledDiagnosticTasks(diagnosticTaskInfo.DiagnosticTaskIdentifier);
           return CreateNewDiagnosticTask(diagnosticTaskInfo);
        }
      }
      // With no match, creation is only allowed when TaskUpdateType is All;
      // CreateNewDiagnosticTask raises a fault otherwise.
      return CreateNewDiagnosticTask(diagnosticTaskInfo);
    }

    /// <summary>
    /// Builds a diagnostic task from scratch. The same DiagnosticTaskInfo instance becomes both the
    /// object handle's and the action's payload, so later edits through either one are seen by
    /// both.
    /// </summary>
    private static Task CreateNewDiagnosticTask(DiagnosticTaskInfo diagnosticTaskInfo) {
      //We did not find a task for this diagnostic task Id
      if (diagnosticTaskInfo.TaskUpdateType != TaskUpdateType.All) {
        var message = "There is no diagnostic task with given identifier. Use TaskUpdateType.All to create a new task.";
        throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(message));
      }

      var task = Task.GetInstrumentTask();

      // Author and LastChangedBy both start as the incoming editor. Created uses local time,
      // matching the DateTime.Now used for the trigger below.
      task.Definition.Created = DateTime.Now;
      task.RegistrationInfo.Author = diagnosticTaskInfo.LastChangedBy;
      task.RegistrationInfo.LastChangedBy = diagnosticTaskInfo.LastChangedBy;
      // The task's enabled state follows the trigger's own Enabled flag.
      task.Settings.Enabled = diagnosticTaskInfo.TaskTrigger.Enabled;

      // The name comes from a resource format with instrument name and command identifier. This is
      // what keeps one instrument's diagnostic task apart from another's.
      task.RegistrationInfo.Name = CreateRegistrationInfoNameDiagnosticTask(diagnosticTaskInfo);
      task.RegistrationInfo.Description = string.Format(Properties.Resources.DiagnosticTest_Description, diagnosticTaskInfo.DiagnosticTaskIdentifier.InstrumentName);

      task.Settings.AllowDemandStart = true;
      task.Settings.AllowHardTerminate = true;
      task.Settings.DeleteExpiredTaskAfter = false;
      task.Settings.ExecutionTimeLimit = diagnosticTaskInfo.TaskTrigger.ExecutionTimeLimit;
      task.Settings.RestartCount = 0; //default
      // Restart spacing reuses the trigger's repetition interval; with no repetition it falls back
      // to zero.
      task.Settings.RestartInterval = null != diagnosticTaskInfo.TaskTrigger.Repetition ? diagnosticTaskInfo.TaskTrigger.Repetition.Interval : TimeSpan.Zero;
      task.Settings.StartWhenAvailable = false;
      task.Settings.StorePersistent = true;
      // Diagnostic tasks are stored persistently but hidden and never auto-deleted. They start
      // only by trigger or on demand, since StartWhenAvailable is off.
      task.Settings.Hidden = true;

      // The trigger and the current time are passed to StartBoundryUpdater before the trigger is
      // attached, so the attached trigger is the adjusted one.
      StartBoundryUpdater.UpdateCyclicTrigger(diagnosticTaskInfo.TaskTrigger, DateTime.Now);

      // Clearing first guarantees the definition holds only the single handle, action and trigger
      // added below. The update methods rely on this by taking First of each.
      task.Definition.ClearObjectHandles();
      task.Definition.ClearTriggers();
      task.Definition.ClearActions();

      //there will be several diagnostic tasks (one for every instrument)
      //we have to distinguish them by registration info 'Name'
      task.Definition.AddObjectHandle(new DiagnosticTestItem {
        DiagnosticTaskInfo = diagnosticTaskInfo
      });

      var action = new DiagnosticTest {
        DiagnosticTaskInfo = diagnosticTaskInfo
      };
      task.Definition.AddTaskAction(action);
      task.Definition.AddTaskTrigger(diagnosticTaskInfo.TaskTrigger);
      return task;
    }

    /// <summary>
    /// Renames the diagnostic identity of an existing task in both the DiagnosticTestItem handle
    /// and the DiagnosticTest action. It then rebuilds the registration name from the handle. It
    /// needs at least one DiagnosticTestItem handle, because First throws on an empty list, and it
    /// returns true whenever it completes.
    /// </summary>
    internal static bool UpdateIdentifierForDiagnosticTask(DiagnosticTaskIdentifier taskIdentifier, Task task) {
      //since datamodel version 2.0002.01
      var handles = task.Definition.ObjectHandles.Where(c => c.Type == ObjectHandleType.DiagnosticTestItem).ToList();
      var objectHandle = handles.First() as DiagnosticTestItem;
      if (null != objectHandle) {
        // Both copies are marked Identifier, so the stored info records the last kind of change
        // applied.
        objectHandle.DiagnosticTaskInfo.TaskUpdateType = TaskUpdateType.Identifier;
        // An empty CommandIdentifier means an old-style caller. Only InstrumentName is copied and
        // the stored command identifier is kept. For example, a stored identifier with command X
        // that receives instrument P keeps X and gets P. A non-empty CommandIdentifier replaces
        // the whole identifier object.
        if (string.IsNullOrEmpty(taskIdentifier.CommandIdentifier)) {
          //old style since datamodel version 2.0002.01
          objectHandle.DiagnosticTaskInfo.DiagnosticTaskIdentifier.InstrumentName = taskIdentifier.InstrumentName;
        } else {
          //since datamodel version 2.0002.01
          objectHandle.DiagnosticTaskInfo.DiagnosticTaskIdentifier = taskIdentifier;
        }
      }

      // The action is treated the same way as the handle, so both carry the same identity after
      // the rename.
      var actions = task.Definition.Actions.Where(c => c.ActionType == ActionType.DiagnosticTest).ToList();
      var taskAction = actions.First() as DiagnosticTest;
      if (null != taskAction) {
        taskAction.DiagnosticTaskInfo.TaskUpdateType = TaskUpdateType.Identifier;
        if (string.IsNullOrEmpty(taskIdentifier.CommandIdentifier)) {
          //old style since datamodel version 2.0002.01
          taskAction.DiagnosticTaskInfo.DiagnosticTaskIdentifier.InstrumentName = taskIdentifier.InstrumentName;
        } else {
          //since datamodel version 2.0002.01
          taskAction.DiagnosticTaskInfo.DiagnosticTaskIdentifier = taskIdentifier;
        }
      }

      // The new name is built from the handle's updated info, so it reflects the kept command
      // identifier in the old-style case.
      task.RegistrationInfo.Name = CreateRegistrationInfoNameDiagnosticTask(objectHandle.DiagnosticTaskInfo);
      task.RegistrationInfo.Description = string.Format(Properties.Resources.DiagnosticTest_Description, taskIdentifier.InstrumentName);
      task.RegistrationInfo.LastChangedBy = objectHandle.DiagnosticTaskInfo.LastChangedBy;

      return true;
    }

    /// <summary>
    /// Replaces the task's settings, trigger and payload with the incoming info, except for the
    /// identifier and result. Those two are carried over from the stored handle, so a definition
    /// update cannot change which task this is or its last result.
    /// </summary>
    private static void UpdateTaskDefinitionForDiagnosticTask(DiagnosticTaskInfo diagnosticTaskInfo, Task task) {
      // The incoming trigger is adjusted before it replaces the stored triggers below.
      StartBoundryUpdater.UpdateCyclicTrigger(diagnosticTaskInfo.TaskTrigger, DateTime.Now);

      //since datamodel version 2.0002.01 we have to support a condition where its not allowed to override important attributes like
      //the diagnostic task identifier InstrumentName  or the TaskResult.
      //we cannot call remove and create new task here because this will mess up all task identifier and therfore break the communication
      var handles = task.Definition.ObjectHandles.Where(c => c.Type == ObjectHandleType.DiagnosticTestItem).ToList();
      string diagnosticTestName;
      string instrumentName;
      string commandIdentifier;
      // Exactly one DiagnosticTestItem handle is required. Otherwise the registration name is
      // parsed only to make the exception message readable, and the update stops.
      if (handles.Count() != 1) {
        GetDiagnosticInfoFromRegistrationName(task.RegistrationInfo.Name, out diagnosticTestName, out instrumentName, out commandIdentifier);
        var createExceptionForInvalidDiagnosticTask =
          string.Format("Unable to update results for diagnostic task = {0} on instrument = {1}. {2} object handle of type {3} found. Expected to find exactly one.",
                       commandIdentifier, instrumentName, handles.Count(), ObjectHandleType.DiagnosticTestItem);
        throw new Exception(createExceptionForInvalidDiagnosticTask);
      }
      var diagnosticTestItem = handles.First() as DiagnosticTestItem;
      // The stored identifier and result are cloned before the handle's info is overwritten,
      // because the overwrite would otherwise lose them.
      var taskIdentifier = (DiagnosticTaskIdentifier)diagnosticTestItem.DiagnosticTaskInfo.DiagnosticTaskIdentifier.Clone();
      var taskResult = (DiagnosticTaskResult)diagnosticTestItem.DiagnosticTaskInfo.TaskResult.Clone();
      //this methods trys to update the task definition based on the passed diagnostic information parameter
      diagnosticTestItem.DiagnosticTaskInfo = (DiagnosticTaskInfo)diagnosticTaskInfo.Clone();
      diagnosticTestItem.DiagnosticTaskInfo.TaskResult = taskResult;
      diagnosticTestItem.DiagnosticTaskInfo.DiagnosticTaskIdentifier = taskIdentifier;
      var actions = task.Definition.Actions.Where(c => c.ActionType == ActionType.DiagnosticTest).ToList();
      var diagnosticTestAction = actions.First() as DiagnosticTest;
      if (diagnosticTestAction != null)
        diagnosticTestAction.DiagnosticTaskInfo = diagnosticTestItem.DiagnosticTaskInfo;
      // Old triggers are removed so the task ends with only the incoming trigger. Enabled then
      // follows that trigger's flag, as in CreateNewDiagnosticTask.
      task.Definition.ClearTriggers();
      task.Definition.AddTaskTrigger(diagnosticTaskInfo.TaskTrigger);
      task.Settings.Enabled = diagnosticTaskInfo.TaskTrigger.Enabled;
      task.RegistrationInfo.LastChangedBy = diagnosticTaskInfo.LastChangedBy;
    }


    /// <summary>
    /// Stores a new result on an existing diagnostic task. The same result object goes into both
    /// the action's info and the handle's info, so readers of either one see it.
    /// </summary>
    private static void UpdateTaskResultForDiagnosticTask(DiagnosticTaskResult taskResult, Task task) {
      //since datamodel version 2.0002.01 we have to make sure that we update the task result and the diagnostic task info
      //in both the task action and the object handle
      var handles = task.Definition.ObjectHandles.Where((c) => c.Type == ObjectHandleType.DiagnosticTestItem).ToList();
      // The handle count is checked before anything is written, so a task with zero or several
      // DiagnosticTestItem handles is left unchanged and an exception names it.
      if (handles.Count != 1) {
        string diagnosticTestName;
        string instrumentName;
        string commandIdentifier;
        GetDiagnosticInfoFromRegistrationName(task.RegistrationInfo.Name, out diagnosticTestName, out instrumentName, out commandIdentifier);
        var createExceptionForInvalidDiagnosticTask =
          string.Format("Unable to update results for diagnostic task = {0} on instrument = {1}. {2} object handle of type {3} found. Expected to find exactly one.",
                       commandIdentifier, instrumentName, handles.Count, ObjectHandleType.DiagnosticTestItem);
        throw new Exception(createExceptionForInvalidDiagnosticTask);
      }

      var actions = task.Definition.Actions.Where((c) => c.ActionType == ActionType.DiagnosticTest).ToList();
      // A missing or differently typed action is skipped by the null check. First still needs at
      // least one DiagnosticTest action to exist.
      var diagnosticTestAction = actions.First() as DiagnosticTest;
      if (null != diagnosticTestAction)
        diagnosticTestAction.DiagnosticTaskInfo.TaskResult = taskResult;

      var diagnosticTestItem = handles.First() as DiagnosticTestItem;
      if (null != diagnosticTestItem)
        diagnosticTestItem.DiagnosticTaskInfo.TaskResult = taskResult;
    }

    /// <summary>
    /// The name format takes instrument name and command identifier as arguments.
    /// GetDiagnosticInfoFromRegistrationName splits a name of this form back apart.
    /// </summary>
    private static string CreateRegistrationInfoNameDiagnosticTask(DiagnosticTaskInfo diagnosticTaskInfo) {
      return string.Format(SchedulerResources.TaskName_DiagnosticTest,
                          diagnosticTaskInfo.DiagnosticTaskIdentifier.InstrumentName, diagnosticTaskInfo.DiagnosticTaskIdentifier.CommandIdentifier);
    }

    //starting with Chromeleon 7.22
    //the comma (,) is supported by the task
    //scheduler to differentiate different instances of the same
    //DignosticTest (e.g. IntegratedPump and PumpModule
    //supports the same tests, but the scheduler has to differentiate
    //them. IntegratedPumpDiagnosticTest 
    //supports the old style with registraition name in the form 
    //<DiagnosticIdentifier>,<InstrumentName>
    //e.g. "IntegratedPumpDiagnosticTest,Pump-IntegratedPump"
    //all new client code has to use the following style
    //<DiagnosticIdentifier>,<InstrumentName>,<CommandIdentifier>
    //e.g. "PumpDiagnosticTest,Pump-IntegratedPump,ChilledWaterPumpDiagnosticTest"

    private static void GetDiagnosticInfoFromRegistrationName(string taskRegistrationName,
                                                             out string DiagnosticTestName,
                                                             out string instrumentName,
                                                             out string commandIdentifier) {
      
      // Splitting on commas gives the parts by position; absent parts become empty strings. "A,B"
      // yields test A, instrument B and an empty command identifier. "A,B,C" fills all three. A
      // fourth part and any beyond it are ignored. An empty name splits into one empty part, so
      // all three outputs are empty.
      var commandIdentifierAndInstrumentName = taskRegistrationName.Split(new[]{','});
      DiagnosticTestName = commandIdentifierAndInstrumentName.Length > 0 ? commandIdentifierAndInstrumentName[0] : string.Empty;
      instrumentName = commandIdentifierAndInstrumentName.Length > 1 ? commandIdentifierAndInstrumentName[1] : string.Empty;
      commandIdentifier = commandIdentifierAndInstrumentName.Length > 2 ? commandIdentifierAndInstrumentName[2] : string.Empty;
    }

    /// <summary>
    /// Creates a task to download.
    /// </summary>
    /// <param name="controllerVaultItem"></param> the item to be downloaded into controllerVaultItem.
    /// If controllerVaultItem already exists it will be overwritten by remoteItem.
    /// If controllerVaultItem.ParentDirectory doesn't exist the creation will fail.
    /// <param name="remoteItem"></param> from where to download
    /// <returns></returns>
    public static Task CreateDownloadTaskDefinition(Uri controllerVaultItem, Uri remoteItem) {
      // Defaults to DownloadMode.Url, where the remote item is fetched into the controller vault
      // item.
      return CreateDownloadTaskDefinition(controllerVaultItem, remoteItem, DownloadMode.Url);
    }

    /// <summary>
    /// Create download task definition to do with specified download mode.
    /// </summary>
    /// <param name="controllerVaultItem"></param> the item to be downloaded into controllerVaultItem.
    /// If controllerVaultItem already exists it will be overwritten by remoteItem.
    /// If controllerVaultItem.ParentDirectory doesn't exist the creation will fail.
    /// <param name="remoteItem"></param> from where to download
    /// <param name="downloadMode"></param> the specified download mode
    /// <returns>Create download task definition</returns>
    public static Task CreateDownloadTaskDefinition(Uri controllerVaultItem, Uri remoteItem, DownloadMode downloadMode) {
      // Either URI missing yields null instead of a half-built task.
      if (null == controllerVaultItem || null == remoteItem) return null;
      var task = Task.GetInstrumentTask();

      // Both the name and the description are built from the remote URI, so two downloads of the
      // same source get the same name.
      task.RegistrationInfo.Name = string.Format(SchedulerResources.TaskName_Download, remoteItem);
      task.RegistrationInfo.Description = string.Format("{0} ->  {1} ", remoteItem, controllerVaultItem);

      task.Settings.ExpiresOnFailure = false;
      task.Settings.ExpiresOnSuccess = false;
      task.Settings.StartWhenAvailable = true;
      // The TimeSpan constructor takes days, hours, minutes and seconds, so the Default value is
      // read as minutes. The task neither expires on success nor on failure.
      task.Settings.RestartInterval = new TimeSpan(0, 0, Default.DownloadRestartInterval, 0);
      task.Settings.RestartCount = Default.RestartCountDownloadTasks;

      task.Definition.ClearObjectHandles();
      task.Definition.ClearTriggers();
      task.Definition.ClearActions();

      // The modes differ in which URI the handle holds. Url mode puts the local vault target on
      // the handle and the remote source on the action. BaseMethodFromEWorkflow puts the remote
      // source on the handle and gives the action both source and target. Any other mode adds no
      // handle or action, leaving only the trigger.
      switch (downloadMode) {
        case DownloadMode.Url:
          task.Definition.AddObjectHandle(new RedirectedItem() { Url = controllerVaultItem.ToString() });
          task.Definition.AddTaskAction(
            new Download {
              OriginalUrl = remoteItem.ToString()
            });
          break;
        case DownloadMode.BaseMethodFromEWorkflow:
          task.Definition.AddObjectHandle(new RedirectedItem() { Url = remoteItem.ToString() });
          task.Definition.AddTaskAction(
            new DownloadBaseMethodFromEWorkflow() {
              OriginalUrl = remoteItem.ToString(),
              TargetUrl = controllerVaultItem.ToString()
            });
          break;
      }

      // A manual trigger set Default.StartDownloadInSecondsDelay seconds ahead. StartWhenAvailable
      // set above covers a start time that passes while the scheduler cannot run the task.
      task.Definition.AddTaskTrigger(new Manually { Enabled = true, StartBoundry = DateTime.Now.AddSeconds(Default.StartDownloadInSecondsDelay) });

      return task;
    }

    /// <summary>
    /// Builds a task that synchronizes one vault item. Null input yields null; the item URI drives
    /// both the name and the handle.
    /// </summary>
    public static Task CreateSynchronizationTaskDefinition(Uri controllerVaultItem) {
      if (null == controllerVaultItem) return null;

      var task = Task.GetInstrumentTask();

      task.RegistrationInfo.Name = string.Format(SchedulerResources.TaskName_Sync, controllerVaultItem);
      task.RegistrationInfo.Description = string.Format(SchedulerResources.TaskName_Sync, controllerVaultItem);

      task.Settings.StartWhenAvailable = true;
      // The restart interval is read as minutes, as with downloads, and the retry count comes from
      // the sync defaults.
      task.Settings.RestartInterval = new TimeSpan(0, 0, Default.SyncRestartInterval, 0);
      task.Settings.RestartCount = Default.RestartCountSyncTasks;
      task.Settings.ExpiresOnFailure = false;
      task.Settings.ExpiresOnSuccess = false;

      task.Definition.ClearObjectHandles();
      task.Definition.ClearActions();
      task.Definition.ClearTriggers();

      task.Definition.AddTaskTrigger(new Manually() { Enabled = true, StartBoundry = DateTime.Now.AddSeconds(Default.StartSyncInSecondsDelay) });

      task.Definition.AddObjectHandle(
        new RedirectedItem {
          Url = controllerVaultItem.ToString()
        });

      // The action carries an empty OriginalUrl; the item to sync is identified only by the
      // handle's URL.
      task.Definition.AddTaskAction(
        new Synchronization {
          OriginalUrl = string.Empty
        });

      return task;
    }

    /// <summary>
    /// Creates a task to upload.
    /// </summary>
    /// <param name="controllerVaultItem"></param> the item to be uploaded into parent directory of remote item (originalUrl of <see cref="RedirectedItem"/>)
    /// If remote item already exists it will be overwritten by controllerVaultItem.
    /// If parent directory of remote item doesn't exist the creation will fail.
    public static Task CreateUploadTaskDefinition(Uri controllerVaultItem) {
      if (null == controllerVaultItem) return null;
      var task = Task.GetInstrumentTask();

      task.RegistrationInfo.Name = string.Format(SchedulerResources.TaskName_Upload, controllerVaultItem);
      task.RegistrationInfo.Description = string.Format(SchedulerResources.TaskName_Upload, controllerVaultItem);

      task.Settings.ExpiresOnFailure = false;
      task.Settings.ExpiresOnSuccess = false;
      // Upload retries use their own Default interval, read as minutes, and their own count.
      task.Settings.RestartInterval = new TimeSpan(0, 0, Default.UploadRestartInterval, 0);
      task.Settings.RestartCount = Default.RestartCountUploadTasks;

      task.Definition.ClearObjectHandles();
      task.Definition.ClearTriggers();
      task.Definition.ClearActions();

      task.Definition.AddObjectHandle(
        new RedirectedItem {
          Url = controllerVaultItem.ToString()
        });

      task.Definition.AddTaskAction(
        new Upload {
          OriginalUrl = null
        });

      // Unlike download and sync, StartWhenAvailable is not set here, so it keeps whatever
      // Task.GetInstrumentTask provides.
      task.Definition.AddTaskTrigger(new Manually() { Enabled = true, StartBoundry = DateTime.Now.AddSeconds(Default.StartUploadInSecondsDelay) });

      return task;
    }

    /// <summary>
    /// Builds a one-shot cleanup for a download and its redirected item. Both a URL and a non-empty
    /// download task identifier are required; otherwise null is returned.
    /// </summary>
    public static Task CreateRemoveDownloadAndItsItemTask(Uri redirectedItemUrl, string downloadTaskIdentifier) {
      if (null == redirectedItemUrl) return null;
      if (string.IsNullOrEmpty(downloadTaskIdentifier)) return null;
      var task = Task.GetInstrumentTask();

      task.RegistrationInfo.Name = string.Format(SchedulerResources.TaskName_CleanupDownload, redirectedItemUrl);
      task.RegistrationInfo.Description = string.Format(SchedulerResources.TaskDescription_CleanupDownload, redirectedItemUrl);

      // Expiring on both success and failure makes the cleanup run as a single attempt rather than
      // a standing task.
      task.Settings.ExpiresOnFailure = true;
      task.Settings.ExpiresOnSuccess = true;

      task.Definition.ClearObjectHandles();
      task.Definition.ClearTriggers();
      task.Definition.ClearActions();

      task.Definition.AddObjectHandle(
        new RedirectedItem {
          Url = redirectedItemUrl.ToString()
        });

      task.Definition.AddTaskAction(
        new CleanupDownload {
          DownloadTaskIdentifier = downloadTaskIdentifier
        });

      // The cleanup is scheduled three seconds from creation.
      task.Definition.AddTaskTrigger(new Manually() { Enabled = true, StartBoundry = DateTime.Now.AddSeconds(3) });

      return task;
    }

    /// <summary>
    /// Builds a sync task whose schedule comes from the parameters' interval. The name uses source
    /// URL and item type, and the description uses the parameters' string form.
    /// </summary>
    public static Task CreateCustomizedSynchronizationTask(CustomizedSyncParameters customizedSyncParameters) {
      if (null == customizedSyncParameters) return null;
      var task = Task.GetInstrumentTask();

      task.RegistrationInfo.Name = string.Format(SchedulerResources.TaskName_CustomizedSync, 
        customizedSyncParameters.SourceUrl, customizedSyncParameters.ItemTypeIdOfSource);
      task.RegistrationInfo.Description = string.Format("{0}", customizedSyncParameters);

      task.Settings.ExpiresOnFailure = false;
      task.Settings.ExpiresOnSuccess = false;
      task.Settings.StorePersistent = true;
      task.Settings.RestartCount = Default.RestartCountCustomSyncTasks;

      task.Definition.ClearObjectHandles();
      task.Definition.ClearTriggers();
      task.Definition.ClearActions();

      task.Definition.AddTaskAction(
        new CustomizedSynchronization {
          CustomizedSyncParameters = customizedSyncParameters
        });

      // Unlimited gives a manual trigger at StartDateTime, and Days gives a daily trigger; any
      // other interval type yields null.
      var taskTrigger = GetTaskTriggerOfCustomizedSyncParameters(customizedSyncParameters);
      task.Definition.AddTaskTrigger(taskTrigger);

      // A repeating trigger whose start already lies in the past also gets a manual trigger three
      // seconds ahead, so the first sync runs promptly. For example, a Days trigger starting
      // yesterday gets the extra trigger. An Unlimited one is already Manually, so it never does.
      if (null != taskTrigger 
        && taskTrigger.StartBoundry < DateTime.Now 
        && taskTrigger.TriggerType != TriggerType.Manually) {
        task.Definition.AddTaskTrigger(new Manually() { Enabled = true, StartBoundry = DateTime.Now.AddSeconds(3) });
      }

      return task;
    }

    /// <summary>
    /// Creates a task to delete files older than specified.
    /// </summary>
    public static Task CreateCleanupXVaultKeptRawDataTaskDefinition() {
      var task = Task.GetInstrumentTask();

      task.RegistrationInfo.Name = string.Format(CultureInfo.CurrentCulture, SchedulerResources.TaskName_CleanupCachedNetworkSequences);
      task.RegistrationInfo.Description = string.Format(CultureInfo.CurrentCulture, SchedulerResources.TaskDescription_CleanupCachedNetworkSequences);

      task.Settings.ExpiresOnFailure = false;
      task.Settings.ExpiresOnSuccess = false;
      task.Settings.RestartInterval = TimeSpan.Zero;
      task.Settings.RestartCount = 0;

      task.Definition.ClearObjectHandles();
      task.Definition.ClearTriggers();
      task.Definition.ClearActions();

      task.Definition.AddTaskAction(new CleanupKeptRawData());

      // The first run is five minutes after creation and the task repeats every day. The cast
      // assumes Daily exposes its schedule as ScheduleByDay.
      var taskTrigger = new Daily { Enabled = true, StartBoundry = DateTime.Now.AddMinutes(5) };
      ((ScheduleByDay)taskTrigger.ScheduleType).DaysInterval = 1;
      task.Definition.AddTaskTrigger(taskTrigger);

      return task;
    }

    /// <summary>
    /// Builds a one-shot cleanup of the X vaults that also removes empty folders and leftovers of
    /// remote sequences. It reuses the upload restart interval and count.
    /// </summary>
    public static Task CreateCleanupXVaultTaskDefinition() {
      var task = Task.GetInstrumentTask();

      task.RegistrationInfo.Name = string.Format(CultureInfo.CurrentCulture, SchedulerResources.TaskName_CleanupXVault);
      task.RegistrationInfo.Description = string.Format(CultureInfo.CurrentCulture, SchedulerResources.TaskName_CleanupXVaultDescription);
      
      task.Settings.ExpiresOnFailure = false;
      task.Settings.ExpiresOnSuccess = false;
      task.Settings.RestartInterval = new TimeSpan(0, 0, Default.UploadRestartInterval, 0);
      task.Settings.RestartCount = Default.RestartCountUploadTasks;

      task.Definition.ClearObjectHandles();
      task.Definition.ClearTriggers();
      task.Definition.ClearActions();

      task.Definition.AddTaskAction(
      new CleanupDataVaults {
      CleanupEmptyFolders = true,
      CleanupLeavingsOfRemoteSequences = true,
      CleanupXVaultsOnly = true
      });

      // Runs three seconds after creation, like the other manual cleanup tasks.
      task.Definition.AddTaskTrigger(new Manually() { Enabled = true, StartBoundry = DateTime.Now.AddSeconds(3) });

      return task;
    }

    /// <summary>
    /// Maps the interval type to a trigger that starts at StartDateTime. Days with Count 2 gives a
    /// Daily trigger with DaysInterval 2, meaning every second day.
    /// </summary>
    private static TaskTrigger GetTaskTriggerOfCustomizedSyncParameters(CustomizedSyncParameters customizedSyncParameters) {
      switch (customizedSyncParameters.Interval.Type) {
        case UserManagement.Data.TimeRangeType.Unlimited:
          return new Manually() { Enabled = true, StartBoundry = customizedSyncParameters.StartDateTime };

        case UserManagement.Data.TimeRangeType.Days:
          var taskTrigger = new Daily { Enabled = true, StartBoundry = customizedSyncParameters.StartDateTime };
          ((ScheduleByDay)taskTrigger.ScheduleType).DaysInterval = customizedSyncParameters.Interval.Count;
          return taskTrigger;

        default:
          // Unhandled interval types return null. CreateCustomizedSynchronizationTask checks for
          // null before adding the catch-up trigger.
          return null;
      }
    }
  }

}
