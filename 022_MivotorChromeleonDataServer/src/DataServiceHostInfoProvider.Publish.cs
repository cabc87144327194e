using System;
using System.Threading;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Publishing and unpublishing of the host's discovery entry (the rest of the class is in
    /// DataServiceHostInfoProvider.cs).
    /// </summary>
    internal partial class DataServiceHostInfoProvider
    {
        /// <summary>
        /// Publishes the entry the given creator builds. An online entry is first checked against
        /// the published ones: a duplicate is written once to the station audit trail and thrown.
        /// A synchronous publish waits for discovery; when it fails, the entry is unpublished and
        /// the failure thrown.
        /// </summary>
        public void Publish(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb,
                            DataServiceHost.PublishSync synchronous, IServiceInfoProvider serviceInfoCreator)
        {
            if (IsRegistered(registered))
            {
                try
                {
                    ThrowIfDuplicatePublicationsFound();
                    m_DuplicateAlreadyLogged = false;
                }
                catch (DuplicatePublicationException e)
                {
                    if (!m_DuplicateAlreadyLogged)
                    {
                        m_DuplicateAlreadyLogged = TryLogDuplicatePublicationToStationAuditTrail(e, DiscoveryAccess.Source.DefaultOrgUnit);
                    }
                    throw;
                }
            }

            var connectionInfo = new ServiceConnectionInfo(DiscoveryServiceType, new[] { serviceInfoCreator.CreateDiscoveryServiceInfo(registered, accessDb) });
            if (DoPublishAsync(synchronous))
            {
                DiscoveryAccess.PublishAsync(connectionInfo, result => result.CheckAsyncResult(PublishSuccessHandler, PublishFailHandler));
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                DiscoveryAccess.PublishAsync(connectionInfo, result =>
                {
                    result.CheckAsyncResult(PublishSuccessHandler, e => error = e);
                    done.Set();
                });
                done.WaitOne();
            }
            if (error != null)
            {
                PublishFailHandler(error);
                TryUnpublishCurrentHostInfo();
                throw error;
            }
        }

        /// <summary>
        /// Removes the host's entry from discovery.
        /// </summary>
        public void Unpublish()
        {
            var connectionInfo = new ServiceConnectionInfo(DiscoveryServiceType, new[] { CreateDiscoveryServiceInfo(DataServiceHost.PublishAction.Offline) });
            DiscoveryAccess.UnpublishAsync(connectionInfo, DiscoveryAccess.SilentAsyncCallback);
        }
    }
}
