using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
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
            public override void PublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
            {
            }

            public override void UnpublishAsync(ServiceConnectionInfo info, AsyncCallback asyncCallback)
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Thread.Sleep(100);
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
            using (var publisher = new BlockingPublisher(new HungPublishAccess()) { Timeout = TimeSpan.FromSeconds(1) })
            {
                publisher.Publish(info, null, e => publishError = e);
                publisher.Unpublish(info, () => unpublished = true, null);

                Assert.IsType<TimeoutException>(publishError);
                Assert.True(unpublished);
            }
        }

        /// <summary>The names of the services of the type that another program start reads from the local cache file.</summary>
        static string[] NamesReadByAnotherStart(ServiceType type)
        {
            var domain = AppDomain.CreateDomain("Another start", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("type", type);
                domain.DoCallBack(ReadLocalCache);
                return (string[])domain.GetData("names");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void ReadLocalCache()
        {
            var helper = typeof(BlockingPublisher).Assembly.GetType("Mivotor.Chromeleon.Discovery.Client.LocalBackupHelper", true);
            var services = (Collection<ServiceInfo>)helper.GetMethod("GetDiscoveryServices").Invoke(null, new[] { AppDomain.CurrentDomain.GetData("type") });
            AppDomain.CurrentDomain.SetData("names", services.Select(service => service.Name).ToArray());
        }

        [Fact]
        public void LocalChangesAreReadByTheNextProgramStart()
        {
            // The cache folder the installation makes.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Mivotor", "Chromeleon", "Cache"));
            var service = new ServiceInfo("Vault5", "net.tcp://" + Dns.GetHostName() + ":8010/DataVault/Vault5", new XElement("Vault", new XAttribute("Id", "Vault5")));
            BlockingPublisher.UpdateLocalRecentChanges(new ServiceConnectionInfo(ServiceType.DataVault, new[] { service }));

            Assert.Contains("Vault5", NamesReadByAnotherStart(ServiceType.DataVault));
        }
    }
}
