using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.ConsoleFramework
{
  /// <summary>
  /// Represents the object managing tasks performing batch operations on injection items.
  /// </summary>
  public class InjectionTaskMaster : IDisposable
  {
    /// <summary>
    /// Represents the current state of the task master's worker thread.
    /// </summary>
    private enum State
    {
      /// <summary>
      /// The master's worker thread is stopped.
      /// </summary>
      Stopped,

      /// <summary>
      /// The master's worker thread has started.
      /// </summary>
      Started,  

      /// <summary>
      /// The master's worker thread is processing tasks.
      /// </summary>
      Running,  

      /// <summary>
      /// The master's worker thread is blocked and waiting for new tasks to be assigned.    
      /// </summary>
      Waiting,  
    }

    /// <summary>
    /// Occurs when all active primary tasks have been completed.
    /// </summary>
    /// <remarks>
    /// The master will raise this event if all primary task items are depleted. This allows
    /// subscribers to start secondary tasks with lower priorities.
    /// </remarks>
    public event EventHandler PrimaryTasksCompleted
    {
      // Handlers live in the event manager, not a delegate field, so Dispose can drop them all in
      // one call before it stops the worker.
      add { m_PrimaryTasksCompletedManager.Add(value); }
      remove { m_PrimaryTasksCompletedManager.Remove(value); }
    }

    /// <summary>
    /// The default amount of time the master will wait for the next task request before it will terminate its worker thread.
    /// </summary>
    private static readonly TimeSpan s_DefaultWaitTime = TimeSpan.FromSeconds(30);


    /// <summary>
    /// Obtains the task master instance.
    /// </summary>
    public static InjectionTaskMaster Instance
    {
      // The instance is built on first access, and only once even if threads race, because Lazy
      // uses its default thread-safe mode. Terminate checks IsValueCreated so that shutting down
      // never builds one.
      get { return s_Instance.Value; }
    }

    /// <summary>
    /// Returns the global task master instance.
    /// </summary>
    private static readonly Lazy<InjectionTaskMaster> s_Instance = new Lazy<InjectionTaskMaster>(() => new InjectionTaskMaster());


    /// <summary>
    /// Gets or sets the current state of the worker thread.
    /// </summary>
    private State WorkerState
    {
      // All state reads and writes take the worker lock. Monitor locks are reentrant, so StartWork
      // can read and write the state while it already holds this lock.
      get
      {
        lock (m_WorkerLock)
        {
          return m_WorkerState;
        }
      }

      set
      {
        lock (m_WorkerLock)
        {
          m_WorkerState = value;
        }
      }
    }

    /// <summary>
    /// The handle to the termination event which is set when the master is being disposed.
    /// </summary>
    private readonly ManualResetEvent m_TerminateEvent = new ManualResetEvent(false);

    /// <summary>
    /// The injection task manager instance.
    /// </summary>
    private readonly InjectionTaskManager m_InjectionTaskManager = new ConsoleFramework.InjectionTaskManager();

    /// <summary>
    /// The sequence task manager instance.
    /// </summary>
    private readonly SequenceTaskManager m_SequenceTaskManager = new ConsoleFramework.SequenceTaskManager();

    /// <summary>
    /// The lock when controlling the states of worker objects.
    /// </summary>
    private readonly object m_WorkerLock = new object();

    /// <summary>
    /// The event manager for managing PrimaryTasksCompleted events.
    /// </summary>
    private readonly Mivotor.Common.Utilities.EventManager m_PrimaryTasksCompletedManager = new Mivotor.Common.Utilities.EventManager();

    /// <summary>
    /// The identifier of this master instance.
    /// </summary>
    private readonly string m_Id = Guid.NewGuid().ToString();

    /// <summary>
    /// The wroker thread.
    /// </summary>
    private Thread m_Worker;
    
    /// <summary>
    /// The thread resuming event which is set to continue processing tasks.
    /// </summary>
    private AutoResetEvent m_ResumeEvent;

    /// <summary>
    /// The current state of the worker thread.
    /// </summary>
    private State m_WorkerState;

    /// <summary>
    /// The flag indicating whether resources of the current object has been disposed.
    /// </summary>
    private bool m_Disposed;


    #region Public methods

    /// <summary>
    /// Adds a sequence task to the master.
    /// </summary>
    /// <param name="sequenceUri">The URI of a sequence to be associated with the task.</param>
    /// <param name="channel">The pressure limit level (<see cref="InjectionTask.PressureLimitLevel"/>) under which the task can be started.</param>
    /// <param name="workData">An arbitrary object to pass to the task.</param>
    /// <param name="createInjectionTask">The delegate to acquire items being operated on.</param>
    /// <param name="subscriber">The object subscribing for the task notifications.</param>
    public void AddSequenceTask(Uri sequenceUri, string channel, object workData, Action<IInjection, string, object, InjectionTaskSubscriber> createInjectionTask, InjectionTaskSubscriber subscriber)
    {
      if (sequenceUri == null)
      {
        throw new ArgumentNullException("sequence");
      }

      if (createInjectionTask == null)
      {
        throw new ArgumentNullException("createInjectionTask");
      }

      if (subscriber == null)
      {
        throw new ArgumentNullException("subscriber");
      }

      m_SequenceTaskManager.AddTask(sequenceUri, channel, workData, createInjectionTask, subscriber);
    }

    /// <summary>
    /// Removes specified tasks bound to the sequence object identified by the given URI, pressure limit level, and subscribers.
    /// </summary>
    /// <param name="sequenceUri">The URI of a sequence to be associated with tasks.</param>
    /// <param name="channel">The pressure limit level (<see cref="InjectionTask.PressureLimitLevel"/>) under which the task can be started.</param>
    /// <param name="subscribers">The enumeration of the objects subscribing for the task notifications.</param>
    public void RemoveSequenceTasks(Uri sequenceUri, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
    {
      if (sequenceUri == null)
      {
        throw new ArgumentNullException("sequence");
      }

      if (subscribers == null)
      {
        throw new ArgumentNullException("subscribers");
      }

      m_SequenceTaskManager.RemoveTasks(sequenceUri, channel, subscribers);
    }

    /// <summary>
    /// Inserts or promotes the injection task which will be bound to the injection object identified by the given URI, pressure limit level, and subscriber.
    /// </summary>
    /// <remarks>
    /// If there is an existing task bound to the same subscriber, then its priority will be increased to match new settings or set to the highest value, whichever is higher.
    /// </remarks>
    /// <param name="injectionUri">The URI of the injection to be associated with the task.</param>
    /// <param name="channel">The pressure limit level (<see cref="InjectionTask.PressureLimitLevel"/>) under which the task can be started.</param>
    /// <param name="workData">An arbitrary object to pass to the task.</param>
    /// <param name="workAction">The delegate that corresponds to a method to execute when the task is started.</param>
    /// <param name="subscriber">The object subscribing for the task notifications. No new tasks will be created for the same subscriber with the same filtering parameters.</param>
    public void AddInjectionTask(Uri injectionUri, string channel, object workData, Func<IInjection, InjectionTask, InjectionTaskResult> workAction, InjectionTaskSubscriber subscriber)
    {
      if (injectionUri == null)
      {
        throw new ArgumentNullException("injectionUri");
      }

      if (workAction == null)
      {
        throw new ArgumentNullException("workAction");
      }

      if (subscriber == null)
      {
        throw new ArgumentNullException("subscriber");
      }

      // Only injection tasks start the worker. Sequence tasks are handed to the sequence manager
      // and never call StartWork.
      m_InjectionTaskManager.AddOrPromote(injectionUri, channel, workData, workAction, subscriber);

      StartWork();
    }

    /// <summary>
    /// Removes specified tasks bound to the given injections, pressure limit level, and subscribers.
    /// </summary>
    /// <param name="injectionList">The enumeration of the injections to be associated with tasks.</param>
    /// <param name="channel">The pressure limit level (<see cref="InjectionTask.PressureLimitLevel"/>) under which the task can be started.</param>
    /// <param name="subscribers">The enumeration of the objects subscribing for the task notifications.</param>
    public void RemoveInjectionTasks(IEnumerable<IInjection> injectionList, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
    {
      if (injectionList == null)
      {
        throw new ArgumentNullException("injectionList");
      }

      // Select is lazy, so each Url is read only as the overload below walks the sequence.
      RemoveInjectionTasks(injectionList.Select(item => item.Url), channel, subscribers);
    }

    /// <summary>
    /// Removes specified tasks bound to the injections identified by the given URIs, pressure limit level, and subscribers.
    /// </summary>
    /// <param name="injectionUris">The enumeration of the injections to be associated with tasks.</param>
    /// <param name="channel">The pressure limit level (<see cref="InjectionTask.PressureLimitLevel"/>) under which the task can be started.</param>
    /// <param name="subscribers">The enumeration of the objects subscribing for the task notifications.</param>
    public void RemoveInjectionTasks(IEnumerable<Uri> injectionUris, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
    {
      if (injectionUris == null)
      {
        throw new ArgumentNullException("injectionUris");
      }

      if (subscribers == null)
      {
        throw new ArgumentNullException("subscribers");
      }

      foreach (var injectionUri in injectionUris)
      {
        m_InjectionTaskManager.RemoveTasks(injectionUri, channel, subscribers);
      }
    }

    /// <summary>
    /// Removes specified tasks bound to the injections identified by the given URIs, pressure limit level, work delegate and subscribers.
    /// </summary>
    /// <param name="injectionUris">The enumeration of the injections to be associated with tasks.</param>
    /// <param name="channel">The pressure limit level (<see cref="InjectionTask.PressureLimitLevel"/>) under which the task can be started.</param>
    /// <param name="workAction">The delegate that corresponds to a method to execute when the task is started.</param>
    /// <param name="subscribers">The enumeration of the objects subscribing for the task notifications.</param>
    public void RemoveInjectionTasks(IEnumerable<Uri> injectionUris, string channel, Func<IInjection, InjectionTask, InjectionTaskResult> workAction, IEnumerable<InjectionTaskSubscriber> subscribers)
    {
      if (injectionUris == null)
      {
        throw new ArgumentNullException("injectionUris");
      }

      if (subscribers == null)
      {
        throw new ArgumentNullException("subscribers");
      }

      foreach (var injectionUri in injectionUris)
      {
        m_InjectionTaskManager.RemoveTasks(injectionUri, channel, workAction, subscribers);
      }
    }

    /// <summary>
    /// Demotes the bound tasks depending on their subscribers. Tasks bound to other subscribers will be removed.
    /// </summary>
    /// <param name="injectionList">The enumeration of the injections to demote.</param>
    /// <param name="channel">The pressure limit level (<see cref="InjectionTask.PressureLimitLevel"/>) under which the task can be demoted.</param>
    /// <param name="subscribers">The enumeration of the objects subscribing for the task notifications. They will remain the only subscribers to the demoted tasks.</param>
    public void DemoteInjectionTasks(IEnumerable<IInjection> injectionList, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
    {
      if (injectionList == null)
      {
        throw new ArgumentNullException("injectionList");
      }

      DemoteInjectionTasks(injectionList.Select(item => item.Url), channel, subscribers);
    }

    /// <summary>
    /// Demotes the bound tasks depending on their subscribers. Tasks bound to other subscribers will be removed.
    /// </summary>
    /// <param name="injectionUris">The enumeration of the injections to demote.</param>
    /// <param name="channel">The pressure limit level (<see cref="InjectionTask.PressureLimitLevel"/>) under which the task can be demoted.</param>
    /// <param name="subscribers">The enumeration of the objects subscribing for the task notifications. They will remain the only subscribers to the demoted tasks.</param>
    public void DemoteInjectionTasks(IEnumerable<Uri> injectionUris, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
    {
      if (injectionUris == null)
      {
        throw new ArgumentNullException("injectionUris");
      }

      if (subscribers == null)
      {
        throw new ArgumentNullException("subscribers");
      }

      foreach (var injectionUri in injectionUris)
      {
        m_InjectionTaskManager.Demote(injectionUri, channel, subscribers);
      }
    }

    /// <summary>
    /// Gets up-to-date set of bound tasks belonging to the given sequence.
    /// </summary>
    /// <param name="sequence">The sequence to look up.</param>
    /// <returns>The list of tasks bound to the given sequence.</returns>
    public IList<InjectionTask> GetTasks(ISequence sequence)
    {
      if (sequence == null)
      {
        throw new ArgumentNullException("sequence");
      }

      return m_InjectionTaskManager.GetTasks(sequence);
    }

    /// <summary>
    /// Gets up-to-date set of bound tasks belonging to the given injections.
    /// </summary>
    /// <param name="injections">The enumeration of injections to look up.</param>
    /// <returns>The list of tasks bound to the given injections.</returns>
    public IList<InjectionTask> GetTasks(IEnumerable<IInjection> injections)
    {
      if (injections == null)
      {
        throw new ArgumentNullException("injections");
      }

      return GetTasks(injections.Select(item => item.Url));
    }

    /// <summary>
    /// Gets up-to-date set of bound tasks belonging to the given injections.
    /// </summary>
    /// <param name="injectionUris">The enumeration of injection URIs to look up.</param>
    /// <returns>The list of tasks bound to the given injections.</returns>
    public IList<InjectionTask> GetTasks(IEnumerable<Uri> injectionUris)
    {
      if (injectionUris == null)
      {
        throw new ArgumentNullException("injectionUris");
      }

      return m_InjectionTaskManager.GetTasks(injectionUris);
    }

    /// <summary>
    /// Terminates all background activities performed by the task master.
    /// </summary>
    public static void Terminate()
    {
      // Without this check, calling Terminate before any use would create an instance just to
      // dispose it.
      if (s_Instance.IsValueCreated)
      {
        s_Instance.Value.Dispose();
      }
    }

    #endregion Public methods

    #region Internal methods

    /// <summary>
    /// Determines whether the specified instances are considered equal.
    /// </summary>
    /// <param name="x">An instance to compare.</param>
    /// <param name="y">Another instance to compare.</param>
    /// <returns><c>True</c> if the instances are considered the same, <c>False</c> otherwise.</returns>
    internal static bool AreEqual(object x, object y)
    {
      // This also returns true when both are null.
      if (ReferenceEquals(x, y))
      {
        return true;
      }

      // A null x with a non-null y gives false without calling Equals.
      return x != null && x.Equals(y);
    }

    /// <summary>
    /// Creates the cache to hold instances of data items accessed during data processing.
    /// </summary>
    /// <remarks>
    /// The acquired sequence and injection items will be supplied with data files and rebound to the data to save memory.
    /// </remarks>
    /// <returns>A newly created <see cref="ItemCache"/> object.</returns>
    internal static ItemCache CreateBackgroundItemCache()
    {
      var itemCache = new ItemCache();

      foreach (var itemTypeSetting in itemCache.TypeSettings)
      {
        // Every item type gets an initial life time of 1 and a minimum of one cached item. This
        // keeps few items alive between background tasks.
        itemTypeSetting.Value.InitialLifeTime = 1;
        itemTypeSetting.Value.MinimumCachedItemCount = 1;
      }

      return itemCache;
    }

    #endregion Internal methods

    #region Private methods

    /// <summary>
    /// Signals the worker thread to begin processing.
    /// </summary>
    private void StartWork()
    {
      lock (m_WorkerLock)
      {
        // In Started nothing is signalled, because the worker has not begun pulling task lists yet.
        // In Running the resume event is set so that a task added after the last list is not missed.
        switch (WorkerState)
        {
          case State.Stopped:
            {
              // The resume event must exist before the thread starts, because RunTasks puts it
              // into its wait-handle array on entry.
              m_ResumeEvent = new AutoResetEvent(false);

              // NOTE: It is necessary to use .Net threads rather than C1 worker threads to prevent early
              //       disposal of the Data items processed independently (not part of the sequence).
              //       This was especially true when the sequence was loaded off the Data tree.
              m_Worker = new Thread(RunTasks);
              m_Worker.Name = "InjectionWorkerThread_" + m_Id;
              // A background thread does not keep the process alive when the application exits.
              m_Worker.IsBackground = true;
              m_Worker.Priority = ThreadPriority.Normal;
              m_Worker.Start();

              // The worker's state setter needs this same lock. So the worker cannot write Running
              // until this method returns, and Started never overwrites Running.
              WorkerState = State.Started;
            }
            break;

          case State.Running:
          case State.Waiting:
            {
              // The AutoResetEvent releases the waiting worker once. WaitAny returns 0 and the
              // outer loop runs another pass.
              m_ResumeEvent.Set();
            }
            break;
        }
      }
    }

    /// <summary>
    /// Signals the worker thread to stop processing.
    /// </summary>
    private void StopWork()
    {
      // The worker's finally calls this on exit. The next AddInjectionTask then sees Stopped and
      // creates a new thread and a new resume event.
      lock (m_WorkerLock)
      {
        var resumeRequested = false;
        if (m_ResumeEvent != null)
        {
          resumeRequested = m_ResumeEvent.WaitOne(0);
          m_ResumeEvent.Dispose();
          m_ResumeEvent = null;
        }

        m_Worker = null;

        WorkerState = State.Stopped;

        if (resumeRequested && !m_TerminateEvent.WaitOne(0))
        {
          StartWork();
        }
      }
    }

    /// <summary>
    /// Processes all tasks submitted.
    /// </summary>
    private void RunTasks()
    {
      ItemCache localCache = null;
      RawFileOperationScope operationScope = null;

      try
      {
        // The order matters: index 0 is resume and index 1 is terminate. The loop condition below
        // continues only on index 0.
        var waitHandles = new WaitHandle[] { m_ResumeEvent, m_TerminateEvent };

        do
        {
          WorkerState = State.Running;

          IEnumerable<IDataItem> itemTree = null;
          // This snapshot is compared in the finally block to detect when primary groups drop from
          // exactly one to none.
          int primaryGroupCount = m_InjectionTaskManager.PrimaryGroupCount;
          Uri currentSequenceUri = null;

          List<InjectionTask> taskList;
          // Termination is polled with a zero timeout before each list, so disposal stops the loop
          // without waiting.
          while (!m_TerminateEvent.WaitOne(0) && m_InjectionTaskManager.TryExtractTaskList(out taskList))
          {
            try
            {
              // The cache and the raw-file scope are created on the first list only. They stay
              // alive across waits until the thread exits.
              localCache = EnsureItemCacheCreated(localCache);
              operationScope = EnsureRawFileScopeCreated(operationScope);

              // An empty list gives a null URI, which fails validation. Its tasks are skipped
              // without any report.
              var injectionUri = taskList.Count > 0 ? taskList[0].InjectionUri : null;
              if (!IsValidDataUri(injectionUri))
              {
                // The finally block still runs on continue, so skipped lists also count toward the
                // primary-completion check.
                continue;
              }

              var sequenceUri = injectionUri.ParentUri();
              // The sequence is reloaded only when the parent changes between consecutive lists.
              // currentSequenceUri resets on every outer pass, so the first list after a wait
              // always reloads.
              if (sequenceUri != currentSequenceUri)
              {
                currentSequenceUri = sequenceUri;

                // Workaround to ensure sequence has up-to-date status changes for tasks that
                // were started outside of the current application instance.
                EnsureCurrentSequenceLoaded(currentSequenceUri);
              }

              IInjection injection;
              // A failed lookup and a null injection both report InjectionMissing to every task in
              // the list.
              if (InjectionTaskManager.TryGetDataItem(injectionUri, out injection) && injection != null)
              {
                // The whole containing list is checked for outside changes only when it differs
                // from the previous injection's list. Otherwise only this injection and its
                // related items are checked.
                if (!ReferenceEquals(itemTree, injection.ContainingList))
                {
                  itemTree = injection.ContainingList;

                  // Check for external modifications
                  EnsureCurrentDataLoaded(injection, itemTree);
                }
                else
                {
                  // Check for external modifications
                  EnsureCurrentDataLoaded(injection);
                }

                // All tasks in the list share one injection instance. If a work action throws, the
                // catch below reports Failed to every task in the list.
                foreach (var task in taskList)
                {
                  // Perform the task and report result
                  var result = task.WorkAction(injection, task);

                  // Report completion to task subscriber
                  task.ReportCompletion(result);

                  // Termination is also checked after each task, so the remaining tasks in this
                  // list are not run.
                  if (m_TerminateEvent.WaitOne(0))
                  {
                    break;
                  }
                }
              }
              else
              {
                // Report the injection is missing
                var result = new InjectionTaskResult(InjectionTaskStatus.InjectionMissing);
                ReportCompletion(taskList, result);
              }
            }
            catch (Exception exception)
            {
              // Report that something went wrong
              var result = new InjectionTaskResult(InjectionTaskStatus.Failed, exception);
              ReportCompletion(taskList, result);
            }
            finally
            {
              // The event is raised only when the count goes from exactly 1 to 0 across one list.
              // For example, 1 then 0 raises it, but 3 then 0 does not.
              if (primaryGroupCount == 1 && m_InjectionTaskManager.PrimaryGroupCount == 0)
              {
                // Notify that all primary tasks have been completed.
                m_PrimaryTasksCompletedManager.RaiseEvent(this);
              }

              // The count is sampled again after each list, so the next comparison also sees
              // groups added in the meantime.
              primaryGroupCount = m_InjectionTaskManager.PrimaryGroupCount;
            }
          }

          // Flush all remaining changes of the item cache before it gets released
          ItemCache.Flush();

          // Waiting must be set before WaitAny, because StartWork signals the resume event only in
          // the Running and Waiting states. The loop ends on termination or after 30 seconds with no
          // resume signal.
          WorkerState = State.Waiting;
        }
        while (WaitHandle.WaitAny(waitHandles, s_DefaultWaitTime) == 0);
      }
      catch
      {
      }
      finally
      {
        // Resources are released on the worker thread that created them.
        if (operationScope != null)
        {
          operationScope.Dispose();
        }
        
        if (localCache != null)
        {
          localCache.Dispose();
          // ItemCache.Current is cleared only if this thread installed its own cache.
          ItemCache.Current = null;
        }
        
        // StopWork runs last, so Stopped is written only after cleanup. A later add then starts a
        // new thread.
        StopWork();
      }
    }

    /// <summary>
    /// Determines whether the given URI is a valid data reference.
    /// </summary>
    /// <param name="dataUri">The URI to examine.</param>
    /// <returns><c>True</c> if URI is a valid data reference, <c>False</c> otherwise.</returns>
    private static bool IsValidDataUri(Uri dataUri)
    {
      // The scheme compare ignores case, so CHROM and chrom are both accepted. A host is also
      // required.
      return dataUri != null && string.Equals(dataUri.Scheme, "chrom", StringComparison.OrdinalIgnoreCase)
                             && !string.IsNullOrEmpty(dataUri.Host) && dataUri.Segments.Length > 0;
    }

    /// <summary>
    /// Reports the completion of a list of tasks which were postponed due to unrecoverable exception.
    /// </summary>
    /// <param name="taskList">The enumeration of tasks to report completion for.</param>
    /// <param name="result">The work result.</param>
    private static void ReportCompletion(IEnumerable<InjectionTask> taskList, InjectionTaskResult result)
    {
      foreach (var task in taskList)
      {
        task.ReportCompletion(result);
      }
    }

    /// <summary>
    /// Makes a workaround to ensure the acquired injection and its related processing method and data are up-to-date.
    /// </summary>
    /// <remarks>
    /// A workaround needed for <see cref="ChangeManager"/> when there are no event handlers subscribed to injection
    /// change notifications. Otherwise <see cref="ItemCache"/> is continued to be refreshed on periodic basis.
    /// </remarks>
    /// <param name="injection">The acquired injection item to check for updates.</param>
    /// <param name="dependentItems">The enumeration of items that should be processed and accessed alongside.</param>
    private static void EnsureCurrentDataLoaded(IInjection injection, IEnumerable<IDataItem> dependentItems = null)
    {
      // Any failure while checking or reloading is ignored, and the task then runs against the
      // data as already loaded.
      try
      {
        // The dependent items are copied into a new list, so the adds below do not touch the
        // caller's sequence.
        var collectionToCheck = dependentItems != null ? dependentItems.ToList() : new List<IDataItem>();

        collectionToCheck.Add(injection);
        collectionToCheck.AddRange(injection.Children);

        // Locate and add all child items that differ as well
        var procMethod = injection.ProcessingMethod;
        if (procMethod != null)
        {
          collectionToCheck.Add(procMethod);
        }

        var instMethod = injection.InstrumentMethod;
        if (instMethod != null)
        {
          collectionToCheck.Add(instMethod);
        }

        // Check whether any of them have changed
        foreach (var item in collectionToCheck.Distinct().HaveChangedExternally())
        {
          // Distinct above ensures that an item present both in the containing list and as the
          // injection is reloaded only once.
          item.Reload(); 
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Ensures <see cref="RawFileOperationScope"/> has been created for the current thread.
    /// </summary>
    /// <remarks>
    /// Different raw files cause <see cref="InstrumentAccessException"/> after a short period of time when changes are left unsaved.
    /// </remarks>
    /// <param name="rawFileScope">The collection of currently alive raw file scopes.</param>
    private static RawFileOperationScope EnsureRawFileScopeCreated(RawFileOperationScope rawFileScope)
    {
      // A scope is created once per worker thread lifetime and disposed in the finally block of
      // RunTasks.
      if (rawFileScope == null)
      {
        rawFileScope = new RawFileOperationScope();
      }

      return rawFileScope;
    }

    /// <summary>
    /// Ensures <see cref="ItemCache"/> has been created for the current thread.
    /// </summary>
    /// <param name="cache">The background item cache.</param>
    private static ItemCache EnsureItemCacheCreated(ItemCache cache)
    {
      if (cache == null)
      {
        // The cache is installed as ItemCache.Current, and RunTasks clears it again when it
        // disposes the cache.
        cache = CreateBackgroundItemCache();
        ItemCache.Current = cache;
      }

      return cache;
    }

    /// <summary>
    /// Synchronize the given sequence with a valid piece of data and evaluate formulas and post-run plots, if any.
    /// </summary>
    /// <param name="sequenceUri">The URI of the sequence to load the data for.</param>
    private void EnsureCurrentSequenceLoaded(Uri sequenceUri)
    {
      // Failures here are ignored, so a sequence that cannot be reloaded does not stop the task
      // list.
      try
      {
        if (sequenceUri != null)
        {
          // The sequence is reloaded only when its parent item is already in the cache. A parent
          // that is not cached skips both reloads.
          var displayListUri = sequenceUri.ParentUri();
          if (displayListUri != null)
          {
            IDataItem itemObject;

            // Verify whether the sequence has been displayed
            if (ItemCache.TryGetItem(displayListUri, out itemObject))
            {
              // Update the display, if anything has changed recently.
              if (itemObject.HasChangedExternally())
              {
                itemObject.Reload();
              }

              // Only subscribe to updates if the sequence has been loaded
              IDataItem sequenceObject;
              if (ItemCache.TryGetItem(sequenceUri, out sequenceObject))
              {
                if (sequenceObject.HasChangedExternally())
                {
                  sequenceObject.Reload();
                }
              }
            }
          }
        }
      }
      catch
      {
      }
    }

    #endregion Private methods

    #region IDisposable implementation

    /// <summary>
    /// Gets a value indicating whether resources of the current object have been disposed.
    /// </summary>
    protected bool Disposed
    {
      get
      {
        lock (this)
        {
          return m_Disposed;
        }
      }
    }

    /// <summary>
    /// Releases all resources used by the current object.
    /// </summary>
    public void Dispose()
    {
      // The flag is set only after Dispose(true) returns. Under the lock, a second call does
      // nothing.
      lock (this)
      {
        if (!m_Disposed)
        {
          Dispose(true);
          m_Disposed = true;
          GC.SuppressFinalize(this);
        }
      }
    }

    /// <summary>
    /// Releases resources used by the current object.
    /// </summary>
    /// <param name="disposing"><c>True</c> to release managed resources as well, <c>False</c> otherwise.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Handlers are removed before the worker is told to stop.
        m_PrimaryTasksCompletedManager.RemoveAll();

        // This makes WaitAny return 1 and the zero-timeout polls in RunTasks return true.
        m_TerminateEvent.Set();

        if (m_Worker != null)
        {
          // The worker gets up to 5 seconds to finish its current task before it is aborted.
          m_Worker.Join(TimeSpan.FromSeconds(5));

          if (m_Worker != null && m_Worker.IsAlive)
          {
            m_Worker.Abort();
          }
        }

        // The terminate event is disposed only after the join or abort above.
        m_TerminateEvent.Dispose();
      }
    }

    /// <summary>
    /// Finalizes the current object.
    /// </summary>
    ~InjectionTaskMaster()
    {
      // The finalizer passes false, so no managed resource is touched from it.
      Dispose(false);
    }

    /// <summary>
    /// Throws an exception if the current object has been disposed.
    /// </summary>
    protected void CheckDisposed()
    {
      if (Disposed)
      {
        throw new ObjectDisposedException(ToString());
      }
    }

    #endregion IDisposable implementation
  }
}
