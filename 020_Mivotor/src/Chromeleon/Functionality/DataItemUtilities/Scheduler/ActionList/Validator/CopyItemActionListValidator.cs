/*
 * Checks that every action of a task instance supports copy items, and only then hands out an
 * action list handler over the same instance.
 */
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.CopyItems;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.Validator
{
	internal class CopyItemActionListValidator : AbstractActionListValidator
	{
		private readonly TaskInstanceInfo m_TaskInstanceInfo;

		public CopyItemActionListValidator(TaskInstanceInfo taskInstanceInfo)
		{
			m_TaskInstanceInfo = taskInstanceInfo;
		}

		internal override void Validate()
		{
			var taskActions = m_TaskInstanceInfo.Actions;
			// One unsupported action rejects the whole list; an empty action list passes, since
			// Any over no items is false.
			if (taskActions.Any(taskAction => !taskAction.SupportsCopyItems()))
			{
				TaskInterpreterLogHelper.LogError(new TaskActionValidationException("There is at least one action defined that is not supported for query result items."));
				ValidationResult = ActionValidationResult.WrongActionDefinitionForCopyItems;
			}
			else
			{
				ValidationResult = ActionValidationResult.RunActionsForCopyItems;
			}
		}

		internal override IActionListHandler GetActionListHandler()
		{
			// Any result other than success yields null, so callers must check for null before
			// running actions.
			if (ValidationResult != ActionValidationResult.RunActionsForCopyItems)
			{
				return null;
			}
			return new ActionListItems(m_TaskInstanceInfo);
		}
	}
}
