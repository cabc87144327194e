/*
 * Adds the copy item to the base action context, taking it from the ActionContext that was passed
 * in.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.CopyItems
{
    internal class ActionStatusContext : ActionStatusContextBase
    {
        private readonly CopyItem m_CopyItem;

        public ActionStatusContext(ActionStatus actionStatus, ActionContext actionContext,
            IItemCacheAdapter itemCacheAdapter)
            : base(actionStatus, actionContext.TaskAction, itemCacheAdapter)
        {
            // The as cast leaves m_CopyItem null when the context's item is not a CopyItem.
            m_CopyItem = actionContext.Item as CopyItem;
        }

        public CopyItem CopyItem
        {
            get { return m_CopyItem; }
        }
    }
}
