/*
 * Holds the audit trail custom field id used for the object type.
 */
namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    internal static class CustomFieldId
    {
        public const string ObjectType = "ObjectType";
    }
}
