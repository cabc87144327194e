/*
 * Puts a RoleDataCache in front of RoleStorage. Get loads from the database only the role ids it
 * cannot find in the cache, then caches what it loads. InsertMissing writes through to the storage
 * before caching each role it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;



namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Role storage with static update caching.
    /// </summary>
    internal class CachedRoleStorage
    {
        public CachedRoleStorage(CommandManager commandManager)
        {
            if (commandManager == null)
                throw new ArgumentNullException("commandManager");

            Storage = new RoleStorage(commandManager);

            var connection = commandManager.ConnectionManager;
            // The schema name, a "|" and the safe connection string form the cache identifier,
            // which changes if either part changes.
            var cacheIdentifier = connection.SchemaName + "|" + connection.GetSafeConnectionString();
            Cache = new RoleDataCache(cacheIdentifier);
        }


        public IEnumerable<RoleData> Get(IEnumerable<Guid> ids)
        {
            var results = new List<RoleData>();
            var missingIds = new List<Guid>();

            foreach (var id in ids)
            {
                var cachedValue = Cache.GetValue(id);
                if (cachedValue == null)
                    missingIds.Add(id);
                else
                    results.Add(cachedValue);
            }

            var missingRoles = Storage.Load(missingIds);
            foreach (var role in missingRoles)
            {
                results.Add(role);
                Cache.Add(role);
            }

            return results;
        }


        public void InsertMissing(IEnumerable<RoleData> roles)
        {
            // ToList lets the input be enumerated once but used twice. If InsertMissing throws, no
            // role reaches the cache. On success, every role passed in is cached, whichever of
            // them the storage actually wrote.
            var roleList = roles.ToList();
            Storage.InsertMissing(roleList);

            foreach (var role in roleList)
            {
                Cache.Add(role);
            }
        }


        RoleStorage Storage
        {
            get;
            set;
        }


        RoleDataCache Cache
        {
            get;
            set;
        }
    }
}
