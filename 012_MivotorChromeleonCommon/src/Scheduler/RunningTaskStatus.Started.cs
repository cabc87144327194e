/*
 * Represents the started state, which prepares a fresh run. Creating it sets the instance info to
 * Running, stamps PreviousStart with the machine's engine time, and clears the result and
 * progress, then notifies. Stop and Cancel only set the cancellation flag and record why the run
 * was stopped; Transform passes control to the workflow.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal class RunningTaskStarted : RunningTaskStatusBase
    {
        internal RunningTaskStarted(Task item, TaskInstanceInfo itemInstanceInfo)
            : this(item, itemInstanceInfo, null)
        {
        }

        internal RunningTaskStarted(Task item, TaskInstanceInfo itemInstanceInfo, RunningTask machine)
        {
            Item = item;
            ItemInstanceInfo = itemInstanceInfo;
            Machine = machine;
            UpdateInstanceInfo();
        }

        public override RunningTaskStatus Name
        {
            get { return RunningTaskStatus.Started; }
        }

        public override string DefaultAction
        {
            get { return "TaskInstanceStarted"; }
        }

        public override void Stop()
        {
            if (Stopped)
            {
                return;
            }

            // Only the first of Stop or Cancel takes effect, so its message is the one kept; the
            // other call returns early.
            Cancellation.Cancel();
            ItemInstanceInfo.Result = SchedulerResources.Task_Stopped;
        }

        public override void Cancel()
        {
            if (Stopped)
            {
                return;
            }

            Cancellation.Cancel();
            // Cancel records the by-user message, whereas Stop records the general stopped
            // message.
            ItemInstanceInfo.Result = SchedulerResources.Task_Stopped_ByUser;
        }

        public override void Transform()
        {
            RunningTaskWorkflow.Transform(this);
        }

        public sealed override void UpdateInstanceInfo()
        {
            UpdateTaskInfoInstance(ItemInstanceInfo);
            IsReconstructionInfoChanged = true;
            base.UpdateInstanceInfo();
        }

        public override object Clone()
        {
            // This clone keeps the Machine, which its constructor needs to read EngineTime.
            IRunningTaskStatus result = new RunningTaskStarted((Task)(Item.Clone()), (TaskInstanceInfo)(ItemInstanceInfo.Clone()), Machine);
            return result;
        }

        /// <summary>
        /// Needs Machine to be set; the two-argument constructor passes null, and then
        /// EngineTime throws.
        /// </summary>
        private void UpdateTaskInfoInstance(TaskInstanceInfo taskInstanceInfo)
        {
            taskInstanceInfo.Status = TaskStatus.Running;
            taskInstanceInfo.PreviousStart = Machine.EngineTime.Now;
            taskInstanceInfo.Result = string.Empty;
            // A new TaskProgress replaces any progress left over from an earlier run of the same
            // instance.
            taskInstanceInfo.Progress = new TaskProgress();
        }
    }
}
