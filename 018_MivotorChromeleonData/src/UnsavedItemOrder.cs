namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The order of a copied item's ordered children for one version range, kept until the copy
    /// is saved: the child ids in sequence, the child type and relation, and the transaction
    /// numbers the order is valid between.
    /// </summary>
    internal class UnsavedItemOrder
    {
        public UnsavedItemOrder(long creationTransactionNumber, long invalidationTransactionNumber, Type type, ParentChildRelationType relationType)
        {
            CreationTransactionNumber = creationTransactionNumber;
            InvalidationTransactionNumber = invalidationTransactionNumber;
            Type = type;
            RelationType = relationType;
            ChildIds = new List<Guid>();
        }

        public long CreationTransactionNumber { get; private set; }

        public long InvalidationTransactionNumber { get; private set; }

        public Type Type { get; private set; }

        public ParentChildRelationType RelationType { get; private set; }

        public IList<Guid> ChildIds { get; private set; }

        /// <summary>
        /// Extends the order to a later version whose children stand in the same sequence.
        /// </summary>
        public void SetInvalidation(long invalidationTransactionNumber)
        {
            InvalidationTransactionNumber = invalidationTransactionNumber;
        }
    }
}
