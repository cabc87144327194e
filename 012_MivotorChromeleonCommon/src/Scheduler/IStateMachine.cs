namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Defines the interface tobe implemented by diferen scheduler state machines 
    /// </summary>
    public interface IStateMachine 
    {
        /// <summary>
        /// Set when the user cancelled, as opposed to a failure.
        /// </summary>
        bool IsCanceledByUser { get; }

        /// <summary>
        /// Triggers the state machine to change its status 
        /// </summary>
        void ChangeStatus(ITaskInterpreterStatus newStatus);


        /// <summary>
        /// Selects the task item cache that belongs to this machine.
        /// </summary>
        void UseCorrespondingTaskItemCache();

        /// <summary>
        /// Replaces the task item cache.
        /// </summary>
        void RenewTaskItemCache();
    }
}
