#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of reference spectra in a Chromeleon data base.
    /// </summary>
    public class ReferenceSpectraList : SortableItemList<IReferenceSpectrum>,
        IReferenceSpectraList
    {
        #region ++++ constructors ++++
        internal ReferenceSpectraList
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
