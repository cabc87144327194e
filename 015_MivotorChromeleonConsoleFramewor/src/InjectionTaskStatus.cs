namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// Identifies the status of a single injection report query.
    /// </summary>
    public enum InjectionTaskStatus
    {
        /// <summary>
        /// The task completed successfully.
        /// </summary>
        Succeeded,

        /// <summary>
        /// The task failed. The failure message will be available via ITask.FailureMessage.
        /// </summary>
        Failed,

        /// <summary>
        /// The injection referenced does not exist.
        /// </summary>
        InjectionMissing,
    }
}
