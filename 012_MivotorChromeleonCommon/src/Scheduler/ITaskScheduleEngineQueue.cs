using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// task queue specific methods
    /// </summary>
    public interface ITaskScheduleEngineQueue
    {
        /// <summary>
        /// enqueue the task data item
        /// </summary>
        void EnqueueTaskData(Task taskDataObject);

        /// <summary>
        /// remove the task data item from the queue
        /// </summary>
        bool RemoveTaskData(Task taskDataObject);

        /// <summary>
        /// update the task data item
        /// </summary>
        void UpdateTaskData(Task taskDataObject);

        /// <summary>
        /// gets the task data item by its identifier
        /// </summary>
        Task GetTaskDataByIdentifier(Task dataObject);

        /// <summary>
        /// gets the task definition list
        /// </summary>
        IList<Task> GetTaskDataList();

        /// <summary>
        /// gets the task status list
        /// </summary>
        IList<TaskInstanceInfo> GetTaskStatusDataList();

        /// <summary>
        /// gets the task status data object
        /// </summary>
        TaskInstanceInfo GetTaskStatusData(Task taskDataObject);

        /// <summary>
        /// gets the task queue objects filtered by the diagnostic task indentifier type
        /// </summary>
        IList<Task> GetDiagnosticTestTaskList(DiagnosticTaskIdentifier diagnosticTaskIdentifier);
    }
}
