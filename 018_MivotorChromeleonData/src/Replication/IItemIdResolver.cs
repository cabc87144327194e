/*
 * Resolves an item from its Guid and ItemTypeId to an IDataItem.
 */
using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal interface IItemIdResolver
    {
        IDataItem Resolve(Guid itemId, ItemTypeId itemTypeId);
    }
}
