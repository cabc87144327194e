#if DATA_VAULT_ITEMS_IN_BUILD // until 011 (the chromatogram of each signal), 022 (the in-process data vault server) and 035 (processing methods) are in the solution
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.AdminServices.UserManagement;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.DbAccess;
using Mivotor.Chromeleon.Data.Common.Tests;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.RawData;
using Xunit;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Tests
{
    /// <summary>
    /// The chromatogram of a signal in a data vault on this machine's PostgreSQL, served in the test's
    /// process: a signal made under an injection, as the data importer makes it, makes its chromatogram,
    /// which is evaluated (without a processing method, by the classic detection) when its peaks are
    /// asked for, again after the signal is read back from the vault.
    /// </summary>
    public class ChromatogramTests : IDisposable
    {
        private const double PeakTime = 2.0;

        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "011-" + Guid.NewGuid().ToString("N"));
        private readonly string m_PreviousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();
        private readonly PostgreSqlVault m_Schema = new PostgreSqlVault();
        private readonly ICmUserModule m_Users;
        private readonly Uri m_VaultUrl;

        public ChromatogramTests()
        {
            typeof(CmUserFileAccess).GetField("m_RootFolder", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(m_Folder, "users"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_Folder, "data"));
            m_Users = UnitTestInterface.CreateXmlModule();
            m_Users.StartUp();
            LogonData.InstallCustomUserManagementModule(m_Users);
            LogonData.SetUnitTestUserMode(true, new UserDatabasePolicies());
            LogonData.DoLogon("cmadmin", "admin", null, false);
            m_Services.AddService<ITimeProvider>(new StandardTimeProvider());
            m_Services.AddService<ILowLevelDataAccess>(new LowLevelDataAccess());
            m_Services.AddService<IDiscoveryAccessProvider>(new DiscoveryAccessProvider());

            var parameters = new Chromeleon7DataVaultConnectionParameters
            {
                AdoProvider = "Npgsql", ConnectionString = m_Schema.ConnectionString, SchemaName = m_Schema.SchemaName,
                UserLevel = DataSourceUserLevel.Unittest,
            };
            using (OpenCache())
            {
                var host = ItemCache.GetItem<IDataSourceHost>(new Uri("chrom://localhost"));
                m_VaultUrl = host.CreateDataSource("unittest" + m_Schema.SchemaName, parameters, new Chromeleon7DataVaultSettingsAndConfiguration()).Url;
            }
        }

        public void Dispose()
        {
            ItemCache.Current = null;
            LogonData.DoLogoff();
            m_Users.ShutDown();
            m_Services.Dispose();
            m_Schema.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_PreviousDataHome);
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void SignalMakesItsChromatogramWhichFindsTheBaselineAndThePeak()
        {
            Uri signalUrl;
            using (OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run");
                var injection = new Injection("Sample 1");
                sequence.Injections.Add(injection);
                injection.Status.Value = (double)InjectionStatus.Finished;
                var signal = new Signal(new NativeSignalReader(GaussianPeak(), Metadata("UV_VIS_1")), injection);
                sequence.Parent = ItemCache.GetItem<IParentItem>(m_VaultUrl);

                AssertOnePeakOnItsBaseline(signal.Chromatogram);
                scope.Complete();
                signalUrl = signal.Url;
            }

            using (OpenCache())
            {
                AssertOnePeakOnItsBaseline(ItemCache.GetItem<ISignal>(signalUrl).Chromatogram);
            }
        }

        private static void AssertOnePeakOnItsBaseline(IChromatogram chromatogram)
        {
            Assert.NotNull(chromatogram);
            Assert.Null(chromatogram.Error);
            IPeak peak = Assert.Single(chromatogram.Peaks);
            Assert.InRange(peak.ApexPoint.X, PeakTime - 0.02, PeakTime + 0.02);
            Assert.InRange(peak.StartPoint.X, PeakTime - 0.5, PeakTime - 0.05);
            Assert.InRange(peak.EndPoint.X, PeakTime + 0.05, PeakTime + 0.5);
            IBaseline baseline = Assert.Single(chromatogram.Baselines);
            Assert.True(baseline.StartPoint.X <= peak.StartPoint.X && peak.EndPoint.X <= baseline.EndPoint.X);
            Assert.InRange(baseline.SignalValue(PeakTime), 4.0, 6.0);
        }

        /// <summary>A peak of height 100 at 2 min on a level baseline of 5, sampled every 0.6 s for 5 min.</summary>
        private static DataPointList GaussianPeak()
        {
            var points = new DataPointList();
            for (int i = 0; i <= 500; i++)
            {
                double time = i * 0.01;
                double noise = 0.02 * Math.Sin(i * 1.7);
                points.Add(new DataPoint(time, 5 + noise + 100 * Math.Exp(-Math.Pow((time - PeakTime) / 0.05, 2) / 2)));
            }
            return points;
        }

        private static SignalMetadata Metadata(string channel)
        {
            return new SignalMetadata
            {
                ChannelName = channel,
                TimeAxis = new Axis("min", "Time"),
                SignalAxis = new Axis("mAU", "Absorbance"),
                DetectorDevice = "UV",
                IsFinished = true,
                IsContinuous = true,
            };
        }

        /// <summary>A new item cache of the data layer in unit test mode (it reaches the in-process server).</summary>
        private static ItemCache OpenCache()
        {
            var cache = new ItemCache();
            ItemCache.Current = cache;
            ItemCache.IsUnitTest = true;
            return cache;
        }
    }
}
#endif
