/*
 * Declares a capability query, a read of DataVaultServerSettings and an update of those settings.
 * The update also takes a user comment, a SecureString password and a flag for a changed service
 * account.
 */
using System.Security;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Configuration.AuditTrail;

namespace Mivotor.Chromeleon.Data.DataVaultManagementClient
{
    public interface IDataVaultServiceManagementClient
    {
        bool SupportsServiceSettings();
        DataVaultServerSettings GetServiceSettings();
        void UpdateServiceSettings( string userComment, DataVaultServerSettings settings, SecureString password, bool serviceAccountChanged );
    }

}
