/*
 * Moves in-memory cache entries to file storage on a background queue. ScheduleToWrite enqueues a
 * MoveToDiskAction, and the queue's handler OnExecute processes it under the entry's lock. An
 * InMemory entry is saved, its value is cleared and it is marked InStorage. If saving fails, the
 * entry is dropped from the key manager and marked Error with the exception. Entries in other
 * states are left unchanged, and CleanUpCheck runs after every item. UpdateAfterWrite and
 * CleanUpCheck are empty hooks that DiskStorageManager overrides, while Load, Delete and Dispose
 * forward to the file storage.
 */
using log4net;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.Caching.Interfaces;
using System;

namespace Mivotor.Chromeleon.Data.Common.Caching.Storage
{
    internal class StorageManager : IStorageManager
    {
        protected static readonly ILog Log = LogManager.GetLogger(LogNames.ShortName<StorageManager>());

        protected BackgroundQueue Queue;
        protected FileCache Owner;
        protected IFileStorage FileStorage;

        public StorageManager(FileCache owner, IFileStorage fileStorage)
        {
            Owner = owner;
            FileStorage = fileStorage;
            Queue = new BackgroundQueue(OnExecute);
        }

        internal bool IsWorking
        {
            get { return Queue.IsRunning; }
        }

        private void OnExecute(IQueueEntry queueEntry)
        {
            // Only MoveToDiskAction items are enqueued by this class.
            CacheEntry entry = ((MoveToDiskAction)queueEntry).Entry;
            lock (entry)
            {
                switch (entry.State)
                {
                    case CacheValueState.InMemory:
                        try
                        {
                            FileStorage.Save(entry);
                            // purge data
                            entry.Value = null;
                            entry.State = CacheValueState.InStorage;
                            Log.DebugFormat("switched entry {0} to InStorage", entry.Key);
                            // This is called only after a successful save, when Save has already
                            // set FileSize.
                            UpdateAfterWrite(entry);
                        }
                        catch (Exception e)
                        {
                            // Removing the entry lets a later FindOrAddKey create a fresh entry
                            // for the key instead of returning this failed one.
                            Owner.KeyManager.RemoveFromDict(entry);
                            entry.Value = null;
                            entry.State = CacheValueState.Error;
                            entry.Exception = e;
                        }
                        break;

                    case CacheValueState.Loading:
                    case CacheValueState.InStorage:
                    case CacheValueState.Deleted:
                    case CacheValueState.Error:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // This runs after the entry lock is released, so eviction can lock other entries
            // without holding this one.
            CleanUpCheck();
        }

        protected virtual void UpdateAfterWrite(CacheEntry entry)
        {
            
        }

        protected virtual void CleanUpCheck()
        {
           
        }

        public void ScheduleToWrite(CacheEntry entry)
        {
            Queue.Enqueue(new MoveToDiskAction(entry));
        }

        public object Load(CacheEntry entry)
        {
           return FileStorage.Load(entry);
        }

        public void Delete(CacheEntry entry)
        {
            FileStorage.Delete(entry);
        }

        public void Dispose()
        {
            FileStorage.Dispose();
        }

        class MoveToDiskAction : IQueueEntry
        {
            internal readonly CacheEntry Entry;

            public MoveToDiskAction(CacheEntry entry)
            {
                Entry = entry;
            }

            public void Execute()
            {
                // The work is done by the OnExecute handler passed to BackgroundQueue; calling
                // Execute directly throws.
                throw new InvalidOperationException();
            }
        }
    }
}
