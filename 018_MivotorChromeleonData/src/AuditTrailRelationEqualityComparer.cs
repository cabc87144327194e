using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Two relations of audit trail entries are equal when they relate to the same item (by id)
    /// under the same relative path (compared without regard to case, like the item paths).
    /// </summary>
    internal class AuditTrailRelationEqualityComparer : IEqualityComparer<SharedItemAuditTrailEntryRelation>
    {
        internal static readonly AuditTrailRelationEqualityComparer DefaultComparer = new AuditTrailRelationEqualityComparer();

        public bool Equals(SharedItemAuditTrailEntryRelation x, SharedItemAuditTrailEntryRelation y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Item.Id == y.Item.Id &&
                string.Equals(x.RelativePath, y.RelativePath, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(SharedItemAuditTrailEntryRelation obj)
        {
            if (obj == null)
            {
                return 0;
            }
            return obj.Item.Id.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.RelativePath);
        }
    }
}
