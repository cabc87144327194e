// Stand-in for the discovery server's network service (the server program is not in the first commit): the
// subscription manager and confirming publisher 025's clients call, on the stores of 025 the server keeps.
using System;
using System.Linq;
using System.ServiceModel;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Discovery.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    internal sealed class DiscoveryServer : ISubscriptionManager3, IConfirmingPublisher
    {
        public void UpdateSubscriptions(ServiceInfo info)
        {
            SubscriptionManager.UpdateSubscriptions(info, null, null);
        }

        /// <summary>
        /// The services of <paramref name="type"/>; a client whose tag is still the type's invalidation tag (nothing was
        /// withdrawn since) gets those updated after <paramref name="lastUpdate"/> only.
        /// </summary>
        public ServiceConnectionInfo GetServices(ServiceType type, DateTimeOffset lastUpdate, int tag)
        {
            var publishers = PublisherManager.GetPublishersOfType(type);
            if (tag != PublisherManager.InvalidationTag(type))
                return publishers;
            return new ServiceConnectionInfo(type, publishers.Services.Where(service => service.LastUpdated > lastUpdate));
        }

        public bool Publish(ServiceConnectionInfo connectionInfo)
        {
            var result = PublisherManager.Publish(connectionInfo);
            WcfServiceHost.KeepChanges(new[] { connectionInfo.ServiceType });
            return result.Success;
        }

        public bool Unpublish(ServiceConnectionInfo connectionInfo)
        {
            var result = PublisherManager.Unpublish(connectionInfo);
            WcfServiceHost.KeepChanges(new[] { connectionInfo.ServiceType });
            return result.Success;
        }
    }
}
