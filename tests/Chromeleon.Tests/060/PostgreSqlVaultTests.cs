using System.Data;
using Mivotor.Chromeleon.Data.Server;
using Xunit;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    public class PostgreSqlVaultTests
    {
        [Fact]
        public void NewVaultSchemaIsCreatedOnPostgreSql()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();

                Schema present = commandManager.PresentDatabaseSchema;
                foreach (DataTable table in DatabaseSchema.ReferenceSchema.DataSet.Tables)
                    Assert.True(present.ContainsTable(table.TableName), table.TableName);
                Assert.True(present.ContainsUniqueIndex("CJ_VERSION", "IX_VERSION_NAME_TYPE_PARENT"));
                Assert.True(present.ContainsNonUniqueIndex("CT_TRANSACTION", "IX_TRANSACTION_NO"));
                Assert.Equal(DatabaseSchema.ItemTypeTable.Rows.Count,
                    commandManager.SelectScalar<int>("SELECT COUNT(*) FROM CD_OBJECTTYPE"));
            }
        }
    }
}
