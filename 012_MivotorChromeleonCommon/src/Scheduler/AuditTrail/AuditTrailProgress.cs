/*
 * Mutable record pairing a text message with an ErrorCode and the TaskAction it concerns, used for
 * audit-trail progress.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    public class AuditTrailProgress
    {
        public string Text { get; set; }

        public ErrorCode Error { get; set; }

        public TaskAction Action { get; set; }
    }
}
