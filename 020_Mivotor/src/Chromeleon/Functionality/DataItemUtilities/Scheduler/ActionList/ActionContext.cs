/*
 * Pairs a scheduler TaskAction with the TaskObjectHandle it applies to. Both are set once in the
 * constructor and read through properties, with the handle exposed under the name Item.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList
{
    public class ActionContext
    {
        private readonly TaskAction m_TaskAction;
        private readonly TaskObjectHandle m_TaskObjectHandle;

        public ActionContext(TaskAction taskAction, TaskObjectHandle taskObjectHandle)
        {
            m_TaskAction = taskAction;
            m_TaskObjectHandle = taskObjectHandle;
        }

        public TaskAction TaskAction
        {
            get { return m_TaskAction; }
        }

        public TaskObjectHandle Item
        {
            get { return m_TaskObjectHandle; }
        }
    }
}
