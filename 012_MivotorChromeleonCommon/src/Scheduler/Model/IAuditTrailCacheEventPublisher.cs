/*
 * Lets callers register and unregister subscribers for audit trail cache events, where each call
 * names one subscriber and the event type it concerns.
 */
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;

namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    public interface IAuditTrailCacheEventPublisher
    {
        void Subscribe(IAuditTrailCacheEventSubscriber subscriber, AuditTrailCacheEventType eventType);
        void Unsubscribe(IAuditTrailCacheEventSubscriber subscriber, AuditTrailCacheEventType eventType);
    }
}
