/*
 * Runs one task instance over its open object handles, one at a time, and reports progress through
 * three events. Start takes a fixed array of the handles and checks for cancellation before each
 * one. It then raises RenewTaskItemCache, marks the handle Started and calls the abstract
 * GetTaskInstanceObjectHandleDone that a subclass implements. A normal return marks the handle
 * Done; any exception marks it Failed and records a result message. CurrentTaskInstanceInfo is the
 * state every step shares: it gathers error codes, the result text and the data vault flag, and
 * each event carries the result of its Clone() rather than the field itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList
{
    /// <summary>
    /// Subclasses supply only the per-handle work; status changes, logging and event raising for
    /// each handle stay here.
    /// </summary>
    internal abstract class AbstractActionListHandlerBase : IActionListHandler
    {
        /// <summary>
        /// Mutable task state shared by the base class and its subclasses. Subclasses read its
        /// Actions, and both sides write Result, error codes and DataVaultUnvailability on it.
        /// </summary>
        protected TaskInstanceInfo CurrentTaskInstanceInfo;

        protected AbstractActionListHandlerBase(TaskInstanceInfo taskInstanceInfo)
        {
            CurrentTaskInstanceInfo = taskInstanceInfo;
        }

        /// <summary>
        /// Raised when a handle starts, finishes or fails, after an error-coded exception, and by
        /// subclasses for per-action progress.
        /// </summary>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;

        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        /// <summary>
        /// Raised by Start before each handle is processed.
        /// </summary>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> RenewTaskItemCache;

        /// <summary>
        /// The base class never assigns this itself; it is only set from outside and passed on by
        /// subclasses.
        /// </summary>
        public IItemCacheAdapter ItemCacheAdapter { get; set; }

        public bool Start(Cancellation cancellation)
        {
            var noErrorOccured = true;
            // The handles are materialized once, so the count, the Any check and the indexed loop
            // do not enumerate the source again.
            var openObjectHandles = CurrentTaskInstanceInfo.GetOpenObjectHandles();

            var taskInstanceObjectHandles = openObjectHandles as TaskInstanceObjectHandle[] ??
                                            openObjectHandles.ToArray();
            TaskInterpreterLogHelper.LogInfo(string.Format("Open {0} items to handle.", taskInstanceObjectHandles.Count()));
            if (taskInstanceObjectHandles.Any())
            {
                for (var i = 0; i < taskInstanceObjectHandles.Length; i++)
                {
                    var taskInstanceObjectHandle = taskInstanceObjectHandles[i];
                    // A null cancellation means the run cannot be cancelled. Breaking leaves the
                    // remaining handles untouched, and cancellation alone does not turn the return
                    // value to false.
                    if (cancellation != null && cancellation.IsCancelled)
                    {
                        break;
                    }
                    const int itemProgressResetValue = 1;
                    // With a reset value of 1, i % 1 is 0 for every i (0, 1, 2, …), so the cache
                    // renewal event is raised before every handle.
                    if (i % itemProgressResetValue == 0)
                    {
                        const string message = "Renew item cache instance";
                        InvokeRenewTaskItemCache(new SchedulerTaskInterpreterEventArgs
                        {
                            Message =
                                string.IsNullOrEmpty(message)
                                    ? null
                                    : new AuditTrailProgress { Action = null, Error = null, Text = message },
                            ItemInstanceInfo = (TaskInstanceInfo)CurrentTaskInstanceInfo.Clone()
                        });
                    }
                    // The handle is marked Started and announced before the work begins, so
                    // listeners see it even if the work then throws.
                    SetObjectHandleStatusOnStarted(taskInstanceObjectHandle);

                    // Every exception type is caught here, so one failing handle does not stop the
                    // loop over the others.
                    try
                    {
                        GetTaskInstanceObjectHandleDone(taskInstanceObjectHandle);
                        SetObjectHandleStatusOnDone(taskInstanceObjectHandle);
                    }
                    catch (Exception exception)
                    {
                        noErrorOccured = false;
                        // This branch covers a DataVaultUnavailabilityException thrown directly;
                        // InvokeReconstructionInfo covers the case where it is only the inner
                        // exception.
                        if (exception is DataVaultUnavailabilityException)
                        {
                            CurrentTaskInstanceInfo.DataVaultUnvailability = true;
                        }
                        SetObjectHandleStatusOnFailed(taskInstanceObjectHandle, exception);
                    }
                }
            }
            // True only if no handle threw, which includes an empty handle list; a cancelled run
            // returns what was recorded before the break.
            return noErrorOccured;
        }

        private void SetObjectHandleStatusOnStarted(TaskInstanceObjectHandle taskInstanceObjectHandle)
        {
            taskInstanceObjectHandle.ObjectHandleStatus = ObjectHandleStatus.Started;
            // GetItemUrl returns an empty string for handle types it does not know; the start
            // event is still raised, but then with no message.
            string taskItemUrl = GetItemUrl(taskInstanceObjectHandle);

            if (!string.IsNullOrEmpty(taskItemUrl))
            {
                taskItemUrl = string.Format("Start with item {0}", taskItemUrl);
                TaskInterpreterLogHelper.LogInfo(taskItemUrl);
            }

            InvokeReconstructionInfoWithMessage(taskItemUrl);
        }

        private void InvokeReconstructionInfoWithMessage(string message)
        {
            InvokeReconstructionInfoChanged(new SchedulerTaskInterpreterEventArgs
            {
                Message = string.IsNullOrEmpty(message)
                    ? null
                    : new AuditTrailProgress { Action = null, Error = null, Text = message },
                ItemInstanceInfo = (TaskInstanceInfo)CurrentTaskInstanceInfo.Clone()
            });
        }

        private void SetObjectHandleStatusOnFailed(TaskInstanceObjectHandle taskInstanceObjectHandle,
            Exception exception)
        {
            taskInstanceObjectHandle.ObjectHandleStatus = ObjectHandleStatus.Failed;
            var taskItemUrl = GetItemUrl(taskInstanceObjectHandle);
            if (!string.IsNullOrEmpty(taskItemUrl))
            {
                string taskItemLogMessage = string.Format("Error with item {0}", taskItemUrl);
                TaskInterpreterLogHelper.LogInfo(taskItemLogMessage);
            }
            // For error-coded exceptions an extra event is raised that records the error code. The
            // Result it sets is replaced below by the formatted result message.
            if (exception is TaskInstanceErrorExceptionBase)
            {
                InvokeReconstructionInfo(exception as TaskInstanceErrorExceptionBase);
            }
            TaskInterpreterLogHelper.LogError(exception);

            // The resource format is chosen by whether a URL is known: with a URL, the message
            // names the item and the exception text; without one, it holds only the exception
            // text.
            string resultMessage =
                string.IsNullOrEmpty(taskItemUrl)
                    ? string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Resources.GeneralException,
                        exception.Message)
                    : string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Resources.GeneralExceptionWithItem,
                        taskItemUrl,
                        exception.Message);
            CurrentTaskInstanceInfo.Result = resultMessage;

            // Unlike the start and done events, this final event always carries a message, namely
            // the same result text stored on the task.
            InvokeReconstructionInfoChanged(
                new SchedulerTaskInterpreterEventArgs
                {
                    ItemInstanceInfo = (TaskInstanceInfo)CurrentTaskInstanceInfo.Clone(),
                    Message = new AuditTrailProgress { Action = null, Error = null, Text = resultMessage }
                });
        }

        private void SetObjectHandleStatusOnDone(TaskInstanceObjectHandle taskInstanceObjectHandle)
        {
            taskInstanceObjectHandle.ObjectHandleStatus = ObjectHandleStatus.Done;
            string taskItemUrl = GetItemUrl(taskInstanceObjectHandle);
            if (!string.IsNullOrEmpty(taskItemUrl))
            {
                taskItemUrl = string.Format("Finish with item {0}", taskItemUrl);
                TaskInterpreterLogHelper.LogInfo(taskItemUrl);
            }

            // An empty string is passed here, so the done event's Message is null and the "Finish
            // with item" text goes only to the log.
            InvokeReconstructionInfoWithMessage(string.Empty);
        }

        /// <summary>
        /// Implementations signal failure by throwing; a normal return means the handle is done.
        /// Start catches any exception type from here.
        /// </summary>
        protected abstract void GetTaskInstanceObjectHandleDone(TaskInstanceObjectHandle taskInstanceObjectHandle);

        /// <summary>
        /// Each type check runs in turn, so if a handle matched several of them, the last one
        /// (CopyItem) would supply the URL. A handle matching none gives an empty string.
        /// </summary>
        private static string GetItemUrl(TaskInstanceObjectHandle taskInstanceObjectHandle)
        {
            var url = string.Empty;
            var redirectedItem = taskInstanceObjectHandle.ObjectHandle as RedirectedItem;
            if (redirectedItem != null)
            {
                url = redirectedItem.Url;
            }
            var queryItemResult = taskInstanceObjectHandle.ObjectHandle as QueryItemResult;
            if (queryItemResult != null)
            {
                url = queryItemResult.Url;
            }
            var queryItem = taskInstanceObjectHandle.ObjectHandle as QueryItem;
            if (queryItem != null)
            {
                url = queryItem.Url;
            }
            var copyItem = taskInstanceObjectHandle.ObjectHandle as CopyItem;
            if (copyItem != null)
            {
                url = copyItem.Url;
            }
            return url;
        }

        protected void InvokeReconstructionInfoChanged(SchedulerTaskInterpreterEventArgs e)
        {
            // The delegate is copied to a local so the null check and the call use the same
            // instance.
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = ReconstructionInfoChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Adds the error code, sets Result to the exception message, raises the data vault flag
        /// when the inner exception calls for it, then raises a message-less event and logs.
        /// </summary>
        protected void InvokeReconstructionInfo(TaskInstanceErrorExceptionBase exception)
        {
            CurrentTaskInstanceInfo.AddErrorCode(exception.ErrorCode);
            CurrentTaskInstanceInfo.Result = exception.Message;
            if (exception.InnerException is DataVaultUnavailabilityException)
            {
                CurrentTaskInstanceInfo.DataVaultUnvailability = true;
            }
            InvokeReconstructionInfoChanged(new SchedulerTaskInterpreterEventArgs
            {
                ItemInstanceInfo = (TaskInstanceInfo)CurrentTaskInstanceInfo.Clone()
            });
            TaskInterpreterLogHelper.LogError(exception);
        }

        protected void InvokeCleanupOtherTaskCommand(SchedulerTaskInterpreterEventArgs e)
        {
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = CleanupOtherTaskCommand;
            if (handler != null) handler(this, e);
        }

        protected virtual void InvokeRenewTaskItemCache(SchedulerTaskInterpreterEventArgs e)
        {
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = RenewTaskItemCache;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// The action state map is copied into a new SortedDictionary, so changes made through the
        /// returned ActionStatus are written to that copy.
        /// </summary>
        protected static ActionStatus GetCurrentTaskActionStatus(TaskAction taskAction,
            ItemActionStates itemActionStates)
        {
            return new ActionStatus(taskAction.ActionId,
                new SortedDictionary<string, string>(itemActionStates.ActionStateMap));
        }
    }
}
