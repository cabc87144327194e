#if DATA_VAULT_ITEMS_IN_BUILD // until 011 (the chromatogram of each signal), 022 (the in-process data vault server) and 035 (processing methods) are in the solution
using System;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common.Tests;
using Mivotor.Chromeleon.Data.Configuration;

namespace Chromeleon.Tests.DataImport
{
    /// <summary>
    /// A data vault on this machine's PostgreSQL, created through the local host as an administrator
    /// creates one, with a folder "Import" to import into; the user mode is off (every privilege granted).
    /// </summary>
    internal sealed class ImportVault : IDisposable
    {
        private readonly PostgreSqlVault m_Schema = new PostgreSqlVault();
        private readonly ItemCache m_Cache = new ItemCache();

        public ImportVault()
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
                Folder = new SubFolder("Import", vault);
                scope.Complete();
            }
        }

        public IParentItem Folder { get; private set; }

        public Uri FolderUrl
        {
            get { return ((IDataItem)Folder).Url; }
        }

        /// <summary>The sequence imported into the folder (read back from the vault).</summary>
        public ISequence ImportedSequence()
        {
            ItemCache.Reload(FolderUrl);
            return Folder.Children.OfType<ISequence>().Single();
        }

        public void Dispose()
        {
            ItemCache.Current = null;
            m_Cache.Dispose();
            m_Schema.Dispose();
        }
    }
}
#endif
