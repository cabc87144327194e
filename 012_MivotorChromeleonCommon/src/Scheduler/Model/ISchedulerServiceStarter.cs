namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    using System;
    using Contracts.Data;

    /// <summary>
    /// Watches, starts, stops and reconfigures the scheduler service of one machine.
    /// </summary>
    public interface ISchedulerServiceStarter
    {
    }

    /// <summary>
    /// A service starter that also keeps the scheduler's audit trail and settings.
    /// </summary>
    public interface IAuditTrailController : ISchedulerServiceStarter
    {
    }

    /// <summary>
    /// A node of the task list: a task, or a group without one.
    /// </summary>
    public interface ITaskNodeInfo : IComparable
    {
        Task Task { get; }
    }
}
