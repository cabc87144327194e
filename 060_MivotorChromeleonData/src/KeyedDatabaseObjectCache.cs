/*
 * An eviction cache whose dictionary is static, so it is shared by every instance of the same
 * closed generic type. Each instance reads and writes only the entries under its own master key.
 * Every add and every hit stamps the entry with the next value of a shared counter. When the count
 * reaches the maximum, all entries stamped below the median are dropped. Every access locks the
 * shared dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Mivotor.Chromeleon.Data
{
  [SuppressMessage( "Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses",
    Justification = "Class KeyedDatabaseObjectCache is used as generic Type: BubbleRecordCache, ChannelRecordCache, MethodRecordCache, XLabelCommentCache" )]
  [SuppressMessage( "Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
    Justification = "Derived classes enumerate bubbles, channel, methods, x-label comments, ..., not only an XCollection of these items." )]
  abstract class KeyedDatabaseObjectCache<K1, K2, V> : IEnumerable<V>
  {
    static KeyedDatabaseObjectCache( )
    {
      s_Cache = new Dictionary<CacheKey, CacheValue>( );
    }


    /// <summary>
    /// The first instance of a closed type fixes the maximum count. Later maxCount values are
    /// ignored unless the stored value is still 0.
    /// </summary>
    protected KeyedDatabaseObjectCache( K1 masterKey, int maxCount )
    {
      m_MasterKey = masterKey;

      lock ( Cache )
      {
        if ( s_MaxCount == 0 )
        {
          s_MaxCount = maxCount;
        }
      }
    }


    protected abstract K2 GetKeyFromValue( V value );


    #region IEnumerable<V> Members

    /// <summary>
    /// The lock is held across yield returns until the enumeration ends or is disposed. Meanwhile
    /// other threads block, and changing the cache on the same thread changes the dictionary being
    /// enumerated, which Dictionary rejects with InvalidOperationException.
    /// </summary>
    public IEnumerator<V> GetEnumerator()
    {
      lock ( Cache )
      {
        foreach ( KeyValuePair<CacheKey, CacheValue> pair in Cache )
        {
          if ( !pair.Key.MasterKey.Equals( MasterKey ) )
          {
            continue;
          }

          yield return pair.Value.Value;
        }
      }
    }

    #endregion


    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion


    /// <summary>
    /// A hit refreshes the entry's stamp, which protects it from the next cleanup. A miss returns
    /// default(V), which cannot be told apart from a stored default value.
    /// </summary>
    public V GetValue( K2 key )
    {
      lock ( Cache )
      {
        CacheKey cacheKey = new CacheKey { MasterKey = MasterKey, Key = key };

        CacheValue value;
        if ( Cache.TryGetValue( cacheKey, out value ) )
        {
          long cacheNumber = CacheNumber++;
          value.Number     = cacheNumber;
          // CacheValue is a struct, so the changed copy must be written back or the new stamp is
          // lost.
          Cache[cacheKey]  = value;

          return value.Value;
        }
      }
      return default( V );
    }

    /// <summary>
    /// An existing key keeps its old value, and its stamp is not refreshed. The cleanup runs before
    /// the insert, so the new entry is never evicted by it.
    /// </summary>
    public void AddIfNotContained( V value )
    {
      lock ( Cache )
      {
        CacheKey cacheKey = new CacheKey { MasterKey = MasterKey, Key = GetKeyFromValue( value ) };

        if ( !Cache.ContainsKey( cacheKey ) )
        {
          CleanupCache( );

          long     cacheNumber = CacheNumber++;
          CacheValue newValue = new CacheValue { Value = value, Number = cacheNumber };

          Cache.Add( cacheKey, newValue );
        }
      }
    }

    public bool Remove( K2 key )
    {
      bool result;

      lock ( Cache )
      {
        CacheKey cacheKey = new CacheKey { MasterKey = MasterKey, Key = key };

        result = Cache.Remove( cacheKey );
      }
      return result;
    }


    K1 MasterKey
    {
      get
      {
        return m_MasterKey;
      }
    }

    static long CacheNumber
    {
      get
      {
        return s_CacheNumber;
      }
      set
      {
        s_CacheNumber = value;
      }
    }

    static Dictionary<CacheKey, CacheValue> Cache
    {
      get
      {
        return s_Cache;
      }
    }


    /// <summary>
    /// Example with a maximum of 4 and stamps 10, 11, 12, 13: the median is list[4/2] = 12, so 10
    /// and 11 are removed, leaving two entries before the add. Entries under every master key are
    /// counted. The lock is already held by the caller, and Monitor allows that re-entry.
    /// </summary>
    static void CleanupCache()
    {
      lock ( Cache )
      {
        if ( Cache.Count >= s_MaxCount )
        {
          List<long> list = new List<long>( );
          foreach ( CacheValue value in Cache.Values )
          {
            list.Add( value.Number );
          }
          list.Sort( );

          long median = list[Cache.Count / 2];

          List<CacheKey> removeList = new List<CacheKey>( );
          foreach ( KeyValuePair<CacheKey, CacheValue> pair in Cache )
          {
            if ( pair.Value.Number < median )
            {
              removeList.Add( pair.Key );
            }
          }

          foreach ( CacheKey cacheKey in removeList )
          {
            Cache.Remove( cacheKey );
          }
        }
      }
    }


    /// <summary>
    /// Changed only while the dictionary lock is held, so the stamps stay unique and increasing.
    /// </summary>
    static long s_CacheNumber;

    static int s_MaxCount;

    static readonly Dictionary<CacheKey, CacheValue> s_Cache;

    readonly K1 m_MasterKey;


    /// <summary>
    /// Two keys are equal when both the master key and the key are equal. The hash combines both
    /// with XOR.
    /// </summary>
    struct CacheKey
    {
      #region Overrides

      public override bool Equals( object obj )
      {
        if ( obj is CacheKey )
        {
          CacheKey cachedKey = (CacheKey) obj;
          if ( MasterKey.Equals( cachedKey.MasterKey ) )
          {
            return Key.Equals( cachedKey.Key );
          }
        }
        return false;
      }

      public override int GetHashCode( )
      {
        return MasterKey.GetHashCode( ) ^ Key.GetHashCode( );
      }

      #endregion


      public K1 MasterKey { get; set; }

      public K2 Key { private get; set; }
    }


    /// <summary>
    /// Number is the recency stamp that CleanupCache sorts by.
    /// </summary>
    struct CacheValue
    {
      public V Value { get; set; }

      public long Number { get; set; }
    }
  }
}
