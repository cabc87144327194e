/*
 * Runs a task's action list when the task has no source items, and reports progress and failures
 * as ReconstructionInfoChanged events that carry a clone of the shared TaskInstanceInfo. Start
 * walks the actions in order. CleanupDownload actions are forwarded as CleanupOtherTaskCommand
 * events. Other actions go to a worker from SingleActionWorkerFactory, whose audit-trail messages
 * are relayed. An action with no worker is accepted only if it can start without source items. Any
 * exception ends the run, is mapped to an error code on the task instance and is reported.
 * ItemCacheAdapter must be set before Start, because it is handed to each worker.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems
{
    internal class NoSourceItems : IActionListHandler
    {
        /// <summary>
        /// This object is shared with the caller. TaskInstanceInfo is a reference type (it is used
        /// with `as`), so the Result, error codes and flags written here are visible to whoever
        /// created this handler.
        /// </summary>
        private readonly TaskInstanceInfo m_TaskInstanceInfo;
        /// <summary>
        /// Counts the non-cleanup actions reached so far in Start. It is incremented before the
        /// worker runs, so when an action throws, the count already includes that action and
        /// SendActionError prefixes its text with it.
        /// </summary>
        private int m_Count;

        public NoSourceItems(ref TaskInstanceInfo taskInstanceInfo)
        {
            m_Count = 0;
            this.m_TaskInstanceInfo = taskInstanceInfo;
        }

        #region [Public Events]

        /// <inheritdoc/>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private void InvokeReconstructionInfoChanged(SchedulerTaskInterpreterEventArgs e)
        {
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = this.ReconstructionInfoChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <inheritdoc/>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        /// <inheritdoc/>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> RenewTaskItemCache;

        /// <inheritdoc/>
        public IItemCacheAdapter ItemCacheAdapter { get; set; }

        /// <inheritdoc/>
        public void InvokeCleanupOtherTaskCommand(SchedulerTaskInterpreterEventArgs e)
        {
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = this.CleanupOtherTaskCommand;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Returns true only if every action reports handled. A worker whose Start returns false
        /// makes the result false, but the loop still runs the remaining actions. Any exception
        /// stops the loop at once and returns false.
        /// </summary>
        public bool Start(Cancellation cancellation)
        {
            ISingleTaskActionWorker singleTaskActionWorker = null;
            TaskAction taskAction = null;
            try
            {
                var isSuccessful = true;

                // Set before the first action runs and not reset here, whether Start succeeds or
                // fails.
                this.m_TaskInstanceInfo.DoNotSaveOnProgressChanged = true;

                foreach (TaskAction currentTaskAction in this.m_TaskInstanceInfo.Actions)
                {
                    // The clone is kept outside the loop so the catch block can name the action
                    // that was being processed when an exception occurred. It is still null if the
                    // exception comes before the first action is reached.
                    taskAction = currentTaskAction.Clone() as TaskAction;
                    bool handled;
                    if (currentTaskAction.ActionType == ActionType.CleanupDownload)
                    {
                        // CleanupDownload
                        var identifier = ((CleanupDownload)currentTaskAction).DownloadTaskIdentifier.Clone() as string;
                        // The cleanup is only requested through the event, and its outcome is not
                        // checked here, so the action counts as handled right away.
                        this.InvokeCleanupOtherTaskCommand(new SchedulerTaskInterpreterEventArgs { IdentifierOfItemToRemove = identifier });

                        handled = true;

                        SendActionOk(
                            currentTaskAction, 
                            string.Format(CultureInfo.CurrentCulture, Resources.CleanupDownloadStarted));
                    }
                    else
                    {
                        // Rest
                        singleTaskActionWorker = SingleActionWorkerFactory.GetWorker(currentTaskAction);
                        // Cleanup actions are not counted. For actions [CleanupDownload, A, B],
                        // m_Count is 2 while B runs, so if B throws, the error text reads "2 -
                        // <message>".
                        this.m_Count++;

                        if (singleTaskActionWorker != null)
                        {
                            singleTaskActionWorker.ItemCacheAdapter = this.ItemCacheAdapter;
                            // The subscription lets the worker's audit messages overwrite Result
                            // and be forwarded. It is removed in the finally block.
                            singleTaskActionWorker.AuditTrailMessageChanged += this.OnAuditTrailMessageChanged;
                            handled = singleTaskActionWorker.Start();
                        }
                        else
                        {
                            // Without a worker, the action is either acknowledged as having
                            // nothing to do or rejected. A rejection throws and aborts the rest of
                            // the list.
                            if (currentTaskAction.CanStartWithoutSourceItems())
                            {
                                handled = true;

                                SendActionOk(
                                    currentTaskAction, 
                                    string.Format(CultureInfo.CurrentCulture, Resources.NothingToDo));
                            }
                            else
                            {
                                throw new NotSupportedActionException(string.Format(
                                    CultureInfo.CurrentCulture, 
                                    Resources.ActionValidationResult_WrongActionDefinitionForForNoSourceItems));
                            }
                        }
                    }

                    // One unhandled action makes the overall result false, but the loop does not
                    // stop there.
                    isSuccessful = (isSuccessful && handled);
                }

                return isSuccessful;
            }
            catch (Exception ex)
            {
                // The exception is logged here and again inside SendActionError.
                TaskInterpreterLogHelper.LogError(ex);

                ErrorCode errorCode;
                // Exception types outside the three listed here map to Unexpected, which also
                // carries the exception message.
                if (ex is SourceItemNotFoundException)
                {
                    errorCode = new ErrorCode { Value = TaskInstanceErrorCode.InvalidSource };
                }
                else if (ex is NoSmartXStartupBaseMethodFoundException)
                {
                    errorCode = new ErrorCode { Value = TaskInstanceErrorCode.FatalNoSmartXStartupBaseMethodFound };
                }
                else if (ex is NotSupportedItemTypeException)
                {
                    errorCode = new ErrorCode { Value = TaskInstanceErrorCode.InvalidSourceItemType };
                }
                else
                {
                    errorCode = new ErrorCode { Value = TaskInstanceErrorCode.Unexpected, Message = ex.Message };
                }

                this.m_TaskInstanceInfo.AddErrorCode(errorCode);
                // Result is overwritten with the exception text, replacing any audit message a
                // worker stored earlier.
                this.m_TaskInstanceInfo.Result = ex.Message;

                // This check is independent of the error-code mapping above, so a data-vault
                // exception also gets an error code from that chain.
                if (ex is DataVaultUnavailabilityException)
                {
                    this.m_TaskInstanceInfo.DataVaultUnvailability = true;
                }

                // The event is raised after the error code and Result are stored, so the cloned
                // instance it carries already includes them.
                SendActionError(ex, errorCode, taskAction);

                return false;
            }
            finally
            {
                // Unsubscribes from the worker currently held in singleTaskActionWorker, whether
                // Start returned normally or threw.
                if (singleTaskActionWorker != null)
                {
                    singleTaskActionWorker.AuditTrailMessageChanged -= this.OnAuditTrailMessageChanged;
                }
            }
        }

        /// <summary>
        /// Builds the error text from m_Count. With m_Count 0 the text is the bare exception
        /// message; with m_Count 3 it is "3 - &lt;message&gt;".
        /// </summary>
        private void SendActionError(Exception exception, ErrorCode errorCode, TaskAction taskAction)
        {
            var message = (this.m_Count == 0) ? exception.Message : string.Format("{0} - {1}", this.m_Count, exception.Message);

            TaskInterpreterLogHelper.LogError(exception);

            var progress = new AuditTrailProgress
            {
                Error = errorCode,
                Action = taskAction,
                Text = message
            };
            var errorMessage = new SchedulerTaskInterpreterEventArgs
            {
                ItemInstanceInfo = this.m_TaskInstanceInfo.Clone() as TaskInstanceInfo,
                Message = progress,
            };

            
            this.InvokeReconstructionInfoChanged(errorMessage);

        }

        /// <summary>
        /// Reports a successful step: the progress entry has no error, and a clone of the task
        /// instance is taken so that listeners get a snapshot rather than the live object.
        /// </summary>
        private void SendActionOk(TaskAction taskAction, string message)
        {
            var progress = new AuditTrailProgress
            {
                Error = null,
                Action = taskAction,
                Text = message
            };

            var okMessage = new SchedulerTaskInterpreterEventArgs
            {
                ItemInstanceInfo = this.m_TaskInstanceInfo.Clone() as TaskInstanceInfo,
                Message = progress,
            };

            this.InvokeReconstructionInfoChanged(okMessage);
        }

        /// <summary>
        /// Stores a worker's audit message as the task Result, then forwards it with the action
        /// that the worker supplied.
        /// </summary>
        private void OnAuditTrailMessageChanged(object sender, AuditTrailEventArgs e)
        {
            var message = e.Message;
            this.m_TaskInstanceInfo.Result = message;

            var progress = new AuditTrailProgress
            {
                Error = null,
                Action = e.Action,
                Text = message
            };

            var okMessage = new SchedulerTaskInterpreterEventArgs
            {
                ItemInstanceInfo = this.m_TaskInstanceInfo.Clone() as TaskInstanceInfo,
                Message = progress,
            };

            InvokeReconstructionInfoChanged(okMessage);
        }

        /// <summary>
        /// Raises RenewTaskItemCache if anyone subscribed. Because it is protected virtual, derived
        /// classes can change how the event is raised.
        /// </summary>
        protected virtual void InvokeRenewTaskItemCache(SchedulerTaskInterpreterEventArgs e)
        {
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = this.RenewTaskItemCache;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
