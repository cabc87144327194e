namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Common.Base;

    /// <summary>
    /// Comparer utility class to aid in sorting list by any property.
    /// </summary>
    public class ContainedObjectPropertyComparer : PropertyComparer<IContainedObject>
    {
        /// <summary>
        /// Gets or sets a value indicating whether is group sort by sequence.
        /// </summary>
        public bool IsGroupSortBySequenceAndQuery { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainedObjectPropertyComparer"/> class.
        /// </summary>
        /// <param name="property">The property descriptor by which to sort.</param>
        /// <param name="direction">The sort direction.</param>
        public ContainedObjectPropertyComparer(PropertyDescriptor property, ListSortDirection direction) : base(property, direction)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainedObjectPropertyComparer"/> class.
        /// </summary>
        public ContainedObjectPropertyComparer()
        {
        }

        /// <summary>
        /// Compares the first object to the second object.
        /// Places a folder ahead of a sequence/method/report regardless of name match.
        /// </summary>
        /// <param name="firstObject">The first object.</param>
        /// <param name="secondObject">The second object.</param>
        /// <returns>
        /// A signed number indicating the relative values of this instance and
        /// value: less than zero if this instance precedes value in the sort order; in otherwords,
        /// less than zero if object1 should sort before object2, zero if the two objects are equal,
        /// or greater than zero if object1 should sort after object2.
        /// </returns>
        protected override int Compare(IContainedObject firstObject, IContainedObject secondObject)
        {
            /*
             * If folder vs something else, then have folders precede any type of file.
             */
            var isFolderMismatch = firstObject.Type.TypeId == ItemTypeId.Folder && secondObject.Type.TypeId != ItemTypeId.Folder;
            // Folders win before the direction is looked at, so descending sort puts folders last;
            // the tie-breaks below flip with it.
            if (isFolderMismatch)
            {
                if (Direction == ListSortDirection.Ascending)
                {
                    return -1;
                }

                return 1;
            }

            // Mirror of the check above; both folders or both non-folders fall through to the
            // later rules.
            var isSecondFolderMismatch = firstObject.Type.TypeId != ItemTypeId.Folder && secondObject.Type.TypeId == ItemTypeId.Folder;
            if (isSecondFolderMismatch)
            {
                if (Direction == ListSortDirection.Ascending)
                {
                    return 1;
                }

                return -1;
            }

            // Only when grouping is on: sequences come next after folders, then queries, and every
            // other type sorts by the chosen property.
            if (this.IsGroupSortBySequenceAndQuery)
            {
                var isSequenceMismatch = firstObject.Type.TypeId == ItemTypeId.Sequence && secondObject.Type.TypeId != ItemTypeId.Sequence;
                if (isSequenceMismatch)
                {
                    if (Direction == ListSortDirection.Ascending)
                    {
                        return -1;
                    }

                    return 1;
                }

                // Mirror of the sequence check, so two sequences fall through and are ordered by
                // property.
                var isLminusSequenceMismatch = firstObject.Type.TypeId != ItemTypeId.Sequence && secondObject.Type.TypeId == ItemTypeId.Sequence;
                if (isLminusSequenceMismatch)
                {
                    if (Direction == ListSortDirection.Ascending)
                    {
                        return 1;
                    }

                    return -1;
                }

                // Reached only when neither object is a sequence, so a query never competes with a
                // sequence here.
                var isQueryMismatch = firstObject.Type.TypeId == ItemTypeId.InjectionQuery && secondObject.Type.TypeId != ItemTypeId.InjectionQuery;
                if (isQueryMismatch)
                {
                    if (Direction == ListSortDirection.Ascending)
                    {
                        return -1;
                    }

                    return 1;
                }

                var isFuncQueryMismatch = firstObject.Type.TypeId != ItemTypeId.InjectionQuery && secondObject.Type.TypeId == ItemTypeId.InjectionQuery;
                if (isFuncQueryMismatch)
                {
                    if (Direction == ListSortDirection.Ascending)
                    {
                        return 1;
                    }

                    return -1;
                }
            }

            // Names skip the base comparison and go straight to the natural comparer, so "file-2"
            // sorts before "file-10" instead of after it.
            if (this.Property.Name == "Name")
            {
                return CompareNames(firstObject, secondObject, Direction);
            }

            // The base comparer applies the sort direction to the chosen property.
            var sortResult = base.Compare(firstObject, secondObject);

            /*
             * Second level sort by name if needed.
             */
            if (sortResult == 0)
            {
                // Equal property values fall back to name order in the same direction, which keeps
                // ties in a stable, predictable order.
                sortResult = CompareNames(firstObject, secondObject, Direction);
            }

            return sortResult;
        }

        /// <summary>
        /// A name that is not a string reads as null and goes on to the natural comparer as null.
        /// </summary>
        private static int CompareNames(object firstObject, object secondObject, ListSortDirection direction)
        {
            var firstName = ContainedObjectsHelper.GetPropertyValue(firstObject, "Name") as string;
            var secondName = ContainedObjectsHelper.GetPropertyValue(secondObject, "Name") as string;

            /*  Use natural string comparer. For example, file-1.txt will be before file-2.txt
             */
            if (direction == ListSortDirection.Ascending)
            {
                return CompareNameAscending(firstName, secondName);
            }

            return CompareDescending(firstName, secondName);
        }

        private static int CompareNameAscending(string firstName, string secondName)
        {
            // One shared comparer instance is used by every sort; it keeps no per-call state here.
            return m_NameComparer.Compare(firstName, secondName);
        }

        /// <summary>
        /// Descending reverses the ascending result instead of using a separate rule, so both
        /// directions agree on which names count as equal.
        /// </summary>
        private static int CompareDescending(string firstName, string secondName)
        {
            /*  Use same sorting logic as name sort, just reversed.
                This keeps things consistent.
             */
            return CompareNameAscending(firstName, secondName) * -1;
        }

        /// <summary>
        /// Static and created once for every instance of this comparer.
        /// </summary>
        static StringNaturalComparer m_NameComparer = new StringNaturalComparer();
    }
}
