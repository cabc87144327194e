namespace Mivotor.Chromeleon.Data.Cache
{
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.Linq;
   using System.Threading;

   /// <summary>
   /// Provides a generic cache with synchronized access to the underlying cache with a public
   /// key, name, value dictionary.
   /// </summary>
   public class SynchronizedCache
   {
      //--------------------------------------------------------------------------------
      // Private Fields
      //--------------------------------------------------------------------------------

      /// <summary>
      /// An iternal implementation dictionary.
      /// </summary>
      private readonly Dictionary<Uri, IAccessInfo> m_InnerCache = 
         new Dictionary<Uri, IAccessInfo>();

      /// <summary>
      /// A lock to guarantee serial access to the underlying dictionary.
      /// </summary>
      private readonly ReaderWriterLockSlim m_CacheLock = 
         new ReaderWriterLockSlim();

      //--------------------------------------------------------------------------------
      // Construction And Destruction
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Initializes a new instance of the <see cref="SynchronizedCache"/> class.
      /// </summary>
      public SynchronizedCache()
      {
      }

      //--------------------------------------------------------------------------------
      // Public Properties
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Gets a collection containing the keys in the cache.
      /// </summary>
      public Uri[] Keys
      {
         get
         {
            this.m_CacheLock.EnterReadLock();
            try
            {
               Uri[] keys = new Uri[this.m_InnerCache.Count];
               this.m_InnerCache.Keys.CopyTo(keys, 0);
               return keys;
            }
            finally
            {
               this.m_CacheLock.ExitReadLock();
            }
         }
      }

      /// <summary>
      /// Gets a sorted collection containing the keys in the cache, sorted
      /// by "currently connected", "connected in the past", "not connected".
      /// </summary>
      public Uri[] SortedKeys
      {
         get
         {
            this.m_CacheLock.EnterReadLock();
            try
            {
               var keys = new List<Uri>();
               var legacyCurrentlyAvailable = new List<Uri>();
               var localCurrentlyAvailable = new List<Uri>();
               var remoteCurrentlyAvailable = new List<Uri>();

               //// add legacy use first becuse they are exclusively handled at UriComponentCreationManager
               foreach (var keyValuePair in this.m_InnerCache)
               {
                  var uriToAdd = keyValuePair.Key;
                  if (keyValuePair.Value.IsLegacy)
                  {
                     // Legacy vaults go to their own group, which is emitted first regardless of
                     // host.
                     InsertConnectedBeforeDisconnected(keyValuePair, legacyCurrentlyAvailable, uriToAdd);
                     continue;
                  }

                  // A host that matches the machine name or is loopback counts as local. Such
                  // entries are also the ones RemoveOlderThan never removes.
                  if (uriToAdd.DnsSafeHost.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase) || uriToAdd.IsLoopback)
                  {
                     InsertConnectedBeforeDisconnected(keyValuePair, localCurrentlyAvailable, uriToAdd);
                  }
                  else
                  {
                     InsertConnectedBeforeDisconnected(keyValuePair, remoteCurrentlyAvailable, uriToAdd);
                  }
               }

               foreach (Uri legacyVault in legacyCurrentlyAvailable)
               {
                  keys.Add(legacyVault);
               }

               foreach (Uri localVault in localCurrentlyAvailable)
               {
                  keys.Add(localVault);
               }

               foreach (Uri remoteVault in remoteCurrentlyAvailable)
               {
                  keys.Add(remoteVault);
               }

               // The order is legacy, then local, then remote; within each group available vaults
               // come first, newest insert at the front.
               return keys.ToArray();
            }
            finally
            {
               this.m_CacheLock.ExitReadLock();
            }
         }
      }

      /// <summary>
      /// Adds the supplied key to the dictionary.
      /// </summary>
      /// <param name="key">
      /// The key to be added to the dictionary.
      /// </param>
      /// <param name="value">
      /// The value to associate with the key.
      /// </param>
      public void Add(Uri key, IAccessInfo value)
      {
         this.m_CacheLock.EnterWriteLock();
         try
         {
            // Dictionary.Add throws on a duplicate key, unlike AddOrUpdate.
            this.m_InnerCache.Add(key, value);
         }
         finally
         {
            this.m_CacheLock.ExitWriteLock();
         }
      }

      /// <summary>
      /// Sets or updates a supplied key to the dictionary.
      /// </summary>
      /// <param name="key">
      /// The key to be added or updated in the dictionary.
      /// </param>
      /// <param name="value">
      /// The value to be set or added to the dictionary.
      /// </param>
      /// <returns>
      /// Returns whether the item was added, updated, or unchanged.
      /// </returns>
      public AddOrUpdateStatus AddOrUpdate(Uri key, IAccessInfo value)
      {
         // The upgradeable lock lets readers continue while the value is compared, and only one
         // upgradeable holder may upgrade to a write lock.
         this.m_CacheLock.EnterUpgradeableReadLock();
         try
         {
            IAccessInfo oldValue;
            if (this.m_InnerCache.TryGetValue(key, out oldValue))
            {
               // object.Equals uses the AccessInfo override, so only the flags decide whether the
               // entry is left unchanged.
               if (object.Equals(oldValue, value))
               {
                  return AddOrUpdateStatus.Unchanged;
               }

               this.m_CacheLock.EnterWriteLock();
               try
               {
                  this.m_InnerCache[key] = value;
               }
               finally
               {
                  this.m_CacheLock.ExitWriteLock();
               }

               return AddOrUpdateStatus.Updated;
            }

            this.m_CacheLock.EnterWriteLock();
            try
            {
               this.m_InnerCache.Add(key, value);
            }
            finally
            {
               this.m_CacheLock.ExitWriteLock();
            }

            return AddOrUpdateStatus.Added;
         }
         finally
         {
            this.m_CacheLock.ExitUpgradeableReadLock();
         }
      }

      /// <summary>
      /// Tries to add the supplied key to the dictionary within the timeout period and
      /// returns a bool value depending upon whether or not the supplied key was successfully added
      /// to the dictionary before the timeout period (in milliseconds) expires.
      /// </summary>
      /// <param name="key">
      /// The key to be added to the dictionary.
      /// </param>
      /// <param name="value">
      /// The value to associate with the key.
      /// </param>
      /// <param name="timeout">
      /// The number of milliseconds to wait before reporting failed addition of the item 
      /// to the internal dictionary.
      /// </param>
      /// <returns>
      /// Returns a value indicating whether the supplied item was successfully added to 
      /// the dictionary before the timeout period expires, true, or the timeout period expired
      /// and the supplied item was not added to the internal dictionary.
      /// </returns>
      /// <remarks>
      /// This function is an optimistic call to cover the cases where pending write lock requests 
      /// are not granted on time.
      /// </remarks>
      public bool AddWithTimeout(Uri key, IAccessInfo value, int timeout)
      {
         // Try to acquire the write lock, granting it before the timeout period expires.
         if (this.m_CacheLock.TryEnterWriteLock(timeout))
         {
            // Add the key to the dictionary.
            try
            {
               // A duplicate key throws here after the lock was taken; the finally block still
               // releases it.
               this.m_InnerCache.Add(key, value);
            }
            finally
            {
               // Release the lock.
               this.m_CacheLock.ExitWriteLock();
            }

            return true;
         }

         return false;
      }

      /// <summary>
      /// Deletes the key out of the dictionary.
      /// </summary>
      /// <param name="key">
      /// The key to be removed from the dictionary.
      /// </param>
      public void Delete(Uri key)
      {
         this.m_CacheLock.EnterWriteLock();
         try
         {
            // Removing a missing key just returns false, with no exception.
            this.m_InnerCache.Remove(key);
         }
         finally
         {
            this.m_CacheLock.ExitWriteLock();
         }
      }

      /// <summary>
      /// Reads a value out of the internal dictionary.
      /// </summary>
      /// <param name="key">
      /// The key to the value to return from the cache.
      /// </param>
      /// <returns>
      /// The value is returned.
      /// </returns>
      public IAccessInfo Read(Uri key)
      {
         this.m_CacheLock.EnterReadLock();
         try
         {
            // A missing key throws KeyNotFoundException, which ReadFromCache relies on to add a
            // pessimistic entry.
            return this.m_InnerCache[key];
         }
         finally
         {
            this.m_CacheLock.ExitReadLock();
         }
      }

      //--------------------------------------------------------------------------------
      // Private Methods
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Inserts the specified URI value in the beginning of the specified 
      /// List if it is connected or into its end otherwise.
      /// </summary>
      /// <param name="keyValuePair">
      /// The key/value pair.
      /// </param>
      /// <param name="localVaults">
      /// The list to be inserted into.
      /// </param>
      /// <param name="uriToAdd">
      /// The value to be inserted.
      /// </param>
      private static void InsertConnectedBeforeDisconnected(
         KeyValuePair<Uri, IAccessInfo> keyValuePair, IList<Uri> localVaults, Uri uriToAdd)
      {
         if (keyValuePair.Value.IsAvailable)
         {
            // Inserting at index 0 reverses the encounter order of available entries; unavailable
            // ones keep their order at the end.
            localVaults.Insert(0, uriToAdd);
         }
         else
         {
            localVaults.Add(uriToAdd);
         }
      }

      //--------------------------------------------------------------------------------
      // Public Nested Types 
      //--------------------------------------------------------------------------------

      /// <summary>
      /// This enumeration is used to specify whether the supplied item was added, updated in the internal 
      /// dictionary or not so the item was unchanged, e.g. it remains the same because the item in the
      /// dictionary exactly matches the item to be updated.
      /// </summary>
      public enum AddOrUpdateStatus
      {
         /// <summary>
         /// The item supplied for the update was added to the inner dictionary.
         /// </summary>
         Added,

         /// <summary>
         /// The item supplied was updated in the inner dictionary.
         /// </summary>
         Updated,

         /// <summary>
         /// The item supplied for the update did not change the inner directionary
         /// since an equal item already exists in the internal dictionary.
         /// </summary>
         Unchanged
      }
   } // class
} // namespace
