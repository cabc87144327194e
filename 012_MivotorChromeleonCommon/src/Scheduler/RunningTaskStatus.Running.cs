/*
 * Represents the running state, which executes the task. Transform obtains an interpreter from a
 * factory resolved through ServiceLocator, forwards the interpreter's progress and cleanup events
 * through this state, passes on the machine's data vault cache and legacy access, and runs Start
 * synchronously. If no interpreter is available or Start throws, the instance is marked as failed
 * or waiting for a retry according to the task's restart settings. In every case Transform then
 * passes control to the workflow. Stop and Cancel forward to the active interpreter and act only
 * once.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal class RunningTaskRunning : RunningTaskStatusBase
    {
        private ISchedulerTaskInterpreter m_SchedulerTaskInterpreter;
        private ISchedulerTaskInterpreterFactory m_SchedulerTaskFactory;

        public RunningTaskRunning(Task item, TaskInstanceInfo itemInstanceInfo)
        {
            Item = item;
            ItemInstanceInfo = itemInstanceInfo;
        }

        public override RunningTaskStatus Name
        {
            get { return RunningTaskStatus.Running; }
        }

        public override string DefaultAction
        {
            get { return "ActionGeneric"; }
        }

        private AuditTrailProgress Progress { get; set; }

        /// <summary>
        /// Stop closes the interpreter, whereas Cancel cancels it; both return early once
        /// Cancellation is set, so only the first of either call reaches the interpreter.
        /// </summary>
        public override void Stop()
        {
            if (Stopped)
            {
                return;
            }

            if (m_SchedulerTaskInterpreter != null)
            {
                m_SchedulerTaskInterpreter.StopAndClose();
            }

            Cancellation.Cancel();
        }

        public override void Cancel()
        {
            if (Stopped)
            {
                return;
            }

            if (m_SchedulerTaskInterpreter != null)
            {
                m_SchedulerTaskInterpreter.Cancel();
            }

            Cancellation.Cancel();
        }

        public override void Transform()
        {
            // Unlike the other states, nothing here happens at construction; the interpreter is
            // created only when the workflow calls Transform.
            m_SchedulerTaskInterpreter = SchedulerTaskFactory.Create(Item, ItemInstanceInfo);

            if (m_SchedulerTaskInterpreter != null)
            {
                try
                {
                    // Subscribing before Start is required, because progress and cleanup requests
                    // are raised during Start and would be lost otherwise.
                    m_SchedulerTaskInterpreter.ReconstructionInfoChanged +=
                        SchedulerTaskInterpreterReconstructionInfoChanged;
                    m_SchedulerTaskInterpreter.CleanupOtherTaskCommand += SchedulerTaskInterpreterCleanupOtherTaskCommand;
                    m_SchedulerTaskInterpreter.DataVaultUnavailabilityCache = Machine.DataVaultUnavailabilityDataCache;
                    m_SchedulerTaskInterpreter.ChromeleonLegacyAccess = Machine.ChromeleonLegacyAccess;
                    m_SchedulerTaskInterpreter.Start();
                    m_SchedulerTaskInterpreter.CleanupOtherTaskCommand -= SchedulerTaskInterpreterCleanupOtherTaskCommand;
                    m_SchedulerTaskInterpreter.ReconstructionInfoChanged -=
                        SchedulerTaskInterpreterReconstructionInfoChanged;

                    // Dispose runs after the handlers are detached, so no event reaches this state
                    // after disposal on the success path.
                    m_SchedulerTaskInterpreter.Dispose();
                }
                catch (Exception exception)
                {
                    // Let the interpreter clean up resources it started but encountered an error before returning control.
                    m_SchedulerTaskInterpreter.Dispose();

                    // Mark the task as erred and do not process it for any subsequent action.
                    SetErrorStatus(Item, ItemInstanceInfo, exception.Message);
                    UpdateInstanceInfo();
                }
            }
            else
            {
                // With no interpreter, the generic system-error message is recorded under the same
                // restart rules.
                SetErrorStatus(Item, ItemInstanceInfo);
                UpdateInstanceInfo();
            }

            // Runs after success, failure and a missing interpreter alike, so the workflow always
            // moves on from this state.
            RunningTaskWorkflow.Transform(this);
        }

        /// <summary>
        /// The factory is looked up once and cached; if the lookup returns null, it is retried on
        /// the next access.
        /// </summary>
        private ISchedulerTaskInterpreterFactory SchedulerTaskFactory
        {
            get
            {
                if (m_SchedulerTaskFactory != null)
                {
                    return m_SchedulerTaskFactory;
                }
                m_SchedulerTaskFactory = ServiceLocator.GetService<ISchedulerTaskInterpreterFactory>();
                
                return m_SchedulerTaskFactory;
            }
        }

        /// <summary>
        /// With no instance info, nothing is marked, so the base call notifies only if a change was
        /// already pending.
        /// </summary>
        public sealed override void UpdateInstanceInfo()
        {
            if (ItemInstanceInfo != null)
            {
                UpdateTaskInfoInstance(ItemInstanceInfo);
                IsReconstructionInfoChanged = true;
            }
            base.UpdateInstanceInfo();
        }

        public override object Clone()
        {
            IRunningTaskStatus result = new RunningTaskRunning((Task)(Item.Clone()), (TaskInstanceInfo)(ItemInstanceInfo.Clone()));
            return result;
        }

        /// <summary>
        /// Running writes progress entries instead of the DefaultAction entry, and only once the
        /// interpreter has reported a progress message.
        /// </summary>
        protected override void AppendToAuditTrail()
        {
            if (Progress == null)
            {
                return;
            }

            // Empty actions means no log entry are to be written
            if (AuditTrail != null)
            {
                AuditTrail.Append(Item, ItemInstanceInfo, Progress);
            }
        }

        private void SchedulerTaskInterpreterCleanupOtherTaskCommand(object sender, SchedulerTaskInterpreterEventArgs eventArgs)
        {
            InvokeCleanupOtherTaskCommand(eventArgs);
        }

        private void SchedulerTaskInterpreterReconstructionInfoChanged(object sender,
            SchedulerTaskInterpreterEventArgs eventArgs)
        {
            // The interpreter's message is stored first so that the audit entry written by
            // UpdateInstanceInfo below uses it.
            Progress = eventArgs.Message;
            var itemInstanceInfo = eventArgs.ItemInstanceInfo;

            if (itemInstanceInfo != null)
            {
                // Replaces the state's instance info only when the interpreter supplies one;
                // otherwise the current object is kept and updated.
                ItemInstanceInfo = eventArgs.ItemInstanceInfo;
            }

            UpdateInstanceInfo();
        }

        private static void SetErrorStatus(Task task, TaskInstanceInfo taskInstanceInfo, string message)
        {
            // A zero RestartInterval means no retries, so the status is Failed; a RestartCount of
            // -1 means unlimited retries, so the status is always WaitingForRetry.
            if (task.Settings.RestartInterval != TimeSpan.Zero)
            {
                if (task.Settings.RestartCount != -1)
                {
                    // E.g. RestartCount 3: after 3 restarts the status is
                    // Failed, before that WaitingForRetry.
                    taskInstanceInfo.Status = (taskInstanceInfo.RestartCount >= task.Settings.RestartCount)
                        ? TaskStatus.Failed
                        : TaskStatus.WaitingForRetry;
                }
                else
                {
                    taskInstanceInfo.Status = TaskStatus.WaitingForRetry;
                }
            }
            else
            {
                taskInstanceInfo.Status = TaskStatus.Failed;
            }

            taskInstanceInfo.Result = message;
        }

        private static void SetErrorStatus(Task task, TaskInstanceInfo taskInstanceInfo)
        {
            SetErrorStatus(task, taskInstanceInfo, SchedulerResources.SystemError);
        }

        private static void UpdateTaskInfoInstance(TaskInstanceInfo taskInstanceInfo)
        {
            // An error status set by SetErrorStatus is not overwritten back to Running when later
            // progress events trigger UpdateInstanceInfo.
            if (taskInstanceInfo.Status != TaskStatus.Failed && taskInstanceInfo.Status != TaskStatus.WaitingForRetry)
            {
                taskInstanceInfo.Status = TaskStatus.Running;
            }
        }
    }
}
