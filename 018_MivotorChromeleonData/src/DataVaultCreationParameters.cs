using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Sane defaults that tooling like the Chromeleon Setup wizard can rely on for creating a copy of a standard data vault. If you have
    /// specific needs, you are welcome to make your own defaults class, but subject to change at our discretion.
    /// </summary>
    public static class DataVaultCreationParameters
    {
        /// <summary>
        /// These constants are not read by either factory method below, which set their settings
        /// inline.
        /// </summary>
        private const bool VersioningDefault = false;
        private const bool ObjectAuditTrailDefault = false;
        private const bool PrivilegedActionsEnabledDefault = false;

        public const string XVaultName = "XVault";

        /// <summary>
        /// IMPORTANT: When chromeleon is not pre-installed, this will get created by Chromeleon because datavaults that you create may not be present in the ChromeleonLocal Data Source, which is the default to load from.
        /// For this reason, you should use a XVault, or other custom data vault if you want to make your installation more robust.
        /// </summary>
        public static CreateChromeleon7StandardDataVaultParameters DefaultForChromeleon7StandardDataVault()
        {
            // The name is reused for the folder suggestion so the folder and vault name always
            // match.
            string dataVaultName = "ChromeleonLocal";

            CreateChromeleon7StandardDataVaultParameters parameters = new CreateChromeleon7StandardDataVaultParameters();
                parameters.Settings = new Chromeleon7DataVaultSettings()
                {
                    VersioningEnabled = false,
                    ItemAuditTrailEnabled = false,
                    PrivilegedActionsEnabled = false,
                } ;
            parameters.DataVaultName = dataVaultName;
            parameters.DataVaultFolderPath = Chromeleon.Data.DataSourceMaintenance.DataVaultFolderSuggestion(dataVaultName);

            return parameters;
        }

        /// <summary>
        /// Default configuration for an ICS backup database that can replicate to the cloud. This is intended for tooling like the Chromeleon Setup Wizard,
        /// but can be used by anyone who wants to create a robust installation of Chromeleon that works with XCalibur and replicates to the dataportal.
        /// </summary>
        public static CreateChromeleon7StandardDataVaultParameters DefaultForXVault()
        {
            CreateChromeleon7StandardDataVaultParameters parameters = new CreateChromeleon7StandardDataVaultParameters();
            
            // Unlike the standard vault, audit trail and versioning are on here; privileged
            // actions stay off in both.
            parameters.Settings = new Chromeleon7DataVaultSettings()
            {
                ItemAuditTrailEnabled = true,
                PrivilegedActionsEnabled = false,
                VersioningEnabled = true
            };

            parameters.DataVaultName = XVaultName;
            // The folder is derived from XVaultName, so renaming that constant also moves the
            // suggested folder.
            parameters.DataVaultFolderPath = Chromeleon.Data.DataSourceMaintenance.DataVaultFolderSuggestion(XVaultName);

            return parameters;
        }
    }
}
