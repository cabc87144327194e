/*
 * Supplies client information to be recorded in the administrator audit trail.
 */
namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    using Mivotor.Chromeleon.Data.Interfaces.Configuration;

    public interface IAdminAuditTrailClientInfoProvider
    {
        AdminAuditTrailClientInformation GetClientInfo();
    }
}
