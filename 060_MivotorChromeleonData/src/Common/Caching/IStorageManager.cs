/*
 * Declares the states a cached value can be in, and three interfaces built around CacheEntry. One
 * maps keys of any type to entries; two write, load and delete entries in storage, and both are
 * disposable.
 */
using System;
using System.Collections;

namespace Mivotor.Chromeleon.Data.Common.Caching
{
    enum CacheValueState
    {
        Loading,
        InMemory,
        InStorage,
        Deleted,
        Error
    }
}

namespace Mivotor.Chromeleon.Data.Common.Caching.Interfaces
{
    interface IKeyManager
    {
        bool ContainsKey<TKey>( TKey key );
        CacheEntry FindOrAddKey<TKey>( TKey key );
        void AddKey<TKey>( TKey key, CacheEntry entry );
        void Remove<TKey>( TKey key );

        /// <summary>
        /// The snapshot is a non-generic Hashtable, so readers must cast its keys and values
        /// themselves.
        /// </summary>
        Hashtable Snapshot { get; }

        bool RemoveFromDict( CacheEntry entry );
        bool RemoveIf( CacheEntry entry, Predicate<CacheEntry> predicate );
    }

    interface IStorageManager : IDisposable
    {
        void ScheduleToWrite( CacheEntry entry );
        Object Load( CacheEntry entry );
        void Delete( CacheEntry entry );
    }

    interface IFileStorage : IDisposable
    {
        void Delete( CacheEntry entry );
        void Save( CacheEntry entry );
        Object Load( CacheEntry entry );
    }
}
