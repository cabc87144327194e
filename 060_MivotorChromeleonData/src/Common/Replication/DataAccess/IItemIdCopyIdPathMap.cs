using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Represents mapping between the item id and the full path of the copy id of the item copy id of mounted sequence items 
    /// </summary>
    public interface IItemIdCopyIdPathMap
    {
        /// <summary>
        /// Check Contains first. The interface does not define the result for an unknown id.
        /// </summary>
        ItemIdCopyIdPathMapEntry this[Guid itemId] { get;  }
        void Add(ItemIdCopyIdPathMapEntry entry);
        /// <summary>
        /// Enumerates every entry added so far.
        /// </summary>
        IEnumerable<ItemIdCopyIdPathMapEntry> ItemIdCopiedIdList { get; }
        bool Contains(Guid id);
    }
}
