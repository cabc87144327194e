/*
 * Checks that BlockingPublisher, given a discovery access that never answers a publish, times that
 * publish out and then still waits for the unpublish that follows it. HungPublishAccess is that
 * access: its publish drops the callback, and its unpublish answers from the thread pool after 100
 * ms.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Client.Stubs;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using Xunit;

namespace Mivotor.Chromeleon.Discovery.Client.Tests
{
    /// <summary>
    /// The blocking publisher the discovery manager saves maintenance windows with (a publish, then an unpublish).
    /// </summary>
    public class BlockingPublisherTests
    {
        /// <summary>A discovery whose publish never answers and whose unpublish answers after a while.</summary>
        class HungPublishAccess : AbstractDiscoveryAccessStub
        {
            /// <summary>
            /// The callback is never invoked, so only the publisher's timeout ends the call.
            /// </summary>
            public override void PublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
            {
            }

            public override void UnpublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Thread.Sleep(100);
                    // The unpublish completes with no exception after 100 ms, on a pool thread.
                    asyncCallback(new AsyncResult<Exception> { IsCompleted = true });
                });
            }

            protected override bool HasServiceInfoChanged(ServiceConnectionInfo info) { return false; }

            protected override bool HasServiceInfoBeenDeleted(ServiceConnectionInfo info) { return false; }

            public override Collection<ServiceInfo> GetServices(ServiceType type) { return new Collection<ServiceInfo>(); }
        }

        [Fact]
        public void CallAfterTimedOutPublishWaitsForItsOwnCompletion()
        {
            var info = new ServiceConnectionInfo(ServiceType.Workstation, new ServiceInfo[0]);
            Exception publishError = null;
            bool unpublished = false;
            // A one-second timeout keeps the hung publish short.
            using (var publisher = new BlockingPublisher(new HungPublishAccess()) { Timeout = TimeSpan.FromSeconds(1) })
            {
                publisher.Publish(info, null, e => publishError = e);
                // This runs straight after the timed-out publish. The assertions below only hold
                // if it returned after its own callback had fired.
                publisher.Unpublish(info, () => unpublished = true, null);

                Assert.IsType<TimeoutException>(publishError);
                Assert.True(unpublished);
            }
        }
    }
}
