/*
 * Runs scheduler tasks against vaults in PostgreSQL, each made in a schema of its own through the
 * in-process server. The constructor points user files and XDG_DATA_HOME at a unique temporary
 * folder, logs on the administrator and registers discovery and the interpreter factory with a
 * service locator scope; Dispose undoes this in turn. Each test builds folders and sequences with
 * the helpers, each in a fresh cache and committed scope, then Run builds an interpreter from the
 * registered factory, starts it and returns the TaskInstanceInfo, whose status and error code the
 * test checks before reading the result in a new cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.AdminServices.UserManagement;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Tests;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler;
using Xunit;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Tests
{
    /// <summary>
    /// Scheduler tasks run by 020's task interpreter (made by its factory, as the scheduler makes
    /// it) on data vaults in this machine's PostgreSQL, served in the test's process. The built-in
    /// administrator is logged on through the user service's XML module.
    /// </summary>
    public class TaskInterpreterTests : IDisposable
    {
        /// <summary>
        /// A folder unique to this test instance, holding user files, data and each vault's raw
        /// files.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "020-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can set the variable back to what it was before the test.
        /// </summary>
        private readonly string m_PreviousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();
        private readonly List<PostgreSqlVault> m_Schemas = new List<PostgreSqlVault>();
        private readonly ICmUserModule m_Users;

        /// <summary>
        /// xUnit makes a new instance for each test, so this setup runs again before every test.
        /// </summary>
        public TaskInterpreterTests()
        {
            // The user module's private static root folder is set by reflection to a folder of
            // this test.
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
            // The scheduler finds the task interpreter through the service locator.
            m_Services.AddService<ISchedulerTaskInterpreterFactory>(new InterpreterFactory());
        }

        /// <summary>
        /// The vaults are unmounted first, while the user is still logged on and the schemas still
        /// exist.
        /// </summary>
        public void Dispose()
        {
            // The URLs are built as CreateVault names its vaults: "unittest" followed by the
            // schema name on host localhost.
            Mivotor.Chromeleon.Data.DataItems.Tests.DataVault.Unmount(m_Schemas.Select(schema => new Uri("chrom://localhost/unittest" + schema.SchemaName)));
            // No cache stays current for the next test.
            ItemCache.Current = null;
            LogonData.DoLogoff();
            m_Users.ShutDown();
            m_Services.Dispose();
            m_Schemas.ForEach(schema => schema.Dispose());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_PreviousDataHome);
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void CopyTaskCopiesTheSequenceIntoTheTargetFolder()
        {
            // Every test makes its vaults through CreateVault, so Dispose finds and removes them
            // by their schemas.
            Uri vault = CreateVault(false);
            Uri source = CreateSequence(vault, "Source", "Assay");
            Uri target = CreateFolder(vault, "Target");

            // Single requires the copy task to hold exactly one action, whose copy option is then
            // set to Overwrite.
            Task task = ConsoleTaskFactory.GetCopyTask(source, target);
            ((CopySingleItem)task.Definition.Actions.Single()).CopyOption = Common.Scheduler.Contracts.Data.CopyOptions.Overwrite;
            TaskInstanceInfo info = Run(task);

            // A status other than Failed and no error code are both required.
            Assert.NotEqual(TaskStatus.Failed, info.Status);
            Assert.Null(info.FirstErrorCode);
            using (OpenCache())
            {
                // The target folder must hold the copy as its only child, named after the source
                // sequence.
                var copy = (ISequence)ItemCache.GetItem<IParentItem>(target).Children.Single();
                Assert.Equal("Assay", copy.Name);
                Assert.Equal(new[] { "Blank", "Sample 1" }, copy.Injections.Cast<IInjection>().Select(injection => injection.Name).ToArray());
                // The source sequence is still found, so the task copied rather than moved it.
                Assert.NotNull(ItemCache.GetItem<ISequence>(source));
            }
        }

        [Fact(Skip = "Blocked: the scheduler refuses redirected downloads on unit-test data sources (SyncDataStore: \"please use system tests\"), and a vault outside unit-test mode is reached through the public server, whose transport takes the licence certificate that is not in the first commit")]
        public void DownloadTaskFollowsTheRedirectedItemIntoTheControllerVault()
        {
            Uri network = CreateVault(false);
            // The second vault is made as a controller vault.
            Uri controller = CreateVault(true);
            Uri remote = CreateSequence(network, "Project", "Assay");
            CreateFolder(controller, "Project");
            // The local URL is the controller vault's URL with "/Project/Assay.seq" appended.
            var local = new Uri(controller + "/Project/Assay.seq");

            Task task = InstrumentsTaskFactory.CreateDownloadTaskDefinition(local, remote);
            TaskInstanceInfo info = Run(task);

            Assert.NotEqual(TaskStatus.Failed, info.Status);
            Assert.Null(info.FirstErrorCode);
            using (OpenCache())
            {
                var downloaded = ItemCache.GetItem<ISequence>(local);
                Assert.Equal(new[] { "Blank", "Sample 1" }, downloaded.Injections.Cast<IInjection>().Select(injection => injection.Name).ToArray());
                // The downloaded sequence points to the remote one, and the remote one points to
                // the local copy.
                Assert.Equal(remote, downloaded.RedirectInfo.OriginalUrl);
                Assert.Equal(local, ItemCache.GetItem<ISequence>(remote).RedirectInfo.RedirectUrl);
            }
        }

        [Fact]
        public void ValidatorRefusesAnActionThatCannotRunForCopyItems()
        {
            Uri vault = CreateVault(false);
            Uri source = CreateSequence(vault, "Source", "Assay");
            Uri target = CreateFolder(vault, "Target");

            Task task = ConsoleTaskFactory.GetCopyTask(source, target);
            TaskAction copy = task.Definition.Actions.Single();
            // The copy action is swapped for a Download with the same ActionId, so the task keeps
            // one action that does not fit copying.
            task.Definition.ReplaceAction(new Download { ActionId = copy.ActionId, OriginalUrl = source.ToString() });
            var messages = new List<string>();
            // Messages raised while the task runs are collected so the refusal can be found among
            // them.
            TaskInstanceInfo info = Run(task, messages);

            Assert.Equal(TaskStatus.Failed, info.Status);
            Assert.Contains("The actions of the task cannot run for the items it copies.", messages);
            using (OpenCache())
            {
                // The target folder is still empty: nothing was copied before the refusal.
                Assert.Empty(ItemCache.GetItem<IParentItem>(target).Children);
            }
        }

        [Fact]
        public void CleanupTaskNotLimitedToControllerVaultsCleansOtherVaults()
        {
            Uri vault = CreateVault(false);
            // An empty folder is the only content of the vault.
            CreateFolder(vault, "Empty");

            Task task = InstrumentsTaskFactory.CreateCleanupXVaultTaskDefinition();
            ((CleanupDataVaults)task.Definition.Actions.Single()).CleanupXVaultsOnly = false;
            TaskInstanceInfo info = Run(task);

            Assert.NotEqual(TaskStatus.Failed, info.Status);
            using (OpenCache())
            {
                // The vault has no children left, so the empty folder was removed.
                Assert.Empty(ItemCache.GetItem<IDataSource>(vault).Children);
            }
        }

        [Fact]
        public void SmartXSyncReportsTheTargetFailureNotAMissingBaseMethod()
        {
            Uri vault = CreateVault(false);
            Uri method;
            using (OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                // A sequence directly in the vault holds the instrument method "Startup", whose
                // URL the procedure refers to.
                var sequence = new Sequence("Methods", ItemCache.GetItem<IDataSource>(vault));
                var instrumentMethod = new Mivotor.Chromeleon.Data.InstrumentMethod("Startup", "Startup", "LC1", "Server1",
                    new Mivotor.Chromeleon.InstrumentMethod.Implementation.Method { Type = Mivotor.Chromeleon.InstrumentMethod.Interfaces.MethodType.UserTask });
                sequence.InstrumentMethods.Add(instrumentMethod);
                scope.Complete();
                method = instrumentMethod.Url;
            }
            Uri procedure;
            using (OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var item = new Procedure("Startup", ItemCache.GetItem<IDataSource>(vault));
                // The procedure's sequence definition is associated with that instrument method.
                item.SequenceDefinition.AssociatedInstrumentMethods.Add(new AssociatedMethod<IInstrumentMethod>(method, true));
                // The sample "Blank" names the method "Startup", so the sync has a base method to
                // resolve.
                new ProcedureSample("Blank", item.SequenceDefinition.Layout).InstrumentMethodName.Value = "Startup";
                scope.Complete();
                procedure = item.Url;
            }

            // The target's data vault does not exist, so the step after the base method fails.
            CustomizedSyncParameters parameters = CustomizedSyncParameters.GetCustomizedSynParametersForSmartX();
            // The source is the procedure, and its item type is passed as the name of
            // ItemTypeId.Procedure.
            parameters.SourceUrl = procedure;
            parameters.ItemTypeIdOfSource = ItemTypeId.Procedure.ToString();
            parameters.TargetUrl = new Uri("chrom://localhost/unittestmissing/Target");
            TaskInstanceInfo info = Run(InstrumentsTaskFactory.CreateCustomizedSynchronizationTask(parameters));

            // The first error must be Unexpected and mention that something cannot be resolved,
            // the failure at the target.
            Assert.Equal(TaskInstanceErrorCode.Unexpected, info.FirstErrorCode.Value);
            Assert.Contains("cannot be resolved", info.FirstErrorCode.Message);
        }

        /// <summary>Runs the task to its end as the scheduler does, with the interpreter its factory makes.</summary>
        private static TaskInstanceInfo Run(Task task, List<string> messages = null)
        {
            // The task is marked for unit-test data sources before the info and the interpreter
            // are made from it.
            task.NeedsUnitTestDataSource = true;
            var info = new TaskInstanceInfo(task);
            // The factory is the one the constructor registered in the service locator scope.
            ISchedulerTaskInterpreter interpreter = ServiceLocator.GetService<ISchedulerTaskInterpreterFactory>().Create(task, info);
            // Only messages with text are kept, and only when the caller passed a list.
            interpreter.ReconstructionInfoChanged += (sender, e) =>
            {
                if (messages != null && e.Message != null && e.Message.Text != null)
                    messages.Add(e.Message.Text);
            };
            // The interpreter is disposed once Start returns, and the info is read after that.
            using (interpreter)
            {
                interpreter.Start();
            }
            return info;
        }

        /// <summary>
        /// Each call makes a new schema and records it in m_Schemas, so Dispose can unmount the
        /// vault and dispose the schema.
        /// </summary>
        private Uri CreateVault(bool controllerVault)
        {
            var schema = new PostgreSqlVault();
            m_Schemas.Add(schema);
            var parameters = new Chromeleon7DataVaultConnectionParameters
            {
                AdoProvider = "Npgsql", ConnectionString = schema.ConnectionString, SchemaName = schema.SchemaName,
                UserLevel = DataSourceUserLevel.Unittest, IsControllerVault = controllerVault,
            };
            // Raw files of each vault go into a folder named after its schema below the test
            // folder.
            var settings = new Chromeleon7DataVaultSettingsAndConfiguration { FileRootPath = Path.Combine(m_Folder, "raw", schema.SchemaName), ItemAuditTrailEnabled = true, VersioningEnabled = true };
            using (OpenCache())
            {
                // The data source is named "unittest" followed by the schema name, which Dispose
                // relies on to rebuild the URL.
                return ItemCache.GetHost("localhost").CreateDataSource("unittest" + schema.SchemaName, parameters, settings).Url;
            }
        }

        private static Uri CreateFolder(Uri vault, string name)
        {
            // The folder is made in a fresh cache and committed before its URL is returned.
            using (OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder(name, ItemCache.GetItem<IDataSource>(vault));
                scope.Complete();
                return folder.Url;
            }
        }

        private static Uri CreateSequence(Uri vault, string folderName, string name)
        {
            using (OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder(folderName, ItemCache.GetItem<IDataSource>(vault));
                var sequence = new Sequence(name, folder);
                // The injections "Blank" and "Sample 1" are made in this order, which the copy
                // test expects.
                new Injection("Blank", sequence);
                new Injection("Sample 1", sequence);
                scope.Complete();
                return sequence.Url;
            }
        }

        /// <summary>A new item cache of the data layer in unit test mode (it reaches the in-process server).</summary>
        private static ItemCache OpenCache()
        {
            // The new cache becomes ItemCache.Current, and unit-test mode is set before it is
            // returned for a using block.
            var cache = new ItemCache();
            ItemCache.Current = cache;
            ItemCache.IsUnitTest = true;
            return cache;
        }
    }
}
