/*
 * Picks the validator that checks a task instance's action list; the caller then runs Validate and
 * asks for a handler. The factory branches first on whether the instance has source items and then
 * on the source item type. Every subclass stores its verdict in ValidationResult, which
 * GetActionListHandler and GetReadableValidationResult read, so Validate must run before either of
 * them.
 */
using System.Linq;
using System.Resources;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.Validator;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
	internal abstract class AbstractActionListValidator
	{
		internal abstract void Validate();
		internal abstract IActionListHandler GetActionListHandler();

		public static AbstractActionListValidator GetActionValidatorOfTaskInstanceInfo(ref TaskInstanceInfo taskInstanceInfo, Task task)
		{
			if (taskInstanceInfo.HasNoSourceItems())
			{
				//Can be a query item as target item 
				if (task.Definition.ObjectHandles.Count() != 0)
				{
					// Without source items, only the first object handle of the definition is
					// checked: a query item with a non-empty Url still gets the query validator,
					// and anything else falls through to the no-source validator.
					var taskObjectHandle = task.Definition.ObjectHandles.FirstOrDefault();
					var queryItem = taskObjectHandle as Common.Scheduler.Contracts.Data.ObjectHandles.QueryItem;
					if (queryItem != null && !string.IsNullOrEmpty(queryItem.Url))
					{
						return new QueryItemActionListValidator(taskInstanceInfo);
					}
				}
				
				// Only this branch forwards the caller's variable by ref, so only this constructor
				// can reassign it.
				return new NoSourceItemActionListValidator(ref taskInstanceInfo);
			}
			var TaskItemSubFolder = taskInstanceInfo.GetSourceItemType();
			if (IsRedirectSourceItem(TaskItemSubFolder))
			{
				return new RedirectItemActionListValidator(taskInstanceInfo, task.NeedsUnitTestDataSource);
			}
			if(IsCopyItem(TaskItemSubFolder))
			{
				return new CopyItemActionListValidator(taskInstanceInfo);
			}
			if (IsQueryItem(TaskItemSubFolder))
			{
				return new QueryItemActionListValidator(taskInstanceInfo);
			}
			return new InvalidActionListValidator(TaskItemSubFolder);
		}

		private static bool IsRedirectSourceItem(ObjectHandleType sourceItemType)
		{
			return sourceItemType == ObjectHandleType.RedirectedFolderItem || sourceItemType == ObjectHandleType.RedirectedItem;
		}
		
		private static bool IsCopyItem(ObjectHandleType sourceItemType)
		{
			return sourceItemType == ObjectHandleType.CopyItem;
		} 
		
		private static bool IsQueryItem(ObjectHandleType sourceItemType)
		{
			return sourceItemType == ObjectHandleType.QueryItem;
		} 
		
		protected ActionValidationResult ValidationResult { get; set; }

		internal virtual string GetReadableValidationResult()
		{
			var rm = new ResourceManager("Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Resources",
				typeof(AbstractActionListValidator).Assembly);
			// A result that prints as RunActionsForCopyItems looks up the key
			// ActionValidationResult_RunActionsForCopyItems; a missing key makes GetString return
			// null.
			string enumValueString = string.Format("ActionValidationResult_{0}", ValidationResult);
			return rm.GetString(enumValueString);
		}
	}
}
