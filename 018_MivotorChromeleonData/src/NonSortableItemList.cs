using System;
using System.ComponentModel;



namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides functionality to create static or dynamic child item list
    /// for non sortable items. This class serves as a base for static and 
    /// dynamic lists that cannot be sorted in any way.
    /// </summary>
    public abstract class NonSortableItemList<TItem> : ItemList<TItem>
        where TItem : IOrderedItem
    {
        #region initializing ++++

        /// <summary>
        /// Derived lists must pass these four arguments through, because ChildCollection creates
        /// the concrete lists by reflection using this signature.
        /// </summary>
        internal NonSortableItemList
        (
            ChildCollection masterCollection,
            int minCount,
            int maxCount,
            ParentChildRelationType relationType
        )
            : base(masterCollection, minCount, maxCount, relationType)
        {
        }

        #endregion

        /// <summary>
        /// Throws a NotSupportedException, because sorting is not supported on this list type.
        /// </summary>
        public override void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets whether the items in the list are sorted. The get is returning always
        /// true because every non sortable list is sorted in date ascending order per definition.
        /// </summary>
        public override bool IsSorted
        {
            get
            {
                // This reports true even though ApplySort is unsupported, because these lists are
                // kept in a fixed order that callers may treat as already sorted.
                return true;
            }
        }

        /// <summary>
        /// Throws a NotSupportedException, because sorting is not supported on this list type.
        /// </summary>
        public override void RemoveSort()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the direction of the sort. The returned value is alway "Ascending"
        /// because every non sortable list is sorted in date ascending order per definition.
        /// </summary>
        public override ListSortDirection SortDirection
        {
            get
            {
                // This has to stay consistent with IsSorted being true, so Ascending is always
                // returned.
                return ListSortDirection.Ascending;
            }
        }

        /// <summary>
        /// Gets the property descriptor used for sorting the list.
        /// The get is throwing a NotSupportedException.
        /// </summary>
        public override PropertyDescriptor SortProperty
        {
            get
            {
                // There is no sort property, so binding code that reads this while IsSorted is
                // true must handle this exception.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets whether the list supports sorting. Always returns false.
        /// </summary>
        public override bool SupportsSorting
        {
            get
            {
                return false;
            }
        }
    }
}
