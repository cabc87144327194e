#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of data presentation layouts in a Chromeleon 
    /// data base.
    /// </summary>
    public class DataPresentationLayoutList : SortableItemList<IDataPresentationLayout>,
        IDataPresentationLayoutList
    {
        #region ++++ constructors ++++
        internal DataPresentationLayoutList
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
