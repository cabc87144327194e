/*
 * Wraps TransactionLogStorage with a TransactionLogCache that can be searched by log id or by log
 * number. Each Get overload returns cached logs first, then loads only the misses for the given
 * schema version and caches them. Insert and Import write to storage first and update the cache
 * afterwards. UpdateDuration changes a cached log in place. A second constructor takes a
 * ready-made storage and cache instead of building them from a command manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;



namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Transaction log storage with static update caching.
    /// </summary>
    internal class CachedTransactionLogStorage
    {
        public CachedTransactionLogStorage(CommandManager commandManager)
        {
            if (commandManager == null)
                throw new ArgumentNullException("commandManager");

            Storage = new TransactionLogStorage(commandManager);

            var connection = commandManager.ConnectionManager;
            var cacheIdentifier = connection.SchemaName + "|" + connection.GetSafeConnectionString();
            Cache = new TransactionLogCache(cacheIdentifier);
        }


        /// <summary>
        /// Constructor for unit testing.
        /// </summary>
        public CachedTransactionLogStorage(TransactionLogStorage storage, TransactionLogCache cache)
        {
            if (storage == null)
                throw new ArgumentNullException("storage");
            if (cache == null)
                throw new ArgumentNullException("cache");

            Storage     = storage;
            Cache       = cache;
        }


        /// <summary>
        /// The results are cached hits in input order followed by loaded logs in the order Load
        /// returns them, so they need not follow the order of the ids.
        /// </summary>
        public IList<TransactionLogData> Get(IEnumerable<Guid> ids, Version schemaVersion)
        {
            var results = new List<TransactionLogData>();
            var missingIds = new List<Guid>();

            foreach (var id in ids)
            {
                var cachedValue = Cache.GetValue(id);
                if (cachedValue != null)
                    results.Add(cachedValue);
                else
                    missingIds.Add(id);
            }

            var missingLogs = Storage.Load(missingIds, schemaVersion);
            foreach (var log in missingLogs)
            {
                results.Add(log);
                Cache.Add(log);
            }

            return results;
        }


        /// <summary>
        /// Makes the same cache-then-load pass as the id overload, keyed by log number through the
        /// long overloads of GetValue and Load.
        /// </summary>
        public IList<TransactionLogData> Get(IEnumerable<long> numbers, Version schemaVersion)
        {
            var results = new List<TransactionLogData>();
            var missingNumbers = new List<long>();

            foreach (var number in numbers)
            {
                var cachedValue = Cache.GetValue(number);
                if (cachedValue != null)
                    results.Add(cachedValue);
                else
                    missingNumbers.Add(number);
            }

            var missingLogs = Storage.Load(missingNumbers, schemaVersion);
            foreach (var log in missingLogs)
            {
                results.Add(log);
                Cache.Add(log);
            }

            return results;
        }


        public void Insert(IEnumerable<TransactionLogData> logs, Version schemaVersion)
        {
            var logList = logs.ToList();
            // Caching happens only after the insert returns, so a failing insert leaves the cache
            // unchanged.
            Storage.Insert(logList, schemaVersion);

            foreach (var log in logList)
            {
                Cache.Add(log);
            }
        }


        public IDictionary<Guid, long> Import(IEnumerable<TransactionLogData> logs, Version schemaVersion)
        {
            var logList = logs.ToList();
            var numbersByIds = Storage.Import(logList, schemaVersion);

            foreach (var log in logList)
            {
                long number;
                // When the returned map gives a log a different number, a clone carries that
                // number into the cache and the caller's object is left as it was. For example, a
                // log with Number 5 that is mapped to 12 is cached as a clone numbered 12. Logs
                // absent from the map, or whose number already matches, are cached as given.
                if (numbersByIds.TryGetValue(log.Id, out number) && number != log.Number)
                {
                    var clone = (TransactionLogData)log.Clone();
                    clone.Number = number;
                    Cache.Add(clone);
                }
                else
                    Cache.Add(log);
            }

            return numbersByIds;
        }


        public void UpdateDuration(TransactionLogData log, Version schemaVersion)
        {
            Storage.UpdateDuration(log, schemaVersion);

            // Storage is updated first. The cache is only patched here, never filled, so a log
            // that was not cached stays uncached.
            var cachedLog = Cache.GetValue(log.Id);
            if (cachedLog != null)
                cachedLog.Duration = log.Duration;
        }


        TransactionLogCache Cache
        {
            get;
            set;
        }


        TransactionLogStorage Storage
        {
            get;
            set;
        }
    }
}
