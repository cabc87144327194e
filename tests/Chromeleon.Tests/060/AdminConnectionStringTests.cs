/*
 * Checks that reading before any write gives an empty string, and that a connection string written
 * for the current-user-local level is read back by a new configuration instance. The test works on
 * the real per-user data file, so it first keeps any existing copy and afterwards restores it or
 * deletes what the test created.
 */
using System.IO;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Xunit;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    public class AdminConnectionStringTests
    {
        [Fact]
        public void AdminConnectionStringIsKeptPerUserLevel()
        {
            string file = Path.Combine(ApplicationFolders.GetProductDataFolder(DataSourceUserLevel.CurrentUserLocal), "DataVaultServiceConfiguration.xml");
            // Null records that no file existed, and the finally block uses it to decide between
            // restoring and deleting.
            byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                if (before != null)
                    File.Delete(file);
                var configuration = new AdminConnectionStringConfiguration();
                Assert.Equal(string.Empty, configuration.Read(DataSourceUserLevel.CurrentUserLocal));

                configuration.Write(DataSourceUserLevel.CurrentUserLocal, "Data Source=127.0.0.1;Initial Catalog=Vault");

                Assert.Equal("Data Source=127.0.0.1;Initial Catalog=Vault", new AdminConnectionStringConfiguration().Read(DataSourceUserLevel.CurrentUserLocal));
            }
            finally
            {
                if (before != null)
                    File.WriteAllBytes(file, before);
                else if (File.Exists(file))
                    File.Delete(file);
            }
        }
    }
}
