using System.Drawing;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.AuditTrail
{
    /// <summary>
    /// Shows the records of one admin audit trail slot: column texts, column images and details.
    /// </summary>
    public interface IAuditTrailVisualizer
    {
        object GetColumnValue(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId);

        Image GetColumnImage(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId);

        IDetailsPair GetDetails(AdminAuditTrailSlot slot, AdminAuditTrailRecord record);
    }
}
