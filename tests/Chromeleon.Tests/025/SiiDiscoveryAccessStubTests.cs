/*
 * Tests the discovery stub's singleton: which publish and unpublish calls for Updater services
 * raise events for a subscriber. Updaters builds one connection info holding one service per name.
 * Listening subscribes a handler that records each event's service type, clears the record, and
 * runs the test body. Afterwards it unsubscribes and withdraws both updaters, so the shared
 * instance carries no services into the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Xunit;

namespace Mivotor.Chromeleon.Discovery.Client.Tests
{
    /// <summary>
    /// The discovery stub of unit-test mode (the data layer's in-process server uses it).
    /// </summary>
    public class SiiDiscoveryAccessStubTests
    {
        static ServiceConnectionInfo Updaters(params string[] names)
        {
            // Each name gets its own service, with an address built from that name on port 1325.
            return new ServiceConnectionInfo(ServiceType.Updater,
                names.Select(name => new ServiceInfo(name, "net.tcp://" + name + ":1325/Updater", ServiceInfo.CreateServiceDataNode(true, "7.3"))).ToArray());
        }

        /// <summary>Subscribes to <paramref name="type"/>, runs <paramref name="test"/> with the types heard of since, then unsubscribes.</summary>
        static void Listening(ServiceType type, Action<IDiscoveryAccess, List<ServiceType>> test)
        {
            var stub = SiiDiscoveryAccessStub.Instance;
            var heard = new List<ServiceType>();
            EventHandler<DiscoveryEventArgs> handler = (sender, args) => heard.Add(args.ServiceType);
            stub.SubscribeAsync(type, handler, stub.SilentAsyncCallback);
            try
            {
                // Anything heard while subscribing is dropped, so the list holds only what the
                // test body causes.
                heard.Clear();
                test(stub, heard);
            }
            finally
            {
                stub.UnsubscribeAsync(type, handler, stub.SilentAsyncCallback);
                // Both updaters are withdrawn even when the test fails, because the stub instance
                // is shared.
                stub.UnpublishAsync(Updaters("siiupdater1", "siiupdater2"), stub.SilentAsyncCallback);
            }
        }

        [Fact]
        public void EveryServiceOfOnePublishIsStoredAndUnpublished()
        {
            Listening(ServiceType.Updater, (stub, heard) =>
            {
                stub.PublishAsync(Updaters("siiupdater1", "siiupdater2"), stub.SilentAsyncCallback);
                // The events from publishing are cleared, so the next assertion sees only the
                // withdrawal.
                heard.Clear();
                // The second service was stored, so its withdrawal is news.
                stub.UnpublishAsync(Updaters("siiupdater2"), stub.SilentAsyncCallback);
                Assert.NotEmpty(heard);

                stub.PublishAsync(Updaters("siiupdater2"), stub.SilentAsyncCallback);
                // Both services are withdrawn in one call.
                stub.UnpublishAsync(Updaters("siiupdater1", "siiupdater2"), stub.SilentAsyncCallback);
                heard.Clear();
                // Both were withdrawn, so withdrawing the second again is no news.
                stub.UnpublishAsync(Updaters("siiupdater2"), stub.SilentAsyncCallback);
                Assert.Empty(heard);
            });
        }

        [Fact]
        public void SubscriberToAllHearsOfLaterPublish()
        {
            Listening(ServiceType.All, (stub, heard) =>
            {
                stub.PublishAsync(Updaters("siiupdater1"), stub.SilentAsyncCallback);
                // This check comes straight after the call, so the test expects the stub to raise
                // its event before PublishAsync returns.
                Assert.Contains(ServiceType.Updater, heard);
            });
        }
    }
}
