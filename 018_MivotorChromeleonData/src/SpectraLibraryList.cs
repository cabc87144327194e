#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of spectra libraries in a Chromeleon data base.
    /// </summary>
    public class SpectraLibraryList : SortableItemList<ISpectraLibrary>,
        ISpectraLibraryList
    {
        #region ++++ constructors ++++
        internal SpectraLibraryList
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
