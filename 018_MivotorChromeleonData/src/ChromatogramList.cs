/*
 * Holds the chromatogram children of a parent item as a sortable list and adds no behavior of its
 * own beyond its base list.
 */
#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of chromatograms in a Chromeleon data base.
    /// </summary>
    public class ChromatogramList : SortableItemList<IChromatogram>,
        IChromatogramList
    {
        #region ++++ constructors ++++
        /// <summary>
        /// ChildCollection.CreateSubList finds this non-public four-parameter constructor by
        /// reflection, so changing its signature or making it public raises
        /// InvalidOperationException.
        /// </summary>
        internal ChromatogramList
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
    }
}
