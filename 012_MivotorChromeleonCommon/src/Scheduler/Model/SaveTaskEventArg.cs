/*
 * Event data for TaskSaved: it holds the task passed to SaveTask in a read-only field and exposes
 * it through the Task property.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    public class SaveTaskEventArg : EventArgs
    {
        private readonly Task m_Task;

	    public SaveTaskEventArg(Task task)
        {
            m_Task = task;
        }

        public Task Task
        {
            get { return m_Task; }
        }

    }
}    
