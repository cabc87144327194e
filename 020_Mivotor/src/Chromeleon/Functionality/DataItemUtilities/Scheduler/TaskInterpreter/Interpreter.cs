/*
 * Runs one scheduler task as a state machine. The current Status object does the work in Transform
 * and moves to a successor through ChangeStatus, which moves the event subscriptions and
 * transforms the new status at once. Events raised by whichever status is current are re-raised
 * through the interpreter's own ReconstructionInfoChanged and CleanupOtherTaskCommand events, with
 * the interpreter as sender. The interpreter also owns a per-task ItemCache, publishes it as
 * ItemCache.Current, and tears it down on renewal or disposal.
 */
using System;
using System.Threading;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter
{
    /// <summary>
    ///     The interpreter is an implementation following the state machine pattern <see cref="http://en.wikipedia.org/wiki/State_pattern" />
    ///     but to have a new type name I went with the terminology of a implementation of the <see cref="Interpreter"/> pattern <see cref="http://en.wikipedia.org/wiki/Interpreter_pattern" />.
    /// </summary>
    public class Interpreter : IInterpreterMachine, IStateMachine, ISchedulerTaskInterpreter, IDisposable, ITaskCacheHolder
    {
        #region Instance Fields
        private readonly string m_InstanceId;
        /// <summary>
        /// Set only by Cancel, so IsCanceledByUser tells a user cancel apart from a StopAndClose,
        /// which stops the same way.
        /// </summary>
        private bool m_IsCancelByUser;
        #endregion
        #region Instance Constructors (incl. Factories)
        public Interpreter(Task task, TaskInstanceInfo itemInstanceInfo)
        {
            m_InstanceId = Guid.NewGuid().ToString();
            m_IsCancelByUser = false;

            TaskDefinition = task;
            RunningTaskStatus = itemInstanceInfo;
            // The machine always starts in Initialized; nothing runs until Start calls Transform.
            Status = new Initialized(this);
        }
        #endregion
        #region Instance Properties
        public ITaskInterpreterStatus Status { get; private set; }
        #endregion
        #region Explicit ISchedulerTaskInterpreterEventExposure Members
        public event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;
        #endregion
        #region Explicit IInterpreterMachine Members
        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;
        public Task TaskDefinition { get; protected set; }
        public TaskInstanceInfo RunningTaskStatus { get; set; }
        public IDataVaultUnavailabilityDataCache DataVaultUnavailabilityCache { get; set; }
        /// <summary>
        /// The main scheduler injects the actual chclient or ccengine communication access.
        /// </summary>
        public IChromeleonLegacyAccess ChromeleonLegacyAccess { get; set; }
        public bool IsCanceledByUser { get { return m_IsCancelByUser; } }
        #endregion
        #region Explicit ISchedulerTaskInterpreter Members
        public void Start()
        {
            // Subscriptions are made before Transform so that events raised during the first
            // transform reach the interpreter's listeners.
            Status.ReconstructionInfoChanged += StatusReconstructionInfoChanged;

            Status.CleanupOtherTaskCommand += StatusCleanupOtherTaskCommand;
            Status.Transform();
            // Status may already be a later state here, because ChangeStatus replaces it during
            // Transform; these removals therefore target the final status, and earlier statuses
            // were already detached by ChangeStatus.
            Status.CleanupOtherTaskCommand -= StatusCleanupOtherTaskCommand;

            Status.ReconstructionInfoChanged -= StatusReconstructionInfoChanged;
        }

        public void StopAndClose()
        {
            Status.Stop();
        }

        /// <summary>
        /// The flag is set before Stop so that code reacting to the stop can already read
        /// IsCanceledByUser as true.
        /// </summary>
        public void Cancel()
        {
            m_IsCancelByUser = true;
            Status.Stop();
        }
        #endregion
        #region Explicit IStateMachine Members
        /// <summary>
        /// Detaches from the old status first so that it can no longer forward events. It then
        /// attaches to the new status before transforming it. Because Transform runs before this
        /// method returns, a transition made from inside a Transform nests on the same call stack.
        /// </summary>
        public void ChangeStatus(ITaskInterpreterStatus newStatus)
        {
            Status.ReconstructionInfoChanged -= StatusReconstructionInfoChanged;
            Status.CleanupOtherTaskCommand -= StatusCleanupOtherTaskCommand;

            // The new status is bound to this machine before it becomes current, so its Transform
            // can call back into ChangeStatus.
            newStatus.Machine = this;
            Status = newStatus;

            Status.ReconstructionInfoChanged += StatusReconstructionInfoChanged;

            Status.CleanupOtherTaskCommand += StatusCleanupOtherTaskCommand;
            Status.Transform();
            
        }
        #endregion
        #region Explicit ITaskCache Members
        public void UseCorrespondingTaskItemCache()
        {
            // A cache is created only when none exists, so repeated calls reuse the same instance.
            if (TaskCache == null)
            {
                TaskCache = new ItemCache();
                // Chromeleon 7
                ItemCache.Current = TaskCache;

                var taskDefinition = TaskDefinition;
                // These flags are set on the ItemCache type, not on the new instance.
                ItemCache.IsUnitTest = taskDefinition.NeedsUnitTestDataSource;
                ItemCache.IsScheduler = true;

                TaskInterpreterLogHelper.LogInfo("Created new task item cache.");
            }
        }

        public ItemCache TaskCache { get; set; }

        /// <summary>
        /// Tears down the current cache, if any, and always ends by creating a fresh one through
        /// UseCorrespondingTaskItemCache.
        /// </summary>
        public void RenewTaskItemCache()
        {
            if (TaskCache != null)
            {
                try
                {
                    try
                    {
                        TaskCache.Dispose();
                        TaskInterpreterLogHelper.LogInfo("Disposed old task item cache.");
                    }
                    catch (Exception ex)
                    {
                        // A failing Dispose is logged and swallowed, so the renewal still goes
                        // ahead.
                        TaskInterpreterLogHelper.LogError(ex);
                    }
                }
                finally
                {
                    // Runs even if Dispose threw, so the old cache is never left as the task cache
                    // or as ItemCache.Current.
                    TaskCache = null;
                    // Chromeleon 7
                    ItemCache.Current = null;

                    TriggerGarbageCollection();
                }
            }
            UseCorrespondingTaskItemCache();
        }

        private static void TriggerGarbageCollection()
        {
            // Forces a full collection and waits for finalizers to finish, then pauses for 50 ms
            // before a new cache is created.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // This is not meant as an optimization. 
            // We just don't want to start a task while the task instance is still not "faded out".
            Thread.Sleep(50);
        }
       
        #endregion

        #region Event Invocation
        private void StatusReconstructionInfoChanged(
            object sender,
            SchedulerTaskInterpreterEventArgs schedulerTaskInterpreterEventArgs)
        {
            // Bubble up to Scheduler/Remoting layer
            InvokeReconstructionInfoChanged(schedulerTaskInterpreterEventArgs);
        }

        private void StatusCleanupOtherTaskCommand(
            object sender,
            SchedulerTaskInterpreterEventArgs schedulerTaskInterpreterEventArgs)
        {
            // Bubble up to Scheduler/Remoting layer
            InvokeCleanupOtherTaskCommand(schedulerTaskInterpreterEventArgs);
        }

        private void InvokeReconstructionInfoChanged(SchedulerTaskInterpreterEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value,
            // even if a handler is removed in between.
            var eventHandler = ReconstructionInfoChanged;
            if (eventHandler != null)
                eventHandler(this, e);
        }

        private void InvokeCleanupOtherTaskCommand(SchedulerTaskInterpreterEventArgs e)
        {
            var eventHandler = CleanupOtherTaskCommand;
            if (eventHandler != null)
                eventHandler(this, e);
        }


        #endregion
        #region IDispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Interpreter()
        {
            Dispose(false);
        }

        // The bulk of the clean-up code is implemented in Dispose(bool)
        private void Dispose(bool disposing)
        {
            // On the finalizer path nothing is released; cleanup runs only when Dispose() is
            // called explicitly.
            if (!disposing)
                return;

            if (TaskCache != null)
            {
                TaskCache.Dispose();
                TaskCache = null;
            }
            if (ChromeleonLegacyAccess != null)
            {
                // Releases the legacy access for the calling thread, so the effect depends on
                // which thread disposes the interpreter.
                ChromeleonLegacyAccess.Release(Thread.CurrentThread);
            }
            // Cleared even when there was no task cache, so no cache stays published as
            // ItemCache.Current after disposal.
            ItemCache.Current = null;

        }
        #endregion
    }
}
