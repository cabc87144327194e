/*
 * Validates a task instance's actions for query items in two passes: first every action must
 * support query items, then no Copy may follow a Move. Only the success verdict lets
 * GetActionListHandler return a handler.
 */
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.QueryItems;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.Validator
{
	internal class QueryItemActionListValidator: AbstractActionListValidator
	{
		private readonly TaskInstanceInfo m_TaskInstanceInfo;

		public QueryItemActionListValidator(TaskInstanceInfo taskInstanceInfo)
		{
			m_TaskInstanceInfo = taskInstanceInfo;
		}

		internal override void Validate()
		{
			var taskActions = m_TaskInstanceInfo.Actions;
			// The actions are turned into an array once, unless they already are one, so both
			// passes walk the same items without enumerating the source twice.
			var taskActionsAsArray = taskActions as TaskAction[] ?? taskActions.ToArray();
			if (taskActionsAsArray.Any(taskAction => !taskAction.SupportsQueryItems()))
			{
				TaskInterpreterLogHelper.LogError(new TaskActionValidationException("There is at least one action defined that is not supported for query result items."));
				ValidationResult = ActionValidationResult.WrongActionDefinitionForQueryItems;
			}
			else
			{
				bool moveItemsWasRun = false;
				// For example, Copy then Move passes, while Move then Copy stops at the Copy with
				// an order error. Other action types are ignored by this pass.
				foreach (var taskAction in taskActionsAsArray)
				{
					switch (taskAction.ActionType)
					{
						case ActionType.Move:
							moveItemsWasRun = true;
							break;
						case ActionType.Copy:
							if (moveItemsWasRun)
							{
								//It is not possible to copy the query items if the move action was already defined before
								//Then the items are already moved to another folder
								TaskInterpreterLogHelper.LogError(new TaskActionValidationException("Source items can't be moved before they are copied later on."));
								ValidationResult = ActionValidationResult.WrongActionDefinitionOrderForQueryItems;
								// Returning here keeps the order error from being overwritten by
								// the success value set after the loop.
								return;
							}								
							break;
					}
				}
				ValidationResult = ActionValidationResult.RunActionsForQueryItems;
			}
		}

		internal override IActionListHandler GetActionListHandler()
		{
			// Both rejection verdicts give null.
			if (ValidationResult != ActionValidationResult.RunActionsForQueryItems)
			{
				return null;
			}
			return new ActionListItems(m_TaskInstanceInfo);
		}
	}
}
