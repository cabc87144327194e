/*
 * Checks whether a task's actions can run with an empty source item list, and hands out a matching
 * handler only when they can. Validate stores its verdict in the inherited ValidationResult.
 * GetActionListHandler reads that value, so Validate has to run first. The task instance info is
 * held in a field and later passed on by reference.
 */
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.Validator
{
    internal class NoSourceItemActionListValidator : AbstractActionListValidator
    {
        #region Construction and destruction
        public NoSourceItemActionListValidator(ref TaskInstanceInfo taskInstanceInfo)
        {
            m_TaskInstanceInfo = taskInstanceInfo;
        }

        #endregion

        #region Overrides of AbstractActionListValidator
        internal override void Validate()
        {
            TaskInstanceInfo taskInstanceInfo = m_TaskInstanceInfo;
            // Any returns false on an empty action list, so a task with no actions passes and gets
            // RunActionsForNoSourceItems.
            if (taskInstanceInfo.Actions.Any(taskAction => !taskAction.CanStartWithoutSourceItems()))
            {
                // A failing action is logged as an error instead of thrown, and the outcome is
                // reported only through ValidationResult.
                TaskInterpreterLogHelper.LogError(
                    new TaskActionValidationException(
                        "There is at least one action defined that does not support an empty source item list."));
                ValidationResult = ActionValidationResult.WrongActionDefinitionForForNoSourceItems;
            }
            else
                ValidationResult = ActionValidationResult.RunActionsForNoSourceItems;
        }

        internal override IActionListHandler GetActionListHandler()
        {
            // Returns null for any result other than success, including when Validate has not set
            // ValidationResult to RunActionsForNoSourceItems.
            if (ValidationResult != ActionValidationResult.RunActionsForNoSourceItems)
                return null;
            // Passing the field by ref lets the handler's constructor read or replace the value
            // stored in this validator.
            return new ActionList.NoSourceItems.NoSourceItems(ref m_TaskInstanceInfo);
        }

        #endregion

        #region Member Variables

        private TaskInstanceInfo m_TaskInstanceInfo;

        #endregion
    }
}
