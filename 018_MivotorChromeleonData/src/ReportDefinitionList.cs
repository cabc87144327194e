#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of report definitions in a Chromeleon data base.
    /// </summary>
    public class ReportDefinitionList : SortableItemList<IReportDefinition>,
        IReportDefinitionList
    {
        #region ++++ constructors ++++
        internal ReportDefinitionList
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
