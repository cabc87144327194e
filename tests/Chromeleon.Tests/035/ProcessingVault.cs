using System;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common.Tests;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>
    /// A data vault on this machine's PostgreSQL, created through the local host as an administrator
    /// creates one, with a folder to hold the sequences of a test; the user mode is off (every
    /// privilege granted).
    /// </summary>
    internal sealed class ProcessingVault : IDisposable
    {
        private readonly PostgreSqlVault m_Schema = new PostgreSqlVault();
        private readonly ItemCache m_Cache = new ItemCache();

        public ProcessingVault()
        {
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            ItemCache.Current = m_Cache;
            var parameters = new Chromeleon7DataVaultConnectionParameters
            {
                AdoProvider = "Npgsql", ConnectionString = m_Schema.ConnectionString, SchemaName = m_Schema.SchemaName,
            };
            IDataSource vault = ItemCache.GetHost("localhost").CreateDataSource(m_Schema.SchemaName, parameters, new DataVaultSettings());
            using (var scope = new CacheTransactionScope())
            {
                Folder = new SubFolder("Processing", vault);
                scope.Complete();
            }
        }

        public IParentItem Folder { get; private set; }

        public void Dispose()
        {
            ItemCache.Current = null;
            m_Cache.Dispose();
            m_Schema.Dispose();
        }
    }
}
