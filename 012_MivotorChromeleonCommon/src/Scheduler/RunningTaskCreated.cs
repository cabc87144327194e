using Mivotor.Chromeleon.Common.Scheduler.Contracts;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Task = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// First state of a running task. Transform moves the instance info from its waiting state into
    /// a new run or retry run and logs the start.
    /// </summary>
    internal class RunningTaskCreated : RunningTaskStatusBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RunningTaskCreated"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="itemInstanceInfo">The item instance info.</param>
        internal RunningTaskCreated(Task item, TaskInstanceInfo itemInstanceInfo)
        {
            Item = item;
            ItemInstanceInfo = itemInstanceInfo;
            // Set once here and never cleared in this class, so a Created status always reports an
            // imminent start.
            IsStartingSoon = true;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the status.
        /// </summary>
        public override RunningTaskStatus Name
        {
            get { return RunningTaskStatus.Created; }
        }

        /// <summary>
        /// Defines current default action of this task
        /// </summary>
        public override string DefaultAction
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// true if the task execution thread is starting task very soon;
        /// false if it is not
        /// </summary>
        public bool IsStartingSoon { get; private set; }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Transforms this instance.
        /// </summary>
        public override void Transform()
        {
            // update the RunningTaskInstanceInfo
            UpdateInstanceInfo();

            // Item can be null, so every log line is guarded; the state change itself does not
            // depend on Item.
            if (Item != null)
            {
                TaskEngineLogger.LogInfo(string.Format("{0} {1} started", Machine.InstanceIdentifier, Item), Item.NeedsUnitTestDataSource);
            }

            // Runs after UpdateInstanceInfo, so the workflow sees the already incremented counters
            // and the Running or RetryWaiting status.
            RunningTaskWorkflow.Transform(this);
        }

        /// <summary>
        /// Updates the instance info.
        /// </summary>
        public override sealed void UpdateInstanceInfo()
        {
            // Must run before the base call so listeners of the base update see the new counters
            // and status.
            UpdateTaskInfoInstance(ItemInstanceInfo);
            IsReconstructionInfoChanged = true;
            base.UpdateInstanceInfo();
        }

        /// <summary>
        /// Changes the Status with the parameters received
        /// </summary>
        /// <param name="taskInstanceInfo">The task instance info.</param>
        private static void UpdateTaskInfoInstance(TaskInstanceInfo taskInstanceInfo)
        {
            switch (taskInstanceInfo.Status)
            {
                // A retry keeps its restart history but counts one more restart; for example
                // RestartCount 2 becomes 3.
                case TaskStatus.WaitingForRetry:
                    // Historical error codes get dropped
                    taskInstanceInfo.DropLastErrorCodes();
                    taskInstanceInfo.RestartCount += 1;
                    break;
                case TaskStatus.Waiting:
                // Any other starting point begins a fresh run, so restart bookkeeping from earlier
                // runs is discarded.
                case TaskStatus.Finished:
                case TaskStatus.Failed:
                    taskInstanceInfo.DropOldRestartInfos();
                    break;
            }

            taskInstanceInfo.DataVaultUnvailability = false;
            taskInstanceInfo.Instances += 1;
            // The check reads the status before it is overwritten; a retry stays WaitingForRetry,
            // every other status becomes Running.
            taskInstanceInfo.Status = taskInstanceInfo.Status == TaskStatus.WaitingForRetry
                ? TaskStatus.WaitingForRetry
                : TaskStatus.Running; // the Waiting task is starting to run
            taskInstanceInfo.InstanceCreated = true;
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public override void Stop()
        {
            // Stop and Cancel are no-ops once stopped, so repeated calls neither cancel again nor
            // log twice.
            if (Stopped)
            {
                return;
            }

            Cancellation.Cancel();

            // A stop that only frees an instance slot is logged as silent; any other engine stop
            // is logged as aborted.
            if (Machine.IsStoppingToFreeInstanceSlot)
            {
                if (Item != null)
                {
                    TaskEngineLogger.LogInfo(string.Format("{0} {1} silent stopped.", Machine.InstanceIdentifier, Item), Item.NeedsUnitTestDataSource);
                }
            }
            else
            {
                if (Item != null)
                {
                    TaskEngineLogger.LogInfo(string.Format("{0} {1} aborted.", Machine.InstanceIdentifier, Item), Item.NeedsUnitTestDataSource);
                }
            }
        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        public override void Cancel()
        {
            if (Stopped)
            {
                return;
            }

            Cancellation.Cancel();

            if (Item != null)
            {
                TaskEngineLogger.LogInfo(Machine.InstanceIdentifier + " " + Item + " canceled by user.", Item.NeedsUnitTestDataSource);
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public override object Clone()
        {
            // Item and ItemInstanceInfo are cloned before use, and the clone starts with
            // IsStartingSoon true.
            IRunningTaskStatus clone = new RunningTaskCreated(Item == null ? null : (Task)Item.Clone(), (TaskInstanceInfo)ItemInstanceInfo.Clone());
            return clone;
        }

        #endregion Methods
    }
}
