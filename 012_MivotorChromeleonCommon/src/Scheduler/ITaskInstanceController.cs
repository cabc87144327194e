using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// defines task instance control for manually starting and aborting specific queue item instance
    /// </summary>
    public interface ITaskInstanceController
    {
        /// <summary>
        /// sends a request to abort a task item instance immediately
        /// </summary>
        /// <param name="taskDataObject">task definition object</param>
        void SendStopTaskInstanceRequest(Task taskDataObject);

        /// <summary>
        /// sends a request to start a task item instance immediately
        /// </summary>
        /// <param name="taskDataObject">task definition object</param>
        void SendStartManuallyRequest(Task taskDataObject);
    }
}
