/*
 * Builds a task interpreter from a task and its instance info.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public interface ISchedulerTaskInterpreterFactory
    {
        ISchedulerTaskInterpreter Create(Task item, TaskInstanceInfo itemInstanceInfo);
    }
}
