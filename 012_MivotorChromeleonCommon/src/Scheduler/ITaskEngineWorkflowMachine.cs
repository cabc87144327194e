using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// defines the task engines workflow machine 
    /// </summary>
    public interface ITaskEngineWorkflowMachine : ITaskScheduleEngine
    {
        /// <summary>
        /// Triggers the state machine to change its status
        /// </summary>
        void ChangeStatus(ITaskEngineStatus newStatus);
    }
}
