#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of electronic reports in a Chromeleon data base.
    /// </summary>
    public class ElectronicReportList : SortableItemList<IElectronicReport>,
        IElectronicReportList
    {
        #region ++++ constructors ++++
        internal ElectronicReportList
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
