#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of sequences in a Chromeleon data base.
    /// </summary>
    public class SequenceList : SortableItemList<ISequence>,
        ISequenceList
    {
        #region ++++ constructors ++++
        internal SequenceList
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
