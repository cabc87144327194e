using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Mivotor.Chromeleon.AdminServices.UserManagement;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Tests;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.DataItems.Tests
{
    /// <summary>
    /// A data vault on this machine's PostgreSQL, created through the local data vault server (022,
    /// in the test's process) as an administrator creates one, with the built-in administrator
    /// logged on through the user service's XML module (008). Each item cache the test opens is a
    /// client of the vault of its own.
    /// </summary>
    internal sealed class DataVault : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "018-" + Guid.NewGuid().ToString("N"));
        private readonly string m_PreviousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();
        private readonly List<PostgreSqlVault> m_Schemas = new List<PostgreSqlVault>();
        private readonly List<Uri> m_Urls = new List<Uri>();
        private readonly ICmUserModule m_Users;

        public DataVault()
        {
            // As in a new process: no vault host counts as failed from an earlier test (the data layer refuses
            // a host that failed for five minutes, without asking it again).
            var failedHosts = typeof(ItemCache).Assembly.GetType("Mivotor.Chromeleon.Data.RootAdapter")
                .GetField("s_FailedHosts", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            failedHosts.GetType().GetMethod("Clear").Invoke(failedHosts, null);
            typeof(CmUserFileAccess).GetField("m_RootFolder", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(m_Folder, "users"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_Folder, "data"));
            m_Users = UnitTestInterface.CreateXmlModule();
            m_Users.StartUp();
            LogonData.InstallCustomUserManagementModule(m_Users);
            LogonData.SetUnitTestUserMode(true, new UserDatabasePolicies());
            LogonData.DoLogon("cmadmin", "admin", null, false);
            // The program's discovery access (the in-process server's hosts ask it for the
            // organizational unit), here on a location in memory: no discovery server runs.
            DiscoveryAccess.Instance.Initialize(false);
            DiscoveryAccess.Instance.Source = new DiscoveryLocation(FactoryType.MemoryBased, "memory");
            m_Services.AddService<IDiscoveryAccess>(DiscoveryAccess.Instance);
            Url = CreateVault();
        }

        /// <summary>The vault's URL.</summary>
        public Uri Url { get; private set; }

        /// <summary>Creates a further vault (in a schema of its own) and returns its URL.</summary>
        public Uri CreateVault()
        {
            var schema = new PostgreSqlVault();
            m_Schemas.Add(schema);
            var parameters = new Chromeleon7DataVaultConnectionParameters
            {
                AdoProvider = "Npgsql", ConnectionString = schema.ConnectionString, SchemaName = schema.SchemaName,
                UserLevel = DataSourceUserLevel.Unittest,
            };
            var settings = new Chromeleon7DataVaultSettingsAndConfiguration { FileRootPath = Path.Combine(m_Folder, "raw", schema.SchemaName), ItemAuditTrailEnabled = true, VersioningEnabled = true };
            using (OpenCache())
            {
                Uri url = ItemCache.GetHost("localhost").CreateDataSource("unittest" + schema.SchemaName, parameters, settings).Url;
                m_Urls.Add(url);
                return url;
            }
        }

        /// <summary>The in-process server forgets the vaults (later tests list the vaults it serves).</summary>
        public static void Unmount(IEnumerable<Uri> urls)
        {
            using (var cache = new ItemCache())
            {
                ItemCache.Current = cache;
                ItemCache.IsUnitTest = true;
                foreach (Uri url in urls)
                {
                    IDataSource vault;
                    if (ItemCache.TryGetItem(url, out vault))
                        vault.Unmount(true);
                }
            }
        }

        /// <summary>
        /// Ends the caches a test's program left behind, as its exit does (the last one stops the in-process server, so
        /// that a later test's server reads the configuration that test saved): the console's background injection
        /// tasks end, and a later program gets a task master of its own.
        /// </summary>
        public static void EndCaches()
        {
            InjectionTaskMaster.Terminate();
            typeof(InjectionTaskMaster).GetField("s_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null,
                new Lazy<InjectionTaskMaster>(() => (InjectionTaskMaster)Activator.CreateInstance(typeof(InjectionTaskMaster), true)));
            ItemCache.Current = null;
        }

        /// <summary>
        /// As at a program's exit or a new process's start, when no cache of the test is open: the caches that one-shot
        /// programs run in the tests left to their exit (063's monitor) count no more, and the in-process server is stopped.
        /// </summary>
        public static void StopInProcessServer()
        {
            EndCaches();
            typeof(ItemCache).GetField("s_CurrentInstances", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            typeof(ItemCache).Assembly.GetType("Mivotor.Chromeleon.Data.DataServiceController").GetMethod("StopService").Invoke(null, null);
        }

        /// <summary>Adds a service to the vault's scope of services (opening it closed any scope opened before).</summary>
        public void AddService<T>(T service)
        {
            m_Services.AddService(service);
        }

        /// <summary>A new item cache of the data layer in unit test mode (it reaches the in-process server).</summary>
        public ItemCache OpenCache()
        {
            var cache = new ItemCache();
            ItemCache.Current = cache;
            ItemCache.IsUnitTest = true;
            return cache;
        }

        public void Dispose()
        {
            Unmount(m_Urls);
            EndCaches();
            LogonData.DoLogoff();
            m_Users.ShutDown();
            m_Services.Dispose();
            m_Schemas.ForEach(schema => schema.Dispose());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_PreviousDataHome);
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }
    }
}
