/*
 * Task-list entry that records an operation done on a task. The supplied message becomes Result,
 * and the operation type is turned into localized status text each time it is read.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    public class TaskListOperation : ITaskInstanceInfo
    {
        private readonly TaskListOperationType m_TaskListOperationType;
        private readonly string m_Message;

        public TaskListOperation( TaskListOperationType taskListOperationType, string message)
        {
            m_TaskListOperationType = taskListOperationType;
            m_Message = message;
        }

        public string Result => m_Message;

        public string LocalizedStatusString => m_TaskListOperationType.ToLocalizedString();
    }
}
