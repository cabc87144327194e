/*
 * Exercises the static SubscriptionManager: a host's updates for separate service types are merged
 * into one subscriber, and the host is dropped once no type is left.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Xunit;

namespace Mivotor.Chromeleon.Discovery.Client.Tests
{
    /// <summary>
    /// The subscriber list a discovery server keeps: which hosts are told of which service types.
    /// </summary>
    public class SubscriptionManagerTests
    {
        static void Update(string host, ServiceType type, bool subscribed)
        {
            // Each update carries one type and its flag, and the other two arguments of
            // UpdateSubscriptions are passed as null.
            var subscriber = SubscriptionManager.CreateSubscriberInfo(host, new Dictionary<ServiceType, bool> { { type, subscribed } });
            SubscriptionManager.UpdateSubscriptions(subscriber, null, null);
        }

        [Fact]
        public void SubscriptionsOfHostAreMergedAndHostDroppedWhenNoneIsLeft()
        {
            const string host = "labclient7";
            Update(host, ServiceType.DataVault, true);
            // The second update adds Instrument without dropping DataVault.
            Update(host, ServiceType.Instrument, true);
            Assert.Contains(SubscriptionManager.GetSubscribersToType(ServiceType.DataVault), item => item.Name == host);
            Assert.Contains(SubscriptionManager.GetSubscribersToType(ServiceType.Instrument), item => item.Name == host);

            Update(host, ServiceType.DataVault, false);
            Assert.DoesNotContain(SubscriptionManager.GetSubscribersToType(ServiceType.DataVault), item => item.Name == host);
            // Unsubscribing from one type keeps the host listed exactly once.
            Assert.Single(SubscriptionManager.AllSubscribers, item => item.Name == host);

            Update(host, ServiceType.Instrument, false);
            // Removing the last type removes the host.
            Assert.DoesNotContain(SubscriptionManager.AllSubscribers, item => item.Name == host);
        }
    }
}
