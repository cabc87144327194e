using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// The state machine that interprets a task; its states reach it through
    /// <see cref="ITaskInterpreterStatus.Machine"/>.
    /// </summary>
    public interface IInterpreterMachine
    {
        /// <summary>
        /// The task being interpreted.
        /// </summary>
        Task TaskDefinition { get; }

        /// <summary>
        /// The instance info of the running task.
        /// </summary>
        TaskInstanceInfo RunningTaskStatus { get; set; }

        /// <summary>
        /// The planned downtimes of the data vaults; null when unknown.
        /// </summary>
        IDataVaultUnavailabilityDataCache DataVaultUnavailabilityCache { get; }

        /// <summary>
        /// The access to the older data system the scheduler hands over.
        /// </summary>
        IChromeleonLegacyAccess ChromeleonLegacyAccess { get; }

        /// <summary>
        /// True once the user cancelled the task.
        /// </summary>
        bool IsCanceledByUser { get; }

        /// <summary>
        /// Moves the machine to <paramref name="newStatus"/> and runs it.
        /// </summary>
        void ChangeStatus(ITaskInterpreterStatus newStatus);

        /// <summary>
        /// Makes the task's item cache the current one.
        /// </summary>
        void UseCorrespondingTaskItemCache();

        /// <summary>
        /// Replaces the task's item cache by a new one.
        /// </summary>
        void RenewTaskItemCache();
    }
}
