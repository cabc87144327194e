/*
 * Sortable list of IInjectionQueryDataItem items with no behaviour of its own; the internal
 * constructor hands the owning collection, count limits and relation type to SortableItemList.
 */
#region Using Directives

using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Data.Exceptions;

#endregion // Using Directives

namespace Mivotor.Chromeleon.Data
{
    public class InjectionQueryDataItemList : SortableItemList<IInjectionQueryDataItem>, IInjectionQueryDataItemList
    {
        internal InjectionQueryDataItemList(ChildCollection masterCollection, int minCount, int maxCount, ParentChildRelationType relationType)
            : base(masterCollection, minCount, maxCount, relationType)
        {
        }
    }
}
