using System;
using System.IO;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Common.Tests;
using Mivotor.Chromeleon.Data.Configuration;
using Xunit;

namespace Mivotor.Chromeleon.Data.Server.Tests
{
    /// <summary>
    /// The data vault server a program runs in its own process: its first item cache starts the
    /// server's controller, which opens the hosts of the vaults configured for the computer's user;
    /// the data layer's adapter reads a vault's connection parameters from the vault's service, and
    /// the vault's locking service gives a lock (checked against the vault's PostgreSQL database).
    /// </summary>
    public class DataVaultServerTests
    {
        [Fact]
        public void InProcessServerServesAVaultsConnectionParametersAndLocks()
        {
            // The data folder of this computer's user, where the program keeps the vaults it serves
            // itself, is one of the test's own.
            var dataHome = Path.Combine(Path.GetTempPath(), "022-" + Guid.NewGuid().ToString("N"));
            var previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            // The services of the program's own configuration only (ServiceLocations.xml).
            var scope = new ServiceLocatorScope();
            using (var vault = new PostgreSqlVault())
            {
                try
                {
                    vault.Create();

                    // A vault the program serves in its own process (a unit test vault).
                    var serverId = Guid.NewGuid();
                    var vaultId = Guid.NewGuid();
                    var vaultName = "unittest" + vault.SchemaName;
                    var parameters = new Chromeleon7DataVaultConnectionParameters
                    {
                        AdoProvider = "Npgsql",
                        ConnectionString = vault.ConnectionString,
                        SchemaName = vault.SchemaName,
                    };
                    var configuration = new DataVaultServiceConfiguration(serverId);
                    configuration.DataVaultConfigurations.Add(new DataVaultConfiguration(vaultId, vaultName, parameters));
                    new DataVaultServiceConfigurationManager(new DataVaultServiceConfigurationStorage(), true).Save(configuration, DataSourceUserLevel.Remote);

                    var owner = new LockingIdentity("operator", Guid.NewGuid(), Guid.NewGuid(), Environment.MachineName);
                    var other = new LockingIdentity("reviewer", Guid.NewGuid(), Guid.NewGuid(), Environment.MachineName);
                    Mivotor.Chromeleon.Data.DataItems.Tests.DataVault.StopInProcessServer();
                    using (var cache = new ItemCache())
                    {
                        // The program's data layer in unit test mode reaches this computer's server in
                        // its own process.
                        ItemCache.Current = cache;
                        ItemCache.IsUnitTest = true;
                        var dataSource = ItemCache.GetItem<IDataSource>(new Uri("chrom://localhost/" + vaultName));
                        var read = Assert.IsType<Chromeleon7DataVaultConnectionParameters>(dataSource.GetConnectionParameters(true));
                        Assert.Equal("Npgsql", read.AdoProvider);
                        Assert.Equal(vault.ConnectionString, read.ConnectionString);
                        Assert.Equal(vault.SchemaName, read.SchemaName);
                        // the level of the configuration the vault is kept in (the file holds no level of its own)
                        Assert.Equal(DataSourceUserLevel.Remote, read.UserLevel);

                        var client = new DataSourceServiceClient(vaultName);
                        var sequence = Guid.NewGuid();
                        Func<LockingIdentity, AcquireLocksResult> acquire = requester =>
                        {
                            var tree = new AcquireCommandItem(vaultId, vaultName, 0, ItemTypeId.DataSource, AcquireType.None);
                            tree.Children.Add(new AcquireCommandItem(sequence, "Sequence", 0, ItemTypeId.Sequence, AcquireType.AcquireLock));
                            return client.AcquireLocks(new AcquireLocksCommand(requester, tree));
                        };

                        var locked = acquire(owner);
                        Assert.Equal(AcquireLocksResultType.Success, locked.Result);
                        Assert.Equal(AcquireResultItemType.Locked, locked.Tree.Children[0].Result);

                        // Another client instance is refused while the lock is held.
                        var refused = acquire(other);
                        Assert.Equal(AcquireLocksResultType.LockedByOtherUser, refused.Result);
                        Assert.Equal(owner.InstanceId, refused.Owner.InstanceId);
                    }

                    // The last item cache stopped the server: its services are gone.
                    Assert.Throws<Mivotor.Chromeleon.Data.Common.Exceptions.DataVaultServiceException>(() => new DataSourceServiceClient(vaultName).PublishDiscoveryInfo());
                }
                finally
                {
                    ItemCache.Current = null;
                    scope.Dispose();
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
                    if (Directory.Exists(dataHome))
                        Directory.Delete(dataHome, true);
                }
            }
        }
    }
}
