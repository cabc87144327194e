#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of folders in a Chromeleon data base.
    /// </summary>
    public class FolderList : SortableItemList<ISubFolder>,
        IFolderList
    {
        #region ++++ constructors ++++
        internal FolderList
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
