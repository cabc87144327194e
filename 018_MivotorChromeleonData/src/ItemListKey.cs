using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Identifies an itemlist in a parent collection
    /// </summary>
    internal class ItemListKey
    {
        /// <summary>
        /// Creates an instance of the class
        /// </summary>
        /// <param name="childType">Type of child</param>
        /// <param name="relationType">Relation between children and their parent</param>
        public ItemListKey(Type childType, ParentChildRelationType relationType)
        {
            // ChildType is dereferenced in Equals and GetHashCode, so a null type would make every
            // later lookup throw.
            if (childType == null) { throw new ArgumentNullException("childType"); }

            this.ChildType = childType;
            this.RelationType = relationType;
        }

        /// <summary>
        /// Type of the children items
        /// </summary>
        public Type ChildType { get; private set; }

        /// <summary>
        /// Relation of the children items to their parent
        /// </summary>
        public ParentChildRelationType RelationType { get; private set; }

        /// <summary>
        /// Equality comparison
        /// </summary>
        /// <param name="o">Object to compare</param>
        /// <returns>True if equal, false otherwise</returns>
        public override bool Equals(object o)
        {
            // Comparison is by value, not by reference, so a fresh key built from the same type
            // and relation finds an existing entry.
            ItemListKey target = o as ItemListKey;

            if (target == null) { return false; }

            return (RelationType.Equals(target.RelationType) && ChildType.Equals(target.ChildType));
        }

        /// <summary>
        /// Returns the hash code of this instance
        /// </summary>
        /// <returns>Hash code of this instance</returns>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals; both parts feed the hash, so keys that compare
            // equal always hash equally.
            return ChildType.GetHashCode() ^ RelationType.GetHashCode();
        }
    }
}
