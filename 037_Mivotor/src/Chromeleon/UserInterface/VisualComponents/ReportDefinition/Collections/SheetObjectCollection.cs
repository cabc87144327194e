/*
 * Keyed collection of sheet objects indexed by Id that keeps each object's parent link in step
 * with membership. Inserting an object assigns it the owning sheet and a 1-based number among
 * objects of the same ObjectType. Removing an object clears its parent with -1. The collection can
 * also find the first cell object overlapping a range and count objects of one type.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections
{
    using System.Collections.ObjectModel;
    using System.Linq;

    using Mivotor.Common.Controls;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

    internal class SheetObjectCollection : KeyedCollection<string, ISheetObject>, ISheetObjectCollection
    {
        private readonly ISheetDescription m_SheetDescription;

        public SheetObjectCollection(ISheetDescription reportDefinitionSheet)
        {
            m_SheetDescription = reportDefinitionSheet;
        }

        protected override string GetKeyForItem(ISheetObject item)
        {
            return item.Id;
        }

        protected override void InsertItem(int index, ISheetObject item)
        {
            // The base insert runs first so that the item is already in the collection when its
            // type number is computed; e.g. inserting a third object of one type at the end gives
            // 3. A duplicate Id makes the base throw before a parent is assigned.
            base.InsertItem(index, item);
            ((IParentAssignable)item).AssignParent(m_SheetDescription, GetObjectTypeNumber(this, item));
        }

        protected override void RemoveItem(int index)
        {
            // The item is fetched before removal, since afterwards the index no longer refers to
            // it.
            var removedItem = this[index];
            base.RemoveItem(index);
            ((IParentAssignable)removedItem).AssignParent(null, -1);
        }

        bool ISheetObjectCollection.Contains(string c)
        {
            return base.Contains(c);
        }

        ISheetObject ISheetObjectCollection.this[string c]
        {
            get { return base[c]; }
        }

        /// <summary>
        /// Returns the first ICellObject, in collection order, whose Range has a non-null
        /// intersection with range; objects of other kinds are skipped, and null means no overlap.
        /// </summary>
        public ICellObject Find(CellRange range)
        {
            foreach (var sheetObject in Items)
            {
                var comment = sheetObject as ICellObject;
                if (comment == null)
                    continue;

                if (comment.Range.Intersect(range) != null)
                    return comment;
            }

            return null;
        }

        public int GetNumberOfObjectsPerType(string objType)
        {
            var objOfSameTypeQuery = from s in Items.Cast<ISheetObject>() where s.ObjectType == objType select s;
            var objOfSameType = objOfSameTypeQuery.ToList();
            return objOfSameType.Count;
        }

        /// <summary>
        /// Position of sheetObject among the objects of the same ObjectType, in collection order,
        /// plus one; e.g. objects of types A, B, A give the second A the number 2. An object not in
        /// the collection gets 0, because IndexOf returns -1.
        /// </summary>
        internal static int GetObjectTypeNumber(ISheetObjectCollection objCollection, ISheetObject sheetObject)
        {
            var objOfSameTypeQuery = from s in objCollection.Cast<ISheetObject>() where s.ObjectType == sheetObject.ObjectType select s;
            var objOfSameType = objOfSameTypeQuery.ToList();
            return objOfSameType.IndexOf(sheetObject) + 1;
        }
    }
}
