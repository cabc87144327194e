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
            // Only the keys are needed for the fallback loop; the folder cases return first.
            var itemAdapters = dbItemAdapters.Keys;
            
            // When a Folder mapper exists it is the only mapper used, and all others are ignored.
            if ( dbItemAdapters.ContainsKey(ItemTypeId.Folder))
            {
                m_OrderedAdapters.Add( dbItemAdapters[ ItemTypeId.Folder ] );                
                return;
            }

            // Without Folder, a PvmFolder mapper likewise becomes the sole entry.
            if ( dbItemAdapters.ContainsKey( ItemTypeId.PvmFolder ) )
            {
                m_OrderedAdapters.Add( dbItemAdapters[ ItemTypeId.PvmFolder] );
                return;
            }

            // Reached only when neither folder type is present, so those cases never actually
            // match; order follows the dictionary enumeration, which is not guaranteed.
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
