#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of signals in a Chromeleon data base.
    /// </summary>
    public class SignalList : SortableItemList<ISignal>,
        ISignalList
    {
        #region ++++ constructors ++++
        internal SignalList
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
