using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal class PreferredOrderedCacheItemAdapters : IEnumerable<CacheItemMapper>
    {
        private readonly List<CacheItemMapper> m_OrderedAdapters;

        public PreferredOrderedCacheItemAdapters([NotNull]Dictionary<ItemTypeId, CacheItemMapper> dbItemAdapters )
        {
            if ( dbItemAdapters == null )
            {
                throw new ArgumentNullException("dbItemAdapters");
            }

            m_OrderedAdapters = new List<CacheItemMapper>();
            // Only the keys are needed for the loop that adds the remaining mappers.
            var itemAdapters = dbItemAdapters.Keys;
            
            // A Folder mapper comes first.
            if ( dbItemAdapters.ContainsKey(ItemTypeId.Folder))
            {
                m_OrderedAdapters.Add( dbItemAdapters[ ItemTypeId.Folder ] );                
            }

            // A PvmFolder mapper comes next.
            if ( dbItemAdapters.ContainsKey( ItemTypeId.PvmFolder ) )
            {
                m_OrderedAdapters.Add( dbItemAdapters[ ItemTypeId.PvmFolder] );
            }

            // All other mappers follow the folders; their order follows the dictionary
            // enumeration, which is not guaranteed.
            foreach ( var itemAdapter in itemAdapters )
            {
                switch ( itemAdapter )
                {
                    case ItemTypeId.Folder: // Filled above
                        break;
                    case ItemTypeId.PvmFolder: // Filled above
                        break;
                    default:
                        m_OrderedAdapters.Add( dbItemAdapters[ itemAdapter ] );
                        break;
                }
            }
        }
     

        public IEnumerator<CacheItemMapper> GetEnumerator()
        {
            return m_OrderedAdapters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
