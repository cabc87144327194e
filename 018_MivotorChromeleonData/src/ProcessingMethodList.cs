#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of processing methods in a Chromeleon data base.
    /// </summary>
    public class ProcessingMethodList : SortableItemList<IProcessingMethod>,
        IProcessingMethodList
    {
        #region ++++ constructors ++++
        internal ProcessingMethodList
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
