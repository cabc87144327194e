/*
 * Interpreter state for a task that was cancelled or interrupted. Transform sets the running
 * task's result text, raises ReconstructionInfoChanged with the Clone() of that status, then asks
 * Workflow for a successor. Machine must be assigned before Transform runs. Workflow's switch has
 * no case for Interrupted, and IsCanceled here is false, so no further status change follows and
 * this state ends the chain.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter
{
    /// <summary>
    /// The task is interrupted as a result of restarting of the Chromeleon server during the execution of the task.
    /// Since data churn, vault or data storage might be inconsistent no rollback will be performed.
    /// </summary>
    internal class Interrupted : ITaskInterpreterStatus, IDisposable
    {
        public Interrupted()
        {
        }

        #region Finalizer
        ~Interrupted()
        {
            Dispose(false);
        }
        #endregion

        #region Implemented interfaces

        #region ITaskInterpreterStatus
        public event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;

        /// <summary>
        /// Subscriptions are discarded by the empty accessors, so handlers attached to this event
        /// are never called in this state.
        /// </summary>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand
        {
            add { }
            remove { }
        }

        public IInterpreterMachine Machine { get; set; }

        public TaskInterpreterStatus Name
        {
            get { return TaskInterpreterStatus.Interrupted; }
        }
        public bool IsCanceled
        {
            // Always false, so Workflow never takes its cancel branch from this state and cannot
            // loop back into Interrupted.
            get { return false; }
        }

        public void Transform()
        {
            // Throws NullReferenceException if Machine was never set.
            TaskInstanceInfo taskInstanceInfo = Machine.RunningTaskStatus;
            // The machine's cancel flag picks the text: a user cancel gets Task_Canceled_ByUser,
            // any other case gets Task_Interrupted.
            taskInstanceInfo.Result = (Machine.IsCanceledByUser ? Resources.Task_Canceled_ByUser : Resources.Task_Interrupted);
            // Listeners receive the object returned by Clone(), not the running status instance
            // itself.
            InvokeReconstructionInfoChanged(new SchedulerTaskInterpreterEventArgs { ItemInstanceInfo = (TaskInstanceInfo)taskInstanceInfo.Clone() });
            Workflow.Transform(this);
        }
        public void Stop()
        {
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // ReSharper disable UnusedParameter.Local
        private static void Dispose(bool disposing)
        {
        }
        // ReSharper restore UnusedParameter.Local
        #endregion

        #endregion

        #region Event invocation
        void InvokeReconstructionInfoChanged(SchedulerTaskInterpreterEventArgs schedulerTaskInterpreterEventArgs)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value,
            // even if the last subscriber detaches in between.
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = ReconstructionInfoChanged;
            if (handler != null)
                handler(this, schedulerTaskInterpreterEventArgs);
        }
        #endregion
    }
}
