using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.DataImport.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;

namespace Chromeleon.Tests.DataImport
{
    /// <summary>
    /// 018's test vault (PostgreSQL, through the in-process data vault server, the administrator
    /// logged on) with a folder "Import" to import into; the import runs in the item cache this
    /// opens, what it stored is read back through another.
    /// </summary>
    internal sealed class ImportVault : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        private readonly List<ItemCache> m_Caches = new List<ItemCache>();

        public ImportVault()
        {
            // The vault's scope of services closed the test's: the importer's add-in manager in it, as the importer holds both in one.
            m_Vault.AddService(new ImportAddinManager());
            m_Caches.Add(m_Vault.OpenCache());
            using (var scope = new CacheTransactionScope())
            {
                FolderUrl = new SubFolder("Import", ItemCache.GetItem<IDataSource>(m_Vault.Url)).Url;
                scope.Complete();
            }
        }

        public Uri FolderUrl { get; private set; }

        /// <summary>The sequence imported into the folder, read from the vault by a new item cache.</summary>
        public ISequence ImportedSequence()
        {
            m_Caches.Add(m_Vault.OpenCache());
            return ItemCache.GetItem<IParentItem>(FolderUrl).Children.OfType<ISequence>().Single();
        }

        public void Dispose()
        {
            m_Caches.ForEach(cache => cache.Dispose());
            m_Vault.Dispose();
        }
    }
}
