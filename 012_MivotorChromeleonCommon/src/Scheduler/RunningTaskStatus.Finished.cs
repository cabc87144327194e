/*
 * Represents the finished end state of a running task. Creating it updates the instance info at
 * once: a run that did not fail or wait for a retry becomes Finished with full progress and a
 * reset restart count. Transform hands control to the workflow and then, once only, releases a
 * blocked machine for other threads.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal class RunningTaskFinished : RunningTaskStatusBase
    {
        internal RunningTaskFinished(Task item, TaskInstanceInfo itemInstanceInfo)
            : this(item, itemInstanceInfo, null)
        {   
        }

        internal RunningTaskFinished(Task item, TaskInstanceInfo itemInstanceInfo, RunningTask machine)
        {
            Item = item;
            ItemInstanceInfo = itemInstanceInfo;
            Machine = machine;
            UpdateInstanceInfo();
        }

        public override RunningTaskStatus Name
        {
            get { return RunningTaskStatus.Finished; }
        }

        public override string DefaultAction
        {
            get { return "TaskInstanceFinished"; }
        }

        public override void Stop()
        {
        }

        public override void Cancel()
        {
        }

        public override void Transform()
        {
            RunningTaskWorkflow.Transform(this);
            // Same single release as in the aborted state; IsReleased prevents setting
            // BlockRemovingInstance twice.
            if (Machine != null && Item != null && Machine.IsBlocked && !Machine.IsReleased)
            {
                TaskEngineLogger.LogInfo(string.Format("Release for other threads. {0} - Finish", Machine.InstanceIdentifier), Item.NeedsUnitTestDataSource);
                Machine.BlockRemovingInstance.Set();
                Machine.IsReleased = true;
            }
        }

        public sealed override void UpdateInstanceInfo()
        {
            UpdateTaskInfoInstance(ItemInstanceInfo);

            IsReconstructionInfoChanged = true;
            base.UpdateInstanceInfo();
        }

        public override object Clone()
        {
            // The clone gets no Machine, so its constructor updates the cloned info without an
            // audit entry.
            IRunningTaskStatus result = new RunningTaskFinished((Task)(Item.Clone()), (TaskInstanceInfo)(ItemInstanceInfo.Clone()));
            return result;
        }

        private void UpdateTaskInfoInstance(TaskInstanceInfo taskInstanceInfo)
        {
            // A Failed or WaitingForRetry status is kept, so an errored run that reaches this
            // state is not reported as successful; otherwise, for example, a Running status with
            // progress 4 of 10 becomes Finished, 10 of 10, restart count 0.
            if (taskInstanceInfo.Status != TaskStatus.Failed && taskInstanceInfo.Status != TaskStatus.WaitingForRetry)
            {
                taskInstanceInfo.Status = TaskStatus.Finished;
                taskInstanceInfo.Result = SchedulerResources.TaskOk;
                taskInstanceInfo.RestartCount = 0;

                var max = taskInstanceInfo.Progress.Max;
                taskInstanceInfo.Progress.Current = max;
            }

            // Cleared in every case, including failed runs.
            taskInstanceInfo.InstanceCreated = false;
        }
    }
}
