/*
 * Writes administrator audit trail records for data vault lifecycle events such as mounting,
 * creating, dismounting, renaming and schema updates, plus service and multi-user configuration
 * changes and local security updates.
 */
namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    public interface IDataVaultAdminAuditTrailWriter
    {
        /// <summary>
        /// The organizational unit name is optional and defaults to null.
        /// </summary>
        void WriteChromeleon7MountRecord(string userComment, string dataVaultName, Chromeleon7DataVaultConfigurationInfo info, string orgUnitName = null);

        void WriteChromeleon6MountRecord(string userComment, string dataVaultName);

        void WriteCreateStandardDataVaultRecord(string userComment, string dataVaultName, Chromeleon7DataVaultConfigurationInfo info);

        void WriteCreateMultiUserDataVaultRecord(string userComment, string dataVaultName, Chromeleon7DataVaultConfigurationInfo info, string orgUnitName);

        void WriteDismountRecord(string userComment, string dataVaultName, string orgUnitName);

        void WriteRenameRecord(string userComment, string oldName, string newName, string orgUnitName);

        void WriteUpdateSchemaRecord(string userComment, string dataVaultName, string oldVersion, string newVersion, string orgUnitName);

        /// <summary>
        /// Records a before-and-after pair of server settings.
        /// </summary>
        void WriteServiceConfigurationRecord(
            string userComment,
            DataVaultServerSettings oldSettings,
            DataVaultServerSettings newSettings
            );

        /// <summary>
        /// Records old and new multi-user configuration for the named data vault.
        /// </summary>
        void WriteMultiUserDataVaultConfigurationRecord(
            string userComment,
            string dataVaultName,
            MultiUserDataVaultConfiguration oldSettings,
            MultiUserDataVaultConfiguration newSettings
            );

        /// <summary>
        /// Takes no arguments, unlike every other member here.
        /// </summary>
        void WriteLocalDataVaultSecurityUpdateRecord();

    }
}
