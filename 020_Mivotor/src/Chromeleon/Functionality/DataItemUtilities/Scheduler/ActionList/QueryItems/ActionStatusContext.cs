/*
 * Pairs an action's status, task action and item cache adapter with the query item that action
 * runs on, which is taken from the action context's item.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.QueryItems
{
	internal class ActionStatusContext : ActionStatusContextBase
	{
		private readonly QueryItemResult m_QueryItem;

		public ActionStatusContext(ActionStatus actionStatus, ActionContext actionContext, IItemCacheAdapter itemCacheAdapter)
			: base(actionStatus, actionContext.TaskAction, itemCacheAdapter)
		{
			// The 'as' cast leaves QueryItem null when the context's item is not a
			// QueryItemResult.
			m_QueryItem = actionContext.Item as QueryItemResult;
		}

		public QueryItemResult QueryItem
		{
			get { return m_QueryItem; }
		}
	}
}
