using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.Scheduler.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Defines the interface of a task schedule worker.
    /// </summary>
    public interface ISchedulerTaskInterpreter : IDisposable
    {
        /// <summary>
        /// Notify Subscriber of Status Changes.
        /// </summary>
        event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;

        /// <summary>
        /// Asks the subscriber to clean up another task.
        /// </summary>
        event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        /// <summary>
        /// Gets the task (scheduler item type) on which this scheduler worker acts upon.
        /// </summary>
        Task TaskDefinition { get; }

        /// <summary>
        /// Gets or sets the item instance which is represented with the worker.
        /// </summary>
        TaskInstanceInfo RunningTaskStatus { get; set; }   
        
        /// <summary>
        /// The cache instance which must be used for not synchronized access of task instance cache.
        /// </summary>
        IDataVaultUnavailabilityDataCache DataVaultUnavailabilityCache { get; set; }

        /// <summary>
        /// Gets or sets a legacy access object
        /// </summary>
        IChromeleonLegacyAccess ChromeleonLegacyAccess { get; set; }

        /// <summary>
        /// Starts the task.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops and closes the task.
        /// </summary>
        void StopAndClose();

        /// <summary>
        /// Cancels the task(s).
        /// </summary>
        void Cancel();
    }
}
