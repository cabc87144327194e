using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.QueryItems
{
	/// <summary>
	/// Executes all supported <see cref="TaskAction"/>s for one single <see cref="QueryResult"/>.
	/// </summary>
	internal class ActionListItems : AbstractActionListHandlerBase
	{
		#region Private Members
		/// <summary>
		/// The object handles for DataVaultStatus, QueryItemStatus and all TaskActionStatus
		/// </summary>
		private ItemActionStates m_ItemActionStates;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionListItems"/> class.
		/// </summary>
		/// <param name="taskInstanceInfo">The <see cref="TaskInstanceInfo"/> to handle.</param>
		public ActionListItems(TaskInstanceInfo taskInstanceInfo)
			: base(taskInstanceInfo)
		{
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Handles all <see cref="TaskInstanceObjectHandle"/>s for a <see cref="QueryResult"/> until
		/// the handles are finished.
		/// </summary>
		/// <param name="taskInstanceObjectHandle">The <see cref="TaskInstanceObjectHandle"/> to handle.</param>
		protected override void GetTaskInstanceObjectHandleDone(TaskInstanceObjectHandle taskInstanceObjectHandle)
		{
			// The states are kept in a field because RunSupportedTask and the context builders
			// read them for the current handle.
			m_ItemActionStates = taskInstanceObjectHandle.GetItemActionStates();

			if (m_ItemActionStates.QueryItem == null)
			{
				throw new NotSupportedTaskObjectHandleException(
					string.Format(CultureInfo.CurrentCulture, Resources.ErrorUnsupportedItemTypeQuery,
								  taskInstanceObjectHandle.ObjectHandle.Type));
			}

			// Every action is attempted even after one fails; the exception is raised only once
			// all of them have run.
			if (!RunActionsForItem(CurrentTaskInstanceInfo.Actions))
			{
				throw new RunTaskActionsForRedirectedItemFailedException(
					string.Format(CultureInfo.CurrentCulture,
								  Resources.ErrorQueryItemAtLeastOneActionFailed,
								  m_ItemActionStates.QueryItem.Url));
			}
		}

		#endregion

		#region Private Methods

		private bool RunActionsForItem(IEnumerable<TaskAction> globalActions)
		{
			bool ret = true;
			foreach (TaskAction taskAction in globalActions)
			{
				// Actions that do not support query items are skipped and do not count as
				// failures.
				if (taskAction.SupportsQueryItems())
				{
					if (!RunSupportedTask(taskAction))
					{
						ret = false;
					}
				}
			}
			return ret;
		}

		private bool RunSupportedTask(TaskAction taskAction)
		{
			ActionStatus taskActionStatus = GetCurrentTaskActionStatus(taskAction, m_ItemActionStates);
			// Actions whose status says they are already finished are skipped on a rerun and count
			// as successful.
			if (taskActionStatus.StartOrRestart())
			{
				// Get the context data
				var actionStatusContext = GetQueryItemActionStatusContext(taskAction, taskActionStatus);

				// Run and retrieve result.
				bool result = StartOrRestartAction(actionStatusContext);
				return result;
			}

			// already done.
			return true;
		}

		private ActionStatusContext GetQueryItemActionStatusContext(TaskAction taskAction, ActionStatus taskActionStatus)
		{
			ActionContext actionContext = GetQueryItemActionContext(taskAction, m_ItemActionStates);
			return new ActionStatusContext(taskActionStatus, actionContext, ItemCacheAdapter);
		}

		private static ActionContext GetQueryItemActionContext(TaskAction taskAction, ItemActionStates itemActionStates)
		{
			return new ActionContext(taskAction, itemActionStates.QueryItem);
		}

		/// <summary>
		/// Performs a specified task (copy or move) to a query item of the state query result.
		/// </summary>
		/// <param name="actionStatusContext">The state of a running scheduler task.</param>
		/// <returns>Boolean value, whether the action was successful.</returns>
		private bool StartOrRestartAction(ActionStatusContext actionStatusContext)
		{
			var result = true;

			// Reinit action status for rerun
			actionStatusContext.ActionStatus.InitOrResetStatus();

			ActionItem action = null;
			try
			{
				// Get the create action
				action = GetActionItem(actionStatusContext);
				action.AuditTrailMessageChanged += OnAuditTrailMessageChanged;

				// On cleanup only RemoveLeftItems runs: the copy is not repeated, and only the
				// leftover source of a move is deleted.
				if(actionStatusContext.ActionStatus.CleanUpOldItems())
				{
					// In case of ForceCopy we clean up the loser items.
					action.RemoveLeftItems();
				}
				else
				{
					// Run the copy and save the results
					action.RunTransaction();
				}

				// Mark the different actions as done.
				actionStatusContext.ActionStatus.SetIsDone();
			}
			catch (TaskInstanceErrorExceptionBase e)
			{
				result = false;
				actionStatusContext.ActionStatus.Update(e);
				InvokeReconstructionInfo(e);
			}
			finally
			{
				if (action != null)
				{
					action.AuditTrailMessageChanged -= OnAuditTrailMessageChanged;
				}
			}

			return result;
		}

		private void OnAuditTrailMessageChanged(object sender, AuditTrailEventArgs e)
		{
			// Each message overwrites the task result, so the last audit trail message becomes the
			// stored result.
			CurrentTaskInstanceInfo.Result = e.Message;
			AuditTrailProgress auditTrailProgress = new AuditTrailProgress
			{
				Action = e.Action,
				Error = null,
				Text = e.Message
			};

			SchedulerTaskInterpreterEventArgs reconstructionInfoChangedEventArgs = new SchedulerTaskInterpreterEventArgs
			{
				ItemInstanceInfo = (TaskInstanceInfo) CurrentTaskInstanceInfo.Clone(),
				Message = auditTrailProgress
			};

			InvokeReconstructionInfoChanged(reconstructionInfoChangedEventArgs);
		}

		private static ActionItem GetActionItem(ActionStatusContext actionStatusContext)
		{
			return new ActionItem(actionStatusContext);
		}

		#endregion
	}
}
