namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    /// <summary>
    /// A change made to the task list, as shown in the scheduler's audit trail.
    /// </summary>
    public enum TaskListOperationType
    {
        Unknown,
        Created,
        Deleted,
        Updated,
        Disabled,
        Enabled
    }
}
