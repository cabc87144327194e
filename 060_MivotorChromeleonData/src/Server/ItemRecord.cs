/*
 * Holds the identity, parent, relation, type and copy-source fields of an item, copied from
 * ItemTransferData; being a struct, each copy is independent.
 */
using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
  internal struct ItemRecord
  {
    public ItemRecord(ItemTransferData item)
    {
      Id = item.Id;
      ParentId = item.ParentId;
      TypeId = item.TypeId;
      CopiedId = item.CopiedId;
      ParentRelation = item.ParentRelation;
    }

    public Guid Id;

    public Guid ParentId;

    public ParentChildRelationType ParentRelation;

    public ItemTypeId TypeId;

    public Guid CopiedId;
  }
}
