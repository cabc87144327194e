using System;
using System.Data;
using System.IO;
using System.Reflection;
using Mivotor.Chromeleon.AdminServices.LicenseManagement;
using Mivotor.Chromeleon.AdminServices.Scheduler;
using Mivotor.Chromeleon.AdminServices.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Common.Utilities;
using Xunit;

namespace Chromeleon.Tests.AdminServices
{
    /// <summary>
    /// The licence, user and scheduler hosts as the service host (064) starts and stops them. Their public transport is
    /// secured by the licence certificate, which is not in the first commit: each stops where that transport opens.
    /// </summary>
    public class ServiceHostTests
    {
        [Fact(Skip = "Blocked: the licence manager's proxy poll thread, which the start leaves running, meets the missing licence certificate too, and its unhandled error ends the test process")]
        public void LicenseService_StopsAtTheLicenceCertificate_AndShutDownFreesItsLock()
        {
            var host = new LicenseServiceHost();
            var error = Assert.Throws<DataException>(() => host.StartUp());
            Assert.Equal("Certificate resource was not loaded.", error.Message);
            host.ShutDown();

            // The lock went with the shut down: the next host gets as far as the certificate again.
            var next = new LicenseServiceHost();
            Assert.Equal("Certificate resource was not loaded.", Assert.Throws<DataException>(() => next.StartUp()).Message);
            next.ShutDown();
        }

        [Fact]
        public void UserService_StopsAtTheLicenceCertificate_AndASecondInstanceIsRefusedUntilShutDown()
        {
            string folder = Path.Combine(Path.GetTempPath(), "um064-" + Guid.NewGuid().ToString("N"));
            FieldInfo root = typeof(CmUserFileAccess).GetField("m_RootFolder", BindingFlags.Static | BindingFlags.NonPublic);
            object previousRoot = root.GetValue(null);
            root.SetValue(null, folder);
            var host = new CmUserServiceHost();
            try
            {
                Assert.Equal("Certificate resource was not loaded.", Assert.Throws<DataException>(() => host.StartUp(null)).Message);
                // The module started on the user database before the endpoint.
                Assert.True(Directory.Exists(folder));

                var second = new CmUserServiceHost();
                Assert.Equal("Service is already running.", Assert.Throws<UnauthorizedAccessException>(() => second.StartUp(null)).Message);
            }
            finally
            {
                host.ShutDown();
                root.SetValue(null, previousRoot);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }

            var again = new CmUserServiceHost();
            Assert.Throws<DataException>(() => again.StartUp(null));
            again.ShutDown();
        }

        [Fact]
        public void Scheduler_HasAPublicHostOfEachServiceForEachAllowedCertificateVersion()
        {
            // The certificate version enum also names its versions under other names and their union: two versions.
            Assert.Equal(4, WcfHostStarterFactory.CreatePublicWcfHosts(TransportSecurityCertificateVersion.ALL).Count);
            Assert.Equal(2, WcfHostStarterFactory.CreatePublicWcfHosts(TransportSecurityCertificateVersion.V2).Count);
        }

        [Fact]
        public void Scheduler_RunsItsTaskEngineForItsHostsUntilClosed()
        {
            var uri = new Uri("net.tcp://localhost/TorrerixSchedulerService");
            using (var scheduler = new CmSchedulerServiceHost())
            {
                scheduler.Start();
                // Its public hosts cannot open without the licence certificate; a host of the scheduler's operations
                // is handed the running engine and its audit trail.
                var host = new SchedulerServiceHost(false, typeof(CmSchedulerServer), uri);
                Assert.NotNull(host.TaskEngine);
                Assert.Same(host.AuditTrailLogger, host.AuditTrailAdministrator);
                Assert.NotNull(host.SettingsManager.CurrentSettings.AuditTrailExpiry);

                scheduler.Close();
                Assert.Throws<InvalidOperationException>(() => new SchedulerServiceHost(false, typeof(CmSchedulerServer), uri));
            }
        }
    }
}
