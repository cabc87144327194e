/*
 * Looks up the localization rules for an audit trail object by type name.
 */
namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    internal interface IAdminAuditTrailLocalizationService
    {
        IAuditTrailObjectLocalization GetObjectLocalization(string typeName);
    }
}
