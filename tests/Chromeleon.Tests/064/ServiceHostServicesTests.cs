using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Mivotor.Chromeleon.AdminServices.UserManagement;
using Mivotor.Chromeleon.Common.Updater;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Discovery.Server;
using Mivotor.Chromeleon.Updater.Service;
using Mivotor.Common.Utilities;
using Xunit;

namespace Mivotor.Chromeleon.ServiceHost.Tests
{
    /// <summary>
    /// The discovery and updater services of the service host (064) with the discovery clients of this process (025), the
    /// built-in administrator logged on through the XML user module (discovery shows services to a logged-on user only).
    /// </summary>
    public class ServiceHostServicesTests : IDisposable
    {
        private static readonly string s_Host = Dns.GetHostName();
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "sh064-" + Guid.NewGuid().ToString("N"));
        private readonly ICmUserModule m_Users;
        private readonly DiscoveryLocation m_PreviousSource;

        public ServiceHostServicesTests()
        {
            typeof(CmUserFileAccess).GetField("m_RootFolder", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, m_Folder);
            m_Users = UnitTestInterface.CreateXmlModule();
            m_Users.StartUp();
            LogonData.InstallCustomUserManagementModule(m_Users);
            LogonData.SetUnitTestUserMode(true, new UserDatabasePolicies());
            LogonData.DoLogon("cmadmin", "admin", null, false);
            DiscoveryAccess.Instance.Initialize(false);
            m_PreviousSource = DiscoveryAccess.Instance.Source;
        }

        public void Dispose()
        {
            // The locator file is the machine's: later tests read the location it had (once its watcher has reloaded it).
            DiscoveryAccess.Instance.Source = m_PreviousSource;
            Thread.Sleep(1500);
            LogonData.DoLogoff();
            m_Users.ShutDown();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        private static void Await(Action<AsyncCallback> call)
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
            Assert.Null(error);
        }

        /// <summary>Whether <paramref name="condition"/> holds within 60 s.</summary>
        private static bool WaitUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(250);
            }
            return true;
        }

        /// <summary>The service of <paramref name="type"/> named <paramref name="name"/> once it satisfies <paramref name="condition"/> (null when it never does).</summary>
        private static ServiceInfo WaitForService(ServiceType type, string name, Func<ServiceInfo, bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            do
            {
                ServiceInfo service = DiscoveryAccess.Instance.GetServices(type).FirstOrDefault(item => item.Name == name);
                if (condition(service))
                    return service ?? new ServiceInfo();
                Thread.Sleep(250);
            }
            while (DateTime.Now < end);
            return null;
        }

        /// <summary>Sets this process's discovery location, letting its locator file watcher finish reloading what was saved before.</summary>
        private static void SetSource(FactoryType type, string path)
        {
            DiscoveryAccess.Instance.Source = new DiscoveryLocation(type, path);
            Thread.Sleep(1500);
        }

        [Fact]
        public void DiscoveryServer_KeepsWhatIsPublishedToIt_AndTheClientsOfThisComputerFindIt()
        {
            // Discovery kept by the discovery server of this computer: publishing queues the request for it.
            SetSource(FactoryType.WcfBased, s_Host);
            string name = "Vault064-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var vault = new ServiceInfo(name, "net.tcp://" + s_Host + ":8010/DataVault/" + name, new XElement("Vault", new XAttribute("Id", name)));
            WcfServiceHost.StartService();
            try
            {
                Await(callback => DiscoveryAccess.Instance.PublishAsync(new ServiceConnectionInfo(ServiceType.DataVault, new[] { vault }), callback));

                ServiceInfo found = WaitForService(ServiceType.DataVault, name, service => service != null);
                Assert.NotNull(found);
                Assert.Equal(vault.Address, found.Address);
                // The client's cache may show it before the server has taken the queued request.
                Assert.True(WaitUntil(() => PublisherManager.GetPublishersOfType(ServiceType.DataVault).Services.Any(service => service.Name == name)));

                Await(callback => DiscoveryAccess.Instance.UnpublishAsync(new ServiceConnectionInfo(ServiceType.DataVault, new[] { found }), callback));
                Assert.NotNull(WaitForService(ServiceType.DataVault, name, service => service == null));
                Assert.True(WaitUntil(() => PublisherManager.GetPublishersOfType(ServiceType.DataVault).Services.All(service => service.Name != name)));
            }
            finally
            {
                WcfServiceHost.StopService();
            }
        }

        [Fact]
        public void Updater_StandsInDiscoveryWhileItRuns_WithTheStateOfItsInstaller()
        {
            SetSource(FactoryType.MemoryBased, "memory");
            var updater = new UpdaterServiceWorker();
            updater.StartService();
            ServiceInfo running = WaitForService(ServiceType.Updater, s_Host, service => service != null && service.Registered);
            updater.StopService();

            Assert.NotNull(running);
            UpdaterInfo info = UpdaterInfo.FromXml(running.ServiceData);
            Assert.Equal(s_Host, info.ServerHostName);
            // The installer's configuration, signed with the updater's key, is not here: no package, the install failed.
            Assert.Equal(UpdaterStatus.InstallFailed, info.Status);
            Assert.Empty(info.Packages);
            Assert.NotNull(WaitForService(ServiceType.Updater, s_Host, service => service != null && !service.Registered));
        }
    }
}
