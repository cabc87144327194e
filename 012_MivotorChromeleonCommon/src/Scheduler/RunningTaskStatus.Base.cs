/*
 * Common base for the states of a running task. It holds the task, its instance info, the owning
 * machine and a cancellation flag, and it provides the change-notification path. A subclass sets
 * IsReconstructionInfoChanged and then calls UpdateInstanceInfo, which writes an audit entry and
 * raises ReconstructionInfoChanged. Transform, Stop, Cancel and Clone are left to each state.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal abstract class RunningTaskStatusBase : IRunningTaskStatus, ICloneable
    {
        /// <summary>
        /// Each state instance has its own cancellation, so Stopped reflects only calls made on
        /// this state object.
        /// </summary>
        protected Cancellation Cancellation = new Cancellation();

        protected RunningTaskStatusBase()
        {
        }

        protected bool IsReconstructionInfoChanged { get; set; }

        /// <summary>
        /// Null when no machine is attached, which turns audit writing into a no-op.
        /// </summary>
        protected IAuditTrailLogger AuditTrail
        {
            get
            {
                if (Machine == null)
                {
                    return null;
                }

                return Machine.AuditTrail;
            }
        }

        public TaskInstanceInfo ItemInstanceInfo { get; protected set; }

        public Task Item { get; protected set; }

        public bool Stopped
        {
            get { return Cancellation.IsCancelled; }
        }

        public event EventHandler<ReconstructionInfoChangedEventArgs<Task, TaskInstanceInfo>>
            ReconstructionInfoChanged;

        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        public RunningTask Machine { get; set; }

        public abstract string DefaultAction { get; }
        public abstract RunningTaskStatus Name { get; }

        /// <summary>
        /// The flag makes this method a no-op unless a subclass has marked a change, and clearing
        /// it at the end means a repeated call without a new change notifies nothing. Audit entries
        /// are skipped while the machine is stopping to free an instance slot, but the event is
        /// still raised.
        /// </summary>
        public virtual void UpdateInstanceInfo()
        {
            if (!IsReconstructionInfoChanged)
            {
                return;
            }

            if (Machine != null && !Machine.IsStoppingToFreeInstanceSlot)
            {
                AppendToAuditTrail();
            }

            var eventArgs = new ReconstructionInfoChangedEventArgs<Task, TaskInstanceInfo>
            {
                Item = Item,
                ItemInstanceInfo = ItemInstanceInfo
            };
            InvokeReconstructionInfoChanged(eventArgs);
            IsReconstructionInfoChanged = false;
        }

        protected void InvokeReconstructionInfoChanged(ReconstructionInfoChangedEventArgs<Task, TaskInstanceInfo> e)
        {
            // Copying the delegate to a local prevents a subscriber that detaches between the null
            // check and the call from causing a NullReferenceException.
            var handler = ReconstructionInfoChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void InvokeCleanupOtherTaskCommand(SchedulerTaskInterpreterEventArgs e)
        {
            var handler = CleanupOtherTaskCommand;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public abstract void Transform();

        public abstract void Stop();

        public abstract void Cancel();

        public abstract object Clone();

        protected virtual void AppendToAuditTrail()
        {
            // States whose DefaultAction is null or empty write no audit entry.
            if (String.IsNullOrEmpty(DefaultAction))
            {
                return;
            }

            // Empty actions means no log entry are to be written
            if (AuditTrail != null)
            {
                AuditTrail.Append(Item, ItemInstanceInfo, DefaultAction);
            }
        }
    }
}
