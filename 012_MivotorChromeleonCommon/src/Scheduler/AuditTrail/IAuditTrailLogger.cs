/*
 * Writes audit trail entries: a ready-made entry, a task action or task progress for a task
 * instance, or a free-standing action with a message. Implementations are disposable.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Model;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    public interface IAuditTrailLogger : System.IDisposable
    {
        void Append(AuditTrailEntry entry);
        void Append(Task task, ITaskInstanceInfo taskInstance, string action);
        void Append(Task task, ITaskInstanceInfo taskInstance, AuditTrailProgress progress);
        void Append(string action, string message);
    }
}
