using System;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Parameters for creation of ChromeleonClassic 7 multi-user data vaults.
    /// </summary>
    public class CreateChromeleon7MultiUserDataVaultParameters : CreateChromeleon7DataVaultParameters
    {
        /// <summary>
        /// Schema for Oracle databases
        /// </summary>
        public String Schema { get; set; }

        /// <summary>
        /// connection string
        /// </summary>
        public String ConnectionString { get; set; }

        /// <summary>
        /// Data provider enumeration value
        /// </summary>
        public MultiUserDataProvider DataProvider { get; set; }

        /// <summary>
        /// Org unit 
        /// </summary>
        public String OrgUnit { get; set; }

        /// <summary>
        /// File path for original raw data
        /// </summary>
        public String RawFileRootPath { get; set; }

        /// <summary>
        /// Checks whether the properties are correctly set.
        /// </summary>
        /// <returns>
        /// <c>null</c> if the properties are correctly set, otherwise a
        /// corresponding expcetion.
        /// </returns>
        public override Exception CheckProperties()
        {
            // Name, settings and audit-trail dependency errors come first; the multi-user checks
            // are reached only when those pass.
            var exception = base.CheckProperties();
            if (exception != null)
            {
                return exception;
            }

            if (String.IsNullOrWhiteSpace(ConnectionString))
            {
                return new ArgumentException("Connection string must be specified for multi-user data vaults",
                    "ConnectionString");
            }

            if (String.IsNullOrWhiteSpace(RawFileRootPath))
            {
                return new ArgumentException("RawFileRootPath must be specified for multi-user data vaults",
                    "RawFileRootPath");
            }

            // Only Oracle needs a schema; an empty string passes, only null is rejected.
            switch (DataProvider)
            {
                case MultiUserDataProvider.Oracle:
                    if (Schema == null)
                    {
                        return new ArgumentNullException("Schema");
                    }
                    break;
                case MultiUserDataProvider.SqlServer:
                     break;
                default:
                    // Any provider value other than Oracle or SqlServer, including an undefined
                    // enum value, is reported as invalid.
                    return new ArgumentException("unknown multi-user database type.", "Database");
            }

            return null;
        }
    }
}
