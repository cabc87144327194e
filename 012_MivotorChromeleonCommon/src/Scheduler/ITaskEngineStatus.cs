using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Model;


namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// defines the common interface of the different task engine states 
    /// </summary>
    public interface ITaskEngineStatus : IInstrumentTaskScheduleEngine
    {
        /// <summary>
        /// gets the status name
        /// </summary>
        EngineStates Name { get; }

        /// <summary>
        /// gets the engine whose state is handled
        /// </summary>
        ITaskEngineWorkflowMachine Engine { get; }

        /// <summary>
        /// gets or sets the task data queues
        /// <note>sharing the same instance with other instances of the different engine states</note>
        /// </summary>
        TaskDataQueues TaskDataQueues { get; set; }
    }
}
