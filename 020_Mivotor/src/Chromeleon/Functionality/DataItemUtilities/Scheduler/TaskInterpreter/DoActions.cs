/*
 * Runs the action phase of a scheduled task instance: Transform copies the task definition's
 * actions into the running instance, validates them, starts the resulting action handler and then
 * decides between retry, failure and completion. Machine must be set before Transform is called,
 * because it supplies the definition, the running instance and the unavailability cache. Each
 * status change is raised as ReconstructionInfoChanged carrying a clone of the instance. While
 * Transform runs, events from the action handler are forwarded through this object's own events.
 * Stop cancels the cancellation object that Transform passes to the handler's Start.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter
{
    using System;
    using Common.Scheduler;
    using Common.Scheduler.AuditTrail;
    using Common.Scheduler.Contracts.Data;
    using Common.Scheduler.Contracts.Data.SerializationAdapter;

    internal class DoActions : ITaskInterpreterStatus, IDisposable
    {
        /// <summary>
        /// Shared between Transform, which hands it to the action handler, and Stop and IsCanceled,
        /// which cancel and read it.
        /// </summary>
        private readonly Cancellation m_Cancellation = new Cancellation();

        public event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;

        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        public IInterpreterMachine Machine
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the name of the task interpreter.
        /// </summary>
        public TaskInterpreterStatus Name
        {
            get { return TaskInterpreterStatus.DoActions; }
        }

        /// <summary>
        /// Subscribed to the action handler only for the duration of Transform, so a cache renewal
        /// request reaches the machine.
        /// </summary>
        private void ActionHandler_RenewTaskItemCache(object sender, SchedulerTaskInterpreterEventArgs e)
        {
            Machine.RenewTaskItemCache();
        }

        /// <summary>
        /// Does a transformation.
        /// </summary>
        public void Transform()
        {
            Task taskDefinition = Machine.TaskDefinition;
            TaskInstanceInfo instanceInfo = Machine.RunningTaskStatus;

            // The interpreter status is published before any check, so subscribers learn that the
            // action phase began even if it fails at once.
            this.SetReconstructionStatusOnDoActions(instanceInfo);
            if (!taskDefinition.CanCopyActionsToRunningInstanceDefinition(instanceInfo))
            {
                this.SetReconstructionStatusOnFailed(instanceInfo);
                return;
            }

            // Publishing right after the copy lets subscribers see the instance's action list
            // before validation runs.
            taskDefinition.AddOrUpdateActionsToRunningInstanceDefinition(instanceInfo);
            this.SetReconstructionActions(instanceInfo);

            // Passed by ref, so the validator may replace instanceInfo, and all later steps work
            // on whatever reference it leaves there.
            AbstractActionListValidator actionListValidator = AbstractActionListValidator.GetActionValidatorOfTaskInstanceInfo(ref instanceInfo, taskDefinition);
            actionListValidator.Validate();
            IActionListHandler actionHandler = actionListValidator.GetActionListHandler();
            // A null handler means validation rejected the action list; the readable validation
            // result goes out as progress text before the instance is marked failed.
            if (actionHandler == null)
            {
                this.InvokeReconstructionInfoChanged(new SchedulerTaskInterpreterEventArgs
                {
                    ItemInstanceInfo = (TaskInstanceInfo)instanceInfo.Clone(),
                    Message = new AuditTrailProgress
                    {
                        Action = null,
                        Error = null,
                        Text = actionListValidator.GetReadableValidationResult()
                    }
                });

                this.SetReconstructionStatusOnFailed(instanceInfo);
                return;
            }

            // Wires the handler to the machine's unavailability cache, keyed by this task's
            // identifier.
            actionHandler.ItemCacheAdapter = new ItemCacheAdapter(Machine.DataVaultUnavailabilityCache, Machine.TaskDefinition.Identifier);
            actionHandler.RenewTaskItemCache += this.ActionHandler_RenewTaskItemCache;
            actionHandler.ReconstructionInfoChanged += this.ActionHandler_ReconstructionInfoChanged;
            actionHandler.CleanupOtherTaskCommand += this.ActionHandler_CleanupOtherTaskCommand;

            // A failed start is retried only when a restart interval is set; with a zero interval
            // the instance fails and the handler events are detached.
            if (!actionHandler.Start(this.m_Cancellation))
            {
                if (taskDefinition.Settings.RestartInterval != TimeSpan.Zero)
                {
                    if (taskDefinition.Settings.RestartCount != -1)
                    {
                        // Example: with a configured RestartCount of 3, an instance at restart 2
                        // gets WaitingForRetry (2 < 3), while one at restart 3 gets Failed.
                        instanceInfo.Status = instanceInfo.RestartCount < taskDefinition.Settings.RestartCount ? TaskStatus.WaitingForRetry : TaskStatus.Failed;
                    }
                    else
                    {
                        instanceInfo.Status = TaskStatus.WaitingForRetry; // infinity restart 
                    }
                }
                else
                {
                    this.SetReconstructionStatusOnFailed(instanceInfo);
                    actionHandler.ReconstructionInfoChanged -= this.ActionHandler_ReconstructionInfoChanged;
                    actionHandler.CleanupOtherTaskCommand -= this.ActionHandler_CleanupOtherTaskCommand;
                    actionHandler.RenewTaskItemCache -= this.ActionHandler_RenewTaskItemCache;
                    return; // Break action transmission because at least one stage failed
                }
            }

            // A retry is abandoned when fatal errors are recorded. This also covers a handler that
            // started successfully but left the status at WaitingForRetry.
            if (instanceInfo.Status == TaskStatus.WaitingForRetry && instanceInfo.ContainsFatalErrors)
            {
                this.SetReconstructionStatusOnFailed(instanceInfo);
                actionHandler.ReconstructionInfoChanged -= this.ActionHandler_ReconstructionInfoChanged;
                actionHandler.CleanupOtherTaskCommand -= this.ActionHandler_CleanupOtherTaskCommand;
                actionHandler.RenewTaskItemCache -= this.ActionHandler_RenewTaskItemCache;
                return; // Break action transmission because at least one stage failed
            }

            // Publishes the final state, which can also be Failed from the restart count check
            // above; the handler subscriptions are then removed.
            this.InvokeReconstructionInfoChanged(new SchedulerTaskInterpreterEventArgs
            {
                ItemInstanceInfo = (TaskInstanceInfo)instanceInfo.Clone()
            });

            actionHandler.ReconstructionInfoChanged -= this.ActionHandler_ReconstructionInfoChanged;
            actionHandler.CleanupOtherTaskCommand -= this.ActionHandler_CleanupOtherTaskCommand;
            actionHandler.RenewTaskItemCache -= this.ActionHandler_RenewTaskItemCache;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is canceled.
        /// </summary>
        public bool IsCanceled
        {
            get { return this.m_Cancellation.IsCancelled; }
        }

        /// <summary>
        /// Stops this processing.
        /// </summary>
        public void Stop()
        {
            // Repeated calls leave the cancellation state unchanged.
            if (this.IsCanceled)
            {
                return;
            }

            this.m_Cancellation.Cancel();
        }

        private void ActionHandler_ReconstructionInfoChanged(object sender, SchedulerTaskInterpreterEventArgs e)
        {
            this.InvokeReconstructionInfoChanged(e);
        }

        private void ActionHandler_CleanupOtherTaskCommand(object sender, SchedulerTaskInterpreterEventArgs e)
        {
            this.InvokeCleanupOtherTaskCommand(e);
        }

        private static string GetReadableUserMessage(TaskInstanceInfo taskInstanceInfo)
        {
            // Fatal errors take precedence: when any exist, the first fatal error is reported
            // instead of the first ordinary error.
            ErrorCode firstError = taskInstanceInfo.ContainsFatalErrors ? taskInstanceInfo.FirstFatalErrorCode : taskInstanceInfo.FirstErrorCode;

            // An empty result makes SetReconstructionStatusOnFailed fall back to the generic
            // resource text.
            if (firstError == null)
            {
                return string.Empty;
            }

            return firstError.Message;
        }

        private void InvokeReconstructionInfoChanged(SchedulerTaskInterpreterEventArgs e)
        {
            // The delegate is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave it null.
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = this.ReconstructionInfoChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void InvokeCleanupOtherTaskCommand(SchedulerTaskInterpreterEventArgs e)
        {
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = this.CleanupOtherTaskCommand;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Takes ICloneable, but the clone is cast to TaskInstanceInfo, so any other type throws
        /// InvalidCastException.
        /// </summary>
        private void SetReconstructionActions(ICloneable taskInstanceInfo)
        {
            this.InvokeReconstructionInfoChanged(new SchedulerTaskInterpreterEventArgs { ItemInstanceInfo = (TaskInstanceInfo)taskInstanceInfo.Clone() });
        }

        private void SetReconstructionStatusOnFailed(TaskInstanceInfo taskInstanceInfo)
        {
            taskInstanceInfo.Status = TaskStatus.Failed;
            string readableUserMessage = GetReadableUserMessage(taskInstanceInfo);
            // Result receives the first error message if there is one, otherwise the resource text
            // saying at least one action failed.
            taskInstanceInfo.Result = string.IsNullOrEmpty(readableUserMessage) ? Resources.AtLeastOneActionFailed : readableUserMessage;
            this.InvokeReconstructionInfoChanged(new SchedulerTaskInterpreterEventArgs { ItemInstanceInfo = (TaskInstanceInfo)taskInstanceInfo.Clone() });
        }

        /// <summary>
        /// Tags the instance with DoActions so subscribers can tell which interpreter phase
        /// produced the update.
        /// </summary>
        private void SetReconstructionStatusOnDoActions(TaskInstanceInfo taskInstanceInfo)
        {
            taskInstanceInfo.TaskInterpreterStatus = this.Name;
            this.InvokeReconstructionInfoChanged(new SchedulerTaskInterpreterEventArgs { ItemInstanceInfo = (TaskInstanceInfo)taskInstanceInfo.Clone() });
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DoActions()
        {
            Dispose(false);
        }

        private static void Dispose(bool disposing)
        {
        }
    }
}
