#region +++ using directives +++

using Mivotor.Chromeleon.Data.Common;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of audit trails in a Chromeleon data base.
    /// </summary>
    public class AuditTrailList : SortableItemList<IAuditTrail>,
        IAuditTrailList
    {
        #region ++++ constructors ++++
        /// <summary>
        /// Reflection requires this exact internal four-parameter signature to create the list.
        /// </summary>
        internal AuditTrailList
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
