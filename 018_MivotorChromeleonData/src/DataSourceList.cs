#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of data sources in a Chromeleon data base.
    /// </summary>
    public class DataSourceList : SortableItemList<IDataSource>,
        IDataSourceList
    {
        #region ++++ constructors ++++
        internal DataSourceList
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
