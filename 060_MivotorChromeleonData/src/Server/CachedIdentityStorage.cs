/*
 * Puts an IdentityDataCache in front of IdentityStorage, so identity lookups go to the database
 * only for ids the cache lacks. Reads and inserts both pass through this class. Each identity they
 * load or insert is added to the cache once the storage call has returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;



namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Identity storage with static update caching.
    /// </summary>
    internal class CachedIdentityStorage
    {
        public CachedIdentityStorage(CommandManager commandManager)
        {
            if (commandManager == null)
                throw new ArgumentNullException("commandManager");

            Storage = new IdentityStorage(commandManager);

            var connection = commandManager.ConnectionManager;
            // The identifier joins the schema name and the safe connection string with "|", so it
            // differs whenever either part differs.
            var cacheIdentifier = connection.SchemaName + "|" + connection.GetSafeConnectionString();
            Cache = new IdentityDataCache(cacheIdentifier);
        }


        /// <summary>
        /// Cached hits come first, in input order, followed by the loaded identities in the order
        /// Load returns them. For ids [B, A] with only A cached, the results start with A, then B.
        /// Load is called even when every id was cached, with an empty list.
        /// </summary>
        public IEnumerable<IdentityData> Get(IEnumerable<Guid> ids)
        {
            var results = new List<IdentityData>();
            var missingIds = new List<Guid>();

            foreach (var id in ids)
            {
                var cachedValue = Cache.GetValue(id);
                if (cachedValue == null)
                    missingIds.Add(id);
                else
                    results.Add(cachedValue);
            }

            var missingIdentities = Storage.Load(missingIds);
            foreach (var identity in missingIdentities)
            {
                results.Add(identity);
                Cache.Add(identity);
            }

            return results;
        }


        public void InsertMissing(IEnumerable<IdentityData> identities)
        {
            var identityList = identities.ToList();
            Storage.InsertMissing(identityList);

            foreach (var identity in identityList)
            {
                Cache.Add(identity);
            }
        }


        IdentityStorage Storage
        {
            get;
            set;
        }


        IdentityDataCache Cache
        {
            get;
            set;
        }
    }
}
