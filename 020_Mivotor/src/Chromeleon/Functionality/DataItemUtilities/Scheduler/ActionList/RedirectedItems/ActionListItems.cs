/*
 * Runs a task's action list against a single redirected item once the base class supplies the task
 * instance's object handle through GetTaskInstanceObjectHandleDone. Each action that supports
 * redirect items is checked against its stored status in ItemActionStates. Only actions whose
 * status says start or restart are run, and each one either removes left-over items or runs in a
 * transaction through an ActionItem. Progress and audit messages are raised as
 * ReconstructionInfoChanged events, and cleanup requests from the ActionItem are passed on. If any
 * action fails, a RunTaskActionsForRedirectedItemFailedException is thrown after all actions have
 * been tried.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    internal class ActionListItems: AbstractActionListHandlerBase
    {
        /// <summary>
        /// Set in GetTaskInstanceObjectHandleDone. RunActionsForItem and the status helpers read
        /// it, so it must be set before they run.
        /// </summary>
        private ItemActionStates m_ItemActionStates;

        /// <summary>
        /// Passed to every ActionItem that is created. It also decides whether the constructor
        /// writes its log line.
        /// </summary>
        private readonly bool m_IsUnitTest;

        public ActionListItems(TaskInstanceInfo taskInstanceInfo, bool isUnitTest)
            : base(taskInstanceInfo)
        {
            m_IsUnitTest = isUnitTest;

            if (!m_IsUnitTest)
            {
                TaskInterpreterLogHelper.LogInfo("No unit test");
            }
        }

        protected override void GetTaskInstanceObjectHandleDone(TaskInstanceObjectHandle taskInstanceObjectHandle)
        {
            m_ItemActionStates = taskInstanceObjectHandle.GetItemActionStates();
            // Only handles that carry a redirected item are accepted. Otherwise the error names
            // the type of the handle's object.
            if (m_ItemActionStates.RedirectedItem == null)
            {
                throw new NotSupportedTaskObjectHandleException(
                    String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.ErrorUnsupportedItemTypeRedirectedItem,
                        taskInstanceObjectHandle.ObjectHandle.Type));
            }

            // A failure is raised only after every action has been tried, as a single exception
            // that names the redirected item's URL.
            if (!RunActionsForItem(CurrentTaskInstanceInfo.Actions))
            {
                throw new RunTaskActionsForRedirectedItemFailedException(
                    String.Format(CultureInfo.CurrentCulture,
                                  Resources.ErrorRedirectedItemAtLeastOneActionFailed,
                                  m_ItemActionStates.RedirectedItem.Url));
            }
        }


        /// <summary>
        /// Actions that do not support redirect items count as "Success" without running, and since
        /// handled stays false they produce no message. Example: with three actions where only the
        /// second runs and fails, the single message is "[2 / 3] Failure - &lt;url&gt;" and the
        /// method returns false.
        /// </summary>
        private bool RunActionsForItem(IEnumerable<TaskAction> globalActions)
        {
            // The sequence is counted once up front so that each message can show the total as "[i
            // / n]".
            var numberOfActions = globalActions.Count();
            var isSucces = true;
            var actionIndex = 0;

            foreach (var taskAction in globalActions)
            {
                actionIndex++;
                var progress = new AuditTrailProgress { Action = taskAction, Error = null };
                var handled = false;
                string value;
                if (taskAction.SupportsRedirectItems() && !RunSupportedTask(taskAction, out handled))
                {
                    isSucces = false;
                    value = "Failure";
                }
                else
                {
                    value = "Success";
                }

                // A message is sent only for actions actually started or restarted in this run;
                // skipped actions leave no progress entry.
                if (handled)
                {
                    progress.Text = String.Format("[{1} / {2}] {3} - {0}", m_ItemActionStates.RedirectedItem.Url, actionIndex, numberOfActions, value);

                    TaskInterpreterLogHelper.LogInfo(String.Format("{0} {1} {2}", taskAction.ActionType, taskAction.ActionId, progress.Text));

                    var message = new SchedulerTaskInterpreterEventArgs { Message = progress };
                    InvokeReconstructionInfoChanged(message);
                }
            }
            return isSucces;
        }


        /// <summary>
        /// When the stored status says not to start or restart, started is false and the result is
        /// true, so an action already done counts as a success.
        /// </summary>
        private bool RunSupportedTask(TaskAction taskAction, out bool started)
        {
            var restartableAction = GetCurrentTaskActionStatus(taskAction, m_ItemActionStates);

            if (restartableAction.StartOrRestart())
            {
                started = true;

                var actionStatusContext = GetRedirectItemActionStatusContext(taskAction, restartableAction);

                return StartOrRestartAction(actionStatusContext);
            }
            
            started = false;
            return true;
        }

        private ActionStatusContext GetRedirectItemActionStatusContext(TaskAction taskAction, ActionStatus actionStatus)
        {
            var actionContext = GetRedirectedItemActionContext(taskAction, m_ItemActionStates);
            return new ActionStatusContext(actionStatus, actionContext, ItemCacheAdapter);
        }

        private static ActionContext GetRedirectedItemActionContext(TaskAction taskAction, ItemActionStates itemActionStates)
        {
            return new ActionContext(taskAction, itemActionStates.RedirectedItem);
        }

        /// <summary>
        /// Runs one action, times it and updates its status. The action is marked done only if the
        /// run finishes without an exception.
        /// </summary>
        private bool StartOrRestartAction(ActionStatusContext actionStatusContext)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            var result = true;

            // The status is reset before the ActionItem is created. A
            // TaskInstanceErrorExceptionBase thrown later therefore leaves the status updated from
            // that exception rather than marked done.
            actionStatusContext.ActionStatus.InitOrResetStatus();

            ActionItem<Task, TaskInstanceInfo, string> actionItem = null;
            try
            {
                actionItem = GetActionItem(actionStatusContext, m_IsUnitTest);

                // In cleanup mode the ActionItem only removes left-over items. Otherwise it runs
                // its transaction, and its XVaultUrl and OriginalBasemethodUrl are copied to the
                // task instance.
                if (actionStatusContext.ActionStatus.CleanUpOldItems())
                {
                    actionItem.AuditTrailMessageChanged += OnAuditTrailMessageChanged;
                    actionItem.RemoveLeftItems();
                }
                else
                {
                    //Run inside write transction and update algo state accordingly
                    actionItem.AuditTrailMessageChanged += OnAuditTrailMessageChanged;
                    actionItem.CleanupOtherTaskCommand += ActionItemCleanupOtherTaskCommand;
                    actionItem.RunTransaction();
                    CurrentTaskInstanceInfo.XVaultUrl = actionItem.XVaultUrl;
                    CurrentTaskInstanceInfo.OriginalUrl = actionItem.OriginalBasemethodUrl;
                }

                actionStatusContext.ActionStatus.SetIsDone();

                // The notification is sent whenever both URLs are set on the task instance, and
                // those values may have been stored by an earlier action.
                if (CurrentTaskInstanceInfo.XVaultUrl != null && CurrentTaskInstanceInfo.OriginalUrl != null)
                {
                    InvokeReconstructionInfoChanged(
                        new SchedulerTaskInterpreterEventArgs
                        {
                            ItemInstanceInfo =
                                CurrentTaskInstanceInfo.Clone() as TaskInstanceInfo,
                            Message = new AuditTrailProgress
                            {
                                Action = null,
                                Error = null,
                                Text = Resources.SmartXMethodsUrlNotification
                            }
                        });
                }
            }
            catch (TaskInstanceErrorExceptionBase exception)
            {
                // Only TaskInstanceErrorExceptionBase is caught. Other exceptions leave the method
                // after the finally block runs, so the timing line is not logged for them.
                result = false;
                actionStatusContext.ActionStatus.Update(exception);
                InvokeReconstructionInfo(exception);
            }
            finally
            {
                // Runs whether the action succeeded or threw, so the finished ActionItem stops
                // calling back into this handler.
                if (actionItem != null)
                {
                    actionItem.CleanupOtherTaskCommand -= ActionItemCleanupOtherTaskCommand;
                    actionItem.AuditTrailMessageChanged -= OnAuditTrailMessageChanged;
                }
            }

            stopWatch.Stop();
            TaskInterpreterLogHelper.LogInfo(string.Format("Time to run one action: {0} ms", stopWatch.ElapsedMilliseconds));

            return result;
        }

        #region Private events Handlers

        /// <summary>
        /// Progress is updated only when the event carries a value, while Result always takes the
        /// message.
        /// </summary>
        private void OnAuditTrailMessageChanged(object sender, AuditTrailEventArgs e)
        {
            if (e.Progress != null)
            {
                CurrentTaskInstanceInfo.Progress = e.Progress;
            }

            CurrentTaskInstanceInfo.Result = e.Message;

            var message = new SchedulerTaskInterpreterEventArgs
            {
                ItemInstanceInfo = CurrentTaskInstanceInfo.Clone() as TaskInstanceInfo,
                Message = new AuditTrailProgress
                {
                    Action = e.Action,
                    Error = null,
                    Text = e.Message
                },
            };

            InvokeReconstructionInfoChanged(message);
        }

        private void ActionItemCleanupOtherTaskCommand(object sender, SchedulerTaskInterpreterEventArgs e)
        {
            InvokeCleanupOtherTaskCommand(e);
        }
        #endregion


        #region testable services

        /// <summary>
        /// Creates a new ActionItem for each started action; nothing is reused between actions.
        /// </summary>
        private static ActionItem<Task, TaskInstanceInfo, string> GetActionItem(ActionStatusContext actionStatusContext, bool isUnitTest)
        {
            return new ActionItem<Task, TaskInstanceInfo, string>(actionStatusContext, isUnitTest);
        }

        #endregion
    }
}
