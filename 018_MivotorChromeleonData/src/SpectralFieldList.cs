#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of spectral fields in a Chromeleon data base.
    /// </summary>
    public class SpectralFieldList : SortableItemList<ISpectralField>,
        ISpectralFieldList
    {
        #region ++++ constructors ++++
        internal SpectralFieldList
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
