/*
 * Holds the audit trail additional-info key for data vault connection information.
 */
namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    internal static class AdditionalInfoKey
    {
        public const string DataVaultConnectionInfo = "DataVaultConnectionInfo";
    }
}
