namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    /// <summary>
    /// What the audit trail records about one run of a task or one change of the task list.
    /// </summary>
    public interface ITaskInstanceInfo
    {
        string Result { get; }

        string LocalizedStatusString { get; }
    }
}
