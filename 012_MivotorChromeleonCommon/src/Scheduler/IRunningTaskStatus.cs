using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{    
    /// <summary>
    /// defines the functionality of a running task step instance
    /// </summary>
    interface IRunningTaskStatus : ICloneable
    {
        /// <summary>
        /// event of reconstruction info changing
        /// </summary>
        event EventHandler<ReconstructionInfoChangedEventArgs<Task, TaskInstanceInfo>> ReconstructionInfoChanged;

        /// <summary>
        /// Asks the subscriber to clean up another task.
        /// </summary>
        event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;
        
        /// <summary>
        /// gets or sets the running task machine
        /// [note: changing the machine alters also the <see cref="Name"/>]
        /// </summary>
        RunningTask Machine { get; set; }

        /// <summary>
        /// gets the status name
        /// </summary>
        RunningTaskStatus Name { get; }
        
        /// <summary>
        /// gets the item
        /// </summary>
        Task Item { get; }

        /// <summary>
        /// gets the item instance info
        /// </summary>
        TaskInstanceInfo ItemInstanceInfo { get; }
        
        /// <summary>
        /// results TRUE if the status transformation chain was broken
        /// </summary>
        bool Stopped { get; }

        /// <summary>
        /// transforms the task instance to the next sequence execution step
        /// </summary>
        void Transform();

        /// <summary>
        /// updates the <see cref="TaskInstanceInfo"/> object from the machine and notifies the subscribers
        /// </summary>
        void UpdateInstanceInfo();

        /// <summary>
        /// Stops this instance and breaks the transformation chain, so Stopped becomes true.
        /// </summary>
        void Stop();

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        void Cancel();
    }
}
