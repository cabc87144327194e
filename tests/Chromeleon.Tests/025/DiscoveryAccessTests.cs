using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using Xunit;

namespace Mivotor.Chromeleon.Discovery.Client.Tests
{
    /// <summary>
    /// The discovery access of a program start: publishing, looking up, and a discovery server
    /// that does not answer. Discovery is process-wide, so these run one after the other.
    /// </summary>
    public class DiscoveryAccessTests
    {
        static readonly string s_Host = Dns.GetHostName();

        static ServiceConnectionInfo DataVault(string name)
        {
            var service = new ServiceInfo(name, "net.tcp://" + s_Host + ":8010/DataVault/" + name, new XElement("Vault", new XAttribute("Id", name)));
            return new ServiceConnectionInfo(ServiceType.DataVault, new[] { service });
        }

        /// <summary>Runs an asynchronous discovery call and returns the error it reported, if any.</summary>
        static Exception Await(Action<AsyncCallback> call)
        {
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                call(result =>
                {
                    result.CheckAsyncResult(() => { }, e => error = e);
                    done.Set();
                });
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)), "the discovery call never completed");
            }
            return error;
        }

        static DiscoveryAccess StartInMemory()
        {
            var access = DiscoveryAccess.Instance;
            access.Initialize(false);
            access.Source = new DiscoveryLocation(FactoryType.MemoryBased, "memory");
            return access;
        }

        [Fact]
        public void LookupHidesServicesFromProcessWithNoUserLoggedOn()
        {
            var access = StartInMemory();
            Assert.Null(Await(callback => access.PublishAsync(DataVault("Vault2"), callback)));

            Assert.False(LogonData.IsLoggedOn);
            Assert.Empty(access.GetServices(ServiceType.DataVault));
        }

        [Fact]
        public void PublishingToDiscoveryServerThatDoesNotAnswerReportsDiscoveryException()
        {
            var access = StartInMemory();
            // Nothing listens on this machine's discovery port.
            var server = new DiscoveryLocation(FactoryType.WcfBased, "127.0.0.1");

            var error = Await(callback => access.PublishExternalAsync(DataVault("Vault3"), server, callback));

            // The worker reports the failure through the callback as a publishing failure whose
            // cause names the server that could not be used.
            var discoveryError = Assert.IsType<DiscoveryException>(error);
            var cause = Assert.IsType<DiscoveryException>(discoveryError.InnerException);
            Assert.Contains("127.0.0.1", cause.Message);
            Assert.NotNull(cause.InnerException);
        }

        [Fact]
        public void SourceIsReadBackFromTheLocatorFile()
        {
            var access = StartInMemory();
            var location = new DiscoveryLocation(FactoryType.WcfBased, "127.0.0.1", false, true, TimeSpan.FromSeconds(45), "Lab") { DefaultOrgUnitId = Guid.NewGuid() };
            // Let the file watcher finish reloading what earlier tests saved.
            System.Threading.Thread.Sleep(1500);

            var previous = access.Source;
            try
            {
                access.Source = location;
                var read = access.Source;

                Assert.Equal(location, read);
                Assert.Equal(TimeSpan.FromSeconds(45), read.PollingInterval);
                Assert.Equal(DiscoveryLocation.MaxVersion, read.Version);
                Assert.Equal("127.0.0.1", read.EndpointName);
            }
            finally
            {
                // The locator file is the machine's: later logons read its default org unit.
                access.Source = previous;
            }
        }

        [Fact]
        public void PublishingMovableServiceWithoutRealHostIsRefused()
        {
            var access = StartInMemory();
            var service = new ServiceInfo("Vault4", "net.tcp://localhost:8010/DataVault/Vault4", null);

            Assert.Throws<DiscoveryException>(() =>
                access.PublishAsync(new ServiceConnectionInfo(ServiceType.DataVault, new[] { service }), access.SilentAsyncCallback));
        }
    }
}
