/*
 * Callbacks for the start and the end of an audit trail cache refresh, each with the standard
 * sender-and-args event handler signature.
 */
using System;


namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    public interface IAuditTrailCacheEventSubscriber
    {
        void OnRefreshStarted(object sender, EventArgs args);

        void OnRefreshFinished(object sender, EventArgs args);
    }
}
