/*
 * Handles task instances whose handles carry copy items. For each handle that the base Start
 * passes in, it reads the item's action states, runs every task action that supports copy items
 * and still needs to run, and reports progress for each action it started. A handle without a
 * CopyItem, or with at least one failed action, ends in an exception that the base class turns
 * into a Failed status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.CopyItems
{
    internal class ActionListItems : AbstractActionListHandlerBase
    {
        /// <summary>
        /// Set for each handle at the start of GetTaskInstanceObjectHandleDone and read by the
        /// helpers below, so it must be set before RunActionsForItem runs; between calls it holds
        /// the last handle's states.
        /// </summary>
        private ItemActionStates m_ItemActionStates;

        public ActionListItems(TaskInstanceInfo taskInstanceInfo) : base(taskInstanceInfo)
        {
        }

        protected override void GetTaskInstanceObjectHandleDone(TaskInstanceObjectHandle taskInstanceObjectHandle)
        {
            m_ItemActionStates = taskInstanceObjectHandle.GetItemActionStates();
            if (m_ItemActionStates.CopyItem == null)
            {
                throw new NotSupportedTaskObjectHandleException(string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorUnsupportedItemType, taskInstanceObjectHandle.ObjectHandle.Type));
            }
            // RunActionsForItem returns false when any supported action failed; all actions still
            // ran, and this turns the failure into one exception for the handle.
            if (!RunActionsForItem(CurrentTaskInstanceInfo.Actions))
            {
                throw new RunTaskActionsForRedirectedItemFailedException(string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorCopyItemAtLeastOneActionFailed, m_ItemActionStates.CopyItem.Url));
            }
        }

        private bool RunActionsForItem(IEnumerable<TaskAction> globalActions)
        {
            TaskAction[] taskActions = globalActions as TaskAction[] ?? globalActions.ToArray();
            int taskItemCount = taskActions.Count();
            // Despite its name, this stays true until a supported action fails and never returns
            // to true. Later actions still run after a failure.
            bool executionAborted = true;

            int actionCounter = 0;
            foreach (TaskAction taskAction in taskActions)
            {
                actionCounter++;
                var item = new AuditTrailProgress {Action = taskAction, Error = null};
                bool started = false;
                string status;
                // Actions that do not support copy items count as successes, but since started
                // stays false they produce no progress message.
                if (taskAction.SupportsCopyItems())
                {
                    bool taskIsSupported = RunSupportedTask(taskAction, out started);

                    if (!taskIsSupported)
                    {
                        executionAborted = false;
                        status = "Failure";
                    }
                    else
                    {
                        status = "Success";
                    }
                }
                else
                {
                    status = "Success";
                }
                // Only actions that actually ran report progress. For action 2 of 3 that
                // succeeded, the text reads "[2 / 3] Success - " followed by the item URL.
                if (started)
                {
                    item.Text = string.Format("[{1} / {2}] {3} - {0}", m_ItemActionStates.CopyItem.Url, actionCounter,
                        taskItemCount, status);
                    TaskInterpreterLogHelper.LogInfo(
                        string.Format("{0} {1} {2}", taskAction.ActionType, taskAction.ActionId, item.Text));
                    var e = new SchedulerTaskInterpreterEventArgs {Message = item};
                    InvokeReconstructionInfoChanged(e);
                }
            }
            return executionAborted;
        }

        private bool RunSupportedTask(TaskAction taskAction, out bool started)
        {
            ActionStatus actionStatus = GetCurrentTaskActionStatus(taskAction, m_ItemActionStates);
            // An action whose status is "Done" is skipped: it reports success with started set to
            // false.
            if (actionStatus.StartOrRestart())
            {
                var actionStatusContext = GetCopyItemActionStatusContext(taskAction, actionStatus);
                started = true;
                return StartOrRestartAction(actionStatusContext);
            }
            started = false;
            return true;
        }

        private ActionStatusContext GetCopyItemActionStatusContext(TaskAction taskAction, ActionStatus taskActionStatus)
        {
            ActionContext actionContext = GetCopyItemActionContext(taskAction, m_ItemActionStates);
            return new ActionStatusContext(taskActionStatus, actionContext, ItemCacheAdapter);
        }

        private static ActionContext GetCopyItemActionContext(TaskAction taskAction,
            ItemActionStates itemActionStates)
        {
            return new ActionContext(taskAction, itemActionStates.CopyItem);
        }

        private bool StartOrRestartAction(ActionStatusContext actionStatusContext)
        {
            bool noErrorOccurred = true;
            // The status is reset before the copy runs. If the copy throws an exception that is
            // not caught here, the status is left at "".
            actionStatusContext.ActionStatus.InitOrResetStatus();

            try
            {
                ActionItem copyItemAction = GetActionItem(actionStatusContext);
                copyItemAction.RunTransaction();
                actionStatusContext.ActionStatus.SetIsDone();
            }
            catch (TaskInstanceErrorExceptionBase taskInstanceErrorExceptionBase)
            {
                noErrorOccurred = false;
                actionStatusContext.ActionStatus.Update(taskInstanceErrorExceptionBase);
                // Besides the action status, this records the error code and message on the shared
                // task info and raises an event for it.
                InvokeReconstructionInfo(taskInstanceErrorExceptionBase);
            }
            return noErrorOccurred;
        }

        private static ActionItem GetActionItem(ActionStatusContext actionStatusContext)
        {
            return new ActionItem(actionStatusContext);
        }
    }
}
