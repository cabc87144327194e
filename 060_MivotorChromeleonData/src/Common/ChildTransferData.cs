/*
 * A plain mutable carrier for one child item: its id, type, relation to its parent, a relative id,
 * a copied id and a name, with no serialization attributes.
 */
using System;

namespace Mivotor.Chromeleon.Data.Common
{
    public class ChildTransferData
    {
        public ChildTransferData()
        {}

        public Guid Id { get; set; }

        public ItemTypeId TypeId { get; set; }

        public ParentChildRelationType ParentRelation { get; set; }

        public int RelativeId { get; set; }

        public Guid CopiedId { get; set; }
        
        public string Name { get; set; }
    }
}
