/*
 * Represents the aborted end state of a running task. Its constructor marks the instance info as
 * Failed with the aborted message, so audit and change notification happen at creation. Transform
 * hands control to the workflow and then, once only, signals a blocked machine so that other
 * threads waiting on it can continue.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal class RunningTaskAborted : RunningTaskStatusBase
    {
        internal RunningTaskAborted(Task item, TaskInstanceInfo itemInstanceInfo)
            : this(item, itemInstanceInfo, null)
        {
        }

        internal RunningTaskAborted(Task item, TaskInstanceInfo itemInstanceInfo, RunningTask machine)
        {
            Item = item;
            ItemInstanceInfo = itemInstanceInfo;
            Machine = machine;
            // This runs during construction, before any handler can subscribe to
            // ReconstructionInfoChanged, so only the audit-trail entry (which requires a Machine)
            // has an effect here.
            UpdateInstanceInfo();
        }

        public override RunningTaskStatus Name
        {
            get { return RunningTaskStatus.Aborted; }
        }

        public override void Transform()
        {
            RunningTaskWorkflow.Transform(this);
            // IsReleased ensures BlockRemovingInstance is set at most once per machine, even if
            // several end states call Transform.
            if (Machine != null && Item != null && Machine.IsBlocked && !Machine.IsReleased)
            {
                TaskEngineLogger.LogInfo(string.Format("Release for other threads. {0} - Aborted", Machine.InstanceIdentifier), Item.NeedsUnitTestDataSource);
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

        public override void Stop()
        {
        }

        public override void Cancel()
        {
        }

        public override object Clone()
        {
            // The clone gets no Machine, so constructing it marks the cloned info Failed without
            // writing an audit entry.
            IRunningTaskStatus result = new RunningTaskAborted((Task)(Item.Clone()), (TaskInstanceInfo)(ItemInstanceInfo.Clone()));
            return result;
        }

        public override string DefaultAction => "TaskInstanceAborted";

        private void UpdateTaskInfoInstance(TaskInstanceInfo taskInstanceInfo)
        {
            taskInstanceInfo.Status = TaskStatus.Failed;
            taskInstanceInfo.Result = SchedulerResources.Task_Aborted;
            taskInstanceInfo.InstanceCreated = false;
        }
    }
}
