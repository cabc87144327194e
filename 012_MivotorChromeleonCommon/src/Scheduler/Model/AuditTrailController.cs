/*
 * Gives a client the audit trail and the scheduler settings through the admin scheduler client it
 * inherits from SchedulerServiceStarterModel. Entries come from an AuditTrailCache built on that
 * same client. Refreshes run on the thread pool, and RefreshAuditTrail returns before they finish,
 * so callers learn when a refresh starts and ends by subscribing to the cache's events. Settings
 * are read or changed with a direct client call each time.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    using System.Threading;
    using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
    using Mivotor.Chromeleon.Common.Scheduler.Clients;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

    public class AuditTrailController : SchedulerServiceStarterModel, IAuditTrailController
    {
        private readonly AuditTrailCache m_AuditTrailCache;

        /// <summary>
        /// Protected, so instances are created only through derived classes; the cache is built
        /// after the base constructor has stored the client it uses.
        /// </summary>
        protected AuditTrailController(IAdminSchedulerClient adminSchedulerClient) :base(adminSchedulerClient)
        {
            m_AuditTrailCache = new AuditTrailCache(m_AdminSchedulerClient);
        }

        public AuditTrailEntries AuditTrail
        {
            get
            {
                return m_AuditTrailCache.AuditTrail;
            }
        }

        public SchedulerSettings SchedulerSettings
        {
            get
            {
                // Every read of this property makes a new GetSchedulerSettings call; nothing is
                // cached.
                SchedulerSettingsResponse response = m_AdminSchedulerClient.GetSchedulerSettings();
                return response.Settings;
            }
        }

        public void RefreshAuditTrail(AuditTrailFilter filter)
        {
            // The filter is passed as the work item's state; a null filter makes the queued item
            // do nothing, so no refresh happens and no events are raised for it.
            ThreadPool.QueueUserWorkItem(filterObj =>
                {
                    var aDateTimeFilter = filterObj as AuditTrailFilter;
                    if (aDateTimeFilter != null)
                    {
                        m_AuditTrailCache.Refresh(aDateTimeFilter.From,aDateTimeFilter.To);
                    }
                }, filter);
        }

	    public SchedulerSettings SetAuditTrailExpiry(AuditTrailExpiry expiry)
        {
            var request = new SetSchedulerSettingsRequest
                {
                    AuditTrailExpiry = expiry
                };
            // Returns the settings echoed in the response, not the request, so the caller sees
            // what the server holds after the change.
            var response = m_AdminSchedulerClient.SetSchedulerSettings(request);
            return response.Settings;
        }

        public void Subscribe(IAuditTrailCacheEventSubscriber subscriber, AuditTrailCacheEventType eventType)
        {
            if (subscriber != null)
            {
                // eventType is tested as bit flags, so a value holding both RefreshStarted and
                // RefreshFinished attaches the subscriber to both events; calling this twice
                // attaches it twice, as event delegates are multicast.
                if ((eventType & AuditTrailCacheEventType.RefreshStarted) == AuditTrailCacheEventType.RefreshStarted)
                {
                    m_AuditTrailCache.RefreshStarted += subscriber.OnRefreshStarted;
                }

                if ((eventType & AuditTrailCacheEventType.RefreshFinished) == AuditTrailCacheEventType.RefreshFinished)
                {
                    m_AuditTrailCache.RefreshFinished += subscriber.OnRefreshFinished;
                }
            }
        }

        public void Unsubscribe(IAuditTrailCacheEventSubscriber unsubscriber, AuditTrailCacheEventType eventType)
        {
            if (unsubscriber != null)
            {
                // Each call detaches one attachment for each flag given; a null subscriber is
                // ignored, as in Subscribe.
                if ((eventType & AuditTrailCacheEventType.RefreshStarted) == AuditTrailCacheEventType.RefreshStarted)
                {
                    m_AuditTrailCache.RefreshStarted -= unsubscriber.OnRefreshStarted;
                }

                if ((eventType & AuditTrailCacheEventType.RefreshFinished) == AuditTrailCacheEventType.RefreshFinished)
                {
                    m_AuditTrailCache.RefreshFinished -= unsubscriber.OnRefreshFinished;
                }
            }
        }
    }
}
