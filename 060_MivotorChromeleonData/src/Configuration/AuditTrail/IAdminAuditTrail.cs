using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    /// <summary>
    /// Adds information into the administrator audit trail.
    /// </summary>
    public interface IAdminAuditTrail
    {
        /// <summary>
        /// Adds an audit trail record to the given slot.
        /// </summary>
        void AddRecord(AdminAuditTrailSlot slot, AdminAuditTrailRecord record);
    }
}
