/*
 * Performs the copy for one action on one copy item. It loads the source item from the cache by
 * the item's URL and, for a CopySingleItem action, creates or overwrites the target, throwing
 * CopyException when that does not produce a result.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.CopyItems
{
    internal class ActionItem
    {
        private readonly ActionStatusContext m_ActionContext;

        public ActionItem(ActionStatusContext actionStatusContext)
        {
            m_ActionContext = actionStatusContext;
        }

        public void RunTransaction()
        {
            // The source is loaded for every action type, and new Uri throws UriFormatException
            // for a malformed URL. Action types other than CopySingleItem do nothing further.
            IDataItem sourceItem = m_ActionContext.ItemCacheAdapter.GetItem(new Uri(m_ActionContext.CopyItem.Url));

            if (m_ActionContext.TaskAction is CopySingleItem)
            {
                var taskAction = (CopySingleItem)m_ActionContext.TaskAction;
                string targetUrl = taskAction.TargetUrl;

                // Create / Overwrite item
                IDataItem resultItem = m_ActionContext.ItemCacheAdapter.CreateOrOverwrite(sourceItem, 
                    targetUrl, taskAction.CopyOption, true, out string _);

                // A zero CopyOption counts as failure even if an item came back, so it always
                // raises CopyException.
                bool success = taskAction.CopyOption != 0 && resultItem != null;

                if (!success)
                {
                    throw new CopyException( sourceItem.Url + " -> " + targetUrl + " failed.");
                }
            }
        }
    }
}
