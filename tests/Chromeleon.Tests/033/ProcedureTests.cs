/*
 * Saves a procedure and its sequence definition into a vault created on a new database schema,
 * reads them back through a fresh item cache, and builds the transfer data a data transfer would
 * carry, checking that each field survives both paths. The constructor redirects the user files
 * and the XDG data home into a temp folder of its own. It then starts the XML user module and logs
 * on, registers the services the data layer asks for, and creates the vault on the local host.
 * Every write and every read opens its own cache through `OpenCache`. `Dispose` unmounts the
 * vault, logs off and restores the environment.
 */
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
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.DbAccess;
using Mivotor.Chromeleon.Data.Common.Tests;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.DataTransfer;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Discovery.Client;
using Xunit;

namespace Mivotor.Chromeleon.Data.Procedures.Tests
{
    /// <summary>
    /// A procedure and its sequence definition in a data vault on this machine's PostgreSQL, served
    /// in the test's process: saved (the item cache hands them to the vault through their transfer
    /// mappers), read again in a new item cache (through their item mappers) and turned into the data
    /// a transfer of them carries. The built-in administrator is logged on through the user
    /// service's XML module.
    /// </summary>
    public class ProcedureTests : IDisposable
    {
        /// <summary>
        /// A temp folder unique to each instance, holding the "users" and "data" subfolders.
        /// `Dispose` deletes it.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "033-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so that `Dispose` can restore it. If the variable was unset this is null, and
        /// setting null removes the variable again.
        /// </summary>
        private readonly string m_PreviousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();
        private readonly PostgreSqlVault m_Schema = new PostgreSqlVault();
        private readonly ICmUserModule m_Users;
        private readonly Uri m_VaultUrl;

        public ProcedureTests()
        {
            // Reflection points the private static user root folder into this test's folder before
            // the XML module is created, so that the user files land there.
            typeof(CmUserFileAccess).GetField("m_RootFolder", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(m_Folder, "users"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_Folder, "data"));
            m_Users = UnitTestInterface.CreateXmlModule();
            m_Users.StartUp();
            LogonData.InstallCustomUserManagementModule(m_Users);
            LogonData.SetUnitTestUserMode(true, new UserDatabasePolicies());
            LogonData.DoLogon("cmadmin", "admin", null, false);
            // The services live in a locator scope that `Dispose` disposes.
            m_Services.AddService<ITimeProvider>(new StandardTimeProvider());
            m_Services.AddService<ILowLevelDataAccess>(new LowLevelDataAccess());
            m_Services.AddService<IDiscoveryAccessProvider>(new DiscoveryAccessProvider());

            // The vault uses the Npgsql provider with the connection string and schema of this
            // test's own database schema, at the unit test user level.
            var parameters = new Chromeleon7DataVaultConnectionParameters
            {
                AdoProvider = "Npgsql", ConnectionString = m_Schema.ConnectionString, SchemaName = m_Schema.SchemaName,
                UserLevel = DataSourceUserLevel.Unittest,
            };
            using (OpenCache())
            {
                var host = ItemCache.GetItem<IDataSourceHost>(new Uri("chrom://localhost"));
                // The schema name is appended to the data source name, so each test's vault name
                // is unique.
                m_VaultUrl = host.CreateDataSource("unittest" + m_Schema.SchemaName, parameters, new Chromeleon7DataVaultSettingsAndConfiguration()).Url;
            }
        }

        public void Dispose()
        {
            // Tear-down runs in reverse of set-up: the vault is unmounted first and the current
            // cache cleared, then the user logs off and the module shuts down, then the services
            // and the schema are disposed.
            Mivotor.Chromeleon.Data.DataItems.Tests.DataVault.Unmount(new[] { m_VaultUrl });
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
        public void ProcedureIsSavedReloadedAndCarriedThroughADataTransfer()
        {
            Uri url = SaveProcedure(procedure =>
            {
                procedure.Description = "Smart start-up";
                procedure.State = ProcedureState.ReadyForUse;
                procedure.AddTag("Startup");
            });

            using (OpenCache())
            {
                var procedure = ItemCache.GetItem<IProcedure>(url);
                Assert.Equal("Smart start-up", procedure.Description);
                Assert.Equal(ProcedureState.ReadyForUse, procedure.State);
                // The fill never sets `Type`, so the reloaded procedure must carry `General`. It
                // is compared as a string because `Type.Value` is a string.
                Assert.Equal(ProcedureType.General.ToString(), procedure.Type.Value);
                Assert.Equal(new[] { "Startup" }, procedure.Tags);
                Assert.NotNull(procedure.SequenceDefinition);

                // The transfer data is built from the reloaded procedure. `VersionData` can hold
                // entries for other items, so it is filtered by `ItemId`.
                SaveCommand transfer = new ItemTransferMapping().CreateTransferData(procedure, TransferDataOptions.None);
                var carried = transfer.VersionData.OfType<ProcedureTransferData>().Single(version => version.ItemId == procedure.Id);
                Assert.Equal(ProcedureType.General.ToString(), carried.Type);
                Assert.Equal(ProcedureState.ReadyForUse, carried.State);
            }
        }

        [Fact]
        public void SequenceDefinitionIsSavedReloadedAndCarriedThroughADataTransfer()
        {
            var method = new Uri("chrom://localhost/Methods/Startup.instmeth");
            Uri url = SaveProcedure(procedure =>
            {
                ISequenceDefinition definition = procedure.SequenceDefinition;
                definition.SequenceName = "Startup";
                definition.AssociatedInstruments.Add(new AssociatedInstrument("HPLC1", "labserver"));
                definition.AssociatedInstrumentMethods.Add(new AssociatedMethod<IInstrumentMethod>(method, true));
                definition.Layout.MaxBrackets = 3;
                // Creating the sample on the layout is what adds it; the reload finds it in
                // `Layout.Samples`.
                new ProcedureSample("Blank", definition.Layout).NumberOfInjections.Value = 2;
            });

            using (OpenCache())
            {
                ISequenceDefinition definition = ItemCache.GetItem<IProcedure>(url).SequenceDefinition;
                Assert.Equal("Startup", definition.SequenceName);
                Assert.Equal(new Uri("cm-instrument://labserver/HPLC1"), Assert.Single(definition.AssociatedInstruments).Address);
                Assert.Equal(method, Assert.Single(definition.AssociatedInstrumentMethods).MethodUrl);
                Assert.Equal(3, definition.Layout.MaxBrackets);
                Assert.Equal(2, definition.Layout.Samples.Single<IProcedureSample>().NumberOfInjections.Value);

                SaveCommand transfer = new ItemTransferMapping().CreateTransferData(definition, TransferDataOptions.None);
                // In the transfer, the method URL travels as a link under
                // `SequenceDefinitionInstrumentMethod` and the instrument as a simple item. The
                // sample's data is a separate version entry in the same command.
                var carried = transfer.VersionData.OfType<SequenceDefinitionTransferData>().Single();
                Assert.Equal("Startup", carried.SequenceName);
                Assert.Equal(method.ToString(), Assert.Single(carried.Links[LinkUsage.SequenceDefinitionInstrumentMethod]).TargetUrl);
                var instrument = (AssociatedInstrumentTransferData)Assert.Single(carried.SimpleItems[ItemTypeId.AssociatedInstrument]);
                Assert.Equal("HPLC1", instrument.Instrument);
                Assert.Equal(2, transfer.VersionData.OfType<ProcedureSampleTransferData>().Single().NumberOfInjections);
            }
        }

        private Uri SaveProcedure(Action<IProcedure> fill)
        {
            // The procedure is created at the vault's root, and `fill` runs inside the
            // transaction, so whatever it sets is saved by the same `Complete`.
            using (OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var procedure = new Procedure("Startup", ItemCache.GetItem<IDataSource>(m_VaultUrl));
                fill(procedure);
                scope.Complete();
                return procedure.Url;
            }
        }

        /// <summary>A new item cache of the data layer in unit test mode (it reaches the in-process server).</summary>
        private static ItemCache OpenCache()
        {
            // Each call makes a new cache current and sets unit test mode. Callers dispose it with
            // `using`, and `Dispose` of the test sets `Current` back to null.
            var cache = new ItemCache();
            ItemCache.Current = cache;
            ItemCache.IsUnitTest = true;
            return cache;
        }
    }
}
