#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of electronic injection reports in a Chromeleon data base.
    /// </summary>
    public class ElectronicInjectionReportList : SortableItemList<IElectronicInjectionReport>,
        IElectronicInjectionReportList
    {
        #region ++++ constructors ++++
        internal ElectronicInjectionReportList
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
