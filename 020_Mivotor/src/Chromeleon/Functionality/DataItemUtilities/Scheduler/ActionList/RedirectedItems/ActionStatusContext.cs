using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    /// <summary>
    ///     Initializes an instance of <see cref="ActionStatusContext"/>
    /// </summary>
    internal class ActionStatusContext : ActionStatusContextBase
    {
        private readonly RedirectedItem m_RedirectedItem;

        /// <summary>
        ///     Initializes an instance of <see cref="ActionStatusContext"/>
        /// </summary>
        /// <param name="actionStatus">Task action status of the action</param>
        /// <param name="actionContext">The current execution context of the imported action.</param>
        /// <param name="itemCacheAdapter">
        ///     An instance of <see cref="IItemCacheAdapter"/> implementation
        /// </param>
        public ActionStatusContext(ActionStatus actionStatus, ActionContext actionContext, IItemCacheAdapter itemCacheAdapter)
            : base(actionStatus, actionContext.TaskAction, itemCacheAdapter)
        {
            // Null when the action item is not a RedirectedItem; GetTargetUrl then fails for
            // Download actions.
            m_RedirectedItem = actionContext.Item as RedirectedItem;
        }

        /// <summary>
        ///     Gets the current RedirectedItem
        /// </summary>
        public RedirectedItem RedirectedItem => m_RedirectedItem;

        /// <summary>
        ///     Gets the target url of the copy process
        /// </summary>
        /// <param name="controllerVaultItem">
        /// The item that kicked off the task instance. It can by a copy of a sequence, a copy of an injection
        /// or null. Null can be used when the controller vault items is not relevant, i.e. when a redirected
        /// item is to be downloaded.
        /// </param>
        internal string GetTargetUrl(IDataItem controllerVaultItem)
        {
            string targetUrl = string.Empty;
            // Download takes the redirected item's URL; Synchronization and Upload take the
            // original URL of the controller vault sequence; any other action yields an empty
            // string.
            if (InternalTaskAction is Common.Scheduler.Contracts.Data.Actions.Download)
            {
                targetUrl = m_RedirectedItem.Url;
            }
            else if (InternalTaskAction is DownloadBaseMethodFromEWorkflow)
            {
                targetUrl = (InternalTaskAction as DownloadBaseMethodFromEWorkflow).TargetUrl;
            }
            else if (InternalTaskAction is Synchronization || InternalTaskAction is Common.Scheduler.Contracts.Data.Actions.Upload)
            {
                IDataItem item;
                // When multi-threaded local controller vault tasks are allowed, the controller vault item
                // can also be an injection. In the case of the sync based tasks this does not work. In later
                // versions the enqueue might also accept sequences.
                if (controllerVaultItem != null && controllerVaultItem is IInjection)
                {
                    item = controllerVaultItem.Parent;
                }
                else
                {
                    item = controllerVaultItem;
                }

                // A sequence without redirect info or an original URL yields an empty target URL
                // rather than an exception.
                if (item != null && item is ISequence && item.RedirectInfo != null && item.RedirectInfo.OriginalUrl != null)
                {
                    targetUrl = item.RedirectInfo.OriginalUrl.ToString();
                }
            }
            return targetUrl;
        }
    }
}
