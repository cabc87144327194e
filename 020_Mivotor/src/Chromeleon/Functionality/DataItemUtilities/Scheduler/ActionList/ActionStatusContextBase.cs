/*
 * Bundles the status, task action and item cache adapter that one action run needs and exposes
 * them read-only. The fields are protected so that subclasses can add item-specific data, as
 * ActionStatusContext does with its copy item.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList
{
    internal class ActionStatusContextBase
    {
        protected ActionStatus InternalActionStatus;
        protected TaskAction InternalTaskAction;
        protected IItemCacheAdapter InternalItemCacheAdapter;

        /// <summary>
        /// The arguments are stored as given, with no null checks.
        /// </summary>
        protected ActionStatusContextBase(ActionStatus actionStatus, TaskAction taskAction,
            IItemCacheAdapter itemCacheAdapter)
        {
            InternalActionStatus = actionStatus;
            InternalTaskAction = taskAction;
            InternalItemCacheAdapter = itemCacheAdapter;
        }

        public ActionStatus ActionStatus
        {
            get { return InternalActionStatus; }
        }

        public TaskAction TaskAction
        {
            get { return InternalTaskAction; }
        }

        public IItemCacheAdapter ItemCacheAdapter
        {
            get { return InternalItemCacheAdapter; }
        }
    }
}
