using System;
using System.Threading;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Task = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Represents the state of a runnning task
    /// </summary>
    internal class RunningTask : IDisposable
    {
        #region Private fields

        /// <summary>
        /// stores the unique identifier, only needed for debug purpose
        /// </summary>
        private readonly string m_Identifier;
        /// <summary>
        /// Only the public constructor sets these four services; the private parameterless
        /// constructor passes null for all of them.
        /// </summary>
        private readonly IAuditTrailLogger m_AuditTrail;
        private readonly IDataVaultUnavailabilityDataCache m_DataVaultUnavailabilityDataCache;
        /// <summary>
        /// Signalled while the task may be removed; reset once the task reaches Failed or Finished,
        /// and set again in Dispose.
        /// </summary>
        private readonly ManualResetEvent m_BlockRemovingInstance;
        private readonly ISchedulerEngineTime m_EngineTime;
        /// <summary>
        /// Only assigned false in the constructor, so the slot-freeing branches below never
        /// suppress events in this class.
        /// </summary>
        private readonly bool m_IsStoppingToFreeInstanceSlot;
        private readonly IChromeleonLegacyAccess m_ChromeleonLegacyAccess;

        #endregion Private fields

        #region Events

        /// <summary>
        /// Occurs when [status changed].
        /// </summary>
        public event EventHandler<RunningTaskStatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Occurs when reconstruction info changed.
        /// </summary>
        public event EventHandler<ReconstructionInfoChangedEventArgs<Task, TaskInstanceInfo>> ReconstructionInfoChanged;

        /// <summary>
        /// Occurs when [cleanup other task command].
        /// </summary>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        #endregion Events

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RunningTask"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="itemInstanceInfo">Instacne ifo.</param>
        /// <param name="engineAuditTrail">The engine audit trail.</param>
        /// <param name="dataVaultUnavailabilityDataCache">The collector.</param>
        /// <param name="engineTime">The engine time.</param>
        /// <param name="chromeleonLegacyAccess">Access to legacy Chromeleon methods.</param>
        internal RunningTask(Task item, TaskInstanceInfo itemInstanceInfo, IAuditTrailLogger engineAuditTrail, IDataVaultUnavailabilityDataCache dataVaultUnavailabilityDataCache, ISchedulerEngineTime engineTime, IChromeleonLegacyAccess chromeleonLegacyAccess)
            : this(new RunningTaskCreated(item, itemInstanceInfo))
        {
            m_AuditTrail = engineAuditTrail;
            m_DataVaultUnavailabilityDataCache = dataVaultUnavailabilityDataCache;
            m_EngineTime = engineTime;
            m_ChromeleonLegacyAccess = chromeleonLegacyAccess;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RunningTask"/> class.
        /// </summary>
        /// <param name="runningTaskStatus">The running task status.</param>
        private RunningTask(IRunningTaskStatus runningTaskStatus)
        {
            m_Identifier = Guid.NewGuid().ToString();
            m_IsStoppingToFreeInstanceSlot = false;
            // Starts signalled, so CanBeRemoved does not block for a task that never finished.
            m_BlockRemovingInstance = new ManualResetEvent(true);
            Status = runningTaskStatus;

            // Machine must be set before subscribing, because the status logs and reads flags
            // through it.
            Status.Machine = this;

            Status.ReconstructionInfoChanged += StatusReconstructionInfoChanged;
            Status.CleanupOtherTaskCommand += StatusCleanupOtherTaskCommand;
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="RunningTask" /> class from being created.
        /// </summary>
        private RunningTask()
            : this(null, null, null, null, null, null)
        {
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the Running Task Status.
        /// </summary>
        /// <value>The status.</value>
        public IRunningTaskStatus Status { get; private set; }

        /// <summary>
        /// Gets the engine time.
        /// </summary>
        /// <value>The engine time.</value>
        public ISchedulerEngineTime EngineTime
        {
            get { return m_EngineTime; }
        }

        /// <summary>
        /// Gets the data vault unavailability data cache.
        /// </summary>
        /// <value>The data vault unavailability data cache.</value>
        public IDataVaultUnavailabilityDataCache DataVaultUnavailabilityDataCache
        {
            get { return m_DataVaultUnavailabilityDataCache; }
        }

        /// <summary>
        /// Gets the chromeleon legacy access.
        /// </summary>
        /// <value>The chromeleon legacy access.</value>
        public IChromeleonLegacyAccess ChromeleonLegacyAccess
        {
            get { return m_ChromeleonLegacyAccess; }
        }

        /// <summary>
        /// Gets the instance identifier. Only needed for debug purpose.
        /// </summary>
        /// <value>The instance identifier.</value>
        public string InstanceIdentifier
        {
            get { return m_Identifier; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is stopping to free instance slot.
        /// </summary>
        /// <value><c>true</c> if this instance is stopping to free instance slot; otherwise, <c>false</c>.</value>
        public bool IsStoppingToFreeInstanceSlot
        {
            get { return m_IsStoppingToFreeInstanceSlot; }
        }

        /// <summary>
        /// Gets  a value indicating whether this instance can be removed.
        /// </summary>
        /// <value><c>true</c> if this instance can be removed; otherwise, <c>false</c>.</value>
        public bool CanBeRemoved
        {
            get
            {
                // Note: the creation of the RunningTask is done in the activity thread
                // after creation of RunningTask the thread waits until the execution thread value available
                // so only after starting of the execution thread the StatusInfo is available
                if (Status.ItemInstanceInfo == null || Status == null)
                {
                    // Without instance info there is nothing to wait for, and the task is reported
                    // removable at once.
                    return true;
                }

                if (Status.ItemInstanceInfo.Status != TaskStatus.Failed &&
                    Status.ItemInstanceInfo.Status != TaskStatus.Finished &&
                    Status.ItemInstanceInfo.Status != TaskStatus.WaitingForRetry)
                {
                    // Only Failed, Finished and WaitingForRetry tasks may be removed; any other
                    // status returns false without waiting.
                    return false;
                }

                if (Status.Item != null)
                {
                    TaskEngineLogger.LogInfo(String.Format("Waiting for release. {0}", InstanceIdentifier), Status.Item.NeedsUnitTestDataSource);
                }

                // Blocks the caller until Dispose sets the event. Dispose closes the handle right
                // after Set, so a later WaitOne on it can throw.
                m_BlockRemovingInstance.WaitOne();

                if (Status.Item != null)
                {
                    TaskEngineLogger.LogInfo(String.Format("Is released. {0}", InstanceIdentifier), Status.Item.NeedsUnitTestDataSource);
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the block removing instance.
        /// </summary>
        /// <value>The block removing instance.</value>
        public ManualResetEvent BlockRemovingInstance
        {
            get { return m_BlockRemovingInstance; }
        }

        internal IAuditTrailLogger AuditTrail
        {
            get { return m_AuditTrail; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is blocked.
        /// </summary>
        /// <value><c>true</c> if this instance is blocked; otherwise, <c>false</c>.</value>
        protected internal bool IsBlocked { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is released.
        /// </summary>
        /// <value><c>true</c> if this instance is released; otherwise, <c>false</c>.</value>
        protected internal bool IsReleased { get; set; }
        #endregion Properties

        #region IDisposable Members

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        public void Dispose()
        {
            // Only the instance that blocked and was not yet released signals; otherwise Dispose
            // returns without touching the event.
            if (!IsBlocked || IsReleased)
            {
                //Before executing command all tasks with same group id are stopped
                //after stop this method is called by stopped thread (ObjectReflector.ObjectService)
                //we have to ensure, that all tasks waiting for finished queued state of cleared task
                //were released else we are blocked in the wait while clearing the finished queue
                return;
            }

            if (Status != null && Status.Item != null)
            {
                TaskEngineLogger.LogInfo(String.Format("Release for other threads. {0} - Disposed", m_Identifier), Status.Item.NeedsUnitTestDataSource);
            }

            // Set wakes threads waiting in CanBeRemoved before Close releases the handle;
            // reversing the order would leave them blocked.
            m_BlockRemovingInstance.Set();
            m_BlockRemovingInstance.Close();
        }

        #endregion IDisposable Members

        #region Methods

        /// <summary>
        /// Changes the status.
        /// </summary>
        /// <param name="newStatus">The new status.</param>
        internal void ChangeStatus(IRunningTaskStatus newStatus)
        {
            // Handlers are moved from the old status to the new one, so the old status can no
            // longer raise events through this task.
            Status.CleanupOtherTaskCommand -= StatusCleanupOtherTaskCommand;
            Status.ReconstructionInfoChanged -= StatusReconstructionInfoChanged;

            // Machine is set before the new status becomes current, since Transform and the
            // handlers reach back through it.
            newStatus.Machine = this;
            Status = newStatus;
            Status.ReconstructionInfoChanged += StatusReconstructionInfoChanged;
            Status.CleanupOtherTaskCommand += StatusCleanupOtherTaskCommand;
            var taskStatusChangedEventArgs = new RunningTaskStatusChangedEventArgs
            {
                TaskDefinition = newStatus.Item,
                RunningTaskStatusInfo = newStatus.ItemInstanceInfo,
                Status = newStatus.Name
            };

            // IsBlocked makes the reset happen once per instance, even if several Failed or
            // Finished statuses follow.
            if (Status.ItemInstanceInfo != null && (Status.ItemInstanceInfo.Status == TaskStatus.Failed || Status.ItemInstanceInfo.Status == TaskStatus.Finished))
            {
                // this task uses item for log messages -> should not be null
                if (!IsBlocked)
                {
                    if (Status.Item != null)
                    {
                        TaskEngineLogger.LogInfo(String.Format("Block other threads. {0}", m_Identifier), Status.Item.NeedsUnitTestDataSource);
                    }
                    IsBlocked = true;
                    m_BlockRemovingInstance.Reset();
                }
            }

            if (!m_IsStoppingToFreeInstanceSlot)
            {
                // Listeners are told of the change before Transform runs, so they see the new
                // status before the next transition starts.
                InvokeStatusChanged(taskStatusChangedEventArgs);
            }

            // Transform can call ChangeStatus again, so transitions can nest inside this method.
            Status.Transform();
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        internal void Start()
        {
            Status.Transform();
        }

        /// <summary>
        /// Stops the by user.
        /// </summary>
        internal void StoppedByUser()
        {
            Status.Cancel();
        }

        /// <summary>
        /// Stops the by task engine.
        /// </summary>
        internal void StoppedByTaskEngine()
        {
            Status.Stop();
        }
        /// <summary>
        /// Invokes the status changed.
        /// </summary>
        /// <param name="e">The <see cref="RunningTaskStatusChangedEventArgs"/> instance containing the event data.</param>
        private void InvokeStatusChanged(RunningTaskStatusChangedEventArgs e)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            EventHandler<RunningTaskStatusChangedEventArgs> handler = StatusChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Statuses the cleanup other task command.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SchedulerTaskInterpreterEventArgs"/> instance containing the event data.</param>
        private void StatusCleanupOtherTaskCommand(object sender, SchedulerTaskInterpreterEventArgs e)
        {
            if (!m_IsStoppingToFreeInstanceSlot)
            {
                InvokeCleanupOtherTaskCommand(e);
            }
        }

        /// <summary>
        /// Statuses the reconstruction info changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Mivotor.Chromeleon.Common.Scheduler.ReconstructionInfoChangedEventArgs&lt;Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task, Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.TaskInstanceInfo&gt;"/> instance containing the event data.</param>
        private void StatusReconstructionInfoChanged(object sender, ReconstructionInfoChangedEventArgs<Task, TaskInstanceInfo> e)
        {
            if (!m_IsStoppingToFreeInstanceSlot)
            {
                InvokeReconstructionInfoChanged(e);
            }
        }

        /// <summary>
        /// Invokes the reconstruction info changed.
        /// </summary>
        /// <param name="e">The <see cref="ReconstructionInfoChangedEventArgs{Task,TaskInstanceInfo}"/> instance containing the event data.</param>
        private void InvokeReconstructionInfoChanged(ReconstructionInfoChangedEventArgs<Task, TaskInstanceInfo> e)
        {
            EventHandler<ReconstructionInfoChangedEventArgs<Task, TaskInstanceInfo>> handler = ReconstructionInfoChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Invokes the cleanup other task command.
        /// </summary>
        /// <param name="e">The <see cref="SchedulerTaskInterpreterEventArgs"/> instance containing the event data.</param>
        private void InvokeCleanupOtherTaskCommand(SchedulerTaskInterpreterEventArgs e)
        {
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = CleanupOtherTaskCommand;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion Methods
    }
}
