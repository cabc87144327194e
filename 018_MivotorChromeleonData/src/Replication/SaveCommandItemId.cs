using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    ///     Holds the item id and item type id of a Save command.
    /// </summary>
    internal class SaveCommandItemId
    {
        /// <summary>
        /// Stores the values as given; an empty Guid is not rejected.
        /// </summary>
        public SaveCommandItemId(Guid itemId, ItemTypeId itemTypeId)
        {
            ItemId = itemId;
            ItemTypeId = itemTypeId;
        }

        public Guid ItemId { get; private set; }

        public ItemTypeId ItemTypeId { get; private set; }
    }
}
