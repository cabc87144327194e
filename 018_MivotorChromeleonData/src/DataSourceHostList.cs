#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of data source hosts in a Chromeleon data base.
    /// </summary>
    public class DataSourceHostList : SortableItemList<IDataSourceHost>,
        IDataSourceHostList
    {
        #region ++++ constructors ++++
        internal DataSourceHostList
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
