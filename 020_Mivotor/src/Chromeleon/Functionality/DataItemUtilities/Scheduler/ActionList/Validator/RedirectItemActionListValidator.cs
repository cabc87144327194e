/*
 * Checks that every action of a task supports redirected (controller vault) items, and hands out a
 * matching handler only after that check succeeds. Validate writes the outcome to the inherited
 * ValidationResult, and GetActionListHandler relies on it, so the two must be called in that
 * order. The unit-test flag is not used here; it is only forwarded to the handler.
 */
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.Validator
{
    internal class RedirectItemActionListValidator : AbstractActionListValidator
    {
        #region Construction and destruction

        public RedirectItemActionListValidator(TaskInstanceInfo taskInstanceInfo,bool isUnitTest)
        {
            m_TaskInstanceInfo = taskInstanceInfo;
            m_IsUnitTest = isUnitTest;
        }

        #endregion

        #region Overrides of AbstractActionListValidator

        internal override void Validate()
        {
            // An empty action list makes Any false, so such a task is accepted with
            // RunActionsForRedirectedItems.
            if (m_TaskInstanceInfo.Actions.Any(taskAction => !taskAction.SupportsRedirectItems()))
            {
                // The error is logged, not thrown, so callers learn of a rejection only through
                // ValidationResult.
                TaskInterpreterLogHelper.LogError(
                    new TaskActionValidationException(
                        "There is at least one action defined that is not supported for controller vault items."));
                ValidationResult = ActionValidationResult.WrongActionDefinitionForRedirectedItems;
            }
            else
                ValidationResult = ActionValidationResult.RunActionsForRedirectedItems;
        }

        internal override IActionListHandler GetActionListHandler()
        {
            // A null result means validation failed or Validate has not set ValidationResult to
            // RunActionsForRedirectedItems.
            if (ValidationResult != ActionValidationResult.RunActionsForRedirectedItems)
                return null;
            return new ActionListItems(m_TaskInstanceInfo, m_IsUnitTest);
        }

        #endregion

        #region Member variables

        private readonly TaskInstanceInfo m_TaskInstanceInfo;
        private readonly bool m_IsUnitTest;
        #endregion
    }
}
